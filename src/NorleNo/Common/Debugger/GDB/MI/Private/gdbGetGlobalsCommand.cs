/*
 * Collects global variable names by running the console command info variables and scanning its
 * text line by line. It also creates GDB variable objects whose size and address can come from two
 * expression commands. The globals parser is a small state machine: START waits for a File header,
 * FILE waits for a line naming a file, VARIABLE_LIST takes a name from each declaration, and
 * STRUCT skips a multi-line type body. The variable creator combines its own reply with the
 * SizeCommand and AddrCommand results, which must be complete before its reply is parsed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    /// <summary>
    /// Command to get the currently defined global variables
    /// </summary>
    public class CyGdbGetGlobalsCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedVariableList, Tclient>, Tclient>
    {
        internal const string CMD_STRING = "-interpreter-exec console \"info variables\"";

        /// <summary>
        /// ctor
        /// </summary>
        public CyGdbGetGlobalsCommand(ReturnedDataReply<CyReturnedVariableList, Tclient> cb, Tclient client) :
            base(CMD_STRING, cb, client)
        {
        }

        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_READ;
            }
        }

        /// <remarks>Overrides base class. Parses output of info variables</remarks>
        public override bool ParseResult(string result)
        {
            string line;
            // Console output arrives as quoted stream records. Removing quotes and ~ and turning
            // each literal \n into a real newline leaves one plain text line per array entry.
            string[] lines = result.Replace("\"", "").Replace("\\n", "\n").Replace("~", "").Split('\n');
            List<string> varlist = new List<string>();
            CyGdbResult parser = new CyGdbResult();
            CyErr error = CyErr.Ok;

            CyVariableListState state = CyVariableListState.START;
            int i = 0;
            while (i < lines.Length && error.IsOk)
            {
                line = lines[i];
                switch (state)
                {
                    case CyVariableListState.START:
                        if (line.StartsWith("File "))
                        {
                            state = CyVariableListState.FILE;
                            // continue skips i++, so the same File line is examined again in FILE
                            // state. A dot in its file name moves it straight on to VARIABLE_LIST.
                            continue; // Don't advance list string
                        }
                        break;
                    case CyVariableListState.FILE:
                        // Lines without a dot or ? are ignored while the parser waits for a file
                        // line.
                        if (line.Contains(".") || line.Contains("?"))
                        {
                            state = CyVariableListState.VARIABLE_LIST;
                        }
                        break;
                    case CyVariableListState.VARIABLE_LIST:
                        // A line ending in { starts a multi-line type, and STRUCT ignores its
                        // members until a line starting with }. That line is then re-read here, so
                        // a declaration such as } config; still yields config.
                        if (line.EndsWith("{"))
                            state = CyVariableListState.STRUCT;
                        else if (line.StartsWith("File"))
                        {
                            state = CyVariableListState.FILE;
                            continue; // Don't advance list string
                        }
                        else if (line.StartsWith("Non-debugging"))
                        {
                            // Setting i past the end stops the loop, so nothing from the
                            // non-debugging symbols section is collected.
                            i = lines.Length; // terminate parsing
                        }
                        else if (line.Length > 0 && !line.Equals("InvalidWhileTargetIsRunning"))
                        {
                            // determine what class each of these is, only return global Variables
                            line = line.Substring(line.LastIndexOf(' ') + 1, line.EndsWith(";") ? line.Length - 1 - (line.LastIndexOf(' ') + 1) : line.Length - (line.LastIndexOf(' ') + 1));
                            // The name is the text after the last space, without any trailing
                            // semicolon, so static int counter; gives counter. Names starting with
                            // ? and names ending in () are skipped. A dot or [ cuts the name at
                            // that point, so int table[10]; gives table.
                            if (!line.StartsWith("?") && !line.EndsWith("()"))
                            {
                                if (line.Contains("."))
                                {
                                    varlist.Add(line.Substring(0, line.IndexOf(".")));
                                }
                                else if (line.Contains("["))
                                {
                                    varlist.Add(line.Substring(0, line.IndexOf("[")));
                                }
                                else if (line.Length > 0)
                                {
                                    varlist.Add(line);
                                }
                            }
                        }
                        else if (lines[i].Equals("InvalidWhileTargetIsRunning"))
                        {
                            // The earlier branch excludes this marker, so it reaches here and
                            // stops the loop with an error.
                            error = new CyErr("InvalidWhileTargetIsRunning");
                        }
                        break;
                   case CyVariableListState.STRUCT:
                        if (line.StartsWith("}"))
                        {
                            state = CyVariableListState.VARIABLE_LIST;
                            continue; // Don't advance list string
                        }
                        break;
                    default:
                        error = new CyErr("Unknown parse state getting global variables");
                        break;
                }
                i++;
            }

            // The callback gets the names collected so far, even when an error stopped the scan.
            Callback.Invoke(error, Client, new CyReturnedVariableList(varlist.ToArray()));

            return error.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback.Invoke(error, Client, null);
        }

        private enum CyVariableListState
        {
            START,
            FILE,
            VARIABLE_LIST,
            STRUCT
        };
    }
    /// <summary>
    /// Command to create a variable.
    /// </summary>
	public class CyGdbVarCreateCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedVariableType, Tclient>, Tclient>
	{

        /// <summary>
        /// The - lets GDB choose the variable object's name, and * ties it to the current frame of
        /// the given thread and frame. expr keeps the original expression text for the result.
        /// </summary>
        public CyGdbVarCreateCommand(string expression, int thread, int frame,
                                    ReturnedDataReply<CyReturnedVariableType, Tclient> cb, Tclient client) :
            base(string.Format("-var-create --thread {0} --frame {1} - * {2}", thread, frame, expression), cb, client)
        {
            expr = expression;
        }

		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.DATA_WRITE;
			}
		}

        /// <summary>
        /// Set only by a successful parse, and otherwise left as it was. The callback receives it
        /// either way.
        /// </summary>
        public CyReturnedVariableType Variable { get; private set; }

        public override bool ParseResult(string result)
		{
            CyGdbResult parser = new CyGdbResult();
            CyErr error = CyErr.Ok;
            // An attached size or address command that produced an empty value fails this command
            // before its own reply is read. Commands left unattached are allowed.
            if ((SizeCommand != null && string.IsNullOrEmpty(SizeCommand.ResultValue)) ||
                 (AddrCommand != null && string.IsNullOrEmpty(AddrCommand.ResultValue)))
            {
                error = new CyErr("Unable to determine size and address");
            }
            if (error.IsOk)
            {
                error = parser.Parse(result);
                if (error.IsOk)
                {
                    string varname = parser["name"].String; ;
                    string expression = expr;
                    string type = parser["type"].String;
                    int numberOfChildren =  parser["numchild"].Integer;
                    int size = 0;
                    // A size that is not a whole number leaves size 0. Without an AddrCommand, the
                    // address is reported as "0x0".
                    if (SizeCommand != null)
                        int.TryParse(SizeCommand.ResultValue, out size);
                    string addr = AddrCommand == null ? "0x0" : AddrCommand.ResultValue;
                    Variable = new CyReturnedVariableType(varname, expression, size, addr, type, numberOfChildren);
                }
            }

            // Callback may be null, in which case the result is read through Variable.
            if (Callback != null)
                Callback.Invoke(error, Client, Variable);

			return error.IsOk;
		}

		public override void ReportError(CyErr error)
		{
            if (Callback != null)
			    Callback.Invoke(error, Client, null);
		}
        private string expr;
        /// <summary>
        /// Both must have completed before this command's reply is parsed, and either may be left
        /// null.
        /// </summary>
        public CyGdbEvaluateExpressionCmd<Tclient> SizeCommand;
        public CyGdbEvaluateExpressionCmd<Tclient> AddrCommand;
    }
}
