using System;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.Settings;
using NorleNo.Common.Transport.DataTransfer;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// A BLE channel that can scan, apply pairing and security settings, and send raw L2CAP data.
    /// </summary>
    public interface ICyBleChannel : IBrinoVexChannel
    {
        /// <summary>
        /// Event will be raised by a BLE channel when a notification is received
        /// </summary>
        event EventHandler<CyBleEventPacket> OnNotificationReceived;

        /// <summary>
        /// Event to notify of changes to the device list
        /// </summary>
        event EventHandler OnDeviceListChanged;

        /// <summary>
        /// The negotiated size of L2CAP transfers
        /// </summary>
        int NegotiatedMaxTransferSize { get; }

        /// <summary>
        /// Send a packet of raw data to a BLE transport channel
        /// </summary>
        /// <param name="data">The raw data being sent to the channel</param>
        /// <returns>Returns failure if data could not be sent</returns>
        CyErr SendPacket(byte[] data);

        /// <summary>
        /// This function is used to access a target BLE handler
        /// </summary>
        /// <param name="settings">A view of the settings for this BLE channel</param>
        /// <returns>Returns the transport handler for the BLE channel</returns>
        /// <remarks>This method is intended for objects such as bootloader hosts which need to interact
        /// directly with the BLE channel.</remarks>
        CyBleTransportHandler GetTransportHandler(ICyBleSettings settings);

        /// <summary>
        /// A method to apply BLE settings to this BLE channel, if necessary
        /// </summary>
        /// <param name="settings">A view of the settings for this BLE channel</param>
        /// <returns>CyResult indicating the success or failure of the application.</returns>
        CyErr ApplyBleSettings(ICyBleSettings settings);

        /// <summary>
        /// To initiate the scan procedure
        /// </summary>
        /// <returns>CyResult indicating the success or failure</returns>
        CyErr StartScan();

        /// <summary>
        /// To stop the scan procedure
        /// </summary>
        /// <returns>CyResult indicating the success or failure</returns>
        CyErr StopScan();
    }
}
