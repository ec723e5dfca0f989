/*
 * Builds and shows the branding panel's status messages, one static method per message id from
 * M0001 to M0004. Each method fetches a localized summary and description from the message manager
 * under the "brd" group and its id, with the English constants as fallback. It fills the summary's
 * placeholders with its arguments and has CyFormatMsg produce the display text and a document
 * location. It then passes all of it to ShowMsg with a fixed level, type and button set, and
 * returns ShowMsg's dialog result to the caller. Each Show method also has a second name that only
 * forwards to it.
 */
namespace NorleNo.Branding {
	using System.Windows.Forms;
	using System.Security.Cryptography;
	using Base = NorleNo.Common.Base;

	#region BrandingMessages

	/// <summary>
	/// Creates all the messages for the Branding Docking Panel.
	/// </summary>
	public sealed class BrandingMessages {
		// The M#### id string represents the msg's id in the msgs*.xml
		private BrandingMessages() {}

		#region General Error Messages

		#region M0001
		/// <summary>
		/// Shows M0001 as a warning with only an OK button, and attaches the caller's msgSrcFile to
		/// the formatted message.
		/// </summary>
		internal static Base.CyStsMsgDisp.CyDialogResult ShowSampleProjectOpenFailed(Base.CyStsMsgMgr msgMgr, string msgSrcFile) {
			const string CY_TEMPLATE = "The sample project cannot be opened.";
			const string CY_DESCRIPTION = "The project file was not found on the file system. Click the Refresh button to update the kits/sample projects displayed and choose a new project from the updated list. (You can also re-install the kits to try and recover the lost sample project.)";

			string sSummary = msgMgr.GetLocalizedSummary("brd", "M0001", CY_TEMPLATE);
			string sDescription = msgMgr.GetLocalizedDesc("brd", "M0001", CY_DESCRIPTION);

			// The English template has no placeholders, so the summary is formatted without
			// arguments.
			string sSummaryData = string.Format (sSummary);

			Base.CyDocLoc docLoc;
			// Of these messages, only this one uses SUMMARY_FILE, which is why msgSrcFile is
			// passed here as an extra argument.
			string sMsg = msgMgr.CyFormatMsg (out docLoc, "brd", "M0001", Base.CyStsMsgFormat.SUMMARY_FILE, sSummaryData, msgSrcFile);

			return msgMgr.ShowMsg ("brd", "M0001", sMsg, sSummaryData, sDescription, null, Base.CyStsMsgLevel.LEV_WARNING, Base.CyStsMsgType.MSG_CRITICAL, Base.CyStsMsgResult.OK, docLoc);
		}

		/// <summary>
		/// Forwards unchanged to ShowSampleProjectOpenFailed, so both names show the same M0001
		/// dialog.
		/// </summary>
		internal static Base.CyStsMsgDisp.CyDialogResult KitPrjNotFound (Base.CyStsMsgMgr msgMgr, string msgSrcFile) {
			return ShowSampleProjectOpenFailed (msgMgr, msgSrcFile);
		}
		#endregion M0001

		#region M0002
		internal static Base.CyStsMsgDisp.CyDialogResult ShowCopyFailed(Base.CyStsMsgMgr msgMgr, string sourcePath, string destPath, string errMsg) {
			const string CY_TEMPLATE = "A copy of the sample project cannot be opened. Unable to copy \"{0}\" to \"{1}\": ({2})";
			const string CY_DESCRIPTION = "The source path could not be copied to the destination path for the reason specified in the error message. As a result, no action will be taken (the project will not be copied or opened). Fix the cause of the failure specified in the message and try the copy operation again.";

			string sSummary = msgMgr.GetLocalizedSummary("brd", "M0002", CY_TEMPLATE);
			string sDescription = msgMgr.GetLocalizedDesc("brd", "M0002", CY_DESCRIPTION);

			// Placeholders {0}, {1} and {2} take the source path, the destination path and the
			// error text, in that order. A localized summary has to keep the same numbering.
			string sSummaryData = string.Format (sSummary, sourcePath, destPath, errMsg);

			Base.CyDocLoc docLoc;
			string sMsg = msgMgr.CyFormatMsg (out docLoc, "brd", "M0002", Base.CyStsMsgFormat.SUMMARY, sSummaryData);

			// Reported as an error of failure type with only OK, so the returned result carries no
			// choice for the caller.
			return msgMgr.ShowMsg ("brd", "M0002", sMsg, sSummaryData, sDescription, null, Base.CyStsMsgLevel.LEV_ERROR, Base.CyStsMsgType.MSG_FAIL, Base.CyStsMsgResult.OK, docLoc);
		}

