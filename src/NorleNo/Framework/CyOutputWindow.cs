/*
 * Output window support: a word-break finder that treats runs of non-whitespace as words, and a
 * pane that shows colored, read-only log text. Each line written to the pane is colored by an
 * explicit message type or by the first regex that matches it; lines written with document
 * locations are bold, and their line numbers are stored in a CyDocLocMap. Writes, Clear and
 * StartAutoScroll move themselves onto the app's UI thread with BeginInvoke, so calls from worker
 * threads return before the text changes. When the line count reaches 110% of the maximum the
 * oldest lines are cut and the map keys are shifted to match. CyStsMsgDispOutputLog connects the
 * status message system to one pane, filtering plain writes by level.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using ActiproSoftware.SyntaxEditor;
using System.Drawing;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Framework
{
    /// <summary>
    /// This class is intended to expose langauge words as a sets of characters.
    /// Language characters are words that are separated by spaces
    /// </summary>
    public class CyLineBreakFinder : IWordBreakFinder
    {
        /// <summary>
        /// Returns the index of the first whitespace at or after startOffset, or the document
        /// length; for "ab cd" from 0 this is 2.
        /// </summary>
        public int FindCurrentWordEnd(Document document, int startOffset)
        {
            for (int i = startOffset; i < document.Length; ++i)
            {
                if (Char.IsWhiteSpace(document[i]))
                    return i;
            }

            return document.Length;
        }

        /// <summary>
        /// Scans backward from the character before startOffset; for "ab cd" from 4 the space at 2
        /// is found and 3 is returned, and with no whitespace the word starts at 0.
        /// </summary>
        public int FindCurrentWordStart(Document document, int startOffset)
        {
            for (int i = startOffset - 1; i >= 0; --i)
            {
                if (Char.IsWhiteSpace(document[i]))
                    return i + 1;
            }

            return 0;
        }

        /// <summary>
        /// Skips one character past the current word end, then looks for the next non-whitespace;
        /// for "ab  cd" from 0, the end is 2, the scan starts at 3 and returns 4.
        /// </summary>
        public int FindNextWordStart(Document document, int startOffset)
        {
            var curEnd = FindCurrentWordEnd(document, startOffset) + 1;
            for (int i = curEnd; i < document.Length; ++i)
            {
                if (!Char.IsWhiteSpace(document[i]))
                    return i;
            }

            return document.Length;
        }

        /// <summary>
        /// For "ab cd" from 4, the current word starts at 3; the scan starts at 2 (the space),
        /// finds 'b' at 1 and returns the start of that word, 0.
        /// </summary>
        public int FindPreviousWordStart(Document document, int startOffset)
        {
            var curStart = FindCurrentWordStart(document, startOffset) - 1;
            for (int i = curStart; i > 0; --i)
            {
                if (!Char.IsWhiteSpace(document[i]))
                    return FindCurrentWordStart(document, i);
            }

            return 0;
        }
    }

    public class CyOutputWindowPane : IDisposable
    {
        #region Local Members

        private string m_category;
        private CyRichTextBox m_box;
        /// <summary>
        /// Line limit used for trimming; trimming is off when it is 0 or less.
        /// </summary>
        private int m_maxLineCount;
        private CyDocLocMap m_map;
        private readonly Font m_font;
        private readonly Font m_clickableFont;

        /// <summary>
        /// Checked in list order and the first match decides the type, so expressions added later
        /// have lower priority than the built-in three.
        /// </summary>
        private List<Tuple<Regex, CyStsMsgType>> m_msgTypeRegExs; 

        #endregion

        #region Interface

        public string Category 
        {
            get { return m_category; }
        }

        public RichTextBox Pane
        {
            get { return m_box; }
        }

        /// <summary>
        /// Gives the document locations stored for a pane line, or null when the line has none.
        /// </summary>
        public IEnumerable<CyDocLoc> this[int idx]
        {
            get { return m_map[idx]; }
        }

        public int MaxLineCount
        {
            get { return m_maxLineCount; }
            set { m_maxLineCount = value; }
        }

        #endregion


        public CyOutputWindowPane(string category)
        {
            m_category = category;
            m_box = new CyRichTextBox();
            m_box.HideSelection = false;

            using (var editor = new SyntaxEditor())
            {
                m_font = editor.Font;
                // Lines with document locations use this bold copy of the editor font so they look
                // clickable.
                m_clickableFont = new Font(m_font, FontStyle.Bold);
            }

            m_box.Dock = DockStyle.Fill;
            m_box.WordWrap = false;
            m_box.Font = m_font;
            m_box.BackColor = Color.White;
            m_box.ReadOnly = true;


            // Each pattern needs the keyword followed by a colon part or by bracketed text, and
            // matches anywhere in the line: "warning C4996: x" matches because " C4996" fits the
            // optional part before the colon.
            m_msgTypeRegExs = new List<Tuple<Regex, CyStsMsgType>> {
                // This is the typical format for GCC 4.x
                Tuple.Create(new Regex("(" + "Error" + "|" + "ERROR" + "|" + "error" + "|" + Resource1.error + ")" + "((((-|\\s)+.[0-9]+)?:.+)|(\\[.+\\]))", RegexOptions.Compiled), CyStsMsgType.Error),
                Tuple.Create(new Regex("(" + "Warning" + "|" + "WARNING" + "|" + "warning" + "|" + Resource1.warning + ")" + "((((-|\\s)+.[0-9]+)?:.+)|(\\[.+\\]))", RegexOptions.Compiled), CyStsMsgType.Warning),
                Tuple.Create(new Regex("(" + "Note" + "|" + "NOTE" + "|" + "note" + "|" + Resource1.info + ")" + "((((-|\\s)+.[0-9]+)?:.+)|(\\[.+\\]))", RegexOptions.Compiled), CyStsMsgType.Info)
            };

            m_map = new CyDocLocMap();

            m_maxLineCount = 10000;
        }

        #region Methods

        /// <summary>
        /// Used to write from an output thread
        /// </summary>
        /// <param name="text"></param>
        /// <param name="locs">Can be null</param>
        /// <param name="msgType"> </param>
        public void WriteMethod(string text, IEnumerable<CyDocLoc> locs, CyStsMsgType msgType)
        {
            // The caller gives the type, so no regex is run and the color comes straight from it.
            _WriteMethod(text, locs, GetTextColorFromType(msgType));
        }

        /// <summary>Writes one line; its type is guessed from the text.</summary>
        public void WriteLine(string text, CyStsMsgLevel level)
        {
            // Passes no locations, so the line is neither bold nor mapped and its color comes from
            // the regex guess.
            WriteMethod(text, null);
        }

        public void WriteMethod(string text, IEnumerable<CyDocLoc> locs)
        {
            _WriteMethod(text, locs, GetTextColorFromType(GetType(text)));
        }

        private void _WriteMethod(string text, IEnumerable<CyDocLoc> locs, Color textColor)
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                // Queues the same call on the UI thread and returns at once; the text appears
                // later.
                app.BeginInvoke(new Action<string, IEnumerable<CyDocLoc>, Color>(_WriteMethod), new object[] { text, locs, textColor });
                return;
            }

            // just incase
            if (m_box.IsDisposed || m_box == null)
            {
                return;
            }

            // Null becomes an empty list, so Count can be tested below without a null check.
            var locsList = locs == null ? new List<CyDocLoc>() : new List<CyDocLoc>(locs);

            // Trailing whitespace, including a caller's own newline, is removed, so each call adds
            // exactly one line break.
            string trimmed = text.TrimEnd();

            // Get last line location for mapping
            int lastLine = m_box.GetLineFromCharIndex(m_box.TextLength);

            m_box.AppendText(trimmed + Environment.NewLine, textColor, locsList.Count > 0 ? m_clickableFont : m_box.Font);

            if (locsList.Count > 0)
            {
                // Add mapping from line to CyDocLoc if one was passed in
                int curEnd = m_box.GetLineFromCharIndex(m_box.TextLength);
                for (int i = lastLine; i < curEnd; ++i)
                    m_map.Add(i, locsList);
            }

            // if we go too much over the max lines
            // I use 10% as a percentage of the total lines to go over
            // this way we don't try to remove the first 1 line everytime the 
            // total number of lines goes over the max
            // '10%' can be changed in the future if necessary
            if (m_box.Lines.Length >= (int)(m_maxLineCount * 1.1) && m_maxLineCount > 0)
            {
                // With the default 10000 limit, nothing is cut until there are 11000 lines; then
                // 1000 are removed, bringing the count back to 10000.
                int numToRemove = m_box.Lines.Length - m_maxLineCount;

                int removeEnd = m_box.GetFirstCharIndexFromLine(numToRemove);
                // The box is writable only while the old text is deleted and goes back to
                // read-only right after.
                m_box.ReadOnly = false;
                m_box.Select(0, removeEnd);
                m_box.SelectedText = String.Empty;
                m_box.ReadOnly = true;
                m_map.Chop(numToRemove);
            }
        }

        /// <summary>
        /// Added after all existing expressions, so it is consulted only when none of them match.
        /// </summary>
        public void AddLanguageExpression(Regex reg, CyStsMsgType type)
        {
            // add at the end
            m_msgTypeRegExs.Add(Tuple.Create(reg, type));
        }

        /// <summary>
        /// Loops through msg types in the order they were added,
        /// the first one that succeedes in matching gets returned
        /// or none is found and CyStsMsgType.None is returned
        /// </summary>
        private CyStsMsgType GetType(string text)
        {
            foreach (var expr in m_msgTypeRegExs)
            {
                var reg = expr.Item1;
                var type = expr.Item2;
                // "error: warning" returns Error because the Error pattern comes first.
                if (reg.IsMatch(text)) return type;
            }

            return CyStsMsgType.None;
        }

        /// <summary>
        /// Unknown values fall back to black, like None.
        /// </summary>
        private static Color GetTextColorFromType(CyStsMsgType msgType)
        {
            switch (msgType)
            {
                case CyStsMsgType.Error:
                    return Color.Red;

                case CyStsMsgType.Warning:
                    return Color.Blue;

                case CyStsMsgType.Info:
                    return Color.Green;

                case CyStsMsgType.None:
                    return Color.Black;

                default:
                    return Color.Black;
            }
        }

        public void Clear()
        {
            // Clear can be invoked from an output thread, thus need to marshall calls
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                // Runs Clear again later on the UI thread, so the text and map change there.
                app.BeginInvoke(new MethodInvoker(Clear));
                return;
            }

            // The map is replaced together with the text so old line numbers cannot link to new
            // lines. A selection is dropped first: Mono's box reads it over the old lines while it
            // lays out the emptied text (scroll bar change), and threw.
            Pane.SelectionLength = 0;
            Pane.Text = String.Empty;
            m_map = new CyDocLocMap();
        }

        public void StartAutoScroll()
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                app.BeginInvoke(new MethodInvoker(StartAutoScroll));
                return;
            }

            // Puts the caret after the last character of the current text.
            m_box.SelectionStart = m_box.TextLength;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The box and both fonts are disposed only on an explicit Dispose; the pane has no
        /// finalizer.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                m_box.Dispose();
                m_clickableFont.Dispose();
                m_font.Dispose();
            }
        }

        #endregion
        #endregion
    }

    /// <summary>
    /// Message display that writes to one output pane and hands back each message's default result,
    /// so it never waits for the user.
    /// </summary>
    public class CyStsMsgDispOutputLog : CyStsMsgDisp, IDisposable
    {
        #region Members

        private readonly CyOutputWindowPane m_log;
        private readonly CyStsMsgLevel m_level;

        #endregion

        #region Interface

        public CyOutputWindowPane Log
        { get { return m_log; } }

        public CyStsMsgLevel Level
        { get { return m_level; } }

        #endregion

        public CyStsMsgDispOutputLog(CyOutputWindowPane log)
            : this(log, CyStsMsgLevel.Norm)
        { }

        public CyStsMsgDispOutputLog(CyOutputWindowPane log, CyStsMsgLevel level)
        {
            m_log = log;
            m_level = level;
        }

        #region Methods

        public override void StartAutoScroll()
        {
            m_log.StartAutoScroll();
        }

        public override CyStsMsgDisp.CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
        {
            // Passes the message's own type, so the color follows the type instead of a regex
            // guess; the trailing newline is removed by the pane.
            m_log.WriteMethod(CyStsMsg.GetLocalizedType(msg.MsgType) + ": " + msgSummary + Environment.NewLine, null, msg.MsgType);

            return msg.DefaultResult;
        }

        public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
        { }

        public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs)
        {
            // Writes only messages whose level is at or below the configured one under the enum's
            // order; the default is Norm.
            if (level <= m_level)
                m_log.WriteMethod(msg, locs);
        }

        public override IEnumerable<ICyStsMsgDisp> Displays
        {
            // Has no child displays and returns a new empty list on each call.
            get { return new List<ICyStsMsgDisp>(); }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing this display also disposes the pane it was given, so the pane should not be
        /// shared with anything that outlives it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_log.Dispose();
            }
        }

        ~CyStsMsgDispOutputLog()
        {
            // The finalizer path leaves the pane alone, because it may already have been
            // collected.
            Dispose(false);
        }

        #endregion
        #endregion
    }

    /// <summary>
    /// Maps pane line numbers to the document locations written on those lines.
    /// </summary>
    internal class CyDocLocMap
    {
        private CyDictionary<int, List<CyDocLoc>> m_map;

        /// <summary>
        /// Returns null, not an empty sequence, when a line has no entry.
        /// </summary>
        public IEnumerable<CyDocLoc> this[int idx]
        {
            get
            {
                List<CyDocLoc> locsL;
                var found = m_map.TryGetValue(idx, out locsL);

                if (!found)
                    locsL = null;

                return locsL;
            }
        }

        public CyDocLocMap()
        {
            m_map = new CyDictionary<int, List<CyDocLoc>>();
        }

        /// <summary>
        /// Stores its own copy of the locations; any exception from copying or adding, such as a
        /// null sequence, comes back as a CyErr and is not thrown.
        /// </summary>
        public CyErr Add(int line, IEnumerable<CyDocLoc> locs)
        {
            try
            {
                m_map.Add(line, new List<CyDocLoc>(locs));
            }
            catch (Exception ex)
            {
                return new CyErr(ex);
            }

            return CyErr.Ok;
        }

        public void Chop(int line)
        {
            var newMap = new CyDictionary<int, List<CyDocLoc>>();
            foreach (var d in m_map)
            {
                if (d.Key >= line)
                    newMap.Add(d.Key - line, d.Value);
            }
            m_map = newMap;
        }

    }
}
