using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.DeviceSelector;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Devices
{
    // J40: the device catalog is read from the install's dev/ folder once the plugins are loaded,
    // and the device selector lists its devices.
    [Collection("Shell")]
    public class DeviceCatalogTests
    {
        private readonly ShellFixture m_shell;
        public DeviceCatalogTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void CatalogFromDevFolderIsListedByTheDeviceSelector()
        {
            ICyDcCatalog catalog = m_shell.Run(() => CyDcPlugin.GetAppPlugin().DeviceCatalog);
            ICyDcDevice device = catalog.GetDevice("NRL4014SXI-28");
            Assert.Equal("PrivoNo4A", device.HardwareDie.Name);
            Assert.Equal("PrivoNo 4000", device.MarketingSeries.Name);

            // The device list of the selector dialog, filled as the dialog's LoadCatalog fills it.
            List<string> listed = m_shell.Run(() =>
            {
                using (var control = new CyDevSelControl())
                {
                    control.LoadDevices(catalog.GetDevices());
                    return control.GetVisibleDevicesByMarketingCategory().Values.SelectMany(l => l).Select(d => d.PartNumber).ToList();
                }
            });
            Assert.Equal(catalog.GetDevices().Select(d => d.PartNumber).OrderBy(p => p), listed.OrderBy(p => p));
        }
    }
}
