/*
 * Models a GAP response carrying a peer device's security keys and its identification address. The
 * constructor sends a command opcode word and a connection handle word, then Ltk, Mid, Irk, the
 * address and Csrk as parameter objects, and also stores each one. Parse hands the stream, 15 and
 * OPCODE to the shared CyBleEventPacket.Parse, whose callback reads the same seven items in the
 * same order and builds the event from them.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetPeerDeviceSecurityKeysRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 1687;
        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly CyBlePacketParamByteSizeValue Ltk;
        public readonly CyBlePacketParamByteSizeValue Mid;
        public readonly CyBlePacketParamByteSizeValue Irk;
        public readonly CyBlePacketParamAddr IdentificationAddress;
        public readonly CyBlePacketParamByteSizeValue Csrk;
        public CyBleEvtGetPeerDeviceSecurityKeysRsp(ushort commandOpCode, ushort connectionHandle, CyBlePacketParamByteSizeValue ltk, CyBlePacketParamByteSizeValue mid, CyBlePacketParamByteSizeValue irk, CyBlePacketParamAddr identificationAddress, CyBlePacketParamByteSizeValue csrk)
            : base(CyBleCommandCategory.GAP, OPCODE, new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), ltk, mid, irk, identificationAddress, csrk)
        {
            this.CommandOpCode = commandOpCode;
            this.ConnectionHandle = connectionHandle;
            this.Ltk = ltk;
            this.Mid = mid;
            this.Irk = irk;
            this.IdentificationAddress = identificationAddress;
            this.Csrk = csrk;
        }
        /// <summary>
        /// The read order has to match the constructor's parameter order. Each
        /// CyBlePacketParamByteSizeValue.Parse and CyBlePacketParamAddr.Parse call decides how many
        /// bytes it takes, so the position of every later field depends on the ones before it.
        /// Swapping any two lines would shift the fields that follow. The callback ignores
        /// paramBytes and always reads all seven items.
        /// </summary>
        public static CyBleEvtGetPeerDeviceSecurityKeysRsp Parse(Base.Containers.CyByteStream bytes)
        {
                return CyBleEventPacket.Parse<CyBleEvtGetPeerDeviceSecurityKeysRsp>(bytes, 15, OPCODE,
                    (stream, paramBytes) =>
            {
                ushort commandOpCode = bytes.ExtractUInt16();
                ushort connectionHandle = bytes.ExtractUInt16();
                CyBlePacketParamByteSizeValue ltk = CyBlePacketParamByteSizeValue.Parse(bytes);
                CyBlePacketParamByteSizeValue mid = CyBlePacketParamByteSizeValue.Parse(bytes);
                CyBlePacketParamByteSizeValue irk = CyBlePacketParamByteSizeValue.Parse(bytes);
                CyBlePacketParamAddr identificationAddress = CyBlePacketParamAddr.Parse(bytes);
                CyBlePacketParamByteSizeValue csrk = CyBlePacketParamByteSizeValue.Parse(bytes);
                return new CyBleEvtGetPeerDeviceSecurityKeysRsp(commandOpCode, connectionHandle, ltk, mid, irk, identificationAddress, csrk);
            });
        }
    }
}
