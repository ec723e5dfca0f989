/*
 * Inserts a breakpoint with -break-insert and reports it as a CyReturnedBreakPoint. Four
 * constructors build the location from a function, a file and function, a file and line, or an
 * address, and BuildCommand puts the hardware, temporary and ignore-count flags in front of it.
 * ParseResult copies number, address, function, file and line from the bkpt tuple into the
 * inherited BreakPoint property, which the Create commands for conditions, counts and disabling
 * read later. On success the callback is skipped while the command is part of a chain. Failures go
 * through ReportError, which sets BreakPoint to DATA_ERROR and calls any callback that is set.
 */
using System;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbBreakpointCommand<Tclient> : CyGdbBreakCommand<Tclient>
    {
        // matches cases where the -break-insert command can fail (e.g. breaking on a function that doesnt exist)
        private static Regex m_bkpt_file_line_file = new Regex(@"No line (?<line>[0-9]+) in file ""(?<file>.*)""\.");
        /// <summary>
        /// Captures the quoted function name from the message given for an undefined function.
        /// </summary>
        private static Regex m_bkpt_function = new Regex(@"Function ""(?<function>.*)"" not defined\.");

        #region Constructors
        public CyGdbBreakpointCommand(string func, bool hardware, bool temp, uint hitCount, 
            ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base(BuildCommand(func, hardware, temp, hitCount), cb, client)
        {
        }

        public CyGdbBreakpointCommand(string file, string func, bool hardware, bool temp, uint hitCount,
            ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base(BuildCommand(CyGdbCommand.QuoteData(file + ":" + func), hardware, temp, hitCount), cb, client)
        {
        }

        public CyGdbBreakpointCommand(string file, int line, bool hardware, bool temp, uint hitCount,
            ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base(BuildCommand(CyGdbCommand.QuoteData(file + ":" + line), hardware, temp, hitCount), cb, client)
        {
        }

        /// <summary>
        /// The address is written in lowercase hex after "*0x", so 255 becomes "*0xff".
        /// </summary>
        public CyGdbBreakpointCommand(ulong addr, bool hardware, bool temp, uint hitCount,
            ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base(BuildCommand("*0x" + addr.ToString("x"), hardware, temp, hitCount), cb, client)
        {
        }
        #endregion

        /// <summary>
        /// Flags come in the order -h, -t, -i. Hardware true, temp false and hitCount 2 with loc
        /// main give "-break-insert -h -i 2 main", and a hitCount of 0 adds no -i.
        /// </summary>
        private static string BuildCommand(string loc, bool hardware, bool temp, uint hitCount)
        {
            string hard = hardware ? "-h " : string.Empty;
            string tempBp = temp ? "-t " : string.Empty;
            string hits = hitCount > 0 ? string.Format("-i {0} ", hitCount) : string.Empty;
            return string.Format("-break-insert {0}{1}{2}{3}", hard, tempBp, hits, loc);
        }

        /// <summary>
        /// Parses the result of the break-insert command for the return data we need and 
        /// calls whatever callback is associated with it
        /// </summary>
        /// <param name="result">the output string of gdb to be parsed</param>
        /// <returns>true if the command parsed correctly</returns>
        public override bool ParseResult(string result)
        {
            bool ret = true;
            int number = -1;
            ulong address = ulong.MaxValue;
            string function = string.Empty;
            string filename = string.Empty;
            int linenumber = -1;
            const string BKPT = "bkpt";

            CyGdbResult res = new CyGdbResult();
            CyErr error = res.Parse(result);

            if (error.IsOk)
            {
                if (res.IsResult(BKPT))
                {
                    // get the pertinent data out of CyGdbResults
                    CyGdbResult bp = res[BKPT].Result;
                    if (bp.IsInteger("number")) { number = bp["number"].Integer; }
                    if (bp.IsHexUlong("addr")) { address = bp["addr"].HexUlong; }
                    if (bp.IsString("func")) { function = bp["func"].String; }
                    // fullname is preferred over file when both are present.
                    if (bp.IsString("fullname")) { filename = bp["fullname"].String; }
                    else if (bp.IsString("file")) { filename = bp["file"].String; }
                    if (bp.IsInteger("line")) { linenumber = bp["line"].Integer; }
                }
                else
                {
                    // A reply without a bkpt tuple becomes an error built from the first output
                    // line, with newlines replaced by spaces.
                    error = new CyErr(m_output[0].Replace('\n', ' '));
                }
            }

            if (error.IsOk)
            {
                BreakPoint = new CyReturnedBreakPoint(filename, linenumber, address, function, number);
                if (Callback != null && !PartOfChain)
                {
                    Callback(error, Client, BreakPoint);
                }
            }
            else
            {
                ReportError(error);
            }

            // ret is true on every path; a failure is reported through ReportError rather than
            // through the return value.
            return ret;
        }

        public override void ReportError(CyErr error)
        {
            BreakPoint = CyReturnedBreakPoint.DATA_ERROR;
            if (Callback != null)
            {
                Callback(error, Client, BreakPoint);
            }
        }
    }
}
