using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.DeviceSelector;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Devices
{
    // J40: the device catalog is read from the install's dev/ folder once the plugins are loaded;
    // Project > Device Selector lists its devices, and the one chosen becomes the project's.
    [Collection("Shell")]
    public class DeviceCatalogTests
    {
        private readonly ShellFixture m_shell;
        public DeviceCatalogTests(ShellFixture shell) { m_shell = shell; }

        private static System.Windows.Forms.Button Ok(System.Windows.Forms.Control parent)
        {
            foreach (System.Windows.Forms.Control c in parent.Controls)
            {
                var button = c as System.Windows.Forms.Button ?? Ok(c);
                if (button != null && button.Text == "OK")
                    return button;
            }
            return null;
        }

        [Fact]
        public void DeviceSelectorListsTheCatalogAndTheChosenDeviceBecomesTheProjects()
        {
            ICyDcCatalog catalog = m_shell.Run(() => CyDcPlugin.GetAppPlugin().DeviceCatalog);
            ICyDcDevice device = catalog.GetDevice("NRL4025SXI-28");
            Assert.Equal("PrivoNo4A", device.HardwareDie.Name);
            Assert.Equal("PrivoNo 4000", device.MarketingSeries.Name);
            Assert.Equal(0.5, device.GetResource(CyDevCatRsc.EEPROM_KB).DoubleValue);

            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4014SXI-28", "Catalog");
            try
            {
                List<string> listed = null;
                m_shell.WithDialog<CyDeviceSelector>(() => m_shell.Framework.RaiseCommand(CyPrjMgr.DeviceSelectorPrjMenuCommandId), selector =>
                {
                    listed = ((ICyAutoDevSelClient)selector).CandidateDevices.Values.SelectMany(l => l).Select(d => d.PartNumber).ToList();
                    // Every row (the alternating ones too) is drawn in the grid's font.
                    CyDevSelTV grid = ShellFixture.Descendants(selector).OfType<CyDevSelTV>().Single();
                    Assert.All(grid.Rows, r => Assert.Same(grid.Font, r.InheritedStyle.Font));
                    selector.SelectedDevice = device;
                    Ok(selector).PerformClick();
                });
                Assert.Equal(catalog.GetDevices().Select(d => d.PartNumber).OrderBy(p => p), listed.OrderBy(p => p));
                m_shell.Run(() => Assert.Equal("NRL4025SXI-28", project.SelectedDevice.PartNumber));
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }
    }
}
