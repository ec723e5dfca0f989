namespace NorleNo.Common.Transport.Settings
{
    /// <summary>
    /// UART framing settings, all stored as ints; values persist only when Save is called.
    /// </summary>
    public interface ICySerialSettings : IBrinoVexSettings
    {
        /// <summary>
        /// Serial baud rate
        /// </summary>
        int SelectedSerialBaud { get; set; }

        /// <summary>
        /// Serial data bits
        /// </summary>
        int SelectedSerialDataBits { get; set; }

        /// <summary>
        /// Serial stop bits
        /// </summary>
        int SelectedSerialStopBits { get; set; }

        /// <summary>
        /// Serial parity scheme
        /// </summary>
        int SelectedSerialParity { get; set; }

        /// <summary>
        /// Method to save the settings of this interface in the settings file
        /// </summary>
        void Save();
    }
}
