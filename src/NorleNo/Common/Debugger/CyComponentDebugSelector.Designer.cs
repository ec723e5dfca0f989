using System;
using System.Windows.Forms;
using System.Collections.Generic;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Debugger 
{
    partial class CyComponentDebugSelector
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyComponentDebugSelector));
            NorleNo.Common.Base.Controls.CyTableViewBase.CyImageList cyImageList1 = new NorleNo.Common.Base.Controls.CyTableViewBase.CyImageList();
            this.m_pnlBorder = new System.Windows.Forms.Panel();
            this.m_treeComponents = new NorleNo.Common.Base.Controls.CyTreeView();
            this.m_btnOk = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_btnCancel = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_pnlSeperator = new System.Windows.Forms.Panel();
            this.m_toolStrip = new System.Windows.Forms.ToolStrip();
            this.m_btnExpandAll = new System.Windows.Forms.ToolStripButton();
            this.m_btnCollapseAll = new System.Windows.Forms.ToolStripButton();
            this.m_btnCheckAll = new System.Windows.Forms.ToolStripButton();
            this.m_btnUncheckAll = new System.Windows.Forms.ToolStripButton();
            this.m_pnlBorder.SuspendLayout();
            this.m_toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_pnlBorder
            // 
            resources.ApplyResources(this.m_pnlBorder, "m_pnlBorder");
            this.m_pnlBorder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_pnlBorder.Controls.Add(this.m_treeComponents);
            this.m_pnlBorder.Name = "m_pnlBorder";
            // 
            // m_treeComponents
            // 
            this.m_treeComponents.BackColor = System.Drawing.SystemColors.Window;
            this.m_treeComponents.CheckBoxes = NorleNo.Common.Base.Controls.CyTreeView.CheckBoxDisplay.NODE_SETTABLE;
            this.m_treeComponents.CyTreeViewNodeSorter = null;
            resources.ApplyResources(this.m_treeComponents, "m_treeComponents");
            this.m_treeComponents.ForeColor = System.Drawing.SystemColors.WindowText;
            this.m_treeComponents.FullRowSelect = false;
            this.m_treeComponents.HideSelection = true;
            this.m_treeComponents.HotTracking = false;
            this.m_treeComponents.HotTrackingFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Underline);
            this.m_treeComponents.HotTrackingForeColor = System.Drawing.SystemColors.HotTrack;
            this.m_treeComponents.ImageIndex = -1;
            this.m_treeComponents.ImageKey = null;
            cyImageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.m_treeComponents.ImageList = cyImageList1;
            this.m_treeComponents.Indent = 19;
            this.m_treeComponents.ItemHeight = 18;
            this.m_treeComponents.LineColor = System.Drawing.SystemColors.GrayText;
            this.m_treeComponents.MakeId = ((NorleNo.Common.Base.Controls.CyTreeView.MakeUniqueIdDelegate)(resources.GetObject("m_treeComponents.MakeId")));
            this.m_treeComponents.Name = "m_treeComponents";
            this.m_treeComponents.PathSeperator = "\\";
            this.m_treeComponents.Scrollable = true;
            this.m_treeComponents.SelectedNode = null;
            this.m_treeComponents.ShowHorizontalScrollBar = true;
            this.m_treeComponents.ShowLines = true;
            this.m_treeComponents.ShowNodeToolTips = false;
            this.m_treeComponents.ShowPlusMinus = true;
            this.m_treeComponents.ShowRootLines = false;
            this.m_treeComponents.Sorted = false;
            this.m_treeComponents.TabStop = false;
            // 
            // m_btnOk
            // 
            resources.ApplyResources(this.m_btnOk, "m_btnOk");
            this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.UseVisualStyleBackColor = true;
            this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.CausesValidation = false;
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_pnlSeperator
            // 
            resources.ApplyResources(this.m_pnlSeperator, "m_pnlSeperator");
            this.m_pnlSeperator.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_pnlSeperator.Name = "m_pnlSeperator";
            // 
            // m_toolStrip
            // 
            this.m_toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_btnExpandAll,
            this.m_btnCollapseAll,
            this.m_btnCheckAll,
            this.m_btnUncheckAll});
            resources.ApplyResources(this.m_toolStrip, "m_toolStrip");
            this.m_toolStrip.Name = "m_toolStrip";
            // 
            // m_btnExpandAll
            // 
            this.m_btnExpandAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_btnExpandAll, "m_btnExpandAll");
            this.m_btnExpandAll.Name = "m_btnExpandAll";
            this.m_btnExpandAll.Click += new System.EventHandler(this.m_btnExpandAll_Click);
            // 
            // m_btnCollapseAll
            // 
            this.m_btnCollapseAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_btnCollapseAll, "m_btnCollapseAll");
            this.m_btnCollapseAll.Name = "m_btnCollapseAll";
            this.m_btnCollapseAll.Click += new System.EventHandler(this.m_btnCollapseAll_Click);
            // 
            // m_btnCheckAll
            // 
            this.m_btnCheckAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_btnCheckAll, "m_btnCheckAll");
            this.m_btnCheckAll.Name = "m_btnCheckAll";
            this.m_btnCheckAll.Click += new System.EventHandler(this.m_btnCheckAll_Click);
            // 
            // m_btnUncheckAll
            // 
            this.m_btnUncheckAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_btnUncheckAll, "m_btnUncheckAll");
            this.m_btnUncheckAll.Name = "m_btnUncheckAll";
            this.m_btnUncheckAll.Click += new System.EventHandler(this.m_btnUncheckAll_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_toolStrip);
            this.Controls.Add(this.m_pnlSeperator);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_pnlBorder);
            this.Name = "CyComponentDebugSelector";
            this.m_pnlBorder.ResumeLayout(false);
            this.m_toolStrip.ResumeLayout(false);
            this.m_toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private CyComponentDebugMgr m_compMgr;
        private Panel m_pnlBorder;
        private CyTreeView m_treeComponents;
        private CyOkButton m_btnOk;
        private CyCancelButton m_btnCancel;
        private Panel m_pnlSeperator;
        private ToolStrip m_toolStrip;
        private ToolStripButton m_btnExpandAll;
        private ToolStripButton m_btnCollapseAll;
        private ToolStripButton m_btnCheckAll;
        private ToolStripButton m_btnUncheckAll;
    }
}
