using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ActiproSoftware.UIStudio;
using ActiproSoftware.UIStudio.TabStrip;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;
using System.Linq;
namespace NorleNo.Common.ProjMgmt.GUI
{
    public partial class CyDependenciesDialog : CyDialog
    {
        #region Members
        /// <summary>
        /// This is the key under which this dialog's custom data (per-project unused dependency
        /// tags) is registered in the workspace.
        /// </summary>
        readonly Guid m_guid = new Guid("{6C335137-FA19-46ce-BC2D-2FBEB6D5F2A2}");
        CyDependenciesCustomData m_customData;
        CyPrjMgmtWrkspc m_workspace;
        CyPrjMgmtPrjFactory m_fac;
        CyProjectDependencyMap m_codeDependencies;
        CyProjectDependencyMap m_componentDependencies;

        CyPrjMgmtProject m_prevSelectedPrj;    // Used to store previously selected project and save its dependencies from tables

        #endregion

        #region Initialization

        /// <summary>
        /// Creates a new CyDependenciesDialog object
        /// </summary>
        public CyDependenciesDialog(CyPrjMgmtWrkspc currentWorkspace, CyPrjMgmtProject focusedProject)
        {
            InitializeComponent();

            this.AddHelp("build/Project_Dependencies.htm");

            // Initialize Members
            InitializeMembers(currentWorkspace);
            InitializeDependenciesTables();
            InitializeCustomData();

            // Initialize tables and callbacks
            InitializeProjectData(focusedProject);
            InitializeEventHandlers();
            UpdateGUIBasedOnSelectedProject();
        }

        /// <summary>
        /// Initializes members
        /// </summary>
        void InitializeMembers(CyPrjMgmtWrkspc currentWorkspace)
        {
            m_workspace = currentWorkspace;
            // These are copies, so edits made in the dialog do not reach the workspace until OK
            // succeeds in OnFormClosing.
            m_codeDependencies = m_workspace.GetDependencyMapCopy(CyPrjMgmtDependencyType.Code);
            m_componentDependencies = m_workspace.GetDependencyMapCopy(CyPrjMgmtDependencyType.Component);
            m_fac = CyPrjMgmtPrjFactory.GetAppPlugin();

            m_customData = new CyDependenciesCustomData();

            m_projectsLabel.Text = CyPrjMgmtResource.Projects;
            this.Text = CyPrjMgmtResource.ProjectDeps;
            // With this set, tab switches go through page validation before the selection changes.
            m_tabstrip.PageValidationEnabled = true;
        }

        /// <summary>
        /// Initializes the table for displaying dependencies 
        /// </summary>
        void InitializeDependenciesTables()
        {
            // Initialize the user dependencies table
            m_userDepsTable.Title = CyPrjMgmtResource.UserDeps;
            m_userDepsTable.Editable = true;

            // Initialize the system dependencies table
            m_systemDepsTable.Title = CyPrjMgmtResource.SystemDeps;
            // The system table has no add or remove buttons. Its rows come only from the default
            // dependencies.
            m_systemDepsTable.ShowButtons = false;
            m_systemDepsTable.Editable = true;
        }

        void InitializeCustomData()
        {
            ICyCustomData customData = m_workspace.GetCustomData(m_guid);
            if (customData != null)
            {
                // The clone keeps edits to the dictionary away from the registered custom data
                // until it is written on OK. If nothing is registered, the empty instance from
                // InitializeMembers is kept.
                this.m_customData = customData.Clone() as CyDependenciesCustomData;
            }
        }

