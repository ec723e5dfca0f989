/*
 * Defines one command class per GAP operation. Each passes its category, a reply timeout, a fixed
 * opcode and its arguments (converted to packet parameters) to the CyBleCommandPacket base
 * constructor. CyBlePacket.GetBytes later writes those parameters in exactly the order they are
 * passed to base, so that argument order is the wire layout. The readonly fields only repeat the
 * constructor arguments for callers to read back; GetBytes never consults them. All opcodes share
 * the 0xFE high byte, and most commands use TIMEOUT_LONG, with longer values for stopping a scan,
 * for connections and for pairing.
 */
namespace NorleNo.Common.Transport
{
    /// <summary>
    /// The enum argument is cast to a byte, so only its low 8 bits reach the packet, and that
    /// single byte is the whole payload.
    /// </summary>
    public class CyBleCmdSetDeviceIoCapabilities : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE80;

        public readonly CyDeviceIoCapability IoCapabilities;

        /// <summary>
        /// base runs before the body, so the parameter list is already built from the argument when
        /// IoCapabilities is assigned; the two hold the same value but only the parameter is
        /// encoded.
        /// </summary>
        public CyBleCmdSetDeviceIoCapabilities(CyDeviceIoCapability ioCapabilities)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE, new CyBlePacketParamByte((byte)ioCapabilities))
        {
            IoCapabilities = ioCapabilities;
        }
    }

    public class CyBleCmdGetDeviceIoCapabilities : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE81;

        /// <summary>
        /// With no parameters the params array is empty, so the encoded command is just header,
        /// opcode and a zero length field, six bytes in all.
        /// </summary>
        public CyBleCmdGetDeviceIoCapabilities() : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE) { }
    }

    public class CyBleCmdGetLocalBDAddr : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE82;

        /// <summary>
        /// The address-type enum is sent as one byte, truncated to its low 8 bits; this is the only
        /// parameterized command here that keeps no readonly copy of its argument.
        /// </summary>
        public CyBleCmdGetLocalBDAddr(CyBlePacketParamAddr.CyBleAutoBdAddrType type)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE, new CyBlePacketParamByte((byte)type)) { }
    }

    public class CyBleCmdSetLocalBDAddr : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE83;
        
        public readonly CyBlePacketParamAddr LocalBDAddr;

        /// <summary>
        /// The address object itself is the payload parameter, so the encoded bytes are whatever
        /// its own GetBytes writes, with nothing added around it.
        /// </summary>
        public CyBleCmdSetLocalBDAddr(CyBlePacketParamAddr localBDAddr)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE, localBDAddr)
        {
            LocalBDAddr = localBDAddr;
        }
    }

    /// <summary>
    /// GetPeerBDAddr, GetPeerDeviceSecurity, TerminateConnection and the two pairing commands all
    /// send only a connection handle word; only the opcode tells them apart, and the latter three
    /// also use the longer timeout.
    /// </summary>
    public class CyBleCmdGetPeerBDAddr : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE84;

        public readonly ushort ConnectionHandle;

        public CyBleCmdGetPeerBDAddr(ushort connectionHandle)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle))
        {
            ConnectionHandle = connectionHandle;
        }
    }

    public class CyBleCmdGetPeerDeviceHandle : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE85;

        public readonly CyBlePacketParamAddr PeerBDAddr;

        /// <summary>
        /// Same single-address payload as SetLocalBDAddr and the white list add and remove
        /// commands, so the opcode alone decides how the address is interpreted.
        /// </summary>
        public CyBleCmdGetPeerDeviceHandle(CyBlePacketParamAddr peerBDAddr)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE, peerBDAddr)
        {
            PeerBDAddr = peerBDAddr;
        }
    }

    public class CyBleCmdGetConnectionParameters : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE88;

        /// <summary>
        /// Like the other getters without arguments, this encodes to the bare six-byte command
        /// frame with length 0.
        /// </summary>
        public CyBleCmdGetConnectionParameters() : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE) { }
    }

    public class CyBleCmdSetConnectionParameters : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE89;

        public readonly ushort ConnectionScanInterval;
        public readonly ushort ConnectionScanWindow;
        public readonly CyInitiatorFilterPolicy InitiatorFilterPolicy;
        public readonly CyBlePacketParamAddr PeerBdAddr;
        public readonly CyBlePacketParamAddr.CyBleAutoBdAddrType LocalBDAddrType;
        public readonly ushort ConnectionIntervalMin;
        public readonly ushort ConnectionIntervalMax;
        public readonly ushort SlaveLatency;
        public readonly ushort SupervisionTimeout;
        public readonly ushort MinimumCeLength;
        public readonly ushort MaximumCeLength;

        /// <summary>
        /// The base argument order is the wire order: the scan interval and window words, the
        /// filter policy byte, the peer address, the local address type byte, then six words for
        /// the interval range, slave latency, supervision timeout and the two connection event
        /// lengths. Reordering these arguments changes the encoded packet even though the field
        /// assignments below would read the same.
        /// </summary>
        public CyBleCmdSetConnectionParameters(ushort connectionScanInterval, ushort connectionScanWindow, CyInitiatorFilterPolicy initiatorFilterPolicy, CyBlePacketParamAddr peerBdAddr, CyBlePacketParamAddr.CyBleAutoBdAddrType localBDAddrType, ushort connectionIntervalMin, ushort connectionIntervalMax, ushort slaveLatency, ushort supervisionTimeout, ushort minimumCeLength, ushort maximumCeLength)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE,
                new CyBlePacketParamWord(connectionScanInterval),
                new CyBlePacketParamWord(connectionScanWindow),
                new CyBlePacketParamByte((byte)initiatorFilterPolicy),
                peerBdAddr,
                new CyBlePacketParamByte((byte)localBDAddrType),
                new CyBlePacketParamWord(connectionIntervalMin),
                new CyBlePacketParamWord(connectionIntervalMax),
                new CyBlePacketParamWord(slaveLatency),
                new CyBlePacketParamWord(supervisionTimeout),
                new CyBlePacketParamWord(minimumCeLength),
                new CyBlePacketParamWord(maximumCeLength))
        {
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
    }

    public class CyBleCmdGetScanParameters : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE8A;

        public CyBleCmdGetScanParameters() : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE) { }
    }

    public class CyBleCmdSetScanParameters : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE8B;

        public readonly CyScanProcedureType ScanProcedureType;
        public readonly CyScanType ScanType;
        public readonly ushort ScanInterval;
        public readonly ushort ScanWindow;
        public readonly CyBlePacketParamAddr.CyBleAutoBdAddrType LocalBDAddrType;
        public readonly CyScanFilterPolicy ScanFilterPolicy;
        public readonly ushort ScanTimeout;
        public readonly CyDuplicateFilterPolicy DuplicateFilterPolicy;

        /// <summary>
        /// Wire order is procedure type byte, scan type byte, interval and window words, address
        /// type byte, filter policy byte, timeout word, then the duplicate filter byte. Each enum
        /// is truncated to its low byte by the cast.
        /// </summary>
        public CyBleCmdSetScanParameters(CyScanProcedureType scanProcedureType, CyScanType scanType, ushort scanInterval, ushort scanWindow, CyBlePacketParamAddr.CyBleAutoBdAddrType localBDAddrType, CyScanFilterPolicy scanFilterPolicy, ushort scanTimeout, CyDuplicateFilterPolicy duplicateFilterPolicy)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE, 
                new CyBlePacketParamByte((byte)scanProcedureType),
                new CyBlePacketParamByte((byte)scanType),
                new CyBlePacketParamWord(scanInterval),
                new CyBlePacketParamWord(scanWindow),
                new CyBlePacketParamByte((byte)localBDAddrType),
                new CyBlePacketParamByte((byte)scanFilterPolicy),
                new CyBlePacketParamWord(scanTimeout),
                new CyBlePacketParamByte((byte)duplicateFilterPolicy))
        {
            ScanProcedureType = scanProcedureType;
            ScanType = scanType;
            ScanInterval = scanInterval;
            ScanWindow = scanWindow;
            LocalBDAddrType = localBDAddrType;
            ScanFilterPolicy = scanFilterPolicy;
            ScanTimeout = scanTimeout;
            DuplicateFilterPolicy = duplicateFilterPolicy;
        }
    }

    public class CyBleCmdGetLocalDeviceSecurity : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE8C;

        public CyBleCmdGetLocalDeviceSecurity() : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE) { }
    }

    public class CyBleCmdSetLocalDeviceSecurity : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE8D;

        public readonly CyLocalDeviceSecurityLevel SecurityLevel;
        public readonly CyLocalDeviceBonding Bonding;
        public readonly byte EncryptionKeySize;
        public readonly byte AuthenticationResponse;

        /// <summary>
        /// All four parameters are single bytes, so the two enums and the two raw bytes go out back
        /// to back in argument order; encryptionKeySize and authenticationResponse are sent as
        /// given, with no range check here.
        /// </summary>
        public CyBleCmdSetLocalDeviceSecurity(CyLocalDeviceSecurityLevel securityLevel, CyLocalDeviceBonding bonding, byte encryptionKeySize, byte authenticationResponse)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE,
                new CyBlePacketParamByte((byte)securityLevel),
                new CyBlePacketParamByte((byte)bonding),
                new CyBlePacketParamByte(encryptionKeySize),
                new CyBlePacketParamByte(authenticationResponse))
        {
            SecurityLevel = securityLevel;
            Bonding = bonding;
            EncryptionKeySize = encryptionKeySize;
            AuthenticationResponse = authenticationResponse;
        }
    }

    public class CyBleCmdGetPeerDeviceSecurity : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE8E;

        public readonly ushort ConnectionHandle;

        public CyBleCmdGetPeerDeviceSecurity(ushort connectionHandle)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle))
        {
            ConnectionHandle = connectionHandle;
        }
    }

    public class CyBleCmdGetWhiteList : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE8F;

        public CyBleCmdGetWhiteList() : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE) { }
    }

    /// <summary>
    /// Add and remove share the same single-address payload and differ only in OPCODE, so swapping
    /// the constant would silently invert the operation.
    /// </summary>
    public class CyBleCmdAddDeviceToWhiteList : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE90;

        public readonly CyBlePacketParamAddr PeerBDAddr;

        public CyBleCmdAddDeviceToWhiteList(CyBlePacketParamAddr peerBDAddr)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE, peerBDAddr)
        {
            PeerBDAddr = peerBDAddr;
        }
    }

    public class CyBleCmdRemoveDeviceFromWhiteList : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE91;

        public readonly CyBlePacketParamAddr PeerBDAddr;

        public CyBleCmdRemoveDeviceFromWhiteList(CyBlePacketParamAddr peerBDAddr)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE, peerBDAddr)
        {
            PeerBDAddr = peerBDAddr;
        }
    }

    public class CyBleCmdClearWhiteList : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE92;

        public CyBleCmdClearWhiteList() : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE) { }
    }

    public class CyBleCmdStartScan : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE93;

        /// <summary>
        /// This is the only command here built with TIMEOUT_NONE, so its TimeOutMs is 0.
        /// </summary>
        public CyBleCmdStartScan() : base(CyBleCommandCategory.GAP, TIMEOUT_NONE, OPCODE) { }
    }

    public class CyBleCmdStopScan : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE94;

        /// <summary>
        /// This is the only command here with TIMEOUT_VERY_LONG, 3000 ms.
        /// </summary>
        public CyBleCmdStopScan() : base(CyBleCommandCategory.GAP, TIMEOUT_VERY_LONG, OPCODE) { }
    }

    public class CyBleCmdEstablishConnection : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE97;

        public readonly CyBlePacketParamAddr PeerBDAddr;

        /// <summary>
        /// Connection setup, teardown, cancellation and pairing start and stop all use
        /// TIMEOUT_VERY_VERY_LONG, 5000 ms, the largest timeout constant.
        /// </summary>
        public CyBleCmdEstablishConnection(CyBlePacketParamAddr peerBDAddr)
            : base(CyBleCommandCategory.GAP, TIMEOUT_VERY_VERY_LONG, OPCODE, peerBDAddr)
        {
            PeerBDAddr = peerBDAddr;
        }
    }

    public class CyBleCmdTerminateConnection : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE98;

        public readonly ushort ConnectionHandle;

        public CyBleCmdTerminateConnection(ushort connectionHandle)
            : base(CyBleCommandCategory.GAP, TIMEOUT_VERY_VERY_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle))
        {
            ConnectionHandle = connectionHandle;
        }
    }

    public class CyBleCmdInitiatePairingRequest : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE99;

        public readonly ushort ConnectionHandle;

        public CyBleCmdInitiatePairingRequest(ushort connectionHandle)
            : base(CyBleCommandCategory.GAP, TIMEOUT_VERY_VERY_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle))
        {
            ConnectionHandle = connectionHandle;
        }
    }

    public class CyBleCmdTerminatePairingRequest : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE9A;

        public readonly ushort ConnectionHandle;

        public CyBleCmdTerminatePairingRequest(ushort connectionHandle)
            : base(CyBleCommandCategory.GAP, TIMEOUT_VERY_VERY_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle))
        {
            ConnectionHandle = connectionHandle;
        }
    }

    public class CyBleCmdPairingPasskeyResponse : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE9B;

        public readonly ushort ConnectionHandle;
        public readonly uint PassKey;
        public readonly CyPasskeyResponseStatus ResponseStatus;

        /// <summary>
        /// The payload is the handle word, the passkey as a double-word parameter, then the status
        /// byte. The full 32-bit passKey is passed through with no range check in this class.
        /// </summary>
        public CyBleCmdPairingPasskeyResponse(ushort connectionHandle, uint passKey, CyPasskeyResponseStatus responseStatus)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE,
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamDWord(passKey),
                new CyBlePacketParamByte((byte)responseStatus))
        {
            ConnectionHandle = connectionHandle;
            PassKey = passKey;
            ResponseStatus = responseStatus;
        }
    }

    public class CyBleCmdUpdateConnectionParameters : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE9C;

        public readonly ushort ConnectionHandle;
        public readonly ushort ConnectionIntervalMin;
        public readonly ushort ConnectionIntervalMax;
        public readonly ushort SlaveLatency;
        public readonly ushort SupervisionTimeout;

        /// <summary>
        /// Sends the handle followed by the same four words (interval range, latency, timeout) that
        /// CyBleCmdSetConnectionParameters carries, without the scan, address and connection event
        /// length fields.
        /// </summary>
        public CyBleCmdUpdateConnectionParameters(ushort connectionHandle, ushort connectionIntervalMin, ushort connectionIntervalMax, ushort slaveLatency, ushort supervisionTimeout)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE,
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamWord(connectionIntervalMin),
                new CyBlePacketParamWord(connectionIntervalMax),
                new CyBlePacketParamWord(slaveLatency),
                new CyBlePacketParamWord(supervisionTimeout))
        {
            ConnectionHandle = connectionHandle;
            ConnectionIntervalMin = connectionIntervalMin;
            ConnectionIntervalMax = connectionIntervalMax;
            SlaveLatency = slaveLatency;
            SupervisionTimeout = supervisionTimeout;
        }
    }

    public class CyBleCmdCancelConnection : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE9D;

        public readonly CyBlePacketParamAddr PeerBDAddr;

        public CyBleCmdCancelConnection(CyBlePacketParamAddr peerBDAddr)
            : base(CyBleCommandCategory.GAP, TIMEOUT_VERY_VERY_LONG, OPCODE, peerBDAddr)
        {
            PeerBDAddr = peerBDAddr;
        }
    }

    public class CyBleCmdGetBondedDeviceList : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE9E;

        public CyBleCmdGetBondedDeviceList() : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE) { }
    }

    public class CyBleCmdUpdateConnectionParameterRsp : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE9F;

        public readonly ushort ConnectionHandle;
        public readonly CyBleUpdateConnectionParameterRsp Response;

        /// <summary>
        /// Unlike the other enum arguments in this file, the response is cast to ushort and sent as
        /// a word parameter rather than a byte, after the handle.
        /// </summary>
        public CyBleCmdUpdateConnectionParameterRsp(ushort connectionHandle, CyBleUpdateConnectionParameterRsp response)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE,
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamWord((ushort)response))
        {
            ConnectionHandle = connectionHandle;
            Response = response;
        }
    }

    public class CyBleCmdGetPeerDeviceSecurityKeys : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFEA0;

        public readonly ushort ConnectionHandle;
        public readonly KeyTypes KeyFlag;

        /// <summary>
        /// KeyFlag is cast to a byte after the handle word, so any KeyTypes bits above the low
        /// eight are dropped from the packet.
        /// </summary>
        public CyBleCmdGetPeerDeviceSecurityKeys(ushort connectionHandle, KeyTypes keyFlag)
            : base(CyBleCommandCategory.GAP, TIMEOUT_LONG, OPCODE,
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamByte((byte)keyFlag))
        {
            ConnectionHandle = connectionHandle;
            KeyFlag = keyFlag;
        }
    }
}
