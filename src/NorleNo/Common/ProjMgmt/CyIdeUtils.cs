/*
 * Static helpers for exporting a project to external IDEs. They build file paths for library,
 * application and workspace projects, name and copy IDE templates, and work out the flash and SRAM
 * ranges a generated project should use. They also merge delimited setting lists, map toolchain
 * GUIDs to a base toolchain, and read and write XML project files. Other helpers redirect
 * component-library references to the installed library tree and decide which operating systems an
 * IDE target supports. The class keeps no state; each helper reads only its arguments and the
 * current application or project, so the helpers can be called in any order.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.Model;

#endregion

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// General IDE utilities.
    /// </summary>
    internal class CyIdeUtils
    {
        /// <summary>
        /// The constructor is protected, so outside code cannot create instances, and every member
        /// shown here is static.
        /// </summary>
        protected CyIdeUtils()
        {
        }

        #region Public static helper methods

        /// <summary>
        /// Gets the library project path from the project's virtual name and
        /// the legacy name of the selected device's family.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="projectFileExt">Extension of the project file</param>
        /// <returns></returns>
        internal static string GetLibProjectPath(CyPrjMgmtProjectPrivoNoExe project, string projectFileExt)
        {
            // The virtual name is taken as a full path: its directory and its file name both feed
            // the library path built by the overload below.
            var prjCanonicalName = project.VirtualName;
            // virtual would be the name we want should we have to create the library
            var famCompName = project.SelectedDevice.MarketingSeries.MarketingFamily.LegacyName;

            return GetLibProjectPath(prjCanonicalName, famCompName, projectFileExt);
        }

        /// <summary>
        /// Gets the library project path.
        /// </summary>
        /// <param name="prjCanonicalName">Name of the project path.</param>
        /// <param name="famCompName">Name of the fam comp.</param>
        /// <param name="projectFileExt">Extension of the project file</param>
        /// <returns></returns>
        internal static string GetLibProjectPath(string prjCanonicalName, string famCompName, string projectFileExt)
        {
            // Only the file name loses its extension here; the directory is split off separately
            // so the library project sits beside the design project.
            var name = Path.GetFileNameWithoutExtension(prjCanonicalName);
            var dev = famCompName;
            // For example, "C:/w/Design.cyprj" with family "PrivoNo5" and extension ".cyprj" gives
            // "C:/w/Design_PrivoNo5lib.cyprj".
            var libName = name + "_" + dev + "lib" + projectFileExt;
            // For a bare file name such as "Design.cyprj", the directory is empty and Combine
            // returns just the library file name.
            var dir = Path.GetDirectoryName(prjCanonicalName);
            libName = Path.Combine(dir, libName);

            return libName;
        }

        /// <summary>
        /// Gets the template dir.
        /// </summary>
        /// <value>The template dir.</value>
        internal static string TemplateDir
        {
            get
            {
                CyErr err;
                var app = NorleNo.Common.Base.CyApp.GetCurrentApp();
                // The relative template folder is resolved against the install location each time
                // the property is read, so the result follows the running application's install.
                var privonoTmplDir = app.PathUtil.CreateCanonical("templates/ide/Projects", app.InstallLocation, out err);
                return privonoTmplDir;
            }
        }

        /// <summary>
        /// Gets the name of the template file.
        /// </summary>
        /// <param name="ide">The ide.</param>
        /// <param name="archName">Name of the arch.</param>
        /// <param name="baseName">Name of the base.</param>
        /// <returns></returns>
        internal static string GetTemplateFile(CyIDE ide, string archName, string baseName)
        {
            // The IDE enum name starts the name. For example, ide uVision, arch "ARM" and base
            // "Tmpl.uvproj" give "uVision_ARM_Tmpl.uvproj"; a null or empty arch gives
            // "uVision_Tmpl.uvproj".
            string fileName = ide.ToString() + "_";
            if (!string.IsNullOrEmpty(archName))
            {
                fileName = fileName + archName + "_";
            }

            fileName += baseName;

            return fileName;
        }

        /// <summary>
        /// Copies the template file.
        /// </summary>
        /// <param name="src">The SRC.</param>
        /// <param name="dst">Name of the DST.</param>
        /// <returns></returns>
        internal static CyErr CopyTemplateFile(string src, string dst)
        {
            CyErr error;

            // An existing destination is never replaced: the method returns an error naming the
            // file, and the result of the existence check is discarded.
            if (CyFile.Exists(dst, out error))
            {
                return new CyErr("File '{0}' already exists.", dst);
            }
            else
            {
                error = NorleNo.Common.Base.CyFile.Copy(src, dst, false);
            }

            return error;
        }

        /// <summary>
        /// Gets the available memory.
        /// </summary>
        /// <param name="project">The project</param>
        /// <param name="flsAddr">The fls addr.</param>
        /// <param name="flsSize">Size of the FLS.</param>
        /// <param name="sramAddr">The SRAM addr.</param>
        /// <param name="sramSizeBytes">The SRAM size bytes.</param>
        internal static void GetAvailableMemory(CyPrjMgmtProjectPrivoNoExe project, out uint flsAddr, out uint flsSize,
            out uint sramAddr, out uint sramSizeBytes)
        {
            project.GetFlashStartEndBytes(out flsAddr, out flsSize);
            // The project reports the first and last flash byte, with the last byte inclusive,
            // hence the +1. For example, start 0 and end 0x3FFFF give a size of 0x40000.
            flsSize = flsSize + 1 - flsAddr;

            GetSram(project.SelectedDevice, out sramAddr, out sramSizeBytes);
        }

        /// <summary>
        /// Gets the sram.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="sramAddr">The sram addr.</param>
        /// <param name="sramSizeBytes">The sram size bytes.</param>
        public static void GetSram(ICyDcDevice device, out uint sramAddr, out uint sramSizeBytes)
        {
            // The SRAM size always comes from the device catalog, while the start address depends
            // on the family branch below.
            CyBlockRegMap map = device.RegisterMap;
            // Stays zero for PrivoNo 3, for unrecognised families, and for MxS40 parts that have no
            // "SRAM0" block.
            sramAddr = 0;
            // The catalog gives the size in kilobytes, so 32 becomes 32768 bytes.
            sramSizeBytes = device.GetResource(CyDevCatRsc.SRAM_KB).UintValue * 1024;
            // The generic "SRAM" block is looked up before the family is known; the MxS40 branch
            // replaces it with "SRAM0".
            var sram = map.GetBlockByName("SRAM");
            // The family tests run in order and the first match wins, so a device matching more
            // than one test takes the earlier branch.
            if (CyDcUtils.IsM0S8(device))
            {
                sramAddr = sram.Address;
            }
            else if (CyDcUtils.IsPrivoNo5(device))
            {
                // looking for the stack region specifically (privono5 sram block has 3 regions: reserved, stack, heap.
                uint sramStartAddr = sram.Address;
                uint sramStackSizeBytes = sram.Size;
                // The device's SRAM is centred in the register-map block. For example, a block at
                // 0x20000000 of size 0x10000 with 32 KB of SRAM gives a midpoint of 0x20008000,
                // and subtracting 16 KB gives a start of 0x20004000.
                uint tmpAddr = sramStartAddr + (sramStackSizeBytes/2);
                sramAddr = tmpAddr - (sramSizeBytes/2);
            }
            else if (CyDcUtils.IsPrivoNo3(device))
            {
                sramAddr = 0;
            }
            else if(CyDcUtils.IsMxS40(device))
            {
                sram = map.GetBlockByName("SRAM0");
                if (sram != null)
                {
                    sramAddr = sram.Address;
                }
            }
        }

        /// <summary>
        /// Merges two delimited lists: every entry of set2 comes first, in its order, followed by
        /// each entry of set1 that does not appear in set2. For example, "a;b;c" and "b;d" with ';'
        /// give "b;d;a;c".
        /// </summary>
        internal static string CombineStringLists(string set1, string set2, char delimiter)
        {
            char[] delim = {delimiter};

            // RemoveEmptyEntries drops empty items, so doubled or trailing delimiters add nothing.
            // A null argument throws here, because Split is called on it.
            var s1 = set1.Split(delim, StringSplitOptions.RemoveEmptyEntries);
            var s2 = set2.Split(delim, StringSplitOptions.RemoveEmptyEntries);
            // Repeats inside set2 are kept, and a value repeated in set1 but absent from set2 is
            // added once per occurrence. Matching uses case-sensitive string equality.
            var combined = new List<string>(s2);
            foreach (var p in s1)
            {
                bool foundIt = false;
                foreach (var inclp in s2)
                {
                    if (p == inclp)
                    {
                        foundIt = true;
                        break;
                    }
                }

                if (!foundIt)
                {
                    combined.Add(p);
                }
            }

            var sb = new StringBuilder();
            // The delimiter is written only between items, never after the last one, and an empty
            // merge yields an empty string.
            for (var i = 0; i < combined.Count; i++)
            {
                sb.Append(combined[i]);
                if (i < combined.Count - 1)
                {
                    sb.Append(delimiter);
                }
            }

            return sb.ToString();
        }

        internal static void AddNodeSettingToDict(XmlDocument document, Dictionary<string, List<XmlNode>> settings, string key, string xpath)
        {
            // Any list already stored under the key is replaced rather than extended. An XPath
            // that matches nothing leaves an empty list under the key.
            settings[key] = new List<XmlNode>();
            foreach (XmlNode sNode in document.SelectNodes(xpath))
            {
                settings[key].Add(sNode);
            }
        }

        internal static string GetExportDirPath(CyPrjMgmtProject proj)
        {
            // The path is built from the project's virtual directory, unlike the absolute variant
            // below, which starts from the project's real directory.
            var dirName = Path.Combine(proj.VirtualDirectoryName, "Export");
            return dirName;
        }

        internal static CyAbsPath GetExportDirAbsPath(CyPrjMgmtProject proj)
        {
            var wspaceDir = proj.DirectoryName;
            var dirName = wspaceDir.Append("Export").Value;
            return dirName;
        }

        internal static CyBaseToolchain GetBaseToolchain(Guid toolchainId)
        {
            CyBaseToolchain toolchain;
            // Both 8051 PK51 GUIDs, generic and shipped, map to the same C51 base toolchain.
            if (toolchainId == CyToolchainMgr.TOOLCHAIN_GUID_8051_PK51_GENERIC || 
                toolchainId == CyToolchainMgr.TOOLCHAIN_GUID_8051_PK51_SHIPPED)
            {
                toolchain = CyBaseToolchain.C51;
            }
            else if (toolchainId == CyToolchainMgr.TOOLCHAIN_GUID_ARM_MDK_GENERIC)
            {
                toolchain = CyBaseToolchain.MDK;
            }
            else if (toolchainId == CyToolchainMgr.TOOLCHAIN_GUID_ARM_IAR_GENERIC)
            {
                toolchain = CyBaseToolchain.IAR;
            }
            else if (toolchainId == CyToolchainMgr.TOOLCHAIN_GUID_ARM_GCC_GENERIC)
            {
                toolchain = CyBaseToolchain.GCC;
            }
            else
            {
                // Any GUID not listed, including Guid.Empty, falls back to GCC, the same result as
                // the explicit GCC GUID.
                toolchain = CyBaseToolchain.GCC;
            }
            return toolchain;
        }

        internal static CyErr LoadDocument(string fileName, out XmlDocument document)
        {
            CyErr err = CyErr.Ok;
            document = new XmlDocument();
            // With no resolver, the load fetches no external DTDs or entities named in the file.
            document.XmlResolver = null;
            try
            {
                using (StreamReader reader = new StreamReader(fileName))
                {
                    document.Load(reader);
                }

                // The flag is set only after loading, so whitespace in the file is not kept in the
                // loaded tree; it affects only later saves of this document.
                document.PreserveWhitespace = true;
            }
            catch (Exception e)
            {
                // Any read or parse failure becomes an error value rather than an exception. The
                // message always names the uVision product, whatever the file type, and the caller
                // receives an empty document.
                err = new CyErr("Unable to read {0} project file '{1}' : {2}.", CyIDEExportManager.UVisionProductName, fileName, e.Message);
            }
            return err;
        }

        internal static CyErr SaveDocument(XmlDocument document, string fileName)
        {
            CyErr err = CyErr.Ok;
            try
            {
                // The first pass writes indented UTF-8 with no byte-order mark, LF line endings
                // and no XML declaration.
                var xmlSetting = new XmlWriterSettings();
                xmlSetting.Indent = true;
                xmlSetting.Encoding = new UTF8Encoding(false);
                xmlSetting.NewLineChars = "\n";
                xmlSetting.CloseOutput = true;
                xmlSetting.OmitXmlDeclaration = true;
                // CloseOutput closes the file when the writer is disposed. The file must be closed
                // before it is reopened for the second pass below.
                using (XmlWriter writer = XmlWriter.Create(fileName, xmlSetting))
                {
                    document.Save(writer);
                }
                
                // add "standalone='no'" to xml declaration
                XmlDocument document1 = new XmlDocument();
                document1.XmlResolver = null;
                using (StreamReader reader = new StreamReader(fileName))
                {
                    // Unlike LoadDocument, whitespace preservation is switched on before the load,
                    // so the indentation written by the first pass survives the re-save.
                    document1.PreserveWhitespace = true;
                    document1.Load(reader);
                }
                XmlProcessingInstruction processNode = document1.CreateProcessingInstruction("xml",
                    "version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\" ");
                // The declaration with standalone="no" is inserted as the document's first child,
                // ahead of the root, and the file is overwritten a second time.
                document1.InsertBefore(processNode, document1.FirstChild);
                document1.Save(fileName);

            }
            catch (Exception e)
            {
                // A failure in either pass is reported as one error. After a failure in the second
                // pass, the file is left as the first pass wrote it.
                err = new CyErr("Unable to update project '{0}' : {1}.", fileName, e.Message);
            }
            return err;
        }

        /// <summary>
        /// replace project shipped libraries with what is installed
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dst"></param>
        /// <returns></returns>
        internal static CyErr MapPath(string src, out string dst)
        {
            dst = src;
            bool found = false;
            // The file name is lowercased so the switch matches regardless of case; the
            // replacement short names keep their own casing.
            var fileName = Path.GetFileName(src).ToLower();
            switch (fileName)
            {
                case "cycomponentlibrary.a":
                    found = true;
                    fileName = "CyCompLib.a";
                    break;
                case "cycomponentlibrary.lib":
                    found = true;
                    fileName = "CyCompLib.lib";
                    break;
                case "cycomponentlibraryupdates.a":
                    found = true;
                    fileName = "CyCompLibUpdate.a";
                    break;
                case "cycomponentlibraryupdates.lib":
                    found = true;
                    fileName = "CyCompLibUpdate.lib";
                    break;
                case "cyannotationlibrary.a":
                    found = true;
                    fileName = "CyAnnLib.a";
                    break;
                case "cyannotationlibrary.lib":
                    found = true;
                    fileName = "CyAnnLib.lib";
                    break;
                case "cyreferencelibrary.a":
                    found = true;
                    fileName = "CyRefLib.a";
                    break;
                case "cyreferencelibrary.lib":
                    found = true;
                    fileName = "CyRefLib.lib";
                    break;
                case "refcompsamples.a":
                    found = true;
                    fileName = "RefCompSamples.a";
                    break;
                case "refcompsamples.lib":
                    found = true;
                    fileName = "RefCompSamples.lib";
                    break;
            }
            // A recognised name is redirected only when its directory lies inside the installed
            // CyComponentLibrary.cylib tree. Otherwise dst stays equal to src, and the method
            // returns Ok either way.
            if (found)
            {
                string srcDir = Path.GetDirectoryName(src);
                // Slashes are made uniform on both sides so the prefix test and the substring
                // length compare like with like.
                srcDir = CyPathUtil.MakeSlashesUniform(srcDir);
                string installDir = CyPathUtil.MakeSlashesUniform(CyApp.GetCurrentApp().InstallLocation);
                string srcBaseDir = Path.Combine(installDir, "privono/content/CyComponentLibrary/CyComponentLibrary.cylib/");
                srcBaseDir = CyPathUtil.MakeSlashesUniform(srcBaseDir);
                if (srcDir.StartsWith(srcBaseDir, StringComparison.OrdinalIgnoreCase))
                {
                    // The part of the path below the library tree is kept. For example,
                    // ".../CyComponentLibrary.cylib/Gcc/Debug/CyComponentLibrary.a" maps to
                    // "<install>/lib/Gcc/Debug/CyCompLib.a".
                    string subDir = srcDir.Substring(srcBaseDir.Length);
                    string dstDir = Path.Combine(Path.Combine(installDir, "lib"), subDir);
                    dst = Path.Combine(dstDir, fileName);
                }
            }

            return CyErr.Ok;
        }

        internal static string CreateAppPrjPath(CyIDE ide, string location, string appName)
        {
            // IDEs with no case here, including CmsisPack, keep ".unknown". ChangeExtension
            // replaces any extension the name already has, so "App.c" with uVision becomes
            // "App.uvproj" under the location.
            string ext = ".unknown";
            switch (ide)
            {
                case CyIDE.uVision:
                    ext = ".uvproj";
                    break;
                case CyIDE.uVisionSoftwarePack:
                    ext = ".gpdsc";
                    break;
                case CyIDE.Makefile:
                    ext = ".mk";
                    break;
                case CyIDE.EWA:
                    ext = ".ewp";
                    break;
                case CyIDE.CmsisPack:
                    break;
            }

            appName = Path.ChangeExtension(appName, ext);
            appName = Path.Combine(location, appName);
            return appName;
        }

        internal static string CreateWksPath(CyIDE ide, string location, string wksName)
        {
            // Makefile, CmsisPack and any IDE not listed get a ".unknown" workspace file. Both
            // uVision variants share the ".uvmpw" multi-project workspace extension.
            string ext = ".unknown";
            switch (ide)
            {
                case CyIDE.uVision:
                    ext = ".uvmpw";
                    break;
                case CyIDE.uVisionSoftwarePack:
                    ext = ".uvmpw";
                    break;
                case CyIDE.EWA:
                    ext = ".eww";
                    break;
                case CyIDE.Makefile:
                    break;
                case CyIDE.CmsisPack:
                    break;
            }

            wksName = Path.ChangeExtension(wksName, ext);
            wksName = Path.Combine(location, wksName);
            return wksName;
        }

        internal static string GetCompNameFromLibPath(string libPath)
        {
            // An empty string is the only failure result: it is returned when no project factory
            // is registered, when the library cannot be opened, or when the component-name lookup
            // reports an error.
            string compName = String.Empty;
            var prjFactory = CyPrjMgmtPrjFactory.GetAppPlugin();
            if (prjFactory != null)
            {
                var res = prjFactory.GetProjectInstanceFromPath(libPath);
                if (res.IsOk)
                {
                    CyErr err;
                    compName = CyPrjMgmtPrjFactory.GetComponentName(res.Value, libPath, out err);
                    if (err.IsNotOk)
                    {
                        compName = String.Empty;
                    }
                }
            }

            return compName;
        }

        internal static IEnumerable<CyOS> OSSupportForIDE(CyIDE ide)
        {
            // This is an iterator, so nothing runs until the result is enumerated. Eclipse,
            // Makefile and CmsisPack yield three systems; every other IDE yields Windows only.
            switch (ide)
            {
                case CyIDE.Eclipse:
                case CyIDE.Makefile:
                case CyIDE.CmsisPack:
                    yield return CyOS.Windows;
                    yield return CyOS.Linux;
                    yield return CyOS.MacOS;
                    break;
                case CyIDE.uVision:
                default:
                    yield return CyOS.Windows;
                    break;
            }            
        }

        internal static bool IsDownstreamBuildProcessor(CyDcProcessor processor, CyPrjMgmtProjectPrivoNoExe proj, out string firstProcName)
        {
            var ret = false;
            
            // A project with no workspace is judged by its "Release" build order.
            var currentConfig = proj.Workspace != null ? proj.Workspace.CurrentConfig : "Release";
            var sortedBuildOrder = CyPrjMgr.GetSortedBuildOrder(proj, currentConfig);
            // The first processor's name is always returned, even when the result is false. An
            // empty build order makes First throw, so at least one build entry is required.
            firstProcName = sortedBuildOrder.First().Processor.GetSerializationName();
            // A processor counts as downstream only when more than one build entry exists and it
            // equals the processor built last; a null processor or a single-entry order gives
            // false.
            if (sortedBuildOrder.Count > 1)
            {
                var lastBuild = sortedBuildOrder.Last();
                var lastBuildProc = lastBuild.Processor;
                if (processor != null && processor == lastBuildProc)
                {
                    ret = true;
                }
            }

            return ret;
        }

        #endregion
    }
}
