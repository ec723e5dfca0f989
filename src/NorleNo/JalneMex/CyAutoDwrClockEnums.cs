using System;

namespace NorleNo.JalneMex
{
    public enum CyAutoDwrClockAccuracyUnit
    {
        Pct,
        PPM,
        // Names other parts use for the same values.
        Percent = Pct,
        PartsPerMillion = PPM
    }

    public enum CyAutoDwrClockDeriveType
    {
        AUTO,
        SYSTEM,
        NAMED_DIVIDER,
        NAMED_FREQ,
        NONE,
        // Names other parts use for the same values.
        Divider = NAMED_DIVIDER,
        /// <summary>Derived from a bus clock.</summary>
        Bus = 5,
        /// <summary>Driven from outside the device.</summary>
        External = 6,
        /// <summary>An oscillator.</summary>
        Oscillator = 7,
        /// <summary>An oscillator with adjustable trim.</summary>
        AdvOscillator = 8
    }

    /// <summary>
    /// A flags enum, so domains combine with bitwise OR, for example DIGITAL | ANALOG is 3.
    /// </summary>
    [Flags]
    public enum CyAutoDwrClockDomains
    {
        NONE = 0,
        DIGITAL = 1,
        ANALOG = 2,
        FIXED_FUNCTION = 4,
        /// <summary>
        /// UNKNOWN is its own bit, so it can be set together with real domains.
        /// </summary>
        UNKNOWN = 8,
        // Names other parts use for the same values.
        None = NONE,
        Digital = DIGITAL,
        Analog = ANALOG,
        PHub = FIXED_FUNCTION,
        /// <summary>The special I/O domain.</summary>
        Sio = 16
    }

    public enum CyAutoDwrClockFrequencyUnit
    {
        Hz,
        KHz,
        MHz,
        // Names other parts use for the same values.
        Khz = KHz,
        Mhz = MHz
    }

    public enum CyAutoDwrClockMxS40FllOutputMode
    {
        /// <summary>
        /// The explicit values skip 1, so these cannot be treated as a sequential index.
        /// </summary>
        AUTO = 0,
        INPUT = 2,
        OUTPUT = 3
    }

    public enum CyAutoDwrClockMxS40ImoTrim
    {
        NONE,
        USB
    }

    /// <summary>
    /// DIGSIG1 through DIGSIG16 are numbered from one, while GetDigSig takes an integer index.
    /// </summary>
    public enum CyAutoDwrClockMxS40Source
    {
        IMO,
        ECO,
        EXTCLK,
        ALTHF,
        ILO,
        PILO,
        WCO,
        ALTLF,
        DIGSIG1,
        DIGSIG2,
        DIGSIG3,
        DIGSIG4,
        DIGSIG5,
        DIGSIG6,
        DIGSIG7,
        DIGSIG8,
        DIGSIG9,
        DIGSIG10,
        DIGSIG11,
        DIGSIG12,
        DIGSIG13,
        DIGSIG14,
        DIGSIG15,
        DIGSIG16
    }

    /// <summary>
    /// Shows where a clock is defined: system, design-wide, local or source.
    /// </summary>
    public enum CyAutoDwrClockScope
    {
        SYSTEM,
        DESIGNWIDE,
        LOCAL,
        SOURCE,
        UNKNOWN,
        // Names other parts use for the same values.
        System = SYSTEM,
        Dwc = DESIGNWIDE,
        Local = LOCAL,
        Bus = SOURCE,
        Oscillator = SOURCE
    }

    /// <summary>
    /// Tells the PLL solver whether to favour low power or low jitter.
    /// </summary>
    public enum CyAutoPLLSolverOptimization
    {
        MIN_POWER,
        MIN_JITTER
    }
}
