/*
 * Shows find results as read-only monospace rich text in a docked tool window, with each match
 * highlighted. Results may be added from any thread: AddResult appends escaped RTF for one line to
 * a shared builder and records that line's document locations under a lock. A one-second UI timer
 * later wraps the builder between header and trailer RTF captured at construction and loads it
 * into the box. Double-clicking a line looks up its recorded locations and asks the framework to
 * go to them. Clear empties both the text and the line records together.
 */
using System; 
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms; 

using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace
{
    public class CyFindResultsToolWindow : CyToolWindow, ICyFindResultsToolWindow
    {
        public const int MAX_LINE_COUNT = 10000;

        private const int TIMER_INTERVAL = 1000;
        private const string TEST_TEXT = "Needed to generate rtl.";
        private const string TEST_LINE_START = "Needed";
        private const string FILE_FORMAT = "{0}: ";
        private const string FILE_LINE_FORMAT = "{0} - ({1}): ";

        internal CyFindResultsToolWindow(WellaTo framework, CyUniqueID key,  string text)
            : base(framework, key, text)
        {
            m_framework = framework;
			AddHelp("understanding_norleno/framework/Find_Results.htm");
			CyOutputPlugin.GetAppPlugin();
            GlobalDefaultDockInfo = new CyDefaultDockInfo();
            GlobalDefaultDockInfo.State = ActiproSoftware.UIStudio.Dock.ToolWindowState.Docked;
            GlobalDefaultDockInfo.DockedSize = new Size(800, GlobalDefaultDockInfo.DockedSize.Height);
            GlobalDefaultDockInfo.FloatingSize = GlobalDefaultDockInfo.DockedSize;

            m_log = new RichTextBox();
            m_log.Dock = DockStyle.Fill;
            m_log.WordWrap = false;
            m_log.Font = new Font(FontFamily.GenericMonospace, m_log.Font.Size);
            m_log.ReadOnly = true;
            m_log.BackColor = SystemColors.Window;
            m_log.DetectUrls = false;
            m_log.HideSelection = true;
            Controls.Add(m_log);
            // The header and trailer are captured once from this box and reused for every refresh.
            GetRtfPreAndPostText(m_log, out RTF_PRE_TEXT, out RTF_POST_TEXT);
            m_rtf = new StringBuilder();
            m_log.DoubleClick += m_log_DoubleClick;
            m_timer = new Timer();
            m_timer.Interval = TIMER_INTERVAL;
            m_timer.Tick += m_timer_Tick;
        }

        /// <summary>
        /// Determines the RTF text that the rich text box places before and after its content,
        /// with the color and highlight tables needed to mark matches.
        /// </summary>
        private static void GetRtfPreAndPostText(RichTextBox log, out string preText, out string postText)
        {
            log.Clear();
            log.AppendText(TEST_TEXT);
            // Splitting the box's RTF at the sample text leaves the trailer as the last piece.
            string[] substrings = log.Rtf.Split(new string[] { TEST_TEXT }, StringSplitOptions.None);

            postText = substrings[substrings.Length - 1];

            // Colours one character so the header picks up colour-table entries; the header is
            // then everything before "Needed". Mono writes no back colour there and reads no
            // \highlight, so cf1, the match's text colour, is one that shows on the box.
            log.SelectionStart = 7;
            log.SelectionLength = 1;
            log.SelectionBackColor = SystemColors.ActiveCaption;
            log.SelectionColor = SystemColors.ActiveCaption;

            substrings = log.Rtf.Split(new string[] { TEST_LINE_START }, StringSplitOptions.None);
            preText = substrings[0];

            log.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_timer.Stop();
                m_timer.Tick -= m_timer_Tick;
                m_timer.Dispose();

                m_log.DoubleClick -= m_log_DoubleClick;
                m_log.Dispose();
            }
            base.Dispose(disposing);
        }

        #region ICyFindResultsToolWindow Members

        /// <summary>
        /// Text and line records are reset together under the lock so that line indexes stay
        /// aligned; the timer then refreshes the box to empty.
        /// </summary>
        public void Clear()
        {
            lock (m_lock)
            {
                m_rtf = new StringBuilder();
                m_lineData.Clear();
            }
            StartTimer();
        }

        /// <summary>
        /// Refreshes immediately instead of waiting for the timer, marshalling to the UI thread
        /// when called from elsewhere.
        /// </summary>
        public void ForceDisplay(bool scrollToEnd)
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                app.BeginInvoke(new Action<bool>(UpdateDisplay), scrollToEnd);
            }
            else
            {
                UpdateDisplay(scrollToEnd);
            }
        }

        public IEnumerable<string> Lines
        {
            get
            {
                // Off the UI thread, the read is posted and EndInvoke blocks until the UI thread
                // returns the box's lines.
                CyApp app = CyApp.GetCurrentApp();
                if (app.InvokeRequired)
                {
                    IAsyncResult result = app.BeginInvoke(new Func<IEnumerable<string>>(GetLines));
                    return app.EndInvoke(result) as IEnumerable<string>;
                }
                else
                {
                    return GetLines();
                }
            }
        }

        private IEnumerable<string> GetLines()
        {
            return m_log.Lines;
        }

        /// <summary>
        /// Only the first document location is used for the header, but all of them are stored for
        /// navigation. With a header, the match offset shifts by the header's length: file "a.cs"
        /// with readable location "3" gives "a.cs - (3): ", which is 12 characters, so a match at
        /// offset 4 in the text starts at 16.
        /// </summary>
        public void AddResult(string text, int startOffset, int matchLength, IEnumerable<CyDocLoc> docLocs)
        {
            CyDocLoc firstDocLoc = null;
            if (docLocs != null)
            {
                foreach (var docLoc in docLocs) //we only want the first one
                {
                    firstDocLoc = docLoc;
                    break;
                }
            }

            int documentLength = 0; 
            string str = text;
            if (firstDocLoc != null)
            {
                string documentHeader;
                if (string.IsNullOrEmpty(firstDocLoc.HumanReadable))
                {
                    // Without a readable location, non-empty text gets a "name: " prefix, while
                    // empty text shows just the file name.
                    documentHeader = string.IsNullOrEmpty(text) ? firstDocLoc.FileName : string.Format(FILE_FORMAT, firstDocLoc.FileName);
                }
                else
                {
                    documentHeader = string.Format(FILE_LINE_FORMAT, firstDocLoc.FileName, firstDocLoc.HumanReadable);
                }
                documentLength = documentHeader.Length;

                str = documentHeader + text;
            }

            lock (m_lock)
            {
                var currentLineData = new CyLineData(docLocs, startOffset + documentLength, matchLength);
                if (currentLineData.MatchLength > 0)
                {
                    // The text before, inside and after the match is escaped separately, so the
                    // offsets refer to unescaped characters. The match is wrapped in colour-table
                    // entry 1 and highlight 2, then both are reset to 0.
                    string first = str.Substring(0, currentLineData.MatchOffset);
                    first = GetRtfUnicodeEscapedString(first);
                    string matchString = str.Substring(currentLineData.MatchOffset, currentLineData.MatchLength);
                    matchString = GetRtfUnicodeEscapedString(matchString);
                    int matchEndOffset = currentLineData.MatchOffset + currentLineData.MatchLength;
                    string end = str.Substring(matchEndOffset, str.Length - matchEndOffset);
                    end = GetRtfUnicodeEscapedString(end);
                    m_rtf.Append(first);
                    m_rtf.Append("\\cf1\\highlight2 ").Append(matchString);
                    m_rtf.Append("\\cf0\\highlight0 ").Append(end).AppendLine("\\par ");
                }
                else
                {
                    m_rtf.Append(GetRtfUnicodeEscapedString(str)).AppendLine("\\par ");
                }
                // One record is added per call, matching the one paragraph appended, so a record's
                // index equals the line number that double-click reads.
                m_lineData.Add(currentLineData);
            }
            // Starting the timer instead of redrawing gathers many additions into one refresh.
            StartTimer();
        }

        /// <summary>
        /// The dashed underline has the same length as the header text.
        /// </summary>
        public void AddHeaderInfo(string info)
        {
            AddResult(info, 0, 0, null);
            string dashes = new string('-', info.Length);
            AddResult(dashes, 0, 0, null);
        }

        public void AddText(string text)
        {
            AddResult(text, 0, 0, null);
        }
        #endregion

        #region Events

        private void m_log_DoubleClick(object sender, EventArgs e)
        {
            // The line under the caret indexes the line records. A line past the recorded ones, or
            // one without locations, does nothing.
            int logLine = m_log.GetLineFromCharIndex(m_log.SelectionStart);
            IEnumerable<CyDocLoc> docLocs = null;
            lock (m_lock) 
            {
                if (logLine < m_lineData.Count)
                {
                    docLocs = m_lineData[logLine].DocLocs;
                }
            }
            if (docLocs != null) 
            {
               m_framework.DocLocMgr.GoTo(docLocs);
            }
        }
        #endregion

        private void m_timer_Tick(object sender, EventArgs e)
        {
            UpdateDisplay(false);
        }

        /// <summary>
        /// The timer is stopped first so a forced refresh and a pending tick do not both redraw.
        /// The box is reassigned only when its RTF differs from the rebuilt text.
        /// </summary>
        private void UpdateDisplay(bool scrollToEnd)
        {
            StopTimer();
            lock (m_lock)
            {
                string text = m_rtf.ToString();
                string rtlText = RTF_PRE_TEXT + text + RTF_POST_TEXT;
                if (m_log.Rtf != rtlText)
                {
                    m_log.Rtf = rtlText;
                }
                if (scrollToEnd) 
                {
                    m_log.Select(m_log.Text.Length, 0);
                    m_log.ScrollToCaret();
                }
            }
        }

        private static string GetRtfUnicodeEscapedString(string text)
        {
            var sb = new StringBuilder();
            foreach (char c in text)
            {
                switch (c)
                {
                    case '\\':
                    case '{':
                    case '}':
                        sb.Append(@"\" + c);
                        break;
                    default:
                        if (c <= 0x7f)
                        {
                            sb.Append(c);
                        }
                        else
                        {
                            sb.Append(@"\u" + (Int32)c + "?");
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Per-line record of where the line points and where its match sits, with the offset
        /// counted from the start of the displayed line, including the header.
        /// </summary>
        private class CyLineData
        {
            public CyLineData(IEnumerable<CyDocLoc> docLocs, int matchOffset, int matchLength)
            {
                DocLocs = docLocs;
                MatchOffset = matchOffset;
                MatchLength = matchLength;
            }

            public readonly IEnumerable<CyDocLoc> DocLocs;
            public readonly int MatchOffset;
            public readonly int MatchLength;
        }

        private void StopTimer()
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                app.BeginInvoke(new Action(StopTimer));
            }
            else
            {
                m_timer.Stop();
            }
        }

        /// <summary>
        /// Timer calls are posted to the UI thread because callers may be on other threads, while
        /// the WinForms timer belongs to the UI thread.
        /// </summary>
        private void StartTimer()
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                app.BeginInvoke(new Action(StartTimer));
            }
            else
            {
                m_timer.Start();
            }
        }
        private readonly string RTF_PRE_TEXT;
        private readonly string RTF_POST_TEXT;

        private StringBuilder m_rtf;
        private readonly object m_lock = new object();
        private List<CyLineData> m_lineData = new List<CyLineData>();
        private readonly RichTextBox m_log;
        private readonly WellaTo m_framework;
        private Timer m_timer;
    }
}
