using System.Linq;
using System.Windows.Forms;
using NorleNo.Device.FitLib.DesignWideResources.Resources;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Devices
{
    // J42: View > Resource Meter and View > Memory Usage show their tool windows.
    [Collection("Shell")]
    public class ResourceWindowTests
    {
        private readonly ShellFixture m_shell;
        public ResourceWindowTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void ViewMenuShowsTheResourceMeterAndMemoryUsage()
        {
            m_shell.Run(() =>
            {
                WellaTo fwk = m_shell.Framework;
                ToolStripMenuItem view = fwk.Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text.Replace("&", "") == "View");
                view.ShowDropDown();
                foreach (CyCommandID id in new[] { CyResourceWindowHardware.ResourceMeterId, CyResourceWindowMemory.MemoryUsageId })
                {
                    Assert.Contains(view.DropDownItems.OfType<ToolStripItem>(), i => i.Text == fwk.GetCommand(id).Text);
                    Assert.True(fwk.RaiseCommand(id));
                }
                view.HideDropDown();
                CyResourceWindow meter = fwk.ToolWindows.OfType<CyResourceWindowHardware>().Single();
                CyResourceWindow memory = fwk.ToolWindows.OfType<CyResourceWindowMemory>().Single();
                Assert.True(meter.Active);
                Assert.True(memory.Active);
                meter.Close();
                memory.Close();
            });
        }
    }
}
