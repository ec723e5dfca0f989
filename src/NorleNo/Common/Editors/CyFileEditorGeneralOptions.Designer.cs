namespace NorleNo.Common.Editors {
    partial class CyFileEditorGeneralOptions {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing) {
                PerformDispose();
            }
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            this.m_showLineNumbersCheckbox = new System.Windows.Forms.CheckBox();
            this.m_columnGuideTextBox = new System.Windows.Forms.TextBox();
            this.m_enableColumnGuide = new System.Windows.Forms.CheckBox();
            this.m_highlightLineCheckbox = new System.Windows.Forms.CheckBox();
            this.m_unsavedButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_savedButton = new NorleNo.Common.Base.Controls.CyButton();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.m_grpLines = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_grpLineModification = new System.Windows.Forms.GroupBox();
            this.m_softTabsCheckBox = new System.Windows.Forms.CheckBox();
            this.m_tabSizeLabel = new System.Windows.Forms.Label();
            this.m_tabSizeTextBox = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.m_grpLines.SuspendLayout();
            this.m_grpLineModification.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_showLineNumbersCheckbox
            // 
            this.m_showLineNumbersCheckbox.AutoSize = true;
            this.m_showLineNumbersCheckbox.Location = new System.Drawing.Point(5, 21);
            this.m_showLineNumbersCheckbox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_showLineNumbersCheckbox.Name = "m_showLineNumbersCheckbox";
            this.m_showLineNumbersCheckbox.Size = new System.Drawing.Size(149, 21);
            this.m_showLineNumbersCheckbox.TabIndex = 0;
            this.m_showLineNumbersCheckbox.Text = "Show line numbers";
            this.m_showLineNumbersCheckbox.UseVisualStyleBackColor = true;
            // 
            // m_columnGuideTextBox
            // 
            this.m_columnGuideTextBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_columnGuideTextBox.Location = new System.Drawing.Point(65, 0);
            this.m_columnGuideTextBox.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.m_columnGuideTextBox.MaxLength = 8;
            this.m_columnGuideTextBox.Name = "m_columnGuideTextBox";
            this.m_columnGuideTextBox.Size = new System.Drawing.Size(87, 22);
            this.m_columnGuideTextBox.TabIndex = 1;
            this.m_columnGuideTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_columnGuideTextBox_KeyPress);
            this.m_columnGuideTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.m_columnGuideTextBox_Validating);
            // 
            // m_enableColumnGuide
            // 
            this.m_enableColumnGuide.AutoSize = true;
            this.m_enableColumnGuide.Location = new System.Drawing.Point(5, 73);
            this.m_enableColumnGuide.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_enableColumnGuide.Name = "m_enableColumnGuide";
            this.m_enableColumnGuide.Size = new System.Drawing.Size(162, 21);
            this.m_enableColumnGuide.TabIndex = 2;
            this.m_enableColumnGuide.Text = "Enable column guide";
            this.m_enableColumnGuide.UseVisualStyleBackColor = true;
            this.m_enableColumnGuide.CheckedChanged += new System.EventHandler(this.m_enableColumnGuide_CheckedChanged);
            // 
            // m_highlightLineCheckbox
            // 
            this.m_highlightLineCheckbox.AutoSize = true;
            this.m_highlightLineCheckbox.Location = new System.Drawing.Point(5, 47);
            this.m_highlightLineCheckbox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_highlightLineCheckbox.Name = "m_highlightLineCheckbox";
            this.m_highlightLineCheckbox.Size = new System.Drawing.Size(160, 21);
            this.m_highlightLineCheckbox.TabIndex = 1;
            this.m_highlightLineCheckbox.Text = "Highlight current line";
            this.m_highlightLineCheckbox.UseVisualStyleBackColor = true;
            // 
            // m_unsavedButton
            // 
            this.m_unsavedButton.AutoSize = true;
            this.m_unsavedButton.BackColor = System.Drawing.Color.Yellow;
            this.m_unsavedButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_unsavedButton.Location = new System.Drawing.Point(7, 55);
            this.m_unsavedButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_unsavedButton.Name = "m_unsavedButton";
            this.m_unsavedButton.Size = new System.Drawing.Size(43, 36);
            this.m_unsavedButton.TabIndex = 2;
            this.m_unsavedButton.Text = "...";
            this.m_unsavedButton.UseVisualStyleBackColor = false;
            // 
            // m_savedButton
            // 
            this.m_savedButton.AutoSize = true;
            this.m_savedButton.BackColor = System.Drawing.Color.LightGreen;
            this.m_savedButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_savedButton.Location = new System.Drawing.Point(7, 22);
            this.m_savedButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_savedButton.Name = "m_savedButton";
            this.m_savedButton.Size = new System.Drawing.Size(43, 36);
            this.m_savedButton.TabIndex = 0;
            this.m_savedButton.Text = "...";
            this.m_savedButton.UseVisualStyleBackColor = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(55, 63);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(122, 17);
            this.label2.TabIndex = 3;
            this.label2.Text = "Unsaved changes";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(55, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(106, 17);
            this.label1.TabIndex = 1;
            this.label1.Text = "Saved changes";
            // 
            // m_grpLines
            // 
            this.m_grpLines.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_grpLines.Controls.Add(this.tableLayoutPanel1);
            this.m_grpLines.Controls.Add(this.m_showLineNumbersCheckbox);
            this.m_grpLines.Controls.Add(this.m_enableColumnGuide);
            this.m_grpLines.Controls.Add(this.m_highlightLineCheckbox);
            this.m_grpLines.Location = new System.Drawing.Point(3, 5);
            this.m_grpLines.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_grpLines.Name = "m_grpLines";
            this.m_grpLines.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_grpLines.Size = new System.Drawing.Size(257, 137);
            this.m_grpLines.TabIndex = 0;
            this.m_grpLines.TabStop = false;
            this.m_grpLines.Text = "Lines / Columns";
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(0, 2);
            this.label3.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(59, 17);
            this.label3.TabIndex = 0;
            this.label3.Text = "Column:";
            // 
            // m_grpLineModification
            // 
            this.m_grpLineModification.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_grpLineModification.Controls.Add(this.m_savedButton);
            this.m_grpLineModification.Controls.Add(this.label2);
            this.m_grpLineModification.Controls.Add(this.label1);
            this.m_grpLineModification.Controls.Add(this.m_unsavedButton);
            this.m_grpLineModification.Location = new System.Drawing.Point(4, 148);
            this.m_grpLineModification.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.m_grpLineModification.Name = "m_grpLineModification";
            this.m_grpLineModification.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.m_grpLineModification.Size = new System.Drawing.Size(256, 112);
            this.m_grpLineModification.TabIndex = 1;
            this.m_grpLineModification.TabStop = false;
            this.m_grpLineModification.Text = "Line modification colors";
            // 
            // m_softTabsCheckBox
            // 
            this.m_softTabsCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_softTabsCheckBox.AutoSize = true;
            this.m_softTabsCheckBox.Location = new System.Drawing.Point(167, 2);
            this.m_softTabsCheckBox.Margin = new System.Windows.Forms.Padding(20, 2, 3, 2);
            this.m_softTabsCheckBox.Name = "m_softTabsCheckBox";
            this.m_softTabsCheckBox.Size = new System.Drawing.Size(86, 21);
            this.m_softTabsCheckBox.TabIndex = 2;
            this.m_softTabsCheckBox.Text = "Soft tabs";
            this.m_softTabsCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_tabSizeLabel
            // 
            this.m_tabSizeLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_tabSizeLabel.AutoSize = true;
            this.m_tabSizeLabel.Location = new System.Drawing.Point(0, 4);
            this.m_tabSizeLabel.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.m_tabSizeLabel.Name = "m_tabSizeLabel";
            this.m_tabSizeLabel.Size = new System.Drawing.Size(66, 17);
            this.m_tabSizeLabel.TabIndex = 0;
            this.m_tabSizeLabel.Text = "Tab size:";
            // 
            // m_tabSizeTextBox
            // 
            this.m_tabSizeTextBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_tabSizeTextBox.Location = new System.Drawing.Point(72, 1);
            this.m_tabSizeTextBox.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.m_tabSizeTextBox.MaxLength = 6;
            this.m_tabSizeTextBox.Name = "m_tabSizeTextBox";
            this.m_tabSizeTextBox.Size = new System.Drawing.Size(72, 22);
            this.m_tabSizeTextBox.TabIndex = 1;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_columnGuideTextBox, 1, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(26, 95);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(155, 22);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.m_tabSizeLabel, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.m_softTabsCheckBox, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.m_tabSizeTextBox, 1, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(4, 267);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(256, 25);
            this.tableLayoutPanel2.TabIndex = 2;
            // 
            // CyFileEditorGeneralOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.m_grpLineModification);
            this.Controls.Add(this.m_grpLines);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "CyFileEditorGeneralOptions";
            this.Size = new System.Drawing.Size(568, 485);
            this.m_grpLines.ResumeLayout(false);
            this.m_grpLines.PerformLayout();
            this.m_grpLineModification.ResumeLayout(false);
            this.m_grpLineModification.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox m_showLineNumbersCheckbox;
        private System.Windows.Forms.TextBox m_columnGuideTextBox;
        private System.Windows.Forms.CheckBox m_enableColumnGuide;
        private System.Windows.Forms.CheckBox m_highlightLineCheckbox;
        private NorleNo.Common.Base.Controls.CyButton m_unsavedButton;
        private NorleNo.Common.Base.Controls.CyButton m_savedButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox m_grpLines;
        private System.Windows.Forms.CheckBox m_softTabsCheckBox;
        private System.Windows.Forms.Label m_tabSizeLabel;
        private System.Windows.Forms.TextBox m_tabSizeTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox m_grpLineModification;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    }
}
