/*
 * A wizard page that checks whether the MiniProg driver is registered with uVision for the
 * selected device's processor, shows the result as a message and icon, and offers a button that
 * launches the driver installer. Entering the page for a uVision IDE sets the captions, stores the
 * processor type and runs the status check. The button launches the installer with InstallerExited
 * as its exit callback, and that callback re-runs the check. The processor type and a
 * launch-failure flag are shared between these steps, and OnNext picks the following page from the
 * export data.
 */
using System;
using System.Linq;

using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.GUI;

using NorleNo.Common.Db.DeviceDb.Catalog;

using NorleNo.Common.ProjMgmt.IDE;
using System.IO;

namespace NorleNo.Common.ProjMgmt.IDE {
    internal class CyIDEKeilPrereqPage : ActiproSoftware.Wizard.WizardPage, ICyIDEWizardPage {
        #region Data Members
        /// <summary>
        /// Set in CheckuVisionPreReqs and read by both the install-path lookup and the registration
        /// check, so the button only works correctly after the page has been entered for a uVision
        /// IDE.
        /// </summary>
        private CyDcProcessorType m_processorType;
        /// <summary>
        /// Set only when the installer fails to launch; it chooses the "not registered" message
        /// over the "not installed" one in UpdateStatusMessage.
        /// </summary>
        private bool m_driverInstallFailed = false;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label m_msgLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private NorleNo.Common.Base.Controls.CyButton m_regButton;
        private System.Windows.Forms.Label m_registeringLabel;
        private System.Windows.Forms.PictureBox m_pictureBox;
        #endregion

        #region Construction/destruction
        public CyIDEKeilPrereqPage()
            : base() {
            InitializeComponent();

            this.m_registeringLabel.Visible = false;

            // Detached again in PerformDispose, which Dispose calls.
            this.m_regButton.Click += new EventHandler(m_regButton_Click);
        }

        private void PerformDispose() {
            this.m_regButton.Click -= new EventHandler(m_regButton_Click);
        }
        #endregion

        #region Event Handlers
        private void m_regButton_Click(object sender, EventArgs e) {
            this.m_registeringLabel.Visible = true;
            // Next is enabled while the installer runs and returned to its default state on exit, so
            // the user is not held on this page while the installer is open.
            this.NextButtonEnabled = ActiproSoftware.Wizard.WizardButtonEnabledDefault.True;

            // When no install path is found, null is passed on to the launcher.
            CyUVisionPathInfo pathInfo = CyUVisionInfo.GetUVisionInstallPath(this.m_processorType);
            // InstallerExited runs when the installer exits, possibly on another thread.
            CyErr err = CyIDEExportManager.LaunchUVisionMiniProgInstaller(pathInfo == null ? null : pathInfo.Path, InstallerExited);
            if (err.IsNotOk) {
                prj.FailedToLaunchMiniProgDriverInstall(CyApp.CurrentMsgMgr, CyIDEExportManager.UVisionProductName, err.Message);
                this.m_driverInstallFailed = true;
                // Calling the exit handler directly hides the hint, restores Next and refreshes
                // the status, just as after a real installer run.
                InstallerExited();
            }
        }

        private void InstallerExited() {
            CyApp app = CyApp.GetCurrentApp();
            // Work is re-queued on the UI thread and this call returns, so control updates only
            // happen on the thread that owns them.
            if (app.InvokeRequired) {
                app.BeginInvoke(new MethodInvoker(InstallerExited), new object[0]);
                return;
            }

            this.m_registeringLabel.Visible = false;
            this.NextButtonEnabled = ActiproSoftware.Wizard.WizardButtonEnabledDefault.Default;

            UpdateStatusMessage();
        }
        #endregion

        #region ICyIDEWizardPage methods
        void ICyIDEWizardPage.OnPageEntering(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data) {
        }

        /// <summary>
        /// Only the two uVision IDE values set up the page; any other IDE leaves captions and
        /// status untouched.
        /// </summary>
        void ICyIDEWizardPage.OnPageEnter(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data) {
            switch (data.IDE) {
                case CyIDE.uVision:
                case CyIDE.uVisionSoftwarePack:
                    CheckuVisionPreReqs(proj);
                    break;
            }
        }

        private void CheckuVisionPreReqs(CyPrjMgmtProjectPrivoNoExe proj) {
            this.m_regButton.Text = string.Format(CyPrjMgmtResource.RegisterMiniProgButtonTextFmtString, CyIDEExportManager.UVisionProductName);
            this.PageCaption = string.Format(CyPrjMgmtResource.UVisionPrereqPageTitleFmtString, CyIDEExportManager.UVisionProductName);
            this.PageDescription = string.Format(CyPrjMgmtResource.UVisionPrereqPageDescFmtString, CyIDEExportManager.UVisionProductName);

            // Uses the first usable processor; an empty list would throw here.
            this.m_processorType = proj.SelectedDevice.UsableProcessors[0].Type;
            UpdateStatusMessage();
        }

