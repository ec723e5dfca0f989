using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;



using NorleNo.Common;

using NorleNo.Common.Base;

using NorleNo.JalneMex;

using NorleNo.Framework;



using System.Drawing;
using System.Windows.Forms;



namespace NorleNo.Framework
{
    /// <summary>
    /// This class runs the actual find replace engine. Pass it a IEnumerator of ICyFindReplaceDoc objects to search
    ///  and call FindNext() to begin.
    /// </summary>
    public class CyFindReplaceEng
    {
        private bool m_cancelRequested;
        private Control m_parentControl;
        private WellaTo m_framework;

        private IEnumerator<ICyFindReplaceDoc> m_docs;

        CyAutoFwkFindInfo m_cfg;
        Regex m_match;
        private ICyFindResultWindow m_resultWindow;
        List<object> m_linesWithMatches;
        List<string> m_filesWithMatches;
        int m_matchingLines, m_matchingFiles, m_totalFiles;
        bool m_hadInAccessibleFile;
        private bool m_isValidEngine;

        private bool m_skipNextFile;
        private bool m_replaceOccured;
        private CyFindReplaceDocWrapper m_currentDoc;

        private CyVector<string> m_lines;
        private CyVector<CyDocLoc> m_locations;

        string[] m_extensionsToFilter;



        bool m_internal;
        #region current match state

        /// <summary>
        /// Last ID of the match we found, so we can check if we're crossing files
        /// </summary>
        private object m_lastMatch;


        /// <summary>
        /// Initial ID of the match we're starting from so we know when we've completed and if we've gone off
        ///  the end of a file
        /// </summary>
        private object m_initialID;

        /// <summary>
        /// Initial position in the file
        /// </summary>
        private int m_initialOffset;

        /// <summary>
        /// Inidcates if we've already reached the end of the current file
        /// </summary>
        private bool m_currentDocEOF;

        /// <summary>
        /// ID for this line
        /// </summary>
        private object m_currentID;

        /// <summary>
        /// Next portion begins on the next char after match completion. 
        /// Opposite case is we search backwards actually. If wrapped, then m_currentID == m_initialID 
        ///  and m_currentOffset is past the end, because 
        /// once we wrap, we know when we've gone too far with
        ///  the current values.
        /// </summary>
        private int m_currentOffset;

        /// <summary>
        /// Current line of text
        /// </summary>
        private string m_currentText;

        /// <summary>
        /// Did we wrap by mistake when searching in this callback?
        /// </summary>
        private bool m_currentDidWrap;

        private bool m_haveHadSuccess;

        #endregion


        #region CyCancelableOperation

        private bool m_noFilesToSearch;
        private CyErr m_fileError;
        private bool m_inAccessibleFile;
        private string m_errorDetails;


        #endregion

        private delegate void _addBookmark(int line, ICyMarginIndicatorDocument file);

        private delegate CyErr openFile(string path);

        public CyFindReplaceEng(IEnumerator<ICyFindReplaceDoc> docs, CyAutoFwkFindInfo cfg, WellaTo framework)
        {
            m_replaceOccured = false;
            m_cancelRequested = false;
            m_isValidEngine = true;
            m_framework = framework;
            m_cfg = cfg;

            m_docs = docs;
            m_parentControl = m_framework.Form;

            //build a match expression and options

            m_match = pvt_GetMatchRegex();

            // Back references are converted before the pattern is checked, and the converted text
            // is written back into the shared cfg.
            if (m_cfg.UseType == CyAutoFwkFindReplaceUseType.REGEXP && !string.IsNullOrEmpty(cfg.ReplaceText))
            {
                TranslateReplaceRegex();
            }

            // A plain-text search stays valid even if its regex failed to build, because plain
            // matching uses IndexOf. Replace-all still uses m_match.
            if (m_cfg.UseType != CyAutoFwkFindReplaceUseType.NORMAL && m_match == null)
            {
                m_isValidEngine = false;
                return;
            }


            m_linesWithMatches = new List<object>();
            m_filesWithMatches = new List<string>();
            m_matchingLines = m_matchingFiles = m_totalFiles = 0;
            m_hadInAccessibleFile = false;

            m_lastMatch = null;
            m_initialID = null;
            m_initialOffset = 0;
            m_currentDocEOF = false;
            m_currentID = null;
            m_currentOffset = 0;
            m_currentText = null;
            m_currentDidWrap = false;
            m_haveHadSuccess = false;
            m_noFilesToSearch = true;

            m_inAccessibleFile = false;

            m_skipNextFile = false;
            m_lines = new CyVector<string>();
            m_locations = new CyVector<CyDocLoc>();

            m_extensionsToFilter = null;
            m_internal = false;

            // On an enumerator I/O error the engine stays with no current document and reports
            // that no files were found.
            if (m_docs is CyFileEnumerator &&
                 ((CyFileEnumerator)m_docs).IOError)
            {
                m_noFilesToSearch = true;
                return;
            }

            if (m_docs.MoveNext())
            {
                m_currentDoc = new CyFindReplaceDocWrapper(m_docs.Current, m_parentControl);
                m_totalFiles = 1;
                m_noFilesToSearch = false;

            }
        }

        public bool InternalSearch
        {
            get
            {
                return m_internal;
            }
            set
            {
                m_internal = value;
            }
        }

        public bool IsValidEngine
        {
            get
            {
                return m_isValidEngine;
            }
        }

        public bool SkipNextFile { set { m_skipNextFile = value; } }

        bool HaveMoreLinesToSearch
        {
            get
            {
                return m_currentDoc != null;

            }
        }

        bool FinishedWithCurrentLine
        {
            get
            {
                if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.DOWN)
                {
                    return m_currentText == null ||
                         m_currentOffset >= m_currentText.Length;
                }
                else
                {
                    return m_currentText == null ||
                        m_currentOffset < 0;
                }
            }
        }

