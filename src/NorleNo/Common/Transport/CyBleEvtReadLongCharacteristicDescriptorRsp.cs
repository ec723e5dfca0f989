/*
 * Represents the GATT response with opcode 0x060B for a long descriptor read. Its layout matches
 * the plain descriptor read response (two words, a length word, then the bytes), so the opcode is
 * the only thing telling the two apart. The constructor lists that layout and Parse reads it back,
 * rebuilding the object with the constructor.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtReadLongCharacteristicDescriptorRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x060B;
        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly byte[] DescriptorValue;

        /// <summary>
        /// A null descriptorValue throws NullReferenceException when its Length is read for the
        /// length word.
        /// </summary>
        public CyBleEvtReadLongCharacteristicDescriptorRsp(ushort commandOpCode, ushort connectionHandle, byte[] descriptorValue)
            : base(CyBleCommandCategory.GATT, OPCODE, CyBlePacket.GetParams(
                    new CyBlePacketParamWord(commandOpCode),
                    new CyBlePacketParamWord(connectionHandle),
                    new CyBlePacketParamWord((ushort)descriptorValue.Length),
                    ConvertArray(descriptorValue)))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            // The field shares the caller's array rather than holding a copy.
            DescriptorValue = descriptorValue;
        }

        public static CyBleEvtReadLongCharacteristicDescriptorRsp Parse(CyByteStream bytes)
        {
            return Parse(bytes, 12, OPCODE, (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();

                    ushort connectionHandle = bytes.ExtractUInt16();

                    ushort valueLength = bytes.ExtractUInt16();

                    // The array takes the size given by the length word, and the loop fills it one
                    // byte at a time; a length of 0 skips the loop.
                    byte[] descriptorValue = new byte[valueLength];
                    for (int i = 0; i < descriptorValue.Length; i++)
                    {
                        descriptorValue[i] = bytes.ExtractUInt8();
                    }

                    return new CyBleEvtReadLongCharacteristicDescriptorRsp(commandOpCode, connectionHandle,
                           descriptorValue);
                }
                );
        }
    }
}
