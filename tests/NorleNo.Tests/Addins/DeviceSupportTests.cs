using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.JalneMex;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Addins
{
    /// <summary>An automation client that writes the part numbers of the program's device catalog.</summary>
    public class DeviceCatalogClient : MarshalByRefObject, ICyAutoPlugin
    {
        public void Initialize(ICyAutoAppInit init) { }

        public void Execute(ICyAutoApp app)
        {
            try
            {
                File.WriteAllText(Environment.GetEnvironmentVariable(DeviceSupportService.OutputSetting), string.Join("\n", app.ProjectManager.DeviceCatalog.PartNumbers));
            }
            finally
            {
                app.Exit();
            }
        }

        public void Cleanup() { }
    }

    // Tools > Find new devices finds the device parcel the download service offers, downloads
    // it, the parcel tool installs it, and the device catalog of the next start lists the new part.
    [Collection("Shell")]
    public class DeviceSupportTests
    {
        private readonly ShellFixture m_shell;
        public DeviceSupportTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void FindNewDevicesInstallsTheServedPartForTheNextStart()
        {
            string pending = Path.Combine(DeviceSupportService.InstallBase, "pendingDevices");
            string served = Path.Combine(DeviceSupportService.Bin, "wcd", "PrivoNo4Devices", "dev");
            try
            {
                using (new DeviceSupportService(m_shell))
                {
                    DeviceSupportService.RunCommandWithDialog<CyDeviceInstallerDialog>(m_shell, CyWcdSettings.UpdateDeviceSupportCmdId, f => f is CyDeviceInstallerDialog, dialog =>
                    {
                        Assert.Contains("NRL4045SXI-28", ShellFixture.Descendants(dialog).OfType<TextBox>().Single().Text);
                        ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text == "Install").PerformClick();
                    });
                    // The parcel tool runs on its own: wait until it has unpacked all the device data.
                    int files = Directory.GetFiles(served, "*", SearchOption.AllDirectories).Length;
                    for (int i = 0; i < 300 && !(Directory.Exists(pending) && Directory.GetFiles(pending, "*", SearchOption.AllDirectories).Length == files); i++)
                        System.Threading.Thread.Sleep(100);
                    Assert.Equal(files, Directory.GetFiles(pending, "*", SearchOption.AllDirectories).Length);
                    m_shell.Run(() => m_shell.Framework.UpdateCommandValidity());
                    Assert.False(m_shell.Framework.GetCommand(CyWcdSettings.UpdateDeviceSupportCmdId).Enabled);
                }
                // The program's next start takes the device data in: its device catalog lists the new part.
                Assert.Contains("NRL4045SXI-28", DeviceSupportService.StartProgram<DeviceCatalogClient>(m_shell).Split('\n'));
            }
            finally
            {
                foreach (string dir in new[] { pending, Path.Combine(DeviceSupportService.InstallBase, "Devices") })
                    if (Directory.Exists(dir)) Directory.Delete(dir, true);
                CyWcdMgr.PendingDeviceInstallParcels.Clear();
            }
        }
    }
}
