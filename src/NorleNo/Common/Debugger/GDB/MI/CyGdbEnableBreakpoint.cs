using NorleNo.Common.Base;
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Class used by GDB MI backend to enable/disable breakpoints in a debug
    /// session. On succcess a callback is called to notify that. Otherwise
    /// Previously defined breakpoint handlers are removed.
    /// </summary>
    /// <typeparam name="Tclient">
    /// Client type which can optionally be given to be handed off to the callback function
    /// specified when the command was created.
    /// <typeparam />
    internal class CyGdbEnableBreakpoint<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        /// <summary>
        /// Create a command to enable/disable a breakpoint in a GDB MI session or perform an action.
        /// </summary>
        /// <param name="number">
        /// Number of the breakpoint to enable/disable.
        /// </param>
        /// <param name="state">
        /// true if the breakpoint should be enabled, false if it should be disabled.
        /// </param>
        /// <param name="cb">
        /// Callback function to be called with the result of this command.
        /// </param>
        /// <param name="client">
        /// Client object which is handed to the callback function if it requires it.
        /// </param>
        public CyGdbEnableBreakpoint(int number, bool state, 
            NoReturnReply<Tclient> cb, Tclient client)
            : base(string.Format("-break-{0} {1}", (state ? "enable" : "disable"), number.ToString()), cb, client)
		{
        }

        /// <summary>
        /// The command's type.
        /// </summary>
        public override CyGdbCommandType CommandType
        {
            // BREAK classifies this as a breakpoint command for the command queue.
            get
            {
                return CyGdbCommandType.BREAK;
            }
        }

        /// <summary>
        /// Check command output for correctness.
        /// If an error occurs, return false, otherwise return true.
        /// </summary>
        /// <param name="result">
        /// Command's output as reported by libgdb.
        /// </param>
        /// <param name="cliOutput">
        /// List of strings which shows all output libgdb has output to CLI.
        /// Used for backup parsing in case libgdb does not understand MI2
        /// commands and it provides output in the console.
        /// </param>
        /// <returns>
        /// true if command was executed successfully, false otherwise.
        /// </returns>
        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            // The reply is parsed only for its error status. A successful enable or disable
            // carries no data.
            CyGdbResult res = new CyGdbResult();
            CyErr err = res.Parse(result);
            // The callback gets the parse status, including success, so the client hears back in
            // every case.
            Callback(err, Client);
            return err.IsOk;
        }

        /// <summary>
        /// Used to report errors to the client.
        /// </summary>
        /// <param name="error">Error to be reported.</param>
        public override void ReportError(CyErr error)
        {
            // Errors reported before any reply go to the same callback, so the client sees one
            // notification per command.
            Callback(error, Client);
        }
    }
}
