/*
 * Sends "-var-delete" for one variable object and reports success only when GDB says at least one
 * variable was deleted. The callback carries no data and runs once for every reply.
 */
using NorleNo.Common.Base;
namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbVarDeleteCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        public CyGdbVarDeleteCommand(string name, NoReturnReply<Tclient> cb, Tclient client)
        :
            base
            (
                string.Format( "-var-delete {0}", name ),
                cb,
                client
            )
        {
        }

        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_WRITE;
            }
        }

        public override bool ParseResult(string result)
        {
            CyGdbResult resultList = new CyGdbResult();
            CyErr err = resultList.Parse(result);

            if (err.IsOk)
            {
                int numDeleted = 0;
                // If ndeleted is missing or not an integer, numDeleted stays 0 and the delete
                // counts as a failure.
                if (resultList["ndeleted"].IsInteger)
                {
                    numDeleted = resultList["ndeleted"].Integer;
                }
                if (numDeleted == 0)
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
