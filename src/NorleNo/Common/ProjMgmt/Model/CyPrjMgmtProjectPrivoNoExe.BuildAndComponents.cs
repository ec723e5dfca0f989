/*
 * Extends the executable project with build-phase steps, third-party IDE export, up-to-date
 * checks, archiving paths and component management. Build-phase methods announce a phase on the
 * progress monitor, then hand the work to a toolchain, the ELF tool or an export manager, and turn
 * a Failed status into a build error on the app notice set. Up-to-date logic runs its checks in
 * sequence: base target state, IDE library generation and code generation, and for linking the
 * loadable bootloader hex, generated non-header files, base dependencies and the linker script
 * time against the last recorded link. Component, type-cache and dependency operations are
 * forwarded to ProjectComponentMgr, which is also refreshed from another project and consulted in
 * IsChangeLegal. Device helpers derive per-processor main file names and find files that no longer
 * fit a new device's processors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.IDE.CmsisPack;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.JalneMex;
using NorleNo.Extensions.Gde;


namespace NorleNo.Common.ProjMgmt.Model
{
    public partial class CyPrjMgmtProjectPrivoNoExe : CyPrjMgmtProjectExe, ICyComponentManager
    {
        #region Build Methods

        /// <summary>
        /// Announces the pre-build phase, runs the toolchain chosen by the context's ToolchainID
        /// and returns its status unchanged; only a Failed status also records a build error
        /// pointing the user to the output window, so every other status passes through without a
        /// message.
        /// </summary>
        protected virtual CyBuildStatus PreBuildStep(CyBuildContext context,
            ICyBuildProgressMonitor progressMonitor)
        {
            progressMonitor.StartingPhase(CyBuildPhaseData.PREBUILDSTEPS);

            var toolchain = GetToolchain(context.ToolchainID);
            CyBuildStatus buildStatus = toolchain.PreBuild(this, context);

            if (buildStatus == CyBuildStatus.Failed)
            {
                // The project is identified through GetProjectId(this), and no document locations
                // are attached to the error.
                prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, GetProjectId(this), this, new CyDocLoc[0], string.Format(CyPrjMgmtResource.StepFailedSeeOutputWindow, CyPrjMgmtResource.PreBuild));
            }

            return buildStatus;
        }

        /// <summary>
        /// Same shape as PreBuildStep for the post-build phase: the same toolchain lookup by
        /// context and the same failure reporting, with the PostBuild resource name inserted into
        /// the message.
        /// </summary>
        protected virtual CyBuildStatus PostBuildStep(CyBuildContext context, ICyBuildProgressMonitor progressMonitor)
        {
            progressMonitor.StartingPhase(CyBuildPhaseData.POSTBUILDSTEPS);

            var toolchain = GetToolchain(context.ToolchainID);
            CyBuildStatus buildStatus = toolchain.PostBuild(this, context);

            if (buildStatus == CyBuildStatus.Failed)
            {
                prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, GetProjectId(this), this, new CyDocLoc[0], string.Format(CyPrjMgmtResource.StepFailedSeeOutputWindow, CyPrjMgmtResource.PostBuild));
            }

            return buildStatus;
        }

        /// <summary>
        /// Runs the ELF tool once for the whole set of contexts, not once per context, under the
        /// hex-file-generation phase; a Failed result is reported as a build error and returned.
        /// </summary>
        protected CyBuildStatus RunElfTool(IEnumerable<CyBuildContext> contexts,
            ICyBuildProgressMonitor progressMonitor)
        {
            progressMonitor.StartingPhase(CyBuildPhaseData.HEXFILEGENERATION);

            CyBuildStatus buildStatus = CyElfToolMgr.RunElfTool(this, contexts);

            if (buildStatus == CyBuildStatus.Failed)
            {
                prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, GetProjectId(this), this, new CyDocLoc[0], string.Format(CyPrjMgmtResource.StepFailedSeeOutputWindow, CyPrjMgmtResource.HexFileGeneration));
            }

            return buildStatus;
        }


        /// <summary>
        /// Re-exports the uVision 5 software pack from values saved by the last gpdsc export. The
        /// pack vendor, name, version parts and datasheet flag come from that saved info; the
        /// uVision path and install-pack choice come from the application settings.
        /// </summary>
        protected CyBuildStatus ReExportUV5Project(ICyBuildProgressMonitor progressMonitor)
        {
            CyBuildStatus ret;
            CyRsltOrErr<CyPackXmlGenerator.CyReadGpdscExportInfo> info = CyPackXmlGenerator.ReadGpdscExportInfo(this);

            // The export file list is read whether or not the info read succeeds, but it is only
            // used on the success branch.
            CyVector<string> files = CyPackXmlGenerator.ReadGpdscExportFiles(this);
            CyPrjMgr app = CyPrjMgr.GetAppPlugin();
            var settings = app.Settings;

            if (info.IsOk)
            {
                // The toolchain label is fixed to the MDK generic name whatever the project's
                // current toolchain is, and the same file list is passed again to CyIDEData below.
                CyAutoPmIdeExportInfo expSettings = new CyAutoPmIdeExportInfo(CyIDE.uVisionSoftwarePack.ToString(), this.Project.Workspace.DisplayName,
                    this.Project.DisplayName, this.Project.VirtualDirectoryName, "ARM MDK Generic", files, info.Value.UserAddDataSheet,
                    settings.LastUVision5Path,
                    settings.LastInstallPackChecked,
                    info.Value.UserPackVendor, info.Value.UserPackName,
                    info.Value.UserPackVersionMajor, info.Value.UserPackVersionMinor, info.Value.UserPackVersionRevision);

                CyIDEData ideData = new CyIDEData(expSettings, files);
                ret = CyPackUtils.ReExportPack(this, ideData);
            }
            else
            {
                // When the saved export info cannot be read, no export is attempted; the method
                // returns Skipped rather than Failed, so no build error is raised and only a
                // status line is written.
                ret = CyBuildStatus.Skipped;
                CyPrjMgr.BuildStsMsgWriter.WriteLine("The uVision 5 project is not up to date.");
            }

            return ret;
        }

        /// <summary>
        /// Keeps only the file name, puts the processor's serialization name between the base name
        /// and the extension, and drops any directory. For example, "src/startup.s" with a
        /// serialization name of "_cm0" gives "startup_cm0.s".
        /// </summary>
        public string GetFileNameWithProc(CyDcProcessor processor, string filePath)
        {
            string file;

            file = Path.GetFileNameWithoutExtension(filePath) + processor.GetSerializationName() +
                   Path.GetExtension(filePath);

            return file;
        }

        /// <summary>
        /// This will perform export for each enabled target (Currently: CMSIS Pack, IAR,
        /// and Makefile).  This should be used when building the project, since the
        /// project is not fully exported before the build.
        /// </summary>
        protected CyBuildStatus InternalExport(ICyBuildProgressMonitor progressMonitor)
        {
            progressMonitor.StartingPhase(CyBuildPhaseData.THIRDPARTYINTEGRATION);

            CyAutoPmInternalExport.ISettings settings = ExportSettings;
            // A target counts as enabled for any setting value other than Disabled.
            bool isCs = settings.GetSetting(CyAutoPmInternalExport.TargetIde.CmsisPackage) != CyAutoPmInternalExport.Setting.Disabled;
            bool isEwa = settings.GetSetting(CyAutoPmInternalExport.TargetIde.EW) != CyAutoPmInternalExport.Setting.Disabled;
            bool isMak = settings.GetSetting(CyAutoPmInternalExport.TargetIde.Make) != CyAutoPmInternalExport.Setting.Disabled;

            // The running message is written once if at least one target is enabled; with none
            // enabled nothing is written and the method returns Succeeded.
            if (isCs || isEwa || isMak)
                CyApp.GetCurrentApp().MessageManager.WriteLine(CyPrjMgmtResource.IDEIntegrationRunning);

            CyBuildStatus result = CyBuildStatus.Succeeded;
            // The CMSIS pack and IAR exports share this file list, fetched with a null toolchain;
            // the makefile export below asks for a list filtered by the current toolchain instead.
            IEnumerable<string> files = CyIDEExportManager.GetAppFiles(this, null);
            CyAutoPmIdeExportInfo settings2 = null;

            CyPrjMgr app = CyPrjMgr.GetAppPlugin();
            var set = app.Settings;

            // do cs stuff
            if (isCs)
            {
                // The pack identity comes from PackExportSettings, while the datasheet, uVision
                // path and install-pack arguments are fixed to false, null and false, unlike in
                // the uVision re-export.
                settings2 = new CyAutoPmIdeExportInfo(CyIDE.CmsisPack.ToString(), this.Project.Workspace.DisplayName,
                    this.Project.DisplayName, this.Project.VirtualDirectoryName, "ARM GCC Generic",
                    files, false, null, false, this.PackExportSettings.Vendor,
                    this.PackExportSettings.UserPackName, this.PackExportSettings.Major,
                    this.PackExportSettings.Minor, this.PackExportSettings.Revision);
                
                // This status decides whether the later exports run at all.
                result = PerformNoGuiExport(new CyExportData(this, settings2, null));
            }

            // do ewa stuff
            if (result == CyBuildStatus.Succeeded)
            {
                // The exports form a chain: this one runs only if the pack export was disabled or
                // succeeded. A failed pack export therefore stops the IAR and makefile exports,
                // and its Failed status is what the method returns.
                if (isEwa)
                {
                    settings2 = new CyAutoPmIdeExportInfo(CyIDE.EWA.ToString(), this.Project.Workspace.DisplayName,
                        this.Project.DisplayName, this.Project.VirtualDirectoryName, "ARM IAR Generic",
                        files);

                    result = PerformNoGuiExport(new CyExportData(this, settings2, null));
                }
            }

            // do makefile stuff
            if (result == CyBuildStatus.Succeeded)
            {
                // Reached only when every earlier enabled export succeeded; the makefile export
                // labels its toolchain with the project's current toolchain generic name.
                if (isMak)
                {
                    settings2 = new CyAutoPmIdeExportInfo(CyIDE.Makefile.ToString(),
                        this.Project.Workspace.DisplayName, this.Project.DisplayName,
                        this.Project.VirtualDirectoryName, Project.GetCurrentToolchain().GenericName,
                        CyIDEExportManager.GetAppFiles(this, GetCurrentToolchain()));

                    result = PerformNoGuiExport(new CyExportData(this, settings2, null));
                }
            }

            return (result);
        }

        /// <summary>
        /// Runs one export and maps its CyErr to a build status. Ok becomes Succeeded. Any other
        /// result becomes Failed after writing a message that names the target IDE and recording
        /// the error text as a build error against the project ID, with no item attached.
        /// </summary>
        private static CyBuildStatus PerformNoGuiExport(CyExportData data)
        {
            CyBuildStatus ret = CyBuildStatus.Succeeded;

            // do the work to export
            CyErr err = CyIDEExportManager.PerformExport(data);

            // if it returned not Ok, then we failed.
            if (err.IsNotOk)
            {
                ret = CyBuildStatus.Failed;
                CyPrjMgr.GetAppPlugin().NoticeSet.MsgMgr.Write(string.Format("Could not complete the export to selected third party IDE {0}", data.Data.IDE));
                prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, data.Project.ProjectID, null, new CyDocLoc[0], err.Message);
            }

            return (ret);
        }

        /// <summary>
        /// Regenerates the makefile generator sources directly through CyMakefileWriter without
        /// running the export chain. It uses the app file list filtered by the current toolchain,
        /// and the same list is copied into a CyVector for CyIDEData.
        /// </summary>
        protected CyBuildStatus ReGenerateMakeGenSource(ICyBuildProgressMonitor progressMonitor)
        {
            CyBuildStatus ret;
            IEnumerable<string> appFiles = CyIDEExportManager.GetAppFiles(this, GetCurrentToolchain());

            CyAutoPmIdeExportInfo expSettings = new CyAutoPmIdeExportInfo(CyIDE.Makefile.ToString(),
            this.Project.Workspace.DisplayName, this.Project.DisplayName,
            this.Project.VirtualDirectoryName, GetCurrentToolchain().GenericName, appFiles);
            CyIDEData ideData = new CyIDEData(expSettings, new CyVector<string>(appFiles));
            IDE.Make.CyMakefileWriter makeWriter = new IDE.Make.CyMakefileWriter(this);
            ret = makeWriter.ReGenerateMakeGenSource(this, ideData);

            return (ret);
        }

        #endregion // Build Methods

        #region Protected Methods

        /// <summary>
        /// Appends one Clean step whose delegate calls CleanStep with the captured contexts when
        /// the step is run, and registers the CLEAN progress point; it always returns Ok.
        /// </summary>
        private CyErr SetupClean(IEnumerable<CyBuildContext> contexts, 
            ref ICollection<CyBuildStep> buildSteps, ref ICollection<CyBuildPhaseData> progressPoints)
        {
            buildSteps.Add(new CyBuildStep("Clean",
                delegate(ICyBuildProgressMonitor p)
                {
                    return this.CleanStep(contexts, p);
                }
            ));

            progressPoints.Add(CyBuildPhaseData.CLEAN);

            return CyErr.Ok;
        }

        /// <summary>
        /// The clean setup runs before the build setup, so the clean step comes before the build
        /// steps in both collections; the build setup runs only if the clean setup returned Ok.
        /// </summary>
        private CyErr SetupRebuild(IEnumerable<CyBuildContext> buildContexts, ref ICollection<CyBuildStep> buildSteps, ref ICollection<CyBuildPhaseData> progressPoints)
        {
            CyErr err = SetupClean(buildContexts, ref buildSteps, ref progressPoints);
            if (err.IsOk)
            {
                err = SetupBuild(buildContexts, ref buildSteps, ref progressPoints);
            }

            return err;
        }

        #endregion

        #region Protected classes

        /// <summary>
        /// Describes one generated file to place in the project: its virtual and physical paths,
        /// build type, project file, and flags for local copying, parent renames and config
        /// handling. The debugger shows it by its physical path.
        /// </summary>
        [DebuggerDisplay("{PhysicalFilePath}")]
        protected internal class CyCodeGenFileInfo
        {
            internal readonly string VirtualFilePath;
            internal readonly CyAbsPath PhysicalFilePath;
            internal readonly CyBuildType BuildType;
            internal readonly CyPrjMgmtFile ProjectFile;
            internal readonly bool CopyLocal;
            internal readonly bool ParentNameChanged;
            internal readonly bool IsConfig;

            /// <summary>
            /// If specified, use this path when copying instead of the project file's DisplayName.
            /// </summary>
            internal readonly CyAbsPath TargetPath;

            /// <summary>
            /// Unlike the readonly fields, this and OverwriteExisting can be changed after
            /// construction.
            /// </summary>
            internal bool PrjFileDifferentFromSourceFile { get; set; }

            /// <summary>
            /// Signal to always overwrite, even if the up to date check fails.
            /// </summary>
            internal bool OverwriteExisting { get; set; }

            /// <summary>
            /// The optional arguments default to a non-config file with no target path, no source
            /// mismatch and no forced overwrite; nameChanged is stored as ParentNameChanged.
            /// </summary>
            internal CyCodeGenFileInfo(string virtualFilePath, CyAbsPath physicalFilePath, CyBuildType buildType, 
                CyPrjMgmtFile projectFile, bool copyLocal, bool nameChanged, bool isConfig = false, 
                CyAbsPath targetPath = null, bool prjFileDifferentFromSourceFile = false, bool overwriteExisting = false)
            {
                this.VirtualFilePath = virtualFilePath;
                this.PhysicalFilePath = physicalFilePath;
                this.BuildType = buildType;
                this.ProjectFile = projectFile;
                this.CopyLocal = copyLocal;
                ParentNameChanged = nameChanged;
                IsConfig = isConfig;
                this.TargetPath = targetPath;
                PrjFileDifferentFromSourceFile = prjFileDifferentFromSourceFile;
                OverwriteExisting = overwriteExisting;
            }
        }


        #endregion

        /// <summary>
        /// Runs the GUI completion work before the base class finishes the build, whatever the
        /// success flag.
        /// </summary>
        public override void FinishBuild(bool success)
        {
            BuildCompleteGUIWork();
            base.FinishBuild(success);
        }

        public override IEnumerable<string> AdditionalDefines
        {
            get
            {
                return PdlDefines;
            }
        }

        /// <summary>
        /// Builds the standard include list in a fixed order. The base paths come first, then the
        /// generated architecture directory, then each PDL include path whose condition (Item2) is
        /// valid for the context; paths that fail that check are left out.
        /// </summary>
        internal override IEnumerable<string> GetStdIncPaths(CyBuildContext context)
        {
            List<string> ret = GetNonPdlIncPaths(context);
            foreach (var element in PdlIncludePaths)
            {
                if (element.Item2.IsValidFor(context))
                {
                    ret.Add(element.Item1);
                }
            }
            return ret;
        }

        internal List<string> GetNonPdlIncPaths(CyBuildContext context) 
        {
            // Copies the base list into a new List and appends GenArchitectureDirRelative as its
            // last entry, so the sequence returned by the base is not modified.
            return new List<string>(base.GetStdIncPaths(context)) { GenArchitectureDirRelative.ToString() };
        }

        /// <summary>
        /// Starts from the base include path and appends the standard paths only when the base call
        /// reported no error; on error the base list is returned as is, with the error left in
        /// errors.
        /// </summary>
        public override List<string> GetIncludePath(CyBuildContext buildContext, out CyErr errors)
        {
            List<string> ret = base.GetIncludePath(buildContext, out errors);
            if (errors.IsOk)
            {
                ret.AddRange(GetStdIncPaths(buildContext));
            }
            return ret;
        }

        /// <summary>
        /// When set, IsTargetUpToDate reports UpToDate at once and skips every other check.
        /// </summary>
        public bool pvt_ForceUpToDate { get; set; }

        /// <summary>
        /// This is the normal project up to date check for PrivoNoProject.
        /// </summary>
        public override CyPrjMgmtBuildStatus IsTargetUpToDate(CyBuildContext buildContext)
        {
            if (pvt_ForceUpToDate)
                return (CyPrjMgmtBuildStatus.UpToDate);

            // Each later check can only keep or downgrade the result. Any non-UpToDate base result
            // is returned as is, stale IDE library generation gives OutOfDate, and code generation
            // is checked last unless SkipCodeGen says it is not needed.
            CyPrjMgmtBuildStatus ret = base.IsTargetUpToDate(buildContext);
            if (ret != CyPrjMgmtBuildStatus.UpToDate)
                return (ret);

            if (!IsIdeLibGenUpToDate(buildContext))
                return (CyPrjMgmtBuildStatus.OutOfDate);

            // With code generation skipped, the project is UpToDate once the base and IDE library
            // checks have passed.
            if (SkipCodeGen())
                return CyPrjMgmtBuildStatus.UpToDate;

            CyPrjMgmtBuildStatus genupToDate = IsCodeGenUpToDate();

            return genupToDate;
        }

        #region Link Check

        /// <summary>
        /// We need to check whether the linker script is out of date.
        /// </summary>
        /// <param name="buildContext">The build context.</param>
        /// <param name="oldDeps">the deps from the last time the project was built.</param>
        /// <returns>True if the link is up to date.</returns>
        protected override bool LinkUpToDate(CyBuildContext buildContext, CyFileDeps oldDeps)
        {
            // Check loadable link.
            if (BuildVariation == DralaLixProjectVariation.Loadable
                || BuildVariation == DralaLixProjectVariation.LoadableAndBootloader)
            {
                // For loadable variations, a loadable hex that is not newer than the bootloader
                // hex forces a relink before any other check runs.
                if (IsLoadableLinkUpToDate(buildContext) == false)
                    return(false);
            }

            // Check the non-buildable files in the Generated_Source directory
            // (other than headers) against the output file.
            string outputFilePath = GetOutputFile(buildContext);

            // A missing output file gets DateTime.MinValue, so any generated file checked below
            // that exists on disk counts as newer and the link is out of date.
            DateTime outputFileTime = File.Exists(outputFilePath) ? File.GetLastWriteTimeUtc(outputFilePath) : DateTime.MinValue;

            foreach (CyPrjMgmtFile file in GetGeneratedFiles())
            {
                // Only non-buildable generated files other than ".h" headers are checked here. The
                // timestamp is read only for names that exist on disk.
                if (!file.BuildType.IsBuildableFileType && 
                    (Path.GetExtension(file.DisplayName) != ".h") &&
                    File.Exists(file.VirtualName))
                {
                    // A file time that is later than the output time makes the link count as out
                    // of date.
                    if (File.GetLastWriteTimeUtc(file.VirtualName).CompareTo(outputFileTime) > 0)
                        return false;
                }
            }

            // The base dependency check runs only after the generated-file timestamps pass, and
            // the linker script check runs last.
            if (!base.LinkUpToDate(buildContext, oldDeps))
                return false;

            return IsLinkerScriptUpToDate(buildContext);
        }

        /// <summary>
        /// Compares the linker script's write time with the last link time recorded for this exact
        /// build context in the project's CyLinkCustomData.
        /// </summary>
        private bool IsLinkerScriptUpToDate(CyBuildContext buildContext)
        {
            // DSP processor contexts count as having an up-to-date linker script, and no file is
            // read for them.
            if (buildContext.Processor.Type == CyDcProcessorType.Dsp)
                return true;

            // First ensure the linker script in the Generated_Source folder is not newer than 
            // the last link. This ensures we get the link if a component or the user has
            // modified it.
            string linkerScript = NorleNo.Common.ProjMgmt.Toolchains.CyToolchainBase.GetLinkerScript(this, buildContext);

            CyErr err;
            DateTime linkerScriptTime;
            err = CyFile.GetLastWriteTimeUtc(linkerScript, out linkerScriptTime);
            // An unreadable script timestamp is treated as out of date rather than passed on as an
            // error.
            if (err.IsNotOk)
                return false;

            // Get the time of the last link of this context.
            var linkData = GetCustomData(typeof(CyLinkCustomData).GUID);
            var linkCustomData = linkData as CyLinkCustomData;

            DateTime lastLinkTime;
            // Out of date when no link time was ever recorded for this context, or when the script
            // is strictly newer; equal times count as up to date.
            if (!linkCustomData.LastLinkTime.TryGetValue(buildContext, out lastLinkTime) || linkerScriptTime > lastLinkTime)
                return false;

            return true;
        }

        /// <summary>
        /// True only when the loadable's hex target file is strictly newer than the bootloader hex.
        /// Failing to get the bootloadable data or either timestamp returns false.
        /// </summary>
        private bool IsLoadableLinkUpToDate(CyBuildContext context)
        {
            var toolchain = GetToolchain(context.ToolchainID);
            CyBootloadableBuildData bootData;
            CyErr err = GetBootloadableData(out bootData);

            if(err.IsNotOk)
            {
                return false;
            }

            string bootpath = bootData.BootloaderHexFilePath;
            CyPathUtil utils = CyApp.GetCurrentApp().PathUtil;

            // The stored bootloader hex path is made canonical against the project directory
            // before its timestamp is read.
            bootpath = utils.CreateCanonical(bootpath, VirtualDirectoryName, out err);

            // The loadable's own hex file is resolved by the toolchain for this context.
            string phloadFile = toolchain.GetHexTargetFile(this, context);

            DateTime phloadDT;
            err = CyFile.GetLastWriteTimeUtc(bootpath, out phloadDT);

            if (err.IsNotOk)
            {
                return false;
            }

            DateTime loadableDT;
            err = CyFile.GetLastWriteTimeUtc(phloadFile, out loadableDT);

            if (err.IsNotOk)
            {
                return false;
            }

            // For example, if both files carry the same write time, CompareTo returns 0 and the
            // link is reported out of date.
            return loadableDT.CompareTo(phloadDT) > 0;
        }

       #endregion

        #region Internal Methods

        private bool IsIdeLibGenUpToDate(CyBuildContext context)
        {
            return CyIdeLibProjectBuildMgr.IsUpToDate(this, context);
        }

        #endregion

        #region Refreshable Methods

        /// <summary>
        /// Copies state from another project, which must be a CyPrjMgmtProjectPrivoNoExe or the
        /// cast throws InvalidCastException.
        /// </summary>
        protected override void RefreshFromOther(CyPrjMgmtItem other)
        {
            CyPrjMgmtProjectPrivoNoExe pOther = (CyPrjMgmtProjectPrivoNoExe)other;

            ProjectComponentMgr.RefreshFromOther(pOther.ProjectComponentMgr);

            SelectedDevice = pOther.SelectedDevice;

            // Only the name is taken from the other project; the component object is looked up
            // again below, among this project's own items, after the base refresh.
            string oldTopComponent = pOther.TopComponentName;

            base.RefreshFromOther(other);

            // A null or empty name clears TopComponent. Otherwise the result of a by-name search
            // through all subfolders is assigned, including null when nothing matches.
            if (string.IsNullOrEmpty(oldTopComponent))
            {
                TopComponent = null;
            }
            else
            {
                CyPrjMgmtComponent topComponent = this.FindItemByDisplayName<CyPrjMgmtComponent>(oldTopComponent, SearchOption.AllDirectories, false);

                TopComponent = topComponent;
            }

            // The component library is refreshed last, after the components, device and top
            // component have been updated.
            ProjectComponentMgr.Library.Refresh();
        }

        /// <summary>
        /// The component manager can veto the change first. The base check runs only when the
        /// manager accepts, and only the base receives the isAdd flag.
        /// </summary>
        protected override CyErr IsChangeLegal(CyPrjMgmtItem item, bool isAdd)
        {
            CyErr err = ProjectComponentMgr.IsChangeLegal(item);
            if (err.IsNotOk)
            {
                return err;
            }

            return base.IsChangeLegal(item, isAdd);
        }
        #endregion

        #region Copy/Paste/Bundling Methods

        /// <summary>
        /// Wraps this project in an automation proxy bound to the main framework.
        /// </summary>
        public override NorleNo.JalneMex.ICyAutoPmItem CreateAutomationPrjMgmtItemProxy()
        {
            return new CyAutoPmDsnPrj(NorleNo.Framework.WellaTo.MainFramework, this);
        }

        /// <summary>
        /// Fixes component dependency references for bundling before the base fixups; a failure in
        /// the component step skips the base step and is returned.
        /// </summary>
        protected override CyErr FixupDependencyRefs(Dictionary<string, string> archivingPaths)
        {
            CyErr err = CyPrjMgmtProject._bundlingFixupComponentDeps(this, archivingPaths);
            if (err.IsOk)
            {
                err = base.FixupDependencyRefs(archivingPaths);
            }
            return err;
        }

        /// <summary>
        /// Adds every component dependency from all dependency sets to the base paths; because the
        /// result is a set, a path that is already present is not duplicated.
        /// </summary>
        protected override ISet<string> GetAllDepPaths()
        {
            ISet<string> ret = base.GetAllDepPaths();

            foreach (string dep in ProjectComponentMgr.GetComponentDependencies(CyPrjMgmtDependencySetFlags.All))
            {
                ret.Add(dep);
            }

            return ret;
        }

        /// <summary>
        /// Fills archivingPaths with old-to-new path pairs for the chosen level. TYPICAL adds the
        /// project report file and per-processor hex files, then jumps straight to the default
        /// block, skipping the COMPLETE/BUNDLE outputs. COMPLETE and BUNDLE add existing
        /// config-independent build outputs, then also jump to default. DESIGN and unknown levels
        /// go directly to default.
        /// </summary>
        public override CyErr GetArchivingPaths(string      oldAnchorDir, 
                                                string      newAnchorDir, 
                                                bool        includeSystemDeps,
                                                CyArchiverLevel level,
                                                ref Dictionary<string, string> archivingPaths,
                                                List<String> unfoundProjects)
        {
            string newPath, oldPath;

            switch (level)
            {
                case CyArchiverLevel.TYPICAL:
                    {
                        oldPath = GetReportCanonicalName();
                        CyPrjMgmtItem.GenerateNewCanonicalName(oldPath, oldAnchorDir, newAnchorDir, out newPath);
                        // Entries are set through the indexer, so a path already in the dictionary
                        // gets its new location overwritten instead of raising an error.
                        archivingPaths[oldPath] = newPath;

                        // bundle all the executables, too.
                        CyPrjMgmtWrkspc wrkspc = Workspace;
                        // Hex files are added only when the project belongs to a workspace,
                        // because each build context uses the workspace's current configuration.
                        if (wrkspc != null)
                        {
                            var toolchain = GetCurrentToolchain();
                            foreach (CyDcProcessor proc in SelectedProcessors)
                            {
                                var ctx = new CyBuildContext(ToolchainID, proc, wrkspc.CurrentConfig);

                                string outDir = toolchain.GetExpandedOutputDir(this, ctx, String.Empty);
                                // One context is built per selected processor with the current
                                // toolchain, and its hex target file is joined to the expanded
                                // output directory to form the archived path.
                                string tmp = Path.Combine(outDir, toolchain.GetHexTargetFile(this, ctx));
                                CyPrjMgmtItem.GenerateNewCanonicalName(tmp, oldAnchorDir, newAnchorDir, out newPath);
                                archivingPaths[tmp] = newPath;
                            }
                        }
                    }
                    goto default;
                case CyArchiverLevel.COMPLETE:
                case CyArchiverLevel.BUNDLE:
                    {
                        // We need the output files.
                        IEnumerable<string> buildoutputs = CyToolchainBase.GetBuildOutputConfigIndependentFiles(this);

                        foreach (string output in buildoutputs)
                        {
                            // Only outputs that exist on disk are archived.
                            if (File.Exists(output))
                            {
                                CyPrjMgmtItem.GenerateNewCanonicalName(output, oldAnchorDir, newAnchorDir, out newPath);
                                archivingPaths[output] = newPath;
                            }
                        }
                    }
                    goto default;
                case CyArchiverLevel.DESIGN:
                default:
                    {
                        // The build variation is refreshed first so the loadable check below sees
                        // the current value.
                        UpdateBuildVariation();

                        if (BuildVariation == DralaLixProjectVariation.Loadable
                            || BuildVariation == DralaLixProjectVariation.LoadableAndBootloader)
                        {
                            // The bootloader paths are read from the bootloadable section of the
                            // .cyfit file named after DisplayName in the project directory.
                            CyErr err = CyBasicPath.Combine(VirtualDirectoryName, DisplayName + ".cyfit", out oldPath);
                            if (err.IsOk)
                            {
                                CyBootloadableBuildData bootdata;
                                err = CyMultiArchiver.GetFileSection(oldPath, BootloadableSectionName, out bootdata);
                                if (err.IsOk)
                                {
                                    // Any exception while building these paths is swallowed, so
                                    // entries added before it stay and archiving goes on to the
                                    // base call.
                                    try
                                    {
                                        string bootloaderPath = bootdata.BootloaderHexFilePath;
                                        // Stored bootloader paths are relative to the project
                                        // directory, so they are joined to it and stripped of
                                        // relative segments before use as dictionary keys.
                                        bootloaderPath = CyPathUtil.RemoveRelatives(Path.Combine(this.VirtualDirectoryName, bootloaderPath));

                                        string elfPath = bootdata.BootloaderElfFilePath;
                                        elfPath = CyPathUtil.RemoveRelatives(Path.Combine(this.VirtualDirectoryName, elfPath));

                                        string oldPhdbSearchPath = Path.GetDirectoryName(bootloaderPath);
                                        // The hex and elf files are each re-anchored from their
                                        // own containing directory to a Bootloader folder under
                                        // the new anchor directory.
                                        string newAnchorPhdbSearchPathDir = Path.Combine(newAnchorDir, "Bootloader");
                                        CyPrjMgmtItem.GenerateNewCanonicalName(bootloaderPath, oldPhdbSearchPath, newAnchorPhdbSearchPathDir, out newPath);
                                        archivingPaths[bootloaderPath] = newPath;

                                        oldPhdbSearchPath = Path.GetDirectoryName(elfPath);
                                        CyPrjMgmtItem.GenerateNewCanonicalName(elfPath, oldPhdbSearchPath, newAnchorPhdbSearchPathDir, out newPath);
                                        archivingPaths[elfPath] = newPath;
                                    }
                                    catch { }
                                }
                            }
                        }

                        // Every level ends here and passes the possibly extended dictionary to the
                        // base implementation.
                        return base.GetArchivingPaths(oldAnchorDir, newAnchorDir, includeSystemDeps, level, ref archivingPaths, unfoundProjects);
                    }
            }
        }
        #endregion

        #region ICyComponentManager Methods

        /// <summary>
        /// Add a component to this design.  This can be invoked from different threads.
        /// </summary>
        /// <param name="componentToAdd">Simple Name of the component to add or a fully qualified name</param>
        /// <param name="errors">Error message if there was an error with the add</param>
        /// <returns>new CyPrjMgmtComponent if sucessful</returns>
        public CyPrjMgmtComponent CreateComponent(string componentToAdd, out CyErr errors)
        {
            // Creation is handed to the component manager with this project as owner. The modified
            // event is raised only when a component is returned, so a failed add leaves the
            // project unmarked.
            CyPrjMgmtComponent ret = ProjectComponentMgr.CreateComponent(this, componentToAdd, out errors);

            if (ret != null)
            {
                OnModified(EventArgs.Empty);
            }

            return ret;
        }

        public CyErr RemoveComponent(CyPrjMgmtComponent componentToRemove)
        {
            // Removal uses the generic item removal; no extra modified event is raised here.
            return RemoveItem(componentToRemove);
        }

        /// <summary>
        /// Create a new physical folder
        /// </summary>
        /// <param name="newPhyFolder">new phy folder to add</param>
        /// <param name="errors">any error that occurs in the add</param>
        /// <returns>new CyPrjMgmtPhyFolder if sucessful</returns>
        public CyPrjMgmtPhyFolder CreatePhyFolder(string newPhyFolder, out CyErr errors)
        {
            // The folder is created on disk before it is added to the project.
            CyAbsPath absoluteFolderPath = CyAbsPath.Convert(newPhyFolder).Value;

            CyPrjMgmtPhyFolder phyFolder = new CyPrjMgmtPhyFolder(absoluteFolderPath);

            errors = phyFolder.CreateFolderOnDisk();
            if (errors.IsNotOk)
                return null;

            errors = this.AddItem(phyFolder, false, false);
            if (errors.IsNotOk)
            {
                // If the project rejects the folder, the directory just created is deleted again,
                // and null is returned along with the add error.
                CyDirectory.Delete(phyFolder.VirtualDirectoryName);
                return null;
            }

            return phyFolder;
        }

        /// <summary>
        /// True: The project contains components with a newer version available.
        /// </summary>
        public bool ContainsCompsWithNewerVersionsAvailable { get; set; }

        #endregion // ICyComponentManager Methods

        #region ICyComponentManager Pass-Throughs

        /// <summary>
        /// This and the type managers, caches and batch flag below are all forwarded to
        /// ProjectComponentMgr; this project keeps no copy of them.
        /// </summary>
        public CyExprTypeMgr TypeMgr
        {
            get
            {
                return ProjectComponentMgr.TypeMgr;
            }
            set
            {
                ProjectComponentMgr.TypeMgr = value;
            }
        }

        public CyExprTypeMgr AggTypeMgr { get { return ProjectComponentMgr.AggTypeMgr; } }

        public ICyProjectTypeCache ProjectTypeCache { get { return ProjectComponentMgr.ProjectTypeCache; } }

        public IDralaLixTypeCache DesignTypeCache { get { return ProjectComponentMgr.DesignTypeCache; } }

        public bool BatchUpdateInProgress 
        { 
            get 
            { 
                return ProjectComponentMgr.BatchUpdateInProgress; 
            } 
            set 
            {
                ProjectComponentMgr.BatchUpdateInProgress = value;
            }
        }

        /// <summary>
        /// Set only within this class; the pass-throughs and dependency methods use it without a
        /// null check.
        /// </summary>
        internal CyPrjMgmtComponentMgr ProjectComponentMgr { get; private set; }

        #endregion

        #region Dependency Methods

        public CyDependencyList GetDependencyListCopy()
        {
            return (ProjectComponentMgr.GetDependencyListCopy());
        }

        /// <summary>
        /// Checks the project's own component dependencies first, then falls back to the default
        /// component dependency list for this project's VirtualName.
        /// </summary>
        public bool ContainsComponentDependency(string dep)
        {
            if (ProjectComponentMgr.ContainsComponentDependency(dep))
            {
                return true;
            }

            CyDependencyList defaultDeps =  CyPrjMgr.GetDefaultDependencyList(VirtualName, CyPrjMgmtDependencyType.Component);
            return defaultDeps.ContainsDependency(dep);
        }

        public IEnumerable<string> GetComponentDependencies(CyPrjMgmtDependencySetFlags dependencySets)
        {
            return ProjectComponentMgr.GetComponentDependencies(dependencySets);
        }

        public CyErr SetComponentDependencies(CyPrjMgmtDependencySet dependencySet,
                                              IEnumerable<String> dependencies, bool checkForCircularDependencies)
        {
            return ProjectComponentMgr.SetComponentDependencies(dependencySet, dependencies, checkForCircularDependencies);
        }

        public CyErr CheckForCircularDependencies()
        {
            return ProjectComponentMgr.CheckForCircularDependencies();
        }

        #endregion

        #region ICyParamEditHelper Overrides

        /// <summary>
        /// Grab the selector associated with the file.  That is, the top level
        /// instance for a given cysch file.
        /// </summary>
        /// <param name="canonicalFileName">cysch file that we need the
        /// selector for.</param>
        /// <returns>The selector instance for the given file or null for error.
        /// </returns>
        public DralaZaelector GetSelector(string canonicalFileName)
        {
            // The file name is not used: the selector is always built from the currently selected
            // device.
            return new DralaZaelector(SelectedDevice);
        }

        public void ProjNameChanged(string oldCanName, string newCanName)
        {
            ProjectComponentMgr.ProjNameChanged(oldCanName, newCanName);
        }
        #endregion

        #region ICyPrjMgmt Methods

        /// <summary>
        /// Raises the refresh event first, then marks the project modified.
        /// </summary>
        public void SendPrjEvent(CyRfrMgrAction refreshPrjAction, ICyProjectMarker project)
        {
            RfrMgr.RaiseEvent(refreshPrjAction, project);
            this.OnModified(EventArgs.Empty);
        }

        #endregion

        #region Device Helper Methods

        /// <summary>
        /// A die with a single processor uses main.c. Otherwise the processor name is lowercased
        /// and "cortex" is shortened to "c", so a processor that prints as "CortexM4" gives
        /// "main_cm4.c". The test counts all processors on the die, not only the usable ones.
        /// </summary>
        internal string GenerateMainFileName(ICyDcDevice device, CyDcProcessor processor)
        {
            if (device.HardwareDie.AllProcessors.Count == 1)
            {
                return "main.c";
            }

            string processorName = processor.ToString().ToLowerInvariant();

            return String.Format("main_{0}.c", processorName.Replace("cortex", "c"));
        }

        /// <summary>
        /// Returns the display names of buildable files that the current toolchain accepts but that
        /// no usable processor of newDevice accepts. The invalidBuild flag turns true as soon as
        /// any usable processor is valid for the file, so only files with no valid processor are
        /// listed.
        /// </summary>
        public List<string> FindFilesWithInvalidBuildProperties(ICyDcDevice newDevice)
        {
            List<string> errorFiles = new List<string>();
            var availableProcessors = new HashSet<CyDcProcessor>(newDevice.UsableProcessors);

            foreach (CyPrjMgmtFile buildableFile in AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, false))
            {
                string toolchainGeneric = String.Empty;

                // The toolchain is looked up for each file; with no toolchain its generic name
                // stays empty for the validity check.
                var toolchain = GetCurrentToolchain();
                if (toolchain != null)
                {
                    toolchainGeneric = toolchain.GenericName;
                }

                if (buildableFile.BuildType.IsBuildableFileType && 
                    buildableFile.BuildType.IsValidFor(toolchainGeneric))
                {
                    bool invalidBuild = false;
                    foreach (var proc in newDevice.UsableProcessors)
                    {
                        invalidBuild |= buildableFile.BuildType.IsValidFor(proc);
                    }

                    if (invalidBuild == false)
                    {
                        errorFiles.Add(buildableFile.DisplayName);
                    }
                }
            }

            return errorFiles;
        }

        /// <summary>
        /// Lists the expected main file name for each usable processor that has no matching project
        /// file anywhere in the tree; on a single-processor die every processor expects main.c.
        /// </summary>
        public List<string> FindMissingTargetProcessorFiles(ICyDcDevice newDevice)
        {
            var ret = new List<string>();
            foreach (var processor in newDevice.UsableProcessors)
            {
                string expectedFilename = GenerateMainFileName(newDevice, processor);
                var projFile = this.FindItemByDisplayName<CyPrjMgmtFile>(expectedFilename, SearchOption.AllDirectories, false);
                if (projFile == null)
                    ret.Add(expectedFilename);
            }

            return ret;
        }

        #endregion

        /// <summary>
        /// Orders projects by their position in the search path, then by case-insensitive name.
        /// </summary>
        private class CompLibSortComparer : IComparer<CyPrjMgmtProject> 
        {
            private List<string> SearchPath { get; set; }

            public CompLibSortComparer(IEnumerable<string> searchPath) 
            {
                // The search path is copied into a new list, so later changes to the caller's
                // sequence do not affect the ordering.
                SearchPath = new List<string>(searchPath);
            }

            public int Compare(CyPrjMgmtProject x, CyPrjMgmtProject y) 
            {
                // Nulls sort before any project, and two nulls compare equal.
                if (x == null && y != null) 
                {
                    return(-1);
                }

                if (x == null && y == null) 
                {
                    return(0);
                }

                if (x != null && y == null) 
                {
                    return(1);
                }

                // look a their positions in the search path.
                int diff = SearchPath.IndexOf(x.VirtualName).CompareTo(SearchPath.IndexOf(y.VirtualName));
                // IndexOf returns -1 for a project missing from the search path, so such projects
                // sort before listed ones; for example, positions -1 and 2 give a negative result
                // and x comes first.
                if (diff != 0) 
                {
                    return(diff);
                }

                // in the same search path, sort by name.
                return(String.Compare(x.VirtualName, y.VirtualName, StringComparison.OrdinalIgnoreCase));
            }
        }
    }

}
