namespace NorleNo.Common.Debugger.Transport.Settings
{
    /// <summary>
    /// Each Selected value is an index into a list of choices, not the voltage, speed or address
    /// itself. Save persists them.
    /// </summary>
    public interface ICyI2cSettings
    {
        /// <summary>
        /// Gets the index of the I2C voltage when a default target is created.
        /// </summary>
        int SelectedI2cVoltage { get; set; }

        /// <summary>
        /// Gets the index of the I2C speed when a default target is created.
        /// </summary>
        int SelectedI2cSpeed { get; set; }

        /// <summary>
        /// Gets the index of the I2C slave address when a default target is created.
        /// </summary>
        int SelectedI2cAddress { get; set; }

        /// <summary>
        /// Gets the index of the I2C memory offset size when a default target is created.
        /// </summary>
        int SelectedI2cMemoryOffsetSize { get; set; }

        void Save();
    }
}
