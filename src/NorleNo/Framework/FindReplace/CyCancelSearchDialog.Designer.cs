namespace NorleNo.Framework.FindReplace
{
    partial class CyCancelSearchDialog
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.m_nextMatchLabel = new System.Windows.Forms.Label();
            this.cyCancelButton1 = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.SuspendLayout();
            // 
            // m_nextMatchLabel
            // 
            this.m_nextMatchLabel.AutoSize = true;
            this.m_nextMatchLabel.Location = new System.Drawing.Point(71, 34);
            this.m_nextMatchLabel.Name = "m_nextMatchLabel";
            this.m_nextMatchLabel.Size = new System.Drawing.Size(0, 17);
            this.m_nextMatchLabel.TabIndex = 0;
            // 
            // cyCancelButton1
            // 
            this.cyCancelButton1.AutoSize = true;
            this.cyCancelButton1.CausesValidation = false;
            this.cyCancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cyCancelButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cyCancelButton1.Location = new System.Drawing.Point(166, 110);
            this.cyCancelButton1.Name = "cyCancelButton1";
            this.cyCancelButton1.Size = new System.Drawing.Size(100, 28);
            this.cyCancelButton1.TabIndex = 1;
            this.cyCancelButton1.Text = "Cancel";
            this.cyCancelButton1.UseVisualStyleBackColor = true;
            this.cyCancelButton1.Click += new System.EventHandler(this.cyCancelButton1_Click);
            // 
            // CyCancelSearchDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(437, 171);
            this.Controls.Add(this.cyCancelButton1);
            this.Controls.Add(this.m_nextMatchLabel);
            this.Name = "CyCancelSearchDialog";
            this.Text = "Find";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CyCancelSearchDialog_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label m_nextMatchLabel;
        private NorleNo.Common.Base.Controls.CyCancelButton cyCancelButton1;
    }
}
