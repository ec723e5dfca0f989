namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer {
using NorleNo.Common.Base;
using System.Windows.Forms;

/// <summary>
/// Each message id has one method, M followed by four digits, that builds and shows the message. A
/// plain-named shortcut after it forwards the same arguments unchanged. The string "sta" is the
/// message group passed to every lookup, so the id and the group together select the localized
/// text.
/// </summary>
public static class sta
    // message structures
    {
        // sub message: M0000
        // Found a combinational cycle: {0}
        public static CyStsMsgDisp.CyDialogResult M0000(CyStsMsgMgr msgMgr, string msgAppName, string path)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "Found a combinational cycle: {0}";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The static timing analyzer found a cycle in the combinational logic. Check the design for errors. A combinational cycle may indicate a latch in the design. Latches may be the result of combinational cycles in the schematic or failure to assign a variable in all cases in a combinational Verilog \"always\" block. The device does not have configurable latches, so latches in the design are synthesized as combinational macrocell cycles. Macrocell-based latches do not have guaranteed timing characteristics.";

            // The localized summary is looked up with the English text as the fallback argument.
            // Its placeholders must match the arguments given to string.Format below. A localized
            // format that uses an index above {0} makes string.Format throw a FormatException.
            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0000", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0000", descriptionFormat);

            // The summary is formatted here, before CyFormatMsg, because CyFormatMsg and ShowMsg
            // both take the finished text. A null path is formatted as an empty string rather than
            // throwing. For example, path "a->b->a" gives "Found a combinational cycle: a->b->a".
            string customSummary = string.Format(localSummary, path);

            CyDocLoc docLoc;
            // CyFormatMsg fills docLoc through its out parameter, so it must run before ShowMsg,
            // which reads docLoc. DescOnly pairs with msgAppName here. The source-file overloads
            // further down use SrcFileDesc with msgSrcFile instead.
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0000", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            // The shown level, type and result are fixed per message. This one is a Normal-level
            // Warning with an OK result, and the dialog result from ShowMsg is returned unchanged
            // to the caller.
            return msgMgr.ShowMsg(
                "sta",
                "M0000",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: CombinationalCycle
        public static CyStsMsgDisp.CyDialogResult CombinationalCycle(CyStsMsgMgr msgMgr, string msgAppName, string path)
        {
            // This only forwards to M0000, so any change to the message belongs there.
            return M0000(msgMgr, msgAppName, path);
        }

        // sub message: M0002
        // Found a routing cycle at \"{0}\" in route \"{1}\"
        public static CyStsMsgDisp.CyDialogResult M0002(CyStsMsgMgr msgMgr, string msgAppName, string location, string signal)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "Found a routing cycle at \"{0}\" in route \"{1}\".";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The static timing analyzer found a cycle in a route. This is most likely caused by an internal error in the router. A routing cycle may indicate a latch in the design.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0002", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0002", descriptionFormat);

            // The location fills {0} and the signal fills {1}, in the same order as the
            // parameters. Swapping the arguments would swap the quoted names in the shown text.
            string customSummary = string.Format(localSummary, location, signal);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0002", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            return msgMgr.ShowMsg(
                "sta",
                "M0002",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: RoutingCycle
        public static CyStsMsgDisp.CyDialogResult RoutingCycle(CyStsMsgMgr msgMgr, string msgAppName, string location, string signal)
        {
            return M0002(msgMgr, msgAppName, location, signal);
        }
        
        // sub message: M0003
        // The unbuffered fanout of \"{0}\" from \"{1}\" is {2}. The model only allows fanouts up to {3}. The model may underestimate the delay.
        public static CyStsMsgDisp.CyDialogResult M0003(CyStsMsgMgr msgMgr, string msgAppName, string signal, string buffer, int fanout, int maxFanout)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "The unbuffered fanout of \"{0}\" from \"{1}\" is {2}. The model only allows fanouts up to {3}. The model may underestimate the delay.";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The delay model is unsuitable for the specified signal route. Results might not be accurate. See the report file for detailed fanout information.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0003", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0003", descriptionFormat);

            // The integer fanout and maxFanout are formatted with the current culture, since no
            // format provider is given. For example, fanout 12 with maxFanout 8 reads "... is 12.
            // The model only allows fanouts up to 8."
            string customSummary = string.Format(localSummary, signal, buffer, fanout, maxFanout);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0003", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            // Every overload builds its message the same way: it fetches the localized text,
            // formats the summary, calls CyFormatMsg, then calls ShowMsg. This overload still
            // shows a Warning even though the fanout exceeds the model limit.
            return msgMgr.ShowMsg(
                "sta",
                "M0003",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: RouteTooMuchFanout
        public static CyStsMsgDisp.CyDialogResult RouteTooMuchFanout(CyStsMsgMgr msgMgr, string msgAppName, string signal, string buffer, int fanout, int maxFanout)
        {
            return M0003(msgMgr, msgAppName, signal, buffer, fanout, maxFanout);
        }

        // sub message: M0004
        // Unable to find setup time for \"{0}\" because clock at \"{1}\" is undefined.
        public static CyStsMsgDisp.CyDialogResult M0004(CyStsMsgMgr msgMgr, string msgAppName, string port, string clock)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "Unable to find setup time for \"{0}\" because clock at \"{1}\" is undefined.";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The static timing analyzer requires a clock to be connected.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0004", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0004", descriptionFormat);

            string customSummary = string.Format(localSummary, port, clock);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0004", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            return msgMgr.ShowMsg(
                "sta",
                "M0004",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: UnconnectedClock
        public static CyStsMsgDisp.CyDialogResult UnconnectedClock(CyStsMsgMgr msgMgr, string msgAppName, string port, string clock)
        {
            return M0004(msgMgr, msgAppName, port, clock);
        }
        
        // sub message: M0005
        // Error reading timing parameter file \"{0}\": {1}.
        public static CyStsMsgDisp.CyDialogResult M0005(CyStsMsgMgr msgMgr, string msgAppName, string filename, string details)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "Error reading timing parameter file \"{0}\": {1}.";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "An error occurred while reading the timing parameter file.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0005", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0005", descriptionFormat);

            // The filename fills {0} and the details fill {1}. A final period is added after the
            // details by the format itself, so details that already end in a period will show two.
            string customSummary = string.Format(localSummary, filename, details);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0005", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            // This is one of only two messages here shown as CyStsMsgType.Error. A failure to read
            // the parameter file is reported as an error, whereas the related M0009 reports file
            // problems as a warning.
            return msgMgr.ShowMsg(
                "sta",
                "M0005",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Error,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: ParamFileErr
        public static CyStsMsgDisp.CyDialogResult ParamFileErr(CyStsMsgMgr msgMgr, string msgAppName, string filename, string details)
        {
            return M0005(msgMgr, msgAppName, filename, details);
        }
        
        // sub message: M0006
        // Unsupported datapath configuration for {0}: {1}.
        public static CyStsMsgDisp.CyDialogResult M0006(CyStsMsgMgr msgMgr, string msgAppName, string component, string details)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "Unsupported datapath configuration for {0}: {1}.";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The configuration of the datapath is not supported by the static timing analyzer. Results might not be accurate.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0006", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0006", descriptionFormat);

            string customSummary = string.Format(localSummary, component, details);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0006", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            return msgMgr.ShowMsg(
                "sta",
                "M0006",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: UnsupportedDpConfig
        public static CyStsMsgDisp.CyDialogResult UnsupportedDpConfig(CyStsMsgMgr msgMgr, string msgAppName, string component, string details)
        {
            return M0006(msgMgr, msgAppName, component, details);
        }

        // sub message: M0007_deprecated
        // No delay information available in DSI map for block \"{0}\" pin \"{1}\".
        public static CyStsMsgDisp.CyDialogResult M0007_deprecated(CyStsMsgMgr msgMgr, string msgAppName, string block, string pin)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "No delay information available in DSI map for block \"{0}\" pin \"{1}\".";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The static timing analyzer could not find timing information for the block. Results might not be accurate.";

            // The lookup keys are "M0007", not the method name M0007_deprecated. The localized
            // text and the shown id therefore stay under M0007.
            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0007", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0007", descriptionFormat);

            string customSummary = string.Format(localSummary, block, pin);

            CyDocLoc docLoc;
            // The same "M0007" key is used here as in the lookups above, so that CyFormatMsg and
            // ShowMsg refer to the same entry.
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0007", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            return msgMgr.ShowMsg(
                "sta",
                "M0007",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: DsiInfoNotFound_deprecated
        public static CyStsMsgDisp.CyDialogResult DsiInfoNotFound_deprecated(CyStsMsgMgr msgMgr, string msgAppName, string block, string pin)
        {
            // This forwards to M0007_deprecated and keeps its block-then-pin argument order.
            return M0007_deprecated(msgMgr, msgAppName, block, pin);
        }
        
        // sub message: M0008
        // Route \"{0}\" contains {1} switches between buffers \"{2}\" and \"{3}\". The model only allows up to {4} switches. The model may underestimate the delay.
        public static CyStsMsgDisp.CyDialogResult M0008(CyStsMsgMgr msgMgr, string msgAppName, string signal, int numSwitches, string buffer1, string buffer2, int maxSwitches)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "Route \"{0}\" contains {1} switches between buffers \"{2}\" and \"{3}\". The model only allows up to {4} switches. The model may underestimate the delay.";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The delay model is unsuitable for the specified signal route. Results might not be accurate.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0008", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0008", descriptionFormat);

            // There are five arguments in format order: signal {0}, numSwitches {1}, buffer1 {2},
            // buffer2 {3}, maxSwitches {4}. The two integers are not adjacent in the parameter
            // list, so reordering parameters must keep this mapping. For example, 9 switches with
            // a limit of 6 reads "contains 9 switches ... up to 6 switches".
            string customSummary = string.Format(localSummary, signal, numSwitches, buffer1, buffer2, maxSwitches);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0008", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            return msgMgr.ShowMsg(
                "sta",
                "M0008",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: RouteTooManySwitches
        public static CyStsMsgDisp.CyDialogResult RouteTooManySwitches(CyStsMsgMgr msgMgr, string msgAppName, string signal, int numSwitches, string buffer1, string buffer2, int maxSwitches)
        {
            return M0008(msgMgr, msgAppName, signal, numSwitches, buffer1, buffer2, maxSwitches);
        }
        
        // sub message: M0009
        // Warning: Problem found in timing parameter file: {0}.
        public static CyStsMsgDisp.CyDialogResult M0009(CyStsMsgMgr msgMgr, string msgAppName, string details)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "Warning: Problem found in timing parameter file: {0}.";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The static timing analyzer encountered a problem while reading the timing parameter file. Results might not be accurate.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0009", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0009", descriptionFormat);

            // The details are inserted as a format argument. Any braces they contain are copied as
            // text and are not parsed as placeholders.
            string customSummary = string.Format(localSummary, details);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0009", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            return msgMgr.ShowMsg(
                "sta",
                "M0009",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: ParamFileWarn
        public static CyStsMsgDisp.CyDialogResult ParamFileWarn(CyStsMsgMgr msgMgr, string msgAppName, string details)
        {
            return M0009(msgMgr, msgAppName, details);
        }

        // sub message: M0010
        // The skew from clock \"{0}\" at \"{1}\" to clock \"{2}\" at \"{3}\" is {4}. The skew is too large for a clock with period {5}.
        public static CyStsMsgDisp.CyDialogResult M0010(CyStsMsgMgr msgMgr, string msgAppName, string clock1, string reg1, string clock2, string reg2, string skew, string period)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "The skew from clock \"{0}\" at \"{1}\" to clock \"{2}\" at \"{3}\" is {4}. The skew is too large for a clock with period {5}.";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The clock skew must be less than the clock period. If the clock is inverted, the skew must be less than half of the clock period.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0010", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0010", descriptionFormat);

            // skew and period arrive as already formatted strings, so units and precision are
            // chosen by the caller. For example, skew "12.5 ns" and period "10 ns" read "... is
            // 12.5 ns. The skew is too large for a clock with period 10 ns."
            string customSummary = string.Format(localSummary, clock1, reg1, clock2, reg2, skew, period);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0010", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            return msgMgr.ShowMsg(
                "sta",
                "M0010",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: SkewTooLarge
        public static CyStsMsgDisp.CyDialogResult SkewTooLarge(CyStsMsgMgr msgMgr, string msgAppName, string clock1, string reg1, string clock2, string reg2, string skew, string period)
        {
            return M0010(msgMgr, msgAppName, clock1, reg1, clock2, reg2, skew, period);
        }

        // sub message: M0011
        // Clock \"{0}\" at \"{1}\" is asynchronous to clock \"{2}\" at \"{3}\".
        public static CyStsMsgDisp.CyDialogResult M0011(CyStsMsgMgr msgMgr, string msgAppName, string clock1, string reg1, string clock2, string reg2)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "Clock \"{0}\" at \"{1}\" is asynchronous to clock \"{2}\" at \"{3}\".";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The static timing analyzer could not detect the relationship between the clocks. To cross clock domains safely, use a synchronizer.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0011", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0011", descriptionFormat);

            // This message takes clock1/reg1 as the source and clock2/reg2 as the destination,
            // mapped to {0} through {3}. The order is the same as in M0010 and M0012.
            string customSummary = string.Format(localSummary, clock1, reg1, clock2, reg2);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0011", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            return msgMgr.ShowMsg(
                "sta",
                "M0011",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: AsyncClocks
        public static CyStsMsgDisp.CyDialogResult AsyncClocks(CyStsMsgMgr msgMgr, string msgAppName, string clock1, string reg1, string clock2, string reg2)
        {
            return M0011(msgMgr, msgAppName, clock1, reg1, clock2, reg2);
        }

        // sub message: M0012
        // Setup time violation from clock \"{0}\" at \"{1}\" to clock \"{2}\" at \"{3}\".
        public static CyStsMsgDisp.CyDialogResult M0012(CyStsMsgMgr msgMgr, string msgAppName, string clock1, string reg1, string clock2, string reg2)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "Setup time violation from clock \"{0}\" at \"{1}\" to clock \"{2}\" at \"{3}\".";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "Ensure that the delay of the path is less than the clock period.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0012", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0012", descriptionFormat);

            // The argument mapping is the same as in M0011. Only the id and the description
            // differ, and the type is still a Warning.
            string customSummary = string.Format(localSummary, clock1, reg1, clock2, reg2);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0012", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            return msgMgr.ShowMsg(
                "sta",
                "M0012",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: SetupViolation
        public static CyStsMsgDisp.CyDialogResult SetupViolation(CyStsMsgMgr msgMgr, string msgAppName, string clock1, string reg1, string clock2, string reg2)
        {
            return M0012(msgMgr, msgAppName, clock1, reg1, clock2, reg2);
        }

        // sub message: M0013
        // Found PI output \"{0}\" in route \"{1}\"
        public static CyStsMsgDisp.CyDialogResult M0013(CyStsMsgMgr msgMgr, string msgAppName, string jack, string signal)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "Found PI output \"{0}\" in route \"{1}\".";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The static timing analyzer found an unexpected buffer output in a route. This may be caused by an internal error in the router or static timing analyzer.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0013", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0013", descriptionFormat);

            // jack fills {0} and signal fills {1}. The shortcut RouteFoundPIOutput passes them in
            // the same order.
            string customSummary = string.Format(localSummary, jack, signal);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0013", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            return msgMgr.ShowMsg(
                "sta",
                "M0013",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: RouteFoundPIOutput
        public static CyStsMsgDisp.CyDialogResult RouteFoundPIOutput(CyStsMsgMgr msgMgr, string msgAppName, string jack, string signal)
        {
            return M0013(msgMgr, msgAppName, jack, signal);
        }

        // sub message: M0014
        // Unexpected buffer input \"{0}\" in route \"{1}\"
        public static CyStsMsgDisp.CyDialogResult M0014(CyStsMsgMgr msgMgr, string msgAppName, string jack, string signal)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "Unexpected buffer input \"{0}\" in route \"{1}\"";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The static timing analyzer found an unexpected buffer input in a route. This may be caused by an internal error in the static timing analyzer.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0014", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0014", descriptionFormat);

            // The same jack-then-signal order applies as in M0013 and M0015.
            string customSummary = string.Format(localSummary, jack, signal);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0014", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            return msgMgr.ShowMsg(
                "sta",
                "M0014",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: RouteFoundInput
        public static CyStsMsgDisp.CyDialogResult RouteFoundInput(CyStsMsgMgr msgMgr, string msgAppName, string jack, string signal)
        {
            return M0014(msgMgr, msgAppName, jack, signal);
        }

        // sub message: M0015
        // Unexpected output jack \"{0}\" in route \"{1}\".
        public static CyStsMsgDisp.CyDialogResult M0015(CyStsMsgMgr msgMgr, string msgAppName, string jack, string signal)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "Unexpected output jack \"{0}\" in route \"{1}\".";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The static timing analyzer found an unexpected buffer output in a route. This may be caused by an internal error in the static timing analyzer.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0015", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0015", descriptionFormat);

            // The argument layout is identical to M0013 and M0014. Only the id and the fallback
            // description set this message apart.
            string customSummary = string.Format(localSummary, jack, signal);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0015", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            return msgMgr.ShowMsg(
                "sta",
                "M0015",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: RouteFoundOutput
        public static CyStsMsgDisp.CyDialogResult RouteFoundOutput(CyStsMsgMgr msgMgr, string msgAppName, string jack, string signal)
        {
            return M0015(msgMgr, msgAppName, jack, signal);
        }

        // sub message: M0016
        // Signal \"{0}\" does not have a source.
        public static CyStsMsgDisp.CyDialogResult M0016(CyStsMsgMgr msgMgr, string msgAppName, string signal)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "Signal \"{0}\" does not have a source.";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The static timing analyzer found a signal that has no source. This may be caused by an internal error in the static timing analyzer or a signal that is not intended for static timing analysis.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0016", summaryFormat);
            // The localized description is passed to ShowMsg separately from desc. A translation
            // can therefore replace the fallback text without changing the formatted summary.
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0016", descriptionFormat);

            // There is a single placeholder, so a localized format must use only {0}.
            string customSummary = string.Format(localSummary, signal);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0016", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            return msgMgr.ShowMsg(
                "sta",
                "M0016",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: SignalNoSource
        public static CyStsMsgDisp.CyDialogResult SignalNoSource(CyStsMsgMgr msgMgr, string msgAppName, string signal)
        {
            return M0016(msgMgr, msgAppName, signal);
        }

        // sub message: M0017
        // {0}
        public static CyStsMsgDisp.CyDialogResult M0017(CyStsMsgMgr msgMgr, string msgAppName, string message)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "{0}";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "An internal error occurred in the static timing analyzer.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0017", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0017", descriptionFormat);

            // The summary format is only "{0}", so the whole summary is the caller's message.
            // Because the message is an argument rather than the format, braces inside it are
            // shown as written and never throw.
            string customSummary = string.Format(localSummary, message);

            CyDocLoc docLoc;
            // Unlike M0018 through M0021, this message still uses DescOnly with msgAppName, even
            // though it carries a free-text message.
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0017", CyStsMsgFormat.DescOnly, customSummary, msgAppName);

            return msgMgr.ShowMsg(
                "sta",
                "M0017",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: InternalWarning
        public static CyStsMsgDisp.CyDialogResult InternalWarning(CyStsMsgMgr msgMgr, string msgAppName, string message)
        {
            return M0017(msgMgr, msgAppName, message);
        }

        // sub message: M0018
        // {0}
        public static CyStsMsgDisp.CyDialogResult M0018(CyStsMsgMgr msgMgr, string msgSrcFile, string message)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "{0}";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The static timing analyzer reported an error. See the error message for details.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0018", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0018", descriptionFormat);

            // The message is an argument, not the format string, so text containing "{" or "}" is
            // shown literally.
            string customSummary = string.Format(localSummary, message);

            CyDocLoc docLoc;
            // SrcFileDesc is paired with msgSrcFile here, where the earlier messages pass
            // msgAppName with DescOnly. That changes what CyFormatMsg puts into desc and docLoc.
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0018", CyStsMsgFormat.SrcFileDesc, customSummary, msgSrcFile);

            // This is shown as an Error, and it is the only free-text message with that type.
            // M0019 and M0021 are Warnings, and M0020 is Inform.
            return msgMgr.ShowMsg(
                "sta",
                "M0018",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Error,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: ExternalError
        public static CyStsMsgDisp.CyDialogResult ExternalError(CyStsMsgMgr msgMgr, string msgSrcFile, string message)
        {
            // This forwards msgSrcFile, not an application name, to M0018.
            return M0018(msgMgr, msgSrcFile, message);
        }

        // sub message: M0019
        // {0}
        public static CyStsMsgDisp.CyDialogResult M0019(CyStsMsgMgr msgMgr, string msgSrcFile, string message)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "{0}";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The static timing analyzer reported a warning. See the warning message for details. Additional information may be available in the timing report file.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0019", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0019", descriptionFormat);

            // The summary is the caller's message verbatim. Additional detail is referred to the
            // timing report file only by the description.
            string customSummary = string.Format(localSummary, message);

            CyDocLoc docLoc;
            // SrcFileDesc is used with the source file name, in the same way as M0018.
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0019", CyStsMsgFormat.SrcFileDesc, customSummary, msgSrcFile);

            return msgMgr.ShowMsg(
                "sta",
                "M0019",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: ExternalWarning
        public static CyStsMsgDisp.CyDialogResult ExternalWarning(CyStsMsgMgr msgMgr, string msgSrcFile, string message)
        {
            return M0019(msgMgr, msgSrcFile, message);
        }

        // sub message: M0020
        // {0}
        public static CyStsMsgDisp.CyDialogResult M0020(CyStsMsgMgr msgMgr, string msgSrcFile, string message)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "{0}";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "The static timing analyzer provided an informational message. See the message for details. Additional information may be available in the timing report file.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0020", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0020", descriptionFormat);

            string customSummary = string.Format(localSummary, message);

            CyDocLoc docLoc;
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0020", CyStsMsgFormat.SrcFileDesc, customSummary, msgSrcFile);

            // This is the only message here with CyStsMsgType.Inform. Every other setting matches
            // M0019.
            return msgMgr.ShowMsg(
                "sta",
                "M0020",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Inform,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: ExternalInfo
        public static CyStsMsgDisp.CyDialogResult ExternalInfo(CyStsMsgMgr msgMgr, string msgSrcFile, string message)
        {
            return M0020(msgMgr, msgSrcFile, message);
        }

        // sub message: M0021
        // {0}
        public static CyStsMsgDisp.CyDialogResult M0021(CyStsMsgMgr msgMgr, string msgSrcFile, string message)
        {
            /* summary format provides the format of the resulting summary in the United States English Culture */
            /* It will be displayed exactly as specified */
            string summaryFormat = "{0}";

            /* description format provides the format of the resulting description in the United States English Culture */
            /* It will be displayed exactly as specified */
            string descriptionFormat = "Consider using a Sync component to transfer signals between asynchronous clock domains. Some examples of asynchronous clock domains include:\r\n- Signals from most fixed-function blocks such as timers and comparators are asynchronous to UDB clocks.\r\n- Routable clocks such as the ILO are asynchronous to global clocks.\r\n- Analog clocks are asynchronous to digital clocks.";

            string localSummary = msgMgr.GetLocalizedSummary("sta", "M0021", summaryFormat);
            string localDescription = msgMgr.GetLocalizedDesc("sta", "M0021", descriptionFormat);

            // The summary is only the caller's text. The guidance on clock domains comes from the
            // description, which is split into lines with "\r\n".
            string customSummary = string.Format(localSummary, message);

            CyDocLoc docLoc;
            // This uses the same SrcFileDesc and msgSrcFile pairing as M0018 through M0020. It
            // differs from M0019 only in its id and description.
            string desc = msgMgr.CyFormatMsg(out docLoc, "sta", "M0021", CyStsMsgFormat.SrcFileDesc, customSummary, msgSrcFile);

            return msgMgr.ShowMsg(
                "sta",
                "M0021",
                desc,
                customSummary,
                localDescription,                
                null,
                CyStsMsgLevel.Normal,
                CyStsMsgType.Warning,
                CyStsMsgResult.OK,
                docLoc,
                null,
                null,
                null,
                null,
                null);
        }
        
        // sub message: ExternalWarning1350
        public static CyStsMsgDisp.CyDialogResult ExternalWarning1350(CyStsMsgMgr msgMgr, string msgSrcFile, string message)
        {
            // This forwards to M0021 with the same source-file and message arguments.
            return M0021(msgMgr, msgSrcFile, message);
        }
    }
}
