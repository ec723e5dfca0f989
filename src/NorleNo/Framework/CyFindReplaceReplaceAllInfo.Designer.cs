namespace NorleNo.Framework
{
    partial class CyFindReplaceReplaceAllInfo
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_replaceOccurencesLabel = new System.Windows.Forms.Label();
            this.cyOkButton1 = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_showReplaceInfoCheckbox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_replaceOccurencesLabel
            // 
            this.m_replaceOccurencesLabel.AutoSize = true;
            this.m_replaceOccurencesLabel.Location = new System.Drawing.Point(55, 25);
            this.m_replaceOccurencesLabel.Name = "m_replaceOccurencesLabel";
            this.m_replaceOccurencesLabel.Size = new System.Drawing.Size(159, 17);
            this.m_replaceOccurencesLabel.TabIndex = 0;
            this.m_replaceOccurencesLabel.Text = "occurrence(s) replaced.";
            // 
            // cyOkButton1
            // 
            this.cyOkButton1.AutoSize = true;
            this.cyOkButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cyOkButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cyOkButton1.Location = new System.Drawing.Point(160, 120);
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.Size = new System.Drawing.Size(100, 28);
            this.cyOkButton1.TabIndex = 1;
            this.cyOkButton1.Text = "OK";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            this.cyOkButton1.Click += new System.EventHandler(this.cyOkButton1_Click);
            // 
            // m_showReplaceInfoCheckbox
            // 
            this.m_showReplaceInfoCheckbox.AutoSize = true;
            this.m_showReplaceInfoCheckbox.Checked = true;
            this.m_showReplaceInfoCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_showReplaceInfoCheckbox.Location = new System.Drawing.Point(15, 170);
            this.m_showReplaceInfoCheckbox.Name = "m_showReplaceInfoCheckbox";
            this.m_showReplaceInfoCheckbox.Size = new System.Drawing.Size(196, 21);
            this.m_showReplaceInfoCheckbox.TabIndex = 2;
            this.m_showReplaceInfoCheckbox.Text = "Always show this message";
            this.m_showReplaceInfoCheckbox.UseVisualStyleBackColor = true;
            this.m_showReplaceInfoCheckbox.CheckedChanged += new System.EventHandler(this.m_showReplaceOccurrences_CheckedChanged);
            // 
            // CyFindReplaceReplaceAllInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_showReplaceInfoCheckbox);
            this.Controls.Add(this.cyOkButton1);
            this.Controls.Add(this.m_replaceOccurencesLabel);
            this.Name = "CyFindReplaceReplaceAllInfo";
            this.Size = new System.Drawing.Size(445, 205);
            this.Load += new System.EventHandler(this.CyFindReplaceReplaceAllInfo_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label m_replaceOccurencesLabel;
        private NorleNo.Common.Base.Controls.CyOkButton cyOkButton1;
        private System.Windows.Forms.CheckBox m_showReplaceInfoCheckbox;
    }
}
