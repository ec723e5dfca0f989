using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// A pairing of a target kit and a part.
    /// </summary>
    public class CyTargetKit
    {
        private bool m_lastUsed;

        /// <summary>
        /// Pass lastUsed as true to mark this entry as the last one used in its list.
        /// </summary>
        public CyTargetKit(CyKitInfo k, ICyDcDevice part, bool lastUsed = false)
        {
            Kit = k;
            Part = part;
            m_lastUsed = lastUsed;
        }

        private CyKitInfo Kit { get; set; }

        public ICyDcDevice Part { get; private set; }

        /// <summary>
        /// Gets the combined part and kit display name.
        /// </summary>
        /// <returns>Display name.</returns>
        public override string ToString()
        {
            // Only the last-used entry gets the resource prefix, for example "Last used: " before
            // the name.
            string lu = m_lastUsed ? CyPrjMgmtResource.LastUsed + ": " : string.Empty;
            return string.Format("{0}{1}", lu, Name);
        }

        /// <summary>
        /// Returns the kit and module name combined as the display name.
        /// </summary>
        public string Name
        {
            // Kit name followed by the part's marketing category in brackets, e.g. "Kit
            // (Category)".
            get { return string.Format("{0} ({1})", Kit.DisplayName, CyDcUtils.GetPreferredMarketingCategory(Part)); }
        }
    }

    /// <summary>
    /// Represents a target module.
    /// </summary>
    public class CyTargetModule
    {
        private bool m_lastUsed;

        /// <summary>
        /// Pass lastUsed as true to mark this module as the last one used in its list.
        /// </summary>
        public CyTargetModule(ICyDcDevice part, bool lastUsed = false)
        {
            Part = part;
            m_lastUsed = lastUsed;
        }

        public ICyDcDevice Part { get; private set; }
        public override string ToString()
        {
            string lu = m_lastUsed ? CyPrjMgmtResource.LastUsed + ": " : string.Empty;
            return string.Format("{0}{1}", lu, Name);
        }

        public string Name
        {
            // The module is shown by part number alone.
            get { return Part.PartNumber; }
        }
    }
}
