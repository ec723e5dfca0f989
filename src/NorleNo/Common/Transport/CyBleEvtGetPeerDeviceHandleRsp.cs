/*
 * Represents the GAP response under opcode 0x0683. Its layout is the same as the peer address
 * response: echoed opcode, connection handle and a parsed peer address, with the address object
 * also used directly as a packet parameter.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetPeerDeviceHandleRsp : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x0683;

        #endregion

        #region Properties

      	public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
		public readonly CyBlePacketParamAddr PeerBDAddr;

        #endregion

        #region Construction

        public CyBleEvtGetPeerDeviceHandleRsp(ushort commandOpCode, ushort connectionHandle, CyBlePacketParamAddr peerBDAddr) 
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] {new CyBlePacketParamWord(commandOpCode),new CyBlePacketParamWord(connectionHandle),peerBDAddr})
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            PeerBDAddr = peerBDAddr;
        }

        public static CyBleEvtGetPeerDeviceHandleRsp Parse(CyByteStream bytes) 
        {
           // 17 is the 2-byte opcode, the 2-byte handle and the 7-byte address plus the fixed 6.
           // The address is read last, after both words.
           return Parse(bytes, 17, OPCODE, (stream, paramBytes) => 
           {
                var commandOpCode = bytes.ExtractUInt16();
				var connectionHandle = bytes.ExtractUInt16();
				CyBlePacketParamAddr peerBDAddr = CyBlePacketParamAddr.Parse(bytes);
				return new CyBleEvtGetPeerDeviceHandleRsp(commandOpCode,connectionHandle,peerBDAddr);
            });
        }

        #endregion
    }
}
