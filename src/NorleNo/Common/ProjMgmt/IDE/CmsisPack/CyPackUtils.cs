/*
 * Assembles the contents of a CMSIS software pack or device pack from a design project, zips them
 * into a .pack file, and can install that pack with the MDK PackUnzip tool. Most artifacts use
 * three helpers: a Get...SrcPath method finds the source file or returns null, a Get...PackPath
 * method gives the path inside the pack, and a Copy... method skips a null source, joins the pack
 * path onto packRoot and calls CopyFile. CopyAllDesignFiles runs these copies in a fixed order and
 * stops at the first error. Every path under Device goes through GetPackDeviceName, so all of a
 * design's files share one part-number-based folder. CMSIS core header names are read lazily,
 * once, from an INI file in the device data path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.PDL;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.Templates;
using NorleNo.JalneMex;
using ICSharpCode.SharpZipLib.Zip;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt.IDE.CmsisPack
{
    /// <summary>
    /// This class deals with device pack generation.
    /// 
    /// Here is the structure of a pack file:
    ///      [PackName].pack
    ///          /Pack.PDSC
    ///          /CyManifest.CYCMP
    ///          /docs
    ///              /html
    ///                 /main.html
    ///              /pdf
    ///                 /main.pdf
    ///      [Vendor]
    ///          /[PackName]
    ///              /DevicesFamilyName
    ///                  /Documentation
    ///                      /[PartNumber]
    ///                        /PrivoNoCreatorDesign.pdf
    ///                  /Device
    ///                      /[PartNumber]
    ///                      - clock.h
    ///                      - device.h
    ///                      - Fitter API Files
    ///                          /pin_name1
    ///                          - main.c
    ///                          - cydevice.h
    ///                          - pin_name1.h
    ///                          - cydefines.h
    ///                          - pin_name1.c
    ///                      - Hidden User Files (User Space, Hidden Fitter Files)
    ///                          /pin_name1
    ///                          - code.c
    ///                          - code.h
    ///                      - Device Support Files (Startup, Linker, FPGA netlist, LUT, fixed-function)
    ///                      - Top Design Files
    ///                |          [EXAMPLE]
    ///                |          /dev
    ///                |              /test
    ///                |                  - test.c
    ///                |                  - test.h
    ///                |          /host
    ///                |              /test
    ///                |                  - test.c
    ///                |          - cyhal.h
    ///                |          - cyhal.c
    ///                |          - design.file1
    ///                |          - design.file2
    ///                      - SVD
    ///                          - CY8CxxxAxx.svd
    /// </summary>
    public static class CyPackUtils
    {
        #region Member Variables

        public const int PACK_UVISION_SOFT_LIMIT = 32;
        public const int PACK_UVISION_HARD_LIMIT = 48;

        ///
        /// Maximum part number length is 19.  This is the max value supported by cyasmdr.  
        /// See also VerilogCoverage::Export() in cyasmdr.
        public const int MAXIMIUM_DEVICE_PART_NUMBER_LENGTH = 19;
        /// <summary>
        /// GetDefaultPackName cuts a project name to this soft limit. For example,
        /// "MyLongProjectName1" (18 chars) becomes "MyLongProjec" (12 chars).
        /// </summary>
        public const int PACK_NAME_SOFT_LIMIT = 12;
        public const int PACK_NAME_HARD_LIMIT = 28;

        /// <summary>
        /// Lazy defers reading the INI file until CmsisCoreHeaders is first called, then reuses
        /// that map for the life of the process, so later edits to the INI are not seen. With this
        /// constructor Lazy&lt;T&gt; is thread-safe, so concurrent first calls build the map once.
        /// </summary>
        private static readonly Lazy<ICyTryGet<CyDcProcessorType, CyRelPath>> s_cmsisCoreHeaders =
            new Lazy<ICyTryGet<CyDcProcessorType, CyRelPath>>(GetCmsisCoreHeaders);

        /// <summary>
        /// Category folder names under Device/&lt;device&gt;/. Header, linker-script, C-source and
        /// assembly categories all map to "Source", so files of those categories share one folder
        /// and same-named files overwrite each other, because CopyFile overwrites.
        /// </summary>
        private const string CATEGORY_DOC_PACK_DIR = "Documentation";
        internal const string CATEGORY_OTHER_PACK_DIR = "Other";
        internal const string TOOLS_ELF_PACK_DIR = "elf";
        private const string CATEGORY_HEADER_PACK_DIR = "Source";
        private const string CATEGORY_LIBRARY_PACK_DIR = "Libraries";
        private const string CATEGORY_LINKER_SCRIPT_PACK_DIR = "Source";
        internal const string CATEGORY_SOURCE_PACK_DIR = "Source";
        private const string CATEGORY_SOURCE_ASM_PACK_DIR = "Source";
        /// <summary>
        /// These strings are compared with build-type toolchain names in GetCondition and
        /// GetContext, and GetCondition also appends them verbatim as Keil condition ids.
        /// </summary>
        public const string CONDITION_ARM_MDK = "ARM MDK Generic";
        public const string CONDITION_ARM_GCC = "ARM GCC Generic";
        public const string CONDITION_ARM_IAR = "ARM IAR Generic";
        public const string TCompiler_ARMCC = "ARMCC";
        public const string TCompiler_GCC = "GCC";
        public const string TCompiler_IAR = "IAR";
        public const string DEVICE_DIR = "Device";
        public const string EXAMPLES_DIR = "Examples";
        public const string FLM_DIR = "FLM";
        public const string LAUNCHER_DIR = "Launcher";
        internal const string HEADER_SECTION = "HEADERS";
        internal const string HEADER_INI = "cmsis_core.ini";
        internal const string FLM_SECTION = "FLM";
        internal const string CYLAUNCH = "cylaunch.exe";
        
        /// <summary>
        /// In .NET, \w matches Unicode letters, digits and connector punctuation such as
        /// underscore. A name passes only if it is non-empty and has no spaces, dots, hyphens or
        /// path separators.
        /// </summary>
        private static readonly Regex uVisionSupported =
            new Regex(
                @"^\w+$",
                RegexOptions.Compiled);
        #endregion

        #region Static Methods
        /// <summary>
        /// Maps a project file to a pack category. A NONE build type falls back to the default
        /// build type for the file's extension. This lets files added from the explorer without a
        /// build type still get the right category.
        /// </summary>
        public static ObnoVik.FileCategoryType GetCategory(CyPrjMgmtFile file)
        {
            var ext = Path.GetExtension(file.VirtualName);
            // Modified because .s files can be added to the design. BuildType is set to none if it is added from the explorer
            // This has been moved from the Plugin of the ASMDR integration.
            var btype = file.BuildType == CyBuildType.NONE ? CyBuildType.GetDefaultBuildTypeForFileExtention(ext) : file.BuildType;
          
            // The string comparison is ordinal and case-sensitive. Only an upper-case ".S" is
            // forced to sourceAsm whatever its build type; a lower-case ".s" relies on the build
            // type's file type.
            if (ext == ".S")
            {
                return ObnoVik.FileCategoryType.sourceAsm;
            }
            // OTHER and any unlisted file type both give other. GetGeneratedSource and
            // GetNonPdlGeneratedSource use that category to drop files from the pack.
            switch (btype.FileType)
            {
                case CyFileType.HEADER:
                    return ObnoVik.FileCategoryType.header;
                case CyFileType.LIBRARY:
                    return ObnoVik.FileCategoryType.library;
                case CyFileType.OBJECT:
                    return ObnoVik.FileCategoryType.Object;
                case CyFileType.SOURCE_C:
                    return ObnoVik.FileCategoryType.sourceC;
                case CyFileType.SOURCE_ASM:
                    return ObnoVik.FileCategoryType.sourceAsm;
                case CyFileType.LINKER_SCRIPT:
                    return ObnoVik.FileCategoryType.linkerScript;
                case CyFileType.DOC:
                    return ObnoVik.FileCategoryType.doc;
                case CyFileType.OTHER:
                    return ObnoVik.FileCategoryType.other;
                default:
                    return ObnoVik.FileCategoryType.other;
            }
        }

        /// <summary>
        /// Turns a category into its folder name under the device directory. Object has no case
        /// here, so OBJECT files from GetCategory end up in a folder named "Unknown".
        /// </summary>
        private static string GetCategoryPackDir(ObnoVik.FileCategoryType category)
        {
            switch (category)
            {
                case ObnoVik.FileCategoryType.doc:
                    return CATEGORY_DOC_PACK_DIR;
                case ObnoVik.FileCategoryType.header:
                    {
                        return CATEGORY_HEADER_PACK_DIR;
                    }
                case ObnoVik.FileCategoryType.library:
                    return CATEGORY_LIBRARY_PACK_DIR;
                case ObnoVik.FileCategoryType.linkerScript:
                    return CATEGORY_LINKER_SCRIPT_PACK_DIR;
                case ObnoVik.FileCategoryType.source:
                case ObnoVik.FileCategoryType.sourceC:
                case ObnoVik.FileCategoryType.sourceCpp:
                    return CATEGORY_SOURCE_PACK_DIR;
                case ObnoVik.FileCategoryType.sourceAsm:
                    return CATEGORY_SOURCE_ASM_PACK_DIR;
                case ObnoVik.FileCategoryType.utility:
                case ObnoVik.FileCategoryType.other:
                    return CATEGORY_OTHER_PACK_DIR;
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Get the Keil condition for the file.
        /// </summary>
        public static string GetCondition(CyBuildType buildType, IList<CyDcProcessor> usableProcessors)
        {
            // Builds a space-separated Keil condition: matched toolchain names come first, then
            // processor names. For example, toolchains {"ARM MDK Generic", "ARM GCC Generic"} and
            // no processors give "ARM GCC Generic ARM MDK Generic".
            var sb = new StringBuilder();

            if (buildType.Toolchains != null)
            {
                // Sorting a copy keeps the condition text the same whatever order the build type
                // lists its toolchains in, without reordering the build type's own list.
                var toollist = new List<string>(buildType.Toolchains);
                toollist.Sort();

                foreach (var tool in toollist)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" ");
                    }

                    // Only the three known generic toolchain names add text; any other name
                    // appends nothing here.
                    switch (tool)
                    {
                        case CONDITION_ARM_GCC:
                            sb.Append(CONDITION_ARM_GCC);
                            break;
                        case CONDITION_ARM_MDK:
                            sb.Append(CONDITION_ARM_MDK);
                            break;
                        case CONDITION_ARM_IAR:
                            sb.Append(CONDITION_ARM_IAR);
                            break;
                    }
                }
            }


            {
                // A processor is listed only if both the build type names it and usableProcessors
                // contains its type. usableProcessors must not be null when the build type has
                // processors, because it is enumerated here.
                if (buildType.Processors != null)
                {
                    var generalSelectedProcessors = new List<CyDcProcessorType>();
                  
                    foreach (var type in usableProcessors)
                    {
                        generalSelectedProcessors.Add(type.Type);
                    }

                    // GetSortedList fixes the processor order, so the same set of processors
                    // always gives the same condition string.
                    foreach (var procType in CyPackUtils.GetSortedList(buildType.Processors))
                    {
                        if (generalSelectedProcessors.Contains(procType))
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append(" ");
                            }
                            sb.Append(procType.ToString());
                        }
                    }
                }

                // Returns null rather than an empty string when no toolchain or processor matched,
                // so a caller can tell there is no condition.
                return (sb.Length > 0) ? sb.ToString() : null;
            }
        }

        /// <summary>
        /// Returns the members of procTypes in the order Enum.GetValues yields them (ascending
        /// underlying value), leaving out NoTarget. Each enum value is visited once, so duplicates
        /// in procTypes appear once in the result.
        /// </summary>
        internal static IList<CyDcProcessorType> GetSortedList(IList<CyDcProcessorType> procTypes)
        {
            var procTypesSorted = new List<CyDcProcessorType>();

            foreach (var type in Enum.GetValues(typeof (CyDcProcessorType)))
            {
                if (((CyDcProcessorType) type) != CyDcProcessorType.NoTarget &&
                    ((CyDcProcessorType) type) != CyDcProcessorType.NoTarget)
                {
                    if (procTypes.Contains((CyDcProcessorType) type))
                    {
                        procTypesSorted.Add((CyDcProcessorType) type);
                    }
                }
            }
            return procTypesSorted;
        }

        #region Copy Methods

        /// <summary>
        /// Creates the destination's parent directory first, because the copy would fail if it is
        /// missing. The copy overwrites an existing destination. On a copy failure the returned
        /// error names both paths instead of carrying the underlying message.
        /// </summary>
        private static CyErr CopyFile(string src, string dst)
        {
            string dstDir = Path.GetDirectoryName(dst);
            CyErr rc = CyDirectory.CreateDirectory(dstDir);
            if (rc.IsNotOk)
            {
                return new CyErr("Unable to create directory '{0}'.", rc.Message);
            }

            rc = CyFile.Copy(src, dst, true);
            if (rc.IsNotOk)
            {
                return new CyErr("Unable to copy file '{0}' to '{1}'.", src, dst);
            }
            return rc;
        }

        #endregion

        /// <summary>
        /// Reads VERSION from the [ARM] section of the MDK tools INI file. A missing file and an
        /// empty value each become an error result instead of a version.
        /// </summary>
        public static CyRsltOrErr<CyVersion> GetMdkVersion(string toolsIniFile)
        {
            CyVersion version = null;
            CyErr err = CyErr.Ok;
            // CyFile.Exists returns existence and also reports an error through its out parameter,
            // so the file counts as found only if both checks pass.
            if (!CyFile.Exists(toolsIniFile, out err) || err.IsNotOk)
            {
                err = new CyErr("Unable to find file '{0}'.", toolsIniFile);
            }

            if (err.IsOk)
            {
                var uvIniFile = new CyINIFile(toolsIniFile);
                var sVer = uvIniFile.GetValue("ARM", "VERSION");
                if (String.IsNullOrEmpty(sVer))
                {
                    err = new CyErr("Unable to find MDK installation at '{0}'",
                        Path.GetDirectoryName(toolsIniFile));
                }

                if (err.IsOk)
                {
                    version = CyVersion.Create(sVer);
                }
            }

            if (err.IsNotOk)
            {
                return new CyRsltOrErr<CyVersion>(err);
            }

            return new CyRsltOrErr<CyVersion>(version);
        }

        /// <summary>
        /// Requires MDK 5.10 or later. Traced through the condition: 5.9 fails (major 5, minor
        /// below 10), 5.10 and 6.0 pass, and any 4.x fails. version must not be null, because it is
        /// dereferenced directly.
        /// </summary>
        public static CyErr IsSupportedMdkVersion(CyVersion version)
        {
            if ((version.Major == 5 && version.Minor < 10) || (version.Major < 5))
            {
                return new CyErr("MDK {0}.{1} or higher required.", 5, 10);
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Returns the pack install root: RTEPATH from the [UV2] section if it is set, otherwise
        /// ARM\Pack next to the INI file. For example, D:\Tools\TOOLS.INI without RTEPATH gives
        /// D:\Tools\ARM\Pack.
        /// </summary>
        public static CyRsltOrErr<string> GetPackInstallDir(string toolsIniFile)
        {
            string installDir = null;
            CyErr err = CyErr.Ok;
            if (! CyFile.Exists(toolsIniFile, out err) || err.IsNotOk )
            {
                err = new CyErr("Unable to find file '{0}'.", toolsIniFile);
            }

            if (err.IsOk)
            {
                var uvIniFile = new CyINIFile(toolsIniFile);
                installDir = uvIniFile.GetValue("UV2", "RTEPATH");
               
                if (string.IsNullOrEmpty(installDir))
                {
                    installDir = Path.Combine(Path.GetDirectoryName(toolsIniFile), "ARM", "Pack");
                }
            }

            ///push the error into the result.
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<string>(err);
            }

            return new CyRsltOrErr<string>(installDir);
        }

        /// <summary>
        /// Runs three checks in order and returns the first failure: the word-character regex, the
        /// general path check, and a check of the name after normalization.
        /// </summary>
        public static CyErr IsValidInPackName(string userPackName)
        {
            if( ! uVisionSupported.IsMatch(userPackName) )
            {
                return new CyErr("Only alphanumeric characters and underscore are allowed.");
            }

            var result = CyPath.VerifyGivenPath(userPackName);
            if (result.IsNotOk)
            {
                return new CyErr("Illegal pack name. Must be a legal filename: {0}", result.Message);
            }

            if (!userPackName.Contains(string.Format("{0}", Path.DirectorySeparatorChar)) &&
                !userPackName.Contains(string.Format("{0}", Path.AltDirectorySeparatorChar)))
            {
                userPackName = CyPath.GetNormalizedPath(userPackName, Path.DirectorySeparatorChar, true);
                result = CyPath.VerifyNormalizedPath(userPackName, Path.DirectorySeparatorChar);
                if (result.IsNotOk)
                {
                    return new CyErr("Illegal pack name. Must be a legal filename: {0}", result.Message);
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Returns the device name for pack generation
        /// </summary>
        public static string GetPackDeviceName(string userPackName, string partNumber)
        {            
            // For example, part number "PN1234" and pack name "Demo" give "PN1234_Demo". Every
            // Device and Documentation path built in this class uses this name as its device
            // folder.
            string suffix = partNumber + "_" + userPackName;

            // Command Line Tools will set the environment variable below.
            string cmdlineSuffix = Environment.GetEnvironmentVariable("CY_CMSIS_PACK_DEVICE_NAME_SUFFIX");
            // The environment suffix is appended verbatim with no separator. "_x" turns
            // "PN1234_Demo" into "PN1234_Demo_x"; an unset or empty variable leaves the name
            // unchanged.
            if (!string.IsNullOrEmpty(cmdlineSuffix))
            {
                suffix = suffix + cmdlineSuffix;
            }
        
             return suffix;
        }

        /// <summary>
        /// Derives a pack name from the project name: trim, cut to PACK_NAME_SOFT_LIMIT, then
        /// change every character that is not a letter, digit or underscore to '_'. Vendor
        /// "SampleVendor" and version 1.0.0 are fixed. For example, "My Pack-2" becomes
        /// "My_Pack_2". A blank project name gives an empty name, which IsValidInPackName rejects.
        /// </summary>
        public static CyPackName GetDefaultPackName(string projectName)
        {
            var userPackName = projectName.Trim();
            if (userPackName.Length > PACK_NAME_SOFT_LIMIT)
            {
                userPackName = userPackName.Substring(0, PACK_NAME_SOFT_LIMIT);
            }

            for (var i = 0; i < userPackName.Length; i++)
            {
                if (!char.IsLetterOrDigit(userPackName[i]) && userPackName[i] != '_')
                {
                    // Replace changes every occurrence of this character at once. Because the
                    // length never changes, index i stays aligned with the same string position.
                    userPackName = userPackName.Replace(userPackName[i], '_');
                }
            }

            var name = new CyPackName("SampleVendor", userPackName, 1, 0, 0);
            return name;
        }

        #region SVD
        /// <summary>
        /// Returns a path only when CY_FORCE_CMSIS_SVD is set and a .svd file with the design's
        /// base name exists beside it. Otherwise it returns null, and CopySvdFile then copies
        /// nothing.
        /// </summary>
        public static string GetSvdSrcPath(CyPrjMgmtProjectPrivoNoExe dsn)
        {
            string src = null;

            // Disabled temporarily to fix CySecure problem.
            // Keil e2studio doesn't know how to build privono templates and the drivers are failingbecuase of it.
            if (Environment.GetEnvironmentVariable("CY_FORCE_CMSIS_SVD") != null)
            {
                src = Path.ChangeExtension(dsn.VirtualName, ".svd");
                CyErr err;
                if (!CyFile.Exists(src, out err) || err.IsNotOk)
                {
                    src = null;
                }
            }

            return src;
        }

        /// <summary>
        /// Path inside the pack is Device/&lt;device&gt;/SVD/&lt;design base name&gt;.svd. For
        /// example, a design named Top.abc gives Device/PN1234_Demo/SVD/Top.svd.
        /// </summary>
        public static string GetSvdPackPath(string userPackName, CyPrjMgmtProjectPrivoNoExe dsn)
        {
            var fileName = Path.GetFileName(Path.ChangeExtension(dsn.VirtualName, ".svd"));
            return Path.Combine(DEVICE_DIR,
                GetPackDeviceName(userPackName, dsn.SelectedDevice.PartNumber),
                "SVD",
                fileName);
        }

        /// <summary>
        /// Returns Ok when there is no SVD to copy, so a missing SVD never stops
        /// CopyAllDesignFiles.
        /// </summary>
        public static CyErr CopySvdFile(string packRoot, string userPackName, CyPrjMgmtProjectPrivoNoExe dsn)
        {
            var rc = CyErr.Ok;
            var src = GetSvdSrcPath(dsn);

            if (!String.IsNullOrEmpty(src))
            {
                var dst = GetSvdPackPath(userPackName, dsn);
                dst = Path.Combine(packRoot, dst);
                rc = CopyFile(src, dst);
            }

            return rc;
        }
        #endregion

        #region Generated Source
        /// <summary>
        /// Lazily yields the generated files that are not hidden and whose category is not other.
        /// The design-wide, non-design-wide and PDL variants all filter this same sequence.
        /// </summary>
        internal static IEnumerable<CyPrjMgmtFile> GetGeneratedSource(CyPrjMgmtProjectPrivoNoExe dsn)
        {
            foreach (CyPrjMgmtFile file in dsn.GetGeneratedFiles())
            {
                if (!file.Hidden && CyPackUtils.GetCategory(file) != ObnoVik.FileCategoryType.other)
                {
                    yield return file;
                }
            }
        }

        /// <summary>
        /// A file counts as design-wide if its folder is named after a selected supported
        /// component, or if it sits one level below the generated-files directory.
        /// </summary>
        private static bool IsDesignWideSource(CyPrjMgmtProjectPrivoNoExe dsn, CyPrjMgmtFile file)
        {
            return _IsDesignWideSource(dsn, file) || _IsFitterSource(file);
        }

        private static bool _IsDesignWideSource(CyPrjMgmtProjectPrivoNoExe dsn, CyPrjMgmtFile file)
        {
            // Without a component resource model only the fitter-source test can make a file
            // design-wide.
            IDralaZaModel dwrCompsModel = dsn.DWRMgr.GetResourceModel<IDralaZaModel>(CyResourceType.Component);
            if (dwrCompsModel != null)
            {
                var supportedComps = dwrCompsModel.GetSelectedSupportedComponents();
                // The match is on the display name of the file's containing folder, not of the
                // file, so every file in a folder named after a selected supported component
                // qualifies.
                return supportedComps.ContainsKey(file.Parent.DisplayName);
            }

            return false;
        }

        /// <summary>
        /// file.Parent must not be null, because it is dereferenced. Only the grandparent folder's
        /// display name is compared with the generated-files directory name.
        /// </summary>
        private static bool _IsFitterSource(CyPrjMgmtFile file)
        {
            return file.Parent.Parent != null &&
                CyBasic.StringEqual(file.Parent.Parent.DisplayName, CyPrjMgmtResource.GeneratedFilesDirName);
        }

        public static IEnumerable<CyPrjMgmtFile> GetDesignWideGeneratedSource(CyPrjMgmtProjectPrivoNoExe dsn)
        {
            foreach (CyPrjMgmtFile file in CyPackUtils.GetGeneratedSource(dsn))
            {
                if (CyPackUtils.IsDesignWideSource(dsn, file))
                {
                    yield return file;                    
                }
            }
        }

        /// <summary>
        /// The non-PDL list is built once with ToList before enumeration, then each generated
        /// source file is yielded unless that list contains it.
        /// </summary>
        public static IEnumerable<CyPrjMgmtFile> GetPdlGeneratedSource(CyPrjMgmtProjectPrivoNoExe dsn)
        {
            var nonPdlFiles = dsn.GetGeneratedNonPdlFiles().ToList();

            foreach (CyPrjMgmtFile file in CyPackUtils.GetGeneratedSource(dsn))
            {
                if (!nonPdlFiles.Contains(file))
                {
                    yield return file;
                }
            }
        }

        /// <summary>
        /// Applies the same hidden and other-category filters as GetGeneratedSource, but to the
        /// non-PDL generated files.
        /// </summary>
        public static IEnumerable<CyPrjMgmtFile> GetNonPdlGeneratedSource(CyPrjMgmtProjectPrivoNoExe dsn)
        {
            foreach (CyPrjMgmtFile file in dsn.GetGeneratedNonPdlFiles())
            {
                if (!file.Hidden && CyPackUtils.GetCategory(file) != ObnoVik.FileCategoryType.other)
                {
                    yield return file;
                }
            }
        }

        /// <summary>
        /// Together with GetDesignWideGeneratedSource this splits GetGeneratedSource into two
        /// disjoint sequences that cover it.
        /// </summary>
        public static IEnumerable<CyPrjMgmtFile> GetNonDesignWideGeneratedSource(CyPrjMgmtProjectPrivoNoExe dsn)
        {
            foreach (CyPrjMgmtFile file in CyPackUtils.GetGeneratedSource(dsn))
            {
                if (! CyPackUtils.IsDesignWideSource(dsn, file))
                {
                    yield return file;
                }
            }
        }

        /// <summary>
        /// Returns the path unchanged if the file exists, else null. On null, CopyGeneratedSource
        /// copies nothing and returns Ok.
        /// </summary>
        public static CyAbsPath GetGeneratedSourceSrcPath(CyAbsPath file)
        {           
            if (file.FileExists)
            {
                return file;
            }

            return null;
        }

        /// <summary>
        /// Builds Device/&lt;device&gt;/&lt;category folder&gt;[/&lt;toolchain&gt;]/&lt;entry&gt;,
        /// with spaces in the toolchain name turned into underscores. For example, main.c for "ARM
        /// GCC Generic" gives Device/PN1234_Demo/Source/ARM_GCC_Generic/main.c.
        /// </summary>
        public static string GetGeneratedSourcePackPath(string userPackName, CyPrjMgmtProjectPrivoNoExe dsn, string toolchainFolder, CyPrjMgmtFile file)
        {
            string category = GetCategoryPackDir(CyPackUtils.GetCategory(file));
            if (!String.IsNullOrEmpty(toolchainFolder))
            {
                category = Path.Combine(category, toolchainFolder.Replace(" ", "_"));
            }

            string entryName = file.DisplayName;
            // For driver-style devices with CMSIS pack export enabled, the entry comes from
            // converting the canonical name against GenArchitectureDir instead of from the display
            // name alone.
            if (CyDcUtils.UsesDriverStyleApis(dsn.SelectedDevice))
            {
                if (dsn.ExportSettings.GetSetting(CyAutoPmInternalExport.TargetIde.CMSIS_Pack) == CyAutoPmInternalExport.Setting.enabled)
                {
                    var fileDirNameRet = CyPerPath.Convert(file.CanonicalName, dsn.GenArchitectureDir);
                    entryName = fileDirNameRet.Value.ToString();
                }
            }

            return Path.Combine(DEVICE_DIR,
                        GetPackDeviceName(userPackName, dsn.SelectedDevice.PartNumber),
                        category,
                        entryName);
        }


        public static CyErr CopyGeneratedSource(string packRoot, string userPackName, CyPrjMgmtProjectPrivoNoExe dsn, CyPrjMgmtFile file)
        {
            var rc = CyErr.Ok;
            
            ////copy file to sub directory
            var src = GetGeneratedSourceSrcPath(file.CanonicalName);
            // A missing source yields no copies and Ok. Otherwise each name from
            // GetToolchainNamesForSourceFile gets its own destination; an empty name means no
            // toolchain subfolder.
            var srcFile = src != null ? src.ToString() : null;
            if (srcFile != null)
            {
                // Each toolchain gets its own copy under its own folder. The first failed copy
                // stops the loop, and its error is returned.
                foreach (string toolchainName in GetToolchainNamesForSourceFile(file))
                {
                    string dst = GetGeneratedSourcePackPath(userPackName, dsn, toolchainName, file);
                    dst = Path.Combine(packRoot, dst);
                    rc = CopyFile(srcFile, dst);
                    if (rc.IsNotOk)
                    {
                        break;
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Compares fileName, ignoring case, with the core header configured for each processor's
        /// type. The first processor in the given order that matches wins. On no match proc is
        /// NoTarget and the result is false.
        /// </summary>
        public static bool IsCmsisDeviceHeader(string fileName, IEnumerable<CyDcProcessor> processors, out CyDcProcessorType proc)
        {
            var cmsisCoreHeaders = CmsisCoreHeaders();
            foreach(var processor in processors)
            {
                CyRelPath backingHeader;
                // A processor type with no configured header leaves backingHeader null, and the
                // null check below skips it.
                cmsisCoreHeaders.TryGetValue(processor.Type, out backingHeader);      
                if (backingHeader != null && string.Equals(fileName, backingHeader.FileName.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    proc = processor.Type;
                    return true;
                }
            }
            proc = CyDcProcessorType.NoTarget;
            return false;
        }

        /// <summary>
        /// Builds the processor-to-header map from the HEADERS section of cmsis_core.ini, using
        /// each enum value's name as the key. If the file is missing, the map is empty and
        /// IsCmsisDeviceHeader always returns false.
        /// </summary>
        private static ICyTryGet<CyDcProcessorType, CyRelPath> GetCmsisCoreHeaders()
        {
            var file = Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(), HEADER_INI);
            var dict = new CyDictionary<CyDcProcessorType, CyRelPath>();
            if (File.Exists(file))
            {
                var ini = new CyINIFile(file);
                foreach (CyDcProcessorType type in Enum.GetValues(typeof(CyDcProcessorType)))
                {
                    if (type != CyDcProcessorType.NoTarget && type != CyDcProcessorType.NoTarget)
                    {
                        var result = CyRelPath.Convert(ini.GetValue(HEADER_SECTION, type.ToString()));
                        dict[type] = result.Value;
                    }
                }
            }
            return dict;
        }

        private static ICyTryGet<CyDcProcessorType, CyRelPath> CmsisCoreHeaders()
        {
            return s_cmsisCoreHeaders.Value;
        }

        /// <summary>
        /// Only driver-style devices give results. The header name is the part number lower-cased
        /// with '-' turned into '_' plus ".h"; for example, "PN-12AB" gives "pn_12ab.h". Matching
        /// files are listed by pack path with no toolchain folder.
        /// </summary>
        public static List<string> GetCmsisDeviceHeaders(CyPrjMgmtProjectPrivoNoExe dsn, string userPackName)
        {
            var fileList = new List<string>();

            if (CyDcUtils.UsesDriverStyleApis(dsn.SelectedDevice))
            {
                var deviceHeaderFileName = dsn.SelectedDevice.PartNumber.ToLower().Replace('-', '_') + ".h";

                foreach (CyPrjMgmtFile file in GetGeneratedSource(dsn))
                {
                    // EndsWith matches only a suffix of the display name, and the match is
                    // case-sensitive.
                    if (file.DisplayName.EndsWith(deviceHeaderFileName))
                    {
                        string dst = GetGeneratedSourcePackPath(userPackName, dsn, "", file);                        
                        fileList.Add(dst);
                    }
                }
            }

            return fileList;
        }

        /// <summary>
        /// C and assembly sources use their build type's toolchain list, and that list is returned
        /// directly rather than copied. Every other file, and any source without a list, gets a
        /// single empty name. A non-null but empty list makes CopyGeneratedSource copy nothing for
        /// that file.
        /// </summary>
        internal static IEnumerable<string> GetToolchainNamesForSourceFile(CyPrjMgmtFile file)
        {
            IList<string> ret;
            if (file.BuildType.FileType == CyFileType.SOURCE_C || file.BuildType.FileType == CyFileType.SOURCE_ASM)
            {
                if (file.BuildType.Toolchains != null)
                {
                    ret = file.BuildType.Toolchains;
                }
                else
                {
                    ret = new List<string>();
                    ret.Add(string.Empty);
                }
            }
            else
            {
                ret = new List<string>();
                ret.Add(string.Empty);
            }

            return ret;
        }
        #endregion

        #region Static libraries

        /// <summary>
        /// Gathers the design's extra link libraries for one build context into a sorted set, which
        /// drops duplicates. A null context gives an empty result.
        /// </summary>
        public static IEnumerable<string> GetStaticLibraries(CyPrjMgmtProjectPrivoNoExe dsn, CyBuildContext ctx)
        {
            var set = new SortedSet<string>();

            if (ctx != null)
            {
                foreach (var lib in dsn.AdditionalLinkLibraries(ctx))
                {
                    set.Add(lib);
                }
            }

            return set;
        }

        /// <summary>
        /// Maps the generic MDK and GCC toolchain names to their GUIDs; IAR and any other name,
        /// including null, map to Guid.Empty. A null processor becomes the generic NoTarget
        /// processor, and the configuration is always "Release".
        /// </summary>
        public static CyBuildContext GetContext(string toolchainName, CyDcProcessor proc = null)
        {
            CyBuildContext buildConfig = CyBuildContext.GlobalContext;

            Guid toolchainGuid;
            switch(toolchainName) 
            {
                case CONDITION_ARM_MDK:
                    toolchainGuid = CyToolchainMgr.TOOLCHAIN_GUID_ARM_MDK_GENERIC;
                    break;
                case CONDITION_ARM_GCC:
                    toolchainGuid = CyToolchainMgr.TOOLCHAIN_GUID_ARM_GCC_GENERIC;
                    break;
                default:
                    toolchainGuid = Guid.Empty;
                    break;
            }

            if (proc == null)
            {
                proc = CyDcProcessor.GetGenericProcessorForType(CyDcProcessorType.NoTarget);
            }
            
            buildConfig = new CyBuildContext(toolchainGuid, proc, "Release");
            return buildConfig;
        }

        /// <summary>
        /// Returns the library path only if the file exists. Otherwise it returns null, and
        /// CopyStaticLibrary then skips it with Ok.
        /// </summary>
        public static string GetStaticLibrarySrcPath(string libPath)
        {
            CyErr err;
            if ( CyFile.Exists(libPath, out err) && err.IsOk)
            {
                return libPath;
            }

            return null;
        }

        /// <summary>
        /// Keeps only the library's file name under Device/&lt;device&gt;/Libraries. Two libraries
        /// with the same name from different folders map to the same pack path, and the later copy
        /// overwrites the earlier one.
        /// </summary>
        public static string GetStaticLibraryPackPath(string userPackName, CyPrjMgmtProjectPrivoNoExe dsn, string libPath)
        {
            return Path.Combine(DEVICE_DIR,
                 GetPackDeviceName(userPackName, dsn.SelectedDevice.PartNumber),
                        CATEGORY_LIBRARY_PACK_DIR,
                         Path.GetFileName(libPath));
        }

        public static CyErr CopyStaticLibrary(string packRoot, string userPackName, CyPrjMgmtProjectPrivoNoExe dsn, string libPath)
        {
            var src = GetStaticLibrarySrcPath(libPath);
            if (src != null)
            {
                var dst = GetStaticLibraryPackPath(userPackName, dsn, libPath);
                dst = Path.Combine(packRoot, dst);
                return CopyFile(src, dst);
            }
            return CyErr.Ok;
        }
        #endregion

        #region Datasheet

        /// <summary>
        /// The datasheet is expected in the design's folder under the name the datasheet generator
        /// gives. Returns null when that file does not exist.
        /// </summary>
        public static string GetDatasheetSrcPath(string dsnCanonicalName)
        {
            var datasheet = Path.Combine(Path.GetDirectoryName(dsnCanonicalName),
                DatasheetGen.NordaVexGenGenerator.GetOutputDatasheetName(dsnCanonicalName, true));

            CyErr err;
            if (CyFile.Exists(datasheet, out err) && err.IsOk)
            {
                return datasheet;
            }

            return null;
        }

        /// <summary>
        /// Gives Documentation/&lt;device&gt;/&lt;datasheet name&gt;. It looks up the source again,
        /// so it should be called only when GetDatasheetSrcPath found a file, as CopyDatasheet
        /// does. Otherwise the null file name reaches Path.Combine, which throws.
        /// </summary>
        public static string GetDatasheetPackPath(string userPackName, CyPrjMgmtProjectPrivoNoExe dsn)
        {
            var fileName = Path.GetFileName(CyPackUtils.GetDatasheetSrcPath(dsn.VirtualName));
            return Path.Combine(CyPackUtils.CATEGORY_DOC_PACK_DIR,
                CyPackUtils.GetPackDeviceName(userPackName, dsn.SelectedDevice.PartNumber),
                fileName);
        }

        public static CyErr CopyDatasheet(string packRoot, string userPackName, CyPrjMgmtProjectPrivoNoExe dsn)
        {
            var rc = CyErr.Ok;
            
            var src = GetDatasheetSrcPath(dsn.VirtualName);

            if (src != null)
            {
                var dst = GetDatasheetPackPath(userPackName, dsn);
                dst = Path.Combine(packRoot, dst);
                rc = CopyFile(src, dst);
            }

            return rc;
        }
        #endregion

        #region FLM

        public static ICyEnumerable<CyFlmFile> GetFlmFiles(CyPrjMgmtProjectPrivoNoExe dsn)
        {
            return CyFlmFile.GetFlmFiles(dsn);
        }

        /// <summary>
        /// Uses the FLM only if it exists and its size fits. RequiredSizeInBytes 0 means there is
        /// no size requirement. For example, a required 4096 against an actual 4100 gives null, and
        /// the file is silently skipped.
        /// </summary>
        public static string GetFlmSrcPath(CyFlmFile file)
        {
            CyErr err;
            if (CyFile.Exists(file.FilePath, out err) && err.IsOk)
            {
                if (file.RequiredSizeInBytes == 0 || file.RequiredSizeInBytes == file.SizeInBytes)
                {
                    return file.FilePath;
                }
            }
            return null;
        }

        /// <summary>
        /// FLM files go under FLM/&lt;marketing series name&gt;, so every device of a series shares
        /// one folder. That is why CopyFlmFile skips a file that is already present.
        /// </summary>
        public static string GetFlmPackPath(CyPrjMgmtProjectPrivoNoExe dsn, CyFlmFile file)
        {
            return Path.Combine(FLM_DIR, dsn.SelectedDevice.MarketingSeries.Name, Path.GetFileName(file.FilePath));
        }

        public static CyErr CopyFlmFile(string packRoot, CyPrjMgmtProjectPrivoNoExe dsn, CyFlmFile file)
        {
            var rc = CyErr.Ok;

            var src = GetFlmSrcPath(file);
            if (src != null)
            {
                var dst = Path.Combine(packRoot, GetFlmPackPath(dsn, file));

                // If it exists, no need to copy it again. Various designs share this file.
                if (!CyFile.Exists(dst, out rc) && rc.IsOk)
                {
                    rc = CopyFile(src, dst);
                }
            }
            return rc;
        }

        #endregion

        #region Export Files

        /// <summary>
        /// For MxS40 devices the script names are made per processor and include .sh scripts; other
        /// devices use plain prebuild.bat and postbuild.bat only. Existing files are yielded in the
        /// order pre .bat, post .bat, pre .sh, post .sh. Because this is an iterator, existence is
        /// checked while the caller enumerates.
        /// </summary>
        internal static IEnumerable<string> GetExportFiles(CyPrjMgmtProjectPrivoNoExe dsn, CyDcProcessor proc)
        {
            string preBuildBashName = null;
            string postBuildBashName = null;

            var expFolder = CyIdeUtils.GetExportDirPath(dsn);
            string preBuildBatName;
            string postBuildBatName;
            if (CyDcUtils.IsMxS40(dsn.SelectedDevice))
            {
                preBuildBatName = dsn.GetFileNameWithProc(proc, "prebuild.bat");
                postBuildBatName = dsn.GetFileNameWithProc(proc, "postbuild.bat");
                preBuildBashName = dsn.GetFileNameWithProc(proc, "prebuild.sh");
                postBuildBashName = dsn.GetFileNameWithProc(proc, "postbuild.sh");
            }
            else
            {
                preBuildBatName = "prebuild.bat";
                postBuildBatName = "postbuild.bat";
            }
           
            //Prebuild
            var prePath = Path.Combine(expFolder, preBuildBatName);
            if (File.Exists(prePath))
            {
                yield return prePath;
            }

            // Postbuild
            var postPath = Path.Combine(expFolder, postBuildBatName);
            if (File.Exists(postPath))
            {
                yield return postPath;
            }

            //Prebuild
            if (preBuildBashName != null)
            {
                var prePath2 = Path.Combine(expFolder, preBuildBashName);
                if (File.Exists(prePath2))
                {
                    yield return prePath2;
                }
            }

            // Postbuild
            if (postBuildBashName != null)
            {
                var postPath2 = Path.Combine(expFolder, postBuildBashName);
                if (File.Exists(postPath2))
                {
                    yield return postPath2;
                }
            }
        }
     
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "idx")]
        internal static IEnumerable<string> GetTemplateFiles(CyPrjMgmtProjectPrivoNoExe dsn, CyDcProcessor proc, int idx)
        {
            var mainLeafName = dsn.GenerateMainFileName(dsn.SelectedDevice, proc);
            var tempDir = Path.GetTempPath();
            var mainPath = Path.Combine(tempDir, mainLeafName);
            var err = CyPrjTemplates.GenerateMainFile(proc, dsn.SelectedDevice, mainPath);

            if (err.IsOk && File.Exists(mainPath))
            {
                yield return mainPath;
            }
        }

        /// <summary>
        /// Builds Device/&lt;device&gt;/&lt;category
        /// folder&gt;[/&lt;toolchain&gt;]/&lt;dstPath&gt;. Unlike GetGeneratedSourcePackPath,
        /// spaces in the toolchain name are kept. For example, utility and prebuild.bat give
        /// Device/PN1234_Demo/Other/prebuild.bat.
        /// </summary>
        public static string GetExportPackPath(string userPackName, CyPrjMgmtProjectPrivoNoExe dsn, ObnoVik.FileCategoryType fileType, string toolchainName, string dstPath)
        {
            if (!string.IsNullOrEmpty(toolchainName))
            {
                dstPath = Path.Combine(toolchainName, dstPath);
            }

            return Path.Combine(DEVICE_DIR,
                        GetPackDeviceName(userPackName, dsn.SelectedDevice.PartNumber),
                        GetCategoryPackDir(fileType),
                        dstPath);
        }

        /// <summary>
        /// A null filePath returns Ok. Only the file name of filePath is kept, so files from
        /// different folders with the same name land on the same pack path.
        /// </summary>
        public static CyErr CopyExportFile(string packRoot, string userPackName, CyPrjMgmtProjectPrivoNoExe dsn, ObnoVik.FileCategoryType fileType, string toolchainName, string filePath)
        {
            var rc = CyErr.Ok;

            var src = filePath;

            if (src != null)
            {
                var dst = GetExportPackPath(userPackName, dsn, fileType, toolchainName, Path.GetFileName(filePath));

                if (!CyFile.Exists(dst, out rc) && rc.IsOk)
                {
                    dst = Path.Combine(packRoot, dst);
                    rc = CopyFile(src, dst);
                }
            }
            return rc;
        }
      
        #endregion

        #region Kit Doc
        
        /// <summary>
        /// Returns the kit's Doc value unchanged. A null Doc makes CopyKitDocFile skip the kit.
        /// </summary>
        public static string GetKitDocSrcPath(CyDfpKit kit)
        {
            return kit.Doc;            
        }

        /// <summary>
        /// Gives Boards/&lt;kit name&gt;/&lt;doc file name&gt; at the pack root. Doc must not be
        /// null, because a null file name would make Path.Combine throw.
        /// </summary>
        public static string GetKitDocPackPath(CyDfpKit kit)
        {
            return Path.Combine("Boards", kit.Name, Path.GetFileName(kit.Doc));
        }

        public static CyErr CopyKitDocFile(string packRoot, CyDfpKit kit)
        {
            var rc = CyErr.Ok;
            var src = GetKitDocSrcPath(kit);

            if (src != null)
            {
                var dst = GetKitDocPackPath(kit);

                if (!CyFile.Exists(dst, out rc) && rc.IsOk)
                {
                    dst = Path.Combine(packRoot, dst);
                    rc = CopyFile(src, dst);
                }
            }
            return rc;
        }
        #endregion

        #region CyLaunch
        
        /// <summary>
        /// The launcher is taken from the application's bin folder without an existence check, so a
        /// missing launcher shows up as a copy error from CopyFile.
        /// </summary>
        public static string GetCyLaunchSrcPath()
        {
            return Path.Combine(CyApp.Current.InstallLocation, "bin", CYLAUNCH);
        }

        public static string GetCyLaunchPackPath()
        {
            return Path.Combine(LAUNCHER_DIR, CYLAUNCH);
        }

        public static CyErr CopyCyLaunch(string packRoot)
        {
            var rc = CyErr.Ok;
            var src = GetCyLaunchSrcPath();

            if (src != null)
            {
                var dst = GetCyLaunchPackPath();

                if (!CyFile.Exists(dst, out rc) && rc.IsOk)
                {
                    dst = Path.Combine(packRoot, dst);
                    rc = CopyFile(src, dst);
                }
            }

            return rc;
        }
        #endregion

        /// <summary>
        /// Collects, for each entry from the elf tool manager, the files that go to
        /// Device/&lt;device&gt;/Other/&lt;entry key lower-cased&gt;/elf, then copies them all in
        /// one call. Dictionary.Add throws if the same source key is produced twice.
        /// </summary>
        public static CyErr CopyElfTool(CyPrjMgmtProjectPrivoNoExe project, string packLoc, string userPackName)
        {
            var rc = CyErr.Ok;
            var folder = Path.Combine(packLoc,
                                          DEVICE_DIR,
                                          GetPackDeviceName(userPackName, project.SelectedDevice.PartNumber),
                                          CATEGORY_OTHER_PACK_DIR);

            var allFilesToCopy = new Dictionary<string, string>();

            var requiredElfToolDict = CyElfToolMgr.GetElfToolPath(project);
            foreach (var kvp in requiredElfToolDict)
            {
                var fileFolder = Path.Combine(folder, kvp.Key.ToString().ToLower(), TOOLS_ELF_PACK_DIR);
                var filesToCopy = CyPrePostBuildAction.GetElftoolFilesToCopy(project, kvp, fileFolder);
                foreach (var fileToCopy in filesToCopy)
                {
                    allFilesToCopy.Add(fileToCopy.Key, fileToCopy.Value);
                }
            }

            rc = CyPrePostBuildAction.CopyFiles(allFilesToCopy);

            return rc;
        }
        
        /// <summary>
        /// Software pack: no kits are used, libraries come from the given toolchain's build
        /// context, and the datasheet is optional.
        /// </summary>
        public static CyErr CopyAllDesignFilesSoftwarePack(string packRoot, string userPackName, CyPrjMgmtProjectPrivoNoExe dsn, string toolchainGenericName, bool includeDatasheet)
        {
            return CopyAllDesignFiles(packRoot, userPackName, dsn, toolchainGenericName, null, includeDatasheet);
        }

        /// <summary>
        /// Device pack: kits supply board docs and the static-library list, no toolchain is given,
        /// and the datasheet is always included.
        /// </summary>
        public static CyErr CopyAllDesignFilesDfp(string packRoot, string userPackName, CyPrjMgmtProjectPrivoNoExe dsn, IEnumerable<CyDfpKit> kits)
        {
            return CopyAllDesignFiles(packRoot, userPackName, dsn, null, kits, true);
        }

        private static CyErr CopyAllDesignFiles(string packRoot, string userPackName, CyPrjMgmtProjectPrivoNoExe dsn, string toolchainGenericName, IEnumerable<CyDfpKit> kits, bool includeDatasheet)
        {
            // The SVD copy runs first. Every later step is guarded by rc.IsOk, so any failure
            // skips everything after it.
            var rc = CopySvdFile(packRoot, userPackName, dsn);

            IEnumerable<CyPrjMgmtFile> sourceList;
            // Driver-style devices ship all generated source; other devices ship only design-wide
            // generated source.
            if (CyDcUtils.UsesDriverStyleApis(dsn.SelectedDevice))
            {
                sourceList = CyPackUtils.GetGeneratedSource(dsn);                    
            }
            else
            {
                sourceList = CyPackUtils.GetDesignWideGeneratedSource(dsn);
            }

            if (rc.IsOk)
            {
                foreach(CyPrjMgmtFile file in sourceList)
                {                	
                    rc = CyPackUtils.CopyGeneratedSource(packRoot, userPackName, dsn, file);
                    if (rc.IsNotOk)
                    {
                        break;
                    }
                }
            }

            if (rc.IsOk)
            {
                if (includeDatasheet)
                {
                    rc = CopyDatasheet(packRoot, userPackName, dsn);
                }                
            }

            if (rc.IsOk)
            {
                // Library paths are collected from kits or processors first and copied afterwards,
                // so the copy loop runs only if every kit doc was copied.
                var staticLibList = new List<string>();
                if (kits != null)
                {
                    foreach(var kit in kits)
                    {
                        rc = CopyKitDocFile(packRoot, kit);
                        if (rc.IsNotOk)
                        {
                            // A kit-doc failure stops the kit loop, and the library loop is
                            // skipped.
                            break;
                        }

                        foreach (var example in kit.Examples)
                        {
                            // Kit examples can list the same library more than once; each entry is
                            // copied, and later copies overwrite earlier ones.
                            staticLibList.AddRange(example.StaticLibraries);                                
                        }
                    }
                }
                else
                {                    
                    foreach (CyDcProcessor proc in dsn.SelectedProcessors)
                    {
                        // A null toolchainGenericName makes GetContext use Guid.Empty. MxS40
                        // devices also gather the MDK context's libraries for each processor.
                        staticLibList.AddRange(CyPackUtils.GetStaticLibraries(dsn, CyPackUtils.GetContext(toolchainGenericName, proc)));
                        if (CyDcUtils.IsMxS40(dsn.SelectedDevice))
                        {
                            staticLibList.AddRange(CyPackUtils.GetStaticLibraries(dsn, CyPackUtils.GetContext(CyPackUtils.CONDITION_ARM_MDK, proc)));
                        }
                    }
                }

                if (rc.IsOk)
                {
                    foreach (var libPath in staticLibList)
                    {
                        rc = CyPackUtils.CopyStaticLibrary(packRoot, userPackName, dsn, libPath);
                        if (rc.IsNotOk)
                        {
                            break;
                        }
                    }
                }
            }

            // The FLM loop runs only when everything before it succeeded.
            if (rc.IsOk)
            {
                foreach (var file in CyPackUtils.GetFlmFiles(dsn))
                {
                    rc = CyPackUtils.CopyFlmFile(packRoot, dsn, file);
                    if (rc.IsNotOk)
                    {
                        break;
                    }
                }
            }

            // Copy Launcher.
            if( rc.IsOk )
            {
                // The launcher is copied only for devices that do not use driver-style APIs.
                if (!CyDcUtils.UsesDriverStyleApis(dsn.SelectedDevice))
                {
                    rc = CopyCyLaunch(packRoot);
                }
            }

            // Export Files
            if (rc.IsOk)
            {
                // Only MxS40 devices get build scripts. They are copied as utility files, which
                // maps to the Other folder.
                if (CyDcUtils.IsMxS40(dsn.SelectedDevice))
                {
                    foreach (var proc in dsn.SelectedProcessors)
                    {
                        foreach (var filePath in GetExportFiles(dsn, proc))
                        {
                            rc = CopyExportFile(packRoot, userPackName, dsn, ObnoVik.FileCategoryType.utility, null, filePath);
                            if (rc.IsNotOk)
                            {
                                // This break leaves the inner loop, and the check after it
                                // stops the processor loop.
                                break;
                            }
                        }

                        if (rc.IsNotOk)
                        {
                            break;
                        }
                    }
                }
            }

            // Template Files
            if (rc.IsOk)
            {
                // Each processor's generated main file is copied into Other and then deleted from
                // the temp folder. A failed delete becomes the error and stops the loops.
                if (CyDcUtils.IsMxS40(dsn.SelectedDevice))
                {
                    var idx = 0;
                    
                    foreach (var proc in dsn.SelectedProcessors)
                    {
                        foreach (var filePath in GetTemplateFiles(dsn, proc, idx++))
                        {
                            rc = CopyExportFile(packRoot, userPackName, dsn, ObnoVik.FileCategoryType.other, null, filePath);
                            if (!rc.IsOk) break;

                            try
                            {
                                File.Delete(filePath);
                            }
                            catch (Exception ex)
                            {
                                rc = new CyErr(ex);
                                break;
                            }
                        }

                        if (!rc.IsOk) break;
                    }

                    // copy the generated API Callbacks file and delete it.
                    if (rc.IsOk)
                    {
                        // cyapicallbacks.h is generated in the temp folder, copied into Other,
                        // then deleted there. A failure at any of these steps becomes rc.
                        var tempDir = Path.GetTempPath();
                        var apiCBFilePath = Path.Combine(tempDir, "cyapicallbacks.h");

                        rc = CyPrjTemplates.GenerateAPICallbacksFile(dsn, apiCBFilePath);
                        if (rc.IsOk)
                        {
                            rc = CopyExportFile(packRoot, userPackName, dsn, ObnoVik.FileCategoryType.other, null, apiCBFilePath);
                            if (rc.IsOk)
                            {
                                try
                                {
                                    File.Delete(apiCBFilePath);
                                }
                                catch (Exception ex)
                                {
                                    rc = new CyErr(ex);
                                }
                            }
                        }
                    }

                    if (rc.IsOk)
                    {
                        /// now copy the User Space Files
                        var addedFiles = dsn.GetUserspaceFilesAddedByCodeGen(false);
                        // A user-space file without toolchains is copied once. A file with
                        // toolchains is copied once per toolchain into a subfolder of Other named
                        // after that toolchain. The file's VirtualName is the source path.
                        foreach (var file in addedFiles)
                        {
                            if (file.BuildType.Toolchains == null)
                            {
                                rc = CopyExportFile(packRoot, userPackName, dsn, ObnoVik.FileCategoryType.other, null, file.VirtualName);
                            }
                            else
                            {
                                foreach (var toolchainName in file.BuildType.Toolchains)
                                {
                                    rc = CopyExportFile(packRoot, userPackName, dsn, ObnoVik.FileCategoryType.other, toolchainName, file.VirtualName);
                                    if (rc.IsNotOk)
                                    {
                                        break;
                                    }
                                }
                            }

                            if (rc.IsNotOk)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            
            return rc;
        }

        /// <summary>
        /// Gives &lt;project folder&gt;/Export/Pack/&lt;FullPackName&gt;.pack. RunPackUnzip expects
        /// the pack at this location.
        /// </summary>
        public static string GetPackDstPath(string prjPath, CyPackName name)
        {
            return Path.Combine(Path.GetDirectoryName(prjPath), "Export", "Pack", name.FullPackName) + ".pack";
        }

        public static CyErr CreatePackFile(string packRoot, CyPrjMgmtProjectPrivoNoExe dsn, CyPackName name)
        {
            string dst = GetPackDstPath(dsn.VirtualName, name);
            return _CreatePackFile(packRoot, dst, name);
        }

        public static CyErr CreatePackFileDfp(string packRoot, string dst, CyPackName name)
        {
            return _CreatePackFile(packRoot, dst, name);
        }
        
        /// <summary>
        /// Creates the output folder, zips packRoot recursively into a temp folder, then deletes
        /// any old pack and moves the new one into place. Because the zip is built elsewhere first,
        /// a failed zip leaves the existing pack untouched. The temp folder is released when the
        /// using block ends.
        /// </summary>
        private static CyErr _CreatePackFile(string packRoot, string packPath, CyPackName name)
        {
            CyErr err = CyErr.Ok;
            err = CyDirectory.CreateDirectory(Path.GetDirectoryName(packPath));
            if (err.IsOk)
            {
                CyAbsPath temp;
                using (var unused = CyPathMgr.GetAppPlugin().CreateTempDirectory(out temp))
                {
                    string pack = Path.Combine(temp.ToString(), name.FullPackName) + ".zip";
                    FastZip fastZip = new FastZip();
                    try
                    {
                        // A null file filter tells FastZip to include every file under packRoot.
                        fastZip.CreateZip(pack, packRoot, true, null);
                    }
                    catch (Exception ex)
                    {
                        err = new CyErr(ex);
                    }

                    // The old pack is removed only after a successful zip, so the move has a free
                    // target.
                    if (err.IsOk && CyFile.Exists(packPath, out err) && err.IsOk)
                    {
                        err = CyFile.Delete(packPath);
                    }

                    if (err.IsOk)
                    {
                        err = CyFile.Move(pack, packPath);
                    } 
                }
            }

            return err;
        }

        /// <summary>
        /// Re-exports the pack, then, if installing is checked, checks the MDK version and installs
        /// the pack. The status is Skipped, with a notice, when any step fails or when installing
        /// is unchecked, even if the export itself succeeded. An error is also reported as a build
        /// warning.
        /// </summary>
        public static CyBuildStatus ReExportPack(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            CyBuildStatus sts = CyBuildStatus.Succeeded;

            // Pack file must exist.
            CyErr err = CyPackGenerateAction.PackExportProject(proj, data);
            if (err.IsOk && data.InstallPackChecked)
            {
                // Get version first.  This will give us the install path.
                var mdkRslt = GetMdkVersion(data.PathToToolsINI);
                err = mdkRslt.Error;
                if (err.IsOk)
                {
                    err = IsSupportedMdkVersion(mdkRslt.Value);
                }

                if (err.IsOk)
                {
                    // Unzip second.
                    err = RunPackUnzip(proj, data);
                }
                
                if (err.IsOk)
                {
                    CyPrjMgr.BuildStsMsgWriter.WriteLine(CyPrjMgmtResource.uVision5Project);
                }
            }

            if (err.IsNotOk || !data.InstallPackChecked)
            {
                sts = CyBuildStatus.Skipped;
                CyPrjMgr.GetAppPlugin().NoticeSet.MsgMgr.Write("The uVision 5 project is not up to date. An Export action is required to update the uVision 5 project and install its software pack.");
            }
            
            if (err.IsNotOk)
            {
                NorleNo.Common.ProjMgmt.prj.BuildWarning(CyPrjMgr.GetAppPlugin().NoticeSet, proj.ProjectID, null, new CyDocLoc[0], err.Message);
            }

            return sts;
        }

        /// <summary>
        /// Finds the pack under &lt;project folder&gt;/Export/Pack and unpacks it into &lt;install
        /// root&gt;/&lt;vendor&gt;/&lt;user pack name&gt;/&lt;version&gt;. For example,
        /// SampleVendor and Demo give &lt;RTEPATH&gt;\SampleVendor\Demo\&lt;version&gt;.
        /// PackUnzip.exe is taken from the UV4 folder beside the tools INI file.
        /// </summary>
        public static CyErr RunPackUnzip(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            CyErr err = CyErr.Ok;
            int exitValue = int.MinValue;
            string buildOut = string.Empty;
            string buildErr = string.Empty;
            string dstFolder = null;

            // Pack file should already exist.
            string packPath = Path.Combine(proj.VirtualDirectoryName,
                    "Export",
                    "Pack",
                    data.PackName.FullPackName + ".pack");

            string mdkInstallDir = Path.GetDirectoryName(data.PathToToolsINI);

            var installDirRslt = CyPackUtils.GetPackInstallDir(data.PathToToolsINI);
            err = installDirRslt.Error;
            if (err.IsOk)
            {
                dstFolder = Path.Combine(installDirRslt.Value,
                    data.PackName.Vendor,
                    data.PackName.UserPackName,
                    data.PackName.PackVersion);
               
                // Unzip Pack
                string packUnzip = Path.Combine(mdkInstallDir, "UV4", "PackUnzip.exe");
                err = CyProcess.RunProcess(packUnzip.ToString(), string.Format(" -i \"{0}\" -o \"{1}\" --no-gui", packPath, dstFolder), out buildOut, out buildErr);
                exitValue = err.ErrorId;
                // On a failure with a non-zero exit code, the tool's output and error text go to
                // the message window, and the error is replaced with a general install failure
                // that keeps the exit code.
                if (err.IsNotOk && exitValue != 0)
                {
                    CyApp.CurrentMsgMgr.WriteLine(buildOut);
                    CyApp.CurrentMsgMgr.WriteLine(buildErr);
                    err = new CyErr(exitValue, "Unable to install the pack file. Please look at the output window for more information.");
                }
            }
            return err;
        }

        public static CyErr VerifyPdscFile(string pdscPath)
        {
            var rc = CyErr.Ok;
            var app = CyApp.Current;

            var packchkRslt = CySysPath.Convert(app.InstallLocation);
            if (packchkRslt.IsNotOk) return packchkRslt.Error;
            packchkRslt = packchkRslt.Value.Append(@"export\ide\uVision\5.x\PackChk.exe");
            if (packchkRslt.IsNotOk) return packchkRslt.Error;

            var exitValue = int.MinValue;
            string buildOut = string.Empty;
            string buildErr = string.Empty;
            rc = CyProcess.RunProcess(packchkRslt.ToString(), string.Format("\"{0}\" -v", pdscPath), out buildOut, out buildErr);
            exitValue = rc.ErrorId;
            if (rc.IsNotOk && exitValue != 0)
            {
                CyApp.CurrentLogFileMsgMgr.WriteLine(buildOut);
                CyApp.CurrentLogFileMsgMgr.WriteLine(buildErr);
                rc = new CyErr(exitValue, "CMSIS-PACK PDSC verification failure: " + buildErr);
            }

            return rc;            
        }

        #endregion
    }
}
