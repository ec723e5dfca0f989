/*
 * Defines the general-category host-to-device commands, all parameterless and using the standard
 * timeout, and the general event packets that answer them or report status. Commands only build a
 * packet from a fixed OPCODE and an empty parameter list. Events add readonly fields and a static
 * Parse that reads those fields from a CyByteStream in the order the constructor encodes them.
 * Command opcodes here sit in 0xFC07–0xFC0D and event opcodes in 0x0400–0x047F. The status and
 * complete events share the one StatusCode enum nested in CyBleEvtCmdStatus.
 */
using System;

namespace NorleNo.Common.Transport
{
    public class CyBleCmdInitBleStack : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFC07;

        /// <summary>
        /// An empty parameter array, not null, is passed, so the packet is built with zero
        /// parameters; the other parameterless commands in this file follow the same pattern.
        /// </summary>
        public CyBleCmdInitBleStack() : base(CyBleCommandCategory.GENERAL, TIMEOUT_STANDARD, OPCODE, new ICyBlePacketParam[0]) {}
    }

    public class CyBleCmdHostDisconnectNotification : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFC08;

        public CyBleCmdHostDisconnectNotification() : base(CyBleCommandCategory.GENERAL, TIMEOUT_STANDARD, OPCODE, new ICyBlePacketParam[0]) { }
    }

    public class CyBleCmdHostTimedoutNotification : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFC09;

        public CyBleCmdHostTimedoutNotification() : base(CyBleCommandCategory.GENERAL, TIMEOUT_STANDARD, OPCODE, new ICyBlePacketParam[0]) { }
    }

    /// <summary>
    /// Request description of the device (typically a manufacturer string and a product string).  Responds with
    /// CyBleEvtGetDeviceDescriptionRsp.
    /// </summary>
    public class CyBleCmdGetDeviceDescription : CyBleCommandPacket
    {
        /// <summary>
        /// Its response, CyBleEvtGetDeviceDescriptionRsp, uses opcode 0x040A, sharing the low byte
        /// 0x0A with this command.
        /// </summary>
        public const UInt16 OPCODE = 0xFC0A;

        public CyBleCmdGetDeviceDescription() : base(CyBleCommandCategory.GENERAL, TIMEOUT_STANDARD, OPCODE, new ICyBlePacketParam[0]) { }
    }

    /// <summary>
    /// Request version of the BLE hardware.  Responds with CyBleEvtGetHardwareVersionRsp
    /// </summary>
    public class CyBleCmdGetHardwareVersion : CyBleCommandPacket
    {
        /// <summary>
        /// Its response, CyBleEvtGetHardwareVersionRsp, uses 0x040B, again sharing the low byte
        /// with the command.
        /// </summary>
        public const UInt16 OPCODE = 0xFC0B;

        public CyBleCmdGetHardwareVersion() : base(CyBleCommandCategory.GENERAL, TIMEOUT_STANDARD, OPCODE, new ICyBlePacketParam[0]) { }
    }

    /// <summary>
    /// Request version of the BLE stack.  Responds with CyBleEvtGetBleStackVersionRsp
    /// </summary>
    public class CyBleCmdGetBleStackVersion : CyBleCommandPacket
    {
        /// <summary>
        /// Its response, CyBleEvtGetBleStackVersionRsp, uses 0x0403, so the low bytes do not line
        /// up here as they do for the description and hardware-version pairs.
        /// </summary>
        public const UInt16 OPCODE = 0xFC0C;

        public CyBleCmdGetBleStackVersion() : base(CyBleCommandCategory.GENERAL, TIMEOUT_STANDARD, OPCODE, new ICyBlePacketParam[0]) { }
    }

    /// <summary>
    /// Requests a full reset of the BLE stack
    /// </summary>
    public class CyBleCmdResetBleStack : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFC0D;
        
        public CyBleCmdResetBleStack() : base(CyBleCommandCategory.GENERAL, TIMEOUT_STANDARD, OPCODE, new ICyBlePacketParam[0]) { }
    }

    /// <summary>
    /// Indicates the status of a command.
    /// </summary>
    public class CyBleEvtCmdStatus : CyBleEventPacket
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
        public enum StatusCode : ushort
        {
            /// <summary>
            /// Codes are 16-bit wire values: 0x0000 means success and 0x0001 through 0x0013 are
            /// distinct error codes in one unbroken run.
            /// </summary>
            STATUS_OK                                 = 0x0000,   /* 0 */
            ERROR_INVALID_PARAMETER                   = 0x0001,
            ERROR_INVALID_OPERATION                   = 0x0002,
            ERROR_INTERNAL_ERROR                      = 0x0003,
            ERROR_INSUFFICIENT_RESOURCES              = 0x0004,
            ERROR_OOB_NOT_AVAILABLE                   = 0x0005,
            ERROR_NO_CONNECTION                       = 0x0006,
            ERROR_NO_DEVICE_ENTITY                    = 0x0007,
            ERROR_REPEATED_ATTEMTS                    = 0x0008,
            ERROR_GAP_ROLE                            = 0x0009,
            ERROR_TX_POWER_READ                       = 0x000A,
            ERROR_BT_ON_NOT_COMPLETED                 = 0x000B,
            ERROR_SEC_FAILED                          = 0x000C,
            ERROR_L2CAP_PSM_WRONG_ENCODING            = 0x000D,
            ERROR_L2CAP_PSM_ALREADY_REGISTERED        = 0x000E,
            ERROR_L2CAP_PSM_NOT_REGISTERED            = 0x000F,
            ERROR_L2CAP_CONNECTION_ENTITY_NOT_FOUND   = 0x0010,
            ERROR_L2CAP_CHANNEL_NOT_FOUND             = 0x0011,
            ERROR_L2CAP_NOT_ENOUGH_CREDITS            = 0x0012,
            ERROR_L2CAP_PSM_NOT_IN_RANGE              = 0x0013,

            /// <summary>
            /// UNKNOWN is 0xFF, set apart from the 0x0000–0x0013 run. Parse never maps anything to
            /// it, because the raw value is cast directly.
            /// </summary>
            UNKNOWN = 0xFF
        }

        public const UInt16 OPCODE = 0x047E;

        public readonly UInt16 CommandOpCode;
        public readonly StatusCode Status;

        /// <summary>
        /// Unlike the role responses, the status is encoded as a full word, matching the ushort
        /// storage of the enum.
        /// </summary>
        public CyBleEvtCmdStatus( UInt16 commandOpCode, StatusCode status ) : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[2] { new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord((UInt16)status) } )
        {
            CommandOpCode = commandOpCode;
            Status = status;
        }

        public static CyBleEvtCmdStatus Parse(NorleNo.Common.Base.Containers.CyByteStream bytes)
        {
            // 10 = 6 + 4: the opcode word and the status word.
            return Parse<CyBleEvtCmdStatus>(bytes, 10, OPCODE, (stream, paramBytes) =>
            {
                UInt16 commandOpCode = bytes.ExtractUInt16();
                // A C# enum cast does not validate, so a status outside the listed codes arrives
                // as that raw number, not as UNKNOWN. Comparing against STATUS_OK works for any
                // value; a switch over named members may see none of them.
                StatusCode status = (StatusCode) bytes.ExtractUInt16();

                return new CyBleEvtCmdStatus(commandOpCode, status);
            });
        }
    }

    /// <summary>
    /// Indicates the full response of a command
    /// </summary>
    public class CyBleEvtCmdComplete : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x047F;

        public readonly UInt16 CommandOpCode;
        public readonly CyBleEvtCmdStatus.StatusCode Status;

        /// <summary>
        /// Same two-word layout and the same StatusCode type as CyBleEvtCmdStatus; only OPCODE
        /// 0x047F versus 0x047E separates the two.
        /// </summary>
        public CyBleEvtCmdComplete( UInt16 commandOpCode,  CyBleEvtCmdStatus.StatusCode status ) : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[2] { new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord((UInt16)status) } )
        {
            CommandOpCode = commandOpCode;
            Status = status;
        }

        public static CyBleEvtCmdComplete Parse(NorleNo.Common.Base.Containers.CyByteStream bytes)
        {
            return Parse<CyBleEvtCmdComplete>(bytes, 10, OPCODE, (stream, paramBytes) =>
            {
                UInt16 commandOpCode = bytes.ExtractUInt16();
                CyBleEvtCmdStatus.StatusCode status = (CyBleEvtCmdStatus.StatusCode)bytes.ExtractUInt16();

                return new CyBleEvtCmdComplete(commandOpCode, status);
            });
        }
    }

    /// <summary>
    /// Indicates the device ID of the BLE dongle
    /// </summary>
    public class CyBleEvtGetDeviceIdRsp : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0400;

        public const UInt32 DEVICE_ID_UNKNOWN   = 0x00000000;
        public const UInt32 DEVICE_ID_BLE_DONGLE= 0x00000001;
        
        public readonly UInt16 CommandOpCode;
        public readonly CyBleDeviceId DeviceID;

        /// <summary>
        /// The device ID is encoded as a double word, so the enum is cast to UInt32 for the
        /// parameter.
        /// </summary>
        public CyBleEvtGetDeviceIdRsp(UInt16 commandOpCode, CyBleDeviceId deviceId) : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[2] { new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamDWord((UInt32)deviceId) } )
        {
            CommandOpCode = commandOpCode;
            DeviceID = deviceId;
        }

        public static CyBleEvtGetDeviceIdRsp Parse(NorleNo.Common.Base.Containers.CyByteStream bytes)
        {
            // 12 = 6 + 6: the 2-byte opcode word and the 4-byte ID.
            return Parse<CyBleEvtGetDeviceIdRsp>(bytes, 12, OPCODE, (stream, paramBytes) =>
            {
                UInt16 commandOpCode = bytes.ExtractUInt16();
                CyBleDeviceId deviceID;
                {
                    uint idValue = bytes.ExtractUInt32();
                    // Unlike the status events, an unrecognised ID is normalised here: any value
                    // not defined in CyBleDeviceId becomes CyBleDeviceId.UNKNOWN, so DeviceID only
                    // ever holds a defined member.
                    if (Enum.IsDefined(typeof(CyBleDeviceId), idValue))
                    {
                        deviceID = (CyBleDeviceId)(idValue);
                    }
                    else
                    {
                        deviceID = CyBleDeviceId.UNKNOWN;
                    }
                }
                return new CyBleEvtGetDeviceIdRsp(commandOpCode, deviceID);
            });
        }
    }

    /// <summary>
    /// Indicates the version of the setup tools supported on this computer
    /// </summary>
    public class CyBleEvtGetSupportedToolVersionRsp : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0401;

        public readonly UInt16 CommandOpCode;
        public readonly UInt16 VersionMinimumMajor;
        public readonly UInt16 VersionMinimumMinor;
        public readonly UInt16 VersionRecommendedMajor;
        public readonly UInt16 VersionRecommendedMinor;

        /// <summary>
        /// After the opcode come two pairs of words, the minimum major and minor before the
        /// recommended major and minor.
        /// </summary>
        public CyBleEvtGetSupportedToolVersionRsp(UInt16 commandOpCode, UInt16 versionMinimumMajor, UInt16 versionMinimumMinor, UInt16 versionRecommendedMajor, UInt16 versionRecommendedMinor) : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[5] { new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(versionMinimumMajor), new CyBlePacketParamWord(versionMinimumMinor), new CyBlePacketParamWord(versionRecommendedMajor), new CyBlePacketParamWord(versionRecommendedMinor) } )
        {
            CommandOpCode = commandOpCode;
            VersionMinimumMajor = versionMinimumMajor;
            VersionMinimumMinor = versionMinimumMinor;
            VersionRecommendedMajor = versionRecommendedMajor;
            VersionRecommendedMinor = versionRecommendedMinor;
        }

        public static CyBleEvtGetSupportedToolVersionRsp Parse(NorleNo.Common.Base.Containers.CyByteStream bytes)
        {
            // 16 = 6 + 10 for five words. Reading out of this order would swap the minimum and
            // recommended values, because all five are UInt16.
            return Parse<CyBleEvtGetSupportedToolVersionRsp>(bytes, 16, OPCODE, (stream, paramBytes) =>
            {
                UInt16 commandOpCode = bytes.ExtractUInt16();
                UInt16 versionMinimumMajor = bytes.ExtractUInt16();
                UInt16 versionMinimumMinor = bytes.ExtractUInt16();
                UInt16 versionRecommendedMajor = bytes.ExtractUInt16();
                UInt16 versionRecommendedMinor = bytes.ExtractUInt16();

                return new CyBleEvtGetSupportedToolVersionRsp(commandOpCode, versionMinimumMajor, versionMinimumMinor, versionRecommendedMajor, versionRecommendedMinor);
            });
        }
    }

    /// <summary>
    /// Indicates the firmware version.
    /// </summary>
    public class CyBleEvtGetFirmwareVersionRsp : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0402;

        public readonly UInt16 CommandOpCode;
        public readonly UInt16 VersionMajor;
        public readonly UInt16 VersionMinor;
        public readonly UInt16 VersionPatch;
        public readonly UInt16 VersionBuild;

        /// <summary>
        /// Same five-word layout and length as the hardware version response; only OPCODE 0x0402
        /// tells them apart.
        /// </summary>
        public CyBleEvtGetFirmwareVersionRsp(UInt16 commandOpCode, UInt16 versionMajor, UInt16 versionMinor, UInt16 versionPatch, UInt16 versionBuild) : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[5] { new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(versionMajor), new CyBlePacketParamWord(versionMinor), new CyBlePacketParamWord(versionPatch), new CyBlePacketParamWord(versionBuild) } )
        {
            CommandOpCode = commandOpCode;
            VersionMajor = versionMajor;
            VersionMinor = versionMinor;
            VersionPatch = versionPatch;
            VersionBuild = versionBuild;
        }

        public static CyBleEvtGetFirmwareVersionRsp Parse(NorleNo.Common.Base.Containers.CyByteStream bytes)
        {
            return Parse<CyBleEvtGetFirmwareVersionRsp>(bytes, 16, OPCODE, (stream, paramBytes) =>
            {
                UInt16 commandOpCode = bytes.ExtractUInt16();
                UInt16 versionMajor = bytes.ExtractUInt16();
                UInt16 versionMinor = bytes.ExtractUInt16();
                UInt16 versionPatch = bytes.ExtractUInt16();
                UInt16 versionBuild = bytes.ExtractUInt16();

                return new CyBleEvtGetFirmwareVersionRsp(commandOpCode, versionMajor, versionMinor, versionPatch, versionBuild);
            });
        }
    }
    public class CyBleEvtGetBleStackVersionRsp : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0403;

        public readonly UInt16 CommandOpCode;
        public readonly UInt16 VersionMajor;
        public readonly UInt16 VersionMinor;
        public readonly UInt16 VersionPatch;
        public readonly UInt16 VersionBuild;

        /// <summary>
        /// The constructor takes bytes and the fields widen them to UInt16. Stored values therefore
        /// stay within 0–255, and the wire keeps one byte per version part.
        /// </summary>
        public CyBleEvtGetBleStackVersionRsp(UInt16 commandOpCode, byte versionMajor, byte versionMinor, byte versionPatch, byte versionBuild) : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[5] { new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamByte(versionMajor), new CyBlePacketParamByte(versionMinor), new CyBlePacketParamByte(versionPatch), new CyBlePacketParamByte(versionBuild) })
        {
            CommandOpCode = commandOpCode;
            VersionMajor = versionMajor;
            VersionMinor = versionMinor;
            VersionPatch = versionPatch;
            VersionBuild = versionBuild;
        }

        public static CyBleEvtGetBleStackVersionRsp Parse(NorleNo.Common.Base.Containers.CyByteStream bytes)
        {
            // 12 = 6 + 6: one opcode word and four single-byte version parts.
            return Parse<CyBleEvtGetBleStackVersionRsp>(bytes, 12, OPCODE, (stream, paramBytes) =>
            {
                UInt16 commandOpCode = bytes.ExtractUInt16();
                byte versionMajor = bytes.ExtractUInt8();
                byte versionMinor = bytes.ExtractUInt8();
                byte versionPatch = bytes.ExtractUInt8();
                byte versionBuild = bytes.ExtractUInt8();

                return new CyBleEvtGetBleStackVersionRsp(commandOpCode, versionMajor, versionMinor, versionPatch, versionBuild);
            });
        }
    }

    /// <summary>
    /// Indicates miscellaneous stack events not otherwise captured by other response packets
    /// </summary>
    public class CyBleEvtMiscNotification : CyBleEventPacket
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
        public enum CyBleMiscEventStatusCode : ushort
        {
            /// <summary>
            /// Only these five codes are named. EventCode is stored as a raw UInt16, not as this
            /// enum, so codes outside the list are kept exactly as they arrive.
            /// </summary>
            UNDEFINED = 0x0000,
            HARDWARE_ERROR = 0x0003,
            STACK_BUSY_STATUS = 0x0005,
            GAP_KEYINFO_EXCHANGE_COMPLETE = 0x0024,
            GAP_ENCRYPT_CHANGE = 0x002A
        }

        public const UInt16 OPCODE = 0x0404;

        public readonly UInt16 EventCode;
        public readonly byte[] EventData;

        /// <summary>
        /// Encodes the event code, then the data length as a word, then the data bytes. A null
        /// eventData throws at .Length before the base constructor runs.
        /// </summary>
        public CyBleEvtMiscNotification(UInt16 eventCode, byte[] eventData) : base(CyBleCommandCategory.GENERAL, OPCODE, CyBlePacket.GetParams(new CyBlePacketParamWord(eventCode), new CyBlePacketParamWord((UInt16) eventData.Length), CyBlePacket.ConvertArray(eventData)))
        {
            EventCode = eventCode;
            EventData = eventData;
        }

        public static CyBleEvtMiscNotification Parse(NorleNo.Common.Base.Containers.CyByteStream bytes)
        {
            // 10 = 6 + 4: the event-code word and the length word. The data bytes vary in number
            // and are not counted in it.
            return Parse<CyBleEvtMiscNotification>(bytes, 10, OPCODE, (stream, paramBytes) =>
            {
                UInt16 eventCode = bytes.ExtractUInt16();
                // The length is a 16-bit word, so EventData can hold up to 65535 bytes. A length
                // of 2 makes a 2-byte array and two ExtractUInt8 calls; a length of 0 yields an
                // empty array and no reads.
                UInt16 dataLength = bytes.ExtractUInt16();

                byte[] eventData = new byte[dataLength];
                for (int i = 0; i < eventData.Length; i ++)
                {
                    eventData[i] = bytes.ExtractUInt8();
                }
                return new CyBleEvtMiscNotification(eventCode, eventData);
            });
        }  
    }
}
