/*
 * Describes one cursor file referenced from a project ResX file and turns it into a Windows Forms
 * cursor for design-time display. The constructor only stores the reference details. The first
 * read of Cursor loads the file once, and the finalizer destroys the native handle if that load
 * produced one.
 */
using System;
using System.Resources;

namespace ExtCursors.Design
{
    internal class DesignCursorResources
    {
        internal string Name;
        internal string Filename;
        internal string ResType;
        internal string NS;
        internal string VSVersion;
        internal string Culture;
        internal string PublicKeyToken;

        /// <summary>
        /// Set after the first load attempt whether it worked or not, so a missing or unreadable
        /// file is tried only once and Cursor keeps returning null.
        /// </summary>
        private bool _CursorLoaded = false;
        private System.Windows.Forms.Cursor _Cursor;
        /// <summary>
        /// True only when the handle came from this object's own load, so the finalizer destroys
        /// only handles this object created.
        /// </summary>
        private bool _OwnedHandle = false;
        private IntPtr _HCursor = IntPtr.Zero;

        internal DesignCursorResources(string pName, string pFilename, string pResType, string pNS, string pVSVersion, string pCulture, string pPublicKeyToken)
        {
            this.Name = pName;
            this.Filename = pFilename;
            this.ResType = pResType;
            this.NS = pNS;
            this.VSVersion = pVSVersion;
            this.Culture = pCulture;
            this.PublicKeyToken = pPublicKeyToken;
        }

        ~DesignCursorResources()
        {
            if (this._OwnedHandle && this._HCursor != IntPtr.Zero)
            {
                ExtCursor.DestroyCursor(this._HCursor);
            }
        }

        internal System.Windows.Forms.Cursor Cursor
        {
            get
            {
                if (!this._CursorLoaded)
                {
                    try
                    {
                        // Passing 0 for both sizes together with LR_DEFAULTSIZE asks for the
                        // system default cursor size. A zero handle is treated as a failed load,
                        // and no Cursor is created.
                        this._HCursor = ExtCursor.LoadImage(IntPtr.Zero,
                            this.Filename,
                            (int)ExtCursor.LoadCursorType.IMAGE_CURSOR,
                            0, //Preffered Width
                            0, //Preffered Height
                            (int)(ExtCursor.LoadImageCustom.LR_LOADFROMFILE | ExtCursor.LoadImageCustom.LR_DEFAULTSIZE));

                        if (this._HCursor != IntPtr.Zero)
                        {
                            this._OwnedHandle = true;
                            this._Cursor = new System.Windows.Forms.Cursor(this._HCursor);
                        }
                    }
                    catch { }
                    this._CursorLoaded = true;
                }

                return this._Cursor;
            }
        }

        public override string ToString()
        {
            return this.Filename;
        }
    }
}
