using NorleNo.Common.Base;
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.GDB.MI
{
	/// <summary>
	/// Class which performs a disable breakpoint create command. This command requests gdb to create a new 
	/// breakpoint at the specified location, and with disable. Upon completion this command
	/// provides the breakpoint that was created to the callback function with which it was generated.
	/// </summary>
	/// <typeparam name="Tclient">
	/// Client type which can optionally be given to be handed off to the callback function
	/// specified when the command was created.
	/// <typeparam />
	internal class CyGdbDisableBreakpointCreate<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedBreakPoint, Tclient>, Tclient>
    {
        /// <summary>
        /// This is the break command whose breakpoint is disabled here. Its BreakPoint must be set
        /// by the time CommandString is read.
        /// </summary>
        private CyGdbBreakCommand<Tclient> m_cmd;

		/// <summary>
		/// Create a command to create a new disabled breakpoint.
		/// </summary>
		/// <param name="cmd">
		/// The command containg created breakpoint to disable.
		/// </param>
		/// <param name="cb">
		/// Callback function to be called with the result of this command.
		/// </param>
		/// <param name="client">
		/// Client object which is handed to the callback function if it requires it.
		/// </param>
		public CyGdbDisableBreakpointCreate(CyGdbBreakCommand<Tclient> cmd, ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client) : 
            base("-break-disable -1", cb, client)
		{
            // Only a reference is kept. The tag is read later, when the command is actually sent.
            m_cmd = cmd;
        }

        /// <summary>
        /// The command's type.
        /// </summary>
        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.BREAK;
            }
        }

        /// <summary>
        /// CommandString is overridden to allow latest breakpoint to be disabled in the debug session.
        /// That is necessary because backend can delete and create breakpoints after we return from
        /// issuing such a command. Breakpoint numbers stay the same, but tags change.
        /// </summary>
        public override string CommandString
        {
            get
            {
                // The tag is read at send time, not construction time, so the "-1" passed to the
                // base constructor is never sent.
                return "-break-disable " + m_cmd.BreakPoint.BackendTag;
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
            CyGdbResult res = new CyGdbResult();
            CyErr err = res.Parse(result);
            // The callback receives the breakpoint from the earlier break command on both success
            // and failure, so the client can update it either way.
            Callback(err, Client, m_cmd.BreakPoint);

            return err.IsOk;
        }

        /// <summary>
        /// Used to report errors to the client.
        /// Calls callback function of previously issued BreakCommand on error,
        /// since that breakpoint is now in a wrong state.
        /// </summary>
        /// <param name="error">Error to be reported.</param>
        public override void ReportError(CyErr error)
        {
            // The breakpoint is still handed over on error, so the client can react to a
            // breakpoint that was created but not disabled.
            Callback(error, Client, m_cmd.BreakPoint);
        }
    }
}
