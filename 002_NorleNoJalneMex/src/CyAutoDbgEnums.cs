using System.Diagnostics.CodeAnalysis;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Number base or signedness used to show memory values.
    /// </summary>
    public enum CyAutoDbgMemoryDataStyle
    {
        Hex,
        Octal,
        Signed,
        Unsigned
    }

    /// <summary>
    /// The number is the element size in bytes, for example Integer4 is four bytes per entry.
    /// </summary>
    public enum CyAutoDbgMemoryDataView
    {
        Integer1,
        Integer2,
        Integer4,
        Integer8,
        Float32,
        Float64
    }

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
    /// The values are the numeric bases themselves, so the suppressed flags warning does not apply
    /// here.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
    public enum CyAutoDbgRadix
    {
        /// <summary>
        /// NONE is zero, so it must not be used as a base for number conversion.
        /// </summary>
        NONE = 0,
        BINARY = 2,
        OCTAL = 8,
        DECIMAL = 10,
        HEX = 16
    }

    /// <summary>
    /// States move in order from having no backend up to the target being stopped.
    /// </summary>
    public enum CyAutoDbgRunState
    {
        NoBackend,
        NoSession,
        SessionStarted,
        TargetRunning,
        TargetStopped
    }

    /// <summary>
    /// Chooses which switch transition triggers the breakpoint.
    /// </summary>
    public enum CyAutoDbgSwitchBreakOnState
    {
        ON_CHANGED,
        ON_CLOSED,
        ON_OPEN
    }

    public enum CyAutoDbgWatchType
    {
        READ,
        WRITE,
        ACCESS
    }
}
