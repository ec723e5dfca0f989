namespace NorleNo.Common.Transport
{
    /// <summary>
    /// An enumeration used to indicate the power status of a transport channel.
    /// </summary>
    public enum BrinoVexPowered
    {
        /// <summary>
        /// The target device is powered
        /// </summary>
        POWERED,

        /// <summary>
        /// The target device is not powered
        /// </summary>
        UNPOWERED,

        /// <summary>
        /// It is not known if the target device is powered
        /// </summary>
        INDETERMINANT
    }
}
