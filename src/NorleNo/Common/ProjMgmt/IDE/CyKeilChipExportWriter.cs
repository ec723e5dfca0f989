/*
 * Writes a project-import XML file for Keil MDK, but only after the base export writer's own step
 * succeeds. Inside one Project element it writes, in a fixed order: the Keil toolset name mapped
 * from the project's toolchain, the device part number, the pre- and post-build commands, the
 * include path, the scatter (linker) file, the SVD file, fixed NDEBUG defines, the linker options
 * and the grouped file list. A toolchain that Keil cannot use ends the write with an error.
 * Include paths come from the -I switches in the compiler tool's option string, or from the
 * project's standard include paths if there are none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt.IDE
{
    public class CyKeilChipExportWriter : CyExportXMLWriter
    {
        /// <summary>
        /// Passes the .xml extension and the project_import.xsd schema path under the dtd folder to
        /// the base export writer.
        /// </summary>
        public CyKeilChipExportWriter(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
            : base(proj, data, ".xml", Path.Combine("dtd",  "project_import.xsd"))
        {
        }

        public override CyErr WriteExportXMLFile()
        {
            // If the base step fails, its error is returned as is and no Keil XML is written.
            CyErr ret = base.WriteExportXMLFile();
            if (ret.IsOk)
            {
                try
                {
                    var settings = new XmlWriterSettings();
                    settings.Indent = true; // For nice looking output file
                    using (var writer = XmlWriter.Create(XMLOutputFile, settings))
                    {
                        writer.WriteStartElement("Project");

                        // GetToolchain sets ret through its out parameter, so an invalid toolchain
                        // returns that error from inside the using block.
                        string toolsetName = GetToolchain(Data.Toolchain, out ret);
                        if (ret.IsNotOk)
                        {
                            return ret;
                        }
                        writer.WriteElementString("ToolsetName", toolsetName);
                        writer.WriteElementString("Device", Info.Device.PartNumber);
                        WritePrePostBuildSteps(writer);
                        var includePath = GetIncludePath();

                        writer.WriteElementString("IncludePath", includePath);
                        var scatterFile = GetLinkerFile(Data.Toolchain);
                        writer.WriteElementString("ScatterFile", scatterFile);
                        // The SVD path is built from the project's virtual directory name joined
                        // with the file name the project reports.
                        var svdFile = Path.Combine(Project.VirtualDirectoryName, Project.GetSvdFileName());
                        writer.WriteElementString("SFDFile", svdFile);

                        // Both define lists are fixed to NDEBUG, whatever the project's
                        // configuration is.
                        writer.WriteElementString("CDefines", "NDEBUG");
                        writer.WriteElementString("AsmDefines", "NDEBUG");

                        WriteLinkerOptions(writer);

                        WriteFiles(writer);

                        writer.WriteEndElement();
                    }
                }
                catch (XmlException e)
                {
                    // Only XmlException becomes a chip-export error that names the project; any
                    // other exception leaves this method unhandled.
                    ret = new CyErr(CyPrjMgmtResource.FailedToWriteChipExportXML, Project.DisplayName, e.Message);
                }
            }
            return ret;
        }

        private void WritePrePostBuildSteps(XmlWriter writer)
        {
            // Both batch files are expected in the export directory, and their paths are made
            // persistent relative to the project's virtual directory.
            string exportDir = CyIdeUtils.GetExportDirPath(Project);
            string prePath = Path.Combine(exportDir, "prebuild.bat");
            string postPath = Path.Combine(exportDir, "postbuild.bat");
            CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
            prePath = pathUtil.CreatePersistent(prePath, Project.VirtualDirectoryName);
            postPath = pathUtil.CreatePersistent(postPath, Project.VirtualDirectoryName);
            pathUtil.CreatePersistent(exportDir, Project.VirtualDirectoryName);

            // Write out pre/post build events even if they don't exist, in case user adds after export
            writer.WriteStartElement("User");
            // BeforeBuild1 is written only for the Loadable and LoadableAndBootloader build
            // variations, while AfterBuild1 is always written.
            if (Project.BuildVariation == DralaLixProjectVariation.Loadable ||
                Project.BuildVariation == DralaLixProjectVariation.LoadableAndBootloader)
            {
                writer.WriteStartElement("BeforeBuild1");
                writer.WriteAttributeString("Dos16Mode", "false");
                // The prebuild command gets "$L", in quotes, as its single argument.
                writer.WriteValue(string.Format(prePath + " \"$L\""));
                writer.WriteEndElement();
            }

            writer.WriteStartElement("AfterBuild1");
            writer.WriteAttributeString("Dos16Mode", "false");
            string buildExt = string.Empty;
            if (Data.Toolchain == "ARM GCC Generic")
            {
                buildExt = ".elf";
            }
            // For ARM GCC Generic the first argument becomes "#L.elf", and for every other
            // toolchain it is "#L"; "$L" follows as the second argument.
            writer.WriteValue(string.Format(postPath + " \"#L{0}\" \"$L\"", buildExt));
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds one space-separated option string from the library paths listed for the current
        /// toolchain, with backslashes turned into forward slashes. For ARM MDK Generic, any linker
        /// arguments that start with --keep are added after them. For example, lib\x.lib plus
        /// --keep=vec gives "lib/x.lib --keep=vec".
        /// </summary>
        private void WriteLinkerOptions(XmlWriter writer)
        {
            var linkerOptsSb = new StringBuilder();

            CyDictionary<string, IList<string>> libPaths = Info.Project.GetLibraryFilePaths();
            List<string> paths = new List<string>();
            // An empty dictionary, or one without an entry for this toolchain, means no libraries.
            if (libPaths.Count != 0 && libPaths.ContainsKey(Data.Toolchain))
            {
                // The library list is copied, so the loop below never works on the project's own
                // dictionary entry.
                paths = new List<string>(libPaths[Data.Toolchain]);
            }

            foreach (string path in paths)
            {
                linkerOptsSb.Append(path.Replace('\\', '/') + " ");
            }

            // For ARM MDK, don't have APIs to get toolchain linker options, extract the
            // ones we need based on expected format.
            if (Data.Toolchain == "ARM MDK Generic")
            {
                // For ARM MDK, extract any options that start with --keep
                foreach (var inexactLib in GetLinkerArguments().Where(s => s.StartsWith("--keep")))
                {
                    linkerOptsSb.Append(inexactLib + " ");
                }
            }

            // Trim removes the trailing space left by the last append; with no libraries and no
            // --keep options, LinkOptions is empty.
            writer.WriteElementString("LinkOptions", linkerOptsSb.ToString().Trim(' '));
        }

        /// <summary>
        /// Returns the first linker file whose toolchain matches exactly. Its path is canonicalized
        /// relative to the virtual directory, and the raw path is kept if that fails. Returns an
        /// empty string when no linker file matches.
        /// </summary>
        private string GetLinkerFile(string toolchain)
        {
            string linkerPath = string.Empty;
            foreach (var linkerFile in Info.Project.GetLinkerFiles())
            {
                if (toolchain == linkerFile.Toolchain)
                {
                    CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
                    CyErr ret;
                    var simpPath = pathUtil.CreateCanonical(linkerFile.Path, Project.VirtualDirectoryName, out ret);
                    if (ret.IsOk)
                        linkerPath = simpPath;
                    else
                        linkerPath = linkerFile.Path;
                    break;
                }
            }
            return linkerPath;
        }

        /// <summary>
        /// Finds the toolchain by name and then its "compiler" tool. It splits that tool's option
        /// string with the Windows CommandLineToArgvW rules and joins the text that follows each -I
        /// with semicolons. For example, "-Iinc -Wall -Igen" gives "inc;gen".
        /// </summary>
        private string GetIncludePath()
        {
            string ret = string.Empty;
            string toolchainName = Data.Toolchain;
            var toolchain = Info.Toolchains.Find(d => d.Name == toolchainName);
            if (toolchain != null)
            {
                var compilerTool =
                    toolchain.Tools.Find(d => d.Name == "compiler");
                if (compilerTool != null)
                {
                    CyErr ret2;
                    var args = CyPInvoke.CommandLineToArgvW(compilerTool.Options, out ret2);
                    if (ret2.IsOk)
                    {
                        const string incArg = "-I";
                        List<string> argList = new List<string>(args);

                        // Check each argument.  If the "-I" switch is found, add it to the list.
                        int index = 0;
                        var list = new StringBuilder();
                        // FindIndex starts searching at index and returns -1 when no further -I
                        // argument exists, which ends the loop; the index++ below moves past the
                        // match just used.
                        while (index < argList.Count && (index = argList.FindIndex(index, d => d.StartsWith(incArg))) >= 0)
                        {
                            string item = argList[index];
                            // Only the text inside the same argument is taken, so a bare "-I"
                            // token adds an empty entry.
                            var val = item.Substring(item.IndexOf(incArg) + incArg.Length);
                            list.Append(val + ";");
                            index++;
                        }
                        ret = list.ToString().TrimEnd(';');
                    }
                }
            }

            // Couldn't find the include paths in the file, just pull from the project
            if (string.IsNullOrEmpty(ret))
            {
                // Start of with path relative to Export directory
                CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
                var includePathSB = new StringBuilder();

                // The fallback always uses the Release configuration with the project's toolchain
                // ID and the processor.
                var buildContext = new CyBuildContext(Project.ToolchainID, Processor, "Release");

                // Keil MDK can't handle escaped spaces
                foreach (var incPath in Project.GetStdIncPaths(buildContext))
                {
                    // Each standard include path is made persistent relative to the virtual
                    // directory and followed by ';', and the last semicolon is trimmed below.
                    var shortPath = pathUtil.CreatePersistent(incPath, Project.VirtualDirectoryName);
                    includePathSB.Append(shortPath + ';');
                }
                ret = includePathSB.ToString().TrimEnd(';');
            }

            return ret;
        }

        /// <summary>
        /// Convert toolchain to what Keil wants
        /// </summary>
        /// <param name="toolchain"></param>
        /// <param name="err"></param>
        /// <returns></returns>
        private string GetToolchain(string toolchain, out CyErr err)
        {
            string ret;
            err = CyErr.Ok;
            switch (toolchain)
            {
                case "ARM MDK Generic":
                    ret = "ARM";
                    break;
                case "ARM GCC Generic":
                    ret = "GCC";
                    break;
                // These two aren't valid for Keil
                case "DP8051 Keil Generic":
                // These two toolchains return a null name together with an error, and the caller
                // stops writing when it gets that error.
                case "ARM IAR Generic":
                    err =
                        new CyErr("Toolchain {0} is invalid for exporting to Keil MDK.",
                                  toolchain.ToString());
                    ret = null;
                    break;
                // Default to ARM
                default:
                    // Any toolchain name not listed above maps to ARM without an error.
                    ret = "ARM";
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Writes one Group for each entry in Files, named by its key, holding only files of build
        /// type BUILD. A file is included when it lists no toolchains or lists ARM MDK Generic or
        /// ARM GCC Generic. A group with no qualifying files is still written, with an empty Files
        /// element.
        /// </summary>
        private void WriteFiles(XmlWriter writer)
        {
            writer.WriteStartElement("Groups");

            foreach (var element in Files)
            {
                var group = element.Key;
                var files = element.Value;

                // Write Group start tag
                writer.WriteStartElement("Group");

                // Write Group Name
                writer.WriteElementString("GroupName", group);

                // Files header
                writer.WriteStartElement("Files");

                foreach (var file in files)
                {
                    // Only want normal files
                    if (file.BuildType == CyIDEExportFileBuildTypeEnum.BUILD)
                    {
                        if (file.Toolchains == null || file.Toolchains.Count == 0 ||
                            file.Toolchains.Contains("ARM MDK Generic") ||
                            file.Toolchains.Contains("ARM GCC Generic"))
                        {
                            WriteIndividualFile(writer, file);
                        }
                    }
                }

                // Write out Files end tag
                writer.WriteEndElement();
                // Closes the Group element opened at the start of this iteration.
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// FileName holds only the last path component, while FilePath keeps the full path with
        /// forward slashes.
        /// </summary>
        private void WriteIndividualFile(XmlWriter writer, CyIdeExportDataFile file)
        {
            // Start File
            writer.WriteStartElement("File");

            // Write out "FileName" element
            writer.WriteElementString("FileName", Path.GetFileName(file.Path));

            // Write out "FileType"
            var type = GetFileType(file.Path);
            // The numeric code from GetFileType is written as its decimal text.
            writer.WriteElementString("FileType", type.ToString());

            // Write out "FilePath" element
            var path = file.Path;
            path = path.Replace('\\', '/');
            writer.WriteElementString("FilePath", path);

            // End File
            writer.WriteEndElement();
        }

        private int GetFileType(string filePath)
        {
            int type = -1;

            // The extension match is case-sensitive: "main.c" gives 1, but "MAIN.C" falls to the
            // default case and gives 5.
            switch (Path.GetExtension(filePath))
            {
                case ".s":
                case ".asm":
                case ".a51":
                    // For example, "startup.s" gives 2 and "libm.a" gives 4; the starting value -1
                    // is always replaced.
                    type = 2;
                    break;
                case ".c":
                    type = 1;
                    break;
                case ".lib":
                case ".a":
                    type = 4;
                    break;
                default:
                    type = 5;
                    break;
            }

            return type;
        }
    }
}
