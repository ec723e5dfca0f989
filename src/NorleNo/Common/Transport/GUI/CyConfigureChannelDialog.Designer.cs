using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Transport.GUI {
    partial class CyConfigureChannelDialog {
        private System.ComponentModel.IContainer components;
        private CyCancelButton m_btnCancel;
        private CyOkButton m_btnOk;
        private Panel m_pnlContainer;

        #region Windows Form Designer generated code
        private void InitializeComponent() {
            this.m_btnCancel = new CyCancelButton();
            this.m_btnOk = new CyOkButton();
            this.m_pnlContainer = new Panel();
            this.SuspendLayout();
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_btnCancel.AutoSize = true;
            this.m_btnCancel.CausesValidation = false;
            this.m_btnCancel.DialogResult = DialogResult.Cancel;
            this.m_btnCancel.FlatStyle = FlatStyle.System;
            this.m_btnCancel.Location = new Point(346, 367);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new Size(100, 28);
            this.m_btnCancel.TabIndex = 0;
            this.m_btnCancel.Text = "Cancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_btnOk
            // 
            this.m_btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_btnOk.AutoSize = true;
            this.m_btnOk.DialogResult = DialogResult.OK;
            this.m_btnOk.FlatStyle = FlatStyle.System;
            this.m_btnOk.Location = new Point(240, 367);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Size = new Size(100, 28);
            this.m_btnOk.TabIndex = 1;
            this.m_btnOk.Text = "OK";
            this.m_btnOk.UseVisualStyleBackColor = true;
            // 
            // m_pnlContainer
            // 
            this.m_pnlContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_pnlContainer.BorderStyle = BorderStyle.FixedSingle;
            this.m_pnlContainer.Location = new Point(12, 12);
            this.m_pnlContainer.Name = "m_pnlContainer";
            this.m_pnlContainer.Size = new Size(433, 350);
            this.m_pnlContainer.TabIndex = 2;
            // 
            // CyConfigureChannelDialog
            // 
            this.AcceptButton = this.m_btnOk;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new Size(458, 407);
            this.Controls.Add(this.m_pnlContainer);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimumSize = new Size(464, 440);
            this.Name = "CyConfigureChannelDialog";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Channel Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
