/*
 * Represents the GAP response to a connection request: the echoed command opcode and a connection
 * handle. It is built from values or parsed from a stream.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtEstablishConnectionRsp : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x068F;

        #endregion

        #region Properties

      	public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;

        #endregion

        #region Construction

        public CyBleEvtEstablishConnectionRsp(ushort commandOpCode, ushort connectionHandle) 
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] {new CyBlePacketParamWord(commandOpCode),new CyBlePacketParamWord(connectionHandle)})
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
        }

        public static CyBleEvtEstablishConnectionRsp Parse(CyByteStream bytes) 
        {
           // 10 is two 2-byte words plus the fixed 6. The opcode word is read first and the handle
           // second, matching the parameter array above.
           return Parse(bytes, 10, OPCODE, (stream, paramBytes) => 
           {
                var commandOpCode = bytes.ExtractUInt16();
				var connectionHandle = bytes.ExtractUInt16();
				return new CyBleEvtEstablishConnectionRsp(commandOpCode,connectionHandle);
            });
        }

        #endregion
    }
}
