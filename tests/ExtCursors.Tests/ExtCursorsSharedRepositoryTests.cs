/*
 * Checks the handle sharing of ExtCursorsSharedRepository.Instance. Cursors with the same source
 * and size get one handle. Disposing a cursor only queues the handle, and DestroyUnusedHandles
 * destroys it later unless a new cursor has taken it up again.
 */
using System.Drawing;
using Xunit;

namespace ExtCursors.Tests
{
    /// <summary>Shareable cursors of one source and size share one handle.</summary>
    public class ExtCursorsSharedRepositoryTests
    {
        [Fact]
        public void OneSourceAndSizeShareAHandleUntilItIsDestroyed()
        {
            string path = CursorFiles.Path("sizes.cur");
            ExtCursor first = new ExtCursor(path, false, new Size(24, 24));
            // The lower-cased path still shares the handle, so paths compare without case. A size
            // of 20 instead of 24 gets its own handle.
            ExtCursor second = new ExtCursor(path.ToLower(), false, new Size(24, 24));
            ExtCursor otherSize = new ExtCursor(path, false, new Size(20, 20));
            Assert.Equal(first.Handle, second.Handle);
            Assert.NotEqual(first.Handle, otherSize.Handle);

            first.Dispose();
            second.Dispose();
            // Once both users are disposed, this pass destroys the handle, and the next load
            // creates a new one.
            ExtCursorsSharedRepository.Instance.DestroyUnusedHandles();
            ExtCursor reloaded = new ExtCursor(path, false, new Size(24, 24));
            Assert.NotEqual(first.Handle, reloaded.Handle);
            reloaded.Dispose();
            otherSize.Dispose();
            // Disposing and destroying at the end leaves no handles from this test in the shared
            // repository.
            ExtCursorsSharedRepository.Instance.DestroyUnusedHandles();
        }

        [Fact]
        public void QueuedHandleTakenUpAgainIsNotDestroyed()
        {
            string path = CursorFiles.Path("arrow32.cur");
            ExtCursor first = new ExtCursor(path, false, new Size(28, 28));
            first.Dispose();
            // The disposed cursor's handle is still queued, so a same-source, same-size cursor
            // takes it up again.
            ExtCursor again = new ExtCursor(path, false, new Size(28, 28));
            Assert.Equal(first.Handle, again.Handle);

            ExtCursorsSharedRepository.Instance.DestroyUnusedHandles();
            // Because the handle was taken up again, the destroy pass keeps it, and yet another
            // load returns it.
            Assert.Equal(again.Handle, new ExtCursor(path, false, new Size(28, 28)).Handle);
        }

        [Fact]
        public void ResourcesOfOneAssemblyShareAHandle()
        {
            ExtCursor first = new ExtCursor(typeof(ExtCursorTests).Assembly, "ExtCursors.Tests.CursorResources", "Busy");
            ExtCursor second = new ExtCursor(typeof(ExtCursorTests).Assembly, "ExtCursors.Tests.CursorResources", "Busy");
            Assert.NotEqual(System.IntPtr.Zero, first.Handle);
            // Two cursors built from the same assembly resource share one handle.
            Assert.Equal(first.Handle, second.Handle);
            first.Dispose();
            second.Dispose();
        }
    }
}
