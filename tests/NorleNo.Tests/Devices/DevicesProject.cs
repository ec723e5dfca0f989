using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Devices
{
    /// <summary>
    /// A design project as the user makes it (File > New > Project with a device), and the
    /// workspace closed (Project > Close Workspace) and opened again.
    /// </summary>
    internal static class DevicesProject
    {
        public static CyPrjMgmtProjectPrivoNoExe New(ShellFixture shell, string partNumber, string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-devices-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            WellaTo fwk = shell.Framework;
            ICyDcDevice device = shell.Run(() => CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(partNumber));
            shell.WithDialog<CyWizard<CyNewPrjWizardData>>(() => fwk.RaiseCommand(CyPrjMgr.NewProjectId), wizard =>
            {
                CyNewPrjWizardOutputData output = wizard.Data.OutputData;
                output.TargetTypeChosen = CyNewPrjWizardOutputData.TargetType.TARGET_DEVICE;
                output.TargetDevice = device;
                output.ProjectContentChosen = CyNewPrjWizardOutputData.ProjectContent.DEFAULT_SCHEMATIC;
                output.WkspAction = CyWkspAction.AddToNewWksp;
                output.Location = dir;
                output.WorkspaceFileName = name;
                output.ProjectFileName = name;
                wizard.DialogResult = DialogResult.OK;
            });
            return shell.Run(() => Assert.IsType<CyPrjMgmtProjectPrivoNoExe>(CyPrjMgr.GetAppPlugin().CurrentWrkspc.CurrentProject));
        }

        public static void Close(ShellFixture shell)
        {
            // Saving the modified files is the default answer.
            shell.RunAcceptingQuestions(() =>
            {
                if (CyPrjMgr.GetAppPlugin().CurrentWrkspc != null)
                    shell.Framework.RaiseCommand(CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameCloseWksp));
            });
        }

        public static CyPrjMgmtProjectPrivoNoExe Reopen(ShellFixture shell)
        {
            string wrkspc = shell.Run(() => CyPrjMgr.GetAppPlugin().CurrentWrkspc.CanonicalName);
            Close(shell);
            return shell.Run(() =>
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                Assert.Null(prjMgr.CurrentWrkspc);
                Assert.True(prjMgr.OpenItem(wrkspc));
                return Assert.IsType<CyPrjMgmtProjectPrivoNoExe>(prjMgr.CurrentWrkspc.CurrentProject);
            });
        }
    }
}
