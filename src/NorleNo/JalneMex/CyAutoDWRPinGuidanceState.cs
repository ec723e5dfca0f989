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
        DesignContrained,
        // Names other parts use for the same values.
        INVALID = Fallback,
        VALID = Valid,
        NOT_RECOMMENDED = NotRecommended,
        SI_CONSTRAINED = SiliconContrained,
        DESIGN_CONSTRAINED = DesignContrained
    }
}
