using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// The messages of find and replace, shown as fmk shows its own: by designator, with the
    /// localized text, through the message manager.
    /// </summary>
    internal static class frs
    {
        // designator: M0001
        internal static CyStsMsgDisp.CyDialogResult InvalidExpression(CyStsMsgMgr msgMgr, string error)
        {
            return Show(msgMgr, "M0001", "The search expression is not valid: {0}",
                "Correct the regular expression or wildcard pattern and search again.",
                null, CyStsMsgType.tERROR, CyStsMsgResult.OK, error);
        }

        // designator: M0002
        internal static CyStsMsgDisp.CyDialogResult FindAlreadyInProgress(CyStsMsgMgr msgMgr)
        {
            return Show(msgMgr, "M0002", "A search is already in progress. Stop it and start the new search?",
                "Only one search runs at a time. Answer Yes to stop the running search, No to let it finish.",
                null, CyStsMsgType.tWARNING, CyStsMsgResult.YES_NO);
        }

        // designator: M0003
        /// <summary>Shows the information box of a search (text not found, end reached ...).</summary>
        internal static CyStsMsgDisp.CyDialogResult FindReplaceInfoMessage(CyStsMsgMgr msgMgr, CyInfoBox custUI)
        {
            return Show(msgMgr, "M0003", "Find and Replace", "The result of the last find or replace.",
                custUI, CyStsMsgType.tINFO, CyStsMsgResult.OK);
        }

        private static CyStsMsgDisp.CyDialogResult Show(CyStsMsgMgr msgMgr, string designator, string iSummary,
            string iDescription, CyInfoBox custUI, CyStsMsgType type, CyStsMsgResult result, params object[] args)
        {
            string theMsg0 = string.Format(msgMgr.GetLocalizedSummary("frs", designator, iSummary), args);
            string theMsg1 = msgMgr.GetLocalizedDesc("frs", designator, iDescription);

            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "frs", designator, CyStsMsgFormat.FmtS, theMsg0);

            return msgMgr.ShowMsg("frs", designator, theSummaryInfo, theMsg0, theMsg1, custUI,
                CyStsMsgLevel.L0, type, result, iDocLoc, null, null, null, null, null);
        }
    }
}
