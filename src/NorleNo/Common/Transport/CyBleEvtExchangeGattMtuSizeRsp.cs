/*
 * Represents the GATT response with opcode 0x060F, which reports the MTU size for a connection. It
 * holds three fixed 16-bit words: command opcode, connection handle and MTU size. The constructor
 * lists them and Parse reads them back in that order. No length prefix or variable part follows.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtExchangeGattMtuSizeRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x060F;
        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly ushort MtuSize;

        /// <summary>
        /// The three-word parameter array is built directly. Its order must match the three reads
        /// in Parse.
        /// </summary>
        public CyBleEvtExchangeGattMtuSizeRsp(ushort commandOpCode, ushort connectionHandle, ushort mtuSize)
            : base(CyBleCommandCategory.GATT, OPCODE, new ICyBlePacketParam[]
                {
                    new CyBlePacketParamWord(commandOpCode),
                    new CyBlePacketParamWord(connectionHandle),
                    new CyBlePacketParamWord(mtuSize)
                })
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            MtuSize = mtuSize;
        }

        public static CyBleEvtExchangeGattMtuSizeRsp Parse(CyByteStream bytes)
        {
            return Parse(bytes, 12, OPCODE, (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();

                    ushort connectionHandle = bytes.ExtractUInt16();

                    // The MTU word is the last parameter, so nothing further is read from the
                    // stream.
                    ushort mtuSize= bytes.ExtractUInt16();

                    return new CyBleEvtExchangeGattMtuSizeRsp(commandOpCode, connectionHandle, mtuSize);
                });
        }
    }
}
