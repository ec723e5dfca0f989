using System;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    public static class trn
    {
        public static CyStsMsgDisp.CyDialogResult M0001(CyStsMsgMgr msgMgr, string deviceName, string firmware)
        {
            const string M0001_MSG_SUMMARY_FORMAT = @"The attached device ""{0}"" has firmware version ""{1}"", which is outdated. It must be updated through PrivoNo Programmer before it can be used.";
            const string M0001_MSG_DESC_RAW = @"The attached device has a version of firmware that could cause problems if it were used. It has been flagged as invalid and cannot be used unless upgraded.  Launch PrivoNo Programmer to reprogram the device with a newer version of firmware. Once reprogrammed, it can be used.";
            string M0001_MSG_SUMMARY_RAW = msgMgr.GetLocalizedSummary("trn", "M0001", M0001_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("trn", "M0001", M0001_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0001_MSG_SUMMARY_RAW, deviceName, firmware);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "trn", "M0001", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("trn","M0001",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// The attached device "{0}" has firmware version "{1}", which is outdated. It must be updated through PrivoNo Programmer before it can be used.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult BadFirmwareVersion(CyStsMsgMgr msgMgr, string deviceName, string firmware)
        {
            return M0001(msgMgr, deviceName, firmware);
        }

        public static CyStsMsgDisp.CyDialogResult M0002(CyStsMsgMgr msgMgr, string message, string stackTrace)
        {
            const string M0002_MSG_SUMMARY_FORMAT = @"An exception occurred in PrivoNo Creator. Message: {0}. Stack Trace: {1}.";
            const string M0002_MSG_DESC_RAW = @"A handled exception occurred in PrivoNo Creator. This is used to document the exception in case the information is needed for debugging.";
            string M0002_MSG_SUMMARY_RAW = msgMgr.GetLocalizedSummary("trn", "M0002", M0002_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("trn", "M0002", M0002_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0002_MSG_SUMMARY_RAW, message, stackTrace);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "trn", "M0002", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("trn","M0002",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Exclamation,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// An exception occurred in PrivoNo Creator. Message: {0}. Stack Trace: {1}.
        /// </summary>
        /// <param name="message">Message of the exception.</param>
        /// <param name="stackTrace">Occurrences and line numbers of the stack.</param>
        public static CyStsMsgDisp.CyDialogResult LogException(CyStsMsgMgr msgMgr, string message, string stackTrace)
        {
            return M0002(msgMgr, message, stackTrace);
        }

        internal static CyStsMsgDisp.CyDialogResult M0003(CyStsMsgMgr msgMgr, string fieldName)
        {
            const string M0003_MSG_SUMMARY_FORMAT = @"Cannot save device configuration; not all required information has been provided.  Fill in the empty field ""{0}"".";
            const string M0003_MSG_DESC_RAW = @"Review the configuration options and fill in any empty option(s). Note that the missing field(s) may be on different tab(s).";
            string M0003_MSG_SUMMARY_RAW = msgMgr.GetLocalizedSummary("trn", "M0003", M0003_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("trn", "M0003", M0003_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0003_MSG_SUMMARY_RAW, fieldName);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "trn", "M0003", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("trn","M0003",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        internal static CyStsMsgDisp.CyDialogResult SaveConfiguredDevice(CyStsMsgMgr msgMgr, string fieldName)
        {
            return M0003(msgMgr, fieldName);
        }

        public static CyStsMsg M0004(CyStsMsgNoticeSet set, Guid? projectID, object agent, System.Collections.Generic.IEnumerable<CyDocLoc> locs, string app)
        {
            var msgMgr = set.MsgMgr;
            const string M0004_MSG_SUMMARY_FORMAT = @"{0} is not installed on your computer system. Device programming and debugging functions have been disabled. Note: after installing {0}, PrivoNo Creator must be restarted before it will be recognized.";
            const string M0004_MSG_DESC_RAW = @"A required external connection could not be established.  It may have been removed or overwritten.  Close PrivoNo Creator, ensure that the application is installed and restart PrivoNo Creator.";
            string M0004_MSG_SUMMARY_RAW = msgMgr.GetLocalizedSummary("trn", "M0004", M0004_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("trn", "M0004", M0004_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0004_MSG_SUMMARY_RAW, app);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "trn", "M0004", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowNotice(set, projectID, "trn","M0004",msgSumFormatted,msgDesc,locs,agent,CyStsMsgLevel.Info,CyStsMsgType.NonModalError);
        }

        /// <summary>
        /// {0} is not installed on your computer system. Device programming and debugging functions have been disabled. Note: after installing {0}, PrivoNo Creator must be restarted before it will be recognized.
        /// </summary>
        public static CyStsMsg UnableToConnect(CyStsMsgNoticeSet set, Guid? projectID, object agent, System.Collections.Generic.IEnumerable<CyDocLoc> locs, string app)
        {
            return M0004(set, projectID, agent, locs, app);
        }

        public static CyStsMsgDisp.CyDialogResult M0005(CyStsMsgMgr msgMgr, string launchApp, string errmsg)
        {
            const string M0005_MSG_SUMMARY_FORMAT = @"There was a problem opening the true touch bridge port through an external program {0}. Error message reported by {0} is : ""{1}"". ";
            const string M0005_MSG_DESC_RAW = @"The port of the true touch bridge device can not be open, thus further operation can not be performed.";
            string M0005_MSG_SUMMARY_RAW = msgMgr.GetLocalizedSummary("trn", "M0005", M0005_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("trn", "M0005", M0005_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0005_MSG_SUMMARY_RAW, launchApp, errmsg);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "trn", "M0005", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("trn","M0005",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        public static CyStsMsgDisp.CyDialogResult UnableToOpenPort(CyStsMsgMgr msgMgr, string launchApp, string errmsg)
        {
            return M0005(msgMgr, launchApp, errmsg);
        }

        public static CyStsMsgDisp.CyDialogResult M0006(CyStsMsgMgr msgMgr, string deviceName, string message)
        {
            const string M0006_MSG_SUMMARY_FORMAT = @"The attached device ""{0}"" is not supported.  {1}";
            const string M0006_MSG_DESC_RAW = @"The attached device has a version of firmware that is incompatible with PrivoNo Creator. It has been removed from the UI and cannot be selected.  If a firmware update is available, PrivoNo Programmer can be used to update the device with a newer version of firmware.  Once updated, it may be able to be used.";
            string M0006_MSG_SUMMARY_RAW = msgMgr.GetLocalizedSummary("trn", "M0006", M0006_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("trn", "M0006", M0006_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0006_MSG_SUMMARY_RAW, deviceName, message);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "trn", "M0006", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("trn", "M0006", msgSummary, msgSumFormatted, msgDesc, null, CyStsMsgLevel.Info, CyStsMsgType.Warning, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// The attached device "{0}" is not supported.  {1}
        /// </summary>
        /// <param name="deviceName">Attached Channel.</param>
        public static CyStsMsgDisp.CyDialogResult UnsupportedChannelType(CyStsMsgMgr msgMgr, string deviceName, string message)
        {
            return M0006(msgMgr, deviceName, message);
        }
    }
}
