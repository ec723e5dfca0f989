using NorleNo.Common.Base;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// An interface for using a SPI device
    /// </summary>
    public interface ICySpiChannel : IBrinoVexChannel
    {
        /// <summary>
        /// Send a packet of raw data to a SPI transport channel
        /// </summary>
        /// <param name="packet">The SPI packet to send</param>
        /// <param name="target">The target SPI device</param>
        /// <returns>Returns failure if data could not be sent</returns>
        CyErr SendPacket(CySpiPacket packet, ICySpiTarget target);

        /// <summary>
        /// This function is used to access a target SPI handler
        /// </summary>
        /// <param name="settings">A view of the settings for this SPI channel</param>
        /// <returns>Returns the transport handler for the SPI channel</returns>
        /// <remarks>This method is intended for objects such as bootloader hosts which need to interact
        /// directly with the SPI channel.</remarks>
        CySpiTransportHandler GetTransportHandler(ICySpiSettings settings);

        /// <summary>
        /// A method to apply SPI settings to this SPI channel, if necessary
        /// </summary>
        /// <param name="settings">A view of the settings for this SPI channel</param>
        /// <returns>CyResult indicating the success or failure of the application.</returns>
        CyErr ApplySpiSettings(ICySpiSettings settings);
    }
}
