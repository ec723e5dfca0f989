/*
 * Builds and shows the project-management status messages M0038 to M0080. Each message has two
 * static methods: an Mxxxx method that does the work, and a wrapper with a descriptive name that
 * forwards its arguments unchanged. Every Mxxxx method follows the same order. It passes its
 * English literals to the message manager under the component key "prj" and its own id, fills the
 * returned summary's numbered placeholders with string.Format, calls CyFormatMsg for a CyDocLoc,
 * and hands everything to the manager. Most call ShowMsg and return a CyDialogResult; M0043, M0044
 * and M0045 instead take a CyStsMsgNoticeSet, use its MsgMgr, and return the CyStsMsg from
 * ShowNotice. All report at CY_STS_ERROR level and differ only in message type and result set.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt
{
    public static partial class prj
    {
#region Other Messages
#region 38 - FailedToSavePrjUserFile
        /// <summary>
        /// Shows an error dialog for a project user-data file that could not be saved. The
        /// "prj"/"M0038" pair is the lookup key for both texts and the display call, so it must
        /// stay identical in all four manager calls. Changing it in one place would mix text from
        /// different messages.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0038(CyStsMsgMgr msgMgr, string prjUserFile, string errorMsg)
        {
            string cyMessageTextExpr = "Unable to save the project's user data file \"{0}\": ({1}). Address the error in order to save the user info.";
            string cyDescTextExpr = "The user data file contains information on the state of your project, but is not necessary for the project.";
            // Despite its name, this variable holds the localized summary format string. The
            // string.Format call below supplies two arguments, so a translation must not use an
            // index above {1}, or Format throws a FormatException.
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0038", cyMessageTextExpr);
            // The description has no placeholders and never goes through string.Format, so braces
            // in it need no escaping.
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0038", cyDescTextExpr);
            // string.Format writes a null argument as an empty string. For prjUserFile "App.user"
            // and errorMsg "Access denied", the English text becomes: Unable to save the project's
            // user data file "App.user": (Access denied). Address the error in order to save the
            // user info.
            string cyMessageText = string.Format(cyFixTextExpr, prjUserFile, errorMsg);
            CyDocLoc cyLoc;
            // CyFormatMsg sets cyLoc through its out parameter and returns a formatted text.
            // ShowMsg receives both that formatted text and the plain cyMessageText, plus the
            // location.
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0038", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            // Uses the OK message type with an OK result set, and returns ShowMsg's CyDialogResult
            // as is.
            return msgMgr.ShowMsg("prj", "M0038", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_OK, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Named entry point for M0038 that adds no behavior, so either name yields the same dialog
        /// and result.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FailedToSavePrjUserFile(CyStsMsgMgr msgMgr, string prjUserFile, string errorMsg)
        {   
            return M0038(msgMgr, prjUserFile, errorMsg);
        }
#endregion

#region 39 - FailedToSaveWrkspcUserFile
        /// <summary>
        /// Workspace counterpart of M0038, with the same argument order and button setup. Its own
        /// id "M0039" means its localized texts are looked up separately.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0039(CyStsMsgMgr msgMgr, string wrkspcFile, string errorMsg)
        {
            string cyMessageTextExpr = "Unable to save the workspace's user data file \"{0}\": ({1}). Address the error in order to save the user info.";
            string cyDescTextExpr = "The user data file contains information on the state of your workspace, but is not necessary for the workspace.";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0039", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0039", cyDescTextExpr);
            // wrkspcFile fills {0} and errorMsg fills {1}. A translation may move them around the
            // sentence only by keeping these indexes.
            string cyMessageText = string.Format(cyFixTextExpr, wrkspcFile, errorMsg);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0039", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0039", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_OK, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Forwards to M0039 with the arguments in the same order.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FailedToSaveWrkspcUserFile(CyStsMsgMgr msgMgr, string wrkspcFile, string errorMsg)
        {   
            return M0039(msgMgr, wrkspcFile, errorMsg);
        }
#endregion

#region 40 - FailedToLoadPrjUserData
        /// <summary>
        /// Reports that a project's user data could not be loaded and that a new file will replace
        /// it. It only informs: CANCEL message type with an OK result set.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0040(CyStsMsgMgr msgMgr, string project, string productName)
        {
            string cyMessageTextExpr = "{1} failed to load the project user data for project \"{0}\". Some user data may have been lost or corrupted. A new user file will be started for you.";
            string cyDescTextExpr = "The user data file for the given project was corrupted and no user data could be loaded. None of the data stored in the old file can be recovered. This file contains information about window positions, breakpoints, and information necessary to determine when partial builds are possible. Creating a new file will not cause a loss of any critical information.";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0040", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0040", cyDescTextExpr);
            // The summary places {1} before {0}, so the product name opens the sentence even
            // though project is passed first. For project "Blinky" and productName "MyIDE", the
            // text becomes: MyIDE failed to load the project user data for project "Blinky".
            string cyMessageText = string.Format(cyFixTextExpr, project, productName);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0040", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0040", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_CANCEL, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Forwards to M0040; the parameter order here (project, then productName) must match
        /// M0040's.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FailedToLoadPrjUserData(CyStsMsgMgr msgMgr, string project, string productName)
        {   
            return M0040(msgMgr, project, productName);
        }
#endregion

#region 41 - FailedToFindToolchain
        /// <summary>
        /// Takes one tool chain name, matching the single {0} in the summary.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0041(CyStsMsgMgr msgMgr, string toolchain)
        {
            string cyMessageTextExpr = "Unable to find the tool chain with name: \"{0}\". Select a different tool chain for your workspace.";
            // This verbatim literal keeps its leading line break and indentation. This code passes
            // it to GetLocalizedDesc as written, without trimming.
            string cyDescTextExpr = @"
      The given tool chain could not be loaded, because it is not available in the current
      install. You can use the installer to acquire the desired tool chain or select a different tool chain.
    ";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0041", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0041", cyDescTextExpr);
            // For toolchain "gcc-custom", the summary becomes: Unable to find the tool chain with
            // name: "gcc-custom". Select a different tool chain for your workspace.
            string cyMessageText = string.Format(cyFixTextExpr, toolchain);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0041", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0041", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_CANCEL, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Forwards to M0041.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FailedToFindToolchain(CyStsMsgMgr msgMgr, string toolchain)
        {   
            return M0041(msgMgr, toolchain);
        }
#endregion

#region 43 - NoToolchainLocationSelected
        /// <summary>
        /// Records a notice instead of opening a dialog: ShowNotice adds it to the given set and
        /// returns the resulting CyStsMsg. projectID may be null. agent and locs go to ShowNotice
        /// untouched, so their handling is decided there.
        /// </summary>
        internal static CyStsMsg M0043(CyStsMsgNoticeSet set, System.Nullable<System.Guid> projectID, object agent, System.Collections.Generic.IEnumerable<CyDocLoc> locs, string toolchain)
        {
            // The manager is taken from the set, so a null set throws a NullReferenceException
            // here, before any text is built.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string cyMessageTextExpr = "No location was selected for the binaries of the tool chain \"{0}\". The tool chain will not build until a location is selected. Use Tools > Options > Project Management > Generic Toolchains to set the location of the appropriate binaries.";
            // This description spells the menu separator as "&gt;" while the summary uses ">". The
            // description text is passed on without decoding it here.
            string cyDescTextExpr = @"
      You did not select a binary location for the generic tool chain. The tool chain will not build until a
      location is selected. You may use Tools &gt; Options &gt; Project Management to set the location of the appropriate binaries.
    ";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0043", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0043", cyDescTextExpr);
            // toolchain fills the only placeholder, {0}.
            string cyMessageText = string.Format(cyFixTextExpr, toolchain);
            CyDocLoc cyLoc;
            msgMgr.CyFormatMsg(out cyLoc, "prj", "M0043", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            // Notice calls pass no CyStsMsgResult. This one uses the WARNING type, while M0044
            // uses CANCEL; both stay at CY_STS_ERROR level.
            return msgMgr.ShowNotice(set, projectID, "prj", "M0043", cyMessageText, cyDescText, locs, agent, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_WARNING);
        }

        /// <summary>
        /// Forwards all five arguments in the same order; keep both signatures aligned if either
        /// one changes.
        /// </summary>
        internal static CyStsMsg NoToolchainLocationSelected(CyStsMsgNoticeSet set, System.Nullable<System.Guid> projectID, object agent, System.Collections.Generic.IEnumerable<CyDocLoc> locs, string toolchain)
        {   
            return M0043(set, projectID, agent, locs, toolchain);
        }
#endregion

#region 44 - NoSuchToolchainDir
        /// <summary>
        /// Notice for a configured tool chain binary path that does not exist on disk. Like M0043,
        /// it gets its manager from the set.
        /// </summary>
        internal static CyStsMsg M0044(CyStsMsgNoticeSet set, System.Nullable<System.Guid> projectID, object agent, System.Collections.Generic.IEnumerable<CyDocLoc> locs, string toolchain, string path)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string cyMessageTextExpr = "The binary path chosen for the \"{0}\" tool chain does not exist; the toolchain cannot be built. Path: \"{1}\".";
            // Spells the menu separators as "&gt;", the same way as M0043's description.
            string cyDescTextExpr = "The chosen tool chain binary path does not exist on disk. Use Tools &gt; Options &gt; Project Management to select the correct directory for this tool chain.";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0044", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0044", cyDescTextExpr);
            // For toolchain "gcc-custom" and path "C:\tools\bin", the summary becomes: The binary
            // path chosen for the "gcc-custom" tool chain does not exist; the toolchain cannot be
            // built. Path: "C:\tools\bin".
            string cyMessageText = string.Format(cyFixTextExpr, toolchain, path);
            CyDocLoc cyLoc;
            msgMgr.CyFormatMsg(out cyLoc, "prj", "M0044", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowNotice(set, projectID, "prj", "M0044", cyMessageText, cyDescText, locs, agent, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_CANCEL);
        }

        /// <summary>
        /// Forwards the six arguments to M0044 unchanged.
        /// </summary>
        internal static CyStsMsg NoSuchToolchainDir(CyStsMsgNoticeSet set, System.Nullable<System.Guid> projectID, object agent, System.Collections.Generic.IEnumerable<CyDocLoc> locs, string toolchain, string path)
        {   
            return M0044(set, projectID, agent, locs, toolchain, path);
        }
#endregion

#region 45 - MissingPlatBinaries
        /// <summary>
        /// Notice for binaries missing from a chosen path. binaries arrives as one string and is
        /// inserted whole into {2}, so any joining of several names is done before this call.
        /// </summary>
        internal static CyStsMsg M0045(CyStsMsgNoticeSet set, System.Nullable<System.Guid> projectID, object agent, System.Collections.Generic.IEnumerable<CyDocLoc> locs, string toolchain, string path, string binaries)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string cyMessageTextExpr = "Could not locate the binaries for the generic tool chain \"{0}\" in the selected path \"{1}\". The following are the missing binaries: \"{2}\".";
            // A single-line verbatim literal, so unlike the multi-line descriptions it has no
            // surrounding line breaks or indentation.
            string cyDescTextExpr = @"The path provided for the tool chain does not contain the necessary binaries for a build. Either you selected the wrong directory through the Tools &gt; Options &gt; Project Management dialog, or the installation of the tool chain is corrupt. Use the Project Management dialog to select the correct directory or re-install the tool chain.";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0045", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0045", cyDescTextExpr);
            // For toolchain "gcc-custom", path "C:\tools\bin" and binaries "gcc.exe, ld.exe", the
            // text ends: The following are the missing binaries: "gcc.exe, ld.exe".
            string cyMessageText = string.Format(cyFixTextExpr, toolchain, path, binaries);
            CyDocLoc cyLoc;
            msgMgr.CyFormatMsg(out cyLoc, "prj", "M0045", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowNotice(set, projectID, "prj", "M0045", cyMessageText, cyDescText, locs, agent, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_WARNING);
        }

        /// <summary>
        /// Forwards the seven arguments to M0045 unchanged.
        /// </summary>
        internal static CyStsMsg MissingPlatBinaries(CyStsMsgNoticeSet set, System.Nullable<System.Guid> projectID, object agent, System.Collections.Generic.IEnumerable<CyDocLoc> locs, string toolchain, string path, string binaries)
        {   
            return M0045(set, projectID, agent, locs, toolchain, path, binaries);
        }
#endregion

#region 51 - UnableToOpenWorkspace
        /// <summary>
        /// Dialog for a workspace that could not be opened. message is shown in parentheses as the
        /// error detail. WARNING type with an OK result set.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0051(CyStsMsgMgr msgMgr, string workspace, string message)
        {
            string cyMessageTextExpr = "Unable to open the workspace \"{0}\": ({1}). Address the error and try again.";
            string cyDescTextExpr = "The workspace cannot be opened until all errors are addressed.";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0051", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0051", cyDescTextExpr);
            // For workspace "Main" and message "File not found", the summary becomes: Unable to
            // open the workspace "Main": (File not found). Address the error and try again.
            string cyMessageText = string.Format(cyFixTextExpr, workspace, message);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0051", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0051", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_WARNING, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Forwards to M0051.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult UnableToOpenWorkspace(CyStsMsgMgr msgMgr, string workspace, string message)
        {   
            return M0051(msgMgr, workspace, message);
        }
#endregion

#region 52 - UnableToOpenProject
        /// <summary>
        /// Project counterpart of M0051. Its summary ends with the message after a colon and two
        /// spaces, with no parentheses or closing advice.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0052(CyStsMsgMgr msgMgr, string project, string message)
        {
            string cyMessageTextExpr = "Unable to open the project \"{0}\":  {1}";
            string cyDescTextExpr = "The project cannot be opened until all errors are addressed.";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0052", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0052", cyDescTextExpr);
            // For project "Blinky" and message "Invalid XML.", the summary becomes: Unable to open
            // the project "Blinky":  Invalid XML.
            string cyMessageText = string.Format(cyFixTextExpr, project, message);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0052", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0052", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_WARNING, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Forwards to M0052.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult UnableToOpenProject(CyStsMsgMgr msgMgr, string project, string message)
        {   
            return M0052(msgMgr, project, message);
        }
#endregion

#region 54 - FailedToLoadWrkspcUserData
        /// <summary>
        /// Workspace counterpart of M0040. It takes no product name, so the summary has only {0},
        /// filled by the single argument.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0054(CyStsMsgMgr msgMgr, string project)
        {
            string cyMessageTextExpr = "Failure to load the project user data for workspace \"{0}\". Some user data may have been lost or corrupted. A new user file will be started for you.";
            string cyDescTextExpr = "A new user file will be created and none of the data contained in the corrupt user file can be recovered. The user data file is not strictly necessary for the workspace.";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0054", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0054", cyDescTextExpr);
            string cyMessageText = string.Format(cyFixTextExpr, project);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0054", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            // CANCEL type with an OK result set, as in M0040.
            return msgMgr.ShowMsg("prj", "M0054", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_CANCEL, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Forwards to M0054.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FailedToLoadWrkspcUserData(CyStsMsgMgr msgMgr, string project)
        {   
            return M0054(msgMgr, project);
        }
#endregion

#region 58 - LibraryDependencyNotFound
        /// <summary>
        /// Dialog for a dependency library missing on disk: library fills {0} and project fills
        /// {1}.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0058(CyStsMsgMgr msgMgr, string library, string project)
        {
            string cyMessageTextExpr = "The library \"{0}\" was not found on disk. The components in this library will not be available to project \"{1}\". Select a new dependency or create/restore the missing one.";
            string cyDescTextExpr = @"
      A library was specified, but not found on disk. None of the components provided by the missing library
      will be available to the project. Select a new project dependency, or create/restore the missing library.
    ";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0058", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0058", cyDescTextExpr);
            // For library "MyLib" and project "Blinky", the text becomes: The library "MyLib" was
            // not found on disk. The components in this library will not be available to project
            // "Blinky".
            string cyMessageText = string.Format(cyFixTextExpr, library, project);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0058", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0058", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_CANCEL, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Forwards to M0058 with library first, then project.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult LibraryDependencyNotFound(CyStsMsgMgr msgMgr, string library, string project)
        {   
            return M0058(msgMgr, library, project);
        }
#endregion

#region 59 - FailedToOpenBuildLog
        /// <summary>
        /// Dialog for a build log that could not be opened: logFile fills {0} and error fills {1}.
        /// The text says the build will not continue, but this method only shows the dialog and
        /// returns its result; nothing here stops a build.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0059(CyStsMsgMgr msgMgr, string logFile, string error)
        {
            string cyMessageTextExpr = "Failure to open the build log \"{0}\": ({1}). The build will not continue until the error is addressed.";
            string cyDescTextExpr = "A build was aborted because this application could not access a file it controls.";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0059", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0059", cyDescTextExpr);
            string cyMessageText = string.Format(cyFixTextExpr, logFile, error);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0059", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0059", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_CANCEL, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Forwards to M0059.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FailedToOpenBuildLog(CyStsMsgMgr msgMgr, string logFile, string error)
        {   
            return M0059(msgMgr, logFile, error);
        }
#endregion

#region 69 - CircularDependencyEx
        /// <summary>
        /// Unlike the other methods in this file, this method and its wrapper are public, so code
        /// outside the assembly can call them.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0069(CyStsMsgMgr msgMgr, string project, string dep)
        {
            string cyMessageTextExpr = "Cannot add \"{0}\" as a dependency of \"{1}\" because it would introduce a circular dependency.";
            string cyDescTextExpr = @"
      Circular dependencies cannot be created for projects. Re-evaluate your current set of dependencies to
      avoid the circular dependency.
    ";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0069", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0069", cyDescTextExpr);
            string cyMessageText = string.Format(cyFixTextExpr, project, dep);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0069", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0069", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_CANCEL, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Public like M0069, so changing its name or parameters affects callers outside this
        /// assembly too.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CircularDependencyEx(CyStsMsgMgr msgMgr, string project, string dep)
        {   
            return M0069(msgMgr, project, dep);
        }
#endregion

#region 70 - BuildInProgress
        /// <summary>
        /// Asks whether to close while a build runs. It is the only method here that requests a
        /// YES_NO result set. The returned CyDialogResult is how the choice reaches the caller,
        /// since the method itself cancels and closes nothing.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0070(CyStsMsgMgr msgMgr)
        {
            string cyMessageTextExpr = "A build is in progress, do you really wish to close?";
            string cyDescTextExpr = @"
      A build is in progress and you have attempted to close the application and/or the workspace. Click Yes
      to cancel the build and close the application and/or the workspace. Click No to continue and nothing will be closed.
    ";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0070", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0070", cyDescTextExpr);
            // string.Format with no arguments still parses the text. A translated summary
            // containing {0} or a single brace would throw a FormatException; plain text comes
            // back unchanged.
            string cyMessageText = string.Format(cyFixTextExpr);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0070", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0070", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_CANCEL, CyStsMsgResult.YES_NO, cyLoc);
        }

        /// <summary>
        /// Forwards to M0070.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult BuildInProgress(CyStsMsgMgr msgMgr)
        {   
            return M0070(msgMgr);
        }
#endregion

#region 71 - UnableToCancelBuild
        /// <summary>
        /// Takes no arguments, so the only variable parts are the localized texts. WARNING type
        /// with an OK result set.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0071(CyStsMsgMgr msgMgr)
        {
            string cyMessageTextExpr = "Unable to cancel an ongoing build for an unknown reason. Contact Customer Support for technical support on this issue.";
            string cyDescTextExpr = "The application could not cancel an ongoing build, so the cancel request will be ignored. You can try again or wait until the build is complete.";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0071", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0071", cyDescTextExpr);
            // The same no-argument Format as in M0070: a translation must double any brace, {{ or
            // }}, for it to appear literally.
            string cyMessageText = string.Format(cyFixTextExpr);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0071", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0071", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_WARNING, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Forwards to M0071.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult UnableToCancelBuild(CyStsMsgMgr msgMgr)
        {   
            return M0071(msgMgr);
        }
#endregion

#region 72 - FailedAddingItem
        /// <summary>
        /// Dialog for an item that could not be added: itemName fills {0}, parent fills {1} and msg
        /// fills {2}.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0072(CyStsMsgMgr msgMgr, string itemName, string parent, string msg)
        {
            string cyMessageTextExpr = "Unable to add \"{0}\" to \"{1}\": ({2}). Address the error and try again.";
            string cyDescTextExpr = "The addition failure may be due to file system permissions, SCC permissions or other reasons.";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0072", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0072", cyDescTextExpr);
            // For itemName "main.c", parent "Source Files" and msg "Access denied", the summary
            // becomes: Unable to add "main.c" to "Source Files": (Access denied). Address the
            // error and try again.
            string cyMessageText = string.Format(cyFixTextExpr, itemName, parent, msg);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0072", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0072", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_WARNING, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Forwards the three strings to M0072 in the same order.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FailedAddingItem(CyStsMsgMgr msgMgr, string itemName, string parent, string msg)
        {   
            return M0072(msgMgr, itemName, parent, msg);
        }
#endregion

#region 73 - FailedToCreateTemplate
        /// <summary>
        /// Inside this method the simple name prj binds to the string parameter, not to the
        /// enclosing class prj.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0073(CyStsMsgMgr msgMgr, string prj, string msg, string productName)
        {
            string cyMessageTextExpr = "{2} encountered an error during creation of the project \"{0}\": ({1}). Address this error and try to create the project again.";
            string cyDescTextExpr = "When an error stops the application from creating a project, any directories or files created during the attempt will be removed from disk.";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0073", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0073", cyDescTextExpr);
            // productName fills {2}, which opens the sentence. For prj "Blinky", msg "Disk full"
            // and productName "MyIDE", the text becomes: MyIDE encountered an error during
            // creation of the project "Blinky": (Disk full).
            string cyMessageText = string.Format(cyFixTextExpr, prj, msg, productName);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0073", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0073", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_WARNING, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Forwards to M0073 with the arguments in the same order.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FailedToCreateTemplate(CyStsMsgMgr msgMgr, string prj, string msg, string productName)
        {   
            return M0073(msgMgr, prj, msg, productName);
        }
#endregion

#region 74 - DeleteProject
        /// <summary>
        /// Confirmation before a project is removed from the workspace: CONFIRM type with an
        /// OK_CANCEL result set. The returned CyDialogResult reports the choice; this method
        /// removes nothing itself.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0074(CyStsMsgMgr msgMgr, string prj)
        {
            string cyMessageTextExpr = "The project \"{0}\" and all of its contents will be removed from the workspace. The project, and its contents, will not be deleted from disk.";
            string cyDescTextExpr = @"
      This application does not delete projects from disk when they are deleted from a workspace because projects
      can exist in more than one workspace. So deleting a project would break those other workspaces. If you want to
      clean a project from disk you may do so through Windows Explorer.
    ";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0074", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0074", cyDescTextExpr);
            // Here too, prj is the string parameter. For "Blinky" the text begins: The project
            // "Blinky" and all of its contents will be removed from the workspace.
            string cyMessageText = string.Format(cyFixTextExpr, prj);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0074", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0074", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_CONFIRM, CyStsMsgResult.OK_CANCEL, cyLoc);
        }

        /// <summary>
        /// Forwards to M0074.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult DeleteProject(CyStsMsgMgr msgMgr, string prj)
        {   
            return M0074(msgMgr, prj);
        }
#endregion

#region 75 - DeleteFolder
        /// <summary>
        /// Folder counterpart of M0074, with the same CONFIRM type and OK_CANCEL result set. It
        /// removes and deletes nothing itself.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0075(CyStsMsgMgr msgMgr, string folder)
        {
            string cyMessageTextExpr = "The folder \"{0}\" and all of its filters and file contents will be removed from the project. None of the folder's files will be deleted from disk.";
            string cyDescTextExpr = "Files and folders removed from a project will no longer be used during the build process.";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0075", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0075", cyDescTextExpr);
            string cyMessageText = string.Format(cyFixTextExpr, folder);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0075", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0075", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_CONFIRM, CyStsMsgResult.OK_CANCEL, cyLoc);
        }

        /// <summary>
        /// Forwards to M0075.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult DeleteFolder(CyStsMsgMgr msgMgr, string folder)
        {   
            return M0075(msgMgr, folder);
        }
#endregion

#region 78 - ProjDepAlreadyAdded
        /// <summary>
        /// Dialog for a dependency that is already in the list. Its summary uses single quotes,
        /// while the other messages here that quote a name use double quotes.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0078(CyStsMsgMgr msgMgr, string dep)
        {
            string cyMessageTextExpr = "'{0}' has already been added to the dependency list.";
            string cyDescTextExpr = "When a project already shows up in a dependency list, there is no need to add it again.";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0078", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0078", cyDescTextExpr);
            // For dep "Lib1", the summary becomes: 'Lib1' has already been added to the dependency
            // list.
            string cyMessageText = string.Format(cyFixTextExpr, dep);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0078", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            return msgMgr.ShowMsg("prj", "M0078", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_WARNING, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Forwards to M0078.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult ProjDepAlreadyAdded(CyStsMsgMgr msgMgr, string dep)
        {   
            return M0078(msgMgr, dep);
        }
#endregion

#region 80 - SystemDepNotFoundOnDisk
        /// <summary>
        /// Dialog for a system library missing on disk; lib fills {0}. The escaped quotes in the
        /// description are plain characters, and that text is never formatted.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0080(CyStsMsgMgr msgMgr, string lib)
        {
            string cyMessageTextExpr = "The following system library was not found on disk: \"{0}\". The Components provided by this library will not be available.";
            string cyDescTextExpr = "Your installation may be corrupted or incomplete. Rerun the installer. If your installation is corrupted, select the \"Repair\" option. If your installation is incomplete, select the \"Custom\" option to restore the dependency.";
            string cyFixTextExpr = msgMgr.GetLocalizedSummary("prj", "M0080", cyMessageTextExpr);
            string cyDescText = msgMgr.GetLocalizedDesc("prj", "M0080", cyDescTextExpr);
            string cyMessageText = string.Format(cyFixTextExpr, lib);
            CyDocLoc cyLoc;
            string cyFormatTxt = msgMgr.CyFormatMsg(out cyLoc, "prj", "M0080", CyStsMsgFormat.LOC_PROV_BASED, cyMessageText);
            // CANCEL type with an OK result set, the same combination used by M0040, M0041, M0054,
            // M0058, M0059 and M0069.
            return msgMgr.ShowMsg("prj", "M0080", cyFormatTxt, cyMessageText, cyDescText, null, CyStsMsgLevel.CY_STS_ERROR, CyStsMsgType.CY_STS_MSG_TYPE_CANCEL, CyStsMsgResult.OK, cyLoc);
        }

        /// <summary>
        /// Forwards to M0080 and passes the library name through unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult SystemDepNotFoundOnDisk(CyStsMsgMgr msgMgr, string lib)
        {   
            return M0080(msgMgr, lib);
        }
#endregion
#endregion

    }
}
