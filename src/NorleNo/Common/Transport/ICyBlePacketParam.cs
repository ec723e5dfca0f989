namespace NorleNo.Common.Transport
{
    /// <summary>
    /// The interface representing a packet parameters for all BLE packet types
    /// </summary>
    /// <remarks>The interface to be implemented by all the BLE packets types</remarks>
    public interface ICyBlePacketParam
    {
        /// <summary>
        /// Functions to get the packet parameters as raw data bytes 
        /// </summary>
        /// <returns>Bytes of packet parameter data</returns>
        byte[] GetBytes();
    }
}
