namespace NorleNo.Common.ProjMgmt.IDE.CmsisPack
{
    partial class CyPackNamePage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_txtPack = new System.Windows.Forms.TextBox();
            this.m_txtVendor = new System.Windows.Forms.TextBox();
            this.m_lbVersion = new System.Windows.Forms.Label();
            this.m_lbPack = new System.Windows.Forms.Label();
            this.m_lbVendor = new System.Windows.Forms.Label();
            this.m_chkProjectDatasheet = new System.Windows.Forms.CheckBox();
            this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_chkInstallPack = new System.Windows.Forms.CheckBox();
            this.m_txtPathToolsINI = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_numVersionMajor = new NorleNo.Common.Base.Controls.CyNumericUpDown();
            this.m_numVersionMinor = new NorleNo.Common.Base.Controls.CyNumericUpDown();
            this.m_numVersionRev = new NorleNo.Common.Base.Controls.CyNumericUpDown();
            this.m_lbPath = new System.Windows.Forms.Label();
            this.m_browseButtonPathSlct = new NorleNo.Common.Base.Controls.CyEllipsisFileBrowseButton();
            this.m_lLbuVision = new System.Windows.Forms.LinkLabel();
            this.m_warningProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numVersionMajor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numVersionMinor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numVersionRev)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_warningProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_txtPack
            // 
            this.m_txtPack.Location = new System.Drawing.Point(87, 31);
            this.m_txtPack.MaxLength = 100;
            this.m_txtPack.Name = "m_txtPack";
            this.m_txtPack.Size = new System.Drawing.Size(192, 22);
            this.m_txtPack.TabIndex = 3;
            this.m_txtPack.Text = "Project Name";
            // 
            // m_txtVendor
            // 
            this.m_txtVendor.Location = new System.Drawing.Point(87, 3);
            this.m_txtVendor.MaxLength = 100;
            this.m_txtVendor.Name = "m_txtVendor";
            this.m_txtVendor.Size = new System.Drawing.Size(192, 22);
            this.m_txtVendor.TabIndex = 1;
            this.m_txtVendor.Text = "PrivoNo";
            // 
            // m_lbVersion
            // 
            this.m_lbVersion.AutoSize = true;
            this.m_lbVersion.Location = new System.Drawing.Point(3, 61);
            this.m_lbVersion.Name = "m_lbVersion";
            this.m_lbVersion.Size = new System.Drawing.Size(60, 17);
            this.m_lbVersion.TabIndex = 4;
            this.m_lbVersion.Text = "Version:";
            // 
            // m_lbPack
            // 
            this.m_lbPack.AutoSize = true;
            this.m_lbPack.Location = new System.Drawing.Point(3, 31);
            this.m_lbPack.Name = "m_lbPack";
            this.m_lbPack.Size = new System.Drawing.Size(43, 17);
            this.m_lbPack.TabIndex = 2;
            this.m_lbPack.Text = "Pack:";
            // 
            // m_lbVendor
            // 
            this.m_lbVendor.AutoSize = true;
            this.m_lbVendor.Location = new System.Drawing.Point(3, 3);
            this.m_lbVendor.Name = "m_lbVendor";
            this.m_lbVendor.Size = new System.Drawing.Size(58, 17);
            this.m_lbVendor.TabIndex = 0;
            this.m_lbVendor.Text = "Vendor:";
            // 
            // m_chkProjectDatasheet
            // 
            this.m_chkProjectDatasheet.AutoSize = true;
            this.m_chkProjectDatasheet.Checked = true;
            this.m_chkProjectDatasheet.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_chkProjectDatasheet.Location = new System.Drawing.Point(6, 87);
            this.m_chkProjectDatasheet.Name = "m_chkProjectDatasheet";
            this.m_chkProjectDatasheet.Size = new System.Drawing.Size(286, 21);
            this.m_chkProjectDatasheet.TabIndex = 10;
            this.m_chkProjectDatasheet.Text = "Include the project datasheet in the pack";
            this.m_chkProjectDatasheet.UseVisualStyleBackColor = true;
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_errorProvider.ContainerControl = this;
            // 
            // m_chkInstallPack
            // 
            this.m_chkInstallPack.AutoSize = true;
            this.m_chkInstallPack.Location = new System.Drawing.Point(6, 114);
            this.m_chkInstallPack.Name = "m_chkInstallPack";
            this.m_chkInstallPack.Size = new System.Drawing.Size(258, 21);
            this.m_chkInstallPack.TabIndex = 11;
            this.m_chkInstallPack.Text = "Install the generated pack in µVision";
            this.m_chkInstallPack.UseVisualStyleBackColor = true;
            // 
            // m_txtPathToolsINI
            // 
            this.m_txtPathToolsINI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtPathToolsINI.Location = new System.Drawing.Point(6, 171);
            this.m_txtPathToolsINI.Name = "m_txtPathToolsINI";
            this.m_txtPathToolsINI.Size = new System.Drawing.Size(234, 22);
            this.m_txtPathToolsINI.TabIndex = 13;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(141, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(12, 17);
            this.label1.TabIndex = 6;
            this.label1.Text = ".";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(213, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(12, 17);
            this.label2.TabIndex = 8;
            this.label2.Text = ".";
            // 
            // m_numVersionMajor
            // 
            this.m_numVersionMajor.AutoSize = true;
            this.m_numVersionMajor.Location = new System.Drawing.Point(87, 59);
            this.m_numVersionMajor.Name = "m_numVersionMajor";
            this.m_numVersionMajor.Size = new System.Drawing.Size(48, 22);
            this.m_numVersionMajor.TabIndex = 5;
            this.m_numVersionMajor.UserMaximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.m_numVersionMajor.UserMinimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            // 
            // m_numVersionMinor
            // 
            this.m_numVersionMinor.AutoSize = true;
            this.m_numVersionMinor.Location = new System.Drawing.Point(159, 59);
            this.m_numVersionMinor.Name = "m_numVersionMinor";
            this.m_numVersionMinor.Size = new System.Drawing.Size(48, 22);
            this.m_numVersionMinor.TabIndex = 7;
            this.m_numVersionMinor.UserMaximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.m_numVersionMinor.UserMinimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            // 
            // m_numVersionRev
            // 
            this.m_numVersionRev.AutoSize = true;
            this.m_numVersionRev.Location = new System.Drawing.Point(231, 59);
            this.m_numVersionRev.Name = "m_numVersionRev";
            this.m_numVersionRev.Size = new System.Drawing.Size(48, 22);
            this.m_numVersionRev.TabIndex = 9;
            this.m_numVersionRev.UserMaximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.m_numVersionRev.UserMinimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            // 
            // m_lbPath
            // 
            this.m_lbPath.AutoSize = true;
            this.m_lbPath.Location = new System.Drawing.Point(3, 151);
            this.m_lbPath.Name = "m_lbPath";
            this.m_lbPath.Size = new System.Drawing.Size(171, 17);
            this.m_lbPath.TabIndex = 12;
            this.m_lbPath.Text = "Path to µVision 5 tools.ini:";
            // 
            // m_browseButtonPathSlct
            // 
            this.m_browseButtonPathSlct.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_browseButtonPathSlct.AutoSize = true;
            this.m_browseButtonPathSlct.DefaultPath = null;
            this.m_browseButtonPathSlct.Filter = "TOOLS.INI file (*.INI)|*.INI";
            this.m_browseButtonPathSlct.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_browseButtonPathSlct.Location = new System.Drawing.Point(246, 168);
            this.m_browseButtonPathSlct.Name = "m_browseButtonPathSlct";
            this.m_browseButtonPathSlct.SelectedPath = "";
            this.m_browseButtonPathSlct.Size = new System.Drawing.Size(34, 28);
            this.m_browseButtonPathSlct.TabIndex = 14;
            this.m_browseButtonPathSlct.Text = "...";
            this.m_browseButtonPathSlct.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.m_browseButtonPathSlct.Title = "";
            this.m_browseButtonPathSlct.UseVisualStyleBackColor = true;
            // 
            // m_lLbuVision
            // 
            this.m_lLbuVision.AutoSize = true;
            this.m_lLbuVision.Location = new System.Drawing.Point(3, 205);
            this.m_lLbuVision.Name = "m_lLbuVision";
            this.m_lLbuVision.Size = new System.Drawing.Size(132, 17);
            this.m_lLbuVision.TabIndex = 15;
            this.m_lLbuVision.TabStop = true;
            this.m_lLbuVision.Text = "Download µVision 5";
            this.m_lLbuVision.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_lLbuVision_LinkClicked);
            // 
            // m_warningProvider
            // 
            this.m_warningProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_warningProvider.ContainerControl = this;
            // 
            // CyPackNamePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.m_lLbuVision);
            this.Controls.Add(this.m_browseButtonPathSlct);
            this.Controls.Add(this.m_lbPath);
            this.Controls.Add(this.m_numVersionRev);
            this.Controls.Add(this.m_numVersionMinor);
            this.Controls.Add(this.m_numVersionMajor);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_txtPathToolsINI);
            this.Controls.Add(this.m_chkInstallPack);
            this.Controls.Add(this.m_chkProjectDatasheet);
            this.Controls.Add(this.m_txtPack);
            this.Controls.Add(this.m_txtVendor);
            this.Controls.Add(this.m_lbVersion);
            this.Controls.Add(this.m_lbPack);
            this.Controls.Add(this.m_lbVendor);
            this.Name = "CyPackNamePage";
            this.Size = new System.Drawing.Size(296, 232);
            this.Text = "cyidePackNamePage";
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numVersionMajor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numVersionMinor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numVersionRev)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_warningProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox m_txtPack;
        private System.Windows.Forms.TextBox m_txtVendor;
        private System.Windows.Forms.Label m_lbVersion;
        private System.Windows.Forms.Label m_lbPack;
        private System.Windows.Forms.Label m_lbVendor;
        private System.Windows.Forms.CheckBox m_chkProjectDatasheet;
        private System.Windows.Forms.ErrorProvider m_errorProvider;
        private System.Windows.Forms.CheckBox m_chkInstallPack;
        private System.Windows.Forms.TextBox m_txtPathToolsINI;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private NorleNo.Common.Base.Controls.CyNumericUpDown m_numVersionRev;
        private NorleNo.Common.Base.Controls.CyNumericUpDown m_numVersionMinor;
        private NorleNo.Common.Base.Controls.CyNumericUpDown m_numVersionMajor;
        private System.Windows.Forms.Label m_lbPath;
        private NorleNo.Common.Base.Controls.CyEllipsisFileBrowseButton m_browseButtonPathSlct;
        private System.Windows.Forms.LinkLabel m_lLbuVision;
        private System.Windows.Forms.ErrorProvider m_warningProvider;
    }
}
