/*
 * Lets users tune source control behaviour and decides when a source control action needs the
 * user's consent before it runs. CySCCSettings stores three user-scoped flags, plus an upgrade
 * marker that carries earlier values forward. CySCCStdGUI sends every list action through Run: an
 * action the user started, or one that touches no existing read-only file, goes straight to the
 * plugin delegate, and any other waits for a Yes/No box. CySCCPropertyEditor copies the settings
 * into check boxes, raises Dirty when a box changes, and writes the boxes back on apply.
 * CySCCPluginOptionsControl hands every options-page call on to the plugin's own page.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Scc;

namespace NorleNo.Framework.SCCMgr
{
    /// <summary>User settings of the source control manager (Tools > Options > Source Control).</summary>
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CySCCSettings : CyApplicationSettingsBase, ICySCCSettings_v1
    {
        public CySCCSettings()
        {
            // UpgradeRequired defaults to true, so a settings store with no saved value for it
            // first copies the earlier stored values in through Upgrade. Clearing the flag
            // afterwards keeps that copy from being repeated by this instance.
            if (UpgradeRequired)
            {
                Upgrade();
                UpgradeRequired = false;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool UpgradeRequired
        {
            // The indexer key must match the property name exactly, and the cast works because the
            // stored value comes from the "true" or "false" default.
            get { return (bool)this["UpgradeRequired"]; }
            set { this["UpgradeRequired"] = value; }
        }

        /// <summary>Add the files a build writes to source control.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool AddOutputToSCC
        {
            get { return (bool)this["AddOutputToSCC"]; }
            set { this["AddOutputToSCC"] = value; }
        }

        /// <summary>Write every source control action to the output window.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool LogSCCActions
        {
            get { return (bool)this["LogSCCActions"]; }
            set { this["LogSCCActions"] = value; }
        }

        /// <summary>Ask before adding build output to source control.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool PromptAddOutputToSCC
        {
            get { return (bool)this["PromptAddOutputToSCC"]; }
            set { this["PromptAddOutputToSCC"] = value; }
        }
    }

    /// <summary>
    /// The standard dialogs around a source control action: an action the program starts by itself
    /// (for example checking out a read-only file before saving it) is first put to the user; an
    /// action the user chose runs at once. Errors are left to the manager.
    /// </summary>
    public class CySCCStdGUI : ICySCCGUI_v1
    {
        public bool GUIHandlesErrors
        {
            get { return false; }
        }

        private static IEnumerable<KeyValuePair<string, CyCustErr>> Run(IEnumerable<string> canFilePaths, CySCCActionListDel del,
            string actionName, bool userInitiated, out bool userApproved)
        {
            // Files that are missing or already writable need no one's leave.
            userApproved = userInitiated || !canFilePaths.Any(f => File.Exists(f) && (File.GetAttributes(f) & FileAttributes.ReadOnly) != 0)
                || Ask(canFilePaths, actionName);
            // On No, the delegate never runs, and the caller gets an empty result along with
            // userApproved false.
            if (!userApproved)
            {
                return new List<KeyValuePair<string, CyCustErr>>();
            }
            return del(canFilePaths);
        }

        private static bool Ask(IEnumerable<string> canFilePaths, string actionName)
        {
            StringBuilder text = new StringBuilder();
            // The text starts with the action name, for example "Checkout these files?", and then
            // lists one path per line. All files are listed, including those that are missing or
            // already writable.
            text.AppendLine(string.Format("{0} these files?", actionName));
            foreach (string path in canFilePaths)
            {
                text.AppendLine(path);
            }
            // The box title is Application.ProductName, and only a Yes answer counts as consent.
            return MessageBox.Show(text.ToString(), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// Checkout, Checkin, UndoCheckout, AddItems, DeleteItems and HijackItems all pass through
        /// the same consent rule in Run, with nothing specific to each action.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CyCustErr>> Checkout(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved)
        {
            return Run(canFilePaths, del, actionName, userInitiated, out userApproved);
        }

        public IEnumerable<KeyValuePair<string, CyCustErr>> Checkin(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved)
        {
            return Run(canFilePaths, del, actionName, userInitiated, out userApproved);
        }

        public IEnumerable<KeyValuePair<string, CyCustErr>> UndoCheckout(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved)
        {
            return Run(canFilePaths, del, actionName, userInitiated, out userApproved);
        }

        public IEnumerable<KeyValuePair<string, CyCustErr>> AddItems(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved)
        {
            return Run(canFilePaths, del, actionName, userInitiated, out userApproved);
        }

        public IEnumerable<KeyValuePair<string, CyCustErr>> DeleteItems(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved)
        {
            return Run(canFilePaths, del, actionName, userInitiated, out userApproved);
        }

        public IEnumerable<KeyValuePair<string, CyCustErr>> HijackItems(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved)
        {
            return Run(canFilePaths, del, actionName, userInitiated, out userApproved);
        }

        /// <summary>Shows what the plugin tells about the item.</summary>
        public void GetProperties(string canFilePath, CySCCGetPropertiesDel del, string actionName)
        {
            // Whatever text the plugin delegate returns becomes the box body, and actionName
            // becomes its caption.
            MessageBox.Show(del(canFilePath), actionName);
        }

        public CyCustErr RenameFile(string canFilePath, string newFileName, CySCCRenameFileDel del, string actionName)
        {
            // Renames go straight to the plugin delegate without a prompt, and the delegate's
            // error object is returned unchanged.
            return del(canFilePath, newFileName);
        }

        public CyCustErr RenameDir(string canDirPath, string newDirName, CySCCRenameDirDel del, string actionName)
        {
            return del(canDirPath, newDirName);
        }
    }

    /// <summary>The general page of Tools > Options > Source Control.</summary>
    public class CySCCPropertyEditor : UserControl, ICyOptionsControl
    {
        private readonly CySCCSettings m_settings;
        private readonly CheckBox m_logBox = new CheckBox { Text = "Log source control actions in the Output window", AutoSize = true };
        private readonly CheckBox m_addOutputBox = new CheckBox { Text = "Add generated files to source control", AutoSize = true };
        private readonly CheckBox m_promptBox = new CheckBox { Text = "Ask before adding generated files", AutoSize = true };
        /// <summary>
        /// This holds the handlers added through the Dirty event, which are raised from
        /// StateChanged.
        /// </summary>
        private EventHandler m_dirty;

        public CySCCPropertyEditor(CySCCSettings settings)
        {
            m_settings = settings;
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            panel.Controls.AddRange(new Control[] { m_logBox, m_addOutputBox, m_promptBox });
            Controls.Add(panel);
            // The boxes are filled before the handlers are attached, so loading the stored values
            // does not mark the page dirty.
            UpdateFromSettings();
            m_logBox.CheckedChanged += StateChanged;
            m_addOutputBox.CheckedChanged += StateChanged;
            m_promptBox.CheckedChanged += StateChanged;
        }

        private void UpdateFromSettings()
        {
            m_logBox.Checked = m_settings.LogSCCActions;
            m_addOutputBox.Checked = m_settings.AddOutputToSCC;
            m_promptBox.Checked = m_settings.PromptAddOutputToSCC;
        }

        private void StateChanged(object sender, EventArgs e)
        {
            // Each real change of any of the three boxes reaches the Dirty subscribers, with this
            // page as the sender.
            CyBasic.RaiseEvent(m_dirty, this, e);
        }

        public event EventHandler Dirty
        {
            add { m_dirty += value; }
            remove { m_dirty -= value; }
        }

        public Control Control
        {
            get { return this; }
        }

        public void OnApplyOk()
        {
            m_settings.LogSCCActions = m_logBox.Checked;
            m_settings.AddOutputToSCC = m_addOutputBox.Checked;
            m_settings.PromptAddOutputToSCC = m_promptBox.Checked;
            // Save persists all user-scoped values of this settings object, not only the three
            // copied here.
            m_settings.Save();
        }

        public void ResetToDefaults()
        {
            // UpdateFromSettings runs after the handlers are attached, so any box whose value
            // changes on reset raises Dirty.
            m_settings.Reset();
            UpdateFromSettings();
        }
    }

    /// <summary>The options page of a source control plugin, shown in Tools > Options.</summary>
    public class CySCCPluginOptionsControl : ICyOptionsControl
    {
        private readonly ICyExtOptionControl_v1 m_page;

        public CySCCPluginOptionsControl(ICyExtOptionControl_v1 page)
        {
            m_page = page;
        }

        public event EventHandler Dirty
        {
            // Subscriptions go straight to the plugin's page, and this wrapper keeps no handler
            // list of its own.
            add { m_page.Dirty += value; }
            remove { m_page.Dirty -= value; }
        }

        public Control Control
        {
            get { return m_page.Control; }
        }

        public void OnApplyOk()
        {
            m_page.OnApplyOk();
        }

        public void ResetToDefaults()
        {
            m_page.ResetToDefaults();
        }
    }
}
