using System.Collections;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Class which performs a run command. Run is a command which starts executing
    /// the current program in GDB MI session. According to MI guide it is couple with
    /// commands -exec-run, -exec-step, -exec-next, -exec-finish, -exec-return.
    /// All of them are used to control execution. Upon completion this command
    /// provides empty CyGdbReply to the callback function with which it was given.
    /// </summary>
    /// <typeparam name="Tclient">
    /// Client type which can optionally be given to be handed off to the callback function
    /// specified when the command was created.
    /// <typeparam />
    internal class CyGdbExecUntilCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        /// <summary>
        /// Creates a command to run until a given position is reached.
        /// </summary>
        /// <param name="filename">
        /// Name of the file where to do run until.
        /// </param>
        /// <param name="line">
        /// Specific line in the file to run until.
        /// </param>
        /// <param name="thread">
        /// Specific thread to step in.
        /// </param>
        /// <param name="cb">
        /// Callback function to be called with the result of this command.
        /// </param>
        /// <param name="client">
        /// Client object which is handed to the callback function if it requires it.
        /// </param>
        public CyGdbExecUntilCommand(string filename, int line, int thread, NoReturnReply<Tclient> cb, Tclient client)
            : base(string.Format("-exec-until --thread {0} \"{1}\":{2}", thread, CyGdbCommand.EscapeSlashes(filename), line), cb, client)
        {
        }

        /// <summary>
        /// Creates a command to run until a given position is reached.
        /// </summary>
        /// <param name="filename">
        /// Name of the file where to do run until.
        /// </param>
        /// <param name="line">
        /// Specific line in the file to run until.
        /// </param>
        /// <param name="cb">
        /// Callback function to be called with the result of this command.
        /// </param>
        /// <param name="client">
        /// Client object which is handed to the callback function if it requires it.
        /// </param>
        public CyGdbExecUntilCommand(string filename, int line, NoReturnReply<Tclient> cb, Tclient client)
            : base(string.Format("-exec-until \"{0}\":{1}", CyGdbCommand.EscapeSlashes(filename), line), cb, client)
        {
        }

        /// <summary>
        /// The command's type.
        /// </summary>
        public override CyGdbCommandType CommandType
        {
            get
            {
                // RUN marks this as an execution-control command, not a data read.
                return CyGdbCommandType.RUN;
            }
        }

        /// <summary>
        /// Check command output for correctness and parse it.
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
            // Only the command's acknowledgement is checked here. The stop that follows is not
            // handled by this command.
            CyGdbResult res = new CyGdbResult();
            CyErr err = res.Parse(result);
            // The callback fires on success too, signalling that execution was accepted.
            Callback(err, Client);
            return err.IsOk;
        }

        /// <summary>
        /// Used to report errors to the client.
        /// </summary>
        /// <param name="error">Error to be reported.</param>
        public override void ReportError(CyErr error)
        {
            // The callback signature carries no data, so the error alone is forwarded.
            Callback(error, Client);
        }

    }
}
