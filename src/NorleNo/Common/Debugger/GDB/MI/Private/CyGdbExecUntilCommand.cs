/*
 * Runs until a given source line with -exec-until, optionally limited to one thread, and passes
 * the parse result of the reply to the callback.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbExecUntilCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        #region Constructors
        public CyGdbExecUntilCommand(string filename, int line, int thread, NoReturnReply<Tclient> cb, Tclient client)
            : base(string.Format("-exec-until --thread {0} \"{1}\":{2}", thread, CyGdbCommand.EscapeSlashes(filename), line.ToString()), cb, client)
        {
        }
        /// <summary>
        /// Same location form with no --thread option.
        /// </summary>
        public CyGdbExecUntilCommand(string filename, int line, NoReturnReply<Tclient> cb, Tclient client)
            : base(string.Format("-exec-until \"{0}\":{1}", CyGdbCommand.EscapeSlashes(filename), line.ToString()), cb, client)
        {
        }
        #endregion

        #region CyGdbCommand implementation

        public override CyGdbCommandType CommandType
        {
            get { return CyGdbCommandType.RUN; }
        }

        public override bool ParseResult(string result)
        {
            CyGdbResult resultVals = new CyGdbResult();
            CyErr error = resultVals.Parse(result);
            // The callback is called without a null check.
            Callback(error, Client);
            return error.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, Client);
        }
        #endregion
    }
}
