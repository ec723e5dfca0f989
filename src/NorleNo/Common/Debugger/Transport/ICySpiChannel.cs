using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Transport.DataTransfer;
using NorleNo.Common.Debugger.Transport.Settings;

namespace NorleNo.Common.Debugger.Transport
{
    /// <summary>
    /// Represents a collection of SPI client targets
    /// </summary>
    /// <remarks>
    /// By default each channel maps to a single connection of the SPI protocol. If multiple clients are supported the
    /// channel is responsible for any multiplexing that is required to connect to the target
    /// </remarks>
    public interface ICySpiChannel : IBrinoVexChannel
    {
        /// <summary>
        /// Bytes in DataIn are sent. DataOut holds the bytes received, and callers read it after a
        /// successful return.
        /// </summary>
        CyErr SendPacket(CySpiPacket packet, ICySpiTarget target);

        /// <summary>
        /// Returns the SPI handler bound to this channel and the given settings.
        /// </summary>
        CySpiTransportHandler GetTransportHandler(ICySpiSettings settings);

        // Apply SPI settings to a connected SPI channel.
        CyErr ApplySpiSettings(ICySpiSettings settings);
    }
}
