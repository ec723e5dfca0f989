/*
 * Contract for a results window that callers clear, fill with header text, plain text and match
 * results with document locations, then display or activate.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace
{
    public interface ICyFindResultsToolWindow
    {
        void Clear();
        void AddHeaderInfo(string info);
        void ForceDisplay(bool scrollToEnd);
        void UserActivate(bool focus);
        void AddText(string text);
        void AddResult(string text, int startOffset, int matchLength, IEnumerable<CyDocLoc> docLocs);
        IEnumerable<string> Lines { get; }
    }
}
