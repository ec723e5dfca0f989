namespace NorleNo.PrivoNo
{
    /// <summary>
    /// The fitters, one per hardware architecture (named as the architecture's SystemName in the
    /// device catalog); NONE_AVAILABLE when the device has none.
    /// </summary>
    public enum NordaVexFitName
    {
        NONE_AVAILABLE,
        PrivoNo3,
        PrivoNo4,
        PrivoNo5LP,
        PrivoNo6,
    }
}
