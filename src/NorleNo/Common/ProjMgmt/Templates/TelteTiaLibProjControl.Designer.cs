namespace NorleNo.Common.ProjMgmt.Templates
{
    partial class TelteTiaLibProjControl
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.m_locationLabel = new System.Windows.Forms.Label();
            this.m_prjNameLabel = new System.Windows.Forms.Label();
            this.m_wkspLabel = new System.Windows.Forms.Label();
            this.m_wkspNameLabel = new System.Windows.Forms.Label();
            this.m_locationEntry = new CyLocationEntry();
            this.m_projectNameTextBox = new CyProjectNameTextBox();
            this.m_wkspNameTextBox = new CyWorkspaceNameTextBox();
            this.m_wkspActionComboBox = new CyWkspActionComboBox();
            this.m_prjDependencyControl = new NorleNo.Common.ProjMgmt.GUI.CyPrjDependencyControl();
            this.SuspendLayout();
            // 
            // m_locationLabel
            // 
            this.m_locationLabel.AutoSize = true;
            this.m_locationLabel.Location = new System.Drawing.Point(5, 32);
            this.m_locationLabel.Name = "m_locationLabel";
            this.m_locationLabel.Size = new System.Drawing.Size(66, 17);
            this.m_locationLabel.TabIndex = 2;
            this.m_locationLabel.Text = "Location:";
            // 
            // m_prjNameLabel
            // 
            this.m_prjNameLabel.AutoSize = true;
            this.m_prjNameLabel.Location = new System.Drawing.Point(5, 4);
            this.m_prjNameLabel.Name = "m_prjNameLabel";
            this.m_prjNameLabel.Size = new System.Drawing.Size(49, 17);
            this.m_prjNameLabel.TabIndex = 0;
            this.m_prjNameLabel.Text = "Name:";
            // 
            // m_wkspLabel
            // 
            this.m_wkspLabel.AutoSize = true;
            this.m_wkspLabel.Location = new System.Drawing.Point(5, 99);
            this.m_wkspLabel.Name = "m_wkspLabel";
            this.m_wkspLabel.Size = new System.Drawing.Size(83, 17);
            this.m_wkspLabel.TabIndex = 5;
            this.m_wkspLabel.Text = "Workspace:";
            // 
            // m_wkspNameLabel
            // 
            this.m_wkspNameLabel.AutoSize = true;
            this.m_wkspNameLabel.Location = new System.Drawing.Point(5, 130);
            this.m_wkspNameLabel.Name = "m_wkspNameLabel";
            this.m_wkspNameLabel.Size = new System.Drawing.Size(124, 17);
            this.m_wkspNameLabel.TabIndex = 7;
            this.m_wkspNameLabel.Text = "Workspace Name:";
            // 
            // m_locationEntry
            // 
            this.m_locationEntry.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_locationEntry.Location = new System.Drawing.Point(147, 26);
            this.m_locationEntry.MinimumSize = new System.Drawing.Size(28, 28);
            this.m_locationEntry.Name = "m_locationEntry";
            this.m_locationEntry.ReadOnly = false;
            this.m_locationEntry.Size = new System.Drawing.Size(461, 28);
            this.m_locationEntry.TabIndex = 3;
            // 
            // m_projectNameTextBox
            // 
            this.m_projectNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_projectNameTextBox.Location = new System.Drawing.Point(147, 1);
            this.m_projectNameTextBox.Name = "m_projectNameTextBox";
            this.m_projectNameTextBox.Size = new System.Drawing.Size(409, 22);
            this.m_projectNameTextBox.TabIndex = 1;
            // 
            // m_wkspNameTextBox
            // 
            this.m_wkspNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_wkspNameTextBox.Location = new System.Drawing.Point(147, 127);
            this.m_wkspNameTextBox.Name = "m_wkspNameTextBox";
            this.m_wkspNameTextBox.Size = new System.Drawing.Size(409, 22);
            this.m_wkspNameTextBox.TabIndex = 8;
            this.m_wkspNameTextBox.TextController = null;
            // 
            // m_wkspActionComboBox
            // 
            this.m_wkspActionComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_wkspActionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_wkspActionComboBox.FormattingEnabled = true;
            this.m_wkspActionComboBox.Location = new System.Drawing.Point(147, 96);
            this.m_wkspActionComboBox.Name = "m_wkspActionComboBox";
            this.m_wkspActionComboBox.ReadOnly = false;
            this.m_wkspActionComboBox.SelectedAction = null;
            this.m_wkspActionComboBox.Size = new System.Drawing.Size(409, 24);
            this.m_wkspActionComboBox.TabIndex = 6;
            // 
            // m_prjDependencyControl
            // 
            this.m_prjDependencyControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_prjDependencyControl.BackColor = System.Drawing.SystemColors.Control;
            this.m_prjDependencyControl.Location = new System.Drawing.Point(8, 60);
            this.m_prjDependencyControl.Name = "m_prjDependencyControl";
            this.m_prjDependencyControl.Size = new System.Drawing.Size(548, 30);
            this.m_prjDependencyControl.TabIndex = 4;
            this.m_prjDependencyControl.Workspace = null;
            // 
            // TelteTiaLibProjControl
            // 
            this.Controls.Add(this.m_prjDependencyControl);
            this.Controls.Add(this.m_locationEntry);
            this.Controls.Add(this.m_locationLabel);
            this.Controls.Add(this.m_projectNameTextBox);
            this.Controls.Add(this.m_wkspNameTextBox);
            this.Controls.Add(this.m_prjNameLabel);
            this.Controls.Add(this.m_wkspActionComboBox);
            this.Controls.Add(this.m_wkspLabel);
            this.Controls.Add(this.m_wkspNameLabel);
            this.Name = "TelteTiaLibProjControl";
            this.Size = new System.Drawing.Size(608, 157);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private CyLocationEntry m_locationEntry;
        private System.Windows.Forms.Label m_locationLabel;
        private CyProjectNameTextBox m_projectNameTextBox;
        private System.Windows.Forms.Label m_prjNameLabel;
        private CyWorkspaceNameTextBox m_wkspNameTextBox;
        private CyWkspActionComboBox m_wkspActionComboBox;
        private System.Windows.Forms.Label m_wkspLabel;
        private System.Windows.Forms.Label m_wkspNameLabel;
        private NorleNo.Common.ProjMgmt.GUI.CyPrjDependencyControl m_prjDependencyControl;
    }
}
