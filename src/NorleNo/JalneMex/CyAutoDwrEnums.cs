/*
 * Enumerations for resource categories, MFT channel configurations, directive kinds, flash
 * protection levels, lock states and switch states.
 */
namespace NorleNo.JalneMex
{
    public enum CyAutoDwrCategory
    {
        Analog,
        Interrupt,
        DMA,
        Directives,
        Clocks,
        System,
        Pins,
        FlashSecurity,
        EEPROM,
        MFT
    }

    /// <summary>
    /// Values follow declaration order, from FRT_CH0 = 0 up to NZCL = 22.
    /// </summary>
    public enum CyAutoDwrCategoryMftConfig
    {
        FRT_CH0,
        FRT_CH1,
        FRT_CH2,
        OCU_CH0,
        OCU_CH1,
        OCU_CH2,
        OCU_CH3,
        OCU_CH4,
        OCU_CH5,
        ICU_CH0,
        ICU_CH1,
        ICU_CH2,
        ICU_CH3,
        ADCMP_CH0,
        ADCMP_CH1,
        ADCMP_CH2,
        ADCMP_CH3,
        ADCMP_CH4,
        ADCMP_CH5,
        WFG_CH10,
        WFG_CH32,
        WFG_CH54,
        NZCL
    }

    /// <summary>
    /// INVALID is 4, so default(CyAutoDwrDirectiveType) is ForceSignal and not INVALID.
    /// </summary>
    public enum CyAutoDwrDirectiveType
    {
        ForceSignal,
        ForceComponentFixed,
        ForceComponentUDB,
        Group,
        INVALID
    }

    /// <summary>
    /// PROT, DDP and Secure reuse the values 1, 2 and 3.
    /// </summary>
    public enum CyAutoDwrFlashProtectionLevel
    {
        Unprotected,
        ReadProtected,
        DisableExternalWrite,
        DisableInternalWrite,
        // Names other parts use for the same values.
        PROT = ReadProtected,
        DDP = DisableExternalWrite,
        Secure = DisableInternalWrite
    }

    public enum CyAutoLockedState
    {
        NotLocked,
        PartiallyLocked,
        FullyLocked
    }

    /// <summary>
    /// The default value 0 is Unused, not Unknown.
    /// </summary>
    public enum CySwitchState
    {
        Unused,
        Open,
        Closed,
        Unknown,
        DsiControlled
    }
}
