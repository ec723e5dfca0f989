using NorleNo.Common.Debugger.Cache;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    /// <summary>
    /// size of data transfer
    /// </summary>
    public enum CyDataTransferSize
    {
        /// <summary>
        /// 8 bit data
        /// </summary>
        BIT8,
        /// <summary>
        /// 16 bit data
        /// </summary>
        BIT16,
        /// <summary>
        /// 32 bit data
        /// </summary>
        BIT32,

        // Names the ARM target uses for the same sizes.
        TRANSFER_8_BIT = BIT8,
        TRANSFER_16_BIT = BIT16,
        TRANSFER_32_BIT = BIT32,
        WORD = BIT32
    }

    /// <summary>
    /// Device/processor debug states
    /// </summary>
    public enum CyDeviceState
    {
        /// <summary>
        /// Running
        /// </summary>
        RUN, 
        /// <summary>
        /// Halted
        /// </summary>
        HALT, 
        /// <summary>
        /// Stepping (can be considered stopped)
        /// </summary>
        STEP,

        // Other names the targets and the stub use for the same states.
        Run = RUN,
        Running = RUN,
        RUNNING = RUN,
        HISTORY_NONE = RUN,
        Halt = HALT,
        Halted = HALT,
        HALTED = HALT,
        StepInto = STEP,
        Stepped = STEP,
        SINGLE_STEP = STEP
    }


    /// <summary>
    /// reason the processor halted for debugger to analyze targets
    /// </summary>
    public enum CyHaltReason
    {
        /// <summary>
        /// Breakpoint hit
        /// </summary>
        BREAKPOINT, 
        /// <summary>
        /// Watchpoint read hit.
        /// </summary>
        WPT_READ, 
        /// <summary>
        /// Watchpoint register write hit
        /// </summary>
        WPT_WRITE, 
        /// <summary>
        /// Watchpoint register read/write hit.
        /// </summary>
        WPT_ACCESS, 
        /// <summary>
        /// No target is halted (Hardware Debugger tried to figure it out)
        /// </summary>
        INVALID,

        // A breakpoint unit comparator matched (BREAKPOINT is an address breakpoint).
        HARDWARE_BREAK_POINT,

        // Other names the targets and the stub use for the same reasons: a core halted with no
        // watchpoint behind it stopped at a hardware breakpoint (or on request).
        Manual = HARDWARE_BREAK_POINT,
        ADDRESS_BREAK_POINT = BREAKPOINT,
        READ_WATCH_POINT = WPT_READ,
        ReadWatchpoint = WPT_READ,
        WRITE_WATCH_POINT = WPT_WRITE,
        Watchpoint = WPT_WRITE,
        ACCESS_WATCH_POINT = WPT_ACCESS,
        AccessWatchpoint = WPT_ACCESS,
        Unknown = INVALID
    }

    /// <summary>
    /// Run till reset, main or first breakpoint
    /// </summary>
    public enum CyRunDebugTill
    {
        /// <summary>
        /// Until the reset vector
        /// </summary>
        RESET_VECTOR, 

        /// <summary>
        /// Until main
        /// </summary>
        MAIN, 

        /// <summary>
        /// Until first break point
        /// </summary>
        FIRST_BREAKPOINT,

        // Names the GDB backend uses for the same choices.
        PowerOnReset = RESET_VECTOR,
        MainStart = MAIN,
        Run = FIRST_BREAKPOINT
    }

    /// <summary>
    /// Used when target execution manager halts  If
    /// no breakpoint is found, backend passes along null on
    /// the event args
    /// </summary>
    /// <param name="bpt">break passed for hit point</param>
    public delegate void CyTargetStopped(CyReturnedBreakPoint bpt);

    /// <summary>
    /// Session listener to be used to extend the health of the debugger session
    /// </summary>
    /// <param name="message">banner message shown to the user </param>
    /// <param name="logDetails">details placed in the log header</param>
    public delegate void CySessionError(string message, string logDetails);

    /// <summary>
    /// Session listener to be used to extend the health of the debugger session - 
    /// </summary>
    public delegate void CySessionTerminated();
}
