/*
 * Dialog telling the user that the document manager is not installed, with a download link and a
 * checkbox tied to the OpenDocsWithCDM setting. The constructor loads the checkbox from the
 * settings, and OnFormClosed writes it back only when the dialog ends with OK. Escape closes it as
 * Cancel, which leaves the setting unchanged.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Framework.Properties;

namespace NorleNo.Framework
{
    public sealed class CyOpenCDMDialog : CyDialog
    {
        public CyOpenCDMDialog()
        {
            InitializeComponent();
            AddHelp("understanding_norleno/framework/environment_options.htm");

            // Limit the width of the message to the width of the dialog
            int tooltipSize = Size.Width - 2 * m_messageTextBox.Location.X - 15;
            // A maximum height of 0 leaves the height unlimited, so the auto-sized label wraps
            // within the width. For example, a form 529 wide with the label at X 2 gives 529 - 4 -
            // 15 = 510.
            m_messageTextBox.MaximumSize = new Size(tooltipSize, 0);
            m_messageTextBox.Text = Resource1.CDMNotInstalledText;

            Text = Resource1.CDMNotInstalledTitle;

            m_optionCheckBox.Text = Resource1.DontShowNoticeAgain;
            m_optionCheckBox.Checked = CyApp
                .AquireSettings<CyDocumentManagerSettings>()
                .OpenDocsWithCDM;

                    
            // The target address is stored as link data and read back in the click handler, not
            // taken from the label text.
            LinkLabel.Link link = new LinkLabel.Link();
            link.LinkData = "http://www.vendor.example/documentmanager";
            m_downloadLinkLabel.Links.Add(link);
            m_downloadLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(DownloadLinkLabel_LinkClicked);

            // This assignment replaces the checkbox text set above, so DisplayInCDMText is what
            // the user sees.
            m_optionCheckBox.Text = Resource1.DisplayInCDMText;

            Icon = SystemIcons.Warning;
            ShowIcon = true;
        }

        void DownloadLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // If the browser cannot be opened, the failure is reported with its error text through
            // the application's message manager rather than thrown.
            CyErr err = CyWinShell.OpenUrlInDefaultBrowser(e.Link.LinkData as string);
            if (err.IsNotOK)
            {
                CyApp app = CyApp.GetCurrentApp();
                fmk.CouldNotConnectDownload(app.MessageManager, err.Message);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            // Any other result, including Cancel from Escape or closing the window, leaves the
            // stored setting as it was.
            if (DialogResult == DialogResult.OK)
            {
                CyApp.AquireSettings<CyDocumentManagerSettings>()
                     .OpenDocsWithCDM = m_optionCheckBox.Checked;
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape is handled here so it closes the dialog with Cancel, since only an accept
            // button is assigned.
            if (keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the designer-created notify icons and is disposed along with the
            // form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cyOkButton1 = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_optionCheckBox = new System.Windows.Forms.CheckBox();
            this.m_messageTextBox = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_downloadLinkLabel = new System.Windows.Forms.LinkLabel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.notifyIcon2 = new System.Windows.Forms.NotifyIcon(this.components);
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // cyOkButton1
            // 
            this.cyOkButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cyOkButton1.AutoSize = true;
            this.cyOkButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cyOkButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cyOkButton1.Location = new System.Drawing.Point(399, 155);
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.Size = new System.Drawing.Size(100, 28);
            this.cyOkButton1.TabIndex = 3;
            this.cyOkButton1.Text = "OK";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            // 
            // m_optionCheckBox
            // 
            this.m_optionCheckBox.AutoSize = true;
            this.m_optionCheckBox.Location = new System.Drawing.Point(5, 0);
            this.m_optionCheckBox.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.m_optionCheckBox.Name = "m_optionCheckBox";
            this.m_optionCheckBox.Size = new System.Drawing.Size(437, 21);
            this.m_optionCheckBox.TabIndex = 2;
            this.m_optionCheckBox.Text = "Display PrivoNo Creator documents in Galdenia Document Manager";
            this.m_optionCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_messageTextBox
            // 
            this.m_messageTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_messageTextBox.AutoSize = true;
            this.m_messageTextBox.Location = new System.Drawing.Point(2, 2);
            this.m_messageTextBox.Margin = new System.Windows.Forms.Padding(0);
            this.m_messageTextBox.Name = "m_messageTextBox";
            this.m_messageTextBox.Size = new System.Drawing.Size(46, 17);
            this.m_messageTextBox.TabIndex = 2;
            this.m_messageTextBox.Text = "label1";
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.m_downloadLinkLabel);
            this.panel1.Controls.Add(this.m_messageTextBox);
            this.panel1.Location = new System.Drawing.Point(7, 9);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(492, 102);
            this.panel1.TabIndex = 4;
            // 
            // m_downloadLinkLabel
            // 
            this.m_downloadLinkLabel.AutoSize = true;
            this.m_downloadLinkLabel.Location = new System.Drawing.Point(5, 77);
            this.m_downloadLinkLabel.Name = "m_downloadLinkLabel";
            this.m_downloadLinkLabel.Size = new System.Drawing.Size(253, 17);
            this.m_downloadLinkLabel.TabIndex = 1;
            this.m_downloadLinkLabel.TabStop = true;
            this.m_downloadLinkLabel.Text = "Download Galdenia Document Manager";
            // 
            // panel2
            // 
            this.panel2.AutoSize = true;
            this.panel2.Controls.Add(this.m_optionCheckBox);
            this.panel2.Location = new System.Drawing.Point(7, 118);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(492, 26);
            this.panel2.TabIndex = 5;
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Text = "notifyIcon1";
            this.notifyIcon1.Visible = true;
            // 
            // notifyIcon2
            // 
            this.notifyIcon2.Text = "notifyIcon2";
            this.notifyIcon2.Visible = true;
            // 
            // CyOpenCDMDialog
            // 
            this.AcceptButton = this.cyOkButton1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(513, 196);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.cyOkButton1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MinimumSize = new System.Drawing.Size(421, 240);
            this.Name = "CyOpenCDMDialog";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.ShowIcon = true;
            this.Text = "Open without Galdenia Document Manager";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private CyOkButton cyOkButton1;
        private IContainer components;
        private CheckBox m_optionCheckBox;
        private Label m_messageTextBox;
        private Panel panel1;
        private Panel panel2;
        private LinkLabel m_downloadLinkLabel;
        private NotifyIcon notifyIcon1;
        private NotifyIcon notifyIcon2;
    }
}
