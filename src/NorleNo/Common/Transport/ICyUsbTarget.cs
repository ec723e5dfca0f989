namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Specifies an interface that should be implemented by any target device that
    /// can be managed by the passed in transport channel
    /// </summary>
    public interface ICyUsbTarget : IBrinoVexTarget
    {
        /// <summary>
        /// USB vendor ID.
        /// </summary>
        ushort VendorID { get; }

        /// <summary>
        /// USB product ID.
        /// </summary>
        ushort ProductID { get; }

        /// <summary>
        /// The device path connecting to this KitProg device.
        /// </summary>
        string DevicePath { get; }        
    }
}
