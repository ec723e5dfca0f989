/*
 * EEPROM contents exchanged as byte arrays from a start address, with CSV import and export, a
 * hex-file switch and display settings.
 */
using System;

namespace NorleNo.JalneMex
{
    public interface ICyAutoDwrCategoryEEPROM : ICyAutoDwrCategory
    {
        uint EepromBaseAddress {get;}
        uint NumAddresses {get;}

        CyAutoErr GetData(out Byte[] data);
        CyAutoErr GetData(uint startAddress, out Byte[] data);
        /// <summary>
        /// The overloads narrow the read, first to a start address and then also to a byte count.
        /// </summary>
        CyAutoErr GetData(uint startAddress, uint numBytes, out Byte[] data);
        CyAutoErr SetData(Byte[] data);
        CyAutoErr SetData(uint startAddress, Byte[] data);

        Boolean IncludeInHexFile {get;set;}

        CyAutoErr ImportFromCsvFile(String csvFile);
        CyAutoErr ExportToCsvFile(String csvFile);

		CyAutoDbgMemoryDataView DataEntrySize {get;set;}
        CyAutoDbgMemoryDataStyle DataEntryFormat {get;set;}
    }
}
