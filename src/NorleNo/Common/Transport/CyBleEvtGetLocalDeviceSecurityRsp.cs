/*
 * Represents the GAP response that reports the local security setup: security level, bonding mode,
 * encryption key size and an authentication response byte. Parse reads the opcode word and four
 * single bytes in order, casting the first two bytes to their enums. The constructor keeps the
 * typed values and narrows them back to bytes for the base parameter list.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetLocalDeviceSecurityRsp : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x0687;

        #endregion

        #region Properties

      	public readonly ushort CommandOpCode;
		public readonly CyLocalDeviceSecurityLevel SecurityLevel;
		public readonly CyLocalDeviceBonding Bonding;
		public readonly byte EncryptionKeySize;
		public readonly byte AuthenticationResponse;

        #endregion

        #region Construction

        /// <summary>
        /// The enum arguments are cast back to byte so that each occupies one byte in the parameter
        /// list, matching how Parse reads them.
        /// </summary>
        public CyBleEvtGetLocalDeviceSecurityRsp(ushort commandOpCode, CyLocalDeviceSecurityLevel securityLevel, CyLocalDeviceBonding bonding, byte encryptionKeySize, byte authenticationResponse) 
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] {new CyBlePacketParamWord(commandOpCode),new CyBlePacketParamByte((byte)securityLevel),new CyBlePacketParamByte((byte)bonding),new CyBlePacketParamByte(encryptionKeySize),new CyBlePacketParamByte(authenticationResponse)})
        {
            CommandOpCode = commandOpCode;
            SecurityLevel = securityLevel;
            Bonding = bonding;
            EncryptionKeySize = encryptionKeySize;
            AuthenticationResponse = authenticationResponse;
        }

        public static CyBleEvtGetLocalDeviceSecurityRsp Parse(CyByteStream bytes) 
        {
           // 12 is 6 parameter bytes (2 for the opcode plus four single bytes) plus the fixed 6.
           return Parse(bytes, 12, OPCODE, (stream, paramBytes) => 
           {
                var commandOpCode = bytes.ExtractUInt16();
				// Both enum casts accept any byte value without validation.
				var securityLevel = (CyLocalDeviceSecurityLevel)bytes.ExtractUInt8();
				var bonding = (CyLocalDeviceBonding)bytes.ExtractUInt8();
				var encryptionKeySize = bytes.ExtractUInt8();
				var authenticationResponse = bytes.ExtractUInt8();
				return new CyBleEvtGetLocalDeviceSecurityRsp(commandOpCode,securityLevel,bonding,encryptionKeySize,authenticationResponse);
            });
        }

        #endregion
    }
}
