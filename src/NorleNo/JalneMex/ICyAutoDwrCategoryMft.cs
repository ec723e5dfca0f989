/*
 * Reads and writes string-valued properties of numbered MFT blocks. Each property is addressed by
 * index, config block and property display name.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoDwrCategoryMft : ICyAutoDwrCategory
    {
        uint MftCount { get; }

        CyAutoErr GetValue(uint mft, CyAutoDwrCategoryMftConfig configBlock, string propertyDisplayName, out string value);
        CyAutoErr SetValue(uint mft, CyAutoDwrCategoryMftConfig configBlock, string propertyDisplayName, string value);
        /// <summary>
        /// GetLegalValues returns a list of strings for the same index, block and name triple that
        /// GetValue and SetValue use.
        /// </summary>
        CyAutoErr GetLegalValues(uint mft, CyAutoDwrCategoryMftConfig configBlock, string propertyDisplayName, out IEnumerable<string> legalValues);
        CyAutoErr ResetToDefaults(uint mft, CyAutoDwrCategoryMftConfig configBlock);
    }
}
