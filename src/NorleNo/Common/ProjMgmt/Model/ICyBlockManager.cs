using System.Collections.Generic;
using NorleNo.JalneMex;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Holds the blocks of one library project and manages them, their dependencies, type caches
    /// and build logs.
    /// </summary>
    public interface ICyBlockManager : ICyBaseContainer, ICyFileContainer, ICyPrjMgmtItem, IEnumerable<CyPrjMgmtItem>
    {
        CyLibrary Library { get; }
        /// <summary>
        /// Errors come back in errors; the return value can be null then.
        /// </summary>
        CyPrjMgmtBlock CreateBlock(string blockToAdd, out CyErr errors);
        CyErr RemoveBlock(CyPrjMgmtBlock blockToRemove);

        /// <summary>
        /// Returns a copy, so changing it leaves the manager's list as it is.
        /// </summary>
        CyDependencyList GetDependencyListCopy();

        IEnumerable<string> GetComponentDependencies(CyPrjMgmtDependencySetFlags dependencySets);
        /// <summary>
        /// The circular dependency check runs only if asked for.
        /// </summary>
        CyErr SetComponentDependencies(CyPrjMgmtDependencySet dependencySet, IEnumerable<string> dependencies, bool checkForCircularDependencies);
        CyErr CheckForCircularDependencies();

        /// <summary>
        /// Expression type manager for C (expressions, globals, etc)
        /// </summary>
        CyExprTypeMgr TypeMgr { get; }
        /// <summary>
        /// Expression type manager for both C and Verilog
        /// </summary>
        CyExprTypeMgr AggTypeMgr { get; }
        ICyProjectTypeCache ProjectTypeCache { get; }
        IDralaLixTypeCache DesignTypeCache { get; }

        /// <summary>
        /// Batch Update in progress. Will set true while batch update is updating the value of all components.
        /// </summary>
        bool BatchUpdateInProgress { get; set; }

        /// <summary>
        /// Gives the selector that applies to the given file.
        /// </summary>
        CyBlockSelector GetSelector(string m_fileName);

        /// <summary>
        /// Notifies of project name change
        /// </summary>
        void ProjNameChanged(string oldCanName, string newCanName);

        /// <summary>
        /// Sends project event
        /// </summary>
        void SendPrjEvent(CyRfrMgrAction refreshPrjAction, ICyProjectMarker project);

        /// <summary>
        /// Set to true to allow customizers to run. Users can turn this off in options for
        /// security reasons. Anything that runs through a CyProjInfo must check to make
        /// sure customizers are allowed.
        /// </summary>
        bool AreCustomizersAllowed { get; }

        /// <summary>
        /// Determines whether this manager's design supports customizers.
        /// Will also check options to verify they are turned on before returning.
        /// </summary>
        bool CheckCustomizerSecurity();

        /// <summary>
        /// Returns the build log file name for the given build context and action.
        /// </summary>
        string GetBuildLogFileName(CyBuildContext buildContext, CyBuildAction action);
    }

    /// <summary>
    /// A helper interface to launch the Component Update Tool. 
    /// This interface is used for the ValleRixGfxLib. 
    /// (It is not defined in ValleRixGfxLib because ValleRixGfxLib can not reference BrisaTia)
    /// </summary>
    public interface IcyComponentUpdateHelper
    {
        /// <summary>
        /// Opens the update tool for the given projects, even when there is nothing to show if
        /// forceDisplayCUT is set.
        /// </summary>
        bool LaunchComponentUpdateTool(List<ICyBlockManager> projects, bool forceDisplayCUT);
    }
}
