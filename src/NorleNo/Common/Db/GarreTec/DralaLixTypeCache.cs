/*
 * Keeps, per project, the enum type sets that its components' symbol headers declare, and merges
 * them across a project and its build dependencies into one prefixed catalogue. It also defines
 * CyWire, the schematic item that wraps a CyWireShape. CyProjectTypeCache maps each component name
 * to its header's sets. DralaLixTypeCache asks its own project's CyProjectTypeCache first and then
 * each dependency's, feeding them through a CyDtcMergeSession. Both caches rebuild lazily under a
 * lock once refresh tickets set their dirty flag. SYMBOL or SS_MODEL_REFRESH changes are turned
 * into a LIBRARY_COMPONENT_ADD_REM event for the project marker, and that event is what marks the
 * lists dirty.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using CyPrjMgmt = NorleNo.Common.ProjMgmt;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// One instance serves one project. It stays registered with the refresh manager and the
    /// project-load event until that project is unloaded.
    /// </summary>
    internal class CyProjectTypeCache : ICyProjectTypeCache, ICyRfrReceivingClient
    {
		#region allocation and construction
        /// <summary>
        /// Always replaced as a whole and never edited in place. Read it only through
        /// GetUpToDateTypeList, because the empty dictionary set here is discarded on the first
        /// read while the dirty flag starts true.
        /// </summary>
        private CyDictionary<string, ICyEnumerable<CySimpleEnumSet>> m_pvt_typeList;

        /// <summary>
        /// The rebuild and the clearing of the flag happen together under m_lock, so two readers
        /// cannot both rebuild. The returned dictionary is enumerated by callers after the lock is
        /// released.
        /// </summary>
        private CyDictionary<string, ICyEnumerable<CySimpleEnumSet>> GetUpToDateTypeList()
        {
            lock (m_lock)
            {
                if (m_typeListDirty)
                {
                    m_pvt_typeList = CreateTypeList(m_project, m_symbolFactory);
                    m_typeListDirty = false;
                }
                return m_pvt_typeList;
            }
        }
        #endregion
        #region state
        /// <summary>
        /// Looked up from the current app on every access rather than cached in a field.
        /// </summary>
        private CyRfrMgr RfrMgr
        {
            get
            {
                return CyApp.GetCurrentApp().RfrMgr;
            }
        }
        #endregion
        #region operations
        /// <summary>
        /// Starts true so that the first read builds the list.
        /// </summary>
        private bool m_typeListDirty = true;
        /// <summary>
        /// Guards both the dirty flag and the swap of m_pvt_typeList.
        /// </summary>
        private readonly object m_lock = new object();
        ICyComponentManager m_project;
        /// <summary>
        /// While set, ProcessTkt ignores every ticket: the list is not marked dirty and no event is
        /// raised.
        /// </summary>
        bool m_disableUpdates;
        public bool DisableUpdates {
            get { return m_disableUpdates; }
            set { m_disableUpdates = value; }
        }

        CySymbolCache m_symbolFactory;
        /// <summary>
        /// The refresh manager and the project manager keep references to this object through these
        /// registrations. The unload branch of the project event handler removes them.
        /// </summary>
        public CyProjectTypeCache(ICyComponentManager project)
        {
            m_pvt_typeList = new CyDictionary<string, ICyEnumerable<CySimpleEnumSet>>();
            m_project = project;
            m_symbolFactory = GarreTecFactory.GetAppPlugin().SymbolFactory;

            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.SYMBOL, this);
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.SS_MODEL_REFRESH, this);
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.LIBRARY_COMPONENT_ADD_REM, this);

            CyPrjMgr manager = CyPrjMgr.GetAppPlugin();
            manager.EventProjectLoadedUnloaded += new EventHandler<NorleNo.Common.ProjMgmt.Model.CyPrjMgmtPrjStatusEventArgs>(CyPrjMgmtProject_EventProjectLoadedUnloaded);
        }

        /// <summary>
        /// alreadySeen is both input and output. Names already in it are skipped, and each exported
        /// name is appended. For example, with alreadySeen {A} and a list {A, B}, only B's sets are
        /// returned and alreadySeen becomes {A, B}.
        /// </summary>
        public ICyEnumerable<CySimpleEnumSet> ExportTypes(List<string> alreadySeen)
        {
            CyVector<CySimpleEnumSet> exportVec = new CyVector<CySimpleEnumSet>();
            CyDictionary<string, ICyEnumerable<CySimpleEnumSet>> myDict = GetUpToDateTypeList();
            ICyEnumerable<CySimpleEnumSet> infos;
            foreach (string name in myDict.Keys)
            {
                if (!alreadySeen.Contains(name))
                {
				    // The key comes from the dictionary's own key set, so this lookup finds it.
				    myDict.TryGetValue(name, out infos);
				    foreach (CySimpleEnumSet set in infos)
				    {
					    exportVec.Add(set);
				    }
				    alreadySeen.Add(name);
                }
            }
            return exportVec;
        }
        /// <summary>
        /// Passes a fresh list, so every component's sets are exported.
        /// </summary>
        public ICyEnumerable<CySimpleEnumSet> ExportAllTypes()
        {
            List<string> alreadySeen = new List<string>();
            ICyEnumerable<CySimpleEnumSet> sets = ExportTypes(alreadySeen);
            return sets;
        }
        /// <summary>
        /// Builds the list directly, without m_lock and without touching m_typeListDirty, so a flag
        /// that is still set makes the next read rebuild again.
        /// </summary>
        public void InitCacheForUnitTest()
        {
            // calculate right away for unittest. Otherwise, it will not be calculated
            // nunit run cannot react along Rfr Notification yet.
            if ( CyApp.Current.IsUnitTest)
                m_pvt_typeList = CreateTypeList(m_project, m_symbolFactory);
        }
        /// <summary>
        /// Walks every CyPrjMgmtComponent item in the project across all directories. Each is
        /// resolved to its library master by display name, and a component contributes only when
        /// that master has a SYMBOL representation and its header loads. Entries are keyed by the
        /// header's CompName, not the display name.
        /// </summary>
        private static CyDictionary<string, ICyEnumerable<CySimpleEnumSet>> CreateTypeList(ICyComponentManager project, CySymbolCache symbolFactory)
        {
            CyDictionary<string, ICyEnumerable<CySimpleEnumSet>> catalog = new CyDictionary<string, ICyEnumerable<CySimpleEnumSet>>();

            CyPrjMgmt.Library.DralaZaelector selector = CyPrjMgmt.Library.DralaZaelector.EXIST_SELECTOR;

            CyPrjMgmt.Library.CyLibrary library = project.Library;

            System.Collections.Generic.IEnumerable<CyPrjMgmt.Model.CyPrjMgmtComponent> allUser = project.AllItems<CyPrjMgmt.Model.CyPrjMgmtComponent>(System.IO.SearchOption.AllDirectories, true);
            foreach (CyPrjMgmt.Model.CyPrjMgmtComponent userComponent in allUser)
            {
                // A null master means the library has no match under EXIST_SELECTOR, and the
                // component is skipped.
                CyPrjMgmt.Library.CyComponentMaster masterComp = library.GetComponentMaster(userComponent.DisplayName, selector);
                if (masterComp != null && masterComp.HasRepresentation(CyPrjMgmt.Library.CyComponentRepTypeEnums.SYMBOL))
                {
                    string fileName = masterComp.GetFileName(CyPrjMgmt.Library.CyComponentRepTypeEnums.SYMBOL);
                    CyRsltOrErr<CySymbolHeader> result = symbolFactory.AcquireSharedHeader(fileName);
                    // A failed header acquisition skips the component without any error being
                    // reported.
                    if (!result.IsNotOk)
                    {
                        CySymbolHeader header = result.Value;
                        catalog.Add(header.CompName, header.Types);
                    }
                }
            }
            return catalog;
        }

        /// <summary>
        /// Only events for this cache's own project are handled. On load, a
        /// LIBRARY_COMPONENT_ADD_REM event is raised for the project marker so that clients
        /// registered for that action, this cache among them, are told to refresh.
        /// </summary>
        void CyPrjMgmtProject_EventProjectLoadedUnloaded(object sender, NorleNo.Common.ProjMgmt.Model.CyPrjMgmtPrjStatusEventArgs e)
        {
            if (e.Project == m_project)
            {
                if (e.IsAdd)
                {
                    // db shape notify cs3-project
                    ICyProjectMarker marker = m_project.Project.GetAsMarker();
                    RfrMgr.RaiseEvent(CyRfrMgrAction.LIBRARY_COMPONENT_ADD_REM, marker);
                }
                else
                {
                    // After unload, both registrations are undone and no further tickets or events
                    // reach this cache.
                    RfrMgr.UnRegisterAllActions(this);
                    CyPrjMgr manager = CyPrjMgr.GetAppPlugin();
                    manager.EventProjectLoadedUnloaded -= CyPrjMgmtProject_EventProjectLoadedUnloaded;
                }
            }
        }
        #endregion
        #region ICyRfrReceivingClient Members

        /// <summary>
        /// At least one ticket is expected, since rfrInfos[0] is read before anything else. Only
        /// the first ticket's action picks the branch, but the whole list is passed to
        /// RefreshRequired.
        /// </summary>
        public void ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            ICyRfrTkt tkt = rfrInfos[0];
            if (!m_disableUpdates)
            {
                // This branch only marks the list dirty. The rebuild is deferred to the next read
                // through GetUpToDateTypeList.
                if (tkt.RfrAction == CyRfrMgrAction.LIBRARY_COMPONENT_ADD_REM)
                {
                    if (RfrMgr.RefreshRequired(rfrInfos, m_project.Project.GetAsMarker(), String.Empty)) // name-namespace does not apply.
                    {
                        lock (m_lock)
                        {
                            m_typeListDirty = true;
                        }
                    }
                }
                else
                {
                    // SYMBOL and SS_MODEL_REFRESH tickets do not mark the list dirty themselves.
                    // They re-raise LIBRARY_COMPONENT_ADD_REM, and that later ticket goes through
                    // the branch above.
                    bool m_composedTypeChange = false;
                    if (tkt.RfrAction == CyRfrMgrAction.SYMBOL)
                    {
                        m_composedTypeChange = RfrMgr.RefreshRequired(rfrInfos, m_project.Project.GetAsMarker(), String.Empty); // name-namespace does not apply.
                    }
                    if (tkt.RfrAction == CyRfrMgrAction.SS_MODEL_REFRESH)
                    {
                        // Each current component name is tried as the namespace, and any match
                        // sets the flag through the or-assignment. Reading the list here can
                        // itself trigger a rebuild if it is dirty.
                        foreach(string name in GetUpToDateTypeList().Keys)
                        {
                            m_composedTypeChange |= RfrMgr.RefreshRequired(rfrInfos, m_project.Project.GetAsMarker(), name);
                        }
                    }
                    if (m_composedTypeChange)
                    {
                        ICyProjectMarker marker = m_project.Project.GetAsMarker();
                        RfrMgr.RaiseEvent(CyRfrMgrAction.LIBRARY_COMPONENT_ADD_REM, marker);
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Composed view of the enum sets of this project and of all its component build dependencies.
    /// It is rebuilt lazily and is dirtied by LIBRARY_COMPONENT_ADD_REM or SETTINGS tickets.
    /// </summary>
    public class DralaLixTypeCache : NorleNo.Common.ProjMgmt.Model.IDralaLixTypeCache, ICyRfrReceivingClient
    {
        /// <summary>
        /// Single-use accumulator that groups sets by stripped symbol name. It prefixes set and
        /// item names with "basename__" and drops items whose values disagree between sets.
        /// </summary>
        public class CyDtcMergeSession
        {
            /// <summary>
            /// Maps a prefixed item name to every value seen for it once a conflict was found. An
            /// item listed here is never added back to its set.
            /// </summary>
            private CyDictionary<string, List<int>>                  m_globalConflicts;
            /// <summary>
            /// Maps a stripped symbol name to the prefixed sets collected for it.
            /// </summary>
            private CyDictionary<string, List<CySimpleEnumSet>> m_composedTypes;
    
            public CyDtcMergeSession()
            {
                m_globalConflicts = new CyDictionary<string, List<int>>();
                m_composedTypes = new CyDictionary<string, List<CySimpleEnumSet>>();
            }
            public void AddComposedTypes(IEnumerable<CySimpleEnumSet> types)
            {
                foreach (CySimpleEnumSet type in types)
                {
                    AddComposedType(type);
                }
            }
            /// <summary>
            /// With basename B and a type named T, the set is stored as B__T and an item X is
            /// handled as B__X. There are three cases: no group for B creates the group with a
            /// prefixed copy; a group without B__T gets a prefixed copy added; an existing B__T has
            /// its items merged one by one.
            /// </summary>
            public void AddComposedType(CySimpleEnumSet type)
            {
                string basename = StripVersion(type.SymbolName);
                string prefix = basename + "__";
                string composedName = prefix + type.Name;
                List<CySimpleEnumSet> knownSets;
                if (m_composedTypes.TryGetValue(basename, out knownSets))
                {
                    // find set with same name
                    CySimpleEnumSet existingSet = null;
                    foreach (CySimpleEnumSet candidate in knownSets)
                    {
                        if (candidate.Name == composedName)
                        {
                            existingSet = candidate;
                            break;
                        }
                    }

                    if (existingSet != null)
                    {
                        // we found corespondent set: now check each item
                        foreach (CySimpleEnumItem item in type.Items)
                        {
                            string itemName = item.IdName;
                            int itemValue = item.Value;

                            // construct composed name for the item
                            string globalName = prefix + itemName;

                            // is there known conflict for the item ?
                            List<int> conflicts = new List<int>();
                            // The item already conflicts, so only the new value is recorded and
                            // the item stays out of the set.
                            if (m_globalConflicts.TryGetValue(globalName, out conflicts))
                            {
                                // log this next confpossibility 
                                conflicts.Add(itemValue);
                            }
                            else
                            {
                                // no conflict: check for same item in corespondent set
                                conflicts = new List<int>();

                                // Items in merged sets are looked up and added by their prefixed
                                // names.
                                CySimpleEnumItem conflictingItem = existingSet.GetItem(globalName);
                                if (conflictingItem != null)
                                {
                                    // same item exists in existing set
                                    if (conflictingItem.Value != itemValue)
                                    {
                                        // we have a conflict
                                        // log existing value and conflicting value in conflict list
                                        conflicts.Add(conflictingItem.Value);
                                        // For example, an existing B__X=1 meeting an incoming
                                        // B__X=2 records [1, 2] and removes the item. A third set
                                        // carrying B__X=3 then appends to give [1, 2, 3].
                                        conflicts.Add(itemValue);

                                        // record conflicts in global dictionary
                                        m_globalConflicts.Add(globalName, conflicts);

                                        // remove item from corespondent set
                                        existingSet.RemoveItem(globalName);
                                    }

                                    // check if items in both sets are using same overrides
                                    if (!item.IsUsingDefaultDisplayName)
                                    {
                                        // Runs only when the incoming item has its own display
                                        // name. A default existing name takes the incoming one,
                                        // and two different overrides fall back to the incoming
                                        // item's IdName.
                                        if (conflictingItem.IsUsingDefaultDisplayName)
                                            // first set hs no override, so update that override
                                            conflictingItem.DisplayName = item.DisplayName;
                                        else if (conflictingItem.RealDisplayName != item.RealDisplayName)
                                            conflictingItem.DisplayName = item.IdName;
                                    }
                                }
                                else
                                {
                                    // add as union set can continue working
                                    existingSet.AddItem(globalName, itemValue, "", null);
                                }
                            }
                        } //for each item
                    }
                    else
                    {
                        // we did not found corespondent set, so create symbol existing set of known symbols
                        // add type to existing list as composed
                        CySimpleEnumSet newset = type.CreateFullyQualifiedCopy(prefix);
                        // knownSets is the list held in m_composedTypes, so adding here updates
                        // the group in place.
                        knownSets.Add(newset);
                    }
                }
                else
                {
                    // we did not find composed name set: create new list and add set, by prefixing all item values
                    List<CySimpleEnumSet> composedSet = new List<CySimpleEnumSet>();
                    CySimpleEnumSet newset = type.CreateFullyQualifiedCopy(prefix);
                    composedSet.Add(newset); 
                    m_composedTypes.Add(basename, composedSet);
                }
            }

            /// <summary>
            /// Returns the live dictionary, not a copy.
            /// </summary>
            public CyDictionary<string, List<CySimpleEnumSet>> ComposedTypes
            {
                get { return m_composedTypes; }
            }

            /// <summary>
            /// Reduces a symbol name to CyCompName's BaseName, falling back to the full name when
            /// BaseName is null, so symbols sharing a base name share a group.
            /// </summary>
            string StripVersion(string fullName)
            {
                CyCompName cName = new CyCompName(fullName);
                string name = cName.BaseName;
                if (name == null)
                {
                    name = fullName;
                }
                return name;
            }
        }

        /// <summary>
        /// Replaced as a whole under m_lock and read only through GetUpToDateComposedTypes.
        /// </summary>
        private CyDictionary<string, List<CySimpleEnumSet>> m_pvt_composedTypes;
        /// <summary>
        /// Starts true so that the first read builds the composed catalogue.
        /// </summary>
        private bool m_composedTypeDirty = true;
        /// <summary>
        /// Guards the dirty flag and the swap of the composed dictionary.
        /// </summary>
        private readonly object m_lock = new object();
        private ICyComponentManager m_project;

        #region allocation and construction
        /// <summary>
        /// Subscribes to LIBRARY_COMPONENT_ADD_REM and SETTINGS tickets and to project load and
        /// unload. The unload handler removes these registrations.
        /// </summary>
        public DralaLixTypeCache(ICyComponentManager project)
        {
            m_project = project;
            m_pvt_composedTypes = new CyDictionary<string, List<CySimpleEnumSet>> ();

            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.LIBRARY_COMPONENT_ADD_REM, this);
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.SETTINGS, this);
        
            CyPrjMgr manager = CyPrjMgr.GetAppPlugin();
            manager.EventProjectLoadedUnloaded += new EventHandler<NorleNo.Common.ProjMgmt.Model.CyPrjMgmtPrjStatusEventArgs>(manager_EventProjectLoadedUnloaded);
        }
        #endregion
        #region CyProjectTypeCache Members

        public List<string> GetTypeList()
        {
            return GetTypeList(new List<string>());
        }

        /// <summary>
        /// excludeNames holds group keys, that is stripped symbol names, so a match skips the whole
        /// group. The dictionary is used as a set, so a set name that appears in two groups is
        /// listed once.
        /// </summary>
        public List<string> GetTypeList(List<string> excludeNames)
        {
            Dictionary<string, object> localTypeList = new Dictionary<string, object>();

            foreach (var globaltype in GetUpToDateComposedTypes())
            {
                string key = globaltype.Key;
                List<CySimpleEnumSet> knownSets = globaltype.Value;
                if (!excludeNames.Contains(key))
                {
                    foreach (CySimpleEnumSet type in knownSets)
                    {
                        localTypeList[type.Name] = null;
                    }
                }
            }
            return new List<string>(localTypeList.Keys);
        }

        /// <summary>
        /// This is an iterator, so the catalogue is fetched, and possibly rebuilt, on the first
        /// MoveNext rather than when GetTypes is called.
        /// </summary>
        public IEnumerable<CySimpleEnumSet> GetTypes()
        {
            foreach (List<CySimpleEnumSet> sets in GetUpToDateComposedTypes().Values)
            {
                foreach (CySimpleEnumSet set in sets)
                {
                    yield return set;
                }
            }
        }

        public Boolean IsKnownEnum(string name)
        {
            return GetEnum(name) != null;
        }

        /// <summary>
        /// Linear scan that returns the first set whose prefixed name matches exactly, or null.
        /// </summary>
        public CySimpleEnumSet GetEnum(string name)
        {
            foreach (List<CySimpleEnumSet> sets in GetUpToDateComposedTypes().Values)
            {
                foreach (CySimpleEnumSet set in sets)
                {
                    if (set.Name == name)
                    {
                        return set;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The first set whose GetValueForItem succeeds wins. On false, intVal holds what the last
        /// failed call wrote, or 0 when there are no sets.
        /// </summary>
        public Boolean GetEnumValue(string name, out int intVal)
        {
            intVal = 0;
            { 
                foreach (List<CySimpleEnumSet> sets in GetUpToDateComposedTypes().Values)
                {
                    foreach (CySimpleEnumSet set in sets)
                    {
                        if (set.GetValueForItem(name, out intVal))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion
        #region private functions and operations

        private CyRfrMgr RfrMgr
        {
            get
            {
                return CyApp.GetCurrentApp().RfrMgr;
            }
        }

		/// <summary>
		/// Initializes m_pvt_composedTypes with an up to date version.
		/// Answers the up to date list of composed types and enum sets by basename.
		/// </summary>
		/// <returns/>
		private CyDictionary<string, List<CySimpleEnumSet>> GetUpToDateComposedTypes()
        {
            lock(m_lock)
            {
                // The rebuild runs while m_lock is held. It calls ExportTypes on each project's
                // type cache, and those calls take that cache's own lock.
                if (m_composedTypeDirty)
                {
                    m_pvt_composedTypes = CreateComposedTypes(m_project); 
                    m_composedTypeDirty = false;
                }
				return m_pvt_composedTypes;
			}
		}
        
        /// <summary>
        /// The project's own types go first, then each ALL_COMPONENT_BUILD_DEPENDENCIES project in
        /// turn. A single excludeNames list is shared across them, so a component name exported by
        /// the own project is skipped when a dependency also has it. For example, if both have
        /// component A, only the own project's A reaches the merge.
        /// </summary>
        private static CyDictionary<string, List<CySimpleEnumSet>> CreateComposedTypes(ICyComponentManager compMgr)
        {
            // local usage dictionary
            List<string> excludeNames = new List<string>();
            
            // composency merge
            CyDtcMergeSession dtcsession = new CyDtcMergeSession();

            // take our own project first
            ICyProjectTypeCache ptc = compMgr.ProjectTypeCache;
            IEnumerable<CySimpleEnumSet> ourTypes = ptc.ExportTypes(excludeNames);
            dtcsession.AddComposedTypes(ourTypes);

            // then all other components
            CyPrjMgmt.Model.CyPrjMgmtPrjFactory factory = CyPrjMgmt.Model.CyPrjMgmtPrjFactory.GetAppPlugin();
			foreach (String otherProjectName in compMgr.GetComponentDependencies(CyPrjMgmt.Model.CyPrjMgmtDependencySetFlags.ALL_COMPONENT_BUILD_DEPENDENCIES))
			{
				// A dependency whose project instance fails, is not an ICyComponentManager, or has
				// no type cache contributes nothing.
				CyRsltOrErr<CyPrjMgmt.Model.CyPrjMgmtProject> result = factory.GetProjectInstance(otherProjectName, false);
				if (result.IsOk)
				{
					ICyComponentManager otherCompMgr = result.Value as ICyComponentManager;
					if (otherCompMgr != null && otherCompMgr.ProjectTypeCache != null)
					{
						ourTypes = otherCompMgr.ProjectTypeCache.ExportTypes(excludeNames);
						dtcsession.AddComposedTypes(ourTypes);
					}
				}
			}
            return dtcsession.ComposedTypes;
        }

        /// <summary>
        /// Only the unload of this project is acted on: both registrations are removed. Load events
        /// are ignored here.
        /// </summary>
        void manager_EventProjectLoadedUnloaded(object sender, NorleNo.Common.ProjMgmt.Model.CyPrjMgmtPrjStatusEventArgs e)
        {
            if (e.Project == m_project)
            {
                if (!e.IsAdd)
                {
                    RfrMgr.UnRegisterAllActions(this);
                    CyPrjMgr manager = CyPrjMgr.GetAppPlugin();
                    manager.EventProjectLoadedUnloaded -= manager_EventProjectLoadedUnloaded;
                }
            }
        }
        #region ICyRfrReceivingClient Members

        /// <summary>
        /// Any ticket that RefreshRequired deems relevant, of either subscribed action, marks the
        /// catalogue dirty. It then raises BUILD_SETTING_CHANGED with reason SETTINGS_FILE_CHANGED
        /// for the project marker. Unlike CyProjectTypeCache, there is no switch to disable
        /// updates.
        /// </summary>
        public void ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            if (RfrMgr.RefreshRequired(rfrInfos, m_project.Project.GetAsMarker(), String.Empty)) // name-namespace does not apply.
            {
                lock (m_lock)
                {
                    m_composedTypeDirty = true;
                }
                RfrMgr.RaiseEvent(CyRfrMgrAction.BUILD_SETTING_CHANGED, m_project.Project.GetAsMarker(), CySsModelRefreshReasons.SETTINGS_FILE_CHANGED);
            }
        }
        #endregion
        #endregion
    }




    /// <summary>
    /// Schematic crate whose shape is a CyWireShape. It carries undo, owner hand-over, paste with
    /// renaming, and enabling or disabling on a sheet.
    /// </summary>
    [CySerializable(Version = 1u)]
    [System.Runtime.InteropServices.Guid("73ACB79D-1EEB-4c7d-A38D-E05B8F01F2C4")]
    [System.Diagnostics.DebuggerDisplay("Wire: EffectiveName={Connectable.EffectiveName} Pt1={WireShape.Point1} Pt2={WireShape.Point2}")]
    [CyTypeMapper]
    public class CyWire : CyCrate, ICyDisableable
    {
		#region allocation & construction
		public CyWire(CyWireShape ws)
			: base (ws)
		{ }
		/// <summary>
		/// ShapeName is set only by this overload. The other constructors keep whatever the base
		/// class provides.
		/// </summary>
		public CyWire(CyWireShape ws, string shapeName)
			: base(ws)
		{
			ShapeName = shapeName;
		}		
		public CyWire(CyWire copy) : base(copy)
		{
		}
		/// <summary>
		/// Copies the wire and then sets UndoObjId on the copy.
		/// </summary>
		public CyWire(CyWire copy, int undoObjId)
			: this(copy)
		{
			UndoObjId = undoObjId;
		}
		/// <summary>
		/// Builds the wire from a CyArchiver for deserialization.
		/// </summary>
		protected CyWire(CyArchiver ar) : base(ar)
		{
		}
		#endregion
		#region state

		/// <summary>
		/// The same object as WireShape, seen as an ICyConnectable.
		/// </summary>
		public ICyConnectable Connectable
		{
			get
			{
				return WireShape;
			}
		}
		/// <summary>
		/// Null when GdeShape is not a CyWireShape.
		/// </summary>
		public CyWireShape WireShape
		{
			get
			{
				return GdeShape as CyWireShape;
			}
		}
		/// <summary>
		/// Null when SsModel is not a CySchematic. CreateDocLoc checks for this, but RemoveFromHost
		/// does not.
		/// </summary>
		private CySchematic Schematic
		{
			get
			{
				return SsModel as CySchematic;
			}
		}

		#endregion
		#region undo support
        /// <summary>
        /// The host must implement ICyUndoHost&lt;CyWire&gt;. Otherwise the as-cast yields null and
        /// the call on it throws. The same holds for the two methods below.
        /// </summary>
        public override ICyUndoObj UndoInsert(ICyUndoHost host)
		{
            ICyUndoHost<CyWire> typedHost = host as ICyUndoHost<CyWire>;
			CyWire u = typedHost.UndoInsert(this);
			return u;
		}

        public override ICyUndoObj UndoRemove(ICyUndoHost host)
		{
            ICyUndoHost<CyWire> typedHost = host as ICyUndoHost<CyWire>;
			CyWire u = typedHost.UndoRemove(this);
			return u;
		}

        public override ICyUndoObj UndoModify(ICyUndoHost host)
		{
            ICyUndoHost<CyWire> typedHost = host as ICyUndoHost<CyWire>;
			CyWire u = typedHost.UndoModify(this);
			return u;
		}

        /// <summary>
        /// The copy is made through the copy constructor and checked with AssertValid before it is
        /// returned.
        /// </summary>
        public override ICyUndoObj CopyForUndo()
		{
			CyWire copy = new CyWire(this);
			copy.AssertValid();
			return copy;
		}

        #endregion
        #region operations
        /// <summary>
        /// Runs the base class first, then the connectable, then the signal. RejectOwner undoes
        /// these steps in exactly the reverse order.
        /// </summary>
        public override void AcceptOwner()
        {
            base.AcceptOwner();
            //   ConnectableOwner NO ops. the real objects handle this.
            Connectable.AcceptConnectable();
            WireShape.MaybeAcquireSignal();
        }
        public override void RejectOwner()
        {
            WireShape.MaybeReleaseSignal();
            Connectable.RejectConnectable();
            base.RejectOwner();
        }
        /// <summary>
        /// The host argument is ignored, and removal always goes through the owning schematic.
        /// </summary>
        public override void RemoveFromHost(NorleNo.Common.Base.ICyUndoHost host)
        {
            Schematic.RemoveWire(this);
        }

        public void SetupStyles()
        {
        }

        /// <summary>
        /// Disposes only the shape, and does nothing when there is none.
        /// </summary>
        public void Dispose()
        {
            if (WireShape != null)
            {
                WireShape.Dispose();
            }
        }

        /// <summary>
        /// The target must be a CySchematic, which CanPasteIntoTarget checks. A taken shape name is
        /// replaced, the shape's z-order and links are fixed up, drop pastes resolve the HDL base
        /// name, and finally the wire is inserted. The method always returns Ok.
        /// </summary>
        protected override NorleNo.Common.Base.CyErr _pasteIntoTarget(ICyPasteTarget tgt, CyNameChangeMap nameMap, CyPasteType type)
        {
            CySchematic sch = tgt as CySchematic;

            if (!sch.IsAvailableShapeName(ShapeName))
            {
                string newName = sch.GetAvailableShapeName();
                // Recording the rename in nameMap lets other pasted items follow the new shape
                // name.
                nameMap.Add(CyNamespace.SHAPE, this.ShapeName, newName);
                ShapeName = newName;
            }
            if (WireShape != null)
            {
                WireShape.ClearZorder();
                WireShape.FixupAfterPasteOrUndo();

                // if this paste the target of a drag and drop opration
                // we might need to fix the wire names in several special cases
                if (type == CyPasteType.Drop && WireShape.UserName != null && !String.IsNullOrEmpty(WireShape.UserName.BaseName))
                {
                    string baseName = WireShape.UserName.BaseName;
                    string newBasename;
                    // Three cases: a free name maps to itself; a name already renamed earlier in
                    // this paste reuses that mapping; otherwise a new name is derived from base
                    // name plus "_". For example, a taken "n" with no mapping gets
                    // GetAvailableHdlName("n_"), and a later wire named "n" in the same paste
                    // reuses that result.
                    if (sch.IsAvailableHdlName(WireShape.UserName.BaseName))
                    {
                        newBasename = baseName;
                        nameMap.Add(CyNamespace.HDL, baseName, newBasename);
                    }
                    else if (nameMap.IsOldName(CyNamespace.HDL, baseName))
                    {
                        newBasename = nameMap.GetNewName(CyNamespace.HDL, baseName);
                    }
                    else
                    {
                        newBasename = sch.GetAvailableHdlName(baseName + "_");
                        nameMap.Add(CyNamespace.HDL, baseName, newBasename);
                    }
                    // Keeps the rest of the user name and swaps in only the resolved base name.
                    GarreTecName newUserName = GarreTecName.CreateWithNewBaseName(WireShape.UserName, newBasename);
                    WireShape.SetUserName(newUserName.CanonicalName);
                }
            }
            // Insertion comes after all renaming, so the schematic receives the final names.
            sch.InsertWire(this);

            return CyErr.Ok;
        }

        public override bool CanPasteIntoTarget(ICyPasteTarget tgt)
        {
            return tgt as CySchematic != null;
        }
        #endregion
        /// <summary>
        /// Returns null when the wire is not in a schematic.
        /// </summary>
        internal CyDocLoc CreateDocLoc()
        {
			if (Schematic != null)
			{
				return Schematic.CreateDocLoc(this);
			}
			else
			{
				return null;
			}
        }
        /// <summary>
        /// Same as the overload above, but passes a readable name to the schematic.
        /// </summary>
        internal CyDocLoc CreateDocLoc(string readableName)
        {
            if (Schematic != null)
            {
                return Schematic.CreateDocLoc(this, readableName);
            }
			else
			{
				return null;
			}
        }
        /// <summary>
        /// Enabling is delegated entirely to the given schematic, not to the owning one.
        /// </summary>
        public override void EnableOnSheet(CySchematic schematic)
        {
            schematic.EnableWire(this);
        }
        /// <summary>
        /// Describes the wire by its user name's base name. UserName must be non-null here, unlike
        /// in paste, which checks for it.
        /// </summary>
        public override CyMergeInfo GetMergeInfo(CySchematic schematic)
        {
            string name = WireShape.UserName.BaseName;
            return new CyMergeInfo(CyMergeInfo.InfoType.WIRE, "Wire", name, String.Empty, this);
        }
        /// <summary>
        /// The merged name is applied as the shape's user name through the enabling-sheet setter.
        /// </summary>
        public override void ApplyMergeInfo(string s)
        {
            WireShape.SetUserNameForEnablingSheet(s);
        }

        /// <summary>
        /// Disabling is delegated to the given schematic, mirroring EnableOnSheet.
        /// </summary>
        public override void DisableOnSheet(CySchematic schematic)
        {
            schematic.DisableWire(this);
        }
    }
}
