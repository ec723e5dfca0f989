/*
 * Turns project-management events into user-facing messages. Each message has a fixed key, "prj"
 * plus an M-number, and a descriptively named method that only forwards its arguments. Every
 * M-method asks the message manager for a summary template and a description, handing over the
 * inline English text with the key. It then fills the template with String.Format and passes the
 * result through CyFormatMsg. Methods taking a notice set end in ShowNotice and return a CyStsMsg;
 * methods taking a manager end in ShowMsg and return the user's CyDialogResult. No state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using NorleNo.Common.Base;
using CyDialogResult = NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult;

namespace NorleNo.Common.ProjMgmt
{
  public static partial class prj
  {
    #region I011x

    /// <summary>
    /// Reports free-form build information as an INFO notice. Its template is just "{0}", so when
    /// the template comes back as given, info "Linking..." becomes the summary "Linking..."
    /// unchanged.
    /// </summary>
    public static CyStsMsg M0122(CyStsMsgNoticeSet set, Guid? projectID,
      object agent, IEnumerable<CyDocLoc> locs, string info)
    {
      // The manager comes from the notice set, so a null set fails here before any text is built.
      CyStsMsgMgr mgr = set.MsgMgr;
      // These inline texts travel with the key into the two lookups. What is shown is the returned
      // summaryText and descText, not these locals.
      string summaryFormat = "{0}";
      string desc = "This message contains pertinent information about the build process.";
      // The key pair "prj"/"M0122" is passed to every manager call below. Changing it in only one
      // place would pair this summary with another message's texts.
      string summaryText = mgr.GetLocalizedSummary("prj", "M0122", summaryFormat);
      string descText = mgr.GetLocalizedDesc("prj", "M0122", desc);
      // Only one argument is supplied, so a localized template using {1} or higher makes
      // String.Format throw FormatException. A null info is formatted as an empty string.
      string summary = String.Format(summaryText, info);
      CyDocLoc docLoc;
      mgr.CyFormatMsg(out docLoc, "prj", "M0122", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      // INTERNALERROR is the level used by every message in this file, and the type decides the
      // severity. The created notice is returned so the caller can keep it.
      return mgr.ShowNotice(set, projectID, "prj", "M0122", summary, descText, locs,
        agent, CyStsMsgLevel.INTERNALERROR, CyStsMsgType.INFO);
    }

    /// <summary>
    /// Public alias for M0122; the message text and severity are defined only in M0122, which both
    /// names reach.
    /// </summary>
    public static CyStsMsg BuildInfo(CyStsMsgNoticeSet set, Guid? projectID,
      object agent, IEnumerable<CyDocLoc> locs, string info)
    {
      return M0122(set, projectID, agent, locs, info);
    }

    /// <summary>
    /// Same notice path as M0122, but typed ERROR; one compiler error text for the customizer build
    /// becomes the whole summary.
    /// </summary>
    internal static CyStsMsg M0123(CyStsMsgNoticeSet set, Guid? projectID,
      object agent, IEnumerable<CyDocLoc> locs, string error)
    {
      CyStsMsgMgr mgr = set.MsgMgr;
      string summaryFormat = "{0}";
      string desc = "A compiler error occurred while building the customizer assembly for the given project. Check the notice list window for details.";
      string summaryText = mgr.GetLocalizedSummary("prj", "M0123", summaryFormat);
      string descText = mgr.GetLocalizedDesc("prj", "M0123", desc);
      string summary = String.Format(summaryText, error);
      CyDocLoc docLoc;
      mgr.CyFormatMsg(out docLoc, "prj", "M0123", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return mgr.ShowNotice(set, projectID, "prj", "M0123", summary, descText, locs,
        agent, CyStsMsgLevel.INTERNALERROR, CyStsMsgType.ERROR);
    }

    /// <summary>
    /// Forwards unchanged to M0123.
    /// </summary>
    internal static CyStsMsg CustomizerCompilerError(CyStsMsgNoticeSet set, Guid? projectID,
      object agent, IEnumerable<CyDocLoc> locs, string error)
    {
      return M0123(set, projectID, agent, locs, error);
    }

    /// <summary>
    /// Matches M0123 except for key M0124, its description and type WARNING. The parameter is still
    /// named error although it carries warning text.
    /// </summary>
    internal static CyStsMsg M0124(CyStsMsgNoticeSet set, Guid? projectID,
      object agent, IEnumerable<CyDocLoc> locs, string error)
    {
      CyStsMsgMgr mgr = set.MsgMgr;
      string summaryFormat = "{0}";
      string desc = "A compiler warning occurred while building the customizer assembly for the given project. Check the notice list window for details.";
      string summaryText = mgr.GetLocalizedSummary("prj", "M0124", summaryFormat);
      string descText = mgr.GetLocalizedDesc("prj", "M0124", desc);
      string summary = String.Format(summaryText, error);
      CyDocLoc docLoc;
      mgr.CyFormatMsg(out docLoc, "prj", "M0124", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return mgr.ShowNotice(set, projectID, "prj", "M0124", summary, descText, locs,
        agent, CyStsMsgLevel.INTERNALERROR, CyStsMsgType.WARNING);
    }

    /// <summary>
    /// Forwards unchanged to M0124.
    /// </summary>
    internal static CyStsMsg CustomizerCompilerWarning(CyStsMsgNoticeSet set, Guid? projectID,
      object agent, IEnumerable<CyDocLoc> locs, string error)
    {
      return M0124(set, projectID, agent, locs, error);
    }

    /// <summary>
    /// Dialog-style message: it takes the manager directly, needs no notice set or project id, and
    /// returns the result of the shown dialog.
    /// </summary>
    internal static CyDialogResult M0126(CyStsMsgMgr msgMgr, string projName, string errorMsg)
    {
      string summaryFormat = "Error building customizers for project \"{0}\": ({1}).";
      string desc = " There was an internal error while building the customizers for the given project. Contact Customer Support about this error.";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0126", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0126", desc);
      // Two placeholders: projName "Design01" with errorMsg "access denied" gives: Error building
      // customizers for project "Design01": (access denied).
      string summary = String.Format(summaryText, projName, errorMsg);
      CyDocLoc docLoc;
      // Unlike the notice methods, both the formatted text and the docLoc set by CyFormatMsg are
      // handed to ShowMsg.
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0126", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      // CyStsMsgResult.OK selects the result set for the dialog. The five trailing nulls fill the
      // remaining ShowMsg parameters.
      return msgMgr.ShowMsg("prj", "M0126", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
    }

    internal static CyDialogResult CustomizerBuildError(CyStsMsgMgr msgMgr, string projName, string errorMsg)
    {
      return M0126(msgMgr, projName, errorMsg);
    }

    /// <summary>
    /// Archiving-failure dialog whose template puts the product name first, although productName is
    /// the third argument.
    /// </summary>
    internal static CyDialogResult M0127(CyStsMsgMgr msgMgr, string projName, string errorMsg, string productName)
    {
      string summaryFormat = "{2} encountered an error while archiving the project \"{0}\": ({1}).";
      string desc = "Address the specified error and retry archiving the project.";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0127", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0127", desc);
      // Arguments map by index, not by position in the text. projName "Design01", errorMsg "disk
      // full" and productName "X" give "X encountered an error while archiving the project
      // "Design01": (disk full)." A localized template may reorder the indexes but cannot use one
      // above {2} without throwing.
      string summary = String.Format(summaryText, projName, errorMsg, productName);
      CyDocLoc docLoc;
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0127", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return msgMgr.ShowMsg("prj", "M0127", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
    }

    /// <summary>
    /// Forwards unchanged to M0127.
    /// </summary>
    internal static CyDialogResult ArchvingError(CyStsMsgMgr msgMgr, string projName, string errorMsg, string productName)
    {
      return M0127(msgMgr, projName, errorMsg, productName);
    }

    /// <summary>
    /// Error dialog for a tool chain lookup with an unknown GUID. The GUID arrives already as a
    /// string and is quoted at the end of the summary.
    /// </summary>
    internal static CyDialogResult M0128(CyStsMsgMgr msgMgr, string invalidGuid)
    {
      string summaryFormat = "The tool chain management system received a request to look up a GUID that has never represented a valid tool chain. This indicates a problem within this product. (Invalid GUID: \"{0}\")";
      string desc = "This represents a serious error and you should contact Customer Support with the supplied GUID.";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0128", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0128", desc);
      string summary = String.Format(summaryText, invalidGuid);
      CyDocLoc docLoc;
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0128", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return msgMgr.ShowMsg("prj", "M0128", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
    }

    /// <summary>
    /// Forwards unchanged to M0128.
    /// </summary>
    internal static CyDialogResult InvalidToolchainGUID(CyStsMsgMgr msgMgr, string invalidGuid)
    {
      return M0128(msgMgr, invalidGuid);
    }

    /// <summary>
    /// Notice-style error for a tool chain path that cannot be used. err is wrapped in parentheses
    /// at the end, so err "not found" ends the summary with ": (not found).".
    /// </summary>
    internal static CyStsMsg M0129(CyStsMsgNoticeSet set, Guid? projectID,
      object agent, IEnumerable<CyDocLoc> locs, string err)
    {
      CyStsMsgMgr mgr = set.MsgMgr;
      string summaryFormat = "The Keil tool chain's path could not be found or completed. The Keil tool chain build will not be available: ({0}).";
      string desc = "Reinstall the Keil tool chain, restart the application and attempt another build. If this does not address your error, contact Customer Support.";
      string summaryText = mgr.GetLocalizedSummary("prj", "M0129", summaryFormat);
      string descText = mgr.GetLocalizedDesc("prj", "M0129", desc);
      string summary = String.Format(summaryText, err);
      CyDocLoc docLoc;
      mgr.CyFormatMsg(out docLoc, "prj", "M0129", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return mgr.ShowNotice(set, projectID, "prj", "M0129", summary, descText, locs,
        agent, CyStsMsgLevel.INTERNALERROR, CyStsMsgType.ERROR);
    }

    /// <summary>
    /// Forwards unchanged to M0129.
    /// </summary>
    internal static CyStsMsg KeilToolPathNotAvailable(CyStsMsgNoticeSet set, Guid? projectID,
      object agent, IEnumerable<CyDocLoc> locs, string err)
    {
      return M0129(set, projectID, agent, locs, err);
    }

    /// <summary>
    /// The key strings here are "M0134", without the method name's suffix, so texts registered
    /// under M0134 are the ones used.
    /// </summary>
    internal static CyDialogResult M0134_deprecated(CyStsMsgMgr msgMgr, string loadedPath, string userPath)
    {
      string summaryFormat = "The customizer external assembly reference loaded didn't match the one specified by the user. Loaded path: \"{0}\"; User path: \"{1}\".";
      string desc = "There may be more than one customizer that references external assemblies having the same name. Make the external assembly references strongly named.";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0134", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0134", desc);
      // loadedPath fills {0} and userPath fills {1}; swapping the arguments would swap the two
      // paths in the shown text.
      string summary = String.Format(summaryText, loadedPath, userPath);
      CyDocLoc docLoc;
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0134", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      // NO_DISPLAY is the result set here, and this is the only method in the file that passes it.
      return msgMgr.ShowMsg("prj", "M0134", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.INFO, CyStsMsgResult.NO_DISPLAY, docLoc, null, null, null, null, null);
    }

    /// <summary>
    /// Forwards unchanged to M0134_deprecated.
    /// </summary>
    internal static CyDialogResult CustomizerExtAssemblyLoadMismatch_deprecated(CyStsMsgMgr msgMgr, string loadedPath, string userPath)
    {
      return M0134_deprecated(msgMgr, loadedPath, userPath);
    }

    /// <summary>
    /// Reports, as type WARNING_DIALOG, a customizer assembly path that sits in a folder named like
    /// the assembly. The method only reports the path it is given; it does not check it.
    /// </summary>
    internal static CyDialogResult M0135(CyStsMsgMgr msgMgr, string assemblyPath)
    {
      string summaryFormat = "The customizer external assembly \"{0}\" is in a directory with the same name as the assembly.";
      string desc = "Assemblies which reside in a directory with the same name as the assembly may not be loaded correctly. See http://support.microsoft.com/kb/327435. ";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0135", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0135", desc);
      string summary = String.Format(summaryText, assemblyPath);
      CyDocLoc docLoc;
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0135", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return msgMgr.ShowMsg("prj", "M0135", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.WARNING_DIALOG, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
    }

    /// <summary>
    /// Forwards unchanged to M0135.
    /// </summary>
    internal static CyDialogResult CustomizerExtAssemblyDirWarning(CyStsMsgMgr msgMgr, string assemblyPath)
    {
      return M0135(msgMgr, assemblyPath);
    }

    /// <summary>
    /// Public notice for a failed project open. Two spaces follow the colon, so project "Design01"
    /// with message "file locked" gives: Unable to open the project "Design01":  file locked.
    /// </summary>
    public static CyStsMsg M0137(CyStsMsgNoticeSet set, Guid? projectID,
      object agent, IEnumerable<CyDocLoc> locs, string project, string message)
    {
      CyStsMsgMgr mgr = set.MsgMgr;
      string summaryFormat = "Unable to open the project \"{0}\":  {1}";
      string desc = "The open project action had to be aborted due to an error.  Address the error before trying to open the project again.";
      string summaryText = mgr.GetLocalizedSummary("prj", "M0137", summaryFormat);
      string descText = mgr.GetLocalizedDesc("prj", "M0137", desc);
      string summary = String.Format(summaryText, project, message);
      CyDocLoc docLoc;
      mgr.CyFormatMsg(out docLoc, "prj", "M0137", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return mgr.ShowNotice(set, projectID, "prj", "M0137", summary, descText, locs,
        agent, CyStsMsgLevel.INTERNALERROR, CyStsMsgType.ERROR);
    }

    /// <summary>
    /// Forwards unchanged to M0137.
    /// </summary>
    public static CyStsMsg UnableToOpenProjectNotice(CyStsMsgNoticeSet set, Guid? projectID,
      object agent, IEnumerable<CyDocLoc> locs, string project, string message)
    {
      return M0137(set, projectID, agent, locs, project, message);
    }

    /// <summary>
    /// Progress message saying customizers are being built for projectName, sent with type
    /// WARNING_DIALOG and result set OK.
    /// </summary>
    internal static CyDialogResult M0139(CyStsMsgMgr msgMgr, string projectName)
    {
      string summaryFormat = "Building customizers for project \"{0}\".";
      string desc = "The customizer framework is building the customizer assembly for the given project.";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0139", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0139", desc);
      string summary = String.Format(summaryText, projectName);
      CyDocLoc docLoc;
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0139", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      // Both the text produced by CyFormatMsg and the summary go to ShowMsg, in that order.
      return msgMgr.ShowMsg("prj", "M0139", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.WARNING_DIALOG, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
    }

    /// <summary>
    /// Forwards unchanged to M0139.
    /// </summary>
    internal static CyDialogResult BuildingCustomizerForProject(CyStsMsgMgr msgMgr, string projectName)
    {
      return M0139(msgMgr, projectName);
    }

    /// <summary>
    /// Public error dialog for an unusable build output directory. errReason appears in parentheses
    /// in the middle of a two-sentence summary.
    /// </summary>
    public static CyDialogResult M0140(CyStsMsgMgr msgMgr, string errReason)
    {
      // The + operators join literals into one template with a single {0} slot, so only errReason
      // varies.
      string summaryFormat = "The Build output directory in your settings is invalid. Invalid reason is: ({0}). This error will cause the build to fail. " +
                             "Check and correct the output directory settings in your project setting dialog and try to build again.";
      string desc = "The output directory path is either empty or not a valid directory path. This path is set in \"Build Settings\" " +
                    "dialog, \"General\" page. Go to the dialog and change the output directory path to a valid directory path and try to build again. ";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0140", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0140", desc);
      string summary = String.Format(summaryText, errReason);
      CyDocLoc docLoc;
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0140", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return msgMgr.ShowMsg("prj", "M0140", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
    }

    /// <summary>
    /// Forwards unchanged to M0140.
    /// </summary>
    public static CyDialogResult InvalidBuildOutputDirectory(CyStsMsgMgr msgMgr, string errReason)
    {
      return M0140(msgMgr, errReason);
    }

    /// <summary>
    /// Yes/No question about removing an existing Design-Wide Resources file. The answer comes back
    /// as the CyDialogResult, and acting on it, including cancelling the current action, is up to
    /// the caller.
    /// </summary>
    internal static CyDialogResult M0141(CyStsMsgMgr msgMgr, string dwrName, string dwrProductName)
    {
      string summaryFormat = "A Design-Wide Resources file with the name \"{0}\" already exists in the project directory, but needs to be removed. " +
                             "Can {1} remove this file?";
      string desc = "This message appears when the user has initiated an action that requires an existing, probably old, [project].cydwr file to be removed from disk. " +
                    "Answering 'No' to this question will result in the canceling of the ongoing action.";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0141", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0141", desc);
      // dwrName fills the quoted file name and dwrProductName the one asked to remove it:
      // "a.cydwr" and "X" end the summary with "...Can X remove this file?".
      string summary = String.Format(summaryText, dwrName, dwrProductName);
      CyDocLoc docLoc;
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0141", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return msgMgr.ShowMsg("prj", "M0141", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.INFO, CyStsMsgResult.YES_NO, docLoc, null, null, null, null, null);
    }

    /// <summary>
    /// Forwards unchanged to M0141.
    /// </summary>
    internal static CyDialogResult RemoveOldDWRFile(CyStsMsgMgr msgMgr, string dwrName, string dwrProductName)
    {
      return M0141(msgMgr, dwrName, dwrProductName);
    }

    /// <summary>
    /// Reports a failed update of a customizer source file. ErrorMsg is appended after a fixed
    /// sentence, separated by one space.
    /// </summary>
    internal static CyDialogResult M0142(CyStsMsgMgr msgMgr, string ErrorMsg)
    {
      string summaryFormat = "There was an error while trying to update a customizer source file. {0}";
      string desc = "During component rename the system encountered a problem. There may be namespace collisions and it is " +
        "possible that your component or project won't build. Please review and edit your customizer source as needed and refer to the Component Author Guide for " +
        "more information on component and customizable source.";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0142", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0142", desc);
      string summary = String.Format(summaryText, ErrorMsg);
      CyDocLoc docLoc;
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0142", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return msgMgr.ShowMsg("prj", "M0142", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.WARNING, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
    }

    /// <summary>
    /// Forwards unchanged to M0142.
    /// </summary>
    internal static CyDialogResult CustomerizeFileRenameError(CyStsMsgMgr msgMgr, string ErrorMsg)
    {
      return M0142(msgMgr, ErrorMsg);
    }

    /// <summary>
    /// Public error dialog whose whole summary is the caller's errReason; the folder naming rule
    /// appears only in the description.
    /// </summary>
    public static CyDialogResult M0143(CyStsMsgMgr msgMgr, string errReason)
    {
      string summaryFormat = "{0}";
      // The rule by example: project Design01 is the file Design01.cyprj inside a folder named
      // Design01.cydsn, or Design01.cylib for a library project.
      string desc = "Projects must reside in a directory whose name is that of the project. Also, design projects must be located in a folder that ends in \".cydsn\", " +
                    "\".cylib\" is used for library projects. " +
                    "Example: A project named \"Design01\" will be represented on disk by \"Design01.cyprj\". The directory above \"Design01.cyprj\" must be " +
                    "named \"Design01.cydsn\". Therefore, a valid path would be C:\\PrivoNo Creator\\Design01.cydsn\\Design01.cyprj. " +
                    "Again, libraries follow the same format with \".cylib\" in place of \".cydsn\". ";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0143", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0143", desc);
      string summary = String.Format(summaryText, errReason);
      CyDocLoc docLoc;
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0143", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return msgMgr.ShowMsg("prj", "M0143", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
    }

    /// <summary>
    /// Forwards unchanged to M0143.
    /// </summary>
    public static CyDialogResult InvalidProjectDirectoryStructure(CyStsMsgMgr msgMgr, string errReason)
    {
      return M0143(msgMgr, errReason);
    }

    /// <summary>
    /// Copy failure dialog; as with M0143, the caller supplies the entire summary and the
    /// description adds one generic sentence.
    /// </summary>
    public static CyDialogResult M0144(CyStsMsgMgr msgMgr, string errReason)
    {
      string summaryFormat = "{0}";
      string desc = "There was an error copying the project. ";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0144", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0144", desc);
      string summary = String.Format(summaryText, errReason);
      CyDocLoc docLoc;
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0144", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return msgMgr.ShowMsg("prj", "M0144", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
    }

    /// <summary>
    /// Forwards unchanged to M0144.
    /// </summary>
    public static CyDialogResult ErrorPastingProject(CyStsMsgMgr msgMgr, string errReason)
    {
      return M0144(msgMgr, errReason);
    }

    /// <summary>
    /// Asks whether to overwrite an existing project or workspace at the archive destination. It
    /// takes no data, and the YES_NO result set returns the decision in the CyDialogResult.
    /// </summary>
    internal static CyDialogResult M0145(CyStsMsgMgr msgMgr)
    {
      string summaryFormat = "A project or workspace already exists at the specified destination. Would you like to overwrite it?";
      string desc = "The Project Archiver has found that a project already exists at the destination. Continuing will overwrite it and any other files with conflicting names.";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0145", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0145", desc);
      // String.Format with no arguments still parses the template. A localized summary containing
      // {0} would throw FormatException, and literal braces must be doubled.
      string summary = String.Format(summaryText);
      CyDocLoc docLoc;
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0145", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return msgMgr.ShowMsg("prj", "M0145", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.WARNING, CyStsMsgResult.YES_NO, docLoc, null, null, null, null, null);
    }

    /// <summary>
    /// Forwards unchanged to M0145.
    /// </summary>
    internal static CyDialogResult ArchiverOverwrite(CyStsMsgMgr msgMgr)
    {
      return M0145(msgMgr);
    }

    /// <summary>
    /// Refusal shown when the archive destination holds active projects. It is typed ERROR with
    /// result set OK, where M0145 uses WARNING with YES_NO.
    /// </summary>
    internal static CyDialogResult M0147(CyStsMsgMgr msgMgr)
    {
      string summaryFormat = "The archiver cannot overwrite active projects. Please change your destination directory.";
      string desc = "The Project Archiver will not overwrite active projects or workspaces. If you would like to archive this project please change the destination directory.";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0147", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0147", desc);
      // Also formatted with no arguments, so the template must stay free of placeholders and
      // single braces.
      string summary = String.Format(summaryText);
      CyDocLoc docLoc;
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0147", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return msgMgr.ShowMsg("prj", "M0147", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
    }

    /// <summary>
    /// Forwards unchanged to M0147.
    /// </summary>
    internal static CyDialogResult ArchiverConflictWithCurrentPrj(CyStsMsgMgr msgMgr)
    {
      return M0147(msgMgr);
    }

    /// <summary>
    /// Error dialog naming the directory where tool chain libraries were expected; path is shown in
    /// quotes exactly as given.
    /// </summary>
    internal static CyDialogResult M0148(CyStsMsgMgr msgMgr, string path)
    {
      string summaryFormat = "Could not find the libraries for the generic ARM RealView toolchain. They were expected at the location \"{0}\".";
      // From the description: with binaries under
      // somePath\Programs\VersionNumber\BuildNumber\someBinDir, the libraries are expected at
      // somePath\Data\VersionNumber\BuildNumber\lib. This method only reports the path it is
      // given.
      string desc = "The path for the ARM RealView toolchain libraries is expected to be " +
                    "somePath\\Data\\VersionNumber\\BuildNumber\\lib. The 'somePath' is extracted from " +
                    "the path provided for RealView binaries through the Tools &gt; Options &gt; Project Management &gt; Toolchain Settings. " +
                    "The path for RealView binaries is expected to be " +
                    "somePath\\Programs\\VersionNumber\\BuildNumber\\someBinDir. " +
                    "Use the Toolchain Settings to select the correct directory and/or ensure that the libraries " +
                    "are present in the expected directory structure.";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0148", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0148", desc);
      // The single path argument fills {0}, so a localized template with a higher index throws
      // FormatException.
      string summary = String.Format(summaryText, path);
      CyDocLoc docLoc;
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0148", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return msgMgr.ShowMsg("prj", "M0148", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
    }
    
    /// <summary>
    /// Forwards unchanged to M0148.
    /// </summary>
    internal static CyDialogResult MissingRealViewLibraries(CyStsMsgMgr msgMgr, string path)
    {
      return M0148(msgMgr, path);
    }

    /// <summary>
    /// Public OK/Cancel prompt about an unavailable device revision. It returns the CyDialogResult
    /// so the caller can update the project or stop opening it.
    /// </summary>
    public static CyDialogResult M0150(CyStsMsgMgr msgMgr)
    {
      // The template starts and ends with a newline plus spaces, and each break and its
      // indentation are part of the shown text; trimming them changes the layout.
      string summaryFormat = "\n      The previous selected device revision is no longer available. Would you like to update the project to use the latest default device revision?" +
                             "\n      Click \"OK\" to update." +
                             "\n      Click \"Cancel\" to cancel opening the current project.\n    ";
      string desc = "The revision of the selected device for this project is no longer available. Insisting opening " +
                    "the current project will lead an automatic update of the project to the latest default device revision. Otherwise, the open operation will be canceled. ";
      string summaryText = msgMgr.GetLocalizedSummary("prj", "M0150", summaryFormat);
      string descText = msgMgr.GetLocalizedDesc("prj", "M0150", desc);
      // No arguments are passed, so the localized template must not contain placeholders or
      // unescaped braces.
      string summary = String.Format(summaryText);
      CyDocLoc docLoc;
      string formatted = msgMgr.CyFormatMsg(out docLoc, "prj", "M0150", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      // OK_CANCEL is the only result set in this file that offers a Cancel choice.
      return msgMgr.ShowMsg("prj", "M0150", formatted, summary, descText, null,
        CyStsMsgLevel.INTERNALERROR, CyStsMsgType.INFO, CyStsMsgResult.OK_CANCEL, docLoc, null, null, null, null, null);
    }

    /// <summary>
    /// Forwards unchanged to M0150.
    /// </summary>
    public static CyDialogResult InValidDeviceRevision(CyStsMsgMgr msgMgr)
    {
      return M0150(msgMgr);
    }

    /// <summary>
    /// Notice-style error for an expired tool chain license. productName fills the single slot
    /// naming where the license information can be updated.
    /// </summary>
    internal static CyStsMsg M0151(CyStsMsgNoticeSet set, Guid? projectID,
      object agent, IEnumerable<CyDocLoc> locs, string productName)
    {
      CyStsMsgMgr mgr = set.MsgMgr;
      string summaryFormat = "Keil License expired. Obtain a valid Keil license and update the information through the Keil IDE or in {0}.";
      string desc = "Your Keil license has expired. This may also be because you had a trial version and exceeded the trial period " +
                    "for usage. You can obtain a license using the Keil Registration dialog in the Help -&gt; Register menu. Then you must " +
                    "enter the license information using the Add LIC option in the same dialog. " +
                    "See the knowledge base article at http://support.vendor.example/?rID=38519 for more information.";
      string summaryText = mgr.GetLocalizedSummary("prj", "M0151", summaryFormat);
      string descText = mgr.GetLocalizedDesc("prj", "M0151", desc);
      // productName "X" ends the summary with "...through the IDE or in X.", and a null
      // productName leaves that slot empty.
      string summary = String.Format(summaryText, productName);
      CyDocLoc docLoc;
      mgr.CyFormatMsg(out docLoc, "prj", "M0151", CyStsMsgFormat.MESSAGE_DETAIL, summary);
      return mgr.ShowNotice(set, projectID, "prj", "M0151", summary, descText, locs,
        agent, CyStsMsgLevel.INTERNALERROR, CyStsMsgType.ERROR);
    }

    /// <summary>
    /// Forwards unchanged to M0151.
    /// </summary>
    internal static CyStsMsg KeilLicenseError(CyStsMsgNoticeSet set, Guid? projectID,
      object agent, IEnumerable<CyDocLoc> locs, string productName)
    {
      return M0151(set, projectID, agent, locs, productName);
    }
    #endregion
  }
}
