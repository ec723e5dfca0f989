using System;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Quad byte BLE packet parameter.
    /// </summary>
    public class CyBlePacketParamDWord : ICyBlePacketParam
    {
        /// <summary>
        /// The number of bytes the BLE packet parameter is comprised of.
        /// </summary>
        public const int SIZE = 4;

        /// <summary>
        /// The BLE packet parameter's value.
        /// </summary>
        public readonly uint Value;

        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="value">Containing the value.</param>
        public CyBlePacketParamDWord(uint value)
        {
            // The full 32-bit range is carried without checks.
            Value = value;
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            // Host byte order as with the word form; 0x12345678 becomes 78 56 34 12 on
            // little-endian hosts.
            return BitConverter.GetBytes(Value);
        }
    }
}
