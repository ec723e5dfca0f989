/*
 * Describes the armasm assembler settings as a set of property pages and turns them into an
 * argument list. Constructing from processor arguments builds a General page and a command-line
 * page. The General page holds include directories, warning suppression, debug info and list-file
 * options. GetOptionArgs concatenates fixed include switches, default flags, the stored processor
 * arguments and the pages' own options. The two boolean property descriptors turn their value into
 * zero or one switch.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.GUI;
using System.Runtime.InteropServices;
using System.ComponentModel;
using NorleNo.Framework;
using System.Drawing.Design;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    [Guid("4193D29D-592B-4678-B2CF-010E6D7C2C18")]
    [CyTypeMapper]
    public class CyRVARMAsmSettings : JalvaLorettings
    {
        public override CyPropertyPagesEnum PropertyPageEnumVal { get { return CyPropertyPagesEnum.Asm; } }
        public override string InsensitiveName { get { return "Assembly"; } }
        public override string LocalizedName { get { return CyPrjMgmtResource.AssemblyToolName; } }

        /// <summary>
        /// Processor arguments are stored before the pages are built and are enumerated again on
        /// every GetOptionArgs call.
        /// </summary>
        public CyRVARMAsmSettings(IEnumerable<string> processorArgs)
        {
            m_processorArgs = processorArgs;
            InitPropertyPageDefaults();
        }

        public CyRVARMAsmSettings(CyRVARMAsmSettings orig)
            : base(orig)
        {
            // Assigns the same enumerable reference, so the copy and the original share one source
            // of processor arguments; this constructor does not call InitPropertyPageDefaults.
            m_processorArgs = orig.m_processorArgs;
        }

        protected override string GetHelpTopic(CyHelpTopics helpTopics)
        {
            return helpTopics.AssemblerProjectProperties;
        }

        private void InitPropertyPageDefaults()
        {
            AddARMCCGeneralPage();
            AddARMCCCmdLinePage();
        }

        /// <summary>
        /// Splits the stored string on CyColonSepList.DirSep and drops empty or whitespace-only
        /// entries. Each remaining directory yields two arguments, "-i" and the trimmed path:
        /// entries "inc", "  " and " lib " give "-i", "inc", "-i", "lib".
        /// </summary>
        private static IEnumerable<string> GetAddIncOptions(CyToolChainPropDesc desc, CyPropBag bag)
        {
            string inclDirs;
            desc.GetValueAsString(out inclDirs);

            List<string> tmpOptions = new List<string>();
            foreach (string dir in inclDirs.Split(new char[] { CyColonSepList.DirSep }, StringSplitOptions.RemoveEmptyEntries))
            {
                string tmpDir = dir.Trim();
                if (tmpDir.Length == 0)
                    continue;
                tmpOptions.Add("-i");
                tmpOptions.Add(tmpDir);
            }

            return tmpOptions;
        }

        protected void AddARMCCGeneralPage()
        {
            CyPropBag general = new CyGeneralPropBag(m_helpTopic);
            CyAddIncDirsPropDesc pdAddIncDirs = new CyAddIncDirsPropDesc(new CyGetCompileOptions(GetAddIncOptions), null);
            general.AddProp(pdAddIncDirs);

            CyRVArmASSuppressWarnPropDesc pdSupWarn = new CyRVArmASSuppressWarnPropDesc();
            general.AddProp(pdSupWarn);

            CyRVArmASGenDebugInfoPropDesc pdGenDebug = new CyRVArmASGenDebugInfoPropDesc();
            general.AddProp(pdGenDebug);

            CyRVArmASGenListFilePropDesc pdGenList = new CyRVArmASGenListFilePropDesc();
            general.AddProp(pdGenList);

            // Pages are keyed by their insensitive name.
            Add(general.InsensitiveName, general);
        }

        protected void AddARMCCCmdLinePage()
        {
            CyPropBag cmd = MakeCmdLinePropBag(m_helpTopic);
            Add(cmd.InsensitiveName, cmd);
        }

        public override IEnumerable<string> GetOptionArgs(CyPrjMgmtProject proj)
        {
            // Option order: the current folder, then the generated include folder for PrivoNo
            // executable projects only, then the fixed defaults, processor arguments and finally
            // user page options.
            List<string> options = new List<string>();
            proj.GetCurrentPlatform();
            options.Add("-i.");
            if (proj is CyPrjMgmtProjectPrivoNoExe)
            {
                CyPrjMgmtProjectPrivoNoExe tmpProj = (CyPrjMgmtProjectPrivoNoExe)proj;
                // The generated-include path is escaped for make and joined directly to the
                // switch, as in "-i" followed by the escaped path, unlike the separate tokens used
                // for user include directories.
                options.Add("-i" + CyPathUtil.EscapePathForMake(tmpProj.GetRelGenIncDir()));
            }
            // Always adds "--diag_style=gnu" and "--thumb" ahead of the processor arguments.
            options.AddRange(DEFAULT_EXTRA_ARGS);
            options.AddRange(m_processorArgs);
            // The page options come last, after every fixed argument.
            options.AddRange(GetOptionsArgs());
            return options;
        }

        public override string GetTool()
        {
            return "armasm.exe"; 
        }
        internal static string[] DEFAULT_EXTRA_ARGS = new string[] { "--diag_style=gnu", "--thumb" };

        IEnumerable<String> m_processorArgs;
    }

    #region Property Description classes
    /// <summary>
    /// Boolean property that defaults to true; when set, it asks armasm for one listing per
    /// compiled file, named from the compile-file macro and placed under the output-directory
    /// macro.
    /// </summary>
    public class CyRVArmASGenListFilePropDesc : CyToolChainPropDesc
    {
        public const String InsensitiveGenListFilesName = "Generate List Files";

        public CyRVArmASGenListFilePropDesc(CyRVArmASGenListFilePropDesc orig)
            : base(orig)
        {
        }

        public CyRVArmASGenListFilePropDesc()
            : base(typeof(bool), ProtectedDefault, new CyGetCompileOptions(GetGenListFilesOption), null, null, null, false, InsensitiveGenListFilesName)
        {
        }

        private static IEnumerable<string> GetGenListFilesOption(CyToolChainPropDesc desc, CyPropBag bag)
        {
            // The stored value is unboxed as bool, which matches the typeof(bool) given to the
            // base constructor.
            bool value = (bool)desc.GetValue(desc);
            List<String> tmpList = new List<string>();
            if (value)
                tmpList.Add(String.Format("--list={0}/{1}.lst", CyPlatform.OutputDirMacro, CyPlatform.CompileFileMacro));
            return tmpList;
        }

        protected override string ProtectedCategory { get { return CyPrjMgmtResource.GeneralPageName; } }
        protected override string ProtectedName { get { return CyPrjMgmtResource.GenListFileName; } }
        protected override string ProtectedDesc { get { return CyPrjMgmtResource.RVGenerateListFilesDesc; } }
        protected override System.Collections.ICollection ProtectedValues { get { return null; } }

        protected static object ProtectedDefault { get { return true; } }
    }

    /// <summary>
    /// Boolean property that defaults to true; it contributes "-g" when set and an empty list
    /// otherwise.
    /// </summary>
    public class CyRVArmASGenDebugInfoPropDesc : CyToolChainPropDesc
    {
        public const String InsensitiveGenDebugInfoName = "Generate Debugging Information";

        public CyRVArmASGenDebugInfoPropDesc(CyRVArmASGenDebugInfoPropDesc orig)
            : base(orig)
        {
        }

        public CyRVArmASGenDebugInfoPropDesc()
            : base(typeof(bool), ProtectedDefault, new CyGetCompileOptions(GetGenDebugInfoOptions), null, null, null, false, InsensitiveGenDebugInfoName)
        {
        }

        private static IEnumerable<string> GetGenDebugInfoOptions(CyToolChainPropDesc desc, CyPropBag bag)
        {
            bool value = (bool)desc.GetValue(desc);
            List<String>  tmpList = new List<string>(); 
            if (value)
                tmpList.Add("-g");
            return tmpList;
        }

        protected override string ProtectedCategory { get { return CyPrjMgmtResource.GeneralPageName; } }
        protected override string ProtectedName { get { return CyPrjMgmtResource.GenDebugInfoName; } }
        protected override string ProtectedDesc { get { return CyPrjMgmtResource.GenDebugInfoDesc; } }
        protected override System.Collections.ICollection ProtectedValues { get { return null; } }

        protected static object ProtectedDefault { get { return true; } }
    }
    #endregion
}
