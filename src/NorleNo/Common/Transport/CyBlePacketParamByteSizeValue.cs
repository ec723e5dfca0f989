using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// A single byte length  array of bytes.
    /// </summary>
    public class CyBlePacketParamByteSizeValue : ICyBlePacketParam
    {
        /// <summary>
        /// The values.
        /// </summary>
        public readonly byte[] Value;

        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="value">The value.</param>
        public CyBlePacketParamByteSizeValue(byte[] value)
        {
            // Kept by reference; the caller's array is not copied.
            Value = value;
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            // One length byte followed by the data, so {AA, BB} becomes 02 AA BB.
            byte[] data = new byte[Value.Length + 1];
            // Only the low eight bits of the length are written, so arrays longer than 255 bytes
            // get a length prefix that does not match the data.
            data[0] = (byte)Value.Length;
            Array.Copy(Value, 0, data, 1, Value.Length);
            return data;
        }

        /// <summary>
        /// Parse the BLE packet from a byte stream.
        /// </summary>
        /// <param name="bytes">The byte stream.</param>
        /// <returns>The BLE packet.</returns>
        public static CyBlePacketParamByteSizeValue Parse(CyByteStream bytes)
        {
            // The length prefix caps the value at 255 bytes; a prefix of zero yields an empty
            // array.
            byte valuelength = bytes.ExtractUInt8();
            byte[] value = new byte[valuelength];
            for (int i = 0; i < valuelength; i++)
            {
                value[i] = bytes.ExtractUInt8();
            }
            return new CyBlePacketParamByteSizeValue(value);
        }
    }
}
