namespace NorleNo.Common.ProjMgmt.GUI
{
    partial class CyProjectArchLocationPage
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
            this.m_destinationLabel = new System.Windows.Forms.Label();
            this.m_locationDescriptionTextBox = new System.Windows.Forms.TextBox();
            this.m_locationTextBox = new System.Windows.Forms.TextBox();
            this.m_ellipsisFolderBrowseButton1 = new NorleNo.Common.Base.Controls.CyEllipsisFolderBrowseButton();
            this.m_copyOrZipCheckbox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_destinationLabel
            // 
            this.m_destinationLabel.AutoSize = true;
            this.m_destinationLabel.Location = new System.Drawing.Point(-3, 0);
            this.m_destinationLabel.Name = "m_destinationLabel";
            this.m_destinationLabel.Size = new System.Drawing.Size(83, 17);
            this.m_destinationLabel.TabIndex = 0;
            this.m_destinationLabel.Text = "Destination:";
            // 
            // m_locationDescriptionTextBox
            // 
            this.m_locationDescriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_locationDescriptionTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.m_locationDescriptionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_locationDescriptionTextBox.Location = new System.Drawing.Point(0, 75);
            this.m_locationDescriptionTextBox.Multiline = true;
            this.m_locationDescriptionTextBox.Name = "m_locationDescriptionTextBox";
            this.m_locationDescriptionTextBox.ReadOnly = true;
            this.m_locationDescriptionTextBox.Size = new System.Drawing.Size(271, 66);
            this.m_locationDescriptionTextBox.TabIndex = 1;
            this.m_locationDescriptionTextBox.Text = "There is a textbox here. The text will be set later in code";
            // 
            // m_locationTextBox
            // 
            this.m_locationTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_locationTextBox.Location = new System.Drawing.Point(0, 20);
            this.m_locationTextBox.Name = "m_locationTextBox";
            this.m_locationTextBox.Size = new System.Drawing.Size(232, 22);
            this.m_locationTextBox.TabIndex = 2;
            // 
            // m_ellipsisFolderBrowseButton1
            // 
            this.m_ellipsisFolderBrowseButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ellipsisFolderBrowseButton1.AutoSize = true;
            this.m_ellipsisFolderBrowseButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_ellipsisFolderBrowseButton1.Location = new System.Drawing.Point(238, 18);
            this.m_ellipsisFolderBrowseButton1.Name = "m_ellipsisFolderBrowseButton1";
            this.m_ellipsisFolderBrowseButton1.SelectedPath = CyPrjMgmtResource.CantPasteReadOnly;
            this.m_ellipsisFolderBrowseButton1.Size = new System.Drawing.Size(34, 26);
            this.m_ellipsisFolderBrowseButton1.TabIndex = 3;
            this.m_ellipsisFolderBrowseButton1.Text = "...";
            this.m_ellipsisFolderBrowseButton1.UseVisualStyleBackColor = true;
            // 
            // m_copyOrZipCheckbox
            // 
            this.m_copyOrZipCheckbox.AutoSize = true;
            this.m_copyOrZipCheckbox.Location = new System.Drawing.Point(0, 48);
            this.m_copyOrZipCheckbox.Name = "m_copyOrZipCheckbox";
            this.m_copyOrZipCheckbox.Size = new System.Drawing.Size(144, 21);
            this.m_copyOrZipCheckbox.TabIndex = 4;
            this.m_copyOrZipCheckbox.Text = "Create zip archive";
            this.m_copyOrZipCheckbox.UseVisualStyleBackColor = true;
            // 
            // CyProjectArchLocationPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_copyOrZipCheckbox);
            this.Controls.Add(this.m_ellipsisFolderBrowseButton1);
            this.Controls.Add(this.m_locationTextBox);
            this.Controls.Add(this.m_locationDescriptionTextBox);
            this.Controls.Add(this.m_destinationLabel);
            this.Margin = new System.Windows.Forms.Padding(3, 9, 3, 3);
            this.Name = "CyProjectArchLocationPage";
            this.Size = new System.Drawing.Size(271, 144);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label m_destinationLabel;
        private System.Windows.Forms.TextBox m_locationDescriptionTextBox;
        private System.Windows.Forms.TextBox m_locationTextBox;
        private NorleNo.Common.Base.Controls.CyEllipsisFolderBrowseButton m_ellipsisFolderBrowseButton1;
        private System.Windows.Forms.CheckBox m_copyOrZipCheckbox;
    }
}
