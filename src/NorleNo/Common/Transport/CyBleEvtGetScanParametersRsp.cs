/*
 * Represents the GAP response that reports the current scan setup. This covers procedure type,
 * scan type, interval, window, local address type, filter policy, timeout and duplicate filter
 * policy. Parse reads a mix of one-byte and two-byte fields in a fixed order and casts the byte
 * fields to their enums. The constructor stores the typed values and rebuilds the same order as
 * packet parameters.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetScanParametersRsp : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x0686;

        #endregion

        #region Properties

      	public readonly ushort CommandOpCode;
		public readonly CyScanProcedureType ScanProcedureType;
		public readonly CyScanType ScanType;
		public readonly ushort ScanInterval;
		public readonly ushort ScanWindow;
		public readonly CyBlePacketParamAddr.CyBleAutoBdAddrType LocalBDAddrType;
		public readonly CyScanFilterPolicy ScanFilterPolicy;
		public readonly ushort ScanTimeout;
		public readonly CyDuplicateFilterPolicy DuplicateFilterPolicy;

        #endregion

        #region Construction

        /// <summary>
        /// The parameter array alternates byte and word sizes exactly as Parse reads them.
        /// Reordering or resizing one entry without the other changes where every later field is
        /// taken from.
        /// </summary>
        public CyBleEvtGetScanParametersRsp(ushort commandOpCode, CyScanProcedureType scanProcedureType, CyScanType scanType, ushort scanInterval, ushort scanWindow, CyBlePacketParamAddr.CyBleAutoBdAddrType localBDAddrType, CyScanFilterPolicy scanFilterPolicy, ushort scanTimeout, CyDuplicateFilterPolicy duplicateFilterPolicy) 
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] {new CyBlePacketParamWord(commandOpCode),new CyBlePacketParamByte((byte)scanProcedureType),new CyBlePacketParamByte((byte)scanType),new CyBlePacketParamWord(scanInterval),new CyBlePacketParamWord(scanWindow),new CyBlePacketParamByte((byte)localBDAddrType),new CyBlePacketParamByte((byte)scanFilterPolicy),new CyBlePacketParamWord(scanTimeout),new CyBlePacketParamByte((byte)duplicateFilterPolicy)})
        {
            CommandOpCode = commandOpCode;
            ScanProcedureType = scanProcedureType;
            ScanType = scanType;
            ScanInterval = scanInterval;
            ScanWindow = scanWindow;
            LocalBDAddrType = localBDAddrType;
            ScanFilterPolicy = scanFilterPolicy;
            ScanTimeout = scanTimeout;
            ScanTimeout = scanTimeout;
            DuplicateFilterPolicy = duplicateFilterPolicy;
        }

        public static CyBleEvtGetScanParametersRsp Parse(CyByteStream bytes) 
        {
           // 19 is 13 parameter bytes plus the fixed 6. These are the opcode word, two bytes, two
           // words, two bytes, the timeout word and one final byte.
           return Parse(bytes, 19, OPCODE, (stream, paramBytes) => 
           {
                var commandOpCode = bytes.ExtractUInt16();
				// None of the enum casts in this reader checks that the byte is a defined value.
				var scanProcedureType = (CyScanProcedureType)bytes.ExtractUInt8();
				var scanType = (CyScanType)bytes.ExtractUInt8();
				var scanInterval = bytes.ExtractUInt16();
				var scanWindow = bytes.ExtractUInt16();
				var localBDAddrType = (CyBlePacketParamAddr.CyBleAutoBdAddrType)bytes.ExtractUInt8();
				var scanFilterPolicy = (CyScanFilterPolicy)bytes.ExtractUInt8();
				// The timeout is a 2-byte word between two one-byte fields, so it must be read
				// with ExtractUInt16.
				var scanTimeout = bytes.ExtractUInt16();
				var duplicateFilterPolicy = (CyDuplicateFilterPolicy)bytes.ExtractUInt8();
				return new CyBleEvtGetScanParametersRsp(commandOpCode,scanProcedureType,scanType,scanInterval,scanWindow,localBDAddrType,scanFilterPolicy,scanTimeout,duplicateFilterPolicy);
            });
        }

        #endregion
    }
}
