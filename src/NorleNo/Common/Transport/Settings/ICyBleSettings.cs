namespace NorleNo.Common.Transport.Settings
{
    /// <summary>
    /// Holds BLE pairing choices for a channel. Changes persist only after Save is called.
    /// </summary>
    public interface ICyBleSettings : IBrinoVexSettings
    {
        /// <summary>
        /// Serialized string of the device for which we want to initiate pairing
        /// </summary>
        string SelectedBlePairingDevice { get; set; }

        /// <summary>
        /// The security level required to whitelist per chapter 3.H.1.2.2 of 4.0 spec
        /// </summary>
        CyLocalDeviceSecurityLevel SelectedBleSecurityLevel { get; set; }
        /// <summary>
        /// The IO capabilities
        /// </summary>
        CyDeviceIoCapability SelectedBleIoCapabilities { get; set; }
        /// <summary>
        /// Local device pass key used for connections when we force devices in to pairing mode
        /// </summary>
        uint SelectedBlePasskey { get; set; }
        /// <summary>
        /// Method to save the settings of this interface in the settings file
        /// </summary>
        void Save();
    }
}
