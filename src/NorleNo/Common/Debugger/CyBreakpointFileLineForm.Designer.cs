namespace NorleNo.Common.Debugger
{
    partial class CyBreakpointFileLineForm
    {
        private System.ComponentModel.IContainer components = null;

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
            this.m_lblDesc = new System.Windows.Forms.Label();
            this.m_txtFile = new System.Windows.Forms.TextBox();
            this.m_btnOk = new NorleNo.Common.Base.Controls.CyButton();
            this.m_lblFile = new System.Windows.Forms.Label();
            this.m_lblLine = new System.Windows.Forms.Label();
            this.m_btnCancel = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_txtLine = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_lblDesc
            // 
            this.m_lblDesc.AutoSize = true;
            this.m_lblDesc.Location = new System.Drawing.Point(16, 11);
            this.m_lblDesc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblDesc.Name = "m_lblDesc";
            this.m_lblDesc.Size = new System.Drawing.Size(422, 17);
            this.m_lblDesc.TabIndex = 0;
            this.m_lblDesc.Text = "[Break execution when the program reaches this location in a file.]";
            // 
            // m_txtFile
            // 
            this.m_txtFile.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.m_txtFile.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.m_txtFile.Location = new System.Drawing.Point(59, 36);
            this.m_txtFile.Margin = new System.Windows.Forms.Padding(4);
            this.m_txtFile.Name = "m_txtFile";
            this.m_txtFile.Size = new System.Drawing.Size(371, 22);
            this.m_txtFile.TabIndex = 5;
            // 
            // m_btnOk
            // 
            this.m_btnOk.AutoSize = true;
            this.m_btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnOk.Location = new System.Drawing.Point(222, 91);
            this.m_btnOk.Margin = new System.Windows.Forms.Padding(4);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Size = new System.Drawing.Size(100, 28);
            this.m_btnOk.TabIndex = 15;
            this.m_btnOk.Text = "OK";
            this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
            // 
            // m_lblFile
            // 
            this.m_lblFile.AutoSize = true;
            this.m_lblFile.Location = new System.Drawing.Point(16, 39);
            this.m_lblFile.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblFile.Name = "m_lblFile";
            this.m_lblFile.Size = new System.Drawing.Size(42, 17);
            this.m_lblFile.TabIndex = 3;
            this.m_lblFile.Text = "[File:]";
            // 
            // m_lblLine
            // 
            this.m_lblLine.AutoSize = true;
            this.m_lblLine.Location = new System.Drawing.Point(16, 71);
            this.m_lblLine.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblLine.Name = "m_lblLine";
            this.m_lblLine.Size = new System.Drawing.Size(47, 17);
            this.m_lblLine.TabIndex = 4;
            this.m_lblLine.Text = "[Line:]";
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.AutoSize = true;
            this.m_btnCancel.CausesValidation = false;
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnCancel.Location = new System.Drawing.Point(330, 91);
            this.m_btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(100, 28);
            this.m_btnCancel.TabIndex = 20;
            this.m_btnCancel.Text = "Cancel";
            // 
            // m_txtLine
            // 
            this.m_txtLine.Location = new System.Drawing.Point(59, 68);
            this.m_txtLine.Margin = new System.Windows.Forms.Padding(4);
            this.m_txtLine.Name = "m_txtLine";
            this.m_txtLine.Size = new System.Drawing.Size(68, 22);
            this.m_txtLine.TabIndex = 10;
            this.m_txtLine.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_txtLine_KeyPress);
            // 
            // CyBreakpointFileLineForm
            // 
            this.AcceptButton = this.m_btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new System.Drawing.Size(439, 128);
            this.Controls.Add(this.m_txtLine);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_lblLine);
            this.Controls.Add(this.m_lblFile);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_txtFile);
            this.Controls.Add(this.m_lblDesc);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MinimumSize = new System.Drawing.Size(445, 159);
            this.Name = "CyBreakpointFileLineForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "[File/Line Breakpoint]";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label m_lblDesc;
        private System.Windows.Forms.TextBox m_txtFile;
        private NorleNo.Common.Base.Controls.CyButton m_btnOk;
        private System.Windows.Forms.Label m_lblFile;
        private System.Windows.Forms.Label m_lblLine;
        private NorleNo.Common.Base.Controls.CyCancelButton m_btnCancel;
        private System.Windows.Forms.TextBox m_txtLine;
    }
}
