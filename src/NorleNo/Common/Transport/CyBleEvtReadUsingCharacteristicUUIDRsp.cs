/*
 * Represents the GATT response with opcode 0x0607, which returns characteristic values read by
 * UUID as a list of value parameters. The constructor lists command opcode and connection handle
 * as words, then every value entry. Parse reads the two words and then parses value entries until
 * a running byte count reaches the parameter length supplied by the base Parse.
 */
using System.Collections.Generic;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtReadUsingCharacteristicUUIDRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0607;
        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        /// <summary>
        /// The entries keep the order they had in the stream, and the array is empty when none
        /// arrive.
        /// </summary>
        public readonly CyBlePacketParamCharacteristicValue[] Values;

        public CyBleEvtReadUsingCharacteristicUUIDRsp(ushort commandOpCode,
                                                                ushort connectionHandle,
                                                                CyBlePacketParamCharacteristicValue[] values)
            : base(CyBleCommandCategory.GATT, OPCODE, CyBlePacket.GetParams(
                    new CyBlePacketParamWord(commandOpCode),
                    new CyBlePacketParamWord(connectionHandle),
                    values))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            Values = values;
        }

        public static CyBleEvtReadUsingCharacteristicUUIDRsp Parse(CyByteStream bytes)
        {
            return Parse(bytes, 10, OPCODE, (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();

                    ushort connectionHandle = bytes.ExtractUInt16();

                    List<CyBlePacketParamCharacteristicValue> values = new List<CyBlePacketParamCharacteristicValue>();
                    
                    // Because the count starts at 6, a parameter length of 6 or less returns no
                    // values.
                    int size = 2 + 2 + 2;
                    while (paramBytes > size)
                    {
                        CyBlePacketParamCharacteristicValue characteristicValue =
                            CyBlePacketParamCharacteristicValue.Parse(stream);
                        // Each entry adds its own Size, since entries can differ in length. With
                        // paramBytes 17 and entries of Size 5 and 6, the count goes 6, 11, 17 and
                        // the loop stops after two values.
                        size += (ushort)characteristicValue.Size;
                        values.Add(characteristicValue);
                    }

                    return new CyBleEvtReadUsingCharacteristicUUIDRsp(commandOpCode, connectionHandle,
                           values.ToArray());
                }
                );
        }
    }
}
