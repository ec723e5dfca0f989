/*
 * Builds catalog entries for one device family from rows of string fields, where each field sits
 * at the array index of its CyDevCatRscs member. The device factory keeps a row only when its
 * REQUIRED_KITS field is "none" or names at least one unlocked tag. For a kept row it records the
 * family in the caller's shared familyDict, copies the fields into a resource dictionary keyed by
 * the same enum, and wraps them in a CyDcPart; rejected rows yield null. The display factory
 * builds the ordered list of resource keys, which has the shape the device factory takes as
 * dispRes.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public partial class CyDcDeviceData
    {
        /// <summary>
        /// Every field is read by casting its CyDevCatRscs member to int and indexing res, so res
        /// must be long enough for the highest member used here or the read throws
        /// IndexOutOfRangeException. The method returns null when the kit gate rejects the row, so
        /// callers must check for null before using the result.
        /// </summary>
        private static CyDcDevice CreatePrivoNo5PantherDevice(CyDcBaseDie parent, CyLinkedList<CyDevCatRscs> dispRes, CyDictionary<String, int> familyDict, String[] res)
        {
            // Stays null unless the kit check below passes, which gives the method its null result
            // for rejected rows.
            CyDcDevice dev = null;
            // The comparison ignores case, so "none" or "NONE" passes without consulting the
            // plugin. Any other value is parsed into device tags, and the row is kept if any one
            // of them is unlocked.
            if (String.Compare(res[(int) CyDevCatRscs.REQUIRED_KITS], "none", true) == 0 ||
                CyDcPlugin.AreAnyDeviceTagsUnlocked(CyDcPlugin.ParseDeviceTagResourceString(res[(int) CyDevCatRscs.REQUIRED_KITS])))
            {
                String part = res[(int) CyDevCatRscs.PART];
                String family = res[(int) CyDevCatRscs.FAMILY];
                // The dictionary serves as a set, since the stored value is always 1 and only the
                // keys carry meaning. The family is recorded before STATUS is parsed, so a row
                // whose status then fails to parse still leaves its family in familyDict.
                familyDict[family] = 1;

                // The parse ignores case, so "production" matches a member named Production.
                // Unknown or empty text throws ArgumentException, and a null field throws
                // ArgumentNullException. A numeric string such as "7" parses even when no member
                // has that value.
                CyDcDeviceStatus status = (CyDcDeviceStatus)(Enum.Parse(typeof(CyDcDeviceStatus), res[(int)CyDevCatRscs.STATUS], true));
                // Each entry pairs a Resource1 member with the row's raw string, so values stay
                // unparsed text here. Keys match the index used into res, which means a lookup by
                // any key returns that row's column for the same field.
                CyDictionary<CyDevCatRscs, CyDcResource> resDict = new CyDictionary<CyDevCatRscs, CyDcResource>();
                // Silicon revision, the five *_REMOVED fields, REQUIRED_KITS and
                // NEXT_BEST_ALT_PART are stored here but do not appear in the display list built
                // by CreatePrivoNo5PantherDisplay.
                resDict.Add(CyDevCatRscs.SILICON_REVISION, new CyDcResource(Resource1.SILICON_REVISION, res[(int)CyDevCatRscs.SILICON_REVISION]));
                resDict.Add(CyDevCatRscs.SPEED_MHZ, new CyDcResource(Resource1.SPEED_MHZ, res[(int)CyDevCatRscs.SPEED_MHZ]));
                resDict.Add(CyDevCatRscs.FLASH_BYTES, new CyDcResource(Resource1.FLASH_BYTES, res[(int)CyDevCatRscs.FLASH_BYTES]));
                resDict.Add(CyDevCatRscs.SRAM_BYTES, new CyDcResource(Resource1.SRAM_BYTES, res[(int) CyDevCatRscs.SRAM_BYTES]));
                resDict.Add(CyDevCatRscs.EEPROM_BYTES, new CyDcResource(Resource1.EEPROM_BYTES, res[(int) CyDevCatRscs.EEPROM_BYTES]));
                resDict.Add(CyDevCatRscs.ETM, new CyDcResource(Resource1.ETM, res[(int) CyDevCatRscs.ETM]));
                resDict.Add(CyDevCatRscs.DMACHANNELS_COUNT, new CyDcResource(Resource1.DMACHANNELS_COUNT, res[(int)CyDevCatRscs.DMACHANNELS_COUNT]));
                resDict.Add(CyDevCatRscs.PLL_COUNT, new CyDcResource(Resource1.PLL_COUNT, res[(int)CyDevCatRscs.PLL_COUNT]));
                resDict.Add(CyDevCatRscs.DIRDRIVELCD, new CyDcResource(Resource1.DIRDRIVELCD, res[(int)CyDevCatRscs.DIRDRIVELCD]));
                resDict.Add(CyDevCatRscs.CAPSENSE, new CyDcResource(Resource1.CAPSENSE, res[(int) CyDevCatRscs.CAPSENSE]));
                resDict.Add(CyDevCatRscs.SAR12_COUNT, new CyDcResource(Resource1.SAR12_COUNT, res[(int) CyDevCatRscs.SAR12_COUNT]));
                resDict.Add(CyDevCatRscs.SAR12_REMOVED, new CyDcResource(Resource1.SAR12_REMOVED, res[(int) CyDevCatRscs.SAR12_REMOVED]));
                resDict.Add(CyDevCatRscs.DSM20_COUNT, new CyDcResource(Resource1.DSM20_COUNT, res[(int) CyDevCatRscs.DSM20_COUNT]));
                resDict.Add(CyDevCatRscs.DAC8_COUNT, new CyDcResource(Resource1.DAC8_COUNT, res[(int) CyDevCatRscs.DAC8_COUNT]));
                resDict.Add(CyDevCatRscs.DAC8_REMOVED, new CyDcResource(Resource1.DAC8_REMOVED, res[(int) CyDevCatRscs.DAC8_REMOVED]));
                resDict.Add(CyDevCatRscs.ANALOGBLOCKS_COUNT, new CyDcResource(Resource1.ANALOGBLOCKS_COUNT, res[(int) CyDevCatRscs.ANALOGBLOCKS_COUNT]));
                resDict.Add(CyDevCatRscs.ANALOGBLOCKS_REMOVED, new CyDcResource(Resource1.ANALOGBLOCKS_REMOVED, res[(int) CyDevCatRscs.ANALOGBLOCKS_REMOVED]));
                resDict.Add(CyDevCatRscs.DFB_COUNT, new CyDcResource(Resource1.DFB_COUNT, res[(int) CyDevCatRscs.DFB_COUNT]));
                resDict.Add(CyDevCatRscs.COMP_COUNT, new CyDcResource(Resource1.COMP_COUNT, res[(int) CyDevCatRscs.COMP_COUNT]));
                resDict.Add(CyDevCatRscs.COMP_REMOVED, new CyDcResource(Resource1.COMP_REMOVED, res[(int) CyDevCatRscs.COMP_REMOVED]));
                resDict.Add(CyDevCatRscs.OPAMP_COUNT, new CyDcResource(Resource1.OPAMP_COUNT, res[(int) CyDevCatRscs.OPAMP_COUNT]));
                resDict.Add(CyDevCatRscs.OPAMP_REMOVED, new CyDcResource(Resource1.OPAMP_REMOVED, res[(int) CyDevCatRscs.OPAMP_REMOVED]));
                resDict.Add(CyDevCatRscs.USB_TYPE, new CyDcResource(Resource1.USB_TYPE, res[(int) CyDevCatRscs.USB_TYPE]));
                resDict.Add(CyDevCatRscs.CAN20B_COUNT, new CyDcResource(Resource1.CAN20B_COUNT, res[(int) CyDevCatRscs.CAN20B_COUNT]));
                resDict.Add(CyDevCatRscs.UDB_COUNT, new CyDcResource(Resource1.UDB_COUNT, res[(int)CyDevCatRscs.UDB_COUNT]));
                resDict.Add(CyDevCatRscs.TIMERCOUNTERPWM_COUNT, new CyDcResource(Resource1.TIMERCOUNTERPWM_COUNT, res[(int)CyDevCatRscs.TIMERCOUNTERPWM_COUNT]));
                resDict.Add(CyDevCatRscs.GPIO_COUNT, new CyDcResource(Resource1.GPIO_COUNT, res[(int) CyDevCatRscs.GPIO_COUNT]));
                resDict.Add(CyDevCatRscs.SIO_COUNT, new CyDcResource(Resource1.SIO_COUNT, res[(int) CyDevCatRscs.SIO_COUNT]));
                resDict.Add(CyDevCatRscs.USBIO_COUNT, new CyDcResource(Resource1.USBIO_COUNT, res[(int) CyDevCatRscs.USBIO_COUNT]));
                resDict.Add(CyDevCatRscs.BOOSTCONVERTER_VOLTS, new CyDcResource(Resource1.BOOSTCONVERTER_VOLTS, res[(int) CyDevCatRscs.BOOSTCONVERTER_VOLTS]));
                resDict.Add(CyDevCatRscs.VDDMIN_VOLTS, new CyDcResource(Resource1.VDDMIN_VOLTS, res[(int) CyDevCatRscs.VDDMIN_VOLTS]));
                resDict.Add(CyDevCatRscs.VDDMAX_VOLTS, new CyDcResource(Resource1.VDDMAX_VOLTS, res[(int) CyDevCatRscs.VDDMAX_VOLTS]));
                resDict.Add(CyDevCatRscs.AUTOMOTIVE_QUALIFIED, new CyDcResource(Resource1.AUTOMOTIVE_QUALIFIED, res[(int) CyDevCatRscs.AUTOMOTIVE_QUALIFIED]));
                resDict.Add(CyDevCatRscs.TEMPMIN_CELSIUS, new CyDcResource(Resource1.TEMPMIN_CELSIUS, res[(int) CyDevCatRscs.TEMPMIN_CELSIUS]));
                resDict.Add(CyDevCatRscs.TEMPMAX_CELSIUS, new CyDcResource(Resource1.TEMPMAX_CELSIUS, res[(int) CyDevCatRscs.TEMPMAX_CELSIUS]));
                resDict.Add(CyDevCatRscs.PACKAGE, new CyDcResource(Resource1.PACKAGE, res[(int) CyDevCatRscs.PACKAGE]));
                resDict.Add(CyDevCatRscs.JTAGID, new CyDcResource(Resource1.JTAGID, res[(int)CyDevCatRscs.JTAGID]));
                // The raw kit string is kept as well, including the literal "none" that passed the
                // gate.
                resDict.Add(CyDevCatRscs.REQUIRED_KITS, new CyDcResource(Resource1.REQUIRED_KITS, res[(int)CyDevCatRscs.REQUIRED_KITS]));
                resDict.Add(CyDevCatRscs.NEXT_BEST_ALT_PART, new CyDcResource(Resource1.NEXT_BEST_ALT_PART, res[(int)CyDevCatRscs.NEXT_BEST_ALT_PART]));

                // No Unlists

                CyDictionary<CyDcSiliconRev, CyDictionary<CyDcExternalEnum, Object>> powerModes = new CyDictionary<CyDcSiliconRev, CyDictionary<CyDcExternalEnum, object>>();

                // The part receives an empty power-mode map, so no silicon revision has power-mode
                // entries. The dispRes list is passed in as given, with no copy made here.
                dev = new CyDcPart(part, parent, family,
                    status, resDict, dispRes, powerModes);
            }
            // The result is either the new CyDcPart or null when the kit gate failed.
            return dev;
        }

        /// <summary>
        /// The list follows the order of the AddLast calls below, which is the order of the resDict
        /// entries without the fields not meant for display.
        /// </summary>
        private static CyLinkedList<CyDevCatRscs> CreatePrivoNo5PantherDisplay()
        {
            CyLinkedList<CyDevCatRscs> dispRes = new CyLinkedList<CyDevCatRscs>();
            dispRes.AddLast(CyDevCatRscs.SPEED_MHZ);
            dispRes.AddLast(CyDevCatRscs.FLASH_BYTES);
            dispRes.AddLast(CyDevCatRscs.SRAM_BYTES);
            dispRes.AddLast(CyDevCatRscs.EEPROM_BYTES);
            dispRes.AddLast(CyDevCatRscs.ETM);
            dispRes.AddLast(CyDevCatRscs.DMACHANNELS_COUNT);
            dispRes.AddLast(CyDevCatRscs.PLL_COUNT);
            dispRes.AddLast(CyDevCatRscs.DIRDRIVELCD);
            dispRes.AddLast(CyDevCatRscs.CAPSENSE);
            dispRes.AddLast(CyDevCatRscs.SAR12_COUNT);
            dispRes.AddLast(CyDevCatRscs.DSM20_COUNT);
            dispRes.AddLast(CyDevCatRscs.DAC8_COUNT);
            dispRes.AddLast(CyDevCatRscs.ANALOGBLOCKS_COUNT);
            dispRes.AddLast(CyDevCatRscs.DFB_COUNT);
            dispRes.AddLast(CyDevCatRscs.COMP_COUNT);
            dispRes.AddLast(CyDevCatRscs.OPAMP_COUNT);
            dispRes.AddLast(CyDevCatRscs.USB_TYPE);
            dispRes.AddLast(CyDevCatRscs.CAN20B_COUNT);
            dispRes.AddLast(CyDevCatRscs.UDB_COUNT);
            dispRes.AddLast(CyDevCatRscs.TIMERCOUNTERPWM_COUNT);
            dispRes.AddLast(CyDevCatRscs.GPIO_COUNT);
            dispRes.AddLast(CyDevCatRscs.SIO_COUNT);
            dispRes.AddLast(CyDevCatRscs.USBIO_COUNT);
            dispRes.AddLast(CyDevCatRscs.BOOSTCONVERTER_VOLTS);
            dispRes.AddLast(CyDevCatRscs.VDDMIN_VOLTS);
            dispRes.AddLast(CyDevCatRscs.VDDMAX_VOLTS);
            dispRes.AddLast(CyDevCatRscs.AUTOMOTIVE_QUALIFIED);
            dispRes.AddLast(CyDevCatRscs.TEMPMIN_CELSIUS);
            dispRes.AddLast(CyDevCatRscs.TEMPMAX_CELSIUS);
            dispRes.AddLast(CyDevCatRscs.PACKAGE);
            // JTAGID is the final displayed key. REQUIRED_KITS and NEXT_BEST_ALT_PART come after
            // it in resDict but are left out of this list.
            dispRes.AddLast(CyDevCatRscs.JTAGID);

            // Each call returns a newly built list, so a caller that changes its copy does not
            // affect the lists returned by later calls.
            return dispRes;
        }
    }
}
