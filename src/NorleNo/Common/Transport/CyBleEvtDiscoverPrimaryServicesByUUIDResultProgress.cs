/*
 * Models a GATT progress event that lists primary services found by UUID. It sends a command
 * opcode word and a connection handle word, then the services through GetParams. Parse uses the
 * shared CyBleEventPacket.Parse. Its callback reads the two words and then parses service entries,
 * moving the running count forward by a fixed 4 each time.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress : CyBleEventPacket
    {
        public const ushort OPCODE = 1537;
        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly CyBlePacketParamService[] Services;
        public CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress(ushort commandOpCode, ushort connectionHandle, CyBlePacketParamService[] services)
            : base(CyBleCommandCategory.GATT, OPCODE, GetParams(new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), services))
        {
            this.CommandOpCode = commandOpCode;
            this.ConnectionHandle = connectionHandle;
            this.Services = services;
        }
        public static CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress Parse(Base.Containers.CyByteStream bytes)
        {
                return CyBleEventPacket.Parse<CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress>(bytes, 10, OPCODE,
                    (stream, paramBytes) =>
            {
                ushort commandOpCode = bytes.ExtractUInt16();
                ushort connectionHandle = bytes.ExtractUInt16();

                List<CyBlePacketParamService> services = new List<CyBlePacketParamService>();
                // Unlike the all-services parser, each step adds 4 whatever the entry's parsed
                // size. With paramBytes 14, the count goes 6, 10, 14, so two services are read.
                // With 12, the count also goes 6, 10, 14 and reads two, because 10 is still below
                // 12. With 6 or less, the array is empty.
                int totalLen = 6;
                while (paramBytes > totalLen)
                {
                    var cyBleServiceWithUuid = CyBlePacketParamService.Parse(stream);
                    totalLen += 4;
                    services.Add(cyBleServiceWithUuid);
                }
                return new CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress(commandOpCode, connectionHandle, services.ToArray());
            });
        }
    }
}
