/*
 * Represents the GATT progress event with opcode 0x0602, which reports services included by
 * another service on a connection. The constructor lists the command opcode and connection handle
 * as words, followed by the included-service parameters. Parse reads the two words and then parses
 * included-service entries until its running byte count reaches the parameter length given by the
 * base Parse.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtFindIncludedServicesResultProgress : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0602;
        public readonly UInt16 CommandOpCode;
        public readonly UInt16 ConnectionHandle;
        /// <summary>
        /// The entries keep the order in which they appear in the stream.
        /// </summary>
        public readonly CyBlePacketParamIncludedService[] IncludedServices;

        public CyBleEvtFindIncludedServicesResultProgress(UInt16 commandOpCode,
                                                     UInt16 connectionHandle,
                                                     CyBlePacketParamIncludedService[] includedServices)
            : base(CyBleCommandCategory.GATT, OPCODE, CyBlePacket.GetParams(
                    new CyBlePacketParamWord(commandOpCode),
                    new CyBlePacketParamWord(connectionHandle),
                    includedServices))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            IncludedServices = includedServices;
        }

        public static CyBleEvtFindIncludedServicesResultProgress Parse(CyByteStream bytes)
        {
            return Parse(bytes, 10, OPCODE, (stream, paramBytes) =>
                {
                    UInt16 commandOpCode = bytes.ExtractUInt16();

                    UInt16 connectionHandle = bytes.ExtractUInt16();

                    List<CyBlePacketParamIncludedService> includedServices =
                        new List<CyBlePacketParamIncludedService>();

                    // The count starts at 6 bytes, so a parameter length of 6 or less leaves the
                    // list empty.
                    int size = 2 + 2 + 2;
                    while (paramBytes > size)
                    {
                        CyBlePacketParamIncludedService includedService = CyBlePacketParamIncludedService.Parse(stream);
                        // Each entry adds its own Size to the count, and parsing stops once the
                        // count is equal to or above paramBytes. If paramBytes is 14 and one entry
                        // reports Size 8, the count goes 6, 14 after a single entry.
                        size += (ushort) includedService.Size;
                        includedServices.Add(includedService);
                    }

                    return new CyBleEvtFindIncludedServicesResultProgress(commandOpCode, connectionHandle,
                           includedServices.ToArray());
                }
                );
        }
    }
}
