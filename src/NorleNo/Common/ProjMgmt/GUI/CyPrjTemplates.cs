/*
 * Creates new projects from template files under the install location and offers them as project
 * templates in the new-project UI. For an executable design project, CreateNewDesignPrj expands
 * the base .cyprj template into the target file with the project name filled in, opens it through
 * the document manager and copies a version file next to it. It then sets the variation, device
 * and boot component, adds the default folders, files, schematic and .cydwr through
 * AddItemsToProj, and saves. The library path expands and opens its own template and saves, with
 * no added content, and AbortPrjCreation deletes the project directory and closes the documents in
 * it. The two plugin classes register the templates once all plugins are loaded, and Init must run
 * first because its framework is captured by the templates created then.
 */
#region Using directives

using System;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Platforms;
using NorleNo.Common.ProjMgmt.DWR;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;

using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;

using NorleNo.JalneMex;
using NorleNo.Common.ProjMgmt.DeviceSelector;

using prj = NorleNo.Common.ProjMgmt.Model.CyProjObjMessage;
using lib = NorleNo.Common.ProjMgmt.Library.CyLibMessage;
using premsg = NorleNo.Common.ProjMgmt.Push.CyPushLibMessageMapper;

#endregion

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Holds no state of its own; every method works from the current app, its message manager and
    /// the framework passed in.
    /// </summary>
    public static class CyPrjTemplates
    {
        /// <summary>
        /// Fills a freshly created executable project with its starting content, in this order:
        /// source and header folders, the top design block, main.c and device.h, an opened empty
        /// schematic, and the .cydwr file. The first failing step reports a template failure and
        /// returns its error. Steps that already ran are not undone, which is left to
        /// AbortPrjCreation. The project must be a CyPrjMgmtProjectPrivoNoExe or the cast throws.
        /// </summary>
        private static CyErr AddItemsToProj(CyPrjMgmtProject project, WellaTo framework)
        {
            #region Setup
            //
            // Setup
            //

            CyStsMsgMgr mm = CyApp.CurrentMsgMgr;

            string prjDir;
            string topFileName;
            string topFilePath;
            CyPrjMgmtBlock topBlock;

            CyPrjMgmtProjectPrivoNoExe privonoExeProj = (CyPrjMgmtProjectPrivoNoExe)project;
            CyErr localErr;

            // topFilePath is used twice: as the path of the top design block and, further down, as
            // the folder that holds the schematic.
            prjDir = privonoExeProj.CanonicalDir;
            topFileName = CyPrjMgmtResource.TopDesign;
            topFilePath = Path.Combine(prjDir, topFileName);

            //-----
            // Create filters
            localErr = CreateFilters(project);
            // CreateFilters hands back the result of its last CreateFolder call, so this check
            // sees the header-folder step.
            if (localErr.IsNotOK)
            {
                prj.FailedToCreateTemplate(mm, project.Name, localErr.Message, Application.ProductName);
                return localErr; // <== FAILED_EXIT
            }


            #endregion

            #region Create design

            /////////////////////////////
            // Create default design
            /////////////////////////////

            topBlock = privonoExeProj.CreateBlock(topFilePath, out localErr);
            // CreateBlock signals failure by returning null, with the reason in localErr.
            if (topBlock == null)
            {
                prj.FailedToCreateTemplate(mm, project.Name, localErr.Message, Application.ProductName);
                return localErr; // <== FAILED_EXIT
            }
            // The block must be set as the top block before the schematic step, which creates its
            // file inside topBlock.
            privonoExeProj.TopBlock = topBlock;

            #endregion

            #region Copy and add additional files

            //
            // Add the main.c file
            //

            string mainFileName = "main.c";
            string btldrMainFileName = "btldr_main.c";
                                    
            // Bootloader and MultiAppBootloader variations copy btldr_main.c, every other
            // variation copies main.c; the destination is named main.c in both cases, so the
            // project always has the same entry file name.
            string srcFile = Path.Combine(DesignTemplateDir, 
                (privonoExeProj.Variation == DralaLixProjectVariation.Bootloader || privonoExeProj.Variation == DralaLixProjectVariation.MultiAppBootloader) ?
                    btldrMainFileName :
                    mainFileName);
            string destFile = Path.Combine(prjDir, mainFileName);

            // device.h
            string srcDevHFile = Path.Combine(DesignTemplateDir, "device.h");
            string destDevHFile = Path.Combine(prjDir, "device.h");

            // Both files are added to the project before their contents are copied; main.c gets
            // the C_FILE build type, while device.h gets NONE.
            if (privonoExeProj.CreateFile(destFile, CyBuildTypeMgr.C_FILE, out localErr) == null)
            {
                prj.FailedToCreateTemplate(mm, project.Name, localErr.Message, Application.ProductName);
                return localErr; // <== FAILED_EXIT
            }
            if (privonoExeProj.CreateFile(destDevHFile, CyBuildTypeMgr.NONE, out localErr) == null)
            {
                prj.FailedToCreateTemplate(mm, project.Name, localErr.Message, Application.ProductName);
                return localErr; // <== FAILED_EXIT
            }
            // Copies are made with overwrite set to true, so an existing file at the destination
            // is replaced by the template content.
            localErr = CyFile.Copy(srcFile, destFile, true);
            if (localErr.IsNotOK)
            {
                prj.FailedToCreateTemplate(mm, project.Name, localErr.Message, Application.ProductName);
                return localErr; // <== FAILED_EXIT
            }
            localErr = CyFile.Copy(srcDevHFile, destDevHFile, true);
            if (localErr.IsNotOK)
            {
                prj.FailedToCreateTemplate(mm, project.Name, localErr.Message, Application.ProductName);
                return localErr; // <== FAILED_EXIT
            }


            #endregion

            #region Open default schematic

            /////////////////////////////
            // Open default schematic
            /////////////////////////////

            string filename = CyPrjMgmtResource.TopDesign + CyBlockRepTypeInfo.GetExtn(CyBlockRepTypeEnum.SCHEMATIC);
            // Example: with prjDir "C:\w\Blinky" the schematic path becomes
            // "C:\w\Blinky\<TopDesign>\<TopDesign><schematic extension>", inside the top block's
            // folder.
            filename = Path.Combine(topFilePath, filename);
            CyDocumentManager docMgr = framework.DocumentManager;

            // The schematic is registered in the top block first and then opened as a new document
            // under the same path.
            if (topBlock.CreateFile(filename, CyBuildTypeMgr.NONE, out localErr) == null)
            {
                prj.FailedToCreateTemplate(mm, project.Name, localErr.Message, Application.ProductName);
                return localErr; // <== FAILED_EXIT
            }
            ICyDocument schDoc = docMgr.NewFile(Path.GetFileName(filename), filename, out localErr);
            if (schDoc == null)
            {
                prj.FailedToCreateTemplate(mm, project.Name, localErr.Message, Application.ProductName);
                return localErr; // <== FAILED_EXIT
            }
            // Saving right after NewFile puts the empty schematic on disk; ShowDoc(true) then
            // displays it in the editor.
            schDoc.Save(); // save an empty schematic to disk
            schDoc.ShowDoc(true);

            #endregion

            #region Add NAME_RESTRICTED file dwr

            /////////////////////////////
            // Add .cydwr file 
            /////////////////////////////            

            string dwrFile = CyPrjMgmtNameRestrictedFile.CreateName(project, ".cydwr"); 

            // The default data file is written to disk before it is added to the project under the
            // Design parent.
            localErr = CyDWRData.CreateDefaultDataFileOnDisk(dwrFile, true);
            if (localErr.IsNotOK)
            {
                prj.FailedToCreateTemplate(mm, project.Name, localErr.Message, Application.ProductName);
                return localErr; // <== FAILED_EXIT
            }

            if (privonoExeProj.CreateNameRestrictedFile(dwrFile, CyBuildTypeMgr.NONE, CyParentType.Design, out localErr) == null)
            {
                prj.FailedToCreateTemplate(mm, project.Name, localErr.Message, Application.ProductName);
                return localErr; // <== FAILED_EXIT
            }          

            #endregion
           
            // Every earlier failure returned already, so localErr here carries the last step's
            // passing result.
            return localErr;
        }

        /// <summary>
        /// Adds two folders to the project: the source folder filtering c, s, asm and a51 files,
        /// and the header folder filtering h files. Each extension has its leading dot trimmed, so
        /// ".asm" is stored as "asm". The returned error comes from the second CreateFolder call,
        /// since the first call's localErr is overwritten.
        /// </summary>
        internal static CyErr CreateFilters(CyPrjMgmtProject project)
        {
            CyErr localErr;

            //-----
            // Create source files
            CyPrjMgmtFolder newFolder;
            // The cast assumes CreateFolder returns a CyPrjMgmtFolder; a result of another type
            // makes the cast throw.
            newFolder = (CyPrjMgmtFolder)project.CreateFolder(CyPrjMgmtResource.SourceFilesFolderName, out localErr);
            List<string> filters = new List<string>();
            filters.Add(".c".TrimStart('.'));
            filters.Add(".s".TrimStart('.'));
            filters.Add(".asm".TrimStart('.'));
            filters.Add(".a51".TrimStart('.'));
            newFolder.Filters = filters;

            //-----
            // Create header files
            newFolder = (CyPrjMgmtFolder)project.CreateFolder(CyPrjMgmtResource.HeaderFilesFolderName, out localErr);
            filters.Clear();
            filters.Add(".h".TrimStart('.'));
            newFolder.Filters = filters;

            return localErr;
        }


        /// <summary>
        /// Create dictionary for PrivoNo exe template.
        /// </summary>
        /// <param name="fullProjectName"></param>
        /// <returns></returns>
        private static CyDictionary<string, string> CreateTemplateDict(string fullProjectName)
        {
            // Example: "C:\w\Blinky.cyprj" gives "Blinky", which is then XML-escaped because it is
            // substituted into the template text under the key ProjectName.
            var prjName = Path.GetFileNameWithoutExtension(fullProjectName);

            var escPrjName = prjName;
            escPrjName = CyXmlTools.EscapeForXml(escPrjName);

            var templateDict = new CyDictionary<string, string>();
            templateDict.Add(@"ProjectName", escPrjName);

            return templateDict;
        }

        /// <summary>
        /// Opens a reader on the given path; on any exception it reports a read failure, using the
        /// inner exception's message when there is one and the outer message otherwise, and returns
        /// null. The caller owns and must close the returned reader.
        /// </summary>
        private static StreamReader ProtectedReaderCtor(string source)
        {
            StreamReader reader = null;
            try
            {
                reader = new StreamReader(source);
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    prj.FailedToReadFile(CyApp.GetCurrentApp().MessageManager, source, e.InnerException.Message);
                }
                else
                {
                    prj.FailedToReadFile(CyApp.GetCurrentApp().MessageManager, source, e.Message);
                }
                return null;
            }

            return reader;
        }

        /// <summary>
        /// Same pattern as ProtectedReaderCtor for writing: a StreamWriter creates or overwrites
        /// the destination, and a failure is reported through M0026 and yields null.
        /// </summary>
        private static StreamWriter ProtectedWriterCtor(string destination)
        {
            StreamWriter writer = null;
            try
            {
                writer = new StreamWriter(destination);
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    prj.M0026(CyApp.GetCurrentApp().MessageManager, destination, e.InnerException.Message);
                }
                else
                {
                    prj.M0026(CyApp.GetCurrentApp().MessageManager, destination, e.Message);
                }
                return null;
            }

            return writer;
        }

        /// <summary>
        /// Copies templates/files/projectVersionFile.cyversion from the install location to the
        /// project directory, named after the project; for example "C:\w\Blinky.cyprj" gets
        /// "C:\w\Blinky.cyversion". Problems are reported but never returned, so project creation
        /// continues without the file.
        /// </summary>
        private static void CopyVersionFileToProj(string fullProjName)
        {
            string srcFile = CyApp.GetCurrentApp().InstallLocation;
            string basePath = @"templates/files/projectVersionFile.cyversion";
            string srcFullName = string.Empty;
            var localErr = CyBasicPath.Combine(srcFile, basePath, out srcFullName);
            if (localErr.IsNotOK)
            {
                // The message path is joined by hand because the failed Combine produced no usable
                // name.
                prj.UnableToCreateDir(CyApp.GetCurrentApp().MessageManager, srcFile + CyPathUtil.PathDirSeperator + basePath, localErr.Message);
                return;
            }

            string versionFileName = Path.GetFileNameWithoutExtension(fullProjName) + ".cyversion";
            string projectDir = string.Empty;
            localErr = CyBasicPath.GetDirectoryName(fullProjName, out projectDir);
            // A failure to get the directory returns quietly, with no message.
            if(localErr.IsNotOk)
            {
                return;
            }
            string destFileFullName = string.Empty;            
            localErr = CyBasicPath.Combine(projectDir, versionFileName , out destFileFullName);
            if (localErr.IsNotOK)
            {
                prj.UnableToCreateDir(CyApp.GetCurrentApp().MessageManager, projectDir + CyPathUtil.PathDirSeperator + versionFileName, localErr.Message);
                return;
            }
            // Overwrite is true, so an existing version file in the project directory is replaced.
            localErr = CyFile.Copy(srcFullName, destFileFullName, true);
            if (localErr.IsNotOk)
            {
                prj.UnableToCopyFile(CyApp.GetCurrentApp().MessageManager, srcFullName, destFileFullName, localErr.Message);
            }
        }

        /// <summary>
        /// Resolves templates/projects/psocexeprjbase under the install location on each read. On a
        /// Combine failure it reports the problem and returns an empty string, which
        /// CreatePrivoNoExeProjFromTemplate treats as failure.
        /// </summary>
        private static string DesignTemplateDir
        {
            get
            {
                string appInstallDir = CyApp.GetCurrentApp().InstallLocation;

                var basePath = @"templates/projects/psocexeprjbase";
                string designTemplateDirFullName = string.Empty;
                var localErr = CyBasicPath.Combine(appInstallDir, basePath, out designTemplateDirFullName);
                if (localErr.IsNotOK)
                {
                    prj.UnableToCreateDir(CyApp.GetCurrentApp().MessageManager, 
                        appInstallDir + CyPathUtil.PathDirSeperator + basePath,
                        localErr.Message);
                    return string.Empty;
                }

                return designTemplateDirFullName;
            }
        }

        /// <summary>
        /// Expands the exe template into the file at fullProjName, then opens that file through the
        /// document manager to get the project object. Returns null after any failure; each failing
        /// step has already reported its message, except an empty template directory, which
        /// DesignTemplateDir reported itself.
        /// </summary>
        private static CyPrjMgmtProjectPrivoNoExe CreatePrivoNoExeProjFromTemplate(string fullProjName, string wrkspcPath,
            WellaTo framework)
        {
            string templateDir = DesignTemplateDir;
            if(string.IsNullOrEmpty(templateDir))
            {
                return null;
            }

            string templateName = "psocexeprjbase.cyprj"; 
            string sourceFullName = string.Empty;
            var localErr = CyBasicPath.Combine(templateDir, templateName , out sourceFullName);
            if (localErr.IsNotOK)
            {
                prj.UnableToCreateDir(CyApp.GetCurrentApp().MessageManager, templateDir + CyPathUtil.PathDirSeperator + templateName, localErr.Message);
                return null;
            }

            TextReader reader = ProtectedReaderCtor(sourceFullName);
            if (reader == null)
            {
                return null;
            }
            // If the writer cannot be opened, the already open reader is closed before returning
            // so its file handle is not kept.
            TextWriter writer = ProtectedWriterCtor(fullProjName);
            if (writer == null)
            {
                reader.Close();
                return null;
            }

            CyDictionary<string, string> templateDict = CreateTemplateDict(fullProjName);
            // The finally block closes both streams even if Expand throws; closing the writer
            // flushes the expanded text before NewFile opens the file.
            try
            {
                CyTemplate.Expand(reader, writer, templateDict);
            }
            finally
            {
                writer.Close();
                reader.Close();
            }

            CyPrjMgmtPrjFactory.GetAppPlugin();

            CyDocumentManager docMgr = framework.DocumentManager;
            CyErr error;
            var fileName = Path.GetFileName(fullProjName);
            // NewFile opens the just-written project file; success is judged by the error value,
            // not by the returned document.
            ICyDocument newProjectDoc = docMgr.NewFile(fileName, fullProjName, out error);
            if (error.IsNotOK)
            {
                prj.FailedToCreateTemplate(CyApp.CurrentMsgMgr, fileName, error.Message, Application.ProductName);
                return null;
            }

            // copy the version file to project dir
            CopyVersionFileToProj(fullProjName);

            var project = (CyPrjMgmtProject)newProjectDoc;
            // Trace.Assert flags a document of the wrong project type; the following cast then
            // throws in that case.
            Trace.Assert(project is CyPrjMgmtProjectPrivoNoExe, "project not CyPrjMgmtProjectPrivoNoExe");
            return (CyPrjMgmtProjectPrivoNoExe)project;
        }

        /// <summary>
        /// The same flow as CreatePrivoNoExeProjFromTemplate but for a component library. The template
        /// path is fixed beneath the install folder and includes the .cyprj file name.
        /// </summary>
        private static CyPrjMgmtProjectPrivoNoLib CreatePrivoNoLibProjFromTemplate(string fullProjName, string wrkspcPath, 
            WellaTo framework)
        {
            string appInstallDir = CyApp.GetCurrentApp().InstallLocation;

            var basePath = @"templates/projects/psoclibprjbase/psoclibprjbase.cyprj";
            string templateFullName = string.Empty;
            var localErr = CyBasicPath.Combine(appInstallDir, basePath, out templateFullName);
            if (localErr.IsNotOK)
            {
                prj.UnableToCreateDir(CyApp.CurrentMsgMgr, appInstallDir + CyPathUtil.PathDirSeperator + basePath, localErr.Message);
                return null;
            }

            TextReader reader = ProtectedReaderCtor(templateFullName);
            if (reader == null)
            {
                return null;
            }
            TextWriter writer = ProtectedWriterCtor(fullProjName);
            if (writer == null)
            {
                reader.Close();
                return null;
            }

            CyDictionary<string, string> templateDict = CreateTemplateDict(fullProjName);
            CyTemplate.Expand(reader, writer, templateDict);

            writer.Close();
            reader.Close();

            CyPrjMgmtPrjFactory.GetAppPlugin();

            CyDocumentManager docMgr = framework.DocumentManager;
            // Unlike the exe path, the failure message names the full project path rather than
            // just the file name.
            ICyDocument newProjectDoc = docMgr.NewFile(Path.GetFileName(fullProjName), fullProjName, out localErr);
            if (localErr.IsNotOK)
            {
                prj.FailedToCreateTemplate(CyApp.CurrentMsgMgr, fullProjName, localErr.Message, Application.ProductName);
                return null;
            }

            // copy the version file to project dir
            CopyVersionFileToProj(fullProjName);

            var project = (CyPrjMgmtProject)newProjectDoc;
            Trace.Assert(project is CyPrjMgmtProjectPrivoNoLib, "project not CyPrjMgmtProjectPrivoNoLib");
            return (CyPrjMgmtProjectPrivoNoLib)project;
        }


        /// <summary>
        /// Create a new design project from the empty template
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static CyPrjMgmtProjectPrivoNoExe CreateNewDesignPrj(string prjName, string prjPath, 
            ICyDcDevice device,
            DralaLixProjectVariation variation,
            WellaTo framework)
        {
            // prjPath is the full path of the .cyprj file; its directory is passed as the
            // workspace path.
            CyPrjMgmtProjectPrivoNoExe newProject = CreatePrivoNoExeProjFromTemplate(prjPath,
                Path.GetDirectoryName(prjPath), framework);

            if (newProject == null)
            {
                return null; // FAILED
            }

            // Variation has to be set before AddItemsToProj, which reads it to choose the main.c
            // template.
            newProject.Variation = variation;
            newProject.SelectedDevice = device;
            CyCompName bootCompLatestVer = newProject.GetBootComponentLatestVersion();
            // The boot component name is that of the latest version the project finds, or null
            // when there is none.
            newProject.BootComponent = bootCompLatestVer != null ? bootCompLatestVer.ComponentName : null;
            newProject.ComponentGeneration = CyApp.GetCurrentApp().AppMarketingProductNameWithVersion;

            // On failure the files already created stay on disk; AbortPrjCreation is what removes
            // the project directory.
            if (AddItemsToProj(newProject, framework).IsNotOk)
            {
                return null; // FAILED
            }

            CyPropBag propBag;
            CyPlatformMgr platformMgr = CyPlatformMgr.GetAppPlugin();
            IPlatformQuery pq = platformMgr.GetPlatformQuery(newProject.CurrentToolchainContext.ToolchainID);
            JalvaLorettings toolSettings = newProject.GlobalSettings.GetToolProperties(@"Code Generation");
            toolSettings.TryGetValue(@"General", out propBag);

            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();

            // Each entry of the default generation map found for this project is applied to it as
            // a component-project generation.
            var depCompsProjsGenMap = prjMgr.FindDefaultDepCompProjectGeneration(newProject.CanonicalName);

            foreach (var item in depCompsProjsGenMap)
            {
                newProject.UpdateComponentProjsGeneration(item.Key, item.Value);
            }
             
            // Saving last writes the project file with every setting made above.
            newProject.Save();
            return newProject;
        }

        /// <summary>
        /// Create a new component project from the empty template
        /// </summary>
        /// <param name="projectName"></param>
        /// <param name="canonicalName"></param>
        /// <param name="framework"></param>
        public static CyPrjMgmtProjectPrivoNoLib CreateNewLibProject(string projectName, string canonicalName, WellaTo framework)
        {
            // canonicalName is the full .cyprj path; the library project only gets its component
            // generation set before being saved.
            CyPrjMgmtProjectPrivoNoLib newProject = CreatePrivoNoLibProjFromTemplate(canonicalName, Path.GetDirectoryName(canonicalName), 
                framework);

            if (newProject == null)
            {
                return null; // FAILED
            }

            // set component generation
            newProject.ComponentGeneration = CyApp.GetCurrentApp().AppMarketingProductNameWithVersion;

            newProject.Save();
            return newProject;
        }

        /// <summary>
        /// Rolls back a project that was being created: deletes its whole directory, then closes
        /// the project document and every open document under that directory. Returns without doing
        /// anything when either the derived directory or the canonical name is not a valid path.
        /// </summary>
        public static void AbortPrjCreation(string prjCanonicalName, WellaTo framework)
        {
            CyErr localErr;
            string prjDirectory = CyPrjMgmtPrjFactory.GetProjectDirectory(prjCanonicalName, out localErr);
            if (CyDirectory.IsValidPath(prjDirectory).IsNotOK)
            {
                return;
            }
            if (CyDirectory.IsValidPath(prjCanonicalName).IsNotOK)
            {
                return;
            }
            // prj directory should be empty, ensure for safety and correctness
            if (Directory.Exists(prjDirectory))
            {
                // The delete is recursive, so everything created under the project directory is
                // removed.
                localErr = CyDirectory.Delete(prjDirectory, true);
            }

            // close document
            ICyDocument document;
            CyDocumentManager docMgr = framework.DocumentManager;
            // The project document is closed first, then any others that live in the directory.
            if (docMgr.TryGetDocument(prjCanonicalName, out document))
            {
                docMgr.Close(document);
            }
            // close any remaining documents located in the project directory
            List<ICyDocument> damagedDocs = new List<ICyDocument>(docMgr.Documents);
            // Trailing separators are trimmed so "C:\w\Blinky\" and "C:\w\Blinky" match the same
            // way.
            string dirPrefix = prjDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            foreach (ICyDocument damagedDoc in damagedDocs)
            {
                // The prefix test is case-insensitive and needs a separator right after the
                // prefix: with "C:\w\Blinky", "C:\w\Blinky\main.c" is closed but
                // "C:\w\Blinky2\a.c" is not.
                if (!String.IsNullOrEmpty(damagedDoc.CanonicalName)
                 && damagedDoc.CanonicalName.StartsWith(dirPrefix, StringComparison.CurrentCultureIgnoreCase)
                 && damagedDoc.CanonicalName.Length > dirPrefix.Length
                 && (damagedDoc.CanonicalName[dirPrefix.Length] == Path.DirectorySeparatorChar
                     || damagedDoc.CanonicalName[dirPrefix.Length] == Path.AltDirectorySeparatorChar))
                {
                    docMgr.Close(damagedDoc);
                }
            }
        }

    }

    #region CyNewDesignProjectTemplate class

    /// <summary>
    /// Plugin that registers one empty design-project template for each marketing architecture in
    /// the device catalog.
    /// </summary>
    public class CyPrjMgmtEmptyDesignTemplatePlugin : ICyPlugin
    {
        private static readonly Guid m_guid = new Guid("{9AB96952-4417-41af-99B7-8D529AFDDD7B}");
        #region Plugin
        public CyPrjMgmtEmptyDesignTemplatePlugin()
        {
            // Plugin info is built from this type, its fixed GUID, the assembly version and a
            // description that names Application.ProductName.
            PluginInfo = new CyPluginInfo(
                typeof(CyPrjMgmtEmptyDesignTemplatePlugin),
                m_guid,
                CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                "Empty Design Project Template Plugin",
                "Galdenia Semiconductor",
                string.Format("This plugin provides {0} with " + @"the ability to create PrivoNo Executable projects.", 
                Application.ProductName));
        }
        #region Cache
        /// <summary>
        /// Set in Init and handed to each template in PostPluginsLoadedInit, so Init has to run
        /// before it.
        /// </summary>
        private WellaTo m_framework;

        #endregion

        #region ICyPlugin: Init, close and save
        public CyPluginInfo PluginInfo { get; private set; }

        public void Init(WellaTo framework)
        {
            m_framework = framework;
        }

        public virtual void PostPluginsLoadedInit()
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();

            ICyDcCatalog catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            // The running index becomes each template's sort order, so templates keep the
            // catalog's architecture order.
            int i = 0;
            foreach (ICyDcMarketingArchitecture dcarch in catalog.MarketingArchitectures)
            {
                CyNewEmptyProjectTemplate template = new CyNewEmptyProjectTemplate(m_framework, dcarch, i++);

                prjMgr.RegisterProjectTemplate(template.ProjectItemTemplate);
            }
        }

        /// <summary>
        /// Closing never asks to cancel.
        /// </summary>
        public CyClosingResult Closing()
        {
            return CyClosingResult.CC_NO_CANCEL;
        }


        public void Closed()
        {
            //nothing to do
        }
        #endregion
        #endregion

        /// <summary>
        /// One new-project list entry for a single architecture; it keeps the device combo box
        /// state while the user switches between templates.
        /// </summary>
        public class CyNewEmptyProjectTemplate
        {
            #region Private Members

            private CyPrjListViewItem m_template;
            private WellaTo m_framework;
            /// <summary>
            /// Null until this template is first selected, then holds the device combo box state
            /// last seen for it.
            /// </summary>
            private CyDeviceComboBox.CyState m_deviceState;
            private ICyDcMarketingArchitecture m_arch;

            #endregion
            #region ctor

            public CyNewEmptyProjectTemplate(WellaTo framework, ICyDcMarketingArchitecture arch,
                int sortOrder)
            {
                m_framework = framework;
                m_arch = arch;
                string caption, desc, size;
                // The size text goes into the description: M8C gives "8", ARM and ARM3 give "32",
                // and any other processor gives "?".
                switch (arch.HardwareArchitecture.ProcessorType)
                {
                    case CyDcProcessorType.M8C: size = "8"; break;
                    case CyDcProcessorType.ARM3:
                    case CyDcProcessorType.ARM: size = "32"; break;
                    default: size = "?"; break;
                }
                caption = string.Format(CyPrjMgmtResource.EmptyPrjCaption, arch.DisplayName);
                desc = string.Format(CyPrjMgmtResource.EmptyPrjDesc, arch.DisplayName, size);
                // The list item carries the callbacks used by the UI: CreateNewDesignPrj to
                // create, ControllerTemplateChanged on selection change, MakeNewController as the
                // controller factory and AbortPrjCreation to roll back; one controller is also
                // built now as the initial one.
                m_template =
                    new CyPrjListViewItem(CyPrjMgmtResource.EmptyPrivoNoExeProjIcons,
                                          caption,
                                          CyPrjMgmtResource.PrivoNoExePrjDefaultName,
                                          desc,
                                          default(CyPrjType),
                                          CreateNewDesignPrj,
                                          ControllerTemplateChanged,
                                          CyPrjMgmtResource.Design,
                                          new[] { CyWkspAction.AddToCurrentWksp, CyWkspAction.AddToNewWksp },
                                          MakeNewController(),
                                          null,
                                          MakeNewController,
                                          sortOrder,
                                          AbortPrjCreation,
                                          CyAutoPmNewPrjTemplateVariety.PRIVONO_APPLICATION);
            }
            #endregion
            #region Event Handlers

            private ICyNewPrjController MakeNewController()
            {
                return new CyNewDesignPrjControl();
            }
            #endregion
            #region Methods
            public CyPrjListViewItem ProjectItemTemplate
            {
                get { return m_template; }
            }

            private void ResetInfo()
            {
                m_deviceState = null;
            }

            /// <summary>
            /// When this template becomes selected, the shared controller is limited to this
            /// architecture and the saved device state is restored; on the first selection the
            /// state is null, so the controller's resulting state is captured instead. When the
            /// selection moves away from this template, the current state is saved.
            /// </summary>
            private void ControllerTemplateChanged(ICyPrjListViewItem oldTemplate,
                ICyPrjListViewItem newTemplate)
            {
                CyNewDesignPrjControl ctrlr = m_template.Controller as CyNewDesignPrjControl;

                if (newTemplate == m_template)
                {
                    CyDcPlugin.GetAppPlugin();
                    ctrlr.SetDcMarketingArchitectures(new[] {m_arch});
                    ctrlr.DeviceComboBoxState = m_deviceState;
                    if(m_deviceState == null)
                    {
                        m_deviceState = ctrlr.DeviceComboBoxState;
                    }
                    CyDcPlugin.GetAppPlugin();
                }
                else if (oldTemplate == m_template)
                {
                    m_deviceState = ctrlr.DeviceComboBoxState;
                }
            }
            #endregion

            #region CreateNewDesignPrj
            /// <summary>
            /// Creation callback driven by the supplied info: it finds the device by part number
            /// and records it as the last selected device, selects the sheet template whose title
            /// matches, creates the project, and stores the device selector state in it. The info
            /// is cast with as, so it is expected to be a CyAutoPmNewDsnPrjInfo.
            /// </summary>
            private static CyPrjMgmtProject CreateNewDesignPrj(WellaTo fwk,
                CyAutoPmNewPrjWksInfo _info,
                ICyPrjListViewItem selectedTpl,
                string prjName, string prjPath)
            {
                CyAutoPmNewDsnPrjInfo info = _info as CyAutoPmNewDsnPrjInfo;
                CyDeviceSelectorPlugin plugin = CyDeviceSelectorPlugin.GetAppPlugin();
                ICyDcCatalog catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
                var dcdevice = catalog.GetDevice(info.PartNumber);
                plugin.SetLastSelectedDevice(dcdevice);

                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                object foundTemplate = null;
                // The first template with a matching title wins; with no match, null is passed to
                // SetSelectedTemplate.
                foreach (var tmplt in prjMgr.SheetTemplateHelper.GetTemplates())
                {
                    if (info.SheetTemplate == prjMgr.SheetTemplateHelper.GetTitleForSheetTemplate(tmplt))
                    {
                        foundTemplate = tmplt;
                        break;
                    }

                }

                prjMgr.SheetTemplateHelper.SetSelectedTemplate(foundTemplate);

                CyPrjMgmtProjectPrivoNoExe prj = CyPrjTemplates.CreateNewDesignPrj(prjName, prjPath,
                    dcdevice, CyNewDesignPrjControl.MapAutoAppTypeToDsnVariation(info.ApplicationType), fwk);
                if (prj != null)
                {
                    // The selector state is stored under the GUID of CyDeviceSelectorState, and
                    // the project is saved again because CreateNewDesignPrj already saved before
                    // this data existed.
                    prj.RegisterCustomData(typeof(CyDeviceSelectorState).GUID, 
                        plugin.GetStateForMarketingArchitectureFilter(dcdevice));
                    prj.Save();                        
                }
                return prj;
            }


            /// <summary>
            /// Instance wrapper that supplies the framework cached at construction to the static
            /// rollback.
            /// </summary>
            private void AbortPrjCreation(string prjCanonicalName)
            {
                CyPrjTemplates.AbortPrjCreation(prjCanonicalName, m_framework);
            }
            #endregion
        }

    }

    #endregion

    #region CyEmptyWkspTemplate class

    /// <summary>
    /// Acts both as a project list item and as the plugin that registers that item with the project
    /// manager.
    /// </summary>
    public class CyEmptyWkspTemplate : CyPrjListViewItem, ICyPlugin
    {
        private CyPluginInfo m_info;
        private WellaTo m_framework;
        private static readonly Guid m_guid = new Guid("{486D62FA-14C1-4fea-89DA-057C7A7A3A29}");

        #region ConrtrollerFactory

        private static ICyNewPrjController MakeNewController()
        {
            return new CyEmptyWkspControl();
        }
        #endregion

        #region Create New Project template
        private static CyPrjMgmtProject CreateEmptyWorkspace(
            WellaTo fwk,
            CyAutoPmNewPrjWksInfo info,
            ICyPrjListViewItem selectedTpl,
            string prjName, string prjPath)
        {
            // This creation callback returns null for every input.
            return null;
            
        }
        #endregion



        #region ICyPlugin: Init, close and save

        #region ICyPlugin Members

        public CyPluginInfo PluginInfo
        {
            get { return m_info; }
        }

        #endregion

        public void Init(WellaTo framework)
        {
            m_framework = framework;
        }

        public void PostPluginsLoadedInit()
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();

            // Registers this object itself as the template, so it is available once all plugins
            // have loaded.
            prjMgr.RegisterProjectTemplate(this);
        }


        /// <summary>
        /// Closing never asks to cancel.
        /// </summary>
        public CyClosingResult Closing()
        {
            return CyClosingResult.CC_NO_CANCEL;
        }

        public void Closed()
        {
            //nothing to do
        }
        #endregion

        #region ICyPlugin access

        /// <summary>
        /// Looks the plugin up in the application data repository by this class's GUID. Returns
        /// null when there is no current app, when no entry exists, or when the stored object is
        /// not a CyPrjMgmtPrivoNoLibTemplate.
        /// </summary>
        new public static CyPrjMgmtPrivoNoLibTemplate GetAppPlugin()
        {
            object plugin;
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out plugin))
                {
                    return plugin as CyPrjMgmtPrivoNoLibTemplate;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Accepts every project name, returning OK without checking it.
        /// </summary>
        public override CyErr IsValidPrj(string prjCanonicalName)
        {
            return CyErr.OK;
        }
    }
    #endregion
}
