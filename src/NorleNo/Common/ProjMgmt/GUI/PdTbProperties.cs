/*
 * Defines the new-project dialog pieces: event-argument types that carry toolchain settings, a
 * validator for new design projects and workspaces, and three drop-down lists. The validator
 * checks the target location, builds the workspace and project paths and stops on the first
 * problem, leaving those paths in properties for the caller. The variation list turns its selected
 * text into a project variation value. The device and sheet-template lists each end or begin with
 * a fixed "launch picker" text entry. Choosing that entry opens a picker dialog, and the list is
 * then rebuilt or set back to its earlier selection.
 */
namespace NorleNo.Common.ProjMgmt.GUI {
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Diagnostics;
    using NorleNo.Common.Base;
    using NorleNo.Extensions.Common;

    using NorleNo.Common.ProjMgmt;
    using NorleNo.Common.ProjMgmt.Model;
    using NorleNo.Common.ProjMgmt.Toolchains;
    using NorleNo.Common.ProjMgmt.DeviceSelector;

    using NorleNo.Extensions.Gde;
    using NorleNo.Common.Db.DeviceDb.Catalog;
    using System.Collections.Generic;

    /// <summary>
    /// Carries, for each project-item properties object, the toolchains shown for it, plus a Cancel
    /// flag that handlers can set for the code that raised the event to inspect.
    /// </summary>
    public class CyPropertiesEventArgs : EventArgs {
        public IEnumerable<KeyValuePair<ICyPrjMgmtItemProperties, List<ICyToolChain>>> ToolChainSettings { get; private set; }
        private bool m_cancel;
        public bool Cancel {
            get { return this.m_cancel; }
            set { this.m_cancel = value; }
        }

        /// <summary>
        /// Cancel starts false, so the event counts as not cancelled unless a handler sets it.
        /// </summary>
        public CyPropertiesEventArgs(IEnumerable<KeyValuePair<ICyPrjMgmtItemProperties, List<ICyToolChain>>> toolChainSettings) {
            this.ToolChainSettings = toolChainSettings;
            m_cancel = false;
        }
    }

    /// <summary>
    /// Same shape as the properties event arguments, but each item maps to one toolchain settings
    /// object instead of a list of toolchains.
    /// </summary>
    public class CyGlobalsEventArgs : EventArgs {
        private bool m_cancel;
        public bool Cancel {
            get { return this.m_cancel; }
            set { this.m_cancel = value; }
        }
        public IEnumerable<KeyValuePair<ICyPrjMgmtItemProperties, CyToolChainSettings>> GlobalSettings { get; private set; }
        public CyGlobalsEventArgs(IEnumerable<KeyValuePair<ICyPrjMgmtItemProperties, CyToolChainSettings>> globalSettings) {
            this.GlobalSettings = globalSettings;
            m_cancel = false;
        }
    }

    /// <summary>
    /// Event arguments that are themselves the project-to-toolchain-context pairs: enumerating the
    /// arguments walks the sequence given to the constructor.
    /// </summary>
    class CyBuildSettingsContextEventArgs : EventArgs, IEnumerable<KeyValuePair<CyPrjMgmtProject, CyToolchainContext>> {
        IEnumerable<KeyValuePair<CyPrjMgmtProject, CyToolchainContext>> m_projectToContextMap;

        internal CyBuildSettingsContextEventArgs(IEnumerable<KeyValuePair<CyPrjMgmtProject, CyToolchainContext>> projectToContextMap) {
            m_projectToContextMap = projectToContextMap;
        }

        #region IEnumerable<KeyValuePair<CyPrjMgmtProject,CyToolchainContext>> Members

