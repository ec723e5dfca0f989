/*
 * Describes a library project: it restores from serialized data, picks a default toolchain from
 * its processors, and turns build, rebuild and clean requests into ordered build steps. A build
 * runs per context in two steps, compile and then library generation, and each step reads and
 * writes dependency records in m_deps under its own key. The library step is skipped when
 * LibUpToDate finds the recorded dependencies, the list of objects fed to the archiver and the
 * stored archiver command line all unchanged. After a real library generation the command line is
 * stored in m_cmdLineData, so the next up-to-date check has something to compare against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using System.Xml.Serialization;
using System.IO;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyPrjMgmtProjectLib : CyPrjMgmtProject
    {
        #region Properties

        public override int SortPriority
        {
            get
            {
                // Library projects report a fixed sort priority of zero.
                return 0;
            }
        }

        public override CyPrjType ProjType
        {
            get
            {
                return CyPrjType.LIBRARY;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Builds the object from serialized data and then runs DeserializationCleanup against the
        /// parent. If cleanup fails, the half-restored object is disposed and only the error is
        /// returned, so callers get either a usable project or an error, never both.
        /// </summary>
        public static CyRsltOrErr<CyPrjMgmtProjectLib> Restore(ICyBaseContainer parent, CyPrjMgmtProjectLibSerialize serializedData)
        {
            CyPrjMgmtProjectLib projm = new CyPrjMgmtProjectLib(serializedData);

            CyErr serErr = projm.DeserializationCleanup(parent, serializedData);
            if (serErr.IsNotOk)
            {
                projm.Dispose();
                return new CyRsltOrErr<CyPrjMgmtProjectLib>(serErr);
            }

            return new CyRsltOrErr<CyPrjMgmtProjectLib>(projm);
        }

        protected CyPrjMgmtProjectLib(CyPrjMgmtProjectLibSerialize serializedData)
            : base(serializedData)
        {
            // A missing processor list becomes an empty array, so m_processors is never null for
            // later LINQ calls.
            m_processors = serializedData.Processors ?? new CyDcProcessor[0];
        }

        public CyPrjMgmtProjectLib(CyAbsPath canonicalName, IEnumerable<CyDcProcessor> processors = null)
            : base(canonicalName)
        {
            m_processors = processors ?? new CyDcProcessor[0];

            // The default toolchain follows the first selected processor's type, or DP8051 when
            // the list is empty; if no toolchain manager or matching toolchain exists, ToolchainID
            // keeps whatever the base constructor set.
            var mgr = CyToolchainMgr.GetAppPlugin();
            if(mgr != null)
            {
                // there should only be one at this point.
                var tc = mgr.GetDefaultToolchainForProcessor(m_processors.ToList().Count >= 1 ? m_processors.First().Type : CyDcProcessorType.DP8051);
                if (tc != null)
                {
                    ToolchainID = tc.Guid;
                }
            }
        }

        #endregion

        #region Methods

        internal override IXmlSerializable CreateSerializationObject()
        {
            return new CyPrjMgmtProjectLibSerialize(this);
        }

        public override string GetOutputFile(CyBuildContext buildContext)
        {
            // The empty string passed to the toolchain is the same value that IsCmdLineUpToDate
            // and LibGenStep pass, so all three resolve the same target path; macros are expanded
            // afterwards to get a concrete file name.
            var tc = GetToolchain(buildContext.ToolchainID);
            string target = tc.GetLibraryTargetFile(this, "", buildContext);
            var macros = tc.GetMacros(this, buildContext, "");
            target = CyMacro.ReplaceMacros(macros, target);
            return target;
        }

        protected override IEnumerable<JalvaLorettings> GetInterestingToolSettings(CyToolChainSettings settings)
        {
            // The settings are cloned first, so callers receive the general, assembler, compiler
            // and library sections of a copy rather than of the caller's object.
            CyToolChainSettings newSettings = settings.Clone();

            yield return newSettings.GeneralSettings;

            yield return newSettings.AsmSettings;
            yield return newSettings.CompileSettings;
            yield return newSettings.LibrarySettings;
        }

        /// <summary>
        /// Compile state is checked before library state and the first failure returns OutOfDate,
        /// so a stale object file marks the target out of date without the library checks being
        /// run.
        /// </summary>
        public override CyPrjMgmtBuildStatus IsTargetUpToDate(CyBuildContext buildContext)
        {
            // items need to be compiled with the same flags.
            CyFileDeps deps = m_deps.GetDependencyInfo(CMP_DEP_STR, buildContext);
            if (!IsCompileUpToDate(deps, buildContext))
            {
                return CyPrjMgmtBuildStatus.OutOfDate;
            }

            deps = m_deps.GetDependencyInfo(LIB_DEP_STR, buildContext);
            if (!LibUpToDate(buildContext, deps))
            {
                return CyPrjMgmtBuildStatus.OutOfDate;
            }

            return CyPrjMgmtBuildStatus.UpToDate;
        }

        private CyBuildStatus CompileStep(CyBuildContext context, ICyBuildProgressMonitor progressMonitor)
        {
            progressMonitor.StartingPhase(CyBuildPhaseData.COMPILE);
            CyFileDeps oldDeps = m_deps.GetDependencyInfo(CMP_DEP_STR, context);
            CyFileDeps newDeps;
            // The new dependency record is stored whatever status Compile returns, so the next
            // build compares against this run's inputs.
            CyBuildStatus cs = Compile(this, context, oldDeps, out newDeps);
            m_deps.AddDependencyInfo(CMP_DEP_STR, context, newDeps);

            return cs;
        }

        private CyBuildStatus LibGenStep(CyBuildContext context, ICyBuildProgressMonitor progressMonitor)
        {
            progressMonitor.StartingPhase(CyBuildPhaseData.LIBRARY_GENERATION);
            var tc = CyPrjMgmtProject.GetToolchain(context.ToolchainID);
            CyFileDeps oldDeps = m_deps.GetDependencyInfo(LIB_DEP_STR, context);
            // Generation runs only when LibUpToDate fails; otherwise the step only reports that it
            // is up to date and succeeds.
            if (!LibUpToDate(context, oldDeps))
            {
                CyFileDeps newDeps;
                List<CyPrjMgmtFile> objFiles = GetFilesByAction(context, new[] { CyFileType.OBJECT, CyFileType.LIBRARY });
                if (objFiles.Count > 0)
                {
                    var cs = tc.GenerateLibrary(this, context, objFiles, out newDeps);
                    m_deps.AddDependencyInfo(LIB_DEP_STR, context, newDeps);

                    // The command line and target are saved after generation so that
                    // IsCmdLineUpToDate can detect changed archiver flags on the next build.
                    string cmdLine = tc.GetLibGenCmdLine(this, context, objFiles);
                    string targetFile = tc.GetLibraryTargetFile(this, string.Empty, context);
                    m_cmdLineData.SetCmdLine(context, targetFile, cmdLine);
                    return cs;
                }
                // no files.
                else
                {
                    // With no object or library inputs, an empty dependency record for the project
                    // directory is stored and the step counts as succeeded without calling the
                    // archiver.
                    newDeps = new CyFileDeps(VirtualDirectoryName);
                    m_deps.AddDependencyInfo(LIB_DEP_STR, context, newDeps);

                    CyPrjMgr.BuildStsMsgWriter.WriteLine(string.Format(CyPrjMgmtResource.StepUptoDate, CyPrjMgmtResource.LibraryGeneration));
                    return CyBuildStatus.Succeeded;
                }
            }
            
            CyPrjMgr.BuildStsMsgWriter.WriteLine(string.Format(CyPrjMgmtResource.StepUptoDate, CyPrjMgmtResource.LibraryGeneration));
            return CyBuildStatus.Succeeded;
        }

        /// <summary>
        /// Three checks in a fixed order: recorded dependencies, the set of archived objects, and
        /// the archiver command line. Any one failing means the library must be regenerated.
        /// </summary>
        private bool LibUpToDate(CyBuildContext buildContext, CyFileDeps oldDeps)
        {
            // if any of the dependencies are not up to date we can go ahead and stop.
            // since we will have to rebuild the library.
            if (!DepsUpToDate(oldDeps))
            {
                return false;
            }

            // if they are up to date, we need to check that the list of objects going into the library
            // is still the same.
            if (!IsObjListCorrect(buildContext))
            {
                return false;
            }

            // check to make sure the commandlines are the same.
            if(!IsCmdLineUpToDate(buildContext))
            {
                return false;
            }

            return true;
        }

        private bool IsCmdLineUpToDate(CyBuildContext context)
        {
            var tc = CyPrjMgmtProject.GetToolchain(context.ToolchainID);
            List<CyPrjMgmtFile> files = GetFilesByAction(context, new[] { CyFileType.OBJECT, CyFileType.LIBRARY });
            string newCmdLine = tc.GetLibGenCmdLine(this, context, files);
            string targetFile = tc.GetLibraryTargetFile(this, "", context);
            string oldCmdLine = m_cmdLineData.GetCmdLine(context, targetFile);
            // Plain string equality, so any change in flags, file order or spacing in the
            // generated command line counts as out of date.
            return oldCmdLine == newCmdLine;
        }

        /// <summary>
        /// Compares the object files the toolchain would now produce for this context with those
        /// recorded as dependencies of the library target.
        /// </summary>
        private bool IsObjListCorrect(CyBuildContext context)
        {
            var tc = CyPrjMgmtProject.GetToolchain(context.ToolchainID);
            CyApp app = CyApp.GetCurrentApp();
            CyPathUtil pu = app.PathUtil;
            CyErr err;
            // object file extension
            string objExt = tc.ObjectFileExt;
            List<CyPrjMgmtFile> files = GetFilesByAction(context, new[] { CyFileType.OBJECT, CyFileType.LIBRARY });
            List<string> objFilesList = new List<string>();
            foreach(var file in files)
            {
                var item = tc.GetOutputFile(file, context);
                // Slashes are made uniform so the comparison with recorded paths below does not
                // fail on separator style alone.
                item = CyPathUtil.MakeSlashesUniform(item);
                objFilesList.Add(item);
            }

            string targetFile = GetOutputFile(context);
            // make canonical
            targetFile = pu.CreateCanonical(targetFile, VirtualDirectoryName, out err);

            // A target path that cannot be made canonical is treated as not up to date, forcing
            // regeneration.
            if (err.IsNotOk)
                return false;

            CyFileDeps oldDeps = m_deps.GetDependencyInfo(LIB_DEP_STR, context);
            List<string> rfds = oldDeps.GetDependencies(targetFile);
            // No recorded dependencies for the target means the library was never generated for
            // this context.
            if (rfds == null)
            {
                return false;
            }

            List<string> newRFDList = new List<string>();
            // Only entries with the toolchain's object extension, or with the extension of an
            // expected input, are compared. Other recorded dependencies for the target are
            // ignored here, because they are checked by DepsUpToDate.
            foreach (string rfd in rfds)
            {
                if (CyBasic.StringEqual(objExt, Path.GetExtension(rfd)) ||
                    objFilesList.Any(f => CyBasic.StringEqual(Path.GetExtension(f), Path.GetExtension(rfd))))
                {
                    newRFDList.Add(rfd);
                }
            }

            // Example with object extension ".o": expected a.o and b.o, recorded a.o, b.o and
            // lib.h. Filtering leaves a.o and b.o, the counts match at 2 and both are found, so
            // the result is true. If c.o is now expected, 3 against 2 returns false.
            if (objFilesList.Count != newRFDList.Count)
            {
                return false;
            }

            // Each expected object must appear among the filtered recorded entries; together with
            // the count check this catches both removed and replaced objects.
            foreach (string rfd in objFilesList)
            {
                bool found = false;
                foreach (string newRfd in newRFDList)
                {
                    if (CyBasic.StringEqual(rfd, newRfd))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    return false;
                }
            }

            return true;
        }

        public override IEnumerable<CyDcProcessor> SupportedProcessors
        {
            get
            {
                // Every processor type except NoTarget is offered, each as its generic processor.
                foreach (CyDcProcessorType pt in Enum.GetValues(typeof(CyDcProcessorType)))
                {
                    if (pt != CyDcProcessorType.NoTarget)
                    {
                        yield return CyDcProcessor.GetGenericProcessorForType(pt);
                    }
                }
            }
        }

        public override IEnumerable<CyDcProcessor> SelectedProcessors
        {
            get
            {
                return m_processors;
            }
            set
            {
                // Membership is compared in both directions, so reordering the same processors
                // does not replace the list or raise PROCESSOR_CHANGED; only an added or removed
                // processor does.
                if (value.Any(p => !m_processors.Contains(p)) || m_processors.Any(p => !value.Contains(p)))
                {
                    m_processors = value;
                    CyApp.GetCurrentApp().RfrMgr.RaiseEvent(CyRfrMgrAction.PROCESSOR_CHANGED, this);
                }
            }
        }

        public override CyErr SetupBuild(CyBuildAction buildAction, IEnumerable<CyBuildContext> buildContexts, out ICollection<CyBuildStep> buildSteps, out ICollection<CyBuildPhaseData> progressPoints)
        {
            // The base setup runs first, and the action-specific steps are added only when it
            // succeeds; its error is otherwise returned as is.
            CyErr err = base.SetupBuild(buildAction, buildContexts, out buildSteps, out progressPoints);
            if (err.IsOk)
            {
                switch (buildAction)
                {
                    case CyBuildAction.GENERATE_API:
                        // Requests to generate an API return an error for library projects instead
                        // of adding steps.
                        err = new CyErr("Generate API is not supported for Library Projects");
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

        private CyErr SetupBuild(IEnumerable<CyBuildContext> buildContexts, ref ICollection<CyBuildStep> buildSteps, ref ICollection<CyBuildPhaseData> progressPoints)
        {
            CyErr err = CyErr.Ok;

            // for each context..
            foreach (var buildContext in buildContexts)
            {
                // make sure the project has an output directory.
                SetupOutputDirectory(buildContext);

                // Each context gets its own compile step followed by its library step, and a
                // progress point is added after each, so steps and progress points stay in the
                // same order. The lambdas capture the loop's buildContext, which C# gives a fresh
                // variable on each iteration.
                buildSteps.Add(new CyBuildStep("Compile", (progressMonitor) =>
                {
                    return CompileStep(buildContext, progressMonitor);
                }));
                progressPoints.Add(CyBuildPhaseData.COMPILE);

                buildSteps.Add(new CyBuildStep("Generate Library", (progressMonitor) =>
                {
                    return LibGenStep(buildContext, progressMonitor);
                }));
                progressPoints.Add(CyBuildPhaseData.LIBRARY_GENERATION);
            }

            return err;
        }

        private CyErr SetupClean(IEnumerable<CyBuildContext> buildContexts, ref ICollection<CyBuildStep> buildSteps, ref ICollection<CyBuildPhaseData> progressPoints)
        {
            CyErr err = CyErr.Ok;
            // A single clean step covers every context at once, unlike build, which adds steps per
            // context.
            buildSteps.Add(new CyBuildStep("Clean", (progressMonitor) =>
            {
                return CleanStep(buildContexts, progressMonitor);
            }));
            progressPoints.Add(CyBuildPhaseData.CLEAN);
            return err;

        }

        private CyErr SetupRebuild(IEnumerable<CyBuildContext> buildContexts, ref ICollection<CyBuildStep> buildSteps, ref ICollection<CyBuildPhaseData> progressPoints)
        {
            // Clean steps are added before build steps, so a rebuild runs clean first; build steps
            // are added only if clean setup succeeds.
            CyErr err = SetupClean(buildContexts, ref buildSteps, ref progressPoints);
            if (err.IsOk)
            {
                err = SetupBuild(buildContexts, ref buildSteps, ref progressPoints);
            }
            return err;
        }
        #endregion

        #region Fields

        /// <summary>
        /// Keys under which m_deps keeps compile and library dependency records for each context.
        /// </summary>
        private const string CMP_DEP_STR = "cmpl_deps";
        private const string LIB_DEP_STR = "lbry_deps";

        /// <summary>
        /// Selected processors; both constructors set it to a non-null sequence, and the
        /// SelectedProcessors setter replaces it only when membership changes.
        /// </summary>
        private IEnumerable<CyDcProcessor> m_processors;

        #endregion
    }
}
