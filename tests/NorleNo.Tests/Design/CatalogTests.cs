using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Gde.Common;
using NorleNo.Gde.Schematic;
using NorleNo.JalneMex;
using NorleNo.Tests.Editor;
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

        // J34: a component of the design project itself (a symbol with a schematic) is in the
        // catalog beside TopDesign, and still there once the workspace is closed and opened again
        // from File > Recent Projects.
        [Fact]
        public void ProjectComponentStaysInTheCatalogAfterReopen()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                string top = doc.CanonicalName;
                string wrkspc = m_shell.Run(() => CyPrjMgr.GetAppPlugin().CurrentWrkspc.CanonicalName.ToString());
                DesignUi.RunApproving(m_shell, () =>
                {
                    ICyAutoPmPrj prj = m_shell.Framework.AutomationApp.ProjectManager.CurrentWks.AllProjects.Single();
                    ICyAutoPmItem item;
                    Assert.True(prj.CreateNewCompItem(new CyAutoPmNewSymbolInfo("Mine"), out item).IsOk);
                    Assert.True(prj.CreateNewCompItem(new CyAutoPmNewSchInfo("Mine"), out item).IsOk);
                    m_shell.Framework.RaiseCommand(NorleNo.Framework.CyCommandIDs.FileSaveAll);
                });
                Assert.Contains("Mine", CatalogEntries(top));

                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
                ToolStripMenuItem file = EditorDocumentTests.MenuItem(m_shell, "&File");
                DesignUi.RunApproving(m_shell, () =>
                {
                    file.ShowDropDown();
                    var recent = file.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == NorleNo.Common.ProjMgmt.CyPrjMgmtResource.RecentProjectsCmd);
                    recent.ShowDropDown();
                    recent.DropDownItems.Cast<ToolStripItem>().First(i => i.Text.EndsWith(wrkspc)).PerformClick();
                });
                Assert.Contains("Mine", CatalogEntries(top));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        /// <summary>The component entries the catalog lists while the schematic is the selected document.</summary>
        private string[] CatalogEntries(string schematic)
        {
            return m_shell.Run(() =>
            {
                CyErr err;
                Assert.True(m_shell.Framework.DocumentManager.OpenFile(schematic, out err), err.Message);
                Application.DoEvents();
                return Shell.ShellFixture.Descendants(ValleRixPlugin.GetAppPlugin().CompCatalog).OfType<CyTreeView>()
                    .SelectMany(t => t.GetAllNodesInTree()).Select(n => n.Text).ToArray();
            });
        }
    }
}
