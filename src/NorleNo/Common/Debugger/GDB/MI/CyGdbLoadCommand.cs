/*
 * Asks GDB to download the program to the target with -target-download, classed as a data write.
 * Only success or failure reaches the client's callback.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;

namespace NorleNo.Common.Debugger.GDB.MI
{
    class CyGdbLoadCommand<TClient> : CyGdbCommand<NoReturnReply<TClient>, TClient> 
    {
        public CyGdbLoadCommand(NoReturnReply<TClient> cb, TClient client) :
            base(String.Format("-target-download"), cb, client)
        {
        }
        
        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_WRITE;
            }
        }
        
        /// <summary>
        /// Success means only that the MI reply parsed; no fields of the reply are read.
        /// </summary>
        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse (result);
        
            Callback(err, Client);
            
            return err.IsOk;
        }
        
        /// <summary>
        /// Forwards the given error to the same callback that ParseResult uses.
        /// </summary>
        public override void ReportError (CyErr error)
        {
            Callback(error, Client);
        }
    }
}
