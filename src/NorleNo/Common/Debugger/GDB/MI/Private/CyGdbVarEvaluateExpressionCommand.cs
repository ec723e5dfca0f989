/*
 * Sends "-var-evaluate-expression" for a variable object and keeps the value text in ResultValue.
 * A successful parse does not call the callback; the value is read later by another command, such
 * as CyGdbVarListChildrenCommand through EvalCommand. A failed parse goes through ReportError,
 * which calls the callback with null data.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbVarEvaluateExpressionCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedValueType, Tclient>, Tclient>
    {
        private string m_value;

        public CyGdbVarEvaluateExpressionCommand( string name, ReturnedDataReply<CyReturnedValueType, Tclient> cb, Tclient client )
        :
            base
            (
                string.Format( "-var-evaluate-expression {0}", name ),
                cb,
                client
            )
        {
            // Starts empty so that a reader gets an empty string, not null, if no successful reply
            // has arrived.
            m_value = string.Empty;
        }

        public string ResultValue { get { return m_value; } }

        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_READ;
            }
        }

        public override bool ParseResult(string result)
        {
            CyGdbResult resultList = new CyGdbResult();
            CyErr err = resultList.Parse(result);

            if (err.IsOk)
            {
                // No callback on success: the stored value is picked up by the command that reads
                // ResultValue.
                m_value = resultList["value"].String;
            }
            else
            {
                ReportError(err);
            }
            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, Client, null);
        }
    }
}
