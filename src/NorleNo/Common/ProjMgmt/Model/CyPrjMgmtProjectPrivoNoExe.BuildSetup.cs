/*
 * Collects the code-sharing archives a design exported or imported, checks imports against
 * generated copies, builds the ordered link-library list for a build context, reacts to project
 * lifecycle events, and turns a build action into an ordered list of build steps with matching
 * progress points. The fitter database file named by GetFitterDBCanonicalName is the shared source
 * of the "CodeSharingExport", "CodeSharingImport" and "StaticLibraries" sections read through
 * CyMultiArchiver. AdditionalLinkLibraries puts together the base libraries, the code-share
 * toolchain libraries and the component static libraries. The component libraries are grouped per
 * project by PopulateSortedLibToCompMap and SortCompLibraries, filtered by AddCompLibs, and
 * imported code-share libraries are taken out. SetupBuild first calls the base setup and then
 * appends per-action steps, so each helper adds to collections that earlier steps have already
 * filled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel.Design;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Db;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.IDE.Make;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using ICSharpCode.SharpZipLib.Zip;
using static NorleNo.JalneMex.CyAutoPmInternalExport;
using NorleNo.JalneMex;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using PdfSharpCore.Pdf.Advanced;
using System.Diagnostics.CodeAnalysis;


namespace NorleNo.Common.ProjMgmt.Model
{
    public partial class CyPrjMgmtProjectPrivoNoExe : CyPrjMgmtProjectExe, ICyComponentManager
    {
        /// <summary>
        /// Reads the export section as a list of file names and resolves each one under
        /// GenArchitectureDir before loading it. An absent section yields an empty list, and any
        /// error while loading an archive is left to LoadCodeSharingArchives.
        /// </summary>
        public List<CyCodeSharingArchive> GetExportedCodeShareArchives()
        {
            List<String> fileNames;
            CyMultiArchiver.GetFileSection<List<String>>(GetFitterDBCanonicalName(), "CodeSharingExport", out fileNames);

            // The out value is null when the section is absent. In that case no archives are
            // returned.
            if (fileNames == null) // means we did not export
            {
                return new List<CyCodeSharingArchive>();
            }

            // must have converted existing section to a new one
            List<CyAbsPath> filePaths;
            // Each stored name is appended to GenArchitectureDir, so the export section holds
            // names relative to the generated architecture directory.
            filePaths = fileNames.ConvertAll(name => GenArchitectureDir.Append(name).Value);

            return LoadCodeSharingArchives(filePaths);
        }

        /// <summary>
        /// Only the keys of the import section are used here. They are source archive paths, and
        /// the values (component archive names) are used only by ValidateCodeSharingImports. A key
        /// that fails either path conversion is reported and skipped, so the result can hold fewer
        /// archives than the section has entries.
        /// </summary>
        public List<CyCodeSharingArchive> GetImportedCodeShareArchives()
        {
            CyDictionary<String, String> sectionData;
            CyMultiArchiver.GetFileSection<CyDictionary<String, String>>(GetFitterDBCanonicalName(), "CodeSharingImport", out sectionData);

            if (sectionData == null) // means we did not import
            {
                return new List<CyCodeSharingArchive>();
            }

            List<CyAbsPath> filePaths = new List<CyAbsPath>();
            foreach (String canonicalSourceFilename in sectionData.Keys)
            {
                CyRsltOrErr<CyPerPath> perSourceFilename = CyPerPath.Convert(canonicalSourceFilename);
                if (perSourceFilename.IsOk)
                {                    
                    // The persisted path is resolved against the project's DirectoryName, so
                    // relative entries are anchored to the project folder.
                    CyRsltOrErr<CyAbsPath> absFileName = CyAbsPath.Convert(perSourceFilename.Value, this.DirectoryName);
                    if (absFileName.IsOk)
                        filePaths.Add(absFileName.Value);
                    else
                        bse.InvalidFileName(CyApp.Current.MessageManager, perSourceFilename.Value.ToString(), absFileName.Error.ToString());                    
                }
                else
                {
                    bse.InvalidFileName(CyApp.Current.MessageManager, canonicalSourceFilename, perSourceFilename.Error.ToString());
                }
            }           

            return LoadCodeSharingArchives(filePaths);
        }

        /// <summary>
        /// For every import pair, loads the source archive (the key) and the generated component
        /// archive (the value, under GenArchitectureDir), parses both and requires the source to
        /// provide the import for the component. It stops at the first failure, reports it and
        /// returns false. A missing section, or an empty one, returns true.
        /// </summary>
        public bool ValidateCodeSharingImports()
        {
            CyDictionary<String, String> sectionData;
            CyMultiArchiver.GetFileSection<CyDictionary<String, String>>(GetFitterDBCanonicalName(), "CodeSharingImport", out sectionData);

            if (sectionData != null)
            {
                foreach (KeyValuePair<String, String> pair in sectionData)
                {
                    string canonicalSourceFile = pair.Key;
                    string canonicalComponentFile = pair.Value;

                    // A key that converts as a relative path is appended to the project directory,
                    // and any other key is treated as an absolute path.
                    CyAbsPath sourceFile = CyRelPath.Convert(canonicalSourceFile).IsOk ?
                        this.DirectoryName.Append(canonicalSourceFile).Value :
                        CyAbsPath.Convert(canonicalSourceFile).Value;

                    CyAbsPath componentFile = GenArchitectureDir.Append(canonicalComponentFile).Value;

                    XmlDocument sourceDoc, componentDoc;
                    try
                    {
                        sourceDoc = new XmlDocument();
                        sourceDoc.Load(sourceFile.ToString());
                    }
                    catch (Exception e)
                    {
                        bse.UnableToOpenFileForRead(CyApp.Current.MessageManager, sourceFile.ToString(), e.Message);
                        return false;
                    }

                    try
                    {
                        componentDoc = new XmlDocument();
                        componentDoc.Load(componentFile.ToString());
                    }
                    catch (Exception e)
                    {
                        bse.UnableToOpenFileForRead(CyApp.Current.MessageManager, componentFile.ToString(), e.Message);
                        return false;
                    }

                    // Both archives are parsed before either result is checked. When both fail,
                    // only the source failure is reported because it is tested first.
                    CyRsltOrErr<CyCodeSharingArchive> sourceArchiveRslt = CyCodeSharingArchive.Create(sourceDoc);
                    CyRsltOrErr<CyCodeSharingArchive> componentArchiveRslt = CyCodeSharingArchive.Create(componentDoc);

                    if (sourceArchiveRslt.IsNotOk)
                    {
                        bse.UnableToOpenFileForRead(CyApp.Current.MessageManager, sourceFile.ToString(), sourceArchiveRslt.Error.Message);
                        return false;
                    }

                    if (componentArchiveRslt.IsNotOk)
                    {
                        bse.UnableToOpenFileForRead(CyApp.Current.MessageManager, componentFile.ToString(), componentArchiveRslt.Error.Message);
                        return false;
                    }

                    // ProvidesImportFor decides whether the two archives match. On a mismatch the
                    // error names the instance path and component of each side.
                    if (!sourceArchiveRslt.Value.ProvidesImportFor(componentArchiveRslt.Value))
                    {
                        prj.ErrorCodeSharingNotIdentical(CyApp.Current.MessageManager, CyApp.Current.ExecutableName,
                            sourceArchiveRslt.Value.InstHierName, sourceArchiveRslt.Value.ComponentName,
                            componentArchiveRslt.Value.InstHierName, componentArchiveRslt.Value.ComponentName);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Loads each path in the order given, parses it with CyCodeSharingArchive.Create and keeps
        /// the Value. This loop reports nothing itself, and XmlDocument.Load throws when a file is
        /// missing or is not well-formed XML.
        /// </summary>
        private List<CyCodeSharingArchive> LoadCodeSharingArchives(IEnumerable<CyAbsPath> fileNames)
        {
            List<CyCodeSharingArchive> archiveList = new List<CyCodeSharingArchive>();
            foreach (CyAbsPath canonicalName in fileNames)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(canonicalName.ToString());
                CyCodeSharingArchive loadedArchive = CyCodeSharingArchive.Create(doc).Value;
                archiveList.Add(loadedArchive);
            }

            return archiveList;
        }

        /// <summary>
        /// Looks for a folder with the display name "Generated_Files" at any depth and removes it
        /// from the project. Nothing happens when no such folder exists.
        /// </summary>
        private void RemoveOldGenSourcDir()
        {
            var genDir = FindItemByDisplayName<CyPrjMgmtFolderGenerated>("Generated_Files", System.IO.SearchOption.AllDirectories, true); // can't use resource string since it's lang dependant
            if (genDir == null) return;
            RemoveItem(genDir);
        }

        /// <summary>
        /// Gets the name of the report canonical.
        /// </summary>
        public String GetReportCanonicalName()
        {
            // Joins the virtual project directory with the report name. For DisplayName "Design01"
            // this gives "<VirtualDirectoryName>/Design01.rpt".
            return Path.Combine(VirtualDirectoryName, GetReportFileName());
        }

        /// <summary>
        /// Each of these name helpers adds a fixed suffix to DisplayName. For "Design01" they give
        /// Design01.cycdx, .svd, .gpdsc, .rpt, .cyfit, _timing.html and .sdc.
        /// </summary>
        public string GetComponentDebugFileName()
        {
            return DisplayName + ".cycdx";
        }
        public string GetSvdFileName()
        {
            return DisplayName + ".svd";
        }

        public string GetGpdscFileName()
        {
            return DisplayName + ".gpdsc";
        }

        public string GetReportFileName()
        {
            return DisplayName + ".rpt";
        }
        
        public String GetFitterDBFileName()
        {
            return DisplayName + ".cyfit";
        }
        
        /// <summary>
        /// This path is the file that CyMultiArchiver reads for every code-sharing and
        /// static-library section in this class.
        /// </summary>
        public string GetFitterDBCanonicalName()
        {
            return Path.Combine(VirtualDirectoryName, GetFitterDBFileName());
        }

        public string GetTimingReportName()
        {
            return DisplayName + "_timing.html";
        }

        public String GetTimingSdcFileName()
        {
            return DisplayName + ".sdc";
        }

        #region CyProject Overrides

        /// <summary>
        /// Adds five generated files to the base list, each under the virtual project directory.
        /// The fitter database and the .sdc file are not among them.
        /// </summary>
        public override ICollection<string> GetConfigIndependentOutputFiles()
        {
            var dir = VirtualDirectoryName;
            var retVal = base.GetConfigIndependentOutputFiles();
            retVal.Add(Path.Combine(dir, GetComponentDebugFileName()));
            retVal.Add(Path.Combine(dir, GetSvdFileName()));
            retVal.Add(GetReportCanonicalName());
            retVal.Add(Path.Combine(dir, GetGpdscFileName()));
            retVal.Add(Path.Combine(dir, GetTimingReportName()));

            return retVal;
        }

        /// <summary>
        /// Returns array of canonical file names
        /// Gets the library for a build context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>array of canonical file names</returns>
        public override string[] AdditionalLinkLibraries(CyBuildContext context)
        {
            // The queue keeps insertion order, and ToArray returns entries in that order. The
            // result is the base libraries, then the code-share toolchain libraries, then the
            // sorted component libraries that no imported archive already supplies.
            Queue<string> queue = new Queue<string>();
            foreach (string lib in base.AdditionalLinkLibraries(context))
            {
                queue.Enqueue(lib);
            }

            CyDictionary<String, CyVector<CyPair<String, CyBuildType>>> sectionData;
            // The error is checked only before the component libraries are used, so a missing
            // "StaticLibraries" section adds no component libraries but still lets the code-share
            // libraries through.
            CyErr libsErr = CyMultiArchiver.GetFileSection(GetFitterDBCanonicalName(), "StaticLibraries", out sectionData);
            // Collects the file names of the static libraries that imported archives supply for
            // this context. These names are used below to skip duplicate component libraries.
            HashSet<string> importedLibLookup = new HashSet<string>();


            List<CyCodeSharingArchive> importCodeShares = GetImportedCodeShareArchives();
            // Without imports the lookup stays empty, so every sorted component library is kept
            // and no code-share libraries are added.
            if (importCodeShares.Count > 0)
            {
                // A toolchain that does not implement ICyCodeSharingToolchain makes the cast
                // return null. That skips both the lookup and the toolchain's code-share
                // libraries.
                ICyCodeSharingToolchain codeShareToolchain = CyPrjMgmtProject.GetToolchain(context.ToolchainID) as ICyCodeSharingToolchain;

                // Auto-generated code: this will always be only one build, so we don't need to worry much about ordering.
                // Auto-generated code and manually created code will link in as a group, so inter-codeShare order doesn't matter.
                // Same way the Opt/Debug libraries won't be complicated based on order
                if (codeShareToolchain != null)
                {
                    foreach (CyCodeSharingArchive importArchive in importCodeShares)
                    {
                        foreach (KeyValuePair<CyBuildType, ISet<CyChecksummedFile>> pair in importArchive.StaticLibraries)
                        {
                            CyBuildType buildType = pair.Key;
                            ISet<CyChecksummedFile> fileSet = pair.Value;

                            // Only entries of library file type that are valid for this context
                            // are recorded. The same filter is used in AddCompLibs.
                            if (StaticLibBuildTypeMatches(buildType, context))
                            {
                                foreach (CyChecksummedFile checkSummedFile in fileSet)
                                {
                                    importedLibLookup.Add(checkSummedFile.FileName);
                                }

                            }
                        }
                    }

                    // The toolchain supplies the actual code-share link libraries for this project
                    // and context.
                    foreach (string codeShareLib in codeShareToolchain.GetCodeSharingLinkLibs(this, context))
                    {
                        queue.Enqueue(codeShareLib);
                    }
                }
            }

            if (libsErr.IsOk)
            {
                // Sort the set so that the components who use other components come last. So LIBS components will
                // come AFTER components that depend upon it. This is to fix the case where a static library component (A) uses
                // another static library component (B) such that A MUST come BEFORE B when linking (LongCallable-Short Call scenario).
                // Compare function is case insensitive. See PRRR292693.  When link flags have arguments, this could break
                IEnumerable<string> sortedLibs = SortCompLibraries(sectionData, context);
                // Each sorted library path is reduced to its file name and checked against the
                // lookup. A component library that an imported archive already supplies is
                // therefore not enqueued a second time.
                foreach (string libName in sortedLibs)
                {
                    CySysPath libNamePath = CySysPath.Convert(libName).Value;

                    //I really don't like unnecessarily looking into the file system, but...
                    if (!importedLibLookup.Contains(libNamePath.FileName.ToString()))
                    {
                        queue.Enqueue(libName);
                    }
                }
            }

            return queue.ToArray();
        }

        /// <summary>
        /// Walks the projects in the order of the sorted map. Within each project, components are
        /// taken in case-insensitive name order, and each component's libraries are sorted by
        /// canonical name and filtered by context. The project's own static library output comes
        /// after its components. For example, a project with components "uart" and "ADC" yields
        /// ADC's libraries, then uart's, then the project's library file if it exists.
        /// </summary>
        private string[] SortCompLibraries(CyDictionary<String, CyVector<CyPair<String, CyBuildType>>> compsWithLibs, CyBuildContext context)
        {
            List<string> finalSortedList = new List<string>();

            //{projPath, component}
            SortedDictionary<CyPrjMgmtProject, List<string>> sortedLibToComp = PopulateSortedLibToCompMap(compsWithLibs.Keys);

            foreach (KeyValuePair<CyPrjMgmtProject, List<string>> kvp in sortedLibToComp)
            {
                CyPrjMgmtProject proj = kvp.Key;
                List<string> comps = kvp.Value;
                // The list is sorted in place inside the map, so the comparer decides component
                // order only within a single project.
                comps.Sort(StringComparer.InvariantCultureIgnoreCase);

                foreach (string comp in comps)
                {
                    // Every key returned by the map came from compsWithLibs, so this lookup
                    // matches the keys passed in. The Sort on the next line reorders the caller's
                    // vector in place.
                    CyVector<CyPair<string, CyBuildType>> libs = compsWithLibs[comp];
                    libs.Sort((CyPair<string, CyBuildType> x, CyPair<string, CyBuildType> y) => { return x.First.CompareTo(y.First); });

                    List<string> compLibsForContext = AddCompLibs(context, comp, libs);

                    finalSortedList.AddRange(compLibsForContext);
                }

                string projStaticLib = GetProjectStaticLibrary(proj, context);
                if (string.IsNullOrEmpty(projStaticLib) == false)
                {
                    finalSortedList.Add(projStaticLib);
                }
            }

            return finalSortedList.ToArray();
        }

        /// <summary>
        /// Keeps the entries of libsList that are library files valid for the context, in their
        /// current order. When none match, the same warning (component name and toolchain
        /// GenericName) is posted to both the build notice set and the general notice set. The list
        /// that comes back may then be empty.
        /// </summary>
        private List<string> AddCompLibs(CyBuildContext context, string comp, IEnumerable<CyPair<string, CyBuildType>> libsList)
        {
            ICyToolChain toolChain = CyPrjMgmtProject.GetToolchain(context.ToolchainID);
            string toolChainName = toolChain.GenericName;

            List<string> compLibsForContext = new List<string>();
            foreach (CyPair<string, CyBuildType> pair in libsList)
            {
                string canonicalName = pair.First;
                CyBuildType buildType = pair.Second;

                if (StaticLibBuildTypeMatches(buildType, context))
                {
                    compLibsForContext.Add(canonicalName);
                }
            }

            if (compLibsForContext.Count == 0)
            {
                CyPrjMgr mgr = CyPrjMgr.GetAppPlugin();
                prj.InvalidStaticLibraryInComponentWarning(mgr.BuildNoticeSet, ProjectID, this, new List<CyDocLoc>(), comp, toolChainName);
                prj.InvalidStaticLibraryInComponentWarning(mgr.NoticeSet, ProjectID, this, new List<CyDocLoc>(), comp, toolChainName);
            }

            return compLibsForContext;
        }

        /// <summary>
        /// Builds a map from project to component names, ordered by CompLibSortComparer, which is
        /// built from the library search path. It seeds one entry per resolvable search-path
        /// project, then adds workspace code dependencies not already present, and finally files
        /// each component with a static library under the project that owns its ComponentDir.
        /// </summary>
        private SortedDictionary<CyPrjMgmtProject, List<string>> PopulateSortedLibToCompMap(IEnumerable<string> compsWithLibs)
        {
            CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();

            CompLibSortComparer comparer = new CompLibSortComparer(this.Library.SearchPath);
            SortedDictionary<CyPrjMgmtProject, List<string>> sortedLibToComp = new SortedDictionary<CyPrjMgmtProject, List<string>>(comparer);

            foreach (string projPath in this.Library.SearchPath)
            {
                // Search-path entries that do not resolve to a project instance are skipped
                // without a message.
                CyRsltOrErr<CyPrjMgmtProject> project = factory.GetProjectInstanceFromPath(projPath);
                if (project.IsOk)
                {
                    sortedLibToComp.Add(project.Value, new List<string>());
                }
            }

            CyErr analysisErr;
            // When dependency analysis fails, this step is skipped and only search-path projects
            // and component-owner projects end up in the map.
            IEnumerable<string> deps = Workspace.GetCodeDependencies(VirtualName, CyPrjMgmtDependencySetFlags.All, out analysisErr);
            if (analysisErr.IsOk)
            {
                foreach (string dep in deps)
                {
                    CyRsltOrErr<CyPrjMgmtProject> project = factory.GetProjectInstanceFromPath(dep);
                    if (project.IsOk)
                    {
                        if (sortedLibToComp.ContainsKey(project.Value) == false)
                            sortedLibToComp.Add(project.Value, new List<string>());
                    }
                }
            }

            foreach (string compWithLib in compsWithLibs)
            {
                // The component master is looked up with a selector for the selected device. Its
                // ComponentDir decides which project bucket the component goes into.
                CyComponentMaster componentMaster = this.Library.GetComponentMaster(compWithLib, new DralaZaelector(SelectedDevice));
                CyRsltOrErr<CyPrjMgmtProject> project = factory.GetProjectInstanceFromPath(componentMaster.ComponentDir);
                // Components whose directory does not resolve to a project are left out.
                if (project.IsOk)
                {
                    if (sortedLibToComp.ContainsKey(project.Value))
                    {
                        sortedLibToComp[project.Value].Add(compWithLib);
                    }
                    else //this is most likely a component in a temp folder
                    {
                        // A project that was not seen before gets its own bucket here. The
                        // comparer still decides where that bucket sorts.
                        List<string> comps = new List<string> { compWithLib };
                        sortedLibToComp.Add(project.Value, comps);
                    }
                }
            }

            return sortedLibToComp;
        }


        /// <summary>
        /// Returns the output file of a project only if the project is not a CyPrjMgmtProjectExe
        /// and the file already exists on disk. Otherwise it returns an empty string, which
        /// SortCompLibraries does not add.
        /// </summary>
        private string GetProjectStaticLibrary(CyPrjMgmtProject proj, CyBuildContext context)
        {
            string result = String.Empty;

            // if it is an exe we should not add it as a user can add EXEs to a workspace and those shouldn't link in - we only want Lib projects.  Alternatively
            // we could make the following statement: "if it exists, it has to match the context as we would do a build to produce it" - true, but a build percentage
            // hit to ensure they do, and I'd rather ensure the user doesn't do something stupid.
            if (proj as CyPrjMgmtProjectExe == null) 
            {
                string libProjOutput = proj.GetOutputFile(context);
                if (File.Exists(libProjOutput))
                {
                    result = libProjOutput;
                }
            }
            return result;
        }

        // NOTE: This code is very similar to a copy in AbsLibraryToolchain.GetLibraries...
        internal static Boolean StaticLibBuildTypeMatches(CyBuildType buildType, CyBuildContext context)
        {
            // Both conditions are needed: a library-type entry built for a different context is
            // rejected by IsValidFor.
            return buildType.FileType == CyFileType.LIBRARY
                && buildType.IsValidFor(context);
        }

        // NOTE: This code is very similar to a copy in AbsLibraryToolchain.GetLibraries...
        internal static Boolean LinkerFileBuildTypeMatches(CyBuildType buildType, CyBuildContext context)
        {
            // This is the same test as StaticLibBuildTypeMatches, but for linker script entries
            // instead of libraries.
            return buildType.FileType == CyFileType.LINKER_SCRIPT
                && buildType.IsValidFor(context);
        }

        // CyProject.GetOutputFile uses this, but ultimately the CyProject_PSoS_Lib returns the static library
        // to link from an exe.  
        internal override List<string> GetExpectedLibraryDependencies(CyBuildContext context, List<CyPrjMgmtProject> libDeps)
        {
            // Adds this project's own library target file, as reported by the context's toolchain,
            // to the base list. For the Loadable variations with more than one application image,
            // the image count is passed as a suffix; for example, ApplicationImages 2 gives "_2".
            // If the bootloadable data cannot be read, or there is only one image, the suffix
            // stays empty.
            List<string> result = base.GetExpectedLibraryDependencies(context, libDeps);
            string image = string.Empty;

            if (BuildVariation == DralaLixProjectVariation.Loadable || BuildVariation == DralaLixProjectVariation.LoadableAndBootloader)
            {
                CyBootloadableBuildData data;
                CyErr err = GetBootloadableData(out data);
                if (err.IsOk)
                {
                    CyBootloaderData cyData = data.GetBootloaderData(VirtualDirectoryName);
                    if (cyData.ApplicationImages > 1)
                    {
                        image = "_" + cyData.ApplicationImages;
                    }
                }
            }

            string outputFile = CyPrjMgmtProject.GetToolchain(context.ToolchainID).GetLibraryTargetFile(this, image, context);
            // Slashes are made uniform so that the path has the same form as the other entries of
            // the dependency list.
            outputFile = CyPathUtil.MakeSlashesUniform(outputFile);
            result.Add(outputFile);

            return result;
        }

        public override void CloseDoc()
        {
            // The DWR manager is told about the close before the base class closes the document.
            DWRMgr.OwningPrjClosedInDocMgr();
            
            base.CloseDoc();
        }

        /// <summary>
        /// Uses the named device from the catalog. If the name is null or empty, or the catalog
        /// returns no device for it, the catalog's default device is used, so the result depends
        /// only on the catalog.
        /// </summary>
        private static ICyDcDevice CreateDevice(String deviceName)
        {
            ICyDcDevice dev = null;
            var pl = CyDcPlugin.GetAppPlugin();

            ICyDcCatalog cat = pl.DeviceCatalog;
            if (!String.IsNullOrEmpty(deviceName))
            {
                dev = cat.GetDevice(deviceName);
            }
            if (dev == null) // no device name was set in the project file, create with the default device
            {
                dev = cat.DefaultDevice;
            }
            return dev;
        }

        /// <summary>
        /// This will return a PrivoNoExe MCU Folder if the device has more than one
        /// PROCESSOR.
        /// </summary>
        /// <param name="newFolderName">New name of the folder.</param>
        public ICyFolder CreateFolder(String newFolderName, out CyErr errors)
        {
            // A die with two or more processors gets an MCU folder added directly to this project.
            // If AddItem fails, errors carries the failure and null is returned; a
            // single-processor die uses the base folder creation.
            if (SelectedDevice.HardwareDie.AllProcessors.Count() > 1)
            {
                CyPrjMgmtMCUFolder newFolder = new CyPrjMgmtMCUFolder(newFolderName);
                errors = AddItem(newFolder, false, false);
                if (errors.IsNotOk)
                {
                    return null;
                }
                return newFolder;
            }
            else
            {
                return base.CreateFolder(newFolderName, out errors);
            }
        }

        /// <summary>
        /// Called when project is opened in document manager
        /// </summary>
        public override void OpenedInDocMgr()
        {
            // The DWR manager is null-checked here before it is notified, and the base handler
            // runs afterwards.
            if (DWRMgr != null)
                DWRMgr.OwningPrjOpenedInDocMgr();
            base.OpenedInDocMgr();
        }

        /// <summary>
        /// When called off the UI thread, the method schedules itself on the UI thread with
        /// BeginInvoke and returns at once, so the rest always runs on the UI thread. There it
        /// reloads every open file under the generated architecture folder and then tells the DWR
        /// manager that fitter data changed.
        /// </summary>
        private void BuildCompleteGUIWork()
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                app.BeginInvoke(new System.Windows.Forms.MethodInvoker(BuildCompleteGUIWork));
                return;
            }            

            CyPrjMgmtFolder prjItemDir = this.FindItemByCanonicalName<CyPrjMgmtFolder>(this.GenArchitectureDir, true);
            if (prjItemDir != null)
            {
                // All files at any depth under the generated folder are visited, and
                // ReloadFileIfOpen acts only on those open in an editor.
                foreach (CyPrjMgmtFile file in prjItemDir.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories))
                {
                    CyPrjMgr.ReloadFileIfOpen(file.VirtualName);
                }
            }

            if (DWRMgr != null)
            {
                DWRMgr.FitterDataChanged();
            }
        }  

        /// <summary>
        /// Responds to additions and removals of CyPrjMgmtItem's.  Then called to Project Managers named
        /// OnItemChanged.
        /// </summary>
        /// <param name="container">The Container the item was added to.</param>
        /// <param name="item">The item either being removed or added.</param>
        public override void OnItemChanged(ICyBaseContainer container, CyPrjMgmtItem item, bool isAdd)
        {
            // The DWR is loaded before the base handler and the component check run.
            DWRMgr.LoadDWRForProject(this); // in the event that this project didn't have a dwr file before this may tell it about it.
            base.OnItemChanged(container, item, isAdd);
            // NOTE:  Should be ok to load DWR and have refreshed called below, but if this is taking too long we might consider
            // a smarter mechanism to determine when to do this operation.
            ProjectComponentMgr.CheckForComponentChange(item, isAdd);

            // If the top component's display name no longer matches any component in the project
            // tree, the reference is cleared so it does not point at a removed item.
            if (TopComponent != null)
            {
                if (this.FindItemByDisplayName<CyPrjMgmtComponent>(TopComponent.DisplayName, SearchOption.AllDirectories) == null)
                {
                    TopComponent = null;
                }
            }
        }

        protected override void OnProjectRefreshed()
        {
            DWRMgr.LoadDWRForProject(this); // in the event that this project didn't have a dwr file before this may tell it about it.
            DWRMgr.UpdateSelectedDevice(this.SelectedDevice); //in the event a HEX was imported for a different FAMILY we need to update
            base.OnProjectRefreshed(); // call base implementation for at least exception handling
        }

        protected override void PostUserDataLoad()
        {
            // This override does not call the base implementation. It only updates the library
            // with this project's components of interest.
            SetInterestingCompsOnLibrary();
        }
        #endregion

        #region Build Overrides
        /// <summary>
        /// Runs the base setup first and appends action-specific steps only if that succeeded, so
        /// the added steps follow the generic ones. GENERATE_API adds the IDE export steps only
        /// when code generation setup succeeds, and any other action returns an error naming it.
        /// </summary>
        public override CyErr SetupBuild(CyBuildAction buildAction, IEnumerable<CyBuildContext> buildContexts, out ICollection<CyBuildStep> buildSteps, out ICollection<CyBuildPhaseData> progressPoints)
        {
            // setup generic elements
            CyErr err = base.SetupBuild(buildAction, buildContexts, out buildSteps, out progressPoints);
            if (err.IsOk)
            {
                switch (buildAction)
                {
                    case CyBuildAction.GENERATE_API:
                        err = SetupGenerateApplication(ref buildSteps, ref progressPoints);
                        if (!err.IsOk) { break; }
                        err = SetupGenerateIDEExportFiles(buildContexts, ref buildSteps, ref progressPoints);
                        break;
                    case CyBuildAction.BUILD:
                        err = SetupBuild(buildContexts, ref buildSteps, ref progressPoints);
                        break;
                    case CyBuildAction.REBUILD:
                        err = SetupRebuild(buildContexts, ref buildSteps, ref progressPoints);
                        break;
                    case CyBuildAction.CLEAN:
                        err = SetupClean(buildContexts, ref buildSteps, ref progressPoints);
                        break;
                    default:
                        err = new CyErr("Unhandled build action: " + buildAction);
                        break;
                }
            }
            return err;
        }

        /// <summary>
        /// When code generation is enabled, adds one "Code Generation" step, plus one progress
        /// point for each phase of the fitter if one is available. When code generation is
        /// disabled, it adds nothing and returns an error. The build path calls this only when code
        /// generation is enabled, so that error can come only from GENERATE_API.
        /// </summary>
        private CyErr SetupGenerateApplication(ref ICollection<CyBuildStep> buildSteps, ref ICollection<CyBuildPhaseData> progressPoints)
        {
            CyErr err = CyErr.Ok;
            if (!SkipCodeGen())
            {
                buildSteps.Add(new CyBuildStep("Code Generation", CodeGenStep));
                IEvreRen fitter = TryGetFitter();
                if (fitter != null)
                {
                    foreach (CyBuildPhaseData phase in fitter.BuildPhases)
                    {
                        progressPoints.Add(phase);
                    }
                }
            }
            else
            {
                err = new CyErr(CyPrjMgmtResource.GenerateAppCodeGenDisable);
            }

            return err;
        }

        /// <summary>
        /// Adds one "IDE Library Creation" step and one progress point per context. Each lambda
        /// captures that iteration's own foreach variable, so every step works on its own context.
        /// The method always returns Ok.
        /// </summary>
        private CyErr SetupGenerateIDEExportFiles(IEnumerable<CyBuildContext> buildContexts, ref ICollection<CyBuildStep> buildSteps, ref ICollection<CyBuildPhaseData> progressPoints)
        {
            CyErr err = CyErr.Ok;
            foreach (var buildContext in buildContexts)
            {
                buildSteps.Add(new CyBuildStep("IDE Library Creation", (s) => IdeLibGenStep(buildContext, s)));
                progressPoints.Add(CyBuildPhaseData.IDE_LIBRARY_CREATION);
            }

            return err;
        }

        /// <summary>
        /// Order matters here. Output directories are prepared for every context first, then code
        /// generation (or a warning when it is disabled and out of date), then the per-context
        /// steps. The per-context steps are skipped entirely when BuildParams holds
        /// BP_AutoDevSelectMode or code generation setup failed.
        /// </summary>
        private CyErr SetupBuild(IEnumerable<CyBuildContext> buildContexts, ref ICollection<CyBuildStep> buildSteps, ref ICollection<CyBuildPhaseData> progressPoints)
        {
            //Fitter is happen after code gen step and could crash in the set up buuild step. 
            //Setup output directory will crash if fitter has not been run yet
            foreach (var context in buildContexts)
            {
                SetupOutputDirectory(context);
            }

            CyErr err = CyErr.Ok;
            CyStsMsgNoticeSet noticeSet;
            if (SkipCodeGen())
            {
                // With code generation disabled, an out-of-date state only produces a notice, and
                // the build still goes on.
                if (IsCodeGenUpToDate() != CyPrjMgmtBuildStatus.UpToDate)
                {
                    noticeSet = CyPrjMgr.GetAppPlugin().NoticeSet;
                    prj.CodeGenDisabledButOutOfDate(noticeSet, ProjectID, this, new List<CyDocLoc>());
                }
            }
            else
            {
                err = SetupGenerateApplication(ref buildSteps, ref progressPoints);                
            }

            if (err.IsOk && !BuildParams.ContainsKey(BP_AutoDevSelectMode))
            {
                // Each context is added at the front, and the list is copied per iteration so
                // every Elf Tool step keeps a fixed snapshot. With contexts A then B, A's step
                // gets [A] and B's step gets [B, A].
                LinkedList<CyBuildContext> elfContexts = new LinkedList<CyBuildContext>();
                foreach (CyBuildContext context in buildContexts)
                {
                    elfContexts.AddFirst(context);
                    LinkedList<CyBuildContext> elfContextCopy = new LinkedList<CyBuildContext>(elfContexts);

                    // we need $Project_preBuild, $Project_compile, and $Project_link for every context
                    CyBuildStepDelegate funcPreBuild = null;
                    CyBuildStepDelegate funcCompile = null;
                    CyBuildStepDelegate funcLink = null;
                    CyBuildStepDelegate funcPostBuild = null;
                    // Each context gets five steps in a fixed order: pre-build, compile, link, ELF
                    // collation and post-build. Each step adds one matching progress point, so the
                    // two collections stay in step.
                    buildSteps.Add(new CyBuildStep("Pre-Build", funcPreBuild = (p => PreBuildStep(context, p))));
                    progressPoints.Add(CyBuildPhaseData.PREBUILDSTEPS);
                    buildSteps.Add(new CyBuildStep("Compile", funcCompile = (p => CompileStep(context, p))));
                    progressPoints.Add(CyBuildPhaseData.COMPILE);
                    buildSteps.Add(new CyBuildStep("Link", funcLink = (p => LinkStep(context, p))));
                    progressPoints.Add(CyBuildPhaseData.LINK);
                    // we then want to collate the ELF containers created in the link step and produce
                    // $Project.elf
                    buildSteps.Add(new CyBuildStep("Elf Tool", (p => RunElfTool(elfContextCopy, p))));
                    progressPoints.Add(CyBuildPhaseData.HEXFILEGENERATION);
                    buildSteps.Add(new CyBuildStep("Post-Build", funcPostBuild = (p => PostBuildStep(context, p))));
                    progressPoints.Add(CyBuildPhaseData.POSTBUILDSTEPS);

                }
                err = SetupGenerateIDEExportFiles(buildContexts, ref buildSteps, ref progressPoints);
                // The UV5 update is scheduled only when the device supports GPDSC and a .gpdsc
                // file already exists in the project directory, meaning an earlier export is being
                // refreshed.
                if (CyIDEExportManager.SupportsGpdsc(this.SelectedDevice) && File.Exists(Path.Combine(this.Project.VirtualDirectoryName, GetGpdscFileName())))
                {
                    buildSteps.Add(new CyBuildStep("Update UV5 project", ReExportUV5Project));
                    progressPoints.Add(CyBuildPhaseData.UPDATEUV5);
                }
                // In the same way, the gen_source file is regenerated only when makefiles are
                // supported and the file is already present.
                if (CyIDEExportManager.SupportsMakefile(this.SelectedDevice) && File.Exists(CyMakefileWriter.GetMakeGenSourceFile(this)))
                {
                    buildSteps.Add(new CyBuildStep("Update gen_source file", ReGenerateMakeGenSource));
                    progressPoints.Add(CyBuildPhaseData.UPDATEMAKEGENSOURCE);
                }

                // The third-party integration step is added only when the export settings target
                // an IDE that matches the selected device.
                if (CyIDEExportManager.IsTargetIdeMatchingDev(this.SelectedDevice, ExportSettings))
                {
                    buildSteps.Add(new CyBuildStep("Integration with third party IDEs", InternalExport));
                    progressPoints.Add(CyBuildPhaseData.THIRDPARTYINTEGRATION);
                }
            }

            return err;
        }
        #endregion
    }
}    
