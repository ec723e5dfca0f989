using NorleNo.Common.Base;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// An interface for using a UART device
    /// </summary>
    public interface ICySerialChannel : IBrinoVexChannel
    {
        /// <summary>
        /// Send a packet of raw data to a UART transport channel
        /// </summary>
        /// <param name="packet">The serial packet to send</param>
        /// <returns>Returns failure if data could not be sent</returns>
        CyErr SendPacket(CySerialPacket packet);

        /// <summary>
        /// This function is used to access a target UART handler
        /// </summary>
        /// <param name="settings">A view of the settings for this UART channel</param>
        /// <returns>Returns the transport handler for the UART channel</returns>
        /// <remarks>This method is intended for objects such as bootloader hosts which need to interact
        /// directly with the UART channel.</remarks>
        CySerialTransportHandler GetTransportHandler(ICySerialSettings settings);

        /// <summary>
        /// A method to apply serial settings to this UART channel, if necessary
        /// </summary>
        /// <param name="settings">A view of the settings for this UART channel</param>
        /// <returns>CyResult indicating the success or failure of the application.</returns>
        CyErr ApplySerialSettings(ICySerialSettings settings);
    }
}
