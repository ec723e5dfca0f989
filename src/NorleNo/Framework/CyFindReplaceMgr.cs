using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.JalneMex;
using NorleNo.Common.Logging;
using NorleNo.Framework.Properties;
using NorleNo.Common;

namespace NorleNo.Framework
{
    #region CyFindReplaceMgr Class

    /// <summary>
    /// Class which is charged with holding a collection of all find and replace modules,
    /// and which is tasked with orchastrating actions between the modules and the Find
    /// and Replace UI.
    /// </summary>
    public class CyFindReplaceMgr
    {
        #region Members

        /// <summary>
        /// This collection holds all of the find and replace modules that are current
        /// registered with the system. Any module that should be be accessable to users
        /// should be registered.
        /// </summary>
        private CyDictionary<String, ICyFindReplaceModule> m_modules;

        /// <summary>
        /// This collection maps each look-in value to the name of the registered
        /// module that handles it.
        /// </summary>
        private CyDictionary<CyAutoFwkFindLookIn, String> m_lookIn;

        /// <summary>
        /// This member holds the main window reference as a property of this class.
        /// </summary>
        private WellaTo m_framework;
        /// <summary>
        /// This guards the m_dirty delegate. The Dirty add and remove accessors and OnDirty lock on
        /// it, since those calls may come from more than one thread.
        /// </summary>
        private readonly object m_lock;

        /// <summary>
        /// This member holds the handler which will be called when an action needs to made which
        /// effects all documents.
        /// </summary>
        private event System.EventHandler m_dirty;

        /// <summary>
        /// True if the module should ignore the next cursor position changed event.
        /// </summary>
        private bool m_ignoreNextChange = false;

        /// <summary>
        /// True if the module should ignore the next document listchanged event.
        /// </summary>
        private bool m_ignoreNextDocOpen = false;

        /// <summary>
        /// Holds latest engine. Used to send the pending changes to the proper document
        /// in case a user opens a file while there are unsaved changes in the engine.
        /// </summary>
        private CyFindReplaceEng m_currentEng;

        /// <summary>
        /// Holds the semaphore for the thread manager.
        /// </summary>
        private Semaphore m_sem;

        /// <summary>
        /// Holds the Find Replace Threading Manager.
        /// </summary>
        private CyFRThreadMgr m_threadMgr;

        /// <summary>
        /// Holds a reference to the last module searched. Used to restore the saved selection
        /// from any module options dialogs the user may launch.
        /// </summary>
        private ICyFindReplaceModule m_lastModuleSearched;

        #endregion

        #region Constructors

        /// <summary>
        /// The constructor
        /// </summary>
        public CyFindReplaceMgr(WellaTo framework)
        {
            m_ignoreNextChange = false;
            m_modules = new CyDictionary<string, ICyFindReplaceModule>();
            m_framework = framework;
            // The OpeningFile hook waits for this event because the document manager is not ready
            // until plugins load. Both handlers unsubscribe themselves, so each runs only once.
            m_framework.ConfigFilePluginsLoaded += m_framework_ConfigFilePluginsLoaded;
            m_framework.Closed += m_framework_Closed;
            m_lock = new object();
            m_currentEng = null;
            // The count starts at zero with a maximum of one. The thread manager created next
            // waits on it until something releases it. A second Release while the count is already
            // one throws.
            m_sem = new Semaphore(0, 1);
            m_threadMgr = new CyFRThreadMgr(m_sem, this);
            m_lastModuleSearched = null;
            m_lookIn = new CyDictionary<CyAutoFwkFindLookIn, string>();
        }

