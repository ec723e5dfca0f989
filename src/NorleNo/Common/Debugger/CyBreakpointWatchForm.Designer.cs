namespace NorleNo.Common.Debugger
{
    partial class CyBreakpointWatchForm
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
                m_ok_button.Click -= m_ok_button_Click;
            }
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
            this.m_cancel_button = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_ok_button = new NorleNo.Common.Base.Controls.CyButton();
            this.m_txtVariable = new System.Windows.Forms.TextBox();
            this.m_lblVar = new System.Windows.Forms.Label();
            this.m_lblDesc = new System.Windows.Forms.Label();
            this.m_lblBreakOn = new System.Windows.Forms.Label();
            this.m_cboBreakOn = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // m_cancel_button
            // 
            this.m_cancel_button.AutoSize = true;
            this.m_cancel_button.CausesValidation = false;
            this.m_cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancel_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cancel_button.Location = new System.Drawing.Point(352, 118);
            this.m_cancel_button.Margin = new System.Windows.Forms.Padding(4);
            this.m_cancel_button.Name = "m_cancel_button";
            this.m_cancel_button.Size = new System.Drawing.Size(100, 28);
            this.m_cancel_button.TabIndex = 20;
            this.m_cancel_button.Text = "Cancel";
            this.m_cancel_button.UseVisualStyleBackColor = true;
            // 
            // m_ok_button
            // 
            this.m_ok_button.AutoSize = true;
            this.m_ok_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_ok_button.Location = new System.Drawing.Point(244, 118);
            this.m_ok_button.Margin = new System.Windows.Forms.Padding(4);
            this.m_ok_button.Name = "m_ok_button";
            this.m_ok_button.Size = new System.Drawing.Size(100, 28);
            this.m_ok_button.TabIndex = 15;
            this.m_ok_button.Text = "[OK]";
            this.m_ok_button.UseVisualStyleBackColor = true;
            this.m_ok_button.Click += new System.EventHandler(this.m_ok_button_Click);
            // 
            // m_txtVariable
            // 
            this.m_txtVariable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtVariable.Location = new System.Drawing.Point(90, 58);
            this.m_txtVariable.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_txtVariable.Name = "m_txtVariable";
            this.m_txtVariable.Size = new System.Drawing.Size(362, 22);
            this.m_txtVariable.TabIndex = 5;
            // 
            // m_lblVar
            // 
            this.m_lblVar.AutoSize = true;
            this.m_lblVar.Location = new System.Drawing.Point(12, 61);
            this.m_lblVar.Name = "m_lblVar";
            this.m_lblVar.Size = new System.Drawing.Size(72, 17);
            this.m_lblVar.TabIndex = 4;
            this.m_lblVar.Text = "[Variable:]";
            // 
            // m_lblDesc
            // 
            this.m_lblDesc.Location = new System.Drawing.Point(3, 9);
            this.m_lblDesc.Name = "m_lblDesc";
            this.m_lblDesc.Size = new System.Drawing.Size(468, 43);
            this.m_lblDesc.TabIndex = 9;
            this.m_lblDesc.Text = "[Break execution when the provided variable is read, written or accessed.  Note: Watchpoints only last as long as the variable is in scope.]";
            // 
            // m_lblBreakOn
            // 
            this.m_lblBreakOn.AutoSize = true;
            this.m_lblBreakOn.Location = new System.Drawing.Point(12, 95);
            this.m_lblBreakOn.Name = "m_lblBreakOn";
            this.m_lblBreakOn.Size = new System.Drawing.Size(77, 17);
            this.m_lblBreakOn.TabIndex = 16;
            this.m_lblBreakOn.Text = "[Break on:]";
            this.m_lblBreakOn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_cboBreakOn
            // 
            this.m_cboBreakOn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboBreakOn.FormattingEnabled = true;
            this.m_cboBreakOn.Location = new System.Drawing.Point(90, 92);
            this.m_cboBreakOn.Name = "m_cboBreakOn";
            this.m_cboBreakOn.Size = new System.Drawing.Size(113, 24);
            this.m_cboBreakOn.TabIndex = 10;
            // 
            // CyBreakpointWatchForm
            // 
            this.AcceptButton = this.m_ok_button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancel_button;
            this.ClientSize = new System.Drawing.Size(472, 152);
            this.Controls.Add(this.m_cboBreakOn);
            this.Controls.Add(this.m_lblBreakOn);
            this.Controls.Add(this.m_lblDesc);
            this.Controls.Add(this.m_cancel_button);
            this.Controls.Add(this.m_ok_button);
            this.Controls.Add(this.m_txtVariable);
            this.Controls.Add(this.m_lblVar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MinimumSize = new System.Drawing.Size(478, 150);
            this.Name = "CyBreakpointWatchForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "[Variable Watchpoint]";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private NorleNo.Common.Base.Controls.CyCancelButton m_cancel_button;
        private NorleNo.Common.Base.Controls.CyButton m_ok_button;
        private System.Windows.Forms.TextBox m_txtVariable;
        private System.Windows.Forms.Label m_lblVar;
        private System.Windows.Forms.Label m_lblDesc;
        private System.Windows.Forms.Label m_lblBreakOn;
        private System.Windows.Forms.ComboBox m_cboBreakOn;
    }
}
