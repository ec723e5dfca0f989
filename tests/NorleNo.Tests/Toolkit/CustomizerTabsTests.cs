using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.TabStrip;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Device.FitLib.Tools;
using NorleNo.Gde.Schematic;
using NorleNo.Tests.Design;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Toolkit
{
    // J31 and the customizers (008/009): Xor2 of the system library NorleNoStd has its customizer
    // as source in its component, which the program builds. Xor2 dragged from the component
    // catalog onto a new design's TopDesign; a double click on the placed instance opens the
    // customizer's tabs (its own Function page, then the default pages); the design's Verilog
    // has the gate's assignment that the customizer writes with the toolkit's gate builder.
    [Collection("Shell")]
    public class CustomizerTabsTests
    {
        private readonly ShellFixture m_shell;
        public CustomizerTabsTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void PlacedInstanceOpensItsCustomizerTabsAndTheDesignVerilogHasTheGate()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                var canvas = ui.CanvasOf(doc);
                ui.DropFromCatalog("Xor2", ui.ScreenOfClient(canvas, new Point(300, 200)));
                CyInst inst = m_shell.Run(() => doc.Model.Insts.Single());

                RectangleF bounds = m_shell.Run(() => inst.Shape.EditBounds);
                ui.Click(ui.ScreenOf(canvas, new PointF(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2)), 2);
                // The first use of the library's customizer builds it.
                CyParamEditor dialog = null;
                for (int i = 0; i < 60 && dialog == null; i++)
                {
                    ui.Settle();
                    dialog = m_shell.Run(() => Application.OpenForms.OfType<CyParamEditor>().SingleOrDefault(f => f.Visible));
                }
                Assert.NotNull(dialog);
                try
                {
                    string[] tabs = m_shell.Run(() => ShellFixture.Descendants(dialog).OfType<TabStrip>().Single().Pages.Cast<TabStripPage>().Select(p => p.Text).ToArray());
                    Assert.Equal(new[] { "Function", "Built-in" }, tabs);
                }
                finally
                {
                    m_shell.Run(() => dialog.Close());
                    ui.Settle();
                }

                ui.Click(ui.ScreenOfClient(canvas, new Point(500, 400)));
                ui.Key("ctrl+s");
                Assert.False(m_shell.Run(() => doc.IsModified));
                m_shell.Run(() =>
                {
                    var project = Assert.IsType<CyPrjMgmtProjectPrivoNoExe>(CyPrjMgr.GetAppPlugin().CurrentWrkspc.CurrentProject);
                    string dir = project.VirtualDirectoryName;
                    var options = new CyHdlOptions(project.SelectedDevice, project, CyApp.CurrentMsgMgr, dir, doc.CanonicalName, project.GetFitterDBCanonicalName(),
                        Path.Combine(dir, "Design.ctl"), Path.Combine(dir, "Design.v"), Path.Combine(dir, "Design.sdc"));
                    CyRsltOrErr<CyFullDesign> design = CyHdlGenerator.ElaborateDesign(options);
                    Assert.True(design.IsOk);
                    var verilog = new StringWriter();
                    Assert.True(CyHdlGenerator.GenerateVerilogFromSchematic(design.Value, options, null, verilog).IsOk);
                    Assert.Matches(new Regex(@"assign \S+ = \S+ \^ \S+;"), verilog.ToString());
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
