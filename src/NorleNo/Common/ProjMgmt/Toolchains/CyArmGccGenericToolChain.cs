/*
 * Describes a generic Arm GCC toolchain to the project system. It reports supported Cortex-M
 * processor types, a fixed table of predefined compiler macros with extra clang define names, and
 * system include directories found from the configured bin directory. It also builds the argument
 * lists for compiling, assembling, archiving and linking. Link arguments are written to an options
 * file by an echo command and then passed to the linker as "@file". Linker output lines are tried
 * against three regexes before a generic parser, and each match becomes a build notice with a
 * document location. For code sharing it writes EXTERN lines for the exported symbols into the
 * exporter linker include file before the base class adds its own files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using ICSharpCode.SharpZipLib.Tar;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// Arm GCC Generic toolchain provider.
    /// </summary>
    public class CyArmGccGenericToolChain : CyCodeSharingToolchain
    {
        /// <summary>
        /// The name of this toolchain.
        /// </summary>
        public const string GENERIC_NAME = "ARM GCC Generic";

        /// <summary>
        /// The description of this toolchain.
        /// </summary>
        private const string GENERIC_DESC = "ARM GNU Generic";
        /// <summary>
        /// The name of the output folder for the build artifacts.
        /// </summary>
        private const string OUTPUT_FOLDER = "ARM_GCC_Generic";

        /// <summary>
        /// The list of device arch categories that this toolchain supports.
        /// </summary>
        public override IEnumerable<CyDcProcessorType> SupportedProcessorTypes
        {
            // The getter is an iterator, so each enumeration runs it again from the start and
            // callers see the processor types in this order.
            get
            {
                yield return CyDcProcessorType.CortexM0p;
                yield return CyDcProcessorType.CortexM0;
                yield return CyDcProcessorType.CortexM3;
                yield return CyDcProcessorType.CortexM3;
                yield return CyDcProcessorType.CortexM4;
            }
        }

        /// <summary>
        /// Registers the stock variant. It passes GENERIC_NAME both as the name and as the third
        /// base argument, with the fixed output folder and description and a final flag of true.
        /// </summary>
        internal CyArmGccGenericToolChain(Guid guid) : base(GENERIC_NAME, OUTPUT_FOLDER, GENERIC_NAME, GENERIC_DESC, guid, true)
        {
        }

        /// <summary>
        /// Lets derived toolchains supply their own name, output folder and description. The third
        /// base argument stays GENERIC_NAME and the final flag is false.
        /// </summary>
        protected CyArmGccGenericToolChain(string name, string outputFolder, string desc, Guid guid)
            : base(name, outputFolder, GENERIC_NAME, desc, guid, false)
        {
        }

        /// <summary>
        /// The oupuput directory for the generated dependency files.
        /// </summary>
        /// <param name="outDir"></param>
        /// <returns></returns>
        public override string GetMakeDepGenArgs(string outDir)
        {
            // outDir is a make variable name, not a path, because it is wrapped in $( ). For
            // outDir "OUTDIR" the result is "-MM $< -MF $(OUTDIR)/$(<F).d -MT $(OUTDIR)/$(@F) ".
            // The dependency file is named after the source's file part plus ".d", and the rule
            // target is the object's file part in the same folder. The trailing space lets the
            // caller append more arguments directly.
            return string.Format("-MM $< -MF $({0})/$(<F).d -MT $({0})/$(@F) ", outDir);
        }

        /// <summary>
        /// All of the known "builtin" definitions that arm-gcc -E -dM -xc -mthumb -c - will display in order to know about
        /// so Intellisense can get a 100% correct intellisense scan
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> GetDefines()
        {
            // A new dictionary is built on every call, so callers may change it without affecting
            // later calls. The collection initializer calls Add for each pair, so a repeated key
            // throws ArgumentException here. That includes repeating "__GNUC__" literally, because
            // DEFINE_IDENTIFIER already supplies that key. Function-like macros are keyed with
            // their parameter list, as in "__INT16_C(c)", and the values are raw macro bodies kept
            // as text.
            return new Dictionary<string, string>
            {
                {"__ACCUM_EPSILON__", "0x1P-15K"},
                {"__ACCUM_FBIT__", "15"},
                {"__ACCUM_IBIT__", "16"},
                {"__ACCUM_MAX__", "0X7FFFFFFFP-15K"},
                {"__ACCUM_MIN__", "(-0X1P15K-0X1P15K)"},
                {"__APCS_32__", "1"},
                {"__ARMEL__", "1"},
                {"__ARM_32BIT_STATE", "1"},
                {"__ARM_ARCH", "4"},
                {"__ARM_ARCH_4T__", "1"},
                {"__ARM_ARCH_ISA_ARM", "1"},
                {"__ARM_ARCH_ISA_THUMB", "1"},
                {"__ARM_EABI__", "1"},
                {"__ARM_PCS", "1"},
                {"__ARM_SIZEOF_MINIMAL_ENUM", "1"},
                {"__ARM_SIZEOF_WCHAR_T", "4"},
                {"__arm__", "1"},
                {"__ATOMIC_ACQUIRE", "2"},
                {"__ATOMIC_ACQ_REL", "4"},
                {"__ATOMIC_CONSUME", "1"},
                {"__ATOMIC_RELAXED", "0"},
                {"__ATOMIC_RELEASE", "3"},
                {"__ATOMIC_SEQ_CST", "5"},
                {"__BIGGEST_ALIGNMENT__", "8"},
                {"__BYTE_ORDER__", "__ORDER_LITTLE_ENDIAN__"},
                {"__CHAR16_TYPE__", "short unsigned int"},
                {"__CHAR32_TYPE__", "long unsigned int"},
                {"__CHAR_BIT__", "8"},
                {"__CHAR_UNSIGNED__", "1"},
                {"__DA_FBIT__", "31"},
                {"__DA_IBIT__", "32"},
                {"__DBL_DECIMAL_DIG__", "17"},
                {"__DBL_DENORM_MIN__", "((double)4.9406564584124654e-324L)"},
                {"__DBL_DIG__", "15"},
                {"__DBL_EPSILON__", "((double)2.2204460492503131e-16L)"},
                {"__DBL_HAS_DENORM__", "1"},
                {"__DBL_HAS_INFINITY__", "1"},
                {"__DBL_HAS_QUIET_NAN__", "1"},
                {"__DBL_MANT_DIG__", "53"},
                {"__DBL_MAX_10_EXP__", "308"},
                {"__DBL_MAX_EXP__", "1024"},
                {"__DBL_MAX__", "((double)1.7976931348623157e+308L)"},
                {"__DBL_MIN_10_EXP__", "(-307)"},
                {"__DBL_MIN_EXP__", "(-1021)"},
                {"__DBL_MIN__", "((double)2.2250738585072014e-308L)"},
                {"__DEC128_EPSILON__", "1E-33DL"},
                {"__DEC128_MANT_DIG__", "34"},
                {"__DEC128_MAX_EXP__", "6145"},
                {"__DEC128_MAX__", "9.999999999999999999999999999999999E6144DL"},
                {"__DEC128_MIN_EXP__", "(-6142)"},
                {"__DEC128_MIN__", "1E-6143DL"},
                {"__DEC128_SUBNORMAL_MIN__", "0.000000000000000000000000000000001E-6143DL"},
                {"__DEC32_EPSILON__", "1E-6DF"},
                {"__DEC32_MANT_DIG__", "7"},
                {"__DEC32_MAX_EXP__", "97"},
                {"__DEC32_MAX__", "9.999999E96DF"},
                {"__DEC32_MIN_EXP__", "(-94)"},
                {"__DEC32_MIN__", "1E-95DF"},
                {"__DEC32_SUBNORMAL_MIN__", "0.000001E-95DF"},
                {"__DEC64_EPSILON__", "1E-15DD"},
                {"__DEC64_MANT_DIG__", "16"},
                {"__DEC64_MAX_EXP__", "385"},
                {"__DEC64_MAX__", "9.999999999999999E384DD"},
                {"__DEC64_MIN_EXP__", "(-382)"},
                {"__DEC64_MIN__", "1E-383DD"},
                {"__DEC64_SUBNORMAL_MIN__", "0.000000000000001E-383DD"},
                {"__DECIMAL_DIG__", "17"},
                {"__DEC_EVAL_METHOD__", "2"},
                {"__DQ_FBIT__", "63"},
                {"__DQ_IBIT__", "0"},
                {"__ELF__", "1"},
                {"__FINITE_MATH_ONLY__", "0"},
                {"__FLOAT_WORD_ORDER__", "__ORDER_LITTLE_ENDIAN__"},
                {"__FLT_DECIMAL_DIG__", "9"},
                {"__FLT_DENORM_MIN__", "1.4012984643248171e-45F"},
                {"__FLT_DIG__", "6"},
                {"__FLT_EPSILON__", "1.1920928955078125e-7F"},
                {"__FLT_EVAL_METHOD__", "0"},
                {"__FLT_HAS_DENORM__", "1"},
                {"__FLT_HAS_INFINITY__", "1"},
                {"__FLT_HAS_QUIET_NAN__", "1"},
                {"__FLT_MANT_DIG__", "24"},
                {"__FLT_MAX_10_EXP__", "38"},
                {"__FLT_MAX_EXP__", "128"},
                {"__FLT_MAX__", "3.4028234663852886e+38F"},
                {"__FLT_MIN_10_EXP__", "(-37)"},
                {"__FLT_MIN_EXP__", "(-125)"},
                {"__FLT_MIN__", "1.1754943508222875e-38F"},
                {"__FLT_RADIX__", "2"},
                {"__FRACT_EPSILON__", "0x1P-15R"},
                {"__FRACT_FBIT__", "15"},
                {"__FRACT_IBIT__", "0"},
                {"__FRACT_MAX__", "0X7FFFP-15R"},
                {"__FRACT_MIN__", "(-0.5R-0.5R)"},
                {"__GCC_ATOMIC_BOOL_LOCK_FREE", "1"},
                {"__GCC_ATOMIC_CHAR16_T_LOCK_FREE", "1"},
                {"__GCC_ATOMIC_CHAR32_T_LOCK_FREE", "1"},
                {"__GCC_ATOMIC_CHAR_LOCK_FREE", "1"},
                {"__GCC_ATOMIC_INT_LOCK_FREE", "1"},
                {"__GCC_ATOMIC_LLONG_LOCK_FREE", "1"},
                {"__GCC_ATOMIC_LONG_LOCK_FREE", "1"},
                {"__GCC_ATOMIC_POINTER_LOCK_FREE", "1"},
                {"__GCC_ATOMIC_SHORT_LOCK_FREE", "1"},
                {"__GCC_ATOMIC_TEST_AND_SET_TRUEVAL", "1"},
                {"__GCC_ATOMIC_WCHAR_T_LOCK_FREE", "1"},
                {"__GCC_IEC_559", "0"},
                {"__GCC_IEC_559_COMPLEX", "0"},
                {"__GNUC_MINOR__", "4"},
                {"__GNUC_PATCHLEVEL__", "1"},
                {"__GNUC_STDC_INLINE__", "1"},
                {DEFINE_IDENTIFIER, "5"},
                {"__GXX_ABI_VERSION", "1009"},
                {"__GXX_TYPEINFO_EQUALITY_INLINE", "0"},
                {"__HA_FBIT__", "7"},
                {"__HA_IBIT__", "8"},
                {"__HQ_FBIT__", "15"},
                {"__HQ_IBIT__", "0"},
                {"__INT16_C(c)", "c"},
                {"__INT16_MAX__", "0x7fff"},
                {"__INT16_TYPE__", "short int"},
                {"__INT32_C(c)", "c ## L"},
                {"__INT32_MAX__", "0x7fffffffL"},
                {"__INT32_TYPE__", "long int"},
                {"__INT64_C(c)", "c ## LL"},
                {"__INT64_MAX__", "0x7fffffffffffffffLL"},
                {"__INT64_TYPE__", "long long int"},
                {"__INT8_C(c)", "c"},
                {"__INT8_MAX__", "0x7f"},
                {"__INT8_TYPE__", "signed char"},
                {"__INTMAX_C(c)", "c ## LL"},
                {"__INTMAX_MAX__", "0x7fffffffffffffffLL"},
                {"__INTMAX_TYPE__", "long long int"},
                {"__INTPTR_MAX__", "0x7fffffff"},
                {"__INTPTR_TYPE__", "int"},
                {"__INT_FAST16_MAX__", "0x7fffffff"},
                {"__INT_FAST16_TYPE__", "int"},
                {"__INT_FAST32_MAX__", "0x7fffffff"},
                {"__INT_FAST32_TYPE__", "int"},
                {"__INT_FAST64_MAX__", "0x7fffffffffffffffLL"},
                {"__INT_FAST64_TYPE__", "long long int"},
                {"__INT_FAST8_MAX__", "0x7fffffff"},
                {"__INT_FAST8_TYPE__", "int"},
                {"__INT_LEAST16_MAX__", "0x7fff"},
                {"__INT_LEAST16_TYPE__", "short int"},
                {"__INT_LEAST32_MAX__", "0x7fffffffL"},
                {"__INT_LEAST32_TYPE__", "long int"},
                {"__INT_LEAST64_MAX__", "0x7fffffffffffffffLL"},
                {"__INT_LEAST64_TYPE__", "long long int"},
                {"__INT_LEAST8_MAX__", "0x7f"},
                {"__INT_LEAST8_TYPE__", "signed char"},
                {"__INT_MAX__", "0x7fffffff"},
                {"__LACCUM_EPSILON__", "0x1P-31LK"},
                {"__LACCUM_FBIT__", "31"},
                {"__LACCUM_IBIT__", "32"},
                {"__LACCUM_MAX__", "0X7FFFFFFFFFFFFFFFP-31LK"},
                {"__LACCUM_MIN__", "(-0X1P31LK-0X1P31LK)"},
                {"__LDBL_DENORM_MIN__", "4.9406564584124654e-324L"},
                {"__LDBL_DIG__", "15"},
                {"__LDBL_EPSILON__", "2.2204460492503131e-16L"},
                {"__LDBL_HAS_DENORM__", "1"},
                {"__LDBL_HAS_INFINITY__", "1"},
                {"__LDBL_HAS_QUIET_NAN__", "1"},
                {"__LDBL_MANT_DIG__", "53"},
                {"__LDBL_MAX_10_EXP__", "308"},
                {"__LDBL_MAX_EXP__", "1024"},
                {"__LDBL_MAX__", "1.7976931348623157e+308L"},
                {"__LDBL_MIN_10_EXP__", "(-307)"},
                {"__LDBL_MIN_EXP__", "(-1021)"},
                {"__LDBL_MIN__", "2.2250738585072014e-308L"},
                {"__LFRACT_EPSILON__", "0x1P-31LR"},
                {"__LFRACT_FBIT__", "31"},
                {"__LFRACT_IBIT__", "0"},
                {"__LFRACT_MAX__", "0X7FFFFFFFP-31LR"},
                {"__LFRACT_MIN__", "(-0.5LR-0.5LR)"},
                {"__LLACCUM_EPSILON__", "0x1P-31LLK"},
                {"__LLACCUM_FBIT__", "31"},
                {"__LLACCUM_IBIT__", "32"},
                {"__LLACCUM_MAX__", "0X7FFFFFFFFFFFFFFFP-31LLK"},
                {"__LLACCUM_MIN__", "(-0X1P31LLK-0X1P31LLK)"},
                {"__LLFRACT_EPSILON__", "0x1P-63LLR"},
                {"__LLFRACT_FBIT__", "63"},
                {"__LLFRACT_IBIT__", "0"},
                {"__LLFRACT_MAX__", "0X7FFFFFFFFFFFFFFFP-63LLR"},
                {"__LLFRACT_MIN__", "(-0.5LLR-0.5LLR)"},
                {"__LONG_LONG_MAX__", "0x7fffffffffffffffLL"},
                {"__LONG_MAX__", "0x7fffffffL"},
                {"__NO_INLINE__", "1"},
                {"__ORDER_BIG_ENDIAN__", "4321"},
                {"__ORDER_LITTLE_ENDIAN__", "1234"},
                {"__ORDER_PDP_ENDIAN__", "3412"},
                {"__PRAGMA_REDEFINE_EXTNAME", "1"},
                {"__PTRDIFF_MAX__", "0x7fffffff"},
                {"__PTRDIFF_TYPE__", "int"},
                {"__QQ_FBIT__", "7"},
                {"__QQ_IBIT__", "0"},
                {"__REGISTER_PREFIX__", ""},
                {"__SACCUM_EPSILON__", "0x1P-7HK"},
                {"__SACCUM_FBIT__", "7"},
                {"__SACCUM_IBIT__", "8"},
                {"__SACCUM_MAX__", "0X7FFFP-7HK"},
                {"__SACCUM_MIN__", "(-0X1P7HK-0X1P7HK)"},
                {"__SA_FBIT__", "15"},
                {"__SA_IBIT__", "16"},
                {"__SCHAR_MAX__", "0x7f"},
                {"__SFRACT_EPSILON__", "0x1P-7HR"},
                {"__SFRACT_FBIT__", "7"},
                {"__SFRACT_IBIT__", "0"},
                {"__SFRACT_MAX__", "0X7FP-7HR"},
                {"__SFRACT_MIN__", "(-0.5HR-0.5HR)"},
                {"__SHRT_MAX__", "0x7fff"},
                {"__SIG_ATOMIC_MAX__", "0x7fffffff"},
                {"__SIG_ATOMIC_MIN__", "(-__SIG_ATOMIC_MAX__ - 1)"},
                {"__SIG_ATOMIC_TYPE__", "int"},
                {"__SIZEOF_DOUBLE__", "8"},
                {"__SIZEOF_FLOAT__", "4"},
                {"__SIZEOF_INT__", "4"},
                {"__SIZEOF_LONG_DOUBLE__", "8"},
                {"__SIZEOF_LONG_LONG__", "8"},
                {"__SIZEOF_LONG__", "4"},
                {"__SIZEOF_POINTER__", "4"},
                {"__SIZEOF_PTRDIFF_T__", "4"},
                {"__SIZEOF_SHORT__", "2"},
                {"__SIZEOF_SIZE_T__", "4"},
                {"__SIZEOF_WCHAR_T__", "4"},
                {"__SIZEOF_WINT_T__", "4"},
                {"__SIZE_MAX__", "0xffffffffU"},
                {"__SIZE_TYPE__", "unsigned int"},
                {"__SOFTFP__", "1"},
                {"__SQ_FBIT__", "31"},
                {"__SQ_IBIT__", "0"},
                {"__STDC_HOSTED__", "1"},
                {"__STDC_UTF_16__", "1"},
                {"__STDC_UTF_32__", "1"},
                {"__STDC_VERSION__", "199901L"},
                {"__STDC__", "1"},
                {"__TA_FBIT__", "63"},
                {"__TA_IBIT__", "64"},
                {"__THUMB_INTERWORK__", "1"},
                {"__TQ_FBIT__", "127"},
                {"__TQ_IBIT__", "0"},
                {"__UACCUM_EPSILON__", "0x1P-16UK"},
                {"__UACCUM_FBIT__", "16"},
                {"__UACCUM_IBIT__", "16"},
                {"__UACCUM_MAX__", "0XFFFFFFFFP-16UK"},
                {"__UACCUM_MIN__", "0.0UK"},
                {"__UDA_FBIT__", "32"},
                {"__UDA_IBIT__", "32"},
                {"__UDQ_FBIT__", "64"},
                {"__UDQ_IBIT__", "0"},
                {"__UFRACT_EPSILON__", "0x1P-16UR"},
                {"__UFRACT_FBIT__", "16"},
                {"__UFRACT_IBIT__", "0"},
                {"__UFRACT_MAX__", "0XFFFFP-16UR"},
                {"__UFRACT_MIN__", "0.0UR"},
                {"__UHA_FBIT__", "8"},
                {"__UHA_IBIT__", "8"},
                {"__UHQ_FBIT__", "16"},
                {"__UHQ_IBIT__", "0"},
                {"__UINT16_C(c)", "c"},
                {"__UINT16_MAX__", "0xffff"},
                {"__UINT16_TYPE__", "short unsigned int"},
                {"__UINT32_C(c)", "c ## UL"},
                {"__UINT32_MAX__", "0xffffffffUL"},
                {"__UINT32_TYPE__", "long unsigned int"},
                {"__UINT64_C(c)", "c ## ULL"},
                {"__UINT64_MAX__", "0xffffffffffffffffULL"},
                {"__UINT64_TYPE__", "long long unsigned int"},
                {"__UINT8_C(c)", "c"},
                {"__UINT8_MAX__", "0xff"},
                {"__UINT8_TYPE__", "unsigned char"},
                {"__UINTMAX_C(c)", "c ## ULL"},
                {"__UINTMAX_MAX__", "0xffffffffffffffffULL"},
                {"__UINTMAX_TYPE__", "long long unsigned int"},
                {"__UINTPTR_MAX__", "0xffffffffU"},
                {"__UINTPTR_TYPE__", "unsigned int"},
                {"__UINT_FAST16_MAX__", "0xffffffffU"},
                {"__UINT_FAST16_TYPE__", "unsigned int"},
                {"__UINT_FAST32_MAX__", "0xffffffffU"},
                {"__UINT_FAST32_TYPE__", "unsigned int"},
                {"__UINT_FAST64_MAX__", "0xffffffffffffffffULL"},
                {"__UINT_FAST64_TYPE__", "long long unsigned int"},
                {"__UINT_FAST8_MAX__", "0xffffffffU"},
                {"__UINT_FAST8_TYPE__", "unsigned int"},
                {"__UINT_LEAST16_MAX__", "0xffff"},
                {"__UINT_LEAST16_TYPE__", "short unsigned int"},
                {"__UINT_LEAST32_MAX__", "0xffffffffUL"},
                {"__UINT_LEAST32_TYPE__", "long unsigned int"},
                {"__UINT_LEAST64_MAX__", "0xffffffffffffffffULL"},
                {"__UINT_LEAST64_TYPE__", "long long unsigned int"},
                {"__UINT_LEAST8_MAX__", "0xff"},
                {"__UINT_LEAST8_TYPE__", "unsigned char"},
                {"__ULACCUM_EPSILON__", "0x1P-32ULK"},
                {"__ULACCUM_FBIT__", "32"},
                {"__ULACCUM_IBIT__", "32"},
                {"__ULACCUM_MAX__", "0XFFFFFFFFFFFFFFFFP-32ULK"},
                {"__ULACCUM_MIN__", "0.0ULK"},
                {"__ULFRACT_EPSILON__", "0x1P-32ULR"},
                {"__ULFRACT_FBIT__", "32"},
                {"__ULFRACT_IBIT__", "0"},
                {"__ULFRACT_MAX__", "0XFFFFFFFFP-32ULR"},
                {"__ULFRACT_MIN__", "0.0ULR"},
                {"__ULLACCUM_EPSILON__", "0x1P-32ULLK"},
                {"__ULLACCUM_FBIT__", "32"},
                {"__ULLACCUM_IBIT__", "32"},
                {"__ULLACCUM_MAX__", "0XFFFFFFFFFFFFFFFFP-32ULLK"},
                {"__ULLACCUM_MIN__", "0.0ULLK"},
                {"__ULLFRACT_EPSILON__", "0x1P-64ULLR"},
                {"__ULLFRACT_FBIT__", "64"},
                {"__ULLFRACT_IBIT__", "0"},
                {"__ULLFRACT_MAX__", "0XFFFFFFFFFFFFFFFFP-64ULLR"},
                {"__ULLFRACT_MIN__", "0.0ULLR"},
                {"__UQQ_FBIT__", "8"},
                {"__UQQ_IBIT__", "0"},
                {"__USACCUM_EPSILON__", "0x1P-8UHK"},
                {"__USACCUM_FBIT__", "8"},
                {"__USACCUM_IBIT__", "8"},
                {"__USACCUM_MAX__", "0XFFFFP-8UHK"},
                {"__USACCUM_MIN__", "0.0UHK"},
                {"__USA_FBIT__", "16"},
                {"__USA_IBIT__", "16"},
                {"__USER_LABEL_PREFIX__", ""},
                {"__USES_INITFINI__", "1"},
                {"__USFRACT_EPSILON__", "0x1P-8UHR"},
                {"__USFRACT_FBIT__", "8"},
                {"__USFRACT_IBIT__", "0"},
                {"__USFRACT_MAX__", "0XFFP-8UHR"},
                {"__USFRACT_MIN__", "0.0UHR"},
                {"__USQ_FBIT__", "32"},
                {"__USQ_IBIT__", "0"},
                {"__UTA_FBIT__", "64"},
                {"__UTA_IBIT__", "64"},
                {"__UTQ_FBIT__", "128"},
                {"__UTQ_IBIT__", "0"},
                {"__VERSION__", "\"5.4.1 20160609 (release) [ARM/embedded-5-branch revision 237715]\""},
                {"__VFP_FP__", "1"},
                {"__WCHAR_MAX__", "0xffffffffU"},
                {"__WCHAR_MIN__", "0U"},
                {"__WCHAR_TYPE__", "unsigned int"},
                {"__WINT_MAX__", "0xffffffffU"},
                {"__WINT_MIN__", "0U"},
                {"__WINT_TYPE__", "unsigned int"},
            };
        }

        /// <summary>
        /// Only names are added, with no values, into the caller's set, which is changed in place.
        /// HashSet.Add ignores names already present, so this can be called more than once, and
        /// names that overlap the GetDefines table cause no error.
        /// </summary>
        public override void AddAdditionalClangDefinesForToolchain(HashSet<string> defines)
        {
            defines.Add("__ARM_ARCH");
            defines.Add("__ARM_ARCH_ISA_THUMB");
            defines.Add("__ARM_SIZEOF_MINIMAL_ENUM");
            defines.Add("__arm");
            defines.Add("__ARM_ACLE");
            defines.Add("__ARM_ARCH_7M__");
            defines.Add("__ARM_ARCH_EXT_IDIV__");
            defines.Add("__ARM_ARCH_PROFILE");
            defines.Add("__ARM_FEATURE_CLZ");
            defines.Add("__ARM_FEATURE_IDIV");
            defines.Add("__ARM_FEATURE_LDREX");
            defines.Add("__ARM_FEATURE_QBIT");
            defines.Add("__ARM_FEATURE_SAT");
            defines.Add("__ARM_FP16_ARGS");
            defines.Add("__ARM_FP16_FORMAT_IEEE");
            defines.Add("__GCC_HAVE_SYNC_COMPARE_AND_SWAP_1");
            defines.Add("__GCC_HAVE_SYNC_COMPARE_AND_SWAP_2");
            defines.Add("__GCC_HAVE_SYNC_COMPARE_AND_SWAP_4");
            defines.Add("__GCC_HAVE_SYNC_COMPARE_AND_SWAP_8");
            defines.Add("__thumb__");
            defines.Add("__thumb2__");
            defines.Add("__THUMBEL__");
        }

        /// <summary>
        /// Identifies an identifier that is always bound to be used in the system to indicaet a definition that should be created
        /// in the Code Sharing Def file to designate what compiler is being linked against. This identifier will be set to true
        /// when a Code Sharing Def file is being generated.
        /// </summary>
        public const string DEFINE_IDENTIFIER = "__GNUC__";


        /// <summary>
        /// The name of one of the linker files to include that is used when performing a code share and this is the exporter of symbols.
        /// </summary>
        public const string LOADER_INCLUDE_NAME = "cycodeshareexport.ld";

        /// <summary>
        /// The name of one of the linker files to include that is used when performing a code share and this is the importer of symbols.
        /// </summary>
        public const string LOADABLE_INCLUDE_NAME = "cycodeshareimport.ld";

        /// <summary>
        /// No built-in default location is offered; the bin directory comes only from the settings
        /// read in GetToolBinDirs.
        /// </summary>
        public override string DefaultBinLocation => string.Empty;

        #region SetupToolchainToolsAndToolLocations

        public override IEnumerable<string> GetSystemIncludePaths()
        {
            // GetToolBinDirs always returns a one-element array, so index 0 is the configured
            // directory. An empty setting yields no system include paths at all.
            string binPath = GetToolBinDirs(CyToolChainTool.COMPILE)[0];
            if (string.Empty == binPath)
                return new string[0];

            // The non-default toolchain expects the be <head>/GCC_ARM/2013.../arm-none-eabi/bin/arm-none-eabi-gcc.exe
            // so we can guess where the includes are.
            if (IsGeneric)
            {
                // In the generic case the search starts at the parent of the bin directory and
                // walks it recursively. For example, with bin at C:\gcc\bin, the walk of C:\gcc
                // picks up arm-none-eabi\include and lib\gcc\arm-none-eabi\<ver>\include-fixed
                // alike.
                var includes = new List<string>();
                AddIncludeFiles(Path.GetDirectoryName(binPath), includes);

                return includes;
            }
            else
            {
                // In the non-generic case the parent of bin is taken as the install root and its
                // own folder name as the version. For bin "/tools/gcc/5.4/bin", gcc is
                // "/tools/gcc/5.4" and ver is "5.4", giving
                // "/tools/gcc/5.4/lib/gcc/arm-none-eabi/5.4/include", ".../include-fixed" and
                // "/tools/gcc/5.4/arm-none-eabi/include".
                string gcc = Path.GetDirectoryName(binPath);
                string ver = Path.GetFileName(gcc);

                string[] includes = new string[]
                                        {
                                            Path.Combine(gcc, string.Format(@"lib/gcc/arm-none-eabi/{0}/include", ver)),
                                            Path.Combine(gcc, string.Format(@"lib/gcc/arm-none-eabi/{0}/include-fixed", ver)),
                                            Path.Combine(gcc, @"arm-none-eabi/include")
                                        };
                foreach (string include in includes)
                {
                    // Debug.Assert only acts in debug builds, so the three paths are returned
                    // whether or not they exist.
                    System.Diagnostics.Debug.Assert(Directory.Exists(include));
                }
                return includes;
            }
        }

        /// <summary>
        /// The <c>INC</c> and <c>include</c> dirs in the ARM GCC Generic.
        /// </summary>
        /// <param name="rootDir"></param>
        /// <param name="includes"></param>
        private static void AddIncludeFiles(string rootDir, IList<string> includes)
        {
            // The walk is depth-first and pre-order, so a matching folder is added before any
            // matching folders beneath it, and matched folders are still descended into.
            // StartsWith is case-sensitive, so only lowercase "include..." and uppercase "INC..."
            // match, and names such as "includes" also match. Every call has its own try, so an
            // unreadable directory only drops its own subtree and paths already added stay in the
            // list.
            try
            {
                var dirs = Directory.GetDirectories(rootDir);
                foreach (var d in dirs)
                {
                    var tail = Path.GetFileName(d);
                    if (tail.StartsWith("include") || tail.StartsWith("INC"))
                    {
                        includes.Add(d);
                    }

                    AddIncludeFiles(d, includes);
                }
            }
            catch { }
        }
        public override CyToolChainSettings CreateSettings(CyDcProcessor processor, string configuration)
        {
            // The settings are tied to a fresh build context made from this toolchain's Guid and
            // the given processor and configuration.
            return new CyArmGccSettings(new CyBuildContext(this.Guid, processor, configuration));
        }

        #endregion SetupToolchainToolsAndToolLocations

        #region TOOLCHAIN_TOOLS_OPERATORS
        /// <summary>
        /// Compiling and linking both go through the gcc driver, while assembling and archiving use
        /// their own tools. A tool not listed gives an empty name.
        /// </summary>
        public override string GetToolExeName(CyToolChainTool tool)
        {
            switch (tool)
            {
                case CyToolChainTool.ASSEMBLE:
                    return @"arm-none-eabi-as.exe";
                case CyToolChainTool.COMPILE:
                    return @"arm-none-eabi-gcc.exe";
                case CyToolChainTool.LIBRARY_GEN:
                    return @"arm-none-eabi-ar.exe";
                case CyToolChainTool.LINK:
                    return @"arm-none-eabi-gcc.exe";
                default:
                    return string.Empty;
            }
        }

        public override IList<string> GetToolBinDirs(CyToolChainTool tool)
        {
            // The tool argument is not consulted: every tool resolves to the same single directory
            // read from the "GnuArmGenericPlatLoc" setting.
            return new string[] { GetBinDirFromSettings("GnuArmGenericPlatLoc", false) };
        }


        /// <summary>
        /// Any file whose property page is not Compile is handed to the assembler. The two branches
        /// order their arguments differently. For compile the order is global args, "-c", source,
        /// "-o", output. For assemble it is global args, "-o", output, source. The source is given
        /// by its legacy persistent name, and the output path is resolved against the project's
        /// virtual directory.
        /// </summary>
        protected override void AddFileCompileCmd(CyPrjMgmtFile file, CyBuildContext context, CyCmdSpawner spawner, params CyPair<string, string>[] customDefines)
        {
            var globalArgs = new List<string>(GetCompileCmdArgs(file, context));

            var fileSpecificArgs = new List<string>();

            string outputFile = GetOutputFile(file, context, file.Project.VirtualDirectoryName);

            CyToolChainTool tool;
            if (file.PropertyPage == CyPropertyPagesEnums.Compile)
            {
                tool = CyToolChainTool.COMPILE;
                fileSpecificArgs.AddRange(globalArgs);
                fileSpecificArgs.Add("-c");
                fileSpecificArgs.Add(file.CalcPersistentNameString(CyPersistentFlags.Legacy));
                fileSpecificArgs.Add("-o");
                fileSpecificArgs.Add(outputFile);
            }
            else
            {
                tool = CyToolChainTool.ASSEMBLE;
                fileSpecificArgs.AddRange(globalArgs);
                fileSpecificArgs.Add("-o");
                fileSpecificArgs.Add(outputFile);
                fileSpecificArgs.Add(file.CalcPersistentNameString(CyPersistentFlags.Legacy));
            }
            // Each custom define becomes two separate arguments, appended after the source and
            // output. A pair ("BOOT", "1") adds "-D" and "BOOT=1".
            foreach (var customDefine in customDefines)
            {
                fileSpecificArgs.Add("-D");
                fileSpecificArgs.Add(customDefine.First + "=" + customDefine.Second);
            }
            spawner.AddCommand(GetToolExeName(tool), fileSpecificArgs);
        }

        protected override void AddLinkCmds(CyPrjMgmtProject proj, CyBuildContext context, CyCmdSpawner spawner, string outNameSuffix, int linkFileIndex, ICyEnumerable<string> files)
        {
            // linkFileIndex selects which output suffix applies, and that suffix is then used to
            // rewrite linker file names inside the link arguments.
            var outFileSuffix = GetOutFileSuffixes(proj as CyPrjMgmtProjectPrivoNoExe)[linkFileIndex];
            var linkerArgs = new List<string>();

            IEnumerable<string> args = GetLinkArgs(proj, context);
            args = UpdateLinkerFileNamesIfNeccessary(proj, context, args, outFileSuffix);

            string outFile = GetExeTargetPathWithSuffix(proj, context, outNameSuffix);

            // The final order is "-Wl,--start-group", "-o", output, every input file, the link
            // arguments, then "-Wl,--end-group". The group makes ld rescan the enclosed archives
            // until no new undefined symbols are resolved, so archives that depend on each other
            // link regardless of their order.
            linkerArgs.Add("-Wl,--start-group");
            linkerArgs.Add("-o");
            linkerArgs.Add(outFile);

            foreach (var item in files)
            {
                linkerArgs.Add(item);
            }

            linkerArgs.AddRange(args);
            linkerArgs.Add("-Wl,--end-group");

            // Macros are expanded before escaping, so both the options file and the echoed command
            // show expanded paths.
            linkerArgs = new List<string>(spawner.ProcessArgsThruMacros(linkerArgs));

            // This is what will be written into the .opt file, so that whitespace in paths and the "-Wl," argument work.
            var linkerOptions = string.Join(" ", Array.ConvertAll(linkerArgs.ToArray(), EscapeLdArg));
            // This joined command line is only echoed to the build output; the linker itself is
            // run with the options file.
            string cmdString = CyProcess.MakeCommandLine(linkerArgs);
            string exeName = GetToolExeName(CyToolChainTool.LINK);

            // The three commands must stay in this order: write the options file, echo the
            // readable command, then run the linker with "@" plus the file path. The linker reads
            // its arguments from that file, so the file has to exist first. If the options file
            // cannot be created, no link command is queued.
            var createOptionsResult = CreateOptionsFile(proj, context, CyToolChainTool.LINK);
            if (createOptionsResult.IsOk)
            {
                string optionsFile = createOptionsResult.Value;

                // Output the link settings file (so that we don't get the limited CLI support yelling at us) in the output folder.
                spawner.AddCommand("echo", "", optionsFile, "", new string[] { linkerOptions });
                // Output the bare command that we are going to run.
                spawner.AddCommand("echo", CyCmdModifier.NoDebug, new string[] { exeName, cmdString });
                // Run the command.
                spawner.AddCommand(exeName, CyCmdModifier.NoDebug, new string[] { "@" + optionsFile });
            }
            else
            {
                // Only the error message is reported here. The build gets no link step for this
                // output.
                CyPrjMgr.BuildStsMsgWriter.WriteLine(createOptionsResult.Error.Message);
            }
        }

        /// <summary>
        /// An argument with no whitespace or backslash is returned unchanged. Otherwise it is
        /// wrapped in double quotes and every backslash and whitespace character gets a backslash
        /// in front. For example, C:\my dir\a.o becomes "C:\\my\ dir\\a.o" with the surrounding
        /// quotes.
        /// </summary>
        private static string EscapeLdArg(string arg)
        {
            if (Regex.IsMatch(arg, @"[\s\\]"))
            {
                var builder = new StringBuilder();
                builder.Append('"');

                for (int i = 0; i < arg.Length; i++)
                {
                    char ch = arg[i];
                    if (ch == '\\' || char.IsWhiteSpace(ch))
                        builder.Append('\\');
                    builder.Append(ch);
                }
                builder.Append('"');
                arg = builder.ToString();
            }
            return arg;
        }


        protected override IEnumerable<string> GetLibGenArgs(CyPrjMgmtProject proj,
            CyBuildContext context,
            string suffix,
            IEnumerable<string> filesCompiled)
        {
            // For ar, "r" inserts or replaces members and "s" writes the symbol index. The
            // resulting list is "-rs", the archive path, then each compiled object, such as "-rs",
            // "out/lib.a", "a.o", "b.o".
            var archiveCmds = new List<string>()
            {
                "-rs",
            };

            string outputName = GetLibraryTargetFile(proj, suffix, context);

            // The archive path is made persistent relative to the project's virtual directory
            // before it is added, so it follows the same naming as the source files.
            outputName = CyApp.GetCurrentApp().PathUtil.CreatePersistent(outputName, proj.VirtualDirectoryName);
            archiveCmds.Add(outputName);
            archiveCmds.AddRange(filesCompiled);

            return archiveCmds;
        }

        #endregion TOOLCHAIN_TOOLS_OPERATORS

        #region ERROR_PARSING_AND_REPORTING
        /// <summary>
        /// Matches ld diagnostics of the form "&lt;path&gt;/ld.exe: [warning: ]message". WARNING
        /// and MSG are consts, so their values are fixed at compile time even though they are
        /// declared below this static field. For "c:/gcc/bin/ld.exe: warning: no memory region",
        /// the warning group is "warning" and the message group is "no memory region". Without the
        /// "warning:" part the warning group is empty.
        /// </summary>
        private static readonly Regex SCRIPT_ERROR =
            new Regex(string.Format(@"^.+/ld\.exe:\s+((?<{0}>{0}):\s+)?(?<{1}>.*)", WARNING, MSG));

        private const string WARNING = "warning";
        private const string MSG = "message";

        /// <summary>
        /// ".:?[^:]+" allows a one-letter drive prefix before the path. "C:/src/main.c:12:5:
        /// undefined ref" gives file "C:/src/main.c", line "12", col "5" and msg "undefined ref".
        /// "main.o:12: msg" also matches, with an empty col.
        /// </summary>
        private static readonly Regex LINK_ERROR = new Regex(@"^(?<file>.:?[^:]+):(?<line>[0-9]+):(?<col>[0-9]*):? (?<msg>.+)", RegexOptions.Compiled);
        private static readonly Regex LINK_WARNING = new Regex(@"^(?<file>.:?[^:]+): (?<msg>warning.+)", RegexOptions.Compiled);

        /// <summary>
        /// This will attempt to find the problem with errorLine and generate an appropriate CyDocLoc (or not)
        /// and send back any non parsing issue to the caller to complete the processing
        /// </summary>
        /// <param name="errorLine"></param>
        /// <param name="proj"></param>
        /// <param name="locs"></param>
        /// <returns>the line left for the caller to process, or an empty string if it was fully handled</returns>
        protected override string LinkerErrorParser(string errorLine, CyPrjMgmtProjectPrivoNoExe proj, CyBuildContext context, out List<CyDocLoc> locs)
        {
            // The patterns are tried in this order and the first match wins; a line matching none
            // of them goes to GenericErrorParser. A script diagnostic is fully handled and returns
            // an empty string. LINK_ERROR and LINK_WARNING matches return the original line so the
            // caller still processes it.
            Match m;
            if ((m = SCRIPT_ERROR.Match(errorLine)).Success)
            {
                // Script diagnostics carry no position, so the location points at the project's
                // linker script with line and column -1.
                var linkerScriptFullName = GetLinkerScript(proj, context);
                // The warning group is non-empty only when "warning:" followed "ld.exe:". Every
                // other script message is reported as an error.
                var warning = !string.IsNullOrEmpty(m.Groups[WARNING].Value);
                var msg = m.Groups[MSG].Value.Trim();

                CyDocLoc loc = CyDocLoc.CreateFileEditorDocLoc(new CyFileLocation0(linkerScriptFullName, col: -1, line: -1));

                locs = new List<CyDocLoc>();
                locs.Add(loc);

                var extApp = CyPrjMgr.GetAppPlugin();
                // Warnings are raised as build warnings and written with the WarningMsg format.
                // Errors are raised as build errors and written with the GenericErrorText prefix
                // plus ": ".
                if (warning)
                {
                    NorleNo.Common.ProjMgmt.prj.BuildWarning(extApp.NoticeSet, CyPrjMgmtProject.GetProjectId(proj),
                                      proj, locs, msg);
                    CyPrjMgr.BuildStsMsgWriter.Write(string.Format(CyPrjMgmtResource.WarningMsg, msg), proj, locs);
                }
                else
                {
                    NorleNo.Common.ProjMgmt.prj.BuildError(extApp.NoticeSet, CyPrjMgmtProject.GetProjectId(proj),
                                    proj, locs, msg);
                    CyPrjMgr.BuildStsMsgWriter.Write(CyPrjMgmtResource.GenericErrorText + ": " + msg, proj, locs);
                }
                return string.Empty;
            }
            if ((m = LINK_ERROR.Match(errorLine)).Success)
            {
                var path = m.Groups["file"].Value;
                var col = m.Groups["col"].Value;
                var line = m.Groups["line"].Value;
                var msg = m.Groups["msg"].Value;

                // make sure it is a full path, if not, make it one
                if (!CyPathUtil.IsCanonical(path))
                {
                    // If canonicalisation fails, the path stays as the linker printed it and is
                    // still used for the location.
                    CyErr err;
                    string canPath = CyApp.GetCurrentApp().PathUtil.CreateCanonical(path, proj.VirtualDirectoryName, out err);
                    if (err.IsOk)
                    {
                        path = canPath;
                    }
                }

                locs = new List<CyDocLoc>();

                if (UInt32.TryParse(line, out uint lineNumber))
                {
                    if (UInt32.TryParse(col, out uint colNumber))
                    {
                        CyFileLocation1 loc1 = new CyFileLocation1(path, lineNumber, colNumber);
                        locs.Add(CyDocLoc.CreateFileEditorDocLoc(loc1.ConvertToBase0()));
                    }
                    else
                    {
                        // lineNumber is one based, so -1 to make it zero based like the converted location above
                        locs.Add(CyDocLoc.CreateFileEditorDocLoc(new CyFileLocation0(path, (int)lineNumber - 1, -1)));
                    }
                }
                else
                {
                    locs.Add(CyDocLoc.CreateFileEditorDocLoc(new CyFileLocation0(path, -1, -1)));
                }

                // This branch raises a build error but writes nothing to the status writer; the
                // returned line leaves that to the caller.
                NorleNo.Common.ProjMgmt.prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, CyPrjMgmtProject.GetProjectId(proj),
                                proj, locs, msg);

                return errorLine;
            }
            if ((m = LINK_WARNING.Match(errorLine)).Success)
            {
                var path = m.Groups["file"].Value;
                var msg = m.Groups["msg"].Value;

                locs = new List<CyDocLoc>();
                // The warning location has only the file path, with empty remaining fields, and is
                // routed to the external document-location handler.
                locs.Add(new CyDocLoc(path, string.Empty, string.Empty, string.Empty, CyDocLoc.EXTERNAL_DOCLOC_HANDLER_GUID));
                NorleNo.Common.ProjMgmt.prj.BuildWarning(CyPrjMgr.GetAppPlugin().NoticeSet, CyPrjMgmtProject.GetProjectId(proj),
                                  proj, locs, msg);

                return errorLine;
            }
            return GenericErrorParser(errorLine, proj, out locs);

        }
        #endregion ERROR_PARSING_AND_REPORTING

        #region Code Sharing
        /// <summary>
        /// Gives a hook for toolchains that have a means of generating a specific file that will allow for the use of the built
        /// archives listed in the exports dir for this project that will allow for the need to export symbols into that
        /// linker include file.
        /// </summary>
        /// <param name="proj">The project that these files are for</param>
        /// <param name="context">The build context for this project (debug/release etc)</param>
        /// <param name="dir">The dir in which to generate these files.</param>
        public override void GenerateCodeSharingExportLinkerFiles(CyPrjMgmtProject proj, CyBuildContext context, CyAbsPath dir)
        {
            // The exporter include file is placed directly in the given directory under
            // LOADER_INCLUDE_NAME.
            CyAbsPath includeFilePath = dir.Append(LOADER_INCLUDE_NAME).Value;

            // first - get all of the export archives from this project and generate those lines, if present
            CyPrjMgmtProjectPrivoNoExe exe = proj as CyPrjMgmtProjectPrivoNoExe;
            // Non-executable projects and a null export list skip the file entirely, but the base
            // hook below still runs.
            if (exe != null)
            {
                List<CyCodeSharingArchive> exports = exe.GetExportedCodeShareArchives();
                if (exports != null)
                {
                    try
                    {
                        // The writer is opened with append set to false, so an earlier file is
                        // overwritten. An exception while opening or writing stops the remaining
                        // lines and is not rethrown.
                        using (StreamWriter w = new StreamWriter(includeFilePath.ToString(), false))
                        {
                            // add a line for each of the exported symbols
                            foreach (var exportArchive in exports)
                            {
                                foreach (var buildTypeToSymbol in exportArchive.Symbols)
                                {
                                    var buildType = buildTypeToSymbol.Key;
                                    // Only symbol sets whose build type matches the current
                                    // context are written. Each symbol becomes one line using its
                                    // linking name, such as "EXTERN(foo_lnk);" for a linking name
                                    // of foo_lnk, which keeps ld from discarding that symbol.
                                    if (CyPrjMgmtProjectPrivoNoExe.StaticLibBuildTypeMatches(buildType, context))
                                    {
                                        var guidTranslated = buildTypeToSymbol.Value;
                                        foreach (var symbol in guidTranslated)
                                        {
                                            var actualName = exportArchive.GetLinkingName(buildType, symbol);
                                            w.WriteLine("EXTERN({0});", actualName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // this is a simple resource failure and should be statically anaylsis'ed for that, but keeping it as
                        // a place holder
                    }
                }
            }

            // pass this on for toolchains that generate additional files when code sharing
            base.GenerateCodeSharingExportLinkerFiles(proj, context, dir);
        }

        /// <summary>
        /// Importing projects include the file named by LOADABLE_INCLUDE_NAME.
        /// </summary>
        public override string CodeShareLinkerIncludeFile => LOADABLE_INCLUDE_NAME;

        public override IEnumerable<string> CodeShareLinkerFiles
        {
            get
            {
                // The exporter include file comes first, followed by whatever files the base class
                // lists.
                yield return LOADER_INCLUDE_NAME;

                foreach (var file in base.CodeShareLinkerFiles)
                {
                    yield return file;
                }
            }
        }
        #endregion
    }
}
