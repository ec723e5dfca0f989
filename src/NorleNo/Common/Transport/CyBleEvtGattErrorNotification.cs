/*
 * Represents the GATT error event with opcode 0x060E, which ties an attribute handle and a
 * one-byte error code to a command opcode and connection. The parameters mix widths (word, word,
 * byte, word, byte, eight bytes in all), and the constructor and Parse must keep that exact
 * sequence. The nested enum names the error byte values, while the ErrorCode field stays a raw
 * byte.
 */
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGattErrorNotification : CyBleEventPacket
    {
        /// <summary>
        /// The enum is stored as a byte, so each member fits the one-byte error field. The
        /// attribute silences the analysis rule CA1028, which would otherwise ask for Int32
        /// storage.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
        public enum CyBleGattErrorCode : byte
        {
            SUCCESS = 0x00,
            ERR_INVALID_HANDLE = 0x01,
            ERR_READ_NOT_PERMITTED = 0x02,
            ERR_WRITE_NOT_PERMITTED = 0x03,
            ERR_INVALID_PDU = 0x04,
            ERR_INSUFFICIENT_AUTHENTICATION = 0x05,
            ERR_REQUEST_NOT_SUPPORTED = 0x06,
            ERR_INVALID_OFFSET = 0x07,
            ERR_INSUFFICIENT_AUTHORIZATION = 0x08,
            ERR_PREPARE_WRITE_QUEUE_FULL = 0x09,
            ERR_ATTRIBUTE_NOT_FOUND = 0x0A,
            ERR_ATTRIBUTE_NOT_LONG = 0x0B,
            ERR_INSUFFICIENT_ENC_KEY_SIZE = 0x0C,
            ERR_INVALID_ATTRIBUTE_LEN = 0x0D,
            ERR_UNLIKELY_ERROR = 0x0E,
            ERR_INSUFFICIENT_ENCRYPTION = 0x0F,
            ERR_UNSUPPORTED_GROUP_TYPE = 0x10,
            ERR_INSUFFICIENT_RESOURCE = 0x11,
            /// <summary>
            /// The codes jump from 0x11 to 0xFD. Casting a byte in that gap gives an unnamed enum
            /// value, not an error.
            /// </summary>
            ERR_CCD_IMPROPERLY_CONFIGURED = 0xFD,
            ERR_PROCEDURE_ALREADY_IN_PROGRESS = 0xFE,
            ERR_OUT_OF_RANGE = 0xFF
        };

        public const ushort OPCODE = 0x060E;
        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        /// <summary>
        /// This byte is carried in the packet and kept on the object, but no shown code here acts
        /// on it.
        /// </summary>
        public readonly byte GattPduOpCodeIgnored;
        public readonly ushort AttributeHandle;
        /// <summary>
        /// Because the field is a byte, any value from 0x00 to 0xFF parses. To compare it, cast it
        /// to CyBleGattErrorCode; for example, 0x0A is ERR_ATTRIBUTE_NOT_FOUND.
        /// </summary>
        public readonly byte ErrorCode;
        
        /// <summary>
        /// The two byte parameters use CyBlePacketParamByte, not word parameters, which keeps the
        /// layout at eight bytes.
        /// </summary>
        public CyBleEvtGattErrorNotification(ushort commandOpCode, ushort connectionHandle, byte gattPduOpCodeIgnored, ushort attributeHandle, byte errorCode)
            : base(CyBleCommandCategory.GATT, OPCODE, new ICyBlePacketParam[]
                {
                    new CyBlePacketParamWord(commandOpCode),
                    new CyBlePacketParamWord(connectionHandle),
                    new CyBlePacketParamByte(gattPduOpCodeIgnored),
                    new CyBlePacketParamWord(attributeHandle),
                    new CyBlePacketParamByte(errorCode)
                })
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            GattPduOpCodeIgnored = gattPduOpCodeIgnored;
            AttributeHandle = attributeHandle;
            ErrorCode = errorCode;
        }

        public static CyBleEvtGattErrorNotification Parse(CyByteStream bytes)
        {
            return Parse(bytes, 14, OPCODE, (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();

                    ushort connectionHandle = bytes.ExtractUInt16();

                    // This single byte sits between two words, so reading it as a word would shift
                    // the attribute handle and error code by one byte.
                    byte gattPduOpCodeIgnored= bytes.ExtractUInt8();

                    ushort attributeHandle = bytes.ExtractUInt16();

                    byte errorCode = bytes.ExtractUInt8();

                    return new CyBleEvtGattErrorNotification(commandOpCode, connectionHandle, gattPduOpCodeIgnored,
                        attributeHandle, errorCode);
                });
        }
    }
}
