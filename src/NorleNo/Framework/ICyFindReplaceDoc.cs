/*
 * Declares the contract a searched document meets for the file engine. The document hands out
 * untyped ids through GetNext and takes them back as prevID, in Replace and in GetDocLoc; what an
 * id holds is up to each implementation.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using NorleNo.Common.Base;
using System.Drawing;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /*
     * This interface is how the file engine communicates to a file
     */
    public interface ICyFindReplaceDoc
    {
        bool IsProxy { get; }

        string CanonicalName { get; } 

        CyErr SetFindReplaceCfg(CyAutoFwkFindInfo cfg);

        /// <summary>
        /// Every result, including the error, comes back through out parameters, so callers check
        /// err rather than catching exceptions.
        /// </summary>
        void GetNext(object prevID, out string text, out int startOffset, out object id, out CyErr err);

        CyErr Replace(object id, string replacement);

        IList<CyDocLoc> GetDocLoc(object id, int startOffset, int len, CyAutoFwkFindInfo cfg, out CyErr err);

        CyErr DisplayFindResult(IList<CyDocLoc> list, out Rectangle selectionMargin);

        CySelectionInfo<IComparable> SelectionInfo();

        bool HasValidSelection(out int selStart, out int selLength, out String line, out object selID);

        String MakeSelection();

        void CleanUp(bool ignoreChangesMade);

        bool EndOfFile { get; }

        bool ProxyInvalid { get; }
    }
}
