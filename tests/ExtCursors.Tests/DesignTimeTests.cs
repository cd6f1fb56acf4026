/*
 * Runs ExtCursor components, the cursor file converter and the two drop-down or dialog editors on
 * a real DesignSurface whose root is DesignedForm. The constructor loads the surface and registers
 * the object from DteStandIn.Create as the _DTE service, with project name "ExtCursors" and a
 * project folder. Each test creates components through the designer host so they are sited and
 * named. It then drives an editor through EditorContext.Edit, whose callback receives the shown
 * dialog or list and works its controls before the edited value comes back.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ExtCursors.Design;
using ExtCursors.Stubs;
using Xunit;

namespace ExtCursors.Tests
{
    /// <summary>A form for the design surface's root: the project name is "ExtCursors".</summary>
    public class DesignedForm : Form
    {
    }

    /// <summary>The components on a design surface, as the designer holds them.</summary>
    public class DesignTimeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh surface, and
        /// Dispose releases it.
        /// </summary>
        private readonly DesignSurface _Surface = new DesignSurface();
        private readonly IDesignerHost _Host;

        public DesignTimeTests()
        {
            // Loading with a root type creates the DesignedForm root. The host fetched next adds
            // new components to that root.
            _Surface.BeginLoad(typeof(DesignedForm));
            _Host = (IDesignerHost)_Surface.GetService(typeof(IDesignerHost));
            ((IServiceContainer)_Host).AddService(typeof(EnvDTE._DTE), DteStandIn.Create("ExtCursors", CursorFiles.Path("../Project")));
        }

        public void Dispose()
        {
            _Surface.Dispose();
        }

        private ExtCursor NewCursor(string name)
        {
            // Creating through the host sites the component under the given name instead of
            // leaving it unsited.
            return (ExtCursor)_Host.CreateComponent(typeof(ExtCursor), name);
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // The search includes nested controls. It takes the first match and throws if no
            // control has the name.
            return (T)parent.Controls.Find(name, true)[0];
        }

        [Fact]
        public void CursorFileTakesAFileAResourceOrNothing()
        {
            ExtCursor cursor = NewCursor("extCursor1");
            ITypeDescriptorContext context = new PropertyGrid { SelectedObject = cursor }.SelectedGridItem as ITypeDescriptorContext;
            ExtCursorFileConverter converter = new ExtCursorFileConverter();
            // An empty value is shown as "(none)".
            Assert.Equal("(none)", converter.ConvertTo(context, null, "", typeof(string)));

            // A plain path loads the file and embeds its bytes in CursorStream, so the stream data
            // equals the file contents.
            cursor.CursorFile = CursorFiles.Path("busy.ani");
            Assert.NotNull(cursor.Cursor);
            Assert.Equal(File.ReadAllBytes(CursorFiles.Path("busy.ani")), cursor.CursorStream.CursorData);
            // A file-backed value is displayed as the type name, not as the path.
            Assert.Equal("ExtCursors.ExtCursor", converter.ConvertTo(context, null, cursor.CursorFile, typeof(string)));

            // The resource form is "path;class;name": three semicolon-separated parts. It fills
            // Resource and leaves CursorStream null.
            string resource = CursorFiles.Path("sizes.cur") + ";ExtCursors.Properties.Resources;Sizes";
            cursor.CursorFile = resource;
            Assert.NotNull(cursor.Cursor);
            Assert.Equal(resource, cursor.Resource);
            Assert.Null(cursor.CursorStream);

            cursor.CursorFile = "";
            Assert.Null(cursor.Cursor);
            Assert.Equal("", cursor.Resource);
            // Assert.Throws needs the exact type, so a missing file must raise a plain Exception.
            Assert.Throws<Exception>(() => converter.ConvertFrom(context, null, CursorFiles.Path("missing.cur")));
        }

        [Fact]
        public void ResourceDialogPicksAProjectCursorAndFindsItAgain()
        {
            ExtCursor cursor = NewCursor("extCursor1");
            PropertyDescriptor cursorFile = TypeDescriptor.GetProperties(cursor)["CursorFile"];
            ExtCursorEditor editor = new ExtCursorEditor();

            // The dialog opens on the local option for an empty value. Switching to the project
            // lists its resx file and two cursor resources, with the second preselected; OK
            // returns it in path;class;name form.
            object picked = EditorContext.Edit(editor, cursor, cursorFile, "", shown =>
            {
                Form dialog = (Form)shown;
                Assert.True(Find<RadioButton>(dialog, "radioButton_Local").Checked);
                Find<RadioButton>(dialog, "radioButton_Project").Checked = true;
                ComboBox resxFiles = Find<ComboBox>(dialog, "comboBox_ProjectResource");
                Assert.Equal("Resources.resx (ExtCursors.Properties.Resources)", resxFiles.Items[0].ToString());
                ListBox cursors = Find<ListBox>(dialog, "listBox_Resources");
                Assert.Equal(2, cursors.Items.Count);
                Assert.Equal(1, cursors.SelectedIndex);
                dialog.AcceptButton.PerformClick();
            });
            Assert.EndsWith("\\Cursors\\notacursor.cur;ExtCursors.Properties.Resources;Pointer", (string)picked);

            // Reopened with that value, the dialog starts on the project option. Cancel returns
            // the value unchanged even though the selection moved.
            object reopened = EditorContext.Edit(editor, cursor, cursorFile, picked, shown =>
            {
                Form dialog = (Form)shown;
                Assert.True(Find<RadioButton>(dialog, "radioButton_Project").Checked);
                Find<ListBox>(dialog, "listBox_Resources").SelectedIndex = 0;
                dialog.CancelButton.PerformClick();
            });
            Assert.Equal(picked, reopened);

            object cleared = EditorContext.Edit(editor, cursor, cursorFile, picked, shown =>
            {
                Form dialog = (Form)shown;
                Find<ListBox>(dialog, "listBox_Resources").SelectedIndex = 0;
                dialog.AcceptButton.PerformClick();
            });
            // Accepting entry 0 of the resource list yields an empty string, which clears the
            // cursor.
            Assert.Equal("", cleared);
        }

        private static void Raise(Control control, string method, EventArgs e)
        {
            // The On* methods are protected, so reflection calls them, for example OnMouseDown
            // with a left click at (5, 5).
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        [Fact]
        public void DropDownListsTheSurfaceCursorsAndPicksByClickOrEnter()
        {
            ExtCursor first = NewCursor("extCursor1");
            ExtCursor second = NewCursor("extCursor2");
            _Host.CreateComponent(typeof(ExtCursorsLink), "extCursorsLink1");
            Button button = (Button)_Host.CreateComponent(typeof(Button), "button1");
            PropertyDescriptor cursorProperty = null;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(button))
            {
                // The button also has the standard Cursor property of type Cursor. The type check
                // picks the one the link adds.
                if (property.Name == "Cursor" && property.PropertyType == typeof(ExtCursor))
                    cursorProperty = property;
            }
            ExtCursorSelectEditor editor = new ExtCursorSelectEditor();

            object clicked = EditorContext.Edit(editor, button, cursorProperty, first, shown =>
            {
                ListBox list = (ListBox)shown.Controls[0];
                // Entries 1 and 2 are the surface cursors in creation order, and the current
                // value, first, is preselected at index 1.
                Assert.Equal(new object[] { first, second }, new object[] { list.Items[1], list.Items[2] });
                Assert.Equal(1, list.SelectedIndex);
                shown.ClientSize = new System.Drawing.Size(shown.ClientSize.Width, 150);
                Raise(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                // After the mouse-down, setting index 2 yields second, so the result is read from
                // the list's selection after the click.
                list.SelectedIndex = 2;
            });
            Assert.Same(second, clicked);

            object cancelled = EditorContext.Edit(editor, button, cursorProperty, second, shown =>
            {
                // The height of 150 set in the first edit carries over to this one. Closing
                // without a click or Enter discards the changed selection, so the value stays
                // second.
                Assert.Equal(150, shown.ClientSize.Height);
                ((ListBox)shown.Controls[0]).SelectedIndex = 1;
            });
            Assert.Same(second, cancelled);

            object entered = EditorContext.Edit(editor, button, cursorProperty, second, shown =>
            {
                ListBox list = (ListBox)shown.Controls[0];
                list.SelectedIndex = 0;
                Raise(list, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Return));
            });
            // Enter on entry 0 returns null, unlinking the cursor.
            Assert.Null(entered);
        }

        [Fact]
        public void SelectEditorPaintsNothingWithoutAContext()
        {
            Assert.False(new ExtCursorSelectEditor().GetPaintValueSupported());
        }
    }
}
