/*
 * Represents the GATT progress event with opcode 0x0605, which reports characteristic descriptors
 * found on a connection. The constructor lists the command opcode and connection handle as words,
 * followed by every descriptor parameter. Parse reads the two words, then keeps parsing
 * descriptors until its running byte count reaches the parameter length the base Parse passes in.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0605;
        public readonly UInt16 CommandOpCode;
        public readonly UInt16 ConnectionHandle;
        /// <summary>
        /// The entries keep the order in which Parse met them in the stream.
        /// </summary>
        public readonly CyBlePacketParamDescriptor[] Descriptors;

        public CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress(UInt16 commandOpCode,
                                                     UInt16 connectionHandle,
                                                     CyBlePacketParamDescriptor[] descriptors)
            : base(CyBleCommandCategory.GATT, OPCODE, CyBlePacket.GetParams(
                    new CyBlePacketParamWord(commandOpCode),
                    new CyBlePacketParamWord(connectionHandle),
                    descriptors))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            Descriptors = descriptors;
        }

        public static CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress Parse(CyByteStream bytes)
        {
            return Parse(bytes, 10, OPCODE, (stream, paramBytes) =>
                {
                    UInt16 commandOpCode = bytes.ExtractUInt16();

                    UInt16 connectionHandle = bytes.ExtractUInt16();

                    List<CyBlePacketParamDescriptor> descriptors =
                        new List<CyBlePacketParamDescriptor>();

                    // The running count starts at six bytes, so a parameter length of 6 or less
                    // yields an empty descriptor array.
                    int size = 2 + 2 + 2;
                    while (paramBytes > size)
                    {
                        CyBlePacketParamDescriptor descriptor = CyBlePacketParamDescriptor.Parse(stream);
                        // Each pass adds the parsed descriptor's own Size, and the loop ends once
                        // the count reaches or passes paramBytes. For example, with paramBytes 20
                        // and descriptors reporting Size 7, the count goes 6, 13, 20, giving two
                        // descriptors.
                        size += (ushort)descriptor.Size;
                        descriptors.Add(descriptor);
                    }

                    return new CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress(commandOpCode, connectionHandle,
                           descriptors.ToArray());
                }
                );
        }
    }
}
