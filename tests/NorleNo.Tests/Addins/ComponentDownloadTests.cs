using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Addins
{
    // J45: Tools > Find new components offers the component the download service serves, downloads
    // its parcel and installs the component into the library of downloaded components; asked again,
    // it has nothing new to offer.
    [Collection("Shell")]
    public class ComponentDownloadTests
    {
        private readonly ShellFixture m_shell;
        public ComponentDownloadTests(ShellFixture shell) { m_shell = shell; }

        private void FindNewComponents(string answer)
        {
            DeviceSupportService.RunCommandWithDialog<Form>(m_shell, CyWcdSettings.FindNewComponentCmdId, f => f.Text == CyWcdSettings.FIND_NEW_COMPONENTS,
                box => ShellFixture.Descendants(box).OfType<Button>().Single(b => b.Text.Replace("&", "") == answer).PerformClick());
        }

        [Fact]
        public void FindNewComponentsInstallsTheServedComponent()
        {
            string library = Path.GetDirectoryName(CyPrjMgr.GetCurrentInstalledComponentsPath().Value.ToString());
            string project = Path.Combine(library, Path.GetFileName(library).Replace(".cylib", ".cyprj"));
            byte[] empty = File.ReadAllBytes(project);
            try
            {
                using (new DeviceSupportService(m_shell))
                {
                    CyWcdComponent counter = CyWcdMgr.GetAppPlugin().ParcelCollection.GetComponentByName("NrlCounter_v1_0");
                    Assert.NotNull(counter);
                    Assert.False(m_shell.Run(() => CyWcdMgr.GetAppPlugin().IsComponentInstalled(counter, null)));
                    FindNewComponents("Yes");
                    Assert.True(File.Exists(Path.Combine(library, "NrlCounter_v1_0", "NrlCounter_v1_0.cysym")));
                    Assert.True(m_shell.Run(() => CyWcdMgr.GetAppPlugin().IsComponentInstalled(counter, null)));
                    FindNewComponents("OK");
                }
            }
            finally
            {
                if (Directory.Exists(Path.Combine(library, "NrlCounter_v1_0")))
                    Directory.Delete(Path.Combine(library, "NrlCounter_v1_0"), true);
                File.WriteAllBytes(project, empty);
            }
        }
    }
}
