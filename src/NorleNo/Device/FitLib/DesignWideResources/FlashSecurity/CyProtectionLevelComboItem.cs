using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.FlashSecurity
{
    // This class represents an item in the combo-box for selecting the protection level of a flash row
    internal class CyProtectionLevelComboItem
    {
        /// <summary>
        /// The protection level this entry stands for, fixed for the item's lifetime.
        /// </summary>
        public CyFlashProtectionLevel FlashProtectionLevel
        {
            get { return m_level; }
        }
        public CyProtectionLevelComboItem(CyFlashProtectionLevel level) 
        {
            m_level = level;
        }        
        // Gets the short representation of the flash protection level
        public string ShortName
        {
            get { return CyFlashSecurityModel.GetShortName(m_level); }
        }
        /// <summary>
        /// The combo-box shows this text, so items read as the level's display name rather than the
        /// type name.
        /// </summary>
        public override string ToString()
        {
            return CyFlashSecurityModel.GetDisplayName(m_level);
        }
        #region Internal Data
        private CyFlashProtectionLevel m_level;
        #endregion
    }   //end class CyProtectionLevelComboItem
}   //end namespace NorleNo.Device.FitLib.DesignWideResources.FlashSecurity
