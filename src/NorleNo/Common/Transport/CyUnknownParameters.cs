namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Unknown parameters of the BLE packet.
    /// </summary>
    public class CyUnknownParameters : ICyBlePacketParam
    {
        /// <summary>
        /// Held by reference, not copied, so later changes to the caller's array show up in what
        /// GetBytes returns.
        /// </summary>
        private readonly byte[] Data;

        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="data">The data.</param>
        public CyUnknownParameters(byte[] data)
        {
            Data = data;
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            // Returns the stored array itself; callers that modify it change this parameter.
            return Data;
        }
    }
}
