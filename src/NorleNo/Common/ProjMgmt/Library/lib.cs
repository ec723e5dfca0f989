using System.Windows.Forms;

using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Library
{
    // This file contains accessors for messages which
    // must be shared within a single lib, but need not
    // be shared across more than one lib.

    public static class lib 
    {
        // Project load failed, "\"{0}\".".
        public static CyStsMsgDisp.CyDialogResult M0001(CyStsMsgMgr msgMgr, string projName)
        {
            // This text is the fallback used when the message manager has no localized summary for
            // lib/M0001.
            const string summaryFmt =
                "Project load failed, \"{0}\".";

            const string descStr =
                "The project could not be loaded because the project file was not found at the specified location,\r\n" +
                "    was corrupt, or has not been installed. Refer to the Help for setting project library\r\n" +
                "    dependencies and installing libraries.";

            string summaryStr = msgMgr.GetLocalizedSummary("lib", "M0001", summaryFmt);
            string locDescStr = msgMgr.GetLocalizedDesc("lib", "M0001", descStr);

            // The project name is put into the localized summary, so a translation must keep the
            // {0} placeholder.
            string argStr = string.Format(summaryStr, projName);
            CyDocLoc docLoc;
            string stsStr = msgMgr.CyFormatMsg(out docLoc, "lib", "M0001", CyStsMsg.DefaultFlags, argStr);

            // Shown as an error message box with OK as the default result, and with no owner form.
            return msgMgr.ShowMsg(
                "lib", "M0001",
                stsStr, argStr, locDescStr,
                null /*form*/,
                CyStsMsgLevel.CY_STS_MSG_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_MESSAGE_BOX, CyStsMsgResult.OK /*dfltRetVal*/, 
                docLoc, null /*url*/, null /*mainCaption*/, null /*continueBase*/, null /*bypassId*/, null /*bypassProp*/);
        }

        /// <summary>
        /// Readable alias for M0001.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult ProjectNotFound(CyStsMsgMgr msgMgr, string projName)
        {
            return M0001(msgMgr, projName);
        }
    }
}
