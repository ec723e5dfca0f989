/*
 * A catalog client supplies a CyInstBindContext through CreateBindContext.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    public interface ICyComponentCatalogClient
    {
        CyInstBindContext CreateBindContext();
    }
}
