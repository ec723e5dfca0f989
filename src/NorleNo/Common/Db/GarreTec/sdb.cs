/*
 * Builds the status messages for this namespace and raises each one either as a dialog or as a
 * notice. Each message has a numbered method (M0000 to M0111) that looks up a localized summary
 * and description under the "sdb" domain and its own id. It fills the summary's placeholders with
 * String.Format and passes the result through CyFormatMsg. It then calls ShowMsg, which returns
 * the user's CyDialogResult, or ShowNotice on the manager taken from a CyStsMsgNoticeSet, which
 * returns the CyStsMsg. After each numbered method comes a method with a descriptive name that
 * forwards the same arguments in the same order, so both names raise the same message. The class
 * has no fields, so no state carries from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The id string of every message appears in four calls inside its method: both lookups,
    /// CyFormatMsg and the show call. All four must stay identical, or the localized text, the
    /// formatted line and the raised message would refer to different ids. The methods come in two
    /// forms. The dialog form takes a CyStsMsgMgr and returns a CyDialogResult. The notice form
    /// takes a CyStsMsgNoticeSet, a nullable project id, an agent and locations, and returns a
    /// CyStsMsg.
    /// </summary>
    public static class sdb
    {
		#region MsgMgr Implementation

        /*
         * CatalogPlacementHierarchyErrors - "Error(s) found in placement hierarchies: {0}"
         */
        internal static CyStsMsgDisp.CyDialogResult M0000(CyStsMsgMgr msgMgr, string msg)
        {
            // This is the dialog form: only the manager is needed and the method returns the
            // user's button choice. The literal goes to GetLocalizedSummary along with "sdb" and
            // "M0000". The string that call returns, not this literal, is what gets formatted, so
            // the localized text must not use any placeholder above {0}.
            string summaryFormat = "Error(s) found in placement hierarchies: {0}";
            // The description is never passed through String.Format in this method, so braces or
            // quotes inside it cannot cause a format error here. Only the summary is formatted.
            string descFormat = "Catalog placement expressions cannot be duplicated. It must be in one of the following forms:\r\n    - tabName/folderName/\r\n    - tabName/folderName1/.../folderNameN/\r\n    - tabName/folderName/itemName\r\n    - tabName/folderName1/.../folderNameN/itemName \r\n\r\n   If the trailing character is a \"/\", the component name will be used as the display name. If the last character is\r\n   not a \"/\", that item name will be the component's display name.\r\n\r\n   The tabName, folderName, and itemName portions must contain at least one non-whitespace character. The following two\r\n   names will cause a name conflict:\r\n   - tabName/folderName/\r\n   - tabName/folderName/componentName\r\n   \r\n   This is because the component name is used as the item's display name by default.\r\n";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0000", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0000", descFormat);
            // With the built-in format and msg = "Tab1/Folder/", the summary becomes "Error(s)
            // found in placement hierarchies: Tab1/Folder/". A null msg is printed as an empty
            // string, and a null format from the lookup would make String.Format throw
            // ArgumentNullException.
            string summary = String.Format(summaryBase, msg);
            CyDocLoc locFallback;
            // SUM_MSG_LOC takes no source file. The text this call returns and the location it
            // sets through the out parameter are both handed to ShowMsg, so this step has to run
            // after the summary is built and before the dialog is shown.
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0000", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // The message is raised at ERROR level as INTERACTIVE with only an OK button. The null
            // argument and the location from CyFormatMsg are forwarded as they are, and the
            // CyDialogResult is returned unchanged to the caller.
            return msgMgr.ShowMsg("sdb", "M0000", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback); // Inputs
        }
        /// <summary>
        /// Descriptive alias of M0000 that forwards its arguments. Renaming either method is safe
        /// only if every caller is updated, because both are internal entry points to the same
        /// message.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult CatalogPlacementHierarchyErrors(CyStsMsgMgr msgMgr, string msg)
        {
            return M0000(msgMgr, msg);
        }

        /*
         * InconsistentBaseNames - "\"{0}\" and \"{1}\" are connected and have inconsistent base names."
         */
        internal static CyStsMsg M0003(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string nameOne, string nameTwo)
        {
            // This is the notice form. The manager is read from set.MsgMgr, so a null set throws
            // before any text is built. projectID is a nullable Guid and, like agent and locs, is
            // not inspected here; it is passed straight to ShowNotice.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "\"{0}\" and \"{1}\" are connected and have inconsistent base names.";
            string descFormat = "\r\n      Wires connected to other wires or digital schematic inout terminals must have consistent base names.\r\n      The design cannot be built as long as this error exists. Adjust one of the two names to match the other.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0003", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0003", descFormat);
            // nameOne fills {0} and nameTwo fills {1}. For "a[3:0]" and "b[3:0]", the built-in
            // format gives: "a[3:0]" and "b[3:0]" are connected and have inconsistent base names.
            string summary = String.Format(summaryBase, nameOne, nameTwo);
            CyDocLoc fallback;
            // LINE_LOC is the CyFormatMsg variant that also takes msgSrcFile, which attributes the
            // message to that file.
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0003", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            // The notice is filed at ERROR level as INTERACTIVE. The description goes out
            // unformatted, and locs supplies the document locations that belong to the two
            // connected names.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0003", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias that forwards all seven arguments to M0003 in the same order.
        /// </summary>
        internal static CyStsMsg InconsistentBaseNames(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string nameOne, string nameTwo)
        {
            return M0003(set, projectID, agent, locs, msgSrcFile, nameOne, nameTwo);
        }

        /*
         * InconsistentWireWireSubsets - "Wires \"{0}\" and \"{1}\" have inconsistent subsets."
         */
        internal static CyStsMsg M0004(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string nameOne, string nameTwo)
        {
            // Same notice pipeline as the base-name check, applied to two wires whose bit ranges
            // conflict. The description's own example pairs data[3:1] with data[2:0].
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Wires \"{0}\" and \"{1}\" have inconsistent subsets.";
            string descFormat = "\r\n      The two connected wires have inconsistent subsets. When two wires are connected, one must be a\r\n      subset of the other, or both must be contained within a third wire.\r\n      For example, data[3:1] and data[2:0] are inconsistent, but data[3:1] and data[2:1] are\r\n      consistent. The design cannot be built as long as this error exists.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0004", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0004", descFormat);
            // With nameOne = "data[3:1]" and nameTwo = "data[2:0]", the summary reads: Wires
            // "data[3:1]" and "data[2:0]" have inconsistent subsets. The argument order decides
            // which wire is named first.
            string summary = String.Format(summaryBase, nameOne, nameTwo);
            CyDocLoc fallback;
            // Attributed to msgSrcFile through LINE_LOC, like the other connectivity checks that
            // take a source file.
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0004", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0004", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0004 with the arguments unchanged.
        /// </summary>
        internal static CyStsMsg InconsistentWireWireSubsets(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string nameOne, string nameTwo)
        {
            return M0004(set, projectID, agent, locs, msgSrcFile, nameOne, nameTwo);
        }

        /*
         * InconsistentTermWireSubsets - "Wires \"{0}\" and \"{1}\" attached to terminal have inconsistent subsets."
         */
        internal static CyStsMsg M0010(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string nameOne, string nameTwo)
        {
            // Variant of the wire-subset message for two wires that meet at a terminal. It has the
            // same two name arguments and the same ERROR/INTERACTIVE notice, but its own id, so
            // M0010 is localized and reported separately from M0004.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Wires \"{0}\" and \"{1}\" attached to terminal have inconsistent subsets.";
            string descFormat = "\r\n      The two connected wires have inconsistent subsets. When two wires are connected to a terminal, one must be a\r\n      subset of the other, or both must be contained within a third wire connected to the terminal.  For example,\r\n      data[3:1] and data[2:0] are inconsistent, but data[3:1] and data[2:1] are consistent. The design cannot be built\r\n      as long as this error exists.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0010", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0010", descFormat);
            // For "clk" and "clk[0]" the built-in format gives: Wires "clk" and "clk[0]" attached
            // to terminal have inconsistent subsets.
            string summary = String.Format(summaryBase, nameOne, nameTwo);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0010", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            // The terminal itself is not named in the text. Only locs can lead the user to it.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0010", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0010.
        /// </summary>
        internal static CyStsMsg InconsistentTermWireSubsets(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string nameOne, string nameTwo)
        {
            return M0010(set, projectID, agent, locs, msgSrcFile, nameOne, nameTwo);
        }

        /*
         * ErrorInVisibilityExpression - "There was an error processing the visibility expression for shape \"{0}\" from symbol \"{1}\": ({2})."
         */
        internal static CyStsMsg M0005(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string shapeName, string symbolFile, string msg)
        {
            // There is no msgSrcFile parameter, so CyFormatMsg is called with SUM_MSG_LOC. The
            // symbol is identified only by the symbolFile text placed into the summary.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "There was an error processing the visibility expression for shape \"{0}\" from symbol \"{1}\": ({2}).";
            string descFormat = "There was an evaluation error in a visibility expression in the instance's symbol. Edit the visibility\r\n    expression for the mentioned shape in the symbol and fix the error in the expression.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0005", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0005", descFormat);
            // Three placeholders in order: shape, symbol file, then the evaluation message in
            // parentheses. For example, shapes "Arrow1", "inv.sym" and "bad token" give: There was
            // an error processing the visibility expression for shape "Arrow1" from symbol
            // "inv.sym": (bad token).
            string summary = String.Format(summaryBase, shapeName, symbolFile, msg);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0005", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // Filed as an ERROR-level INTERACTIVE notice. The CyStsMsg that ShowNotice returns is
            // the method's result.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0005", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0005.
        /// </summary>
        internal static CyStsMsg ErrorInVisibilityExpression(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string shapeName, string symbolFile, string msg)
        {
            return M0005(set, projectID, agent, locs, shapeName, symbolFile, msg);
        }

        /*
         * InstParamEvalError - "There was an error in evaluating parameter \"{0}\" in instance \"{1}\": ({2})."
         */
        internal static CyStsMsgDisp.CyDialogResult M0006(CyStsMsgMgr msgMgr, string paramName, string instName, string msg)
        {
            // Dialog form: shown through ShowMsg rather than filed into a notice set, and the
            // caller gets back a CyDialogResult. The instance is identified only by name in the
            // text, with no location argument.
            string summaryFormat = "There was an error in evaluating parameter \"{0}\" in instance \"{1}\": ({2}).";
            string descFormat = "There was an error evaluating a parameter on an instance. Edit the value of the named parameter on\r\n    the named instance to correct any issues (e.g., syntax errors or missing identifiers).";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0006", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0006", descFormat);
            // For paramName "Width", instName "Counter_1" and msg "undefined identifier", the
            // summary reads: There was an error in evaluating parameter "Width" in instance
            // "Counter_1": (undefined identifier).
            string summary = String.Format(summaryBase, paramName, instName, msg);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0006", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // OK is the only button offered, so the returned result gives the caller no choice to
            // branch on.
            return msgMgr.ShowMsg("sdb", "M0006", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback); // Inputs
        }
        /// <summary>
        /// Alias forwarding to M0006.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult InstParamEvalError(CyStsMsgMgr msgMgr, string paramName, string instName, string msg)
        {
            return M0006(msgMgr, paramName, instName, msg);
        }

        /*
         * UnableToFindType - "Unable to find type \"{0}\" for parameter \"{1}\"."
         */
        internal static CyStsMsgDisp.CyDialogResult M0008(CyStsMsgMgr msgMgr, string typeName, string paramName)
        {
            // Dialog form with two values: the enumeration type that could not be resolved and the
            // parameter that refers to it.
            string summaryFormat = "Unable to find type \"{0}\" for parameter \"{1}\".";
            string descFormat = "The named parameter was unable to find the given enumeration type. This can occur if library\r\n    dependencies are incorrect or the mentioned enumeration type was deleted. Use the Dependencies or Enumeration Types\r\n    dialogs on your project to correct the issue.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0008", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0008", descFormat);
            // typeName fills {0} and paramName fills {1}. "ModeEnum" and "Mode" give: Unable to
            // find type "ModeEnum" for parameter "Mode".
            string summary = String.Format(summaryBase, typeName, paramName);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0008", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // Raised as an ERROR-level INTERACTIVE dialog with only OK. The location from
            // CyFormatMsg is passed as the last argument.
            return msgMgr.ShowMsg("sdb", "M0008", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback); // Inputs
        }
        /// <summary>
        /// Alias forwarding to M0008.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult UnableToFindType(CyStsMsgMgr msgMgr, string typeName, string paramName)
        {
            return M0008(msgMgr, typeName, paramName);
        }

        /*
         * NotAllShapesAddedToClosedShape - "Cannot create closed shape from all the specified shapes; some shapes are not connected."
         */
        internal static CyStsMsgDisp.CyDialogResult M0009(CyStsMsgMgr msgMgr)
        {
            // Dialog form with no values. The shapes involved are not passed in, so the text
            // cannot say which ones were left out of the closed shape.
            string summaryFormat = "Cannot create closed shape from all the specified shapes; some shapes are not connected.";
            string descFormat = "Some shapes could not be added to the closed shape that was created because the shapes were not\r\n    connected to the starting shape.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0009", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0009", descFormat);
            // String.Format is called with no arguments, yet it still parses the localized text. A
            // localized summary containing {0} or a lone brace would throw FormatException here.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0009", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowMsg("sdb", "M0009", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback); // Inputs
        }
        /// <summary>
        /// Alias forwarding to M0009.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult NotAllShapesAddedToClosedShape(CyStsMsgMgr msgMgr)
        {
            return M0009(msgMgr);
        }

        /*
         * TermNotDefineSignal - "The terminal \"{0}\" does not fully define the signal \"{1}\"."
         */
        internal static CyStsMsg M0011(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string term, string sig)
        {
            // Notice form with a source file. It reports a terminal whose range does not cover its
            // signal. The description's example is x[3:0] against x[7:0].
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "The terminal \"{0}\" does not fully define the signal \"{1}\".";
            string descFormat = "The given terminal does not fully define the signal. A schematic terminal must cover the entire signal\r\n    range. For example, if a signal x[7:0] exists, one cannot have an input terminal x[3:0]. Edit the terminal name to\r\n    cover the entire range of the signal.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0011", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0011", descFormat);
            // term fills {0} and sig fills {1}. For "x[3:0]" and "x[7:0]": The terminal "x[3:0]"
            // does not fully define the signal "x[7:0]".
            string summary = String.Format(summaryBase, term, sig);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0011", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            // Filed as an ERROR-level INTERACTIVE notice under id M0011.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0011", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0011.
        /// </summary>
        internal static CyStsMsg TermNotDefineSignal(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string term, string sig)
        {
            return M0011(set, projectID, agent, locs, msgSrcFile, term, sig);
        }

        /*
         * MismatchingTermTypes - "Terminals \"{0}\" connected to signal \"{1}\" have mismatching types."
         */
        internal static CyStsMsg M0012(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string termName, string sigName)
        {
            // Notice form for connected terminals of mixed types. Only one terminal name and the
            // signal name are placed in the text; locs can carry all the terminals involved.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Terminals \"{0}\" connected to signal \"{1}\" have mismatching types.";
            string descFormat = "Two or more connected terminals have mismatching types. All connected terminals must have the same\r\n    type (i.e., all analog or all digital). Remove the incorrect terminal(s) and replace them with the correct type.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0012", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0012", descFormat);
            // termName fills {0} and sigName fills {1}. "in1" on "net_a" reads: Terminals "in1"
            // connected to signal "net_a" have mismatching types.
            string summary = String.Format(summaryBase, termName, sigName);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0012", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0012", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0012.
        /// </summary>
        internal static CyStsMsg MismatchingTermTypes(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string termName, string sigName)
        {
            return M0012(set, projectID, agent, locs, msgSrcFile, termName, sigName);
        }

        /*
         * SymbolSchTermExtra - "Extra schematic terminal that does not appear in symbol: ({0})."
         */
        internal static CyStsMsg M0013(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string term)
        {
            // Notice form for a schematic terminal that has no match in the symbol. Its
            // counterpart M0014 covers the reverse case.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Extra schematic terminal that does not appear in symbol: ({0}).";
            string descFormat = "This schematic terminal does not appear in the symbol that this schematic implements. Schematic\r\n    terminals must exactly match the terminals of the symbol. Remove the terminal from the schematic or add it to the symbol.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0013", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0013", descFormat);
            // The single value is wrapped in parentheses. term = "clk" gives: Extra schematic
            // terminal that does not appear in symbol: (clk).
            string summary = String.Format(summaryBase, term);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0013", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0013", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0013.
        /// </summary>
        internal static CyStsMsg SymbolSchTermExtra(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string term)
        {
            return M0013(set, projectID, agent, locs, msgSrcFile, term);
        }

        /*
         * SymbolSchTermMissing - "Schematic is missing terminal that appears in symbol: ({0})."
         */
        internal static CyStsMsg M0014(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string term)
        {
            // Reverse of M0013: a terminal that the symbol declares but the schematic lacks. The
            // argument list is identical, so callers can report both cases the same way.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Schematic is missing terminal that appears in symbol: ({0}).";
            string descFormat = "This schematic does not include a terminal that is defined in the symbol that the schematic implements. \r\n    Schematic terminals must exactly match the terminals of the symbol. Remove the terminal from the symbol or add it\r\n    to the schematic.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0014", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0014", descFormat);
            // term = "rst" gives: Schematic is missing terminal that appears in symbol: (rst).
            string summary = String.Format(summaryBase, term);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0014", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0014", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0014.
        /// </summary>
        internal static CyStsMsg SymbolSchTermMissing(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string term)
        {
            return M0014(set, projectID, agent, locs, msgSrcFile, term);
        }

        /*
         * SymbolSchTermMismatch - "Type and/or direction of schematic terminal and its symbol terminal do not match."
         */
        internal static CyStsMsg M0015(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile)
        {
            // Notice form that carries no names at all. Which terminal mismatches is shown only
            // through locs and msgSrcFile.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Type and/or direction of schematic terminal and its symbol terminal do not match.";
            string descFormat = "Either the type or the direction, or both, of the schematic terminal does not match that of the\r\n    corresponding terminal in the schematic's symbol. A schematic that implements a symbol must match the symbol's\r\n    terminals. Replace the appropriate terminals to make them match.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0015", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0015", descFormat);
            // Formatted with no arguments, so the localized text must not contain a placeholder or
            // a lone brace, or String.Format throws FormatException.
            string summary = String.Format(summaryBase);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0015", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0015", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0015.
        /// </summary>
        internal static CyStsMsg SymbolSchTermMismatch(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile)
        {
            return M0015(set, projectID, agent, locs, msgSrcFile);
        }

        /*
         * UnableToLoadDocument - "Unable to load document: ({0})."
         */
        internal static CyStsMsgDisp.CyDialogResult M0016(CyStsMsgMgr msgMgr, string msgSrcFile, string why)
        {
            // This is one of two dialog-form messages in the class that use LINE_LOC; the other is
            // M0111. msgSrcFile goes only to CyFormatMsg, while the reason goes into the summary.
            string summaryFormat = "Unable to load document: ({0}).";
            string descFormat = "The document cannot be loaded for the given reason. Check to make sure that the document exists at\r\n    the specified location and is readable.  If the problem persists contact customer support.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0016", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0016", descFormat);
            // why fills the parenthesized slot. "file not found" gives: Unable to load document:
            // (file not found).
            string summary = String.Format(summaryBase, why);
            CyDocLoc locFallback;
            // Unlike the other dialogs, this call passes msgSrcFile. The resulting text and
            // location feed ShowMsg.
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0016", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowMsg("sdb", "M0016", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback); // Inputs
        }
        /// <summary>
        /// Alias forwarding to M0016.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult UnableToLoadDocument(CyStsMsgMgr msgMgr, string msgSrcFile, string why)
        {
            return M0016(msgMgr, msgSrcFile, why);
        }

        /*
         * NoDriver - "No drivers on signal \"{0}\", bit(s) \"{1}\"."
         */
        internal static CyStsMsg M0017(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string sig, string bits)
        {
            // Notice form for signal bits that have no driver. M0018 reports the opposite case,
            // too many drivers, with the same parameter list.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "No drivers on signal \"{0}\", bit(s) \"{1}\".";
            string descFormat = "Every signal bit must have exactly one driver (e.g., connected to one schematic input terminal or one\r\n    instance output terminal). The given bits do not have any drivers. Add drivers for the indicated signal bits.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0017", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0017", descFormat);
            // sig fills {0} and bits fills {1} as a preformatted string. For "data" and "3:0": No
            // drivers on signal "data", bit(s) "3:0".
            string summary = String.Format(summaryBase, sig, bits);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0017", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0017", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0017.
        /// </summary>
        internal static CyStsMsg NoDriver(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string sig, string bits)
        {
            return M0017(set, projectID, agent, locs, msgSrcFile, sig, bits);
        }

        /*
         * MultDrivers - "Multiple drivers on signal \"{0}\", bit(s) \"{1}\"."
         */
        internal static CyStsMsg M0018(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string sig, string bits)
        {
            // Notice form for bits that have more than one driver. Its inputs match M0017, so a
            // driver check can report both cases from the same data.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Multiple drivers on signal \"{0}\", bit(s) \"{1}\".";
            string descFormat = "Every signal bit must have exactly one driver (e.g., connected to one schematic input terminal or one\r\n    instance output terminal). The given bits have more than one driver each. Remove the extra drivers on the indicated\r\n    signal.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0018", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0018", descFormat);
            // For "addr" and "2": Multiple drivers on signal "addr", bit(s) "2".
            string summary = String.Format(summaryBase, sig, bits);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0018", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0018", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0018.
        /// </summary>
        internal static CyStsMsg MultDrivers(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string sig, string bits)
        {
            return M0018(set, projectID, agent, locs, msgSrcFile, sig, bits);
        }

        /*
         * NoTopTerminals - "The top schematic has no terminals."
         */
        internal static CyStsMsg M0019(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile)
        {
            // Notice form with a source file and no values, used when the top schematic has no
            // terminals at all.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "The top schematic has no terminals.";
            string descFormat = "The top schematic of a design must have at least one terminal. A design with no terminals cannot\r\n    connect to the outside world and therefore is useless. Add at least one schematic terminal to the design.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0019", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0019", descFormat);
            // No format arguments are passed, so any placeholder in the localized summary throws
            // FormatException.
            string summary = String.Format(summaryBase);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0019", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0019", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0019.
        /// </summary>
        internal static CyStsMsg NoTopTerminals(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile)
        {
            return M0019(set, projectID, agent, locs, msgSrcFile);
        }

        /*
         * CustomizerBug - "Error in customizer for component \"{0}\" : {1} : ({2})."
         */
        public static CyStsMsgDisp.CyDialogResult M0020(CyStsMsgMgr msgMgr, string compName, string where, string msg)
        {
            // Public dialog form that other assemblies can reach. It reports a fault inside a
            // component's customizer, with the component, the place where the fault happened and
            // its message.
            string summaryFormat = "Error in customizer for component \"{0}\" : {1} : ({2}).";
            string descFormat = "A customizer plugin for a piece of content has a bug. The author of the component will have to\r\n    diagnose and fix the issue.  Contact customer support.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0020", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0020", descFormat);
            // The three values fill {0}, {1} and {2} in order. "PWM", "GetParams" and "null
            // reference" give: Error in customizer for component "PWM" : GetParams : (null
            // reference).
            string summary = String.Format(summaryBase, compName, where, msg);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0020", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // Same ERROR/INTERACTIVE/OK dialog as the other error dialogs, without the inline
            // input note.
            return msgMgr.ShowMsg("sdb", "M0020", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback);
        }
        /// <summary>
        /// Public alias forwarding to M0020.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CustomizerBug(CyStsMsgMgr msgMgr, string compName, string where, string msg)
        {
            return M0020(msgMgr, compName, where, msg);
        }

        /*
         * InvalidTerminalNoScale - "Bit \"{1}\" on Signal \"{0}\" has invalid terminal connections: ({2}). "
         */
        public static CyStsMsg M0021(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string sig, string bit, string msg)
        {
            // Public notice form for bit-level connection-rule violations. Compare M0029, which
            // reports a whole signal without a bit.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // The placeholders are not in argument order: {1} comes first in the text. With sig =
            // "data", bit = "3" and msg = "two outputs", the summary reads: Bit "3" on Signal
            // "data" has invalid terminal connections: (two outputs). The trailing space is part
            // of the text.
            string summaryFormat = "Bit \"{1}\" on Signal \"{0}\" has invalid terminal connections: ({2}). ";
            string descFormat = "Instance and schematic terminals have rules indicating valid connections. Correct the problems\r\n    mentioned above to resolve these errors. See the documentation for more details for connection rules.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0021", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0021", descFormat);
            string summary = String.Format(summaryBase, sig, bit, msg);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0021", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0021", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Public alias forwarding to M0021 with sig before bit, matching the numbered method.
        /// </summary>
        public static CyStsMsg InvalidTerminalNoScale(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string sig, string bit, string msg)
        {
            return M0021(set, projectID, agent, locs, msgSrcFile, sig, bit, msg);
        }

        /*
         * IllegalDefaultValueSetUp - "Unable to set default value on terminal \"{0}.{1}\" connected to \"{2}\"; some bits have other inputs."
         */
        public static CyStsMsg M0023(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string term, string inst, string sigseg)
        {
            // Public notice form for a terminal default value that cannot be applied because some
            // of its bits are driven elsewhere.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Unable to set default value on terminal \"{0}.{1}\" connected to \"{2}\"; some bits have other inputs.";
            string descFormat = "User defined default values can only be used if all of the bits connected to input instance terminal\r\n    are undriven. In this case some of the bits have drivers so the default value can't be used. Remove the drivers on\r\n    the specified bits or remove the default value.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0023", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0023", descFormat);
            // term goes before the dot and inst after it, so term "en" and inst "Timer_1" render
            // as "en.Timer_1". Swapping the two arguments would reverse that pair in the text.
            string summary = String.Format(summaryBase, term, inst, sigseg);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0023", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0023", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Public alias forwarding to M0023.
        /// </summary>
        public static CyStsMsg IllegalDefaultValueSetUp(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string term, string inst, string sigseg)
        {
            return M0023(set, projectID, agent, locs, msgSrcFile, term, inst, sigseg);
        }

        /*
         * InvalidTermSigSegConnection - "Terminal \"{0}\" with width {1} is connected to \"{2}\" with width {3}."
         */
        public static CyStsMsg M0024(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string terminal, int termwidth, string sigseg, int sigsegwidth)
        {
            // Public notice form for a width mismatch. It is the only notice form here besides
            // M0039 and M0106 that takes integer arguments.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Terminal \"{0}\" with width {1} is connected to \"{2}\" with width {3}.";
            string descFormat = "Terminal and its connected wire don't have the same width. Terminals and wires can only be connected\r\n    when they have the same width.  Adjust the width on the wire or terminal so that they match.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0024", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0024", descFormat);
            // The integers are boxed and printed with the current culture. A terminal "a" of width
            // 4 on "b[2:0]" of width 3 gives: Terminal "a" with width 4 is connected to "b[2:0]"
            // with width 3.
            string summary = String.Format(summaryBase, terminal, termwidth, sigseg, sigsegwidth);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0024", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0024", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Public alias forwarding to M0024 with the widths in the same positions.
        /// </summary>
        public static CyStsMsg InvalidTermSigSegConnection(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string terminal, int termwidth, string sigseg, int sigsegwidth)
        {
            return M0024(set, projectID, agent, locs, msgSrcFile, terminal, termwidth, sigseg, sigsegwidth);
        }

        /*
         * SymbolWithNoInput - "No input on Instance \"{0}\", terminal \"{1}\"."
         */
        internal static CyStsMsg M0025(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string component, string Pin)
        {
            // Internal notice form for an instance input that has no value supplied. The parameter
            // named Pin keeps its capital letter in both this method and the alias.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "No input on Instance \"{0}\", terminal \"{1}\".";
            string descFormat = "All instance input terminals must have values supplied to them. If they have no connections, then the\r\n    component must supply default values for that input terminal.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0025", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0025", descFormat);
            // component fills {0} and Pin fills {1}. "And_1" and "b" give: No input on Instance
            // "And_1", terminal "b".
            string summary = String.Format(summaryBase, component, Pin);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0025", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0025", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0025.
        /// </summary>
        internal static CyStsMsg SymbolWithNoInput(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string component, string Pin)
        {
            return M0025(set, projectID, agent, locs, msgSrcFile, component, Pin);
        }

        /*
         * InconsistentSlice - "Signal \"{0}\" has inconsistent slice \"{1}\"."
         */
        internal static CyStsMsg M0026(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string signal, string sigseg)
        {
            // Notice form for a signal used with a bit order that conflicts with its other uses.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Signal \"{0}\" has inconsistent slice \"{1}\".";
            string descFormat = "The same bit order (either low to high, or high to low) must be used consistently.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0026", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0026", descFormat);
            // signal fills {0} and sigseg fills {1}. "d" and "d[0:3]" give: Signal "d" has
            // inconsistent slice "d[0:3]".
            string summary = String.Format(summaryBase, signal, sigseg);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0026", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0026", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0026.
        /// </summary>
        internal static CyStsMsg InconsistentSlice(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string signal, string sigseg)
        {
            return M0026(set, projectID, agent, locs, msgSrcFile, signal, sigseg);
        }

        /*
         * InvisibleInst - "Invisible instance \"{0}\" is on the schematic."
         */
        public static CyStsMsg M0027(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string instance)
        {
            // Public notice form that is raised at ERROR level but with message type WARNING. It
            // is one of the few notices here with that type.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Invisible instance \"{0}\" is on the schematic.";
            string descFormat = "An invisible instance is on the schematic, which is probably unintentional. Since it has no visible\r\n    representation, it is difficult to edit and cannot connect to anything.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0027", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0027", descFormat);
            // instance = "Cap_1" gives: Invisible instance "Cap_1" is on the schematic.
            string summary = String.Format(summaryBase, instance);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0027", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            // The level stays ERROR while the type is WARNING. Changing either value changes how
            // the notice is classified, so they must be set separately.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0027", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.WARNING);
        }
        /// <summary>
        /// Public alias forwarding to M0027.
        /// </summary>
        public static CyStsMsg InvisibleInst(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string instance)
        {
            return M0027(set, projectID, agent, locs, msgSrcFile, instance);
        }

        /*
         * WideNameConsistancy - "Signal \"{0}\" is wide so you need to specify the intended bit or range in every usage."
         */
        internal static CyStsMsg M0028(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string sigsegName)
        {
            // Notice form for a wide signal that is used without a bit or range. The description's
            // examples are DATA[3:0] and DATA[0].
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Signal \"{0}\" is wide so you need to specify the intended bit or range in every usage.";
            string descFormat = "Each use of a wide signal must specify the intended bit or range. For example, if a signal is named\r\n    \"DATA[3:0]\", then \"DATA[0]\" and \"DATA[3:0]\" are valid, but \"DATA\" is not.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0028", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0028", descFormat);
            // sigsegName = "DATA" gives: Signal "DATA" is wide so you need to specify the intended
            // bit or range in every usage.
            string summary = String.Format(summaryBase, sigsegName);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0028", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0028", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0028.
        /// </summary>
        internal static CyStsMsg WideNameConsistancy(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string sigsegName)
        {
            return M0028(set, projectID, agent, locs, msgSrcFile, sigsegName);
        }

        /*
         * InvalidTerminalScale - "Signal \"{0}\" has invalid terminal connections. Detailed Error reasons are the following: ({1}). "
         */
        public static CyStsMsg M0029(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string sig, string msg)
        {
            // Public notice form for connection-rule failures across a whole signal. msg carries
            // the detailed reasons and is wrapped in parentheses.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Signal \"{0}\" has invalid terminal connections. Detailed Error reasons are the following: ({1}). ";
            string descFormat = "Instance and Schematic terminals have rules to be connected. See the documentation for more details\r\n    on connection rules.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0029", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0029", descFormat);
            // sig fills {0} and msg fills {1}. "bus" and "two drivers" give a summary that ends
            // with "(two drivers). " including the trailing space.
            string summary = String.Format(summaryBase, sig, msg);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0029", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0029", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Public alias forwarding to M0029.
        /// </summary>
        public static CyStsMsg InvalidTerminalScale(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string sig, string msg)
        {
            return M0029(set, projectID, agent, locs, msgSrcFile, sig, msg);
        }

        /*
         * MissingSheetConns - "Missing sheet connectors on signal \"{0}\", bit(s) \"{1}\"."
         */
        internal static CyStsMsg M0030(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string sig, string bits)
        {
            // Notice form for bits used on several sheets without a sheet connector on each of
            // them.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Missing sheet connectors on signal \"{0}\", bit(s) \"{1}\".";
            string descFormat = "Every signal bit that is used on more than one sheet must be connected to a sheet connector on each\r\n    sheet where it is used. The given bits are used on multiple sheets but are not connected to sheet connectors on all\r\n    the sheets where they are used.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0030", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0030", descFormat);
            // For "clk" and "0": Missing sheet connectors on signal "clk", bit(s) "0".
            string summary = String.Format(summaryBase, sig, bits);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0030", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0030", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0030.
        /// </summary>
        internal static CyStsMsg MissingSheetConns(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string sig, string bits)
        {
            return M0030(set, projectID, agent, locs, msgSrcFile, sig, bits);
        }

        /*
         * DesignCycle - "One or more instances of component \"{0}\" have been found on its schematic implementation."
         */
        public static CyStsMsg M0032(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string compName)
        {
            // Public notice form without a source file, so it uses SUM_MSG_LOC. It reports a
            // component placed inside its own schematic.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "One or more instances of component \"{0}\" have been found on its schematic implementation.";
            string descFormat = "A component's instance cannot be on its own schematic. This illegal design hierarchy will create a\r\n    cycle in the design and later cause a build failure. Remove the instances.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0032", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0032", descFormat);
            // compName = "Filter" gives: One or more instances of component "Filter" have been
            // found on its schematic implementation.
            string summary = String.Format(summaryBase, compName);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0032", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0032", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Public alias forwarding to M0032.
        /// </summary>
        public static CyStsMsg DesignCycle(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string compName)
        {
            return M0032(set, projectID, agent, locs, compName);
        }

        /*
         * BindError - "The instance '{0}', of component {1}, contains an error. {2}"
         */
        public static CyStsMsg M0033(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string inst, string comp, string errText)
        {
            // Public notice form for an instance that fails to bind. Its summary mixes single
            // quotes around the instance with an unquoted component name.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "The instance '{0}', of component {1}, contains an error. {2}";
            string descFormat = "Parameters: The most common kind of error in a component instance is that its configuration is incorrect, invalid, or unsupported. For example, the component may require a clock frequency that is not available given the current system clock configuration. Dependencies: If the component cannot be found try looking at the project's dependencies. Make sure that the \"Component\" dependencies are correct.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0033", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0033", descFormat);
            // errText is appended after a period with no parentheses. A null errText leaves the
            // summary ending in "contains an error. " with a trailing space.
            string summary = String.Format(summaryBase, inst, comp, errText);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0033", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0033", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Public alias forwarding to M0033.
        /// </summary>
        public static CyStsMsg BindError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string inst, string comp, string errText)
        {
            return M0033(set, projectID, agent, locs, inst, comp, errText);
        }

        /*
         * AnnotationEvalError - "The annotation could not be evaluated: ({0})."
         */
        public static CyStsMsg M0034(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string evalError)
        {
            // Public notice form with one value, the evaluation error, placed in parentheses.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "The annotation could not be evaluated: ({0}).";
            string descFormat = "An error occurred when evaluating the annotation. Check that the syntax is correct.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0034", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0034", descFormat);
            // For "unexpected ')'": The annotation could not be evaluated: (unexpected ')').
            // Braces inside evalError are harmless, because arguments are inserted as they are and
            // are not parsed.
            string summary = String.Format(summaryBase, evalError);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0034", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0034", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Public alias forwarding to M0034.
        /// </summary>
        public static CyStsMsg AnnotationEvalError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string evalError)
        {
            return M0034(set, projectID, agent, locs, evalError);
        }

        /*
         * NoComponentsToUpdate - "No instances found in the project which can be updated."
         */
        public static CyStsMsgDisp.CyDialogResult M0035(CyStsMsgMgr msgMgr)
        {
            // Public dialog form with no values. It is raised with type DEBUG_TO_FILE instead of
            // INTERACTIVE.
            string summaryFormat = "No instances found in the project which can be updated.";
            string descFormat = "Components can only be updated if more than one version of the component is visible in the project or\r\n    on the library search path. The application did not find any instances on any of the project schematics that have an\r\n    update-able component.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0035", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0035", descFormat);
            // No format arguments, so the localized text must not contain placeholders or lone
            // braces.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0035", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // ERROR level with DEBUG_TO_FILE type and only OK. The returned result is still a
            // CyDialogResult, whatever form the display takes.
            return msgMgr.ShowMsg("sdb", "M0035", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.DEBUG_TO_FILE, CyStsMsgResult.OK, locFallback); // Inputs
        }
        /// <summary>
        /// Public alias forwarding to M0035.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult NoComponentsToUpdate(CyStsMsgMgr msgMgr)
        {
            return M0035(msgMgr);
        }

        /*
         * ComponentUpdateLogError - "Component update log could not be updated."
         */
        public static CyStsMsgDisp.CyDialogResult M0036(CyStsMsgMgr msgMgr)
        {
            // Public dialog form with no values, raised as INTERACTIVE with OK, for a failure to
            // write the update log.
            string summaryFormat = "Component update log could not be updated.";
            string descFormat = "An error occurred while updating the component update log. Contact customer support.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0036", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0036", descFormat);
            // Formatted with no arguments; a placeholder in the localized text would throw
            // FormatException.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0036", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowMsg("sdb", "M0036", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback); // Inputs
        }
        /// <summary>
        /// Public alias forwarding to M0036.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult ComponentUpdateLogError(CyStsMsgMgr msgMgr)
        {
            return M0036(msgMgr);
        }

        /*
         * UnsavedDocsFound - "There are unsaved documents in the project. Would you like to save these documents to continue with the update process?"
         */
        public static CyStsMsgDisp.CyDialogResult M0037(CyStsMsgMgr msgMgr)
        {
            // Public dialog form that asks a question. It offers YES_NO, so the returned
            // CyDialogResult carries the user's answer and the caller must branch on it.
            string summaryFormat = "There are unsaved documents in the project. Would you like to save these documents to continue with the update process?";
            string descFormat = "The Component Update Tool cannot perform updates on unsaved documents.  All modified project related documents must be saved before running the tool. Save the documents before proceeding with the Component Update Tool.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0037", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0037", descFormat);
            // No format arguments; the question text comes entirely from the localized or built-in
            // summary.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0037", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // DEBUG_TO_FILE type combined with a YES_NO result. Of all the dialogs here, this is
            // the only one that asks a question but is not typed WARNING.
            return msgMgr.ShowMsg("sdb", "M0037", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.DEBUG_TO_FILE, CyStsMsgResult.YES_NO, locFallback); // Inputs
        }
        /// <summary>
        /// Public alias forwarding to M0037.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult UnsavedDocsFound(CyStsMsgMgr msgMgr)
        {
            return M0037(msgMgr);
        }

        /*
         * ResourceExhausted - "Unable to satisfy a resource request of type \"{0}\"."
         */
        internal static CyStsMsg M0038(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string resourceType)
        {
            // Notice form without a source file. It reports a resource request the device cannot
            // meet; the resource is named by the resourceType string.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Unable to satisfy a resource request of type \"{0}\".";
            string descFormat = "The affected instance requested the named resource type and indicated that the resource was required\r\n    in order to properly implement the desired functionality. Unfortunately the selected device does not have enough\r\n    resources available to satisfy the number of requests in the design. Try reconfiguring one or more instances in the\r\n    design so that they do not require the limited resource or select a device that contains more of the needed\r\n    resource.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0038", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0038", descFormat);
            // resourceType = "DMA channel" gives: Unable to satisfy a resource request of type
            // "DMA channel".
            string summary = String.Format(summaryBase, resourceType);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0038", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0038", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0038.
        /// </summary>
        internal static CyStsMsg ResourceExhausted(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string resourceType)
        {
            return M0038(set, projectID, agent, locs, resourceType);
        }

        /*
         * AutoDevSelDeviceDoesNotFit - "The design does not fit in device {0}: {1} resource exhausted (used {2} of {3} available)."
         */
        internal static CyStsMsg M0039(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string device, string resource, int used, int avail)
        {
            // Notice form with two integer counts. The text states both what was used and what is
            // available.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "The design does not fit in device {0}: {1} resource exhausted (used {2} of {3} available).";
            string descFormat = "The design requires more of the named resource than is available in the device. Reduce the device's\r\n    use of the named resource to fit in the device or select a device with more the required resource.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0039", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0039", descFormat);
            // device, resource, used and avail fill {0} to {3}. For "DevA", "UDB", 12 and 10: The
            // design does not fit in device DevA: UDB resource exhausted (used 12 of 10
            // available).
            string summary = String.Format(summaryBase, device, resource, used, avail);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0039", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0039", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0039, keeping used before avail.
        /// </summary>
        internal static CyStsMsg AutoDevSelDeviceDoesNotFit(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string device, string resource, int used, int avail)
        {
            return M0039(set, projectID, agent, locs, device, resource, used, avail);
        }

        /*
         * AutoDevSelElabForFamily - "Elaborating for family {0}."
         */
        internal static CyStsMsgDisp.CyDialogResult M0040(CyStsMsgMgr msgMgr, string family)
        {
            // Dialog form that reports progress rather than an error, though its level is still
            // ERROR.
            string summaryFormat = "Elaborating for family {0}.";
            string descFormat = "The automatic device selector is elaborating the design for the named family. This allows the\r\n    automatic device selector to easily eliminate certain devices quickly.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0040", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0040", descFormat);
            // family = "FamX" gives: Elaborating for family FamX.
            string summary = String.Format(summaryBase, family);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0040", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // This is the only call here that pairs NOTICE type with the NO_DISPLAY result, which
            // differs from the OK, YES_NO and OK_CANCEL used elsewhere.
            return msgMgr.ShowMsg("sdb", "M0040", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.NOTICE, CyStsMsgResult.NO_DISPLAY, locFallback); // Inputs
        }
        /// <summary>
        /// Alias forwarding to M0040.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult AutoDevSelElabForFamily(CyStsMsgMgr msgMgr, string family)
        {
            return M0040(msgMgr, family);
        }

        /*
         * AutoDevSelDesignErrorFamily - "An error in the design prevents the automatic device selector from considering the family {0}."
         */
        internal static CyStsMsg M0041(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string family)
        {
            // Notice form naming a device family that the automatic selector could not consider
            // because of a design error.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "An error in the design prevents the automatic device selector from considering the family {0}.";
            string descFormat = "The design contains one or more errors that prevent the automatic device selector from considering\r\n    the named family. This may be due to a variety of factors, such as DRC violations or a particular component used\r\n    in the design not being supported on the family.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0041", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0041", descFormat);
            // family = "FamX" gives: An error in the design prevents the automatic device selector
            // from considering the family FamX.
            string summary = String.Format(summaryBase, family);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0041", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0041", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0041.
        /// </summary>
        internal static CyStsMsg AutoDevSelDesignErrorFamily(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string family)
        {
            return M0041(set, projectID, agent, locs, family);
        }

        /*
         * AutoDevSelCantLoadProject - "Unable to auto select a device because project file \"{0}\" was not accessible: ({1})."
         */
        internal static CyStsMsg M0042(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string prjfile, string errmsg)
        {
            // Notice form carrying the project file path and the error that made it inaccessible.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Unable to auto select a device because project file \"{0}\" was not accessible: ({1}).";
            string descFormat = "The automatic device selector was unable to verify whether the design fit because the project file\r\n    was not accessible for the given reason.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0042", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0042", descFormat);
            // prjfile fills the quoted {0} and errmsg fills the parenthesized {1}. "a.prj" and
            // "access denied" give: Unable to auto select a device because project file "a.prj"
            // was not accessible: (access denied).
            string summary = String.Format(summaryBase, prjfile, errmsg);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0042", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0042", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0042.
        /// </summary>
        internal static CyStsMsg AutoDevSelCantLoadProject(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string prjfile, string errmsg)
        {
            return M0042(set, projectID, agent, locs, prjfile, errmsg);
        }

        /*
         * AutoDevSelCantCreateTempDir - "Unable to create auto device selector working directory \"{0}\": ({1})."
         */
        internal static CyStsMsg M0043(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string tempDirPath, string errMsg)
        {
            // Notice form for a failure to create the selector's working directory, with the path
            // and the error message.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Unable to create auto device selector working directory \"{0}\": ({1}).";
            string descFormat = "A temporary directory could not be created on disk. Verify you have sufficient permissions to create directories.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0043", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0043", descFormat);
            // tempDirPath fills {0} and errMsg fills {1}. A null errMsg leaves empty parentheses
            // "()" at the end of the summary.
            string summary = String.Format(summaryBase, tempDirPath, errMsg);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0043", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0043", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0043.
        /// </summary>
        internal static CyStsMsg AutoDevSelCantCreateTempDir(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string tempDirPath, string errMsg)
        {
            return M0043(set, projectID, agent, locs, tempDirPath, errMsg);
        }

        /*
         * AutoDevSelCantFindValidPlatform - "No valid platforms found for family {0}."
         */
        internal static CyStsMsg M0044(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string famName)
        {
            // Notice form with a single family name and no locations in the text itself.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "No valid platforms found for family {0}.";
            string descFormat = "The automatic device selector was unable to locate a legal build platform for the named device family.\r\n    It will not be able to determine whether any devices in the family can fit into the current design.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0044", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0044", descFormat);
            // famName = "FamY" gives: No valid platforms found for family FamY.
            string summary = String.Format(summaryBase, famName);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0044", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0044", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0044.
        /// </summary>
        internal static CyStsMsg AutoDevSelCantFindValidPlatform(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string famName)
        {
            return M0044(set, projectID, agent, locs, famName);
        }

        /*
         * AutoDevSelCantRunFitter - "Error trying to launch an auto-select {0} build for device {1}: ({2})."
         */
        internal static CyStsMsg M0045(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string fullOrQuick, string deviceName, string msg)
        {
            // Notice form for a failed launch of a selector build. fullOrQuick is free text
            // inserted before the word "build".
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Error trying to launch an auto-select {0} build for device {1}: ({2}).";
            string descFormat = "The auto device selector runs a special form of the build process against potential devices to verify\r\n    whether the design will fit. There was a problem launching the helper program which orchestrates this process.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0045", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0045", descFormat);
            // "quick", "DevB" and "timeout" give: Error trying to launch an auto-select quick
            // build for device DevB: (timeout).
            string summary = String.Format(summaryBase, fullOrQuick, deviceName, msg);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0045", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0045", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0045.
        /// </summary>
        internal static CyStsMsg AutoDevSelCantRunFitter(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string fullOrQuick, string deviceName, string msg)
        {
            return M0045(set, projectID, agent, locs, fullOrQuick, deviceName, msg);
        }

        /*
         * InvalidTerminalBaseNameInput - "Don't use this text box to indicate bits range for terminals. Use the \"Indices\" part below to input bit ranges."
         */
        public static CyStsMsgDisp.CyDialogResult M0046(CyStsMsgMgr msgMgr)
        {
            // Public dialog form with no values, raised as DEBUG_TO_FILE with OK. M0047 is its
            // twin for wire names.
            string summaryFormat = "Don't use this text box to indicate bits range for terminals. Use the \"Indices\" part below to input bit ranges.";
            string descFormat = "The text box is used to input basename of the terminal only. The \"Indices\" part below is used to indicate bit ranges of a terminal.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0046", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0046", descFormat);
            // No format arguments. The escaped quotes in the literal are plain characters and do
            // not affect String.Format.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0046", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowMsg("sdb", "M0046", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.DEBUG_TO_FILE, CyStsMsgResult.OK, locFallback); // Inputs
        }
        /// <summary>
        /// Public alias forwarding to M0046.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult InvalidTerminalBaseNameInput(CyStsMsgMgr msgMgr)
        {
            return M0046(msgMgr);
        }
        /*
         * InvalidWireBaseNameInput - "Don't use this text box to indicate signal bits. Use the \"Indices\" group below to choose the bit ranges."
         */
        public static CyStsMsgDisp.CyDialogResult M0047(CyStsMsgMgr msgMgr)
        {
            // Public dialog form with no values, the wire-name counterpart of M0046, with the same
            // DEBUG_TO_FILE type and OK result.
            string summaryFormat = "Don't use this text box to indicate signal bits. Use the \"Indices\" group below to choose the bit ranges.";
            string descFormat = "The Text box is used to specify signal base name only. Any signal bits information should be input from the \"Indices\" group below.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0047", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0047", descFormat);
            // Formatted without arguments, so a localized summary must stay free of placeholders
            // and lone braces.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0047", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowMsg("sdb", "M0047", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.DEBUG_TO_FILE, CyStsMsgResult.OK, locFallback); // Inputs
        }
        /// <summary>
        /// Public alias forwarding to M0047.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult InvalidWireBaseNameInput(CyStsMsgMgr msgMgr)
        {
            return M0047(msgMgr);
        }
        /*
         * WireWideNameLackBitRange - "The name \"{0}\" you specified is scalar. There is an existing signal \"{1}\" on the schematic which is wide. Using this name without specifying the intended bit or range will create an error. Are you sure you want to proceed?"
         */
        public static CyStsMsgDisp.CyDialogResult M0048(CyStsMsgMgr msgMgr, string Name, string signalName)
        {
            // Public dialog form that asks for confirmation. The literal contains a newline
            // followed by four spaces, so the built-in summary spans two lines with that
            // indentation kept.
            string summaryFormat = "The name \"{0}\" you specified is scalar. There is an existing signal \"{1}\" on the schematic which is wide. Using this name without specifying the intended \n    bit or range will create an error. Are you sure you want to proceed?";
            string descFormat = "The existing signal has a wide name; each use of the signal must specify the intended bit or range.\r\n    For example, if the existing signal is named \"DATA[3:0]\", then \"DATA[0]\" and \"DATA[3:0]\" are valid, but \"DATA\" is\r\n    not.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0048", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0048", descFormat);
            // Name fills {0} and signalName fills {1}. "DATA" against "DATA[3:0]" names the scalar
            // entry first and the existing wide signal second.
            string summary = String.Format(summaryBase, Name, signalName);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0048", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // WARNING type with YES_NO: the returned CyDialogResult is the user's decision, and
            // the caller must check it before proceeding.
            return msgMgr.ShowMsg("sdb", "M0048", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.WARNING, CyStsMsgResult.YES_NO, locFallback); // Inputs
        }
        /// <summary>
        /// Public alias forwarding to M0048.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult WireWideNameLackBitRange(CyStsMsgMgr msgMgr, string Name, string signalName)
        {
            return M0048(msgMgr, Name, signalName);
        }
        /*
         * WireWideNameSpareBitRange - "The name \"{0}\" you specified is wide. There is an existing signal \"{1}\" on the schematic which is scalar. Using this name with a bit or range specified will create an error. Are you sure you want to proceed?"
         */
        public static CyStsMsgDisp.CyDialogResult M0049(CyStsMsgMgr msgMgr, string Name, string signalName)
        {
            // Mirror of M0048 for the opposite case, a wide name against an existing scalar
            // signal. Its literal also carries a newline and indentation.
            string summaryFormat = "The name \"{0}\" you specified is wide. There is an existing signal \"{1}\" on the schematic which is scalar. Using this name with a bit or range specified\n    will create an error. Are you sure you want to proceed?";
            string descFormat = "The existing signal has a scalar name; no use of the signal can specify a bit or range. For example,\r\n    if the existing signal is named \"DATA\", then \"DATA[0]\" and \"DATA[3:0]\" are not valid names.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0049", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0049", descFormat);
            // "DATA[3:0]" against "DATA" puts the wide entry in {0} and the scalar signal in {1}.
            string summary = String.Format(summaryBase, Name, signalName);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0049", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // Same WARNING/YES_NO combination as M0048, so the caller branches on the answer in
            // the same way.
            return msgMgr.ShowMsg("sdb", "M0049", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.WARNING, CyStsMsgResult.YES_NO, locFallback); // Inputs
        }
        /// <summary>
        /// Public alias forwarding to M0049.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult WireWideNameSpareBitRange(CyStsMsgMgr msgMgr, string Name, string signalName)
        {
            return M0049(msgMgr, Name, signalName);
        }

        /*
         * RequireConnectionIfVisible - "Terminal \"{0}\" requires connection when it is visible."
         */
        public static CyStsMsg M0050(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string termName)
        {
            // Public notice form without a source file, naming the visible terminal that is left
            // unconnected.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Terminal \"{0}\" requires connection when it is visible.";
            string descFormat = "The terminal with errors has to be connected when the terminal is visible.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0050", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0050", descFormat);
            // termName = "vref" gives: Terminal "vref" requires connection when it is visible.
            string summary = String.Format(summaryBase, termName);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0050", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0050", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Public alias forwarding to M0050.
        /// </summary>
        public static CyStsMsg RequireConnectionIfVisible(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string termName)
        {
            return M0050(set, projectID, agent, locs, termName);
        }

        /*
         * ConfirmDeleteRow - "Deleting component placement hierarchy. Are you sure?"
         */
        internal static CyStsMsgDisp.CyDialogResult M0051(CyStsMsgMgr msgMgr)
        {
            // Internal dialog form that confirms a deletion. It is the only one in the class
            // offering OK_CANCEL.
            string summaryFormat = "Deleting component placement hierarchy. Are you sure?";
            string descFormat = "Deleting the row would also delete the component from the placement hierarchy in the component catalog.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0051", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0051", descFormat);
            // No format arguments; the question comes from the lookup alone.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0051", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // WARNING type with OK_CANCEL: the caller must read the returned result to decide
            // whether to delete.
            return msgMgr.ShowMsg("sdb", "M0051", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.WARNING, CyStsMsgResult.OK_CANCEL, locFallback); // Inputs
        }
        /// <summary>
        /// Alias forwarding to M0051.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult ConfirmDeleteRow(CyStsMsgMgr msgMgr)
        {
            return M0051(msgMgr);
        }

        /*
         * UnableToFindComponent - "Unable to find component \"{0}\"."
         */
        public static CyStsMsg M0052(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string compName)
        {
            // Public notice form with a source file, raised when a component cannot be resolved by
            // name.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Unable to find component \"{0}\".";
            string descFormat = "\r\n      The application cannot find the named component. This may happen when project dependencies are incorrect\r\n      or a project file was modified outside the current application session. The 'Update Components' command under the Project menu can be used to change to a supported version of the component.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0052", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0052", descFormat);
            // compName = "Counter" gives: Unable to find component "Counter".
            string summary = String.Format(summaryBase, compName);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0052", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0052", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Public alias forwarding to M0052.
        /// </summary>
        public static CyStsMsg UnableToFindComponent(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string compName)
        {
            return M0052(set, projectID, agent, locs, msgSrcFile, compName);
        }

        /*
         * BGEExceptionOccurred - "The background elaborator has encountered a problem. {0}"
         */
        internal static CyStsMsg M0053(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string errMsg)
        {
            // Notice form for a failure in the background elaborator. The error text is appended
            // after a period.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "The background elaborator has encountered a problem. {0}";
            string descFormat = "An error has occurred in the background elaborator causing elaboration to fail. While elaboration is failing design wide resources will not be updated correctly.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0053", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0053", descFormat);
            // errMsg follows the fixed sentence with a single space, so "timeout" gives: The
            // background elaborator has encountered a problem. timeout
            string summary = String.Format(summaryBase, errMsg);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0053", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0053", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0053.
        /// </summary>
        internal static CyStsMsg BGEExceptionOccurred(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string errMsg)
        {
            return M0053(set, projectID, agent, locs, errMsg);
        }

        /*
         * TermNameValidationErr - "The name \"{0}\" is invalid: ({1})."
         */
        internal static CyStsMsgDisp.CyDialogResult M0054(CyStsMsgMgr msgMgr, string termName, string invalidErr)
        {
            // Dialog form for an invalid terminal name. M0031 uses the same summary literal for
            // signal names under a different id and with a different description.
            string summaryFormat = "The name \"{0}\" is invalid: ({1}).";
            string descFormat = "\r\n      Validation failed on the terminal name you entered. Valid terminal names have only alphanumeric characters\r\n      and underscores, and must not start with a digit. The name must be unique across the design. Enter another name or\r\n      hit the \"Cancel\" on dialog if you want to use the default system generated name.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0054", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0054", descFormat);
            // termName fills the quoted {0} and invalidErr fills the parenthesized {1}. "1a" and
            // "starts with a digit" give: The name "1a" is invalid: (starts with a digit).
            string summary = String.Format(summaryBase, termName, invalidErr);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0054", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // ERROR/INTERACTIVE dialog with only OK; the returned result offers no choice.
            return msgMgr.ShowMsg("sdb", "M0054", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback); // Inputs
        }
        /// <summary>
        /// Alias forwarding to M0054.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult TermNameValidationErr(CyStsMsgMgr msgMgr, string termName, string invalidErr)
        {
            return M0054(msgMgr, termName, invalidErr);
        }


        /*
         * TopSchematicTerminals - "Terminals do not support IO configuration. Terminal \"{0}\" should be replaced with a pin component."
         */
        public static CyStsMsg M0057(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string term)
        {
            // Public notice form with a source file, raised at ERROR level but typed WARNING, for
            // a terminal on the top schematic.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Terminals do not support IO configuration. Terminal \"{0}\" should be replaced with a pin component.";
            string descFormat = "\r\n      PrivoNo Creator allows IOs to be specified and configured using pin components.\r\n      Pin components are located in the \"Ports and Pins\" section of the component catalog.\r\n      Terminals found on the top schematic of a design will be converted by PrivoNo Creator\r\n      in to an IO configured for asynchronous operation, at HiZ, with the input buffer disabled.\r\n      The support for top level terminals will be deprecated in the future.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0057", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0057", descFormat);
            // term = "out0" gives: Terminals do not support IO configuration. Terminal "out0"
            // should be replaced with a pin component.
            string summary = String.Format(summaryBase, term);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0057", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            // ERROR level with WARNING type, as in M0027. Both values are passed independently to
            // ShowNotice.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0057", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.WARNING);
        }
        /// <summary>
        /// Public alias forwarding to M0057.
        /// </summary>
        public static CyStsMsg TopSchematicTerminals(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string term)
        {
            return M0057(set, projectID, agent, locs, msgSrcFile, term);
        }

        /*
         * UnableToFindImplementation - "Unable to find Verilog, schematic or API implementation for block '{0}' in schematic '{1}'."
         */
        public static CyStsMsg M0058(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string block, string schematic)
        {
            // Public notice form with a source file, naming a block and the schematic in which no
            // implementation was found.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Unable to find Verilog, schematic or API implementation for block '{0}' in schematic '{1}'.";
            string descFormat = "\r\n      The schematic required to elaborate the given block does not exist.  This could be because the block does not have an implementation specific to the selected device.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0058", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0058", descFormat);
            // block fills {0} and schematic fills {1}, each in single quotes. "Blk" and "Top"
            // give: Unable to find Verilog, schematic or API implementation for block 'Blk' in
            // schematic 'Top'.
            string summary = String.Format(summaryBase, block, schematic);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0058", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0058", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Public alias forwarding to M0058.
        /// </summary>
        public static CyStsMsg UnableToFindImplementation(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string block, string schematic)
        {
            return M0058(set, projectID, agent, locs, msgSrcFile, block, schematic);
        }

        /*
         * InstDRCError - "Error in component: {0}. {1}"
         */
        public static CyStsMsg M0059(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string instHeirName, string errMsg)
        {
            // Public notice form for an instance DRC error. M0060 and M0061 take the same
            // parameters and differ only in id, text and message type.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Error in component: {0}. {1}";
            string descFormat = "An error exists in an instance.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0059", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0059", descFormat);
            // instHeirName fills {0} and errMsg fills {1}. "Top/U1" and "bad clock" give: Error in
            // component: Top/U1. bad clock
            string summary = String.Format(summaryBase, instHeirName, errMsg);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0059", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // INTERACTIVE type; the warning and info variants use WARNING and DEBUG_TO_FILE at the
            // same ERROR level.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0059", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Public alias forwarding to M0059.
        /// </summary>
        public static CyStsMsg InstDRCError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string instHeirName, string errMsg)
        {
            return M0059(set, projectID, agent, locs, instHeirName, errMsg);
        }

        /*
         * InstDRCWarning - "Warning in component: {0}. {1}"
         */
        public static CyStsMsg M0060(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string instHeirName, string msg)
        {
            // Public notice form for an instance DRC warning. The argument list is the same as
            // M0059.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Warning in component: {0}. {1}";
            string descFormat = "A warning exists in an instance.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0060", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0060", descFormat);
            // "Top/U1" and "slow clock" give: Warning in component: Top/U1. slow clock
            string summary = String.Format(summaryBase, instHeirName, msg);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0060", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // WARNING type, which separates this from the error form; the level argument is still
            // ERROR.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0060", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.WARNING);
        }
        /// <summary>
        /// Public alias forwarding to M0060.
        /// </summary>
        public static CyStsMsg InstDRCWarning(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string instHeirName, string msg)
        {
            return M0060(set, projectID, agent, locs, instHeirName, msg);
        }

        /*
         * InstDRCInfo - "Info from component: {0}. {1}"
         */
        public static CyStsMsg M0061(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string instHeirName, string msg)
        {
            // Public notice form for instance DRC information, the third member of the
            // error/warning/info trio.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Info from component: {0}. {1}";
            string descFormat = "Information exists in an instance.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0061", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0061", descFormat);
            // "Top/U1" and "note" give: Info from component: Top/U1. note
            string summary = String.Format(summaryBase, instHeirName, msg);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0061", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // DEBUG_TO_FILE type marks this as the informational variant; the level passed is
            // again ERROR.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0061", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.DEBUG_TO_FILE);
        }
        /// <summary>
        /// Public alias forwarding to M0061.
        /// </summary>
        public static CyStsMsg InstDRCInfo(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string instHeirName, string msg)
        {
            return M0061(set, projectID, agent, locs, instHeirName, msg);
        }

        /*
         * ErrorGettingDRCCustomizer - "An error occurred trying to retrieve the DRCs for an instance, '{0}'. {1}"
         */
        public static CyStsMsgDisp.CyDialogResult M0062(CyStsMsgMgr msgMgr, string heirName, string msg)
        {
            // Public dialog form for a failure while fetching an instance's DRCs, with the
            // hierarchical name and the error message.
            string summaryFormat = "An error occurred trying to retrieve the DRCs for an instance, '{0}'. {1}";
            string descFormat = "A error occurred while attempting to ask an instance for its DRCs.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0062", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0062", descFormat);
            // heirName is quoted in single quotes and msg follows after a period. "Top/U2" and
            // "load failed" give: An error occurred trying to retrieve the DRCs for an instance,
            // 'Top/U2'. load failed
            string summary = String.Format(summaryBase, heirName, msg);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0062", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // ERROR/INTERACTIVE/OK dialog; the location comes from the preceding CyFormatMsg call.
            return msgMgr.ShowMsg("sdb", "M0062", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback); // Inputs
        }
        /// <summary>
        /// Public alias forwarding to M0062.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult ErrorGettingDRCCustomizer(CyStsMsgMgr msgMgr, string heirName, string msg)
        {
            return M0062(msgMgr, heirName, msg);
        }

        /*
         * HierarchicalNameConflict - "Conflicting flattened instance name '{0}'."
         */
        internal static CyStsMsg M0063(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string name)
        {
            // Notice form for two instances whose flattened names collide. Only the conflicting
            // name is passed; locs can point at both instances.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Conflicting flattened instance name '{0}'.";
            string descFormat = "\r\n      Two component instances result in conflicting names in the flattened design. This can result in various problems when building the design, such as API conflicts. The issue can easily be resolved by renaming one of the instances.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0063", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0063", descFormat);
            // name = "U1_A" gives: Conflicting flattened instance name 'U1_A'.
            string summary = String.Format(summaryBase, name);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0063", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0063", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0063.
        /// </summary>
        internal static CyStsMsg HierarchicalNameConflict(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string name)
        {
            return M0063(set, projectID, agent, locs, name);
        }

        /*
         * UndrivenCircularNet - "A set of wires in the design creates a undriven cycle."
         */
        internal static CyStsMsg M0064(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            // Notice form with no values and no source file. The wires in the cycle are identified
            // only through locs.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "A set of wires in the design creates a undriven cycle.";
            string descFormat = "\r\n      The identified wires in the design form an undriven cycle of connectivity. The signal is effectively undriven.\r\n      The design may be fixed by ensuring that one of the identified wires is properly driven (e.g., by a component\r\n      output terminal).\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0064", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0064", descFormat);
            // No format arguments, so the localized text must not contain placeholders.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0064", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // Typed WARNING at ERROR level, like the other advisory notices here.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0064", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.WARNING);
        }
        /// <summary>
        /// Alias forwarding to M0064.
        /// </summary>
        internal static CyStsMsg UndrivenCircularNet(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            return M0064(set, projectID, agent, locs);
        }

        /*
         * SignalNameValidationErr - "The name \"{0}\" is invalid: ({1})."
         */
        internal static CyStsMsgDisp.CyDialogResult M0031(CyStsMsgMgr msgMgr, string signalName, string invalidErr)
        {
            // Dialog form for an invalid signal name. It appears after M0064 rather than in id
            // order, and its summary literal matches M0054's.
            string summaryFormat = "The name \"{0}\" is invalid: ({1}).";
            string descFormat = "Validation failed on the signal name you entered. Valid signal names have only alphanumeric characters\r\n    and underscores, and must not start with a digit. The name must be unique across the design. Enter another name or\r\n    check the \"Use computed name and width\" check box if you want to use the default system generated name.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0031", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0031", descFormat);
            // signalName fills {0} and invalidErr fills {1}. "9x" and "starts with a digit" give:
            // The name "9x" is invalid: (starts with a digit).
            string summary = String.Format(summaryBase, signalName, invalidErr);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0031", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // ERROR/INTERACTIVE/OK dialog; its description differs from M0054, which is why the
            // two ids are kept separate.
            return msgMgr.ShowMsg("sdb", "M0031", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback); // Inputs
        }
        /// <summary>
        /// Alias forwarding to M0031.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult SignalNameValidationErr(CyStsMsgMgr msgMgr, string signalName, string invalidErr)
        {
            return M0031(msgMgr, signalName, invalidErr);
        }

        /*
         * WarnNoConnectionAnalog - "Analog terminal \"{0}\" on {1} is unconnected."
         */
        public static CyStsMsg M0065(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string termName, string compName)
        {
            // Public notice form for an unconnected analog terminal, with the terminal name and
            // the component it belongs to.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Analog terminal \"{0}\" on {1} is unconnected.";
            string descFormat = "\r\n      The analog terminal indicated has not been connected and is visible. \r\n      If it is intentionally unconnected, please use the \"Analog No Connect\" component to avoid this message.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0065", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0065", descFormat);
            // termName fills the quoted {0} and compName fills the unquoted {1}. "Vin" on
            // "Opamp_1" gives: Analog terminal "Vin" on Opamp_1 is unconnected.
            string summary = String.Format(summaryBase, termName, compName);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0065", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // DEBUG_TO_FILE type, shared with M0066, which reports the same condition for external
            // terminals.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0065", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.DEBUG_TO_FILE);
        }
        /// <summary>
        /// Public alias forwarding to M0065.
        /// </summary>
        public static CyStsMsg WarnNoConnectionAnalog(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string termName, string compName)
        {
            return M0065(set, projectID, agent, locs, termName, compName);
        }

        /*
         * WarnNoConnectionAnnotation - "External terminal \"{0}\" on {1} is unconnected."
         */
        public static CyStsMsg M0066(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string termName, string compName)
        {
            // Public notice form matching M0065 in shape, for external terminals instead of analog
            // ones.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "External terminal \"{0}\" on {1} is unconnected.";
            string descFormat = "\r\n      The external terminal indicated has not been connected and is visible.\r\n      If it is intentionally unconnected, use the \"External No Connect\" component to avoid this message.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0066", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0066", descFormat);
            // "Pad1" on "Ext_1" gives: External terminal "Pad1" on Ext_1 is unconnected.
            string summary = String.Format(summaryBase, termName, compName);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0066", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0066", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.DEBUG_TO_FILE);
        }
        /// <summary>
        /// Public alias forwarding to M0066.
        /// </summary>
        public static CyStsMsg WarnNoConnectionAnnotation(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string termName, string compName)
        {
            return M0066(set, projectID, agent, locs, termName, compName);
        }

        /*
         * AnnotationComponentTerminalMismatch - "{0} is an external component, but has non-external terminals ({1})."
         */
        public static CyStsMsg M0067(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string componentName, string offendingTerminals)
        {
            // Public notice form for an external component that has non-external terminals. The
            // component name opens the summary unquoted.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "{0} is an external component, but has non-external terminals ({1}).";
            string descFormat = "\r\n      The component has the Doc.ExternalComponent property set to true, and has non-external terminals.\r\n      If it is desired to have non-external terminals, set the Doc.ExternalComponent to false and ensure that the\r\n      component has an appropriate implementation.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0067", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0067", descFormat);
            // componentName fills {0} and offendingTerminals fills {1} as a single preformatted
            // list. "Ext_1" with "a, b" gives: Ext_1 is an external component, but has
            // non-external terminals (a, b).
            string summary = String.Format(summaryBase, componentName, offendingTerminals);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0067", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0067", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Public alias forwarding to M0067.
        /// </summary>
        public static CyStsMsg AnnotationComponentTerminalMismatch(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string componentName, string offendingTerminals)
        {
            return M0067(set, projectID, agent, locs, componentName, offendingTerminals);
        }

        /*
         * AnnotationComponentContainsImplementation - "{0} is an external component, but has an implementation.  The implementation will be ignored."
         */
        public static CyStsMsg M0068(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string componentName)
        {
            // Public notice form for an external component that also supplies an implementation.
            // It is typed WARNING because the text says the implementation is ignored.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "{0} is an external component, but has an implementation.  The implementation will be ignored.";
            string descFormat = "\r\n      The component has the Doc.ExternalComponent property set to true, and has supplied an implementation.\r\n      If it is desired to have an implementation, set the Doc.ExternalComponent to false.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0068", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0068", descFormat);
            // componentName = "Ext_2" gives: Ext_2 is an external component, but has an
            // implementation.  The implementation will be ignored. The double space comes from the
            // literal.
            string summary = String.Format(summaryBase, componentName);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0068", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0068", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.WARNING);
        }
        /// <summary>
        /// Public alias forwarding to M0068.
        /// </summary>
        public static CyStsMsg AnnotationComponentContainsImplementation(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string componentName)
        {
            return M0068(set, projectID, agent, locs, componentName);
        }

        /*
         * InvalidLineShapePoints - "Invalid line shape points. {0}"
         */
        public static CyStsMsgDisp.CyDialogResult M0069(CyStsMsgMgr msgMgr, string errMsg)
        {
            // Public dialog form reporting line points that do not make a proper line, with the
            // detail appended.
            string summaryFormat = "Invalid line shape points. {0}";
            string descFormat = "\r\n\t\t\tThe points provided do not result in a proper line shape. Edit the points according to the message to generate a legal line.\r\n\t\t";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0069", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0069", descFormat);
            // errMsg follows "points." after one space, so "fewer than two points" gives: Invalid
            // line shape points. fewer than two points
            string summary = String.Format(summaryBase, errMsg);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0069", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowMsg("sdb", "M0069", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback);
        }
        /// <summary>
        /// Public alias forwarding to M0069.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult InvalidLineShapePoints(CyStsMsgMgr msgMgr, string errMsg)
        {
            return M0069(msgMgr, errMsg);
        }

        /*
         * BuriedInstDRCError - "Component '{0}' uses component '{1}' in its implementation. '{1}' has an error: {2}"
         */
        public static CyStsMsg M0070(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string hostInstanceName, string realComponentName, string msg)
        {
            // Public notice form for a DRC error in a component used inside another component's
            // implementation. M0071 and M0072 follow the same shape for warnings and information.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // The literal uses {1} twice, so the component name appears both times. "Host_1",
            // "Inner" and "bad clock" give: Component 'Host_1' uses component 'Inner' in its
            // implementation. 'Inner' has an error: bad clock
            string summaryFormat = "Component '{0}' uses component '{1}' in its implementation. '{1}' has an error: {2}";
            string descFormat = "\r\n\t\t\tThe named component uses another component in its implementation that has a DRC error.\r\n\t\t\tConsider upgrading the parent component to a newer version via the Component\r\n\t\t\tUpdate Tool. As an alternate, you could import the parent component via the Component Import Tool and\r\n\t\t\taddress the issue in your project's copy of the component.\r\n\t\t";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0070", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0070", descFormat);
            string summary = String.Format(summaryBase, hostInstanceName, realComponentName, msg);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0070", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // INTERACTIVE type for the error variant; M0071 uses WARNING and M0072 uses
            // DEBUG_TO_FILE.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0070", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Public alias forwarding to M0070.
        /// </summary>
        public static CyStsMsg BuriedInstDRCError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string hostInstanceName, string realComponentName, string msg)
        {
            return M0070(set, projectID, agent, locs, hostInstanceName, realComponentName, msg);
        }

        /*
         * BuriedInstDRCWarning - "Component '{0}' uses component '{1}' in its implementation. '{1}' has a warning: {2}"
         */
        public static CyStsMsg M0071(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string hostInstanceName, string realComponentName, string msg)
        {
            // Warning member of the nested-DRC trio, with the same three arguments as M0070.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Component '{0}' uses component '{1}' in its implementation. '{1}' has a warning: {2}";
            string descFormat = "\r\n      The named component uses another component in its implementation that has a DRC warning.\r\n      Consider upgrading the parent component to a newer version via the Component\r\n      Update Tool. As an alternate, you could import the parent component via the Component Import Tool and\r\n      address the issue in your project's copy of the component.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0071", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0071", descFormat);
            // realComponentName fills both {1} slots, so a null value blanks both quoted names in
            // the text.
            string summary = String.Format(summaryBase, hostInstanceName, realComponentName, msg);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0071", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0071", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.WARNING);
        }
        /// <summary>
        /// Public alias forwarding to M0071.
        /// </summary>
        public static CyStsMsg BuriedInstDRCWarning(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string hostInstanceName, string realComponentName, string msg)
        {
            return M0071(set, projectID, agent, locs, hostInstanceName, realComponentName, msg);
        }

        /*
         * BuriedInstDRCInfo - "Component '{0}' uses component '{1}' in its implementation. '{1}' has information: {2}"
         */
        public static CyStsMsg M0072(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string hostInstanceName, string realComponentName, string msg)
        {
            // Information member of the nested-DRC trio, with the same parameters as M0070 and
            // M0071.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Component '{0}' uses component '{1}' in its implementation. '{1}' has information: {2}";
            string descFormat = "\r\n      The named component uses another component in its implementation that has a DRC message.\r\n      Consider upgrading the parent component to a newer version via the Component\r\n      Update Tool. As an alternate, you could import the parent component via the Component Import Tool and\r\n      address the issue in your project's copy of the component.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0072", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0072", descFormat);
            // "Host_1", "Inner" and "note" give: Component 'Host_1' uses component 'Inner' in its
            // implementation. 'Inner' has information: note
            string summary = String.Format(summaryBase, hostInstanceName, realComponentName, msg);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0072", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // DEBUG_TO_FILE type marks the informational variant.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0072", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.DEBUG_TO_FILE);
        }
        /// <summary>
        /// Public alias forwarding to M0072.
        /// </summary>
        public static CyStsMsg BuriedInstDRCInfo(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string hostInstanceName, string realComponentName, string msg)
        {
            return M0072(set, projectID, agent, locs, hostInstanceName, realComponentName, msg);
        }

        /*
         * NoSymbolInParamEdit - "Symbol file for instance \"{0}\" of component \"{1}\" not found.  Can't edit current instance.  Check your search path."
         */
        public static CyStsMsgDisp.CyDialogResult M0073(CyStsMsgMgr msgMgr, string instName, string componentName)
        {
            // Public dialog form for a missing symbol file that blocks editing an instance. The
            // instance and component names are quoted.
            string summaryFormat = "Symbol file for instance \"{0}\" of component \"{1}\" not found.  Can't edit current instance.  Check your search path.";
            string descFormat = "A symbol file was missing and needed by the parameter definition editor. The instance cannot be edited.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0073", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0073", descFormat);
            // instName fills {0} and componentName fills {1}. "U3" of "Mux" gives: Symbol file for
            // instance "U3" of component "Mux" not found.  Can't edit current instance.  Check
            // your search path.
            string summary = String.Format(summaryBase, instName, componentName);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0073", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowMsg("sdb", "M0073", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback);
        }
        /// <summary>
        /// Public alias forwarding to M0073.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult NoSymbolInParamEdit(CyStsMsgMgr msgMgr, string instName, string componentName)
        {
            return M0073(msgMgr, instName, componentName);
        }

        /*
         * InValidParameter - "Invalid Parameter: {0}"
         */
        internal static CyStsMsgDisp.CyDialogResult M0075(CyStsMsgMgr msgMgr, string msg)
        {
            // Internal dialog form that wraps an arbitrary parameter message. The description only
            // points back to the summary.
            string summaryFormat = "Invalid Parameter: {0}";
            string descFormat = "See the message for details.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0075", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0075", descFormat);
            // msg is inserted as it is after "Invalid Parameter: ". Braces in msg are not parsed,
            // because arguments are never treated as format text.
            string summary = String.Format(summaryBase, msg);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0075", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowMsg("sdb", "M0075", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback);
        }
        /// <summary>
        /// Alias forwarding to M0075.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult InValidParameter(CyStsMsgMgr msgMgr, string msg)
        {
            return M0075(msgMgr, msg);
        }

        /*
         * UDBTransitionUnconnected - "Unconnected transition found"
         */
        internal static CyStsMsg M0076(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            // First of the state-machine notices. It has no values, no source file and uses
            // SUM_MSG_LOC; the transition is identified only through locs.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Unconnected transition found";
            string descFormat = "\r\n      A transition has been found which is not connected to any FSM state. Please ensure that both ends of this transition\r\n      are connected to an FSM state.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0076", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0076", descFormat);
            // No format arguments, so a localized summary with a placeholder would throw
            // FormatException.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0076", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0076", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0076.
        /// </summary>
        internal static CyStsMsg UDBTransitionUnconnected(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            return M0076(set, projectID, agent, locs);
        }

        /*
         * UDBTransitionNoDest - "Transition without a destination state found."
         */
        internal static CyStsMsg M0077(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            // Notice form with no values for a transition that has no destination state. M0078
            // covers the missing start state.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Transition without a destination state found.";
            string descFormat = "\r\n      A transition has been found does not have a destination state. Please ensure that both ends of this transition\r\n      are connected to an FSM state.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0077", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0077", descFormat);
            // Formatted without arguments, so the localized text must be free of braces.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0077", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0077", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0077.
        /// </summary>
        internal static CyStsMsg UDBTransitionNoDest(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            return M0077(set, projectID, agent, locs);
        }

        /*
         * UDBTransitionNoStart - "Transition without a start state found"
         */
        internal static CyStsMsg M0078(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            // Notice form with no values for a transition that has no start state, the counterpart
            // of M0077.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Transition without a start state found";
            string descFormat = "\r\n      A transition has been found which does not have a source state. Please ensure that both ends of this transition\r\n      are connected to an FSM state.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0078", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0078", descFormat);
            // No format arguments; any placeholder in the localized summary throws.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0078", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0078", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0078.
        /// </summary>
        internal static CyStsMsg UDBTransitionNoStart(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            return M0078(set, projectID, agent, locs);
        }

        /*
         * UDBTransitionMultipleStart - "Transition has multiple source states"
         */
        internal static CyStsMsg M0079(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            // Notice form with no values for a transition attached to more than one source state.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Transition has multiple source states";
            string descFormat = "\r\n      A transition has been found which has multiple source states, but a transition can only originate from a single state. \r\n      Please ensure that the start of this transition is connected to only one FSM state.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0079", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0079", descFormat);
            // Formatted without arguments, like the other transition-shape notices.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0079", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0079", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0079.
        /// </summary>
        internal static CyStsMsg UDBTransitionMultipleStart(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            return M0079(set, projectID, agent, locs);
        }

        /*
         * UDBTransitionMultipleDest - "Transition has multiple destination states"
         */
        internal static CyStsMsg M0080(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            // Notice form with no values for a transition attached to more than one destination
            // state, the mirror of M0079.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Transition has multiple destination states";
            string descFormat = "\r\n      A transition has been found which has multiple destination states, but a transition can only terminate at a single state. \r\n      Please ensure that the end of this transition is connected to only one FSM state.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0080", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0080", descFormat);
            // No format arguments; the localized text must not introduce placeholders.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0080", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0080", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0080.
        /// </summary>
        internal static CyStsMsg UDBTransitionMultipleDest(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            return M0080(set, projectID, agent, locs);
        }

        /*
         * UDBStateUnconnected - "Unconnected FSM state found: {0}"
         */
        internal static CyStsMsg M0081(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string stateName)
        {
            // Notice form naming a state that is neither a start state nor reached from another
            // state.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Unconnected FSM state found: {0}";
            string descFormat = "\r\n      A state which is not marked as a start state must be reachable from at least one other state. Either connect this\r\n      state to an existing FSM or mark it as a start state.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0081", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0081", descFormat);
            // stateName is appended after a colon and a space without quotes. "Idle" gives:
            // Unconnected FSM state found: Idle
            string summary = String.Format(summaryBase, stateName);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0081", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0081", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0081.
        /// </summary>
        internal static CyStsMsg UDBStateUnconnected(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string stateName)
        {
            return M0081(set, projectID, agent, locs, stateName);
        }

        /*
         * UDBNoStartStates - "No start states found for any state machine"
         */
        internal static CyStsMsg M0082(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            // Notice form with no values, raised when no machine has a start state at all.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "No start states found for any state machine";
            string descFormat = "\r\n      No start states could be found for any state machine. Please designate a start state for each state machine.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0082", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0082", descFormat);
            // Formatted with no arguments.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0082", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0082", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0082.
        /// </summary>
        internal static CyStsMsg UDBNoStartStates(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            return M0082(set, projectID, agent, locs);
        }

        /*
         * UDBStateSharing - "State {0} may not be shared between multiple machines"
         */
        internal static CyStsMsg M0083(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string statename)
        {
            // Notice form naming a state that is shared between machines.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "State {0} may not be shared between multiple machines";
            string descFormat = "\r\n      Each state may only be reachable from one FSM start state. Please update FSM connectivity to remove this state sharing\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0083", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0083", descFormat);
            // statename = "Wait" gives: State Wait may not be shared between multiple machines.
            // The literal itself has no closing period.
            string summary = String.Format(summaryBase, statename);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0083", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0083", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0083.
        /// </summary>
        internal static CyStsMsg UDBStateSharing(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string statename)
        {
            return M0083(set, projectID, agent, locs, statename);
        }

        /*
         * UDBMultipleStartStates - "Multiple start states in FSM {0}"
         */
        internal static CyStsMsg M0084(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string fsmName)
        {
            // Notice form naming a machine that has more than one start state.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Multiple start states in FSM {0}";
            string descFormat = "\r\n      An FSM may not have multiple start states. Please ensure that only one state per FSM is marked as a start state.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0084", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0084", descFormat);
            // fsmName = "Ctrl" gives: Multiple start states in FSM Ctrl
            string summary = String.Format(summaryBase, fsmName);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0084", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0084", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0084.
        /// </summary>
        internal static CyStsMsg UDBMultipleStartStates(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string fsmName)
        {
            return M0084(set, projectID, agent, locs, fsmName);
        }

        /*
         * UDBUnreachableStates - "The following states could not be reached from any start state: {0}"
         */
        internal static CyStsMsg M0085(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string stateList)
        {
            // Notice form that lists unreachable states in one preformatted string.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "The following states could not be reached from any start state: {0}";
            string descFormat = "\r\n      Every state that is not marked as a start state must be reachable via a sequence of transitions which originates\r\n      from a start state. Either designate additional start states, or connect these states to an existing FSM.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0085", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0085", descFormat);
            // stateList is inserted as given, so the caller decides the separator; "S3, S4" gives:
            // The following states could not be reached from any start state: S3, S4
            string summary = String.Format(summaryBase, stateList);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0085", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0085", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0085.
        /// </summary>
        internal static CyStsMsg UDBUnreachableStates(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string stateList)
        {
            return M0085(set, projectID, agent, locs, stateList);
        }

        /*
         * UDBFsmDrivingGlobal - "Cannot drive signal \"{0}\" from within an FSM"
         */
        internal static CyStsMsg M0086(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string globalVar)
        {
            // Notice form naming a signal that is assigned from inside a machine.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Cannot drive signal \"{0}\" from within an FSM";
            string descFormat = "\r\n      FSM state and transition assignments may not directly drive UDB primary outputs or variables. Consider assigning to a variable\r\n      which is local to the FSM, and using that value to drive the desired signal.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0086", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0086", descFormat);
            // globalVar is quoted. "out_en" gives: Cannot drive signal "out_en" from within an FSM
            string summary = String.Format(summaryBase, globalVar);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0086", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0086", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0086.
        /// </summary>
        internal static CyStsMsg UDBFsmDrivingGlobal(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string globalVar)
        {
            return M0086(set, projectID, agent, locs, globalVar);
        }

        /*
         * UDBFsmSharedVariable - "Cannot share variable \"{0}\" among multiple FSMs"
         */
        internal static CyStsMsg M0087(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string varName)
        {
            // Notice form naming a variable that more than one machine assigns.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Cannot share variable \"{0}\" among multiple FSMs";
            string descFormat = "\r\n      To avoid race conditions, a variable may not be assigned from more than one FSM. Please adjust state and transition\r\n      assignments so that only one FSM assigns this variable.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0087", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0087", descFormat);
            // varName = "cnt" gives: Cannot share variable "cnt" among multiple FSMs
            string summary = String.Format(summaryBase, varName);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0087", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0087", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0087.
        /// </summary>
        internal static CyStsMsg UDBFsmSharedVariable(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string varName)
        {
            return M0087(set, projectID, agent, locs, varName);
        }

        /*
         * UDBExprInvalidIdentifier - "Expression \"{0}\" has an invalid identifier \"{1}\""
         */
        internal static CyStsMsg M0088(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string expr, string ident)
        {
            // Notice form with both the whole expression and the identifier that could not be
            // resolved in it.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Expression \"{0}\" has an invalid identifier \"{1}\"";
            string descFormat = "\r\n      An expression may only reference variables which have been previously defined. Either correct the expression,\r\n      or define this identifier (e.g. by designating it as a global variable, or by using it in the LHS of an FSM assignment)\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0088", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0088", descFormat);
            // expr fills {0} and ident fills {1}. "a & q" with "q" gives: Expression "a & q" has
            // an invalid identifier "q"
            string summary = String.Format(summaryBase, expr, ident);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0088", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0088", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0088.
        /// </summary>
        internal static CyStsMsg UDBExprInvalidIdentifier(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string expr, string ident)
        {
            return M0088(set, projectID, agent, locs, expr, ident);
        }

        /*
         * UDBExprCombinationalLoop - "The signal {0} is part of a combinatorial loop"
         */
        internal static CyStsMsg M0089(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string variable)
        {
            // Notice form naming a signal that takes part in a combinational loop. The description
            // gives direct and indirect examples.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "The signal {0} is part of a combinatorial loop";
            string descFormat = "\r\n      This signal appears in the LHS of an assignment, and also contributes to RHS. This contribution may be direct\r\n      (e.g. a = a | b), or indirect (e.g. a = b, b = c, c = a). Please either change the assignment expression or \r\n      assign to a different signal. Alternatively, if this assignment occurs in a variable, consider changing the \r\n      variable type from combinatorial to registered.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0089", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0089", descFormat);
            // variable = "a" gives: The signal a is part of a combinatorial loop
            string summary = String.Format(summaryBase, variable);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0089", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0089", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0089.
        /// </summary>
        internal static CyStsMsg UDBExprCombinationalLoop(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string variable)
        {
            return M0089(set, projectID, agent, locs, variable);
        }

        /*
         * UDBInvalidWriteTrigger - "Invalid write trigger expression {0} for register {1}"
         */
        internal static CyStsMsg M0090(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string triggerExpr, string registerName)
        {
            // Notice form for a bad write-trigger expression, with the expression placed before
            // the register name.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Invalid write trigger expression {0} for register {1}";
            string descFormat = "\r\n      An invalid expression has been specified for the write trigger. Please revise the expression.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0090", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0090", descFormat);
            // triggerExpr fills {0} and registerName fills {1}. "x &" for "ctl" gives: Invalid
            // write trigger expression x & for register ctl
            string summary = String.Format(summaryBase, triggerExpr, registerName);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0090", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0090", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0090.
        /// </summary>
        internal static CyStsMsg UDBInvalidWriteTrigger(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string triggerExpr, string registerName)
        {
            return M0090(set, projectID, agent, locs, triggerExpr, registerName);
        }

        /*
         * UDBNoWriteTrigger - "Write trigger expression not specified for register {0}"
         */
        internal static CyStsMsg M0091(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string registerName)
        {
            // Notice form for a register whose write trigger is absent. Only the register name is
            // passed.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Write trigger expression not specified for register {0}";
            string descFormat = "\r\n      No invalid expression has been specified for the write trigger. Please supply an expression.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0091", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0091", descFormat);
            // registerName = "ctl" gives: Write trigger expression not specified for register ctl
            string summary = String.Format(summaryBase, registerName);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0091", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0091", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0091.
        /// </summary>
        internal static CyStsMsg UDBNoWriteTrigger(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string registerName)
        {
            return M0091(set, projectID, agent, locs, registerName);
        }

        /*
         * UDBAliasNeedsCondition - "Must select datapath output for {0}"
         */
        internal static CyStsMsg M0092(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string conditionName)
        {
            // Notice form naming an alias for which no datapath output is selected.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Must select datapath output for {0}";
            string descFormat = "\r\n      No datapath output has been selected for this alias. Please select a output.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0092", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0092", descFormat);
            // conditionName = "ce0" gives: Must select datapath output for ce0
            string summary = String.Format(summaryBase, conditionName);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0092", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0092", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0092.
        /// </summary>
        internal static CyStsMsg UDBAliasNeedsCondition(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string conditionName)
        {
            return M0092(set, projectID, agent, locs, conditionName);
        }

        /*
         * UDBInvalidStatusRegExpr - "Invalid status register bit expression {0}"
         */
        internal static CyStsMsg M0093(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string expr)
        {
            // Notice form for a bad status-register bit expression. It is one of a run of
            // expression notices from M0093 to M0099 that all take a single expr.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Invalid status register bit expression {0}";
            string descFormat = "\r\n      An invalid status register bit expression has been specified. Please revise the expression.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0093", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0093", descFormat);
            // The expression is inserted unquoted, so "a |" gives: Invalid status register bit
            // expression a |
            string summary = String.Format(summaryBase, expr);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0093", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0093", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0093.
        /// </summary>
        internal static CyStsMsg UDBInvalidStatusRegExpr(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string expr)
        {
            return M0093(set, projectID, agent, locs, expr);
        }

        /*
         * UDBInvalidTransitionExpr - "Invalid transition expression {0}"
         */
        internal static CyStsMsg M0094(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string expr)
        {
            // Notice form for a bad transition expression, with the same single-expr shape as
            // M0093.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Invalid transition expression {0}";
            string descFormat = "\r\n      An invalid transition expression has been specified. Please revise the expression.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0094", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0094", descFormat);
            // expr = "a &&" gives: Invalid transition expression a &&
            string summary = String.Format(summaryBase, expr);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0094", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0094", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0094.
        /// </summary>
        internal static CyStsMsg UDBInvalidTransitionExpr(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string expr)
        {
            return M0094(set, projectID, agent, locs, expr);
        }

        /*
         * UDBInvalidTransitionAssignment - "Invalid expression in transition assignment: {0}"
         */
        internal static CyStsMsg M0095(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string expr)
        {
            // Notice form for a bad expression in a transition assignment.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Invalid expression in transition assignment: {0}";
            string descFormat = "\r\n      An invalid expression has been specified for a transition assignment. Please revise the expression.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0095", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0095", descFormat);
            // The colon separates the fixed text from expr: "b = " gives "Invalid expression in
            // transition assignment: b = ".
            string summary = String.Format(summaryBase, expr);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0095", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0095", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0095.
        /// </summary>
        internal static CyStsMsg UDBInvalidTransitionAssignment(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string expr)
        {
            return M0095(set, projectID, agent, locs, expr);
        }

        /*
         * UDBInvalidFSMStateAssignment - "Invalid expression in FSM state {0}: {1}"
         */
        internal static CyStsMsg M0096(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string stateName, string expr)
        {
            // Notice form for a bad state assignment. Unlike the neighbouring expression notices,
            // it also names the state.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Invalid expression in FSM state {0}: {1}";
            string descFormat = "\r\n      An invalid expression has been specified for a FSM state assignment. Please revise the expression.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0096", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0096", descFormat);
            // stateName fills {0} and expr fills {1}. "Run" and "c =" give: Invalid expression in
            // FSM state Run: c =
            string summary = String.Format(summaryBase, stateName, expr);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0096", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0096", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0096, with the state before the expression.
        /// </summary>
        internal static CyStsMsg UDBInvalidFSMStateAssignment(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string stateName, string expr)
        {
            return M0096(set, projectID, agent, locs, stateName, expr);
        }

        /*
         * UDBInvalidVariableExpr - "Invalid variable expression {0}"
         */
        internal static CyStsMsg M0097(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string expr)
        {
            // Notice form for a bad variable expression, with one expr value.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Invalid variable expression {0}";
            string descFormat = "\r\n      An invalid variable expression has been specified. Please revise the expression.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0097", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0097", descFormat);
            // expr = "v +" gives: Invalid variable expression v +
            string summary = String.Format(summaryBase, expr);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0097", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0097", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0097.
        /// </summary>
        internal static CyStsMsg UDBInvalidVariableExpr(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string expr)
        {
            return M0097(set, projectID, agent, locs, expr);
        }

        /*
         * UDBInvalidOutputExpr - "Invalid output expression {0}"
         */
        internal static CyStsMsg M0098(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string expr)
        {
            // Notice form for a bad output expression, with one expr value.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Invalid output expression {0}";
            string descFormat = "\r\n      An invalid output expression has been specified. Please revise the expression.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0098", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0098", descFormat);
            // expr = "o |" gives: Invalid output expression o |
            string summary = String.Format(summaryBase, expr);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0098", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0098", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0098.
        /// </summary>
        internal static CyStsMsg UDBInvalidOutputExpr(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string expr)
        {
            return M0098(set, projectID, agent, locs, expr);
        }

        /*
         * UDBInvalidCount7Expr - "Invalid Count7 expression {0}"
         */
        internal static CyStsMsg M0099(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string expr)
        {
            // Notice form for a bad Count7 expression, with one expr value.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Invalid Count7 expression {0}";
            string descFormat = "\r\n      An invalid Count7 expression has been specified. Please revise the expression.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0099", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0099", descFormat);
            // expr = "en &" gives: Invalid Count7 expression en &
            string summary = String.Format(summaryBase, expr);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0099", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0099", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0099.
        /// </summary>
        internal static CyStsMsg UDBInvalidCount7Expr(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string expr)
        {
            return M0099(set, projectID, agent, locs, expr);
        }

        /*
         * UDBFSMDuplicateTransition - "Duplicate transitions exist from FSM state \"{0}\" to \"{1}\""
         */
        internal static CyStsMsg M0100(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string source, string dest)
        {
            // Notice form for more than one transition between the same pair of states, with
            // source before destination.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Duplicate transitions exist from FSM state \"{0}\" to \"{1}\"";
            string descFormat = "\r\n      Only one transition may exist between any two FSM states. If multiple transition conditions are desired, combine\r\n      them into a single expression with a logical OR.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0100", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0100", descFormat);
            // "A" and "B" give: Duplicate transitions exist from FSM state "A" to "B"
            string summary = String.Format(summaryBase, source, dest);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0100", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0100", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0100.
        /// </summary>
        internal static CyStsMsg UDBFSMDuplicateTransition(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string source, string dest)
        {
            return M0100(set, projectID, agent, locs, source, dest);
        }

        /*
         * UDBFSMEncodingNotUnique - "FSM states \"{0}\" and \"{1}\" may not share the state encoding {2}"
         */
        internal static CyStsMsg M0101(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string state1, string state2, string encoding)
        {
            // Notice form naming two states and the encoding they share. The encoding arrives as a
            // string, not a number.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "FSM states \"{0}\" and \"{1}\" may not share the state encoding {2}";
            string descFormat = "\r\n      Only one transition may exist between any two FSM states. If multiple transition conditions are desired, combine\r\n      them into a single expression with a logical OR.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0101", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0101", descFormat);
            // state1, state2 and encoding fill {0} to {2}. "S1", "S2" and "3" give: FSM states
            // "S1" and "S2" may not share the state encoding 3
            string summary = String.Format(summaryBase, state1, state2, encoding);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0101", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0101", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0101.
        /// </summary>
        internal static CyStsMsg UDBFSMEncodingNotUnique(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string state1, string state2, string encoding)
        {
            return M0101(set, projectID, agent, locs, state1, state2, encoding);
        }

        /*
         * UDBCodeGenException - "An error occurred during code generation: {0}"
         */
        internal static CyStsMsg M0102(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msg)
        {
            // Notice form for a failure during code generation, carrying the failure text.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "An error occurred during code generation: {0}";
            string descFormat = "\r\n      An internal error occurred during code generation.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0102", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0102", descFormat);
            // msg follows the colon as it is; a null msg leaves the summary ending in ": ".
            string summary = String.Format(summaryBase, msg);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0102", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0102", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0102.
        /// </summary>
        internal static CyStsMsg UDBCodeGenException(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msg)
        {
            return M0102(set, projectID, agent, locs, msg);
        }

        /*
         * InstanceInElabRootNamedC - "Giving an instance the name \"C\" may prevent the design from running properly in PrivoNo 3 devices. Please change the name."
         */
        public static CyStsMsg M0103(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile)
        {
            // Public notice form with a source file and no values, raised at ERROR level as
            // WARNING for an instance given the single-letter name the summary mentions.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Giving an instance the name \"C\" may prevent the design from running properly in PrivoNo 3 devices. Please change the name.";
            string descFormat = "\r\n      The Keil compiler used in PrivoNo 3 designs includes a built-in function named \"C_START\". Component instances\r\n      named \"C\" are likely to generate a conflicting API. I.e., the C_Start function. The Keil compiler performs \r\n      case-insensitive symbol resolution when linking, so the names \"C\" and \"c\" can trigger this conflict.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0103", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0103", descFormat);
            // Formatted without arguments; the instance name is fixed in the literal, not passed
            // in.
            string summary = String.Format(summaryBase);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0103", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            // WARNING type at ERROR level, like the other advisory notices.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0103", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.WARNING);
        }
        /// <summary>
        /// Public alias forwarding to M0103.
        /// </summary>
        public static CyStsMsg InstanceInElabRootNamedC(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile)
        {
            return M0103(set, projectID, agent, locs, msgSrcFile);
        }

        /*
         * ErrorInDocPropExpression - "The {0} property of \"{1}\" does not contain a valid expression: {2}"
         */
        internal static CyStsMsg M0104(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string property, string filename, string message)
        {
            // Notice form for a document property that does not hold a valid expression.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "The {0} property of \"{1}\" does not contain a valid expression: {2}";
            string descFormat = "Modify the properties of the symbol or schematic macro to specify a valid expression.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0104", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0104", descFormat);
            // property fills {0}, filename fills {1} and message fills {2}. "Visible", "a.sym" and
            // "syntax" give: The Visible property of "a.sym" does not contain a valid expression:
            // syntax
            string summary = String.Format(summaryBase, property, filename, message);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0104", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0104", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0104.
        /// </summary>
        internal static CyStsMsg ErrorInDocPropExpression(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string property, string filename, string message)
        {
            return M0104(set, projectID, agent, locs, property, filename, message);
        }

        /*
         * ErrorInContextMenuItem - "Menu item action, {0}, failed. {1}"
         */
        internal static CyStsMsgDisp.CyDialogResult M0105(CyStsMsgMgr msgMgr, string text, string msg)
        {
            // Dialog form for a failed menu action, naming the item's text and the error message.
            string summaryFormat = "Menu item action, {0}, failed. {1}";
            string descFormat = "An error occurred trying to process the menu item action. See summary for details.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0105", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0105", descFormat);
            // text fills {0} and msg fills {1}. "Rotate" and "no selection" give: Menu item
            // action, Rotate, failed. no selection
            string summary = String.Format(summaryBase, text, msg);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0105", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowMsg("sdb", "M0105", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback);
        }
        /// <summary>
        /// Alias forwarding to M0105.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult ErrorInContextMenuItem(CyStsMsgMgr msgMgr, string text, string msg)
        {
            return M0105(msgMgr, text, msg);
        }

        /*
         * InstTermTooWide - "The {0} terminal on component {1} is configured to be wider ({2} bits) than its implementation is able to support ({3} bits)."
         */
        internal static CyStsMsg M0106(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string instTermName, string instName, int instTermWidth, int schTermWidth)
        {
            // Notice form with a source file and two integer widths, for an instance terminal set
            // wider than its implementation allows.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "The {0} terminal on component {1} is configured to be wider ({2} bits) than its implementation is able to support ({3} bits).";
            string descFormat = "\r\n      The named terminal on the component instance has been configured to be wider than the underlying\r\n      implementation is capable of supporting. This is likely due to a mis-use of the ICyTerminalEdit_v1\r\n      customization interface by the affected component.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0106", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0106", descFormat);
            // The ints are printed with the current culture. "d" on "U5" with widths 16 and 8
            // gives: The d terminal on component U5 is configured to be wider (16 bits) than its
            // implementation is able to support (8 bits).
            string summary = String.Format(summaryBase, instTermName, instName, instTermWidth, schTermWidth);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0106", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0106", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0106, with the instance terminal width before the schematic
        /// terminal width.
        /// </summary>
        internal static CyStsMsg InstTermTooWide(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string instTermName, string instName, int instTermWidth, int schTermWidth)
        {
            return M0106(set, projectID, agent, locs, msgSrcFile, instTermName, instName, instTermWidth, schTermWidth);
        }

        /*
         * InvalidParametersInDialog - "Error(s) exist in the parameter definitions. Symbol parameters cannot be committed when errors exist."
         */
        internal static CyStsMsgDisp.CyDialogResult M0107(CyStsMsgMgr msgMgr)
        {
            // Dialog form with no values, shown when parameter definitions still contain errors
            // and cannot be committed.
            string summaryFormat = "Error(s) exist in the parameter definitions. Symbol parameters cannot be committed when errors exist.";
            string descFormat = "Changes to the symbol parameters cannot be committed when errors exist. Fix the errors before attempting to commit changes.";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0107", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0107", descFormat);
            // No format arguments; a placeholder in the localized summary would throw
            // FormatException.
            string summary = String.Format(summaryBase);
            CyDocLoc locFallback;
            string txt = msgMgr.CyFormatMsg(out locFallback, "sdb", "M0107", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowMsg("sdb", "M0107", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, locFallback);
        }
        /// <summary>
        /// Alias forwarding to M0107.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult InvalidParametersInDialog(CyStsMsgMgr msgMgr)
        {
            return M0107(msgMgr);
        }

        /*
         * UDBFSMStartStateNonZeroEncoding - "Start State \"{0}\" of Finite State Machine \"{1}\" has non-zero encoding."
         */
        internal static CyStsMsg M0108(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string stateName, string machineName)
        {
            // Notice form naming the start state and its machine when the start state's encoding
            // is not zero.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Start State \"{0}\" of Finite State Machine \"{1}\" has non-zero encoding.";
            string descFormat = "\r\n      When the device returns from sleep/hibernate/deepsleep all of its macro cells are reset to 0.\r\n      This means that the current state of this state machine will be set to the state with encoding of 0,\r\n      which is not the same as the start state for this state machine.\r\n      If low power modes will be used, consider changing the encoding for the start state to 0.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0108", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0108", descFormat);
            // stateName fills {0} and machineName fills {1}. "Init" in "Ctrl" gives: Start State
            // "Init" of Finite State Machine "Ctrl" has non-zero encoding.
            string summary = String.Format(summaryBase, stateName, machineName);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0108", CyStsMsgFormat.SUM_MSG_LOC, summary);
            // Typed WARNING at ERROR level.
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0108", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.WARNING);
        }
        /// <summary>
        /// Alias forwarding to M0108.
        /// </summary>
        internal static CyStsMsg UDBFSMStartStateNonZeroEncoding(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string stateName, string machineName)
        {
            return M0108(set, projectID, agent, locs, stateName, machineName);
        }

        /*
         * UnableToFindImplementationForDWComp - "Unable to find a valid implementation (Verilog, schematic, API, etc.) for component '{0}'."
         */
        public static CyStsMsg M0109(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string component)
        {
            // Public notice form without a source file, naming a component for which no
            // implementation was found.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Unable to find a valid implementation (Verilog, schematic, API, etc.) for component '{0}'.";
            string descFormat = "\r\n      No implementation exists for the specified component. This could be because the component does not have an implementation specific to the selected device. Use the 'Update Components' command under the Project menu to change to a supported version of the component.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0109", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0109", descFormat);
            // component = "Adc" gives: Unable to find a valid implementation (Verilog, schematic,
            // API, etc.) for component 'Adc'.
            string summary = String.Format(summaryBase, component);
            CyDocLoc locFallback;
            msgMgr.CyFormatMsg(out locFallback, "sdb", "M0109", CyStsMsgFormat.SUM_MSG_LOC, summary);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0109", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Public alias forwarding to M0109.
        /// </summary>
        public static CyStsMsg UnableToFindImplementationForDWComp(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string component)
        {
            return M0109(set, projectID, agent, locs, component);
        }

        /*
         * SignalNamesDifferOnlyByCase - "Signal names cannot differ only by case. '{0}'"
         */
        internal static CyStsMsg M0110(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string CollidingNames)
        {
            // Notice form with a source file for signal names that collide when case is ignored.
            // The colliding names arrive as one preformatted string.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string summaryFormat = "Signal names cannot differ only by case. '{0}'";
            string descFormat = "\r\n      Signal names must be unique across the design. Differing only by case is not allowed.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0110", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0110", descFormat);
            // CollidingNames is placed in single quotes as given. "Clk, clk" gives: Signal names
            // cannot differ only by case. 'Clk, clk'
            string summary = String.Format(summaryBase, CollidingNames);
            CyDocLoc fallback;
            msgMgr.CyFormatMsg(out fallback, "sdb", "M0110", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowNotice(set, projectID, "sdb", "M0110", summary, descBase, locs, agent, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE);
        }
        /// <summary>
        /// Alias forwarding to M0110.
        /// </summary>
        internal static CyStsMsg SignalNamesDifferOnlyByCase(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgSrcFile, string CollidingNames)
        {
            return M0110(set, projectID, agent, locs, msgSrcFile, CollidingNames);
        }

        /*
         * FailedToWriteDescriptionFiles - "Failed to update {0}. {1}"
         */
        internal static CyStsMsgDisp.CyDialogResult M0111(CyStsMsgMgr msgMgr, string msgSrcFile, string file, string errMsg)
        {
            // Dialog form with LINE_LOC. msgSrcFile only sets the location, while the file named
            // in the text comes from the separate file argument.
            string summaryFormat = "Failed to update {0}. {1}";
            string descFormat = "\r\n      An attempt was made to save a description file but it failed. Check the error message provided to determine how to fix the problem. The generation of description files is controlled by the Project Property 'Generate Description Files'.\r\n    ";

            string summaryBase = msgMgr.GetLocalizedSummary("sdb", "M0111", summaryFormat);
            string descBase = msgMgr.GetLocalizedDesc("sdb", "M0111", descFormat);
            // file fills {0} and errMsg fills {1}. "a.txt" and "access denied" give: Failed to
            // update a.txt. access denied
            string summary = String.Format(summaryBase, file, errMsg);
            CyDocLoc fallback;
            // This call uses the source-file variant, and the location it sets is the last
            // argument to ShowMsg.
            string txt = msgMgr.CyFormatMsg(out fallback, "sdb", "M0111", CyStsMsgFormat.LINE_LOC, summary, msgSrcFile);
            return msgMgr.ShowMsg("sdb", "M0111", txt, summary, descBase, null, CyStsMsgLevel.ERROR, CyStsMsgType.INTERACTIVE, CyStsMsgResult.OK, fallback); // Inputs
        }
        /// <summary>
        /// Alias forwarding to M0111, keeping msgSrcFile ahead of the file that is named.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FailedToWriteDescriptionFiles(CyStsMsgMgr msgMgr, string msgSrcFile, string file, string errMsg)
        {
            return M0111(msgMgr, msgSrcFile, file, errMsg);
        }
		#endregion
    }
}
