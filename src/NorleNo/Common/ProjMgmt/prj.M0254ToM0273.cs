/*
 * Builds and raises the project-management status messages M0254 through M0273. Each id has a
 * worker method named by the id and a wrapper with a descriptive name that forwards its arguments
 * unchanged; InvalidExistingItemPath likewise forwards to M0253. Every worker follows the same
 * steps. It fetches the localized summary and description for the key ("prj", id), passing its
 * built-in English text along. It fills the summary's placeholders with string.Format and runs the
 * result through CyFormatMsg. It then either calls ShowMsg and returns a CyDialogResult, or calls
 * ShowNotice on a CyStsMsgNoticeSet, using that set's manager, and returns the CyStsMsg. Nothing
 * is stored between calls, so each call is independent of the others.
 */
using NorleNo.Common.Base;
using System;
using System.Collections.Generic;
using CyDialogResult = NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult;

namespace NorleNo.Common.ProjMgmt
{
    public static partial class prj
    {
        /// <summary>
        /// Adds no text of its own: the manager, component name and error text go straight to
        /// M0253, and whatever dialog result that produces is returned unchanged.
        /// </summary>
        internal static CyDialogResult InvalidExistingItemPath(
            CyStsMsgMgr msgMgr, string compName, string errMsg)
        {
            return M0253(msgMgr, compName, errMsg);
        }

        /// <summary>
        /// Raises an OK-only error message box about a device that cannot be chosen for an existing
        /// project; partNumber is the only value substituted into the text.
        /// </summary>
        internal static CyDialogResult M0254(CyStsMsgMgr msgMgr, string partNumber)
        {
            // Default English summary with one placeholder; a localized template returned in its
            // place must not ask for more than one argument, or string.Format throws
            // FormatException.
            string fmt = "You have attempted to change your current device to an illegal device, '{0}'. This device, and other devices in it's family, cannot be selected as a device for an existing project. Please create a new project using the selected device.";
            // Verbatim literal, so the default description keeps its leading newline and
            // indentation, and these reach ShowMsg exactly as written.
            string descFmt = @"
      You can only create new projects using the selected device, you cannot change the device of existing projects to use this device.
    ";

            // The lookup key is component "prj" plus the id; the template returned here, not fmt
            // itself, is what string.Format fills below.
            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0254", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0254", descFmt);

            // Placeholders are filled only after localization, so a translated template can place
            // {0} anywhere; a null partNumber formats as an empty string. With the default text
            // and "X1" the summary reads "...illegal device, 'X1'. ...".
            string text = string.Format(summary, partNumber);

            // CyFormatMsg must assign msgLoc through its out parameter, so the NONE value here is
            // replaced, and the location it yields is what ShowMsg receives.
            CyDocLoc msgLoc = CyDocLoc.NONE;
            // CMSG_FMT_SETTING takes only the formatted text, while the file-path and app-name
            // formats used elsewhere in this class take one extra trailing argument.
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0254",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            // Both the formatted msg and the plain text are handed over together with the
            // description; the trailing null arguments are the same in every ShowMsg call in this
            // class.
            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0254",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_MESSAGE_BOX,
                CyStsMsgResult.OK, msgLoc,
                null, null, null, null, null);

