using System.Collections.Generic;
using NorleNo.JalneMex;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// The generic interface for transport mechanisms.
    /// </summary>
    public interface IBrinoVexChannel
    {
        #region Channel methods

        /// <summary>
        /// Name of the specified channel
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The serialized identification of this channel.  If the channel is no longer available
        /// it will return null
        /// </summary>
        string Serialize { get; }

        /// <summary>
        /// Returns if the channel is acquired.
        /// </summary>
        bool IsAcquired { get; }

        /// <summary>
        /// Returns the channel manager object that this channel is attached to
        /// </summary>
        ICyChannelMgr ChannelMgr { get; }

        #region Target methods

        /// <summary>
        /// Returns the number of targets of the specified channel
        /// </summary>
        int NumberOfTargets { get; }
        
        /// <summary>
        /// Returns the list of target devices that can be used on this channel.
        /// </summary>
        IEnumerable<IBrinoVexTarget> Targets { get; }

        #endregion

        #endregion

        #region Capabilities methods

        /// <summary>
        /// Returns the list of transfer types supported by this channel.
        /// </summary>
        IEnumerable<CyAutoDbgProtocol> SupportedTransferTypes { get; }

        /// <summary>
        /// Set or get the visual identify property of the specified channel
        /// </summary>
        bool VisualIdentify { get; set; }
        
        /// <summary>
        /// Requests the operating frequency of the transport layer.
        /// </summary>
        double OperatingFrequency { get; }

        /// <summary>
        /// Gets the powered state of the target interface.
        /// </summary>
        BrinoVexPowered TargetInterfacePowered { get; }

        /// <summary>
        /// Gets whether or not this channel is streaming-based.  Streaming-based
        /// channel return bytes as the arrive over a transferring medium like
        /// USB/BLE/UART and have no regard for packet boundaries.
        /// </summary>
        bool IsStreamingBased { get; }

        #endregion

        /// <summary>
        /// Sets the current target interface.
        /// </summary>
        /// <param name="protocol">The active protocol</param>
        /// <returns>Returns failure if the transport is unable to select the desired protocol.</returns>
        CyErr SetActiveTransferType(CyAutoDbgProtocol protocol);

        /// <summary>
        /// Returns a string with information about the state of the transport channel
        /// </summary>
        /// <param name="justVersion">Does the user want version info back only.  True just gets version info</param>
        /// <returns>Returns a nicely formatted version string about the transport device</returns>
        string GetStatusReport(bool justVersion);

        /// <summary>
        /// Displays a dialog box allowing the user to configure the device on this channel
        /// </summary>
        /// <returns>Returns success if the user configures the dialog successfully and failure otherwise</returns>
        bool ConfigureProperties();

        /// <summary>
        /// Applies setting to channel.
        /// </summary>
        CyErr ApplyAllProperties();

        /// <summary>
        /// Sets a property of the transport interface, channel/acquire
        /// </summary>
        /// <param name="prop">The case sensitive name of a configurable property</param>
        /// <param name="value">The desired value of the property</param>
        /// <returns>Returns a failure if the property could not be changed</returns>
        bool SetProperty(string prop, int value);
        
        /// <summary>
        /// Scans the master list of channels of the specified channel to find any new
        /// target devices that the transport may have exposed.  If the scan is not
        /// a detailed scan, it will only return device that are auto-enumerable
        /// </summary>
        /// <param name="detailedSearch">If true, a search for all possible devices will be peformed.
        /// If false, a search for devices that enumerate without a channel will be perfomed.</param>
        /// <param name="changed">True if the search results changed.</param>
        /// <returns>Returns the cyresult of the enumeration</returns>
        CyErr EnumerateDevices(bool detailedSearch, out bool changed);

        /// <summary>
        /// Open the given port for communication
        /// </summary>
        CyErr PortAcquire(CyPortAcquireData portAcquireData);

        /// <summary>
        /// Due to the way some transport channels are implemented, we don't know if a device
        /// is still a candidate for a channel unless we actually try to acquire the target.
        /// This method allows SBL to perform the required acquire steps in buildDevices_ in
        /// CyChannelMgr.  It's also used when a user attempts to acquire a target.
        /// </summary>
        void TryUpdateUnknownTargets();

        /// <summary>
        /// Acquires a the current channel packet for uniquely targeting packets
        /// </summary>
        /// <returns>CyResult indicating the success or failure of the operation</returns>
        CyErr AcquireChannel();

        /// <summary>
        /// Acquires a target that has been attached to a particular channel
        /// </summary>
        /// <param name="target">The target to acquire.</param>
        /// <returns>CyResult indicating the success or failure of the operation</returns>
        CyErr Acquire(ICyUsableTarget target);

        /// <summary>
        /// Releases a the current channel packet for uniquely targeting packets
        /// </summary>
        /// <returns>CyResult indicating the success or failure of the operation</returns>
        CyErr UnacquireChannel();

        /// <summary>
        /// Releases a target that has been attached to a particular channel
        /// </summary>
        /// <param name="target">The target to release.</param>
        /// <returns>CyResult indicating the success or failure of the operation</returns>
        CyErr Unacquire(ICyUsableTarget target);

        /// <summary>
        /// Checks to see if a transport you are look for is currently "switched into" this channel.
        /// Transport handlers, which call this method, should use this method only as a test
        /// and not attempt to change the currently active transport.  Transport handlers, are
        /// very specific to the target device connected to the chip.
        /// </summary>
        /// <typeparam name="T">The type of the transport handler requested</typeparam>
        /// <returns>Returns true if current transport is equal to the transport requested.  False otherwise.</returns>
        bool IsTransportActive<T>() where T : IBrinoVexChannel;

        /// <summary>
        /// Resets the device. Most applications should use CyProgrammer.Reset instead.
        /// 
        /// This still exists for OpenOCD which, after erasing the PrivoNo, will flag it
        /// as "protected" which stops us from acquiring the device.
        /// </summary>
        /// <returns>Returns a CyResult indicating the success or failure</returns>
        CyErr ResetDevices();

        /// <summary>
        /// Method to create a new programmer. If there are no compatible targets, that
        /// will only result in an error in Start() and it allows for the UI to
        /// wait for targets to show up.
        /// </summary>
        ICyProgrammer CreateProgrammer();
    }
}
