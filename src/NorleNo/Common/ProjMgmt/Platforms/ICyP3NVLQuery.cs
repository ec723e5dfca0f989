/*
 * Reads five separate settings, each through an out parameter, with every call returning a CyErr
 * for its outcome.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    public interface ICyP3NVLQuery
    {
        CyErr GetXresmen(out bool xresmen);
        CyErr GetDps(out int dps);
        CyErr GetCfgSpeed(out bool cfgSpeed);
        CyErr GetWoNvl(out uint woNvl);
        CyErr GetCustNvl(out byte[] custNvl);
    }
}
