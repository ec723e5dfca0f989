namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
    /// <summary>
    /// Whether an interrupt can wake the device from deep sleep, as the fitter records it for the
    /// datasheet (NordaVexInterruptInfo.DeepSleepCapable): the vector and the interrupt number
    /// must both be able to.
    /// </summary>
    public enum CyInterruptDSState
    {
        NotCapable = 0,
        VectorOnly = 1,
        Capable = 2
    }
}
