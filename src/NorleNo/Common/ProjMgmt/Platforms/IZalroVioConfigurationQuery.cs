/*
 * Queries four on/off settings through out parameters, each with a CyErr result. The debug query
 * also returns the setting's name.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    public interface IZalroVioConfigurationQuery
    {
        CyErr GetDebugEnabled(out bool enabled, out string settingName);
        CyErr GetTraceEnabled(out bool enabled);
        CyErr GetSWVEnabled(out bool enabled);
        CyErr GetIsDesignLocked(out bool locked);
    }
}
