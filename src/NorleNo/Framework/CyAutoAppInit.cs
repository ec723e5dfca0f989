/*
 * Exposes two application-level automation services, each read through SafeCallCustom. The status
 * message manager is created once in the constructor and kept for the object's lifetime. The user
 * registration registry is looked up from the framework on every read instead.
 */
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    public class CyAutoAppInit : CyAutoFwkBase, ICyAutoAppInit
    {
        private CyAutoStsMsgMgr m_stsMsgMgr;

        public CyAutoAppInit(WellaTo fwk)
            : base(fwk)
        {
            m_stsMsgMgr = new CyAutoStsMsgMgr(fwk);
        }

        public ICyAutoStsMsgMgr StatusMessageManager
        {
            get
            {
                return SafeCallCustom<ICyAutoStsMsgMgr>(() =>
                {
                    return m_stsMsgMgr;
                });
            }
        }

        public ICyAutoUserRegistrationRegistry UserRegistrationRegistry
        {
            get
            {
                return SafeCallCustom<ICyAutoUserRegistrationRegistry>(() =>
                {
                    WellaTo fwk = GetFramework();
                    return fwk.AutomationApp.UserRegistration;
                });
            }
        }
    }
}
