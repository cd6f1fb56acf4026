using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;
using ExtCursors.Design;
using Xunit;

namespace ExtCursors.Tests
{
    /// <summary>A form for the design surface's root: the project name is "ExtCursors".</summary>
    public class DesignedForm : Form
    {
    }

    /// <summary>Jobs 10 to 12: the components on a design surface, as the designer holds them.</summary>
    public class DesignTimeTests : IDisposable
    {
        private readonly DesignSurface _Surface = new DesignSurface();
        private readonly IDesignerHost _Host;

        public DesignTimeTests()
        {
            _Surface.BeginLoad(typeof(DesignedForm));
            _Host = (IDesignerHost)_Surface.GetService(typeof(IDesignerHost));
        }

        public void Dispose()
        {
            _Surface.Dispose();
        }

        [Fact]
        public void CursorFileIsCachedForTheFormToCarry()
        {
            ExtCursor cursor = (ExtCursor)_Host.CreateComponent(typeof(ExtCursor), "extCursor1");
            cursor.CursorFile = CursorFiles.Path("busy.ani");
            Assert.NotNull(cursor.Cursor);
            Assert.Equal(File.ReadAllBytes(CursorFiles.Path("busy.ani")), cursor.CursorStream.CursorData);
        }

        [Fact]
        public void SelectEditorPaintsNothingWithoutAContext()
        {
            Assert.False(new ExtCursorSelectEditor().GetPaintValueSupported());
        }
    }
}