        public IEnumerator<KeyValuePair<CyPrjMgmtProject, CyToolchainContext>> GetEnumerator() {
            return m_projectToContextMap.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// The non-generic enumerator hands out the same underlying enumerator as the generic one.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return m_projectToContextMap.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// After a successful Verify, WksPath and PrjCanonicalName hold the workspace folder and the
    /// full project name that the new project should use.
    /// </summary>
    public class CyNewDsnPrjVerify : ICyNewPrjWksVerify {

        /// <summary>
        /// Checks run in a fixed order: the kind of info, the workspace (either one is open or a
        /// new one does not yet exist), the location, and then the project file. The first failure
        /// is returned as a CyErr, and CyErr.Ok means every check passed.
        /// </summary>
        public CyErr Verify(CyAutomation.CyAutoPmNewPrjWksInfo _info, ICyPrjListViewItem selectedTpl) {
            // Only design-project info is accepted. Any other kind of new-project info is reported
            // as an internal mismatch.
            CyAutomation.CyAutoPmNewDsnPrjInfo info = _info as CyAutomation.CyAutoPmNewDsnPrjInfo;
            if (info == null) {
                return new CyErr("Unknown internal error, new design project validation mismatch");
            }

            // When adding to the current workspace, only an open workspace is needed. Otherwise
            // the new workspace file must not already exist.
            if (info.AddToCurrentWks) {
                CyPrjMgr appPlugin = CyPrjMgr.GetAppPlugin();
                if (appPlugin.CurrentWrkspc == null) {
                    return new CyErr("Can not add to existing workspace. There is no workspace open.");
                }
            }
            else {
                try {
                    // For example, Location "D:\Work" with WksName "Ws1" gives "D:\Work\Ws1". The
                    // last path segment, "Ws1", then feeds the workspace file name.
                    this.WksPath = Path.Combine(info.Location, info.WksName);
                    string wksName = Path.GetFileName(this.WksPath);
                    string wksAfn = CyPrjMgmtWrkspcFactory.MakeWkspName(wksName, this.WksPath);
                    if (File.Exists(wksAfn)) {
                        prj.AlreadyExists( CyApp.CurrentMsgMgr, this.WksPath );
                        return new CyErr("Workspace '{0}' already exists", this.WksPath);
                    }
                }
                catch (Exception e) {
                    // Path errors such as illegal characters land here and are reported under the
                    // workspace name the user typed.
                    prj.FailedToCreateWrkspcFile( CyApp.CurrentMsgMgr, this.WksPath, e.Message);
                    return new CyErr("Error creating workspace '{0}' : {1}", info.WksName, e.Message);
                }
            }

            // The location is checked only after the workspace test, so an existing workspace is
            // reported before a bad location.
            CyErr err = CyLocationEntry.IsValidLocation(info.Location);
            if (err.IsNotOK) {
                return err;
            }

            // The project goes straight into the location when adding to the current workspace,
            // and into the new workspace's own folder otherwise.
            this.WksPath = info.Location;

            if (!info.AddToCurrentWks) {
                this.WksPath = Path.Combine(info.Location, info.WksName);
            }

            // The project name depends on the template's project type, so the same name can give
            // different files for different templates.
            PrjCanonicalName = CyPrjMgmtPrjFactory.MakeProjectName(this.WksPath, info.Name, selectedTpl.PrjType, out err);
            if (err.IsNotOK) {
                return err;
            }

            // The existence check returns its own error through err, and that error is looked at
            // only when the file was not found.
            if (CyFile.Exists(PrjCanonicalName, out err)) {
                prj.AlreadyExists(CyApp.CurrentMsgMgr, PrjCanonicalName);
                return new CyErr("Project '{0}' already exists", PrjCanonicalName);
            }

            // A failure from the existence check is reported as a failure to create the project.
            if (err.IsNotOK) {
                prj.FailedToCreateTemplate(CyApp.CurrentMsgMgr, PrjCanonicalName, err.Message, Application.ProductName);
                return new CyErr("Failed to create project '{0}' : {1}", PrjCanonicalName, err.Message);
            }

            return CyErr.Ok;
        }

        public string WksPath { get; private set; }
        public string PrjCanonicalName { get; private set; }
    }

    /// <summary>
    /// Offers the four application types as fixed resource texts and exposes the matching project
    /// variation.
    /// </summary>
    class CyVariationComboBox : ComboBox {

        #region Constructors

        public CyVariationComboBox() {
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            string[] items = new string[] {
                CyPrjMgmtResource.ApplicationType_Normal,
                CyPrjMgmtResource.ApplicationType_Bootloader,
                CyPrjMgmtResource.ApplicationType_MultiAppBootloader,
                CyPrjMgmtResource.ApplicationType_Bootloadable
            };

            this.Items.AddRange(items);

            // Selecting the Normal text at start matches the Standard branch of the mapping below.
            this.SelectedItem = CyPrjMgmtResource.ApplicationType_Normal;
        } 

        #endregion

        #region Instance Properties
        public DralaLixProjectVariation Variation { get; private set; }
        #endregion

        #region Overridden Instance Methods

        /// <summary>
        /// Variation is set before the base handler runs, so listeners of SelectedIndexChanged
        /// already see the new value.
        /// </summary>
        protected override void OnSelectedIndexChanged(System.EventArgs e) {

            string selectedItem = this.SelectedItem as string;
            if (CyPrjMgmtResource.ApplicationType_Normal == selectedItem) {
                Variation = DralaLixProjectVariation.Standard;
            }
            else if (CyPrjMgmtResource.ApplicationType_Bootloader == selectedItem) {
                Variation = DralaLixProjectVariation.Bootloader;
            }
            else if (CyPrjMgmtResource.ApplicationType_MultiAppBootloader == selectedItem) {
                Variation = DralaLixProjectVariation.MultiAppBootloader;
            }
            else if (CyPrjMgmtResource.ApplicationType_Bootloadable == selectedItem) {
                Variation = DralaLixProjectVariation.Loadable;
            }
            else {
                // Any unexpected text asserts in debug builds and falls back to Standard.
                Debug.Assert(false, string.Format("Unrecognized selectedItem value of {0}", selectedItem));
                Variation = DralaLixProjectVariation.Standard;
            }

            base.OnSelectedIndexChanged(e);
        } 

        #endregion
    }

    /// <summary>
    /// The list holds, in this order: the device picked in the device selector (if any), the
    /// last-used device for each architecture, each architecture's default device, and finally the
    /// "launch device selector" text.
    /// </summary>
    public class CyDeviceComboBox : ComboBox {

        #region Constructors

        public CyDeviceComboBox() {
            this.DropDownStyle = ComboBoxStyle.DropDownList;
        } 

        #endregion

        #region Overridden Instance Methods

        /// <summary>
        /// Drops the reference to the architecture sequence when the control is disposed.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                this.m_dcMarketingArchitectures = null;
            }
            base.Dispose( disposing );
        } 

