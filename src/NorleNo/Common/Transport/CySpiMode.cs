namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Settings for CPOL and CPHA
    /// </summary>
    public enum CySpiMode
    {
        /// <summary>
        /// The first digit is CPOL and the second is CPHA, so MODE_10 means CPOL 1 and CPHA 0.
        /// </summary>
        MODE_00,
        MODE_01,
        MODE_10,
        MODE_11
    }
}
