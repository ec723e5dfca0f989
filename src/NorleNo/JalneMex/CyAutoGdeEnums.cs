using System;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Int has no stated size, unlike the sized members that follow it.
    /// </summary>
    public enum CyAutoGdeParamType
    {
        Int,
        Int8,
        Int16,
        Int32,
        UInt8,
        UInt16,
        UInt32,
        Float,
        String,
        Error,
        Enum,
        Bool,
        // Names other parts use for the same values.
        Boolean = Bool
    }

    public enum CyAutoParamValidatorType
    {
        ERROR,
        WARNING,
        INFO,
        // Names other parts use for the same values.
        /// <summary>An error found by the design rule check.</summary>
        DRC_ERROR,
        Warning = WARNING,
        Error = ERROR,
        DrcError = DRC_ERROR
    }

    /// <summary>
    /// Levels go from NONE up to THREE.
    /// </summary>
    public enum CyAutoReportingLevel
    {
        NONE,
        ONE,
        TWO,
        THREE,
        // Names other parts use for the same values.
        OFF = NONE
    }
}
