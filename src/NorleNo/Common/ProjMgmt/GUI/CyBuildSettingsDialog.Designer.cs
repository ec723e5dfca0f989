namespace NorleNo.Common.ProjMgmt.GUI
{
    partial class CyBuildSettingsDialog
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
            RemoveEvents();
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cyOkButton1 = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_toolchainComboBox = new System.Windows.Forms.ComboBox();
            this.m_configComboBox = new System.Windows.Forms.ComboBox();
            this.m_toolchainLabel = new System.Windows.Forms.Label();
            this.m_configLabel = new System.Windows.Forms.Label();
            this.m_treeView = new NorleNo.Common.Base.Controls.CyTreeView();
            this.m_propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.cyCancelButton1 = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_cyButtonApply = new NorleNo.Common.Base.Controls.CyButton();
            this.m_cmdLineTextBox = new System.Windows.Forms.TextBox();
            this.m_splitter1 = new System.Windows.Forms.SplitContainer();
            this.m_splitter2 = new System.Windows.Forms.SplitContainer();
            this.m_processorTypeLabel = new System.Windows.Forms.Label();
            this.m_processorPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.m_splitter1)).BeginInit();
            this.m_splitter1.Panel1.SuspendLayout();
            this.m_splitter1.Panel2.SuspendLayout();
            this.m_splitter1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_splitter2)).BeginInit();
            this.m_splitter2.Panel1.SuspendLayout();
            this.m_splitter2.Panel2.SuspendLayout();
            this.m_splitter2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(12, 505);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(758, 2);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // cyOkButton1
            // 
            this.cyOkButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cyOkButton1.AutoSize = true;
            this.cyOkButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cyOkButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cyOkButton1.Location = new System.Drawing.Point(458, 513);
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.Size = new System.Drawing.Size(100, 28);
            this.cyOkButton1.TabIndex = 1;
            this.cyOkButton1.Text = "OK";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            // 
            // m_toolchainComboBox
            // 
            this.m_toolchainComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_toolchainComboBox.FormattingEnabled = true;
            this.m_toolchainComboBox.Location = new System.Drawing.Point(114, 36);
            this.m_toolchainComboBox.MinimumSize = new System.Drawing.Size(176, 0);
            this.m_toolchainComboBox.Name = "m_toolchainComboBox";
            this.m_toolchainComboBox.Size = new System.Drawing.Size(261, 24);
            this.m_toolchainComboBox.TabIndex = 11;
            // 
            // m_configComboBox
            // 
            this.m_configComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_configComboBox.FormattingEnabled = true;
            this.m_configComboBox.Location = new System.Drawing.Point(114, 6);
            this.m_configComboBox.Name = "m_configComboBox";
            this.m_configComboBox.Size = new System.Drawing.Size(261, 24);
            this.m_configComboBox.TabIndex = 10;
            // 
            // m_toolchainLabel
            // 
            this.m_toolchainLabel.AutoSize = true;
            this.m_toolchainLabel.Location = new System.Drawing.Point(12, 39);
            this.m_toolchainLabel.Name = "m_toolchainLabel";
            this.m_toolchainLabel.Size = new System.Drawing.Size(74, 17);
            this.m_toolchainLabel.TabIndex = 9;
            this.m_toolchainLabel.Text = "Toolchain:";
            // 
            // m_configLabel
            // 
            this.m_configLabel.AutoSize = true;
            this.m_configLabel.Location = new System.Drawing.Point(12, 9);
            this.m_configLabel.Name = "m_configLabel";
            this.m_configLabel.Size = new System.Drawing.Size(96, 17);
            this.m_configLabel.TabIndex = 8;
            this.m_configLabel.Text = "Configuration:";
            // 
            // m_treeView
            // 
            this.m_treeView.BackColor = System.Drawing.SystemColors.Window;
            this.m_treeView.CheckBoxes = NorleNo.Common.Base.Controls.CyTreeView.CheckBoxDisplay.None;
            this.m_treeView.CyTreeViewNodeSorter = null;
            this.m_treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_treeView.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_treeView.ForeColor = System.Drawing.SystemColors.WindowText;
            this.m_treeView.FullRowSelect = false;
            this.m_treeView.HideSelection = true;
            this.m_treeView.HotTracking = false;
            this.m_treeView.HotTrackingFont = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Underline);
            this.m_treeView.HotTrackingForeColor = System.Drawing.SystemColors.HotTrack;
            this.m_treeView.ImageIndex = -1;
            this.m_treeView.ImageKey = null;
            this.m_treeView.ImageList = new NorleNo.Common.Base.Controls.CyTableViewBase.CyImageList() {
        ImageSize = new System.Drawing.Size(16, 16),
    };    
            this.m_treeView.Indent = 19;
            this.m_treeView.ItemHeight = 18;
            this.m_treeView.LineColor = System.Drawing.SystemColors.GrayText;
            this.m_treeView.Location = new System.Drawing.Point(0, 0);
            this.m_treeView.Name = "m_treeView";
            this.m_treeView.PathSeperator = "\\";
            this.m_treeView.Scrollable = true;
            this.m_treeView.SelectedNode = null;
            this.m_treeView.ShowHorizontalScrollBar = true;
            this.m_treeView.ShowLines = true;
            this.m_treeView.ShowNodeToolTips = false;
            this.m_treeView.ShowPlusMinus = true;
            this.m_treeView.ShowRootLines = true;
            this.m_treeView.Size = new System.Drawing.Size(229, 433);
            this.m_treeView.Sorted = false;
            this.m_treeView.TabIndex = 12;
            this.m_treeView.TabStop = false;
            this.m_treeView.TopNode = null;
            // 
            // m_propertyGrid
            // 
            this.m_propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_propertyGrid.Location = new System.Drawing.Point(0, 0);
            this.m_propertyGrid.Name = "m_propertyGrid";
            this.m_propertyGrid.Size = new System.Drawing.Size(527, 326);
            this.m_propertyGrid.TabIndex = 13;
            this.m_propertyGrid.Tag = "";
            this.m_propertyGrid.ToolbarVisible = false;
            // 
            // cyCancelButton1
            // 
            this.cyCancelButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cyCancelButton1.AutoSize = true;
            this.cyCancelButton1.CausesValidation = false;
            this.cyCancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cyCancelButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cyCancelButton1.Location = new System.Drawing.Point(670, 513);
            this.cyCancelButton1.Name = "cyCancelButton1";
            this.cyCancelButton1.Size = new System.Drawing.Size(100, 28);
            this.cyCancelButton1.TabIndex = 14;
            this.cyCancelButton1.Text = "Cancel";
            this.cyCancelButton1.UseVisualStyleBackColor = true;
            // 
            // m_cyButtonApply
            // 
            this.m_cyButtonApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cyButtonApply.AutoSize = true;
            this.m_cyButtonApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cyButtonApply.Location = new System.Drawing.Point(564, 513);
            this.m_cyButtonApply.Name = "m_cyButtonApply";
            this.m_cyButtonApply.Size = new System.Drawing.Size(100, 28);
            this.m_cyButtonApply.TabIndex = 15;
            this.m_cyButtonApply.Text = "Apply";
            this.m_cyButtonApply.UseVisualStyleBackColor = true;
            // 
            // m_cmdLineTextBox
            // 
            this.m_cmdLineTextBox.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.m_cmdLineTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_cmdLineTextBox.Location = new System.Drawing.Point(0, 0);
            this.m_cmdLineTextBox.Multiline = true;
            this.m_cmdLineTextBox.Name = "m_cmdLineTextBox";
            this.m_cmdLineTextBox.ReadOnly = true;
            this.m_cmdLineTextBox.Size = new System.Drawing.Size(527, 103);
            this.m_cmdLineTextBox.TabIndex = 16;
            // 
            // m_splitter1
            // 
            this.m_splitter1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_splitter1.Location = new System.Drawing.Point(10, 66);
            this.m_splitter1.Name = "m_splitter1";
            // 
            // m_splitter1.Panel1
            // 
            this.m_splitter1.Panel1.Controls.Add(this.m_treeView);
            // 
            // m_splitter1.Panel2
            // 
            this.m_splitter1.Panel2.Controls.Add(this.m_splitter2);
            this.m_splitter1.Size = new System.Drawing.Size(760, 433);
            this.m_splitter1.SplitterDistance = 229;
            this.m_splitter1.TabIndex = 19;
            // 
            // m_splitter2
            // 
            this.m_splitter2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_splitter2.Location = new System.Drawing.Point(0, 0);
            this.m_splitter2.Name = "m_splitter2";
            this.m_splitter2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // m_splitter2.Panel1
            // 
            this.m_splitter2.Panel1.Controls.Add(this.m_propertyGrid);
            // 
            // m_splitter2.Panel2
            // 
            this.m_splitter2.Panel2.Controls.Add(this.m_cmdLineTextBox);
            this.m_splitter2.Size = new System.Drawing.Size(527, 433);
            this.m_splitter2.SplitterDistance = 326;
            this.m_splitter2.TabIndex = 0;
            // 
            // m_processorTypeLabel
            // 
            this.m_processorTypeLabel.AutoSize = true;
            this.m_processorTypeLabel.Location = new System.Drawing.Point(381, 9);
            this.m_processorTypeLabel.Name = "m_processorTypeLabel";
            this.m_processorTypeLabel.Size = new System.Drawing.Size(83, 17);
            this.m_processorTypeLabel.TabIndex = 20;
            this.m_processorTypeLabel.Text = "Processors:";
            // 
            // m_processorPanel
            // 
            this.m_processorPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_processorPanel.Location = new System.Drawing.Point(470, 6);
            this.m_processorPanel.Name = "m_processorPanel";
            this.m_processorPanel.Size = new System.Drawing.Size(300, 24);
            this.m_processorPanel.TabIndex = 21;
            // 
            // CyBuildSettingsDialog
            // 
            this.AcceptButton = this.cyOkButton1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cyCancelButton1;
            this.ClientSize = new System.Drawing.Size(782, 555);
            this.Controls.Add(this.m_processorPanel);
            this.Controls.Add(this.m_processorTypeLabel);
            this.Controls.Add(this.m_splitter1);
            this.Controls.Add(this.m_cyButtonApply);
            this.Controls.Add(this.cyCancelButton1);
            this.Controls.Add(this.cyOkButton1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_toolchainComboBox);
            this.Controls.Add(this.m_configComboBox);
            this.Controls.Add(this.m_toolchainLabel);
            this.Controls.Add(this.m_configLabel);
            this.MinimumSize = new System.Drawing.Size(509, 300);
            this.Name = "CyBuildSettingsDialog";
            this.Text = "Build Settings";
            this.m_splitter1.Panel1.ResumeLayout(false);
            this.m_splitter1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_splitter1)).EndInit();
            this.m_splitter1.ResumeLayout(false);
            this.m_splitter2.Panel1.ResumeLayout(false);
            this.m_splitter2.Panel2.ResumeLayout(false);
            this.m_splitter2.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_splitter2)).EndInit();
            this.m_splitter2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private NorleNo.Common.Base.Controls.CyOkButton cyOkButton1;
        private System.Windows.Forms.ComboBox m_toolchainComboBox;
        private System.Windows.Forms.ComboBox m_configComboBox;
        private System.Windows.Forms.Label m_toolchainLabel;
        private System.Windows.Forms.Label m_configLabel;
        private Base.Controls.CyTreeView m_treeView;
        private System.Windows.Forms.PropertyGrid m_propertyGrid;
        private NorleNo.Common.Base.Controls.CyCancelButton cyCancelButton1;
        private Base.Controls.CyButton m_cyButtonApply;
        private System.Windows.Forms.TextBox m_cmdLineTextBox;
        private System.Windows.Forms.SplitContainer m_splitter1;
        private System.Windows.Forms.SplitContainer m_splitter2;
        private System.Windows.Forms.Label m_processorTypeLabel;
        private System.Windows.Forms.Panel m_processorPanel;
    }
}
