using System;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Single byte BLE packet parameter.
    /// </summary>
    public class CyBlePacketParamByte : ICyBlePacketParam
    {
        /// <summary>
        /// The number of bytes the BLE packet parameter is comprised of.
        /// </summary>
        public const int SIZE = 1;

        /// <summary>
        /// The BLE packet parameter's value.
        /// </summary>
        public readonly byte Value;

        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="value">The value.</param>
        public CyBlePacketParamByte(byte value)
        {
            // Any byte value 0..255 is valid; no range check is needed.
            Value = value;
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            // A fresh one-element array on each call, so callers may modify it freely.
            return new[] { Value };
        }
    }
}
