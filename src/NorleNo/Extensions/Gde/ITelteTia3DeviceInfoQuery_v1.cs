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

    /// <summary>
    /// CapInput (a capacitive-sense or analog-mux connection) is ANALOG and Bidir is DIGITAL.
    /// </summary>
    public enum CyCompDevTermType
    {
        ANALOG,
        DIGITAL,
        SOFTWARE,
        UNDEFINED,
        ANNOTATION,
        CapInput = ANALOG,
        Bidir = DIGITAL,
    }

    /// <summary>
    /// NONE means no external reference is used. Dedicated, Shared (a GPIO pin) and None name the
    /// same three values.
    /// </summary>
    public enum CySarExtVrefType_v1
    {
        DEDICATED,
        GPIO,
        NONE,
        Dedicated = DEDICATED,
        Shared = GPIO,
        None = NONE,
    }

    /// <summary>
    /// Device facts of the PrivoNo 3 family; it has none beyond those the device query gives.
    /// </summary>
    public interface ITelteTia3DeviceInfoQuery_v1
    {
    }

    /// <summary>
    /// Device facts of the PrivoNo 5 family; it has none beyond those the device query gives.
    /// </summary>
    public interface ITelteTia5DeviceInfoQuery_v1
    {
    }
}
