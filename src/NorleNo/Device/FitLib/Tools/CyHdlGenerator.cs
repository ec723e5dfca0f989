/*
 * Turns an elaborated schematic into build outputs. ElaborateDesign runs the background
 * elaborator, fails on any reported error, and stores elaboration info in the fitter data file.
 * InvokeHDLGen then writes three outputs in order, stopping at the first error: a Verilog netlist
 * (with device defines, or an analog-architecture variant), a control file, and an SDC constraints
 * file. The control file comes from per-instance templates followed by design-wide resource
 * generators. Template files are expanded with parameter values by ProcessFileTemplate, and
 * instances are walked in post-order or breadth-first. GetElabDeps separately gathers the set of
 * files the elaboration depends on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.PrivoNo;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Device.FitLib.DesignWideResources;
using NorleNo.Common.ProjMgmt.DWR;
using NorleNo.Device.FitLib.Models;


namespace NorleNo.Device.FitLib.Tools
{
    /// <summary>
    /// Has no fields; each method works only from its arguments and the application-wide plugins it
    /// fetches (CyBGElaborator, CyDcPlugin, CyApp).
    /// </summary>
    public static class CyHdlGenerator
    {
        #region FullDesign

        // guaranteed to return either err or a fully elaborated non-null schematic
        // NOTE: this call is expensive because of the elaboration.
        public static CyRsltOrErr<CyFullDesign> ElaborateDesign(CyHdlOptions options)
        {
            CyErr err;
            
            // The schematic's existence is checked before any elaboration work, so a missing file
            // costs nothing beyond the read-failure message and the returned error.
            if (!File.Exists(options.SchematicFile))
            {
                err = new CyErr("File not found");
                bse.UnableToOpenFileForRead(options.MessageManager, options.SchematicFile, err.Message);
                return new CyRsltOrErr<CyFullDesign>(err);
            }

            // Results are refreshed for the whole project before the per-project results are read,
            // so the design taken from elabInfo reflects the current project state.
            CyBGElaborator bgElaborator = CyBGElaborator.GetAppPlugin();

            // Update all the results for project
            bgElaborator.UpdateAllResults(options.Project);

            // Publish all the messages now that elaboration is complete.
            options.MessageManager.NoticeMgr.Display(CyStsMsgNoticeReasons.ExplicitRequest, false);

            CyElabInfo elabInfo = bgElaborator.GetElabResultsForProject(options.Project);
            CyFullDesign design = elabInfo.Design;

            // Any error counted by the message manager fails the call, even when a design was
            // produced. Because this check comes first, its message takes precedence over the
            // null-root check below.
            if (options.MessageManager.ErrorCount > 0)
            {
                return new CyRsltOrErr<CyFullDesign>(new CyErr(1, "Errors encountered"));
            }

            if (design.ElabRoot == null)
            {
                return new CyRsltOrErr<CyFullDesign>(new CyErr(1, "Elaboration failed"));
            }

            // Elaboration info is written only on the success path. A failure to write it is
            // reported but does not change the successful result returned below.
            SaveElabInfoDB(options.MessageManager, design, options.FitterDataFile);

            return new CyRsltOrErr<CyFullDesign>(design);
        }

        /// <summary>
        /// Even when the design or its flat design is null, an empty CyElabInfoDB is still written
        /// to fitFile. Write errors are reported as internal errors and not returned to the caller.
        /// </summary>
        private static void SaveElabInfoDB(CyStsMsgMgr messageManager, CyFullDesign design, string fitFile)
        {
            CyElabInfoDB elabInfoDb = new CyElabInfoDB();
            if (design != null && design.FlatDesign != null)
            {
                elabInfoDb.Update(design.FlatDesign);
            }
            CyErr er = CyFitFile.WriteElabInfo(fitFile, elabInfoDb);

            if (er.IsNotOk)
            {
                CyApp app = CyApp.Current;
                bse.InternalError(messageManager, app.ExecutableName, string.Format("error adding the ElabInfoDB to {0}: {1}", fitFile, er.Message));
            }
        }

        // NOTE: This function makes assumptions about the shape of the data structures...
        public static IEnumerable<string> GetElabDeps(
            CyHdlOptions options, CyFullDesign fullDesign, CyDWRMgr dwr, IEnumerable<string> additionalElabDeps)
        {
            // Holds the root component name followed by every instance's component name, gathered
            // depth-first. The same name repeats once per instance, and the hash set below absorbs
            // the resulting duplicate files.
            List<string> components = new List<string>();
            CySchematic root = fullDesign.ElabRoot;
            components.Add(root.CompName);
            GetComponentsFromRoot(root, components);
            // Seeded with the caller's extra dependencies so they stay in the result. Using a set
            // means a component used by many instances contributes each of its files only once.
            HashSet<string> elabDeps = new HashSet<string>(additionalElabDeps);

            CyLibrary lib = options.Project.Library;
            // The selector is built from the target device, so each component lookup resolves to
            // that device's variant of the component.
            DralaZaelector selector = new DralaZaelector(options.Device);
            foreach (string c in components)
            {
                // Names with no component master in the library are skipped silently.
                CyComponentMaster componentMaster = lib.GetComponentMaster(c, selector);
                if (componentMaster != null)
                {
                    // Each representation kind maps to files differently. API and LIBRARY add the
                    // First of each returned pair, the two customizer kinds add the values of
                    // their dictionaries, and every other kind adds the single file name from
                    // GetFileName.
                    foreach (KeyValuePair<CyComponentRepTypeEnums, string> rep in componentMaster.GetRepresentations())
                    {
                        if (rep.Key == CyComponentRepTypeEnums.API)
                        {
                            var files = componentMaster.GetApiFileNames();
                            foreach (var f in files)
                            {
                                elabDeps.Add(f.First);
                            }
                        }
                        else if (rep.Key == CyComponentRepTypeEnums.LIBRARY)
                        {
                            var files = componentMaster.GetLibraryFileNames();
                            foreach (var f in files)
                            {
                                elabDeps.Add(f.First);
                            }
                        }
                        else if (rep.Key == CyComponentRepTypeEnums.CUSTOMIZER_SRC)
                        {
                            var files = componentMaster.GetCustomizerSrcFileNames();
                            foreach (var f in files.Values)
                            {
                                elabDeps.Add(f);
                            }
                        }
                        else if (rep.Key == CyComponentRepTypeEnums.CUSTOMIZER_RESX)
                        {
                            var files = componentMaster.GetCustomizerResxFileNames();
                            foreach (var f in files.Values)
                            {
                                elabDeps.Add(f);
                            }
                        }
                        else
                        {
                            string fileName = componentMaster.GetFileName(rep.Key);
                            elabDeps.Add(fileName);
                        }
                    }
                }
            }

            // The design-wide resource file itself is a dependency only when it has a canonical
            // name.
            if (!string.IsNullOrEmpty(dwr.CanonicalName))
            {
                elabDeps.Add(dwr.CanonicalName);
            }

            // Api files for globals
            var allComponentModel = dwr.GetResourceModel<IDralaZaModel>(CyResourceType.Component);
            // Second pass: components chosen in the design-wide component model for the design's
            // instance names contribute their API files as well. When no component model exists,
            // this pass adds nothing.
            var instanceNames = CyBGElaborator.GetInstCompNamesInDesign(fullDesign);
            var selectedComponents = (allComponentModel != null)
                ? allComponentModel.GetSelectedValidComponents(instanceNames)
                : new List<CyCompName>();

            foreach (var selectedComponent in selectedComponents)
            {
                CyComponentMaster componentMaster = lib.GetComponentMaster(selectedComponent, selector);
                if (componentMaster != null)
                {
                    var files = componentMaster.GetApiFileNames();
                    foreach (var f in files)
                    {
                        elabDeps.Add(f.First);
                    }
                }
            }

            // Returns the set itself, so the order of the paths is not defined.
            return elabDeps;
        }

        /// <summary>
        /// Pre-order recursion: an instance's name is added before the names inside its child
        /// schematic.
        /// </summary>
        private static void GetComponentsFromRoot(CySchematic root, List<string> components)
        {
            foreach (CyInst i in root.Insts)
            {
                components.Add(i.ComponentName);

                if (i.ChildSchematic != null)
                {
                    GetComponentsFromRoot(i.ChildSchematic, components);
                }
            }
        }

        /// <summary>
        /// Keeps only the models that implement ICyExternalVerilogGenerator, in their original
        /// order.
        /// </summary>
        private static IEnumerable<ICyExternalVerilogGenerator> ModelsToCreateVerilog(
            IEnumerable<ICyResourceModel> models)
        {
            List<ICyExternalVerilogGenerator> modelsToCreateVerilog = new List<ICyExternalVerilogGenerator>();
            foreach (var model in models)
            {
                ICyExternalVerilogGenerator genModel = model as ICyExternalVerilogGenerator;
                if (genModel != null)
                {
                    modelsToCreateVerilog.Add(genModel);
                }
            }

            return modelsToCreateVerilog;
        }

        /// <summary>
        /// A non-null analogArchSchematic selects the analog path, which writes no defines and
        /// gives the netlister neither a working directory nor external generators. The normal path
        /// writes the deprecated define block (only for devices that pass one of the three
        /// CyDcUtils checks), then the current defines, then the netlist.
        /// </summary>
        public static CyErr GenerateVerilogFromSchematic(CyFullDesign design, CyHdlOptions options, string analogArchSchematic, TextWriter dst)
        {
            bool isAnalogArch = (null != analogArchSchematic);

            if (!isAnalogArch)
            {
                if (CyDcUtils.IsP35(options.Device) || CyDcUtils.IsPrivoNo4Gen4(options.Device) || CyDcUtils.IsPrivoNo4A(options.Device))
                {
                    GenerateOldVerilogDefines(options.Device, dst);
                }
                GenerateVerilogDefines(dst, options.Device);
            }

            CyErr er;
            // Console output is used here because, as the comment notes, messages from this step
            // are not otherwise visible to the post-build analog generation.
            if (isAnalogArch)
            {
                // Temporarily emit some messages to the report file since HDLGEN messages aren't
                //  visible to the post build analog architecture generation...
                System.Console.WriteLine("Creating analog architecture verilog {0}...{1}    {2}",
                    analogArchSchematic, System.Environment.NewLine, analogArchSchematic + ".va");
                CySchematicNetLister netLister = new CySchematicNetLister(
                    design.CreateInstBindContext(), options.MessageManager, null, isAnalogArch);

                er = netLister.GenerateVerilog(design.ElabRoot, dst);
            }
            else
            {
                CySchematicNetLister netLister = new CySchematicNetLister(
                    design.CreateInstBindContext(), options.MessageManager, options.WorkingDir, isAnalogArch);

                // Design-wide resource models that can emit Verilog are passed to the netlister
                // alongside the schematic.
                IEnumerable<ICyExternalVerilogGenerator> models = ModelsToCreateVerilog(options.Project.DWRMgr.AllModels);

                er = netLister.GenerateVerilog(design.ElabRoot, dst, models);
            }

            // A netlist failure is reported against the root schematic's file name and returned
            // unchanged.
            if (er.IsNotOk)
            {
                fit.InvalidSchematic(options.MessageManager, design.ElabRoot.FileName, er.Message);
                return er;
            }

            return CyErr.Ok;
        }

        public static CyErr GenerateVerilogFromSchematic(CyFullDesign design, CyHdlOptions options, string analogArchSchematic)
        {
            bool isAnalogArch = (null != analogArchSchematic);
            // The output file name depends on the mode. For example, an analogArchSchematic of
            // "arch" writes "arch.va", while the normal path writes options.VerilogFile.
            string fileName = (isAnalogArch) ? analogArchSchematic + ".va" : options.VerilogFile;

            try
            {
                // The file is overwritten (append is false) and written as ASCII. The banner names
                // the analog schematic, or the schematic's file name without its directory.
                using (StreamWriter writer = new StreamWriter(fileName, false, System.Text.Encoding.ASCII))
                {
                    if (isAnalogArch)
                    {
                        GenerateBanner(writer, "//", fileName, analogArchSchematic);
                    }
                    else
                    {
                        GenerateBanner(writer, "//", fileName, Path.GetFileName(options.SchematicFile));
                    }
                    return GenerateVerilogFromSchematic(design, options, analogArchSchematic, writer);
                }
            }
            catch (IOException e)
            {
                // Any exception thrown inside the using block is reported as a failure to open for
                // write, including ones raised during netlist generation.
                bse.UnableToOpenFileForWrite(options.MessageManager, fileName, e.Message);
                return new CyErr(e);
            }
            catch (System.Exception e)
            {
                bse.UnableToOpenFileForWrite(options.MessageManager, fileName, e.Message);
                return new CyErr(e);
            }
        }
        
        /// <summary>
        /// The whole control file is built in a StringBuilder and copied to writer only at the end.
        /// An early return on error therefore leaves writer untouched. Order of sections: instance
        /// templates in post-order (children before parents), then the top schematic's template,
        /// then the generator entries.
        /// </summary>
        public static CyErr GenerateControlFileFromSchematic(CyFullDesign fullDesign, CyHdlOptions options, TextWriter writer)
        {
            StringBuilder sb;
            try
            {
                sb = new StringBuilder();
                using (StringWriter sw = new StringWriter(sb))
                {
                    CyErr er;

                    CyLibrary library = fullDesign.ElabRoot.Project.Library;
                    DralaZaelector selector = fullDesign.ElabRoot.ComponentSelector;
                    foreach (CyInst inst in InstEnumeratorPostOrder(fullDesign.ElabRoot))
                    {
                        // A null template path makes ProcessFileTemplate write nothing for this
                        // instance.
                        string instCtlTpl = GetControlFile(inst, library, selector);
                        er = ProcessFileTemplate(options.MessageManager, inst.GetUserGivenName(), instCtlTpl, inst.Params,
                            options.Project.AggTypeMgr, "--", sw);
                        if (er.IsNotOk)
                        {
                            return er;
                        }
                    }
                    string topCtlTpl = GetControlFile(fullDesign.ElabRoot, library, selector);
                    // The top schematic passes Params.Params, while instances pass their own
                    // Params collection.
                    er = ProcessFileTemplate(options.MessageManager, fullDesign.ElabRoot.CompName, topCtlTpl, fullDesign.ElabRoot.Params.Params,
                        options.Project.AggTypeMgr, "--", sw);
                    if (er.IsNotOk)
                    {
                        return er;
                    }

                    // Generate output files of components that implement the ICyControlFileGenerator interface.
                    var attrTab = Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(),
                        "attrtab.dat");
                    // Every design-wide resource model that implements ICyControlFileGenerator
                    // contributes attribute lines.
                    var generators = new List<ICyControlFileGenerator>();
                    var dwrMgr = options.Project.DWRMgr;
                    foreach (var model in dwrMgr.AllModels)
                    {
                        var generator = model as ICyControlFileGenerator;
                        if (generator != null)
                        {
                            generators.Add(generator);
                        }
                    }

                    // We generate control file entries in a specific order.  This 
                    //  is based upon the priority field returns on the ControlFileGenerator
                    //  interface model.
                    generators.Sort(
                        (x, y) => x.Priority.CompareTo(y.Priority));

                    // With no generators, the control file holds only the template output.
                    if (generators.Count > 0)
                    {
                        var controlFile = new CyControlFile(new CyControlFileLogStd(), attrTab, false);
                        var ns = new CyStsMsgNonRetractingNoticeSet(EvreRen.DsFitMsgMgr);
                        var app = CyApp.GetCurrentApp();

                        // The elaboration info is rebuilt from the flat design in the same way as
                        // SaveElabInfoDB, and is empty when the flat design is null.
                        CyElabInfoDB elabInfoDb = new CyElabInfoDB();
                        if (fullDesign != null && fullDesign.FlatDesign != null)
                        {
                            elabInfoDb.Update(fullDesign.FlatDesign);
                        }

                        foreach (var ctlFileGenerator in generators)
                        {
                            controlFile.AppendComment(ctlFileGenerator.EditorName);
                            IEnumerable<CyControlFileAttributeLine> attrib =
                                ctlFileGenerator.GenerateCtlFileEntries(elabInfoDb);
                            foreach (var line in attrib)
                            {
                                // A repeated attribute only produces an override notice. The line
                                // is still appended, so the later generator's entry follows the
                                // earlier one in the file.
                                if (controlFile.ContainsAttribute(line))
                                {
                                    fit.OverridingControlFileDirective(ns, CyFullDesign.GetProjectId(fullDesign),
                                        ctlFileGenerator,
                                        ctlFileGenerator.GetDocLocsForControlFileAttribute(line),
                                        app.ExecutableName, line.Pattern, ctlFileGenerator.EditorName);
                                }
                                controlFile.AppendAttribute(line);
                            }
                        }
                        // Notices are collected in ns and published once, after all generators
                        // have run.
                        ns.Publish(CyStsMsgNoticeReasons.BuildComplete);

                        // Flushing first makes sb hold everything written so far. If the template
                        // output does not end in a line break (for example, it ends in "x"), one
                        // is added so the generator section starts on its own line.
                        sw.Flush();
                        if (sb.Length != 0 && (sb[sb.Length - 1] != '\r' && sb[sb.Length - 1] != '\n'))
                        {
                            sw.WriteLine();
                        }
                        controlFile.Write(sw);
                    }

                }
                writer.Write(sb.ToString());
            }
            catch (IOException e)
            {
                bse.UnableToOpenFileForWrite(options.MessageManager, options.ControlFile, e.Message);
                return new CyErr(e);
            }
            catch (System.Exception e)
            {
                bse.UnableToOpenFileForWrite(options.MessageManager, options.ControlFile, e.Message);
                return new CyErr(e);
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Overwrites options.ControlFile, writing a "--" banner naming the project before the
        /// control-file content.
        /// </summary>
        private static CyErr GenerateControlFileFromSchematic(CyFullDesign fullDesign, CyHdlOptions options)
        {
            using (StreamWriter writer = new StreamWriter(options.ControlFile))
            {
                GenerateBanner(writer, "--", options.ControlFile, Path.GetFileName(options.Project.DisplayName));
                return GenerateControlFileFromSchematic(fullDesign, options, writer);
            }
        }

        /// <summary>
        /// A null template path is not an error: nothing is written and Ok is returned. Otherwise
        /// the output is a header line of comment plus sectionName (for example, "-- U1"), then the
        /// expanded template, then a blank line.
        /// </summary>
        private static CyErr ProcessFileTemplate(CyStsMsgMgr msgMgr, string sectionName, string instCtlTpl, IEnumerable<CyParam> parms, CyExprTypeMgr typeMgr, string comment, TextWriter dst)
        {
            if (instCtlTpl != null)
            {
                try
                {
                    using (StreamReader instCtlReader = new StreamReader(instCtlTpl, System.Text.Encoding.ASCII))
                    {
                        try
                        {
                            // Each parameter's CanonicalName maps to its control-file value, and
                            // CyTemplate.Expand substitutes these while copying the template to
                            // dst.
                            CyDictionary<string, string> subs = new CyDictionary<string, string>();
                            foreach (CyParam parm in parms)
                            {
                                string parmVal = CyParam.GetControlFileValue(parm, typeMgr);

                                subs.Add(parm.CanonicalName, parmVal);
                            }

                            dst.WriteLine("{0} {1}", comment, sectionName);
                            CyTemplate.Expand(instCtlReader, dst, subs);
                            dst.WriteLine();
                        }
                        catch (System.Exception e)
                        {
                            CyApp app = CyApp.Current;
                            bse.InternalError(msgMgr, app.ExecutableName, e.Message);
                            msgMgr.WriteLine(e.ToString());
                            return new CyErr(e);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    bse.UnableToOpenFileForRead(msgMgr, instCtlTpl, e.Message);
                    return new CyErr(e);
                }
            }
            return CyErr.Ok;
        }

        private static string GetControlFile(CySchematic topSch, CyLibrary lib, DralaZaelector blkSel)
        {
            CyParam ctlFileNameParam;
            // If the schematic has no CY_CONTROL_FILE parameter, the parameter stays null and the
            // component's default control file is used.
            topSch.Params.TryGetParam("CY_CONTROL_FILE", out ctlFileNameParam);
            return GetControlFile(topSch.CompName, ctlFileNameParam, lib, blkSel);
        }

        private static string GetControlFile(CyInst inst, CyLibrary lib, DralaZaelector blkSel)
        {
            CyParam ctlFileNameParam = inst.GetParamByName("CY_CONTROL_FILE");
            return GetControlFile(inst.ComponentName, ctlFileNameParam, lib, blkSel);
        }

        /// <summary>
        /// Resolution rules. A parameter of error type gives no file. Any value other than
        /// "&lt;:default:&gt;" is looked up through GetFileNameWithAlts, so it may name an
        /// alternate. A missing parameter, the default marker, or a null lookup result falls back
        /// to the CONTROL_FILE representation. An empty result becomes null so that callers skip
        /// the block.
        /// </summary>
        private static string GetControlFile(string blkName, CyParam ctlFileNameParam, CyLibrary lib, DralaZaelector blkSel)
        {
            var mst = lib.GetComponentMaster(blkName, blkSel);
            String ctlTplFile = null;

            if (ctlFileNameParam != null)
            {
                if (ctlFileNameParam.ValueType.IsErrorType)
                {
                    ctlTplFile = "";
                }
                else if (ctlFileNameParam.ValueAsString != "<:default:>")
                {
                    ctlTplFile = ctlFileNameParam.ValueAsString;
                    // If an alternate control file is requested, maybe it's a symbolic reference...
                    ctlTplFile = mst.GetFileNameWithAlts(CyComponentRepTypeEnums.CONTROL_FILE, ctlTplFile);
                }
            }

            if (ctlTplFile == null && mst.HasRepresentation(CyComponentRepTypeEnums.CONTROL_FILE))
            {
                ctlTplFile = mst.GetFileName(CyComponentRepTypeEnums.CONTROL_FILE);
            }

            // Turns the error-type marker, or an empty lookup result, into null.
            if (ctlTplFile == "")
            {
                ctlTplFile = null;
            }

            return ctlTplFile;
        }

        /// <summary>
        /// Returns null when the library has no master for blkName; otherwise returns the master's
        /// SDC_FILE representation.
        /// </summary>
        private static string GetSdcFile(string blkName, CyLibrary lib, DralaZaelector blkSel)
        {
            var mst = lib.GetComponentMaster(blkName, blkSel);
            if (mst == null)
            {
                return null;
            }

            return mst.GetFileName(CyComponentRepTypeEnums.SDC_FILE);
        }

        /// <summary>
        /// Writes a header naming the schematic, the project and the current UTC time in RFC1123
        /// form. Instance SDC templates follow in post-order, then the top schematic's template,
        /// with "#" as the section comment. Output goes straight to the file.
        /// </summary>
        private static CyErr GenerateSdcFile(CyHdlOptions options, CyFullDesign fullDesign)
        {
            CySchematic top = fullDesign.ElabRoot;
            ICyComponentManager project = top.Project;
            CyLibrary library = project.Library;
            DralaZaelector selector = top.ComponentSelector;
            try
            {
                using (StreamWriter writer = new StreamWriter(options.SdcFile))
                {
                    try
                    {
                        writer.WriteLine("# Component constraints for {0}", options.SchematicFile);
                        writer.WriteLine("# Project: {0}", project.VirtualName);
                        writer.WriteLine("# Date: {0:r}", System.DateTime.UtcNow);

                        foreach (CyInst inst in InstEnumeratorPostOrder(top))
                        {
                            string instSdc = GetSdcFile(inst.ComponentName, library, selector);
                            CyErr er = ProcessFileTemplate(options.MessageManager, inst.GetUserGivenName(), instSdc, inst.Params,
                                options.Project.AggTypeMgr, "#", writer);
                            if (er.IsNotOk)
                            {
                                return er;
                            }
                        }
                        string topSdc = GetSdcFile(top.CompName, library, selector);
                        CyErr err = ProcessFileTemplate(options.MessageManager, top.CompName, topSdc, fullDesign.ElabRoot.Params.Params,
                            options.Project.AggTypeMgr, "#", writer);
                        if (err.IsNotOk)
                        {
                            return err;
                        }
                    }
                    catch (System.Exception e)
                    {
                        bse.InternalError(options.MessageManager, CyApp.GetCurrentApp().ExecutableName, e.Message);
                        options.MessageManager.WriteLine(e.ToString());
                        return new CyErr(e);
                    }
                }
            }
            catch (System.Exception e)
            {
                bse.UnableToOpenFileForWrite(options.MessageManager, options.SdcFile, e.Message);
                return new CyErr(e);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Breadth-first over the schematic hierarchy. Every instance is yielded, including those
        /// that have a child schematic. Leaf instances whose component has a UDB representation
        /// first yield the instances their UDB model creates. The enumeration is lazy, so the model
        /// loading and InsertInst calls happen only as the caller iterates.
        /// </summary>
        public static IEnumerable<CyInst> InstEnumerator(CySchematic elabTop, CyInstBindContext bindContext)
        {
            Queue<CySchematic> q = new Queue<CySchematic>();
            q.Enqueue(elabTop);

            while (q.Count > 0)
            {
                CySchematic sch = q.Dequeue();

                foreach (CyInst inst in sch.Insts)
                {
                    if (inst.ChildSchematic != null)
                    {
                        q.Enqueue(inst.ChildSchematic);
                    }
                    else
                    {
                        // If the inst is a udb placeholder, its params will only 
                        //  exist in the CyUdbModel (and the Udb) on disk.  Load the
                        //  model and have it install its parameters into the inst.  The
                        //  inst will just remain as a placeholder and not have a real
                        //  primitive, but will have all its parameters.  The component
                        //  model will populate those params via the PopulateParamsForCodegen
                        //  method.
                        CyComponentMaster mst =
                            bindContext.Library.GetComponentMaster(inst.ComponentName, bindContext.ComponentSelector);
                        // Only leaf instances are checked for a UDB representation; hierarchical
                        // instances are queued instead.
                        if (mst != null && mst.HasRepresentation(CyComponentRepTypeEnums.UDB))
                        {
                            var udbModel = LoadUdbModelFromMst(mst);                            
                            // If the UDB model fails to load, the placeholder is yielded on its
                            // own with no extra instances.
                            if (udbModel != null)
                            {
                                ICyInstHost host = new CyUdbModelProxyHost(udbModel, inst, bindContext);
                                udbModel.PopulateParamsForCodegen(host, bindContext);
                                // The users of this method get a little confused when you return a 
                                //  make believe inst that doesn't exist in the schematic, so go
                                //  ahead and add it now after it's refreshed.
                                foreach (CyInst childInst in udbModel.GetComponentInstances(bindContext))
                                {
                                    // Each model instance is inserted into the host before it is
                                    // yielded, so callers see it as part of the schematic.
                                    host.InsertInst(childInst);
                                    yield return childInst;
                                }
                            }
                        }
                    }
                    yield return inst;
                }
            }
        }
        
        /// <summary>
        /// Breadth-first: all sheets of one schematic are yielded before those of its child
        /// schematics.
        /// </summary>
        public static IEnumerable<CySheet> SheetEnumerator(CySchematic elabTop)
        {
            Queue<CySchematic> q = new Queue<CySchematic>();
            q.Enqueue(elabTop);

            while (q.Count > 0)
            {
                CySchematic sch = q.Dequeue();

                foreach (CySheet sheet in sch.SheetMgr.Sheets)
                {
                    yield return sheet;
                }
                
                foreach (CyInst inst in sch.Insts)
                {
                    if (inst.ChildSchematic != null)
                    {
                        q.Enqueue(inst.ChildSchematic);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the component has no UDB file name or when loading reports an error.
        /// The snapshot data and compatibility flag from Load are discarded.
        /// </summary>
        public static CyUdbModel LoadUdbModelFromMst(CyComponentMaster mst)
        {
            CyUdbModel model;
            string udbFile = mst.GetFileName(CyComponentRepTypeEnums.UDB);
            if (!string.IsNullOrEmpty(udbFile))
            {
                byte[] snpData;
                bool compatibility;
                CyErr err;
                model = (CyUdbModel)CySsModel.Load(udbFile, out snpData, out compatibility, out err);
                if (err.IsNotOk)
                {
                    model = null;
                }
            }
            else
            {
                model = null;
            }

            return model;
        }

        /// <summary>
        /// Iterative post-order. A schematic stays on the stack until all its child schematics are
        /// visited, and only then are its instances yielded. For a root R with children A then B, B
        /// is on top and is finished first, giving B, A, R. The visited map makes a child schematic
        /// reached twice yield only once.
        /// </summary>
        private static IEnumerable<CyInst> InstEnumeratorPostOrder(CySchematic elabTop)
        {
            Stack<CySchematic> stack = new Stack<CySchematic>();
            Dictionary<CySchematic, bool> visited = new Dictionary<CySchematic, bool>();
            stack.Push(elabTop);

            while (stack.Count > 0)
            {
                CySchematic sch = stack.Peek();
                // A schematic pushed more than once is popped without output once it has been
                // visited.
                if (visited.ContainsKey(sch))
                {
                    stack.Pop();
                    continue;
                }

                int childrenToVisit = 0;
                bool visitedDummy;
                foreach (CyInst inst in sch.Insts)
                {
                    if (inst.ChildSchematic != null && !visited.TryGetValue(inst.ChildSchematic, out visitedDummy))
                    {
                        stack.Push(inst.ChildSchematic);
                        ++childrenToVisit;
                    }
                }

                // Reached again after its children are done, a parent finds no unvisited children
                // and emits its instances.
                if (childrenToVisit == 0)
                {
                    stack.Pop();
                    visited[sch] = true;
                    foreach (CyInst inst in sch.Insts)
                    {
                        yield return inst;
                    }
                }
            }
        }
        #endregion FullDesign

        #region Utility Zone

        /// <summary>
        /// The timestamp uses local time in culture-dependent short formats. The comment argument
        /// makes the banner valid in each output's syntax ("//", "--").
        /// </summary>
        private static void GenerateBanner(TextWriter dst, string comment, string dstFileName, string srcFileName)
        {
            dst.WriteLine("{0} ======================================================================", comment);
            dst.WriteLine("{0} {1} generated from {2}", comment, dstFileName, srcFileName);
            dst.WriteLine("{0} {1} at {2}", comment, DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString());
            dst.WriteLine("{0} This file is auto generated. ANY EDITS YOU MAKE MAY BE LOST WHEN THIS FILE IS REGENERATED!!!", comment);
            dst.WriteLine("{0} ======================================================================", comment);
            dst.WriteLine();
        }

        /// <summary>
        /// Dies are numbered from 1 in catalog order, but only among those passing the filter
        /// below. Each silicon revision's define carries the die's mapping value. EXPECT and ACTUAL
        /// both use the current die's index, and they and the revision EXPECT stay 0 if the current
        /// die or revision is not listed.
        /// </summary>
        private static void GenerateOldVerilogDefines(ICyDcDevice device, TextWriter dst)
        {
            dst.WriteLine("/* -- WARNING: The following section of defines are deprecated and will be removed in a future release -- */");
            string DIE_PREFIX = "CYDEV_CHIP_REV_";
            string CYDEV_CHIP_DIE_ = "CYDEV_CHIP_DIE_";
            int index = 1;

            ICyDcHardwareDie currentDie = device.HardwareDie;
            int currentDieIndex = 0;
            CyDcSiliconRev currentRev = device.Revision;
            int currentRevValue = 0;

            ICyDcCatalog deviceCatalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            foreach (ICyDcHardwareArchitecture hwArch in deviceCatalog.HardwareArchitectures)
            {
                foreach (ICyDcHardwareDie die in hwArch.HardwareDies)
                {
                    // For the M0S8 architecture, only the TMA4 and PrivoNo4A dies are listed. Every
                    // die of every other architecture is listed.
                    if (hwArch.Name != "M0S8" // Hide the old PrivoNo4x4 members now that we have the new PrivoNo4A
                        || die.Name == "TMA4"
                        || die.Name == "PrivoNo4A")
                    {
                        // index increases only for listed dies, so the first listed die is 1 and
                        // the second is 2, whatever is skipped between them.
                        dst.WriteLine("`define " + CYDEV_CHIP_DIE_ + die.Name.ToUpper() + " " + index);
                        if (die == currentDie)
                        {
                            currentDieIndex = index;
                        }
                        ++index;
                        foreach (CyDcSiliconRev siliconRev in die.SiliconRevisions)
                        {
                            dst.WriteLine("`define " + DIE_PREFIX + die.Name.ToUpper() + "_" + siliconRev + " " + die.GetSiliconRevMapping(siliconRev));
                            if (die == currentDie && currentRev == siliconRev)
                            {
                                currentRevValue = die.GetSiliconRevMapping(siliconRev);
                            }
                        }
                    }
                }
            }
            dst.WriteLine("`define " + CYDEV_CHIP_DIE_ + "EXPECT " + currentDieIndex);
            dst.WriteLine("`define " + DIE_PREFIX + "EXPECT " + currentRevValue);
            dst.WriteLine("`define " + CYDEV_CHIP_DIE_ + "ACTUAL " + currentDieIndex);
            dst.WriteLine("/* -- WARNING: The previous section of defines are deprecated and will be removed in a future release -- */");
        }

        /// <summary>
        /// Families are numbered from 1 in catalog order by LegacyName, and 0 is reserved for
        /// UNKNOWN. Members are numbered from 1 across all architectures and dies with no filter.
        /// The USED defines hold the current family's index, the current die's index and the
        /// current revision's mapping value, each 0 when not found. For example, a device in the
        /// third catalog family gets FAMILY_USED 3.
        /// </summary>
        private static void GenerateVerilogDefines(TextWriter dst, ICyDcDevice device)
        {
            string SILICON_PREFIX = "CYDEV_CHIP_REVISION_";
            string FAMILY_PREFIX = "CYDEV_CHIP_FAMILY_";
            string DIE_PREFIX = "CYDEV_CHIP_MEMBER_";

            #region MarketingFamily defines

            // Populate the Family defines
            int familyIndex = 1, memberIndex = 1, currentMarketingFamilyIndex = 0, currentDieIndex = 0;
            int actualMappingValue = 0;
            
            // Get the catalog
            CyDcPlugin plugin = CyDcPlugin.GetAppPlugin();
            ICyDcCatalog deviceCatalog = plugin.DeviceCatalog;
            
            // Convert our current object to a marketing family
            ICyDcMarketingFamily currentMarketingFamily = device.MarketingSeries.MarketingFamily;
            
            // Loop through all the families to populate the defines
            foreach (ICyDcMarketingFamily marketingGroup in deviceCatalog.MarketingFamilies)
            {
                if (marketingGroup == currentMarketingFamily)
                {
                    currentMarketingFamilyIndex = familyIndex;
                }
                dst.WriteLine("`define " + FAMILY_PREFIX + marketingGroup.LegacyName.ToUpper() + " " + familyIndex);
                familyIndex++;
            }
            #endregion

            #region Left over defines which are linked to the marketing arches

            {
                ICyDcHardwareDie currentDie = device.HardwareDie;
                CyDcSiliconRev currentRev = device.Revision;

                dst.WriteLine("`define " + FAMILY_PREFIX + "UNKNOWN 0");
                dst.WriteLine("`define " + DIE_PREFIX + "UNKNOWN 0");

                foreach (ICyDcHardwareArchitecture hwArch in deviceCatalog.HardwareArchitectures)
                {
                    foreach (ICyDcHardwareDie die in hwArch.HardwareDies)
                    {
                        if (die == currentDie)
                        {
                            currentDieIndex = memberIndex;
                        }
                        dst.WriteLine("`define " + DIE_PREFIX + die.MemberName.ToUpper() + " " + memberIndex);
                        // memberIndex runs on across architectures, so member numbers are unique
                        // across the whole catalog.
                        memberIndex++;

                        foreach (CyDcSiliconRev siliconRev in die.SiliconRevisions)
                        {
                            dst.WriteLine("`define " + SILICON_PREFIX + die.MemberName.ToUpper() + "_" + siliconRev + " " + die.GetSiliconRevMapping(siliconRev));
                            if (die == currentDie && currentRev == siliconRev)
                            {
                                actualMappingValue = die.GetSiliconRevMapping(siliconRev);
                            }
                        }
                    }
                }

                dst.WriteLine("`define " + FAMILY_PREFIX + "USED " + currentMarketingFamilyIndex);
                dst.WriteLine("`define " + DIE_PREFIX + "USED " + currentDieIndex);
                dst.WriteLine("`define " + SILICON_PREFIX + "USED " + actualMappingValue);
            }
            #endregion
        }

        /// <summary>
        /// Runs Verilog, control-file and SDC generation in that order, each only if the previous
        /// one succeeded, and returns the first error. analogArchSchematic affects only the Verilog
        /// step. The closing bookmark is written only when all three steps succeed.
        /// </summary>
        public static CyErr InvokeHDLGen(
            CyHdlOptions options, CyFullDesign fullDesign, CyReportFile rptFile, string analogArchSchematic = null)
        {
            CyBookmarkWriter bm = new CyBookmarkWriter(rptFile.ReportFileStream);

            bm.WriteStart("HDL generation results...");

            CyErr er = GenerateVerilogFromSchematic(fullDesign, options, analogArchSchematic);
            if (er.IsOk)
            {
                er = GenerateControlFileFromSchematic(fullDesign, options);
            }

            if (er.IsOk)
            {
                er = GenerateSdcFile(options, fullDesign);
            }

            if (er.IsOk)
            {
                bm.WriteEnd();
            }

            return er;
        }
        #endregion Utility Zone
    }
}
