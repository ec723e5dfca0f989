namespace NorleNo.Common.Transport.Settings
{
    /// <summary>
    /// Settings of one transfer protocol. A port picks the protocol's own settings interface from
    /// it (see CyPort.CreateTransportHandler).
    /// </summary>
    public interface IBrinoVexSettings
    {
    }

    /// <summary>
    /// USB ports take no settings; the interface only selects the USB handler.
    /// </summary>
    public interface ICyUsbSettings : IBrinoVexSettings
    {
    }
}
