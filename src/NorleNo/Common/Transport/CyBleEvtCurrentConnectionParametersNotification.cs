/*
 * Represents a GAP event that reports one connection's handle, HCI status, interval, latency and
 * supervision timeout. Parse reads these values from a byte stream in a fixed order and passes
 * them to the constructor. The constructor stores them as fields and also builds the base
 * parameter list in that same order.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtCurrentConnectionParametersNotification : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x0684;

        #endregion

        #region Properties

      	public readonly ushort ConnectionHandle;
		public readonly byte HciStatus;
		public readonly ushort ConnectionInterval;
		public readonly ushort ConnectionLatency;
		public readonly ushort SupervisionTimeout;

        #endregion

        #region Construction

        /// <summary>
        /// The parameter array order here (word, byte, word, word, word) defines the packet layout
        /// and must stay in step with the extraction order in Parse.
        /// </summary>
        public CyBleEvtCurrentConnectionParametersNotification(ushort connectionHandle, byte hciStatus, ushort connectionInterval, ushort connectionLatency, ushort supervisionTimeout) 
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] {new CyBlePacketParamWord(connectionHandle),new CyBlePacketParamByte(hciStatus),new CyBlePacketParamWord(connectionInterval),new CyBlePacketParamWord(connectionLatency),new CyBlePacketParamWord(supervisionTimeout)})
        {
            ConnectionHandle = connectionHandle;
            HciStatus = hciStatus;
            ConnectionInterval = connectionInterval;
            ConnectionLatency = connectionLatency;
            SupervisionTimeout = supervisionTimeout;
        }

        public static CyBleEvtCurrentConnectionParametersNotification Parse(CyByteStream bytes) 
        {
           // 15 is 9 parameter bytes (2 + 1 + 2 + 2 + 2) plus the fixed 6. The one-byte status
           // sits between the handle and the three words, so reordering these reads would shift
           // every later value.
           return Parse(bytes, 15, OPCODE, (stream, paramBytes) => 
           {
                var connectionHandle = bytes.ExtractUInt16();
				var hciStatus = bytes.ExtractUInt8();
				var connectionInterval = bytes.ExtractUInt16();
				var connectionLatency = bytes.ExtractUInt16();
				var supervisionTimeout = bytes.ExtractUInt16();
				return new CyBleEvtCurrentConnectionParametersNotification(connectionHandle,hciStatus,connectionInterval,connectionLatency,supervisionTimeout);
            });
        }

        #endregion
    }
}
