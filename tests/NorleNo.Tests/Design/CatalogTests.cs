using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Gde.Common;
using NorleNo.Gde.Schematic;
using NorleNo.JalneMex;
using NorleNo.Tests.Editor;
using Xunit;

namespace NorleNo.Tests.Design
{
    // The component catalog beside a new design's TopDesign lists the components of the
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

        // A component of the design project itself (a symbol with a schematic) is in the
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

        // While TopDesign stays the selected document, the catalog follows a component of
        // the design renamed, and takes in a library project's components once Project > Project
        // Dependencies makes the design depend on it. Reopened, the design is not modified.
        [Fact]
        public void CatalogFollowsComponentChangesAndDependencies()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                ICyAutoPmPrjMgr pm = m_shell.Framework.AutomationApp.ProjectManager;
                ICyAutoPmPrj design = m_shell.Run(() => pm.CurrentWks.AllProjects.Single());
                ICyAutoPmItem mineSch = null;
                DesignUi.RunApproving(m_shell, () =>
                {
                    ICyAutoPmLibPrj lib;
                    Assert.True(pm.CreateNewLibPrj(CyAutoPmNewLibPrjInfo.CreateInCurrentWks("Parts", new string[0]), out lib).IsOk);
                    ICyAutoPmItem item;
                    foreach (ICyAutoPmPrj prj in new[] { (ICyAutoPmPrj)lib, design })
                    {
                        string name = prj == design ? "Mine" : "LibPart";
                        Assert.True(prj.CreateNewCompItem(new CyAutoPmNewSymbolInfo(name), out item).IsOk);
                        Assert.True(prj.CreateNewCompItem(new CyAutoPmNewSchInfo(name), out item).IsOk);
                        if (prj == design) mineSch = item;
                    }
                    m_shell.Framework.SetSelectedDocument(doc.CanonicalName);
                }, f =>
                {
                    // A new schematic asks for its sheet template: the default.
                    if (f.Text == "Choose Sheet Template") f.AcceptButton.PerformClick();
                    return false;
                });
                Assert.Contains("Mine", CatalogEntries(doc));
                Assert.DoesNotContain("LibPart", CatalogEntries(doc));

                DesignUi.RunApproving(m_shell, () => Assert.True(((ICyAutoPmItem)mineSch.Parent).RenameItem("Yours").IsOk));
                ui.Settle();
                string[] renamed = CatalogEntries(doc);
                Assert.Contains("Yours", renamed);
                Assert.DoesNotContain("Mine", renamed);

                m_shell.WithDialog<NorleNo.Common.ProjMgmt.GUI.CyDependenciesDialog>(
                    () => m_shell.Framework.RaiseCommand(CyPrjMgr.ProjectDependenciesProjectMenuId), dialog =>
                {
                    Assert.Equal("Design", dialog.Controls.Find("m_projectsComboBox", true).OfType<ComboBox>().Single().Text);
                    CyTableViewCell parts = Shell.ShellFixture.Descendants(dialog).OfType<CyTableView<CyTableViewRowSelector>>()
                        .SelectMany(t => t.Rows.Cast<CyTableViewRow>()).Single(r => ((CyTableViewTextCell)r.Cells[0]).Text == "Parts").Cells[1];
                    Rectangle cell = parts.ClientBounds();
                    Point pt = parts.OwningTable.PointToScreen(new Point(cell.Left + cell.Width / 2, cell.Top + cell.Height / 2));
                    // The box takes a click once the pointer has come over it.
                    ui.MoveTo(pt);
                    ui.Click(pt);
                    Assert.True(((CyTableViewCheckBoxCell)parts).Checked);
                    dialog.AcceptButton.PerformClick();
                });
                ui.Settle();
                Assert.Contains("LibPart", CatalogEntries(doc));

