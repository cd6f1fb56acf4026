/*
 * Wraps a Win32 cursor handle in a designer-aware Component and builds it from a cursor file, a
 * stream or byte array, a .resx resource, a bitmap with a mask, or one entry of an image list.
 * Byte and stream sources are copied to a temporary file, because LoadImage is called here with a
 * file path. Bitmap sources get their AND mask from ImageList_Draw with ILD_MASK and become a
 * cursor through CreateIconIndirect. Each successful build passes through AssignHCursor, which
 * records the handle and whether this instance owns it, wraps it in a WinForms Cursor and raises
 * HandleCreated; DropCursor undoes that. Designer properties record the source in _LoadFrom, the
 * path fields, the resx names and a cached _CursorStream, then call ReBuildCursor, which waits for
 * EndInit while BeginInit is in effect. Shareable file and resource cursors first ask
 * ExtCursorsSharedRepository for a handle and load their own only when that call returns false.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;

namespace ExtCursors
{
    /// <summary>
    /// The attributes place the component on the Windows Forms toolbox and make CursorFile the
    /// default property in the grid. Because it implements ISupportInitialize, designer-generated
    /// code can wrap its property assignments in BeginInit and EndInit, so the cursor is rebuilt
    /// once at EndInit instead of after every property.
    /// </summary>
    [ToolboxItem(true), ToolboxBitmap(typeof(ExtCursor), "Images.ExtCursor.bmp"), ToolboxItemFilter("System.Windows.Forms"), DesignTimeVisible(true), DefaultProperty("CursorFile")]
    public class ExtCursor : Component, ISupportInitialize
    {
        #region "Private Variables and Enums, and External Declarations"
        /// <summary>
        /// Native cursor handle, with IntPtr.Zero meaning no cursor. Handle and IsHandleCreated
        /// read this field directly.
        /// </summary>
        private IntPtr _HCursor = IntPtr.Zero;
        /// <summary>
        /// Source file picked through CursorFile. For ResxResource it is the first part of the
        /// "file;resx;resource" string, and ReBuildCursor reads it again in the designer.
        /// </summary>
        private string _Filename = "";
        /// <summary>
        /// Path for a File source that is loaded at runtime. LocalPath may redirect it under the
        /// executable's folder when _CursorFileLocal is set.
        /// </summary>
        private string _CursorLocation = "";
        /// <summary>
        /// Resource entry name passed to ResourceManager.GetObject when the cursor comes from a
        /// resource.
        /// </summary>
        internal string _ResourceName = "";
        /// <summary>
        /// Base name of the .resx passed to the ResourceManager constructor.
        /// </summary>
        internal string _ResXName = "";
        /// <summary>
        /// Makes the cleanup in Dispose run at most once.
        /// </summary>
        private Boolean _Disposed = false;
        /// <summary>
        /// Set between BeginInit and EndInit. While it is true the property setters skip
        /// ReBuildCursor and neither handle event is raised.
        /// </summary>
        internal Boolean _Initializing = false;
        /// <summary>
        /// When true at runtime, LocalPath looks for the file under the executable's directory
        /// instead of using _CursorLocation as stored.
        /// </summary>
        private Boolean _CursorFileLocal = false;
        /// <summary>
        /// Marks an instance that takes its handle from ExtCursorsSharedRepository. Dispose
        /// notifies the repository only when this is set.
        /// </summary>
        private Boolean _SharedHandle = false;
        /// <summary>
        /// True only for a handle this instance created. DropCursor calls DestroyCursor only in
        /// that case.
        /// </summary>
        private Boolean _OwnedHandle = false;
        /// <summary>
        /// In-memory copy of the cursor file bytes. When it is not null, ReBuildCursor loads from
        /// it ahead of every other source, and the CursorStream property serializes it for None and
        /// LocalResource sources.
        /// </summary>
        internal MemoryStream _CursorStream;
        internal System.Windows.Forms.Cursor _Cursor;
        /// <summary>
        /// Width and height passed to LoadImage. (0,0) leaves the choice to LR_DEFAULTSIZE or to
        /// the size stored in the file.
        /// </summary>
        private Size _PreferredSize = new Size(0, 0);
        /// <summary>
        /// Adds LR_DEFAULTSIZE to the LoadImage flags when true.
        /// </summary>
        private Boolean _DefaultSize = true;
        /// <summary>
        /// The kind of source the cursor comes from. ReBuildCursor, the serialized properties and
        /// the sizing setters all branch on it.
        /// </summary>
        internal _DesignLoadCursorFrom _LoadFrom;
        #endregion

        #region "Events"

        /// <summary>
        /// Keys into the Component.Events list. Each key is a distinct object, so the two events
        /// never share a handler list.
        /// </summary>
        internal static readonly Object EventHandleCreated = new Object();
        internal static readonly Object EventHandleDestroyed = new Object();

        #endregion

        #region "Interop Methods and Structures"

        /// <summary>
        /// Releases a cursor handle. It is called only for handles this instance owns.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern bool DestroyCursor(IntPtr hCursor);
        /// <summary>
        /// With LR_LOADFROMFILE and a zero hinst, stName is read as a file path. That is why byte
        /// and stream sources are first written to a temporary file. IntPtr.Zero is returned on
        /// failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern IntPtr LoadImage(IntPtr hinst, String stName, int nType, int cxDesired, int cyDesired, int nFlags);
        /// <summary>
        /// Builds a cursor from the mask and color bitmaps in ICONINFO. Every caller deletes its
        /// two HBITMAPs in a finally block right after this call.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CreateIconIndirect([In, MarshalAs(UnmanagedType.LPStruct)] ICONINFO iconInfo);
        /// <summary>
        /// Draws image i of a native image list onto a device context. With ILD_MASK it draws the
        /// list's mask instead of the colored image, and that output becomes the cursor's AND mask
        /// here.
        /// </summary>
        [DllImport("comctl32.dll", CharSet = CharSet.Auto)]
        public static extern bool ImageList_Draw(IntPtr himl, int i, IntPtr hdcDst, int x, int y, int fStyle);
        /// <summary>
        /// Frees the GDI bitmaps that Bitmap.GetHbitmap returns; the managed Bitmap does not
        /// release them.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        internal const int ILD_MASK = 0x00000010;

        /// <summary>
        /// Sequential layout matches the Win32 ICONINFO structure. Because it is a class, LPStruct
        /// marshals it as a pointer. fIcon is set to 0 to mark a cursor, so the hotspot fields take
        /// effect.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class ICONINFO
        {
            public int fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }
        /// <summary>
        /// Win32 LoadImage flag values and image type. LR_LOADFROMFILE and LR_DEFAULTSIZE are OR-ed
        /// together in LoadFromFileEx and LoadFromStream.
        /// </summary>
        internal const int LR_DEFAULTCOLOR = 0x00000000;
        internal const int LR_LOADFROMFILE = 0x00000010;
        internal const int LR_DEFAULTSIZE = 0x00000040;
        internal const int IMAGE_CURSOR = 2;

        /// <summary>
        /// Gives IMAGE_CURSOR as a typed enum member with the same value.
        /// </summary>
        internal enum LoadCursorType
        {
            IMAGE_CURSOR = ExtCursor.IMAGE_CURSOR,
        }

        /// <summary>
        /// Gives the LoadImage flag constants as enum members with equal values.
        /// </summary>
        internal enum LoadImageCustom
        {
            LR_DEFAULTCOLOR = ExtCursor.LR_DEFAULTCOLOR,
            LR_LOADFROMFILE = ExtCursor.LR_LOADFROMFILE,
            LR_DEFAULTSIZE = ExtCursor.LR_DEFAULTSIZE,
        }

        #endregion

        #region "Constructors"

        public ExtCursor()
        {
            //This constructor is used by the designer and reloads a persisted cursor
            //Having this parameterless constructor is necessary for the designer to offer up this control when
            //adding new cursors
            _LoadFrom = _DesignLoadCursorFrom.None;
        }

        /// <summary>
        /// Builds an owned cursor straight from a color image and a mask supplied by the caller.
        /// The caller keeps both bitmaps and must dispose them.
        /// </summary>
        public ExtCursor(Bitmap pCursorImage, Bitmap pCursorMaskImage, Point pHotSpot)
        {
            _LoadFrom = _DesignLoadCursorFrom.FromImage;

            this.ConstructFromImage(pCursorImage, pCursorMaskImage, pHotSpot);
        }

        /// <summary>
        /// Takes the transparent color from the bottom-left pixel (0, Height-1), derives a mask
        /// from it and builds the cursor. The two intermediate bitmaps belong to this constructor
        /// and are disposed whether or not ConstructFromImage succeeds.
        /// </summary>
        public ExtCursor(Bitmap pCursorImage, Point pHotSpot)
        {
            Bitmap _ImageBitmap = null;
            Bitmap _ImageMaskBitmap = null;

            _LoadFrom = _DesignLoadCursorFrom.FromImage;

            Color _TransparentColor = pCursorImage.GetPixel(0, pCursorImage.Height - 1);

            // CreateImageAndMask runs before the try block, so if it throws there are no bitmaps
            // to release yet.
            Bitmap[] _Bitmaps = CreateImageAndMask(pCursorImage, _TransparentColor, false);
            _ImageBitmap = _Bitmaps[0];
            _ImageMaskBitmap = _Bitmaps[1];

            try
            {
                this.ConstructFromImage(_ImageBitmap, _ImageMaskBitmap, pHotSpot);
            }
            finally
            {
                if (_ImageBitmap != null)
                {
                    _ImageBitmap.Dispose();
                }
                if (_ImageMaskBitmap != null)
                {
                    _ImageMaskBitmap.Dispose();
                }
            }
        }

        /// <summary>
        /// Same as the previous constructor, with optional crosshairs. When pWithCrossHairs is true
        /// the image sits on a canvas twice its size at offset (7,7), and pHotSpot is used as given
        /// in that larger canvas. For example, (5,5) puts the hotspot at the crosshair centre.
        /// </summary>
        public ExtCursor(Bitmap pCursorImage, Point pHotSpot, Boolean pWithCrossHairs)
        {
            Bitmap _ImageBitmap = null;
            Bitmap _ImageMaskBitmap = null;

            _LoadFrom = _DesignLoadCursorFrom.FromImage;

            Color _TransparentColor = pCursorImage.GetPixel(0, pCursorImage.Height - 1);

            Bitmap[] _Bitmaps = CreateImageAndMask(pCursorImage, _TransparentColor, pWithCrossHairs);
            _ImageBitmap = _Bitmaps[0];
            _ImageMaskBitmap = _Bitmaps[1];

            try
            {
                this.ConstructFromImage(_ImageBitmap, _ImageMaskBitmap, pHotSpot);
            }
            finally
            {
                if (_ImageBitmap != null)
                {
                    _ImageBitmap.Dispose();
                }
                if (_ImageMaskBitmap != null)
                {
                    _ImageMaskBitmap.Dispose();
                }
            }
        }

        /// <summary>
        /// Uses the transparent color given by the caller instead of sampling the bottom-left
        /// pixel.
        /// </summary>
        public ExtCursor(Bitmap pCursorImage, Color pTransparentColor, Point pHotSpot)
        {
            Bitmap _ImageBitmap = null;
            Bitmap _ImageMaskBitmap = null;

            _LoadFrom = _DesignLoadCursorFrom.FromImage;

            Bitmap[] _Bitmaps = CreateImageAndMask(pCursorImage, pTransparentColor, false);
            _ImageBitmap = _Bitmaps[0];
            _ImageMaskBitmap = _Bitmaps[1];

            try
            {
                this.ConstructFromImage(_ImageBitmap, _ImageMaskBitmap, pHotSpot);
            }
            finally
            {
                if (_ImageBitmap != null)
                {
                    _ImageBitmap.Dispose();
                }
                if (_ImageMaskBitmap != null)
                {
                    _ImageMaskBitmap.Dispose();
                }
            }
        }

        /// <summary>
        /// Transparent color from the caller plus the optional crosshair canvas; the intermediate
        /// bitmaps are disposed as in the other image constructors.
        /// </summary>
        public ExtCursor(Bitmap pCursorImage, Color pTransparentColor, Point pHotSpot, Boolean pWithCrossHairs)
        {
            Bitmap _ImageBitmap = null;
            Bitmap _ImageMaskBitmap = null;

            _LoadFrom = _DesignLoadCursorFrom.FromImage;

            Bitmap[] _Bitmaps = CreateImageAndMask(pCursorImage, pTransparentColor, pWithCrossHairs);
            _ImageBitmap = _Bitmaps[0];
            _ImageMaskBitmap = _Bitmaps[1];

            try
            {
                this.ConstructFromImage(_ImageBitmap, _ImageMaskBitmap, pHotSpot);
            }
            finally
            {
                if (_ImageBitmap != null)
                {
                    _ImageBitmap.Dispose();
                }
                if (_ImageMaskBitmap != null)
                {
                    _ImageMaskBitmap.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds from one image-list entry. The mask comes from the list's own transparency, so no
        /// color is passed in.
        /// </summary>
        public ExtCursor(ImageList pImageList, int pImageIndex, Point pHotSpot)
        {
            _LoadFrom = _DesignLoadCursorFrom.FromImage;

            this.ConstructFromImageList(pImageList, pImageIndex, pHotSpot, false);
        }

        /// <summary>
        /// Image-list variant with the optional crosshair canvas built in ConstructFromImageList.
        /// </summary>
        public ExtCursor(ImageList pImageList, int pImageIndex, Point pHotSpot, Boolean pWithCrossHairs)
        {
            _LoadFrom = _DesignLoadCursorFrom.FromImage;

            this.ConstructFromImageList(pImageList, pImageIndex, pHotSpot, pWithCrossHairs);
        }

        /// <summary>
        /// File constructor with sharing turned on.
        /// </summary>
        public ExtCursor(String pFilename)
            : this(pFilename, true)
        {
        }

        public ExtCursor(String pFilename, Boolean pShareable)
        {
            // _LoadFrom is set first so a later ReBuildCursor, for example after a size change,
            // knows to reload from _CursorLocation.
            _LoadFrom = _DesignLoadCursorFrom.File;

            Boolean _SharedCursorAssigned = false;

            if (pShareable)
            {
                _SharedHandle = true;
                _CursorLocation = pFilename;
                // The assembly argument is null because the source is a file. A false return falls
                // through to loading the file privately with the current default size settings.
                _SharedCursorAssigned = ExtCursorsSharedRepository.Instance.AssignSharedHandle(this, _DefaultSize, _PreferredSize, null);
            }

            if (!_SharedCursorAssigned)
            {
                _SharedHandle = false;
                // Kept for a non-shared cursor too, so that a rebuild at a new size reloads the file.
                _CursorLocation = pFilename;

                FileStream _CursorFileStream = null;
                try
                {
                    // FileMode.Open throws when the file is missing. LoadFromStream throws "Unable
                    // to load cursor" when the bytes are not a cursor LoadImage can read.
                    _CursorFileStream = new FileStream(pFilename, FileMode.Open, FileAccess.Read);
                    this.LoadFromStream(_CursorFileStream);
                }
                finally
                {
                    if (_CursorFileStream != null)
                    {
                        _CursorFileStream.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Loads from the raw bytes of a cursor file. Never shared, and it throws when LoadImage
        /// returns no handle.
        /// </summary>
        public ExtCursor(byte[] pCursorData)
        {
            _LoadFrom = _DesignLoadCursorFrom.RuntimeCreated;

            this.LoadFromStream(pCursorData);
        }

        /// <summary>
        /// The stream is read in full from position 0 and rewound afterwards. The caller keeps it
        /// and must dispose it.
        /// </summary>
        public ExtCursor(Stream pCursorStream)
        {
            _LoadFrom = _DesignLoadCursorFrom.RuntimeCreated;

            this.LoadFromStream(pCursorStream);
        }

        /// <summary>
        /// Resource constructor with sharing turned on.
        /// </summary>
        public ExtCursor(Assembly pResourceAssembly, String pResXName, String pResourceName)
            : this(pResourceAssembly, pResXName, pResourceName, true)
        {
        }

        public ExtCursor(Assembly pResourceAssembly, String pResXName, String pResourceName, Boolean pShareable)
        {
            // RuntimeCreatedResxResource is not one of the sources ReBuildCursor reloads, so
            // rebuilding such an instance only drops its handle.
            _LoadFrom = _DesignLoadCursorFrom.RuntimeCreatedResxResource;

            Boolean _SharedCursorAssigned = false;

            if (pShareable)
            {
                _SharedHandle = true;
                _ResXName = pResXName;
                _ResourceName = pResourceName;
                // pResourceAssembly is passed on so the repository gets the assembly that holds
                // the resource.
                _SharedCursorAssigned = ExtCursorsSharedRepository.Instance.AssignSharedHandle(this, _DefaultSize, _PreferredSize, pResourceAssembly);
            }

            if (!_SharedCursorAssigned)
            {
                ResourceManager _CursorResourceManager = new ResourceManager(pResXName, pResourceAssembly);
                // GetObject returns null for a missing entry, and the MemoryStream built from it
                // in LoadFromStream then throws ArgumentNullException. An entry stored as a type
                // other than byte[] fails the cast.
                byte[] _ResourceBytes = (byte[])_CursorResourceManager.GetObject(pResourceName);
                this.LoadFromStream(_ResourceBytes);
            }
        }

        /// <summary>
        /// Sized file constructor with sharing turned on.
        /// </summary>
        public ExtCursor(String pFilename, Boolean pDefaultSize, Size pPreferredSize)
            : this(pFilename, pDefaultSize, pPreferredSize, true)
        {
        }

        public ExtCursor(String pFilename, Boolean pDefaultSize, Size pPreferredSize, Boolean pShareable)
        {
            _LoadFrom = _DesignLoadCursorFrom.File;

            Boolean _SharedCursorAssigned = false;

            if (pShareable)
            {
                _CursorLocation = pFilename;
                _SharedHandle = true;
                // The size settings are stored before the repository call so they can be passed
                // along with it. LoadFromFileEx stores them again on the private path.
                _DefaultSize = pDefaultSize;
                _PreferredSize = new Size(pPreferredSize.Width, pPreferredSize.Height);
                _SharedCursorAssigned = ExtCursorsSharedRepository.Instance.AssignSharedHandle(this, _DefaultSize, _PreferredSize, null);
            }

            if (!_SharedCursorAssigned)
            {
                _SharedHandle = false;
                _CursorLocation = pFilename;

                // Unlike the unsized file constructor, this passes the path straight to LoadImage.
                // A failed load leaves the handle at zero instead of throwing.
                this.LoadFromFileEx(pFilename, pDefaultSize, pPreferredSize);
            }
        }

        /// <summary>
        /// Sized byte-array variant. A failed load leaves no handle and does not throw.
        /// </summary>
        public ExtCursor(byte[] pCursorData, Boolean pDefaultSize, Size pPreferredSize)
        {
            _LoadFrom = _DesignLoadCursorFrom.RuntimeCreated;

            this.LoadFromStreamEx(pCursorData, pDefaultSize, pPreferredSize);
        }

        /// <summary>
        /// Sized stream variant. The stream is copied from position 0 and left rewound for the
        /// caller.
        /// </summary>
        public ExtCursor(Stream pCursorStream, Boolean pDefaultSize, Size pPreferredSize)
        {
            _LoadFrom = _DesignLoadCursorFrom.RuntimeCreated;

            this.LoadFromStreamEx(pCursorStream, pDefaultSize, pPreferredSize);
        }

        /// <summary>
        /// Sized resource constructor with sharing turned on.
        /// </summary>
        public ExtCursor(Assembly pResourceAssembly, String pResXName, String pResourceName, Boolean pDefaultSize, Size pPreferredSize)
            : this(pResourceAssembly, pResXName, pResourceName, pDefaultSize, pPreferredSize, true)
        {
        }

        public ExtCursor(Assembly pResourceAssembly, String pResXName, String pResourceName, Boolean pDefaultSize, Size pPreferredSize, Boolean pShareable)
        {
            _LoadFrom = _DesignLoadCursorFrom.RuntimeCreatedResxResource;

            Boolean _SharedCursorAssigned = false;

            if (pShareable)
            {
                _SharedHandle = true;
                _ResXName = pResXName;
                _ResourceName = pResourceName;
                _DefaultSize = pDefaultSize;
                _PreferredSize = new Size(pPreferredSize.Width, pPreferredSize.Height);
                // Both size settings are passed so the handle the repository returns matches the
                // requested size.
                _SharedCursorAssigned = ExtCursorsSharedRepository.Instance.AssignSharedHandle(this, _DefaultSize, _PreferredSize, pResourceAssembly);
            }

            if (!_SharedCursorAssigned)
            {
                ResourceManager _CursorResourceManager = new ResourceManager(pResXName, pResourceAssembly);
                byte[] _ResourceBytes = (byte[])_CursorResourceManager.GetObject(pResourceName);
                // Same GetObject and cast rules as the unsized resource constructor, but a
                // LoadImage failure here does not throw.
                this.LoadFromStreamEx(_ResourceBytes, pDefaultSize, pPreferredSize);
            }
        }

        /// <summary>
        /// Builds an owned cursor from one image-list entry, with the mask taken from the list's
        /// ILD_MASK rendering and the hotspot at pHotSpot.
        /// </summary>
        private void ConstructFromImageList(ImageList pImageList, int pImageIndex, Point pHotSpot, Boolean pWithCrossHairs)
        {
            IntPtr _MaskBitmapHBitmap = System.IntPtr.Zero;
            IntPtr _ImageBitmapHBitmap = System.IntPtr.Zero;
            Bitmap _ImageBitmap = null;
            Bitmap _ImageMaskBitmap = null;
            Graphics _ImageMaskGrfx = null;

            // Crosshair path: both bitmaps are twice the list's image size. For a 16x16 list, the
            // canvas is 32x32, the two lines span 0..10 and cross at (5,5), and the list image is
            // drawn at (7,7), covering (7,7) to (22,22).
            if (pWithCrossHairs)
            {
                ImageList _CrosshairImageList = null;
                Graphics _CrosshairGraphics = null;
                Brush _TransparentBrush = null;
                try
                {
                    // A second native list is needed because ImageList_Draw reads masks from a
                    // list handle. Adding the composed bitmap with Color.Transparent as its key
                    // masks out every pixel left transparent.
                    _CrosshairImageList = new ImageList();
                    _CrosshairImageList.TransparentColor = Color.Transparent;
                    _CrosshairImageList.ImageSize = new Size(pImageList.ImageSize.Width * 2, pImageList.ImageSize.Height * 2);

                    _ImageBitmap = new Bitmap(pImageList.ImageSize.Width * 2, pImageList.ImageSize.Height * 2);
                    _ImageMaskBitmap = new Bitmap(pImageList.ImageSize.Width * 2, pImageList.ImageSize.Height * 2);

                    _CrosshairGraphics = Graphics.FromImage(_ImageBitmap);
                    _TransparentBrush = new SolidBrush(Color.Transparent);
                    // The canvas is filled with transparent first, so only the crosshair and the
                    // drawn image end up opaque in the mask.
                    _CrosshairGraphics.FillRectangle(_TransparentBrush, 0, 0, pImageList.ImageSize.Width * 2, pImageList.ImageSize.Height * 2);
                    _CrosshairGraphics.DrawLine(SystemPens.WindowText, 5, 0, 5, 10);
                    _CrosshairGraphics.DrawLine(SystemPens.WindowText, 0, 5, 10, 5);

                    // The image is drawn after the lines, so where they overlap (7..10 on each
                    // axis) the image pixels win.
                    pImageList.Draw(_CrosshairGraphics, new Point(7, 7), pImageIndex);

                    // The drawing surface is released before the bitmap is copied into the list,
                    // so the list receives the finished drawing.
                    _CrosshairGraphics.Dispose();
                    _CrosshairGraphics = null;

                    _CrosshairImageList.Images.Add(_ImageBitmap, Color.Transparent);

                    _ImageMaskGrfx = Graphics.FromImage(_ImageMaskBitmap);
                    // GetHdc locks the Graphics until ReleaseHdc is called, so the release must
                    // come before any further use or disposal.
                    IntPtr _HDC = _ImageMaskGrfx.GetHdc();
                    ExtCursor.ImageList_Draw(_CrosshairImageList.Handle, 0, _HDC, 0, 0, ExtCursor.ILD_MASK);
                    _ImageMaskGrfx.ReleaseHdc(_HDC);

                    // GetHbitmap returns new GDI bitmaps. Both are deleted in the finally block
                    // once CreateIconIndirect has used them.
                    _MaskBitmapHBitmap = _ImageMaskBitmap.GetHbitmap();
                    _ImageBitmapHBitmap = _ImageBitmap.GetHbitmap();

                    ExtCursor.ICONINFO _IconInfo = new ExtCursor.ICONINFO();
                    _IconInfo.fIcon = 0;
                    _IconInfo.xHotspot = pHotSpot.X;
                    _IconInfo.yHotspot = pHotSpot.Y;
                    _IconInfo.hbmMask = _MaskBitmapHBitmap;
                    _IconInfo.hbmColor = _ImageBitmapHBitmap;
                    // Owned is true, so DropCursor will destroy this handle. A zero result from
                    // CreateIconIndirect leaves the instance without a handle and does not throw.
                    this.AssignHCursor(ExtCursor.CreateIconIndirect(_IconInfo), true);
                }
                finally
                {
                    if (_CrosshairImageList != null)
                    {
                        _CrosshairImageList.Dispose();
                    }
                    if (_ImageMaskGrfx != null)
                    {
                        _ImageMaskGrfx.Dispose();
                    }
                    if (_TransparentBrush != null)
                    {
                        _TransparentBrush.Dispose();
                    }
                    if (_ImageBitmap != null)
                    {
                        _ImageBitmap.Dispose();
                    }
                    if (_ImageMaskBitmap != null)
                    {
                        _ImageMaskBitmap.Dispose();
                    }
                    if (_MaskBitmapHBitmap != System.IntPtr.Zero)
                    {
                        DeleteObject(_MaskBitmapHBitmap);
                    }
                    if (_ImageBitmapHBitmap != System.IntPtr.Zero)
                    {
                        DeleteObject(_ImageBitmapHBitmap);
                    }
                }
            }
            else
            {
                try
                {
                    // Without crosshairs the mask has the list's image size and is drawn straight
                    // from the caller's list, using its transparency setting.
                    _ImageMaskBitmap = new Bitmap(pImageList.ImageSize.Width, pImageList.ImageSize.Height);
                    _ImageMaskGrfx = Graphics.FromImage(_ImageMaskBitmap);
                    IntPtr _HDC = _ImageMaskGrfx.GetHdc();
                    ExtCursor.ImageList_Draw(pImageList.Handle, pImageIndex, _HDC, 0, 0, ExtCursor.ILD_MASK);
                    _ImageMaskGrfx.ReleaseHdc(_HDC);

                    // The Images indexer returns a new Bitmap on each access, so disposing it in
                    // the finally block leaves the caller's list intact.
                    _ImageBitmap = (Bitmap)pImageList.Images[pImageIndex];
                    _MaskBitmapHBitmap = _ImageMaskBitmap.GetHbitmap();
                    _ImageBitmapHBitmap = _ImageBitmap.GetHbitmap();

                    ExtCursor.ICONINFO _IconInfo = new ExtCursor.ICONINFO();
                    _IconInfo.fIcon = 0;
                    _IconInfo.xHotspot = pHotSpot.X;
                    _IconInfo.yHotspot = pHotSpot.Y;
                    _IconInfo.hbmMask = _MaskBitmapHBitmap;
                    _IconInfo.hbmColor = _ImageBitmapHBitmap;
                    this.AssignHCursor(ExtCursor.CreateIconIndirect(_IconInfo), true);
                }
                finally
                {
                    if (_ImageMaskGrfx != null)
                    {
                        _ImageMaskGrfx.Dispose();
                    }
                    if (_ImageMaskBitmap != null)
                    {
                        _ImageMaskBitmap.Dispose();
                    }
                    if (_ImageBitmap != null)
                    {
                        _ImageBitmap.Dispose();
                    }
                    if (_MaskBitmapHBitmap != System.IntPtr.Zero)
                    {
                        DeleteObject(_MaskBitmapHBitmap);
                    }
                    if (_ImageBitmapHBitmap != System.IntPtr.Zero)
                    {
                        DeleteObject(_ImageBitmapHBitmap);
                    }
                }
            }
        }

        /// <summary>
        /// Returns [color image, mask]. The caller owns both and must dispose them. The mask comes
        /// from ImageList_Draw with ILD_MASK and pTransparentColor as the list's key, so pixels of
        /// that color become transparent in the cursor.
        /// </summary>
        Bitmap[] CreateImageAndMask(Bitmap pCursorBitmap, Color pTransparentColor, Boolean pWithCrossHairs)
        {
            Bitmap[] _Return = new Bitmap[2];
            Bitmap _ImageBitmap;
            Bitmap _ImageMaskBitmap;
            Bitmap _CrosshairBitmap = null;
            ImageList _CrosshairImageList = null;
            Graphics _CrosshairGraphics = null;
            Brush _TransparentBrush = null;
            try
            {
                if (pWithCrossHairs)
                {
                    // Crosshair path: both canvases are doubled and the background is filled with
                    // pTransparentColor, so it is masked out along with the image's own
                    // transparent pixels.
                    _ImageMaskBitmap = new Bitmap(pCursorBitmap.Width * 2, pCursorBitmap.Height * 2);
                    _CrosshairBitmap = new Bitmap(pCursorBitmap.Width * 2, pCursorBitmap.Height * 2);
                    _CrosshairGraphics = Graphics.FromImage(_CrosshairBitmap);
                    _TransparentBrush = new SolidBrush(pTransparentColor);
                    _CrosshairGraphics.FillRectangle(_TransparentBrush, 0, 0, pCursorBitmap.Width * 2, pCursorBitmap.Height * 2);
                    _CrosshairGraphics.DrawLine(SystemPens.WindowText, 5, 0, 5, 10);
                    _CrosshairGraphics.DrawLine(SystemPens.WindowText, 0, 5, 10, 5);
                    // Drawing into a rectangle of the source size keeps the image at its pixel
                    // size whatever resolution the bitmap records.
                    _CrosshairGraphics.DrawImage(pCursorBitmap, new Rectangle(7, 7, pCursorBitmap.Width, pCursorBitmap.Height));
                    _CrosshairGraphics.Dispose();
                    _CrosshairGraphics = null;

                    _CrosshairImageList = new ImageList();
                    _CrosshairImageList.TransparentColor = pTransparentColor;
                    _CrosshairImageList.ImageSize = new Size(pCursorBitmap.Width * 2, pCursorBitmap.Height * 2);
                    // Adding the bitmap with the key color makes the native list build the mask
                    // that ImageList_Draw renders below.
                    _CrosshairImageList.Images.Add(_CrosshairBitmap, pTransparentColor);
                    _CrosshairGraphics = Graphics.FromImage(_ImageMaskBitmap);
                    IntPtr _HDC = _CrosshairGraphics.GetHdc();
                    ExtCursor.ImageList_Draw(_CrosshairImageList.Handle, 0, _HDC, 0, 0, ExtCursor.ILD_MASK);
                    _CrosshairGraphics.ReleaseHdc(_HDC);
                    // Images[0] returns a copy, which survives the disposal of the list in the
                    // finally block.
                    _ImageBitmap = (Bitmap)_CrosshairImageList.Images[0];
                }
                else
                {
                    // Without crosshairs the mask and the list match the source size. The source
                    // bitmap is neither changed nor disposed here.
                    _ImageMaskBitmap = new Bitmap(pCursorBitmap.Width, pCursorBitmap.Height);
                    _CrosshairImageList = new ImageList();
                    _CrosshairImageList.TransparentColor = pTransparentColor;
                    _CrosshairImageList.ImageSize = new Size(pCursorBitmap.Width, pCursorBitmap.Height);
                    _CrosshairImageList.Images.Add(pCursorBitmap, pTransparentColor);
                    _CrosshairGraphics = Graphics.FromImage(_ImageMaskBitmap);
                    IntPtr _HDC = _CrosshairGraphics.GetHdc();
                    ExtCursor.ImageList_Draw(_CrosshairImageList.Handle, 0, _HDC, 0, 0, ExtCursor.ILD_MASK);
                    _CrosshairGraphics.ReleaseHdc(_HDC);
                    _ImageBitmap = (Bitmap)_CrosshairImageList.Images[0];
                }

                _Return[0] = _ImageBitmap;
                _Return[1] = _ImageMaskBitmap;

            }
            finally
            {
                // Only temporaries are released here. The two returned bitmaps stay alive for the
                // caller.
                if (_CrosshairBitmap != null)
                {
                    _CrosshairBitmap.Dispose();
                }
                if (_TransparentBrush != null)
                {
                    _TransparentBrush.Dispose();
                }
                if (_CrosshairGraphics != null)
                {
                    _CrosshairGraphics.Dispose();
                }
                if (_CrosshairImageList != null)
                {
                    _CrosshairImageList.Dispose();
                }
            }
            return _Return;
        }

        /// <summary>
        /// Converts both bitmaps to HBITMAPs, builds an owned cursor from them and deletes the
        /// HBITMAPs. The Bitmap objects are left for the caller to dispose.
        /// </summary>
        private void ConstructFromImage(Bitmap pCursorImage, Bitmap pCursorMaskImage, Point pHotSpot)
        {
            IntPtr _MaskBitmapHBitmap = System.IntPtr.Zero;
            IntPtr _ImageBitmapHBitmap = System.IntPtr.Zero;

            try
            {
                // The mask is converted first. If the second GetHbitmap throws, the finally block
                // still deletes the first.
                _MaskBitmapHBitmap = pCursorMaskImage.GetHbitmap();
                _ImageBitmapHBitmap = pCursorImage.GetHbitmap();

                ExtCursor.ICONINFO _IconInfo = new ExtCursor.ICONINFO();
                _IconInfo.fIcon = 0;
                _IconInfo.xHotspot = pHotSpot.X;
                _IconInfo.yHotspot = pHotSpot.Y;
                _IconInfo.hbmMask = _MaskBitmapHBitmap;
                _IconInfo.hbmColor = _ImageBitmapHBitmap;
                this.AssignHCursor(ExtCursor.CreateIconIndirect(_IconInfo), true);
            }
            finally
            {
                if (_MaskBitmapHBitmap != System.IntPtr.Zero)
                {
                    DeleteObject(_MaskBitmapHBitmap);
                }
                if (_ImageBitmapHBitmap != System.IntPtr.Zero)
                {
                    DeleteObject(_ImageBitmapHBitmap);
                }
            }

        }

        /// <summary>
        /// Wraps the bytes in a MemoryStream and returns whether a handle was assigned. The stream
        /// is disposed even when loading throws.
        /// </summary>
        private Boolean LoadFromStreamEx(byte[] pCursorData, Boolean pDefaultSize, Size pPreferredSize)
        {
            Boolean _Return;
            MemoryStream _CursorMemoryStream = new MemoryStream(pCursorData);
            try
            {
                _Return = this.LoadFromStreamEx(_CursorMemoryStream, pDefaultSize, pPreferredSize);
            }
            finally
            {
                _CursorMemoryStream.Dispose();
            }
            return _Return;
        }

        /// <summary>
        /// Copies the stream to a temporary file and loads it through LoadFromFileEx. Returns false
        /// instead of throwing when LoadImage fails. The temporary file is removed in the finally
        /// block, and deletion errors are ignored.
        /// </summary>
        private Boolean LoadFromStreamEx(Stream pCursorStream, Boolean pDefaultSize, Size pPreferredSize)
        {
            Boolean _Return = false;
            FileStream _CursorFileStream = null;
            String _FileName = "";
            try
            {
                // GetTempFileName creates an empty file, so FileMode.Open succeeds and the copy
                // starts at offset 0.
                _FileName = Path.GetTempFileName();
                _CursorFileStream = new FileStream(_FileName, FileMode.Open, FileAccess.Write, FileShare.None);
                StreamTransfer(pCursorStream, _CursorFileStream);
                _CursorFileStream.Flush();
                // The file is closed before LoadImage runs, so its contents are complete and
                // FileShare.None no longer blocks reading it.
                _CursorFileStream.Close();
                _CursorFileStream.Dispose();
                _CursorFileStream = null;

                _Return = this.LoadFromFileEx(_FileName, pDefaultSize, pPreferredSize);
            }
            finally
            {
                if (_CursorFileStream != null)
                {
                    _CursorFileStream.Close();
                    _CursorFileStream.Dispose();
                    _CursorFileStream = null;
                }
                if (_FileName != "" && File.Exists(_FileName))
                {
                    try
                    {
                        File.Delete(_FileName);
                    }
                    catch
                    {
                    }
                }
            }
            return _Return;

        }

        /// <summary>
        /// Stores the size settings first so later rebuilds reuse them. With pDefaultSize true the
        /// flags are 0x10 | 0x40 = 0x50, and a (0,0) size then gives the system cursor size. With
        /// false and (0,0), the size stored in the file is used.
        /// </summary>
        private Boolean LoadFromFileEx(String pFilename, Boolean pDefaultSize, Size pPreferredSize)
        {
            _DefaultSize = pDefaultSize;
            _PreferredSize = new Size(pPreferredSize.Width, pPreferredSize.Height);
            int _CursorFlags = ExtCursor.LR_LOADFROMFILE;
            if (_DefaultSize)
            {
                _CursorFlags = _CursorFlags | ExtCursor.LR_DEFAULTSIZE;
            }

            // Owned is true for any handle LoadImage returns. A zero handle makes AssignHCursor
            // return false.
            return this.AssignHCursor(ExtCursor.LoadImage(IntPtr.Zero, pFilename, ExtCursor.IMAGE_CURSOR, _PreferredSize.Width, _PreferredSize.Height, _CursorFlags), true);
        }

        /// <summary>
        /// Byte-array wrapper around LoadFromStream. It throws when no handle can be loaded.
        /// </summary>
        private void LoadFromStream(byte[] pCursorData)
        {
            MemoryStream _CursorMemoryStream = new MemoryStream(pCursorData);
            try
            {
                this.LoadFromStream(_CursorMemoryStream);
            }
            finally
            {
                _CursorMemoryStream.Dispose();
            }
        }

        /// <summary>
        /// Same temporary-file approach as LoadFromStreamEx, but it uses the current _DefaultSize
        /// and _PreferredSize fields and throws when LoadImage returns no handle.
        /// </summary>
        private void LoadFromStream(Stream pCursorStream)
        {
            FileStream _CursorFileStream = null;
            String _FileName = "";
            try
            {
                _FileName = Path.GetTempFileName();
                _CursorFileStream = new FileStream(_FileName, FileMode.Open, FileAccess.Write, FileShare.None);
                StreamTransfer(pCursorStream, _CursorFileStream);
                _CursorFileStream.Flush();
                _CursorFileStream.Close();
                _CursorFileStream.Dispose();
                _CursorFileStream = null;
                
                int _CursorFlags = ExtCursor.LR_LOADFROMFILE;
                if (_DefaultSize)
                {
                    _CursorFlags = _CursorFlags | ExtCursor.LR_DEFAULTSIZE;
                }

                // The throw happens inside the try, so the finally block still closes and deletes
                // the temporary file.
                if (!this.AssignHCursor(ExtCursor.LoadImage(IntPtr.Zero, _FileName, ExtCursor.IMAGE_CURSOR, _PreferredSize.Width, _PreferredSize.Height, _CursorFlags), true))
                {
                    throw new Exception("Unable to load cursor");
                }
            }
            finally
            {
                if (_CursorFileStream != null)
                {
                    _CursorFileStream.Close();
                    _CursorFileStream.Dispose();
                    _CursorFileStream = null;
                }
                if (_FileName != "" && File.Exists(_FileName))
                {
                    try
                    {
                        File.Delete(_FileName);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The Cursor wrapper is always disposed. The native handle is destroyed only when owned,
        /// so a handle this instance does not own stays in _HCursor. HandleDestroyed is raised only
        /// after a successful DestroyCursor and only when disposing is false. Exceptions from
        /// DestroyCursor are swallowed.
        /// </summary>
        private void DropCursor(Boolean disposing)
        {
            if (_Cursor != null)
            {
                _Cursor.Dispose();
                _Cursor = null;
            }
            if (_OwnedHandle && _HCursor != System.IntPtr.Zero)
            {
                try
                {
                    if (DestroyCursor(_HCursor))
                    {
                        _HCursor = System.IntPtr.Zero;
                        _OwnedHandle = false;
                        if (!disposing)
                        {
                            this.DoHandleDestroyed();
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Order of work: drop the current cursor, try the shared repository at runtime, call
        /// RemovePreviousReferences, then load from the first source available among the cached
        /// stream, a File source and a ResxResource source. Other _LoadFrom values leave the
        /// instance without a cursor unless a stream is cached.
        /// </summary>
        private void ReBuildCursor()
        {
            // de-allocate the CursorID
            DropCursor(false);

            // A shared handle is only requested at runtime and only for File or ResxResource
            // sources, with a null assembly. A true result ends the rebuild.
            if (!DesignMode && _SharedHandle)
            {
                if (_LoadFrom == _DesignLoadCursorFrom.File || _LoadFrom == _DesignLoadCursorFrom.ResxResource)
                {
                    if (ExtCursorsSharedRepository.Instance.AssignSharedHandle(this, _DefaultSize, _PreferredSize, null))
                    {
                        return;
                    }
                }
            }

            if (!DesignMode)
            {
                // Reached at runtime only when no shared handle was taken, and before this
                // instance loads its own handle.
                ExtCursorsSharedRepository.Instance.RemovePreviousReferences(this, true);
            }

            Boolean _Assigned = false;
            // The cached stream takes priority over every other source, so design-time
            // LocalResource cursors and any source whose bytes were cached load from memory. The
            // Boolean result is not checked.
            if (_CursorStream != null)
            {
                //Use the cursor stream
                this.LoadFromStreamEx(_CursorStream, _DefaultSize, _PreferredSize);
            }
            else if (_LoadFrom == _DesignLoadCursorFrom.File)
            {
                // LocalPath may point to a copy under the executable's folder instead of
                // _CursorLocation.
                this.LoadFromFileEx(LocalPath, _DefaultSize, _PreferredSize);

                // In the designer, after a successful load, the file bytes are cached. That branch
                // only runs when no stream was cached, so later rebuilds take the stream branch.
                if (DesignMode)
                {
                    if (_Cursor != null)
                    {
                        this.LoadCursorStreamFromFile(_CursorLocation);
                    }
                }
            }
            else if (_LoadFrom == _DesignLoadCursorFrom.ResxResource)
            {
                if (DesignMode)
                {
                    // In the designer the cursor is read from the .resx source file itself, and
                    // its bytes are cached only if LoadImage accepted it.
                    _Assigned = this.LoadFromFileEx(_Filename, _DefaultSize, _PreferredSize);

                    if (_Assigned)
                    {
                        this.LoadCursorStreamFromFile(_Filename);
                    }
                }
                else
                {
                    try
                    {
                        // The resource is looked up in the entry assembly, not in this library. A
                        // missing resource or a failed cast ends in the message box instead of an
                        // exception.
                        Assembly _Assembly = Assembly.GetEntryAssembly();
                        ResourceManager _CursorResourceManager = new ResourceManager(_ResXName, _Assembly);
                        byte[] _ResourceBytes = (byte[])_CursorResourceManager.GetObject(_ResourceName);

                        // The bytes are kept in _CursorStream, so a later rebuild, such as one
                        // after a size change, takes the stream branch without using the
                        // ResourceManager.
                        _CursorStream = new MemoryStream(_ResourceBytes);

                        this.LoadFromStreamEx(_CursorStream, this._DefaultSize, this._PreferredSize);
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show("Error loading cursor resource: " + _ResXName + "." + _ResourceName + "\r" + ex.Message, "ExtCursor Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Example: a stored "a\b\c.cur" with the executable in D tries D\c.cur, then D\b\c.cur,
        /// then D\b\a\c.cur, adding the innermost directory first. If none exists it returns the
        /// last path tried. In the designer, or when _CursorFileLocal is false, it returns
        /// _CursorLocation unchanged.
        /// </summary>
        internal String LocalPath
        {
            get
            {
                if (!DesignMode && _CursorFileLocal)
                {
                    String _FullPath = _CursorLocation;
                    String _BestPath = Path.GetDirectoryName(Application.ExecutablePath);
                    String _DirPath = Path.GetDirectoryName(_CursorLocation);
                    Boolean _FileExists = false;

                    do
                    {
                        _FullPath = _BestPath + "\\" + Path.GetFileName(_FullPath);
                        _FileExists = File.Exists(_FullPath);

                        if (!_FileExists)
                        {
                            // Stops once the stored path has no directory parts left (empty for a
                            // relative path, null past a root), so the loop always ends even when the
                            // file is never found.
                            if (String.IsNullOrEmpty(_DirPath))
                            {
                                break;
                            }
                            _BestPath = _BestPath + "\\" + Path.GetFileName(_DirPath);
                            _DirPath = Path.GetDirectoryName(_DirPath);
                        }
                    } while (!_FileExists);

                    return _FullPath;
                }

                return _CursorLocation;
            }
        }

        /// <summary>
        /// A zero handle returns false and changes nothing. Otherwise the fields are overwritten
        /// without releasing an earlier handle, so callers drop the old cursor first; ReBuildCursor
        /// does. HandleCreated is raised after the wrapper exists.
        /// </summary>
        internal Boolean AssignHCursor(IntPtr HCursor, Boolean Owned)
        {
            Boolean _Return = false;
            if (HCursor != System.IntPtr.Zero)
            {
                _Return = true;
                _OwnedHandle = Owned;
                _HCursor = HCursor;
                _Cursor = new System.Windows.Forms.Cursor(_HCursor);
                this.DoHandleCreated();
            }
            return _Return;
        }

        /// <summary>
        /// Copies the whole source from position 0 in one Read, then rewinds the source; the
        /// destination is left at its end. Because of the seek, callers do not need to rewind a
        /// stream before passing it in. A source longer than Int32.MaxValue bytes makes
        /// Convert.ToInt32 throw OverflowException.
        /// </summary>
        private static void StreamTransfer(Stream Source, Stream Destination)
        {
            int _Length = Convert.ToInt32(Source.Length);
            Source.Seek(0, SeekOrigin.Begin);
            byte[] _Data = new byte[_Length];
            Source.Read(_Data, 0, _Length);
            Destination.Write(_Data, 0, _Length);
            Source.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Resets the source to None and discards the cached bytes. It does not touch the handle or
        /// the size settings, so callers follow it with ReBuildCursor, which then produces no
        /// cursor.
        /// </summary>
        private void ClearAll()
        {
            this.ClearCursorStream();

            _LoadFrom = _DesignLoadCursorFrom.None;
            _Filename = "";
            _CursorLocation = "";
            _ResourceName = "";
            _ResXName = "";
        }

        private void ClearCursorStream()
        {
            if (_CursorStream != null)
            {
                _CursorStream.Dispose();
                _CursorStream = null;
            }
        }

        /// <summary>
        /// Replaces the cached bytes with the file's contents. On any error it shows a message box,
        /// leaves the cache null and returns false instead of throwing.
        /// </summary>
        private Boolean LoadCursorStreamFromFile(String Filename)
        {
            Boolean _Return = false;
            
            this.ClearCursorStream();

            FileStream _CursorFileStream = null;
            try
            {
                _CursorFileStream = new FileStream(Filename, FileMode.Open, FileAccess.Read);
                _CursorStream = new MemoryStream();
                StreamTransfer(_CursorFileStream, _CursorStream);
                _Return = true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Error loading cursor from filename: " + Filename + "\r" + ex.Message, "ExtCursor Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                this.ClearCursorStream();
            }
            finally
            {
                if (_CursorFileStream != null)
                {
                    _CursorFileStream.Close();
                    _CursorFileStream.Dispose();
                }
            }

            return _Return;
        }

        /// <summary>
        /// The handler is looked up in Component.Events and called through DynamicInvoke, which
        /// wraps an exception from a handler in a TargetInvocationException.
        /// </summary>
        internal void DoHandleCreated()
        {
            // Handle events are never raised in the designer or during initialization. Handlers
            // get this ExtCursor as the sender.
            if (!DesignMode && !_Initializing)
            {
                Delegate _Delegate = Events[ExtCursor.EventHandleCreated];
                if (_Delegate != null)
                {
                    _Delegate.DynamicInvoke(new object[] { this, new EventArgs() });
                }
            }
        }

        /// <summary>
        /// Counterpart of DoHandleCreated, called from DropCursor only when an owned handle was
        /// destroyed outside Dispose.
        /// </summary>
        private void DoHandleDestroyed()
        {
            if (!DesignMode && !_Initializing)
            {
                Delegate _Delegate = Events[ExtCursor.EventHandleDestroyed];
                if (_Delegate != null)
                {
                    _Delegate.DynamicInvoke(new object[] { this, new EventArgs() });
                }
            }
        }

        #endregion

        #region "Public Properties"

        /// <summary>
        /// [Readonly] The cursor 
        /// </summary>
        [Browsable(false), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Windows.Forms.Cursor Cursor
        {
            // Null until a handle is assigned, and null again after DropCursor.
            get
            {
                return _Cursor;
            }
        }

        /// <summary>
        /// Gets the handle value for this cursor.
        /// </summary>
        [Browsable(false), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IntPtr Handle
        {
            get
            {
                // For a handle this instance does not own, DropCursor leaves this value unchanged.
                return _HCursor;
            }
        }

        /// <summary>
        /// Determines whether or not the handle is created for this component.
        /// </summary>
        [Browsable(false), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Boolean IsHandleCreated
        {
            get
            {
                return _HCursor != System.IntPtr.Zero;
            }
        }

        /// <summary>
        /// Hidden from the grid and IntelliSense but serialized into the form's code. That is how
        /// LocalResource bytes picked in the designer reach runtime, where _LoadFrom stays None.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), RefreshProperties(RefreshProperties.All), DefaultValue(null)]
        public ExtCursorFileStreamer CursorStream
        {
            get
            {
                // The stream is only exposed for None and LocalResource sources, so just cursors
                // whose bytes live in the form itself (a file cached at design time included) have
                // them serialized into the form.
                if (_LoadFrom == _DesignLoadCursorFrom.None || _LoadFrom == _DesignLoadCursorFrom.LocalResource)
                {
                    if (_CursorStream != null)
                    {
                        return new ExtCursorFileStreamer(_CursorStream);
                    }
                }
                return null;
            }
            // Empty data clears the cache. Otherwise the bytes are copied into a new MemoryStream
            // without rebuilding; the cursor is built at EndInit or at the next ReBuildCursor.
            set
            {
                if (value.CursorData.Length == 0)
                {
                    _CursorStream = null;
                    return;
                }
                _CursorStream = new MemoryStream();
                _CursorStream.Write(value.CursorData, 0, value.CursorData.Length);
            }
        }

        /// <summary>
        /// Serialized form of a resx source: "file;resx;resource", such as
        /// "arrow.cur;App.Resources;Arrow". The setter ignores an empty value. Any other part count
        /// clears the fields but keeps _LoadFrom and skips the rebuild.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
        public String Resource
        {
            get
            {
                if (_LoadFrom == _DesignLoadCursorFrom.ResxResource)
                {
                    return _Filename + ";" + _ResXName + ";" + _ResourceName;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (value != "")
                {
                    this._CursorLocation = "";
                    this._Filename = "";
                    this._ResourceName = "";
                    this._ResXName = "";
                    String[] _Params = value.Split(';');
                    if (_Params.Length == 3)
                    {
                        _LoadFrom = _DesignLoadCursorFrom.ResxResource;
                        _Filename = _Params[0];
                        _ResXName = _Params[1];
                        _ResourceName = _Params[2];

                        // During initialization only the names are recorded. At runtime EndInit
                        // rebuilds from the ResourceManager, not from _Filename.
                        if (!_Initializing)
                        {
                            // If the file cannot be read, ClearAll turns the source to None and
                            // the rebuild that follows leaves no cursor.
                            if (!this.LoadCursorStreamFromFile(_Filename))
                            {
                                ClearAll();
                            }

                            this.ReBuildCursor();
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Design-only property filled by the cursor editor. It is not serialized and holds either
        /// a file path or the three-part resx string. Outside the designer the setter does nothing.
        /// </summary>
        [Editor("ExtCursors.Design.ExtCursorEditor", typeof(System.Drawing.Design.UITypeEditor)), TypeConverter("ExtCursors.Design.ExtCursorFileConverter"), Category("Cursor"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), RefreshProperties(RefreshProperties.All), Description("The cursor stored in this component."), DisplayName("Cursor"), DesignOnly(true), DefaultValue(""), EditorBrowsable(EditorBrowsableState.Never)]
        public String CursorFile
        {
            get
            {
                if (_LoadFrom == _DesignLoadCursorFrom.ResxResource)
                {
                    return _Filename + ";" + _ResXName + ";" + _ResourceName;
                }
                else
                {
                    return _Filename;
                }        
            }
            set
            {
                if (DesignMode)
                {
                    // The value is compared with _Filename alone, so entering the same resx string
                    // again still reapplies it.
                    if (value != _Filename)
                    {
                        if (value == "")
                        {
                            this.ClearAll();
                            this.ReBuildCursor();
                        }
                        else if (value.IndexOf(';') > -1)
                        {
                            // Exactly three parts select ResxResource; any other count clears the
                            // source before the rebuild.
                            String[] _Params = value.Split(';');
                            if (_Params.Length == 3)
                            {
                                _LoadFrom = _DesignLoadCursorFrom.ResxResource;
                                _CursorLocation = "";
                                _Filename = _Params[0];
                                _ResXName = _Params[1];
                                _ResourceName = _Params[2];
                                if (!_Initializing)
                                {
                                    if (!this.LoadCursorStreamFromFile(_Filename))
                                    {
                                        ClearAll();
                                    }
                                }
                            }
                            else
                            {
                                this.ClearAll();
                            }
                            this.ReBuildCursor();
                        }
                        else
                        {
                            // An existing plain path becomes a LocalResource source. Its bytes are
                            // cached and serialized through CursorStream, and sharing is turned
                            // off because the SharedHandle setter does not accept this source.
                            if (File.Exists(value))
                            {
                                _LoadFrom = _DesignLoadCursorFrom.LocalResource;
                                _Filename = value;
                                this._SharedHandle = false;
                                _CursorLocation = "";
                                _ResourceName = "";
                                _ResXName = "";
                                if (!_Initializing)
                                {
                                    if (!this.LoadCursorStreamFromFile(_Filename))
                                    {
                                        ClearAll();
                                    }

                                    this.ReBuildCursor();
                                }
                            }
                            else
                            {
                                // A path that does not exist clears the source and leaves the
                                // component with no cursor.
                                this.ClearAll();
                                this.ReBuildCursor();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// In the designer a missing file throws; at runtime the value is accepted as given.
        /// Outside initialization the file's bytes are cached before the rebuild. During
        /// initialization only the path is stored, and EndInit loads it through LocalPath.
        /// </summary>
        [Category("Cursor"), RefreshProperties(RefreshProperties.All), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("Specifies the file location from which the cursor is loaded at runtime."), DefaultValue(""), EditorBrowsable(EditorBrowsableState.Never)]
        public String CursorLocation
        {
            get
            {
                return _CursorLocation;
            }
            set
            {
                if (value != _CursorLocation)
                {
                    if (DesignMode)
                    {
                        if (!File.Exists(value))
                        {
                            throw new Exception("The cursor file '" + value + "' does not exist");
                        }
                    }

                    _LoadFrom = _DesignLoadCursorFrom.File;
                    _CursorLocation = value;
                    _Filename = "";
                    _ResourceName = "";
                    _ResXName = "";
                    if (!_Initializing)
                    {
                        // When the file cannot be read, ClearAll sets the source back to None, so
                        // the rebuild produces no cursor.
                        if (!this.LoadCursorStreamFromFile(_CursorLocation))
                        {
                            ClearAll();
                        }
                        this.ReBuildCursor();
                    }
                }
            }
        }


        /// <summary>
        /// Changing this does not rebuild. It takes effect at the next ReBuildCursor, through
        /// LocalPath.
        /// </summary>
        [Category("Cursor"), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("Determines whether the cursor file, specified by CursorLocation, will be in the application directory at runtime."), DefaultValue(false), RefreshProperties(RefreshProperties.All)]
        public Boolean CursorLocationLocal
        {
            get
            {
                return _CursorFileLocal;
            }
            set
            {
                _CursorFileLocal = value;
            }
        }

        /// <summary>
        /// Ignored except during initialization or for File and ResxResource sources. During
        /// initialization any value is accepted because designer code may set it before the source
        /// properties.
        /// </summary>
        [Category("Cursor"), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("Determines whether the cursor handle is shared at runtime - the handle is re-used by all ExtCursor components using the same cursor source.\r\rShared handles can only be used where the cursor is loaded from a file or project resource - not when the cursor is loaded from a local (form) resource."), DefaultValue(false), RefreshProperties(RefreshProperties.All)]
        public Boolean SharedHandle
        {
            get
            {
                return _SharedHandle;
            }
            set
            {
                if (_Initializing || _LoadFrom == _DesignLoadCursorFrom.ResxResource || _LoadFrom == _DesignLoadCursorFrom.File)
                {
                    _SharedHandle = value;
                }
            }
        }

        /// <summary>
        /// Throws for cursors built from an image. Any change rebuilds, unless initializing. For
        /// example, (32,32) asks LoadImage for a 32x32 cursor whatever SizeDefault is.
        /// </summary>
        [Category("Cursor Sizing"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("The preferred size of the cursor.\r\rIf this property is set to (0,0) and the SizeDefault property is set to 'true' then default system metric size for cursors is used.  If this property is set to (0,0) and the SizeDefault property is set to 'false' then the actual size of the cursor is used (if the cursor contains multiple sizes then the first is used)."), RefreshProperties(RefreshProperties.All), DefaultValue(typeof(System.Drawing.Size), "0,0")]
        public Size SizePreferred
        {
            get
            {
                return _PreferredSize;
            }
            set
            {
                if (_LoadFrom == _DesignLoadCursorFrom.FromImage)
                {
                    throw new Exception("SizePreferred property cannot be set on cursors created from an image.");
                }

                if (value.Width != _PreferredSize.Width || value.Height != _PreferredSize.Height)
                {
                    _PreferredSize = new Size(value.Width, value.Height);
                    if (!_Initializing)
                    {
                        this.ReBuildCursor();
                    }
                }
            }
        }
        /// <summary>
        /// Throws for cursors built from an image. A change rebuilds at once unless initializing,
        /// in which case EndInit applies it.
        /// </summary>
        [Category("Cursor Sizing"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("Determines whether to use default system metric size for the cursor.\r\rIf this property is 'true' and the SizePreferred is (0,0) the default system metric size for cursors is used.  If this property is 'false' and the SizePreferred is (0,0) then the actual size of the cursor is used (if the cursor contains multiple sizes then the first is used)."), RefreshProperties(RefreshProperties.All), DefaultValue(true)]
        public Boolean SizeDefault
        {
            get
            {
                return _DefaultSize;
            }
            set
            {
                if (_LoadFrom == _DesignLoadCursorFrom.FromImage)
                {
                    throw new Exception("SizeDefault property cannot be set on cursors created from an image.");
                }

                if (value != _DefaultSize)
                {
                    _DefaultSize = value;
                    if (!_Initializing)
                    {
                        this.ReBuildCursor();
                    }
                }
            }
        }

        /// <summary>
        /// Read from the WinForms Cursor wrapper. (0,0) when no cursor exists.
        /// </summary>
        [Category("Information"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), Description("The HotSpot point within the cursor."), ParenthesizePropertyName(true), DefaultValue(typeof(System.Drawing.Point), "0,0"), RefreshProperties(RefreshProperties.All)]
        public Point HotSpot
        {
            get
            {
                if (_Cursor != null)
                {
                    return _Cursor.HotSpot;
                }
                else
                {
                    return new Point(0, 0);
                }
            }
        }

        /// <summary>
        /// Read from the WinForms Cursor wrapper. (0,0) when no cursor exists.
        /// </summary>
        [Category("Information"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), Description("The size of the cursor."), ParenthesizePropertyName(true), DefaultValue(typeof(System.Drawing.Size), "0,0"), RefreshProperties(RefreshProperties.All)]
        public System.Drawing.Size Size
        {
            get
            {
                if (_Cursor != null)
                {
                    return _Cursor.Size;
                }
                else
                {
                    return new Size(0, 0);
                }
            }
        }

        #endregion

        #region "Events"

        /// <summary>
        /// Handlers are stored in Component.Events. AssignHCursor raises the event except in the
        /// designer or during initialization.
        /// </summary>
        [Category("Events"), Description("Occurs when the cursor handle is created.")]
        public event EventHandler HandleCreated
        {
            add
            {
                Events.AddHandler(ExtCursor.EventHandleCreated, value);
            }
            remove
            {
                Events.RemoveHandler(ExtCursor.EventHandleCreated, value);
            }
        }

        /// <summary>
        /// Raised only when DropCursor destroys an owned handle outside Dispose, so disposal never
        /// fires it.
        /// </summary>
        [Category("Events"), Description("Occurs when the cursor handle is destroyed.")]
        public event EventHandler HandleDestroyed
        {
            add
            {
                Events.AddHandler(ExtCursor.EventHandleDestroyed, value);
            }
            remove
            {
                Events.RemoveHandler(ExtCursor.EventHandleDestroyed, value);
            }
        }

        #endregion

        #region "Component Implementation"

        //**********************************
        //* Component Implementation
        //**********************************

        protected override void Dispose(bool disposing)
        {
            // Cleanup runs once. A shared instance notifies the repository only if
            // ExtCursorsSharedRepository.Exists is true. The owned handle is then destroyed
            // without raising HandleDestroyed, and the cached bytes are released.
            if (!_Disposed)
            {
                //Remove this reference from Shared Repository
                if (_SharedHandle)
                {
                    if (ExtCursorsSharedRepository.Exists)
                    {
                        ExtCursorsSharedRepository.Instance.ExtCursor_Disposed(this);
                    }
                }

                //Drop the cursor
                this.DropCursor(true);
                if (_CursorStream != null)
                {
                    _CursorStream.Dispose();
                }
                _Disposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// From here until EndInit, property setters only record values.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void BeginInit()
        {
            _Initializing = true;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EndInit()
        {
            // Acts only after BeginInit. One rebuild applies every property set during
            // initialization, for example CursorStream together with SizePreferred.
            if (_Initializing)
            {
                _Initializing = false;

                this.ReBuildCursor();
            }
        }

        #endregion
    }
}
