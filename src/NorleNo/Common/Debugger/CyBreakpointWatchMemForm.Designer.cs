namespace NorleNo.Common.Debugger
{
    partial class CyBreakpointWatchMemForm
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.m_lblAddress = new System.Windows.Forms.Label();
            this.m_txtAddress = new System.Windows.Forms.TextBox();
            this.m_cboAddressSpace = new System.Windows.Forms.ComboBox();
            this.m_btnOk = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_btnCancel = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_lblBreakOn = new System.Windows.Forms.Label();
            this.m_lblWidth = new System.Windows.Forms.Label();
            this.m_lblAddressSpace = new System.Windows.Forms.Label();
            this.m_cboBreakOn = new System.Windows.Forms.ComboBox();
            this.m_cboWidth = new System.Windows.Forms.ComboBox();
            this.m_lblDesc = new System.Windows.Forms.Label();
            this.m_line = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
            // 
            // m_lblAddress
            // 
            this.m_lblAddress.AutoSize = true;
            this.m_lblAddress.Location = new System.Drawing.Point(12, 56);
            this.m_lblAddress.Name = "m_lblAddress";
            this.m_lblAddress.Size = new System.Drawing.Size(64, 17);
            this.m_lblAddress.TabIndex = 0;
            this.m_lblAddress.Text = "Address:";
            // 
            // m_txtAddress
            // 
            this.m_txtAddress.Location = new System.Drawing.Point(90, 53);
            this.m_txtAddress.Name = "m_txtAddress";
            this.m_txtAddress.Size = new System.Drawing.Size(121, 22);
            this.m_txtAddress.TabIndex = 5;
            // 
            // m_cboAddressSpace
            // 
            this.m_cboAddressSpace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboAddressSpace.FormattingEnabled = true;
            this.m_cboAddressSpace.Location = new System.Drawing.Point(357, 87);
            this.m_cboAddressSpace.Name = "m_cboAddressSpace";
            this.m_cboAddressSpace.Size = new System.Drawing.Size(120, 24);
            this.m_cboAddressSpace.TabIndex = 20;
            // 
            // m_btnOk
            // 
            this.m_btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnOk.AutoSize = true;
            this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnOk.Location = new System.Drawing.Point(271, 136);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Size = new System.Drawing.Size(100, 28);
            this.m_btnOk.TabIndex = 25;
            this.m_btnOk.Text = "OK";
            this.m_btnOk.UseVisualStyleBackColor = true;
            this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnCancel.AutoSize = true;
            this.m_btnCancel.CausesValidation = false;
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnCancel.Location = new System.Drawing.Point(377, 136);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(100, 28);
            this.m_btnCancel.TabIndex = 30;
            this.m_btnCancel.Text = "Cancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_lblBreakOn
            // 
            this.m_lblBreakOn.AutoSize = true;
            this.m_lblBreakOn.Location = new System.Drawing.Point(12, 90);
            this.m_lblBreakOn.Name = "m_lblBreakOn";
            this.m_lblBreakOn.Size = new System.Drawing.Size(69, 17);
            this.m_lblBreakOn.TabIndex = 5;
            this.m_lblBreakOn.Text = "Break on:";
            // 
            // m_lblWidth
            // 
            this.m_lblWidth.AutoSize = true;
            this.m_lblWidth.Location = new System.Drawing.Point(245, 56);
            this.m_lblWidth.Name = "m_lblWidth";
            this.m_lblWidth.Size = new System.Drawing.Size(48, 17);
            this.m_lblWidth.TabIndex = 6;
            this.m_lblWidth.Text = "Width:";
            // 
            // m_lblAddressSpace
            // 
            this.m_lblAddressSpace.AutoSize = true;
            this.m_lblAddressSpace.Location = new System.Drawing.Point(245, 90);
            this.m_lblAddressSpace.Name = "m_lblAddressSpace";
            this.m_lblAddressSpace.Size = new System.Drawing.Size(106, 17);
            this.m_lblAddressSpace.TabIndex = 7;
            this.m_lblAddressSpace.Text = "Address space:";
            // 
            // m_cboBreakOn
            // 
            this.m_cboBreakOn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboBreakOn.FormattingEnabled = true;
            this.m_cboBreakOn.Location = new System.Drawing.Point(90, 87);
            this.m_cboBreakOn.Name = "m_cboBreakOn";
            this.m_cboBreakOn.Size = new System.Drawing.Size(121, 24);
            this.m_cboBreakOn.TabIndex = 10;
            // 
            // m_cboWidth
            // 
            this.m_cboWidth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboWidth.FormattingEnabled = true;
            this.m_cboWidth.Location = new System.Drawing.Point(356, 53);
            this.m_cboWidth.Name = "m_cboWidth";
            this.m_cboWidth.Size = new System.Drawing.Size(121, 24);
            this.m_cboWidth.TabIndex = 15;
            // 
            // m_lblDesc
            // 
            this.m_lblDesc.AutoSize = true;
            this.m_lblDesc.Location = new System.Drawing.Point(12, 9);
            this.m_lblDesc.Name = "m_lblDesc";
            this.m_lblDesc.Size = new System.Drawing.Size(465, 17);
            this.m_lblDesc.TabIndex = 10;
            this.m_lblDesc.Text = "Break execution when the provided address is read, written or accessed.";
            // 
            // m_line
            // 
            this.m_line.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.m_line.Location = new System.Drawing.Point(9, 125);
            this.m_line.Name = "m_line";
            this.m_line.Size = new System.Drawing.Size(468, 2);
            this.m_line.TabIndex = 31;
            this.m_line.TabStop = false;
            // 
            // CyBreakpointWatchMemForm
            // 
            this.AcceptButton = this.m_btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new System.Drawing.Size(489, 173);
            this.Controls.Add(this.m_line);
            this.Controls.Add(this.m_lblDesc);
            this.Controls.Add(this.m_cboWidth);
            this.Controls.Add(this.m_cboBreakOn);
            this.Controls.Add(this.m_lblAddressSpace);
            this.Controls.Add(this.m_lblWidth);
            this.Controls.Add(this.m_lblBreakOn);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_cboAddressSpace);
            this.Controls.Add(this.m_txtAddress);
            this.Controls.Add(this.m_lblAddress);
            this.MinimumSize = new System.Drawing.Size(507, 218);
            this.Name = "CyBreakpointWatchMemForm";
            this.Text = "Memory Watchpoint";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label m_lblAddress;
        private System.Windows.Forms.TextBox m_txtAddress;
        private System.Windows.Forms.ComboBox m_cboAddressSpace;
        private NorleNo.Common.Base.Controls.CyOkButton m_btnOk;
        private NorleNo.Common.Base.Controls.CyCancelButton m_btnCancel;
        private System.Windows.Forms.Label m_lblBreakOn;
        private System.Windows.Forms.Label m_lblWidth;
        private System.Windows.Forms.Label m_lblAddressSpace;
        private System.Windows.Forms.ComboBox m_cboBreakOn;
        private System.Windows.Forms.ComboBox m_cboWidth;
        private System.Windows.Forms.Label m_lblDesc;
        private System.Windows.Forms.GroupBox m_line;
    }
}
