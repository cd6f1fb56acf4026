/*
 * Extender component that gives every Windows Forms control a Cursor property holding an
 * ExtCursor, and applies that cursor to the control at run time. Links live in a dictionary keyed
 * by control. Between BeginInit and EndInit, SetCursor only records the link, and EndInit then
 * applies all recorded links at once. In design mode nothing is applied, so controls keep their
 * own cursor in the designer.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ExtCursors
{
    [ToolboxItem(true), ProvideProperty("Cursor", typeof(System.Windows.Forms.Control))]
    [ToolboxItemFilter("System.Windows.Forms")]
    [System.Drawing.ToolboxBitmap(typeof(ExtCursor), "Images.ExtCursorsLink.bmp")]
    [DesignTimeVisible(true)]
    public sealed class ExtCursorsLink : System.ComponentModel.Component, System.ComponentModel.IExtenderProvider, System.ComponentModel.ISupportInitialize
    {
        private bool _Initializing = false;
        private Dictionary<System.Windows.Forms.Control, ExtCursor> _CursorLinks;

        public ExtCursorsLink()
        {
            this._CursorLinks = new Dictionary<System.Windows.Forms.Control, ExtCursor>();
        }

        private void AssignCursors()
        {
            if (!base.DesignMode)
            {
                foreach (KeyValuePair<System.Windows.Forms.Control, ExtCursor> vPairs in this._CursorLinks)
                {
                    this.AssignCursor(vPairs.Key, vPairs.Value);
                }
            }
        }

        private void AssignCursor(System.Windows.Forms.Control control, ExtCursor cursor)
        {
            if (!base.DesignMode)
            {
                // A cursor whose _Initializing flag is still set has EndInit called here before
                // its Cursor is read.
                if (cursor != null && cursor._Initializing)
                    cursor.EndInit();

                if (cursor != null && cursor.Cursor != null)
                {
                    control.Cursor = cursor.Cursor;
                }
                else
                {
                    // A null ExtCursor, or one whose Cursor is null, sets the control back to
                    // Cursors.Default.
                    control.Cursor = System.Windows.Forms.Cursors.Default;
                }
            }
        }

        // Properties
        [Category("Appearance"), DefaultValue((string)null), Editor("ExtCursors.Design.ExtCursorSelectEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public ExtCursor GetCursor(System.Windows.Forms.Control extendee)
        {
            ExtCursor tNewCursor = null;

            if (this._CursorLinks.ContainsKey(extendee))
                tNewCursor = this._CursorLinks[extendee];

            return tNewCursor;
        }

        public void SetCursor(System.Windows.Forms.Control extendee, ExtCursor extCursor)
        {
            // Setting null removes the link. Outside initialisation, AssignCursor then resets the
            // control to the default cursor.
            if (extCursor == null)
            {
                if (this._CursorLinks.ContainsKey(extendee))
                    this._CursorLinks.Remove(extendee);
            }
            else
            {
                if (!this._CursorLinks.ContainsKey(extendee))
                {
                    this._CursorLinks.Add(extendee, extCursor);
                }
                else
                {
                    this._CursorLinks[extendee] = extCursor;
                }
            }

            if (!this._Initializing)
            {
                this.AssignCursor(extendee, extCursor);
            }
        }

        public bool CanExtend(object extendee)
        {
            return extendee is System.Windows.Forms.Control;
        }

        public void BeginInit()
        {
            if (!this._Initializing)
            {
                this._Initializing = true;
                // Starting initialisation drops all existing links, so the SetCursor calls made
                // before EndInit rebuild the full set.
                this._CursorLinks.Clear();
            }
        }

        public void EndInit()
        {
            if (this._Initializing)
            {
                this._Initializing = false;
                this.AssignCursors();
            }
        }
    }
}
