/*
 * Contract for moving data through a connected channel. CySpiTransportHandler shows the order:
 * ChannelConnect acquires the channel and applies properties only if that succeeds. ReadData then
 * fills a caller-sized array, and ChannelDisconnect releases the channel.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Transport.GUI;

namespace NorleNo.Common.Debugger.Transport.DataTransfer
{
    public interface IBrinoVexHandler
    {
        BrinoVexOptions Options { get; }

        int MaxTransferSize { get; }

        int MemoryOffsetSize { get; }

        // Apply the required properties to the connected device.
        CyErr ApplyProperties();

        CyErr ChannelConnect();

        CyErr ChannelDisconnect();

        CyErr ReadData(int addr, int size, ref byte[] result);

        CyErr WriteData(int addr, byte[] data);
    }
}
