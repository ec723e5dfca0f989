#region Using Directives

using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Library.ComponentState;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.Toolchains.GlobalSettings;
using NorleNo.Framework;

#endregion

namespace NorleNo.Common.ProjMgmt.Model
{
    #region ICyComponentManager
    /**
     * @brief Contains / manages all Components referenced in a
     * .cydsn\cydwr
     */
    public interface ICyComponentManager : ICyBaseContainer
    {
        /// <summary>
        /// Manages the components a design references, with their dependencies and type caches.
        /// </summary>
        bool ContainsCompsWithNewerVersionsAvailable { get; set; }
        CyLibrary Library { get; }

        // if component not found, CyPrjMgmtComponent.Causes will contain the error.
        CyPrjMgmtComponent CreateComponent(string componentToAdd, out CyErr errors);

        CyErr RemoveComponent(CyPrjMgmtComponent componentToRemove);

        /// <summary>
        /// Returns a copy, so changes to it do not reach the manager.
        /// </summary>
        CyDependencyList GetDependencyListCopy();

        /// <summary>
        /// Flags pick system dependencies, user dependencies, or both with All.
        /// </summary>
        IEnumerable<string> GetComponentDependencies(CyPrjMgmtDependencySetFlags dependencySets);

        /// <summary>
        /// Takes exactly one set; may check for circular dependencies before accepting.
        /// </summary>
        CyErr SetComponentDependencies(CyPrjMgmtDependencySet dependencySet,
            IEnumerable<string> dependencies, bool checkForCircularDependencies);

        CyErr CheckForCircularDependencies();

        CyExprTypeMgr TypeMgr { get; }
        CyExprTypeMgr AggTypeMgr { get; }
        ICyProjectTypeCache ProjectTypeCache { get; }
        IDralaLixTypeCache DesignTypeCache { get; }
        /// <summary>
        /// While set, a batch of updates is under way, which can hold back per-item work until it
        /// ends.
        /// </summary>
        bool BatchUpdateInProgress { get; set; }

        /// <summary>
        /// Get the DralaZaelector that was used to select this component in this component manager.
        /// Returns null if not valid.
        /// </summary>
        DralaZaelector GetSelector(string canonicalFileName);

        /// <summary>
        /// Names are canonical names and are passed before and after the rename.
        /// </summary>
        void ProjNameChanged(string oldCanName, string newCanName);

        void SendPrjEvent(CyRfrMgrAction refreshPrjAction, ICyProjectMarker project);

        /// <summary>
        /// Check if the comp contains a customizer. Need to deserialize it
        /// </summary>
        /// <returns>True or False</returns>        
        bool AreCustomizersAllowed();

        /// <summary>
        /// Ask the user if customizer should be loaded in the customizers dockable window
        /// </summary>
        /// <returns>True or False</returns>
        bool AskUserForPermissionToLoadCustomizer();

        bool HasCustomizer();

        string GetBuildLogFileName(CyBuildAction action);

        DralaZatateMap ComponentStateMap { get; }
    };
    #endregion
}
