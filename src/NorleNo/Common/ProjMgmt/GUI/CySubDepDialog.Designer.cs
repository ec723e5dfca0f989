namespace NorleNo.Common.ProjMgmt.GUI
{
    partial class CySubDepDialog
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
            this.m_textBox = new System.Windows.Forms.TextBox();
            this.m_okButton = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_subDepsListView = new System.Windows.Forms.ListView();
            this.m_selected = new System.Windows.Forms.ColumnHeader();
            this.m_projectName = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // m_textBox
            // 
            this.m_textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_textBox.Location = new System.Drawing.Point(12, 12);
            this.m_textBox.Multiline = true;
            this.m_textBox.Name = "m_textBox";
            this.m_textBox.ReadOnly = true;
            this.m_textBox.Size = new System.Drawing.Size(274, 60);
            this.m_textBox.TabIndex = 0;
            this.m_textBox.TabStop = false;
            this.m_textBox.Text = "The project may also require components from its dependencies. Add the following extra dependencies? (Recommend all)";
            // 
            // m_okButton
            // 
            this.m_okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_okButton.AutoSize = true;
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_okButton.Location = new System.Drawing.Point(176, 272);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new System.Drawing.Size(94, 26);
            this.m_okButton.TabIndex = 2;
            this.m_okButton.Text = "OK";
            this.m_okButton.UseVisualStyleBackColor = true;
            // 
            // m_subDepsListView
            // 
            this.m_subDepsListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_subDepsListView.CheckBoxes = true;
            this.m_subDepsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_selected,
            this.m_projectName});
            this.m_subDepsListView.Location = new System.Drawing.Point(12, 70);
            this.m_subDepsListView.Name = "m_subDepsListView";
            this.m_subDepsListView.Size = new System.Drawing.Size(274, 196);
            this.m_subDepsListView.TabIndex = 4;
            this.m_subDepsListView.UseCompatibleStateImageBehavior = false;
            this.m_subDepsListView.View = System.Windows.Forms.View.Details;
            // 
            // m_selected
            // 
            this.m_selected.Text = "Selected";
            this.m_selected.Width = 71;
            // 
            // m_projectName
            // 
            this.m_projectName.Text = "Project";
            this.m_projectName.Width = 223;
            // 
            // CySubDepDialog
            // 
            this.AcceptButton = this.m_okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(298, 310);
            this.Controls.Add(this.m_subDepsListView);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_textBox);
            this.MinimumSize = new System.Drawing.Size(311, 236);
            this.Name = "CySubDepDialog";
            this.Text = "Subdependencies";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox m_textBox;
        private NorleNo.Common.Base.Controls.CyOkButton m_okButton;
        private System.Windows.Forms.ListView m_subDepsListView;
        private System.Windows.Forms.ColumnHeader m_selected;
        private System.Windows.Forms.ColumnHeader m_projectName;
    }
}
