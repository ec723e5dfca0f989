namespace NorleNo.Device.FitLib.DesignWideResources.GlobalSignals
{
    /// <summary>How the design uses a global analog location.</summary>
    public enum CyGlobalAnalogLocUsage
    {
        Free,
        Reserved,
        Mux,
        Static,
    }
}
