using System;
using System.Collections;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Class which performs an exec location command. This command requests name and source line
    /// corresponding to the current execution location. Upon completion this command
    /// provides a CyReturnedExecLocation to the callback
    /// function with which it was given.
    /// </summary>
    /// <typeparam name="Tclient">
    /// Client type which can optionally be given to be handed off to the callback function
    /// specified when the command was created.
    /// <typeparam />
    internal class CyGdbExecLocationCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedExecLocation, Tclient>, Tclient>
    {
        /// <summary>
        /// Create a command to get current PC location.
        /// </summary>
        /// <param name="thread">
        /// Thread number for which to get current PC location.
        /// </param>
        /// <param name="cb">
        /// Callback function to be called with the result of this command.
        /// </param>
        /// <param name="client">
        /// Client object which is handed to the callback function if it requires it.
        /// </param>
        public CyGdbExecLocationCommand(int thread, ReturnedDataReply<CyReturnedExecLocation, Tclient> cb, Tclient client)
            : base(string.Format("-file-list-exec-source-file --thread {0}", thread), cb, client)
        {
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
        /// Check command output for correctness and parse it to obtain file and line of the
        /// current execution stop location.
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
            // Missing fields default to empty strings and line 0. The fields are read even when
            // parsing fails, so the callback always receives a location object.
            string filename = string.Empty;
            string fullname = string.Empty;
            int line = 0;
            
            if (res.IsString("file"))
            {
                filename = res["file"].String;
            }
            if (res.IsString("fullname"))
            {
                // Forward slashes are turned into backslashes for Windows paths. The short file
                // name is left unchanged.
                fullname = res["fullname"].String.Replace("/", "\\");
            }
            if (res.IsInteger("line"))
            {
                line = res["line"].Integer;
            }

            CyReturnedExecLocation location = new CyReturnedExecLocation(filename, fullname, line);

            // The location object is passed along with the error, so on failure its fields hold
            // the defaults.
            Callback(err, Client, location);

            return err.IsOk;
        }

        /// <summary>
        /// Used to report errors to the client.
        /// </summary>
        /// <param name="error">Error to be reported.</param>
        public override void ReportError(CyErr error)
        {
            // Unlike ParseResult, errors raised before any reply send a null location.
            Callback(error, Client, null);
        }

    }
}
