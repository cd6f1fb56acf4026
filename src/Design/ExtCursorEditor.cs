using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Resources;
using System.Windows.Forms;

using System.Windows.Forms.Design;

namespace ExtCursors.Design
{
	/// <summary>
	/// Provides a UITypeEditor class for use with the ExtCursor class
	/// </summary>
    public class ExtCursorEditor : UITypeEditor
    {
        /// <summary>
        /// Gets the editor style to be used with EditValue
        /// </summary>
        /// <param name="context">provides mechanism for obtaining additional context when working with the TypeDescriptior</param>
        /// <returns>Modal if context is not null; otherwise the default value of UITypeEditorEditStyle (None)</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // The modal "..." button is offered only when a component instance is being edited;
            // with no instance there is nothing for the dialog to work against.
            if( context != null && context.Instance != null )
            {
                return UITypeEditorEditStyle.Modal;
            }
            return base.GetEditStyle(context);
        }

        /// <summary>
        /// Displays an ExtCursorResourceEditorDialog for the editing of an ExtCursor
        /// </summary>
        /// <param name="context">Provides mechanism for obtaining additional context when working with the TypeDescriptor</param>
        /// <param name="provider">Services provider to lookup services</param>
        /// <param name="value">The string value to edit</param>
        /// <returns>The edited string, if the user okayed the dialog</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if( context != null && context.Instance != null && provider != null )
            {
                ExtCursorResourceEditorDialog dlg = new ExtCursorResourceEditorDialog();
                // The edited value is treated as a string; a value of any other type throws here.
                string cursor = (string)value;
                // Only an explicit true result takes the dialog's value; any other result keeps
                // the value that came in.
                if( dlg.Execute( context, provider, cursor ) == true )
                {
                    cursor = dlg._Value;
                }
                return cursor;
            }
            return value;
        }

        /// <summary>
        /// True if PaintValue is supported; otherwise false
        /// </summary>
        /// <param name="context">Provides mechanism for obtaining additional context when working with the TypeDescriptor</param>
        /// <returns>True if a cursor stream is present; otherwise false</returns>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            try
            {
                // A null context, a null instance or an instance that is not an ExtCursor all
                // throw here, and the catch turns that into "no preview".
                ExtCursor cursor = (ExtCursor)context.Instance;
                return (cursor._CursorStream != null);
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Draws the cursor on the provided bounds if the cursor stream is present; otherwise draws a small red question mark
        /// </summary>
        /// <param name="e"></param>
        public override void PaintValue(PaintValueEventArgs e)
        {
            try
            {
                ExtCursor cursor = (ExtCursor)e.Context.Instance;
                // With no cursor stream there is nothing to draw, so a red "?" marks an unset
                // cursor.
                if( cursor._CursorStream != null )
                {
                    System.Windows.Forms.Cursor cur = cursor.Cursor;
                    if( cur != null )
                    {
                        // The light fill gives the stretched cursor a plain background so
                        // transparent pixels read clearly in the property grid.
                        e.Graphics.FillRectangle( SystemBrushes.ControlLight, e.Bounds );
                        cur.DrawStretched( e.Graphics, e.Bounds );
                    }
                }
                else
                {
                    Brush b = new SolidBrush(System.Drawing.Color.Red);
                    e.Graphics.DrawString( "?", SystemFonts.MenuFont, b, e.Bounds );
                    b.Dispose();
                }
            }
            catch
            {
                Brush b = new SolidBrush(System.Drawing.Color.Red);
                e.Graphics.DrawString( "X", SystemFonts.MenuFont, b, e.Bounds );
                b.Dispose();
            }
        }
    }
}
