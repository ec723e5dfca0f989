/*
 * Builds the GDB/MI command that resumes execution, either for all threads or for a single one,
 * and an interrupt command. Each command parses its reply and reports the result to a callback
 * that takes no data.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI
{
    internal class CyGdbContinueCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        public const string CMD_STRING = "-exec-continue";
        /// <summary>
        /// Example: thread 2 gives -exec-continue --thread 2; the other constructor sends the bare
        /// command.
        /// </summary>
        public CyGdbContinueCommand(int thread, NoReturnReply<Tclient> cb, Tclient client)
            : base(String.Format("{0} --thread {1}", CMD_STRING, thread), cb, client)
        { }
        public CyGdbContinueCommand(NoReturnReply<Tclient> cb, Tclient client)
            : base(CMD_STRING, cb, client)
        { }

        public override CyGdbCommandType CommandType { get { return CyGdbCommandType.RUN; } }

        public override bool ParseResult(string result, System.Collections.Generic.IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse(result);
            Callback(err, this.Client);
            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, this.Client);
        }
    }

    /// <summary>
    /// Carries an empty command string, so only its INTERRUPT type sets it apart.
    /// </summary>
    internal class CyGdbCtrlCCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        public CyGdbCtrlCCommand(NoReturnReply<Tclient> cb, Tclient client)
            : base(string.Empty, cb, client)
        { }

        public override CyGdbCommandType CommandType { get { return CyGdbCommandType.INTERRUPT; } }

        public override bool ParseResult(string result, System.Collections.Generic.IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse(result);
            if (this.Callback != null)
            {
                // Within a chain only the last command reports success, so the client is called
                // once; ReportError reports errors in any position.
                if (!PartOfChain || this.EndOfChain)
                {
                    this.Callback(err, this.Client);
                }
            }
            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            if (this.Callback != null)
                Callback(error, this.Client);
        }
    }
}
