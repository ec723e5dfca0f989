namespace NorleNo.Gde.Common
{
    partial class ValleRixTemplateOptions
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.m_addButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_removeButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_downButton = new System.Windows.Forms.Button();
            this.m_upButton = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // m_addButton
            // 
            this.m_addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_addButton.AutoSize = true;
            this.m_addButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_addButton.Location = new System.Drawing.Point(3, 369);
            this.m_addButton.Name = "m_addButton";
            this.m_addButton.Size = new System.Drawing.Size(100, 28);
            this.m_addButton.TabIndex = 1;
            this.m_addButton.Text = "Add ...";
            this.m_addButton.UseVisualStyleBackColor = true;
            // 
            // m_removeButton
            // 
            this.m_removeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_removeButton.AutoSize = true;
            this.m_removeButton.CausesValidation = false;
            this.m_removeButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_removeButton.Location = new System.Drawing.Point(109, 369);
            this.m_removeButton.Name = "m_removeButton";
            this.m_removeButton.Size = new System.Drawing.Size(100, 28);
            this.m_removeButton.TabIndex = 2;
            this.m_removeButton.Text = "Remove";
            this.m_removeButton.UseVisualStyleBackColor = true;
            // 
            // m_downButton
            // 
            this.m_downButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_downButton.Image = ValleRixResource.MoveDownImage;
            this.m_downButton.Location = new System.Drawing.Point(469, 369);
            this.m_downButton.Name = "m_downButton";
            this.m_downButton.Size = new System.Drawing.Size(28, 28);
            this.m_downButton.TabIndex = 3;
            this.m_downButton.UseVisualStyleBackColor = true;
            // 
            // m_upButton
            // 
            this.m_upButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_upButton.Image = ValleRixResource.MoveUpImage;
            this.m_upButton.Location = new System.Drawing.Point(435, 369);
            this.m_upButton.Name = "m_upButton";
            this.m_upButton.Size = new System.Drawing.Size(28, 28);
            this.m_upButton.TabIndex = 4;
            this.m_upButton.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.AutoScroll = true;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.CausesValidation = false;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(500, 363);
            this.panel2.TabIndex = 5;
            // 
            // ValleRixTemplateOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.m_upButton);
            this.Controls.Add(this.m_downButton);
            this.Controls.Add(this.m_removeButton);
            this.Controls.Add(this.m_addButton);
            this.MinimumSize = new System.Drawing.Size(285, 80);
            this.Name = "ValleRixTemplateOptions";
            this.Size = new System.Drawing.Size(500, 400);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private NorleNo.Common.Base.Controls.CyButton m_addButton;
        private NorleNo.Common.Base.Controls.CyButton m_removeButton;
        private System.Windows.Forms.Button m_downButton;
        private System.Windows.Forms.Button m_upButton;
        private System.Windows.Forms.Panel panel2;
    }
}
