using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// The messages of find and replace, in the form of fmk: each designator looks up its
    /// localized text and shows it through the message manager; the named methods forward to it.
    /// </summary>
    internal static class frs
    {
        // designator: M0001
        internal static CyStsMsgDisp.CyDialogResult M0001(CyStsMsgMgr msgMgr, string error)
        {
            string iSummary = "The search expression is not valid: {0}";
            string iDescription = "Correct the regular expression or wildcard pattern and search again.";

            string theMsg0 = msgMgr.GetLocalizedSummary("frs", "M0001", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("frs", "M0001", iDescription);
            string m_theMsg0 = System.String.Format(theMsg0, error);

            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "frs", "M0001", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("frs", "M0001",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tERROR, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult InvalidExpression(CyStsMsgMgr msgMgr, string error)
        {
            return M0001(msgMgr, error);
        }

        // designator: M0002
        internal static CyStsMsgDisp.CyDialogResult M0002(CyStsMsgMgr msgMgr)
        {
            string iSummary = "A search is already in progress. Stop it and start the new search?";
            string iDescription = "Only one search runs at a time. Answer Yes to stop the running search, No to let it finish.";

            string theMsg0 = msgMgr.GetLocalizedSummary("frs", "M0002", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("frs", "M0002", iDescription);
            string m_theMsg0 = System.String.Format(theMsg0);

            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "frs", "M0002", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("frs", "M0002",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tWARNING, CyStsMsgResult.YES_NO,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult FindAlreadyInProgress(CyStsMsgMgr msgMgr)
        {
            return M0002(msgMgr);
        }

        // designator: M0003
        /// <summary>Shows the information box of a search (text not found, end reached ...).</summary>
        internal static CyStsMsgDisp.CyDialogResult M0003(CyStsMsgMgr msgMgr, CyInfoBox custUI)
        {
            string iSummary = "Find and Replace";
            string iDescription = "The result of the last find or replace.";

            string theMsg0 = msgMgr.GetLocalizedSummary("frs", "M0003", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("frs", "M0003", iDescription);
            string m_theMsg0 = System.String.Format(theMsg0);

            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "frs", "M0003", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("frs", "M0003",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                custUI,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult FindReplaceInfoMessage(CyStsMsgMgr msgMgr, CyInfoBox custUI)
        {
            return M0003(msgMgr, custUI);
        }
    }
}
