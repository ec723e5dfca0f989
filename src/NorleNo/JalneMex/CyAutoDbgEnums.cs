/*
 * Enumerations for memory display style and element width, transport protocol, radix, run state,
 * switch-breakpoint trigger and watchpoint access kind. Most of these types add alias members that
 * reuse a primary member's value. Parsing any alias gives back that primary value. Converting such
 * a value to text may print any of the names that share it.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Only four distinct values exist (0 to 3). Signed has four names, so ToString on a signed
    /// style may return Int, Decimal2C, SignedDecimal or Signed.
    /// </summary>
    public enum CyAutoDbgMemoryDataStyle
    {
        Hex,
        Octal,
        Signed,
        Unsigned,
        // Names other parts use for the same values.
        Hexadecimal = Hex,
        Decimal2C = Signed,
        SignedDecimal = Signed,
        Int = Signed,
        DecimalUnsigned = Unsigned,
        UnsignedDecimal = Unsigned,
        UInt = Unsigned
    }

    /// <summary>
    /// The primary integer members carry their width in bytes, so Integer4 equals FourByteInteger.
    /// Eight, Sixteen and ThirtyTwo give the same widths in bits. There is no bit-count alias for
    /// Integer8.
    /// </summary>
    public enum CyAutoDbgMemoryDataView
    {
        Integer1,
        Integer2,
        Integer4,
        Integer8,
        Float32,
        Float64,
        // Names other parts use for the same values.
        Byte = Integer1,
        Short = Integer2,
        Integer = Integer4,
        Long = Integer8,
        Float = Float32,
        Double = Float64,
        OneByteInteger = Integer1,
        TwoByteInteger = Integer2,
        FourByteInteger = Integer4,
        EightByteInteger = Integer8,
        Eight = Integer1,
        Sixteen = Integer2,
        ThirtyTwo = Integer4
    }

    /// <summary>
    /// This enum has no aliases, and its values are 0 to 8 in declaration order, so inserting or
    /// reordering members changes every later number.
    /// </summary>
    public enum CyAutoDbgProtocol
    {
        JTAG,
        I2C,
        SWD,
        SWV,
        ISSP,
        SPI,
        USB,
        UART,
        BLE
    }

    /// <summary>
    /// Each base member's value equals the base itself, for example HEX is 16 and BINARY is 2. NONE
    /// (0) and VHEX (17) are not bases, and the attribute marks the values as plain numbers rather
    /// than bit flags.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
    public enum CyAutoDbgRadix
    {
        NONE = 0,
        BINARY = 2,
        OCTAL = 8,
        DECIMAL = 10,
        HEX = 16,
        // Names other parts use for the same values.
        BIN = BINARY,
        OCT = OCTAL,
        DEC = DECIMAL,
        HEXADECIMAL = HEX,
        RADIX_HEXADECIMAL = HEX,
        /// <summary>Hexadecimal with the natural-format value beside it.</summary>
        VHEX = 17
    }

    /// <summary>
    /// There are five primary states, numbered 0 to 4. BEING_DEBUGGED is an explicit 5, which makes
    /// it a sixth distinct value and not an alias. Every other name collapses onto the five, so
    /// READY equals NoSession, and Target_RunState_Inferior_Bus_Error equals TargetStopped; a bus
    /// error therefore cannot be told apart from a halt by its value.
    /// </summary>
    public enum CyAutoDbgRunState
    {
        NoBackend,
        NoSession,
        SessionStarted,
        TargetRunning,
        TargetStopped,
        // Names other parts use for the same values.
        /// <summary>A session is starting to debug the target; its run state is not known yet.</summary>
        BEING_DEBUGGED = 5,
        NOT_READY = NoBackend,
        CY_AUTO_DBG_RUNSTATE_NONE = NoBackend,
        eCyAuto_Dbg_RunState_Off = NoBackend,
        Invalid = NoBackend,
        Unavailable = NoBackend,
        CyPowerOffDbg = NoBackend,
        NO_SESSION = NoSession,
        NOTLOADED = NoSession,
        READY = NoSession,
        CY_AUTO_DBG_RUNSTATE_NOTCONNECTED = NoSession,
        CyStopDbg = NoSession,
        SESSION = SessionStarted,
        LOADED = SessionStarted,
        CY_AUTO_DBG_RUNSTATE_STARTING = SessionStarted,
        eCyAuto_Dbg_RunState_Starting = SessionStarted,
        RUNNING = TargetRunning,
        C_STAT_RUNNING = TargetRunning,
        CY_AUTO_DBG_RUNSTATE_RUNNING = TargetRunning,
        eCyAuto_Dbg_RunState_Running = TargetRunning,
        CyRunDbg = TargetRunning,
        HALTED = TargetStopped,
        Stopped = TargetStopped,
        STOPPED = TargetStopped,
        C_STAT_STOPPED = TargetStopped,
        EN_DBG_STOPPED = TargetStopped,
        PAUSED = TargetStopped,
        CyHaltDbg = TargetStopped,
        MCU_STOP = TargetStopped,
        eCyAuto_Dbg_RunState_Halted = TargetStopped,
        Target_RunState_Inferior_Bus_Error = TargetStopped
    }

    /// <summary>
    /// The default value 0 is ON_CHANGED.
    /// </summary>
    public enum CyAutoDbgSwitchBreakOnState
    {
        ON_CHANGED,
        ON_CLOSED,
        ON_OPEN
    }

    /// <summary>
    /// Only three distinct values exist, and each of the nine extra names maps onto READ, WRITE or
    /// ACCESS.
    /// </summary>
    public enum CyAutoDbgWatchType
    {
        READ,
        WRITE,
        ACCESS,
        // Names other parts use for the same values.
        Read = READ,
        CyReadWatchpoint = READ,
        Write = WRITE,
        CyWriteWatchpoint = WRITE,
        ReadOrWrite = ACCESS,
        ReadWrite = ACCESS,
        READ_WRITE = ACCESS,
        READ_AND_WRITE = ACCESS,
        CyAccessWatchpoint = ACCESS
    }
}
