/*
 * Represents the GAP response that reports security settings for one connection. It has the same
 * security level, bonding, key size and authentication byte as the local-device response, preceded
 * by a connection handle. Parse reads two words and then four bytes in order. The constructor
 * mirrors that order in the base parameter list, casting the enums to bytes.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetPeerDeviceSecurityRsp : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x0688;

        #endregion

        #region Properties

      	public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
		public readonly CyLocalDeviceSecurityLevel SecurityLevel;
		public readonly CyLocalDeviceBonding Bonding;
		public readonly byte EncryptionKeySize;
		public readonly byte AuthenticationResponse;

        #endregion

        #region Construction

        /// <summary>
        /// Reuses the local-device enum types for the security level and bonding values. Each enum
        /// is cast to a single byte in the parameter array.
        /// </summary>
        public CyBleEvtGetPeerDeviceSecurityRsp(ushort commandOpCode, ushort connectionHandle, CyLocalDeviceSecurityLevel securityLevel, CyLocalDeviceBonding bonding, byte encryptionKeySize, byte authenticationResponse) 
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] {new CyBlePacketParamWord(commandOpCode),new CyBlePacketParamWord(connectionHandle),new CyBlePacketParamByte((byte)securityLevel),new CyBlePacketParamByte((byte)bonding),new CyBlePacketParamByte(encryptionKeySize),new CyBlePacketParamByte(authenticationResponse)})
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            SecurityLevel = securityLevel;
            Bonding = bonding;
            EncryptionKeySize = encryptionKeySize;
            AuthenticationResponse = authenticationResponse;
        }

        public static CyBleEvtGetPeerDeviceSecurityRsp Parse(CyByteStream bytes) 
        {
           // 14 is 8 parameter bytes (two words plus four single bytes) plus the fixed 6.
           return Parse(bytes, 14, OPCODE, (stream, paramBytes) => 
           {
                var commandOpCode = bytes.ExtractUInt16();
				var connectionHandle = bytes.ExtractUInt16();
				// The two enum casts take whatever byte arrives, including values the enums do not
				// name.
				var securityLevel = (CyLocalDeviceSecurityLevel)bytes.ExtractUInt8();
				var bonding = (CyLocalDeviceBonding)bytes.ExtractUInt8();
				var encryptionKeySize = bytes.ExtractUInt8();
				var authenticationResponse = bytes.ExtractUInt8();
				return new CyBleEvtGetPeerDeviceSecurityRsp(commandOpCode,connectionHandle,securityLevel,bonding,encryptionKeySize,authenticationResponse);
            });
        }

        #endregion
    }
}
