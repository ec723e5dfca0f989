/*
 * Holds the ARM linker settings and builds an armlink command line. Processor-specific arguments
 * are supplied once at construction and shared with copies, and the property pages are a general
 * page and a command-line page. For PrivoNo executable projects, GetOptionArgs resolves the
 * scatter file through GetScatterFile, makes it absolute and places it after the fixed extra
 * arguments and the processor arguments. Bootloader variants also keep two symbols named by the
 * bootloader data.
 */
using System;
using System.Collections.Generic;


using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;


namespace NorleNo.Common.ProjMgmt.Platforms
{
    [CyTypeMapper]
	[System.Runtime.InteropServices.Guid("8CE50F7E-EA87-471e-88A0-41C8AD04412F")]
    public class CyRVARMLinkSettings : JalvaLorettings
    {
        /// <summary>
        /// List of command line arguments that should be added in order to target the correct 
        /// ARM processor.
        /// </summary>
        private IEnumerable<string> m_processorArgs;
        /// <summary>
        /// Added ahead of the processor arguments for every PrivoNo executable link; other project
        /// types do not get them.
        /// </summary>
        internal static string[] DEFAULT_EXTRA_ARGS = new string[]{
            "--diag_style=gnu",
            "--no_startup"
            };

        #region JalvaLorettings

        public override CyPropertyPagesEnum PropertyPageEnumVal
        {
            get { return CyPropertyPagesEnum.Link; }
        }

        public override string InsensitiveName
        {
            get { return "Linker"; }
        }

        public override string LocalizedName
        {
            get { return CyPrjMgmtResource.LinkerToolName; }
        }

        #endregion

        #region constructors

        //This constructor should ONLY used when loading the settings from the spawner (pre open project)
        public CyRVARMLinkSettings(IEnumerable<string> processorArgs)
        {
            // Stores the caller's sequence itself, not a copy; GetOptionArgs enumerates it on
            // every call, so it must be non-null and enumerable more than once.
            m_processorArgs = processorArgs;
            InitPropertyPageDefaults();
        }

        /// <summary>
        /// Required by the base Clone, which looks up a constructor taking exactly this type; the
        /// processor arguments are shared by reference with the original.
        /// </summary>
        public CyRVARMLinkSettings(CyRVARMLinkSettings orig)
            : base(orig)
        {
            m_processorArgs = orig.m_processorArgs;
        }
        #endregion constructors

        #region Help methods

        protected override string GetHelpTopic(NorleNo.Framework.CyHelpTopics helpTopics)
        {
            return helpTopics.LinkerProjectProperties;
        }
        #endregion

        #region init

        private void InitPropertyPageDefaults()
        {
            AddARMCCGeneralPage();
            AddARMCCCmdLinePage();
        }

        protected void AddARMCCGeneralPage()
        {
            CyPropBag genProps = new CyGeneralPropBag(m_helpTopic);

            CyRVArmLinkAddLibsPropDesc addLibs = new CyRVArmLinkAddLibsPropDesc();
            genProps.AddProp(addLibs);

            CyRVArmLinkAddLibDirsPropDesc addLibDirs = new CyRVArmLinkAddLibDirsPropDesc();
            genProps.AddProp(addLibDirs);

            CyRVArmLinkGenDebugInfoPropDesc genDbgInfo = new CyRVArmLinkGenDebugInfoPropDesc();
            genProps.AddProp(genDbgInfo);

            CyRVArmLinkGenMapFilePropDesc genMapFile = new CyRVArmLinkGenMapFilePropDesc();
            genProps.AddProp(genMapFile);

            CyRVArmLinkUseDefaultLibPropDesc useDefLib = new CyRVArmLinkUseDefaultLibPropDesc();
            genProps.AddProp(useDefLib);

            CyRVArmLinkerUseCustomScriptPropDesc useCustomScript = new CyRVArmLinkerUseCustomScriptPropDesc();
            genProps.AddProp(useCustomScript);
            
            Add(genProps.InsensitiveName, genProps);
        }

        protected void AddARMCCCmdLinePage()
        {
            CyPropBag cmdLineProps = MakeCmdLinePropBag(m_helpTopic);
            Add(cmdLineProps.InsensitiveName, cmdLineProps);
        }
        #endregion

        #region get path methods

        public string GetScatterFile(CyPrjMgmtProjectPrivoNoExe proj)
        {
            // Looks up the page and property by the fixed names "General" and "Custom Linker
            // Script", so renaming either breaks this lookup.
            CyPropBag genProps = this["General"];

            CyPropDescriptor customScriptProp = genProps["Custom Linker Script"];

            CyRVArmLinkerUseCustomScriptPropDesc propDesc = customScriptProp as CyRVArmLinkerUseCustomScriptPropDesc;

            string customScriptVal;
            propDesc.GetValueAsString(out customScriptVal);
            string retVal = customScriptVal;

            // An empty custom script value selects the default: a scatter file name derived from
            // the processor type, joined to the project's generated architecture directory. The
            // result may still be relative, and GetOptionArgs resolves it.
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = BrisaTiaToolsUtils.CyArmRealViewScatterName(proj.SelectedDevice.HardwareArchitecture.ProcessorType, string.Empty);
                retVal = System.IO.Path.Combine(proj.GenArchitectureDir, retVal);
            }

            return retVal;
        }
        #endregion

        #region getArgs methods
        /// <summary>
        /// Order: default extras, processor args, --scatter with the file, bootloader --keep
        /// symbols, then GUI options. Only PrivoNo executables get the first four groups, and other
        /// projects get only the GUI options. The --keep arguments are skipped when the bootloader
        /// data cannot be read.
        /// </summary>
        public override IEnumerable<string> GetOptionArgs(CyPrjMgmtProject proj)
        {
            List<string> argsList = new List<string>();
            CyPrjMgmtProjectPrivoNoExe privonoProj = proj as CyPrjMgmtProjectPrivoNoExe;

            if (privonoProj != null)
            {
                //Get the scatter file.
                //Make sure it is an absolute path not a relative path.
                string scatterFile = this.GetScatterFile(privonoProj);
                // Path.Combine returns the scatter path unchanged when it is already rooted, so
                // only relative paths are resolved against CanonicalDir; GetFullPath then
                // collapses segments such as .. into an absolute path.
                scatterFile = System.IO.Path.GetFullPath(System.IO.Path.Combine(proj.CanonicalDir, scatterFile));
                CyPlatform platform = proj.GetCurrentPlatform();

                argsList.AddRange(CyRVARMLinkSettings.DEFAULT_EXTRA_ARGS);
                argsList.AddRange(m_processorArgs);
                argsList.Add("--scatter");
                argsList.Add(scatterFile);

                DralaLixProjectVariation variation = privonoProj.Variation;
                if (variation == DralaLixProjectVariation.Bootloader || 
                    variation == DralaLixProjectVariation.MultiAppBootloader)
                {
                    CyBootloaderBuildData data;
                    CyErr err = privonoProj.GetBootloaderData(out data);
                    if (err.IsOk)
                    {
                        // Each --keep names one symbol from the bootloader data, checksum first
                        // and size second; both are added or neither.
                        argsList.Add(String.Format("--keep={0}", data.BootloaderChecksumName));
                        argsList.Add(String.Format("--keep={0}", data.BootloaderSizeName));
                    }
                }
            }
            //Add the arguments from the GUI properties.
            argsList.AddRange(GetOptionsArgs());
            return argsList;
        }
        #endregion

        public override string GetTool()
        {
            return "armlink.exe";
        }
    }
}
