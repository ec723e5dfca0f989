namespace NorleNo.Common.Base.Dialogs
{
    partial class CyFileListDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyFileListDialog));
            this.m_cancelButton = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_noButton = new NorleNo.Common.Base.Controls.CyNoButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_toolStrip = new System.Windows.Forms.ToolStrip();
            this.m_checkAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.m_uncheckAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.m_filesListView = new System.Windows.Forms.ListView();
            this.m_fileNameColumn = new System.Windows.Forms.ColumnHeader();
            this.m_canonicalNameColumn = new System.Windows.Forms.ColumnHeader();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.m_msgLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.m_yesButton = new NorleNo.Common.Base.Controls.CyYesButton();
            this.m_toolStrip.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cancelButton.AutoSize = true;
            this.m_cancelButton.CausesValidation = false;
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cancelButton.Location = new System.Drawing.Point(411, 3);
            this.m_cancelButton.Margin = new System.Windows.Forms.Padding(6, 3, 0, 3);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(100, 28);
            this.m_cancelButton.TabIndex = 3;
            this.m_cancelButton.Text = "Cancel";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            // 
            // m_noButton
            // 
            this.m_noButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_noButton.AutoSize = true;
            this.m_noButton.DialogResult = System.Windows.Forms.DialogResult.No;
            this.m_noButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_noButton.Location = new System.Drawing.Point(305, 3);
            this.m_noButton.Margin = new System.Windows.Forms.Padding(6, 3, 0, 3);
            this.m_noButton.Name = "m_noButton";
            this.m_noButton.Size = new System.Drawing.Size(100, 28);
            this.m_noButton.TabIndex = 2;
            this.m_noButton.Text = "&No";
            this.m_noButton.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(12, 507);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(758, 2);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            // 
            // m_toolStrip
            // 
            this.m_toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.m_toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_checkAllToolStripButton,
            this.m_uncheckAllToolStripButton});
            this.m_toolStrip.Location = new System.Drawing.Point(0, 0);
            this.m_toolStrip.Name = "m_toolStrip";
            this.m_toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.m_toolStrip.Size = new System.Drawing.Size(782, 27);
            this.m_toolStrip.TabIndex = 6;
            this.m_toolStrip.Text = "toolStrip1";
            // 
            // m_checkAllToolStripButton
            // 
            this.m_checkAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_checkAllToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("m_checkAllToolStripButton.Image")));
            this.m_checkAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_checkAllToolStripButton.Name = "m_checkAllToolStripButton";
            this.m_checkAllToolStripButton.Size = new System.Drawing.Size(24, 24);
            this.m_checkAllToolStripButton.Text = "Select All";
            this.m_checkAllToolStripButton.ToolTipText = "Check All";
            // 
            // m_uncheckAllToolStripButton
            // 
            this.m_uncheckAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_uncheckAllToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("m_uncheckAllToolStripButton.Image")));
            this.m_uncheckAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_uncheckAllToolStripButton.Name = "m_uncheckAllToolStripButton";
            this.m_uncheckAllToolStripButton.Size = new System.Drawing.Size(24, 24);
            this.m_uncheckAllToolStripButton.Text = "Uncheck All";
            this.m_uncheckAllToolStripButton.ToolTipText = "Uncheck All";
            // 
            // m_filesListView
            // 
            this.m_filesListView.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.m_filesListView.CheckBoxes = true;
            this.m_filesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_fileNameColumn,
            this.m_canonicalNameColumn});
            this.m_filesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_filesListView.Location = new System.Drawing.Point(3, 3);
            this.m_filesListView.Name = "m_filesListView";
            this.m_filesListView.Size = new System.Drawing.Size(752, 450);
            this.m_filesListView.TabIndex = 4;
            this.m_filesListView.UseCompatibleStateImageBehavior = false;
            this.m_filesListView.View = System.Windows.Forms.View.Details;
            // 
            // m_fileNameColumn
            // 
            this.m_fileNameColumn.Text = "Name";
            this.m_fileNameColumn.Width = 120;
            // 
            // m_canonicalNameColumn
            // 
            this.m_canonicalNameColumn.Text = "Path";
            this.m_canonicalNameColumn.Width = 379;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.m_filesListView, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_msgLabel, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 28);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(758, 473);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // m_msgLabel
            // 
            this.m_msgLabel.AutoSize = true;
            this.m_msgLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_msgLabel.Location = new System.Drawing.Point(3, 456);
            this.m_msgLabel.Name = "m_msgLabel";
            this.m_msgLabel.Size = new System.Drawing.Size(752, 17);
            this.m_msgLabel.TabIndex = 2;
            this.m_msgLabel.Text = "[Your Message Here]";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.ColumnCount = 4;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.m_cancelButton, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this.m_noButton, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.m_yesButton, 1, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(259, 515);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(511, 37);
            this.tableLayoutPanel2.TabIndex = 8;
            // 
            // m_yesButton
            // 
            this.m_yesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_yesButton.AutoSize = true;
            this.m_yesButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.m_yesButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_yesButton.Location = new System.Drawing.Point(199, 3);
            this.m_yesButton.Margin = new System.Windows.Forms.Padding(6, 3, 0, 3);
            this.m_yesButton.Name = "m_yesButton";
            this.m_yesButton.Size = new System.Drawing.Size(100, 28);
            this.m_yesButton.TabIndex = 1;
            this.m_yesButton.Text = "&Yes";
            this.m_yesButton.UseVisualStyleBackColor = true;
            // 
            // CyFileListDialog
            // 
            this.AcceptButton = this.m_yesButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.ClientSize = new System.Drawing.Size(782, 555);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.m_toolStrip);
            this.Controls.Add(this.groupBox1);
            this.MinimumSize = new System.Drawing.Size(552, 210);
            this.Name = "CyFileListDialog";
            this.Text = "CyFileListDialog";
            this.m_toolStrip.ResumeLayout(false);
            this.m_toolStrip.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private Controls.CyCancelButton m_cancelButton;
        private Controls.CyNoButton m_noButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ToolStrip m_toolStrip;
        private System.Windows.Forms.ToolStripButton m_checkAllToolStripButton;
        private System.Windows.Forms.ToolStripButton m_uncheckAllToolStripButton;
        private System.Windows.Forms.ListView m_filesListView;
        private System.Windows.Forms.ColumnHeader m_fileNameColumn;
        private System.Windows.Forms.ColumnHeader m_canonicalNameColumn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label m_msgLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private Controls.CyYesButton m_yesButton;
    }
}
