/*
 * Shows the file editor's parsing and completion settings as checkboxes, combo boxes and a numeric
 * box, and writes them back to the settings object only when OnApplyOk runs. On load and after a
 * reset, UpdateControlValuesFromSettings copies the settings into the widgets with m_loading
 * raised, so the change events this causes do not raise Dirty. After that, a change to any of the
 * ten input controls reaches StateChanged, which raises Dirty. UpdateEnabledStates chains the
 * enabled states: semantic parsing gates autocomplete and diagnostics, autocomplete gates the
 * completion options, and the filter gates matching anywhere in the name.
 */
using NorleNo.Common.Base;
using NorleNo.Framework;
using System;
using System.Windows.Forms;
using NorleNo.Common.Editors.Properties;

namespace NorleNo.Common.Editors
{
    /// <summary>
    /// Control that can be used in the TopDesign options dialog for changing the editor settings options
    /// </summary>
    public partial class CyFileEditorParsingOptions : UserControl, ICyOptionsControl
    {
        #region constructors

        /// <summary>
        /// Constructor for the parsing options control
        /// </summary>
        public CyFileEditorParsingOptions(CyFileEditorSettings settings)
        {
            // InitializeComponent must run first because it creates the widgets that the rest of
            // the constructor fills and subscribes to.
            InitializeComponent();

            //only change the setting values when the user hits ok
            m_loading = false;

            // The settings are read into the widgets in OnLoad and ResetToDefaults, and written
            // back only in OnApplyOk.
            m_settings = settings;

            // Each item pairs an enum value with its display text; Select and OnApplyOk cast items
            // back to CyComboItem of the same enum type, so only such items may be added to these
            // boxes.
            m_cboCompletionTab.Items.Add(new CyComboItem<CyFileEditorCompletionTabOption>(CyFileEditorCompletionTabOption.ACCEPT_COMPLETION, "Accept autocomplete selection"));
            m_cboCompletionTab.Items.Add(new CyComboItem<CyFileEditorCompletionTabOption>(CyFileEditorCompletionTabOption.CLOSE_COMPLETION_WINDOW, "Close autocomplete window"));
            m_cboCompletionTab.Items.Add(new CyComboItem<CyFileEditorCompletionTabOption>(CyFileEditorCompletionTabOption.TAB_COMPLETION, "Perform tab completion"));

            m_cboCompletionMacros.Items.Add(new CyComboItem<CyFileEditorCompletionMacroOption>(CyFileEditorCompletionMacroOption.INCLUDE_ALL, "Show all (can be slow)"));
            m_cboCompletionMacros.Items.Add(new CyComboItem<CyFileEditorCompletionMacroOption>(CyFileEditorCompletionMacroOption.INCLUDE_ALL_BUT_SYSTEM, "Show all except system defines"));
            m_cboCompletionMacros.Items.Add(new CyComboItem<CyFileEditorCompletionMacroOption>(CyFileEditorCompletionMacroOption.INCLUDE_FUNCTION_LIKE, "Show macro-functions only"));
            m_cboCompletionMacros.Items.Add(new CyComboItem<CyFileEditorCompletionMacroOption>(CyFileEditorCompletionMacroOption.EXCLUDE_ALL, "Show none"));

            // These three checkboxes get handlers that recompute enabled states before
            // StateChanged, because other controls depend on them; every other control goes
            // straight to StateChanged.
            m_chkEnableSemanticParsing.CheckedChanged += m_chkEnableSemanticParsing_CheckedChanged;
            m_chkEnableDiagnostics.CheckedChanged += StateChanged;
            m_chkEnableAutocomplete.CheckedChanged += m_chkEnableAutocomplete_CheckedChanged;

            m_chkCompletionsShowAutomatically.CheckedChanged += StateChanged;
            m_chkCompletionsSortAlphabetical.CheckedChanged += StateChanged;
            m_chkCompletionsFilter.CheckedChanged += m_chkCompletionsFilter_CheckedChanged;
            m_chkCompletionsAnywhereInName.CheckedChanged += StateChanged;

            m_cboCompletionMacros.SelectedIndexChanged += StateChanged;
            m_cboCompletionTab.SelectedIndexChanged += StateChanged;

            m_minCharNumericUpDown.ValueChanged += StateChanged;
        }
        /// <summary>
        /// actually does the dispose
        /// </summary>
        private void PerformDispose()
        {
            //detach any event handlers here
            m_chkEnableSemanticParsing.CheckedChanged -= m_chkEnableSemanticParsing_CheckedChanged;
            // These removals mirror the constructor's subscriptions one for one; a handler added
            // there without a matching removal here stays attached.
            m_chkEnableDiagnostics.CheckedChanged -= StateChanged;
            m_chkEnableAutocomplete.CheckedChanged -= m_chkEnableAutocomplete_CheckedChanged;

            m_chkCompletionsShowAutomatically.CheckedChanged -= StateChanged;
            m_chkCompletionsSortAlphabetical.CheckedChanged -= StateChanged;
            m_chkCompletionsFilter.CheckedChanged -= m_chkCompletionsFilter_CheckedChanged;
            m_chkCompletionsAnywhereInName.CheckedChanged -= StateChanged;

            m_cboCompletionMacros.SelectedIndexChanged -= StateChanged;
            m_cboCompletionTab.SelectedIndexChanged -= StateChanged;

            m_minCharNumericUpDown.ValueChanged -= StateChanged;
        }
        #endregion

