namespace NorleNo.Common.Transport.Settings
{
    /// <summary>
    /// Integer choices read by ApplySpiSettings when a channel connects; Save persists them.
    /// </summary>
    public interface ICySpiSettings : IBrinoVexSettings
    {
        /// <summary>
        /// Gets or sets the selected SPI shift direction.
        /// </summary>
        int SelectedSPIShiftDirection { get; set; }

        /// <summary>
        /// Gets or sets the selected SPI mode.
        /// </summary>
        int SelectedSPIMode { get; set; }

        /// <summary>
        /// Gets or sets the selected SPI frequency.
        /// </summary>
        int SelectedSPIFrequency { get; set; }

        void Save();
    }
}
