using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;
using System.Windows.Forms; 

namespace NorleNo.Framework
{
    /// <summary>
    /// This class contains only static methods to allow for convenient reference.
    /// </summary>
    public static class fmk
    {
        // designator: M0001
        internal static CyStsMsgDisp.CyDialogResult M0001(CyStsMsgMgr msgMgr, string pluginName, string pluginGuid, string innerExceptionMessage)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "This product had trouble launching on your computer. Technical error reason: An exception was thrown when\n    trying to fully close plugin '{0}:{1}'. Exception Message: {2}.";
            // The leading line break and indentation are part of the fallback text and show as
            // written when no localized description exists.
            string iDescription = "\r\n      This error indicates an unsuccessful load of all necessary application elements.\r\n      Try a restart of this application. If the problem still exists, a reinstall may be needed.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0001", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0001", iDescription);

            // String.Format throws FormatException if the localized summary names an index above
            // {2}. Translations may reorder or drop the three placeholders but must not add higher
            // ones.
            string m_theMsg0 = System.String.Format(theMsg0, pluginName, pluginGuid, innerExceptionMessage);

            // Make this a localized string
            CyDocLoc iDocLoc;
            // FmtS passes only the filled summary, with no source file or app name. iDocLoc is set
            // here and is passed into ShowMsg below, so this call must run first.
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0001", CyStsMsgFormat.FmtS, m_theMsg0);

            // The first two arguments must match the key given to the lookups above, so the dialog
            // and its documentation entry stay tied to the same message.
            return msgMgr.ShowMsg("fmk", "M0001",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        /// <summary>
        /// Older name kept for existing callers. It only forwards, so changes to the text or dialog
        /// belong in M0001.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult PluginClosedException(CyStsMsgMgr msgMgr, string pluginName, string pluginGuid, string innerExceptionMessage)
        {
            return M0001(msgMgr, pluginName, pluginGuid, innerExceptionMessage);
        }

        // designator: M0002
        internal static CyStsMsgDisp.CyDialogResult M0002(CyStsMsgMgr msgMgr, string pluginName, string pluginGuid, string innerExceptionMessage)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "This product had trouble launching on your computer. Technical error reason: An exception was thrown when\n      in the middle of closing plugin '{0}:{1}'. Exception Message: {2}.";
            string iDescription = "\r\n      This error indicates an unsuccessful load of all necessary application elements. Try a restart of this application. If the problem still exists, a reinstall may be needed.\r\n    ";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0002", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0002", iDescription);

            // The same rule applies as in M0001. Indices {0} to {2} map to plugin name, plugin
            // GUID and exception message.
            string m_theMsg0 = System.String.Format(theMsg0, pluginName, pluginGuid, innerExceptionMessage);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0002", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0002",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        /// <summary>
        /// This alias forwards to M0002.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult PluginClosingException(CyStsMsgMgr msgMgr, string pluginName, string pluginGuid, string innerExceptionMessage)
        {
            return M0002(msgMgr, pluginName, pluginGuid, innerExceptionMessage);
        }

        // designator: M0003
        internal static CyStsMsgDisp.CyDialogResult M0003(CyStsMsgMgr msgMgr, string pluginName, string pluginGuid, string innerExceptionMessage)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "\n      This product had trouble launching on your computer. Technical error reason: An exception was thrown when\n      trying to initialize plugin '{0}:{1}'. Exception Message: {2}.\n    ";
            string iDescription = "\r\n      This error indicates an unsuccessful load of all necessary application elements.\r\n      Try a restart of this application. If the problem still exists, a reinstall may be needed.\r\n    ";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0003", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0003", iDescription);

            // The fallback summary starts and ends with a newline and indentation. These reach the
            // dialog unchanged unless a localized summary replaces them.
            string m_theMsg0 = System.String.Format(theMsg0, pluginName, pluginGuid, innerExceptionMessage);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0003", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0003",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        /// <summary>
        /// This alias forwards to M0003.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult PluginInitException(CyStsMsgMgr msgMgr, string pluginName, string pluginGuid, string innerExceptionMessage)
        {
            return M0003(msgMgr, pluginName, pluginGuid, innerExceptionMessage);
        }

