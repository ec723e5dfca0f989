using System;
using System.Collections.Generic;
using System.Windows.Forms;

using NorleNo.Common.Base;


using NorleNo.Common.ProjMgmt.GUI;




namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when there is an existing uVision project
/// in the target directory and no merge flag is specified.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult AppPrjExistWarning(CyStsMsgMgr)
    internal static CyStsMsgDisp.CyDialogResult
    M0205(
        CyStsMsgMgr msgMgr) {

        // The {0} placeholder in this text and any localized replacement have to stay in step with
        // the String.Format call below, which passes an empty string for it.
        const
        string            msg = "The given folder already contains the application project {0}. If you want to overwrite, click \"OK.\" If you want to re-export the project, click \"Cancel\" and use the \"Merge into existing application\" option.";

        const
        string            help = "Clicking \"OK\" will overwrite all the files in the given folder. If you want to keep your changes, use the \"Merge into existing application\" option in the dialog.";

        /*
          {0}: fileName
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0205", msg);
        // The fallback text is keyed by the set name "prj" and the id "M0205". The same pair goes
        // to CyFormatMsg and ShowMsg, so all three calls must name the same id.
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0205", help);

        string
        msgId = String.Format(msgSum, String.Empty);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0205", CyStsMsgFormat.PATH, msgId);

        // This shows an OK/Cancel question. Callers branch on OK to overwrite and on Cancel to go
        // to the merge option, so changing the result set changes what callers receive.
        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0205", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.QUESTION, CyStsMsgResult.OK_CANCEL, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr)
    internal static CyStsMsgDisp.CyDialogResult
    AppPrjExistWarning(
        CyStsMsgMgr msgMgr) {

        // The descriptive name only forwards to the numbered message, so the text and buttons are
        // defined in one place.
        CyStsMsgDisp.CyDialogResult ret = prj.M0205(msgMgr);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when they try to merge a project into an
/// uVision project but does not specify the uVision project.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult ReExportProectInvalid(CyStsMsgMgr)
    internal static CyStsMsgDisp.CyDialogResult
    M0207(
        CyStsMsgMgr msgMgr) {

        // This message takes no arguments, so the text must contain no format placeholders.
        // String.Format would otherwise throw a FormatException.
        const string      msg  = "Provide a valid application project to merge into.";
        const string      help = "You have not provided an application project name. Specify a valid application project to continue with the merge operation.";

        /*
          No Arguments
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0207", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0207", help);

        // String.Format with no arguments still parses braces. A literal "{" or "}" in a localized
        // summary must therefore be doubled.
        string
        msgId = String.Format(msgSum);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0207", CyStsMsgFormat.PATH, msgId);

        // The type is WARNING, but the buttons are OK/Cancel, so the caller gets one of those two
        // results.
        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0207", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.WARNING, CyStsMsgResult.OK_CANCEL, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr)
    internal static CyStsMsgDisp.CyDialogResult
    ReExportProectInvalid(
        CyStsMsgMgr msgMgr) {

        // This forwards unchanged to M0207.
        CyStsMsgDisp.CyDialogResult ret = prj.M0207(msgMgr);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message asking the user whether the recommended next best alternative
/// device is acceptable for a project whose device is no longer supported.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult AskUserIfNextBestAltDeviceIsAlright(CyStsMsgMgr, CyNbaQuery, string, string)
    internal static CyStsMsgDisp.CyDialogResult
    M0208(
        CyStsMsgMgr msgMgr,
        CyNbaQuery custUI,
        string     prjName,
        string     nbaDevice) {

        // {0} is the project name and {1} is the suggested device. A localized summary must keep
        // both indices, because the format call passes exactly these two values in this order.
        const
        string      msg = "Project '{0}' is using a device that is no longer supported. Galdenia recommends '{1}' as the next best alternative.";

        // The verbatim literal keeps its leading newline and indentation. That whitespace becomes
        // part of the fallback description text.
        const
        string      help = @"
      The given project is using a device that is no longer supported. Galdenia recommends the listed device as the recommended next best alternative.
    ";

        /*
          {0}: Project Name
          {1}: Device Name
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0208", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0208", help);

        // The arguments are given in placeholder order: prjName for {0} and nbaDevice for {1}.
        // Swapping them swaps the names shown to the user. A null argument is formatted as an
        // empty string.
        string
        msgId = String.Format(msgSum, prjName, nbaDevice);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0208", CyStsMsgFormat.PATH, msgId);

        // This is the only message in the set that passes a custom UI object (custUI) instead of
        // null. It is also the only one with Yes/No/Cancel, so callers must handle three outcomes.
        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0208", docMsg, msgId, msgDesc, custUI, CyStsMsgLevel.INFO, CyStsMsgType.NO_HINT, CyStsMsgResult.YES_NO_CANCEL, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr, CyNbaQuery custUI, string prjName, string nbaDevice)
    internal static CyStsMsgDisp.CyDialogResult
    AskUserIfNextBestAltDeviceIsAlright(
        CyStsMsgMgr msgMgr, CyNbaQuery custUI, string prjName, string nbaDevice) {

        // All four arguments pass straight through to M0208 in the same order.
        CyStsMsgDisp.CyDialogResult ret = prj.M0208(msgMgr, custUI, prjName, nbaDevice);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when re-export to uvision operation failed.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult ReExportFailed(CyStsMsgMgr, string, string)
    internal static CyStsMsgDisp.CyDialogResult
    M0209(
        CyStsMsgMgr msgMgr,
        string      name,
        string      exception) {

        // {0} takes the project name and {1} takes the failure text, in that order.
        const
        string      msg  = "Merge into existing uVision application operation failed {0}: {1}.";

        const
        string      help = @"
      The merge into an existing uVision application operation failed with the given reason. Please change the project and try again.
    ";

        /*
          {0}: Project Name
          {1}: Exception thrown
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0209", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0209", help);

        // The exception text is inserted as is. Braces inside it are not parsed, because only the
        // format string is scanned for placeholders.
        string
        msgId = String.Format(msgSum, name, exception);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0209", CyStsMsgFormat.PATH, msgId);

        // This is an OK-only notification, so the returned result carries no choice for the
        // caller.
        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0209", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.WARNING, CyStsMsgResult.OK, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr, string name, string exception)
    internal static CyStsMsgDisp.CyDialogResult
    ReExportFailed(
        CyStsMsgMgr msgMgr,
        string      name,
        string      exception) {

        // This forwards to M0209 with the same name and exception text.
        CyStsMsgDisp.CyDialogResult ret = prj.M0209(msgMgr, name, exception);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when the export operation failed.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult ExportFailed(CyStsMsgMgr, string, string)
    internal static CyStsMsgDisp.CyDialogResult
    M0210(
        CyStsMsgMgr msgMgr,
        string      name,
        string      exception) {

        // This is the same layout as the merge-failure message M0209: {0} is the project name and
        // {1} is the reason.
        const
        string      msg  = "Export failed {0}: {1}.";

        const
        string      help = @"
      The export operation failed with the given reason. Please change the project and try again.
    ";

        /*
          {0}: Project Name
          {1}: Exception thrown
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0210", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0210", help);

        // The order must match the placeholders: name first, then the exception text.
        string
        msgId = String.Format(msgSum, name, exception);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0210", CyStsMsgFormat.PATH, msgId);

        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0210", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.WARNING, CyStsMsgResult.OK, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr, string name, string exception)
    internal static CyStsMsgDisp.CyDialogResult
    ExportFailed(
        CyStsMsgMgr msgMgr,
        string      name,
        string      exception) {

        // This forwards to M0210 unchanged.
        CyStsMsgDisp.CyDialogResult ret = prj.M0210(msgMgr, name, exception);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when Rename of uVision files fails.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult IdeRenameFailed(CyStsMsgMgr, string)
    internal static CyStsMsgDisp.CyDialogResult
    M0211(
        CyStsMsgMgr msgMgr, string msg) {

        // The parameter is named msg, so the fallback text is held in msgStr to avoid a name
        // clash.
        const
        string      msgStr = "uVision files rename failed : {0}.";

        const
        string      help = @"Please address the error and continue";

        /*
          {0}: Error message
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0211", msgStr);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0211", help);

        // {0} receives the caller's error text. Passing null yields an empty placeholder rather
        // than an exception.
        string
        msgId = String.Format(msgSum, msg);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0211", CyStsMsgFormat.PATH, msgId);

        // This presents OK/Cancel under the QUESTION type. Callers can therefore continue or stop
        // after the rename error.
        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0211", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.QUESTION, CyStsMsgResult.OK_CANCEL, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr, string msg)
    internal static CyStsMsgDisp.CyDialogResult
    IdeRenameFailed(
        CyStsMsgMgr msgMgr, string msg) {

        // This forwards to M0211.
        CyStsMsgDisp.CyDialogResult ret = prj.M0211(msgMgr, msg);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when they export a uVision project and the
/// export operation causes a build.
/// </summary>
public static partial class prj {

    // CyStsMsg ProjExportCausedBuildNote(CyStsMsgNoticeSet, Guid?, object, IEnumerable<CyDocLoc>, string)
    public static CyStsMsg
    M0212(
        CyStsMsgNoticeSet      set,
        Guid?                  projectID,
        object                      agent,
        IEnumerable<CyDocLoc>   locs,
        string                      prjName) {

        // The manager is taken from the notice set, so the notice is recorded against that set and
        // not shown as a modal dialog.
        CyStsMsgMgr       msgMgr = set.MsgMgr;

        // The literal begins and ends with a newline plus spaces. That whitespace is part of the
        // fallback summary text.
        const string      msg =
            "\n      This build of project: {0} includes settings and/or device changes that require a merge into an existing uVision application project.\n    ";

        const string      help = "Open the Export to IDE wizard from the Project menu and select the \"Merge into existing project\" option. Then select the appropriate uVision application project. Note: If you do another build without merging, PrivoNo Creator will not retain the previous settings; however, a merge will still be required.";

        /*
          {0}: prjName
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0212", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0212", help);

        // {0} takes the project name. This string is also the notice text passed to ShowNotice.
        string
        msgId = String.Format(msgSum, prjName);

        CyDocLoc  docLoc;
        msgMgr.CyFormatMsg(out docLoc, "prj", "M0212", CyStsMsgFormat.PATH, msgId);

        // ShowNotice returns a CyStsMsg instead of a dialog result. The notice is tied to
        // projectID (which may be null) and to the given locations and agent.
        return msgMgr.ShowNotice(
            set,
            projectID,
            "prj",
            "M0212",
            msgId,
            msgDesc,
            locs,
            agent,
            CyStsMsgLevel.INFO,
            CyStsMsgType.NO_HINT);
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string prjName)
    public static CyStsMsg
    UVisionProjectChangedNote(
        CyStsMsgNoticeSet      set,
        Guid?                  projectID,
        object                      agent,
        IEnumerable<CyDocLoc>   locs,
        string                      prjName) {

        // The descriptive name differs from the comment above M0212, but it forwards to the same
        // message with the same arguments.
        CyStsMsg ret = prj.M0212(set, projectID, agent, locs, prjName);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when they try to export to ide but code
/// generation is out of date.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult CodeGenNeededBeforeExport(CyStsMsgMgr, string)
    internal static CyStsMsgDisp.CyDialogResult
    M0213(
        CyStsMsgMgr msgMgr,
        string             prjName) {

        // {0} takes the project name. The trailing space after the question is part of the
        // fallback text.
        const
        string      msg  = "Code generation is required before the project '{0}' can be exported. Would you like to run code generation and continue with the export now? ";

        // This help text describes Yes as starting code generation and No as cancelling the
        // export. The Yes/No buttons below must stay consistent with it.
        const
        string      help = @"
      Code generation is required to generate the library project and related files. These files are required for IDE export. 
      If you click ""Yes"", the project code generation process will begin. And if successful, the ""IDE Export Wizard"" dialog will open. 
      If you click ""No"", the export operation will be canceled.
    ";

        /*
          {0}: Project Name
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0213", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0213", help);

        string
        msgId = String.Format(msgSum, prjName);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0213", CyStsMsgFormat.PATH, msgId);

        // This is a Yes/No question with no Cancel. Callers only need to handle those two results.
        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0213", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.QUESTION, CyStsMsgResult.YES_NO, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr, string prjName)
    internal static CyStsMsgDisp.CyDialogResult
    CodeGenNeededBeforeExport(
        CyStsMsgMgr msgMgr,
        string      prjName) {

        // This forwards to M0213.
        CyStsMsgDisp.CyDialogResult ret = prj.M0213(msgMgr, prjName);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when code generation has failed.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult ExportFailureWithCodeGen(CyStsMsgMgr)
    internal static CyStsMsgDisp.CyDialogResult
    M0215(
        CyStsMsgMgr msgMgr
    ){

        // This text has no placeholders, which matches the argument-free format call below.
        const
        string      msg  =
@"The current export to IDE operation failed because of a failure in the associated code generation operation.";

        const
        string      help = @"
      Fix the issue with the code generation of the project. Then use the Export to IDE operation again.
    ";

        /*
          No arguments
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0215", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0215", help);

        // Braces in a localized version of this summary must be doubled, or String.Format will
        // reject them.
        string
        msgId = String.Format(msgSum);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0215", CyStsMsgFormat.PATH, msgId);

        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0215", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.WARNING, CyStsMsgResult.OK, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr)
    internal static CyStsMsgDisp.CyDialogResult
    ExportFailureWithCodeGen(
        CyStsMsgMgr msgMgr
    ){
        // This forwards to M0215.
        CyStsMsgDisp.CyDialogResult ret = prj.M0215(msgMgr);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when the Keil documentation cannot be
/// found.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult KeilDocumentationNotFound(CyStsMsgMgr, string)
    public static CyStsMsgDisp.CyDialogResult
    M0216(
        CyStsMsgMgr     msgMgr,
        string                 msgSrcFile) {

        // This is fixed text. The source file goes to the document location instead of the message
        // body.
        const
        string          msg  = "The Keil documentation cannot be found on disk.";

        const
        string          help = @"
      The Keil documentation may have been deleted, so it cannot be opened. Try reinstalling PrivoNo Creator and make sure the Keil documentation is installed.
    ";

        /*
          No arguments.
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0216", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0216", help);

        string
        msgId = String.Format(msgSum);

        CyDocLoc    docLoc;
        // Unlike most messages here, this uses the FILE format and passes msgSrcFile. The reported
        // location therefore points at that file rather than using the plain path format.
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0216", CyStsMsgFormat.FILE, msgId, msgSrcFile);

        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0216", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.WARNING, CyStsMsgResult.OK, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr, string msgSrcFile)
    public static CyStsMsgDisp.CyDialogResult
    KeilDocumentationNotFound(
        CyStsMsgMgr msgMgr,
        string               msgSrcFile) {

        // This is public like M0216 and forwards the source file unchanged.
        CyStsMsgDisp.CyDialogResult ret = prj.M0216(msgMgr, msgSrcFile);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown when the IDE export wizard page data is invalid
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult InvalidIDEWizardData(CyStsMsgMgr, string)
    internal static CyStsMsgDisp.CyDialogResult
    M0219(
        CyStsMsgMgr msgMgr,
        string             errMsg) {

        // {0} is filled with the wizard's own error text, following the fixed "Invalid data
        // entered." prefix.
        const
        string      msg  = "Invalid data entered. {0}";

        const
        string      help = @"The current export to IDE wizard page contains errors. You cannot continue to the next page until they are fixed. See the error message for details.";

        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0219", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0219", help);

        // An empty errMsg leaves only the prefix text.
        string
        msgId = String.Format(msgSum, errMsg);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0219", CyStsMsgFormat.PATH, msgId);

        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0219", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.WARNING, CyStsMsgResult.OK, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr, string errMsg)
    internal static CyStsMsgDisp.CyDialogResult
    InvalidIDEWizardData(
        CyStsMsgMgr msgMgr,
        string             errMsg) {

        // This forwards to M0219.
        CyStsMsgDisp.CyDialogResult ret = prj.M0219(msgMgr, errMsg);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when they try to export to ide but a
/// rebuild is required.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult RebuildNeededBeforeExport(CyStsMsgMgr, string)
    internal static CyStsMsgDisp.CyDialogResult
    M0220(
        CyStsMsgMgr msgMgr,
        string      prjName) {

        // {0} takes the project name. The text offers a rebuild and then continues the export.
        const
        string      msg  = "A rebuild is required before the project '{0}' can be exported. Would you like to rebuild and continue with the export now? ";

        // The help text ties Yes to starting the rebuild and No to cancelling the export. It must
        // match the Yes/No buttons below.
        const
        string      help =
            "A rebuild is required to generate the library project and related files. These files are required by the application project. " +
            "If you click \"Yes\", the project rebuild process will begin. After a successful rebuild, the \"IDE Export Wizard\" " +
            "dialog will open. If you click \"No\", the export operation will be canceled.";

        /*
          {0}: Project Name
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0220", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0220", help);

        string
        msgId = String.Format(msgSum, prjName);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0220", CyStsMsgFormat.PATH, msgId);

        // This is Yes/No only, so there is no separate cancel result to handle.
        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0220", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.QUESTION, CyStsMsgResult.YES_NO, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr, string prjName)
    internal static CyStsMsgDisp.CyDialogResult
    RebuildNeededBeforeExport(
        CyStsMsgMgr msgMgr,
        string      prjName) {

        // This forwards to M0220.
        CyStsMsgDisp.CyDialogResult ret = prj.M0220(msgMgr, prjName);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when the Miniprog3 driver install launch
/// fails.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult FailedToLaunchMiniProgDriverInstall(CyStsMsgMgr, string, string)
    internal static CyStsMsgDisp.CyDialogResult
    M0221(
        CyStsMsgMgr msgMgr,
        string ideName,
        string errMsg) {

        // {0} takes the IDE name and {1} takes the error text, passed in that order below.
        const
        string      msg  = "Failure to launch MiniProg3 installer for {0}: {1} ";

        const
        string      help = @"A failure occurred trying to launch the installer to register MiniProg3 with the IDE specified. See the error message for details.";

        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0221", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0221", help);

        // Both values are inserted as given. Null values become empty strings.
        string
        msgId = String.Format(msgSum, ideName, errMsg);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0221", CyStsMsgFormat.PATH, msgId);

        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0221", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.WARNING, CyStsMsgResult.OK, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr, string ideName, string errMsg)
    internal static CyStsMsgDisp.CyDialogResult
    FailedToLaunchMiniProgDriverInstall(
        CyStsMsgMgr msgMgr,
        string ideName,
        string errMsg) {

        // This forwards to M0221.
        CyStsMsgDisp.CyDialogResult ret = prj.M0221(msgMgr, ideName, errMsg);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown when the user is unable to close the wizard due to the
/// export taking place.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult IDEExportInProgress(CyStsMsgMgr)
    internal static CyStsMsgDisp.CyDialogResult
    M0222(
        CyStsMsgMgr msgMgr
    ){

        // This is fixed text. The message only tells the user that the close request was refused.
        const
        string      msg  = "The IDE export wizard cannot be closed at this time. An export is currently in progress.";

        const
        string      help = @"An export is currently in progress. Wait for the export to finish before trying to close the wizard again.";

        /*
          No arguments
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0222", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0222", help);

        string
        msgId = String.Format(msgSum);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0222", CyStsMsgFormat.PATH, msgId);

        // This uses the OK button only, with no hint icon type.
        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0222", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.NO_HINT, CyStsMsgResult.OK, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr)
    internal static CyStsMsgDisp.CyDialogResult
    IDEExportInProgress(
        CyStsMsgMgr msgMgr
    ){
        // This forwards to M0222.
        CyStsMsgDisp.CyDialogResult ret = prj.M0222(msgMgr);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when the archive succeeds but some
/// projects were missing.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult ArchiveSucceededWithMissingProjects(CyStsMsgMgr, string)
    internal static CyStsMsgDisp.CyDialogResult
    M0223(
        CyStsMsgMgr msgMgr,
        string missingProjects) {

        // {0} takes the missing project list as one preformatted string. Any separators are
        // supplied by the caller.
        const
        string      msg  = "The archive succeeded with missing projects. The following projects were not found on disk and therefore could not be included in the archive: {0}";

        const
        string      help = @"The archive operation succeeded but not all projects referenced could be included.";

        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0223", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0223", help);

        string
        msgId = String.Format(msgSum, missingProjects);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0223", CyStsMsgFormat.PATH, msgId);

        // There is a single OK button, so the result does not depend on the user's choice.
        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0223", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.QUESTION, CyStsMsgResult.OK, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    internal static CyStsMsgDisp.CyDialogResult
    ArchiveSucceededWithMissingProjects(
        CyStsMsgMgr msgMgr,
        string missingProjects) {

        // This forwards to M0223.
        CyStsMsgDisp.CyDialogResult ret = prj.M0223(msgMgr, missingProjects);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when they try to export to ide and there
/// are unsaved files.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult UnsavedFilesBeforeExport(CyStsMsgMgr, string)
    internal static CyStsMsgDisp.CyDialogResult
    M0224(
        CyStsMsgMgr msgMgr,
        string             prjName) {

        // The adjacent literals are joined at compile time. Each piece ends with a space so the
        // sentences do not run together.
        const
        string      msg  =
            "The project to export, '{0}', contains unsaved files. " +
            "These unsaved changes may require a build. " +
            "Would you like to save the file(s), attempt a build, and " +
            "continue with the export now?";

        // Each concatenated piece ends with a space before the next one starts. Removing it would
        // join words in the displayed help.
        const
        string      help =
            "The project contains unsaved changes, potentially making the current build results out-of-date. " +
            "A build is required to generate the library project and related files. These files are required by the application project. " +
            "If you click \"Yes\", the project build process will begin. After a successful build, the \"IDE Export Wizard\" " +
            "dialog will open. If you click \"No\", the export operation will be canceled.";

        /*
          {0}: Project Name
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0224", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0224", help);

        // {0} takes the project name.
        string
        msgId = String.Format(msgSum, prjName);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0224", CyStsMsgFormat.PATH, msgId);

        // Yes means save, build and continue. No means cancel the export, as the help text states.
        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0224", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.QUESTION, CyStsMsgResult.YES_NO, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr, string prjName)
    internal static CyStsMsgDisp.CyDialogResult
    UnsavedFilesBeforeExport(
        CyStsMsgMgr msgMgr,
        string      prjName) {

        // This forwards to M0224.
        CyStsMsgDisp.CyDialogResult ret = prj.M0224(msgMgr, prjName);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when an existing component item path
/// location was not specified to the linking operation.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult ExistingFilePathRequired(CyStsMsgMgr)
    public static CyStsMsgDisp.CyDialogResult
    M0226(
        CyStsMsgMgr   msgMgr
    ) {
        // This is fixed text with no placeholders.
        const
        string          msg  =
            "The file path to the existing component item is required in order to " +
            "add an existing component item. Please specify the file location.";

        const
        string          help =
            "You are trying to add an existing component item without specifying its disk location. There is also no such file in the default location. " +
            "To continue, select a file path to an existing component item.";

        /*
          No arguments
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0226", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0226", help);

        string
        msgId = String.Format(msgSum);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0226", CyStsMsgFormat.PATH, msgId);

        // This is public and OK-only. The caller is only informed that a path is required.
        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0226", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.WARNING, CyStsMsgResult.OK, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr)
    public static CyStsMsgDisp.CyDialogResult
    ExistingFilePathRequired(
        CyStsMsgMgr msgMgr) {

        // This forwards to M0226.
        CyStsMsgDisp.CyDialogResult ret = prj.M0226(msgMgr);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when they select to re-export to an uVision
/// project, but the toolchains are different.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult AppPrjToolchainDiff(CyStsMsgMgr, string, string, string)
    internal static CyStsMsgDisp.CyDialogResult
    M0227(
        CyStsMsgMgr msgMgr,
        string appPrjName,
        string currentToolchain,
        string newToolchain) {

        // {0} takes the application project, {1} the toolchain it was exported with, and {2} the
        // currently selected toolchain.
        const
        string      msg  =
            "The selected application project '{0}' was exported with a different toolchain (" +
            "'{1}') from the currently selected toolchain ('{2}'). Updating the project " +
            "would change all toolchain options of the application to the defaults. Would you like to " +
            "continue to update the application project with the new toolchain?";

        // The help text describes Yes as overwriting the project with default toolchain settings
        // and No as choosing another project. The Yes/No result below carries that meaning.
        const
        string      help =
            "You are trying to update an existing MicroVision application project. This MicroVision project was previously exported " +
            "with a toolchain different from the one that is currently selected for the project being exported. If you update the application project to the new toolchain, " +
            "the assembler, compiler, linker and all other toolchain settings of the MicroVision project would be reset to the default values for the new toolchain. " +
            "Answer 'YES' to update and overwrite the existing project. Answer 'NO' to select a different or new MicroVision project to export to.";

        /*
          {0}: Application Project Name
          {1}: Current Toolchain
          {2}: New Toolchain
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0227", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0227", help);

        // The order must be appPrjName, currentToolchain, newToolchain. The localized summary must
        // keep the same indices.
        string
        msgId = String.Format(msgSum, appPrjName, currentToolchain, newToolchain);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0227", CyStsMsgFormat.PATH, msgId);

        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0227", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.QUESTION, CyStsMsgResult.YES_NO, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr, string appPrjName, string currentToolchain, string newToolchain)
    internal static CyStsMsgDisp.CyDialogResult
    AppPrjToolchainDiff(
        CyStsMsgMgr msgMgr, string appPrjName, string currentToolchain, string newToolchain) {

        // All three names pass to M0227 unchanged.
        CyStsMsgDisp.CyDialogResult ret = prj.M0227(msgMgr, appPrjName, currentToolchain, newToolchain);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown to the user when a component archive file is selected
/// with an incorrect component archive file extension.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult InvalidCompArchiveExtension(CyStsMsgMgr, string, string)
    internal static CyStsMsgDisp.CyDialogResult
    M0228(
        CyStsMsgMgr msgMgr,
        string      givenCanonicalFileName,
        string      compArchiveFileExtension) {

        // The literal starts and ends with a newline and spaces. {0} is the given path and {1} is
        // the extension, shown after "*".
        const
        string          msg  =
            "\n      The given path '{0}' does not contain a valid component archive file name. Please select the path to a valid component archive ('*{1}').\n    ";

        const
        string          help = "Component archive files have the extension '.cycomp'. Please enter a valid path to an archive file to try again.";

        /*
          {0}: Canonical Path Name
          {1}: Component Archive file extension
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0228", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0228", help);

        // The extension argument fills {1}. It is supplied by the caller, not taken from this
        // text.
        string
        msgId = String.Format(msgSum, givenCanonicalFileName, compArchiveFileExtension);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0228", CyStsMsgFormat.PATH, msgId);

        // This is OK/Cancel under the WARNING type. Callers can retry or give up.
        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0228", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.WARNING, CyStsMsgResult.OK_CANCEL, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr, string givenCanonicalFileName, string compArchiveFileExtension)
    internal static CyStsMsgDisp.CyDialogResult
    InvalidCompArchiveExtension(
        CyStsMsgMgr msgMgr,
        string      givenCanonicalFileName,
        string      compArchiveFileExtension) {

        // This forwards the path and extension in the same order.
        CyStsMsgDisp.CyDialogResult ret =
            prj.M0228(msgMgr, givenCanonicalFileName, compArchiveFileExtension);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown when the user starts a datasheet generation operation
/// and a build is required. Asks the user if they want to build and proceed
/// with datasheet generation.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult RebuildNeededBeforeDatasheetGen(CyStsMsgMgr, string)
    internal static CyStsMsgDisp.CyDialogResult
    M0229(
        CyStsMsgMgr msgMgr,
        string      prjName) {

        // {0} takes the project name. The question offers a rebuild and then generation.
        const
        string      msg  = "A rebuild is required before datasheet generation for project '{0}'. Would you like to rebuild and continue with the generation now? ";

        // The help text ties Yes to rebuild-then-generate and No to cancelling the generation.
        const
        string      help =
            "A rebuild is required prior to generating the project datasheet. " +
            "If you click \"Yes\", the project rebuild process will begin. After a successful rebuild, datasheet " +
            "generation will begin. If you click \"No\", the datasheet generation operation will be canceled.";

        /*
          {0}: Project Name
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0229", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0229", help);

        string
        msgId = String.Format(msgSum, prjName);

        CyDocLoc    docLoc;
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0229", CyStsMsgFormat.PATH, msgId);

        // This uses Yes/No only.
        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0229", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.QUESTION, CyStsMsgResult.YES_NO, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr, string prjName)
    internal static CyStsMsgDisp.CyDialogResult
    RebuildNeededBeforeDatasheetGen(
        CyStsMsgMgr msgMgr,
        string      prjName) {

        // This forwards to M0229.
        CyStsMsgDisp.CyDialogResult ret = prj.M0229(msgMgr, prjName);
        return ret;
    }
}
}


namespace NorleNo.Common.ProjMgmt {
/// <summary>
/// Message to be shown when a datasheet fails to be generated.
/// </summary>
public static partial class prj {

    // CyStsMsgDisp.CyDialogResult DatasheetGenerationFailed(CyStsMsgMgr, string, string, string)
    internal static CyStsMsgDisp.CyDialogResult
    M0230(
        CyStsMsgMgr   msgMgr,
        string               msgSrcFile,
        string               file,
        string               message) {

        // {0} takes the datasheet file name and {1} takes the failure message.
        const
        string      msg  = "Unable to generate the requested datasheet '{0}': {1}";

        const
        string      help =
            "The application tried to generate a datasheet, but couldn't, so it aborted the operation.";

        /*
          {0}: Datasheet filename
          {1}: Failure message
        */
        string  msgSum  = msgMgr.GetLocalizedSummary("prj", "M0230", msg);
        string  msgDesc = msgMgr.GetLocalizedDesc("prj", "M0230", help);

        // msgSrcFile is not part of the text. Only file and message fill the placeholders.
        string
        msgId = String.Format(msgSum, file, message);

        CyDocLoc    docLoc;
        // Like M0216, this uses the FILE format with msgSrcFile, so the location points at the
        // source file.
        string      docMsg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0230", CyStsMsgFormat.FILE, msgId, msgSrcFile);

        CyStsMsgDisp.CyDialogResult ret = msgMgr.ShowMsg("prj", "M0230", docMsg, msgId, msgDesc, null, CyStsMsgLevel.INFO, CyStsMsgType.WARNING, CyStsMsgResult.OK, docLoc);
        return ret;
    }


    /*
     * This is a stub that connects to the messages set (CyStsMsgSet-prj).
     */
    // (CyStsMsgMgr msgMgr, string msgSrcFile, string file, string message)
    internal static CyStsMsgDisp.CyDialogResult
    DatasheetGenerationFailed(
        CyStsMsgMgr msgMgr,
        string      msgSrcFile,
        string      file,
        string      message) {

        // The parameter order is msgSrcFile, file, message. Mixing up the two file strings would
        // put the wrong file in the location or the text.
        CyStsMsgDisp.CyDialogResult ret = prj.M0230(msgMgr, msgSrcFile, file, message);
        return ret;
    }
}
}
