/*
 * Builds and describes find and replace requests, and stores the user's find/replace preferences
 * between sessions. CreateRequest is the main entry point. It checks the operation against
 * GetValidOperations, which filters GetSupportedOperations by the scope. It then masks the
 * caller's search and result flags with the valid flags for the state and scope, and keeps file
 * patterns only when FileTypesValid allows them. During replacement, ProcessTags rewrites
 * backslash group references from a regex match. Blocks and locations carry the searched text and
 * the offsets of a match. CyFindReplaceSettings maps each preference to a named entry in its
 * settings base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using NorleNo.Common.Base;
using System.Diagnostics.Contracts;

namespace NorleNo.Framework.FindReplace
{
    //---------------------------------------------------------------------------------------------

    public class CyFindReplaceToolwindowState
    {
        /// <summary>
        /// Read-only snapshot of the tool window's fields. Only the file pattern text is normalized
        /// on the way in; every other value is stored as given.
        /// </summary>
        public readonly String SearchText;
        public readonly String ReplacementText;
        public readonly IEnumerable<string> FilePatternsToSearch;
        public readonly CyFindReplaceResultOptions ResultOptions;
        public readonly CyFindReplaceSearchOptions SearchOptions;
        public readonly String ScopeToSearchKey;
        public readonly CyFindReplaceUseType UseType;

        public CyFindReplaceToolwindowState(
            String searchText,
            String replacementText,
            String filePatternsToSearch,
            CyFindReplaceResultOptions resultOptions,
            CyFindReplaceSearchOptions searchOptions,
            String scopeToSearchKey,
            CyFindReplaceUseType useType)
        {
            this.SearchText = searchText;
            this.ReplacementText = replacementText;
            // The raw ';'-separated pattern text is split here into trimmed, lower-cased entries,
            // so filePatternsToSearch must not be null because Split is called on it directly.
            this.FilePatternsToSearch = CyFindReplaceRequest.SplitExtensionsToSearch(filePatternsToSearch);
            this.ResultOptions = resultOptions;
            this.SearchOptions = searchOptions;
            this.ScopeToSearchKey = scopeToSearchKey;
            this.UseType = useType;
        }
    }

    //---------------------------------------------------------------------------------------------

    public class CyFindReplaceRequestResults
    {
        /// <summary>
        /// Counts for one processed request, handed to a request's RequestProcessedCallback.
        /// </summary>
        public readonly int NumFilesProcessed;
        public readonly int NumFilesReplacedIn;
        public readonly int NumMatchesFound;
        public readonly int NumMatchesReplaced;
        public readonly bool ReachedStartingPoint;
        public readonly bool Aborted;

        public CyFindReplaceRequestResults(int numFilesProcessed, int numFilesReplacedIn,
            int numMatchesFound, int numMatchesReplaced, bool reachedStartingPoint, bool aborted)
        {
            this.NumFilesProcessed = numFilesProcessed;
            this.NumFilesReplacedIn = numFilesReplacedIn;
            this.NumMatchesFound = numMatchesFound;
            this.NumMatchesReplaced = numMatchesReplaced;
            this.ReachedStartingPoint = reachedStartingPoint;
            this.Aborted = aborted;
        }
    }

    //---------------------------------------------------------------------------------------------

    public class CyFindReplaceRequest : IEquatable<CyFindReplaceRequest>
    {
        /// <summary>
        /// These setters stay public because CreateRequest builds the object through a narrow
        /// constructor and then fills in State, options, use type and patterns afterwards.
        /// </summary>
        public CyFindReplaceState State { get; set; }
        public CyFindReplaceSearchOptions SearchOptions { get; set; }
        public CyFindReplaceUseType UseType { get; set; }
        public CyFindReplaceOperation Operation { get; set; }
        public string SearchText { get; set; }
        public string ReplacementText { get; set; }
        public IEnumerable<string> FilePatternsToSearch { get; set; }
        public ICyFindReplaceScope ScopeToSearch { get; set; }
        public CyFindReplaceResultOptions ResultOptions { get; set; }

        //----

        private const char EXTENSIONS_DELIMINATOR = ';';

        //----

        public String GetTagProcessedReplacementText(GroupCollection groups)
        {
            // Substitutes group references from the given match groups into ReplacementText, using
            // the same rules as ProcessTags.
            return ProcessTags(groups, ReplacementText);
        }

        //----

        internal static String ProcessTags(GroupCollection groups, String replacement)
        {
            // Each regex hit is either a backslash plus digits or two backslashes. Digits that
            // parse to an index from 0 up to groups.Count - 1 become that group's text, a doubled
            // backslash becomes one backslash, and anything else is kept unchanged. For example,
            // with groups[1] = "ab", the text x\1y becomes xaby, while \7 with only two groups
            // stays \7.
            return digits.Replace(replacement, delegate(Match m)
            {
                int ignore;
                // m.Value always has at least two characters because both regex alternatives
                // follow the backslash with something. Index 1 is therefore safe, and a second
                // backslash there marks the escape case rather than a number.
                if (m.Value[1] != '\\' && CyBasic.ParseIntegerStrict(m.Value.Substring(1), out ignore) && ignore > -1 && ignore < groups.Count)
                    return groups[ignore].Value;
                // The regex scans left to right, so in the input \\1 the doubled backslash is
                // consumed first and the 1 is left as plain text. The output is then \1, not a
                // group reference.
                return m.Value == @"\\" ? "\\" : m.Value;
            } );
        }

        /// <summary>
        /// Compiled once and shared by every call. It matches a backslash followed by one or more
        /// digits, or by a second backslash.
        /// </summary>
        private static readonly Regex digits = new Regex(@"\\(?:[0-9]+|\\)", RegexOptions.Compiled);

        //---- this is used for tracking stats about what happened on the solution-wide request

        public System.Action<CyFindReplaceRequestResults> RequestProcessedCallback { get; set; }


        //----

        public static IEnumerable<String> SplitExtensionsToSearch(String rawExtensionsToSearch)
        {
            // RemoveEmptyEntries drops the empty pieces between adjacent or trailing ';'
            // characters. For example, "*.C; *.h;;" yields "*.c" and "*.h". A piece made only of
            // spaces is not empty before Trim, so "a; ;b" yields "a", "", "b".
            var extensionsAsArray = rawExtensionsToSearch.Split(new char[] { EXTENSIONS_DELIMINATOR },
                StringSplitOptions.RemoveEmptyEntries);

            List<String> extensionsToSearch = new List<String>();
            foreach (String extension in extensionsAsArray)
                extensionsToSearch.Add(extension.Trim().ToLower());

            return extensionsToSearch;
        }

        //----

        public static String JoinExtensionsToSearch(IEnumerable<String> extensionsToSearch)
        {
            // A null sequence joins to the empty string, the same as an empty sequence. Equals
            // relies on this when it compares patterns as one joined string, so order matters
            // there.
            if (extensionsToSearch != null)
            {
                List<String> list = new List<string>(extensionsToSearch);
                String[] array = list.ToArray();
                return string.Join(EXTENSIONS_DELIMINATOR.ToString(), array);
            }
            else
            {
                return string.Empty;
            }
        }

        //----

        public static ICollection<CyFindReplaceOperation> GetSupportedOperations(
            CyFindReplaceState state)
        {
            // Returned as a fresh HashSet per call, so GetValidOperations can remove entries
            // without affecting other callers. A state not listed in the switch gets an empty set.
            var ops = new HashSet<CyFindReplaceOperation>();

            switch (state)
            {
                case CyFindReplaceState.FIND:
                    ops.Add(CyFindReplaceOperation.FIND_NEXT);
                    ops.Add(CyFindReplaceOperation.BOOKMARK_ALL);
                    break;
                case CyFindReplaceState.REPLACE:
                    ops.Add(CyFindReplaceOperation.FIND_NEXT);
                    ops.Add(CyFindReplaceOperation.REPLACE);
                    ops.Add(CyFindReplaceOperation.REPLACE_ALL);
                    break;
                case CyFindReplaceState.FIND_IN_FILES:
                    ops.Add(CyFindReplaceOperation.FIND_ALL);
                    break;
                case CyFindReplaceState.REPLACE_IN_FILES:
                    ops.Add(CyFindReplaceOperation.FIND_NEXT);
                    ops.Add(CyFindReplaceOperation.REPLACE);
                    ops.Add(CyFindReplaceOperation.REPLACE_ALL);
                    ops.Add(CyFindReplaceOperation.SKIP_FILE);
                    break;
            }
            return ops;
        }

        // takes into account whether the UI allows certain actions depending on state of other UI.
        // example: FIND_ALL isn't valid if text to find field is empty.
        public static ICollection<CyFindReplaceOperation> GetValidOperations(CyFindReplaceState state,
            ICyFindReplaceScope scope, String findText)
        {
            // can't do anything if there's nothing to find or no scope
            if (scope == null || String.IsNullOrEmpty(findText))
            {
                return new HashSet<CyFindReplaceOperation>();
            }
            // This set is supported by the state alone; it is narrowed below only by what the
            // scope can do.
            var validOps = GetSupportedOperations(state);

            // UI must reflect that it's unavailable
            if (!scope.SupportsMultiFileSearching)
            {                
                // Only REPLACE_IN_FILES adds SKIP_FILE, so this removal matters only for that
                // state. It is a no-op for the others.
                validOps.Remove(CyFindReplaceOperation.SKIP_FILE);
            }
            return validOps;
        }

        //----

        public static CyFindReplaceSearchOptions GetSupportedSearchOptions(CyFindReplaceState state)
        {
            // Flags are OR'd onto NONE. FIND and REPLACE add SEARCH_BACKWARDS, the two in-files
            // states add SEARCH_SUB_FOLDERS instead, and any unlisted state stays NONE.
            CyFindReplaceSearchOptions options = CyFindReplaceSearchOptions.NONE;
            switch (state)
            {
                case CyFindReplaceState.FIND:
                    options |= CyFindReplaceSearchOptions.MATCH_CASE;
                    options |= CyFindReplaceSearchOptions.MATCH_WHOLE_WORD;
                    options |= CyFindReplaceSearchOptions.SEARCH_HIDDEN_TEXT;
                    options |= CyFindReplaceSearchOptions.SEARCH_BACKWARDS;
                    break;
                case CyFindReplaceState.REPLACE:
                    options |= CyFindReplaceSearchOptions.MATCH_CASE;
                    options |= CyFindReplaceSearchOptions.MATCH_WHOLE_WORD;
                    options |= CyFindReplaceSearchOptions.SEARCH_HIDDEN_TEXT;
                    options |= CyFindReplaceSearchOptions.SEARCH_BACKWARDS;
                    break;
                case CyFindReplaceState.FIND_IN_FILES:
                    options |= CyFindReplaceSearchOptions.MATCH_CASE;
                    options |= CyFindReplaceSearchOptions.MATCH_WHOLE_WORD;
                    options |= CyFindReplaceSearchOptions.SEARCH_HIDDEN_TEXT;
                    options |= CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS;
                    break;
                case CyFindReplaceState.REPLACE_IN_FILES:
                    options |= CyFindReplaceSearchOptions.MATCH_CASE;
                    options |= CyFindReplaceSearchOptions.MATCH_WHOLE_WORD;
                    options |= CyFindReplaceSearchOptions.SEARCH_HIDDEN_TEXT;
                    options |= CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS;
                    break;
            }

            return options;
        }

        public static CyFindReplaceSearchOptions GetValidSearchOptions(CyFindReplaceState state,
            ICyFindReplaceScope scope)
        {
            // With no scope, nothing is offered, which makes the mask applied in CreateRequest
            // clear every flag.
            if (scope == null)
                return CyFindReplaceSearchOptions.NONE;

            // Clearing SEARCH_SUB_FOLDERS uses AND with its complement, so the other bits survive.
            // For example, MATCH_CASE | SEARCH_SUB_FOLDERS becomes MATCH_CASE.
            var supportedOptions = GetSupportedSearchOptions(state);

            // remove all invalid options
            if (!scope.SupportsFindInSubFolders)
                supportedOptions &= ~CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS;

            return supportedOptions;
        }

        //----

        public static CyFindReplaceResultOptions GetSupportedResultOptions(CyFindReplaceState state)
        {
            // FIND and any unlisted state get NONE. REPLACE falls through to share the
            // REPLACE_IN_FILES options, so both offer the two result windows and opening modified
            // files.
            CyFindReplaceResultOptions options = CyFindReplaceResultOptions.NONE;
            switch(state)
            {
                case CyFindReplaceState.FIND_IN_FILES:
                    options |= CyFindReplaceResultOptions.RESULT_WINDOW_1;
                    options |= CyFindReplaceResultOptions.RESULT_WINDOW_2;
                    options |= CyFindReplaceResultOptions.FILE_NAMES_ONLY;
                    break;
                case CyFindReplaceState.REPLACE:
                case CyFindReplaceState.REPLACE_IN_FILES:
                    options |= CyFindReplaceResultOptions.RESULT_WINDOW_1;
                    options |= CyFindReplaceResultOptions.RESULT_WINDOW_2;
                    options |= CyFindReplaceResultOptions.OPEN_MODIFIED_FILES_AFTER_REPLACE_ALL;
                    break;
            }
            return options;
        }
        public static CyFindReplaceResultOptions GetValidResultOptions(CyFindReplaceState state,
            ICyFindReplaceScope scope)
        {
            if (scope == null)
                return CyFindReplaceResultOptions.NONE;

            // Unlike search options, the scope does not narrow result options here; only the null
            // check depends on it.
            var supportedOptions = GetSupportedResultOptions(state);
            return supportedOptions;
        }

        //----

        public static bool ReplaceTextValid(CyFindReplaceState state)
        {
            // Whether the replacement field applies: true only for the two replace states, and
            // false for FIND, FIND_IN_FILES and any other value.
            switch (state)
            {
                case CyFindReplaceState.FIND:
                case CyFindReplaceState.FIND_IN_FILES:
                        return false;
                case CyFindReplaceState.REPLACE:
                case CyFindReplaceState.REPLACE_IN_FILES:
                    return true;
            }
            return false;
        }

        //----

        public static bool FileTypesSupported(CyFindReplaceState state)
        {
            // Whether the state can use file patterns at all, before the scope is considered. Only
            // the two in-files states return true.
            switch (state)
            {
                case CyFindReplaceState.FIND:
                case CyFindReplaceState.REPLACE:
                    return false;
                case CyFindReplaceState.FIND_IN_FILES:
                case CyFindReplaceState.REPLACE_IN_FILES:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Both the state and the scope must allow file patterns. For example, REPLACE_IN_FILES
        /// with a scope whose SupportsMultiFileSearching is false gives false, so CreateRequest
        /// discards the patterns.
        /// </summary>
        public static bool FileTypesValid(CyFindReplaceState state, ICyFindReplaceScope scope)
        {
            if (scope == null)
                return false;

            var supportsFileTypes = FileTypesSupported(state);
            return supportsFileTypes && scope.SupportsMultiFileSearching;
        }

        //----

        /**
         * Assumption 1: The state provided is supported by the scope provided. All states are supported
         * for now, but the scope could be a single file and the state could be Find in Files, which
         * is impossible.
         * 
         * Assumptions 2: The user is sufficiently prevented from dispatching operations at particular
         * states that they have no reasonable way to perform outside of the scope..
         * 
         * The client of this code should ensure that both of these are met.
         * 
         * This is similar to Sets.Split of Google Guava, which requires that one input be a subset
         * of the other to avoid unspecified behavior.
         * 
         * This could be fixed with a visitor pattern. 
         * 
         * Another possibility is to add cases for all the inconsistent or out-of-scope states, and implement
         * some sort of error-reporting mechanism...
        */

        public static CyFindReplaceRequest CreateRequest(CyFindReplaceState state, 
            CyFindReplaceSearchOptions searchOptions,
            CyFindReplaceUseType useType, 
            CyFindReplaceOperation operation, 
            String searchText, String replaceText, String rawExtensionsToSearch, 
            ICyFindReplaceScope scope, CyFindReplaceResultOptions resultOptions)
        {
            // The conditional evaluates only one branch, so rawExtensionsToSearch is split only
            // when patterns are valid. In other cases it is never touched and may even be null.
            return CreateRequest(state, searchOptions, useType, operation, searchText, replaceText,  
                // if we can only search one file, suppress this parameter
                FileTypesValid(state, scope) ? SplitExtensionsToSearch(rawExtensionsToSearch) : new string[]{},
                scope, resultOptions);
        }
       
        /// <summary>
        /// Returns null instead of throwing when the scope is null, the operation is not valid for
        /// the state, scope and search text, or the state is unknown. Callers must check for null.
        /// </summary>
        public static CyFindReplaceRequest CreateRequest(CyFindReplaceState state,
            CyFindReplaceSearchOptions searchOptions,
            CyFindReplaceUseType useType,
            CyFindReplaceOperation operation,
            String searchText, String replaceText, IEnumerable<string> extensionsToSearch,
            ICyFindReplaceScope scope, CyFindReplaceResultOptions resultOptions)
        {
            // GetValidOperations handles a null scope itself and returns an empty set for it or
            // for empty search text. Calling it before the scope check is therefore safe, and an
            // empty search text always leads to null below.
            var validOperations = GetValidOperations(state, scope, searchText);

            if (scope == null)
            {
                return null;
            }
            if (!validOperations.Contains(operation))
            {
                return null;
            }

            CyFindReplaceRequest request;

            // States outside the four listed already produced no valid operations, so they have
            // returned null above before reaching this switch.
            switch (state)
            {
                case CyFindReplaceState.FIND:
                case CyFindReplaceState.FIND_IN_FILES:
                    // The three-argument constructor sets ReplacementText to the empty string, so
                    // find requests never carry the caller's replaceText.
                    request = new CyFindReplaceRequest(scope, operation, searchText);
                    break;
                case CyFindReplaceState.REPLACE:
                case CyFindReplaceState.REPLACE_IN_FILES:
                    request = new CyFindReplaceRequest(scope, operation, searchText, replaceText);
                    break;
                default:
                    return null;
            }

            request.State = state;
            // Caller flags are intersected with what the state and scope allow. For example,
            // FIND_IN_FILES asked for MATCH_CASE | SEARCH_BACKWARDS keeps only MATCH_CASE, because
            // backwards is not offered there.
            request.SearchOptions = GetValidSearchOptions(state, scope) & searchOptions;
            request.UseType = useType;
            // The patterns are checked again here because this overload can be called directly.
            // Single-file cases get an empty array, never the caller's sequence.
            request.FilePatternsToSearch = FileTypesValid(state, scope) ? extensionsToSearch : new string[] { };
            // The result flags are masked the same way as the search flags, so a FIND request
            // always ends with ResultOptions equal to NONE.
            request.ResultOptions = GetValidResultOptions(state, scope) & resultOptions;

            return request;
        }

        //----

        protected CyFindReplaceRequest(ICyFindReplaceScope scope, CyFindReplaceOperation operation,
            string searchStr)
            : this(scope, operation, searchStr, string.Empty)
        {
        }

        //----

        protected CyFindReplaceRequest(ICyFindReplaceScope scope, CyFindReplaceOperation operation, 
            string searchStr, string replaceStr)
        {
            // Protected, so outside code obtains instances through CreateRequest or a subclass.
            // Settings not passed here keep their defaults until CreateRequest assigns them.
            Operation = operation;
            SearchText = searchStr;
            ReplacementText = replaceStr;
            ScopeToSearch = scope;
        }
                
        //----

        public bool UseRegex             { get { return (UseType & CyFindReplaceUseType.USE_REGEX) > 0; } }
        public bool UseWildcards         { get { return (UseType & CyFindReplaceUseType.USE_WILDCARDS) > 0; } }

        /// <summary>
        /// Each flag property ANDs its bit with the stored flags and treats a nonzero result as
        /// set. For example, SearchOptions = MATCH_CASE | SEARCH_HIDDEN_TEXT makes MatchCase and
        /// SearchHiddenText true and the rest false.
        /// </summary>
        public bool MatchCase            { get { return (SearchOptions & CyFindReplaceSearchOptions.MATCH_CASE) > 0; } } 
        public bool MatchWholeWord       { get { return (SearchOptions & CyFindReplaceSearchOptions.MATCH_WHOLE_WORD) > 0; } }
        public bool SearchHiddenText     { get { return (SearchOptions & CyFindReplaceSearchOptions.SEARCH_HIDDEN_TEXT) > 0; } }
        public bool SearchBackwards      { get { return (SearchOptions & CyFindReplaceSearchOptions.SEARCH_BACKWARDS) > 0; } }
        public bool SearchSubFolders     { get { return (SearchOptions & CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS) > 0; } }

        public bool DisplayFilenamesOnly { get { return (ResultOptions & CyFindReplaceResultOptions.FILE_NAMES_ONLY) > 0; } }
        public bool OpenModifiedFilesAfterReplaceAll { get { return (ResultOptions & CyFindReplaceResultOptions.OPEN_MODIFIED_FILES_AFTER_REPLACE_ALL) > 0; } }

        //----

        public override bool Equals(object obj)
        {
            // The 'as' cast turns a non-request object into null, which the typed overload reports
            // as not equal.
            return Equals(obj as CyFindReplaceRequest);
        }

        public bool Equals(CyFindReplaceRequest other)
        {
            if (other == null)
            {
                return false;
            }

            // Optimization for a common success case.
            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Scopes are compared by Key rather than by reference, so two scope objects with the
            // same key count as the same. CreateRequest only builds requests with a non-null
            // scope, which this comparison dereferences on both sides.
            if (State != other.State ||
                SearchOptions != other.SearchOptions ||
                UseType != other.UseType ||
                Operation != other.Operation ||
                ResultOptions != other.ResultOptions ||
                SearchText != other.SearchText ||
                ReplacementText != other.ReplacementText ||
                ScopeToSearch.Key != other.ScopeToSearch.Key)
            {
                return false;
            }

            // Patterns are compared as ';'-joined strings. A null list and an empty list are
            // therefore equal, while the same patterns in a different order are not.
            string f = JoinExtensionsToSearch(this.FilePatternsToSearch);
            string o = JoinExtensionsToSearch(other.FilePatternsToSearch);

            return f == o;
        }

        public override int GetHashCode()
        {
            // The field hashes are combined with XOR, and each pattern's hash is folded in the
            // same way. Pattern order does not change the hash, which is consistent with Equals
            // because equal requests hold their patterns in the same order.
            int hash = State.GetHashCode() ^
                SearchOptions.GetHashCode() ^
                UseType.GetHashCode() ^
                Operation.GetHashCode() ^
                ResultOptions.GetHashCode() ^
                SearchText.GetHashCode() ^
                ReplacementText.GetHashCode() ^
                ScopeToSearch.Key.GetHashCode();
            foreach (string e in FilePatternsToSearch)
            {
                hash = hash ^ e.GetHashCode();
            }

            return hash;
        }
    }

    //---------------------------------------------------------------------------------------------

    public class CyFindReplaceBlock
    {
        /// <summary>
        /// Identifies the block for display and ordering; it is printed by ToString and by
        /// CyFindReplaceLocation.ToString.
        /// </summary>
        public readonly IComparable ID;
        public CyRange SearchRange { get; set; }
        public String Text { get; set; }

        public readonly Boolean IsInBinaryFile;

        //----

        public CyFindReplaceBlock(IComparable id, Int32 startOffset, Int32 endOffset, 
            String text, Boolean isInBinaryFile)
        {
            this.ID = id;
            // The offsets are passed straight into a CyRange without checks.
            this.SearchRange = new CyRange(startOffset, endOffset);
            this.Text = text;
            this.IsInBinaryFile = isInBinaryFile;
        }

        //----

        public override string ToString()
        {
            // Debug text that prints the block's ID, range offsets and full text.
            return String.Format("ID:{0}, START:{1}, END:{2}, TEXT:{3}", new object[] 
            { 
                ID, SearchRange.FirstOffset, SearchRange.LastOffset, Text
            }); 
        }
    }

    //---------------------------------------------------------------------------------------------

    public class CyFindReplaceLocation
    {
        /// <summary>
        /// The regex match that produced this location, kept so that Groups can feed ProcessTags
        /// during replacement.
        /// </summary>
        private readonly Match m_match;

        //----

        public readonly ICyFindReplaceDoc Document;
        public readonly CyFindReplaceBlock Block;
        public CyRange MatchRange { get; set; }
        public GroupCollection Groups { get { return m_match.Groups; } }
        public readonly Boolean IsReverse;
        
        //----

        public CyFindReplaceLocation(ICyFindReplaceDoc document, CyFindReplaceBlock block, 
            CyRange matchRange, Match match, bool isBackwards)
        {
            this.Document = document;
            this.Block = block;
            this.MatchRange = matchRange;
            // A null match is replaced by Match.Empty, so Groups always returns a collection
            // instead of failing for callers that pass no match.
            m_match = match ?? Match.Empty;
            this.IsReverse = isBackwards;
        }

        //----

        public String GetMatchingText()
        {
            // MatchRange offsets are indices into Block.Text, so the range must lie within that
            // text or Substring throws.
            return Block.Text.Substring(MatchRange.FirstOffset, MatchRange.Length);
        }
        
        //----

        public override String ToString()
        {
            // Splits the block text into the part before the match, the match, and the part from
            // LastOffset on. The output wraps the match in square brackets after the block ID.
            var bits = new String[]
            {
                Block.Text.Substring(0, MatchRange.FirstOffset),
                Block.Text.Substring(MatchRange.FirstOffset, MatchRange.Length),
                Block.Text.Substring(MatchRange.LastOffset)
            };
            var output = bits[0] + "[" + bits[1] + "]" + bits[2];
            return String.Format("{0}: {1}", Block.ID, output);
        }
    }

    //---------------------------------------------------------------------------------------------

    [global::System.Configuration.SettingsProviderAttribute(typeof(global::NorleNo.Common.Base.CyLocalFileSettingsProvider))]
    public sealed class CyFindReplaceSettings : global::NorleNo.Common.Base.CyApplicationSettingsBase
    {
        /* this covers all the names we want, shares them with the UI for other looks */

        internal const String SHOW_INFO_MESSAGES_NAME = "ShowInfoMessages";
        /// <summary>
        /// These names are the keys used with the settings indexer; each property below reads and
        /// writes its value under its matching name.
        /// </summary>
        internal const String POPULATE_FIND_WHAT_NAME = "PopulateFindWhat";
        private const String FIND_HISTORY_NAME = "FindHistory";
        private const String REPLACE_HISTORY_NAME = "ReplaceHistory";
        private const String SEARCH_OPTIONS_NAME = "SearchOptions";
        private const String SEARCH_OPTIONS_COLLAPSED_NAME = "SearchOptionsCollapsed";
        private const String USE_TYPE_NAME = "UseType";
        private const String SCOPE_NAME = "Scope";
        private const String EXTENSIONS_HISTORY_NAME = "ExtensionsHistory";
        private const String RESULTS_OPTIONS_NAME = "ResultOptions";
        private const String RESULTS_OPTIONS_COLLAPSED_NAME = "ResultOptionsCollapsed";
                
        //----

        public CyFindReplaceSettings()
        {
            // UpgradeRequired defaults to true, so the first construction against settings that
            // lack the flag calls the base class Upgrade and then clears the flag on this
            // instance.
            if (UpgradeRequired)
            {
                this.Upgrade();
                UpgradeRequired = false;
            }
        }

        //----

        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool UpgradeRequired
        {
            get
            {
                // This one uses a literal key instead of a constant, so the name must stay equal
                // to the property name.
                return ((bool)(this["UpgradeRequired"]));
            }
            set
            {
                this["UpgradeRequired"] = value;
            }
        }

        //----

        /* search options */

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool ShowInfoMessages
        {
            get
            {
                // The indexer returns an object, which is cast back to the property type. The
                // default attribute text "true" supplies the value when nothing has been stored.
                return (bool)this[SHOW_INFO_MESSAGES_NAME];
            }
            set
            {
                this[SHOW_INFO_MESSAGES_NAME] = value;
            }
        }

        //----

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool PopulateFindWhat
        {
            get
            {
                return (bool)this[POPULATE_FIND_WHAT_NAME];
            }
            set
            {
                this[POPULATE_FIND_WHAT_NAME] = value;
            }
        }

        //----

        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public CyVector<String> FindHistory
        {
            get
            {
                // The default is the empty string, so the value read on first use depends on how
                // the settings base converts that text into a CyVector.
                return (CyVector<String>)this[FIND_HISTORY_NAME];
            }
            set
            {
                this[FIND_HISTORY_NAME] = value;
            }
        }

        //----

        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public CyVector<String> ReplaceHistory
        {
            get
            {
                return (CyVector<String>)this[REPLACE_HISTORY_NAME];
            }
            set
            {
                this[REPLACE_HISTORY_NAME] = value;
            }
        }

        //----

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SEARCH_HIDDEN_TEXT")]
        public CyFindReplaceSearchOptions SearchOptions
        {
            get
            {
                // The default text is an enum member name, so renaming SEARCH_HIDDEN_TEXT would
                // break the stored default.
                return (CyFindReplaceSearchOptions)this[SEARCH_OPTIONS_NAME];
            }
            set
            {
                this[SEARCH_OPTIONS_NAME] = value;
            }
        }

        //----

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValue("true")]
        public bool SearchOptionsCollapsed
        {
            get
            {
                // Keeps the collapsed or expanded state of the search options section in the UI;
                // it starts collapsed through the "true" default.
                return (bool)this[SEARCH_OPTIONS_COLLAPSED_NAME];
            }
            set
            {
                this[SEARCH_OPTIONS_COLLAPSED_NAME] = value;
            }
        }

        //---- 
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValue("LITERAL")]
        public CyFindReplaceUseType UseType
        {
            get
            {
                // The default is the enum member name LITERAL, so renaming that member would break
                // the stored default.
                return (CyFindReplaceUseType)this[USE_TYPE_NAME];
            }
            set
            {
                this[USE_TYPE_NAME] = value;
            }
        }
         
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValue("")]
        public String Scope
        {
            get
            {
                // The scope is saved as a plain string rather than a scope object.
                return (String)this[SCOPE_NAME];
            }
            set
            {
                this[SCOPE_NAME] = value;
            }
        }

        //----

        // Provides default filetypes in history upon first use
        [global::System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-16""?>
<ArrayOfString xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <string>*.*</string>
  <string>*.cs</string>
  <string>*.c;*.h</string>
  <string>*.c;*.h;*.s;*.asm</string>
</ArrayOfString>")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public CyVector<String> ExtensionsHistory
        {
            get
            {
                // Each entry is a raw pattern string such as "*.c;*.h", the ';'-separated form
                // that SplitExtensionsToSearch accepts.
                return (CyVector<String>)this[EXTENSIONS_HISTORY_NAME];
            }
            set
            {
                this[EXTENSIONS_HISTORY_NAME] = value;
            }
        }

        //----

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("RESULT_WINDOW_1")]
        public CyFindReplaceResultOptions ResultOptions
        {
            get
            {
                // The default text names a single flag, RESULT_WINDOW_1, so on first use only that
                // result option is set.
                return (CyFindReplaceResultOptions)this[RESULTS_OPTIONS_NAME];
            }
            set
            {
                this[RESULTS_OPTIONS_NAME] = value;
            }
        }

        //----

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValue("true")]
        public bool ResultOptionsCollapsed
        {
            get
            {
                // Keeps the collapsed or expanded state of the result options section in the UI;
                // like the search options section, it starts collapsed.
                return (bool)this[RESULTS_OPTIONS_COLLAPSED_NAME];
            }
            set
            {
                this[RESULTS_OPTIONS_COLLAPSED_NAME] = value;
            }
        }
    }
}
