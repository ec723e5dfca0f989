/*
 * Log action identifiers and a few display symbol constants. The first group numbers itself from
 * 0, and the group after ZZZ carries explicit values continuing upward.
 */
namespace NorleNo.Common.Base
{
    /// <summary>
    /// This is the type of action that the log manager will log.
    /// </summary>
    public enum CyLogAction
    {
        // Startup Log Actions
        TestLogMgrLvl0 = 0,
        TestLogMgrLvl3,
        TestLogMgrLoop,
        AppLaunch,
        CreateProject,
        WorkspaceLoad,
        DataSheetGeneration,
        Build,

        // Appends to the build log.
        GenerateApi,
        Rebuild,
        Clean,
        FullDebug,

        DebugProgram,
        DebugPerspChange,

        PreviewMove,
        PreviewPaste,

        CommitMove,
        CommitPaste,

        GDECopy,
        GDEPaste,

        PasteIntoTarget,

        PushOntoUndo,

        DragEnterSymbol,
        SetupDragDropShape,
        CreateInstShape,

        InsertInst,
        DragDropSymbol,

        DoBindInst,
        CreateMaster,
        UndoStopSession,
        Undo,

        ConnMakeUpToDate,
        ConnProcessScrum,
        GetMergeCandidates,
        StoppingSession,
        MakeAllUpToDate,
        WireCleanup,
        MergeWires,

        ElabSchMgr,

        BGElab,
        DependencyCrawl,
        DeviceSelectorOpen,

        /// <summary>
        /// ZZZ is 42 and API_BUILD is set to 43; adding a member before ZZZ would push ZZZ to 43
        /// and share a value with API_BUILD.
        /// </summary>
        ZZZ,
        // Other names in use.
        API_BUILD = 43,
        BUILD = 44,
        BackgroundElaboration = 45,
        CLEAN = 46,
        CREATE_DATASHEET = 47,
        CY_LOG_ACTION_CREATED_NEW_PROJECT = 48,
        CanvasOnClick = 49,
        CanvasOnPaste = 50,
        Copy = 51,
        Crawler = 52,
        Debug = 53,
        DebugPerspective = 54,
        DeviceSelectorDlg = 55,
        ELABORATOR_GET_SCH = 56,
        INVALID = 57,
        LOG_GDE_EDITOR_PASTING = 58,
        LOG_PASTABLE_PASTED = 59,
        LOG_PASTABLE_PASTING = 60,
        MANUAL_1 = 61,
        MANUAL_3 = 62,
        MANUAL_4 = 63,
        MANUAL_5 = 64,
        Move = 65,
        OnCanvasMouseDraggingMove = 66,
        PRJ_BUILD = 67,
        PRJ_CLEAN = 68,
        PRJ_COPY = 69,
        PRJ_NEW = 70,
        PRJ_OPEN = 71,
        PRJ_REBUILD = 72,
        PRJ_SAVE = 73,
        PasteItem = 74,
        PasteItemPush = 75,
        Program = 76,
        RE_BUILD = 77,
        SchematicMove = 78,
        SchematicPaste = 79,
        eLA_Paste = 80,
    };

    /// <summary>
    /// Non-ASCII symbols kept as literals, so the file must be saved in an encoding that keeps
    /// them; PLUS_MINUS_SIMPLE is the ASCII form. OMEGA and ELLIPSIS are char, the rest string.
    /// </summary>
    public static class CyTextSymbol
    {
        public const string PLUS_MINUS = "±";
        public const string PLUS_MINUS_SIMPLE = "+/-"; 
        public const string DEGREES = "°";
        public const string MICRO = "µ";
        public const string BULLET = "•";
        public const char OMEGA = 'Ω';
        public const char ELLIPSIS = '…'; // \U+2026
    }
}
