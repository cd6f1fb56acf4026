using System;
using System.IO;
using ExtCursors.Stubs;

namespace ExtCursors.Tests
{
    /// <summary>
    /// The cursor files kept beside the tests, with the host's part done first: registering the
    /// Windows API replacement.
    /// </summary>
    internal static class CursorFiles
    {
        static CursorFiles()
        {
            Win32StandIn.Install();
        }

        internal static string Path(string name)
        {
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cursors", name);
        }
    }
}