        /// <summary>
        /// Updates m_currentText and m_currentID to equal the next string in the cycle,
        ///  if there's one left
        /// </summary>
        /// <returns>true iff we found another string</returns>
        private bool GetNextText()
        {
            bool res = false;


            while (HaveMoreLinesToSearch && !res)
            {
                res = GetNextTextInThisDoc();
                // The next document is loaded only when the current one is exhausted. A false
                // result that leaves the document open ends the loop with no text.
                if (!res && m_currentDocEOF)
                    GoToNextDocument();

            }
            return res;
        }

        /// <summary>
        /// Gets the next text of the current document, detecting when the search has wrapped
        /// </summary>
        private bool GetNextTextInThisDoc()
        {

            if (m_currentDidWrap)
            {
                m_currentDocEOF = true;
                return false;
            }

            if (m_currentID == null)
            {

                m_fileError = m_currentDoc.SetFindReplaceCfg(m_cfg);

                // A null or failed result from setting the config counts as an unreadable file.
                // The document is marked done so GetNextText moves to the next one.
                if ((m_fileError == null) || (m_fileError.IsNotOk))
                {
                    // file can't be accessed so need to go to the next file
                    if (m_resultWindow != null)
                    {
                        m_resultWindow.NonDocLocWrite(String.Format(Resource1.CouldNotAccessFile, m_currentDoc.CanonicalName));
                    }

                    m_currentDocEOF = true;
                    return false;
                }
            }

            // A proxy reports end of file itself, so this check comes before asking it for more
            // text.
            if (m_currentDoc.IsProxy)
            {
                m_currentDocEOF = m_currentDoc.EndOfFile;
                if (m_currentDocEOF)
                    return false;
            }


            CyErr nextTextErr;
            m_currentDoc.GetNext(m_currentID, out m_currentText, out m_currentOffset, out m_currentID, out nextTextErr);
            if (nextTextErr.IsNotOK)
            {
                // A failed read clears the manager's ignore flags before the document is given up.
                PrepForDump();
                m_currentDocEOF = true;
                return false;
            }

            if (m_initialID == null)
            {
                //just got started, copy this in case we wrap
                m_initialID = m_currentID;
                m_initialOffset = m_currentOffset;

            }
            else if (m_currentID.Equals(m_initialID))
            {
                // try to detect wrapping
                m_currentDidWrap = true;

                // if we wrap and we search past where we started, we know we're done

                if (m_currentOffset >= m_initialOffset &&
                    m_cfg.Direction == CyAutoFwkFindReplaceDirection.DOWN)
                {
                    m_currentDocEOF = true;
                    return false;
                }
                else if (m_currentOffset <= m_initialOffset &&
                  m_cfg.Direction == CyAutoFwkFindReplaceDirection.UP)
                {
                    m_currentDocEOF = true;
                    return false;
                }
            }
            return true;

        }

        private void GoToNextDocument()
        {
            if (m_currentDoc != null)
            {
                m_currentDoc.CleanUp(false);
            }

            // The inaccessible-file message is written before m_currentDoc is cleared, because the
            // message needs its name.
            if (m_inAccessibleFile)
            {
                m_hadInAccessibleFile = true;
                if (m_resultWindow != null)
                {
                    string message = m_errorDetails + " " + m_currentDoc.CanonicalName;
                    m_resultWindow.NonDocLocWrite(message);
                }
            }

            m_currentDoc = null;
            if (m_docs.MoveNext())
            {
                ICyFindReplaceDoc newCur = m_docs.Current;

                // Documents with a filtered-out extension, or an invalid proxy, are skipped by
                // recursion. Each skip adds one level of stack depth, and skipped documents are
                // not counted in m_totalFiles.
                if (!ValidateExtension(newCur) || newCur.ProxyInvalid)
                {
                    GoToNextDocument();
                    return;
                }

                // Proxies get no parent control. Real documents are tied to the main form.
                Control ctrl = newCur.IsProxy ? null : m_parentControl;

                m_currentDoc = new CyFindReplaceDocWrapper(newCur, ctrl);
                m_totalFiles++;
            }

            m_currentDocEOF = false;


            m_currentID = null;
            m_currentOffset = 0;
            m_currentText = null;
            m_currentDidWrap = false;

            m_lastMatch = null;
            m_initialID = null;
            m_initialOffset = 0;


            // The per-line duplicate list is cleared for each file, so the same line number in
            // another file is still listed.
            m_linesWithMatches.Clear();


            m_fileError = null;
            m_inAccessibleFile = false;
            m_errorDetails = String.Empty;
        }

        // Determine if the current file has an extension we want to search. If true, the 
        //    current file extension is of interest and can be searched. If false, then the
        //    current file ext is to be skipped over.
        private bool ValidateExtension(ICyFindReplaceDoc temp)
        {
            if (m_extensionsToFilter != null)
            {

                string fileName = temp.CanonicalName;
                // A name with no dot never passes an active filter. The extension keeps its dot
                // and is compared case-sensitively, so filters must be written like ".c".
                int offset = fileName.LastIndexOf('.');
                if (offset < 0)
                {
                    return false;
                }
                string ext = temp.CanonicalName.Substring(offset, fileName.Length - offset);

                foreach (string extToFilter in m_extensionsToFilter)
                {
                    if (extToFilter == ext)
                    {
                        return true;
                    }
                }

                return false;
            }
            else return true;
        }




