/*
 * Builds the new-project panel: project name, location, device, workspace action, workspace name
 * and project template. The full constructor makes the workspace-name box the project-name box's
 * text controller and subscribes to child events, after which edits cascade. A workspace-action
 * change updates the location, then the workspace name, then the project name. A valid location
 * updates the workspace name and then the project name, and a valid workspace name updates the
 * project name. Choosing a device reports the combo's state to the container owner and rebuilds
 * the template list; a template choice is saved to settings only when more than one is offered.
 * ResetDcContainer supplies the device container, which ResetState reapplies to the device combo.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base.Controls;
using NorleNo.JalneMex;
using NorleNo.Common.Db.DeviceDb.Catalog;

using LanmeFen;

namespace NorleNo.Common.ProjMgmt.Templates
{
    internal class TelteTiaDesignProjControl : UserControl
    {
        #region New Code for Device

        /// <summary>
        /// Told the device combo's state on every selection change; it stays null until
        /// ResetDcContainer is called, and while it is null the notification is skipped.
        /// </summary>
        private ICyDcContainerOwner m_dcContainerOwner;

        /// <summary>
        /// One-element array set by ResetDcContainer and reapplied by ResetState; it is null before
        /// ResetDcContainer runs.
        /// </summary>
        private ICyDcHardwareDie[] m_containers;

        #endregion

        private readonly CyPrjType m_prjType;

        public CyPrjType PrjType
        {
            get
            {
                return m_prjType;
            }
        }

        private readonly string m_nameTemplate;

        public string NameTemplate
        {
            get
            {
                return m_nameTemplate;
            }
        }

        private readonly IEnumerable<CyWkspAction> m_supportedActions;

        public IEnumerable<CyWkspAction> SupportedActions
        {
            get
            {
                return m_supportedActions;
            }
        }

        /// <summary>
        /// Builds the layout only; none of the change handlers are attached, so edits do not
        /// cascade between fields on an instance made this way.
        /// </summary>
        public TelteTiaDesignProjControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to this() so the child controls exist before the text controller and handlers are
        /// wired to them.
        /// </summary>
        public TelteTiaDesignProjControl(CyPrjType prjType, string nameTemplate, IEnumerable<CyWkspAction> supportedActions)
            : this()
        {
            m_prjType = prjType;
            m_nameTemplate = nameTemplate;
            m_supportedActions = supportedActions;

            m_wkspNameTextBox.TextController = m_projectNameTextBox;

            m_wkspActionComboBox.SelectedActionChanged += m_wkspActionComboBox_SelectedActionChanged;
            m_locationEntry.TextChangedAndIsValid += m_locationEntry_TextChangedAndIsValid;
            m_wkspNameTextBox.TextChangedAndIsValid += m_wkspNameTextBox_TextChangedAndIsValid;
            m_deviceComboBox.SelectedIndexChanged += m_deviceComboBox_SelectedIndexChanged;

            m_prjTemplateComboBox.SelectedIndexChanged += m_prjTemplateComboBox_SelectedIndexChanged;
        }

        /// <summary>
        /// Saves only when two or more templates are listed, so a single forced template does not
        /// overwrite the stored last-used choice.
        /// </summary>
        private void m_prjTemplateComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IsPrjTemplateUserSettable)
            {
                // persist changes to settings
                CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
                settings.LastUsedNewProjectTemplateType = SelectedPrjTemplate;
            }
        }

        /// <summary>
        /// The two known templates get fixed labels; any other value shows its enum name.
        /// </summary>
        private static string GetDisplayText(CyAutoPmNewPrjProjectTemplate tempalte)
        {
            switch (tempalte)
            {
                case CyAutoPmNewPrjProjectTemplate.Prepopulated:
                    return "Pre-populated schematic";

                case CyAutoPmNewPrjProjectTemplate.Scratch:
                    return "Empty schematic";

                default:
                    return tempalte.ToString();
            }
        }

        internal string ProjName
        {
            get
            {
                return m_projectNameTextBox.Text;
            }
        }

        internal string WkspName
        {
            get
            {
                return m_wkspNameTextBox.Text;
            }
        }

        internal string Path
        {
            get
            {
                return m_locationEntry.Text;
            }
        }

        internal CyWkspAction SelectedAction
        {
            get
            {
                return m_wkspActionComboBox.SelectedAction;
            }
        }

        internal ICyDcDevice SelectedDevice
        {
            get
            {
                return m_deviceComboBox.SelectedDevice;
            }
        }

        /// <summary>
        /// Ignores any user choice: asks the project manager plugin for the default among all sheet
        /// templates and returns that template's title.
        /// </summary>
        internal string SelectedSheetTemplate
        {
            get
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();

                object shtTmplt = prjMgr.SheetTemplateHelper.GetDefaultSheetTemplate(prjMgr.SheetTemplateHelper.GetTemplates());
                return prjMgr.SheetTemplateHelper.GetTitleForSheetTemplate(shtTmplt);
            }
        }

        internal bool ResetStateNeeded { get; set; }

        /// <summary>
        /// Falls back to Prepopulated when nothing is selected, for example while the list is empty
        /// because no device is chosen.
        /// </summary>
        internal CyAutoPmNewPrjProjectTemplate SelectedPrjTemplate
        {
            get
            {
                CyComboItem<CyAutoPmNewPrjProjectTemplate> item = m_prjTemplateComboBox.SelectedItem as CyComboItem<CyAutoPmNewPrjProjectTemplate>;
                if (null != item)
                {
                    return item.Item;
                }
                return CyAutoPmNewPrjProjectTemplate.Prepopulated;
            }
        }

        /// <summary>
        /// True only for two or more items, the same threshold UpdatePrjTemplates uses to enable
        /// the combo and its label.
        /// </summary>
        internal bool IsPrjTemplateUserSettable
        {
            get
            {
                return m_prjTemplateComboBox.Items.Count > 1;
            }
        }

        /// <summary>
        /// Rebuilds the list for the selected device. Prepopulated is offered only when the device
        /// has a non-empty string PROJECT_TEMPLATE resource. Scratch is offered when the device's
        /// marketing series allows customization, and also as the only fallback when neither case
        /// applies. The selection defaults to index 0 and moves to the stored last-used template if
        /// it is listed; for example, [Prepopulated, Scratch] with Scratch stored selects index 1.
        /// With no device, the list stays empty.
        /// </summary>
        private void UpdatePrjTemplates()
        {
            // first clear out the old values
            m_prjTemplateComboBox.Items.Clear();

            // now add these new values
            if (null != SelectedDevice)
            {
                // add the valid items
                List<CyAutoPmNewPrjProjectTemplate> possibleItems = new List<CyAutoPmNewPrjProjectTemplate>();
                if (null != SelectedDevice.GetResource(CyDevCatRsc.PROJECT_TEMPLATE) &&
                    SelectedDevice.GetResource(CyDevCatRsc.PROJECT_TEMPLATE).IsString &&
                    !String.IsNullOrEmpty(SelectedDevice.GetResource(CyDevCatRsc.PROJECT_TEMPLATE).StringValue))
                {
                    possibleItems.Add(CyAutoPmNewPrjProjectTemplate.Prepopulated);
                }
                if (SelectedDevice.MarketingSeries.AllowUserCustomization)
                {
                    possibleItems.Add(CyAutoPmNewPrjProjectTemplate.Scratch);
                }
                if (0 == possibleItems.Count)
                {
                    possibleItems.Add(CyAutoPmNewPrjProjectTemplate.Scratch);
                }

                // now add these
                int selectedIndex = 0;
                CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
                CyAutoPmNewPrjProjectTemplate userSel = settings.LastUsedNewProjectTemplateType;
                foreach (var iTemplate in possibleItems)
                {
                    var iItem = new CyComboItem<CyAutoPmNewPrjProjectTemplate>(iTemplate, GetDisplayText(iTemplate));
                    int newIndex = m_prjTemplateComboBox.Items.Add(iItem);

                    if (iItem.Item == userSel)
                    {
                        selectedIndex = newIndex;
                    }
                }
                // Changing the index raises SelectedIndexChanged, whose handler writes the
                // selection back to settings when two items are listed.
                m_prjTemplateComboBox.SelectedIndex = selectedIndex;
            }

            // now set up the UI
            if (m_prjTemplateComboBox.Items.Count > 1)
            {
                m_prjTemplateComboBox.Enabled = true;
                m_prjTemplateLabel.Enabled = true;
            }
            else
            {
                m_prjTemplateComboBox.Enabled = false;
                m_prjTemplateLabel.Enabled = false;
            }
        }

        /// <summary>
        /// Checks only the items currently listed, so the answer depends on the selected device and
        /// is false while the list is empty.
        /// </summary>
        public bool IsLegalAutomationTemplate(CyAutoPmNewPrjProjectTemplate template)
        {
            foreach (var iItem in m_prjTemplateComboBox.Items)
            {
                if (iItem is CyComboItem<CyAutoPmNewPrjProjectTemplate>)
                {
                    if ((iItem as CyComboItem<CyAutoPmNewPrjProjectTemplate>).Item == template)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Resets the three text controls first, then refills the action combo for the current
        /// workspace, and only then derives the project name from the location, action and
        /// workspace name now in place. A null restrictedAction selects the default action and
        /// leaves the combo editable; any other value forces that action and locks the combo.
        /// </summary>
        internal void ResetState(CyWkspAction restrictedAction)
        {
            m_locationEntry.ResetState();
            m_projectNameTextBox.ResetState();
            m_wkspNameTextBox.ResetState();

            CyPrjMgmtWrkspc wkspc = CyPrjMgr.GetAppPlugin().CurrentWrkspc;
            m_wkspActionComboBox.SelectedTemplateChangedUpdate(m_supportedActions, wkspc);
            m_wkspActionComboBox.SelectedAction = (null == restrictedAction) ? CyWkspActionComboBox.DefaultAction : restrictedAction;
            if (null == restrictedAction)
            {
                m_wkspActionComboBox.ReadOnly = false;
            }
            else
            {
                m_wkspActionComboBox.ReadOnly = true;
            }

            m_projectNameTextBox.SelectedTemplateChangedUpdate(m_prjType, m_nameTemplate, m_locationEntry.Text, m_wkspActionComboBox.SelectedAction, m_wkspNameTextBox);

            // For Device
            m_deviceComboBox.SetDcContainers(m_containers);
            // This class never sets the flag to true; callers set it through the internal setter
            // to ask for this reset.
            ResetStateNeeded = false;
        }

        /// <summary>
        /// Replaces any earlier containers with this single die. A null state leaves the combo in
        /// whatever state SetDcContainers produced.
        /// </summary>
        internal void ResetDcContainer(ICyDcContainerOwner owner, ICyDcHardwareDie deviceContainer, CyDeviceComboBox.CyState state)
        {
            m_dcContainerOwner = owner;
            m_containers = new ICyDcHardwareDie[] { deviceContainer };
            m_deviceComboBox.SetDcContainers(m_containers);
            if (null != state)
            {
                m_deviceComboBox.State = state;
            }
        }

        /// <summary>
        /// The owner is notified before the template list is rebuilt for the newly selected device.
        /// </summary>
        private void m_deviceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (null != m_dcContainerOwner)
            {
                m_dcContainerOwner.StateChanged(m_deviceComboBox.State);
            }

            // udpate project templates that are available
            UpdatePrjTemplates();
        }


        /// <summary>
        /// Persists only the location here; the template preference is saved as soon as it changes.
        /// </summary>
        internal void SaveSettings()
        {
            // persist back the location setting
            m_locationEntry.OkClickedUpdate();
        }

        private void m_wkspNameTextBox_TextChangedAndIsValid(object sender, EventArgs e)
        {
            m_projectNameTextBox.WkspNameChangedUpdate(m_prjType, m_nameTemplate, m_locationEntry.Text, m_wkspActionComboBox.SelectedAction, m_wkspNameTextBox);
        }

        /// <summary>
        /// The workspace name is updated before the project name, because the project-name update
        /// takes the workspace box as an input.
        /// </summary>
        private void m_locationEntry_TextChangedAndIsValid(object sender, EventArgs e)
        {
            m_wkspNameTextBox.LocationChangedUpdate(m_wkspActionComboBox.SelectedAction, m_nameTemplate, m_locationEntry.Text);
            m_projectNameTextBox.LocationChangedUpdate(m_prjType, m_nameTemplate, m_locationEntry.Text, m_wkspActionComboBox.SelectedAction, m_wkspNameTextBox);
        }

        /// <summary>
        /// Keeps the dependency order: location first, then the workspace name, which reads the
        /// location text, then the project name, which reads both. All three receive the newly
        /// chosen e.Action.
        /// </summary>
        private void m_wkspActionComboBox_SelectedActionChanged(object sender, CyWkspActionComboBox.CyWkspActionChangedEventArgs e)
        {
            CyPrjMgmtWrkspc wkspc = CyPrjMgr.GetAppPlugin().CurrentWrkspc;

            m_locationEntry.ActionChangedUpdate(e.Action, wkspc);
            m_wkspNameTextBox.ActionChangedUpdate(e.Action, wkspc, m_nameTemplate, m_locationEntry.Text);
            m_projectNameTextBox.ActionChangedUpdate(m_prjType, m_nameTemplate, m_locationEntry.Text, e.Action, m_wkspNameTextBox);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_deviceComboBox.SelectedIndexChanged -= m_deviceComboBox_SelectedIndexChanged;
                m_wkspActionComboBox.SelectedActionChanged -= m_wkspActionComboBox_SelectedActionChanged;
                m_locationEntry.TextChangedAndIsValid -= m_locationEntry_TextChangedAndIsValid;
                m_wkspNameTextBox.TextChangedAndIsValid -= m_wkspNameTextBox_TextChangedAndIsValid;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_locationEntry = new CyLocationEntry();
            this.m_locationLabel = new System.Windows.Forms.Label();
            this.m_projectNameTextBox = new CyProjectNameTextBox();
            this.m_prjNameLabel = new System.Windows.Forms.Label();
            this.m_wkspNameTextBox = new CyWorkspaceNameTextBox();
            this.m_deviceComboBox = new CyDeviceComboBox();
            this.m_wkspActionComboBox = new CyWkspActionComboBox();
            this.m_wkspLabel = new System.Windows.Forms.Label();
            this.m_wkspNameLabel = new System.Windows.Forms.Label();
            this.m_deviceLabel = new System.Windows.Forms.Label();
            this.m_prjTemplateLabel = new System.Windows.Forms.Label();
            this.m_prjTemplateComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // m_locationEntry
            // 
            this.m_locationEntry.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_locationEntry.Location = new System.Drawing.Point(137, 28);
            this.m_locationEntry.MinimumSize = new System.Drawing.Size(28, 28);
            this.m_locationEntry.Name = "m_locationEntry";
            this.m_locationEntry.ReadOnly = false;
            this.m_locationEntry.Size = new System.Drawing.Size(430, 28);
            this.m_locationEntry.TabIndex = 3;
            // 
            // m_locationLabel
            // 
            this.m_locationLabel.AutoSize = true;
            this.m_locationLabel.Location = new System.Drawing.Point(3, 34);
            this.m_locationLabel.Name = "m_locationLabel";
            this.m_locationLabel.Size = new System.Drawing.Size(66, 17);
            this.m_locationLabel.TabIndex = 2;
            this.m_locationLabel.Text = "Location:";
            // 
            // m_projectNameTextBox
            // 
            this.m_projectNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_projectNameTextBox.Location = new System.Drawing.Point(137, 3);
            this.m_projectNameTextBox.Name = "m_projectNameTextBox";
            this.m_projectNameTextBox.Size = new System.Drawing.Size(379, 22);
            this.m_projectNameTextBox.TabIndex = 1;
            // 
            // m_prjNameLabel
            // 
            this.m_prjNameLabel.AutoSize = true;
            this.m_prjNameLabel.Location = new System.Drawing.Point(3, 6);
            this.m_prjNameLabel.Name = "m_prjNameLabel";
            this.m_prjNameLabel.Size = new System.Drawing.Size(49, 17);
            this.m_prjNameLabel.TabIndex = 0;
            this.m_prjNameLabel.Text = "Name:";
            // 
            // m_wkspNameTextBox
            // 
            this.m_wkspNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_wkspNameTextBox.Location = new System.Drawing.Point(137, 122);
            this.m_wkspNameTextBox.Name = "m_wkspNameTextBox";
            this.m_wkspNameTextBox.Size = new System.Drawing.Size(379, 22);
            this.m_wkspNameTextBox.TabIndex = 9;
            this.m_wkspNameTextBox.TextController = null;
            // 
            // m_deviceComboBox
            // 
            this.m_deviceComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_deviceComboBox.DisplayMember = "CanonicalName";
            this.m_deviceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_deviceComboBox.FormattingEnabled = true;
            this.m_deviceComboBox.Location = new System.Drawing.Point(137, 62);
            this.m_deviceComboBox.Name = "m_deviceComboBox";
            this.m_deviceComboBox.Size = new System.Drawing.Size(379, 24);
            this.m_deviceComboBox.TabIndex = 5;
            // 
            // m_wkspActionComboBox
            // 
            this.m_wkspActionComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_wkspActionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_wkspActionComboBox.FormattingEnabled = true;
            this.m_wkspActionComboBox.Location = new System.Drawing.Point(137, 92);
            this.m_wkspActionComboBox.Name = "m_wkspActionComboBox";
            this.m_wkspActionComboBox.ReadOnly = false;
            this.m_wkspActionComboBox.SelectedAction = null;
            this.m_wkspActionComboBox.Size = new System.Drawing.Size(379, 24);
            this.m_wkspActionComboBox.TabIndex = 7;
            // 
            // m_wkspLabel
            // 
            this.m_wkspLabel.AutoSize = true;
            this.m_wkspLabel.Location = new System.Drawing.Point(3, 95);
            this.m_wkspLabel.Name = "m_wkspLabel";
            this.m_wkspLabel.Size = new System.Drawing.Size(83, 17);
            this.m_wkspLabel.TabIndex = 6;
            this.m_wkspLabel.Text = "Workspace:";
            // 
            // m_wkspNameLabel
            // 
            this.m_wkspNameLabel.AutoSize = true;
            this.m_wkspNameLabel.Location = new System.Drawing.Point(3, 125);
            this.m_wkspNameLabel.Name = "m_wkspNameLabel";
            this.m_wkspNameLabel.Size = new System.Drawing.Size(122, 17);
            this.m_wkspNameLabel.TabIndex = 8;
            this.m_wkspNameLabel.Text = "Workspace name:";
            // 
            // m_deviceLabel
            // 
            this.m_deviceLabel.AutoSize = true;
            this.m_deviceLabel.Location = new System.Drawing.Point(3, 65);
            this.m_deviceLabel.Name = "m_deviceLabel";
            this.m_deviceLabel.Size = new System.Drawing.Size(55, 17);
            this.m_deviceLabel.TabIndex = 4;
            this.m_deviceLabel.Text = "Device:";
            // 
            // m_prjTemplateLabel
            // 
            this.m_prjTemplateLabel.AutoSize = true;
            this.m_prjTemplateLabel.Location = new System.Drawing.Point(3, 153);
            this.m_prjTemplateLabel.Name = "m_prjTemplateLabel";
            this.m_prjTemplateLabel.Size = new System.Drawing.Size(114, 17);
            this.m_prjTemplateLabel.TabIndex = 10;
            this.m_prjTemplateLabel.Text = "Project template:";
            // 
            // m_prjTemplateComboBox
            // 
            this.m_prjTemplateComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_prjTemplateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_prjTemplateComboBox.FormattingEnabled = true;
            this.m_prjTemplateComboBox.Location = new System.Drawing.Point(137, 150);
            this.m_prjTemplateComboBox.Name = "m_prjTemplateComboBox";
            this.m_prjTemplateComboBox.Size = new System.Drawing.Size(379, 24);
            this.m_prjTemplateComboBox.TabIndex = 11;
            // 
            // TelteTiaDesignProjControl
            // 
            this.Controls.Add(this.m_locationEntry);
            this.Controls.Add(this.m_locationLabel);
            this.Controls.Add(this.m_prjTemplateLabel);
            this.Controls.Add(this.m_projectNameTextBox);
            this.Controls.Add(this.m_prjTemplateComboBox);
            this.Controls.Add(this.m_prjNameLabel);
            this.Controls.Add(this.m_wkspLabel);
            this.Controls.Add(this.m_deviceComboBox);
            this.Controls.Add(this.m_wkspNameLabel);
            this.Controls.Add(this.m_deviceLabel);
            this.Controls.Add(this.m_wkspActionComboBox);
            this.Controls.Add(this.m_wkspNameTextBox);
            this.Name = "TelteTiaDesignProjControl";
            this.Size = new System.Drawing.Size(567, 179);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.ComponentModel.IContainer components;
        private CyLocationEntry m_locationEntry;
        private System.Windows.Forms.Label m_locationLabel;
        private CyProjectNameTextBox m_projectNameTextBox;
        private System.Windows.Forms.Label m_prjNameLabel;
        private CyWorkspaceNameTextBox m_wkspNameTextBox;
        private CyWkspActionComboBox m_wkspActionComboBox;
        private System.Windows.Forms.Label m_wkspLabel;
        private System.Windows.Forms.Label m_wkspNameLabel;
        private CyDeviceComboBox m_deviceComboBox;
        private Label m_deviceLabel;
        private System.Windows.Forms.ComboBox m_prjTemplateComboBox;
        private Label m_prjTemplateLabel;
    }
}
