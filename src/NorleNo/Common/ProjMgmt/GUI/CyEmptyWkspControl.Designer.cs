namespace NorleNo.Common.ProjMgmt.GUI
{
    partial class CyEmptyWkspControl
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
            if (disposing)
            {
                m_locationEntry.TextChangedAndIsValid -= this.m_locationEntry_TextChangedAndIsValid;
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
            this.m_nameLabel = new System.Windows.Forms.Label();
            this.m_locationLabel = new System.Windows.Forms.Label();
            this.m_wkspNameTextBox = new NorleNo.Common.ProjMgmt.GUI.CyProjectNameTextBox();
            this.m_locationEntry = new NorleNo.Common.ProjMgmt.GUI.CyLocationEntry();
            this.SuspendLayout();
            // 
            // m_nameLabel
            // 
            this.m_nameLabel.AutoSize = true;
            this.m_nameLabel.Location = new System.Drawing.Point(3, 6);
            this.m_nameLabel.Name = "m_nameLabel";
            this.m_nameLabel.Size = new System.Drawing.Size(49, 17);
            this.m_nameLabel.TabIndex = 0;
            this.m_nameLabel.Text = "Name:";
            // 
            // m_locationLabel
            // 
            this.m_locationLabel.AutoSize = true;
            this.m_locationLabel.Location = new System.Drawing.Point(3, 38);
            this.m_locationLabel.Name = "m_locationLabel";
            this.m_locationLabel.Size = new System.Drawing.Size(66, 17);
            this.m_locationLabel.TabIndex = 1;
            this.m_locationLabel.Text = "Location:";
            // 
            // m_wkspNameTextBox
            // 
            this.m_wkspNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_wkspNameTextBox.Location = new System.Drawing.Point(96, 3);
            this.m_wkspNameTextBox.Name = "m_wkspNameTextBox";
            this.m_wkspNameTextBox.Size = new System.Drawing.Size(509, 22);
            this.m_wkspNameTextBox.TabIndex = 2;
            // 
            // m_locationEntry
            // 
            this.m_locationEntry.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_locationEntry.Location = new System.Drawing.Point(96, 31);
            this.m_locationEntry.MinimumSize = new System.Drawing.Size(28, 28);
            this.m_locationEntry.Name = "m_locationEntry";
            this.m_locationEntry.ReadOnly = false;
            this.m_locationEntry.Size = new System.Drawing.Size(509, 28);
            this.m_locationEntry.TabIndex = 3;
            // 
            // CyEmptyWkspControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.Controls.Add(this.m_locationEntry);
            this.Controls.Add(this.m_wkspNameTextBox);
            this.Controls.Add(this.m_locationLabel);
            this.Controls.Add(this.m_nameLabel);
            this.Name = "CyEmptyWkspControl";
            this.Size = new System.Drawing.Size(608, 63);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label m_nameLabel;
        private System.Windows.Forms.Label m_locationLabel;
        private NorleNo.Common.ProjMgmt.GUI.CyProjectNameTextBox m_wkspNameTextBox;
        private NorleNo.Common.ProjMgmt.GUI.CyLocationEntry m_locationEntry;
    }
}
