#region Using directives
using NorleNo.Common.Base.Controls;
#endregion

namespace NorleNo.Common.Debugger
{
    public partial class CyBreakpointAddressForm
    {
        private System.ComponentModel.IContainer components = null;

        private CyCancelButton m_cancel_button;
        private CyButton m_ok_button;
        private System.Windows.Forms.TextBox m_txtAddress;
        private System.Windows.Forms.Label m_lblAddress;
        private System.Windows.Forms.Label m_badchar;
        private System.Windows.Forms.Label m_lblDesc;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_cancel_button = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_ok_button = new NorleNo.Common.Base.Controls.CyButton();
            this.m_txtAddress = new System.Windows.Forms.TextBox();
            this.m_lblAddress = new System.Windows.Forms.Label();
            this.m_badchar = new System.Windows.Forms.Label();
            this.m_lblDesc = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_cancel_button
            // 
            this.m_cancel_button.AutoSize = true;
            this.m_cancel_button.CausesValidation = false;
            this.m_cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancel_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cancel_button.Location = new System.Drawing.Point(353, 107);
            this.m_cancel_button.Margin = new System.Windows.Forms.Padding(4);
            this.m_cancel_button.Name = "m_cancel_button";
            this.m_cancel_button.Size = new System.Drawing.Size(100, 28);
            this.m_cancel_button.TabIndex = 15;
            this.m_cancel_button.Text = "Cancel";
            this.m_cancel_button.UseVisualStyleBackColor = true;
            // 
            // m_ok_button
            // 
            this.m_ok_button.AutoSize = true;
            this.m_ok_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_ok_button.Location = new System.Drawing.Point(245, 107);
            this.m_ok_button.Margin = new System.Windows.Forms.Padding(4);
            this.m_ok_button.Name = "m_ok_button";
            this.m_ok_button.Size = new System.Drawing.Size(100, 28);
            this.m_ok_button.TabIndex = 10;
            this.m_ok_button.Text = global::NorleNo.Common.Debugger.zalrovioviewmsg.generic_menu_ok;
            this.m_ok_button.UseVisualStyleBackColor = true;
            this.m_ok_button.Click += new System.EventHandler(this.m_ok_button_Click);
            // 
            // m_txtAddress
            // 
            this.m_txtAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtAddress.Location = new System.Drawing.Point(76, 42);
            this.m_txtAddress.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_txtAddress.Name = "m_txtAddress";
            this.m_txtAddress.Size = new System.Drawing.Size(377, 22);
            this.m_txtAddress.TabIndex = 5;
            // 
            // m_lblAddress
            // 
            this.m_lblAddress.AutoSize = true;
            this.m_lblAddress.Location = new System.Drawing.Point(5, 44);
            this.m_lblAddress.Name = "m_lblAddress";
            this.m_lblAddress.Size = new System.Drawing.Size(72, 17);
            this.m_lblAddress.TabIndex = 4;
            this.m_lblAddress.Text = "[Address:]";
            // 
            // m_badchar
            // 
            this.m_badchar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_badchar.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_badchar.Location = new System.Drawing.Point(9, 73);
            this.m_badchar.Name = "m_badchar";
            this.m_badchar.Size = new System.Drawing.Size(444, 30);
            this.m_badchar.TabIndex = 8;
            // 
            // m_lblDesc
            // 
            this.m_lblDesc.Location = new System.Drawing.Point(5, 11);
            this.m_lblDesc.Name = "m_lblDesc";
            this.m_lblDesc.Size = new System.Drawing.Size(488, 22);
            this.m_lblDesc.TabIndex = 9;
            this.m_lblDesc.Text = "[Break execution when the program reaches this address in program memory.]";
            // 
            // CyBreakpointAddressForm
            // 
            this.AcceptButton = this.m_ok_button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancel_button;
            this.ClientSize = new System.Drawing.Size(472, 139);
            this.Controls.Add(this.m_lblDesc);
            this.Controls.Add(this.m_badchar);
            this.Controls.Add(this.m_cancel_button);
            this.Controls.Add(this.m_ok_button);
            this.Controls.Add(this.m_txtAddress);
            this.Controls.Add(this.m_lblAddress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MinimumSize = new System.Drawing.Size(478, 151);
            this.Name = "CyBreakpointAddressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "[Address Breakpoint]";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
