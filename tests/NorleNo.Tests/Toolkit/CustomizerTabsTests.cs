/*
 * Drives the running shell end to end, reading and changing its objects only through m_shell.Run
 * and acting on screen through DesignUi clicks and keys. One Xor2 is dropped on a new design and
 * double-clicked, and the test polls until the parameter editor shows. It checks the editor's tab
 * order, types a value into the CY_COMMENT row's value cell and accepts with OK. It then saves,
 * closes and reopens the file to read the parameter back, and elaborates the reopened design to
 * Verilog. Each step needs the one before, since the reopened document is the one that gets
 * elaborated.
 */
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
using NorleNo.Common.Base.Controls;
using NorleNo.Device.FitLib.Tools;
using NorleNo.Gde.Schematic;
using NorleNo.Tests.Design;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Toolkit
{
    // Configure and the customizers (NorleNo.Extensions and the toolkit): Xor2 of the system library NorleNoStd has its customizer
    // as source in its component, which the program builds. Xor2 dragged from the component
    // catalog onto a new design's TopDesign; a double click on the placed instance opens the
    // customizer's tabs (its own Function page, then the default pages); a comment typed on the
    // Built-in page is committed, saved and read back on reopening; the design's Verilog has the
    // gate's assignment that the customizer writes with the toolkit's gate builder.
    [Collection("Shell")]
    public class CustomizerTabsTests
    {
        /// <summary>
        /// Shared by every test class in the xUnit "Shell" collection, so these tests run one after
        /// another against one program instance.
        /// </summary>
        private readonly ShellFixture m_shell;
        public CustomizerTabsTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void PlacedInstanceOpensItsCustomizerTabsAndTheDesignVerilogHasTheGate()
        {
            // The outer finally always closes the workspace, so a failed assertion leaves no open
            // design for the next test in the collection.
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                var canvas = ui.CanvasOf(doc);
                ui.DropFromCatalog("Xor2", ui.ScreenOfClient(canvas, new Point(300, 200)));
                // Single() also asserts that the drop added exactly one instance.
                CyInst inst = m_shell.Run(() => doc.Model.Insts.Single());

                RectangleF bounds = m_shell.Run(() => inst.Shape.EditBounds);
                // EditBounds are canvas world coordinates; ScreenOf maps their centre, e.g. bounds
                // (100,80,40,20) give world point (120,90), to the screen for the double click.
                ui.Click(ui.ScreenOf(canvas, new PointF(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2)), 2);
                // The first use of the library's customizer builds it.
                CyParamEditor dialog = null;
                // Up to 60 settle passes; SingleOrDefault would throw if two visible editors were
                // open at once.
                for (int i = 0; i < 60 && dialog == null; i++)
                {
                    ui.Settle();
                    dialog = m_shell.Run(() => Application.OpenForms.OfType<CyParamEditor>().SingleOrDefault(f => f.Visible));
                }
                Assert.NotNull(dialog);
                try
                {
                    TabStrip tabs = m_shell.Run(() => ShellFixture.Descendants(dialog).OfType<TabStrip>().Single());
                    // Order matters: index 1, used for GetTabRect below, is the Built-in tab.
                    Assert.Equal(new[] { "Function", "Built-in" }, m_shell.Run(() => tabs.Pages.Cast<TabStripPage>().Select(p => p.Text).ToArray()));

                    // On the Built-in page the comment is typed into its value cell; OK commits it.
                    ui.Click(m_shell.Run(() => { Rectangle r = tabs.GetTabRect(1); return tabs.PointToScreen(new Point(r.Left + r.Width / 2, r.Top + r.Height / 2)); }));
                    Point cell = m_shell.Run(() =>
                    {
                        // Only the selected page's grid is expected to be visible, so the Visible
                        // filter picks the Built-in page's grid.
                        CyParamTV grid = ShellFixture.Descendants(dialog).OfType<CyParamTV>().Single(g => g.Visible);
                        // The first cell holds the parameter name; rows with one cell or fewer
                        // have no value cell and are skipped.
                        CyTableViewRow row = grid.GetAllRows().Single(r => r.Cells.Count > 1 && "CY_COMMENT".Equals(r.Cells[0].Value));
                        Rectangle b = row.Cells[1].ClientBounds();
                        return grid.PointToScreen(new Point(b.Left + b.Width / 2, b.Top + b.Height / 2));
                    });
                    ui.Click(cell);
                    // Return commits the cell's edit before OK is pressed.
                    ui.Key("h", "i", "Return");
                    // Replace strips the mnemonic ampersand, so a button text of "&OK" still
                    // matches.
                    ui.Click(m_shell.Run(() => { Button ok = ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text.Replace("&", "") == "OK"); return ok.PointToScreen(new Point(ok.Width / 2, ok.Height / 2)); }));
                    Assert.False(m_shell.Run(() => dialog.Visible));
                }
                finally
                {
                    // Closes the editor only when an assertion left it open; Settle lets the close
                    // run before the test goes on.
                    m_shell.Run(() => { if (dialog.Visible) dialog.Close(); });
                    ui.Settle();
                }

                ui.Click(ui.ScreenOfClient(canvas, new Point(500, 400)));
                ui.Save(doc);
                Assert.False(m_shell.Run(() => doc.IsModified));
                // Read before Close, because the reopened document is found again by this path.
                string file = m_shell.Run(() => doc.CanonicalName);
                m_shell.Run(() => m_shell.Framework.DocumentManager.Close(doc));
                CySchematicDocument reopened = m_shell.Run(() =>
                {
                    CyErr openErr;
                    // When OpenFile returns false, openErr's message becomes the assertion's
                    // message.
                    Assert.True(m_shell.Framework.DocumentManager.OpenFile(file, out openErr), openErr.Message);
                    return (CySchematicDocument)m_shell.Framework.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file);
                });
                Assert.Equal("hi", m_shell.Run(() => reopened.Model.Insts.Single().GetParamByName("CY_COMMENT").Expression));
                // From here on the HDL options name the reopened document.
                doc = reopened;
                m_shell.Run(() =>
                {
                    // IsType both asserts the project's type and casts it for the calls below.
                    var project = Assert.IsType<CyPrjMgmtProjectPrivoNoExe>(CyPrjMgr.GetAppPlugin().CurrentWrkspc.CurrentProject);
                    string dir = project.VirtualDirectoryName;
                    var options = new CyHdlOptions(project.SelectedDevice, project, new CyStsMsgMgr(CyStsMsgLevel.LEVEL_9, CyStsMsgType.ALL), dir, doc.CanonicalName, project.GetFitterDBCanonicalName(),
                        Path.Combine(dir, "Design.ctl"), Path.Combine(dir, "Design.v"), Path.Combine(dir, "Design.sdc"));
                    // A failed elaboration reports itself through ToString as the assertion
                    // message.
                    CyRsltOrErr<CyFullDesign> design = CyHdlGenerator.ElaborateDesign(options);
                    Assert.True(design.IsOk, design.ToString());
                    var verilog = new StringWriter();
                    Assert.True(CyHdlGenerator.GenerateVerilogFromSchematic(design.Value, options, null, verilog).IsOk);
                    // Any net names: one output assigned the xor of two inputs, e.g. "assign Net_3
                    // = Net_1 ^ Net_2;".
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
