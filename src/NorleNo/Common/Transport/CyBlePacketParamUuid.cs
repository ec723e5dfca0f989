using System;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// UUID BLE packet parameter.
    /// </summary>
    public class CyBlePacketParamUuid : ICyBlePacketParam
    {
        /// <summary>
        /// The different UUID types.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
        public enum CyBleCommandParamUuidType : byte
        {
            /// <summary>
            /// A 16-bit UUID.
            /// </summary>
            UUID_16 = 0x01,
            /// <summary>
            /// A 32-bit UUID.
            /// </summary>
            UUID_32 = 0x00,
            /// <summary>
            /// A 128-bit UUID.
            /// </summary>
            UUID_128 = 0x02
        }
        /// <summary>
        /// Payload sizes without the leading type byte.
        /// </summary>
        private const int UUID16_LENGTH = 2;
        private const int UUID32_LENGTH = 4;
        private const int UUID128_LENGTH = 16;
        /// <summary>
        /// Bluetooth SIG's 128-bit based UUID that is concatenated with a 16-bit or 32-bit alias value to form the actual UUID.
        /// </summary>
        public static readonly CyBlePacketParamUuid BLUETOOTH_SIG_BASE_UUID;

        /// <summary>
        /// The number of bytes a BLE packet parameter UUID is comprised of based on the type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The number of bytes the UUID is comprised of.</returns>
        public static int SIZE(CyBleCommandParamUuidType type)
        {
            // The size includes the one-byte type prefix, so UUID_16 gives 3, UUID_32 gives 5 and
            // UUID_128 gives 17.
            switch (type)
            {
                case CyBleCommandParamUuidType.UUID_16:
                    {
                        return sizeof(CyBleCommandParamUuidType) + UUID16_LENGTH;
                    }
                case CyBleCommandParamUuidType.UUID_32:
                    {
                        return sizeof(CyBleCommandParamUuidType) + UUID32_LENGTH;
                    }
                case CyBleCommandParamUuidType.UUID_128:
                    {
                        return sizeof(CyBleCommandParamUuidType) + UUID128_LENGTH;
                    }
            }
            // An unrecognised type gives 0, so Parse reads no payload for it.
            return 0;
        }

        /// <summary>
        /// The type of the UUID.
        /// </summary>
        public readonly CyBleCommandParamUuidType UuidType;

        /// <summary>
        /// The actual bytes of the UUID, without the preceding type byte.
        /// </summary>
        public readonly byte[] Uuid;

        /// <summary>
        /// The bytes underlying the packet parameter.
        /// </summary>
        private readonly byte[] Bytes;

        /// <summary>
        /// Builds the 128-bit base as a little-endian byte array; any byte not set explicitly stays
        /// zero.
        /// </summary>
        static CyBlePacketParamUuid()
        {
            byte[] bytearray = new byte[UUID128_LENGTH];
            bytearray[0] = 0xFB;
            bytearray[1] = 0x34;
            bytearray[2] = 0x9B;
            bytearray[3] = 0x5F;
            bytearray[4] = 0x80;
            bytearray[7] = 0x80;
            bytearray[9] = 0x10;
            // Stored with the 128-bit type, so it serialises as 17 bytes.
            BLUETOOTH_SIG_BASE_UUID = new CyBlePacketParamUuid(bytearray);
        }

        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="uuid16">The 16-bit UUID.</param>
        public CyBlePacketParamUuid(ushort uuid16) : this(CyBleCommandParamUuidType.UUID_16, BitConverter.GetBytes(uuid16)) { }

        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="uuid32">The 32-bit UUID.</param>
        public CyBlePacketParamUuid(uint uuid32) : this(CyBleCommandParamUuidType.UUID_32, BitConverter.GetBytes(uuid32)) { }

        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="uuid128">The 128-bit UUID.</param>
        public CyBlePacketParamUuid(params byte[] uuid128) : this(CyBleCommandParamUuidType.UUID_128, uuid128) { }

        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="uuidType">The type.</param>
        /// <param name="bytes">The UUID bytes.</param>
        private CyBlePacketParamUuid(CyBleCommandParamUuidType uuidType, byte[] bytes)
        {
            UuidType = uuidType;
            // The array is kept by reference, while Bytes holds a separate copy taken at
            // construction.
            Uuid = bytes;
            Bytes = new byte[bytes.Length + 1];
            // The type byte comes first, then the UUID bytes, so uuid16 0x2A00 serialises as 01 00
            // 2A on little-endian hosts.
            Bytes[0] = (byte)uuidType;
            Array.Copy(bytes, 0, Bytes, 1, bytes.Length);
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            return Bytes;
        }

        /// <summary>
        /// Create an instance from the byte stream.
        /// </summary>
        /// <param name="bytes">The byte stream.</param>
        /// <returns>The BLE packet parameter.</returns>
        public static CyBlePacketParamUuid Parse(CyByteStream bytes)
        {
            CyBleCommandParamUuidType uuidtype = (CyBleCommandParamUuidType)bytes.ExtractUInt8();
            // Subtracts the type byte already read. With an unrecognised type, SIZE returns 0, so
            // this gives -1.
            int datasize = SIZE(uuidtype) - 1;
            byte[] data = new byte[datasize];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = bytes.ExtractUInt8();
            }
            return new CyBlePacketParamUuid(uuidtype, data);
        }
    }
}
