/*
 * Represents a GAP event carrying an echoed opcode followed by a variable number of scan entries.
 * Parse reads the opcode and then parses CyBlePacketParamScan entries from the stream, advancing
 * by each entry's own Size until paramBytes is reached. The constructor combines the opcode word
 * and the entries through CyBlePacket.GetParams.
 */
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtScanProgressResult : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x068A;

        #endregion

        #region Properties

      	public readonly ushort CommandOpCode;
		public readonly CyBlePacketParamScan[] ScanDevices;

        #endregion

        #region Construction

        public CyBleEvtScanProgressResult(ushort commandOpCode, CyBlePacketParamScan[] scanDevices) 
            : base(CyBleCommandCategory.GAP, OPCODE, CyBlePacket.GetParams(new CyBlePacketParamWord(commandOpCode),scanDevices))
        {
            CommandOpCode = commandOpCode;
            ScanDevices = scanDevices;
        }

        public static CyBleEvtScanProgressResult Parse(CyByteStream bytes) 
        {
           return Parse(bytes, 9, OPCODE, (stream, paramBytes) => 
           {
                var commandOpCode = bytes.ExtractUInt16();
				var scanDevices = new List<CyBlePacketParamScan>();
				int offset = 4;
				// Entries can differ in length, so the offset advances by each parsed entry's Size
				// rather than a fixed step. For example, with paramBytes of 30 and two entries of
				// size 13, offset goes 4, 17, 30 and the loop stops after two entries.
				while (offset < paramBytes) 
				{
				    var data = CyBlePacketParamScan.Parse(stream);
				    scanDevices.Add(data);
				    offset += data.Size;
				}
				return new CyBleEvtScanProgressResult(commandOpCode,scanDevices.ToArray());
            });
        }

        #endregion
    }
}
