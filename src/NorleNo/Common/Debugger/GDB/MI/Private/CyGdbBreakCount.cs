/*
 * Two GDB/MI commands that make a breakpoint skip a number of hits with -break-after.
 * CyGdbBreakCount takes the breakpoint number directly. CyGdbBreakCountCreate takes a pending
 * break command and builds its text from that command's BreakPoint when CommandString is read.
 * Each turns the reply into a success or error for its callback, and the Create variant also
 * returns the break command's BreakPoint, on errors as well.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbBreakCount<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        #region Constructor
        /// <summary>
        /// For number 3 and count 5 the text is "-break-after 3 5".
        /// </summary>
        public CyGdbBreakCount(int number, uint count, NoReturnReply<Tclient> cb, Tclient client)
            : base(string.Format("-break-after {0} {1}", number.ToString(), count.ToString()), cb, client)
        {
        }
        #endregion
        #region CyGdbCommand implementation

        public override CyGdbCommandType CommandType
        {
            get { return CyGdbCommandType.BREAK; }
        }

        public override bool ParseResult(string result)
        {
            CyGdbResult resultVals = new CyGdbResult();
            CyErr error = resultVals.Parse(result);
            Callback(error, Client);
            return error.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, Client);
        }
        #endregion
    }

	/// <summary>
    /// Command class for creating break counts when you already have a breakpoint
    /// </summary>
    public class CyGdbBreakCountCreate<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedBreakPoint, Tclient>, Tclient>
    {
        private CyGdbBreakCommand<Tclient> m_cmd;
        private uint m_count;
        #region Constructor
        public CyGdbBreakCountCreate(CyGdbBreakCommand<Tclient> cmd, uint count, ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base("-break-after -1", cb, client)
        {
            m_cmd = cmd;
            m_count = count;
        }
        #endregion
        #region CyGdbCommand implementation

        public override CyGdbCommandType CommandType
        {
            get { return CyGdbCommandType.BREAK; }
        }

        public override string CommandString
        {
            get
            {
                // The tag is read at the moment this is built, so the break command must have
                // parsed its reply and set BreakPoint first; count 5 on tag 7 gives "-break-after
                // 7 5".
                return "-break-after " + m_cmd.BreakPoint.BackendTag.ToString() + " " + m_count;
            }
        }

        public override bool ParseResult(string result)
        {
            CyGdbResult resultVals = new CyGdbResult();
            CyErr error = resultVals.Parse(result);
            Callback(error, Client, m_cmd.BreakPoint);
            return error.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, Client, m_cmd.BreakPoint);
        }
        #endregion
    }
}
