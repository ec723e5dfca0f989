/*
 * Shows the project-management messages with ids M0274 to M0295, each as a pair of methods: an
 * id-named method builds the text, and a descriptively named wrapper forwards its arguments to it
 * unchanged. Every id-named method looks up a localized summary and description under the category
 * "prj" and its id, then fills only the summary's placeholders with string.Format; descriptions
 * are shown as looked up. The summary then goes to CyFormatMsg, which sets the document location
 * through an out parameter. Dialog messages go to ShowMsg and return the user's CyDialogResult.
 * Notice messages take their manager from a CyStsMsgNoticeSet, go to ShowNotice and return a
 * CyStsMsg.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;

using CyDialogResult = NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult;

namespace NorleNo.Common.ProjMgmt
{
    public static partial class prj
    {
        /// <summary>
        /// Reports a failure to load dependencies as an ERROR message with OK as the only button
        /// set, and returns the dialog result. errMsg fills {0}: "X.dll not found" gives "Unable to
        /// initialize system dependencies. X.dll not found". A null errMsg formats as an empty
        /// string and leaves the trailing space.
        /// </summary>
        public static CyDialogResult M0274(CyStsMsgMgr/*!*/ msgMgr, string/*!*/ errMsg)
        {
            // make the messages
            string summarryFmt = "Unable to initialize system dependencies. {0}";
            string descFmt = "\r\n      An error occurred while loading project dependencies. This will prevent PrivoNo Creator from running properly.  Make sure PrivoNo Creator was installed properly and try again.\r\n    ";
            // The lookup is keyed by "prj" and "M0274", and the English text is handed in with the
            // key. Whatever text comes back is what gets formatted. A returned text without {0}
            // drops errMsg without error, but a {1} or higher throws FormatException, because only
            // one argument is supplied.
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0274", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0274", descFmt);
            // Formatting must come after the lookup, because the placeholders live in the
            // looked-up text. Only the format text is parsed for braces; braces inside errMsg are
            // inserted literally.
            summarry = string.Format(summarry, errMsg);

            // show the message
            CyDocLoc docLoc;
            // CyFormatMsg gets the already filled summary and FORMAT_WITH_DOCLOC. It returns the
            // full text for the dialog and assigns docLoc, which has to be set here before ShowMsg
            // can read it.
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0274", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            // ShowMsg receives the full text and the plain summary, the description, no custom UI
            // (null), level INFORMATION, type ERROR and the OK button set. The id is passed again
            // so the shown message stays tied to M0274.
            return (msgMgr.ShowMsg("prj", "M0274", fullMsg, summarry,
                                desc, null,
                                CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.ERROR,
                                CyStsMsgResult.OK, docLoc));


        }

        /// <summary>
        /// Forwards to M0274 and returns its dialog result unchanged.
        /// </summary>
        public static CyDialogResult FaildToInitializeSystemDependencies(CyStsMsgMgr/*!*/ msgMgr, string/*!*/ errMsg)
        {
            return M0274(msgMgr, errMsg);
        }

        /// <summary>
        /// Shows an INFORMATION message about building component customizers, with OK as the only
        /// button set; it takes no text arguments.
        /// </summary>
        public static CyDialogResult M0275(CyStsMsgMgr/*!*/ msgMgr)
        {
            // make the messages
            string summarryFmt = "Building component customizers (dialogs). This is a one-time task that may take a minute or two to complete.";
            string descFmt = "\r\n      Your project will be created immediately after this task completes.\r\n    ";
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0275", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0275", descFmt);
            // string.Format with no arguments still parses its text. Doubled braces such as {{
            // collapse to one, and any {n} placeholder in the localized summary throws
            // FormatException, because there is nothing to fill it.
            summarry = string.Format(summarry);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0275", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            return (msgMgr.ShowMsg("prj", "M0275", fullMsg, summarry,
                                desc, null,
                                CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.INFORMATION,
                                CyStsMsgResult.OK, docLoc));
        }

        /// <summary>
        /// Forwards to M0275; the caller gets M0275's result as is.
        /// </summary>
        public static CyDialogResult CustomizerBuildSlow(CyStsMsgMgr/*!*/ msgMgr)
        {
            return M0275(msgMgr);
        }

        /// <summary>
        /// Same shape as M0274, for a failed save as a My Template project: type ERROR, OK only,
        /// errMsg into {0}.
        /// </summary>
        public static CyDialogResult M0276(CyStsMsgMgr/*!*/ msgMgr, string/*!*/ errMsg)
        {
            // make the messages
            string summarryFmt = "Unable to save the project as a My Template project. {0}";
            string descFmt = "\r\n      An error has occurred while attempting to save the project as a My Template project. Please fix the error and try again.\r\n    ";
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0276", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0276", descFmt);
            // With errMsg "Access denied." the summary reads "Unable to save the project as a My
            // Template project. Access denied."
            summarry = string.Format(summarry, errMsg);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0276", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            return (msgMgr.ShowMsg("prj", "M0276", fullMsg, summarry,
                                desc, null,
                                CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.ERROR,
                                CyStsMsgResult.OK, docLoc));


        }

        /// <summary>
        /// Forwards errMsg unchanged to M0276.
        /// </summary>
        public static CyDialogResult FailedToCopyProjectAsMyTemplates(CyStsMsgMgr/*!*/ msgMgr, string/*!*/ errMsg)
        {
            return M0276(msgMgr, errMsg);
        }

        /// <summary>
        /// Declared internal, so only code in this assembly can call it. Reports a template created
        /// with missing files as INFORMATION with OK. missingFiles is inserted as one string, so
        /// joining several names is left to the caller.
        /// </summary>
        internal static CyDialogResult M0277(CyStsMsgMgr/*!*/ msgMgr, string/*!*/ missingFiles)
        {
            // make the messages
            string summarryFmt = "\n      The template project was created successfully with missing files. The following files were not found on disk and therefore could not be included in the template project: {0}\n    ";
            string descFmt = "The template project was created successfully, but not all files referenced could be included.";
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0277", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0277", descFmt);
            // With missingFiles "a.c, b.h" the list lands right after the colon, followed by the
            // summary's own trailing line break and spaces.
            summarry = string.Format(summarry, missingFiles);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0277", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            return (msgMgr.ShowMsg("prj", "M0277", fullMsg, summarry,
                                desc, null,
                                CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.INFORMATION,
                                CyStsMsgResult.OK, docLoc));


        }

        /// <summary>
        /// Internal like M0277, and forwards missingFiles to it unchanged.
        /// </summary>
        internal static CyDialogResult CopyMyTemplatesSucceededWithMissingFiles(CyStsMsgMgr/*!*/ msgMgr, string/*!*/ missingFiles)
        {
            return M0277(msgMgr, missingFiles);
        }

        /// <summary>
        /// Internal INFORMATION message with OK and no text arguments, about relative dependency
        /// paths in a newly created My Template.
        /// </summary>
        internal static CyDialogResult M0278(CyStsMsgMgr/*!*/ msgMgr)
        {
            // make the messages
            string summarryFmt = "\n      The created My Template contains relative dependency paths.\n    ";
            string descFmt = "\r\n      The created My Template contains relative paths to other projects as dependencies. These dependencies will no longer work.\r\n    ";
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0278", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0278", descFmt);
            // Same argument-free formatting as in M0275; a {n} in the localized text would throw
            // here.
            summarry = string.Format(summarry);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0278", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            return (msgMgr.ShowMsg("prj", "M0278", fullMsg, summarry,
                                desc, null,
                                CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.INFORMATION,
                                CyStsMsgResult.OK, docLoc));


        }

        /// <summary>
        /// Internal wrapper that forwards to M0278.
        /// </summary>
        internal static CyDialogResult MyTemplatesContainsProjectDependencies(CyStsMsgMgr/*!*/ msgMgr)
        {
            return M0278(msgMgr);
        }

        /// <summary>
        /// Sends a WARNING about overwriting the makefile outputs. It passes CyStsMsgResult.OK, so
        /// no yes/no choice is requested from the user in this message.
        /// </summary>
        public static CyDialogResult M0279(CyStsMsgMgr/*!*/ msgMgr)
        {
            // make the messages
            string summarryFmt = "\n      A Makefile already exists. Exporting to Makefile will cause the files app_source.mk, gen_source.mk, platform_debug.mk/platform_release.mk, and makefile to be overwritten.";
            string descFmt = "\r\n      If you have modified the existing Makefile, you may want to save the modified files somewhere else before proceeding with the export.\r\n    ";
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0279", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0279", descFmt);
            // No placeholders are filled; the call only unescapes doubled braces in the looked-up
            // text.
            summarry = string.Format(summarry);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0279", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            return (msgMgr.ShowMsg("prj", "M0279", fullMsg, summarry,
                                desc, null, CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.WARNING,
                                CyStsMsgResult.OK, docLoc));
        }

        /// <summary>
        /// Warn the user about exporting when a makefile already exists.
        /// </summary>
        public static CyDialogResult MakefileAlreadyExisting(CyStsMsgMgr/*!*/ msgMgr)
        {
            // Returns M0279's dialog result unchanged.
            return M0279(msgMgr);
        }

        /// <summary>
        /// Takes two placeholders: illegalPartName fills {0} and archName fills {1}. For part
        /// "XYZ123" and architecture "ArchA" the summary starts "The device specified, XYZ123,
        /// cannot be found for the selected architecture, ArchA." The message is shown as ERROR
        /// with OK.
        /// </summary>
        public static CyDialogResult M0280(CyStsMsgMgr/*!*/ msgMgr, string/*!*/ illegalPartName, string/*!*/ archName)
        {
            // make the messsages
            string summarryFmt = "The device specified, {0}, cannot be found for the selected architecture, {1}. Enter a supported part number or launch the device selector to find one.";
            string descFmt = "\r\n      The part number entered doesn't match any in our database. Enter a supported part number to continue on.\r\n    ";
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0280", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0280", descFmt);
            // A localized text may swap the order of {0} and {1} and still get the right values,
            // because string.Format places arguments by index rather than by position.
            summarry = string.Format(summarry, illegalPartName, archName);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0280", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            return (msgMgr.ShowMsg("prj", "M0280", fullMsg, summarry,
                                desc, null,
                                CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.ERROR,
                                CyStsMsgResult.OK, docLoc));
        }

        /// <summary>
        /// Warn the user that the illegal part could not be found for the selected architecture.
        /// </summary>
        public static CyDialogResult DeviceNotFound(this CyStsMsgMgr/*!*/ msgMgr, string/*!*/ illegalPartName, string/*!*/ archName)
        {
            // DeviceNotFound is the only wrapper here declared as an extension method (this on
            // msgMgr), so it can be called as msgMgr.DeviceNotFound(part, arch). It forwards both
            // names to M0280 in the same order.
            return M0280(msgMgr, illegalPartName, archName);
        }

        /// <summary>
        /// Notice form rather than a dialog: the manager comes from the set, and the method returns
        /// the CyStsMsg from ShowNotice instead of a dialog result. partNumber fills {0} and errMsg
        /// fills {1}; "ABC1" and "Folder missing." give "Unable to find Peripheral Driver Library
        /// for ABC1. Folder missing."
        /// </summary>
        public static CyStsMsg M0281(CyStsMsgNoticeSet/*!*/ set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string partNumber, string errMsg)
        {
            // set.MsgMgr is read first, so a null set throws NullReferenceException before any
            // text is built.
            CyStsMsgMgr/*!*/ msgMgr = set.MsgMgr;

            // make the messages
            string summaryFmt = "Unable to find Peripheral Driver Library for {0}. {1}";
            string descFmt = "\r\n      Could not find the PDL PDSC file.\r\n    ";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0281", summaryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0281", descFmt);
            summary = string.Format(summary, partNumber, errMsg);

            // show the message
            CyDocLoc docLoc;
            // The full text returned here is not kept. The call still runs with the filled summary
            // and assigns docLoc.
            msgMgr.CyFormatMsg(out docLoc, "prj", "M0281", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summary);
            // ShowNotice receives the set, the optional projectID, the id, the summary, the
            // description, the caller's locs and agent, level INFORMATION and type ERROR. Unlike
            // ShowMsg, no button set is passed.
            return (msgMgr.ShowNotice(set, projectID, "prj", "M0281", summary, 
                    desc, locs, agent,
                                CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.ERROR));
        }

        /// <summary>
        /// Forwards all six arguments to M0281 in the same order.
        /// </summary>
        public static CyStsMsg FailedToFindPdlManifestFile(CyStsMsgNoticeSet/*!*/ set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string partNumber, string errMsg)
        {
            return M0281(set, projectID, agent, locs, partNumber, errMsg);
        }

        /// <summary>
        /// Asks whether files related to a project should be renamed with it. The caller's
        /// CyFileListDialog is passed to ShowMsg as custom UI, and the button set is YES_NO_CANCEL.
        /// The caller tells yes, no and cancel apart from the returned CyDialogResult.
        /// </summary>
        public static CyDialogResult M0282(CyStsMsgMgr/*!*/ msgMgr, CyFileListDialog/*!*/ custUI)
        {
            // make the messages
            string summarryFmt = "A project is being renamed. Would you like to rename these related files as well?";
            string descFmt = "\r\n      Optionally choose which project-related files should be renamed along with the project being renamed.\r\n    ";
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0282", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0282", descFmt);
            summarry = string.Format(summarry);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0282", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            return (msgMgr.ShowMsg("prj", "M0282", fullMsg, summarry,
                                desc, custUI, CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.INFORMATION,
                                CyStsMsgResult.YES_NO_CANCEL, docLoc));
        }

        /// <summary>
        /// Warn the user about trying to rename a project.
        /// </summary>
        public static CyDialogResult OptionallyRenameFiles(CyStsMsgMgr/*!*/ msgMgr, CyFileListDialog/*!*/ custUI)
        {
            // Forwards custUI unchanged and returns M0282's result.
            return M0282(msgMgr, custUI);
        }

        /// <summary>
        /// The default summary is just "{0}", so the caller's summary text is shown as given; any
        /// braces in it are not parsed, since it is an argument. The fixed description covers
        /// changes between multicore devices. The button set is YES_NO, so the result carries the
        /// user's answer.
        /// </summary>
        public static CyDialogResult M0283(CyStsMsgMgr/*!*/ msgMgr, string summary)
        {
            // make the messages
            string summarryFmt = "{0}";
            string descFmt = "\r\n      When changing to/from complex PrivoNo devices, PrivoNo Creator does not automatically rename or delete files for you, such as main*.c. You will need to manually create these files in your project and exclude other files you do not want built.\r\n      PrivoNo Creator also does not automatically modify files for you. Please revisit these files in the Build Settings dialog (on each file's right-click context menu) to select which core(s) you want to build these files for on the newly selected device.\r\n    ";
            // The looked-up text goes into dialogSummary. This keeps the summary parameter, which
            // supplies the {0} value, from being overwritten before formatting.
            string dialogSummary = msgMgr.GetLocalizedSummary("prj", "M0283", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0283", descFmt);
            // With summary "Files need attention." the dialog summary is exactly that text.
            dialogSummary = string.Format(dialogSummary, summary);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0283", CyStsMsgFormat.FORMAT_WITH_DOCLOC, dialogSummary);
            return (msgMgr.ShowMsg("prj", "M0283", fullMsg, dialogSummary,
                                desc, null,
                                CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.INFORMATION,
                                CyStsMsgResult.YES_NO, docLoc));
        }

        /// <summary>
        /// Warn the user in case missing or invalid files found upon device type change.
        /// </summary>
        public static CyDialogResult MissingOrInvalidMulticoreFiles(CyStsMsgMgr/*!*/ msgMgr, string summary)
        {
            // Forwards the summary text to M0283 unchanged.
            return M0283(msgMgr, summary);
        }

        /// <summary>
        /// INFORMATION message with OK and no text arguments, telling the user that component items
        /// can be added or removed only from the 'Components' tab.
        /// </summary>
        public static CyDialogResult M0284(CyStsMsgMgr/*!*/ msgMgr)
        {
            // make the messages
            string summarryFmt = "This operation cannot be completed from the currently selected tab. Component items can only be added/removed from the 'Components' tab.";
            string descFmt = "\r\n      Component items can only be added/removed from the 'Components' tab.\r\n    ";
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0284", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0284", descFmt);

            // Only unescapes doubled braces; a {n} in the localized text would throw
            // FormatException.
            summarry = string.Format(summarry);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0284", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            return (msgMgr.ShowMsg("prj", "M0284", fullMsg, summarry,
                                desc, null,
                                CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.INFORMATION,
                                CyStsMsgResult.OK, docLoc));
        }

        /// <summary>
        /// Tell the user that component items can only be added/removed from the Components tab.
        /// </summary>
        public static CyDialogResult CannotModifyFromNonComponentTab(CyStsMsgMgr/*!*/ msgMgr)
        {
            // Returns M0284's result unchanged.
            return M0284(msgMgr);
        }

        /// <summary>
        /// INFORMATION notice about files left with invalid properties after a device change. info
        /// fills the summary's "{0}" as given, and the caller's locs are passed through to
        /// ShowNotice.
        /// </summary>
        public static CyStsMsg M0285(CyStsMsgNoticeSet/*!*/ set, Guid? projectID, object agent, IEnumerable<CyDocLoc>/*!*/ locs, string info)
        {
            // set must be non-null, since its MsgMgr is read here before anything else.
            CyStsMsgMgr msgMgr = set.MsgMgr;

            // make the messages
            string summary = msgMgr.GetLocalizedSummary("prj", "M0285", "{0}");
            string desc = msgMgr.GetLocalizedDesc("prj", "M0285", "Files that now have invalid properties due to a recent device change: {0}. Please correct these files.");

            // With info "main_a.c, main_b.c" the notice summary is exactly "main_a.c, main_b.c".
            summary = string.Format(summary, info);
            CyDocLoc docLoc;
            // Called only to produce docLoc from the filled summary; the returned text is not
            // kept.
            msgMgr.CyFormatMsg(out docLoc, "prj", "M0285", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summary);
            return (msgMgr.ShowNotice(set, projectID, "prj", "M0285", summary,
                                            desc, locs, agent, CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.INFORMATION));
        }

        /// <summary>
        /// Warn the user about files that are invalid to be built due
        /// to multicore build setting.
        /// </summary>
        public static CyStsMsg MulticoreInvalidFilesToCorrect(CyStsMsgNoticeSet/*!*/ set, Guid? projectID, object agent, IEnumerable<CyDocLoc>/*!*/ locs, string info)
        {
            // Forwards all five arguments to M0285 in order.
            return M0285(set, projectID, agent, locs, info);
        }

        /// <summary>
        /// Same shape as M0285, for files that went missing after a device change, under id M0286
        /// with type INFORMATION.
        /// </summary>
        public static CyStsMsg M0286(CyStsMsgNoticeSet/*!*/ set, Guid? projectID, object agent, IEnumerable<CyDocLoc>/*!*/ locs, string info)
        {

            CyStsMsgMgr msgMgr = set.MsgMgr;

            // make the messages
            string summary = msgMgr.GetLocalizedSummary("prj", "M0286", "{0}");
            string desc = msgMgr.GetLocalizedDesc("prj", "M0286", "Files that are now missing due to a recent device change: {0}. Please add these files.");

            // The summary default is "{0}", so info becomes the whole summary text.
            summary = string.Format(summary, info);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "prj", "M0286", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summary);
            return (msgMgr.ShowNotice(set, projectID, "prj", "M0286", summary,
                                            desc, locs, agent, CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.INFORMATION));
        }

        /// <summary>
        /// Warn the user about files that are missing due
        /// to multicore build setting.
        /// </summary>
        public static CyStsMsg MulticoreMissingFilesToCorrect(CyStsMsgNoticeSet/*!*/ set, Guid? projectID, object agent, IEnumerable<CyDocLoc>/*!*/ locs, string info)
        {
            // Forwards all five arguments to M0286 in order.
            return M0286(set, projectID, agent, locs, info);
        }

        /// <summary>
        /// INFORMATION message with OK, shown with the caller's CyMessageBox passed to ShowMsg as
        /// custom UI. No arguments fill the summary.
        /// </summary>
        public static CyDialogResult M0287(CyStsMsgMgr/*!*/ msgMgr, CyMessageBox/*!*/ custUI)
        {
            // make the messages
            string summarryFmt = "You cannot create a project using an online code example, please install it then try again.";
            string descFmt = "\r\n      Your selected code example is available in Web Content Store, you need to install it before creating a project.\r\n    ";
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0287", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0287", descFmt);
            // Argument-free formatting again; only doubled braces are affected, and a {n} would
            // throw.
            summarry = string.Format(summarry);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0287", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            return (msgMgr.ShowMsg("prj", "M0287", fullMsg, summarry,
                                desc, custUI, CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.INFORMATION,
                                CyStsMsgResult.OK, docLoc));
        }

        /// <summary>
        /// Warn the user about using an online code example to create a project.
        /// </summary>
        public static CyDialogResult CannotCreateProjectFromParcel(CyStsMsgMgr/*!*/ msgMgr, CyMessageBox/*!*/ custUI)
        {
            // Forwards custUI to M0287 unchanged.
            return M0287(msgMgr, custUI);
        }

        /// <summary>
        /// The description default here comes from the resource ERROR_WHEN_INSTALL_PARCEL_DES
        /// rather than a literal. Like every description here, it is not formatted. The caller's
        /// CyMessageBox is passed as custom UI, with OK as the button set.
        /// </summary>
        public static CyDialogResult M0288(CyStsMsgMgr/*!*/ msgMgr, CyMessageBox/*!*/ custUI)
        {
            // make the messages
            string summarryFmt = "Some errors happened during the installation process.";
            string descFmt = Resources.ProjMgmt.Res.ERROR_WHEN_INSTALL_PARCEL_DES;
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0288", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0288", descFmt);
            summarry = string.Format(summarry);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0288", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            return (msgMgr.ShowMsg("prj", "M0288", fullMsg, summarry,
                                desc, custUI, CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.INFORMATION,
                                CyStsMsgResult.OK, docLoc));
        }

        /// <summary>
        /// Warn the user when there are some errors during install code example.
        /// </summary>
        public static CyDialogResult ErrorWhenInstallParcel(CyStsMsgMgr/*!*/ msgMgr, CyMessageBox/*!*/ custUI)
        {
            // Returns M0288's result unchanged.
            return M0288(msgMgr, custUI);
        }

        /// <summary>
        /// ERROR notice raised when the library driver is incompatible with a component. info is
        /// the component name for {0}: "UART" gives "...incompatible with the UART component used
        /// in the design, ...". The description default comes from a resource string.
        /// </summary>
        public static CyStsMsg M0289(CyStsMsgNoticeSet/*!*/ set, Guid? projectID, object agent, IEnumerable<CyDocLoc>/*!*/ locs, string info)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;

            // make the messages
            string summary = msgMgr.GetLocalizedSummary("prj", "M0289", "The Peripheral Driver Library (PDL) driver is incompatible with the {0} component used in the design, please install the latest PDL.");
            string desc = msgMgr.GetLocalizedDesc("prj", "M0289", Resources.ProjMgmt.Res.ERROR_PDL_VERSION_INCOMPATIBLE_DESC);

            summary = string.Format(summary, info);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "prj", "M0289", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summary);
            return (msgMgr.ShowNotice(set, projectID, "prj", "M0289", summary,
                                                desc, locs, agent, CyStsMsgLevel.INFORMATION,
                                                CyStsMsgType.ERROR));
        }

        /// <summary>
        /// Warn the user about PDL version incompatibility
        /// </summary>
        public static CyStsMsg ErrorPdlIncompatible(CyStsMsgNoticeSet/*!*/ set, Guid? projectID, object agent, IEnumerable<CyDocLoc>/*!*/ locs, string info)
        {
            // Forwards to M0289 and returns the notice it created.
            return M0289(set, projectID, agent, locs, info);
        }

        /// <summary>
        /// Counterpart of M0289 with type WARNING. It takes the same arguments and also reads its
        /// description from a resource. Its summary says there may be incompatibilities, rather
        /// than that there are.
        /// </summary>
        public static CyStsMsg M0290(CyStsMsgNoticeSet/*!*/ set, Guid? projectID, object agent, IEnumerable<CyDocLoc>/*!*/ locs, string info)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;

            // make the messages
            string summary = msgMgr.GetLocalizedSummary("prj", "M0290", "There may be incompatibilities between the Peripheral Driver Library (PDL) driver and the {0} component, please install the latest PDL.");
            string desc = msgMgr.GetLocalizedDesc("prj", "M0290", Resources.ProjMgmt.Res.WARNING_PDL_VERSION_INCOMPATIBLE_DESC);

            summary = string.Format(summary, info);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "prj", "M0290", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summary);
            return (msgMgr.ShowNotice(set, projectID, "prj", "M0290", summary,
                                                desc, locs, agent, CyStsMsgLevel.INFORMATION,
                                                CyStsMsgType.WARNING));
        }

        /// <summary>
        /// Warn the user about PDL version incompatibility (warning version)
        /// </summary>
        public static CyStsMsg WarningPdlIncompatible(CyStsMsgNoticeSet/*!*/ set, Guid? projectID, object agent, IEnumerable<CyDocLoc>/*!*/ locs, string info)
        {
            // Forwards to M0290 and returns its notice.
            return M0290(set, projectID, agent, locs, info);
        }

        /// <summary>
        /// ERROR notice raised when a schematic component has no driver in the library. info names
        /// the component for {0}, and the description comes from a resource string.
        /// </summary>
        public static CyStsMsg M0291(CyStsMsgNoticeSet/*!*/ set, Guid? projectID, object agent, IEnumerable<CyDocLoc>/*!*/ locs, string info)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;

            // make the messages
            string summary = msgMgr.GetLocalizedSummary("prj", "M0291", "The {0} component in the schematic cannot be found in the Peripheral Driver Library (PDL). Make sure you have the latest PDL installed.");
            string desc = msgMgr.GetLocalizedDesc("prj", "M0291", Resources.ProjMgmt.Res.ERROR_DRIVER_NOT_FOUND_IN_PDL_DESC);

            summary = string.Format(summary, info);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "prj", "M0291", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summary);
            return (msgMgr.ShowNotice(set, projectID, "prj", "M0291", summary,
                                                desc, locs, agent, CyStsMsgLevel.INFORMATION,
                                                CyStsMsgType.ERROR));
        }

        /// <summary>
        /// Warn the user about driver cannot find in PDL
        /// </summary>
        public static CyStsMsg ErrorDriverNotFoundInPdl(CyStsMsgNoticeSet/*!*/ set, Guid? projectID, object agent, IEnumerable<CyDocLoc>/*!*/ locs, string info)
        {
            // Forwards to M0291 and returns its notice.
            return M0291(set, projectID, agent, locs, info);
        }

        /// <summary>
        /// Shows the caller's errMsg as the whole summary through "{0}", with a fixed description
        /// saying the wizard step cannot be left until its errors are fixed. Shown as ERROR with
        /// OK.
        /// </summary>
        public static CyDialogResult M0292(CyStsMsgMgr/*!*/ msgMgr, string/*!*/ errMsg)
        {
            // make the messages
            string summarryFmt = "{0}";
            string descFmt = "The current step in the new project creation wizard contains errors. You cannot continue to the next page until they are fixed. See the error message for details.";
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0292", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0292", descFmt);
            // errMsg "Name is empty." yields the summary "Name is empty."; a null errMsg yields an
            // empty summary.
            summarry = string.Format(summarry, errMsg);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0292", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            return (msgMgr.ShowMsg("prj", "M0292", fullMsg, summarry,
                                desc, null,
                                CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.ERROR,
                                CyStsMsgResult.OK, docLoc));
        }

        /// <summary>
        /// When user on a new project creation wizard steps, it announce error message.
        /// </summary>
        public static CyDialogResult CannotContinueInNewPrjWizard(CyStsMsgMgr/*!*/ msgMgr, string/*!*/ errMsg)
        {
            // Forwards errMsg to M0292 unchanged.
            return M0292(msgMgr, errMsg);
        }

        /// <summary>
        /// WARNING with OK and no text arguments, shown when the archive project path was left
        /// empty.
        /// </summary>
        public static CyDialogResult M0293(CyStsMsgMgr/*!*/ msgMgr)
        {
            // make the messages
            string summarryFmt = "You have not provided a path to the archive project. Enter a valid path before continuing.";
            string descFmt = "\r\n      This application requires a path. Enter a path and try again.\r\n    ";
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0293", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0293", descFmt);
            summarry = string.Format(summarry);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0293", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            return (msgMgr.ShowMsg("prj", "M0293", fullMsg, summarry,
                                desc, null,
                                CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.WARNING,
                                CyStsMsgResult.OK, docLoc));
        }

        /// <summary>
        /// When path is empty (when listing component for installed component, codeEx or parcle)
        /// </summary>
        public static CyDialogResult EmptyPath(CyStsMsgMgr/*!*/ msgMgr)
        {
            // Returns M0293's result unchanged.
            return M0293(msgMgr);
        }

        /// <summary>
        /// WARNING with OK and no text arguments, shown when the chosen project or library offers
        /// no component.
        /// </summary>
        public static CyDialogResult M0294(CyStsMsgMgr/*!*/ msgMgr)
        {
            // make the messages
            string summarryFmt = "Your selected project/library has no component available.";
            string descFmt = "\r\n      This application requires a source component. Select a project/library with valid components.\r\n    ";
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0294", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0294", descFmt);
            summarry = string.Format(summarry);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0294", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            return (msgMgr.ShowMsg("prj", "M0294", fullMsg, summarry,
                                desc, null,
                                CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.WARNING,
                                CyStsMsgResult.OK, docLoc));
        }

        /// <summary>
        /// When project, code example, parcle does not include any source components (when listing component for installed component, codeEx or parcle)
        /// </summary>
        public static CyDialogResult NoComponentAvailable(CyStsMsgMgr/*!*/ msgMgr)
        {
            // Returns M0294's result unchanged.
            return M0294(msgMgr);
        }

        /// <summary>
        /// {0} sits directly before "Enter a path...", with no space added, so any separator must
        /// come from path itself. A path of "Bad folder. " gives "Bad folder. Enter a path to a
        /// valid PDL before continuing."; an empty path leaves only the sentence. Shown as ERROR
        /// with OK.
        /// </summary>
        public static CyDialogResult M0295(CyStsMsgMgr/*!*/ msgMgr, string/*!*/ path)
        {
            // make the messages
            string summarryFmt = "{0}Enter a path to a valid PDL before continuing.";
            string descFmt = "\r\n      Enter a path to a valid PDL before continuing.\r\n    ";
            string summarry = msgMgr.GetLocalizedSummary("prj", "M0295", summarryFmt);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0295", descFmt);
            summarry = string.Format(summarry, path);

            // show the message
            CyDocLoc docLoc;
            string fullMsg =
                msgMgr.CyFormatMsg(out docLoc, "prj", "M0295", CyStsMsgFormat.FORMAT_WITH_DOCLOC, summarry);
            return (msgMgr.ShowMsg("prj", "M0295", fullMsg, summarry,
                                desc, null,
                                CyStsMsgLevel.INFORMATION,
                                CyStsMsgType.ERROR,
                                CyStsMsgResult.OK, docLoc));
        }

        /// <summary>
        /// When path is invalid
        /// </summary>
        public static CyDialogResult InvalidPdl(CyStsMsgMgr/*!*/ msgMgr, string/*!*/ path)
        {
            // Forwards path to M0295 unchanged and returns its result.
            return M0295(msgMgr, path);
        }
    }



}
