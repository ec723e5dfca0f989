using System.Drawing;
using System.Linq;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Gde.Schematic;
using Xunit;

namespace NorleNo.Tests.Design
{
    // J34: the component catalog beside a new design's TopDesign lists the components of the
    // system library install/lib/NorleNoStd.cylib (named in install/dev/lanlatosearchpath.xml);
    // Buffer dragged from it onto the schematic is placed there with its symbol's pins.
    [Collection("Shell")]
    public class CatalogTests
    {
        private readonly Shell.ShellFixture m_shell;
        public CatalogTests(Shell.ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void SystemLibraryComponentIsDraggedFromTheCatalogOntoTheSchematic()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                var canvas = ui.CanvasOf(doc);
                ui.DropFromCatalog("Buffer", ui.ScreenOfClient(canvas, new Point(300, 200)));

                CyInst inst = m_shell.Run(() => doc.Model.Insts.Single());
                Assert.Equal("Buffer_v1_0", inst.ComponentName);
                Assert.Equal(new[] { "a", "y" }, m_shell.Run(() => inst.Terminals.Select(t => t.UserGivenName).OrderBy(n => n).ToArray()));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }
    }
}
