namespace NorleNo.JalneMex
{
    /// <summary>
    /// Values go from the fallback state up to the constrained states. Keep the member spellings,
    /// because callers refer to them by name.
    /// </summary>
    public enum CyAutoDWRPinGuidanceState
    {
        Fallback,
        Valid,
        NotRecommended,
        SiliconContrained,
        DesignContrained
    }
}
