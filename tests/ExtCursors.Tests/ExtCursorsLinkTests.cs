/*
 * Checks that ExtCursorsLink assigns ExtCursor cursors to controls, deferring during
 * initialization, and that a null link restores the default cursor.
 */
using System.Windows.Forms;
using Xunit;

namespace ExtCursors.Tests
{
    /// <summary>ExtCursorsLink gives controls the cursors of ExtCursors.</summary>
    public class ExtCursorsLinkTests
    {
        [Fact]
        public void LinksSetDuringInitializationApplyAtEndInit()
        {
            using (Button first = new Button())
            using (Button second = new Button())
            {
                ExtCursor arrow = new ExtCursor(CursorFiles.Path("arrow32.cur"), false);
                ExtCursor busy = new ExtCursor();
                ExtCursorsLink link = new ExtCursorsLink();
                link.BeginInit();
                busy.BeginInit();
                link.SetCursor(first, arrow);
                link.SetCursor(second, busy);
                busy.CursorLocation = CursorFiles.Path("busy.ani");
                // During BeginInit, SetCursor is only recorded, so the button keeps the default
                // cursor.
                Assert.Equal(Cursors.Default, first.Cursor);

                link.EndInit();
                Assert.Same(arrow.Cursor, first.Cursor);
                // Only the link's EndInit runs, yet busy ends up loaded, so that EndInit also
                // finishes the linked cursors.
                Assert.NotNull(busy.Cursor);
                Assert.Same(busy.Cursor, second.Cursor);
                Assert.Same(busy, link.GetCursor(second));
                Assert.True(link.CanExtend(first));
                // The link extends controls but not ExtCursor components.
                Assert.False(link.CanExtend(arrow));
            }
        }

        [Fact]
        public void NullUnlinksAndResetsTheControl()
        {
            using (Button button = new Button())
            {
                ExtCursorsLink link = new ExtCursorsLink();
                link.SetCursor(button, new ExtCursor(CursorFiles.Path("arrow32.cur"), false));
                Assert.NotEqual(Cursors.Default, button.Cursor);

                // Passing null removes the link and resets the button to Cursors.Default.
                link.SetCursor(button, null);
                Assert.Null(link.GetCursor(button));
                Assert.Equal(Cursors.Default, button.Cursor);
            }
        }
    }
}
