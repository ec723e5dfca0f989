/*
 * Models a GAP notification that has no parameters. The constructor passes only the category and
 * OPCODE to the base. Parse hands the stream, 6 and OPCODE to the shared CyBleEventPacket.Parse,
 * and its callback returns a new instance without reading anything.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtInternalScanStopInProgressNotification : CyBleEventPacket
    {
        public const ushort OPCODE = 1791;
        public CyBleEvtInternalScanStopInProgressNotification() : 
            base(CyBleCommandCategory.GAP, OPCODE)
        {
           
        }

        public static CyBleEvtInternalScanStopInProgressNotification Parse(CyByteStream bytes)
        {
            // The callback ignores both stream and paramBytes, so any bytes after the header are
            // not read here.
            return CyBleEventPacket.Parse<CyBleEvtInternalScanStopInProgressNotification>(bytes, 6,
                                                                OPCODE,
                                                                (stream, paramBytes) =>
                                                                {
                                                                    return new CyBleEvtInternalScanStopInProgressNotification();
                                                                });
        }
    }
}
