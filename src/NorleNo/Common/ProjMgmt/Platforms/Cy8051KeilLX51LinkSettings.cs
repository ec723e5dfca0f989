/*
 * Builds the linker settings for the Keil LX51 toolchain and turns them into an LX51 command line.
 * The default constructor fills in three property pages (general, debug and command line), each
 * keyed by the page's InsensitiveName, while the copy constructor takes its pages from the base
 * copy. GetOptionArgs assembles the arguments in a fixed order: input files from the
 * add-link-files property, the TO clause with the output file, the remaining GUI options, memory
 * class ranges from the selected device, and for bootloader projects an OVERLAY directive.
 * PatchClassOptions rewrites the code and constant class ranges in an existing argument list.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    public class Cy8051KeilLX51LinkSettings : JalvaLorettings
    {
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

        public Cy8051KeilLX51LinkSettings()
        {
            InitPropertyPageDefaults();
        }

        /// <summary>
        /// The base Clone finds this constructor by reflection, looking for a parameter of exactly
        /// this type, so it must stay; pages come from the base copy and InitPropertyPageDefaults
        /// is not run again.
        /// </summary>
        public Cy8051KeilLX51LinkSettings(Cy8051KeilLX51LinkSettings orig)
            : base(orig)
        {
        }
        #endregion constructors

        #region Help methods

        protected override string GetHelpTopic(NorleNo.Framework.CyHelpTopics helpTopics)
        {
            return helpTopics.LinkerProjectProperties;
        }
        #endregion

        #region init

        /// <summary>
        /// Runs after the base constructor has set m_helpTopic, so every page created here receives
        /// that help topic; when no documentation plugin exists the topic is null.
        /// </summary>
        private void InitPropertyPageDefaults()
        {
            AddKeilGeneralPage();
            AddKeilDebugPage();
            AddKeilCmdLinePage();
        }

        protected void AddKeilDebugPage()
        {
            CyPropBag debugProps = new CyKeilLX51DebugPropBag(m_helpTopic);

            CyKeilLX51GenDbgLinesPropDesc genDbgLines = new CyKeilLX51GenDbgLinesPropDesc();
            debugProps.AddProp(genDbgLines);

            CyKeilLX51GenPublicsPropDesc genPublics = new CyKeilLX51GenPublicsPropDesc();
            debugProps.AddProp(genPublics);

            CyKeilLX51GenSymbolsPropDesc genSymbols = new CyKeilLX51GenSymbolsPropDesc();
            debugProps.AddProp(genSymbols);

            CyKeilLX51SymbolTypesPropDesc symbolTypes = new CyKeilLX51SymbolTypesPropDesc();
            debugProps.AddProp(symbolTypes);

            Add(debugProps.InsensitiveName, debugProps);
        }

        protected void AddKeilGeneralPage()
        {
            CyPropBag genProps = new CyGeneralPropBag(m_helpTopic);

            CyKeilLX51AddLinkFilesPropDesc addLinkFiles = new CyKeilLX51AddLinkFilesPropDesc();
            genProps.AddProp(addLinkFiles);

            CyKeilLX51GenMapFilePropDesc genMapFile = new CyKeilLX51GenMapFilePropDesc();
            genProps.AddProp(genMapFile);

            CyKeilLX51CrossRefRptPropDesc genCrossRefRpt = new CyKeilLX51CrossRefRptPropDesc();
            genProps.AddProp(genCrossRefRpt);

            CyKeilLX51GenMemoryMapPropDesc genMemoryMap = new CyKeilLX51GenMemoryMapPropDesc();
            genProps.AddProp(genMemoryMap);

            CyKeilLX51GenCodeListingPropDesc genCodeDataListing = new CyKeilLX51GenCodeListingPropDesc();
            genProps.AddProp(genCodeDataListing);

            CyKeilLX51UnrefSegWarningPropDesc unrefSegWarnings = new CyKeilLX51UnrefSegWarningPropDesc();
            genProps.AddProp(unrefSegWarnings);

            CyKeilLX51RecursionPropDesc recursion = new CyKeilLX51RecursionPropDesc();
            genProps.AddProp(recursion);

            CyKeilLX51RemoveUnusedSegsPropDesc removeUnusedSegs = new CyKeilLX51RemoveUnusedSegsPropDesc();
            genProps.AddProp(removeUnusedSegs);

			CyKeilLX51WarningLevelPropDesc warningLevel = new CyKeilLX51WarningLevelPropDesc();
			genProps.AddProp(warningLevel);

            Add(genProps.InsensitiveName, genProps);
        }

        protected void AddKeilCmdLinePage()
        {
            CyPropBag cmdLineProps = MakeCmdLinePropBag(m_helpTopic);
            Add(cmdLineProps.InsensitiveName, cmdLineProps);
        }
        #endregion

        #region getArgs methods
        public override IEnumerable<string> GetOptionArgs(CyPrjMgmtProject proj)
        {
            List<string> argsList = new List<string>();

            // The output path is built from platform macros rather than a concrete directory: the
            // OutputDir macro, the path separator, the project short name macro and the .omf
            // extension; it is added in single quotes right after TO.
            string outputFile = CyPlatform.OutputDirMacro + CyPathUtil.PathDirSeperator + CyPlatform.ProjectShortNameMacro + ".omf";

            // The AddLinkFiles options must come before TO, so this first pass collects only
            // properties whose runtime type is exactly CyKeilLX51AddLinkFilesPropDesc;
            // GetOptionsArgs collects the other tool-chain properties, so together the two passes
            // emit each one once.
            foreach (CyPropBag pPropBag in this.Values)
            {
                foreach (CyPropDescriptor pPropDesc in pPropBag.Properties)
                {
                    Type pAddLinkFilesPropDesc = typeof(CyKeilLX51AddLinkFilesPropDesc);
                    //Make sure to get args from CyKeilLX51AddLinkFilesPropDesc first.
                    if (pPropDesc.GetType() == pAddLinkFilesPropDesc)
                    {
                        argsList.AddRange(((CyToolChainPropDesc)pPropDesc).Options(pPropBag));
                    }
                }
            }
            //Have to specifiy "ouput" file for Keil.  
            argsList.Add(" " + "TO");
            argsList.Add("'" + outputFile + "'");

            //Add the arguments from the GUI properties.
            argsList.AddRange(GetOptionsArgs());

            //Keil can only handle one ram page.  
            argsList.AddRange(GetClassLayoutOptions(proj));
            // Only PrivoNo executable projects of a bootloader variation get the OVERLAY argument;
            // other projects end with the class layout options.
            CyPrjMgmtProjectPrivoNoExe privonoProject = proj as CyPrjMgmtProjectPrivoNoExe;
            if (privonoProject != null)
            {
                DralaLixProjectVariation variation = privonoProject.Variation;
                if (variation == DralaLixProjectVariation.Bootloader || variation == DralaLixProjectVariation.MultiAppBootloader)
                {
                    CyBootloaderBuildData data;
                    CyErr err = privonoProject.GetBootloaderData(out data);
                    // If the bootloader data cannot be read the name falls back to CYBTLDR.
                    // Example: a component named Bootloader_1 gives OVERLAY (?PR?MAIN?MAIN !
                    // ?PR?BOOTLOADER_1_START?BOOTLOADER_1).
                    string bootloaderName = err.IsOk ? data.ComponentName.ToUpper() : "CYBTLDR";
                    argsList.Add(String.Format("OVERLAY (?PR?MAIN?MAIN ! ?PR?{0}_START?{0})", bootloaderName));
                }
            }
            return argsList;
        }

        /// <summary>
        /// Same walk as the base version, but it skips properties whose runtime type is exactly
        /// CyKeilLX51AddLinkFilesPropDesc because GetOptionArgs has already placed their options
        /// before TO; IsAssignableFrom also admits types derived from CyToolChainPropDesc.
        /// </summary>
        protected override IEnumerable<string> GetOptionsArgs()
        {
            CyLinkedList<string> returnVal = new CyLinkedList<string>();

            foreach (CyPropBag pPropBag in Values)
            {
                foreach (CyPropDescriptor pPropDesc in pPropBag.Properties)
                {
                    Type propDescValuetype = pPropDesc.GetType();
                    Type pAddLinkFilesPropDesc = typeof(CyKeilLX51AddLinkFilesPropDesc);

                    if (typeof(CyToolChainPropDesc).IsAssignableFrom(propDescValuetype))
                    {
                        CyToolChainPropDesc pToolChainProp = (CyToolChainPropDesc)pPropDesc;
                        //Making sure to not get args from CyKeilLX51AddLinkFilesPropDesc because that
                        //requires some special handling.
                        if (pToolChainProp.GetType() != pAddLinkFilesPropDesc)
                        {
                            foreach (string arg in pToolChainProp.Options(pPropBag))
                            {
                                returnVal.AddLast(arg);
                            }
                        }
                    }
                }
            }

            return returnVal;
        }


        /// <summary>
        /// Returns an empty list for projects that are not PrivoNo executables. XDATA spans from
        /// address 0 to the device's SRAM size minus one, and CODE and CONST both span the flash
        /// range reported by GetStartEndBytes.
        /// </summary>
        static IEnumerable<string> GetClassLayoutOptions(CyPrjMgmtProject proj)
        {
            List<string> returnVal = new List<string>();
            if (proj is CyPrjMgmtProjectPrivoNoExe)
            {
                CyPrjMgmtProjectPrivoNoExe privonoProj = proj as CyPrjMgmtProjectPrivoNoExe;
                ICyDcDevice device = privonoProj.SelectedDevice;
                uint sramSize = device.GetResource(CyDevCatRscs.SramSize).UintValue;
                uint xdataStart = 0x0000;
                // Example: an SRAM size of 8192 gives 0x1FFF and the option
                // CL(XDATA(X:0x0000-X:0x1FFF)).
                uint xdataEnd = sramSize - 1;

                uint flsStart, flsEnd;
                privonoProj.GetStartEndBytes(out flsStart, out flsEnd);

                // The X4 format pads to at least four hex digits; larger addresses print with more
                // digits rather than being cut.
                returnVal.Add(String.Format("CL(XDATA(X:0x{0:X4}-X:0x{1:X4}))", xdataStart, xdataEnd));
                returnVal.Add(String.Format("CL(CODE(C:0x{0:X4}-C:0x{1:X4}))", flsStart, flsEnd));
                returnVal.Add(String.Format("CL(CONST(C:0x{0:X4}-C:0x{1:X4}))", flsStart, flsEnd));
            }
            return returnVal;
        }

        /// <summary>
        /// Replaces any argument beginning with CL(CODE( or CL(CONST( with a range built from
        /// flsStart and flsEnd, keeps every other argument unchanged, and preserves order. The
        /// prefixes must match the text GetClassLayoutOptions produces; if none match, the output
        /// equals the input. Example: flsStart 0x0100 and flsEnd 0x7FFF turn both entries into
        /// C:0x0100-C:0x7FFF ranges.
        /// </summary>
        internal static IEnumerable<string> PatchClassOptions(IEnumerable<string> args, uint flsStart, uint flsEnd)
        {
            List<string> retVal = new List<string>();
            foreach (string arg in args)
            {
                if (arg.StartsWith("CL(CODE("))
                {
                    retVal.Add(String.Format("CL(CODE(C:0x{0:X4}-C:0x{1:X4}))", flsStart, flsEnd));
                    continue;
                }
                else if (arg.StartsWith("CL(CONST("))
                {
                    retVal.Add(String.Format("CL(CONST(C:0x{0:X4}-C:0x{1:X4}))", flsStart, flsEnd));
                    continue;
                }
                //by default:
                retVal.Add(arg);
            }
            return retVal;
        }
        #endregion

        public override string GetTool()
        {
            return "LX51.exe";
        }
    }
}
