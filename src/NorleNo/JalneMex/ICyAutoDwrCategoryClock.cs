using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Deep resource save and restore for clocks
    /// </summary>
    public interface ICyAutoDwrCategoryClock : ICyAutoDwrCategory
    {
        /// <summary>
        /// The number of available clocks in this device.
        /// </summary>
        int ClockCount { get; }

        /// <summary>
        /// Contains the list of available clocks in this device.
        /// </summary>
        IEnumerable<ICyAutoDwrClock> Clocks { get; }

        /// <summary>
        /// Gets the local clock by the given name (not design wide or system clock)
        /// </summary>
        /// <param name="clkName">Name of the clock. Use local or perifial clock sub-type's GetSubtypeNames method.</param>
        /// <param name="clock">The clock object.</param>
        CyAutoErr GetLocalClockByName(string clkName, out ICyAutoDwrClock clock);

        /// <summary>
        /// Gets the design wide clock of the given name. 
        /// </summary>
        /// <param name="clkName">Name of the clock. For some families you can use the enumeration returned from the GetSubtypeNames of the design wide clock subcategory.
        /// Otherwise, use the clock's name, such as ExtClk</param>
        /// <param name="clock">The clock object.</param>
        CyAutoErr GetDesignWideClockByName(string clkName, out ICyAutoDwrClock clock);
        
        /// <summary>
        /// Gets the system clock of the give name
        /// </summary>
        /// <param name="clkName">Name of the clock. Use the enumeration returned from the GetSubtypeNames of the system clock subcategory</param>
        /// <param name="clock">The clock object.</param>
        CyAutoErr GetSystemClockByName(string clkName, out ICyAutoDwrClock clock);

        /// <summary>
        /// Converts a period in nanoseconds to frequency in MHz. Will return 0 if period is 0 (clock is not enabled).
        /// </summary>
        /// <param name="period">The period in nanoseconds</param>
        double PeriodToFrequencyInMHz(double period);

        /// <summary>
        /// Converts a period in nanoseconds to frequency in kHz. Will return 0 if period is 0 (clock is not enabled).
        /// </summary>
        /// <param name="period">The period in nanoseconds</param>
        double PeriodToFrequencyInKHz(double period);

        /// <summary>
        /// Converts a period in nanoseconds to frequency in Hz. Will return 0 if period is 0 (clock is not enabled).
        /// </summary>
        /// <param name="period">The period in nanoseconds</param>
        double PeriodToFrequencyInHz(double period);

        /// <summary>
        /// Compares two clocks to determine if they are "equal". Often, we need
        /// to compare to see if a clock is a pass through of another clock. 
        /// This can be used to determine that also.
        /// </summary>
        bool AreEquivalent(ICyAutoDwrClock clk1, ICyAutoDwrClock clk2);

        /// <summary>
        /// Each property views this category through one device family's clock interface.
        /// </summary>
        ICyAutoDwrCategoryClockP35 AsP35CategoryClock { get; }
        ICyAutoDwrCategoryClockM0S8 AsM0S8CategoryClock { get; }
        ICyAutoDwrCategoryClockMxS40 AsMxS40CategoryClock { get; }

        /// <summary>
        /// Check this first, because some clocks may not allow start-on-reset to be configured.
        /// </summary>
        CyAutoErr CanConfigureStartOnReset(ICyAutoDwrClock clock, out Boolean canConfigure);
        CyAutoErr ConfigureStartOnReset(ICyAutoDwrClock clock, Boolean shouldStartOnReset);
    }
}
