using System;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Utility that derives relationships between different kinds of resources.
    /// </summary>
    public static class CyResourceMap
    {
        /// <summary>
        /// Maps a block type name to the catalog resource that decides how much of it is usable.
        /// Unknown names assert in debug builds and return ZZZ_INVALID.
        /// </summary>
        public static CyDevCatRsc MapFFBTypeToDevCatWoundingResource(String ffbType)
        {
            switch (ffbType)
            {
                case "SC":
                    // sometimes the SC is called SC, sometimes the ANALOG appears to be the same?
                    return CyDevCatRsc.ANALOGBLOCKS_REMOVED;
                case "BLE":
                    return CyDevCatRsc.BLUETOOTH;
                case "CAN":
                    return CyDevCatRsc.CAN20B_COUNT;
                case "CapSense":
                    return CyDevCatRsc.CAPSENSE;
                case "Comparator":
                    return CyDevCatRsc.COMP_REMOVED;
                case "CRYPTO":
                    return CyDevCatRsc.CRYPTO;
                case "VIDAC":
                case "CSIDAC7": //CapSense Idac 8-bit
                case "CSIDAC8":  //CapSense Idac 8-bit
                    // most validations of 8-bit DACs check TABLE=DAC8, and assume DAC12 if not.
                    // so the (only known) safest way to remove 8-bit DACs is to use DAC_REMOVED.
                    return CyDevCatRsc.DAC8_REMOVED;
                case "DAC12": // not an IP, but maybe should be given a removed resource
                case "CTDAC":
                    return CyDevCatRsc.DAC12_REMOVED;
                case "SAMPLEHOLD":
                    return CyDevCatRsc.SAMPLEHOLD_REMOVED;
                case "I2C":
                    return CyDevCatRsc.I2C_COUNT;
                case "I2S":
                case "PDM":
                    return CyDevCatRsc.I2S;
                case "LCD":
                    return CyDevCatRsc.DIRDRIVELCD;
                case "LPCOMP":
                    return CyDevCatRsc.LPCOMP_REMOVED;
                case "OA": // not an IP, but maybe should be given a removed resource
                case "OpAmp":
                    return CyDevCatRsc.OPAMP_REMOVED;
                case "SAR": // not an IP, but maybe should be given a removed resource
                case "SARADC":
                case "SARMUX":
                case "TEMP": // PrivoNo5LP; not an IP, but maybe should be given a removed resource
                    return CyDevCatRsc.SAR12_REMOVED;
                case "SCB":
                    return CyDevCatRsc.SCB_REMOVED;
                case "SMIF":
                    return CyDevCatRsc.SMIF;
                case "Timer":
                case "TCPWM":
                    return CyDevCatRsc.TIMERCOUNTERPWM_REMOVED;
                case "USB":
                    return CyDevCatRsc.USB_TYPE;
                case "USBPD":
                    return CyDevCatRsc.USBPD;
                case "DFB":
                    return CyDevCatRsc.DFB_COUNT;
                case "UAB":
                    return CyDevCatRsc.UAB_COUNT;
                case "UDB":
                    return CyDevCatRsc.UDB_COUNT;
                case "fm_adc":
                    return CyDevCatRsc.SAR12_COUNT;
                case "fm_lcd":
                    return CyDevCatRsc.DIRDRIVELCD;
                case "fm_mft":
                    return CyDevCatRsc.MFT_COUNT;
                case "fm_bt":
                    return CyDevCatRsc.BT_COUNT;
                case "fm_mfs":
                    return CyDevCatRsc.MFS_COUNT;
                case "fm_dstc":
                    return CyDevCatRsc.DSTCCHANNELS_COUNT;
                case "fm_dma":
                    return CyDevCatRsc.DMACHANNELS_COUNT;
                case "fm_usb":
                    return CyDevCatRsc.USB_TYPE;
                default:
                    System.Diagnostics.Debug.Assert(false, "Invalid resource is being requested.");
                    return CyDevCatRsc.ZZZ_INVALID;
            }
        }

        /// <summary>
        /// Determines whether the specified resource is removed or not, based on devcat rules
        /// </summary>
        public static bool IsResourceRemoved(CyDcResource resource, int index)
        {
            if (resource == null)
            {
                return false;
            }
            if (resource.IsRemovedList)
            {
                return resource.RemovedListValue.Contains(index);
            }
            if (resource.IsBool)
            {
                return !resource.BoolValue;
            }
            if (resource.IsInt)
            {
                return index >= resource.IntValue;
            }
            // Any other form counts as removed only when NA.
            return resource.IsNA;
        }

        /// <summary>
        /// A null resource gives 0; a non-bool, non-int resource counts as one unless it is NA.
        /// </summary>
        public static int GetCount(CyDcResource cntResource)
        {
            if (cntResource != null)
            {
                if (cntResource.IsBool)
                {
                    return cntResource.BoolValue ? 1 : 0;
                }
                else if (cntResource.IsInt)
                {
                    return cntResource.IntValue;
                }
                else
                {
                    return cntResource.IsNA ? 0 : 1;
                }
            }
            return 0;
        }
    }
}
