/*
 * Represents a GAP notification for a pairing request on a connection. It carries the connection
 * handle, security level, bonding mode, key size and an authentication response byte. Parse reads
 * the handle word and then four bytes, casting the first two bytes to the shared local-device
 * enums. The constructor repeats that order in the base parameter list.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtPairingRequestReceivedNotificaion : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x0692;

        #endregion

        #region Properties

      	public readonly ushort ConnectionHandle;
		public readonly CyLocalDeviceSecurityLevel SecurityLevel;
		public readonly CyLocalDeviceBonding Bonding;
		public readonly byte EncryptionKeySize;
		public readonly byte AuthenticationResponse;

        #endregion

        #region Construction

        /// <summary>
        /// Unlike the security responses, there is no leading command opcode here, so the
        /// connection handle is the first parameter.
        /// </summary>
        public CyBleEvtPairingRequestReceivedNotificaion(ushort connectionHandle, CyLocalDeviceSecurityLevel securityLevel, CyLocalDeviceBonding bonding, byte encryptionKeySize, byte authenticationResponse) 
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] {new CyBlePacketParamWord(connectionHandle),new CyBlePacketParamByte((byte)securityLevel),new CyBlePacketParamByte((byte)bonding),new CyBlePacketParamByte(encryptionKeySize),new CyBlePacketParamByte(authenticationResponse)})
        {
            ConnectionHandle = connectionHandle;
            SecurityLevel = securityLevel;
            Bonding = bonding;
            EncryptionKeySize = encryptionKeySize;
            AuthenticationResponse = authenticationResponse;
        }

        public static CyBleEvtPairingRequestReceivedNotificaion Parse(CyByteStream bytes) 
        {
           // 12 is 6 parameter bytes (the 2-byte handle plus four single bytes) plus the fixed 6.
           return Parse(bytes, 12, OPCODE, (stream, paramBytes) => 
           {
                var connectionHandle = bytes.ExtractUInt16();
				// The enum casts keep any incoming byte value, defined or not.
				var securityLevel = (CyLocalDeviceSecurityLevel)bytes.ExtractUInt8();
				var bonding = (CyLocalDeviceBonding)bytes.ExtractUInt8();
				var encryptionKeySize = bytes.ExtractUInt8();
				var authenticationResponse = bytes.ExtractUInt8();
				return new CyBleEvtPairingRequestReceivedNotificaion(connectionHandle,securityLevel,bonding,encryptionKeySize,authenticationResponse);
            });
        }

        #endregion
    }
}
