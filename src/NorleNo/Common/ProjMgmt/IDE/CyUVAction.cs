/*
 * Builds and refreshes a µVision application project and its helper files for a PrivoNo3 or
 * PrivoNo5 design. A shared base action works out every path it needs from the design project and
 * the export data once, in its constructor, and each action's PerformAction first refuses
 * unsupported architectures and bootloader variations before touching files. The update action
 * backs up the existing .uvproj. It then either rewrites key settings and include paths in place
 * or, when the project's toolchain no longer matches the selected one, records the Firmware files,
 * deletes the project and options files and hands over to the new-project action. The new-project
 * action copies a template, runs the same update path with its wider settings and file groups,
 * then copies the options template. A separate action writes postlink.bat, which forwards the
 * build output directory to the design's post_link.bat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Platforms;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.IDE
{
    /// <summary>
    /// Base for the µVision export actions; every property is set once in the constructor and read
    /// by subclasses. The constructor does not validate the architecture or variation, so that
    /// check is left to VerifyWeCanProceed at the start of each PerformAction.
    /// </summary>
    internal abstract class CyUVAction : CyAction, ICyIDEAction
    {
        /// <summary>
        /// Extension passed to CyIdeUtils.GetLibProjectPath when locating the library project, both
        /// here and in CyIDEActionCreateWrapperBat.
        /// </summary>
        protected string UVisionProjectPrjExtension
        {
            get
            {
                return ".uvproj";
            }
        }

        /// <summary>
        /// Architecture name as the device reports it, compared against the literal names PrivoNo3
        /// and PrivoNo5.
        /// </summary>
        protected string ArchName 
        { 
            get; 
            private set; 
        }

        /// <summary>
        /// Full path of the application .uvproj taken from the export data; OptPath and
        /// WrapperBatPath are built from its directory and name.
        /// </summary>
        protected string AppPrjPath
        {
            get;
            private set;
        }

        /// <summary>
        /// Options file beside the application project with the same base name, e.g.
        /// C:\Work\App.uvproj gives C:\Work\App.uvopt.
        /// </summary>
        protected string OptPath
        {
            get;
            private set;
        }

        /// <summary>
        /// Always postlink.bat in the application project directory; the UserProg1Name settings and
        /// CyIDEActionCreateWrapperBat both rely on this location.
        /// </summary>
        protected string WrapperBatPath
        {
            get;
            private set;
        }

        /// <summary>
        /// Built from the design directory and the design's base name with a .sfr extension.
        /// </summary>
        protected string SfrFilePath
        {
            get;
            private set;
        }

        protected string CreatorPrjDir
        {
            get;
            private set;
        }

        protected string CreatorPrjBaseName
        {
            get;
            private set;
        }

        protected DralaLixProjectVariation DesignVariation
        {
            get;
            private set;
        }

        /// <summary>
        /// Expected library build output for the Debug configuration, laid out as library project
        /// dir, toolchain output dir, Debug, library file; AdditionalUpdates adds it to the
        /// DebugLib group.
        /// </summary>
        protected string LibPrjDebugOutputPath
        {
            get;
            private set;
        }

        protected string LibPrjReleaseOutputPath
        {
            get;
            private set;
        }

        /// <summary>
        /// Message shared by VerifyWeCanProceed and the template choice in
        /// CyIDEActionNewAppProject, formatted once with the architecture name.
        /// </summary>
        protected string UnsupportedArchErrorText
        {
            get;
            private set;
        }

        #region methods

        #region ICyIDEAction Members

        public abstract string Title
        {
            get;
        }

        public abstract string Description
        {
            get;
        }

        public abstract NorleNo.Common.Base.CyErr PerformAction();

        public abstract void Undo();

        #endregion

        #endregion

        /// <summary>
        /// Works out all paths up front, so later changes to the project or data are not seen by
        /// this action. p.SelectedDevice and its HardwareArchitecture must be non-null, since
        /// ArchName is read from them unconditionally.
        /// </summary>
        protected CyUVAction(CyPrjMgmtProjectPrivoNoExe p, CyIDEData data)
        {
            this.ArchName = p.SelectedDevice.HardwareArchitecture.Name;
            this.AppPrjPath = data.AppPrjPath;
            this.OptPath = Path.Combine(Path.GetDirectoryName(this.AppPrjPath), Path.GetFileNameWithoutExtension(this.AppPrjPath) + ".uvopt");
            this.WrapperBatPath = Path.Combine(Path.GetDirectoryName(this.AppPrjPath), "postlink.bat");
            this.CreatorPrjDir = p.CanonicalDir;
            this.CreatorPrjBaseName = Path.GetFileNameWithoutExtension(p.CanonicalName);
            this.SfrFilePath = Path.Combine(this.CreatorPrjDir, this.CreatorPrjBaseName + ".sfr");
            this.DesignVariation = p.Variation;
            {
                // The library file name depends on the base toolchain: for a library project
                // Design.uvproj it is Design.lib, while GCC turns it into libDesign.a by adding
                // the lib prefix and swapping the extension.
                CyBaseToolchain toolchain = CyIdeUtils.GetBaseToolchain(p.CurrentToolchainContext);
                string libProjectPath = CyIdeUtils.GetLibProjectPath(p, UVisionProjectPrjExtension);
                string libName = Path.GetFileNameWithoutExtension(libProjectPath) + ".lib";
                if (toolchain == CyBaseToolchain.GCC)
                {
                    libName = "lib" + libName;
                    libName = Path.ChangeExtension(libName, ".a");
                }
                {
                    // Debug and Release outputs share the library directory and toolchain output
                    // folder and differ only in the configuration subfolder.
                    string libDir = Path.GetDirectoryName(libProjectPath);
                    string llOutputDir = CyUVisionUtils.GetToolchainOutputDir(p.CurrentToolchainContext);
                    this.LibPrjDebugOutputPath = Path.Combine(libDir, Path.Combine(llOutputDir, Path.Combine("Debug", libName)));
                    this.LibPrjReleaseOutputPath = Path.Combine(libDir, Path.Combine(llOutputDir, Path.Combine("Release", libName)));
                }
            }
            this.UnsupportedArchErrorText = string.Format("{0} project export does not support '{1}' devices.", "µVision", this.ArchName);
        }

        /// <summary>
        /// Only PrivoNo3 and PrivoNo5 with a Standard or Loadable design are accepted; every action calls
        /// this before it touches any file.
        /// </summary>
        protected CyErr VerifyWeCanProceed()
        {
            // The architecture is checked before the variation, so an unsupported device reports
            // that error even when the variation is also unsupported.
            switch (this.ArchName)
            {
                case "PrivoNo3":
                case "PrivoNo5":
                    break;
                default:
                    return new CyErr(this.UnsupportedArchErrorText);
            }
            switch (this.DesignVariation)
            {
                case DralaLixProjectVariation.Bootloader:
                case DralaLixProjectVariation.MultiAppBootloader:
                    return new CyErr("{0} Export does not support boot loaders.", "µVision");
                case DralaLixProjectVariation.Standard:
                case DralaLixProjectVariation.Loadable:
                    // should be ok
                    break;
                // Any other variation value is reported by name.
                default:
                    return new CyErr("IDE export does not support project variation '{0}'.", this.DesignVariation);
            }

            return CyErr.Ok;
        }
    }

    /// <summary>
    /// Brings an existing µVision application project in line with the design: the device, CPU and
    /// memory settings listed by GetKeySettings and the generated-source include path. Subclasses
    /// widen the work by overriding GetKeySettings and AdditionalUpdates, which UpdateAppProject
    /// reaches through virtual calls.
    /// </summary>
    internal class CyIDEActionUpdateAppProject : CyUVAction
    {
        /// <summary>
        /// Target values keyed by the names GetKeySettings uses; every such key must be present
        /// here, since SyncKeySettings indexes it directly and a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        protected Dictionary<string, string> ExpectedSettings
        {
            get;
            private set;
        }

        /// <summary>
        /// Only the start value returned by GetStartEndBytes is kept.
        /// </summary>
        protected uint FlashEffectiveStartAddress
        {
            get;
            private set;
        }

        /// <summary>
        /// Null until BackupExistingAppFile runs; Undo restores from it only when it is non-empty
        /// and the file exists.
        /// </summary>
        protected string BackupFilePath 
        { 
            get; 
            private set; 
        }

        /// <summary>
        /// Generated-files directory without the architecture part; AdditionalUpdates looks for
        /// include entries starting with it and swaps in GeneratedSourceDir.
        /// </summary>
        protected string GeneratedSourceNoArchDir 
        { 
            get; 
            private set; 
        }

        protected string GeneratedSourceDir
        {
            get;
            private set;
        }

        protected CyPrjMgmtProjectPrivoNoExe Project
        {
            get;
            private set;
        }

        protected CyIDEData Data
        {
            get;
            private set;
        }

        #region methods

        #region ICyIDEAction members

        public override string Title
        {
            get
            {
                return string.Format("Update {0} application project.", "µVision");
            }
        }

        public override string Description
        {
            get
            {
                return "Close any open instances of µVision before clicking Export.";
            }
        }

        #endregion

        public CyIDEActionUpdateAppProject(CyPrjMgmtProjectPrivoNoExe p, CyIDEData data)
            : base(p, data)
        {
            this.ExpectedSettings = new Dictionary<string, string>();
            // Device is the only setting assigned here directly; the flash and SRAM values are put
            // into the same dictionary by SetExpectedFlashAndSRAM.
            this.ExpectedSettings["Device"] = p.SelectedDevice.PartNumber;

            CyUVisionUtils.SetExpectedFlashAndSRAM(this.ExpectedSettings, p);

            UInt32 flashStart;
            UInt32 flashEnd;
            p.GetStartEndBytes(out flashStart, out flashEnd);
            this.FlashEffectiveStartAddress = flashStart;

            this.BackupFilePath = null;
            this.GeneratedSourceNoArchDir = p.GenFilesDir;
            this.GeneratedSourceDir = p.GenArchitectureDir;

            this.Project = p;
            this.Data = data;
        }

        /// <summary>
        /// Runs the check, the backup and the update in that order and stops at the first failure,
        /// so the project is never rewritten without a backup copy.
        /// </summary>
        public override NorleNo.Common.Base.CyErr PerformAction()
        {
            CyErr err = this.VerifyWeCanProceed();
            if (err.IsOk)
            {
                err = this.BackupExistingAppFile();
            }
            if (err.IsOk)
            {
                err = this.UpdateAppProject();
            }
            return err;
        }

        protected CyErr BackupExistingAppFile()
        {
            CyErr err;
            // A missing project and a failed existence check are both reported as not found; there
            // is nothing to update, and no backup is made.
            if (!NorleNo.Common.Base.CyFile.Exists(this.AppPrjPath, out err) || err.IsNotOk)
            {
                return new CyErr("Unable to find {0} application project '{1}'.", "µVision", this.AppPrjPath);
            }

            // Backup names are tried as the project path plus .bak-0, .bak-1 and so on up to
            // .bak-9999; the first name that does not exist is used, so with .bak-0 and .bak-1
            // present the copy goes to .bak-2. A name whose existence check itself fails is
            // skipped.
            bool foundBackupSlot = false;
            const int MAX_BACKUP_FILES = 10000;
            for (int i = 0; i < MAX_BACKUP_FILES; ++i)
            {
                this.BackupFilePath = this.AppPrjPath + ".bak-" + i;
                if (!NorleNo.Common.Base.CyFile.Exists(this.BackupFilePath, out err) && err.IsOk)
                {
                    err = NorleNo.Common.Base.CyFile.Copy(this.AppPrjPath, this.BackupFilePath);
                    if (err.IsNotOk)
                    {
                        return new CyErr("Unable to backup '{0}' to '{1}' : {2}.", this.AppPrjPath, this.BackupFilePath, err.Message);
                    }
                    foundBackupSlot = true;
                    break;
                }
            }
            if (!foundBackupSlot)
            {
                return new CyErr("Unable to backup '{0}' -- too many backup files found (>={1}).", this.AppPrjPath, MAX_BACKUP_FILES);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Puts the backup made by BackupExistingAppFile back in place: the current project is
        /// first handed to MakeUndoFile, then the backup is moved over the project path, which uses
        /// up the backup. Failures are not reported, since Undo returns nothing.
        /// </summary>
        public override void Undo()
        {
            CyErr err;
            if (!string.IsNullOrEmpty(this.BackupFilePath) && NorleNo.Common.Base.CyFile.Exists(this.BackupFilePath, out err) && err.IsOk)
            {
                // move the current application file out of the way
                this.MakeUndoFile(this.AppPrjPath);
                // now restore the back up
                if (err.IsOk)
                {
                    err = NorleNo.Common.Base.CyFile.Move(this.BackupFilePath, this.AppPrjPath);
                }
            }
        }

        /// <summary>
        /// Loads the project and compares the toolchain recorded in it with the toolchain currently
        /// selected for the design. On a match the file is edited in place and saved only when
        /// something changed; on a mismatch it is rebuilt from scratch by CyIDEActionNewAppProject.
        /// Any exception while reading or editing becomes a read error naming the project.
        /// </summary>
        protected CyErr UpdateAppProject()
        {
            CyErr err = CyErr.Ok;
            CyBaseToolchain selectedBaseToolchain;
            CyBaseToolchain appBaseToolchain;
            XmlDocument document = null;
            bool needWrite = false;

            try
            {
                err = CyIdeUtils.LoadDocument(this.AppPrjPath, out document);
                if (err.IsNotOk)
                {
                    return err;
                }
                appBaseToolchain = NorleNo.Common.ProjMgmt.IDE.CyUVisionUtils.CheckUVisionPrjToolChain(document);
                selectedBaseToolchain = CyIdeUtils.GetBaseToolchain(this.Project.CurrentToolchainContext);

                if (appBaseToolchain == selectedBaseToolchain)
                {
                    // We can sync up what we need.
                    if (err.IsOk)
                    {
                        // The non-short-circuit |= means AdditionalUpdates always runs, even when
                        // SyncKeySettings has already found a change.
                        needWrite |= this.SyncKeySettings(document);
                        needWrite |= this.AdditionalUpdates(document);

                        if (needWrite)
                        {
                            // The running-instance check happens only when a write is needed, so
                            // an up-to-date project passes while µVision is open.
                            if (CyUVisionUtils.IsUVisionRunning())
                            {
                                err = new CyErr("Unable to update project file '{0}' because an instance of {1} is running. Please close all instances of {1} and update your project again.", this.AppPrjPath, "µVision");
                            }

                            if (err.IsOk)
                            {
                                err = CyIdeUtils.SaveDocument(document, this.AppPrjPath);
                            }
                        }
                    }
                }
                else
                {
                    // delete the project and options file and start over

                    if (CyUVisionUtils.IsUVisionRunning())
                    {
                        err = new CyErr("Unable to update project file '{0}' because an instance of {1} is running. Please close all instances of {1} and update your project again.", this.AppPrjPath, "µVision");
                    }

                    // get the old app files and save them in the data structure
                    List<string> appFiles = new List<string>();
                    // The Firmware file list is collected even when µVision is running, so
                    // Data.AppFiles is refreshed although the error then stops the deletes. Paths
                    // keep their first-seen order with duplicates dropped, e.g. a, b, a gives a,
                    // b.
                    XmlNode appFilesNode = document.SelectSingleNode("//Groups/Group[GroupName='Firmware']/Files");
                    if (appFilesNode != null)
                    {
                        XmlNodeList fileNodes = appFilesNode.SelectNodes("File/FilePath");
                        foreach (XmlNode fileNode in fileNodes)
                        {
                            string filePath = fileNode.InnerText;
                            if (!appFiles.Contains(filePath))
                            {
                                appFiles.Add(filePath);
                            }
                        }
                    }
                    // This must be set before the new-project action is built, because its
                    // constructor copies Data.AppFiles into ApiFiles to refill the Firmware group.
                    this.Data.AppFiles = appFiles;

                    if (err.IsOk)
                    {
                        err = CyFile.Delete(this.AppPrjPath);
                    }

                    if (err.IsOk)
                    {
                        // The options file is deleted only after the project delete succeeded;
                        // CyIDEActionNewAppProject refuses to run while either file exists.
                        err = CyFile.Delete(this.OptPath);
                    }

                    if (err.IsOk)
                    {
                        // now we are equivalent to calling the new app project code
                        CyIDEActionNewAppProject newAppProj = new CyIDEActionNewAppProject(this.Project, this.Data);
                        // The new action runs its own checks, copies the template and calls
                        // UpdateAppProject again; its result becomes this method's result, and the
                        // backup made earlier stays in place.
                        err = newAppProj.PerformAction();
                    }
                }
            }
            catch (Exception e)
            {
                err = new CyErr("Unable to read {0} application project '{1}' : {2}.", "µVision", this.AppPrjPath, e.Message);
            }

            return err;
        }

        /// <summary>
        /// Overwrites each node whose text differs from ExpectedSettings for its key and reports
        /// whether any node changed. A key with several matching nodes, such as one per target, has
        /// all of them set to the same value.
        /// </summary>
        protected virtual bool SyncKeySettings(XmlDocument document)
        {
            bool needWrite = false;
            Dictionary<string, List<XmlNode>> keySettings = this.GetKeySettings(document);

            foreach (string key in keySettings.Keys)
            {
                foreach (XmlNode node in keySettings[key])
                {
                    string existing = node.InnerText;
                    string expected = this.ExpectedSettings[key];
                    if (existing != expected)
                    {
                        needWrite = true;
                        node.InnerText = expected;
                    }
                }
            }

            return needWrite;
        }

        /// <summary>
        /// Rewrites each IncludePath element that names the non-architecture generated-source
        /// directory so that it names GeneratedSourceDir instead. Entries are compared after
        /// trimming and removing one quote at each end, using a case-insensitive prefix test
        /// against the CreatePersistent form of GeneratedSourceNoArchDir relative to the project
        /// directory. Returns true if any element was changed.
        /// </summary>
        protected virtual bool AdditionalUpdates(XmlDocument document)
        {
            CyApp app = CyApp.GetCurrentApp();
            string appPrjDir = Path.GetDirectoryName(this.AppPrjPath);
            bool atLeastOneChange = false;

            XmlNodeList includePaths = document.SelectNodes("//IncludePath");
            foreach (XmlNode includePath in includePaths)
            {
                string t = includePath.InnerText;

                string[] theIncludePaths = t.Split(new char[] { ';' });
                int replaceIndex = -1;
                for (int i = 0; i < theIncludePaths.Length; ++i)
                {
                    string localPath = theIncludePaths[i].Trim();
                    // Quotes are stripped only for the comparison; the original entry stays in the
                    // array unless it is the one replaced.
                    if (localPath.Length > 0 && localPath[0] == '\"')
                    {
                        localPath = localPath.Substring(1);
                    }
                    if (localPath.Length > 0 && localPath[localPath.Length - 1] == '\"')
                    {
                        localPath = localPath.Substring(0, localPath.Length - 1);
                    }
                    string absoluteGenFilesPath = app.PathUtil.CreatePersistent(this.GeneratedSourceNoArchDir, appPrjDir, false);

                    if (localPath.StartsWith(absoluteGenFilesPath, StringComparison.OrdinalIgnoreCase))
                    {
                        // We are assuming there is at most one GeneratedSource dir
                        replaceIndex = i;
                        break;
                    }
                }
                // Only the first matched entry is replaced, by an unquoted path; the others keep
                // their text, including spaces or quotes, when the list is joined again. For
                // example inc; "..\Gen" becomes inc; followed by the architecture-specific path.
                if (replaceIndex >= 0)
                {
                    atLeastOneChange = true;
                    theIncludePaths[replaceIndex] = app.PathUtil.CreatePersistent(this.GeneratedSourceDir, appPrjDir, false);
                    string newPath = string.Join(";", theIncludePaths);
                    includePath.InnerText = newPath;
                }
            }

            return atLeastOneChange;
        }

        /// <summary>
        /// Maps each setting name to the nodes its XPath finds anywhere in the document. The names
        /// are the ExpectedSettings keys and need not match the XPath, as the Ocm1 keys read Ocr1
        /// elements.
        /// </summary>
        protected virtual Dictionary<string, List<XmlNode>> GetKeySettings(XmlDocument document)
        {
            Dictionary<string, List<XmlNode>> retVal = new Dictionary<string, List<XmlNode>>();

            CyIdeUtils.AddNodeSettingToDict(document, retVal, "Device", "//Device");
            CyIdeUtils.AddNodeSettingToDict(document, retVal, "Cpu", "//Cpu");
            CyIdeUtils.AddNodeSettingToDict(document, retVal, "OnChipMemories/IRO/StartAddress", "//OnChipMemories/IRO/StartAddress");
            CyIdeUtils.AddNodeSettingToDict(document, retVal, "OnChipMemories/IRO/Size", "//OnChipMemories/IRO/Size");
            CyIdeUtils.AddNodeSettingToDict(document, retVal, "OnChipMemories/Ocm1/StartAddress", "//OnChipMemories/Ocr1/StartAddress");
            CyIdeUtils.AddNodeSettingToDict(document, retVal, "OnChipMemories/Ocm1/Size", "//OnChipMemories/Ocr1/Size");

            return retVal;
        }
        #endregion

    }

    /// <summary>
    /// Creates the application and options files from templates and then fills the project through
    /// the inherited update path, adding the output name, per-target output and listing paths, the
    /// post-build command and the Firmware, library and Start file groups. It refuses to overwrite
    /// either file; the update action deletes both before creating one of these on a toolchain
    /// change.
    /// </summary>
    internal class CyIDEActionNewAppProject : CyIDEActionUpdateAppProject
    {
        /// <summary>
        /// Source files for the Firmware group, taken from CyIDEData.AppFiles at construction;
        /// UpdateAppProject fills that list before building this action during a toolchain change.
        /// </summary>
        protected IEnumerable<string> ApiFiles
        {
            get;
            private set;
        }

        protected CyDependencyList DependencyList 
        { 
            get; 
            private set; 
        }

        /// <summary>
        /// Set only for PrivoNo3 and PrivoNo5; otherwise it keeps the default Guid.Empty, and
        /// PerformAction stops at VerifyWeCanProceed for those architectures.
        /// </summary>
        protected Guid PlatformGuid
        {
            get;
            private set;
        }

        protected CyDcProcessorType ProcessorType
        {
            get;
            private set;
        }

        #region methods

        #region ICyIDEAction members

        public override string Title
        {
            get
            {
                return string.Format("Create {0} application project", "µVision");
            }
        }

        public override string Description
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion

        public CyIDEActionNewAppProject(CyPrjMgmtProjectPrivoNoExe p, CyIDEData data)
            : base(p, data)
        {
            CyApp app = CyApp.GetCurrentApp();
            string appPrjDir = Path.GetDirectoryName(this.AppPrjPath);

            string wrapperBatFileRelativePath = app.PathUtil.CreatePersistent(this.WrapperBatPath, appPrjDir, false);

            // For a toolchain output dir X, Debug/OutputDirectory and Debug/ListingPath become
            // X\Debug, and Debug/UserProg1Name is the relative postlink.bat path followed by
            // "X\Debug" in quotes; Release follows the same pattern.
            this.ExpectedSettings["OutputName"] = Path.GetFileNameWithoutExtension(this.AppPrjPath);

            string outputPath = NorleNo.Common.ProjMgmt.IDE.CyUVisionUtils.GetToolchainOutputDir(p.CurrentToolchainContext);
            this.ExpectedSettings["Debug/OutputDirectory"] = Path.Combine(outputPath, "Debug");
            this.ExpectedSettings["Debug/ListingPath"] = this.ExpectedSettings["Debug/OutputDirectory"];
            // The output directory is passed quoted so the wrapper script receives it as one first
            // argument and strips the quotes with %~1.
            this.ExpectedSettings["Debug/UserProg1Name"] = string.Format("{0} \"{1}\"", wrapperBatFileRelativePath, this.ExpectedSettings["Debug/OutputDirectory"]);

            this.ExpectedSettings["Release/OutputDirectory"] = Path.Combine(outputPath, "Release");
            this.ExpectedSettings["Release/ListingPath"] = this.ExpectedSettings["Release/OutputDirectory"];
            this.ExpectedSettings["Release/UserProg1Name"] = string.Format("{0} \"{1}\"", wrapperBatFileRelativePath, this.ExpectedSettings["Release/OutputDirectory"]);

            this.ApiFiles = data.AppFiles;

            // Dependencies are taken at construction, so AddLibraryDependencies works from the
            // list as it was then.
            this.DependencyList = p.GetDependencyListCopy();
            this.ProcessorType = p.SelectedDevice.HardwareArchitecture.ProcessorType;

            switch (p.SelectedDevice.HardwareArchitecture.Name)
            {
                case "PrivoNo3":
                    this.PlatformGuid = p.GetCurrentPlatform().Guid;
                    break;

                case "PrivoNo5":
                    this.PlatformGuid = p.GetCurrentPlatform().Guid;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Runs the checks, then creates the project file before the options file: the project
        /// template is copied and updated first, and only then is the options template checked and
        /// copied. A failure stops the later steps, so a failed update can leave a project without
        /// its options file.
        /// </summary>
        public override CyErr PerformAction()
        {
            CyErr err = this.VerifyWeCanProceed();

            if (err.IsOk)
            {
                // An existing project or options file is an error rather than something to
                // overwrite.
                if (NorleNo.Common.Base.CyFile.Exists(this.AppPrjPath, out err) && err.IsOk)
                {
                    err = new CyErr("The {0} application project file '{1}' already exists.", "µVision", this.AppPrjPath);
                }
            }
            if (err.IsOk)
            {
                if (NorleNo.Common.Base.CyFile.Exists(this.OptPath, out err) && err.IsOk)
                {
                    err = new CyErr("The {0} application options file '{1}' already exists.", "µVision", this.OptPath);
                }
            }

            string dir;
            if (err.IsOk)
            {
                dir = Path.GetDirectoryName(this.AppPrjPath);
                err = this.CreateDirectoryIfNeeded(dir);
            }
            string templateFile = null;
            if (err.IsOk)
            {
                // PrivoNo3 always uses C51_app.uvproj; for PrivoNo5 the choice depends on
                // PlatformGuid.
                switch (ArchName)
                {
                    case "PrivoNo3":
                        templateFile = CyIdeUtils.GetTemplateFile(CyIDE.uVision, null, "C51_app.uvproj");
                        break;

                    case "PrivoNo5":
                        // PrivoNo5 uses the MDK template only for the ARM MDK generic platform; any
                        // other platform gets the GCC template.
                        if (this.PlatformGuid == CyARMMDKGenericPlatform.GetAppPlugin().Guid)
                        {
                            templateFile = CyIdeUtils.GetTemplateFile(CyIDE.uVision, null, "MDK_app.uvproj");
                        }
                        else
                        {
                            templateFile = CyIdeUtils.GetTemplateFile(CyIDE.uVision, null, "GCC_app.uvproj");
                        }
                        break;
                    default:
                        return new CyErr(UnsupportedArchErrorText);
                }
                templateFile = Path.Combine(CyIdeUtils.TemplateDir, templateFile);
                if (!CyFile.Exists(templateFile, out err) || err.IsNotOk)
                {
                    err = new CyErr("Unable to find application project template '{0}'.", templateFile);
                }
            }
            string optionsTemplateFile;
            if (err.IsOk)
            {
                err = CyIdeUtils.CopyTemplateFile(templateFile, this.AppPrjPath);
            }
            if (err.IsOk)
            {
                // The freshly copied template is loaded again by UpdateAppProject, which uses this
                // class's GetKeySettings and AdditionalUpdates; since AdditionalUpdates here
                // always reports a change, the project is saved unless µVision is running.
                err = this.UpdateAppProject();
            }
            optionsTemplateFile = Path.Combine(CyIdeUtils.TemplateDir, "uvision_opt.uvopt");
            if (err.IsOk)
            {
                if (!CyFile.Exists(optionsTemplateFile, out err) || err.IsNotOk)
                {
                    err = new CyErr("Unable to find template file '{0}'.", optionsTemplateFile);
                }
            }
            if (err.IsOk)
            {
                err = CyIdeUtils.CopyTemplateFile(optionsTemplateFile, this.OptPath);
            }
            return err;
        }

        /// <summary>
        /// Hands both files to MakeUndoFile without checking that PerformAction got as far as
        /// creating them.
        /// </summary>
        public override void Undo()
        {
            this.MakeUndoFile(this.AppPrjPath);
            this.MakeUndoFile(this.OptPath);
        }

        /// <summary>
        /// Adds the output name and, for the Debug and Release targets separately, the output
        /// directory, listing path and the UserProg1Name under AfterMake; each of these keys gets
        /// its value in the constructor.
        /// </summary>
        protected override Dictionary<string, List<XmlNode>> GetKeySettings(XmlDocument document)
        {
            Dictionary<string, List<XmlNode>> retVal = base.GetKeySettings(document);

            CyIdeUtils.AddNodeSettingToDict(document, retVal, "OutputName", "//OutputName");
            CyIdeUtils.AddNodeSettingToDict(document, retVal, "Debug/OutputDirectory", "//Target[TargetName='Debug']/OutputDirectory");
            CyIdeUtils.AddNodeSettingToDict(document, retVal, "Debug/ListingPath", "//Target[TargetName='Debug']/ListingPath");
            CyIdeUtils.AddNodeSettingToDict(document, retVal, "Debug/UserProg1Name", "//Target[TargetName='Debug']//AfterMake/UserProg1Name");
            CyIdeUtils.AddNodeSettingToDict(document, retVal, "Release/OutputDirectory", "//Target[TargetName='Release']/OutputDirectory");
            CyIdeUtils.AddNodeSettingToDict(document, retVal, "Release/ListingPath", "//Target[TargetName='Release']/ListingPath");
            CyIdeUtils.AddNodeSettingToDict(document, retVal, "Release/UserProg1Name", "//Target[TargetName='Release']//AfterMake/UserProg1Name");

            return retVal;
        }

        /// <summary>
        /// Runs the base include-path rewrite, then rebuilds the file groups and applies the
        /// toolchain settings. Each group's Files node is emptied with RemoveAll before refilling,
        /// so a second run gives the same lists rather than duplicates. It always returns true, so
        /// the caller always treats the document as changed.
        /// </summary>
        protected override bool AdditionalUpdates(XmlDocument document)
        {
            base.AdditionalUpdates(document); // common updates

            CyApp app = CyApp.GetCurrentApp();
            string appPrjDir = Path.GetDirectoryName(this.AppPrjPath);

            // Add the app generated source files the project
            string xPathExpr = "//Groups/Group[GroupName='Firmware']/Files";
            foreach (XmlNode node in document.SelectNodes(xPathExpr))
            {
                node.RemoveAll();

                foreach (string apiFile in this.ApiFiles)
                {
                    CyUVisionUtils.AddFileToProject(document, node, apiFile, appPrjDir);
                }
            }

            // Add the library dependencies
            xPathExpr = "//Groups/Group[GroupName='ReleaseLib']/Files";
            foreach (XmlNode node in document.SelectNodes(xPathExpr))
            {
                node.RemoveAll();
                // The Release and Debug library groups each get their own build output path and
                // the dependency outputs for that configuration name.
                this.AddLibraryDependencies(document, node, "Release", this.LibPrjReleaseOutputPath);
            }

            xPathExpr = "//Groups/Group[GroupName='DebugLib']/Files";
            foreach (XmlNode node in document.SelectNodes(xPathExpr))
            {
                node.RemoveAll();
                this.AddLibraryDependencies(document, node, "Debug", this.LibPrjDebugOutputPath);
            }

            {
                // add start up files
                List<string> startupFiles;
                List<string> templateFiles;
                // The Start group is filled from the templateFiles list returned here.
                CyUVisionUtils.GetProjectGeneratedFiles(this.Project, this.PlatformGuid, out startupFiles, out templateFiles);
                xPathExpr = "//Groups/Group[GroupName='Start']/Files";
                foreach (XmlNode node in document.SelectNodes(xPathExpr))
                {
                    node.RemoveAll();

                    foreach (string startupFile in templateFiles)
                    {
                        CyUVisionUtils.AddFileToProject(document, node, startupFile, appPrjDir);
                    }
                }

                // Add additional key settings

                Dictionary<string, Dictionary<string, string>> settings = CyUVisionUtils.GetToolchainSettings(this.Project, appPrjDir, this.Project.CurrentToolchainContext);

                string genDir = app.PathUtil.CreatePersistent(this.GeneratedSourceDir, appPrjDir, false);
                string genNoArch = this.CreatorPrjDir;
                genNoArch = app.PathUtil.CreatePersistent(this.CreatorPrjDir, appPrjDir, false);
                // The include order is the project dir, then the design dir, then the
                // architecture-specific generated dir, joined with ';', for example
                // ".;..\Design;..\Design\Generated_Source\PrivoNo5".
                string includePaths = string.Join(";", new string[] { ".", genNoArch, genDir });

                CyUVisionUtils.ApplyToolchainSettings(this.ArchName, includePaths, document, settings);
                return true; // we've updated at least one file
            }
        }

        /// <summary>
        /// Adds the design's static library for one configuration, then the output file of each
        /// dependency project built for the same platform, processor type and configuration. The
        /// static library is added even if it has not been built; a dependency is added only when
        /// its project opens and its mapped output file exists, and any other case is skipped
        /// without error.
        /// </summary>
        private void AddLibraryDependencies(XmlDocument document, XmlNode node, string config, string staticLibPath)
        {
            CyErr err;
            CyPrjMgmtPrjFactory creator = CyPrjMgmtPrjFactory.GetAppPlugin();
            CyBuildContext buildContext = new CyBuildContext(new CyToolchainContext(this.PlatformGuid, this.ProcessorType), config);
            string appPrjDir = Path.GetDirectoryName(this.AppPrjPath);

            CyUVisionUtils.AddFileToProject(document, node, staticLibPath, appPrjDir); // static lib path
            foreach (string dependency in this.DependencyList.GetDependencies(CyPrjMgmtDependencySetFlags.All))
            {
                CyPrjMgmtProject prj = creator.GetProjectInstance(dependency, CyPrjOpenFlags.NONE, out err);
                if (prj != null)
                {
                    String fileToConsider = prj.GetOutputFile(buildContext);
                    // MapPath overwrites fileToConsider with the mapped form before the existence
                    // check.
                    CyIdeUtils.MapPath(fileToConsider, out fileToConsider);
                    if (CyFile.Exists(fileToConsider, out err) && err.IsOk)
                    {
                        CyUVisionUtils.AddFileToProject(document, node, fileToConsider, appPrjDir);
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Writes postlink.bat next to the application project: a three-line script that calls the
    /// generated post_link.bat with a path derived from the library project location, the output
    /// directory passed in by µVision and the application project file name.
    /// </summary>
    internal class CyIDEActionCreateWrapperBat : CyUVAction
    {
        /// <summary>
        /// post_link.bat in the design's architecture-specific generated directory, written into
        /// the wrapper in quotes as given.
        /// </summary>
        protected string LibBatPath
        {
            get;
            private set;
        }

        protected string LibPrjDir
        {
            get;
            private set;
        }

        #region methods

        #region ICyIDEAction members

        public override string Title
        {
            get
            {
                return "Generate post-build script";
            }
        }

        public override string Description
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion

        public CyIDEActionCreateWrapperBat(CyPrjMgmtProjectPrivoNoExe p, CyIDEData data)
            : base(p, data)
        {
            this.LibBatPath = Path.Combine(p.GenArchitectureDir, "post_link.bat");
            this.LibPrjDir = Path.GetDirectoryName(CyIdeUtils.GetLibProjectPath(p, UVisionProjectPrjExtension));
        }

        /// <summary>
        /// Refuses to overwrite an existing wrapper, creates its directory if needed, then writes
        /// the script; any exception while writing becomes an error naming the script.
        /// </summary>
        public override CyErr PerformAction()
        {
            CyErr err = this.VerifyWeCanProceed();

            if (err.IsOk)
            {
                if (CyFile.Exists(this.WrapperBatPath, out err) && err.IsOk)
                {
                    err = new CyErr("The post-build script '{0}' already exists.", this.WrapperBatPath);
                }
            }

            // Write the bat file
            try
            {
                string dir;
                if (err.IsOk)
                {
                    dir = Path.GetDirectoryName(this.WrapperBatPath);
                    err = this.CreateDirectoryIfNeeded(dir);
                }

                if (err.IsOk)
                {
                    // Make the bat path relative to our bat path
                    using (StreamWriter batWriter = new StreamWriter(this.WrapperBatPath))
                    {
                        CyApp app = CyApp.GetCurrentApp();
                        // The wrapper's directory is the application project directory, because
                        // WrapperBatPath is built from it in the base constructor.
                        string appPrjDir = Path.GetDirectoryName(this.WrapperBatPath);
                        string appPrjName = Path.GetFileName(this.AppPrjPath);

                        app.PathUtil.CreatePersistent(this.LibPrjDir, appPrjDir);
                        // The second argument in the script comes from CreatePersistent with the
                        // application project directory first and the library project directory
                        // second, the opposite order from the include-path calls.
                        string libPrjRelativeDir = app.PathUtil.CreatePersistent(appPrjDir, this.LibPrjDir, false);

                        batWriter.WriteLine("@REM Post-processing wrapper script. This script is generated.");
                        batWriter.WriteLine("@REM arg1 path to output directory (relative to the app .uvproj project");
                        // %~1 expands to the wrapper's first argument with surrounding quotes
                        // removed, and the script quotes it again; with the UserProg1Name settings
                        // that argument is the target's output directory.
                        batWriter.WriteLine(string.Format("\"{0}\" \"{1}\" \"%~1\" \"{2}\"", this.LibBatPath, libPrjRelativeDir, appPrjName));
                    }
                }
            }
            catch (Exception e)
            {
                err = new CyErr("Unable to write the post-build script '{0}' : {1}.", this.WrapperBatPath, e.Message);
            }

            return err;
        }

        /// <summary>
        /// Hands the wrapper to MakeUndoFile whether or not PerformAction wrote it.
        /// </summary>
        public override void Undo()
        {
            this.MakeUndoFile(this.WrapperBatPath);
        }

        #endregion
    }
}
