/*
 * One method takes an instance query and returns a CyCustErr status on bootloader readiness.
 */
namespace NorleNo.Extensions.Common
{
    using NorleNo.Extensions.Gde;

    public interface ICyBootLoaderSupport
    {
        CyCustErr IsBootloaderReady(ICyInstQuery_v1 inst);
    } 
}
