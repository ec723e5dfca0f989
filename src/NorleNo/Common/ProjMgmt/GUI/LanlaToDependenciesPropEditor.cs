/*
 * Provides the options page for the default library dependencies given to projects, and keeps
 * those defaults in step with the libraries that are installed. The settings constructor builds
 * the dependency table. OnLoad fills the table from the settings, and later table edits raise
 * Dirty. OnApplyOk writes the table back into the settings, reconciles them and saves.
 * ResetToDefaults restores the stored lists, reconciles them and reloads the table. Reconciling
 * needs an installer map that is already filled: InitializeInstalledDependencyMap builds it from
 * kit installs and default library projects, then UpdateDefaultDepsWithInstalledDeps compares it
 * with the snapshot of installs recorded last time.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using System.Collections.Generic;
using System.IO;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Options control whose three lists (component, code and unused) are edited through a single
    /// CyPrjMgmtDependencyTable, with the settings object as the only persistent state.
    /// </summary>
    public class CyPrjMgmtDependenciesPropEditor : CyUserControl, ICyOptionsControl
    {
        #region Member variables
        /// <summary>
        /// Editing defaults involves no real project, so this name is the project key used in both
        /// dependency maps and in the table.
        /// </summary>
        private const string FakeProject = "DefaultUserDependencyDialog_____Project";
        /// <summary>
        /// Relative folder that GetDefaultLibraryDeps resolves against the application root macro.
        /// </summary>
        private const string DefaultLibrariesFolder = "privono/content/default";
        private readonly object m_lock = new object();
        private CyPrjMgmtSettings m_settings;
        /// <summary>
        /// True only while InitDepTableFromSettings fills the table, so that StateChanged does not
        /// report those programmatic changes as user edits.
        /// </summary>
        private bool m_loading;
        private CyPrjMgmtDependencyTable m_table;
        /// <summary>
        /// Both maps are rebuilt on every load from settings and each holds only the FakeProject
        /// entry.
        /// </summary>
        private CyProjectDependencyMap m_codeDependencyMap;
        private CyProjectDependencyMap m_componentDependencyMap;
        private IContainer components;
        #endregion

        #region Construction/Destruction

        /// <summary>
        /// Sets neither m_settings nor m_table, so the loading, apply and reset members need the
        /// settings constructor instead.
        /// </summary>
        public CyPrjMgmtDependenciesPropEditor()
        {
        }

        public CyPrjMgmtDependenciesPropEditor(CyPrjMgmtSettings settings)
        {
            // Creates the components container first so that Dispose has it to release.
            InitializeComponent();
            m_settings = settings;
            AddHelp("understanding_norleno/framework/project_management_options.htm");
            m_table = new CyPrjMgmtDependencyTable();
            m_table.Title = CyPrjMgmtResource.DefaultDependencies;
            m_table.Dock = DockStyle.Fill;
            Padding = new Padding(6);
            // PerformDispose removes this subscription again.
            m_table.DependenciesChanged += StateChanged;
        }

        /// <summary>
        /// The map must be rebuilt before the update, because the update reads InstalledLibraries
        /// from it; the settings are changed here but not saved.
        /// </summary>
        public static void InitializeProjectDependencies(CyPrjMgmtSettings settings)
        {
            InitializeInstalledDependencyMap(settings);
            UpdateDefaultDepsWithInstalledDeps(settings);           
        }

        private void PerformDispose()
        {
            if (m_table != null)
            {
                m_table.DependenciesChanged -= StateChanged;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
        #endregion

        private void InitDepTableFromSettings()
        {
            // Each map gets one pseudo project whose User set is the saved default list of that
            // dependency type.
            CyDependencyList list = new CyDependencyList();
            list.SetDependencies(CyPrjMgmtDependencySet.User, m_settings.DefaultComponentDependencies);
            m_componentDependencyMap = new CyProjectDependencyMap(CyPrjMgmtDependencyType.Component);
            m_componentDependencyMap.AddProject(FakeProject, list);
            list = new CyDependencyList();
            list.SetDependencies(CyPrjMgmtDependencySet.User, m_settings.DefaultCodeDependencies);
            m_codeDependencyMap = new CyProjectDependencyMap(CyPrjMgmtDependencyType.Code);
            m_codeDependencyMap.AddProject(FakeProject, list);

            // The merged list covers all four stored lists and goes to the table together with
            // both maps and the installed snapshot.
            var allDeps = CyPrjMgmtDependencyTable.GetDepsInOrder(m_settings.DefaultComponentDependencies,
                m_settings.DefaultCodeDependencies, m_settings.DefaultUnusedDependencies, m_settings.InstalledDefaultDependencies);
            m_table.SetDependencies(FakeProject, CyPrjMgmtDependencySet.User, allDeps,
                m_codeDependencyMap, m_componentDependencyMap, m_settings.InstalledDefaultDependencies);

            // set error text for installs 
            foreach (var libraryPath in m_settings.LibraryToInstallerMap.InstalledLibraries)
            {
                // A library can be claimed by several installers: registry entries are named in
                // the tooltip, and any system default entry switches to the system tooltip in
                // their place.
                bool isSystemInstall = false;
                List<string> installList = new List<string>();
                foreach (var installer in m_settings.LibraryToInstallerMap.GetApplicationsForPath(libraryPath))
                {
                    switch (installer.EntryType)
                    {
                        case CyLibraryToInstallerMap.InstalledEntryType.Registry:
                            installList.Add(installer.EntryName);
                            break;
                        case CyLibraryToInstallerMap.InstalledEntryType.SystemDefault:
                            isSystemInstall = true;
                            break;
                    }
                }

                // Build the error String
                string preErrorText = isSystemInstall ? CyPrjMgmtResource.SystemDefaultDependencyToolTip : 
                    string.Format(CyPrjMgmtResource.InstalledDefaultDepToolTip, CombineList(installList));

                // The installer text is always prepended to the tooltip, but it is added to the
                // error text only when the table already reports an error for that path.
                m_table.PrependToToolTip(libraryPath, preErrorText);
                string errorText = m_table.GetErrorText(libraryPath);
                if (!string.IsNullOrEmpty(errorText))
                {
                    m_table.SetErrorText(libraryPath, string.Format("{0} {1}", errorText, preErrorText));
                }
            }


        }

        /// <summary>
        /// Joins names into a readable list: [] gives "", [A] gives "A", [A,B] gives "A and B"
        /// using the localized And word, and [A,B,C] gives "A, B" plus ", and C", which makes "A,
        /// B, and C".
        /// </summary>
        private string CombineList(IEnumerable<string> productEnum)
        {
            var products = new List<string>(productEnum);
            if (products.Count == 0)
            {
                return string.Empty;
            }

            if (products.Count == 1)
            {
                return products[0];
            }

            if (products.Count == 2)
            {
                return string.Format("{0} {1} {2}", products[0], CyPrjMgmtResource.And, products[1]);
            }

            return string.Join(", ", products.ToArray(), 0, products.Count - 1) + string.Format(", {0} {1}", CyPrjMgmtResource.And, products[products.Count - 1]);
  
        }

        #region User control overrides

        /// <summary>
        /// The table is filled before it is added to Controls, so it first appears with the
        /// settings already loaded.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            UpdateControlValuesFromSettings();
            Controls.Add(m_table);
            Dock = DockStyle.Fill;
            base.OnLoad(e);
        }

        private void UpdateControlValuesFromSettings()
        {
            m_loading = true;
            InitDepTableFromSettings();
            m_loading = false;
        }

        /// <summary>
        /// Forwards table changes as Dirty only when they come from the user and not from a load.
        /// </summary>
        private void StateChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                OnDirty(EventArgs.Empty);
            }
        }

        #endregion

        #region ICyOptionsControl implementation
        /// <summary>
        /// Backing delegate for Dirty, whose add and remove run under m_lock.
        /// </summary>
        private EventHandler m_dirty;
        public event EventHandler Dirty
        {
            add
            {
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

        protected virtual void OnDirty(EventArgs e)
        {
            CyBasic.RaiseEvent(m_dirty, this, e);
        }

        public Control Control
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// The three lists are copied out of the table first, so the reconciliation can then add or
        /// drop installed libraries before the settings are saved.
        /// </summary>
        public void OnApplyOk()
        {
            m_settings.DefaultComponentDependencies = new List<String>(m_table.GetDependencies(CyPrjMgmtDependencyType.Component)).ToArray();
            m_settings.DefaultCodeDependencies = new List<String>(m_table.GetDependencies(CyPrjMgmtDependencyType.Code)).ToArray();
            m_settings.DefaultUnusedDependencies = new List<String>(m_table.UnusedDependencies).ToArray();

            UpdateDefaultDepsWithInstalledDeps(m_settings);
          
            m_settings.Save();
        }



        /// <summary>
        /// Only the four named settings are reset. The later reconcile and reload do not save, and
        /// the loading flag keeps the reload from raising Dirty.
        /// </summary>
        public void ResetToDefaults()
        {
            m_settings.ResetSetting("DefaultCodeDependencies",
                                    "DefaultComponentDependencies",
                                    "DefaultUnusedDependencies",
                                    "InstalledDefaultDependencies");

            UpdateDefaultDepsWithInstalledDeps(m_settings);            
            UpdateControlValuesFromSettings();
        }

        /// <summary>
        /// Updates the default dependencies and default dependencies with what the user has installed.
        /// </summary>
        /// <param name="settings">
        /// Browse to the LibraryToInstallerMap to see what has been installed.
        /// Only sets the settings this method does not save the settings.
        /// </param>
        private static void UpdateDefaultDepsWithInstalledDeps(CyPrjMgmtSettings settings)
        {
            List<string> prodList = new List<string>(settings.DefaultComponentDependencies);
            List<string> codeList = new List<string>(settings.DefaultCodeDependencies);
            // The three lists are edited as copies and written back together at the end.
            List<string> unusedList = new List<string>(settings.DefaultUnusedDependencies);

            IEnumerable<string> removedEntries = settings.InstalledDefaultDependencies;
            // Removed libraries are those recorded last time but no longer installed, compared
            // without case. For example, recorded {A,B} and installed {B,C} give removed {A},
            // which is then taken out of all three lists.
            ISet<string> removedSet = new HashSet<string>(removedEntries, StringComparer.OrdinalIgnoreCase);
            removedSet.ExceptWith(settings.LibraryToInstallerMap.InstalledLibraries);

            foreach (var removedEntry in removedSet)
            {
                CyBasic.ListRemoveCaseInsensitive(prodList, removedEntry);
                CyBasic.ListRemoveCaseInsensitive(codeList, removedEntry);
                CyBasic.ListRemoveCaseInsensitive(unusedList, removedEntry);
            }
            // Go through installed entries and add the ones that need to be added. (Have source or symbols)
            IEnumerable<string> added = settings.LibraryToInstallerMap.InstalledLibraries;
            // Added libraries are those installed but not yet recorded; with the example above
            // this is {C}. A library is therefore auto-added only the first time it appears, and a
            // user who removes it later will not see it return.
            ISet<string> addSet = new HashSet<string>(added, StringComparer.OrdinalIgnoreCase);
            addSet.ExceptWith(settings.InstalledDefaultDependencies);

            foreach (var installedPath in addSet)
            {
                // Need to set up the path name to be the dependencies one not the root Path
                string rootPath = installedPath.Substring(0, installedPath.LastIndexOf(Path.DirectorySeparatorChar));
                // A missing folder is skipped, but the path still enters the snapshot written
                // below, so it is not examined again.
                if (!Directory.Exists(rootPath))
                {
                    continue;
                }
                bool foundSource = false;
                bool foundSymbol = false;
                // Root directory
                CheckLibraryFolder(rootPath, out foundSymbol, out foundSource);
                // Check the sub directories
                foreach(string folder in Directory.GetDirectories(rootPath))
                {
                    bool foundSymbolTemp;
                    bool foundSourceTemp;
                    CheckLibraryFolder(folder, out foundSymbolTemp, out foundSourceTemp);
                    foundSymbol = foundSymbol || foundSymbolTemp;
                    foundSource = foundSource || foundSourceTemp;
                }
                
                // Source files put the library on the code list and .cysym files put it on the
                // component list; both can happen, and a path already on a list is not added
                // again.
                if (foundSource && !CyBasic.ListContainsStringCaseInsensitive(codeList, installedPath))
                {
                    codeList.Add(installedPath);
                }

                if (foundSymbol && !CyBasic.ListContainsStringCaseInsensitive(prodList, installedPath))
                {
                    prodList.Add(installedPath);
                } 
            }

            // The snapshot is replaced with the current installs, and it becomes the baseline for
            // the next comparison.
            settings.DefaultComponentDependencies = prodList.ToArray();
            settings.DefaultCodeDependencies = codeList.ToArray();
            settings.DefaultUnusedDependencies = unusedList.ToArray();
            settings.InstalledDefaultDependencies = new List<string>(settings.LibraryToInstallerMap.InstalledLibraries).ToArray();
        }

        /// <summary>
        /// Checks only the files directly in folderPath, lowercasing names so that the extension
        /// test ignores case: .cysym counts as a symbol, and .c, .s, .asm or .a51 count as source.
        /// </summary>
        private static void CheckLibraryFolder(string folderPath, out bool foundSymbol, out bool foundSource)
        {
            foundSymbol = false;
            foundSource = false;
            string[] files = Directory.GetFiles(folderPath);
            foreach (var file in files)
            {
                string fileLower = file.ToLower();
                if (fileLower.EndsWith(".cysym"))
                {
                    foundSymbol = true;
                }
                else if (fileLower.EndsWith(".c") ||
                    fileLower.EndsWith(".s") ||
                    fileLower.EndsWith(".asm") ||
                    fileLower.EndsWith(".a51"))
                {
                    foundSource = true;
                }                
            }
        }


        /// <summary>
        /// Although we are no longer supporting custom libraries in design and creator, older project will have to proc this method
        /// to set the dependencies correctly.
        /// </summary>
        /// <param name="settings"></param>
        public void pvt_OldLibraryDependencyUpdate(CyPrjMgmtSettings settings)
        {
            // This older path stores the settings in the instance and rebuilds the installer map
            // before reconciling.
            m_settings = settings;
            InitializeInstalledDependencyMap(m_settings);
            UpdateDefaultDepsWithInstalledDeps_OLD();
        }

        /// <summary>
        /// Updates the default dependencies and default dependencies with what the user has installed.
        /// </summary>
        private void UpdateDefaultDepsWithInstalledDeps_OLD()
        {
            // Same remove and add steps as the static version, except that new libraries are
            // judged by opening them as projects instead of scanning their files.
            List<string> prodList = new List<string>(m_settings.DefaultComponentDependencies);
            List<string> codeList = new List<string>(m_settings.DefaultCodeDependencies);
            List<string> unusedList = new List<string>(m_settings.DefaultUnusedDependencies);

            IEnumerable<string> removedEntries = m_settings.InstalledDefaultDependencies;
            ISet<string> removedSet = new HashSet<string>(removedEntries, StringComparer.OrdinalIgnoreCase);
            removedSet.ExceptWith(m_settings.LibraryToInstallerMap.InstalledLibraries);
            
            foreach (var removedEntry in removedSet)
            {
                CyBasic.ListRemoveCaseInsensitive(prodList, removedEntry);
                CyBasic.ListRemoveCaseInsensitive(codeList, removedEntry);
                CyBasic.ListRemoveCaseInsensitive(unusedList, removedEntry);
            }

            // Go through installed entries and add the ones that need to be added. (Have buildable files or component masters)
            IEnumerable<string> added = m_settings.LibraryToInstallerMap.InstalledLibraries;
            ISet<string> addSet = new HashSet<string>(added, StringComparer.OrdinalIgnoreCase);
            addSet.ExceptWith(m_settings.InstalledDefaultDependencies);
            
            foreach (var installedPath in addSet)
            {
                // The factory is fetched again for each new path.
                CyPrjMgmtPrjFactory fact = CyPrjMgmtPrjFactory.GetAppPlugin();

                CyRsltOrErr<CyPrjMgmtProject> libraryResult = fact.GetProjectInstance(installedPath, false);
                // A library that fails to open adds nothing, yet it is still written into the
                // snapshot below and so is never retried.
                if (libraryResult.IsOk)
                {
                   
                    bool addToCodeList = false;
                    // Search "Code", Do we have any files that will compile
                    foreach (CyPrjMgmtFile file in libraryResult.Value.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, true))
                    {
                        if (file.BuildType.IsBuildableFileType)
                        {
                            addToCodeList = true;
                            break;
                        }
                    }

                    // Like the scan-based version, this one avoids adding a path that a list
                    // already holds.
                    if (addToCodeList && !CyBasic.ListContainsStringCaseInsensitive(codeList, installedPath))
                    {
                        codeList.Add(installedPath);
                    }

                    // Search to see if there are component masters
                    ICyComponentManager prjManager = libraryResult.Value as ICyComponentManager;

                    // The component list needs a project that implements ICyComponentManager and
                    // whose library has at least one local component master.
                    if (prjManager != null && prjManager.Library.LocalComponentMasterCount > 0
                        && !CyBasic.ListContainsStringCaseInsensitive(prodList, installedPath))
                    {
                        prodList.Add(installedPath);
                    }

                }    
            }
            
            m_settings.DefaultComponentDependencies = prodList.ToArray();
            m_settings.DefaultCodeDependencies = codeList.ToArray();
            m_settings.DefaultUnusedDependencies = unusedList.ToArray();
            m_settings.InstalledDefaultDependencies = new List<string>(m_settings.LibraryToInstallerMap.InstalledLibraries).ToArray();
        }

        /// <summary>
        /// Starts from the kit install dictionary, adds a SystemDefault entry for every default
        /// library project, and then clears the settings map and refills it from that dictionary.
        /// </summary>
        private static void InitializeInstalledDependencyMap(CyPrjMgmtSettings settings)
        {
            CyAddinManager addinMan = CyAddinManager.GetAppPlugin();
            Dictionary<string, List<CyLibraryToInstallerMap.InstalledLibraryEntry>> kitInstalls = addinMan.KitInstalledDependencies;

            var defaultLibs = GetDefaultLibraryDeps();
            
            foreach (var defaultLibPath in defaultLibs)
            {
                List<CyLibraryToInstallerMap.InstalledLibraryEntry> libInstallerList;
                // A default path that a kit already lists keeps its kit entries and gains the
                // system entry, so its tooltip shows the system text.
                if (!kitInstalls.TryGetValue(defaultLibPath, out libInstallerList))
                {
                    libInstallerList = new List<CyLibraryToInstallerMap.InstalledLibraryEntry>();
                    kitInstalls.Add(defaultLibPath, libInstallerList);
                }
                // For example, a project file Foo.cyprj gives the entry name "Foo".
                string shortName = Path.GetFileNameWithoutExtension(defaultLibPath);
                libInstallerList.Add(new CyLibraryToInstallerMap.InstalledLibraryEntry(shortName, CyLibraryToInstallerMap.InstalledEntryType.SystemDefault));
            }

            // Build it.
            settings.LibraryToInstallerMap.Clear();
            foreach (KeyValuePair<string, List<CyLibraryToInstallerMap.InstalledLibraryEntry>> installedItem in kitInstalls)
            {
                settings.LibraryToInstallerMap.SetPathToApplicationsEntry(installedItem.Key, installedItem.Value);
            }
        }

        /// <summary>
        /// Yields the default projects found in the library folder and in each of its immediate
        /// subfolders, and nothing at all when the folder does not exist.
        /// </summary>
        private static IEnumerable<string> GetDefaultLibraryDeps()
        {
            CyApp app = CyApp.GetCurrentApp();
            CyPathUtil pathUtil = app.PathUtil;
            CyErr error;
            // The error out value is not checked; Directory.Exists alone decides whether the
            // search runs.
            string libraryFolderPath = pathUtil.CreateCanonical(DefaultLibrariesFolder, app.RootMacro.Value, out error);
            if (Directory.Exists(libraryFolderPath))
            {
                foreach (var currentDependency in GetDefaultLibraryDeps(libraryFolderPath))
                {
                    yield return currentDependency;
                }
                foreach (String subFolderPath in Directory.GetDirectories(libraryFolderPath))
                {
                    foreach (var subFolderDependency in GetDefaultLibraryDeps(subFolderPath))
                    {
                        yield return subFolderDependency;
                    }
                }
            }
        }

        private static IEnumerable<string> GetDefaultLibraryDeps(string rootDir)
        {
            // Finds folders directly under rootDir whose names end in .cylib or .cydsn.
            var projectFolders = new List<string>(Directory.GetDirectories(rootDir, string.Format("{0}{1}", '*', ".cylib"), SearchOption.TopDirectoryOnly));
            projectFolders.AddRange(Directory.GetDirectories(rootDir, string.Format("{0}{1}", '*', ".cydsn"), SearchOption.TopDirectoryOnly));
            
            foreach (var folder in projectFolders)
            {
                // The project file is expected to be named after its folder, so the folder
                // Foo.cylib leads to Foo.cylib/Foo.cyprj.
                string projectFileName = Path.ChangeExtension(Path.GetFileName(folder), ".cyprj");
                string projectFilePath = Path.Combine(folder, projectFileName);
                CyErr error;
                bool projectExists = CyFile.Exists(projectFilePath, out error);
                // On an error the problem is reported and this enumeration ends, so any folders
                // after it are not yielded.
                if (!error.IsOk)
                {
                    // This should never really happen, we are searching for folders.
                    bse.ErrorFindingFiles(CyApp.CurrentMsgMgr, error.Message, rootDir);
                    yield break;
                }

                // Folders without the matching project file are skipped without a message.
                if (!projectExists)
                {
                    continue;
                }
                yield return projectFilePath;
            }
        }
        
        #endregion
    }
}
