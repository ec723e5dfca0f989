using NorleNo.Common.Base;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// An interface for using an I2C device
    /// </summary>
    public interface ICyI2cChannel : IBrinoVexChannel
    {
        /// <summary>
        /// Send a packet of raw data to an I2C transport channel
        /// </summary>
        /// <param name="target">The target I2C device</param>
        /// <param name="packet">The I2C packet to send</param>
        /// <returns>Returns failure if data could not be sent</returns>
        CyErr SendPacket(ICyI2cTarget target, CyI2cPacket packet);

        /// <summary>
        /// This function is used to access a target I2C handler
        /// </summary>
        /// <param name="settings">A view of the settings for this I2C channel</param>
        /// <returns>Returns the transport handler for the I2C channel</returns>
        /// <remarks>This method is intended for objects such as bootloader hosts which need to interact
        /// directly with the I2C channel.</remarks>
        CyI2cTransportHandler GetTransportHandler(ICyI2cSettings settings);

        /// <summary>
        /// A method to apply I2C settings to this I2C channel, if necessary
        /// </summary>
        /// <param name="settings">A view of the settings for this I2C channel</param>
        /// <returns>CyResult indicating the success or failure of the application.</returns>
        CyErr ApplyI2cSettings(ICyI2cSettings settings);
    }
}
