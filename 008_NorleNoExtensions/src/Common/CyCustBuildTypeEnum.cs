using System;

namespace NorleNo.Extensions.Common
{
    /// <summary>
    /// Kind of generated file handed to the build. Values are explicit because they are stored and
    /// compared as numbers, so existing numbers must never be reused or renumbered; add new kinds
    /// at the end.
    /// </summary>
    public enum CyCustBuildTypeEnum
    {
        NONE = 0,
        GNU_ARM_ASM_FILE = 1,
        KEIL_8051_ASM_FILE = 2,
        REALVIEW_ARM_ASM_FILE = 3,
        C_FILE = 4,
        /// <summary>
        /// Kept with its number so stored values still map to a member; use DP8051_C_FILE for new
        /// code.
        /// </summary>
        [Obsolete("Replaced with DP8051_C_FILE")]
        C_PrivoNo3_8 = 5,
        /// <summary>
        /// Kept with its number so stored values still map to a member; use ARM_C_FILE for new
        /// code.
        /// </summary>
        [Obsolete("Replaced with ARM_C_FILE")]
        C_PrivoNo5_32 = 6,
        DP8051_C_FILE = 7,
        ARM_C_FILE = 8,
        IAR_ASM_FILE = 9,
        /// <summary>
        /// The LIB groups come in DEBUG, RELEASE and BOTH variants per toolchain, matching the
        /// debug or release build configuration, or both.
        /// </summary>
        KEIL_8051_LIB_DEBUG_FILE = 10,
        KEIL_8051_LIB_RELEASE_FILE = 11,
        KEIL_8051_LIB_BOTH_FILE = 12,
        GNU_ARMCM3_LIB_DEBUG_FILE = 13,
        IAR_ARMCM3_LIB_DEBUG_FILE = 14,
        MDK_ARMCM3_LIB_DEBUG_FILE = 15,
        /// <summary>
        /// The obsolete RVDS entries keep their numbers so the grouped order of the other values
        /// stays unchanged.
        /// </summary>
        [Obsolete("RVDS is no longer supported, MDK is the closest replacement")]
        RVDS_ARMCM3_LIB_DEBUG_FILE = 16,
        GNU_ARMCM3_LIB_RELEASE_FILE = 17,
        IAR_ARMCM3_LIB_RELEASE_FILE = 18,
        MDK_ARMCM3_LIB_RELEASE_FILE = 19,
        [Obsolete("RVDS is no longer supported, MDK is the closest replacement")]
        RVDS_ARMCM3_LIB_RELEASE_FILE = 20,
        GNU_ARMCM3_LIB_BOTH_FILE = 21,
        IAR_ARMCM3_LIB_BOTH_FILE = 22,
        MDK_ARMCM3_LIB_BOTH_FILE = 23,
        [Obsolete("RVDS is no longer supported, MDK is the closest replacement")]
        RVDS_ARMCM3_LIB_BOTH_FILE = 24,
        GNU_ARMCM0_LIB_DEBUG_FILE = 25,
        IAR_ARMCM0_LIB_DEBUG_FILE = 26,
        MDK_ARMCM0_LIB_DEBUG_FILE = 27,
        [Obsolete("RVDS is no longer supported, MDK is the closest replacement")]
        RVDS_ARMCM0_LIB_DEBUG_FILE = 28,
        GNU_ARMCM0_LIB_RELEASE_FILE = 29,
        IAR_ARMCM0_LIB_RELEASE_FILE = 30,
        MDK_ARMCM0_LIB_RELEASE_FILE = 31,
        [Obsolete("RVDS is no longer supported, MDK is the closest replacement")]
        RVDS_ARMCM0_LIB_RELEASE_FILE = 32,
        GNU_ARMCM0_LIB_BOTH_FILE = 33,
        IAR_ARMCM0_LIB_BOTH_FILE = 34,
        MDK_ARMCM0_LIB_BOTH_FILE = 35,
        [Obsolete("RVDS is no longer supported, MDK is the closest replacement")]
        RVDS_ARMCM0_LIB_BOTH_FILE = 36,
        /// <summary>
        /// Toolchain order inside each group is GNU, IAR, MDK; groups for newer cores start at 37
        /// and do not include RVDS.
        /// </summary>
        GNU_ARMCM0P_LIB_DEBUG_FILE = 37,
        IAR_ARMCM0P_LIB_DEBUG_FILE = 38,
        MDK_ARMCM0P_LIB_DEBUG_FILE = 39,
        GNU_ARMCM0P_LIB_RELEASE_FILE = 40,
        IAR_ARMCM0P_LIB_RELEASE_FILE = 41,
        MDK_ARMCM0P_LIB_RELEASE_FILE = 42,
        GNU_ARMCM0P_LIB_BOTH_FILE = 43,
        IAR_ARMCM0P_LIB_BOTH_FILE = 44,
        MDK_ARMCM0P_LIB_BOTH_FILE = 45,
        GNU_ARMCM4_LIB_DEBUG_FILE = 46,
        IAR_ARMCM4_LIB_DEBUG_FILE = 47,
        MDK_ARMCM4_LIB_DEBUG_FILE = 48,
        GNU_ARMCM4_LIB_RELEASE_FILE = 49,
        IAR_ARMCM4_LIB_RELEASE_FILE = 50,
        MDK_ARMCM4_LIB_RELEASE_FILE = 51,
        GNU_ARMCM4_LIB_BOTH_FILE = 52,
        IAR_ARMCM4_LIB_BOTH_FILE = 53,
        MDK_ARMCM4_LIB_BOTH_FILE = 54,
        GNU_ARMCM7_LIB_DEBUG_FILE = 55,
        IAR_ARMCM7_LIB_DEBUG_FILE = 56,
        MDK_ARMCM7_LIB_DEBUG_FILE = 57,
        GNU_ARMCM7_LIB_RELEASE_FILE = 58,
        IAR_ARMCM7_LIB_RELEASE_FILE = 59,
        MDK_ARMCM7_LIB_RELEASE_FILE = 60,
        GNU_ARMCM7_LIB_BOTH_FILE = 61,
        IAR_ARMCM7_LIB_BOTH_FILE = 62,
        MDK_ARMCM7_LIB_BOTH_FILE = 63,
        /// <summary>
        /// Linker script entries, one per toolchain and core, start at 64 after the library
        /// entries.
        /// </summary>
        GNU_ARMCM3_LINK_FILE = 64,
        IAR_ARMCM3_LINK_FILE = 65,
        MDK_ARMCM3_LINK_FILE = 66,
        GNU_ARMCM0_LINK_FILE = 67,
        IAR_ARMCM0_LINK_FILE = 68,
        MDK_ARMCM0_LINK_FILE = 69,
        GNU_ARMCM0P_LINK_FILE = 70,
        IAR_ARMCM0P_LINK_FILE = 71,
        MDK_ARMCM0P_LINK_FILE = 72,
        GNU_ARMCM4_LINK_FILE = 73,
        IAR_ARMCM4_LINK_FILE = 74,
        MDK_ARMCM4_LINK_FILE = 75,
        GNU_ARMCM7_LINK_FILE = 76,
        IAR_ARMCM7_LINK_FILE = 77,
        MDK_ARMCM7_LINK_FILE = 78,
    }
}
