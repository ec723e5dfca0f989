/*
 * Assigns a new value to a GDB variable object with -var-assign; the name and expression are
 * inserted as given, separated by a space. ParseResult calls the client's callback only when the
 * reply fails to parse, and then with no data. On success it calls no callback and just returns
 * true.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;

namespace NorleNo.Common.Debugger.GDB.MI
{
    class CyGdbVarAssignCommand <Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedVariableList, Tclient>, Tclient>
    {
        public CyGdbVarAssignCommand
                (string name,
                string expression,
                ReturnedDataReply<CyReturnedVariableList, Tclient> cb,
                Tclient client) :
            base(String.Format(
                    "-var-assign {0} {1}",
                    name,
                    expression),
                cb, client)
        {
        }

        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_WRITE;
            }
        }

        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse(result);

            if (err.IsNotOk)
            {
                // A failure of var-assign only sets the status of the operation - there is no value
                // that comes back (where we normally set reply)
                Callback(err, Client, null);
            }
            return err.IsOk;
        }

        /// <summary>
        /// The error path also sends null, like the failure branch of ParseResult.
        /// </summary>
        public override void ReportError(CyErr error)
        {
            Callback(error, Client, null);
        }
    }
}
