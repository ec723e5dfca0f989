/*
 * Represents a GAP request that carries only an echoed opcode and a connection handle. It is built
 * from values or parsed from two words in the stream.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtPasskeyEntryRequest : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x068D;

        #endregion

        #region Properties

      	public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;

        #endregion

        #region Construction

        public CyBleEvtPasskeyEntryRequest(ushort commandOpCode, ushort connectionHandle) 
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] {new CyBlePacketParamWord(commandOpCode),new CyBlePacketParamWord(connectionHandle)})
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
        }

        public static CyBleEvtPasskeyEntryRequest Parse(CyByteStream bytes) 
        {
           // 10 is two 2-byte words plus the fixed 6, the same size as the connection response.
           return Parse(bytes, 10, OPCODE, (stream, paramBytes) => 
           {
                var commandOpCode = bytes.ExtractUInt16();
				var connectionHandle = bytes.ExtractUInt16();
				return new CyBleEvtPasskeyEntryRequest(commandOpCode,connectionHandle);
            });
        }

        #endregion
    }
}
