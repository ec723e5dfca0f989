/*
 * Narrows a find/replace document to the text that was selected when the wrapper was built. The
 * constructor captures and normalises the selection bounds once. GetNext then trims each returned
 * line to the selected part and rebases its offsets, and reports the end of the search once a line
 * leaves the selection. For replace-all, the unselected prefix and suffix of the line are saved so
 * that Replace can rebuild the full line. DisplayFindResult shifts offsets back from trimmed text
 * to line positions. GetDocLoc refuses locations outside the selection after a single replace.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.JalneMex;
using System.Drawing;

namespace NorleNo.Framework
{
    public class CyTextSelectionWrapper : ICyFindReplaceDoc
    {
        private ICyFindReplaceDoc m_doc;
        /// <summary>
        /// Search direction taken from the last SetFindReplaceCfg; it decides which end of the
        /// selection GetNext starts from and how lines are trimmed.
        /// </summary>
        private CyAutoFwkFindReplaceDirection m_direction;
        private int m_selStartOffset;
        private int m_selEndOffset;
        private int m_selStartLine;
        private int m_selEndLine;
        /// <summary>
        /// Set once GetNext steps past the selection and reported through EndOfFile; nothing here
        /// resets it.
        /// </summary>
        private bool m_endOfSelection;
        /// <summary>
        /// Length of the trimmed text last produced by GetNext, or -1 if no line has been trimmed
        /// yet; DisplayFindResult uses -1 to skip offset shifting.
        /// </summary>
        private int m_delta;
        /// <summary>
        /// True only after a single (not replace-all) Replace, until the next GetNext clears it; it
        /// switches GetDocLoc to range checking and suppresses the shift in DisplayFindResult.
        /// </summary>
        private bool m_replaceOccurred;
        private bool m_replaceAll;
        /// <summary>
        /// Unselected text before and after the trimmed part of the current line, rewrapped around
        /// replace-all replacements.
        /// </summary>
        private string m_prependString;
        private string m_appendString;

        public CyTextSelectionWrapper(ICyFindReplaceDoc doc)
        {
            m_doc = doc;
            m_endOfSelection = false;
            m_direction = CyAutoFwkFindReplaceDirection.Forward;
            m_delta = -1;
            m_replaceOccurred = false;
            m_replaceAll = false;
            m_prependString = String.Empty;
            m_appendString = String.Empty;

            // The selection is read only here, so later changes to the document's selection are
            // not seen. Lines and indexes are unboxed directly as ints.
            CySelectionInfo<IComparable> selectionInfo = m_doc.SelectionInfo();
            m_selStartLine = (int)selectionInfo.SelectionStart;
            m_selStartOffset = (int)selectionInfo.SelectionStartIndex;
            m_selEndLine = (int)selectionInfo.SelectionEnd;
            m_selEndOffset = (int)selectionInfo.SelectionEndIndex;

            // Each line is ordered together with its offset, so a backwards drag gives a start
            // position that comes before the end position.
            if (m_selEndLine < m_selStartLine)
            {
                int temp = m_selStartLine;
                m_selStartLine = m_selEndLine;
                m_selEndLine = temp;
                temp = m_selStartOffset;
                m_selStartOffset = m_selEndOffset;
                m_selEndOffset = temp;
            }

            // After lines are ordered, a single-line selection can still have its offsets
            // reversed, e.g. start 9 and end 3 become start 3 and end 9.
            if (m_selEndLine == m_selStartLine && m_selEndOffset < m_selStartOffset)
            {
                int temp = m_selStartOffset;
                m_selStartOffset = m_selEndOffset;
                m_selEndOffset = temp;
            }
        }

        public bool IsProxy
        {
            get
            {
                return m_doc.IsProxy;
            }
        }

        public string CanonicalName
        {
            get
            {
                return m_doc.CanonicalName;
            }
        }

        public CyErr SetFindReplaceCfg(CyAutoFwkFindInfo cfg)
        {
            // Replace-all mode is switched on here and never switched off by this class.
            if (cfg.SearchType == CyAutoFwkFindSearchType.ReplaceAll)
            {
                m_replaceAll = true;
            }
            m_direction = cfg.Direction;
            return m_doc.SetFindReplaceCfg(cfg);
        }

        public void GetNext(object prevID, out string text, out int startOffset, out object id, out CyErr err)
        {
            m_replaceOccurred = false;

            if (prevID == null)
            {
                // On the first call, the search is seeded one line outside the selection, so the
                // inner document's next line is the first selected line in the chosen direction.
                prevID = m_selStartLine - 1;

                if (m_direction == CyAutoFwkFindReplaceDirection.Backward)
                {
                    prevID = m_selEndLine + 1;
                }
            }
            m_doc.GetNext(prevID, out text, out startOffset, out id, out err);

            // Example: selected offsets 4 to 10 on line "abcdefghijklmn" give delta 6, text
            // "efghij", prefix "abcd" and suffix "klmn".
            if (id.Equals(m_selStartLine) && id.Equals(m_selEndLine)) // single line selection
            {
                if (m_replaceAll)
                {
                    m_prependString = text.Substring(0, m_selStartOffset);
                    m_appendString = text.Substring(
                        m_selEndOffset,
                        text.Length - m_selEndOffset);
                }
                m_delta = m_selEndOffset - m_selStartOffset;
                text = text.Substring(m_selStartOffset, m_delta);

                if (m_direction == CyAutoFwkFindReplaceDirection.Backward)
                {
                    // Backward searches start from the last character of the trimmed text; forward
                    // searches start from its first.
                    startOffset = text.Length - 1;
                }
                else
                {
                    startOffset = 0;
                }
            }
            else if (id.Equals(m_selStartLine))
            {
                if (m_direction == CyAutoFwkFindReplaceDirection.Forward)   // startOffset is already absolute
                {
                    startOffset = m_selStartOffset;
                }
                else
                {
                    // Example: a selection start offset of 3 and an inner backward start of 10
                    // give delta 7, text from index 3 of length 7, and startOffset 7.
                    m_delta = startOffset - m_selStartOffset;
                    if (m_replaceAll)
                    {
                        m_prependString = text.Substring(0, m_selStartOffset);
                        m_appendString = text.Substring(startOffset);
                    }
                    text = text.Substring(m_selStartOffset, m_delta);
                    startOffset = startOffset - m_selStartOffset;
                }
            }
            else if (id.Equals(m_selEndLine))
            {
                // If the stored end offset is beyond this line's length, Substring throws and the
                // line is searched as empty text.
                try
                {
                    if (m_direction == CyAutoFwkFindReplaceDirection.Forward)
                    {
                        if (m_replaceAll)
                        {
                            m_prependString = String.Empty;
                            m_appendString = text.Substring(m_selEndOffset);
                        }
                        text = text.Substring(0, m_selEndOffset);
                    }
                    else
                    {
                        startOffset = m_selEndOffset;
                    }
                }
                catch (Exception e)
                {
                    text = String.Empty;
                }
            }

            // Once the inner document returns a line outside the selection, the position is pinned
            // back to the selection's starting edge and the end flag is raised.
            switch (m_direction)
            {
                case CyAutoFwkFindReplaceDirection.Forward:
                    {
                        if ((int)id > m_selEndLine || (int)id < m_selStartLine)
                        {
                            id = m_selStartLine;
                            startOffset = m_selStartOffset;
                            m_endOfSelection = true;
                        }
                    }
                    break;
                case CyAutoFwkFindReplaceDirection.Backward:
                    {
                        if ((int)id < m_selStartLine || (int)id > m_selEndLine)
                        {
                            id = m_selEndLine;
                            startOffset = 0;
                            m_endOfSelection = true;
                        }

                    }
                    break;
            }
        }

        public CyErr Replace(object id, string replacement)
        {
            m_replaceOccurred = true;
            if (m_replaceAll)
            {
                // For replace-all, the replacement covers only the trimmed text, so the saved
                // prefix and suffix are added to write back the whole line. m_replaceOccurred
                // stays false in this mode.
                replacement = m_prependString + replacement + m_appendString;
                m_replaceOccurred = false;
            }
            return m_doc.Replace(id, replacement);
        }

        public IList<CyDocLoc> GetDocLoc(object id, int startOffset, int len, CyAutoFwkFindInfo cfg, out CyErr err)
        {
            bool ok = false;

            if (!m_replaceOccurred)
            {
                // Without a single replace, any location is passed through unchecked.
                return m_doc.GetDocLoc(id, startOffset, len, cfg, out err);
            }

            // After a single replace, only offsets inside the selection on its first or last line
            // are accepted. Lines strictly between them match none of these cases and are
            // rejected.
            if (m_selEndLine.Equals(id) && m_selStartLine.Equals(id) && startOffset >= m_selStartOffset
                && startOffset <= m_selEndOffset)
            {
                ok = true;
            }
            else if (m_selEndLine.Equals(id) && !m_selStartLine.Equals(id) && startOffset <= m_selEndOffset)
            {
                ok = true;
            }
            else if (m_selStartLine.Equals(id) && !m_selEndLine.Equals(id) && startOffset >= m_selStartOffset)
            {
                ok = true;
            }

            if (ok)
            {
                return m_doc.GetDocLoc(id, startOffset, len, cfg, out err);
            }
            // Out-of-range locations yield a null list together with an error built from the
            // OutOfRangeDisplay resource.
            err = new CyErr(Resource1.OutOfRangeDisplay);
            return null;
        }

        public CyErr DisplayFindResult(IList<CyDocLoc> list, out Rectangle selectionMargin)
        {
            if (m_delta != -1 && !m_replaceOccurred)
            {
                int line;
                int offset;
                foreach (CyDocLoc docLoc in list)
                {
                    CyDocLoc.ParseTextFileDocLoc(docLoc, out line, out offset);
                    offset += m_selStartOffset;
                    docLoc.FileLoc = line + "." + offset;
                }
            }
            return m_doc.DisplayFindResult(list, out selectionMargin);
        }

        public CySelectionInfo<IComparable> SelectionInfo()
        {
            return m_doc.SelectionInfo();
        }

        public bool HasValidSelection(out int selStart, out int selLength, out string line, out object selID)
        {
            return m_doc.HasValidSelection(out selStart, out selLength, out line, out selID);
        }

        public string MakeSelection()
        {
            return m_doc.MakeSelection();
        }

        public void CleanUp(bool ignoreChangesMade)
        {
            m_doc.CleanUp(ignoreChangesMade);
        }


        public bool EndOfFile
        {
            get
            {
                // Reports the end of the selection rather than the end of the underlying document.
                return m_endOfSelection;
            }
        }

        public bool ProxyInvalid
        {
            get
            {
                return m_doc.ProxyInvalid;
            }
        }
    }
}
