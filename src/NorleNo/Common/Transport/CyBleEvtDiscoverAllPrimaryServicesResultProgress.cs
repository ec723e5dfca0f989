/*
 * Models a GATT progress event listing primary services with their UUIDs. The constructor sends a
 * command opcode word and a connection handle word, then the service array through GetParams.
 * Parse uses the shared CyBleEventPacket.Parse. Its callback reads the two words and then keeps
 * parsing service entries until the running byte count reaches the reported parameter length.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtDiscoverAllPrimaryServicesResultProgress : CyBleEventPacket
    {
        public const ushort OPCODE = 1536;
        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly CyBlePacketParamServiceWithUuid[] Services;
        public CyBleEvtDiscoverAllPrimaryServicesResultProgress(ushort commandOpCode, ushort connectionHandle, CyBlePacketParamServiceWithUuid[] services)
            : base(CyBleCommandCategory.GATT, OPCODE, GetParams(new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), services))
        {
            this.CommandOpCode = commandOpCode;
            this.ConnectionHandle = connectionHandle;
            this.Services = services;
        }
        public static CyBleEvtDiscoverAllPrimaryServicesResultProgress Parse(Base.Containers.CyByteStream bytes)
        {
                return CyBleEventPacket.Parse<CyBleEvtDiscoverAllPrimaryServicesResultProgress>(bytes, 10, OPCODE,
                    (stream, paramBytes) =>
            {
                ushort commandOpCode = bytes.ExtractUInt16();
                ushort connectionHandle = bytes.ExtractUInt16();

                List<CyBlePacketParamServiceWithUuid> services = new List<CyBlePacketParamServiceWithUuid>();
                // The count starts at 6 and grows by each entry's own Size. If paramBytes is 6 or
                // less, the loop never runs and Services is empty. If paramBytes is 30 and each
                // entry reports Size 8, the count goes 6, 14, 22, 30 and three entries are read.
                // Parsing also stops once the count passes paramBytes.
                int totalLen = 6;
                while(paramBytes > totalLen)
                {
                    var cyBleServiceWithUuid = CyBlePacketParamServiceWithUuid.Parse(stream);
                    totalLen += cyBleServiceWithUuid.Size;
                    services.Add(cyBleServiceWithUuid);
                }
                return new CyBleEvtDiscoverAllPrimaryServicesResultProgress(commandOpCode, connectionHandle, services.ToArray());
            });
        }
    }
}
