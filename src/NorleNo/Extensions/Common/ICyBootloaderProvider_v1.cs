/*
 * Pairs an argument interface carrying an instance query with a provider returning bootloader data
 * by out parameter and a CyCustErr status.
 */
using NorleNo.Extensions.Gde;

namespace NorleNo.Extensions.Common
{
    public interface ICyBootloaderProviderArgs_v1
    {
        ICyInstQuery_v1 InstQuery { get; }
    }

    public interface ICyBootloaderProvider_v1
    {
        CyCustErr GetBootloaderData(ICyBootloaderProviderArgs_v1 args, out CyBootloaderData_v1 data);
    }
}
