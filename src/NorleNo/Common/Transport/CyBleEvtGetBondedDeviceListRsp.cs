/*
 * Models a GAP response that lists bonded device addresses. It sends a command opcode word, then
 * the address array through GetParams. Parse hands the stream, 8 and OPCODE to the shared
 * CyBleEventPacket.Parse. Its callback reads the opcode and then one address for every 7 bytes of
 * the reported parameter length.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetBondedDeviceListRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 1685;
        public readonly ushort CommandOpCode;
        public readonly CyBlePacketParamAddr[] BondedList;
        public CyBleEvtGetBondedDeviceListRsp(ushort commandOpCode, CyBlePacketParamAddr[] bondedList)
            : base(CyBleCommandCategory.GAP, OPCODE, GetParams(new CyBlePacketParamWord(commandOpCode), bondedList))
        {
            this.CommandOpCode = commandOpCode;
            this.BondedList = bondedList;
        }
        public static CyBleEvtGetBondedDeviceListRsp Parse(Base.Containers.CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtGetBondedDeviceListRsp>(bytes, 8, OPCODE,
                (stream, paramBytes) =>
                    {
                        ushort commandOpCode = bytes.ExtractUInt16();
                        List<CyBlePacketParamAddr> values = new List<CyBlePacketParamAddr>();
                        // The counter starts at 4 and steps by 7. If paramBytes is 18, i takes the
                        // values 4 and 11, so two addresses are read. If paramBytes is 12, it also
                        // reads two, because 11 is below 12. If paramBytes is 4 or less, the list
                        // is empty.
                        for (uint i = 4; i < paramBytes; i += 7)
                            values.Add(CyBlePacketParamAddr.Parse(bytes));
                        return new CyBleEvtGetBondedDeviceListRsp(commandOpCode, values.ToArray());
                    });
        }
    }
}
