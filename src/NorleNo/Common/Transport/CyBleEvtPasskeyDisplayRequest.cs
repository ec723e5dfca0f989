/*
 * Represents a GAP request that carries an echoed opcode, a connection handle and a 32-bit display
 * value. Parse reads two words and then one 4-byte value, and the constructor wraps that value as
 * a DWord parameter.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtPasskeyDisplayRequest : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x068E;

        #endregion

        #region Properties

      	public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
		public readonly uint DisplayData;

        #endregion

        #region Construction

        public CyBleEvtPasskeyDisplayRequest(ushort commandOpCode, ushort connectionHandle, uint displayData) 
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] {new CyBlePacketParamWord(commandOpCode),new CyBlePacketParamWord(connectionHandle),new CyBlePacketParamDWord(displayData)})
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            DisplayData = displayData;
        }

        public static CyBleEvtPasskeyDisplayRequest Parse(CyByteStream bytes) 
        {
           // 14 is 8 parameter bytes (2 + 2 + 4) plus the fixed 6.
           return Parse(bytes, 14, OPCODE, (stream, paramBytes) => 
           {
                var commandOpCode = bytes.ExtractUInt16();
				var connectionHandle = bytes.ExtractUInt16();
				// DisplayData is read as a full 32-bit unsigned value, which matches the
				// CyBlePacketParamDWord used in the constructor.
				var displayData = bytes.ExtractUInt32();
				return new CyBleEvtPasskeyDisplayRequest(commandOpCode,connectionHandle,displayData);
            });
        }

        #endregion
    }
}
