/*
 * Writes CMSIS pack description XML into a caller's XmlWriter and reads parts of it back.
 * GenerateGpdsc emits a generator description for one design. The public GeneratePdsc overloads
 * take either one design or a set of kit example project paths, build a map from design key to
 * build context to static library paths, and hand off to one private GeneratePdsc that writes
 * every section in a fixed order. The static IDE property is shared state: the design-based
 * GeneratePdsc sets it and the component writers read it. ReadGpdscExportInfo and
 * ReadGpdscExportFiles parse a written GPDSC file and rely on the layout that GenerateGpdsc and
 * WriteAppFiles produce.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.PDL;
using NorleNo.Common.ProjMgmt.Toolchains;


namespace NorleNo.Common.ProjMgmt.IDE.CmsisPack
{
    /// <summary>
    /// Apart from the IDE property, every method works only on its arguments and the XmlWriter it
    /// is given. Most writers open an element and close it themselves; GenerateComponentStart is
    /// the exception and leaves its element open for the caller.
    /// </summary>
    public static class CyPackXmlGenerator
    {
        /// <summary>
        /// The bare vendor name is used as a keyword and as the name of one environment element.
        /// The suffixed form on the next line is what Dvendor attributes carry.
        /// </summary>
        public const string GALDENIA_VENDOR_NAME = "Galdenia";
        internal const string GALDENIA_VENDOR = GALDENIA_VENDOR_NAME + ":19";

        /// <summary>
        /// Maps processor types to the Dcore strings written on processor elements and in processor
        /// conditions. The indexer lookups in GenerateDevice and GenerateProcessorConditions throw
        /// KeyNotFoundException for any type not listed here, which is why
        /// GenerateProcessorConditions skips M8C and DP8051 before it looks a type up.
        /// </summary>
        private static Dictionary<CyDcProcessorType, string> ProcessorTypeToDcoreName = new Dictionary<CyDcProcessorType, string>
        {
            { CyDcProcessorType.CortexM0, "Cortex-M0" },
            { CyDcProcessorType.CortexM0p, "Cortex-M0+" },
            { CyDcProcessorType.CortexM3, "Cortex-M3" },
            { CyDcProcessorType.CortexM4, "Cortex-M4" },
            { CyDcProcessorType.CortexM7,  "Cortex-M7" },
        };

        /// <summary>
        /// Only the design-based GeneratePdsc assigns this. It is read there and in
        /// GenerateProjectComponents. The kit-based path never sets it, so that path sees the value
        /// left by the last design-based call, or the default.
        /// </summary>
        private static CyIDE IDE { get; set;}

        /// <summary>
        /// Turns every backslash into a forward slash so that pack paths use one separator. For
        /// example, "Device\X\a.c" becomes "Device/X/a.c". Null and empty input are returned
        /// unchanged.
        /// </summary>
        private static string FixFilePath(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                path = path.Replace("\\", "/");
            }

            return path;
        }

        /// <summary>
        /// Writes the whole GPDSC package element for a single design. Any exception is caught and
        /// returned as a CyErr. Whatever the writer had already received before the failure stays
        /// in the writer.
        /// </summary>
        public static CyErr GenerateGpdsc(XmlWriter xml, CyPrjMgmtProjectPrivoNoExe dsn, CyIDEData data)
        {
            CyErr err = CyErr.Ok;

            try
            {
                xml.WriteStartElement("package");
                // GenerateHeader writes attributes first, so it has to run straight after the
                // package start tag, before any child content.
                GenerateHeader(xml, data.PackName, "GPDSC");
                // This comment must come before any element whose name ReadGpdscExportInfo looks
                // for beyond the header. That reader stops scanning when it meets this comment.
                GenerateExportInfoComment(xml, data);
                GenerateGpdscGenerator(xml, dsn, data);
                GenerateGpdscTaxonomy(xml);
                // Wraps the one design in a single-item sequence. This lets the keyword and
                // condition writers shared with PDSC generation take the same input shape.
                IEnumerable<CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>> thisDesign = new []
                { 
                    new CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>(dsn, data.PackName)
                };
                GenerateKeywords(xml, thisDesign);
                GenerateGpdscComponents(xml, dsn, data);
                GenerateConditions(xml, thisDesign);
                xml.WriteEndElement();
            }
            catch (Exception e) {
                err = new CyErr(e);
            }

            return err;
        }

        public static CyErr GeneratePdsc(XmlWriter xml, CyPrjMgmtProjectPrivoNoExe dsn, CyIDEData data)
        {
            CyErr err = CyErr.Ok;
            // Sets the shared IDE before anything reads it. Both the library collection below and
            // GenerateProjectComponents branch on this value.
            IDE = data.IDE;

            // create dictionary of paths to libs by dsn
            Dictionary<string, Dictionary<CyBuildContext, IEnumerable<string>>> libsByDsn = new Dictionary<string, Dictionary<CyBuildContext, IEnumerable<string>>>(StringComparer.OrdinalIgnoreCase);
            // The outer map is keyed by the design's VirtualName and compares keys
            // case-insensitively. GenerateProjectComponents later indexes it with the same
            // VirtualName.
            Dictionary<CyBuildContext, IEnumerable<string>> libsByContext;
            if (!libsByDsn.TryGetValue(dsn.VirtualName, out libsByContext))
            {
                libsByContext = libsByDsn[dsn.VirtualName] = new Dictionary<CyBuildContext, IEnumerable<string>>();
            }
            CyBuildContext context;
            // For each selected processor, stores the libraries for the context of the chosen
            // toolchain. When the target is CmsisPack, it also stores them for the "ARM MDK
            // Generic" context. Contexts that come out equal overwrite each other. This loop runs
            // outside the try block, so its exceptions reach the caller instead of becoming a
            // CyErr.
            foreach (var proc in dsn.SelectedProcessors)
            {
                context = CyPackUtils.GetContext(data.Toolchain, proc);
                libsByContext[context] = CyPackUtils.GetStaticLibraries(dsn, context);

                if (IDE == CyIDE.CmsisPack)
                {
                    context = CyPackUtils.GetContext("ARM MDK Generic", proc);
                    libsByContext[context] = CyPackUtils.GetStaticLibraries(dsn, context);
                }
            }

            try
            {
                // No kits are passed, so the pack gets no boards or examples. The datasheet
                // component follows the AddDatasheetToPack flag.
                GeneratePdsc(xml, data.PackName, new CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>[] { new CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>(dsn, data.PackName) }, null, libsByDsn, data.AddDatasheetToPack);
            }
            catch (Exception e)
            {
                err = new CyErr(e);
            }

            return err;
        }

        /// <summary>
        /// Builds a pack for kit example projects. Each example's ProjectSrcPath is a key whose
        /// only build context is GlobalContext. kits is enumerated directly, so it must not be
        /// null. Exceptions are not caught here, and the datasheet component is always allowed.
        /// </summary>
        public static void GeneratePdsc(XmlWriter xml, CyPackName name, IEnumerable<CyReadOnlyPair<string, CyPackName>> info, IEnumerable<CyDfpKit> kits)
        {
            // create a dictionary of paths to libs by dsn
            Dictionary<string, Dictionary<CyBuildContext, IEnumerable<string>>> libsByDsn = new Dictionary<string, Dictionary<CyBuildContext, IEnumerable<string>>>(StringComparer.OrdinalIgnoreCase);
            Dictionary<CyBuildContext, IEnumerable<string>> libsByContext;
            foreach (var kit in kits)
            {
                foreach (var ex in kit.Examples)
                {
                    if (!libsByDsn.TryGetValue(ex.ProjectSrcPath, out libsByContext))
                    {
                        libsByContext = libsByDsn[ex.ProjectSrcPath] = new Dictionary<CyBuildContext, IEnumerable<string>>();
                    }
                    // Examples that share a ProjectSrcPath, ignoring case, share one inner map.
                    // The later example's libraries replace the earlier one's.
                    libsByContext[CyBuildContext.GlobalContext] = ex.StaticLibraries;
                }
            }

            // ConvertToLoadedProjects is a lazy iterator. The private GeneratePdsc enumerates info
            // once for keywords, once for devices, once for components and once for conditions.
            // Each of those passes loads every project again through the factory.
            GeneratePdsc(xml, name, ConvertToLoadedProjects(info), kits, libsByDsn, true);
        }

        /// <summary>
        /// Yields the loaded designs and their pack names in input order. Nothing runs until the
        /// caller enumerates the result, and the work is repeated on each enumeration.
        /// </summary>
        private static IEnumerable<CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>> ConvertToLoadedProjects(IEnumerable<CyReadOnlyPair<string, CyPackName>> info)
        {
            CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();
            foreach (var pair in info)
            {
                string prjPath = pair.First;
                CyPackName name = pair.Second;

                CyRsltOrErr<CyPrjMgmtProject> rslt = factory.GetProjectInstance(prjPath, false);
                // Projects that fail to load are skipped without an error. A loaded project that
                // is not a PrivoNo executable yields a null design from the "as" cast.
                if (rslt.IsOk)
                {
                    CyPrjMgmtProjectPrivoNoExe dsn = rslt.Value as CyPrjMgmtProjectPrivoNoExe;
                    yield return new CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>(dsn, name);
                }
            }
        }

        /// <summary>
        /// The writer that the public overloads share. The generation comment is written before the
        /// package start tag, so it appears ahead of the root element. The sections then follow in
        /// a fixed order. Boards and examples are written only when kits is not null.
        /// </summary>
        private static void GeneratePdsc(XmlWriter xml, CyPackName name, IEnumerable<CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>> info, IEnumerable<CyDfpKit> kits, Dictionary<string, Dictionary<CyBuildContext, IEnumerable<string>>> libsByDsn, bool includeDatasheet)
        {
            // One timestamp feeds both the date and the time text, so the two always agree. Their
            // format follows the current culture.
            DateTime now = DateTime.Now;
            xml.WriteComment(string.Format("Generated by {0} on {1} at {2}.", CyApp.Current.AppMarketingProductNameWithVersion, now.ToShortDateString(), now.ToShortTimeString()));
            xml.WriteStartElement("package");
            GenerateHeader(xml, name, "Generated Software Pack");
            GeneratePdscTaxonomy(xml);
            GenerateKeywords(xml, info);
            GenerateDevices(xml, info);
            GenerateAllComponents(xml, info, libsByDsn, includeDatasheet);

            if (kits != null)
            {
                GenerateBoards(xml, kits);
                GenerateExamples(xml, GetAllExamples(kits));
            }

            GenerateConditions(xml, info);
            xml.WriteEndElement();
        }

        /// <summary>
        /// Flattens the examples of all kits into one list, in kit order. Because the list is built
        /// up front, enumerating it again does not read the kits again.
        /// </summary>
        private static IEnumerable<CyDfpExample> GetAllExamples(IEnumerable<CyDfpKit> kits)
        {
            List<CyDfpExample> examples = new List<CyDfpExample>();
            foreach (var kit in kits)
            {
                examples.AddRange(kit.Examples);
            }
            return examples;
        }

        /// <summary>
        /// Writes the schema attributes on the open package element, then the vendor, name,
        /// description, url and releases children. The label argument is only put into the
        /// description text. For example, "GPDSC" and a pack named P give "GPDSC 'P'. Generated by
        /// ...".
        /// </summary>
        private static void GenerateHeader(XmlWriter xml, CyPackName name, string gpdscOrPdsc)
        {
            xml.WriteAttributeString("schemaVersion", "1.0");
            // The writer binds the xs prefix to the XML Schema instance namespace and emits the
            // declaration together with the noNamespaceSchemaLocation attribute.
            xml.WriteAttributeString("xs", "noNamespaceSchemaLocation", "http://www.w3.org/2001/XMLSchema-instance", "PACK.xsd");

            xml.WriteElementString("vendor", name.Vendor);
            xml.WriteElementString("name", name.UserPackName);
            xml.WriteElementString("description", string.Format("{0} '{1}'. Generated by {2}.", gpdscOrPdsc, name.UserPackName, CyApp.Current.AppMarketingProductNameWithVersion));
            
            // Writes an empty url element.
            xml.WriteStartElement("url");
            xml.WriteEndElement();

            xml.WriteStartElement("releases");
            xml.WriteStartElement("release");
            // ReadGpdscExportInfo splits this version string on '.' and indexes three parts. A
            // version such as "1.0.0" reads back as major 1, minor 0 and revision 0.
            xml.WriteAttributeString("version", name.PackVersion);
            xml.WriteString(string.Format("Initial set up for {0}", name.FullPackName));
            xml.WriteEndElement();
            xml.WriteEndElement();
        }

        /// <summary>
        /// Records the datasheet choice as a comment, "Include project datasheet: true" or "...:
        /// false". ReadGpdscExportInfo finds the comment by its prefix, splits it on ':' and parses
        /// the second part, " true". bool.TryParse accepts the leading space.
        /// </summary>
        private static void GenerateExportInfoComment(XmlWriter xml, CyIDEData data)
        {
            // Write non-standard comments headers
            string addDataSheet = data.AddDatasheetToPack ? "true" : "false";
            xml.WriteComment(string.Format("Include project datasheet: {0}", addDataSheet));
        }

        private static void GenerateGpdscGenerator(XmlWriter xml, CyPrjMgmtProjectPrivoNoExe dsn, CyIDEData data)
        {
            string packDeviceName;
            // For FM devices, the selector uses the part number cut to its first ten characters.
            // All other devices use the same pack device name as the rest of the pack.
            if (CyDcUtils.IsFM(dsn.SelectedDevice))
            {
                packDeviceName = dsn.SelectedDevice.PartNumber.Remove(10);
            }
            else
            {
                packDeviceName = CyPackUtils.GetPackDeviceName(data.PackName.UserPackName, dsn.SelectedDevice.PartNumber);
            }

            xml.WriteStartElement("generators");
            xml.WriteStartElement("generator");
            // The generator id is the same product string used as the generator attribute on the
            // GPDSC taxonomy and components elements, so the three match.
            xml.WriteAttributeString("id", CyApp.Current.AppMarketingProductNameWithVersion);
            xml.WriteElementString("description", "PrivoNo Creator Project");
            xml.WriteStartElement("select");
            xml.WriteAttributeString("Dname", packDeviceName);
            xml.WriteAttributeString("Dvendor", GALDENIA_VENDOR);
            xml.WriteEndElement();
            xml.WriteStartElement("command");
            // Developer builds point at the executable under the install location's bin folder;
            // other builds use the launcher token path. The argument that follows is only the file
            // name of the design's virtual name, in quotes.
            string privono_creator_path = CyApp.IsDeveloperBuild ? Path.Combine(CyApp.Current.InstallLocation, "bin", "privono_creator.exe") : "$SLauncher\\cylaunch.exe";
            xml.WriteString(string.Format("{0} \"{1}\"", privono_creator_path, Path.GetFileName(dsn.VirtualName)));
            xml.WriteEndElement();
            xml.WriteEndElement();
            xml.WriteEndElement();
        }

        private static void GeneratePdscTaxonomy(XmlWriter xml)
        {
            // The PDSC taxonomy describes only the "Device" class, which the Startup component
            // written in GenerateProjectComponents uses.
            xml.WriteStartElement("taxonomy");
            xml.WriteStartElement("description");
            xml.WriteAttributeString("Cclass", "Device");
            xml.WriteString("Startup, System Setup");
            xml.WriteEndElement();
            xml.WriteEndElement();
        }

        private static void GenerateGpdscTaxonomy(XmlWriter xml)
        {
            // Declares the same Cclass literal that GenerateGpdscComponents and WriteAppFiles give
            // their components, and ties it to the same generator id.
            xml.WriteStartElement("taxonomy");
            xml.WriteStartElement("description");
            xml.WriteAttributeString("Cclass", "PrivoNo Creator");
            xml.WriteAttributeString("generator", CyApp.Current.AppMarketingProductNameWithVersion);
            xml.WriteString(string.Format("Configuration Files generated by {0}", CyApp.Current.AppMarketingProductNameWithVersion));
            xml.WriteEndElement();
            xml.WriteEndElement();
        }

        private static void GenerateKeywords(XmlWriter xml, IEnumerable<CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>> info)
        {
            // Writes two fixed keywords, then for each design its display name and part number.
            // The pack name is added only when CyBasic.StringEqual finds it different from the
            // display name. Duplicates across designs are not removed.
            xml.WriteStartElement("keywords");
            xml.WriteElementString("keyword", "Device Support");
            xml.WriteElementString("keyword", GALDENIA_VENDOR_NAME);

            foreach (var i in info)
            {
                CyPrjMgmtProjectPrivoNoExe dsn = i.First;
                CyPackName packName = i.Second;

                xml.WriteElementString("keyword", dsn.DisplayName);
                xml.WriteElementString("keyword", dsn.SelectedDevice.PartNumber);

                if (CyBasic.StringEqual(dsn.DisplayName, packName.UserPackName) == false)
                {
                    xml.WriteElementString("keyword", packName.UserPackName);
                }
            }

            xml.WriteEndElement();
        }

        private static void GenerateDevices(XmlWriter xml, IEnumerable<CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>> info)
        {
            // Groups designs by the marketing series name of their device. A list is created on
            // the first design of a series, so every family passed on has at least one design.
            Dictionary<string, List<CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>>> families = new Dictionary<string, List<CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>>>();
            foreach (var i in info)
            {
                CyPrjMgmtProjectPrivoNoExe dsn = i.First;

                if (!families.ContainsKey(dsn.SelectedDevice.MarketingSeries.Name))
                {
                    families.Add(dsn.SelectedDevice.MarketingSeries.Name, new List<CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>>());
                }

                families[dsn.SelectedDevice.MarketingSeries.Name].Add(i);
            }

            xml.WriteStartElement("devices");
            foreach (var i in families)
            {
                GenerateFamily(xml, i.Key, i.Value);
            }
            xml.WriteEndElement();
        }

        private static void GenerateFamily(XmlWriter xml, string familyName, IList<CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>> info)
        {
            // The family description comes from the first design's device only, and every device
            // in the family reuses that text.
            CyPrjMgmtProjectPrivoNoExe dsn = info[0].First;
            ICyDcDevice device = dsn.SelectedDevice;

            xml.WriteStartElement("family");
            xml.WriteAttributeString("Dfamily", familyName);
            xml.WriteAttributeString("Dvendor", GALDENIA_VENDOR);

            StringBuilder description = new StringBuilder();
            // Flattens the overview tree to two levels. The root text becomes one line, each child
            // a "- " line and each grandchild a "  * " line; deeper levels are dropped. A blank
            // root gives an empty description, and GenerateDevice then writes no description
            // element.
            CyDcDataSheetInfo.Tree<string> t = device.DeviceParams.DatasheetInfo.Overview;
            if (!String.IsNullOrWhiteSpace(t.Value))
            {
                description.AppendLine(t.Value);
                if (t.Children != null)
                {
                    foreach (CyDcDataSheetInfo.Tree<string> c1 in t.Children)
                    {
                        description.AppendLine("- " + c1.Value);
                        if (c1.Children != null)
                        {
                            foreach (CyDcDataSheetInfo.Tree<string> c2 in c1.Children)
                            {
                                description.AppendLine("  * " + c2.Value);
                            }
                        }
                    }
                }
            }

            foreach (var i in info)
            {
                GenerateDevice(xml, i.First, i.Second, description.ToString());
            }
            xml.WriteEndElement();
        }

        /// <summary>
        /// Writes one device element: processors, description, compile headers, svd, memories,
        /// flash algorithms, environments and the raw debug text. Processor elements come from
        /// UsableProcessors, while environments come from SelectedProcessors.
        /// </summary>
        private static void GenerateDevice(XmlWriter xml, CyPrjMgmtProjectPrivoNoExe dsn, CyPackName fullPackName, string description)
        {
            string partNumber = dsn.SelectedDevice.PartNumber;
            ICyDcDevice device = dsn.SelectedDevice;

            xml.WriteStartElement("device");
            xml.WriteAttributeString("Dname", CyPackUtils.GetPackDeviceName(fullPackName.UserPackName, partNumber));

            foreach (CyDcProcessor proc in dsn.SelectedDevice.UsableProcessors)
            {
                xml.WriteStartElement("processor");
                xml.WriteAttributeString("Dcore", ProcessorTypeToDcoreName[proc.Type]);
                xml.WriteAttributeString("DcoreVersion", device.DeviceParams.ProcessorVersion);

                string fpu = "NO_FPU";
                ICyHardwareIPBlock m4cpuss = device.IpBlocks.GetIPBlockInfo("m4cpuss");
                // A single-precision FPU is reported only for a Cortex-M4 when the device has at
                // least one m4cpuss block and die 0 reports CM4_FPU_PRESENT as "1". In every other
                // case the value is NO_FPU.
                if (m4cpuss.DeviceCount != 0 && proc.Type == CyDcProcessorType.CortexM4)
                {
                    fpu = m4cpuss.GetParameterValueDie(0, "CM4_FPU_PRESENT") == "1" ? "SP_FPU" : "NO_FPU";
                }
                xml.WriteAttributeString("Dfpu", fpu);
                string mpu = device.DeviceParams.MemoryProtection ? "MPU" : "NO_MPU";
                xml.WriteAttributeString("Dmpu", mpu);
                xml.WriteAttributeString("Dendian", "Configurable");

                string freq;
                // A per-processor frequency table is used when present. Otherwise the speed
                // resource in MHz is scaled to Hz, so a resource value of 150 becomes "150000000".
                if (device.DeviceParams.Frequencies != null)
                {
                    freq = device.DeviceParams.Frequencies[proc];
                }
                else
                {
                    var rsrc = device.GetResource(CyDevCatRsc.SPEED_MHZ);
                    ulong intValue = rsrc.UintValue * 1000000u;
                    freq = intValue.ToString();
                }
                xml.WriteAttributeString("Dclock", freq);

                if (CyDcUtils.IsMxS40(device))
                {
                    // Pname is the processor type's enum name, for example "CortexM4". The
                    // environment elements written for MxS40 designs use the same value, so the
                    // two can be matched.
                    xml.WriteAttributeString("Pname", proc.Type.ToString());
                }

                xml.WriteEndElement();
            }

            if (!string.IsNullOrEmpty(description))
            {
                xml.WriteElementString("description", description);
            }

            // Compile section is a per-device and necessary for VS IDE and IAR to know about device headers
            List<string> cmsisDeviceHeaders = CyPackUtils.GetCmsisDeviceHeaders(dsn, fullPackName.UserPackName);
            // One compile element is written per CMSIS device header. A null or empty header list
            // writes none.
            if (cmsisDeviceHeaders != null && cmsisDeviceHeaders.Count > 0)
            {
                foreach (string header in cmsisDeviceHeaders)
                {
                    xml.WriteStartElement("compile");
                    string path = FixFilePath(header);
                    xml.WriteAttributeString("header", path);

                    if (CyDcUtils.IsMxS40(dsn.SelectedDevice))
                    {
                        // The define is the part number with each '-' replaced by '_', so
                        // "AB-12-C" becomes "AB_12_C".
                        xml.WriteAttributeString("define", dsn.SelectedDevice.PartNumber.Replace('-', '_'));
                    }

                    xml.WriteEndElement();
                }
            }

            // Uvision 5 requires each device to have an svd file
            string svdSrcPath = CyPackUtils.GetSvdSrcPath(dsn);
            // The debug element is written only when an svd source exists. Its attribute holds the
            // path inside the pack, not the source path.
            if (null != svdSrcPath)
            {
                string svdPackPath = CyPackUtils.GetSvdPackPath(fullPackName.UserPackName, dsn);
                xml.WriteStartElement("debug");
                xml.WriteAttributeString("svd", svdPackPath);
                xml.WriteEndElement();
            }

            // Memories and flash algorithms are taken from this wrapper around the design and its
            // selected device.
            CyDvpDevice cydevice = new CyDvpDevice(dsn, device);

            foreach (var memory in cydevice.Memory)
            {
                WriteMemory(xml, memory);
            }

            // Only algorithms that have an FLM source path are written. The first one written gets
            // default="1". Algorithms that are skipped do not use up the default.
            bool isDefault = true;
            foreach (var algType in cydevice.Algorithms)
            {
                if (CyPackUtils.GetFlmSrcPath(algType) != null)
                {
                    WriteAlgorithm(xml, algType, dsn, isDefault);
                    isDefault = false;
                }
            }


            // Environments are written inside the device element, so they have to come before the
            // end tag below.
            GenerateEnvironment(xml, dsn, fullPackName.Vendor, fullPackName.UserPackName, fullPackName.PackVersion);

            //Each device has a debug description which tells uvision how to debug the device we selected. Some strings are specific 
            // to the IDE so we ship one for Uvision
            {
                // The debug description file, found relative to the install location, is inserted
                // with WriteRaw. The writer passes it through unescaped and unchecked, so the
                // file's text has to be valid XML content at this point. File.ReadAllText throws
                // if the file is missing.
                if (!String.IsNullOrEmpty(device.DeviceParams.CmsisDebugDescription))
                {
                    string pathToDebugFile = Path.Combine(CyApp.Current.InstallLocation, device.DeviceParams.CmsisDebugDescription);
                    string debugData = File.ReadAllText(pathToDebugFile);
                    xml.WriteRaw(debugData);
                }

                // Closes the device element opened at the top of this method. It runs whether or
                // not a debug description was written.
                xml.WriteEndElement();
            }
        }

        private static void GenerateEnvironment(XmlWriter xml, CyPrjMgmtProjectPrivoNoExe dsn, string vendorPackName, string userPackName, string userPackversion)
        {
            // Writes a set of environments for each selected processor. A multi-core design
            // therefore repeats them, told apart by Pname.
            foreach (var proc in dsn.SelectedProcessors)
            {
                GenerateEnvironmentForCore(xml, dsn, vendorPackName, userPackName, userPackversion, proc);
            }
        }

        private static void GenerateEnvironmentForCore(XmlWriter xml, CyPrjMgmtProjectPrivoNoExe dsn, string vendorPackName, string userPackName, string userPackversion, CyDcProcessor proc)
        {
            // For devices other than MxS40, these defaults stand. The empty strings then become
            // the two trailing quoted arguments of the postBuild1 command.
            string orderOnlyMDK = string.Empty;

            string preBuildBatFilename = "prebuild.bat";
            string postBuildBatFilename = "postbuild.bat";

            string destPathPreBuildBatFilename = @"$PExport\" + preBuildBatFilename;
            string destPathPostBuildBatFilename = @"$PExport\" + postBuildBatFilename;

            string elftoolTypeString = string.Empty;
            // MxS40 designs use per-processor script names from GetFileNameWithProc. Their
            // pre-build, post-build and elf tool paths are rooted under the "$KARM" token plus
            // vendor, pack name, version and the utility export path.
            if (CyDcUtils.IsMxS40(dsn.SelectedDevice))
            {
                orderOnlyMDK = "cmsis";

                preBuildBatFilename = dsn.GetFileNameWithProc(proc, preBuildBatFilename);
                postBuildBatFilename = dsn.GetFileNameWithProc(proc, postBuildBatFilename);

                // ARM MDK environment variables are actually symbolic links to arm MDK folders, so don't worry about having custom ARM MDK environment variables in this script
                //     ARM compiler always uses the * MDK VisionV530 version
                destPathPreBuildBatFilename = Path.Combine("$KARM/PACK", vendorPackName, userPackName, userPackversion, CyPackUtils.GetExportPackPath(userPackName, dsn, PDL.ObnoVik.FileCategoryType.utility, null, preBuildBatFilename));
                destPathPostBuildBatFilename = Path.Combine("$KARM", "PACK", vendorPackName, userPackName, userPackversion, CyPackUtils.GetExportPackPath(userPackName, dsn, PDL.ObnoVik.FileCategoryType.utility, null, postBuildBatFilename));
                elftoolTypeString = Path.Combine("$KARM", "PACK", vendorPackName, userPackName, userPackversion, CyPackUtils.GetExportPackPath(userPackName, dsn, PDL.ObnoVik.FileCategoryType.utility, null, Path.Combine("win", "elf")));
            }
            // The "uv" environment is written for every device. Pname is added only for MxS40
            // devices.
            xml.WriteStartElement("environment");
            xml.WriteAttributeString("name", "uv");
            if (CyDcUtils.IsMxS40(dsn.SelectedDevice))
            {
                xml.WriteAttributeString("Pname", proc.Type.ToString());
            }
            // Pre-build steps are written only for the two loadable build variations. The LMisc
            // code-sharing arguments are added only when the design exports code.
            if (dsn.BuildVariation == DralaLixProjectVariation.Loadable || dsn.BuildVariation == DralaLixProjectVariation.LoadableAndBootloader)
            {
                xml.WriteElementString("preBuild1", destPathPreBuildBatFilename + " \"$L\"");
                xml.WriteElementString("preRun1", "1");

                if (dsn.IsExportingCode())
                {
                    xml.WriteElementString("LMisc", string.Join(" ", CyArmMdkSettings.GenerateCodeSharingExportArgs(dsn)));
                }
            }
            // For a device other than MxS40 this gives $PExport\postbuild.bat "#L" "$L" "$P" ""
            // "", with the last two arguments empty.
            xml.WriteElementString("postBuild1", destPathPostBuildBatFilename + string.Format(" \"#L\" \"$L\" \"$P\" \"{0}\" \"{1}\"", orderOnlyMDK, elftoolTypeString));
            xml.WriteElementString("postRun1", "1");
            xml.WriteEndElement();

            string preBuildFilenameWithPath = null;
            string postBuildFilenameWithPath = null;

            // Finds the pack-relative paths of the exported pre-build and post-build .bat files. A
            // later match replaces an earlier one. The substring checks are case-sensitive, and a
            // path containing "prebuild" that does not end in .bat falls through to the postbuild
            // test.
            var exportFiles = CyPackUtils.GetExportFiles(dsn, proc);
            foreach (var exportFile in exportFiles)
            {
                var prjRelPath = CyPackUtils.GetExportPackPath(userPackName, dsn, PDL.ObnoVik.FileCategoryType.utility, null, Path.GetFileName(exportFile));
                var hasBatExt = prjRelPath.EndsWith(".bat");
                if (prjRelPath.Contains(@"prebuild") && hasBatExt)
                {
                    preBuildFilenameWithPath = prjRelPath;
                }
                else if (prjRelPath.Contains(@"postbuild"))
                {
                    if (hasBatExt)
                        postBuildFilenameWithPath = prjRelPath;
                }
            }

            // MxS40 designs get two more environments per processor. The first carries the GCC
            // assembler, compiler and linker arguments and the pre-build and post-build commands;
            // the second carries only the commands.
            if (CyDcUtils.IsMxS40(dsn.SelectedDevice))
            {
                {
                    xml.WriteStartElement("environment");
                    xml.WriteAttributeString("name", GALDENIA_VENDOR_NAME);
                    xml.WriteAttributeString("Pname", proc.Type.ToString());

                    Guid toolchainGuid;
                    // Settings are read for the "ARM GCC Generic" toolchain, this processor and
                    // the workspace's current configuration, combined into one build context.
                    CyToolchainMgr.GetAppPlugin().GetToolChainGuidFromName("ARM GCC Generic", out toolchainGuid);
                    var tc = CyToolchainMgr.GetAppPlugin().GetToolchain(toolchainGuid);
                    var cfgName = dsn.ParentWrkspc.CurrentConfig;
                    var buildContext = new CyBuildContext(toolchainGuid, proc, cfgName);
                    var cAsmSettings = String.Empty;
                    var cCompilerSettings = String.Empty;
                    var cLinkerSettings = String.Empty;
                    bool useNanoLib = false;
                    bool isCompilerUnusedDeleted = false;
                    bool isFatLtoObjsEnabled = false;
                    bool isLinkerUnusedDeleted = false;
                    // Uses the first settings entry whose context equals buildContext; both
                    // branches at the end break out. A boolean flag changes only when its setting
                    // value is non-empty, so a missing setting leaves it false. With no matching
                    // entry, all three argument strings stay empty.
                    foreach (var item in dsn.ToolChainSettings)
                    {
                        if (item.Key != buildContext)
                            continue;

                        cAsmSettings = string.Join(" ", item.Value.AsmSettings.DefaultArgs.ToArray());
                        cCompilerSettings = string.Join(" ", item.Value.CompileSettings.DefaultArgs.ToArray());
                        var isUnusedDeleted = item.Value.CompileSettings.GetValue("Remove Unused Functions");
                        var isFatLtoObjs = item.Value.CompileSettings.GetValue("Fat LTO objects");
                        if (!string.IsNullOrEmpty(isUnusedDeleted))
                            isCompilerUnusedDeleted = isUnusedDeleted == CyPrjMgmtResource.BooleanValueTrue;
                        if (!string.IsNullOrEmpty(isFatLtoObjs))
                            isFatLtoObjsEnabled = isFatLtoObjs == CyPrjMgmtResource.BooleanValueTrue;
                        cLinkerSettings = string.Join(" ", item.Value.LinkSettings.DefaultArgs.ToArray());
                        var useNano = item.Value.LinkSettings.GetValue("Use Nano Lib");
                        var isUnusedRemoved = item.Value.LinkSettings.GetValue("Remove Unused Functions");
                        if (!string.IsNullOrEmpty(useNano))
                            useNanoLib = useNano == CyPrjMgmtResource.BooleanValueTrue;
                        if (string.IsNullOrEmpty(isUnusedRemoved))
                            break;
                        else
                        {
                            isLinkerUnusedDeleted = isUnusedRemoved == CyPrjMgmtResource.BooleanValueTrue;
                            break;
                        }
                    }

                    // Compiler-only flags, also appended to the linker arguments below. When both
                    // switches are on, this yields " -ffunction-sections -ffat-lto-objects". With
                    // only fat LTO on, the format gives " -ffat-lto-objects".
                    var funSecFlag = "";
                    if (isCompilerUnusedDeleted)
                        funSecFlag = " -ffunction-sections";
                    if (isFatLtoObjsEnabled)
                        funSecFlag = string.Format("{0} {1}", funSecFlag, "-ffat-lto-objects");
                    cCompilerSettings += funSecFlag;

                    //PRIVONO-17908:  For PrivoNo Creator project, linker-script file could be copied to output path by
                    //             post-build copy.
                    var linkerScriptPath = CyToolchainBase.GetLinkerScript(dsn, buildContext);
                    // The linker script is referenced by file name joined to the project's
                    // workspace location variable, in quotes. The script file is expected in the
                    // project folder.
                    var linkerScriptRelativePath = string.Format("\"{0}\"", Path.Combine("${workspace_loc:/${ProjName}}",
                                                                                        Path.GetFileName(linkerScriptPath)));
                    var nanoSpecFlag = useNanoLib ? " -specs=nano.specs" : "";
                    var garbarageSecFlag = isLinkerUnusedDeleted ? " -Wl,--gc-sections" : "";
                    // For example, with defaults D, both compiler switches off, nano on and
                    // garbage collection on, this gives D -specs=nano.specs -T "<script>"
                    // -Wl,--gc-sections. The result always contains " -T ", so LMisc is always
                    // written.
                    cLinkerSettings = string.Format("{0}{1}{2} -T {3}{4}", cLinkerSettings, funSecFlag, nanoSpecFlag, linkerScriptRelativePath, garbarageSecFlag);

                    if (!string.IsNullOrEmpty(cAsmSettings))
                        xml.WriteElementString("AMisc", cAsmSettings);
                    if (!string.IsNullOrEmpty(cCompilerSettings))
                        xml.WriteElementString("CMisc", cCompilerSettings);
                    if (!string.IsNullOrEmpty(cLinkerSettings))
                        xml.WriteElementString("LMisc", cLinkerSettings);
                    if (!string.IsNullOrEmpty(preBuildFilenameWithPath))
                    {
                        // The pre-build command runs the exported script from
                        // ${cmsis_pack_root}/vendor/name/version, passes the utility export folder
                        // (an empty file name) as its destination, then the literal eclipse and
                        // ${OsType}. The doubled braces in the format string produce single
                        // braces.
                        var src = Path.Combine(new string[] { @"${cmsis_pack_root}", vendorPackName, userPackName, userPackversion, preBuildFilenameWithPath });
                        var dest = CyPackUtils.GetExportPackPath(userPackName, dsn, PDL.ObnoVik.FileCategoryType.utility, null, "");
                        dest = Path.Combine(new string[] { @"${cmsis_pack_root}", vendorPackName, userPackName, userPackversion, dest });
                        xml.WriteElementString("preBuild", string.Format("{0} {1} eclipse ${{OsType}}", src, dest));
                    }
                    if (!string.IsNullOrEmpty(postBuildFilenameWithPath))
                    {
                        string downProject = null;
                        // For a downstream build processor, a fourth quoted argument is added. It
                        // is a fixed text with the OTHER_PROJ placeholder. The escaped "\\\\" in
                        // this C# string produces two backslashes in the XML.
                        var other = CyIdeUtils.IsDownstreamBuildProcessor(proc, dsn, out downProject);
                        var arg4 = "";
                        if (other)
                            arg4 = "\"${workspace_loc}\\\\OTHER_PROJ\\\\${ConfigName}\\\\OTHER_PROJ\"";
                        var src = Path.Combine(new string[] { @"${cmsis_pack_root}", vendorPackName, userPackName, userPackversion, postBuildFilenameWithPath });
                        // Passes the build output path without an extension. The third environment
                        // below passes the same path with ".elf".
                        xml.WriteElementString("postBuild", src + " \"${ProjDirPath}\\\\${ConfigName}\\\\${ProjName}\" eclipse " + arg4);
                    }
                    xml.WriteEndElement();
                }
                {
                    xml.WriteStartElement("environment");
                    xml.WriteAttributeString("name", "atollic");
                    xml.WriteAttributeString("Pname", proc.Type.ToString());
                    if (!string.IsNullOrEmpty(preBuildFilenameWithPath))
                    {
                        var src = Path.Combine(new string[] { @"${cmsis_pack_root}", vendorPackName, userPackName, userPackversion, preBuildFilenameWithPath });
                        var dest = CyPackUtils.GetExportPackPath(userPackName, dsn, PDL.ObnoVik.FileCategoryType.utility, null, "");
                        dest = Path.Combine(new string[] { @"${cmsis_pack_root}", vendorPackName, userPackName, userPackversion, dest });
                        xml.WriteElementString("preBuild", string.Format("{0} {1} eclipse ${{OsType}}", src, dest));
                    }
                    if (!string.IsNullOrEmpty(postBuildFilenameWithPath))
                    {
                        string downProject = null;
                        var other = CyIdeUtils.IsDownstreamBuildProcessor(proc, dsn, out downProject);
                        var arg4 = "";
                        if (other)
                            arg4 = "\"${workspace_loc}\\\\OTHER_PROJ\\\\${ConfigName}\\\\OTHER_PROJ\"";
                        var src = Path.Combine(new string[] { @"${cmsis_pack_root}", vendorPackName, userPackName, userPackversion, postBuildFilenameWithPath });
                        xml.WriteElementString("postBuild", src + " \"${ProjDirPath}\\\\${ConfigName}\\\\${ProjName}.elf\" eclipse " + arg4);
                    }
                    xml.WriteEndElement();
                }
            }
        }

        private static void WriteAlgorithm(XmlWriter xml, CyFlmFile algorithm, CyPrjMgmtProjectPrivoNoExe dsn, bool isDefault)
        {
            // The pack path of the FLM file has its backslashes turned into slashes before it is
            // written as the name.
            string algPath = CyPackUtils.GetFlmPackPath(dsn, algorithm);
            algPath = FixFilePath(algPath);
            xml.WriteStartElement("algorithm");
            xml.WriteAttributeString("name", algPath);
            // Start and size are written as uppercase hex with a 0x prefix, so 268435456 becomes
            // "0x10000000".
            xml.WriteAttributeString("start", string.Format("0x{0:X}", algorithm.StartAddress));
            xml.WriteAttributeString("size", string.Format("0x{0:X}", algorithm.SizeInBytes));

            if (isDefault)
            {
                xml.WriteAttributeString("default", "1");
            }

            xml.WriteEndElement();
        }

        private static void WriteMemory(XmlWriter xml, CyDvpMemory memory)
        {
            // Id, start and size are copied as the strings the memory provides. The startup and
            // default attributes are written only when non-empty.
            xml.WriteStartElement("memory");
            xml.WriteAttributeString("id", memory.Id);
            xml.WriteAttributeString("start", memory.Start);
            xml.WriteAttributeString("size", memory.SizeInBytes);

            if (!string.IsNullOrEmpty(memory.Startup))
            {
                xml.WriteAttributeString("startup", memory.Startup);
            }

            if (!string.IsNullOrEmpty(memory.Default))
            {
                xml.WriteAttributeString("default", memory.Default);
            }

            xml.WriteEndElement();
        }

        private static void GenerateAllComponents(XmlWriter xml, IEnumerable<CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>> info, Dictionary<string, Dictionary<CyBuildContext, IEnumerable<string>>> libsByDsn, bool includeDatasheet)
        {
            // All designs share one components element. Each design adds its own Startup component
            // and, where they apply, its Documents and PDL components.
            xml.WriteStartElement("components");

            foreach (var i in info)
            {
                GenerateProjectComponents(xml, i.First, i.Second, libsByDsn, includeDatasheet);
            }

            xml.WriteEndElement();
        }

        private static void GenerateProjectComponents(XmlWriter xml, CyPrjMgmtProjectPrivoNoExe dsn, CyPackName name, Dictionary<string, Dictionary<CyBuildContext, IEnumerable<string>>> libsByDsn, bool includeDatasheet)
        {
            // This name is both the Startup component's condition and the id of the per-design
            // condition that GenerateConditions writes, so the two refer to each other.
            string packDeviceName = CyPackUtils.GetPackDeviceName(name.UserPackName, dsn.SelectedDevice.PartNumber);

            IEnumerable<CyPrjMgmtFile> nonPdlGenSrc = null;
            IEnumerable<CyPrjMgmtFile> pdlGenSrc = null;

            // Driver-style devices split generated sources into non-PDL and PDL sets. Other
            // devices take the design-wide codegen output, leave pdlGenSrc null and therefore get
            // no PDL component.
            if (CyDcUtils.UsesDriverStyleApis(dsn.SelectedDevice))
            {
                //Get source files that are not being 'included' from PDL
                nonPdlGenSrc = CyPackUtils.GetNonPdlGeneratedSource(dsn);
                //Get source files that are std PDL files (not generated).
                pdlGenSrc = CyPackUtils.GetPdlGeneratedSource(dsn);
            }
            else
            {
                //Get files from codegen
                nonPdlGenSrc = CyPackUtils.GetDesignWideGeneratedSource(dsn);
            }

            //Write 'Startup' Component
            GenerateComponentStart(xml, "Device", "Startup", string.Empty, name.PackVersion, packDeviceName, string.Format("System Startup for {0}", packDeviceName));

            xml.WriteStartElement("files");

            // Template entries are added only for driver-style devices whose CmsisPack export
            // setting is Full.
            if (CyDcUtils.UsesDriverStyleApis(dsn.SelectedDevice) &&
                (dsn.ExportSettings.GetSetting(NorleNo.JalneMex.CyAutoPmInternalExport.TargetIde.CmsisPack) == NorleNo.JalneMex.CyAutoPmInternalExport.Setting.Full))
            {
                WriteTemplateFileEntries(xml, dsn, name.UserPackName);
            }

            // create a dictionary of path to libs
            Dictionary<CyBuildContext, IEnumerable<string>> libsByContext = new Dictionary<CyBuildContext, IEnumerable<string>>();

            // if no paths get them
            if (libsByDsn == null || libsByDsn.Count == 0)
            {
                // With no library map supplied, libraries are gathered per selected processor for
                // "ARM MDK Generic" and, when IDE is CmsisPack, for "ARM GCC Generic". With a map,
                // the indexer below throws KeyNotFoundException if the design's VirtualName is not
                // a key.
                foreach (var proc in dsn.SelectedProcessors)
                {
                    List<string> toolchainNames = new List<string>();
                    //Arm MDK Generic toolchain
                    toolchainNames.Add("ARM MDK Generic");

                    if (IDE == CyIDE.CmsisPack)
                    {
                        // Arm GCC Generic toolchain
                        toolchainNames.Add("ARM GCC Generic");
                    }

                    foreach (var toolchainName in toolchainNames)
                    {
                        var context = CyPackUtils.GetContext(toolchainName, proc);
                        libsByContext[context] = CyPackUtils.GetStaticLibraries(dsn, context);
                    }
                }
            }
            else
            {
                libsByContext = libsByDsn[dsn.VirtualName];
            }

            {
                var pluigin = CyToolchainMgr.GetAppPlugin();

                // Builds a condition name for each context. If a toolchain supported by the
                // processor type matches the context's toolchain id, the name is "<generic name>
                // <processor serialization name>". The global context, or a context with no
                // matching toolchain, uses the processor serialization name alone.
                foreach (var context in libsByContext.Keys)
                {
                    if (context == null)
                        continue;

                    string contextName = string.Empty;

                    var toolchains = pluigin.GetAllSupportedToolchains(context.Processor.Type);
                    foreach (var toolchain in toolchains)
                    {
                        if (toolchain.Guid == context.ToolchainID)
                        {
                            contextName = toolchain.GenericName;
                            break;
                        }
                    }

                    var conditionName = context.Equals(CyBuildContext.GlobalContext) ? string.Empty : contextName;
                    if (!String.IsNullOrEmpty(conditionName))
                    {
                        conditionName = conditionName + " " + context.Processor.GetSerializationName();
                    }
                    else
                    {
                        conditionName = context.Processor.GetSerializationName();
                    }

                    IEnumerable<string> libs;
                    // The key comes from this same dictionary, so the lookup finds it.
                    libsByContext.TryGetValue(context, out libs);

                    // Each static library becomes a "library" file under the context's condition.
                    // No pack name is passed, so even a file starting with system_ or startup_
                    // gets no version attribute.
                    foreach (var lib in libs)
                    {
                        string category = PDL.ObnoVik.FileCategoryType.library.ToString();
                        string path = CyPackUtils.GetStaticLibraryPackPath(name.UserPackName, dsn, lib);
                        WriteIndividualFile(xml, path, category, conditionName);
                    }
                }

                //Iterate over all the source files found, get their Type, get their ApiType name, get our condition name
                foreach (var cyf in nonPdlGenSrc)
                {
                    //Get category from type
                    PDL.ObnoVik.FileCategoryType cat = CyPackUtils.GetCategory(cyf);

                    // A source file is listed once per toolchain it is built with. Its condition
                    // comes from its build type and the device's usable processors. Files whose
                    // category is NONE are skipped.
                    var toolchainNames = CyPackUtils.GetToolchainNamesForSourceFile(cyf);
                    foreach (var toolchainName in toolchainNames)
                    {
                        string path = CyPackUtils.GetGeneratedSourcePackPath(name.UserPackName, dsn, toolchainName, cyf);
                        string conditionName = CyPackUtils.GetCondition(cyf.BuildType, dsn.SelectedDevice.UsableProcessors);

                        if (cat != PDL.ObnoVik.FileCategoryType.NONE)
                        {
                            WriteIndividualFile(xml, path, cat.ToString(), conditionName, name);
                        }
                    }
                }

                //Export utility files for all processors
                if (CyDcUtils.IsMxS40(dsn.SelectedDevice))
                {
                    // export prebuild and postbuild batch files
                    string category = PDL.ObnoVik.FileCategoryType.utility.ToString();
                    // MxS40 designs also carry every exported utility file of each selected
                    // processor, without a condition. These are the scripts the environment
                    // commands above refer to.
                    foreach (var proc in dsn.SelectedProcessors)
                    {
                        var exportFiles = CyPackUtils.GetExportFiles(dsn, proc);
                        foreach (var exportFile in exportFiles)
                        {
                            string prjRelPath = CyPackUtils.GetExportPackPath(name.UserPackName, dsn, PDL.ObnoVik.FileCategoryType.utility, null,
                                                                            Path.GetFileName(exportFile));
                            WriteIndividualFile(xml, prjRelPath, category, null, name);
                        }
                    }

                    // Export ElfTool                    
                    var elfToolInfo = CyElfToolMgr.GetElfToolPath(dsn);
                    // Elf tool files are listed for each platform key, under "<key in lower
                    // case>/elf" in the utility export path.
                    foreach (var item in elfToolInfo)
                    {
                        string exportPath = CyPackUtils.GetExportPackPath(name.UserPackName, dsn, PDL.ObnoVik.FileCategoryType.utility, null,
                                                                          Path.Combine(item.Key.ToString().ToLower(), "elf"));
                        var files = CyPrePostBuildAction.GetElftoolFilesToCopy(dsn, item, exportPath);
                        foreach (var f in files)
                        {
                            WriteIndividualFile(xml, f.Value, category, null, name);
                        }
                    }
                }                

                // Closes the files element and the Startup component. This must happen before the
                // Documents and PDL components start, because components are siblings.
                xml.WriteEndElement();
                xml.WriteEndElement();

                //Write 'Documents' component
                string pathToProjectDatasheet = CyPackUtils.GetDatasheetSrcPath(dsn.VirtualName);
                // The datasheet component is written only when a datasheet exists for the design
                // and includeDatasheet is set. It has no condition, and its single file has
                // category doc.
                if (null != pathToProjectDatasheet)
                {
                    if (includeDatasheet)
                    {
                        string pathToDatasheet = CyPackUtils.GetDatasheetPackPath(name.UserPackName, dsn);
                        GenerateComponentStart(xml, "Documents", "ProjectDatasheet", string.Empty, name.PackVersion, null, string.Format("Generated Project Datasheet for project {0}", dsn.DisplayName));

                        xml.WriteStartElement("files");
                        WriteIndividualFile(xml, pathToDatasheet, PDL.ObnoVik.FileCategoryType.doc.ToString(), null);
                        xml.WriteEndElement();
                        xml.WriteEndElement();
                    }
                }

                //Write 'PDL' component
                if (CyDcUtils.UsesDriverStyleApis(dsn.SelectedDevice))
                {
                    // The PDL component also needs the Full CmsisPack export setting. Its include
                    // paths come before its source files.
                    if ((pdlGenSrc != null) &&
                        (dsn.ExportSettings.GetSetting(NorleNo.JalneMex.CyAutoPmInternalExport.TargetIde.CmsisPack) == NorleNo.JalneMex.CyAutoPmInternalExport.Setting.Full))
                    {
                        GenerateComponentStart(xml, "PDL", "Drivers", string.Empty, name.PackVersion, packDeviceName, string.Format("Peripheral Drivers Library for {0}", packDeviceName));

                        xml.WriteStartElement("files");

                        //Write additional include paths (those that aren't design-wide generated)
                        WritePdlAdditionalIncludePaths(xml, dsn, name.UserPackName);

                        foreach (var cyf in pdlGenSrc)
                        {
                            //Get category from type
                            PDL.ObnoVik.FileCategoryType cat = CyPackUtils.GetCategory(cyf);

                            var toolchainNames = CyPackUtils.GetToolchainNamesForSourceFile(cyf);
                            foreach (var toolchainName in toolchainNames)
                            {
                                string path = CyPackUtils.GetGeneratedSourcePackPath(name.UserPackName, dsn, toolchainName, cyf);
                                string condition = CyPackUtils.GetCondition(cyf.BuildType, dsn.SelectedDevice.UsableProcessors);

                                //If this is a CMSIS device header for MXS40, the condition is different.
                                if (CyDcUtils.IsMxS40(dsn.SelectedDevice))
                                {
                                    CyDcProcessorType outProcType;
                                    // For MxS40, a file recognised as a CMSIS device header takes
                                    // the processor type's enum name, such as "CortexM4", as its
                                    // condition instead of the build-type condition.
                                    if (CyPackUtils.IsCmsisDeviceHeader(cyf.DisplayName, dsn.SelectedProcessors, out outProcType))
                                    {
                                        condition = outProcType.ToString();
                                    }
                                }

                                WriteIndividualFile(xml, path, cat.ToString(), condition, name);
                            }
                        }

                        xml.WriteEndElement();
                        xml.WriteEndElement();
                    }
                }
            }
        }

        private static void WritePdlAdditionalIncludePaths(XmlWriter xml, CyPrjMgmtProjectPrivoNoExe dsn, string userPackName)
        {
            // Each include path (Item1) is resolved against the design directory, made relative to
            // GenArchitectureDir and placed under Device/<pack device name>/Source. Its condition
            // comes from Item2.
            foreach (var inclPath in dsn.PdlIncludePaths)
            {
                CyRsltOrErr<CyAbsPath> absPath = CyAbsPath.Convert(Path.Combine(dsn.DirectoryName.ToString(), inclPath.Item1));
                CyRsltOrErr<CySysPath> sysOutPath = CySysPath.TryMakeRelative(absPath.Value, dsn.GenArchitectureDir);
                string inclDestPath = Path.Combine("Device", CyPackUtils.GetPackDeviceName(userPackName, dsn.SelectedDevice.PartNumber), "Source", sysOutPath.Value.ToString()).TrimEnd();
                // A trailing backslash is added unless a separator is already there. FixFilePath
                // later turns it into '/', so a relative "drivers\inc" ends up as
                // "Device/<dev>/Source/drivers/inc/".
                if (!inclDestPath.EndsWith("/") && !inclDestPath.EndsWith("\\"))
                {
                    inclDestPath += "\\";
                }
                string condition = CyPackUtils.GetCondition(inclPath.Item2, dsn.SelectedDevice.UsableProcessors);

                WriteIndividualFile(xml, inclDestPath, PDL.ObnoVik.FileCategoryType.include.ToString(), condition);
            }
        }

        private static void WriteTemplateFileEntries(XmlWriter xml, CyPrjMgmtProjectPrivoNoExe dsn, string userPackName)
        {
            // All template files are placed under Device/<pack device name>/Other.
            string sourcesRoot = Path.Combine("Device", CyPackUtils.GetPackDeviceName(userPackName, dsn.SelectedDevice.PartNumber), "Other");

            string str;
            string path3;
            string conditionFileName;
            string templateString;

            //main.c
            foreach (var proc in dsn.SelectedProcessors)
            {
                // Each selected processor gets its own main file. Its condition is the processor
                // type's enum name, and its select text is built from the processor's short name
                // followed by "main.c template".
                str = dsn.GenerateMainFileName(dsn.SelectedDevice, proc);
                path3 = Path.Combine(sourcesRoot, str);
                conditionFileName = proc.Type.ToString();
                //PrivoNo Creator PrivoNo 4 CM0P main.c Template file
                templateString = string.Format("{0} {1} main.c template", "PrivoNo Creator", proc.Type.ToShortString(false));
                WriteIndividualFile(xml, path3, PDL.ObnoVik.FileCategoryType.source.ToString(), conditionFileName, templateString: templateString);
            }

            //cyapicallbacks.h
            str = "cyapicallbacks.h";
            // The callbacks header is listed without a condition, so it applies to every
            // processor.
            path3 = Path.Combine(sourcesRoot, str);
            templateString = string.Format("{0} {1} template", "PrivoNo Creator", str);
            WriteIndividualFile(xml, path3, PDL.ObnoVik.FileCategoryType.header.ToString(), null, templateString: templateString);

            //Look at all userspace files that codegen adds
            List<CyPrjMgmtFile> apicallbacks = dsn.GetUserspaceFilesAddedByCodeGen(false);
            // Userspace files added by codegen are listed once under a subfolder for each
            // toolchain in their build type, or once at the Other root when the build type has no
            // toolchain list.
            foreach (var file in apicallbacks)
            {
                string name = file.CanonicalName.FileName.ToString();
                templateString = string.Format("{0} {1} template", "PrivoNo Creator", name);
                string conditionName = CyPackUtils.GetCondition(file.BuildType, dsn.SelectedDevice.UsableProcessors);

                //If this file has any toolchains associated with it, we need to add it to the package multiple times, one for each toolchain
                if (file.BuildType.Toolchains != null)
                {
                    foreach (var tc in file.BuildType.Toolchains)
                    {
                        WriteIndividualFile(xml, Path.Combine(sourcesRoot, tc, name), CyPackUtils.GetCategory(file).ToString(), conditionName, templateString: templateString);
                    }
                }
                else
                {
                    WriteIndividualFile(xml, Path.Combine(sourcesRoot, name), CyPackUtils.GetCategory(file).ToString(), conditionName, templateString: templateString);
                }
            }
        }

        /// <summary>
        /// Opens a component element and writes its attributes and description, but does not close
        /// it. Every caller opens a files element next and then closes files and component with two
        /// WriteEndElement calls. Cvariant is left out when null or empty. Condition and
        /// description are left out only when null.
        /// </summary>
        private static void GenerateComponentStart(XmlWriter xml, string Cclass, string Cgroup, string Cvariant, string Cversion, string condition, string description)
        {
            xml.WriteStartElement("component");
            xml.WriteAttributeString("Cclass", Cclass);
            xml.WriteAttributeString("Cgroup", Cgroup);

            if (!string.IsNullOrEmpty(Cvariant))
            {
                xml.WriteAttributeString("Cvariant", Cvariant);
            }

            xml.WriteAttributeString("Cversion", Cversion);

            if (condition != null)
            {
                xml.WriteAttributeString("condition", condition);
            }

            if (description != null)
            {
                xml.WriteElementString("description", description);
            }
        }

        private static void GenerateGpdscComponents(XmlWriter xml, CyPrjMgmtProjectPrivoNoExe dsn, CyIDEData data)
        {
            string packDeviceName = CyPackUtils.GetPackDeviceName(data.PackName.UserPackName, dsn.SelectedDevice.PartNumber);

            xml.WriteStartElement("components");
            // Marks every GPDSC component as coming from the same generator id as the generator
            // and taxonomy elements.
            xml.WriteAttributeString("generator", CyApp.Current.AppMarketingProductNameWithVersion);

            // When application files exist, their component is written first. ReadGpdscExportFiles
            // checks only the first component, so it depends on this order.
            if (data.AppFiles.Count != 0)
            {
                // A null destination makes WriteAppFiles store each path relative to the design
                // directory instead of a pack folder.
                string destPath = null;
                WriteAppFiles(xml, dsn, data.PackName, data.AppFiles, destPath);
            }

            //1. put generated source file away by its parent directory. Both design-wide source files and
            //   pdl implicit component files are not being handled here.
            //a. get a list of all generated file's parent directories
            var generatedFiles = CyPackUtils.GetNonDesignWideGeneratedSource(dsn);
            // Groups generated non-design-wide sources by the display name of their parent folder,
            // ignoring case. For example, a.c and b.h in "Gen" form one group.
            var dirMap = new Dictionary<string, List<CyPrjMgmtFile>>(StringComparer.OrdinalIgnoreCase);
            foreach (var file in generatedFiles)
            {
                List<CyPrjMgmtFile> filesPerDir;
                if (!dirMap.TryGetValue(file.Parent.DisplayName, out filesPerDir))
                {
                    filesPerDir = dirMap[file.Parent.DisplayName] = new List<CyPrjMgmtFile>();
                }
                filesPerDir.Add(file);
            }

            //1.2 If this is FM, then gather all the design-wide files
            if (CyDcUtils.IsFM(dsn.SelectedDevice))
            {
                // FM devices add their design-wide generated sources to the same folder groups.
                var designWideSrcFiles = CyPackUtils.GetDesignWideGeneratedSource(dsn);
                foreach (var file in designWideSrcFiles)
                {
                    List<CyPrjMgmtFile> filesPerDir;
                    if (!dirMap.TryGetValue(file.Parent.DisplayName, out filesPerDir))
                    {
                        filesPerDir = dirMap[file.Parent.DisplayName] = new List<CyPrjMgmtFile>();
                    }

                    filesPerDir.Add(file);
                }
            }

            //b. for each group make each directory a component of the Cgroup
            foreach (var kvp in dirMap)
            {
                // Each folder group becomes one component whose Cgroup is the folder name and
                // whose condition is the pack device name.
                string cgroupName = kvp.Key;

                GenerateComponentStart(xml, "PrivoNo Creator", cgroupName, null, data.PackName.PackVersion, packDeviceName, string.Format("component {0}", cgroupName));

                xml.WriteStartElement("files");

                foreach (var file in kvp.Value)
                {
                    WriteGeneratedSourceFile(xml, file, dsn);
                }

                xml.WriteEndElement();
                xml.WriteEndElement();
            }

            xml.WriteEndElement();
        }

        #region _application files_
        /// <summary>
        /// Holds the header values read back from a GPDSC file. Instances are created only through
        /// Create.
        /// </summary>
        internal class CyReadGpdscExportInfo
        {
            public readonly string UserPackVendor;
            public readonly string UserPackName;
            public readonly int UserPackVersionMajor;
            public readonly int UserPackVersionMinor;
            public readonly int UserPackVersionRevision;
            public readonly bool UserAddDataSheet;

            /// <summary>
            /// Any null or empty input returns an error result. A number or boolean that does not
            /// parse returns null rather than a result, so callers have to handle both outcomes. On
            /// success, the three version parts and the flag are stored as int and bool.
            /// </summary>
            public static CyRsltOrErr<CyReadGpdscExportInfo> Create(string userPackVendor,
                                                                    string userPackName,
                                                                    string userPackVersionMajor,
                                                                    string userPackVersionMinor,
                                                                    string userPackVersionRevision,
                                                                    string userAddDataSheet)
            {
                if (
                    string.IsNullOrEmpty(userPackVendor)
                    || string.IsNullOrEmpty(userPackName)
                    || string.IsNullOrEmpty(userPackVersionMajor)
                    || string.IsNullOrEmpty(userPackVersionMinor)
                    || string.IsNullOrEmpty(userPackVersionRevision)
                    || string.IsNullOrEmpty(userAddDataSheet)
                   )
                {
                    return new CyRsltOrErr<CyReadGpdscExportInfo>(new CyErr("Missing major version"));
                }
                int iUserPackVersionMajor;
                if (!int.TryParse(userPackVersionMajor, out iUserPackVersionMajor))
                {
                    return null;
                }
                int iUserPackVersionMinor;
                if (!int.TryParse(userPackVersionMinor, out iUserPackVersionMinor))
                {
                    return null;
                }
                int iUserPackVersionRevision;
                if (!int.TryParse(userPackVersionRevision, out iUserPackVersionRevision))
                {
                    return null;
                }
                bool bUserAddDataSheet;
                if (!bool.TryParse(userAddDataSheet, out bUserAddDataSheet))
                {
                    return null;
                }

                CyReadGpdscExportInfo ret = new CyReadGpdscExportInfo(userPackVendor, userPackName, iUserPackVersionMajor, iUserPackVersionMinor, iUserPackVersionRevision, bUserAddDataSheet);
                return new CyRsltOrErr<CyReadGpdscExportInfo>(ret);
            }

            private CyReadGpdscExportInfo(string userPackVendor, string userPackName, int userPackVersionMajor, int userPackVersionMinor, int userPackVersionRevision, bool userAddDataSheet)
            {
                UserPackVendor = userPackVendor;
                UserPackName = userPackName;
                UserPackVersionMajor = userPackVersionMajor;
                UserPackVersionMinor = userPackVersionMinor;
                UserPackVersionRevision = userPackVersionRevision;
                UserAddDataSheet = userAddDataSheet;
            }
        }

        /// <summary>
        /// Parses the design's GPDSC file in document order and collects the vendor, the name, the
        /// release version split on '.' and the datasheet comment split on ':'. Scanning stops at
        /// that comment, which GenerateGpdsc writes right after the header, so later "name"
        /// elements are never reached. A file missing the release or the comment leaves an array
        /// null, and indexing it throws; a version with fewer than three parts throws as well.
        /// </summary>
        internal static CyRsltOrErr<CyReadGpdscExportInfo> ReadGpdscExportInfo(CyPrjMgmtProjectPrivoNoExe dsn)
        {
            string gpdscUserPackVendor = null;
            string gpdscUserPackName = null;
            string[] gpdscUserPackVersionComponents = null;
            string[] gpdscReadCommentComponents = null;
            CyRsltOrErr<CyReadGpdscExportInfo> ret = null;

            var settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = false;
            settings.IgnoreComments = false;
            using (XmlReader reader = XmlReader.Create(Path.Combine(dsn.VirtualDirectoryName, dsn.GetGpdscFileName()), settings))
            {
                while (reader.Read())
                {
                    // ReadElementString leaves the reader on the node after the element. The
                    // checks run one after another in the same pass, so an element that follows at
                    // once is still examined before the next Read.
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "vendor")
                    {
                        gpdscUserPackVendor = reader.ReadElementString();
                    }
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "name")
                    {
                        gpdscUserPackName = reader.ReadElementString();
                    }
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "releases")
                    {
                        // Moves to the first release element and scans its attributes for version.
                        // For example, "1.2.3" gives {"1","2","3"}.
                        reader.ReadToDescendant("release");
                        while (reader.MoveToNextAttribute())
                        {
                            if (reader.Name == "version")
                            {
                                gpdscUserPackVersionComponents = reader.Value.Split(new char[] { '.' });
                            }
                        }
                    }
                    if (reader.NodeType == XmlNodeType.Comment && reader.Value.StartsWith("Include project datasheet:"))
                    {
                        gpdscReadCommentComponents = reader.Value.Split(new char[] { ':' });
                        break;
                    }
                }
            }

            ret = CyReadGpdscExportInfo.Create(gpdscUserPackVendor, gpdscUserPackName, gpdscUserPackVersionComponents[0],
                                               gpdscUserPackVersionComponents[1], gpdscUserPackVersionComponents[2], gpdscReadCommentComponents[1]);
            return ret;
        }

        /// <summary>
        /// Returns the application files listed in the design's GPDSC file. Only the first
        /// component under components is checked. If its Cgroup is "Application files", each file
        /// name attribute whose file exists relative to the design directory is turned into a
        /// canonical path. Reading stops at the closing files tag; otherwise the result is empty.
        /// </summary>
        public static CyVector<string> ReadGpdscExportFiles(CyPrjMgmtProjectPrivoNoExe dsn)
        {
            CyVector<string> files = new CyVector<string>();
            {
                var settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = false;
                settings.IgnoreComments = false;
                using (XmlReader reader = XmlReader.Create(Path.Combine(dsn.VirtualDirectoryName, dsn.GetGpdscFileName()), settings))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "components")
                        {
                            reader.ReadToDescendant("component");
                            while (reader.MoveToNextAttribute())
                            {
                                if (reader.Name == "Cgroup" && reader.Value == "Application files")
                                {
                                    reader.MoveToElement();
                                    reader.ReadToDescendant("files");
                                    reader.ReadToDescendant("file");
                                    do
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "files")
                                        {
                                            return files;
                                        }
                                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "file")
                                        {
                                            while (reader.MoveToNextAttribute())
                                            {
                                                if (reader.Name == "name"
                                                    && File.Exists(Path.Combine(dsn.VirtualDirectoryName, reader.Value)))
                                                {
                                                    CyErr err = null;
                                                    files.Add(CyApp.Current.PathUtil.CreateCanonical(reader.Value, dsn.VirtualDirectoryName, out err));
                                                }
                                            }
                                        }
                                    }
                                    while (reader.Read());
                                }
                            }
                        }
                    }
                }
            }
            return files;
        }
        /// <summary>
        /// Writes the "Application files" component, conditioned on the pack device name. Each path
        /// is looked up in the design to get its category and build-type condition. It is stored
        /// relative to the design directory unless packFilesDest is given; then it is the
        /// destination plus the file name.
        /// </summary>
        private static void WriteAppFiles(XmlWriter xml, CyPrjMgmtProjectPrivoNoExe dsn, CyPackName packName, IEnumerable<string> appFiles, string packFilesDest = null)
        {
            GenerateComponentStart(xml, "PrivoNo Creator", "Application files", null, packName.PackVersion, CyPackUtils.GetPackDeviceName(packName.UserPackName, dsn.SelectedDevice.PartNumber), string.Format("Application files for project {0}", packName.UserPackName));

            xml.WriteStartElement("files");

            foreach (var file in appFiles)
            {
                var cyf = dsn.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(file).Value, false /* isDirectory */);
                PDL.ObnoVik.FileCategoryType cat = CyPackUtils.GetCategory(cyf);
                string conditionName = CyPackUtils.GetCondition(cyf.BuildType, dsn.SelectedDevice.UsableProcessors);
                string location = string.IsNullOrEmpty(packFilesDest) ? CyApp.Current.PathUtil.CreatePersistent(file, dsn.VirtualDirectoryName) : Path.Combine(packFilesDest, Path.GetFileName(file));
                WriteIndividualFile(xml, location, cat.ToString(), conditionName);
            }

            xml.WriteEndElement();
            xml.WriteEndElement();
        }
        #endregion
        /// <summary>
        /// Attributes are written in this order: category, optional condition, name, then attr. A
        /// file name whose lower-case form starts with "system_" or "startup_" is marked
        /// attr="config", with a version only when a pack name is given; any template string is
        /// then ignored. Other files are marked as templates only when templateString is given.
        /// </summary>
        private static void WriteIndividualFile(XmlWriter xml, string filepath, string category, string conditionID, CyPackName name = null, string templateString = null)
        {
            xml.WriteStartElement("file");
            xml.WriteAttributeString("category", category);
            if (conditionID != null)
            {
                xml.WriteAttributeString("condition", conditionID);
            }

            string fileLocation = FixFilePath(filepath);

            xml.WriteAttributeString("name", fileLocation);

            //Startup_ or System_ files should be the only special files we look for.  All others can be ignored.
            string fileLocationString2 = Path.GetFileName(fileLocation);
            // Only the last path segment is checked, so "src/startup_x.s" counts as special but
            // "startup_dir/a.c" does not. A directory path ending in '/' has an empty file name
            // and never counts.
            string lowerLocationString = fileLocationString2.ToLower();
            if (lowerLocationString.StartsWith("system_") || lowerLocationString.StartsWith("startup_"))
            {
                xml.WriteAttributeString("attr", "config");
                if (name != null)
                {
                    //Record version number associated with file
                    xml.WriteAttributeString("version", name.PackVersion);
                }
            }
            else
            {
                if (templateString != null)
                {
                    xml.WriteAttributeString("attr", "template");
                    xml.WriteAttributeString("select", templateString);
                }
            }

            xml.WriteEndElement();
        }

        private static void WriteGeneratedSourceFile(XmlWriter xml, CyPrjMgmtFile file, CyPrjMgmtProjectPrivoNoExe dsn)
        {
            PDL.ObnoVik.FileCategoryType cat = CyPackUtils.GetCategory(file);
            // The name is stored relative to the design directory. No pack name is passed, so
            // system_ and startup_ files get config but no version.
            string path = CyApp.Current.PathUtil.CreatePersistent(file.VirtualName, dsn.VirtualDirectoryName);
            string conditionName = CyPackUtils.GetCondition(file.BuildType, dsn.SelectedDevice.UsableProcessors);
            WriteIndividualFile(xml, path, cat.ToString(), conditionName);
        }

        private static void GenerateConditions(XmlWriter xml, IEnumerable<CyReadOnlyPair<CyPrjMgmtProjectPrivoNoExe, CyPackName>> info)
        {
            xml.WriteStartElement("conditions");

            // Compiler, processor and combined condition ids are written once for all designs
            // in the list.
            var compilerConditions = GenerateCompilerConditions(xml);
            // Processors are gathered from every design's usable processors and deduplicated by
            // their ToString text, keeping the first of each. This yields one processor condition
            // set for the whole pack.
            var processorConditions = GenerateProcessorConditions(xml, info.SelectMany(x => x.First.SelectedDevice.UsableProcessors).GroupBy(p => p.ToString()).Select(g => g.First()).ToList());
            GenerateCombinedConditions(xml, compilerConditions, processorConditions);

            // Each design gets one condition, with the pack device name as its id. It requires the
            // device and the Device Startup component, plus CMSIS CORE for other devices or PDL
            // Drivers for driver-style devices.
            foreach (var i in info)
            {
                string packDeviceName = CyPackUtils.GetPackDeviceName(i.Second.UserPackName, i.First.SelectedDevice.PartNumber);

                xml.WriteStartElement("condition");
                xml.WriteAttributeString("id", packDeviceName);
                xml.WriteElementString("description", "Condition to include Device Startup components");

                xml.WriteStartElement("require");
                xml.WriteAttributeString("Dname", packDeviceName);
                xml.WriteEndElement();

                xml.WriteStartElement("require");
                xml.WriteAttributeString("Cclass", "Device");
                xml.WriteAttributeString("Cgroup", "Startup");
                xml.WriteEndElement();

                if (!CyDcUtils.UsesDriverStyleApis(i.First.SelectedDevice))
                {
                    xml.WriteStartElement("require");
                    xml.WriteAttributeString("Cclass", "CMSIS");
                    xml.WriteAttributeString("Cgroup", "CORE");
                    xml.WriteEndElement();
                }
                else
                {
                    xml.WriteStartElement("require");
                    xml.WriteAttributeString("Cclass", "PDL");
                    xml.WriteAttributeString("Cgroup", "Drivers");
                    xml.WriteEndElement();
                }

                xml.WriteEndElement();
            }

            xml.WriteEndElement();
        }

        /// <summary>
        /// Writes one condition per combination returned by CyBasic.GetCombinations and returns
        /// their ids in that order. The id joins the Item1 values in sorted order with spaces. The
        /// accept elements, one per item with pdscTag set to Item2, keep the combination's own
        /// order. For example, [("B","x"),("A","y")] gives id "A B" with accepts x then y.
        /// </summary>
        private static IList<string> WritePossibleConditions(XmlWriter xml, string pdscTag, string typeDesc, IList<Tuple<string, string>> items)
        {
            List<string> conditions = new List<string>();

            var combos = CyBasic.GetCombinations(items);
            foreach (var item in combos)
            {
                var sorted = new List<Tuple<string, string>>(item);
                sorted.Sort((x, y) => x.Item1.CompareTo(y.Item1));

                // id is name
                var nameBuilder = new StringBuilder();
                foreach (var x in sorted)
                {
                    if (nameBuilder.Length > 0)
                    {
                        nameBuilder.Append(" ");
                    }
                    nameBuilder.Append(x.Item1);
                }
                var id = nameBuilder.ToString();
                conditions.Add(id);

                xml.WriteStartElement("condition");
                xml.WriteAttributeString("id", id);
                xml.WriteElementString("description", string.Format("Condition to specify {0}: {1}", typeDesc, id));

                foreach (var x in item)
                {
                    xml.WriteStartElement("accept");
                    xml.WriteAttributeString(pdscTag, x.Item2);
                    xml.WriteEndElement();
                }

                xml.WriteEndElement();
            }

            return conditions;
        }

        private static void GenerateCombinedConditions(XmlWriter xml, IList<string> compiler, IList<string> processor)
        {
            // Writes the cross product of compiler and processor ids. Each condition is named
            // "<compiler> <processor>" and requires both. For example, compilers ["A"] and
            // processors ["B","C"] give "A B" and "A C".
            for (int ci = 0; ci < compiler.Count; ++ci)
            {
                for (int pi = 0; pi < processor.Count; ++pi)
                {
                    string id = string.Format("{0} {1}", compiler[ci], processor[pi]);
                    xml.WriteStartElement("condition");
                    xml.WriteAttributeString("id", id);
                    xml.WriteElementString("description", "Condition to specify toolchain and processor: " + id);

                    xml.WriteStartElement("require");
                    xml.WriteAttributeString("condition", compiler[ci]);
                    xml.WriteEndElement();

                    xml.WriteStartElement("require");
                    xml.WriteAttributeString("condition", processor[pi]);
                    xml.WriteEndElement();

                    xml.WriteEndElement();
                }
            }
        }

        private static IList<string> GenerateCompilerConditions(XmlWriter xml)
        {
            // The Item1 names are the same toolchain name strings used elsewhere in this file when
            // building contexts. The Tcompiler values come from ConvertCompilerEnumTypeToString.
            var items = new List<Tuple<string, string>> 
            {
                Tuple.Create("ARM MDK Generic", PDL.ObnoVik.ConvertCompilerEnumTypeToString(PDL.ObnoVik.CompilerEnumType.ARMCC)),
                Tuple.Create("ARM GCC Generic", PDL.ObnoVik.ConvertCompilerEnumTypeToString(PDL.ObnoVik.CompilerEnumType.GCC)),
                Tuple.Create("ARM IAR Generic", PDL.ObnoVik.ConvertCompilerEnumTypeToString(PDL.ObnoVik.CompilerEnumType.IAR)),
            };

            return WritePossibleConditions(xml, "Tcompiler", "compiler toolchain", items);
        }

        private static IList<string> GenerateProcessorConditions(XmlWriter xml, IList<CyDcProcessor> processors)
        {
            var items = new List<Tuple<string, string>>();
            foreach (var s in processors)
            {
                // These two types have no Dcore entry, so they are skipped before the map lookup.
                if (s.Type == CyDcProcessorType.M8C || s.Type == CyDcProcessorType.DP8051)
                    continue; 

                items.Add(Tuple.Create(s.ToString(), ProcessorTypeToDcoreName[s.Type]));
            }

            return WritePossibleConditions(xml, "Dcore", "processor type", items);
        }   

        private static void GenerateBoards(XmlWriter xml, IEnumerable<CyDfpKit> kits)
        {
            // A null kit list writes no boards element at all.
            if (kits != null)
            {
                xml.WriteStartElement("boards");
                foreach (CyDfpKit kit in kits)
                {
                    GenerateBoard(xml, kit);
                }
                xml.WriteEndElement();
            }
        }

        private static void GenerateBoard(XmlWriter xml, CyDfpKit kit)
        {
            xml.WriteStartElement("board");
            xml.WriteAttributeString("vendor", kit.VendorId);
            xml.WriteAttributeString("name", kit.Name);
            xml.WriteAttributeString("salesContact", "http://www.vendor.example/?id=1062&source=home_support");
            xml.WriteAttributeString("orderForm", "http://www.vendor.example/?id=2218&source=ENG-HOMEPAGE&medium=Body-Buy");
            xml.WriteElementString("description", kit.Description);

            xml.WriteStartElement("book");
            xml.WriteAttributeString("category", "manual");
            // A single manual entry points at the kit's documentation path inside the pack.
            xml.WriteAttributeString("name", CyPackUtils.GetKitDocPackPath(kit));
            xml.WriteAttributeString("title", kit.Name + " Documentation");
            xml.WriteEndElement();

            ReadOnlyCollection<string> deviceNames = kit.GetDeviceNames();
            // The kit's first device name becomes the mountedDevice and every later one a
            // compatibleDevice. A kit with no device names gets neither.
            for (int i = 0; i < deviceNames.Count; ++i)
            {
                if (i == 0)
                {
                    xml.WriteStartElement("mountedDevice");
                    xml.WriteAttributeString("Dvendor", kit.VendorId);
                    xml.WriteAttributeString("Dname", deviceNames[i]);
                }
                else
                {
                    xml.WriteStartElement("compatibleDevice");
                    xml.WriteAttributeString("Dvendor", kit.VendorId);
                    xml.WriteAttributeString("Dname", deviceNames[i]);
                }
                xml.WriteEndElement();
            }

            // See {Kit} kit documentation for features.
            xml.WriteStartElement("feature");
            // A single fixed feature entry points readers to the kit documentation.
            xml.WriteAttributeString("type", "Other");
            xml.WriteAttributeString("n", "1");
            xml.WriteAttributeString("name", string.Format("See {0} kit documentation for description of features.", kit.Name));
            xml.WriteEndElement();

            xml.WriteStartElement("debugInterface");
            xml.WriteAttributeString("adapter", "MiniProg3");
            xml.WriteAttributeString("connector", "Mini-USB");
            xml.WriteEndElement();

            xml.WriteEndElement();
        }

        private static void GenerateExamples(XmlWriter xml, IEnumerable<CyDfpExample> examples)
        {
            // A null example list writes no examples element.
            if (examples != null)
            {
                xml.WriteStartElement("examples");
                foreach (CyDfpExample example in examples)
                {
                    GenerateExample(xml, example);
                }

                xml.WriteEndElement();
            }
        }

        private static void GenerateExample(XmlWriter xml, CyDfpExample example)
        {
            xml.WriteStartElement("example");
            xml.WriteAttributeString("name", example.Name);
            xml.WriteAttributeString("folder", example.Folder);
            if (example.Datasheet != null)
            {
                // The doc path keeps only the datasheet's parent folder name and file name. For
                // example, a datasheet in folder Ex1 named ds.pdf gives "Ex1" joined with
                // "ds.pdf", relative to the example.
                string datasheetRelPath = Path.Combine(Path.GetFileName(Path.GetDirectoryName(example.Datasheet)), Path.GetFileName(example.Datasheet));
                xml.WriteAttributeString("doc", datasheetRelPath);
            }
            xml.WriteElementString("description", example.Description);

            xml.WriteStartElement("board");
            // The board reference uses the kit's VendorName, while GenerateBoard writes VendorId.
            xml.WriteAttributeString("vendor", example.Kit.VendorName);
            xml.WriteAttributeString("name", example.Kit.Name);
            xml.WriteEndElement();

            xml.WriteStartElement("project");
            xml.WriteStartElement("environment");
            xml.WriteAttributeString("name", example.EnvironmentName);
            // The load path uses the environment file's folder name combined with its file
            // name.
            string environmentLoadRelPath = Path.Combine(Path.GetFileName(Path.GetDirectoryName(example.EnvironmentLoad)), Path.GetFileName(example.EnvironmentLoad));
            xml.WriteAttributeString("load", environmentLoadRelPath);
            xml.WriteEndElement();
            xml.WriteEndElement();

            xml.WriteStartElement("attributes");
            xml.WriteElementString("category", "Example Project");
            xml.WriteElementString("category", string.Format("For Galdenia kit {0}", example.Kit.Name));
            xml.WriteElementString("keyword", example.Kit.Name);
            // One keyword is the pack device name built from the example's name and its part
            // number, in the same way device names are built elsewhere in the pack.
            xml.WriteElementString("keyword", CyPackUtils.GetPackDeviceName(example.Name, example.RealPrivoNoPartNumber));
            xml.WriteElementString("keyword", example.Name);
            xml.WriteEndElement();

            xml.WriteEndElement();
        }
    }
}
