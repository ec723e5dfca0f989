namespace NorleNo.Framework
{
    partial class CyFrUserInterface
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
            this.m_comboBoxLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_findLabel = new System.Windows.Forms.Label();
            this.m_findComboBox = new System.Windows.Forms.ComboBox();
            this.m_replaceComboBox = new System.Windows.Forms.ComboBox();
            this.m_replaceLabel = new System.Windows.Forms.Label();
            this.m_cyEllipsisFolderBrowseButton = new NorleNo.Common.Base.Controls.CyEllipsisFolderBrowseButton();
            this.m_findExpressionBuilderButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_replaceExpressionBuilderButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_lookInLabel = new System.Windows.Forms.Label();
            this.m_includeSubFoldersCheckBox = new System.Windows.Forms.CheckBox();
            this.m_findOptions = new NorleNo.Common.Base.Controls.CyCollapsibleGroup();
            this.m_findOptsLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_matchCaseCheckBox = new System.Windows.Forms.CheckBox();
            this.m_matchWholeWordCheckBox = new System.Windows.Forms.CheckBox();
            this.m_searchUpCheckBox = new System.Windows.Forms.CheckBox();
            this.m_searchHiddenCheckBox = new System.Windows.Forms.CheckBox();
            this.m_fileFilterComboBox = new System.Windows.Forms.ComboBox();
            this.m_useCheckBox = new System.Windows.Forms.CheckBox();
            this.m_expressionsComboBox = new System.Windows.Forms.ComboBox();
            this.m_fileFilterLabel = new System.Windows.Forms.Label();
            this.m_resultOptions = new NorleNo.Common.Base.Controls.CyCollapsibleGroup();
            this.m_listResultsLabel = new System.Windows.Forms.Label();
            this.m_windowOneRadioButton = new System.Windows.Forms.RadioButton();
            this.m_keepModifiedOpenCheckBox = new System.Windows.Forms.CheckBox();
            this.m_fileNamesCheckBox = new System.Windows.Forms.CheckBox();
            this.m_windowTwoRadioButton = new System.Windows.Forms.RadioButton();
            this.m_findNextButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_replaceButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_FindAllButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_bookmarkAllButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_skipFileButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_replaceAllButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_masterTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_secondaryButtonTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_primaryButtonFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.m_lookInComboBox = new NorleNo.Framework.FindReplace.CyFindReplaceLookinComboBox();
            this.m_comboBoxLayoutPanel.SuspendLayout();
            this.m_findOptions.SuspendLayout();
            this.m_findOptsLayoutPanel.SuspendLayout();
            this.m_resultOptions.SuspendLayout();
            this.m_masterTableLayoutPanel.SuspendLayout();
            this.m_secondaryButtonTableLayoutPanel.SuspendLayout();
            this.m_primaryButtonFlowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_comboBoxLayoutPanel
            // 
            this.m_comboBoxLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            this.m_comboBoxLayoutPanel.AutoSize = true;
            this.m_comboBoxLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_comboBoxLayoutPanel.ColumnCount = 2;
            this.m_comboBoxLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_comboBoxLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_comboBoxLayoutPanel.Controls.Add(this.m_findLabel, 0, 0);
            this.m_comboBoxLayoutPanel.Controls.Add(this.m_findComboBox, 0, 1);
            this.m_comboBoxLayoutPanel.Controls.Add(this.m_replaceComboBox, 0, 3);
            this.m_comboBoxLayoutPanel.Controls.Add(this.m_replaceLabel, 0, 2);
            this.m_comboBoxLayoutPanel.Controls.Add(this.m_lookInComboBox, 0, 5);
            this.m_comboBoxLayoutPanel.Controls.Add(this.m_cyEllipsisFolderBrowseButton, 1, 5);
            this.m_comboBoxLayoutPanel.Controls.Add(this.m_findExpressionBuilderButton, 1, 1);
            this.m_comboBoxLayoutPanel.Controls.Add(this.m_replaceExpressionBuilderButton, 1, 3);
            this.m_comboBoxLayoutPanel.Controls.Add(this.m_lookInLabel, 0, 4);
            this.m_comboBoxLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_comboBoxLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.m_comboBoxLayoutPanel.Name = "m_comboBoxLayoutPanel";
            this.m_comboBoxLayoutPanel.RowCount = 6;
            this.m_comboBoxLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_comboBoxLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_comboBoxLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_comboBoxLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_comboBoxLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_comboBoxLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_comboBoxLayoutPanel.Size = new System.Drawing.Size(290, 159);
            this.m_comboBoxLayoutPanel.TabIndex = 12;
            // 
            // m_findLabel
            // 
            this.m_findLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_findLabel.Location = new System.Drawing.Point(3, 3);
            this.m_findLabel.Margin = new System.Windows.Forms.Padding(3);
            this.m_findLabel.Name = "m_findLabel";
            this.m_findLabel.Size = new System.Drawing.Size(93, 17);
            this.m_findLabel.TabIndex = 0;
            this.m_findLabel.Text = "Find what:";
            // 
            // m_findComboBox
            // 
            this.m_findComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            this.m_findComboBox.FormattingEnabled = true;
            this.m_findComboBox.Location = new System.Drawing.Point(3, 26);
            this.m_findComboBox.Name = "m_findComboBox";
            this.m_findComboBox.Size = new System.Drawing.Size(246, 24);
            this.m_findComboBox.TabIndex = 0;
            this.m_findComboBox.TextChanged += new System.EventHandler(this.m_findComboBox_TextChanged);
            // 
            // m_replaceComboBox
            // 
            this.m_replaceComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            this.m_replaceComboBox.FormattingEnabled = true;
            this.m_replaceComboBox.Location = new System.Drawing.Point(3, 79);
            this.m_replaceComboBox.Name = "m_replaceComboBox";
            this.m_replaceComboBox.Size = new System.Drawing.Size(246, 24);
            this.m_replaceComboBox.TabIndex = 3;
            // 
            // m_replaceLabel
            // 
            this.m_replaceLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_replaceLabel.Location = new System.Drawing.Point(3, 56);
            this.m_replaceLabel.Margin = new System.Windows.Forms.Padding(3);
            this.m_replaceLabel.Name = "m_replaceLabel";
            this.m_replaceLabel.Size = new System.Drawing.Size(93, 17);
            this.m_replaceLabel.TabIndex = 2;
            this.m_replaceLabel.Text = "Replace with:";
            // 
            // m_cyEllipsisFolderBrowseButton
            // 
            this.m_cyEllipsisFolderBrowseButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.m_cyEllipsisFolderBrowseButton.AutoSize = true;
            this.m_cyEllipsisFolderBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cyEllipsisFolderBrowseButton.Location = new System.Drawing.Point(254, 131);
            this.m_cyEllipsisFolderBrowseButton.Margin = new System.Windows.Forms.Padding(2);
            this.m_cyEllipsisFolderBrowseButton.Name = "m_cyEllipsisFolderBrowseButton";
            ((NorleNo.Common.Base.Controls.CyEllipsisBrowseButton)(this.m_cyEllipsisFolderBrowseButton)).SelectedPath = "";
            this.m_cyEllipsisFolderBrowseButton.Size = new System.Drawing.Size(34, 26);
            this.m_cyEllipsisFolderBrowseButton.TabIndex = 6;
            this.m_cyEllipsisFolderBrowseButton.Text = "...";
            this.m_cyEllipsisFolderBrowseButton.UseVisualStyleBackColor = true;
            // 
            // m_findExpressionBuilderButton
            // 
            this.m_findExpressionBuilderButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.m_findExpressionBuilderButton.AutoSize = true;
            this.m_findExpressionBuilderButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_findExpressionBuilderButton.Image = global::NorleNo.Framework.Resource1.ExpressionBuilderImage;
            this.m_findExpressionBuilderButton.Location = new System.Drawing.Point(263, 25);
            this.m_findExpressionBuilderButton.Margin = new System.Windows.Forms.Padding(2);
            this.m_findExpressionBuilderButton.Name = "m_findExpressionBuilderButton";
            this.m_findExpressionBuilderButton.Size = new System.Drawing.Size(25, 26);
            this.m_findExpressionBuilderButton.TabIndex = 2;
            this.m_findExpressionBuilderButton.UseVisualStyleBackColor = true;
            this.m_findExpressionBuilderButton.Click += new System.EventHandler(this.m_findExpressionBuilderButton_Click);
            // 
            // m_replaceExpressionBuilderButton
            // 
            this.m_replaceExpressionBuilderButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.m_replaceExpressionBuilderButton.AutoSize = true;
            this.m_replaceExpressionBuilderButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_replaceExpressionBuilderButton.Image = global::NorleNo.Framework.Resource1.ExpressionBuilderImage;
            this.m_replaceExpressionBuilderButton.Location = new System.Drawing.Point(263, 78);
            this.m_replaceExpressionBuilderButton.Margin = new System.Windows.Forms.Padding(2);
            this.m_replaceExpressionBuilderButton.Name = "m_replaceExpressionBuilderButton";
            this.m_replaceExpressionBuilderButton.Size = new System.Drawing.Size(25, 26);
            this.m_replaceExpressionBuilderButton.TabIndex = 4;
            this.m_replaceExpressionBuilderButton.UseVisualStyleBackColor = true;
            this.m_replaceExpressionBuilderButton.Click += new System.EventHandler(this.m_replaceExpressionBuilderButton_Click);
            // 
            // m_lookInLabel
            // 
            this.m_lookInLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_lookInLabel.Location = new System.Drawing.Point(3, 109);
            this.m_lookInLabel.Margin = new System.Windows.Forms.Padding(3);
            this.m_lookInLabel.Name = "m_lookInLabel";
            this.m_lookInLabel.Size = new System.Drawing.Size(93, 17);
            this.m_lookInLabel.TabIndex = 4;
            this.m_lookInLabel.Text = "Look in:";
            // 
            // m_includeSubFoldersCheckBox
            // 
            this.m_includeSubFoldersCheckBox.Location = new System.Drawing.Point(3, 162);
            this.m_includeSubFoldersCheckBox.Name = "m_includeSubFoldersCheckBox";
            this.m_includeSubFoldersCheckBox.Size = new System.Drawing.Size(232, 21);
            this.m_includeSubFoldersCheckBox.TabIndex = 7;
            this.m_includeSubFoldersCheckBox.Text = "Include sub-folders";
            this.m_includeSubFoldersCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_findOptions
            // 
            this.m_findOptions.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            this.m_findOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_findOptions.Collapsed = false;
            this.m_findOptions.CollapseParentWithGroup = true;
            this.m_findOptions.Controls.Add(this.m_findOptsLayoutPanel);
            this.m_findOptions.DisplayedText = "Find options";
            this.m_findOptions.Location = new System.Drawing.Point(0, 189);
            this.m_findOptions.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.m_findOptions.MinimumSize = new System.Drawing.Size(0, 18);
            this.m_findOptions.Name = "m_findOptions";
            this.m_findOptions.Size = new System.Drawing.Size(290, 230);
            this.m_findOptions.TabIndex = 8;
            this.m_findOptions.TabStop = false;
            // 
            // m_findOptsLayoutPanel
            // 
            this.m_findOptsLayoutPanel.AutoSize = true;
            this.m_findOptsLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_findOptsLayoutPanel.ColumnCount = 1;
            this.m_findOptsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_findOptsLayoutPanel.Controls.Add(this.m_matchCaseCheckBox, 0, 0);
            this.m_findOptsLayoutPanel.Controls.Add(this.m_matchWholeWordCheckBox, 0, 1);
            this.m_findOptsLayoutPanel.Controls.Add(this.m_searchUpCheckBox, 0, 2);
            this.m_findOptsLayoutPanel.Controls.Add(this.m_searchHiddenCheckBox, 0, 3);
            this.m_findOptsLayoutPanel.Controls.Add(this.m_fileFilterComboBox, 0, 7);
            this.m_findOptsLayoutPanel.Controls.Add(this.m_useCheckBox, 0, 4);
            this.m_findOptsLayoutPanel.Controls.Add(this.m_expressionsComboBox, 0, 5);
            this.m_findOptsLayoutPanel.Controls.Add(this.m_fileFilterLabel, 0, 6);
            this.m_findOptsLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_findOptsLayoutPanel.Location = new System.Drawing.Point(3, 18);
            this.m_findOptsLayoutPanel.Name = "m_findOptsLayoutPanel";
            this.m_findOptsLayoutPanel.RowCount = 8;
            this.m_findOptsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_findOptsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_findOptsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_findOptsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_findOptsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_findOptsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_findOptsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_findOptsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_findOptsLayoutPanel.Size = new System.Drawing.Size(284, 209);
            this.m_findOptsLayoutPanel.TabIndex = 9;
            this.m_findOptsLayoutPanel.TabStop = true;
            // 
            // m_matchCaseCheckBox
            // 
            this.m_matchCaseCheckBox.Location = new System.Drawing.Point(3, 3);
            this.m_matchCaseCheckBox.Name = "m_matchCaseCheckBox";
            this.m_matchCaseCheckBox.Size = new System.Drawing.Size(221, 20);
            this.m_matchCaseCheckBox.TabIndex = 10;
            this.m_matchCaseCheckBox.Text = "Match case";
            this.m_matchCaseCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_matchWholeWordCheckBox
            // 
            this.m_matchWholeWordCheckBox.Location = new System.Drawing.Point(3, 29);
            this.m_matchWholeWordCheckBox.Name = "m_matchWholeWordCheckBox";
            this.m_matchWholeWordCheckBox.Size = new System.Drawing.Size(226, 21);
            this.m_matchWholeWordCheckBox.TabIndex = 11;
            this.m_matchWholeWordCheckBox.Text = "Match whole word";
            this.m_matchWholeWordCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_searchUpCheckBox
            // 
            this.m_searchUpCheckBox.Location = new System.Drawing.Point(3, 56);
            this.m_searchUpCheckBox.Name = "m_searchUpCheckBox";
            this.m_searchUpCheckBox.Size = new System.Drawing.Size(226, 20);
            this.m_searchUpCheckBox.TabIndex = 12;
            this.m_searchUpCheckBox.Text = "Search up";
            this.m_searchUpCheckBox.UseVisualStyleBackColor = true;
            this.m_searchUpCheckBox.Visible = false;
            // 
            // m_searchHiddenCheckBox
            // 
            this.m_searchHiddenCheckBox.Location = new System.Drawing.Point(3, 82);
            this.m_searchHiddenCheckBox.Name = "m_searchHiddenCheckBox";
            this.m_searchHiddenCheckBox.Size = new System.Drawing.Size(226, 18);
            this.m_searchHiddenCheckBox.TabIndex = 13;
            this.m_searchHiddenCheckBox.Text = "Search hidden text";
            this.m_searchHiddenCheckBox.UseVisualStyleBackColor = true;
            this.m_searchHiddenCheckBox.Visible = false;
            // 
            // m_fileFilterComboBox
            // 
            this.m_fileFilterComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_fileFilterComboBox.FormattingEnabled = true;
            this.m_fileFilterComboBox.Location = new System.Drawing.Point(3, 183);
            this.m_fileFilterComboBox.Name = "m_fileFilterComboBox";
            this.m_fileFilterComboBox.Size = new System.Drawing.Size(278, 24);
            this.m_fileFilterComboBox.TabIndex = 17;
            // 
            // m_useCheckBox
            // 
            this.m_useCheckBox.Location = new System.Drawing.Point(3, 106);
            this.m_useCheckBox.Name = "m_useCheckBox";
            this.m_useCheckBox.Size = new System.Drawing.Size(226, 21);
            this.m_useCheckBox.TabIndex = 14;
            this.m_useCheckBox.Text = "Use:";
            this.m_useCheckBox.UseVisualStyleBackColor = true;
            this.m_useCheckBox.CheckedChanged += new System.EventHandler(this.m_useCheckBox_CheckedChanged);
            // 
            // m_expressionsComboBox
            // 
            this.m_expressionsComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_expressionsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_expressionsComboBox.FormattingEnabled = true;
            this.m_expressionsComboBox.Location = new System.Drawing.Point(3, 133);
            this.m_expressionsComboBox.Name = "m_expressionsComboBox";
            this.m_expressionsComboBox.Size = new System.Drawing.Size(278, 24);
            this.m_expressionsComboBox.TabIndex = 15;
            // 
            // m_fileFilterLabel
            // 
            this.m_fileFilterLabel.Location = new System.Drawing.Point(3, 160);
            this.m_fileFilterLabel.Name = "m_fileFilterLabel";
            this.m_fileFilterLabel.Size = new System.Drawing.Size(226, 20);
            this.m_fileFilterLabel.TabIndex = 16;
            this.m_fileFilterLabel.Text = "Look at these file types:";
            // 
            // m_resultOptions
            // 
            this.m_resultOptions.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            this.m_resultOptions.Collapsed = false;
            this.m_resultOptions.CollapseParentWithGroup = true;
            this.m_resultOptions.Controls.Add(this.m_listResultsLabel);
            this.m_resultOptions.Controls.Add(this.m_windowOneRadioButton);
            this.m_resultOptions.Controls.Add(this.m_keepModifiedOpenCheckBox);
            this.m_resultOptions.Controls.Add(this.m_fileNamesCheckBox);
            this.m_resultOptions.Controls.Add(this.m_windowTwoRadioButton);
            this.m_resultOptions.DisplayedText = "Result options";
            this.m_resultOptions.Location = new System.Drawing.Point(0, 425);
            this.m_resultOptions.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.m_resultOptions.MinimumSize = new System.Drawing.Size(0, 18);
            this.m_resultOptions.Name = "m_resultOptions";
            this.m_resultOptions.Size = new System.Drawing.Size(290, 166);
            this.m_resultOptions.TabIndex = 18;
            this.m_resultOptions.TabStop = false;
            // 
            // m_listResultsLabel
            // 
            this.m_listResultsLabel.Location = new System.Drawing.Point(0, 23);
            this.m_listResultsLabel.Name = "m_listResultsLabel";
            this.m_listResultsLabel.Size = new System.Drawing.Size(95, 17);
            this.m_listResultsLabel.TabIndex = 19;
            this.m_listResultsLabel.Text = "List results in:";
            // 
            // m_windowOneRadioButton
            // 
            this.m_windowOneRadioButton.Checked = true;
            this.m_windowOneRadioButton.Location = new System.Drawing.Point(6, 43);
            this.m_windowOneRadioButton.Name = "m_windowOneRadioButton";
            this.m_windowOneRadioButton.Size = new System.Drawing.Size(163, 21);
            this.m_windowOneRadioButton.TabIndex = 20;
            this.m_windowOneRadioButton.TabStop = true;
            this.m_windowOneRadioButton.Text = "Find results 1 window";
            this.m_windowOneRadioButton.UseVisualStyleBackColor = true;
            // 
            // m_keepModifiedOpenCheckBox
            // 
            this.m_keepModifiedOpenCheckBox.Location = new System.Drawing.Point(3, 125);
            this.m_keepModifiedOpenCheckBox.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.m_keepModifiedOpenCheckBox.Name = "m_keepModifiedOpenCheckBox";
            this.m_keepModifiedOpenCheckBox.Size = new System.Drawing.Size(218, 38);
            this.m_keepModifiedOpenCheckBox.TabIndex = 23;
            this.m_keepModifiedOpenCheckBox.Text = "Keep modified files open after\r\n Replace All";
            this.m_keepModifiedOpenCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_fileNamesCheckBox
            // 
            this.m_fileNamesCheckBox.Location = new System.Drawing.Point(3, 98);
            this.m_fileNamesCheckBox.Name = "m_fileNamesCheckBox";
            this.m_fileNamesCheckBox.Size = new System.Drawing.Size(174, 21);
            this.m_fileNamesCheckBox.TabIndex = 22;
            this.m_fileNamesCheckBox.Text = "Display file names only";
            this.m_fileNamesCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_windowTwoRadioButton
            // 
            this.m_windowTwoRadioButton.Location = new System.Drawing.Point(6, 70);
            this.m_windowTwoRadioButton.Name = "m_windowTwoRadioButton";
            this.m_windowTwoRadioButton.Size = new System.Drawing.Size(163, 21);
            this.m_windowTwoRadioButton.TabIndex = 21;
            this.m_windowTwoRadioButton.TabStop = true;
            this.m_windowTwoRadioButton.Text = "Find results 2 window";
            this.m_windowTwoRadioButton.UseVisualStyleBackColor = true;
            // 
            // m_findNextButton
            // 
            this.m_findNextButton.AutoSize = true;
            this.m_findNextButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_findNextButton.Location = new System.Drawing.Point(3, 3);
            this.m_findNextButton.Name = "m_findNextButton";
            this.m_findNextButton.Size = new System.Drawing.Size(104, 26);
            this.m_findNextButton.TabIndex = 25;
            this.m_findNextButton.UseVisualStyleBackColor = true;
            this.m_findNextButton.Click += new System.EventHandler(this.findNextButton_Click);
            // 
            // m_replaceButton
            // 
            this.m_replaceButton.AutoSize = true;
            this.m_replaceButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_replaceButton.Location = new System.Drawing.Point(113, 35);
            this.m_replaceButton.Name = "m_replaceButton";
            this.m_replaceButton.Size = new System.Drawing.Size(104, 26);
            this.m_replaceButton.TabIndex = 26;
            this.m_replaceButton.UseVisualStyleBackColor = true;
            this.m_replaceButton.Click += new System.EventHandler(this.replaceButton_Click);
            // 
            // m_FindAllButton
            // 
            this.m_FindAllButton.AutoSize = true;
            this.m_FindAllButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_FindAllButton.Location = new System.Drawing.Point(3, 35);
            this.m_FindAllButton.Name = "m_FindAllButton";
            this.m_FindAllButton.Size = new System.Drawing.Size(104, 26);
            this.m_FindAllButton.TabIndex = 30;
            this.m_FindAllButton.UseVisualStyleBackColor = true;
            this.m_FindAllButton.Click += new System.EventHandler(this.m_FindAllButton_Click);
            // 
            // m_bookmarkAllButton
            // 
            this.m_bookmarkAllButton.AutoSize = true;
            this.m_bookmarkAllButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_bookmarkAllButton.Location = new System.Drawing.Point(113, 3);
            this.m_bookmarkAllButton.Name = "m_bookmarkAllButton";
            this.m_bookmarkAllButton.Size = new System.Drawing.Size(104, 26);
            this.m_bookmarkAllButton.TabIndex = 29;
            this.m_bookmarkAllButton.UseVisualStyleBackColor = true;
            this.m_bookmarkAllButton.Click += new System.EventHandler(this.m_bookmarkAllButton_Click);
            // 
            // m_skipFileButton
            // 
            this.m_skipFileButton.AutoSize = true;
            this.m_skipFileButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_skipFileButton.Location = new System.Drawing.Point(3, 3);
            this.m_skipFileButton.Name = "m_skipFileButton";
            this.m_skipFileButton.Size = new System.Drawing.Size(104, 26);
            this.m_skipFileButton.TabIndex = 28;
            this.m_skipFileButton.UseVisualStyleBackColor = true;
            this.m_skipFileButton.Click += new System.EventHandler(this.m_skipFileButton_Click);
            // 
            // m_replaceAllButton
            // 
            this.m_replaceAllButton.AutoSize = true;
            this.m_replaceAllButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_replaceAllButton.Location = new System.Drawing.Point(113, 3);
            this.m_replaceAllButton.Name = "m_replaceAllButton";
            this.m_replaceAllButton.Size = new System.Drawing.Size(104, 26);
            this.m_replaceAllButton.TabIndex = 29;
            this.m_replaceAllButton.UseVisualStyleBackColor = true;
            this.m_replaceAllButton.Click += new System.EventHandler(this.replaceAllButton_Click);
            // 
            // m_masterTableLayoutPanel
            // 
            this.m_masterTableLayoutPanel.AutoSize = true;
            this.m_masterTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_masterTableLayoutPanel.ColumnCount = 1;
            this.m_masterTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_masterTableLayoutPanel.Controls.Add(this.m_includeSubFoldersCheckBox, 0, 1);
            this.m_masterTableLayoutPanel.Controls.Add(this.m_comboBoxLayoutPanel, 0, 0);
            this.m_masterTableLayoutPanel.Controls.Add(this.m_findOptions, 0, 2);
            this.m_masterTableLayoutPanel.Controls.Add(this.m_secondaryButtonTableLayoutPanel, 0, 5);
            this.m_masterTableLayoutPanel.Controls.Add(this.m_primaryButtonFlowLayoutPanel, 0, 4);
            this.m_masterTableLayoutPanel.Controls.Add(this.m_resultOptions, 0, 3);
            this.m_masterTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_masterTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_masterTableLayoutPanel.Name = "m_masterTableLayoutPanel";
            this.m_masterTableLayoutPanel.RowCount = 6;
            this.m_masterTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_masterTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_masterTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_masterTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_masterTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_masterTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_masterTableLayoutPanel.Size = new System.Drawing.Size(290, 751);
            this.m_masterTableLayoutPanel.TabIndex = 0;
            // 
            // m_secondaryButtonTableLayoutPanel
            // 
            this.m_secondaryButtonTableLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.m_secondaryButtonTableLayoutPanel.AutoSize = true;
            this.m_secondaryButtonTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_secondaryButtonTableLayoutPanel.ColumnCount = 2;
            this.m_secondaryButtonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_secondaryButtonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_secondaryButtonTableLayoutPanel.Controls.Add(this.m_skipFileButton, 0, 0);
            this.m_secondaryButtonTableLayoutPanel.Controls.Add(this.m_replaceAllButton, 1, 0);
            this.m_secondaryButtonTableLayoutPanel.Location = new System.Drawing.Point(67, 658);
            this.m_secondaryButtonTableLayoutPanel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.m_secondaryButtonTableLayoutPanel.Name = "m_secondaryButtonTableLayoutPanel";
            this.m_secondaryButtonTableLayoutPanel.RowCount = 1;
            this.m_secondaryButtonTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_secondaryButtonTableLayoutPanel.Size = new System.Drawing.Size(220, 32);
            this.m_secondaryButtonTableLayoutPanel.TabIndex = 27;
            // 
            // m_primaryButtonFlowLayoutPanel
            // 
            this.m_primaryButtonFlowLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.m_primaryButtonFlowLayoutPanel.AutoSize = true;
            this.m_primaryButtonFlowLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_primaryButtonFlowLayoutPanel.Controls.Add(this.m_findNextButton);
            this.m_primaryButtonFlowLayoutPanel.Controls.Add(this.m_bookmarkAllButton);
            this.m_primaryButtonFlowLayoutPanel.Controls.Add(this.m_FindAllButton);
            this.m_primaryButtonFlowLayoutPanel.Controls.Add(this.m_replaceButton);
            this.m_primaryButtonFlowLayoutPanel.Location = new System.Drawing.Point(67, 594);
            this.m_primaryButtonFlowLayoutPanel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.m_primaryButtonFlowLayoutPanel.Name = "m_primaryButtonFlowLayoutPanel";
            this.m_primaryButtonFlowLayoutPanel.Size = new System.Drawing.Size(220, 64);
            this.m_primaryButtonFlowLayoutPanel.TabIndex = 24;
            // 
            // m_lookInComboBox
            // 
            this.m_lookInComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            this.m_lookInComboBox.FormattingEnabled = true;
            this.m_lookInComboBox.Location = new System.Drawing.Point(3, 132);
            this.m_lookInComboBox.Name = "m_lookInComboBox";
            this.m_lookInComboBox.Size = new System.Drawing.Size(246, 24);
            this.m_lookInComboBox.TabIndex = 5;
            this.m_lookInComboBox.SelectedValueChanged += new System.EventHandler(this.m_lookInComboBox_SelectedValueChanged);
            this.m_lookInComboBox.Validated += new System.EventHandler(this.m_lookInComboBox_Validated);
            this.m_lookInComboBox.TextChanged += new System.EventHandler(this.m_lookInComboBox_TextChanged);
            // 
            // CyFrUserInterface
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.m_masterTableLayoutPanel);
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(250, 40);
            this.Name = "CyFrUserInterface";
            this.Size = new System.Drawing.Size(290, 751);
            this.m_comboBoxLayoutPanel.ResumeLayout(false);
            this.m_comboBoxLayoutPanel.PerformLayout();
            this.m_findOptions.ResumeLayout(false);
            this.m_findOptions.PerformLayout();
            this.m_findOptsLayoutPanel.ResumeLayout(false);
            this.m_resultOptions.ResumeLayout(false);
            this.m_resultOptions.PerformLayout();
            this.m_masterTableLayoutPanel.ResumeLayout(false);
            this.m_masterTableLayoutPanel.PerformLayout();
            this.m_secondaryButtonTableLayoutPanel.ResumeLayout(false);
            this.m_secondaryButtonTableLayoutPanel.PerformLayout();
            this.m_primaryButtonFlowLayoutPanel.ResumeLayout(false);
            this.m_primaryButtonFlowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Label m_findLabel;
        private System.Windows.Forms.Label m_replaceLabel;
        private System.Windows.Forms.Label m_lookInLabel;
        private System.Windows.Forms.CheckBox m_includeSubFoldersCheckBox;

        private System.Windows.Forms.ComboBox m_findComboBox;
        private System.Windows.Forms.ComboBox m_replaceComboBox;
        private NorleNo.Framework.FindReplace.CyFindReplaceLookinComboBox m_lookInComboBox;
        private System.Windows.Forms.TableLayoutPanel m_comboBoxLayoutPanel;
        private Common.Base.Controls.CyCollapsibleGroup m_findOptions;
        private Common.Base.Controls.CyCollapsibleGroup m_resultOptions;
        private System.Windows.Forms.RadioButton m_windowTwoRadioButton;
        private System.Windows.Forms.RadioButton m_windowOneRadioButton;
        private System.Windows.Forms.Label m_listResultsLabel;
        private System.Windows.Forms.CheckBox m_keepModifiedOpenCheckBox;
        private System.Windows.Forms.CheckBox m_fileNamesCheckBox;
        private Common.Base.Controls.CyButton m_replaceAllButton;
        private Common.Base.Controls.CyButton m_findNextButton;
        private Common.Base.Controls.CyButton m_replaceButton;
        private System.Windows.Forms.TableLayoutPanel m_findOptsLayoutPanel;
        private System.Windows.Forms.ComboBox m_fileFilterComboBox;
        private System.Windows.Forms.CheckBox m_searchUpCheckBox;
        private System.Windows.Forms.CheckBox m_matchCaseCheckBox;
        private System.Windows.Forms.Label m_fileFilterLabel;
        private System.Windows.Forms.CheckBox m_matchWholeWordCheckBox;
        private System.Windows.Forms.CheckBox m_useCheckBox;
        private System.Windows.Forms.CheckBox m_searchHiddenCheckBox;
        private System.Windows.Forms.ComboBox m_expressionsComboBox;
        private NorleNo.Common.Base.Controls.CyEllipsisFolderBrowseButton m_cyEllipsisFolderBrowseButton;
        private NorleNo.Common.Base.Controls.CyButton m_replaceExpressionBuilderButton;
        private NorleNo.Common.Base.Controls.CyButton m_findExpressionBuilderButton;
        private NorleNo.Common.Base.Controls.CyButton m_skipFileButton;
        private Common.Base.Controls.CyButton m_FindAllButton;
        private Common.Base.Controls.CyButton m_bookmarkAllButton;
        private System.Windows.Forms.TableLayoutPanel m_masterTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel m_secondaryButtonTableLayoutPanel;
        private System.Windows.Forms.FlowLayoutPanel m_primaryButtonFlowLayoutPanel;
    }
}
