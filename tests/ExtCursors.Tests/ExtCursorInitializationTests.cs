/*
 * Drives ExtCursor through BeginInit and EndInit as designer-generated code does. Properties set
 * in between are only recorded, and EndInit loads the cursor and raises its events.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace ExtCursors.Tests
{
    /// <summary>An ExtCursor set up the way a form's InitializeComponent sets it up.</summary>
    public class ExtCursorInitializationTests
    {
        [Fact]
        public void EndInitBuildsTheCursorAndRaisesHandleCreatedWithTheCursorAsSender()
        {
            ExtCursor cursor = new ExtCursor();
            object sender = null;
            cursor.HandleCreated += (s, e) => sender = s;
            cursor.BeginInit();
            cursor.CursorLocation = CursorFiles.Path("sizes.cur");
            cursor.SharedHandle = true;
            cursor.SizePreferred = new Size(32, 32);
            // The handle stays zero until EndInit. After it, the handle is non-zero and
            // HandleCreated receives the cursor itself as sender.
            Assert.Equal(IntPtr.Zero, cursor.Handle);

            cursor.EndInit();
            Assert.NotEqual(IntPtr.Zero, cursor.Handle);
            Assert.Same(cursor, sender);

            IntPtr sizedHandle = cursor.Handle;
            cursor.SizePreferred = new Size(16, 16);
            // Changing SizePreferred after initialization reloads the cursor, giving a different
            // handle.
            Assert.NotEqual(sizedHandle, cursor.Handle);
        }

        [Fact]
        public void CursorStreamFromTheFormLoadsAndHandleDestroyedGetsTheCursor()
        {
            ExtCursor cursor = new ExtCursor();
            cursor.BeginInit();
            cursor.CursorStream = new ExtCursorFileStreamer(File.OpenRead(CursorFiles.Path("busy.ani")));
            cursor.EndInit();
            Assert.NotNull(cursor.Cursor);

            object sender = null;
            cursor.HandleDestroyed += (s, e) => sender = s;
            // Turning SizeDefault off after loading raises HandleDestroyed. The cursor still
            // exists afterwards, rebuilt from the stored stream.
            cursor.SizeDefault = false;
            Assert.Same(cursor, sender);
            Assert.NotNull(cursor.Cursor);
        }

        [Fact]
        public async Task LocalCursorLocationThatIsNowhereEndsWithNoCursor()
        {
            ExtCursor cursor = new ExtCursor();
            cursor.BeginInit();
            cursor.CursorLocationLocal = true;
            cursor.CursorLocation = "/tmp/nowhere/sub/x.cur";
            // EndInit runs on another task and must finish within 10 seconds. A local location
            // that does not exist leaves Cursor null instead of throwing.
            Task endInit = Task.Run(() => cursor.EndInit());
            Assert.Same(endInit, await Task.WhenAny(endInit, Task.Delay(10000)));
            Assert.Null(cursor.Cursor);
        }

        [Fact]
        public void SizesCannotBeSetOnImageCursors()
        {
            using (Bitmap image = new Bitmap(16, 16))
            {
                Assert.Throws<Exception>(() => new ExtCursor(image, new Point(0, 0)).SizePreferred = new Size(32, 32));
                ExtCursor masked = new ExtCursor(image, image, new Point(0, 0));
                Assert.Throws<Exception>(() => masked.SizeDefault = false);
                // Setting a size on a cursor built from bitmaps throws a plain Exception. The
                // masked cursor still holds its cursor after the failed set.
                Assert.NotNull(masked.Cursor);
            }
        }
    }
}
