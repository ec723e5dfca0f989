/*
 * Installs a CyAutoStsMsgHandler for status messages and returns a CyAutoErr.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoStsMsgMgr
    {
        CyAutoErr            SetStatusMsgHandler                (CyAutoStsMsgHandler handler);
    }
}
