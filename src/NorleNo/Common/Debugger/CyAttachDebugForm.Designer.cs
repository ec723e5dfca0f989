namespace NorleNo.Common.Debugger
{
    partial class CyAttachDebugForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyAttachDebugForm));
            this.m_btnCancel = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_btnOk = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_lblProject = new System.Windows.Forms.Label();
            this.m_txtDebug = new System.Windows.Forms.TextBox();
            this.m_chkHalt = new System.Windows.Forms.CheckBox();
            this.m_lblTargets = new System.Windows.Forms.Label();
            this.m_pnlTargets = new System.Windows.Forms.Panel();
            this.m_btnBrowse = new System.Windows.Forms.Button();
            this.m_btnRefresh = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.CausesValidation = false;
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_btnOk
            // 
            resources.ApplyResources(this.m_btnOk, "m_btnOk");
            this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.UseVisualStyleBackColor = true;
            this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
            // 
            // m_lblProject
            // 
            resources.ApplyResources(this.m_lblProject, "m_lblProject");
            this.m_lblProject.Name = "m_lblProject";
            // 
            // m_txtDebug
            // 
            resources.ApplyResources(this.m_txtDebug, "m_txtDebug");
            this.m_txtDebug.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.m_txtDebug.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.m_txtDebug.Name = "m_txtDebug";
            // 
            // m_chkHalt
            // 
            resources.ApplyResources(this.m_chkHalt, "m_chkHalt");
            this.m_chkHalt.Name = "m_chkHalt";
            this.m_chkHalt.UseVisualStyleBackColor = true;
            // 
            // m_lblTargets
            // 
            resources.ApplyResources(this.m_lblTargets, "m_lblTargets");
            this.m_lblTargets.Name = "m_lblTargets";
            // 
            // m_pnlTargets
            // 
            resources.ApplyResources(this.m_pnlTargets, "m_pnlTargets");
            this.m_pnlTargets.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_pnlTargets.Name = "m_pnlTargets";
            // 
            // m_btnBrowse
            // 
            resources.ApplyResources(this.m_btnBrowse, "m_btnBrowse");
            this.m_btnBrowse.Name = "m_btnBrowse";
            this.m_btnBrowse.UseVisualStyleBackColor = true;
            this.m_btnBrowse.Click += new System.EventHandler(this.m_btnBrowse_Click);
            // 
            // m_btnRefresh
            // 
            resources.ApplyResources(this.m_btnRefresh, "m_btnRefresh");
            this.m_btnRefresh.Name = "m_btnRefresh";
            this.m_btnRefresh.UseVisualStyleBackColor = true;
            this.m_btnRefresh.Click += new System.EventHandler(this.OnRefreshButtonClick);
            // 
            // CyAttachDebugForm
            // 
            this.AcceptButton = this.m_btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.Controls.Add(this.m_btnRefresh);
            this.Controls.Add(this.m_btnBrowse);
            this.Controls.Add(this.m_lblTargets);
            this.Controls.Add(this.m_chkHalt);
            this.Controls.Add(this.m_txtDebug);
            this.Controls.Add(this.m_lblProject);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_pnlTargets);
            this.Name = "CyAttachDebugForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CyAttachDebugForm_FormClosed);
            this.Shown += new System.EventHandler(this.CyAttachDebugForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label m_lblProject;
        private System.Windows.Forms.TextBox m_txtDebug;
        private System.Windows.Forms.CheckBox m_chkHalt;
        private System.Windows.Forms.Label m_lblTargets;
        private Common.Base.Controls.CyTableView<Common.Base.Controls.CyTableViewRowSelector> m_tblTargets;
        private Common.Base.Controls.CyOkButton m_btnOk;
        private Common.Base.Controls.CyCancelButton m_btnCancel;
        private System.Windows.Forms.ImageList m_imgList;
        private System.Windows.Forms.Panel m_pnlTargets;
        private System.Windows.Forms.Button m_btnBrowse;
        private System.Windows.Forms.Button m_btnRefresh;
    }
}
