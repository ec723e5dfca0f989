namespace NorleNo.Common.Debugger
{
    partial class CyMemoryView
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyMemoryView));
            System.Windows.Forms.DataGridViewCellStyle headerCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.m_address = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_space_label = new System.Windows.Forms.Label();
            this.m_space = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel3 = new NorleNo.Common.Base.Controls.CyBugFixPanel();
            this.m_grid = new NorleNo.Common.Base.Controls.CyDataGridView();
            this.m_message_text = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_vscroll = new NorleNo.Common.Base.Controls.CyVScrollBar();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_grid)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_address
            // 
            resources.ApplyResources(this.m_address, "m_address");
            this.m_address.Name = "m_address";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_space_label
            // 
            resources.ApplyResources(this.m_space_label, "m_space_label");
            this.m_space_label.Name = "m_space_label";
            // 
            // m_space
            // 
            resources.ApplyResources(this.m_space, "m_space");
            this.m_space.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_space.FormattingEnabled = true;
            this.m_space.Name = "m_space";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.panel3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.tableLayoutPanel1.SetColumnSpan(this.panel3, 2);
            this.panel3.Controls.Add(this.m_vscroll);
            this.panel3.Controls.Add(this.m_grid);
            this.panel3.Controls.Add(this.m_message_text);
            this.panel3.Name = "panel3";
            // 
            // m_grid
            // 
            this.m_grid.AllowUserToAddRows = false;
            this.m_grid.AllowUserToDeleteRows = false;
            this.m_grid.AllowUserToResizeRows = false;
            resources.ApplyResources(this.m_grid, "m_grid");
            headerCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            headerCellStyle.BackColor = System.Drawing.SystemColors.Control;
            headerCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            headerCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            headerCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            headerCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            headerCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.m_grid.ColumnHeadersDefaultCellStyle = headerCellStyle;
            this.m_grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_grid.DisplayHoverTime = 60000;
            // A cell is edited once a key is typed in it: under Mono a cell that is always in edit
            // shows no value and writes it back to the target whenever the grid loses the focus.
            this.m_grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnKeystrokeOrF2;
            this.m_grid.Name = "m_grid";
            this.m_grid.ReadOnly = true;
            this.m_grid.RowTemplate.Height = 20;
            this.m_grid.ShowToolTips = true;
            this.m_grid.SuppressDeleteCreate = false;
            this.m_grid.SelectionChanged += new System.EventHandler(this.m_grid_SelectionChanged);
            // 
            // m_message_text
            // 
            resources.ApplyResources(this.m_message_text, "m_message_text");
            this.m_message_text.Name = "m_message_text";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.m_space_label);
            this.panel2.Controls.Add(this.m_space);
            this.panel2.Name = "panel2";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.m_address);
            this.panel1.Name = "panel1";
            // 
            // m_vscroll
            // 
            resources.ApplyResources(this.m_vscroll, "m_vscroll");
            this.m_vscroll.Name = "m_vscroll";
            this.m_vscroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.m_vscroll_Scroll);
            // 
            // CyMemoryView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CyMemoryView";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_grid)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TextBox m_address;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label m_space_label;
        private System.Windows.Forms.ComboBox m_space;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private NorleNo.Common.Base.Controls.CyBugFixPanel panel3;
        private System.Windows.Forms.TextBox m_message_text;
        private NorleNo.Common.Base.Controls.CyDataGridView m_grid;
        private NorleNo.Common.Base.Controls.CyVScrollBar m_vscroll;
    }
}