        // designator: M0003E
        internal static CyStsMsgDisp.CyDialogResult M0003E(CyStsMsgMgr msgMgr, string pluginName, string pluginGuid, string innerExceptionMessage, string stackTrace)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "This product had trouble launching on your computer. Technical error reason: An exception was thrown when\n      trying to initialize plugin '{0}:{1}'. Exception Message: {2}.";
            string iDescription = "\r\n      This error indicates an unsuccessful load of all necessary application elements.\r\n      Try a restart of this application. If the problem still exists, a reinstall may be needed.\r\n    ";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0003E", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0003E", iDescription);

            // The stack trace is passed as argument {3}. The fallback summary does not reference
            // {3}, so the trace appears only if a localized summary asks for it. String.Format
            // ignores unused trailing arguments.
            string m_theMsg0 = System.String.Format(theMsg0, pluginName, pluginGuid, innerExceptionMessage, stackTrace);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0003E", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0003E",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult PluginInitExceptionEx(CyStsMsgMgr msgMgr, string pluginName, string pluginGuid, string innerExceptionMessage, string stackTrace)
        {
            // This alias forwards to M0003E and passes the stack trace through unchanged.
            return M0003E(msgMgr, pluginName, pluginGuid, innerExceptionMessage, stackTrace);
        }

        // designator: M0005
        internal static CyStsMsgDisp.CyDialogResult M0005(CyStsMsgMgr msgMgr, string assemblyName, string innerExceptionMessage)
        {
            // Localized strings
            string iSummary = "\n      This product failed to load an important file and cannot run normally. Technical error reason: An exception was thrown when\n      trying to load assembly file \"{0}\". Exception Message: {1}.\n    ";
            string iDescription = "A plugin file was not loaded because of the failure of loading its assembly file. Try a restart of this application. If the problem still exists, a reinstall may be needed.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0005", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0005", iDescription);

            // Only {0} (assembly name) and {1} (exception message) are supplied. A localized
            // summary that refers to {2} or above throws FormatException.
            string m_theMsg0 = System.String.Format(theMsg0, assemblyName, innerExceptionMessage);

            // A little janky here to read this doc location all at once
            // We like messages documented in the papyrus file and that file isn't supposed to be a
            // read lib
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0005", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0005",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult AssemblyLoadFailed(CyStsMsgMgr msgMgr, string assemblyName, string innerExceptionMessage)
        {
            // This alias forwards to M0005.
            return M0005(msgMgr, assemblyName, innerExceptionMessage);
        }

        // designator: M0006
        internal static CyStsMsgDisp.CyDialogResult M0006(CyStsMsgMgr msgMgr, CyReloadFilesDialog custUI, string productName)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "Files have been modified outside {0}. You also have unsaved changes to these files inside {0}. You will lose all your changes made through {0} if you reload the files. Check the files you want to reload.";
            string iDescription = "Files have been modified on disk, but there are unsaved changes to the files inside this application. If the on-disk changes are loaded, all unsaved changes will be lost.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0006", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0006", iDescription);

            // {0} appears three times in the summary and each use is filled with productName. A
            // null productName is formatted as an empty string.
            string m_theMsg0 = System.String.Format(theMsg0, productName);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0006", CyStsMsgFormat.FmtS, m_theMsg0);

            // custUI is the reload-files dialog hosted inside the status message. OK is the only
            // result offered here.
            return msgMgr.ShowMsg("fmk", "M0006",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                custUI,
                CyStsMsgLevel.L0, CyStsMsgType.tWARNING, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        /// <summary>
        /// This alias forwards to M0006 and passes the caller's dialog through.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult ModifiedFileNeedsReloading(CyStsMsgMgr msgMgr, CyReloadFilesDialog custUI, string productName)
        {
            return M0006(msgMgr, custUI, productName);
        }

        // designator: M0007
        internal static CyStsMsgDisp.CyDialogResult M0007(CyStsMsgMgr msgMgr, CyReloadFilesDialog custUI, string productName)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "Files have been modified outside {0}. No changes have been made to these files inside {0}. You will not lose any information if you reload the files. Check the files you want to reload.";
            string iDescription = "Files opened in this application have been modified on disk, however no changes have been made to these files from within this application. Reloading the files will reflect the newest changes.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0007", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0007", iDescription);

            string m_theMsg0 = System.String.Format(theMsg0, productName);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0007", CyStsMsgFormat.FmtS, m_theMsg0);

            // Unlike M0006, this dialog offers Yes/No. Callers must handle both results, not just
            // OK.
            return msgMgr.ShowMsg("fmk", "M0007",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                custUI,
                CyStsMsgLevel.L0, CyStsMsgType.tWARNING, CyStsMsgResult.YES_NO,
                iDocLoc, null, null, null, null, null);
        }

        /// <summary>
        /// This alias forwards to M0007.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult UnmodifiedFileNeedsReloading(CyStsMsgMgr msgMgr, CyReloadFilesDialog custUI, string productName)
        {
            return M0007(msgMgr, custUI, productName);
        }

        // designator: M0008
        public static CyStsMsgDisp.CyDialogResult M0008(CyStsMsgMgr msgMgr, CyFileListDialog custUI)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "Files have been modified. Do you want to save changes before closing?";
            string iDescription = "\r\n      You are about to close documents where it may be desirable to save your modified documents. This includes exiting, closing your workspace, or archiving a project.\r\n    ";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0008", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0008", iDescription);

            // String.Format with no arguments still parses braces. A localized summary that
            // contains a literal { or } must double it, or this throws FormatException.
            string m_theMsg0 = System.String.Format(theMsg0);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0008", CyStsMsgFormat.FmtS, m_theMsg0);

            // YES_NO_CANCEL lets the caller abort the close. Callers need to treat Cancel
            // differently from No.
            return msgMgr.ShowMsg("fmk", "M0008",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                custUI,
                CyStsMsgLevel.L0, CyStsMsgType.tWARNING, CyStsMsgResult.YES_NO_CANCEL,
                iDocLoc, null, null, null, null, null);
        }

        // Dont remove this legacy methods
        public static CyStsMsgDisp.CyDialogResult SaveOnClosing(CyStsMsgMgr msgMgr, CyFileListDialog custUI)
        {
            // This public alias forwards to M0008 and must keep its signature for existing
            // callers.
            return M0008(msgMgr, custUI);
        }

        // designator: M0009
        internal static CyStsMsgDisp.CyDialogResult M0009(CyStsMsgMgr msgMgr, string msgAppName, string filename)
        {
            // Localized strings
            string iSummary = "File \"{0}\" is loaded twice. The second attempt to load the file will be ignored.";
            string iDescription = "Once this file is loaded into the application, it shouldn't be loaded again. Any attempt to load this file again will be ignored.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0009", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0009", iDescription);

            string m_theMsg0 = System.String.Format(theMsg0, filename);

            // A little janky here to read this doc location all at once
            // We like messages documented in the papyrus file and that file isn't supposed to be a read lib
            CyDocLoc iDocLoc;
            // FmtSA adds msgAppName to the formatted summary. It is the only message in this class
            // shown as tERROR.
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0009", CyStsMsgFormat.FmtSA, m_theMsg0, msgAppName);

            return msgMgr.ShowMsg("fmk", "M0009",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tERROR, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult MultipleAttemptsToLoadFromSamePluginFile(CyStsMsgMgr msgMgr, string msgAppName, string filename)
        {
            // This alias forwards to M0009. Parameter order is the app name first, then the file
            // name.
            return M0009(msgMgr, msgAppName, filename);
        }

        // designator: M0010
        public static CyStsMsgDisp.CyDialogResult M0010(CyStsMsgMgr msgMgr, string msgSrcFile, string errorMsg)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "Unable to open file from disk: ({0})";
            string iDescription = "An error occurred trying to open a file from disk.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0010", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0010", iDescription);

            // Only errorMsg fills the summary. msgSrcFile is not formatted in here and goes to
            // CyFormatMsg through FmtSF instead.
            string m_theMsg0 = System.String.Format(theMsg0, errorMsg);

            // Make this a localized string
            CyDocLoc iDocLoc;
            // FmtSF attaches the source file to the summary info. This is kept separate from the
            // {0} text.
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0010", CyStsMsgFormat.FmtSF, m_theMsg0, msgSrcFile);

            return msgMgr.ShowMsg("fmk", "M0010",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        // Dont remove this legacy methods
        public static CyStsMsgDisp.CyDialogResult ErrorOpeningFile(CyStsMsgMgr msgMgr, string msgSrcFile, string errorMsg)
        {
            // This public alias forwards to M0010.
            return M0010(msgMgr, msgSrcFile, errorMsg);
        }

        // designator: M0011
        internal static CyStsMsgDisp.CyDialogResult M0011(CyStsMsgMgr msgMgr, string msgSrcFile, string errMsg, string productName)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "A very important file of {1} is corrupted. Please reinstall {1} to fix this problem: ({0})";
            string iDescription = "A crucial file is not properly formatted. This might be caused by file corruption when this product was installed. Try reinstalling to fix this problem.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0011", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0011", iDescription);

            // errMsg fills {0} and productName fills {1}, which is the reverse of the order they
            // are listed in the method signature.
            string m_theMsg0 = System.String.Format(theMsg0, errMsg, productName);

            // Make this a localized string
            CyDocLoc iDocLoc;
            // FmtSF supplies msgSrcFile separately from the text placeholders.
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0011", CyStsMsgFormat.FmtSF, m_theMsg0, msgSrcFile);

            return msgMgr.ShowMsg("fmk", "M0011",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult MalformedPluginsFile(CyStsMsgMgr msgMgr, string msgSrcFile, string errMsg, string productName)
        {
            // This alias forwards to M0011.
            return M0011(msgMgr, msgSrcFile, errMsg, productName);
        }

        // designator: M0013
        internal static CyStsMsgDisp.CyDialogResult M0013(CyStsMsgMgr msgMgr, string msgSrcFile, string errMsg, string productName)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "{1} failed to create the new file. Please try to create a new file again: ({0})";
            string iDescription = "An error occurred when trying to create a new file. The file name could not be converted to a canonical form.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0013", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0013", iDescription);

            // As in M0011, errMsg fills {0} and productName fills {1}.
            string m_theMsg0 = System.String.Format(theMsg0, errMsg, productName);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0013", CyStsMsgFormat.FmtSF, m_theMsg0, msgSrcFile);

            return msgMgr.ShowMsg("fmk", "M0013",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult CannotCreateNewFile(CyStsMsgMgr msgMgr, string msgSrcFile, string errMsg, string productName)
        {
            // This alias forwards to M0013.
            return M0013(msgMgr, msgSrcFile, errMsg, productName);
        }

        // designator: M0014
        internal static CyStsMsgDisp.CyDialogResult M0014(CyStsMsgMgr msgMgr, string invalidNum, int min, int max, string productName)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "{3} only supports the display of {1} to {2} number of recent files. Please enter a numeric value in this range.";
            string iDescription = "You entered a number that was either out of range or not a valid number.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0014", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0014", iDescription);

            // invalidNum is {0} but the fallback summary does not show it. min and max fill {1}
            // and {2}, so with 1 and 16 the text reads "1 to 16". The ints are formatted with the
            // current culture.
            string m_theMsg0 = System.String.Format(theMsg0, invalidNum, min, max, productName);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0014", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0014",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult InvalidRecentFileNum(CyStsMsgMgr msgMgr, string invalidNum, int min, int max, string productName)
        {
            // This alias forwards to M0014.
            return M0014(msgMgr, invalidNum, min, max, productName);
        }

        // designator: M0015
        public static CyStsMsgDisp.CyDialogResult M0015(CyStsMsgMgr msgMgr, string invalidNum)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = @"""{0}"" is not a valid number. The ""Go To"" operation will not be completed. Enter a valid number.";
            // In verbatim strings, a doubled quote produces one quote character, so the text shows
            // "Go To" in quotes.
            string iDescription = @"You entered an invalid number in the ""Go To"" dialog. The operation will not work.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0015", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0015", iDescription);

            // invalidNum is placed inside quotes. A null value shows as "" rather than throwing.
            string m_theMsg0 = System.String.Format(theMsg0, invalidNum);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0015", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0015",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        // Dont remove this legacy methods
        public static CyStsMsgDisp.CyDialogResult InvalidGoToString(CyStsMsgMgr msgMgr, string invalidNum)
        {
            // This public alias forwards to M0015.
            return M0015(msgMgr, invalidNum);
        }

        // designator: M0016 
        public static CyStsMsgDisp.CyDialogResult M0016(CyStsMsgMgr msgMgr, string path, string actualFileSize, string maxFileSize, string productName)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "File \"{0}\" of size \"{1}\", is too large to do reverse search. {3} can only handle reverse searches for a file no larger than {2}. Reduce the file size and try again.";
            string iDescription = "There is a limitation on the size of file that can be searched in reverse. Ensure that the file size matches the requirements and try again.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0016", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0016", iDescription);

            // Sizes arrive as preformatted strings. This method does no unit conversion or
            // comparison, and the caller decides the size is too large.
            string m_theMsg0 = System.String.Format(theMsg0, path, actualFileSize, maxFileSize, productName);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0016", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0016",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        // Dont remove this legacy methods
        public static CyStsMsgDisp.CyDialogResult FileToLargeForReverseSearch(CyStsMsgMgr msgMgr, string path, string actualFileSize, string maxFileSize, string productName)
        {
            // This public alias forwards to M0016.
            return M0016(msgMgr, path, actualFileSize, maxFileSize, productName);
        }

        // designator: M0018
        internal static CyStsMsgDisp.CyDialogResult M0018(CyStsMsgMgr msgMgr, string pluginName, string pluginGuid, string innerExceptionMessage, string productName)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "An important piece of {3} has a problem and may not work correctly. Please restart {3}.";
            string iDescription = "The clean up process of a plugin file failed. This may cause this part of the application to not run correctly. If this problem persists, restart your computer. If you see this message again, try reinstalling.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0018", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0018", iDescription);

            // Four arguments are supplied but the fallback summary uses only {3}. A localized
            // summary may still reference {0} to {2}.
            string m_theMsg0 = System.String.Format(theMsg0, pluginName, pluginGuid, innerExceptionMessage, productName);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0018", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0018",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult PluginPostPluginLoadedInitException(CyStsMsgMgr msgMgr, string pluginName, string pluginGuid, string innerExceptionMessage, string productName)
        {
            // This alias forwards to M0018.
            return M0018(msgMgr, pluginName, pluginGuid, innerExceptionMessage, productName);
        }

        // designator: M0019
        internal static CyStsMsgDisp.CyDialogResult M0019(CyStsMsgMgr msgMgr, string pluginClassName, string innerExceptionMessage, string stackTrace, string productName)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "{3} failed to load an important element and will not run normally.";
            string iDescription = "The creation of a plugin file failed. This file is crucial to this application. This might be caused by the\r\n    abnormal environment of your computer when this application was started. Restarting this application or restarting your computer\r\n    should fix this problem. Otherwise, there might be some file corruptions from the installation. Reinstalling this product should fix the problem.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0019", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0019", iDescription);

            // Only {3} appears in the fallback summary. The class name, message and stack trace
            // are available to localized summaries as {0} to {2}.
            string m_theMsg0 = System.String.Format(theMsg0, pluginClassName, innerExceptionMessage, stackTrace, productName);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0019", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0019",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult PluginCreationFailureEx(CyStsMsgMgr msgMgr, string pluginClassName, string innerExceptionMessage, string stackTrace, string productName)
        {
            // This alias forwards to M0019.
            return M0019(msgMgr, pluginClassName, innerExceptionMessage, stackTrace, productName);
        }
        
        // designator: M0020
        internal static CyStsMsgDisp.CyDialogResult M0020(CyStsMsgMgr msgMgr)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "Are you sure you want to reset your options to their default values? Any changes that you have made in this dialog will be permanently lost.";
            // "&gt;" is shown as it is written here, because the text is not decoded before
            // display.
            string iDescription = "You have selected to reset all the changes made in the Tools &gt; Options dialog back to their default values. This will cause any previous changes to be permanently lost.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0020", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0020", iDescription);

            string m_theMsg0 = System.String.Format(theMsg0);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0020", CyStsMsgFormat.FmtS, m_theMsg0);

            // Yes/No confirmation. Callers should reset only on Yes.
            return msgMgr.ShowMsg("fmk", "M0020",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tWARNING, CyStsMsgResult.YES_NO,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult ResetOptions(CyStsMsgMgr msgMgr)
        {
            // This alias forwards to M0020.
            return M0020(msgMgr);
        }
        
        // designator: M0021
        internal static CyStsMsgDisp.CyDialogResult M0021(CyStsMsgMgr msgMgr, string error)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = @"The ""Find and Replace"" tool reported an error. Please close the ""Find and Replace"" window and reopen it.";
            string iDescription = @"An error occurred in the ""Find and Replace"" tool. Close and reopen the window to fix the problem.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0021", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0021", iDescription);

            // error is {0}, which the fallback summary does not reference.
            string m_theMsg0 = System.String.Format(theMsg0, error);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0021", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0021",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult FindReplaceTopLevelError(CyStsMsgMgr msgMgr, string error)
        {
            // This alias forwards to M0021.
            return M0021(msgMgr, error);
        }

        // designator: M0022
        internal static CyStsMsgDisp.CyDialogResult M0022(CyStsMsgMgr msgMgr, string error, string file)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = @"The ""Find and Replace"" tool encountered a problem during the search process. Please restart your search.";
            string iDescription = @"Error occurred during the search process. You may not be able to get all the correct matching results. Restarting the search should fix the problem. If you see this message again, close the search window and reopen it.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0022", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0022", iDescription);

            // error and file are {0} and {1}. Neither appears in the fallback summary.
            string m_theMsg0 = System.String.Format(theMsg0, error, file);

            // Make this a localized string
            CyDocLoc iDocLoc;
            // The variable name differs from the other methods, but its role is the same summary
            // info passed to ShowMsg.
            string theSummCyStsMsg = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0022", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0022",
                theSummCyStsMsg,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }
        internal static CyStsMsgDisp.CyDialogResult FindReplaceEngineError(CyStsMsgMgr msgMgr, string error, string file)
        {
            // This alias forwards to M0022.
            return M0022(msgMgr, error, file);
        }

        // designator: M0023
        internal static CyStsMsgDisp.CyDialogResult M0023(CyStsMsgMgr msgMgr)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "Search in progress. Please wait...";
            string iDescription = "The application is still busy with your search query. The new search will not start until the previous search has finished.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0023", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0023", iDescription);

            // This call has no arguments, so braces in a localized summary must be doubled.
            string m_theMsg0 = System.String.Format(theMsg0);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0023", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0023",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult SearchInProgress(CyStsMsgMgr msgMgr)
        {
            // This alias forwards to M0023.
            return M0023(msgMgr);
        }

        // designator: M0024
        internal static CyStsMsgDisp.CyDialogResult M0024(CyStsMsgMgr msgMgr, string summary)
        {
            // Localized strings
            string iSummary = "\n      {0}\n    ";
            // The summary is entirely the caller's text, wrapped in a newline and indentation.
            string iDescription = @"A Find/Replace module that does not exist was added or removed.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0024", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0024", iDescription);

            // summary is inserted as an argument, not used as the format string, so braces inside
            // it are shown as written.
            string m_theMsg0 = System.String.Format(theMsg0, summary);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0024", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0024",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult FindReplaceModuleQueryError(CyStsMsgMgr msgMgr, string summary)
        {
            // This alias forwards to M0024.
            return M0024(msgMgr, summary);
        }

        // designator:  M0026
        public static CyStsMsgDisp.CyDialogResult M0026(CyStsMsgMgr msgMgr, string msgSrcFile, string errorMsg)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "Unable to locate executable image on disk: ({0})";
            string iDescription = "\r\n      This executable image appears be missing from your installation. This is an internal error;\r\n      if you experience this error please contact Customer Support and report this message's contents.\r\n    ";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0026", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0026", iDescription);

            string m_theMsg0 = System.String.Format(theMsg0, errorMsg);

            // Make this a localized string
            CyDocLoc iDocLoc;
            // FmtSF attaches msgSrcFile. errorMsg fills {0} in the summary.
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0026", CyStsMsgFormat.FmtSF, m_theMsg0, msgSrcFile);

            return msgMgr.ShowMsg("fmk", "M0026",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        // Dont remove this legacy methods
        public static CyStsMsgDisp.CyDialogResult ErrorLocatingExecutable(CyStsMsgMgr msgMgr, string msgSrcFile, string errorMsg)
        {
            // This public alias forwards to M0026.
            return M0026(msgMgr, msgSrcFile, errorMsg);
        }

        // designator: M0027
        public static CyStsMsgDisp.CyDialogResult M0027(CyStsMsgMgr msgMgr, string msgSrcFile, string errorMsg)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "Unable to start executable image: ({0})";
            string iDescription = "\r\n      This executable image may have been corrupted in your installation. This is an internal error;\r\n      if you experience this error please contact Customer Support and report this message's contents.\r\n    ";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0027", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0027", iDescription);

            string m_theMsg0 = System.String.Format(theMsg0, errorMsg);

            // Make this a localized string
            CyDocLoc iDocLoc;
            // FmtSF attaches msgSrcFile. errorMsg fills {0}.
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0027", CyStsMsgFormat.FmtSF, m_theMsg0, msgSrcFile);

            return msgMgr.ShowMsg("fmk", "M0027",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        // Dont remove this legacy methods
        public static CyStsMsgDisp.CyDialogResult ErrorRunningExecutable(CyStsMsgMgr msgMgr, string msgSrcFile, string errorMsg)
        {
            // This public alias forwards to M0027.
            return M0027(msgMgr, msgSrcFile, errorMsg);
        }

        // designator: M0028
        public static CyStsMsgDisp.CyDialogResult M0028(CyStsMsgMgr msgMgr, string msgSrcFile, string errorMsg)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "Unable to save file: {0}";
            string iDescription = "\r\n      There was a problem saving the named file. Address the problem and try saving again. For example, correct the file name, select a valid\r\n      location to save the file, or correct file permissions.\r\n    ";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0028", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0028", iDescription);

            string m_theMsg0 = System.String.Format(theMsg0, errorMsg);

            // Make this a localized string
            CyDocLoc iDocLoc;
            // FmtSF attaches msgSrcFile. errorMsg fills {0}.
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0028", CyStsMsgFormat.FmtSF, m_theMsg0, msgSrcFile);

            return msgMgr.ShowMsg("fmk", "M0028",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L0, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        // Dont remove this legacy methods
        public static CyStsMsgDisp.CyDialogResult ErrorSavingFile(CyStsMsgMgr msgMgr, string msgSrcFile, string errorMsg)
        {
            // This public alias forwards to M0028.
            return M0028(msgMgr, msgSrcFile, errorMsg);
        }

        // designator: M0029
        public static CyStsMsgDisp.CyDialogResult M0029(CyStsMsgMgr msgMgr)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "Cannot launch PDF reader.";
            string iDescription = "Unable to launch a PDF reader.  Install a PDF reader and make sure that it is associated with PDF files.  Until this is done, this application will not be able to display component data sheets.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0029", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0029", iDescription);

            string m_theMsg0 = System.String.Format(theMsg0);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0029", CyStsMsgFormat.FmtS, m_theMsg0);

            // L5 is used here and in the messages that follow, while the earlier messages use L0.
            return msgMgr.ShowMsg("fmk", "M0029",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L5, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        public static CyStsMsgDisp.CyDialogResult CannotLaunchPDFReader(CyStsMsgMgr msgMgr)
        {
            // This alias forwards to M0029.
            return M0029(msgMgr);
        }

        // designator:  M0030
        public static CyStsMsgDisp.CyDialogResult M0030(CyStsMsgMgr msgMgr, string path)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "Invalid directory '{0}'. It does not exit on disk.";
            string iDescription = "Only directories that exist can be used to perform a find/replace operation. Enter a valid directory to search in.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0030", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0030", iDescription);

            // path fills {0}. Whether the directory exists is checked by the caller.
            string m_theMsg0 = System.String.Format(theMsg0, path);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0030", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0030",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L5, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        // Dont remove this legacy methods
        public static CyStsMsgDisp.CyDialogResult InvalidFindReplaceScopeNoDir(CyStsMsgMgr msgMgr, string path)
        {
            // This public alias forwards to M0030.
            return M0030(msgMgr, path);
        }

        // designator: M0031
        public static CyStsMsgDisp.CyDialogResult M0031(CyStsMsgMgr msgMgr)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "Datasheet not available.";
            string iDescription = "There is no datasheet associated with this component.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0031", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0031", iDescription);

            // This call has no arguments, so braces in a localized summary must be doubled.
            string m_theMsg0 = System.String.Format(theMsg0);

            // Make this a localized string
            CyDocLoc iDocLoc;
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0031", CyStsMsgFormat.FmtS, m_theMsg0);

            return msgMgr.ShowMsg("fmk", "M0031",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L5, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        // Dont remove this legacy methods
        public static CyStsMsgDisp.CyDialogResult DatasheetNotAvailable(CyStsMsgMgr msgMgr)
        {
            // This public alias forwards to M0031.
            return M0031(msgMgr);
        }

        // designator:  M0032
        public static CyStsMsgDisp.CyDialogResult M0032(CyStsMsgMgr msgMgr, string msgSrcFile)
        {
            // This is the message string about what is going on
            // This is the advice for how to recover from the problem
            string iSummary = "Could not connect to download site.";
            // The {0} in this description is shown as written, because theMsg1 is never passed
            // through String.Format.
            string iDescription = "PrivoNo Creator could not connect to the application download site for the following reason: {0}. Please check your Internet connection or try the download again later.";

            // Ask for these to be localized
            string theMsg0 = msgMgr.GetLocalizedSummary("fmk", "M0032", iSummary);
            string theMsg1 = msgMgr.GetLocalizedDesc("fmk", "M0032", iDescription);

            // This call has no arguments, so braces in a localized summary must be doubled.
            string m_theMsg0 = System.String.Format(theMsg0);

            // Make this a localized string
            CyDocLoc iDocLoc;
            // msgSrcFile reaches the dialog only through FmtSF here.
            string theSummaryInfo = msgMgr.CyFormatMsg(out iDocLoc, "fmk", "M0032", CyStsMsgFormat.FmtSF, m_theMsg0, msgSrcFile);

            return msgMgr.ShowMsg("fmk", "M0032",
                theSummaryInfo,
                m_theMsg0,
                theMsg1,
                null,
                CyStsMsgLevel.L5, CyStsMsgType.tINFO, CyStsMsgResult.OK,
                iDocLoc, null, null, null, null, null);
        }

        public static CyStsMsgDisp.CyDialogResult CouldNotConnectDownload(CyStsMsgMgr msgMgr, string msgSrcFile)
        {
            // This alias forwards to M0032.
            return M0032(msgMgr, msgSrcFile);
        }
    }
}
