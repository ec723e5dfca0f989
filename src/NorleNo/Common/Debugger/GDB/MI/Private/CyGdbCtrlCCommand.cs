/*
 * Interrupt command sent with empty text and typed INTERRUPT; its reply is parsed only for success
 * or error.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbCtrlCCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        #region Constructors
        public CyGdbCtrlCCommand(NoReturnReply<Tclient> cb, Tclient client)
            : base(string.Empty, cb, client)
        {
        }
        #endregion

        #region CyGdbCommand implementation

        public override CyGdbCommandType CommandType
        {
            get { return CyGdbCommandType.INTERRUPT; }
        }

        public override bool ParseResult(string result)
        {
            CyGdbResult resultVals = new CyGdbResult();
            CyErr error = resultVals.Parse(result);
            if (Callback != null)
            {
                // Inside a chain only the last command reports, so the caller gets one callback; a
                // command outside a chain always reports when a callback is set.
                if (!PartOfChain || EndOfChain)
                {
                    Callback(error, Client);
                }
            }
            return error.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            // Errors reach the callback whether or not the command is in a chain.
            if (Callback != null) { Callback(error, Client); }
        }
        #endregion
    }
}
