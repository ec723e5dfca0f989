/*
 * Carries a chosen protection level and the first and last rows it applies to; the editor passes
 * these to the model, which updates rows start through end inclusive.
 */
using System;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.FlashSecurity
{
    internal class CyFlashSecurityEventArgs : EventArgs
    {
        public CyFlashProtectionLevel Level { get; private set; }
        public uint StartRowNum { get; private set; }
        public uint EndRowNum { get; private set; }

        public CyFlashSecurityEventArgs(CyFlashProtectionLevel level, uint startRowNum, uint endRowNum)
        {
            Level = level;
            StartRowNum = startRowNum;
            EndRowNum = endRowNum;
        }        
    }   //end class CyFlashSecurityEventArgs
}   //end namespace NorleNo.Device.FitLib.DesignWideResources.FlashSecurity
