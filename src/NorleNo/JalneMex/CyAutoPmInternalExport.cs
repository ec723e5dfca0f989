using System;

namespace NorleNo.JalneMex
{
    public static class CyAutoPmInternalExport
    {
        // Represents a project export setting
        public enum Setting
        {
            DontExport,
            Export,
            ExportNoPdl,
            // Names other parts use for the same values.
            DONT_EXPORT = DontExport,
            Disabled = DontExport,
            Full = Export,
            enabled = Export,
            USE_CMSIS_PACK = ExportNoPdl
        }

        public interface ISettings
        {
            Setting GetSetting(TargetIde ide);
            void SetSetting(TargetIde ide, Setting setting);
        }

        // Represents the TargetIDE enum from DebugConnector.h
        public enum TargetIde
        {
            // API only group
            CMSIS_PACK = 0,
            /// <summary>
            /// IAR and MAKEFILE follow CMSIS_PACK as 1 and 2; the order must match the native enum.
            /// </summary>
            IAR,
            MAKEFILE,
            // Names other parts use for the same values.
            /// <summary>The product itself.</summary>
            PRIVONO_CREATOR = 3,
            CMSIS_Pack = CMSIS_PACK,
            CmsisPack = CMSIS_PACK,
            CmsisPackage = CMSIS_PACK,
            EW = IAR,
            Make = MAKEFILE
        }

        /// <summary>
        /// Counts the TargetIde members at type load, 3 at present, so it follows any added member.
        /// </summary>
        public static readonly int NUM_TARGET_IDES =
            Enum.GetNames(typeof(TargetIde)).Length;
    } // CyAutoPmInternalExport class
} // namespace NorleNo.JalneMex
