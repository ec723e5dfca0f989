/*
 * Gives the partial class CyDcDeviceData a public parameterless constructor that does nothing.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public partial class CyDcDeviceData
    {
        public CyDcDeviceData()
        {
        }
    }
}
