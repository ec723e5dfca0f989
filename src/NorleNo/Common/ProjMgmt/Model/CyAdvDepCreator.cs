/*
 * Turns dependency (.d) files into .P files plus one merged dependency set, and builds the paths
 * for both. TransformDeps reads each existing .d file through ReadDeps and copies its target rules
 * into a per-file CyFileDeps and into the combined result. It writes the per-file set with
 * WriteDeps and deletes the .d file only after that write succeeds. GetDepFile and GetDepIntFile
 * place the files in a .deps folder under the toolchain's expanded output directory. Read or write
 * failures become warnings on the build status writer, and the loop moves on to the next file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt.Model
{
    public static class CyAdvDepCreator
    {
        #region Constants

        public const string DEP_DIR_NAME = ".deps";
        public const string DEP_FILE_EXT = ".P";
        public const string DEP_INT_FILE_EXT = ".d";

        #endregion

        #region Public methods

        /// <summary>
        /// The result always gets every target read from any file. err is overwritten for each
        /// existing file, so the returned value reflects only the last such file; earlier failures
        /// show up only as warnings.
        /// </summary>
        internal static CyErr TransformDeps(string outDir, IEnumerable<string> depFiles, CyBuildStatus status, out CyFileDeps deps)
        {
            CyErr err = CyErr.Ok;
            deps = new CyFileDeps(outDir);

            foreach (string path in depFiles)
            {
                // Slashes are normalised before the existence check and the extension change.
                string dependencyFile = CyPathUtil.MakeSlashesUniform(path);
                if (File.Exists(dependencyFile))
                {
                    try
                    {
                        CyFileDeps readDeps;
                        err = ReadDeps(outDir, dependencyFile, out readDeps);
                        if (err.IsOk)
                        {
                            // "out/.deps/a.c.d" becomes "out/.deps/a.c.P".
                            string buildFile = Path.ChangeExtension(dependencyFile, DEP_FILE_EXT);
                            var depFileDeps = new CyFileDeps(outDir);

                            foreach (string target in readDeps.Targets)
                            {
                                List<string> dependencies = readDeps.GetDependencies(target);
                                depFileDeps.AddDependencies(target, dependencies);
                                deps.AddDependencies(target, dependencies);

                                // Each dependency is also added as a target with an empty list, in
                                // both the per-file and the merged sets.
                                foreach (string depTarget in dependencies)
                                {
                                    depFileDeps.AddDependencies(depTarget, new List<string>());
                                    deps.AddDependencies(depTarget, new List<string>());
                                }
                            }

                            // The .d file is deleted only if writing the .P file succeeded.
                            err = WriteDeps(buildFile, depFileDeps);
                            if (err.IsOk)
                            {
                                CyFile.Delete(dependencyFile);
                            }
                        }
                        // Reached after a failed read or a failed write; the error message goes
                        // into the warning.
                        if (err.IsNotOk)
                        {
                            string msg = string.Format(CyPrjMgmtResource.WarningCouldNotReadDepFile, dependencyFile, err.Message);
                            CyPrjMgr.BuildStsMsgWriter.WriteLine(msg);
                        }
                    }
                    catch (Exception ex)
                    {
                        string msg = string.Format(CyPrjMgmtResource.WarningCouldNotReadDepFile, dependencyFile, ex.Message);
                        CyPrjMgr.BuildStsMsgWriter.WriteLine(msg);
                    }
                }
                else
                {
                     // A missing .d file is reported only after a successful build; otherwise it
                     // is skipped silently.
                     if (status == CyBuildStatus.Succeeded)
                     {
                          string msg = string.Format(CyPrjMgmtResource.WarningNoDepInfo, dependencyFile);
                          CyPrjMgr.BuildStsMsgWriter.WriteLine(msg);
                     }
                }
            }
            // The merged set is canonicalised once, after every file has been added.
            deps.CanonicalizeContents();
            return err;
        }

        public static string GetDepFile(CyPrjMgmtProject proj, CyBuildContext context, string buildType)
        {
            var toolchain = CyToolchainMgr.GetAppPlugin().GetToolchain(context.ToolchainID);
            string bldDir = toolchain.GetExpandedOutputDir(proj, context, string.Empty);
            string depsDir = Path.Combine(bldDir, DEP_DIR_NAME);
            // The extension is appended to buildType, as in GetDepIntFile, so "a.c" gives
            // "a.c.P" here and "a.c.d" there.
            string fileName = buildType + DEP_FILE_EXT;
            // Unlike GetDepIntFile, this path is returned without slash normalisation.
            string depFile = Path.Combine(depsDir, fileName);
            return depFile;
        }

        public static string GetDepIntFile(CyPrjMgmtProject proj, CyBuildContext context, string buildType)
        {
            var toolchain = CyToolchainMgr.GetAppPlugin().GetToolchain(context.ToolchainID);           
            string bldDir = toolchain.GetExpandedOutputDir(proj, context, string.Empty);
            string depsDir = Path.Combine(bldDir, DEP_DIR_NAME);
            string fileName = buildType + DEP_INT_FILE_EXT;
            string depIntFile = Path.Combine(depsDir, fileName);
            return CyPathUtil.MakeSlashesUniform(depIntFile);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Exceptions from opening or parsing become a CyErr; on error, deps may hold part of the
        /// file.
        /// </summary>
        private static CyErr ReadDeps(string outDir, string depFile, out CyFileDeps deps)
        {
            CyErr err = CyErr.Ok;
            deps = new CyFileDeps(outDir);

            try
            {
                using (var reader = new StreamReader(depFile))
                {
                    err = deps.ReadMakefile(reader);
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }
            return err;
        }

        private static CyErr WriteDeps(string depFile, CyFileDeps deps)
        {
            CyErr err = CyErr.Ok;
            try
            {
                // FileMode.Create truncates an existing .P file; disposing the StreamWriter also
                // closes this stream.
                var stream = new FileStream(depFile, FileMode.Create, FileAccess.Write);
                // Encoding.ASCII writes any non-ASCII character in a path as '?'.
                using (var writer = new StreamWriter(stream, Encoding.ASCII))
                {
                    deps.GenerateMakefile(writer);
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }
            return err;
        }

        #endregion
    }
}
