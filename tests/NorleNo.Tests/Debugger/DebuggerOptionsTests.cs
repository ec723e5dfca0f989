/*
 * Three tests drive the shell's dialogs through their controls and then check what was persisted:
 * a debugger setting, the Bridge page's clock in its settings file, and the saved-device list.
 * Each test records the state it will change and restores it in a finally block, because every
 * test in the "Shell" collection shares one ShellFixture and its application settings. Values read
 * inside a WithDialog callback go into locals declared outside it, and are asserted only after the
 * dialog has closed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.PPDeviceIO;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Debugger
{
    // Tools > Options holds the debugger's pages (General, Font) and the port configuration
    // page (with the probe's I2C bridge) under one node; OK on the General page stores a changed debugger setting,
    // and OK on the Bridge page writes the chosen I2C clock to ppdeviceio.xml, which the next start reads.
    // The saved devices page keeps an edit out of the settings until OK.
    [Collection("Shell")]
    public class DebuggerOptionsTests
    {
        /// <summary>
        /// xunit supplies the collection's shared ShellFixture through this constructor.
        /// </summary>
        private readonly ShellFixture m_shell;
        public DebuggerOptionsTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void DebuggerPagesAreShownAndOkStoresTheGeneralPage()
        {
            GarneZaSettings settings = CyApp.AquireSettings<GarneZaSettings>();
            // The finally block writes this value back.
            bool before = settings.AutoResetAfterProgram;
            // Both arrays are filled inside the dialog callback and compared after WithDialog
            // returns.
            string[] pages = null, ports = null;
            try
            {
                m_shell.WithDialog<CyOptionsDialog>(() => m_shell.Framework.RaiseCommand(CyCommandIDs.ToolsOptions), dialog =>
                {
                    TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                    TreeNode debugger = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Debugger");
                    pages = debugger.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                    // The probe's I2C bridge has its page under Port Configuration.
                    ports = debugger.Nodes[pages.Length - 1].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                    // Port Configuration is selected before General, so OK runs after both pages
                    // have been shown.
                    tree.SelectedNode = debugger.Nodes[pages.Length - 1];
                    tree.SelectedNode = debugger.Nodes[0];
                    // Single throws unless exactly one checkbox with this name exists anywhere in
                    // the dialog.
                    CheckBox reset = ShellFixture.Descendants(dialog).OfType<CheckBox>().Single(c => c.Name == "m_chkReset");
                    // Flipping the box works from either starting value, and the check below
                    // expects the inverse of before.
                    reset.Checked = !reset.Checked;
                    ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                });
                // The lookups using pages.Length - 1 above depend on Port Configuration being the
                // last of these nodes.
                Assert.Equal(new[] { "General", "Font", "Port Configuration" }, pages);
                Assert.Equal(new[] { "Bridge" }, ports);
                Assert.Equal(!before, settings.AutoResetAfterProgram);
            }
            finally
            {
                settings.AutoResetAfterProgram = before;
                // Save stores the restored value as well as setting it.
                settings.Save();
            }
        }

        [Fact]
        public void OkOnTheBridgePageWritesTheChosenClock()
        {
            string file = CyPortSettingsControl.SettingsFilePath, chosen = null;
            // Removing the file first means the File.Exists check can only pass if OK wrote it.
            File.Delete(file);
            try
            {
                m_shell.WithDialog<CyOptionsDialog>(() => m_shell.Framework.RaiseCommand(CyCommandIDs.ToolsOptions), dialog =>
                {
                    TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                    TreeNode debugger = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Debugger");
                    // This is the first child of Debugger's last node, which is the Bridge page.
                    tree.SelectedNode = debugger.Nodes[debugger.Nodes.Count - 1].Nodes[0];
                    ComboBox clock = ShellFixture.Descendants(dialog).OfType<ComboBox>().Single(c => c.Items.Contains("400 kHz"));
                    // The modulo wraps the index, so with three items an index of 2 becomes 0, and
                    // an index of -1 becomes 0; any list of two or more items gives a different
                    // choice.
                    clock.SelectedIndex = (clock.SelectedIndex + 1) % clock.Items.Count;
                    chosen = (string)clock.SelectedItem;
                    ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                });
                Assert.True(File.Exists(file));
                // The chosen item's text must appear as the i2cClock attribute of the file's root
                // element.
                Assert.Equal(chosen, (string)XElement.Load(file).Attribute("i2cClock"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CancelOnTheDeviceDialogKeepsTheSavedDevice()
        {
            CySavedDevicesSettings settings = CyApp.AquireSettings<CySavedDevicesSettings>();
            // The original list is kept so it can be put back.
            List<CySavedDevice> before = settings.SavedDevices;
            // A single known device lets the test select Items[0] and check its name afterwards.
            settings.SavedDevices = new List<CySavedDevice> { new CySavedDevice("Old", 0x1e, new CySavedDevice.CyJtagOptions(4)) };
            try
            {
                // The dialog is shown modally inside the open action, and using disposes it once
                // it closes.
                m_shell.WithDialog<CyConfigureDeviceDialog>(() => { using (var d = new CyConfigureDeviceDialog(null)) d.ShowDialog(); }, dialog =>
                {
                    ShellFixture.Descendants(dialog).OfType<ListView>().Single().Items[0].Selected = true;
                    ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Name == "m_btnEdit").PerformClick();
                    ShellFixture.Descendants(dialog).OfType<TextBox>().Single(t => t.Name == "m_txtName").Text = "New";
                    ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Name == "m_btnSave").PerformClick();
                    // Cancel after Save inside the dialog must discard the edit, so the name stays
                    // Old.
                    dialog.CancelButton.PerformClick();
                });
                Assert.Equal("Old", settings.SavedDevices.Single().Name);
            }
            finally
            {
                settings.SavedDevices = before;
            }
        }
    }
}
