// Stand-in for the Windows cursor API on Linux (not part of the library): the managed side of
// libExtCursorsStandIn.so (win32standin.c). LoadImage and CreateIconIndirect read the cursor file
// or the bitmaps they are handed, write a one-entry .cur and make a real X cursor from it with
// Mono's System.Windows.Forms.Cursor; DestroyCursor frees those; DeleteObject frees the bitmaps
// that Mono's Bitmap.GetHbitmap makes. Mono's Cursor reads the AND-mask rows without their
// padding to 4 bytes, so it reads an image right only at a width that is a multiple of 32 (and
// can't read one whose width is not a multiple of 8); CreateIconIndirect widens the image to the
// next multiple of 32, the added columns transparent, as Windows makes a cursor from a bitmap of
// any width. ImageList_Draw can't work here: Mono gives every ImageList
// the handle -1, so the images can't be found from it; it draws nothing and returns false.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ExtCursors.Stubs
{
    public static class Win32StandIn
    {
        private const int LR_DEFAULTSIZE = 0x00000040;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr LoadImageHandler(IntPtr hinst, [MarshalAs(UnmanagedType.LPStr)] string name, int type, int cx, int cy, int flags);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int HandleHandler(IntPtr handle);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr CreateIconIndirectHandler(IntPtr iconInfo);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ImageListDrawHandler(IntPtr himl, int i, IntPtr hdc, int x, int y, int style);

        [DllImport("libExtCursorsStandIn.so")]
        private static extern void Win32StandIn_Register(LoadImageHandler loadImage, HandleHandler destroyCursor,
            CreateIconIndirectHandler createIconIndirect, ImageListDrawHandler imageListDraw, HandleHandler deleteObject);
        [DllImport("gdiplus.dll")]
        private static extern int GdipDisposeImage(IntPtr image);

        [StructLayout(LayoutKind.Sequential)]
        private struct ICONINFO
        {
            public int fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        // The delegates are kept here so that the native side's pointers stay valid.
        private static readonly LoadImageHandler _LoadImage = LoadImage;
        private static readonly HandleHandler _DestroyCursor = DestroyCursor;
        private static readonly CreateIconIndirectHandler _CreateIconIndirect = CreateIconIndirect;
        private static readonly ImageListDrawHandler _ImageListDraw = ImageListDraw;
        private static readonly HandleHandler _DeleteObject = DeleteObject;
        private static readonly Dictionary<IntPtr, Cursor> _Cursors = new Dictionary<IntPtr, Cursor>();
        private static bool _Installed;

        /// <summary>Registers the managed side with the native library; once is enough.</summary>
        public static void Install()
        {
            lock (_Cursors)
            {
                if (!_Installed)
                {
                    Win32StandIn_Register(_LoadImage, _DestroyCursor, _CreateIconIndirect, _ImageListDraw, _DeleteObject);
                    _Installed = true;
                }
            }
        }

        private static IntPtr LoadImage(IntPtr hinst, string name, int type, int cx, int cy, int flags)
        {
            try
            {
                byte[] data = File.ReadAllBytes(name);
                if (data.Length >= 12 && System.Text.Encoding.ASCII.GetString(data, 0, 4) == "RIFF")
                {
                    data = FirstAniFrame(data, 12);
                }
                int count = BitConverter.ToUInt16(data, 4);
                if (BitConverter.ToUInt16(data, 0) != 0 || count == 0)
                {
                    return IntPtr.Zero;
                }
                if (cx == 0 && cy == 0 && (flags & LR_DEFAULTSIZE) != 0)
                {
                    cx = SystemInformation.CursorSize.Width;
                    cy = SystemInformation.CursorSize.Height;
                }
                // With no size asked for the first entry is taken, else the one nearest the size.
                int best = 0;
                for (int i = 1; i < count && (cx != 0 || cy != 0); i++)
                {
                    if (SizeDistance(data, i, cx, cy) < SizeDistance(data, best, cx, cy))
                    {
                        best = i;
                    }
                }
                int entry = 6 + 16 * best;
                int length = BitConverter.ToInt32(data, entry + 8);
                int offset = BitConverter.ToInt32(data, entry + 12);
                byte[] image = new byte[length];
                Array.Copy(data, offset, image, 0, length);
                return MakeCursor(data[entry], data[entry + 1], data[entry + 2], BitConverter.ToUInt16(data, entry + 4), BitConverter.ToUInt16(data, entry + 6), image);
            }
            catch
            {
                return IntPtr.Zero;
            }
        }

        private static int SizeDistance(byte[] data, int index, int cx, int cy)
        {
            int width = data[6 + 16 * index] == 0 ? 256 : data[6 + 16 * index];
            int height = data[7 + 16 * index] == 0 ? 256 : data[7 + 16 * index];
            return Math.Abs(width - cx) + Math.Abs(height - cy);
        }

        /// <summary>The first "icon" chunk of an .ani file's RIFF chunks, or null.</summary>
        private static byte[] FirstAniFrame(byte[] data, int start)
        {
            for (int at = start; at + 8 <= data.Length; )
            {
                string id = System.Text.Encoding.ASCII.GetString(data, at, 4);
                int size = BitConverter.ToInt32(data, at + 4);
                if (id == "icon")
                {
                    byte[] frame = new byte[size];
                    Array.Copy(data, at + 8, frame, 0, size);
                    return frame;
                }
                if (id == "LIST")
                {
                    byte[] frame = FirstAniFrame(data, at + 12);
                    if (frame != null)
                    {
                        return frame;
                    }
                }
                at += 8 + size + (size & 1);
            }
            return null;
        }

        private static IntPtr CreateIconIndirect(IntPtr iconInfo)
        {
            try
            {
                ICONINFO info = (ICONINFO)Marshal.PtrToStructure(iconInfo, typeof(ICONINFO));
                using (Bitmap color = Image.FromHbitmap(info.hbmColor))
                using (Bitmap mask = Image.FromHbitmap(info.hbmMask))
                {
                    int width = (color.Width + 31) / 32 * 32, height = color.Height, maskStride = (width + 31) / 32 * 4;
                    byte[] image = new byte[40 + width * height * 4 + maskStride * height];
                    using (BinaryWriter writer = new BinaryWriter(new MemoryStream(image)))
                    {
                        writer.Write(40); writer.Write(width); writer.Write(height * 2);
                        writer.Write((short)1); writer.Write((short)32);
                    }
                    // Both the colour pixels and the AND mask are stored bottom-up.
                    for (int y = 0; y < height; y++)
                    {
                        int row = height - 1 - y;
                        for (int x = 0; x < width; x++)
                        {
                            Color pixel = x < color.Width ? color.GetPixel(x, y) : Color.Transparent;
                            Color maskPixel = x < color.Width ? mask.GetPixel(x, y) : Color.White;
                            bool transparent = pixel.A == 0 || (maskPixel.R == 255 && maskPixel.G == 255 && maskPixel.B == 255);
                            if (transparent)
                            {
                                image[40 + width * height * 4 + row * maskStride + x / 8] |= (byte)(0x80 >> (x % 8));
                                continue;
                            }
                            int at = 40 + (row * width + x) * 4;
                            image[at] = pixel.B; image[at + 1] = pixel.G; image[at + 2] = pixel.R; image[at + 3] = 255;
                        }
                    }
                    return MakeCursor((byte)width, (byte)height, 0, info.xHotspot, info.yHotspot, image);
                }
            }
            catch
            {
                return IntPtr.Zero;
            }
        }

        /// <summary>Writes a one-entry .cur around the image and hands it to Mono's Cursor.</summary>
        private static IntPtr MakeCursor(byte width, byte height, byte colors, int hotX, int hotY, byte[] image)
        {
            MemoryStream file = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(file);
            writer.Write((short)0); writer.Write((short)2); writer.Write((short)1);
            writer.Write(width); writer.Write(height); writer.Write(colors); writer.Write((byte)0);
            writer.Write((short)hotX); writer.Write((short)hotY);
            writer.Write(image.Length); writer.Write(22);
            writer.Write(image);
            file.Position = 0;
            Cursor cursor = new Cursor(file);
            lock (_Cursors)
            {
                _Cursors[cursor.Handle] = cursor;
            }
            return cursor.Handle;
        }

        private static int DestroyCursor(IntPtr handle)
        {
            Cursor cursor;
            lock (_Cursors)
            {
                if (!_Cursors.TryGetValue(handle, out cursor))
                {
                    return 0;
                }
                _Cursors.Remove(handle);
            }
            cursor.Dispose();
            return 1;
        }

        private static int ImageListDraw(IntPtr himl, int i, IntPtr hdc, int x, int y, int style)
        {
            return 0;
        }

        private static int DeleteObject(IntPtr handle)
        {
            GdipDisposeImage(handle);
            return 1;
        }
    }
}
