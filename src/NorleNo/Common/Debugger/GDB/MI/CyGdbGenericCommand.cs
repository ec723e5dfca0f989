using System;
using System.Collections;
using System.Collections.Generic;
using NorleNo.Common.Base;
using System.Text;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Class which performs a generic command. Generic command is a command which requests
    /// that an arbitrary command is evaluated by GDB. It can return output which will be handled
    /// in a generic way by libgdb, fed to the CLI output callback function. This class also
    /// handles properly parsing of such a command. Upon completion this command
    /// provides a string with the output of the command to the callback function with which it was given.
    /// </summary>
    /// <typeparam name="Tclient">
    /// Client type which can optionally be given to be handed off to the callback function
    /// specified when the command was created.
    /// <typeparam />
    internal class CyGdbGenericCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedData, Tclient>, Tclient>
    {
        /// <summary>
        /// Create a command which redirects handling of command output back to GDB
        /// CLI, but parses command for correctness in a GDB MI environment.
        /// </summary>
        /// <param name="cmd">
        /// GDB MI command to evaluate.
        /// </param>
        /// <param name="cb">
        /// Callback function to be called with the result of this command.
        /// </param>
        /// <param name="client">
        /// Client object which is handed to the callback function if it requires it.
        /// </param>
        public CyGdbGenericCommand(string cmd, 
            ReturnedDataReply<CyReturnedData, Tclient> cb, Tclient client)
            : base(cmd, cb, client) { }

        /// <summary>
        /// The command's type.
        /// </summary>
        public override CyGdbCommandType CommandType
        {
            // UNKNOWN, because the command text is arbitrary and its effect cannot be classed in
            // advance.
            get
            {
                return CyGdbCommandType.UNKNOWN;
            }
        }

        /// <summary>
        /// Check command output for correctness and parse it to generate 
        /// a string of the command's full output. If an error occurs, return false, 
        /// otherwise return true.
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
            // The StringBuilder filled just below is never read. The output passed on comes from
            // AllOutput.
            CyGdbResult res = new CyGdbResult();
            
            StringBuilder sb = new StringBuilder();
            foreach (string s in m_output)
            {
                sb.Append(s);
            }

            // Parsing only sets the error status. The useful output is the console text gathered
            // in m_output, not the MI result.
            CyErr err = res.Parse(result);
            // The collected console output is returned whether or not the command failed.
            CyReturnedData data = new CyReturnedData(AllOutput);

            Callback(err, Client, data);

            return err.IsOk;
        }

        /// <summary>
        /// Used to report errors to the client.
        /// </summary>
        /// <param name="error">Error to be reported.</param>
        public override void ReportError(CyErr error)
        {
            // Output collected so far is still sent on error, which can help explain the failure.
            var data = new CyReturnedData(AllOutput);
            Callback(error, Client, data);
        }

        /// <summary>
        /// This joins all captured console lines with no separator. Any line breaks must already be
        /// inside the lines.
        /// </summary>
        private String AllOutput
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (string s in m_output)
                {
                    sb.Append(s);
                }
                return sb.ToString();
            }
        }
    }
}
