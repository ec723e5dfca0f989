namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Bit order for data words: MSB shifts the most significant bit first, LSB the least
    /// significant bit first.
    /// </summary>
    public enum CyDataEncoding
    {
        MSB = 0,
        LSB = 1
    }
}
