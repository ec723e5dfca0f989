/*
 * Read-only queries for boot settings: compression, DMA, ECC support and use, and storing
 * configuration in ECC.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    public interface ICyBootConfigurationQuery
    {
        bool CompressionEnabled { get; }
        bool DmaEnabled { get; }
        bool EccSupported { get; }
        bool EccEnabled { get; }
        bool StoreConfigInEcc { get; }
    }
}
