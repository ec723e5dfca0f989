/*
 * Keeps a project's component dependencies (a System set and a User set), its component library,
 * two expression type managers and two type caches, and saves and loads them as XML. ReadXml only
 * records the persisted dependency paths and ignored system dependencies. SetParent must come
 * next: it creates the library, turns those recorded lists into the live dependency list through
 * UpdateSearchPath, and then rebuilds the caches. Changes to the User set are checked for circular
 * dependencies, post a search-path adjustment event and mark the project modified. The class also
 * builds block customizers as a build step, and it decides whether a project's customizers may run
 * by checking trusted directories or asking the user. Close undoes the event subscription made by
 * the constructor.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Customizer;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// The GUID is read back through typeof(...).GUID to form XmlGuidTag, so changing it changes
    /// the tag tied to this type.
    /// </summary>
    [Guid("495451FE-D201-4d01-B22D-5D3F5609AC37")]
    [CyTypeMapper]
    public class CyPrjMgmtBlockMgr : IXmlSerializable, ICyBuildable
    {
        #region Public Constants
        /// <summary>
        /// Derived from the class's Guid attribute, so this tag and the attribute must stay in
        /// step.
        /// </summary>
        internal static readonly string XmlGuidTag = CyXmlSerializableTools.CreateGuidString(typeof(CyPrjMgmtBlockMgr).GUID);
        #endregion

        #region Private Constants
        /// <summary>
        /// Element name that Deserialize compares against to send the type manager's subtree to
        /// DeserializeTypeMgr instead of the misc serializer.
        /// </summary>
        private static readonly string TypeMgrTag = CyXmlSerializableTools.CreateGuidString(typeof(CyExprTypeMgr).GUID);

        /// <summary>
        /// Written by WriteXml; ReadXml accepts versions 2 to 4 with one layout, rejects 1, and
        /// throws for any other value.
        /// </summary>
        private const int   XML_SCHEMA_VERSION   = 4;
        /// <summary>
        /// Written as the xml_contents_version attribute; UpdateSearchPath adds the default User
        /// dependencies only when a loaded file's value is below 1.
        /// </summary>
        private const int   XML_CONTENTS_VERSION = 1;

        #endregion

        #region Members

        /// <summary>
        /// Deserialize passes every child element it does not recognise to this serializer, and
        /// WriteXml writes its data after the known elements.
        /// </summary>
        CyXmlMiscSerializer m_miscSerializer;

        /// <summary>
        /// Assigned in SetParent; almost every method dereferences it, so SetParent must run before
        /// them.
        /// </summary>
        ICyBlockManager m_parentProject = null;
        CyLibrary       m_library       = null;
        CyExprTypeMgr   m_typeMgr       = null;
        CyExprTypeMgr   m_aggTypeMgr    = null;
        /// <summary>
        /// Replaced by ReadXml; int.TryParse sets it to 0 when the attribute is missing or not
        /// numeric, so such files count as older than version 1.
        /// </summary>
        int m_deserialized_XmlContentsVersion = XML_CONTENTS_VERSION;

        /// <summary>
        /// Plugin factory that UpdateCaches uses to create both type caches for the parent project.
        /// </summary>
        CyTypeCacheFactoryBase m_typeCacheFactory;
        ICyProjectTypeCache    m_projectTypeCache;
        IDralaLixTypeCache     m_designTypeCache;
        /// <summary>
        /// Live dependency list with separate System and User sets; replaced wholesale by
        /// UpdateSearchPath and RefreshFromOther.
        /// </summary>
        CyDependencyList m_dependencyList;
        /// <summary>
        /// Block items added while BatchUpdateInProgress is true; flushed to the library in one
        /// call when the batch counter returns to zero.
        /// </summary>
        private List<CyPrjMgmtItem> m_batchUpdatedItems = new List<CyPrjMgmtItem>();

        /// <summary>
        /// Persistent names of default System dependencies that the saved file marks as ignored;
        /// UpdateSearchPath consumes them and sets the field to null.
        /// </summary>
        List<string>   m_deserializedIgnoredDeps;
        /// <summary>
        /// Persistent User dependency paths from the file; null means no library_deps element was
        /// read, which makes UpdateSearchPath fall back to the default dependency list.
        /// </summary>
        List<string>   m_deserializedPath;

        #endregion

        #region Properties

        public CyLibrary Library
        {
            get
            {
                return m_library;
            }
        }

        public CyExprTypeMgr TypeMgr 
        { 
            get
            {
                return m_typeMgr;
            }

            set
            {
                m_typeMgr = value;
            }
        }

        public CyExprTypeMgr AggTypeMgr
        {
            get
            {
                return m_aggTypeMgr;
            }
        }

        public ICyProjectTypeCache ProjectTypeCache
        {
            get
            {
                return m_projectTypeCache;
            }
        }
        
        public IDralaLixTypeCache DesignTypeCache
        {
            get
            {
                return m_designTypeCache;
            }
        }
        #endregion

        #region Construction/Destruction

        /// <summary>
        /// Constructor
        /// </summary>
        public CyPrjMgmtBlockMgr()
        {
            // Starts empty; it is filled only when SetParent calls UpdateSearchPath.
            m_dependencyList = new CyDependencyList();

            m_typeMgr    = new CyExprTypeMgr("PrjMgmtTypeMgr");
            m_aggTypeMgr = new CyExprTypeMgr("PrjMgmtAggTypeMgr");

            // Kept so that UpdateCaches can recreate the caches after SetParent and after a
            // rename.
            m_typeCacheFactory = CyTypeCacheFactoryBase.GetAppPlugin();

            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            // The handler keeps this instance reachable from the project manager plugin until
            // Close removes it.
            prjMgr.EventProjectLoadedUnloaded += CyPrjMgmtProject_EventProjectLoadedUnloaded;

            // Must exist before ReadXml runs, because Deserialize feeds unknown elements to it.
            m_miscSerializer = new CyXmlMiscSerializer();
        }

        /// <summary>
        /// Reacts when a project is loaded: if it is one of this project's User dependencies, the
        /// search path must be recomputed.
        /// </summary>
        private void CyPrjMgmtProject_EventProjectLoadedUnloaded(object sender, CyPrjMgmtPrjStatusEventArgs e)
        {
            if (e.IsAdd == false)
            {
                return;     // We only care about project adds.
            }

            // Only the User set is scanned; one matching dependency is enough, and the break stops
            // a second event from being posted.
            IEnumerable<string> dependencies = this.GetComponentDependencies(CyPrjMgmtDependencySetFlags.User);
            foreach (string dependency in dependencies)
            {
                if (CyBasic.StringEqual(dependency, e.Project.CanonicalName))
                {
                    this.PostSearchPathUpdate();
                    break;
                }
            }
        }

        /// <summary>
        /// Expects SetParent to have run, since that is where m_library is created.
        /// </summary>
        internal void Close()
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            prjMgr.EventProjectLoadedUnloaded -= CyPrjMgmtProject_EventProjectLoadedUnloaded;

            m_library.Close();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Order matters: the library must exist before UpdateCaches refreshes it, and the
        /// dependency list must be rebuilt from the deserialized data before the caches are created
        /// from the project.
        /// </summary>
        internal void SetParent(CyPrjMgmtProject parent)
        {
            m_parentProject = parent;

            m_library = new CyLibrary(m_parentProject);

            UpdateSearchPath();
            UpdateCaches();
        }

        /// <summary>
        /// Refreshes the library, replaces both caches and then raises a Changed event for the
        /// project marker, so listeners see the new caches.
        /// </summary>
        private void UpdateCaches()
        {
            m_library.Refresh();
            m_projectTypeCache = m_typeCacheFactory.CreateProjectTypeCache(m_parentProject);
            m_designTypeCache = m_typeCacheFactory.CreateDesignTypeCache(m_parentProject);

            ICyProjectMarker marker = m_parentProject.Project.GetAsMarker();
            CyApp.GetCurrentApp().RfrMgr.RaiseEvent(CyRfrMgrAction.Changed, marker);
        }

        /// <summary>
        /// Returns a clone, so callers cannot change this manager's list through the result.
        /// </summary>
        public CyDependencyList GetDependencyListCopy()
        {
            return m_dependencyList.Clone();
        }

        /// <summary>
        /// Looks the name up in every set of the live list.
        /// </summary>
        internal bool ContainsComponentDependency(string dep)
        {
            return m_dependencyList.ContainsDependency(dep);
        }

        public IEnumerable<string> GetComponentDependencies(CyPrjMgmtDependencySetFlags types)
        {
            return m_dependencyList.GetDependencies(types);
        }

        /// <summary>
        /// Checks for circular dependencies only when the User set is replaced and the caller asks
        /// for it. The new list is then compared with the old one element by element, so order
        /// counts: old [A, B] against new [B, A] differs at the first element and counts as a
        /// change. The list is stored, a search-path event is posted and the project is marked
        /// modified only when something differs. An unchanged list returns Ok with no side effects.
        /// </summary>
        public CyErr SetComponentDependencies(CyPrjMgmtDependencySet dependencyType, IEnumerable<string> dependencies, bool checkForCircularDependencies)
        {
            if (checkForCircularDependencies && dependencyType == CyPrjMgmtDependencySet.User)
            {
                CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();
                CyProjectDependencyMap map = new CyProjectDependencyMap(CyPrjMgmtDependencyType.Component);
                CyErr err = CheckDependencies(factory, map, m_parentProject.CanonicalName, dependencies);
                if (!err.IsOk)
                {
                    return err;
                }
            }

            // Have the lists changed
            bool changed = false;
            // The set value is cast to the flags type, so each set's enum value must equal the
            // matching flag value.
            IEnumerator<string> olddeps = m_dependencyList.GetDependencies((CyPrjMgmtDependencySetFlags)dependencyType).GetEnumerator();
            IEnumerator<string> newdeps = dependencies.GetEnumerator();
            bool newdepsHasNext = true;
            bool olddepsHasNext = true;
            do
            {
                newdepsHasNext = newdeps.MoveNext();
                olddepsHasNext = olddeps.MoveNext();
                // One sequence ended before the other, so the lengths differ; for example, old [A]
                // against new [A, B] stops here on the second step.
                if (newdepsHasNext != olddepsHasNext)
                {
                    changed = true;
                    break;
                }

                // Both ended together with every pair equal, so the lists match.
                if (!newdepsHasNext && !olddepsHasNext)
                {
                    break;
                }

                // Names are compared with CyBasic.StringEqual, not with ==.
                if (!CyBasic.StringEqual(olddeps.Current, newdeps.Current))
                {
                    changed = true;
                    break;
                }

            } while (true);

            if (changed)
            {
                // The event and the modified flag are skipped if the list rejects the new set.
                CyErr result = m_dependencyList.SetDependencies(dependencyType, dependencies);
                if (result.IsOk == false)
                {
                    return result;
                }

                PostSearchPathUpdate();
                m_parentProject.OnModified();
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Checks this project's System and User sets, while the projects it reaches are walked
        /// only through their User sets (see CheckDependencies).
        /// </summary>
        public CyErr CheckForCircularDependencies()
        {
            CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();
            CyProjectDependencyMap map = new CyProjectDependencyMap(CyPrjMgmtDependencyType.Component);
            return CheckDependencies(factory, map, m_parentProject.CanonicalName, this.GetComponentDependencies(CyPrjMgmtDependencySetFlags.All));
        }

        /// <summary>
        /// Walks the dependency graph depth first. Each project and its dependencies are added to
        /// the shared map, and an error from the map is returned at once. Dependencies that cannot
        /// be loaded are skipped. Only projects that are ICyBlockManager instances and are not yet
        /// in the map are walked further, so each project is visited once. For example, if A
        /// depends on B and C, B is walked with B's User set, and if C fails to load it is skipped
        /// and the result stays Ok.
        /// </summary>
        private CyErr CheckDependencies(CyPrjMgmtPrjFactory factory, CyProjectDependencyMap map, string projectName, IEnumerable<string> dependencies)
        {
            CyErr err = map.AddProject(projectName, dependencies);
			
            if (err.IsOk == false)
            {
                return err;
            }

            foreach (string dependency in dependencies)
            {
                // The out parameter overwrites err on every pass, which is why the failure case
                // below resets it before continuing.
                CyPrjMgmtProject project = factory.GetProjectInstance(dependency, out err);
                if (err.IsOk == false)
                {
                    // report bad dependencies to the user with other dependency info.
                    err = CyErr.Ok; // ignore error or we'll break out of the dependency loop.
                    continue;
                }
                ICyBlockManager blockMgr = project as ICyBlockManager;
                if (blockMgr != null && !map.ContainsProject(blockMgr.CanonicalName))
                {
                    IEnumerable<string> getdeps = blockMgr.GetComponentDependencies(CyPrjMgmtDependencySetFlags.User);
                    err = CheckDependencies(factory, map, blockMgr.CanonicalName, getdeps);
                    if (err.IsOk == false)
                    {
                        return err;
                    }
                }
            }

            // Every non-Ok result has already been returned, so this value is always Ok.
            return err;
        }

        /// <summary>
        /// Tells listeners through the parent project that this project's search path must be
        /// adjusted.
        /// </summary>
        private void PostSearchPathUpdate()
        {
            ICyProjectMarker marker = m_parentProject.Project.GetAsMarker();
            m_parentProject.SendPrjEvent(CyRfrMgrAction.AdjustSearchPath, marker);
        }

		/// <summary>
        /// Create a new folder block.
        /// </summary>
        /// <param name="parent">Block manager that receives the new block.</param>
        /// <param name="newBlock">Canonical path>\<name> of new block</param>
        /// <param name="errors">Message list.</param>
        /// <returns>CyPrjMgmtBlock if successful else null.</returns>
        public CyPrjMgmtBlock CreateBlock(ICyBlockManager parent, string newBlock, out CyErr errors)
        {
            // The block's canonical name is used directly as the folder path.
            CyPrjMgmtBlock block = new CyPrjMgmtBlock(newBlock);
            // Records whether the folder existed, so the rollback below deletes only a folder this
            // call created.
            bool newBlockDirExisted = Directory.Exists(block.CanonicalName);
            if (newBlockDirExisted)
            {
                // Any answer other than NO goes on and reuses the existing folder.
                CyStsMsgDisp.CyDialogResult result = prj.AlreadyExistsPromptOverwrite(CyApp.CurrentMsgMgr, block.CanonicalName);
                if (result == CyStsMsgDisp.CyDialogResult.NO)
                {
                    errors = new CyErr("Overwrite permission was denied by the user.");
                    return null;
                }
            }
            else
            {
                errors = block.CreateFolderOnDisk();
                if (errors.IsNotOK)
                {
                    return null;
                }
            }

            // If the parent rejects the block, the folder is removed only when this call created
            // it; a folder that already existed is left in place.
            errors = parent.AddItem(block, false, false);
            if (errors.IsNotOK)
            {
                if (!newBlockDirExisted)
                {
                    CyDirectory.Delete(block.CanonicalName);
                }
                return null;
            }

            return block;
        }

        /// <summary>
        /// Rebuilds the dependency list from the data ReadXml recorded. With no saved path list,
        /// the defaults for the project are used. Otherwise the System set is the defaults minus
        /// the ignored entries, and the User set is built from the saved paths. It returns false if
        /// either set cannot be stored; in that case m_deserializedPath stays set.
        /// </summary>
        protected bool UpdateSearchPath()
        {
            if (m_deserializedPath == null)
            {
                // No library_deps element was read (for example, a new project), so the defaults
                // for the project name become the whole list.
                m_dependencyList = CyPrjMgr.GetDefaultDependencyList(m_parentProject.CanonicalName, CyPrjMgmtDependencyType.Component);
                return true;
            }

            string rootDir = m_parentProject.CanonicalDir;
            CyErr err;

            // copy system dependencies for ignoring the ones in the persistent file.
            List<string> systemDeps = new List<string>(CyPrjMgr.GetDefaultDependencies(m_parentProject.CanonicalName, CyPrjMgmtDependencySet.System, CyPrjMgmtDependencyTypeFlags.Component));

            // Each ignored entry is resolved against the project directory and then removed from
            // the default System list by case-insensitive comparison of the resolved full path.
            if (m_deserializedIgnoredDeps != null)
            {
                foreach (string deserializedIgnoredDep in m_deserializedIgnoredDeps)
                {
                    string relSystemDepName = deserializedIgnoredDep;
                    CyApp app = CyApp.GetCurrentApp();
                    CyPathUtil pathUtil = app.PathUtil;
                    string fullPath; string name;
                    pathUtil.GetNames(relSystemDepName, rootDir, out fullPath, out name, out err);
                    CyBasic.ListRemoveCaseInsensitive(systemDeps, fullPath);
                }
            }

            // Stores defaults minus ignored entries; for example, defaults {A, B, C} with B
            // ignored leaves {A, C}.
            err = m_dependencyList.SetDependencies(CyPrjMgmtDependencySet.System, systemDeps);

            if (err.IsOk == false)
            {
                return false;
            }

            // Cleared only after the System set has been stored.
            m_deserializedIgnoredDeps = null;

            List<string> userDeps = new List<string>();
            foreach (string libraryPath in m_deserializedPath)
            {
                string newPath = libraryPath;
                CyApp app = CyApp.GetCurrentApp();
                CyPathUtil cyPathUtil = app.PathUtil;
                // Only the first "$(" group in a path is rewritten to brace form, for example
                // "$(ROOT)\libs\x" becomes "${ROOT}\libs\x"; a group without a closing parenthesis
                // is left unchanged.
                int startIndex = newPath.IndexOf("$(");
                if (startIndex > -1)
                {
                    int endIndex = newPath.IndexOf(')', startIndex);
                    if (endIndex > -1)
                    {
                        string subString = newPath.Substring(startIndex, endIndex - startIndex + 1);
                        string replacement = subString.Replace("$(", "${");
                        replacement = replacement.Replace(")", "}");
                        // Replace changes every occurrence of that exact group in the path, not
                        // only the first one.
                        newPath = newPath.Replace(subString, replacement);
                    }
                }
                // The call sets err once, so when it fails, every name it returns produces the
                // same load-failure message.
                foreach (string dep in CyPrjMgr.GetCanonicalDependencyNames(newPath, rootDir, out err))
                {
                    if (err.IsNotOK)
                    {
                        // bad dependency - display without full path
                        string persistentDepName = System.IO.Path.GetFileName(newPath);
                        string projectName = m_parentProject.Name;
                        prj.LibraryDependencyLoadFailed(CyApp.CurrentMsgMgr, persistentDepName, projectName, err.Message);
                    }
                    else
                    {
                        // A name is added only when it is in neither the System list nor the User
                        // list so far (case-insensitive); this keeps the two sets disjoint and
                        // free of duplicates.
                        if (!CyBasic.ListContainsStringCaseInsensitive(systemDeps, dep) && !CyBasic.ListContainsStringCaseInsensitive(userDeps, dep))
                        {
                            userDeps.Add(dep);
                        }
                    }
                }
            }

            // we need to force the 'User' marker project to be added to the user dependency list 
            // as a special case for version prior to system dependency (xml contents version 1)
			if (!CyPrjMgr.IsSystemLibrary(m_parentProject.CanonicalName) && m_deserialized_XmlContentsVersion < 1)
            {
                // Defaults are added after the entries from the file, and any that are already
                // present are skipped.
                List<string> defaultUserDeps = new List<string>(CyPrjMgr.GetDefaultDependencies(m_parentProject.CanonicalName, 
                    CyPrjMgmtDependencySet.User, CyPrjMgmtDependencyTypeFlags.Component));
                foreach(string udpDep in defaultUserDeps)
                {
                    if (!CyBasic.ListContainsStringCaseInsensitive(userDeps, udpDep))
                    {
                        userDeps.Add(udpDep);
                    }
                }
            }
            
            // Uses the normal setter with the circular check enabled, so a cycle makes this method
            // return false and leaves m_deserializedPath set.
            err = SetComponentDependencies(CyPrjMgmtDependencySet.User, userDeps, true);
            if (err.IsOk == false)
            {
                return false;
            }

            m_deserializedPath = null;

            return true;
        }

        /// <summary>
        /// Called when a new item is added/deleted from a block manager
        /// </summary>
        /// <param name="container">What container the item belongs to</param>
        /// <param name="item">What item changed</param>
        /// <param name="isAdd">Was it added (true) or deleted (false) </param>
        internal void CheckForBlockChange(ICyBaseContainer container, CyPrjMgmtItem item, bool isAdd)
        {
            // Reacts to blocks and to items that are inside a block. Additions made during a batch
            // are held back; removals, and additions made outside a batch, go to the library at
            // once.
            if (item is CyPrjMgmtBlock || item.IsDescendantOfType(typeof(CyPrjMgmtBlock)))
            {
                if (isAdd && BatchUpdateInProgress)
                {
                    m_batchUpdatedItems.Add(item);
                    return;
                }

                this.Library.BlockChanged(item, isAdd);
            }
        }

        /// <summary>
        /// Acts as a nesting counter rather than a flag: each true increments and each false
        /// decrements. When the count reaches zero, the held additions go to the library in one
        /// call. For example, true, true, false leaves the count at 1 and keeps deferring; the next
        /// false brings it to 0 and flushes.
        /// </summary>
        public bool BatchUpdateInProgress
        {
            get
            {
                return batchUpdateCounter > 0;
            }
            set
            {
                if (value == true)
                {
                    batchUpdateCounter++;
                }
                else
                {
                    batchUpdateCounter--;
                }
                if (batchUpdateCounter == 0 && m_batchUpdatedItems.Count > 0)
                {
                    // The project of the first held item is used for the whole batch.
                    this.Library.BatchUpdate(m_batchUpdatedItems[0].Project, m_batchUpdatedItems);
                    // Cleared after the flush so the next batch starts empty.
                    m_batchUpdatedItems.Clear();
                }
            }
        }
        private int batchUpdateCounter;

        /// <summary>
        /// Copies only the dependency list, as a clone, so the two managers do not share it
        /// afterwards.
        /// </summary>
        internal void RefreshFromOther(CyPrjMgmtBlockMgr other)
        {
            m_dependencyList = other.m_dependencyList.Clone();
        }

        /// <summary>
        /// Checks whether customizers are always allowed.
        /// </summary>
        public bool AreCustomizersAllowed()
        {
            // Returns true when the project's directory is under the install location, any kit
            // directory, any path in CustomizerSecurityPathsForThisUnitTest, or any configured
            // secure component path. Kit and CustomizerSecurityPathsForThisUnitTest entries are
            // checked only when the add-in manager plugin exists. Relative paths are resolved
            // against the process's current directory.
            CyAddinManager addInMgr = CyAddinManager.GetAppPlugin();
            CyErr err;
            CyApp app = CyApp.GetCurrentApp();
            CyPathUtil pathUtil = app.PathUtil;

            // customizers are allowed below the install location, any kit folder and the secure paths
            string currentPath = pathUtil.CreateCanonical(System.IO.Path.GetDirectoryName(m_parentProject.CanonicalName), System.Environment.CurrentDirectory, out err);
            // A separator is appended to both sides so a prefix matches whole folders only:
            // "C:\Lib\" does not match "C:\Library\".
            currentPath += System.IO.Path.DirectorySeparatorChar;
            string cydsnPath = pathUtil.CreateCanonical(app.InstallLocation, System.Environment.CurrentDirectory, out err);
            cydsnPath += System.IO.Path.DirectorySeparatorChar;
            // Prefix tests ignore case with ordinal comparison.
            if (currentPath.StartsWith(cydsnPath, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (addInMgr != null)
            {
                foreach (CyKitInfo ki in addInMgr.Kits)
                {
                    string kitPath = pathUtil.CreateCanonical(ki.Directory, System.Environment.CurrentDirectory, out err);
                    kitPath += System.IO.Path.DirectorySeparatorChar;
                    if (currentPath.StartsWith(kitPath, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }

                foreach (string path in addInMgr.CustomizerSecurityPathsForThisUnitTest)
                {
                    string csPath = pathUtil.CreateCanonical(path, System.Environment.CurrentDirectory, out err);
                    csPath += System.IO.Path.DirectorySeparatorChar;
                    if (currentPath.StartsWith(csPath, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            // Settings are checked last and also when there is no add-in manager.
            foreach (string path in CyApp.AquireSettings<CyPrjMgmtSettings>().ComponentSecurePath)
            {
                string secureCompPath = pathUtil.CreateCanonical(path, System.Environment.CurrentDirectory, out err);
                secureCompPath += System.IO.Path.DirectorySeparatorChar;
                if (currentPath.StartsWith(secureCompPath, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check whether a project has a custom customizer and whether creators of the project has
        /// accepted to load and execute untrusted customizers from this project.
        /// </summary>
        /// <returns>true if we are allowed to execute customizers, else false.</returns>
        public bool CheckCustomizerSecurity()
        {
            // component is in a trusted area
            if (AreCustomizersAllowed())
            {
                return true;
            }

            // no project or no custom customizer: nothing to protect against
            if (m_parentProject == null || !HasCustomizer() )
            {
                return true;
            }

            // Ask the user unless the settings are read-only.
            if (!CyApp.GetCurrentApp().AppSettingsReadOnly)
            {
                return AskForCustomizerPermission();
            }
            return false;
        }

        /// <summary>
        /// Check if a project has a custom customizer.
        /// </summary>
        /// <returns>true if there is a custom customizer, else false.</returns>
        public bool HasCustomizer()
        {
            // Looks up each block's master by block name. It returns true when any master has a
            // customizer DLL or source representation, or when the project-level customizer DLL
            // exists. The DLL check runs only inside the loop, so a project with no blocks returns
            // false.
            foreach (CyPrjMgmtBlock block in ((ICyBaseContainer)m_parentProject).AllItems<CyPrjMgmtBlock>())
            {
                CyBlockMaster blockMaster = Library.GetBlockMaster(block.Name, CyBlockSelector.EXIST_SELECTOR);
                if (blockMaster.HasRepresentation(CyBlockRepTypeEnum.CUSTOMIZER_DLL) ||
                    blockMaster.HasRepresentation(CyBlockRepTypeEnum.CUSTOMIZER_SRC) ||
                    HasProjectCustomizerDll() )
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Ask the current user if he wants to allow executing of untrusted
        /// components in this project (i.e. in this folder).
        /// </summary>
        /// <returns>true if executing of untrusted components is allowed, else false.</returns>
        internal bool AskForCustomizerPermission()
        {
            // Asks only when there is no main framework or the call is already on the form's
            // thread; any other thread returns false without asking.
            WellaTo fw = WellaTo.MainFramework;
            if( fw == null || !fw.Form.InvokeRequired )
            {
                CyStsMsgDisp.CyDialogResult res = prj.AskForCustSecurity(CyApp.CurrentMsgMgr, m_parentProject.Project.Name);
                if( res == CyStsMsgDisp.CyDialogResult.YES )
                {
                    // The flag stays true only when the project directory does not start with any
                    // saved secure path (case-insensitive via ToLower); only then is the directory
                    // added.
                    bool inSecureSubfolder = true;

                    List<string> secureDirs = new List<string>();

                    // Every existing entry is copied, so the saved list keeps all previous paths.
                    foreach( string dir in CyApp.AquireSettings<CyPrjMgmtSettings>().ComponentSecurePath )
                    {
                        secureDirs.Add(dir);

                        if( m_parentProject.CanonicalDir.ToLower().StartsWith(dir.ToLower()) )
                        {
                            inSecureSubfolder = false;
                        }
                    }

                    if( inSecureSubfolder )
                    {
                        secureDirs.Add(m_parentProject.CanonicalDir);
                    }

                    // Writes the new list back and saves it, so later AreCustomizersAllowed calls
                    // find the directory in ComponentSecurePath and do not ask again.
                    CyPrjMgmtSettings ns = CyApp.AquireSettings<CyPrjMgmtSettings>();
                    ns.ComponentSecurePath = secureDirs.ToArray();
                    ns.Save();

                    // Only a YES answer reaches this point.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check if this component has a customizer specific for this component.
        /// </summary>
        /// <returns>true if there is a custom customizer, else false.</returns>
        private bool HasProjectCustomizerDll()
        {
            // The DLL name comes from CyPrjMgmtNameRestrictedFile.CreateName with a ".dll"
            // extension; this is the same name CreatePreBuildCustomizer copies to.
            string customizerDll = CyPrjMgmtNameRestrictedFile.CreateName(m_parentProject.Project, ".dll");
            return File.Exists(customizerDll);
        }

        /// <summary>
        /// Create a specific project customizer dll if there are custom customizers in 
        /// this project (component).
        /// </summary>
        public static CyErr CreatePreBuildCustomizer(CyPrjMgmtProject proj)
        {
            string customizerDll;
            ICyBlockManager mgr = proj as ICyBlockManager;
            
            CyErr err = CyCustomizerBuilder.BuildIfNeeded( mgr, proj.GlobalSettings, false, out customizerDll);

            if( err.IsOk && !String.IsNullOrEmpty(customizerDll) )
            {
                string prjCustomizerDll = CyPrjMgmtNameRestrictedFile.CreateName(proj, ".dll");
                err = CyFile.Copy(customizerDll, prjCustomizerDll, true);
                if( err.IsOk )
                {
                    CyPrjMgmtFile newDll = new CyPrjMgmtFile(prjCustomizerDll, CyBuildTypeMgr.NONE);
                    proj.AddFile(newDll);
                    proj.Save();
                }
            }

            return err;
        }

        #endregion

        #region ICyBuildable Members

        /// <summary>
        /// Shown as the project name followed by " Customizers".
        /// </summary>
        string ICyBuildable.Name
        {
            get
            {
                return m_parentProject.Name + " Customizers";
            }
        }

        /// <summary>
        /// The out collections are always created first, so callers get empty lists even for an
        /// unhandled action, which returns an error.
        /// </summary>
        CyErr ICyBuildable.SetupBuild(CyBuildAction buildAction, CyBuildContext buildContext, out ICollection<CyBuildStep> buildSteps, out ICollection<CyBuildPhaseData> progressPoints)
        {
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
                
                case CyBuildAction.CLEAN:
                    err = SetupClean(ref buildSteps, ref progressPoints);
                    break;
                
                default:
                    err = new CyErr("Unhandled build action: " + buildAction);
                    break;
            }
            return err;
        }
        
        /// <summary>
        /// No work is needed after a build.
        /// </summary>
        void ICyBuildable.FinishBuild(bool success)
        {
        }
        
        /// <summary>
        /// Uses the parent project's log file.
        /// </summary>
        string ICyBuildable.GetBuildLogFileName(CyBuildContext buildContext, CyBuildAction action)
        {
            return m_parentProject.GetBuildLogFileName(buildContext, action);
        }

        #endregion

        #region Private Customizer Build Methods


        /// <summary>
        /// Adds one step whose delegate runs later, during the build, and builds the parent's
        /// customizers with a progress monitor. A non-Ok result makes the step Failed. The three
        /// progress phases are added in the order resources, build, cleanup.
        /// </summary>
        private CyErr SetupBuild(ref ICollection<CyBuildStep> buildSteps, ref ICollection<CyBuildPhaseData> progressPoints)
        {
            string customizerDll;
            CyErr err = CyErr.Ok;
            CyBuildStepDelegate buildDelegate = delegate(CyBuildContext context, ICyBuildProgressMonitor monitor)
                                                      {
                                                          CyErr delegateErr = 
                                                          CyCustomizerBuilder.BuildIfNeeded(m_parentProject, m_parentProject.Project.GlobalSettings, 
                                                                                                         monitor, true, out customizerDll);
                                                          if( !delegateErr.IsOk )
                                                          {
                                                              return CyBuildStatus.Failed;
                                                          }
                                                          return CyBuildStatus.Succeeded;
                                                      };
            buildSteps.Add(new CyBuildStep("Building Customizers", buildDelegate));
            progressPoints.Add(CyCustomizerBuilder.PHASE_RESOURCES);
            progressPoints.Add(CyCustomizerBuilder.PHASE_BUILD);
            progressPoints.Add(CyCustomizerBuilder.PHASE_CLEANUP);
            return err;
        }

        /// <summary>
        /// Clean adds no steps and always succeeds.
        /// </summary>
        private CyErr SetupClean(ref ICollection<CyBuildStep> buildSteps, ref ICollection<CyBuildPhaseData> progressPoints)
        {
            return CyErr.Ok;
        }

        /// <summary>
        /// Rebuild runs the clean setup and then the build setup, so it produces the same single
        /// step as BUILD.
        /// </summary>
        private CyErr SetupRebuild(ref ICollection<CyBuildStep> buildSteps, ref ICollection<CyBuildPhaseData> progressPoints)
        {
            CyErr err = SetupClean(ref buildSteps, ref progressPoints);
            if (err.IsOk)
            {
                err = SetupBuild(ref buildSteps, ref progressPoints);
            }
            return err;
        }

        #endregion

        /// <summary>
        /// called by the parent container (ICyProject) to see if a change is legal
        /// </summary>
        internal CyErr IsChangeLegal(CyPrjMgmtItem item, bool isAdd)
        {
            // blocks must reside in the root folder
            if ((item is CyPrjMgmtBlock) && !item.CanonicalName.StartsWith(m_parentProject.CanonicalDir, StringComparison.CurrentCultureIgnoreCase))
            {
                return new CyErr(String.Format(CyPrjMgmtResource.IllegalComp, m_parentProject.CanonicalDir, item.CanonicalName));
            }

            return CyErr.OK;
        }

        /// <summary>
        /// The caches are rebuilt before the library is told about the rename.
        /// </summary>
        internal void Rename(string oldCanName, string newCanName)
        {
            UpdateCaches();
            m_library.ProjRenamed(oldCanName, newCanName);
        }

        /// <summary>
        /// Only names in the dependency list change; the caches and library are not touched.
        /// </summary>
        internal void ProjNameChanged(string oldCanName, string newCanName)
        {
            m_dependencyList.RenameDependency(oldCanName, newCanName);
        }

        /// <summary>
        /// Expects the reader on an ignored_deps element. Empty element: the list stays empty.
        /// Otherwise it reads the persistent attribute of each consecutive library_dep child and
        /// expects to end on the ignored_deps end tag. If an attribute is missing, the XmlReader
        /// indexer returns null, and that null is added to the list.
        /// </summary>
        private void DeserializeIgnoredDeps(XmlReader reader)
        {
            // Created before any check, so even an empty element leaves a non-null, empty list.
            m_deserializedIgnoredDeps = new List<string>();

            string expectedEndTag = "ignored_deps";

            XmlNodeType nType = reader.MoveToContent();
            if (XmlNodeType.Element != nType)
            {
                throw new CyXmlUnexpectedNodeType(nType.ToString(), XmlNodeType.Element.ToString(), reader.Depth);
            }

            if (!CyBasic.StringEqual(reader.LocalName, expectedEndTag))
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, expectedEndTag, reader.Depth);
            }
            else if (reader.IsEmptyElement)
            {
                return; // no work to do
            }
            // move past the 'ignored_deps' element
            nType = CyXmlSerializableTools.ReadToContent(reader);

            if (XmlNodeType.Element != nType)
            {
                throw new CyXmlUnexpectedNodeType(nType.ToString(), XmlNodeType.Element.ToString(), reader.Depth);
            }

            if ( !CyBasic.StringEqual(reader.LocalName, "library_dep"))
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, "library_dep", reader.Depth);
            }


            // The loop runs while the current node is named library_dep; the checks inside reject
            // a node with that name that is not an element.
            while (CyBasic.StringEqual(reader.LocalName, "library_dep"))
            {
                if (nType != XmlNodeType.Element)
                {
                    throw new CyXmlUnexpectedNodeType(nType.ToString(), XmlNodeType.Element.ToString(), reader.Depth);
                }

                if (!CyBasic.StringEqual(reader.LocalName, "library_dep"))
                {
                    throw new CyXmlUnexpectedElement(reader.LocalName, "library_dep", reader.Depth);
                }

                m_deserializedIgnoredDeps.Add(reader["persistent"]);

                nType = CyXmlSerializableTools.ReadToContent(reader);
            }

            // The reader must stop on the closing tag; Deserialize then steps past it.
            if (!CyBasic.StringEqual(reader.LocalName, expectedEndTag))
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, expectedEndTag, reader.Depth);
            }
        }

        /// <summary>
        /// Same shape as DeserializeIgnoredDeps, for User paths. The list is created first, so even
        /// an empty library_deps element makes m_deserializedPath non-null. UpdateSearchPath then
        /// uses the file branch instead of the defaults, and the User set ends up empty apart from
        /// any defaults added for contents versions below 1.
        /// </summary>
        private void DeserializeDependencies(XmlReader reader)
        {
            XmlNodeType nType = reader.MoveToContent();
            m_deserializedPath = new List<string>();
            string expectedEndTag = "library_deps";

            // This check reads the node that MoveToContent reached, before its type and name are
            // validated.
            if (reader.IsEmptyElement)
            {
                return; // no work to do
            }

            if (XmlNodeType.Element != nType)
            {
                throw new CyXmlUnexpectedNodeType(nType.ToString(), XmlNodeType.Element.ToString(), reader.Depth);
            }

            if (!CyBasic.StringEqual(reader.LocalName, expectedEndTag))
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, expectedEndTag, reader.Depth);
            }
            else if (reader.IsEmptyElement)
            {
                return; // no work to do
            }
            // move past the 'library_deps' element
            nType = CyXmlSerializableTools.ReadToContent(reader);

            if (XmlNodeType.Element != nType)
            {
                throw new CyXmlUnexpectedNodeType(nType.ToString(), XmlNodeType.Element.ToString(), reader.Depth);
            }

            if (!CyBasic.StringEqual(reader.LocalName, "library_dep"))
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, "library_dep", reader.Depth);
            }

            while (CyBasic.StringEqual(reader.LocalName, "library_dep"))
            {
                if (nType != XmlNodeType.Element)
                {
                    throw new CyXmlUnexpectedNodeType(nType.ToString(), XmlNodeType.Element.ToString(), reader.Depth);
                }

                if (!CyBasic.StringEqual(reader.LocalName, "library_dep"))
                {
                    throw new CyXmlUnexpectedElement(reader.LocalName, "library_dep", reader.Depth);
                }

                m_deserializedPath.Add(reader["persistent"]);

                nType = CyXmlSerializableTools.ReadToContent(reader);
            }

            if (!CyBasic.StringEqual(reader.LocalName, expectedEndTag))
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, expectedEndTag, reader.Depth);
            }
        }

        /// <summary>
        /// Reads the children of the type's start element until the subtree marker reports the end.
        /// Known lists go to their own readers and are followed by ReadToContent to step past their
        /// end tags. The type manager element is found by its GUID tag, and everything else goes to
        /// the misc serializer. An empty start element reads nothing.
        /// </summary>
        private void Deserialize(XmlReader reader, string expectedEndTag)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            CyXmlSerializableTools.ReadToContent(reader);

            CyXmlSubtreeMarker subtreeMarker = new CyXmlSubtreeMarker(reader);
            while (subtreeMarker.IsDone() == false)
            {
                switch (reader.LocalName)
                {
                    case "library_deps":
                        DeserializeDependencies(reader);
                        CyXmlSerializableTools.ReadToContent(reader);
                        break;
                    case "ignored_deps":
                        DeserializeIgnoredDeps(reader);
                        CyXmlSerializableTools.ReadToContent(reader);
                        break;
                    default:
                        // The GUID tag is compared with ordinal ==, unlike the list names.
                        if (reader.LocalName == TypeMgrTag)
                        {
                            DeserializeTypeMgr(reader);
                        }
                        else
                        {
                            // The loop moves forward only because AddData moves the reader past
                            // the element.
                            m_miscSerializer.AddData(reader);
                        }
                        break;
                }
            }
        }

        private void DeserializeTypeMgr(XmlReader reader)
        {
            // Only built-in types are kept from the saved type manager.
            m_typeMgr.ReadXml(reader);
            m_typeMgr.ClearNonBuiltinTypes();
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // Any caller gets an exception; schema information is not provided.
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Reads the type's start element and its contents version, then the body for schema
        /// versions 2 to 4. It always checks the end tag and moves past it, leaving the reader on
        /// the next content for the parent.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // Read Type Start Tag
            int version;
            string expectedEndTag;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyPrjMgmtBlockMgr), out expectedEndTag, out version))
            {
                // Parsing happens only after a start element has been read.
                int.TryParse(reader["xml_contents_version"], out m_deserialized_XmlContentsVersion);

                switch (version)
                {
                    case 1:
                        // Version 1 files are refused.
                        throw new Exception("m_xmlSchemaVersion 1 of this class is no longer supported");
                    case 2:
                    case 3:
                    case 4:
                        Deserialize(reader, expectedEndTag);
                        break;
                    default:
                        throw new CyXmlUnknownVersion(typeof(CyPrjMgmtBlockMgr).ToString(), version, reader.Depth);
                }
            }

            // Read Type end tag.
            CyXmlSerializableTools.CheckEndElement(reader, expectedEndTag);
            // Leaves the reader after this element's end tag.
            CyXmlSerializableTools.ReadToContent(reader); // read past end tag.
        }

        /// <summary>
        /// Writes, in order: the start element with schema version, the contents-version attribute,
        /// the User dependencies, the type manager, the ignored System dependencies, then the misc
        /// data. The ignored list is the defaults minus the current System set; for example,
        /// defaults {A, B, C} with System {A, C} writes B. On reading, UpdateSearchPath removes B
        /// from the defaults again.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, this.GetType(), XML_SCHEMA_VERSION);
            writer.WriteAttributeString("xml_contents_version", XML_CONTENTS_VERSION.ToString());

            writer.WriteStartElement("library_deps");
            WriteLibDeps(writer, m_dependencyList.GetDependencies(CyPrjMgmtDependencySetFlags.User));
            writer.WriteEndElement();

            m_typeMgr.WriteXml(writer);

            // write ignored system deps
            writer.WriteStartElement("ignored_deps");

            // remove used system deps from defaults to get the list of ignored ones
            CyHashSet<string> ignoredDeps = new CyHashSet<string>(CyPrjMgr.GetDefaultDependencies(m_parentProject.CanonicalName, CyPrjMgmtDependencySet.System, CyPrjMgmtDependencyTypeFlags.Component), CyStringComparer.InvariantCultureIgnoreCase);
            foreach (string dep in m_dependencyList.GetDependencies(CyPrjMgmtDependencySetFlags.System))
            {
                ignoredDeps.Remove(dep);
            }

            WriteLibDeps(writer, ignoredDeps);
            
            writer.WriteEndElement();
            
             // Misc data is written last, after all known elements.
             m_miscSerializer.WriteData(writer);

            // Closes the element opened by WriteTypeStartElement.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one self-closing library_dep element per dependency. Its persistent attribute
        /// holds the name produced from the canonical name with the project directory as the base,
        /// which UpdateSearchPath resolves against the same directory when it reads the file back.
        /// </summary>
        private void WriteLibDeps(XmlWriter writer, IEnumerable<string> libDeps)
        {
            CyApp app = CyApp.GetCurrentApp();
            CyPathUtil cyPathUtil = app.PathUtil;

            foreach (string dep in libDeps)
            {
                string persistentDependencyName = CyPrjMgr.GetPersistentDependencyName(dep, m_parentProject.CanonicalDir);
                writer.WriteStartElement("library_dep");
                writer.WriteAttributeString("persistent", persistentDependencyName);
                writer.WriteEndElement();
            }
        }
    }
}
