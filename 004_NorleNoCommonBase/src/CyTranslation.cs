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
        /// ZZZ is a sentinel after the last action, so new actions go before it.
        /// </summary>
        ZZZ
    };

    public static class CyTextSymbol
    {
        public const string PLUS_MINUS = "±";
        public const string PLUS_MINUS_SIMPLE = "+/-"; 
        public const string DEGREES = "°";
        public const string MICRO = "µ";
        public const string BULLET = "•";
        public const char OMEGA = 'Ω';
        /// <summary>
        /// ELLIPSIS is a single char, while the other symbols are strings.
        /// </summary>
        public const char ELLIPSIS = '…'; // \U+2026
    }
}
