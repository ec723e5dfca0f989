/*
 * Options page for a named port. It lets the user choose the transfer protocol associated with
 * that port and edit the settings control for that protocol. The constructor loads every
 * protocol's settings and fills the combo box with the dictionary keys. It then selects the saved
 * association, first defaulting to and saving the first protocol if none exists. That selection
 * fires `SelectedIndexChanged`, which hosts the matching control and records the association. OK
 * saves all settings, Cancel reloads them, and `Dirty` forwards change notifications from every
 * settings control and the combo box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;
using PP_Accessor;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    /// <summary>
    /// Options UI for PPIO
    /// </summary>
    internal class CyPPIOOptions : UserControl, ICyLiveOptionsControl
    {
        private string m_name;
        /// <summary>
        /// The combo box items are exactly these keys, so `m_settings[item]` in the selection
        /// handler always finds an entry.
        /// </summary>
        private CyDictionary<CyTransferProtocol, CyPortSettingsControl> m_settings;

        private IContainer components;
        private Label m_lblProtocol;
        private ComboBox m_cboProtocol;
        private Panel m_pnlHost;
        private TableLayoutPanel tableLayoutPanel1;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="name">uniqueName</param>
        /// <param name="settings">settings</param>
        internal CyPPIOOptions(string name, CyDictionary<CyTransferProtocol, CyPortSettingsControl> settings)
        {
            InitializeComponent();

            m_name = name;
            m_settings = settings;

            // Hooked before `SelectedItem` is set at the end, so the initial selection already
            // hosts a settings control.
            m_cboProtocol.SelectedIndexChanged += m_cboProtocol_SelectedIndexChanged;
            // Mono writes a flags value together with the names of the enum's zero aliases.
            m_cboProtocol.Format += (sender, e) => e.Value = Enum.GetName(typeof(CyTransferProtocol), e.ListItem);

            foreach (var pair in m_settings)
            {
                pair.Value.LoadSettings();
                m_cboProtocol.Items.Add(pair.Key);
                pair.Value.Control.Dock = DockStyle.Fill;
            }

            SolmeRexSettings settingsGen = SolmeRexPlugin.GetAppPlugin().GeneralSettings;
            CyTransferProtocol associatedProtocol = settingsGen.GetAssociatedProtocol(name);
            // verify an associated protocol is defined and if not, will default to
            // the first protocol and set this 'new' channel to use it.
            if (associatedProtocol == CyTransferProtocol.None)
            {
                // Requires at least one entry in `settings`; with an empty dictionary, `Items[0]`
                // throws.
                associatedProtocol = (CyTransferProtocol)m_cboProtocol.Items[0];
                ApplySetting(m_name, associatedProtocol);

                // Saving the General Settings so that the association is saved now.
                SolmeRexPlugin.GetAppPlugin().GeneralSettings.Save();
            }

            // trigger the control update.
            m_cboProtocol.SelectedItem = associatedProtocol;
        }

        internal CyTransferProtocol SelectedProtocol
        {
            get { return (CyTransferProtocol)m_cboProtocol.SelectedItem; }
        }

        private void PerformDispose()
        {
            // `Controls.Clear` detaches the hosted settings control without disposing it, so the
            // controls owned by the dictionary stay usable.
            m_pnlHost.Controls.Clear();

            m_cboProtocol.SelectedIndexChanged -= m_cboProtocol_SelectedIndexChanged;
        }

        private void m_cboProtocol_SelectedIndexChanged(object sender, EventArgs e)
        {
            CyTransferProtocol item = (CyTransferProtocol)m_cboProtocol.SelectedItem;

            // Clearing before adding keeps exactly one settings control in the host panel.
            m_pnlHost.Controls.Clear();
            ScrollableControl c = m_settings[item].Control as ScrollableControl;
            if (c != null)
            {
                c.AutoScroll = true;
            }
            m_pnlHost.Controls.Add(m_settings[item].Control);
            // The association is written to `GeneralSettings` in memory on every selection. It is
            // saved to disk only by `OnApplyOk` or the constructor's default path, and
            // `OnApplyCancel` undoes it through `Reload`.
            ApplySetting(m_name, item);
        }

        internal static void ApplySetting(string name, CyTransferProtocol protocol)
        {
            SolmeRexPlugin.GetAppPlugin().GeneralSettings.SetAssociatedProtocol(name, protocol);
        }

        #region ICyLiveOptionsControl Members

        public event EventHandler Dirty
        {
            add
            {
                // Every settings control plus the combo box gets the handler, so any edit or
                // protocol change marks the page dirty; `remove` must mirror this set exactly.
                foreach (var pair in m_settings)
                {
                    pair.Value.OnSettingChange += value;
                }
                m_cboProtocol.SelectedIndexChanged += value;
            }
            remove
            {
                foreach (var pair in m_settings)
                {
                    pair.Value.OnSettingChange -= value;
                }
                m_cboProtocol.SelectedIndexChanged -= value;
            }
        }

        public Control Control { get { return this; } }

        public void OnApplyOk()
        {
            foreach (var pair in m_settings)
            {
                pair.Value.SaveSettings();
            }
            SolmeRexPlugin.GetAppPlugin().GeneralSettings.Save();
        }

        public void OnApplyCancel()
        {
            foreach (var pair in m_settings)
            {
                pair.Value.LoadSettings();
            }
            // The reload comes before reading the association, so the combo box reverts to the
            // saved protocol; setting `SelectedItem` then re-runs the handler, which writes that
            // same value back.
            SolmeRexPlugin.GetAppPlugin().GeneralSettings.Reload();
            m_cboProtocol.SelectedItem = SolmeRexPlugin.GetAppPlugin().GeneralSettings.GetAssociatedProtocol(m_name);
        }

        /// <summary>
        /// Only the per-protocol settings are reset; the port's protocol association is left as it
        /// is.
        /// </summary>
        public void ResetToDefaults()
        {
            foreach (var pair in m_settings)
            {
                pair.Value.RestoreDefaults();
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Exposes that the parent's 'Dispose/Close' was called. this can be
        /// used as a cue to dispose/close other resources for use with a form 
        /// asks for a form's Dispose() but is pending cancel/ok for the options
        /// dialog.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The hosted control is detached and the handler unhooked only when disposing, not
            // during finalization.
            if(disposing)
            {
                PerformDispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CyPPIOOptions));
            this.m_lblProtocol = new Label();
            this.m_cboProtocol = new ComboBox();
            this.m_pnlHost = new Panel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_lblProtocol
            // 
            resources.ApplyResources(this.m_lblProtocol, "m_lblProtocol");
            this.m_lblProtocol.Name = "m_lblProtocol";
            // 
            // m_cboProtocol
            // 
            resources.ApplyResources(this.m_cboProtocol, "m_cboProtocol");
            this.m_cboProtocol.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_cboProtocol.FormattingEnabled = true;
            this.m_cboProtocol.Name = "m_cboProtocol";
            // 
            // m_pnlHost
            // 
            resources.ApplyResources(this.m_pnlHost, "m_pnlHost");
            this.m_pnlHost.BorderStyle = BorderStyle.FixedSingle;
            this.m_pnlHost.Name = "m_pnlHost";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.m_lblProtocol, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_cboProtocol, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // CyPPIOOptions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.m_pnlHost);
            this.Name = "CyPPIOOptions";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
