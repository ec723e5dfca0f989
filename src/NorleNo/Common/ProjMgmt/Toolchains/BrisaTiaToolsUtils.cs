using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    public static class BrisaTiaToolsUtils
    {
        #region Start-up File Names

        /// <summary> Keil start-up file name without file extension. </summary>
        internal const string KeilStartFile = "KeilStart";
        /// <summary> Cortex-M3 start-up file name without file extension. </summary>
        internal const string Cm3StartFile = "Cm3Start";
        /// <summary> Cortex-M0 start-up file name without file extension. </summary>
        internal const string Cm0StartFile = "Cm0Start";
        /// <summary> Cortex-M0+ start-up file name without file extension. </summary>
        internal const string Cm0pStartFile = "Cm0plusStart";

        /// <summary> Keil start-up file name with file extension. </summary>
        internal const string KeilStartFileWithExt = "KeilStart.a51";
        /// <summary> Cortex-M3 start-up file name with file extension. </summary>
        internal const string Cm3StartFileWithExt = "Cm3Start.c";
        /// <summary> Cortex-M0 start-up file name with file extension. </summary>
        internal const string Cm0StartFileWithExt = "Cm0Start.c";
        /// <summary> Cortex-M0+ start-up file name with file extension. </summary>
        internal const string Cm0pStartFileWithExt = "Cm0plusStart.c";
        
        #endregion

        #region Linker Script Names

        // Linker Scripts
        /// <summary> GCC linker script file name for CORTEX-M0 </summary>
        const string Cm0GCCLinkScriptName = "cm0gcc";
        /// <summary> RealView linker script file name for CORTEX-M0 </summary>
        const string Cm0RealViewScatterName = "Cm0RealView";
        /// <summary> IAR linker script file name for CORTEX-M0 </summary>
        const string Cm0IarLinkName = "Cm0Iar";

        /// <summary> GCC linker script file name for CORTEX-M0+ </summary>
        const string Cm0plusGCCLinkScriptName = "cm0plusgcc";
        /// <summary> RealView linker script file name for CORTEX-M0+ </summary>
        const string Cm0plusRealViewScatterName = "Cm0plusRealView";
        /// <summary> IAR linker script file name for CORTEX-M0+ </summary>
        const string Cm0plusIarLinkName = "Cm0plusIar";

        /// <summary> GCC linker script file name for CORTEX-M3 </summary>
        const string Cm3GCCLinkScriptName = "cm3gcc";
        /// <summary> RealView linker script file name for CORTEX-M3 </summary>
        const string Cm3RealViewScatterName = "Cm3RealView";
        /// <summary> IAR linker script file name for CORTEX-M3 </summary>
        const string Cm3IarLinkName = "Cm3Iar";

        /// <summary> GCC linker script file name for CORTEX-M4 </summary>
        const string Cm4GCCLinkScriptName = "cm4gcc";
        /// <summary> RealView linker script file name for CORTEX-M4 </summary>
        const string Cm4RealViewScatterName = "Cm4RealView";
        /// <summary> IAR linker script file name for CORTEX-M4 </summary>
        const string Cm4IarLinkName = "Cm4Iar";
                                                     
        /// <summary> GCC linker script file name for CORTEX-M7 </summary>
        const string Cm7GCCLinkScriptName = "cm7gcc";
        /// <summary> RealView linker script file name for CORTEX-M7 </summary>
        const string Cm7RealViewScatterName = "Cm7RealView";
        /// <summary> IAR linker script file name for CORTEX-M7 </summary>
        const string Cm7IarLinkName = "Cm7Iar";

        /// <summary>
        /// Builds the GCC linker script name from the core prefix, the suffix and ".ld", e.g. M3
        /// with suffix "_dp" gives "cm3gcc_dp.ld". PrivoNo 5 and unlisted cores give an empty string,
        /// which callers must handle.
        /// </summary>
        public static string CyArmGCCLinkScriptName(CyDcProcessorType mcu, string suffix)
        {
            string ending = suffix + ".ld";
            switch (mcu)
            {
                case CyDcProcessorType.CortexM0:
                    return Cm0GCCLinkScriptName + ending;
                case CyDcProcessorType.CortexM0p:
                    return Cm0plusGCCLinkScriptName + ending;
                case CyDcProcessorType.CortexM3:
                    return Cm3GCCLinkScriptName + ending;
                case CyDcProcessorType.CortexM4:
                    return Cm4GCCLinkScriptName + ending;
                case CyDcProcessorType.CortexM7:
                    return Cm7GCCLinkScriptName + ending;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Same scheme with a ".scat" ending, e.g. M0+ with an empty suffix gives
        /// "Cm0plusRealView.scat"; PrivoNo 5 and unknown cores give an empty string.
        /// </summary>
        public static string CyArmRealViewScatterName(CyDcProcessorType mcu, string suffix)
        {
            string ending = suffix + ".scat";
            switch (mcu)
            {
                case CyDcProcessorType.CortexM0:
                    return Cm0RealViewScatterName + ending;
                case CyDcProcessorType.CortexM0p:
                    return Cm0plusRealViewScatterName + ending;
                case CyDcProcessorType.CortexM3:
                    return Cm3RealViewScatterName + ending;
                case CyDcProcessorType.CortexM4:
                    return Cm4RealViewScatterName + ending;
                case CyDcProcessorType.CortexM7:
                    return Cm7RealViewScatterName + ending;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Same scheme with an ".icf" ending, e.g. M4 with suffix "_a" gives "Cm4Iar_a.icf"; PrivoNo 5
        /// and unknown cores give an empty string.
        /// </summary>
        public static string CyArmIarLinkScriptName(CyDcProcessorType mcu, string suffix)
        {
            string ending = suffix + ".icf";
            switch (mcu)
            {
                case CyDcProcessorType.CortexM0:
                    return Cm0IarLinkName + ending;
                case CyDcProcessorType.CortexM0p:
                    return Cm0plusIarLinkName + ending;
                case CyDcProcessorType.CortexM3:
                    return Cm3IarLinkName + ending;
                case CyDcProcessorType.CortexM4:
                    return Cm4IarLinkName + ending;
                case CyDcProcessorType.CortexM7:
                    return Cm7IarLinkName + ending;
                default:
                    return string.Empty;
            }
        }
        #endregion
    }
}
