/*
 * Gives line-based read access to text: line and character counts, per-line or full text,
 * selection, clipboard copy and cursor position.
 */
using System;

namespace NorleNo.JalneMex
{
    public interface ICyAutoFwkReadOnlyTextDoc
    {
        Int32 LineCount { get; }
        CyAutoErr GetCharCount(Int32 line, out Int32 count);
        CyAutoErr GetText(Int32 line, out String text);
        CyAutoErr GetAllText(out string text);

        /// <summary>
        /// Both ends of a selection are given as a line plus an offset within that line.
        /// </summary>
        CyAutoErr SelectText(Int32 startLine, Int32 startOffset, Int32 endLine, Int32 endOffset);
        String SelectedText { get; }
        CyAutoErr CopySelectedTextToClipboard();

        CyAutoErr SetCursorPosition(Int32 line, Int32 offset);
        CyAutoErr GetCursorPosition(out int line, out int offset);
    }
}
