/*
 * Provides the file editor general settings page of the options dialog, showing line number, tab,
 * column guide, current line highlight, line modification color and font size settings. The
 * constructor routes every control change to StateChanged, which raises the Dirty event unless
 * UpdateControlValuesFromSettings is filling the controls. OnLoad and ResetToDefaults load the
 * controls from settings, and OnApplyOk writes them back to the settings object and calls Save.
 * Validating handlers keep focus on a box with bad input, and pressing Escape sets escHandled so
 * the tab size and font checks are skipped while the parent form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Properties;
using NorleNo.Framework;
using System.Text.RegularExpressions;
namespace NorleNo.Common
{
    /// <summary>
    /// CyFileEditorGeneralOptions is the UI that is used in the Options Dialog for File Editor General Settings
    /// </summary>
    public partial class CyFileEditorGeneralOptions : UserControl, ICyOptionsControl
    {
        /// <summary>
        /// Takes a CyFileEditorSettings object
        /// </summary>
        /// <param name="settings">A CyFileEditorSettings object</param>
        public CyFileEditorGeneralOptions(CyFileEditorSettings settings)
        {
            // InitializeComponent must run first so the controls exist before the handlers below
            // attach to them.
            InitializeComponent();
            m_loading = false; // false indicates we are not loading anything at the moment
            m_settings = settings; // set the settings object
            escHandled = false;

            // Each edit, check box toggle or font text change goes to StateChanged, which raises
            // Dirty unless values are being loaded.
            m_showLineNumbersCheckbox.CheckedChanged += new EventHandler(StateChanged);
            m_tabSizeTextBox.TextChanged += new EventHandler(StateChanged);
            m_columnGuideTextBox.TextChanged += new EventHandler(StateChanged);
            m_enableColumnGuide.CheckedChanged += new EventHandler(StateChanged);
            m_softTabsCheckBox.CheckedChanged += new EventHandler(StateChanged);
            m_highlightLineCheckbox.CheckedChanged += new EventHandler(StateChanged);
            m_fontComboBox.TextChanged += new EventHandler(StateChanged);
            m_savedButton.Click += new EventHandler(m_savedButton_Click);
            m_unsavedButton.Click += new EventHandler(m_unsavedButton_Click);
            // Attached here rather than in designer code, so PerformDispose detaches it together
            // with the other handlers.
            m_fontComboBox.Validating += new System.ComponentModel.CancelEventHandler(m_fontComboBox_Validating);
          
        }

        /// <summary>
        /// Rejects font text that CyBasic.TryParseResonableFloat cannot parse or that parses to
        /// zero or less, for example "0" or "abc". It reports the value and cancels so focus stays
        /// in the combo box, and it is skipped once Escape has been pressed.
        /// </summary>
        void m_fontComboBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!escHandled && !m_alreadyDisplayedMsg)
            {
                float size;
                if (!(CyBasic.TryParseResonableFloat(m_fontComboBox.Text, out size) && size > 0.0f))
                {
                    m_alreadyDisplayedMsg = true;
                    edt.InvalidFontSize(CyApp.CurrentMsgMgr, m_fontComboBox.Text);
                    e.Cancel = true;
                }
            }
            
            m_alreadyDisplayedMsg = false;
        }

        /// <summary>
        /// Used to release any resources and clean
        /// up the class
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Handlers are detached only on explicit disposal, before the designer components and
            // the base control are released.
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

        /// <summary>
        /// Performs a more thorough dispose - useful if
        /// there are problems disposing the outter container,
        /// but you need to dispose
        /// </summary>
        private void PerformDispose()
        {
            // Ensure that we detach from the events
            m_showLineNumbersCheckbox.CheckedChanged -= new EventHandler(StateChanged);
            m_tabSizeTextBox.TextChanged -= new EventHandler(StateChanged);
            m_columnGuideTextBox.TextChanged -= new EventHandler(StateChanged);
            m_enableColumnGuide.CheckedChanged -= new EventHandler(StateChanged);
            m_softTabsCheckBox.CheckedChanged -= new EventHandler(StateChanged);
            m_highlightLineCheckbox.CheckedChanged -= new EventHandler(StateChanged);
            // Unsubscribes from TextChanged, the event the constructor subscribed to.
            m_fontComboBox.TextChanged -= new EventHandler(StateChanged);
            m_savedButton.Click -= new EventHandler(m_savedButton_Click);
            m_unsavedButton.Click -= new EventHandler(m_unsavedButton_Click);
            m_fontComboBox.Validating -= new System.ComponentModel.CancelEventHandler(m_fontComboBox_Validating); 
          }

        #region Member Fields

        /// <summary>
        /// The settings object passed to the constructor; OnApplyOk writes into it and
        /// ResetToDefaults resets it.
        /// </summary>
        CyFileEditorSettings m_settings;
        /// <summary>
        /// True while UpdateControlValuesFromSettings fills the controls, so the change events
        /// those assignments fire don't mark the page dirty.
        /// </summary>
        bool m_loading;
        bool m_alreadyDisplayedMsg;
        /// <summary>
        /// Guards the m_dirty delegate in the Dirty accessors and is also passed to
        /// CyBasic.RaiseEvent.
        /// </summary>
        private readonly object m_lock = new object();

        #endregion

        #region Methods

        private void m_tabSizeTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!escHandled)
            {
                // Accepts only digit strings with a value in 1..60: "4" passes, while "0", "61"
                // and an empty box fail. MaxLength 6 keeps int.Parse within int range (at most
                // 999999).
                if (!Regex.IsMatch(m_tabSizeTextBox.Text.ToString(), @"^[0-9]+$") || int.Parse(m_tabSizeTextBox.Text.ToString()) < 1 || int.Parse(m_tabSizeTextBox.Text.ToString()) > 60)
                {
                    edt.InvalidTabSize(CyApp.CurrentMsgMgr);
                    m_tabSizeTextBox.SelectAll();
                    e.Cancel = true;
                }
            }
        }

        protected override void OnLoad(System.EventArgs e)
        {
            // Cleared on every load so an earlier Escape doesn't leave validation switched off.
            escHandled = false;
            UpdateControlValuesFromSettings();
            base.OnLoad(e);
        }

        private void UpdateControlValuesFromSettings()
        {
            m_loading = true;

            // Most values below come from this instance, while line numbers and tab size are read
            // from m_settings.
            CyFileEditorSettings settings = CyApp.AquireSettings<CyFileEditorSettings>();

            m_showLineNumbersCheckbox.Checked = m_settings.ShowLineNumbers;
            m_tabSizeTextBox.Text = m_settings.TabSize.ToString();
            m_enableColumnGuide.Checked = settings.ColumnGuideEnabled;
            // The column box is editable only while the guide is enabled, the same rule
            // m_enableColumnGuide_CheckedChanged applies.
            m_columnGuideTextBox.Enabled = settings.ColumnGuideEnabled;
            m_columnGuideTextBox.Text = settings.ColumnGuideLoocation.ToString();
            m_softTabsCheckBox.Checked = settings.SoftTabs_v1;
            m_highlightLineCheckbox.Checked = settings.HighlightLineEnabled_v1;
            m_savedButton.BackColor = settings.SavedLineModificationColor;
            m_unsavedButton.BackColor = settings.UnsavedLineModificationColor;
            m_fontComboBox.Text = settings.FontSize.ToString();

            m_loading = false;
        }

        /// <summary>
        /// A StateChanged method for various UI elements
        /// </summary>
        /// <param name="sender">The sender of the method</param>
        /// <param name="e">The event arguments</param>
        private void StateChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                OnDirty(e);
            }
        }

        /// <summary>
        /// The OnDirty method for updating class
        /// with event data
        /// </summary>
        /// <param name="e">The event arguments to update</param>
        protected virtual void OnDirty(EventArgs e)
        {
            // Raises m_dirty with this control as sender, giving CyBasic.RaiseEvent the same lock
            // the Dirty accessors use.
            CyBasic.RaiseEvent(m_dirty, this, e, m_lock);
        }

        /// <summary>
        /// OnApplyOk used to implement ICyOptionsControl
        /// </summary>
        public void OnApplyOk()
        {
            // An empty tab size or column box leaves the stored value unchanged; otherwise the
            // text is parsed as an integer.
            if (m_tabSizeTextBox.Text.Length != 0)
            {
                m_settings.TabSize = int.Parse(m_tabSizeTextBox.Text);
            }

            if (m_columnGuideTextBox.Text.Length != 0)
            {
                m_settings.ColumnGuideLoocation = int.Parse(m_columnGuideTextBox.Text);
            }

            m_settings.HighlightLineEnabled_v1 = m_highlightLineCheckbox.Checked;
            m_settings.SoftTabs_v1 = m_softTabsCheckBox.Checked;
            m_settings.ColumnGuideEnabled = m_enableColumnGuide.Checked;
            m_settings.ShowLineNumbers = m_showLineNumbersCheckbox.Checked;
            m_settings.SavedLineModificationColor = m_savedButton.BackColor;
            m_settings.UnsavedLineModificationColor = m_unsavedButton.BackColor;
            m_settings.FontSize = float.Parse(m_fontComboBox.Text);

            m_settings.Save();
        }

        /// <summary>
        /// ResetToDefaults used to implement ICyOptionsControl
        /// </summary>
        public void ResetToDefaults()
        {
            // Resets the same properties OnApplyOk assigns, then reloads the controls so they show
            // the reset values.
            m_settings.ResetSetting("TabSize", 
                     "ColumnGuideLoocation",
                     "HighlightLineEnabled_v1",
                     "SoftTabs_v1",
                     "ColumnGuideEnabled",
                     "ShowLineNumbers",
                     "SavedLineModificationColor",
                     "UnsavedLineModificationColor",
                     "FontSize"
                                      );
            UpdateControlValuesFromSettings();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // escHandled is set before Close, so the Validating handlers that run during the close
            // skip their checks.
            if (keyData == Keys.Escape)
            {
                escHandled = true;
                // ProcessCmdKey sees Escape before the focused control handles it; the key is
                // still passed to the base implementation afterwards.
                this.ParentForm.Close();
            }

            return base.ProcessCmdKey(ref msg, keyData);

         }

        #endregion

        #region Events and Properties

        /// <summary>
        /// Backing delegate for Dirty; the accessors only change it while holding m_lock.
        /// </summary>
        private event EventHandler m_dirty;

        /// <summary>
        /// Set when Escape is pressed; the tab size and font size validation skip their checks
        /// while it is true.
        /// </summary>
        bool escHandled;

        /// <summary>
        /// The Dirty event used to implement ICyOptionsControl
        /// </summary>
        public event EventHandler Dirty
        {
            add
            {
                bool lockTaken = false;
                try
                {
                    // The lockTaken flag makes the finally block call Exit only if Enter actually
                    // acquired the lock, even if an exception occurs.
                    System.Threading.Monitor.Enter(m_lock, ref lockTaken);
                    m_dirty += value;
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(m_lock);
                    }
                }
            }
            remove
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(m_lock, ref lockTaken);
                    m_dirty -= value;
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(m_lock);
                    }
                }
            }
        }

        /// <summary>
        /// The Control used to implement ICyOptionsControl
        /// </summary>
        public Control Control
        {
            get { return this; }
        }

        #endregion

        #region Input Handling

        private void m_tabSizeTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Lets through the digit characters 48 to 57 ('0' to '9'), backspace (8) and Ctrl+V
            // (22); any other character is dropped by setting Handled. Pasted text can still
            // contain non-digits, which Validating rejects.
            if ((e.KeyChar >= 48 && e.KeyChar <= 57) || (e.KeyChar == 8 || e.KeyChar == 22))
            {
                // do nothing since this is a number that is typed or you typed a control character
            }
            else
            {
                e.Handled = true;
            }
        }

        private void m_enableColumnGuide_CheckedChanged(object sender, EventArgs e)
        {
            m_columnGuideTextBox.Enabled = m_enableColumnGuide.Checked;
        }

        private void m_columnGuideTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Requires at least one digit and nothing else: "80" passes and "" fails, with no
            // range check. MaxLength 8 keeps int.Parse in OnApplyOk within int range (at most
            // 99999999).
            if (!Regex.IsMatch(m_columnGuideTextBox.Text.ToString(), @"^[0-9]+$"))
            {
                edt.InvalidColumnGuide(CyApp.CurrentMsgMgr);
                m_columnGuideTextBox.SelectAll();
                e.Cancel = true;
            }
        }

        private void m_columnGuideTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Same key filter as the tab size box.
            if ((e.KeyChar >= 48 && e.KeyChar <= 57) || (e.KeyChar == 8 || e.KeyChar == 22))
            {
                // do nothing since this is a number that is typed or you typed a control character
            }
            else
            {
                e.Handled = true;
            }
        }
        #endregion

        private void m_unsavedButton_Click(object sender, EventArgs e)
        {
            SetModificationColor(m_unsavedButton);
        }

        private void m_savedButton_Click(object sender, EventArgs e)
        {
            SetModificationColor(m_savedButton);
        }

        /// <summary>
        /// Opens a ColorDialog preset to the button's current color. On OK the button's BackColor
        /// takes the choice, which OnApplyOk later stores, and the page is marked dirty; Cancel
        /// changes nothing.
        /// </summary>
        private void SetModificationColor(Button button)
        {
            ColorDialog colorDialog = new ColorDialog();
            colorDialog.Color = button.BackColor;
            
            if (colorDialog.ShowDialog() == DialogResult.OK)
            {
                button.BackColor = colorDialog.Color;
                // Called directly with null arguments; StateChanged only checks m_loading and
                // passes them on to the Dirty subscribers.
                StateChanged(null, null);
            }
        }
    }
}
