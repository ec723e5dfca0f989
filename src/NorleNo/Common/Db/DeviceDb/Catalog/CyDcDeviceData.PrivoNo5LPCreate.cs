/*
 * Turns one catalog row of text columns into a part of the 5LP device family, and builds the
 * ordered list of resources that such parts display. The creator first checks the required-kits
 * column against unlocked device tags and returns null when the part is locked out. Otherwise it
 * records the part number in the shared family dictionary and copies columns 3 to 42 into a
 * resource map keyed by resource kind. The display list is built separately and handed in as
 * dispRes, so every part created with it shares one display order.
 */
using System;
using System.Security;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public partial class CyDcDeviceData
    {
        /// <summary>
        /// Reads res by fixed position, so res must hold at least 43 entries (indexes 0 to 42) or
        /// indexing throws. Column 0 is the name, 1 the part number, 2 the status, and 3 to 42 one
        /// resource each in the order added below.
        /// </summary>
        private static CyDcDevice CreatePrivoNo5LPDevice(CyDcBaseDie parent, CyLinkedList<CyDevCatRscs> dispRes, CyDictionary<string, int> familyDict,
            string[] res)
        {
            // Stays null when the required-kits gate rejects the row, so callers must handle a
            // null result.
            CyDcDevice device = null;
            bool parseAndCheckRequiredKits = true;

            string strReqKits = res[41];

            // The part is skipped only when the kits column is not "none" (compared ignoring case,
            // so "NONE" also passes) and none of the tags parsed from it is unlocked. For example,
            // "none" always proceeds, while a tag list with no unlocked tag leaves
            // parseAndCheckRequiredKits false and the method returns null.
            if ((string.Compare(strReqKits, "none", true) != 0) && !CyDcPlugin.AreAnyDeviceTagsUnlocked(CyDcPlugin.ParseDeviceTagResourceString(strReqKits)))
                parseAndCheckRequiredKits = false;

            if (parseAndCheckRequiredKits)
            {
                string name = res[0];
                string fpn = res[1];

                // The indexer sets rather than adds, so a part number seen twice just stores 1
                // again. Only parts that passed the gate are recorded.
                familyDict[fpn] = 1;

                // Parsing ignores case. Text that matches no CyDcDeviceStatus member makes
                // Enum.Parse throw, and that is not caught here.
                CyDcDeviceStatus status = (CyDcDeviceStatus)Enum.Parse(typeof(CyDcDeviceStatus), res[2], true);

                CyDictionary<CyDevCatRscs, CyDcResource> resources = new CyDictionary<CyDevCatRscs, CyDcResource>();
                // Passed to the part empty. This method adds no per-revision external data.
                CyDictionary<CyDcSiliconRev, CyDictionary<CyDcExternalEnum, object>> externals = new CyDictionary<CyDcSiliconRev, CyDictionary<CyDcExternalEnum, object>>();

                // Each resource is keyed by its CyDevCatRscs kind and paired with a Resource1
                // label and the raw column text. Nothing is converted here, so numbers and
                // voltages stay strings.
                resources.Add(CyDevCatRscs.SILICON_REVISION, new CyDcResource(Resource1.SILICON_REVISION, res[3]));
                resources.Add(CyDevCatRscs.SPEED_MHZ, new CyDcResource(Resource1.SPEED_MHZ, res[4]));
                resources.Add(CyDevCatRscs.FLASH_BYTES, new CyDcResource(Resource1.FLASH_BYTES, res[5]));
                resources.Add(CyDevCatRscs.SRAM_BYTES, new CyDcResource(Resource1.SRAM_BYTES, res[6]));
                resources.Add(CyDevCatRscs.EEPROM_BYTES, new CyDcResource(Resource1.EEPROM_BYTES, res[7]));
                resources.Add(CyDevCatRscs.ETM, new CyDcResource(Resource1.ETM, res[8]));
                resources.Add(CyDevCatRscs.DMACHANNELS_COUNT, new CyDcResource(Resource1.DMACHANNELS_COUNT, res[9]));
                resources.Add(CyDevCatRscs.PLL_COUNT, new CyDcResource(Resource1.PLL_COUNT, res[10]));
                resources.Add(CyDevCatRscs.DIRDRIVELCD, new CyDcResource(Resource1.DIRDRIVELCD, res[11]));
                resources.Add(CyDevCatRscs.CAPSENSE, new CyDcResource(Resource1.CAPSENSE, res[12]));
                resources.Add(CyDevCatRscs.SAR12_COUNT, new CyDcResource(Resource1.SAR12_COUNT, res[13]));
                resources.Add(CyDevCatRscs.SAR12_REMOVED, new CyDcResource(Resource1.SAR12_REMOVED, res[14]));
                resources.Add(CyDevCatRscs.DSM20_COUNT, new CyDcResource(Resource1.DSM20_COUNT, res[15]));
                resources.Add(CyDevCatRscs.DSM12_COUNT, new CyDcResource(Resource1.DSM12_COUNT, res[16]));
                resources.Add(CyDevCatRscs.DAC8_COUNT, new CyDcResource(Resource1.DAC8_COUNT, res[17]));
                resources.Add(CyDevCatRscs.DAC8_REMOVED, new CyDcResource(Resource1.DAC8_REMOVED, res[18]));
                resources.Add(CyDevCatRscs.ANALOGBLOCKS_COUNT, new CyDcResource(Resource1.ANALOGBLOCKS_COUNT, res[19]));
                resources.Add(CyDevCatRscs.ANALOGBLOCKS_REMOVED, new CyDcResource(Resource1.ANALOGBLOCKS_REMOVED, res[20]));
                resources.Add(CyDevCatRscs.DFB_COUNT, new CyDcResource(Resource1.DFB_COUNT, res[21]));
                resources.Add(CyDevCatRscs.COMP_COUNT, new CyDcResource(Resource1.COMP_COUNT, res[22]));
                resources.Add(CyDevCatRscs.COMP_REMOVED, new CyDcResource(Resource1.COMP_REMOVED, res[23]));
                resources.Add(CyDevCatRscs.OPAMP_COUNT, new CyDcResource(Resource1.OPAMP_COUNT, res[24]));
                resources.Add(CyDevCatRscs.OPAMP_REMOVED, new CyDcResource(Resource1.OPAMP_REMOVED, res[25]));
                resources.Add(CyDevCatRscs.USB_TYPE, new CyDcResource(Resource1.USB_TYPE, res[26]));
                resources.Add(CyDevCatRscs.CAN20B_COUNT, new CyDcResource(Resource1.CAN20B_COUNT, res[27]));
                resources.Add(CyDevCatRscs.UDB_COUNT, new CyDcResource(Resource1.UDB_COUNT, res[28]));
                resources.Add(CyDevCatRscs.TIMERCOUNTERPWM_COUNT, new CyDcResource(Resource1.TIMERCOUNTERPWM_COUNT, res[29]));
                resources.Add(CyDevCatRscs.GPIO_COUNT, new CyDcResource(Resource1.GPIO_COUNT, res[30]));
                resources.Add(CyDevCatRscs.SIO_COUNT, new CyDcResource(Resource1.SIO_COUNT, res[31]));
                resources.Add(CyDevCatRscs.USBIO_COUNT, new CyDcResource(Resource1.USBIO_COUNT, res[32]));
                resources.Add(CyDevCatRscs.BOOSTCONVERTER_VOLTS, new CyDcResource(Resource1.BOOSTCONVERTER_VOLTS, res[33]));
                resources.Add(CyDevCatRscs.VDDMIN_VOLTS, new CyDcResource(Resource1.VDDMIN_VOLTS, res[34]));
                resources.Add(CyDevCatRscs.VDDMAX_VOLTS, new CyDcResource(Resource1.VDDMAX_VOLTS, res[35]));
                resources.Add(CyDevCatRscs.AUTOMOTIVE_QUALIFIED, new CyDcResource(Resource1.AUTOMOTIVE_QUALIFIED, res[36]));
                resources.Add(CyDevCatRscs.TEMPMIN_CELSIUS, new CyDcResource(Resource1.TEMPMIN_CELSIUS, res[37]));
                resources.Add(CyDevCatRscs.TEMPMAX_CELSIUS, new CyDcResource(Resource1.TEMPMAX_CELSIUS, res[38]));
                resources.Add(CyDevCatRscs.PACKAGE, new CyDcResource(Resource1.PACKAGE, res[39]));
                resources.Add(CyDevCatRscs.JTAGID, new CyDcResource(Resource1.JTAGID, res[40]));
                // Column 41 is stored again as a resource, verbatim, including the value "none"
                // when no kit is required.
                resources.Add(CyDevCatRscs.REQUIRED_KITS, new CyDcResource(Resource1.REQUIRED_KITS, res[41]));
                resources.Add(CyDevCatRscs.NEXT_BEST_ALT_PART, new CyDcResource(Resource1.NEXT_BEST_ALT_PART, res[42]));

                // The part receives dispRes unchanged, so which resources it shows and their order
                // come from the list built by CreatePrivoNo5LPDisplay, not from the map above.
                device = new CyDcPart(name, parent, fpn, status, resources, dispRes, externals);
            }

            return device;
        }

        /// <summary>
        /// Returns a new list on each call, holding 32 of the 40 resource kinds the creator fills.
        /// Silicon revision, the five *_REMOVED kinds, required kits and next-best alternate part
        /// are left out, so those values stay in the resource map but are not in this display list.
        /// </summary>
        private static CyLinkedList<CyDevCatRscs> CreatePrivoNo5LPDisplay()
        {
            CyLinkedList<CyDevCatRscs> privono5LP = new CyLinkedList<CyDevCatRscs>();
            // Insertion order is display order. The blank lines split the list into processor and
            // memory entries, then analog blocks, then digital, I/O, supply, temperature and
            // package entries.
            privono5LP.AddLast(CyDevCatRscs.SPEED_MHZ);
            privono5LP.AddLast(CyDevCatRscs.FLASH_BYTES);
            privono5LP.AddLast(CyDevCatRscs.SRAM_BYTES);
            privono5LP.AddLast(CyDevCatRscs.EEPROM_BYTES);
            privono5LP.AddLast(CyDevCatRscs.ETM);
            privono5LP.AddLast(CyDevCatRscs.DMACHANNELS_COUNT);
            privono5LP.AddLast(CyDevCatRscs.PLL_COUNT);
            privono5LP.AddLast(CyDevCatRscs.DIRDRIVELCD);

            privono5LP.AddLast(CyDevCatRscs.CAPSENSE);
            privono5LP.AddLast(CyDevCatRscs.SAR12_COUNT);
            privono5LP.AddLast(CyDevCatRscs.DSM20_COUNT);
            privono5LP.AddLast(CyDevCatRscs.DSM12_COUNT);
            privono5LP.AddLast(CyDevCatRscs.DAC8_COUNT);
            privono5LP.AddLast(CyDevCatRscs.ANALOGBLOCKS_COUNT);
            privono5LP.AddLast(CyDevCatRscs.DFB_COUNT);
            privono5LP.AddLast(CyDevCatRscs.COMP_COUNT);
            privono5LP.AddLast(CyDevCatRscs.OPAMP_COUNT);

            privono5LP.AddLast(CyDevCatRscs.USB_TYPE);
            privono5LP.AddLast(CyDevCatRscs.CAN20B_COUNT);
            privono5LP.AddLast(CyDevCatRscs.UDB_COUNT);
            privono5LP.AddLast(CyDevCatRscs.TIMERCOUNTERPWM_COUNT);
            privono5LP.AddLast(CyDevCatRscs.GPIO_COUNT);
            privono5LP.AddLast(CyDevCatRscs.SIO_COUNT);
            privono5LP.AddLast(CyDevCatRscs.USBIO_COUNT);
            privono5LP.AddLast(CyDevCatRscs.BOOSTCONVERTER_VOLTS);
            privono5LP.AddLast(CyDevCatRscs.VDDMIN_VOLTS);
            privono5LP.AddLast(CyDevCatRscs.VDDMAX_VOLTS);
            privono5LP.AddLast(CyDevCatRscs.AUTOMOTIVE_QUALIFIED);
            privono5LP.AddLast(CyDevCatRscs.TEMPMIN_CELSIUS);
            privono5LP.AddLast(CyDevCatRscs.TEMPMAX_CELSIUS);
            privono5LP.AddLast(CyDevCatRscs.PACKAGE);
            privono5LP.AddLast(CyDevCatRscs.JTAGID);

            return privono5LP;
        }
    }
}
