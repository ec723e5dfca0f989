using System.ComponentModel;

namespace NorleNo.Common.Debugger
{
    partial class CySelectDebugTargetForm
    {
        private IContainer components = null;
        private NorleNo.Common.Base.Controls.CyButton m_btnDisconnect;
        private System.Windows.Forms.ComboBox m_cboDevice;
        private System.Windows.Forms.Label m_lblStatus;
        private System.Windows.Forms.Label m_lblTitle;
        private NorleNo.Common.Base.Controls.CyButton m_btnAcquire;
        private NorleNo.Common.Base.Controls.CyCancelButton m_btnClose;
        private NorleNo.Common.Base.Controls.CyOkButton m_btnOk;
        private System.Windows.Forms.Panel m_pnlDivider;
        private NorleNo.Common.Base.Controls.CyButton m_btnApplySettings;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                m_tree.DoubleClick -= new System.EventHandler(m_tree_DoubleClick);
                m_tree.MouseClick -= new System.Windows.Forms.MouseEventHandler(m_tree_HandleMouseClick);
                m_tree.Selection.SelectionChanged -= new System.EventHandler<NorleNo.Common.Base.Controls.CyTableViewSelectionEventArgs<NorleNo.Common.Base.Controls.CyTableViewRow>>(m_tree_SelectionChanged);
                m_cboDevice.SelectedIndexChanged -= new System.EventHandler(m_cboDevice_SelectedIndexChanged);
                m_btnDisconnect.Click -= new System.EventHandler(m_btnDisconnect_Click);
                m_btnAcquire.Click -= new System.EventHandler(m_btnAcquire_Click);
                m_btnOk.Click -= new System.EventHandler(m_btnOk_Click);
                m_timer.Tick -= new System.EventHandler(HandleTimerTick);
                m_timer.Dispose();

                m_channelMenu.Dispose();
                m_channelMenu = null;
                m_targetMenu.Dispose();
                m_targetMenu = null;
                m_hwMgr = null;
                m_msgMgr = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CySelectDebugTargetForm));
            this.m_btnDisconnect = new NorleNo.Common.Base.Controls.CyButton();
            this.m_cboDevice = new System.Windows.Forms.ComboBox();
            this.m_lblStatus = new System.Windows.Forms.Label();
            this.m_lblTitle = new System.Windows.Forms.Label();
            this.m_btnAcquire = new NorleNo.Common.Base.Controls.CyButton();
            this.m_btnClose = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_btnOk = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_pnlDivider = new System.Windows.Forms.Panel();
            this.m_btnApplySettings = new NorleNo.Common.Base.Controls.CyButton();
            this.SuspendLayout();
            // 
            // m_btnDisconnect
            // 
            resources.ApplyResources(this.m_btnDisconnect, "m_btnDisconnect");
            this.m_btnDisconnect.Name = "m_btnDisconnect";
            this.m_btnDisconnect.Click += new System.EventHandler(this.m_btnDisconnect_Click);
            // 
            // m_cboDevice
            // 
            resources.ApplyResources(this.m_cboDevice, "m_cboDevice");
            this.m_cboDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboDevice.FormattingEnabled = true;
            this.m_cboDevice.Name = "m_cboDevice";
            this.m_cboDevice.SelectedIndexChanged += new System.EventHandler(this.m_cboDevice_SelectedIndexChanged);
            // 
            // m_lblStatus
            // 
            resources.ApplyResources(this.m_lblStatus, "m_lblStatus");
            this.m_lblStatus.Name = "m_lblStatus";
            // 
            // m_lblTitle
            // 
            resources.ApplyResources(this.m_lblTitle, "m_lblTitle");
            this.m_lblTitle.Name = "m_lblTitle";
            // 
            // m_btnAcquire
            // 
            resources.ApplyResources(this.m_btnAcquire, "m_btnAcquire");
            this.m_btnAcquire.Name = "m_btnAcquire";
            this.m_btnAcquire.Click += new System.EventHandler(this.m_btnAcquire_Click);
            // 
            // m_btnClose
            // 
            resources.ApplyResources(this.m_btnClose, "m_btnClose");
            this.m_btnClose.Name = "m_btnClose";
            this.m_btnClose.UseVisualStyleBackColor = true;
            // 
            // m_btnOk
            // 
            resources.ApplyResources(this.m_btnOk, "m_btnOk");
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.UseVisualStyleBackColor = true;
            // 
            // m_pnlDivider
            // 
            resources.ApplyResources(this.m_pnlDivider, "m_pnlDivider");
            this.m_pnlDivider.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_pnlDivider.Name = "m_pnlDivider";
            // 
            // m_btnApplySettings
            // 
            resources.ApplyResources(this.m_btnApplySettings, "m_btnApplySettings");
            this.m_btnApplySettings.Name = "m_btnApplySettings";
            this.m_btnApplySettings.Click += new System.EventHandler(this.m_btnApplySettings_Click);
            // 
            // CySelectDebugTargetForm
            // 
            this.AcceptButton = this.m_btnOk;
            this.CancelButton = this.m_btnClose;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_btnApplySettings);
            this.Controls.Add(this.m_pnlDivider);
            this.Controls.Add(this.m_btnClose);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_btnAcquire);
            this.Controls.Add(this.m_lblTitle);
            this.Controls.Add(this.m_lblStatus);
            this.Controls.Add(this.m_cboDevice);
            this.Controls.Add(this.m_btnDisconnect);
            this.Name = "CySelectDebugTargetForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
