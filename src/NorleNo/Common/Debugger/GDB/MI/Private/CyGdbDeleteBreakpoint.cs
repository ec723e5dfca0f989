using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    /// <summary>
    /// Example: 7 gives "-break-delete 7", and -1 gives "-break-delete " with no number.
    /// </summary>
    public class CyGdbDeleteBreakpoint<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        #region Constructor
        /// <summary>
        /// Use -1 for number to delete all breakpoints
        /// </summary>
        /// <param name="number">the breakpoint number</param>
        /// <param name="cb">the callback to be called when finished</param>
        /// <param name="client">the extra data to be passed to the callback</param>
        public CyGdbDeleteBreakpoint(int number, NoReturnReply<Tclient> cb, Tclient client)
            : base(string.Format("-break-delete {0}", number != -1 ? number.ToString() : ""), cb, client)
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
}
