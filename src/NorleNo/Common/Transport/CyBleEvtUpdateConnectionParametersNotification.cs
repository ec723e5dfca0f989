/*
 * Models a GAP notification carrying updated connection parameters. The constructor sends five
 * words in the order connection handle, minimum interval, maximum interval, slave latency,
 * supervision timeout, and stores each. Parse hands the stream, 16 and OPCODE to the shared
 * CyBleEventPacket.Parse, whose callback reads five UInt16 values in the same order and builds the
 * event from them.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleEvtUpdateConnectionParametersNotification : CyBleEventPacket
    {
        public const ushort OPCODE = 1686;
        /// <summary>
        /// Unlike the readonly fields of the sibling packets, these five fields are public and
        /// writable. Assigning one later changes only the field, because the parameters were given
        /// to the base constructor once.
        /// </summary>
        public ushort ConnectionHandle;
        public ushort ConnectionIntervalMin;
        public ushort ConnectionIntervalMax;
        public ushort SlaveLatency;
        public ushort SupervisionTimeout;
        public CyBleEvtUpdateConnectionParametersNotification(ushort connectionHandle, ushort connectionIntervalMin, ushort connectionIntervalMax, ushort slaveLatency, ushort supervisionTimeout)
            : base(CyBleCommandCategory.GAP, OPCODE, new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(connectionIntervalMin), new CyBlePacketParamWord(connectionIntervalMax), new CyBlePacketParamWord(slaveLatency), new CyBlePacketParamWord(supervisionTimeout))
        {
            this.ConnectionHandle = connectionHandle;
            this.ConnectionIntervalMin = connectionIntervalMin;
            this.ConnectionIntervalMax = connectionIntervalMax;
            this.SlaveLatency = slaveLatency;
            this.SupervisionTimeout = supervisionTimeout;
        }
        public static CyBleEvtUpdateConnectionParametersNotification Parse(Base.Containers.CyByteStream bytes)
        {
                return CyBleEventPacket.Parse<CyBleEvtUpdateConnectionParametersNotification>(bytes, 16, OPCODE,
                    (stream, paramBytes) =>
            {
                // All five values are ushort, so reordering these reads would compile but would
                // silently swap fields. For example, the minimum and maximum intervals would trade
                // places.
                ushort connectionHandle = bytes.ExtractUInt16();
                ushort connectionIntervalMin = bytes.ExtractUInt16();
                ushort connectionIntervalMax = bytes.ExtractUInt16();
                ushort slaveLatency = bytes.ExtractUInt16();
                ushort supervisionTimeout = bytes.ExtractUInt16();
                return new CyBleEvtUpdateConnectionParametersNotification(connectionHandle, connectionIntervalMin, connectionIntervalMax, slaveLatency, supervisionTimeout);
            });
        }
    }
}
