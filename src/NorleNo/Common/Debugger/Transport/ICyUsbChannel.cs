using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Transport.DataTransfer;
using NorleNo.Common.Debugger.Transport.Settings;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.Transport
{
    public interface ICyUsbChannel : IBrinoVexChannel
    {
        int InputBufferSize { get; }
        int OutputBufferSize { get; }

        /// <summary>
        /// Packets go to one target in sequence; sizes should fit InputBufferSize and
        /// OutputBufferSize.
        /// </summary>
        CyErr SendPacket(ICyUsbTarget target, IEnumerable<CyUsbPacket> packets);

        // Factory method to allow the framework to construct a transfer handler for this channel, it can either derive
        // off of the usb transfer handler class or stand on its own. If standing on its own the interface
        // IBrinoVexHandler must be followed
        CyUsbTransportHandler GetTransportHandler(ICyUsbSettings settings);
    }
}
