namespace NorleNo.JalneMex
{
    /// <summary>
    /// Tells an operation whether to keep the caret position or ignore it.
    /// </summary>
    public enum CyAutoFwkCaretValidity
    {
        PRESERVECARET,
        IGNORECARET,
        // Names other parts use for the same values.
        Valid = PRESERVECARET
    }

    /// <summary>
    /// Sets the scope of a find, from the active document out to files on disk.
    /// </summary>
    public enum CyAutoFwkFindLookIn
    {
        ActiveDocument,
        OpenDocuments,
        Selection,
        CurrentProject,
        EntireWorkspace,
        Debugger,
        Disk,
        // Names other parts use for the same values.
        CurrentDocument = ActiveDocument,
        AllOpenedDocuments = OpenDocuments,
        CurrentSelection = Selection,
        CurrentWindow = Debugger,
        RootedPath = Disk
    }

    public enum CyAutoFwkFindReplaceDirection
    {
        FORWARD,
        BACKWARD,
        // Names other parts use for the same values.
        Forward = FORWARD,
        Down = FORWARD,
        Reverse = BACKWARD,
        Up = BACKWARD
    }

    public enum CyAutoFwkFindReplaceState
    {
        FIND,
        REPLACE,
        FIND_IN_FILES,
        REPLACE_IN_FILES,
        // Names other parts use for the same values.
        FindState = FIND,
        ReplaceState = REPLACE,
        FindInFilesState = FIND_IN_FILES,
        ReplaceInFilesState = REPLACE_IN_FILES
    }

    public enum CyAutoFwkFindReplaceUseType
    {
        LITERAL,
        WILDCARD,
        REGEX,
        // Names other parts use for the same values.
        Literal = LITERAL,
        Wildcard = WILDCARD,
        RegEx = REGEX
    }

    /// <summary>
    /// Several results mean the search did not find a match, not only FAILURE.
    /// </summary>
    public enum CyAutoFwkFindResult
    {
        NOMOREOCCURENCES,
        NOTFOUND,
        REPLACEALL,
        NOWINDOW,
        SPREACHED,
        SUCCESS,
        FAILURE,
        /// <summary>The search was stopped before it ended.</summary>
        ABORTED,
        // Names other parts use for the same values.
        Succeed = SUCCESS,
        NotFound = NOTFOUND,
        SucceedWrappedAround = SPREACHED,
        SucceedFileFiltering = NOMOREOCCURENCES,
        Fail = FAILURE,
        Aborted = ABORTED
    }

    public enum CyAutoFwkFindSearchType
    {
        QUICK_FIND,
        QUICK_REPLACE,
        FIND_ALL,
        REPLACE_ALL,
        BOOKMARK_ALL,
        // Names other parts use for the same values.
        FindNext = QUICK_FIND,
        Replace = QUICK_REPLACE,
        FindAll = FIND_ALL,
        ReplaceAll = REPLACE_ALL,
        BookmarkAll = BOOKMARK_ALL,
        ReplaceProject = REPLACE_ALL
    }

    /// <summary>
    /// Severity levels for entries in the notice window.
    /// </summary>
    public enum CyAutoFwkNoticeType
    {
        Error,
        Warning,
        Note,
        // Names other parts use for the same values.
        Info = Note
    }

    /// <summary>
    /// Chooses which output window view is shown.
    /// </summary>
    public enum CyAutoFwkOutputDisplay
    {
        All,
        Build,
        Debug,
        // Names some parts use for the same panes.
        Information = Build,
        CyOutput = All
    }
}
