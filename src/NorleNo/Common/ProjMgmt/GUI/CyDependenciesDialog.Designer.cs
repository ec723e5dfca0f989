namespace NorleNo.Common.ProjMgmt.GUI
{
    partial class CyDependenciesDialog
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
            this.m_tabstrip = new ActiproSoftware.UIStudio.TabStrip.TabStrip();
            this.m_dependenciesPage = new ActiproSoftware.UIStudio.TabStrip.TabStripPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.m_systemDepsTable = new NorleNo.Common.ProjMgmt.GUI.CyPrjMgmtDependencyTable();
            this.m_userDepsTable = new NorleNo.Common.ProjMgmt.GUI.CyPrjMgmtDependencyTable();
            this.m_projectsComboBox = new System.Windows.Forms.ComboBox();
            this.m_projectsLabel = new System.Windows.Forms.Label();
            this.m_buildOrderPage = new ActiproSoftware.UIStudio.TabStrip.TabStripPage();
            this.m_buildOrderListBox = new System.Windows.Forms.ListBox();
            this.m_buildLabel = new System.Windows.Forms.Label();
            this.m_okButton = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_cancelButton = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.m_tabstrip)).BeginInit();
            this.m_tabstrip.SuspendLayout();
            this.m_dependenciesPage.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.m_buildOrderPage.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tabstrip
            // 
            this.m_tabstrip.Controls.Add(this.m_dependenciesPage);
            this.m_tabstrip.Controls.Add(this.m_buildOrderPage);
            this.m_tabstrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tabstrip.Location = new System.Drawing.Point(0, 0);
            this.m_tabstrip.Name = "m_tabstrip";
            this.m_tabstrip.Size = new System.Drawing.Size(454, 389);
            this.m_tabstrip.TabIndex = 0;
            this.m_tabstrip.Text = "tabStrip1";
            // 
            // m_dependenciesPage
            // 
            this.m_dependenciesPage.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_dependenciesPage.Controls.Add(this.tableLayoutPanel1);
            this.m_dependenciesPage.Controls.Add(this.m_projectsComboBox);
            this.m_dependenciesPage.Controls.Add(this.m_projectsLabel);
            this.m_dependenciesPage.Key = "TabStripPage";
            this.m_dependenciesPage.Location = new System.Drawing.Point(0, 22);
            this.m_dependenciesPage.Name = "m_dependenciesPage";
            this.m_dependenciesPage.Size = new System.Drawing.Size(454, 367);
            this.m_dependenciesPage.TabIndex = 0;
            this.m_dependenciesPage.Text = "Dependencies";
            this.m_dependenciesPage.Enter += new System.EventHandler(this.m_dependenciesPage_Enter);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.m_systemDepsTable, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_userDepsTable, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 36);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(430, 328);
            this.tableLayoutPanel1.TabIndex = 15;
            // 
            // m_systemDepsTable
            // 
            this.m_systemDepsTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_systemDepsTable.BackColor = System.Drawing.Color.Transparent;
            this.m_systemDepsTable.Editable = false;
            this.m_systemDepsTable.Location = new System.Drawing.Point(3, 0);
            this.m_systemDepsTable.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.m_systemDepsTable.Name = "m_systemDepsTable";
            this.m_systemDepsTable.ShowButtons = false;
            this.m_systemDepsTable.Size = new System.Drawing.Size(424, 164);
            this.m_systemDepsTable.TabIndex = 2;
            this.m_systemDepsTable.Title = "System Dependencies";
            // 
            // m_userDepsTable
            // 
            this.m_userDepsTable.BackColor = System.Drawing.Color.Transparent;
            this.m_userDepsTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_userDepsTable.Editable = false;
            this.m_userDepsTable.Location = new System.Drawing.Point(3, 167);
            this.m_userDepsTable.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.m_userDepsTable.Name = "m_userDepsTable";
            this.m_userDepsTable.ShowButtons = true;
            this.m_userDepsTable.Size = new System.Drawing.Size(424, 161);
            this.m_userDepsTable.TabIndex = 4;
            this.m_userDepsTable.Title = "User Dependencies";
            // 
            // m_projectsComboBox
            // 
            this.m_projectsComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_projectsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_projectsComboBox.FormattingEnabled = true;
            this.m_projectsComboBox.Location = new System.Drawing.Point(81, 6);
            this.m_projectsComboBox.Name = "m_projectsComboBox";
            this.m_projectsComboBox.Size = new System.Drawing.Size(361, 24);
            this.m_projectsComboBox.TabIndex = 1;
            // 
            // m_projectsLabel
            // 
            this.m_projectsLabel.AutoSize = true;
            this.m_projectsLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_projectsLabel.Location = new System.Drawing.Point(12, 9);
            this.m_projectsLabel.Name = "m_projectsLabel";
            this.m_projectsLabel.Size = new System.Drawing.Size(63, 17);
            this.m_projectsLabel.TabIndex = 0;
            this.m_projectsLabel.Text = "Projects:";
            // 
            // m_buildOrderPage
            // 
            this.m_buildOrderPage.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_buildOrderPage.Controls.Add(this.m_buildOrderListBox);
            this.m_buildOrderPage.Controls.Add(this.m_buildLabel);
            this.m_buildOrderPage.Key = "TabStripPage";
            this.m_buildOrderPage.Location = new System.Drawing.Point(0, 22);
            this.m_buildOrderPage.Name = "m_buildOrderPage";
            this.m_buildOrderPage.Size = new System.Drawing.Size(454, 367);
            this.m_buildOrderPage.TabIndex = 1;
            this.m_buildOrderPage.Text = "Build Order";
            // 
            // m_buildOrderListBox
            // 
            this.m_buildOrderListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_buildOrderListBox.FormattingEnabled = true;
            this.m_buildOrderListBox.IntegralHeight = false;
            this.m_buildOrderListBox.ItemHeight = 16;
            this.m_buildOrderListBox.Location = new System.Drawing.Point(12, 29);
            this.m_buildOrderListBox.Name = "m_buildOrderListBox";
            this.m_buildOrderListBox.Size = new System.Drawing.Size(430, 332);
            this.m_buildOrderListBox.TabIndex = 2;
            // 
            // m_buildLabel
            // 
            this.m_buildLabel.AutoSize = true;
            this.m_buildLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_buildLabel.Location = new System.Drawing.Point(12, 9);
            this.m_buildLabel.Name = "m_buildLabel";
            this.m_buildLabel.Size = new System.Drawing.Size(128, 17);
            this.m_buildLabel.TabIndex = 0;
            this.m_buildLabel.Text = "Project build order:";
            // 
            // m_okButton
            // 
            this.m_okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_okButton.AutoSize = true;
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_okButton.Location = new System.Drawing.Point(236, 6);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new System.Drawing.Size(100, 28);
            this.m_okButton.TabIndex = 5;
            this.m_okButton.Text = "OK";
            this.m_okButton.UseVisualStyleBackColor = true;
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cancelButton.AutoSize = true;
            this.m_cancelButton.CausesValidation = false;
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cancelButton.Location = new System.Drawing.Point(342, 6);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(100, 28);
            this.m_cancelButton.TabIndex = 6;
            this.m_cancelButton.Text = "Cancel";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.m_cancelButton);
            this.panel1.Controls.Add(this.m_okButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 389);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(454, 46);
            this.panel1.TabIndex = 4;
            // 
            // CyDependenciesDialog
            // 
            this.AcceptButton = this.m_okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.ClientSize = new System.Drawing.Size(454, 435);
            this.Controls.Add(this.m_tabstrip);
            this.Controls.Add(this.panel1);
            this.MinimumSize = new System.Drawing.Size(462, 480);
            this.Name = "CyDependenciesDialog";
            this.Text = "Project Dependencies";
            ((System.ComponentModel.ISupportInitialize)(this.m_tabstrip)).EndInit();
            this.m_tabstrip.ResumeLayout(false);
            this.m_dependenciesPage.ResumeLayout(false);
            this.m_dependenciesPage.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.m_buildOrderPage.ResumeLayout(false);
            this.m_buildOrderPage.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private ActiproSoftware.UIStudio.TabStrip.TabStrip m_tabstrip;
        private ActiproSoftware.UIStudio.TabStrip.TabStripPage m_buildOrderPage;
        private ActiproSoftware.UIStudio.TabStrip.TabStripPage m_dependenciesPage;
        private NorleNo.Common.Base.Controls.CyOkButton m_okButton;
        private NorleNo.Common.Base.Controls.CyCancelButton m_cancelButton;
        private System.Windows.Forms.ListBox m_buildOrderListBox;
        private System.Windows.Forms.Label m_buildLabel;
        private System.Windows.Forms.Panel panel1;
        private CyPrjMgmtDependencyTable m_userDepsTable;
        private CyPrjMgmtDependencyTable m_systemDepsTable;
        private System.Windows.Forms.ComboBox m_projectsComboBox;
        private System.Windows.Forms.Label m_projectsLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
