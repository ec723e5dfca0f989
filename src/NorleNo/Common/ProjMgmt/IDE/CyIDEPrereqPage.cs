/*
 * Runs the wizard page that checks whether the uVision MiniProg driver is registered for the
 * selected processor type and lets the user launch its installer. OnPageEnter reads the processor
 * type from the project's selected device and then calls UpdateStatusMessage, which sets the
 * message text and icon. The button click shows the waiting label, disables Next and launches the
 * installer with InstallerExited as its callback. InstallerExited moves itself onto the UI thread,
 * undoes that busy state and runs the status check again. m_processorType is only set by
 * OnPageEnter, so a click before the page is entered uses the field's default value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.IDE
{
    partial class CyIDEPrereqPage : ActiproSoftware.Wizard.WizardPage, ICyIDEWizardPage
    {
        /// <summary>
        /// Used both to look up the uVision install path and to check registration.
        /// </summary>
        private NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessorType m_processorType;


        public CyIDEPrereqPage()
        {
            InitializeComponent();

            m_regButton.Text = string.Format(CyPrjMgmtResource.RegisterMiniProgButtonTextFmtString, CyIDEExportManager.uVisionIDEName);

            PageCaption = string.Format(CyPrjMgmtResource.UVisionPrereqPageTitleFmtString, CyIDEExportManager.uVisionIDEName);
            PageDescription = string.Format(CyPrjMgmtResource.UVisionPrereqPageDescFmtString, CyIDEExportManager.uVisionIDEName);

            m_registeringLabel.Visible = false;

            // PerformDispose removes this handler again, and Dispose calls it when disposing.
            m_regButton.Click += new EventHandler(m_regButton_Click);
        }

        private void PerformDispose()
        {
            m_regButton.Click -= new EventHandler(m_regButton_Click);
        }


        private void m_regButton_Click(object sender, EventArgs e)
        {
            m_registeringLabel.Visible = true;
            // Next stays disabled until InstallerExited sets it back to Default.
            this.NextButtonEnabled = ActiproSoftware.Wizard.WizardButtonEnabledDefault.False;

            string installPath = CyIDEExportManager.GetUVisionInstallPath(m_processorType);

            // InstallerExited is passed as the exit callback; it may be called off the UI thread,
            // and InstallerExited handles that case itself.
            CyErr err = CyIDEExportManager.LaunchUVisionMiniProgInstaller(installPath, InstallerExited);

            if (err.IsNotOk)
            {
                prj.FailedToLaunchMiniProgDriverInstall(CyApp.CurrentMsgMgr, CyIDEExportManager.uVisionIDEName, err.Message);
                // Calling the exit handler directly hides the waiting label, re-enables Next and
                // refreshes the status, so a failed launch does not leave the page blocked.
                InstallerExited();
            }
        }

        private void InstallerExited()
        {
            CyApp app = CyApp.GetCurrentApp();

            // When called from another thread, the method queues itself on the app's UI thread
            // with BeginInvoke and returns, so the control updates below run only on the UI
            // thread.
            if (app.InvokeRequired)
            {
                app.BeginInvoke(new MethodInvoker(InstallerExited));
                return;
            }

            m_registeringLabel.Visible = false;
            this.NextButtonEnabled = ActiproSoftware.Wizard.WizardButtonEnabledDefault.Default;

            UpdateStatusMessage();
        }


        #region ICyIDEWizardPage Members

        void ICyIDEWizardPage.OnPageEntering()
        {
            //nop
        }

        void ICyIDEWizardPage.OnPageEnter(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            m_processorType = proj.SelectedDevice.HardwareArchitecture.ProcessorType;
            UpdateStatusMessage();
        }

        private void UpdateStatusMessage()
        {
            string installPath;
            bool regInstalled = CyIDEExportManager.MiniProgHasBeenRegistered(m_processorType, out installPath);

            // This is tested before regInstalled, so an empty install path reports that uVision
            // was not found, whatever the registration result.
            if(String.IsNullOrEmpty(installPath))
            {
                m_msgLabel.Text = string.Format(CyPrjMgmtResource.DriverCheck_UVisionNotFoundFmtString, CyIDEExportManager.uVisionIDEName);
                m_pictureBox.Image = CyPrjMgmtResource.WarningImage;
            }
            else if (regInstalled)
            {
                m_msgLabel.Text = string.Format(CyPrjMgmtResource.DriverCheck_InstalledFmtString, CyIDEExportManager.uVisionIDEName);
                m_pictureBox.Image = CyPrjMgmtResource.CheckMarkImage;

                //This is needed because if install is run and aborted, the focus is lost
                //There's no better way that I know of to restore the focus
                //"Jump the gun" so keyboard-only user won't be hurt by this
                //fix for bug 1644
                Wizard.NextButton.Focus();
            }
            else
            {
                m_msgLabel.Text = string.Format(CyPrjMgmtResource.DriverCheck_MiniProgNotInstalledFmtString, CyIDEExportManager.uVisionIDEName);
                m_pictureBox.Image = CyPrjMgmtResource.WarningImage;
            }
        }

        NorleNo.Common.Base.CyErr ICyIDEWizardPage.OnNext(CyIDEData data)
        {
            // Leaving the page has no condition here; Next is blocked only while the installer
            // runs.
            return CyErr.Ok;
        }

        void ICyIDEWizardPage.OnBack(CyIDEData data)
        {
            //nop
        }

        void ICyIDEWizardPage.OnFinish(CyIDEData data)
        {
            //nop
        }

        #endregion
    }
}
