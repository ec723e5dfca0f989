namespace NorleNo.Common.ProjMgmt.IDE
{
    partial class CyIDEPrereqPage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.m_msgLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.m_regButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_registeringLabel = new System.Windows.Forms.Label();
            this.m_pictureBox = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_msgLabel
            // 
            this.m_msgLabel.AutoSize = true;
            this.m_msgLabel.Location = new System.Drawing.Point(19, 0);
            this.m_msgLabel.Name = "m_msgLabel";
            this.m_msgLabel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.m_msgLabel.Size = new System.Drawing.Size(108, 27);
            this.m_msgLabel.TabIndex = 0;
            this.m_msgLabel.Text = "[Message Here]";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.m_msgLabel, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_regButton, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.m_registeringLabel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.m_pictureBox, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(377, 231);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // m_regButton
            // 
            this.m_regButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_regButton.AutoSize = true;
            this.m_regButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_regButton.Location = new System.Drawing.Point(154, 30);
            this.m_regButton.Name = "m_regButton";
            this.m_regButton.Size = new System.Drawing.Size(220, 26);
            this.m_regButton.TabIndex = 1;
            this.m_regButton.Text = "Install Drivers for uVision";
            this.m_regButton.UseVisualStyleBackColor = true;
            // 
            // m_registeringLabel
            // 
            this.m_registeringLabel.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.m_registeringLabel, 2);
            this.m_registeringLabel.Location = new System.Drawing.Point(3, 197);
            this.m_registeringLabel.Name = "m_registeringLabel";
            this.m_registeringLabel.Size = new System.Drawing.Size(361, 34);
            this.m_registeringLabel.TabIndex = 2;
            this.m_registeringLabel.Text = "To continue, complete the registration process from the launched dialog.";
            this.m_registeringLabel.Visible = false;
            // 
            // m_pictureBox
            // 
            this.m_pictureBox.Location = new System.Drawing.Point(0, 1);
            this.m_pictureBox.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.m_pictureBox.Name = "m_pictureBox";
            this.m_pictureBox.Size = new System.Drawing.Size(16, 16);
            this.m_pictureBox.TabIndex = 3;
            this.m_pictureBox.TabStop = false;
            // 
            // CyIDEPrereqPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CyIDEPrereqPage";
            this.Size = new System.Drawing.Size(377, 231);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label m_msgLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private NorleNo.Common.Base.Controls.CyButton m_regButton;
        private System.Windows.Forms.Label m_registeringLabel;
        private System.Windows.Forms.PictureBox m_pictureBox;
    }
}
