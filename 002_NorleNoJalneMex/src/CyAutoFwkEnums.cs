namespace NorleNo.JalneMex
{
    /// <summary>
    /// Tells an operation whether to keep the caret position or ignore it.
    /// </summary>
    public enum CyAutoFwkCaretValidity
    {
        PRESERVECARET,
        IGNORECARET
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
        Disk
    }

    public enum CyAutoFwkFindReplaceDirection
    {
        FORWARD,
        BACKWARD
    }

    public enum CyAutoFwkFindReplaceState
    {
        FIND,
        REPLACE,
        FIND_IN_FILES,
        REPLACE_IN_FILES
    }

    public enum CyAutoFwkFindReplaceUseType
    {
        LITERAL,
        WILDCARD,
        REGEX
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
        FAILURE
    }

    public enum CyAutoFwkFindSearchType
    {
        QUICK_FIND,
        QUICK_REPLACE,
        FIND_ALL,
        REPLACE_ALL,
        BOOKMARK_ALL
    }

    /// <summary>
    /// Severity levels for entries in the notice window.
    /// </summary>
    public enum CyAutoFwkNoticeType
    {
        Error,
        Warning,
        Note
    }

    /// <summary>
    /// Chooses which output window view is shown.
    /// </summary>
    public enum CyAutoFwkOutputDisplay
    {
        All,
        Build,
        Debug
    }
}