        /// <summary>
        /// The checks run in order: an empty driver path means uVision was not found, even if
        /// registration reports true. Registered shows a check mark and focuses Next. Otherwise a
        /// failed launch shows the not-registered warning, and the remaining case shows
        /// not-installed.
        /// </summary>
        private void UpdateStatusMessage() {
            string driverInstallPath;
            bool miniProgRegistered = CyUVisionInfo.MiniProgHasBeenRegistered(this.m_processorType, out driverInstallPath);
            if (String.IsNullOrEmpty(driverInstallPath)) {
                this.m_msgLabel.Text = string.Format(CyPrjMgmtResource.DriverCheck_UVisionNotFoundFmtString, CyIDEExportManager.UVisionProductName);
                this.m_pictureBox.Image = CyPrjMgmtResource.WarningImage;
            } else if (miniProgRegistered) {
                this.m_msgLabel.Text = string.Format(CyPrjMgmtResource.DriverCheck_InstalledFmtString, CyIDEExportManager.UVisionProductName);
                this.m_pictureBox.Image = CyPrjMgmtResource.CheckMarkImage;

                this.Wizard.NextButton.Focus();
            } else if (this.m_driverInstallFailed) {
                this.m_msgLabel.Text = string.Format(CyPrjMgmtResource.DriverCheck_MiniProgNotRegisteredFmtString, CyIDEExportManager.UVisionProductName, this.m_processorType);
                this.m_pictureBox.Image = CyPrjMgmtResource.WarningImage;
            } else {
                this.m_msgLabel.Text = string.Format(CyPrjMgmtResource.DriverCheck_MiniProgNotInstalledFmtString, CyIDEExportManager.UVisionProductName);
                this.m_pictureBox.Image = CyPrjMgmtResource.WarningImage;
            }
        }

        /// <summary>
        /// Legacy export is tested first, so a legacy export with uVisionSoftwarePack still goes to
        /// the legacy new-vs-existing page. Every path returns Ok.
        /// </summary>
        CyErr ICyIDEWizardPage.OnNext(CyIDEData data, ActiproSoftware.Wizard.WizardPageCancelEventArgs e) {
            CyIDEWizard wizard = this.ParentForm as CyIDEWizard;
            if (data.IsLegacyExport)
                wizard.SelectPage(wizard.m_legacyKeilNewVsExistingPage, e);
            else if (data.IDE == CyIDE.uVisionSoftwarePack)
                wizard.SelectPage(wizard.m_packNamePage, e);
            else
                wizard.SelectPage(wizard.m_apiFilesPage, e);

            return CyErr.Ok;
        }

        void ICyIDEWizardPage.OnBack(CyIDEData data) {

        }

        void ICyIDEWizardPage.OnFinish(CyIDEData data) {

        }
        #endregion

        #region IDispose overrides
        protected override void Dispose(bool disposing) {
            // Unhooks the button handler before the designer components and the base page are
            // disposed.
            if (disposing) {
                this.PerformDispose();
            }

            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent() {
            this.m_msgLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.m_regButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_registeringLabel = new System.Windows.Forms.Label();
            this.m_pictureBox = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_msgLabel
            // 
            this.m_msgLabel.AutoSize = true;
            this.m_msgLabel.Location = new System.Drawing.Point(19, 0);
            this.m_msgLabel.Name = "m_msgLabel";
            this.m_msgLabel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.m_msgLabel.Size = new System.Drawing.Size(108, 27);
            this.m_msgLabel.TabIndex = 0;
            this.m_msgLabel.Text = "[Message Here]";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.m_msgLabel, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_regButton, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.m_registeringLabel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.m_pictureBox, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(377, 231);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // m_regButton
            // 
            this.m_regButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_regButton.AutoSize = true;
            this.m_regButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_regButton.Location = new System.Drawing.Point(154, 30);
            this.m_regButton.Name = "m_regButton";
            this.m_regButton.Size = new System.Drawing.Size(220, 26);
            this.m_regButton.TabIndex = 1;
            this.m_regButton.Text = "Install Drivers for uVision";
            this.m_regButton.UseVisualStyleBackColor = true;
            // 
            // m_registeringLabel
            // 
            this.m_registeringLabel.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.m_registeringLabel, 2);
            this.m_registeringLabel.Location = new System.Drawing.Point(3, 197);
            this.m_registeringLabel.Name = "m_registeringLabel";
            this.m_registeringLabel.Size = new System.Drawing.Size(361, 34);
            this.m_registeringLabel.TabIndex = 2;
            this.m_registeringLabel.Text = "To continue, complete the registration process from the launched dialog.";
            this.m_registeringLabel.Visible = false;
            // 
            // m_pictureBox
            // 
            this.m_pictureBox.Location = new System.Drawing.Point(0, 1);
            this.m_pictureBox.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.m_pictureBox.Name = "m_pictureBox";
            this.m_pictureBox.Size = new System.Drawing.Size(16, 16);
            this.m_pictureBox.TabIndex = 3;
            this.m_pictureBox.TabStop = false;
            // 
            // CyIDEKeilPrereqPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CyIDEPrereqPage";
            this.Size = new System.Drawing.Size(377, 231);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
