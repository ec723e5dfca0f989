/*
 * Runs build, rebuild, clean and generate-application actions for a collection of buildable items
 * on a background thread and reports one combined status through the caller's callback. The four
 * public entry points all go through BeginBuild, which refuses to start while IsBusy is set and
 * otherwise hands the items to a BuildExecutor. Its ExecuteBuild checks the expiration data,
 * builds each item in turn, then invokes the callback and clears IsBusy. For each item the
 * executor sets a fresh build-ID environment variable, mirrors status output into a log file, asks
 * the item for its steps and phases, and runs them against a progress monitor. ManageProcess is a
 * static helper that streams a spawned process's output into the status writer while polling the
 * shared Aborting flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.Diagnostics;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyBuildManager : ICyBuildManager
    {
        /// <summary>
        /// Receives the final status and the caller's tag, which is passed through unchanged from
        /// the entry point.
        /// </summary>
        public delegate void ActionCompleteDelegate<T>(CyBuildStatus buildStatus, T tag);
        /// <summary>
        /// Returns the line to display and fills locs with any document locations found in it.
        /// </summary>
        internal delegate string CyLineParser(string line, out List<CyDocLoc> locs);
        /// <summary>
        /// Returning true drops the line: ManageProcess writes only lines for which the filter
        /// returns false.
        /// </summary>
        internal delegate bool CyLineFilter(string line);

        /// <summary>
        /// SetupEnvironment fills this process-wide variable with a new GUID for each item, and
        /// RestoreEnvironment removes it, so processes spawned during one item's steps see that
        /// item's ID.
        /// </summary>
        public const string ENV_BUILD_ID = "CY_PC_BUILD_ID";

        public CyBuildManager()
        {
        }

        /// <summary>
        /// BeginBuild sets this on the caller's thread, and the executor's finally block clears it
        /// on the build thread.
        /// </summary>
        public bool IsBusy { get; set; }

        /// <summary>
        /// Set by Abort and polled by ManageProcess and BuildOneItem; it goes back to false only
        /// when BeginBuild starts a new build.
        /// </summary>
        public bool Aborting { get; private set; }

        /// <summary>
        /// These four wrappers only choose the action. Each returns an error without starting
        /// anything while another build is running.
        /// </summary>
        public CyErr GenerateAPI<T>(ICollection<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> buildItems,ActionCompleteDelegate<T> callback, T tag)
        {
            return BeginBuild(CyBuildAction.GENERATE_API, buildItems, callback, tag);
        }

        public CyErr Build<T>(ICollection<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> buildItems, ActionCompleteDelegate<T> callback, T tag)
        {
            return BeginBuild(CyBuildAction.BUILD, buildItems, callback, tag);
        }

        public CyErr Rebuild<T>(ICollection<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> buildItems, ActionCompleteDelegate<T> callback, T tag)
        {
            return BeginBuild(CyBuildAction.REBUILD, buildItems, callback, tag);
        }

        public CyErr Clean<T>(ICollection<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> buildItems, ActionCompleteDelegate<T> callback, T tag)
        {
            return BeginBuild(CyBuildAction.CLEAN, buildItems, callback, tag);
        }

        /// <summary>
        /// Only raises the flag. Cancellation takes effect when running code next polls it, so a
        /// step that never polls runs to completion first.
        /// </summary>
        public void Abort()
        {
            Aborting = true;
        }

        /// <summary>
        /// The result is Canceled if an abort killed the process, or Failed on a nonzero exit code
        /// or an exception. It is also Failed whenever the application's build notice set holds any
        /// error notice, and Succeeded otherwise.
        /// </summary>
        internal static CyBuildStatus ManageProcess(CySpawner process, CyPrjMgmtProject proj, CyLineFilter filter, CyLineParser parser)
        {
            CyBuildStatus buildStatus = CyBuildStatus.Succeeded;//assume it's a success for now.
            // Being static, the method reaches the shared manager through the application plugin
            // to read its Aborting flag.
            CyBuildManager buildMgr = CyPrjMgr.GetAppPlugin().BuildMgr;

            // Lines from both streams pass through here. The null check skips the null Data that
            // arrives when a stream closes.
            Action<string> outputMethod = delegate(string line)
                {
                    if (line != null)
                    {
                        if (!filter(line))
                        {
                            string modifiedLine;
                            List<CyDocLoc> locs;

                            // Lines recognized as status notices bypass the parser, so they are
                            // written unchanged and carry no locations.
                            if (parser != null && !CyStsMsgNoticeDeserializer.IsNotice(line))
                            {
                                modifiedLine = parser(line, out locs);
                            }
                            else //No Parsing for notices.
                            {
                                modifiedLine = line;
                                locs = new List<CyDocLoc>();
                            }

                            //do not specify an error code here, none of these tools will generate
                            //a reportable to HQ source location, the linker error will be more precise when that situation occurs as it
                            //usually does.
                            CyPrjMgr.BuildStsMsgWriter.WriteLine(modifiedLine, proj, locs);
                        }
                    }
                };

            try
            {
                // One handler serves stderr and stdout, so lines from both are written interleaved
                // in arrival order.
                DataReceivedEventHandler cleanOutputDataReceived = delegate(object obj, DataReceivedEventArgs args)
                {
                    outputMethod(args.Data);
                };

                process.ErrorDataReceived += cleanOutputDataReceived;
                process.OutputDataReceived += cleanOutputDataReceived;
                process.BeginErrorReadLine();
                process.BeginOutputReadLine();

                // The loop waits in 10 ms slices so an abort is noticed quickly. Because status
                // becomes Canceled after the first kill, Kill is not called again while the
                // process winds down.
                while(!process.HasExited)
                {
                    // To avoid deadlocks, use an asynchronous read operation on at least one of the streams. 
                    //don't let the process deadlock before waiting for exit... they can't hurt us in a pc build process in a build thread.
                    if (buildMgr.Aborting && buildStatus != CyBuildStatus.Canceled)
                    {
                        // Kill the process
                        process.Kill();
                        //note that we're doing this, so we don't keep killing it constantly while we exit.
                        buildStatus = CyBuildStatus.Canceled;
                    }
                    else
                    {
                        process.WaitOnProcess(10);  //do a short wait, and then recheck the state of the abort button
                    }
                }

                //make sure it really exits...
                process.WaitOnProcess();

                // A nonzero exit is reported as Failed only if the process was not canceled, so a
                // killed process is reported as Canceled rather than Failed.
                if (process.ExitCode != 0 && buildStatus != CyBuildStatus.Canceled)
                {
                    buildStatus = CyBuildStatus.Failed;
                }
            }
            catch (Exception e)
            {
                // Any exception in the block above is reported as a failure to launch, together
                // with the command text and the exception message.
                string msg = string.Format(CyPrjMgmtResource.FailedToLaunchProcess, process.CommandToExecute, e.Message);
                CyPrjMgr.BuildStsMsgWriter.WriteLine(msg);
                buildStatus = CyBuildStatus.Failed;
            }

            CyPrjMgr appPlugin = CyPrjMgr.GetAppPlugin();
            // Error notices override the computed status. For example, a tool that exits with 0
            // but produced an error notice still yields Failed, and this also overrides Canceled.
            if (appPlugin.BuildNoticeSet.CountType(CyStsMsgType.ERROR) > 0)
            {
                return CyBuildStatus.Failed;
            }
            else
            {
                return buildStatus;
            }
        }

        /// <summary>
        /// Returns Ok as soon as the thread starts. The build's outcome arrives later through the
        /// callback, which runs on the build thread rather than the caller's thread.
        /// </summary>
        private CyErr BeginBuild<T>(CyBuildAction action, ICollection<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> toBuild, ActionCompleteDelegate<T> callback, T tag)
        {
            CyErr err = CyErr.Ok;
            if (IsBusy)
            {
                // GetActionString names the refused action, giving a message such as "Cannot
                // Rebuild at this time...".
                err = new CyErr("Cannot {0} at this time, another action is already running.",
                    new object[] { GetActionString(action) });
            }
            else
            {
                IsBusy = true;
                // Clears any earlier abort so that the new build is not canceled immediately.
                Aborting = false;
            }

            if (err.IsOk)
            {
                // Captures tag so the generic callback fits the executor's non-generic delegate.
                BuildExecutor.BuildCompleteDelegate completeMethod = delegate(CyBuildStatus status)
                    {
                        callback(status, tag);
                    };

                BuildExecutor worker = new BuildExecutor(action, toBuild, completeMethod, this);
                Thread t = CyBasic.CreateThreadWithInvariantCulture(new ThreadStart(worker.ExecuteBuild));
                t.Name = "Build Thread";
                // As a background thread, it does not keep the process alive when the application
                // exits.
                t.IsBackground = true;
                t.Start();
            }

            return err;
        }

        /// <summary>
        /// Used only for the busy message. An unknown action yields an empty string.
        /// </summary>
        private string GetActionString(CyBuildAction buildAction)
        {
            switch (buildAction)
            {
                case CyBuildAction.GENERATE_API:
                    return "Generate Application";
                case CyBuildAction.BUILD:
                    return "Build";
                case CyBuildAction.REBUILD:
                    return "Rebuild";
                case CyBuildAction.CLEAN:
                    return "Clean";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Holds one build request and runs it on the build thread. m_numberOfItemsBuilt counts the
        /// items started so far and numbers them in the progress title.
        /// </summary>
        private class BuildExecutor
        {
            public delegate void BuildCompleteDelegate(CyBuildStatus buildStatus);

            private ICyBuildManager BuildManager;

            public readonly CyBuildAction BuildAction;
            public readonly ICollection<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> BuildItems;
            public readonly BuildCompleteDelegate Callback;

            private int m_numberOfItemsBuilt;

            public BuildExecutor(CyBuildAction action, ICollection<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> items, BuildCompleteDelegate callback, ICyBuildManager buildManager)
            {
                BuildAction = action;
                BuildItems = items;
                Callback = callback;
                BuildManager = buildManager;

                m_numberOfItemsBuilt = 0;
            }

            /// <summary>
            /// Status stays Skipped when the build is expired, and IsBuildExpired has already
            /// posted the notices. The finally block ensures the callback runs and IsBusy clears
            /// even after an exception. Because the callback runs before IsBusy is cleared, a
            /// callback that starts a new build is refused.
            /// </summary>
            public void ExecuteBuild()
            {
                CyBuildStatus buildStatus = CyBuildStatus.Skipped;
                try
                {
                    CyPrjMgr.ClearBuildOutput();
                    CyPrjMgr.GiveBuildOutputWindowFocus();
                    CyPrjMgr.BuildStsMsgWriter.StartOutputWindowAutoScroll();

                    //The only check we are going to make is if the  build we're about to run is expired..
                    if (!IsBuildExpired())   //if it's not expired, have at it..
                    {
                        buildStatus = BuildAll();
                    }
                }
                catch (Exception e)
                {
                    // Any exception ends the whole run as Failed and is recorded as a build error
                    // notice with its message.
                    prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, null, this, new CyDocLoc[] { }, e.Message);
                    buildStatus = CyBuildStatus.Failed;
                }
                finally
                {
                    if(Callback != null)
                    {
                        Callback(buildStatus);
                    }
                    BuildManager.IsBusy = false;
                }
            }

            /// <summary>
            /// This is where we find out if a build has expired...
            /// If we find out if an item is expired, we immediatly error out the build...
            /// No parsing should take place if this tests that the build should expire, it will auto fail..
            /// </summary>
            /// <returns></returns>
            private bool IsBuildExpired()
            {
                // Returns true to block the build. A decoding failure is written out and treated
                // as expired. A never-expiring build returns false with no notice. Otherwise an
                // expired or days-remaining notice is posted, and the result equals IsExpired.
                bool isExpires = false;
                CyRsltOrErr<CyExpirationDecoder> decRslt = GetExpirationData();

                CyExpirationDecoder expirationDecoder = null;
                if (decRslt.IsOk)
                {
                    expirationDecoder = decRslt.Value;
                    if (!expirationDecoder.NeverExpires)
                    {
                        CyPrjMgr appMgr = CyPrjMgr.GetAppPlugin();
                        if (expirationDecoder.IsExpired)
                        {
                            prj.ExpiredBuild(appMgr.NoticeSet, null, this, new List<CyDocLoc>());
                        }
                        else
                        {
                            prj.ExpiringBuild(appMgr.NoticeSet, null, this, new List<CyDocLoc>(), expirationDecoder.DaysUntilExpiration);
                        }

                        isExpires = expirationDecoder.IsExpired;
                    }
                }
                else
                {
                    CyErr err = decRslt.Error;
                    string errString = CyPrjMgmtResource.GenericErrorText + ": " + err.Message;

                    prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, null, this, new CyDocLoc[] { }, errString);
                    CyPrjMgr.BuildStsMsgWriter.WriteLine(errString);
                    isExpires = true;   //if we fail, we fail to determine if we are expirted, so expire..
                }
                return isExpires;
            }

            private CyBuildStatus BuildAll()
            {
                // Skipped is the result for an empty collection. For example, items returning
                // Skipped, Succeeded, Failed move the status Skipped, then Succeeded, then Failed.
                // Succeeded followed by Skipped stays Succeeded through the else branch, and once
                // the status is Failed, later items cannot change it back.
                CyBuildStatus buildStatus = CyBuildStatus.Skipped;
                foreach (CyPair<ICyBuildable, IEnumerable<CyBuildContext>> pair in BuildItems)
                {
                    ICyBuildable buildItem = pair.First;
                    IEnumerable<CyBuildContext> contexts = pair.Second;

                    CyBuildStatus itemBuildStatus = BuildOneItem(buildItem, contexts);

                    // A canceled item stops the loop, so the remaining items are never built.
                    if (itemBuildStatus == CyBuildStatus.Canceled)
                    {
                        buildStatus = CyBuildStatus.Canceled;
                        break;
                    }
                    else if (buildStatus == CyBuildStatus.Failed || itemBuildStatus == CyBuildStatus.Failed || itemBuildStatus == CyBuildStatus.Invalid)
                    {
                        buildStatus = CyBuildStatus.Failed;
                    }
                    else if (buildStatus == CyBuildStatus.Skipped && itemBuildStatus == CyBuildStatus.Skipped)
                    {
                        buildStatus = CyBuildStatus.Skipped;
                    }
                    else
                    {
                        buildStatus = CyBuildStatus.Succeeded;
                    }
                }
                return buildStatus;
            }

            private CyBuildStatus BuildOneItem(ICyBuildable buildItem, IEnumerable<CyBuildContext> contexts)
            {
                // An unknown action maps to the INVALID log action.
                CyLogAction logAction = GetLogAction();
                CyBuildStatus buildStatus = CyBuildStatus.Skipped;
                // Disposal happens after the finally block below, so the log display is
                // unregistered before its writers close.
                using (StreamWriter logFileWriter = CreateBuildLog(buildItem))
                using (CyTextWriterHelper logWriter = new CyTextWriterHelper(logFileWriter))
                using (CyStsMsgDispLogFile logFileDisp = new CyStsMsgDispLogFile(logWriter))
                {
                    // While registered, every status line is also written to this item's log file.
                    CyPrjMgr.BuildStsMsgWriter.AddUnattenedDisplay(logFileDisp);
                    ICyBuildProgressMonitor monitor = null;
                    try
                    {
                        SetupEnvironment();
                        CyApp.Current.LogMgr.Starting(logAction);
                        PrintStartMessage(BuildAction, contexts, buildItem.Name);

                        ICollection<CyBuildStep> steps;
                        ICollection<CyBuildPhaseData> phases;
                        // If setup fails, no monitor is started and the item is Failed.
                        if (GetBuildSteps(buildItem, contexts, out steps, out phases))
                        {
                            //lets get the monitor from the project world
                            CyPrjMgr appPlugin = CyPrjMgr.GetAppPlugin();
                            monitor = appPlugin.BuildProgressMonitor;

                            //If the user has a build progress editor open, then use that one otherwise, create one for our logging
                            if (monitor == null)
                            {
                                monitor = CyPrjMgr.BuildStsMsgWriter.CreateLogBuildMonitor();
                            }

                            // The counter is incremented before formatting. For example, the
                            // second of three items passes 2 and 3, and the title is used only
                            // when there is more than one item.
                            string wsName = string.Format(CyPrjMgmtResource.WkspBuildProgress, ++m_numberOfItemsBuilt, BuildItems.Count);
                            string name = (BuildItems.Count > 1) ? wsName : string.Empty;

                            List<CyBuildPhaseData> phaseList = new List<CyBuildPhaseData>(phases);

                            monitor.Start(phaseList.ToArray(), name);

                            // Steps run in order, and each step's status replaces the previous
                            // one. The loop stops at the first status other than Succeeded or
                            // Skipped, such as Failed or Canceled.
                            foreach (CyBuildStep step in steps)
                            {
                                buildStatus = step.Function(monitor);
                                CyApp.Current.LogMgr.Latching(logAction, step.Name + " Complete");
                                //if the user canceled it while it wasn't back yet...
                                if (BuildManager.Aborting)
                                {
                                    buildStatus = CyBuildStatus.Canceled;
                                }
                                else if (buildStatus == CyBuildStatus.Invalid)
                                {
                                    buildStatus = CyBuildStatus.Failed;
                                }

                                if(buildStatus != CyBuildStatus.Succeeded && buildStatus != CyBuildStatus.Skipped)
                                {
                                    break;  //quit if we failed...
                                }
                            }

                            monitor.Stop();
                            //only finish the build when it was successful or if it was skipped. Otherwise just leave
                            //the build as is so we we can continue where we left off.
                            buildItem.FinishBuild((buildStatus == CyBuildStatus.Succeeded || buildStatus == CyBuildStatus.Skipped));
                        }
                        else
                        {
                            buildStatus = CyBuildStatus.Failed;
                        }

                        PrintFinishedMessage(buildStatus);
                        CyApp.Current.LogMgr.Finished(logAction);
                    }
                    finally
                    {
                        // Runs even if a step throws, so later items neither log into this file
                        // nor inherit this item's build ID.
                        CyPrjMgr.BuildStsMsgWriter.RemoveUnattendedDisplay(logFileDisp);
                        RestoreEnvironment();

                        if (monitor != null)
                        {
                            monitor.Stop();
                        }
                    }
                }

                //if the user canceled it while it wasn't back yet...
                if (BuildManager.Aborting)
                {
                    // Rechecked after cleanup because an abort may arrive during setup or the last
                    // step. This also turns a setup failure into Canceled when an abort was
                    // requested.
                    buildStatus = CyBuildStatus.Canceled;
                }
                else if (buildStatus == CyBuildStatus.Invalid)
                {
                    buildStatus = CyBuildStatus.Failed;
                }
                return buildStatus;
            }

            private static void RestoreEnvironment()
            {
                // Passing null removes the variable from the process environment.
                Environment.SetEnvironmentVariable(ENV_BUILD_ID, null);
            }

            private static void SetupEnvironment()
            {
                Guid guid = Guid.NewGuid();
                Environment.SetEnvironmentVariable(ENV_BUILD_ID, guid.ToString());
            }

            /// <summary>
            /// Returns false after reporting the setup error. The out collections are whatever
            /// SetupBuild assigned.
            /// </summary>
            private bool GetBuildSteps(ICyBuildable buildItem, IEnumerable<CyBuildContext> contexts, out ICollection<CyBuildStep> buildSteps, out ICollection<CyBuildPhaseData> buildPhases)
            {
                CyErr err = buildItem.SetupBuild(BuildAction, contexts, out buildSteps, out buildPhases);
                if (err.IsNotOk)
                {
                    string errString = CyPrjMgmtResource.GenericErrorText + ": " + err.Message;

                    prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, null, this, new CyDocLoc[] { }, errString);
                    CyPrjMgr.BuildStsMsgWriter.WriteLine(errString);
                }
                return err.IsOk;
            }

            /// <summary>
            /// Creates the log folder if it is missing. The StreamWriter path constructor
            /// overwrites any existing log from an earlier run of the same action.
            /// </summary>
            private StreamWriter CreateBuildLog(ICyBuildable buildItem)
            {
                string logFileName = buildItem.GetBuildLogFileName(BuildAction);

                string logsDirectory = Path.GetDirectoryName(logFileName);
                if (!Directory.Exists(logsDirectory))
                {
                    Directory.CreateDirectory(logsDirectory);
                }
                return new StreamWriter(logFileName);
            }

            private CyLogAction GetLogAction()
            {
                switch (BuildAction)
                {
                    case CyBuildAction.GENERATE_API:
                        return CyLogAction.GenerateApi;
                    case CyBuildAction.BUILD:
                        return CyLogAction.Build;
                    case CyBuildAction.REBUILD:
                        return CyLogAction.Rebuild;
                    case CyBuildAction.CLEAN:
                        return CyLogAction.Clean;
                    default:
                        return CyLogAction.INVALID;
                }
            }

            /// <summary>
            /// Passing in a null, or empty file path will cause the default directory and file to be chosen.
            /// </summary>
            /// <param name="buildInfoFilePath"></param>
            /// <returns></returns>
            private CyRsltOrErr<CyExpirationDecoder> GetExpirationData(string buildInfoFilePath = null)
            {
                CySysPath buildInfoFile;
                if (string.IsNullOrEmpty(buildInfoFilePath))
                {
                    string mainFile = CyApp.GetCurrentApp().InstallLocation;
                    CyRsltOrErr<CySysPath> mainPath = CySysPath.Convert(mainFile);
                    if (mainPath.IsNotOk)
                    {
                        return new CyRsltOrErr<CyExpirationDecoder>(mainPath.Error);
                    }

                    //append the build info file in the bin folder to the install dir
                    CyRsltOrErr<CySysPath> buildInfoPath = mainPath.Value.Append("bin\\build_info.txt");
                    if (buildInfoPath.IsNotOk)
                    {
                        return new CyRsltOrErr<CyExpirationDecoder>(buildInfoPath.Error);
                    }
                    buildInfoFile = buildInfoPath.Value;
                }
                else
                {
                    //otherwise, lets use the given file path for our data.
                    CyRsltOrErr<CySysPath> chosenPath = CySysPath.Convert(buildInfoFilePath);
                    if (chosenPath.IsNotOk)
                    {
                        return new CyRsltOrErr<CyExpirationDecoder>(chosenPath.Error);
                    }
                    buildInfoFile = chosenPath.Value;                    
                }


                CyPrjMgr appMgr;
                if (!buildInfoFile.FileExists)   //we don't know if this build has expired...
                {
                    appMgr = CyPrjMgr.GetAppPlugin();
                    CyStsMsg msg = prj.ExpiredBuild(appMgr.NoticeSet, null, this, new List<CyDocLoc>());
                    return new CyRsltOrErr<CyExpirationDecoder>(new CyErr(msg.MsgSummary));
                }

                // Finds the executing assembly's file from its CodeBase URI, unescaping characters
                // such as %20. That file and the build info file are then passed to the decoder.
                string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                path = System.IO.Path.GetFullPath(path);
                CyRsltOrErr<CySysPath> exePath = CySysPath.Convert(path);
                if (exePath.IsNotOk)
                {
                    return new CyRsltOrErr<CyExpirationDecoder>(exePath.Error);
                }

                CySysPath exeFile = exePath.Value;

                return CyExpirationDecoder.GetDecodedData(exeFile, buildInfoFile);
            }

            #region Writing start and finish messages

            /// <summary>
            /// Generate Application shares the build message. The format arguments are, in order,
            /// the current time, the target, the toolchain name and the configuration.
            /// </summary>
            private void PrintStartMessage(CyBuildAction buildAction, IEnumerable<CyBuildContext> contexts, string target)
            {
                string startedString = string.Empty;
                switch (buildAction)
                {
                    case CyBuildAction.GENERATE_API:
                        startedString = CyPrjMgmtResource.BuildStartedMessage;
                        break;
                    case CyBuildAction.BUILD:
                        startedString = CyPrjMgmtResource.BuildStartedMessage;
                        break;
                    case CyBuildAction.REBUILD:
                        startedString = CyPrjMgmtResource.RebuildStartedMessage;
                        break;
                    case CyBuildAction.CLEAN:
                        startedString = CyPrjMgmtResource.CleanStartedMessage;
                        break;
                }

                if (contexts.Count() > 0)   //should always be at least one...
                {
                    // Only the first context supplies the toolchain and configuration shown.
                    Guid toolchainID = contexts.First().ToolchainID;
                    string config = contexts.First().Configuration;
                    ICyToolChain toolchain = CyToolchainMgr.GetAppPlugin().GetToolchain(toolchainID);
                    // An unknown toolchain ID shows as an empty name.
                    string toolchainDisplayName = (toolchain == null) ? string.Empty : toolchain.Name;

                    startedString = string.Format(startedString, DateTime.Now, target, toolchainDisplayName, config);
                }
                else
                {
                    startedString = string.Format(startedString, DateTime.Now, target, string.Empty, string.Empty);
                }

                CyPrjMgr.BuildStsMsgWriter.WriteLine("--------------- " + startedString + " ---------------");
            }

            /// <summary>
            /// The format arguments are the status name and the current time. An achievement is
            /// logged only for a successful Build or Rebuild.
            /// </summary>
            private void PrintFinishedMessage(CyBuildStatus buildStatus)
            {
                string doneString = string.Empty;
                switch (BuildAction)
                {
                    case CyBuildAction.GENERATE_API:
                        doneString = CyPrjMgmtResource.BuildDoneMessage;
                        break;
                    case CyBuildAction.BUILD:
                        doneString = CyPrjMgmtResource.BuildDoneMessage;
                        if (buildStatus == CyBuildStatus.Succeeded)
                        {
                            WellaTo.LogAchievement(CyAchievement.ONE_BUILD);
                        }
                        break;
                    case CyBuildAction.REBUILD:
                        doneString = CyPrjMgmtResource.RebuildDoneMessage;
                        if (buildStatus == CyBuildStatus.Succeeded)
                        {
                            WellaTo.LogAchievement(CyAchievement.ONE_BUILD);
                        }
                        break;
                    case CyBuildAction.CLEAN:
                        doneString = CyPrjMgmtResource.CleanDoneMessage;
                        break;
                }
                doneString = string.Format(doneString, buildStatus.ToString(), DateTime.Now);

                CyPrjMgr.BuildStsMsgWriter.WriteLine("--------------- " + doneString + " ---------------");
            }

            #endregion //Writing start and finish messages
        }
    }
}
