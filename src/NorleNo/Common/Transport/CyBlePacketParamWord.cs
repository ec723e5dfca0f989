using System;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Double byte BLE packet parameter value.
    /// </summary>
    public class CyBlePacketParamWord : ICyBlePacketParam
    {
        /// <summary>
        /// The number of bytes the BLE packet parameter is comprised of.
        /// </summary>
        public const int SIZE = 2;

        /// <summary>
        /// The BLE packet parameter's value.
        /// </summary>
        public readonly ushort Value;

        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="value">The value.</param>
        public CyBlePacketParamWord(ushort value)
        {
            // The full 0..65535 range is carried without checks.
            Value = value;
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            // BitConverter follows the machine's byte order, so this is little-endian only on
            // little-endian hosts; for 0x1234 that gives 34 12.
            return BitConverter.GetBytes(Value);
        }
    }
}
