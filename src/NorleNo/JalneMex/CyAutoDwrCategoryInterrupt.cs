/*
 * Reads and edits interrupt settings for each processor. The category returns a per-processor view
 * through an out parameter. That view lists the interrupt entries and changes vector, assignment
 * and priority by name, and each call reports a CyAutoErr status.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoDwrCategoryInterrupt : ICyAutoDwrCategory
    {
        int InterruptCount { get; }

        CyAutoErr GetProcessorInterrupts(string processor, out ICyAutoDwrProcessorInterrupts interrupt);
    }

    public interface ICyAutoDwrProcessorInterrupts : ICyAutoDwrCategory
    {
        IEnumerable<ICyAutoDwrInterrupt> InterruptEntries { get; }
        int MinimumPriorityValue { get; }
        int MaximumPriorityValue { get; }
        int DefaultPriority { get; }

        /// <summary>
        /// Every setter here finds its entry by the same Name string that GetInteruptByName takes.
        /// </summary>
        CyAutoErr GetInteruptByName(string name, out ICyAutoDwrInterrupt interrupt);
        CyAutoErr SetVector(string name, int vector);
        CyAutoErr SetAssigned(string name, bool assigned);

        CyAutoErr SetPriority(string name, int priority);
        CyAutoErr SetPriorityToDefault(string name);
    }

    public interface ICyAutoDwrInterrupt
    {
        bool IsPriorityDefault { get; }
        string Name { get; }
        int Priority { get; }
        int Vector { get; }
        bool Assigned { get; }
    }
}
