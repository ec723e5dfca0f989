/*
 * Writes an IAR project connection (.ipcf) file from the data prepared by the base export writer.
 * WriteExportXMLFile first runs base initialization and stops on its error. It then writes the
 * root element, C and assembler include paths and defines, the linker file, pre/post-build
 * commands and file groups. For IAR 7.10 and later it also writes the device name and linker
 * options, and the newer schema is used for validation. Most paths are made relative and prefixed
 * with $PROJ_DIR$ so that IAR resolves them against its project directory.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.Db.DeviceDb.Catalog;
using static NorleNo.JalneMex.CyAutoPmInternalExport;

namespace NorleNo.Common.ProjMgmt.IDE
{
    public class CyIARConnectionXMLWriter: CyExportXMLWriter
    {
        #region Member Fields

        /// <summary>
        /// Passed to the base writer as the output file extension.
        /// </summary>
        public const string IARProjectConnectionExt = ".ipcf";

        /// <summary>
        /// Both schema paths are relative to the install location; the constructor picks one by IAR
        /// version.
        /// </summary>
        private const string DTDPathv1_1 = "dtd\\iarprojectconnection_1.1.xsd";
        private const string DTDPathv1_5 = "dtd\\IarProjectConnection_1_5.xsd";

        // XML tags
        private const string ProjectConnectionXMLStart = "iarProjectConnection";
        
        // IAR macros
        private const string IARProjectDirMacro = "$PROJ_DIR$";
        /// <summary>
        /// These macros are passed as arguments to the post-build batch file; IAR expands them at
        /// build time.
        /// </summary>
        private const string IARTargetMacro = "$TARGET_PATH$";
        private const string IARTargetDirMacro = "$TARGET_DIR$";
        private const string IARToolkitDirMacro = "$TOOLKIT_DIR$";
        private const string IARBuildConfigMacro = "$CONFIG_NAME$";

        private CyVersion m_version;
        /// <summary>
        /// Threshold version; the connection file features at or above it are controlled by
        /// UsePost710Features.
        /// </summary>
        private static CyVersion m_version7_10 = new CyVersion(7, 10);

        #endregion

        #region Properties

        /// <summary>
        /// True when the target version is 7.10 or newer; version 7.10 itself counts as post-7.10.
        /// </summary>
        private bool UsePost710Features
        {
            get { return (m_version7_10.CompareTo(m_version) <= 0); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The base receives an empty schema path, which is replaced right away once m_version is
        /// known.
        /// </summary>
        public CyIARConnectionXMLWriter(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData exportData, CyVersion version,
                                        CyDcProcessor proc = null)
                : base(proj, exportData, IARProjectConnectionExt, string.Empty, proc)
        {
            m_version = version;
            if (UsePost710Features)
                DTDFilePath = DTDPathv1_5;
            else
                DTDFilePath = DTDPathv1_1;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Only XmlException is turned into the resource error; other exceptions from creating or
        /// writing the file propagate.
        /// </summary>
        public override CyErr WriteExportXMLFile()
        {
            CyErr result = base.WriteExportXMLFile();

            if (!result.IsOk)
                return result;

            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(XMLOutputFile, settings))
                {
                    writer.WriteStartElement(ProjectConnectionXMLStart);

                    writer.WriteAttributeString("name", Project.DisplayName);
                    writer.WriteAttributeString("version", "1.1");

                    if (UsePost710Features)
                        WriteDeviceName(writer);

                    WriteIncPath(writer, "includePath");
                    WriteDefines(writer, "defines");
                    WriteIncPath(writer, "asmIncludePath");
                    WriteDefines(writer, "asmDefines");

                    WriteLinkerScript(writer);

                    WritePrePostBuildSteps(writer);

                    if (UsePost710Features)
                        WriteLinkerOptions(writer);

                    WriteFiles(writer);

                    writer.WriteEndElement();
                }
            }
            catch (XmlException)
            {
                result = new CyErr(CyPrjMgmtResource.FailedToParse3rdPartyXML);
            }

            return result;
        }

        /// <summary>
        /// Writes nothing when the export data has no library list for "ARM IAR Generic". Otherwise
        /// it writes an extraOptions block with -DCyTemp, then linkerExtraOptions holding each
        /// library under $PROJ_DIR$. The block ends with only those linker arguments that start
        /// with "--keep" or "--diag_suppress"; an argument such as "--config x.icf" is left out.
        /// </summary>
        private void WriteLinkerOptions(XmlWriter writer)
        {
            IList<string> mapping;
            Info.Project.GetLibraryFilePaths().TryGetValue("ARM IAR Generic", out mapping);
            const string CyTempDefine = "-DCyTemp";
            if (mapping == null)
                return;

            writer.WriteStartElement("extraOptions");
            writer.WriteElementString("arg", CyTempDefine);
            writer.WriteEndElement();

            writer.WriteStartElement("linkerExtraOptions");
            foreach (string library in mapping)
            {
                string path = Path.Combine(IARProjectDirMacro, library);
                writer.WriteElementString("arg", path);
            }

            // the simple linker options with no paths in it
            var extraOptions = GetLinkerArguments().Where(s => s.StartsWith("--keep") ||
                                                              s.StartsWith("--diag_suppress"));
            foreach (string options in extraOptions)
                writer.WriteElementString("arg", options);

            writer.WriteEndElement();

        }

        /// <summary>
        /// When the device has more than one usable processor, the processor's short name is
        /// appended to the part number with a leading "C" removed, so a short name "CX" adds "X".
        /// Processor must then be non-null.
        /// </summary>
        private void WriteDeviceName(XmlWriter writer)
        {
            string part = Project.SelectedDevice.PartNumber;
            string suffix = string.Empty;
            if (Project.SelectedDevice.UsableProcessors.Count > 1)
            {
                suffix = Processor.Type.ToShortString(false);
                if (suffix.StartsWith("C"))
                    suffix = suffix.Substring(1);
            }

            writer.WriteStartElement("device");
            writer.WriteElementString("name", part + suffix);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Build script paths are made persistent relative to the virtual directory and prefixed
        /// with $PROJ_DIR$. For MxS40 devices the file names include the processor and the build
        /// tool argument is "iar"; otherwise an empty quoted string is passed. The post-build
        /// argument order (target, project dir, target dir, toolkit dir, build tool, configuration)
        /// is the order the script receives.
        /// </summary>
        private void WritePrePostBuildSteps(XmlWriter writer)
        {
            string exportDirPath = CyIdeUtils.GetExportDirPath(Project);
            string prebuildPath = Path.Combine(exportDirPath, "prebuild.bat");
            string postbuildpath = Path.Combine(exportDirPath, "postbuild.bat");
            string buildTool = string.Empty;

            if (CyDcUtils.IsMxS40(Project.SelectedDevice))
            {
                prebuildPath = Path.Combine(exportDirPath, Project.GetFileNameWithProc(Processor, prebuildPath));
                postbuildpath = Path.Combine(exportDirPath, Project.GetFileNameWithProc(Processor, postbuildpath));
                buildTool = "iar";
            }

            var pathUtil = CyApp.GetCurrentApp().PathUtil;
            prebuildPath = pathUtil.CreatePersistent(prebuildPath, Project.VirtualDirectoryName);
            postbuildpath = pathUtil.CreatePersistent(postbuildpath, Project.VirtualDirectoryName);

            prebuildPath = Path.Combine(IARProjectDirMacro, prebuildPath);
            postbuildpath = Path.Combine(IARProjectDirMacro, postbuildpath);

            // A preBuild command is written only for loadable variants; postBuild is always
            // written.
            bool hasPreBuild = (Project.BuildVariation == DralaLixProjectVariation.Loadable ||
                                Project.BuildVariation == DralaLixProjectVariation.LoadableAndBootloader);

            if (hasPreBuild)
            {
                writer.WriteStartElement("preBuild");
                writer.WriteElementString("command", "\"" + prebuildPath + "\" \"" + IARProjectDirMacro + "\"");
                writer.WriteEndElement();
            }

            writer.WriteStartElement("postBuild");
            writer.WriteElementString("command", "\"" + postbuildpath + "\" " +
                                                 "\"" + IARTargetMacro + "\" " +
                                                 "\"" + IARProjectDirMacro + "\" " +
                                                 "\"" + IARTargetDirMacro + "\" " +
                                                 "\"" + IARToolkitDirMacro + "\" " +
                                                 "\"" + buildTool + "\" " +
                                                 "\"" + IARBuildConfigMacro + "\"");
            writer.WriteEndElement();
        }

        /// <summary>
        /// Uses the first linker file for "ARM IAR Generic"; without one, no linkerFile element is
        /// written.
        /// </summary>
        private void WriteLinkerScript(XmlWriter writer)
        {
            CyIdeExportDataLinkerFile linkerFile = LinkerFiles.Find(d => d.Toolchain == "ARM IAR Generic");
            if (linkerFile == null)
                return;

            string path = Path.Combine(IARProjectDirMacro, linkerFile.Path);
            writer.WriteStartElement("linkerFile");
            writer.WriteElementString("override", "true");
            writer.WriteElementString("path", path);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Called twice, for C and assembler, with the same paths. The build context is the IAR
        /// generic toolchain, the current Processor and the "Release" configuration. The non-PDL
        /// include paths are chosen under the same condition Initialize uses for generated files.
        /// </summary>
        private void WriteIncPath(XmlWriter writer, string marker)
        {
            var pathUtil = CyApp.GetCurrentApp().PathUtil;

            writer.WriteStartElement(marker);
            CyBuildContext context = new CyBuildContext(CyToolchainMgr.TOOLCHAIN_GUID_ARM_IAR_GENERIC, Processor, "Release");
            IEnumerable<string> incPaths;
            if (Project.SelectedDevice.UsesDriverStyleApis() && Project.ExportSettings.GetSetting(TargetIde.IAR) == Setting.ExportNoPdl)
                incPaths = Project.GetNonPdlIncPaths(context);
            else
                incPaths = Project.GetStdIncPaths(context);
            foreach (string s in incPaths)
            {
                string persistent = pathUtil.CreatePersistent(s, Project.VirtualDirectoryName);
                persistent = Path.Combine(IARProjectDirMacro, persistent);
                writer.WriteElementString("path", persistent);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Processor.ID is read unconditionally, so this method needs a non-null Processor. NDEBUG
        /// and CY_CORE_ID come first, followed by the project's additional defines.
        /// </summary>
        private void WriteDefines(XmlWriter writer, string marker)
        {
            writer.WriteStartElement(marker);
            writer.WriteElementString("define", "NDEBUG");
            string coreID = string.Format("{0}={1}", "CY_CORE_ID", Processor.ID);
            writer.WriteElementString("define", coreID);
            foreach (string define in Project.AdditionalDefines)
                writer.WriteElementString("define", define);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one group per entry in Files and filters each file again to those with no
        /// toolchains or the IAR toolchain. A group is still written when it is empty or when every
        /// file in it is filtered out.
        /// </summary>
        private void WriteFiles(XmlWriter writer)
        {
            writer.WriteStartElement("files");

            foreach (var filesInFolder in Files)
            {
                writer.WriteStartElement("group");
                writer.WriteAttributeString("name", filesInFolder.Key);

                foreach (var file in filesInFolder.Value)
                {
                    if (file.Toolchains == null || file.Toolchains.Count == 0 ||
                        file.Toolchains.Contains("ARM IAR Generic"))
                    {
                        string path = Path.Combine(IARProjectDirMacro, file.Path);
                        writer.WriteElementString("path", path);
                    }
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        #endregion
    }
}
