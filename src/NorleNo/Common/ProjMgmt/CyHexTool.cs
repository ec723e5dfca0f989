using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Where the hex tool puts each region of a device's programming file, as the build passes it
    /// with -a (see CyHexToolHelper.GetHexFileAddresses and the section bases of TelteTiaHexFile).
    /// </summary>
    internal static class CyHexTool
    {
        private const uint CONFIG_ADDR = 0x80000000;
        private const uint CUST_NVL_ADDR = 0x90000000;
        private const uint WO_NVL_ADDR = 0x90100000;
        private const uint FLASH_PROTECT_ADDR = 0x90400000;
        // Four customer NVL bytes (CyP3CustNvl) and one 32-bit write-once NVL word.
        private const uint CUST_NVL_SIZE = 4;
        private const uint WO_NVL_SIZE = 4;

        private static uint FlashSize(ICyDcDevice dev)
        {
            return (uint)(dev.GetResource(CyDevCatRsc.FLASH_KB).IntValue * 1024);
        }

        /// <summary>Flash configuration (ECC) bytes: one byte per FlashEccRatio flash bytes.</summary>
        public static void GetEccSpace(ICyDcDevice dev, ref uint start, ref uint sizeInBytes)
        {
            start = CONFIG_ADDR;
            sizeInBytes = FlashSize(dev) / dev.DeviceParams.FlashEccRatio;
        }

        public static void GetNvlSpace(ICyDcDevice dev, ref uint start, ref uint sizeInBytes)
        {
            start = CUST_NVL_ADDR;
            sizeInBytes = CUST_NVL_SIZE;
        }

        public static void GetWoNvlSpace(ICyDcDevice dev, ref uint start, ref uint sizeInBytes)
        {
            start = WO_NVL_ADDR;
            sizeInBytes = WO_NVL_SIZE;
        }

        /// <summary>Flash protection: one byte for every four flash rows.</summary>
        public static void GetFlashProtSpace(ICyDcDevice dev, ref uint start, ref uint sizeInBytes)
        {
            start = FLASH_PROTECT_ADDR;
            sizeInBytes = FlashSize(dev) / (dev.DeviceParams.FlashRowSizeBytes * 4);
        }
    }
}
