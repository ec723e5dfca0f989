using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Transport
{
    public interface IBrinoVexChannel
    {
        // Name (Description) of this channel
        string Name { get; }

        /// <summary>
        /// Format channel:target, or channel-handle:target for multi-handle channels.
        /// </summary>
        string Serialize { get; }

        bool IsAcquired { get; }

        ICyChannelMgr ChannelMgr { get; }

        IEnumerable<IBrinoVexTarget> Targets { get; }

        ICyProgrammer Programmer { get; }

        IEnumerable<Type> SupportedTransferTypes { get; }

        bool VisualIdentify { get; set; }

        double OperatingFrequency { get; }

        BrinoVexPowered TargetInterfacePowered { get; }

        string GetStatusReport(bool justVersion);

        bool ConfigureProperties();

        bool ApplyAllProperties();

        /// <summary>
        /// Sets a property of this channel
        /// </summary>
        /// <remarks>
        /// Deciding how to pass values around here is pretty annoying. I've decided to match the WIN32 API
        /// </remarks>
        bool SetProperty(string prop, int value);

        bool EnumerateDevices();

        /// <summary>
        /// Sends predefined SIE commands to the specified part
        /// </summary>
        /// <param name="portAcquireData">Data to use to acquire the port</param>
        /// <returns>CyErr.OK, if acquired successfully, PORT_ACQUIRE_FAILED otherwise</returns>
        CyErr PortAcquire(CyPortAcquireData portAcquireData);

        void TryUpdateUnknownTargets();

        CyErr AcquireChannel();

        CyErr UnacquireChannel();

        /// <summary>
        /// Pair each successful Acquire with Unacquire on the same target; the handlers do this in
        /// ChannelConnect and ChannelDisconnect.
        /// </summary>
        CyErr Acquire(ICyUsableTarget target);

        CyErr Unacquire(ICyUsableTarget target);

        /// <summary>
        /// T selects which channel interface to test.
        /// </summary>
        bool IsTransportActive<T>() where T : IBrinoVexChannel;

        CyErr ResetDevices();
    }
}
