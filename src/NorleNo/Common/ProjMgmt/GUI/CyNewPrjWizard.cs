/*
 * Builds and runs the new-project wizard. It creates one CyNewPrjWizardData shared with the
 * panels, adds seven panels in a fixed order and keeps each page index returned. The panels reach
 * those indexes through this class as their page navigator. When the input data already names a
 * project item, the constructor walks forward page by page, asking each panel for its next index,
 * so the wizard opens past the pages that choose that item. On an OK close the chosen kit, module
 * or device is stored in settings and in the device selector plugin. Callers then read the results
 * through GetData, GetExampleData and the Proposed properties.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.ProjMgmt.DeviceSelector;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System.Drawing;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyNewPrjWizard : IDisposable, ICyNewPrjWizardPageNavigator
    {
        #region Constants

        /// <summary>
        /// These values are written to CyPrjMgmtSettings.LastSelectedTarget in FormClosingCheck to
        /// record which kind of target was chosen last.
        /// </summary>
        public const string TargetKit = "Target kit";
        public const string TargetModule = "Target module";
        public const string TargetDevice = "Target device";


        #endregion

        #region Members

        /// <summary>
        /// The dialog that hosts the pages. Disposing this object disposes it.
        /// </summary>
        private readonly CyWizard<CyNewPrjWizardData> m_wizard;

        /// <summary>
        /// The one data object given to the wizard and to most panels. Panels fill in OutputData,
        /// and FormClosingCheck, GetData and GetExampleData read it back.
        /// </summary>
        private readonly CyNewPrjWizardData m_data;

        /// <summary>
        /// The page indexes are the values AddPage returned in the constructor, so they depend on
        /// the order in which the panels are added.
        /// </summary>
        private readonly int m_pageIndexProjectType;
        private readonly int m_pageIndexProjectTemplate;
        private readonly int m_pageIndexCodeExample;
        private readonly int m_pageIndexMyTemplateProject;
        private readonly int m_pageIndexLibraryProjectProccessors;
        private readonly int m_pageIndexTargetIDE;
        private readonly int m_pageIndexCreateProject;


        #endregion

        #region Construction

        public CyNewPrjWizard(ICyProjectContainer requiredParentContainer, CyExamplePrjInfo examplePrjInfo, string examplePrjWksp, string keywordFilterText)
        {
            m_data = new CyNewPrjWizardData(requiredParentContainer, examplePrjInfo, examplePrjWksp, keywordFilterText);

            m_wizard = new CyWizard<CyNewPrjWizardData>(CyPrjMgmtResource.NewPrjWiz_CreateNewProject, "understanding_norleno/basic_tasks/Creating_a_New_Project.htm", m_data);
            m_wizard.FormClosing += this.FormClosingCheck;
            m_wizard.MinimumSize = new System.Drawing.Size(500, 350);

            m_pageIndexProjectType = m_wizard.AddPage(new CyNewPrjWizardPanelProjectType(m_data, this));
            m_pageIndexProjectTemplate = m_wizard.AddPage(new CyNewPrjWizardPanelProjectTemplate(m_data, this));
            m_pageIndexCodeExample = m_wizard.AddPage(new CyNewPrjWizardPanelCodeExample(this));
            m_pageIndexMyTemplateProject = m_wizard.AddPage(new CyNewPrjWizardPanelTemplates(m_data, this));
            m_pageIndexLibraryProjectProccessors = m_wizard.AddPage(new CyNewPrjWizardPanelLibraryProcessor(this));
            m_pageIndexTargetIDE = m_wizard.AddPage(new CyNewPrjWizardPanelIDE(this));
            m_pageIndexCreateProject = m_wizard.AddPage(new CyNewPrjWizardPanelCreateProject(m_data));
            // NewPrjItem is already set right after the data is built from the constructor
            // arguments, so the wizard navigates forward instead of opening on the first page.
            if (m_data.OutputData.NewPrjItem != null)
            {
                // Navigation starts at the project type page and follows the same next-page rules
                // a user would go through.
                m_wizard.SetSelectedPage(m_pageIndexProjectType);
                switch (m_data.OutputData.NewPrjItem.PrjType)
                {
                    case CyPrjType.DESIGN:
                    case CyPrjType.ZZZ:
                        // For DESIGN and ZZZ the loop advances to the code example page, and the
                        // extra call then moves one step beyond it, to whatever page that panel
                        // names.
                        while (m_wizard.SelectedIndex != m_pageIndexCodeExample)
                            MoveToNextPage();
                        MoveToNextPage();
                        break;
                    case CyPrjType.LIBRARY:
                        // LIBRARY stops on the processor page itself. Any other project type
                        // leaves the wizard on the project type page.
                        while (m_wizard.SelectedIndex != m_pageIndexLibraryProjectProccessors)
                            MoveToNextPage();
                        break;

                }

            }
        }
        /// <summary>
        /// This assumes the current page is a CyNewPrjWizardPanel. The next index comes from that
        /// panel's own rules, applied to the current data.
        /// </summary>
        void MoveToNextPage()
        {
            var curPage = m_wizard.SelectedPage as CyNewPrjWizardPanel;
            var nextPageIndex = curPage.GetNextPageIndex(m_data);
            m_wizard.SetSelectedPage(nextPageIndex);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The panels receive this object as their navigator and can use these indexes to name the
        /// page that follows them.
        /// </summary>
        public int PageIndexProjectType
        {
            get { return m_pageIndexProjectType; }
        }

        public int PageIndexProjectTemplate
        {
            get { return m_pageIndexProjectTemplate; }
        }

        public int PageIndexCodeExample
        {
            get { return m_pageIndexCodeExample; }
        }

        public int PageIndexMyTemplateProject
        {
            get { return m_pageIndexMyTemplateProject; }
        }

        public int PageIndexLibraryProjectProccessors
        {
            get { return m_pageIndexLibraryProjectProccessors; }
        }

        public int PageIndexTargetIDE
        {
            get { return m_pageIndexTargetIDE; }
        }

        public int PageIndexCreateProject
        {
            get { return m_pageIndexCreateProject; }
        }

        #endregion


        #region Event Handlers

        /// <summary>
        /// Puts the current target into the title. For example, TARGET_DEVICE with PartNumber "P1"
        /// gives "&lt;create-project title&gt; - P1". A null kit, module or device, or a type not
        /// covered by the switch, leaves text empty and gives the plain title.
        /// </summary>
        internal static void SetTitleBar(Form parent, CyNewPrjWizardOutputData.TargetType targetType, CyTargetKit targetKit, CyTargetModule targetModule, ICyDcDevice targetDevice)
        {
            if (parent == null)
                return;
            string text = string.Empty;

            switch (targetType)
            {
                case CyNewPrjWizardOutputData.TargetType.TARGET_KIT:
                    text = targetKit == null ? string.Empty : targetKit.ToString();
                    break;
                case CyNewPrjWizardOutputData.TargetType.TARGET_MODULE:
                    text = targetModule == null ? string.Empty : targetModule.ToString();
                    break;
                case CyNewPrjWizardOutputData.TargetType.TARGET_DEVICE:
                    text = targetDevice == null ? string.Empty : targetDevice.PartNumber;
                    break;
                case CyNewPrjWizardOutputData.TargetType.WORKSPACE:
                    text = CyPrjMgmtResource.WorkspaceName;
                    break;
                case CyNewPrjWizardOutputData.TargetType.LIBRARY:
                    text = CyPrjMgmtResource.Library;
                    break;
            }
            parent.Text = String.IsNullOrEmpty(text) ? CyPrjMgmtResource.NewPrjWiz_CreateNewProject : string.Format("{0} - {1}", CyPrjMgmtResource.NewPrjWiz_CreateNewProject, text);
        }

        private void FormClosingCheck(object sender, FormClosingEventArgs e)
        {
            // Only an OK close is checked and recorded. Any other result closes the form without
            // saving settings.
            if (m_wizard.DialogResult == DialogResult.OK)
            {
                var data = m_data.GetData();
                var selection = CyDeviceSelectorPlugin.GetAppPlugin();
                CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
                if (data.IsNotOk)
                {
                    // Invalid data cancels the close, so the wizard stays open.
                    e.Cancel = true;
                    //should never happen cause of data validity busness
                    prj.NewProjDataInvalid(CyApp.CurrentMsgMgr, data.Error.Message);
                }
                else
                {
                    // Each branch stores the target kind using the constants above. Kit and module
                    // also store their name, and their part only when it is non-null. The device
                    // branch stores the device whether or not it is null.
                    if (m_data.OutputData.TargetTypeChosen == CyNewPrjWizardOutputData.TargetType.TARGET_KIT)
                    {
                        settings.LastSelectedKitName = m_data.OutputData.TargetKit.Name;
                        settings.LastSelectedTarget = CyNewPrjWizard.TargetKit;
                        var kitDevice = m_data.OutputData.TargetKit.Part;
                        if (kitDevice != null)
                            selection.StoreLastSelectedDevice(kitDevice);
                    }
                    else if (m_data.OutputData.TargetTypeChosen == CyNewPrjWizardOutputData.TargetType.TARGET_MODULE)
                    {
                        settings.LastSelectedModuleName = m_data.OutputData.TargetModule.Name;
                        settings.LastSelectedTarget = CyNewPrjWizard.TargetModule;
                        var moduleDevice = m_data.OutputData.TargetModule.Part;
                        if (moduleDevice != null)
                            selection.StoreLastSelectedDevice(moduleDevice);
                    }
                    else if (m_data.OutputData.TargetTypeChosen == CyNewPrjWizardOutputData.TargetType.TARGET_DEVICE)
                    {
                        selection.StoreLastSelectedDevice(m_data.OutputData.TargetDevice);
                        settings.LastSelectedTarget = CyNewPrjWizard.TargetDevice;
                    }
                }
            }
        }

        #endregion


        #region Public and Internal interface

        public DialogResult ShowDialog()
        {
            // The wizard is shown modally, with its own Parent as the owner.
            return m_wizard.ShowDialog(m_wizard.Parent);
        }


        #endregion

        #region IDisposeable Members

        /// <summary>
        /// This method does not have logic for system unmanaged resources because it's not expected to have
        /// ANY instances of these classed not being disposed correctly.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            // On the finalizer path (wasUser false) nothing is disposed, because the managed
            // wizard may already have been finalized.
            if (wasUser)
            {
                m_wizard.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Once disposal has run there is nothing left for the finalizer to do, so it is
            // suppressed.
            GC.SuppressFinalize(this);
        }

        ~CyNewPrjWizard()
        {
            Dispose(false);
        }

        #endregion

        internal CyRsltOrErr<CyNewPrjCreationData> GetData()
        {
            // Returns whatever result or error the panels stored as ProjectCreationData.
            return m_data.OutputData.ProjectCreationData;
        }

        internal CyRsltOrErr<CyNewExamplePrjCreationData> GetExampleData()
        {
            // The result stays null unless the chosen content is EXAMPLE_PROJECT, so callers must
            // check for null.
            CyRsltOrErr<CyNewExamplePrjCreationData> data = null;
            var targetDevice = m_data.OutputData.Device;
            if (m_data.OutputData.ProjectContentChosen == CyNewPrjWizardOutputData.ProjectContent.EXAMPLE_PROJECT)
            {
                // The marketing category is null when there is no target device. Otherwise it is
                // the device's preferred category as a string.
                var marketingCategory = targetDevice == null ? null : CyDcUtils.GetPreferredMarketingCategory(targetDevice).ToString();
                var info = new CyExamplePrjInfo(m_data.OutputData.NewPrjItem as CyExamplePrjItem, m_data.OutputData.Location, m_data.OutputData.WkspAction, marketingCategory, targetDevice);
                // If the selected item is an workspace, then we'll retain the name of the workspace, versus changing the base name
                // to that of the project name.  In other words, if the user selects "HelloWorld 1.0" for a device family lib, the 
                // project name would otherwise default to a longer name that includes the family and library.  Keep the simple "HelloWorld 1.0"
                // name and allow the user to override it if they want.
                var projectName = m_data.OutputData.NewPrjItem is CyExampleWkspItem ? m_data.OutputData.NewPrjItem.PrjName : null;
                // The proposed project and workspace names come from the output file names, and
                // the container is the required parent container from the input data.
                var prjData = new CyNewExamplePrjCreationData(info, projectName)
                {
                    ProposedPrjName = ProposedPrjName,
                    ProposedWkspName = ProposedWkspName,
                    ProposedContainer = ProposedContainer,
                    TargetIDEs = m_data.OutputData.TargetIDEs
                };
                data = new CyRsltOrErr<CyNewExamplePrjCreationData>(prjData);
            }
            return data;
        }

        internal string ProposedPrjName
        {
            get { return m_data.OutputData.ProjectFileName; }
        }

        internal string ProposedWkspName
        {
            get { return m_data.OutputData.WorkspaceFileName; }
        }

        internal ICyProjectContainer ProposedContainer
        {
            get { return m_data.InputData.RequiredParentContainer; }
        }
    }
}
