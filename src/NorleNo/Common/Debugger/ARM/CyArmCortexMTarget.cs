using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// A Cortex-M core on an SWD or JTAG chain that the ARM debugger drives. The silicon ID of the
    /// device around the core is read from the device itself (CyArmCortexMHardware.SILICON_ID_ADDR);
    /// its revision follows from the ID's model number.
    /// </summary>
    public class CyArmCortexMTarget : CyArmTarget
    {
        public CyArmCortexMTarget(IBrinoVexChannel channel, int jtagChainIdx, uint siliconID, uint galdeniaSiliconID)
            : base(channel, jtagChainIdx, siliconID, galdeniaSiliconID, new CyArmCortexMHardware())
        {
        }

        public override CyErr GetSiliconRevision(out CyDcSiliconRev revision)
        {
            return GetReverseSiliconRevMapping(out revision);
        }

        /// <summary>
        /// Powers the debug port of the core found as target and reads the device's silicon ID.
        /// </summary>
        public static CyErr ReadGaldeniaSiliconID(IBrinoVexChannel channel, int jtagChainIdx, uint siliconID, out uint galdeniaSiliconID)
        {
            galdeniaSiliconID = 0;
            var probe = new CyArmCortexMTarget(channel, jtagChainIdx, siliconID, 0);
            byte[] buf;
            CyErr err = probe.InitializeDapRegs(0);
            if (err.IsOk)
            {
                err = probe.ReadMem(CyArmCortexMHardware.SILICON_ID_ADDR, sizeof(uint), out buf);
                if (err.IsOk)
                {
                    galdeniaSiliconID = ZalroVioUtil.CreateNumber(buf);
                }
            }
            return err;
        }
    }
}
