/*
 * Builds GDB/MI text commands that insert breakpoints and watchpoints, set conditions and ignore
 * counts, and list breakpoints, then parses each reply with CyGdbResult and hands the outcome to
 * the typed callback along with the client. Insert commands keep the parsed breakpoint in the
 * BreakPoint property of CyGdbBreakCommand. The two Create classes hold a reference to such a
 * command and build their command text from its BreakPoint only when CommandString is read, so the
 * insert reply must be handled first. Parse failures and reported errors go to the same callback,
 * with CyReturnedBreakPoint.DATA_ERROR in place of a breakpoint where one is expected.
 */
using System;

using NorleNo.Common.Debugger;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Base for commands whose reply describes a single breakpoint; subclasses fill BreakPoint in
    /// ParseResult or ReportError, and it stays null until one of them runs.
    /// </summary>
    internal abstract class CyGdbBreakCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedBreakPoint, Tclient>, Tclient>
    {
        private CyReturnedBreakPoint m_bpt;

        protected CyGdbBreakCommand(string str, ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base(str, cb, client)
        { }

        public override CyGdbCommandType CommandType { get { return CyGdbCommandType.BREAK; } }

        /// <summary>
        /// Read by CyGdbBreakConditionCreate and CyGdbBreakCountCreate to build their command text,
        /// so it must be set before those commands are sent.
        /// </summary>
        public CyReturnedBreakPoint BreakPoint
        {
            get { return m_bpt; }
            protected set { m_bpt = value; }
        }
    }

    internal class CyGdbBreakpointCommand<Tclient> : CyGdbBreakCommand<Tclient>
    {
        /// <summary>
        /// The location is the bare function name, passed without quoting.
        /// </summary>
        public CyGdbBreakpointCommand(string func, bool hardware, bool temp, uint hitCount, ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base(CyGdbBreakpointCommand<Tclient>.BuildCommand(func, hardware, temp, hitCount), cb, client)
        { }
        /// <summary>
        /// Joins file and function as file:func and quotes the pair with QuoteData.
        /// </summary>
        public CyGdbBreakpointCommand(string file, string func, bool hardware, bool temp, uint hitCount, ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base(CyGdbBreakpointCommand<Tclient>.BuildCommand(CyGdbCommand.QuoteData(file + ":" + func), hardware, temp, hitCount), cb, client)
        { }
        public CyGdbBreakpointCommand(string file, int line, bool hardware, bool temp, uint hitCount, ReturnedDataReply<CyReturnedBreakPoint,Tclient> cb, Tclient client)
            : base(CyGdbBreakpointCommand<Tclient>.BuildCommand(CyGdbCommand.QuoteData(file + ":" + line), hardware, temp, hitCount), cb, client)
        { }
        /// <summary>
        /// The * prefix marks an address location; for example, addr 4096 becomes *0x1000 in
        /// lowercase hex.
        /// </summary>
        public CyGdbBreakpointCommand(ulong addr, bool hardware, bool temp, uint hitCount, ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base(CyGdbBreakpointCommand<Tclient>.BuildCommand("*0x" + addr.ToString("x"), hardware, temp, hitCount), cb, client)
        { }

        private static string BuildCommand(string loc, bool hardware, bool temp, uint hitCount)
        {
            // Each flag string ends in a space so the parts join directly, with the location last.
            // Example: hardware true, temp false, hitCount 3 and loc main give -break-insert -h -i
            // 3 main; a hitCount of 0 adds no -i option.
            return String.Format("-break-insert {0}{1}{2}{3}",
                                hardware ? "-h " : string.Empty,
                                temp ? "-t " : string.Empty,
                                hitCount > 0 ? String.Format("-i {0} ", hitCount) : string.Empty,
                                loc);
        }

        public override bool ParseResult(string result, System.Collections.Generic.IList<string> cliOutput)
        {
            // Never changed, so this method returns true whether parsing succeeds or fails.
            bool periodic = true;

            // These defaults stay in place for any field that is absent from the reply or not of
            // the expected kind: -1 for number and line, ulong.MaxValue for the address, and empty
            // strings for function and file.
            int number = -1;
            ulong addr = ulong.MaxValue;
            string func = string.Empty;
            string file = string.Empty;
            int line = -1;

            string resKey = "bkpt";
            // With the workaround on, the parser skips extra ,{...} values that follow a result
            // instead of stopping at them.
            CyGdbResult gdbResult = new CyGdbResult() { UseBreakpointResultWorkaround = true };
            var err = gdbResult.Parse(result);
            if (err.IsOk)
            {
                // A reply without a bkpt tuple becomes an error built from the first entry of
                // m_output, with newlines turned into spaces so the message stays on one line.
                if (gdbResult.IsResult(resKey))
                {
                    CyGdbResult bkpt = gdbResult[resKey].Result;
                    if (bkpt.IsInteger("number"))
                        number = bkpt["number"].Integer;
                    if (bkpt.IsHexUlong("addr"))
                        addr = bkpt["addr"].HexUlong;
                    if (bkpt.IsString("func"))
                        func = bkpt["func"].String;
                    // The full path wins over the short file name when both are present.
                    if (bkpt.IsString("fullname"))
                        file = bkpt["fullname"].String;
                    else if (bkpt.IsString("file"))
                        file = bkpt["file"].String;
                    if (bkpt.IsInteger("line"))
                        line = bkpt["line"].Integer;
                }
                else
                    err = new CyErr(m_output[0].Replace('\n', ' '));
            }

            if (err.IsOk)
            {
                BreakPoint = new CyReturnedBreakPoint(file, line, addr, func, number);
                // On success the callback is skipped while the command is part of a chain; on
                // failure ReportError calls it whether chained or not.
                if (Callback != null && !PartOfChain)
                    Callback(err, this.Client, BreakPoint);
            }
            else
                ReportError(err);

            return periodic;
        }

        public override void ReportError(CyErr error)
        {
            // Stores DATA_ERROR so that commands reading BreakPoint afterwards find that value
            // rather than null.
            this.BreakPoint = CyReturnedBreakPoint.DATA_ERROR;
            if (Callback != null)
                Callback(error, this.Client, BreakPoint);
        }
    }

    /// <summary>
    /// Sets a condition on a known breakpoint number; cond is appended as given, with no quoting.
    /// Example: number 3 and cond i&gt;5 give -break-condition 3 i&gt;5.
    /// </summary>
    internal class CyGdbBreakCondition<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        public CyGdbBreakCondition(int number, string cond, NoReturnReply<Tclient> cb, Tclient client)
            : base(String.Format("-break-condition {0} {1}", number.ToString(), cond), cb, client)
        { }

        public override CyGdbCommandType CommandType { get { return CyGdbCommandType.BREAK; } }

        public override bool ParseResult(string result, System.Collections.Generic.IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse(result);
            // Callback is invoked without a null check, so a callback must be supplied.
            Callback(err, this.Client);
            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, this.Client);
        }
    }
    
    /// <summary>
    /// Sets a condition on a breakpoint that another break command creates; the text passed to the
    /// base is not used by CommandString, which takes the breakpoint from m_cmd instead.
    /// </summary>
    internal class CyGdbBreakConditionCreate<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedBreakPoint, Tclient>, Tclient>
    {
        CyGdbBreakCommand<Tclient> m_cmd;
        string m_cond;

        public CyGdbBreakConditionCreate(CyGdbBreakCommand<Tclient> cmd, string cond, ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base("-break-condition -1", cb, client)
        {
            m_cmd = cmd;
            m_cond = cond;
        }

        public override CyGdbCommandType CommandType
        {
            get { return CyGdbCommandType.BREAK; }
        }

        /// <summary>
        /// Computed on each read from m_cmd.BreakPoint, which is null until m_cmd has parsed its
        /// reply or reported an error, so reading it earlier throws.
        /// </summary>
        public override string CommandString
        {
            get { return "-break-condition " + m_cmd.BreakPoint.BackendTag.ToString() + " " + m_cond; }
        }

        public override bool ParseResult(string result, System.Collections.Generic.IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse(result);
            // Hands back the breakpoint held by the earlier command rather than anything parsed
            // from this reply.
            Callback(err, Client, m_cmd.BreakPoint);
            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, this.Client, m_cmd.BreakPoint);
        }
    }

    /// <summary>
    /// Sets an ignore count on a known breakpoint. Example: number 2 and count 5 give -break-after
    /// 2 5.
    /// </summary>
    internal class CyGdbBreakCount<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        public CyGdbBreakCount(int number, uint count, NoReturnReply<Tclient> cb, Tclient client)
			: base(String.Format("-break-after {0} {1}", number.ToString(), count.ToString()), cb, client)
		{ }

        public override CyGdbCommandType CommandType { get { return CyGdbCommandType.BREAK; } }

        public override bool ParseResult(string result, System.Collections.Generic.IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse(result);
            Callback(err, this.Client);
            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, this.Client);
        }
    }

    /// <summary>
    /// Counterpart of CyGdbBreakConditionCreate for ignore counts: the breakpoint comes from the
    /// earlier command's BreakPoint when CommandString is read.
    /// </summary>
    internal class CyGdbBreakCountCreate<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedBreakPoint, Tclient>, Tclient>
    {
        CyGdbBreakCommand<Tclient> m_cmd;
        uint m_count;

        public CyGdbBreakCountCreate(CyGdbBreakCommand<Tclient> cmd, uint count, ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base("-break-after -1", cb, client)
        {
            m_cmd = cmd;
            m_count = count;
        }

        public override CyGdbCommandType CommandType
        {
            get { return CyGdbCommandType.BREAK; }
        }

        public override string CommandString
        {
            // Follows the same ordering rule as the condition variant: m_cmd must have set
            // BreakPoint before this is read.
            get { return "-break-after " + m_cmd.BreakPoint.BackendTag.ToString() + " " + m_count; }
        }

        public override bool ParseResult(string result, System.Collections.Generic.IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse(result);
            Callback(err, Client, m_cmd.BreakPoint);
            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, this.Client, m_cmd.BreakPoint);
        }
    }

    /// <summary>
    /// Lists the breakpoints and returns each table entry's number, hit count and ignore count.
    /// </summary>
    internal class CyGdbBreakListCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedBreakpointInfo, Tclient>, Tclient>
    {
        public CyGdbBreakListCommand(ReturnedDataReply<CyReturnedBreakpointInfo, Tclient> cb, Tclient client)
            : base("-break-list", cb, client)
        { }

        /// <summary>
        /// Classed as a data read rather than a break command.
        /// </summary>
        public override CyGdbCommandType CommandType { get { return CyGdbCommandType.DATA_READ; } }

        public override bool ParseResult(string result, System.Collections.Generic.IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult() { UseBreakpointResultWorkaround = true };
            CyBreakpointHitInfo[] breakInfo = null;
            CyErr err = gdbResult.Parse(result);

            // breakInfo stays null when parsing fails or the reply has no BreakpointTable with a
            // body list, and the callback still receives a CyReturnedBreakpointInfo wrapping that
            // null.
            if (err.IsOk && gdbResult.IsResult("BreakpointTable") && gdbResult["BreakpointTable"].Result.IsResultList("body"))
            {
                var br_list = gdbResult["BreakpointTable"].Result["body"].ResultList;
                breakInfo = new CyBreakpointHitInfo[br_list.Count];
                for (int ii = 0; ii < br_list.Count; ii++)
                {
                    // Entries without a bkpt tuple leave a null slot at their index, so the array
                    // length always matches the body length.
                    if (br_list[ii].IsResult("bkpt"))
                    {
                        CyGdbResult bkpt = br_list[ii]["bkpt"].Result;
                        // number and times are read without checks, so a missing or non-integer
                        // field throws; ignore is optional and defaults to 0.
                        int number = bkpt["number"].Integer;
                        uint hitCount = (uint)bkpt["times"].Integer;
                        uint hitCountAfter = bkpt.IsInteger("ignore") ? (uint)bkpt["ignore"].Integer : 0;
                        breakInfo[ii] = new CyBreakpointHitInfo(number, hitCount, hitCountAfter);
                    }
                }
            }
            Callback(err, Client, new CyReturnedBreakpointInfo(breakInfo));
            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, Client, null);
        }
    }

    /// <summary>
    /// Sets a watchpoint on an expression. Example: variable x with READ gives -break-watch -r x,
    /// ACCESS adds -a instead, and any other value adds no flag.
    /// </summary>
    internal class CyGdbBreakWatch<Tclient> : CyGdbBreakCommand<Tclient>
    {
        public CyGdbBreakWatch(string variable, CyAutoDbgWatchType breakOn, ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base(String.Format("-break-watch {0}{1}{2}",
            breakOn == CyAutoDbgWatchType.ACCESS ? "-a " : string.Empty,
            breakOn == CyAutoDbgWatchType.READ ? "-r " : string.Empty,
            variable), cb, client)
        { }

        public override bool ParseResult(string result, System.Collections.Generic.IList<string> cliOutput)
        {
            // Stays true on a parse failure and is set false only when the reply parses but holds
            // no watchpoint tuple.
            bool periodic = true;

            int number = -1;
            ulong addr = ulong.MaxValue;
            string func = string.Empty;
            string file = string.Empty;
            int line = -1;

            string resKey = "wpt";
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse(result);
            if (err.IsOk)
            {
                CyGdbResult wpt = null;
                // Accepts the wpt, hw-rwpt and hw-awpt keys, checked in that order.
                if (gdbResult.IsResult("wpt"))
                    wpt = gdbResult["wpt"].Result;
                else if (gdbResult.IsResult("hw-rwpt"))
                    wpt = gdbResult["hw-rwpt"].Result;
                else if (gdbResult.IsResult("hw-awpt"))
                    wpt = gdbResult["hw-awpt"].Result;
                if (wpt != null)
                {
                    if (wpt.IsInteger("number"))
                        number = wpt["number"].Integer;
                    // The watched expression is stored in the function slot, while file, line and
                    // address keep their defaults.
                    if (wpt.IsString("exp"))
                        func = wpt["exp"].String;
                }
                else
                {
                    // The message names wpt as the expected key.
                    string errStr = String.Format(resource.MiResponseExpectedValue, resKey);
                    err = new CyErr(errStr);
                    periodic = false;
                }
            }

            // Unlike the insert command, the breakpoint is stored and the callback is called on
            // success and failure alike, with no null or chain check.
            BreakPoint = new CyReturnedBreakPoint(file, line, addr, func, number);
            Callback(err, this.Client, BreakPoint);
            return periodic;
        }

        public override void ReportError(CyErr error)
        {
            this.BreakPoint = CyReturnedBreakPoint.DATA_ERROR;
            // Both the property and the callback receive DATA_ERROR.
            Callback(error, this.Client, CyReturnedBreakPoint.DATA_ERROR);
        }
    }
}
