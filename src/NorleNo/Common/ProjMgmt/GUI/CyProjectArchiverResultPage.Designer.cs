namespace NorleNo.Common.ProjMgmt.GUI
{
    partial class CyProjectArchiverResultPage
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
            this.m_successLabel = new System.Windows.Forms.Label();
            this.m_typeLabel = new System.Windows.Forms.Label();
            this.m_pathTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_successLabel
            // 
            this.m_successLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_successLabel.AutoSize = true;
            this.m_successLabel.Location = new System.Drawing.Point(97, 12);
            this.m_successLabel.Name = "m_successLabel";
            this.m_successLabel.Size = new System.Drawing.Size(112, 17);
            this.m_successLabel.TabIndex = 0;
            this.m_successLabel.Text = "Text set in code.";
            // 
            // m_typeLabel
            // 
            this.m_typeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_typeLabel.AutoSize = true;
            this.m_typeLabel.Location = new System.Drawing.Point(3, 47);
            this.m_typeLabel.Name = "m_typeLabel";
            this.m_typeLabel.Size = new System.Drawing.Size(112, 17);
            this.m_typeLabel.TabIndex = 1;
            this.m_typeLabel.Text = "Text set in code.";
            // 
            // m_pathTextBox
            // 
            this.m_pathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pathTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.m_pathTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_pathTextBox.Location = new System.Drawing.Point(6, 67);
            this.m_pathTextBox.Multiline = true;
            this.m_pathTextBox.Name = "m_pathTextBox";
            this.m_pathTextBox.ReadOnly = true;
            this.m_pathTextBox.Size = new System.Drawing.Size(298, 93);
            this.m_pathTextBox.TabIndex = 3;
            this.m_pathTextBox.Text = "Text set in code.";
            // 
            // CyProjectArchiverResultPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_pathTextBox);
            this.Controls.Add(this.m_typeLabel);
            this.Controls.Add(this.m_successLabel);
            this.Name = "CyProjectArchiverResultPage";
            this.Size = new System.Drawing.Size(307, 163);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label m_successLabel;
        private System.Windows.Forms.Label m_typeLabel;
        private System.Windows.Forms.TextBox m_pathTextBox;
    }
}
