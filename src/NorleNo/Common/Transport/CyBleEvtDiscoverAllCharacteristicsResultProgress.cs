/*
 * Represents the GATT progress event with opcode 0x0603, which lists characteristics, each with
 * its UUID, discovered on a connection. The constructor lists the command opcode and connection
 * handle as words, followed by the characteristic parameters. Parse reads both words and then
 * parses characteristic entries until a running byte count reaches the parameter length supplied
 * by the base Parse.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtDiscoverAllCharacteristicsResultProgress : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0603;
        public readonly UInt16 CommandOpCode;
        public readonly UInt16 ConnectionHandle;
        /// <summary>
        /// Entries appear in stream order; the array is empty when the event carries no entries.
        /// </summary>
        public readonly CyBlePacketParamCharacteristicWithUuid[] Characteristics;

        public CyBleEvtDiscoverAllCharacteristicsResultProgress(UInt16 commandOpCode,
                                                     UInt16 connectionHandle,
                                                     CyBlePacketParamCharacteristicWithUuid[] characteristics)
            : base(CyBleCommandCategory.GATT, OPCODE, CyBlePacket.GetParams(
                    new CyBlePacketParamWord(commandOpCode),
                    new CyBlePacketParamWord(connectionHandle),
                    characteristics))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            Characteristics = characteristics;
        }

        public static CyBleEvtDiscoverAllCharacteristicsResultProgress Parse(CyByteStream bytes)
        {
            return Parse(bytes, 10, OPCODE, (stream, paramBytes) =>
                {
                    UInt16 commandOpCode = bytes.ExtractUInt16();

                    UInt16 connectionHandle = bytes.ExtractUInt16();

                    List<CyBlePacketParamCharacteristicWithUuid> characteristics =
                        new List<CyBlePacketParamCharacteristicWithUuid>();

                    // The count begins at 6, so when paramBytes is 6 or smaller the loop body
                    // never runs.
                    int size = 2 + 2 + 2;
                    while (paramBytes > size)
                    {
                        CyBlePacketParamCharacteristicWithUuid characteristic = CyBlePacketParamCharacteristicWithUuid.Parse(stream);
                        // Entries with a UUID can differ in length, so the count grows by each
                        // entry's reported Size. With paramBytes 24 and two entries of Size 9, the
                        // count goes 6, 15, 24 and the loop stops.
                        size += (ushort)characteristic.Size;
                        characteristics.Add(characteristic);
                    }

                    return new CyBleEvtDiscoverAllCharacteristicsResultProgress(commandOpCode, connectionHandle,
                           characteristics.ToArray());
                }
                );
        }
    }
}
