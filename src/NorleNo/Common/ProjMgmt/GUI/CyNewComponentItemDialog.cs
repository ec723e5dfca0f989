/*
 * Collects a component item template, target device, build configuration and destination from the
 * user and turns them into a CyAutoPmNewComponentItemInfo. ShowDialog with arguments resets
 * per-use state, sets the allow flags from which of family, series and device were supplied, fills
 * the destination and device lists, then shows the form. Most control events end in UpdateAll,
 * which recomputes enablement, the forced generic state and the default component name, then
 * refreshes the item name through UpdateNameTextBox. On OK, OnFormClosing validates the component
 * name and the built info and keeps the dialog open if either check fails.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using SCG = System.Collections.Generic;
using System.IO;
using System.Diagnostics;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
	public partial class CyNewComponentItemDialog : CyDialog
	{
		#region Member Variables

        /// <summary>
        /// Display text for the combined configuration; SelectedConfig maps it back to the Both
        /// enum name before parsing.
        /// </summary>
        private const string bothConfig = "Both (Debug/Release)";
        /// <summary>
        /// Sentinel compared by reference against combo selections; the enablement checks and
        /// selection handlers treat it like having no choice.
        /// </summary>
        private const string NoneSelected = "none";
        /// <summary>
        /// Assigned only when the application plugin exists; the family and series handlers use it
        /// to look entries up by name.
        /// </summary>
        private readonly ICyDcCatalog m_catalog;

		/// <summary>
		/// These allow flags are set by ShowDialog: each is true only when the matching argument
		/// was null, so a caller-fixed family, series or device keeps its combo disabled.
		/// </summary>
		private bool m_allowFamilySelection;
		private bool m_allowSeriesSelection;
		private bool m_allowDeviceSelection;
		private bool m_allowGenericSelection;
		private bool m_allowDestinationSelection;
		private readonly CyComponentTemplateTableView m_listView;
		/// <summary>
		/// True once the user has edited the component name by hand; UpdateAll then stops
		/// generating a free component name.
		/// </summary>
		private bool m_userTypedComponentName;
		/// <summary>
		/// True once the user has typed an item name; UpdateNameTextBox then keeps the typed base
		/// name and only swaps the extension.
		/// </summary>
		private bool m_userTypedItemName;
        private readonly WellaTo m_framework;
        /// <summary>
        /// Last destination the destination handler acted on; a commit that selects the same object
        /// again is ignored.
        /// </summary>
        private object m_prevDestination;

        /// <summary>
        /// Last user-typed texts, kept so they can be restored after a generated name has replaced
        /// them.
        /// </summary>
        private string m_userItemName;
        private string m_userComponentName;

        /// <summary>
        /// MustBeGeneric and MustNotBeGeneric come from the selected template and are kept mutually
        /// exclusive by their setters.
        /// </summary>
        private bool m_mustBeGeneric;
        /// <summary>
        /// The user's own checkbox state, saved while a template forces the generic choice and
        /// restored when it no longer does.
        /// </summary>
        private bool m_prevGenericCheck;
        private bool m_mustNotBeGeneric;
        /// <summary>
        /// True while the checkbox is being forced, so the user's state is saved only once per
        /// forced period.
        /// </summary>
        private bool m_setBecauseMustBeSet;

        #endregion

		#region Public Methods

        /// <summary>
        /// Returns null when no template is selected; otherwise the template builds the info from
        /// the current names, device choice, existing path and configuration.
        /// </summary>
        public CyAutoPmNewComponentItemInfo CreateComponentItemInfo()
        {
            CyAutoPmNewComponentItemInfo info = (m_listView.SelectedTemplate == null) ? null : m_listView.SelectedTemplate.CreateInfo(ComponentName, ItemName, SelectedFamily, SelectedSeries, SelectedDevice, ExistingPath, SelectedConfig);
            return info;
        }

		#endregion

		#region Public Properties

        /// <summary>
        /// Only a fully checked box counts as generic; the family, series and device getters return
        /// null in that case.
        /// </summary>
        private bool IsGenericItem { get { return m_genericDeviceCheckBox.CheckState == CheckState.Checked; } }

        /// <summary>
        /// The create or add-existing mode lives only in the split button's text, so this compares
        /// against the add-existing resource string.
        /// </summary>
        public bool IsAddExisting { get { return m_itemTypeSplitButton.Text == CyPrjMgmtResource.AddExistingBlock; } }

        /// <summary>
        /// Null in create-new mode, so the template's CreateInfo receives a path only when adding
        /// an existing file.
        /// </summary>
        private string ExistingPath { get { if (IsAddExisting) { return m_pathTextBox.Text; } return null; } }

        private string ComponentName { get { return m_compNameTextBox.Text; } }

        private string ItemName { get { return m_itemNameTextBox.Text; } }

        /// <summary>
        /// Invalid when the dropdown is disabled, meaning the template does not use a
        /// configuration. Otherwise the selected text is parsed as an enum name; the combined entry
        /// is first replaced by the Both name. If parsing fails, for example with no selection, the
        /// result holds the enum's default value.
        /// </summary>
        private CyAutoPmLibTplConfig SelectedConfig { get {
            if (this.m_configurationDropDown.Enabled) {

                string sCfgStr = this.m_configurationDropDown.SelectedItem as string;
                if (CyBasic.StringEqual(sCfgStr, bothConfig)) {
                    sCfgStr = CyAutoPmLibTplConfig.Both.ToString();
                }

                CyAutoPmLibTplConfig result;
                Enum.TryParse(sCfgStr, out result);
                return result;
            }

            return CyAutoPmLibTplConfig.Invalid;
        } }

        /// <summary>
        /// The family combo holds family objects plus a leading empty string; that empty entry, no
        /// selection or generic mode all give null, otherwise the family's LegacyName.
        /// </summary>
        private string SelectedFamily
        {
            get
            {
                if (IsGenericItem || m_familyComboBox.SelectedItem == null || string.IsNullOrEmpty(m_familyComboBox.SelectedItem.ToString()))
                {
                    return null;
                }

                var architecture = (ICyDcMarketingFamily)m_familyComboBox.SelectedItem;
                return architecture.LegacyName;
            }
        }

        /// <summary>
        /// Series and device combos hold plain strings, so their text is returned directly unless
        /// generic mode is on.
        /// </summary>
        private string SelectedSeries
        {
            get
            {
                if (IsGenericItem)
                {
                    return null;
                }

                return m_seriesComboBox.Text;
            }
        }

        private string SelectedDevice
        {
            get
            {
                if (IsGenericItem)
                {
                    return null;
                }

                return m_deviceComboBox.Text;
            }
        }

        internal IEnumerable<ICyComponentItemListViewItem> Templates { get { return m_listView.ActiveTemplates; } }

        /// <summary>
        /// Set only by the destination handler: choosing a project clears SelectedComponent, and
        /// choosing a component also sets SelectedProject to its nearest project ancestor.
        /// </summary>
        public CyPrjMgmtProject SelectedProject { get; private set; }

        public CyPrjMgmtComponent SelectedComponent { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The params groups are passed to the template table view; templates themselves are added
        /// later through AddTemplate.
        /// </summary>
        public CyNewComponentItemDialog(WellaTo framework, params string[] groups)
        {
            // The designer layout must exist before the list view is docked into m_panel and the
            // controls are configured.
            this.InitializeComponent();
            AddHelp("understanding_norleno/framework/New_Component_Item.htm");

            m_framework = framework;
            m_listView = new CyComponentTemplateTableView();
            m_listView.AddGroups(groups);
            m_listView.Dock = DockStyle.Fill;
            m_panel.Controls.Add(m_listView);

            // The path box and browse button stay disabled until the user picks the add-existing
            // mode on the split button.
            m_pathTextBox.Enabled = false;
            m_cyEllipsisFileBrowseButton.Enabled = false;

            // The split button starts in create-new mode; its two menu entries switch the mode by
            // changing its text.
            m_itemTypeSplitButton.Text = CyPrjMgmtResource.CreateNew;
            m_itemTypeSplitButton.Items.Add(CyPrjMgmtResource.CreateNew, null, CreateNewClicked);
            m_itemTypeSplitButton.Items.Add(CyPrjMgmtResource.AddExistingBlock, null, AddExistingClicked);
            m_itemTypeSplitButton.AlwaysDisplayButtonSeperator = true;
            // As AcceptButton with DialogResult OK, pressing Enter or the button closes with OK,
            // which sends the choices through the validation in OnFormClosing.
            AcceptButton = m_itemTypeSplitButton;
            m_itemTypeSplitButton.DialogResult = System.Windows.Forms.DialogResult.OK;

            // Generic targeting starts checked, and the saved previous state matches it so a later
            // restore has a defined value.
            m_genericDeviceCheckBox.Checked = true;
            m_prevGenericCheck = true;

            // The leading empty entry lets the user choose no family; only families reporting
            // valid devices follow it.
            m_familyComboBox.Items.Add(string.Empty);

            var plugin = CyDcPlugin.GetAppPlugin();
            if (plugin != null)
            {
                m_catalog = plugin.DeviceCatalog;
                foreach (var item in m_catalog.MarketingFamilies)
                {
                    if (item.HasValidDevices)
                    {
                        m_familyComboBox.Items.Add(item);
                    }
                }
            }

            // SelectionChangeCommitted fires only for user picks, so programmatic selections in
            // ShowDialog call these handlers directly.
            m_familyComboBox.SelectionChangeCommitted += m_architectureComboBox_SelectionChangeCommitted;
            m_seriesComboBox.SelectionChangeCommitted += m_seriesComboBox_SelectionChangeCommitted;

            // Runs before the typed-name flags are cleared, so any text changes it causes here do
            // not count as user input.
            UpdateAll();

            m_userTypedComponentName = false;
            m_userTypedItemName = false;

            SelectedProject = null;
            SelectedComponent = null;

            m_listView.SelectedTemplateChanged += m_listView_SelectedTemplateChanged;

            // Activating the form reruns UpdateAll, refreshing the generated names each time the
            // dialog gets focus.
            Activated += SomethingChanged;

            m_itemNameTextBox.TextChanged += m_itemTextBox_TextChanged;
            m_compNameTextBox.TextChanged += m_componentTextBox_TextChanged;

            m_cyEllipsisFileBrowseButton.Selected += m_cyEllipsisFileBrowseButton_Selected;
            m_pathTextBox.TextChanged += m_pathTextBox_TextChanged;

            // Replaces the items set in the layout with the enum names for Debug and Release plus
            // the combined entry.
            this.m_configurationDropDown.Items.Clear();
            this.m_configurationDropDown.Items.Add(CyAutoPmLibTplConfig.Debug.ToString());
            this.m_configurationDropDown.Items.Add(CyAutoPmLibTplConfig.Release.ToString());
            this.m_configurationDropDown.Items.Add(bothConfig);

            // Each label's Enabled is bound to its control's Enabled, so the labels follow the
            // combos.
            this.m_familyLabel.DataBindings.Add(new Binding("Enabled", this.m_familyComboBox, "Enabled"));
            this.m_seriesLabel.DataBindings.Add(new Binding("Enabled", this.m_seriesComboBox, "Enabled"));
            this.m_deviceLabel.DataBindings.Add(new Binding("Enabled", this.m_deviceComboBox, "Enabled"));
            this.m_configLabel.DataBindings.Add(new Binding("Enabled", this.m_configurationDropDown, "Enabled"));

            // Index 2 is the combined entry. The dropdown stays disabled until a selected template
            // reports that it uses a configuration.
            this.m_configurationDropDown.SelectedIndex = 2;
            this.m_configurationDropDown.Enabled = false;
            // Subscribed after the initial selection, so setting the default does not trigger
            // UpdateAll.
            this.m_configurationDropDown.SelectedValueChanged += configSelectedChanged;

            this.m_deviceComboBox.DropDownWidth = 175;
        }

        private void configSelectedChanged(object sender, EventArgs e)
        {
            UpdateAll();
        }

        private bool MustBeGeneric
        {
            get
            {
                return m_mustBeGeneric;
            }
            set
            {
                // Setting either flag true clears the other; the template handler sets
                // MustBeGeneric first, so a template with both flags ends with only
                // MustNotBeGeneric true.
                m_mustBeGeneric = value;
                if (m_mustBeGeneric)
                {
                    m_mustNotBeGeneric = false;
                }
            }
        }

        private bool MustNotBeGeneric
        {
            get
            {
                return m_mustNotBeGeneric;
            }
            set
            {
                m_mustNotBeGeneric = value;
                if (m_mustNotBeGeneric)
                {
                    m_mustBeGeneric = false;
                }
            }
        }

        #endregion

        #region Control events


        #endregion

        #region Helper methods

        /// <summary>
        /// GetSpecificName compares this reference with the selected template to decide whether the
        /// item is a miscellaneous file.
        /// </summary>
        public CyComponentItemListViewItem TextFile { get; set; }

        /// <summary>
        /// Recomputes the whole dialog state from the template, allow flags, forced generic state
        /// and combo selections; called after almost every change.
        /// </summary>
        private void UpdateAll()
        {
            SuspendLayout();

            // Sets a baseline for the device controls; the assignments below override each of
            // these per control.
            m_genericDeviceCheckBox.Enabled = m_familyComboBox.Enabled = m_seriesComboBox.Enabled = m_deviceComboBox.Enabled = (m_listView.SelectedTemplate != null && !MustBeGeneric);
            m_genericDeviceCheckBox.Enabled = m_listView.SelectedTemplate != null && m_allowGenericSelection && !MustBeGeneric && !MustNotBeGeneric;
            // While a template forces the choice, the user's state is saved once and the box is
            // set to MustBeGeneric. Example: user unchecked, template must be generic, saved false
            // and box checked; a later unconstrained template restores false.
            if (MustBeGeneric || MustNotBeGeneric)
            {
                if (!m_setBecauseMustBeSet)
                {
                    m_prevGenericCheck = m_genericDeviceCheckBox.Checked;
                    m_setBecauseMustBeSet = true;
                }
                m_genericDeviceCheckBox.Checked = MustBeGeneric;
            }
            else if (m_setBecauseMustBeSet)
            {
                m_setBecauseMustBeSet = false;
                m_genericDeviceCheckBox.Checked = m_prevGenericCheck;
            }

            // Device needs a real series selection, series needs a real family selection, family
            // needs only the allow flag; all three are off while the generic box is checked.
            m_deviceLabel.Enabled = m_deviceComboBox.Enabled = m_allowDeviceSelection && m_seriesComboBox.SelectedItem != null && !object.ReferenceEquals(m_seriesComboBox.SelectedItem, NoneSelected) && !string.IsNullOrEmpty(m_seriesComboBox.SelectedItem.ToString()) && !m_genericDeviceCheckBox.Checked;
            m_seriesLabel.Enabled = m_seriesComboBox.Enabled = m_allowSeriesSelection && m_familyComboBox.SelectedItem != null && !object.ReferenceEquals(m_familyComboBox.SelectedItem, NoneSelected) && !string.IsNullOrEmpty(m_familyComboBox.SelectedItem.ToString()) && !m_genericDeviceCheckBox.Checked;
            m_familyLabel.Enabled = m_familyComboBox.Enabled = m_allowFamilySelection && !m_genericDeviceCheckBox.Checked;
            m_destinationLabel.Enabled = m_destinationComboBox.Enabled = (m_listView.SelectedTemplate != null && m_allowDestinationSelection);

            // A component name is generated only for a project destination that the user has not
            // renamed by hand.
            if (SelectedComponent == null && SelectedProject != null)
            {
                if (!m_userTypedComponentName)
                {
                    var project = SelectedProject;
                    // If the resource text is X, this tries X01, X02 and so on, and takes the
                    // first with no folder under the project's virtual directory. The loop has no
                    // upper bound; from 100 on the format gives three digits.
                    for (int i = 1; true; ++i)
                    {
                        var sBuilder = new StringBuilder(CyPrjMgmtResource.Component);
                        sBuilder.Append(i.ToString("D2"));

                        if (!Directory.Exists(Path.Combine(project.VirtualDirectoryName, sBuilder.ToString())))
                        {
                            m_compNameTextBox.Text = sBuilder.ToString();
                            break;
                        }
                    }
                }
            }
            else if (SelectedProject != null)
            {
                // A component destination fixes the name to that component's display name, and the
                // text box is disabled below.
                m_compNameTextBox.Text = SelectedComponent.DisplayName;
            }

            m_compNameTextBox.Enabled = (m_listView.SelectedTemplate != null && SelectedComponent == null);
            m_componentLabel.Enabled = m_compNameTextBox.Enabled;

            if (m_listView.SelectedTemplate != null)
            {
                // The item name box is editable only for templates that let the user name the
                // item; with no template its previous state stays.
                m_itemNameTextBox.Enabled = (m_listView.SelectedTemplate != null && m_listView.SelectedTemplate.UserCanName);
            }

            m_itemLabel.Enabled = m_itemNameTextBox.Enabled;

            // The item name is refreshed only when the component name is a valid partial path,
            // since several naming rules embed it.
            CyErr error = CyDirectory.IsValidPartialPath(m_compNameTextBox.Text);
            if (error.IsOk)
            {
                UpdateNameTextBox(m_listView.SelectedTemplate);
            }

            ResumeLayout();
        }

        /// <summary>
        /// Instance overload supplying the current component name, project and miscellaneous-file
        /// flag.
        /// </summary>
        private string GetSpecificName(string nameTemplate)
        {
            return GetSpecificName(nameTemplate, m_compNameTextBox.Text, ReferenceEquals(TextFile, m_listView.SelectedTemplate), SelectedProject);
        }

        /// <summary>
        /// Empty template gives the component name; no project or no hash gives the template
        /// unchanged. Otherwise the text before the first hash and after the last one frame a
        /// two-digit counter, taking the first name not already found in the project. Example:
        /// template foo_#.c gives foo_01.c, or foo_02.c if that exists.
        /// </summary>
        public static string GetSpecificName(string nameTemplate, string componentName, bool isMiscFile, CyPrjMgmtProject project)
        {
            if (string.IsNullOrEmpty(nameTemplate))
            {
                return componentName;
            }
            else if (project == null || !nameTemplate.Contains("#"))
            {
                return nameTemplate;
            }

            var splitArr = nameTemplate.Split('#');

            // The item kind comes from the template's extension; without a known kind and for
            // non-miscellaneous files the Api resource's kind is used instead.
            var type = CyComponentRepTypeInfo.GetRepType(Path.GetExtension(nameTemplate));
            if (type == CyComponentRepTypeEnums.NONE && !isMiscFile)
            {
                type = CyComponentRepTypeInfo.GetRepType(CyPrjMgmtResource.Api);
            }

            string startSection;
            // Schematic macros and documentation ignore the template prefix and use the component
            // name plus an underscore, so component Comp with template x#.ext gives Comp_01.ext.
            if (type == CyComponentRepTypeEnums.SCHEMATIC_MACRO || type == CyComponentRepTypeEnums.DOCUMENTATION)
            {
                startSection = componentName + "_";
            }
            else
            {
                startSection = splitArr[0];
            }

            var endSection = splitArr[splitArr.Length - 1];

            string answer;
            for (int i = 1; true; ++i)
            {
                answer = startSection + i.ToString("D2") + endSection;
                // The search covers all directories of the project, so the counter skips names
                // used anywhere in it.
                if (project.FindItemByDisplayName<CyPrjMgmtFile>(answer, SearchOption.AllDirectories, false) == null)
                {
                    break;
                }
            }

            return answer;
        }

        /// <summary>
        /// Rebuilds the destination list from the current workspace: each project implementing
        /// ICyComponentManager, then all its components. The previous selection is saved first and
        /// wins over the focused-project choice if it still exists.
        /// </summary>
        private void InitializeDestination()
        {
            var item = m_destinationComboBox.SelectedItem;
            m_destinationComboBox.Items.Clear();

            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            if (prjMgr != null && prjMgr.CurrentWrkspc != null)
            {
                var projects = prjMgr.CurrentWrkspc.AllProjects;
                foreach (var project in projects)
                {
                    if (project is ICyComponentManager)
                    {
                        m_destinationComboBox.Items.Add(project);
                        foreach (var comp in project.AllItems<CyPrjMgmtComponent>(SearchOption.AllDirectories, false))
                        {
                            m_destinationComboBox.Items.Add(comp);
                        }
                    }
                }

                //try setting the destination to the focused project but only if there is only one
                var focusedProjectsList = prjMgr.GetFocusedProjects();
                // The focused project is selected only when exactly one project has focus and it
                // is in the list.
                if (focusedProjectsList.Count == 1 && m_destinationComboBox.Items.Contains(focusedProjectsList[0]))
                {
                    m_destinationComboBox.SelectedItem = focusedProjectsList[0];
                }
            }

            if (item != null && m_destinationComboBox.Items.Contains(item))
            {
                m_destinationComboBox.SelectedItem = item;
            }
        }

		/// <summary>
		/// Passes the template to the list view; the dialog itself keeps no template list.
		/// </summary>
		public void AddTemplate(ICyComponentItemListViewItem template)
		{
			m_listView.AddTemplate(template);
		}

        /// <summary>
        /// Resets the per-use name state and path, derives the allow flags from which arguments are
        /// null, and checks the generic box only when no family is given. The combos are then
        /// seeded in family, series, device order, because each handler rebuilds the next combo's
        /// items.
        /// </summary>
        public DialogResult ShowDialog(ICyDcMarketingFamily selectedFamily, ICyDcMarketingSeries selectedSeries, ICyDcDevice selectedDevice, ICyPrjMgmtItem destination, bool allowDestinationSelection)
        {
            m_userTypedComponentName = m_userTypedItemName = false;
            m_userComponentName = string.Empty;
            m_userItemName =  string.Empty;
            m_setBecauseMustBeSet = false;

            m_pathTextBox.Text = string.Empty;

            m_allowDeviceSelection = (selectedDevice == null);
            m_allowSeriesSelection = (selectedSeries == null);
            m_allowFamilySelection = (selectedFamily == null);
            m_allowGenericSelection = selectedFamily == null;
            m_allowDestinationSelection = allowDestinationSelection;

            m_genericDeviceCheckBox.Checked = selectedFamily == null;

            InitializeDestination();
            // A destination argument found in the list wins; otherwise the first entry is
            // selected.
            if (destination != null && m_destinationComboBox.Items.Contains(destination))
            {
                m_destinationComboBox.SelectedItem = destination;
            }
            else if (m_destinationComboBox.Items.Count > 0)
            {
                m_destinationComboBox.SelectedItem = m_destinationComboBox.Items[0];
            }

            if (selectedFamily != null)
            {
                m_familyComboBox.SelectedItem = selectedFamily;
                // Called directly because setting SelectedItem in code does not raise
                // SelectionChangeCommitted; this fills the series combo.
                m_architectureComboBox_SelectionChangeCommitted(null, EventArgs.Empty);
            }

            if (selectedSeries != null)
            {
                // The series combo holds names, so the series is selected by name; the device
                // combo holds part numbers.
                m_seriesComboBox.SelectedItem = selectedSeries.Name;
                m_seriesComboBox_SelectionChangeCommitted(null, EventArgs.Empty);
            }

            if (selectedDevice != null)
            {
                // Trace.Assert reports when the caller's device is not among the part numbers
                // loaded for the chosen series.
                Trace.Assert(m_deviceComboBox.Items.Contains(selectedDevice.PartNumber), "Cannot select device, it is not part of the specified architecture");
                m_deviceComboBox.SelectedItem = selectedDevice.PartNumber;
            }

            m_destinationComboBox.SelectionChangeCommitted += m_destinationComboBox_SelectionChangeCommitted;
            // Runs the destination logic once so SelectedProject and SelectedComponent match the
            // initial selection before the first UpdateAll.
            m_destinationComboBox_SelectionChangeCommitted(null, EventArgs.Empty);

            m_genericDeviceCheckBox.CheckedChanged += SomethingChanged;

            UpdateAll();

            return ShowDialog();
        }

        private void m_itemTextBox_TextChanged(object sender, EventArgs e)
        {
            // Only changes made while the box has focus count as typing, so text set by
            // UpdateNameTextBox does not mark the name as user-chosen.
            if (m_itemNameTextBox.Focused)
            {
                m_userTypedItemName = true;
                m_userItemName = m_itemNameTextBox.Text;
            }
        }

        private void m_componentTextBox_TextChanged(object sender, EventArgs e)
        {
            if (m_compNameTextBox.Focused)
            {
                m_userTypedComponentName = true;
                m_userComponentName = m_compNameTextBox.Text;

                // Rerunning UpdateAll lets item names that embed the component name follow the new
                // text.
                UpdateAll();
            }
        }

        private void m_destinationComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!ReferenceEquals(m_prevDestination, m_destinationComboBox.SelectedItem))
            {
                // Switching to a project restores a name the user typed earlier; switching to a
                // component clears the typed flag because the component's own name is used.
                if (m_destinationComboBox.SelectedItem != null && !(m_destinationComboBox.SelectedItem is CyPrjMgmtComponent) && !string.IsNullOrEmpty(m_userComponentName))
                {
                    m_userTypedComponentName = true;
                    m_compNameTextBox.Text = m_userComponentName;
                }
                else
                {
                    m_userTypedComponentName = false;
                }

                if (m_destinationComboBox.SelectedItem is CyPrjMgmtComponent)
                {
                    SelectedComponent = (CyPrjMgmtComponent)m_destinationComboBox.SelectedItem;

                    //try to set the proj totest
                    ICyBaseContainer parentToTest = SelectedComponent.Parent;
                    // Walks up the parents until a project is found; if none is, SelectedProject
                    // becomes null.
                    while (parentToTest != null && !(parentToTest is CyPrjMgmtProject))
                    {
                        parentToTest = parentToTest.Parent;
                    }

                    SelectedProject = parentToTest as CyPrjMgmtProject;
                }
                else if (m_destinationComboBox.SelectedItem is CyPrjMgmtProject)
                {
                    SelectedProject = (CyPrjMgmtProject)m_destinationComboBox.SelectedItem;
                    SelectedComponent = null;
                }

                m_prevDestination = m_destinationComboBox.SelectedItem;
                UpdateAll();
            }
        }

        /// <summary>
        /// Rebuilds the series list for the selected family: an empty entry, then each series with
        /// valid devices that allows user customization, or all of those when the advanced device
        /// configuration feature is on. The device list is cleared as well.
        /// </summary>
        private void m_architectureComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!ReferenceEquals(m_familyComboBox.SelectedItem, NoneSelected))
            {
                m_seriesComboBox.Items.Clear();
                m_deviceComboBox.Items.Clear();

                if (!string.IsNullOrEmpty(m_familyComboBox.SelectedItem.ToString()))
                {
                    var allowOnlyVisible = !CyApp.Current.IsFeatureCfgSet(CyAppFeatureCfg.DEVICE_CONFIGURATION_ADVANCED_ENABLED);
                    var oldItem =  m_seriesComboBox.SelectedItem;
                    // The family is looked up again in the catalog by its display string rather
                    // than taken from the combo item.
                    var architecture = m_catalog.GetMarketingFamily(m_familyComboBox.SelectedItem.ToString());

                    m_seriesComboBox.Items.Add(string.Empty);
                    foreach (ICyDcMarketingSeries serie in architecture.MarketingSeries)
                    {
                        if (serie.HasValidDevices)
                        {
                            if (serie.AllowUserCustomization || !allowOnlyVisible)
                            {
                                m_seriesComboBox.Items.Add(serie.Name);
                            }
                        }
                    }

                    if (oldItem == null || !m_seriesComboBox.Items.Contains(oldItem))
                    {
                        m_seriesComboBox.SelectedItem = NoneSelected;
                    }
                    else
                    {
                        m_seriesComboBox.SelectedItem = oldItem;
                    }
                }
            }

            UpdateAll();
        }

        /// <summary>
        /// Rebuilds the device list for the selected family and series: an empty entry, then the
        /// part number of each device in the series.
        /// </summary>
        private void m_seriesComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!ReferenceEquals(m_seriesComboBox.SelectedItem, NoneSelected))
            {
                m_deviceComboBox.Items.Clear();

                if (!string.IsNullOrEmpty(m_seriesComboBox.SelectedItem.ToString()))
                {
                    var oldItem = m_deviceComboBox.SelectedItem;
                    m_deviceComboBox.Items.Clear();

                    var family = m_familyComboBox.SelectedItem.ToString();
                    var series = m_seriesComboBox.SelectedItem.ToString();
                    SCG.List<string> partNumbers = new SCG.List<string>();

                    var arch = m_catalog.GetMarketingFamily(family);
                    var serie = arch.GetMarketingSeries(series);
                    foreach (var dev in serie.GetDevices())
                    {
                        partNumbers.Add(dev.PartNumber);
                    }

                    m_deviceComboBox.Items.Add(string.Empty);
                    m_deviceComboBox.Items.AddRange(partNumbers.ToArray());

                    if (oldItem == null || !m_deviceComboBox.Items.Contains(oldItem))
                    {
                        m_deviceComboBox.SelectedItem = NoneSelected;
                    }
                    else
                    {
                        m_deviceComboBox.SelectedItem = oldItem;
                    }
                }
            }

            UpdateAll();
        }

        /// <summary>
        /// A new template clears the path and enables the OK button only when something is
        /// selected. It also copies the template's generic constraints, recomputes the item name
        /// and browse filter, and enables the configuration dropdown only for templates that use
        /// one.
        /// </summary>
        private void m_listView_SelectedTemplateChanged(object sender, EventArgs e)
        {
            m_pathTextBox.Text = String.Empty;
            ICyComponentItemListViewItem template = m_listView.SelectedTemplate;
            if (template == null)
            {
                m_itemTypeSplitButton.Enabled = false;
            }
            else
            {
                m_itemTypeSplitButton.Enabled = true;
                MustBeGeneric = template.MustTargetGeneric;
                MustNotBeGeneric = template.MustNotTargetGeneric;

                UpdateNameTextBox(template);

                if (template.MustUseTemplateName)
                {
                    // A template with a fixed name restricts browsing to exactly that file name.
                    m_cyEllipsisFileBrowseButton.Filter = template.DisplayName + "|" + template.NameTemplate;
                }
                else
                {
                    // Otherwise the filter lists the extension of each name template; for example
                    // x#.c contributes .c.
                    var extensions = new SCG.List<string>(template.NameTemplates).ToArray();
                    for (int i = 0; i < extensions.Length; ++i)
                    {
                        extensions[i] = Path.GetExtension(extensions[i]);
                    }
                    m_cyEllipsisFileBrowseButton.Filter = CyBasic.CreateFilter(template.DisplayName, extensions);
                }

                m_configurationDropDown.Enabled = template.UsesConfig;
            }

            UpdateAll();
        }

        /// <summary>
        /// Picks the item name in order of precedence: fixed template name; component name plus the
        /// template's last extension; the file name of the existing path; the user's base name with
        /// the template's extension; or a generated numbered name.
        /// </summary>
        private void UpdateNameTextBox(ICyComponentItemListViewItem template)
        {
            if (template != null)
            {
                if (template.MustUseTemplateName)
                {
                    m_userTypedItemName = false;
                    
                    m_itemNameTextBox.Text = template.NameTemplate;
                }
                else if (!template.UserCanName)
                {
                    m_userTypedItemName = false;

                    // For a template with name x.h and component Comp, the last dot-separated
                    // piece gives Comp.h.
                    var splitContainer = m_listView.SelectedTemplate.NameTemplate.Split('.');

                    var builder = new StringBuilder(m_compNameTextBox.Text);
                    builder.Append(".");
                    builder.Append(splitContainer[splitContainer.Length - 1]);
                    m_itemNameTextBox.Text = builder.ToString();
                }
                else if (IsAddExisting)
                {
                    m_userTypedItemName = false;

                    if (string.IsNullOrEmpty(m_pathTextBox.Text))
                    {
                        m_itemNameTextBox.Text = string.Empty;
                    }
                    else
                    {
                        try
                        {
                            // A path that Path rejects with ArgumentException leaves the item name
                            // empty instead of raising an error.
                            m_itemNameTextBox.Text = Path.GetFileName(m_pathTextBox.Text);
                        }
                        catch (ArgumentException)
                        {
                            m_itemNameTextBox.Text = string.Empty;
                        }
                    }
                }
                else if (m_userTypedItemName && !string.IsNullOrEmpty(m_userItemName))
                {
                    string extension = Path.GetExtension(template.NameTemplate);
                    try
                    {
                        // Keeps the user's base name but takes the template's extension; for
                        // example mine.c with template x#.h gives mine.h.
                        m_itemNameTextBox.Text = Path.GetFileNameWithoutExtension(m_userItemName) + extension;
                    }
                    catch (ArgumentException) { }
                }
                else
                {
                    m_userTypedItemName = false;
                    
                    m_itemNameTextBox.Text = GetSpecificName(template.NameTemplate);
                }
            }
            else
            {
                m_itemNameTextBox.Text = string.Empty;
            }
        }

        /// <summary>
        /// Shared handler for form activation and generic checkbox changes; both only need a full
        /// refresh.
        /// </summary>
        private void SomethingChanged(object sender, EventArgs e)
        {
            UpdateAll();
        }

        private void m_pathTextBox_TextChanged(object sender, EventArgs e)
        {
            // Editing the path matters only in add-existing mode, where the item name follows the
            // file name.
            UpdateNameTextBox(m_listView.SelectedTemplate);
        }

        /// <summary>
        /// Both mode handlers set the split button text that IsAddExisting reads, toggle the path
        /// controls and refresh the item name.
        /// </summary>
        private void CreateNewClicked(object sender, EventArgs e)
        {
            m_itemTypeSplitButton.Text = CyPrjMgmtResource.CreateNew;
            m_cyEllipsisFileBrowseButton.Enabled = false;
            m_pathTextBox.Enabled = false;
            UpdateNameTextBox(m_listView.SelectedTemplate);
        }

        private void AddExistingClicked(object sender, EventArgs e)
        {
            m_itemTypeSplitButton.Text = CyPrjMgmtResource.AddExistingBlock;
            m_cyEllipsisFileBrowseButton.Enabled = true;
            m_pathTextBox.Enabled = true;
            UpdateNameTextBox(m_listView.SelectedTemplate);
        }

        /// <summary>
        /// A browsed file goes into the path box, whose change handler then updates the item name.
        /// </summary>
        private void m_cyEllipsisFileBrowseButton_Selected(object sender, CySelectedEventArgs e)
        {
            m_pathTextBox.Text = e.Selected;
        }

        /// <summary>
        /// Validation runs only for an OK close, so Cancel skips it. An invalid component
        /// identifier is reported and the close cancelled; otherwise the built info is checked by
        /// ValidateAddCompItem and the close cancelled on failure.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                CyErr error = CyBasic.IsValidIdentifierName(ComponentName);
                if (error.IsNotOk)
                {
                    e.Cancel = true;
                    bse.InvalidIdentifierName(CyApp.CurrentMsgMgr, CyPrjMgmtResource.ComponentName, ComponentName, error.Message);
                }
                else
                {
                    var newComponentItemInfo = CreateComponentItemInfo();

                    error = CyPrjMgr.ValidateAddCompItem(newComponentItemInfo, m_listView.SelectedTemplate, IsAddExisting);

                    e.Cancel = error.IsNotOk;
                }
            }

            base.OnFormClosing(e);
        }

		#endregion
    }
}
