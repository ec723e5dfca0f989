namespace NorleNo.Common.ProjMgmt.GUI
{
    partial class CyNewDesignPrjControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_wkspActionComboBox.SelectedActionChanged -= new System.EventHandler<CyWkspActionComboBox.CyWkspActionChangedEventArgs>(m_wkspActionComboBox_SelectedActionChanged);
                m_locationEntry.TextChangedAndIsValid -= new System.EventHandler(m_locationEntry_TextChangedAndIsValid);
                m_wkspNameTextBox.TextChangedAndIsValid -= new System.EventHandler(m_wkspNameTextBox_TextChangedAndIsValid);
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
            this.m_locationEntry = new NorleNo.Common.ProjMgmt.GUI.CyLocationEntry();
            this.m_locationLabel = new System.Windows.Forms.Label();
            this.m_projectNameTextBox = new NorleNo.Common.ProjMgmt.GUI.CyProjectNameTextBox();
            this.m_prjNameLabel = new System.Windows.Forms.Label();
            this.m_wkspNameTextBox = new NorleNo.Common.ProjMgmt.GUI.CyWorkspaceNameTextBox();
            this.m_schematicStyleComboBox = new NorleNo.Common.ProjMgmt.GUI.CySchematicStyleComboBox();
            this.m_deviceComboBox = new NorleNo.Common.ProjMgmt.GUI.CyDeviceComboBox();
            this.m_wkspActionComboBox = new NorleNo.Common.ProjMgmt.GUI.CyWkspActionComboBox();
            this.m_wkspLabel = new System.Windows.Forms.Label();
            this.m_wkspNameLabel = new System.Windows.Forms.Label();
            this.m_schematicStyleLabel = new System.Windows.Forms.Label();
            this.m_deviceLabel = new System.Windows.Forms.Label();
            this.m_panel = new System.Windows.Forms.Panel();
            this.m_advancedCollapsibleGroup = new NorleNo.Common.Base.Controls.CyCollapsibleGroup();
            this.m_prjVariationComboBox = new NorleNo.Common.ProjMgmt.GUI.CyVariationComboBox();
            this.m_prjVariationLabel = new System.Windows.Forms.Label();
            this.m_advancedCollapsibleGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_locationEntry
            // 
            this.m_locationEntry.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_locationEntry.Location = new System.Drawing.Point(89, 28);
            this.m_locationEntry.MinimumSize = new System.Drawing.Size(28, 28);
            this.m_locationEntry.Name = "m_locationEntry";
            this.m_locationEntry.ReadOnly = false;
            this.m_locationEntry.Size = new System.Drawing.Size(525, 28);
            this.m_locationEntry.TabIndex = 14;
            // 
            // m_locationLabel
            // 
            this.m_locationLabel.AutoSize = true;
            this.m_locationLabel.Location = new System.Drawing.Point(3, 34);
            this.m_locationLabel.Name = "m_locationLabel";
            this.m_locationLabel.Size = new System.Drawing.Size(66, 17);
            this.m_locationLabel.TabIndex = 13;
            this.m_locationLabel.Text = "Location:";
            // 
            // m_projectNameTextBox
            // 
            this.m_projectNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_projectNameTextBox.Location = new System.Drawing.Point(89, 3);
            this.m_projectNameTextBox.Name = "m_projectNameTextBox";
            this.m_projectNameTextBox.Size = new System.Drawing.Size(474, 22);
            this.m_projectNameTextBox.TabIndex = 12;
            // 
            // m_prjNameLabel
            // 
            this.m_prjNameLabel.AutoSize = true;
            this.m_prjNameLabel.Location = new System.Drawing.Point(3, 6);
            this.m_prjNameLabel.Name = "m_prjNameLabel";
            this.m_prjNameLabel.Size = new System.Drawing.Size(49, 17);
            this.m_prjNameLabel.TabIndex = 11;
            this.m_prjNameLabel.Text = "Name:";
            // 
            // m_wkspNameTextBox
            // 
            this.m_wkspNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_wkspNameTextBox.Location = new System.Drawing.Point(136, 52);
            this.m_wkspNameTextBox.Name = "m_wkspNameTextBox";
            this.m_wkspNameTextBox.Size = new System.Drawing.Size(466, 22);
            this.m_wkspNameTextBox.TabIndex = 6;
            this.m_wkspNameTextBox.TextController = null;
            // 
            // m_schematicStyleComboBox
            // 
            this.m_schematicStyleComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_schematicStyleComboBox.DisplayMember = "CompleteDisplayName";
            this.m_schematicStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_schematicStyleComboBox.FormattingEnabled = true;
            this.m_schematicStyleComboBox.Location = new System.Drawing.Point(136, 110);
            this.m_schematicStyleComboBox.Name = "m_schematicStyleComboBox";
            this.m_schematicStyleComboBox.Size = new System.Drawing.Size(466, 24);
            this.m_schematicStyleComboBox.TabIndex = 11;
            // 
            // m_deviceComboBox
            // 
            this.m_deviceComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_deviceComboBox.DisplayMember = "CanonicalName";
            this.m_deviceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_deviceComboBox.FormattingEnabled = true;
            this.m_deviceComboBox.Location = new System.Drawing.Point(136, 80);
            this.m_deviceComboBox.Name = "m_deviceComboBox";
            this.m_deviceComboBox.Size = new System.Drawing.Size(466, 24);
            this.m_deviceComboBox.TabIndex = 10;
            // 
            // m_wkspActionComboBox
            // 
            this.m_wkspActionComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_wkspActionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_wkspActionComboBox.FormattingEnabled = true;
            this.m_wkspActionComboBox.Location = new System.Drawing.Point(136, 21);
            this.m_wkspActionComboBox.Name = "m_wkspActionComboBox";
            this.m_wkspActionComboBox.ReadOnly = false;
            this.m_wkspActionComboBox.SelectedAction = null;
            this.m_wkspActionComboBox.Size = new System.Drawing.Size(466, 24);
            this.m_wkspActionComboBox.TabIndex = 5;
            // 
            // m_wkspLabel
            // 
            this.m_wkspLabel.AutoSize = true;
            this.m_wkspLabel.Location = new System.Drawing.Point(6, 24);
            this.m_wkspLabel.Name = "m_wkspLabel";
            this.m_wkspLabel.Size = new System.Drawing.Size(83, 17);
            this.m_wkspLabel.TabIndex = 3;
            this.m_wkspLabel.Text = "Workspace:";
            // 
            // m_wkspNameLabel
            // 
            this.m_wkspNameLabel.AutoSize = true;
            this.m_wkspNameLabel.Location = new System.Drawing.Point(6, 55);
            this.m_wkspNameLabel.Name = "m_wkspNameLabel";
            this.m_wkspNameLabel.Size = new System.Drawing.Size(124, 17);
            this.m_wkspNameLabel.TabIndex = 4;
            this.m_wkspNameLabel.Text = "Workspace Name:";
            // 
            // m_schematicStyleLabel
            // 
            this.m_schematicStyleLabel.AutoSize = true;
            this.m_schematicStyleLabel.Location = new System.Drawing.Point(6, 113);
            this.m_schematicStyleLabel.Name = "m_schematicStyleLabel";
            this.m_schematicStyleLabel.Size = new System.Drawing.Size(112, 17);
            this.m_schematicStyleLabel.TabIndex = 9;
            this.m_schematicStyleLabel.Text = "Sheet Template:";
            // 
            // m_deviceLabel
            // 
            this.m_deviceLabel.AutoSize = true;
            this.m_deviceLabel.Location = new System.Drawing.Point(6, 83);
            this.m_deviceLabel.Name = "m_deviceLabel";
            this.m_deviceLabel.Size = new System.Drawing.Size(55, 17);
            this.m_deviceLabel.TabIndex = 8;
            this.m_deviceLabel.Text = "Device:";
            // 
            // m_panel
            // 
            this.m_panel.Location = new System.Drawing.Point(0, 82);
            this.m_panel.Name = "m_panel";
            this.m_panel.Size = new System.Drawing.Size(608, 0);
            this.m_panel.TabIndex = 7;
            // 
            // m_advancedCollapsibleGroup
            // 
            this.m_advancedCollapsibleGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_advancedCollapsibleGroup.Collapsed = false;
            this.m_advancedCollapsibleGroup.CollapseParentWithGroup = true;
            this.m_advancedCollapsibleGroup.Controls.Add(this.m_wkspNameLabel);
            this.m_advancedCollapsibleGroup.Controls.Add(this.m_prjVariationComboBox);
            this.m_advancedCollapsibleGroup.Controls.Add(this.m_wkspActionComboBox);
            this.m_advancedCollapsibleGroup.Controls.Add(this.m_panel);
            this.m_advancedCollapsibleGroup.Controls.Add(this.m_deviceComboBox);
            this.m_advancedCollapsibleGroup.Controls.Add(this.m_prjVariationLabel);
            this.m_advancedCollapsibleGroup.Controls.Add(this.m_wkspNameTextBox);
            this.m_advancedCollapsibleGroup.Controls.Add(this.m_schematicStyleLabel);
            this.m_advancedCollapsibleGroup.Controls.Add(this.m_wkspLabel);
            this.m_advancedCollapsibleGroup.Controls.Add(this.m_deviceLabel);
            this.m_advancedCollapsibleGroup.Controls.Add(this.m_schematicStyleComboBox);
            this.m_advancedCollapsibleGroup.DisplayedText = "Advanced";
            this.m_advancedCollapsibleGroup.Location = new System.Drawing.Point(3, 62);
            this.m_advancedCollapsibleGroup.MinimumSize = new System.Drawing.Size(0, 18);
            this.m_advancedCollapsibleGroup.Name = "m_advancedCollapsibleGroup";
            this.m_advancedCollapsibleGroup.Size = new System.Drawing.Size(608, 177);
            this.m_advancedCollapsibleGroup.TabIndex = 15;
            this.m_advancedCollapsibleGroup.TabStop = false;
            // 
            // m_prjVariationComboBox
            // 
            this.m_prjVariationComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_prjVariationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_prjVariationComboBox.FormattingEnabled = true;
            this.m_prjVariationComboBox.Location = new System.Drawing.Point(136, 140);
            this.m_prjVariationComboBox.Name = "m_prjVariationComboBox";
            this.m_prjVariationComboBox.Size = new System.Drawing.Size(466, 24);
            this.m_prjVariationComboBox.TabIndex = 13;
            // 
            // m_prjVariationLabel
            // 
            this.m_prjVariationLabel.AutoSize = true;
            this.m_prjVariationLabel.Location = new System.Drawing.Point(6, 144);
            this.m_prjVariationLabel.Name = "m_prjVariationLabel";
            this.m_prjVariationLabel.Size = new System.Drawing.Size(117, 17);
            this.m_prjVariationLabel.TabIndex = 12;
            this.m_prjVariationLabel.Text = "Application Type:";
            // 
            // CyNewDesignPrjControl
            // 
            this.Controls.Add(this.m_advancedCollapsibleGroup);
            this.Controls.Add(this.m_locationEntry);
            this.Controls.Add(this.m_locationLabel);
            this.Controls.Add(this.m_projectNameTextBox);
            this.Controls.Add(this.m_prjNameLabel);
            this.Name = "CyNewDesignPrjControl";
            this.Size = new System.Drawing.Size(614, 83);
            this.m_advancedCollapsibleGroup.ResumeLayout(false);
            this.m_advancedCollapsibleGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private CyLocationEntry m_locationEntry;
        private System.Windows.Forms.Label m_locationLabel;
        private CyProjectNameTextBox m_projectNameTextBox;
        private System.Windows.Forms.Label m_prjNameLabel;
        private CyWorkspaceNameTextBox m_wkspNameTextBox;
        private CyWkspActionComboBox m_wkspActionComboBox;
        private System.Windows.Forms.Label m_wkspLabel;
        private System.Windows.Forms.Label m_wkspNameLabel;
        private System.Windows.Forms.Panel m_panel;
        private CySchematicStyleComboBox m_schematicStyleComboBox;
        private CyDeviceComboBox m_deviceComboBox;
        private System.Windows.Forms.Label m_schematicStyleLabel;
        private System.Windows.Forms.Label m_deviceLabel;
        private NorleNo.Common.Base.Controls.CyCollapsibleGroup m_advancedCollapsibleGroup;
        private System.Windows.Forms.Label m_prjVariationLabel;
        private CyVariationComboBox m_prjVariationComboBox;
    }
}
