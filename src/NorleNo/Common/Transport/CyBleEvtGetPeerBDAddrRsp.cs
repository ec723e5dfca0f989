/*
 * Represents the GAP response that returns a peer's address for a connection handle. The payload
 * is the echoed opcode, the handle and a 7-byte address parsed by CyBlePacketParamAddr.Parse, and
 * the address object is stored and also placed in the parameter list.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetPeerBDAddrRsp : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x0682;

        #endregion

        #region Properties

      	public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
		public readonly CyBlePacketParamAddr PeerBDAddr;

        #endregion

        #region Construction

        public CyBleEvtGetPeerBDAddrRsp(ushort commandOpCode, ushort connectionHandle, CyBlePacketParamAddr peerBDAddr) 
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] {new CyBlePacketParamWord(commandOpCode),new CyBlePacketParamWord(connectionHandle),peerBDAddr})
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            PeerBDAddr = peerBDAddr;
        }

        public static CyBleEvtGetPeerBDAddrRsp Parse(CyByteStream bytes) 
        {
           // 17 is 11 parameter bytes (2 + 2 + 7) plus the fixed 6.
           return Parse(bytes, 17, OPCODE, (stream, paramBytes) => 
           {
                var commandOpCode = bytes.ExtractUInt16();
				var connectionHandle = bytes.ExtractUInt16();
				CyBlePacketParamAddr peerBDAddr = CyBlePacketParamAddr.Parse(bytes);
				return new CyBleEvtGetPeerBDAddrRsp(commandOpCode,connectionHandle,peerBDAddr);
            });
        }

        #endregion
    }
}
