/*
 * Steps the program over one source line with -exec-next, classed as RUN. The reply is only
 * checked to parse, and the status goes to the client's callback.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;

namespace NorleNo.Common.Debugger.GDB.MI
{
    class CyGdbNextCommand<TClient> : CyGdbCommand<NoReturnReply<TClient>, TClient> 
    {
        /// <summary>
        /// With a thread, GDB steps that thread; for example, thread 2 gives "-exec-next --thread
        /// 2". The other constructor leaves out the option and lets GDB choose the thread.
        /// </summary>
        public CyGdbNextCommand(int thread, NoReturnReply<TClient> cb, TClient client) :
            base(String.Format("-exec-next --thread {0}", thread), cb, client)
        {
        }
        
        public CyGdbNextCommand(NoReturnReply<TClient> cb, TClient client) :
            base(String.Format("-exec-next"), cb, client)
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
