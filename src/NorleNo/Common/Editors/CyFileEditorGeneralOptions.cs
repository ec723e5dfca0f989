/*
 * Lets the user edit the file editor's line, column guide, tab and line-modification color
 * settings, and writes them back only when the options host calls OnApplyOk. Control changes go
 * through StateChanged to raise Dirty so the host knows there are unapplied edits, except while
 * the controls are being filled from settings on load or reset. The tab size and column guide
 * boxes are checked in Validating handlers that cancel focus changes on bad input. Escape closes
 * the parent form and first sets a flag so the tab-size check does not block the close.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Editors.Properties;
using NorleNo.Framework;

namespace NorleNo.Common.Editors {
    public partial class CyFileEditorGeneralOptions : UserControl, ICyOptionsControl {
        /// <summary>
        /// Set by ProcessCmdKey on Escape so the tab-size Validating handler lets focus leave while
        /// the form closes; cleared again in OnLoad.
        /// </summary>
        private bool m_escHandled;

        private readonly CyFileEditorSettings m_settings;
        /// <summary>
        /// True only inside UpdateControlValuesFromSettings, so the Changed events fired by setting
        /// control values do not raise Dirty.
        /// </summary>
        private bool m_loading;

        private readonly object m_lock = new object();

        private event EventHandler m_dirty;

        /// <summary>
        /// Explicit accessors take m_lock so that subscribing and unsubscribing from different
        /// threads do not lose handlers.
        /// </summary>
        public event EventHandler Dirty {
            add {
                lock (m_lock) {
                    m_dirty += value;
                }
            }
            remove {
                lock (m_lock) {
                    m_dirty -= value;
                }
            }
        }

        #region ICyOptionsControl Members
        public Control Control {
            get { return this; }
        }

        #endregion

        /// <summary>
        /// Handlers are attached only after InitializeComponent has created the controls;
        /// PerformDispose detaches the same set.
        /// </summary>
        public CyFileEditorGeneralOptions(CyFileEditorSettings settings) {
            InitializeComponent();

            m_loading = false;

            m_settings = settings;
            m_escHandled = false;
            m_showLineNumbersCheckbox.CheckedChanged += StateChanged;
            m_highlightLineCheckbox.CheckedChanged += StateChanged;
            m_enableColumnGuide.CheckedChanged += StateChanged;
            m_columnGuideTextBox.TextChanged += StateChanged;
            m_tabSizeTextBox.TextChanged += StateChanged;
            m_tabSizeTextBox.Validating += m_tabSizeTextBox_Validating;
            m_softTabsCheckBox.CheckedChanged += StateChanged;
            m_savedButton.Click += m_savedButton_Click;
            m_unsavedButton.Click += m_unsavedButton_Click;
        }

        /// <summary>
        /// Called from Dispose(true) in the designer half of this class, before the child controls
        /// are disposed.
        /// </summary>
        private void PerformDispose() {
            m_showLineNumbersCheckbox.CheckedChanged -= StateChanged;
            m_highlightLineCheckbox.CheckedChanged -= StateChanged;
            m_enableColumnGuide.CheckedChanged -= StateChanged;
            m_columnGuideTextBox.TextChanged -= StateChanged;
            m_tabSizeTextBox.TextChanged -= StateChanged;
            m_tabSizeTextBox.Validating -= m_tabSizeTextBox_Validating;
            m_softTabsCheckBox.CheckedChanged -= StateChanged;
            m_savedButton.Click -= m_savedButton_Click;
            m_unsavedButton.Click -= m_unsavedButton_Click;            
        }

        /// <summary>
        /// Digits are required before either int.Parse runs, so Parse never sees a sign or a
        /// letter; MaxLength 6 keeps the number within int range. For example "0" and "61" are
        /// rejected, "4" and "60" pass, and an empty box fails the pattern.
        /// </summary>
        private void m_tabSizeTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
            if (!m_escHandled)
            {
                if (!Regex.IsMatch(m_tabSizeTextBox.Text, "^[0-9]+$")
                    || int.Parse(m_tabSizeTextBox.Text) < 1
                    || int.Parse(m_tabSizeTextBox.Text) > 60)
                {
                    edt.InvalidTabSize(CyApp.CurrentMsgMgr);
                    m_tabSizeTextBox.SelectAll();
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Controls are filled before base.OnLoad raises Load, so Load handlers already see the
        /// stored values.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            m_escHandled = false;
            UpdateControlValuesFromSettings();
            base.OnLoad(e);
        }

        private void UpdateControlValuesFromSettings() {
            m_loading = true;

            // Most values come from this acquired instance, while line numbers and tab size come
            // from the constructor's m_settings.
            CyFileEditorSettings settings = CyApp.AquireSettings<CyFileEditorSettings>();

            m_showLineNumbersCheckbox.Checked = m_settings.ShowLineNumbers;
            m_highlightLineCheckbox.Checked = settings.HighlightLineEnabled_v1;
            m_enableColumnGuide.Checked = settings.ColumnGuideEnabled;
            m_columnGuideTextBox.Text = settings.ColumnGuideLoocation.ToString(CultureInfo.InvariantCulture);
            m_columnGuideTextBox.Enabled = settings.ColumnGuideEnabled;
            m_tabSizeTextBox.Text = m_settings.TabSize.ToString(CultureInfo.InvariantCulture);
            m_softTabsCheckBox.Checked = settings.SoftTabs_v1;
            m_savedButton.BackColor = settings.SavedLineModificationColor;
            m_unsavedButton.BackColor = settings.UnsavedLineModificationColor;

            m_loading = false;
        }

        protected virtual void OnDirty(EventArgs e) {
            CyBasic.RaiseEvent(m_dirty, this, e);
        }

        /// <summary>
        /// SetModificationColor calls this with null arguments, which are passed through to Dirty
        /// subscribers.
        /// </summary>
        private void StateChanged(object sender, EventArgs e) {
            if (!m_loading) {
                OnDirty(e);
            }
        }

        #region ICyOptionsControl Members

        /// <summary>
        /// A text box that is empty or does not parse leaves its stored value unchanged rather than
        /// writing zero; everything else is copied unconditionally before Save.
        /// </summary>
        public void OnApplyOk() {
            m_settings.ShowLineNumbers = m_showLineNumbersCheckbox.Checked;
            m_settings.HighlightLineEnabled_v1 = m_highlightLineCheckbox.Checked;
            m_settings.SavedLineModificationColor = m_savedButton.BackColor;
            m_settings.UnsavedLineModificationColor = m_unsavedButton.BackColor;
            m_settings.ColumnGuideEnabled = m_enableColumnGuide.Checked;
            int guideVal;
            if (m_columnGuideTextBox.Text.Length > 0 && Int32.TryParse(m_columnGuideTextBox.Text, out guideVal)) {
                m_settings.ColumnGuideLoocation = guideVal;
            }
            m_settings.SoftTabs_v1 = m_softTabsCheckBox.Checked;

            int tabSize;
            if (m_tabSizeTextBox.Text.Length > 0 && Int32.TryParse(m_tabSizeTextBox.Text, out tabSize))
            {
                m_settings.TabSize = tabSize;
            }

            m_settings.Save();
        }

        public void ResetToDefaults() {
            m_settings.ResetSetting("ShowLineNumbers", "HighlightLineEnabled_v1",
                "SavedLineModificationColor", "UnsavedLineModificationColor",
                "ColumnGuideEnabled", "ColumnGuideLoocation", "TabSize", "SoftTabs_v1");
            // Reloading runs with m_loading set, so a reset alone does not raise Dirty.
            UpdateControlValuesFromSettings();
        }

        #endregion

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            if (keyData == Keys.Escape) {
                m_escHandled = true;
                ParentForm.Close();
            }
            // Escape is still passed to the base handler after the form has been asked to close.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void m_enableColumnGuide_CheckedChanged(object sender, EventArgs e) {
            m_columnGuideTextBox.Enabled = m_enableColumnGuide.Checked;
        }

        /// <summary>
        /// Unlike the tab size, only the digit pattern is checked, with no range; an empty box
        /// fails and keeps focus.
        /// </summary>
        private void m_columnGuideTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
            if (!Regex.IsMatch(m_columnGuideTextBox.Text, "^[0-9]+$")) {
                edt.InvalidColumnGuide(CyApp.CurrentMsgMgr);
                m_columnGuideTextBox.SelectAll();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Pasted text bypasses this per-character filter, so the Validating pattern check still
        /// catches non-digits.
        /// </summary>
        private void m_columnGuideTextBox_KeyPress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar < '0' || e.KeyChar > '9') {
                // Allow backspace and Ctrl+V
                if (e.KeyChar != (char)Keys.Back && e.KeyChar != '\x16') {
                    e.Handled = true;
                }
            }
        }

        private void m_unsavedButton_Click(object sender, EventArgs e) {
            SetModificationColor(m_unsavedButton);
        }

        private void m_savedButton_Click(object sender, EventArgs e) {
            SetModificationColor(m_savedButton);
        }

        private void SetModificationColor(System.Windows.Forms.Button button) {
            // The button's current color is offered as the starting choice; a cancelled prompt
            // leaves the color and the dirty state untouched.
            CyRsltOrErr<Color> result = WellaTo.MainFramework.PromptForCustomColor(this, button.BackColor);
            if (result.IsOk) {
                button.BackColor = result.Value;
                StateChanged(null, null);
            }
        }
    }
}
