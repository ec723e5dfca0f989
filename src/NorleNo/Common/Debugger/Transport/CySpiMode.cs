namespace NorleNo.Common.Debugger.Transport
{
    // Enumerated value for the SPI modes
    public enum CySpiMode
    {
        /// <summary>
        /// Underlying values 0..3 follow declaration order, so keep the order if modes are stored
        /// as integers.
        /// </summary>
        MODE_00,
        MODE_01,
        MODE_10,
        MODE_11
    }
}
