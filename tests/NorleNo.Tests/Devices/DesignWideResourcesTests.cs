using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt;
using NorleNo.Device.FitLib.DesignWideResources;
using NorleNo.Device.FitLib.DesignWideResources.Clocks;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Devices
{
    // J41: the project's design-wide resources open in their editor from the project's Open DWR
    // command, on a device with EEPROM; each tab that a design without components can edit takes
    // an edit through its controls, File > Save All writes them, and they are shown again after
    // the workspace is closed and opened.
    [Collection("Shell")]
    public class DesignWideResourcesTests
    {
        private readonly ShellFixture m_shell;
        public DesignWideResourcesTests(ShellFixture shell) { m_shell = shell; }

        /// <summary>Opens the editor and shows the tab of the resource; its controls.</summary>
        private List<Control> ShowTab(string resource)
        {
            WellaTo fwk = m_shell.Framework;
            CyDWREditor editor = fwk.DocumentManager.Documents.OfType<CyDWREditor>().SingleOrDefault();
            if (editor == null)
            {
                // The project's node chosen in the Workspace Explorer, then its Open DWR command.
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                prjMgr.ExplorerWindow.SelectedTree.SelectedNode = prjMgr.ExplorerWindow.FindNodeForItem(prjMgr.CurrentWrkspc.CurrentProject);
                // (RaiseCommand's answer is not asserted: commands raised while the editor opens
                // clear the framework's handled flag.)
                fwk.UpdateCommandValidity();
                Assert.True(fwk.GetCommand(CyPrjMgr.OpenDWRContextCmdId).Enabled);
                fwk.RaiseCommand(CyPrjMgr.OpenDWRContextCmdId);
                editor = fwk.DocumentManager.Documents.OfType<CyDWREditor>().Single();
            }
            editor.SelectEditor(resource);
            TabPage page = ShellFixture.Descendants(editor).OfType<TabControl>().First().SelectedTab;
            Assert.Equal(resource, page.Text);
            return ShellFixture.Descendants(page).ToList();
        }

        private static CyTableViewRow Row(CyTableViewBase table, string name)
        {
            return table.GetAllRows().Single(r => r.Cells[0].Value != null && r.Cells[0].Value.ToString() == name);
        }

        [Fact]
        public void TabsTakeEditsThatAreSavedAndShownAfterReopening()
        {
            DevicesProject.New(m_shell, "NRL4025SXI-28", "Dwr");
            try
            {
                m_shell.Run(() =>
                {
                    // Pins, interrupts and DMA list the design's components: this design has none.
                    foreach (string empty in new[] { "Pins", "Interrupts", "DMA" })
                        Assert.NotEmpty(ShowTab(empty));

                    // Flash security: rows 0 to 15 fully protected.
                    List<Control> flash = ShowTab("Flash Security");
                    // "From row: 0 to 127" becomes 0 to 15.
                    flash.OfType<NumericUpDown>().Single(n => n.Value == n.Maximum).Value = 15;
                    ComboBox level = flash.OfType<ComboBox>().Single();
                    level.SelectedItem = level.Items.Cast<object>().Single(i => i.ToString() == "Full Protection");
                    flash.OfType<Button>().Single(b => b.Text == "Set").PerformClick();

                    // Directives: a new directive's name and value, as the table takes them.
                    CyTableViewBase directives = ShowTab("Directives").OfType<CyTableViewBase>().Single();
                    Assert.True(m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Directive", "Add")));
                    directives.EndEdit();
                    directives.Rows[0].Cells[0].Value = "Timer_1";
                    directives.Rows[0].Cells[2].Value = "U_1";

                    // System: the heap size.
                    CyTableViewBase system = ShowTab("System").OfType<CyTableViewBase>().Single();
                    Row(system, "Heap Size (bytes)").Cells[1].Value = "0x0200";

                    // EEPROM: its image goes into the hex file.
                    ShowTab("EEPROM").OfType<CheckBox>().Single(c => c.Text.StartsWith("Include EEPROM")).Checked = true;
                });

                // Clocks: a design-wide clock of 12 MHz from the Add button's dialog.
                m_shell.Run(() => ShowTab("Clocks"));
                m_shell.WithDialog<DralaLixWideClockDialog>(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Clock", "Add")), dialog =>
                {
                    List<TextBox> boxes = ShellFixture.Descendants(dialog).OfType<TextBox>().ToList();
                    boxes[0].Text = "MyClock";
                    boxes[1].Text = "12";
                    dialog.AcceptButton.PerformClick();
                });

                m_shell.Run(() => Assert.True(m_shell.Framework.RaiseCommand(CyCommandIDs.FileSaveAll)));
                DevicesProject.Reopen(m_shell);

                m_shell.Run(() =>
                {
                    CyTableViewBase clocks = ShowTab("Clocks").OfType<CyTableViewBase>().Single();
                    CyTableViewRow clock = Row(clocks, "Design Wide");
                    Assert.Equal("MyClock", clock.Cells[1].Value.ToString());
                    Assert.Equal("12 MHz", clock.Cells[2].Value.ToString());

                    CyTableViewBase rows = ShowTab("Flash Security").OfType<CyTableViewBase>().Single();
                    Assert.Equal("Full Protection", rows.Rows[0].Cells[15].Value.ToString());
                    Assert.Equal("Unprotected", rows.Rows[1].Cells[0].Value.ToString());

                    CyTableViewBase directives = ShowTab("Directives").OfType<CyTableViewBase>().Single();
                    Assert.Equal(new[] { "Timer_1", "U_1" }, new[] { directives.Rows[0].Cells[0].Value.ToString(), directives.Rows[0].Cells[2].Value.ToString() });

                    CyTableViewBase system = ShowTab("System").OfType<CyTableViewBase>().Single();
                    Assert.Equal("0x0200", Row(system, "Heap Size (bytes)").Cells[1].Value.ToString());

                    Assert.True(ShowTab("EEPROM").OfType<CheckBox>().Single(c => c.Text.StartsWith("Include EEPROM")).Checked);
                });
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }
    }
}
