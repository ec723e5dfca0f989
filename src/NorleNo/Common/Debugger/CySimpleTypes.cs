using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Debugger.Cache;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// reason the debugger stopped
    /// </summary>
    public enum CyBreakReason
    {
        BREAKPOINT_HIT,
        END_STEPPING_RANGE,
        EXITED_NORMALLY,
        FUNCTION_FINISHED,
        LOCATION_REACHED,
        SIGNAL_RECEIVED,
        WATCHPOINT_SCOPE,
        WATCHPOINT_TRIGGERED,
        UNKNOWN,

        // Names the GDB interface gives the same reasons; STEP is any other stop.
        BREAKPOINT = BREAKPOINT_HIT,
        RANGE_STEPPING_FINISHED = END_STEPPING_RANGE,
        FINISHED = EXITED_NORMALLY,
        SET_REACHED = LOCATION_REACHED,
        SIGNAL = SIGNAL_RECEIVED,
        WATCH_SCOPE = WATCHPOINT_SCOPE,
        WATCH = WATCHPOINT_TRIGGERED,
        STEP = UNKNOWN
    }

    /// <summary>
    /// kind of change made to a breakpoint
    /// </summary>
    public enum CyBreakpointChangeType
    {
        CREATED,
        MODIFIED,
        REMOVED
    }

    /// <summary>
    ///  command completion callback
    /// </summary>
    public delegate void CyCommandComplete<Ttag>(CyCompletedCommandStatus<Ttag> status);

    /// <summary>
    ///  command completion callback
    /// </summary>
    public delegate void CyCommandComplete<Tdata, Ttag>(CyCompletedCommandStatus<Tdata, Ttag> status);

    /// <summary>
    /// precedence of indicators; higher values win
    /// </summary>
    public enum CyIndicatorPrecedence
    {
        /// <summary>
        /// The values sit at the top of the int range so these four outrank any other precedence
        /// value. CURRENT_LINE is int.MaxValue and BREAKPOINT is the lowest of the four.
        /// </summary>
        NONE = 0,
        BREAKPOINT = int.MaxValue - 3,
        STACK_ELEMENT = int.MaxValue - 2,
        CURRENT_STACK = int.MaxValue - 1,
        CURRENT_LINE = int.MaxValue,
    }

    /// <summary>
    /// integer size enumeration;
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
    public enum CyIntegerSize
    {
        /// <summary>
        /// The values are bit widths, not byte counts; for example, SHORT is 16, which is 2 bytes.
        /// They look like powers of two but are never combined, which is why CA1027 is suppressed.
        /// </summary>
        INVALID = 0,
        /// <summary>
        /// 8-bit integer
        /// </summary>
        BYTE = 8,
        /// <summary>
        /// 16-bit integer
        /// </summary>
        SHORT = 16,
        /// <summary>
        /// 32-bit integer
        /// </summary>
        INT = 32,
        /// <summary>
        /// 64-bit integer
        /// </summary>
        LONG = 64,
    }

    /// <summary>
    /// validates user input
    /// </summary>
    public interface ICyInputValidator
    {
        /// <summary>
        /// checks an input string
        /// </summary>
        /// <param name="input">input to check</param>
        /// <returns>true if the input is valid</returns>
        bool IsValid(string input);
    }

    /// <summary>
    /// a register display format
    /// </summary>
    public interface ICyRegisterProvider
    {
        /// <summary>
        /// gets the registers
        /// </summary>
        /// <returns>array of CyRegisters</returns>
        CyRegister[] Registers { get; }

        /// <summary>
        /// sets a register
        /// </summary>
        /// <param name="reg">register to set</param>
        /// <param name="data">register value</param>
        /// <param name="errorCb">call back when complete and in case of error</param>
        /// <param name="tag">completion tag</param>
        void SetRegister<T>(CyRegister reg, byte[] data, CyCommandComplete<T> errorCb, T tag);

        /// <summary>
        /// gets a register
        /// </summary>
        /// <param name="reg">register to get</param>
        /// <param name="cb">callback with data</param>
        /// <param name="tag">completion tag</param>
        void GetRegisterData<T>(CyRegister reg, CyCommandComplete<byte[], T> cb, T tag);
    }
}
