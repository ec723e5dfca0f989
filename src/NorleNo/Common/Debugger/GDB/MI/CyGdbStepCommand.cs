/*
 * Steps the program by one source line with -exec-step, entering called functions, classed as RUN.
 * The reply is only checked to parse, and the status goes to the client's callback.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;

namespace NorleNo.Common.Debugger.GDB.MI
{
    class CyGdbStepCommand<TClient> : CyGdbCommand<NoReturnReply<TClient>, TClient> 
    {
        /// <summary>
        /// For example, thread 2 gives "-exec-step --thread 2". The constructor without a thread
        /// leaves out the option, so GDB uses its current thread.
        /// </summary>
        public CyGdbStepCommand(int thread, NoReturnReply<TClient> cb, TClient client) :
            base(String.Format("-exec-step --thread {0}", thread), cb, client)
        {
        }
        
        public CyGdbStepCommand(NoReturnReply<TClient> cb, TClient client) :
            base(String.Format("-exec-step"), cb, client)
        {
        }
        
        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.RUN;
            }
        }
        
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
