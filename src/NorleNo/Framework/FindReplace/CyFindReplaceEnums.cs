using System;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>The mode of the find and replace window.</summary>
    public enum CyFindReplaceState
    {
        FIND,
        REPLACE,
        FIND_IN_FILES,
        REPLACE_IN_FILES
    }

    /// <summary>What a find and replace request does.</summary>
    public enum CyFindReplaceOperation
    {
        FIND_NEXT,
        FIND_ALL,
        REPLACE,
        REPLACE_ALL,
        BOOKMARK_ALL,
        SKIP_FILE
    }

    /// <summary>How the search text is read.</summary>
    public enum CyFindReplaceUseType
    {
        LITERAL = 0,
        REGEX = 1,
        WILDCARD = 2,
        USE_REGEX = REGEX,
        USE_WILDCARDS = WILDCARD
    }

    /// <summary>Options of the search; several may be set.</summary>
    [Flags]
    public enum CyFindReplaceSearchOptions
    {
        NONE = 0,
        MATCH_CASE = 1,
        MATCH_WHOLE_WORD = 2,
        SEARCH_HIDDEN_TEXT = 4,
        SEARCH_BACKWARDS = 8,
        SEARCH_SUB_FOLDERS = 16,
        SEARCH_REVERSE = SEARCH_BACKWARDS
    }

    /// <summary>Where and how the results are shown; several may be set.</summary>
    [Flags]
    public enum CyFindReplaceResultOptions
    {
        NONE = 0,
        FILE_NAMES_ONLY = 1,
        OPEN_MODIFIED_FILES_AFTER_REPLACE_ALL = 2,
        RESULT_WINDOW_1 = 4,
        RESULT_WINDOW_2 = 8
    }
}
