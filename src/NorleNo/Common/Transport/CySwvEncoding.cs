namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Selects how the SWV line is decoded; it is passed to ConfigureSwvSettings.
    /// </summary>
    public enum CySwvEncoding
    {
        /// <summary>
        /// Use manchester encoding for SWV data
        /// </summary>
        MANCHESTER,

        /// <summary>
        /// Use UART NRZI encoding for SWV data
        /// </summary>
        UART_NRZI
    }
}
