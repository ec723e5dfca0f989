/*
 * A provider receives instance, terminal and device queries in one args object and returns a
 * sequence of CyDRCInfo_v1 entries.
 */
using System.Collections.Generic;

using NorleNo.Extensions.Gde;

namespace NorleNo.Extensions.Gde
{
    public interface ICyDRCProviderArgs_v1
    {
        ICyInstQuery_v1 InstQueryV1 { get; }
        ICyTerminalQuery_v1 TermQueryV1 { get; }
        ICyDeviceQuery_v1 DeviceQueryV1 { get; }
    }

    public interface ICyDRCProvider_v1
    {
        IEnumerable<CyDRCInfo_v1> GetDRCs(ICyDRCProviderArgs_v1 args);
    }
}
