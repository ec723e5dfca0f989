using System.IO;
using NorleNo.Common.Base;
using NorleNo.Device.FitLib.Tools;
using System.Drawing;
using System.Linq;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Gde.Schematic;
using NorleNo.Tests.Design;
using Xunit;

namespace NorleNo.Tests.Udb
{
    // A Buffer dragged from the catalog onto a new design's TopDesign, its input left
    // unconnected, and saved with Ctrl+S; the elaborator's full elaboration of the saved schematic
    // holds it, and the design's Verilog (netlist to Verilog, as the build makes it behind the
    // expiry check) has the instance with its input open.
    [Collection("Shell")]
    public class BackgroundElaborationTests
    {
        private readonly Shell.ShellFixture m_shell;
        public BackgroundElaborationTests(Shell.ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void SavedSchematicWithUnconnectedInstanceElaboratesToVerilog()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                CyBGElaborator bge = m_shell.Run(() => CyBGElaborator.GetAppPlugin());
                ui.DropFromCatalog("Buffer", ui.ScreenOfClient(ui.CanvasOf(doc), new Point(300, 200)));
                // The idle pass asks whether Paste can be (the program owns the clipboard, the Buffer copied)
                // between Ctrl and s, once the keys are sent: s still saves (Mono, waiting for the clipboard,
                // read the keys ahead and took Ctrl as let go).
                var canvas = ui.CanvasOf(doc);
                ui.Click(ui.ScreenOfClient(canvas, new Point(300, 200)));
                System.Windows.Forms.KeyEventHandler idle = (sender, e) => { if (e.KeyCode == System.Windows.Forms.Keys.ControlKey) { System.Threading.Thread.Sleep(500); m_shell.Framework.UpdateCommandValidity(); } };
                m_shell.Run(() => { Assert.True(m_shell.Framework.RaiseCommand(CyCommandIDs.EditCopy)); canvas.KeyDown += idle; });
                ui.Save(doc);
                m_shell.Run(() => canvas.KeyDown -= idle);
                Assert.False(m_shell.Run(() => doc.IsModified));

                m_shell.Run(() =>
                {
                    var project = (CyPrjMgmtProjectPrivoNoExe)CyPrjMgr.GetAppPlugin().CurrentWrkspc.CurrentProject;
                    CyErr err;
                    CyFullDesign design = bge.DoFullElaboration(project, doc.CanonicalName, true, out err);
                    Assert.True(err.IsOk, err.Message);
                    Assert.Equal(new[] { "Buffer_v1_0" }, design.ElabRoot.Insts.Select(i => i.ComponentName).ToArray());
                    string dir = project.VirtualDirectoryName;
                    var options = new CyHdlOptions(project.SelectedDevice, project, new CyStsMsgMgr(CyStsMsgLevel.LEVEL_9, CyStsMsgType.ALL), dir, doc.CanonicalName, project.GetFitterDBCanonicalName(),
                        Path.Combine(dir, "d.ctl"), Path.Combine(dir, "d.v"), Path.Combine(dir, "d.sdc"));
                    var verilog = new StringWriter();
                    Assert.True(CyHdlGenerator.GenerateVerilogFromSchematic(design, options, null, verilog).IsOk);
                    // The instance in the top module, its unconnected input left open.
                    string[] lines = verilog.ToString().Split('\n').Select(l => l.Trim()).ToArray();
                    Assert.Contains("Buffer_v1_0 Buffer_v1_0_1 (", lines);
                    Assert.Contains(".a(),", lines);
                });
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }
    }
}