        /// <summary>
        /// Performs a search by repeatedly getting text from the document and searching.
        ///  The caller can then call Replace if they want.
        /// </summary>
        ///  <param name="out matchStart">Identifies the start character of the found text.</param>
        ///  <param name="out matchLen">Identifies the length character of the found text.</param>
        /// <returns>Indicates if there are any more matches left (if false, we have at the
        ///    end of our search even if we just found a match)</returns>
        //assumes m_currentText set properly and GetNextText has been called
        //     as appropriate before
        private bool GetMatchOnCurrentLine(out int matchStart, out int matchLen)
        {
            if (m_cfg.UseType == CyAutoFwkFindReplaceUseType.NORMAL)
            {
                bool hasGone = false;
                switch (m_cfg.Direction)
                {
                    case (CyAutoFwkFindReplaceDirection.DOWN):
                        // After a wrap, reaching the starting offset means the whole cycle has
                        // been searched. Clearing the text makes the caller treat this line as
                        // finished.
                        hasGone = m_currentDidWrap && m_currentOffset >= m_initialOffset;
                        break;
                    case (CyAutoFwkFindReplaceDirection.UP):
                        hasGone = m_currentDidWrap && m_currentOffset <= m_initialOffset;
                        break;
                }

                if (hasGone)
                {
                    _ResetMatchState(out matchStart, out matchLen);
                    m_currentText = null;
                    return false;
                }

                int res;
                if (!m_cfg.MatchCaseEnabled)
                {
                    //using current culture
                    if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.UP)
                    {
                        res = m_currentText.LastIndexOf(m_cfg.FindText,
                             m_currentOffset, StringComparison.CurrentCultureIgnoreCase);
                    }
                    else
                    {
                        res = m_currentText.IndexOf(m_cfg.FindText,
                             m_currentOffset, StringComparison.CurrentCultureIgnoreCase);
                    }
                }
                else
                {
                    //using current culture
                    if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.UP)
                    {
                        res = m_currentText.LastIndexOf(m_cfg.FindText,
                             m_currentOffset, StringComparison.CurrentCulture);
                    }
                    else
                    {
                        res = m_currentText.IndexOf(m_cfg.FindText,
                           m_currentOffset, StringComparison.CurrentCulture);
                    }
                }

                if (res < 0)
                {
                    _ResetMatchState(out matchStart, out matchLen);
                    return false;
                }

                matchStart = res;
                matchLen = m_cfg.FindText.Length;

