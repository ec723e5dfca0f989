using NorleNo.Common.Debugger.Transport.Settings;
using NorleNo.Common.Debugger.Transport.GUI;
using NorleNo.Common.Debugger.Transport.DataTransfer;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Transport
{
    public interface ICyI2cChannel : IBrinoVexChannel
    {
        /// <summary>
        /// Target comes before packet here, while the SPI channel takes the packet first.
        /// </summary>
        CyErr SendPacket(ICyI2cTarget target, CyI2cPacket packet);

        /// <summary>
        /// Gets the transport handler for this channel.
        /// </summary>
        /// <param name="settings">The I2C Bus Settings for the widget.</param>
        CyI2cTransportHandler GetTransportHandler(ICyI2cSettings settings);

        // Apply I2C settings to a connected I2C channel.
        CyErr ApplyI2cSettings(ICyI2cSettings settings);
    }
}
