/*
 * Builds a designer drop-down list that offers a "(none)" row followed by every ExtCursor
 * component in the designer's root container. Each cursor row shows a stretched preview of the
 * cursor and its site name. The chosen item is reported through _SelectedValue, and _Cancelled
 * stays true unless the user presses Return or picks a row with the mouse; a mouse pick also
 * closes the drop-down through the editor service. The height fits up to nine rows, unless the
 * user has resized a drop-down, in which case a static preferred height is reused.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace ExtCursors.Design
{
    [ToolboxItem(false)]
    public partial class ExtCursorSelectDropDown : UserControl {
        #region Members
        private System.Windows.Forms.ListBox listBox_ExtCursors;
        private ITypeDescriptorContext _Context;
        private IWindowsFormsEditorService _EditorService;
        /// <summary>
        /// Set while the constructor sizes the control, so the Resize handler does not store the
        /// computed height as the user's preference.
        /// </summary>
        private bool _InternalResizing;
        private Size _CursorSize;
        /// <summary>
        /// Static, so it is shared by every instance. It stays -1 until the user resizes a
        /// drop-down that lists at least one cursor.
        /// </summary>
        private static int _PreferredHeight = -1;
        /// <summary>
        /// Starts true. It is cleared only by Return or by a mouse-driven selection, so closing the
        /// drop-down any other way leaves it set.
        /// </summary>
        internal bool _Cancelled = true;
        private bool _MouseDown;
        private object _CurrentValue;
        /// <summary>
        /// Null when the "(none)" row is selected.
        /// </summary>
        internal ExtCursor _SelectedValue;
        private StringFormat _StringFormat;
        private int _TextHeight = -1;
        #endregion Members
        #region Ctor
        public ExtCursorSelectDropDown( ITypeDescriptorContext pContext, IWindowsFormsEditorService pEditorService, object pCurrentValue ) {
            _Context = pContext;
            _EditorService = pEditorService;
            _CurrentValue = pCurrentValue;
            _Cancelled = true;
            _MouseDown = false;
            _StringFormat = new StringFormat( StringFormatFlags.NoWrap );
            _StringFormat.Trimming = StringTrimming.EllipsisCharacter;
            _StringFormat.Alignment = StringAlignment.Near;
            _StringFormat.LineAlignment = StringAlignment.Center;
            _TextHeight = -1;
            InitializeComponent();
            this._CursorSize = Cursors.Arrow.Size;
            this.listBox_ExtCursors.ItemHeight = this._CursorSize.Height + 5;
            this.listBox_ExtCursors.BeginUpdate();
            // Placeholder at index 0 that stands for "(none)". DrawItem, MeasureItem and
            // SelectedValueChanged treat index 0 specially, so cursors always start at index 1.
            this.listBox_ExtCursors.Items.Add( new object() );
            // Stays 0, selecting "(none)", when the current value is not one of the listed
            // cursors.
            int i_SelectedIdx = 0;
            if ( this._Context != null && this._Context.Container != null ) {
                // If there is no designer host, the `as` cast yields null and the next line
                // throws. The empty catch swallows that and any other failure, leaving only the
                // "(none)" row.
                try {
                    IDesignerHost designer_host = this._Context.GetService( typeof( IDesignerHost ) ) as IDesignerHost;
                    IContainer container = designer_host.RootComponent.Site.Container;
                    foreach ( object obj_curr in container.Components ) {
                        if ( obj_curr is ExtCursors.ExtCursor ) {
                            int i_Added = this.listBox_ExtCursors.Items.Add( obj_curr );
                            // Reference comparison, so only the very component currently assigned
                            // is preselected.
                            if ( obj_curr == _CurrentValue ) {
                                i_SelectedIdx = i_Added;
                            }
                        }
                    }
                } catch {
                }
            }
            Graphics g_Temp = null;
            try {
                g_Temp = Graphics.FromHwnd( Handle );
                SizeF sizef_Bounding_Box = g_Temp.MeasureString( "([Hg", listBox_ExtCursors.Font );
                _TextHeight = Convert.ToInt32( sizef_Bounding_Box.Height );
                g_Temp.Dispose();
            } catch {
                // Fallback height used when no Graphics can be created for the handle.
                _TextHeight = 16;
            } finally {
                if ( g_Temp != null ) {
                    g_Temp.Dispose();
                }
            }
            this.listBox_ExtCursors.SelectedIndex = i_SelectedIdx;
            this.listBox_ExtCursors.EndUpdate();
            //----------------- Resize ------------------------------
            _InternalResizing = true;
            // Example: three cursors give a count of 4. With a cursor height of 32 and a text
            // height of 15, the rows are 37 pixels, so the height is 15+2 + 3*37 = 128. Lists
            // longer than nine rows scroll.
            int i_Drop_Item_Count = Math.Min( this.listBox_ExtCursors.Items.Count, 9 );
            // A list with only "(none)" ignores the stored preference, which could be far taller
            // than one row.
            if ( _PreferredHeight == -1 || i_Drop_Item_Count == 1 ) {
                int i_Item_Height = Math.Max( this._CursorSize.Height + 5, _TextHeight + 2 );
                this.ClientSize = new Size( this.ClientSize.Width, _TextHeight + 2 + ( i_Drop_Item_Count - 1 ) * i_Item_Height );
            } else {
                this.ClientSize = new Size( this.ClientSize.Width, _PreferredHeight );
            }
            _InternalResizing = false;
        }
        #endregion Ctor
        #region listBox_ExtCursors Event Handlers
        /// <summary>
        /// Attached to both the list and the control. Return accepts the current selection without
        /// closing the drop-down itself.
        /// </summary>
        private void ExtCursorSelectDropDown_PreviewKeyDown( object sender, PreviewKeyDownEventArgs e ) {
            if ( e.KeyCode == Keys.Return ) {
                this._Cancelled = false;
            }
        }
        private void listBox_ExtCursors_MeasureItem( object sender, MeasureItemEventArgs e ) {
            // The text height stays -1 until it is measured, so it is measured here if this
            // handler runs first.
            if ( this._TextHeight == -1 ) {
                SizeF sizef_Bounding_Box = e.Graphics.MeasureString( "([Hg", this.listBox_ExtCursors.Font );
                this._TextHeight = Convert.ToInt32( sizef_Bounding_Box.Height );
            }
            // These heights match the formula the constructor uses to size the control.
            if ( e.Index == 0 ) {
                e.ItemHeight = this._TextHeight + 2;
            } else {
                e.ItemHeight = Math.Max( this._CursorSize.Height + 5, this._TextHeight + 2 );
            }
        }

        private void listBox_ExtCursors_DrawItem( object sender, DrawItemEventArgs e ) {
            // An index of -1 means there is no item to paint.
            if ( e.Index > -1 ) {
                Brush target_brush = SystemBrushes.WindowText;
                if ( ( e.State & DrawItemState.Selected ) == DrawItemState.Selected ) {
                    e.Graphics.FillRectangle( SystemBrushes.Highlight, e.Bounds );
                    target_brush = SystemBrushes.HighlightText;
                } else {
                    e.Graphics.FillRectangle( SystemBrushes.Window, e.Bounds );
                }

                if ( e.Index == 0 ) {
                    Rectangle targetrect = new Rectangle( new Point( e.Bounds.Location.X + 2, e.Bounds.Y ), new Size( e.Bounds.Width - 2, e.Bounds.Height ) );
                    e.Graphics.DrawString( "(none)", this.listBox_ExtCursors.Font, target_brush, targetrect, _StringFormat );
                }
                else {
                    ExtCursors.ExtCursor oCursor = (ExtCursors.ExtCursor)( this.listBox_ExtCursors.Items[ e.Index ] );
                    // The preview box has the system arrow cursor's size, inset 2 pixels. The name
                    // text starts at the cursor width plus 5.
                    Rectangle cursor_previewrect = new Rectangle( new Point( e.Bounds.Location.X + 2, e.Bounds.Y + 2 ), this._CursorSize );

                    e.Graphics.FillRectangle( SystemBrushes.ControlLight, cursor_previewrect );
                    e.Graphics.DrawRectangle( System.Drawing.SystemPens.WindowText, cursor_previewrect );

                    // A cursor without an image still gets the empty framed box.
                    if ( oCursor._Cursor != null ) {
                        oCursor._Cursor.DrawStretched( e.Graphics, cursor_previewrect );
                    }

                    Rectangle targetrect = new Rectangle( new Point( e.Bounds.Location.X + this._CursorSize.Width + 5, e.Bounds.Y ), new Size( e.Bounds.Width - ( this._CursorSize.Width + 5 ), e.Bounds.Height ) );
                    e.Graphics.DrawString( oCursor.Site.Name, this.listBox_ExtCursors.Font, target_brush, targetrect, _StringFormat );
                }
            }
        }
        /// <summary>
        /// Both mouse-down and double-click set the flag, so the selection change a click causes
        /// closes the drop-down. Keyboard navigation changes the selection without closing it.
        /// </summary>
        private void listBox_ExtCursors_MouseDoubleClick( object sender, MouseEventArgs e ) {
            this._MouseDown = true;
        }
        private void listBox_ExtCursors_MouseDown( object sender, MouseEventArgs e ) {
            this._MouseDown = true;
        }
        private void listBox_ExtCursors_MouseUp( object sender, MouseEventArgs e ) {
            this._MouseDown = false;
        }
        private void listBox_ExtCursors_SelectedValueChanged( object sender, EventArgs e ) {
            if ( listBox_ExtCursors.SelectedIndex != -1 ) {
                if ( this.listBox_ExtCursors.SelectedIndex == 0 ) {
                    this._SelectedValue = null;
                } else {
                    this._SelectedValue = (ExtCursor)this.listBox_ExtCursors.Items[ this.listBox_ExtCursors.SelectedIndex ];
                }
                // Arrow-key changes update _SelectedValue but leave _Cancelled untouched until
                // Return is pressed.
                if ( this._MouseDown ) {
                    this._Cancelled = false;
                    _EditorService.CloseDropDown();
                }
            }
        }
        #endregion listBox_ExtCursors Event Handlers
        #region Resize
        private void ExtCursorSelectDropDown_Resize( object sender, EventArgs e ) {
            if ( !_InternalResizing ) {
                // Only resizes made by the user on a list with cursors are remembered. This
                // mirrors the constructor's rule that a lone "(none)" row ignores the preference.
                if ( this.listBox_ExtCursors.Items.Count > 1 ) {
                    _PreferredHeight = this.ClientSize.Height;
                }
            }
        }
        #endregion Resize
    }
}
