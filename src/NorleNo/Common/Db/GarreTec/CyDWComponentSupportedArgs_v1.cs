using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// What a design-wide component is asked whether it supports a device with: a query of that
    /// device.
    /// </summary>
    public class CyDWComponentSupportedArgs_v1 : ICyDWComponentSupportedArgs_v1
    {
        private readonly ICyDeviceQuery_v1 m_devQuery;

        public CyDWComponentSupportedArgs_v1(ICyDcDevice device)
        {
            m_devQuery = new CyDeviceQuery(device);
        }

        public ICyDeviceQuery_v1 DeviceQureyV1
        {
            get { return m_devQuery; }
        }
    }
}
