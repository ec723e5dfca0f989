/*
 * Builds, logs and shows the debugger's status and confirmation messages through a CyStsMsgMgr.
 * Each message has a coded method such as M0001 that does the work, and a named wrapper that
 * passes its arguments straight to it. A coded method looks up a localized summary format and
 * description for module "dbg" and its code, handing over the built-in English text as the
 * default. It then fills the summary's placeholders with string.Format, has CyFormatMsg build the
 * log text and a document location, and passes all of it to ShowMsg, returning the dialog result.
 * M0049 instead posts a notice into a notice set and returns the CyStsMsg, and no state is kept
 * between calls.
 */
namespace NorleNo.Common.Debugger
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Diagnostics;
    using NorleNo.Common.Base;
    using CyDialogResult = NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult;

    /// <summary>
    /// Static class with no fields, so calls are independent and need no setup or call order. Most
    /// members are internal; M0015, M0041, M0049 and their wrappers are public, so code outside the
    /// assembly can raise only those three messages. Every method only reports: the caller receives
    /// the result and decides what to do, and nothing here stops a session, removes a breakpoint or
    /// changes a target.
    /// </summary>
    public static class dbg
    {

// STS Message Funcations

internal static CyDialogResult M0001(CyStsMsgMgr msgMgr, string debuggername, string module, string message)
{
    // The summary takes three placeholders: {0} the debugger name, {1} the module and {2} the
    // underlying error text. The description has none and is used as written.
    string summaryDefaultFormat = "Detach call failed when unloading the architecture specific debugger {0}'s {1}:  ({2})";
    string descDefaultFormat = "Unable to detach the architecture specific debugger.  Make sure that any active debug sessions have been stopped and try again.";
    // The string that comes back, localized or not, becomes the format for string.Format below. A
    // translation that adds a placeholder past {2}, or has an unmatched brace, makes string.Format
    // throw FormatException before anything is logged or shown.
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0001", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0001", descDefaultFormat);
    // Example: debuggername "arm", module "core", message "timeout" gives "Detach call failed when
    // unloading the architecture specific debugger arm's core:  (timeout)". A null argument is
    // formatted as an empty string, leaving "()" at the end.
    string messageFinal = string.Format(messageDefaultFormat, debuggername, module, message);
    CyDocLoc docLoc;
    // CyFormatMsg turns the final summary into log text in MESSAGE_LOG format and sets docLoc
    // through its out parameter. It has to run first because ShowMsg below takes both the log text
    // and docLoc.
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0001",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    // Shown at ERROR level as a MESSAGE_BOX that expects OK, with the localized description after
    // the summary and the remaining parameters passed as null. Whatever ShowMsg returns goes back
    // to the caller unchanged.
    return msgMgr.ShowMsg("dbg","M0001", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
/// <summary>
/// Forwards to M0001 with the arguments in the same order, so both produce the same dialog and the
/// same result.
/// </summary>
internal static CyDialogResult DetachOfDebuggerFailed(CyStsMsgMgr msgMgr, string debuggername, string module, string message)
{
    return M0001(msgMgr, debuggername, module, message);
}
/// <summary>
/// Attach counterpart of M0001, with the same three placeholders and the same error box. Only the
/// texts and the code "M0002" differ; its summary has one space before the bracketed error where
/// M0001 has two.
/// </summary>
internal static CyDialogResult M0002(CyStsMsgMgr msgMgr, string debuggername, string module, string message)
{
    string summaryDefaultFormat = "Attach call failed when loading the architecture specific debugger {0}'s {1}: ({2})";
    string descDefaultFormat = "The application was unable to attach to the architecture specific debugger. Close the application and try again.";
    // Same lookup as in M0001 but keyed by "M0002", so a translation for one code never affects
    // the other.
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0002", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0002", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, debuggername, module, message);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0002",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0002", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
/// <summary>
/// Forwards unchanged to M0002; the order debuggername, module, message must match placeholders
/// {0}, {1}, {2}.
/// </summary>
internal static CyDialogResult AttachOfDebuggerFailed(CyStsMsgMgr msgMgr, string debuggername, string module, string message)
{
    return M0002(msgMgr, debuggername, module, message);
}
/// <summary>
/// Takes one argument, the error text, which fills {0} inside the brackets. For example, message
/// "no symbols" gives "The start request failed.  Encountered error (no symbols)". Shown as an
/// error box expecting OK.
/// </summary>
internal static CyDialogResult M0006(CyStsMsgMgr msgMgr, string message)
{
    string summaryDefaultFormat = "The start request failed.  Encountered error ({0})";
    string descDefaultFormat = "The request to start the debugger failed. Make sure that all files with debugging information are available.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0006", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0006", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, message);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0006",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0006", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult StartRequestFailed(CyStsMsgMgr msgMgr, string message)
{
    return M0006(msgMgr, message);
}
/// <summary>
/// Same shape as M0006, for a failed run request: one placeholder for the error text, ERROR level,
/// a plain box and OK.
/// </summary>
internal static CyDialogResult M0007(CyStsMsgMgr msgMgr, string message)
{
    string summaryDefaultFormat = "The run request failed.  Encountered error ({0})";
    string descDefaultFormat = "The request to run the application on the target failed. Make sure that your code is valid and that the selected target supports debugging.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0007", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0007", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, message);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0007",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0007", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
/// <summary>
/// Forwards the error text to M0007 and returns its result.
/// </summary>
internal static CyDialogResult RunRequestFailed(CyStsMsgMgr msgMgr, string message)
{
    return M0007(msgMgr, message);
}
/// <summary>
/// The address comes in as the raw string and is shown in quotes. For example, "xyz" gives: The
/// given address value "xyz" is not valid. Nothing here parses or checks the address; the caller
/// has already rejected it.
/// </summary>
internal static CyDialogResult M0008(CyStsMsgMgr msgMgr, string address)
{
    string summaryDefaultFormat = "The given address value \"{0}\" is not valid.";
    string descDefaultFormat = "The address given is not a legal address value. Reformat the address so the debugger can understand it.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0008", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0008", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, address);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0008",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0008", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult InvalidAddressSyntax(CyStsMsgMgr msgMgr, string address)
{
    return M0008(msgMgr, address);
}
/// <summary>
/// Three string placeholders, so the caller decides how start and size are written. For example,
/// start "100", size "4", message "busy" gives "The write to target (address: 100, size: 4) failed.
/// Encountered error (busy)".
/// </summary>
internal static CyDialogResult M0010(CyStsMsgMgr msgMgr, string start, string size, string message)
{
    string summaryDefaultFormat = "The write to target (address: {0}, size: {1}) failed.  Encountered error ({2})";
    string descDefaultFormat = "The write attempt failed. Make sure that the address is within the valid address range, and that the area you are writing to, is actually writable.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0010", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0010", descDefaultFormat);
    // start, size and message fill {0}, {1} and {2} in that order, so swapping start and size at a
    // call site swaps them in the text without any error.
    string messageFinal = string.Format(messageDefaultFormat, start, size, message);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0010",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0010", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult WriteFailed(CyStsMsgMgr msgMgr, string start, string size, string message)
{
    return M0010(msgMgr, start, size, message);
}
/// <summary>
/// Reports a failed clipboard copy with the error text in brackets. The default description is a
/// one-line hint with no placeholders.
/// </summary>
internal static CyDialogResult M0011(CyStsMsgMgr msgMgr, string message)
{
    string summaryDefaultFormat = "The copy to the clipboard failed.  Encountered error ({0})";
    string descDefaultFormat = "Make sure that the value being copied is valid.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0011", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0011", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, message);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0011",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0011", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult CopyToClipboardFailed(CyStsMsgMgr msgMgr, string message)
{
    return M0011(msgMgr, message);
}
/// <summary>
/// Takes no arguments, but the summary still goes through string.Format, so a localized text
/// holding a literal brace would throw FormatException.
/// </summary>
internal static CyDialogResult M0013(CyStsMsgMgr msgMgr)
{
    string summaryDefaultFormat = "The build failed.  Do you want to continue with the previous build?";
    string descDefaultFormat = "The attempt to build the program failed. However, a previous build is available that can be used. Note that the code on the target device will not match what is displayed.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0013", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0013", descDefaultFormat);
    // With no arguments the default summary has no placeholders, so the formatted text equals the
    // text that was looked up.
    string messageFinal = string.Format(messageDefaultFormat);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0013",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    // MSGYN with YES_NO makes this a question. The caller reads the returned CyDialogResult to
    // decide whether to go on with the previous build, which the description warns will not match
    // the displayed code.
    return msgMgr.ShowMsg("dbg","M0013", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MSGYN,
        CyStsMsgResult.YES_NO, docLoc,
        null, null, null, null, null);
}
/// <summary>
/// Returns M0013's yes/no answer unchanged.
/// </summary>
internal static CyDialogResult BuildFailedContinueAnyway(CyStsMsgMgr msgMgr)
{
    return M0013(msgMgr);
}
/// <summary>
/// Error box for a failed breakpoint removal, with one placeholder for the error text.
/// </summary>
internal static CyDialogResult M0014(CyStsMsgMgr msgMgr, string message)
{
    string summaryDefaultFormat = "The remove breakpoint operation failed.  Encountered error ({0})";
    string descDefaultFormat = "The attempt to remove a breakpoint failed. This is most likely due to a communication error with the device. Try again.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0014", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0014", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, message);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0014",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0014", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult RemoveBreakpointFailed(CyStsMsgMgr msgMgr, string message)
{
    return M0014(msgMgr, message);
}
/// <summary>
/// Public, unlike its neighbours, so code outside the assembly can report that the debugger ended
/// during a run. It has one placeholder for the error text and shows an error box with OK.
/// </summary>
public static CyDialogResult M0015(CyStsMsgMgr msgMgr, string message)
{
    string summaryDefaultFormat = "Debugger exited unexpectedly during run.  Encountered error ({0})";
    string descDefaultFormat = "There was an unhanded error during the debug session. This has forced the debugger to shutdown. Try again.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0015", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0015", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, message);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0015",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0015", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
/// <summary>
/// Public wrapper with the same visibility as M0015.
/// </summary>
public static CyDialogResult DebuggerExitedUnexpectedly(CyStsMsgMgr msgMgr, string message)
{
    return M0015(msgMgr, message);
}
/// <summary>
/// Reports a failed variable write with the error text in {0}; shown as an error box with OK.
/// </summary>
internal static CyDialogResult M0016(CyStsMsgMgr msgMgr, string message)
{
    string summaryDefaultFormat = "The set variable operation failed.  Encountered error ({0})";
    string descDefaultFormat = "The attempt to change the variable failed. Make sure that this variable is writable.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0016", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0016", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, message);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0016",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0016", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult SetVariableFailed(CyStsMsgMgr msgMgr, string message)
{
    return M0016(msgMgr, message);
}
/// <summary>
/// The value is quoted as given. For example, "70000" gives: The value "70000" is too large to be
/// stored. No size check happens here; the caller has already found the overflow.
/// </summary>
internal static CyDialogResult M0017(CyStsMsgMgr msgMgr, string value)
{
    string summaryDefaultFormat = "The value \"{0}\" is too large to be stored.";
    string descDefaultFormat = "The provided value is too large to be stored. Reduce the size of the value or choose a different location to store it.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0017", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0017", descDefaultFormat);
    // Braces inside value are safe, because string.Format inserts arguments verbatim and parses
    // only the format string.
    string messageFinal = string.Format(messageDefaultFormat, value);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0017",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0017", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult OverFlowDetected(CyStsMsgMgr msgMgr, string value)
{
    return M0017(msgMgr, value);
}
/// <summary>
/// Yes/no confirmation in which {0} is the product name inserted into the question. The returned
/// CyDialogResult is the caller's only signal of whether the user agreed to close with a session
/// active.
/// </summary>
internal static CyDialogResult M0018(CyStsMsgMgr msgMgr, string productName)
{
    string summaryDefaultFormat = "The Debugger is still running.  Are you sure you want to close {0}?";
    string descDefaultFormat = "There is still an active debug session running. Closing this application will terminate this debug session.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0018", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0018", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, productName);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0018",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0018", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MSGYN,
        CyStsMsgResult.YES_NO, docLoc,
        null, null, null, null, null);
}
/// <summary>
/// Returns M0018's CyDialogResult unchanged.
/// </summary>
internal static CyDialogResult DebuggerStillRunning(CyStsMsgMgr msgMgr, string productName)
{
    return M0018(msgMgr, productName);
}
/// <summary>
/// No arguments. A yes/no question covering all breakpoints; any deletion is left to the caller
/// based on the result.
/// </summary>
internal static CyDialogResult M0020(CyStsMsgMgr msgMgr)
{
    string summaryDefaultFormat = "Do you want to delete all breakpoints?";
    string descDefaultFormat = "All the breakpoints in the design will be removed. Confirm that this was the intention.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0020", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0020", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0020",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0020", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MSGYN,
        CyStsMsgResult.YES_NO, docLoc,
        null, null, null, null, null);
}
/// <summary>
/// Passes back the answer from M0020.
/// </summary>
internal static CyDialogResult ConfirmDeleteAllBreakpoints(CyStsMsgMgr msgMgr)
{
    return M0020(msgMgr);
}
/// <summary>
/// Yes/no offer to open the disassembly view when there is no source for the current instruction.
/// It has no placeholders, and the caller acts on the answer.
/// </summary>
internal static CyDialogResult M0021(CyStsMsgMgr msgMgr)
{
    string summaryDefaultFormat = "No source available, would you like to open disassembly?";
    string descDefaultFormat = "There is no source code available for the current instruction. The disassembly window can show all assembly instructions to help determine what is happening in code.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0021", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0021", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0021",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0021", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MSGYN,
        CyStsMsgResult.YES_NO, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult NoSourceAvailable(CyStsMsgMgr msgMgr)
{
    return M0021(msgMgr);
}
/// <summary>
/// Error box for a failure while programming the device; {0} holds the error text and follows a
/// colon.
/// </summary>
internal static CyDialogResult M0023(CyStsMsgMgr msgMgr, string message)
{
    string summaryDefaultFormat = "There was an error while programming the device: {0}";
    string descDefaultFormat = "There was an error running the Programmer to configure the device. Try lowering the clock speed used for communication in the Options dialog, under Tools &gt; Options &gt; Program/Debug &gt; Port Configuration. If the problem persists, make sure that the Programmer for this debug target is properly installed and ready to use.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0023", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0023", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, message);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0023",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0023", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult ProgrammingDeviceFailed(CyStsMsgMgr msgMgr, string message)
{
    return M0023(msgMgr, message);
}
/// <summary>
/// {0} is the watchpoint target in single quotes. The default description contains a CR LF followed
/// by spaces, and these characters are part of the text passed to GetLocalizedDesc.
/// </summary>
internal static CyDialogResult M0028(CyStsMsgMgr msgMgr, string watchpointTarget)
{
    string summaryDefaultFormat = "The watchpoint '{0}' has passed out of scope and has been deleted.";
    string descDefaultFormat = "A variable with a watchpoint has passed out of scope. This most likely happened because of a\r\n    change from one function to another. The corresponding watchpoint has been removed and is available for use.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0028", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0028", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, watchpointTarget);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0028",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0028", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MSGYN,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult WatchpointOutOfScope(CyStsMsgMgr msgMgr, string watchpointTarget)
{
    return M0028(msgMgr, watchpointTarget);
}
/// <summary>
/// Two placeholders in double quotes: {0} the condition and {1} the breakpoint. For example, "x
/// &gt;" and "bp1" gives: The breakpoint condition "x &gt;" in breakpoint "bp1" is invalid... This
/// method only reports; it removes nothing.
/// </summary>
internal static CyDialogResult M0030(CyStsMsgMgr msgMgr, string condition, string breakpoint)
{
    string summaryDefaultFormat = "The breakpoint condition \"{0}\" in breakpoint \"{1}\" is invalid and has been removed.  Review the condition and update it as appropriate.";
    string descDefaultFormat = "The condition provided for the breakpoint cannot be evaluated to true or false.  Most likely this is a result of a typo in the condition.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0030", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0030", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, condition, breakpoint);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0030",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0030", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MSGYN,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult BkptInvalidCondition(CyStsMsgMgr msgMgr, string condition, string breakpoint)
{
    return M0030(msgMgr, condition, breakpoint);
}
/// <summary>
/// The parameter named address is quoted as whatever item could not be read. One placeholder, shown
/// as an error box with OK.
/// </summary>
internal static CyDialogResult M0031(CyStsMsgMgr msgMgr, string address)
{
    string summaryDefaultFormat = "The attempt to read \"{0}\" failed.";
    string descDefaultFormat = "An error was encountered while performing the read operation. Make sure that the item is valid for reading and try again.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0031", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0031", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, address);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0031",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0031", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult ReadFailed(CyStsMsgMgr msgMgr, string address)
{
    return M0031(msgMgr, address);
}
/// <summary>
/// Reports an error returned while cancelling programming, with the error quoted in {0}.
/// </summary>
internal static CyDialogResult M0032(CyStsMsgMgr msgMgr, string errorMsg)
{
    string summaryDefaultFormat = "The attempt to cancel programming failed with error \"{0}\".";
    string descDefaultFormat = "An error was encountered while attempting to abort the programming operation. Programming may have already completed, or the programmer may be unable to receive commands at this time.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0032", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0032", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, errorMsg);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0032",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0032", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult ProgramCancelError(CyStsMsgMgr msgMgr, string errorMsg)
{
    return M0032(msgMgr, errorMsg);
}
/// <summary>
/// Two placeholders in single quotes: {0} the debug target and {1} the project's selected device.
/// Only the message is shown; no compatibility check is done here.
/// </summary>
internal static CyDialogResult M0033(CyStsMsgMgr msgMgr, string dbgTarget, string selectedDevice)
{
    string summaryDefaultFormat = "The selected debug target '{0}' is not compatible with the project's selected device '{1}'.";
    string descDefaultFormat = "The target device selected in this window does not have a Silicon ID and Revision that matches the current project's selected device.  Either pick a different debug target here, or go back and change the project's selected device.  If you believe the target's detected revision number is incorrect, verify that the selected Debug Clock is 1/3 of the chip's Bus Clock and try running Port Acquire to reset the device.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0033", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0033", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, dbgTarget, selectedDevice);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0033",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0033", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult DebugTargetDoesNotMatch(CyStsMsgMgr msgMgr, string dbgTarget, string selectedDevice)
{
    return M0033(msgMgr, dbgTarget, selectedDevice);
}
/// <summary>
/// {0} is the project or workspace path in double quotes.
/// </summary>
internal static CyDialogResult M0035(CyStsMsgMgr msgMgr, string project)
{
    string summaryDefaultFormat = "Unable to load the project/workspace \"{0}\".  Do you wish to continue anyway?";
    string descDefaultFormat = "The provided project could not be loaded.  Verify that the path is correct and that the file is a project or workspace.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0035", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0035", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, project);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0035",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    // MESSAGE_BOXOC with YES_NO; the summary asks whether to continue, so the caller branches on
    // the returned result.
    return msgMgr.ShowMsg("dbg","M0035", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOXOC,
        CyStsMsgResult.YES_NO, docLoc,
        null, null, null, null, null);
}
/// <summary>
/// Forwards the path to M0035 and returns the user's answer.
/// </summary>
internal static CyDialogResult LoadProjectFailed(CyStsMsgMgr msgMgr, string project)
{
    return M0035(msgMgr, project);
}
/// <summary>
/// {0} holds the error received while changing the debug target; shown as an error box with OK.
/// </summary>
internal static CyDialogResult M0036(CyStsMsgMgr msgMgr, string errorMsg)
{
    string summaryDefaultFormat = "Error \"{0}\" was received while trying to change the selected target.";
    string descDefaultFormat = "There was an error trying to change the debug target. First, verify that the target is supported by this application. If it is supported, make sure that neither the new or old target are in use by another client.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0036", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0036", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, errorMsg);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0036",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0036", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult UnableToChangeTarget(CyStsMsgMgr msgMgr, string errorMsg)
{
    return M0036(msgMgr, errorMsg);
}
/// <summary>
/// {0} is the file in single quotes and {1} the error text after a full stop. For example, "a.dat"
/// and "Bad header." give "...from file 'a.dat'. Bad header."
/// </summary>
internal static CyDialogResult M0037(CyStsMsgMgr msgMgr, string file, string errMsg)
{
    string summaryDefaultFormat = "There was an error while trying to access the component debug data from file '{0}'. {1}";
    string descDefaultFormat = "An error occurred while reading the component debug data.  Rebuild the project to make sure the debug data is up to date.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0037", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0037", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, file, errMsg);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0037",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0037", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult ErrorGettingComponentData(CyStsMsgMgr msgMgr, string file, string errMsg)
{
    return M0037(msgMgr, file, errMsg);
}
/// <summary>
/// The error text follows a colon. Shown as MESSAGE_BOXOC with OK.
/// </summary>
internal static CyDialogResult M0039(CyStsMsgMgr msgMgr, string message)
{
    string summaryDefaultFormat = "There was an error running port acquire: {0}";
    string descDefaultFormat = "There was an error attempting to run the port acquire command.  This is often a result of no supported devices being attached, or a device being used by another application.  Ensure that everything is properly connected, and that no other application is using the device and try again.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0039", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0039", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, message);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0039",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0039", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOXOC,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult PortAcquireError(CyStsMsgMgr msgMgr, string message)
{
    return M0039(msgMgr, message);
}
/// <summary>
/// {0} is the register name and {1} the error text, placed after two spaces.
/// </summary>
internal static CyDialogResult M0040(CyStsMsgMgr msgMgr, string register, string errorMsg)
{
    string summaryDefaultFormat = "There was an error changing register {0}'s value.  {1}";
    string descDefaultFormat = "There was an error attempting to change the registers value.  Make sure that the register is valid, and is actually writable.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0040", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0040", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, register, errorMsg);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0040",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0040", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult SetRegisterError(CyStsMsgMgr msgMgr, string register, string errorMsg)
{
    return M0040(msgMgr, register, errorMsg);
}
/// <summary>
/// Public, and the only message here with an int argument. string.Format writes exitCode using the
/// current culture; for example, program "reader" with exitCode 1 gives: The program "reader"
/// exited with exit code 1.
/// </summary>
public static CyDialogResult M0041(CyStsMsgMgr msgMgr, string program, int exitCode)
{
    string summaryDefaultFormat = "The program \"{0}\" exited with exit code {1}.  This may prevent some features from working properly in the debugger.";
    string descDefaultFormat = "The debugger failed to execute a necessary program.  This could be caused by a corrupt elf file.  Make sure the elf file is valid and try again.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0041", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0041", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, program, exitCode);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0041",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0041", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOXOC,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
/// <summary>
/// Public like M0041, forwarding program and exitCode in that order.
/// </summary>
public static CyDialogResult UnableToRunProgram(CyStsMsgMgr msgMgr, string program, int exitCode)
{
    return M0041(msgMgr, program, exitCode);
}
/// <summary>
/// No arguments. Error box for a command that cannot be sent in the debugger's current run state.
/// </summary>
internal static CyDialogResult M0042(CyStsMsgMgr msgMgr)
{
    string summaryDefaultFormat = "Unable to send the command at this time.";
    string descDefaultFormat = "The debugger was unable to process the command at this time. The most likely cause is that the debugger has changed run states such that the command is no longer valid.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0042", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0042", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0042",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0042", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult UnableToRunCommand(CyStsMsgMgr msgMgr)
{
    return M0042(msgMgr);
}
/// <summary>
/// The error text is added after the fixed sentences without brackets. Shown as MESSAGE_BOXOC with
/// OK.
/// </summary>
internal static CyDialogResult M0044(CyStsMsgMgr msgMgr, string message)
{
    string summaryDefaultFormat = "There was an error applying settings to the device.  The device may be in use by another application. {0}";
    string descDefaultFormat = "There was an error applying the current settings to the device.  This is often a result of the device being used by another application.  Ensure that no other application is using the device and try again.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0044", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0044", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, message);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0044",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0044", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOXOC,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult DeviceConfigureError(CyStsMsgMgr msgMgr, string message)
{
    return M0044(msgMgr, message);
}
/// <summary>
/// {0} names the tool the user is working in and {1} the separate programmer to launch. The message
/// only informs and blocks nothing itself.
/// </summary>
internal static CyDialogResult M0045(CyStsMsgMgr msgMgr, string toolName, string programmerName)
{
    string summaryDefaultFormat = "The design is currently configured for Full Chip Lockdown.  Because this will prevent the part from ever being debugged or programmed in the future it cannot be programmed through {0}.  Please launch {1} if you really want to program the device with this setting.";
    string descDefaultFormat = "The Full Chip Lockdown setting will prevent any changes to the part's firmware in the future.  Once programmed onto a chip this cannot be undone.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0045", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0045", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, toolName, programmerName);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0045",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0045", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult DesignLocked(CyStsMsgMgr msgMgr, string toolName, string programmerName)
{
    return M0045(msgMgr, toolName, programmerName);
}
/// <summary>
/// {0} is the debug target in single quotes. Shown as an error box with OK.
/// </summary>
internal static CyDialogResult M0046(CyStsMsgMgr msgMgr, string dbgTarget)
{
    string summaryDefaultFormat = "Unable to read the silicon revision for target device '{0}'.  Click Port Acquire to reset the chip.";
    string descDefaultFormat = "The communications channel may be running too fast, the selected device may not have debugging enabled or the device may not have been halted.  Any of these could prevent reading the silicon revision. Verify that the selected Debug Clock is 1/3 of the chip's Bus Clock frequency and try clicking Port Acquire to reset the device.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0046", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0046", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, dbgTarget);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0046",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0046", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult UnableToReadSiliconRev(CyStsMsgMgr msgMgr, string dbgTarget)
{
    return M0046(msgMgr, dbgTarget);
}
/// <summary>
/// The summary format is just "{0}", so the shown summary is exactly errMsg (empty if null), and
/// only the description is fixed text.
/// </summary>
internal static CyDialogResult M0048(CyStsMsgMgr msgMgr, string errMsg)
{
    string summaryDefaultFormat = "{0}";
    string descDefaultFormat = "The requested breakpoint could not be created.  At least one of the parameters is invalid.  Correct the problem/s and try again.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0048", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0048", descDefaultFormat);
    // Braces in errMsg cause no FormatException, because only the format string is parsed.
    string messageFinal = string.Format(messageDefaultFormat, errMsg);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0048",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0048", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult BreakpointCreationError(CyStsMsgMgr msgMgr, string errMsg)
{
    return M0048(msgMgr, errMsg);
}
/// <summary>
/// Takes a CyStsMsgNoticeSet rather than a manager, reads the manager from its MsgMgr, and returns
/// the CyStsMsg from ShowNotice instead of a dialog result. projectID may be null; agent and locs
/// are passed on as received.
/// </summary>
public static CyStsMsg M0049(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string message)
{
    CyStsMsgMgr msgMgr = set.MsgMgr;

    string summaryDefaultFormat = "The programmer version currently installed does not meet the minimum requirement and Creator may not function properly or have limited functionality. Minimum required programmer version is {0}. Note: after installing a newer version programmer, Creator must be restarted before it will be recognized.";
    string descDefaultFormat = "Currently installed programmer is out of date.  In order to have Creator functioning properly, the minimum required version of programmer must be installed.";
    string summaryFinal = msgMgr.GetLocalizedSummary("dbg", "M0049", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0049", descDefaultFormat);
    // message fills the single {0}, the slot for the minimum required programmer version.
    string summaryFormatted = string.Format(summaryFinal, message);
    CyDocLoc docLoc;
    msgMgr.CyFormatMsg(out docLoc, "dbg", "M0049",
        CyStsMsgFormat.MESSAGE_LOG,
        summaryFormatted);
    // ShowNotice receives the set, project id, module, code, formatted summary, description,
    // locations, agent, ERROR level and MESSAGE_BOXOC type. Unlike ShowMsg, no expected-result
    // value is given.
    return msgMgr.ShowNotice(set,
                                        projectID,
                                        "dbg",
                                        "M0049",
                                        summaryFormatted,
                                        descFinal,
                                        locs,
                                        agent,
                                        CyStsMsgLevel.ERROR,
                                        CyStsMsgType.MESSAGE_BOXOC);
}
/// <summary>
/// Public wrapper with the same parameter order as M0049.
/// </summary>
public static CyStsMsg ProgrammerNotCompatible(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string message)
{
    return M0049(set, projectID, agent, locs, message);
}
/// <summary>
/// No arguments. MESSAGE_BOXOC with YES_NO asks the user to confirm disabling Clear-On-Read.
/// </summary>
internal static CyDialogResult M0050(CyStsMsgMgr msgMgr)
{
    string summaryDefaultFormat = "Disabling Clear-On-Read can have unintended side effects for operations that run asynchronously to the CPU.  Are you sure you want to continue?";
    string descDefaultFormat = "Disabling Clear-On-Read allows the debugger to examine the state of registers that are typically CLR.  While this is beneficial at times, it can have unintended side effects for fixed blocks that operate asynchronously to the CPU.  For example, when enabled, attempts to DMA data from a FIFO register will not work properly because the FIFO status is never cleared by the access.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0050", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0050", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0050",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    // The user's choice comes back as the CyDialogResult; whether Clear-On-Read is changed depends
    // on the caller.
    return msgMgr.ShowMsg("dbg","M0050", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOXOC,
        CyStsMsgResult.YES_NO, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult CordEnabled(CyStsMsgMgr msgMgr)
{
    return M0050(msgMgr);
}
/// <summary>
/// No arguments. Error box saying the connection to the device has been lost.
/// </summary>
internal static CyDialogResult M0051(CyStsMsgMgr msgMgr)
{
    string summaryDefaultFormat = "The connection to the device has been lost.";
    string descDefaultFormat = "The connection to the device has been lost and the debug session will be terminated. Verify the connection to the device and start the debug session again.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0051", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0051", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0051",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0051", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult HardwareConnectionLost(CyStsMsgMgr msgMgr)
{
    return M0051(msgMgr);
}
/// <summary>
/// Uses the same default description as M0051; the summary adds {0}, the setting name in quotes, to
/// point at a likely cause.
/// </summary>
internal static CyDialogResult M0052(CyStsMsgMgr msgMgr, string settingName)
{
    string summaryDefaultFormat = "The connection to the device has been lost. The project might not support debugging because of the \"{0}\" setting in the System DWR.";
    string descDefaultFormat = "The connection to the device has been lost and the debug session will be terminated. Verify the connection to the device and start the debug session again.";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0052", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0052", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat, settingName);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0052",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    return msgMgr.ShowMsg("dbg","M0052", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOX,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
internal static CyDialogResult HardwareConnectionLostDetails(CyStsMsgMgr msgMgr, string settingName)
{
    return M0052(msgMgr, settingName);
}
/// <summary>
/// No arguments, and the default description is empty.
/// </summary>
internal static CyDialogResult M0053(CyStsMsgMgr msgMgr)
{
    string summaryDefaultFormat = "You are programming an old revision of silicon. Some device functionality is not available - contact Contoso for details. Do not use these devices in production products.";
    string descDefaultFormat = "";
    string messageDefaultFormat = msgMgr.GetLocalizedSummary("dbg", "M0053", summaryDefaultFormat);
    string descFinal = msgMgr.GetLocalizedDesc("dbg", "M0053", descDefaultFormat);
    string messageFinal = string.Format(messageDefaultFormat);
    CyDocLoc docLoc;
    string logMsg = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0053",
        CyStsMsgFormat.MESSAGE_LOG,
        messageFinal);
    // MESSAGE_BOXONCE, with OK, is used only here in this class.
    return msgMgr.ShowMsg("dbg","M0053", logMsg, messageFinal,
        descFinal, null,
        CyStsMsgLevel.ERROR, CyStsMsgType.MESSAGE_BOXONCE,
        CyStsMsgResult.OK, docLoc,
        null, null, null, null, null);
}
/// <summary>
/// Returns M0053's result unchanged.
/// </summary>
internal static CyDialogResult OutdatedDeviceRev(CyStsMsgMgr msgMgr)
{
    return M0053(msgMgr);
}

    }
}
