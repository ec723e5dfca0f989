using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.ProjMgmt.GUI
{
	partial class CyNewComponentItemDialog
	{
		private System.ComponentModel.IContainer components;

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_genericDeviceCheckBox = new System.Windows.Forms.CheckBox();
            this.m_deviceLabel = new System.Windows.Forms.Label();
            this.m_seriesLabel = new System.Windows.Forms.Label();
            this.m_seriesComboBox = new System.Windows.Forms.ComboBox();
            this.m_familyLabel = new System.Windows.Forms.Label();
            this.m_familyComboBox = new System.Windows.Forms.ComboBox();
            this.m_deviceComboBox = new System.Windows.Forms.ComboBox();
            this.m_destinationComboBox = new System.Windows.Forms.ComboBox();
            this.m_componentLabel = new System.Windows.Forms.Label();
            this.m_line = new System.Windows.Forms.GroupBox();
            this.cyCancelButton1 = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_compNameTextBox = new System.Windows.Forms.TextBox();
            this.m_configLabel = new System.Windows.Forms.Label();
            this.m_pathTextBox = new System.Windows.Forms.TextBox();
            this.m_cyEllipsisFileBrowseButton = new NorleNo.Common.Base.Controls.CyEllipsisFileBrowseButton();
            this.m_itemTypeSplitButton = new NorleNo.Common.Base.Controls.CySplitButton();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.m_panel = new System.Windows.Forms.Panel();
            this.m_destinationLabel = new System.Windows.Forms.Label();
            this.m_configurationDropDown = new System.Windows.Forms.ComboBox();
            this.m_itemLabel = new System.Windows.Forms.Label();
            this.m_itemNameTextBox = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_genericDeviceCheckBox
            // 
            this.m_genericDeviceCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_genericDeviceCheckBox.AutoSize = true;
            this.tableLayoutPanel3.SetColumnSpan(this.m_genericDeviceCheckBox, 2);
            this.m_genericDeviceCheckBox.Location = new System.Drawing.Point(3, 255);
            this.m_genericDeviceCheckBox.Name = "m_genericDeviceCheckBox";
            this.m_genericDeviceCheckBox.Size = new System.Drawing.Size(222, 21);
            this.m_genericDeviceCheckBox.TabIndex = 1;
            this.m_genericDeviceCheckBox.Text = "Target generic device";
            this.m_genericDeviceCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_deviceLabel
            // 
            this.m_deviceLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_deviceLabel.AutoSize = true;
            this.m_deviceLabel.Location = new System.Drawing.Point(3, 345);
            this.m_deviceLabel.Name = "m_deviceLabel";
            this.m_deviceLabel.Size = new System.Drawing.Size(55, 17);
            this.m_deviceLabel.TabIndex = 6;
            this.m_deviceLabel.Text = "Device:";
            // 
            // m_seriesLabel
            // 
            this.m_seriesLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_seriesLabel.AutoSize = true;
            this.m_seriesLabel.Location = new System.Drawing.Point(3, 315);
            this.m_seriesLabel.Name = "m_familyLabel";
            this.m_seriesLabel.Size = new System.Drawing.Size(52, 17);
            this.m_seriesLabel.TabIndex = 4;
            this.m_seriesLabel.Text = "Series:";
            // 
            // m_seriesComboBox
            // 
            this.m_seriesComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_seriesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_seriesComboBox.FormattingEnabled = true;
            this.m_seriesComboBox.Location = new System.Drawing.Point(97, 312);
            this.m_seriesComboBox.Name = "m_familyComboBox";
            this.m_seriesComboBox.Size = new System.Drawing.Size(128, 24);
            this.m_seriesComboBox.TabIndex = 5;
            // 
            // m_familyLabel
            // 
            this.m_familyLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_familyLabel.AutoSize = true;
            this.m_familyLabel.Location = new System.Drawing.Point(3, 285);
            this.m_familyLabel.Name = "m_architectureLabel";
            this.m_familyLabel.Size = new System.Drawing.Size(88, 17);
            this.m_familyLabel.TabIndex = 2;
            this.m_familyLabel.Text = "Family:";
            // 
            // m_familyComboBox
            // 
            this.m_familyComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_familyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_familyComboBox.FormattingEnabled = true;
            this.m_familyComboBox.Location = new System.Drawing.Point(97, 282);
            this.m_familyComboBox.Name = "m_architectureComboBox";
            this.m_familyComboBox.Size = new System.Drawing.Size(128, 24);
            this.m_familyComboBox.TabIndex = 3;
            // 
            // m_deviceComboBox
            // 
            this.m_deviceComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_deviceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_deviceComboBox.FormattingEnabled = true;
            this.m_deviceComboBox.Location = new System.Drawing.Point(97, 342);
            this.m_deviceComboBox.Name = "m_deviceComboBox";
            this.m_deviceComboBox.Size = new System.Drawing.Size(128, 24);
            this.m_deviceComboBox.TabIndex = 7;
            // 
            // m_destinationComboBox
            // 
            this.m_destinationComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_destinationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_destinationComboBox.FormattingEnabled = true;
            this.m_destinationComboBox.Location = new System.Drawing.Point(369, 342);
            this.m_destinationComboBox.Name = "m_destinationComboBox";
            this.m_destinationComboBox.Size = new System.Drawing.Size(226, 24);
            this.m_destinationComboBox.TabIndex = 15;
            // 
            // m_componentLabel
            // 
            this.m_componentLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_componentLabel.AutoSize = true;
            this.m_componentLabel.Location = new System.Drawing.Point(240, 256);
            this.m_componentLabel.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
            this.m_componentLabel.Name = "m_componentLabel";
            this.m_componentLabel.Size = new System.Drawing.Size(123, 17);
            this.m_componentLabel.TabIndex = 8;
            this.m_componentLabel.Text = "Component name:";
            // 
            // m_line
            // 
            this.m_line.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_line.Location = new System.Drawing.Point(12, 387);
            this.m_line.Name = "m_line";
            this.m_line.Size = new System.Drawing.Size(598, 2);
            this.m_line.TabIndex = 1;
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
            this.cyCancelButton1.TabIndex = 5;
            this.cyCancelButton1.Text = "Cancel";
            this.cyCancelButton1.UseVisualStyleBackColor = true;
            // 
            // m_compNameTextBox
            // 
            this.m_compNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_compNameTextBox.CausesValidation = false;
            this.m_compNameTextBox.Location = new System.Drawing.Point(369, 254);
            this.m_compNameTextBox.Name = "m_compNameTextBox";
            this.m_compNameTextBox.Size = new System.Drawing.Size(226, 22);
            this.m_compNameTextBox.TabIndex = 9;
            // 
            // m_configLabel
            // 
            this.m_configLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_configLabel.AutoSize = true;
            this.m_configLabel.Location = new System.Drawing.Point(240, 315);
            this.m_configLabel.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
            this.m_configLabel.Name = "m_configLabel";
            this.m_configLabel.Size = new System.Drawing.Size(96, 17);
            this.m_configLabel.TabIndex = 12;
            this.m_configLabel.Text = "Configuration:";
            // 
            // m_pathTextBox
            // 
            this.m_pathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pathTextBox.Location = new System.Drawing.Point(12, 398);
            this.m_pathTextBox.Name = "m_pathTextBox";
            this.m_pathTextBox.Size = new System.Drawing.Size(280, 22);
            this.m_pathTextBox.TabIndex = 2;
            // 
            // m_cyEllipsisFileBrowseButton
            // 
            this.m_cyEllipsisFileBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cyEllipsisFileBrowseButton.AutoSize = true;
            this.m_cyEllipsisFileBrowseButton.DefaultPath = null;
            this.m_cyEllipsisFileBrowseButton.Filter = CyPrjMgmtResource.String1;
            this.m_cyEllipsisFileBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cyEllipsisFileBrowseButton.Location = new System.Drawing.Point(298, 396);
            this.m_cyEllipsisFileBrowseButton.Name = "m_cyEllipsisFileBrowseButton";
            this.m_cyEllipsisFileBrowseButton.SelectedPath = CyPrjMgmtResource.String1;
            this.m_cyEllipsisFileBrowseButton.Size = new System.Drawing.Size(34, 26);
            this.m_cyEllipsisFileBrowseButton.TabIndex = 3;
            this.m_cyEllipsisFileBrowseButton.Text = "...";
            this.m_cyEllipsisFileBrowseButton.Title = CyPrjMgmtResource.String1;
            this.m_cyEllipsisFileBrowseButton.UseVisualStyleBackColor = true;
            // 
            // m_itemTypeSplitButton
            // 
            this.m_itemTypeSplitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_itemTypeSplitButton.AutoSize = true;
            this.m_itemTypeSplitButton.Location = new System.Drawing.Point(392, 395);
            this.m_itemTypeSplitButton.Name = "m_itemTypeSplitButton";
            this.m_itemTypeSplitButton.ShowImageMargin = false;
            this.m_itemTypeSplitButton.Size = new System.Drawing.Size(112, 28);
            this.m_itemTypeSplitButton.TabIndex = 4;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel3.ColumnCount = 4;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.m_familyLabel, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.m_familyComboBox, 1, 2);
            this.tableLayoutPanel3.Controls.Add(this.m_deviceLabel, 0, 4);
            this.tableLayoutPanel3.Controls.Add(this.m_seriesComboBox, 1, 3);
            this.tableLayoutPanel3.Controls.Add(this.m_deviceComboBox, 1, 4);
            this.tableLayoutPanel3.Controls.Add(this.m_seriesLabel, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.m_genericDeviceCheckBox, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.m_panel, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.m_configLabel, 2, 3);
            this.tableLayoutPanel3.Controls.Add(this.m_destinationLabel, 2, 4);
            this.tableLayoutPanel3.Controls.Add(this.m_destinationComboBox, 3, 4);
            this.tableLayoutPanel3.Controls.Add(this.m_configurationDropDown, 3, 3);
            this.tableLayoutPanel3.Controls.Add(this.m_componentLabel, 2, 1);
            this.tableLayoutPanel3.Controls.Add(this.m_itemLabel, 2, 2);
            this.tableLayoutPanel3.Controls.Add(this.m_compNameTextBox, 3, 1);
            this.tableLayoutPanel3.Controls.Add(this.m_itemNameTextBox, 3, 2);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 5;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(598, 369);
            this.tableLayoutPanel3.TabIndex = 0;
            // 
            // m_panel
            // 
            this.tableLayoutPanel3.SetColumnSpan(this.m_panel, 4);
            this.m_panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_panel.Location = new System.Drawing.Point(3, 3);
            this.m_panel.Name = "m_panel";
            this.m_panel.Size = new System.Drawing.Size(592, 245);
            this.m_panel.TabIndex = 0;
            // 
            // m_destinationLabel
            // 
            this.m_destinationLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_destinationLabel.AutoSize = true;
            this.m_destinationLabel.Location = new System.Drawing.Point(240, 345);
            this.m_destinationLabel.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
            this.m_destinationLabel.Name = "m_destinationLabel";
            this.m_destinationLabel.Size = new System.Drawing.Size(83, 17);
            this.m_destinationLabel.TabIndex = 14;
            this.m_destinationLabel.Text = "Destination:";
            // 
            // m_configurationDropDown
            // 
            this.m_configurationDropDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_configurationDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_configurationDropDown.FormattingEnabled = true;
            this.m_configurationDropDown.Items.AddRange(new object[] {
            "Debug",
            "Release",
            bothConfig});
            this.m_configurationDropDown.Location = new System.Drawing.Point(369, 312);
            this.m_configurationDropDown.Name = "m_configurationDropDown";
            this.m_configurationDropDown.Size = new System.Drawing.Size(226, 24);
            this.m_configurationDropDown.TabIndex = 13;
            // 
            // m_itemLabel
            // 
            this.m_itemLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_itemLabel.AutoSize = true;
            this.m_itemLabel.Location = new System.Drawing.Point(240, 285);
            this.m_itemLabel.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
            this.m_itemLabel.Name = "m_itemLabel";
            this.m_itemLabel.Size = new System.Drawing.Size(77, 17);
            this.m_itemLabel.TabIndex = 10;
            this.m_itemLabel.Text = "Item name:";
            // 
            // m_itemNameTextBox
            // 
            this.m_itemNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_itemNameTextBox.Location = new System.Drawing.Point(369, 283);
            this.m_itemNameTextBox.Name = "m_itemNameTextBox";
            this.m_itemNameTextBox.Size = new System.Drawing.Size(226, 22);
            this.m_itemNameTextBox.TabIndex = 11;
            // 
            // CyNewComponentItemDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cyCancelButton1;
            this.ClientSize = new System.Drawing.Size(622, 435);
            this.Controls.Add(this.tableLayoutPanel3);
            this.Controls.Add(this.m_itemTypeSplitButton);
            this.Controls.Add(this.m_pathTextBox);
            this.Controls.Add(this.m_cyEllipsisFileBrowseButton);
            this.Controls.Add(this.m_line);
            this.Controls.Add(this.cyCancelButton1);
            this.MinimumSize = new System.Drawing.Size(470, 300);
            this.Name = "CyNewComponentItemDialog";
            this.Text = "Add Component Item";
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		#endregion

        private CheckBox m_genericDeviceCheckBox;
        private Label m_deviceLabel;
        private ComboBox m_familyComboBox;
        private Label m_familyLabel;
        private Label m_seriesLabel;
        private ComboBox m_deviceComboBox;
        private ComboBox m_destinationComboBox;
        private Label m_componentLabel;
        private GroupBox m_line;
        private CyCancelButton cyCancelButton1;
        private TextBox m_compNameTextBox;
        private TextBox m_pathTextBox;
        private CyEllipsisFileBrowseButton m_cyEllipsisFileBrowseButton;
        private ComboBox m_seriesComboBox;
        private CySplitButton m_itemTypeSplitButton;
        private Label m_configLabel;
        private TableLayoutPanel tableLayoutPanel3;
        private Panel m_panel;
        private Label m_destinationLabel;
        private ComboBox m_configurationDropDown;
        private Label m_itemLabel;
        private TextBox m_itemNameTextBox;
	}
}
