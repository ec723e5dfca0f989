namespace NorleNo.Common.ProjMgmt.GUI
{
    public partial class CyNewBlockItemDialog : NorleNo.Common.Base.Controls.CyDialog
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.m_targetGroupBox = new System.Windows.Forms.GroupBox();
            this.m_familyComboBox = new System.Windows.Forms.ComboBox();
            this.m_familyLabel = new System.Windows.Forms.Label();
            this.m_deviceComboBox = new System.Windows.Forms.ComboBox();
            this.m_deviceLabel = new System.Windows.Forms.Label();
            this.m_architectureComboBox = new System.Windows.Forms.ComboBox();
            this.m_architectureLabel = new System.Windows.Forms.Label();
            this.m_genericDeviceCheckBox = new System.Windows.Forms.CheckBox();
            this.m_destinationComboBox = new System.Windows.Forms.ComboBox();
            this.m_destinationLabel = new System.Windows.Forms.Label();
            this.m_blockLabel = new System.Windows.Forms.Label();
            this.m_itemLabel = new System.Windows.Forms.Label();
            this.m_line = new System.Windows.Forms.GroupBox();
            this.cyCancelButton1 = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_compNameTextBox = new System.Windows.Forms.TextBox();
            this.m_placeHolder = new System.Windows.Forms.Panel();
            this.m_configCtrlPanel = new System.Windows.Forms.Panel();
            this.m_itemNameTextBox = new System.Windows.Forms.TextBox();
            this.m_pathTextBox = new System.Windows.Forms.TextBox();
            this.m_cyEllipsisFileBrowseButton = new NorleNo.Common.Base.Controls.CyEllipsisFileBrowseButton();
            this.m_itemTypeSplitButton = new NorleNo.Common.Base.Controls.CySplitButton();
            this.m_targetGroupBox.SuspendLayout();
            this.m_configCtrlPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_targetGroupBox
            // 
            this.m_targetGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_targetGroupBox.Controls.Add(this.m_familyComboBox);
            this.m_targetGroupBox.Controls.Add(this.m_familyLabel);
            this.m_targetGroupBox.Controls.Add(this.m_deviceComboBox);
            this.m_targetGroupBox.Controls.Add(this.m_deviceLabel);
            this.m_targetGroupBox.Controls.Add(this.m_architectureComboBox);
            this.m_targetGroupBox.Controls.Add(this.m_architectureLabel);
            this.m_targetGroupBox.Controls.Add(this.m_genericDeviceCheckBox);
            this.m_targetGroupBox.Location = new System.Drawing.Point(3, 256);
            this.m_targetGroupBox.Name = "m_targetGroupBox";
            this.m_targetGroupBox.Size = new System.Drawing.Size(268, 110);
            this.m_targetGroupBox.TabIndex = 2;
            this.m_targetGroupBox.TabStop = false;
            this.m_targetGroupBox.Text = "Target";
            // 
            // m_familyComboBox
            // 
            this.m_familyComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_familyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_familyComboBox.FormattingEnabled = true;
            this.m_familyComboBox.Location = new System.Drawing.Point(92, 59);
            this.m_familyComboBox.Name = "m_familyComboBox";
            this.m_familyComboBox.Size = new System.Drawing.Size(172, 24);
            this.m_familyComboBox.TabIndex = 6;
            // 
            // m_familyLabel
            // 
            this.m_familyLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_familyLabel.AutoSize = true;
            this.m_familyLabel.Location = new System.Drawing.Point(3, 62);
            this.m_familyLabel.Name = "m_familyLabel";
            this.m_familyLabel.Size = new System.Drawing.Size(52, 17);
            this.m_familyLabel.TabIndex = 5;
            this.m_familyLabel.Text = "Family:";
            // 
            // m_deviceComboBox
            // 
            this.m_deviceComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_deviceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_deviceComboBox.FormattingEnabled = true;
            this.m_deviceComboBox.Location = new System.Drawing.Point(92, 84);
            this.m_deviceComboBox.Name = "m_deviceComboBox";
            this.m_deviceComboBox.Size = new System.Drawing.Size(172, 24);
            this.m_deviceComboBox.TabIndex = 4;
            // 
            // m_deviceLabel
            // 
            this.m_deviceLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_deviceLabel.AutoSize = true;
            this.m_deviceLabel.Location = new System.Drawing.Point(3, 87);
            this.m_deviceLabel.Name = "m_deviceLabel";
            this.m_deviceLabel.Size = new System.Drawing.Size(55, 17);
            this.m_deviceLabel.TabIndex = 3;
            this.m_deviceLabel.Text = "Device:";
            // 
            // m_architectureComboBox
            // 
            this.m_architectureComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_architectureComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_architectureComboBox.FormattingEnabled = true;
            this.m_architectureComboBox.Location = new System.Drawing.Point(92, 34);
            this.m_architectureComboBox.Name = "m_architectureComboBox";
            this.m_architectureComboBox.Size = new System.Drawing.Size(172, 24);
            this.m_architectureComboBox.TabIndex = 2;
            // 
            // m_architectureLabel
            // 
            this.m_architectureLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_architectureLabel.AutoSize = true;
            this.m_architectureLabel.Location = new System.Drawing.Point(3, 37);
            this.m_architectureLabel.Name = "m_architectureLabel";
            this.m_architectureLabel.Size = new System.Drawing.Size(88, 17);
            this.m_architectureLabel.TabIndex = 1;
            this.m_architectureLabel.Text = "Architecture:";
            // 
            // m_genericDeviceCheckBox
            // 
            this.m_genericDeviceCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_genericDeviceCheckBox.AutoSize = true;
            this.m_genericDeviceCheckBox.Location = new System.Drawing.Point(64, 10);
            this.m_genericDeviceCheckBox.Name = "m_genericDeviceCheckBox";
            this.m_genericDeviceCheckBox.Size = new System.Drawing.Size(127, 21);
            this.m_genericDeviceCheckBox.TabIndex = 0;
            this.m_genericDeviceCheckBox.Text = "Generic Device";
            this.m_genericDeviceCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_destinationComboBox
            // 
            this.m_destinationComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_destinationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_destinationComboBox.FormattingEnabled = true;
            this.m_destinationComboBox.Location = new System.Drawing.Point(399, 340);
            this.m_destinationComboBox.Name = "m_destinationComboBox";
            this.m_destinationComboBox.Size = new System.Drawing.Size(196, 24);
            this.m_destinationComboBox.TabIndex = 5;
            // 
            // m_destinationLabel
            // 
            this.m_destinationLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_destinationLabel.AutoSize = true;
            this.m_destinationLabel.Location = new System.Drawing.Point(273, 343);
            this.m_destinationLabel.Name = "m_destinationLabel";
            this.m_destinationLabel.Size = new System.Drawing.Size(83, 17);
            this.m_destinationLabel.TabIndex = 5;
            this.m_destinationLabel.Text = "Destination:";
            // 
            // m_blockLabel
            // 
            this.m_blockLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_blockLabel.AutoSize = true;
            this.m_blockLabel.Location = new System.Drawing.Point(273, 316);
            this.m_blockLabel.Name = "m_blockLabel";
            this.m_blockLabel.Size = new System.Drawing.Size(123, 17);
            this.m_blockLabel.TabIndex = 4;
            this.m_blockLabel.Text = "Component name:";
            // 
            // m_itemLabel
            // 
            this.m_itemLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_itemLabel.AutoSize = true;
            this.m_itemLabel.Location = new System.Drawing.Point(273, 293);
            this.m_itemLabel.Name = "m_itemLabel";
            this.m_itemLabel.Size = new System.Drawing.Size(77, 17);
            this.m_itemLabel.TabIndex = 3;
            this.m_itemLabel.Text = "Item name:";
            // 
            // m_line
            // 
            this.m_line.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_line.Location = new System.Drawing.Point(12, 387);
            this.m_line.Name = "m_line";
            this.m_line.Size = new System.Drawing.Size(598, 2);
            this.m_line.TabIndex = 13;
            this.m_line.TabStop = false;
            // 
            // cyCancelButton1
            // 
            this.cyCancelButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cyCancelButton1.AutoSize = true;
            this.cyCancelButton1.CausesValidation = false;
            this.cyCancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cyCancelButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cyCancelButton1.Location = new System.Drawing.Point(510, 395);
            this.cyCancelButton1.Name = "cyCancelButton1";
            this.cyCancelButton1.Size = new System.Drawing.Size(100, 28);
            this.cyCancelButton1.TabIndex = 27;
            this.cyCancelButton1.Text = "Cancel";
            this.cyCancelButton1.UseVisualStyleBackColor = true;
            // 
            // m_compNameTextBox
            // 
            this.m_compNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_compNameTextBox.Location = new System.Drawing.Point(399, 315);
            this.m_compNameTextBox.Name = "m_compNameTextBox";
            this.m_compNameTextBox.Size = new System.Drawing.Size(196, 22);
            this.m_compNameTextBox.TabIndex = 4;
            this.m_compNameTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.m_blockTextBox_Validating);
            // 
            // m_placeHolder
            // 
            this.m_placeHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_placeHolder.BackColor = System.Drawing.SystemColors.Control;
            this.m_placeHolder.Location = new System.Drawing.Point(0, 0);
            this.m_placeHolder.Name = "m_placeHolder";
            this.m_placeHolder.Size = new System.Drawing.Size(598, 256);
            this.m_placeHolder.TabIndex = 1;
            this.m_placeHolder.TabStop = true;
            // 
            // m_configCtrlPanel
            // 
            this.m_configCtrlPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_configCtrlPanel.BackColor = System.Drawing.SystemColors.Control;
            this.m_configCtrlPanel.Controls.Add(this.m_itemNameTextBox);
            this.m_configCtrlPanel.Controls.Add(this.m_targetGroupBox);
            this.m_configCtrlPanel.Controls.Add(this.m_itemLabel);
            this.m_configCtrlPanel.Controls.Add(this.m_blockLabel);
            this.m_configCtrlPanel.Controls.Add(this.m_placeHolder);
            this.m_configCtrlPanel.Controls.Add(this.m_compNameTextBox);
            this.m_configCtrlPanel.Controls.Add(this.m_destinationLabel);
            this.m_configCtrlPanel.Controls.Add(this.m_destinationComboBox);
            this.m_configCtrlPanel.Location = new System.Drawing.Point(12, 12);
            this.m_configCtrlPanel.Name = "m_configCtrlPanel";
            this.m_configCtrlPanel.Size = new System.Drawing.Size(598, 369);
            this.m_configCtrlPanel.TabIndex = 0;
            // 
            // m_itemNameTextBox
            // 
            this.m_itemNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_itemNameTextBox.Location = new System.Drawing.Point(399, 290);
            this.m_itemNameTextBox.Name = "m_itemNameTextBox";
            this.m_itemNameTextBox.Size = new System.Drawing.Size(196, 22);
            this.m_itemNameTextBox.TabIndex = 6;
            // 
            // m_pathTextBox
            // 
            this.m_pathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pathTextBox.Location = new System.Drawing.Point(12, 398);
            this.m_pathTextBox.Name = "m_pathTextBox";
            this.m_pathTextBox.Size = new System.Drawing.Size(280, 22);
            this.m_pathTextBox.TabIndex = 29;
            // 
            // m_cyEllipsisFileBrowseButton
            // 
            this.m_cyEllipsisFileBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cyEllipsisFileBrowseButton.AutoSize = true;
            this.m_cyEllipsisFileBrowseButton.Filter = CyPrjMgmtResource.String1;
            this.m_cyEllipsisFileBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cyEllipsisFileBrowseButton.Location = new System.Drawing.Point(298, 396);
            this.m_cyEllipsisFileBrowseButton.Name = "m_cyEllipsisFileBrowseButton";
            this.m_cyEllipsisFileBrowseButton.SelectedPath = CyPrjMgmtResource.String1;
            this.m_cyEllipsisFileBrowseButton.Size = new System.Drawing.Size(34, 26);
            this.m_cyEllipsisFileBrowseButton.TabIndex = 30;
            this.m_cyEllipsisFileBrowseButton.Text = "...";
            this.m_cyEllipsisFileBrowseButton.Title = CyPrjMgmtResource.String1;
            this.m_cyEllipsisFileBrowseButton.UseVisualStyleBackColor = true;
            // 
            // m_itemTypeSplitButton
            // 
            this.m_itemTypeSplitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_itemTypeSplitButton.Location = new System.Drawing.Point(392, 395);
            this.m_itemTypeSplitButton.Name = "m_itemTypeSplitButton";
            this.m_itemTypeSplitButton.Size = new System.Drawing.Size(112, 28);
            this.m_itemTypeSplitButton.TabIndex = 31;
            // 
            // CyNewBlockItemDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cyCancelButton1;
            this.ClientSize = new System.Drawing.Size(622, 435);
            this.Controls.Add(this.m_itemTypeSplitButton);
            this.Controls.Add(this.m_pathTextBox);
            this.Controls.Add(this.m_cyEllipsisFileBrowseButton);
            this.Controls.Add(this.m_configCtrlPanel);
            this.Controls.Add(this.m_line);
            this.Controls.Add(this.cyCancelButton1);
            this.MinimumSize = new System.Drawing.Size(320, 240);
            this.Name = "CyNewBlockItemDialog";
            this.Text = "Add Component Item";
            this.m_targetGroupBox.ResumeLayout(false);
            this.m_targetGroupBox.PerformLayout();
            this.m_configCtrlPanel.ResumeLayout(false);
            this.m_configCtrlPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }



        #endregion

        private System.Windows.Forms.GroupBox m_targetGroupBox;
        private System.Windows.Forms.ComboBox m_deviceComboBox;
        private System.Windows.Forms.Label m_deviceLabel;
        private System.Windows.Forms.ComboBox m_architectureComboBox;
        private System.Windows.Forms.Label m_architectureLabel;
        private System.Windows.Forms.CheckBox m_genericDeviceCheckBox;
        private System.Windows.Forms.ComboBox m_destinationComboBox;
        private System.Windows.Forms.Label m_destinationLabel;
        protected System.Windows.Forms.Label m_blockLabel;
        protected System.Windows.Forms.Label m_itemLabel;

        private System.Windows.Forms.GroupBox m_line;
        private NorleNo.Common.Base.Controls.CyCancelButton cyCancelButton1;
        private System.Windows.Forms.TextBox m_compNameTextBox;
        private System.Windows.Forms.Panel m_placeHolder;
        private System.Windows.Forms.Panel m_configCtrlPanel;
        private System.Windows.Forms.TextBox m_pathTextBox;
        private Base.Controls.CyEllipsisFileBrowseButton m_cyEllipsisFileBrowseButton;
        private Base.Controls.CySplitButton m_itemTypeSplitButton;
        private System.Windows.Forms.TextBox m_itemNameTextBox;
        private System.Windows.Forms.ComboBox m_familyComboBox;
        private System.Windows.Forms.Label m_familyLabel;
    }
}
