/*
 * Builds and shows the project-management error messages and prompts, one method per message id in
 * the "prj" group, each paired with a plainly named wrapper that forwards its arguments unchanged.
 * Every message method runs the same sequence: take an English summary template and description,
 * ask the manager for localized text keyed by group and id, fill the summary placeholders with
 * string.Format, have the manager build the display text and an output documentation link, then
 * pass it all to ShowMsg and return the dialog result it gives. None of these methods reads or
 * writes a field; each depends only on the manager passed in.
 */
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt
{
    public static partial class prj
    {
        //////////////////////////////////////////////////////////////////////
        // External functions
        //////////////////////////////////////////////////////////////////////

        //M0007
        internal static CyStsMsgDisp.CyDialogResult M0007(CyStsMsgMgr msgMgr, string name, string exception)
        {
            // Default English template: {0} takes the rejected name and {1} the exception text.
            // With name "a#b" and exception "bad character" the summary reads: The path or
            // filename "a#b" is not supported: bad character.
            string summary = "The path or filename \"{0}\" is not supported: {1}.";
            // The lookup is keyed by group "prj" and id "M0007", and the returned string is what
            // gets formatted below. A replacement template must keep placeholders {0} and {1} and
            // double any literal braces, or string.Format throws FormatException.
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0007", summary);

            // The description is looked up the same way but is never run through string.Format in
            // this method, so any braces in it stay as written.
            string desc = "\r\n      You entered a filename or a path that is invalid. Restrictions on the set of legal characters is imposed by PrivoNo Creator and Microsoft Windows. Printable ASCII characters excluding %#=$\\`,();&amp;\"&lt;&gt;| are considered legal.\r\n    ";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0007", desc);

            // Formatting comes after the lookup so the arguments land in the localized wording; a
            // null argument is formatted as an empty string rather than throwing.
            string summaryFormatted = string.Format(summaryLocalized,
                name, exception);
            // Left unassigned on purpose: CyFormatMsg fills it through its out parameter, and that
            // value is the one handed on to ShowMsg, so the two calls must stay in this order.
            CyDocLoc docLink;
            // TEXT_VALID_LINK_VALID receives only the formatted summary; M0008, M0012 and M0026
            // instead use VALID_LINK_VALID_DETAILS and pass a source file path as an extra
            // argument.
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0007",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // Shown as an ERROR of type ONGOING with an OK-only result set. The built text, the
            // formatted summary and the localized description all go in, with null before the
            // level, and the dialog result is returned to the caller untouched.
            return (msgMgr.ShowMsg("prj", "M0007", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.ONGOING,
                        CyStsMsgResult.OK, docLink));
        } //M0007

        /// <summary>
        /// Internal like M0007, so only code in this assembly can raise the message; it adds no
        /// checks of its own.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult InvalidName(CyStsMsgMgr msgMgr, string name, string exception)
        {
            // Forwards the same three arguments in the same order, so the wrapper and M0007 always
            // give the same result.
            return M0007(msgMgr, name, exception); 
        }

        /// <param name="msgSrcFile">source file path that add was attempted on</param>
        /// <param name="errorMsg">message text associated with the exception</param>
        //M0008
        public static CyStsMsgDisp.CyDialogResult M0008(CyStsMsgMgr msgMgr, string msgSrcFile, string errorMsg)
        {
            // Only {0} is filled, from errorMsg: with "Access denied" the summary ends "cannot be
            // added: (Access denied)." The msgSrcFile path never appears in the summary.
            string summary = "You tried to add a folder, file or other item, but it cannot be added: ({0}).";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0008", summary);

            string desc = "\r\n      This might be due to the destination being an illegal one, or because of some underlying problem with file I/O, such as directory permissions. The necessary information is provided in the error message. Fix the reported issue and retry adding the item.\r\n    ";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0008", desc);

            // Only errorMsg is passed, which matches the single placeholder; adding a second
            // placeholder to this template without another argument would make string.Format
            // throw.
            string summaryFormatted = string.Format(summaryLocalized,
                errorMsg);
            CyDocLoc docLink;
            // VALID_LINK_VALID_DETAILS takes msgSrcFile after the summary, so the source path
            // reaches the built text through the manager rather than through the summary.
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0008",
                                 CyStsMsgFormat.VALID_LINK_VALID_DETAILS,
				summaryFormatted,
                                 msgSrcFile
                );

            // Same ONGOING, OK-only error display as M0007.
            return (msgMgr.ShowMsg("prj", "M0008", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.ONGOING,
                        CyStsMsgResult.OK, docLink));
        } //M0008

        /// <summary>
        /// Public, unlike the internal InvalidName wrapper, so callers outside this assembly can
        /// raise the message.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CannotAdd (CyStsMsgMgr msgMgr, string msgSrcFile, string errorMsg)
        {
            return M0008(msgMgr, msgSrcFile, errorMsg);
        }

        /// <param name="reason">something informative like: &quot;the name is empty&quot;</param>
        //M0011
        public static CyStsMsgDisp.CyDialogResult M0011(CyStsMsgMgr msgMgr, string oldName, string newName, string reason)
        {
            // Three placeholders. With oldName "main.c", newName "" and reason "the name is empty"
            // the summary reads: Cannot rename "main.c" to "": (the name is empty).
            string summary = "Cannot rename \"{0}\" to \"{1}\": ({2}).";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0011", summary);

            // The text tells the user the old name has been restored, but this method only
            // displays that; putting the old name back is left to the caller.
            string desc = "\r\n      You tried to do a rename that failed for the specified reason and the application has reverted to the prior\r\n      name. Attempt the rename again after correcting the error.\r\n    ";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0011", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                oldName, newName, reason);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0011",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // Passes PERMANENT as the message type, unlike the ONGOING used by M0007 and M0008,
            // with the usual OK-only result set.
            return (msgMgr.ShowMsg("prj", "M0011", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.OK, docLink));
        } //M0011

        /// <summary>
        /// Public forwarder to M0011 with arguments in the same order: old name, new name, reason.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CannotRename(CyStsMsgMgr msgMgr, string oldName, string newName, string reason)
        {
            return M0011(msgMgr, oldName, newName, reason);
        }

        /// <param name="msgSrcFile">source file path that caused the display</param>
        /// <param name="errorMsg">message text associated with the exception</param>
        //M0012
        public static CyStsMsgDisp.CyDialogResult M0012(CyStsMsgMgr msgMgr, string msgSrcFile, string errorMsg)
        {
            // With errorMsg "file in use" the summary reads: The deletion cannot be completed:
            // (file in use).
            string summary = "The deletion cannot be completed: ({0}).";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0012", summary);

            string desc = "\r\n      You attempted to delete a file, folder or other item through this application, but the deletion from disk\r\n      failed. Address the provided error and try to delete the item again.\r\n    ";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0012", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                errorMsg);
            CyDocLoc docLink;
            // Uses the details format with msgSrcFile, like M0008, so the source path is passed to
            // the manager but kept out of the summary.
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0012",
                                 CyStsMsgFormat.VALID_LINK_VALID_DETAILS,
				summaryFormatted,
                                 msgSrcFile
                );

            // ONGOING, OK-only error display, the same as M0008.
            return (msgMgr.ShowMsg("prj", "M0012", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.ONGOING,
                        CyStsMsgResult.OK, docLink));
        } //M0012

        /// <summary>
        /// Public forwarder; it only reports the failure and does not retry or undo the deletion.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CannotRemoveFromDisk(CyStsMsgMgr msgMgr, string msgSrcFile, string errorMsg)
        {
            return M0012(msgMgr, msgSrcFile, errorMsg);
        }

        /// <param name="file">the name of the file on which the delete operation was performed.</param>
        /// <param name="proj">the name of the project, or workspace from which the file is being removed.</param>
        //M0013
        public static CyStsMsgDisp.CyDialogResult M0013(CyStsMsgMgr msgMgr, string file, string proj)
        {
            // {0} and {1} each appear twice, and string.Format puts the same argument at every
            // occurrence: file "a.c" and proj "P1" give two mentions of each. The leading and
            // trailing newline and spaces are part of the template.
            string summary = "\n      You have asked this application to remove \"{0}\" from \"{1}\". Do you want to permanently delete \"{0}\" from disk or just exclude it from \"{1}\"?\n    ";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0013", summary);

            string desc = "You are attempting to remove a file from the project. Use the provided dialog to determine if you want to remove the file from the disk as well.";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0013", desc);

            // Two arguments for four placeholder uses is correct, because only indexes 0 and 1 are
            // referenced.
            string summaryFormatted = string.Format(summaryLocalized,
                file, proj);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0013",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // Passes the YES_NO_CANCEL result set plus five extra strings after docLink, two of
            // them "&Delete" and "&Exclude". Callers must branch on the returned result rather
            // than assume OK.
            return (msgMgr.ShowMsg("prj", "M0013", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.YES_NO_CANCEL, docLink, "", "",
                        "&Delete", "&Exclude", ""));
        } //M0013
        
        /// <summary>
        /// Only shows the prompt; no file is deleted or excluded by this method, so the caller acts
        /// on the returned result.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult RemoveFileFromDisk(CyStsMsgMgr msgMgr, string file, string proj)
        {
            return M0013(msgMgr, file, proj);
        }

        /// <param name="directory">the directory on which the remove operation was performed</param>
        /// <param name="proj">the name of the project from which the directory is being removed</param>
        //M0014
        public static CyStsMsgDisp.CyDialogResult M0014(CyStsMsgMgr msgMgr, string directory, string proj)
        {
            // Same placeholder layout as M0013 for a directory: {0} is the directory and {1} the
            // project, each used twice.
            string summary = "\n      You have asked this application to remove \"{0}\" and its contents from \"{1}\". Do you want to permanently delete \"{0}\" and its contents from disk or just exclude it from \"{1}\"?\n    ";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0014", summary);

            string desc = "\r\n      You are attempting to remove a folder from the project. Use the displayed dialog to let this application\r\n      know if you want to remove the folder from disk as well.\r\n    ";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0014", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                directory, proj);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0014",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // Same level, type, result set and extra strings as M0013; the two methods differ only
            // in id and text.
            return (msgMgr.ShowMsg("prj", "M0014", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.YES_NO_CANCEL, docLink, "", "",
                        "&Delete", "&Exclude", ""));
        } //M0014

        /// <summary>
        /// Shows the folder prompt only; removal from the project or the disk is left to the
        /// caller.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult RemoveFolderFromDisk(CyStsMsgMgr msgMgr, string directory, string proj)
        {
            return M0014(msgMgr, directory, proj);
        }

        /// <param name="path">The path imput provided by the user.</param>
        /// <param name="errMsg">The reason why it is rejected as a valid path.</param>
        //M0016
        public static CyStsMsgDisp.CyDialogResult M0016(CyStsMsgMgr msgMgr, string path, string errMsg)
        {
            // With path "C:|x" and errMsg "Illegal characters in path." the summary ends: Path:
            // "C:|x". Problem: (Illegal characters in path.).
            string summary = "You provided a path that is invalid. Enter a valid path before continuing. Path: \"{0}\". Problem: ({1}).";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0016", summary);

            // In the literal, \\\\ is two backslashes and C:\\ is C:\, so the description shows
            // '\\' and C:\; these escapes need care when the text is edited.
            string desc = "\r\n      You gave this application a path that is not valid and it has been rejected. It may contain invalid characters or have\r\n      an invalid root. On a Unix machine, a valid path must start with a '/', and on a Windows machine, it must start\r\n      with either a '\\\\' or a drive letter (i.e. C:\\). Enter a new path and try again.\r\n    ";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0016", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                path, errMsg);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0016",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // ONGOING, OK-only error display.
            return (msgMgr.ShowMsg("prj", "M0016", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.ONGOING,
                        CyStsMsgResult.OK, docLink));
        } //M0016

        /// <summary>
        /// Public forwarder for rejected path input; it does not check the path itself, so the
        /// reason must come from the caller.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult InvalidPath (CyStsMsgMgr msgMgr, string path, string errMsg)
        {
            return M0016(msgMgr, path, errMsg);
        }

        /// <param name="errMsg">The exception's message. May be supplemented by other logic to provide fuller information to the user.</param>
        //M0018
        public static CyStsMsgDisp.CyDialogResult M0018(CyStsMsgMgr msgMgr, string errMsg)
        {
            // One placeholder, filled from errMsg, with parentheses around it in the summary.
            string summary = "Unable to perform the requested disk operation. Address the following error message before trying again. Message: ({0}).";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0018", summary);

            string desc = "The application was attempting a disk operation for you, but couldn't.";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0018", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                errMsg);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0018",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // ONGOING, OK-only error display like the other disk-failure messages M0008 and M0012.
            return (msgMgr.ShowMsg("prj", "M0018", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.ONGOING,
                        CyStsMsgResult.OK, docLink));
        } //M0018

        /// <summary>
        /// Public forwarder taking only the error text, because this message names no file or path.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CannotPerformDiskOperation (CyStsMsgMgr msgMgr, string errMsg)
        {
            return M0018(msgMgr, errMsg);
        }

        /// <param name="filename">The name of the file that has been specifed and already exists.</param>
        //M0019
        public static CyStsMsgDisp.CyDialogResult M0019(CyStsMsgMgr msgMgr, string filename)
        {
            // With filename "out.hex" the summary reads: The file "out.hex" already exists. Would
            // you like to overwrite this file?
            string summary = "The file \"{0}\" already exists. Would you like to overwrite this file?";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0019", summary);

            string desc = "You have been prompted to decide if you want to overwrite an existing file.";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0019", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                filename);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0019",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // Among these methods only this one uses the YES_NO result set, so the caller decides
            // from the returned result whether to overwrite. It is still raised at ERROR level.
            return (msgMgr.ShowMsg("prj", "M0019", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.YES_NO, docLink));
        } //M0019

        /// <summary>
        /// Only asks the question; no file is written or replaced by this method.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult AlreadyExistsPromptOverwrite(CyStsMsgMgr msgMgr, string filename)
        {
            return M0019(msgMgr, filename);
        }

        //M0021
        internal static CyStsMsgDisp.CyDialogResult M0021(CyStsMsgMgr msgMgr, string name)
        {
            // With name "src" the summary reads: ... already exists on disk. Name: "src". Enter a
            // unique name and try again.
            string summary = "You have entered a file/directory name that already exists on disk. Name: \"{0}\". Enter a unique name and try again.";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0021", summary);

            string desc = "Enter a unique file name when you receive this error.";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0021", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                name);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0021",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // PERMANENT, OK-only error display; internal, like all the methods from M0021 on.
            return (msgMgr.ShowMsg("prj", "M0021", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.OK, docLink));
        } //M0021

        /// <summary>
        /// Internal forwarder; it does not test whether the name exists, so the caller must have
        /// made that check.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult AlreadyExists(CyStsMsgMgr msgMgr, string name)
        {
            return M0021(msgMgr, name);
        }

        //M0023
        internal static CyStsMsgDisp.CyDialogResult M0023(CyStsMsgMgr msgMgr, string source, string destination, string message)
        {
            // Three placeholders: source, destination and the error text, in that order. A call
            // with "a.c", "b.c" and "denied" gives: Unable to copy file "a.c" to "b.c": (denied).
            // Address the error and retry.
            string summary = "Unable to copy file \"{0}\" to \"{1}\": ({2}). Address the error and retry.";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0023", summary);

            string desc = "The application encountered an error when copying a file and did not complete the requested action.";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0023", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                source, destination, message);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0023",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // PERMANENT, OK-only error display.
            return (msgMgr.ShowMsg("prj", "M0023", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.OK, docLink));
        } //M0023

        /// <summary>
        /// Forwards source, destination and message unchanged; swapping the first two would swap
        /// them in the shown text.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult UnableToCopyFile(CyStsMsgMgr msgMgr, string source, string destination, string message)
        {
            return M0023(msgMgr, source, destination, message);
        }

        //M0024
        internal static CyStsMsgDisp.CyDialogResult M0024(CyStsMsgMgr msgMgr, string directory, string message)
        {
            // {0} takes the directory and {1} the error text.
            string summary = "Unable to create the directory \"{0}\": ({1}). Address the given error in order to create the desired directory.";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0024", summary);

            string desc = "There was an error when creating the directory, and the operation was aborted.";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0024", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                directory, message);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0024",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // PERMANENT, OK-only error display.
            return (msgMgr.ShowMsg("prj", "M0024", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.OK, docLink));
        } //M0024

        /// <summary>
        /// Reports the failure only; no directory creation is attempted here.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult UnableToCreateDir(CyStsMsgMgr msgMgr, string directory, string message)
        {
            return M0024(msgMgr, directory, message);
        }

        //M0025
        internal static CyStsMsgDisp.CyDialogResult M0025(CyStsMsgMgr msgMgr, string file, string message)
        {
            // {0} takes the file and {1} the error text.
            string summary = "Unable to read the file \"{0}\": ({1}).";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0025", summary);

            string desc = "Address the error in order for the file to be read.";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0025", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                file, message);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0025",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // PERMANENT, OK-only error display.
            return (msgMgr.ShowMsg("prj", "M0025", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.OK, docLink));
        } //M0025

        /// <summary>
        /// Forwards file and message in the order M0025 expects.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FailedToReadFile(CyStsMsgMgr msgMgr, string file, string message)
        {
            return M0025(msgMgr, file, message);
        }

        /// <param name="msgSrcFile">source file path that add was attempted on</param>
        //M0026
        internal static CyStsMsgDisp.CyDialogResult M0026(CyStsMsgMgr msgMgr, string msgSrcFile, string file, string message)
        {
            // msgSrcFile is not a placeholder: file fills {0} and message fills {1}, while
            // msgSrcFile goes only to CyFormatMsg below.
            string summary = "Unable to write the file \"{0}\": ({1}). Address the error in order for the file to be written.";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0026", summary);

            string desc = "The application needed to create a file, but couldn't, so it aborted the operation.";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0026", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                file, message);
            CyDocLoc docLink;
            // Details format with msgSrcFile, the same pattern as M0008 and M0012.
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0026",
                                 CyStsMsgFormat.VALID_LINK_VALID_DETAILS,
				summaryFormatted,
                                 msgSrcFile
                );

            // ONGOING, unlike the PERMANENT type of the nearby file messages M0025 and M0027.
            return (msgMgr.ShowMsg("prj", "M0026", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.ONGOING,
                        CyStsMsgResult.OK, docLink));
        } //M0026

        /// <summary>
        /// Takes four arguments in M0026's order; the first string is the source path, not the file
        /// being written.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FailedToWriteFile(CyStsMsgMgr msgMgr, string msgSrcFile, string file, string message)
        {
            return M0026(msgMgr, msgSrcFile, file, message);
        }

        //M0027
        internal static CyStsMsgDisp.CyDialogResult M0027(CyStsMsgMgr msgMgr, string wrkspcFile, string errorMsg)
        {
            // {0} takes the workspace file and {1} the error text.
            string summary = "Unable to create the workspace file \"{0}\": ({1}). Address the error and try create the workspace again.";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0027", summary);

            string desc = "When attempting to create the workspace file, the application encountered an error and aborted its creation.";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0027", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                wrkspcFile, errorMsg);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0027",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // PERMANENT, OK-only error display.
            return (msgMgr.ShowMsg("prj", "M0027", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.OK, docLink));
        } //M0027

        /// <summary>
        /// Forwarder for a failed workspace creation; it does no cleanup.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FailedToCreateWrkspcFile(CyStsMsgMgr msgMgr, string wrkspcFile, string errorMsg)
        {
            return M0027(msgMgr, wrkspcFile, errorMsg);
        }

        //M0028
        internal static CyStsMsgDisp.CyDialogResult M0028(CyStsMsgMgr msgMgr, string wrkspcFile, string errorMsg)
        {
            // Same layout as M0027, used for a failed save rather than a failed creation.
            string summary = "Unable to save the workspace file \"{0}\": ({1}). Address the given problem before the workspace can be saved.";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0028", summary);

            string desc = "The application encountered a problem when saving the workspace and aborted the save operation.";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0028", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                wrkspcFile, errorMsg);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0028",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // PERMANENT, OK-only error display.
            return (msgMgr.ShowMsg("prj", "M0028", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.OK, docLink));
        } //M0028

        /// <summary>
        /// Forwarder; workspace and project save failures go through separate ids, M0028 and M0030.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FailedToSaveWrkspcFile(CyStsMsgMgr msgMgr, string wrkspcFile, string errorMsg)
        {
            return M0028(msgMgr, wrkspcFile, errorMsg);
        }

        //M0029
        internal static CyStsMsgDisp.CyDialogResult M0029(CyStsMsgMgr msgMgr, string folderName)
        {
            // Only reports the removal; this method does not change the project, so the caller
            // must do the removal the text announces.
            string summary = "The generated source \"{0}\" was not found on disk. It, and all of its contents, will be removed from the project.";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0029", summary);

            string desc = "\r\n      A folder the project owned was removed from disk and had to be removed from the project as well. To\r\n      restore the folder, rebuild the project.\r\n    ";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0029", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                folderName);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0029",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // PERMANENT, OK-only error display, although the text reads as a notice rather than a
            // failure.
            return (msgMgr.ShowMsg("prj", "M0029", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.OK, docLink));
        } //M0029

        /// <summary>
        /// Forwards the folder name as the single placeholder value.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult GenFolderRemoved(CyStsMsgMgr msgMgr, string folderName)
        {
            return M0029(msgMgr, folderName);
        }

        //M0030
        internal static CyStsMsgDisp.CyDialogResult M0030(CyStsMsgMgr msgMgr, string prjFile, string errorMsg)
        {
            // {0} takes the project file and {1} the error text, mirroring M0028.
            string summary = "Unable to save the project file \"{0}\": ({1}). Address the given problem before the project can be saved.";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0030", summary);

            string desc = "The application encountered a problem when saving the project and aborted the save operation.";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0030", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                prjFile, errorMsg);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0030",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // PERMANENT, OK-only error display.
            return (msgMgr.ShowMsg("prj", "M0030", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.OK, docLink));
        } //M0030

        /// <summary>
        /// Forwarder for a failed project save.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FailedToSavePrjFile(CyStsMsgMgr msgMgr, string prjFile, string errorMsg)
        {
            return M0030(msgMgr, prjFile, errorMsg);
        }

        //M0031
        internal static CyStsMsgDisp.CyDialogResult M0031(CyStsMsgMgr msgMgr, string fileName)
        {
            // One placeholder, filled from fileName.
            string summary = "Unable to find the file on disk: \"{0}\".";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0031", summary);

            // The description says the build was aborted; this method only displays that, and the
            // abort belongs to the caller.
            string desc = "The build was aborted because the given file does not exist on disk. The file will not be available to the build process, nor can it be edited through this application. Remove it from the project or create a new file in its place and build the project again.";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0031", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                fileName);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0031",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // PERMANENT, OK-only error display.
            return (msgMgr.ShowMsg("prj", "M0031", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.OK, docLink));
        } //M0031

        /// <summary>
        /// Forwards the missing file name; it does not check the disk itself.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FileNotFound(CyStsMsgMgr msgMgr, string fileName)
        {
            return M0031(msgMgr, fileName);
        }

        //M0034
        internal static CyStsMsgDisp.CyDialogResult M0034(CyStsMsgMgr msgMgr, string device)
        {
            // {0} takes the device name.
            string summary = "No legal tool chain was found for the device \"{0}\". The current project will not be able to be built.";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0034", summary);

            string desc = "\r\n      Check that your installation of this application has at least one of the required build tool chains for the selected\r\n      device. If no tool chains are available to this product, you should rerun the installer and install one or more\r\n      of the available tool chains.\r\n    ";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0034", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                device);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0034",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // PERMANENT, OK-only error display.
            return (msgMgr.ShowMsg("prj", "M0034", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.OK, docLink));
        } //M0034

        /// <summary>
        /// Forwarder taking only the device; the project name does not appear in this message.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult NoAvailableToolchains(CyStsMsgMgr msgMgr, string device)
        {
            return M0034(msgMgr, device);
        }

        //M0037
        internal static CyStsMsgDisp.CyDialogResult M0037(CyStsMsgMgr msgMgr, string project, string device)
        {
            // {0} takes the project and {1} the device. With "P1" and "X" the summary begins: The
            // project "P1" had a selected device "X" that could not be found in the device
            // catalog.
            string summary = "The project \"{0}\" had a selected device \"{1}\" that could not be found in the device catalog. Select a valid device using the device selector to proceed.";
            string summaryLocalized = msgMgr.GetLocalizedSummary("prj", "M0037", summary);

            string desc = "Select a valid device through the device selector when you receive this error.";
            string descLocalized = msgMgr.GetLocalizedDesc("prj", "M0037", desc);

            string summaryFormatted = string.Format(summaryLocalized,
                project, device);
            CyDocLoc docLink;
            string msgText = msgMgr.CyFormatMsg(out docLink, "prj", "M0037",
                                 CyStsMsgFormat.TEXT_VALID_LINK_VALID,
				summaryFormatted
                );

            // PERMANENT, OK-only error display, the last message in this group.
            return (msgMgr.ShowMsg("prj", "M0037", msgText, summaryFormatted, descLocalized, null,
                        CyStsMsgLevel.ERROR, CyStsMsgType.PERMANENT,
                        CyStsMsgResult.OK, docLink));
        } //M0037

        /// <summary>
        /// Forwards project and device in that order; reversing them would swap the two names in
        /// the summary.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult InvalidSelectedDevice(CyStsMsgMgr msgMgr, string project, string device)
        {
            return M0037(msgMgr, project, device);
        }

    }
}
