using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Delete the watch expression with the current name
    /// </summary>
    class CyGdbVarDeleteCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        /// <summary>
        /// The name is the GDB variable object name, not the expression.
        /// </summary>
        public CyGdbVarDeleteCommand(
                string name,
                NoReturnReply<Tclient> cb,
                Tclient client) :
            base(String.Format(
                    "-var-delete {0}",
                    name),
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

            if (err.IsOk)
            {
                int nDeleted = 0;

                // A missing or non-integer ndeleted counts as 0.
                if (gdbResult["ndeleted"].IsInteger)
                {
                    nDeleted = gdbResult["ndeleted"].Integer;
                }

                // A failed parse will generate a NOT OK err above, 
                // so if it fell through to the end, we need to check
                // to make sure the variable was deleted
                if (nDeleted == 0)
                {
                    err = new CyErr("No variables deleted");
                }
            }

            Callback(err, Client);

            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, Client);
        }
    }
}
