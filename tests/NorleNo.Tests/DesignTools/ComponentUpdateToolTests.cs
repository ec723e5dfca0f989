/*
 * Tests of the Component Update Tool wizard, each built on a design project made through the
 * automation API in a new folder. Setup runs inside RunApproving or RunAcceptingQuestions, whose
 * callback or handling answers the forms that setup raises. The tool is opened with RaiseCommand
 * inside WithDialog, the test polls until the wizard's Next button is enabled, and the table's
 * text cells are flattened into one string for the asserts. Each test closes the workspace in
 * finally, so the shared program starts the next test without it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Framework;
using NorleNo.Gde.Schematic;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Tests.DesignTools
{
    // A design project whose TopDesign holds an instance of Gizmo_v1_0, from a library of the
    // workspace that also has Gizmo_v2_0; Project > Component Update Tool lists the instance at 1.0
    // with 2.0 offered, and Next, Finish change it to Gizmo_v2_0 in the saved schematic.
    [Collection("Shell")]
    public class ComponentUpdateToolTests
    {
        /// <summary>
        /// The fixture comes from xUnit through the Shell collection, so tests in that collection
        /// share one running program and do not run in parallel.
        /// </summary>
        private readonly Shell.ShellFixture m_shell;
        public ComponentUpdateToolTests(Shell.ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void UpdateToolListsTheOlderInstanceAndUpdatesIt()
        {
            string dir = Design.DesignUi.NewFolder();
            WellaTo fwk = m_shell.Framework;
            // Set inside the setup lambda and read after the wizard, to load the schematic the
            // tool saved.
            string top = null;
            Design.DesignUi.RunApproving(m_shell, () =>
            {
                ICyAutoPmPrjMgr pm = fwk.AutomationApp.ProjectManager;
                ICyAutoPmDsnPrj design;
                CyAutoErr err = pm.CreateNewDsnPrj(CyAutoPmNewDsnPrjInfo.CreateInNewWksWithPartNumber("Wks", "Design", dir,
                    CyAutoPmNewPrjProjectTemplate.EMPTY, "NRL4014SXI-28"), out design);
                Assert.True(err.IsOk, err.Message);
                ICyAutoPmLibPrj lib;
                err = pm.CreateNewLibPrj(CyAutoPmNewLibPrjInfo.CreateInCurrentWks("Lib"), out lib);
                Assert.True(err.IsOk, err.Message);
                // Two symbols in one library whose names differ only in the version suffix; the
                // asserts below expect the tool to list the instance as Gizmo at 1.0 and to move
                // it to Gizmo_v2_0.
                foreach (string version in new[] { "Gizmo_v1_0", "Gizmo_v2_0" })
                {
                    ICyAutoPmItem symbol;
                    err = ((ICyAutoPmPrj)lib).CreateNewCompItem(new CyAutoPmNewSymbolInfo(version), out symbol);
                    Assert.True(err.IsOk, err.Message);
                }
                // Makes the library a dependency of the design project, so the library's symbol
                // can be placed on the design's TopDesign below.
                err = ((ICyAutoPmPrj)design).SetUserDependencies(new List<CyAutoPmPrjDep> { new CyAutoPmPrjDep(((ICyAutoPmPrj)lib).CanonicalName, false, true) });
                Assert.True(err.IsOk, err.Message);
                fwk.DocumentManager.SaveAll();
                // The design project reads the library it depends on when the workspace opens.
                string wks = CyPrjMgr.GetAppPlugin().CurrentWrkspc.CanonicalName;
                // The canonical name is read first so that OpenWks can reopen the same workspace
                // file.
                CyPrjMgr.GetAppPlugin().CloseWorkspace();
                ICyAutoPmWks reopened;
                err = pm.OpenWks(wks, out reopened);
                Assert.True(err.IsOk, err.Message);

                // An instance of the older version in TopDesign, placed by the editor's method that a
                // drop from the component catalog calls.
                top = Path.Combine(dir, "Wks", "Design.cydsn", "TopDesign", "TopDesign.cysch");
                CyErr openErr;
                Assert.True(fwk.DocumentManager.OpenFile(top, out openErr), openErr.Message);
                // Single throws unless exactly one open document has this canonical name.
                var doc = (CySchematicDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == top);
                CyInst inst;
                CyErr placed = ((CySchematicEditor)doc.ActiveEditor).AddInst(Path.Combine(dir, "Wks", "Lib.cylib", "Gizmo_v1_0", "Gizmo_v1_0.cysym"),
                    null, new PointF(100, 100), out inst);
                Assert.True(placed.IsOk, placed.Message);
                fwk.DocumentManager.SaveAll();
            }, f =>
            {
                // Placing a component without a schematic of its own asks to make this the top
                // design: OK.
                Button ok = Shell.ShellFixture.Descendants(f).OfType<Button>().FirstOrDefault(b => b.Text == "OK");
                // The form must both hold an OK button and mention the top design; any other form
                // is left alone and false is returned.
                if (ok == null || !Shell.ShellFixture.Descendants(f).Any(c => c.Text.Contains("top design"))) return false;
                ok.PerformClick();
                return true;
            });
            try
            {
                string listed = null;
                // WithDialog raises the command and hands the form whose title matches to the
                // body, which drives the wizard.
                m_shell.WithDialog(() => fwk.RaiseCommand(CyPrjMgr.LaunchCutCmdId), f => f.Text == "Component Update Tool", dialog =>
                {
                    var wizard = Shell.ShellFixture.Descendants(dialog).OfType<ActiproSoftware.Wizard.Wizard>().Single();
                    // The table is filled once the manifest check and the elaboration have ended.
                    for (int i = 0; i < 100 && !wizard.NextButton.Enabled; i++) { System.Threading.Thread.Sleep(100); Application.DoEvents(); }
                    // Fails if Next is still disabled after the 100 polls of 100 ms, about ten
                    // seconds; DoEvents lets the form handle its messages between polls.
                    Assert.True(wizard.NextButton.Enabled);
                    var table = Shell.ShellFixture.Descendants(dialog).OfType<NorleNo.Common.Base.Controls.CyTableView<NorleNo.Common.Base.Controls.CyTableViewRowSelector>>().Single();
                    // Cells of a row are joined with "|" and rows with "; ", so a row whose text
                    // cells are Gizmo and 1.0 reads "Gizmo|1.0" in the result.
                    listed = string.Join("; ", table.GetAllRows().Select(r => string.Join("|", r.Cells.OfType<NorleNo.Common.Base.Controls.CyTableViewTextCell>().Select(c => c.Text))));
                    wizard.NextButton.PerformClick();
                    // Next then Finish, with the wizard's own selections, applies the update and
                    // writes the schematic.
                    wizard.FinishButton.PerformClick();
                });
                Assert.Contains("Gizmo|1.0", listed);
                Assert.Equal("Gizmo_v2_0", m_shell.Run(() =>
                {
                    // The schematic is loaded again by its path rather than read from the open
                    // editor, so the assert checks what was written to the file.
                    var reopened = GarreTecFactory.GetAppPlugin().SchematicFactory.AcquireUnsharedModel(top);
                    Assert.True(reopened.IsOk, reopened.Error.Message);
                    // Single also requires that TopDesign still holds exactly one instance after
                    // the update.
                    return reopened.Value.Insts.Single().ComponentName;
                }));
            }
            finally
            {
                // Closing can ask questions, such as whether to save; RunAcceptingQuestions
                // answers them so the close does not wait on a form.
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // A component of the design project itself (SumComp, a name without a version) placed
        // on TopDesign; Project > Component Update Tool lists it, its version empty, and Next goes
        // on to the review page.
        [Fact]
        public void UpdateToolListsTheProjectsOwnComponent()
        {
            string dir = Design.DesignUi.NewFolder();
            WellaTo fwk = m_shell.Framework;
            Design.DesignUi.RunApproving(m_shell, () =>
            {
                ICyAutoPmDsnPrj design;
                CyAutoErr err = fwk.AutomationApp.ProjectManager.CreateNewDsnPrj(CyAutoPmNewDsnPrjInfo.CreateInNewWksWithPartNumber("Wks", "Design", dir,
                    CyAutoPmNewPrjProjectTemplate.EMPTY, "NRL4014SXI-28"), out design);
                Assert.True(err.IsOk, err.Message);
                ICyAutoPmItem item;
                Assert.True(((ICyAutoPmPrj)design).CreateNewCompItem(new CyAutoPmNewSymbolInfo("SumComp"), out item).IsOk);
                // SumComp gets a schematic of its own as well as a symbol; making the new
                // schematic raises the Choose Sheet Template form handled by the callback below.
                Assert.True(((ICyAutoPmPrj)design).CreateNewCompItem(new CyAutoPmNewSchInfo("SumComp"), out item).IsOk);
                string top = Path.Combine(dir, "Wks", "Design.cydsn", "TopDesign", "TopDesign.cysch");
                CyErr openErr;
                Assert.True(fwk.DocumentManager.OpenFile(top, out openErr), openErr.Message);
                var doc = (CySchematicDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == top);
                CyInst inst;
                CyErr placed = ((CySchematicEditor)doc.ActiveEditor).AddInst(Path.Combine(dir, "Wks", "Design.cydsn", "SumComp", "SumComp.cysym"),
                    null, new PointF(100, 100), out inst);
                Assert.True(placed.IsOk, placed.Message);
                fwk.DocumentManager.SaveAll();
            }, f =>
            {
                // Only the sheet template form is accepted, with its default button; false is
                // returned in every case.
                if (f.Text == "Choose Sheet Template") f.AcceptButton.PerformClick();
                return false;
            });
            try
            {
                string listed = null, page = null;
                m_shell.WithDialog(() => fwk.RaiseCommand(CyPrjMgr.LaunchCutCmdId), f => f.Text == "Component Update Tool", dialog =>
                {
                    var wizard = Shell.ShellFixture.Descendants(dialog).OfType<ActiproSoftware.Wizard.Wizard>().Single();
                    // The same ten-second poll as the first test, but with no assert after it;
                    // Next is clicked whether or not it became enabled.
                    for (int i = 0; i < 100 && !wizard.NextButton.Enabled; i++) { System.Threading.Thread.Sleep(100); Application.DoEvents(); }
                    var table = Shell.ShellFixture.Descendants(dialog).OfType<NorleNo.Common.Base.Controls.CyTableView<NorleNo.Common.Base.Controls.CyTableViewRowSelector>>().Single();
                    listed = string.Join("; ", table.GetAllRows().Select(r => string.Join("|", r.Cells.OfType<NorleNo.Common.Base.Controls.CyTableViewTextCell>().Select(c => c.Text))));
                    wizard.NextButton.PerformClick();
                    // The caption of the page shown after Next is kept before Cancel closes the
                    // wizard.
                    page = wizard.SelectedPage.PageCaption;
                    wizard.CancelButton.PerformClick();
                });
                // TopDesign.cysch, then its component SumComp with an empty version.
                Assert.Contains("TopDesign.cysch; SumComp|;", listed);
                Assert.Equal("Review pending updates", page);
            }
            finally
            {
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // Without the service: the manifest's address takes the request but never answers (as
        // a stopped service's port does); Project > Component Update Tool still lists the project.
        [Fact]
        public void UpdateToolListsTheProjectWhenTheServiceDoesNotAnswer()
        {
            string dir = Design.DesignUi.NewFolder();
            WellaTo fwk = m_shell.Framework;
            // Port 0 makes the system choose a free port; the listener is started but nothing ever
            // accepts or reads, so a connection is made and no reply ever comes back.
            var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            silent.Start();
            // The program reads the manifest's address from this environment variable, so the
            // tool's request goes to the silent listener's port.
            Environment.SetEnvironmentVariable(CyWcdMgr.TopManifestUrlSetting,
                "http://localhost:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port + "/wcd/manifest.cywcd");
            try
            {
                m_shell.RunAcceptingQuestions(() =>
                {
                    ICyAutoPmDsnPrj design;
                    CyAutoErr err = fwk.AutomationApp.ProjectManager.CreateNewDsnPrj(CyAutoPmNewDsnPrjInfo.CreateInNewWksWithPartNumber("Wks", "Design", dir,
                        CyAutoPmNewPrjProjectTemplate.EMPTY, "NRL4014SXI-28"), out design);
                    Assert.True(err.IsOk, err.Message);
                });
                string listed = null;
                m_shell.WithDialog(() => fwk.RaiseCommand(CyPrjMgr.LaunchCutCmdId), f => f.Text == "Component Update Tool", dialog =>
                {
                    var wizard = Shell.ShellFixture.Descendants(dialog).OfType<ActiproSoftware.Wizard.Wizard>().Single();
                    // Up to 150 polls, about fifteen seconds against ten in the other tests, as
                    // the table fills only after the manifest check ends, and here that check gets
                    // no answer.
                    for (int i = 0; i < 150 && !wizard.NextButton.Enabled; i++) { System.Threading.Thread.Sleep(100); Application.DoEvents(); }
                    var table = Shell.ShellFixture.Descendants(dialog).OfType<NorleNo.Common.Base.Controls.CyTableView<NorleNo.Common.Base.Controls.CyTableViewRowSelector>>().Single();
                    // Cells of all rows are joined with "; " alike, since only the project's
                    // schematic name is looked for.
                    listed = string.Join("; ", table.GetAllRows().SelectMany(r => r.Cells.OfType<NorleNo.Common.Base.Controls.CyTableViewTextCell>()).Select(c => c.Text));
                });
                Assert.Contains("TopDesign.cysch", listed);
            }
            finally
            {
                // Setting the variable to null removes it, so later tests in the same process use
                // the normal manifest address; the listener is stopped after that.
                Environment.SetEnvironmentVariable(CyWcdMgr.TopManifestUrlSetting, null);
                silent.Stop();
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }
    }
}
