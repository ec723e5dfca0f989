/*
 * Runs the library-project side of IDE export for PrivoNo executable projects through the builders
 * in m_supportedIDEs. Up-to-date checks and library generation use only builders that
 * CyIDEExportManager allows for the project and that support its selected device. After library
 * generation it writes post_link.bat, a batch script that validates the IDE project, renames and
 * converts the linker output, and runs the hex and symbol tools with their arguments rewritten as
 * script parameters. GenerateIdeXmlFile serializes the export data to a temp file. Both writers
 * replace their target only when its contents change, report Skipped when nothing changed, and
 * turn exceptions into a logged message and Failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt.IDE
{
    public static class CyIdeLibProjectBuildMgr
    {
        /// <summary>
        /// The only builder registered; every loop below visits builders in this order.
        /// </summary>
        private static readonly IEnumerable<ICyIdeLibProjectBuilder> m_supportedIDEs = new ICyIdeLibProjectBuilder[] 
        {
            new CyUVisionLibProjectBuilder()
        };

        /// <summary>
        /// The script is stored as GenFilesDir\&lt;device family LegacyName&gt;\post_link.bat.
        /// </summary>
        internal const string POST_LINK_BAT_FILE = "post_link.bat";

        /// <summary>
        /// Validates IDE project for project's selected device
        /// </summary>
        /// <param name="ideProj">Path to ide project to validate</param>
        /// <param name="device">device selected</param>
        /// <param name="flashAddr">Location of flash memory</param>
        /// <param name="flashSize">Size of flash memory</param>
        /// <param name="sramAddr">Location of sram</param>
        /// <param name="sramSize">Size of sram</param>
        /// <returns>Error Information</returns>
        public static CyErr ValidateIdeProjectDevice(string ideProj, ICyDcDevice device, UInt32 flashAddr, UInt32 flashSize, UInt32 sramAddr, UInt32 sramSize)
        {
            // GetExtension keeps the leading dot, and == compares ordinally, so the extension must
            // equal ProjectFileExt exactly, including case.
            string fileExtension = Path.GetExtension(ideProj);
            bool fileNameInvalid = false;
            CyErr err = CyErr.Ok;
            foreach (ICyIdeLibProjectBuilder builder in m_supportedIDEs)
            {
                if (builder.ProjectFileExt == fileExtension)
                {
                    err = builder.ValidateProjectDevice(ideProj, device, flashAddr, flashSize, sramAddr, sramSize);
                    // Set once any builder claims the extension; if several did, the last
                    // builder's result is returned.
                    fileNameInvalid = true;
                }
            }
            if (!fileNameInvalid)
            {
                err = new CyErr("The project file '{0}' was not recognized as a supported IDE project", ideProj);
            }
            return err;
        }

        #region IDE Support

        internal static bool IsUpToDate(CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context)
    	{
            // Starts as true, so devices without a DP8051 processor, and projects no builder
            // applies to, report up to date.
            bool isUpToDate = true;
            // Only 8051-based PrivoNo3 processors are checked. Every other processor type always
            // reports up to date.
            if (context.Processor.Type == CyDcProcessorType.DP8051)
            {
                try
                {
                    bool processorAdded = false;
                    foreach (ICyIdeLibProjectBuilder builder in m_supportedIDEs)
                    {
                        if (CyIDEExportManager.IsValidToExportTo(builder.IDE, project).IsOk)
                        {
                            processorAdded = true;
                            if (builder.SupportsDevice(project.SelectedDevice))
                            {
                                isUpToDate &= builder.IsUpToDate(project, context);
                            }
                        }
                    }

                    // The post-link script is checked only when at least one builder applied and
                    // all applicable builders reported up to date; a missing script or an error
                    // from the existence check makes it stale.
                    if (processorAdded && isUpToDate)
                    {
                        string batFilePath = GetPostLinkBatFilePath(project);
                        CyErr err;
                        if (!CyFile.Exists(batFilePath, out err))
                        {
                            isUpToDate = false;
                        }
                        isUpToDate &= err.IsOk;
                    }              
                }
                catch (Exception)
                {
                    // Any exception counts as out of date instead of escaping to the caller.
                    isUpToDate = false;
                }
            }
            return isUpToDate;
        }

        internal static CyBuildStatus GenerateLibraryFiles(CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context)
        {
            // Stays Succeeded if no builder applies, in which case no script is written either.
            CyBuildStatus status = CyBuildStatus.Succeeded;

            try
            {
                #region generate symbols files

                // generate a .symbols file, for each toolchain, containing symbols that are defined in the 
                // source files of the project, and also having references to external symbols.  These symbol
                // definitions are replaced with pointers to the symbol addresses located in flash memory.  No 
                // references to undefined symbols at this stage.
                bool processorAdded = false;
                foreach (ICyIdeLibProjectBuilder builder in m_supportedIDEs)
                {
                    if (CyIDEExportManager.IsValidToExportTo(builder.IDE, project).IsOk)
                    {
                        processorAdded = true;
                        CyBuildStatus builderStatus;
                        if (builder.SupportsDevice(project.SelectedDevice))
                        {
                            builderStatus = builder.GenerateLibraryFiles(project, context);
                        }
                        else
                        {
                            builderStatus = CyBuildStatus.Skipped;
                        }

                        // Only Failed, Succeeded and Canceled overwrite status; Skipped from an
                        // unsupported device leaves the previous value. Example: the initial
                        // Succeeded followed by a Skipped builder stays Succeeded.
                        switch (builderStatus)
                        {
                            case CyBuildStatus.Failed:
                            case CyBuildStatus.Succeeded:
                            case CyBuildStatus.Canceled:
                                status = builderStatus;
                                break;
                        }

                        // Failed or Canceled ends the loop, so later builders do not run.
                        if (status != CyBuildStatus.Succeeded && status != CyBuildStatus.Skipped)
                        {
                            break;
                        }
                    }
                }
                #endregion
                // The script's status replaces the library status, so an unchanged script makes
                // the overall result Skipped.
                if(processorAdded && (status ==  CyBuildStatus.Succeeded || status == CyBuildStatus.Skipped))
                {
                    status = CreatePostLinkBatFile(project, context);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with their full text and reported as Failed rather than
                // thrown.
                CyPrjMgr.BuildStsMsgWriter.WriteLine("ERROR: Failed to generate IDE export libraries. " + ex.ToString());
                status = CyBuildStatus.Failed;
            }

            return status;
        }

        /// <summary>
        /// True for an empty line or a line of only whitespace.
        /// </summary>
        internal static bool FilterLine(string line)
        {
            var trimmedTest = line.Trim();

            return String.IsNullOrEmpty(trimmedTest);
        }

        /// <summary>
        /// Returns the line unchanged and always gives an empty location list.
        /// </summary>
        internal static string LineParser(string line, out List<CyDocLoc> locs)
    	{
            locs = new List<CyDocLoc>();
            string ret = line;
            return ret;
        }

        internal static CyErr IsNewProjectNameLegal(CyPrjMgmtProjectPrivoNoExe project, string newName)
        {
            CyErr worstErr = CyErr.Ok;

            foreach (ICyIdeLibProjectBuilder builder in m_supportedIDEs)
            {
                // Once a builder reports an error, later builders are not asked, so the first
                // error is returned.
                if (worstErr.IsOk)
                {
                    worstErr = builder.IsNewProjectNameLegal(project, newName);
                }
            }

            return worstErr;
        }
        #endregion

        #region Private Helpers
        #region post link script

        private static string GetPostLinkBatFilePath(CyPrjMgmtProjectPrivoNoExe project)
        {
            // Example: a family LegacyName of F gives GenFilesDir\F\post_link.bat.
            string deviceFamily = project.SelectedDevice.MarketingSeries.MarketingFamily.LegacyName;

            CyRsltOrErr<CyAbsPath> absPath = project.GenFilesDir.Append(deviceFamily);
            absPath = absPath.Value.Append(POST_LINK_BAT_FILE);
            return absPath.Value.ToString();
        }

        internal static string GetSvdFilePath(CyPrjMgmtProjectPrivoNoExe project)
        {
            string svd_fname = project.GetSvdFileName();
            return Path.Combine(project.VirtualDirectoryName, svd_fname);
        }

        private static CyBuildStatus CreatePostLinkBatFile(CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context)
        {
            // Remains Skipped both when the hex-tool commands cannot be obtained and when the new
            // script equals the existing one.
            CyBuildStatus buildStatus = CyBuildStatus.Skipped;
            string tmpFilePath = null;

            try
            {
                string batFilePath = GetPostLinkBatFilePath(project); // New file name.
                // GetTempFileName creates an empty file. It is moved into place on change, and
                // otherwise deleted once the script has been handled.
                tmpFilePath = Path.GetTempFileName();

                var rsltOrErr = CyHexToolHelper.GetHexToolBuildCommands(project, context);
                // If the commands are not available, nothing is written; the finally block still
                // deletes the empty temp file.
                if (rsltOrErr.IsOk)
                {
                    var tools = rsltOrErr.Value;

                    string globalBin = Path.Combine(CyApp.GetCurrentApp().InstallLocation, "bin");

                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("@REM This script allows a 3rd party IDE to use CyHexTool to perform");
                    sb.AppendLine("@REM any post processing that is necessary to convert the raw flash");
                    sb.AppendLine("@REM image into a complete hex file to use in programming the PrivoNo.");
                    sb.Append("@REM USAGE: ").AppendLine(POST_LINK_BAT_FILE);
                    sb.AppendLine("@REM    arg1: Persistent path back to the directory containing the app project.");
                    sb.AppendLine("@REM    arg2: Path (relative to arg1) of the directory where the hex files go.");
                    sb.AppendLine("@REM    arg3: Name of the project.");
                    sb.AppendLine("@REM NOTE: This script is auto generated. Do not modify.");
                    sb.AppendLine();

                    UInt32 flashAddr, flashSize, sramAddr, sramSize;
                    // Each value is written in hex; for example, a flashSize of 65536 becomes
                    // "0x10000".
                    CyIdeUtils.GetAvailableMemory(project, out flashAddr, out flashSize, out sramAddr, out sramSize);

                    // In cmd, %~1 and %~3 are script arguments 1 and 3 with surrounding quotes
                    // removed, so the IDE project is validated at arg1\arg3.
                    sb.Append("\"").Append(Path.Combine(globalBin, "cyvalidateide.exe")).Append("\"")
                        .Append(" -dev ").Append(project.SelectedDevice.PartNumber)
                        .Append(" -ide ").Append("\"%~1\\%~3\"")
                        .Append(" -flsAddr ").AppendFormat("0x{0:X}", flashAddr)
                        .Append(" -flsSize ").AppendFormat("0x{0:X}", flashSize)
                        .Append(" -sramAddr ").AppendFormat("0x{0:X}", sramAddr)
                        .Append(" -sramSize ").AppendFormat("0x{0:X}", sramSize)
                        .AppendLine();
                    // Added after each command so the script exits at the first failing step and
                    // passes on that step's exit code.
                    sb.AppendLine("@IF %errorlevel% NEQ 0 EXIT /b %errorlevel% ");

                    // %~n3 is argument 3 without its extension; for example, arg3 "Proj.x" renames
                    // Proj.hex to Proj.ihx inside arg1\arg2.
                    sb.Append("move")
                        .Append(" \"%~1\\%~2\\%~n3").Append(".hex").Append("\"")
                        .Append(" \"%~1\\%~2\\%~n3").Append(".ihx").AppendLine("\"");
                    sb.AppendLine("@IF %errorlevel% NEQ 0 EXIT /b %errorlevel% ");

                    ICyToolChain tc = project.GetCurrentToolchain();
                    // These macros are expanded inside each tool argument by the Patch helpers
                    // below.
                    var macros = tc.GetMacros(project, context, "");

                    if (CyDcUtils.IsPrivoNo3(project.SelectedDevice))
                    {
                        string toolName;
                        string[] toolArgs;

                        string inputFilePath = "\"%~1\\%~2\\%~n3\"";
                        string outputFilePath = "\"%~1\\%~2\\%~n3.elf\"";

                        // On PrivoNo3 the OMF linker output, named %~n3 with no extension, is
                        // converted to %~n3.elf for the symbol address finder.
                        CyDp8051Pk51ToolChain.GetOmf2ElfCommand(inputFilePath, outputFilePath, out toolName, out toolArgs);
                        // The tool name is placed under PRIVONO3_BIN, and that path is then
                        // combined under the install bin directory.
                        toolName = Path.Combine(CyExternalExecutables.PRIVONO3_BIN, toolName);
                        sb.Append("\"").Append(Path.Combine(globalBin, toolName)).Append("\" ");
                        sb.Append(String.Join(" ", toolArgs));
                        sb.AppendLine();
                        sb.AppendLine("@IF %errorlevel% NEQ 0 EXIT /b %errorlevel% ");
                    }

                    // Item1 is the executable name, which also selects the argument patcher, and
                    // Item2 holds its raw arguments.
                    foreach (var tool in tools)
                    {
                        sb.Append("\"").Append(Path.Combine(globalBin, tool.Item1)).Append("\" ");
                        switch (tool.Item1)
                        {
                            case "CyHexTool": // CyHexTool
                                PatchHexToolArgs(sb, macros, tool);
                                break;
                            case "cysymboladdressfinder.exe": // SymAddrFinder
                                PatchSymAddrFinderArgs(sb, macros, tool, project);
                                break;
                        }
                        sb.AppendLine();
                        sb.AppendLine("@IF %errorlevel% NEQ 0 EXIT /b %errorlevel% ");
                    }

                {
                    string svd_fname = GetSvdFilePath(project); // This helper adds /file_name.svd to project->VirtualDirectoryName
                    string sfr_fname = Path.ChangeExtension(svd_fname, ".sfr");

                    // The SVDConv steps are written only when a uVision install path for DP8051 is
                    // found; CD /D changes the drive as well as the directory.
                    CyUVisionPathInfo info = CyUVisionInfo.GetUVisionInstallPath(CyDcProcessorType.DP8051);
                    if (null != info && null != info.Path)
                    {
                        string toolDir = Path.Combine(info.Path, "UV4");
                        string tool = Path.Combine(toolDir, "SVDConv.exe");

                        sb.AppendFormat("CD /D \"{0}\"", toolDir);
                        sb.Append(Environment.NewLine);
                        sb.AppendLine("@IF %errorlevel% NEQ 0 EXIT /b %errorlevel% ");

                        CyErr err;
                        // SVDConv's presence is checked when the script is generated, while the IF
                        // EXIST in the script checks for the SVD file each time it runs.
                        if (CyFile.Exists(tool, out err))
                        {
                            // Placeholders: {0} is the SVD path, {1} is SVDConv, {2} is the output
                            // directory and {3} is the .sfr file name without its extension.
                            sb.AppendFormat("IF EXIST \"{0}\" \"{1}\" \"{0}\" -o \"{2}\" --generate=sfr -n \"{3}\"", svd_fname, tool, project.VirtualDirectoryName, Path.GetFileNameWithoutExtension(sfr_fname));
                            sb.Append(Environment.NewLine);
                        }
                    }

                    sb.AppendFormat("IF NOT EXIST \"{0}\" rem \"{1}\"", svd_fname, sfr_fname);
                    sb.Append(Environment.NewLine);
                    sb.AppendLine("@IF %errorlevel% NEQ 0 EXIT /b %errorlevel% ");
                }

                    // The whole script is built in memory first, so a failure part-way through
                    // leaves the existing post_link.bat untouched.
                    string newContents = sb.ToString();
                    File.WriteAllText(tmpFilePath, newContents);

                    // Comparing contents avoids rewriting an identical script, so its file is left
                    // unchanged.
                    string oldContents = File.Exists(batFilePath) ? File.ReadAllText(batFilePath) : string.Empty;
                    if (oldContents != newContents)
                    {
                        // This was causing a debugger exception (System.ComponentModel.Win32Exception: The operation completed successfully)
                        // when originally just called:
                        //      File.Move(tmpFilePath, batFilePath);
                        // because for some reason the operator would not overwrite the existing file. This may be caused
                        // by UAC security access changes in Vista and Win7.
                        CyFile.DeleteIfExists(batFilePath);
                        File.Move(tmpFilePath, batFilePath);
                        buildStatus = CyBuildStatus.Succeeded;
                    }
                    else
                    {
                        File.Delete(tmpFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                CyPrjMgr.BuildStsMsgWriter.WriteLine("ERROR: Failed to generate IDE export post link bat file. " + ex.ToString());
                buildStatus = CyBuildStatus.Failed;
            }
            finally
            {
                // tmpFilePath is null only if GetTempFileName was never reached.
                if (tmpFilePath != null)
                {
                    // After a successful move the temp path no longer exists, so this deletes only
                    // leftovers.
                    CyFile.DeleteIfExists(tmpFilePath);
                }
            }

            return buildStatus;
        }

        #endregion

        #region XML file

        internal static CyBuildStatus GenerateIdeXmlFile(CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context)
        {
            CyBuildStatus buildStatus = CyBuildStatus.Skipped;

            // The temp file is serialized before the destination is known; if serialization fails,
            // the method logs and returns Failed before the try block.
            string tmpFilePath = Path.GetTempFileName();
            CyIdeExportFileMgr dataFileMgr = new CyIdeExportFileMgr();
            dataFileMgr.SetProject(project, context);

            bool success = dataFileMgr.SerializeToXML(tmpFilePath);

            if (!success)
            {
                CyPrjMgr.BuildStsMsgWriter.WriteLine("ERROR: Failed to generate IDE export xml file. Could not serialize xml to " + tmpFilePath + ".");
                return CyBuildStatus.Failed;
            }

            try
            {
                string path;
                // If the path or its directory cannot be obtained, status stays Skipped and no
                // message is written.
                CyErr err = CyIdeExportFileMgr.GetIdeXmlPath(project, out path, context.Processor);
                if (err.IsOk)
                {
                    string path_shorten = Path.GetDirectoryName(path);
                    err = CyDirectory.CreateDirectory(path_shorten);

                    if (err.IsOk)
                    {
                        string oldContents = File.Exists(path) ? File.ReadAllText(path) : String.Empty;
                        // A missing temp file reads as empty, so it counts as changed only if the
                        // existing XML is not empty.
                        string newContents = File.Exists(tmpFilePath) ? File.ReadAllText(tmpFilePath) : String.Empty;
                        if (oldContents != newContents)
                        {
                            // This weird file close/delete/move was refactored from the legacy code. PrivoNo Creator may not need it.
                            // This was causing a debugger exception (System.ComponentModel.Win32Exception: The operation completed successfully)
                            // when originally just called:
                            //      File.Move(tempPath, path);
                            // because for some reason the operator would not overwrite the existing file. This may be caused
                            // by UAC security access changes in Vista and Win7.
                            err = CyFile.DeleteIfExists(path);
                            // The move happens only after the old file was deleted, because
                            // File.Move does not overwrite an existing destination.
                            if (err.IsOk)
                            {
                                File.Move(tmpFilePath, path);
                                buildStatus = CyBuildStatus.Succeeded;
                            }
                            else
                            {
                                CyPrjMgr.BuildStsMsgWriter.WriteLine("ERROR: Failed to generate IDE export xml file. " + err.Message);
                                buildStatus = CyBuildStatus.Failed;
                            }
                        }
                        else
                        {
                            // Unchanged content leaves the existing XML untouched and returns
                            // Skipped.
                            CyFile.DeleteIfExists(tmpFilePath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CyPrjMgr.BuildStsMsgWriter.WriteLine("ERROR: Failed to generate IDE export xml file. " + ex.ToString());
                buildStatus = CyBuildStatus.Failed;
            }

            return buildStatus;
        }
        #endregion

        #region PatchHexToolArgs
        /// <summary>
        /// This patches the commands of the hextool to match the scripting requirements,
        /// such as mapping '$(TargetPath)' to something like 
        /// " %~dp0PRIVONO_4200_CLASSIC_WCO_Timer_ELF-Code Gen_Generator.ihx ".
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="macros"></param>
        /// <param name="command"></param>
        private static void PatchHexToolArgs(StringBuilder sb, IEnumerable<KeyValuePair<string, string>> macros, Tuple<string, IEnumerable<string>> command)
        {
            // Copied to a list so that values can be replaced in place; a flag rewrites the
            // argument after it, and that argument is then macro-expanded on the next pass and
            // appended.
            IList<string> args = command.Item2.ToList();
            for (int i = 0; i < args.Count; i++)
            {
                args[i] = CyMacro.ReplaceMacros(macros, args[i]);

                // NOTE: These syntax changes are actually specific to CyHexTool and not the post_link script
                // as advertised. The post_link script is actually generic and resides in the external IDE export
                // project.
                if (args[i] == "-o")
                {
                    // The output hex goes to arg1\arg2 and takes its name from argument 3.
                    args[i + 1] = "\"%~1\\%~2\\%~n3.hex\"";
                }
                else if (args[i] == "-f")
                {
                    args[i + 1] = "\"%~1\\%~2\\%~n3.ihx\"";
                }
                else if (args[i] == "-prot" || args[i] == "-ee")
                {
                    // %~dp0 is the directory holding the script, so only the file name is kept and
                    // the file is expected beside post_link.bat.
                    args[i + 1] = "\"%~dp0" + Path.GetFileName(args[i + 1]) + "\"";
                }
                else if (args[i] == "-ecc" && args[i + 1] != "OFF" && args[i + 1] != "ON")
                {
                    args[i + 1] = "\"%~dp0" + Path.GetFileName(args[i + 1]) + "\"";
                }
                else if (args[i] == "-e")
                {
                    args[i + 1] = "\"%~1\\%~2\\entryaddress.txt\"";
                }
                else if (args[i] == "-ld")
                {
                    int pos = args[i + 1].IndexOf('=');
                    // The text from '=' onward is kept; for example, "x.ihx=0x100" becomes
                    // "%~1\%~2\%~n3.ihx=0x100" in quotes.
                    string subStr = args[i + 1].Substring(pos);
                    args[i + 1] = "\"%~1\\%~2\\%~n3.ihx" + subStr + "\"";
                }

                sb.Append(args[i]).Append(" ");
            }
        }
        #endregion

        #region PatchSymAddrFinderArgs
        /// <summary>
        /// This patches the commands of the SymAddrFinder to match the scripting requirements,
        /// such as mapping '$(TargetPath)' to something like 
        /// " %~dp0PRIVONO_4200_CLASSIC_WCO_Timer_ELF-Code Gen_Generator.ihx ".
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="macros"></param>
        /// <param name="command"></param>
        private static void PatchSymAddrFinderArgs(StringBuilder sb, IEnumerable<KeyValuePair<string, string>> macros, Tuple<string, IEnumerable<string>> command, CyPrjMgmtProjectPrivoNoExe project)
        {
            // Handled the same way as PatchHexToolArgs: each flag rewrites the argument after it
            // before that argument is appended.
            IList<string> args = command.Item2.ToList();
            string extension = "";
            // Only the device's first usable processor picks the image type: .elf for the PrivoNo3
            // 8051, which matches the OMF conversion above, and .axf for everything else.
            if (project.SelectedDevice.UsableProcessors[0].Type == CyDcProcessorType.DP8051)
            {
                extension = ".elf";
            }
            else
            {
                extension = ".axf";
            }
            for (int i = 0; i < args.Count; i++)
            {
                args[i] = CyMacro.ReplaceMacros(macros, args[i]);

                if (args[i] == "-f")
                {
                    // The image the symbol finder reads is in arg1\arg2 and named from argument 3,
                    // with the extension chosen above.
                    args[i + 1] = "\"%~1\\%~2\\%~n3" + extension + "\"";
                }
                else if (args[i] == "-p")
                {
                    // Points at the same entryaddress.txt that the hex tool's -e argument names.
                    args[i + 1] = "\"%~1\\%~2\\entryaddress.txt\"";
                }

                sb.Append(args[i]).Append(" ");
            }
        }
        #endregion
        #endregion
    }
}
