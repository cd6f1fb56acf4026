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
	/// Provides a drop-down UITypeEditor for selecting an ExtCursor
	/// </summary>
	public class ExtCursorSelectEditor : UITypeEditor
	{
		/// <summary>
		/// Gets the DropDown edit style for the provided context
		/// </summary>
		/// <param name="context">provides context information when working with the TypeDescriptor</param>
		/// <returns>DropDown</returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if( context != null && context.Instance != null )
			{
				return UITypeEditorEditStyle.DropDown;
			}
			return base.GetEditStyle (context);
		}

		/// <summary>
		/// Displays an ExtCursorSelectDropDown control to allow selecting a cursor
		/// </summary>
		/// <param name="context">Provides additional context information when working with the TypeDescriptor</param>
		/// <param name="provider">Service provider for retrieving IWindowformsEditorService</param>
		/// <param name="value">The cursor to be edited</param>
		/// <returns>The selected cursor, or the original value if cancelled</returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if( context != null && context.Instance != null && provider != null )
			{
				// The editor service is not checked for null; a provider without
				// IWindowsFormsEditorService makes DropDownControl throw.
				IWindowsFormsEditorService svc = (IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
				ExtCursorSelectDropDown select = new ExtCursorSelectDropDown( context, svc, value );
				object oRet = value;
				// DropDownControl blocks until the drop-down closes, so _Cancelled and
				// _SelectedValue are final when read below.
				svc.DropDownControl( select );
				if( !select._Cancelled )
				{
					oRet = select._SelectedValue;
				}
				// The drop-down control is disposed only after its result has been read; an
				// exception from the drop-down skips this call.
				select.Dispose();
				return oRet;
			}
			return value;
		}

		/// <summary>
		/// Returns true if the context is an ExtCursor instance; otherwise false
		/// </summary>
		/// <param name="context">Provides mechanism for getting additional context information when working with the TypeDescriptor</param>
		/// <returns>True if the ExtCursor in the context is is a valid ExtCursor instance; otherwise false</returns>
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			if( context != null && context.Instance != null )
			{
				// Painting is decided by the current property value, not the instance being
				// edited, so only ExtCursor values get a preview.
				object oValue = context.PropertyDescriptor.GetValue( context.Instance  );
				if( oValue != null )
				{
						return (oValue is ExtCursor);
				}
			}
			return false;
		}

		/// <summary>
		/// Used to paint the value of the ExtCursor object
		/// </summary>
		/// <param name="e">Paint event args; which contains the context, if an ExtCursor instance</param>
		public override void PaintValue(PaintValueEventArgs e)
		{
			if( e.Value is ExtCursor )
			{
				ExtCursor cursor = (ExtCursor)e.Value;
				// Reads the _Cursor field directly, so a cursor not yet built paints nothing, not
				// even the background.
				if( cursor._Cursor != null )
				{
					e.Graphics.FillRectangle( SystemBrushes.ControlLight, e.Bounds );
					cursor._Cursor.DrawStretched( e.Graphics, e.Bounds );
				}
			}
			else
			{
				base.PaintValue (e);
			}
		}
		/// <summary>
		/// Gets a boolen indicating if the drop down dialog is resizable
		/// </summary>
		/// <value>True</value>
		public override bool IsDropDownResizable
		{
			get
			{
				return true;
			}
		}
	}
}
