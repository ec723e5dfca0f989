namespace NorleNo.Common.ProjMgmt.GUI
{
    partial class CyBuildTypeDialog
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.m_line = new System.Windows.Forms.GroupBox();
            this.cyOkButton1 = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_dataGridView = new System.Windows.Forms.DataGridView();
            this.m_filenameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CanonicalName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_buildTypeColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.m_label = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_line
            // 
            this.m_line.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_line.Location = new System.Drawing.Point(12, 392);
            this.m_line.Name = "m_line";
            this.m_line.Size = new System.Drawing.Size(608, 2);
            this.m_line.TabIndex = 0;
            this.m_line.TabStop = false;
            // 
            // cyOkButton1
            // 
            this.cyOkButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cyOkButton1.AutoSize = true;
            this.cyOkButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cyOkButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cyOkButton1.Location = new System.Drawing.Point(520, 400);
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.Size = new System.Drawing.Size(100, 28);
            this.cyOkButton1.TabIndex = 1;
            this.cyOkButton1.Text = "OK";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            // 
            // m_dataGridView
            // 
            this.m_dataGridView.AllowUserToAddRows = false;
            this.m_dataGridView.AllowUserToDeleteRows = false;
            this.m_dataGridView.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.m_dataGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.m_dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_dataGridView.ColumnHeadersVisible = false;
            this.m_dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.m_filenameColumn,
            this.CanonicalName,
            this.m_buildTypeColumn});
            this.m_dataGridView.Location = new System.Drawing.Point(12, 29);
            this.m_dataGridView.MultiSelect = false;
            this.m_dataGridView.Name = "m_dataGridView";
            this.m_dataGridView.RowHeadersVisible = false;
            this.m_dataGridView.RowTemplate.Height = 24;
            this.m_dataGridView.Size = new System.Drawing.Size(608, 357);
            this.m_dataGridView.TabIndex = 2;
            // 
            // m_filenameColumn
            // 
            this.m_filenameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.m_filenameColumn.HeaderText = "Filename";
            this.m_filenameColumn.Name = "m_filenameColumn";
            this.m_filenameColumn.ReadOnly = true;
            this.m_filenameColumn.Width = 5;
            // 
            // CanonicalName
            // 
            this.CanonicalName.HeaderText = "Canonical Name";
            this.CanonicalName.MinimumWidth = 25;
            this.CanonicalName.Name = "CanonicalName";
            this.CanonicalName.ReadOnly = true;
            this.CanonicalName.Width = 250;
            // 
            // m_buildTypeColumn
            // 
            this.m_buildTypeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.m_buildTypeColumn.HeaderText = "Build Type";
            this.m_buildTypeColumn.MaxDropDownItems = 25;
            this.m_buildTypeColumn.Name = "m_buildTypeColumn";
            this.m_buildTypeColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.m_buildTypeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // m_label
            // 
            this.m_label.AutoSize = true;
            this.m_label.Location = new System.Drawing.Point(12, 9);
            this.m_label.Name = "m_label";
            this.m_label.Size = new System.Drawing.Size(587, 17);
            this.m_label.TabIndex = 3;
            this.m_label.Text = "The following build types have been selected by default. Please make any needed ch" +
                "anges.";
            // 
            // CyBuildTypeDialog
            // 
            this.AcceptButton = this.cyOkButton1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(632, 440);
            this.Controls.Add(this.m_label);
            this.Controls.Add(this.m_dataGridView);
            this.Controls.Add(this.cyOkButton1);
            this.Controls.Add(this.m_line);
            this.MinimumSize = new System.Drawing.Size(300, 300);
            this.Name = "CyBuildTypeDialog";
            this.Text = "";
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.GroupBox m_line;
        private NorleNo.Common.Base.Controls.CyOkButton cyOkButton1;
        private System.Windows.Forms.DataGridView m_dataGridView;
        private System.Windows.Forms.Label m_label;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_filenameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn CanonicalName;
        private System.Windows.Forms.DataGridViewComboBoxColumn m_buildTypeColumn;
    }
}
