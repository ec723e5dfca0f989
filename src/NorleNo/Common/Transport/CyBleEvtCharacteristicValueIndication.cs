/*
 * Models the GATT event with opcode 0x060D, which carries an indicated characteristic value with a
 * status, and converts it in both directions. The constructor lists four 16-bit words (connection
 * handle, value handle, status, value length) and then the value bytes. Parse reads the same
 * sequence through the base Parse and a decoding lambda, then rebuilds the object with the
 * constructor, so the two orders must change together.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtCharacteristicValueIndication : CyBleEventPacket
    {
        public const ushort OPCODE = 0x060D;
        public readonly ushort ConnectionHandle;
        public readonly ushort CharacteristicValueHandle;
        public readonly CyBleEvtCmdStatus.StatusCode Status;
        public readonly byte[] IndicatedValue;

        /// <summary>
        /// A null indicatedValue throws NullReferenceException while the parameter list is built,
        /// because its Length is read before the base constructor runs.
        /// </summary>
        public CyBleEvtCharacteristicValueIndication(
            ushort connectionHandle, ushort characteristicValueHandle,
            CyBleEvtCmdStatus.StatusCode status, byte[] indicatedValue)
            : base(CyBleCommandCategory.GATT, OPCODE, CyBlePacket.GetParams(
                    new CyBlePacketParamWord(connectionHandle),
                    new CyBlePacketParamWord(characteristicValueHandle),
                    new CyBlePacketParamWord((ushort) status),
                    new CyBlePacketParamWord((ushort)indicatedValue.Length),
                    ConvertArray(indicatedValue)))
        {
            ConnectionHandle = connectionHandle;
            CharacteristicValueHandle = characteristicValueHandle;
            Status = status;
            // The field holds the caller's array reference, not a copy, so later changes to that
            // array show through it.
            IndicatedValue = indicatedValue;
        }

        public static CyBleEvtCharacteristicValueIndication Parse(CyByteStream bytes)
        {
            return Parse(bytes, 14, OPCODE, (stream, paramBytes) =>
                {
                    ushort connectionHandle = bytes.ExtractUInt16();

                    ushort characteristicValueHandle = bytes.ExtractUInt16();

                    // The enum cast keeps any 16-bit value, including one that matches no
                    // StatusCode member.
                    CyBleEvtCmdStatus.StatusCode status = (CyBleEvtCmdStatus.StatusCode)bytes.ExtractUInt16();

                    ushort indicatedValueLength = bytes.ExtractUInt16();

                    // The length word sets the array size, so a length of 0 gives an empty value
                    // and the loop reads nothing.
                    byte[] indicatedValue = new byte[indicatedValueLength];
                    for (int i = 0; i < indicatedValue.Length; i++)
                    {
                        indicatedValue[i] = bytes.ExtractUInt8();
                    }

                    return new CyBleEvtCharacteristicValueIndication(connectionHandle, characteristicValueHandle, 
                            status, indicatedValue);
                }
                );
        }
    }
}
