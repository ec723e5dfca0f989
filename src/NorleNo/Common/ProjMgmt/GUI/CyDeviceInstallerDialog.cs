/*
 * Offers to download a device package that is newer than the installed one, then queues the
 * downloaded files as pending device installs. At construction it reads the parcel collection from
 * the web content manager and looks for the last valid device set in that collection whose
 * generation time is later than the date stored in version.txt. If one is found, its description
 * is shown; otherwise the dialog switches to a "no devices" layout. The Install button closes the
 * dialog with DialogResult.Yes, and the FormClosing handler then runs the download. Both event
 * subscriptions made in the constructor are removed again in Dispose.
 */
namespace NorleNo.Common.ProjMgmt.GUI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using NorleNo.Common.Base;
    using NorleNo.Common.Base.Controls;
    using NorleNo.Common.Db.DeviceDb.Catalog;

    public class CyDeviceInstallerDialog : CyDialog
    {
        private const string NO_DEVICE_AVAILABLE = "No new devices are available.";
        private CyWcdParcelCollection m_parcels;
        private IContainer components;
        private CyButton m_cyInstallBtn;
        private CyCancelButton m_cyCancelBtn;
        private Label m_descLabel;
        private TextBox m_descTextBox;
        private PictureBox m_pictureBox;
        /// <summary>
        /// Resolved when the field is initialized, before the constructor body runs; the directory
        /// is created in the constructor and receives the downloaded parcels.
        /// </summary>
        private readonly CyAbsPath m_tempDirectory = CyPathMgr.GetAppPlugin().GetTempPath();
        private Label m_descLabel1;

        public CyDeviceInstallerDialog()
        {
            this.InitializeComponent();

            // Replaces the ErrorImage that InitializeComponent assigns to the same picture box.
            this.m_pictureBox.Image = CyCmBaseResources.InfoImage;

            CyWcdMgr mgr = CyAddinManager.GetAppPlugin().WebContentMgr;
            this.m_parcels = mgr.ParcelCollection;
            // A null collection and an empty device list both lead to the "no devices" layout.
            if ((this.m_parcels != null) && (this.m_parcels.Devices.Count() > 0))
            {
                var latestDevices = this.GetLatestValidDevices();
                // Null here covers a missing or unreadable version.txt, an unparsable date, and no
                // device set newer than the installed one.
                if (latestDevices != null)
                {
                    this.m_descTextBox.Text = latestDevices.Description;
                }
                else
                {
                    this.UpdateNoDeviceAvailable();
                }
            }
            else
            {
                this.UpdateNoDeviceAvailable();
            }

            AddHelp("understanding_norleno/framework/Device_Update_Installer.htm");

            //Create a temporary directory
            this.m_tempDirectory.CreateDirectory(CyCreateFlags.PathOnly);

            // The handler is later detached through a fresh CyAddinManager lookup in
            // PerformDispose, not through this local reference.
            mgr.ManifestCheckComplete += this.WcdMgr_ManifestCheckComplete;

            this.FormClosing += this.FormIsClosing;
        }

        /// <summary>
        /// Leaves only the status label and one button visible; the relabeled button still closes
        /// with DialogResult.Cancel.
        /// </summary>
        private void UpdateNoDeviceAvailable()
        {
            this.m_descLabel.Text = NO_DEVICE_AVAILABLE;
            this.m_pictureBox.Visible = false;
            this.m_descLabel1.Visible = false;
            this.m_descTextBox.Visible = false;
            this.m_cyInstallBtn.Visible = false;
            this.m_cyCancelBtn.Text = "OK";
        }

        /// <summary>
        /// Only a successful manifest check replaces the collection. The description already shown
        /// is not refreshed, but a later Install reads the new collection.
        /// </summary>
        private void WcdMgr_ManifestCheckComplete(object sender, CyValueEventArgs<CyErr> e)
        {
            if (e.Value.IsOk)
            {
                this.m_parcels = CyAddinManager.GetAppPlugin().WebContentMgr.ParcelCollection;
            }
        }

        private void FormIsClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.Yes)
            {
                var result = this.DownloadParcels();
                if (!result)
                {
                    // The close itself is not cancelled; the caller of ShowDialog sees Cancel
                    // instead of Yes.
                    this.DialogResult = DialogResult.Cancel;
                }
            }
        }

        private bool DownloadParcels()
        {
            //get the latest device info
            var device = this.GetLatestValidDevices();
            if (device == null)
            {
                return false;
            }

            // The result wrapper carries either the list of URLs or an error, and the two branches
            // below handle those cases.
            var urls = CyAddinManager.GetAppPlugin().WebContentMgr.GetParcelDownloadUrls(device.Parcel.Name, 
                                                                                                   null);
            if (urls.IsOk)
            {
                var downloader = new CyDownloader(m_tempDirectory, urls.Value, "new devices");

                DialogResult dr;
                using (CyWcdDownloader downloadDialog = new CyWcdDownloader(downloader))
                {
                    dr = downloadDialog.ShowDialog(CyApp.Current.AppForm);
                }
                // Any other result leaves the pending paths unchanged, but the method still
                // returns true.
                if (dr == DialogResult.OK)
                {
                    //set new path for installation
                    CyWcdMgr.PendingDeviceInstallParcels = new List<CySysPath>(downloader.DownloadedPaths);
                }
            }
            else
            {
                CyApp.GetCurrentApp().MessageManager.WriteLine(string.Format("Error: {0}", urls.Error.Message),
                                                               CyStsMsgType.CY_STS_MSG_TYPE_ERROR);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null on every failure and logs the error. If version.txt does not exist, err
        /// stays Ok, so null is returned without logging. Among qualifying device sets, the one
        /// returned is the last in enumeration order, not the one with the latest GenDateTime: if
        /// sets A and B both qualify in that order, B is returned.
        /// </summary>
        private CyWcdDevices GetLatestValidDevices()
        {
            CyErr err = CyErr.Ok;
            CyWcdDevices devices = null;
            DateTime installedDate = DateTime.MaxValue;
            try
            {
                var filePath = CyDcPlugin.GetAppPlugin().DeviceDataPath.Append("version.txt");
                err = filePath.Error;
                if (err.IsOk && filePath.Value.FileExists)
                {
                    var contents = System.IO.File.ReadAllText(filePath.Value.ToString(), Encoding.UTF8);
                    if (string.IsNullOrEmpty(contents))
                    {
                        err = new CyErr("Could not get the information from version.txt file in the installation directory.)");
                    }

                    if (err.IsOk)
                    {
                        try
                        {
                            // DateTime.Parse reads the text using the current culture's formats.
                            installedDate = DateTime.Parse(contents.Trim());
                        }
                        catch (Exception ex1)
                        {
                            err = new CyErr(ex1);
                        }
                    }
                    if (err.IsOk)
                    {
                        foreach (CyWcdDevices dev in this.m_parcels.Devices)
                        {
                            if (dev.IsValid() && (dev.GenDateTime > installedDate))
                            {
                                devices = dev;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the date parse, such as reading the file or enumerating
                // Devices. It logs the full exception text, including the stack trace.
                err = new CyErr(ex.ToString());
            }
            if (err.IsNotOk)
            {
                CyApp.GetCurrentApp().MessageManager.WriteLine(string.Format("Error: {0}", err.Message),
                                                               CyStsMsgType.CY_STS_MSG_TYPE_ERROR);
            }

            return devices;
        }

        private void PerformDispose()
        {
            CyAddinManager.GetAppPlugin().WebContentMgr.ManifestCheckComplete -= this.WcdMgr_ManifestCheckComplete; 
            this.FormClosing -= this.FormIsClosing;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.PerformDispose();
            }

			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}

			base.Dispose(disposing); 
        }

        /// <summary>
        /// The Install button returns Yes and is the AcceptButton, which is what triggers the
        /// download in FormIsClosing. The Cancel button returns Cancel and is the CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyDeviceInstallerDialog));
            this.m_cyInstallBtn = new NorleNo.Common.Base.Controls.CyButton();
            this.m_cyCancelBtn = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_descLabel = new System.Windows.Forms.Label();
            this.m_descTextBox = new System.Windows.Forms.TextBox();
            this.m_pictureBox = new System.Windows.Forms.PictureBox();
            this.m_descLabel1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_cyInstallBtn
            // 
            this.m_cyInstallBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cyInstallBtn.AutoSize = true;
            this.m_cyInstallBtn.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.m_cyInstallBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cyInstallBtn.Location = new System.Drawing.Point(302, 180);
            this.m_cyInstallBtn.Name = "m_cyInstallBtn";
            this.m_cyInstallBtn.Size = new System.Drawing.Size(100, 28);
            this.m_cyInstallBtn.TabIndex = 2;
            this.m_cyInstallBtn.Text = "Install";
            this.m_cyInstallBtn.UseVisualStyleBackColor = true;
            // 
            // m_cyCancelBtn
            // 
            this.m_cyCancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cyCancelBtn.AutoSize = true;
            this.m_cyCancelBtn.CausesValidation = false;
            this.m_cyCancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cyCancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cyCancelBtn.Location = new System.Drawing.Point(408, 180);
            this.m_cyCancelBtn.Name = "m_cyCancelBtn";
            this.m_cyCancelBtn.Size = new System.Drawing.Size(100, 28);
            this.m_cyCancelBtn.TabIndex = 3;
            this.m_cyCancelBtn.Text = "Cancel";
            this.m_cyCancelBtn.UseVisualStyleBackColor = true;
            // 
            // m_descLabel
            // 
            this.m_descLabel.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.m_descLabel.AutoEllipsis = true;
            this.m_descLabel.AutoSize = true;
            this.m_descLabel.ImageAlign = System.Drawing.ContentAlignment.TopRight;
            this.m_descLabel.Location = new System.Drawing.Point(9, 12);
            this.m_descLabel.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.m_descLabel.Name = "m_descLabel";
            this.m_descLabel.Size = new System.Drawing.Size(227, 20);
            this.m_descLabel.TabIndex = 0;
            this.m_descLabel.Text = "New devices are available to install. \r\n";
            this.m_descLabel.UseCompatibleTextRendering = true;
            // 
            // m_descTextBox
            // 
            this.m_descTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_descTextBox.Location = new System.Drawing.Point(12, 60);
            this.m_descTextBox.Multiline = true;
            this.m_descTextBox.Name = "m_descTextBox";
            this.m_descTextBox.ReadOnly = true;
            this.m_descTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.m_descTextBox.Size = new System.Drawing.Size(496, 114);
            this.m_descTextBox.TabIndex = 1;
            // 
            // m_pictureBox
            // 
            this.m_pictureBox.ErrorImage = ((System.Drawing.Image)(resources.GetObject("m_pictureBox.ErrorImage")));
            this.m_pictureBox.Image = CyPrjMgmtResource.ErrorImage;
            this.m_pictureBox.Location = new System.Drawing.Point(12, 38);
            this.m_pictureBox.Name = "m_pictureBox";
            this.m_pictureBox.Size = new System.Drawing.Size(16, 16);
            this.m_pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.m_pictureBox.TabIndex = 4;
            this.m_pictureBox.TabStop = false;
            // 
            // m_descLabel1
            // 
            this.m_descLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_descLabel1.AutoSize = true;
            this.m_descLabel1.Location = new System.Drawing.Point(34, 37);
            this.m_descLabel1.Name = "m_descLabel1";
            this.m_descLabel1.Size = new System.Drawing.Size(468, 17);
            this.m_descLabel1.TabIndex = 5;
            this.m_descLabel1.Text = "Newly installed devices won't be available until PrivoNo Creator is restarted.";
            // 
            // CyDeviceInstallerDialog
            // 
            this.AcceptButton = this.m_cyInstallBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cyCancelBtn;
            this.ClientSize = new System.Drawing.Size(520, 220);
            this.Controls.Add(this.m_descLabel1);
            this.Controls.Add(this.m_pictureBox);
            this.Controls.Add(this.m_descTextBox);
            this.Controls.Add(this.m_descLabel);
            this.Controls.Add(this.m_cyCancelBtn);
            this.Controls.Add(this.m_cyInstallBtn);
            this.MinimumSize = new System.Drawing.Size(375, 156);
            this.Name = "CyDeviceInstallerDialog";
            this.Text = "Device Update Installer";
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
