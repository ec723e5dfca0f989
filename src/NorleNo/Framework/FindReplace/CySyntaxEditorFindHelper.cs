/*
 * Runs find and replace over an Actipro SyntaxEditor document. GetBlocksToSearch lazily splits the
 * text to search into one CyFindReplaceBlock per line, walking from the caret or selection and
 * wrapping past the document's ends. After each yield it reads back any new SearchRange the
 * consumer gave the block, so its stopping point follows edited text. GetReplacementLines rebuilds
 * matched lines, and Replace checks their line numbers before writing them into the document.
 * DisplayResults, GotoLoc and GotoLocRange clamp locations, move the caret or selection there and
 * report the selection's screen rectangle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.SyntaxEditor;
using System.Drawing;
using ActiproSoftware.WinUICore;
using System.Windows.Forms;
using NorleNo.Common.Base;


namespace NorleNo.Framework.FindReplace
{
    public static class CySyntaxEditorFindHelper
    {
        /// <summary>
        /// As an iterator, nothing here runs until enumeration starts, including reading the
        /// selection. The loop stops only when GetEndPosition reports the line that holds the
        /// range's end offset.
        /// </summary>
        public static IEnumerable<CyFindReplaceBlock> GetBlocksToSearch(
            SyntaxEditor editor, bool includeHidden, bool reverse, bool justSelection)
        {
            bool somethingSelected = false;
            TextRange selectionRange;

            if (editor.Text.Length == 0)
            {
                selectionRange = new TextRange(0, 0);
            }
            else if (justSelection)
            {
                Selection sel = editor.SelectedView.Selection;
                // Reverse searches keep the range pointing backwards, from the selection's larger
                // offset toward its smaller one.
                selectionRange = reverse ?
                    new TextRange(sel.LastOffset, sel.FirstOffset) :
                    new TextRange(sel.FirstOffset, sel.LastOffset);
            }
            else
            {
                Selection sel = editor.SelectedView.Selection;
                int offset = reverse ? sel.FirstOffset : sel.LastOffset;
                int endOfFileOffset = GetEndOfFileOffset(editor);

                // With the caret at either end of the document, the whole text is searched once,
                // from 0 to the end offset or the other way round.
                if (offset == 0 || offset == endOfFileOffset)
                {
                    selectionRange = reverse ?
                    new TextRange(endOfFileOffset, 0) :
                    new TextRange(0, endOfFileOffset);
                }
                else
                {
                    int dir = reverse ? +1 : -1;
                    selectionRange = new TextRange(offset, offset + dir);
                    somethingSelected = true;
                }
            }

            int str = selectionRange.StartOffset;
            int startLine = editor.Document.OffsetToPosition(str).Line;

            bool hitEnd = false;
            while (!hitEnd)
            {
                DocumentPosition startPosition =
                    editor.Document.OffsetToPosition(str);
                DocumentPosition endPosition = GetEndPosition(
                    editor, selectionRange, reverse, startPosition, out hitEnd);
                TextRange searchRange = new TextRange(
                    str, editor.Document.PositionToOffset(endPosition));

                // Lines inside collapsed outlining are skipped unless hidden text is included, but
                // the walk still moves past them.
                if (includeHidden || IsRangeVisible(editor, searchRange))
                {
                    CyFindReplaceBlock searchText = new CyFindReplaceBlock(
                        startPosition.Line,
                        editor.Document.OffsetToPosition(searchRange.StartOffset).Character,
                        editor.Document.OffsetToPosition(searchRange.EndOffset).Character,
                        editor.Document.Lines[startPosition.Line].Text,
                        false);
                    // The range is captured before the yield. A new SearchRange that the consumer
                    // assigns, as GetReplacementLines does, can then be measured against it on
                    // resume.
                    CyRange searchRangeCpy = searchText.SearchRange;

                    yield return searchText;

                    // For example, replacing a three-letter match with two letters gives -1 at the
                    // end.
                    int offsetModAfter = searchText.SearchRange.StartOffset - searchRangeCpy.StartOffset;
                    int sizeModAfter = searchText.SearchRange.EndOffset - searchRangeCpy.EndOffset;

                    if (!somethingSelected)
                    {
                        // Without wrap-around, the start and end of the overall range shift
                        // separately, so the stopping point moves with the edited text.
                        selectionRange = new TextRange(
                            selectionRange.StartOffset + offsetModAfter,
                            selectionRange.EndOffset + sizeModAfter);
                    }
                    else
                    {
                        // With wrap-around, only edits on the starting line before the range's
                        // first offset move it. Both ends then shift by the sum of the two
                        // differences, so its length is kept.
                        if (startLine == startPosition.Line &&
                            searchRangeCpy.FirstOffset < selectionRange.FirstOffset)
                        {
                            selectionRange = new TextRange(
                                selectionRange.StartOffset + offsetModAfter + sizeModAfter,
                                selectionRange.EndOffset + offsetModAfter + sizeModAfter);
                        }
                    }
                }

                // The next line is entered at column 0 going forward or at its end going backward,
                // wrapping between the last line and the first.
                DocumentPosition nextStartPosition = GetNextPostion(editor, startPosition, reverse);
                str = editor.Document.PositionToOffset(nextStartPosition);
            }
        }

        static int GetEndOfFileOffset(SyntaxEditor editor)
        {
            DocumentPosition docEnd = new DocumentPosition(
                editor.Document.Lines.Count - 1,
                editor.Document.Lines[editor.Document.Lines.Count - 1].Length);
            return editor.Document.PositionToOffset(docEnd);
        }

        /// <summary>
        /// Ends the block at the line's length going forward, or column 0 going backward. If the
        /// range's end offset lies on this line at or past the start column in the search
        /// direction, that column is used instead, and hitEnd stops the walk.
        /// </summary>
        static DocumentPosition GetEndPosition(SyntaxEditor editor, TextRange searchRange,
            bool reverse, DocumentPosition startPosition, out bool hitEnd)
        {
            DocumentPosition end = editor.Document.OffsetToPosition(searchRange.EndOffset);
            hitEnd = false;

            int maxLine = reverse ? 0 : editor.Document.Lines[startPosition.Line].Text.Length;

            if (startPosition.Line == end.Line)
            {
                if (reverse && startPosition.Character >= end.Character ||
                    !reverse && startPosition.Character <= end.Character)
                {
                    maxLine = end.Character;
                    hitEnd = true;
                }
            }

            return new DocumentPosition(startPosition.Line, maxLine);
        }

        static DocumentPosition GetNextPostion(SyntaxEditor editor, DocumentPosition position, bool reverse)
        {
            int oldLine = position.Line;
            int newLine;
            int endChar;

            if (reverse)
            {
                newLine = oldLine - 1;
                if (newLine < 0)
                {
                    newLine = editor.Document.Lines.Count - 1;
                }
                endChar = editor.Document.Lines[newLine].Text.Length;
            }
            else
            {
                newLine = oldLine + 1;
                if (newLine >= editor.Document.Lines.Count)
                {
                    newLine = 0;
                }
                endChar = 0;
            }

            return new DocumentPosition(newLine, endChar);
        }

        /// <summary>
        /// Visible only when every outlining node holding the first or the last offset, up through
        /// all ancestors, is expanded.
        /// </summary>
        static bool IsRangeVisible(SyntaxEditor editor, TextRange textRange)
        {
            OutliningNode node = editor.Document.Outlining.RootNode.FindNodeRecursive(textRange.FirstOffset);
            while (node != null)
            {
                if (!node.Expanded)
                    return false;
                node = node.ParentNode;
            }

            node = editor.Document.Outlining.RootNode.FindNodeRecursive(textRange.LastOffset);
            while (node != null)
            {
                if (!node.Expanded)
                    return false;
                node = node.ParentNode;
            }

            return true;
        }

        /// <summary>
        /// The cleaned-up locations are dropped. With loc0 null nothing moves, the current
        /// selection's bounds are returned, and a lone loc1 is ignored.
        /// </summary>
        public static Rectangle DisplayResults(
            SyntaxEditor editor, CyFileLocation0 loc0, CyFileLocation0 loc1)
        {
            CyFileLocation0 _;
            if (loc0 != null && loc1 == null)
            {
                GotoLoc(editor, loc0, out _);
            }
            else if (loc0 != null && loc1 != null)
            {
                GotoLocRange(editor, loc0, loc1, out _, out _);
            }

            return GetSelectionBounds(editor);
        }

        /// <summary>
        /// Same navigation as above, but also returns the clamped locations; both are null when
        /// loc0 is null.
        /// </summary>
        public static Rectangle DisplayResults(SyntaxEditor editor,
            CyFileLocation0 loc0, CyFileLocation0 loc1,
            out CyFileLocation0 cleanedUpLoc0, out CyFileLocation0 cleanedUpLoc1)
        {
            if (loc0 != null && loc1 == null)
            {
                GotoLoc(editor, loc0, out cleanedUpLoc0);
                cleanedUpLoc1 = null;
            }
            else if (loc0 != null && loc1 != null)
            {
                GotoLocRange(editor, loc0, loc1, out cleanedUpLoc0, out cleanedUpLoc1);
            }
            else
            {
                cleanedUpLoc0 = cleanedUpLoc1 = null;
            }

            return GetSelectionBounds(editor);
        }

        public static void GotoLoc(SyntaxEditor editor, CyFileLocation0 loc, out CyFileLocation0 cleandedUpLoc)
        {
            int offset = GetCleanedUpOffset(editor, loc, out cleandedUpLoc);
            editor.SelectedView.EnsureVisible(offset, true);
            editor.Caret.Offset = offset;
        }

        public static void GotoLocRange(SyntaxEditor editor,
            CyFileLocation0 startLoc, CyFileLocation0 endLoc,
            out CyFileLocation0 cleandedUpStartLoc, out CyFileLocation0 cleandedUpEndLoc)
        {
            int foff = GetCleanedUpOffset(editor, startLoc, out cleandedUpStartLoc);
            int loff = GetCleanedUpOffset(editor, endLoc, out cleandedUpEndLoc);

            TextRange textRange = new TextRange(foff, loff);

            // Collapsed outlining over the range is expanded first, so the selected text can be
            // seen.
            editor.Document.Outlining.EnsureVisible(textRange);
            editor.SelectedView.Selection.TextRange = textRange;
        }

        static int GetCleanedUpOffset(SyntaxEditor editor, CyFileLocation0 loc,
            out CyFileLocation0 cleanedUpLoc)
        {
            int line = Math.Max(0, Math.Min(loc.Line, editor.Document.Lines.Count - 1));
            int col = Math.Max(0, loc.Column);
            cleanedUpLoc = new CyFileLocation0(loc.File, line, col);

            DocumentPosition pos = cleanedUpLoc.CreateDocumentPostion();
            int offset = editor.Document.PositionToOffset(pos);

            return offset;
        }

        /// <summary>
        /// Takes the top-left of the start character and the bottom-right of the end character,
        /// converted to screen coordinates before width and height are taken.
        /// </summary>
        static Rectangle GetSelectionBounds(SyntaxEditor editor)
        {
            Selection selection = editor.SelectedView.Selection;
            EditPosition start = selection.StartEditPosition;
            EditPosition end = selection.EndEditPosition;

            Rectangle startBound = editor.SelectedView.GetCharacterBounds(start);
            Rectangle endBound = editor.SelectedView.GetCharacterBounds(end);

            Point startPoint = new Point(startBound.Left, startBound.Top);
            Point endPoint = new Point(endBound.Right, endBound.Bottom);

            startPoint = editor.PointToScreen(startPoint);
            endPoint = editor.PointToScreen(endPoint);

            return new Rectangle(startPoint.X, startPoint.Y,
                endPoint.X - startPoint.X,
                endPoint.Y - startPoint.Y);
        }

        public static CyRsltOrErr<IList<CyDocLoc>> GetDocLoc(
            string name, CyFindReplaceBlock block, int startOffset, int len)
        {
            try
            {
                // The block's ID is unboxed as the line; both locations sit on it, so startOffset
                // 4 with len 3 gives columns 4 and 7. Any exception comes back as a CyErr.
                int line = (int)block.ID;
                int endOffset = startOffset + len;
                var startD = new CyFileLocation0(name, line, startOffset);
                var endD = new CyFileLocation0(name, line, endOffset);
                return new CyRsltOrErr<IList<CyDocLoc>>(new CyDocLoc[] {
                    CyDocLoc.CreateFileEditorDocLoc(startD),
                    CyDocLoc.CreateFileEditorDocLoc(endD)
                });
            }
            catch (Exception e)
            {
                return new CyRsltOrErr<IList<CyDocLoc>>(new CyErr(e));
            }
        }

        public static bool HasAreaSelected(SyntaxEditor editor)
        {
            // A null, disposed or viewless editor counts as having nothing selected.
            if(editor == null || editor.IsDisposed || editor.SelectedView == null ||
                editor.SelectedView.Selection == null )
                return false;

            return editor.SelectedView.Selection.Length > 0;
        }

        public static CyErr Replace(
            SyntaxEditor editor, IDictionary<object, IList<CyFindReplaceLocation>> locations, 
            string replacement)
        {
            // New line texts are computed before the editor is touched. This also updates the
            // blocks and match ranges in locations, even when the check below then fails.
            Dictionary<int, string> modReplLoc = GetReplacementLines(locations, replacement);

            // The finally block resumes painting on every exit, including the early error return.
            editor.SuspendPainting();
            try
            {
                // Every line number is checked before any line is written, so an out-of-range line
                // leaves the document unchanged.
                foreach (int line in modReplLoc.Keys)
                {
                    if (line < 0 || editor.Document.Lines.Count <= line)
                    {
                        return new CyErr(
                            "Invalid match range. Line {0} does not exist in the file: {1}.",
                            line, editor.Document.Filename);
                    }
                }

                foreach (int line in modReplLoc.Keys)
                {
                    string newTxt = modReplLoc[line];
                    editor.Document.Lines[line].Text = newTxt;
                }
            }
            finally
            {
                editor.ResumePainting();
            }

            return CyErr.Ok;
        }

        public static Dictionary<int, string> GetReplacementLines(
            IDictionary<object, IList<CyFindReplaceLocation>> locations, string replacement)
        {
            Dictionary<int, string> modReplLoc = new Dictionary<int, string>();

            // Keys are unboxed to int, so each must be a boxed line number. Each line starts from
            // its first location's block text.
            foreach (int line in locations.Keys)
            {
                string entireLine = locations[line][0].Block.Text;

                int oldToNewLineOffsetMod = 0;
                foreach (CyFindReplaceLocation loc in locations[line])
                {
                    string procRepl = CyFindReplaceRequest.ProcessTags(loc.Groups, replacement);
                    CyRange matchRange = loc.MatchRange;
                    // The running shift maps original offsets onto the edited text, which assumes
                    // matches come in increasing order without overlap. Example: in "a foo b foo",
                    // matches 2-5 and 8-11 replaced by "xy" give "a xy b foo" with shift -1. The
                    // second match then becomes 7-10, and the result is "a xy b xy".
                    int startFirst = matchRange.FirstOffset + oldToNewLineOffsetMod;
                    int startSecond = matchRange.LastOffset + oldToNewLineOffsetMod;

                    string match0 = entireLine.Substring(0, startFirst);
                    string match1 = entireLine.Substring(startSecond);
                    entireLine = match0 + procRepl + match1;

                    // Each replacement changes the length of the line, so later offsets
                    // on the same line and the block's search range are shifted accordingly.
                    oldToNewLineOffsetMod += procRepl.Length - matchRange.Length;
                    loc.Block.Text = entireLine;
                    // For reverse locations, the adjusted LastOffset becomes the range's start and
                    // FirstOffset its end. Otherwise FirstOffset stays the start and the end is
                    // adjusted.
                    if (loc.IsReverse)
                    {
                        loc.Block.SearchRange = new CyRange(
                            loc.Block.SearchRange.LastOffset + procRepl.Length - matchRange.Length,
                            loc.Block.SearchRange.FirstOffset);
                    }
                    else
                    {
                        loc.Block.SearchRange = new CyRange(
                            loc.Block.SearchRange.FirstOffset,
                            loc.Block.SearchRange.LastOffset + procRepl.Length - matchRange.Length);
                    }

                    // The match range now covers the inserted text, for example 7-9 for the second
                    // match above.
                    loc.MatchRange = new CyRange(startFirst, startFirst + procRepl.Length);
                }

                modReplLoc[line] = entireLine;
            }

            return modReplLoc;
        }
    }
}