                if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.UP)
                {
                    m_currentOffset = res;
                    // Searching up, a match of length 0 or 1 moves the offset one more place back,
                    // so the next LastIndexOf does not find the same position again. Longer
                    // matches resume at their own start.
                    if (matchLen == 0 || matchLen == 1)
                    {
                        m_currentOffset -= 1;
                    }
                }
                else
                {
                    m_currentOffset = matchStart + matchLen;
                    // An empty match moves the offset one place forward, so a search down cannot
                    // stay stuck at the same position.
                    if (matchLen == 0)
                    {
                        m_currentOffset += 1;
                    }
                }


                if (m_lastMatch != m_currentID)
                {
                    m_lastMatch = m_currentID;
                }

                // A match that fails the whole-word check makes the method call itself again from
                // the updated offset, once per rejected match on the line, until a whole word is
                // found or the line runs out.
                return (!m_cfg.WholeWordEnabled || WholeWordVerify(matchStart, matchLen)) || GetMatchOnCurrentLine(out  matchStart, out matchLen);
            }
            else
            {
                bool hasGone = false;

                if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.UP)
                {
                    hasGone = m_currentDidWrap && m_currentOffset <= m_initialOffset;
                }
                else
                {
                    hasGone = m_currentDidWrap && m_currentOffset >= m_initialOffset;
                }

                if (hasGone)
                {
                    _ResetMatchState(out matchStart, out matchLen);
                    return false;
                }


                Match m;
                int localOffset = m_currentOffset;


                // A regex built with RightToLeft for UP searches scans backwards from localOffset,
                // so the same call serves both directions.
                m = m_match.Match(m_currentText, localOffset);


                if (!m.Success)
                {
                    _ResetMatchState(out matchStart, out matchLen);
                    return false;
                }

                matchStart = m.Index;
                matchLen = m.Length;

                if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.UP)
                {
                    m_currentOffset = matchStart;
                    // Regex UP searches step back only on empty matches. This differs from the
                    // plain-text branch, which also steps back on one-character matches.
                    if (matchLen == 0)
                    {
                        m_currentOffset -= 1;
                    }
                }
                else
                {
                    m_currentOffset = matchStart + matchLen;
                    if (matchLen == 0)
                    {
                        m_currentOffset += 1;
                    }
                }

                if (m_lastMatch != m_currentID)
                {
                    m_lastMatch = m_currentID;
                }

                return true;
            }
        }


        /// <summary>
        /// Sets the values to an accurate equivalent of "No match found"
        /// </summary>
        /// <param name="out matchStart"></param>
        /// <param name="out matchLen"></param>
        private void _ResetMatchState(out int matchStart, out int matchLen)
        {
            matchStart = -1;
            matchLen = -1;

            if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.UP)
            {
                // An offset of -1 going up, or the text length going down, makes
                // FinishedWithCurrentLine true, so the next loop turn fetches new text.
                m_currentOffset = -1;
                return;
            }

            // Set the search to the end of the current text
            m_currentOffset = m_currentText.Length;
        }

        /// <summary>
        ///  Setup search patterns to replace the ReferenceExpearts.WildCards style special characters
        ///    with the corresponding regular expression special characters
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string ReplaceWildCards(string text)
        {
            // The lookbehind leaves wildcards preceded by a backslash as literals, but an even run
            // of backslashes still lets the wildcard through. Example: "a*" becomes "a.*", while
            // "a\*" stays as written. Regex characters that are no wildcard are escaped first.
            text = Regex.Replace(text, @"(?<=^|[^\\]|(\\\\)+)[.()+^$|{}]", @"\$0");
            Regex splatRegex = new Regex(@"(?<=^|[^\\]|(\\\\)+)\*");
            text = splatRegex.Replace(text, new MatchEvaluator(ReplaceSplatWildcard));

            Regex questionRegex = new Regex(@"(?<=^|[^\\]|(\\\\)+)\?");
            text = questionRegex.Replace(text, new MatchEvaluator(ReplaceQuestionWildcard));

            Regex hashRegex = new Regex(@"(?<=^|[^\\]|(\\\\)+)#");
            text = hashRegex.Replace(text, new MatchEvaluator(ReplaceHashWildcard));

            // Escaped hashes lose their backslash because "\#" is not a literal hash in .NET
            // patterns. Escaped * and ? keep theirs, which are already valid regex escapes.
            text = Regex.Replace(text, @"\\#", "#");

            // Support the  [ !c ] to not match any char in c (like [^c])
            Regex openSquareRegex = new Regex(@"(?<=^|[^\\]|\\\\(\\\\)*)\[!([^\]]+)\]");
            text = openSquareRegex.Replace(text, new MatchEvaluator(ReplaceBangWildcard));

            return text;
        }


        /// <summary>
        ///  # in convey actually is another [] in regex
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        private string ReplaceHashWildcard(Match m)
        {
            return "[0-9]";
        }

        private string ReplaceQuestionWildcard(Match m)
        {
            return ".";
        }

        private string ReplaceSplatWildcard(Match m)
        {
            return ".*";
        }

        private string ReplaceBangWildcard(Match m)
        {
            return m.Groups[1].Value + "[^" + m.Groups[2].Value + "]";
        }

        /// <summary>
        /// Replaces a proxt file with the real one
        /// </summary>
        private bool ReplaceProxy()
        {
            bool success = false;

            //get the real file corresponding to this proxy
            string name = m_currentDoc.CanonicalName;
            ICyDocument o;
            if (m_framework.DocumentManager.TryGetDocument(name, out o))
            {
                //should be already opened by now

                if (o != null && o is ICyFindReplaceDoc)
                {
                    m_currentDoc = new CyFindReplaceDocWrapper((ICyFindReplaceDoc)o, m_parentControl);

                    //just in case it gets lost
                    m_currentDoc.SetFindReplaceCfg(m_cfg);
                    success = true;
                }
                else
                {
                    m_currentDoc = null;

                }
            }

            return success;
        }



        /// <summary>
        /// Abastract function which can be called by FindAll or Bookmark all which iterates over all docs using the current
        ///  cfg as a filter but does nothing (FindAll) or adds a bookmark as an indicator
        ///  to each doc in the search
        ///  </summary>
        private void IdentifyAll(ICyFindResultWindow window, string[] extensionsToSearch, bool bookmarkAll)
        {
            m_extensionsToFilter = extensionsToSearch;
            m_resultWindow = window;
            m_matchingLines = 0;
            m_matchingFiles = 0;

            if (m_noFilesToSearch)
            {
                if (!bookmarkAll)
                {
                    this.m_resultWindow.NonDocLocWrite(Resource1.NoFilesFound);
                }
                return;
            }

            int matchStart;
            int matchLen;
            int line;
            int offset;

            // The first turn uses the text and offset already loaded, so FindAll continues from
            // the last FindNext position instead of restarting.
            bool needContinue = FinishedWithCurrentLine;
            bool hasMoreLinesToSearch = HaveMoreLinesToSearch;
            if (!ValidateExtension(m_currentDoc))
            {
                // The starting document was counted in the constructor, so it is taken off the
                // count when its extension is filtered out.
                m_totalFiles--;
                GoToNextDocument();
                needContinue = FinishedWithCurrentLine;
                hasMoreLinesToSearch = HaveMoreLinesToSearch;
            }

            while (!m_cancelRequested && (!needContinue || hasMoreLinesToSearch)
                && m_matchingLines < 10000)
            {
                bool gotText = false;
                if (needContinue)
                {
                    gotText = GetNextText();
                }
                if (!needContinue || gotText)
                {
                    //check all the matches in this text
                    if (GetMatchOnCurrentLine(out matchStart, out matchLen))
                    {
                        CyErr next2;
                        IList<CyDocLoc> nextV = m_currentDoc.GetDocLoc(m_currentID, matchStart, matchLen, m_cfg, out next2);
                        if (next2.IsNotOK)
                        { GoToNextDocument(); needContinue = FinishedWithCurrentLine; hasMoreLinesToSearch = HaveMoreLinesToSearch; continue; }

                        CyDocLoc next = nextV[0];

                        CyDocLoc.ParseTextFileDocLoc(next, out line, out offset);

                        if (bookmarkAll)
                        {
                            ICyDocument doc = m_framework.DocumentManager.FindOpenDocumentByCanonicalName(next.FileName);
                            // The matching document must be open and support margin indicators.
                            // The cast throws if it does not.
                            ICyMarginIndicatorDocument file = (ICyMarginIndicatorDocument)doc;

                            AddBookmark(line, file);

                            // Bookmarking marks a line once and then drops it, so one bookmark is
                            // added per matching line.
                            m_currentText = null;
                        }
                        else if (!m_linesWithMatches.Contains(line))
                        {
                            m_linesWithMatches.Add(line);

                            string item = string.Empty;

                            if (m_cfg.FileNamesEnabled)
                            {
                                item = next.FileName;
                                // In file-names-only mode the first match lists the file and skips
                                // the rest of it.
                                GoToNextDocument();
                            }
                            else
                            {
                                item = next.FileName + "(" + line + "):" + FormatSearchContent(next.HumanReadable);
                            }

                            m_resultWindow.AddSearchResult(item, next);
                            m_matchingLines++;

                            if (!m_filesWithMatches.Contains(next.FileName))
                            {
                                m_filesWithMatches.Add(next.FileName);
                                m_matchingFiles++;
                            }
                        }
                    }
                }
                needContinue = FinishedWithCurrentLine;
                hasMoreLinesToSearch = HaveMoreLinesToSearch;
            }

            if (m_cancelRequested && !bookmarkAll)
            {
                if (m_resultWindow != null)
                {
                    m_resultWindow.NonDocLocWrite("User cancelled search operation.");
                }
            }
            else if (m_matchingLines >= 10000)
            {
                if (m_resultWindow != null)
                {
                    m_resultWindow.NonDocLocWrite("Too many results found, only displaying the first " + 10000);
                }
            }
            else if (!bookmarkAll)
            {
                if (m_totalFiles == 0)
                {
                    m_resultWindow.NonDocLocWrite(Resource1.NoFilesFound);
                }
                else if (m_totalFiles == 1)
                {
                    m_resultWindow.NonDocLocWrite("Matching lines: " + m_matchingLines);
                }
                else
                {
                    m_resultWindow.NonDocLocWrite(
                        String.Format("Matching lines: {0}     Matching files: {1}     Total files searched: {2}",
                        m_matchingLines, m_matchingFiles, m_totalFiles));

                }
            }

        }

        private void AddBookmark(int line, ICyMarginIndicatorDocument file)
        {
            Form form = m_framework.Form;
            if (form.InvokeRequired)
            {
                // Bookmarks are added on the UI thread, and the call blocks until that is done.
                form.Invoke(new _addBookmark(this.AddBookmark),
                    new object[] { line, file });
                return;
            }

            ICyMarginIndicator cyb = new CyBookmark(line);
            m_framework.DocumentManager.AddIndicator(file, cyb);

        }

        /// <summary>
        /// Translates \n style back references in the replace text into
        /// the $n format used by .net regular expressions.
        /// </summary>
        private void TranslateReplaceRegex()
        {
            string text = m_cfg.ReplaceText;

            // Each \n back reference is rewritten one at a time as $n, with "$$" giving a literal
            // $. Example: "x\1y" becomes "x$1y". Only single digits are handled.
            Regex backReferenceRegex = new Regex(@"\\([0-9]){1}");
            Match m = backReferenceRegex.Match(text);
            while (m.Success)
            {
                text = backReferenceRegex.Replace(text, "$$$1", 1);
                m = backReferenceRegex.Match(text);
            }

            m_cfg.ReplaceText = text;

        }


        /// <summary>
        /// Translates a simplified regular expression into .net's format
        /// </summary>
        private string RegExTranslator(string original)
        {
            //mark repeat text with braces
            Regex repeatregex = new Regex(@"{([^}]*)}");
            // Braces become a capture group. Example: "{ab}+" becomes "(ab)+".
            Match m = repeatregex.Match(original);
            original = repeatregex.Replace(original, @"($1)");

            //Identifier
            Regex regex = new Regex(":i");
            original = regex.Replace(original, @"([a-zA-Z_$][a-zA-Z0-9_$]*)");

            //Quote string
            regex = new Regex(":q");
            original = regex.Replace(original, @"((""[^""]*"")|('[^']*'))");

            //Blank char
            regex = new Regex(":b");
            // Inside a character class the | is taken literally, so :b also matches a pipe.
            original = regex.Replace(original, "[ \t]");

            //Integer
            regex = new Regex(":z");
            original = regex.Replace(original, @"[0-9]+");

            //Match word begining
            regex = new Regex("<");
            // The < and > rules run last, so any < or > already produced by earlier substitutions
            // would be rewritten too.
            original = regex.Replace(original, @"\b(?=\w)");

            //Match word end
            regex = new Regex(">");
            original = regex.Replace(original, @"(?<=\w)\b");

            return original;
        }

        private CyErr _FileOpener(string path)
        {
            CyErr res;
            ICyDocument document = m_framework.DocumentManager.OpenFile(path, out res);
            return res;
        }

        /// <summary>
        /// Prepare and then open the file we want to keep
        /// </summary>
        /// <returns>indicates if the replace call should continue</returns>
        private bool OpenFileAndContinueSearch()
        {
            string name = m_currentDoc.CanonicalName;
            if (m_cfg.KeepModifiedOpenEnabled && !m_framework.DocumentManager.IsOpen(name))
            {
                //just make sure we force the actual CyFindReplaceDoc to get replaced
                m_currentDoc.CleanUp(true);

                // re-create currentDoc according to the passing context: opend or closed
                CyErr cyErr;

                CyApp app = CyApp.GetCurrentApp();
                if (app.InvokeRequired)
                {
                    // The file is opened on the application's UI thread. EndInvoke waits, so
                    // ReplaceProxy below finds the file already open.
                    IAsyncResult call = app.BeginInvoke(new openFile(_FileOpener),
                        new object[] { name });
                    cyErr = (CyErr)app.EndInvoke(call);
                }
                else
                {
                    cyErr = _FileOpener(name);
                }

                if (cyErr.IsNotOk)
                    return false;

                return ReplaceProxy();
            }


            return true;
        }

        // if that match was only half of the word, need to redo the match until finding a full match

        private bool WholeWordVerify(int matchStart, int matchLen)
        {
            string testString = m_currentText;
            // The test string is cut to the match plus one character on each side where the text
            // allows, so the \b anchors in m_match can see the neighbouring characters.
            if ((matchStart + matchLen + 1) < testString.Length)
            {
                testString = testString.Substring(0, matchStart + matchLen + 1);
            }
            // With matchStart equal to 1 the left side is not trimmed, since (1 - 1) > 0 is false.
            // The leading character is then kept whole.
            if ((matchStart - 1) > 0)
            {
                testString = testString.Substring(matchStart - 1);
            }

            return m_match.IsMatch(testString);
        }

        // replace control chars with spaces and shorten the text for the result window
        private string FormatSearchContent(string oldString)
        {
            string result = oldString;

            for (int i = 0; i < oldString.Length; i++)
            {
                char c = oldString[i];
                if (char.IsControl(c))
                {
                    // Control whitespace other than CR and LF, such as tabs, is kept here. CR and
                    // LF are turned into spaces below.
                    if (!char.IsWhiteSpace(c))
                    {
                        result = result.Replace(c, ' ');
                    }
                }
            }

            result = result.Replace('\r', ' ');
            result = result.Replace('\n', ' ');
            // Text longer than 120 characters is cut to 120 with "..." added. Example: 150 chars
            // become 123.
            if (result.Length > 120)
            {
                result = result.Remove(120);
                result += "...";
            }

            return result;
        }


        /// <summary>
        /// Call this function to request that the search be aborted. The state of the other variables
        /// and the DB after cancel is undefined.
        /// </summary>
        public void Cancel()
        {
            m_cancelRequested = true;
        }

        /// <summary>
        /// Call this to proceed searching.
        /// </summary>
        /// <returns>An indication of the success of the search so far</returns>
        public CyAutoFwkFindResult FindNext(out Rectangle screenMargin)
        {
            // SkipNextFile stays set once set, so every later FindNext call also skips to the next
            // document.
            if (m_skipNextFile)
                GoToNextDocument();
            m_cancelRequested = false;
            screenMargin = new Rectangle();
            int matchStart;
            int matchLen;


            bool needContinue = FinishedWithCurrentLine;
            bool hasMoreLinesToSearch = HaveMoreLinesToSearch;

            while (!m_cancelRequested &&
                  (!needContinue || hasMoreLinesToSearch))
            {
                bool gotText = false;
                if (needContinue)
                {
                    gotText = GetNextText();
                }
                if (!needContinue || gotText)
                {
                    //check all the matches in this text
                    if (GetMatchOnCurrentLine(out matchStart, out matchLen))
                    {
                        CyErr next2;
                        IList<CyDocLoc> doclocs = m_currentDoc.GetDocLoc(m_currentID, matchStart, matchLen, m_cfg, out next2);
                        if (next2.IsNotOK)
                        { GoToNextDocument(); needContinue = FinishedWithCurrentLine; hasMoreLinesToSearch = HaveMoreLinesToSearch; continue; }
                        m_currentDoc.DisplayFindResult(doclocs, out screenMargin);

                        m_haveHadSuccess = true;
                        if (m_currentDoc.IsProxy && m_currentDoc.ProxyInvalid)
                        {
                            // After a match in an invalid proxy, the engine switches to the opened
                            // real document so later calls work on it.
                            ReplaceProxy();//Replace the current doc with opened one
                        }
                        return CyAutoFwkFindResult.MATCH_FOUND;
                    }
                }

                needContinue = FinishedWithCurrentLine;
                hasMoreLinesToSearch = HaveMoreLinesToSearch;
            }

            if (m_cancelRequested)
            {
                return CyAutoFwkFindResult.CANCELED;
            }

            // A search that found matches and spans more than one file reports WRAP once no more
            // text is left. A single file reports NO_MORE.
            if (m_haveHadSuccess && m_totalFiles > 1)
            {
                return CyAutoFwkFindResult.WRAP;

            }

            if (m_haveHadSuccess || m_replaceOccured)
            {
                return CyAutoFwkFindResult.NO_MORE;
            }
            else
            {
                return CyAutoFwkFindResult.NO_OCURRENCE_FOUND;
            }
        }


        /// <summary>
        /// Call this to replace the selected text and then proceed searching forward
        /// </summary>
        /// <returns>An indication of the success of the search so far</returns>
        public CyAutoFwkFindResult Replace(out Rectangle screenMargin)
        {
            // This flag is cleared on every call, so FindNext returns NO_MORE instead of
            // NO_OCURRENCE_FOUND only when this very call replaced something.
            m_replaceOccured = false;

            screenMargin = new Rectangle();


            if (m_noFilesToSearch)
            {
                return CyAutoFwkFindResult.NO_OCURRENCE_FOUND;
            }

            bool hasMoreLinesToSearch = HaveMoreLinesToSearch;

            int start;
            int len;
            string item;
            object current;

            if (m_currentDoc.HasValidSelection(out start, out len, out item, out current))
            {
                try
                {
                    // The selection is checked again against the find settings, so Replace only
                    // acts if the selected text is itself a match. Otherwise it just moves on to
                    // FindNext.
                    string match = item.Substring(start, len);
                    bool isMatch = false;

                    if (m_cfg.UseType == CyAutoFwkFindReplaceUseType.REGEXP || m_cfg.UseType == CyAutoFwkFindReplaceUseType.WILDCARDS)
                    {
                        // For regex and wildcard searches the pattern may match anywhere inside
                        // the selection, not only the whole of it.
                        Match m = m_match.Match(match);
                        isMatch = m.Success;
                    }
                    else if (m_cfg.MatchCaseEnabled)
                    {
                        isMatch = match.Equals(m_cfg.FindText);
                    }
                    else
                    {
                        isMatch = match.Equals(m_cfg.FindText, StringComparison.CurrentCultureIgnoreCase);
                    }
                    if (isMatch)
                    {

                        match = m_cfg.UseType == CyAutoFwkFindReplaceUseType.REGEXP ? m_match.Replace(match, m_cfg.ReplaceText, 1) : m_cfg.ReplaceText;
                        string res = item.Substring(0, start) + match + item.Substring(start + len);

                        // SetFindReplaceCfg is run again before writing. A failure is thrown into
                        // the catch below, so it is reported and the search still continues.
                        CyErr err = m_currentDoc.SetFindReplaceCfg(m_cfg);
                        if (err.IsNotOk)
                        {
                            throw new Exception(err.Message);
                        }

                        err = m_currentDoc.Replace(current, res);

                        if (CyErr.OK == err)
                        {
                            m_replaceOccured = true;

                            //set up for successful replace
                            m_initialID = current;
                            // Setting both IDs to the replaced line and writing its text back
                            // keeps the next FindNext on this line, just past the replacement. It
                            // also restarts wrap detection from here.
                            m_currentID = current;

                            m_currentText = res;
                            if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.DOWN)
                            {
                                // Searching down resumes just after the inserted text. Example:
                                // start 4, ReplaceText "xyz" gives offset 7.
                                m_currentOffset = start + match.Length;
                            }
                            else //UP
                            {
                                // Searching up resumes just before the inserted text. An offset of
                                // -1 ends the line.
                                m_currentOffset = m_cfg.UseType == CyAutoFwkFindReplaceUseType.NORMAL ? start - 1 : start;
                            }
                        }
                        else
                        {
                            fmk.FindReplaceEngineError(CyApp.CurrentMsgMgr,
                                err.Message + Environment.NewLine +
                                "Error in Replace Call", m_currentDoc.CanonicalName);
                        }
                    }
                }
                catch (Exception ex)
                {// Report the error and move on with the search
                    fmk.FindReplaceEngineError(CyApp.CurrentMsgMgr,
                        ex.Message + Environment.NewLine + "Error in Replace Call", m_currentDoc.CanonicalName);
                }
            }

            // FindNext runs even when nothing was replaced or an error was reported, so Replace
            // always moves on to the next match.
            return FindNext(out screenMargin);
        }

        /// <summary>
        /// Call this to do a global find across all the files we have
        /// </summary>
        public void FindAll(ICyFindResultWindow window, string[] extensionsToSearch)
        {
            IdentifyAll(window, extensionsToSearch, false);
        }



        /// <summary>
        /// Call this to add bookmarks for the given cfg for all lines where the search would
        ///   locate a match, but will match all, not just the top one in each line
        /// </summary>
        public void BookmarkAll(string[] extensionsToSearch)
        {
            m_cfg.Direction = CyAutoFwkFindReplaceDirection.DOWN;
            m_match = pvt_GetMatchRegex();

            IdentifyAll(null, extensionsToSearch, true);
        }

        /// <summary>
        /// Call this to replace the rest of the file with the matches replaced
        /// </summary>
        /// <returns>An indication of the success of the search so far</returns>
        public CyAutoFwkFindResult ReplaceAll(ICyFindResultWindow window,
             string[] extensionsToSearch, out int results)
        {

            m_cancelRequested = false;

            m_resultWindow = window;

            m_extensionsToFilter = extensionsToSearch;

            int matchStart;
            int matchLen;
            int line;
            int offset;


            long sizeChanged = 0;
            m_matchingLines = 0;
            m_matchingFiles = 0;
            results = 0;


            if (m_noFilesToSearch)
            {
                if (m_resultWindow != null)
                {
                    m_resultWindow.NonDocLocWrite(Resource1.NoFilesFound);
                }
                return CyAutoFwkFindResult.CANCELED;
            }

            if (!ValidateExtension(m_currentDoc))
            {
                m_totalFiles--;
                GoToNextDocument();
            }

            CyErr res;

            ICyDocument currentDoc;
            if (m_currentDoc != null && !m_currentDoc.IsProxy &&
                m_currentDoc is ICyDocument)
            {
                currentDoc = (ICyDocument)m_currentDoc;
                CyDocRestrictions restrict = m_framework.DocumentManager.GetRestrictions(currentDoc, false);

                // A current document under Debugging restrictions ends ReplaceAll before anything
                // is searched. Only the first document is checked this way.
                if ((restrict & CyDocRestrictions.Debugging) == CyDocRestrictions.Debugging)
                    return CyAutoFwkFindResult.NO_OCURRENCE_FOUND;
            }

            bool needContinue = FinishedWithCurrentLine;
            bool hasMoreLinesToSearch = HaveMoreLinesToSearch;
            while (!m_cancelRequested && (!needContinue || hasMoreLinesToSearch))
            {
                bool gotText = false;
                if (needContinue)
                {
                    gotText = GetNextText();
                }
                if (gotText || !needContinue)
                {
                    //check all the matches in this text
                    if (GetMatchOnCurrentLine(out matchStart, out matchLen))
                    {
                        // Opening the file can swap m_currentDoc for the real document through
                        // ReplaceProxy. A false result skips the whole file rather than just this
                        // line.
                        if (!OpenFileAndContinueSearch())
                        {
                            GoToNextDocument();
                            needContinue = FinishedWithCurrentLine;
                            hasMoreLinesToSearch = HaveMoreLinesToSearch;
                            continue;//this cross file search.
                        }

                        // Every match on the line is counted and replaced here, not just the one
                        // GetMatchOnCurrentLine found, so the current line is rewritten in one
                        // Replace call.
                        MatchCollection matches = m_match.Matches(m_currentText);
                        results += matches.Count;
                        // ReplaceText and FindText lengths are used even for wildcard and regex
                        // searches, so the growth estimate is exact only for plain text. Example:
                        // FindText "ab", ReplaceText "abcd", 3 matches adds 6. Past 1,000,000 the
                        // whole operation stops with RESULT_OVERFLOW, and lines already replaced
                        // stay replaced.
                        sizeChanged += (m_cfg.ReplaceText.Length - m_cfg.FindText.Length) * matches.Count;
                        if (sizeChanged > 1000000)
                        {
                            return CyAutoFwkFindResult.RESULT_OVERFLOW;
                        }
                        // With ReplaceText null this call would throw, so ReplaceAll relies on
                        // ReplaceText being set. In REGEXP mode it already carries $n references,
                        // converted in the constructor.
                        string nextStringForDoc = m_match.Replace(m_currentText, m_cfg.ReplaceText);
                        res = m_currentDoc.Replace(m_currentID, nextStringForDoc);

                        if (res != null)
                        {
                            if (CyErr.Ok == res)
                            {
                                CyErr next;

                                IList<CyDocLoc> locations = new CyVector<CyDocLoc>(m_currentDoc.GetDocLoc(m_currentID, matchStart, matchLen, m_cfg, out next));
                                if (next.IsNotOK)
                                { GoToNextDocument(); needContinue = FinishedWithCurrentLine; hasMoreLinesToSearch = HaveMoreLinesToSearch; continue; }

                                CyDocLoc nextLoc = locations[0];


                                //need to get the column we made it to, which is the
                                //  actual loc from the doc found plus the size change
                                CyDocLoc.ParseTextFileDocLoc(nextLoc, out line, out offset);
                                // This holds the column of the match as the document reports it
                                // after the edit. The result window shows it one-based.
                                int endIncludingReplace = offset;

                                if (m_resultWindow != null)
                                {
                                    m_resultWindow.AddSearchResult(nextLoc.FileName + "(" + line +
                                        "," + (endIncludingReplace + 1) + "):" + FormatSearchContent(nextLoc.HumanReadable),
                                         nextLoc);
                                }

                                //this will force a reload next time we're in this doc, so
                                //   if we just replaced, we won't have to worry about being
                                //   on the line of or not selecting the wrong text
                                m_currentText = null;

                                m_matchingLines++;


                                if (!m_filesWithMatches.Contains(nextLoc.FileName))
                                {
                                    m_filesWithMatches.Add(nextLoc.FileName);
                                    m_matchingFiles++;
                                }

                            }
                            else
                            {
                                // A failed Replace marks the file inaccessible, so
                                // GoToNextDocument writes m_errorDetails next to the file name
                                // before moving on.
                                m_inAccessibleFile = true;
                                m_errorDetails = res.Message;
                                GoToNextDocument();
                                needContinue = FinishedWithCurrentLine;
                                hasMoreLinesToSearch = HaveMoreLinesToSearch;
                                continue;
                            }
                        }

                    }
                }
                needContinue = FinishedWithCurrentLine;
                hasMoreLinesToSearch = HaveMoreLinesToSearch;
            }

            // An internal search returns CANCELED before any summary is written, whatever the
            // counts are.
            if (m_internal)
                return CyAutoFwkFindResult.CANCELED;

            if (m_resultWindow != null)
            {
                if (m_totalFiles == 0)
                {
                    m_resultWindow.NonDocLocWrite(Resource1.NoFilesFound);
                    return CyAutoFwkFindResult.CANCELED; //we're not doing anything modified, so return canceled
                }
                else if (m_totalFiles == 1)
                {
                    m_resultWindow.NonDocLocWrite("Matching lines: " + m_matchingLines);
                }
                else
                {
                    m_resultWindow.NonDocLocWrite(
                        String.Format("Total lines replaced: {0}     Matching files: {1}     Total files searched: {2}",
                          m_matchingLines, m_matchingFiles, m_totalFiles));
                }
            }

            if (m_cancelRequested)
            {
                return CyAutoFwkFindResult.CANCELED;
            }
            else if (m_matchingLines == 0 && m_hadInAccessibleFile)
            {
                return CyAutoFwkFindResult.CANCELED;
            }
            else if (m_matchingLines > 0)
            {
                return CyAutoFwkFindResult.SUCCESS;
            }
            else
            {

                return CyAutoFwkFindResult.NO_OCURRENCE_FOUND;
            }
        }


        public void PrepForDump()
        {
            m_framework.FRManager.IgnoreNextDocOpening = false;
            m_framework.FRManager.IgnoreNextChange = false;
        }

        public Regex pvt_GetMatchRegex()
        {
            string searchtext = null;
            RegexOptions options = RegexOptions.None;

            if (m_cfg.UseType == CyAutoFwkFindReplaceUseType.NORMAL)
            {
                searchtext = Regex.Escape(m_cfg.FindText);
            }
            else if (m_cfg.UseType == CyAutoFwkFindReplaceUseType.WILDCARDS)
            {
                searchtext = m_cfg.FindText;
                searchtext = ReplaceWildCards(searchtext);
            }
            else if (m_cfg.UseType == CyAutoFwkFindReplaceUseType.REGEXP)
            {
                searchtext = RegExTranslator(m_cfg.FindText);
            }
            if (m_cfg.WholeWordEnabled)
            {
                // Whole word adds \b on both sides for every search type. WholeWordVerify depends
                // on these anchors to reject partial words.
                searchtext = @"\b" + searchtext + @"\b";
            }
            if (!m_cfg.MatchCaseEnabled)
            {
                options |= RegexOptions.IgnoreCase;
            }
            if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.UP)
            {
                // Searching up builds the regex with RightToLeft. BookmarkAll forces DOWN and
                // builds it again before scanning.
                options |= RegexOptions.RightToLeft;
            }

            try
            {
                Regex res = new Regex(searchtext, options);
                return res;
            }
            catch (Exception e)
            {
                frs.InvalidExpression(CyApp.CurrentMsgMgr,
                   e.Message);


            }

            // A pattern that will not compile is reported and null is returned. The constructor
            // then marks a non-plain engine invalid.
            return null;
        }
    }
}
