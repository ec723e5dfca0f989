/*
 * Turns each display call into plain text on one TextWriter. A message becomes one line made of
 * its localized type and its summary, an added notice becomes its PrettyNotice line, and written
 * text passes through unchanged. Messages and notices marked NoLog are skipped, and every message
 * returns its DefaultResult.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Unattended display that copies messages and written text into a log writer. The writer
    /// belongs to the caller; disposing the display only flushes it.
    /// </summary>
    public class CyStsMsgDispLogFile : CyStsMsgDisp, IDisposable
    {
        private readonly TextWriter m_writer;

        public CyStsMsgDispLogFile(TextWriter writer)
        {
            m_writer = writer;
            // Unattended, so this display never asks the user anything.
            ResponseMode = CyUserResponseModes.UNATTENDED;
        }

        public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
        {
            if (!msg.NoLog)
            {
                m_writer.WriteLine(CyStsMsg.GetLocalizedType(msg.MsgType) + ": " + msgSummary);
            }
            return msg.DefaultResult;
        }

        public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
        {
            // A null add list writes nothing; remove is never read, so lines already in the log
            // are not taken back.
            if (add == null)
            {
                return;
            }
            foreach (CyStsMsg n in add)
            {
                if (!n.NoLog)
                {
                    m_writer.WriteLine(n.PrettyNotice);
                }
            }
        }

        public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs)
        {
            // Write rather than WriteLine, because callers such as CyStsMsgMgr.WriteLine add the
            // newline themselves; level and locations are dropped.
            m_writer.Write(msg);
        }

        public override IEnumerable<ICyStsMsgDisp> Displays
        {
            // A new empty list on each call: this display holds no other displays.
            get { return new List<ICyStsMsgDisp>(); }
        }

        public void Dispose()
        {
            m_writer.Flush();
        }
    }
}