		internal static Base.CyStsMsgDisp.CyDialogResult CannotCopyPrj (Base.CyStsMsgMgr msgMgr, string sourcePath, string destPath, string errMsg) {
			return ShowCopyFailed (msgMgr, sourcePath, destPath, errMsg);
		}
		#endregion M0002

		#region M0003
		internal static Base.CyStsMsgDisp.CyDialogResult ShowWebpageOpenFailed(Base.CyStsMsgMgr msgMgr, string webpage, string errMsg) {
			const string CY_TEMPLATE = "Failed to open the webpage \"{0}\" in your default web browser: ({1})";
			const string CY_DESCRIPTION = "";

			string sSummary = msgMgr.GetLocalizedSummary("brd", "M0003", CY_TEMPLATE);
			string sDescription = msgMgr.GetLocalizedDesc("brd", "M0003", CY_DESCRIPTION);

			// {0} takes the page and {1} the error text.
			string sSummaryData = string.Format (sSummary, webpage, errMsg);

			Base.CyDocLoc docLoc;
			string sMsg = msgMgr.CyFormatMsg (out docLoc, "brd", "M0003", Base.CyStsMsgFormat.SUMMARY, sSummaryData);

			return msgMgr.ShowMsg ("brd", "M0003", sMsg, sSummaryData, sDescription, null, Base.CyStsMsgLevel.LEV_ERROR, Base.CyStsMsgType.MSG_FAIL, Base.CyStsMsgResult.OK, docLoc);
		}

		internal static Base.CyStsMsgDisp.CyDialogResult CannotOpenWebpage (Base.CyStsMsgMgr msgMgr, string webpage, string errMsg) {
			return ShowWebpageOpenFailed (msgMgr, webpage, errMsg);
		}
		#endregion M0003

		#region M0004
		/// <summary>
		/// Unlike the other messages, this one asks a question: it uses YES_NO, and the returned
		/// CyDialogResult tells the caller whether to overwrite the files in dirPath.
		/// </summary>
		internal static Base.CyStsMsgDisp.CyDialogResult ShowOverwriteKitFilesPrompt(Base.CyStsMsgMgr msgMgr, string dirPath) {
			const string CY_TEMPLATE = "{0} already exists. Do you want to overwrite files in this directory?";
			const string CY_DESCRIPTION = "A kit is being copied to a location to which it has already been copied. Continuing the copy operation may cause files to be overwritten. To ensure no data is lost, click No and attempt the copy to a different location.";

			string sSummary = msgMgr.GetLocalizedSummary("brd", "M0004", CY_TEMPLATE);
			string sDescription = msgMgr.GetLocalizedDesc("brd", "M0004", CY_DESCRIPTION);

			// dirPath fills {0}, so the summary reads as the existing directory followed by the
			// question.
			string sSummaryData = string.Format (sSummary, dirPath);

			Base.CyDocLoc docLoc;
			string sMsg = msgMgr.CyFormatMsg (out docLoc, "brd", "M0004", Base.CyStsMsgFormat.SUMMARY, sSummaryData);

			return msgMgr.ShowMsg ("brd", "M0004", sMsg, sSummaryData, sDescription, null, Base.CyStsMsgLevel.LEV_ERROR, Base.CyStsMsgType.MSG_CRITICAL, Base.CyStsMsgResult.YES_NO, docLoc);
		}

		internal static Base.CyStsMsgDisp.CyDialogResult OverWriteKitFiles (Base.CyStsMsgMgr msgMgr, string dirPath) {
			return ShowOverwriteKitFilesPrompt (msgMgr, dirPath);
		}
		#endregion M0004

		#endregion General Error Messages
	}
	#endregion BrandingMessages
}
