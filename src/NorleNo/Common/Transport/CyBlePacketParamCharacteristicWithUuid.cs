using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Characteristic with UUID BLE packet parameter.
    /// </summary>
    public class CyBlePacketParamCharacteristicWithUuid : ICyBlePacketParam
    {
        /// <summary>
        /// The declaration handle.
        /// </summary>
        public readonly ushort DeclarationHandle;

        /// <summary>
        /// The characteristic properties flag.
        /// </summary>
        public readonly CyCharacteristicPropertiesFlags CharacteristicPropertiesFlag;

        /// <summary>
        /// The value handle.
        /// </summary>
        public readonly ushort ValueHandle;

        /// <summary>
        /// The characteristic UUID.
        /// </summary>
        public readonly CyBlePacketParamUuid CharacteristicUuid;
        
        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="declarationHandle">The declaration handle.</param>
        /// <param name="characteristicPropertiesFlag">The characteristic properties flag.</param>
        /// <param name="valueHandle">The value handle.</param>
        /// <param name="characteristicUuid">The characteristic UUID.</param>
        public CyBlePacketParamCharacteristicWithUuid(ushort declarationHandle,
                                                      CyCharacteristicPropertiesFlags characteristicPropertiesFlag,
                                                      ushort valueHandle,
                                                      CyBlePacketParamUuid characteristicUuid)
        {
            DeclarationHandle = declarationHandle;
            CharacteristicPropertiesFlag = characteristicPropertiesFlag;
            ValueHandle = valueHandle;
            CharacteristicUuid = characteristicUuid;
        }

        /// <summary>
        /// Returns the number of bytes the BLE packet parameter is actually comprised of.
        /// </summary>
        public int Size
        {
            get
            {
                // Handle 2, properties 1, value handle 2, plus the UUID including its type byte;
                // with a 16-bit UUID that is 8.
                return 2 + 1 + 2 + CyBlePacketParamUuid.SIZE(CharacteristicUuid.UuidType);
            }
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            // The UUID bytes already include their type byte, so the total length is taken from
            // this array.
            byte[] uuid = CharacteristicUuid.GetBytes();
            byte[] data = new byte[2 + 1 + 2 + uuid.Length];
            data[0] = (byte)(DeclarationHandle);
            data[1] = (byte)(DeclarationHandle >> 8);
            // The flags are written as a single byte, so any bits above the low eight are dropped.
            data[2] = (byte)(CharacteristicPropertiesFlag);
            data[3] = (byte)(ValueHandle);
            data[4] = (byte)(ValueHandle >> 8);
            // The UUID follows the first 5 bytes and must come last, because its length depends on
            // its type.
            Array.Copy(uuid, 0, data, 2 + 1 + 2, uuid.Length);
            return data;
        }

        /// <summary>
        /// Create an instance from a byte stream.
        /// </summary>
        /// <param name="bytes">The byte stream.</param>
        /// <returns>The BLE packet parameter.</returns>
        public static CyBlePacketParamCharacteristicWithUuid Parse(CyByteStream bytes)
        {
            ushort declarationhandle = bytes.ExtractUInt16();
            // Read in the same order that GetBytes writes, handle, flags, handle, then the UUID;
            // reordering breaks round-tripping.
            CyCharacteristicPropertiesFlags characteristicpropertiesflag = (CyCharacteristicPropertiesFlags)bytes.ExtractUInt8();
            ushort valuehandle = bytes.ExtractUInt16();
            // Consumes a variable number of bytes chosen by the UUID's type byte.
            CyBlePacketParamUuid characteristicuuid = CyBlePacketParamUuid.Parse(bytes);
            return new CyBlePacketParamCharacteristicWithUuid(declarationhandle, characteristicpropertiesflag, valuehandle, characteristicuuid);
        }
    }
}
