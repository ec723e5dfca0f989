/*
 * Represents the GATT event with opcode 0x060C, which carries a notified characteristic value and,
 * unlike the indication event, no status word. The constructor lists connection handle, value
 * handle and a 16-bit length as words, then the value bytes. Parse reads that sequence back
 * through the base Parse and builds the object with the constructor.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtCharacteristicValueNotification : CyBleEventPacket
    {
        public const ushort OPCODE = 0x060C;
        public readonly ushort ConnectionHandle;
        public readonly ushort CharacteristicValueHandle;
        public readonly byte[] Value;

        /// <summary>
        /// For value {0x01, 0x02, 0x03} the length word is 3, followed by those three bytes; a null
        /// value throws NullReferenceException at value.Length.
        /// </summary>
        public CyBleEvtCharacteristicValueNotification(
            ushort connectionHandle, ushort characteristicValueHandle, byte[] value)
            : base(CyBleCommandCategory.GATT, OPCODE, CyBlePacket.GetParams(
                    new CyBlePacketParamWord(connectionHandle),
                    new CyBlePacketParamWord(characteristicValueHandle),
                    new CyBlePacketParamWord((ushort)value.Length),
                    ConvertArray(value)))
        {
            ConnectionHandle = connectionHandle;
            CharacteristicValueHandle = characteristicValueHandle;
            Value = value;
        }

        public static CyBleEvtCharacteristicValueNotification Parse(CyByteStream bytes)
        {
            return Parse(bytes, 12, OPCODE, (stream, paramBytes) =>
                {
                    ushort connectionHandle = bytes.ExtractUInt16();

                    ushort characteristicValueHandle = bytes.ExtractUInt16();

                    ushort valueLength = bytes.ExtractUInt16();

                    // The loop reads exactly as many single bytes as the length word states, so
                    // bytes after them are left for the caller.
                    byte[] value = new byte[valueLength];
                    for (int i = 0; i < value.Length; i++)
                    {
                        value[i] = bytes.ExtractUInt8();
                    }

                    return new CyBleEvtCharacteristicValueNotification(connectionHandle, characteristicValueHandle,
                           value);
                }
                );
        }
    }
}
