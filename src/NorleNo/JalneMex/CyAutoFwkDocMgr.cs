using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Open documents of the tool and operations on them.
    /// </summary>
    public interface ICyAutoFwkDocMgr
    {
        IEnumerable<ICyAutoFwkDoc> OpenedDocuments { get; }
        int OpenedDocumentCount { get; }
        ICyAutoFwkDoc ActiveDocument { get; }

        /// <summary>
        /// Returns the opened document through doc.
        /// </summary>
        CyAutoErr Open(String fileName, out ICyAutoFwkDoc doc);
        CyAutoErr Open(CyAutoFwkOpenInfo info, out ICyAutoFwkDoc doc);
        CyAutoErr SaveAll();
        CyAutoErr ClearRecentOpenedFiles();
        CyAutoErr GetRecentOpenedFiles(out IEnumerable<String> fileNames);
        /// <summary>
        /// Closes every open document but the one given.
        /// </summary>
        CyAutoErr CloseAllDocsExcept(ICyAutoFwkDoc doc);

        // Find string(s) in a user-specified location
        CyAutoErr FindReplace(CyAutoFwkFindLookIn src, CyAutoFwkFindInfo info, out ICyAutoFwkFindEngine engine);

        // Show help
        CyAutoErr ShowHelp(string helpFilePath, string topic);
    }

    /// <summary>
    /// Find and replace engine returned by FindReplace; step with FindNext and Replace, or use the
    /// bulk calls.
    /// </summary>
    public interface ICyAutoFwkFindEngine
    {
        /// <summary>
        /// Stops the current search.
        /// </summary>
        CyAutoErr  Cancel();
        CyAutoErr  FindNext(out CyAutoFwkFindResult result);
        CyAutoErr  Replace(out CyAutoFwkFindResult result);

        // These commands can return a great deal of information but do not distinguish between
        // different types of activity (i.e. there is no information about what documents were changed
        // or was 'bookmarked' without one being changed and saved. These could be written from scratch
        // if needed.
        CyAutoErr FindAll(out List<string> results, params string[] extensions);
        /// <summary>
        /// Extensions limit the file types searched; results are plain strings only.
        /// </summary>
        CyAutoErr BookmarkAll(params string[] extensions);
        CyAutoErr ReplaceAll(out List<string> results, params string[] extensions);
    }
}
