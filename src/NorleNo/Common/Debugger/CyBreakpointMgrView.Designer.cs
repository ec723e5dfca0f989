namespace NorleNo.Common.Debugger
{
    partial class CyBreakpointMgrView
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.m_fullpath = new System.Windows.Forms.CheckBox();
            this.m_colType = new System.Windows.Forms.ColumnHeader();
            this.m_listview = new System.Windows.Forms.ListView();
            this.m_colLocation = new System.Windows.Forms.ColumnHeader();
            this.m_colHitCount = new System.Windows.Forms.ColumnHeader();
            this.m_colCondition = new System.Windows.Forms.ColumnHeader();
            this.m_toolstrip = new System.Windows.Forms.ToolStrip();
            this.m_btnNew = new System.Windows.Forms.ToolStripDropDownButton();
            this.m_menuAddress = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuFileLine = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuFunction = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuAddVarWatchpoint = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuAddMemWatchpoint = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_btnDelete = new System.Windows.Forms.ToolStripButton();
            this.m_btnDisable = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_btnDeleteAll = new System.Windows.Forms.ToolStripButton();
            this.m_btnDisableAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.m_btnColumns = new System.Windows.Forms.ToolStripDropDownButton();
            this.m_menuType = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuLocation = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuHitCount = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuCondition = new System.Windows.Forms.ToolStripMenuItem();
            this.m_toolstrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_fullpath
            // 
            this.m_fullpath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_fullpath.AutoSize = true;
            this.m_fullpath.Location = new System.Drawing.Point(2, 127);
            this.m_fullpath.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.m_fullpath.Name = "m_fullpath";
            this.m_fullpath.Size = new System.Drawing.Size(164, 17);
            this.m_fullpath.TabIndex = 11;
            this.m_fullpath.Text = "[Show full path for file names]";
            this.m_fullpath.UseVisualStyleBackColor = true;
            this.m_fullpath.Click += new System.EventHandler(this.m_fullpath_CheckedChanged);
            // 
            // m_colType
            // 
            this.m_colType.Text = "[Type]";
            this.m_colType.Width = 170;
            // 
            // m_listview
            // 
            this.m_listview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_listview.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_colType,
            this.m_colLocation,
            this.m_colHitCount,
            this.m_colCondition});
            this.m_listview.FullRowSelect = true;
            this.m_listview.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_listview.Location = new System.Drawing.Point(2, 23);
            this.m_listview.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.m_listview.MultiSelect = false;
            this.m_listview.Name = "m_listview";
            this.m_listview.Size = new System.Drawing.Size(498, 102);
            this.m_listview.TabIndex = 7;
            this.m_listview.UseCompatibleStateImageBehavior = false;
            this.m_listview.View = System.Windows.Forms.View.Details;
            this.m_listview.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.m_listview_MouseDoubleClick);
            this.m_listview.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.m_listview_ItemSelectionChanged);
            this.m_listview.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_listview_KeyDown);
            // 
            // m_colLocation
            // 
            this.m_colLocation.Text = "[Location]";
            this.m_colLocation.Width = 163;
            // 
            // m_colHitCount
            // 
            this.m_colHitCount.Text = "[Hit Count]";
            this.m_colHitCount.Width = 185;
            // 
            // m_colCondition
            // 
            this.m_colCondition.Text = "[Condition]";
            this.m_colCondition.Width = 139;
            // 
            // m_toolstrip
            // 
            this.m_toolstrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolstrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_btnNew,
            this.toolStripSeparator2,
            this.m_btnDelete,
            this.m_btnDisable,
            this.toolStripSeparator1,
            this.m_btnDeleteAll,
            this.m_btnDisableAll,
            this.toolStripSeparator3,
            this.m_btnColumns});
            this.m_toolstrip.Location = new System.Drawing.Point(0, 0);
            this.m_toolstrip.Name = "m_toolstrip";
            this.m_toolstrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.m_toolstrip.Size = new System.Drawing.Size(502, 25);
            this.m_toolstrip.TabIndex = 14;
            // 
            // m_btnNew
            // 
            this.m_btnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.m_btnNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_menuAddress,
            this.m_menuFileLine,
            this.m_menuFunction,
            this.m_menuAddVarWatchpoint,
            this.m_menuAddMemWatchpoint});
            this.m_btnNew.Image = zalroviomsg.breakpoints;
            this.m_btnNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnNew.Name = "m_btnNew";
            this.m_btnNew.Size = new System.Drawing.Size(52, 22);
            this.m_btnNew.Text = "[New]";
            // 
            // m_menuAddress
            // 
            this.m_menuAddress.Name = "m_menuAddress";
            this.m_menuAddress.Size = new System.Drawing.Size(165, 22);
            this.m_menuAddress.Text = "[Address ...]";
            this.m_menuAddress.Click += new System.EventHandler(this.m_menuAddress_Click);
            // 
            // m_menuFileLine
            // 
            this.m_menuFileLine.Name = "m_menuFileLine";
            this.m_menuFileLine.Size = new System.Drawing.Size(165, 22);
            this.m_menuFileLine.Text = "[File Line ...]";
            this.m_menuFileLine.Click += new System.EventHandler(this.m_menuFileLine_Click);
            // 
            // m_menuFunction
            // 
            this.m_menuFunction.Name = "m_menuFunction";
            this.m_menuFunction.Size = new System.Drawing.Size(165, 22);
            this.m_menuFunction.Text = "[Function ...]";
            this.m_menuFunction.Click += new System.EventHandler(this.m_menuFunction_Click);
            // 
            // m_menuAddVarWatchpoint
            // 
            this.m_menuAddVarWatchpoint.Name = "m_menuAddVarWatchpoint";
            this.m_menuAddVarWatchpoint.Size = new System.Drawing.Size(165, 22);
            this.m_menuAddVarWatchpoint.Text = "Watch Variable...";
            this.m_menuAddVarWatchpoint.Click += new System.EventHandler(this.m_menuVariable_Click);
            // 
            // m_menuAddMemWatchpoint
            // 
            this.m_menuAddMemWatchpoint.Name = "m_menuAddMemWatchpoint";
            this.m_menuAddMemWatchpoint.Size = new System.Drawing.Size(165, 22);
            this.m_menuAddMemWatchpoint.Text = "Watch Memory...";
            this.m_menuAddMemWatchpoint.Click += new System.EventHandler(this.m_menuMemory_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // m_btnDelete
            // 
            this.m_btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnDelete.Image = zalroviomsg.breakpoints;
            this.m_btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnDelete.Name = "m_btnDelete";
            this.m_btnDelete.Size = new System.Drawing.Size(23, 22);
            this.m_btnDelete.Text = "[Delete]";
            this.m_btnDelete.Click += new System.EventHandler(this.m_btnDelete_Click);
            // 
            // m_btnDisable
            // 
            this.m_btnDisable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnDisable.Image = zalroviomsg.breakpoints;
            this.m_btnDisable.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnDisable.Name = "m_btnDisable";
            this.m_btnDisable.Size = new System.Drawing.Size(23, 22);
            this.m_btnDisable.Text = "[Enable/Disable]";
            this.m_btnDisable.Click += new System.EventHandler(this.m_btnDisable_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // m_btnDeleteAll
            // 
            this.m_btnDeleteAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnDeleteAll.Image = zalroviomsg.breakpoints;
            this.m_btnDeleteAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnDeleteAll.Name = "m_btnDeleteAll";
            this.m_btnDeleteAll.Size = new System.Drawing.Size(23, 22);
            this.m_btnDeleteAll.Text = "[Delete All]";
            this.m_btnDeleteAll.Click += new System.EventHandler(this.m_btnDeleteAll_Click);
            // 
            // m_btnDisableAll
            // 
            this.m_btnDisableAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnDisableAll.Image = zalroviomsg.breakpoints;
            this.m_btnDisableAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnDisableAll.Name = "m_btnDisableAll";
            this.m_btnDisableAll.Size = new System.Drawing.Size(23, 22);
            this.m_btnDisableAll.Text = "[Enable/Disable All]";
            this.m_btnDisableAll.Click += new System.EventHandler(this.m_btnDisableAll_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // m_btnColumns
            // 
            this.m_btnColumns.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.m_btnColumns.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_menuType,
            this.m_menuLocation,
            this.m_menuHitCount,
            this.m_menuCondition});
            this.m_btnColumns.Image = zalroviomsg.breakpoints;
            this.m_btnColumns.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnColumns.Name = "m_btnColumns";
            this.m_btnColumns.Size = new System.Drawing.Size(76, 22);
            this.m_btnColumns.Text = "[Columns]";
            // 
            // m_menuType
            // 
            this.m_menuType.Checked = true;
            this.m_menuType.CheckOnClick = true;
            this.m_menuType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_menuType.Enabled = false;
            this.m_menuType.Name = "m_menuType";
            this.m_menuType.Size = new System.Drawing.Size(135, 22);
            this.m_menuType.Text = "[Type]";
            // 
            // m_menuLocation
            // 
            this.m_menuLocation.Checked = true;
            this.m_menuLocation.CheckOnClick = true;
            this.m_menuLocation.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_menuLocation.Name = "m_menuLocation";
            this.m_menuLocation.Size = new System.Drawing.Size(135, 22);
            this.m_menuLocation.Text = "[Location]";
            this.m_menuLocation.Click += new System.EventHandler(this.Columns_Clicked);
            // 
            // m_menuHitCount
            // 
            this.m_menuHitCount.Checked = true;
            this.m_menuHitCount.CheckOnClick = true;
            this.m_menuHitCount.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_menuHitCount.Name = "m_menuHitCount";
            this.m_menuHitCount.Size = new System.Drawing.Size(135, 22);
            this.m_menuHitCount.Text = "[Hit Count]";
            this.m_menuHitCount.Click += new System.EventHandler(this.Columns_Clicked);
            // 
            // m_menuCondition
            // 
            this.m_menuCondition.Checked = true;
            this.m_menuCondition.CheckOnClick = true;
            this.m_menuCondition.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_menuCondition.Name = "m_menuCondition";
            this.m_menuCondition.Size = new System.Drawing.Size(135, 22);
            this.m_menuCondition.Text = "[Condition]";
            this.m_menuCondition.Click += new System.EventHandler(this.Columns_Clicked);
            // 
            // CyBreakpointMgrView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_toolstrip);
            this.Controls.Add(this.m_fullpath);
            this.Controls.Add(this.m_listview);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.MinimumSize = new System.Drawing.Size(262, 102);
            this.Name = "CyBreakpointMgrView";
            this.Size = new System.Drawing.Size(502, 145);
            this.m_toolstrip.ResumeLayout(false);
            this.m_toolstrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox m_fullpath;
        private System.Windows.Forms.ColumnHeader m_colType;
        private System.Windows.Forms.ListView m_listview;
        private System.Windows.Forms.ColumnHeader m_colLocation;
        private System.Windows.Forms.ColumnHeader m_colHitCount;
        private System.Windows.Forms.ColumnHeader m_colCondition;
        private System.Windows.Forms.ToolStrip m_toolstrip;
        private System.Windows.Forms.ToolStripDropDownButton m_btnNew;
        private System.Windows.Forms.ToolStripMenuItem m_menuAddress;
        private System.Windows.Forms.ToolStripMenuItem m_menuFileLine;
        private System.Windows.Forms.ToolStripMenuItem m_menuFunction;
        private System.Windows.Forms.ToolStripButton m_btnDelete;
        private System.Windows.Forms.ToolStripButton m_btnDeleteAll;
        private System.Windows.Forms.ToolStripButton m_btnDisableAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripDropDownButton m_btnColumns;
        private System.Windows.Forms.ToolStripButton m_btnDisable;
        private System.Windows.Forms.ToolStripMenuItem m_menuType;
        private System.Windows.Forms.ToolStripMenuItem m_menuCondition;
        private System.Windows.Forms.ToolStripMenuItem m_menuHitCount;
        private System.Windows.Forms.ToolStripMenuItem m_menuLocation;
        private System.Windows.Forms.ToolStripMenuItem m_menuAddVarWatchpoint;
        private System.Windows.Forms.ToolStripMenuItem m_menuAddMemWatchpoint;
    }
}
