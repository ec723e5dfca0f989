namespace NorleNo.Framework
{
    public partial class CyFindReplaceUserOptions : System.Windows.Forms.UserControl, ICyOptionsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        // -----------------------------------------------------------------------------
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

        private void InitializeComponent()
        {
            this.m_displayInfoCheckbox = new System.Windows.Forms.CheckBox();
            this.m_populateTextCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            //
            // m_displayInfoCheckbox
            //
            this.m_displayInfoCheckbox.AutoSize = true;
            this.m_displayInfoCheckbox.Location = new System.Drawing.Point(27, 25);
            this.m_displayInfoCheckbox.Name = "m_displayInfoCheckbox";
            this.m_displayInfoCheckbox.Size = new System.Drawing.Size(229, 21);
            this.m_displayInfoCheckbox.TabIndex = 0;
            this.m_displayInfoCheckbox.Text = "Display informational messages";
            this.m_displayInfoCheckbox.UseVisualStyleBackColor = true;
            //
            // m_populateTextCheckBox
            //
            this.m_populateTextCheckBox.AutoSize = true;
            this.m_populateTextCheckBox.Location = new System.Drawing.Point(27, 53);
            this.m_populateTextCheckBox.Name = "m_populateTextCheckBox";
            this.m_populateTextCheckBox.Size = new System.Drawing.Size(390, 21);
            this.m_populateTextCheckBox.TabIndex = 1;
            this.m_populateTextCheckBox.Text = "Automatically populate Find What with text from the editor";
            this.m_populateTextCheckBox.UseVisualStyleBackColor = true;
            //
            // CyFindReplaceUserOptions
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_populateTextCheckBox);
            this.Controls.Add(this.m_displayInfoCheckbox);
            this.Name = "CyFindReplaceUserOptions";
            this.Size = new System.Drawing.Size(440, 370);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox m_displayInfoCheckbox;
        private System.Windows.Forms.CheckBox m_populateTextCheckBox;
    }
}
