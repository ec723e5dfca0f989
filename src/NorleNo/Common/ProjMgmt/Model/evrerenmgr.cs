/*
 * Runs the code generation step of a build by launching an external process from the project,
 * parsing its output line by line, and then reading the files it leaves in the code generation
 * folder. GenerateCode checks its inputs, starts the process and hands it to
 * CyBuildManager.ManageProcess. Afterwards it loads the generated and referenced file lists,
 * make-style dependencies and elaboration dependencies through the private readers. Its finally
 * block stops the process if it is still running and, outside automatic device selection mode,
 * copies report and debug outputs into the project folder. Status messages go to the shared build
 * status writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.ComponentModel;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb;

namespace NorleNo.Common.ProjMgmt.Model
{
    public static class EvreRenMgr
    {
        #region Member variables

        /// <summary>
        /// Passed to ManageProcess; returns true for blank or whitespace-only lines.
        /// </summary>
        private static CyBuildManager.CyLineFilter LineFilter
            = line => string.IsNullOrEmpty(line.Trim());

        #endregion

        #region Private methods

        /// <summary>
        /// Reads one path per line as ASCII, skips empty lines, and makes each path persistent
        /// relative to anchorDir. Read errors are swallowed, keeping the lines read so far. The
        /// project's .cyre file is then added only if the project contains that item, whether or
        /// not the deps file exists.
        /// </summary>
        private static IEnumerable<string> GetElabDeps(string anchorDir, string elabDepsFile, CyPrjMgmtProject proj)
        {
            List<string> elabDeps = new List<string>();
            if (File.Exists(elabDepsFile))
            {
                CyPathUtil util = CyApp.GetCurrentApp().PathUtil;
                try
                {
                    using (StreamReader reader = new StreamReader(elabDepsFile, Encoding.ASCII))
                    {
                        while (!reader.EndOfStream)
                        {
                            string path = reader.ReadLine();
                            if (!string.IsNullOrEmpty(path))
                            {
                                string depPath = util.CreatePersistent(path, anchorDir);
                                elabDeps.Add(depPath);
                            }
                        }
                    }
                }
                catch (Exception)
                { }
            }

            // Manually add in the .cyre file.
            string depFile;
            // A project displayed as Foo gives Foo.cyre inside the project's virtual directory.
            CyBasicPath.Combine(proj.VirtualDirectoryName, (proj.DisplayName + ".cyre"), out depFile);
            CyPrjMgmtItem crefItem = proj.FindItemByCanonicalName<CyPrjMgmtItem>(CyAbsPath.Convert(depFile).Value, true);
            if (crefItem != null)
            {
                elabDeps.Add(depFile);
            }

            return elabDeps;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Out parameters are assigned on every return path, and the early returns leave them
        /// empty, with warpDeps null when depAnchor is not canonical. Returns Invalid for a
        /// non-canonical anchor and Skipped when code generation is disabled. Returns Failed for a
        /// missing top component, missing folder, launch failure, unreadable update files or failed
        /// copies. Otherwise it returns the status from ManageProcess.
        /// </summary>
        public static CyBuildStatus GenerateCode(CyPrjMgmtProjectPrivoNoExe proj, string codeGenDir,
            string depAnchor, ICyBuildProgressMonitor monitor, out CyPathDictionary<CyBuildItem> generatedFiles,
            out CyReferencePathDict referencedFiles, out CyFileDeps warpDeps,
            out IEnumerable<string> elabDeps)
        {
            generatedFiles = new CyPathDictionary<CyBuildItem>(proj.VirtualDirectoryName, new CyBuildItemConverter());
            referencedFiles = new CyReferencePathDict();
            elabDeps = new List<string>();
            if (!CyPathUtil.IsCanonical(depAnchor))
            {
                CyPrjMgr.BuildStsMsgWriter.WriteLine(CyPrjMgmtResource.PrjPathNotCanonical);
                warpDeps = null;
                return CyBuildStatus.Invalid;
            }
            warpDeps = new CyFileDeps(depAnchor);

            IEvreRen fitter = proj.TryGetFitter();
            if (proj.SkipCodeGen())
            {
                prj.CodeGenDisabledButOutOfDate(CyPrjMgr.GetAppPlugin().NoticeSet,
                    CyPrjMgmtProject.GetProjectId(proj), proj, new CyDocLoc[0]);
                CyPrjMgr.BuildStsMsgWriter.WriteLine(CyPrjMgmtResource.CodeGenSkipMsg);
                return CyBuildStatus.Skipped;
            }

            if (proj.TopComponent == null)
            {
                CyPrjMgr.BuildStsMsgWriter.WriteLine(CyPrjMgmtResource.NoTopComponent);
                return CyBuildStatus.Failed;
            }

            // All four list files are looked up inside genDir, which sits under the project's
            // virtual directory.
            string genDir = Path.Combine(proj.VirtualDirectoryName, codeGenDir);
            string genFile = Path.Combine(genDir, "generated_files.txt");
            string refFile = Path.Combine(genDir, "referenced_files.txt");
            string depsFile = Path.Combine(genDir, "warp_dependencies.txt");
            string elabDepsFile = Path.Combine(genDir, "elab_dependencies.txt");

            if (!Directory.Exists(genDir))
            {
                string err = string.Format(CyPrjMgmtResource.NoCodeGenDir, genDir);
                CyPrjMgr.BuildStsMsgWriter.WriteLine(err);
                return CyBuildStatus.Failed;
            }

            // Setup returns the process wrapper and the parser that turns each output line into a
            // status with document locations.
            Tuple<CySpawner, FitterLineParser> tool = fitter.Setup(proj, genDir);
            CySpawner fitterTool = tool.Item1;

            // Disposes the process wrapper on every exit from this block, including the
            // launch-failure return.
            using (fitterTool)
            {
                // Only debug builds get a log path; otherwise an empty string is passed to Start.
                string log = (CyBasic.IsDebugBuild) ? Path.Combine(proj.VirtualDirectoryName, "codegentemp", "fitter_log.txt") : string.Empty;

                //Tell the exe where to write its errors to if any, must be done before starting the process
                CyErr err = fitterTool.Start(log);
                if (err.IsNotOk)
                {
                    string tmp = string.Format(CyPrjMgmtResource.FailedToLaunchProcess,
                        fitterTool.TargetApp, err.Message);
                    CyPrjMgr.BuildStsMsgWriter.WriteLine(tmp);
                    return CyBuildStatus.Failed;
                }
                // If genDir cannot be converted, null is pushed as the message context.
                CyRsltOrErr<CySysPath> genDir_ = CySysPath.Convert(genDir);
                CySysPath pathToGen = genDir_.IsOk ? genDir_.Value : null;
                using (CyPrjMgr.BuildStsMsgWriter.PushContext(pathToGen))
                {
                    //Print what we are doing always
                    string buildMsg = string.Format("{0} {1}", Path.GetFileName(fitterTool.TargetApp),
                        fitterTool.TargetCommandLine);
                    CyPrjMgr.BuildStsMsgWriter.WriteLine(buildMsg);

                    //Parse the output line by line until we say otherwise
                    //or until the parser sides its check
                    CyBuildStatus result;
                    try
                    {
                        // The lambda adapts the parser, which also needs the project, device and
                        // monitor, to the two-argument callback ManageProcess takes.
                        result = CyBuildManager.ManageProcess(fitterTool, proj, LineFilter,
                            (string theLine, out List<CyDocLoc> locs) =>
                            {
                                return tool.Item2(theLine, proj, proj.SelectedDevice, monitor, out locs);
                            });

                        CyErr codeGenUpdateReadErr;
                        // A failure here overrides the process result with Failed, but the
                        // dependency files are still read afterwards.
                        bool codeGenUpdateSuccess = GetCodGenUpdates(genFile, refFile, 
                            out generatedFiles, out referencedFiles, out codeGenUpdateReadErr);
                        if (!codeGenUpdateSuccess)
                        {
                            result = CyBuildStatus.Failed;
                            string resultErrorMsg = string.Format(CyPrjMgmtResource.FailedToReadCodeGenUpdateFile,
                                "generated_files.txt",
                                codeGenUpdateReadErr.Message);
                            CyPrjMgr.BuildStsMsgWriter.WriteLine(resultErrorMsg);
                        }
                        
                        // May be null if the dependency file exists but cannot be read.
                        warpDeps = GetWarpDeps(depAnchor, depsFile);

                        elabDeps = GetElabDeps(depAnchor, elabDepsFile, proj);
                    }
                    finally
                    {
                        // BUG 69240 
                        if (!fitterTool.HasExited)
                        {
                            // Stops the process even when parsing threw, so it does not keep
                            // running after this method.
                            fitterTool.Kill();
                        }

                        //Auto device selection - do not update the files or other things.

                        if (!proj.BuildParams.ContainsKey("CyPrjMgmtProjectExe__AutoDevSelectMode"))
                        {
                            // Each copy result is ANDed in, so the flag stays true only if every
                            // attempted copy succeeded, and false forces the result to Failed. The
                            // report and fitter database must exist. The debug, SVD and timing
                            // files are copied when present and otherwise deleted from the project
                            // folder, so no copy from an earlier run stays there.
                            bool hasErrors = true;
                            string reportFile = Path.Combine(genDir, proj.GetReportFileName());
                            hasErrors &= CopyFileToProjDir(proj, reportFile);

                            string fitterDbFile = Path.Combine(genDir, proj.GetFitterDBFileName());
                            hasErrors &= CopyFileToProjDir(proj, fitterDbFile);

                            string cddFile = Path.Combine(genDir, proj.GetComponentDebugFileName());
                            if (File.Exists(cddFile))
                            {
                                hasErrors &= CopyFileToProjDir(proj, cddFile);
                            }
                            else
                            {
                                CyFile.DeleteIfExists(Path.Combine(proj.VirtualDirectoryName, Path.GetFileName(cddFile)));
                            }

                            // cddFile is reused here to hold the SVD file name.
                            cddFile = Path.Combine(genDir, proj.GetSvdFileName()); 
                            if (File.Exists(cddFile))
                            {
                                hasErrors &= CopyFileToProjDir(proj, cddFile);
                            }
                            else
                            {
                                CyFile.DeleteIfExists(Path.Combine(proj.VirtualDirectoryName, Path.GetFileName(cddFile)));
                            }

                            string timingFile = Path.Combine(genDir, proj.GetTimingReportName());
                            if (File.Exists(timingFile))
                            {
                                hasErrors &= CopyFileToProjDir(proj, timingFile);
                            }
                            else
                            {
                                CyFile.DeleteIfExists(Path.Combine(proj.VirtualDirectoryName, Path.GetFileName(timingFile)));
                            }

                            if (!hasErrors)
                            {
                                // This overrides even a successful process result.
                                result = CyBuildStatus.Failed;
                            }
                        }
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Copies into the project's virtual directory under the same file name, overwriting any
        /// existing file. Returns false if the source is missing or the copy fails, but logs a
        /// message only for a failed copy.
        /// </summary>
        private static bool CopyFileToProjDir(CyPrjMgmtProject proj, string codeGenFile)
        {
            bool isSuccessful = true;

            if (File.Exists(codeGenFile))
            {
                string projectFile = Path.Combine(proj.VirtualDirectoryName, Path.GetFileName(codeGenFile));
                CyErr copyErr = CyFile.Copy(codeGenFile, projectFile, true);
                if (copyErr.IsNotOk)
                {
                    CyStsMsg sts = prj.FileCopyFailed(CyPrjMgr.GetAppPlugin().NoticeSet,
                                CyPrjMgmtProject.GetProjectId(proj), proj, new CyDocLoc[0], codeGenFile, projectFile, 
                                copyErr.Message);
                    CyPrjMgr.BuildStsMsgWriter.WriteLine(CyPrjMgmtResource.ErrorTag + sts.MsgSummary);
                    isSuccessful = false;
                }
            }
            else
            {
                isSuccessful = false;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Starts with empty dictionaries, so callers get usable values on any failure. A missing
        /// file leaves its dictionary empty and is not an error. Any exception, including one from
        /// parsing generatedFiles, becomes the returned error.
        /// </summary>
        private static bool GetCodGenUpdates(string genFile, string refFile, 
            out CyPathDictionary<CyBuildItem> generatedFiles, out CyReferencePathDict referencedFiles, out CyErr errors)
        {
            errors = CyErr.Ok;
            generatedFiles = new CyPathDictionary<CyBuildItem>(string.Empty, new CyBuildItemConverter());
            referencedFiles = new CyReferencePathDict();

            StreamReader reader = null;
            try
            {
                if (File.Exists(genFile))
                {
                    using (reader = new StreamReader(genFile))
                    {
                        generatedFiles = CyPathDictionary<CyBuildItem>.ParseXml(reader, new CyBuildItemConverter());
                    }
                }

                if (errors.IsOk)
                {
                    if (File.Exists(refFile))
                    {
                        using (reader = new StreamReader(refFile))
                        {
                            CyRsltOrErr<CyReferencePathDict> result = CyReferencePathDict.ParseFromXml(reader);
                            if (result.Error.IsOk)
                            {
                                referencedFiles = result.Value;
                            }
                            else
                            {
                                // A parse error resets the reference dictionary and is kept as the
                                // returned error.
                                referencedFiles = new CyReferencePathDict();
                                errors = result.Error;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errors = new CyErr(e);
            }

            return errors.IsOk;
        }

        /// <summary>
        /// Returns an empty dependency set when the file is absent, and null after logging a
        /// message when reading fails.
        /// </summary>
        private static CyFileDeps GetWarpDeps(string anchor, string depsFile)
        {
            CyFileDeps warpDeps = new CyFileDeps(anchor);
            if (File.Exists(depsFile))
            {
                try
                {
                    using (TextReader Fin = new StreamReader(depsFile))
                    {
                        warpDeps.ReadMakefile(Fin);
                    }
                }
                catch (Exception e)
                {
                    CyPrjMgr.BuildStsMsgWriter.WriteLine(String.Format("Unable to read file, {0}. {1}",depsFile,e.Message));
                    return null;
                }
            }
            return warpDeps;
        }

        #endregion
    }
}
