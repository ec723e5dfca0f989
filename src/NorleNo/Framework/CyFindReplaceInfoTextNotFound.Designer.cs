namespace NorleNo.Framework
{
    public partial class CyFindReplaceInfoTextNotFound : System.Windows.Forms.UserControl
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
            this.m_infoHeading = new System.Windows.Forms.Label();
            this.cyOkButton1 = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_showFindInfoCheckbox = new System.Windows.Forms.CheckBox();
            this.m_failedSearchText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_infoHeading
            // 
            this.m_infoHeading.AutoSize = true;
            this.m_infoHeading.Location = new System.Drawing.Point(55, 25);
            this.m_infoHeading.Name = "m_infoHeading";
            this.m_infoHeading.Size = new System.Drawing.Size(273, 17);
            this.m_infoHeading.TabIndex = 0;
            this.m_infoHeading.Text = "The following specified text was not found:";
            // 
            // cyOkButton1
            // 
            this.cyOkButton1.AutoSize = true;
            this.cyOkButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cyOkButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cyOkButton1.Location = new System.Drawing.Point(160, 120);
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.Size = new System.Drawing.Size(100, 28);
            this.cyOkButton1.TabIndex = 2;
            this.cyOkButton1.Text = "OK";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            this.cyOkButton1.Click += new System.EventHandler(this.cyOkButton1_Click);
            // 
            // m_showFindInfoCheckbox
            // 
            this.m_showFindInfoCheckbox.AutoSize = true;
            this.m_showFindInfoCheckbox.Checked = true;
            this.m_showFindInfoCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_showFindInfoCheckbox.Location = new System.Drawing.Point(15, 170);
            this.m_showFindInfoCheckbox.Name = "m_showFindInfoCheckbox";
            this.m_showFindInfoCheckbox.Size = new System.Drawing.Size(196, 21);
            this.m_showFindInfoCheckbox.TabIndex = 3;
            this.m_showFindInfoCheckbox.Text = "Always show this message";
            this.m_showFindInfoCheckbox.UseVisualStyleBackColor = true;
            this.m_showFindInfoCheckbox.CheckedChanged += new System.EventHandler(this.m_showMessageCheckbox_CheckedChanged);
            // 
            // m_failedSearchText
            // 
            this.m_failedSearchText.AutoSize = true;
            this.m_failedSearchText.Location = new System.Drawing.Point(54, 59);
            this.m_failedSearchText.Name = "m_failedSearchText";
            this.m_failedSearchText.Size = new System.Drawing.Size(0, 17);
            this.m_failedSearchText.TabIndex = 4;
            // 
            // CyFindReplaceInfoTextNotFound
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_failedSearchText);
            this.Controls.Add(this.m_showFindInfoCheckbox);
            this.Controls.Add(this.cyOkButton1);
            this.Controls.Add(this.m_infoHeading);
            this.Name = "CyFindReplaceInfoTextNotFound";
            this.Size = new System.Drawing.Size(445, 205);
            this.Load += new System.EventHandler(this.CyFindReplaceFindInfo_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label m_infoHeading;
        private NorleNo.Common.Base.Controls.CyOkButton cyOkButton1;
        private System.Windows.Forms.CheckBox m_showFindInfoCheckbox;
        private System.Windows.Forms.Label m_failedSearchText;
    }
}
