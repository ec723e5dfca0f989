/*
 * Manages the component side of one project: its dependency lists, its component library and type
 * caches, and whether the project's customizer code may be loaded and built. SetParent binds the
 * manager to a project, builds its CyLibrary, resets the dependency list to that project's
 * defaults and, by default, rebuilds the caches. After deserialization, DeserializationCleanup
 * then restores the saved system and user dependencies on top of those defaults. Changes to the
 * dependency list or to component items raise refresh events or go to the Library, and adds can be
 * held in a batch until the outermost batch ends. The class also acts as a build target whose
 * single step builds the project's customizers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Collections;

using NorleNo.Common.ProjMgmt.Library;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Customizer;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyPrjMgmtComponentMgr : ICyBuildable
    {
        /// <summary>
        /// The owning project, set only by SetParent; most members dereference it, so SetParent
        /// must run before they are called.
        /// </summary>
        ICyComponentManager m_parentProject = null;

        /// <summary>
        /// Recreated on every SetParent call, so any earlier Library instance and its event
        /// registrations are dropped from this manager.
        /// </summary>
        public CyLibrary Library
        {
            get;
            private set;
        }

        private CyExprTypeMgr m_typeMgr;
        public CyExprTypeMgr TypeMgr
        {
            get { return m_typeMgr; }
            set { m_typeMgr = value; }
        }

        private CyExprTypeMgr m_aggTypeMgr;
        public CyExprTypeMgr AggTypeMgr
        {
            get { return m_aggTypeMgr; }
        }

        /// <summary>
        /// Obtained from the application plugin at construction and used by UpdateCaches to build
        /// both the project and design type caches.
        /// </summary>
        private CyTypeCacheFactoryBase m_typeCacheFactory;
        private ICyProjectTypeCache m_projectTypeCache;
        public ICyProjectTypeCache ProjectTypeCache
        {
            get { return m_projectTypeCache; }
        }

        private IDralaLixTypeCache m_designTypeCache;
        public IDralaLixTypeCache DesignTypeCache
        {
            get { return m_designTypeCache; }
        }

        /// <summary>
        /// Holds the System and User dependency sets; UpdateSearchPath replaces it with the
        /// defaults, and the set-based methods below edit it in place.
        /// </summary>
        CyDependencyList m_dependencyList;

        public CyPrjMgmtComponentMgr(CyPrjMgmtComponentMgrSerialize serializedData) :
            this()
        {
            ZalroVio.SuppressUnused(serializedData);
        }

        public CyPrjMgmtComponentMgr() : base()
        {
            m_dependencyList = new CyDependencyList();
            m_typeMgr = new CyExprTypeMgr("PrjMgmtTypeMgr");
            m_aggTypeMgr = new CyExprTypeMgr("PrjMgmtAggTypeMgr");
            m_typeCacheFactory = CyTypeCacheFactoryBase.GetAppPlugin();
        }

        /// <summary>
        /// SetParent runs first because it resets m_dependencyList to the defaults, which would
        /// otherwise wipe the sets restored below; caches are not rebuilt here.
        /// </summary>
        internal CyErr DeserializationCleanup(CyPrjMgmtProject parent,
                                              CyPrjMgmtComponentMgrSerialize serializedData)
        {
            string virtualDir = parent.VirtualDirectoryName;
            SetParent(parent, false);

            CyErr ignoredErr;
            // Starts from the default system dependencies and removes those the saved data marked
            // as ignored, so only the remaining defaults are stored as the System set.
            List<string> canonDefaultSysDep = new List<string>(
                CyPrjMgr.GetDefaultDependencies(parent.VirtualName, 
                    CyPrjMgmtDependencySet.System,
                    CyPrjMgmtDependencyTypeFlags.Component));
            CyPathUtil pathUtil = CyApp.Current.PathUtil;
            foreach (string dep in serializedData.IgnoredSystemDependencies)
            {
                string relPath = dep;
                // Ignored entries are stored relative to the project's virtual directory, so each
                // is made canonical before the case-insensitive removal.
                string absPath = pathUtil.CreateCanonical(relPath, virtualDir, out ignoredErr);
                CyBasic.ListRemoveCaseInsensitive(canonDefaultSysDep, absPath);
            }
            CyErr sysErr = m_dependencyList.SetDependencies(
                CyPrjMgmtDependencySet.System, canonDefaultSysDep);

            // This will return with null on error.
            IList<string> userDeps = CyPrjMgmtComponentMgrSerialize.CreateCanonicalDeps(
                serializedData.UserDependencies, parent.VirtualName, canonDefaultSysDep);
            if (userDeps == null)
            {
                return new CyErr("Unable to resolve the user dependencies of the project.");
            }

            // NOTE: components and designs have three sets of dependencies,
            // but for the components the design dependencies are always kept empty.
            // So use only two sets in this method
            CyErr err = 
                SetComponentDependencies(CyPrjMgmtDependencySet.User, userDeps, true);

            // The user set is restored even when the system set failed; that failure is returned first.
            return sysErr.IsOk ? err : sysErr;
        }

        /// <summary>
        /// Requires SetParent to have run, since the serializer is given the parent's virtual name
        /// and project.
        /// </summary>
        internal virtual IXmlSerializable CreateSerializationObject()
        {
            return new CyPrjMgmtComponentMgrSerialize(this, m_parentProject.VirtualName,
                m_parentProject.Project);
        }

        internal void SetGeneration(int generation)
        {
            Library.SetGeneration(generation);
        }

        private void CyPrjMgmtProject_EventProjectLoadedUnloaded(object sender,
                                                                 CyPrjMgmtPrjStatusEventArgs e)
        {
            // Only project loads matter here; unloads are ignored.
            if (e.IsAdd == false)
            {
                return;
            }

            // If the loaded project is one of this project's user dependencies, one
            // structure-change event is raised and the scan stops at the first match.
            foreach (string dep in this.GetComponentDependencies(CyPrjMgmtDependencySetFlags.User))
            {
                if (CyBasic.StringEqual(dep, e.Project.VirtualName) == true)
                {
                    this.PostSearchPathUpdate();
                    break;
                }
            }
        }

        /// <summary>
        /// Removes event connections and cleans up watchers.
        /// </summary>
        internal void Close()
        {
            // Undoes RegisterForEvents; the same handler instance is removed, so the pair must be
            // called once each to stay balanced.
            CyPrjMgr updateHandler = CyPrjMgr.GetAppPlugin();
            updateHandler.EventProjectLoadedUnloaded -= CyPrjMgmtProject_EventProjectLoadedUnloaded;
            Library.Close();
        }

        internal void SetParent(CyPrjMgmtProject parent, bool updateCache = true)
        {
            // Order matters: the Library needs the parent, and UpdateSearchPath needs its virtual
            // name to load the default dependencies.
            m_parentProject = (ICyComponentManager) parent;
            this.Library = new CyLibrary(m_parentProject);
            UpdateSearchPath();
            if (updateCache)
                UpdateCaches();
        }

        internal void RegisterForEvents()
        {
            // Watch for other prj to be loaded
            CyPrjMgr updateHandler = CyPrjMgr.GetAppPlugin();
            // The handler re-raises a structure-change event when a project this one depends on
            // becomes loaded.
            updateHandler.EventProjectLoadedUnloaded += CyPrjMgmtProject_EventProjectLoadedUnloaded;

            Library.RegisterForEvents();
        }

        internal void UpdateCaches()
        {
            // Refreshes the Library, then replaces both type caches with new ones built for the
            // parent, and finally raises PROJECT_RELOAD so listeners pick up the new caches.
            this.Library.Refresh();
            m_projectTypeCache = m_typeCacheFactory.CreateProjectTypeCache(m_parentProject);
            m_designTypeCache = m_typeCacheFactory.CreateDesignTypeCache(m_parentProject);
            ICyProjectMarker projMarker = m_parentProject.Project.GetAsMarker();
            CyApp.GetCurrentApp().RfrMgr.RaiseEvent(CyRfrMgrAction.PROJECT_RELOAD, projMarker);
        }

        public CyDependencyList GetDependencyListCopy()
        {
            // Callers get a clone, so edits to it do not reach this manager's list.
            return m_dependencyList.Clone();
        }

        #region Component Dependencies
        internal bool ContainsComponentDependency(string dep)
        {
            return m_dependencyList.ContainsDependency(dep);
        }

        public IEnumerable<string> GetComponentDependencies(CyPrjMgmtDependencySetFlags types)
        {
            return m_dependencyList.GetDependencies(types);
        }

        /// <summary>
        /// Sets the component dependencies, returning a failed err,
        /// if the dependencies contain a circular dependency.
        /// </summary>
        public CyErr SetComponentDependencies(CyPrjMgmtDependencySet dependencyType,
                                              IEnumerable<string> dependencies,
                                              bool checkForCircularDependencies)
        {
            // NOTE: Should not allow circular dependencies with system components
            if (checkForCircularDependencies && dependencyType == CyPrjMgmtDependencySet.User)
            {
                CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();
                CyProjectDependencyMap map =
                    new CyProjectDependencyMap(CyPrjMgmtDependencyType.Component);
                // A fresh map is built for each call, so cycle detection starts from this project
                // and walks outward through the new dependencies.
                CyErr err = CheckDependencies(factory, map, this.m_parentProject.VirtualName, dependencies);
                if (err.IsOk == false)
                {
                    return err;
                }
            }

            // Check to see if the set is the same as old set.
            bool foundDifference = false;
            // The flags cast maps the single set to its matching flag value; the walk below
            // compares old and new entries pairwise, in order.
            IEnumerator<string> currentDepIter = m_dependencyList.GetDependencies((CyPrjMgmtDependencySetFlags)dependencyType).GetEnumerator();
            IEnumerator<string> newDepIter = dependencies.GetEnumerator();
            bool moveResult = true;
            bool newResult = true;
            do
            {
                moveResult = currentDepIter.MoveNext();
                newResult = newDepIter.MoveNext();
                // Different lengths end the walk. Example: old [A, B], new [A, B, C]; the third
                // MoveNext gives false for old and true for new, so a difference is found.
                if (moveResult != newResult)
                {
                    // NOTE: different length lists
                    foundDifference = true;
                    break;
                }
                // Both lists ran out together with every pair equal, so nothing has changed and no
                // events are raised.
                if (moveResult == false && newResult == false)
                {
                    break;
                }
                // The comparison is positional, so [A, B] versus [B, A] counts as a difference
                // even though the members match.
                if (CyBasic.StringEqual(currentDepIter.Current, newDepIter.Current) == false)
                {
                    foundDifference = true;
                    break;
                }
            } while (true);

            if (foundDifference == true)
            {
                // The list is only replaced, and the project marked modified, when a difference
                // was found; a failed set returns before any event is raised.
                CyErr err = m_dependencyList.SetDependencies(dependencyType, dependencies);
                if (err.IsOk == false)
                {
                    return err;
                }
                PostSearchPathUpdate();
                m_parentProject.OnModified();
            }
            return CyErr.Ok;
        }

        public CyErr CheckForCircularDependencies()
        {
            CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();
            CyProjectDependencyMap map = new CyProjectDependencyMap(CyPrjMgmtDependencyType.Component);
            // Checks every stored set, System included, unlike SetComponentDependencies, which
            // checks only a new User set.
            return CheckDependencies(factory, map, this.m_parentProject.VirtualName, GetComponentDependencies(CyPrjMgmtDependencySetFlags.All));
        }

        /// <summary>
        /// Check for Circular dependencies.
        /// </summary>
        private CyErr CheckDependencies(CyPrjMgmtPrjFactory factory,
                                        CyProjectDependencyMap map,
                                        string projectName,
                                        IEnumerable<string> dependencies)
        {
            // Records this project's edges in the shared map first; a failure from the map is
            // passed straight up and stops the whole walk.
            CyErr err = map.AddProject(projectName, dependencies);
            if (err.IsOk == false)
            {
                return err;
            }
            // For each dependency, its own user dependencies are found and then walked
            // depth-first, so the map gathers the whole reachable graph.
            foreach (string dep in dependencies)
            {
                IEnumerable<string> userDeps = null;
                // Projects the factory knows are asked for their live user dependencies; a failed
                // lookup or a project without a component manager leaves userDeps null.
                if (factory.IsKnownProject(dep))
                {
                    CyRsltOrErr<CyPrjMgmtProject> foundProject = factory.GetProjectInstance(dep, false);
                    ICyComponentManager componentMgr =
                        foundProject.IsOk ? foundProject.Value as ICyComponentManager : null;
                    if (componentMgr != null)
                    {
                        userDeps = componentMgr.GetComponentDependencies(CyPrjMgmtDependencySetFlags.User);
                    }
                }
                else
                {
                    // Other dependencies are read from their project file on disk; either of the
                    // two project serialization types supplies its saved user dependencies.
                    CyRsltOrErr<CyPrjMgmtProjectSerialize> desFile =
                        CyPrjMgmtXmlSerializationTools.DeserializeProject(dep);
                    if (desFile.IsOk)
                    {
                        CyPrjMgmtProjectPrivoNoLibSerialize userProj = desFile.Value as CyPrjMgmtProjectPrivoNoLibSerialize;
                        CyPrjMgmtProjectPrivoNoExeSerialize devProj = desFile.Value as CyPrjMgmtProjectPrivoNoExeSerialize;
                        if (userProj != null)
                        {       
                            // An empty list is passed as the third argument here, whereas
                            // DeserializationCleanup passes its default system dependencies.
                            userDeps = CyPrjMgmtComponentMgrSerialize.CreateCanonicalDeps(userProj.ComponentManager.UserDependencies, dep,
                                                                                          new List<string>());
                        }
                        else if (devProj != null)
                        {
                            userDeps = CyPrjMgmtComponentMgrSerialize.CreateCanonicalDeps(devProj.ComponentManager.UserDependencies, dep,
                                                                                          new List<string>());
                        }
                    }
                }

                // Projects already in the map are not walked again, which keeps shared
                // dependencies from being revisited; dependencies whose list could not be read are
                // skipped.
                if (map.ContainsProject(dep) == false && userDeps != null)
                {
                    err = CheckDependencies(factory, map, dep, userDeps);
                    if (err.IsOk == false)
                    {
                        return err;
                    }
                }
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Raises COMPONENT_STRUCTURE_CHANGE for the parent project after its dependency set
        /// changes or a dependency project loads.
        /// </summary>
        private void PostSearchPathUpdate()
        {
            ICyProjectMarker projMarker = m_parentProject.Project.GetAsMarker();
            CyApp.GetCurrentApp().RfrMgr.RaiseEvent(CyRfrMgrAction.COMPONENT_STRUCTURE_CHANGE, projMarker);
        }
        #endregion

        public CyPrjMgmtComponent CreateComponent(ICyComponentManager parent,
                                                  string newComponent,
                                                  out CyErr errors)
        {
            // The new component's path is used as its virtual name, and the on-disk folder is
            // looked up by that same name.
            CyAbsPath virtualPath = CyAbsPath.Convert(newComponent).Value;
            CyPrjMgmtComponent cyc = new CyPrjMgmtComponent(virtualPath);

            bool folderExists = Directory.Exists(cyc.VirtualName);
            // An existing folder is reused unless the user answers NO; any other answer continues
            // without creating the folder.
            if (folderExists == true)
            {
                CyStsMsgDisp.CyDialogResult result = prj.AlreadyExistsPromptOverwrite(CyApp.CurrentMsgMgr, cyc.VirtualName);
                if (result == CyStsMsgDisp.CyDialogResult.NO)
                {
                    errors = new CyErr("Overwrite permission was denied by the user.");
                    return null;
                }
            }
            else
            {
                errors = cyc.CreateFolderOnDisk();
                if (errors.IsOk == false)
                {
                    return null;
                }
            }

            // If adding the item fails, only a folder created by this call is deleted; a folder
            // that already existed is left in place.
            errors = parent.AddItem(cyc, false, false);
            if (errors.IsOk == false)
            {
                if (folderExists == false)
                {
                    // The folder was created by this method, clean up
                    CyDirectory.Delete(cyc.VirtualName); 
                }
                return null;
            }

            return cyc;
        }

        /// <summary>
        /// Replaces the whole dependency list with the parent's default component dependencies,
        /// discarding any previous System and User sets.
        /// </summary>
        protected bool UpdateSearchPath()
        {
            m_dependencyList = CyPrjMgr.GetDefaultDependencyList(m_parentProject.VirtualName,
                                                  CyPrjMgmtDependencyType.Component);
            return true;
        }

        internal void CheckForComponentChange(CyPrjMgmtItem item, bool isAdd)
        {
            // Only component items, or items nested under one, reach the Library.
            if (item is CyPrjMgmtComponent || item.IsDescendantOfType(typeof(CyPrjMgmtComponent)))
            {
                // During a batch, adds are queued and passed on together when the batch ends;
                // removals always go to the Library at once.
                if (isAdd && BatchUpdateInProgress)
                {
                    m_batchUpdatedItems.Add(item);
                    return;
                }

                if (Library != null)
                {
                    Library.ComponentChanged(item, isAdd);
                }
            }
        }

        private List<CyPrjMgmtItem> m_batchUpdatedItems = new List<CyPrjMgmtItem>();
        private int batchUpdateCounter;
        /// <summary>
        /// Works as a nesting counter: setting true increments and setting false decrements.
        /// Example: true, true, false leaves 1 and nothing is flushed; one more false gives 0 and
        /// the queued adds are sent in one BatchUpdate call.
        /// </summary>
        public bool BatchUpdateInProgress
        {
            get { return batchUpdateCounter > 0; }
            set 
            {
                if (value)
                {
                    batchUpdateCounter++;
                }
                else
                {
                    batchUpdateCounter--;
                }
                if (batchUpdateCounter == 0 && m_batchUpdatedItems.Count > 0)
                {
                    // The whole queue is sent with the project of its first item, then cleared.
                    Library.BatchUpdate(m_batchUpdatedItems[0].Project, m_batchUpdatedItems);
                    m_batchUpdatedItems.Clear();
                }
            }
        }


        internal void RefreshFromOther(CyPrjMgmtComponentMgr other)
        {
            // Takes a clone, so later edits to either manager's list do not affect the other.
            m_dependencyList = other.m_dependencyList.Clone();
        }
        /// <summary>
        /// Customizers are allowed when the project directory lies under the install location, the
        /// installed components path, a kit directory, a customizer security path from the add-in
        /// manager, or a path in the saved ComponentSecurePath setting.
        /// </summary>
        public bool AreCustomizersAllowed()
        {
            // Check what settings are allowed
            CyAddinManager addinMgr = CyAddinManager.GetAppPlugin();
            {
                CyErr err;
                CyApp app = CyApp.GetCurrentApp();
                CyPathUtil pathUtil = app.PathUtil;
                string canonPath = pathUtil.CreateCanonical(this.m_parentProject.VirtualDirectoryName, Environment.CurrentDirectory, out err);
                // A trailing separator is added to both paths before the prefix test. Example:
                // project C:\Inst2\P\ does not match install C:\Inst\, which it would without the
                // separator.
                canonPath = canonPath + Path.DirectorySeparatorChar;

                string canonInstall = pathUtil.CreateCanonical(app.InstallLocation, Environment.CurrentDirectory, out err);
                canonInstall = canonInstall + Path.DirectorySeparatorChar;
                if (canonPath.StartsWith(canonInstall, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                // NOTE: If a new install is attempted, components that installed correctly will find
                // cust dlls inside * package files.
                CyRsltOrErr<CyAbsPath> componentInstalledPathResult = CyPrjMgr.GetCurrentInstalledComponentsPath();
                // A failed lookup of the installed components path skips this test rather than
                // failing the method.
                if (componentInstalledPathResult.IsOk &&
                    canonPath.StartsWith(componentInstalledPathResult.Value.DirectoryName + Path.DirectorySeparatorChar))
                {
                    return true;
                }

                if (addinMgr != null)
                {
                    foreach (CyKitInfo kitInfo in addinMgr.Kits)
                    {
                        string kpp = pathUtil.CreateCanonical(kitInfo.Directory, Environment.CurrentDirectory, out err);
                        kpp = kpp + Path.DirectorySeparatorChar;
                        if (canonPath.StartsWith(kpp, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }

                    foreach (string str in addinMgr.CustomizerSecurityPathsForThisUnitTest)
                    {
                        string canonUtil = pathUtil.CreateCanonical(str, Environment.CurrentDirectory, out err);
                        canonUtil = canonUtil + Path.DirectorySeparatorChar;
                        if (canonPath.StartsWith(canonUtil, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }

                CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
                // Holds entries added by AskUserForPermissionToLoadCustomizer once the user has
                // agreed.
                foreach (string str in settings.ComponentSecurePath)
                {
                    string canUtilMeth = pathUtil.CreateCanonical(str, Environment.CurrentDirectory, out err);
                    canUtilMeth = canUtilMeth + Path.DirectorySeparatorChar;
                    if (canonPath.StartsWith(canUtilMeth, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true with no prompt when customizers are allowed, when there is no parent, or
        /// when the project has no customizer; otherwise permission comes from the command-line
        /// override or a YES answer.
        /// </summary>
        public bool AskUserForPermissionToLoadCustomizer()
        {
            if (AreCustomizersAllowed() == false 
                && this.m_parentProject != null 
                && HasCustomizer())
            {
                bool output = false;

                // Check for command line parameter
                CyPrjMgr prjManager = CyPrjMgr.GetAppPlugin();
                if (prjManager.DisableCustomizerSecurityChecks)
                {
                    output = true;
                }
                else if (CyApp.GetCurrentApp().IsGraphical &&
                         CyApp.GetCurrentApp().InvokeRequired == false)
                {
                    CyStsMsgDisp.CyDialogResult result = prj.AskForCustSecurity(CyApp.CurrentMsgMgr,
                        m_parentProject.Project.DisplayName);
                    if (result == CyStsMsgDisp.CyDialogResult.YES)
                    {
                        output = true;
                    }
                }

                if (output)
                {
                    // The project directory is added to the secure paths unless an existing entry
                    // is already a lower-case prefix of it. Example: entry C:\Work already covers
                    // C:\Work\Proj, so nothing is added.
                    bool addEntry = true;
                    List<string> newPath = new List<string>();
                    foreach (string str in CyApp.AquireSettings<CyPrjMgmtSettings>().ComponentSecurePath)
                    {
                        newPath.Add(str);
                        if (m_parentProject.VirtualDirectoryName.ToLower().StartsWith(str.ToLower()))
                        {
                            addEntry = false;
                        }
                    }

                    if (addEntry)
                    {
                        newPath.Add(m_parentProject.VirtualDirectoryName);
                    }

                    // The settings are saved, and SHOW_VIRTUAL_PATH is raised with
                    // COMPONENT_SEC_PATH as the reason so views can refresh.
                    CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
                    settings.ComponentSecurePath = newPath.ToArray();
                    settings.Save();

                    CyApp.Current.RfrMgr.RaiseEvent(CyRfrMgrAction.SHOW_VIRTUAL_PATH,
                        m_parentProject.Project.GetAsMarker(), CySsModelRefreshReasons.COMPONENT_SEC_PATH);
                }

                return output;
            }
            return true;
        }

        public bool HasCustomizer()
        {
            // Only top-level components are scanned; a project with none returns false, even when
            // a project customizer DLL exists.
            foreach (CyPrjMgmtComponent cycomponent in m_parentProject.AllItems<CyPrjMgmtComponent>(
                       SearchOption.TopDirectoryOnly, true))
            {
                // Check for for customizer
                CyComponentMaster component = Library.GetComponentMaster(cycomponent.DisplayName,
                    DralaZaelector.EXIST_SELECTOR);

                // HasProjectCustomizerDll is checked inside the loop, so the first component makes
                // it count when the project DLL exists.
                if (component.HasRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_DLL) ||
                    component.HasRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_SRC) ||
                    HasProjectCustomizerDll())
                {
                    return true;
                }
            }
            return false;
        }

        private bool HasProjectCustomizerDll()
        {
            // The project customizer DLL uses the project's name-restricted file name with a .dll
            // extension.
            string projectCustomizer = CyPrjMgmtNameRestrictedFile.CreateName(m_parentProject.Project, ".dll");
            return File.Exists(projectCustomizer);
        }

        static public CyErr CreatePreBuildCustomizer(CyPrjMgmtProject proj)
        {
            string fullCustDir;
            ICyComponentManager compMgr = proj as ICyComponentManager;
            // BuildIfNeeded reports the built DLL's path; the copy runs only when the build
            // succeeded and that file exists.
            CyErr err = CyCustomizerBuilder.BuildIfNeeded(compMgr, out fullCustDir);
            if (err.IsOk && String.IsNullOrEmpty(fullCustDir) == false && File.Exists(fullCustDir))
            {
                string destDllFile = CyPrjMgmtNameRestrictedFile.CreateName(proj, ".dll");
                err = CyFile.Copy(fullCustDir, destDllFile, true);
                if (err.IsOk)
                {
                    CyAbsPath canonBuilderDll = CyAbsPath.Convert(destDllFile).Value;
                    // The copied DLL is added as a project file, and the project saved, only if it
                    // is not already an item; a repeat call just overwrites the file.
                    if (proj.FindItemByCanonicalName<CyPrjMgmtItem>(canonBuilderDll, true) == null)
                    {
                        CyPrjMgmtFile customizerFile = new CyPrjMgmtFile(canonBuilderDll, CyBuildType.NONE, false);
                        proj.AddFile(customizerFile);
                        proj.Save();
                    }
                }
            }
            return err;
        }

        #region ICyBuildable Members

        string ICyBuildable.Name
        {
            get { return this.m_parentProject.DisplayName + " Customizers"; }
        }

        private CyErr SetupBuild(ref ICollection<CyBuildStep> buildSteps,
                                 ref ICollection<CyBuildPhaseData> progressPoints)
        {
            string fullCustDir;
            CyErr err = CyErr.Ok;
            // The step runs later when the build system invokes it; any error from BuildIfNeeded
            // is reduced to a Failed status.
            CyBuildStepDelegate customizerBuild = (ICyBuildProgressMonitor monitor) =>
                {
                    CyErr subErr = CyCustomizerBuilder.BuildIfNeeded(m_parentProject, monitor, false, out fullCustDir);
                    if (subErr.IsOk == false)
                    {
                        return CyBuildStatus.Failed;
                    }

                    return CyBuildStatus.Succeeded;
                };

            buildSteps.Add(new CyBuildStep("Building Customizers", customizerBuild));
            // The three customizer build phases are registered as progress points for this step.
            progressPoints.Add(CyCustomizerBuilder.PHASE_RESOURCES);
            progressPoints.Add(CyCustomizerBuilder.PHASE_BUILD);
            progressPoints.Add(CyCustomizerBuilder.PHASE_CLEANUP);
            return err;
        }

        private CyErr SetupRebuild(ref ICollection<CyBuildStep> buildSteps,
                                   ref ICollection<CyBuildPhaseData> progressPoints)
        {
            // A rebuild sets up the same step and phases as a build.
            return SetupBuild(ref buildSteps, ref progressPoints);
        }

        CyErr ICyBuildable.SetupBuild(CyBuildAction buildAction, IEnumerable<CyBuildContext> buildContexts,
                                      out ICollection<CyBuildStep> buildSteps,
                                      out ICollection<CyBuildPhaseData> progressPoints)
        {
            // Both collections are created first so that every branch, including CLEAN, hands back
            // empty rather than null collections.
            buildSteps = new List<CyBuildStep>();
            progressPoints = new List<CyBuildPhaseData>();

            CyErr err;
            switch (buildAction)
            {
                case CyBuildAction.BUILD:
                    err = SetupBuild(ref buildSteps, ref progressPoints);
                    break;
                case CyBuildAction.REBUILD:
                    err = SetupRebuild(ref buildSteps, ref progressPoints);
                    break;
                // Cleaning has no step of its own here, so it succeeds with no work.
                case CyBuildAction.CLEAN:
                    err = CyErr.Ok;
                    break;
                default:
                    err = new CyErr("Unhandled build action: " + buildAction);
                    break;
            }
            return err;
        }

        void ICyBuildable.FinishBuild(bool success)
        {
            // Nothing to do
        }

        string ICyBuildable.GetBuildLogFileName(CyBuildAction action)
        {
            return m_parentProject.GetBuildLogFileName(action);
        }
        #endregion

        internal CyErr IsChangeLegal(CyPrjMgmtItem item)
        {
            if (m_parentProject == null)
            {
                return CyErr.Ok;
            }
            // A component must lie inside the project directory. The directory is trimmed and
            // given one separator, so C:\P and C:\P\ both become C:\P\; an item named C:\PX\C is
            // then rejected.
            if ((item is CyPrjMgmtComponent) &&
                item.VirtualName.StartsWith(m_parentProject.VirtualDirectoryName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) == false)
            {
                return new CyErr(string.Format(CyPrjMgmtResource.IllegalComp,
                                               m_parentProject.VirtualDirectoryName, item.VirtualName));
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Caches are rebuilt before the Library is told of the rename.
        /// </summary>
        internal void Rename(string oldCanName, string newCanName)
        {
            this.UpdateCaches();
            this.Library.ProjRenamed(oldCanName, newCanName);
        }

        /// <summary>
        /// Updates the entry for a renamed project in this project's dependency list; caches and
        /// the Library are not touched.
        /// </summary>
        internal void ProjNameChanged(string oldCanName, string newCanName)
        {
            m_dependencyList.RenameDependency(oldCanName, newCanName);
        }

    }
}
