namespace NorleNo.Common.Transport.Settings
{
    /// <summary>
    /// I2C address and offset size, where the offset size is given in bytes; nothing persists until
    /// Save is called.
    /// </summary>
    public interface ICyI2cSettings : IBrinoVexSettings
    {
        /// <summary>
        /// I2C peripheral address
        /// </summary>
        int SelectedI2cAddress { get; set; }

        /// <summary>
        /// I2C memory offset size in bytes
        /// </summary>
        int SelectedI2cMemoryOffsetSize { get; set; }

        /// <summary>
        /// Method to save the settings of this interface in the settings file
        /// </summary>
        void Save();
    }
}
