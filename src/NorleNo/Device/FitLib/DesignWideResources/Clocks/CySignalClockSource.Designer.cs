namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    partial class CySignalClockSource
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            NorleNo.Common.Base.Controls.CyTableViewBase.CyImageList cyImageList1 = new NorleNo.Common.Base.Controls.CyTableViewBase.CyImageList();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CySignalClockSource));
            this.m_showUnnamedCheckBox = new System.Windows.Forms.CheckBox();
            this.m_tree = new NorleNo.Common.Base.Controls.CyTreeView();
            this.SuspendLayout();
            // 
            // m_showUnnamedCheckBox
            // 
            this.m_showUnnamedCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_showUnnamedCheckBox.AutoSize = true;
            this.m_showUnnamedCheckBox.Location = new System.Drawing.Point(0, 203);
            this.m_showUnnamedCheckBox.Name = "m_showUnnamedCheckBox";
            this.m_showUnnamedCheckBox.Size = new System.Drawing.Size(180, 21);
            this.m_showUnnamedCheckBox.TabIndex = 1;
            this.m_showUnnamedCheckBox.Text = "Show un-named signals";
            this.m_showUnnamedCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_tree
            // 
            this.m_tree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tree.BackColor = System.Drawing.SystemColors.Window;
            this.m_tree.CheckBoxes = NorleNo.Common.Base.Controls.CyTreeView.CheckBoxDisplay.None;
            this.m_tree.CyTreeViewNodeSorter = null;
            this.m_tree.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_tree.ForeColor = System.Drawing.SystemColors.WindowText;
            this.m_tree.FullRowSelect = false;
            this.m_tree.HideSelection = true;
            this.m_tree.HotTracking = false;
            this.m_tree.HotTrackingFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Underline);
            this.m_tree.HotTrackingForeColor = System.Drawing.SystemColors.HotTrack;
            this.m_tree.ImageIndex = -1;
            this.m_tree.ImageKey = null;
            cyImageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.m_tree.ImageList = cyImageList1;
            this.m_tree.Indent = 19;
            this.m_tree.ItemHeight = 18;
            this.m_tree.LineColor = System.Drawing.SystemColors.GrayText;
            this.m_tree.Location = new System.Drawing.Point(0, 0);
            this.m_tree.MakeId = ((NorleNo.Common.Base.Controls.CyTreeView.MakeUniqueIdDelegate)(resources.GetObject("m_tree.MakeId")));
            this.m_tree.Name = "m_tree";
            this.m_tree.PathSeperator = "\\";
            this.m_tree.Scrollable = true;
            this.m_tree.SelectedNode = null;
            this.m_tree.ShowHorizontalScrollBar = true;
            this.m_tree.ShowLines = true;
            this.m_tree.ShowNodeToolTips = false;
            this.m_tree.ShowPlusMinus = true;
            this.m_tree.ShowRootLines = true;
            this.m_tree.Size = new System.Drawing.Size(299, 197);
            this.m_tree.Sorted = false;
            this.m_tree.TabIndex = 0;
            this.m_tree.TabStop = false;
            this.m_tree.Text = "cyTreeView1";
            // 
            // CySignalClockSource
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tree);
            this.Controls.Add(this.m_showUnnamedCheckBox);
            this.Name = "CySignalClockSource";
            this.Size = new System.Drawing.Size(299, 224);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox m_showUnnamedCheckBox;
        private NorleNo.Common.Base.Controls.CyTreeView m_tree;
    }
}
