/*
 * Lists the custom build types a file can carry as one int-backed enum, under two sets of names
 * over the same values 0 to 78. The first set names a file kind, a toolchain and a core, with
 * library entries in debug, release and both rows and link-file entries after them; some of its
 * members are marked obsolete and name a replacement. The second set, from UNKNOWN on, repeats
 * each value under a numbered name. Because these names are aliases, a switch cannot list two
 * names of one value: C# rejects duplicate case labels.
 */
using System;

namespace NorleNo.Extensions.Common
{
    /// <summary>
    /// Every member carries an explicit value, so moving or inserting lines changes no existing
    /// number, and a value added after 78 leaves all earlier ones as they are.
    /// </summary>
    public enum CyCustBuildTypeEnum
    {
        /// <summary>
        /// Zero is the default of any field of this type that is never set, so an unset build type
        /// reads as NONE, which is also UNKNOWN and CY_CUST_BUILD_TYPE_0.
        /// </summary>
        NONE = 0,
        GNU_ARM_ASM_FILE = 1,
        KEIL_8051_ASM_FILE = 2,
        REALVIEW_ARM_ASM_FILE = 3,
        C_FILE = 4,
        /// <summary>
        /// Obsolete only makes the compiler warn where the name is used; the value 5 still exists,
        /// can still arrive from a cast or comparison, and CY_CUST_BUILD_TYPE_5_SOURCE_C_CUSTOMIZER
        /// names it without the warning.
        /// </summary>
        [Obsolete("Replaced with DP8051_C_FILE")]
        C_PrivoNo3_8 = 5,
        [Obsolete("Replaced with ARM_C_FILE")]
        C_PrivoNo5_32 = 6,
        /// <summary>
        /// The replacements take new numbers, 7 and 8, rather than reusing 5 and 6, so an old value
        /// stays distinguishable from its replacement.
        /// </summary>
        DP8051_C_FILE = 7,
        ARM_C_FILE = 8,
        IAR_ASM_FILE = 9,
        /// <summary>
        /// The 8051 library entries run debug, release, both at 10, 11 and 12.
        /// </summary>
        KEIL_8051_LIB_DEBUG_FILE = 10,
        KEIL_8051_LIB_RELEASE_FILE = 11,
        KEIL_8051_LIB_BOTH_FILE = 12,
        /// <summary>
        /// ARMCM3 and ARMCM0 blocks list four toolchains per row (GNU, IAR, MDK, RVDS) and span 12
        /// values each, so value = block start + 4 × row + toolchain index;
        /// IAR_ARMCM3_LIB_RELEASE_FILE is 13 + 4 × 1 + 1 = 18.
        /// </summary>
        GNU_ARMCM3_LIB_DEBUG_FILE = 13,
        IAR_ARMCM3_LIB_DEBUG_FILE = 14,
        MDK_ARMCM3_LIB_DEBUG_FILE = 15,
        /// <summary>
        /// The RVDS entries keep their slots in the four-wide rows; marking them obsolete leaves
        /// every neighbour's number unchanged.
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
        /// ARMCM0P, ARMCM4 and ARMCM7 rows have three toolchains, no RVDS, so each block spans 9
        /// values: MDK_ARMCM4_LIB_RELEASE_FILE is 46 + 3 × 1 + 2 = 51.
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
        /// Link-file entries come in threes, GNU, IAR, MDK, per core in the order ARMCM3, ARMCM0,
        /// ARMCM0P, ARMCM4, ARMCM7, so value = 64 + 3 × core index + toolchain index;
        /// MDK_ARMCM0P_LINK_FILE is 64 + 3 × 2 + 2 = 72.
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
        /// <summary>
        /// The same values under the numbered names the build type tables use: the number in a
        /// name is its value. UNKNOWN is NONE.
        /// </summary>
        UNKNOWN = NONE,
        /// <summary>
        /// The explicit 0 matters: after UNKNOWN = NONE a member with no value would take the next
        /// number, 1, and every later alias would shift by one.
        /// </summary>
        CY_CUST_BUILD_TYPE_0 = 0,
        /// <summary>
        /// Each numbered name shares its value with the first-set member of the same number, so
        /// CY_CUST_BUILD_TYPE_1_ASM_ARM_8051_PK51 and GNU_ARM_ASM_FILE are both 1; which name
        /// ToString or a debugger shows for such a value is not fixed, so compare and log by
        /// number.
        /// </summary>
        CY_CUST_BUILD_TYPE_1_ASM_ARM_8051_PK51 = 1,
        CY_CUST_BUILD_TYPE_2_ASM_ARM_GCC = 2,
        CY_CUST_BUILD_TYPE_3_ASM_ARM_MDK = 3,
        CY_CUST_BUILD_TYPE_4_SOURCE_C = 4,
        CY_CUST_BUILD_TYPE_5_SOURCE_C_CUSTOMIZER = 5,
        CY_CUST_BUILD_TYPE_6_SOURCE_C_EXTENDED = 6,
        CY_CUST_BUILD_TYPE_7_SOURCE_C_TESTFAWXURE = 7,
        CY_CUST_BUILD_TYPE_8_SOURCE_C_COMP = 8,
        CY_CUST_BUILD_TYPE_9_ASM_ARM_IAR = 9,
        /// <summary>
        /// From 10 to 63 the numbered library names come in threes, plain, DEBUG, RELEASE, and from
        /// 64 to 78 the linker names come in threes GCC, MDK, IAR; the words in the two name sets
        /// group differently, so map between them by number.
        /// </summary>
        CY_CUST_BUILD_TYPE_10_LIB_8051_PK51_MLIB = 10,
        CY_CUST_BUILD_TYPE_11_LIB_8051_PK51_MLIB_DEBUG = 11,
        CY_CUST_BUILD_TYPE_12_LIB_8051_PK51_MLIB_RELEASE = 12,
        CY_CUST_BUILD_TYPE_13_LIB_ARM_GCC = 13,
        CY_CUST_BUILD_TYPE_14_LIB_ARM_GCC_DEBUG = 14,
        CY_CUST_BUILD_TYPE_15_LIB_ARM_GCC_RELEASE = 15,
        CY_CUST_BUILD_TYPE_16_LIB_ARM_MDK = 16,
        CY_CUST_BUILD_TYPE_17_LIB_ARM_MDK_DEBUG = 17,
        CY_CUST_BUILD_TYPE_18_LIB_ARM_MDK_RELEASE = 18,
        CY_CUST_BUILD_TYPE_19_LIB_ARM_IAR = 19,
        CY_CUST_BUILD_TYPE_20_LIB_ARM_IAR_DEBUG = 20,
        CY_CUST_BUILD_TYPE_21_LIB_ARM_IAR_RELEASE = 21,
        CY_CUST_BUILD_TYPE_22_LIB_PRS_IAR = 22,
        CY_CUST_BUILD_TYPE_23_LIB_PRS_IAR_DEBUG = 23,
        CY_CUST_BUILD_TYPE_24_LIB_PRS_IAR_RELEASE = 24,
        CY_CUST_BUILD_TYPE_25_LIB_PRS_MDK = 25,
        CY_CUST_BUILD_TYPE_26_LIB_PRS_MDK_DEBUG = 26,
        CY_CUST_BUILD_TYPE_27_LIB_PRS_MDK_RELEASE = 27,
        CY_CUST_BUILD_TYPE_28_LIB_8051_PK51_MLIB_MDP = 28,
        CY_CUST_BUILD_TYPE_29_LIB_8051_PK51_MLIB_MDP_DEBUG = 29,
        CY_CUST_BUILD_TYPE_30_LIB_8051_PK51_MLIB_MDP_RELEASE = 30,
        CY_CUST_BUILD_TYPE_31_LIB_ARM_GCC_MDP = 31,
        CY_CUST_BUILD_TYPE_32_LIB_ARM_GCC_MDP_DEBUG = 32,
        CY_CUST_BUILD_TYPE_33_LIB_ARM_GCC_MDP_RELEASE = 33,
        CY_CUST_BUILD_TYPE_34_LIB_ARM_MDK_MDP = 34,
        CY_CUST_BUILD_TYPE_35_LIB_ARM_MDK_MDP_DEBUG = 35,
        CY_CUST_BUILD_TYPE_36_LIB_ARM_MDK_MDP_RELEASE = 36,
        CY_CUST_BUILD_TYPE_37_LIB_ARM_IAR_MDP = 37,
        CY_CUST_BUILD_TYPE_38_LIB_ARM_IAR_MDP_DEBUG = 38,
        CY_CUST_BUILD_TYPE_39_LIB_ARM_IAR_MDP_RELEASE = 39,
        CY_CUST_BUILD_TYPE_40_LIB_PRS_IAR_MDP = 40,
        CY_CUST_BUILD_TYPE_41_LIB_PRS_IAR_MDP_DEBUG = 41,
        CY_CUST_BUILD_TYPE_42_LIB_PRS_IAR_MDP_RELEASE = 42,
        CY_CUST_BUILD_TYPE_43_LIB_PRS_MDK_MDP = 43,
        CY_CUST_BUILD_TYPE_44_LIB_PRS_MDK_MDP_DEBUG = 44,
        CY_CUST_BUILD_TYPE_45_LIB_PRS_MDK_MDP_RELEASE = 45,
        CY_CUST_BUILD_TYPE_46_LIB_8051_PK51_MLIB_MD = 46,
        CY_CUST_BUILD_TYPE_47_LIB_8051_PK51_MLIB_MD_DEBUG = 47,
        CY_CUST_BUILD_TYPE_48_LIB_8051_PK51_MLIB_MD_RELEASE = 48,
        CY_CUST_BUILD_TYPE_49_LIB_ARM_GCC_MD = 49,
        CY_CUST_BUILD_TYPE_50_LIB_ARM_GCC_MD_DEBUG = 50,
        CY_CUST_BUILD_TYPE_51_LIB_ARM_GCC_MD_RELEASE = 51,
        CY_CUST_BUILD_TYPE_52_LIB_ARM_MDK_MD = 52,
        CY_CUST_BUILD_TYPE_53_LIB_ARM_MDK_MD_DEBUG = 53,
        CY_CUST_BUILD_TYPE_54_LIB_ARM_MDK_MD_RELEASE = 54,
        CY_CUST_BUILD_TYPE_55_LIB_ARM_IAR_MD = 55,
        CY_CUST_BUILD_TYPE_56_LIB_ARM_IAR_MD_DEBUG = 56,
        CY_CUST_BUILD_TYPE_57_LIB_ARM_IAR_MD_RELEASE = 57,
        CY_CUST_BUILD_TYPE_58_LIB_PRS_IAR_MD = 58,
        CY_CUST_BUILD_TYPE_59_LIB_PRS_IAR_MD_DEBUG = 59,
        CY_CUST_BUILD_TYPE_60_LIB_PRS_IAR_MD_RELEASE = 60,
        CY_CUST_BUILD_TYPE_61_LIB_PRS_MDK_MD = 61,
        CY_CUST_BUILD_TYPE_62_LIB_PRS_MDK_MD_DEBUG = 62,
        CY_CUST_BUILD_TYPE_63_LIB_PRS_MDK_MD_RELEASE = 63,
        CY_CUST_BUILD_TYPE_64_LINKER_ARM_GCC = 64,
        CY_CUST_BUILD_TYPE_65_LINKER_ARM_MDK = 65,
        CY_CUST_BUILD_TYPE_66_LINKER_ARM_IAR = 66,
        CY_CUST_BUILD_TYPE_67_LINKER_ARM_GCC_MDP = 67,
        CY_CUST_BUILD_TYPE_68_LINKER_ARM_MDK_MDP = 68,
        CY_CUST_BUILD_TYPE_69_LINKER_ARM_IAR_MDP = 69,
        CY_CUST_BUILD_TYPE_70_LINKER_ARM_GCC_MD = 70,
        CY_CUST_BUILD_TYPE_71_LINKER_ARM_MDK_MD = 71,
        CY_CUST_BUILD_TYPE_72_LINKER_ARM_IAR_MD = 72,
        CY_CUST_BUILD_TYPE_73_LINKER_ARM_GCC_RELEASE = 73,
        CY_CUST_BUILD_TYPE_74_LINKER_ARM_MDK_RELEASE = 74,
        CY_CUST_BUILD_TYPE_75_LINKER_ARM_IAR_RELEASE = 75,
        CY_CUST_BUILD_TYPE_76_LINKER_ARM_GCC_COMP = 76,
        CY_CUST_BUILD_TYPE_77_LINKER_ARM_MDK_COMP = 77,
        CY_CUST_BUILD_TYPE_78_LINKER_ARM_IAR_COMP = 78,
    }
}
