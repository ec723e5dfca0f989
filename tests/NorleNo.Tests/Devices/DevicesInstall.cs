using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Device.FitLib.DesignWideResources;
using NorleNo.Device.FitLib.Tools;
using NorleNo.Tests.Shell;

namespace NorleNo.Tests.Devices
{
    /// <summary>
    /// The device data beside the fixture's program and the fitter that
    /// CyFitterPlugin registers at start when the catalog is there already.
    /// </summary>
    internal static class DevicesInstall
    {
        public static ICyDcDevice Ensure(ShellFixture shell)
        {
            return shell.Run(() =>
            {
                ICyDcCatalog catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
                ICyDcDevice device = catalog.GetDevice("NRL4014SXI-28");
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                if (prjMgr.GetFitter(device) == null)
                    prjMgr.RegisterFitter(catalog.GetHardwareArchitecture("M0S8"), new CyM0S8Fitter(new CyM0S8ResourceFactory(shell.Framework)));
                return device;
            });
        }
    }
}
