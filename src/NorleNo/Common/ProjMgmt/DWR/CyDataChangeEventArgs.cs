/*
 * Carries a data change notification: a change type plus the resource types it affects, copied
 * once at construction and exposed only through getters.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.DWR
{
    public class CyDataChangeEventArgs : EventArgs
    {
        public CyDWRChangeType DataChangeType
        {
            get { return (m_changeType); }
        }

        public IEnumerable<CyResourceType> ResourceTypes
        {
            get { return (m_resourceTypes); }
        }

        /// <summary>
        /// Both resource-based overloads report a COMPONENT change.
        /// </summary>
        public CyDataChangeEventArgs(CyResourceType resource)
            : this(new CyResourceType[] { resource }, CyDWRChangeType.COMPONENT)
        { }
        public CyDataChangeEventArgs(IEnumerable<CyResourceType> resources)
            : this(resources, CyDWRChangeType.COMPONENT)
        { }
        /// <summary>
        /// The list ends up with one element holding CyResourceType's default value, not an empty
        /// list.
        /// </summary>
        public CyDataChangeEventArgs(CyDWRChangeType changeType)
            : this(new CyResourceType[1], changeType){}

        private CyDataChangeEventArgs(IEnumerable<CyResourceType> resources, CyDWRChangeType changeType)
        {
            // Copying detaches the args from the caller's collection, and a null collection throws
            // here.
            m_resourceTypes = new List<CyResourceType>(resources);
            m_changeType = changeType;
        }

        private List<CyResourceType> m_resourceTypes;
        private CyDWRChangeType m_changeType;
    }
}
