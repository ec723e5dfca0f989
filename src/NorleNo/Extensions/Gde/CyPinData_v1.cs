/*
 * Enumerations describing a pin's setup: drive mode, input hysteresis and threshold, power-on
 * state, pin type, SIO role and slew rate. None gives explicit values, so each member's number is
 * its position counted from 0, and inserting a member shifts every one after it.
 */
namespace NorleNo.Extensions.Gde
{
    public enum CyPinDataDriveMode_v1
    {
        StrongDrive,
        OpenDrainDrivesHigh,
        OpenDrainDrivesLow,
        ResistivePullUp,
        ResistivePullDown,
        ReistivePullUpDown,
        HighImpedanceDigital,
        HighImpedanceAnalog,
    }

    /// <summary>
    /// Not a plain flag: Unknown, value 2, is a third answer besides OFF and ON.
    /// </summary>
    public enum CyPinDataInputHysteresis_v1
    {
        OFF,
        ON,
        Unknown,
    }

    public enum CyPinDataInputThreshold_v1
    {
        CMOS,
        CMOSorLVTTL,
        LVTTL,
        Vddio04,
        Vddio05,
        Vref05,
        Vref,
        VrefInternal,
        VrefInternal05,
        CMOS_1PT8,
        Unknown,
    }

    public enum CyPinDataPOR_v1
    {
        Unspecified,
        HiZAnalog,
        PulledUp,
        PulledDown,
    }

    /// <summary>
    /// Values run 0 to 12 in sequence and are not bit flags, so each combination of roles is its
    /// own member and cannot be built by OR-ing others.
    /// </summary>
    public enum CyPinDataPinType_v1
    {
        DigIn,
        DigOut,
        Analog,
        Bidir,
        DigIn_Analog,
        DigOut_DigIn,
        DigOut_OE,
        DigOut_DigIn_OE,
        DigOut_Analog,
        Bidir_Analog,
        DigOut_DigIn_Analog,
        DigOut_OE_Analog,
        DigOut_OE_DigIn_Analog,
    }

    public enum CyPinDataSIOType_v1
    {
        NotSIO,
        SingleSIO,
        FirstInSIOPair,
        SecondInSIOPair,
    }

    public enum CyPinDataSlewRate_v1
    {
        Fast,
        Slow,
        I2CFM,
        I2CHS,
        I2CHS_SLOW,
        I2CHS_FAST,
    }
}
