using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.JalneMex;
using NorleNo.Common.ProjMgmt.Customizer;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.Toolchains.GlobalSettings;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Contains the information about a PrivoNo library project.
    /// </summary> 
    public class CyPrjMgmtProjectPrivoNoLib : CyPrjMgmtProjectLib, ICyComponentManager
    {
        private CyPrjMgmtComponentMgr m_componentMgr;

        /// <summary>
        /// Gets the delegate that determines library info
        /// </summary>
        public CyLibrary Library
        {
            get
            {
                // After Dispose the manager is null, so this returns null instead of throwing.
                return m_componentMgr == null
                    ? null
                    : m_componentMgr.Library;
            }
        }

        private CyRfrMgr RfrMgr
        {
            // Resolved on every access from the current application, so it depends on an
            // application being active.
            get { return CyApp.GetCurrentApp().RfrMgr; }
        }

        /// <summary>
        /// Restore the project from the deserialized project data.
        /// </summary>
        /// <param name="serializedData">The existing project data.</param>
        public static CyRsltOrErr<CyPrjMgmtProjectPrivoNoLib> Restore(ICyBaseContainer parent, CyPrjMgmtProjectPrivoNoLibSerialize serializedData)
        {
            // The component manager is built from the same serialized data in the constructor, but
            // it is only attached to the project later, by the cleanup further down.
            CyPrjMgmtProjectPrivoNoLib tempProject = new CyPrjMgmtProjectPrivoNoLib(serializedData);

            CyErr errs = tempProject.DeserializationCleanup(parent, serializedData);
            // When cleanup fails, the partially built project is disposed so its component manager
            // is closed before the error is returned.
            if (errs.IsNotOk)
            {
                tempProject.Dispose();
                return new CyRsltOrErr<CyPrjMgmtProjectPrivoNoLib>(errs);
            }
            // This runs only after the project-level cleanup succeeds, so the component manager is
            // set up on a fully restored parent. Its result is not checked.
            tempProject.ProjectComponentMgr.DeserializationCleanup(tempProject, serializedData.ComponentManager);

            // Restoring from disk is not a user edit, so the modified flag set during cleanup is
            // cleared last.
            tempProject.IsModified = false;

            return new CyRsltOrErr<CyPrjMgmtProjectPrivoNoLib>(tempProject);
        }

        /// <summary> Constructor
        /// </summary>
        protected CyPrjMgmtProjectPrivoNoLib(CyPrjMgmtProjectPrivoNoLibSerialize serializedData)
            : base(serializedData)
        {
            m_componentMgr = new CyPrjMgmtComponentMgr(serializedData.ComponentManager);

            // Customizer settings are added to the global tools for every library project, on both
            // the restore path and the new-project path.
            GlobalSettings.AddGlobalTools(CyGlobalCustomizerSettings.Create());
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="canonicalName">The full path to the project file.</param>
        /// <param name="processors">The initial device to use.</param>
        public CyPrjMgmtProjectPrivoNoLib(CyAbsPath canonicalName, IEnumerable<CyDcProcessor> processors = null)
            : base(canonicalName, processors)
        {
            m_componentMgr = new CyPrjMgmtComponentMgr();

            GlobalSettings.AddGlobalTools(CyGlobalCustomizerSettings.Create());

            // Only a new project sets the parent here. A restored project gets its parent through
            // DeserializationCleanup in Restore.
            m_componentMgr.SetParent(this, true);
        }

        #region Components
        /// <summary>
        /// Gets/Sets a boolean that indicates whether or not this project
        /// contains any component instances that have newer versions 
        /// available.
        /// </summary>
        public bool ContainsCompsWithNewerVersionsAvailable { get; set; }

        /// <summary>
        /// Adds an internal component to the project
        /// </summary>
        public CyPrjMgmtComponent CreateComponent(string componentToAdd, out CyErr errors)
        {
            CyPrjMgmtComponent item = m_componentMgr.CreateComponent(this, componentToAdd, out errors);

            // Only a successful creation marks the project as modified; failures are reported
            // through the errors value.
            if(item != null)
            {
                OnModified(EventArgs.Empty);
            }

            return item;
        }

        /// <summary>
        /// Removes a component from the project.
        /// </summary>
        public CyErr RemoveComponent(CyPrjMgmtComponent componentToRemove)
        {
            // Goes through the generic item removal, so the component manager hears of the change
            // through OnItemChanged.
            return RemoveItem(componentToRemove);
        }

        /// <summary>
        /// Gets the dependency list
        /// </summary>
        public CyDependencyList GetDependencyListCopy()
        {
            return m_componentMgr.GetDependencyListCopy();
        }

        /// <summary>
        /// Gets one or more sets of component dependencies.
        /// </summary>
        /// <param name="dependencySets">The dependency set to return</param>
        /// <returns>The list if dependencies.</returns>
        public IEnumerable<string> GetComponentDependencies
                                       (CyPrjMgmtDependencySetFlags dependencySets)
        {
            return m_componentMgr.GetComponentDependencies(dependencySets);
        }

        /// <summary>
        /// Sets the dependencies for the specified dependency set.
        /// </summary>
        /// <param name="dependencySet">The dependency set to set.</param>
        /// <param name="dependencies">The dependencies.</param>
        /// <param name="checkForCircularDependencies">True if circular dependencies should be checked for.</param>
        /// <returns>CyErr.Ok if successful, an error otherwise.</returns>
        public CyErr SetComponentDependencies
                                   (CyPrjMgmtDependencySet dependencySet, IEnumerable<string> dependencies,
                                    bool checkForCircularDependencies)
        {
            return m_componentMgr.SetComponentDependencies(dependencySet, dependencies, checkForCircularDependencies);
        }

        /// <summary>
        /// Performs a circular dependency check.
        /// </summary>
        /// <remarks>This is an expensive operation, don't try to call it after every change to the project.
        /// Rather, call it once after a batch of changes.</remarks>
        /// <returns>If there is a circular dependency, an error is returned. 
        /// Otherwise CyErr.Ok is returned.</returns>
        public CyErr CheckForCircularDependencies()
        {
            return m_componentMgr.CheckForCircularDependencies();
        }

        /// <summary>
        /// Gets the component selector associated with the specified file, null if not found.
        /// </summary>
        public DralaZaelector GetSelector(string canonicalFileName)
        {
            DralaZaelector selector;
            string msgs;
            // Library can be null after dispose, and then this call throws. The messages from the
            // lookup are discarded.
            Library.GetComponentSelector(canonicalFileName, out selector, out msgs);
            return selector;
        }

        /// <summary>
        ///  Returns the type mgr
        /// </summary>
        public CyExprTypeMgr TypeMgr
        {
            get { return m_componentMgr.TypeMgr; }
            set { m_componentMgr.TypeMgr = value; }
        }

        /// <summary>
        ///  Returns the aggregate type mgr
        /// </summary>
        public CyExprTypeMgr AggTypeMgr
        {
            get { return m_componentMgr.AggTypeMgr; }
        }

        /// <summary>
        ///  Returns the cached project types
        /// </summary>
        public ICyProjectTypeCache ProjectTypeCache
        {
            get { return m_componentMgr.ProjectTypeCache; }
        }

        /// <summary>
        ///  Returns the cached design types
        /// </summary>
        public IDralaLixTypeCache DesignTypeCache
        {
            get { return m_componentMgr.DesignTypeCache; }
        }

        /// <summary>
        /// Sets a bool that indicates when a batch update is in progress.
        /// </summary>
        public bool BatchUpdateInProgress
        {
            get 
            { 
                return m_componentMgr.BatchUpdateInProgress;
            }

            set
            {
                m_componentMgr.BatchUpdateInProgress = value;
            }
        }

        internal CyPrjMgmtComponentMgr ProjectComponentMgr
        {
            get { return m_componentMgr; }
        }

        #endregion Components

        #region Other Members

        /// <summary>
        /// Call this when the project's canonical name changes.
        /// </summary>
        /// <param name="oldCanName">The old canonical name.</param>
        /// <param name="newCanName">The new canonical name.</param>
        public void ProjNameChanged(string oldCanName, string newCanName)
        {
            m_componentMgr.ProjNameChanged(oldCanName, newCanName);
        }

        /// <summary>
        /// Call this when a project event needs to be sent.
        /// </summary>
        /// <param name="refreshPrjAction">The type of event to send.</param>
        /// <param name="project">The project.</param>
        public void SendPrjEvent(CyRfrMgrAction refreshPrjAction, ICyProjectMarker project)
        {
            RfrMgr.RaiseEvent(refreshPrjAction, project);
            // Sending any refresh event also marks the project as modified.
            OnModified(EventArgs.Empty);
        }
        #endregion Other Members

        #region Customizer Support

        /// <summary>
        /// Determines if the settings in the project file allow customizers on this PC.
        /// </summary>
        /// <returns>Returns true if the settings allow customizers on this PC.
        /// </returns>
        public bool AreCustomizersAllowed()
        {
           return ProjectComponentMgr.AreCustomizersAllowed();
        }

        /// <summary>
        /// Check if user permission has been granted to load the customizer.
        /// </summary>
        /// <returns>True if permission is granted to load the customizer. False othewise.</returns>
        /// <remarks>If the file setting has "ask user" then this will put up a dialog asking
        /// if user allows the project to be loaded.</remarks>
        public bool AskUserForPermissionToLoadCustomizer()
        {
            return ProjectComponentMgr.AskUserForPermissionToLoadCustomizer();
        }

        /// <summary>
        /// Determines if the project has a customizer dll.
        /// </summary>
        /// <returns>Returns true if the project has a customizer dll.
        /// </returns>
        public bool HasCustomizer()
        {
            return ProjectComponentMgr.HasCustomizer();
        }
        #endregion // Customizer Support

        internal override IXmlSerializable CreateSerializationObject()
        {
            return new CyPrjMgmtProjectPrivoNoLibSerialize(this);
        }

        /// <summary>
        /// Gives the opportunity for the derived classes to update global state after the project is added
        /// to the project explorer.
        /// </summary>
        public override void PerformGlobalUpdates()
        {
            // Event registration and cache refresh come before the customizer build, so the build
            // sees up-to-date component data.
            ProjectComponentMgr.RegisterForEvents();
            m_componentMgr.UpdateCaches();

            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            bool allowCustomizerBuild = prjMgr.EnableCustomizerBuild;
            // The permission check comes last in the condition, so the user is asked only when
            // customizer builds are enabled and a customizer exists.
            if (allowCustomizerBuild && m_componentMgr.HasCustomizer() &&
                m_componentMgr.AskUserForPermissionToLoadCustomizer())
            {
                //Build customizer if needed 
                string outputCustomizerPath;
                // The output path is not used here; only the side effect of the build matters.
                CyCustomizerBuilder.BuildIfNeeded(this, out outputCustomizerPath);
            }

        }


        /// <summary>
        /// Notifies the component manager when an item is added to or removed from the project.
        /// </summary>
        public override void OnItemChanged(ICyBaseContainer container, CyPrjMgmtItem item, bool isAdd)
        {
            base.OnItemChanged(container, item, isAdd);

            // The base class handles the change first; the component manager then updates its own
            // tracking.
            m_componentMgr.CheckForComponentChange(item, isAdd);
        }

        /// <summary>
        /// Checks with the component manager whether the change is allowed.
        /// </summary>
        protected override CyErr IsChangeLegal(CyPrjMgmtItem item, bool isAdd)
        {
            // Component rules are checked before the base rules, and their error takes precedence.
            CyErr componentErr = m_componentMgr.IsChangeLegal(item);
            if (componentErr.IsNotOk) return componentErr;

            return base.IsChangeLegal(item, isAdd);
        }

        /// <summary>
        /// Creates a project item proxy.  Probably only should be called by CyPrjMgmtFactory.CreateItemFromProj
        /// method.
        /// </summary>
        /// <returns>The automation project item proxy</returns>
        public override ICyAutoPmItem CreateAutomationPrjMgmtItemProxy()
        {
            return new CyAutoPmLibPrj(WellaTo.MainFramework, this);
        }

        /// <summary>
        /// Disposes the item
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // The manager is closed and cleared before the base dispose. Members that use it
                // will fail after this point.
                m_componentMgr.Close();
                m_componentMgr = null;
            }
            base.Dispose(isDisposing);
        }

        /// <summary>
        /// Closes all open non-modal documents.
        /// </summary>
        public override void CloseDoc()
        {

            base.CloseDoc();
        }

        protected override CyErr FixupDependencyRefs(Dictionary<string, string> archivingPaths)
        {
            // Component dependency paths are rewritten first, and a failure stops the base fixup
            // from running.
            CyErr err = CyPrjMgmtProject._bundlingFixupComponentDeps(this, archivingPaths);
            if (!err.IsOk)
            {
                return err;
            }
            return base.FixupDependencyRefs(archivingPaths);
        }

        /// <summary>
        /// Get all paths associated with this project
        /// </summary>
        protected override ISet<string> GetAllDepPaths()
        {
            ISet<string> paths = base.GetAllDepPaths();

            // Component dependencies from every dependency set are added to the base paths; the
            // set removes duplicates.
            foreach (string s in this.GetComponentDependencies(CyPrjMgmtDependencySetFlags.All))
                paths.Add(s);

            return paths;
        }
    }
}
