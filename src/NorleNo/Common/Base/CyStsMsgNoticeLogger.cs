using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Unattended display that writes the notices added to a message manager as text lines into
    /// an output manager (often the same manager, so its other displays show them). Messages and
    /// plain text are left to the other displays; text written here is ignored, so writing to
    /// the manager that feeds this display can't loop.
    /// </summary>
    public class CyStsMsgNoticeLogger : CyStsMsgDisp
    {
        private readonly CyStsMsgMgr m_output;

        public CyStsMsgNoticeLogger(CyStsMsgMgr output)
        {
            m_output = output;
            ResponseMode = CyUserResponseModes.UNATTENDED;
        }

        /// <summary>Where the notice lines go.</summary>
        protected CyStsMsgMgr Output { get { return m_output; } }

        public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
        {
            return msg.DefaultResult;
        }

        /// <summary>Writes each added notice (unless marked NoLog) at its own level.</summary>
        public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
        {
            if (add == null)
            {
                return;
            }
            foreach (CyStsMsg msg in add)
            {
                if (!msg.NoLog)
                {
                    m_output.WriteLine(msg.PrettyNotice, msg.MsgLevel);
                }
            }
        }

        public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs)
        {
        }

        public override IEnumerable<ICyStsMsgDisp> Displays
        {
            get { return new List<ICyStsMsgDisp>(); }
        }
    }
}
