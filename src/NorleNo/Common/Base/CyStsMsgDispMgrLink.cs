/*
 * Passes each call it gets on to a target manager, so the manager this display is attached to
 * copies its output into the target. Messages go through the target's DisplayUnattended, which
 * applies the target's own reporting level and skips the target's attended display. Text, notices,
 * focus and refresh use the target's public methods. With a null target, every call does nothing
 * except return the message's default result.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Unattended display that passes everything a manager shows on to another manager: text,
    /// notices, and messages (to the other manager's unattended displays, so no second dialog
    /// opens).
    /// </summary>
    public class CyStsMsgDispMgrLink : CyStsMsgDisp
    {
        private readonly CyStsMsgMgr m_target;

        public CyStsMsgDispMgrLink(CyStsMsgMgr target)
        {
            m_target = target;
            ResponseMode = CyUserResponseModes.UNATTENDED;
        }

        public CyStsMsgMgr Target { get { return m_target; } }

        public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
        {
            // Not forwarded when the target is the calling manager, so a manager linked to itself
            // does not feed its own message back into its displays.
            if (m_target != null && m_target != msgMgr)
            {
                m_target.DisplayUnattended(module, msg, msgSummary, msgDesc);
            }
            return msg.DefaultResult;
        }

        public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
        {
            // Unlike messages, notices reach all of the target's displays, including its attended
            // one.
            m_target?.UpdateNotices(add, remove);
        }

        public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs)
        {
            // The target checks the level again, so text above the target's reporting level is
            // dropped there.
            m_target?.Write(msg, level, locs);
        }

        public override void FocusDisplay()
        {
            m_target?.FocusDisplay();
        }

        public override void RefreshDisplay()
        {
            m_target?.RefreshDisplay();
        }

        public override IEnumerable<ICyStsMsgDisp> Displays
        {
            get { return new List<ICyStsMsgDisp>(); }
        }
    }
}
