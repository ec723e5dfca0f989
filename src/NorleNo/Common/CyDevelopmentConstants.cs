namespace NorleNo.Common
{
    /// <summary>
    /// Check IDs of the project's own code review rules, named in SuppressMessage attributes.
    /// </summary>
    internal static class CyDevelopmentConstants
    {
        /// <summary>Rule 1.5: a method states which exceptions it lets through.</summary>
        public const string CR1P5 = "CR1.5:DocumentThrownExceptions";
    }
}
