/*
 * Represents the GATT response with opcode 0x060A, which returns the value read from a
 * characteristic descriptor. The constructor lists command opcode, connection handle and a 16-bit
 * value length as words, then the value bytes. Parse reads them in that order and rebuilds the
 * object through the constructor.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtReadCharacteristicDescriptorRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x060A;
        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly byte[] DescriptorValue;

        /// <summary>
        /// A null descriptorValue throws NullReferenceException at descriptorValue.Length, before
        /// the base constructor runs.
        /// </summary>
        public CyBleEvtReadCharacteristicDescriptorRsp(ushort commandOpCode, ushort connectionHandle, byte[] descriptorValue)
            : base(CyBleCommandCategory.GATT, OPCODE, CyBlePacket.GetParams(
                    new CyBlePacketParamWord(commandOpCode),
                    new CyBlePacketParamWord(connectionHandle),
                    new CyBlePacketParamWord((ushort)descriptorValue.Length),
                    ConvertArray(descriptorValue)))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            // The caller's array is stored by reference, so changing it afterwards changes this
            // field.
            DescriptorValue = descriptorValue;
        }

        public static CyBleEvtReadCharacteristicDescriptorRsp Parse(CyByteStream bytes)
        {
            return Parse(bytes, 12, OPCODE, (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();

                    ushort connectionHandle = bytes.ExtractUInt16();

                    ushort valueLength = bytes.ExtractUInt16();

                    // The length word sizes the array. For example, 2 reads two more bytes, and 0
                    // gives an empty value.
                    byte[] descriptorValue = new byte[valueLength];
                    for (int i = 0; i < descriptorValue.Length; i++)
                    {
                        descriptorValue[i] = bytes.ExtractUInt8();
                    }

                    return new CyBleEvtReadCharacteristicDescriptorRsp(commandOpCode, connectionHandle,
                           descriptorValue);
                }
                );
        }
    }
}
