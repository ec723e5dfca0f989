/*
 * Represents the GAP response that reports the current connection setup. This covers scan interval
 * and window, initiator filter policy, peer address and its local address type, interval bounds,
 * latency, supervision timeout and CE length bounds. Parse reads them in one pass, using
 * CyBlePacketParamAddr.Parse for the embedded address. The constructor stores each value and
 * mirrors them into the base parameter list, with enums narrowed to single bytes.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetConnectionParametersRsp : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x0685;

        #endregion

        #region Properties

      	public readonly ushort CommandOpCode;
		public readonly ushort ConnectionScanInterval;
		public readonly ushort ConnectionScanWindow;
		public readonly CyInitiatorFilterPolicy InitiatorFilterPolicy;
		/// <summary>
		/// Holds the parsed address parameter object itself, and the same object is placed in the
		/// base parameter list.
		/// </summary>
		public readonly CyBlePacketParamAddr PeerBdAddr;
		public readonly CyBlePacketParamAddr.CyBleAutoBdAddrType LocalBDAddrType;
		public readonly ushort ConnectionIntervalMin;
		public readonly ushort ConnectionIntervalMax;
		public readonly ushort SlaveLatency;
		public readonly ushort SupervisionTimeout;
		public readonly ushort MinimumCeLength;
		public readonly ushort MaximumCeLength;

        #endregion

        #region Construction

        /// <summary>
        /// Enum values are cast to byte for the parameter list, so each takes one byte on the wire.
        /// The peer address is inserted as its own parameter rather than being wrapped.
        /// </summary>
        public CyBleEvtGetConnectionParametersRsp(ushort commandOpCode, ushort connectionScanInterval, ushort connectionScanWindow, CyInitiatorFilterPolicy initiatorFilterPolicy, CyBlePacketParamAddr peerBdAddr, CyBlePacketParamAddr.CyBleAutoBdAddrType localBDAddrType, ushort connectionIntervalMin, ushort connectionIntervalMax, ushort slaveLatency, ushort supervisionTimeout, ushort minimumCeLength, ushort maximumCeLength) 
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] {new CyBlePacketParamWord(commandOpCode),new CyBlePacketParamWord(connectionScanInterval),new CyBlePacketParamWord(connectionScanWindow),new CyBlePacketParamByte((byte)initiatorFilterPolicy),peerBdAddr,new CyBlePacketParamByte((byte)localBDAddrType),new CyBlePacketParamWord(connectionIntervalMin),new CyBlePacketParamWord(connectionIntervalMax),new CyBlePacketParamWord(slaveLatency),new CyBlePacketParamWord(supervisionTimeout),new CyBlePacketParamWord(minimumCeLength),new CyBlePacketParamWord(maximumCeLength)})
        {
            CommandOpCode = commandOpCode;
            ConnectionScanInterval = connectionScanInterval;
            ConnectionScanWindow = connectionScanWindow;
            InitiatorFilterPolicy = initiatorFilterPolicy;
            PeerBdAddr = peerBdAddr;
            LocalBDAddrType = localBDAddrType;
            ConnectionIntervalMin = connectionIntervalMin;
            ConnectionIntervalMax = connectionIntervalMax;
            SlaveLatency = slaveLatency;
            SupervisionTimeout = supervisionTimeout;
            MinimumCeLength = minimumCeLength;
            MaximumCeLength = maximumCeLength;
        }

        public static CyBleEvtGetConnectionParametersRsp Parse(CyByteStream bytes) 
        {
           // 33 is 27 parameter bytes plus the fixed 6. The non-address fields add up to 20 bytes
           // (three words, two bytes and six words), which leaves 7 bytes for the address.
           return Parse(bytes, 33, OPCODE, (stream, paramBytes) => 
           {
                var commandOpCode = bytes.ExtractUInt16();
				var connectionScanInterval = bytes.ExtractUInt16();
				var connectionScanWindow = bytes.ExtractUInt16();
				// Casting a byte to an enum in C# never throws, so a value the enum does not
				// define is kept as an unnamed enum value.
				var initiatorFilterPolicy = (CyInitiatorFilterPolicy)bytes.ExtractUInt8();
				// The address is parsed from the same stream, so it consumes its bytes before the
				// address-type byte and the six trailing words are read.
				CyBlePacketParamAddr peerBdAddr = CyBlePacketParamAddr.Parse(bytes);
				var localBDAddrType = (CyBlePacketParamAddr.CyBleAutoBdAddrType)bytes.ExtractUInt8();
				var connectionIntervalMin = bytes.ExtractUInt16();
				var connectionIntervalMax = bytes.ExtractUInt16();
				var slaveLatency = bytes.ExtractUInt16();
				var supervisionTimeout = bytes.ExtractUInt16();
				var minimumCeLength = bytes.ExtractUInt16();
				var maximumCeLength = bytes.ExtractUInt16();
				return new CyBleEvtGetConnectionParametersRsp(commandOpCode,connectionScanInterval,connectionScanWindow,initiatorFilterPolicy,peerBdAddr,localBDAddrType,connectionIntervalMin,connectionIntervalMax,slaveLatency,supervisionTimeout,minimumCeLength,maximumCeLength);
            });
        }

        #endregion
    }
}
