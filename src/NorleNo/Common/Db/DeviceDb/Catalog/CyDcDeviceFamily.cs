/*
 * Represents a marketing family under a base die and stores the block diagram path, the
 * customization flag and the component whitelist text that CyCatalogBuilder reads from XML.
 */
using System;

namespace NorleNo.Common.Db.DeviceDb.Catalog {
    //Marketing Family
    internal class CyDcDeviceFamily : CyDcElementContainer, ICyDcMarketingFamily {
        private readonly string m_blockDiagram;
        private readonly bool m_allowUserCustomization;
        private readonly string m_componentWhitelist;
        internal CyDcDeviceFamily(String name, String displayName, CyDcBaseDie parent, string blockDiagram,
        string defaultDeviceName, bool allowUserCustomization, string componentWhitelist) : base(name, displayName, parent, defaultDeviceName) {
            m_blockDiagram = blockDiagram;
            m_allowUserCustomization = allowUserCustomization;
            m_componentWhitelist = componentWhitelist;
        }

        public ICyDcHardwareDie HardwareDie {
            // The cast always succeeds because the constructor only accepts a CyDcBaseDie parent,
            // which implements ICyDcHardwareDie.
            get { return (ICyDcHardwareDie)Parent; }
        }

        public string BlockDiagramImagePath {
            get { return m_blockDiagram; }
        }

        public bool AllowUserCustomization {
            get { return m_allowUserCustomization; }
        }
        
        public bool SupportsComponentWhitelist {
            // Whitelisting counts as supported only when the whitelist string is neither null nor
            // empty.
            get { return !string.IsNullOrEmpty(m_componentWhitelist); }
        }
        
        public string ComoponentWhitelist {
            get { return m_componentWhitelist; }
        }
    }
}
