/*
 * Requests the names of the local variables in one thread's frame and passes them to the callback
 * as a CyReturnedVariableList. ParseResult expects a "locals" result list and copies each entry's
 * name in order. It reports an error with a null list if the list is missing or any entry lacks a
 * name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    /// <summary>
    /// Command to get the currently defined local variables
    /// </summary>
    public class CyGdbGetLocalsCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedVariableList, Tclient>, Tclient>
    {
        /// <summary>
        /// ctor
        /// </summary>
        public CyGdbGetLocalsCommand(int            thread, int frame,
                                     ReturnedDataReply<CyReturnedVariableList, Tclient> cb, Tclient client) :
            base(string.Format("-stack-list-locals --thread {0} --frame {1} 0", thread, frame), cb, client)
        {
        }

        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_READ;
            }
        }

        /// <summary>
        /// The trailing 0 in the command asks GDB for names only, without values.
        /// </summary>
        public override bool ParseResult(string result)
        {
            CyGdbResult parser = new CyGdbResult();
            CyReturnedVariableList varList = null;
            CyErr error = parser.Parse(result);

            if (error.IsOk)
            {
                if (parser["locals"].IsResultList)
                {
                    IList<CyGdbResult> localValues = parser["locals"].ResultList;
                    string[] varNames = new string[localValues.Count];

                    for (int ii = 0; ii < localValues.Count; ++ii)
                    {
                        CyGdbResult    local = localValues[ii];

                        if (local.IsString("name"))
                        {
                            varNames[ii] = local["name"].String;
                        }
                        else
                        {
                            string msg = string.Format(resource.MiResponseExpectedValue, "name");
                            error = new CyErr(msg);
                            // A single unnamed entry discards the whole list rather than returning
                            // a partial one.
                            break;
                        }
                    }

                    if (error.IsOk)
                    {
                        varList = new CyReturnedVariableList(varNames);
                    }
                }
                else
                {
                    string msg = string.Format(resource.MiResponseExpectedValue, "locals");
                    error = new CyErr(msg);
                }
            }

            // The callback always runs once, and varList is null whenever error is not Ok.
            Callback.Invoke(error, Client, varList);

            return error.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback.Invoke(error, Client, null);
        }

    }
}
