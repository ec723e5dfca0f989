using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common
{
    partial class CyFileEditorGeneralOptions
    {
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.m_showLineNumbersCheckbox = new CheckBox();
            this.m_tabSizeLabel = new Label();
            this.m_tabSizeTextBox = new TextBox();
            this.m_tabPrefGroupBox = new GroupBox();
            this.m_softTabsCheckBox = new CheckBox();
            this.m_columnGuideLabel = new Label();
            this.m_columnGuideTextBox = new TextBox();
            this.m_enableColumnGuide = new CheckBox();
            this.m_highlightLineCheckbox = new CheckBox();
            this.m_unsavedButton = new CyButton();
            this.m_savedButton = new CyButton();
            this.groupBox1 = new GroupBox();
            this.label2 = new Label();
            this.label1 = new Label();
            this.label3 = new Label();
            this.m_fontComboBox = new ComboBox();
            this.m_tabPrefGroupBox.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_showLineNumbersCheckbox
            // 
            this.m_showLineNumbersCheckbox.AutoSize = true;
            this.m_showLineNumbersCheckbox.Location = new Point(17, 11);
            this.m_showLineNumbersCheckbox.Margin = new Padding(2);
            this.m_showLineNumbersCheckbox.Name = "m_showLineNumbersCheckbox";
            this.m_showLineNumbersCheckbox.Size = new Size(121, 17);
            this.m_showLineNumbersCheckbox.TabIndex = 0;
            this.m_showLineNumbersCheckbox.Text = "Show Line Numbers";
            this.m_showLineNumbersCheckbox.UseVisualStyleBackColor = true;
            // 
            // m_tabSizeLabel
            // 
            this.m_tabSizeLabel.AutoSize = true;
            this.m_tabSizeLabel.Location = new Point(4, 18);
            this.m_tabSizeLabel.Margin = new Padding(2, 0, 2, 0);
            this.m_tabSizeLabel.Name = "m_tabSizeLabel";
            this.m_tabSizeLabel.Size = new Size(50, 13);
            this.m_tabSizeLabel.TabIndex = 3;
            this.m_tabSizeLabel.Text = "Tab size:";
            // 
            // m_tabSizeTextBox
            // 
            this.m_tabSizeTextBox.Location = new Point(65, 15);
            this.m_tabSizeTextBox.Margin = new Padding(2);
            this.m_tabSizeTextBox.MaxLength = 6;
            this.m_tabSizeTextBox.Name = "m_tabSizeTextBox";
            this.m_tabSizeTextBox.Size = new Size(76, 20);
            this.m_tabSizeTextBox.TabIndex = 4;
            this.m_tabSizeTextBox.KeyPress += new KeyPressEventHandler(this.m_tabSizeTextBox_KeyPress);
            this.m_tabSizeTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.m_tabSizeTextBox_Validating);
            // 
            // m_tabPrefGroupBox
            // 
            this.m_tabPrefGroupBox.Controls.Add(this.m_softTabsCheckBox);
            this.m_tabPrefGroupBox.Controls.Add(this.m_tabSizeLabel);
            this.m_tabPrefGroupBox.Controls.Add(this.m_tabSizeTextBox);
            this.m_tabPrefGroupBox.Location = new Point(10, 32);
            this.m_tabPrefGroupBox.Margin = new Padding(2);
            this.m_tabPrefGroupBox.Name = "m_tabPrefGroupBox";
            this.m_tabPrefGroupBox.Padding = new Padding(2);
            this.m_tabPrefGroupBox.Size = new Size(150, 59);
            this.m_tabPrefGroupBox.TabIndex = 5;
            this.m_tabPrefGroupBox.TabStop = false;
            this.m_tabPrefGroupBox.Text = "Tab";
            // 
            // m_softTabsCheckBox
            // 
            this.m_softTabsCheckBox.AutoSize = true;
            this.m_softTabsCheckBox.Location = new Point(7, 37);
            this.m_softTabsCheckBox.Margin = new Padding(2);
            this.m_softTabsCheckBox.Name = "m_softTabsCheckBox";
            this.m_softTabsCheckBox.Size = new Size(72, 17);
            this.m_softTabsCheckBox.TabIndex = 5;
            this.m_softTabsCheckBox.Text = "Soft Tabs";
            this.m_softTabsCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_columnGuideLabel
            // 
            this.m_columnGuideLabel.AutoSize = true;
            this.m_columnGuideLabel.Location = new Point(27, 119);
            this.m_columnGuideLabel.Margin = new Padding(2, 0, 2, 0);
            this.m_columnGuideLabel.Name = "m_columnGuideLabel";
            this.m_columnGuideLabel.Size = new Size(45, 13);
            this.m_columnGuideLabel.TabIndex = 6;
            this.m_columnGuideLabel.Text = "Column:";
            // 
            // m_columnGuideTextBox
            // 
            this.m_columnGuideTextBox.Location = new Point(76, 116);
            this.m_columnGuideTextBox.Margin = new Padding(2);
            this.m_columnGuideTextBox.MaxLength = 8;
            this.m_columnGuideTextBox.Name = "m_columnGuideTextBox";
            this.m_columnGuideTextBox.Size = new Size(76, 20);
            this.m_columnGuideTextBox.TabIndex = 7;
            this.m_columnGuideTextBox.KeyPress += new KeyPressEventHandler(this.m_columnGuideTextBox_KeyPress);
            this.m_columnGuideTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.m_columnGuideTextBox_Validating);
            // 
            // m_enableColumnGuide
            // 
            this.m_enableColumnGuide.AutoSize = true;
            this.m_enableColumnGuide.Location = new Point(17, 97);
            this.m_enableColumnGuide.Margin = new Padding(2);
            this.m_enableColumnGuide.Name = "m_enableColumnGuide";
            this.m_enableColumnGuide.Size = new Size(128, 17);
            this.m_enableColumnGuide.TabIndex = 8;
            this.m_enableColumnGuide.Text = "Enable Column Guide";
            this.m_enableColumnGuide.UseVisualStyleBackColor = true;
            this.m_enableColumnGuide.CheckedChanged += new System.EventHandler(this.m_enableColumnGuide_CheckedChanged);
            // 
            // m_highlightLineCheckbox
            // 
            this.m_highlightLineCheckbox.AutoSize = true;
            this.m_highlightLineCheckbox.Location = new Point(17, 139);
            this.m_highlightLineCheckbox.Margin = new Padding(2);
            this.m_highlightLineCheckbox.Name = "m_highlightLineCheckbox";
            this.m_highlightLineCheckbox.Size = new Size(127, 17);
            this.m_highlightLineCheckbox.TabIndex = 9;
            this.m_highlightLineCheckbox.Text = "Highlight Current Line";
            this.m_highlightLineCheckbox.UseVisualStyleBackColor = true;
            // 
            // m_unsavedButton
            // 
            this.m_unsavedButton.AutoSize = true;
            this.m_unsavedButton.BackColor = Color.Yellow;
            this.m_unsavedButton.FlatStyle = FlatStyle.Flat;
            this.m_unsavedButton.Location = new Point(7, 48);
            this.m_unsavedButton.Margin = new Padding(2);
            this.m_unsavedButton.Name = "m_unsavedButton";
            this.m_unsavedButton.Size = new Size(28, 25);
            this.m_unsavedButton.TabIndex = 10;
            this.m_unsavedButton.Text = "...";
            this.m_unsavedButton.UseVisualStyleBackColor = false;
            // 
            // m_savedButton
            // 
            this.m_savedButton.AutoSize = true;
            this.m_savedButton.BackColor = Color.LightGreen;
            this.m_savedButton.FlatStyle = FlatStyle.Flat;
            this.m_savedButton.Location = new Point(7, 20);
            this.m_savedButton.Margin = new Padding(2);
            this.m_savedButton.Name = "m_savedButton";
            this.m_savedButton.Size = new Size(28, 25);
            this.m_savedButton.TabIndex = 11;
            this.m_savedButton.Text = "...";
            this.m_savedButton.UseVisualStyleBackColor = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.m_savedButton);
            this.groupBox1.Controls.Add(this.m_unsavedButton);
            this.groupBox1.Location = new Point(10, 161);
            this.groupBox1.Margin = new Padding(2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(2);
            this.groupBox1.Size = new Size(150, 81);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Line Modification Colors";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(37, 53);
            this.label2.Margin = new Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(95, 13);
            this.label2.TabIndex = 15;
            this.label2.Text = "Unsaved Changes";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(37, 25);
            this.label1.Margin = new Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(83, 13);
            this.label1.TabIndex = 14;
            this.label1.Text = "Saved Changes";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(13, 250);
            this.label3.Name = "label3";
            this.label3.Size = new Size(54, 13);
            this.label3.TabIndex = 15;
            this.label3.Text = "Font Size:";
            // 
            // m_fontComboBox
            // 
            this.m_fontComboBox.FlatStyle = FlatStyle.System;
            this.m_fontComboBox.FormattingEnabled = true;
            this.m_fontComboBox.Items.AddRange(new object[] {
            "8",
            "9",
            "10",
            "11",
            "12",
            "14",
            "16",
            "18",
            "20",
            "22",
            "24",
            "26",
            "28",
            "36",
            "48",
            "72"});
            this.m_fontComboBox.Location = new Point(73, 247);
            this.m_fontComboBox.Name = "m_fontComboBox";
            this.m_fontComboBox.Size = new Size(44, 21);
            this.m_fontComboBox.TabIndex = 16;
            // 
            // CyFileEditorGeneralOptions
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.m_fontComboBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_highlightLineCheckbox);
            this.Controls.Add(this.m_enableColumnGuide);
            this.Controls.Add(this.m_columnGuideTextBox);
            this.Controls.Add(this.m_columnGuideLabel);
            this.Controls.Add(this.m_tabPrefGroupBox);
            this.Controls.Add(this.m_showLineNumbersCheckbox);
            this.Margin = new Padding(2);
            this.Name = "CyFileEditorGeneralOptions";
            this.Size = new Size(330, 301);
            this.m_tabPrefGroupBox.ResumeLayout(false);
            this.m_tabPrefGroupBox.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private CheckBox m_showLineNumbersCheckbox;
        private Label m_tabSizeLabel;
        private TextBox m_tabSizeTextBox;
        private GroupBox m_tabPrefGroupBox;
        private Label m_columnGuideLabel;
        private TextBox m_columnGuideTextBox;
        private CheckBox m_enableColumnGuide;
        private CheckBox m_softTabsCheckBox;
        private CheckBox m_highlightLineCheckbox;
        private CyButton m_unsavedButton;
        private CyButton m_savedButton;
        private GroupBox groupBox1;
        private Label label2;
        private Label label1;
        private Label label3;
        private ComboBox m_fontComboBox;
    }
}
