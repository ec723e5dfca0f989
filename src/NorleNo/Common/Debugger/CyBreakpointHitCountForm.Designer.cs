#region Using directives
using NorleNo.Common.Base.Controls;
#endregion

namespace NorleNo.Common.Debugger
{

    public partial class CyBreakpointHitCountForm
    {
        private System.ComponentModel.IContainer components = null;

        private CyButton m_btnOk;
        private System.Windows.Forms.Label m_lblDesc;
        private System.Windows.Forms.TextBox m_txtCount;
        private CyCancelButton m_btnCancel;
        private CyButton m_btnReset;
        private System.Windows.Forms.Label m_lblHit;
        private System.Windows.Forms.Label m_lblCurrent;
        private System.Windows.Forms.Label m_lblCount;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_btnOk = new NorleNo.Common.Base.Controls.CyButton();
            this.m_lblDesc = new System.Windows.Forms.Label();
            this.m_txtCount = new System.Windows.Forms.TextBox();
            this.m_btnCancel = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_btnReset = new NorleNo.Common.Base.Controls.CyButton();
            this.m_lblHit = new System.Windows.Forms.Label();
            this.m_lblCurrent = new System.Windows.Forms.Label();
            this.m_lblCount = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_btnOk
            // 
            this.m_btnOk.AutoSize = true;
            this.m_btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnOk.Location = new System.Drawing.Point(279, 152);
            this.m_btnOk.Margin = new System.Windows.Forms.Padding(4);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Size = new System.Drawing.Size(100, 28);
            this.m_btnOk.TabIndex = 15;
            this.m_btnOk.Text = "OK";
            this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
            // 
            // m_lblDesc
            // 
            this.m_lblDesc.Location = new System.Drawing.Point(7, 11);
            this.m_lblDesc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblDesc.Name = "m_lblDesc";
            this.m_lblDesc.Size = new System.Drawing.Size(516, 36);
            this.m_lblDesc.TabIndex = 1;
            this.m_lblDesc.Text = "[A breakpoint is hit when the breakpoint location is reached and the condition is" +
                " satisfied.  The hit count is the number of times the breakpoint has been hit.]";
            // 
            // m_txtCount
            // 
            this.m_txtCount.Location = new System.Drawing.Point(37, 84);
            this.m_txtCount.Margin = new System.Windows.Forms.Padding(4);
            this.m_txtCount.Name = "m_txtCount";
            this.m_txtCount.Size = new System.Drawing.Size(132, 22);
            this.m_txtCount.TabIndex = 5;
            this.m_txtCount.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_txtCount_KeyPress);
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.AutoSize = true;
            this.m_btnCancel.CausesValidation = false;
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnCancel.Location = new System.Drawing.Point(387, 152);
            this.m_btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(100, 28);
            this.m_btnCancel.TabIndex = 20;
            this.m_btnCancel.Text = "Cancel";
            // 
            // m_btnReset
            // 
            this.m_btnReset.AutoSize = true;
            this.m_btnReset.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnReset.Location = new System.Drawing.Point(10, 152);
            this.m_btnReset.Margin = new System.Windows.Forms.Padding(4);
            this.m_btnReset.Name = "m_btnReset";
            this.m_btnReset.Size = new System.Drawing.Size(100, 28);
            this.m_btnReset.TabIndex = 10;
            this.m_btnReset.Text = "Reset";
            this.m_btnReset.Click += new System.EventHandler(this.m_btnReset_Click);
            // 
            // m_lblHit
            // 
            this.m_lblHit.AutoSize = true;
            this.m_lblHit.Location = new System.Drawing.Point(7, 64);
            this.m_lblHit.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblHit.Name = "m_lblHit";
            this.m_lblHit.Size = new System.Drawing.Size(185, 17);
            this.m_lblHit.TabIndex = 5;
            this.m_lblHit.Text = "[When the breakpoint is hit:]";
            // 
            // m_lblCurrent
            // 
            this.m_lblCurrent.AutoSize = true;
            this.m_lblCurrent.Location = new System.Drawing.Point(7, 123);
            this.m_lblCurrent.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblCurrent.Name = "m_lblCurrent";
            this.m_lblCurrent.Size = new System.Drawing.Size(125, 17);
            this.m_lblCurrent.TabIndex = 6;
            this.m_lblCurrent.Text = "[Current hit count:]";
            // 
            // m_lblCount
            // 
            this.m_lblCount.AutoSize = true;
            this.m_lblCount.Location = new System.Drawing.Point(157, 123);
            this.m_lblCount.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblCount.Name = "m_lblCount";
            this.m_lblCount.Size = new System.Drawing.Size(26, 17);
            this.m_lblCount.TabIndex = 7;
            this.m_lblCount.Text = "XX";
            // 
            // CyBreakpointHitCountForm
            // 
            this.AcceptButton = this.m_btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new System.Drawing.Size(512, 185);
            this.Controls.Add(this.m_lblCount);
            this.Controls.Add(this.m_lblCurrent);
            this.Controls.Add(this.m_lblHit);
            this.Controls.Add(this.m_btnReset);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_txtCount);
            this.Controls.Add(this.m_lblDesc);
            this.Controls.Add(this.m_btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MinimumSize = new System.Drawing.Size(518, 218);
            this.Name = "CyBreakpointHitCountForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "[Breakpoint Hit Count]";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
