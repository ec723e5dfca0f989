/*
 * Resumes execution with -exec-continue, either for a given thread through --thread or with no
 * thread option. The parse result of the reply is passed to the callback.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbContinueCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        public const string CMD_STRING = "-exec-continue";
        #region Constructors
        /// <summary>
        /// Thread 2 gives "-exec-continue --thread 2".
        /// </summary>
        public CyGdbContinueCommand(int thread, NoReturnReply<Tclient> cb, Tclient client)
            : base(string.Format("{0} --thread {1}", CMD_STRING, thread), cb, client)
        {
        }

        public CyGdbContinueCommand(NoReturnReply<Tclient> cb, Tclient client)
            : base(CMD_STRING, cb, client)
        {
        }
        #endregion

        public override CyGdbCommandType CommandType
        {
            get { return CyGdbCommandType.RUN; }
        }

        public override bool ParseResult(string result)
        {
            CyGdbResult resultVals = new CyGdbResult();
            CyErr error = resultVals.Parse(result);
            // The callback is called without a null check, so one must be supplied.
            Callback(error, Client);
            return error.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, Client);
        }
    }
}
