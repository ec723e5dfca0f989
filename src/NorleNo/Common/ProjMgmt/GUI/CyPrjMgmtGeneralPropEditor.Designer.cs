namespace NorleNo.Common.ProjMgmt.GUI
{
    partial class CyPrjMgmtGeneralPropEditor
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
            this.m_projLocLabel = new System.Windows.Forms.Label();
            this.m_projsLocTextBox = new System.Windows.Forms.TextBox();
            this.m_reloadDocsCheckbox = new System.Windows.Forms.CheckBox();
            this.m_showOutputCheckbox = new System.Windows.Forms.CheckBox();
            this.m_showWrkspcCheckbox = new System.Windows.Forms.CheckBox();
            this.m_showErrCheckbox = new System.Windows.Forms.CheckBox();
            this.m_projsLocBrowseButton = new NorleNo.Common.Base.Controls.CyBrowseButton();
            this.m_reloadWrkspc = new System.Windows.Forms.CheckBox();
            this.m_autoArchiveWkspCheckBox = new System.Windows.Forms.CheckBox();
            this.m_noKeilDialogCheckbox = new System.Windows.Forms.CheckBox();
            this.m_tempProjLocLabel = new System.Windows.Forms.Label();
            this.m_tempProjsLocTextBox = new System.Windows.Forms.TextBox();
            this.m_tempProjsLocBrowseButton = new NorleNo.Common.Base.Controls.CyBrowseButton();
            this.m_pdl2LocLabel = new System.Windows.Forms.Label();
            this.m_pdl2LocTextBox = new System.Windows.Forms.TextBox();
            this.m_pdl2LocBrowseButton = new NorleNo.Common.Base.Controls.CyBrowseButton();
            this.m_pdl3LocBrowseButton = new NorleNo.Common.Base.Controls.CyBrowseButton();
            this.m_pdl3LocTextBox = new System.Windows.Forms.TextBox();
            this.m_pdl3LocLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_projLocLabel
            // 
            this.m_projLocLabel.AutoSize = true;
            this.m_projLocLabel.Location = new System.Drawing.Point(5, 6);
            this.m_projLocLabel.Name = "m_projLocLabel";
            this.m_projLocLabel.Size = new System.Drawing.Size(116, 17);
            this.m_projLocLabel.TabIndex = 0;
            this.m_projLocLabel.Text = "Projects location:";
            // 
            // m_projsLocTextBox
            // 
            this.m_projsLocTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_projsLocTextBox.Location = new System.Drawing.Point(9, 26);
            this.m_projsLocTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_projsLocTextBox.Name = "m_projsLocTextBox";
            this.m_projsLocTextBox.Size = new System.Drawing.Size(377, 22);
            this.m_projsLocTextBox.TabIndex = 1;
            // 
            // m_reloadDocsCheckbox
            // 
            this.m_reloadDocsCheckbox.AutoSize = true;
            this.m_reloadDocsCheckbox.Location = new System.Drawing.Point(9, 276);
            this.m_reloadDocsCheckbox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_reloadDocsCheckbox.Name = "m_reloadDocsCheckbox";
            this.m_reloadDocsCheckbox.Size = new System.Drawing.Size(182, 21);
            this.m_reloadDocsCheckbox.TabIndex = 15;
            this.m_reloadDocsCheckbox.Text = "m_reloadDocsCheckbox";
            this.m_reloadDocsCheckbox.UseVisualStyleBackColor = true;
            // 
            // m_showOutputCheckbox
            // 
            this.m_showOutputCheckbox.AutoSize = true;
            this.m_showOutputCheckbox.Location = new System.Drawing.Point(9, 250);
            this.m_showOutputCheckbox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_showOutputCheckbox.Name = "m_showOutputCheckbox";
            this.m_showOutputCheckbox.Size = new System.Drawing.Size(185, 21);
            this.m_showOutputCheckbox.TabIndex = 14;
            this.m_showOutputCheckbox.Text = "m_showOutputCheckbox";
            this.m_showOutputCheckbox.UseVisualStyleBackColor = true;
            // 
            // m_showWrkspcCheckbox
            // 
            this.m_showWrkspcCheckbox.AutoSize = true;
            this.m_showWrkspcCheckbox.Location = new System.Drawing.Point(9, 224);
            this.m_showWrkspcCheckbox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_showWrkspcCheckbox.Name = "m_showWrkspcCheckbox";
            this.m_showWrkspcCheckbox.Size = new System.Drawing.Size(189, 21);
            this.m_showWrkspcCheckbox.TabIndex = 13;
            this.m_showWrkspcCheckbox.Text = "m_showWrkspcCheckbox";
            this.m_showWrkspcCheckbox.UseVisualStyleBackColor = true;
            // 
            // m_showErrCheckbox
            // 
            this.m_showErrCheckbox.AutoSize = true;
            this.m_showErrCheckbox.Location = new System.Drawing.Point(9, 200);
            this.m_showErrCheckbox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_showErrCheckbox.Name = "m_showErrCheckbox";
            this.m_showErrCheckbox.Size = new System.Drawing.Size(161, 21);
            this.m_showErrCheckbox.TabIndex = 12;
            this.m_showErrCheckbox.Text = "m_showErrCheckbox";
            this.m_showErrCheckbox.UseVisualStyleBackColor = true;
            // 
            // m_projsLocBrowseButton
            // 
            this.m_projsLocBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_projsLocBrowseButton.AutoSize = true;
            this.m_projsLocBrowseButton.CausesValidation = false;
            this.m_projsLocBrowseButton.Description = null;
            this.m_projsLocBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_projsLocBrowseButton.Location = new System.Drawing.Point(395, 23);
            this.m_projsLocBrowseButton.Margin = new System.Windows.Forms.Padding(4);
            this.m_projsLocBrowseButton.Name = "m_projsLocBrowseButton";
            this.m_projsLocBrowseButton.SelectedPath = "";
            this.m_projsLocBrowseButton.Size = new System.Drawing.Size(100, 28);
            this.m_projsLocBrowseButton.TabIndex = 2;
            this.m_projsLocBrowseButton.Text = "&Browse...";
            this.m_projsLocBrowseButton.UseVisualStyleBackColor = true;
            // 
            // m_reloadWrkspc
            // 
            this.m_reloadWrkspc.AutoSize = true;
            this.m_reloadWrkspc.Location = new System.Drawing.Point(9, 302);
            this.m_reloadWrkspc.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_reloadWrkspc.Name = "m_reloadWrkspc";
            this.m_reloadWrkspc.Size = new System.Drawing.Size(136, 21);
            this.m_reloadWrkspc.TabIndex = 16;
            this.m_reloadWrkspc.Text = "m_reloadWrkspc";
            this.m_reloadWrkspc.UseVisualStyleBackColor = true;
            // 
            // m_autoArchiveWkspCheckBox
            // 
            this.m_autoArchiveWkspCheckBox.AutoSize = true;
            this.m_autoArchiveWkspCheckBox.Location = new System.Drawing.Point(9, 328);
            this.m_autoArchiveWkspCheckBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_autoArchiveWkspCheckBox.Name = "m_autoArchiveWkspCheckBox";
            this.m_autoArchiveWkspCheckBox.Size = new System.Drawing.Size(164, 21);
            this.m_autoArchiveWkspCheckBox.TabIndex = 17;
            this.m_autoArchiveWkspCheckBox.Text = "Auto-Backup designs";
            this.m_autoArchiveWkspCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_noKeilDialogCheckbox
            // 
            this.m_noKeilDialogCheckbox.AutoSize = true;
            this.m_noKeilDialogCheckbox.Location = new System.Drawing.Point(9, 354);
            this.m_noKeilDialogCheckbox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_noKeilDialogCheckbox.Name = "m_noKeilDialogCheckbox";
            this.m_noKeilDialogCheckbox.Size = new System.Drawing.Size(189, 21);
            this.m_noKeilDialogCheckbox.TabIndex = 18;
            this.m_noKeilDialogCheckbox.Text = "m_noKeilDialogCheckbox";
            this.m_noKeilDialogCheckbox.UseVisualStyleBackColor = true;
            // 
            // m_tempProjLocLabel
            // 
            this.m_tempProjLocLabel.AutoSize = true;
            this.m_tempProjLocLabel.Location = new System.Drawing.Point(5, 53);
            this.m_tempProjLocLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_tempProjLocLabel.Name = "m_tempProjLocLabel";
            this.m_tempProjLocLabel.Size = new System.Drawing.Size(200, 17);
            this.m_tempProjLocLabel.TabIndex = 3;
            this.m_tempProjLocLabel.Text = "My Template projects location:";
            // 
            // m_tempProjsLocTextBox
            // 
            this.m_tempProjsLocTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tempProjsLocTextBox.Location = new System.Drawing.Point(9, 71);
            this.m_tempProjsLocTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_tempProjsLocTextBox.Name = "m_tempProjsLocTextBox";
            this.m_tempProjsLocTextBox.Size = new System.Drawing.Size(377, 22);
            this.m_tempProjsLocTextBox.TabIndex = 4;
            // 
            // m_tempProjsLocBrowseButton
            // 
            this.m_tempProjsLocBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tempProjsLocBrowseButton.AutoSize = true;
            this.m_tempProjsLocBrowseButton.CausesValidation = false;
            this.m_tempProjsLocBrowseButton.Description = null;
            this.m_tempProjsLocBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_tempProjsLocBrowseButton.Location = new System.Drawing.Point(395, 69);
            this.m_tempProjsLocBrowseButton.Margin = new System.Windows.Forms.Padding(4);
            this.m_tempProjsLocBrowseButton.Name = "m_tempProjsLocBrowseButton";
            this.m_tempProjsLocBrowseButton.SelectedPath = "";
            this.m_tempProjsLocBrowseButton.Size = new System.Drawing.Size(100, 28);
            this.m_tempProjsLocBrowseButton.TabIndex = 5;
            this.m_tempProjsLocBrowseButton.Text = "&Browse...";
            this.m_tempProjsLocBrowseButton.UseVisualStyleBackColor = true;
            // 
            // m_pdl2LocLabel
            // 
            this.m_pdl2LocLabel.AutoSize = true;
            this.m_pdl2LocLabel.Location = new System.Drawing.Point(5, 98);
            this.m_pdl2LocLabel.Name = "m_pdl2LocLabel";
            this.m_pdl2LocLabel.Size = new System.Drawing.Size(212, 17);
            this.m_pdl2LocLabel.TabIndex = 6;
            this.m_pdl2LocLabel.Text = "PDL v2 (FM0+ devices) location:";
            // 
            // m_pdl2LocTextBox
            // 
            this.m_pdl2LocTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pdl2LocTextBox.Location = new System.Drawing.Point(9, 117);
            this.m_pdl2LocTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_pdl2LocTextBox.Name = "m_pdl2LocTextBox";
            this.m_pdl2LocTextBox.Size = new System.Drawing.Size(377, 22);
            this.m_pdl2LocTextBox.TabIndex = 7;
            // 
            // m_pdl2LocBrowseButton
            // 
            this.m_pdl2LocBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pdl2LocBrowseButton.AutoSize = true;
            this.m_pdl2LocBrowseButton.CausesValidation = false;
            this.m_pdl2LocBrowseButton.Description = null;
            this.m_pdl2LocBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_pdl2LocBrowseButton.Location = new System.Drawing.Point(395, 114);
            this.m_pdl2LocBrowseButton.Margin = new System.Windows.Forms.Padding(4);
            this.m_pdl2LocBrowseButton.Name = "m_pdl2LocBrowseButton";
            this.m_pdl2LocBrowseButton.SelectedPath = "";
            this.m_pdl2LocBrowseButton.Size = new System.Drawing.Size(100, 28);
            this.m_pdl2LocBrowseButton.TabIndex = 8;
            this.m_pdl2LocBrowseButton.Text = "&Browse...";
            this.m_pdl2LocBrowseButton.UseVisualStyleBackColor = true;
            // 
            // m_pdl3LocBrowseButton
            // 
            this.m_pdl3LocBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pdl3LocBrowseButton.AutoSize = true;
            this.m_pdl3LocBrowseButton.CausesValidation = false;
            this.m_pdl3LocBrowseButton.Description = null;
            this.m_pdl3LocBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_pdl3LocBrowseButton.Location = new System.Drawing.Point(395, 160);
            this.m_pdl3LocBrowseButton.Margin = new System.Windows.Forms.Padding(4);
            this.m_pdl3LocBrowseButton.Name = "m_pdl3LocBrowseButton";
            this.m_pdl3LocBrowseButton.SelectedPath = "";
            this.m_pdl3LocBrowseButton.Size = new System.Drawing.Size(100, 28);
            this.m_pdl3LocBrowseButton.TabIndex = 11;
            this.m_pdl3LocBrowseButton.Text = "&Browse...";
            this.m_pdl3LocBrowseButton.UseVisualStyleBackColor = true;
            // 
            // m_pdl3LocTextBox
            // 
            this.m_pdl3LocTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pdl3LocTextBox.Location = new System.Drawing.Point(9, 163);
            this.m_pdl3LocTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_pdl3LocTextBox.Name = "m_pdl3LocTextBox";
            this.m_pdl3LocTextBox.Size = new System.Drawing.Size(377, 22);
            this.m_pdl3LocTextBox.TabIndex = 10;
            // 
            // m_pdl3LocLabel
            // 
            this.m_pdl3LocLabel.AutoSize = true;
            this.m_pdl3LocLabel.Location = new System.Drawing.Point(5, 144);
            this.m_pdl3LocLabel.Name = "m_pdl3LocLabel";
            this.m_pdl3LocLabel.Size = new System.Drawing.Size(224, 17);
            this.m_pdl3LocLabel.TabIndex = 9;
            this.m_pdl3LocLabel.Text = "PDL v3 (PrivoNo 6 devices) location:";
            // 
            // CyPrjMgmtGeneralPropEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.m_pdl3LocBrowseButton);
            this.Controls.Add(this.m_pdl3LocTextBox);
            this.Controls.Add(this.m_pdl3LocLabel);
            this.Controls.Add(this.m_pdl2LocBrowseButton);
            this.Controls.Add(this.m_pdl2LocTextBox);
            this.Controls.Add(this.m_pdl2LocLabel);
            this.Controls.Add(this.m_tempProjsLocBrowseButton);
            this.Controls.Add(this.m_tempProjsLocTextBox);
            this.Controls.Add(this.m_tempProjLocLabel);
            this.Controls.Add(this.m_noKeilDialogCheckbox);
            this.Controls.Add(this.m_autoArchiveWkspCheckBox);
            this.Controls.Add(this.m_reloadWrkspc);
            this.Controls.Add(this.m_projsLocBrowseButton);
            this.Controls.Add(this.m_projLocLabel);
            this.Controls.Add(this.m_projsLocTextBox);
            this.Controls.Add(this.m_reloadDocsCheckbox);
            this.Controls.Add(this.m_showOutputCheckbox);
            this.Controls.Add(this.m_showWrkspcCheckbox);
            this.Controls.Add(this.m_showErrCheckbox);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "CyPrjMgmtGeneralPropEditor";
            this.Size = new System.Drawing.Size(500, 492);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox m_showErrCheckbox;
        private System.Windows.Forms.CheckBox m_showWrkspcCheckbox;
        private System.Windows.Forms.CheckBox m_showOutputCheckbox;
        private System.Windows.Forms.CheckBox m_reloadDocsCheckbox;
        private System.Windows.Forms.Label m_projLocLabel;
        private System.Windows.Forms.TextBox m_projsLocTextBox;
        private NorleNo.Common.Base.Controls.CyBrowseButton m_projsLocBrowseButton;
        private System.Windows.Forms.CheckBox m_reloadWrkspc;
        private System.Windows.Forms.CheckBox m_autoArchiveWkspCheckBox;
        private System.Windows.Forms.CheckBox m_noKeilDialogCheckbox;
        private System.Windows.Forms.Label m_tempProjLocLabel;
        private System.Windows.Forms.TextBox m_tempProjsLocTextBox;
        private Base.Controls.CyBrowseButton m_tempProjsLocBrowseButton;
        private System.Windows.Forms.Label m_pdl2LocLabel;
        private System.Windows.Forms.TextBox m_pdl2LocTextBox;
        private Base.Controls.CyBrowseButton m_pdl2LocBrowseButton;
        private Base.Controls.CyBrowseButton m_pdl3LocBrowseButton;
        private System.Windows.Forms.TextBox m_pdl3LocTextBox;
        private System.Windows.Forms.Label m_pdl3LocLabel;
    }
}
