/*
 * Pairs an argument interface carrying an instance query with a provider that returns bootloadable
 * data through an out parameter plus a CyCustErr status.
 */
using NorleNo.Extensions.Gde;

namespace NorleNo.Extensions.Common
{
    public interface ICyBootloadableProviderArgs_v1
    {
        ICyInstQuery_v1 InstQuery { get; }
    }

    public interface ICyBootloadableProvider_v1
    {
        CyCustErr GetBootloadableData(ICyBootloadableProviderArgs_v1 args, out CyBootloadableData_v1 data);
    }
}
