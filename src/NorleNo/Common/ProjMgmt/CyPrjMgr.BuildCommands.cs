/*
 * Runs the build, clean, rebuild, datasheet-generation and customizer-build commands of the
 * project manager. Command handlers pick a target project with GetProject and pass it to the build
 * methods. Customizer handlers save related files, collect build items with
 * GetComponentCustomizerBuildItems and give them to BuildMgr.Build. The field m_dsGen holds the
 * state of datasheet generation: while it is non-null, GenerateProjectDatasheet cancels the
 * running job instead of starting a new one, and the completion, cancel and failure paths each
 * clean up the generator and call SetToGenerateMode to clear it. Before generating, an out-of-date
 * project or one with unsaved files is built first, and generation then runs on the UI thread only
 * if that build succeeds.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using ActiproSoftware.UIStudio.TabStrip;
using System.Windows.Forms;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.DatasheetGen;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.ProjMgmt.Customizer;
using NorleNo.Framework;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt
{
    public partial class CyPrjMgr : ICyAutoArchiverTester
    {
        #region helper functions

        /// <summary>
        /// @internal
        /// Given a component manager determine if it or any of its dependencies refer to components with customizers
        /// and collect the customizer build items that need to be built. Returns an error if a dependency
        /// cannot be found or opened.
        /// </summary>
        /// <param name="cmpMgr">the component manager whose customizers are gathered</param>
        /// <param name="_out_setBuildItems">the customizer build items</param>
        /// <returns>Ok status on success, an error otherwise</returns>
        private static CyErr GetComponentCustomizerBuildItems(
            ICyComponentManager cmpMgr,
            out List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> _out_setBuildItems)
        {
            // errCs starts as Ok. The first dependency that fails replaces it and ends the loop,
            // so the returned error only ever describes that first failure.
            CyErr errCs = CyErr.Ok;
            _out_setBuildItems = new List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>>();
            // Every entry is handled as a file path. It is checked with File.Exists before it is
            // opened, and a missing file becomes the error set in the else branch.
            IEnumerable<string> setDependencies = cmpMgr.GetComponentDependencies(CyPrjMgmtDependencySetFlags.All);

            CyPrjMgmtPrjFactory prjFactory = CyPrjMgmtPrjFactory.GetAppPlugin();

            //Just use the current config...It doesn't really make any difference
            string currentConfig = cmpMgr.Project.ParentWrkspc != null ? cmpMgr.Project.ParentWrkspc.CurrentConfig : GetAppPlugin().CurrentWrkspc.CurrentConfig;

            // Every customizer item gets this same context. It uses the project's toolchain, a
            // generic PrivoNo3 processor and the workspace's current configuration, falling back to
            // the application's current workspace when the project has no parent workspace.
            CyBuildContext currentContext =
                new CyBuildContext(
                    cmpMgr.Project.ToolchainID,
                    CyDcProcessor.GetGenericProcessorForType(
                        CyDcProcessorType.DP8051),
                    currentConfig);

            // First try to tag the customizer associated with this project to be built
            CyPrjMgmtComponentMgr prjCompMgr = GetComponentMgr(cmpMgr.Project);
            // The project's own customizer is added without asking the user and without
            // IsBuildNeeded, unlike the dependencies handled in the loop below.
            if (prjCompMgr != null && prjCompMgr.HasCustomizer())
            {
                _out_setBuildItems.Add(
                    new CyPair<ICyBuildable, IEnumerable<CyBuildContext>>(
                            prjCompMgr,
                            new CyBuildContext[]
                            {
                                currentContext
                            }));
            }

            // Then try to gather all projects associated with this one and tag their respective customizers to be built
            foreach (string componentCanonPath in setDependencies)
            {
                if (File.Exists(componentCanonPath))
                {
                    CyRsltOrErr<CyPrjMgmtProject> openRslt = prjFactory.GetProjectInstanceFromPath(componentCanonPath);
                    if (openRslt.IsOk)
                    {
                        CyPrjMgmtProject openedProj = openRslt.Value;
                        prjCompMgr = GetComponentMgr(openedProj);
                        // The conditions short-circuit in order. The user is only asked about
                        // dependencies that have a customizer, and IsBuildNeeded only runs after
                        // the user agrees. A declined prompt skips the dependency quietly and sets
                        // no error.
                        if (prjCompMgr != null &&
                              prjCompMgr.HasCustomizer() &&
                              prjCompMgr.AskUserForPermissionToLoadCustomizer() &&
                              CyCustomizerBuilder.IsBuildNeeded(openedProj as ICyComponentManager))
                        {
                            _out_setBuildItems.Add(
                                new CyPair<ICyBuildable, IEnumerable<CyBuildContext>>(
                                    prjCompMgr,
                                    new CyBuildContext[]
                                    {
                                        currentContext
                                    }));
                        }
                    }
                    else
                    {
                        // Items already added stay in the out list when this error is returned.
                        // Each caller decides whether to build what was gathered.
                        errCs = new CyErr("Unable to open: " + componentCanonPath);
                    }
                }
                else
                {
                    errCs = new CyErr("File not found: " + componentCanonPath);
                }

                // With dependencies A, B and C where B's file is missing, A's item (if it
                // qualified) stays in the list, errCs becomes "File not found: B" and C is never
                // examined.
                if (errCs.IsNotOk)
                {
                    break;
                }

            }

            return errCs;
        }

        /// <summary>
        /// Grabs the component manager for the project
        /// </summary>
        /// <param name="proj">the project</param>
        /// <returns>Returns the component manager of the project, null otherwise</returns>
        internal static CyPrjMgmtComponentMgr GetComponentMgr(CyPrjMgmtProject proj)
        {
            CyPrjMgmtComponentMgr cmpMgr;

            // Only PrivoNo executable and library projects have a component manager; every other
            // project type yields null.
            CyPrjMgmtProjectPrivoNoExe exe = proj as CyPrjMgmtProjectPrivoNoExe;

            // Executables are checked first. A project that is neither an executable nor a library
            // reaches the null branch below.
            if (exe != null)
            {
                cmpMgr = exe.ProjectComponentMgr;
            }
            else
            {
                CyPrjMgmtProjectPrivoNoLib lib = proj as CyPrjMgmtProjectPrivoNoLib;

                cmpMgr = lib != null ? lib.ProjectComponentMgr : null;
            }
            return (cmpMgr);
        }

        #endregion

        /// <summary>
        /// Gets the build items of the current workspace for the given action
        /// </summary>
        private List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> GetCurrentWrkspcBuildItems(CyBuildAction action)
        {
            List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> setBuildItems;
            // The list comes back through the out parameter. The value GetBuildItems returns is
            // not used here.
            GetBuildItems(CurrentWrkspc, action, out setBuildItems);

            return (setBuildItems);
        }

        /// <summary>
        /// gets project this action applies to.
        /// </summary>
        /// <param name="contextProject">true if this action should apply to the context project, false if this action should apply to the current project</param>
        /// <returns>may be null</returns>
        private CyPrjMgmtProject GetProject(bool contextProject)
        {
            // The context path needs at least one project. It prefers the explorer's selected
            // project and otherwise falls back to the first project in AllProjects enumeration
            // order.
            if (contextProject && CurrentWrkspc.AllProjects.Count > 0)
            {
                CyPrjMgmtProject proj = ExplorerWindow.SelectedProject;
                if (proj == null)
                {
                    // Copied into a list only so that its first element can be taken by index.
                    List<CyPrjMgmtProject> list = new List<CyPrjMgmtProject>(CurrentWrkspc.AllProjects);
                    proj = list[0];
                }
                return proj;
            }
            else if (CurrentWrkspc != null)
            {
                return CurrentWrkspc.CurrentProject;
            }
            else
            {
                return null;
            }
        }

        #region Builds, cleans, and rebuilds

        #region Workspace builds, cleans, and rebuilds

        /// <summary>
        /// These three menu handlers ignore sender and event args and forward to the parameterless
        /// workspace overloads.
        /// </summary>
        private void BuildWorkspace(object sender, CyCommandClickedEventArgs e)
        {
            BuildWorkspace();
        }

        private void CleanWorkspace(object sender, CyCommandClickedEventArgs e)
        {
            CleanWorkspace();
        }

        private void RebuildWorkspace(object sender, CyCommandClickedEventArgs e)
        {
            RebuildWorkspace();
        }

        #region Generate Application

        /// <summary>
        /// Always uses the current project, never the explorer selection. Nothing happens when
        /// there is no current project.
        /// </summary>
        private void GenerateApplication(object sender, CyCommandClickedEventArgs e)
        {
            CyPrjMgmtProject proj = GetProject(false);
            if (proj != null)
            {
                GenerateApplication(proj);
            }
        }

        #endregion

        #endregion

        #region Datasheet Generation

        /// <summary>
        /// Completion callback passed to BeginGenerate. It may run off the UI thread, which is why
        /// the tree refresh below is marshaled. The order is: stop progress, log the result, report
        /// the failure or refresh the tree, clean up the generator, then reset the command.
        /// </summary>
        private void GenerateDatasheetActionCompletedCallback(CyErr status, string outputFilePath)
        {
            BuildProgressMonitor.Stop();

            CyApp.Current.LogMgr.Finished(CyLogAction.DataSheetGeneration, status.IsOk);

            if (status.IsNotOk)
            {
                // The output path is passed as both file arguments of the failure message.
                prj.FailedToWriteFile(CyApp.CurrentMsgMgr, outputFilePath, outputFilePath, status.Message);
            }
            else
            {
                if (CyApp.Current.InvokeRequired)
                {
                    CyApp.Current.BeginInvoke(new MethodInvoker(() => { UpdateDatasheetNodeinDatasheetsTab(); }));
                }
                else
                {
                    UpdateDatasheetNodeinDatasheetsTab();
                }
            }

            // Cleanup must happen before SetToGenerateMode, because that call nulls m_dsGen and
            // cleanup would then be skipped.
            if (m_dsGen != null)
            {
                m_dsGen.CleanupAfterGeneration();
            }

            SetToGenerateMode();
        }

        /// <summary>
        /// Switches the explorer to the datasheet view and selects the current project's child node
        /// whose text matches the datasheet node resource name.
        /// </summary>
        private void UpdateDatasheetNodeinDatasheetsTab()
        {
            // The view is refreshed first so that a newly written datasheet node is already in the
            // tree when it is searched.
            ExplorerWindow.PerformUpdateViewNow();

            ExplorerWindow.SelectedWrkspcViewMode = CyWrkspcViewMode.Datasheet;

            CyPrjMgmtProject project = CurrentWrkspc.CurrentProject;

            CyPrjMgmtTreeView tree = ExplorerWindow.GetTree(CyWrkspcViewMode.Datasheet);

            CyTreeNode datasheetNode = null;
            string datasheetNodeName = CyPrjMgmtResource.ProjectDatasheetExplorerTreeViewNodeName;
            CyTreeNode projectNode = tree.Find(project);

            if (projectNode != null)
            {
                foreach (CyTreeNode fileName in projectNode.Nodes)
                {
                    if (datasheetNodeName.Equals(fileName.Text))
                    {
                        datasheetNode = fileName;
                        break;
                    }
                }
            }

            // If the project node or datasheet node is not found, this sets the selection to null
            // and EnsureVisible is skipped.
            tree.SelectedNode = datasheetNode;

            if (tree.SelectedNode != null)
            {
                tree.SelectedNode.EnsureVisible();
            }
        }

        /// <summary>
        /// Same cleanup as the completion callback, but it always logs failure and neither shows a
        /// message nor refreshes the tree.
        /// </summary>
        private void GenerateDatasheetActionCanceledCallback()
        {
            BuildProgressMonitor.Stop();

            CyApp.Current.LogMgr.Finished(CyLogAction.DataSheetGeneration, false);

            if (m_dsGen != null)
            {
                m_dsGen.CleanupAfterGeneration();
            }

            SetToGenerateMode();
        }

        /// <summary>
        /// True from the moment GenerateProjectDatasheet creates the generator until
        /// SetToGenerateMode clears it, including while a cancel is pending.
        /// </summary>
        public bool IsGeneratingDatasheet
        {
            get
            {
                return (m_dsGen != null);
            }
        }

        /// <summary>
        /// The datasheet command doubles as its own cancel button. Only its text and image change,
        /// while the handler stays the same.
        /// </summary>
        private void SetToCancelMode()
        {
            m_genDatasheetCmd.Text = CyPrjMgmtResource.CmdTextDatasheetGenerationCancel;
            m_genDatasheetCmd.ImageIndex = DesignerFramework.pvt_GetOffset(m_cancelDatasheetImageId);
        }

        private void SetToGenerateMode()
        {
            m_genDatasheetCmd.Text = CyPrjMgmtResource.CmdTextDatasheetGeneration;
            m_genDatasheetCmd.ImageIndex = DesignerFramework.pvt_GetOffset(m_viewDatasheetImageId);
            // Clearing m_dsGen is what makes the next click start a new generation instead of
            // cancelling.
            m_dsGen = null;
        }

        /// <summary>
        /// Used when BeginGenerate returns an error or throws. It undoes the start-up work done in
        /// GenerateProjectDatasheet: logging, progress and cancel mode.
        /// </summary>
        private void CleanUpAfterDSGenFailure(ICyBuildProgressMonitor progressMonitor)
        {
            CyApp.Current.LogMgr.Finished(CyLogAction.DataSheetGeneration, false);

            progressMonitor.Stop();

            if (m_dsGen != null)
            {
                m_dsGen.CleanupAfterGeneration();
            }

            SetToGenerateMode();
        }

        /// <summary>
        /// Chooses among three paths: an out-of-date project asks whether to rebuild, a project
        /// with unsaved files asks whether to save and continue, and otherwise the datasheet is
        /// generated at once.
        /// </summary>
        private void GenerateDatasheetProjectMenuClicked(object sender, CyCommandClickedEventArgs e)
        {
            // This command assumes the current project is a PrivoNo executable. Any other project
            // type makes curExe null here.
            CyPrjMgmtProjectPrivoNoExe curExe = CurrentWrkspc.CurrentProject as CyPrjMgmtProjectPrivoNoExe;

            CyPrjMgmtDebugBuildProvider _prjBldr = new CyPrjMgmtDebugBuildProvider(curExe.Workspace, curExe);

            // Out-of-date is checked first, so an out-of-date project that also has unsaved files
            // only gets the rebuild prompt.
            if (_prjBldr.IsProjectUpToDate() == CyPrjMgmtBuildStatus.OutOfDate)
            {
                CyStsMsgDisp.CyDialogResult result = prj.RebuildNeededBeforeDatasheetGen(
                    CyApp.CurrentMsgMgr,
                    curExe.DisplayName);

                switch (result.StsMsgResponse)
                {
                    case CyAutoStsMsgResponse.YES:
                        // The build runs asynchronously, and the lambda decides what follows.
                        // Success starts generation on the UI thread, and failure shows a
                        // build-failure message.
                        _prjBldr.BuildProject(
                            (bool succeeded) =>
                            {
                                if (succeeded)
                                {
                                    CyApp currentApp = CyApp.GetCurrentApp();
                                    if (currentApp.InvokeRequired)
                                    {
                                        MethodInvoker temp = new MethodInvoker(GenerateDatasheet);
                                        // EndInvoke right after BeginInvoke blocks the build
                                        // callback's thread until GenerateDatasheet has run on the
                                        // UI thread.
                                        IAsyncResult ar = currentApp.BeginInvoke(temp, null);
                                        currentApp.EndInvoke(ar);
                                    }
                                    else
                                    {
                                        GenerateDatasheet();
                                    }
                                }
                                else
                                {
                                    prj.GenerateDatasheetFailureWithBuild(CyApp.CurrentMsgMgr);
                                }
                            }
                        );

                        break;

                    // Abort, NO and any other response return without building or generating.
                    case CyAutoStsMsgResponse.Abort:
                    case CyAutoStsMsgResponse.NO:
                    default:
                        break;
                }
            }
            else if (ContainsUnsavedFiles(curExe))
            {
                // Unlike the rebuild prompt, this result is cast straight to the response enum
                // rather than read from a dialog result object.
                CyAutoStsMsgResponse response = (CyAutoStsMsgResponse)
                    prj.UnsavedFilesBeforeDatasheetGeneration(
                        CyApp.CurrentMsgMgr,
                        curExe.DisplayName);

                switch (response)
                {
                    // save and continue
                    case CyAutoStsMsgResponse.YES:
                        // Saving and continuing follows the same build-then-generate path as the
                        // rebuild case above.
                        _prjBldr.BuildProject(
                            (bool succeeded) =>
                            {
                                if (succeeded)
                                {
                                    CyApp currentApp = CyApp.GetCurrentApp();
                                    if (currentApp.InvokeRequired)
                                    {
                                        MethodInvoker temp = new MethodInvoker(GenerateDatasheet);
                                        IAsyncResult ar = currentApp.BeginInvoke(temp, null);
                                        currentApp.EndInvoke(ar);
                                    }
                                    else
                                    {
                                        GenerateDatasheet();
                                    }
                                }
                                else
                                {
                                    prj.GenerateDatasheetFailureWithBuild(CyApp.CurrentMsgMgr);
                                }
                            }
                        );

                        break;

                    // NO is not listed, so it falls through to default and nothing is generated.
                    case CyAutoStsMsgResponse.Abort:
                    default:
                        break;

                };
            }
            else
            {
                // else continue with generation                
                GenerateDatasheet();
            }
        }

        /// <summary>
        /// Starts generation for the current project and reports an error only if the start fails.
        /// A click during a running generation cancels it and returns Ok, so no message appears.
        /// </summary>
        private void GenerateDatasheet()
        {
            CyErr errDsGen = GenerateProjectDatasheet(CurrentWrkspc.CurrentProject);
            if (errDsGen.IsNotOk)
            {
                string currProjName = CurrentWrkspc.CurrentProject.DisplayName;
                // The file name in the failure message is derived from the project's display name,
                // not from the path computed inside GenerateProjectDatasheet.
                string outputFileName = NordaVexGenGenerator.GetOutputDatasheetName(currProjName, true);
                prj.DatasheetGenerationFailed(
                    CyApp.CurrentMsgMgr,
                    outputFileName,
                    outputFileName,
                    errDsGen.Message);
            }
        }

        /// <summary>
        /// The same three-way decision as the menu handler, but without prompts. Only synchronous
        /// starts report their status. In the unsaved-files branch Ok is returned at once, and a
        /// later build failure is shown only as a message.
        /// </summary>
        public CyErr pvt_StartGenerateProjectDatasheet(CyPrjMgmtProject _proj)
        {
            CyErr status = CyErr.Ok;
            // Prior to dsgen we need to check the build state for the project. 
            // If the device firmware not build, build the project first 
            CyPrjMgmtProjectPrivoNoExe curExe = _proj as CyPrjMgmtProjectPrivoNoExe;
            CyPrjMgmtDebugBuildProvider _prjBldr = new CyPrjMgmtDebugBuildProvider(curExe.Workspace, curExe);
            if (_prjBldr.IsProjectUpToDate() == CyPrjMgmtBuildStatus.OutOfDate)
            {
                // The out-of-date case goes through BuildProjectWithCallback, with
                // BuildActionCompleteForDatasheetGen handling the end of the build.
                status = BuildProjectWithCallback(curExe,
                    new NorleNo.Common.ProjMgmt.Model.CyBuildManager.ActionCompleteDelegate<object>(
                        this.BuildActionCompleteForDatasheetGen<object>));
            }
            else if (ContainsUnsavedFiles(curExe))
            {
                _prjBldr.BuildProject(
                    (bool succeeded) =>
                    {
                        if (succeeded)
                        {
                            CyApp currentApp = CyApp.GetCurrentApp();
                            if (currentApp.InvokeRequired)
                            {
                                MethodInvoker temp = new MethodInvoker(GenerateDatasheet);
                                IAsyncResult ar = currentApp.BeginInvoke(temp, null);
                                currentApp.EndInvoke(ar);
                            }
                            else
                            {
                                GenerateDatasheet();
                            }
                        }
                        else
                        {
                            prj.GenerateDatasheetFailureWithBuild(CyApp.CurrentMsgMgr);
                        }
                    }
                );
            }
            else
            {
                status = GenerateProjectDatasheet(curExe);
            }
            return status;
        }

        /// <summary>
        /// Either cancels the running generation or starts a new one asynchronously. Ok means only
        /// that generation began or a cancel was requested, and the outcome arrives through the
        /// completed or canceled callback.
        /// </summary>
        public CyErr GenerateProjectDatasheet(CyPrjMgmtProject _proj)
        {
            CyPrjMgmtProjectPrivoNoExe privonoProj = _proj as CyPrjMgmtProjectPrivoNoExe;

            // if the current generation is in progress then cancel it
            if (m_dsGen != null)
            {
                // Acts as a toggle. A second call while m_dsGen is set requests cancellation and
                // returns immediately, leaving the rest to the cancel callback.
                m_dsGen.CancelCurrentGeneration();
                return CyErr.Ok;
            }

            // gets output file location/name
            string outputPath;
            // For a project displayed as Blinky, this combines its virtual directory with
            // "Blinky.cyfit". That combined path is what BeginGenerate receives.
            CyErr err = CyBasicPath.Combine(privonoProj.VirtualDirectoryName, privonoProj.DisplayName + ".cyfit", out outputPath);

            if (CyApp.Current.PerformanceLoggingEnabled)
            {
                CyApp.CurrentMsgMgr.WriteLine("CyProfTimer: Start Generate project datasheet");
            }
            CyApp.Current.LogMgr.Starting(CyLogAction.DataSheetGeneration);
            ICyBuildProgressMonitor progressMonitor = this.BuildProgressMonitor;
            // The progress monitor is started with three phases, read, generate and save, and a
            // message naming the project.
            progressMonitor.Start(new CyBuildPhaseData[]
            {
                NordaVexGenPhaseData.READ,
                NordaVexGenPhaseData.GENERATE,
                NordaVexGenPhaseData.SAVE,
            },
            string.Format(
                 CyPrjMgmtResource.ProjectDatasheetGenerationProgressMsg,
                 privonoProj.DisplayName));

            // determine format
            NordaVexDocRendererFactory.RenderType type = NordaVexDocRendererFactory.RenderType.PDF;
            // Scans the command line for DatasheetFormatFlag, matched case-insensitively. The
            // argument after it picks the format, and the break means only the first flag counts.
            // If the flag is the last argument, the loop ends and PDF stays.
            bool fFormatSpecified = false;
            foreach (string cmdLine in CyApp.GetCurrentApp().CommandLineArgs)
            {
                if (fFormatSpecified)
                {
                    NordaVexDocRendererFactory.RenderType typeTemp =
                        NordaVexDocRendererFactory.FileExtensionToRenderType(cmdLine);
                    // A value that does not map to a render type is reported, and PDF is kept.
                    if (typeTemp != NordaVexDocRendererFactory.RenderType.UNKNOWN)
                    {
                        type = typeTemp;
                    }
                    else
                    {
                        prj.InvalidDatasheetFormat(CyApp.CurrentMsgMgr, cmdLine);
                    }
                    break;
                }
                else
                {
                    if (String.Compare(cmdLine, DatasheetFormatFlag, true) == 0)
                    {
                        fFormatSpecified = true;
                    }
                }
            }

            // m_dsGen is set before cancel mode and BeginGenerate, so IsGeneratingDatasheet and
            // the toggle above see generation as active from here on.
            m_dsGen = new NordaVexGenGenerator(privonoProj, progressMonitor, type);
            // The generator gets the image providers for schematics and pin layouts that are held
            // by this manager.
            m_dsGen.SchematicImageProvider = m_schematicImageProvider;
            m_dsGen.PinLayoutImageProvider = m_pinImageProvider;

            // Set UI to cancel the datasheet generation
            SetToCancelMode();

            // generate
            try
            {
                // The callbacks are wrapped in delegates so that the generator can report
                // completion or cancellation later.
                GenerateCompletedDelegate generateCompletedDelegate =
                        new GenerateCompletedDelegate(GenerateDatasheetActionCompletedCallback);
                GenerateCanceledDelegate generateCanceledDelegate =
                        new GenerateCanceledDelegate(GenerateDatasheetActionCanceledCallback);
                err = m_dsGen.BeginGenerate(generateCompletedDelegate, generateCanceledDelegate, type, outputPath);
            }
            catch (Exception e)
            {
                // A thrown exception becomes an error carrying its message, and the full exception
                // text goes to the message output.
                err = new CyErr(e.Message);
                CyApp.CurrentMsgMgr.WriteLine(e.ToString());
            }

            // A failed start is unwound here: progress stops, failure is logged, the generator is
            // cleaned up and m_dsGen is cleared so the command returns to generate mode.
            if (err.IsNotOk)
            {
                CleanUpAfterDSGenFailure(progressMonitor);

                return err;
            }

            return CyErr.Ok;
        }
        #endregion

        #region Project builds, cleans, and rebuilds
        private void BuildCurrentProject(object sender, CyCommandClickedEventArgs e)
        {
            // The selection-based fallback is used only when there is no current project.
            // Otherwise the current project is built, cleaned or rebuilt.
            CyPrjMgmtProject proj = GetProject(CurrentWrkspc.CurrentProject == null);
            if (proj != null)
            {
                BuildProject(proj);
            }
        }

        private void CleanCurrentProject(object sender, CyCommandClickedEventArgs e)
        {
            CyPrjMgmtProject proj = GetProject(CurrentWrkspc.CurrentProject == null);
            if (proj != null)
            {
                CleanProject(proj);
            }
        }

        private void RebuildCurrentProject(object sender, CyCommandClickedEventArgs e)
        {
            CyPrjMgmtProject proj = GetProject(CurrentWrkspc.CurrentProject == null);
            if (proj != null)
            {
                RebuildProject(proj);
            }
        }

        /// <summary>
        /// Context handlers always prefer the explorer's selected project, falling back to the
        /// workspace's first project.
        /// </summary>
        private void BuildContextProject(object sender, CyCommandClickedEventArgs e)
        {
            CyPrjMgmtProject proj = GetProject(true);
            if (proj != null)
            {
                BuildProject(proj);
            }
        }

        private void CleanContextProject(object sender, CyCommandClickedEventArgs e)
        {
            CyPrjMgmtProject proj = GetProject(true);
            if (proj != null)
            {
                CleanProject(proj);
            }
        }

        private void RebuildContextProject(object sender, CyCommandClickedEventArgs e)
        {
            CyPrjMgmtProject proj = GetProject(true);
            if (proj != null)
            {
                RebuildProject(proj);
            }
        }

        private void CompileFileClicked(object sender, CyCommandClickedEventArgs e)
        {
            // The explorer selection is used when the explorer has focus. Otherwise the active
            // document is used, and file stays null if the selection is not a file or no document
            // is open.
            CyPrjMgmtFile file = null;
            if (this.ExplorerWindow.ContainsFocus)
            {
                // check on explorer window
                file = ExplorerWindow.SelectedItem as CyPrjMgmtFile;
            }
            else
            {
                // check in doc mgr
                ICyDocument doc = DesignerFramework.SelectedDocument;
                if (doc != null)
                {
                    // The document is saved before lookup and compile, so that the compile sees
                    // the editor's current contents.
                    doc.Save();

                    // The document's canonical name is converted to an absolute path and looked up
                    // as a project file in the current workspace.
                    file = CurrentWrkspc.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(doc.CanonicalName).Value, false);
                }
            }

            // compile file
            CompileFile(file);
        }

        #endregion

        #region Project Customizer builds, cleans, and rebuilds

        /// <summary>
        /// Builds the customizers of the selected item's project and of its dependencies. Nothing
        /// happens without a selection that belongs to a project.
        /// </summary>
        private void BuildPrjCustomizerHandler(object sender, CyCommandClickedEventArgs e)
        {
            CyPrjMgmtItem item = ExplorerWindow.SelectedItem;

            if (item == null || item.Project == null)
            {
                return;
            }

            // Proceeds only if saving the customizer-related files succeeds.
            if (SaveCustomizerBuildRelatedFiles(item.Project))
            {
                ICyComponentManager compMgr = item.Project as ICyComponentManager;
                if (compMgr != null)
                {
                    // Permission is asked for the selected project here, and again for each
                    // dependency with a customizer while items are gathered.
                    if (compMgr.AskUserForPermissionToLoadCustomizer())
                    {
                        ClearNotices();
                        List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> setBuildItems;
                        // On a dependency error, the error is reported and the items collected
                        // before the failure are built.
                        CyErr errGather = GetComponentCustomizerBuildItems(compMgr, out setBuildItems);
                        // On a gather error, the message is written and the items collected before
                        // the failure are still built.
                        if (errGather.IsNotOk)
                        {
                            CyApp.CurrentMsgMgr.WriteLine(errGather.Message);
                        }
                        // The collected items are built, with BuildActionComplete as the
                        // completion callback and null state.
                        BuildMgr.Build<object>(setBuildItems, this.BuildActionComplete<object>, null);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers customizer items for every project in the workspace into one list and starts a
        /// single build. Nothing here removes duplicates, so a customizer shared by two projects is
        /// added once for each.
        /// </summary>
        private void BuildWrkspcCustomizerHandler(object sender, CyCommandClickedEventArgs e)
        {
            if (SaveCustomizerBuildRelatedFiles(CurrentWrkspc))
            {
                ClearNotices();
                List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> allProjectBuildPairs = new List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>>();

                foreach (CyPrjMgmtProject proj in CurrentWrkspc.AllProjects)
                {
                    ICyComponentManager compMgr = proj as ICyComponentManager;

                    // The user is asked per project, and a project whose customizer is declined
                    // adds nothing. Its dependencies are still reachable through other projects.
                    if (compMgr != null && compMgr.AskUserForPermissionToLoadCustomizer())
                    {
                        List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> setBuildItems;
                        CyErr errGather = GetComponentCustomizerBuildItems(compMgr, out setBuildItems);
                        if (errGather.IsNotOk)
                        {
                            // A gather error is reported, and that project's partial items are
                            // still appended.
                            CyApp.CurrentMsgMgr.WriteLine(errGather.Message);
                        }
                        foreach (CyPair<ICyBuildable, IEnumerable<CyBuildContext>> pair in setBuildItems)
                        {
                            allProjectBuildPairs.Add(pair);
                        }
                    }
                }

                BuildMgr.Build<object>(allProjectBuildPairs, this.BuildActionComplete<object>, null);
            }
        }

        /// <summary>
        /// Same gathering as BuildPrjCustomizerHandler, but completion first goes through
        /// PreBuildCustomizerDone with the selected project.
        /// </summary>
        private void BuildAttachCustomizerHandler(object sender, CyCommandClickedEventArgs e)
        {
            {
                CyPrjMgmtItem selectedItem = ExplorerWindow.SelectedItem;

                if (selectedItem == null || selectedItem.Project == null)
                {
                    return;
                }

                // Send open files to their corresponding file handlers, which may apply changes to the files.
                if (SaveCustomizerBuildRelatedFiles(selectedItem.Project))
                {
                    ICyComponentManager compMgr = selectedItem.Project as ICyComponentManager;
                    if (compMgr != null && compMgr.AskUserForPermissionToLoadCustomizer())
                    {
                        ClearNotices();
                        List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> setBuildItems;
                        CyErr errGather = GetComponentCustomizerBuildItems(compMgr, out setBuildItems);
                        if (errGather.IsNotOk)
                        {
                            CyApp.CurrentMsgMgr.WriteLine(errGather.Message);
                        }
                        // The wrapper carries BuildActionComplete and a null state. The build
                        // passes it back to the lambda below as its argument.
                        BuildDoneCallbackWrapper<object> callback = new BuildDoneCallbackWrapper<object>(
                            new NorleNo.Common.ProjMgmt.Model.CyBuildManager.ActionCompleteDelegate<object>(this.BuildActionComplete<object>),
                            null);
                        BuildMgr.Build<BuildDoneCallbackWrapper<object>>(
                            setBuildItems,
                            (CyBuildStatus status, BuildDoneCallbackWrapper<object> t) =>
                            {
                                // The lambda captures selectedItem, so the project passed on is
                                // the one selected when the command was clicked, even if the
                                // selection changes during the build.
                                this.PreBuildCustomizerDone<object>(selectedItem.Project, status, t);
                            },
                            callback);
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
