/*
 * Lists a thread's stack frames with -stack-list-frames and keeps the parsed reply in Result. On
 * success ParseResult calls no callback itself, so the frames are read from Result. On failure the
 * callback gets an empty call stack.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbGetCallStackCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedCallStack, Tclient>, Tclient>
    {
        private CyGdbResult m_result;

        #region Constructors
        public CyGdbGetCallStackCommand(int thread, ReturnedDataReply<CyReturnedCallStack, Tclient> cb, Tclient client)
            : base(string.Format("-stack-list-frames --thread {0}", thread), cb, client)
        {
        }
        #endregion

        public CyGdbResult Result
        {
            get { return m_result; }
        }

        #region CyGdbCommand implementation

        public override CyGdbCommandType CommandType
        {
            get { return CyGdbCommandType.DATA_READ; }
        }

        public override bool ParseResult(string result)
        {
            // Replaced on every parse, so Result holds the last reply, even a failed one.
            m_result = new CyGdbResult();
            CyErr error = m_result.Parse(result);
            if (error.IsNotOK)
            {
                ReportError(error);
            }

            return error.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            // An error, whether from parsing or from the command, delivers CyCallStack.EMPTY
            // rather than null.
            CyReturnedCallStack retStr = new CyReturnedCallStack(CyCallStack.EMPTY);

            Callback(error, Client, retStr);
        }
        #endregion
    }
}
