namespace NorleNo.Gde.Symbol.Symbolwizard
{
    partial class CySymbolWizard
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_okButton = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_cancelButton = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_deleteButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_terminalProperties = new System.Windows.Forms.Panel();
            this.m_symbolPreview = new System.Windows.Forms.Panel();
            this.m_moveUpButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_moveDownButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_colorSplitButton = new NorleNo.Common.Base.Controls.CySplitButton();
            this.label1 = new System.Windows.Forms.Label();
            this.m_paramLabelTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(12, 389);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(598, 2);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            // 
            // m_okButton
            // 
            this.m_okButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_okButton.AutoSize = true;
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_okButton.Location = new System.Drawing.Point(404, 397);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new System.Drawing.Size(100, 28);
            this.m_okButton.TabIndex = 10;
            this.m_okButton.Text = "OK";
            this.m_okButton.UseVisualStyleBackColor = true;
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cancelButton.AutoSize = true;
            this.m_cancelButton.CausesValidation = false;
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cancelButton.Location = new System.Drawing.Point(510, 397);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(100, 28);
            this.m_cancelButton.TabIndex = 11;
            this.m_cancelButton.Text = "Cancel";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            // 
            // m_deleteButton
            // 
            this.m_deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_deleteButton.AutoSize = true;
            this.m_deleteButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_deleteButton.Image = global::NorleNo.Gde.ValleRixResource.DeleteImage;
            this.m_deleteButton.Location = new System.Drawing.Point(12, 355);
            this.m_deleteButton.Name = "m_deleteButton";
            this.m_deleteButton.Size = new System.Drawing.Size(28, 28);
            this.m_deleteButton.TabIndex = 1;
            this.m_deleteButton.UseVisualStyleBackColor = true;
            // 
            // m_terminalProperties
            // 
            this.m_terminalProperties.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_terminalProperties.Location = new System.Drawing.Point(12, 12);
            this.m_terminalProperties.Name = "m_terminalProperties";
            this.m_terminalProperties.Size = new System.Drawing.Size(302, 337);
            this.m_terminalProperties.TabIndex = 0;
            // 
            // m_symbolPreview
            // 
            this.m_symbolPreview.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_symbolPreview.Location = new System.Drawing.Point(331, 43);
            this.m_symbolPreview.Name = "m_symbolPreview";
            this.m_symbolPreview.Size = new System.Drawing.Size(279, 340);
            this.m_symbolPreview.TabIndex = 8;
            // 
            // m_moveUpButton
            // 
            this.m_moveUpButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_moveUpButton.AutoSize = true;
            this.m_moveUpButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_moveUpButton.Image = global::NorleNo.Gde.ValleRixResource.MoveUpImage;
            this.m_moveUpButton.Location = new System.Drawing.Point(46, 355);
            this.m_moveUpButton.Name = "m_moveUpButton";
            this.m_moveUpButton.Size = new System.Drawing.Size(28, 28);
            this.m_moveUpButton.TabIndex = 2;
            this.m_moveUpButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_moveUpButton.UseVisualStyleBackColor = true;
            // 
            // m_moveDownButton
            // 
            this.m_moveDownButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_moveDownButton.AutoSize = true;
            this.m_moveDownButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_moveDownButton.Image = global::NorleNo.Gde.ValleRixResource.MoveDownImage;
            this.m_moveDownButton.Location = new System.Drawing.Point(80, 355);
            this.m_moveDownButton.Name = "m_moveDownButton";
            this.m_moveDownButton.Size = new System.Drawing.Size(28, 28);
            this.m_moveDownButton.TabIndex = 3;
            this.m_moveDownButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_moveDownButton.UseVisualStyleBackColor = true;
            // 
            // m_colorSplitButton
            // 
            this.m_colorSplitButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_colorSplitButton.AutoSize = true;
            this.m_colorSplitButton.Location = new System.Drawing.Point(272, 355);
            this.m_colorSplitButton.Name = "m_colorSplitButton";
            this.m_colorSplitButton.ShowImageMargin = false;
            this.m_colorSplitButton.Size = new System.Drawing.Size(42, 28);
            this.m_colorSplitButton.TabIndex = 5;
            this.m_colorSplitButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(192, 361);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 17);
            this.label1.TabIndex = 4;
            this.label1.Text = "Title color:";
            // 
            // m_paramLabelTextBox
            // 
            this.m_paramLabelTextBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_paramLabelTextBox.Location = new System.Drawing.Point(426, 15);
            this.m_paramLabelTextBox.Name = "m_paramLabelTextBox";
            this.m_paramLabelTextBox.Size = new System.Drawing.Size(184, 22);
            this.m_paramLabelTextBox.TabIndex = 7;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(328, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(92, 17);
            this.label2.TabIndex = 6;
            this.label2.Text = "Symbol label:";
            // 
            // CySymbolWizard
            // 
            this.AcceptButton = this.m_okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.ClientSize = new System.Drawing.Size(622, 435);
            this.Controls.Add(this.m_colorSplitButton);
            this.Controls.Add(this.m_terminalProperties);
            this.Controls.Add(this.m_deleteButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_moveUpButton);
            this.Controls.Add(this.m_moveDownButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_symbolPreview);
            this.Controls.Add(this.m_paramLabelTextBox);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.groupBox1);
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Name = "CySymbolWizard";
            this.Text = "Symbol Creation Wizard";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.GroupBox groupBox1;
        private NorleNo.Common.Base.Controls.CyOkButton m_okButton;
        private NorleNo.Common.Base.Controls.CyCancelButton m_cancelButton;
        private NorleNo.Common.Base.Controls.CyButton m_deleteButton;
        private System.Windows.Forms.Panel m_terminalProperties;
        private System.Windows.Forms.Panel m_symbolPreview;
        private NorleNo.Common.Base.Controls.CyButton m_moveUpButton;
        private NorleNo.Common.Base.Controls.CyButton m_moveDownButton;
        private NorleNo.Common.Base.Controls.CySplitButton m_colorSplitButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox m_paramLabelTextBox;
        private System.Windows.Forms.Label label2;



    }
}
