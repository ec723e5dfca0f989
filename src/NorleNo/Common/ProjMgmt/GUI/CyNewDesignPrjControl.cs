/*
 * Hosts the inputs for a new design project (name, location, workspace action and name, device,
 * sheet template and application type) and keeps the dependent fields in step as the user edits
 * them. Each change flows one way through the chain: a workspace action change updates the
 * location entry, then the workspace name box, then the project name box; a location change
 * updates the workspace name and then the project name; a workspace name change updates only the
 * project name. Most of these updates need the template stored by SelectedTemplateChanged, so they
 * do nothing until a template has been chosen. SetReadOnlyAction locks the action and defers its
 * update pass to the next template change. CreateAutoInfo gathers the current values into one info
 * object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.GUI.Properties;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public partial class CyNewDesignPrjControl : System.Windows.Forms.UserControl, ICyNewPrjController
    {
        private readonly object m_lock = new object();

        #region Constructors
        /// <summary>
        /// Constructor for CyNewDesignPrjControl
        /// </summary>
        public CyNewDesignPrjControl()
        {
            InitializeComponent();

            m_prjVariationLabel.Text = CyPrjMgmtResource.ApplicationTypeName;

            // The group is collapsed while CollapseParentWithGroup is briefly false, and the flag
            // is then set back to true so later collapses and expansions apply to the parent
            // again.
            m_advancedCollapsibleGroup.CollapseParentWithGroup = false;
            m_advancedCollapsibleGroup.Collapsed = true;
            m_advancedCollapsibleGroup.CollapseParentWithGroup = true;

            // The workspace name box is given the project name box as its TextController, so the
            // two boxes are linked from construction onward.
            m_wkspNameTextBox.TextController = m_projectNameTextBox;
            // These three subscriptions are removed again in Dispose, so handlers added here must
            // also be removed there.
            m_wkspActionComboBox.SelectedActionChanged += new EventHandler<CyWkspActionComboBox.CyWkspActionChangedEventArgs>(m_wkspActionComboBox_SelectedActionChanged);
            m_locationEntry.TextChangedAndIsValid += new EventHandler(m_locationEntry_TextChangedAndIsValid);
            m_wkspNameTextBox.TextChangedAndIsValid += new EventHandler(m_wkspNameTextBox_TextChangedAndIsValid);
        }

        /// <summary>
        /// Creates the object used to verify the new project and workspace.
        /// </summary>
        /// <returns>Object with data for verification.</returns>
        public ICyNewPrjWksVerify CreateVerifyObj()
        {
            // Each call returns a new verifier; no state is shared between calls.
            return new CyNewDsnPrjVerify();
        }

        #endregion


        #region Member Functions

        /// <summary>
        /// A valid workspace name edit only refreshes the project name, and does nothing before a
        /// template has been selected.
        /// </summary>
        private void m_wkspNameTextBox_TextChangedAndIsValid(object sender, EventArgs e)
        {
            if (m_selectedTemplate != null)
            {
                m_projectNameTextBox.WkspNameChangedUpdate(m_selectedTemplate, m_locationEntry.Text, 
                                                           m_wkspActionComboBox.SelectedAction, m_wkspNameTextBox);
            }
        }

        private void m_locationEntry_TextChangedAndIsValid(object sender, EventArgs e)
        {
            if (m_selectedTemplate != null)
            {
                // The workspace name is refreshed before the project name because the project name
                // update receives m_wkspNameTextBox and so sees its new value.
                m_wkspNameTextBox.LocationChangedUpdate(m_wkspActionComboBox.SelectedAction, 
                                                        m_selectedTemplate.NameTemplate, m_locationEntry.Text);
                m_projectNameTextBox.LocationChangedUpdate(m_selectedTemplate, m_locationEntry.Text, 
                                                           m_wkspActionComboBox.SelectedAction, m_wkspNameTextBox);
            }
        }

        void m_wkspActionComboBox_SelectedActionChanged(object sender, CyWkspActionComboBox.CyWkspActionChangedEventArgs e)
        {
            // The current workspace is read on each action change rather than cached, so the value
            // reflects whichever workspace is open at that moment.
            CyPrjMgmtWrkspc currWkspc = CyPrjMgr.GetAppPlugin().CurrentWrkspc;

            // The location is updated first and even without a template, because the two updates
            // below read m_locationEntry.Text.
            m_locationEntry.ActionChangedUpdate(e.Action, currWkspc);
            if (m_selectedTemplate != null)
            {
                m_wkspNameTextBox.ActionChangedUpdate(e.Action, currWkspc,
                                                      m_selectedTemplate.NameTemplate, m_locationEntry.Text);
                m_projectNameTextBox.ActionChangedUpdate(m_selectedTemplate, m_locationEntry.Text, e.Action, m_wkspNameTextBox);
            }
        }

        /// <summary>
        /// Loads the list of schematic styles.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // The template list is filled before base.OnLoad raises the Load event, so Load
            // handlers already see the loaded templates.
            m_schematicStyleComboBox.UpdateTemplates();
            base.OnLoad(e);
        }

        public void SetDcMarketingArchitectures(IEnumerable<ICyDcMarketingArchitecture> marketingArch)
        {
            m_deviceComboBox.SetDcMarketingArchitectures(marketingArch);
        }

        public CyDeviceComboBox.CyState DeviceComboBoxState
        {
            get { return m_deviceComboBox.State; }
            set { m_deviceComboBox.State = value; }
        }

        /// <summary>
        /// The selected device of the m_deviceComboBox.
        /// </summary>
        public ICyDcDevice SelectedDevice
        {
            get
            {
                return m_deviceComboBox.SelectedDevice;
            }
        }

        public DralaLixProjectVariation SelectedVariation
        {
            get { return m_prjVariationComboBox.Variation; }
        }

        public Control Control
        {
            get { return this; }
        }

        /// <summary>
        /// Informs the controller that the dialog has been closed
        /// with an Ok result.
        /// </summary>
        public void OnClosed()
        {
            // Called only for an Ok close, so the location entry is updated only when the dialog
            // is accepted.
            m_locationEntry.OkClickedUpdate();
        }

        public void SelectedTemplateChanged(ICyPrjListViewItem template )
        {
            // The arguments capture the previous template before the field is overwritten; on the
            // first call OldTemplate is null.
            CyNewDesignPrjControl.CyTemplateChangedEventArgs e = new CyTemplateChangedEventArgs(m_selectedTemplate, template);
            m_selectedTemplate = template;
            // This flag is set by SetReadOnlyAction. The action handler is replayed once here,
            // after m_selectedTemplate is stored, so its template-dependent updates now run.
            if (m_actionUpdateNeeded)
            {
                m_wkspActionComboBox_SelectedActionChanged(this, new CyWkspActionComboBox.CyWkspActionChangedEventArgs(m_wkspActionComboBox.SelectedAction));
                m_actionUpdateNeeded = false;
            }
            CyPrjMgmtWrkspc currWkspc = CyPrjMgr.GetAppPlugin().CurrentWrkspc;
            m_wkspActionComboBox.SelectedTemplateChangedUpdate(m_selectedTemplate, currWkspc);
            // An invalid location is replaced with the saved default before the project name
            // update below, so the name is derived from a valid location.
            if (CyLocationEntry.SilentIsValidLocation(m_locationEntry.Text).IsNotOK)
            {
                m_locationEntry.Text = CyApp.AquireSettings<CyNewProjectDialogSettings>().DefaultLocation;
            }
            m_projectNameTextBox.SelectedTemplateChangedUpdate(m_selectedTemplate, m_locationEntry.Text, 
                                                               m_wkspActionComboBox.SelectedAction, m_wkspNameTextBox);
            template.TemplateChanged(e.OldTemplate, e.NewTemplate);
        }

        public CyWkspAction Action
        {
            get { return m_wkspActionComboBox.SelectedAction; }
        }

        public CyAutoPmNewPrjWksInfo CreateAutoInfo(WellaTo fwk, ICyPrjListViewItem template)
        {
            CyWkspAction selectedAction = m_wkspActionComboBox.SelectedAction;
            // addToCurr is true only for AddToCurrentWksp; every other action gives false.
            bool addToCurr = selectedAction == CyWkspAction.AddToCurrentWksp;
            CyAutoPmAppType appType = MapDsnVariationToAutoAppType(m_prjVariationComboBox.Variation);
            return new CyAutoPmNewDsnPrjInfo(
                m_projectNameTextBox.Text, m_locationEntry.Text, 
                template.IconCaption, m_deviceComboBox.SelectedDevice.PartNumber, 
                m_schematicStyleComboBox.SelectedSheetTemplateTitle, appType, addToCurr, m_wkspNameTextBox.Text);
        }

        internal static CyAutoPmAppType MapDsnVariationToAutoAppType(DralaLixProjectVariation variation)
        {
            // The value starts at zero, so any variation outside the four cases maps to the zero
            // enum value rather than to Standard.
            CyAutoPmAppType appType = 0;
            switch (variation)
            {
                case DralaLixProjectVariation.Bootloader:
                    appType = CyAutoPmAppType.Bootloader;
                    break;
                case DralaLixProjectVariation.Loadable:
                    appType = CyAutoPmAppType.Loadable;
                    break;
                case DralaLixProjectVariation.MultiAppBootloader:
                    appType = CyAutoPmAppType.MultiAppBootloader;
                    break;
                case DralaLixProjectVariation.Standard:
                    appType = CyAutoPmAppType.Standard;
                    break;
            }
            return appType;
        }

        internal static DralaLixProjectVariation MapAutoAppTypeToDsnVariation(CyAutoPmAppType appType)
        {
            // In the reverse mapping, any unlisted app type falls back to Standard. For example,
            // an app type of 0 that matches no case gives Standard.
            DralaLixProjectVariation variation = DralaLixProjectVariation.Standard;
            switch (appType)
            {
                case CyAutoPmAppType.Bootloader:
                    variation = DralaLixProjectVariation.Bootloader;
                    break;
                case CyAutoPmAppType.Loadable:
                    variation = DralaLixProjectVariation.Loadable;
                    break;
                case CyAutoPmAppType.MultiAppBootloader:
                    variation = DralaLixProjectVariation.MultiAppBootloader;
                    break;
                case CyAutoPmAppType.Standard:
                    variation = DralaLixProjectVariation.Standard;
                    break;
            }
            return variation;
        }
        /// <summary>
        /// Pairs the previous and newly selected templates. It is built in SelectedTemplateChanged,
        /// and its properties are handed to the new template's TemplateChanged.
        /// </summary>
        public class CyTemplateChangedEventArgs : EventArgs
        {
            private ICyPrjListViewItem m_oldTemplate;
            private ICyPrjListViewItem m_newTemplate;
            public CyTemplateChangedEventArgs(ICyPrjListViewItem oldTemplate, ICyPrjListViewItem newTemplate)
            {
                m_oldTemplate = oldTemplate;
                m_newTemplate = newTemplate;
            }

            public ICyPrjListViewItem OldTemplate
            {
                get { return m_oldTemplate; }
            }

            public ICyPrjListViewItem NewTemplate
            {
                get { return m_newTemplate; }
            }
        }

        /// <summary>
        /// Sets the action to read only and to the specified action.
        /// </summary>
        /// <param name="action">The action to use.</param>
        public void SetReadOnlyAction(CyWkspAction action)
        {
            // The action is set and the combo is locked together. The flag makes the next
            // SelectedTemplateChanged run the action-changed chain with this action, once a
            // template is available for it.
            m_wkspActionComboBox.SelectedAction = action;
            m_wkspActionComboBox.ReadOnly = true;
            m_actionUpdateNeeded = true;
        }
        #endregion
        /// <summary>
        /// Set only by SelectedTemplateChanged. It is null until then, and every template-dependent
        /// update checks for that.
        /// </summary>
        private ICyPrjListViewItem m_selectedTemplate;
        /// <summary>
        /// Set by SetReadOnlyAction and cleared after the one replay in SelectedTemplateChanged.
        /// </summary>
        private bool m_actionUpdateNeeded;
    }
}
