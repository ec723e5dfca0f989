/*
 * Moves execution of the stopped program to a given source line with GDB's console "jump" command,
 * wrapped in an MI -interpreter-exec request. The reply is only checked to parse, and the client's
 * callback then receives the status.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;

namespace NorleNo.Common.Debugger.GDB.MI
{
    class CyGdbJumpCommand<TClient> : CyGdbCommand<NoReturnReply<TClient>, TClient> 
    {
        private CyGdbInterface.BreakpointHit m_bptHit;
        private string m_file;
        private int m_line;

        public CyGdbJumpCommand(String file, int line, int thread, NoReturnReply<TClient> cb, TClient client,
            CyGdbInterface.BreakpointHit bptHit) :
            base(String.Format(
"-interpreter-exec console \"jump \\\"{0}\\\":{1}\"", 
                CyGdbCommand.EscapeSlashes(file), line), 
                cb, client)
        {
            m_bptHit = bptHit;
            m_file = file;
            m_line = line;
            ZalroVio.SuppressUnused(thread); /* Not used */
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