        void m_framework_Closed(object sender, FormClosedEventArgs e)
        {
            // Worker threads are stopped when the main window closes. The manager is not used
            // after this point.
            m_threadMgr.Dispose();
            m_framework.Closed -= m_framework_Closed;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true if the selection allows for bookmarking the resulting tree.
        /// </summary>
        /// <param name="selection">The module name.</param>
        /// <returns></returns>
        public Boolean BookmarkValid(String selection)
        {
            ICyFindReplaceModule module = null;
            m_modules.TryGetValue(selection, out module);
            // Unknown names, folders included, never allow bookmarking.
            if (module == null)
            {
                return false;
            }
            return module.BookmarkValid;
        }
        
        /// <summary>
        /// Returns a value indicating whether filtering is a valid action
        /// for filtering for the selected module ('selection')
        /// </summary>
        /// <param name="selection">The module name.</param>
        /// <returns>True if it is valid; false if it is not.</returns>
        public Boolean FilteringValid(String selection)
        {
            ICyFindReplaceModule module = null;
            m_modules.TryGetValue(selection, out module);
            if (module == null)
            {
                // An unknown name is taken to be a folder path, and folders always allow
                // filtering.
                return true; // folder
            }
            return module.ValidToFilter;
        }

        /// <summary>
        /// Called when the designer has been completely constructed. At that point
        /// the module list is ready to be traversed for available modules, and
        /// the document manager is available.
        /// </summary>
        void m_framework_ConfigFilePluginsLoaded(object sender, EventArgs e)
        {
            m_framework.DocumentManager.OpeningFile += DocumentManager_OpeningFile;
            m_framework.ConfigFilePluginsLoaded -= m_framework_ConfigFilePluginsLoaded;
        }

        /// <summary>
        /// Called when the user has opened a document. If the document has unsaved changes
        /// in the current engine, those changes can be sent to the doc.
        /// </summary>
        void DocumentManager_OpeningFile(object sender, EventArgs e)
        {
            // The handler consumes the ignore flag only when it is set or no engine is held. A
            // dump clears m_currentEng, so changes are handed to a document at most once per
            // engine.
            if (m_currentEng != null && (m_ignoreNextDocOpen == false))
            {
                m_currentEng.PrepForDump();
                m_currentEng = null;
                return;
            }
            m_ignoreNextDocOpen = false;
        }

        /// <summary>
        /// The public property for the last module searched.
        /// </summary>
        public ICyFindReplaceModule LastModuleSearched
        {
            get { return m_lastModuleSearched; }
        }

        /// <summary>
        /// The public property for the Find Replace Thread Manager.
        /// </summary>
        public CyFRThreadMgr FRThreadMgr
        {
            get { return m_threadMgr; }
        }

        /// <summary>
        /// An enumerable object containing the name of all the registered modules.
        /// </summary>
        public IEnumerable<String> AllModuleNames
        {
            get { return m_modules.Keys; }
        }

        /// <summary>
        /// Return an enumerable object containing the name of all modules that support the
        /// given find and replace state and that can currently have find and replace
        /// operations performed.
        /// </summary>
        public IEnumerable<String> ValidModuleNames(CyAutoFwkFindReplaceState state)
        {
            // This is lazy and enumerates m_modules live. Registering or unregistering a module
            // while a caller is still iterating may throw.
            foreach (ICyFindReplaceModule module in m_modules.Values)
            {
                if (module.IsValid(state))
                {
                    yield return module.Name;
                }
            }
        }

        /// <summary>
        /// Returns the number of modules registered with the system.
        /// </summary>
        public int ModuleCount
        {
            get { return m_modules.Count; }
        }

        /// <summary>
        /// The setter for the flag used to indicate if the next cursor position
        /// changed event should be ignored.
        /// </summary>
        public bool IgnoreNextChange
        {
            set { m_ignoreNextChange = value; }
        }

        /// <summary>
        /// The setter for the flag used to indicate if the next document opening
        /// event should be ignored.
        /// </summary>
        public bool IgnoreNextDocOpening
        {
            set { m_ignoreNextDocOpen = value; }
        }

        /// <summary>
        /// A method which will invoke the 'IsDirty' event.
        /// </summary>
        protected void OnDirty(object sender, EventArgs e)
        {
            // The handler list is read under m_lock, so listeners added or removed on another
            // thread do not tear the call.
            CyBasic.RaiseEvent(m_dirty, this, e, m_lock);
        }

        /// <summary>
        /// The handler for the 'ModuleDirty' event.
        /// </summary>
        void module_ModuleDirty(object sender, EventArgs e)
        {
            OnDirty(this, EventArgs.Empty);
        }

        /// <summary>
        /// Tests whether the given module is registered with the tested.
        /// </summary>
        /// <param name="Name">The name of the module to search for.</param>
        /// <returns>True if the module is registered; false if the module is not
        /// registered.</returns>
        public Boolean IsModuleValid(String Name)
        {
            return m_modules.ContainsKey(Name);
        }

        /// <summary>
        /// Register the given module with the find and replace system.
        /// </summary>
        /// <param name="module">The module interface implementation that should
        /// be called for module specific find and replace functionality.</param>
        public void RegisterModule(ICyFindReplaceModule module)
        {
            // Both maps throw on a duplicate key. A second module with the same name fails before
            // its LookIn is mapped. A second module with the same LookIn fails after its name is
            // already in m_modules, so the two maps are left out of step.
            m_modules.Add(module.Name, module);
            m_lookIn.Add(module.LookIn, module.Name);
            module.ModuleDirty += module_ModuleDirty;
        }

        /// <summary>
        /// Unregisters a module from the find and replace system.
        /// </summary>
        public void UnregisterModule(ICyFindReplaceModule module)
        {
            // Removal goes by the module's current Name and LookIn. If either changed after
            // registration, the old entry stays.
            m_modules.Remove(module.Name);
            m_lookIn.Remove(module.LookIn);
            module.ModuleDirty -= module_ModuleDirty;
        }

        /// <summary>
        /// Return the find and replace engine for the given module.
        /// </summary>
        /// <param name="moduleName">The name of the module to associate this find
        /// and replace instance with.</param>
        /// <param name="args">The find and replace arguments.</param>
        public CyFindReplaceEng GetEngine(String moduleName, CyAutoFwkFindInfo args)
        {
            // Set on every call, including calls that return null, so the next OpeningFile event
            // is skipped and does not dump m_currentEng. Opening files while an engine is being
            // built or used does not hand its pending changes over early.
            m_ignoreNextDocOpen = true;
            if (m_modules.ContainsKey(moduleName) == false)
            {
                // When the name is not a registered module, it is treated as a folder path. A
                // folder engine is built only while a Find All or Replace All tab is selected.
                // From any other UI state the result is null.
                if (CyApp.AquireSettings<CyFindReplaceSettings>().CurrentUIState ==
                    CyAutoFwkFindReplaceState.eCyFwkStateFindAllTabSelected ||
                    CyApp.AquireSettings<CyFindReplaceSettings>().CurrentUIState ==
                    CyAutoFwkFindReplaceState.eCyFwkStateReplaceAllTabSelected)
                {
                    IEnumerator<ICyFindReplaceDoc> iterator = new CyFileEnumerator(moduleName,
                        args.IncludeSubFoldersEnabled, m_framework);
                    // Folder engines are not stored in m_currentEng or m_lastModuleSearched.
                    // Opening a file later never dumps their changes through
                    // DocumentManager_OpeningFile.
                    return new CyFindReplaceEng(iterator, args, m_framework);
                }
                else
                {
                    return null;
                }   
            }
            ICyFindReplaceModule module = m_modules[moduleName];
            // A registered module can still refuse the current UI state. The caller gets null, and
            // the last searched module and current engine stay as they were.
            if (module.IsValid(args.UIState) == false)
            {
                return null;
            }
            // This is recorded before the engine is built, so option dialogs can restore this
            // module's selection even if GetFiles throws.
            m_lastModuleSearched = module;
            IEnumerable<ICyFindReplaceDoc> iter = module.GetFiles(args);
            // This replaces any earlier engine without dumping it. Only the newest module engine's
            // pending changes can reach an opening document.
            m_currentEng = new CyFindReplaceEng(iter.GetEnumerator(), args, m_framework);
            return m_currentEng;
        }

        /// <summary>
        /// Returns the engine for the given lookIn type.
        /// </summary>
        public CyFindReplaceEng GetEngine(CyAutoFwkFindLookIn lookIn, CyAutoFwkFindInfo info)
        {
            String moduleName;
            if(m_lookIn.TryGetValue(lookIn, out moduleName))
            {
                // A lookIn with no registered module returns null without touching
                // m_ignoreNextDocOpen. A mapped lookIn goes through the name overload, which sets
                // it.
                return GetEngine(moduleName, info);
            }
            return null;
        }

        #endregion

        #region Dirty Methods

        /// <summary>
        /// Registers a new event handler on the "Dirty" event, which is
        /// triggered by events which require that the Find and Replace Results
        /// tree be updated.
        /// </summary>
        /// <param name="value">The delagte which will be called when the
        /// event occurs.</param>
        public event System.EventHandler Dirty
        {
            add { lock (m_lock) { m_dirty += value; } }
            remove { lock (m_lock) { m_dirty -= value; } }
        }

        /// <summary>
        /// Signals that this cursor position was user initiated and the
        /// results tree needs to be updated.
        /// </summary>
        public void CursorPositionChanged()
        {
            // The flag skips one event, and only one. Setting IgnoreNextChange before a
            // programmatic cursor move keeps the results tree from refreshing on it.
            if (!m_ignoreNextChange)
            {
                OnDirty(this, EventArgs.Empty);
            }
            else
            {
                m_ignoreNextChange = false;
            }
        }

        /// <summary>
        /// Signals that a document was opened or closed, triggering an update
        /// of the tree.
        /// </summary>
        public void DocSetChanged()
        {
            // This uses the same flag as cursor changes, not m_ignoreNextDocOpen. Whichever of the
            // two signals arrives first consumes a pending ignore.
            if (!m_ignoreNextChange)
            {
                OnDirty(this, EventArgs.Empty);
            }
            else
            {
                m_ignoreNextChange = false;
            }
        }

        #endregion
    }

    #endregion
}
