using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using ExtCursors.Stubs;

namespace ExtCursorsExample
{
    /// <summary>The form being designed; the project's name is the first part of its class name.</summary>
    public class DesignedForm : Form
    {
    }

    /// <summary>
    /// The designer host: a design surface holding an ExtCursor, an ExtCursorsLink and a Button,
    /// a property window, and a list to select each component.
    /// </summary>
    public class DesignerWindow : Form
    {
        private readonly DesignSurface _Surface = new DesignSurface();

        public DesignerWindow(string projectFolder)
        {
            _Surface.BeginLoad(typeof(DesignedForm));
            IDesignerHost host = (IDesignerHost)_Surface.GetService(typeof(IDesignerHost));
            ((IServiceContainer)host).AddService(typeof(EnvDTE._DTE), DteStandIn.Create("ExtCursorsExample", projectFolder));

            ComboBox components = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true };
            // Alphabetical: Mono's grid loses the "Cursor" category behind the property of that display name.
            PropertyGrid properties = new PropertyGrid { Dock = DockStyle.Fill, PropertySort = PropertySort.Alphabetical };
            components.Items.Add(host.CreateComponent(typeof(ExtCursors.ExtCursor), "extCursor1"));
            components.Items.Add(host.CreateComponent(typeof(ExtCursors.ExtCursorsLink), "extCursorsLink1"));
            Button button = (Button)host.CreateComponent(typeof(Button), "button1");
            ((Control)host.RootComponent).Controls.Add(button);
            components.Items.Add(button);
            components.Format += (sender, e) => e.Value = ((IComponent)e.ListItem).Site.Name;
            components.SelectedIndexChanged += (sender, e) => properties.SelectedObject = components.SelectedItem;
            components.SelectedIndex = 0;

            Control view = (Control)_Surface.View;
            view.Dock = DockStyle.Left;
            view.Width = 320;
            Controls.Add(properties);
            Controls.Add(view);
            Controls.Add(components);
            ClientSize = new System.Drawing.Size(680, 480);
            Text = "ExtCursors designer";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _Surface.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
