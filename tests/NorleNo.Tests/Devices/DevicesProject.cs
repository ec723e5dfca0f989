using System;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Gde.Schematic;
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

        /// <summary>
        /// Drops the components from the Component Catalog onto the top schematic, saves, and lets
        /// the background elaborator (which under a test runner does not follow the workspace) do
        /// its pass over the project.
        /// </summary>
        public static void Place(ShellFixture shell, CyPrjMgmtProjectPrivoNoExe project, int at, params string[] names)
        {
            string top = Directory.GetFiles(project.VirtualDirectoryName, "TopDesign.cysch", SearchOption.AllDirectories).Single();
            var doc = shell.Run(() =>
            {
                CyErr err;
                if (!shell.Framework.DocumentManager.IsOpen(top)) Assert.True(shell.Framework.DocumentManager.OpenFile(top, out err), err.Message);
                return (CySchematicDocument)shell.Framework.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == top);
            });
            var ui = new Design.DesignUi(shell);
            for (int i = 0; i < names.Length; i++)
                ui.DropFromCatalog(names[i], ui.ScreenOfClient(ui.CanvasOf(doc), new Point(200 + 150 * (at + i), 200)));
            Design.DesignUi.Park();
            shell.Run(() =>
            {
                Assert.Equal(at + names.Length, doc.Model.Insts.Count());
                shell.Framework.DocumentManager.SaveAll();
                CyErr err;
                Assert.NotNull(CyBGElaborator.GetAppPlugin().DoFullElaborationAndNotifyClients(project, top, out err));
            });
            // The clients are told by a ModelRefreshed ticket, held back while a pass of the
            // background elaborator (which the save starts) holds the tickets. That pass posts the
            // held tickets to the UI thread as it ends, before it goes quiet: the steps posted
            // after that run after the clients were told.
            for (int i = 0; shell.App.RfrMgr.HandShake.ServerState != CyRfrMgr.CyServerState.QUIET; i++, Thread.Sleep(50))
                Assert.True(i < 600, "The background elaborator's pass does not end.");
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