            // The dialog result is passed back untouched, so DeviceRetargetingDisabled returns the
            // same value.
            return diaResu;
        }

        /// <summary>
        /// Descriptive alias that behaves exactly like M0254.
        /// </summary>
        internal static CyDialogResult DeviceRetargetingDisabled(
            CyStsMsgMgr msgMgr, string partNumber)
        {
            // Straight forward of both arguments.
            return M0254(msgMgr, partNumber);
        }

        /// <summary>
        /// Notice variant: rather than waiting on a dialog, it returns the CyStsMsg that ShowNotice
        /// produces for the given set, project id, agent and locations. The manager is read from
        /// set, so a null set throws NullReferenceException before any text is built.
        /// </summary>
        public static CyStsMsg M0255(
            CyStsMsgNoticeSet set, Guid? projectID, object agent,
            IEnumerable<CyDocLoc> locs, string msgSrcFile,
            string depShortName, string depPath)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;

            // Two placeholders, filled in order: the dependency's short name, then its path.
            string fmt = "Unable to find dependency '{0}' at '{1}'. Please verify your project dependencies are correct.";
            string descFmt = @"
      The named project dependency cannot be found on disk at the given path. Make sure all project 
      dependencies are available and the dependencies listed in the project dependency dialog are correct.
    ";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0255", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0255", descFmt);

            // With "lib" and "deps/lib" and the default text this gives "Unable to find dependency
            // 'lib' at 'deps/lib'. Please verify your project dependencies are correct."
            string text = string.Format(summary, depShortName, depPath);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            // CMSG_FMT_TEXT_AND_FILE_PATH pairs the text with msgSrcFile, the one extra argument
            // this format takes.
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0255",
                CyStsMsgFormat.CMSG_FMT_TEXT_AND_FILE_PATH, text, msgSrcFile);

            // ShowNotice takes text and desc directly, together with locs and agent, at error
            // level as a confirm-query type.
            return msgMgr.ShowNotice(set, projectID,
                "prj", "M0255", text, desc, locs, agent,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_CONFIRM_QUERY);
        }

        /// <summary>
        /// Descriptive alias that forwards all seven arguments to M0255 in the same order.
        /// </summary>
        public static CyStsMsg UnableToFindDependency(
            CyStsMsgNoticeSet set, Guid? projectID, object agent,
            IEnumerable<CyDocLoc> locs, string msgSrcFile,
            string depShortName, string depPath)
        {
            return M0255(set, projectID, agent, locs, msgSrcFile, depShortName, depPath);
        }

        /// <summary>
        /// Reports a sample project that could not be opened; msgSrcFile is attached through the
        /// file-path format, not through the summary.
        /// </summary>
        internal static CyDialogResult M0256(CyStsMsgMgr msgMgr, string msgSrcFile)
        {
            string fmt = "The sample project cannot be opened.";
            string descFmt = "The project file was not found on the file system. Click the Refresh button to update the kits/sample projects displayed and choose a new project from the updated list. (You can also re-install the kits to try and recover the lost sample project.)";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0256", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0256", descFmt);

            // Even with no arguments, string.Format still parses the template, so any brace in a
            // localized summary must be doubled; a stray {0} would throw FormatException because
            // no argument is supplied.
            string text = string.Format(summary);
            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0256",
                CyStsMsgFormat.CMSG_FMT_TEXT_AND_FILE_PATH, text, msgSrcFile);

            // Raised at TIP level rather than ERROR, as a confirm query with only OK.
            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0256",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_TIP,
                CyStsMsgType.CMSG_TYPE_CONFIRM_QUERY,
                CyStsMsgResult.OK, msgLoc,
                null, null, null, null, null);

            return diaResu;
        }

        /// <summary>
        /// Descriptive alias of M0256.
        /// </summary>
        internal static CyDialogResult KitPrjNotFound(CyStsMsgMgr msgMgr, string msgSrcFile)
        {
            return M0256(msgMgr, msgSrcFile);
        }

        /// <summary>
        /// Reports that copying a sample project failed, with the source, destination and error
        /// text placed in the summary.
        /// </summary>
        internal static CyDialogResult M0257(
            CyStsMsgMgr msgMgr, string sourcePath, string destPath, string errMsg)
        {
            // The escaped quotes become literal quote characters around each path, and errMsg ends
            // up inside parentheses.
            string fmt = "A copy of the sample project cannot be opened. Unable to copy \"{0}\" to \"{1}\": ({2})";
            string descFmt = "The source path could not be copied to the destination path for the reason specified in the error message. As a result, no action will be taken (the project will not be copied or opened). Fix the cause of the failure specified in the message and try the copy operation again.";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0257", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0257", descFmt);

            // With "a", "b" and "access denied" the default text becomes: A copy of the sample
            // project cannot be opened. Unable to copy "a" to "b": (access denied)
            string text = string.Format(summary, sourcePath, destPath, errMsg);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0257",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0257",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_MESSAGE_BOX,
                CyStsMsgResult.OK, msgLoc,
                null, null, null, null, null);

            return diaResu;
        }

        /// <summary>
        /// Descriptive alias of M0257.
        /// </summary>
        internal static CyDialogResult CannotCopyPrj(
            CyStsMsgMgr msgMgr, string sourcePath, string destPath, string errMsg)
        {
            return M0257(msgMgr, sourcePath, destPath, errMsg);
        }

        /// <summary>
        /// Asks about overwriting an existing kit directory; dirPath opens the summary, e.g.
        /// "kits/demo already exists. Do you want to overwrite files in this directory?"
        /// </summary>
        internal static CyDialogResult M0258(CyStsMsgMgr msgMgr, string dirPath)
        {
            string fmt = "{0} already exists. Do you want to overwrite files in this directory?";
            string descFmt = "A kit is being copied to a location to which it has already been copied. Continuing the copy operation may cause files to be overwritten. To ensure no data is lost, click No and attempt the copy to a different location.";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0258", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0258", descFmt);

            string text = string.Format(summary, dirPath);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0258",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            // Requests the YES_NO button set. In this class only this call and the ones in M0262
            // and M0263 do so; every other ShowMsg call requests OK.
            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0258",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_CONFIRM_QUERY,
                CyStsMsgResult.YES_NO, msgLoc,
                null, null, null, null, null);

            return diaResu;
        }

        /// <summary>
        /// Descriptive alias of M0258.
        /// </summary>
        internal static CyDialogResult OverWriteKitFiles(CyStsMsgMgr msgMgr, string dirPath)
        {
            return M0258(msgMgr, dirPath);
        }

        /// <summary>
        /// Public worker for the New Project dialog: the caller's error text follows a fixed lead
        /// sentence.
        /// </summary>
        public static CyDialogResult M0259(
            CyStsMsgMgr msgMgr, string errorMsg)
        {
            string fmt = "Unable to proceed with project creation. {0}";
            string descFmt = @"
      Invalid data has been entered in the New Project dialog. Correct the specified error to move forward.
    ";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0259", fmt);

            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0259", descFmt);

            // With "Name is empty." the default result is "Unable to proceed with project
            // creation. Name is empty."
            string text = string.Format(summary, errorMsg);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0259",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0259",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_MESSAGE_BOX,
                CyStsMsgResult.OK, msgLoc,
                null, null, null, null, null);

            return diaResu;
        }

        /// <summary>
        /// Descriptive alias of M0259.
        /// </summary>
        public static CyDialogResult NewProjDataInvalid(
            CyStsMsgMgr msgMgr, string errorMsg)
        {
            return M0259(msgMgr, errorMsg);
        }

        /// <summary>
        /// Same shape as M0259, but its description refers to the Example Project dialog and the
        /// error text goes at the end of the summary.
        /// </summary>
        public static CyDialogResult M0260(
            CyStsMsgMgr msgMgr, string errorMsg)
        {
            string fmt = "Invalid data has been entered. Correct the following error and try again. {0}";
            string descFmt = @"
      Invalid data has been entered in the Example Project dialog. Correct the specified error to move forward.
    ";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0260", fmt);

            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0260", descFmt);

            // errorMsg follows "try again." after one space; a null error leaves a trailing space.
            string text = string.Format(summary, errorMsg);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0260",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0260",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_MESSAGE_BOX,
                CyStsMsgResult.OK, msgLoc,
                null, null, null, null, null);

            return diaResu;
        }

        /// <summary>
        /// Descriptive alias of M0260.
        /// </summary>
        public static CyDialogResult ExampleProjDataInvalid(
            CyStsMsgMgr msgMgr, string errorMsg)
        {
            return M0260(msgMgr, errorMsg);
        }

        /// <summary>
        /// Public worker that reports a failed project creation with the caller's reason appended.
        /// </summary>
        public static CyDialogResult M0261(
            CyStsMsgMgr msgMgr, string errorMsg)
        {
            string fmt = "Failed to create project. {0}";
            string descFmt = @"
      Project creation has failed. See summary for details.
    ";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0261", fmt);

            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0261", descFmt);

            // With "Disk full." the default summary becomes "Failed to create project. Disk full."
            string text = string.Format(summary, errorMsg);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0261",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0261",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_MESSAGE_BOX,
                CyStsMsgResult.OK, msgLoc,
                null, null, null, null, null);
            return diaResu;
        }

        /// <summary>
        /// Declared with this on msgMgr, so it can also be called as
        /// msgMgr.NewPrjCreationFailed(errorMsg); in this class it is the only method declared this
        /// way.
        /// </summary>
        public static CyDialogResult NewPrjCreationFailed(
            this CyStsMsgMgr msgMgr, string errorMsg)
        {
            // Forwards the manager and the error text unchanged.
            return M0261(msgMgr, errorMsg);
        }

        /// <summary>
        /// Takes no input beyond the manager, so the summary and description come entirely from the
        /// localized or default text.
        /// </summary>
        public static CyDialogResult M0262(
            CyStsMsgMgr msgMgr)
        {
            // If project is created in a different time zone setting after the current computer time
            // You will be asked to  generate code before export
            string fmt = "One or more project files of the project have time set in the future.";
            string descFmt = @"
      This warning is shown because the project has been created in a time zone ahead of the computer current time zone.
      If you click ""Yes"", the project code generation process will begin. And if successful, the ""IDE Export Wizard"" dialog will open. 
      If you click ""No"", you will skip the code generation process and the ""IDE Export Wizard"" dialog will open.
    ";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0262", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0262", descFmt);

            // No arguments are passed, so the same brace rule applies as in M0256.
            string text = string.Format(summary);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0262",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            // The description talks about Yes and No, and this call passes CyStsMsgResult.YES_NO.
            // Callers can only rely on what the returned result actually contains.
            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0262",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_CONFIRM_QUERY,
                CyStsMsgResult.YES_NO, msgLoc,
                null, null, null, null, null);

            return diaResu;
        }

        /// <summary>
        /// Descriptive alias of M0262.
        /// </summary>
        public static CyDialogResult TimeUpdateMayNeeded(
            CyStsMsgMgr msgMgr)
        {
            return M0262(msgMgr);
        }

        /// <summary>
        /// The summary template here is only the caller's text padded with one space on each side,
        /// so the caller supplies the whole visible sentence.
        /// </summary>
        public static CyDialogResult M0263(
            CyStsMsgMgr msgMgr, string errorMsg)
        {
            // If target project is not up-to-date
            // You will be asked to  generate code before export
            string fmt = " {0} ";
            string descFmt = @"
      One or more project files of the project have time set in the future, or a new file has been added to the project. 
      If any file has been added; a build is required to update the project. If you click ""Yes"", the project code generation process will begin. 
      After a successful build, the ""IDE Export Wizard"" dialog will open. If the project is created in the future time and no new file 
      has been added to the project, you may skip the code generation process. 
      If you click ""No"", you will skip the code generation process and the ""IDE Export Wizard"" dialog will open.
    ";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0263", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0263", descFmt);

            // With "Build required." the default result is " Build required. "; a localized
            // template may add wording around the placeholder.
            string text = string.Format(summary, errorMsg);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0263",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            // Error-level confirm query with YES_NO, the same button set as M0262.
            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0263",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_CONFIRM_QUERY,
                CyStsMsgResult.YES_NO, msgLoc,
                null, null, null, null, null);

            return diaResu;
        }

        /// <summary>
        /// Descriptive alias of M0263.
        /// </summary>
        public static CyDialogResult CodeGenMayNeededBeforeExport(
            CyStsMsgMgr msgMgr, string errorMsg)
        {
            return M0263(msgMgr, errorMsg);
        }

        /// <summary>
        /// Reports a corrupt item removed while a project was loading, naming the item type, the
        /// project and the error.
        /// </summary>
        public static CyDialogResult M0264(
            CyStsMsgMgr msgMgr,
            string itemType, string prjName, string errMsg)
        {
            string fmt = "A corrupt '{0}' has been removed from the project, {1}. {2}";
            string descFmt = @"
      During the loading of a project a corrupt item was encountered. This item has been removed from the project.
    ";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0264", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0264", descFmt);

            // Arguments fill {0}, {1} and {2} in this order. With "schematic", "Demo" and "Bad
            // XML." the default gives "A corrupt 'schematic' has been removed from the project,
            // Demo. Bad XML."
            string text = string.Format(summary, itemType, prjName, errMsg);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0264",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0264",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_MESSAGE_BOX,
                CyStsMsgResult.OK, msgLoc,
                null, null, null, null, null);

            return diaResu;
        }

        /// <summary>
        /// Descriptive alias of M0264.
        /// </summary>
        public static CyDialogResult CorruptItemDeserialized(
            CyStsMsgMgr msgMgr,
            string itemType, string prjName, string errMsg)
        {
            return M0264(msgMgr, itemType, prjName, errMsg);
        }

        /// <summary>
        /// Reports a missing bootloader output file, named by fileName, that code sharing needs.
        /// </summary>
        public static CyDialogResult M0265(
            CyStsMsgMgr msgMgr, string fileName)
        {
            string fmt = "Could not find bootloader output file {0}, which is required for code sharing.";
            string descFmt = @"
      The symbol location file required for code sharing could not be found in the bootloader project's output directory. 
      This can occur if the bootloader build is not up-to-date, or if the bootloader and bootloadable are not 
      built with the same toolchain.
    ";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0265", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0265", descFmt);

            // With "boot.sym" the default gives "Could not find bootloader output file boot.sym,
            // which is required for code sharing."
            string text = string.Format(summary, fileName);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0265",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0265",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_MESSAGE_BOX,
                CyStsMsgResult.OK, msgLoc,
                null, null, null, null, null);

            return diaResu;
        }

        /// <summary>
        /// Forwards to M0265 unchanged.
        /// </summary>
        public static CyDialogResult CodeSharingToolchainMismatch(
            CyStsMsgMgr msgMgr, string fileName)
        {
            // Passes fileName straight through.
            return M0265(msgMgr, fileName);
        }

        /// <summary>
        /// Reports shared code that differs between an exporting and an importing instance;
        /// msgAppName is used only when CyFormatMsg formats the message.
        /// </summary>
        internal static CyDialogResult M0266(
            CyStsMsgMgr msgMgr, string msgAppName,
            string exportingInst, string exportingComp, string importingInst, string importingComp)
        {
            // The default template opens with a newline plus indentation and closes with a newline
            // plus spaces, and those characters stay in text for both CyFormatMsg and ShowMsg.
            string fmt = "\n      Shared code exported by instance {0} of component {1} is not identical to code expected by instance {2} of component {3}.\n    ";
            string descFmt = @"
      Code which is shared between a bootloader and a bootloadable must be identical between the two designs. 
      Confirm that the components and versions are the same, and check the component datasheet for possible 
      conflicting configuration settings.
    ";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0266", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0266", descFmt);

            // Order is exporting instance, exporting component, importing instance, importing
            // component. With "U1", "Boot", "U2", "Boot" the text says instance U1 of component
            // Boot differs from instance U2 of component Boot.
            string text = string.Format(summary,
                exportingInst, exportingComp, importingInst, importingComp);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            // CMSG_FMT_TEXT_AND_APP_NAME pairs the text with msgAppName, which the summary itself
            // never contains.
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0266",
                CyStsMsgFormat.CMSG_FMT_TEXT_AND_APP_NAME,
                text, msgAppName);

            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0266",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_MESSAGE_BOX,
                CyStsMsgResult.OK, msgLoc,
                null, null, null, null, null);

            return diaResu;
        }

        /// <summary>
        /// Descriptive alias that forwards all six arguments to M0266 in the same order.
        /// </summary>
        internal static CyDialogResult ErrorCodeSharingNotIdentical(
            CyStsMsgMgr msgMgr, string msgAppName,
            string exportingInst, string exportingComp, string importingInst, string importingComp)
        {
            return M0266(msgMgr, msgAppName, exportingInst, exportingComp, importingInst, importingComp);
        }

        /// <summary>
        /// Reports a toolchain setting value that cannot be used together with code sharing.
        /// </summary>
        internal static CyDialogResult M0267(
            CyStsMsgMgr msgMgr, string msgAppName, string settingName, string settingValue)
        {
            string fmt = "\n      The toolchain setting {0} cannot be set to {1} when code sharing is in use.\n    ";
            string descFmt = @"
        When sharing code between a bootloader and bootloadable image, some toolchain settings 
        (particularly optimizations) cannot be safely used. Please change the problematic setting.
    ";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0267", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0267", descFmt);

            // With "Optimization" and "Speed" the text reads "The toolchain setting Optimization
            // cannot be set to Speed when code sharing is in use.", wrapped in the template's
            // newlines and spaces.
            string text = string.Format(summary, settingName, settingValue);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            // Uses the same app-name format as M0266.
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0267",
                CyStsMsgFormat.CMSG_FMT_TEXT_AND_APP_NAME,
                text, msgAppName);

            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0267",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_MESSAGE_BOX,
                CyStsMsgResult.OK, msgLoc,
                null, null, null, null, null);

            return diaResu;
        }

        /// <summary>
        /// Descriptive alias of M0267.
        /// </summary>
        internal static CyDialogResult UnsafeCodeSharingToolchainSetting(
            CyStsMsgMgr msgMgr, string msgAppName, string settingName, string settingValue)
        {
            return M0267(msgMgr, msgAppName, settingName, settingValue);
        }

        /// <summary>
        /// Notice worker for a build that will soon expire. daysLeft is an int, and it is shown
        /// only in the summary.
        /// </summary>
        internal static CyStsMsg M0268(
            CyStsMsgNoticeSet set, Guid? projectID, object agent,
            IEnumerable<CyDocLoc> locs, int daysLeft)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;

            string fmt = "This build expires in {0} days. Please contact Galdenia to get the latest release before this occurs.";
            string descFmt = "This build is set to expire. You will need an updated release of this software after the advertised days runs out.";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0268", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0268", descFmt);

            // daysLeft is boxed and formatted with the current culture, and its value is inserted
            // without any range check: 14 gives "This build expires in 14 days. ...", and 0 or -1
            // appear the same way.
            string text = string.Format(summary, daysLeft);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0268",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            // Error level combined with the TIP message type.
            return msgMgr.ShowNotice(set, projectID,
                "prj", "M0268", text, desc, locs, agent,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_TIP);
        }

        /// <summary>
        /// Descriptive alias of M0268.
        /// </summary>
        internal static CyStsMsg ExpiringBuild(
            CyStsMsgNoticeSet set, Guid? projectID, object agent,
            IEnumerable<CyDocLoc> locs, int daysLeft)
        {
            return M0268(set, projectID, agent, locs, daysLeft);
        }

        /// <summary>
        /// Notice worker with no message-specific input; its default summary and description are
        /// the same sentence.
        /// </summary>
        internal static CyStsMsg M0269(
            CyStsMsgNoticeSet set, Guid? projectID, object agent,
            IEnumerable<CyDocLoc> locs)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;

            string fmt = "This build is expired and can no longer be used to build PrivoNo firmware. Please contact Galdenia for the latest release.";
            string descFmt = "This build is expired and can no longer be used to build PrivoNo firmware. Please contact Galdenia for the latest release.";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0269", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0269", descFmt);

            // Template with no arguments, so literal braces must be doubled here as well.
            string text = string.Format(summary);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0269",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            // Same error level as M0268, but with the message-box type instead of a tip.
            return msgMgr.ShowNotice(set, projectID,
                "prj", "M0269", text, desc, locs, agent,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_MESSAGE_BOX);
        }

        /// <summary>
        /// Descriptive alias of M0269.
        /// </summary>
        internal static CyStsMsg ExpiredBuild(
            CyStsMsgNoticeSet set, Guid? projectID, object agent,
            IEnumerable<CyDocLoc> locs)
        {
            return M0269(set, projectID, agent, locs);
        }

        /// <summary>
        /// The default summary is only "{0}", so the caller's errMsg is the whole summary, and the
        /// fixed context appears only in the description.
        /// </summary>
        internal static CyDialogResult M0270(
            CyStsMsgMgr msgMgr, string errMsg)
        {
            string fmt = "{0}";
            string descFmt = "Can not open one of the documents specified as the example project start document in the project xml file.";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0270", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0270", descFmt);

            // With the default template, "start.doc missing" comes out unchanged; a null errMsg
            // leaves an empty summary.
            string text = string.Format(summary, errMsg);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0270",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0270",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_MESSAGE_BOX,
                CyStsMsgResult.OK, msgLoc,
                null, null, null, null, null);

            return diaResu;
        }

        /// <summary>
        /// Descriptive alias of M0270.
        /// </summary>
        internal static CyDialogResult CantOpenExmpPrjFile(
            CyStsMsgMgr msgMgr, string errMsg)
        {
            return M0270(msgMgr, errMsg);
        }

        /// <summary>
        /// Notice worker that passes the error text through as the whole summary, like M0270, with
        /// the manager taken from set.
        /// </summary>
        public static CyStsMsg M0271(
            CyStsMsgNoticeSet set, Guid? projectID, object agent,
            IEnumerable<CyDocLoc> locs, string errMsg)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;

            string fmt = "{0}";
            string descFmt = @"
      Could not construct one of the file paths in the project.
    ";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0271", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0271", descFmt);

            // Same pass-through formatting: the text equals errMsg unless a localized template
            // adds wording.
            string text = string.Format(summary, errMsg);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0271",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            // Error-level notice with the message-box type, returned to the caller as a CyStsMsg.
            return msgMgr.ShowNotice(set, projectID,
                "prj", "M0271", text, desc, locs, agent,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_MESSAGE_BOX);
        }

        /// <summary>
        /// Descriptive alias of M0271.
        /// </summary>
        public static CyStsMsg FailedToConstructPath(
            CyStsMsgNoticeSet set, Guid? projectID, object agent,
            IEnumerable<CyDocLoc> locs, string errMsg)
        {
            return M0271(set, projectID, agent, locs, errMsg);
        }

        /// <summary>
        /// Reports errors met while loading dependencies, with the caller's text as the whole
        /// summary.
        /// </summary>
        public static CyDialogResult M0272(
            CyStsMsgMgr msgMgr, string errMsg)
        {
            string fmt = "{0}";
            string descFmt = @"
      An error occurred while loading project dependencies. The unresolvable dependencies will be removed.
    ";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0272", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0272", descFmt);

            string text = string.Format(summary, errMsg);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0272",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            // A confirm query that offers only OK, at error level.
            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0272",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_CONFIRM_QUERY,
                CyStsMsgResult.OK, msgLoc,
                null, null, null, null, null);

            return diaResu;
        }

        /// <summary>
        /// Descriptive alias of M0272.
        /// </summary>
        public static CyDialogResult FaildDeserializationCleanup(
            CyStsMsgMgr msgMgr, string errMsg)
        {
            return M0272(msgMgr, errMsg);
        }

        /// <summary>
        /// Tells the user that the chosen file extension belongs to another template. It is shown
        /// as a TIP-type message at error level with OK.
        /// </summary>
        public static CyDialogResult M0273(
            CyStsMsgMgr msgMgr, string extension,
            string chosenTemplateName, string extMatchingTemplateName)
        {
            // The escaped quotes and surrounding newlines belong to the text. With ".c", "Header"
            // and "C File" the quoted sentence names .c as the wrong extension for Header and
            // suggests C File.
            string fmt = "\n      \"You have chosen the wrong file extension {0} for the chosen template {1}. Please use the correct template {2} or change the extension.\"\n    ";
            // In a verbatim literal a doubled quote is one quote character, so the default
            // description is also wrapped in quotes.
            string descFmt = @"
      ""A template matching your selected extension already exist in the dialog, please choose that template or change the extension.""
    ";

            string summary = msgMgr.GetLocalizedSummary(
                "prj", "M0273", fmt);
            string desc = msgMgr.GetLocalizedDesc(
                "prj", "M0273", descFmt);

            // The three arguments fill {0}, {1} and {2} in the order shown.
            string text = string.Format(summary,
                extension,
                chosenTemplateName,
                extMatchingTemplateName);

            CyDocLoc msgLoc = CyDocLoc.NONE;
            string msg = msgMgr.CyFormatMsg(out msgLoc,
                "prj", "M0273",
                CyStsMsgFormat.CMSG_FMT_SETTING, text);

            CyDialogResult diaResu = msgMgr.ShowMsg(
                "prj", "M0273",
                msg, text, desc, null,
                CyStsMsgLevel.CMSG_LEVEL_ERROR,
                CyStsMsgType.CMSG_TYPE_TIP,
                CyStsMsgResult.OK, msgLoc,
                null, null, null, null, null);

            return diaResu;
        }

        /// <summary>
        /// Descriptive alias that forwards all three strings to M0273 in the same order.
        /// </summary>
        public static CyDialogResult WrongTemplateChosen(
            CyStsMsgMgr msgMgr, string extension,
            string chosenTemplateName, string extMatchingTemplateName)
        {
            return M0273(msgMgr, extension, chosenTemplateName, extMatchingTemplateName);
        }
    }
}
