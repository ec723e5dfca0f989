using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Extensions.Gde;

namespace NorleNo.Device.FitLib
{
    #region FitCodes

    /// <summary>
    /// Static catalogue of fitter messages under the "fit" prefix. Each code has two entry points:
    /// an M-numbered method that does the work, and a named method that only forwards to it. Dialog
    /// methods return the user's dialog result. Notice methods add a CyStsMsg to the given notice
    /// set and return it.
    /// </summary>
    public static class fit
    {
        /// <summary>Warp synthesis tool not found.</summary>
        /// <remarks>
        /// Summary: "The Warp synthesis tool required by the fitter was not found."<para/>
        /// Description: "The Warp tool is included with this product's install, and it is an essential part of code generation. Your installation may have been corrupted. Try reinstalling/repairing this product and attempt your build again."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0001(CyStsMsgMgr msgMgr, string msgSrcFile)
        {
            // The constant texts are the fallback the localized lookup receives. If the English
            // wording changes, any translation keyed on "fit"/"M0001" no longer matches it.
            const string summary = @"The Warp synthesis tool required by the fitter was not found.";
            const string details = @"The Warp tool is included with this product's install, and it is an essential part of code generation. Your installation may have been corrupted. Try reinstalling/repairing this product and attempt your build again.";
            // Every call in this method must use the same prefix and code, "fit" and "M0001".
            // Otherwise the localized text, the log line and the shown message would refer to
            // different entries.
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0001", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0001", details);
            // With no arguments, a single brace in the localized text makes string.Format throw a
            // FormatException. Literal braces in any translation must therefore be written
            // doubled.
            string summaryID = string.Format(summaryLoc);
            CyDocLoc docLoc;
            // FILE_AND_LINE with msgSrcFile puts the source file into the log line. The docLoc
            // filled here is passed to the dialog, so the message can point at that file.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0001",
                                               CyStsMsgFormat.FILE_AND_LINE, summaryID, msgSrcFile);
            // OK-only dialog, so the returned result carries no choice for the caller to act on.
            return msgMgr.ShowMsg("fit", "M0001", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Warp synthesis tool not found.</summary>
        /// <remarks>
        /// Summary: "The Warp synthesis tool required by the fitter was not found."<para/>
        /// Description: "The Warp tool is included with this product's install, and it is an essential part of code generation. Your installation may have been corrupted. Try reinstalling/repairing this product and attempt your build again."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult MissingWarp(CyStsMsgMgr msgMgr, string msgSrcFile)
        {
            // Descriptive alias. Keep its parameters identical to M0001 so both names produce the
            // same message.
            return M0001(msgMgr, msgSrcFile);
        }

        /// <summary>Fatal error detected during synthesis.</summary>
        /// <remarks>
        /// Summary: "{0}"<para/>
        /// Description: "A error occurred during synthesis. See summary for details."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0002(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgAppName, string err)
        {
            // The manager comes from the notice set, so the text is localized and logged by the
            // same manager that owns the list the notice is added to.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // The whole summary is the caller's error text. Any braces inside err are inserted as
            // data and are not parsed as placeholders.
            const string summary = @"{0}";
            const string details = @"A error occurred during synthesis. See summary for details.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0002", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0002", details);
            // Exactly one argument is supplied. A translation that adds a {1} would throw a
            // FormatException here.
            string summaryID = string.Format(summaryLoc, err);
            CyDocLoc docLoc;
            // ALL format with the application name. The returned log text is not passed on. Only
            // the notice created below carries the message.
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0002", CyStsMsgFormat.ALL, summaryID, msgAppName);
            // The locations passed by the caller become the notice's links. An empty sequence
            // still produces the notice, just without locations.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0002", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Fatal error detected during synthesis.</summary>
        /// <remarks>
        /// Summary: "{0}"<para/>
        /// Description: "A error occurred during synthesis. See summary for details."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg WarpError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgAppName, string err)
        {
            // Alias for M0002. Arguments are passed through in the same order.
            return M0002(set, projectID, agent, locs, msgAppName, err);
        }

        /// <summary>Fatal error during fitting, could be bad schematic.</summary>
        /// <remarks>
        /// Summary: "The schematic being compiled is invalid. Please address the following error and rerun the build: ({0})"<para/>
        /// Description: "The schematic being compiled by the fitter contains errors and cannot be compiled. Address the errors provided in the error message and rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0003(CyStsMsgMgr msgMgr, string msgSrcFile, string why)
        {
            // The {0} sits inside parentheses. A null or empty why shows as "()".
            const string summary = @"The schematic being compiled is invalid. Please address the following error and rerun the build: ({0})";
            const string details = @"The schematic being compiled by the fitter contains errors and cannot be compiled. Address the errors provided in the error message and rerun the build.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0003", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0003", details);
            // String.Format renders a null argument as an empty string, so a missing reason does
            // not throw.
            string summaryID = string.Format(summaryLoc, why);
            CyDocLoc docLoc;
            // The log line names msgSrcFile as the place the schematic problem was reported from.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0003",
                                               CyStsMsgFormat.FILE_AND_LINE, summaryID, msgSrcFile);
            // Same OK dialog shape as M0001. Only the texts and the code differ.
            return msgMgr.ShowMsg("fit", "M0003", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Fatal error during fitting, could be bad schematic.</summary>
        /// <remarks>
        /// Summary: "The schematic being compiled is invalid. Please address the following error and rerun the build: ({0})"<para/>
        /// Description: "The schematic being compiled by the fitter contains errors and cannot be compiled. Address the errors provided in the error message and rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult InvalidSchematic(CyStsMsgMgr msgMgr, string msgSrcFile, string why)
        {
            // Alias for M0003.
            return M0003(msgMgr, msgSrcFile, why);
        }

        /// <summary>Directive information from DWR editor overrode a matching directive.</summary>
        /// <remarks>
        /// Summary: "Directive information for pattern \"{0}\" from the {1} of the design wide resources has overridden a matching directive.  The overridden directive entry will not be used."<para/>
        /// Description: "One of the editors from the design-wide resource created a directive that overrode a matching directive.  The overridden directive may be in a component control file, the Top Design control file or from a design wide resource editor."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0004(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgAppName, string objName, string editorName)
        {
            // Notice form. The caller supplies project, agent and locations, so the message
            // attaches to the project instead of blocking with a dialog.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // A doubled quote inside a verbatim string is one literal quote. The summary therefore
            // shows the pattern in quotes. Example: objName "Pin_1" and editorName "Pins tab"
            // give: Directive information for pattern "Pin_1" from the Pins tab of the design wide
            // resources…
            const string summary = @"Directive information for pattern ""{0}"" from the {1} of the design wide resources has overridden a matching directive.  The overridden directive entry will not be used.";
            const string details = @"One of the editors from the design-wide resource created a directive that overrode a matching directive.  The overridden directive may be in a component control file, the Top Design control file or from a design wide resource editor.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0004", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0004", details);
            // The argument order must match the placeholders: {0} is the pattern, {1} is the
            // editor.
            string summaryID = string.Format(summaryLoc, objName, editorName);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0004", CyStsMsgFormat.ALL, summaryID, msgAppName);
            // QUESTION type, unlike the error notices here that use DEFAULT. An overridden
            // directive is reported with the QUESTION type, not as an error.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0004", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.QUESTION);
        }

        /// <summary>Directive information from DWR editor overrode a matching directive.</summary>
        /// <remarks>
        /// Summary: "Directive information for pattern \"{0}\" from the {1} of the design wide resources has overridden a matching directive.  The overridden directive entry will not be used."<para/>
        /// Description: "One of the editors from the design-wide resource created a directive that overrode a matching directive.  The overridden directive may be in a component control file, the Top Design control file or from a design wide resource editor."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg OverridingControlFileDirective(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgAppName, string objName, string editorName)
        {
            // Alias for M0004.
            return M0004(set, projectID, agent, locs, msgAppName, objName, editorName);
        }

        /// <summary>Physical pin assigned to multiple items in DWR editor.</summary>
        /// <remarks>
        /// Summary: "Physical pin {0} has been reserved for both {1} and \"{2}.\" One of the uses must be disabled in the Design-Wide Resources Editor."<para/>
        /// Description: "A physical pin cannot be reserved for multiple uses."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0005(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string physicalPin, string use1, string use2)
        {
            // Pin reservation conflict, raised as a notice so the build can list every conflicting
            // pin.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // Only {2} is quoted, and the closing period sits inside its quotes. Example: pin
            // "P0[1]", uses "SWD" and "LED" give: …reserved for both SWD and "LED."
            const string summary = @"Physical pin {0} has been reserved for both {1} and ""{2}."" One of the uses must be disabled in the Design-Wide Resources Editor.";
            const string details = @"A physical pin cannot be reserved for multiple uses.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0005", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0005", details);
            // Three arguments for three placeholders. Swapping use1 and use2 changes only which
            // use appears in quotes.
            string summaryID = string.Format(summaryLoc, physicalPin, use1, use2);
            CyDocLoc docLoc;
            // SUMMARY format needs no file or application name. The log line is built from the
            // summary alone.
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0005", CyStsMsgFormat.SUMMARY, summaryID);
            return msgMgr.ShowNotice(set, projectID, "fit", "M0005", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Physical pin assigned to multiple items in DWR editor.</summary>
        /// <remarks>
        /// Summary: "Physical pin {0} has been reserved for both {1} and \"{2}.\" One of the uses must be disabled in the Design-Wide Resources Editor."<para/>
        /// Description: "A physical pin cannot be reserved for multiple uses."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg PinReservedForMultipleItems(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string physicalPin, string use1, string use2)
        {
            // Alias for M0005.
            return M0005(set, projectID, agent, locs, physicalPin, use1, use2);
        }

        /// <summary>A pin assignment error.</summary>
        /// <remarks>
        /// Summary: "Pin Error: ({0})."<para/>
        /// Description: "A pin assignment is currently in an error state."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0006(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string error)
        {
            // General pin error notice. The caller's text is wrapped as "Pin Error: (text)."
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Pin Error: ({0}).";
            const string details = @"A pin assignment is currently in an error state.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0006", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0006", details);
            // Example: error "P2[3] is locked" gives "Pin Error: (P2[3] is locked)."
            string summaryID = string.Format(summaryLoc, error);
            CyDocLoc docLoc;
            // The log is formatted only from the summary. The locations reach the notice, not the
            // log line.
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0006", CyStsMsgFormat.SUMMARY, summaryID);
            return msgMgr.ShowNotice(set, projectID, "fit", "M0006", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>A pin assignment error.</summary>
        /// <remarks>
        /// Summary: "Pin Error: ({0})."<para/>
        /// Description: "A pin assignment is currently in an error state."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg PinError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string error)
        {
            // Alias for M0006.
            return M0006(set, projectID, agent, locs, error);
        }

        /// <summary>The format of a Pin Assignment string is invalid.</summary>
        /// <remarks>
        /// Summary: "Invalid pin assignment. '{0}' Either press Esc to cancel the edit or enter a valid assignment."<para/>
        /// Description: "An invalid pin assignment has been entered. Either press Esc to cancel the edit or enter a valid assignment."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0007(CyStsMsgMgr msgMgr, string errMsg)
        {
            // The Esc advice is in both summary and description, so the user sees it even where
            // only the summary is shown.
            const string summary = @"Invalid pin assignment. '{0}' Either press Esc to cancel the edit or enter a valid assignment.";
            const string details = @"An invalid pin assignment has been entered. Either press Esc to cancel the edit or enter a valid assignment.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0007", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0007", details);
            // errMsg is placed between single quotes. An empty string shows as ''.
            string summaryID = string.Format(summaryLoc, errMsg);
            CyDocLoc docLoc;
            // No location data is given, so the docLoc passed to the dialog comes only from this
            // call.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0007",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // OK-only dialog. The edit itself is cancelled or corrected by the user, not by this
            // method.
            return msgMgr.ShowMsg("fit", "M0007", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>The format of a Pin Assignment string is invalid.</summary>
        /// <remarks>
        /// Summary: "Invalid pin assignment. '{0}' Either press Esc to cancel the edit or enter a valid assignment."<para/>
        /// Description: "An invalid pin assignment has been entered. Either press Esc to cancel the edit or enter a valid assignment."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult InvalidPinAssignment(CyStsMsgMgr msgMgr, string errMsg)
        {
            // Alias for M0007.
            return M0007(msgMgr, errMsg);
        }

        /// <summary>Confirm that all pins are to be unassigned.</summary>
        /// <remarks>
        /// Summary: "Are you sure you want to unassign all pins? Unassigned pins will be automatically assigned a location on the next build."<para/>
        /// Description: ""<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0008(CyStsMsgMgr msgMgr)
        {
            // Confirmation prompt. It has no description text.
            const string summary = @"Are you sure you want to unassign all pins? Unassigned pins will be automatically assigned a location on the next build.";
            // An empty description is still passed to the lookup, so a translation may supply one
            // even though the default has none.
            const string details = @"";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0008", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0008", details);
            // Zero-argument format. The text must contain no single braces in any language.
            string summaryID = string.Format(summaryLoc);
            CyDocLoc docLoc;
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0008",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // QUESTION with YES_NO makes this a yes/no prompt. Callers must check the returned
            // result before unassigning pins.
            return msgMgr.ShowMsg("fit", "M0008", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.QUESTION,
                                  CyStsMsgResult.YES_NO, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Confirm that all pins are to be unassigned.</summary>
        /// <remarks>
        /// Summary: "Are you sure you want to unassign all pins? Unassigned pins will be automatically assigned a location on the next build."<para/>
        /// Description: ""<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult ConfirmUnassignAllPins(CyStsMsgMgr msgMgr)
        {
            // Alias for M0008. Callers act on its yes/no result.
            return M0008(msgMgr);
        }

        /// <summary>Confirm that all pins are to be unlocked.</summary>
        /// <remarks>
        /// Summary: "Are you sure you want to unlock all pins? Unlocked pins may be reassigned to different locations on the next build."<para/>
        /// Description: ""<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0009(CyStsMsgMgr msgMgr)
        {
            // Confirmation for unlocking. The wording warns that pins may move on the next build.
            const string summary = @"Are you sure you want to unlock all pins? Unlocked pins may be reassigned to different locations on the next build.";
            const string details = @"";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0009", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0009", details);
            // Same zero-argument rule as M0008. Braces in a translation must be doubled.
            string summaryID = string.Format(summaryLoc);
            CyDocLoc docLoc;
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0009",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // YES_NO prompt. Callers should treat any result other than yes as "do not unlock".
            return msgMgr.ShowMsg("fit", "M0009", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.QUESTION,
                                  CyStsMsgResult.YES_NO, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Confirm that all pins are to be unlocked.</summary>
        /// <remarks>
        /// Summary: "Are you sure you want to unlock all pins? Unlocked pins may be reassigned to different locations on the next build."<para/>
        /// Description: ""<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult ConfirmUnlockAllPins(CyStsMsgMgr msgMgr)
        {
            // Alias for M0009.
            return M0009(msgMgr);
        }

        /// <summary>Source clock does not have a clock frequency.</summary>
        /// <remarks>
        /// Summary: "A signal frequency must be provided for the clock (Example: 24.0 MHz)."<para/>
        /// Description: "All source clocks must have a valid frequency provided."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0010(CyStsMsgMgr msgMgr)
        {
            // The example frequency is fixed text, not a placeholder, so no argument is needed.
            const string summary = @"A signal frequency must be provided for the clock (Example: 24.0 MHz).";
            const string details = @"All source clocks must have a valid frequency provided.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0010", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0010", details);
            // Zero-argument format of fixed text.
            string summaryID = string.Format(summaryLoc);
            CyDocLoc docLoc;
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0010",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // OK-only dialog. The frequency field is not changed here.
            return msgMgr.ShowMsg("fit", "M0010", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Source clock does not have a clock frequency.</summary>
        /// <remarks>
        /// Summary: "A signal frequency must be provided for the clock (Example: 24.0 MHz)."<para/>
        /// Description: "All source clocks must have a valid frequency provided."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult ClockFreqencyRange(CyStsMsgMgr msgMgr)
        {
            // Alias for M0010. The forwarding target, not the name, decides the message.
            return M0010(msgMgr);
        }

        /// <summary>Bad clock frequency value.</summary>
        /// <remarks>
        /// Summary: "Invalid frequency: ({0})."<para/>
        /// Description: "A value in the 'Signal Viewer' is not a valid format for a frequency."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0011(CyStsMsgMgr msgMgr, string errMsg)
        {
            // The caller's parse error appears in parentheses. Example: "abc" gives "Invalid
            // frequency: (abc)."
            const string summary = @"Invalid frequency: ({0}).";
            const string details = @"A value in the 'Signal Viewer' is not a valid format for a frequency.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0011", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0011", details);
            // One argument only. A translation with {1} would throw a FormatException.
            string summaryID = string.Format(summaryLoc, errMsg);
            CyDocLoc docLoc;
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0011",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // OK-only dialog, shown while the user is editing values.
            return msgMgr.ShowMsg("fit", "M0011", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Bad clock frequency value.</summary>
        /// <remarks>
        /// Summary: "Invalid frequency: ({0})."<para/>
        /// Description: "A value in the 'Signal Viewer' is not a valid format for a frequency."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult InvalidFrequency(CyStsMsgMgr msgMgr, string errMsg)
        {
            // Alias for M0011.
            return M0011(msgMgr, errMsg);
        }

        /// <summary>Priority outside of allowable range for device.</summary>
        /// <remarks>
        /// Summary: "Priority \"{0}\" out of range. Priority must be between {1} and {2} for the currently selected device."<para/>
        /// Description: "\r\n      The priority specified in not within the valid range for the currently selected device. Either\r\n      change the priority or change the selected device.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0012(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, int prio, int lower, int upper)
        {
            // Range check notice. The caller supplies the device's bounds, and nothing here
            // compares the values.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // Example: prio 9, lower 0, upper 7 give: Priority "9" out of range. Priority must be
            // between 0 and 7 for the currently selected device.
            const string summary = @"Priority ""{0}"" out of range. Priority must be between {1} and {2} for the currently selected device.";
            // This verbatim description keeps its leading line break and indentation, and that
            // whitespace is part of the fallback text given to the lookup.
            const string details = @"
      The priority specified in not within the valid range for the currently selected device. Either
      change the priority or change the selected device.
    ";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0012", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0012", details);
            // The int arguments are boxed and formatted with the current culture. Plain integers
            // without format specifiers render without group separators.
            string summaryID = string.Format(summaryLoc, prio, lower, upper);
            CyDocLoc docLoc;
            // The log line is built from the summary only, so the bounds in the log are the ones
            // formatted above.
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0012", CyStsMsgFormat.SUMMARY, summaryID);
            return msgMgr.ShowNotice(set, projectID, "fit", "M0012", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Priority outside of allowable range for device.</summary>
        /// <remarks>
        /// Summary: "Priority \"{0}\" out of range. Priority must be between {1} and {2} for the currently selected device."<para/>
        /// Description: "\r\n      The priority specified in not within the valid range for the currently selected device. Either\r\n      change the priority or change the selected device.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg PriorityOutOfRange(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, int prio, int lower, int upper)
        {
            // Alias for M0012. The argument order prio, lower, upper must be kept.
            return M0012(set, projectID, agent, locs, prio, lower, upper);
        }

        /// <summary>Invalid flash protection level.</summary>
        /// <remarks>
        /// Summary: "Invalid flash security level. {0}"<para/>
        /// Description: "\r\n      The flash security protection level has been set to an invalid value. Open the Design-Wide Resources Flash Security Editor and change the settings as appropriate.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0013(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string errMsg)
        {
            // Flash security error notice. The caller supplies the explanation that follows the
            // fixed prefix.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // The placeholder follows a space, so an empty errMsg leaves a trailing space after
            // the period.
            const string summary = @"Invalid flash security level. {0}";
            // Multi-line verbatim description. Line breaks and indentation are kept in the default
            // text.
            const string details = @"
      The flash security protection level has been set to an invalid value. Open the Design-Wide Resources Flash Security Editor and change the settings as appropriate.
    ";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0013", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0013", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, errMsg);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0013", CyStsMsgFormat.SUMMARY, summaryID);
            // DEFAULT type. M0014 uses WARNING and M0015 uses QUESTION for the related debug
            // cases.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0013", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Invalid flash protection level.</summary>
        /// <remarks>
        /// Summary: "Invalid flash security level. {0}"<para/>
        /// Description: "\r\n      The flash security protection level has been set to an invalid value. Open the Design-Wide Resources Flash Security Editor and change the settings as appropriate.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg FlashSecurityError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string errMsg)
        {
            // Alias for M0013.
            return M0013(set, projectID, agent, locs, errMsg);
        }

        /// <summary>Flash protection weakened by debug settings.</summary>
        /// <remarks>
        /// Summary: "One or more rows of flash have been configured to be read protected; however, debugging has been enabled in the System DWR Editor. This means that the read protected flash rows can still be read via SWD or JTAG. To protect these rows of flash, disable debugging in the System DWR Editor."<para/>
        /// Description: "\r\n      The current Flash Security settings have a warning associated with them. Open the Design-Wide Resources Flash Security Editor and change the settings as appropriate.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0014(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            // Fixed-text notice. Read-protected rows combined with debugging enabled.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // No placeholders, so the text is the same for every project.
            const string summary = @"One or more rows of flash have been configured to be read protected; however, debugging has been enabled in the System DWR Editor. This means that the read protected flash rows can still be read via SWD or JTAG. To protect these rows of flash, disable debugging in the System DWR Editor.";
            const string details = @"
      The current Flash Security settings have a warning associated with them. Open the Design-Wide Resources Flash Security Editor and change the settings as appropriate.
    ";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0014", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0014", details);
            // Zero-argument format. Braces in a translation must be doubled.
            string summaryID = string.Format(summaryLoc);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0014", CyStsMsgFormat.SUMMARY, summaryID);
            // WARNING type. This case is reported as a warning, not an error.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0014", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.WARNING);
        }

        /// <summary>Flash protection weakened by debug settings.</summary>
        /// <remarks>
        /// Summary: "One or more rows of flash have been configured to be read protected; however, debugging has been enabled in the System DWR Editor. This means that the read protected flash rows can still be read via SWD or JTAG. To protect these rows of flash, disable debugging in the System DWR Editor."<para/>
        /// Description: "\r\n      The current Flash Security settings have a warning associated with them. Open the Design-Wide Resources Flash Security Editor and change the settings as appropriate.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg FlashSecurityWarning(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            // Alias for M0014.
            return M0014(set, projectID, agent, locs);
        }

        /// <summary>Notice that protected flash rows remain readable while debugging is enabled.</summary>
        /// <remarks>
        /// Summary: "One or more rows of flash have been configured to be protected; however, debugging has been enabled in the System DWR Editor. This means that while write restrictions are honored flash rows can still be read via SWD or JTAG. To prevent any ability to read the flash rows, disable debugging in the System DWR Editor."<para/>
        /// Description: "\r\n      The current Flash Security settings have a notice associated with them. Open the Design-Wide Resources Flash Security Editor and change the settings as appropriate.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0015(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            // Companion to M0014 for rows that are protected but not read protected.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // Wording differs from M0014: write restrictions still apply, but reads via SWD or
            // JTAG stay possible.
            const string summary = @"One or more rows of flash have been configured to be protected; however, debugging has been enabled in the System DWR Editor. This means that while write restrictions are honored flash rows can still be read via SWD or JTAG. To prevent any ability to read the flash rows, disable debugging in the System DWR Editor.";
            const string details = @"
      The current Flash Security settings have a notice associated with them. Open the Design-Wide Resources Flash Security Editor and change the settings as appropriate.
    ";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0015", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0015", details);
            // Zero-argument format, as in M0014.
            string summaryID = string.Format(summaryLoc);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0015", CyStsMsgFormat.SUMMARY, summaryID);
            // QUESTION type. It is milder than the WARNING of M0014.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0015", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.QUESTION);
        }

        /// <summary>Notice that protected flash rows remain readable while debugging is enabled.</summary>
        /// <remarks>
        /// Summary: "One or more rows of flash have been configured to be protected; however, debugging has been enabled in the System DWR Editor. This means that while write restrictions are honored flash rows can still be read via SWD or JTAG. To prevent any ability to read the flash rows, disable debugging in the System DWR Editor."<para/>
        /// Description: "\r\n      The current Flash Security settings have a notice associated with them. Open the Design-Wide Resources Flash Security Editor and change the settings as appropriate.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg FlashSecurityNote(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
        {
            // Alias for M0015.
            return M0015(set, projectID, agent, locs);
        }

        /// <summary>Error while reading EEPROM import.</summary>
        /// <remarks>
        /// Summary: "Error '{0}' was received while trying to read the EEPROM data from the file '{1}'."<para/>
        /// Description: "The EEPROM contents could not be loaded from the specified file.  Verify that you have permission to read the file and that it is a proper CSV file with legal characters."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0016(CyStsMsgMgr msgMgr, string error, string file)
        {
            // Placeholders: {0} is the error text, {1} is the file path. Both are inside single
            // quotes.
            const string summary = @"Error '{0}' was received while trying to read the EEPROM data from the file '{1}'.";
            const string details = @"The EEPROM contents could not be loaded from the specified file.  Verify that you have permission to read the file and that it is a proper CSV file with legal characters.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0016", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0016", details);
            // Argument order is error, then file, which matches the template.
            string summaryID = string.Format(summaryLoc, error, file);
            CyDocLoc docLoc;
            // SUMMARY format. The file path appears only through the summary text.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0016",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // OK-only dialog after a failed import. Nothing here retries the read.
            return msgMgr.ShowMsg("fit", "M0016", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Error while reading EEPROM import.</summary>
        /// <remarks>
        /// Summary: "Error '{0}' was received while trying to read the EEPROM data from the file '{1}'."<para/>
        /// Description: "The EEPROM contents could not be loaded from the specified file.  Verify that you have permission to read the file and that it is a proper CSV file with legal characters."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult UnableToImportEepromData(CyStsMsgMgr msgMgr, string error, string file)
        {
            // Alias for M0016.
            return M0016(msgMgr, error, file);
        }

        /// <summary>Error saving EEPROM export.</summary>
        /// <remarks>
        /// Summary: "Error '{0}' was received while trying to save the EEPROM data to the file '{1}'."<para/>
        /// Description: "The EEPROM contents could not be saved into the specified file.  Verify that the file is not in use by another application and that you have permission to write to it."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0017(CyStsMsgMgr msgMgr, string error, string file)
        {
            // Save counterpart of M0016, with the same placeholder layout.
            const string summary = @"Error '{0}' was received while trying to save the EEPROM data to the file '{1}'.";
            const string details = @"The EEPROM contents could not be saved into the specified file.  Verify that the file is not in use by another application and that you have permission to write to it.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0017", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0017", details);
            // Argument order is error, then file.
            string summaryID = string.Format(summaryLoc, error, file);
            CyDocLoc docLoc;
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0017",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // OK-only dialog. The export is not retried here.
            return msgMgr.ShowMsg("fit", "M0017", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Error saving EEPROM export.</summary>
        /// <remarks>
        /// Summary: "Error '{0}' was received while trying to save the EEPROM data to the file '{1}'."<para/>
        /// Description: "The EEPROM contents could not be saved into the specified file.  Verify that the file is not in use by another application and that you have permission to write to it."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult UnableToExportEepromData(CyStsMsgMgr msgMgr, string error, string file)
        {
            // Alias for M0017.
            return M0017(msgMgr, error, file);
        }

        /// <summary>Error with clock frequency setting.</summary>
        /// <remarks>
        /// Summary: "Global Signal Reference Error: ({0})."<para/>
        /// Description: "The specification of a global signal reference is in error."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0018(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string clockWarning)
        {
            // Global signal reference notice. The caller's text appears in parentheses.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Global Signal Reference Error: ({0}).";
            const string details = @"The specification of a global signal reference is in error.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0018", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0018", details);
            // Example: clockWarning "CLK_A undefined" gives "Global Signal Reference Error: (CLK_A
            // undefined)."
            string summaryID = string.Format(summaryLoc, clockWarning);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0018", CyStsMsgFormat.SUMMARY, summaryID);
            // DEFAULT type, as used by the other error notices here.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0018", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Error with clock frequency setting.</summary>
        /// <remarks>
        /// Summary: "Global Signal Reference Error: ({0})."<para/>
        /// Description: "The specification of a global signal reference is in error."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg GlobalSignalRefError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string clockWarning)
        {
            // Alias for M0018.
            return M0018(set, projectID, agent, locs, clockWarning);
        }

        /// <summary>Component-Software version dependency.</summary>
        /// <remarks>
        /// Summary: "Component \"{0}\" is too old to support the selected value of \"{1}\". The minimum required version {2}. Please upgrade \"{0}\" to version {2} or newer."<para/>
        /// Description: "Change the setting or upgrade the component to the required version."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0019(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string comp, string setting, string required)
        {
            // Component version dependency notice.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // {0} and {2} each appear twice, which string.Format allows. Example: comp "ADC",
            // setting "Mode", required "2.0" give: Component "ADC" is too old… Please upgrade
            // "ADC" to version 2.0 or newer.
            const string summary = @"Component ""{0}"" is too old to support the selected value of ""{1}"". The minimum required version {2}. Please upgrade ""{0}"" to version {2} or newer.";
            const string details = @"Change the setting or upgrade the component to the required version.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0019", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0019", details);
            // Three arguments cover four placeholder uses, because repeated indexes reuse the same
            // argument.
            string summaryID = string.Format(summaryLoc, comp, setting, required);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0019", CyStsMsgFormat.SUMMARY, summaryID);
            // WARNING type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0019", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.WARNING);
        }

        /// <summary>Component-Software version dependency.</summary>
        /// <remarks>
        /// Summary: "Component \"{0}\" is too old to support the selected value of \"{1}\". The minimum required version {2}. Please upgrade \"{0}\" to version {2} or newer."<para/>
        /// Description: "Change the setting or upgrade the component to the required version."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg ComponentTooOldForSetting(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string comp, string setting, string required)
        {
            // Alias for M0019.
            return M0019(set, projectID, agent, locs, comp, setting, required);
        }

        /// <summary>Error with voltage setting.</summary>
        /// <remarks>
        /// Summary: "Input voltage error: The input voltage of \"{0}\" is set to {3} which is out of range. This pin's value must be between {1} and {2}."<para/>
        /// Description: "The input voltage value of pin \"Vdda\" must be the highest voltage in the system. Its own value must be between the max and min values that the device allows.  The other voltages must be between \"Vdda\" and the device minimum."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0020(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string pinName, string min, string max, string value)
        {
            // Voltage range notice. The limits arrive as preformatted strings, so units and
            // decimals are the caller's choice.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // The placeholder order in the text is {0}, {3}, {1}, {2}: the value is shown before
            // its bounds.
            const string summary = @"Input voltage error: The input voltage of ""{0}"" is set to {3} which is out of range. This pin's value must be between {1} and {2}.";
            const string details = @"The input voltage value of pin ""Vdda"" must be the highest voltage in the system. Its own value must be between the max and min values that the device allows.  The other voltages must be between ""Vdda"" and the device minimum.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0020", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0020", details);
            // The arguments must stay in pinName, min, max, value order even though value appears
            // second in the text.
            string summaryID = string.Format(summaryLoc, pinName, min, max, value);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0020", CyStsMsgFormat.SUMMARY, summaryID);
            // DEFAULT type. No range comparison happens here.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0020", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Error with voltage setting.</summary>
        /// <remarks>
        /// Summary: "Input voltage error: The input voltage of \"{0}\" is set to {3} which is out of range. This pin's value must be between {1} and {2}."<para/>
        /// Description: "The input voltage value of pin \"Vdda\" must be the highest voltage in the system. Its own value must be between the max and min values that the device allows.  The other voltages must be between \"Vdda\" and the device minimum."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg VoltOutOfRange(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string pinName, string min, string max, string value)
        {
            // Alias for M0020. Parameter order min, max, value differs from the reading order of
            // the message.
            return M0020(set, projectID, agent, locs, pinName, min, max, value);
        }

        /// <summary>Improperly formatted system value.</summary>
        /// <remarks>
        /// Summary: "Input error: ({0})."<para/>
        /// Description: "The input value is not valid for the required number type. Please enter a valid number."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0021(CyStsMsgMgr msgMgr, string error)
        {
            // Number input error dialog. The caller's text appears in parentheses.
            const string summary = @"Input error: ({0}).";
            const string details = @"The input value is not valid for the required number type. Please enter a valid number.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0021", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0021", details);
            // One argument. Example: "1,2.3" gives "Input error: (1,2.3)."
            string summaryID = string.Format(summaryLoc, error);
            CyDocLoc docLoc;
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0021",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0021", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Improperly formatted system value.</summary>
        /// <remarks>
        /// Summary: "Input error: ({0})."<para/>
        /// Description: "The input value is not valid for the required number type. Please enter a valid number."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult SystemValueError(CyStsMsgMgr msgMgr, string error)
        {
            // Alias for M0021.
            return M0021(msgMgr, error);
        }

        /// <summary>Multiple versions of component with C libraries.</summary>
        /// <remarks>
        /// Summary: "The following instances of component \"{0}\" must have matching versions because the component is implemented with a static C run-time library: {1}"<para/>
        /// Description: "The component is implemented with a static C run-time library. If more than one copy of the component is included in the design, they must have the same version number. Otherwise, the linker will be unable to resolve the function calls in the libraries. To fix the problem, update the component versions to match."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0022(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string compName, string instNames)
        {
            // Version mismatch for components built with a static C library.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // {1} takes a preformatted list of instance names, and any separator comes from the
            // caller.
            const string summary = @"The following instances of component ""{0}"" must have matching versions because the component is implemented with a static C run-time library: {1}";
            const string details = @"The component is implemented with a static C run-time library. If more than one copy of the component is included in the design, they must have the same version number. Otherwise, the linker will be unable to resolve the function calls in the libraries. To fix the problem, update the component versions to match.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0022", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0022", details);
            // Two arguments: the component name, then the instance list.
            string summaryID = string.Format(summaryLoc, compName, instNames);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0022", CyStsMsgFormat.SUMMARY, summaryID);
            // DEFAULT type. The linker problem described is stated only as text.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0022", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Multiple versions of component with C libraries.</summary>
        /// <remarks>
        /// Summary: "The following instances of component \"{0}\" must have matching versions because the component is implemented with a static C run-time library: {1}"<para/>
        /// Description: "The component is implemented with a static C run-time library. If more than one copy of the component is included in the design, they must have the same version number. Otherwise, the linker will be unable to resolve the function calls in the libraries. To fix the problem, update the component versions to match."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg MultipleCmpVersionsWithLibs(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string compName, string instNames)
        {
            // Alias for M0022.
            return M0022(set, projectID, agent, locs, compName, instNames);
        }

        /// <summary>Component instance name collides with design-wide componenet name.</summary>
        /// <remarks>
        /// Summary: "The instance name '{0}' collides with a design-wide component name."<para/>
        /// Description: "An instance has been given a name that collides with a design-wide component in the design. This could potentially cause API name collisions. Rename the instance to avoid any potential issues."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0024(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string instName)
        {
            // Name collision notice for one instance name.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"The instance name '{0}' collides with a design-wide component name.";
            const string details = @"An instance has been given a name that collides with a design-wide component in the design. This could potentially cause API name collisions. Rename the instance to avoid any potential issues.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0024", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0024", details);
            // Example: instName "CyClk" gives: The instance name 'CyClk' collides with a
            // design-wide component name.
            string summaryID = string.Format(summaryLoc, instName);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0024", CyStsMsgFormat.SUMMARY, summaryID);
            // WARNING type. The collision is reported, and the build is not stopped by this call.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0024", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.WARNING);
        }

        /// <summary>Component instance name collides with design-wide componenet name.</summary>
        /// <remarks>
        /// Summary: "The instance name '{0}' collides with a design-wide component name."<para/>
        /// Description: "An instance has been given a name that collides with a design-wide component in the design. This could potentially cause API name collisions. Rename the instance to avoid any potential issues."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg DWComponentInstNameCollistion(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string instName)
        {
            // Alias for M0024. There is no M0023 in this catalogue.
            return M0024(set, projectID, agent, locs, instName);
        }

        /// <summary>Mismatch between system wide resource file and custom components.</summary>
        /// <remarks>
        /// Summary: "System component version(s) have been updated in the Design Wide Resource (.cydwr) file. Current versions can be seen by selecting 'Update Components' from the Project menu."<para/>
        /// Description: "\r\n      Save the [project].cydwr file to preserve this update. Note: The Component Update tool can be used to view which versions of these components are currently selected.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0025(CyStsMsgMgr msgMgr)
        {
            // Informational dialog: versions were updated in the .cydwr file.
            const string summary = @"System component version(s) have been updated in the Design Wide Resource (.cydwr) file. Current versions can be seen by selecting 'Update Components' from the Project menu.";
            // Multi-line verbatim description. The "[project]" is literal text, not a placeholder,
            // so it needs no argument.
            const string details = @"
      Save the [project].cydwr file to preserve this update. Note: The Component Update tool can be used to view which versions of these components are currently selected.
    ";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0025", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0025", details);
            // Zero-argument format. Square brackets are not format syntax, so they are safe here.
            string summaryID = string.Format(summaryLoc);
            CyDocLoc docLoc;
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0025",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // MODIFIED type with OK. It tells the user the file changed and needs saving.
            return msgMgr.ShowMsg("fit", "M0025", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.MODIFIED,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Mismatch between system wide resource file and custom components.</summary>
        /// <remarks>
        /// Summary: "System component version(s) have been updated in the Design Wide Resource (.cydwr) file. Current versions can be seen by selecting 'Update Components' from the Project menu."<para/>
        /// Description: "\r\n      Save the [project].cydwr file to preserve this update. Note: The Component Update tool can be used to view which versions of these components are currently selected.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult NewDesignWideCompsFound(CyStsMsgMgr msgMgr)
        {
            // Alias for M0025.
            return M0025(msgMgr);
        }

        /// <summary>Error with a Global Analog (Analog Mux) location.</summary>
        /// <remarks>
        /// Summary: "Global Analog Location Error: {0}"<para/>
        /// Description: "\r\n      The specification of a global analog location is in error.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0026(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string error)
        {
            // Global analog location notice. The caller's text follows a colon, with no
            // parentheses.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Global Analog Location Error: {0}";
            const string details = @"
      The specification of a global analog location is in error.
    ";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0026", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0026", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, error);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0026", CyStsMsgFormat.SUMMARY, summaryID);
            // DEFAULT type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0026", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Error with a Global Analog (Analog Mux) location.</summary>
        /// <remarks>
        /// Summary: "Global Analog Location Error: {0}"<para/>
        /// Description: "\r\n      The specification of a global analog location is in error.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg GlobalAnalogLocError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string error)
        {
            // Alias for M0026.
            return M0026(set, projectID, agent, locs, error);
        }

        /// <summary>Global Analog location overused.</summary>
        /// <remarks>
        /// Summary: "There is a usage conflict for the global routing resource \"{0}\". {1}"<para/>
        /// Description: "\r\n      One global routing resource can only be used for one of the following 3 purposes: (1) Dedicated for a static route. (2) Dedicated for an Analog Mux. (3) Reserved for firmware access\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0027(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string analogLocName, string details)
        {
            // Usage conflict notice for a global routing resource.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"There is a usage conflict for the global routing resource ""{0}"". {1}";
            // Named description, not details, because a local constant in the method cannot share
            // the name of the parameter details.
            const string description = @"
      One global routing resource can only be used for one of the following 3 purposes: (1) Dedicated for a static route. (2) Dedicated for an Analog Mux. (3) Reserved for firmware access
    ";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0027", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0027", description);
            // Here details is the caller's string for {1}. The description constant above feeds
            // only the localized description.
            string summaryID = string.Format(summaryLoc, analogLocName, details);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0027", CyStsMsgFormat.SUMMARY, summaryID);
            // DEFAULT type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0027", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Global Analog location overused.</summary>
        /// <remarks>
        /// Summary: "There is a usage conflict for the global routing resource \"{0}\". {1}"<para/>
        /// Description: "\r\n      One global routing resource can only be used for one of the following 3 purposes: (1) Dedicated for a static route. (2) Dedicated for an Analog Mux. (3) Reserved for firmware access\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg GlobalAnalogLocOverUse(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string analogLocName, string details)
        {
            // Alias for M0027. The details parameter feeds the summary, not the description.
            return M0027(set, projectID, agent, locs, analogLocName, details);
        }

        /// <summary>Voltage Reference Error.</summary>
        /// <remarks>
        /// Summary: "Voltage Reference Error: {0}"<para/>
        /// Description: "The specification of a voltage reference is in error."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0028(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string errMsg)
        {
            // Vref error notice with the caller's text after the colon.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Voltage Reference Error: {0}";
            const string details = @"The specification of a voltage reference is in error.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0028", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0028", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, errMsg);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0028", CyStsMsgFormat.SUMMARY, summaryID);
            // DEFAULT type. M0029 uses QUESTION for the informational case.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0028", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Voltage Reference Error.</summary>
        /// <remarks>
        /// Summary: "Voltage Reference Error: {0}"<para/>
        /// Description: "The specification of a voltage reference is in error."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg VRefError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string errMsg)
        {
            // Alias for M0028.
            return M0028(set, projectID, agent, locs, errMsg);
        }

        /// <summary>Information on Voltage Reference connections.</summary>
        /// <remarks>
        /// Summary: "Voltage Reference Information: {0}"<para/>
        /// Description: "The Vref connection cannot be implemented using the dedicated Vref wires in the device. The Vref will be connected using analog routing resources. For some non AutoEnable Vrefs, the firmware must power on the block that contains the Vref for the Vref to function. The drive strength of the Vref is small. Use with caution."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0029(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string errMsg)
        {
            // Informational Vref notice. The parameter is named errMsg but fills an information
            // message.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Voltage Reference Information: {0}";
            const string details = @"The Vref connection cannot be implemented using the dedicated Vref wires in the device. The Vref will be connected using analog routing resources. For some non AutoEnable Vrefs, the firmware must power on the block that contains the Vref for the Vref to function. The drive strength of the Vref is small. Use with caution.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0029", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0029", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, errMsg);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0029", CyStsMsgFormat.SUMMARY, summaryID);
            // QUESTION type, which keeps it apart from the M0028 error.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0029", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.QUESTION);
        }

        /// <summary>Information on Voltage Reference connections.</summary>
        /// <remarks>
        /// Summary: "Voltage Reference Information: {0}"<para/>
        /// Description: "The Vref connection cannot be implemented using the dedicated Vref wires in the device. The Vref will be connected using analog routing resources. For some non AutoEnable Vrefs, the firmware must power on the block that contains the Vref for the Vref to function. The drive strength of the Vref is small. Use with caution."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg VRefInfo(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string errMsg)
        {
            // Alias for M0029.
            return M0029(set, projectID, agent, locs, errMsg);
        }

        /// <summary>Vref using unsupported ignoreSleep param.</summary>
        /// <remarks>
        /// Summary: "The IgnoreSleep parameter for Vref component \"{0}\" is set to True. However, this parameter will be ignored and the Vref component will be disabled during idle, sleep, and hibernate modes."<para/>
        /// Description: "The Vref component cannot remain powered in low power mode. It will be disabled during idle, sleep, and hibernate modes. The IgnoreSleep parameter has no effect and has been removed from the newest version of the Vref component."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0030(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string vrefName)
        {
            // Notice for a Vref whose IgnoreSleep parameter is set to True.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // The instance name appears in quotes. Example: vrefName "Vref_1" gives: …for Vref
            // component "Vref_1" is set to True.
            const string summary = @"The IgnoreSleep parameter for Vref component ""{0}"" is set to True. However, this parameter will be ignored and the Vref component will be disabled during idle, sleep, and hibernate modes.";
            const string details = @"The Vref component cannot remain powered in low power mode. It will be disabled during idle, sleep, and hibernate modes. The IgnoreSleep parameter has no effect and has been removed from the newest version of the Vref component.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0030", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0030", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, vrefName);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0030", CyStsMsgFormat.SUMMARY, summaryID);
            // WARNING type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0030", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.WARNING);
        }

        /// <summary>Vref using unsupported ignoreSleep param.</summary>
        /// <remarks>
        /// Summary: "The IgnoreSleep parameter for Vref component \"{0}\" is set to True. However, this parameter will be ignored and the Vref component will be disabled during idle, sleep, and hibernate modes."<para/>
        /// Description: "The Vref component cannot remain powered in low power mode. It will be disabled during idle, sleep, and hibernate modes. The IgnoreSleep parameter has no effect and has been removed from the newest version of the Vref component."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg VrefIgnoreSleepDisabled(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string vrefName)
        {
            // Alias for M0030.
            return M0030(set, projectID, agent, locs, vrefName);
        }

        /// <summary>Clock Error.</summary>
        /// <remarks>
        /// Summary: "Clock Error: ({0})."<para/>
        /// Description: "A clock is currently in an error state."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0031(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string error)
        {
            // Clock error notice. The caller's text appears in parentheses.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Clock Error: ({0}).";
            const string details = @"A clock is currently in an error state.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0031", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0031", details);
            // Example: error "PLL unlocked" gives "Clock Error: (PLL unlocked)."
            string summaryID = string.Format(summaryLoc, error);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0031", CyStsMsgFormat.SUMMARY, summaryID);
            // DEFAULT type. Warning and information variants follow as M0032 and M0067.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0031", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Clock Error.</summary>
        /// <remarks>
        /// Summary: "Clock Error: ({0})."<para/>
        /// Description: "A clock is currently in an error state."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg ClockError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string error)
        {
            // Alias for M0031.
            return M0031(set, projectID, agent, locs, error);
        }

        /// <summary>Clock Warning.</summary>
        /// <remarks>
        /// Summary: "Clock Warning: ({0})."<para/>
        /// Description: "A clock currently has a warning associated with it."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0032(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string warning)
        {
            // Clock warning notice, with the same layout as M0031.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Clock Warning: ({0}).";
            const string details = @"A clock currently has a warning associated with it.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0032", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0032", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, warning);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0032", CyStsMsgFormat.SUMMARY, summaryID);
            // WARNING type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0032", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.WARNING);
        }

        /// <summary>Clock Warning.</summary>
        /// <remarks>
        /// Summary: "Clock Warning: ({0})."<para/>
        /// Description: "A clock currently has a warning associated with it."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg ClockWarning(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string warning)
        {
            // Alias for M0032.
            return M0032(set, projectID, agent, locs, warning);
        }

        /// <summary>Clock Model Error.</summary>
        /// <remarks>
        /// Summary: "Clock Model Error: ({0})."<para/>
        /// Description: "The clock model is currently in an error state."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0033(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string error)
        {
            // Clock model error notice, with the same layout as M0031.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Clock Model Error: ({0}).";
            const string details = @"The clock model is currently in an error state.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0033", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0033", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, error);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0033", CyStsMsgFormat.SUMMARY, summaryID);
            // DEFAULT type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0033", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Clock Model Error.</summary>
        /// <remarks>
        /// Summary: "Clock Model Error: ({0})."<para/>
        /// Description: "The clock model is currently in an error state."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg ClockModelError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string error)
        {
            // Alias for M0033.
            return M0033(set, projectID, agent, locs, error);
        }

        /// <summary>File delete test failure.</summary>
        /// <remarks>
        /// Summary: "Attempt to delete a file and failed due to error {0}. File: '{1}'."<para/>
        /// Description: "There was an error when attempting to delete a file. Try to manually delete the file to work around the issue."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0034(CyStsMsgMgr msgMgr, string file, string error)
        {
            // Placeholders: {0} is the error, {1} is the file in quotes.
            const string summary = @"Attempt to delete a file and failed due to error {0}. File: '{1}'.";
            const string details = @"There was an error when attempting to delete a file. Try to manually delete the file to work around the issue.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0034", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0034", details);
            // The arguments are passed in the order error, file. That order decides which value
            // lands in {0} and which in {1}.
            string summaryID = string.Format(summaryLoc, error, file);
            CyDocLoc docLoc;
            // SUMMARY format. The path appears only inside the summary text.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0034",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0034", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>File delete test failure.</summary>
        /// <remarks>
        /// Summary: "Attempt to delete a file and failed due to error {0}. File: '{1}'."<para/>
        /// Description: "There was an error when attempting to delete a file. Try to manually delete the file to work around the issue."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult FileDeleteFailed(CyStsMsgMgr msgMgr, string file, string error)
        {
            // Alias for M0034. The parameter order file, error is kept.
            return M0034(msgMgr, file, error);
        }

        /// <summary>Error parsing debug data.</summary>
        /// <remarks>
        /// Summary: "There was an error while parsing the debug data for component instance '{0}': {1}"<para/>
        /// Description: "The debug data for the component instance appears to be invalid. Address the specified issues and rebuild."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0035(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, int msgSrcOffset, string instName, string error)
        {
            // Debug data parse error with explicit line and offset.
            const string summary = @"There was an error while parsing the debug data for component instance '{0}': {1}";
            const string details = @"The debug data for the component instance appears to be invalid. Address the specified issues and rebuild.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0035", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0035", details);
            // Two arguments: the instance name, then the error text.
            string summaryID = string.Format(summaryLoc, instName, error);
            CyDocLoc docLoc;
            // NONE format takes file, line and offset separately, so the log can point at an exact
            // spot. Compare M0036, which has no line information.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0035",
                                               CyStsMsgFormat.NONE, summaryID, msgSrcFile, msgSrcLine, msgSrcOffset);
            // WARNING type. A dialog, but not an error.
            return msgMgr.ShowMsg("fit", "M0035", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.WARNING,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Error parsing debug data.</summary>
        /// <remarks>
        /// Summary: "There was an error while parsing the debug data for component instance '{0}': {1}"<para/>
        /// Description: "The debug data for the component instance appears to be invalid. Address the specified issues and rebuild."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult ErrorParsingDebugInfo(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, int msgSrcOffset, string instName, string error)
        {
            // Alias for M0035, the variant with line information.
            return M0035(msgMgr, msgSrcFile, msgSrcLine, msgSrcOffset, instName, error);
        }

        /// <summary>Error parsing debug data.</summary>
        /// <remarks>
        /// Summary: "There was an error while parsing the debug data for component instance '{0}': {1}"<para/>
        /// Description: "The debug data for the component instance appears to be invalid. Address the specified issues and rebuild."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0036(CyStsMsgMgr msgMgr, string msgSrcFile, string instName, string error)
        {
            // Same texts as M0035, but under its own code.
            const string summary = @"There was an error while parsing the debug data for component instance '{0}': {1}";
            const string details = @"The debug data for the component instance appears to be invalid. Address the specified issues and rebuild.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0036", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0036", details);
            // Two arguments: the instance name, then the error text.
            string summaryID = string.Format(summaryLoc, instName, error);
            CyDocLoc docLoc;
            // FILE_AND_LINE with only the file, because the caller has no line or offset to give.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0036",
                                               CyStsMsgFormat.FILE_AND_LINE, summaryID, msgSrcFile);
            // WARNING type, matching M0035.
            return msgMgr.ShowMsg("fit", "M0036", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.WARNING,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Error parsing debug data.</summary>
        /// <remarks>
        /// Summary: "There was an error while parsing the debug data for component instance '{0}': {1}"<para/>
        /// Description: "The debug data for the component instance appears to be invalid. Address the specified issues and rebuild."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult ErrorParsingDebugInfoNoLineInfo(CyStsMsgMgr msgMgr, string msgSrcFile, string instName, string error)
        {
            // Alias for M0036, for callers without line data.
            return M0036(msgMgr, msgSrcFile, instName, error);
        }

        /// <summary>Argument is missing a value.</summary>
        /// <remarks>
        /// Summary: "Argument '{0}' is missing the following information: {1}. Please provide the missing parameter and rerun the build."<para/>
        /// Description: "The given option expected some additional information, but didn't find it on the command line. Provide the requested parameter and rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0037(CyStsMsgMgr msgMgr, string msgAppName, string arg, string missing)
        {
            // Command-line message. {0} is the option and {1} is what it lacks.
            const string summary = @"Argument '{0}' is missing the following information: {1}. Please provide the missing parameter and rerun the build.";
            const string details = @"The given option expected some additional information, but didn't find it on the command line. Provide the requested parameter and rerun the build.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0037", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0037", details);
            // Example: arg "-d" and missing "device name" give: Argument '-d' is missing the
            // following information: device name.
            string summaryID = string.Format(summaryLoc, arg, missing);
            CyDocLoc docLoc;
            // ALL format with the application name, as used by the other command-line messages.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0037",
                                               CyStsMsgFormat.ALL, summaryID, msgAppName);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0037", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Argument is missing a value.</summary>
        /// <remarks>
        /// Summary: "Argument '{0}' is missing the following information: {1}. Please provide the missing parameter and rerun the build."<para/>
        /// Description: "The given option expected some additional information, but didn't find it on the command line. Provide the requested parameter and rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult ArgumentMissingInfo(CyStsMsgMgr msgMgr, string msgAppName, string arg, string missing)
        {
            // Alias for M0037.
            return M0037(msgMgr, msgAppName, arg, missing);
        }

        /// <summary>Unrecognized argument</summary>
        /// <remarks>
        /// Summary: "The fitter does not recognize the following argument: \"{0}\". Please see the fitter's documentation, provide a valid argument and then rerun the build."<para/>
        /// Description: "The given argument was not recognized by the fitter.  Remove the argument or replace it with a valid argument, then rerun the build.  More information about the fitter's arguments can be found in the application's Help documents."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0038(CyStsMsgMgr msgMgr, string msgAppName, string invalidArg)
        {
            // The invalid argument appears in quotes exactly as the caller passes it.
            const string summary = @"The fitter does not recognize the following argument: ""{0}"". Please see the fitter's documentation, provide a valid argument and then rerun the build.";
            const string details = @"The given argument was not recognized by the fitter.  Remove the argument or replace it with a valid argument, then rerun the build.  More information about the fitter's arguments can be found in the application's Help documents.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0038", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0038", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, invalidArg);
            CyDocLoc docLoc;
            // ALL format with the application name.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0038",
                                               CyStsMsgFormat.ALL, summaryID, msgAppName);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0038", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Unrecognized argument</summary>
        /// <remarks>
        /// Summary: "The fitter does not recognize the following argument: \"{0}\". Please see the fitter's documentation, provide a valid argument and then rerun the build."<para/>
        /// Description: "The given argument was not recognized by the fitter.  Remove the argument or replace it with a valid argument, then rerun the build.  More information about the fitter's arguments can be found in the application's Help documents."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult UnrecognizedArgument(CyStsMsgMgr msgMgr, string msgAppName, string invalidArg)
        {
            // Alias for M0038.
            return M0038(msgMgr, msgAppName, invalidArg);
        }

        /// <summary>Missing argument.</summary>
        /// <remarks>
        /// Summary: "The fitter's command line did not include the required argument \"{0}\". Provide the required argument on the command line and rerun the build."<para/>
        /// Description: "A required argument was not found on the command line. Provide that argument, and any required parameters, then rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0039(CyStsMsgMgr msgMgr, string msgAppName, string name)
        {
            // The required argument's name appears in quotes.
            const string summary = @"The fitter's command line did not include the required argument ""{0}"". Provide the required argument on the command line and rerun the build.";
            const string details = @"A required argument was not found on the command line. Provide that argument, and any required parameters, then rerun the build.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0039", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0039", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, name);
            CyDocLoc docLoc;
            // ALL format with the application name.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0039",
                                               CyStsMsgFormat.ALL, summaryID, msgAppName);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0039", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Missing argument.</summary>
        /// <remarks>
        /// Summary: "The fitter's command line did not include the required argument \"{0}\". Provide the required argument on the command line and rerun the build."<para/>
        /// Description: "A required argument was not found on the command line. Provide that argument, and any required parameters, then rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult MissingArgument(CyStsMsgMgr msgMgr, string msgAppName, string name)
        {
            // Alias for M0039.
            return M0039(msgMgr, msgAppName, name);
        }

        /// <summary>Invalid project specified.</summary>
        /// <remarks>
        /// Summary: "The fitter could not open the project specified on the command line: ({0})."<para/>
        /// Description: "The fitter requires a valid path to a project in order to run. Please correct the project path specified and rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0040(CyStsMsgMgr msgMgr, string msgSrcFile, string whyInvalid)
        {
            // The reason appears in parentheses after the fixed text.
            const string summary = @"The fitter could not open the project specified on the command line: ({0}).";
            const string details = @"The fitter requires a valid path to a project in order to run. Please correct the project path specified and rerun the build.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0040", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0040", details);
            // One argument for {0}. An empty reason shows as "()".
            string summaryID = string.Format(summaryLoc, whyInvalid);
            CyDocLoc docLoc;
            // FILE_AND_LINE with msgSrcFile, unlike the other command-line codes, which use ALL.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0040",
                                               CyStsMsgFormat.FILE_AND_LINE, summaryID, msgSrcFile);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0040", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Invalid project specified.</summary>
        /// <remarks>
        /// Summary: "The fitter could not open the project specified on the command line: ({0})."<para/>
        /// Description: "The fitter requires a valid path to a project in order to run. Please correct the project path specified and rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult InvalidProject(CyStsMsgMgr msgMgr, string msgSrcFile, string whyInvalid)
        {
            // Alias for M0040.
            return M0040(msgMgr, msgSrcFile, whyInvalid);
        }

        /// <summary>No selected device and none on the command line.</summary>
        /// <remarks>
        /// Summary: "The project \"{0}\" does not have a selected device and no device was provided on the command line."<para/>
        /// Description: "No device was targeted. Either use the -d switch on the command line, or use the device selector on your project to provide a device and rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0041(CyStsMsgMgr msgMgr, string msgAppName, string projectFileName)
        {
            // The project file name appears in quotes.
            const string summary = @"The project ""{0}"" does not have a selected device and no device was provided on the command line.";
            const string details = @"No device was targeted. Either use the -d switch on the command line, or use the device selector on your project to provide a device and rerun the build.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0041", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0041", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, projectFileName);
            CyDocLoc docLoc;
            // ALL format with the application name.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0041",
                                               CyStsMsgFormat.ALL, summaryID, msgAppName);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0041", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>No selected device and none on the command line.</summary>
        /// <remarks>
        /// Summary: "The project \"{0}\" does not have a selected device and no device was provided on the command line."<para/>
        /// Description: "No device was targeted. Either use the -d switch on the command line, or use the device selector on your project to provide a device and rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult MissingSelectedDevice(CyStsMsgMgr msgMgr, string msgAppName, string projectFileName)
        {
            // Alias for M0041.
            return M0041(msgMgr, msgAppName, projectFileName);
        }

        /// <summary>Unsupported device selected.</summary>
        /// <remarks>
        /// Summary: "The fitter does not support the following device specified on the command line: \"{0}\"."<para/>
        /// Description: "Use a different device for the project or provide an alternate device on the command line, then rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0042(CyStsMsgMgr msgMgr, string msgAppName, string deviceName)
        {
            // The device name appears in quotes, followed by a period.
            const string summary = @"The fitter does not support the following device specified on the command line: ""{0}"".";
            const string details = @"Use a different device for the project or provide an alternate device on the command line, then rerun the build.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0042", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0042", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, deviceName);
            CyDocLoc docLoc;
            // ALL format with the application name.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0042",
                                               CyStsMsgFormat.ALL, summaryID, msgAppName);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0042", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Unsupported device selected.</summary>
        /// <remarks>
        /// Summary: "The fitter does not support the following device specified on the command line: \"{0}\"."<para/>
        /// Description: "Use a different device for the project or provide an alternate device on the command line, then rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult UnsupportedDevice(CyStsMsgMgr msgMgr, string msgAppName, string deviceName)
        {
            // Alias for M0042.
            return M0042(msgMgr, msgAppName, deviceName);
        }

        /// <summary>Missing top level schematic.</summary>
        /// <remarks>
        /// Summary: "The top component '{0}' in the top project '{1}' does not have a schematic."<para/>
        /// Description: "The \"top component\" in the \"top project\" must have a schematic file. This is the top level of the design. Check to make sure that the correct component and project are flagged as being the 'top' of the design."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0043(CyStsMsgMgr msgMgr, string msgAppName, string blkName, string prjFile)
        {
            // Placeholders: {0} is the component, {1} is the project file, both in single quotes.
            const string summary = @"The top component '{0}' in the top project '{1}' does not have a schematic.";
            const string details = @"The ""top component"" in the ""top project"" must have a schematic file. This is the top level of the design. Check to make sure that the correct component and project are flagged as being the 'top' of the design.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0043", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0043", details);
            // The argument order blkName, prjFile must match {0} and {1}.
            string summaryID = string.Format(summaryLoc, blkName, prjFile);
            CyDocLoc docLoc;
            // ALL format with the application name.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0043",
                                               CyStsMsgFormat.ALL, summaryID, msgAppName);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0043", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Missing top level schematic.</summary>
        /// <remarks>
        /// Summary: "The top component '{0}' in the top project '{1}' does not have a schematic."<para/>
        /// Description: "The \"top component\" in the \"top project\" must have a schematic file. This is the top level of the design. Check to make sure that the correct component and project are flagged as being the 'top' of the design."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult MissingSchematic(CyStsMsgMgr msgMgr, string msgAppName, string blkName, string prjFile)
        {
            // Alias for M0043.
            return M0043(msgMgr, msgAppName, blkName, prjFile);
        }

        /// <summary>Not project specified.</summary>
        /// <remarks>
        /// Summary: "Project file not specified.  Use -p <project name>."<para/>
        /// Description: "No project was specified for use by the fitter. Specify the path to a project file and try again."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0044(CyStsMsgMgr msgMgr, string msgAppName)
        {
            // The angle brackets are literal text and need no argument. Only braces would matter
            // to string.Format.
            const string summary = @"Project file not specified.  Use -p <project name>.";
            const string details = @"No project was specified for use by the fitter. Specify the path to a project file and try again.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0044", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0044", details);
            // Zero-argument format.
            string summaryID = string.Format(summaryLoc);
            CyDocLoc docLoc;
            // ALL format with the application name.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0044",
                                               CyStsMsgFormat.ALL, summaryID, msgAppName);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0044", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Not project specified.</summary>
        /// <remarks>
        /// Summary: "Project file not specified.  Use -p <project name>."<para/>
        /// Description: "No project was specified for use by the fitter. Specify the path to a project file and try again."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult ProjectFileNotSpecified(CyStsMsgMgr msgMgr, string msgAppName)
        {
            // Alias for M0044.
            return M0044(msgMgr, msgAppName);
        }

        /// <summary>Disabled sheet naming conflict or illegal name.</summary>
        /// <remarks>
        /// Summary: "Generation of disabled sheet defines resulted in name collisions or name changes due to a sheet name not being a valid C identifier. The following names were changed to avoid the collision(s)/illegal names: {0}."<para/>
        /// Description: "During processing, disabled sheet names are converted into defines. The sheet names were either similar, so there was a conflict during the conversion process or the name was not a legal C identifier. The conflict was resolved to prevent compile errors. To avoid this issue in the future, rename sheet names to be different from each other and valid C identifiers."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0045(CyStsMsgMgr msgMgr, string sheets)
        {
            // {0} takes a caller-built list of changed names, and its separators come from the
            // caller.
            const string summary = @"Generation of disabled sheet defines resulted in name collisions or name changes due to a sheet name not being a valid C identifier. The following names were changed to avoid the collision(s)/illegal names: {0}.";
            const string details = @"During processing, disabled sheet names are converted into defines. The sheet names were either similar, so there was a conflict during the conversion process or the name was not a legal C identifier. The conflict was resolved to prevent compile errors. To avoid this issue in the future, rename sheet names to be different from each other and valid C identifiers.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0045", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0045", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, sheets);
            CyDocLoc docLoc;
            // SUMMARY format.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0045",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // QUESTION type with OK. The renames have already been made, so there is nothing to
            // confirm.
            return msgMgr.ShowMsg("fit", "M0045", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.QUESTION,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Disabled sheet naming conflict or illegal name.</summary>
        /// <remarks>
        /// Summary: "Generation of disabled sheet defines resulted in name collisions or name changes due to a sheet name not being a valid C identifier. The following names were changed to avoid the collision(s)/illegal names: {0}."<para/>
        /// Description: "During processing, disabled sheet names are converted into defines. The sheet names were either similar, so there was a conflict during the conversion process or the name was not a legal C identifier. The conflict was resolved to prevent compile errors. To avoid this issue in the future, rename sheet names to be different from each other and valid C identifiers."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult DisabledSheetNameConversionsPerformed(CyStsMsgMgr msgMgr, string sheets)
        {
            // Alias for M0045.
            return M0045(msgMgr, sheets);
        }

        /// <summary>Conflict with names of generated files</summary>
        /// <remarks>
        /// Summary: "There is a naming conflict between component instances {0} and {1}. Each generates a file named '{2}'."<para/>
        /// Description: "There is a conflict between two file names being generated by Creator, based on similar component instance names. Please rename one of the two component instances and rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0046(CyStsMsgMgr msgMgr, string componentName1, string componentName2, string fileName)
        {
            // Two instance names and the shared file name.
            const string summary = @"There is a naming conflict between component instances {0} and {1}. Each generates a file named '{2}'.";
            const string details = @"There is a conflict between two file names being generated by Creator, based on similar component instance names. Please rename one of the two component instances and rerun the build.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0046", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0046", details);
            // Example: "UART_1", "UART_1_" and "UART_1.h" give: …between component instances
            // UART_1 and UART_1_. Each generates a file named 'UART_1.h'.
            string summaryID = string.Format(summaryLoc, componentName1, componentName2, fileName);
            CyDocLoc docLoc;
            // SUMMARY format.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0046",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0046", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Conflict with names of generated files</summary>
        /// <remarks>
        /// Summary: "There is a naming conflict between component instances {0} and {1}. Each generates a file named '{2}'."<para/>
        /// Description: "There is a conflict between two file names being generated by Creator, based on similar component instance names. Please rename one of the two component instances and rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult ComponentNameCollision(CyStsMsgMgr msgMgr, string componentName1, string componentName2, string fileName)
        {
            // Alias for M0046.
            return M0046(msgMgr, componentName1, componentName2, fileName);
        }

        /// <summary>No symbol for component.</summary>
        /// <remarks>
        /// Summary: "Component {0} does not have a symbol representation."<para/>
        /// Description: "The symbol file for a component is missing. A component must always have an associated symbol file."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0047(CyStsMsgMgr msgMgr, string msgAppName, string componentName)
        {
            // The component name appears without quotes.
            const string summary = @"Component {0} does not have a symbol representation.";
            const string details = @"The symbol file for a component is missing. A component must always have an associated symbol file.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0047", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0047", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, componentName);
            CyDocLoc docLoc;
            // ALL format with the application name.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0047",
                                               CyStsMsgFormat.ALL, summaryID, msgAppName);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0047", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>No symbol for component.</summary>
        /// <remarks>
        /// Summary: "Component {0} does not have a symbol representation."<para/>
        /// Description: "The symbol file for a component is missing. A component must always have an associated symbol file."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult ComponentMissingSymbolRepresentation(CyStsMsgMgr msgMgr, string msgAppName, string componentName)
        {
            // Alias for M0047.
            return M0047(msgMgr, msgAppName, componentName);
        }

        /// <summary>A place directive error.</summary>
        /// <remarks>
        /// Summary: "Directive Error: ({0})."<para/>
        /// Description: "A place directive is currently in an error state."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0048(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string error)
        {
            // Place directive error notice. The caller's text appears in parentheses.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Directive Error: ({0}).";
            const string details = @"A place directive is currently in an error state.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0048", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0048", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, error);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0048", CyStsMsgFormat.SUMMARY, summaryID);
            // DEFAULT type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0048", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>A place directive error.</summary>
        /// <remarks>
        /// Summary: "Directive Error: ({0})."<para/>
        /// Description: "A place directive is currently in an error state."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg DirectiveError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string error)
        {
            // Alias for M0048.
            return M0048(set, projectID, agent, locs, error);
        }

        /// <summary>An error OCCURRED in the pin guidance</summary>
        /// <remarks>
        /// Summary: "Pin guidance unavailable: {0}"<para/>
        /// Description: "Pin guidance could not be updated due to an error. Fix the error to get updated pin guidance. See summary for details."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0049(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgAppName, string err)
        {
            // Pin guidance failure notice, logged with the application name like M0002.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Pin guidance unavailable: {0}";
            const string details = @"Pin guidance could not be updated due to an error. Fix the error to get updated pin guidance. See summary for details.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0049", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0049", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, err);
            CyDocLoc docLoc;
            // ALL format with msgAppName.
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0049", CyStsMsgFormat.ALL, summaryID, msgAppName);
            // DEFAULT type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0049", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>An error OCCURRED in the pin guidance</summary>
        /// <remarks>
        /// Summary: "Pin guidance unavailable: {0}"<para/>
        /// Description: "Pin guidance could not be updated due to an error. Fix the error to get updated pin guidance. See summary for details."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg GuidedPinBackendError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgAppName, string err)
        {
            // Alias for M0049.
            return M0049(set, projectID, agent, locs, msgAppName, err);
        }

        /// <summary>Terminal error.</summary>
        /// <remarks>
        /// Summary: "The fitter aborted due to errors, please address all errors and rebuild."<para/>
        /// Description: "The program encountered errors during processing and had to abort. Fix any previously reported errors and rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0050(CyStsMsgMgr msgMgr, string msgAppName)
        {
            // Final abort message. It carries no detail of its own and refers to the errors
            // reported earlier.
            const string summary = @"The fitter aborted due to errors, please address all errors and rebuild.";
            const string details = @"The program encountered errors during processing and had to abort. Fix any previously reported errors and rerun the build.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0050", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0050", details);
            // Zero-argument format.
            string summaryID = string.Format(summaryLoc);
            CyDocLoc docLoc;
            // ALL format with the application name.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0050",
                                               CyStsMsgFormat.ALL, summaryID, msgAppName);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0050", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Terminal error.</summary>
        /// <remarks>
        /// Summary: "The fitter aborted due to errors, please address all errors and rebuild."<para/>
        /// Description: "The program encountered errors during processing and had to abort. Fix any previously reported errors and rerun the build."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult ProgramFailed(CyStsMsgMgr msgMgr, string msgAppName)
        {
            // Alias for M0050.
            return M0050(msgMgr, msgAppName);
        }

        /// <summary>Invalid PDL Setting</summary>
        /// <remarks>
        /// Summary: "The given PDL path '{0}' is invalid. Unable to find required PDSC file."<para/>
        /// Description: "The given PDL path is not valid. Check the Peripheral Driver Library Path setting in the project's Properties Dialog."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0051(CyStsMsgMgr msgMgr, string pdlPath)
        {
            // The PDL path appears in single quotes.
            const string summary = @"The given PDL path '{0}' is invalid. Unable to find required PDSC file.";
            const string details = @"The given PDL path is not valid. Check the Peripheral Driver Library Path setting in the project's Properties Dialog.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0051", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0051", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, pdlPath);
            CyDocLoc docLoc;
            // SUMMARY format.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0051",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // OK-only dialog with DEFAULT type. M0063 and M0064 use WARNING.
            return msgMgr.ShowMsg("fit", "M0051", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Invalid PDL Setting</summary>
        /// <remarks>
        /// Summary: "The given PDL path '{0}' is invalid. Unable to find required PDSC file."<para/>
        /// Description: "The given PDL path is not valid. Check the Peripheral Driver Library Path setting in the project's Properties Dialog."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult InvalidPdlPath(CyStsMsgMgr msgMgr, string pdlPath)
        {
            // Alias for M0051.
            return M0051(msgMgr, pdlPath);
        }

        /// <summary>Interrupt mapped to multiple cores.</summary>
        /// <remarks>
        /// Summary: "Interrupt \"{0}\" is currently mapped to multiple cores on the device."<para/>
        /// Description: "\r\n      The specified interrupt has been configured to trigger on multiple cores.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0052(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string isr)
        {
            // Notice for an interrupt mapped to more than one core.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Interrupt ""{0}"" is currently mapped to multiple cores on the device.";
            const string details = @"
      The specified interrupt has been configured to trigger on multiple cores.
    ";
            // The description is multi-line verbatim text and is kept with its whitespace.
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0052", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0052", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, isr);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0052", CyStsMsgFormat.SUMMARY, summaryID);
            // QUESTION type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0052", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.QUESTION);
        }

        /// <summary>Interrupt mapped to multiple cores.</summary>
        /// <remarks>
        /// Summary: "Interrupt \"{0}\" is currently mapped to multiple cores on the device."<para/>
        /// Description: "\r\n      The specified interrupt has been configured to trigger on multiple cores.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg IsrMappedToMultipleCores(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string isr)
        {
            // Alias for M0052.
            return M0052(set, projectID, agent, locs, isr);
        }

        /// <summary>Vector mapped to more than one interrupt by fitter.</summary>
        /// <remarks>
        /// Summary: "Interrupt \"{0}\" is mapped to vector {1} of {2}, which is also mapped by other interrupt."<para/>
        /// Description: "\r\n      The specified vector has been mapped by more than one interrupt.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0053(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string isr, string vector, string core)
        {
            // Notice for a vector that is also used by another interrupt. The vector arrives as a
            // string, not an int.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Interrupt ""{0}"" is mapped to vector {1} of {2}, which is also mapped by other interrupt.";
            const string details = @"
      The specified vector has been mapped by more than one interrupt.
    ";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0053", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0053", details);
            // Example: isr "isr_1", vector "16", core "core0" give: Interrupt "isr_1" is mapped to
            // vector 16 of core0, which is also mapped by other interrupt.
            string summaryID = string.Format(summaryLoc, isr, vector, core);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0053", CyStsMsgFormat.SUMMARY, summaryID);
            // DEFAULT type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0053", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Vector mapped to more than one interrupt by fitter.</summary>
        /// <remarks>
        /// Summary: "Interrupt \"{0}\" is mapped to vector {1} of {2}, which is also mapped by other interrupt."<para/>
        /// Description: "\r\n      The specified vector has been mapped by more than one interrupt.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg IsrMappedToVectorAlreadyTaken(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string isr, string vector, string core)
        {
            // Alias for M0053.
            return M0053(set, projectID, agent, locs, isr, vector, core);
        }

        /// <summary>Clock API gen had an error.</summary>
        /// <remarks>
        /// Summary: "Unable to generate APIs for design-wide clocks: {0}"<para/>
        /// Description: "\r\n      There is a serious error that prevents design-wide clocks from generating firmware APIs. Creator will not \r\n      be able to correctly generate firmware APIs for design-wide clocks until the issue is resolved.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0054(CyStsMsgMgr msgMgr, string msgSrcFile, string errorMsgs)
        {
            // {0} takes a caller-joined list of error messages.
            const string summary = @"Unable to generate APIs for design-wide clocks: {0}";
            // The description includes a line break in mid-sentence. That break is part of the
            // fallback text.
            const string details = @"
      There is a serious error that prevents design-wide clocks from generating firmware APIs. Creator will not 
      be able to correctly generate firmware APIs for design-wide clocks until the issue is resolved.
    ";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0054", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0054", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, errorMsgs);
            CyDocLoc docLoc;
            // FILE_AND_LINE with msgSrcFile.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0054",
                                               CyStsMsgFormat.FILE_AND_LINE, summaryID, msgSrcFile);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0054", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Clock API gen had an error.</summary>
        /// <remarks>
        /// Summary: "Unable to generate APIs for design-wide clocks: {0}"<para/>
        /// Description: "\r\n      There is a serious error that prevents design-wide clocks from generating firmware APIs. Creator will not \r\n      be able to correctly generate firmware APIs for design-wide clocks until the issue is resolved.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult DesignWideClockApiGenError(CyStsMsgMgr msgMgr, string msgSrcFile, string errorMsgs)
        {
            // Alias for M0054.
            return M0054(msgMgr, msgSrcFile, errorMsgs);
        }

        /// <summary>Interrupt is outside valid range for device.</summary>
        /// <remarks>
        /// Summary: "Vector \"{0}\" for {1} core out of range. Vector must be between {2} and {3}."<para/>
        /// Description: "\r\n      The vector specified in not within the valid range for the core. Change the vector.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0055(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, int vector, string core, int lower, int upper)
        {
            // Vector range notice for one core. The bounds come from the caller.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // Example: vector 40, core "core0", lower 0, upper 31 give: Vector "40" for core0 core
            // out of range. Vector must be between 0 and 31.
            const string summary = @"Vector ""{0}"" for {1} core out of range. Vector must be between {2} and {3}.";
            const string details = @"
      The vector specified in not within the valid range for the core. Change the vector.
    ";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0055", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0055", details);
            // The argument order vector, core, lower, upper matches {0} to {3}.
            string summaryID = string.Format(summaryLoc, vector, core, lower, upper);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0055", CyStsMsgFormat.SUMMARY, summaryID);
            // DEFAULT type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0055", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Interrupt is outside valid range for device.</summary>
        /// <remarks>
        /// Summary: "Vector \"{0}\" for {1} core out of range. Vector must be between {2} and {3}."<para/>
        /// Description: "\r\n      The vector specified in not within the valid range for the core. Change the vector.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg VectorOutOfRange(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, int vector, string core, int lower, int upper)
        {
            // Alias for M0055.
            return M0055(set, projectID, agent, locs, vector, core, lower, upper);
        }

        /// <summary>Error in fixed placement of component.</summary>
        /// <remarks>
        /// Summary: "Error in fixed placement for {0}: {1}"<para/>
        /// Description: "The placement directive could not be applied. Change or remove the placement directive to resolve the error."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0056(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgAppName, string fixedCell, string details)
        {
            // Fixed placement error notice.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Error in fixed placement for {0}: {1}";
            // Named description because the parameter details already uses that name in this
            // method.
            const string description = @"The placement directive could not be applied. Change or remove the placement directive to resolve the error.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0056", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0056", description);
            // details is the caller's text for {1}, placed after the cell name.
            string summaryID = string.Format(summaryLoc, fixedCell, details);
            CyDocLoc docLoc;
            // ALL format with the application name.
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0056", CyStsMsgFormat.ALL, summaryID, msgAppName);
            // DEFAULT type. M0058 is the WARNING variant with the same layout.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0056", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Error in fixed placement of component.</summary>
        /// <remarks>
        /// Summary: "Error in fixed placement for {0}: {1}"<para/>
        /// Description: "The placement directive could not be applied. Change or remove the placement directive to resolve the error."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg PlacerDirectiveError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgAppName, string fixedCell, string details)
        {
            // Alias for M0056.
            return M0056(set, projectID, agent, locs, msgAppName, fixedCell, details);
        }

        /// <summary>Placement verification failed.</summary>
        /// <remarks>
        /// Summary: "Placement verification failed for {0}: {1}"<para/>
        /// Description: "An internal error occurred in the placer."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0057(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgAppName, string fixedCell, string details)
        {
            // Placement verification notice, with the same layout as M0056.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Placement verification failed for {0}: {1}";
            // Named description to avoid clashing with the parameter details.
            const string description = @"An internal error occurred in the placer.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0057", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0057", description);
            // Two arguments: the cell, then the caller's details.
            string summaryID = string.Format(summaryLoc, fixedCell, details);
            CyDocLoc docLoc;
            // ALL format with the application name.
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0057", CyStsMsgFormat.ALL, summaryID, msgAppName);
            // DEFAULT type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0057", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT);
        }

        /// <summary>Placement verification failed.</summary>
        /// <remarks>
        /// Summary: "Placement verification failed for {0}: {1}"<para/>
        /// Description: "An internal error occurred in the placer."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg PlacerVerificationError(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgAppName, string fixedCell, string details)
        {
            // Alias for M0057.
            return M0057(set, projectID, agent, locs, msgAppName, fixedCell, details);
        }

        /// <summary>Warning in fixed placement of component.</summary>
        /// <remarks>
        /// Summary: "Warning in fixed placement for {0}: {1}"<para/>
        /// Description: "The placement directive could not be applied. Change or remove the placement directive."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0058(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgAppName, string fixedCell, string details)
        {
            // Warning form of M0056. Only the summary prefix, the description and the type differ.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Warning in fixed placement for {0}: {1}";
            // Named description to avoid clashing with the parameter details.
            const string description = @"The placement directive could not be applied. Change or remove the placement directive.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0058", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0058", description);
            // Two arguments: the cell, then the details.
            string summaryID = string.Format(summaryLoc, fixedCell, details);
            CyDocLoc docLoc;
            // ALL format with the application name.
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0058", CyStsMsgFormat.ALL, summaryID, msgAppName);
            // WARNING type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0058", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.WARNING);
        }

        /// <summary>Warning in fixed placement of component.</summary>
        /// <remarks>
        /// Summary: "Warning in fixed placement for {0}: {1}"<para/>
        /// Description: "The placement directive could not be applied. Change or remove the placement directive."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg PlacerDirectiveWarning(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msgAppName, string fixedCell, string details)
        {
            // Alias for M0058.
            return M0058(set, projectID, agent, locs, msgAppName, fixedCell, details);
        }

        /// <summary>General placement failure.</summary>
        /// <remarks>
        /// Summary: "FFB and IO placement failed: {0}"<para/>
        /// Description: "The FFB and IO placer did not find any valid placements for the design."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0059(CyStsMsgMgr msgMgr, string msgAppName, string details)
        {
            // Dialog form of a placement failure, not a notice.
            const string summary = @"FFB and IO placement failed: {0}";
            // Named description because details is a parameter.
            const string description = @"The FFB and IO placer did not find any valid placements for the design.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0059", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0059", description);
            // One argument, the caller's details.
            string summaryID = string.Format(summaryLoc, details);
            CyDocLoc docLoc;
            // ALL format with the application name.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0059",
                                               CyStsMsgFormat.ALL, summaryID, msgAppName);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0059", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>General placement failure.</summary>
        /// <remarks>
        /// Summary: "FFB and IO placement failed: {0}"<para/>
        /// Description: "The FFB and IO placer did not find any valid placements for the design."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult PlacerFailed(CyStsMsgMgr msgMgr, string msgAppName, string details)
        {
            // Alias for M0059.
            return M0059(msgMgr, msgAppName, details);
        }

        /// <summary>A pin assignment error.</summary>
        /// <remarks>
        /// Summary: "Pin Error: {0}"<para/>
        /// Description: "A pin assignment is currently in an error state."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0060(CyStsMsgMgr msgMgr, string msgAppName, string details)
        {
            // Dialog form of a pin error. Unlike M0006, the text is not wrapped in parentheses.
            const string summary = @"Pin Error: {0}";
            // Named description because details is a parameter.
            const string description = @"A pin assignment is currently in an error state.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0060", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0060", description);
            // Example: details "P1[0] conflict" gives "Pin Error: P1[0] conflict".
            string summaryID = string.Format(summaryLoc, details);
            CyDocLoc docLoc;
            // ALL format with the application name.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0060",
                                               CyStsMsgFormat.ALL, summaryID, msgAppName);
            // OK-only dialog.
            return msgMgr.ShowMsg("fit", "M0060", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.DEFAULT,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>A pin assignment error.</summary>
        /// <remarks>
        /// Summary: "Pin Error: {0}"<para/>
        /// Description: "A pin assignment is currently in an error state."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult PinErrorMsg(CyStsMsgMgr msgMgr, string msgAppName, string details)
        {
            // Alias for M0060. The notice form is PinError, which forwards to M0006.
            return M0060(msgMgr, msgAppName, details);
        }

        /// <summary>There was a change to the design-wide System resource model.</summary>
        /// <remarks>
        /// Summary: "New entries were added to the System Editor in the Design Wide Resource (.cydwr) file."<para/>
        /// Description: "Save the [project].cydwr file to preserve this update."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0061(CyStsMsgMgr msgMgr)
        {
            // Informational dialog: new entries were added to the System Editor.
            const string summary = @"New entries were added to the System Editor in the Design Wide Resource (.cydwr) file.";
            const string details = @"Save the [project].cydwr file to preserve this update.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0061", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0061", details);
            // Zero-argument format. "[project]" in the description is literal text.
            string summaryID = string.Format(summaryLoc);
            CyDocLoc docLoc;
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0061",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // MODIFIED type with OK, as in M0025.
            return msgMgr.ShowMsg("fit", "M0061", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.MODIFIED,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>There was a change to the design-wide System resource model.</summary>
        /// <remarks>
        /// Summary: "New entries were added to the System Editor in the Design Wide Resource (.cydwr) file."<para/>
        /// Description: "Save the [project].cydwr file to preserve this update."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult SystemModelChanged(CyStsMsgMgr msgMgr)
        {
            // Alias for M0061.
            return M0061(msgMgr);
        }

        /// <summary>Warning that an isr is not mapped to a core.</summary>
        /// <remarks>
        /// Summary: "Interrupt \"{0}\" is currently not mapped to a core on the device."<para/>
        /// Description: "\r\n      The specified interrupt has not been configured to trigger on a core.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0062(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string isr)
        {
            // Notice for an interrupt mapped to no core. It is the counterpart of M0052.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Interrupt ""{0}"" is currently not mapped to a core on the device.";
            const string details = @"
      The specified interrupt has not been configured to trigger on a core.
    ";
            // Multi-line verbatim description, kept with its whitespace.
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0062", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0062", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, isr);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0062", CyStsMsgFormat.SUMMARY, summaryID);
            // QUESTION type, the same as M0052.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0062", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.QUESTION);
        }

        /// <summary>Warning that an isr is not mapped to a core.</summary>
        /// <remarks>
        /// Summary: "Interrupt \"{0}\" is currently not mapped to a core on the device."<para/>
        /// Description: "\r\n      The specified interrupt has not been configured to trigger on a core.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg IsrNotMappedToACore(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string isr)
        {
            // Alias for M0062.
            return M0062(set, projectID, agent, locs, isr);
        }

        /// <summary>Old PDL drivers.</summary>
        /// <remarks>
        /// Summary: "The given PDL path '{0}' contains a version of PDL not compatible with he selected device."<para/>
        /// Description: "The given PDL version is not valid. Check the Peripheral Driver Library Path setting in the project's Properties Dialog."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0063(CyStsMsgMgr msgMgr, string pdlPath)
        {
            // The PDL path appears in single quotes.
            const string summary = @"The given PDL path '{0}' contains a version of PDL not compatible with he selected device.";
            const string details = @"The given PDL version is not valid. Check the Peripheral Driver Library Path setting in the project's Properties Dialog.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0063", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0063", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, pdlPath);
            CyDocLoc docLoc;
            // SUMMARY format.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0063",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // WARNING type with OK.
            return msgMgr.ShowMsg("fit", "M0063", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.WARNING,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Old PDL drivers.</summary>
        /// <remarks>
        /// Summary: "The given PDL path '{0}' contains a version of PDL not compatible with he selected device."<para/>
        /// Description: "The given PDL version is not valid. Check the Peripheral Driver Library Path setting in the project's Properties Dialog."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult InvalidPdlVersion(CyStsMsgMgr msgMgr, string pdlPath)
        {
            // Alias for M0063.
            return M0063(msgMgr, pdlPath);
        }

        /// <summary>Couldn't figure out pdl version.</summary>
        /// <remarks>
        /// Summary: "Unable to determine the version of PDL in the path '{0}'."<para/>
        /// Description: "The PDL version is unknown: {1}"<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult M0064(CyStsMsgMgr msgMgr, string pdlPath, string reason)
        {
            // The summary uses only {0}, the path.
            const string summary = @"Unable to determine the version of PDL in the path '{0}'.";
            // {1} appears only in this description, which is passed to the lookup without being
            // formatted.
            const string details = @"The PDL version is unknown: {1}";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0064", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0064", details);
            // reason is given as a second argument. The summary template has no {1}, so
            // string.Format ignores the extra argument.
            string summaryID = string.Format(summaryLoc, pdlPath, reason);
            CyDocLoc docLoc;
            // SUMMARY format.
            string logMsg = msgMgr.CyFormatMsg(out docLoc, "fit", "M0064",
                                               CyStsMsgFormat.SUMMARY, summaryID);
            // WARNING type with OK.
            return msgMgr.ShowMsg("fit", "M0064", logMsg, summaryID,
                                  detailsLoc, null,
                                  CyStsMsgLevel.NORMAL, CyStsMsgType.WARNING,
                                  CyStsMsgResult.OK, docLoc, null,
                                  null, null, null, null);
        }

        /// <summary>Couldn't figure out pdl version.</summary>
        /// <remarks>
        /// Summary: "Unable to determine the version of PDL in the path '{0}'."<para/>
        /// Description: "The PDL version is unknown: {1}"<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsgDisp.CyDialogResult UnknownPdlVersion(CyStsMsgMgr msgMgr, string pdlPath, string reason)
        {
            // Alias for M0064.
            return M0064(msgMgr, pdlPath, reason);
        }

        /// <summary>Interrupt is outside of deep sleep range.</summary>
        /// <remarks>
        /// Summary: "Interrupt \"{0}\" is mapped to vector {1} of {2}, which does not operate in deep sleep. The interrupt should be assigned to a vector from {3} to {4}."<para/>
        /// Description: "\r\n      The interrupt requires deep sleep functionality but is assigned to a vector that does not wake the processor from deep sleep. Assign a different vector.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0065(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string isr, int vector, string core, int range1, int range2)
        {
            // Deep sleep vector notice. The suggested range comes from the caller.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // Example: isr "isr_1", vector 20, core "core0", range 0 to 7 give: …mapped to vector
            // 20 of core0, which does not operate in deep sleep. The interrupt should be assigned
            // to a vector from 0 to 7.
            const string summary = @"Interrupt ""{0}"" is mapped to vector {1} of {2}, which does not operate in deep sleep. The interrupt should be assigned to a vector from {3} to {4}.";
            const string details = @"
      The interrupt requires deep sleep functionality but is assigned to a vector that does not wake the processor from deep sleep. Assign a different vector.
    ";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0065", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0065", details);
            // Five arguments for {0} to {4}, in the order isr, vector, core, range1, range2.
            string summaryID = string.Format(summaryLoc, isr, vector, core, range1, range2);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0065", CyStsMsgFormat.SUMMARY, summaryID);
            // WARNING type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0065", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.WARNING);
        }

        /// <summary>Interrupt is outside of deep sleep range.</summary>
        /// <remarks>
        /// Summary: "Interrupt \"{0}\" is mapped to vector {1} of {2}, which does not operate in deep sleep. The interrupt should be assigned to a vector from {3} to {4}."<para/>
        /// Description: "\r\n      The interrupt requires deep sleep functionality but is assigned to a vector that does not wake the processor from deep sleep. Assign a different vector.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg IsrNoDeepSleep(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string isr, int vector, string core, int range1, int range2)
        {
            // Alias for M0065.
            return M0065(set, projectID, agent, locs, isr, vector, core, range1, range2);
        }

        /// <summary>Interrupt assigned to non deep sleep vector.</summary>
        /// <remarks>
        /// Summary: "Interrupt \"{0}\" is assigned to interrupt number {1}, which does not operate in deep sleep."<para/>
        /// Description: "\r\n      The interrupt component is configured for deepsleep capability, but either the selected source does not support deep sleep operation, or all deep sleep interrupt vectors are in use.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0066(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string isr, int vector)
        {
            // Deep sleep notice for an interrupt number, without core or range.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Interrupt ""{0}"" is assigned to interrupt number {1}, which does not operate in deep sleep.";
            const string details = @"
      The interrupt component is configured for deepsleep capability, but either the selected source does not support deep sleep operation, or all deep sleep interrupt vectors are in use.
    ";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0066", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0066", details);
            // Example: isr "isr_2", vector 12 give: Interrupt "isr_2" is assigned to interrupt
            // number 12, which does not operate in deep sleep.
            string summaryID = string.Format(summaryLoc, isr, vector);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0066", CyStsMsgFormat.SUMMARY, summaryID);
            // WARNING type.
            return msgMgr.ShowNotice(set, projectID, "fit", "M0066", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.WARNING);
        }

        /// <summary>Interrupt assigned to non deep sleep vector.</summary>
        /// <remarks>
        /// Summary: "Interrupt \"{0}\" is assigned to interrupt number {1}, which does not operate in deep sleep."<para/>
        /// Description: "\r\n      The interrupt component is configured for deepsleep capability, but either the selected source does not support deep sleep operation, or all deep sleep interrupt vectors are in use.\r\n    "<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg IsrNumberNoDeepSleep(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string isr, int vector)
        {
            // Alias for M0066.
            return M0066(set, projectID, agent, locs, isr, vector);
        }

        /// <summary>Clock Information.</summary>
        /// <remarks>
        /// Summary: "Clock Information: ({0})."<para/>
        /// Description: "A clock has additional information associated with it."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg M0067(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string infoMessage)
        {
            // Clock information notice, with the same layout as M0031 and M0032.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            const string summary = @"Clock Information: ({0}).";
            const string details = @"A clock has additional information associated with it.";
            string summaryLoc = msgMgr.GetLocalizedSummary("fit", "M0067", summary);
            string detailsLoc = msgMgr.GetLocalizedDesc("fit", "M0067", details);
            // One argument for {0}.
            string summaryID = string.Format(summaryLoc, infoMessage);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "fit", "M0067", CyStsMsgFormat.SUMMARY, summaryID);
            // QUESTION type for information, alongside M0031 (DEFAULT) and M0032 (WARNING).
            return msgMgr.ShowNotice(set, projectID, "fit", "M0067", summaryID, detailsLoc, locs,
                                     agent, CyStsMsgLevel.NORMAL, CyStsMsgType.QUESTION);
        }

        /// <summary>Clock Information.</summary>
        /// <remarks>
        /// Summary: "Clock Information: ({0})."<para/>
        /// Description: "A clock has additional information associated with it."<para/>
        /// Drilldown: ""<para/>
        /// Suggestions: ""<para/>
        /// </remarks>
        public static CyStsMsg ClockInfo(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string infoMessage)
        {
            // Alias for M0067.
            return M0067(set, projectID, agent, locs, infoMessage);
        }
    }
    #endregion FitCodes
}
