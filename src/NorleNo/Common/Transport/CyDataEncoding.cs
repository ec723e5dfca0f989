namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Bit order for data words: MSB shifts the most significant bit first, LSB the least
    /// significant bit first.
    /// </summary>
    public enum CyDataEncoding
    {
        MSB = 0,
        LSB = 1,

        // Byte order names the targets use: most significant first is big endian.
        BigEndian = MSB,
        BE = MSB,
        LittleEndian = LSB,
        Littleendian = LSB,
        LITTLE_ENDIAN = LSB,
        LE = LSB,
        ARRAY_BYTE = LSB
    }
}
