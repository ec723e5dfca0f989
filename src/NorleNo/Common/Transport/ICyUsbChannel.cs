using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.Settings;
using System.Collections;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// An interface for using a USB device
    /// </summary>
    public interface ICyUsbChannel : IBrinoVexChannel
    {
        /// <summary>
        /// Gets the size of the input buffer
        /// </summary>
        int InputBufferSize { get; }

        /// <summary>
        /// Gets the size of the output buffer
        /// </summary>
        int OutputBufferSize { get; }

        /// <summary>
        /// Send a packets of raw data to a USB transport channel
        /// </summary>
        /// <param name="target">The target USB device</param>
        /// <param name="packets">The USB packets to send</param>
        /// <returns>Returns failure if data could not be sent</returns>
        CyErr SendPacket(ICyUsbTarget target, IEnumerable<CyUsbPacket> packets);

        /// <summary>
        /// This function is used to access a target USB handler
        /// </summary>
        /// <param name="settings">A view of the settings for this USB channel</param>
        /// <returns>Returns the transport handler for the USB channel</returns>
        /// <remarks>This method is intended for objects such as bootloader hosts which need to interact
        /// directly with the USB channel.</remarks>
        CyUsbTransportHandler GetTransportHandler(ICyUsbSettings settings);        
    }
}
