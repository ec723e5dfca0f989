namespace NorleNo.Common.Debugger.Properties
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;
    using NorleNo.JalneMex;
    using NorleNo.Framework;

    public class GarneZaGeneralOptionsControl : UserControl, ICyOptionsControl
    {
        private const int BIN = 0;
        private const int OCT = 1;
        private const int DEC = 2;
        private const int HEX = 3;

        private GarneZaSettings m_settings;
        private bool m_internallyUpdating;

        #region - Constructor -
        public GarneZaGeneralOptionsControl(GarneZaSettings settings)
        {
            this.InitializeComponent();
            this.m_settings = settings;
            
            // Set up the combo box items here.
            this.m_cboRadix.Items.Add(zalrovioviewmsg.generic_menu_bin);
            this.m_cboRadix.Items.Add(zalrovioviewmsg.generic_menu_oct);
            this.m_cboRadix.Items.Add(zalrovioviewmsg.generic_menu_dec);
            this.m_cboRadix.Items.Add(zalrovioviewmsg.generic_menu_hex);
            this.UpdateControlValuesFromSettings();

            this.m_chkDeleteAll.CheckedChanged += this.StateChanged;
            this.m_chkSoureMatch.CheckedChanged += this.StateChanged;
            
            this.m_txtChildren.TextChanged += this.StateChanged;
            this.m_txtChildren.KeyPress += m_txtChildren_KeyPress;
            
            this.m_radBreakpoint.CheckedChanged += this.StateChanged;
            this.m_radMain.CheckedChanged += this.StateChanged;
            this.m_radResetVector.CheckedChanged += this.StateChanged;
            this.m_cboRadix.SelectedIndexChanged += this.StateChanged;
            this.m_chkCord.CheckedChanged += this.CordStateChanged;
            
            this.m_chkDisableIsrOnStep.CheckedChanged += this.StateChanged;
            this.m_chkReset.CheckedChanged += this.StateChanged;
            this.m_chkDisassembly.CheckedChanged += this.StateChanged;
            this.m_chkBuildFailDebug.CheckedChanged += this.StateChanged;
        }

        private void PerformDispose()
        {
            this.m_chkDeleteAll.CheckedChanged -= this.StateChanged;
            this.m_chkSoureMatch.CheckedChanged -= this.StateChanged;

            this.m_txtChildren.TextChanged -= this.StateChanged;
            this.m_txtChildren.KeyPress -= this.m_txtChildren_KeyPress;
            
            this.m_radBreakpoint.CheckedChanged -= this.StateChanged;
            this.m_radMain.CheckedChanged -= this.StateChanged;
            this.m_radResetVector.CheckedChanged -= this.StateChanged;
            this.m_cboRadix.SelectedIndexChanged -= this.StateChanged;
            this.m_chkCord.CheckedChanged -= this.CordStateChanged;
            
            this.m_chkDisableIsrOnStep.CheckedChanged -= this.StateChanged;
            this.m_chkReset.CheckedChanged -= this.StateChanged;
            this.m_chkDisassembly.CheckedChanged -= this.StateChanged;
            this.m_chkBuildFailDebug.CheckedChanged -= this.StateChanged;
        }
        #endregion

        #region - Events -
        #region - Data Validation -
        private void m_txtChildren_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only allow digits to be entered
            if ((e.KeyChar < 48) || (e.KeyChar > 57))
            {
                e.Handled = true;
            }

            // Make sure delete key and backspace still work
            if ((e.KeyChar == 8) || (e.KeyChar == 127))
            {
                e.Handled = false;
            }
        }
        #endregion
        #region - Value Changed -
        private void CordStateChanged(object sender, EventArgs e)
        {
            if (!this.m_internallyUpdating)
            {
                CyStsMsgDisp.CyDialogResult result = dbg.CordEnabled(CyApp.GetCurrentApp().MessageManager);
                if (CyStsMsgDisp.CyDialogResult.YES == result)
                {
                    CyBasic.RaiseEvent(this.m_dirty, this, e);
                }
                else
                {
                    // No, Cancel -- reset the control,
                    this.m_chkCord.CheckedChanged -= this.CordStateChanged;
                    this.m_chkCord.Checked = !this.m_chkCord.Checked;
                    this.m_chkCord.CheckedChanged += this.CordStateChanged;
                }
            }
        }

        private void StateChanged(object sender, EventArgs e)
        {
            if (!this.m_internallyUpdating)
            {
                CyBasic.RaiseEvent(this.m_dirty, this, e);
            }
        }
        #endregion
        #region - Overrides -
        /// <see cref="M:System.Windows.Forms.Control.OnLoad(EventArgs)" />
        protected override void OnLoad(EventArgs e)
        {
            // Call updateControlsFromSettings before the control is shown
            this.UpdateControlValuesFromSettings();
 
            base.OnLoad(e);
        }
        #endregion
        #endregion

        #region - Member Functions -
        private void UpdateControlValuesFromSettings()
        {
            this.m_internallyUpdating = true;
 
            this.m_chkDeleteAll.Checked = this.m_settings.DeleteAll;
            this.m_chkSoureMatch.Checked = this.m_settings.SourceMatch;

            this.m_txtChildren.Text = this.m_settings.ExpandChildren.ToString();
            this.m_chkCord.Checked = this.m_settings.DisableClearOnRead;
            
            this.m_chkDisableIsrOnStep.Checked = this.m_settings.DisableIsrOnStep;
            this.m_chkReset.Checked = this.m_settings.AutoResetAfterProgram;
            this.m_chkDisassembly.Checked = this.m_settings.AutoOpenDisassembly;
            this.m_chkBuildFailDebug.Checked = this.m_settings.AllowDebugIfBuildFailed;

            switch (this.m_settings.DefaultRadix)
            {
                case CyAutoDbgRadix.BIN:
                    this.m_cboRadix.SelectedIndex = BIN;
                    break;
                case CyAutoDbgRadix.OCT:
                    this.m_cboRadix.SelectedIndex = OCT;
                    break;
                case CyAutoDbgRadix.DEC:
                    this.m_cboRadix.SelectedIndex = DEC;
                    break;
                case CyAutoDbgRadix.HEX:
                    this.m_cboRadix.SelectedIndex = HEX;
                    break;
                case CyAutoDbgRadix.VHEX:
                    break;
                default:
                    break;
            }
            this.m_cboRadix.SelectedValue = this.m_settings.DefaultRadix;

            switch (this.m_settings.RunTo)
            {
                case CyRunDebugTill.FIRST_BREAKPOINT:
                    this.m_radBreakpoint.Checked = true;
                    break;
                case CyRunDebugTill.MAIN:
                    this.m_radMain.Checked = true;
                    break;
                case CyRunDebugTill.RESET_VECTOR:
                    this.m_radResetVector.Checked = true;
                    break;
                default:
                    break;
            }
            this.m_internallyUpdating = false;
        }

        public void OnApplyOk()
        {
            this.m_settings.SourceMatch = this.m_chkSoureMatch.Checked;
            this.m_settings.DeleteAll = this.m_chkDeleteAll.Checked;
            this.m_settings.AutoResetAfterProgram = this.m_chkReset.Checked;
            this.m_settings.DisableClearOnRead = this.m_chkCord.Checked;
            this.m_settings.DisableIsrOnStep = this.m_chkDisableIsrOnStep.Checked; 
            this.m_settings.AutoOpenDisassembly = this.m_chkDisassembly.Checked;
            this.m_settings.AllowDebugIfBuildFailed = this.m_chkBuildFailDebug.Checked;

            Int32 children;
            if (Int32.TryParse(this.m_txtChildren.Text, out children))
            {
                if (children < 1)
                {
                    children = 1;
                }

                if (children > 999)
                {
                    children = 999;
                }
                this.m_settings.ExpandChildren = children;
            }
          
            Int32 si = this.m_cboRadix.SelectedIndex;
            switch ((si)) 
            {
                case BIN:
                    this.m_settings.DefaultRadix = CyAutoDbgRadix.BIN;
                    break;
                case OCT:
                    this.m_settings.DefaultRadix = CyAutoDbgRadix.OCT;
                    break;
                case DEC:
                    this.m_settings.DefaultRadix = CyAutoDbgRadix.DEC;
                    break;
                case HEX:
                    this.m_settings.DefaultRadix = CyAutoDbgRadix.HEX;
                    break;
            }

            this.m_settings.RunTo = this.m_radResetVector.Checked ? CyRunDebugTill.RESET_VECTOR : (this.m_radBreakpoint.Checked ? CyRunDebugTill.FIRST_BREAKPOINT : CyRunDebugTill.MAIN);

            this.m_txtChildren.Text = this.m_settings.ExpandChildren.ToString();
            this.m_settings.Save();
        }

        public void ResetToDefaults()
        {
            this.m_settings.ShowDefaults(this.UpdateControlValuesFromSettings, new string[] {
                "SourceMatch",
                "DeleteAll",
                "ExpandChildren",
                "RunTo",
                "DefaultRadix",
                "AutoResetAfterProgram",
                "DisableClearOnRead",
                "DisableIsrOnStep",
                "AutoOpenDisassembly",
                "AllowDebugIfBuildFailed" });
        } 
        #endregion
        
        #region - Windows Form Designer generated code -
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.PerformDispose();
            }

            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GarneZaGeneralOptionsControl));
            this.m_chkDeleteAll = new System.Windows.Forms.CheckBox();
            this.m_chkSoureMatch = new System.Windows.Forms.CheckBox();
            this.m_txtChildren = new System.Windows.Forms.TextBox();
            this.m_radResetVector = new System.Windows.Forms.RadioButton();
            this.m_radMain = new System.Windows.Forms.RadioButton();
            this.m_radBreakpoint = new System.Windows.Forms.RadioButton();
            this.m_cboRadix = new System.Windows.Forms.ComboBox();
            this.m_chkCord = new System.Windows.Forms.CheckBox();
            this.m_chkDisableIsrOnStep = new System.Windows.Forms.CheckBox();
            this.m_chkReset = new System.Windows.Forms.CheckBox();
            this.m_chkDisassembly = new System.Windows.Forms.CheckBox();
            this.m_chkBuildFailDebug = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.Label m_lblExpand = new System.Windows.Forms.Label();
            System.Windows.Forms.Label m_lblChildren = new System.Windows.Forms.Label();
            System.Windows.Forms.Label m_lblRadix = new System.Windows.Forms.Label();
            System.Windows.Forms.GroupBox groupBox1 = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.FlowLayoutPanel flowOuter = new System.Windows.Forms.FlowLayoutPanel();
            System.Windows.Forms.FlowLayoutPanel m_childrenPanel = new System.Windows.Forms.FlowLayoutPanel();
            System.Windows.Forms.FlowLayoutPanel radixPanel = new System.Windows.Forms.FlowLayoutPanel();
            System.Windows.Forms.FlowLayoutPanel resetPanel = new System.Windows.Forms.FlowLayoutPanel();
            groupBox1.SuspendLayout();
            flowOuter.SuspendLayout();
            m_childrenPanel.SuspendLayout();
            radixPanel.SuspendLayout();
            resetPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_chkDeleteAll
            // 
            resources.ApplyResources(this.m_chkDeleteAll, "m_chkDeleteAll");
            this.m_chkDeleteAll.Name = "m_chkDeleteAll";
            this.m_chkDeleteAll.UseVisualStyleBackColor = true;
            // 
            // m_chkSoureMatch
            // 
            resources.ApplyResources(this.m_chkSoureMatch, "m_chkSoureMatch");
            this.m_chkSoureMatch.Name = "m_chkSoureMatch";
            this.m_chkSoureMatch.UseVisualStyleBackColor = true;
            // 
            // m_lblExpand
            // 
            resources.ApplyResources(m_lblExpand, "m_lblExpand");
            m_lblExpand.Name = "m_lblExpand";
            // 
            // m_lblChildren
            // 
            resources.ApplyResources(m_lblChildren, "m_lblChildren");
            m_lblChildren.Name = "m_lblChildren";
            // 
            // m_txtChildren
            // 
            resources.ApplyResources(this.m_txtChildren, "m_txtChildren");
            this.m_txtChildren.Name = "m_txtChildren";
            // 
            // m_radResetVector
            // 
            resources.ApplyResources(this.m_radResetVector, "m_radResetVector");
            this.m_radResetVector.Name = "m_radResetVector";
            this.m_radResetVector.UseVisualStyleBackColor = true;
            // 
            // m_radMain
            // 
            resources.ApplyResources(this.m_radMain, "m_radMain");
            this.m_radMain.Checked = true;
            this.m_radMain.Name = "m_radMain";
            this.m_radMain.TabStop = true;
            this.m_radMain.UseVisualStyleBackColor = true;
            // 
            // m_radBreakpoint
            // 
            resources.ApplyResources(this.m_radBreakpoint, "m_radBreakpoint");
            this.m_radBreakpoint.Name = "m_radBreakpoint";
            this.m_radBreakpoint.UseVisualStyleBackColor = true;
            // 
            // m_lblRadix
            // 
            resources.ApplyResources(m_lblRadix, "m_lblRadix");
            m_lblRadix.Name = "m_lblRadix";
            // 
            // m_cboRadix
            // 
            resources.ApplyResources(this.m_cboRadix, "m_cboRadix");
            this.m_cboRadix.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboRadix.FormattingEnabled = true;
            this.m_cboRadix.Name = "m_cboRadix";
            // 
            // m_chkCord
            // 
            resources.ApplyResources(this.m_chkCord, "m_chkCord");
            this.m_chkCord.Checked = true;
            this.m_chkCord.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_chkCord.Name = "m_chkCord";
            this.m_chkCord.UseVisualStyleBackColor = true;
            // 
            // m_chkDisableIsrOnStep
            // 
            resources.ApplyResources(this.m_chkDisableIsrOnStep, "m_chkDisableIsrOnStep");
            this.m_chkDisableIsrOnStep.Checked = true;
            this.m_chkDisableIsrOnStep.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_chkDisableIsrOnStep.Name = "m_chkDisableIsrOnStep";
            this.m_chkDisableIsrOnStep.UseVisualStyleBackColor = true;
            // 
            // m_chkReset
            // 
            resources.ApplyResources(this.m_chkReset, "m_chkReset");
            this.m_chkReset.Checked = true;
            this.m_chkReset.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_chkReset.Name = "m_chkReset";
            this.m_chkReset.UseVisualStyleBackColor = true;
            // 
            // m_chkDisassembly
            // 
            resources.ApplyResources(this.m_chkDisassembly, "m_chkDisassembly");
            this.m_chkDisassembly.Checked = true;
            this.m_chkDisassembly.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_chkDisassembly.Name = "m_chkDisassembly";
            this.m_chkDisassembly.UseVisualStyleBackColor = true;
            // 
            // m_chkBuildFailDebug
            // 
            resources.ApplyResources(this.m_chkBuildFailDebug, "m_chkBuildFailDebug");
            this.m_chkBuildFailDebug.Name = "m_chkBuildFailDebug";
            this.m_chkBuildFailDebug.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(resetPanel);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // flowOuter
            // 
            resources.ApplyResources(flowOuter, "flowOuter");
            flowOuter.Controls.Add(m_childrenPanel);
            flowOuter.Controls.Add(radixPanel);
            flowOuter.Controls.Add(groupBox1);
            flowOuter.Controls.Add(this.m_chkDeleteAll);
            flowOuter.Controls.Add(this.m_chkSoureMatch);
            flowOuter.Controls.Add(this.m_chkCord);
            flowOuter.Controls.Add(this.m_chkDisableIsrOnStep);
            flowOuter.Controls.Add(this.m_chkReset);
            flowOuter.Controls.Add(this.m_chkDisassembly);
            flowOuter.Controls.Add(this.m_chkBuildFailDebug);
            flowOuter.Name = "flowOuter";
            // 
            // m_childrenPanel
            // 
            resources.ApplyResources(m_childrenPanel, "m_childrenPanel");
            m_childrenPanel.Controls.Add(m_lblExpand);
            m_childrenPanel.Controls.Add(this.m_txtChildren);
            m_childrenPanel.Controls.Add(m_lblChildren);
            m_childrenPanel.Name = "m_childrenPanel";
            // 
            // radixPanel
            // 
            resources.ApplyResources(radixPanel, "radixPanel");
            radixPanel.Controls.Add(m_lblRadix);
            radixPanel.Controls.Add(this.m_cboRadix);
            radixPanel.Name = "radixPanel";
            // 
            // resetPanel
            // 
            resources.ApplyResources(resetPanel, "resetPanel");
            resetPanel.Controls.Add(this.m_radResetVector);
            resetPanel.Controls.Add(this.m_radMain);
            resetPanel.Controls.Add(this.m_radBreakpoint);
            resetPanel.Name = "resetPanel";
            // 
            // GarneZaGeneralOptionsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(flowOuter);
            this.Name = "GarneZaGeneralOptionsControl";
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            flowOuter.ResumeLayout(false);
            flowOuter.PerformLayout();
            m_childrenPanel.ResumeLayout(false);
            m_childrenPanel.PerformLayout();
            radixPanel.ResumeLayout(false);
            radixPanel.PerformLayout();
            resetPanel.ResumeLayout(false);
            resetPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region < ICyOptionsControl Members >
        /// <see cref="ICyOptionsControl.Dirty" />
        public event EventHandler Dirty
        {
            add
            {
                lock (this.m_lock)
                {
                    this.m_dirty += value;
                }
            }
            remove
            {
                lock (this.m_lock)
                {
                    this.m_dirty -= value;
                }
            }
        }

        /// <see cref="ICyOptionsControl.Control" />
        public Control Control
        {
            get
            {
                return this;
            }
        }
        #endregion
        #region - Member Variables -
        private object m_lock = new object();
        /// <summary>
        /// Event notifier for when the control content has changed
        /// </summary>
        private event EventHandler m_dirty;

        private IContainer components;
        private CheckBox m_chkDeleteAll;
        private CheckBox m_chkSoureMatch;
        private TextBox m_txtChildren;
        private RadioButton m_radResetVector;
        private RadioButton m_radMain;
        private RadioButton m_radBreakpoint;
        private ComboBox m_cboRadix;
        private CheckBox m_chkCord;
        private CheckBox m_chkDisableIsrOnStep;
        private CheckBox m_chkReset;
        private CheckBox m_chkDisassembly;
        private CheckBox m_chkBuildFailDebug;
        #endregion
    }
}
