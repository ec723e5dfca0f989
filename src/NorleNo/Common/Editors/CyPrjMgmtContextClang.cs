/*
 * Gathers, once at construction, what a clang-based language service needs to parse one file of a
 * project: include paths, macro definitions and undefinitions, keywords, the set of compilable
 * files, and clang target and -std flags. The constructor looks up the editor toolchain info for
 * the project's toolchain and hands it, with the project, to a series of Init methods. Each of
 * these fills its own fields and reads none of the others, so their order does not change the
 * result. The explicit IDralaLixContext members only hand the stored values back, so a context
 * reflects the project as it was when it was built.
 */
using Galdenia.CE;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.Editors {
    /// <summary>
    ///     Turns a CyPrjMgmtProject into an IDralaLixContext so that it can be consumed by lang services.
    /// </summary>
    internal class CyPrjMgmtContextClang : IDralaLixContext {
        /// <summary>
        /// Path of the file being edited, handed back unchanged through IDralaLixContext.Filename.
        /// </summary>
        string m_filename;
        /// <summary>
        /// The project's VirtualName, returned as IndexKey, so every file opened from the same
        /// project reports the same key.
        /// </summary>
        string m_prjCanonicalName;
        /// <summary>
        /// Include paths from all of the project's build contexts, made canonical against the
        /// project's virtual directory where that succeeds; duplicates across contexts are kept.
        /// </summary>
        List<string> m_userIncludePaths;
        /// <summary>
        /// The toolchain's system include paths, canonicalized the same way; a path that fails
        /// canonicalization is kept as given.
        /// </summary>
        List<string> m_systemIncludePaths;
        /// <summary>
        /// Macro name to value. An empty string means defined with no value; keyword entries carry
        /// whatever value the keyword table holds, null for register unless the toolchain replaces
        /// it.
        /// </summary>
        Dictionary<string, string> m_customDefines;
        /// <summary>
        /// Clang predefined names that the toolchain does not define and that are not in
        /// CLANG_BUILTINS; these are handed to the service as undefines.
        /// </summary>
        List<string> m_customUndefines;
        /// <summary>
        /// Virtual names of compilable files from this project and its external include
        /// dependencies; being a set, it holds each name once.
        /// </summary>
        HashSet<string> m_linkedFiles;
        /// <summary>
        /// Clang -target and -mcpu arguments for the chosen processor type; empty when no target
        /// was found.
        /// </summary>
        string[] m_clangCpuCmdLineArgs;
        /// <summary>
        /// A single -std flag chosen from the toolchain's C99 support.
        /// </summary>
        string[] m_clangToolchainCmdLineArgs;
        /// <summary>
        /// Used as a set: only the keys matter and every value is null. It holds
        /// _CRT_SECURE_NO_WARNINGS plus the clang builtins the toolchain does not define, with any
        /// argument list removed.
        /// </summary>
        Dictionary<string, string> m_codeCompleteExclusions;
        /// <summary>
        /// Keyword to replacement text. The key register is always present; toolchain keywords are
        /// added to it or replace its value.
        /// </summary>
        Dictionary<string, string> m_customKeywords;

        /// <summary>
        /// Everything is computed here and neither the project nor the toolchain info is kept, so
        /// later project changes need a new context.
        /// </summary>
        public CyPrjMgmtContextClang(string filename, CyPrjMgmtProject project) {
            m_filename = filename;
            m_prjCanonicalName = project.VirtualName;

            // Looked up once by the project's toolchain ID and passed to every Init step that
            // needs toolchain data.
            ICyCodeEditorToolchainInfo toolchainInfo = CyToolchainMgr.GetAppPlugin()
                    .GetToolChainInfoForEditor(project.ToolchainID);
            InitUserIncludePaths(project);
            InitSystemIncludePaths(project, toolchainInfo);
            InitCustomDefines(project, toolchainInfo);
            InitCustomUndefines(toolchainInfo);
            InitLinkedFiles(project, toolchainInfo);
            // The file name is passed again so that per-file core settings can take precedence
            // over the project's processors.
            InitClangCpuCmdLineArgs(project, filename);
            // Only the toolchain's C99 support decides the -std flag.
            InitClangToolchainCmdLineArgs(toolchainInfo.SupportsC99);
        }

        /// <summary>
        /// Either branch yields an array of exactly one element: { "-std=gnu99" } when SupportsC99
        /// is true, otherwise { "-std=c89" }.
        /// </summary>
        private void InitClangToolchainCmdLineArgs(bool supportsC99) {
            if (supportsC99) {
                m_clangToolchainCmdLineArgs = new string[] { "-std=gnu99" };
            } else {
                m_clangToolchainCmdLineArgs = new string[] { "-std=c89" };
            }
        }

        /// <summary>
        /// Chooses the processor set. The edited file's own BuildType.Cores is used when the file
        /// is found in the project and has cores set; otherwise the project's SelectedProcessors is
        /// used.
        /// </summary>
        private void InitClangCpuCmdLineArgs(CyPrjMgmtProject project, string filename) {
            IEnumerable<CyDcProcessor> processors;
            // If the path cannot be converted, currentFile stays null and the project processors
            // are used.
            CyRsltOrErr<CyAbsPath> canonicalName = CyAbsPath.Convert(filename);
            CyPrjMgmtFile currentFile = null;
            if (canonicalName.IsOk) {
                currentFile =
                        project.FindItemByCanonicalName<CyPrjMgmtFile>(canonicalName.Value, false);
            }
            // Only a null Cores list falls back to the project. An empty, non-null Cores list is
            // used as is and ends with NoTarget.
            if (currentFile != null && currentFile.BuildType.Cores != null) {
                processors = currentFile.BuildType.Cores;
            } else {
                processors = project.SelectedProcessors;
            }

            // Keeps the processor type that compares greatest under the enum's ordering, starting
            // from NoTarget, so an empty set gives NoTarget and no arguments. For example, if
            // CortexM4 is ordered above CortexM0, a selection of both gets the Cortex-M4 flags.
            CyDcProcessorType maxType = CyDcProcessorType.NoTarget;
            foreach (CyDcProcessor proc in processors) {
                if (maxType < proc.Type) {
                    maxType = proc.Type;
                }
            }
            m_clangCpuCmdLineArgs = GetCpuCmdLineArgsFromProcessor(maxType);
        }

        /// <summary>
        /// Maps one processor type to clang target flags. NoTarget and any type without a case
        /// return an empty array, which adds no target arguments at all.
        /// </summary>
        private static string[] GetCpuCmdLineArgsFromProcessor(CyDcProcessorType processorType) {
            switch (processorType) {
                case CyDcProcessorType.NoTarget:
                    return new string[] { };
                case CyDcProcessorType.CortexM0:
                    return new string[] { "-target", "armv6m-unknown-none-eabi", "-mcpu=cortex-m0" };
                // CortexM0p returns the same triple and -mcpu value as CortexM0.
                case CyDcProcessorType.CortexM0p:
                    return new string[] { "-target", "armv6m-unknown-none-eabi", "-mcpu=cortex-m0" };
                case CyDcProcessorType.CortexM3:
                    return new string[] { "-target", "armv7m-unknown-none-eabi", "-mcpu=cortex-m3" };
                case CyDcProcessorType.CortexM4:
                    return new string[] { "-target", "armv7em-unknown-none-eabi", "-mcpu=cortex-m4" };
                case CyDcProcessorType.CortexM7:
                    return new string[] { "-target", "armv7em-unknown-none-eabi", "-mcpu=cortex-m7" };
                default:
                    return new string[] { };
            }
        }

        /// <summary>
        /// Collects the files to link: those of the project itself, then those of each dependency
        /// that the workspace returns for the Includes and ExternalOnly flags.
        /// </summary>
        private void InitLinkedFiles(CyPrjMgmtProject project, ICyCodeEditorToolchainInfo toolchainInfo) {
            m_linkedFiles = new HashSet<string>();
            CyErr err;
            // err is an out value checked right after the call; on success the returned list is
            // extended in place with Insert.
            var deps = project.Workspace.GetCodeDependencyProjects(project, CyPrjMgmtDependencySetFlags.Includes | CyPrjMgmtDependencySetFlags.ExternalOnly, out err);
            // When the dependency lookup fails, the dependencies are dropped and only the
            // project's own files are collected; construction still goes on.
            if (err.IsNotOk) {
                deps = new List<CyPrjMgmtProject> { project };
            } else {
                // Index 0 makes the project's own files the first ones scanned; because the result
                // is a set, the order does not change its contents.
                deps.Insert(0, project);
            }
            foreach (var proj in deps) {
                // Every file item under each project is considered, at any directory depth.
                foreach (var file in proj.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, true)) {
                    // A file is kept only when its build type is compilable and also valid for the
                    // toolchain's GenericName.
                    if (file.BuildType.IsCompilableFileType && file.BuildType.IsValidFor(toolchainInfo.GenericName)) {
                        m_linkedFiles.Add(file.VirtualName);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts clang's predefined names for this toolchain into three groups. Names the toolchain
        /// also defines are left untouched, clang builtins are hidden from code completion, and
        /// every other name becomes an undefine.
        /// </summary>
        private void InitCustomUndefines(ICyCodeEditorToolchainInfo toolchainInfo) {
            m_codeCompleteExclusions = new Dictionary<string, string>();
            // Seeded so that this name, which InitCustomDefines always defines, does not show up
            // in completion.
            m_codeCompleteExclusions.Add("_CRT_SECURE_NO_WARNINGS", null);
            var toProcess = new List<string>();
            // GetDefines is called once; only its keys are used here, for name matching, and its
            // values are ignored.
            var toolchainDefines = toolchainInfo.GetDefines();
            var toolchainDefineKeys = new HashSet<string>();
            {
                string[] items;
                // Each key is cut at the first '(', so a function-like toolchain define such as
                // MAX(a,b) is matched as MAX. A key without '(' is kept whole, because Split then
                // returns a single item.
                foreach (var define in toolchainDefines.Keys) {
                    items = define.Split(new[] { '(' });
                    toolchainDefineKeys.Add(items[0]);
                }
            }
            // A fresh set for this toolchain, including any names the toolchain added to it.
            foreach (var define in (GetClangDefinesForToolchain(toolchainInfo))) {
                // A clang name that exactly matches a toolchain define is neither undefined nor
                // hidden here.
                if (!toolchainDefineKeys.Contains(define)) {
                    // Every name outside CLANG_BUILTINS goes to the undefine list and skips the
                    // exclusion step. This also covers C keywords such as int that appear in the
                    // clang set.
                    if (!CLANG_BUILTINS.Contains(define)) {
                        toProcess.Add(define);
                        continue;
                    }
                    // Builtins are not undefined but hidden from completion. An argument list is
                    // removed first: for "__has_include(STR)" the span from '(' through the first
                    // ')' goes, leaving "__has_include".
                    var argListStart = define.IndexOf('(');
                    var argListEnd = define.IndexOf(')');
                    var noArgs = define;
                    if (argListStart >= 0 && argListEnd >= 0) {
                        noArgs = define.Remove(argListStart, argListEnd - argListStart + 1);
                    }
                    // The indexer is used so that a name that repeats after stripping overwrites
                    // its entry; Add would throw on it.
                    m_codeCompleteExclusions[noArgs] = null;
                }
            }
            m_customUndefines = toProcess;
        }

        /// <summary>
        /// Compared by exact string against the clang set, so the "(STR)" forms only match entries
        /// that carry the same suffix. As an instance field, each context builds its own copy.
        /// </summary>
        private readonly ISet<string> CLANG_BUILTINS = new HashSet<string>() {
            "__COUNTER__" ,
            "__DATE__" ,
            "__FILE__" ,
            "__INCLUDE_LEVEL__" ,
            "__is_identifier" ,
            "__LINE__" ,
            "__TIME__" ,
            "__TIMESTAMP__" ,
            "_Pragma" ,
            "__has_include(STR)" ,
            "__has_include_next(STR)" ,
            "_Nonnull" ,
            "_Null_unspecified" ,
            "_Nullable" ,
            "__building_module" ,
            "__has_attribute" ,
            "__has_builtin" ,
            "__has_declspec_attribute" ,
            "__has_extension" ,
            "__has_feature" ,
            "__has_include" ,
            "__has_include_next" ,
            "__has_warning" ,
        };

        /// <summary>
        /// Returns a new set on every call, so callers can change it freely. SupportsC99 picks
        /// between two lists. The C99 list adds names such as __STDC_VERSION__, _Bool, inline and
        /// restrict, and has __GNUC_STDC_INLINE__ where the C89 list has __GNUC_GNU_INLINE__.
        /// </summary>
        public static ISet<string> GetClangDefinesForToolchain(ICyCodeEditorToolchainInfo info) {
            HashSet<string> output;
            // Branches on the same SupportsC99 flag that InitClangToolchainCmdLineArgs uses, so
            // the predefined names match the chosen -std flag.
            if (!info.SupportsC99) {
                output = new HashSet<string>() {
                    "__ATOMIC_ACQ_REL" ,
                    "__ATOMIC_ACQUIRE" ,
                    "__ATOMIC_CONSUME" ,
                    "__ATOMIC_RELAXED" ,
                    "__ATOMIC_RELEASE" ,
                    "__ATOMIC_SEQ_CST" ,
                    "__BIGGEST_ALIGNMENT__" ,
                    "__building_module" ,
                    "__BYTE_ORDER__" ,
                    "__CHAR16_TYPE__" ,
                    "__CHAR32_TYPE__" ,
                    "__CHAR_BIT__" ,
                    "__clang__" ,
                    "__CLANG_ATOMIC_BOOL_LOCK_FREE" ,
                    "__CLANG_ATOMIC_CHAR16_T_LOCK_FREE" ,
                    "__CLANG_ATOMIC_CHAR32_T_LOCK_FREE" ,
                    "__CLANG_ATOMIC_CHAR_LOCK_FREE" ,
                    "__CLANG_ATOMIC_INT_LOCK_FREE" ,
                    "__CLANG_ATOMIC_LLONG_LOCK_FREE" ,
                    "__CLANG_ATOMIC_LONG_LOCK_FREE" ,
                    "__CLANG_ATOMIC_POINTER_LOCK_FREE" ,
                    "__CLANG_ATOMIC_SHORT_LOCK_FREE" ,
                    "__CLANG_ATOMIC_WCHAR_T_LOCK_FREE" ,
                    "__clang_major__" ,
                    "__clang_minor__" ,
                    "__clang_patchlevel__" ,
                    "__clang_version__" ,
                    "__CONSTANT_CFSTRINGS__" ,
                    "__COUNTER__" ,
                    "__DATE__" ,
                    "__DBL_DECIMAL_DIG__" ,
                    "__DBL_DENORM_MIN__" ,
                    "__DBL_DIG__" ,
                    "__DBL_EPSILON__" ,
                    "__DBL_HAS_DENORM__" ,
                    "__DBL_HAS_INFINITY__" ,
                    "__DBL_HAS_QUIET_NAN__" ,
                    "__DBL_MANT_DIG__" ,
                    "__DBL_MAX_10_EXP__" ,
                    "__DBL_MAX__" ,
                    "__DBL_MAX_EXP__" ,
                    "__DBL_MIN_10_EXP__" ,
                    "__DBL_MIN__" ,
                    "__DBL_MIN_EXP__" ,
                    "__DECIMAL_DIG__" ,
                    "__FILE__" ,
                    "__FINITE_MATH_ONLY__" ,
                    "__FLT_DECIMAL_DIG__" ,
                    "__FLT_DENORM_MIN__" ,
                    "__FLT_DIG__" ,
                    "__FLT_EPSILON__" ,
                    "__FLT_EVAL_METHOD__" ,
                    "__FLT_HAS_DENORM__" ,
                    "__FLT_HAS_INFINITY__" ,
                    "__FLT_HAS_QUIET_NAN__" ,
                    "__FLT_MANT_DIG__" ,
                    "__FLT_MAX_10_EXP__" ,
                    "__FLT_MAX__" ,
                    "__FLT_MAX_EXP__" ,
                    "__FLT_MIN_10_EXP__" ,
                    "__FLT_MIN__" ,
                    "__FLT_MIN_EXP__" ,
                    "__FLT_RADIX__" ,
                    "__GCC_ATOMIC_BOOL_LOCK_FREE" ,
                    "__GCC_ATOMIC_CHAR16_T_LOCK_FREE" ,
                    "__GCC_ATOMIC_CHAR32_T_LOCK_FREE" ,
                    "__GCC_ATOMIC_CHAR_LOCK_FREE" ,
                    "__GCC_ATOMIC_INT_LOCK_FREE" ,
                    "__GCC_ATOMIC_LLONG_LOCK_FREE" ,
                    "__GCC_ATOMIC_LONG_LOCK_FREE" ,
                    "__GCC_ATOMIC_POINTER_LOCK_FREE" ,
                    "__GCC_ATOMIC_SHORT_LOCK_FREE" ,
                    "__GCC_ATOMIC_TEST_AND_SET_TRUEVAL" ,
                    "__GCC_ATOMIC_WCHAR_T_LOCK_FREE" ,
                    "__GNUC__" ,
                    "__GNUC_GNU_INLINE__" ,
                    "__GNUC_MINOR__" ,
                    "__GNUC_PATCHLEVEL__" ,
                    "__GXX_ABI_VERSION" ,
                    "__has_attribute" ,
                    "__has_builtin" ,
                    "__has_declspec_attribute" ,
                    "__has_extension" ,
                    "__has_feature" ,
                    "__has_include" ,
                    "__has_include_next" ,
                    "__has_warning" ,
                    "__i386" ,
                    "__i386__" ,
                    "__ILP32__" ,
                    "__INCLUDE_LEVEL__" ,
                    "__INT16_C_SUFFIX__" ,
                    "__INT16_FMTd__" ,
                    "__INT16_FMTi__" ,
                    "__INT16_MAX__" ,
                    "__INT16_TYPE__" ,
                    "__INT32_C_SUFFIX__" ,
                    "__INT32_FMTd__" ,
                    "__INT32_FMTi__" ,
                    "__INT32_MAX__" ,
                    "__INT32_TYPE__" ,
                    "__INT64_C_SUFFIX__" ,
                    "__INT64_FMTd__" ,
                    "__INT64_FMTi__" ,
                    "__INT64_MAX__" ,
                    "__INT64_TYPE__" ,
                    "__INT8_C_SUFFIX__" ,
                    "__INT8_FMTd__" ,
                    "__INT8_FMTi__" ,
                    "__INT8_MAX__" ,
                    "__INT8_TYPE__" ,
                    "__INT_FAST16_FMTd__" ,
                    "__INT_FAST16_FMTi__" ,
                    "__INT_FAST16_MAX__" ,
                    "__INT_FAST16_TYPE__" ,
                    "__INT_FAST32_FMTd__" ,
                    "__INT_FAST32_FMTi__" ,
                    "__INT_FAST32_MAX__" ,
                    "__INT_FAST32_TYPE__" ,
                    "__INT_FAST64_FMTd__" ,
                    "__INT_FAST64_FMTi__" ,
                    "__INT_FAST64_MAX__" ,
                    "__INT_FAST64_TYPE__" ,
                    "__INT_FAST8_FMTd__" ,
                    "__INT_FAST8_FMTi__" ,
                    "__INT_FAST8_MAX__" ,
                    "__INT_FAST8_TYPE__" ,
                    "__INT_LEAST16_FMTd__" ,
                    "__INT_LEAST16_FMTi__" ,
                    "__INT_LEAST16_MAX__" ,
                    "__INT_LEAST16_TYPE__" ,
                    "__INT_LEAST32_FMTd__" ,
                    "__INT_LEAST32_FMTi__" ,
                    "__INT_LEAST32_MAX__" ,
                    "__INT_LEAST32_TYPE__" ,
                    "__INT_LEAST64_FMTd__" ,
                    "__INT_LEAST64_FMTi__" ,
                    "__INT_LEAST64_MAX__" ,
                    "__INT_LEAST64_TYPE__" ,
                    "__INT_LEAST8_FMTd__" ,
                    "__INT_LEAST8_FMTi__" ,
                    "__INT_LEAST8_MAX__" ,
                    "__INT_LEAST8_TYPE__" ,
                    "__INT_MAX__" ,
                    "__INTMAX_C_SUFFIX__" ,
                    "__INTMAX_FMTd__" ,
                    "__INTMAX_FMTi__" ,
                    "__INTMAX_MAX__" ,
                    "__INTMAX_TYPE__" ,
                    "__INTMAX_WIDTH__" ,
                    "__INTPTR_FMTd__" ,
                    "__INTPTR_FMTi__" ,
                    "__INTPTR_MAX__" ,
                    "__INTPTR_TYPE__" ,
                    "__INTPTR_WIDTH__" ,
                    "__is_identifier" ,
                    "__LDBL_DECIMAL_DIG__" ,
                    "__LDBL_DENORM_MIN__" ,
                    "__LDBL_DIG__" ,
                    "__LDBL_EPSILON__" ,
                    "__LDBL_HAS_DENORM__" ,
                    "__LDBL_HAS_INFINITY__" ,
                    "__LDBL_HAS_QUIET_NAN__" ,
                    "__LDBL_MANT_DIG__" ,
                    "__LDBL_MAX_10_EXP__" ,
                    "__LDBL_MAX__" ,
                    "__LDBL_MAX_EXP__" ,
                    "__LDBL_MIN_10_EXP__" ,
                    "__LDBL_MIN__" ,
                    "__LDBL_MIN_EXP__" ,
                    "__LINE__" ,
                    "__LITTLE_ENDIAN__" ,
                    "__llvm__" ,
                    "__LONG_LONG_MAX__" ,
                    "__LONG_MAX__" ,
                    "__NO_INLINE__" ,
                    "__NO_MATH_INLINES" ,
                    "__OBJC_BOOL_IS_BOOL" ,
                    "__ORDER_BIG_ENDIAN__" ,
                    "__ORDER_LITTLE_ENDIAN__" ,
                    "__ORDER_PDP_ENDIAN__" ,
                    "__POINTER_WIDTH__" ,
                    "__PRAGMA_REDEFINE_EXTNAME" ,
                    "__PTRDIFF_FMTd__" ,
                    "__PTRDIFF_FMTi__" ,
                    "__PTRDIFF_MAX__" ,
                    "__PTRDIFF_TYPE__" ,
                    "__PTRDIFF_WIDTH__" ,
                    "__REGISTER_PREFIX__" ,
                    "__SCHAR_MAX__" ,
                    "__SHRT_MAX__" ,
                    "__SIG_ATOMIC_MAX__" ,
                    "__SIG_ATOMIC_WIDTH__" ,
                    "__SIZE_FMTo__" ,
                    "__SIZE_FMTu__" ,
                    "__SIZE_FMTX__" ,
                    "__SIZE_FMTx__" ,
                    "__SIZE_MAX__" ,
                    "__SIZE_TYPE__" ,
                    "__SIZE_WIDTH__" ,
                    "__SIZEOF_DOUBLE__" ,
                    "__SIZEOF_FLOAT__" ,
                    "__SIZEOF_INT__" ,
                    "__SIZEOF_LONG__" ,
                    "__SIZEOF_LONG_DOUBLE__" ,
                    "__SIZEOF_LONG_LONG__" ,
                    "__SIZEOF_POINTER__" ,
                    "__SIZEOF_PTRDIFF_T__" ,
                    "__SIZEOF_SHORT__" ,
                    "__SIZEOF_SIZE_T__" ,
                    "__SIZEOF_WCHAR_T__" ,
                    "__SIZEOF_WINT_T__" ,
                    "__STDC__" ,
                    "__STDC_HOSTED__" ,
                    "__STDC_UTF_16__" ,
                    "__STDC_UTF_32__" ,
                    "__TIME__" ,
                    "__TIMESTAMP__" ,
                    "__UINT16_C_SUFFIX__" ,
                    "__UINT16_FMTo__" ,
                    "__UINT16_FMTu__" ,
                    "__UINT16_FMTX__" ,
                    "__UINT16_FMTx__" ,
                    "__UINT16_MAX__" ,
                    "__UINT16_TYPE__" ,
                    "__UINT32_C_SUFFIX__" ,
                    "__UINT32_FMTo__" ,
                    "__UINT32_FMTu__" ,
                    "__UINT32_FMTX__" ,
                    "__UINT32_FMTx__" ,
                    "__UINT32_MAX__" ,
                    "__UINT32_TYPE__" ,
                    "__UINT64_C_SUFFIX__" ,
                    "__UINT64_FMTo__" ,
                    "__UINT64_FMTu__" ,
                    "__UINT64_FMTX__" ,
                    "__UINT64_FMTx__" ,
                    "__UINT64_MAX__" ,
                    "__UINT64_TYPE__" ,
                    "__UINT8_C_SUFFIX__" ,
                    "__UINT8_FMTo__" ,
                    "__UINT8_FMTu__" ,
                    "__UINT8_FMTX__" ,
                    "__UINT8_FMTx__" ,
                    "__UINT8_MAX__" ,
                    "__UINT8_TYPE__" ,
                    "__UINT_FAST16_FMTo__" ,
                    "__UINT_FAST16_FMTu__" ,
                    "__UINT_FAST16_FMTX__" ,
                    "__UINT_FAST16_FMTx__" ,
                    "__UINT_FAST16_MAX__" ,
                    "__UINT_FAST16_TYPE__" ,
                    "__UINT_FAST32_FMTo__" ,
                    "__UINT_FAST32_FMTu__" ,
                    "__UINT_FAST32_FMTX__" ,
                    "__UINT_FAST32_FMTx__" ,
                    "__UINT_FAST32_MAX__" ,
                    "__UINT_FAST32_TYPE__" ,
                    "__UINT_FAST64_FMTo__" ,
                    "__UINT_FAST64_FMTu__" ,
                    "__UINT_FAST64_FMTX__" ,
                    "__UINT_FAST64_FMTx__" ,
                    "__UINT_FAST64_MAX__" ,
                    "__UINT_FAST64_TYPE__" ,
                    "__UINT_FAST8_FMTo__" ,
                    "__UINT_FAST8_FMTu__" ,
                    "__UINT_FAST8_FMTX__" ,
                    "__UINT_FAST8_FMTx__" ,
                    "__UINT_FAST8_MAX__" ,
                    "__UINT_FAST8_TYPE__" ,
                    "__UINT_LEAST16_FMTo__" ,
                    "__UINT_LEAST16_FMTu__" ,
                    "__UINT_LEAST16_FMTX__" ,
                    "__UINT_LEAST16_FMTx__" ,
                    "__UINT_LEAST16_MAX__" ,
                    "__UINT_LEAST16_TYPE__" ,
                    "__UINT_LEAST32_FMTo__" ,
                    "__UINT_LEAST32_FMTu__" ,
                    "__UINT_LEAST32_FMTX__" ,
                    "__UINT_LEAST32_FMTx__" ,
                    "__UINT_LEAST32_MAX__" ,
                    "__UINT_LEAST32_TYPE__" ,
                    "__UINT_LEAST64_FMTo__" ,
                    "__UINT_LEAST64_FMTu__" ,
                    "__UINT_LEAST64_FMTX__" ,
                    "__UINT_LEAST64_FMTx__" ,
                    "__UINT_LEAST64_MAX__" ,
                    "__UINT_LEAST64_TYPE__" ,
                    "__UINT_LEAST8_FMTo__" ,
                    "__UINT_LEAST8_FMTu__" ,
                    "__UINT_LEAST8_FMTX__" ,
                    "__UINT_LEAST8_FMTx__" ,
                    "__UINT_LEAST8_MAX__" ,
                    "__UINT_LEAST8_TYPE__" ,
                    "__UINTMAX_C_SUFFIX__" ,
                    "__UINTMAX_FMTo__" ,
                    "__UINTMAX_FMTu__" ,
                    "__UINTMAX_FMTX__" ,
                    "__UINTMAX_FMTx__" ,
                    "__UINTMAX_MAX__" ,
                    "__UINTMAX_TYPE__" ,
                    "__UINTMAX_WIDTH__" ,
                    "__UINTPTR_FMTo__" ,
                    "__UINTPTR_FMTu__" ,
                    "__UINTPTR_FMTX__" ,
                    "__UINTPTR_FMTx__" ,
                    "__UINTPTR_MAX__" ,
                    "__UINTPTR_TYPE__" ,
                    "__UINTPTR_WIDTH__" ,
                    "__USER_LABEL_PREFIX__" ,
                    "__VERSION__" ,
                    "__WCHAR_MAX__" ,
                    "__WCHAR_TYPE__" ,
                    "__WCHAR_UNSIGNED__" ,
                    "__WCHAR_WIDTH__" ,
                    "__WINT_TYPE__" ,
                    "__WINT_WIDTH__" ,
                    "_ILP32" ,
                    "_INTEGRAL_MAX_BITS" ,
                    "_M_IX86" ,
                    "_Nonnull" ,
                    "_Null_unspecified" ,
                    "_Nullable" ,
                    "_Pragma" ,
                    "_WIN32" ,
                    "char" ,
                    "const" ,
                    "double" ,
                    "enum" ,
                    "extern" ,
                    "float" ,
                    "i386" ,
                    "int" ,
                    "long" ,
                    "short" ,
                    "signed" ,
                    "static" ,
                    "struct" ,
                    "Pattern",
                    "Pattern",
                    "Pattern",
                    "union" ,
                    "unsigned" ,
                    "void" ,
                    "volatile" ,
                };

            } else {
                // Besides the names above, the C99 list also includes __auto_type, _Complex and
                // _Imaginary.
                output = new HashSet<string>() {
                    "__ATOMIC_ACQ_REL" ,
                    "__ATOMIC_ACQUIRE" ,
                    "__ATOMIC_CONSUME" ,
                    "__ATOMIC_RELAXED" ,
                    "__ATOMIC_RELEASE" ,
                    "__ATOMIC_SEQ_CST" ,
                    "__auto_type" ,
                    "COMPLETIO" ,
                    "__BIGGEST_ALIGNMENT__" ,
                    "__building_module" ,
                    "__BYTE_ORDER__" ,
                    "__CHAR16_TYPE__" ,
                    "__CHAR32_TYPE__" ,
                    "__CHAR_BIT__" ,
                    "__clang__" ,
                    "__CLANG_ATOMIC_BOOL_LOCK_FREE" ,
                    "__CLANG_ATOMIC_CHAR16_T_LOCK_FREE" ,
                    "__CLANG_ATOMIC_CHAR32_T_LOCK_FREE" ,
                    "__CLANG_ATOMIC_CHAR_LOCK_FREE" ,
                    "__CLANG_ATOMIC_INT_LOCK_FREE" ,
                    "__CLANG_ATOMIC_LLONG_LOCK_FREE" ,
                    "__CLANG_ATOMIC_LONG_LOCK_FREE" ,
                    "__CLANG_ATOMIC_POINTER_LOCK_FREE" ,
                    "__CLANG_ATOMIC_SHORT_LOCK_FREE" ,
                    "__CLANG_ATOMIC_WCHAR_T_LOCK_FREE" ,
                    "__clang_major__" ,
                    "__clang_minor__" ,
                    "__clang_patchlevel__" ,
                    "__clang_version__" ,
                    "__CONSTANT_CFSTRINGS__" ,
                    "__COUNTER__" ,
                    "__DATE__" ,
                    "__DBL_DECIMAL_DIG__" ,
                    "__DBL_DENORM_MIN__" ,
                    "__DBL_DIG__" ,
                    "__DBL_EPSILON__" ,
                    "__DBL_HAS_DENORM__" ,
                    "__DBL_HAS_INFINITY__" ,
                    "__DBL_HAS_QUIET_NAN__" ,
                    "__DBL_MANT_DIG__" ,
                    "__DBL_MAX_10_EXP__" ,
                    "__DBL_MAX__" ,
                    "__DBL_MAX_EXP__" ,
                    "__DBL_MIN_10_EXP__" ,
                    "__DBL_MIN__" ,
                    "__DBL_MIN_EXP__" ,
                    "__DECIMAL_DIG__" ,
                    "__FILE__" ,
                    "__FINITE_MATH_ONLY__" ,
                    "__FLT_DECIMAL_DIG__" ,
                    "__FLT_DENORM_MIN__" ,
                    "__FLT_DIG__" ,
                    "__FLT_EPSILON__" ,
                    "__FLT_EVAL_METHOD__" ,
                    "__FLT_HAS_DENORM__" ,
                    "__FLT_HAS_INFINITY__" ,
                    "__FLT_HAS_QUIET_NAN__" ,
                    "__FLT_MANT_DIG__" ,
                    "__FLT_MAX_10_EXP__" ,
                    "__FLT_MAX__" ,
                    "__FLT_MAX_EXP__" ,
                    "__FLT_MIN_10_EXP__" ,
                    "__FLT_MIN__" ,
                    "__FLT_MIN_EXP__" ,
                    "__FLT_RADIX__" ,
                    "__GCC_ATOMIC_BOOL_LOCK_FREE" ,
                    "__GCC_ATOMIC_CHAR16_T_LOCK_FREE" ,
                    "__GCC_ATOMIC_CHAR32_T_LOCK_FREE" ,
                    "__GCC_ATOMIC_CHAR_LOCK_FREE" ,
                    "__GCC_ATOMIC_INT_LOCK_FREE" ,
                    "__GCC_ATOMIC_LLONG_LOCK_FREE" ,
                    "__GCC_ATOMIC_LONG_LOCK_FREE" ,
                    "__GCC_ATOMIC_POINTER_LOCK_FREE" ,
                    "__GCC_ATOMIC_SHORT_LOCK_FREE" ,
                    "__GCC_ATOMIC_TEST_AND_SET_TRUEVAL" ,
                    "__GCC_ATOMIC_WCHAR_T_LOCK_FREE" ,
                    "__GNUC__" ,
                    "__GNUC_MINOR__" ,
                    "__GNUC_PATCHLEVEL__" ,
                    "__GNUC_STDC_INLINE__" ,
                    "__GXX_ABI_VERSION" ,
                    "__has_attribute" ,
                    "__has_builtin" ,
                    "__has_declspec_attribute" ,
                    "__has_extension" ,
                    "__has_feature" ,
                    "__has_include" ,
                    "__has_include_next" ,
                    "__has_warning" ,
                    "__i386" ,
                    "__i386__" ,
                    "__ILP32__" ,
                    "__INCLUDE_LEVEL__" ,
                    "__INT16_C_SUFFIX__" ,
                    "__INT16_FMTd__" ,
                    "__INT16_FMTi__" ,
                    "__INT16_MAX__" ,
                    "__INT16_TYPE__" ,
                    "__INT32_C_SUFFIX__" ,
                    "__INT32_FMTd__" ,
                    "__INT32_FMTi__" ,
                    "__INT32_MAX__" ,
                    "__INT32_TYPE__" ,
                    "__INT64_C_SUFFIX__" ,
                    "__INT64_FMTd__" ,
                    "__INT64_FMTi__" ,
                    "__INT64_MAX__" ,
                    "__INT64_TYPE__" ,
                    "__INT8_C_SUFFIX__" ,
                    "__INT8_FMTd__" ,
                    "__INT8_FMTi__" ,
                    "__INT8_MAX__" ,
                    "__INT8_TYPE__" ,
                    "__INT_FAST16_FMTd__" ,
                    "__INT_FAST16_FMTi__" ,
                    "__INT_FAST16_MAX__" ,
                    "__INT_FAST16_TYPE__" ,
                    "__INT_FAST32_FMTd__" ,
                    "__INT_FAST32_FMTi__" ,
                    "__INT_FAST32_MAX__" ,
                    "__INT_FAST32_TYPE__" ,
                    "__INT_FAST64_FMTd__" ,
                    "__INT_FAST64_FMTi__" ,
                    "__INT_FAST64_MAX__" ,
                    "__INT_FAST64_TYPE__" ,
                    "__INT_FAST8_FMTd__" ,
                    "__INT_FAST8_FMTi__" ,
                    "__INT_FAST8_MAX__" ,
                    "__INT_FAST8_TYPE__" ,
                    "__INT_LEAST16_FMTd__" ,
                    "__INT_LEAST16_FMTi__" ,
                    "__INT_LEAST16_MAX__" ,
                    "__INT_LEAST16_TYPE__" ,
                    "__INT_LEAST32_FMTd__" ,
                    "__INT_LEAST32_FMTi__" ,
                    "__INT_LEAST32_MAX__" ,
                    "__INT_LEAST32_TYPE__" ,
                    "__INT_LEAST64_FMTd__" ,
                    "__INT_LEAST64_FMTi__" ,
                    "__INT_LEAST64_MAX__" ,
                    "__INT_LEAST64_TYPE__" ,
                    "__INT_LEAST8_FMTd__" ,
                    "__INT_LEAST8_FMTi__" ,
                    "__INT_LEAST8_MAX__" ,
                    "__INT_LEAST8_TYPE__" ,
                    "__INT_MAX__" ,
                    "__INTMAX_C_SUFFIX__" ,
                    "__INTMAX_FMTd__" ,
                    "__INTMAX_FMTi__" ,
                    "__INTMAX_MAX__" ,
                    "__INTMAX_TYPE__" ,
                    "__INTMAX_WIDTH__" ,
                    "__INTPTR_FMTd__" ,
                    "__INTPTR_FMTi__" ,
                    "__INTPTR_MAX__" ,
                    "__INTPTR_TYPE__" ,
                    "__INTPTR_WIDTH__" ,
                    "__is_identifier" ,
                    "__LDBL_DECIMAL_DIG__" ,
                    "__LDBL_DENORM_MIN__" ,
                    "__LDBL_DIG__" ,
                    "__LDBL_EPSILON__" ,
                    "__LDBL_HAS_DENORM__" ,
                    "__LDBL_HAS_INFINITY__" ,
                    "__LDBL_HAS_QUIET_NAN__" ,
                    "__LDBL_MANT_DIG__" ,
                    "__LDBL_MAX_10_EXP__" ,
                    "__LDBL_MAX__" ,
                    "__LDBL_MAX_EXP__" ,
                    "__LDBL_MIN_10_EXP__" ,
                    "__LDBL_MIN__" ,
                    "__LDBL_MIN_EXP__" ,
                    "__LINE__" ,
                    "__LITTLE_ENDIAN__" ,
                    "__llvm__" ,
                    "__LONG_LONG_MAX__" ,
                    "__LONG_MAX__" ,
                    "__NO_INLINE__" ,
                    "__NO_MATH_INLINES" ,
                    "__OBJC_BOOL_IS_BOOL" ,
                    "__ORDER_BIG_ENDIAN__" ,
                    "__ORDER_LITTLE_ENDIAN__" ,
                    "__ORDER_PDP_ENDIAN__" ,
                    "__POINTER_WIDTH__" ,
                    "__PRAGMA_REDEFINE_EXTNAME" ,
                    "__PTRDIFF_FMTd__" ,
                    "__PTRDIFF_FMTi__" ,
                    "__PTRDIFF_MAX__" ,
                    "__PTRDIFF_TYPE__" ,
                    "__PTRDIFF_WIDTH__" ,
                    "__REGISTER_PREFIX__" ,
                    "__SCHAR_MAX__" ,
                    "__SHRT_MAX__" ,
                    "__SIG_ATOMIC_MAX__" ,
                    "__SIG_ATOMIC_WIDTH__" ,
                    "__SIZE_FMTo__" ,
                    "__SIZE_FMTu__" ,
                    "__SIZE_FMTX__" ,
                    "__SIZE_FMTx__" ,
                    "__SIZE_MAX__" ,
                    "__SIZE_TYPE__" ,
                    "__SIZE_WIDTH__" ,
                    "__SIZEOF_DOUBLE__" ,
                    "__SIZEOF_FLOAT__" ,
                    "__SIZEOF_INT__" ,
                    "__SIZEOF_LONG__" ,
                    "__SIZEOF_LONG_DOUBLE__" ,
                    "__SIZEOF_LONG_LONG__" ,
                    "__SIZEOF_POINTER__" ,
                    "__SIZEOF_PTRDIFF_T__" ,
                    "__SIZEOF_SHORT__" ,
                    "__SIZEOF_SIZE_T__" ,
                    "__SIZEOF_WCHAR_T__" ,
                    "__SIZEOF_WINT_T__" ,
                    "__STDC__" ,
                    "__STDC_HOSTED__" ,
                    "__STDC_UTF_16__" ,
                    "__STDC_UTF_32__" ,
                    "__STDC_VERSION__" ,
                    "__TIME__" ,
                    "__TIMESTAMP__" ,
                    "__UINT16_C_SUFFIX__" ,
                    "__UINT16_FMTo__" ,
                    "__UINT16_FMTu__" ,
                    "__UINT16_FMTX__" ,
                    "__UINT16_FMTx__" ,
                    "__UINT16_MAX__" ,
                    "__UINT16_TYPE__" ,
                    "__UINT32_C_SUFFIX__" ,
                    "__UINT32_FMTo__" ,
                    "__UINT32_FMTu__" ,
                    "__UINT32_FMTX__" ,
                    "__UINT32_FMTx__" ,
                    "__UINT32_MAX__" ,
                    "__UINT32_TYPE__" ,
                    "__UINT64_C_SUFFIX__" ,
                    "__UINT64_FMTo__" ,
                    "__UINT64_FMTu__" ,
                    "__UINT64_FMTX__" ,
                    "__UINT64_FMTx__" ,
                    "__UINT64_MAX__" ,
                    "__UINT64_TYPE__" ,
                    "__UINT8_C_SUFFIX__" ,
                    "__UINT8_FMTo__" ,
                    "__UINT8_FMTu__" ,
                    "__UINT8_FMTX__" ,
                    "__UINT8_FMTx__" ,
                    "__UINT8_MAX__" ,
                    "__UINT8_TYPE__" ,
                    "__UINT_FAST16_FMTo__" ,
                    "__UINT_FAST16_FMTu__" ,
                    "__UINT_FAST16_FMTX__" ,
                    "__UINT_FAST16_FMTx__" ,
                    "__UINT_FAST16_MAX__" ,
                    "__UINT_FAST16_TYPE__" ,
                    "__UINT_FAST32_FMTo__" ,
                    "__UINT_FAST32_FMTu__" ,
                    "__UINT_FAST32_FMTX__" ,
                    "__UINT_FAST32_FMTx__" ,
                    "__UINT_FAST32_MAX__" ,
                    "__UINT_FAST32_TYPE__" ,
                    "__UINT_FAST64_FMTo__" ,
                    "__UINT_FAST64_FMTu__" ,
                    "__UINT_FAST64_FMTX__" ,
                    "__UINT_FAST64_FMTx__" ,
                    "__UINT_FAST64_MAX__" ,
                    "__UINT_FAST64_TYPE__" ,
                    "__UINT_FAST8_FMTo__" ,
                    "__UINT_FAST8_FMTu__" ,
                    "__UINT_FAST8_FMTX__" ,
                    "__UINT_FAST8_FMTx__" ,
                    "__UINT_FAST8_MAX__" ,
                    "__UINT_FAST8_TYPE__" ,
                    "__UINT_LEAST16_FMTo__" ,
                    "__UINT_LEAST16_FMTu__" ,
                    "__UINT_LEAST16_FMTX__" ,
                    "__UINT_LEAST16_FMTx__" ,
                    "__UINT_LEAST16_MAX__" ,
                    "__UINT_LEAST16_TYPE__" ,
                    "__UINT_LEAST32_FMTo__" ,
                    "__UINT_LEAST32_FMTu__" ,
                    "__UINT_LEAST32_FMTX__" ,
                    "__UINT_LEAST32_FMTx__" ,
                    "__UINT_LEAST32_MAX__" ,
                    "__UINT_LEAST32_TYPE__" ,
                    "__UINT_LEAST64_FMTo__" ,
                    "__UINT_LEAST64_FMTu__" ,
                    "__UINT_LEAST64_FMTX__" ,
                    "__UINT_LEAST64_FMTx__" ,
                    "__UINT_LEAST64_MAX__" ,
                    "__UINT_LEAST64_TYPE__" ,
                    "__UINT_LEAST8_FMTo__" ,
                    "__UINT_LEAST8_FMTu__" ,
                    "__UINT_LEAST8_FMTX__" ,
                    "__UINT_LEAST8_FMTx__" ,
                    "__UINT_LEAST8_MAX__" ,
                    "__UINT_LEAST8_TYPE__" ,
                    "__UINTMAX_C_SUFFIX__" ,
                    "__UINTMAX_FMTo__" ,
                    "__UINTMAX_FMTu__" ,
                    "__UINTMAX_FMTX__" ,
                    "__UINTMAX_FMTx__" ,
                    "__UINTMAX_MAX__" ,
                    "__UINTMAX_TYPE__" ,
                    "__UINTMAX_WIDTH__" ,
                    "__UINTPTR_FMTo__" ,
                    "__UINTPTR_FMTu__" ,
                    "__UINTPTR_FMTX__" ,
                    "__UINTPTR_FMTx__" ,
                    "__UINTPTR_MAX__" ,
                    "__UINTPTR_TYPE__" ,
                    "__UINTPTR_WIDTH__" ,
                    "__USER_LABEL_PREFIX__" ,
                    "__VERSION__" ,
                    "__WCHAR_MAX__" ,
                    "__WCHAR_TYPE__" ,
                    "__WCHAR_UNSIGNED__" ,
                    "__WCHAR_WIDTH__" ,
                    "__WINT_TYPE__" ,
                    "__WINT_WIDTH__" ,
                    "_Bool" ,
                    "_Complex" ,
                    "_ILP32" ,
                    "_Imaginary" ,
                    "_INTEGRAL_MAX_BITS" ,
                    "_M_IX86" ,
                    "_Nonnull" ,
                    "_Null_unspecified" ,
                    "_Nullable" ,
                    "_Pragma" ,
                    "_WIN32" ,
                    "char" ,
                    "const" ,
                    "double" ,
                    "enum" ,
                    "extern" ,
                    "float" ,
                    "i386" ,
                    "inline" ,
                    "int" ,
                    "long" ,
                    "restrict" ,
                    "short" ,
                    "signed" ,
                    "static" ,
                    "struct" ,
                    "union" ,
                    "unsigned" ,
                    "void" ,
                    "volatile" ,
                };
            }
            // The toolchain can add names to the set in place before it is returned. Those names
            // then count in both InitCustomUndefines and InitCustomDefines.
            info.AddAdditionalClangDefinesForToolchain(output);
            return output;
        }

        /// <summary>
        /// Builds the keyword table and the macro table. From strongest to weakest, values come
        /// from the project's preprocessor definitions and additional defines, then the keywords
        /// and _CRT_SECURE_NO_WARNINGS, then toolchain defines that are not in the clang set.
        /// </summary>
        private void InitCustomDefines(CyPrjMgmtProject project, ICyCodeEditorToolchainInfo toolchainInfo) {
            m_customKeywords = new Dictionary<string, string>() {
                {"register" , null},
            };
            {
                // The indexer lets a toolchain keyword replace an existing entry, such as
                // register, instead of throwing.
                foreach (var pair in toolchainInfo.GetCustomKeywords()) {
                    m_customKeywords[pair.Key] = pair.Value;
                }

                // Seeded with an empty value, which means defined without a value.
                var customDefines = new Dictionary<string, string>() {
                    {"_CRT_SECURE_NO_WARNINGS", ""},
                };
                // Every keyword is also entered as a custom define; CutstomDefineIsAMacro is how
                // the consumer tells the two apart. Dictionary.Add throws here if a keyword is
                // named _CRT_SECURE_NO_WARNINGS.
                foreach (var pair in m_customKeywords) {
                    customDefines.Add(pair.Key, pair.Value);
                }

                // All build contexts are merged into one table. When contexts give the same name
                // different values, the last context enumerated wins.
                foreach (var buildContext in project.GetBuildContexts()) {
                    var settings = project.GetToolChainSettings(buildContext);
                    // Read from the compile settings under this exact key; ConvertStringToList
                    // turns the value into a list of entries.
                    var defines = settings.CompileSettings.GetValue("Preprocessor Definitions");
                    var items = CyBasic.ConvertStringToList(defines);
                    // AdditionalDefines is appended once for each build context; repeated entries
                    // just write the same value again.
                    items.AddRange(project.AdditionalDefines);
                    foreach (var define in items) {
                        // Splits at the first '=' only. "FOO=1" gives FOO and "1", "FOO=a=b" gives
                        // FOO and "a=b", and "BAR" gives BAR and "".
                        var processedDefine = define.Split(new[] { '=' }, 2);
                        var defineName = processedDefine[0];
                        var defineValue = processedDefine.Length == 2 ? processedDefine[1] : "";
                        // The indexer lets project definitions override the seeded entry and the
                        // keywords.
                        customDefines[defineName] = defineValue;
                    }
                }

                {
                    // A second, separately built clang set is fetched here; it is not shared with
                    // InitCustomUndefines.
                    var defaultDefines = GetClangDefinesForToolchain(toolchainInfo);
                    // Toolchain keys are compared whole, so a function-like key such as MAX(a,b)
                    // is stored with its argument list.
                    foreach (var pair in toolchainInfo.GetDefines()) {
                        // Names that clang already predefines are left to clang and are not
                        // defined again.
                        if (defaultDefines.Contains(pair.Key)) {
                            continue;
                        }
                        // A toolchain define whose name is already in the table is skipped, so
                        // the project's own value is kept.
                        if (customDefines.ContainsKey(pair.Key)) {
                            continue;
                        }
                        customDefines.Add(pair.Key, pair.Value);
                    }

                    m_customDefines = customDefines;
                }
            }
        }

        /// <summary>
        /// Each toolchain path is made canonical relative to the project's virtual directory. On
        /// error the path is kept as given, so no entry is dropped and the order is preserved.
        /// </summary>
        private void InitSystemIncludePaths(CyPrjMgmtProject project, ICyCodeEditorToolchainInfo toolchainInfo) {
            var output = new List<string>();
            CyErr err;
            foreach (var include in toolchainInfo.GetSystemIncludePaths()) {
                var finalStr = CyApp.Current.PathUtil.CreateCanonical(include, project.VirtualDirectoryName,out err);
                output.Add(err.IsOk ? finalStr : include);
            }
            m_systemIncludePaths = output;
        }

        /// <summary>
        /// Joins the include paths of every build context in order. A context whose GetIncludePath
        /// reports an error contributes nothing.
        /// </summary>
        private void InitUserIncludePaths(CyPrjMgmtProject project) {
            CyErr err;

            var incPaths = new List<string>();
            foreach (var buildContext in project.GetBuildContexts()) {
                var paths = project.GetIncludePath(buildContext, out err);
                if (err.IsOk) {
                    foreach (var path in paths) {
                        // err is reused for each conversion; a path that fails to convert is kept
                        // as its original string.
                        var absPath = CyApp.Current.PathUtil.CreateCanonical(path, project.VirtualDirectoryName, out err);
                        incPaths.Add(err.IsOk ? absPath : path);
                    }
                }
            }
            m_userIncludePaths = incPaths;
        }

        #region IDralaLixContext
        string IDralaLixContext.Filename {
            get { return m_filename; }
        }

        /// <summary>
        /// The same value for every file of one project, so all of them share one index.
        /// </summary>
        string IDralaLixContext.IndexKey {
            get { return m_prjCanonicalName; }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy. The same holds for the other list,
        /// dictionary, set and array getters below.
        /// </summary>
        IList<string> IDralaLixContext.GetUserIncludePaths() {
            return m_userIncludePaths;
        }

        IList<string> IDralaLixContext.GetSystemIncludePaths() {
            return m_systemIncludePaths;
        }

        IDictionary<string, string> IDralaLixContext.GetCustomDefines() {
            return m_customDefines;
        }

        IList<string> IDralaLixContext.GetCustomUndefines() {
            return m_customUndefines;
    }

        /// <summary>
        /// Builds a new list on each call, holding only the keyword names; the replacement values
        /// are not exposed through this member.
        /// </summary>
        IList<string> IDralaLixContext.GetCustomKeywordsForCodeComplete() {
            return new List<string>(m_customKeywords.Keys);
        }

        IEnumerable<string> IDralaLixContext.GetLinkedFiles() {
            return m_linkedFiles;
        }

        /// <summary>
        /// Returns true for any name that is not in the keyword table, including names that are no
        /// custom define at all. register and the toolchain keywords return false.
        /// </summary>
        bool IDralaLixContext.CutstomDefineIsAMacro(string custDefineName) {
            return !m_customKeywords.ContainsKey(custDefineName);
        }

        /// <summary>
        /// Empty when no processor target was found.
        /// </summary>
        IEnumerable<string> IDralaLixContext.GetClangCpuCmdLineArgs() {
            return m_clangCpuCmdLineArgs;
        }

        IEnumerable<string> IDralaLixContext.GetClangToolchainCmdLineArgs() {
            return m_clangToolchainCmdLineArgs;
        }

        /// <summary>
        /// An exact, case-sensitive lookup against _CRT_SECURE_NO_WARNINGS and the builtin names
        /// with their argument lists stripped.
        /// </summary>
        bool IDralaLixContext.ShouldExcludeIdentifierFromCodeCompletion(string identifier) {
            return m_codeCompleteExclusions.ContainsKey(identifier);
        }
        #endregion IDralaLixContext
    }
}
