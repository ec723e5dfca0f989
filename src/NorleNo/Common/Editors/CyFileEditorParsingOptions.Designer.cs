namespace NorleNo.Common.Editors
{
    partial class CyFileEditorParsingOptions
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_chkCompletionsSortAlphabetical = new System.Windows.Forms.CheckBox();
            this.m_chkEnableSemanticParsing = new System.Windows.Forms.CheckBox();
            this.m_chkEnableDiagnostics = new System.Windows.Forms.CheckBox();
            this.m_chkEnableAutocomplete = new System.Windows.Forms.CheckBox();
            this.m_lblCompletionTab = new System.Windows.Forms.Label();
            this.m_cboCompletionMacros = new System.Windows.Forms.ComboBox();
            this.m_chkCompletionsShowAutomatically = new System.Windows.Forms.CheckBox();
            this.m_chkCompletionsFilter = new System.Windows.Forms.CheckBox();
            this.m_chkCompletionsAnywhereInName = new System.Windows.Forms.CheckBox();
            this.m_lblCompletionMacros = new System.Windows.Forms.Label();
            this.m_cboCompletionTab = new System.Windows.Forms.ComboBox();
            this.m_minCharLabel = new System.Windows.Forms.Label();
            this.m_minCharNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.m_minCharNumericUpDown)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_chkCompletionsSortAlphabetical
            // 
            this.m_chkCompletionsSortAlphabetical.AutoSize = true;
            this.m_chkCompletionsSortAlphabetical.Location = new System.Drawing.Point(56, 106);
            this.m_chkCompletionsSortAlphabetical.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_chkCompletionsSortAlphabetical.Name = "m_chkCompletionsSortAlphabetical";
            this.m_chkCompletionsSortAlphabetical.Size = new System.Drawing.Size(146, 21);
            this.m_chkCompletionsSortAlphabetical.TabIndex = 4;
            this.m_chkCompletionsSortAlphabetical.Text = "Sort alphabetically";
            this.m_chkCompletionsSortAlphabetical.UseVisualStyleBackColor = true;
            // 
            // m_chkEnableSemanticParsing
            // 
            this.m_chkEnableSemanticParsing.AutoSize = true;
            this.m_chkEnableSemanticParsing.Location = new System.Drawing.Point(3, 2);
            this.m_chkEnableSemanticParsing.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_chkEnableSemanticParsing.Name = "m_chkEnableSemanticParsing";
            this.m_chkEnableSemanticParsing.Size = new System.Drawing.Size(296, 21);
            this.m_chkEnableSemanticParsing.TabIndex = 0;
            this.m_chkEnableSemanticParsing.Text = "Enable semantic parsing (requires restart)";
            this.m_chkEnableSemanticParsing.UseVisualStyleBackColor = true;
            // 
            // m_chkEnableDiagnostics
            // 
            this.m_chkEnableDiagnostics.AutoSize = true;
            this.m_chkEnableDiagnostics.Location = new System.Drawing.Point(29, 28);
            this.m_chkEnableDiagnostics.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_chkEnableDiagnostics.Name = "m_chkEnableDiagnostics";
            this.m_chkEnableDiagnostics.Size = new System.Drawing.Size(186, 21);
            this.m_chkEnableDiagnostics.TabIndex = 1;
            this.m_chkEnableDiagnostics.Text = "Enable inline diagnostics";
            this.m_chkEnableDiagnostics.UseVisualStyleBackColor = true;
            // 
            // m_chkEnableAutocomplete
            // 
            this.m_chkEnableAutocomplete.AutoSize = true;
            this.m_chkEnableAutocomplete.Location = new System.Drawing.Point(29, 54);
            this.m_chkEnableAutocomplete.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_chkEnableAutocomplete.Name = "m_chkEnableAutocomplete";
            this.m_chkEnableAutocomplete.Size = new System.Drawing.Size(163, 21);
            this.m_chkEnableAutocomplete.TabIndex = 2;
            this.m_chkEnableAutocomplete.Text = "Enable autocomplete";
            this.m_chkEnableAutocomplete.UseVisualStyleBackColor = true;
            // 
            // m_lblCompletionTab
            // 
            this.m_lblCompletionTab.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_lblCompletionTab.AutoSize = true;
            this.m_lblCompletionTab.Location = new System.Drawing.Point(0, 39);
            this.m_lblCompletionTab.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.m_lblCompletionTab.Name = "m_lblCompletionTab";
            this.m_lblCompletionTab.Size = new System.Drawing.Size(96, 17);
            this.m_lblCompletionTab.TabIndex = 2;
            this.m_lblCompletionTab.Text = "Tab behavior:";
            // 
            // m_cboCompletionMacros
            // 
            this.m_cboCompletionMacros.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tableLayoutPanel1.SetColumnSpan(this.m_cboCompletionMacros, 2);
            this.m_cboCompletionMacros.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboCompletionMacros.FormattingEnabled = true;
            this.m_cboCompletionMacros.Location = new System.Drawing.Point(109, 4);
            this.m_cboCompletionMacros.Margin = new System.Windows.Forms.Padding(4);
            this.m_cboCompletionMacros.Name = "m_cboCompletionMacros";
            this.m_cboCompletionMacros.Size = new System.Drawing.Size(235, 24);
            this.m_cboCompletionMacros.TabIndex = 1;
            // 
            // m_chkCompletionsShowAutomatically
            // 
            this.m_chkCompletionsShowAutomatically.AutoSize = true;
            this.m_chkCompletionsShowAutomatically.Location = new System.Drawing.Point(56, 80);
            this.m_chkCompletionsShowAutomatically.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_chkCompletionsShowAutomatically.Name = "m_chkCompletionsShowAutomatically";
            this.m_chkCompletionsShowAutomatically.Size = new System.Drawing.Size(268, 21);
            this.m_chkCompletionsShowAutomatically.TabIndex = 3;
            this.m_chkCompletionsShowAutomatically.Text = "Show completion results automatically";
            this.m_chkCompletionsShowAutomatically.UseVisualStyleBackColor = true;
            // 
            // m_chkCompletionsFilter
            // 
            this.m_chkCompletionsFilter.AutoSize = true;
            this.m_chkCompletionsFilter.Location = new System.Drawing.Point(56, 132);
            this.m_chkCompletionsFilter.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_chkCompletionsFilter.Name = "m_chkCompletionsFilter";
            this.m_chkCompletionsFilter.Size = new System.Drawing.Size(172, 21);
            this.m_chkCompletionsFilter.TabIndex = 5;
            this.m_chkCompletionsFilter.Text = "Filter unmatched items";
            this.m_chkCompletionsFilter.UseVisualStyleBackColor = true;
            // 
            // m_chkCompletionsAnywhereInName
            // 
            this.m_chkCompletionsAnywhereInName.AutoSize = true;
            this.m_chkCompletionsAnywhereInName.Location = new System.Drawing.Point(83, 158);
            this.m_chkCompletionsAnywhereInName.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_chkCompletionsAnywhereInName.Name = "m_chkCompletionsAnywhereInName";
            this.m_chkCompletionsAnywhereInName.Size = new System.Drawing.Size(246, 21);
            this.m_chkCompletionsAnywhereInName.TabIndex = 6;
            this.m_chkCompletionsAnywhereInName.Text = "Match text anywhere in completion";
            this.m_chkCompletionsAnywhereInName.UseVisualStyleBackColor = true;
            // 
            // m_lblCompletionMacros
            // 
            this.m_lblCompletionMacros.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_lblCompletionMacros.AutoSize = true;
            this.m_lblCompletionMacros.Location = new System.Drawing.Point(0, 7);
            this.m_lblCompletionMacros.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.m_lblCompletionMacros.Name = "m_lblCompletionMacros";
            this.m_lblCompletionMacros.Size = new System.Drawing.Size(101, 17);
            this.m_lblCompletionMacros.TabIndex = 0;
            this.m_lblCompletionMacros.Text = "Macro filtering:";
            // 
            // m_cboCompletionTab
            // 
            this.m_cboCompletionTab.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tableLayoutPanel1.SetColumnSpan(this.m_cboCompletionTab, 2);
            this.m_cboCompletionTab.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboCompletionTab.FormattingEnabled = true;
            this.m_cboCompletionTab.Location = new System.Drawing.Point(109, 36);
            this.m_cboCompletionTab.Margin = new System.Windows.Forms.Padding(4);
            this.m_cboCompletionTab.Name = "m_cboCompletionTab";
            this.m_cboCompletionTab.Size = new System.Drawing.Size(235, 24);
            this.m_cboCompletionTab.TabIndex = 3;
            // 
            // m_minCharLabel
            // 
            this.m_minCharLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_minCharLabel.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.m_minCharLabel, 2);
            this.m_minCharLabel.Location = new System.Drawing.Point(0, 69);
            this.m_minCharLabel.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.m_minCharLabel.Name = "m_minCharLabel";
            this.m_minCharLabel.Size = new System.Drawing.Size(260, 17);
            this.m_minCharLabel.TabIndex = 4;
            this.m_minCharLabel.Text = "Minimum characters required for pop-up:";
            // 
            // m_minCharNumericUpDown
            // 
            this.m_minCharNumericUpDown.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_minCharNumericUpDown.Location = new System.Drawing.Point(268, 67);
            this.m_minCharNumericUpDown.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.m_minCharNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_minCharNumericUpDown.Name = "m_minCharNumericUpDown";
            this.m_minCharNumericUpDown.Size = new System.Drawing.Size(77, 22);
            this.m_minCharNumericUpDown.TabIndex = 5;
            this.m_minCharNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.m_lblCompletionMacros, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_minCharNumericUpDown, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.m_cboCompletionMacros, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_minCharLabel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.m_lblCompletionTab, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.m_cboCompletionTab, 1, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(56, 184);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(348, 92);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // CyFileEditorParsingOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.m_chkCompletionsAnywhereInName);
            this.Controls.Add(this.m_chkCompletionsFilter);
            this.Controls.Add(this.m_chkCompletionsShowAutomatically);
            this.Controls.Add(this.m_chkCompletionsSortAlphabetical);
            this.Controls.Add(this.m_chkEnableSemanticParsing);
            this.Controls.Add(this.m_chkEnableDiagnostics);
            this.Controls.Add(this.m_chkEnableAutocomplete);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "CyFileEditorParsingOptions";
            this.Size = new System.Drawing.Size(568, 485);
            ((System.ComponentModel.ISupportInitialize)(this.m_minCharNumericUpDown)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox m_chkCompletionsSortAlphabetical;
        private System.Windows.Forms.CheckBox m_chkEnableSemanticParsing;
        private System.Windows.Forms.CheckBox m_chkEnableDiagnostics;
        private System.Windows.Forms.CheckBox m_chkEnableAutocomplete;
        private System.Windows.Forms.Label m_lblCompletionTab;
        private System.Windows.Forms.ComboBox m_cboCompletionMacros;
        private System.Windows.Forms.CheckBox m_chkCompletionsShowAutomatically;
        private System.Windows.Forms.CheckBox m_chkCompletionsFilter;
        private System.Windows.Forms.CheckBox m_chkCompletionsAnywhereInName;
        private System.Windows.Forms.Label m_lblCompletionMacros;
        private System.Windows.Forms.ComboBox m_cboCompletionTab;
        private System.Windows.Forms.Label m_minCharLabel;
        private System.Windows.Forms.NumericUpDown m_minCharNumericUpDown;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
