/*
 * Builds and shows the project-management messages M0154 to M0179 of the "prj" set, each in its
 * own static method of the partial class prj. Every numbered method keeps an English fallback
 * summary and description, asks the message manager for localized text under "prj" and its own
 * number, fills the summary's placeholders with string.Format, and runs the result through
 * CyFormatMsg. Methods given a CyStsMsgMgr then call ShowMsg and return its CyDialogResult.
 * Methods given a CyStsMsgNoticeSet take the manager from that set, call ShowNotice and return the
 * CyStsMsg it produces. The descriptively named methods pass their arguments unchanged to a
 * numbered one.
 */
namespace NorleNo.Common.ProjMgmt
{
    #pragma warning disable 1591

    public static partial class prj
    {
        /// <summary>
        /// Shows the Save As failure as an error dialog with only an OK choice and returns the
        /// manager's dialog result. FailedSaveAs and M0154 are both public, so outside callers can
        /// reach either one.
        /// </summary>
        public static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0154(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string name, string reason)
        {
            // The fallback has two placeholders. {0} is the name and {1} is the reason, and the
            // reason already sits inside parentheses, so a reason of "access denied" appears as
            // (access denied).
            string summary = "Cannot Save As \"{0}\": ({1}).";
            string desc = @"
      You tried to do a Save As that failed for the specified reason.
    ";
            // The "prj" and "M0154" pair is passed to both lookups, to CyFormatMsg and to ShowMsg,
            // so the localized text and the shown message stay under one id. Renumbering means
            // changing all four calls together.
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0154", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0154", desc);
            // The localized template gets exactly two arguments. A template holding {2} would make
            // string.Format throw a FormatException. A null name or reason is written as an empty
            // string.
            string summaryX = string.Format( summary_, name, reason );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            // CyFormatMsg returns a formatted version of the summary and also sets docLoc_ through
            // the out parameter. ShowMsg then receives that location, so the location comes from
            // formatting rather than from the caller.
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0154", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            // ShowMsg gets the CyFormatMsg output and the plain formatted summary side by side. It
            // also gets a null custom UI, the error level, the dialog type, the OK result set and
            // docLoc_, followed by five null trailing arguments.
            return msgMgr.ShowMsg("prj", "M0154",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_DIALOG,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// Project/Workspace Save As...Operation failed. You tried to do a Save As that failed for the specified reason.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="name">The name that was used for the Save As.</param>
        /// <param name="reason">The error that caused the failure.</param>
        public static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult FailedSaveAs(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string name, string reason)
        {
            // Only forwards to M0154, so the text, level and display type are all controlled
            // there.
            return M0154(msgMgr, name, reason);
        }

        /// <summary>
        /// Reports that the libraries for the MDK toolchain are missing at the given path, shown as
        /// a popup with only OK. The caller supplies the path that was tried; this method does not
        /// build it.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0155(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string path)
        {
            // The doubled quotes in this verbatim string become single quotation marks around the
            // path. For example, a path of C:\k\LIB is shown inside "C:\k\LIB".
            string summary = @"Could not find the libraries for the generic RealView MDK toolchain. They were expected at the location ""{0}"".";
            string desc = @"The path for the Keil RealView MDK toolchain libraries is expected to be somePath\Keil\ARM\RV31\LIB. This is derived from the path to the binaries which is expected to be of the form somePath\Keil\ARM\BIN40. The error could have occurred because the MDK toolchain has not been installed on your system. It could also have occurred if the path you provided for the MDK binaries through Tools &gt; Options &gt; Project Management &gt; Toolchain Settings could not be used to infer the correct location of the libraries. Use the Toolchain Settings to select the correct directory and/or ensure that the libraries are present in the expected directory structure.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0155", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0155", desc);
            // The single argument fills {0}. Because the string is verbatim, the backslashes in
            // the description fallback are kept as literal characters and are not escape
            // sequences.
            string summaryX = string.Format( summary_, path  );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0155", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            // Unlike M0154, this uses the popup type, but it still offers only OK.
            return msgMgr.ShowMsg("prj", "M0155",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_POPUP,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// Could not find MDK libraries.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="path">The projected path for the libraries.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult MissingMDKLibraries(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string path)
        {
            // Passes the projected path through to M0155 unchanged.
            return M0155(msgMgr, path);
        }

        /// <summary>
        /// Tells the user that the chosen project is not the bootloader variation. It is an OK-only
        /// error popup, so the returned result gives the caller no choice to branch on.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0156(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string project)
        {
            // In this verbatim string, the single quotes around {0} stay as they are and the
            // doubled quotes around Bootloader become ordinary quotation marks.
            string summary = @"The selected project '{0}' is not a ""Bootloader"" Variation of the PrivoNo Design project.";
            string desc = @"Use the browse dialog to select a bootloader project.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0156", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0156", desc);
            // The project title is the only argument. A null title produces '' in the shown text.
            string summaryX = string.Format( summary_, project );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0156", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            // The call arguments match M0155's: null custom UI, error level, popup type, OK only,
            // and the location produced by CyFormatMsg.
            return msgMgr.ShowMsg("prj", "M0156",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_POPUP,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// Invalid Bootloader Selected.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="project">The project title.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult InvalidBootloaderSelected(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string project)
        {
            // Passes the project title straight to M0156.
            return M0156(msgMgr, project);
        }

        /// <summary>
        /// Reports a failure while looking up a project's selected bootloader, and includes the
        /// underlying error text in the summary.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0157(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string project, string error)
        {
            // The project fills {0} and the error fills {1}; both are wrapped in single quotes.
            // For example, project P with error E reads "...of project 'P'. Error: 'E'".
            string summary = @"There was a failure when trying to find the selected bootloader of project '{0}'. Error: '{1}'";
            string desc = @"The error has made it impossible to find the selected bootloader. Address the error or select a new bootloader project.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0157", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0157", desc);
            // The argument order must stay project first and error second, because the template
            // refers to them by position.
            string summaryX = string.Format( summary_, project, error );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0157", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            return msgMgr.ShowMsg("prj", "M0157",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_POPUP,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// Couldn not find selected bootloader.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="project">The name of the bootloader project the user tried to select.</param>
        /// <param name="error">The error message.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult CouldNotFindBootloader(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string project, string error)
        {
            // Forwards both strings to M0157 in the same order.
            return M0157(msgMgr, project, error);
        }

        /// <summary>
        /// Used when a project cannot be opened by this version of the tool. It is shown as an
        /// OK-only error popup that names the project.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0158(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string project)
        {
            // Doubled quotes put quotation marks around the project name in the summary.
            string summary = @"Project ""{0}"" cannot be opened with this version of the PrivoNo Creator. Please update PrivoNo Creator.";
            string desc = @"Project is most likely created with a newer version of the PrivoNo Creator. It cannot be opened with this version.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0158", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0158", desc);
            // Only the project is formatted in. The description text takes no arguments.
            string summaryX = string.Format( summary_, project );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0158", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            return msgMgr.ShowMsg("prj", "M0158",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_POPUP,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// Project cannot be opened with this version of the tool.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="project">The name or title of the project.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult BuildVersionUncompatible(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string project)
        {
            // Forwards to M0158 unchanged.
            return M0158(msgMgr, project);
        }

        /// <summary>
        /// This is the workspace version of M0158. The template, the argument count and the display
        /// settings all match it, and only the wording and the id differ.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0159(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string wprkspace)
        {
            string summary = @"Workspace ""{0}"" cannot be opened with this version of the PrivoNo Creator. Please update PrivoNo Creator.";
            string desc = @"Workspace is most likely created with a newer version of the PrivoNo Creator. It cannot be opened with the current version.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0159", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0159", desc);
            // The parameter named wprkspace fills {0} with the workspace name.
            string summaryX = string.Format( summary_, wprkspace );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0159", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            return msgMgr.ShowMsg("prj", "M0159",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_POPUP,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// Workspace cannot be opened. Workspace version does not match with the current version.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="wprkspace">The name of the workspace.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult WorkspaceVersionIncompatible(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string wprkspace)
        {
            // Forwards the workspace name to M0159.
            return M0159(msgMgr, wprkspace);
        }

        /// <summary>
        /// Adds a customizer-resource build error as a notice to the given set instead of calling
        /// ShowMsg directly. It returns the CyStsMsg that ShowNotice produces.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsg M0160(NorleNo.Common.Base.CyStsMsgNoticeSet set
        , System.Guid? projectID
        , object agent
        , System.Collections.Generic.IEnumerable<NorleNo.Common.Base.CyDocLoc> locs
        , string componentName
        , string errorException
        )
        {
            // The manager used for every following call is taken from the set, so the set must not
            // be null. With a null set, this line throws a NullReferenceException before any text
            // is built.
            NorleNo.Common.Base.CyStsMsgMgr msgMgr_ = set.MsgMgr;
            // The verbatim string puts quotation marks around both values and places a period
            // between them. For example, component ADC with error "boom" gives: component
            // "ADC"."boom".
            string summary = @"Error building customizers resources for component ""{0}"".""{1}""";
            string desc = @" There was an internal error while building the customizer resources for a component. Contact Customer Support about this error.";
            string summary_ = msgMgr_.GetLocalizedSummary("prj", "M0160", summary);
            string desc_ = msgMgr_.GetLocalizedDesc("prj", "M0160", desc);
            // errorException is placed into the text as a string, so the caller has to pass a
            // message and not the exception itself.
            string summaryX = string.Format( summary_, componentName, errorException );
            NorleNo.Common.Base.CyDocLoc docLoc0;
            string summaryXX = msgMgr_.CyFormatMsg(out docLoc0, "prj", "M0160", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            // ShowNotice receives the set, the optional project id, the plain formatted summary,
            // the description, the caller's locs and agent, the error level and the popup type.
            // This variant takes no result set and no custom UI.
            return msgMgr_.ShowNotice(set
                , projectID, "prj", "M0160", summaryX, desc_
                , locs,
                agent,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_POPUP
                );
        }

        /// <summary>
        /// Error building customizers resources for component ""{0}"".""{1}""
        /// </summary>
        /// <param name="set">The CyStsMsgNoticeSet to which to add the notice.</param>
        /// <param name="projectID">An optional project ID (it will be the workspace project if left null), Guid.Empty for workspace.</param>
        /// <param name="agent">Any user object.</param>
        /// <param name="locs">Any doc-location objects, can be null.</param>
        /// <param name="componentName">The name of the component for which there was an error.</param>
        /// <param name="errorException">The reason for the error, typically an exception message.</param>
        internal static NorleNo.Common.Base.CyStsMsg CustomizerResourceBuildError(NorleNo.Common.Base.CyStsMsgNoticeSet set
        , System.Guid? projectID
        , object agent
        , System.Collections.Generic.IEnumerable<NorleNo.Common.Base.CyDocLoc> locs
        , string componentName
        , string errorException
        )
        {
            // Forwards all six arguments to M0160 in the same order.
            return M0160(set, projectID, agent, locs, componentName, errorException);
        }

        /// <summary>
        /// Warns that a file lies outside the workspace and will be left out of the archive. It is
        /// shown as an error dialog with OK, and it is public like its wrapper.
        /// </summary>
        public static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0161(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string fileName)
        {
            // The file name fills {0} inside quotation marks.
            string summary = @"File ""{0}"" is outside the workspace. It will not be archived, and will not be available in archived project for use.";
            string desc = @"Files need to be archived need to be in the workspace directory.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0161", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0161", desc);
            string summaryX = string.Format( summary_, fileName );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0161", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            // Uses the dialog display type, as M0154 does, rather than the popup type used by most
            // of the other OK-only messages here.
            return msgMgr.ShowMsg("prj", "M0161",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_DIALOG,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// The specified file is outside the workspace and will not be archived.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="fileName">The name of the file outside the workspace.</param>
        public static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult FileOutSideWorkspace(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string fileName)
        {
            // Passes the file name to M0161.
            return M0161(msgMgr, fileName);
        }

        /// <summary>
        /// Adds the Keil optimization-level licence notice to a set, using the dropdown display
        /// type.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsg M0162(NorleNo.Common.Base.CyStsMsgNoticeSet set
        , System.Guid? projectID
        , object agent
        , System.Collections.Generic.IEnumerable<NorleNo.Common.Base.CyDocLoc> locs
        , string productName
        )
        {
            // As in M0160, the manager comes from the set, so a null set fails at this point.
            NorleNo.Common.Base.CyStsMsgMgr msgMgr_ = set.MsgMgr;
            string summary = @"Your current Keil license limits the optimization level to 5. This maybe because you have an evaluation version of the software. Reduce the optimization level. To use higher optimization levels, obtain a valid Keil license and update the information through the Keil IDE or in {0}.";
            // The &gt; sequences are stored literally in this fallback. They are not converted to
            // > anywhere in this method.
            string desc = @"You have specified an optimization level above 5 in the compiler command-line option. These levels can only be used with a valid license purchased from Keil. You can reduce the optimization level using Compiler -&gt; Optimization options in the Build Settings dialog for the project. To purchase a license, use the Keil Registration dialog in the Help -&gt; Register menu. Then you must enter the license information using the Add LIC option in the same dialog.";
            string summary_ = msgMgr_.GetLocalizedSummary("prj", "M0162", summary);
            string desc_ = msgMgr_.GetLocalizedDesc("prj", "M0162", desc);
            // productName goes into {0}, which falls at the end of the summary, in the place where
            // the licence information can be updated.
            string summaryX = string.Format( summary_, productName );
            NorleNo.Common.Base.CyDocLoc docLoc0;
            string summaryXX = msgMgr_.CyFormatMsg(out docLoc0, "prj", "M0162", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            // The same ShowNotice call shape as M0160, except that the display type is dropdown
            // instead of popup.
            return msgMgr_.ShowNotice(set
                , projectID, "prj", "M0162", summaryX, desc_
                , locs,
                agent,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_DROPDOWN
                );
        }

        /// <summary>
        /// Keil compiler get limited to the optimization level of 5.
        /// </summary>
        /// <param name="set">The CyStsMsgNoticeSet to which to add the notice.</param>
        /// <param name="projectID">An optional project ID (it will be the workspace project if left null), Guid.Empty for workspace.</param>
        /// <param name="agent">Any user object.</param>
        /// <param name="locs">Any doc-location objects, can be null.</param>
        /// <param name="productName">Name of the IDE (Keil uVision)</param>
        internal static NorleNo.Common.Base.CyStsMsg KeilCompilerLicenseInfo(NorleNo.Common.Base.CyStsMsgNoticeSet set
        , System.Guid? projectID
        , object agent
        , System.Collections.Generic.IEnumerable<NorleNo.Common.Base.CyDocLoc> locs
        , string productName
        )
        {
            // Forwards the five arguments to M0162.
            return M0162(set, projectID, agent, locs, productName);
        }

        /// <summary>
        /// Reports missing Include files for the ARM RealView toolchain at the path the caller
        /// derived.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0163(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string path)
        {
            string summary = @"Could not find the Include files for the generic ARM RealView toolchain. They were expected at the location ""{0}"".";
            string desc = @"The path for the ARM RealView toolchain Include files is expected to be somePath\Data\VersionNumber\BuildNumber\include\windows. The 'somePath' is extracted from the path provided for RealView binaries through Tools &gt; Options &gt; Project Management &gt; Toolchain Settings. The path for RealView binaries is expected to be somePath\Programs\VersionNumber\BuildNumber\someBinDir. Use the Toolchain Settings to select the correct directory and/or ensure that the Include files are present in the expected directory structure.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0163", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0163", desc);
            // The summary has one placeholder and receives one argument. The fallback description
            // has no placeholders and is never passed through string.Format.
            string summaryX = string.Format( summary_, path  );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0163", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            return msgMgr.ShowMsg("prj", "M0163",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_POPUP,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// Could not find RealView Include files.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="path">The projected path for the Include files.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult MissingRealViewIncludes(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string path)
        {
            return M0163(msgMgr, path);
        }

        /// <summary>
        /// This is the Include-file counterpart of M0155 for the MDK toolchain. Its structure and
        /// display settings are the same, and only the text and the id differ.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0164(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string path)
        {
            string summary = @"Could not find the Include files for the generic RealView MDK toolchain. They were expected at the location ""{0}"".";
            string desc = @"The path for the Keil RealView MDK toolchain Include files is expected to be somePath\Keil\ARM\RV31\INC. This is derived from the path to the binaries which is expected to be of the form somePath\Keil\ARM\BIN40. The error could have occurred because the MDK toolchain has not been installed on your system. It could also have occurred if the path you provided for the MDK binaries through Tools &gt; Options &gt; Project Management &gt; Toolchain Settings could not be used to infer the correct location of the libraries. Use the Toolchain Settings to select the correct directory and/or ensure that the libraries are present in the expected directory structure.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0164", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0164", desc);
            // The path fills {0}. Because the description fallback is verbatim, its backslash path
            // pattern is kept as typed.
            string summaryX = string.Format( summary_, path  );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0164", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            return msgMgr.ShowMsg("prj", "M0164",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_POPUP,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// Could not find MDK Include files.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="path">The projected path for the Include files.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult MissingMDKIncludes(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string path)
        {
            return M0164(msgMgr, path);
        }

        /// <summary>
        /// Reports that a project already has a pre-compiled customizer dll. It is an OK-only error
        /// popup, and it is public along with its wrapper.
        /// </summary>
        public static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0165(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string project, string location)
        {
            string summary = @"Project ""{0}"" already contains a pre-compiled customizer dll at location ""{1}"". Please delete the existing one if you want to build a new one.";
            string desc = @"Only one customizer dll is supported per project. Please delete the existing customizer dll if you would like to build a new one. You will need to shut down PrivoNo Creator in order to delete this dll file.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0165", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0165", desc);
            // project fills {0} and location fills {1}. Both values are wrapped in quotation marks
            // produced by the doubled quotes.
            string summaryX = string.Format( summary_, project, location );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0165", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            // The display settings are the same as for the other OK-only popups in this class.
            return msgMgr.ShowMsg("prj", "M0165",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_POPUP,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// A pre-compiled customizer dll already exists.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="project">The name of the project.</param>
        /// <param name="location">The location of the customizer dll.</param>
        public static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult PreCompileDllExists(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string project, string location)
        {
            // Forwards the project and location to M0165 in that order.
            return M0165(msgMgr, project, location);
        }

        /// <summary>
        /// Asks whether to save and continue when the archive source has unsaved changes. It is the
        /// only method here that passes a custom UI to ShowMsg and asks for a YES_NO result.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0166(NorleNo.Common.Base.CyStsMsgMgr msgMgr, NorleNo.Common.Base.Dialogs.CyFileListDialog custUI)
        {
            string summary = @"The archive source contains unsaved changes. A source cannot be bundled until all the files it contains have been saved. Would you like to save and proceed?";
            string desc = @"An archive source can only be bundled if there are no unsaved changes in the any of the files contained in the source project/workspace.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0166", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0166", desc);
            // string.Format is called with no arguments, so the localized text is still parsed as
            // a format string. Single braces in that text would throw a FormatException, and {{
            // would be turned into {.
            string summaryX = string.Format( summary_ );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0166", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            // custUI, a CyFileListDialog, is passed as the custom UI argument together with the
            // dropdown type and the YES_NO result set. The caller should read the returned
            // CyDialogResult to decide whether to save.
            return msgMgr.ShowMsg("prj", "M0166",
                summaryXX, summaryX, desc_,
                custUI,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_DROPDOWN,
                NorleNo.Common.Base.CyStsMsgResult.YES_NO,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// The archive source contains unsaved changes. A source cannot be bundled until all the files it contains have been saved. Would you like to save and proceed?
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult ArchiveSourceContentsNeedsToBeSaved(NorleNo.Common.Base.CyStsMsgMgr msgMgr, NorleNo.Common.Base.Dialogs.CyFileListDialog custUI)
        {
            // Forwards the custom file list dialog to M0166 unchanged.
            return M0166(msgMgr, custUI);
        }

        /// <summary>
        /// Reports that a workspace bundle failed because the files were not all saved. It takes no
        /// message arguments.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0167(NorleNo.Common.Base.CyStsMsgMgr msgMgr)
        {
            string summary = @"The workspace bundle failed. Not all files were properly saved.";
            string desc = @"A workspace can only be bundled if there are no unsaved changes in the any of the files contained in the workspace. Save all the files and try again.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0167", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0167", desc);
            // As in M0166, the format call has no arguments, so any localized text must not
            // contain unescaped braces.
            string summaryX = string.Format( summary_ );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0167", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            return msgMgr.ShowMsg("prj", "M0167",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_POPUP,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// The workspace bundle failed. Not all files were properly saved.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult CannotBundleWksp_SaveFailed(NorleNo.Common.Base.CyStsMsgMgr msgMgr)
        {
            return M0167(msgMgr);
        }

        /// <summary>
        /// Reports an archive failure and appends the caller's error text to the summary.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0168(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string errMsg)
        {
            // {0} comes directly after the first sentence. An errMsg of "Disk full." gives "The
            // workspace/project archive failed. Disk full."
            string summary = @"The workspace/project archive failed. {0}";
            string desc = @"The workspace/project archive operation failed.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0168", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0168", desc);
            // A null errMsg leaves only the fixed sentence followed by a trailing space.
            string summaryX = string.Format( summary_, errMsg );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0168", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            return msgMgr.ShowMsg("prj", "M0168",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_POPUP,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// The archive failed.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="errMsg">Additional error information.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult ArchiveFailed(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string errMsg)
        {
            return M0168(msgMgr, errMsg);
        }

        /// <summary>
        /// Reports a successful archive for which some referenced files were missing, using the
        /// error level and the dialog type.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0169(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string missingFiles)
        {
            string summary = @"The archive succeeded with missing files. The following files were not found on disk and therefore could not be included in the archive: {0}";
            string desc = @"The archive operation succeeded but not all files referenced could be included.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0169", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0169", desc);
            // missingFiles is one string placed after the colon, so any list of several files has
            // to be joined by the caller.
            string summaryX = string.Format( summary_, missingFiles );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0169", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            // The OK-only dialog type is used here even though the archive itself succeeded.
            return msgMgr.ShowMsg("prj", "M0169",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_DIALOG,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// Archiving was successfull but some files are missing.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="missingFiles">The missing files.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult ArchiveSucceededWithMissingFiles(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string missingFiles)
        {
            return M0169(msgMgr, missingFiles);
        }

        /// <summary>
        /// Reports where the automatic backup was written when a workspace from another tool
        /// version is opened.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0170(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string archivePath)
        {
            string summary = @"A workspace is being opened in a different version of this tool than it was last saved in. In order to preserve the ability to open the workspace in that different version of the tool, a backup has been created. It is located at '{0}'.";
            string desc = @"This feature can be turned off from Tools &gt; Options &gt; Project Management &gt; General &gt; Auto-Backup designs.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0170", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0170", desc);
            // archivePath fills {0} inside single quotes at the end of the summary.
            string summaryX = string.Format( summary_, archivePath );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0170", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            // The trace display type is combined with the error level, and M0171 uses the same
            // pair.
            return msgMgr.ShowMsg("prj", "M0170",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_TRACE,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// Automatic archiveing succeeded.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="archivePath">The location of the archived file.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult AutoArchivingSucceeded(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string archivePath)
        {
            return M0170(msgMgr, archivePath);
        }

        /// <summary>
        /// Automatic archiving failed.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0171(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string errMsg)
        {
            // The error text goes into {0}, inside single quotes, at the very end of this long
            // summary.
            string summary = @"A workspace is being opened in a different version of this tool than it was last saved in. In order to preserve the ability to open the workspace in that different version of the tool, an attempt was made to create a backup. This operation failed due to the following error, so making changes and saving may result in the inability to open this workspace in the different version of the tool. '{0}'";
            string desc = @"This feature can be turned off from Tools &gt; Options &gt; Project Management &gt; General &gt; Auto-Backup designs.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0171", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0171", desc);
            string summaryX = string.Format( summary_, errMsg );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0171", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            // Apart from the id and the text, the display settings are the same as M0170's trace
            // message.
            return msgMgr.ShowMsg("prj", "M0171",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_TRACE,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// Automatic archiving failed.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="errMsg">The error message.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult AutoArchivingFailed(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string errMsg)
        {
            // Forwards the error text to M0171.
            return M0171(msgMgr, errMsg);
        }

        /// <summary>
        /// Reports that a dependency could not be added to the dependency list, with the underlying
        /// error text included.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0172(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string dep, string errMsg)
        {
            string summary = @"'{0}' cannot be added to the dependency list. {1}";
            string desc = @"An error occurred while trying to add a dependency.";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0172", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0172", desc);
            // dep fills the quoted {0} and errMsg follows as {1}. Adding X with error "cycle."
            // reads "'X' cannot be added to the dependency list. cycle."
            string summaryX = string.Format( summary_, dep, errMsg );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0172", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            return msgMgr.ShowMsg("prj", "M0172",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_POPUP,
                NorleNo.Common.Base.CyStsMsgResult.OK,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// Cannot add dependency.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="dep">The dependency that could not be added.</param>
        /// <param name="errMsg">The error message.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult CannotAddDependency(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string dep, string errMsg)
        {
            return M0172(msgMgr, dep, errMsg);
        }

        /// <summary>
        /// Asks the user to confirm a rename that would make an output directory path very long. It
        /// is shown as a dialog and returns a YES_NO result.
        /// </summary>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult M0173(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string config, string toolchain, string dirName)
        {
            // This takes three positional values: config for {0}, toolchain for {1}, and dirName
            // for {2}, which appears inside parentheses.
            string summary = @"This rename operation will cause the output directory for the {0} configuration using the {1} toolchain to become very long ({2}).  Are you sure you want to do this?";
            string desc = @"
      Many file operations in Windows can only accept path names under 260 characters.  In some cases it is possible to work with paths longer than this
      limit, but in others it will cause errors.  This output directory name is close to the limit, and new files that are generated in it may have
      paths that are longer than the limit.  Errors caused by this situation may be hard to identify, so you may want to consider using a shorter name,
      changing the output directory, or changing the project location.
    ";
            string summary_ = msgMgr.GetLocalizedSummary("prj", "M0173", summary);
            string desc_ = msgMgr.GetLocalizedDesc("prj", "M0173", desc);
            // The argument order must match the template positions. Swapping config and toolchain
            // would produce a misleading sentence without causing any error.
            string summaryX = string.Format( summary_, config, toolchain, dirName );
            NorleNo.Common.Base.CyDocLoc docLoc_;
            string summaryXX = msgMgr.CyFormatMsg(out docLoc_, "prj", "M0173", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            // This is one of two places in the class that ask for YES_NO; M0166 is the other.
            // Callers continue the rename based on the CyDialogResult it returns.
            return msgMgr.ShowMsg("prj", "M0173",
                summaryXX, summaryX, desc_,
                null,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_DIALOG,
                NorleNo.Common.Base.CyStsMsgResult.YES_NO,
                docLoc_, null, null, null, null, null
                );
        }

        /// <summary>
        /// This rename operation will cause this directory to become long.
        /// </summary>
        /// <param name="msgMgr">The message manager to use.</param>
        /// <param name="config">The name of the configuration.</param>
        /// <param name="toolchain">The name of the toolchain.</param>
        /// <param name="dirName">The name of the output directory.</param>
        internal static NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult RenameCreatesLongDir(NorleNo.Common.Base.CyStsMsgMgr msgMgr, string config, string toolchain, string dirName)
        {
            // Forwards config, toolchain and dirName to M0173 in that order.
            return M0173(msgMgr, config, toolchain, dirName);
        }

        /// <summary>
        /// Adds a component's device-specific note to a notice set. This is the only numbered
        /// method here with no descriptive wrapper, so callers use M0179 directly.
        /// </summary>
        public static NorleNo.Common.Base.CyStsMsg M0179(NorleNo.Common.Base.CyStsMsgNoticeSet set
        , System.Guid? projectID
        , object agent
        , System.Collections.Generic.IEnumerable<NorleNo.Common.Base.CyDocLoc> locs
        , string msg
        )
        {
            // The manager is taken from the set here as well, so a null set throws before any
            // lookup is made.
            NorleNo.Common.Base.CyStsMsgMgr msgMgr_ = set.MsgMgr;
            // The fallback summary is only the placeholder, so the shown summary is exactly msg
            // unless the localized template adds text around it.
            string summary = @"{0}";
            string desc = @"The component has special information about its operation with your selected device.";
            string summary_ = msgMgr_.GetLocalizedSummary("prj", "M0179", summary);
            string desc_ = msgMgr_.GetLocalizedDesc("prj", "M0179", desc);
            // msg is passed as an argument and not as the format string. Braces inside msg
            // therefore appear literally and never cause a FormatException.
            string summaryX = string.Format( summary_, msg );
            NorleNo.Common.Base.CyDocLoc docLoc0;
            string summaryXX = msgMgr_.CyFormatMsg(out docLoc0, "prj", "M0179", NorleNo.Common.Base.CyStsMsgFormat.TYPE_qXsXq, summaryX);
            // ShowNotice is called with the dropdown type and the error level, following the same
            // call shape as M0162.
            return msgMgr_.ShowNotice(set
                , projectID, "prj", "M0179", summaryX, desc_
                , locs,
                agent,
                NorleNo.Common.Base.CyStsMsgLevel.CYSMSG_ERROR,
                NorleNo.Common.Base.CyStsMsgType.CYSMSG_DROPDOWN
                );
        }
    }
    #pragma warning restore 1591
}
