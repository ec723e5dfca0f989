namespace NorleNo.Common.ProjMgmt.GUI
{
    partial class CyProjectArchSelectionPage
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
            this.m_projectLabel = new System.Windows.Forms.Label();
            this.m_levelLabel = new System.Windows.Forms.Label();
            this.m_projectComboBox = new System.Windows.Forms.ComboBox();
            this.m_levelComboBox = new System.Windows.Forms.ComboBox();
            this.m_levelDescription = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_projectLabel
            // 
            this.m_projectLabel.AutoSize = true;
            this.m_projectLabel.Location = new System.Drawing.Point(3, 6);
            this.m_projectLabel.Name = "m_projectLabel";
            this.m_projectLabel.Size = new System.Drawing.Size(56, 17);
            this.m_projectLabel.TabIndex = 0;
            this.m_projectLabel.Text = "Project:";
            // 
            // m_levelLabel
            // 
            this.m_levelLabel.AutoSize = true;
            this.m_levelLabel.Location = new System.Drawing.Point(3, 36);
            this.m_levelLabel.Name = "m_levelLabel";
            this.m_levelLabel.Size = new System.Drawing.Size(46, 17);
            this.m_levelLabel.TabIndex = 1;
            this.m_levelLabel.Text = "Level:";
            // 
            // m_projectComboBox
            // 
            this.m_projectComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_projectComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_projectComboBox.FormattingEnabled = true;
            this.m_projectComboBox.Location = new System.Drawing.Point(64, 3);
            this.m_projectComboBox.Name = "m_projectComboBox";
            this.m_projectComboBox.Size = new System.Drawing.Size(211, 24);
            this.m_projectComboBox.TabIndex = 2;
            this.m_projectComboBox.SelectedIndexChanged += new System.EventHandler(this.m_projectComboBox_SelectedIndexChanged);
            // 
            // m_levelComboBox
            // 
            this.m_levelComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_levelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_levelComboBox.FormattingEnabled = true;
            this.m_levelComboBox.Location = new System.Drawing.Point(64, 33);
            this.m_levelComboBox.Name = "m_levelComboBox";
            this.m_levelComboBox.Size = new System.Drawing.Size(211, 24);
            this.m_levelComboBox.TabIndex = 3;
            this.m_levelComboBox.SelectedIndexChanged += new System.EventHandler(this.m_levelComboBox_SelectedIndexChanged);
            // 
            // m_levelDescription
            // 
            this.m_levelDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_levelDescription.BackColor = System.Drawing.SystemColors.Control;
            this.m_levelDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_levelDescription.Location = new System.Drawing.Point(3, 63);
            this.m_levelDescription.Multiline = true;
            this.m_levelDescription.Name = "m_levelDescription";
            this.m_levelDescription.Size = new System.Drawing.Size(269, 79);
            this.m_levelDescription.TabIndex = 4;
            this.m_levelDescription.Text = "There is a textbox here. The text will be set later in code";
            // 
            // CyProjectArchSelectionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_levelDescription);
            this.Controls.Add(this.m_levelComboBox);
            this.Controls.Add(this.m_projectComboBox);
            this.Controls.Add(this.m_levelLabel);
            this.Controls.Add(this.m_projectLabel);
            this.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.Name = "CyProjectArchSelectionPage";
            this.Size = new System.Drawing.Size(275, 142);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private NorleNo.Common.Base.CyDictionary<string, NorleNo.Common.ProjMgmt.Model.CyPrjMgmtItem> m_projs = 
            new NorleNo.Common.Base.CyDictionary<string,NorleNo.Common.ProjMgmt.Model.CyPrjMgmtItem>(NorleNo.Common.Base.CyStringComparer.OrdinalIgnoreCase);
        private System.Windows.Forms.Label m_projectLabel;
        private System.Windows.Forms.Label m_levelLabel;
        private System.Windows.Forms.ComboBox m_projectComboBox;
        private System.Windows.Forms.ComboBox m_levelComboBox;
        private System.Windows.Forms.TextBox m_levelDescription;        
        private CyArchiverLevel m_archLevel;
    }
}
