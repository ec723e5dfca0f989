/*
 * Represents the GATT progress event with opcode 0x0604, which lists characteristics found by a
 * UUID search on a connection. Its entries carry no UUID. The constructor lists the command opcode
 * and connection handle as words, followed by the entries. Parse reads both words and then parses
 * entries until a running byte count reaches the parameter length from the base Parse.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtDiscoverCharacteristicsByUUIDResultProgress : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0604;
        public readonly UInt16 CommandOpCode;
        public readonly UInt16 ConnectionHandle;
        public readonly CyBlePacketParamCharacteristic[] Characteristics;

        public CyBleEvtDiscoverCharacteristicsByUUIDResultProgress(UInt16 commandOpCode,
                                                     UInt16 connectionHandle,
                                                     CyBlePacketParamCharacteristic[] characteristics)
            : base(CyBleCommandCategory.GATT, OPCODE, CyBlePacket.GetParams(
                    new CyBlePacketParamWord(commandOpCode),
                    new CyBlePacketParamWord(connectionHandle),
                    characteristics))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            Characteristics = characteristics;
        }

        public static CyBleEvtDiscoverCharacteristicsByUUIDResultProgress Parse(CyByteStream bytes)
        {
            return Parse(bytes, 10, OPCODE, (stream, paramBytes) =>
                {
                    UInt16 commandOpCode = bytes.ExtractUInt16();

                    UInt16 connectionHandle = bytes.ExtractUInt16();

                    List<CyBlePacketParamCharacteristic> characteristics =
                        new List<CyBlePacketParamCharacteristic>();

                    // Starting at 6 means a parameter length of 6 or less produces no entries.
                    int size = 2 + 2 + 2;
                    while (paramBytes > size)
                    {
                        CyBlePacketParamCharacteristic characteristic = CyBlePacketParamCharacteristic.Parse(stream);
                        // Unlike the other progress events, the count grows by a fixed 5 per entry
                        // instead of a Size read from the entry, so this constant has to match the
                        // bytes that CyBlePacketParamCharacteristic.Parse consumes. With
                        // paramBytes 16 the count goes 6, 11, 16, giving two entries.
                        size += 5;
                        characteristics.Add(characteristic);
                    }

                    return new CyBleEvtDiscoverCharacteristicsByUUIDResultProgress(commandOpCode, connectionHandle,
                           characteristics.ToArray());
                }
                );
        }
    }
}
