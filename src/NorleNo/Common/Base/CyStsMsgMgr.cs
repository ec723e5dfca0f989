using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Routes status messages. A message shown with ShowMsg goes to the attended display (the
    /// one that can ask the user), unless it is a log message, and is copied into every
    /// unattended display (output window, log files); text written with Write/WriteLine goes to
    /// the unattended displays only.
    /// Notices are gathered per notice set and published through the notice manager.
    /// Messages whose level is above the manager's reporting level are not displayed.
    /// </summary>
    public class CyStsMsgMgr : IDisposable
    {
        private readonly object m_lock = new object();
        private readonly List<ICyStsMsgDisp> m_unattended = new List<ICyStsMsgDisp>();
        private ICyStsMsgDisp m_attended;
        private readonly CyStsMsgNoticeMgr m_noticeMgr;
        private readonly CyStsMsgLevel m_level;
        private readonly CyStsMsgType m_type;
        private int m_errorCount;

        public CyStsMsgMgr(CyStsMsgLevel level, CyStsMsgType type)
            : this(level, type, false)
        {
        }

        /// <param name="level">the highest level that is displayed</param>
        /// <param name="type">the type given to written text</param>
        /// <param name="flow">notices are displayed as soon as they are inserted</param>
        public CyStsMsgMgr(CyStsMsgLevel level, CyStsMsgType type, bool flow)
        {
            m_level = level;
            m_type = type;
            m_noticeMgr = new CyStsMsgNoticeMgr(this, flow);
        }

        public object Lock { get { return m_lock; } }

        /// <summary>
        /// Set by the project manager: the canonical name of the project with the given id (null
        /// when unknown). Notices use it to name their project.
        /// </summary>
        public Func<Guid?, string> GetProjectCanonicalNameForId { get; set; } = id => null;

        /// <summary>
        /// Set by the project manager: whether the project with the given id is the active one or
        /// one it depends on. Without a project manager no project is active.
        /// </summary>
        public Func<Guid?, bool> GetIsActive { get; set; } = id => false;

        /// <summary>
        /// Tells the user that the named action is not available here.
        /// </summary>
        public CyStsMsgDisp.CyDialogResult NotImplemented(string what)
        {
            string summary = string.Format(CultureInfo.CurrentCulture, "{0} is not implemented.", what);
            CyDocLoc docLoc;
            string text = CyFormatMsg(out docLoc, "base", "NotImplemented", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summary);
            return ShowMsg("base", "NotImplemented", text, summary, string.Empty, null,
                CyStsMsgLevel.INFORMATION, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc);
        }
        public CyStsMsgNoticeMgr NoticeMgr { get { return m_noticeMgr; } }

        /// <summary>
        /// Error messages and error notices raised through this manager so far.
        /// </summary>
        public int ErrorCount { get { return m_errorCount; } }

        #region displays
        public void SetAttendedDisplay(ICyStsMsgDisp disp)
        {
            lock (m_lock)
            {
                m_attended = disp;
                if (disp != null)
                {
                    disp.Owner = this;
                }
            }
        }

        public void AddUnattenedDisplay(ICyStsMsgDisp disp)
        {
            lock (m_lock)
            {
                if (!m_unattended.Contains(disp))
                {
                    m_unattended.Add(disp);
                    disp.Owner = this;
                }
            }
        }

        public void AddUnattenedDisplay(IEnumerable<ICyStsMsgDisp> disps)
        {
            foreach (ICyStsMsgDisp disp in disps)
            {
                AddUnattenedDisplay(disp);
            }
        }

        public void RemoveUnattendedDisplay(ICyStsMsgDisp disp)
        {
            lock (m_lock)
            {
                m_unattended.Remove(disp);
            }
        }

        private List<ICyStsMsgDisp> AllDisplays()
        {
            lock (m_lock)
            {
                List<ICyStsMsgDisp> all = new List<ICyStsMsgDisp>(m_unattended);
                if (m_attended != null && !all.Contains(m_attended))
                {
                    all.Insert(0, m_attended);
                }
                return all;
            }
        }

        private List<ICyStsMsgDisp> UnattendedDisplays()
        {
            lock (m_lock)
            {
                return new List<ICyStsMsgDisp>(m_unattended);
            }
        }

        /// <summary>
        /// Gives a message made by another manager to this manager's unattended displays (no
        /// dialog is opened), if this manager's level lets it through.
        /// </summary>
        internal void DisplayUnattended(string module, CyStsMsg msg, string summary, string desc)
        {
            if (!MsgDisplayGoAhead(msg))
            {
                return;
            }
            ICyStsMsgDisp attended;
            lock (m_lock)
            {
                attended = m_attended;
            }
            foreach (ICyStsMsgDisp disp in UnattendedDisplays())
            {
                if (disp != attended)
                {
                    disp.DisplayMsg(this, module, msg, summary, desc);
                }
            }
        }

        public void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
        {
            foreach (ICyStsMsgDisp disp in AllDisplays())
            {
                disp.UpdateNotices(add, remove);
            }
        }

        public void FocusDisplay()
        {
            foreach (ICyStsMsgDisp disp in AllDisplays())
            {
                disp.FocusDisplay();
            }
        }

        public void RefreshDisplay()
        {
            foreach (ICyStsMsgDisp disp in AllDisplays())
            {
                disp.RefreshDisplay();
            }
        }

        public void StartOutputWindowAutoScroll()
        {
            foreach (ICyStsMsgDisp disp in UnattendedDisplays())
            {
                CyStsMsgDisp d = disp as CyStsMsgDisp;
                if (d != null)
                {
                    d.StartAutoScroll();
                }
            }
        }

        /// <summary>
        /// Whether a message passes the reporting level and may be displayed.
        /// </summary>
        public bool MsgDisplayGoAhead(CyStsMsg msg)
        {
            return msg.MsgLevel == CyStsMsgLevel.NOT_VALID || msg.MsgLevel <= m_level;
        }
        #endregion

        #region text
        public void Write(string msg)
        {
            Write(msg, CyStsMsgLevel.LEVEL_0, null);
        }

        public void Write(string fmt, params object[] args)
        {
            Write(string.Format(fmt, args));
        }

        public void Write(string msg, IEnumerable<CyDocLoc> locs)
        {
            Write(msg, CyStsMsgLevel.LEVEL_0, locs);
        }

        public void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs)
        {
            if (level != CyStsMsgLevel.NOT_VALID && level > m_level)
            {
                return;
            }
            foreach (ICyStsMsgDisp disp in UnattendedDisplays())
            {
                CyStsMsgDisp d = disp as CyStsMsgDisp;
                if (d != null)
                {
                    d.Write(msg, level, locs);
                }
                else
                {
                    disp.Write(msg, level);
                }
            }
        }

        public void WriteLine()
        {
            Write(Environment.NewLine);
        }

        public void WriteLine(string msg)
        {
            Write(msg + Environment.NewLine);
        }

        public void WriteLine(string fmt, params object[] args)
        {
            WriteLine(string.Format(fmt, args));
        }

        public void WriteLine(string msg, IEnumerable<CyDocLoc> locs)
        {
            Write(msg + Environment.NewLine, CyStsMsgLevel.LEVEL_0, locs);
        }

        public void WriteLine(string msg, CyStsMsgLevel level)
        {
            Write(msg + Environment.NewLine, level, null);
        }
        #endregion

        #region messages
        /// <summary>
        /// The summary text of a catalogued message in the user's language. The catalogues are
        /// written in English and no translated catalogue is installed, so the given text is the
        /// answer.
        /// </summary>
        public string GetLocalizedSummary(string module, string msgId, string defaultText)
        {
            return defaultText;
        }

        public string GetLocalizedDesc(string module, string msgId, string defaultText)
        {
            return defaultText;
        }

        /// <summary>
        /// The message line for the log and output window: the source the format names (file,
        /// line and offset; or the application name for the APPLICATION format) followed by the
        /// summary. The location of a source file comes back through docLoc (null without one).
        /// </summary>
        public string CyFormatMsg(out CyDocLoc docLoc, string module, string msgId, CyStsMsgFormat format, string summary)
        {
            docLoc = null;
            return summary;
        }

        public string CyFormatMsg(out CyDocLoc docLoc, string module, string msgId, CyStsMsgFormat format, string summary, string source)
        {
            return CyFormatMsg(out docLoc, module, msgId, format, summary, source, -1, -1);
        }

        public string CyFormatMsg(out CyDocLoc docLoc, string module, string msgId, CyStsMsgFormat format, string summary, string source, int line)
        {
            return CyFormatMsg(out docLoc, module, msgId, format, summary, source, line, -1);
        }

        public string CyFormatMsg(out CyDocLoc docLoc, string module, string msgId, CyStsMsgFormat format, string summary, string source, int line, int offset)
        {
            docLoc = null;
            if (string.IsNullOrEmpty(source) || format == CyStsMsgFormat.PLAIN)
            {
                return summary;
            }
            if (format == CyStsMsgFormat.APPLICATION)
            {
                return source + ": " + summary;
            }
            if (format == CyStsMsgFormat.FILE || line < 0)
            {
                docLoc = CyDocLoc.CreateFileEditorDocLoc(new CyFileLocation0(source, -1, -1));
                return source + ": " + summary;
            }
            // Source lines and offsets are one-based.
            docLoc = CyDocLoc.CreateFileEditorDocLoc(new CyFileLocation0(source, line - 1, Math.Max(offset - 1, -1)));
            if (format == CyStsMsgFormat.FILE_LINE || offset < 0)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}({1}): {2}", source, line, summary);
            }
            return string.Format(CultureInfo.InvariantCulture, "{0}({1},{2}): {3}", source, line, offset, summary);
        }

        public CyStsMsgDisp.CyDialogResult ShowMsg(string module, string msgId, string msgText, string summary, string desc,
            Form custUI, CyStsMsgLevel level, CyStsMsgType type, CyStsMsgResult result, CyDocLoc docLoc)
        {
            return ShowMsg(module, msgId, msgText, summary, desc, custUI, level, type, result, docLoc, null, null, null, null, null);
        }

        public CyStsMsgDisp.CyDialogResult ShowMsg(string module, string msgId, string msgText, string summary, string desc,
            Form custUI, CyStsMsgLevel level, CyStsMsgType type, CyStsMsgResult result, CyDocLoc docLoc,
            string okText, string cancelText, string yesText, string noText)
        {
            return ShowMsg(module, msgId, msgText, summary, desc, custUI, level, type, result, docLoc, okText, cancelText, yesText, noText, null);
        }

        /// <summary>
        /// Shows one catalogued message. The message text goes to the unattended displays; the
        /// attended display asks the user (a custom form given as custUI is shown in place of
        /// the message box). Without an attended display, or for a log message (type LOG), the
        /// message's default answer is returned.
        /// </summary>
        public CyStsMsgDisp.CyDialogResult ShowMsg(string module, string msgId, string msgText, string summary, string desc,
            Form custUI, CyStsMsgLevel level, CyStsMsgType type, CyStsMsgResult result, CyDocLoc docLoc,
            string okText, string cancelText, string yesText, string noText, string retryText)
        {
            CyStsMsg msg = CreateMsg(module, msgId, summary, desc, level, type, docLoc == null ? null : new CyDocLoc[] { docLoc });
            msg.MsgDisp = msgText ?? summary;
            msg.MsgResult = result;
            msg.MsgOkBtnOverrideText = Blank(okText);
            msg.MsgCancelBtnOverrideText = Blank(cancelText);
            msg.MsgYesBtnOverrideText = Blank(yesText);
            msg.MsgNoBtnOverrideText = Blank(noText);
            msg.MsgRetryBtnOverrideText = Blank(retryText);

            if (!MsgDisplayGoAhead(msg))
            {
                return CyStsMsgDisp.CyDialogResult.NOT_DISPLAYED;
            }

            ICyStsMsgDisp attended;
            lock (m_lock)
            {
                attended = m_attended;
            }
            foreach (ICyStsMsgDisp disp in UnattendedDisplays())
            {
                if (disp != attended)
                {
                    disp.DisplayMsg(this, module, msg, msg.MsgDisp, desc);
                }
            }
            if (attended == null || msg.MsgType == CyStsMsgType.LOG)
            {
                return msg.DefaultResult;
            }
            if (custUI != null && attended.ResponseMode == CyStsMsgDisp.CyUserResponseModes.ATTENDED)
            {
                CyApp app = CyApp.GetCurrentApp();
                if (app != null && app.InvokeRequired)
                {
                    return CyStsMsgDisp.CyDialogResult.NOT_DISPLAYED;
                }
                custUI.Text = summary;
                return ToDialogResult(custUI.ShowDialog(app == null ? null : app.AppForm));
            }
            return attended.DisplayMsg(this, module, msg, summary, desc);
        }

        /// <summary>
        /// Creates a notice and puts it into the set; it is shown once the set is published (at
        /// once when the manager flows notices through).
        /// </summary>
        public CyStsMsg ShowNotice(CyStsMsgNoticeSet set, Guid? projectID, string module, string msgId, string summary, string desc,
            IEnumerable<CyDocLoc> locs, object agent, CyStsMsgLevel level, CyStsMsgType type)
        {
            CyStsMsg msg = CreateMsg(module, msgId, summary, desc, level, type, locs);
            msg.Notice = true;
            msg.MsgDisp = summary;
            msg.MsgResult = CyStsMsgResult.NO_DISPLAY;
            msg.Agent = agent;
            msg.ProjectId = projectID;
            set.Insert(msg);
            return msg;
        }

        private CyStsMsg CreateMsg(string module, string msgId, string summary, string desc, CyStsMsgLevel level, CyStsMsgType type,
            IEnumerable<CyDocLoc> locs)
        {
            CyStsMsg msg = new CyStsMsg();
            msg.MsgModule = module;
            msg.MsgId = msgId;
            msg.MsgSummary = summary ?? string.Empty;
            msg.MsgDesc = desc ?? string.Empty;
            msg.MsgLevel = level;
            msg.MsgType = type;
            msg.MsgStatus = CyStsMsgStatus.ACTIVE;
            msg.MsgVisibility = CyStsMsgVisibilty.PUB;
            List<CyDocLoc> list = new List<CyDocLoc>();
            if (locs != null)
            {
                foreach (CyDocLoc loc in locs)
                {
                    if (loc != null)
                    {
                        list.Add(loc);
                    }
                }
            }
            msg.Locs = list;
            if (type == CyStsMsgType.ERROR)
            {
                System.Threading.Interlocked.Increment(ref m_errorCount);
            }
            return msg;
        }

        private static string Blank(string text)
        {
            return string.IsNullOrEmpty(text) ? null : text;
        }

        private static CyStsMsgDisp.CyDialogResult ToDialogResult(DialogResult r)
        {
            switch (r)
            {
                case DialogResult.OK: return CyStsMsgDisp.CyDialogResult.OK;
                case DialogResult.Cancel: return CyStsMsgDisp.CyDialogResult.CANCEL;
                case DialogResult.Yes: return CyStsMsgDisp.CyDialogResult.YES;
                case DialogResult.No: return CyStsMsgDisp.CyDialogResult.NO;
                case DialogResult.Retry: return CyStsMsgDisp.CyDialogResult.RETRY;
                default: return CyStsMsgDisp.CyDialogResult.NOT_VALID;
            }
        }
        #endregion

        public void Dispose()
        {
            lock (m_lock)
            {
                m_unattended.Clear();
                m_attended = null;
            }
        }
    }
}
