using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Devices
{
    // J45: the addin manager has looked for kits and addins at start, and puts Find new components
    // and Find new devices on the Tools menu, before Options.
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
                ToolStripMenuItem tools = fwk.Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text.Replace("&", "") == "Tools");
                tools.ShowDropDown();
                string[] texts = tools.DropDownItems.OfType<ToolStripMenuItem>().Select(i => i.Text.Replace("&", "")).ToArray();
                tools.HideDropDown();
                int components = System.Array.IndexOf(texts, CyWcdSettings.FIND_NEW_COMPONENTS);
                int devices = System.Array.IndexOf(texts, CyWcdSettings.FIND_NEW_DEVICES);
                Assert.True(components >= 0 && devices == components + 1, string.Join(", ", texts));
                Assert.True(devices < System.Array.FindIndex(texts, t => t.StartsWith("Options")));
                fwk.UpdateCommandValidity();
                Assert.True(fwk.GetCommand(CyWcdSettings.UpdateDeviceSupportCmdId).Enabled);
            });
        }
    }
}
