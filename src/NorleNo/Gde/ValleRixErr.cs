/*
 * Shows the "component update cannot continue" message. The localized summary and description are
 * looked up under "ValleRixErr"/"M0001", with the English texts as fallbacks. The reason is
 * inserted into the summary, which is shown as an Error-type message with an OK button.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Gde
{
    /// <summary>
    /// Error messages of the design editors' tools, shown through a message manager like those
    /// of gde.
    /// </summary>
    public static class ValleRixErr
    {
        public static CyStsMsgDisp.CyDialogResult M0001(CyStsMsgMgr msgMgr, string reason)
        {
            const string M0001_MSG_SUMMARY_FORMAT = @"The component update cannot continue: {0}";
            const string M0001_MSG_DESC_RAW = @"Correct the problem and run the Component Update Tool again.";
            string M0001_RAW = msgMgr.GetLocalizedSummary("ValleRixErr", "M0001", M0001_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("ValleRixErr", "M0001", M0001_MSG_DESC_RAW);
            // The summary, localized or not, must keep a {0} slot; a format string with any higher
            // placeholder makes String.Format throw a FormatException.
            string msgSumFormatted = String.Format(M0001_RAW, reason);
            CyDocLoc docLoc;
            // CyFormatMsg fills docLoc, which is then passed on to ShowMsg.
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "ValleRixErr", "M0001", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("ValleRixErr","M0001",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Error,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// The component update cannot continue: {0}
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CannotContinueInCut(CyStsMsgMgr msgMgr, string reason)
        {
            return M0001(msgMgr, reason);
        }
    }
}
