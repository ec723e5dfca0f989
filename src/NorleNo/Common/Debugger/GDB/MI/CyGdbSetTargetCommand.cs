/*
 * Connects GDB to a debug target with -target-select. The caller's target text is appended after
 * one space without quoting, so it can hold several words, such as a connection type and its
 * parameters. Only parse success is checked, and the status goes to the client's callback.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Command for the GDB/MI "-target-select" command
    /// </summary>
    class CyGdbSetTargetCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        public const string CMD_STRING = "-target-select";

        public CyGdbSetTargetCommand(string target,
            NoReturnReply<Tclient> cb, Tclient client) :
            base(String.Format("{0} {1}", CMD_STRING, target),
            cb, client)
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
        /// No reply fields are read; the status is the parse result.
        /// </summary>
        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse(result);

            Callback(err, Client);

            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, Client);
        }
    }
}
