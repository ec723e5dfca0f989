/*
 * Serves as the argument object for both bootloader providers and bootloadable providers, and
 * exposes only the instance query it receives.
 */
using NorleNo.Extensions.Gde;
using NorleNo.Extensions.Common;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyLoaderLoadableArgs : ICyBootloaderProviderArgs_v1, ICyBootloadableProviderArgs_v1
    {
        public CyLoaderLoadableArgs(ICyInstQuery_v1 query)
        {
            InstQuery = query;
        }

        public ICyInstQuery_v1 InstQuery { get; private set; }
    }
}
