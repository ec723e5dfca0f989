namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Error numbers the design database gives its CyErr results.
    /// </summary>
    public static class CyResult
    {
        /// <summary>
        /// A name is already taken (by another instance, terminal or signal).
        /// </summary>
        public const int ERROR_IN_USE = 183;
    }
}
