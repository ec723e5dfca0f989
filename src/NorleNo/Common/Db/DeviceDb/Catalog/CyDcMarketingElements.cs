/*
 * Defines the marketing family and marketing series catalog elements, both built on
 * CyDcElementContainer. A family is created with a null parent and reaches its series through the
 * container's child lookups. A series finds its family through GetAncestor and carries display
 * data: a block diagram path, a customization flag and an optional component whitelist.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    internal class CyDcMarketingFamily : CyDcElementContainer, ICyDcMarketingFamily
    {
        internal CyDcMarketingFamily(String name, String legacyName, String defaultDeviceName = null,
            bool shyAwayFromShowingSeries = false)
            : base(name, null, defaultDeviceName)
        {
            LegacyName = legacyName;
            ShyAwayFromShowingSeries = shyAwayFromShowingSeries;
        }

        public bool ShyAwayFromShowingSeries { get; private set; }
        public String LegacyName { get; private set; }

        public IEnumerable<ICyDcMarketingSeries> MarketingSeries { get { return GetChildren<ICyDcMarketingSeries>(); } }

        /// <summary>
        /// Looks the series up by name through the container's GetChild.
        /// </summary>
        public ICyDcMarketingSeries GetMarketingSeries(String seriesName)
        {
            return GetChild<ICyDcMarketingSeries>(seriesName);
        }
    }

    internal class CyDcMarketingSeries : CyDcElementContainer, ICyDcMarketingSeries
    {
        private readonly String m_blockDiagram;
        private readonly bool m_allowUserCustomization;
        private readonly String m_componentWhitelist;

        internal CyDcMarketingSeries(String name, CyDcElementContainer parent, String blockDiagram,
            String defaultDeviceName, bool allowUserCustomization,
            String componentWhitelist)
            : base(name, parent, defaultDeviceName)
        {
            m_blockDiagram = blockDiagram;
            m_allowUserCustomization = allowUserCustomization;
            m_componentWhitelist = componentWhitelist;
        }

        /// <summary>
        /// Looked up through GetAncestor on each read rather than stored in a field.
        /// </summary>
        public ICyDcMarketingFamily MarketingFamily { get { return GetAncestor<CyDcMarketingFamily>(); } }

        public String BlockDiagramImagePath { get { return m_blockDiagram; } }

        public bool AllowUserCustomization { get { return m_allowUserCustomization; } }

        /// <summary>
        /// True only for a non-null, non-empty whitelist, so an empty string counts as having no
        /// whitelist.
        /// </summary>
        public bool SupportsComponentWhitelist { get { return !String.IsNullOrEmpty(m_componentWhitelist); } }

        public string ComoponentWhitelist { get { return m_componentWhitelist; } }
    }
}
