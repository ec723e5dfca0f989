/*
 * Contract for the coordinator of find/replace output: it shows quick-find hits and messages,
 * supplies results windows, applies replacements to a document and adds bookmarks.
 */
namespace NorleNo.Framework.FindReplace
{
    using System.Collections.Generic;
    using NorleNo.Common.Base;

    public interface ICyFindReplaceMgr
    {
        void ShowQuickFindResults(CyFindReplaceLocation location);

        void DisplayInformationMessagePopup(string message);

        /// <summary>
        /// Returns a CyErr rather than throwing to report the outcome.
        /// </summary>
        CyErr ReplaceResult(ICyFindReplaceDoc doc, IList<CyFindReplaceLocation> locations, string replacementText, bool openModifiedFiles);

        ICyFindResultsToolWindow GetResultsWindow(CyFindReplaceResultOptions options);

        void AddBookmarks(IList<CyFindReplaceLocation> locations);
    }
}