                // The design's dependency loading as the workspace opens leaves the design unmodified.
                string wks = m_shell.Run(() => CyPrjMgr.GetAppPlugin().CurrentWrkspc.CanonicalName.ToString());
                DesignUi.RunApproving(m_shell, () => m_shell.Framework.RaiseCommand(NorleNo.Framework.CyCommandIDs.FileSaveAll));
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
                DesignUi.RunApproving(m_shell, () =>
                {
                    ICyAutoPmWks reopened;
                    Assert.True(pm.OpenWks(wks, out reopened).IsOk);
                });
                ui.Settle();
                Assert.False(m_shell.Run(() => CyPrjMgr.GetAppPlugin().CurrentWrkspc.AllProjects.Single(p => p.DisplayName == "Design").IsModified));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // A component of the design (a symbol with a schematic) renamed from Mine to Yours
        // is listed as Yours and dragged from the catalog onto TopDesign is placed as Yours.
        [Fact]
        public void RenamedComponentIsPlacedUnderItsNewName()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                ICyAutoPmPrj design = m_shell.Run(() => m_shell.Framework.AutomationApp.ProjectManager.CurrentWks.AllProjects.Single());
                ICyAutoPmItem symbol = null;
                DesignUi.RunApproving(m_shell, () =>
                {
                    ICyAutoPmItem item;
                    Assert.True(design.CreateNewCompItem(new CyAutoPmNewSymbolInfo("Mine"), out symbol).IsOk);
                    Assert.True(design.CreateNewCompItem(new CyAutoPmNewSchInfo("Mine"), out item).IsOk);
                    m_shell.Framework.RaiseCommand(NorleNo.Framework.CyCommandIDs.FileSaveAll);
                    // The symbol renamed closed, as after a restart: its files are read again. The
                    // selected schematic stays open: the title names its new path at once.
                    foreach (var mine in m_shell.Framework.DocumentManager.GetOpenDocuments().Where(d => d.CanonicalName != null && d.CanonicalName.EndsWith("Mine.cysym")).ToArray())
                        m_shell.Framework.DocumentManager.Close(mine);
                    Assert.True(((ICyAutoPmItem)symbol.Parent).RenameItem("Yours").IsOk);
                    Assert.EndsWith("Yours.cysch]", m_shell.Framework.Form.Text);
                    m_shell.Framework.SetSelectedDocument(doc.CanonicalName);
                }, f =>
                {
                    if (f.Text == "Choose Sheet Template") f.AcceptButton.PerformClick();
                    return false;
                });
                ui.Settle();
                Assert.Contains("Yours", CatalogEntries(doc));
                ui.DropFromCatalog("Yours", ui.ScreenOfClient(ui.CanvasOf(doc), new Point(300, 200)));
                Assert.Equal("Yours", m_shell.Run(() => doc.Model.Insts.Single().ComponentName));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // The catalog's tool bar acts on its tree (Expand all opens Components,
        // Collapse all folds it) and its pop-up menu's View ds is enabled: the catalog took none of
        // its own commands for valid, so they were greyed and did nothing.
        [Fact]
        public void CatalogToolBarAndPopUpMenuCommandsAct()
        {
            try
            {
                DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                CyComponentCatalog catalog = ValleRixPlugin.GetAppPlugin().CompCatalog;
                System.Func<bool> expanded = () => m_shell.Run(() => Shell.ShellFixture.Descendants(catalog).OfType<CyTreeView>()
                    .SelectMany(t => t.GetAllNodesInTree()).Single(n => n.Text == "Components").IsExpanded);
                System.Action<string> click = tip => ui.Click(m_shell.Run(() =>
                {
                    ToolStrip bar = Shell.ShellFixture.Descendants(catalog).OfType<ToolStrip>().Single(b => b.Items.Cast<ToolStripItem>().Any(i => i.ToolTipText == tip));
                    Rectangle button = bar.Items.Cast<ToolStripItem>().Single(i => i.ToolTipText == tip).Bounds;
                    return bar.PointToScreen(new Point(button.X + button.Width / 2, button.Y + button.Height / 2));
                }));
                click("Expand all");
                Assert.True(expanded());
                click("Collapse all");
                Assert.False(expanded());
                Assert.True(m_shell.Run(() =>
                {
                    var viewDs = m_shell.Framework.GetCommand(CyComponentCatalog.OpenDatsheetCmdId);
                    m_shell.Framework.UpdateCommandValidity(viewDs);
                    return viewDs.Enabled;
                }));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // View > Component Catalog, with TopDesign focused and the catalog's tab
        // behind the Notice List's, brings the catalog to the front (it stayed greyed: nothing
        // handled the command).
        [Fact]
        public void ViewComponentCatalogBringsTheCatalogToTheFront()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = ui.CanvasOf(doc);
                CyComponentCatalog catalog = ValleRixPlugin.GetAppPlugin().CompCatalog;
                m_shell.Run(() =>
                {
                    m_shell.Framework.ToolWindows.OfType<NorleNo.Framework.NoticeWindow.CyNoticeWindow>().Single().Activate(false);
                    canvas.Focus();
                });
                ui.Settle();
                Assert.False(m_shell.Run(() => catalog.Visible));
                EditorDocumentTests.Menu(m_shell, "&View", "Component Catalog");
                Assert.True(EditorDocumentTests.WaitFor(m_shell, () => catalog.Visible));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        /// <summary>
        /// The component entries the catalog lists now, TopDesign being still the selected
        /// document (nothing else rebuilds the catalog).
        /// </summary>
        private string[] CatalogEntries(CySchematicDocument top)
        {
            return m_shell.Run(() =>
            {
                Assert.Same(top, m_shell.Framework.SelectedDocument);
                return Shell.ShellFixture.Descendants(ValleRixPlugin.GetAppPlugin().CompCatalog).OfType<CyTreeView>()
                    .SelectMany(t => t.GetAllNodesInTree()).Select(n => n.Text).ToArray();
            });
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
