/*
 * Builds ExtCursor from each kind of source: cursor and animated cursor files, bytes, streams,
 * assembly resources, bitmaps and ImageList entries. Every source must yield a non-zero handle
 * that its Cursor wraps.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ExtCursors.Tests
{
    /// <summary>An ExtCursor from each kind of source.</summary>
    public class ExtCursorTests
    {
        private static void AssertLoaded(ExtCursor cursor)
        {
            Assert.NotEqual(IntPtr.Zero, cursor.Handle);
            // The wrapped Cursor must use the same native handle, not a copy of it.
            Assert.Equal(cursor.Handle, cursor.Cursor.Handle);
        }

        [Fact]
        public void CursorAndAnimatedCursorFilesLoad()
        {
            AssertLoaded(new ExtCursor(CursorFiles.Path("arrow32.cur")));
            AssertLoaded(new ExtCursor(CursorFiles.Path("busy.ani"), false));
            AssertLoaded(new ExtCursor(CursorFiles.Path("sizes.cur"), false, new Size(16, 16), false));
        }

        [Fact]
        public void UnsharedFileCursorKeepsItsFileThroughANewSize()
        {
            // Both cursors still load after a size change, so a file-based cursor keeps its path
            // for reloading.
            ExtCursor unshared = new ExtCursor(CursorFiles.Path("busy.ani"), false);
            unshared.SizeDefault = false;
            AssertLoaded(unshared);
            ExtCursor sized = new ExtCursor(CursorFiles.Path("sizes.cur"), false, new Size(16, 16), false);
            sized.SizePreferred = new Size(32, 32);
            AssertLoaded(sized);
        }

        [Fact]
        public void FileThatIsNotACursorOrIsMissingThrows()
        {
            // A file that is not a cursor raises a plain Exception with a fixed message, while a
            // missing file raises FileNotFoundException, so the two cases stay distinguishable.
            Exception error = Assert.Throws<Exception>(() => new ExtCursor(CursorFiles.Path("notacursor.cur"), false));
            Assert.Equal("Unable to load cursor", error.Message);
            Assert.Throws<FileNotFoundException>(() => new ExtCursor(CursorFiles.Path("missing.cur"), false));
        }

        [Fact]
        public void BytesAndStreamsLoad()
        {
            byte[] data = File.ReadAllBytes(CursorFiles.Path("sizes.cur"));
            AssertLoaded(new ExtCursor(data));
            // The stream overload also accepts a preferred size of 32 by 32.
            AssertLoaded(new ExtCursor(new MemoryStream(data), false, new Size(32, 32)));
        }

        [Fact]
        public void ByteArrayResourceOfAnAssemblyLoads()
        {
            // The source is named by assembly, resource class and resource name.
            AssertLoaded(new ExtCursor(typeof(ExtCursorTests).Assembly, "ExtCursors.Tests.CursorResources", "Busy", false));
        }

        [Fact]
        public void BitmapsGiveCursors()
        {
            using (Bitmap image = new Bitmap(20, 20))
            using (Bitmap mask = new Bitmap(20, 20))
            {
                using (Graphics graphics = Graphics.FromImage(mask))
                {
                    // The mask is white except for the black pixel at (3, 3). The magenta pixel at
                    // (0, 15) gives the transparent-colour overload a colour to match.
                    graphics.Clear(Color.White);
                }
                image.SetPixel(0, 15, Color.Magenta);
                image.SetPixel(3, 3, Color.Blue);
                mask.SetPixel(3, 3, Color.Black);
                AssertLoaded(new ExtCursor(image, mask, new Point(3, 3)));
                AssertLoaded(new ExtCursor(image, Color.Magenta, new Point(3, 3)));
                AssertLoaded(new ExtCursor(image, new Point(3, 3), true));
            }
        }

        [Fact]
        public void ImageListEntryGivesACursor()
        {
            using (ImageList images = new ImageList())
            using (Bitmap image = new Bitmap(20, 20))
            {
                // ImageSize matches the 20 by 20 bitmap, so the entry keeps its size and the
                // hotspot (4, 4) lies inside it.
                images.ImageSize = new Size(20, 20);
                image.SetPixel(4, 4, Color.Red);
                images.Images.Add(image);
                AssertLoaded(new ExtCursor(images, 0, new Point(4, 4)));
                AssertLoaded(new ExtCursor(images, 0, new Point(4, 4), true));
            }
        }
    }
}