        #endregion

        #region Instance Properties

        /// <summary>
        /// The getter takes a snapshot of the selection and the selector-chosen device. The setter
        /// restores such a snapshot, and null resets the control.
        /// </summary>
        public CyState State {
            get {
                return new CyState(this.SelectedItem, m_devSelSelectedDevice);
            }
            // Restoring sets the selector device first and rebuilds the list, so its entry exists
            // before the saved item is searched for.
            set {
                if (value == null) {
                    m_devSelSelectedDevice = null;
                    SelectedIndex = 0; //launch device selector
                    ResetToDefaults();
                }
                else {
                    m_devSelSelectedDevice = value.DevSelDevice;
                    ResetToDefaults();

                    // Matching uses Equals, so a rebuilt wrapper with the same device and entry
                    // type counts as the saved item.
                    bool objectFound = false;
                    foreach (object o in this.Items) {
                        if (o.Equals(value.SelectedObject)) {
                            this.SelectedItem = o;
                            objectFound = true;
                            break;
                        }
                    }

                    if ((objectFound == false) && (this.SelectedIndex != 0)) {
                        //launch device selector
                        this.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the items while keeping the current choice if an equal item is still present.
        /// Otherwise the first entry is selected.
        /// </summary>
        private void ResetToDefaults() {
			// If the launch entry (always last) is selected, the choice is not kept. After a
			// device-selector OK, for example, index 0 is chosen, which is the newly added
			// selector device.
			object selectedItem = (this.SelectedIndex == this.Items.Count - 1) ? null : this.SelectedItem;

			Items.Clear();

			// Adding the selector device first puts it at index 0, where the fallback selection
			// lands.
			AddDeviceSelectedFromDevSel();
			AddLastUsedDevices();
			AddDcElementContainerDefaultDevices();
			Items.Add(CyPrjMgmtResource.LaunchDevSel);

			if( selectedItem != null && Items.Contains( selectedItem ) ) {
				this.SelectedItem = selectedItem;
			}
			else {
				SelectedIndex = 0;
			}
        }

		private void AddDeviceSelectedFromDevSel() {
			if( m_devSelSelectedDevice != null ) {
				CyDeviceWrapper devWrapper = new CyDeviceWrapper( CyDeviceWrapper.CyDeviceType.DevSel, m_devSelSelectedDevice, string.Empty );
				this.Items.Add( devWrapper );
			}
		}

        /// <summary>
        /// One Default entry is added per architecture, labelled with that architecture's display
        /// name.
        /// </summary>
        private void AddDcElementContainerDefaultDevices() {
            foreach (ICyDcMarketingArchitecture dcMarketing in m_dcMarketingArchitectures) {
                ICyDcDevice defaultDevice = dcMarketing.DefaultDevice;
                CyDeviceWrapper devWrapper = new CyDeviceWrapper(CyDeviceWrapper.CyDeviceType.Default, defaultDevice, dcMarketing.DisplayName);
                Items.Add(devWrapper);
            }
        }

        /// <summary>
        /// Architectures with no last-used device add nothing.
        /// </summary>
        private void AddLastUsedDevices() {
            CyDeviceSelectorPlugin devSelPlugin = CyDeviceSelectorPlugin.GetAppPlugin();
            foreach (ICyDcMarketingArchitecture dcMarketingArchitecture in m_dcMarketingArchitectures) {
                ICyDcDevice lastUsed = devSelPlugin.GetLastSelectedDevice(dcMarketingArchitecture);
                if (lastUsed != null) {
                    CyDeviceWrapper devWrapper = new CyDeviceWrapper(CyDeviceWrapper.CyDeviceType.LastUsed, lastUsed, dcMarketingArchitecture.DisplayName);
                    Items.Add(devWrapper);
                }
            }
        }

        /// <summary>
        /// Compares the displayed text of the selection with the launch entry's resource text.
        /// </summary>
        private bool LaunchDevSelSelected {
            get {
                return SelectedItem.ToString() == CyPrjMgmtResource.LaunchDevSel;
            }
        }

        /// <summary>
        /// Returns null when the selection is the launch text or there is no selection.
        /// </summary>
        public ICyDcDevice SelectedDevice {
            get {
                if (this.SelectedItem is CyDeviceComboBox.CyDeviceWrapper) {
                    return ((CyDeviceComboBox.CyDeviceWrapper)this.SelectedItem).Device;
                }
                else {
                    return null;
                }
            }
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// This must be called before the list is used: the item-building methods and the device
        /// filter all walk this sequence.
        /// </summary>
        public void SetDcMarketingArchitectures(IEnumerable<ICyDcMarketingArchitecture> marketingArchitectures) {
            this.m_dcMarketingArchitectures = marketingArchitectures;
            ResetToDefaults();
        }

        #endregion

        #region Overridden Instance Methods

        /// <summary>
        /// Choosing the launch entry opens the device selector. Choosing any other entry just
        /// records it as the item to go back to if the selector is cancelled.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e) {
            if (LaunchDevSelSelected) {
                CyDeviceSelectorPlugin devSelPlugin = CyDeviceSelectorPlugin.GetAppPlugin();
                if (devSelPlugin != null) {
                    // The selector opens with the last real selection's device pre-selected, or
                    // with none.
                    CyDeviceWrapper obj = m_lastSelectedDevice != null ? (CyDeviceWrapper)m_lastSelectedDevice : null;
                    ICyDcDevice lastDevice = obj != null ? obj.Device : null;
                    devSelPlugin.SelectedDevice = lastDevice;

                    List<ICyDcMarketingArchitecture> marketingArchitectures = new List<ICyDcMarketingArchitecture>(this.m_dcMarketingArchitectures);
                    // With exactly one architecture the title names it. Otherwise the selector's
                    // default title is used.
                    if (marketingArchitectures.Count == 1) {
                        devSelPlugin.DeviceSelectorTitleText = string.Format(CyPrjMgmtResource.ArchDevSelTitleFmtString, marketingArchitectures[0].DisplayName);
                    }
                    else {
                        devSelPlugin.DeviceSelectorTitleText = devSelPlugin.DefaultTitleText;
                    }

                    // The selector lists only devices that belong to one of this list's
                    // architectures.
                    if (devSelPlugin.ShowDevSel(this.FindForm(), this.DeviceShouldBeDisplayed) == DialogResult.OK) {
                        m_devSelSelectedDevice = devSelPlugin.SelectedDevice;
                        // On OK the chosen device becomes the selector entry and the list is
                        // rebuilt, which selects that entry at index 0.
                        ResetToDefaults();
                    }
                    else {
                        // On cancel the previous real selection is put back.
                        SelectedItem = m_lastSelectedDevice;
                    }
                }
            }
            else {
                m_lastSelectedDevice = SelectedItem;
            }

            base.OnSelectedIndexChanged(e);
        }

        /// <summary>
        /// A device is shown if it lies in the hierarchy of any of the architectures, and hidden if
        /// it lies in none.
        /// </summary>
        private bool DeviceShouldBeDisplayed(ICyDcDevice device) {
            foreach (ICyDcMarketingArchitecture dcMarketingArchitecture in m_dcMarketingArchitectures) {
                if (device.InHierarchy(dcMarketingArchitecture.GetHierarchy())) {
                    return true;
                }
            }

            return false;
        } 

        #endregion

        #region Helper Classes
        /// <summary>
        /// A list entry pairing a device with how it got into the list. The category is used only
        /// for display text.
        /// </summary>
        class CyDeviceWrapper {
            public enum CyDeviceType {
                LastUsed,
                Default,
                DevSel
            }

            #region Constructors
            public CyDeviceWrapper(CyDeviceType type, ICyDcDevice device, string category) {
                this.m_type = type;
                this.m_device = device;
                this.m_category = category;
            } 
            #endregion

            #region Overridden Instance Methods
            /// <summary>
            /// Last-used and default entries show the part number with the category through
            /// resource format strings. A selector entry shows the bare part number.
            /// </summary>
            public override string ToString() {
                switch (this.DeviceType) {
                    case CyDeviceType.LastUsed:
                        return string.Format(CyPrjMgmtResource.LastUsedDeviceFmtString, this.Device.PartNumber, this.m_category);
                    case CyDeviceType.Default:
                        return string.Format(CyPrjMgmtResource.DefaultDeviceFmtString, this.Device.PartNumber, this.m_category);
                    case CyDeviceType.DevSel:
                        return this.Device.PartNumber;
                    default:
                        Debug.Assert(false, "Unrecognized CyDeviceType");
                        return this.Device.PartNumber;
                }
            }

            /// <summary>
            /// Two entries are equal only if the devices are equal and the entry types match, so
            /// the same device as last-used and as default are separate items. The category is
            /// ignored.
            /// </summary>
            public override bool Equals(object obj) {
                CyDeviceWrapper devWrapper = obj as CyDeviceWrapper;
                if (devWrapper != null) {
                    return this.Device.Equals(devWrapper.Device) && this.DeviceType == devWrapper.DeviceType;
                }

                return false;
            }

            /// <summary>
            /// Combines the same two values that Equals compares, so equal entries give equal hash
            /// codes.
            /// </summary>
            public override int GetHashCode() {
                return this.Device.GetHashCode() ^ this.DeviceType.GetHashCode();
            } 
            #endregion

            #region Instance Properties
            public ICyDcDevice Device {
                get {
                    return this.m_device;
                }
            }

            public CyDeviceType DeviceType {
                get {
                    return this.m_type;
                }
            } 
            #endregion

            #region Instance Members
            private CyDeviceType m_type;
            private ICyDcDevice m_device;
            private string m_category;
            #endregion
        }

        /// <summary>
        /// A read-only snapshot of the selected object and the selector device, made by the State
        /// getter and read back by its setter.
        /// </summary>
        public class CyState {
            #region Constructors
            internal CyState(object selectedOject, ICyDcDevice devSelDevice) {
                this.m_selectedObject = selectedOject;
                this.m_devSelDevice = devSelDevice;
            } 
            #endregion

            #region Instance Properties
            internal object SelectedObject {
                get {
                    return this.m_selectedObject;
                }
            }

            internal ICyDcDevice DevSelDevice {
                get {
                    return this.m_devSelDevice;
                }
            } 
            #endregion

            #region Instance Members
            private object m_selectedObject;
            private ICyDcDevice m_devSelDevice;
            #endregion
        }

        #endregion

        #region Instance Members

        /// <summary>
        /// The architectures that drive which entries are added and which devices the selector
        /// shows.
        /// </summary>
        private IEnumerable<ICyDcMarketingArchitecture> m_dcMarketingArchitectures;
        private ICyDcDevice m_devSelSelectedDevice;
        /// <summary>
        /// The last selected item that is not the launch entry. Cancelling the device selector goes
        /// back to it.
        /// </summary>
        private object m_lastSelectedDevice;
        private string m_templateName = string.Empty;

        #endregion
    }

    /// <summary>
    /// This control represents the schematic style drop down list in the
    /// new project dialog.
    /// </summary>
    public class CySchematicStyleComboBox : ComboBox {
        #region Constructors
        /// <summary>
        /// Constructs a CySchematicStyleComboBox.
        /// </summary>
        public CySchematicStyleComboBox() {
            this.DropDownStyle = ComboBoxStyle.DropDownList;
        } 
        #endregion

        #region Instance Methods
		/// <summary>
        /// Updates the list of templates for the sch drop-down.
		/// </summary>
        public void UpdateTemplates() {
			// The selection is saved before the items are cleared so it can be restored if the
			// rebuilt list still holds an equal item.
			object selectedItem = this.SelectedItem;

            this.ResetToDefaults();

            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            this.DisplayMember = prjMgr.SheetTemplateHelper.DisplayMember;

            foreach (object obj in prjMgr.SheetTemplateHelper.GetTemplates()) {
                this.Items.Add(obj);
            }

			// If the old item is gone, or nothing was selected, the default template is selected
			// instead.
			if( selectedItem != null && Items.Contains( selectedItem ) ) {
				SelectedItem = selectedItem;
			}
			else {
				SelectDefaultItem();
			}
        }
        #endregion

        #region Instance Properties
        /// <summary>
        /// This property indicates whether or not the 'Use Default' 
        /// item is currently selected in the sch drop-down.
        /// </summary>
        public bool LaunchSheetTemplatePickerSelected {
            get {
                return this.SelectedItem.ToString() == CyPrjMgmtResource.LaunchSheetTemplatePicker;
            }
        }

        /// <summary>
        /// The title comes from the project manager's sheet template helper for whatever item is
        /// selected, including the launch text.
        /// </summary>
        public string SelectedSheetTemplateTitle {
            get {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                return prjMgr.SheetTemplateHelper.GetTitleForSheetTemplate(this.SelectedItem);
            }
        }

        /// <summary>
        /// After a reset the only item is the launch-picker text, so index 0 is always that entry.
        /// </summary>
        private void ResetToDefaults() {
            Items.Clear();

            Items.Add(CyPrjMgmtResource.LaunchSheetTemplatePicker);
        }

        /// <summary>
        /// Exposes the non-generic item collection as a sequence of objects for the template
        /// helper. It is read lazily from Items.
        /// </summary>
        private IEnumerable<object> Templates {
            get {
                foreach (object itemObj in Items) {
                    yield return itemObj;
                }
            }
        }

        /// <summary>
        /// Uses the helper's default template. If there is none, the first non-text item is used,
        /// and with no templates the selection stays empty.
        /// </summary>
        private void SelectDefaultItem( ) {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            this.SelectedItem = prjMgr.SheetTemplateHelper.GetDefaultSheetTemplate( Templates );

            if( this.SelectedItem == null ) {
                foreach( object itemObj in Items ) {
                    if( !(itemObj is string) ) {
                        this.SelectedItem = itemObj;
                        break;
                    }
                }
            }
        }

        #endregion

        #region Overridden Instance Methods
        /// <summary>
        /// We need to hook this event.  When the user selects the 'Browse...' item we want
        /// to launch the file picker to go and select a schematic by default.
        /// </summary>
        protected override void OnSelectedIndexChanged(System.EventArgs e) {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            // The picker opens seeded with the previous selection. A returned template is matched
            // against the listed (non-text) items by the helper.
            if (this.LaunchSheetTemplatePickerSelected) {
                object selectedTemplate = prjMgr.SheetTemplateHelper.LaunchSheetTemplatePicker( this.m_currentSelection );
                if (selectedTemplate != null) {
                    foreach (object itemObj in Items) {
                        if (!(itemObj is string) && prjMgr.SheetTemplateHelper.IsMatchingTemplate(selectedTemplate, itemObj)) {
                            SelectedItem = itemObj;
                            break;
                        }
                    }
                }
                else if( this.m_currentSelection != null) {
                    SelectedItem = this.m_currentSelection;
                }
                else {
                    SelectDefaultItem();
                }
            }
            // Records whatever ends up selected, so the next picker launch or cancel can use it.
            this.m_currentSelection = this.SelectedItem;

            base.OnSelectedIndexChanged(	  e );
        }
        #endregion

        /// <summary>
        /// The item selected after the last change. It seeds the picker and is what a cancelled
        /// picker restores.
        /// </summary>
        object m_currentSelection;
    }
}
