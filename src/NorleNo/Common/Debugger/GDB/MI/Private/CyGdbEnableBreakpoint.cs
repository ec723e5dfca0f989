/*
 * Commands that switch a breakpoint on or off. CyGdbEnableBreakpoint sends -break-enable or
 * -break-disable for a known number. CyGdbDisableBreakpointCreate disables the breakpoint of a
 * pending break command: it builds its text from that command's BreakPoint when CommandString is
 * read and returns that BreakPoint to its callback. Replies are parsed only for success or error.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbEnableBreakpoint<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        #region Constructor
        /// <summary>
        /// state true with number 4 gives "-break-enable 4"; false gives "-break-disable 4".
        /// </summary>
        public CyGdbEnableBreakpoint(int number, bool state, NoReturnReply<Tclient> cb, Tclient client)
            : base(string.Format("-break-{0} {1}", state ? "enable" : "disable", number.ToString()), cb, client)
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
    /// Command class for disabling a breakpoint when you already have one
    /// </summary>
    public class CyGdbDisableBreakpointCreate<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedBreakPoint, Tclient>, Tclient>
    {
        private CyGdbBreakCommand<Tclient> m_cmd;
        #region Constructor
        public CyGdbDisableBreakpointCreate(CyGdbBreakCommand<Tclient> cmd, ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
            : base("-break-disable -1", cb, client)
        {
            m_cmd = cmd;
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
                // BackendTag is read each time this is read, so the break command must have set
                // BreakPoint already; tag 7 gives "-break-disable 7".
                return "-break-disable " + m_cmd.BreakPoint.BackendTag.ToString();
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
            // The break command's BreakPoint goes to the callback on errors too.
            Callback(error, Client, m_cmd.BreakPoint);
        }
        #endregion
    }
}
