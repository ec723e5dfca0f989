/*
 * Sets a watchpoint on an expression with -break-watch and reports it as a CyReturnedBreakPoint.
 * Only the number and the watched expression come from the reply; filename, line and address keep
 * their unset values. The result is stored in the inherited BreakPoint property before the
 * callback runs, so commands that take this break command can read it.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbBreakWatch<Tclient> : CyGdbBreakCommand<Tclient>
    {
        #region Constructors
        /// <summary>
        /// READ_WRITE adds -a and READ adds -r, and any other value adds no flag; READ_WRITE with
        /// variable x gives "-break-watch -a x".
        /// </summary>
        public CyGdbBreakWatch(string variable, CyAutoDbgWatchType breakOn,
            ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base(
            string.Format("-break-watch {0}{1}{2}", 
            breakOn == CyAutoDbgWatchType.READ_WRITE ? "-a " : string.Empty,
            breakOn == CyAutoDbgWatchType.READ ? "-r " : string.Empty,
            variable), cb, client)
        {
        }
        #endregion

        public override bool ParseResult(string result)
        {
            bool ret = true;
            int number = -1;
            // watchpoints don't actually have an address
            ulong address = ulong.MaxValue;
            string function = string.Empty;
            string filename = string.Empty;
            int linenumber = -1;
            const string WPT = "wpt";

            CyGdbResult res = new CyGdbResult();
            CyErr error = res.Parse(result);

            if (error.IsOk)
            {
                // get the pertinent data out of CyGdbResults
                CyGdbResult wp = null;
                // The tuple is named wpt, hw-rwpt or hw-awpt by watchpoint kind, and the first one
                // present is used.
                if (res.IsResult(WPT)) { wp = res[WPT].Result; }
                else if (res.IsResult("hw-rwpt")) { wp = res["hw-rwpt"].Result; }
                else if (res.IsResult("hw-awpt")) { wp = res["hw-awpt"].Result; }

                if (wp != null)
                {
                    if (wp.IsInteger("number"))
                    {
                        number = wp["number"].Integer;
                    }
                    if (wp.IsString("exp"))
                    {
                        function = wp["exp"].String;
                    }
                }
                else
                {
                    // None of the three tuples was found, so the reply becomes an error naming
                    // wpt, and the callback still gets a breakpoint with number -1.
                    string errStr = string.Format(resource.MiResponseExpectedValue, WPT);
                    error = new CyErr(errStr);
                    ret = false;
                }
            }

            BreakPoint = new CyReturnedBreakPoint(filename, linenumber, address, function, number);
            Callback(error, Client, BreakPoint);

            return ret;
        }

        public override void ReportError(CyErr error)
        {
            // DATA_ERROR is stored so commands reading BreakPoint later see the failed result.
            BreakPoint = CyReturnedBreakPoint.DATA_ERROR;
            Callback(error, Client, CyReturnedBreakPoint.DATA_ERROR);
        }
    }
}
