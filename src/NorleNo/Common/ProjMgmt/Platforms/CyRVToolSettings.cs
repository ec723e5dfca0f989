/*
 * Describes the armcc compiler settings. It builds three property bags (general, optimization and
 * command line) and adds each one to the base collection under its InsensitiveName. It also
 * assembles the compiler arguments in a fixed order: "-I.", the generated include directory, the
 * default extra arguments, the processor arguments, and then the arguments taken from the property
 * values. The first constructor stores the processor arguments and then builds the bags. The copy
 * constructor relies on the base copy and shares the processor-argument sequence.
 * CyRVMDKCompileSettings only forwards to these constructors.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    [CyTypeMapper]
    [Guid("B17C4A78-C790-48cf-A6E7-D1BE764CC158")]
    public class CyRVARMCompileSettings : JalvaLorettings
    {
        /// <summary>
        /// This static array is shared by all instances. GetOptionArgs adds it after the include
        /// entries and before the processor arguments.
        /// </summary>
        internal static string[] DEFAULT_EXTRA_ARGS = 
            new string[] { "--diag_suppress=951", "--diag_style=gnu" };

        public override CyPropertyPagesEnum PropertyPageEnumVal { get { return CyPropertyPagesEnum.Compile; } }

        /// <summary>
        /// These are appended as given by GetOptionArgs. Copies made with the copy constructor
        /// refer to the same sequence.
        /// </summary>
        private IEnumerable<string> m_processorArgs;

        public override string InsensitiveName { get { return "C/C++"; } }
        public override string LocalizedName { get { return CyPrjMgmtResource.C_Cpp_CompilerToolName; } }

        // Constructors:
        // ============================================================================================

        public CyRVARMCompileSettings(string configuration, IEnumerable<string> processorArgs)
        {
            m_processorArgs = processorArgs;
            InitPropertyPageDefaults(configuration);
        }

        // Copies except the cached properties.
        public CyRVARMCompileSettings(CyRVARMCompileSettings orig)
            : base(orig)
        {
            
            // Only the reference is copied, so the original and the copy enumerate the same
            // sequence.
            m_processorArgs = orig.m_processorArgs;
            // do not copy from cached settings
        }

        protected override string GetHelpTopic(CyHelpTopics helpTopics)
        {
            return helpTopics.CompilerProjectProperties;
        }

        private void InitPropertyPageDefaults(string config)
        {
            //Register properties with this tool.
            AddARMCCGeneralPage(config);
            AddARMCCOptimizationPage(config);
            AddARMCCCmdLinePage();
        }

        #region ARMCC General p

        /// <summary>
        /// Turns the separator-delimited directory list into pairs of "-I" and dir. Empty entries
        /// are dropped and each dir is trimmed, so "a; ;b" with ";" as separator gives -I a -I b,
        /// since an entry of spaces only is dropped as well.
        /// </summary>
        private IEnumerable<string> GetAddIncDirOptions(CyToolChainPropDesc desc, CyPropBag bag)
        {
            string str;
            desc.GetValueAsString(out str);
            List<string> retVal = new List<string>();
            foreach (string temp in str.Split(new[] { CyColonSepList.DirSep }, StringSplitOptions.RemoveEmptyEntries))
            {
                // The flag and the directory are added as separate entries rather than joined into
                // a single string.
                string dir = temp.Trim();
                if (dir.Length == 0)
                    continue;
                retVal.Add("-I");
                retVal.Add(dir);
            }
            return retVal;
        }

        protected void AddARMCCGeneralPage(string config)
        {
            CyPropBag bag = new CyGeneralPropBag(m_helpTopic);

            // GetAddIncDirOptions is the delegate that turns this property's value into "-I"
            // argument pairs.
            CyRVArmCompileAddIncDirsPropDesc addIncDirsDesc = new CyRVArmCompileAddIncDirsPropDesc(GetAddIncDirOptions, null);
            bag.AddProp(addIncDirsDesc);

            #region pedantic
            CyRVArmCompilePedanticPropDesc pedanticDesc = new CyRVArmCompilePedanticPropDesc();
            bag.AddProp(pedanticDesc);
            #endregion pedantic

            #region GenerateDebugInfo
            // This descriptor, the preprocessor definitions and, on the optimization page, the
            // optimization level take the configuration name; the other descriptors take no
            // arguments.
            CyRVArmCompileGenDebugInfoPropDesc genDbgPropDesc = new CyRVArmCompileGenDebugInfoPropDesc(config);
            bag.AddProp(genDbgPropDesc);
            #endregion GenerateDebugInfo

            #region Preproc Defs
            CyRVArmCompilePreprocDefsPropDesc preProcDefs = new CyRVArmCompilePreprocDefsPropDesc(config);
            bag.AddProp(preProcDefs);
            #endregion Preproc Defs

            #region unsignedcharPropDesc
            CyRVArmCompileUnsignedCharPropDesc unsignedcharPropDesc = new CyRVArmCompileUnsignedCharPropDesc();
            bag.AddProp(unsignedcharPropDesc);
            #endregion unsignedcharPropDesc

            #region generateListingFileDesc
            CyRVArmCompileGenListFilePropDesc generateListingFileDesc = new CyRVArmCompileGenListFilePropDesc();
            bag.AddProp(generateListingFileDesc);

            #endregion generateListingFileDesc

            // The key is the bag's own InsensitiveName, and each Add*Page method registers its bag
            // in the same way.
            base.Add(bag.InsensitiveName, bag);
        }

        #endregion ARMCC General p

        #region Optimization p

        protected void AddARMCCOptimizationPage(string config)
        {
            CyPropBag bag = new CyOptimizationPropBag(m_helpTopic);

            CyRVArmCompileOptimizationLevelPropDesc optimizationLevelDesc = new CyRVArmCompileOptimizationLevelPropDesc(config);
            bag.AddProp(optimizationLevelDesc);

            #region inlineFuncDesc
            CyRVArmCompileInlineFuncPropDesc inlineFuncDesc = new CyRVArmCompileInlineFuncPropDesc();
            bag.AddProp(inlineFuncDesc);
            #endregion inlineFuncDesc
            
            CyRVArmCompileSplitSectionsPropDesc splitSectionsDesc = new CyRVArmCompileSplitSectionsPropDesc();
            bag.AddProp(splitSectionsDesc);

            base.Add(bag.InsensitiveName, bag);
        }

        #endregion Optimization p

        #region Command Line p


        protected void AddARMCCCmdLinePage()
        {
            // MakeCmdLinePropBag builds this bag; no descriptors are added to it here.
            CyPropBag bag = MakeCmdLinePropBag(m_helpTopic);
            
            base.Add(bag.InsensitiveName, bag);
        }
        #endregion
            


        public override IEnumerable<string> GetOptionArgs(CyPrjMgmtProject proj)
        {
            List<string> retList = new List<string>();
                        

            // Get the actual platform from the project
            CyPseudoPlatform curPlat = proj.GetCurrentPlatform();

            // For projects that are not CyPrjMgmtProjectPrivoNoExe this stays empty, yet it is
            // still added below, so the list then holds an empty-string entry.
            string includeDir = String.Empty;

            if (proj is CyPrjMgmtProjectPrivoNoExe)
            {
                CyPrjMgmtProjectPrivoNoExe prjExe = (CyPrjMgmtProjectPrivoNoExe)proj;
                // Flag and path are joined with no space, unlike the separate "-I" and directory
                // entries from GetAddIncDirOptions.
                includeDir = "-I./" + CyPathUtil.EscapePathForMake(prjExe.GetRelGenIncDir());
            }

            retList.Add("-I.");
            retList.Add(includeDir);

            retList.AddRange(DEFAULT_EXTRA_ARGS);

            retList.AddRange(m_processorArgs);

            // Arguments from the property values come last, after the defaults and the processor
            // arguments.
            retList.AddRange(GetOptionsArgs());

            return retList;           
        }

        /// <summary>
        /// Returns the name of the tool.
        /// </summary>
        public override string GetTool()
        {
            return "armcc.exe";
        }
    }

    /// <summary>
    /// Only its own Guid and its constructors differ; both constructors forward to the base class,
    /// so it behaves exactly like CyRVARMCompileSettings.
    /// </summary>
    [Guid("B2722999-343A-4ff9-BA65-9CD4F27DE977")]
    [CyTypeMapper]
    public class CyRVMDKCompileSettings : CyRVARMCompileSettings
    {
        // Constructors:
        // ============================================================================================

        public CyRVMDKCompileSettings(string configuration, IEnumerable<string> processorArgs)
            : base(configuration, processorArgs)
        {
        }

        // Copies except the cached properties.
        public CyRVMDKCompileSettings(CyRVMDKCompileSettings orig)
            : base(orig)
        {
            // do not copy from cached settings
        }
    }
}
