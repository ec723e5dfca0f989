using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Deep resource save and restore for DMAs.
    /// </summary>
    public interface ICyAutoDwrCategoryDma : ICyAutoDwrCategory
    {
        /// <summary>
        /// Get all channels.
        /// </summary>
        IEnumerable<ICyAutoDwrDma> DmaEntries { get; }
        /// <summary>
        /// Get the number of DMA channels.
        /// </summary>
        int DmaCount { get; }

        /// <summary>
        /// The minimum priority value that you can expect
        /// </summary>
        int MinimumPriorityValue { get; }
        /// <summary>
        /// The maximum priority value that you can expect
        /// </summary>
        int MaximumPriorityValue { get; }
        /// <summary>
        /// The default priority value that you can expect.
        /// </summary>
        int DefaultPriority { get; }

        /// <summary>
        /// Given the DMA instance name, get the ICyAutoDwrDma object.
        /// </summary>
        CyAutoErr GetDmaByName(string name, out ICyAutoDwrDma dma);
        /// <summary>
        /// Set the priority for the DMA with the given instance name.
        /// </summary>
        CyAutoErr SetPriority(string name, int priority);
        /// <summary>
        /// Set the priority for the DMA with the given instance name to the default priority.
        /// </summary>
        CyAutoErr SetPriorityToDefault(string name);
    }
}
