/*
 * Tests that the addin manager offers its discovery commands in the running shell and that the
 * installed kit is found when the program starts. The menu test runs on the shell's thread and
 * reads the Tools menu and command states directly. The kit test starts the program with KitClient
 * as its automation client. KitClient writes one line per kit to the file named by the
 * DeviceSupportService.OutputSetting environment variable. The test then splits the string
 * StartProgram returns into lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Tests.Addins;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Devices
{
    /// <summary>An automation client that writes the kits the program found: name, valid, on the start page, documentation there.</summary>
    public class KitClient : MarshalByRefObject, ICyAutoPlugin
    {
        public void Initialize(ICyAutoAppInit init) { }

        public void Execute(ICyAutoApp app)
        {
            try
            {
                // Each line is Name|Valid|ShowOnStartPage|doc-file-exists, with the bools printed
                // as True or False, as in "…|True|True|True".
                File.WriteAllLines(Environment.GetEnvironmentVariable(DeviceSupportService.OutputSetting),
                    app.ProjectManager.KitBrowser.Kits.Select(k => string.Join("|", k.Name, k.Valid, k.ShowOnStartPage, File.Exists(k.DocFile))));
            }
            finally
            {
                // Exit sits in finally so the started program ends even when reading the kits
                // throws.
                app.Exit();
            }
        }

        public void Cleanup() { }
    }

    // The addin manager puts Find new components and Find new devices on the Tools menu,
    // before Options, both enabled, and finds the installed kit (from its registry entry and
    // description file) at the program's start.
    [Collection("Shell")]
    public class AddinDiscoveryTests
    {
        private readonly ShellFixture m_shell;
        public AddinDiscoveryTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void ToolsMenuOffersToFindNewComponentsAndDevices()
        {
            m_shell.Run(() =>
            {
                WellaTo fwk = m_shell.Framework;
                Assert.True(CyAddinManager.GetAppPlugin().AreAddinsLoaded);
                // Mnemonic ampersands are stripped before comparing, so "&Tools" matches. Single
                // throws unless exactly one Tools item exists.
                ToolStripMenuItem tools = fwk.Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text.Replace("&", "") == "Tools");
                tools.ShowDropDown();
                string[] texts = tools.DropDownItems.OfType<ToolStripMenuItem>().Select(i => i.Text.Replace("&", "")).ToArray();
                tools.HideDropDown();
                int components = System.Array.IndexOf(texts, CyWcdSettings.FIND_NEW_COMPONENTS);
                int devices = System.Array.IndexOf(texts, CyWcdSettings.FIND_NEW_DEVICES);
                // IndexOf gives -1 for a missing item. With components at 3, devices must be 4.
                // The message lists the menu texts.
                Assert.True(components >= 0 && devices == components + 1, string.Join(", ", texts));
                Assert.True(devices < System.Array.FindIndex(texts, t => t.StartsWith("Options")));
                // Command Enabled states are recomputed before they are read.
                fwk.UpdateCommandValidity();
                Assert.True(fwk.GetCommand(CyWcdSettings.FindNewComponentCmdId).Enabled);
                Assert.True(fwk.GetCommand(CyWcdSettings.UpdateDeviceSupportCmdId).Enabled);
            });
        }

        [Fact]
        public void TheInstalledKitIsFoundAtTheStart()
        {
            // Empty entries are dropped, so a trailing newline adds no blank kit.
            string[] kits = DeviceSupportService.StartProgram<KitClient>(m_shell).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Contains("NRL4024 Prototyping Kit|True|True|True", kits);
        }
    }
}
