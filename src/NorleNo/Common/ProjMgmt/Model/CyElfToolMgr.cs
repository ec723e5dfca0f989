/*
 * Supplies the name and path of the ELF post-build tool and its helper library for a project, and
 * runs that tool after a build. The choice depends on the selected device: MxS40 devices defer to
 * CyPdlElfHelper for per-platform names, paths and commands, while other families use a fixed tool
 * in the installation's bin folder. RunElfTool picks a line parser and a command list for the
 * device family and writes the commands into a command file. StartBuildProcess then launches it,
 * and a failed run deletes the hex target file.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using System.Text.RegularExpressions;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Model
{
    // Gets ELF Tool name and path information
    public static class CyElfToolMgr
    {
        /// <summary>
        /// Non-MxS40 devices always get the fixed Windows name and ignore platform, while MxS40
        /// devices get a name chosen per platform.
        /// </summary>
        public static string GetElfToolExeName(CyPrjMgmtProjectPrivoNoExe project, CyPdlElfHelper.CyMcuElfToolPlatform platform = CyPdlElfHelper.CyMcuElfToolPlatform.WIN)
        {
            var pType = project.SelectedDevice;
            return !pType.IsMxS40() ? "cyelftool.exe" : CyPdlElfHelper.GetElfToolNameBasedOnPlatform(project, platform);
        }

        internal static string GetLibElfName(CyPrjMgmtProjectPrivoNoExe project, CyPdlElfHelper.CyMcuElfToolPlatform platform = CyPdlElfHelper.CyMcuElfToolPlatform.WIN)
        {
            var pType = project.SelectedDevice;
            return !pType.IsMxS40() ? "libelf.dll" : CyPdlElfHelper.GetLibElfNameBasedOnPlatform(platform);
        }

        /// <summary>
        /// For non-MxS40 devices the map holds only the WIN entry, which points into the install
        /// location's bin folder.
        /// </summary>
        internal static Dictionary<CyPdlElfHelper.CyMcuElfToolPlatform, string> GetElfToolPath(CyPrjMgmtProjectPrivoNoExe project)
        {
            var pType = project.SelectedDevice;
            if (pType.IsMxS40())
            {
                return CyPdlElfHelper.PdlElfToolPath(project);
            }
            CyApp currentApp = CyApp.GetCurrentApp();
            string myBin = Path.Combine(currentApp.InstallLocation, "bin");
            var result = new Dictionary<CyPdlElfHelper.CyMcuElfToolPlatform, string>()
            {
                {CyPdlElfHelper.CyMcuElfToolPlatform.WIN, Path.Combine(myBin, "cyelftool.exe")}
            };
            return result;
        }

        /// <summary>
        /// Only the first context supplies the toolchain, output directory, processor name and hex
        /// target, and an empty sequence makes First throw. Only MxS40 command generation receives
        /// the whole sequence. The result is Failed for an unknown device family, a failed command
        /// lookup or a failed process run.
        /// </summary>
        public static CyBuildStatus RunElfTool(CyPrjMgmtProjectPrivoNoExe project, IEnumerable<CyBuildContext> contexts)
        {
            var buildStatus = CyBuildStatus.Succeeded;
            CyBuildContext context = contexts.First();

            //hex target file - all ElfToolCommands are appended into a command file only
            ICyToolChain tool = CyToolchainMgr.GetAppPlugin().GetToolchain(context.ToolchainID);

            // The command file is named after the processor, so a processor named X gives X.cmd in
            // the expanded output directory.
            string hexTargetFile = Path.Combine(tool.GetExpandedOutputDir(project, context, string.Empty), string.Format("{0}.cmd", context.Processor));
            var spawner = new CyCmdSpawner(hexTargetFile, "CyElfTool")
            {
                CurrentDirectory = project.VirtualDirectoryName
            };

            //define the DB to check the device type
            ICyDcDevice device = project.SelectedDevice;

            //get the commands needed to run
            CyRsltOrErr<IEnumerable<Tuple<string, IEnumerable<string>>>> getHexToolRslt = null;
            IEnumerable<Tuple<string, IEnumerable<string>>> cmds = null;
            CyBuildManager.CyLineParser lineParser = null;
            if (device.IsPrivoNo3())
            {
                // For PrivoNo3 the Keil-style usage error parser is applied only when the toolchain
                // is that type; otherwise lines pass through with no locations.
                lineParser = (string line, out List<CyDocLoc> locs) =>
                {
                    CyDp8051Pk51ToolChain tc = tool as CyDp8051Pk51ToolChain;
                    if (tc != null)
                    {
                        return tc.UsageErrorParser(line, project, context, out locs);
                    }
                    locs = new List<CyDocLoc>();
                    return line;
                };
                getHexToolRslt = CyHexToolHelper.GetHexToolCommands(project, context);
            }
            else if (device.IsM0S8() || device.IsPrivoNo5() || device.IsFM())
            {
                lineParser = CyElfToolHelper.GetCyElfToolSizeParser(project, context);
                getHexToolRslt = CyElfToolHelper.GetElfToolCmds(project, context);

            }
            else if (device.IsMxS40())
            {

                // MxS40 output passes through unchanged, with an empty location list.
                lineParser = (string line, out List<CyDocLoc> locs) =>
                {
                    locs = new List<CyDocLoc>();
                    return line;
                };
                getHexToolRslt = CyPdlElfHelper.GetMcuElfToolCmds(project, contexts, false);
            }
            else
            {
                // Any other device family leaves the parser and the command result unset, and the
                // Failed status keeps both from being used below.
                buildStatus = CyBuildStatus.Failed;
            }

            // Wraps the family parser so each output line is first rewritten by it. If the result
            // matches the toolchain's exit-code error pattern, the line is also recorded as a
            // build error with the parser's locations.
            var processParser = new CyBuildManager.CyLineParser((string line, out List<CyDocLoc> locs) =>
            {
                line = lineParser(line, out locs);
                if (CyToolchainBase.EXIT_CODE_ERROR.Match(line).Success)
                {
                    prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, CyPrjMgmtProject.GetProjectId(project), project, locs, line);
                }
                return line;
            });

            if (buildStatus == CyBuildStatus.Succeeded)
            {
                // If the command lookup fails, its message goes to the build status writer and
                // nothing is run.
                if (getHexToolRslt.IsOk)
                {
                    cmds = getHexToolRslt.Value;
                }
                else
                {
                    CyPrjMgr.BuildStsMsgWriter.WriteLine(getHexToolRslt.Error.Message);
                    buildStatus = CyBuildStatus.Failed;
                }
            }

            //if no issues, add commands and process
            if (buildStatus == CyBuildStatus.Succeeded)
            {
                foreach (var cmd in cmds)
                {
                    spawner.AddCommand(cmd.Item1, cmd.Item2);
                }

                buildStatus = StartBuildProcess(project, spawner, processParser);
            }

            //delete output if failed
            if (buildStatus == CyBuildStatus.Failed)
            {
                // On every failure path the hex target file is deleted, so a failed run leaves no
                // hex output behind.
                CyFile.Delete(tool.GetHexTargetFile(project, context));
            }

            return buildStatus;
        }

        #region Private methods
        /// <summary>
        /// Runs the prepared spawner with build messages scoped to the project's virtual directory.
        /// The scope is null when that name does not convert to a system path.
        /// </summary>
        private static CyBuildStatus StartBuildProcess(CyPrjMgmtProjectPrivoNoExe project, CyCmdSpawner spawner, CyBuildManager.CyLineParser parser)
        {
            CyRsltOrErr<CySysPath> rslt = CySysPath.Convert(project.VirtualDirectoryName);
            CySysPath virtualDir = rslt.IsOk ? rslt.Value : null;
            using (CyPrjMgr.BuildStsMsgWriter.PushContext(virtualDir))
            {
                try
                {
                    spawner.Print();
                    CyErr err = spawner.Start(null);
                    // A launch error is written out and returned as Failed, without reading any
                    // process output.
                    if (err.IsNotOk)
                    {
                        CyPrjMgr.BuildStsMsgWriter.WriteLine(err.Message);
                        return CyBuildStatus.Failed;
                    }

                    var processGroup = new CyProcessGroup();
                    processGroup.AddProcess(spawner);

                    // Output lines go through the combined parser; the lambda passed alongside
                    // returns true only for lines that are empty or all whitespace.
                    return CyBuildManager.ManageProcess(spawner, project, line => string.IsNullOrEmpty(line.Trim()), parser);
                }
                finally
                {
                    // Outside debug builds the command file is deleted whether the run succeeded,
                    // failed or threw, while debug builds keep it on disk.
                    if (!CyBasic.IsDebugBuild)
                    {
                        CyFile.Delete(spawner.CommandFile);
                    }
                }
            }
        }
        #endregion
    }
}
