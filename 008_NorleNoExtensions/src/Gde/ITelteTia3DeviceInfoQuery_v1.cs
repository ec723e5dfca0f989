namespace NorleNo.Extensions.Gde
{
    /// <summary>
    /// NA is used where the setting does not apply.
    /// </summary>
    public enum CyArefCurrent_v1
    {
        HIGH,
        LOW,
        NA,
    }

    public enum CyCompDevTermDir
    {
        INPUT,
        OUTPUT,
        INOUT,
        NEVER,
    }

    public enum CyCompDevTermType
    {
        ANALOG,
        DIGITAL,
        SOFTWARE,
        UNDEFINED,
        ANNOTATION,
    }

    /// <summary>
    /// NONE means no external reference is used.
    /// </summary>
    public enum CySarExtVrefType_v1
    {
        DEDICATED,
        GPIO,
        NONE,
    }
}
