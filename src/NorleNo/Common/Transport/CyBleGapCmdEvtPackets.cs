/*
 * Models the general-category response events that report GAP and GATT roles, a device description
 * and a hardware version. Each class has two paths that must stay in step. The constructor hands
 * the base class its parameters in wire order. The static Parse reads the same fields from a
 * CyByteStream in that same order and builds the object through the constructor. Every Parse
 * passes the base Parse its OPCODE, a lambda that does the field reads, and a number exactly 6
 * more than the bytes its fixed fields take.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetSupportedGapRolesRsp : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0405;

        public readonly UInt16 CommandOpCode;
        public readonly CyBleGapRolls SupporetedGapRolesFlag;

        /// <summary>
        /// The parameter array sets the encoded layout: a word for the command opcode, then a
        /// single byte for the role flags. Parse reads them back in that order, so changing one
        /// side without the other breaks round-tripping.
        /// </summary>
        public CyBleEvtGetSupportedGapRolesRsp(UInt16 commandOpCode, CyBleGapRolls supporetedGapRolesFlag) : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[2] { new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamByte((byte)supporetedGapRolesFlag) } )
        {
            CommandOpCode = commandOpCode;
            SupporetedGapRolesFlag = supporetedGapRolesFlag;
        }

        public static CyBleEvtGetSupportedGapRolesRsp Parse(NorleNo.Common.Base.Containers.CyByteStream bytes)
        {
            // Worked number: the fields read below are a 2-byte word and a 1-byte flag, 3 bytes in
            // all, and 3 + 6 gives the 9 passed here.
            return Parse<CyBleEvtGetSupportedGapRolesRsp>(bytes, 9, OPCODE, (stream, paramBytes) =>
            {
                UInt16 commandOpCode = bytes.ExtractUInt16();
                // The byte is cast straight to the enum with no range check, so a value that
                // matches no CyBleGapRolls member is kept as its raw number rather than rejected.
                CyBleGapRolls supporetedGapRolesFlag = (CyBleGapRolls)bytes.ExtractUInt8();

                return new CyBleEvtGetSupportedGapRolesRsp(commandOpCode, supporetedGapRolesFlag);
            });
        }
    }

    public class CyBleEvtGetCurrentGapRoleRsp : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0406;

        public readonly UInt16 CommandOpCode;
        public readonly CyBleGapRolls CurrentGapRole;

        /// <summary>
        /// Same layout as the supported-roles response, a command-opcode word then one role byte.
        /// Only OPCODE 0x0406 separates it from the 0x0405 response.
        /// </summary>
        public CyBleEvtGetCurrentGapRoleRsp(UInt16 commandOpCode, CyBleGapRolls currentGapRole) : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[2] { new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamByte((byte)currentGapRole) } )
        {
            CommandOpCode = commandOpCode;
            CurrentGapRole = currentGapRole;
        }

        public static CyBleEvtGetCurrentGapRoleRsp Parse(NorleNo.Common.Base.Containers.CyByteStream bytes)
        {
            return Parse<CyBleEvtGetCurrentGapRoleRsp>(bytes, 9, OPCODE, (stream, paramBytes) =>
            {
                UInt16 commandOpCode = bytes.ExtractUInt16();
                CyBleGapRolls gapRole = (CyBleGapRolls)bytes.ExtractUInt8();

                return new CyBleEvtGetCurrentGapRoleRsp(commandOpCode, gapRole);
            });
        }
    }

    public class CyBleEvtGetSupportedGattRolesRsp : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0407;

        public readonly UInt16 CommandOpCode;
        public readonly CyGattRolesFlags SupportedGattRolesFlag;

        /// <summary>
        /// The GATT flags are narrowed to a byte on encode and widened back from one byte in Parse,
        /// so only the low 8 bits of the flag value round-trip.
        /// </summary>
        public CyBleEvtGetSupportedGattRolesRsp(UInt16 commandOpCode, CyGattRolesFlags supportedGattRolesFlag) : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[2] { new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamByte((byte)supportedGattRolesFlag) } )
        {
            CommandOpCode = commandOpCode;
            SupportedGattRolesFlag = supportedGattRolesFlag;
        }

        public static CyBleEvtGetSupportedGattRolesRsp Parse(NorleNo.Common.Base.Containers.CyByteStream bytes)
        {
            return Parse<CyBleEvtGetSupportedGattRolesRsp>(bytes, 9, OPCODE, (stream, paramBytes) =>
            {
                UInt16 commandOpCode = bytes.ExtractUInt16();
                CyGattRolesFlags supportedGattRolesFlag = (CyGattRolesFlags)bytes.ExtractUInt8();

                return new CyBleEvtGetSupportedGattRolesRsp(commandOpCode, supportedGattRolesFlag);
            });
        }
    }

    public class CyBleEvtGetCurrentGattRoleRsp : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0408;

        public readonly UInt16 CommandOpCode;
        public readonly CyGattRolesFlags CurrentGattRole;

        public CyBleEvtGetCurrentGattRoleRsp(UInt16 commandOpCode, CyGattRolesFlags currentGattRole) : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[2] { new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamByte((byte)currentGattRole) } )
        {
            CommandOpCode = commandOpCode;
            CurrentGattRole = currentGattRole;
        }

        public static CyBleEvtGetCurrentGattRoleRsp Parse(NorleNo.Common.Base.Containers.CyByteStream bytes)
        {
            return Parse<CyBleEvtGetCurrentGattRoleRsp>(bytes, 9, OPCODE, (stream, paramBytes) =>
            {
                UInt16 commandOpCode = bytes.ExtractUInt16();
                CyGattRolesFlags gattRole = (CyGattRolesFlags)bytes.ExtractUInt8();

                return new CyBleEvtGetCurrentGattRoleRsp(commandOpCode, gattRole);
            });
        }
    }

    public class CyBleEvtGetDeviceDescriptionRsp : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x040A;

        public readonly UInt16 CommandOpCode;
        public readonly byte[] ManufacturerString;
        public readonly byte[] ProductString;

        /// <summary>
        /// Each string is sent as a one-byte length followed by its bytes, manufacturer first. A
        /// null array throws NullReferenceException at .Length here, before the base constructor
        /// runs.
        /// </summary>
        public CyBleEvtGetDeviceDescriptionRsp(UInt16 commandOpCode, byte[] manufacturerString, byte[] productString) : base(CyBleCommandCategory.GENERAL, OPCODE, CyBlePacket.GetParams(new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamByte((byte) manufacturerString.Length), CyBlePacket.ConvertArray(manufacturerString), new CyBlePacketParamByte((byte) productString.Length), CyBlePacket.ConvertArray(productString)))
        {
            CommandOpCode = commandOpCode;
            ManufacturerString = manufacturerString;
            ProductString = productString;
        }

        public static CyBleEvtGetDeviceDescriptionRsp Parse(NorleNo.Common.Base.Containers.CyByteStream bytes)
        {
            // 10 is 6 more than the fixed 4 bytes read here: the opcode word and the two length
            // bytes. The string bodies vary in size and are not counted in it.
            return Parse<CyBleEvtGetDeviceDescriptionRsp>(bytes, 10, OPCODE, (stream, paramBytes) =>
                {
                    UInt16 commandOpCode = bytes.ExtractUInt16();

                    // The length byte sizes the array before any content is read. A length of 0
                    // gives an empty array and the loop reads nothing, and lengths can only run
                    // from 0 to 255.
                    byte manufacturerStringLength = bytes.ExtractUInt8();
                    byte[] manufacturerString = new byte[manufacturerStringLength];
                    int index = 0;

                    for (index = 0; index < manufacturerString.Length; index ++)
                    {
                        manufacturerString[index] = bytes.ExtractUInt8();
                    }

                    // The product length is found only after the manufacturer bytes are consumed.
                    // For example, 03 41 42 43 02 58 59 after the opcode gives a 3-byte
                    // manufacturer string and a 2-byte product string.
                    byte productStringLength = bytes.ExtractUInt8();
                    byte[] productString = new byte[productStringLength];

                    for (index = 0; index < productString.Length; index ++)
                    {
                        productString[index] = bytes.ExtractUInt8();
                    }

                    return new CyBleEvtGetDeviceDescriptionRsp(commandOpCode, manufacturerString, productString);
                });
        }
    }
    
    public class CyBleEvtGetHardwareVersionRsp : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x040B;

        public readonly UInt16 CommandOpCode;
        public readonly UInt16 VersionMajor;
        public readonly UInt16 VersionMinor;
        public readonly UInt16 VersionPatch;
        public readonly UInt16 VersionBuild;

        /// <summary>
        /// All four version parts are sent as words, unlike CyBleEvtGetBleStackVersionRsp, which
        /// sends them as single bytes.
        /// </summary>
        public CyBleEvtGetHardwareVersionRsp(UInt16 commandOpCode, UInt16 versionMajor, UInt16 versionMinor, UInt16 versionPatch, UInt16 versionBuild) : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[5] { new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(versionMajor), new CyBlePacketParamWord(versionMinor), new CyBlePacketParamWord(versionPatch), new CyBlePacketParamWord(versionBuild) })
        {
            CommandOpCode = commandOpCode;
            VersionMajor = versionMajor;
            VersionMinor = versionMinor;
            VersionPatch = versionPatch;
            VersionBuild = versionBuild;
        }

        public static CyBleEvtGetHardwareVersionRsp Parse(NorleNo.Common.Base.Containers.CyByteStream bytes)
        {
            // 16 = 6 + 10: five 2-byte words (opcode, major, minor, patch, build) are read in the
            // order the constructor lists them.
            return Parse<CyBleEvtGetHardwareVersionRsp>(bytes, 16, OPCODE, (stream, paramBytes) =>
            {
                UInt16 commandOpCode = bytes.ExtractUInt16();
                UInt16 versionMajor = bytes.ExtractUInt16();
                UInt16 versionMinor = bytes.ExtractUInt16();
                UInt16 versionPatch = bytes.ExtractUInt16();
                UInt16 versionBuild = bytes.ExtractUInt16();

                return new CyBleEvtGetHardwareVersionRsp(commandOpCode, versionMajor, versionMinor, versionPatch, versionBuild);
            });
        }
    }
}
