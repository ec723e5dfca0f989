/*
 * Builds the GDB/MI -break-delete command and reports the parsed reply through a callback that
 * takes no data.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Debugger;

namespace NorleNo.Common.Debugger.GDB.MI
{
    internal class CyGdbDeleteBreakpoint<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
		/// <summary>
		/// A number of -1 emits no number, giving -break-delete with a trailing space; any other
		/// value, for example 4, gives -break-delete 4.
		/// </summary>
		public CyGdbDeleteBreakpoint(int number, NoReturnReply<Tclient> cb, Tclient client)
            : base(String.Format("-break-delete {0}", number != -1 ? number.ToString() : ""), cb, client)
		{ }

        public override CyGdbCommandType CommandType { get { return CyGdbCommandType.BREAK; } }

        public override bool ParseResult(string result, System.Collections.Generic.IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse(result);
            // Callback is called without a null check, on success and failure alike.
            Callback(err, this.Client);
            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, this.Client);
        }
    }
}
