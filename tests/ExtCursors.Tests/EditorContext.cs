using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ExtCursors.Tests
{
    /// <summary>
    /// What the property window hands an editor for one property of a sited component: the
    /// context, the services of the component's site, and the editor service that shows a
    /// drop-down. Once a drop-down or dialog is shown, the test's action runs on it.
    /// </summary>
    internal sealed class EditorContext : ITypeDescriptorContext, IWindowsFormsEditorService
    {
        private readonly IComponent _Instance;
        private readonly PropertyDescriptor _Property;
        private readonly Action<Control> _WhenShown;
        private Form _DropDownHost;

        private EditorContext(IComponent instance, PropertyDescriptor property, Action<Control> whenShown)
        {
            _Instance = instance;
            _Property = property;
            _WhenShown = whenShown;
        }

        /// <summary>Runs the editor on the property as the property window does.</summary>
        internal static object Edit(UITypeEditor editor, IComponent instance, PropertyDescriptor property, object value, Action<Control> whenShown)
        {
            EditorContext context = new EditorContext(instance, property, whenShown);
            using (Timer timer = new Timer())
            {
                // A modal dialog runs its own message loop; the action is run from that loop.
                timer.Interval = 50;
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        if (form.Modal)
                        {
                            timer.Stop();
                            whenShown(form);
                            return;
                        }
                    }
                };
                timer.Start();
                return editor.EditValue(context, context, value);
            }
        }

        public IContainer Container { get { return _Instance.Site.Container; } }
        public object Instance { get { return _Instance; } }
        public PropertyDescriptor PropertyDescriptor { get { return _Property; } }
        public bool OnComponentChanging() { return true; }
        public void OnComponentChanged() { }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(IWindowsFormsEditorService) ? this : _Instance.Site.GetService(serviceType);
        }

        public void DropDownControl(Control control)
        {
            using (_DropDownHost = new Form())
            {
                _DropDownHost.Controls.Add(control);
                _DropDownHost.Show();
                Application.DoEvents();
                _WhenShown(control);
                _DropDownHost.Controls.Remove(control);
            }
        }

        public void CloseDropDown()
        {
            _DropDownHost.Hide();
        }

        public DialogResult ShowDialog(Form dialog)
        {
            return dialog.ShowDialog();
        }
    }
}
