/*
 * Asks GDB whether a variable object can be edited, using -var-show-attributes, and keeps the
 * answer in ResultEditable for a command chained after it to read. A successful parse calls no
 * callback. Failures go through ReportError, which reaches the client only when a callback is set.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;
using NorleNo.Common.Base;
namespace NorleNo.Common.Debugger.GDB.MI
{
    class CyGdbVarShowAttributesCommand<Tclient> : 
        CyGdbCommand<ReturnedDataReply<CyReturnedValueType, Tclient>, Tclient>
    {
        /// <summary>
        /// False until a successful parse, so a command that has not been parsed, or that failed,
        /// reads as not editable.
        /// </summary>
        bool m_editable;
        
        public CyGdbVarShowAttributesCommand 
                (string name,
                ReturnedDataReply<CyReturnedValueType, Tclient> cb,
                Tclient client) :
            base(String.Format("-var-show-attributes {0}", name), 
                cb, client)
        {
            m_editable = false;
        }
        
        public bool ResultEditable
        {
            get
            {
                return m_editable;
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
                // Only the exact attribute text "editable" sets the flag; any other value, such as
                // "noneditable", clears it.
                m_editable = "editable" == gdbResult["attr"].String;
            }
            else
            {
                ReportError(err);
            }

            return err.IsOk;
        }
        
        public override void ReportError (CyErr error)
        {
            if (Callback != null)
            {
                Callback(error, Client, null);
            }
        }
    }
}
