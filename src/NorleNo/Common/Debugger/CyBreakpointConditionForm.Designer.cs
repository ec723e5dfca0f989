#region Using directives
using NorleNo.Common.Base.Controls;
#endregion

namespace NorleNo.Common.Debugger
{
    public partial class CyBreakpointConditionForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label m_lblDesc;
        private System.Windows.Forms.TextBox m_txtCondition;
        private CyCancelButton m_btnCancel;
        private CyButton m_btnOk;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_lblDesc = new System.Windows.Forms.Label();
            this.m_txtCondition = new System.Windows.Forms.TextBox();
            this.m_btnCancel = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_btnOk = new NorleNo.Common.Base.Controls.CyButton();
            this.SuspendLayout();
            // 
            // m_lblDesc
            // 
            this.m_lblDesc.Location = new System.Drawing.Point(16, 11);
            this.m_lblDesc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblDesc.Name = "m_lblDesc";
            this.m_lblDesc.Size = new System.Drawing.Size(451, 38);
            this.m_lblDesc.TabIndex = 0;
            this.m_lblDesc.Text = "[When the breakpoint location is reached, the expression is evaluated and the br" +
                "eakpoint is hit only if the expression is true.]";
            // 
            // m_txtCondition
            // 
            this.m_txtCondition.Location = new System.Drawing.Point(19, 53);
            this.m_txtCondition.Margin = new System.Windows.Forms.Padding(4);
            this.m_txtCondition.Name = "m_txtCondition";
            this.m_txtCondition.Size = new System.Drawing.Size(437, 22);
            this.m_txtCondition.TabIndex = 6;
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.AutoSize = true;
            this.m_btnCancel.CausesValidation = false;
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnCancel.Location = new System.Drawing.Point(356, 83);
            this.m_btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(100, 28);
            this.m_btnCancel.TabIndex = 16;
            this.m_btnCancel.Text = "Cancel";
            // 
            // m_btnOk
            // 
            this.m_btnOk.AutoSize = true;
            this.m_btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnOk.Location = new System.Drawing.Point(248, 83);
            this.m_btnOk.Margin = new System.Windows.Forms.Padding(4);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Size = new System.Drawing.Size(100, 28);
            this.m_btnOk.TabIndex = 11;
            this.m_btnOk.Text = "OK";
            this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
            // 
            // CyBreakpointConditionForm
            // 
            this.AcceptButton = this.m_btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new System.Drawing.Size(469, 124);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_txtCondition);
            this.Controls.Add(this.m_lblDesc);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MinimumSize = new System.Drawing.Size(475, 157);
            this.Name = "CyBreakpointConditionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "[Breakpoint Condition]";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
