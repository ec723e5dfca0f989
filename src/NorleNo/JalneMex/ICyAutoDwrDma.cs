namespace NorleNo.JalneMex
{
    /// <summary>
    /// Read-only view of one DMA entry in the device settings.
    /// </summary>
    public interface ICyAutoDwrDma
    {
        /// <summary>
        /// Name of the dma entry, e.g. DMA_1
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The priority of the dma entry.
        /// </summary>
        int Priority { get; }

        /// <summary>
        /// Does currently assigned Priority match its Default.
        /// </summary>
        bool IsPriorityDefault { get; }

        /// <summary>
        /// The selected channel value.
        /// </summary>
        int Channel { get; }
    }
}
