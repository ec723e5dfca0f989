/*
 * Models a workspace document: the root container of files, folders and projects, stored as an XML
 * workspace file plus a separate per-user data file. Load deserializes the file, Restore builds
 * the object through the protected constructor, and DeserializationCleanup finishes the job by
 * parenting children, loading projects, restoring the current project and rebuilding the code
 * dependency map. That map, m_pvt_dependencies, is shared state: project add and remove, renames,
 * replacements and build ordering all read or update it, while component dependencies live on the
 * projects themselves. Change notifications pass through OnModified, which checks write permission
 * and stays silent while the app plugin's LoadingWorkspace flag is set. User-level settings (build
 * configuration, open documents, their layout, unloaded projects and registered custom data) live
 * in m_customData, and SaveUserData writes them out whenever one of them changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml.Serialization;
using System.Xml;
using System.Diagnostics;
using NorleNo.Common.Db;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Common;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Acts as the root of the item tree: Workspace returns this object, Persister returns this
    /// object, and both UpdateParent and IsLegalParent refuse any parent with an error.
    /// </summary>
    public class CyPrjMgmtWrkspc : CyPrjMgmtBaseContainer, ICyProjectContainer,
        ICyWrkspcFolderContainer, ICyDocument, ICyPrjMgmtPersister
    {
        /// <summary>
        /// These are the two configuration names every workspace offers.
        /// DefaultWorkspaceConfigurations yields them in this order, and LoadUserData falls back to
        /// DebugConfig when a saved configuration matches neither.
        /// </summary>
        public const string DebugConfig = "Debug";
        public const string ReleaseConfig = "Release";

        public const int XmlUnKnownVersionErrId = 9;


        /// Various fields
        private readonly object m_lock = new object();

        /// <summary>
        /// Passed by reference to CyDocumentManager.IsFirstReloadQuery in ShouldBeReloaded, so the
        /// manager keeps its reload-query timestamp here between calls; it starts at
        /// DateTime.MinValue.
        /// </summary>
        [CyNonSerializable]
        private System.DateTime m_reloadQueryTime = System.DateTime.MinValue;
        /// <summary>
        /// Set to true by OnModified(EventArgs) only while no workspace is loading, and cleared by
        /// a Save that completes; pvt_SetModFlag reads and writes it directly without raising
        /// events.
        /// </summary>
        private bool m_isModified;
        /// <summary>
        /// Changed only through the CurrentProject setter, so the old and new projects and the
        /// EventCurrentProjectChanged listeners are notified in a fixed order.
        /// </summary>
        private CyPrjMgmtProject m_currentProject;

        /// <summary>
        /// Code-type dependency map keyed by project virtual name. It holds an entry for loaded
        /// projects and also for unloaded placeholders, because ChangeUnloadedProjStatus adds them
        /// too. The constructors create it, and RefreshFromOther replaces it.
        /// </summary>
        private CyProjectDependencyMap m_pvt_dependencies ;
        /// <summary>
        /// Holds placeholders for projects listed in the workspace file; the constructor fills it,
        /// and LoadProjects drains and re-adds its entries. It also tracks unloaded projects added
        /// or removed later through ChangeUnloadedProjStatus.
        /// </summary>
        private List<CyPrjMgmtProjectUnloaded> m_unloadedProjects;
        /// <summary>
        /// Holds the UTC last-write time of the workspace file as seen at load, save or refresh.
        /// Refresh reloads only when the file on disk is newer than this value, and TimeStamp
        /// exposes it.
        /// </summary>
        private System.DateTime m_lastModifiedTime;

        /// <summary>
        /// Per-user settings written to UserDataFile by SaveUserData and merged in by LoadUserData.
        /// RefreshFromOther replaces this reference with the other workspace's object rather than
        /// copying its contents.
        /// </summary>
        private CyPrjMgmtWrkspcCustomData m_customData;

        /// <summary>
        /// A unique identifier which is generated per workspace.
        /// </summary>
        private Guid m_workspaceID;

        /// <summary>
        /// The version of the application that last saved this workspace
        /// </summary>
        private Version m_appVersionLastSavedWith;
        /// <summary>
        /// A human readable version of the same thing
        /// </summary>
        private string m_appVersionLastSavedWithPretty;

        /// <summary>
        /// If we can't create the user data because it was write protected and the developer
        /// didn't want to check it out, we don't want to ask every time, that's a real pain.
        /// </summary>
        private bool m_keepUserSettingsWriteProtected;

        /// <summary>
        /// During serialization, we want to serialize projects as canonical paths rather than
        /// as paths relative to the workspace
        /// </summary>
        private bool m_serializeAsCanonicalPaths;

        #region Events

        /// <summary>
        /// Private backing delegates for the public events below. The add and remove accessors
        /// change them under a lock, and the On... helpers raise them through CyBasic.RaiseEvent.
        /// </summary>
        private event EventHandler m_modified;
        private event EventHandler m_subStructureModified;

        /// <summary>
        /// This event is static, so one subscription hears project add and remove events from every
        /// workspace. OnEventProjectStatusChanged passes the project's ParentWrkspc as the sender.
        /// </summary>
        private static event EventHandler<CyPrjMgmtPrjStatusEventArgs> m_eventProjectStatusChanged;
        
        private event EventHandler<CyPrjMgmtWrkspcCurPrjChangeEventArgs> m_eventCurrentProjectChanged;
        private event EventHandler m_eventConfigChanged;

        private event EventHandler m_eventSaving;
        private event EventHandler m_eventSaved;

        /// <summary>
        /// The instance event accessors all lock m_lock, the same lock RegisterCustomData uses, so
        /// subscribe and unsubscribe calls on one workspace do not interleave.
        /// </summary>
        public event EventHandler Modified
        {
            add { lock (m_lock) { m_modified += value; } }
            remove { lock (m_lock) { m_modified -= value; } }
        }
        public event EventHandler SubStructureModified
        {
            add { lock (m_lock) { m_subStructureModified += value; } }
            remove { lock (m_lock) { m_subStructureModified -= value; } }
        }
        /// <summary>
        /// The static event cannot use the per-instance m_lock, so it locks the static m_lockObject
        /// declared at the end of the class instead.
        /// </summary>
        public static event EventHandler<CyPrjMgmtPrjStatusEventArgs> EventProjectStatusChanged
        {
            add { lock (m_lockObject) { m_eventProjectStatusChanged += value; } }
            remove { lock (m_lockObject) { m_eventProjectStatusChanged -= value; } }
        }
        public event EventHandler<CyPrjMgmtWrkspcCurPrjChangeEventArgs> EventCurrentProjectChanged
        {
            add { lock (m_lock) { m_eventCurrentProjectChanged += value; } }
            remove { lock (m_lock) { m_eventCurrentProjectChanged -= value; } }
        }
        public event EventHandler EventCurrentConfigChanged
        {
            add { lock (m_lock) { m_eventConfigChanged += value; } }
            remove { lock (m_lock) { m_eventConfigChanged -= value; } }
        }
        public event EventHandler EventSaving
        {
            add { lock (m_lock) { m_eventSaving += value; } }
            remove { lock (m_lock) { m_eventSaving -= value; } }
        }
        public event EventHandler EventSaved
        {
            add { lock (m_lock) { m_eventSaved += value; } }
            remove { lock (m_lock) { m_eventSaved -= value; } }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Component maps are built fresh from each loaded project that implements
        /// ICyComponentManager, keyed by VirtualName. Code maps are a clone of m_pvt_dependencies,
        /// so callers can edit the result and hand it back through SetDependenciesFromMap. Any
        /// other type value returns null.
        /// </summary>
        public CyProjectDependencyMap GetDependencyMapCopy(CyPrjMgmtDependencyType type)
        {
            switch(type)
            {
                case CyPrjMgmtDependencyType.Component:
                    CyProjectDependencyMap map = new CyProjectDependencyMap(CyPrjMgmtDependencyType.Component);
                    foreach (CyPrjMgmtProject project in AllProjects)
                    {
                        ICyComponentManager componentProj = project as ICyComponentManager;
                        if (componentProj != null)
                        {           
                            map.AddProject(project.VirtualName, componentProj.GetDependencyListCopy());
                        }
                    }
                    return map;
                case CyPrjMgmtDependencyType.Code:
                    return m_pvt_dependencies.Clone();
            }
            return null;
            
        }

        /// <summary>
        /// The public entry point always passes modified=true, so a code-map change must first pass
        /// the permission check in OnModified().
        /// </summary>
        public bool SetDependenciesFromMap(CyProjectDependencyMap map)
        {
            return SetDependenciesFromMap(map, true);
        }

        /// <summary>
        /// The code path acts only when the incoming map differs from the current one. With
        /// modified true, OnModified() must succeed before CopyDependenciesForMyProjects runs. With
        /// modified false, the &amp;&amp; short-circuits past OnModified and the map is copied
        /// without marking the workspace changed. ReplaceProject uses that when a name is
        /// unchanged.
        /// </summary>
        private bool SetDependenciesFromMap(CyProjectDependencyMap map, bool modified)
        {
            bool pass = true;
            if (map.DependencyType == CyPrjMgmtDependencyType.Code)
            {
                if (!m_pvt_dependencies.ProjectDependenciesHaveSameContentsAs(map))
                {
                    pass = (!modified || OnModified()) &&
                        m_pvt_dependencies.CopyDependenciesForMyProjects(map).IsOk;                    
                }
            }
            else
            {
                // Component maps are pushed project by project, for every CyPrjMgmtDependencySet
                // value. Failures are combined with &=, so one bad set does not stop the rest from
                // being applied, but the method still returns false.
                foreach (CyPrjMgmtProject project in AllProjects)
                {
                    ICyComponentManager componentProj = project as ICyComponentManager;
                    if (componentProj != null)
                    {
                        foreach (CyPrjMgmtDependencySet set in Enum.GetValues(typeof(CyPrjMgmtDependencySet)))
                        {                                                        
                            IEnumerable<string> componets;
                            pass &= map.GetDependencies(project.VirtualName, (CyPrjMgmtDependencySetFlags)set, out componets).IsOk;
                            pass &= componentProj.SetComponentDependencies(set, componets,false).IsOk;
                        }
                    }
                }
                              
            }
            // DependenciesChanged fires on every success, including the code case where the maps
            // already matched and nothing was copied.
            if (pass)
            {                
                CyPrjMgr.GetAppPlugin().DependenciesChanged(this);
            }
            return pass;
        }

        /// <summary>
        /// Returns false at the first component project whose CheckForCircularDependencies reports
        /// an error; projects that are not component managers are ignored.
        /// </summary>
        private bool AssertNoComponentCircularDependencies()
        {            
            foreach (CyPrjMgmtProject project in AllProjects)
            {
                ICyComponentManager componentProj = project as ICyComponentManager;
                if (componentProj != null)
                {
                    if (componentProj.CheckForCircularDependencies().IsNotOk)
                    {
                        return false;
                    }
                }                
            }
            return true;            
        }

        public bool SetDependenciesFromWorkspace(CyPrjMgmtWrkspc other)
        {
            // Reads the other workspace's private code map directly and goes through the
            // modified=true path, so the permission check applies.
            return SetDependenciesFromMap(other.m_pvt_dependencies);            
        }

        public Version AppVersionLastSavedWith { get { return m_appVersionLastSavedWith; } }
        public string AppVersionLastSavedWithPretty { get { return m_appVersionLastSavedWithPretty; } }

        /// <summary>
        /// Stores the machine-comparable version and its display text together, so a failed Save
        /// can restore both as a pair.
        /// </summary>
        private void SetAppVersionLastSavedWith(Version version, string prettyVersion)
        {
            m_appVersionLastSavedWith = version;
            m_appVersionLastSavedWithPretty = prettyVersion;
        }

        /// <summary>Checks if the workspace has been modified since it was last saved.</summary>
        /// <returns><c>true</c> if it has been modified; <c>false</c> otherwise.</returns>
        public bool IsModified { get { return m_isModified; } }
        
        /// <summary>
        /// OnModified() runs before the map is touched, so a permission denial returns an error
        /// with the dependency map unchanged. Note that a denial also makes OnModified reload the
        /// workspace from disk.
        /// </summary>
        public CyErr AddCodeDependency(string project, string dependency)
        {
            if(!OnModified())
            {
                return new CyErr("Unable to modify workspace");
            }
            
            return m_pvt_dependencies.AddDependency(project, dependency);
        }

        /// <summary>
        /// Uses the same permission-first order as AddCodeDependency; the map's own error is
        /// returned when the dependency cannot be removed.
        /// </summary>
        public CyErr RemoveCodeDependency(string project, string dependency)
        {
            if (!OnModified())
            {
                return new CyErr("Unable to modify workspace");
            }

            return m_pvt_dependencies.RemoveDependency(project, dependency);
        }

        /// <summary>
        /// Always false for workspaces; SaveAs below also returns an error and GetSaveAsInfo
        /// throws.
        /// </summary>
        public bool IsSaveAsMenuItemCurrentlyValid { get { return false; } }

        public Guid WorkspaceID
        {
            get { return m_workspaceID; }
            private set { m_workspaceID = value; }
        }

        /// <summary>
        /// A workspace sits above projects, so it reports no owning project.
        /// </summary>
        public override CyPrjMgmtProject Project { get { return null; } }

        public override int SortPriority { get { return 0; } }

        public override bool CanCopy { get { return false; } }

        public override bool CanCut { get { return false; } }

        /// <summary>
        /// The value lives in the user settings, so the build configuration is per user rather than
        /// stored in the workspace file.
        /// </summary>
        public string CurrentConfig
        {
            get { return m_customData.BuildConfiguration; }
            set
            {
                // A non-empty value must match an entry of WorkspaceConfigurations under
                // CyBasic.StringEqual, and the stored text is taken from the list rather than from
                // the caller. A value that matches nothing is ignored silently. A null or empty
                // value skips this check and can clear the setting.
                if (!String.IsNullOrEmpty(value))
                {
                    bool pass = false;
                    foreach (string possibleValue in WorkspaceConfigurations)
                    {
                        if (CyBasic.StringEqual(possibleValue, value))
                        {
                            value = possibleValue;
                            pass = true;
                            break;
                        }
                    }
                    if (!pass)
                    {
                        return;
                    }
                }
                //Fire this event because is some tools care about the difference between the default config when
                //no selection has been made, but now that we've continued it's important they know that the default
                //mode has been replaced by an explicit mode.  One example: the pinouts dialog in editors will only
                //start creating classes after a selection is made, but until then it will appear blank.              
                if (!String.Equals(m_customData.BuildConfiguration, value))
                {                    
                    // The configuration-changed event is raised before SaveUserData, so listeners
                    // see the new configuration even if writing the user file fails.
                    m_customData.BuildConfiguration = value;
                    OnCurrentConfigChanged(EventArgs.Empty);
                    SaveUserData();
                }
            }
        }


        /// <summary>
        /// Gets the list of workspace configuration.
        /// </summary>
        public IEnumerable<string> WorkspaceConfigurations
        {
            get
            {
                return DefaultWorkspaceConfigurations;
            }
        }

        /// <summary>
        /// This is an iterator, so each enumeration yields the two names afresh in the order Debug,
        /// then Release.
        /// </summary>
        public static IEnumerable<string> DefaultWorkspaceConfigurations
        {
            get
            {
                yield return DebugConfig;
                yield return ReleaseConfig;
            }
        }

        /// <summary>
        /// A list of all projects that are either contained in this workspace or contained in subfolders
        /// i.e. this recurses to all contained folders
        /// </summary>
        public List<CyPrjMgmtProject> AllProjects
        {
            // A new list is built on each call. It walks folders recursively and drops unloaded
            // placeholders, so it counts only loaded projects.
            get
            {
                CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();

                List<CyPrjMgmtProject> projects = new List<CyPrjMgmtProject>();
                foreach (CyPrjMgmtProject proj in AllItems<CyPrjMgmtProject>(SearchOption.AllDirectories))
                {
                    if (!(proj is CyPrjMgmtProjectUnloaded))
                    {
                        projects.Add(proj);
                    }
                }
                
                return projects;
            }
        }

        /// <summary>
        /// This is a lazy iterator over AllProjects, so every enumeration walks the item tree
        /// again.
        /// </summary>
        public IEnumerable<string> AllProjectsAsStrings
        {
            get
            {
                foreach (CyPrjMgmtProject proj in AllProjects)
                {
                    yield return proj.VirtualName;
                }
            }
        }

        /// <summary>
        /// This counts entries in the code dependency map, which also holds unloaded placeholders.
        /// It can therefore be larger than AllProjects.Count.
        /// </summary>
        public int ProjectCount
        {
            get
            {
                return m_pvt_dependencies.Count;
            }
        }

        public CyPrjMgmtProject CurrentProject
        {
            get
            {
                return m_currentProject;
            }
            // The old project is told it is no longer current before the field changes, and the
            // new one is told after. The workspace events come last. There is no same-value check,
            // so assigning the current project again re-fires everything and marks the workspace
            // modified. OnModified(EventArgs) is used here, which skips the permission check.
            set
            {
                CyPrjMgmtProject oldProject = m_currentProject;
                if (oldProject != null)
                {
                    oldProject.OnCurrentProject(new CyPrjMgmtCurrentPrjChangedArgs(false));
                }
                m_currentProject = value;
                if (m_currentProject != null)
                {
                    m_currentProject.OnCurrentProject(new CyPrjMgmtCurrentPrjChangedArgs(true));
                }
                OnCurrentProjectChanged(new CyPrjMgmtWrkspcCurPrjChangeEventArgs(oldProject, value));
                OnModified(EventArgs.Empty);
                OnSubStructureModified(EventArgs.Empty);
            }
        }

        /// <summary>
        /// The user data file is the workspace canonical name with CyPrjMgr.UserFileExt appended,
        /// so it sits beside the workspace file.
        /// </summary>
        internal string UserDataFile
        {
            get
            {
                return CreateUserDataFile(this.CanonicalName);
            }
        }

        private static string CreateUserDataFile(CyAbsPath wkspCanonicalName)
        {
            return wkspCanonicalName + CyPrjMgr.UserFileExt;
        }

        /// <summary>
        /// Gives raw access to the modified flag; setting it raises neither Modified nor any
        /// permission check.
        /// </summary>
        public bool pvt_SetModFlag
        {
            get
            {
                return m_isModified;
            }
            set
            {
                m_isModified = value;
            }
        }
        #endregion

        #region Serialized Data
        
        /// <summary>
        /// Converts the persistent names written by SaveOpenDocs back to canonical paths, relative
        /// to the workspace directory. Empty entries are skipped, and conversion errors are not
        /// checked; the returned list is a new copy.
        /// </summary>
        internal List<string> PreviouslyOpenDocs
        {
            get
            {
                CyApp app = CyApp.GetCurrentApp();
                CyPathUtil pathUtil = app.PathUtil;
                List<string> openDocs = new List<string>();
                foreach (string canonicalName in m_customData.OpenDocs)
                {
                    if (!String.IsNullOrEmpty(canonicalName))
                    {
                        CyErr errs;
                        //we just should have written this out in canonical form, no dependency besides here
                        //if nothing is known, we get back the original canonical name
                        string canonical = pathUtil.CreateCanonical(canonicalName, this.VirtualDirectoryName,
                            out errs);
                        openDocs.Add(canonical);
                    }
                }
                return openDocs;
            }
        }

        internal XmlDocument PreviouslyOpenDocsLayout
        {
            get
            {
                return m_customData.OpenDocsLayout;
            }
        }

        #endregion //Serialized Data

        #region Load/Create/Save

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "parent")]
        public static CyRsltOrErr<CyPrjMgmtWrkspc> Restore(ICyBaseContainer parent, CyPrjMgmtWorkspaceSerialize serializedData)
        {
            // Construction and cleanup are split because the constructor cannot report failure. If
            // DeserializationCleanup fails, the half-built workspace is disposed and only the
            // error is returned. The parent argument is not used, as the SuppressMessage attribute
            // records.
            CyRsltOrErr<CyPrjMgmtWrkspc> result = new CyRsltOrErr<CyPrjMgmtWrkspc>(new CyPrjMgmtWrkspc(serializedData));
            if (result.IsOk)
            {
                CyPrjMgmtWrkspc wspc = result.Value;
                //Fixup continues the rest of the restore on this constructed object.
                //If it fails we'll just throw away the object when we finally bail    
                CyErr errors = wspc.DeserializationCleanup(serializedData);
                if (errors.IsNotOk)
                {
                    wspc.Dispose();
                    return new CyRsltOrErr<CyPrjMgmtWrkspc>(errors);
                }
            }
            return result;
        }

        /// <summary>
        /// The constructor creates the custom data and an empty code map first, then restores
        /// files, then folders, then turns project paths into unloaded placeholders. Reading
        /// dependencies and setting parents are left to DeserializationCleanup.
        /// </summary>
        protected CyPrjMgmtWrkspc(CyPrjMgmtWorkspaceSerialize serializedData) :
            base(serializedData.CanonicalFileAbsPath, serializedData)
        {
            m_customData = new CyPrjMgmtWrkspcCustomData();
            m_pvt_dependencies = new CyProjectDependencyMap(CyPrjMgmtDependencyType.Code); 
            //note: dependency deserialization has been moved to the cleanup routine because it requires access to the fileset before we can continue from here
            this.WorkspaceID = serializedData.WorkspaceID;
            m_appVersionLastSavedWith = serializedData.AppVersionLastSavedWith;
            m_appVersionLastSavedWithPretty = serializedData.AppVersionLastSavedWithPretty;
            string curdir = VirtualDirectoryName;

            // deserialize the files
            foreach (CyPrjMgmtFileSerialize fileSer in serializedData.Files)
            {
                // A file that fails to restore is skipped without any report, and the rest of the
                // workspace still loads.
                CyRsltOrErr<CyPrjMgmtFile>file = CyPrjMgmtXmlSerializationTools.RestoreObject<CyPrjMgmtFile>(this, fileSer);
                if(file.IsOk)
                {
                    AddItem(file.Value, false, false);
                }
            }

            //deserialize the workspace folders
            foreach (CyPrjMgmtWkspFolderSerialize folderSer in serializedData.Folders)
            {
                CyRsltOrErr<CyPrjMgmtWrkspcFolder> folder = CyPrjMgmtXmlSerializationTools.RestoreObject<CyPrjMgmtWrkspcFolder>(this, folderSer);
                if (folder.IsOk)
                {
                    // Folders are added straight to Items, not through AddItem, so no item-changed
                    // handling runs for them here.
                    Items.Add(folder.Value);
                }
            }            

            //Load projects (but don't deep load them)
            m_unloadedProjects = new System.Collections.Generic.List<CyPrjMgmtProjectUnloaded>();
            foreach (string project in serializedData.Projects)
            {
                CyErr errors;
                // Each saved project path is made canonical relative to the workspace directory.
                // The conversion error is not checked before CyAbsPath.Convert(...).Value is read.
                string prjpath = NorleNo.Common.Base.CyApp.Current.PathUtil.CreateCanonical(project,
                    curdir, out errors);
                CyAbsPath canonicalPrjName = CyAbsPath.Convert(prjpath).Value;
                //Let's verify the legality of loading this project, primarily we want to verify the directory structure
                //matches the saved name, and if we enforce unique project names later, we'll keep the first project
                //that matches our required name, and disallow this project.
                CyErr projErr = CyPrjMgmtPrjFactory.IsValidProjectPath(canonicalPrjName.ToString());
                // Only projects whose path passes IsValidProjectPath become placeholders. Others
                // are reported through prj.InvalidProjectDirectoryStructure and dropped, so they
                // never reach LoadProjects.
                if (projErr.IsOk)
                {
                    m_unloadedProjects.Add(new CyPrjMgmtProjectUnloaded(canonicalPrjName));
                }
                else
                {
                    prj.InvalidProjectDirectoryStructure(CyApp.GetCurrentApp().MessageManager, projErr.Message);
                }
            }
        }

        /// <summary>
        /// This constructor makes a brand-new workspace. It gets a fresh GUID and the current
        /// application's version stamp. Its default last-modified time is older than any real file
        /// time, so the first Refresh reloads.
        /// </summary>
        public CyPrjMgmtWrkspc(CyAbsPath canonicalName) : base(canonicalName)
        {
            m_lastModifiedTime = new DateTime();
            m_currentProject = null;
            m_unloadedProjects = new List<CyPrjMgmtProjectUnloaded>();
            m_customData = new CyPrjMgmtWrkspcCustomData();            
            m_pvt_dependencies = new CyProjectDependencyMap(CyPrjMgmtDependencyType.Code);
            m_workspaceID = Guid.NewGuid();
            SetAppVersionLastSavedWith(CyApp.AssemblyInformationalVersionClass, CyApp.GetCurrentApp().AppVersionText.Trim());
        }          

        /// <summary>
        /// For a workspace named Demo.cywrk, the display name is Demo.
        /// </summary>
        protected override string CalcDisplayName()
        {
            return this.CanonicalName.FileNameWithoutExtension;
        }

        /// <summary>
        /// Uses OnModified() rather than the EventArgs overload, so a rename goes through the same
        /// permission check as any other edit.
        /// </summary>
        protected override void OnNamesChanged(CyAbsPath oldCanonicalName, CyAbsPath newCanonicalName)
        {
            base.OnNamesChanged(oldCanonicalName, newCanonicalName);
            OnModified();       
        }

        protected override void OnRenamed(CyAbsPath oldCanonicalName, CyAbsPath newCanonicalName)
        {
            // CyPrjMgr is told the old and new names before the base class finishes the rename.
            CyPrjMgr.WrkpscNameChanged(oldCanonicalName.ToString(), newCanonicalName.ToString());
            base.OnRenamed(oldCanonicalName, newCanonicalName);            
        }

        /// <summary>
        /// The map is re-keyed from the old canonical name string to the project's current virtual
        /// name, so its dependencies survive the rename.
        /// </summary>
        internal void ProjectRenamed(CyPrjMgmtProject project, CyAbsPath oldProjNames)
        {
            m_pvt_dependencies.RenameProject(oldProjNames.ToString(), project.VirtualName);
            OnModified();
        }

        /// <summary>
        /// The new file name is the display name plus ".cywrk". For example, "Main" gives a target
        /// of Main.cywrk in the same directory.
        /// </summary>
        protected override CyRsltOrErr<Tuple<ICyRenameAction, CyAbsPath>> CreateRenameActionForSelf(string newDisplayName)
        {
            CyRsltOrErr<CyPrjMgmtItem.CyRenameAction> actionOrErr =
                CyPrjMgmtItem.CyRenameAction.Create(this.CanonicalName, (newDisplayName + ".cywrk"), this);
            if(!actionOrErr.IsNotOk)
            {
                return new CyRsltOrErr<Tuple<ICyRenameAction, CyAbsPath>>(Tuple.Create((ICyRenameAction)actionOrErr.Value, actionOrErr.Value.NewCanonicalName));
            }
            return new CyRsltOrErr<Tuple<ICyRenameAction, CyAbsPath>>(actionOrErr.Error);
        }

        /// <summary>
        /// When a user data file exists, a second rename action moves it along with the workspace.
        /// For example, Demo.cywrk plus UserFileExt becomes Main.cywrk plus UserFileExt. The old
        /// path is added to alreadyProcessedFiles before the base class builds its own actions.
        /// </summary>
        protected override CyErr CreateAdditionalRenameActions(string newDisplayName, CyAbsPath newCanonicalName, List<ICyRenameAction> actions, HashSet<CyPrjMgmtItem> alreadyProcessedItems, HashSet<CyAbsPath> alreadyProcessedFiles, CyRenameOptionFilesBehavior renameOptionalFiles)
        {
            CyErr errors;
            if (CyFile.Exists(this.UserDataFile, out errors))
            {
                string newUserFile = Path.GetFileName(CreateUserDataFile(newCanonicalName));
                CyAbsPath oldCanonicalName = CyAbsPath.Convert(this.UserDataFile).Value;
                var actionOrErr = 
                    CyPrjMgmtItem.CyRenameAction.Create(oldCanonicalName, newUserFile, this.CanonicalName.DirectoryName, newCanonicalName.DirectoryName);
                if (actionOrErr.IsNotOk)
                {
                    return actionOrErr.Error;
                }
                actions.Add(actionOrErr.Value);
                alreadyProcessedFiles.Add(oldCanonicalName);
            }
            errors = base.CreateAdditionalRenameActions(newDisplayName, newCanonicalName, actions, alreadyProcessedItems,
                                       alreadyProcessedFiles, renameOptionalFiles);            
            return errors;
        }

        internal override IXmlSerializable CreateSerializationObject()
        {
            return new CyPrjMgmtWorkspaceSerialize(this);
        }

        /// <summary>
        /// Same as Load, but with useFactory false, so LoadProjects does not create projects
        /// through the factory.
        /// </summary>
        public static CyRsltOrErr<CyPrjMgmtWrkspc> LoadCopy(string canonicalName)
        {
            return Load(canonicalName, false);
        }

        /// <summary>
        /// While LoadingWorkspace is true, OnModified, the project and configuration events and
        /// SaveUserData all stay quiet. This covers LoadUserData too, so the user settings applied
        /// during load neither mark the workspace dirty nor rewrite the user file.
        /// </summary>
        public static CyRsltOrErr<CyPrjMgmtWrkspc> Load(string canonicalName, bool useFactory=true)
        {
            CyPrjMgr plugin = CyPrjMgr.GetAppPlugin();
            plugin.LoadingWorkspace = true;
            CyErr errors;
            CyPrjMgmtWrkspc workspace = null;
            // Note: suspend dist tickets here because this is an important op that shouldn't be interrupted
            // and it's called from lots of places
            using (NorleNo.Common.Base.CyApp.GetCurrentApp().RfrMgr.SuspendDistributeTkts("Loading workspace " + canonicalName))
            {
                var rslt = CyPrjMgmtXmlSerializationTools.DeserializeWorkspace(canonicalName);                

                if (rslt.IsOk)
                {
                    //if the workspace cooperates, it will restore the projects from the serialized data                
                    string canonicalPath = Path.GetDirectoryName(canonicalName);
                    // The flag travels on the serialized data, because Restore reaches
                    // DeserializationCleanup and LoadProjects only through that object.
                    rslt.Value.DeserializeProjectsUsingFactory = useFactory;
                    CyRsltOrErr<CyPrjMgmtWrkspc> rslt2 = CyPrjMgmtXmlSerializationTools.RestoreObject<CyPrjMgmtWrkspc>(null, rslt.Value);
                    if (rslt2.IsOk)
                    {
                        workspace = rslt2.Value;
                        DateTime dt;
                        // The user data is loaded only after the file time has been read. If the
                        // time cannot be read, that error replaces success and the restored
                        // workspace is discarded.
                        errors = CyFile.GetLastWriteTimeUtc(workspace.VirtualName, out dt);
                        if (errors.IsOk)
                        {
                            workspace.m_lastModifiedTime = dt;
                            workspace.LoadUserData();
                        }
                    }
                    else
                    {
                        errors = rslt2.Error;
                    }
                }
                else
                {
                    errors = rslt.Error;
                }
            }
            plugin.LoadingWorkspace = false;
            
            if (!errors.IsOk)
            {
                return new CyRsltOrErr<CyPrjMgmtWrkspc>(errors);
            }
            
            return new CyRsltOrErr<CyPrjMgmtWrkspc>(workspace);
        }

        /// <summary>
        /// Deserializes only the XML and builds no workspace object. The LoadingWorkspace flag is
        /// set just for the duration of the call.
        /// </summary>
        internal static CyRsltOrErr<CyPrjMgmtWorkspaceSerialize> LoadDeserializeOnly(string canonicalName)
        {
            CyPrjMgr plugin = CyPrjMgr.GetAppPlugin();
            plugin.LoadingWorkspace = true;
            var rslt = CyPrjMgmtXmlSerializationTools.DeserializeWorkspace(canonicalName);
            plugin.LoadingWorkspace = false;
            return rslt;
        }
        
        /// <summary>
        /// A missing user file leaves the defaults from the constructor in place. A load error
        /// resets the settings to fresh defaults, reports the failure and stops. Otherwise the
        /// loaded settings are normalized, merged, and used to unload the projects the user had
        /// unloaded.
        /// </summary>
        private void LoadUserData()
        {
            //The anchor is just the directory containing the workspace
            CyAbsPath anchor = this.DirectoryName;
            CyApp app = CyApp.GetCurrentApp();
            CyErr errors;
            string pathName = UserDataFile;
            if (!File.Exists(pathName))
            {
                //no user data, we won't load anything.  The constructed data should work fine.
                return;
            }
            CyPrjMgmtWrkspcCustomData customData = (CyPrjMgmtWrkspcCustomData)CyCustomData.Load(
                pathName, anchor, out errors);
            if (m_customData == null || errors.IsNotOk)
            {
                //If the customdata is missing, we'll use the default custom data (which is set in the constructor before we call here)
                m_customData = new CyPrjMgmtWrkspcCustomData();
                prj.FailedToLoadWrkspcUserData(app.MessageManager, this.DisplayName);
                return;
            }
            //The loaded custom data contains six possibilities on configuration
            //1) it's the same as the the default config
            //2) it was set to an explicit config, the workspace still contains that config
            //3) it was set to an explicit config, the workspace doesn't contain that config
            //4) it was set to an explicit config, expect there are no configs in this workspace
            //(which should never happen, but it's not impossible to edit the XML to get there)
            //5) it was set to not be there, a config has been added to the workspace
            //6) it was set to not be there, no config has been added to the workspace

            //either way if there is a set config, the workspace should use that, except in cases
            //where the set config is renamed it, can use the default (case 3, 6) or when the
            //set config no longer exists, it too can take the default.  But if
            //the config is invalid, it's just set it to the default and hope for the best
            if(customData.IsConfigurationSet)
            {
                string unsetConfiguration = DebugConfig;
                foreach (string config in this.WorkspaceConfigurations)
                {   
                    if(String.Equals(customData.BuildConfiguration, config))
                    {
                        unsetConfiguration = config;
                        break;
                    }
                }
                customData.BuildConfiguration = unsetConfiguration;
            }
            //merge in the custom data loaded here
            m_customData.MergeData(customData);            
            m_customData.CanonicalAnchor = VirtualDirectoryName;
            foreach (string rawUnloadedProj in m_customData.UnloadedProjects)
            {
                CyPathUtil pathUtil = app.PathUtil;
                string canonicalUnloadedProj = pathUtil.CreateCanonical(rawUnloadedProj, this.VirtualDirectoryName, out errors);
                // The first unloaded-project path that cannot be made canonical ends the loop, and
                // any later entries stay loaded.
                if(errors.IsNotOk)
                {
                    return;
                }
                CyPrjMgmtProject currentProj = this.FindItemByCanonicalName<CyPrjMgmtProject>(CyAbsPath.Convert(canonicalUnloadedProj).Value, false);
                if (currentProj != null)
                {
                    currentProj.Unload();
                }
            }            
        }
       
        #endregion

        #region Structural Manipulations

        /// <summary>
        /// Resolves the dependency names to project instances through the factory. Names the
        /// factory cannot resolve are skipped. On a map error the list is empty and errors holds
        /// the cause.
        /// </summary>
        public List<CyPrjMgmtProject> GetCodeDependencyProjects(CyPrjMgmtProject projectToLookUp, 
            CyPrjMgmtDependencySetFlags dependencySets, out CyErr errors)
        {
            return GetCodeDependencyProjects(projectToLookUp.VirtualName, dependencySets, out errors);
        }

        private List<CyPrjMgmtProject> GetCodeDependencyProjects(string projectToLookUp,
         CyPrjMgmtDependencySetFlags dependencySets, out CyErr errors)
        {
            CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();

            List<CyPrjMgmtProject> projects = new List<CyPrjMgmtProject>();
            var dependencies = GetCodeDependencies(projectToLookUp, dependencySets, out errors);
            if (errors.IsNotOk)
            {
                return projects;
            }
            foreach (string depName in dependencies)
            {  
                CyRsltOrErr<CyPrjMgmtProject> depProj = factory.GetProjectInstance(depName, false);
                if (depProj.IsOk)
                {
                    projects.Add(depProj.Value);
                }
            }
            return projects;

        }

        /// <summary>
        /// The lookup is answered entirely by the code map; dependencySets picks which sets (for
        /// example User or System) are combined.
        /// </summary>
        public IEnumerable<string> GetCodeDependencies(string project, CyPrjMgmtDependencySetFlags dependencySets, out CyErr errors)
        {
            IEnumerable<string> dependencies;
            errors = m_pvt_dependencies.GetDependencies(project, dependencySets, out dependencies);
            return dependencies;
        }
        
        /// <summary>
        /// A project counts as contained only if the code map has its name and no unloaded
        /// placeholder with the same canonical name is in the tree. So a project that is present
        /// only in unloaded form returns false here.
        /// </summary>
        public bool ContainsProject(CyPrjMgmtProject proj)
        {            
            return m_pvt_dependencies.ContainsProject(proj.VirtualName) && null == 
                this.FindItemByCanonicalName<CyPrjMgmtProjectUnloaded>(proj.CanonicalName, false);
        }

        #endregion

        #region Misc. Helpers/Wrappers that need to break the serialization barrier from internal to external calls

        /// <summary>
        /// Registration and the user-file write happen under the same lock the event accessors use,
        /// so each registered object is saved immediately.
        /// </summary>
        public void RegisterCustomData(Guid dataGuid, ICyCustomData data)
        {
            lock (m_lock)
            {
                m_customData.RegisterCustomData(dataGuid, data);
                SaveUserData();
            }
        }

        public ICyCustomData GetCustomData(Guid dataGuid)
        {
            return m_customData.GetCustomData(dataGuid);
        }        

        #endregion Data

        #region Dependency List Modifiers

        //This list is used during serialization
        internal IList<KeyValuePair<string, IList<string>>> GetIgnoredSystemDepsList()
        {
            List<KeyValuePair<string, IList<string>>> ignoredDeps = 
                new List<KeyValuePair<string,IList<string>>>();
            CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
            CyAbsPath anchor = DirectoryName;
            foreach (string projName in m_pvt_dependencies.AllProjects)
            {
                IEnumerable<string> systemDefaults = CyPrjMgr.GetDefaultDependencies(projName,
                    CyPrjMgmtDependencySet.System, CyPrjMgmtDependencyTypeFlags.Code);
                // The set ignores case, so ExceptWith removes defaults regardless of how their
                // names are spelled in the map.
                HashSet<string> systemDefaultsSet = new HashSet<string>(systemDefaults, StringComparer.OrdinalIgnoreCase);
                IEnumerable<string> systemDeps;
                m_pvt_dependencies.GetDependencies(projName, CyPrjMgmtDependencySetFlags.System, out systemDeps);
                //what we'd like to do is serialize only the differences in the default settings
                systemDefaultsSet.ExceptWith(systemDeps);                
                // Keys are project paths relative to the workspace directory, matching what
                // DeserializationCleanup looks up first. The Convert results are read without
                // checking IsOk.
                CyRsltOrErr<CyAbsPath> absOrErr = CyAbsPath.Convert(projName);
                CyAbsPath absPath = absOrErr.Value;

                CyRsltOrErr<CyPerPath> pathOrErr = CyPerPath.Convert(absPath, anchor);
                CyPerPath pathName = pathOrErr.Value;


                List<string> persistentRemovedSystems = new List<string>();
                foreach (string sysName in systemDefaultsSet)
                {
                    persistentRemovedSystems.Add(
                        pathUtil.CreatePersistent(sysName, VirtualDirectoryName));
                }

                ignoredDeps.Add(new KeyValuePair<string, IList<string>>(pathName.ToString(), persistentRemovedSystems));
            }
            return ignoredDeps;
        }

        /// <summary>
        /// Collects each project's User-set dependencies as persistent names relative to the
        /// workspace directory, keyed the same way as GetIgnoredSystemDepsList.
        /// DeserializationCleanup reads them back as UserDeps.
        /// </summary>
        internal IList<KeyValuePair<string,IList<string>>> GetDependencyList()
        {            
            IList<KeyValuePair<string, IList<string>>> deps = new List<KeyValuePair<string, IList<string>>>();
            CyAbsPath anchor = DirectoryName;
            foreach (string projName in m_pvt_dependencies.AllProjects)
            {
                CyRsltOrErr<CyAbsPath> absOrErr = CyAbsPath.Convert(projName);
                CyAbsPath absPath = absOrErr.Value;

                CyRsltOrErr<CyPerPath> pathOrErr = CyPerPath.Convert(absPath, anchor);
                CyPerPath pathName = pathOrErr.Value;

                IList<string> persistentDepNames = new List<string>();

                IEnumerable<string> depNames;
                m_pvt_dependencies.GetDependencies(projName, CyPrjMgmtDependencySetFlags.User, out depNames);
                foreach (string depName in depNames)
                {
                    persistentDepNames.Add(CyPrjMgr.GetPersistentDependencyName(
                        depName, this.VirtualDirectoryName));
                }
                deps.Add(new KeyValuePair<string, IList<string>>(pathName.ToString(), persistentDepNames));
            }
            return deps;
        }

        #endregion
               
        /// <summary>
        /// Does nothing while a workspace is loading; otherwise it sets the modified flag and
        /// raises Modified. Unlike OnModified(), it never checks permission.
        /// </summary>
        protected virtual void OnModified(EventArgs e)
        {
            CyPrjMgr plugin = CyPrjMgr.GetAppPlugin();
            if (!plugin.LoadingWorkspace)
            {
                m_isModified = true;
                CyBasic.RaiseEvent(m_modified,this, e);
            }
        }

        protected virtual void OnSubStructureModified(EventArgs e)
        {
            CyBasic.RaiseEvent(m_subStructureModified, this, e);
        }

        /// <summary>
        /// The sender is the project's own ParentWrkspc, because this static raiser has no instance
        /// to pass.
        /// </summary>
        private static void OnEventProjectStatusChanged(CyPrjMgmtPrjStatusEventArgs e)
        {
            CyBasic.RaiseEvent(m_eventProjectStatusChanged, e.Project.ParentWrkspc, e);
        }

        /// <summary>
        /// This is a depth-first post-order walk. A project's dependencies (all sets from the map
        /// plus MiscPrjDependencies) are limited to loaded project names, with the project itself
        /// removed. Each one is walked first, and then the project is appended unless the list
        /// already holds it, compared without case. For example, if A depends on B and B depends on
        /// C, the walk gives C, B, A.
        /// </summary>
        private CyErr SetupBuildListHelper(CyPrjMgmtProject project, CyProjectDependencyMap dependencies, List<string> buildList)
        {
            CyErr errors = CyErr.Ok;
            CyRsltOrErr<ISet<string>> rslt = dependencies.GetDependencySet(project.VirtualName, CyPrjMgmtDependencySetFlags.All);
            if (rslt.IsNotOk)
            {
                return rslt.Error;
            }
            ISet<string> dependentPrjNames = rslt.Value;
            dependentPrjNames.UnionWith(project.MiscPrjDependencies());
            // The intersection drops names that are not loaded projects, such as unloaded
            // placeholders or libraries, so they never enter the build list.
            dependentPrjNames.IntersectWith(AllProjectsAsStrings);
            dependentPrjNames.Remove(project.VirtualName);
            
            CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();
            
            // There is no visited check before recursing, so a dependency shared by several
            // projects is walked again each time. Errors from the recursive calls are ignored;
            // only this project's own map lookup error is returned.
            foreach (string depName in dependentPrjNames)
            {                
                CyRsltOrErr<CyPrjMgmtProject> depOrErr = factory.GetProjectInstance(depName, false);
                if (depOrErr.IsOk && depOrErr.Value != null && dependencies != null)
                {
                    SetupBuildListHelper(depOrErr.Value, dependencies, buildList);
                }
            }
            if(!buildList.ListContainsStringCaseInsensitive(project.VirtualName))
            {
                buildList.Add(project.VirtualName);
            }
            return errors;
        }

        //some of this is duplicated in the CyPrjMgmtBuildLauncher.
        public List<string> GetBuildOrder()
        {
            return GetBuildOrder(m_pvt_dependencies);
        }

        /// <summary>
        /// Loaded projects are sorted by GetProjectBuildPriority, then walked in that order.
        /// Priority decides which roots are walked first, but any project's dependencies still come
        /// before it. List.Sort is not stable, so projects with equal priority may come out in any
        /// order.
        /// </summary>
        public List<string> GetBuildOrder(CyProjectDependencyMap dependencies)
        {
            var buildList = new List<string>();

            // Sort the projects into a reasonable build order
            var sortedProjects = new List<CyPrjMgmtProject>(AllProjects);
            // The priority is recomputed on every comparison, so GuessVariation, and the .cyfit
            // read inside it, can run many times per sort.
            sortedProjects.Sort((p1, p2) => GetProjectBuildPriority(p1).CompareTo(GetProjectBuildPriority(p2)));

            foreach (var cywproj in sortedProjects)
            {
                SetupBuildListHelper(cywproj, dependencies, buildList);
            }
            return buildList;
        }

        /// <summary>
        /// Lower numbers build first. Bootloader-style and launcher projects get 0,
        /// loadable-plus-bootloader 1, standard and loadable 2, and any project that isn't a PrivoNo
        /// executable gets 4. An unlisted variation also gets 0.
        /// </summary>
        private static int GetProjectBuildPriority(CyPrjMgmtProject project)
        {
            if (project is CyPrjMgmtProjectPrivoNoExe)
            {
                var exeProject = project as CyPrjMgmtProjectPrivoNoExe;
                switch (GuessVariation(exeProject))
                {
                    case DralaLixProjectVariation.Bootloader:
                    case DralaLixProjectVariation.MultiAppBootloader:
                    case DralaLixProjectVariation.Launcher:
                        return 0;
                    case DralaLixProjectVariation.LoadableAndBootloader:
                        return 1;
                    case DralaLixProjectVariation.Standard:
                    case DralaLixProjectVariation.Loadable:
                        return 2;
                    default:
                        return 0;
                }
            }

            return 4; // Last
        }

        /// <summary>
        /// Tries three sources in order: the .cyfit file named after the project in its directory,
        /// then the plugin's elaborated variation, then a name guess. If the fit-file read fails,
        /// the value it wrote through out stays unless a fallback replaces it.
        /// </summary>
        private static DralaLixProjectVariation GuessVariation(CyPrjMgmtProjectPrivoNoExe project)
        {
            var variation = DralaLixProjectVariation.Standard;
            if (project != null)
            {
                // Try the .cyfit file
                var fitFilePath = Path.Combine(project.VirtualDirectoryName, project.DisplayName) + ".cyfit";
                var result = CyPrjMgmtProjectPrivoNoExe.GetVariationFromFitFile(fitFilePath, out variation);
                if (result.IsNotOk)
                {
                    // Fall back to the project's 'official' variation
                    var getVariation = CyPrjMgr.GetAppPlugin().GetElaboratedProjectVariation;
                    var variationResult = getVariation(project);
                    if (variationResult.IsOk)
                    {
                        variation = variationResult.Value;
                    }
                    else if (project.DisplayName != null && project.DisplayName.ToLowerInvariant().Contains("loader"))
                    {
                        // Guess based on name
                        variation = DralaLixProjectVariation.Bootloader;
                    }
                }
            }
            return variation;
        }

        /// <summary>
        /// Orders only the root project and its transitive dependencies from the workspace map,
        /// without the priority sort. The root is always last.
        /// </summary>
        public List<string> GetBuildOrder(CyPrjMgmtProject rootProject)
        {
            List<string> buildList = new List<string>();
            SetupBuildListHelper(rootProject, m_pvt_dependencies, buildList);
            return buildList;

        }
        

        /// <summary>Raises the <see cref="E:EventCurrentProjectChanged" /> event.</summary>
        /// <param name="e">A <see cref="T:NorleNo.Common.ProjMgmt.Model.CyPrjMgmtWrkspcCurPrjChangeEventArgs" /> instance containing the event data.</param>
        private void OnCurrentProjectChanged(CyPrjMgmtWrkspcCurPrjChangeEventArgs e)
        {
            CyPrjMgr plugin = CyPrjMgr.GetAppPlugin();
            if (!plugin.LoadingWorkspace)
            {
                CyBasic.RaiseEvent(m_eventCurrentProjectChanged, this, e);
            }
        }

        /// <summary>Raises the <see cref="E:EventCurrentConfigChanged" /> event.</summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> instance containing the event data.</param>
        private void OnCurrentConfigChanged(EventArgs e)
        {
            CyPrjMgr plugin = CyPrjMgr.GetAppPlugin();
            if (!plugin.LoadingWorkspace)
            {
                CyBasic.RaiseEvent(m_eventConfigChanged, this, e);
            }
        }

        /// <summary>
        /// Picks the first loaded CyPrjMgmtProjectExe in AllProjects order, or null if there is
        /// none. Either way the setter raises the current-project notifications.
        /// </summary>
        private void FindNewCurrentProject()
        {
            foreach (CyPrjMgmtProject project in AllProjects)
            {
                if (project is CyPrjMgmtProjectExe)
                {
                    this.CurrentProject = project;
                    return;
                }
            }
            this.CurrentProject = null;
        }

        protected virtual void OnSaving(EventArgs e)
        {
            CyBasic.RaiseEvent(m_eventSaving, this, e);
        }
        protected virtual void OnSaved(EventArgs e)
        {
            CyBasic.RaiseEvent(m_eventSaved, this, e);
        }

        /// <summary>
        /// Without force, a file write time that cannot be read returns an error, and a time no
        /// newer than m_lastModifiedTime returns this same object. A newer file, or force, triggers
        /// a full Load into a new workspace. ReloadFile uses a reference check to tell the two
        /// outcomes apart.
        /// </summary>
        private CyRsltOrErr<CyPrjMgmtWrkspc> Refresh(bool force)
        {
            CyErr errors;
            DateTime dt = DateTime.MinValue;
            if (!force)
            {
                errors = CyFile.GetLastWriteTimeUtc(this.VirtualName, out dt);
                if (errors.IsNotOk)
                {
                    return new CyRsltOrErr<CyPrjMgmtWrkspc>(errors);
                }
            }
            if (!force && dt <= m_lastModifiedTime)
            {
                return new CyRsltOrErr<CyPrjMgmtWrkspc>(this);
            }
            else
            {
                return Load(VirtualName);
            }
        }

        #region ICyPrjMgmtPersister Members

        /// <summary>
        /// This returns the live list, not a copy; LoadProjects clears and refills it through this
        /// property.
        /// </summary>
        public List<CyPrjMgmtProjectUnloaded> UnloadedProjects
        {
            get { return m_unloadedProjects; }
        }

        /// <summary>
        /// Removes only the first placeholder with a matching canonical name; an unknown name
        /// changes nothing.
        /// </summary>
        public void ClearUnloaded(CyAbsPath canonicalName)
        {
            RemoveUnloadedPrj(m_unloadedProjects, canonicalName);
        }

        /// <summary>
        /// A PrivoNo executable project always becomes current when added, replacing any current
        /// project.
        /// </summary>
        public CyErr AddProject(CyPrjMgmtProject projectToAdd)
        {
            // AddItem is called with the same false, false arguments the constructor uses for
            // files.
            CyErr error = AddItem(projectToAdd, false, false);
            if (error.IsOk && (projectToAdd is CyPrjMgmtProjectPrivoNoExe))
            {
                this.CurrentProject = projectToAdd;
            }
            return error;
        }

        public CyErr RemoveProject(CyPrjMgmtProject projectToRemove)
        {
            return RemoveItem(projectToRemove);
        }

        /// <summary>
        /// The replacement counts as a possible rename only when both projects already have
        /// parents; the private overload then compares their names.
        /// </summary>
        public CyErr ReplaceProject(CyPrjMgmtProject oldProject, CyPrjMgmtProject newProject)
        {
            //This is kind of gnarly code because it wants to differentiate the case where we're replacing
            //a project with one that has the exact same name from one with a different name.  Otherwise
            //this could just be a ProjectRemove and a ProjectAdd as the projects don't otherwise have dependencies (w/ the parent).
            bool rename = (oldProject.Parent != null && newProject.Parent != null);
            return ReplaceProject(oldProject, newProject, rename);
            

        }

        private CyErr ReplaceProject(CyPrjMgmtProject oldProject, CyPrjMgmtProject newProject, bool rename)
        {
            CyErr errors;
            // The code map is copied before the replacement, because removing the old project
            // takes its entry out of the live map. The copy preserves the old project's
            // dependencies so they can be put back.
            CyProjectDependencyMap depMap = GetDependencyMapCopy(CyPrjMgmtDependencyType.Code);
            if (rename)
            {
                // Same name means the map is restored without marking the workspace modified. A
                // new name re-keys the copy first, so Foo's dependencies become Bar's when Foo is
                // replaced by Bar.
                if (CyBasic.StringEqual(oldProject.VirtualName, newProject.VirtualName))
                {
                    rename = false;
                }
                else
                {
                    errors = depMap.RenameProject(oldProject.VirtualName, newProject.VirtualName);
                    if (errors.IsNotOk)
                    {
                        return errors;
                    }
                }
            }
            errors = ReplaceProject(this, oldProject, newProject);
            if (errors.IsOk)
            {
                bool pass = SetDependenciesFromMap(depMap, rename);
                if (!pass)
                {
                    errors = new CyErr("Failed to set dependencies");
                }
            }
            return errors;
        }

        /// <summary>
        /// Removes, then adds. If adding the new project fails, the old one is added back, and the
        /// add error is still returned.
        /// </summary>
        internal static CyErr ReplaceProject(ICyProjectContainer container, 
            CyPrjMgmtProject oldProject, CyPrjMgmtProject newProject)
        {
            CyErr errors = container.RemoveProject(oldProject);
            if (errors.IsOk)
            {
                errors = container.AddProject(newProject);
                if(errors.IsNotOk)
                {
                    container.AddProject(oldProject);
                }
            }
            return errors;
        }

        #endregion

        #region ICyWrkspcFolderContainer Members

        /// <summary>
        /// Returns null and the AddItem error when the folder cannot be added, for example when the
        /// change is refused.
        /// </summary>
        public ICyFolder CreateFolder(string newFolderName, out CyErr errors)
        {
            CyPrjMgmtWrkspcFolder folder = new CyPrjMgmtWrkspcFolder(newFolderName);
            errors = AddItem(folder, false, false);
            if (errors.IsNotOk)
            {
                return null;

            }
            return folder;
        }

        public bool ContainsFolder(string name)
        {
            // Only folders directly under the workspace are searched, not folders nested inside
            // other folders.
            return FindItemByDisplayName<CyPrjMgmtWrkspcFolder>(name,SearchOption.TopDirectoryOnly, true) != null;
        }

        #endregion
        
        #region CyPrjMgmtItem Overrides

        public override ICyPrjMgmtPersister Persister { get { return this; } }



        /// <summary>
        /// Notifies CyPrjMgr of the new workspace path and records the old-to-new mapping in the
        /// caller's dictionary.
        /// </summary>
        private void UpdateWrkspcName(string oldName, Dictionary<string,string> origNamesToNewNames)          
        {            
            CyPrjMgr.WrkpscNameChanged(oldName, this.VirtualName);
             
            //this gets updated here 
            CyPrjMgmtItem.AddMapping(origNamesToNewNames, oldName, this.VirtualName);
        }

        private CyErr DeserializationCleanup(CyPrjMgmtWorkspaceSerialize serializedData)
        {
            //set the parent on all child nodes
            CyErr result;
            // Children get their parent before anything else, and the first failure aborts the
            // whole restore.
            foreach (CyPrjMgmtItem item in Items)
            {
                result = item.SetParent(this);
                if(result.IsNotOk)
                {
                    return result;
                }
            }

            CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;

            string currentProjectString = serializedData.CurrentProject;
            // The saved current project is converted to a canonical path now. It is applied only
            // after LoadProjects, because it has to resolve to a loaded project.
            if (!string.IsNullOrEmpty(currentProjectString))
            {
                string canonic = pathUtil.CreateCanonical(currentProjectString, this.VirtualDirectoryName, out result);
                if (result.IsNotOk)
                {
                    return result;
                }
                currentProjectString = canonic;
            }
            
            //we need to load the projects (even though we have that data from the constructor)
            result = LoadProjects(serializedData.DeserializeProjectsUsingFactory);

            if (result.IsNotOk)
            {
                return result;
            }

            foreach (CyPrjMgmtProjectUnloaded proj in m_unloadedProjects)
            {
                result = proj.SetParent(this);
            }
            
            //was the old current project element pointing at a valid project?
            if (!String.IsNullOrEmpty(currentProjectString))
            {
                // The saved current project is restored only if it resolves to a loaded PrivoNo
                // executable project; otherwise it stays whatever project loading chose.
                CyPrjMgmtProject proj = this.FindItemByCanonicalName<CyPrjMgmtProject>(CyAbsPath.Convert(currentProjectString).Value, false);
                if (proj != null && proj is CyPrjMgmtProjectPrivoNoExe)
                {
                    this.CurrentProject = proj;
                }
            }

            //sme day we may wish to have more complex system dependency updating but for now, I'll just do the simple thing
            //(also serialize it as additional information on the workspace)
            CyAbsPath anchor = DirectoryName;
            // Each project's system dependencies start from the hard-coded defaults. User
            // dependencies are read from the file, and the ignored defaults are removed
            // afterwards.
            foreach (string projName in m_pvt_dependencies.AllProjects)
            {
                // Like for user dependencies, we want to preserve the
                // dependencies for non-current configurations. To do that,
                // we'll start with the hardcoded defaults, and then apply
                // those ones configured for the selected configuration.
                List<string> systemDeps = new List<string>(CyPrjMgr.GetDefaultDependencies(
                    projName, CyPrjMgmtDependencySet.System,
                    CyPrjMgmtDependencyTypeFlags.Code));

                CyRsltOrErr<CyAbsPath> absOrErr = CyAbsPath.Convert(projName);
                CyAbsPath absPath = absOrErr.Value;

                CyRsltOrErr<CyPerPath> pathOrErr = CyPerPath.Convert(absPath, anchor);
                CyPerPath pathName = pathOrErr.Value;

                List<string> userDeps = new List<string>();

                IList<string> persistentDepNames;
                // User dependencies are looked up by relative path first, then by the bare project
                // file name. For example, "Proj/Proj.cyprj" falls back to "Proj".
                bool foundUserDeps = TryGetValue(serializedData.UserDeps, pathName.ToString(), out persistentDepNames);
                if (!foundUserDeps)
                {
                    foundUserDeps = TryGetValue(serializedData.UserDeps,
                        Path.GetFileNameWithoutExtension(projName), out persistentDepNames);
                }
                if (foundUserDeps)
                {
                    foreach (string persistentDep in persistentDepNames)                    
                    {
                        var canonicalNames = CyPrjMgr.GetCanonicalDependencyNames(persistentDep, this.VirtualDirectoryName, out result);
                        foreach (string canonicalName in canonicalNames)
                        {
                            if (result.IsNotOk)
                            {
                                return result;
                            }
                            // A saved name is kept as a user dependency only if it is neither a
                            // system default nor already listed, compared without case. For
                            // example, defaults {X} with saved user entries {X, Y, Y} give user
                            // dependencies {Y}.
                            if (!systemDeps.ListContainsStringCaseInsensitive(canonicalName) &&
                                !userDeps.ListContainsStringCaseInsensitive(canonicalName))
                            {
                                userDeps.Add(canonicalName);
                            }
                        }
                    }
                }

                result = m_pvt_dependencies.SetDependencies(projName, CyPrjMgmtDependencySet.User, userDeps);


                // Defaults the user had removed are taken out again. For example, defaults {X, Z}
                // with ignored {X} leave system dependencies {Z}.
                if (TryGetValue(serializedData.IgnoreDeps, pathName.ToString(), out persistentDepNames))
                {
                    foreach (string persistentDep in persistentDepNames)
                    {                        
                        string canonicalName = pathUtil.CreateCanonical(persistentDep, this.VirtualDirectoryName, out result);
                        if (result.IsNotOk)
                        {
                            return result;
                        }
                        systemDeps.ListRemoveCaseInsensitive(canonicalName);
                    }
                }

                //set the system dependnecy list for this project 
                //PERFORMANCE ALERT: the following call to SetDependencies may be slow, if it needs
                //to calculate the dependencies because no cached values are available.
                m_pvt_dependencies.SetDependencies(projName, CyPrjMgmtDependencySet.System, systemDeps);
            }
            // The returned error is whatever the last assignment left. With no projects in the
            // map, that is the result of LoadProjects.
            return result;
        }

        /// <summary>
        /// This is a linear scan that returns the first key equal under ordinal, case-sensitive ==.
        /// A key spelled differently from the one written by GetDependencyList is not found.
        /// </summary>
        private bool TryGetValue(IList<KeyValuePair<string,IList<string>>> items, string key, out IList<string> val)
        {
            foreach (KeyValuePair<string, IList<string>> kv in items)
            {
                if (kv.Key == key)
                {
                    val = kv.Value;
                    return true;
                }
            }
            val = null;
            return false;
        }

        /// <summary>
        /// Permission is checked only on the first change after load or save, and only when no
        /// workspace is loading. On denial it reports the problem, reloads the file from disk with
        /// force, and returns false without raising Modified. Otherwise it returns true.
        /// </summary>
        public override bool OnModified()
        {
            if (!CyPrjMgr.GetAppPlugin().LoadingWorkspace)
            {
                if (!IsModified)
                {
                    CyErr errors = CyPrjMgr.HavePermissionToModify(VirtualName, VirtualName);
                    if (errors.IsNotOk)
                    {
                        prj.PermissionDenied(CyApp.CurrentMsgMgr, VirtualName, errors.Message);
                        ReloadFile(true);
                        return false;
                    }
                }
            }
            this.OnModified(EventArgs.Empty);
            return true;
        }


        
        protected override CyErr IsChangeLegal(CyPrjMgmtItem item, bool isAdd)
        {
            // The base rules run first; the project duplicate and existence checks apply only if
            // they pass.
            CyErr result = base.IsChangeLegal(item, isAdd);
            if(result.IsNotOk)
            {
                return result;
            }

            return IsChangeLegalHelper(this, item, isAdd);
        }

        public override void OnItemChanged(ICyBaseContainer container, CyPrjMgmtItem item, bool isAdd)
        {
            base.OnItemChanged(container, item, isAdd);
            
            // Loaded projects are tested before placeholders because CyPrjMgmtProjectUnloaded is
            // itself a CyPrjMgmtProject. If the project status update fails, the method returns
            // before SubStructureModified is raised.
            if (item is CyPrjMgmtProject && !(item is CyPrjMgmtProjectUnloaded))            
            {
                CyPrjMgmtProject prj = (CyPrjMgmtProject)item;
                CyErr errors = ChangeProjectStatus(isAdd, prj);
                if (errors.IsNotOk)
                {                   
                    return;
                }
            }
            else if (item is CyPrjMgmtProjectUnloaded)
            {
                CyPrjMgmtProjectUnloaded prjUnloaded = item as CyPrjMgmtProjectUnloaded;
                ChangeUnloadedProjStatus(isAdd, prjUnloaded);
            }
            else if (item is CyPrjMgmtWrkspcFolder)
            {
                CyPrjMgmtWrkspcFolder folder = (CyPrjMgmtWrkspcFolder)item;
                ChangeWrkspcFolderStatus(isAdd, folder);
            }
            OnSubStructureModified(EventArgs.Empty);
        }

        /// <summary>
        /// A folder added or removed carries its whole subtree, so every project inside it updates
        /// the map and the unloaded list.
        /// </summary>
        private void ChangeWrkspcFolderStatus(bool isAdd, CyPrjMgmtWrkspcFolder folder)
        {
            IEnumerable<CyPrjMgmtProject> contained = folder.AllItems<CyPrjMgmtProject>(SearchOption.AllDirectories);
            foreach (var prj in contained)
            {
                var prjLoaded = prj as CyPrjMgmtProjectUnloaded;
                if (prjLoaded != null)
                {
                    ChangeUnloadedProjStatus(isAdd, prjLoaded);
                }
                else
                {
                    ChangeProjectStatus(isAdd, prj);
                }
            }
        }

        /// <summary>
        /// Keeps three records in step (the unloaded list, the user settings and the code map),
        /// then saves the user file. SaveUserData skips that save while loading.
        /// </summary>
        private void ChangeUnloadedProjStatus(bool isAdd, CyPrjMgmtProjectUnloaded proj)
        {
            if (isAdd)
            {
                m_unloadedProjects.Add(proj);
                m_customData.AddUnloadedProj(proj);
                m_pvt_dependencies.AddProjectWithDefaults(proj.VirtualName);                
            }
            else
            {
                m_unloadedProjects.Remove(proj);
                m_customData.RemoveUnloadedProj(proj);
                m_pvt_dependencies.RemoveProject(proj.VirtualName);                
            }
            SaveUserData();
        }

        private CyErr ChangeProjectStatus(bool isAdd, CyPrjMgmtProject project)
        {
            CyErr errors;
            if (isAdd)
            {
                // A failure here means a duplicate name. IsChangeLegalHelper should already have
                // refused that, so the map's own error is replaced by a fixed message.
                errors = m_pvt_dependencies.AddProjectWithDefaults(project.VirtualName);                
                //special case: adding pre-tries to add the project so if problems happen, it's not actually updated by prj
                if(errors.IsNotOk)
                {
                    string msg = "CyPrjMgmtProject: Already checked legality of adding project, should not fail.";
                    return new CyErr(msg);
                }
                CyPrjMgr plugin = CyPrjMgr.GetAppPlugin();
                if (!plugin.LoadingWorkspace)
                {
                    OnEventProjectStatusChanged(new CyPrjMgmtPrjStatusEventArgs(project, isAdd));
                }
                // Here an executable project becomes current only if nothing is current yet.
                // AddProject, by contrast, makes a PrivoNo executable current whether or not one
                // already is.
                if (this.CurrentProject == null && project is CyPrjMgmtProjectExe)
                {
                    this.CurrentProject = project;
                }
            }
            else
            {                
                errors = m_pvt_dependencies.RemoveProject(project.VirtualName);                
                if (errors.IsNotOk)
                {
                    string msg = "CyPrjMgmgWorkspace: Should not fail. Already determined to be a legal operation.";
                    return new CyErr(msg);
                }
                CyPrjMgr plugin = CyPrjMgr.GetAppPlugin();
                if (!plugin.LoadingWorkspace)
                {
                    OnEventProjectStatusChanged(new CyPrjMgmtPrjStatusEventArgs(project, isAdd));
                }
                // When the current project is removed, a replacement is chosen, or null if no
                // executable project remains.
                if (this.CurrentProject == project)
                {
                    FindNewCurrentProject();                    
                }                
            }
            return CyErr.Ok;
        }

        public override CyErr UpdateParent(ICyBaseContainer newParent)
        {
            return new CyErr(CyPrjMgmtResource.WorkspaceCantHaveParent);
        }

        /// <summary>
        /// The current project is remembered by display name before the base refresh replaces the
        /// children, then looked up again anywhere in the tree. Null results if no project has that
        /// name. The settings object is shared with the other workspace, and the dependencies are
        /// copied from it.
        /// </summary>
        protected override void RefreshFromOther(CyPrjMgmtItem other)
        {
            m_pvt_dependencies = new CyProjectDependencyMap(CyPrjMgmtDependencyType.Code);
            CyPrjMgmtWrkspc wspace = (CyPrjMgmtWrkspc)other;
            string currentPrjName = (wspace.CurrentProject == null) ? null : wspace.CurrentProject.DisplayName;
            base.RefreshFromOther(other);
            m_customData = wspace.m_customData;
            SetDependenciesFromMap(wspace.m_pvt_dependencies);        
            CyPrjMgmtProject newPrjFound = null;
            if (!String.IsNullOrEmpty(currentPrjName))
            {
                newPrjFound = FindItemByDisplayName<CyPrjMgmtProject>(currentPrjName, SearchOption.AllDirectories, false);
            }
            this.CurrentProject = newPrjFound;
            m_lastModifiedTime = wspace.m_lastModifiedTime;
            // ReloadFile sets LoadingWorkspace around this call, so this save and the OnModified
            // inside SetDependenciesFromMap do nothing in that path.
            SaveUserData();
        }

        public override CyPrjMgmtWrkspc Workspace { get { return this;} }

        public override List<string> GetFilesToClose()
        {
            // The workspace file itself is added to the files the base class already lists.
            List<string> filesToClose = base.GetFilesToClose();
            filesToClose.Add(VirtualName);
            return filesToClose;
        }

        public override ICyAutoPmItem CreateAutomationPrjMgmtItemProxy()
        {
            return new CyAutoPmWks(WellaTo.MainFramework, this);
        }

        public override CyErr GetArchivingPaths(string oldAnchorDir, string newAnchorDir, bool includeSystemDeps, CyArchiverLevel level, ref Dictionary<string, string> archivingPaths, List<string> unfoundProjects)
        {
            string newName;
            // The user data file is archived only at BUNDLE or COMPLETE level; other levels leave
            // it out.
            switch(level)
            {
                case CyArchiverLevel.BUNDLE:
                case CyArchiverLevel.COMPLETE:
                    GenerateNewCanonicalName(this.UserDataFile, oldAnchorDir, newAnchorDir, out newName);                                       
                    archivingPaths[this.UserDataFile] = newName;
                    break;
            }
            return base.GetArchivingPaths(oldAnchorDir, newAnchorDir, includeSystemDeps, level, ref archivingPaths, unfoundProjects);
        }
        
        internal CyErr RenameCodeDependenciesForBundling(string oldName, string newName)
        {
            return m_pvt_dependencies.RenameProject(oldName, newName);
        }
        
        /// <summary>
        /// Expects archivingPaths to already contain VirtualName; the indexer throws
        /// KeyNotFoundException otherwise. For example, an entry "out/Old.cywrk" with newName "New"
        /// becomes "out/New.cywrk", and the user file maps to "out/New.cywrk" plus UserFileExt.
        /// </summary>
        public void RenameForBundling(string newName, ref Dictionary<string,string> archivingPaths)
        {
            archivingPaths[VirtualName] = Path.Combine(
                Path.GetDirectoryName(archivingPaths[VirtualName]), newName + ".cywrk");
            archivingPaths[UserDataFile] = archivingPaths[VirtualName] + CyPrjMgr.UserFileExt;
        }
        #endregion

        #region Public-ish Helpers


        //could be expanded to be a complex workspace template later before v1
        internal static CyPrjMgmtWrkspc CreateWorkspace(string wkspCanonicalPath)
        {
            // Load a clean workspace before the building can start.
            CyErr errors;

            // The argument is a directory, and the workspace file is named after its last segment.
            // For example, "/ws/Demo" gives "/ws/Demo/Demo.cywrk". The document is created before
            // the directory exists, so a directory failure closes the document again.
            var docMan = CyPrjMgr.GetAppPlugin().DesignerFramework.DocumentManager;
            string wkspName = Path.GetFileName(wkspCanonicalPath) + ".cywrk";
            ICyDocument doc = docMan.NewFile(wkspName, Path.Combine(wkspCanonicalPath, wkspName), out errors);
            if (doc == null)
            {
                prj.UnableToOpenWorkspace(CyApp.CurrentMsgMgr, wkspName, errors.Message);
                return null;
            }

            errors = CyDirectory.CreateDirectory(wkspCanonicalPath);
            if (errors.IsNotOk)
            {
                // Close the document which was opened in docMan
                if (doc != null)
                {
                    docMan.Close(doc);
                }

                prj.CannotPerformDiskOperation(CyApp.CurrentMsgMgr, errors.Message);
                return null;
            }

            // The cast assumes the document manager created a CyPrjMgmtWrkspc for a .cywrk name.
            // The new workspace is saved at once so the file exists on disk.
            CyPrjMgmtWrkspc wkspc = (CyPrjMgmtWrkspc)doc;
            wkspc.Save();

            return wkspc;
        }


        /// <remarks>This is factored out here so that the deserialization process can load the projects (prawf) provided 
        /// in the workspace.  Otherwise, the Wkspc constructor would automatically call CyPrjMgmtPrjFactory.GetAppPlugin().GetInstance() 
        /// and substitute in a project of a different type
        ///</remarks>
        internal CyErr LoadProjects(bool useFactory)
        {
            // The top-level placeholders are loaded using useFactory for both flags. The list is
            // copied before being cleared, because the copy is what gets re-added through
            // AddProject.
            CyPrjMgmtProject.LoadProjects(this, UnloadedProjects, useFactory, useFactory);
            
            // Since we used this.UnloadedProjects above, we need to clear the UnloadedProjects
            // list to make CyPrjMgmtWrkspcFolder load again
            List<CyPrjMgmtProjectUnloaded> prjsToPurge = new List<CyPrjMgmtProjectUnloaded>(UnloadedProjects);
            UnloadedProjects.Clear();
            // but then we need to readd them as projects because the toplevel
            // wants the projects to appear in two spots, in his array and as an item.
            // While subcontainers only have one representation
            foreach (CyPrjMgmtProjectUnloaded unloadedPrj in prjsToPurge)
            {
                AddProject(unloadedPrj);
            }

            // Folders load from their own placeholder lists, always with true as the last flag,
            // and their lists are not re-added.
            IEnumerable<CyPrjMgmtWrkspcFolder> folders = AllItems<CyPrjMgmtWrkspcFolder>(SearchOption.AllDirectories, true);
            foreach (CyPrjMgmtWrkspcFolder folder in folders)
            {                
                CyPrjMgmtProject.LoadProjects(folder, folder.UnloadedProjects, useFactory, true);
                // don't need to readd the unloaded projects to the folder,
                // because the projects don't appear twice in the folder containers
                // (also, over the loading its really good to not iterate over a heirarchy when calling Add/Remove
                // because you'll end up with a transfinite number of say Item Changed events, heh.)                
            }

            return CyErr.Ok;
        }
        #endregion

        /// <summary>
        /// Returns a fresh list of the virtual names of the placeholders currently held.
        /// </summary>
        public ICollection<string> GetUnloadedProjectPaths()
        {
            List<string> unloadedProjects = new List<string>();
            foreach (CyPrjMgmtProject unloaded in UnloadedProjects)
            {
                unloadedProjects.Add(unloaded.VirtualName);
            }
            return unloadedProjects;
        }


        /// <summary>
        /// Removes only the first placeholder whose canonical name is equal under ==; if none
        /// matches, the list is unchanged.
        /// </summary>
        internal static void RemoveUnloadedPrj(List<CyPrjMgmtProjectUnloaded> list, CyAbsPath canonicalName)
        {
            CyPrjMgmtProjectUnloaded unloadedProj = null;
            foreach (CyPrjMgmtProjectUnloaded proj in list)
            {
                if (proj.CanonicalName == canonicalName)
                {
                    unloadedProj = proj;
                    break;
                }
            }
            if (unloadedProj != null)
            {
                list.Remove(unloadedProj);
            }
        }

        /// <summary>
        /// The user file is rewritten only if the persistent list differs in length or in any entry
        /// position by position. A pure reordering counts as a change, so stored [a, b] with new
        /// [b, a] triggers a save.
        /// </summary>
        internal void SaveOpenDocs(IEnumerable<string> openDocs)
        {
            CyApp app = CyApp.GetCurrentApp();
            CyPathUtil pathUtil = app.PathUtil;
            List<string> persistentDocs = new List<string>();
            foreach (string doc in openDocs)
            {
                string name = pathUtil.CreatePersistent(doc, this.VirtualDirectoryName);
                persistentDocs.Add(name);
            }
            List<string> customDataDocs = m_customData.OpenDocs;
            bool update = !(customDataDocs.Count == persistentDocs.Count);
            if (update == false)
            {
                //one the same size, check equality
                for (int i = 0; i < customDataDocs.Count && !update; i++)
                {
                    if (!CyBasic.StringEqual(customDataDocs[i], persistentDocs[i]))
                    {
                        update = true;
                    }
                }
            }
            if (update)
            {
                m_customData.OpenDocs = persistentDocs;
                SaveUserData();
            }
        }

        /// <summary>
        /// Runs only in a graphical app. A save happens when exactly one of the old and new layouts
        /// is null, or when both exist with different InnerXml; two nulls cause no save.
        /// </summary>
        internal void SaveOpenDocsLayout(XmlDocument openDocsLayout)
        {
            CyApp app = CyApp.Current;
            if (app != null && app.IsGraphical)
            {
                XmlDocument oldDocsLayout = m_customData.OpenDocsLayout;
                //We compare based on the string contents of the whole doc, this is slow, but the game is already lost, what
                //with the xml comparison. 
                if (((oldDocsLayout == null && openDocsLayout != null) ||
                    (oldDocsLayout != null && openDocsLayout == null) ||
                    (oldDocsLayout != null && openDocsLayout != null && oldDocsLayout.InnerXml != openDocsLayout.InnerXml)))
                {
                    m_customData.OpenDocsLayout = openDocsLayout;
                    SaveUserData();
                }
            }

        }    

        /// <summary>
        /// Only projects are checked, and always against the owning workspace, even when the
        /// container is a folder. Placeholders are matched against the workspace's unloaded list,
        /// and loaded projects through ContainsProject. An add is refused if the project is already
        /// present, and a remove is refused if it is absent.
        /// </summary>
        internal static CyErr IsChangeLegalHelper(CyPrjMgmtBaseContainer container, CyPrjMgmtItem item, bool isAdd)
        {
            CyPrjMgmtProject proj = item as CyPrjMgmtProject;
            if (proj != null)
            {

                CyPrjMgmtWrkspc wrkspc = container.Workspace;
                CyPrjMgmtProjectUnloaded prjUnloaded = proj as CyPrjMgmtProjectUnloaded;
                string prjName = proj.DisplayName;
                string wkspcName = wrkspc.DisplayName;
                CyStsMsgMgr msgMgr = CyApp.CurrentMsgMgr;

                List<CyPrjMgmtProjectUnloaded> unl = wrkspc.UnloadedProjects;

                bool unloadedContainsIdenticalProject = prjUnloaded != null ?
                    CyPrjMgmtItem.ListContainsItem(unl, prjUnloaded) : wrkspc.ContainsProject(proj);

                if (isAdd)
                {
                    if (unloadedContainsIdenticalProject)
                    {
                        prj.FailedAddingItem(msgMgr, prjName, wkspcName, CyPrjMgmtResource.WrkspcHasPrj);
                        return new CyErr(CyPrjMgmtResource.AlreadyContainsProject, wkspcName, prjName);

                    }
                }
                if (!isAdd && !unloadedContainsIdenticalProject)
                {
                    prj.FailedRemovingItem(msgMgr, prjName, wkspcName, string.Format(CyPrjMgmtResource.WrkspcNoPrj, prjName));
                    return new CyErr(CyPrjMgmtResource.ContainsNoProject, wkspcName, prjName);
                }
            }
            return CyErr.Ok;
        }

        public override CyErr IsLegalParent(ICyBaseContainer potentialParent)
        {
            return new CyErr(CyPrjMgmtResource.CannotSetParent);
        }
        
        #region CanBuildBasedOn 
        /// <summary>
        /// A file qualifies only if it belongs to a project, is C source or a library, and its
        /// build type is valid for at least one selected processor. That check uses the project's
        /// toolchain and the current configuration. A project with no selected processors gives
        /// false.
        /// </summary>
        internal bool IsFileCurrentlyCompilable(CyPrjMgmtFile file)
        {
            //is the file part of a project
            if (file.Project == null)
            {
                return false;
            }

            //is the file itself is a compilable type
            if (file.BuildType.FileType != CyFileType.SOURCE_C && file.BuildType.FileType != CyFileType.LIBRARY)
            {
                return false;
            }

            foreach (CyDcProcessor proc in file.Project.SelectedProcessors)
            {
                CyBuildContext buildContext = new CyBuildContext(file.Project.ToolchainID, proc, this.CurrentConfig);
                if (file.BuildType.IsValidFor(buildContext))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region ICyDocument members
        
        public void RestrictionsUpdated(bool clearCache)
        {
            //nothing to do
        }

        /// <summary>
        /// Reports the file time recorded at the last load, save or refresh, not the live time on
        /// disk.
        /// </summary>
        public DateTime TimeStamp
        {
            get { return m_lastModifiedTime; }
        }

        /// <summary>
        /// The public reload is not forced, so it does nothing unless the file on disk is newer.
        /// </summary>
        public void ReloadFile()
        {
            this.ReloadFile(false);
        }
        /// <summary>
        /// The same object coming back means the file was not newer, so there is nothing to copy.
        /// Otherwise the fresh workspace's state is copied into this one with LoadingWorkspace set,
        /// so no modification events fire and no user file is written. A failed refresh is ignored.
        /// </summary>
        private void ReloadFile(bool force)
        {
            CyRsltOrErr<CyPrjMgmtWrkspc> dummy = Refresh(force);
            if(dummy.IsOk)
            {
                CyPrjMgmtWrkspc newnode = dummy.Value;
                if (ReferenceEquals(this, newnode))
                {
                    return;
                }
                CyPrjMgr plugin = CyPrjMgr.GetAppPlugin();
                plugin.LoadingWorkspace = true;
                this.RefreshFromOther(newnode);
                plugin.LoadingWorkspace = false;
            }
        }

        public void SetAsFocused()
        {
            //Nothing to do.
        }

        /// <summary>
        /// The explicit interface members expose the canonical path as the VirtualName string and
        /// the short name as DisplayName.
        /// </summary>
        string ICyLoadedFile.CanonicalName { get { return VirtualName; } }
        string ICyLoadedFile.ShortName { get { return DisplayName; } }
        #endregion

        #region Save Helpers

        private void SaveUserData()
        {
            SaveUserData(string.Empty);
        }

        /// <summary>
        /// Does nothing while loading. With no path given, the user file goes beside the workspace.
        /// With a path, it goes to that path plus UserFileExt, anchored at that path's directory.
        /// </summary>
        private void SaveUserData(string saveToCanonicalPath)
        {
            if (CyPrjMgr.GetAppPlugin().LoadingWorkspace)
            {
                return;
            }

            string userFileName;
            string fullPath;
            string anchorDirectory;

            if (string.IsNullOrEmpty(saveToCanonicalPath))
            {
                userFileName = UserDataFile;
                fullPath = VirtualName;
                anchorDirectory = VirtualDirectoryName;
            }
            else
            {
                userFileName = saveToCanonicalPath + CyPrjMgr.UserFileExt;
                fullPath = saveToCanonicalPath;
                anchorDirectory = Path.GetDirectoryName(fullPath);            
            }

            CyPrjMgr plugin = CyPrjMgr.GetAppPlugin();
            // The error starts as "declined", so once the user has declined, no write happens and
            // the source-control prompt is not shown again.
            CyErr permissionToWriteErrors = new CyErr(Resource1.UserDeclinedPermission);
            if (!m_keepUserSettingsWriteProtected)
            {
                permissionToWriteErrors = plugin.EnsureSCCFileWritable(fullPath, userFileName, false);
                if (permissionToWriteErrors.IsNotOk)
                {
                    prj.FailedToSavePrjUserFile(CyApp.CurrentMsgMgr, userFileName, permissionToWriteErrors.Message);
                    // A decline is recognized by comparing the message text, and it latches
                    // m_keepUserSettingsWriteProtected for the life of this object.
                    if (permissionToWriteErrors.Message == Resource1.UserDeclinedPermission)
                    {
                        m_keepUserSettingsWriteProtected = true;
                    }
                }
            }
            if (permissionToWriteErrors.IsOk)
            {
                // The anchor is set before serializing so paths are stored relative to the
                // directory the file is written to. StartSaveMode and EndSaveMode bracket the
                // write.
                m_customData.CanonicalAnchor = anchorDirectory;
                m_customData.StartSaveMode(CySerializationMode.SaveUser);                
                permissionToWriteErrors = CyXmlSerializer.Serialize(userFileName, m_customData);
                m_customData.EndSaveMode();

                if (!permissionToWriteErrors.IsOk)
                {
                    prj.FailedToSaveWrkspcUserFile(CyApp.GetCurrentApp().MessageManager, UserDataFile, permissionToWriteErrors.Message);
                }
            }
        }        
                
        public override void Save()
        {
            Save(string.Empty, true);
        }

        /// <summary>
        /// The current app version is stamped before serializing so the file records it; the
        /// finally block restores the previous stamp unless savedOk was reached. OnSaving is raised
        /// before the permission check. OnSaved is raised only after the file, its timestamp and
        /// the optional user file are all done.
        /// </summary>
        internal void Save(string savedToCanonicalPath, bool saveUserData, bool copyForArchive = false)
        {
            bool savedOk = false;
            Version saveVersion = AppVersionLastSavedWith;
            string saveVersionPretty = AppVersionLastSavedWithPretty;
            this.SetAppVersionLastSavedWith(CyApp.AssemblyInformationalVersionClass, CyApp.GetCurrentApp().AppVersionText.Trim());
            try
            {
                FileStream filestream = null;
                string canonical = String.IsNullOrEmpty(savedToCanonicalPath) ? VirtualName : savedToCanonicalPath;
                OnSaving(EventArgs.Empty);
                try
                {
                    //don't clear the read-only flag, we'll defer to the sourceSafe plugin for source control related stuff
                    CyErr errors = CyPrjMgr.HavePermissionToModify(VirtualName, VirtualName);
                    if (errors.IsOk)
                    {
                    filestream = new FileStream(canonical, FileMode.Create);
                }
                    else
                    {
                        prj.PermissionDenied(CyApp.CurrentMsgMgr, VirtualName, errors.Message);
                        ReloadFile(true);
                        return;
                    }
                }
                catch (Exception e)
                {
                    // The inner exception's message is preferred when it has text, because it
                    // usually names the actual I/O cause.
                    string innermsg;
                    if (e.InnerException != null && !String.IsNullOrEmpty(e.InnerException.Message))
                    {
                        innermsg = e.InnerException.Message;
                    }
                    else
                    {
                        innermsg = e.Message;
                    }
                    prj.FailedToCreateWrkspcFile(CyApp.GetCurrentApp().MessageManager, VirtualName, innermsg);
                    if (filestream != null)
                    {
                        filestream.Close();
                    }

                    return;
                }
                //we could stop this from ever happening by getting a validating writer, perhaps.  It's easy to get around writing
                //since it's just an xml document, so an error message is fine right now.
                using (StreamWriter stream = new StreamWriter(filestream))
                {
                    CyErr errors = CyXmlSerializer.Serialize<CyPrjMgmtWorkspaceSerialize>(stream, new CyPrjMgmtWorkspaceSerialize(this));

                    if (!errors.IsOk)
                    {
                        prj.FailedToSaveWrkspcFile(CyApp.GetCurrentApp().MessageManager, VirtualName, errors.Message);
                        return;
                    }
                }
                DateTime newDate;
                CyErr dateErrors = CyFile.GetLastWriteTimeUtc(canonical, out newDate);
                if (dateErrors.IsNotOk)
                {
                    prj.FailedToSaveWrkspcFile(CyApp.GetCurrentApp().MessageManager, VirtualName, dateErrors.Message);
                    return;
                }
                // An archive copy leaves m_lastModifiedTime alone, because the file written is not
                // the one Refresh compares against. The modified flag is still cleared.
                if (!copyForArchive)
                {
                    m_lastModifiedTime = newDate;
                }
                m_isModified = false;
                if (saveUserData)
                {
                    SaveUserData(savedToCanonicalPath);
                }
                OnSaved(EventArgs.Empty);
                savedOk = true;
            }
            finally
            {
                //if there was a problem saving, restore the app version
                if (!savedOk)
                {
                    SetAppVersionLastSavedWith(saveVersion, saveVersionPretty);
                }
            }
        }
        #endregion

        #region ICyDocument Members


        NorleNo.JalneMex.ICyAutoFwkDoc ICyDocument.CreateAutomationProxy()
        {
            return new NorleNo.Framework.CyAutoFwkDoc(NorleNo.Framework.WellaTo.MainFramework, this);
        }

        public CyAutoFwkSaveAsInfo GetSaveAsInfo()
        {
            //just throw, Decided that none of the callers of this method should handle wkspaces
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// The name is ignored and the call forwards to the parameterless overload, so it throws
        /// too.
        /// </summary>
        public CyAutoFwkSaveAsInfo GetSaveAsInfo(string canonicalName)
        {
            return GetSaveAsInfo();
        }
        public CyAutoErr SaveAs(CyAutoFwkSaveAsInfo info)
        {
            return new CyAutoErr("SaveAs is unsupported on workspaces");
        }

        #endregion


        #region ICyDocument Members

        /// <summary>
        /// Closing the document disposes the workspace.
        /// </summary>
        public virtual void CloseDoc()
        {
            this.Dispose();
        }

        public bool ValidAsRecentFile()
        {
            return false;
        }

        public string TabText
        {
            get
            {
                return DisplayName;
            }
            set
            {
                //Don't do anything.  This wants to allow a content controller to call a silent rename,
                //but we don't currently do this.  We may want to consider this later though
            }
        }

        public string Mode
        {
            get { return null; }
        }

        public void RenameDoc(string newName, bool canonical)
        {
            //nothing to do here, this method is implemented by CyPrjMgmtFile
        }

        public bool IsReloadable
        {
            get { return true; }
        }

        public void OpenedInDocMgr()
        {
            // nothing to do here
        }

        public void SuspendMouseDownHandling()
        {
            // nothing to do here
        }

        public void ResumeMouseDownHandling()
        {
            // nothing to do here
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                CyPrjMgr.GetAppPlugin();
            }
        }

        ~CyPrjMgmtWrkspc()
        {
            this.Dispose(false);
        }

        public void ShowDoc(bool giveFocus)
        {
            //should not need to be implemented here
        }
        #endregion

        #region ICyDocument Members


        public Func<CyPath, CyAbsPath> GetAnchorForOverride
        {
            get;
            set;
        }

        /// <summary>
        /// When GetAnchorForOverride is set, it decides the anchor for every name; otherwise the
        /// workspace directory is the anchor.
        /// </summary>
        public CyAbsPath GetAnchorFor(CyPath name)
        {
            return GetAnchorForOverride == null ? DirectoryName : GetAnchorForOverride(name);
        }

        #endregion

        #region ICyDocument Members


        public bool SerializeAsCanonicalPaths
        {
            get
            {
                return m_serializeAsCanonicalPaths;
            }
            set
            {
                m_serializeAsCanonicalPaths = value;
            }
        }

        #endregion

        #region ICyDocument Members


        /// <summary>
        /// m_reloadQueryTime is passed by reference, so the document manager records this query and
        /// can tell whether it is the first one.
        /// </summary>
        public bool ShouldBeReloaded()
        {
            return CyDocumentManager.IsFirstReloadQuery(CanonicalName.ToString(), ref m_reloadQueryTime);
        }

        #endregion

        /// Any static fields here
        protected static readonly object m_lockObject = new object();
    }
}
