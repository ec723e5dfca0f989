using System.Windows;

namespace NorleNo.Toolkit
{
    /// <summary>
    /// Provide a list of available resources.
    /// </summary>
    public static class CyResourceName
    {
        /// <summary>
        /// Valid only for the P4 architecture.
        /// </summary>
        public const string CAPSENSE_P4 = "CSD";
    }   // END CLASS CyResourceName

    public static class CyFunctionName
    {
        /// <summary>
        /// Pin function names of the capacitive sensing resource; each value is a fixed string used
        /// as a name.
        /// </summary>
        public const string CAPSENSE_SENSE = "sense";
        public const string CAPSENSE_SHIELD = "shield";
        public const string CAPSENSE_CMOD = "cmod";
        public const string CAPSENSE_CSH = "csh";
    }   // END CLASS CyFunctionName
}
