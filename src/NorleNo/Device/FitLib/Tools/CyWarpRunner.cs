/*
 * Runs the external warp.exe synthesis tool from the install directory. Options are bundled in
 * CyWarpOptions and the outcome is returned as CyWarpResults plus a CyErr. InvokeWarp wraps the
 * run in start and end bookmarks in the report file. It stops reporting during the run so that
 * RunWarp can open the same report file by name and append the tool settings. Afterwards it lists
 * temporary outputs and reads the .wde dependency file, keeping only paths under the warp
 * directory. Tool output lines are parsed, and errors are published as notices.
 */
using NorleNo.Common.Base;
using NorleNo.PrivoNo;
using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System.Diagnostics;
using System.Collections.Specialized;
using NorleNo.Device.FitLib.Models;
using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Device.FitLib.Tools
{
    /// <summary>
    /// Immutable bundle of everything one warp run needs: input file, command line, report file,
    /// project, device and message manager.
    /// </summary>
    public class CyWarpOptions
    {
        public readonly string VerilogFile;
        public readonly string Arguments;
        public readonly string WorkingDir;
        public readonly bool ClearReportFile;
        public readonly CyReportFile ReportFile;
        public readonly CyPrjMgmtProjectPrivoNoExe Project;
        public readonly ICyDcDevice Device;
        public readonly CyStsMsgMgr MessageManager;

        public CyWarpOptions(string verilogFile, string arguments, string workingDir, CyReportFile reportFile,
                             bool clearReportFile, CyPrjMgmtProjectPrivoNoExe project, ICyDcDevice device, CyStsMsgMgr msgMgr)
        {
            VerilogFile = verilogFile;
            Arguments = arguments;
            WorkingDir = workingDir;
            ReportFile = reportFile;
            ClearReportFile = clearReportFile;
            Project = project;
            this.Device = device;
            this.MessageManager = msgMgr;
        }
    }

    /// <summary>
    /// TempFiles holds file names to clean up. GeneratedDependencies holds warp-directory files the
    /// run depended on.
    /// </summary>
    public class CyWarpResults
    {
        public readonly IList<string> TempFiles;
        public readonly CyFileDeps GeneratedDependencies;

        public CyWarpResults(IList<string> tempFiles, CyFileDeps generatedDependencies) 
        {
            TempFiles = tempFiles;
            GeneratedDependencies = generatedDependencies;
        }
    }

    public static class CyWarpRunner
    {
        /// <summary>
        /// Recomputed on every access as the canonical path of "warp" under the install location.
        /// </summary>
        public static string WarpDir
        {
            get
            {
                CyApp app = CyApp.GetCurrentApp();
                CyErr err;
                string dir = app.PathUtil.CreateCanonical("warp", app.InstallLocation, out err);
                return dir;
            }
        }

        /// <summary>
        /// The dependency list is read from a file next to the Verilog input, for example design.v
        /// gives design.wde.
        /// </summary>
        const string WarpDepFileExt = ".wde";
        /// <summary>
        /// The temp file list and dependencies are returned even when the run fails, possibly only
        /// partly filled.
        /// </summary>
        public static Tuple<CyWarpResults, CyErr> InvokeWarp(CyWarpOptions options)
        {
            CyErr err;
            
            List<string> tempFiles = new List<string>();
            CyFileDeps wardDeps = new CyFileDeps(CyApp.Current.InstallLocation);
            try
            {
                CyBookmarkWriter writer = new CyBookmarkWriter(options.ReportFile.ReportFileStream);
                writer.WriteStart("Synthesis results...");

                // Yell at report file so we can call external program that needs to peek into report file
                options.ReportFile.StopReporting();

                int exitCode;
                try
                {
                    exitCode = RunWarp(options);
                }
                finally
                {
                    // Reporting restarts and the end bookmark is written in the finally block, so
                    // the report is bracketed even if RunWarp throws. The writer is rebuilt on the
                    // stream available after the restart.
                    options.ReportFile.StartReporting(true);
                    writer = new CyBookmarkWriter(options.ReportFile.ReportFileStream);
                    writer.WriteEnd();
                }

                // The first two names have no directory. The other two are derived from the input
                // path, so design.v gives design.vh and design.vhh.
                tempFiles.Add("wrp.rpt");
                tempFiles.Add("warp.rc");
                tempFiles.Add(Path.ChangeExtension(options.VerilogFile, ".vh"));
                tempFiles.Add(Path.ChangeExtension(options.VerilogFile, ".vhh"));

                string depFile = Path.ChangeExtension(options.VerilogFile, WarpDepFileExt);
                if (File.Exists(depFile))
                {
                    CyApp app = CyApp.GetCurrentApp();
                    CyPathUtil pathUtil = app.PathUtil;
                    CyErr tempErr;
                    FileStream fs = CyFile.Create(depFile, FileMode.Open, FileAccess.Read, out tempErr);

                    try
                    {
                        using (StreamReader reader = new StreamReader(fs))
                        {
                            while (!reader.EndOfStream)
                            {
                                string name = reader.ReadLine();
                                if (!String.IsNullOrEmpty(name))
                                {
                                    // StartsWith uses the default culture-sensitive comparison.
                                    // Matching paths are stored relative to the anchor with an
                                    // empty dependency list.
                                    if (name.StartsWith(WarpDir))
                                    {
                                        string persistent = pathUtil.CreatePersistent(name, wardDeps.CanonicalAnchor);
                                        wardDeps.AddDependencies(persistent, new List<string>());
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // A zero exit code means success. Any other code becomes its absolute value, so -3
                // gives error code 3, and a missing executable gives 1.
                err = (exitCode == 0) ? CyErr.Ok : new CyErr(Math.Abs(exitCode), "Warp failed");
            }
            catch (Exception e)
            {
                // Any exception in the run or reporting is reported as an internal error, with the
                // full exception text written to the message manager.
                bse.InternalError(options.MessageManager, CyApp.Current.ExecutableName, e.Message);
                options.MessageManager.WriteLine(e.ToString());
                err = new CyErr(e);
            }
            return Tuple.Create(new CyWarpResults(tempFiles, wardDeps), err);
        }

        /// <summary>
        /// Returns the process exit code, or 1 without starting anything when warp.exe is absent.
        /// In that case no settings are appended to the report.
        /// </summary>
        private static int RunWarp(CyWarpOptions options)
        {
            int exitCode;

            string warpDir = WarpDir;
            string warpBinDir = Path.Combine(warpDir, "bin");
            string warpExe = Path.Combine(warpBinDir, "warp.exe");
            string arguments = options.Arguments;

            if (!File.Exists(warpExe))
            {
                fit.MissingWarp(options.MessageManager, warpExe);
                return 1;
            }

            Process warpProc = new Process();
            warpProc.StartInfo.FileName = warpExe;
            warpProc.StartInfo.Arguments = arguments;

            if (!String.IsNullOrEmpty(options.WorkingDir))
            {
                warpProc.StartInfo.WorkingDirectory = options.WorkingDir;
            }

            StringDictionary enviromentVars = warpProc.StartInfo.EnvironmentVariables;
            // Any inherited GALDENIA_DIR is replaced so that the tool sees this install's warp
            // directory.
            if (enviromentVars.ContainsKey("GALDENIA_DIR")) //Remove it incase it's already there, then force our version into it
            {
                enviromentVars.Remove("GALDENIA_DIR");
            }
            enviromentVars.Add("GALDENIA_DIR", warpDir);

            // The bin directory is prepended to PATH so its programs are found first. If PATH is
            // unset the indexer gives null and the result is just the bin path followed by ";".
            string currPath = enviromentVars["PATH"];
            currPath = string.Format("{0};{1}", warpBinDir, currPath);
            enviromentVars["PATH"] = currPath;

            // UseShellExecute must be false for stream redirection and the custom environment to
            // take effect.
            warpProc.StartInfo.UseShellExecute = false;
            warpProc.StartInfo.RedirectStandardOutput = true;
            warpProc.StartInfo.RedirectStandardError = true;
            warpProc.StartInfo.CreateNoWindow = true;

            DataReceivedEventHandler opdr;

            using (CyStsMsgNoticeSet ss = new CyStsMsgNonRetractingNoticeSet(options.MessageManager))
            {
                // One handler serves both stdout and stderr. A null line marks the end of a
                // stream. Lines that are already serialized notices are skipped, and only parsed
                // lines of type ERROR become warp errors in the notice set.
                DataReceivedEventHandler de = (obj, args) =>
                {
                    string line = args.Data;
                    if (line != null)
                    {
                        line = line.Trim();
                        if (!CyStsMsgNoticeDeserializer.IsNotice(line))
                        {
                            var parsed = EvreRenFrontEnd.ParseFitterError(line, options.Project, options.Device);
                            if ((parsed != null) && (parsed.MsgType == CyStsMsgType.ERROR))
                            {
                                fit.WarpError(ss, parsed.PrjID, options, parsed.DocLocs, CyApp.Current.ExecutableName, parsed.Msg);
                            }
                        }
                    }
                };

                opdr = de;

                warpProc.OutputDataReceived += opdr;
                warpProc.ErrorDataReceived += opdr;

                warpProc.Start();
                warpProc.BeginOutputReadLine();
                warpProc.BeginErrorReadLine();
                // The parameterless WaitForExit also waits for the asynchronous readers to finish,
                // so every line is handled before the notices are published.
                warpProc.WaitForExit();

                exitCode = warpProc.ExitCode;
                warpProc.Close();
                ss.Publish(CyStsMsgNoticeReasons.STORED_ON_PROJECT_EXIT);
            }

            // The report file is opened again by name because the caller's instance has stopped
            // reporting. Settings are appended only when StartReporting returns 0.
            CyReportFile reportFile = new CyReportFile(options.ReportFile.FileName);
            using (reportFile)
            {
                if (reportFile.StartReporting(!options.ClearReportFile) == 0)
                {
                    TextWriter wtr = reportFile.ReportFileStream;
                    wtr.WriteLine("GALDENIA_DIR    : {0}", enviromentVars["GALDENIA_DIR"]);
                    wtr.WriteLine("Warp Program   : {0}", warpExe);
                    wtr.WriteLine("Warp Arguments : {0}", arguments);
                }
            }
            return exitCode;
        }
    }
}
