/*
 * Sends a target monitor command to GDB: the text is prefixed with "monitor ", turned into a C
 * string and wrapped in -interpreter-exec console. No client is kept. The callback receives the
 * status together with the text gathered in m_output, joined with no separator.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI
{
    class CyGdbMonitorCommand : CyGdbCommand<Action<CyErr, String>, Object>
    {
        public CyGdbMonitorCommand (string cmd, Action<CyErr, String> cb) :
            base(FormatCommand(cmd), cb, null)
        {
        }

        /// <summary>
        /// Example: "reset" becomes -interpreter-exec console followed by the C-string form of
        /// "monitor reset".
        /// </summary>
        private static string FormatCommand(string monCmd)
        {
            string m = "monitor " + monCmd;
            return "-interpreter-exec console " + ZalroVioUtil.MakeCString(m);
        }

        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.UNKNOWN;
            }
        }

        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse(result);

            Callback(err, String.Join("", m_output));

            return err.IsOk;
        }

        /// <summary>
        /// Errors also carry the text gathered in m_output so far.
        /// </summary>
        public override void ReportError(CyErr error)
        {
            Callback(error, String.Join("", m_output));
        }

    }
    
}
