namespace NorleNo.Framework.FindReplace
{
    partial class CyFindReplaceUserOptions
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose ( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                PerformDispose();
                components.Dispose();
            }
            base.Dispose ( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent ()
        {
            this.m_displayInfoCheckbox = new System.Windows.Forms.CheckBox();
            this.m_populateTextCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_displayInfoCheckbox
            // 
            this.m_displayInfoCheckbox.AutoSize = true;
            this.m_displayInfoCheckbox.Location = new System.Drawing.Point(5, 6);
            this.m_displayInfoCheckbox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_displayInfoCheckbox.Name = "m_displayInfoCheckbox";
            this.m_displayInfoCheckbox.Size = new System.Drawing.Size(229, 21);
            this.m_displayInfoCheckbox.TabIndex = 0;
            this.m_displayInfoCheckbox.Text = "Display informational messages";
            this.m_displayInfoCheckbox.UseVisualStyleBackColor = true;
            // 
            // m_populateTextCheckBox
            // 
            this.m_populateTextCheckBox.AutoSize = true;
            this.m_populateTextCheckBox.Location = new System.Drawing.Point(5, 34);
            this.m_populateTextCheckBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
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
            this.AutoScroll = true;
            this.Controls.Add(this.m_populateTextCheckBox);
            this.Controls.Add(this.m_displayInfoCheckbox);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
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
