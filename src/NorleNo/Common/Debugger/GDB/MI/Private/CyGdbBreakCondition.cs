/*
 * Two GDB/MI commands that attach a condition to a breakpoint with -break-condition.
 * CyGdbBreakCondition targets a breakpoint number given up front. CyGdbBreakConditionCreate takes
 * a pending break command and builds its text from that command's BreakPoint when CommandString is
 * read, so it can follow that command once it has parsed its reply. Both parse the reply only for
 * success or error and pass that to the callback, and the Create variant also hands back the break
 * command's BreakPoint.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbBreakCondition<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        #region Constructor
        /// <summary>
        /// With number 3 and cond x &gt; 5 the command text is "-break-condition 3 x &gt; 5"; cond
        /// is inserted unquoted.
        /// </summary>
        public CyGdbBreakCondition(int number, string cond, NoReturnReply<Tclient> cb, Tclient client)
            : base(string.Format("-break-condition {0} {1}", number.ToString(), cond), cb, client)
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
    /// Command class for creating break conditions when you already have a breakpoint
    /// </summary>
    public class CyGdbBreakConditionCreate<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedBreakPoint, Tclient>, Tclient>
    {
        private CyGdbBreakCommand<Tclient> m_cmd;
        private string m_cond;
        #region Constructor
        public CyGdbBreakConditionCreate(CyGdbBreakCommand<Tclient> cmd, string cond, ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base("-break-condition -1", cb, client)
        {
            m_cmd = cmd;
            m_cond = cond;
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
                // BackendTag is read from m_cmd.BreakPoint each time this is read, so the break
                // command must already have set BreakPoint.
                return "-break-condition " + m_cmd.BreakPoint.BackendTag.ToString() + " " + m_cond;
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
