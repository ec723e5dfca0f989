using NorleNo.Common.Base;
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Class which performs a data list globals command. This command gets list of global variable names.
    /// Upon completion this command provides a list of variable names to the callback function with which it was 
    /// generated.
    /// </summary>
    /// <typeparam name="Tclient">
    /// Client type which can optionally be given to be handed off to the callback function
    /// specified when the command was created.
    /// <typeparam />
    internal class CyGdbGetGlobalsCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedVariableList, Tclient>, Tclient>
    {

        /// <summary>
        /// This drives a line-by-line scan of the console text from "info variables". Output
        /// arrives as MI stream records, not structured results.
        /// </summary>
        private enum CyVariableListState
        {
            START,
            FILE,
            VARIABLE_LIST,
            STRUCT
        }

        /// <summary>
        /// MI has no command for this, so the console command runs through the interpreter and its
        /// text output is parsed.
        /// </summary>
        internal const string CMD_STRING = "-interpreter-exec console \"info variables\"";

        /// <summary>
        /// Create a command to retrieve a list of global variable names.
        /// </summary>
        /// <param name="cb">
        /// Callback function to be called with the result of this command.
        /// </param>
        /// <param name="client">
        /// Client object which is handed to the callback function if it requires it.
        /// </param>
        public CyGdbGetGlobalsCommand(ReturnedDataReply<CyReturnedVariableList, Tclient> cb, Tclient client)
            : base(CMD_STRING, cb, client)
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
        /// Check command output for correctness and parse it to generate 
        /// a list of global variable names.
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
            string line;
            // This strips quotes and the "~" stream markers, and turns escaped "\n" into real
            // newlines, giving one console line per entry. A name containing a quote or "~" loses
            // those characters as well.
            string[] lineArray = result.Replace("\"", "").Replace("\\n", "\n").Replace("~", "").Split('\n');

            CyVector<string> varVect = new CyVector<string>();
            CyErr err = CyErr.Ok;
            CyVariableListState state = CyVariableListState.START;
            int i = 0;
            while (i < lineArray.Length && err.IsOk)
            {
                line = lineArray[i];

                switch (state)
                {
                    case CyVariableListState.START:
                        // Everything before the first "File " header is preamble and is skipped.
                        if (line.StartsWith("File "))
                        {
                            // re-examine this line in the new state
                            state = CyVariableListState.FILE;
                            // continue skips ++i, so the same line is examined again in FILE
                            // state.
                            continue;
                        }
                        break;
                    case CyVariableListState.FILE:
                        // The header line holding the file name, with a "." or "?", switches to
                        // reading declarations on the following lines.
                        if (line.Contains(".") || line.Contains("?"))
                        {
                            state = CyVariableListState.VARIABLE_LIST;
                        }
                        break;
                    case CyVariableListState.VARIABLE_LIST:
                        // A declaration ending in "{" opens an inline struct body. Its member
                        // lines must not be taken as globals.
                        if (line.EndsWith("{"))
                        {
                            state = CyVariableListState.STRUCT;
                        }
                        else if (line.StartsWith("File"))
                        {
                            state = CyVariableListState.FILE;
                            continue;
                        }
                        else if (line.StartsWith("Non-debugging"))
                        {
                            //skip 
                            i = lineArray.Length;         
                        }
                        else
                        {
                            if (line.Length > 0 && !line.Equals("InvalidWhileTargetIsRunning"))
                            {
                                // The name is the last space-separated token, with any trailing
                                // ";" dropped. For example, "static int counter;" gives "counter".
                                int substringStart = line.LastIndexOf(' ') + 1;
                                int substringEnd = line.EndsWith(";") ? line.Length - 1 : line.Length;
                                line = line.Substring(substringStart, substringEnd - substringStart);
                                // Entries starting with "?" and function-like entries ending in
                                // "()" are left out.
                                if (!line.StartsWith("?") && !line.EndsWith("()"))
                                {
                                    if (line.Contains("."))
                                    {
                                        // Only the part before the first "." is kept.
                                        varVect.Add(line.Substring(0, line.IndexOf(".")));
                                        break;
                                    }
                                    // remove trailing [35] etc from run time assigned arrays (source location unknown)
                                    else if (line.Contains("["))
                                    {
                                        varVect.Add(line.Substring(0, line.IndexOf("[")));
                                        break;
                                    }
                                    else if (line.Length > 0)
                                    {
                                        varVect.Add(line);
                                    }
                                }
                            }
                            else if (lineArray[i].Equals("InvalidWhileTargetIsRunning"))
                            {
                                err = new CyErr("InvalidWhileTargetIsRunning");
                                break;
                            }
                        }
                        break;
                    case CyVariableListState.STRUCT:
                        // continue skips ++i, so the closing "}" line is parsed again as a
                        // declaration, and its trailing name is picked up as the variable.
                        if (line.StartsWith("}"))
                        {
                            // the closing line holds the struct variable name
                            state = CyVariableListState.VARIABLE_LIST;
                            continue;
                        }
                        //skip all struct variables
                        break;
                    default:
                        err = new CyErr("Unknown parse state getting global variables");
                        break;
                }
                ++i;
            }

            // Names gathered before an error are still handed over along with the error.
            Callback(err, Client, new CyReturnedVariableList(varVect.ToArray()));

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
