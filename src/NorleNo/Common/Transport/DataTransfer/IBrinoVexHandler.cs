using System;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.GUI;

namespace NorleNo.Common.Transport.DataTransfer
{
    /// <summary>
    /// The generic interface for transport mechanisms.
    /// </summary>
    public interface IBrinoVexHandler
    {
        /// <summary>
        /// Configurable transport parameters.
        /// </summary>
        BrinoVexOptions Options { get; }

        /// <summary>
        /// Gets the maximum amount of data that can be transferred.
        /// </summary>
        int MaxTransferSize { get; }

        /// <summary>
        /// Increasing size of the memory offset value in bytes, for example
        /// if the memory offset is of 2-byte length, the value will be 2.
        /// </summary>
        /// <remarks>Units of number of bytes represented by the memory offset</remarks>
        int MemoryOffsetSize { get; }
        
        /// <summary>
        /// Sets a transport channel parameter
        /// </summary>
        /// <param name="protocol">The name of the communication protocol the parameter belongs to.</param>
        /// <param name="setting">The name of the parameter to set.</param>
        /// <param name="value">The value of the parameter to set.</param>
        /// <returns>Returns success if the setting and value are valid.</returns>
        CyErr SetParameter(string protocol, string setting, string value); 

        /// <summary>
        /// Applies all currently set properties to the device.
        /// </summary>
        /// <returns>Returns success if the properties are successfully applied.</returns>
        CyErr ApplyProperties();

        /// <summary>
        /// Connects to the device.
        /// </summary>
        /// <returns>Returns success if the handler successfully connects.</returns>
        CyErr ChannelConnect();

        /// <summary>
        /// Disconnects the device.  This may or may not terminate the transport connection (i.e. USB) with the device.
        /// </summary>
        /// <returns>Returns success if the handler successfully disconnects.</returns>
        CyErr ChannelDisconnect();

        /// <summary>
        /// Reads data from the transport channel
        /// </summary>
        /// <param name="addr">The base address of the read</param>
        /// <param name="size">The amount of data to transfer</param>
        /// <param name="result">Out param to hold read data</param>
        /// <returns>Returns success if the read works, and the read data</returns>
        CyErr ReadData(int addr, int size, ref byte [] result);

        /// <summary>
        /// Writes data to the transport channel
        /// </summary>
        /// <param name="addr">The base address of the write</param>
        /// <param name="data">The data to write</param>
        /// <returns>Returns success if the write works</returns>
        CyErr WriteData(int addr, byte [] data);

        /// <summary>
        /// A string with the summary information about this transport handler
        /// </summary>
        String SummaryInfo { get; }
    }
}
