using System;
using System.Windows.Forms;
using ExtCursors.Stubs;

namespace ExtCursorsExample
{
    internal static class Program
    {
        /// <summary>
        /// With no arguments: a form using the components. With "--designer folder": the
        /// components on a design surface with a property window, the folder serving as the
        /// Visual Studio project.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // The host's part on Linux: the Windows cursor API replacement.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                Win32StandIn.Install();
            }
            Application.EnableVisualStyles();
            // As a designer host does, an editor's failure is reported and the program goes on:
            // under Mono the resource dialog's preview fails for every cursor (see README).
            Application.ThreadException += (sender, e) => Console.Error.WriteLine(e.Exception.Message);
            if (args.Length == 2 && args[0] == "--designer")
            {
                Application.Run(new DesignerWindow(args[1]));
            }
            else
            {
                Application.Run(new MainForm());
            }
        }
    }
}
