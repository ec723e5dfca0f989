using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Emits one netlist text stream for a schematic tree: every dependent module is written before
    /// the module that instantiates it, and each module name is written at most once per lister
    /// instance.
    /// </summary>
    public class CySchematicNetLister
    {
        /// <summary>
        /// The analog architecture flag also selects the parameter style: analog schematics get
        /// inline #() parameter lists, all others get defparam statements.
        /// </summary>
        public CySchematicNetLister(CyInstBindContext bindContext, CyStsMsgMgr stsMsgMgr = null, string workingDir = null, bool isAnalogArchSch = false)
        {
            m_descrToShort = new Dictionary<string, string>();
            m_shortToDescr = new Dictionary<string, string>();

            // A null working directory falls back to the process current directory, which is the
            // base against which include paths are made persistent.
            m_workingDir = workingDir ?? Environment.CurrentDirectory;
            m_stsMsgMgr = stsMsgMgr ?? CyApp.Current.MessageManager;

            m_moduleNameType = new Dictionary<string, CyModuleNameType>();
            m_blkMap = new Dictionary<string, CyInst>();
            m_bindContext = bindContext;
            m_isAnalogArchSchematic = isAnalogArchSch;
            // Parameter style follows the schematic kind and is fixed for the whole run.
            m_verilog2000Params = isAnalogArchSch;
        }

        //-------------------------------------------------------------------------------------
        // GenerateVerilog
        //-------------------------------------------------------------------------------------
        public CyErr GenerateVerilog(CySchematic topSch, TextWriter dst)
        {
            return GenerateVerilog(topSch, dst, null);
        }
        /// <summary>
        /// Dependent modules must be written first so the top module only instantiates names
        /// already defined earlier in the stream. Returns the first failing error and stops writing
        /// at that point, leaving partial output in dst.
        /// </summary>
        public CyErr GenerateVerilog(CySchematic topSch, TextWriter dst, IEnumerable<ICyExternalVerilogGenerator> externVerilog)
        {
            // Generate all sub-modules before the top-level verilog
            CyErr err = GenerateDependentModules(dst, topSch);
            if (err.IsNotOk)
                return err;

            string topLevelModuleName = "top";
            if (m_isAnalogArchSchematic)
                topLevelModuleName = topSch.CompName; // We use a different name, to avoid warning messages because of a top module with no implicit port-map

            // Write the module definition for the top-level schematic
            err = GenerateSchematicModule(dst, topSch, topLevelModuleName, externVerilog);
            if (err.IsNotOk)
                return err;

            return CyErr.Ok;
        }

        /// <summary>
        /// Walks only the direct instances; recursion into deeper levels happens through
        /// GenerateModule for schematic-backed instances.
        /// </summary>
        protected CyErr GenerateDependentModules(TextWriter dst, CySchematic sch)
        {
            foreach (CyInst i in sch.Insts)
            {
                CyErr errGen = GenerateModule(dst, i);
                if (errGen.IsNotOk)
                    return errGen;
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Writes the definition needed for one instance, chosen by the first matching
        /// representation: code file, Life file, schematic, annotation code, flow unit, flow
        /// thread, then plain annotation. Anything else is an error. Every branch that is reached
        /// records a name type for the component, because GetModuleName later indexes that map
        /// directly and would throw for an unrecorded component.
        /// </summary>
        public CyErr GenerateModule(TextWriter dst, CyInst src)
        {
            CyComponentMaster m;
            // m is assigned here even when a file name is returned, so the later branches can
            // query its representations.
            string vlogFileName = GetVerilogFile(m_bindContext, src, out m);
            if (vlogFileName != null)
            {
                // Static gde blocks

                if (!IsBlockAlreadyGenerated(src.ComponentName))
                {
                    // We can use the unmangled component name in case this is a static gde block
                    SetBlockNameType(src.ComponentName, CyModuleNameType.UNMANGLED);

                    // Marking before writing keeps a second instance of the same component from
                    // emitting a duplicate include.
                    MarkModuleGenerated(src.ComponentName, src);
                    GenerateVerilogInclude(dst, src, vlogFileName);
                }
            }
            else if (m.HasRepresentation(CyComponentRepTypeEnums.UDB))
            {
                // (HardwareSim blocks) We need to include a 'Life blueprint file too!

                if (!IsBlockAlreadyGenerated(src.ComponentName))
                {
                    // This is pretty ugly!

                    // For LifeFile verilog, we ignore the fact that the schematic is an instance of a component master.
                    // We re-read the Udb from disk, and rip out its canvas.  Then, we use the canvas to generate the verilog.
                    // This is cumbersome, but this is the easiest way, given the current framework.

                    CyComponentMaster selectedCompMaster = m_bindContext.Library.GetComponentMaster(src.ComponentName, m_bindContext.ComponentSelector);
                    if (selectedCompMaster != null)
                    {
                        string componentLifeFile = selectedCompMaster.GetFileName(CyComponentRepTypeEnums.UDB);
                        if (!String.IsNullOrEmpty(componentLifeFile))
                        {
                            byte[] fileBytes;
                            bool isLegacyFile;
                            CyErr errLoad;

                            // The cast assumes the loaded model is a Udb model; any other model
                            // type throws here instead of yielding null. A failed load returns an
                            // error.
                            GarreTec.Udb.CyUdbModel u = (GarreTec.Udb.CyUdbModel)CySsModel.Load(componentLifeFile, out fileBytes, out isLegacyFile, out errLoad);
                            if (u != null && errLoad.IsOk)
                            {
                                // We use the canvas in this hardware sim blueprint 'Life file
                                u.SheetMgr.IsUseCanvas = true;

                                // This method needs the canvas SVisItems (and such)
                                u.SetupCanvas();

                                // We can use the unmangled component name in case this is a Life file
                                SetBlockNameType(src.ComponentName, CyModuleNameType.UNMANGLED);

                                // The module is marked only after a successful load, so a later
                                // instance of the same component retries the load.
                                MarkModuleGenerated(src.ComponentName, src);
                                dst.WriteLine(u.GenerateModuleDefinitionText(src.ComponentName, this, src, m_bindContext));
                            }
                            else
                            {
                                return (errLoad != null && errLoad.IsNotOk) ? errLoad : new CyErr("Could not load Life file for '{0}'", src.ComponentName);
                            }
                        }
                    }
                }
            }
            else if (m.HasRepresentation(CyComponentRepTypeEnums.SCHEMATIC))
            {
                // Schematic block instances

                // Make sure all lower-level Verilog gets generated before this module
                CyErr errgen = GenerateDependentModules(dst, src.ChildSchematic);
                if (errgen.IsNotOk)
                    return errgen;

                // SetBlockNameType keeps the first recorded type, so a component seen earlier
                // under another branch keeps that type here.
                if (m_isAnalogArchSchematic)
                    SetBlockNameType(src.ComponentName, CyModuleNameType.UNMANGLED);
                else
                    SetBlockNameType(src.ComponentName, CyModuleNameType.MANGLED);

                // For mangled components the name depends on parameter values, so two instances
                // with different parameters produce two distinct modules, while equal parameters
                // share one.
                string mangledOrUnmangledName = GetModuleName(src);
                if (!IsBlockAlreadyGenerated(mangledOrUnmangledName))
                {
                    MarkModuleGenerated(mangledOrUnmangledName, src);

                    CyErr err;
                    CyInstCustomizerProvider custProv;
                    // The returned error is not checked; custProv is used directly on the next
                    // line.
                    err = src.GetCustomizerProvider(m_bindContext, out custProv);
                    ICyVerilogCustomize_v1 vlogCustom = custProv.GetVerilogCustomize_v1();
                    // When a customizer exists, no module is written here; its text is produced at
                    // the instance site instead.
                    if (vlogCustom == null)
                    {   // Unmangled analog architecture names still suffer from clashes.  But then, as of Oct 2012, analog schematic generation doesn't take place!
                        err = GenerateSchematicModule(dst, src.ChildSchematic, mangledOrUnmangledName, null);
                        if (err.IsNotOk)
                            return err;
                    }
                    // ICyVerilogCustomize_v1 will be data validated as part of GenerateInst()
                }
            }
            else if (false /* m has no AnnotationCode representation: CyComponentRepTypeEnums lacks it */)
            {
                // These are for annotation components. Don't do anything here because this logic is handled in
                // the GenerateVerilogForInst method below.
                SetBlockNameType(src.ComponentName, CyModuleNameType.UNMANGLED);
            }
            else if (false /* m has no FlowUnit representation: CyComponentRepTypeEnums lacks it */)
            {
                // GDE Flow code emitter modules

                // Nothing to generate here; only the name type is recorded.
                SetBlockNameType(src.ComponentName, CyModuleNameType.UNMANGLED);
            }
            else if (false /* m has no FlowThread representation: CyComponentRepTypeEnums lacks it */)
            {
                // GDE Flow layout extension modules

                // Nothing to generate here; only the name type is recorded.
                SetBlockNameType(src.ComponentName, CyModuleNameType.UNMANGLED);
            }
            else
            {
                // Annotation components (not hardware)
                if (src.SharedMaster.IsAnnotation)
                {
                    // For annotations, we're done.  Nothing to do.
                    SetBlockNameType(src.ComponentName, CyModuleNameType.UNMANGLED);
                }
                else
                {
                    // This makes no sense!
                    return new CyErr("No verilog, schematic or API implementation found for '{0}'", src.ComponentName);
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Runs the instance's Verilog customizer and writes its text only on success, so a failing
        /// customizer leaves dst untouched. Both a returned error and a thrown exception are
        /// reported to the status manager before being returned.
        /// </summary>
        protected CyErr GenerateVerilogFromCustomizer(ICyVerilogCustomize_v1 vc, CyInst src, TextWriter dst)
        {
            // Generate verilog in the instance scope.
            string verilogText = "";
            try
            {
                using (CyInstMgr instMgr = new CyInstMgr(src, m_bindContext, null))
                {
                    CyCustErr err = vc.CustomizeVerilog(instMgr.GetInstQueryV1(), instMgr.GetTerminalQueryV1(), out verilogText);
                    if (err.IsNotOk)
                    {
                        sdb.CustomizerBug(m_stsMsgMgr, src.ComponentName, "Generating Verilog", err.Message);
                        return new CyErr(err.Message);
                    }
                                        
                }
            }
            catch (Exception ex)
            {
                sdb.CustomizerBug(m_stsMsgMgr, src.ComponentName, "CustomizeVerilog", ex.ToString());
                return new CyErr(ex);
            }

            dst.Write(verilogText);
            return CyErr.Ok;
        }

        /// <summary>
        /// Writes a guarded include for a component source file. CY_BLK_DIR is undefined first so
        /// each component can redefine it without a redefinition warning. The WARP branch uses the
        /// persistent, backslash-separated path; the other branch uses the path as given.
        /// </summary>
        protected CyErr GenerateVerilogInclude(TextWriter dst, CyInst src, string vlogFile)
        {
            CyApp app = CyApp.GetCurrentApp();
            CyPathUtil path = app.PathUtil;

            string cFile = vlogFile;
            string cFileDir = Path.GetDirectoryName(cFile);

            string pFile = path.CreatePersistent(cFile, m_workingDir);
            // The ${CyRoot} token in the persistent path is rewritten so the path resolves
            // relative to the environment variable shown.
            pFile = pFile.Replace("${CyRoot}", "$GALDENIA_DIR/..");
            pFile = pFile.Replace('/', '\\');
            string dirPath = Path.GetDirectoryName(pFile);

            dst.WriteLine("// Component: {0}", src.ComponentName);
            dst.WriteLine("`ifdef CY_BLK_DIR");
            dst.WriteLine("`undef CY_BLK_DIR");
            dst.WriteLine("`endif");
            dst.WriteLine();
            dst.WriteLine("`ifdef WARP");
            dst.WriteLine("`define CY_BLK_DIR \"{0}\"", dirPath);
            dst.WriteLine("`include \"{0}\"", pFile);
            dst.WriteLine("`else"); // and if NOT warp
            dst.WriteLine("`define CY_BLK_DIR \"{0}\"", cFileDir);
            dst.WriteLine("`include \"{0}\"", cFile);
            dst.WriteLine("`endif");
            dst.WriteLine();

            return CyErr.Ok;
        }

        //-------------------------------------------------------------------------------------
        // AnalogSwitch Handling
        //-------------------------------------------------------------------------------------
        internal class SwitchControls
        {
            public string Prefix { get; set; }
            public bool IsLocked { get; protected set; }

            private Dictionary<string, int> m_instMap = new Dictionary<string, int>();
            public SwitchControls(string prefix)
            {
                Prefix = prefix;
                IsLocked = false;
            }
            public int Add(string instName)
            {
                // Adding after Lock would change the width of a vector whose port declaration may
                // already have been written.
                System.Diagnostics.Trace.Assert(!IsLocked, "Cannot add more switches once the instance is locked");

                int nextIndex = m_instMap.Count;
                // A duplicate instance name throws here, since Dictionary.Add rejects existing
                // keys.
                m_instMap.Add(instName, nextIndex);
                return nextIndex;
            }
            public void Lock()
            {
                IsLocked = true;
            }
            public int Get(string instName)
            {
                int foundIndex;
                if (m_instMap.TryGetValue(instName, out foundIndex))
                    return foundIndex;
                // A -1 return is written directly into a bit select by the caller, so callers are
                // expected to ask only for names that were added.
                return -1; // Indicates not found
            }
            /// <summary>
            /// Creates a per-instance view for a parent module: the new prefix is
            /// moduleName__Prefix and the index map is shared rather than copied. For example, with
            /// prefix "switch__ctrls" and instance "U1", the new prefix is "U1__switch__ctrls".
            /// </summary>
            public SwitchControls CreateInst(string moduleName)
            {
                System.Diagnostics.Trace.Assert(IsLocked, "This data structure should already have been locked");
                return new SwitchControls(moduleName+"__"+Prefix) { m_instMap = m_instMap, IsLocked = true };
            }
            public int Count { get { return m_instMap.Count; } }
        }
        /// <summary>
        /// Keyed by module name, so a parent schematic can look up the switch controls of each
        /// child module it instantiates.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, List<SwitchControls>>> m_analogSwitchMap = new Dictionary<string, Dictionary<string, List<SwitchControls>>>();
        /// <summary>
        /// Add throws if the same module name is registered twice.
        /// </summary>
        private void SetAnalogSwitches(string moduleName, Dictionary<string, List<SwitchControls>> switchControls) { m_analogSwitchMap.Add(moduleName, switchControls); }
        /// <summary>
        /// Returns null when the module has no switch controls.
        /// </summary>
        private Dictionary<string, List<SwitchControls>> GetAnalogSwitches(string moduleName) { Dictionary<string, List<SwitchControls>> controls; m_analogSwitchMap.TryGetValue(moduleName, out controls); return controls; }

        //-------------------------------------------------------------------------------------
        // GenerateSchematicVerilog
        //-------------------------------------------------------------------------------------
        private bool m_verilog2000Params;
        private readonly string m_workingDir;
        private readonly Dictionary<string, string> m_descrToShort = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_shortToDescr = new Dictionary<string, string>();
        private readonly Dictionary<string, CyModuleNameType> m_moduleNameType;
        private readonly Dictionary<string, CyInst> m_blkMap;
        private readonly bool m_isAnalogArchSchematic;
        private readonly CyInstBindContext m_bindContext;
        private CyStsMsgMgr m_stsMsgMgr;

        /// <summary>
        /// Throws on a duplicate name, so callers check IsBlockAlreadyGenerated first.
        /// </summary>
        private void MarkModuleGenerated(string moduleName, CyInst creator) { m_blkMap.Add(moduleName, creator); }
        /// <summary>
        /// The first name type recorded for a component wins; later calls are ignored.
        /// </summary>
        private void SetBlockNameType(string blockName, CyModuleNameType nameType)
        {
            CyModuleNameType val;
            if (m_moduleNameType.TryGetValue(blockName, out val)) return;

            m_moduleNameType.Add(blockName, nameType);
        }
        private bool IsBlockAlreadyGenerated(string moduleName) { return m_blkMap.ContainsKey(moduleName); }
        internal enum CyModuleNameType
        {
            MANGLED,
            UNMANGLED,
        }
        /// <summary>
        /// Throws KeyNotFoundException if no name type was recorded for the component.
        /// </summary>
        private CyModuleNameType GetBlockNameType(string blockName) { return m_moduleNameType[blockName]; }

        /// <summary>
        /// Maps a full parameter description to a short unique name such as "cmp_0" or "cmp_1". The
        /// counter is shared across all components, so suffixes are unique per lister instance, not
        /// per component. An identical description always returns the same name.
        /// </summary>
        private string GetShortMangledName(string compName, string moduleDescr)
        {
            if (m_descrToShort.ContainsKey(moduleDescr))
                return m_descrToShort[moduleDescr];

            string name = string.Format("{0}_{1}", compName, m_shortToDescr.Count);
            m_descrToShort.Add(moduleDescr, name);
            m_shortToDescr.Add(name, moduleDescr);
            return name;
        }
        /// <summary>
        /// Reverses GetShortMangledName for the comment written above each module; unknown names
        /// are returned unchanged.
        /// </summary>
        public string GetModuleDescription(string shortMangledName)
        {
            if (m_shortToDescr.ContainsKey(shortMangledName))
                return m_shortToDescr[shortMangledName];

            return shortMangledName;
        }

        /// <summary>
        /// For a child schematic, terminals follow the parent instance's terminal order so that
        /// module ports line up with instance port maps. Instance terminals with no matching
        /// schematic terminal are skipped.
        /// </summary>
        private IEnumerable<CySchematicTerminal> GetTerminalsForSchematic(CySchematic sch)
        {
            if (sch.ParentInst == null)
            {
                foreach (CySchematicTerminal t in sch.Terminals)
                    yield return t;
            }
            else
            {
                foreach (CyInstTerminal it in sch.ParentInst.Terminals)
                {
                    CySchematicTerminal st = sch.GetTerminalByBaseName(it.BaseName);
                    if (st == null) continue;

                    yield return st;
                }
            }
        }

        internal CyErr GenerateVerilogForInst(TextWriter dst, CyInst inst)
        {
            return GenerateVerilogForInst(dst, inst, null, null, null);
        }
        /// <summary>
        /// Writes a single instance statement. The customizer takes precedence, then annotation
        /// handling, then a plain port map. Instances filtered out by ShouldGenerateInst produce no
        /// output at all.
        /// </summary>
        private CyErr GenerateVerilogForInst(TextWriter dst, CyInst inst, CySchematic sch, string moduleName, Dictionary<string, List<SwitchControls>> swControls)
        {
            if (ShouldGenerateInst(inst))
            {
                
                CyErr err;

                CyInstCustomizerProvider custProv;
                // Only custProv is used afterwards; this err is overwritten without being checked.
                err = inst.GetCustomizerProvider(m_bindContext, out custProv);
                ICyVerilogCustomize_v1 vlogCustom = custProv.GetVerilogCustomize_v1();

                if (vlogCustom != null)
                {
                    err = GenerateVerilogFromCustomizer(vlogCustom, inst, dst);
                    if (err.IsNotOk) return err;
                }
                else if (inst.SharedMaster.IsAnnotation)
                {
                    GenerateAnnotationComponentVerilog(dst, sch, inst);
                }
                else
                {
                    // I put the param generation code outside the loop, because it is usually a no-op, and it
                    // would be slow to do the same thing for each terminal.
                    StringBuilder paramInit = new StringBuilder();
                    if (m_verilog2000Params)
                    {
                        int numHwParams = 0;
                        paramInit.Append(" #(");
                        bool isFirst = true;
                        foreach (CyParam param in inst.Params)
                        {
                            CyParamDef paramDef = inst.SharedMaster.ParamDefSet[param.CanonicalName];
                            if (!paramDef.IsHardware) continue;

                            ++numHwParams;
                            if (!isFirst)
                                paramInit.Append(",");

                            isFirst = false;
                            CyExprTypeMgr typeMgr = m_bindContext.AggTypeMgr;
                            paramInit.AppendFormat(".{0}({1})", param.CanonicalName, pvt_GetVerilogValue(typeMgr, param, inst, false));
                        }
                        paramInit.Append(")");

                        // If there are no hardware parameters, set paramInit to 0, so we don't add the parameter marker '#()'
                        // to the instance declaration.
                        if (numHwParams == 0)
                            paramInit.Length = 0;
                    }
                    dst.Write("    {0}{1} {2} (", GetModuleName(inst), paramInit, inst.GetUserGivenName());

                    // The count lets later code, including the implicit control map, decide
                    // whether a comma is needed before the next entry.
                    int numTermsWritten = 0; // Need this, so we know when to put in the comma delimiters
                    foreach (CyInstTerminal term in inst.Terminals)
                    {
                        if (numTermsWritten == 0)
                            dst.WriteLine("");
                        string sigSegName = GetSigSegName(sch, term);
                        // Input and inout terminals with no driver take the terminal's default
                        // value; outputs always keep their net name.
                        if (term.Direction != CyTermDir.OUTPUT)
                        {
                            // An input, or an inout pin

                            // This will generate '1' for Vcc, '0' for Ground and 0 for DNC

                            if (term.SigSeg.NetlistHasNoDrivers())
                            {
                                // We do not drive this signal.  So a default value is in order.
                                sigSegName = term.DefaultVlogValue;
                            }
                        }

                        if (numTermsWritten > 0)
                            dst.WriteLine(",");

                        dst.Write("        .{0}({1})", term.BaseName, sigSegName);

                        numTermsWritten++;
                    }

                    // In Analog Arch schematics, we have additional port-maps, each signal for
                    // which is related to the switch-control signal generated by the component whose
                    // instance has been encountered.
                    if (m_isAnalogArchSchematic && swControls != null)
                        numTermsWritten = GenerateInstImplicitControls(dst, moduleName, swControls, inst, numTermsWritten);

                    dst.WriteLine(");");

                    // Only if we're generating Verilog-1995 do we want to generate the defparam section.  
                    // If this is Verilog-2000, all the parameter initialization has been taken care of
                    // through the #() section of the port-map
                    if (!m_verilog2000Params)
                    {
                        foreach (CyParam param in inst.Params)
                        {
                            CyParamDef paramDef = inst.SharedMaster.ParamDefSet[param.CanonicalName];
                            if (!paramDef.IsHardware) continue;

                            CyExprTypeMgr typeMgr = m_bindContext.AggTypeMgr;
                            dst.WriteLine("    defparam {0}.{1} = {2};", inst.GetUserGivenName(), param.CanonicalName, pvt_GetVerilogValue(typeMgr, param, inst, false));
                        }
                    }
                }

                dst.WriteLine();
            }

            return CyErr.Ok;
        }
        /// <summary>
        /// Appends the implicit control ports to an open port map and returns the updated term
        /// count. A switch gets a single bit of its module's control vector. Any other instance
        /// gets one port per lifted control vector, followed by an include of its per-instance pmap
        /// header.
        /// </summary>
        private static int GenerateInstImplicitControls(TextWriter dst, string moduleName, Dictionary<string, List<SwitchControls>> swControls, CyInst inst, int numTermsWritten)
        {
            // If this is a switch, we generate an implicit port-map whose value is controlled by the 'ctrl' input signal of this
            // instance only.
            // Otherwise, we get port-map signal names from the file <moduleName>_<instanceName>_pmap.h.

            if (IsAnalogSwitch(inst))
            {
                if (numTermsWritten > 0)
                    dst.WriteLine(",");
                // Assumes the module has switches registered under the empty key; the lookup
                // throws if it does not.
                SwitchControls cont = swControls[""][0];
                int index = cont.Get(inst.GetUserGivenName());
                dst.WriteLine("        // Implicit port-maps due to switch controls");
                dst.Write("        .{0}({1}[{2}])", "ctrl", cont.Prefix, index);
                numTermsWritten++;
            }
            else
            {
                bool isFirst = true;
                List<SwitchControls> l;
                // Strips the "instName__" prefix added by CreateInst, so the port name is the
                // child's own vector name. For example, "U1__switch__ctrls" becomes
                // "switch__ctrls".
                int required = inst.GetUserGivenName().Length + 2;

                if (swControls.TryGetValue(inst.GetUserGivenName(), out l))
                {
                    foreach (SwitchControls c in l)
                    {
                        if (numTermsWritten > 0)
                            dst.WriteLine(",");

                        if (isFirst)
                        {
                            dst.WriteLine("        // Implicit port-maps due to switch controls");
                            isFirst = false;
                        }
                        dst.Write("        .{0}({1})", c.Prefix.Substring(required), c.Prefix);
                        numTermsWritten++;
                    }
                }

                // Write the included port-map
                dst.WriteLine();
                dst.WriteLine("`include \"{0}_{1}_pmap.h\"", moduleName, inst.GetUserGivenName());
                dst.Write("        ");
            }

            return numTermsWritten;
        }

        /// <summary>
        /// Wraps an annotation instance in one universal module. Each terminal bit becomes a named
        /// port, all nets are concatenated into a single connect bus, and the port names and total
        /// width are passed as parameters.
        /// </summary>
        private void GenerateAnnotationComponentVerilog(TextWriter dst, CySchematic sch, CyInst inst)
        {
            // Each verilog module for an annotation instance will have only a connect terminal and the paramters for the annotation module. Unique net names are needed for each terminal.
            // sorting the terminals by the signal segment name so that multi-bit busses are in the correct order.
            SortedDictionary<string, string> uniqueNets = new SortedDictionary<string, string>();
            int widthTotal = 0;
            List<String> usedNames = new List<string>();        // needed to verify unique net names
            string portNames = "";

            foreach (CyInstTerminal term in inst.Terminals)
            {
                // Total width is the sum over every terminal, and it is emitted as the width
                // parameter.
                widthTotal += term.FullName.Width;

                // Create a vector string with each net onces for each bit in the vector.
                string netNames;
                if (term.FullName.Width == 1)
                {
                    // If the terminal is 1 bit wide, then just use the base name of the terminal.
                    netNames = term.BaseName;
                    // Make sure that the net name is unique
                    netNames = GetUniqueName(netNames, ref usedNames);
                }
                else
                {
                    // Else build a string with each net for each bit in the terminal.
                    netNames = "";
                    // Iterate over all terminal bits
                    int startNum = term.FullName.LeftIndex;
                    int endNum = term.FullName.RightIndex;
                    // Walks from the left index to the right index in either direction. For
                    // example, [3:0] yields BaseName_3, BaseName_2, BaseName_1, BaseName_0.
                    int direction = (startNum > endNum ? -1 : 1);
                    for (int i = startNum; i != endNum + direction; i += direction)
                    {
                        string termName = term.BaseName + "_" + i;
                        termName = GetUniqueName(termName, ref usedNames);

                        // Need to add a comma between each terminal bit.
                        if (i != startNum)
                            netNames += ", ";

                        netNames += termName;
                    }
                }

                string connectionNetName = GetSigSegName(sch, term);

                // Note: the "SortedDictionary" below is keyed off the net. So for one to many connections, only the 1 net needs to be used, but for each bit of the terminal.
                uniqueNets.Add(netNames, connectionNetName);
            }

            // create the instantiation of the annotation module in verilog
            string instName = inst.GetUserGivenName();
            dst.WriteLine("    cy_annotation_universal_v1_0 {0} (", instName);
            dst.WriteLine("        .connect({");
            int counter = 0;
            foreach (KeyValuePair<string, string> currPair in uniqueNets)
            {
                // Build the port names to pass as a parameter.
                if (counter > 0)
                {
                    portNames += ", ";
                    dst.WriteLine(",");
                }
                portNames += currPair.Key;

                dst.Write("            {0}", currPair.Value);
                counter++;
            }
            dst.WriteLine();

            // finish the portmap
            dst.WriteLine("        })");
            dst.WriteLine("    );");

            // Create the parameters for the annotation module
            dst.WriteLine("    defparam {0}.comp_name = \"{1}\";", instName, inst.ComponentName);
            dst.WriteLine("    defparam {0}.port_names = \"{1}\";", instName, portNames);
            dst.WriteLine("    defparam {0}.width = {1};", instName, widthTotal);
        }
        // used for verifying unique net names
        private string GetUniqueName(string startName, ref List<string> usedNames)
        {
            string tnetName = startName;
            int numAppends = 0;        // number of times the name has been appended
            while (usedNames.Contains(tnetName))
            {
                tnetName = startName + "uniq" + numAppends;
                numAppends++;
            }
            usedNames.Add(tnetName);
            return tnetName;
        }

        /// <summary>
        /// Non-annotation components with no matching representation produce no instance statement.
        /// </summary>
        private bool ShouldGenerateInst(CyInst inst)
        {
            // Annotation components get verilog only when they have terminals to connect.
            // All other components get verilog when they have a schematic, code, annotation code
            // or Life representation.

            CyLibrary library = m_bindContext.Library;
            CyComponentMaster mastur = library.GetComponentMaster(inst.ComponentName, m_bindContext.ComponentSelector);
            bool shouldGenerateInst = false;
            if (inst.SharedMaster.IsAnnotation)
            {
                // Only Generate Verilog for annotation components if they actually have terminals to connect.
                shouldGenerateInst = (inst.TerminalCount > 0);
            }
            else
            {
                shouldGenerateInst = (
                    mastur.HasRepresentation(CyComponentRepTypeEnums.SCHEMATIC) ||
                    mastur.HasRepresentation(CyComponentRepTypeEnums.VERILOG) ||
                    false /* mastur has no AnnotationCode representation: CyComponentRepTypeEnums lacks it */ ||
                    mastur.HasRepresentation(CyComponentRepTypeEnums.UDB)
                    );

            }
            return shouldGenerateInst;
        }

        //-------------------------------------------------------------------------------------
        // Verilog generation of analog switches - cleaned up!
        //-------------------------------------------------------------------------------------
        // "isAnalogSwitch" is used to check if a given CyInst is an analog switch or not.
        //
        private static bool IsAnalogSwitch(CyInst inst)
        {
            string cName = inst.ComponentName;
            return IsAnalogSwitch(cName);
        }
        /// <summary>
        /// Only the exact lowercase names swhv, swh and swv count as switches.
        /// </summary>
        private static bool IsAnalogSwitch(string moduleName)
        {
            if (string.IsNullOrEmpty(moduleName)) return false;

            // These are hardcoded names for analog switches in the .cysym files.
            if (moduleName != "swhv" && moduleName != "swh" && moduleName != "swv") return false;

            return true;
        }
        /// <summary>
        /// For analog modules, writes index macros for each local switch and collects the control
        /// vectors this module needs. Local switches are stored under the empty key. Each child
        /// instance whose module has registered controls contributes lifted copies under its
        /// instance name. Returns null when there are none. Because children are generated first,
        /// their controls are already registered by the time this runs.
        /// </summary>
        private Dictionary<string, List<SwitchControls>> GenerateSwitchControlTerminals(TextWriter dst, CySchematic sch, string moduleName)
        {
            Dictionary<string, List<SwitchControls>> result = new Dictionary<string, List<SwitchControls>>();

            CyCompName coreModName = new CyCompName(moduleName); // strip off the mangles
            string short_mname = coreModName.BaseName.ToLower();
            string upper_mname = short_mname.ToUpper();

            SwitchControls classicSwitchControlArr = new SwitchControls("switch__ctrls");
            foreach (CyInst inst in sch.Insts)
            {
                if (!IsAnalogSwitch(inst)) continue;

                List<string> analogTerms = new List<string>();
                foreach (CyInstTerminal ct in inst.Terminals)
                {
                    string snName = GetSigSegName(sch, ct);
                    // The asserts only report a problem; execution continues, and the code below
                    // reads analogTerms[0] and [1].
                    System.Diagnostics.Trace.Assert(!analogTerms.Contains(snName), string.Format("{0}.{1} : Switch terminals shorted?", moduleName, inst.GetUserGivenName()));
                    analogTerms.Add(snName);
                }

                System.Diagnostics.Trace.Assert(analogTerms.Count == 2, string.Format("{0}.{1} : Switch must have exactly two terminals", moduleName, inst.GetUserGivenName()));

                int thisIndex = classicSwitchControlArr.Add(inst.GetUserGivenName());

                // ifdef variation #1
                dst.WriteLine("`define {0,-60} {1,4}", (upper_mname + "__" + analogTerms[0] + "__" + analogTerms[1]).ToUpper(), thisIndex);

                // ifdef variation #2
                dst.WriteLine("`define {0,-60} {1,4}", (upper_mname + "__" + analogTerms[1] + "__" + analogTerms[0]).ToUpper(), thisIndex);

                // ifdef variation #3
                dst.WriteLine("`define {0,-60} {1,4}", (upper_mname + "__" + inst.GetUserGivenName()).ToUpper(), thisIndex);
            }

            // The vector is locked only after every local switch has been added, so its width is
            // final.
            if (classicSwitchControlArr.Count != 0)
            {
                List<SwitchControls> list = new List<SwitchControls>();
                classicSwitchControlArr.Lock();
                list.Add(classicSwitchControlArr);
                result.Add("", list);
            }

            // This dictionary will contain a list of lists of controls for each instance of this module
            // That is - Dictionary <inst-name (string), List<List<SwitchControls>> >
            // This is being written to deal with multiple switches in a given instance.  string can be 'isolate' or 'route'
            //  That is Dictionary<isolate, List<SwitchControls>
            //      with list containing two SwitchControls, one for 'switch' and one for 'ina'
            foreach (CyInst inst in sch.Insts)
            {
                Dictionary<string, List<SwitchControls>> dictOfLists = GetAnalogSwitches(GetModuleName(inst));
                if (dictOfLists == null) continue;

                List<SwitchControls> lifted = new List<SwitchControls>();
                foreach (KeyValuePair<string, List<SwitchControls>> kvp in dictOfLists)
                {
                    foreach (SwitchControls node in kvp.Value)
                    {
                        SwitchControls myNode = node.CreateInst(inst.GetUserGivenName());
                        lifted.Add(myNode);
                    }
                }

                result.Add(inst.GetUserGivenName(), lifted);
            }

            if (result.Count > 0)
            {
                // Registers under this module's name so that parents can lift these controls.
                SetAnalogSwitches(moduleName, result);
                return result;
            }

            return null;
        }

        //-------------------------------------------------------------------------------------
        // The universal method for Schematic treatment as a verilog module
        // used both by the instance mapping and by the top-level generation
        //-------------------------------------------------------------------------------------
        protected CyErr GenerateSchematicModule(TextWriter dst, CySchematic sch, string moduleName, IEnumerable<ICyExternalVerilogGenerator> externVerilog)
        {
            Dictionary<string, List<SwitchControls>> switchControls = null;

            // If this is an analog architecture, and contains a switch such as 'swhv' of 'ina', we generate switch control
            // signals and generate it's instances in the verilog as implicit port-maps.  This enables it to be used in the
            // same manner as other components.


            dst.WriteLine("// {0}", GetModuleDescription(moduleName));
            if (m_isAnalogArchSchematic)
                switchControls = GenerateSwitchControlTerminals(dst, sch, moduleName); // this will definitely lock the SwitchControls object

            // Write module header
            dst.Write("module {0} ", moduleName);
            int numTermsWritten = 0;
            // The first port opens with "(" and later ports are separated by commas; when there
            // are no ports the header is just "module name ;".
            char delimiter = '(';
            foreach (CySchematicTerminal term in GetTerminalsForSchematic(sch))
            {
                dst.WriteLine("{0}", delimiter);
                dst.Write("    {0}", term.BaseName);
                numTermsWritten++;
                delimiter = ',';
            }

            // If we're writing an analog architecture module, we need to generate a port-map which depends upon
            // how many switch control signals we generate.
            bool isFirst = true;
            if (m_isAnalogArchSchematic)
            {

                isFirst = true;
                if (switchControls != null)
                {
                    foreach (List<SwitchControls> list in switchControls.Values)
                    {
                        foreach (SwitchControls controls in list)
                        {
                            dst.WriteLine("{0}", delimiter);
                            if (isFirst)
                            {
                                dst.WriteLine("    // Implicit switch control signals");
                                isFirst = false;
                            }
                            dst.Write("    {0}", controls.Prefix);
                            numTermsWritten++;
                            delimiter = ',';
                        }
                    }
                }
                if (!isFirst)
                {
                    dst.WriteLine();
                    dst.WriteLine("    // End of implicit switch controls");
                }

                dst.WriteLine();
                // The ports header is included inside the port list whenever the schematic is
                // analog, even when there are no terminals.
                dst.WriteLine("`include \"{0}_ports.h\"", moduleName);
                dst.WriteLine();
            }

            if (numTermsWritten > 0)
                dst.Write(")");
            dst.WriteLine(";");

            // Write our terminal declarations
            foreach (CySchematicTerminal term in GetTerminalsForSchematic(sch))
            {
                switch (term.Direction)
                {
                    case CyTermDir.INPUT:
                        dst.WriteLine("    input      {0} {1};", term.NameSuffix, term.BaseName);
                        break;
                    case CyTermDir.OUTPUT:
                        dst.WriteLine("    output     {0} {1};", term.NameSuffix, term.BaseName);
                        break;
                    case CyTermDir.INOUT:
                        dst.WriteLine("    inout      {0} {1};", term.NameSuffix, term.BaseName);
                        break;
                }

                // Unless they are digital terminals, any terminals should
                // have the electrical atribute.
                if (term.TermType == CyTermType.ANALOG || term.TermType == CyTermType.ANNOTATION)
                    dst.WriteLine("    electrical {0} {1};", term.NameSuffix, term.BaseName);
            }

            // If we're writing an analog architecture schematic, we need to generate additional ports for
            // the switch control inputs
            dst.WriteLine();
            if (m_isAnalogArchSchematic)
            {
                if (switchControls != null)
                {
                    foreach (List<SwitchControls> list in switchControls.Values)
                    {
                        foreach (SwitchControls controls in list)
                        {
                            // The vector width is the number of registered switches; for example,
                            // 3 switches give "input [  2:0]".
                            dst.WriteLine("    input [{0,3}:0] {1};", controls.Count - 1, controls.Prefix);
                        }
                    }
                }
                dst.WriteLine();
                dst.WriteLine("`include \"{0}_decls.h\"", moduleName);
            }

            // Write the globals overridden through the core name mangling
            if (sch.ParentInst != null)
            {
                CyExprTypeMgr typeMgr = sch.Project.AggTypeMgr;
                foreach (CyParam param in sch.ParentInst.Params)
                {
                    CyParamDef paramDef = sch.ParentInst.SharedMaster.ParamDefSet[param.CanonicalName];
                    // Write hardware-only parameters
                    if (!paramDef.IsHardware) continue;

                    dst.WriteLine("    parameter {0} = {1};", param.CanonicalName, pvt_GetVerilogValue(typeMgr, param, sch.ParentInst, false));
                }
                dst.WriteLine();
            }

            // Write signal declarations
            foreach (CySignal sig in sch.Signals)
            {
                if (sig.Creator == CySignalCreator.INPUT_TERMINAL || sig.Creator == CySignalCreator.INOUT_TERMINAL || sig.Creator == CySignalCreator.OUTPUT_TERMINAL)
                    continue;               // vlog treats input terms as outputs, so don't bother

                string ttype = "wire";

                if (sig.Type == CyTermType.ANALOG || sig.Type == CyTermType.ANNOTATION)
                    ttype = "electrical";

                dst.WriteLine("    {2,10} {0} {1};", sig.FullNetName.Suffix, sig.BaseName, ttype);
            }
            dst.WriteLine();

            // Write instances
            foreach (CyInst i in sch.Insts)
            {
                CyErr err = GenerateVerilogForInst(dst, i, sch, moduleName, switchControls);
                if (err.IsNotOk) return err;
            }
            dst.WriteLine();

            // Write terminal blinding
            foreach (CySchematicTerminal term in GetTerminalsForSchematic(sch))
            {
                string sn = GetSigSegName(sch, term);
                if (sn == term.CanonicalName) continue;

                switch (term.TermType)
                {
                    case CyTermType.ANALOG:
                    case CyTermType.ANNOTATION:
                        // We have a module that automagically generates instance-names which serve to
                        // guarantee that we do not encounter validation errors for multi-terminal or loopback connects
                        string mod = "cy_connect_v1_0";
                        string inst = term.BaseName + "__" + mod;
                        if (m_verilog2000Params)
                            dst.WriteLine("    {0} #(.sig_width({1})) {2}({3}, {4});", mod, term.FullName.Width, inst, term.BaseName, sn);
                        else
                        {
                            dst.WriteLine("    {0} {1}({2}, {3});", mod, inst, term.BaseName, sn);
                            dst.WriteLine("    defparam {0}.sig_width = {1};", inst, term.FullName.Width);
                        }
                        break;
                    case CyTermType.DIGITAL:
                        if (term.Direction == CyTermDir.INPUT)
                            dst.WriteLine("    assign {0} = {1};", sn, term.BaseName);
                        if (term.Direction == CyTermDir.OUTPUT)
                            dst.WriteLine("    assign {0} = {1};", term.BaseName, sn);
                        break;
                }
                dst.WriteLine();
            }

            if (externVerilog != null)
            {
                foreach (ICyExternalVerilogGenerator cyevg in externVerilog)
                    cyevg.GenerateVerilog(dst);
            }

            // Close out
            dst.WriteLine();
            dst.WriteLine("endmodule");
            dst.WriteLine();

            return CyErr.Ok;
        }

        /// <summary>
        /// Mangled names describe the component with non-builtin parameters first and builtin
        /// parameters second, each in instance order. For example, "cmp(A=1, W=8, )" maps to a
        /// short name such as "cmp_0".
        /// </summary>
        protected string GetModuleName(CyInst inst)
        {
            if (GetBlockNameType(inst.ComponentName) == CyModuleNameType.MANGLED)
            {
                CySymbol master = inst.SharedMaster;
                StringBuilder descr = new StringBuilder();
                descr.Append(inst.ComponentName);
                descr.Append("(");

                // Non-builtin parameters first, then the builtin ones
                foreach (CyParam param in inst.Params)
                {
                    if (master.ParamDefSet[param.CanonicalName].IsBuiltin) continue;

                    descr.Append(param.CanonicalName);
                    descr.Append("=");
                    descr.Append(CleanStringParam(param.Value.GetValueAsString()));
                    descr.Append(", ");
                }
                foreach (CyParam param in inst.Params)
                {
                    if (!master.ParamDefSet[param.CanonicalName].IsBuiltin) continue;

                    descr.Append(param.CanonicalName);
                    descr.Append("=");
                    descr.Append(CleanStringParam(param.Value.GetValueAsString()));
                    descr.Append(", ");
                }
                descr.Append(")");

                return GetShortMangledName(inst.ComponentName, descr.ToString());
            }

            return inst.ComponentName;
        }

        /// <summary>
        /// Escapes newlines so the description stays on the single-line comment written above the
        /// module.
        /// </summary>
        private string CleanStringParam(string value)
        {
            string cleaned = value.Replace("\n", "\\n");
            cleaned = cleaned.Replace("\r", "\\r");
            return cleaned;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sch")]
        internal static string GetSigSegName(CySchematic sch, CyTerminal term)
        {
            CySigSeg ss = term.SigSeg;

            string ret = ss.Name;
            return ret;
        }

        // ***************************************************************************************
        public static string pvt_GetVerilogValue(CyExprTypeMgr typeMgr, CyParam param, CyInst inst, bool isModuleName)
        {
            // If this param is just an expression containing a variable, expand 
            // where it appears in the verilog.

            // First, get the mangled name values for each instance parameter, as set in the chip editor
            CyDictionary<string, string> replMap = new CyDictionary<string, string>();
            foreach (CyParam p in inst.Params)
                replMap.Add(p.CanonicalName, p.ValueAsString);

            // Now expand the value of the param command, as required
            string expandedText = CyTemplate.ExpandString(param.ValueAsString, replMap);

            if (param.ValueType.IsStringType)
            {
                // Sometimes you need to get a Module name to use verilog (instead of quoted string).
                // These Module names cannot have a "(" or ")" in them.
                // So first. build a new string
                if (isModuleName)
                {
                    // Replace illegal characters in the string argument with the appropriate hex-code number.
                    string newValue = "";
                    foreach (char myChar in expandedText)
                    {
                        if (CyBasic.IsASCIILetter(myChar) || char.IsDigit(myChar))
                            newValue += myChar;
                        else
                            newValue += string.Format("$${0}",(int)myChar);	// illegal Module Name character found!!
                    }
                    return(newValue);
                }

                return string.Format("\"{0}\"", expandedText);
            }
            // Pass the raw value object down to let the CyParam worry about the type and how to represent the value.
            return CyParam.GetVerilogValue(param.Value, typeMgr);
        }

        // ***************************************************************************************

        public static string GetVerilogFile(CyInstBindContext bindContext, CyInst inst, out CyComponentMaster mst)
        {
            mst = bindContext.Library.GetComponentMaster(inst.ComponentName, bindContext.ComponentSelector);
            if (mst.HasRepresentation(CyComponentRepTypeEnums.VERILOG) == true)
            {
                return mst.GetFileName(CyComponentRepTypeEnums.VERILOG);
            }

            return null;
        }

        // ***************************************************************************************
    }
}
