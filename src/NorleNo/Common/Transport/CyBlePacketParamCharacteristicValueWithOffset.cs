using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Characteristic value with offset BLE packet parameter.
    /// </summary>
    public class CyBlePacketParamCharacteristicValueWithOffset : ICyBlePacketParam
    {
        /// <summary>
        /// The attribute handle.
        /// </summary>
        public readonly ushort AttributeHandle;

        /// <summary>
        /// The offset.
        /// </summary>
        public readonly ushort Offset;

        /// <summary>
        /// The characteristic values.
        /// </summary>
        public readonly byte[] Values;
        
        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="attributeHandle">The attribute handle.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="values">The characteristic values.</param>
        public CyBlePacketParamCharacteristicValueWithOffset(ushort attributeHandle, ushort offset, byte[] values)
        {
            // Field order here does not determine the wire order; GetBytes fixes it as handle,
            // offset, length, values.
            AttributeHandle = attributeHandle;
            Offset = offset;
            Values = values;
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            // Three 16-bit fields, handle, offset and value length, come before the values, so a
            // 3-byte value gives a 9-byte parameter.
            byte[] data = new byte[2+2+2+Values.Length];
            data[0] = (byte)(AttributeHandle);
            data[1] = (byte)(AttributeHandle >> 8);
            data[2] = (byte)(Offset);
            data[3] = (byte)(Offset >> 8);
            // The length is written as 16 bits, so only value lengths up to 65535 are represented
            // correctly.
            data[4] = (byte)(Values.Length);
            data[5] = (byte)(Values.Length >> 8);
            // Values begin after the 6-byte header.
            Array.Copy(Values, 0, data, 2 + 2 + 2, Values.Length);
            return data;
        }
    }

    /// <summary>
    /// Characteristic value BLE packet parameter.
    /// </summary>
    public class CyBlePacketParamCharacteristicValue : ICyBlePacketParam
    {
        /// <summary>
        /// The minimum number of bytes the BLE packet parameter is comprised of.
        /// </summary>
        private const int MIN_SIZE = 2 + 2;

        /// <summary>
        /// The attribute handle.
        /// </summary>
        public readonly ushort AttributeHandle;

        /// <summary>
        /// The characteristic values.
        /// </summary>
        public readonly byte[] Values;

        /// <summary>
        /// Returns the number of bytes the BLE packet parameter is actually comprised of.
        /// </summary>
        public int Size
        {
            get
            {
                // Matches the 2-byte handle plus the 2-byte length prefix written by GetBytes.
                return 4 + Values.Length;
            }
        }

        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="attributeHandle">The attribute handle.</param>
        /// <param name="values">The attribute values.</param>
        public CyBlePacketParamCharacteristicValue(ushort attributeHandle, byte[] values)
        {
            AttributeHandle = attributeHandle;
            Values = values;
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            // Handle, then 16-bit length, then values, so handle 0x0010 with {AA} gives 10 00 01
            // 00 AA.
            byte[] data = new byte[2 + 2 + Values.Length];
            data[0] = (byte)(AttributeHandle);
            data[1] = (byte)(AttributeHandle >> 8);
            data[2] = (byte)Values.Length;
            data[3] = (byte)(Values.Length >> 8);
            Array.Copy(Values, 0, data, 2 + 2, Values.Length);
            return data;
        }

        /// <summary>
        /// Create an instance from a byte stream.
        /// </summary>
        /// <param name="bytes">The byte stream.</param>
        /// <returns>The BLE packet parameter.</returns>
        public static CyBlePacketParamCharacteristicValue Parse(CyByteStream bytes)
        {
            ushort attributehandle = bytes.ExtractUInt16();
            // The 16-bit length limits the value to 65535 bytes; zero gives an empty value.
            ushort valuelength = bytes.ExtractUInt16();
            byte[] values = new byte[valuelength];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = bytes.ExtractUInt8();
            }
            return new CyBlePacketParamCharacteristicValue(attributehandle, values);
        }
    }
}
