namespace NorleNo.Common.Debugger.Transport
{
    public interface ICyUsbTarget : IBrinoVexTarget
    {
        /// <summary>
        /// Vendor and product IDs stay fixed; DevicePath can change and must be re-read.
        /// </summary>
        ushort VendorID { get; }

        ushort ProductID { get; }

        string DevicePath { get; }    // The device path may change from time to time, so we need to update it every time.

    }
}
