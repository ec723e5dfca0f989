/*
 * Shows project-management status messages through a CyStsMsgMgr. Each Show method starts from its
 * built-in summary and description and asks the manager for localized versions under the prj group
 * and its message id. It then fills any {0} slot with the caller's text, lets the manager format
 * the summary and supply a documentation location, and displays the result with ShowMsg, returning
 * the user's choice. The remaining methods are aliases that forward to a Show method unchanged.
 */
namespace NorleNo.Common.ProjMgmt {
    public static partial class prj {
        /// <summary>
        /// M0296 has no placeholders, so the localized summary is formatted without arguments. This
        /// is the only message here with OK and Cancel, and it passes the text Open Build Settings
        /// in the first of five trailing text arguments, which the other messages leave null.
        /// </summary>
        public static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult ShowIdeExportNotSupported(NorleNo.Common.Base.CyStsMsgMgr msgMgr) {
            string summary = "The current project supports IDEs as an integral part of the build process. The \"Export to IDE\" feature is not supported on this device. Configure your preferred IDE in the project\'s Build Settings dialog.";
            string description = "\r\n      Tighter integration with third party IDEs is available than what is provided by the \"Export to IDE\" method. Instead of manually exporting files to the IDE you simply nominate the target IDE at project creation and the PrivoNo Creator build system generates the appropriate files to enable independent firmware development in the IDE. If you did not select an IDE when creating the project you can configure it in the Build Settings.\r\n    ";
            string localizedSummary = msgMgr.GetLocalizedSummary("prj", "M0296", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("prj", "M0296", description);
            string summaryText = string.Format(localizedSummary);
            NorleNo.Common.Base.CyDocLoc docLoc;
            string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0296", ((NorleNo.Common.Base.CyStsMsgFormat)(4)), summaryText);
            return msgMgr.ShowMsg("prj", "M0296", formatted, summaryText, localizedDesc, null, 0, ((NorleNo.Common.Base.CyStsMsgType)(4)), NorleNo.Common.Base.CyStsMsgResult.OK_CANCEL, docLoc, "Open Build Settings", "", "", "", "");
        }

        /// <summary>
        /// Alias of ShowIdeExportNotSupported; both show M0296.
        /// </summary>
        public static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult IdeExportWizardNotSupported(NorleNo.Common.Base.CyStsMsgMgr msgMgr) {
            return NorleNo.Common.ProjMgmt.prj.ShowIdeExportNotSupported(msgMgr);
        }

        /// <summary>
        /// missingFiles goes into the single {0} slot as one string, so a caller with several files
        /// must join their names before calling.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult ShowConfigFilesRemoved(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string missingFiles) {
            string summary = "\n      The following configuration files have been removed from the project because they are no longer used by the design. These files are still on disk but changes made to them will need to be replicated in the new files. Removed files: {0}\n    ";
            string description = "Some configuration files are no longer used by the design.  These files have been removed from the project with new files added in their place.  Any changes made to the files in question will need to be replicated in the newly added files.";
            string localizedSummary = msgMgr.GetLocalizedSummary("prj", "M0297", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("prj", "M0297", description);
            string summaryText = string.Format(localizedSummary, missingFiles);
            NorleNo.Common.Base.CyDocLoc docLoc;
            string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0297", ((NorleNo.Common.Base.CyStsMsgFormat)(4)), summaryText);
            return msgMgr.ShowMsg("prj", "M0297", formatted, summaryText, localizedDesc, null, 0, ((NorleNo.Common.Base.CyStsMsgType)(4)), NorleNo.Common.Base.CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }

        /// <summary>
        /// Alias of ShowConfigFilesRemoved; both show M0297.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult ConfigFilesAreNotReferencedAnymore(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string missingFiles) {
            return NorleNo.Common.ProjMgmt.prj.ShowConfigFilesRemoved(msgMgr, missingFiles);
        }

        /// <summary>
        /// The summary is only a slot for message, so the dialog shows the caller's text alongside
        /// the fixed description. Braces inside message are not reinterpreted by string.Format
        /// here, because message is passed as an argument.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult ShowFixErrorsMessage(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string message) {
            string summary = "\n      {0}\n    ";
            string description = "Please fix all errors before proceeding.";
            string localizedSummary = msgMgr.GetLocalizedSummary("prj", "M0298", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("prj", "M0298", description);
            string summaryText = string.Format(localizedSummary, message);
            NorleNo.Common.Base.CyDocLoc docLoc;
            string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0298", ((NorleNo.Common.Base.CyStsMsgFormat)(4)), summaryText);
            return msgMgr.ShowMsg("prj", "M0298", formatted, summaryText, localizedDesc, null, 0, ((NorleNo.Common.Base.CyStsMsgType)(1)), NorleNo.Common.Base.CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }

        /// <summary>
        /// Forwards to ShowFixErrorsMessage, so the given text is shown through M0298 together with
        /// its fixed description.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult TargetIdePackInfo(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string message) {
            return NorleNo.Common.ProjMgmt.prj.ShowFixErrorsMessage(msgMgr, message);
        }
    }
}