        /// <summary>
        /// Defines project specific data.
        /// </summary>
        void InitializeProjectData(CyPrjMgmtProject focusedProject)
        {
            foreach (CyPrjMgmtProject project in m_workspace.AllProjects)
            {
                m_projectsComboBox.Items.Add(project);
            }

            // A focused project that is not one of AllProjects (an unloaded one) is passed over
            // for the first project, as no focused project is.
            if (focusedProject != null && m_projectsComboBox.Items.Contains(focusedProject))
            {
                m_projectsComboBox.SelectedItem = focusedProject;
            }
            else if (m_projectsComboBox.Items.Count > 0)
            {
                // With an empty workspace nothing is selected, so SelectedItem stays null.
                m_projectsComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Initializes call back handlers.
        /// </summary>
        void InitializeEventHandlers()
        {
            m_tabstrip.SelectionChanged += new TabStripPageEventHandler(m_tabstrip_SelectionChanged);
            m_projectsComboBox.SelectionChangeCommitted += new EventHandler(m_projectsComboBox_SelectionChangeCommitted);

            // Initialize the callbacks for both dependency tables so we can respond to user actions
            m_userDepsTable.DependenciesChanged += new EventHandler(m_userDepsTable_DependenciesChanged);
            m_systemDepsTable.DependenciesChanged += new EventHandler(m_systemDepsTable_DependenciesChanged);
        }

        /// <summary>
        /// Converts the values of a dependency table to a list of dependency tags
        /// </summary>
        /// <param name="dependencySet">The set of the dependency (user or system)</param>
        /// <returns>An enumeration of dependency tags</returns>
        IEnumerable<string> GetDependenciesFromTable(CyPrjMgmtDependencySet dependencySet, CyPrjMgmtDependencyType type)
        {
            // Any set other than System maps to the user table.
            CyPrjMgmtDependencyTable depTable = dependencySet == CyPrjMgmtDependencySet.System ? m_systemDepsTable : m_userDepsTable;

            return depTable.GetDependencies(type);
        }
        #endregion

        #region Public Functionality            

        /// <summary>
        /// Dependencies Page
        /// </summary>
        public TabStripPage DependenciesPage
        {
            get { return m_dependenciesPage; }
        }
        /// <summary>
        /// Build order Page
        /// </summary>
        public TabStripPage BuildOrderPage
        {
            get { return m_buildOrderPage; }
        }
        public TabStripPage SelectedPage
        {
            get { return m_tabstrip.SelectedPage; }
            set { m_tabstrip.SelectedPage = value; }
        }
        #endregion

        #region Call Back

        /// <summary>
        /// Response to changes in the system dependency table
        /// </summary>
        void m_systemDepsTable_DependenciesChanged(object sender, EventArgs e)
        {
            CyPrjMgmtProject selectedProject = m_projectsComboBox.SelectedItem as CyPrjMgmtProject;

            UpdateStoredDependencyDataFromTables(selectedProject);
        }
        /// <summary>
        /// Response to changes in the user dependency table
        /// </summary>
        void m_userDepsTable_DependenciesChanged(object sender, EventArgs e)
        {
            CyPrjMgmtProject selectedProject = m_projectsComboBox.SelectedItem as CyPrjMgmtProject;

            UpdateStoredDependencyDataFromTables(selectedProject);
        }
        void m_tabstrip_SelectionChanged(object sender, TabStripPageEventArgs e)
        {
            if (e.TabStripPage.Equals(m_buildOrderPage))
            {
                CyPrjMgmtProject selectedProject = m_projectsComboBox.SelectedItem as CyPrjMgmtProject;
                // Pending table edits are flushed first, so the build order reflects what is
                // currently shown.
                UpdateStoredDependencyDataFromTables(selectedProject);

                // The build order is computed from the code dependency map only. Component
                // dependencies do not affect it.
                List<string> buildOrder = m_workspace.GetBuildOrder(m_codeDependencies);

                List<string> buildOrderProjects = new List<string>();
                foreach (string project in buildOrder)
                {
                    CyErr err;
                    // The full project identifiers are turned into short names just for display in
                    // the list box.
                    string prjName = CyPrjMgmtPrjFactory.GetProjectShortName(project, out err);
                    buildOrderProjects.Add(prjName);
                }

                this.m_buildOrderListBox.Items.Clear();
                this.m_buildOrderListBox.Items.AddRange(buildOrderProjects.ToArray());
            }
        }
        void m_projectsComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            this.UpdateGUIBasedOnSelectedProject();
            // This is recorded after the GUI update, so that the next selection change saves this
            // project's table state first.
            m_prevSelectedPrj = m_projectsComboBox.SelectedItem as CyPrjMgmtProject;
        }
        void m_dependenciesPage_Enter(object sender, EventArgs e)
        {
            // The project selector and its label are re-parented onto this page whenever it is
            // entered, in case they were moved elsewhere.
            if (m_projectsComboBox.Parent != m_dependenciesPage)
            {
                m_dependenciesPage.Controls.Add(m_projectsComboBox);
            }

            if (m_projectsLabel.Parent != m_dependenciesPage)
            {
                m_dependenciesPage.Controls.Add(m_projectsLabel);
            }
        }
        #endregion

        #region Updating GUI

        /// <summary>
        /// Updates the dependency tables based on the project that is selected in the projects drop-down box
        /// </summary>
        void UpdateGUIBasedOnSelectedProject()
        {
            // Update the Project dependency/build order page

            m_userDepsTable.DependenciesChanged -= m_userDepsTable_DependenciesChanged;
            // The handlers are detached while the tables are reloaded, so that SetDependencies on
            // the tables cannot fire DependenciesChanged and write a half-loaded table into the
            // maps for the wrong project.
            m_systemDepsTable.DependenciesChanged -= m_systemDepsTable_DependenciesChanged;

            CyPrjMgmtProject selectedProject = m_projectsComboBox.SelectedItem as CyPrjMgmtProject;

            // Save dependencies of previously selected project 
            if (m_prevSelectedPrj != null)
            {
                // This must run before the tables are reloaded below. Otherwise the edits still
                // shown for the previously selected project would be lost, because the tables are
                // about to be overwritten.
                UpdateStoredDependencyDataFromTables(m_prevSelectedPrj);
            }

            // With an empty workspace no project is selected, and the tables stay empty.
            if (selectedProject != null)
            {
                this.InitSystemDepsTable(selectedProject);
                this.InitUserDepsTable(selectedProject);
            }
            // The freshly loaded table contents are written straight back. This keeps the maps and
            // the custom data in step with what the tables show, even if the user never edits
            // anything.
            this.UpdateStoredDependencyDataFromTables(selectedProject);

            // Handlers are reattached only after both tables hold the new project's data.
            m_userDepsTable.DependenciesChanged += m_userDepsTable_DependenciesChanged;
            m_systemDepsTable.DependenciesChanged += m_systemDepsTable_DependenciesChanged;
        }

        /// <summary>
        /// Initializes the System Dependencies table for a given project
        /// </summary>
        /// <param name="selectedProject">The project to set the table's values to</param>
        void InitSystemDepsTable(CyPrjMgmtProject selectedProject)
        {
            IEnumerable<string> systemDepTags =
                CyPrjMgr.GetDefaultDependencies(
                selectedProject.VirtualName,
                CyPrjMgmtDependencySet.System,
                CyPrjMgmtDependencyTypeFlags.All);

            this.m_systemDepsTable.SetDependencies(
                selectedProject.VirtualName,
                CyPrjMgmtDependencySet.System,
                systemDepTags,
                m_codeDependencies,
                m_componentDependencies,
                new string[0]);
        }

        /// <summary>
        /// Initializes the User Dependencies table for a given project
        /// </summary>
        /// <param name="selectedProject">The project to set the table's values to</param>
        void InitUserDepsTable(CyPrjMgmtProject selectedProject)
        {
            // Grab the dependencies first. We should display them first between each type
            IEnumerable<string> compUserDepTags;
            // Component dependencies are fetched before code dependencies, and GetDepsInOrder
            // receives them in that order.
            m_componentDependencies.GetDependencies(selectedProject.VirtualName, CyPrjMgmtDependencySetFlags.User, out compUserDepTags);

            IEnumerable<string> codeUserDepTags;
            m_codeDependencies.GetDependencies(selectedProject.VirtualName, CyPrjMgmtDependencySetFlags.User, out codeUserDepTags);

            // Get the deleted dependencies
            List<string> unusedDepTags;
            if (!m_customData.Dictionary.TryGetValue(selectedProject.VirtualName, out unusedDepTags))
            {
                unusedDepTags = new List<string>();
            }

            // Add default dependencies that aren't being used to the end
            IEnumerable<string> unusedDefaults = CyPrjMgr.GetUnusedDefaultDependencies(selectedProject.VirtualName);
            foreach (string prjName in unusedDefaults)
            {
                // This avoids duplicate entries that differ only in case.
                if (!CyBasic.ListContainsStringCaseInsensitive(unusedDepTags, prjName))
                {
                    unusedDepTags.Add(prjName);
                }
            }

            // Collect the dependency tags the user may choose from
            List<string> otherProjects = new List<string>(m_workspace.AllProjectsAsStrings);
            // A project may not depend on itself. The match is case-insensitive, like the set
            // below.
            CyBasic.ListRemoveCaseInsensitive(otherProjects, selectedProject.VirtualName);

            // The set ignores case, so a project name and a default tag that differ only in case
            // collapse into one choice.
            ISet<string> availableDepTags = new HashSet<string>(otherProjects, StringComparer.OrdinalIgnoreCase);
            availableDepTags.UnionWith(CyPrjMgr.GetDefaultDependencies(selectedProject.VirtualName, CyPrjMgmtDependencySet.User, CyPrjMgmtDependencyTypeFlags.All));
            availableDepTags.UnionWith(CyPrjMgr.GetUnusedDefaultDependencies(selectedProject.VirtualName));

            // Sort now
            IEnumerable<string> userDepTags = CyPrjMgmtDependencyTable.GetDepsInOrder(compUserDepTags, codeUserDepTags, unusedDepTags, availableDepTags);

            this.m_userDepsTable.SetDependencies(
                selectedProject.VirtualName,
                CyPrjMgmtDependencySet.User,
                userDepTags,
                m_codeDependencies,
                m_componentDependencies,
                availableDepTags);
        }

        /// <summary>
        /// Updates the dependencies of the currently selected project based on the values in the dependency tables
        /// </summary>
        void UpdateStoredDependencyDataFromTables(CyPrjMgmtProject selectedProject)
        {
            // No project is selected in an empty workspace, so there is nothing to store.
            if (selectedProject == null)
            {
                return;
            }

            // Save unused dependencies
            List<string> unusedDepList = new List<string>();
            foreach (string unusedDepTag in m_userDepsTable.UnusedDependencies)
            {
                // This dependency tag doesn't match a workspace project, so we save it.
                if (m_workspace.FindItemByCanonicalName<CyPrjMgmtProject>(CyAbsPath.Convert(unusedDepTag).Value, false) == null)
                {
                    unusedDepList.Add(unusedDepTag);
                }
            }
            // This replaces the project's whole unused list rather than merging into it. An empty
            // list is stored too.
            this.m_customData.Dictionary[selectedProject.VirtualName] = unusedDepList;

            // This covers every dependency set, so both the system table and the user table are
            // written for both code and component maps.
            foreach (CyPrjMgmtDependencySet set in Enum.GetValues(typeof(CyPrjMgmtDependencySet)))
            {
                this.m_codeDependencies.SetDependencies(selectedProject.VirtualName, set, GetDependenciesFromTable(set, CyPrjMgmtDependencyType.Code));
                this.m_componentDependencies.SetDependencies(selectedProject.VirtualName, set, GetDependenciesFromTable(set, CyPrjMgmtDependencyType.Component));
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only OK applies anything. Cancel simply discards the copied maps and custom data.
            if (DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                CyPrjMgmtProject selectedProject = m_projectsComboBox.SelectedItem as CyPrjMgmtProject;

                // Save the last selected items in the tables by looking at their current state
                this.UpdateStoredDependencyDataFromTables(selectedProject);

                // Back up data just in case there is an error when trying to update the workspace
                ICyCustomData customDataTemp = this.m_workspace.GetCustomData(this.m_guid);
                // The backups are taken from the workspace before anything is written.
                // m_codeDependencies and the other edited copies have not been applied yet.
                CyDependenciesCustomData oldCustomData =
                    customDataTemp != null ?
                    customDataTemp.Clone() as CyDependenciesCustomData :
                    new CyDependenciesCustomData();

                // Dependencies
                CyProjectDependencyMap oldCodeMapCopy = m_workspace.GetDependencyMapCopy(CyPrjMgmtDependencyType.Code);
                CyProjectDependencyMap oldCompMapCopy = m_workspace.GetDependencyMapCopy(CyPrjMgmtDependencyType.Component);

                // The right side of &= is always evaluated, so all three updates run even after
                // one of them reports failure.
                bool success = true;
                // Set the data
                success &= this._updateDeps(m_codeDependencies);
                success &= this._updateDeps(m_componentDependencies);

                // Store Data (notice we want to write to disk regardless of if any projects have changed)
                success &= this._updateCustomData(m_customData);

                // On failure the workspace is rolled back to the state it had when OK was pressed.
                if (!success)
                {
                    // Back up
                    this._updateDeps(oldCodeMapCopy);
                    this._updateDeps(oldCompMapCopy);
                    this._updateCustomData(oldCustomData);

                    // Prevent the dialog from being closed
                    e.Cancel = true;
                }
            }
        }


        bool _updateDeps(CyProjectDependencyMap codeDepList)
        {
            return this.m_workspace.SetDependenciesFromMap(codeDepList);
        }

        bool _updateCustomData(CyDependenciesCustomData customData)
        {
            // We always want to write to disk regardless of whether or not projects were changed
            ICyCustomData dataToWriteOut = customData != null ? customData : new CyDependenciesCustomData();
            // A null argument still writes an empty object, so the stored data is always replaced.
            m_workspace.RegisterCustomData(m_guid, dataToWriteOut);

            // This always reports success, so a failed save is detected only through the
            // dependency map updates.
            return true;
        }

        /// <summary>
        /// True when both dictionaries hold the same keys and each value is the same as dict2's
        /// value for that key, compared with the != operator.
        /// </summary>
        bool AreEqual(Dictionary<CyPrjMgmtProjectPrivoNoExe, CyPrjMgmtProjectPrivoNoExe> dict1, Dictionary<CyPrjMgmtProjectPrivoNoExe, CyPrjMgmtProjectPrivoNoExe> dict2)
        {
            if (dict1.Count != dict2.Count)
                return false;

            foreach (KeyValuePair<CyPrjMgmtProjectPrivoNoExe, CyPrjMgmtProjectPrivoNoExe> kvp in dict1)
            {
                if (!dict2.ContainsKey(kvp.Key))
                    return false;

                if (kvp.Value != dict2[kvp.Key])
                    return false;
            }

            return true;
        }
        #endregion        

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();

                // This detaches the Enter handler that InitializeComponent attached.
                m_dependenciesPage.Enter -= new EventHandler(m_dependenciesPage_Enter);
            }
            base.Dispose(disposing);
        }
    }
}
