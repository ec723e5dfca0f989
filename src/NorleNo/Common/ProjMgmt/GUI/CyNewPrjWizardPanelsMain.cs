/*
 * Three pages of the new-project wizard and the controls they show, all sharing one
 * CyNewPrjWizardData. Each control's InitDisplayImpl fills its widgets from data.OutputData. Each
 * panel then copies the user's choices back into data.OutputData, through SetDataFromControl or
 * the control's SetData. Validate and GetNextPageIndex read data.OutputData rather than the
 * widgets, so they see a choice only once it has been copied back. The project-type page leads to
 * the template, library or create page. The template page leads to the example, my-template, IDE
 * or create page. The create page is the end of the path.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    using TargetType = CyNewPrjWizardOutputData.TargetType;
    using ProjectContent = CyNewPrjWizardOutputData.ProjectContent;

    #region project type
    /// <summary>
    /// First page of the new-project wizard: a design project for a device, a library project or
    /// an empty workspace.
    /// </summary>
    public class CyNewPrjWizardPanelProjectType : CyNewPrjWizardPanel<CyNewPrjProjectTypeControl>
    {
        public CyNewPrjWizardPanelProjectType(CyNewPrjWizardData data, ICyNewPrjWizardPageNavigator navigator)
            : base(navigator, new CyNewPrjProjectTypeControl(), CyPrjMgmtResource.NewPrjWiz_DeviceSelectionTitle,
                CyPrjMgmtResource.NewPrjWiz_DeviceSelectionDesc)
        {
            // This is the first page of the wizard, so there is no earlier page to go back to.
            BackButtonVisible = false;
        }

        protected override void SetDataFromControl(CyNewPrjWizardData data)
        {
            data.OutputData.TargetTypeChosen = Control.TargetTypeChosen;
            // The device is stored even when a library or workspace is chosen; it is whatever
            // device the control last showed, possibly the catalog default.
            data.OutputData.TargetDevice = Control.Device;
        }

        public override CyErr Validate(CyNewPrjWizardData data)
        {
            // Only a device target needs a device; library and workspace choices pass with a null
            // device.
            if (data.OutputData.TargetTypeChosen == TargetType.TARGET_DEVICE && data.OutputData.TargetDevice == null)
                return new CyErr("No device has been selected.");
            return base.Validate(data);
        }

        public override int GetNextPageIndex(CyNewPrjWizardData data)
        {
            // Routing example: LIBRARY goes to the processor page and WORKSPACE skips straight to
            // the create page. TARGET_DEVICE, like any other value, goes to the template page.
            switch (data.OutputData.TargetTypeChosen)
            {
                case TargetType.LIBRARY:
                    return Navigator.PageIndexLibraryProjectProccessors;
                case TargetType.WORKSPACE:
                    return Navigator.PageIndexCreateProject;
                default:
                    return Navigator.PageIndexProjectTemplate;
            }
        }
    }

    /// <summary>
    /// The choices of the project type page; the device is picked in the device selector.
    /// </summary>
    public class CyNewPrjProjectTypeControl : CyNewPrjWizardPanelControl
    {
        /// <summary>
        /// The device button starts checked, so one choice is selected even before InitDisplayImpl
        /// runs.
        /// </summary>
        private readonly RadioButton m_designButton = new RadioButton { Text = "Target &device", AutoSize = true, Checked = true };
        private readonly RadioButton m_libraryButton = new RadioButton { Text = "&Library project", AutoSize = true };
        private readonly RadioButton m_workspaceButton = new RadioButton { Text = "Empty &workspace", AutoSize = true };
        private readonly TextBox m_deviceBox = new TextBox { ReadOnly = true, Width = 260 };
        private readonly Button m_selectButton = new Button { Text = "&Select Device...", AutoSize = true };
        /// <summary>
        /// This is the device shown in the box; it reaches the wizard data only through
        /// SetDataFromControl.
        /// </summary>
        private ICyDcDevice m_device;

        public CyNewPrjProjectTypeControl()
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(12) };
            var deviceRow = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.LeftToRight, Padding = new Padding(20, 0, 0, 0) };
            deviceRow.Controls.Add(m_deviceBox);
            deviceRow.Controls.Add(m_selectButton);
            panel.Controls.Add(m_designButton);
            panel.Controls.Add(deviceRow);
            panel.Controls.Add(m_libraryButton);
            panel.Controls.Add(m_workspaceButton);
            Controls.Add(panel);

            // The three buttons share one parent panel, so they exclude each other. Picking
            // library or workspace also unchecks this button, which fires this handler and
            // disables the device row.
            m_designButton.CheckedChanged += (s, e) => { UpdateEnabled(); OnDataChanged(EventArgs.Empty); };
            m_libraryButton.CheckedChanged += (s, e) => OnDataChanged(EventArgs.Empty);
            m_workspaceButton.CheckedChanged += (s, e) => OnDataChanged(EventArgs.Empty);
            m_selectButton.Click += (s, e) => SelectDevice();
        }

        /// <summary>
        /// The order of checks makes the device target the answer when neither library nor
        /// workspace is checked.
        /// </summary>
        public TargetType TargetTypeChosen
        {
            get
            {
                if (m_libraryButton.Checked)
                    return TargetType.LIBRARY;
                if (m_workspaceButton.Checked)
                    return TargetType.WORKSPACE;
                return TargetType.TARGET_DEVICE;
            }
        }

        public ICyDcDevice Device
        {
            get { return m_device; }
        }

        protected override void InitDisplayImpl(CyNewPrjWizardData data)
        {
            m_device = data.OutputData.TargetDevice;
            // With no device stored yet, the catalog's default device is offered. If the plugin or
            // its catalog is missing, the device stays null and Validate blocks the device target
            // until one is picked.
            if (m_device == null)
            {
                var plugin = CyDcPlugin.GetAppPlugin();
                m_device = plugin != null && plugin.DeviceCatalog != null ? plugin.DeviceCatalog.DefaultDevice : null;
            }
            m_libraryButton.Checked = data.OutputData.TargetTypeChosen == TargetType.LIBRARY;
            m_workspaceButton.Checked = data.OutputData.TargetTypeChosen == TargetType.WORKSPACE;
            // The device button is set last as the complement of the other two, so any stored type
            // other than LIBRARY or WORKSPACE selects it.
            m_designButton.Checked = !m_libraryButton.Checked && !m_workspaceButton.Checked;
            ShowDevice();
            UpdateEnabled();
        }

        private void SelectDevice()
        {
            ICyDcDevice device = CyPrjMgr.GetAppPlugin().SelectNewDeviceForProject(CyPrjMgmtResource.NewPrjWiz_CreateNewProject, m_device);
            // A null return keeps the current device and raises no change event.
            if (device != null)
            {
                m_device = device;
                ShowDevice();
                OnDataChanged(EventArgs.Empty);
            }
        }

        private void ShowDevice()
        {
            m_deviceBox.Text = m_device != null ? m_device.PartNumber : string.Empty;
        }

        private void UpdateEnabled()
        {
            // The device box and its button are usable only while the device target is chosen.
            m_deviceBox.Enabled = m_selectButton.Enabled = m_designButton.Checked;
        }
    }
    #endregion

    #region project template
    /// <summary>
    /// Second page for a design project: what the new project starts with.
    /// </summary>
    public class CyNewPrjWizardPanelProjectTemplate : CyNewPrjWizardPanel<CyNewPrjProjectTemplateControl>
    {
        public CyNewPrjWizardPanelProjectTemplate(CyNewPrjWizardData data, ICyNewPrjWizardPageNavigator navigator)
            : base(navigator, new CyNewPrjProjectTemplateControl(), CyPrjMgmtResource.NewPrjWizard_Page3CaptionTemplate, string.Empty)
        {
        }

        protected override void SetDataFromControl(CyNewPrjWizardData data)
        {
            data.OutputData.ProjectContentChosen = Control.ProjectContentChosen;
        }

        public override CyErr Validate(CyNewPrjWizardData data)
        {
            // The stored choice is checked against the chosen device and the user's template
            // manager. The same test decides which buttons InitDisplayImpl enables, so a choice
            // that fails here can only come from stale data.
            if (!CyNewPrjWizardOutputData.IsLegalProjectContent(data.OutputData.ProjectContentChosen, data.OutputData.Device,
                data.InputData.MyTemplatesMgr))
                return new CyErr("This starting point is not available for the selected device.");
            return base.Validate(data);
        }

        public override int GetNextPageIndex(CyNewPrjWizardData data)
        {
            // EXAMPLE_PROJECT and MY_TEMPLATE each have their own follow-up page. Default and
            // empty schematics go to the IDE page when the device supports IDE selection, and
            // otherwise straight to the create page.
            switch (data.OutputData.ProjectContentChosen)
            {
                case ProjectContent.EXAMPLE_PROJECT:
                    return Navigator.PageIndexCodeExample;
                case ProjectContent.MY_TEMPLATE:
                    return Navigator.PageIndexMyTemplateProject;
                default:
                    return SupportsIDESelection(data.OutputData.Device) ? Navigator.PageIndexTargetIDE : Navigator.PageIndexCreateProject;
            }
        }
    }

    /// <summary>
    /// The starting points of a design project that the device allows.
    /// </summary>
    public class CyNewPrjProjectTemplateControl : CyNewPrjWizardPanelControl
    {
        private readonly RadioButton m_exampleButton = new RadioButton { Text = "&Code example", AutoSize = true };
        private readonly RadioButton m_defaultButton = new RadioButton { Text = "&Pre-populated schematic", AutoSize = true };
        private readonly RadioButton m_emptyButton = new RadioButton { Text = "&Empty schematic", AutoSize = true };
        private readonly RadioButton m_myTemplateButton = new RadioButton { Text = "&My template", AutoSize = true };

        public CyNewPrjProjectTemplateControl()
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(12) };
            // All four buttons sit in one panel, so checking one unchecks the others; each change
            // is reported the same way.
            foreach (var button in new[] { m_exampleButton, m_defaultButton, m_emptyButton, m_myTemplateButton })
            {
                panel.Controls.Add(button);
                button.CheckedChanged += (s, e) => OnDataChanged(EventArgs.Empty);
            }
            Controls.Add(panel);
        }

        /// <summary>
        /// The pre-populated schematic is the fallback when none of the other three is checked.
        /// </summary>
        public ProjectContent ProjectContentChosen
        {
            get
            {
                if (m_exampleButton.Checked)
                    return ProjectContent.EXAMPLE_PROJECT;
                if (m_emptyButton.Checked)
                    return ProjectContent.EMPTY_SCHEMATIC;
                if (m_myTemplateButton.Checked)
                    return ProjectContent.MY_TEMPLATE;
                return ProjectContent.DEFAULT_SCHEMATIC;
            }
        }

        protected override void InitDisplayImpl(CyNewPrjWizardData data)
        {
            ICyDcDevice device = data.OutputData.Device;
            var mgr = data.InputData.MyTemplatesMgr;
            // Each starting point can be chosen only if it is legal for the current device and
            // templates, which is the same test Validate applies.
            m_exampleButton.Enabled = CyNewPrjWizardOutputData.IsLegalProjectContent(ProjectContent.EXAMPLE_PROJECT, device, mgr);
            m_defaultButton.Enabled = CyNewPrjWizardOutputData.IsLegalProjectContent(ProjectContent.DEFAULT_SCHEMATIC, device, mgr);
            m_emptyButton.Enabled = CyNewPrjWizardOutputData.IsLegalProjectContent(ProjectContent.EMPTY_SCHEMATIC, device, mgr);
            m_myTemplateButton.Enabled = CyNewPrjWizardOutputData.IsLegalProjectContent(ProjectContent.MY_TEMPLATE, device, mgr);

            ProjectContent content = data.OutputData.ProjectContentChosen;
            // If the device changed after a choice was made and the earlier choice no longer
            // passes, GetLegalProjectContent supplies a replacement instead of leaving a disabled
            // button checked.
            if (!CyNewPrjWizardOutputData.IsLegalProjectContent(content, device, mgr))
                content = CyNewPrjWizardOutputData.GetLegalProjectContent(data.InputData, device);
            m_exampleButton.Checked = content == ProjectContent.EXAMPLE_PROJECT;
            m_emptyButton.Checked = content == ProjectContent.EMPTY_SCHEMATIC;
            m_myTemplateButton.Checked = content == ProjectContent.MY_TEMPLATE;
            m_defaultButton.Checked = content == ProjectContent.DEFAULT_SCHEMATIC;
        }
    }
    #endregion

    #region create project
    /// <summary>
    /// Last page: the names of the workspace and project and where they go.
    /// </summary>
    public class CyNewPrjWizardPanelCreateProject : CyNewPrjWizardPanel
    {
        /// <summary>
        /// This panel uses the non-generic base, so it builds its own control and forwards the
        /// entering, finish and back events to it.
        /// </summary>
        private readonly CyNewPrjCreateProjectControl m_control;

        public CyNewPrjWizardPanelCreateProject(CyNewPrjWizardData data)
            : base(null, CyPrjMgmtResource.NewPrjWizard_Page4CaptionNewPrj, CyPrjMgmtResource.NewPrjWizard_Page4Desc)
        {
            m_control = new CyNewPrjCreateProjectControl { Dock = DockStyle.Fill };
            Controls.Add(m_control);
        }

        public override void OnPageEntering(CyNewPrjWizardData data)
        {
            base.OnPageEntering(data);
            bool workspaceOnly = data.OutputData.TargetTypeChosen == TargetType.WORKSPACE;
            // The caption follows the target type. On each entry the control is refilled from the
            // output data, so it reflects choices changed on earlier pages.
            PageCaption = workspaceOnly ? CyPrjMgmtResource.NewPrjWizard_Page4CaptionNewWksp : CyPrjMgmtResource.NewPrjWizard_Page4CaptionNewPrj;
            m_control.InitDisplay(data);
        }

        public override void OnFinish(CyNewPrjWizardData data)
        {
            // The names are copied into the output data before the base finish handling runs, so
            // that handling sees them.
            m_control.SetData(data);
            base.OnFinish(data);
        }

        public override void OnBack(CyNewPrjWizardData data)
        {
            // The entries are saved on going back too; InitDisplayImpl reads them again, so the
            // typed names survive a trip through earlier pages.
            m_control.SetData(data);
            base.OnBack(data);
        }

        public override int GetNextPageIndex(CyNewPrjWizardData data)
        {
            // It returns its own index because there is no page after this one.
            return Wizard.Pages.IndexOf(this);
        }
    }

    /// <summary>
    /// Workspace (new or the current one), location, workspace name and project name.
    /// </summary>
    public class CyNewPrjCreateProjectControl : CyNewPrjWizardPanelControl
    {
        /// <summary>
        /// The items are CyWkspAction objects, not strings, and they are compared by reference.
        /// </summary>
        private readonly ComboBox m_wkspAction = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
        private readonly TextBox m_wkspName = new TextBox { Width = 300 };
        private readonly TextBox m_location = new TextBox { Width = 300 };
        private readonly Button m_browse = new Button { Text = "...", Width = 30 };
        private readonly TextBox m_prjName = new TextBox { Width = 300 };
        private readonly Label m_prjLabel = new Label { Text = "&Project name:", AutoSize = true };

        public CyNewPrjCreateProjectControl()
        {
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, Padding = new Padding(12), AutoSize = true };
            table.Controls.Add(new Label { Text = "&Workspace:", AutoSize = true }, 0, 0);
            table.Controls.Add(m_wkspAction, 1, 0);
            table.Controls.Add(new Label { Text = "Workspace &name:", AutoSize = true }, 0, 1);
            table.Controls.Add(m_wkspName, 1, 1);
            table.Controls.Add(new Label { Text = "&Location:", AutoSize = true }, 0, 2);
            table.Controls.Add(m_location, 1, 2);
            table.Controls.Add(m_browse, 2, 2);
            table.Controls.Add(m_prjLabel, 0, 3);
            table.Controls.Add(m_prjName, 1, 3);
            Controls.Add(table);

            m_wkspAction.SelectedIndexChanged += (s, e) =>
            {
                // The workspace name is needed for every action except adding to the current
                // workspace.
                bool newWksp = m_wkspAction.SelectedItem != CyWkspAction.AddToCurrentWksp;
                m_wkspName.Enabled = newWksp;
                OnDataChanged(EventArgs.Empty);
            };
            m_browse.Click += (s, e) =>
            {
                // The dialog opens at the typed location; cancelling leaves the text unchanged.
                using (var dlg = new FolderBrowserDialog { Description = CyPrjMgmtResource.NewPrjLocationBrowseDesc, SelectedPath = m_location.Text })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        m_location.Text = dlg.SelectedPath;
                }
            };
        }

        protected override void InitDisplayImpl(CyNewPrjWizardData data)
        {
            bool workspaceOnly = data.OutputData.TargetTypeChosen == TargetType.WORKSPACE;
            // A required parent container counts as a current workspace even when none is open.
            bool hasCurrent = CyPrjMgr.GetAppPlugin().CurrentWrkspc != null || data.InputData.RequiredParentContainer != null;

            // The list is rebuilt on every entry. A workspace-only target gets CreateEmptyWksp
            // alone; a project gets AddToNewWksp, plus AddToCurrentWksp when a current workspace
            // exists.
            m_wkspAction.Items.Clear();
            if (workspaceOnly)
            {
                m_wkspAction.Items.Add(CyWkspAction.CreateEmptyWksp);
            }
            else
            {
                m_wkspAction.Items.Add(CyWkspAction.AddToNewWksp);
                if (hasCurrent)
                    m_wkspAction.Items.Add(CyWkspAction.AddToCurrentWksp);
            }
            CyWkspAction action = data.OutputData.WkspAction;
            // The stored action is kept if it is still listed. Otherwise a required parent selects
            // AddToCurrentWksp, and anything else selects the first item. For example, a project
            // with no parent and no stored action gets AddToNewWksp.
            m_wkspAction.SelectedItem = action != null && m_wkspAction.Items.Contains(action)
                ? action : (data.InputData.RequiredParentContainer != null && hasCurrent ? CyWkspAction.AddToCurrentWksp : m_wkspAction.Items[0]);

            // A workspace-only target has no project, so the project name row is hidden.
            m_prjLabel.Visible = m_prjName.Visible = !workspaceOnly;
            m_location.Text = string.IsNullOrEmpty(data.OutputData.Location)
                ? data.InputData.DefaultProjectPath : data.OutputData.Location;
            // A stored file name is shown without its extension; the first visit shows
            // "Workspace01".
            m_wkspName.Text = string.IsNullOrEmpty(data.OutputData.WorkspaceFileName)
                ? "Workspace01" : Path.GetFileNameWithoutExtension(data.OutputData.WorkspaceFileName);
            // The first visit suggests "Library01" for a library and "Design01" for any other
            // target.
            m_prjName.Text = string.IsNullOrEmpty(data.OutputData.ProjectFileName)
                ? (data.OutputData.TargetTypeChosen == TargetType.LIBRARY ? "Library01" : "Design01")
                : Path.GetFileNameWithoutExtension(data.OutputData.ProjectFileName);
        }

        internal void SetData(CyNewPrjWizardData data)
        {
            // The as cast yields null when nothing is selected.
            data.OutputData.WkspAction = m_wkspAction.SelectedItem as CyWkspAction;
            data.OutputData.Location = m_location.Text;
            data.OutputData.WorkspaceFileName = m_wkspName.Text;
            // The project name is stored even when its row is hidden for a workspace-only target.
            data.OutputData.ProjectFileName = m_prjName.Text;
        }
    }
    #endregion
}
