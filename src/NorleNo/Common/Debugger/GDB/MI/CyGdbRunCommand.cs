/*
 * Starts the program with -exec-run, classed as RUN. The reply is only checked to parse, and the
 * status goes to the client's callback.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;

namespace NorleNo.Common.Debugger.GDB.MI
{
    class CyGdbRunCommand<TClient> : CyGdbCommand<NoReturnReply<TClient>, TClient> 
    {
        internal const string CMD_STRING = "-exec-run";

        public CyGdbRunCommand(NoReturnReply<TClient> cb, TClient client) :
            base(CMD_STRING, cb, client)
        {
        }
        
        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.RUN;
            }
        }
        
        /// <summary>
        /// No reply fields are read, so a parse failure is the only error this method can report.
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
