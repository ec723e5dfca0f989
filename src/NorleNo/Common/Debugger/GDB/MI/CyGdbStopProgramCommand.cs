/*
 * Ends the running program with -exec-abort, classed as BREAK. The reply is only checked to parse,
 * and the resulting status goes to the client's callback.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;

namespace NorleNo.Common.Debugger.GDB.MI
{
    class CyGdbStopProgramCommand<TClient> : CyGdbCommand<NoReturnReply<TClient>, TClient> 
    {
        public CyGdbStopProgramCommand(NoReturnReply<TClient> cb, TClient client) :
            base(String.Format("-exec-abort"), cb, client)
        {
        }
        
        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.BREAK;
            }
        }
        
        /// <summary>
        /// No reply fields are read; the status is the parse result.
        /// </summary>
        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse (result);
            
            Callback(err, Client);
            
            return err.IsOk;
        }
        
        public override void ReportError (CyErr error)
        {
            Callback(error, Client);
        }
    }
}
