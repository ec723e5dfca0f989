/*
 * Event arguments carrying the single catalog device an event concerns, set at construction and
 * read-only afterward.
 */
using System;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class CyDeviceEventArgs : EventArgs
    {
        private ICyDcDevice m_device;
        
        public ICyDcDevice Device
        {
            get { return m_device; }
        }
        
        public CyDeviceEventArgs(ICyDcDevice device)
        {
            m_device = device;
        }
    }
}
