/*
 * Options page where the user either follows the locale or forces one datasheet language. The
 * constructor binds the combo box to the provider's language list, adding the saved code if it is
 * missing, and then wires both radio buttons and the combo box to StateChanged. OnLoad copies the
 * stored setting into the controls while m_loading is set, so those programmatic changes do not
 * raise Dirty. OnApplyOk writes the choice back only once the page has loaded. It stores either
 * the "default" code or the selected key, then saves.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Framework;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Library
{
    /// <summary>
    /// Options control for package localization settings. This control and this class will
    /// only be instantiated for interactive use of a Galdenia application.
    /// </summary>
    public class CyLanguageOptions : UserControl, ICyOptionsControl
    {
        /// <summary>
        /// Backing delegate for Dirty. Subscribers are added and removed only through the custom
        /// accessors, which lock m_lock.
        /// </summary>
        event EventHandler m_dirty;
        readonly object m_lock = new object();   // for locking the add/remover of the m_dirty event

        #region Constructors
        /// <summary>
        /// Constructor for options page for localization settings.
        /// </summary>
        /// <param name="settings">The settings object for this options page.</param>
        public CyLanguageOptions(Properties.CyLanguageSettings settings)
        {
            m_loading = false;
            m_settings = settings;

            InitializeComponent();

            Dictionary<string, string> langDict = 
                CyDatasheetProvider.GetDatasheetLanguageOptions();
            // A saved code that the provider does not list is appended so that
            // UpdateControlValuesFromSettings can still select it. Without it the combo box would
            // have no item whose Key matches the setting. Its display text comes from
            // GetLanguageDisplayFromCode, which falls back to the raw code if no culture matches.
            if (m_settings.DatasheetLanguage != CyLanguagePlugin.DefaultLanguageCode
                && !langDict.ContainsKey(m_settings.DatasheetLanguage))
            {
                string langDisplay = CyLanguagePlugin.GetLanguageDisplayFromCode(
                    m_settings.DatasheetLanguage);
                langDict.Add(m_settings.DatasheetLanguage, langDisplay);
            }
            // Each pair shows its Value and yields its Key, the language code, through
            // SelectedValue. OnApplyOk stores that Key.
            m_localeComboBox.DataSource = new List<KeyValuePair<string, string>>(langDict);
            m_localeComboBox.DisplayMember = "Value";
            m_localeComboBox.ValueMember = "Key";
            // The handlers are attached only after the data source is bound, so any change events
            // raised while binding never reach StateChanged.
            m_dsLocaleDefaultRb.CheckedChanged += new EventHandler(StateChanged);
            m_dsLocaleForceRb.CheckedChanged += new EventHandler(StateChanged);
            m_localeComboBox.SelectedValueChanged += new EventHandler(StateChanged);
        }
        #endregion //Constructors

        #region Public methods
        /// <summary>
        /// Raised when a setting on the options page has been changed by the user.
        /// </summary>
        public event EventHandler Dirty
        {
            add
            {
                lock (m_lock)
                { m_dirty += value; }
            }
            remove
            {
                lock (m_lock)
                { m_dirty -= value; }
            }
        }
        #endregion

        #region ICyOptionsControl Members

        /// <summary>
        /// Called to store the settings of the options page to persistent storage.
        /// </summary>
        public void OnApplyOk()
        {
            // m_loaded becomes true only in OnLoad. If the page was never shown, the controls
            // never received the setting's values, and saving them would overwrite the stored
            // language with whatever the unloaded controls hold.
            if (m_loaded)
            {
                if (m_dsLocaleDefaultRb.Checked)
                {
                    m_settings.DatasheetLanguage = CyLanguagePlugin.DefaultLanguageCode;
                }
                else
                {
                    // SelectedValue is the Key of the chosen pair, i.e. the language code.
                    m_settings.DatasheetLanguage = m_localeComboBox.SelectedValue.ToString() ;
                }
                m_settings.Save();
            }
        }

        /// <summary>
        /// Reset all the settings in the control to the default values.
        /// </summary>
        public void ResetToDefaults()
        {
            // The controls show the declared default, "default"; the setting keeps its current
            // value until OnApplyOk.
            m_settings.ShowDefaults(UpdateControlValuesFromSettings, Properties.CyLanguageSettings.DatasheetLanguageName);
        }

        /// <summary>
        /// The user control for the options page.
        /// </summary>
        public Control Control
        {
            get { return this; }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the OnLoad event
        /// </summary>
        /// <param name="e">A EventArgs that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            m_loaded = true;
            UpdateControlValuesFromSettings();
            base.OnLoad(e);
        }

        /// <summary>
        /// Raises the Dirty event unless the control values are being loaded.
        /// </summary>
        /// <param name="e">A EventArgs that contains the event data.</param>
        protected virtual void OnDirty(EventArgs e)
        {
            // Programmatic updates in UpdateControlValuesFromSettings set m_loading. The events
            // they trigger still run StateChanged, but no Dirty is raised for them.
            if (!m_loading)
            {
                CyBasic.RaiseEvent(m_dirty, this, e);
            }
        }

        //// Private Helper Methods /////////////////////////////////////////////////////////////////

        private void UpdateControlValuesFromSettings()
        {
            // Checking a radio button or setting SelectedValue below fires the handlers wired in
            // the constructor. The flag lets them adjust the combo box without marking the page as
            // changed.
            m_loading = true;

            if (m_settings.DatasheetLanguage == CyLanguagePlugin.DefaultLanguageCode)
            {
                m_dsLocaleDefaultRb.Checked = true;
                m_localeComboBox.Enabled = false;
            }
            else
            {
                m_dsLocaleForceRb.Checked = true;
                m_localeComboBox.Enabled = true;
                // This matches an item because the constructor guaranteed the saved code is among
                // the bound keys.
                m_localeComboBox.SelectedValue = m_settings.DatasheetLanguage;
            }

            m_loading = false;

        }
        #endregion //Event Handlers

        #region Private Methods

        /// <summary>
        /// Keeps the combo box enabled only while "Force Language" is chosen, then reports a
        /// change. Switching radio buttons raises CheckedChanged on both of them, so one click can
        /// raise Dirty twice.
        /// </summary>
        private void StateChanged(object sender, EventArgs e)
        {
            if (m_dsLocaleDefaultRb.Checked)
            {
                m_localeComboBox.Enabled = false;
            }
            else
            {
                m_localeComboBox.Enabled = true;
            }
            OnDirty(e);
        }

        #endregion //Private Methods

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the control handlers before components and the base class are disposed.
                PerformDispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void PerformDispose()
        {
            // A new delegate with the same target and method compares equal to the one added in
            // the constructor, so these lines remove the original subscriptions.
            m_dsLocaleDefaultRb.CheckedChanged -= new EventHandler(StateChanged);
            m_dsLocaleForceRb.CheckedChanged -= new EventHandler(StateChanged);
            m_localeComboBox.SelectedValueChanged -= new EventHandler(StateChanged);
        }
        #endregion //Dispose

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// True once OnLoad has run. OnApplyOk saves only after that.
        /// </summary>
        bool m_loaded;
        /// <summary>
        /// True only while UpdateControlValuesFromSettings is pushing settings into the controls.
        /// OnDirty reads it.
        /// </summary>
        bool m_loading;
        /// <summary>
        /// The settings object passed in. It is read when the controls are filled and written and
        /// saved in OnApplyOk.
        /// </summary>
        Properties.CyLanguageSettings m_settings;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_localeComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.m_dsLocaleDefaultRb = new System.Windows.Forms.RadioButton();
            this.m_dsLocaleForceRb = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // m_localeComboBox
            // 
            this.m_localeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_localeComboBox.FormattingEnabled = true;
            this.m_localeComboBox.Location = new System.Drawing.Point(165, 60);
            this.m_localeComboBox.Margin = new System.Windows.Forms.Padding(4);
            this.m_localeComboBox.Name = "m_localeComboBox";
            this.m_localeComboBox.Size = new System.Drawing.Size(160, 24);
            this.m_localeComboBox.TabIndex = 20;
            // 
            // groupBox6
            // 
            this.groupBox6.Location = new System.Drawing.Point(264, 30);
            this.groupBox6.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox6.Size = new System.Drawing.Size(169, 2);
            this.groupBox6.TabIndex = 19;
            this.groupBox6.TabStop = false;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(4, 16);
            this.label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(253, 17);
            this.label8.TabIndex = 18;
            this.label8.Text = "Datasheet Language (where available)";
            // 
            // m_dsLocaleDefaultRb
            // 
            this.m_dsLocaleDefaultRb.AutoSize = true;
            this.m_dsLocaleDefaultRb.Location = new System.Drawing.Point(16, 36);
            this.m_dsLocaleDefaultRb.Margin = new System.Windows.Forms.Padding(4);
            this.m_dsLocaleDefaultRb.Name = "m_dsLocaleDefaultRb";
            this.m_dsLocaleDefaultRb.Size = new System.Drawing.Size(157, 21);
            this.m_dsLocaleDefaultRb.TabIndex = 21;
            this.m_dsLocaleDefaultRb.TabStop = true;
            this.m_dsLocaleDefaultRb.Text = "Use Locale (default)";
            this.m_dsLocaleDefaultRb.UseVisualStyleBackColor = true;
            // 
            // m_dsLocaleForceRb
            // 
            this.m_dsLocaleForceRb.AutoSize = true;
            this.m_dsLocaleForceRb.Location = new System.Drawing.Point(16, 65);
            this.m_dsLocaleForceRb.Margin = new System.Windows.Forms.Padding(4);
            this.m_dsLocaleForceRb.Name = "m_dsLocaleForceRb";
            this.m_dsLocaleForceRb.Size = new System.Drawing.Size(137, 21);
            this.m_dsLocaleForceRb.TabIndex = 22;
            this.m_dsLocaleForceRb.TabStop = true;
            this.m_dsLocaleForceRb.Text = "Force Language:";
            this.m_dsLocaleForceRb.UseVisualStyleBackColor = true;
            // 
            // CyLanguageOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.m_dsLocaleForceRb);
            this.Controls.Add(this.m_dsLocaleDefaultRb);
            this.Controls.Add(this.m_localeComboBox);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.label8);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "CyLanguageOptions";
            this.Size = new System.Drawing.Size(440, 107);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox m_localeComboBox;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.RadioButton m_dsLocaleDefaultRb;
        private System.Windows.Forms.RadioButton m_dsLocaleForceRb;
        #endregion

    }
}
