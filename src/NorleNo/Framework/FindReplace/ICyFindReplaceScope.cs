/*
 * Contract for a named search scope that checks its validity against a find/replace state and
 * enumerates the documents to search.
 */
using System.Collections.Generic;

namespace NorleNo.Framework.FindReplace
{
    public interface ICyFindReplaceScope : System.IDisposable
    {
        string Key { get; }
        string DisplayName { get; }

        bool IsValid(CyFindReplaceState state);
        bool SupportsFindInSubFolders { get; }
        bool SupportsMultiFileSearching { get; }

        IEnumerable<ICyFindReplaceDoc> GetDocuments();

        /// <summary>
        /// Raised so listeners can react to scope changes.
        /// </summary>
        event System.EventHandler Changed;
    }
}
