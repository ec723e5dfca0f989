/*
 * Models a GAP event carrying an authentication error, in both directions. The constructor builds
 * the packet from a command opcode word, a connection handle word and one status byte. Parse hands
 * the stream, the number 11 and OPCODE to the shared CyBleEventPacket.Parse, whose callback reads
 * the same three fields in the same order and then calls the constructor. The status enum is
 * byte-backed so that it fits the single byte that is read and written.
 */
using NorleNo.Common.Base.Containers;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtAuthenticationErrorNotificaion : CyBleEventPacket
    {
        public const ushort OPCODE = 1683;
        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly CyBleGapAuthenticationErrorCode Status;
        public CyBleEvtAuthenticationErrorNotificaion(ushort commandOpCode, ushort connectionHandle, CyBleGapAuthenticationErrorCode status)
            : base(CyBleCommandCategory.GAP, OPCODE, 
            new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamByte((byte)status))
        {
            this.CommandOpCode = commandOpCode;
            this.ConnectionHandle = connectionHandle;
            this.Status = status;
        }
        /// <summary>
        /// The warning is suppressed because the enum has to stay byte-sized to match
        /// CyBlePacketParamByte and ExtractUInt8.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
        public enum CyBleGapAuthenticationErrorCode : byte
        {
            SUCCESS = 0,
            AUTH_ERROR_PASSKEY_ENTRY_FAILED = 1,
            AUTH_ERROR_OOB_DATA_NOT_AVAILABLE = 2,
            AUTH_ERROR_AUTHENTICATION_REQ_NOT_MET = 3,
            AUTH_ERROR_CONFIRM_VALUE_NOT_MATCH = 4,
            AUTH_ERROR_PAIRING_NOT_SUPPORTED = 5,
            AUTH_ERROR_INSUFFICIENT_ENCRYPTION_KEY_SIZE = 6,
            AUTH_ERROR_COMMAND_NOT_SUPPORTED = 7,
            AUTH_ERROR_UNSPECIFIED_REASON = 8,
            AUTH_ERROR_REPEATED_ATTEMTS = 9,
            AUTH_ERROR_INVALID_PARAMETERS = 10,
            AUTH_ERROR_AUTHENTICATION_TIMEOUT = 21,
            AUTH_ERROR_LINK_DISCONNECTED = 24,
        }
        /// <summary>
        /// The callback reads two UInt16 values and then one UInt8, in the same order as the
        /// constructor's parameters. Casting the byte to the enum does not check it, so a byte such
        /// as 15 becomes an unnamed enum value rather than an error.
        /// </summary>
        public static CyBleEvtAuthenticationErrorNotificaion Parse(CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtAuthenticationErrorNotificaion>(bytes, 11, OPCODE, (stream, paramBytes)=>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();
                    ushort connectionHandle = bytes.ExtractUInt16();
                    CyBleGapAuthenticationErrorCode status = (CyBleGapAuthenticationErrorCode)bytes.ExtractUInt8();
                    return new CyBleEvtAuthenticationErrorNotificaion(commandOpCode, 
                        connectionHandle, status);
                });
        }
        
    }
}