        #region event forwarding
        /// <summary>
        /// not public so we don't expose internals
        /// </summary>
        private event EventHandler m_dirty/*!*/;
        /// <summary>
        /// fired when the control changes the dialog's settings
        /// </summary>
        public event EventHandler Dirty
        {
            add
            {
                // Adds and removes are serialized on m_lock, so two concurrent subscribers cannot
                // overwrite each other's update of the private backing event.
                lock (m_lock)
                {
                    m_dirty += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_dirty -= value;
                }
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Hands the options dialog this control itself to host.
        /// </summary>
        public Control Control
        {
            get { return this; }
        }
        #endregion

        #region methods
        /// <summary>
        /// overriden from Control class, called when the control is loaded
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // The widgets are filled before base.OnLoad raises Load, so Load subscribers see the
            // current settings.
            UpdateControlValuesFromSettings();
            base.OnLoad(e);
        }
        /// <summary>
        /// update the values of the controls to show the state of the settings
        /// </summary>
        private void UpdateControlValuesFromSettings()
        {
            // Setting Checked, SelectedIndex or Value below fires change events; m_loading makes
            // StateChanged ignore them until it is cleared at the end.
            m_loading = true;

            m_chkEnableSemanticParsing.Checked = m_settings.EnableSemanticParsing;
            m_chkEnableDiagnostics.Checked = m_settings.EnableInlineDiagnostics;
            m_chkEnableAutocomplete.Checked = m_settings.EnableAutoComplete;
            m_chkCompletionsShowAutomatically.Checked = m_settings.CompletionsShowAutomatically;
            m_chkCompletionsSortAlphabetical.Checked = m_settings.CompletionsSortAlphabetically;
            m_chkCompletionsFilter.Checked = m_settings.CompletionsFilter;
            m_chkCompletionsAnywhereInName.Checked = m_settings.CompletionsAnywhere;
            // If the stored enum value matches no item, the box is left with nothing selected.
            Select(m_settings.CompletionsMacros, m_cboCompletionMacros);
            Select(m_settings.CompletionsTabs, m_cboCompletionTab);
            // The numeric box allows only 1 to 10, and NumericUpDown throws if Value is set
            // outside that range.
            m_minCharNumericUpDown.Value = m_settings.CompletionMinCharsTyped;

            // Called directly because the handlers that also call it fire only when a Checked
            // value actually changes.
            UpdateEnabledStates();

            m_loading = false;
        }
        /// <summary>
        /// fires the dirty event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDirty(EventArgs e)
        {
            // Raises the private backing event with this control as the sender.
            CyBasic.RaiseEvent(m_dirty, this, e);
        }
        /// <summary>
        /// event handler for when the widget states have changed
        /// </summary>
        private void StateChanged(object sender, EventArgs e)
        {
            //are we currently loading values into widgets?
            if (!m_loading)
            {
                // Dirty therefore fires only for changes the user makes, not while the settings
                // are loaded or reset.
                OnDirty(e);
            }
        }
        #endregion

        #region ICyOptionsControl Members
        /// <summary>
        /// Called when the user hits OK
        /// </summary>
        public void OnApplyOk()
        {
            // Each flag is saved as true only if its checkbox is both enabled and checked; for
            // example, with semantic parsing unchecked, autocomplete is disabled and is saved as
            // false even if its box is still checked.
            m_settings.EnableSemanticParsing = m_chkEnableSemanticParsing.Enabled && m_chkEnableSemanticParsing.Checked;
            m_settings.EnableInlineDiagnostics = m_chkEnableDiagnostics.Enabled && m_chkEnableDiagnostics.Checked;;
            m_settings.EnableAutoComplete = m_chkEnableAutocomplete.Enabled && m_chkEnableAutocomplete.Checked;
            m_settings.CompletionsShowAutomatically = m_chkCompletionsShowAutomatically.Enabled && m_chkCompletionsShowAutomatically.Checked;
            m_settings.CompletionsSortAlphabetically = m_chkCompletionsSortAlphabetical.Enabled && m_chkCompletionsSortAlphabetical.Checked;
            m_settings.CompletionsFilter = m_chkCompletionsFilter.Enabled && m_chkCompletionsFilter.Checked;
            m_settings.CompletionsAnywhere = m_chkCompletionsAnywhereInName.Enabled && m_chkCompletionsAnywhereInName.Checked;
            // Relies on each combo box having a selected item, which Select provides when the
            // stored value matched one of the items added in the constructor.
            m_settings.CompletionsMacros = ((CyComboItem<CyFileEditorCompletionMacroOption>)m_cboCompletionMacros.SelectedItem).Item;
            m_settings.CompletionsTabs = ((CyComboItem<CyFileEditorCompletionTabOption>)m_cboCompletionTab.SelectedItem).Item;
            // The numeric box is limited to 1 to 10, so the cast to UInt32 always gets a whole
            // value in that range.
            m_settings.CompletionMinCharsTyped = (UInt32)m_minCharNumericUpDown.Value; 

            // Save runs once, after every field has been assigned.
            m_settings.Save();
        }

        /// <summary>
        /// Searches the combo items in order and selects the first whose wrapped value Equals the
        /// given one; for example, TAB_COMPLETION in the tab box selects index 2.
        /// </summary>
        private static void Select<T>(T item, ComboBox box)
        {
            // Clears the selection first, so that when nothing matches, no earlier selection is
            // left behind.
            box.SelectedIndex = -1;
            for (int i = 0; i < box.Items.Count; i++)
            {
                T type = ((CyComboItem<T>) box.Items[i]).Item;
                if (type.Equals(item))
                {
                    box.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Called when the user hits the reset button
        /// </summary>
        public void ResetToDefaults()
        {
            // The names passed must match the setting names; the list also resets TabSize and
            // SoftTabs_v1, which this control does not show.
            m_settings.ResetSetting(new string[]{
                "EnableSemanticParsing",
                "EnableInlineDiagnostics",
                "EnableAutoComplete",
                "CompletionsShowAutomatically",
                "CompletionsSortAlphabetically",
                "CompletionsFilter",
                "CompletionsMacros",
                "CompletionsTabs",
                "CompletionsAnywhere",
                "TabSize",
                "SoftTabs_v1",
                "CompletionMinCharsTyped"
            });

            // Reloads the widgets to show the defaults; m_loading keeps this reload from raising
            // Dirty.
            UpdateControlValuesFromSettings();
        }
        #endregion

        #region state
        /// <summary>
        /// lock for event handlers
        /// </summary>
        private readonly Object m_lock = new Object();
        /// <summary>
        /// the file editor settings associated with this control
        /// </summary>
        private readonly CyFileEditorSettings m_settings;
        /// <summary>
        /// are we currently loading values into widgets?
        /// </summary>
        private bool m_loading;

        #endregion

        /// <summary>
        /// Enabled states are recomputed before Dirty is raised, so dependent controls are updated
        /// at the moment the change is reported.
        /// </summary>
        private void m_chkEnableSemanticParsing_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabledStates();
            StateChanged(sender, e);
        }
        private void m_chkEnableAutocomplete_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabledStates();
            StateChanged(sender, e);
        }
        private void m_chkCompletionsFilter_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabledStates();
            StateChanged(sender, e);
        }
        private void UpdateEnabledStates()
        {
            // Autocomplete and inline diagnostics can only be changed while semantic parsing is
            // checked.
            m_chkEnableAutocomplete.Enabled = m_chkEnableSemanticParsing.Checked;
            m_chkEnableDiagnostics.Enabled = m_chkEnableSemanticParsing.Checked;

            // All nine controls take the same value, and it reads autocomplete's Enabled as well
            // as its Checked, so unchecking semantic parsing also disables these completion
            // options.
            m_chkCompletionsShowAutomatically.Enabled =
                m_chkCompletionsSortAlphabetical.Enabled =
                    m_chkCompletionsFilter.Enabled =
                        m_lblCompletionMacros.Enabled =
                            m_cboCompletionMacros.Enabled =
                                m_lblCompletionTab.Enabled =
                                    m_cboCompletionTab.Enabled =
                                        m_minCharLabel.Enabled =
                                            m_minCharNumericUpDown.Enabled = m_chkEnableAutocomplete.Enabled && m_chkEnableAutocomplete.Checked;
            
            // Must come after the chained assignment above, because it reads the filter checkbox's
            // Enabled, which that assignment has just set.
            m_chkCompletionsAnywhereInName.Enabled = m_chkCompletionsFilter.Enabled && m_chkCompletionsFilter.Checked;
        }

        /// <summary>
        /// Handlers are detached only when disposing is true, before the designer's components
        /// container and the base control are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) PerformDispose();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
