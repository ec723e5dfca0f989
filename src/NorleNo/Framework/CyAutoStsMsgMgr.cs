/*
 * Installs a caller's status-message handler. SetStatusMsgHandler wraps it in a CyAutoStsMsgDisp
 * and makes that the current application's attended display.
 */
using NorleNo.Common.Base;
using NorleNo.Extensions.Common;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    public class CyAutoStsMsgMgr : CyAutoFwkBase, ICyAutoStsMsgMgr
    {
        public CyAutoStsMsgMgr(WellaTo fwk)
            : base(fwk){}

        public CyAutoErr SetStatusMsgHandler(CyAutoStsMsgHandler handler)
        {
            CyAutoErr err = SafeCall(() =>
            {
               CyApp app = CyApp.GetCurrentApp();
               app.MessageManager.SetAttendedDisplay(new CyAutoStsMsgDisp(handler));
               return CyAutoErr.OK;
            });

            return err;
        }
    }
}
