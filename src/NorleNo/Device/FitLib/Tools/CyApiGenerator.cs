/*
 * Produces the generated source files for one elaborated design and registers each one as a build
 * item. RunAPIGen drives a fixed sequence: fitter headers of #define constants from the fitter
 * dictionary, a header of disabled sheets, per-instance API files expanded from component
 * templates, the static library list, design-wide component APIs, resource-model files, PDL
 * references, debugger register maps and finally project.h. Every written file is recorded in
 * m_buildItems, which rejects a second API file with the same output name and later supplies
 * project.h with its include list. Template and previous-build files are read once through a cache
 * that keeps each file's detected encoding. Regenerated API files are merged with the file of the
 * same name from the previous build.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.PrivoNo;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Device.FitLib.Models;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;
using Set = NorleNo.Common.ProjMgmt.Library.CySystemComponents.Set;
using NorleNo.Device.FitLib.DesignWideResources;
using NorleNo.Device.FitLib.DesignWideResources.DRC;
using NorleNo.Device.FitLib.DesignWideResources.Systems;
using NorleNo.Common.ProjMgmt.PDL;

namespace NorleNo.Device.FitLib.Tools
{
    /// <summary>
    /// Holds the shared state for one generation run; the constructor is protected, so instances
    /// come only from derived classes, which may override the virtual steps.
    /// </summary>
    public class CyApiGenerator
    {
        protected const bool COPY_PDL_TO_PROJECT = true;
        /// <summary>
        /// Appended to each disabled sheet's identifier in cydisabledsheets.h; a sheet whose
        /// identifier is Main yields the define Main__DISABLED.
        /// </summary>
        private const string DISABLED_SHEET_SUFFIX = "__DISABLED";

        #region Fields

        protected readonly EvreRenOptions m_options;
        protected readonly CyFullDesign m_fullDesign;
        protected readonly CyElabInstBindContext m_bindContext;
        /// <summary>
        /// Keyed by file path; each value pairs the file text with the encoding detected when it
        /// was read. ReadFileContents fills it, so a template shared by many instances is read from
        /// disk once. Failed reads are not stored, so a later call for the same path tries again.
        /// </summary>
        protected readonly Dictionary<string, CyPair<string, Encoding>> m_apiFileCache = new Dictionary<string, CyPair<string, Encoding>>();
        /// <summary>
        /// Fitter defines read by header generation, debug-template expression contexts and
        /// customizer arguments.
        /// </summary>
        protected CyReadonlyCodeGenDict m_fitDict;
        /// <summary>
        /// Keyed by output path. Each generator adds its files here; ProcessTemplateFiles checks it
        /// for name collisions and GenerateProjectHeader turns its .h entries into includes.
        /// </summary>
        protected readonly CyPathDictionary<CyBuildItem> m_buildItems;
        /// <summary>
        /// Filled by AddPdlFiles and read by GenerateProjectHeader, which is why RunAPIGen calls
        /// AddPdlFiles before writing project.h.
        /// </summary>
        protected readonly CyReferencePathDict m_referenceItems;
        protected readonly CyReportFile m_rptFile;
        protected readonly CyStsMsgMgr m_messageManager;
        private readonly IEnumerable<string> m_driversNames;

        #endregion

        #region Constructor

        /// <summary>
        /// Stores the collaborators and creates one instance bind context from the design; that
        /// context serves instance enumeration and customizers, while the debug and design-wide
        /// steps build their own.
        /// </summary>
        protected CyApiGenerator(CyFullDesign fullDesign,
            EvreRenOptions options,
            CyReadonlyCodeGenDict fitDict,
            CyPathDictionary<CyBuildItem> buildItems,
            CyReferencePathDict referenceItem,
            CyReportFile rptFile,
            IEnumerable<string> usedResourceTypes,
            CyStsMsgMgr messageManager)
        {
            m_fullDesign = fullDesign;
            m_bindContext = fullDesign.CreateInstBindContext();
            m_fitDict = fitDict;
            m_buildItems = buildItems;
            m_referenceItems = referenceItem;
            m_rptFile = rptFile;
            m_options = options;
            m_messageManager = messageManager;
            m_driversNames = usedResourceTypes;
        }

        #endregion

        #region Main API Generation Method

        /// <summary>
        /// Derived classes may override this to stop certain files from being generated or change for what fitter options they are generated
        /// </summary>
        /// <param name="additionalElabDeps"></param>
        /// <returns></returns>
        protected virtual CyErr RunAPIGen(out IEnumerable<string> additionalElabDeps)
        {
            // Gives the out parameter a value before any step runs, so an early failure still
            // returns a usable empty list.
            additionalElabDeps = new string[0];
            CyErr err;

            // Driver-style devices other than FM get the split headers. Here evreren.h includes
            // the GPIO and interrupt headers instead of repeating their defines.
            if (CyDcUtils.UsesDriverStyleApis(m_options.SelectedDevice) && !CyDcUtils.IsFM(m_options.SelectedDevice))
            {
                string[] gpioHeaderIncludes = new String[]
                {
                    "evreren_gpio.h",
                    "evreren_sysint.h"
                };

                // GenerateAllBlockConstants maps each instance to a Set through
                // CySystemComponents.TryGetSystemComponentType; these two single-entry sets select
                // the pin and interrupt instances.
                CySet<Set> gpioHeaderSets = new CySet<Set> {Set.PIN_PDL};
                CySet<Set> sysintHeaderSets = new CySet<Set> {Set.ISR_PDL};

                //This set of defines was causing issues with some chips that wanted to include evreren.h but did not
                //include lantania.h. We no longer need the defines in this file, when I last checked it had the same define
                //values as the other two files, so there is no need to regenerate them here.
                CySet<Set> wantedHeaderSets = new CySet<Set>();
                // The union of both sets becomes the black list for evreren.h, so neither kind of
                // instance gets a block there.
                wantedHeaderSets.AddRange(gpioHeaderSets);
                wantedHeaderSets.AddRange(sysintHeaderSets);

                // The GPIO and interrupt sets are passed as the black list. evreren.h therefore
                // leaves out those blocks, which the two headers below carry through their white
                // lists.
                if ((err = GenerateFitterHeader("evreren.h", CyIncludeFileType.C_SOURCE, gpioHeaderIncludes, string.Empty, null, wantedHeaderSets)).IsNotOk)
                    return err;

                // The split headers take a white list only, so they hold just the blocks of their
                // own set, with no Miscellaneous section, and both are registered under the parent
                // "Pins and Interrupts".
                if ((err = GenerateFitterHeader("evreren_gpio.h", CyIncludeFileType.C_SOURCE, new string[0], "Pins and Interrupts", gpioHeaderSets, null)).IsNotOk)
                    return err;

                if ((err = GenerateFitterHeader("evreren_sysint.h", CyIncludeFileType.C_SOURCE, new string[0], "Pins and Interrupts", sysintHeaderSets, null)).IsNotOk)
                    return err;
            }
            else if ((err = GenerateFitterHeader("evreren.h", CyIncludeFileType.C_SOURCE)).IsNotOk)
                return err;

            // Runs for every device; the header lists sheets of the elaborated root schematic and
            // its children that are marked disabled.
            if ((err = GenerateDisabledHeader("cydisabledsheets.h", CyIncludeFileType.C_SOURCE, m_fullDesign.ElabRoot)).IsNotOk)
                return err;

            // Also collects, through customizers, extra files the elaboration depends on; these
            // reach the caller only when this step succeeds.
            if ((err = GenerateInstanceAPIs(out additionalElabDeps)).IsNotOk)
                return err;

            // Writes the per-component static library list into the fitter data file, after
            // running each component's library customizer.
            if ((err = GenerateInstanceLibComponentList()).IsNotOk)
                return err;

            if ((err = GenerateDesignWideCompsAPIs()).IsNotOk)
                return err;

            if ((err = GenerateDwrFiles()).IsNotOk)
                return err;

            // Must run before GenerateProjectHeader, because it fills m_referenceItems with the
            // PDL headers that project.h includes.
            if ((err = AddPdlFiles()).IsNotOk)
                return err;

            if ((err = GenerateDebugInfo()).IsNotOk)
                return err;

            // Runs last because project.h includes every header registered by the earlier steps;
            // each earlier step returns on its first failure, so later files are then not written.
            err = GenerateProjectHeader();

            return err;
        }

        #endregion

        #region Template and File Operation Methods

        /// <summary>
        /// Returns 0 on success and 1 on failure. When a file of the same name exists from the
        /// previous build, its text and encoding are read, the encoding replaces the template's,
        /// and the template is merged with it. With a macro dictionary the template is expanded
        /// during the merge; without one it is only merged.
        /// </summary>
        private int ProcessTemplateContents(string tplContent,
            string prvFileName,
            string dstFileName,
            Encoding encoding,
            CyCommentStyle commentStyle,
            IDictionary<string, string> parms,
            ICyExprContext ctx)
        {
            CyErr err;

            string prvContent = null;
            if (CyFile.Exists(prvFileName, out err))
            {
                var result = ReadFileContents(prvFileName);
                // An unreadable previous file has already been reported by ReadFileContents; the
                // destination is then not written at all.
                if (result == null)
                    return 1;
                prvContent = result.First;
                encoding = result.Second;
            }

            try
            {
                // The false argument truncates any existing destination instead of appending to
                // it.
                using (StreamWriter dst = new StreamWriter(dstFileName, false, encoding))
                {
                    if (null != parms)
                        CyTemplate.ExpandAndMerge(tplContent, prvContent, dst, commentStyle, new CyDictionary<string, string>(parms), ctx);
                    else
                        CyTemplate.Merge(tplContent, prvContent, dst, commentStyle);
                }
            }
            catch (Exception ex)
            {
                // Open and write failures are reported with the file name and exception text
                // rather than thrown.
                bse.UnableToOpenFileForWrite(m_messageManager, dstFileName, ex.Message);
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Returns the cached text and encoding for a path, reading the file on first use. Returns
        /// null when the file cannot be opened or read, after reporting the failure.
        /// </summary>
        private CyPair<string, Encoding> ReadFileContents(string fileName)
        {
            string prvContent;
            Encoding encoding;

            CyPair<string, Encoding> result = null;
            if (!m_apiFileCache.TryGetValue(fileName, out result))
            {
                try
                {
                    using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        //Read the whole file to try to find the encoding
                        encoding = CyFile.GetEncoding(stream);
                        // Encoding detection consumes the stream, so it is rewound before the text
                        // is read with that encoding.
                        stream.Seek(0, SeekOrigin.Begin);
                        using (StreamReader prvReader = new StreamReader(stream, encoding))
                        {
                            prvContent = prvReader.ReadToEnd();
                            m_apiFileCache[fileName] = result = new CyPair<string, Encoding>(prvContent, encoding);
                        }
                    }
                }
                catch (Exception exc)
                {
                    bse.UnableToOpenFileForRead(m_messageManager, fileName, exc.Message);
                }
            }

            return result;
        }

        #endregion

        #region CYP3 Debug Generation Methods

        /// <summary>
        /// Builds a register-map tree that mirrors the schematic hierarchy, writes it as
        /// &lt;project display name&gt;.cycdx in the working directory, and writes or removes the
        /// SVD file. Each instance contributes the block parsed from its COMPONENT_DEBUG file, or
        /// an empty placeholder. Design-wide components are added as direct children of the root.
        /// </summary>
        private CyErr GenerateDebugInfo()
        {
            CyErr err = CyErr.Ok;

            //First, we need to create the short-to-long map before doing the long-to-short map
            CyP3ShortNameMapGenerator shortNameVisitor = new CyP3ShortNameMapGenerator();
            // Maps short define addresses of the device register map to their elements; the name
            // converter in GetInstDebugInfo looks here before falling back to full define
            // addresses.
            shortNameVisitor.Generate(m_options.SelectedDevice.RegisterMap);

            CyBlockRegMap regMap = new CyBlockRegMap();

            //As for filtering things like power settings, we're not going to do 
            //that. Right now the CYP3 info isn't used for anything that requires
            //filtering, and the EDITOR support for this info will be able to filter
            //out things that aren't needed anyway.
            Queue<CyPair<CySchematic, ICyBlockContainer>> schematics = new Queue<CyPair<CySchematic, ICyBlockContainer>>();
            // Breadth-first walk: each queue entry pairs a schematic with the block that receives
            // its instances, and a child schematic is queued with the block made for its parent
            // instance, so nesting in the output follows the design.
            schematics.Enqueue(new CyPair<CySchematic, ICyBlockContainer>(m_fullDesign.ElabRoot, regMap));
            // Gives debug templates IsDefined and ValueOfDefine lookups against the fitter
            // dictionary.
            CyPoundDefineExprCtx ctx = new CyPoundDefineExprCtx(m_fitDict);

            while (schematics.Count > 0)
            {
                CyPair<CySchematic, ICyBlockContainer> pair = schematics.Dequeue();
                
                CySchematic schematic = pair.First;
                ICyBlockContainer container = pair.Second;
                
                foreach (CyInst inst in schematic.Insts)
                {
                    CyBlockInst instBlock = GetInstDebugInfo(inst, container.FullName, shortNameVisitor, ctx);
                    container.AddSubBlock(instBlock);

                    if (inst.ChildSchematic != null)
                        schematics.Enqueue(new CyPair<CySchematic, ICyBlockContainer>(inst.ChildSchematic, instBlock));
                }
            }

            //We also need to add in data for the DW components
            if ((m_options.TopProject != null) && (m_options.TopProject.DWRMgr != null))
            {
                // Design-wide components are not schematic instances, so they are handled here
                // separately.
                IDralaZaModel model = m_options.TopProject.DWRMgr.GetResourceModel<IDralaZaModel>(NorleNo.Common.Db.DeviceDb.Catalog.CyResourceType.Component);
                if (model != null)
                {
                    ISet<CyCompName> componentNames = CyBGElaborator.GetInstCompNamesInDesign(m_fullDesign);
                    CyElabInstBindContext context = new CyElabInstBindContext(m_options.TopProject);

                    foreach (var validComp in model.GetSelectedValidComponents(componentNames))
                    {
                        CyErr instErr;
                        // A temporary instance is created with an empty parameter override
                        // dictionary so the debug template can be expanded with parameter values;
                        // a component whose instance cannot be created is skipped without a
                        // message.
                        CyInst compInst = CyInst.CreateInst(validComp.ComponentName, context, new Dictionary<string, string>(), out instErr);
                        if (instErr.IsOk)
                        {
                            // The block name comes from the model's design-wide instance name, and
                            // the block is attached directly under the root map.
                            CyBlockInst instBlock = GetInstDebugInfo(validComp, compInst.Params, model.GetDwCompInstName(validComp), regMap.FullName, shortNameVisitor, ctx);
                            regMap.AddSubBlock(instBlock);
                        }
                    }
                }
            }

            string cycdx = m_options.TopProject.DisplayName + ".cycdx";

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // UTF8Encoding(false) writes no byte order mark.
            settings.Encoding = new UTF8Encoding(false);

            using (XmlWriter writer = XmlWriter.Create(cycdx, settings))
                regMap.GenerateXML(writer);

            List<CyInst> insts = new List<CyInst>(m_fullDesign.FindAllElabInsts());

            CyLibrary lib = m_options.TopProject.Library;
            // Only elaborated schematic instances are checked; an SVD file is written if at least
            // one of their components has a COMPONENT_DEBUG representation.
            bool hasSVDRepresentation = insts.Exists(inst =>
                                                     {
                                                         CyComponentMaster compMaster =  lib.GetComponentMaster(inst.ComponentName, m_options.Selector);
                                                         return compMaster.HasRepresentation(CyComponentRepTypeEnums.COMPONENT_DEBUG);
                                                     });

            string svdDevicedbPath = m_options.TopProject.GetSvdFileName();
            if (hasSVDRepresentation)
            {
                using (XmlWriter writer = XmlWriter.Create(svdDevicedbPath, settings))
                {
                    regMap.GenerateSVD(writer, m_options.SelectedDevice.PartNumber, m_options.SelectedDevice.MarketingSeries.Name);
                }
            }
            else if (File.Exists(svdDevicedbPath))
            {
                // A leftover SVD from an earlier build is deleted when no instance provides debug
                // data; a failed delete is reported and returned, although the .cycdx has already
                // been written.
                err = CyFile.Delete(svdDevicedbPath);
                if (err.IsNotOk)
                    fit.FileDeleteFailed(m_messageManager, svdDevicedbPath, err.Message);
            }

            return err;
        }

        /// <summary>
        /// Uses the instance's component name, parameters and user-given name.
        /// </summary>
        private CyBlockInst GetInstDebugInfo(CyInst inst, string baseInstName, CyP3ShortNameMapGenerator shortNameMap, CyPoundDefineExprCtx ctx)
        {
            return GetInstDebugInfo(new CyCompName(inst.ComponentName), inst.Params, inst.GetUserGivenName(), baseInstName, shortNameMap, ctx);
        }

        /// <summary>
        /// Expands the component's debug file with the instance parameters (keys compared
        /// case-insensitively) and the expression context, parses it into a block map using the
        /// fitter defines plus register alias macros, and flattens the resulting block. A missing
        /// file, a parse error or an invisible block all lead to an empty placeholder named
        /// instName, so the hierarchy still has a node under which child instances can be attached.
        /// </summary>
        private CyBlockInst GetInstDebugInfo(CyCompName compName, IEnumerable<CyParam> instParams, string instName, string baseInstName, CyP3ShortNameMapGenerator shortNameMap, CyPoundDefineExprCtx ctx)
        {
            CyErr err;
            CyBlockInst singleValidBlock = null;
            CyComponentMaster compMaster = m_options.TopProject.Library.GetComponentMaster(compName, m_options.Selector);
            string file = compMaster.GetFileName(CyComponentRepTypeEnums.COMPONENT_DEBUG);
            if (File.Exists(file))
            {
                try
                {
                    CyDictionary<string, string> instanceDic = new CyDictionary<string, string>(new CyTemplateAPIDict(instParams), CyStringComparer.OrdinalIgnoreCase);
                    using (StreamReader reader = new StreamReader(file))
                    {
                        string expandedFileContents = CyTemplate.ExpandString(reader.ReadToEnd(), instanceDic, ctx);
                        
                        CyBlockRegMap regMap = m_options.SelectedDevice.RegisterMap;

                        // Resolves a register name from the debug file: first as a short define
                        // address, then as a full define address in the device register map; null
                        // if neither matches.
                        Converter<String, CyBlockElement> nameConverter = delegate(string name)
                        {
                            CyBlockElement blockElement = shortNameMap.Lookup(name);
                            if (blockElement != null)
                                return blockElement;
                            else
                                return regMap.GetElementByDefineAddress(name);
                        };

                        Dictionary<string, string> compatabilityMacros = CreateCompatabilityMacros(m_options.SelectedDevice);
                        // Combines the fitter dictionary with the alias macros so debug files can
                        // refer to registers by either name.
                        CyReadonlyCodeGenDict realFitDict = new CyReadonlyCodeGenDict(m_fitDict, compatabilityMacros);

                        CyBlockRegMap tempCodeBlocks = CyComponentDebugRegMap.Parse(new StringReader(expandedFileContents), realFitDict, nameConverter, out err);
                        if (err.IsOk)
                        {
                            // Only one block is expected; if several are parsed, the last one is
                            // kept.
                            foreach (CyBlockInst block in tempCodeBlocks.Blocks)
                            {
                                //Each DWR component is supposed to stand on its own rather than
                                //being a sub-block of a bogus parent component. So we're going to
                                //strip it down here. 
                                singleValidBlock = StripDownBlock(block, file, instName); //There should only be 1 block here
                            }
                        }
                        else
                        {
                            string errMsg = err.Message;
                            // When the error merely repeats the message of its wrapped exception,
                            // the innermost exception's message is shown instead, as it is usually
                            // the more specific one.
                            if (err.HasWrappedException && err.WrappedException.Message == err.Message)
                            {
                                Exception lowException = err.WrappedException;
                                while (lowException.InnerException != null)
                                    lowException = lowException.InnerException;
                                errMsg = lowException.Message;
                            }
                            DisplayDebugInfoParsingError(instName, file, errMsg);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Thrown exceptions are unwrapped the same way, so the user sees the innermost
                    // message.
                    while (e.InnerException != null)
                        e = e.InnerException;
                    DisplayDebugInfoParsingError(instName, file, e.Message);
                }
            }
            
            if (singleValidBlock == null)
            {
                // Placeholder with no elements, address 0 and size 0, visible and not hidden,
                // matching the flag order used in StripDownBlock.
                singleValidBlock = new CyBlockInst(baseInstName, instName, instName, new CyDictionary<string, CyBlockElement>(), string.Empty, 0, 0, true, false, false, true);
            }

            return singleValidBlock;
        }

        private void DisplayDebugInfoParsingError(string instName, string file, string errMsg)
        {
            // Parser abort messages may carry a one-based location in the file; when one is found
            // it is converted to zero-based and reported with line and column, otherwise the
            // message is reported without a position.
            CyFileLocation1 parsedFileLoc = CyXmlParser.TryParseFileLocFromAbortParserMsg(file, errMsg);
            if (parsedFileLoc != null)
            {
                CyFileLocation0 loc = parsedFileLoc.ConvertToBase0();
                fit.ErrorParsingDebugInfo(m_messageManager, file, loc.Line, loc.Column, instName, errMsg);
            }
            else
                fit.ErrorParsingDebugInfoNoLineInfo(m_messageManager, file, instName, errMsg);
            
        }

        /// <summary>
        /// Loads the device's register alias file, if it names one, and maps each alias name to its
        /// string value. No file, a failed load or aliases with no string value give no entries, so
        /// the result can be empty; a repeated name keeps its last value.
        /// </summary>
        private static Dictionary<string, string> CreateCompatabilityMacros(ICyDcDevice device)
        {
            Dictionary<string, string> macroToName = new Dictionary<string, string>();
            List<CyHeaderDefine> aliases = new List<CyHeaderDefine>();
            string aliasFileName = device.DeviceParams.RegisterAliasFile;
            if (!String.IsNullOrEmpty(aliasFileName))
            {
                CyErr err = CyBlockRegMap.LoadRegisterAliases(aliasFileName, aliases);
                if (err.IsOk)
                {
                    foreach (CyHeaderDefine define in aliases)
                    {
                        if (define.StringValue != null)
                        {
                            macroToName[define.Name] = define.StringValue;
                        }
                    }
                }
            }
            return macroToName;
        }

        /// <summary>
        /// Returns null for an invisible block, which drops it with everything inside. Element
        /// names containing a space are reported and dropped. Sub-blocks are stripped recursively
        /// and then flattened: their registers and memories become direct elements named
        /// subblock_element, and any other element kinds in them are dropped. For a block A holding
        /// sub-block B holding register R, B is first flattened into B with register R... then A
        /// receives B_R; one level deeper, register R in C in B yields B_C_R in A.
        /// </summary>
        private CyBlockInst StripDownBlock(CyBlockInst block, string file, string instName)
        {
            CyBlockInst newInst = null;
            if (block.Visible)
            {
                CyBlockInst newSubInst;
                CyBlockElement newRegBlock = null;
                CyDictionary<string, CyBlockElement> newElements = new CyDictionary<string, CyBlockElement>();

                foreach (CyBlockElement element in block.Elements)
                {
                    if(element.Name.Contains(" ")) //This is a property that was generated and is not valid
                    {
                        string message = string.Format(NorleNo.Device.FitLib.ralrilor.InvalidName, element.Name);
                        DisplayDebugInfoParsingError(instName, file, message);
                    }
                    else
                    {
                        // Sub-blocks are not kept as nested blocks; only their registers and
                        // memories survive, renamed under this block.
                        if(element is CyBlockInst)
                        {
                            newSubInst = (CyBlockInst)element;
                            // Recursing first means the sub-block's own sub-blocks are already
                            // flattened into it before its elements are copied up.
                            newSubInst = StripDownBlock(newSubInst, file, instName);
                            if (newSubInst != null)
                            {
                                newRegBlock = null;
                                foreach (CyBlockElement subElement in newSubInst.Elements)
                                {
                                    newRegBlock = null;
                                    if (subElement.Name.Contains(" ")) //This is a property that was generated and is not valid
                                    {
                                        string message = string.Format(NorleNo.Device.FitLib.ralrilor.InvalidName, subElement.Name);
                                        DisplayDebugInfoParsingError(instName, file, message);
                                    }
                                    else if (subElement is CyRegister)
                                    {
                                        CyRegister reg = (CyRegister)subElement;
                                        CyDictionary<string, CyRegField> fields = new CyDictionary<string, CyRegField>();
                                        foreach (CyRegField field in reg.Fields)
                                        {
                                            fields.Add(field.Name, field);
                                        }

                                        // The register's fields are copied into a new dictionary,
                                        // and the register is rebuilt with this block's name as
                                        // its parent and a prefixed name, keeping address, width,
                                        // description and hidden flag.
                                        newRegBlock = new CyRegister(block.Name, newSubInst.Name + '_' + reg.Name, reg.Address, reg.BitWidth, fields, reg.Desc, reg.Hidden);
                                    }
                                    else if(subElement is CyMemory)
                                    {
                                        CyMemory mem = (CyMemory)subElement;
                                        newRegBlock = new CyMemory(block.Name, newSubInst.Name + '_' + mem.Name, mem.Address, mem.Size, mem.BitWidth, mem.Desc, mem.Hidden);
                                    }
                                    
                                    if (newRegBlock != null)
                                        newElements.Add(newRegBlock.Name, newRegBlock);
                                }
                            }
                        }
                        else
                        {
                            // Registers, memories and other non-block elements directly in this
                            // block are kept unchanged.
                            newElements.Add(element.Name, element);
                        }
                    }
                }
                // The base name is FullName with Name cut off its end, so the new block sits at
                // the same place in the hierarchy as the original.
                newInst = new CyBlockInst(block.FullName.Substring(0, block.FullName.Length - block.Name.Length), block.Name, block.UnnumberedName, newElements, block.Desc, block.Address, block.Size, block.Visible, block.Hidden, block.UniqueNameSpace, block.GenerateName);
            }
            return newInst;
        }

        #endregion

        #region Generate Documents

        #region Disabled Headers

        /// <summary>
        /// Writes one define per disabled sheet inside an include guard, then reports once, as a
        /// single message, every sheet whose identifier differs from its name. The file is
        /// registered as a header with an empty parent before it is written.
        /// </summary>
        private CyErr GenerateDisabledHeader(string fileName, CyIncludeFileType type, CySchematic schem)
        {
            HashSet<string> defaultedSet = new HashSet<string>();
            List<string> listOfMods = new List<string>();
            CyBuildItem item;

            try
            {
                // Registration happens before the file is opened, so the entry stays in
                // m_buildItems even if writing fails.
                item = new CyBuildItem(CyBuildType.HEADER, string.Empty, false);
                m_buildItems.Add(fileName, item);

                using (StreamWriter file = new StreamWriter(fileName))
                {
                    string guardIdentName = GenIdentNameFromPath(fileName);
                    GenerateHeaderGuardStart(file, guardIdentName, type);

                    file.WriteLine("");
                    // Walks the sheets of the given schematic through
                    // CyHdlGenerator.SheetEnumerator; only disabled ones produce output.
                    foreach (CySheet sheet in CyHdlGenerator.SheetEnumerator(schem))
                    {
                        if (sheet.Disabled)
                        {
                            string dfltName = sheet.Name;

                            //Take the instance name number and append it to the name for uniqueness
                            CySchematic csch = sheet.SheetMgr.Model as CySchematic;
                            // A sheet inside a child schematic gets its parent instance's
                            // hierarchical name and "__" prefixed, so equal sheet names in
                            // different instances do not collide.
                            if (csch!=null && csch.ParentInst!=null)
                            {
                                string iname = csch.ParentInst.HierName;
                                dfltName = iname + "__" + dfltName;
                            }

                            string sheetName = CyBasic.MakeStringValidCCppIdentifier(dfltName);

                            // If the identifier is already taken, "__1", "__2" and so on are tried
                            // until one is free; a second sheet named Main is first tried as
                            // Main__1.
                            for (int ctr = 1; defaultedSet.Contains(sheetName); ++ctr)
                            {
                                sheetName = CyBasic.MakeStringValidCCppIdentifier(dfltName + "__" + ctr); // Get unique name
                            }

                            // Records names that were changed either by identifier conversion or
                            // by the uniqueness suffix, for the single report after the file is
                            // written.
                            if (sheetName != dfltName)
                            {
                                listOfMods.Add(dfltName);
                            }

                            defaultedSet.Add(sheetName);
                            // The define's value keeps the unconverted name in a comment so the
                            // output can be traced back to the sheet.
                            GenerateHeaderDefine(file, sheetName + DISABLED_SHEET_SUFFIX, "1u /* " + dfltName + " */", type);
                        }
                    }

                {
                    GenerateHeaderIncludeGuardEnd(file, guardIdentName, type);
                }
            }
            }
            catch (Exception exc)
            {
                bse.UnableToOpenFileForWrite(m_messageManager, fileName, exc.Message);
                return new CyErr(exc);
            }

            // The report happens only after the file was written successfully.
            if (listOfMods.Count > 0)
            {
                fit.DisabledSheetNameConversionsPerformed(m_messageManager, string.Join(", ", listOfMods));
            }
            
            return CyErr.Ok;
        }
               
        #endregion

        #region Interacive Library Customization

        /// <summary>
        /// For each instance whose component has a LIBRARY representation, runs its library
        /// customizer, rewrites every resulting name to an absolute path and merges the lists per
        /// component name. The merged map is written to the fitter data file even when empty. The
        /// first failure stops the loop, is written to the report file and is returned.
        /// </summary>
        private CyErr GenerateInstanceLibComponentList()
        {
            List<CyInst> instWithLibs = GetInstsWithLibs();   
            CyDictionary<string, CyVector<CyPair<string, CyBuildType>>> allLibsForInstance = new CyDictionary<string, CyVector<CyPair<string, CyBuildType>>>();
            CyErr err = CyErr.Ok;

            foreach (CyInst inst in instWithLibs)
            {
                // Stops before the next instance once a customizer call has failed.
                if (err.IsNotOk)
                    break;

                string compName = inst.ComponentName;
                CyComponentMaster master = m_options.TopProject.Library.GetComponentMaster(compName, m_bindContext.ComponentSelector);
                CyVector<CyPair<string, CyBuildType>> libCollection = new CyVector<CyPair<string, CyBuildType>>(master.GetLibraryFileNames());
                if (libCollection.Count > 0)
                {
                    //The library file paths are not absolute in the symbol, so get the path from the one library we have.
                    string cmpLibDir = Path.GetDirectoryName(libCollection[0].First);

                    // The customizer may remove, rename or add library names; the result replaces
                    // the component's list.
                    CyRsltOrErr<CyVector<CyPair<string, CyBuildType>>> customResult = RunLibraryCustomizer(inst, libCollection);

                    if (customResult.IsNotOk)
                    {
                        err = customResult.Error;
                        break;
                    }
                    else
                    {
                        CyVector<CyPair<string, CyBuildType>> tempList = customResult.Value;
                        
                        //Write the absolute path to each library file, so when we copy the libraries during the build we
                        //can find the files
                        tempList.ForEach(delegate(CyPair<string, CyBuildType> libPair)
                                             {
                                                 // The entry is rewritten in place; Path.GetFileName
                                                 // drops any directory the customizer gave, so every
                                                 // library is placed in the directory of the
                                                 // component's first library. With a first library
                                                 // lib/a.a and a customizer result b.a, the entry
                                                 // becomes lib/b.a.
                                                 libPair.First = Path.Combine(cmpLibDir, Path.GetFileName(libPair.First));
                                             });

                        if (tempList.Count > 0)
                        {
                            // Several instances of one component merge into one list; a path
                            // already present is not added again, and the first-seen order is
                            // kept. customResult.Value is the same list rewritten above, so paths
                            // are already absolute here.
                            if (allLibsForInstance.ContainsKey(compName))
                            {
                                CyVector<CyPair<string, CyBuildType>> oldCollection = allLibsForInstance[compName];
                                CyVector<CyPair<string, CyBuildType>> itemCollection = customResult.Value;
                                foreach (CyPair<string, CyBuildType> newItemPair in itemCollection)
                                {
                                    string libName = newItemPair.First;
                                    if (!oldCollection.Exists(item => item.First == libName))
                                        oldCollection.Add(newItemPair);
                                }
                                allLibsForInstance.AddOrReplace(compName, oldCollection);
                            }
                            else
                            {
                                allLibsForInstance.Add(compName, customResult.Value);
                            }
                        }
                        
                    }
                }
            }

            // The list is written only when every instance succeeded.
            if (err.IsOk)
                err = CyFitFile.WriteStaticLibraries(m_options.FitterDataFile, allLibsForInstance);

            if (err.IsNotOk)
                m_rptFile.ReportFileStream.WriteLine(err.Message);

            return err;
        }

        /// <summary>
        /// Enumerates elaborated instances with the run's bind context and keeps those whose
        /// component master has a LIBRARY representation.
        /// </summary>
        private List<CyInst> GetInstsWithLibs()
        {
            List<CyInst> instWithLibs = new List<CyInst>();
            foreach (CyInst inst in CyHdlGenerator.InstEnumerator(m_fullDesign.ElabRoot, m_bindContext))
            {
                string compName = inst.ComponentName;
                CyComponentMaster master = m_options.TopProject.Library.GetComponentMaster(compName, m_bindContext.ComponentSelector);
                if (master.HasRepresentation(CyComponentRepTypeEnums.LIBRARY))
                    instWithLibs.Add(inst);
            }
            return instWithLibs;
        }

        /// <summary>
        /// If the component has a customizer that supports ICyLibraryCustomizer_v1 then we run all the
        /// given libraries through the customizer to allow it to remove and rename existing libraries,
        /// or add new libraries.
        /// </summary>
        /// <param name="inst"></param>
        /// <param name="selectedLibs"></param>
        /// <returns></returns>
        private CyRsltOrErr<CyVector<CyPair<string, CyBuildType>>> RunLibraryCustomizer(CyInst inst, CyVector<CyPair<string, CyBuildType>> selectedLibs)
        {
            // The default result wraps the unchanged input; it is replaced by the customized list,
            // or by the provider lookup error.
            CyRsltOrErr<CyVector<CyPair<string, CyBuildType>>> result = new CyRsltOrErr<CyVector<CyPair<string,CyBuildType>>>(selectedLibs);

            CyRsltOrErr<CyInstCustomizerProvider> provCall = GetInstCustProvider(inst);
            if (provCall.IsOk)
            {
                CyInstCustomizerProvider provider = provCall.Value;
                selectedLibs = DoLibraryCustomization(inst, provider, selectedLibs);
                result = new CyRsltOrErr<CyVector<CyPair<string, CyBuildType>>>(selectedLibs);
            }
            else
            {
                result = new CyRsltOrErr<CyVector<CyPair<string, CyBuildType>>>(provCall.Error);
            }

            return result;
        }

        //If the instance has a customizer then we verify that it supports ICyLibraryCustomize_v1
        //Then we run the customizer and transform the results back into a list of CyBuildType pairs
        private CyVector<CyPair<string, CyBuildType>> DoLibraryCustomization(CyInst inst, 
                                                                             CyInstCustomizerProvider custProvider,
                                                                             CyVector<CyPair<string, CyBuildType>> originalLibPairList)
        {
            // Without a customizer, or without the library interface, the original list is
            // returned unchanged.
            CyVector<CyPair<string, CyBuildType>> ret = originalLibPairList;
            if (custProvider.HasCustomizer)
            {
                // The instance manager is disposed after the call, so the query interface handed
                // to the customizer is only valid during CustomizeLibraryList.
                using (CyInstMgr mgr = new CyInstMgr(inst, m_bindContext))
                {
                    ICyLibraryCustomize_v1 libraryIntf = custProvider.GetLibraryCustomize_v1();
                    if (libraryIntf != null)
                    {
                        List<KeyValuePair<string, CyCustBuildTypeEnum>> fileToArtifactTypeList = new List<KeyValuePair<string, CyCustBuildTypeEnum>>();
                        foreach (CyPair<string, CyBuildType> libPair in originalLibPairList)
                        {
                            string fullLibName = libPair.First;
                            CyBuildType buildType = libPair.Second;
                            CyCustBuildTypeEnum custBuildType = CyBuildType.GetCustBuildTypeFromType(buildType);
                            // The customizer sees file names only, without directories, each
                            // paired with its build type converted to the customizer enum.
                            fileToArtifactTypeList.Add(new KeyValuePair<string, CyCustBuildTypeEnum>(Path.GetFileName(fullLibName), custBuildType));
                        }

                        IEnumerable<KeyValuePair<string, CyCustBuildTypeEnum>> libResult = libraryIntf.CustomizeLibraryList(new CyLibraryCustomizeArgs(mgr.GetInstQueryV1()), fileToArtifactTypeList);

                        // Once the interface exists, its output fully replaces the input; any
                        // library it leaves out is removed.
                        ret = new CyVector<CyPair<string, CyBuildType>>();
                        foreach (KeyValuePair<string, CyCustBuildTypeEnum> resultPair in libResult)
                        {
                            string resLibName = resultPair.Key;
                            CyCustBuildTypeEnum resBuildType = resultPair.Value;
                            // Build types are converted back by parsing the enum's name; an entry
                            // whose name does not parse is written to the report and dropped.
                            var tempTypeResult = CyBuildType.Parse(resBuildType.ToString());
                            if (tempTypeResult.IsOk)
                            {
                                ret.Add(new CyPair<string, CyBuildType>(resLibName, tempTypeResult.Value));
                            }
                            else
                            {
                                m_rptFile.ReportFileStream.Write("UKNOWN ERROR: Could not get a build type for a library: '{0}'", tempTypeResult.Error.Message);
                            }
                        }
                    }
                }
            }

            return ret;
        }

        protected CyRsltOrErr<CyInstCustomizerProvider> GetInstCustProvider(CyInst inst)
        {
            CyInstCustomizerProvider customizerProvider = new CyInstCustomizerProvider();
            // An instance without a host gets a default provider and no error.
            CyErr err = inst.Host != null ? inst.GetCustomizerProvider(m_bindContext, out customizerProvider) : CyErr.Ok;
            
            if (!err.IsOk)
            {
                return new CyRsltOrErr<CyInstCustomizerProvider>(err);
            }
            return new CyRsltOrErr<CyInstCustomizerProvider>(customizerProvider);
        }

        #endregion

        #region Per Instance API Generation

        /// <summary>
        /// Generates API files for each elaborated instance unless its CY_SUPPRESS_API_GEN
        /// parameter is true. The first failing instance stops the run and its error is returned.
        /// Extra dependencies reported by customizers are gathered in a set, so a path shared by
        /// several instances is listed once.
        /// </summary>
        private CyErr GenerateInstanceAPIs(out IEnumerable<string> additionalElabDeps)
        {
            additionalElabDeps = new string[0];
            HashSet<string> additionalDependencySet = new HashSet<string>();
            
            foreach (CyInst subInst in CyHdlGenerator.InstEnumerator(m_fullDesign.ElabRoot, m_bindContext))
            {
                bool apiGenEnabled = IsAPIGenEnabled(subInst);
                if (!apiGenEnabled)
                    continue;

                CyErr err = GenerateInstanceAPI(subInst, additionalDependencySet);
                if (err.IsNotOk)
                    return err;
            }

            additionalElabDeps = additionalDependencySet;

            return CyErr.Ok;
        }

        private static bool IsAPIGenEnabled(CyInst inst)
        {
            bool apiGenEnabled = true;
            // A missing parameter leaves API generation enabled; only a value that reads as true
            // suppresses it.
            CyParam isAPIGenEnabledParm = inst.ActiveParams["CY_SUPPRESS_API_GEN"];
            if (isAPIGenEnabledParm != null)
            {
                apiGenEnabled = !isAPIGenEnabledParm.Value.GetValueAsBool();
            }
            return apiGenEnabled;
        }

        private CyErr GenerateInstanceAPI(CyInst inst, HashSet<string> additionalElabDeps)
        {
            CyTemplateAPIDict buildTypeDict = new CyTemplateAPIDict(inst.Params);

            CyInstCustomizerProvider customizerProvider = new CyInstCustomizerProvider();
            // A provider lookup failure is written to the report file and returned; the instance's
            // files are then not generated.
            CyErr err = inst.Host != null ? inst.GetCustomizerProvider(m_bindContext, out customizerProvider) : CyErr.Ok;

            if (err.IsNotOk)
            {
                m_rptFile.ReportFileStream.WriteLine(err.Message);
            }
            else
            {
                // The file names use the INSTANCE_NAME parameter, and false for isBootComponent
                // makes them carry the instance name and API prefix.
                err = GenerateInstanceAPI(inst.ComponentName, inst.GetParamValue<string>("INSTANCE_NAME").Value, inst.SharedMaster, buildTypeDict, customizerProvider, inst, false, additionalElabDeps);
            }

            return err;
        }


        /// <summary>
        /// Lists the component's API templates with their macro dictionaries, lets the customizer
        /// rewrite that list when there is one, records the customizer's extra dependencies, and
        /// expands and writes every template. An error from listing or customizing is returned
        /// before any file is written.
        /// </summary>
        private CyErr GenerateInstanceAPI(
            string blockName, 
            string instName, 
            CySymbol master, 
            CyTemplateAPIDict buildTypeDict,
            CyInstCustomizerProvider custProvider,
            CyInst apiCustomizerInst,
            bool isBootComponent,
            HashSet<string> additionalElabDeps)
        {
            CyLibrary library = m_options.TopProject.Library;
            CyComponentMaster blk = library.GetComponentMaster(blockName, m_options.Selector);
            var apiListResult = GetAPIList(blockName, instName, master, buildTypeDict, isBootComponent, blk);
            if (apiListResult.IsNotOk)
            {
                return apiListResult.Error;
            }
            List<CyAPICustomizer> apis = new List<CyAPICustomizer>(apiListResult.Value);

            if (custProvider.HasCustomizer)
            {
                apiListResult = DoAPICustomization(blockName, custProvider, apiCustomizerInst, apis);
                if (apiListResult.IsNotOk)
                {
                    return apiListResult.Error;
                }

                apis = new List<CyAPICustomizer>(apiListResult.Value);

                //Store the dependencies the customizer returned
                CyPathUtil util = CyInstCustomizer.CreatePathUtilsForCustomizer(apiCustomizerInst);
                // Dependency paths are expanded with path utilities created for this instance, so
                // variables in them resolve relative to the instance.
                foreach (CyAPICustomizer api in apis)
                {
                    foreach (string dep in api.AdditionalDependencies)
                    {
                        string dependencyPath = util.ExpandVariables(dep);
                        additionalElabDeps.Add(dependencyPath);
                    }
                }
            }

            ICyExprContext exprCtx = null;
            // Without an instance no expression context exists, and templates are expanded with a
            // null context.
            if (apiCustomizerInst != null)
            {
                exprCtx = apiCustomizerInst.CreateContextForApiGen(m_bindContext, m_fitDict);
            }

            CyErr retErr = ProcessTemplateFiles(instName, apis, exprCtx);

            return retErr;
        }

        protected CyErr ProcessTemplateFiles(string instName, IEnumerable<CyAPICustomizer> allAPIs, ICyExprContext ctx)
        {
            CyErr err = CyErr.Ok;
            foreach (CyAPICustomizer api in allAPIs)
            {
                // An API with an UNKNOWN build type takes the default for its output file's
                // extension; otherwise the customizer type is converted.
                CyBuildType buildType = api.BuildType == CyCustBuildTypeEnum.UNKNOWN
                    ? CyBuildType.GetDefaultBuildTypeForFileExtention(Path.GetExtension(api.OutputName))
                    : CyBuildType.GetBuildType(api.BuildType);

                CyBuildItem item = new CyBuildItem(buildType, instName, api.ExcludeFromProjectHeader);

                // A toolchain-specific comment style is used only when the build type names
                // exactly one toolchain.
                CyCommentStyle commentStyle = CyBuildType.GetCommentStyle(buildType.FileType, (buildType.Toolchains != null && buildType.Toolchains.Count == 1) ? buildType.Toolchains[0] : null);

                // if it exists already, something is wrong, don't allow it and quit
                if (m_buildItems.ContainsKey(api.OutputName))
                {
                    // Reports which parent already owns the output name, then stops; files earlier
                    // in this list have already been written.
                    CyBuildItem tempItem;
                    m_buildItems.TryGetValue(api.OutputName, out tempItem);
                    fit.ComponentNameCollision(m_messageManager, tempItem.Parent, instName, api.OutputName);
                    err = new CyErr("Component name collision");
                    break;
                }
                m_buildItems.Add(api.OutputName, item);
                //file with the same name from the previous build
                string prvFileName = Path.Combine(m_options.PrevSrcPath, api.OutputName);
                // The previous-build file of the same name comes from PrevSrcPath, so user code
                // between merge markers can be carried over.
                ProcessTemplateContents(api.OutputContent, prvFileName, api.OutputName, api.FileEncoding, commentStyle, api.MacroDictionary, ctx);
            }
            return err;
        }

        protected virtual CyRsltOrErr<IEnumerable<CyAPICustomizer>> GetAPIList(string blockName, string instName, CySymbol master, CyTemplateAPIDict buildTypeDict, bool isBootComponent, CyComponentMaster blk)
        {
            List<CyAPICustomizer> apis = new List<CyAPICustomizer>();
            
            Dictionary<CyBuildType, Dictionary<string, string>> customBuildTypeDictCache = new Dictionary<CyBuildType, Dictionary<string, string>>();
            
            // A component without an API representation yields an empty list, not an error.
            if (blk.HasRepresentation(CyComponentRepTypeEnums.API))
            {
                string file, buildTypeString, fileName;
                CyBuildType buildType;
                Dictionary<string, string> customBuildTypeDict;
                foreach (CyPair<string, string> fileNameAndBuildType in blk.GetApiFileNames())
                {
                    file = fileNameAndBuildType.First;
                    buildTypeString = fileNameAndBuildType.Second;
                    // Each API file is paired with a build type string; ParseWithDefault turns it
                    // into a build type.
                    buildType = CyBuildType.ParseWithDefault(buildTypeString);

                    //Get the custom build type APIs if we haven't already
                    if (!customBuildTypeDictCache.TryGetValue(buildType, out customBuildTypeDict))
                    {
                        // One macro dictionary is built per distinct build type and shared by
                        // every API file of that type: a copy of the instance parameters with the
                        // enumeration defines added.
                        customBuildTypeDict = new Dictionary<string, string>(buildTypeDict, buildTypeDict.Comparer);//make a copy to modify

                        StringBuilder builder = new StringBuilder();
                        if (master != null)
                        {
                            // The symbol's own enumeration types are added first with addAll true,
                            // so they appear in the all-enums text and win any name clash with
                            // design types.
                            AddEnums(blockName, instName, customBuildTypeDict, builder, master.Types, true);
                        }

                        // Design-wide types pass addAll false, so types belonging to this same
                        // block are left out of the all-enums text.
                        AddEnums(blockName, instName, customBuildTypeDict, builder, m_options.TopProject.DesignTypeCache.GetTypes(), false);

                        string builtEnumAPIs = builder.ToString();
                        // The same combined text is published under both the cy_-prefixed and the
                        // plain key.
                        customBuildTypeDict.Add("cy_declare_enum_all", builtEnumAPIs);
                        customBuildTypeDict.Add("declare_enum_all", builtEnumAPIs);

                        //Insert into the cache
                        customBuildTypeDictCache.Add(buildType, customBuildTypeDict);
                    }

                    // Boot and design-wide components keep the template's own file name with a
                    // trailing .tpl removed, so foo.c.tpl is written as foo.c.
                    if (isBootComponent)
                    {
                        fileName = Path.GetFileName(file);
                        if (Path.GetExtension(fileName).ToLowerInvariant() == ".tpl")
                            fileName = Path.GetFileNameWithoutExtension(fileName);
                    }
                    else
                    {
                        string apiPrefix = string.Empty;
                        if (master != null)
                        {
                            //Instance might not have a symbol, but might just be a component,
                            //so instname == componentname
                            apiPrefix = (string)master.DocProps.Lookup("Doc.APIPrefix").Value;
                        }
                        // Other components get a name built from the template, the instance name
                        // and the symbol's Doc.APIPrefix, which stays empty when there is no
                        // symbol.
                        fileName = CyComponentMaster.GetGenFileName(file, instName, apiPrefix);
                    }

                    // Read through the cache, so templates shared by several instances are read
                    // once.
                    CyPair<string, Encoding> content = ReadFileContents(file);
                    if (content == null)
                        return new CyRsltOrErr<IEnumerable<CyAPICustomizer>>(new CyErr("Unable to read API file: " + file));
                    CyCustBuildTypeEnum custBuildType = CyBuildType.GetCustBuildTypeFromType(buildType);
                    // An unreadable API file has already been reported and returns an error above.
                    CyAPICustomizer output = new CyAPICustomizer(file, fileName, content.First, content.Second, customBuildTypeDict, custBuildType, null);
                    apis.Add(output);
                }
            }
            return new CyRsltOrErr<IEnumerable<CyAPICustomizer>>(apis);
        }

        /// <summary>
        /// For each enumeration set, builds one line per item of the form #define
        /// &lt;instance&gt;__&lt;ITEM&gt; &lt;value&gt;; instance UART_1 with item parity of value
        /// 2 gives "#define UART_1__PARITY 2". The text is stored under "cy_declare_enum
        /// &lt;set&gt;" and "declare_enum &lt;set&gt;" with the set name lower-cased, but only if
        /// the key is still free, so the first set of a name wins.
        /// </summary>
        private static void AddEnums(string blockName, string instName, Dictionary<string, string> dict, StringBuilder allBuilder, IEnumerable<CySimpleEnumSet> types, bool addAll)
        {
            StringBuilder thisBuilder = new StringBuilder();
            foreach (CySimpleEnumSet typeSet in types)
            {
                foreach (CySimpleEnumItem item in typeSet.Items)
                {
                    thisBuilder.Append("#define ");
                    thisBuilder.Append(instName).Append("__").Append(item.IdName.ToUpperInvariant());
                    thisBuilder.Append(' ').Append(item.Value).AppendLine();
                }

                string shortName = typeSet.Name.ToLowerInvariant();
                string longName = "cy_declare_enum " + shortName;
                if (!dict.ContainsKey(longName))
                    dict.Add(longName, thisBuilder.ToString());

                longName = "declare_enum " + shortName;
                if (!dict.ContainsKey(longName))
                    dict.Add(longName, thisBuilder.ToString());

                // Every set is added to the combined text when addAll is true; otherwise only sets
                // whose symbol name differs from this block's name are added.
                if (addAll || blockName != typeSet.SymbolName)
                {//Add all types
                    allBuilder.Append(thisBuilder.ToString());
                }

                //Let's not allocate a new builder, just clear this one
                thisBuilder.Remove(0, thisBuilder.Length);
            }
        }

        protected virtual CyRsltOrErr<IEnumerable<CyAPICustomizer>> DoAPICustomization(String blockName,
                                          CyInstCustomizerProvider custProvider,
                                          CyInst apiCustomizerInst,
                                          IEnumerable<CyAPICustomizer> allAPIs)
        {
            // With an instance, its manager supplies instance, terminal and process-start query
            // interfaces for the customizer and is disposed afterwards.
            if (apiCustomizerInst != null)
            {
                using (CyInstMgr mgr = new CyInstMgr(apiCustomizerInst, m_bindContext))
                {
                    return DoAPICustomization(blockName, custProvider, mgr.GetInstQueryV1(), mgr.GetTerminalQueryV1(), mgr.GetProcessStartV1(), allAPIs);
                }
            }
            else
            {
                // Without an instance, the customizer gets no instance or terminal query and a
                // process starter bound to the top project.
                CyInstCustomizer.CyProcessStartV1 processStart = new CyInstCustomizer.CyProcessStartV1(m_options.TopProject);
                return new CyRsltOrErr<IEnumerable<CyAPICustomizer>>(this.RunAPICustomizer(custProvider, null, null, processStart, allAPIs));
            }
        }

        private CyRsltOrErr<IEnumerable<CyAPICustomizer>> DoAPICustomization(String blockName,
                                          CyInstCustomizerProvider custProvider,
                                          ICyInstQuery_v1 instQueryIntf,
                                          ICyTerminalQuery_v1 termQueryIntf,
                                          ICyProcessStart_v1 processStartIntf,
                                          IEnumerable<CyAPICustomizer> allAPIs)
        {
            // Exceptions thrown by the customizer are reported via sdb.CustomizerBug with the
            // block name and returned as an error result.
            if (custProvider.HasCustomizer)
            {
                try
                {
                    IEnumerable<CyAPICustomizer> apis = this.RunAPICustomizer(custProvider, instQueryIntf, termQueryIntf, processStartIntf, allAPIs);
                    return new CyRsltOrErr<IEnumerable<CyAPICustomizer>>(apis);
                }
                catch (Exception exc)
                {
                    sdb.CustomizerBug(m_messageManager, blockName, "ICyAPICustomize_v1.CustomizeAPIs", exc.ToString());
                    return new CyRsltOrErr<IEnumerable<CyAPICustomizer>>(exc);
                }
            }
            return new CyRsltOrErr<IEnumerable<CyAPICustomizer>>(allAPIs);
        }

        protected IEnumerable<CyAPICustomizer> RunAPICustomizer(CyInstCustomizerProvider custProvider,
                                                            ICyInstQuery_v1 instQuery,
                                                            ICyTerminalQuery_v1 termQuery,
                                                            ICyProcessStart_v1 processStart,
                                                            IEnumerable<CyAPICustomizer> apis)
        {
            IEnumerable<CyAPICustomizer> customizedApis = apis;
            ICyAPICustomize_v1 customizerIntf;
            ICyAPICustomize_v2 customizerIntfV2;

            // The v2 interface is preferred and also receives the fitter dictionary through its
            // arguments; v1 gets only the query interfaces. With neither, the input list is
            // returned as it is.
            if ((customizerIntfV2 = custProvider.GetAPICustomize_v2()) != null)
                customizedApis = customizerIntfV2.CustomizeAPIs(new CyAPICustomizeArgs(instQuery, termQuery, m_fitDict, processStart), apis);
            else if ((customizerIntf = custProvider.GetAPICustomize_v1()) != null)
                    customizedApis = customizerIntf.CustomizeAPIs(instQuery, termQuery, apis);

            return customizedApis;
        }

        #endregion

        #region Write Design Wide Component Files

        /// <summary>
        /// For each selected valid design-wide component, lists its API templates with a shared
        /// startup-value dictionary, tags them with the component version, lets the component's
        /// design-wide customizer rewrite them, and writes them. Nothing is generated when the
        /// component or system model is missing; the first error is returned.
        /// </summary>
        private CyErr GenerateDesignWideCompsAPIs()
        {
            ICyDcDevice device = m_options.SelectedDevice;
            CyPrjMgmtProjectPrivoNoExe proj = m_options.TopProject;
            IDralaZaModel dwcModel = proj.DWRMgr.GetResourceModel<IDralaZaModel>(CyResourceType.Component);
            CySystemModel systemModel = proj.DWRMgr.GetResourceModel<CySystemModel>(CyResourceType.System);
            if (proj == null || systemModel == null || dwcModel == null)
            {
                return CyErr.Ok;
            }

            // One dictionary of project startup values and flash sizes serves as the parameter
            // base for all design-wide components.
            Dictionary<string, string> tempApiDict = GenerateDWCompTemplateApiDict(device, proj, systemModel);

            CyTemplateAPIDict templateApiDict = new CyTemplateAPIDict(tempApiDict);

            // Only components the model reports as selected and valid for the component names in
            // this design are generated.
            var componentNames = CyBGElaborator.GetInstCompNamesInDesign(m_fullDesign);
            foreach (CyCompName comp in dwcModel.GetSelectedValidComponents(componentNames))
            {
                string name = comp.ComponentName;
                string instName = dwcModel.GetDwCompInstName(comp);
                CyComponentMaster blk = proj.Library.GetComponentMaster(name, m_fullDesign.ElabRoot.ComponentSelector);
                string filename;

                CySymbol master = null;

                if (blk != null)
                {
                    filename = blk.GetFileName(CyComponentRepTypeEnums.SCHEMATIC);
                    var symCache = GarreTecFactory.GetAppPlugin().SymbolFactory;
                    // The symbol is taken from the schematic representation's file through the
                    // shared symbol factory; when it cannot be acquired the problem is reported
                    // and generation continues with no symbol, so no API prefix and no symbol
                    // enumeration types are used.
                    var result = symCache.AcquireSharedModel(filename);
                    if (result.IsNotOk)
                    {
                        fit.ComponentMissingSymbolRepresentation(m_messageManager, CyApp.GetCurrentApp().ExecutableName, name);
                        master = null;
                    }
                    else
                    {
                        master = result.Value;
                    }
                }

                // true for isBootComponent makes the output names the template names without the
                // instance prefix.
                var apiListResult = GetAPIList(name, instName, master, templateApiDict, true, blk);

                if (apiListResult.IsNotOk)
                {
                    return apiListResult.Error;
                }

                IEnumerable<CyAPICustomizer> allApis = apiListResult.Value;

                //Tag all of the the APIs with the version for the upcoming customizer run
                foreach (CyAPICustomizer api in allApis)
                {
                    var existingDict = api.MacroDictionary;
                    // Version 2.10 gives CY_MAJOR_VERSION "2" and CY_MINOR_VERSION "10".
                    existingDict.Add("CY_MINOR_VERSION", comp.Version.Minor.ToString());
                    existingDict.Add("CY_MAJOR_VERSION", comp.Version.Major.ToString());
                    api.MacroDictionary = existingDict;
                }

                // A fresh bind context per component is handed to the design-wide component
                // lookup.
                CyElabInstBindContext bindContext = m_fullDesign.CreateInstBindContext();
                ICyDWComponent_v1 dwComp = CyInstCustomizerProvider.GetDesignWideComponent_v1(comp, bindContext, m_fullDesign.ElabRoot.Project.Project);
                if (dwComp != null)
                {
                    CyInstCustomizer.CyProcessStartV1 processStart = new CyInstCustomizer.CyProcessStartV1(m_fullDesign.ElabRoot.Project.Project);
                    // The customizer arguments carry no instance or terminal query, only the
                    // fitter dictionary and a process starter.
                    CyAPICustomizeArgs args = new CyAPICustomizeArgs(null, null, m_fitDict, processStart);
                    CyDWComponentAPIArgs_v1 dwCompArgs = new CyDWComponentAPIArgs_v1(m_fullDesign, proj, args.APIFitterQuery, allApis);

                    try
                    {
                        // The customizer's result replaces the API list; an exception is reported
                        // via sdb.CustomizerBug and returned, stopping the remaining components.
                        List<CyAPICustomizer> checkedNull = new List<CyAPICustomizer>(dwComp.CustomizeAPIs(dwCompArgs));
                        if (checkedNull != null)
                            allApis = checkedNull;
                    }
                    catch (Exception exc)
                    {
                        sdb.CustomizerBug(m_messageManager, comp.ComponentName, "ICyDWComponent_v1.CustomizeAPIs", exc.ToString());
                        return new CyErr(exc);
                    }
                }

                // Templates are expanded with a design-wide expression context built on the
                // project.
                CyErr err = ProcessTemplateFiles(instName, allApis, new DralaLixWideCompChain(proj));
                if (err.IsNotOk)
                    return err;
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Starts from the project's startup values and adds the callback header include and the
        /// flash size and flash row size. The flash keys are added with Add, so the startup values
        /// must not already contain them.
        /// </summary>
        protected virtual Dictionary<string, string> GenerateDWCompTemplateApiDict(ICyDcDevice device, CyPrjMgmtProjectPrivoNoExe proj,
            CySystemModel sysModel)
        {
            Dictionary<string, string> tempApiDict = proj.GetStartupValues();
            string cyapicallbacksPath = Path.Combine(proj.VirtualDirectoryName, "cyapicallbacks.h");
            // The include line is set only when cyapicallbacks.h exists on disk in the project's
            // virtual directory and is also an item of the project.
            if (File.Exists(cyapicallbacksPath) &&
                proj.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(cyapicallbacksPath).Value) != null)
            {
                tempApiDict["CY_API_CALLBACK_HEADER_INCLUDE"] = string.Format("#include \"{0}\"", "cyapicallbacks.h");
            }

            // Templates always find the key; without the callback header it expands to nothing,
            // unless the startup values supplied it.
            if (!tempApiDict.ContainsKey("CY_API_CALLBACK_HEADER_INCLUDE"))
                tempApiDict["CY_API_CALLBACK_HEADER_INCLUDE"] = "";

            UInt32 flashRowSize = device.DeviceParams.FlashRowSizeBytes;

            tempApiDict.Add("CYDEV_FLS_SIZE", CyDcUtils.GetMemSizeInBytes(device, CyDevCatRsc.FLASH_KB).ToString());
            tempApiDict.Add("CYDEV_FLS_ROW_SIZE", flashRowSize.ToString());
            return tempApiDict;
        }

        #endregion

        #endregion

        #region Write Header Methods

        /// <summary>
        /// Hook for derived classes to write a device include; GenerateFitterHeader calls it right
        /// after the include guard opens. The base version writes nothing.
        /// </summary>
        protected virtual void GenerateHeaderDeviceInclude(ICyDcDevice device, TextWriter dst, CyIncludeFileType type)
        { }

        /// <summary>
        /// Writes an include in the syntax of the target file type; a type not listed writes
        /// nothing.
        /// </summary>
        public static void GenerateHeaderInclude(TextWriter dst, CyIncludeFileType type, string file)
        {
            switch (type)
            {
                case CyIncludeFileType.C_SOURCE: dst.WriteLine("#include \"{0}\"", file); break;
                case CyIncludeFileType.ASM_M8C: dst.WriteLine("$INCLUDE ({0})", file); break;
                case CyIncludeFileType.ASM_PRIVONO3: dst.WriteLine(".include \"{0}\"", file); break;
                case CyIncludeFileType.ASM_PRIVONO4_GAS: dst.WriteLine("    GET {0}", file); break;
                case CyIncludeFileType.ASM_PRIVONO4_RVCT: dst.WriteLine("    INCLUDE {0}", file); break;
            }
        }

        /// <summary>
        /// For C the value is written unchanged. For assembler outputs the C unsigned suffix is
        /// removed first, because their parsers do not accept it, and values the assembler cannot
        /// represent (strings, floats and array or brace values) are written differently or
        /// skipped.
        /// </summary>
        protected static void GenerateHeaderDefine(TextWriter dst, string left, string right, CyIncludeFileType type)
        {
            if (type != CyIncludeFileType.C_SOURCE)
            {
                //This code strips the 'u' off of any hex numbers in the value that would break the assembler parser
                if (string.IsNullOrEmpty(right)) right = "1";

                // With IgnoreCase the pattern also matches 0X and a capital U; Start is greedy, so
                // the match is the last hex literal followed by u.
                Regex hexRegex = new Regex(@"(?<Start>.*)(?<Num>[0][x][0-9a-fA-F]+)u(?<End>.*)", RegexOptions.IgnoreCase);
                if (right.EndsWith(@"u", StringComparison.OrdinalIgnoreCase))
                {
                    // A value that ends in u loses it when the rest is hex or parses as a long:
                    // 0x1Fu becomes 0x1F and 16u becomes 16, while MAXu is left as it is.
                    string newRight = right.Substring(0, (right.Length - 1));
                    if (newRight.StartsWith(@"0x", StringComparison.OrdinalIgnoreCase))
                    {
                        right = newRight;
                    }
                    else
                    {
                        long longValue;
                        if (long.TryParse(newRight, out longValue))
                        {
                            right = newRight;
                        }
                    }
                }
                else
                {
                    // Otherwise the u after a hex literal inside the value is removed, so (0x10u)
                    // becomes (0x10).
                    Match dOperand1Match = hexRegex.Match(right);
                    if (dOperand1Match.Success)
                    {
                        right = dOperand1Match.Groups["Start"].Value + dOperand1Match.Groups["Num"].Value +
                                dOperand1Match.Groups["End"].Value;
                    }
                }

                //This code strips all 'u's out of number math expressions for use in the assembler
                //ex: 16u + 16u becomes 16 + 16
                if (right.Contains(@"+") || right.Contains(@"-"))
                {
                    // In expressions with + or -, each u following a decimal digit is removed one
                    // at a time until none is left: 16u + 16u becomes 16 + 16.
                    Regex numOpRegex = new Regex(@"[0-9]u", RegexOptions.IgnoreCase);
                    while (numOpRegex.IsMatch(right))
                    {
                        Match match = numOpRegex.Match(right);
                        int index = match.Index + 1;
                        right = right.Remove(index, 1);
                    }
                }
            }

            //Some assemblers do not support strings in defines, so we'll need to check for them.
            bool isString = right.StartsWith("\"");
            // Floats are detected separately from integers, so 1.5 is treated as a float while 15
            // is not.
            bool isFloat = CyBasic.IsParsableFloatNotInt(right);
            bool isAsmArr = right.StartsWith("{") || right.Contains("[");

            switch (type)
            {
                case CyIncludeFileType.C_SOURCE:
                    dst.WriteLine("#define {0} {1}", left, right);
                    break;
                case CyIncludeFileType.ASM_M8C:
                    if (isFloat)
                    {
                        //M8C lib call doesn't like floats, as the assembler does not support them 
                        dst.WriteLine("{0} LIT '{1}'", left, right);
                    }
                    else if (isString)
                    {
                        // Strings lose their surrounding quotes and each single quote is doubled,
                        // so "it's" is written as LIT 'it''s'; array values are not written for
                        // M8C.
                        dst.WriteLine("{0} LIT '{1}'", left, right.Substring(1, right.Length - 2).Replace("'", "''"));
                    }
                    else if(!isAsmArr)
                    {
                        dst.WriteLine("{0} EQU {1}", left, right);
                    }
                    break;
                case CyIncludeFileType.ASM_PRIVONO3:
                    // The PrivoNo assembler outputs write only plain values; strings, floats and
                    // arrays produce no line at all.
                    if (!isString && !isFloat && !isAsmArr)
                    {
                        dst.WriteLine(".set {0}, {1}", left, right);
                    }
                    break;
                case CyIncludeFileType.ASM_PRIVONO4_GAS:
                case CyIncludeFileType.ASM_PRIVONO4_RVCT:
                    if (!isString && !isFloat && !isAsmArr)
                    {
                        dst.WriteLine("{0} EQU {1}", left, right);
                    }
                    break;
            }
        }

        /// <summary>
        /// C and the PrivoNo3 and RVCT outputs take block comments; M8C and GAS take semicolon
        /// comments; other types get no comment.
        /// </summary>
        private static void GenerateHeaderComment(TextWriter dst, string stmt, CyIncludeFileType type)
        {
            switch (type)
            {
                case CyIncludeFileType.C_SOURCE:
                case CyIncludeFileType.ASM_PRIVONO3:
                case CyIncludeFileType.ASM_PRIVONO4_RVCT:
                    dst.WriteLine(string.Format("/* {0} */", stmt));
                    break;
                case CyIncludeFileType.ASM_M8C:
                case CyIncludeFileType.ASM_PRIVONO4_GAS:
                    dst.WriteLine(string.Format("; {0}", stmt));
                    break;
            }
        }

        /// <summary>
        /// Writes the fitter defines that belong in this header, grouped under a comment per block
        /// and ordered so that a define comes after the defines its value names. Instances are
        /// split into master-only blocks, whose defines go here, and others, whose defines are left
        /// out. With no lists every instance is master-only. With lists, a system component is
        /// master-only when its set is white-listed or not black-listed, and any other instance
        /// only when there is no white list.
        /// </summary>
        protected virtual void GenerateAllBlockConstants(TextWriter dst, CyIncludeFileType type, 
            ICollection<Set> whiteList = null, ICollection<Set> blackList = null)
        {
            var masterOnlyBlocks = new List<string>();
            var nonMasterBlocks = new List<string>();
            
            foreach (CyInst inst in CyHdlGenerator.InstEnumerator(m_fullDesign.ElabRoot, m_bindContext))
            {
                bool isMasterOnly = true;
                if (whiteList != null || blackList != null)
                {
                    Set set;
                    isMasterOnly =  NorleNo.Common.ProjMgmt.Library.CySystemComponents.TryGetSystemComponentType(inst.ComponentName, out set) ?
                         ((whiteList != null && whiteList.Contains(set)) || (blackList != null && !blackList.Contains(set))) : (null == whiteList);
                }
                if (isMasterOnly)
                    masterOnlyBlocks.Add(inst.HierName);
                else
                    nonMasterBlocks.Add(inst.HierName);
            }                                              

            /* for filter sort strings by length */
            masterOnlyBlocks.Sort(new StringLengthComparer());

            // A define is kept when its longest master-only prefix is at least as long as its
            // longest other prefix; a define matching no block prefix has two empty prefixes and
            // is kept. The prefix test has no separator, so block LED also claims LED2_DR.
            // masterOnlyBlocks was sorted just before, shortest first with ordinal ties.
            var  filtered = new Dictionary<string, string>();
            foreach (var kvp in m_fitDict)
            {
                var sshort = "";
                var ssmaster = "";
                
                foreach (string nonMasterPrefix in nonMasterBlocks)
                {
                    if (kvp.Key.StartsWith(nonMasterPrefix)) {
                        if (nonMasterPrefix.Length > sshort.Length) {
                            sshort = nonMasterPrefix;
                        }
                    }
                }
                
                foreach (string masterPrefix in masterOnlyBlocks)
                {
                    if (kvp.Key.StartsWith(masterPrefix)) {
                        if (masterPrefix.Length > ssmaster.Length) {
                            ssmaster = masterPrefix;
                        }
                    }
                }
                if (sshort.Length <= ssmaster.Length) {
                    filtered.Add(kvp.Key, kvp.Value);
                }
            }

            List<string> blocks = new List<string>();
            Dictionary<string, int> found = new Dictionary<string, int>();
            string[] defs = new string[filtered.Count];
            filtered.Keys.CopyTo(defs, 0);
            // Shorter block names come first, so a short block takes the defines of longer blocks
            // it prefixes and the found table keeps them from being taken twice.
            foreach (string str in masterOnlyBlocks)
            {
                string atest = str + "_";

                // the search is made to find the first case of str_, so that we can perform the 
                // block comment at the correct time. otherwise it will be printed before.
                int apos = Array.BinarySearch(defs, atest);
                // Array.BinarySearch gives meaningful positions only if defs is in the default
                // comparer's sorted order. A miss returns the complement of the insertion index,
                // which is flipped back: -4 becomes 3.
                if (apos < 0) { apos ^= -1; } //flip all bits to get the closest larger value, if no match

                // A define named exactly like the block sorts just before block_ and is taken
                // first.
                if (apos > 0 && (defs[apos - 1] == str) && !found.ContainsKey(defs[apos - 1]))
                {
                    blocks.Add(defs[apos - 1]);
                    found.Add(defs[apos - 1], apos - 1);
                }
                // Takes the run of consecutive defines that start with the block name and an
                // underscore.
                while (apos < defs.Length && defs[apos].StartsWith(atest, StringComparison.Ordinal))
                {
                    if (!found.ContainsKey(defs[apos]))
                    {
                        blocks.Add(defs[apos]);
                        found.Add(defs[apos], apos);
                    }
                    apos++;
                }
            }

            // Without a white list, defines of no master-only block are appended and end up under
            // the Miscellaneous heading; with one they are left out of this header.
            if (whiteList == null) 
            {
                for (int i=0;i<defs.Length;i++) 
                {
                    if (!found.ContainsKey(defs[i])) 
                    {
                        blocks.Add(defs[i]);
                    }
                }
            }

            /* Demand driven topological sorted order, to make code easier to use. */
            var graph = new CyGraph<string, int>();
            // Nodes are added in reverse collection order and looked up by define name; only
            // defines in blocks get nodes.
            var lookup = new Dictionary<string, int>();
            var blocks2 = new List<string>(blocks);
            blocks2.Reverse();
            foreach (string block in blocks2)
                lookup[block] = graph.AddNode(block).Id;

            foreach (var kvp in filtered)
            {
                var name = kvp.Key;
                var value = kvp.Value;

                //might be better to perform a regular expression that matches only on values
                //that are not strings - however this would be much slower and the current
                //implementation should still be robust in these cases. these entries simply
                //get populated first arbitrarly because there is no dependency list
                foreach (var value2 in value.Split(',', ' ')) {
                    int outId;
                    // The value is split on commas and spaces, and each token naming another node
                    // adds an edge from it to this define, so the referenced define is written
                    // first. For A_SIZE with value B_BASE + 4u the tokens are B_BASE, +, 4u and
                    // the edge runs from B_BASE to A_SIZE; a token glued to a parenthesis does not
                    // match.
                    if (lookup.TryGetValue(value2, out outId)) {
                        if (lookup.ContainsKey(name)) {
                            graph.AddEdge(graph.Nodes[outId], graph.Nodes[lookup[name]]);
                        }
                    }
                }
            }
            var sort = new CyGraphTopologicalSort<string, int>(graph);
            List<List<CyGraphNode<string, int>>> cycles = null;
            var sortedOrder = sort.TopologicalSort(out cycles);
            // The first cycle found is reported in the header as a comment.
            if (cycles.Count > 0) /* cycles detected */
            {
                GenerateHeaderComment(dst, "Warning: Recursive macro detected: " + string.Join(", ", cycles[0]), type);
                /* if cycle is found in the graph, we fallback to the order
                 * it was populated in, since it's more difficult to warn
                 * about a specific line which causes more recursion later 
                 * and generate prints at the correct time */
                sortedOrder.Clear();
                // On a cycle the dependency order is dropped and the defines are written in the
                // order graph.Nodes enumerates them.
                foreach (var node in graph.Nodes)
                {
                    sortedOrder.AddLast(node);
                }
            }

            // Index into masterOnlyBlocks of the block whose heading was written last; -1 means no
            // heading yet.
            int current = -1;
            foreach (var node in sortedOrder)
            {
                string name = node.Data;
                string value = m_fitDict[name];
                // A new heading is written when the define no longer starts with the current block
                // name and an underscore. current only moves forward; once it reaches the block
                // count every remaining define goes under a single Miscellaneous heading.
                if (current < masterOnlyBlocks.Count &&
                    (current < 0 || !name.StartsWith(masterOnlyBlocks[current] + "_")))
                {
                    // Advances to a block that prefixes the name, and moves one further when the
                    // next block, which is longer or equal in length, also prefixes it, so the
                    // more specific block is chosen.
                    while (current < masterOnlyBlocks.Count && (current < 0 || !name.StartsWith(masterOnlyBlocks[current] + "_") ||
                                                            (current < masterOnlyBlocks.Count - 1 && name.StartsWith(masterOnlyBlocks[current + 1] + "_")))) /* look ahead to make sure */ {
                        current++;
                    }
                    dst.WriteLine();
                    if (current >= masterOnlyBlocks.Count) {
                        GenerateHeaderComment(dst, "Miscellaneous", type);
                    } else {
                        GenerateHeaderComment(dst, masterOnlyBlocks[current], type);
                    }
                }
                GenerateHeaderDefine(dst, name, value, type);
            }
        }

        /// <summary>
        /// Only C output gets enumerations: each enum type of the type manager becomes a C enum
        /// with every key assigned its value, commas between entries and none after the last.
        /// </summary>
        private static void GenerateEnumerations(CyExprTypeMgr typeMgr, TextWriter dst, CyIncludeFileType incType) 
        {
            if (incType == CyIncludeFileType.C_SOURCE) 
            {
                foreach (CyExprType ct in typeMgr.Types) 
                {
                    if (ct.IsEnumType)
                    {
                        dst.WriteLine("enum {0}", ct.Name);
                        dst.WriteLine("{");
                        CyExprTypeEnum et = ct as CyExprTypeEnum;
                        int count = et.Count;

                        int ctr = 0;
                        foreach (string s in et.Keys) 
                        {
                            ctr++;
                            dst.Write("    {0} = {1}", s, et.GetValueForKey(s));
                            if (ctr < count) 
                            {
                                dst.WriteLine(",");
                            } 
                            else 
                            {
                                dst.WriteLine();
                            }
                        }
                        dst.WriteLine("};");
                        dst.WriteLine();
                    }
                }
            }
        }

        /// <summary>
        /// Writes a header with no extra includes, an empty parent and no filter lists, so all
        /// fitter defines land in it.
        /// </summary>
        protected CyErr GenerateFitterHeader(string fileName, CyIncludeFileType type)
        {
            return GenerateFitterHeader(fileName, type, new string[0], string.Empty, null, null);
        }

        /// <summary>
        /// Registers the header under the given parent, then writes in order: file comment, include
        /// guard, device include hook, extra includes, filtered block constants, enumerations and
        /// guard end. Any exception is reported and returned as an error; the registration stays in
        /// place.
        /// </summary>
        protected CyErr GenerateFitterHeader(string fileName, CyIncludeFileType type, ICollection<string> addlIncludes, string parent, ICollection <Set> whiteList, ICollection <Set> blackList)
        {
            CyBuildItem item;
          
            try
            {
                item = new CyBuildItem(CyBuildType.HEADER, parent, false);
                m_buildItems.Add(fileName, item);

                using (StreamWriter file = new StreamWriter(fileName))
                {
                    string guardIdentName = GenIdentNameFromPath(fileName);
                    string header = null;
                    // C and PrivoNo3 outputs take the C-style file comment; every other type takes
                    // the assembler style.
                    switch (type)
                    {
                        case CyIncludeFileType.C_SOURCE:
                        case CyIncludeFileType.ASM_PRIVONO3:
                            header = CyBasic.GetFileCommentC(fileName, string.Empty, string.Empty);
                            break;
                        default:
                            header = CyBasic.GetFileCommentAsm(fileName, string.Empty, string.Empty);
                            break;
                    }
                    file.Write(header);
                    file.WriteLine();

                    GenerateHeaderGuardStart(file, guardIdentName, type);

                    GenerateHeaderDeviceInclude(m_options.SelectedDevice, file, type);

                    foreach(string addlInclude in addlIncludes)
                    {
                        GenerateHeaderInclude(file, type, addlInclude);    
                    }

                    // The white and black lists decide which blocks' defines this header receives.
                    GenerateAllBlockConstants(file, type, whiteList, blackList);

                    GenerateEnumerations(m_fullDesign.ElabRoot.Project.AggTypeMgr, file, type);

                    GenerateHeaderIncludeGuardEnd(file, guardIdentName, type);
                }
            }
            catch (Exception exc)
            {
                bse.UnableToOpenFileForWrite(m_messageManager, fileName, exc.Message);
                return new CyErr(exc);
            }
            
            return CyErr.Ok;
        }

        /// <summary>
        /// Writes the files that design-wide resource models implementing ICyDwrApiProvider supply,
        /// each as build type, path and text. Each is registered as a build item before being
        /// written with File.WriteAllText, and the first failure is reported and returned.
        /// </summary>
        protected CyErr GenerateDwrFiles()
        {
            if ((m_options.TopProject != null) && (m_options.TopProject.DWRMgr != null))
            {
                foreach (var model in m_options.TopProject.DWRMgr.AllModels)
                {
                    var dwrApiProvider = model as ICyDwrApiProvider;
                    if (dwrApiProvider != null)
                    {
                        foreach (var info in dwrApiProvider.GetFileInfo())
                        {
                            CyBuildType cyBuildtype = info.Item1;
                            string cyHfilepath = info.Item2;
                            string cyHfiledata = info.Item3;
                            try
                            {
                                CyBuildItem item = new CyBuildItem(cyBuildtype, string.Empty, false);
                                m_buildItems.Add(cyHfilepath, item);
                                File.WriteAllText(cyHfilepath, cyHfiledata);
                            }
                            catch (Exception exc)
                            {
                                bse.UnableToOpenFileForWrite(m_messageManager, cyHfilepath, exc.Message);
                                return new CyErr(exc);
                            }
                        }
                    }
                }
            }
            return CyErr.Ok;
        }

        #endregion

        #region Helper methods for HDL Generation

        public static string GenIdentNameFromPath(string path)
        {
            // The guard name is the file name upper-cased, with every character other than A-Z or
            // 0-9 turned into '_'. For example, "evreren.h" becomes "EVREREN_H".
            Regex re = new Regex("[^A-Z0-9]");
            StringBuilder strBldr = new StringBuilder();

            strBldr.Append(re.Replace(Path.GetFileName(path.ToUpperInvariant()), "_"));

            return strBldr.ToString();
        }

        /// <summary>
        /// Must be paired with GenerateHeaderIncludeGuardEnd for the same type and name; a type not
        /// listed writes no guard.
        /// </summary>
        public static void GenerateHeaderGuardStart(TextWriter dst, string guardIdentName, CyIncludeFileType type)
        {
            switch (type)
            {
                case CyIncludeFileType.C_SOURCE:
                case CyIncludeFileType.ASM_M8C:
                case CyIncludeFileType.ASM_PRIVONO4_RVCT:
                    dst.WriteLine(string.Format("#ifndef INCLUDED_{0}", guardIdentName));
                    dst.WriteLine(string.Format("#define INCLUDED_{0}", guardIdentName));
                    break;
                case CyIncludeFileType.ASM_PRIVONO3:
                    // The PrivoNo3 assembler uses .ifndef and .set, so the guard symbol gets a value
                    // of 1.
                    dst.WriteLine(string.Format(".ifndef INCLUDED_{0}", guardIdentName));
                    dst.WriteLine(string.Format(".set INCLUDED_{0}, 1", guardIdentName));
                    break;
                case CyIncludeFileType.ASM_PRIVONO4_GAS:
                    dst.WriteLine(string.Format("    IF :LNOT::DEF:INCLUDED_{0}",
                                                 guardIdentName));
                    dst.WriteLine(string.Format("INCLUDED_{0} EQU 1", guardIdentName));
                    break;
            }
        }

        public static void GenerateHeaderIncludeGuardEnd(TextWriter dst, string guardIdentName, CyIncludeFileType type)
        {
            switch (type)
            {
                case CyIncludeFileType.C_SOURCE:
                case CyIncludeFileType.ASM_M8C:
                case CyIncludeFileType.ASM_PRIVONO4_RVCT:
                    dst.WriteLine("");
                    dst.WriteLine(string.Format("#endif /* INCLUDED_{0} */", guardIdentName));
                    break;
                case CyIncludeFileType.ASM_PRIVONO3:
                    dst.WriteLine(".endif");
                    break;
                case CyIncludeFileType.ASM_PRIVONO4_GAS:
                    dst.WriteLine(string.Format("    ENDIF"));
                    // The GAS-style PrivoNo4 output ends with END after ENDIF, as the whole file must
                    // end there.
                    dst.WriteLine(string.Format("    END"));
                    break;
            }
        }

        private CyErr GenerateProjectHeader()
        {
            string fileName = Path.Combine(Environment.CurrentDirectory, "project.h");

            StringBuilder projectHeaderStrBuilder = new StringBuilder();
            projectHeaderStrBuilder.AppendLine(CyBasic.GetFileCommentC("project.h", string.Empty, "It contains references to all generated header files and should not be modified."));

            if (CyDcUtils.UsesDriverStyleApis(m_options.SelectedDevice))
            {
                StringBuilder pdlIncludeBuilder = new StringBuilder();
                
                // If the PDL path cannot be converted, no PDL includes are written, and only the
                // generated headers follow.
                var pdlDirResult = CyAbsPath.Convert(m_options.PdlPath);
                if (pdlDirResult.IsOk)
                {
                    Tuple<string, List<string>> currentFilteredItems = Tuple.Create(String.Empty, new List<string>());
                    var pdlDir = pdlDirResult.Value;

                    foreach (var drvItem in m_referenceItems.GetFiles())
                    {
                        string referenceName = drvItem.Item1;
                        CyPathFile file = drvItem.Item2;
                        // The device header's name is the lower-cased part number with '-'
                        // replaced by '_' and .h added; part AB-12 gives ab_12.h.
                        string deviceHeaderPartNumber = m_options.SelectedDevice.PartNumber.ToLower();
                        deviceHeaderPartNumber = deviceHeaderPartNumber.Replace('-', '_');
                        deviceHeaderPartNumber += ".h";
                        // Only non-configuration header files are included, and references whose
                        // name contains cmsis or rtos, in any case, are skipped.
                        if (file.BuildType.FileType == CyFileType.HEADER &&
                            CultureInfo.CurrentCulture.CompareInfo.IndexOf(referenceName, "cmsis", CompareOptions.IgnoreCase) < 0 &&
                            CultureInfo.CurrentCulture.CompareInfo.IndexOf(referenceName, "rtos", CompareOptions.IgnoreCase) < 0 &&
                            !file.IsConfig)
                        {
                            string includePath = file.PhysicalFilePath;
                            pdlDirResult = CyAbsPath.Convert(file.PhysicalFilePath);
                            if (pdlDirResult.IsOk)
                            {
                                var sysIncPath = pdlDirResult.Value;
                              
                                // if the file is a descendant (i.e., subdirectory) of the PWD, then we 
                                // create a relative include path
                                if (CyAbsPath.Convert(Environment.CurrentDirectory).Value.IsDescendant(sysIncPath))
                                {
                                    // A header under the working directory is included by file
                                    // name alone.
                                    includePath = sysIncPath.FileName.ToString();
                                }
                                else
                                {
                                    // Otherwise the path is made relative to the PDL directory,
                                    // and then shortened to a path relative to a reference include
                                    // directory when that path does not climb with ..; the last
                                    // such directory wins.
                                    var relativePath = CySysPath.TryMakeRelative(sysIncPath, pdlDir);

                                    if (relativePath.IsOk)
                                    {
                                        includePath = relativePath.ToString();

                                        //If the item has a directory containing it as a directory then just use the relative path...
                                        foreach (var incDir in m_referenceItems.GetIncludeDirs())
                                        {
                                            var relativeAgainstSelf = CyAbsPath.Convert(Path.Combine(m_options.PdlPath, incDir.Item1));
                                            if (relativeAgainstSelf.IsOk)
                                            {
                                                var relativeAgainstSelfPath = CySysPath.TryMakeRelative(sysIncPath, relativeAgainstSelf.Value);
                                                if (relativeAgainstSelfPath.IsOk &&
                                                    !relativeAgainstSelfPath.Value.ToString().StartsWith(".."))
                                                {
                                                    includePath = relativeAgainstSelfPath.ToString();
                                                }
                                            }
                                        }
                                    }
                                }   
                            }
                            // Include directives use forward slashes whatever the host path
                            // separator is.
                            includePath = includePath.Replace('\\', '/');
                            string includeLine = string.Format("#include \"{0}\"", includePath);

                            //If the item is the device header then we want to add it at the top,
                            if (file.FileName.Contains(deviceHeaderPartNumber))
                            {
                                // Inserted at position 0, so the device header comes before every
                                // other PDL include.
                                pdlIncludeBuilder.Insert(0, includeLine + Environment.NewLine);
                            }
                            else
                            {
                                // Consecutive headers with the same condition are gathered into
                                // one #if block. With A and B under condition X, C unconditional
                                // and D under Y, the output is #if X with A and B, then C, then
                                // #if Y with D.
                                string conditionalIncludeComment = GenerateConditionalInclude(file.BuildType);
                                //Keep track of items with the same conditional compile info so we can put them all together later

                                if (currentFilteredItems.Item1.Length > 0)
                                {
                                    if (conditionalIncludeComment == currentFilteredItems.Item1)
                                    {
                                        currentFilteredItems.Item2.Add(includeLine);
                                    }
                                    else
                                    {
                                        // A change of condition flushes the pending group before
                                        // the current header is handled.
                                        pdlIncludeBuilder.AppendLine(GenerateFilteredList(currentFilteredItems));
                                    }
                                }

                                // Unconditional headers are written immediately.
                                if (conditionalIncludeComment.Length == 0)
                                {
                                    pdlIncludeBuilder.AppendLine(includeLine);
                                }

                                if (conditionalIncludeComment != currentFilteredItems.Item1)
                                {
                                    currentFilteredItems = Tuple.Create(conditionalIncludeComment, new List<string>());
                                    if (conditionalIncludeComment.Length > 0)
                                        currentFilteredItems.Item2.Add(includeLine);
                                }
                            }
                        }
                    }
                    
                    // Flushes the last pending group after the loop.
                    if (currentFilteredItems.Item1.Length > 0)
                    {
                        pdlIncludeBuilder.AppendLine(GenerateFilteredList(currentFilteredItems));
                    }
                }

                projectHeaderStrBuilder.Append(pdlIncludeBuilder.ToString());
            }

            foreach(KeyValuePair<string, CyBuildItem> keyVal in m_buildItems)
            {
                // Only entries with a .h extension are included; assembler headers and other
                // outputs are not.
                if(!keyVal.Value.ExcludeFromProjectHeader && Path.GetExtension(keyVal.Key) == ".h")
                {
                    string fileNameWithoutPath = Path.GetFileName(keyVal.Key);
                    projectHeaderStrBuilder.AppendFormat("#include \"{0}\"", fileNameWithoutPath).AppendLine();
                }
            }

            projectHeaderStrBuilder.AppendLine();
            projectHeaderStrBuilder.AppendLine("/*[]*/").AppendLine();

               
            try
            {
                using (StreamWriter file = new StreamWriter(fileName, false, Encoding.ASCII))
                {
                    // The inner handler reports write failures as internal errors together with
                    // the full exception text; the outer one reports a file that could not be
                    // opened.
                    try
                    {
                        file.Write(projectHeaderStrBuilder);
                    }
                    catch (Exception exc)
                    {
                        bse.InternalError(m_messageManager, CyApp.Current.ExecutableName, exc.Message);
                        m_messageManager.WriteLine(exc.ToString());
                        return new CyErr(exc);
                    }
                }
           
             }
            catch (Exception exc)
            {
                bse.UnableToOpenFileForWrite(m_messageManager, fileName, exc.Message);
                return new CyErr(exc);
            }

            // project.h is registered only after the include loop, so it never includes itself.
            m_buildItems.Add(fileName, new CyBuildItem(CyBuildType.NONE, String.Empty, false));
            return CyErr.Ok;
        }

        private static string GenerateFilteredList(Tuple<string, List<string>> filteredItems)
        {
            // Lines are joined with a newline and four spaces so each include in the group lines
            // up under the first one.
            string entries = String.Join(Environment.NewLine + "    ", filteredItems.Item2);
            // Fills the {0} slot left in the #if template produced by GenerateConditionalInclude.
            return String.Format(filteredItems.Item1, entries);
        }

        private static string GenerateConditionalInclude(CyBuildType buildType)
        {
            StringBuilder condition = new StringBuilder();
            // Toolchain defines are joined with ||; core conditions, or failing those
            // processor-type conditions, are joined with || and combined with the toolchain part
            // by &&.
            if(buildType.Toolchains != null)
            {
                StringBuilder tcCondition = new StringBuilder();
                foreach (string tc in buildType.Toolchains)
                {
                    if (tcCondition.Length > 0)
                        tcCondition.Append(" || ");
                    tcCondition.Append(GetToolchainTypeDefine(tc));
                }
                condition.Append(tcCondition);
            }

            if (buildType.Cores != null)
            {
                StringBuilder coreCondition = new StringBuilder();
                foreach (CyDcProcessor core in buildType.Cores)
                {
                    if (coreCondition.Length > 0)
                        coreCondition.Append(" || ");
                    coreCondition.Append(GetProcessorDefine(core));
                }
                if (condition.Length > 0 && coreCondition.Length > 0)
                    condition.Append(" && ");
                condition.Append(coreCondition);
            }
            else if (buildType.Processors != null)
            {
                StringBuilder cpuCondition = new StringBuilder();
                foreach (CyDcProcessorType cpuType in buildType.Processors)
                {
                    if (cpuCondition.Length > 0)
                        cpuCondition.Append(" || ");
                    cpuCondition.Append(GetProcessorTypeDefine(cpuType));
                }
                if (condition.Length > 0 && cpuCondition.Length > 0)
                    condition.Append(" && ");
                condition.Append(cpuCondition);
            }

            if (condition.Length == 0)
                return String.Empty;

            const string PDL_COMPILE_COMMENT = "#if ({1})\n    {0}\n#endif /*{1}*/";
            return PDL_COMPILE_COMMENT.Replace("{1}", condition.ToString()).Replace("\n", Environment.NewLine);
        }

        /// <summary>
        /// Maps a toolchain name to a preprocessor test for its compiler; an unknown name gives an
        /// empty string.
        /// </summary>
        public static string GetToolchainTypeDefine(string toolchainName)
        {
            switch (toolchainName)
            {
                case "ARM GCC Generic":
                    return String.Format("defined({0})", "__GNUC__");
                case "ARM MDK Generic":
                    return String.Format("defined({0})", "__ARMCC_VERSION");
                case "ARM IAR Generic":
                    return String.Format("defined({0})", "__ICCARM__");
            }
            return String.Empty;
        }

        /// <summary>
        /// CortexM0 and CortexM0p share one test; an unlisted processor type gives an empty string.
        /// </summary>
        public static string GetProcessorTypeDefine(CyDcProcessorType processor)
        {
            switch(processor)
            {
                case CyDcProcessorType.CortexM0:
                case CyDcProcessorType.CortexM0p:
                    return "(__CORTEX_M == 0)";
                case CyDcProcessorType.CortexM3:
                    return "(__CORTEX_M == 3)";
                case CyDcProcessorType.CortexM4:
                    return "(__CORTEX_M == 4)";
                case CyDcProcessorType.CortexM7:
                    return "(__CORTEX_M == 7)";
            }
            return String.Empty;
        }

        /// <summary>
        /// Core CortexM4 with ID 1 gives "((__CORTEX_M == 4) &amp;&amp; (CY_CORE_ID == 1))".
        /// </summary>
        public static string GetProcessorDefine(CyDcProcessor processor)
        {
            return String.Format("({0} && ({1} == {2}))", GetProcessorTypeDefine(processor.Type), "CY_CORE_ID", processor.ID);
        }

        private static string CreateKey(string name, CyVersion version, string variant, string sub)
        {
            // Concatenates name, version number, variant and sub with no separators; a null or
            // empty variant or sub adds nothing.
            return name + version.AsNumber + (string.IsNullOrEmpty(variant) ? "" : variant) + (string.IsNullOrEmpty(sub) ? "" : sub);
        }

        /// <summary>
        /// For driver-style devices, gathers the drivers the design needs (the design-wide clock
        /// driver first, then one entry per distinct driver of the elaborated instances), asks
        /// CyPdlMgr for the matching files, include directories and compile define, and adds them
        /// to m_referenceItems. The first error from an instance, the lookup or adding a file is
        /// returned.
        /// </summary>
        protected virtual CyErr AddPdlFiles()
        {
            CyErr err = CyErr.Ok;

            if (CyDcUtils.UsesDriverStyleApis(m_options.SelectedDevice))
            {
                HashSet<string> driverNameSet = new HashSet<string>();
                List<CySchematicComponentData> driverList = new List<CySchematicComponentData>();

                var clockModel = m_options.TopProject.DWRMgr.GetResourceModel<ICyClockModel>(CyResourceType.Clock);
                if (clockModel != null)
                {
                    var clkPdlInfo = clockModel.GetDesignWideClockPDLInfo();
                    // The clock driver is keyed like instance drivers, so an instance using the
                    // same driver and version is not added twice.
                    string key = CreateKey(clkPdlInfo.Item1, clkPdlInfo.Item2, null, null);
                    driverNameSet.Add(key);
                    driverList.Add(CySchematicComponentData.CreateComponent(clkPdlInfo.Item1, null, null, clkPdlInfo.Item2));
                }

                //First, we need to find all driver names
                foreach (CyInst inst in m_fullDesign.FindAllElabInsts())
                {
                    // get the instance info
                    var driver = CyInstPdlChecker.GetComponentDataFromInst(inst);

                    // An instance error stops the loop and skips the PDL lookup.
                    err = driver.Error;

                    if (err.IsNotOk)
                        break;

                    if (driver.Value != null)
                    {
                        CySchematicComponentData data = driver.Value;

                        // Group is preferred over Bundle as the key's name; equal keys are kept
                        // once, so the first instance's data wins.
                        string key = CreateKey(data.Group ?? data.Bundle, data.Version, data.Variant, data.Sub);
                        //Avoid duplicates
                        if (!driverNameSet.Contains(key))
                        {
                            driverNameSet.Add(key);
                            driverList.Add(data);
                        }
                    }
                }

                if (err.IsOk)
                {
                    //Next, we run this through the nice method that we already have to pare down all the names into explicit file paths
                    //NOTE: THIS ASSUMES THE PROJECT IS ALREADY HAS AN UPDATED PDL DIRECTORY!!!!
                    var pdlResult = CyPdlMgr.GetPdlFiles(this.m_options.PdlPath, 
                        this.m_options.SelectedDevice, driverList, this.m_options.TopProject.PdlSwPackages);
                    // The define CY_PRIVONO_CREATOR_USED=1 is added only when the lookup succeeds
                    // and returns a value.
                    err = pdlResult.Error;

                    if (err.IsOk && pdlResult.Value != null)
                    {
                        //Then we finally add the data to the referenceItems dict
                        m_referenceItems.AddDefine("CY_PRIVONO_CREATOR_USED=1");
                        // Stops at the first file that cannot be added; include directories and
                        // the compile define are then still added.
                        foreach (Tuple<string, CyBuildType, bool> file in pdlResult.Value.Files)
                        {
                            err = AddPdlFile(file);
                            if (err.IsNotOk)
                                break;
                        }
                        foreach (Tuple<string, CyBuildType> includeDir in pdlResult.Value.IncludeDirs)
                        {
                            m_referenceItems.AddIncludePath(includeDir);
                        }
                        if(!String.IsNullOrEmpty(pdlResult.Value.CompileDefine))
                        {
                            m_referenceItems.AddDefine(pdlResult.Value.CompileDefine);
                        }
                    }
                }
            }
            return err;
        }

        protected virtual CyErr AddPdlFile(Tuple<string, CyBuildType, bool> file)
        {
            CyErr err;

            // Item1 is the file's path relative to the PDL path, and Item3 selects whether the
            // file is copied into the project.
            string pathName = Path.Combine(m_options.PdlPath, file.Item1);

            //We need to create an absolute system path for the ReferenceDict to be able to add to devicedata
            var sysPathResult = CyAbsPath.Convert(pathName);
            // A copied file's physical path is its file name in the project directory; otherwise
            // it is Item1 under a pdl directory beside the PDL path, in its parent directory.
            var physPathResult = file.Item3 ? 
                 CyAbsPath.Convert(Path.Combine(m_options.TopProject.DirectoryName.ToString(), Path.GetFileName(file.Item1))) : 
                 CyAbsPath.Convert(Path.Combine(Path.GetDirectoryName(m_options.PdlPath), "pdl", file.Item1));

            // The root is the project directory for copied files and the PDL path's parent
            // otherwise.
            var rootPathResult = file.Item3 ? 
                new CyRsltOrErr<CyAbsPath>(m_options.TopProject.DirectoryName) : 
                CyAbsPath.Convert(Path.GetDirectoryName(m_options.PdlPath));

            // The first failed path conversion's error is returned and nothing is added.
            if (sysPathResult.IsNotOk)
            {
                err = sysPathResult.Error;
            }
            else if (physPathResult.IsNotOk)
            {
                err = physPathResult.Error;
            }
            else if (rootPathResult.IsNotOk)
            {
                err = rootPathResult.Error;
            }
            else
            {
                err = m_referenceItems.AddFile(sysPathResult.Value, physPathResult.Value, file.Item2, true, rootPathResult.Value, file.Item3);
            }

            return err;
        }

        #endregion

        /// <summary>
        /// Visitor that maps the short define address of each register and memory in a register map
        /// to its element; fields and field values are ignored. Generate must run before Lookup.
        /// Short addresses must be unique in the map, as Dictionary.Add throws on a repeated key.
        /// </summary>
        private class CyP3ShortNameMapGenerator : ICyBlockRegMapVisitor
        {
            private IDictionary<string, CyBlockElement> m_shortNameMap;

            public void Generate(CyBlockRegMap regMap)
            {
                // Each Generate call starts with an empty map; a null register map leaves it
                // empty.
                m_shortNameMap = new Dictionary<string, CyBlockElement>();
                if (regMap != null)
                    regMap.Visit(this);
            }

            /// <summary>
            /// Returns null for an unknown short name, so the caller can fall back to a full define
            /// address lookup.
            /// </summary>
            public CyBlockElement Lookup(string shortName)
            {
                CyBlockElement retElement;
                if (!m_shortNameMap.TryGetValue(shortName, out retElement))
                {
                    retElement = null;
                }
                return retElement;
            }
            #region ICyBlockRegMapVisitor Members

            public void Visit(CyBlockRegMap blockRegMap)
            {
                foreach (CyBlockInst b in blockRegMap.Blocks)
                {
                    b.Visit(this);
                }
            }

            public void Visit(CyBlockInst blockInst)
            {
                foreach (CyBlockElement e in blockInst.Elements)
                {
                    e.Visit(this);
                }
            }

            public void Visit(CyRegister register)
            {
                m_shortNameMap.Add(register.ShortDefineAddress, register);
            }

            public void Visit(CyRegField regField)
            {
                //Do nothing
            }

            public void Visit(CyRegFieldValue regFieldValue)
            {
                //Do nothing
            }

            public void Visit(CyMemory memory)
            {
                m_shortNameMap.Add(memory.ShortDefineAddress, memory);
            }

            #endregion
        }

        /// <summary>
        /// Expression context for debug templates. Any bare identifier evaluates to a string of its
        /// own name, and IsDefined and ValueOfDefine query the fitter defines.
        /// </summary>
        private class CyPoundDefineExprCtx : ICyExprContext
        {
            #region Fields
            CyReadonlyCodeGenDict m_defines;
            #endregion

            public CyPoundDefineExprCtx(CyReadonlyCodeGenDict defines)
            {
                m_defines = defines;
            }

            #region ICyExprContext Members

            /// <summary>
            /// No value lookup happens: the name itself is returned as a string, so function
            /// arguments arrive as their literal text.
            /// </summary>
            CyExprItem ICyExprContext.Lookup(string name, CyExprTypeMgr typeMgr, out ICyExprContext newCtx)
            {
                newCtx = this;
                CyExprItem stringEi = new CyExprItem(typeMgr.StringType, name);
                stringEi.SetValue(name);
                return stringEi;
            }

            CyExprItem ICyExprContext.CallFunction(string name, CyExprTypeMgr typeMgr, params CyExprItem[] args)
            {
                // IsDefined(name) is true when the fitter dictionary has that key; a call with any
                // other number of arguments yields an error item.
                if(name == "IsDefined")
                {
                    if(args.Length != 1)
                    {
                        CyExprItem errorEi = new CyExprItem(typeMgr.ErrorType, String.Empty);
                        errorEi.SetValue(new CyErr("Wrong number of arguments"));
                        return errorEi;
                    }
                    CyExprItem rslt = new CyExprItem(typeMgr.BoolType, String.Empty);
                    // The argument's expression text is used as the key, not an evaluated value.
                    rslt.SetValue(m_defines.ContainsKey(args[0].Expression));
                    return rslt;
                }
                else if(name == "ValueOfDefine")
                {
                    if(args.Length != 1)
                    {
                        CyExprItem errorEi = new CyExprItem(typeMgr.ErrorType, String.Empty);
                        errorEi.SetValue(new CyErr("Wrong number of arguments"));
                        return errorEi;
                    }

                    string value;
                    // ValueOfDefine(name) returns the define's value as a string, or an error item
                    // naming the missing define.
                    bool success = m_defines.TryGetValue(args[0].Expression, out value);
                    if (success)
                    {
                        CyExprItem rslt = new CyExprItem(typeMgr.StringType, String.Empty);
                        rslt.SetValue(value);
                        return rslt;
                    }
                    else
                    {
                        CyExprItem errorEi = new CyExprItem(typeMgr.ErrorType, String.Empty);
                        errorEi.SetValue(new CyErr("No define found for: " + args[0].Expression));
                        return errorEi;
                    }
                }

                // Any other function name returns null.
                return null;
            }

            string ICyExprContext.GetEnumName(string enumType, int enumValue)
            {
                return String.Empty;
            }

            #endregion
        }

        /// <summary>
        /// Orders strings by length, shortest first, with ordinal comparison for equal lengths, so
        /// B sorts before AA.
        /// </summary>
        private class StringLengthComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                int cmp = Comparer<int>.Default.Compare(x.Length, y.Length);
                if (cmp == 0) cmp = string.Compare(x, y, StringComparison.Ordinal);
                return cmp;
            }
        }
    }
}
