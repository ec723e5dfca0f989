/*
 * Builds catalog entries for one device line from rows of text fields. One method produces the
 * ordered list of resource keys to display. The other turns a 41-field string row into a part that
 * stores every field, including ones absent from that list: silicon revision, the *_REMOVED
 * counts, required kits and next-best alternative part. The creation method also records each
 * accepted row's family name in a dictionary the caller passes in. It returns null for rows whose
 * required-kit tags are all locked.
 */
using System;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog {
    public partial class CyDcDeviceData {
        #region init utilities
        /// <summary>
        /// Returns a new list on every call. The keys follow the same relative order as their
        /// fields in the row read by CreatePrivoNo3LeopardDevice, from SPEED_MHZ (field 4) through
        /// JTAGID (field 38), skipping the fields that are stored but not listed.
        /// </summary>
        private static NorleNo.Common.Base.CyLinkedList<CyDevCatRscs> CreatePrivoNo3LeopardDisplay()
        {
            NorleNo.Common.Base.CyLinkedList<CyDevCatRscs> disp = new NorleNo.Common.Base.CyLinkedList<CyDevCatRscs>();
            disp.AddLast(CyDevCatRscs.SPEED_MHZ);
            disp.AddLast(CyDevCatRscs.FLASH_BYTES);
            disp.AddLast(CyDevCatRscs.SRAM_BYTES);
            disp.AddLast(CyDevCatRscs.EEPROM_BYTES);
            disp.AddLast(CyDevCatRscs.TRACEBUFF_BYTES);
            disp.AddLast(CyDevCatRscs.DMACHANNELS_COUNT);
            disp.AddLast(CyDevCatRscs.PLL_COUNT);
            disp.AddLast(CyDevCatRscs.DIRDRIVELCD);
            disp.AddLast(CyDevCatRscs.CAPSENSE);
            disp.AddLast(CyDevCatRscs.DSM12_COUNT);
            disp.AddLast(CyDevCatRscs.DSM20_COUNT);
            disp.AddLast(CyDevCatRscs.DAC8_COUNT);
            disp.AddLast(CyDevCatRscs.ANALOGBLOCKS_COUNT);
            disp.AddLast(CyDevCatRscs.DFB_COUNT);
            disp.AddLast(CyDevCatRscs.COMP_COUNT);
            disp.AddLast(CyDevCatRscs.OPAMP_COUNT);
            disp.AddLast(CyDevCatRscs.USB_TYPE);
            disp.AddLast(CyDevCatRscs.CAN20B_COUNT);
            disp.AddLast(CyDevCatRscs.UDB_COUNT);
            disp.AddLast(CyDevCatRscs.TIMERCOUNTERPWM_COUNT);
            disp.AddLast(CyDevCatRscs.GPIO_COUNT);
			disp.AddLast(CyDevCatRscs.SIO_COUNT);
			disp.AddLast(CyDevCatRscs.USBIO_COUNT);
            disp.AddLast(CyDevCatRscs.BOOSTCONVERTER_VOLTS);
            disp.AddLast(CyDevCatRscs.VDDMIN_VOLTS);
            disp.AddLast(CyDevCatRscs.VDDMAX_VOLTS);
            disp.AddLast(CyDevCatRscs.AUTOMOTIVE_QUALIFIED);
            disp.AddLast(CyDevCatRscs.TEMPMIN_CELSIUS);
            disp.AddLast(CyDevCatRscs.TEMPMAX_CELSIUS);
            disp.AddLast(CyDevCatRscs.PACKAGE);
            disp.AddLast(CyDevCatRscs.JTAGID);

            return disp;
        }
        

        /// <summary>
        /// res must hold at least 41 entries, indices 0 to 40. A shorter array throws
        /// IndexOutOfRangeException, first at res[39] in the gate below. familyDict acts as a set
        /// of family names, since every value written is 1. The returned part receives the same
        /// dispRes instance passed in here.
        /// </summary>
        private static CyDcDevice CreatePrivoNo3LeopardDevice(CyDcBaseDie parent, 
                                                   NorleNo.Common.Base.CyLinkedList<CyDevCatRscs> dispRes,
                                                     NorleNo.Common.Base.CyDictionary <string, int> familyDict,
                                                     string[] res) 
        {
            CyDcDevice part;

            // res[39] is the required-kits field. A case-insensitive match with "none" (so "None"
            // or "NONE") admits the row directly. Any other text is parsed into device tags, and
            // the row is admitted only if at least one tag is unlocked. The same raw text is kept
            // as REQUIRED_KITS below.
            if (  (string.Compare(res[39], "none", true) == 0) || (CyDcPlugin.AreAnyDeviceTagsUnlocked(CyDcPlugin.ParseDeviceTagResourceString(res[39]))) )
            {
                string name = res[0];
                string familyName = res[1];
                // Uses the indexer rather than Add so that a family already seen on an earlier row
                // is overwritten instead of being added twice.
                familyDict[familyName] = 1;
                // The status text is matched to an enum name ignoring case, so "active" and
                // "Active" give the same value. Text that matches no name and is not numeric makes
                // Enum.Parse throw ArgumentException, which aborts the whole row.
                CyDcDeviceStatus status = (CyDcDeviceStatus) System.Enum.Parse(typeof(CyDcDeviceStatus), res[2], true);
                NorleNo.Common.Base.CyDictionary<CyDevCatRscs, CyDcResource> res2 = new NorleNo.Common.Base.CyDictionary<CyDevCatRscs, CyDcResource>();
                // Stays empty here; the part gets no per-revision external data from this row.
                NorleNo.Common.Base.CyDictionary<CyDcSiliconRev, NorleNo.Common.Base.CyDictionary <CyDcExternalEnum, object>> external = new NorleNo.Common.Base.CyDictionary<CyDcSiliconRev, NorleNo.Common.Base.CyDictionary <CyDcExternalEnum, object>>();

                // Each index maps to exactly one key, and the values are stored as the raw
                // strings. For example, res[4] becomes SPEED_MHZ and res[37] becomes PACKAGE. If
                // the input column layout changes, every index from here to res[40] must shift
                // with it.
                res2.Add(CyDevCatRscs.SILICON_REVISION, new CyDcResource(Resource1.SILICON_REVISION, res[3]));
                res2.Add(CyDevCatRscs.SPEED_MHZ, new CyDcResource(Resource1.SPEED_MHZ, res[4]));
                res2.Add(CyDevCatRscs.FLASH_BYTES, new CyDcResource(Resource1.FLASH_BYTES, res[5]));
                res2.Add(CyDevCatRscs.SRAM_BYTES, new CyDcResource(Resource1.SRAM_BYTES, res[6]));
                res2.Add(CyDevCatRscs.EEPROM_BYTES, new CyDcResource(Resource1.EEPROM_BYTES, res[7]));
                res2.Add(CyDevCatRscs.TRACEBUFF_BYTES, new CyDcResource(Resource1.TRACEBUFF_BYTES, res[8]));
                res2.Add(CyDevCatRscs.DMACHANNELS_COUNT, new CyDcResource(Resource1.DMACHANNELS_COUNT, res[9]));
                res2.Add(CyDevCatRscs.PLL_COUNT, new CyDcResource(Resource1.PLL_COUNT, res[10]));
                res2.Add(CyDevCatRscs.DIRDRIVELCD, new CyDcResource(Resource1.DIRDRIVELCD, res[11]));
                res2.Add(CyDevCatRscs.CAPSENSE, new CyDcResource(Resource1.CAPSENSE, res[12]));
                res2.Add(CyDevCatRscs.DSM12_COUNT, new CyDcResource(Resource1.DSM12_COUNT, res[13]));
                res2.Add(CyDevCatRscs.DSM20_COUNT, new CyDcResource(Resource1.DSM20_COUNT, res[14]));
                res2.Add(CyDevCatRscs.DAC8_COUNT, new CyDcResource(Resource1.DAC8_COUNT, res[15]));
                res2.Add(CyDevCatRscs.DAC8_REMOVED, new CyDcResource(Resource1.DAC8_REMOVED, res[16]));
                res2.Add(CyDevCatRscs.ANALOGBLOCKS_COUNT, new CyDcResource(Resource1.ANALOGBLOCKS_COUNT, res[17]));
                res2.Add(CyDevCatRscs.ANALOGBLOCKS_REMOVED, new CyDcResource(Resource1.ANALOGBLOCKS_REMOVED, res[18]));
                res2.Add(CyDevCatRscs.DFB_COUNT, new CyDcResource(Resource1.DFB_COUNT, res[19]));
                res2.Add(CyDevCatRscs.COMP_COUNT, new CyDcResource(Resource1.COMP_COUNT, res[20]));
                res2.Add(CyDevCatRscs.COMP_REMOVED, new CyDcResource(Resource1.COMP_REMOVED, res[21]));
                res2.Add(CyDevCatRscs.OPAMP_COUNT, new CyDcResource(Resource1.OPAMP_COUNT, res[22]));
                res2.Add(CyDevCatRscs.OPAMP_REMOVED, new CyDcResource(Resource1.OPAMP_REMOVED, res[23]));
                res2.Add(CyDevCatRscs.USB_TYPE, new CyDcResource(Resource1.USB_TYPE, res[24]));
                res2.Add(CyDevCatRscs.CAN20B_COUNT, new CyDcResource(Resource1.CAN20B_COUNT, res[25]));
                res2.Add(CyDevCatRscs.UDB_COUNT, new CyDcResource(Resource1.UDB_COUNT, res[26]));
                res2.Add(CyDevCatRscs.TIMERCOUNTERPWM_COUNT, new CyDcResource(Resource1.TIMERCOUNTERPWM_COUNT, res[27]));
                res2.Add(CyDevCatRscs.GPIO_COUNT, new CyDcResource(Resource1.GPIO_COUNT, res[28]));
                res2.Add(CyDevCatRscs.SIO_COUNT, new CyDcResource(Resource1.SIO_COUNT, res[29]));
                res2.Add(CyDevCatRscs.USBIO_COUNT, new CyDcResource(Resource1.USBIO_COUNT, res[30]));
                res2.Add(CyDevCatRscs.BOOSTCONVERTER_VOLTS, new CyDcResource(Resource1.BOOSTCONVERTER_VOLTS, res[31]));
                res2.Add(CyDevCatRscs.VDDMIN_VOLTS, new CyDcResource(Resource1.VDDMIN_VOLTS, res[32]));
                res2.Add(CyDevCatRscs.VDDMAX_VOLTS, new CyDcResource(Resource1.VDDMAX_VOLTS, res[33]));
                res2.Add(CyDevCatRscs.AUTOMOTIVE_QUALIFIED, new CyDcResource(Resource1.AUTOMOTIVE_QUALIFIED, res[34]));
                res2.Add(CyDevCatRscs.TEMPMIN_CELSIUS, new CyDcResource(Resource1.TEMPMIN_CELSIUS, res[35]));
                res2.Add(CyDevCatRscs.TEMPMAX_CELSIUS, new CyDcResource(Resource1.TEMPMAX_CELSIUS, res[36]));
                res2.Add(CyDevCatRscs.PACKAGE, new CyDcResource(Resource1.PACKAGE, res[37]));
                res2.Add(CyDevCatRscs.JTAGID, new CyDcResource(Resource1.JTAGID, res[38]));
                res2.Add(CyDevCatRscs.REQUIRED_KITS, new CyDcResource(Resource1.REQUIRED_KITS, res[39]));
                res2.Add(CyDevCatRscs.NEXT_BEST_ALT_PART, new CyDcResource(Resource1.NEXT_BEST_ALT_PART, res[40]));

                // The object is created as a CyDcPart but returned through the CyDcDevice type. It
                // receives the row's resources, the caller's display list and the empty external
                // map.
                part = new CyDcPart(name, parent, familyName, status, res2, dispRes, external);
            }
            else
            {
                // A null result marks a row rejected by the kit gate. Callers must check for null
                // before using the part.
                part = null;
            }

            return part;
        }
        #endregion
    }
}
