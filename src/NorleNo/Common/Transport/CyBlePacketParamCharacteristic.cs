using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Characteristic BLE packet parameter.
    /// </summary>
    public class CyBlePacketParamCharacteristic : ICyBlePacketParam
    {
        /// <summary>
        /// The number of bytes the BLE packet parameter is comprised of.
        /// </summary>
        public const int SIZE = 2 + 1 + 2;

        /// <summary>
        /// The declaration handle.
        /// </summary>
        public readonly ushort DeclarationHandle;

        /// <summary>
        /// The characteristic properties flags.
        /// </summary>
        public readonly CyCharacteristicPropertiesFlags CharacteristicPropertiesFlag;

        /// <summary>
        /// The value handle.
        /// </summary>
        public readonly ushort ValueHandle;

        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="declarationHandle">The declaration handle.</param>
        /// <param name="characteristicPropertiesFlag">The characteristic properties flag.</param>
        /// <param name="valueHandle">The value handle.</param>
        public CyBlePacketParamCharacteristic(ushort declarationHandle, CyCharacteristicPropertiesFlags characteristicPropertiesFlag, ushort valueHandle)
        {
            DeclarationHandle = declarationHandle;
            CharacteristicPropertiesFlag = characteristicPropertiesFlag;
            ValueHandle = valueHandle;
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            // Five bytes: declaration handle, flags, value handle, each little-endian, matching
            // SIZE.
            return new[] {
                (byte)(DeclarationHandle),
                (byte)(DeclarationHandle >> 8),
                (byte)(CharacteristicPropertiesFlag),
                (byte)(ValueHandle),
                (byte)(ValueHandle >> 8) };
        }

        /// <summary>
        /// Create an instance from a byte stream.
        /// </summary>
        /// <param name="bytes">The byte stream.</param>
        /// <returns>The BLE packet parameter.</returns>
        public static CyBlePacketParamCharacteristic Parse(CyByteStream bytes)
        {
            // Reads exactly SIZE bytes in the same order GetBytes writes them.
            ushort declarationhandle = bytes.ExtractUInt16();
            CyCharacteristicPropertiesFlags characteristicpropertiesflag = (CyCharacteristicPropertiesFlags)bytes.ExtractUInt8();
            ushort valuehandle = bytes.ExtractUInt16();
            return new CyBlePacketParamCharacteristic(declarationhandle, characteristicpropertiesflag, valuehandle);
        }
    }
}
