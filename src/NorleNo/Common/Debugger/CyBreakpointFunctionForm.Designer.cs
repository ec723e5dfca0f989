namespace NorleNo.Common.Debugger
{
    partial class CyBreakpointFunctionForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label m_lblFunction;
        private System.Windows.Forms.TextBox m_function_name;
        private NorleNo.Common.Base.Controls.CyButton m_ok_button;
        private NorleNo.Common.Base.Controls.CyCancelButton m_cancel_button;
        private System.Windows.Forms.Label m_lblDesc;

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
            this.m_lblFunction = new System.Windows.Forms.Label();
            this.m_function_name = new System.Windows.Forms.TextBox();
            this.m_ok_button = new NorleNo.Common.Base.Controls.CyButton();
            this.m_cancel_button = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_lblDesc = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_lblFunction
            // 
            this.m_lblFunction.AutoSize = true;
            this.m_lblFunction.Location = new System.Drawing.Point(11, 52);
            this.m_lblFunction.Name = "m_lblFunction";
            this.m_lblFunction.Size = new System.Drawing.Size(74, 17);
            this.m_lblFunction.TabIndex = 0;
            this.m_lblFunction.Text = "[Function:]";
            // 
            // m_function_name
            // 
            this.m_function_name.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_function_name.Location = new System.Drawing.Point(88, 49);
            this.m_function_name.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_function_name.Name = "m_function_name";
            this.m_function_name.Size = new System.Drawing.Size(378, 22);
            this.m_function_name.TabIndex = 5;
            // 
            // m_ok_button
            // 
            this.m_ok_button.AutoSize = true;
            this.m_ok_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_ok_button.Location = new System.Drawing.Point(258, 77);
            this.m_ok_button.Margin = new System.Windows.Forms.Padding(4);
            this.m_ok_button.Name = "m_ok_button";
            this.m_ok_button.Size = new System.Drawing.Size(100, 28);
            this.m_ok_button.TabIndex = 10;
            this.m_ok_button.Text = "OK";
            this.m_ok_button.Click += new System.EventHandler(this.m_ok_button_Click);
            // 
            // m_cancel_button
            // 
            this.m_cancel_button.AutoSize = true;
            this.m_cancel_button.CausesValidation = false;
            this.m_cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancel_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cancel_button.Location = new System.Drawing.Point(366, 77);
            this.m_cancel_button.Margin = new System.Windows.Forms.Padding(4);
            this.m_cancel_button.Name = "m_cancel_button";
            this.m_cancel_button.Size = new System.Drawing.Size(100, 28);
            this.m_cancel_button.TabIndex = 15;
            this.m_cancel_button.Text = "Cancel";
            this.m_cancel_button.UseVisualStyleBackColor = true;
            // 
            // m_lblDesc
            // 
            this.m_lblDesc.AutoSize = true;
            this.m_lblDesc.Location = new System.Drawing.Point(11, 11);
            this.m_lblDesc.Name = "m_lblDesc";
            this.m_lblDesc.Size = new System.Drawing.Size(470, 17);
            this.m_lblDesc.TabIndex = 4;
            this.m_lblDesc.Text = "[Break execution when the program reaches this function in the program.]";
            // 
            // CyBreakpointFunctionForm
            // 
            this.AcceptButton = this.m_ok_button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancel_button;
            this.ClientSize = new System.Drawing.Size(479, 110);
            this.Controls.Add(this.m_lblDesc);
            this.Controls.Add(this.m_cancel_button);
            this.Controls.Add(this.m_ok_button);
            this.Controls.Add(this.m_function_name);
            this.Controls.Add(this.m_lblFunction);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(201, 126);
            this.Name = "CyBreakpointFunctionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "[Function Breakpoint]";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
