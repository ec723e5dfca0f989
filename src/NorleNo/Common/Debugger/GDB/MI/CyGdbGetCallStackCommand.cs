using System.Collections;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Class which performs a get call stack command. Get call stack is a command
    /// which requests a call stack from GDB MI. Upon completion this command
    /// provides a CyReturnedCallStack to the callback
    /// function with which it was given.
    /// </summary>
    /// <typeparam name="Tclient">
    /// Client type which can optionally be given to be handed off to the callback function
    /// specified when the command was created.
    /// <typeparam />
    internal class CyGdbGetCallStackCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedCallStack, Tclient>, Tclient>
    {
        /// <summary>
        /// Create a command to get call stack.
        /// </summary>
        /// <param name="thread">
        /// Thread number for which to get call stack.
        /// </param>
        /// <param name="cb">
        /// Callback function to be called with the result of this command.
        /// </param>
        /// <param name="client">
        /// Client object which is handed to the callback function if it requires it.
        /// </param>
        public CyGdbGetCallStackCommand(int thread, ReturnedDataReply<CyReturnedCallStack, Tclient> cb, Tclient client) 
            : base(string.Format("-stack-list-frames --thread {0}", thread), cb, client)
        {
        }

        /// <summary>
        /// This keeps the parsed reply so the chain can read the frames. It is null until
        /// ParseResult runs.
        /// </summary>
        private CyGdbResult m_result;

        /// <summary>
        /// Parsed reply of the stack frames listing command.
        /// </summary>
        public CyGdbResult Result
        {
            get
            {
                return m_result;
            }
        }

        /// <summary>
        /// The command's type.
        /// </summary>
        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_READ;
            }
        }

        /// <summary>
        /// Check command output for correctness and parse it to obtain call stack.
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
            // A new result replaces any earlier one, so Result always reflects the latest reply.
            m_result = new CyGdbResult();
            CyErr err = m_result.Parse(result);

            // On success no callback is made here. The frames are exposed only through Result.
            if (err.IsNotOk)
            {
                // Generate an error chain. We need to send a callback with an empty call stack.
                ReportError(err);
            }

            return err.IsOk;
        }

        /// <summary>
        /// Used to report errors to the client.
        /// </summary>
        /// <param name="error">Error to be reported.</param>
        public override void ReportError(CyErr error)
        {
            // An empty call stack is sent instead of null, so the client can clear its view
            // without a null check.
            var data = new CyReturnedCallStack(CyCallStack.EMPTY);
            Callback(error, Client, data);
        }

    }
}
