/*
 * Builds a component's customizer DLL: its C# source files are compiled and its .resx files are
 * embedded as compiled resources. The public BuildIfNeeded overloads get the output path from the
 * customizer loader plugin. They check IsBuildNeeded, which requires that no file exists there,
 * that customizers are allowed and that some component has customizer source, and then call Build.
 * Build reads the project's customizer settings and gathers the components and their files. It
 * turns each .resx into a .resources file in a temp folder, compiles everything with
 * CSharpCodeProvider and reports compiler messages as notices. It then deletes the temp folder and
 * raises a refresh event. GetCustomizerAssemblyFile derives a cache file name from a SHA-256 hash
 * of the build inputs, so a changed input yields a new path and an existing file counts as
 * current.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.CodeDom.Compiler;

using Microsoft.CSharp;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Customizer
{
    public static class CyCustomizerBuilder
    {
        // This is the list of .net assemblies that need to be included when creating the assembly
        public static readonly string[] DotNetAssemblies = {
            "System.dll", 
            "System.Core.dll",
            "System.Data.dll",
            "System.Windows.Forms.dll",
            "System.Drawing.dll",
            "System.Numerics.dll",
            "System.Xml.dll"
        };

        /// <summary>
        /// This is evaluated once, when the class is first used, so CyApp.Current and its
        /// InstallLocation must already be set by then.
        /// </summary>
        public static readonly string[] CyAssemblies =
        {
            // The customizer API and the toolkit are parts of the program's one assembly.
            Path.Combine(CyApp.Current.InstallLocation, "bin", "NorleNo.exe")
        };

        /// <summary>
        /// Build phases are fairly generic accross all toolchains. These are the phases associated with building a customizer.
        /// </summary>
        public static readonly CyBuildPhaseData PHASE_RESOURCES = new CyBuildPhaseData(CyPrjMgmtResource.CustomizerBuildPhaseResource, "", 500);
        public static readonly CyBuildPhaseData PHASE_BUILD = new CyBuildPhaseData(CyPrjMgmtResource.CustomizerBuildPhaseCompile, "", 1000);
        /// <summary>
        /// BuildIfNeeded passes these three phases to the monitor in this order. Build then
        /// announces each one with StartingPhase as it reaches it: resources, compile, cleanup.
        /// </summary>
        public static readonly CyBuildPhaseData PHASE_CLEANUP = new CyBuildPhaseData(CyPrjMgmtResource.CustomizerBuildPhaseCleanup, "", 200);

        static MethodInvoker slowBuildMessage;

        /// <summary>
        /// Builds the customizer if IsBuildNeeded reports that a build is needed
        /// </summary>
        /// <param name="componentMgr">Component</param>
        /// <returns>if the build was successful</returns>
        public static CyErr BuildIfNeeded(ICyComponentManager componentMgr, out string outputPath)
        {
            // This starts as Ok, so the method reports success when there is no loader plugin,
            // with outputPath left empty. It also reports success when no build is needed, with
            // outputPath set to the expected file.
            CyErr err = CyErr.Ok;
            outputPath = string.Empty;

            if (CyCustomizerLoader.GetAppPlugin() != null)
            {
                // get the path for the cache customizers
                outputPath = CyCustomizerLoader.GetAppPlugin().GetComponentCustomizerAssemblyFile(componentMgr);

                // A build also needs the project manager plugin with EnableCustomizerBuild set.
                // Build checks the same flag again, which covers the overload that is called
                // without this test.
                if( IsBuildNeeded( componentMgr, outputPath ) && CyPrjMgr.GetAppPlugin() != null && CyPrjMgr.GetAppPlugin().EnableCustomizerBuild)
                {
                    ICyBuildProgressMonitor monitor = CyPrjMgr.BuildStsMsgWriter.CreateLogBuildMonitor();

                    CyBuildPhaseData[] phases = new CyBuildPhaseData[]{PHASE_RESOURCES, PHASE_BUILD, PHASE_CLEANUP};

                    CyPrjMgr.BuildStsMsgWriter.WriteLine(String.Format(CyPrjMgmtResource.BuildingCustomizer, componentMgr.DisplayName));

                    // The monitor is started with all phases before Build runs, because Build only
                    // calls StartingPhase on it. It is stopped after Build returns, whatever the
                    // result.
                    monitor.Start( phases, string.Empty );

                    err = Build(componentMgr, componentMgr.Project.GlobalSettings, monitor, outputPath);

                    monitor.Stop();

                    // Only the returned error decides the status text. The detailed compiler
                    // messages have already been written by Build.
                    string status = err.IsOk ? CyPrjMgmtResource.BuildStatusSucceeded : CyPrjMgmtResource.BuildStatusFailed;

                    CyPrjMgr.BuildStsMsgWriter.WriteLine(String.Format(CyPrjMgmtResource.CustomizerBuildStatus, componentMgr.DisplayName, status));
                }
            }

            return err;
        }

        /// <summary>
        /// Builds the customizer if it is forced or if IsBuildNeeded reports that a build is needed
        /// </summary>
        /// <param name="componentMgr">Component</param>
        /// <param name="force">forces a rebuild</param>
        /// <returns>if the build was successful</returns>
        public static CyErr BuildIfNeeded(ICyComponentManager componentMgr, ICyBuildProgressMonitor monitor, bool force, out string outputPath)
        {
            CyErr err = CyErr.Ok;

            // Unlike the other overload, this one uses the loader plugin directly and expects the
            // caller to supply the monitor and to start and stop it.
            outputPath = CyCustomizerLoader.GetAppPlugin().GetComponentCustomizerAssemblyFile(componentMgr);

            // With force set, the build runs even when the file already exists. The output is then
            // written again over that path, as long as Build finds customizer builds enabled.
            if(force || IsBuildNeeded( componentMgr, outputPath ) )
            {
                err = Build(componentMgr, componentMgr.Project.GlobalSettings, monitor, outputPath);
            }

            return err;
        }

        /// <summary>
        /// Determines if a build is needed for the passed in component manager instance
        /// </summary>
        /// <param name="componentMgr">ComponentMgr instance for the desired component</param>
        /// <returns>If the build is needed for that component</returns>
        public static bool IsBuildNeeded( ICyComponentManager componentMgr )
        {
            // This public form resolves the cached output path first, so callers only need the
            // component manager.
            string outputPath = CyCustomizerLoader.GetAppPlugin().GetComponentCustomizerAssemblyFile(componentMgr);
            return IsBuildNeeded( componentMgr, outputPath );
        }


        /// <summary>
        /// All three conditions must hold. Any existing file at outputPath counts as up to date,
        /// whatever it contains, so stale output is only avoided when the path itself changes with
        /// the inputs.
        /// </summary>
        private static bool IsBuildNeeded( ICyComponentManager componentMgr, string outputPath )
        {
            // this guard is necessary for meta-instances because they will not have an output
            return !File.Exists(outputPath) && componentMgr.AreCustomizersAllowed() && HasSourceBasedCustomizer(componentMgr);
        }

        internal static bool HasSourceBasedCustomizer( ICyComponentManager componentMgr )
        {
            // The search stops at the first component that has customizer source. An empty
            // component list gives false.
            List<CyComponentMaster> components = GetComponents(componentMgr);

            foreach( CyComponentMaster component in components )
            {
                if( component.HasRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_SRC ) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The name has the form DisplayName_hash.dll inside the cache folder. The hash is 32 bytes
        /// written as 64 lowercase hex digits, for example Foo_ followed by 64 hex characters and
        /// .dll.
        /// </summary>
        internal static string GetCustomizerAssemblyFile(ICyComponentManager componentMgr)
        {
            // make the file like name.hash where the hash is over the whole project and all the built
            // customizer code is part of the project
            string outputPath = CyPrjMgmtNameRestrictedFile.CreateName(componentMgr.Project, ".dll");

            // If the name-restricted project file already exists, it is returned as it is and no
            // hash is computed.
            if (!File.Exists(outputPath))
            {
                // only need the read-only settings
                ICyReadonlyGlobalProjectSettings settings = componentMgr.Project.ReadonlyGlobalSettings;

                // The hash value we write to the file.
                string hashValue = String.Empty;

                List<string> srcFiles, resxFiles;
                List<CyComponentMaster> components = GetComponents(componentMgr);

                GetRelevantFiles(components, out srcFiles, out resxFiles);

                // Sorting makes the hash independent of the order of components and dictionary
                // values. The same files in a different order give the same name.
                srcFiles.Sort();
                resxFiles.Sort();

                // Get the settings.
                string cmdLine;
                // The success flags are ignored here. A missing setting adds an empty string to
                // the hash data, exactly as Build will use it.
                GetCustomizerCmdLineOptions(settings, out cmdLine);

                string buildMode;
                GetCustomizerBuildMode(settings, out buildMode);

                IEnumerable<string> references;
                GetAssemblyReferenceOptions(componentMgr, settings, out references);

                // The above properties define a unique build configuration and the
                // values need to be added to the hash.

                StringBuilder data = new StringBuilder();

                // Component identifier
                data.Append(NormailizePath(componentMgr.VirtualName)).Append(cmdLine).Append(buildMode);

                // Customizer source code added
                foreach (string srcFile in srcFiles)
                {
                    // Each source adds its normalized path and its UTC last-write time in
                    // invariant culture. Touching, moving or renaming a file changes the hash, but
                    // the file contents are never read.
                    data.Append(NormailizePath(srcFile)).Append(File.GetLastWriteTimeUtc(srcFile).ToString(CultureInfo.InvariantCulture));
                }

                // Resource source code added
                foreach (string resFile in resxFiles)
                {
                    // Resource files follow the same rule: a new timestamp or a new path gives a
                    // new output file name.
                    data.Append(NormailizePath(resFile)).Append(File.GetLastWriteTimeUtc(resFile).ToString(CultureInfo.InvariantCulture));
                }

                // .Net and CY assemblies used to build added as well
                foreach (string assembly in references)
                {
                    // References add only their normalized paths, with no timestamps. A referenced
                    // DLL that is rebuilt at the same path does not change the hash.
                    data.Append(NormailizePath(assembly));
                }

                // The text is encoded as ASCII before hashing, so every non-ASCII character in a
                // path or name becomes the same '?' byte.
                using (SHA256 sha = SHA256.Create())
                {
                    // encode the string data as ascii
                    byte[] buffer = Encoding.ASCII.GetBytes(data.ToString());
                    // now produce hash value as string

                    buffer = sha.ComputeHash(buffer);

                    // Each byte becomes two lowercase hex digits via "x2". For example, byte 0x0A
                    // gives "0a", so the 32-byte SHA-256 result gives 64 characters.
                    foreach (byte b in buffer)
                        hashValue += b.ToString("x2");

                    // The display name is used verbatim in the file name, joined to the hash by an
                    // underscore.
                    outputPath = Path.Combine(CustomizerCacheDir, componentMgr.DisplayName + '_' + hashValue + ".dll");
                }
            }
            return outputPath;
        }

        /// <summary>
        /// Slashes are made uniform and the path is lowercased with the invariant culture, so
        /// hashes do not change with case or slash style.
        /// </summary>
        private static string NormailizePath( string path )
        {
            string retVal = CyPathUtil.MakeSlashesUniform(path).ToLowerInvariant();

            // remove the trailing slash if present
            try
            {
                DirectoryInfo info = new DirectoryInfo(retVal);
                // Trailing Path.DirectorySeparatorChar characters are trimmed only when
                // DirectoryInfo reports a parent. A root such as a drive root keeps its trailing
                // separator.
                if (info.Parent != null)
                {
                    retVal = retVal.TrimEnd(Path.DirectorySeparatorChar);
                }
            }
            catch (Exception)
            {
                // nothing to do
            }

            // If DirectoryInfo throws, for example on an empty string or invalid characters, the
            // lowercased, uniform-slash text is returned untrimmed.
            return retVal;
        }

        internal static bool GetCustomizerBuildMode(ICyReadonlyGlobalProjectSettings settings, out string buildMode)
        {
            // This reads a property from the Customizer property page. It returns false and an
            // empty string if the property cannot be read.
            return GetCustomizerBuildSetting(settings, "Customizer Build Mode", out buildMode);
        }

        internal static bool GetCustomizerCmdLineOptions(ICyReadonlyGlobalProjectSettings settings, out string cmdLine)
        {
            return GetCustomizerBuildSetting(settings, "Command Line Options", out cmdLine);
        }

        /// <summary>
        /// This reads the "Assembly References" setting and splits it into a list. Each entry is
        /// made canonical relative to the component's virtual directory, and then root macros are
        /// expanded. If the setting cannot be read, it returns false with an empty list. A null
        /// componentMgr resolves entries against an empty directory.
        /// </summary>
        public static bool GetAssemblyReferenceOptions(ICyComponentManager componentMgr, ICyReadonlyGlobalProjectSettings settings, out IEnumerable<string> assemblies)
        {

            string references;
            bool success = GetCustomizerBuildSetting(settings, "Assembly References", out references);
            CyErr err = CyErr.Ok;

            CyPathUtil util = CyApp.GetCurrentApp().PathUtil;

            string fullVirtualDir = "";

            if (componentMgr != null)
            {
                fullVirtualDir = componentMgr.VirtualDirectoryName;
            }
            

            if (success)
            {
                List<string> refAssemblies = CyBasic.ConvertStringToList(references);
                CyMacro[] macroList = new CyMacro[] { CyApp.GetCurrentApp().RootMacro };

                for (int i = 0; i < refAssemblies.Count; i++)
                {
                    // If canonicalization fails, the raw entry is kept, so text that is only a
                    // macro still reaches ReplaceMacros below and is expanded there.
                    string canonical = util.CreateCanonical(refAssemblies[i], fullVirtualDir, out err);
                    if (err.IsNotOk)
                    {
                        //it may not be a file, and may just be a macro
                        canonical = refAssemblies[i];
                    }

                    // Macros are expanded after canonicalization, and the result replaces the
                    // entry in place, keeping the setting's order.
                    refAssemblies[i] = CyMacro.ReplaceMacros(macroList, canonical);
                }

                assemblies = refAssemblies;
            }
            else
            {
                assemblies = new List<string>();
            }

            return success;
        }

        static bool GetCustomizerBuildSetting(ICyReadonlyGlobalProjectSettings settings, string setting, out string value)
        {
            // This is used for every customizer setting, not only the build mode. The value is the
            // property text when the read succeeds and empty otherwise.
            CyRsltOrErr<string> buildModeRslt = settings.GetPropertyAsString(CyPropertyPagesEnums.Customizer, setting);

            value = buildModeRslt.IsOk ? buildModeRslt.Value : string.Empty;
            return buildModeRslt.IsOk;
        }

        private static void AddReferences(ref CompilerParameters parameters, IEnumerable<string> assemblies)
        {
            // Each path is appended in the order given. Duplicates between the .NET, app and
            // project lists are not filtered here.
            foreach (string assembly in assemblies)
            {
                parameters.ReferencedAssemblies.Add(assembly);
            }
        }

        /// <summary>
        /// Each component item under the manager is mapped to its library master by DisplayName,
        /// using DralaZaelector.EXIST_SELECTOR. Items with no master found are skipped, and two
        /// items with the same DisplayName add that master twice.
        /// </summary>
        static List<CyComponentMaster> GetComponents( ICyComponentManager componentMgr )
        {
            List<CyComponentMaster> components = new List<CyComponentMaster>();

            // get all the components used in this instance
            IEnumerable<CyPrjMgmtComponent> subTreeComponents = componentMgr.AllItems<CyPrjMgmtComponent>(SearchOption.TopDirectoryOnly, true);

            foreach (CyPrjMgmtComponent subCompMstr in subTreeComponents)
            {
                CyComponentMaster compMstr = componentMgr.Library.GetComponentMaster(subCompMstr.DisplayName, DralaZaelector.EXIST_SELECTOR);

                if (compMstr != null)
                {
                    components.Add(compMstr);
                }
            }

            return components;
        }

        /// <summary>
        /// Only the values of each component's file-name dictionaries are kept, in component order.
        /// The keys are ignored, and components without the matching representation add nothing.
        /// </summary>
        static void GetRelevantFiles(List<CyComponentMaster> components, out List<string> srcFiles, out List<string> resxFiles)
        {
            resxFiles = new List<string>();
            srcFiles = new List<string>();

            foreach (CyComponentMaster component in components)
            {
                if (component.HasRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_SRC))
                {
                    CyDictionary<string, string> files = component.GetCustomizerSrcFileNames();
                    foreach (string file in files.Values)
                    {
                        srcFiles.Add(file);
                    }
                }

                if (component.HasRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_RESX))
                {
                    CyDictionary<string, string> files = component.GetCustomizerResxFileNames();
                    foreach (string file in files.Values)
                    {
                        resxFiles.Add(file);
                    }
                }
            }
        }

        /// <summary>
        /// Every .resx of every component is compiled into one temp folder, named after the output
        /// file name without its extension. The loop stops at the first failure and returns that
        /// error, with the paths already built left in resourceFiles.
        /// </summary>
        static CyErr GetBuildResources(List<CyComponentMaster> components, string assemblyName, out List<string> resourceFiles)
        {
            CyErr err;
            string componentRootName = string.Empty;

            resourceFiles = new List<string>();

            // because the resource files are part of the customizer assembly we need to build them all into one location before the assembly build so that it can 
            // be made an embedded resource. Currently there is no way to merge them
            assemblyName = Path.GetFileNameWithoutExtension(assemblyName);

            foreach (CyComponentMaster component in components)
            {
                // The root namespace is taken from the component's own customizer source. It
                // becomes the prefix of each resource name, so the embedded names match that
                // code's namespace.
                componentRootName = FindComponentRootName(component);

                if (component.HasRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_RESX))
                {
                    CyDictionary<string, string> files = component.GetCustomizerResxFileNames();
                    foreach (string resxFile in files.Values)
                    {
                        string outputFileName = GenerateResourcesFileName(resxFile, componentRootName);
                        string targetPath;

                        err = BuildResource(assemblyName, resxFile, outputFileName, out targetPath);

                        if (err.IsOk)
                        {
                            resourceFiles.Add(targetPath);
                        }
                        else
                        {
                            return err;
                        }
                    }
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// The returned error is the directory-creation result, unless reading or writing throws,
        /// in which case the exception replaces it.
        /// </summary>
        static CyErr BuildResource(string assemblyName, string resxFile, string outputFileName, out string targetPath)
        {
            // make a subdirectory in temp to hold the resources
            string buildDir = Path.Combine(Path.GetTempPath(), assemblyName);

            // Make sure it exists
            CyErr err = CyDirectory.CreateDirectory(buildDir);

            // Target path to write resource to
            targetPath = Path.Combine(buildDir, outputFileName);

            // Do the operation
            try
            {
                // Take a .resx file, make a .resources dll, write it somewhere
                // Opening the source file
                // BasePath is important when dealing with relative path references.
                using (ResXResourceReader reader = new ResXResourceReader(resxFile))
                {
                    reader.BasePath = Path.GetDirectoryName(resxFile);
                    // Operate added to the destination file
                    using (ResourceWriter writer = new ResourceWriter(targetPath))
                    {
                        // Every entry is copied under its key's string form. The values are those
                        // produced by ResXResourceReader, with file references resolved against
                        // BasePath.
                        foreach (DictionaryEntry entry in reader)
                        {
                            writer.AddResource(entry.Key.ToString(), entry.Value);
                        }

                        // ResourceWriter produces the .resources file when it is closed, so the
                        // file is complete only after this call.
                        writer.Close();
                    }
                }
            }
            catch (Exception e)
            {
                err = new CyErr(e);
            }

            return err;
        }

        /// <summary>
        /// The name is root, then hierarchy, then file name, then ".resources". For example,
        /// Strings.resx in folder sub\deep below the customizer folder, with root Acme.Comp, gives
        /// Acme.Comp.sub.deep.Strings.resources. Directly in the customizer folder it gives
        /// Acme.Comp.Strings.resources.
        /// </summary>
        static string GenerateResourcesFileName(string resxPath, string rootNamespace)
        {
            string resxDir = Path.GetDirectoryName(resxPath);
            string fileName = Path.GetFileNameWithoutExtension(resxPath);
            string hierarchyName = string.Empty;

            // Does not need to hierarchy if stored in Customizer folder
            if (!resxDir.EndsWith(CyPrjMgmtResource.CustomizerFolderName, StringComparison.OrdinalIgnoreCase))
            {
                // The test is case-insensitive and only checks how the directory path ends, so any
                // folder name ending in those characters skips the hierarchy part.
                hierarchyName = GetHierarchicalName(resxDir);
            }
            //Can be empty
            string outputFileName = !string.IsNullOrEmpty(hierarchyName) ?
                string.Format("{0}.{1}.{2}{3}", rootNamespace, hierarchyName, fileName, ".resources")
                : string.Format("{0}.{1}{2}", rootNamespace, fileName, ".resources");
                

            // If no root namespace was found, the name starts with a dot, as in
            // .Strings.resources.
            return outputFileName;
        }

        static string GetHierarchicalName(string parentDir)
        {
            string hierarchyDir = CyPathUtil.MakeSlashesUniform(parentDir);
            // This finds the last separator-wrapped customizer folder segment. If it is absent,
            // pos is -1, the whole path is kept, and the next step drops only its first segment.
            int pos = hierarchyDir.LastIndexOf(string.Format("{0}{1}{2}", Path.DirectorySeparatorChar, CyPrjMgmtResource.CustomizerFolderName, Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
            hierarchyDir = hierarchyDir.Substring(pos + 1);

            // Should be of the form "Custom/schematic/....", remove CUSTOMIZER_FOLDER_NAME
            int pos1 = hierarchyDir.IndexOf(Path.DirectorySeparatorChar);
            // Everything up to and including the first separator is removed, which strips the
            // customizer folder name. For example, customizer\sub\deep becomes sub\deep and then
            // sub.deep.
            hierarchyDir = hierarchyDir.Substring(pos1 + 1);
            // Should be of the form "schematic/....", replace '/' with '.'
            hierarchyDir = hierarchyDir.Replace(Path.DirectorySeparatorChar, '.');

            return hierarchyDir;
        }

        /// <summary>
        /// The StorageName is inserted into the pattern, and every source line is scanned for a
        /// namespace declaration containing it. component_root captures everything up to and
        /// including StorageName. For example, with StorageName Comp, the line "namespace
        /// Acme.Comp.Ui {" gives Acme.Comp.
        /// </summary>
        static string FindComponentRootName(CyComponentMaster component)
        {
            string componentRootName = string.Empty;
            string completeNamespace = string.Empty;

            if (component.HasRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_SRC))
            {
                Regex regex = new Regex(string.Format(@"\s*namespace\s+(?<complete_namespace>(?<component_root>(\w+\.)*{0})(\.\w+)*)(\W.*)?$", component.StorageName), RegexOptions.ExplicitCapture);

                CyDictionary<string, string> files = component.GetCustomizerSrcFileNames();
                foreach (string customizerFile in files.Values)
                {
                    CyErr err;
                    string[] lines = CyFile.ReadAllText(customizerFile, out err);
                    if (err.IsOk)
                    {
                        foreach (string line in lines)
                        {
                            Match match = regex.Match(line);
                            if (match.Success)
                            {
                                componentRootName = match.Result("${component_root}");
                                completeNamespace = match.Result("${complete_namespace}");
                                // The break leaves only the line loop. Later source files are
                                // still scanned, so the last file with a matching line decides the
                                // result. Files that fail to read are skipped.
                                break;
                            }
                        }
                    }
                }
            }

            return componentRootName;
        }

        static CyErr HandleErrorsWarnings(ICyComponentManager componentMgr, CompilerResults results)
        {
            CyErr err = CyErr.Ok;

            // Warnings alone leave err Ok but are still reported. Only compiler errors turn the
            // result into a failure.
            if (results.Errors.HasErrors || results.Errors.HasWarnings)
            {
                if (results.Errors.HasErrors)
                {
                    err = new CyErr("Failed building customizers for " + componentMgr.DisplayName);
                }

                CyPrjMgr mgr = CyPrjMgr.GetAppPlugin();

                // add error messages
                foreach (CompilerError error in results.Errors)
                {
                    // Each compiler message's file, line and column become a document location. If
                    // no editor location can be made, the message is posted with an empty location
                    // list.
                    CyFileLocation1 loc = new CyFileLocation1(error.FileName, (uint)error.Line, (uint)error.Column);
                    CyDocLoc docLoc = CyDocLoc.CreateFileEditorDocLoc(loc);

                    List<CyDocLoc> docLocs = new List<CyDocLoc>();
                    if (docLoc != null)
                    {
                        docLocs.Add(docLoc);
                    }

                    // Warnings use the WarningMsg format and errors use the GenericErrorText
                    // prefix. Each is written to the build log and also added as a notice for the
                    // project.
                    if (error.IsWarning)
                    {
                        CyPrjMgmtProject prj = componentMgr != null ? componentMgr.Project : null;
                        CyPrjMgr.BuildStsMsgWriter.WriteLine(String.Format(CyPrjMgmtResource.WarningMsg, error.ErrorText), prj, docLocs);
                        NorleNo.Common.ProjMgmt.prj.CustomizerCompilerWarning(mgr.NoticeSet, CyPrjMgr.GetProjectId(componentMgr), componentMgr, docLocs, error.ErrorText);
                    }
                    else
                    {
                        CyPrjMgmtProject prj = componentMgr != null ? componentMgr.Project : null;
                        CyPrjMgr.BuildStsMsgWriter.WriteLine(CyPrjMgmtResource.GenericErrorText + ": " + error.ErrorText, prj, docLocs);
                        NorleNo.Common.ProjMgmt.prj.CustomizerCompilerError(mgr.NoticeSet, CyPrjMgr.GetProjectId(componentMgr), componentMgr, docLocs, error.ErrorText);
                    }
                }

                // publish the notices at the end
                mgr.PublishNotices();
            }

            return err;
        }

        /// <summary>
        /// All resource files share the one temp folder made by BuildResource. The first iteration
        /// deletes it recursively, and the Exists check skips the rest. An empty list does nothing.
        /// </summary>
        static void CleanResources(List<string> resourceFiles)
        {
            foreach (string f in resourceFiles)
            {
                string dir = Path.GetDirectoryName(f);
                if (Directory.Exists(dir))
                {
                    CyDirectory.Delete(dir, true);
                }
            }
        }

        /// <summary>
        /// This does nothing unless the project manager plugin exists with EnableCustomizerBuild
        /// set. It reads the settings the same way GetCustomizerAssemblyFile does, so the build
        /// matches the hashed configuration, then builds resources, compiles and cleans up.
        /// </summary>
        static CyErr Build(ICyComponentManager componentMgr, ICyReadonlyGlobalProjectSettings settings, ICyBuildProgressMonitor monitor, string assemblyName)
        {
            CyErr err = CyErr.Ok;

            CyPrjMgr mgr = CyPrjMgr.GetAppPlugin();

            if (mgr != null && mgr.EnableCustomizerBuild)
            {
                CyApp app = CyApp.GetCurrentApp();

                CyAbsPath appPath = CyAbsPath.Convert(app.InstallLocation).Value;
                CyAbsPath customizerPath = CyAbsPath.Convert(componentMgr.VirtualDirectoryName).Value;

                // The slow-build message is shown at most once per plugin, because the flag is set
                // after posting it. It is shown only outside unit tests and when
                // appPath.IsDescendant(customizerPath) holds.
                if (!app.IsUnitTest && appPath.IsDescendant(customizerPath) && !mgr.WarnedCustomizerBuildSlow)
                {
                    try
                    {
                        // The message is marshalled to the UI thread with BeginInvoke when called
                        // from another thread, so the build does not wait for it.
                        if (CyApp.Current.InvokeRequired)
                        {
                            CyApp.Current.BeginInvoke(
                                (MethodInvoker)delegate()
                                {
                                    prj.CustomizerBuildSlow(CyApp.Current.MessageManager);
                                }
                            );
                        }
                        else
                        {
                            prj.CustomizerBuildSlow(CyApp.Current.MessageManager);
                        }

                        CyPrjMgr.GetAppPlugin().WarnedCustomizerBuildSlow = true;
                    }
                    catch (Exception ex)
                    {
                        err = new CyErr(ex);
                    }
                }



                // Get the settings.
                string cmdLine;
                GetCustomizerCmdLineOptions(settings, out cmdLine);

                string buildMode;
                GetCustomizerBuildMode(settings, out buildMode);

                IEnumerable<string> references;
                GetAssemblyReferenceOptions(componentMgr, settings, out references);

                List<string> srcFiles, resxFiles;
                List<string> resourceFiles = null;
                List<CyComponentMaster> components = GetComponents(componentMgr);

                GetRelevantFiles(components, out srcFiles, out resxFiles);

                monitor.StartingPhase(PHASE_RESOURCES);

                // first build all of the resources
                err = GetBuildResources(components, assemblyName, out resourceFiles);

                
                if (err.IsOk)
                {
                    // The DLL is written directly to assemblyName at warning level 4. The pdbonly
                    // debug switch is always added after the user's command-line options.
                    CompilerParameters compParams = new CompilerParameters();
                    compParams.GenerateExecutable = false;
                    compParams.GenerateInMemory = false;
                    compParams.OutputAssembly = assemblyName;
                    compParams.WarningLevel = 4;

                    compParams.CompilerOptions = cmdLine + " /debug:pdbonly";

                    // The temp .resources files are embedded by path, and their file names become
                    // the resource names the customizer code looks up.
                    compParams.EmbeddedResources.AddRange(resourceFiles.ToArray());

                    // Any build-mode value other than the Debug value, including an empty one from
                    // a missing setting, adds /optimize. For example, "/unsafe" in release gives
                    // "/unsafe /debug:pdbonly /optimize".
                    if (buildMode == CyPrjMgmtResource.CustomizerBuildModeValue_Debug)
                    {
                        compParams.IncludeDebugInformation = true;
                    }
                    else
                    {
                        compParams.CompilerOptions += " /optimize";
                    }


                    // add all the references
                    AddReferences(ref compParams, DotNetAssemblies);
                    // References are added in order: .NET framework assemblies, then the
                    // application executable, then the project's configured references.
                    AddReferences(ref compParams, CyAssemblies);
                    AddReferences(ref compParams, references);

                    monitor.StartingPhase(PHASE_BUILD);

                    DirectoryInfo parentDir;
                    // The output's parent folder is created before compiling. A failure in either
                    // step skips compilation, but cleanup below still runs.
                    if ((err = CyDirectory.GetParent(assemblyName, out parentDir)).IsOk)
                    {
                        if ((err = CyDirectory.CreateDirectory(parentDir.FullName)).IsOk)
                        {
                            try
                            {
                                // note the using the file names instead of the stream seemed to work better
                                using (CodeDomProvider provider = new CSharpCodeProvider())
                                {
                                    // The sources are compiled from their file paths. Any
                                    // exception, for example from starting the compiler, becomes
                                    // the returned error.
                                    CompilerResults results = provider.CompileAssemblyFromFile(compParams, srcFiles.ToArray());

                                    //localized warning and error messages
                                    err = HandleErrorsWarnings(componentMgr, results);
                                }
                            }
                            catch (Exception ex)
                            {
                                err = new CyErr(ex);
                            }
                        }
                    }


                    // Cleanup runs whenever the resources were built, whether or not compilation
                    // succeeded, so the temp folder does not outlive the build.
                    monitor.StartingPhase(PHASE_CLEANUP);
                    // clean up resources
                    CleanResources(resourceFiles);
                }

                // this will clear the cache so that it will attempt to load the new customizer file
                CyApp.Current.RfrMgr.RaiseEvent(CyRfrMgrAction.ComponentUpdated, componentMgr.Project.GetAsMarker(), CySsModelRefreshReasons.CUSTOMIZER_REBUILT);
            }

            // err can only be not Ok when the enabled-build block ran, so the plugin exists here.
            // The refresh event above has already been raised, even for a failed build.
            if (err.IsNotOk)
            {
                mgr = CyPrjMgr.GetAppPlugin();

                // We show only 1 error message, this is the error message
                // If any individual errors are encountered we stop the build,
                // The related error message will be reported by re-entrancy.
                CyPrjMgr.BuildStsMsgWriter.WriteLine(CyPrjMgmtResource.GenericErrorText + ": " + err.Message);
                // After any per-message notices from HandleErrorsWarnings, one summary notice with
                // no document location is added and all notices are published.
                prj.CustomizerCompilerError(mgr.NoticeSet, CyPrjMgr.GetProjectId(componentMgr), componentMgr, new CyDocLoc[0], err.Message);
                mgr.PublishNotices();
            }

            return err;
        }

        /// <summary>
        /// This is read only inside methods, after type initialization has finished, so its place
        /// after the other static fields does not matter.
        /// </summary>
        private static readonly string CustomizerCacheDir = Path.Combine(CyApp.AppDataPath, "customizer_cache");
    }
}
