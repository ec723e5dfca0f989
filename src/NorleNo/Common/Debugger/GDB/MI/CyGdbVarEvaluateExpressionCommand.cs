/*
 * Reads the current value of a GDB variable object with -var-evaluate-expression and keeps it in
 * ResultValue for a command chained after it, such as the list-children command that reads it. A
 * successful parse calls no callback; only failures reach the client, with null data.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;
namespace NorleNo.Common.Debugger.GDB.MI
{
    class CyGdbVarEvaluateExpressionCommand <TClient> : 
        CyGdbCommand<ReturnedDataReply<CyReturnedValueType, TClient>, TClient>
    {
        /// <summary>
        /// Starts empty and is replaced only by a successful parse.
        /// </summary>
        private string m_value;
        
        public CyGdbVarEvaluateExpressionCommand 
                (string name,
                ReturnedDataReply<CyReturnedValueType, TClient> cb,
                TClient client) :
            base(String.Format("-var-evaluate-expression {0}", name), cb, client)
        {
            m_value = String.Empty;
        }
        
        public string ResultValue 
        {
            get
            {
                return m_value;
            }
        }

        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_READ;
            }
        }
        
        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse (result);
            if (err.IsOk)
            {
                m_value = gdbResult["value"].String;
            }
            else
            {
                // The failure goes through ReportError, so the client gets the same null reply as
                // on the error path.
                ReportError(err);
            }

            return err.IsOk;
        }
        
        public override void ReportError (CyErr error)
        {
            Callback(error, Client, null);
        }
    }
}
