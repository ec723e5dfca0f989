using NorleNo.Common.Base;
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Class which performs a get locals command. This command requests a list of variable names
    /// which are visible in a given frame and with a given thread, along with their short values.
    /// Upon completion this command provides a string array of variable names to the callback
    /// function with which it was given.
    /// </summary>
    /// <typeparam name="Tclient">
    /// Client type which can optionally be given to be handed off to the callback function
    /// specified when the command was created.
    /// <typeparam />
    internal class CyGdbGetLocalsCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedVariableList, Tclient>, Tclient>
    {
        /// <summary>
        /// Create a command to list locals for a given thread and frame.
        /// </summary>
        /// <param name="thread">
        /// Thread number for which to get a list of locals.
        /// </param>
        /// <param name="frame">
        /// Frame number for which to get a list of locals.
        /// </param>
        /// <param name="cb">
        /// Callback function to be called with the result of this command.
        /// </param>
        /// <param name="client">
        /// Client object which is handed to the callback function if it requires it.
        /// </param>
        public CyGdbGetLocalsCommand(int thread, int frame,
            ReturnedDataReply<CyReturnedVariableList, Tclient> cb, Tclient client)
            : base(string.Format("-stack-list-locals --thread {0} --frame {1} 0", thread, frame),
            cb, client)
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
        /// Check command output for correctness and parse it to generate a list of variable names.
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
            CyReturnedVariableList locals = null;
            CyErr err = res.Parse(result);

            if (err.IsOk)
            {

                if (res["locals"].IsResultList)
                {
                    IList<CyGdbResult> reslist = res["locals"].ResultList;
                    // Any entry without a string name fails the whole command. No partial list is
                    // returned.
                    string[] local_names = new string[reslist.Count];
                    for (int i = 0; i < reslist.Count; ++i)
                    {
                        CyGdbResult item = reslist[i];
                        if (item.IsString("name"))
                        {
                            local_names[i] = item["name"].String;
                        }
                        else
                        {
                            // for formatting
                            var strName = string.Format(resource.MiResponseExpectedValue, "name");
                            err = new CyErr(strName);
                            break;
                        }
                    }
                    if (err.IsOk)
                    {
                        locals = new CyReturnedVariableList(local_names);
                    }
                }
                else
                {
                    // for formatting
                    var strLocals = string.Format(resource.MiResponseExpectedValue, "locals");
                    err = new CyErr(strLocals);
                }
            }

            // locals stays null whenever err is not ok, so the client gets either a full list or
            // null.
            Callback(err, Client, locals);

            return err.IsOk;
        }

        /// <summary>
        /// Used to report errors to the client.
        /// </summary>
        /// <param name="error">Error to be reported.</param>
        public override void ReportError(CyErr error)
        {
            Callback(error, Client, null);
        }
    }
}
