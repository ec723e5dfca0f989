/*
 * Lists the refresh actions a ticket can carry, together with the two interfaces that pass tickets
 * on. Each ticket names its action, a project and a component name, and a receiving client gets
 * tickets in batches through ProcessTkt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The first sixteen members take 0 to 15 in order; the numbered members after them begin at
    /// 17, and many names are set to another member and share its value.
    /// </summary>
    public enum CyRfrMgrAction
    {
        AppRefresh,
        PathRefresh,
        LibRefresh,
        ComponentUpdated,
        SymbolUpdated,
        LibQueryUpdated,
        PTCRefresh,
        InstsRequireRefresh,
        SchemUpdated,
        DeviceChanged,
        PrjGlblSettingsUpdated,
        CyExplorerNodeStateChange,
        BtldrDataUpdated,
        ProjectBuildComplete,
        ToolChainContextUpdated,
        CompCatalgContextChanged,
        // Other names in use; a name for the same action as another shares its value.
        AdjustSearchPath = COMPONENT_STRUCTURE_CHANGE,
        /// <summary>
        /// The explicit numbers skip the slots taken by aliases, so 16, 18, 19, 27 and several
        /// later values belong to no member.
        /// </summary>
        BLOCKMGR_CONFIGCHANGED = 17,
        /// <summary>
        /// Names that share a value are the same action to every comparison, and Enum.ToString may
        /// print any one of them; a switch cannot have case labels for two such names.
        /// </summary>
        BUILD_COMPLETE = ProjectBuildComplete,
        BUILD_SETTING_CHANGED = BuildSettingsChanged,
        BuildSettingsChanged = 20,
        CAM_SchematicChanged = 21,
        CAM_SymbolChanged = 22,
        COMPONENT_ADD_REMOVE_RENAME = 23,
        COMPONENT_RENAME = 24,
        COMPONENT_STRUCTURE_CHANGE = 25,
        CYRFRMGRACTION_SEND_CLOCK_FREQUENCIES = 26,
        Changed = BLOCKMGR_CONFIGCHANGED,
        ComponentChanged = 28,
        CurrentProjectGlobalSettingsModified = PrjGlblSettingsUpdated,
        CurrentProjectItemContainerModified = 30,
        DWR_Generate_Completed = 31,
        DependenciesChanged = 32,
        DeviceDatasheetsAddRemove = DeviceChanged,
        DocumentNameChanged = COMPONENT_RENAME,
        FORCE_IMMEDIATE_UPDATE = 35,
        FileSave = 36,
        FileSystemQuery = 37,
        ItemAdded = 38,
        ItemDeleted = 39,
        ItemModified = 40,
        ItemRenamed = 41,
        LIBRARY_COMPONENT_ADD_REM = 42,
        LibraryChanged = REFRESH_CHANGE_NOTIFICATION,
        LibraryDependenciesChanged = 44,
        ModelRefresh = SS_MODEL_REFRESH,
        ModelRefreshed = 46,
        OPEN_HEADERMODEL = 47,
        OpenEditors = 48,
        /// <summary>
        /// OutputFileChange and BUILD_COMPLETE are both 13, the value of ProjectBuildComplete.
        /// </summary>
        OutputFileChange = ProjectBuildComplete,
        PROCESSOR_CHANGED = 50,
        PROJECT = PROJECT_CHANGED,
        PROJECT_ADD_REMOVE_RENAME_LAYOUT_CHANGE = 52,
        PROJECT_CHANGED = 53,
        PROJECT_RELOAD = BLOCKMGR_CONFIGCHANGED,
        PROJECT_UPDATE = 55,
        PrjClosing = 56,
        PrjMgmtEvt = 57,
        ProjectChanged = 58,
        ProjectModelUpdate = 59,
        ProjectTreeChanged = COMPONENT_ADD_REMOVE_RENAME,
        REFRESH_CHANGE_NOTIFICATION = 61,
        REINIT_ALL = 62,
        REP_CHANGED = 63,
        RFRACTION_DeleteProject = 64,
        RFRACTION_NoFlash0NoBootWarn = 65,
        RefreshBecauseOfSymbolAction = COMPONENT_RENAME,
        ResourceInfoReceived = ModelRefreshed,
        SAVE = 68,
        SCHEMATIC_SAVED = SAVE,
        SETTINGS = 70,
        SHOW_VIRTUAL_PATH = SS_MODEL_REFRESH,
        SS_MODEL_REFRESH = 72,
        SS_SAVE = 73,
        SYMBOL = 74,
        SYMMASTER_ADD = 75,
        SYMMASTER_DELETE = 76,
        SchematicChange = ProjectChanged,
        TOOLSET_CHANGED = 78,
        TOOLSET_GLOBAL_CHANGED = PrjGlblSettingsUpdated,
        TopComponentChanged = 80,
        projDeviceChanged = DeviceChanged,
    }

    /// <summary>
    /// Item that gets queued up with RfrMgr... specific - broken out cause use in client
    /// </summary>
    public interface ICyRfrTkt
    {
        CyRfrMgrAction RfrAction { get; }
        ICyProjectMarker Project { get; }
        String ComponentName { get; }
    }

    public interface ICyRfrReceivingClient
    {
        /// <summary>
        /// "Refresh the semantic knowledge of this project's instances"
        /// </summary>
        void ProcessTkt(List<ICyRfrTkt> rfrInfos);
    }
}
