/*
 * Protects flash by row. Rows run from MinRow to MaxRow, a level can be tested for support before
 * it is set, and the current protection comes back as a map keyed by row number.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoDwrCategoryFlashSecurity : ICyAutoDwrCategory
    {
        UInt32 MinRow { get; }

        UInt32 MaxRow { get; }

        UInt32 FlashRowSize { get; }

        Boolean IsFlashProtectionLevelSupported(CyAutoDwrFlashProtectionLevel level);

        CyAutoErr GetFlashProtection(out Dictionary<UInt32, CyAutoDwrFlashProtectionLevel> protection);

        CyAutoErr SetFlashProtectionLevel(UInt32 startRowNum, UInt32 endRowNum, CyAutoDwrFlashProtectionLevel protection);
    }
}
