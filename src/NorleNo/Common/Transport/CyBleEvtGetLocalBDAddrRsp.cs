/*
 * Represents the GAP response that returns the local device address together with the echoed
 * command opcode. Parse reads the opcode word and then delegates the address to
 * CyBlePacketParamAddr.Parse.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetLocalBDAddrRsp : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x0681;

        #endregion

        #region Properties

      	public readonly ushort CommandOpCode;
		public readonly CyBlePacketParamAddr LocalBDAddr;

        #endregion

        #region Construction

        public CyBleEvtGetLocalBDAddrRsp(ushort commandOpCode, CyBlePacketParamAddr localBDAddr) 
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] {new CyBlePacketParamWord(commandOpCode),localBDAddr})
        {
            CommandOpCode = commandOpCode;
            LocalBDAddr = localBDAddr;
        }

        public static CyBleEvtGetLocalBDAddrRsp Parse(CyByteStream bytes) 
        {
           // 15 is the 2-byte opcode plus a 7-byte address plus the fixed 6.
           return Parse(bytes, 15, OPCODE, (stream, paramBytes) => 
           {
                var commandOpCode = bytes.ExtractUInt16();
				CyBlePacketParamAddr localBDAddr = CyBlePacketParamAddr.Parse(bytes);
				return new CyBleEvtGetLocalBDAddrRsp(commandOpCode,localBDAddr);
            });
        }

        #endregion
    }
}
