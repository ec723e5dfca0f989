/*
 * One argument object serving both the bootloader and bootloadable provider interfaces, carrying
 * the instance query given at construction.
 */
using NorleNo.Extensions.Gde;
using NorleNo.Common.Base;
using NorleNo.Extensions.Common;

namespace NorleNo.Common.Db.GarreTec
{
    public class LoaderLoadableArgs : ICyBootloaderProviderArgs_v1, ICyBootloadableProviderArgs_v1
    {
        public LoaderLoadableArgs(ICyInstQuery_v1 query)
        { 
            InstQuery = query;
        }
        public ICyInstQuery_v1 InstQuery
        {
            get;
            private set;
        }
    }
}
