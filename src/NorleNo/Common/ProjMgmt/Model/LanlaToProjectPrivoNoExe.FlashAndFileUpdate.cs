/*
 * Computes device memory layouts, keeps track of generated files and applies code-generation
 * updates for a design project. Flash bounds come from the device catalog. Depending on the build
 * variation, the top of flash is reduced by a metadata block or by one row per application image.
 * Loadable builds start after the bootloader image, rounded up to a flash row, and split the
 * remaining range evenly across application images. UpdateProject moves to the application's UI
 * thread, makes sure the generated folders exist, then matches the old generated and referenced
 * files against the new sets inside a large-update bracket.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.XPath;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.DWR;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.PDL;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.Toolchains.GlobalSettings;

namespace NorleNo.Common.ProjMgmt.Model
{
    public partial class CyPrjMgmtProjectPrivoNoExe : CyPrjMgmtProjectExe, ICyPhyFolderContainer, ICyComponentManager
    {
        /// <summary>
        /// Returns true unless the Link page's "Custom Linker Script" property can be read, parses
        /// as a bool and is true. For example "True" means a custom script, while a missing
        /// property, "yes" or "False" all count as the default linker file.
        /// </summary>
        internal bool IsDefaultLinkerFile(NorleNo.Common.ProjMgmt.Model.CyBuildContext context)
        {
            CyToolChainSettings settings = GetToolChainSettings(context);
            CyRsltOrErr<string> customScript = settings.GetPropertyAsString(CyPropertyPagesEnums.Link, "Custom Linker Script");
            bool isCustom;
            return !customScript.IsOk || !bool.TryParse(customScript.Value, out isCustom) || !isCustom;
        }

        /// <summary>
        /// Looks up the middleware set for the given PDL path against the currently selected
        /// device.
        /// </summary>
        private NorleNo.Common.Base.CyRsltOrErr<NorleNo.Common.ProjMgmt.PDL.CyPdlMgr.MiddlewareSet> GetMiddlewareSet(string pdlPath)
        {
            return CyPdlMgr.GetMiddlewareSet(m_selectedDevice, pdlPath);
        }

        /// <summary>
        /// Builds a name-to-string map of every catalog resource of the selected device, keyed by
        /// the resource's enum name. A resource seen twice keeps its first value. The four
        /// memory-size resources also get a byte-count entry, so FLASH_KB yields both FLASH_KB and
        /// FLASH_BYTES.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> GetStartupValues()
        {
            Dictionary<string, string> startupValues = new Dictionary<string, string>();
            foreach (CyDevCatRsc resource in SelectedDevice.GetResources())
            {
                CyDcResource value = SelectedDevice.GetResource(resource);
                string key = resource.ToString();
                if (startupValues.ContainsKey(key))
                {
                    continue;
                }
                switch (resource)
                {
                    case CyDevCatRsc.EEPROM_KB:
                    case CyDevCatRsc.FLASH_KB:
                    case CyDevCatRsc.SFLASH_KB:
                    case CyDevCatRsc.SRAM_KB:
                        {
                            // Memory sizes are published under both the _KB name and a _BYTES
                            // name. The _KB entry keeps the device's size in kilobytes, and the
                            // _BYTES entry holds the size in bytes.
                            string bytesKey = key.Replace("_KB", "_BYTES");
                            uint size = CyDcUtils.GetMemSizeInBytes(SelectedDevice, resource);
                            // Any non-standard build variation reserves ACDMetaDataSize bytes of
                            // flash. The published FLASH_BYTES is reduced by that much, while
                            // FLASH_KB still shows the full catalog value.
                            if (resource == CyDevCatRsc.FLASH_KB && BuildVariation != DralaLixProjectVariation.Standard)
                            {
                                size -= ACDMetaDataSize;
                            }
                            startupValues.Add(key, value.StringValue);
                            startupValues.Add(bytesKey, size.ToString());
                            break;
                        }
                    default:
                        startupValues.Add(key, value.StringValue);
                        break;
                }
            }
            return startupValues;
        }

        /// <summary>
        /// Rounds the bootloader size up to the next multiple of the device's flash row size,
        /// giving the lowest address a loadable image may start at. For example a 5000-byte
        /// bootloader with 128-byte rows has remainder 8, so the start moves up by 120 to 5120. An
        /// exact multiple is returned unchanged.
        /// </summary>
        public static uint GetMinBootloadableStart(NorleNo.Common.Db.DeviceDb.Catalog.ICyDcDevice device, uint btldrSize)
        {
            uint start = btldrSize;
            uint rowSize = device.DeviceParams.FlashRowSizeBytes;
            uint remainder = start % rowSize;
            if (remainder != 0u)
            {
                start += rowSize - remainder;
            }
            return start;
        }

        /// <summary>
        /// Returns false when the bootloader data built from the hex and ELF paths is not valid,
        /// leaving startAddr at 0. Otherwise startAddr is the row-aligned minimum. A custom start
        /// address replaces it only when it is at or above that minimum; a lower one makes the
        /// result false while startAddr keeps the minimum.
        /// </summary>
        public static bool GetBootloadableStart(NorleNo.Common.Db.DeviceDb.Catalog.ICyDcDevice device, CyBootloadableBuildData loadable, string anchorDir, out uint startAddr)
        {
            CyBootloaderData bootloaderData = new CyBootloaderData(anchorDir, loadable.BootloaderHexFilePath, loadable.BootloaderElfFilePath);
            startAddr = 0u;
            bool valid = bootloaderData.IsValid;
            if (valid)
            {
                startAddr = GetMinBootloadableStart(device, bootloaderData.Size);
                if (!loadable.UseDefaultStartAddress)
                {
                    if (loadable.CustomStartAddress >= startAddr)
                    {
                        startAddr = (uint)loadable.CustomStartAddress;
                    }
                    else
                    {
                        valid = false;
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Produces an inclusive flash address range for the current build variation. Start comes
        /// from the register map's FLASH block address, or 0 if that block is missing. For a
        /// standard build at 0 with 256 KB flash, end is 262144 - 1 = 262143. Bootloader-style
        /// builds also drop ACDMetaDataSize bytes at the top.
        /// </summary>
        public NorleNo.Common.Base.CyErr GetFlashStartEndBytes(out uint startByte, out uint endByte)
        {
            CyErr err = CyErr.Ok;
            CyBootloadableBuildData loadable;
            CyBlockInst flashBlock = SelectedDevice.RegisterMap.GetBlockByName("FLASH");
            startByte = flashBlock != null ? flashBlock.Address : 0u;
            uint flashSize = CyDcUtils.GetMemSizeInBytes(SelectedDevice, CyDevCatRsc.FLASH_KB);
            endByte = startByte + flashSize;
            switch (BuildVariation)
            {
                case DralaLixProjectVariation.Standard:
                    endByte = endByte - 1u;
                    break;
                case DralaLixProjectVariation.Bootloader:
                case DralaLixProjectVariation.MultiAppBootloader:
                case DralaLixProjectVariation.Launcher:
                    endByte = endByte - ACDMetaDataSize - 1u;
                    break;
                // Loadable variations replace both bounds with the range after the bootloader
                // image. They return any error from reading the bootloadable data or from
                // computing that range.
                case DralaLixProjectVariation.Loadable:
                case DralaLixProjectVariation.LoadableAndBootloader:
                    err = GetBootloadableData(out loadable);
                    if (err.IsOk)
                    {
                        err = GetLoadableFlashStartEndBytes(loadable, out startByte, out endByte);
                    }
                    break;
            }
            return err;
        }

        /// <summary>
        /// Computes the inclusive flash range left to loadable applications. On invalid bootloader
        /// data the error is returned with startByte 0 and endByte the full flash size, not reduced
        /// by one. Otherwise start comes from the bootloader's own device row alignment and any
        /// custom address. An invalid custom address sets an error, but the end is still computed.
        /// </summary>
        internal NorleNo.Common.Base.CyErr GetLoadableFlashStartEndBytes(CyBootloadableBuildData loadable, out uint startByte, out uint endByte)
        {
            CyErr err = CyErr.Ok;
            CyBootloaderData bootloaderData = loadable.GetBootloaderData(VirtualDirectoryName);
            startByte = 0u;
            endByte = CyDcUtils.GetMemSizeInBytes(SelectedDevice, CyDevCatRsc.FLASH_KB);
            if (bootloaderData == null || !bootloaderData.IsValid)
            {
                err = new CyErr("Failed to get bootloadable start byte.");
            }
            else
            {
                ICyDcCatalog catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
                ICyDcDevice bootloaderDevice = catalog.GetDevice(bootloaderData.SelectedDeviceID);
                if (!GetBootloadableStart(bootloaderDevice, loadable, VirtualDirectoryName, out startByte))
                {
                    err = new CyErr("Specified custom start address is less than the minimum size required.");
                }
                // With one application image the top of flash keeps the metadata block; with
                // several, one flash row per image is reserved instead. For example 262144 bytes,
                // 256-byte rows and 2 images give an end of 262144 - 512 - 1 = 261631.
                if (bootloaderData.ApplicationImages <= 1)
                {
                    endByte = endByte - ACDMetaDataSize - 1u;
                }
                else
                {
                    uint rowSize = SelectedDevice.DeviceParams.FlashRowSizeBytes;
                    // The subtraction is done with a long operand and then cast back to uint.
                    endByte = (uint)(endByte - rowSize * bootloaderData.ApplicationImages - 1L);
                }
            }
            return err;
        }

        /// <summary>
        /// Splits the loadable flash range into equal slots, one per application image, and returns
        /// the inclusive range of slot appNum. When bootloader data is missing or invalid, the
        /// whole loadable range is returned. For example start 5120 and end 261631 give 256512
        /// bytes. Two images give slots of 128256 bytes, so slot 1 spans 133376 to 261631.
        /// </summary>
        public void GetIndexedLoadableApplicationFlashMemoryRange(CyBootloadableBuildData loadable, int appNum, out uint start, out uint end)
        {
            uint flashStart, flashEnd;
            GetLoadableFlashStartEndBytes(loadable, out flashStart, out flashEnd);
            uint flashSize = flashEnd - flashStart + 1u;
            CyBootloaderData bootloaderData = loadable.GetBootloaderData(VirtualDirectoryName);
            if (bootloaderData == null || !bootloaderData.IsValid)
            {
                start = flashStart;
                end = flashEnd;
                return;
            }
            uint appSize = (uint)(flashSize / bootloaderData.ApplicationImages);
            uint rowSize = SelectedDevice.DeviceParams.FlashRowSizeBytes;
            // Each slot is rounded down to a whole number of flash rows so that every image starts
            // on a row boundary. For example, 1000 bytes with 256-byte rows becomes 768.
            appSize = appSize / rowSize * rowSize;
            start = (uint)(flashStart + appSize * appNum);
            end = start + appSize - 1u;
        }

        /// <summary>
        /// Resolves the project that owns the file with the given canonical name and returns its
        /// design-wide resources manager. Every path sets err. The result is null on an empty name,
        /// a missing factory plugin, a failed project lookup or a project of another kind.
        /// </summary>
        public static NorleNo.Common.ProjMgmt.DWR.CyDWRMgr GetDWRMgr(string canonicalName, out NorleNo.Common.Base.CyErr err)
        {
            CyDWRMgr dwrMgr = null;
            if (!string.IsNullOrEmpty(canonicalName))
            {
                CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();
                if (factory != null)
                {
                    CyRsltOrErr<CyPrjMgmtProject> project = factory.GetProjectInstanceFromPath(canonicalName);
                    err = project.Error;
                    if (err.IsOk)
                    {
                        CyPrjMgmtProjectPrivoNoExe privonoProject = project.Value as CyPrjMgmtProjectPrivoNoExe;
                        if (privonoProject != null)
                        {
                            dwrMgr = privonoProject.DWRMgr;
                        }
                        else
                        {
                            err = new CyErr("Design wide resources can only be used in PrivoNo Design projects.");
                        }
                    }
                }
                else
                {
                    err = new CyErr("CyPrjMgmtPrjFactory plugin not loaded.");
                }
            }
            else
            {
                err = new CyErr("File does not have a canonical name.");
            }
            return dwrMgr;
        }

        /// <summary>
        /// Treats a string that is not a valid component name as null, which reports false.
        /// </summary>
        public static bool IsBootloaderStandaloneComponent(string bootComponent)
        {
            CyCompName compName = CyCompName.IsValidName(bootComponent) ? new CyCompName(bootComponent) : null;
            return IsBootloaderStandaloneComponent(compName);
        }

        /// <summary>
        /// A bootloader component counts as standalone when its version is 3.0 or later. A null
        /// name is not standalone.
        /// </summary>
        public static bool IsBootloaderStandaloneComponent(NorleNo.Common.Base.CyCompName bootComponent)
        {
            if (bootComponent == null)
            {
                return false;
            }
            CyVersion standaloneVersion = new CyVersion(3, 0);
            CyVersion version = bootComponent.Version;
            return version.CompareTo(standaloneVersion) >= 0;
        }

        /// <summary>
        /// Setting the top component marks the project modified and raises the
        /// top-component-changed notification on each assignment, even when the same component is
        /// assigned again.
        /// </summary>
        public NorleNo.Common.ProjMgmt.Model.CyPrjMgmtComponent TopComponent
        {
            get { return m_topComponent; }
            set
            {
                m_topComponent = value;
                OnModified();
                OnProjectTopComponentChanged();
            }
        }

        /// <summary>
        /// Empty when no top component is set, otherwise the component's display name.
        /// </summary>
        public string TopComponentName
        {
            get
            {
                if (TopComponent == null)
                {
                    return string.Empty;
                }
                return TopComponent.DisplayName;
            }
        }

        /// <summary>
        /// Applies code generation output to the project. Off the application's UI thread, it
        /// passes both arguments to the m_updateDel delegate through BeginInvoke and blocks on
        /// EndInvoke for the resulting error. On the UI thread it first makes sure the generated
        /// folders exist. Only then does it update files, so a failure to create the folders skips
        /// the update.
        /// </summary>
        protected NorleNo.Common.Base.CyErr UpdateProject(NorleNo.Common.Base.CyPathDictionary<NorleNo.Common.ProjMgmt.Model.CyBuildItem> generatedFiles, NorleNo.Common.ProjMgmt.Model.CyReferencePathDict referencedFiles)
        {
            CyErr err = CyErr.Ok;
            CyApp app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                IAsyncResult asyncResult = app.BeginInvoke(m_updateDel, new object[] { generatedFiles, referencedFiles });
                err = (CyErr)app.EndInvoke(asyncResult);
            }
            else
            {
                err = MakeGeneratedFileDir();
                if (err.IsOk)
                {
                    err = UpdateFiles(generatedFiles, referencedFiles);
                }
            }
            return err;
        }

        /// <summary>
        /// Looks up the top component's file for the given representation, going from most to least
        /// specific selector. The order is the exact device, its marketing series, its marketing
        /// family, and finally the generic selector. A candidate is kept only if its path is found
        /// as a project item. An empty string means there is no top component or no match at any
        /// level.
        /// </summary>
        public string GetBestFitFileForTopComponent(NorleNo.Common.ProjMgmt.Library.CyComponentRepTypeEnums rep)
        {
            DralaZaelector selector = new DralaZaelector(SelectedDevice);
            CyPrjMgmtComponent top = TopComponent;
            if (top == null)
            {
                return string.Empty;
            }
            string location = this.Library.GetFileLocation(top.DisplayName, rep, selector);
            if (top.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(location).Value, false) == null)
            {
                location = this.Library.GetFileLocation(top.DisplayName, rep, new DralaZaelector(SelectedDevice.MarketingSeries));
                if (top.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(location).Value, false) == null)
                {
                    location = this.Library.GetFileLocation(top.DisplayName, rep, new DralaZaelector(SelectedDevice.MarketingSeries.MarketingFamily));
                    if (top.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(location).Value, false) == null)
                    {
                        location = this.Library.GetFileLocation(top.DisplayName, rep, DralaZaelector.GENERIC_SELECTOR);
                        if (this.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(location).Value, false) == null)
                        {
                            location = string.Empty;
                        }
                    }
                }
            }
            return location;
        }

        /// <summary>
        /// Yields the base project's search files, followed by the report file named after the
        /// project in its virtual directory.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<string> GatherBuildFilesForSearch()
        {
            foreach (string file in BaseFilesForSearch)
            {
                yield return file;
            }
            yield return Path.Combine(VirtualDirectoryName, DisplayName + ".rpt");
        }
        /// <summary>
        /// Exposes the base implementation so the iterator above reaches it through a member
        /// instead of through base inside the iterator body.
        /// </summary>
        private System.Collections.Generic.IEnumerable<string> BaseFilesForSearch { get { return base.GatherBuildFilesForSearch(); } }

        /// <summary>
        /// True only when cyapicallbacks.h exists on disk in the project directory and is also an
        /// item in the project.
        /// </summary>
        public bool UsesApiCallbacks()
        {
            string callbacksPath = Path.Combine(VirtualDirectoryName, "cyapicallbacks.h");
            return File.Exists(callbacksPath) && this.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(callbacksPath).Value, false) != null;
        }

        /// <summary>
        /// Code generation is skipped only when the CodeGen tool settings are an EvreRenSettings
        /// that says so. Any other settings object means it runs.
        /// </summary>
        public bool SkipCodeGen()
        {
            EvreRenSettings fitterSettings = GlobalSettings.GetTool(CyPropertyPagesEnums.CodeGen) as EvreRenSettings;
            if (fitterSettings == null)
            {
                return false;
            }
            return fitterSettings.ShouldSkipCodeGen();
        }

        public static string GenFilesDirName { get { return CyPrjMgmtResource.GeneratedFilesDirName; } }

        /// <summary>
        /// Joins the CodeGen option strings into one command line; the next method returns the same
        /// options as separate arguments.
        /// </summary>
        public string GetGenCodeCmdLine()
        {
            return CyProcess.MakeCommandLine(GlobalSettings.GetOptionString(this, CyPropertyPagesEnums.CodeGen));
        }
        public string[] GetGenCodeCmdLineArgs()
        {
            return GlobalSettings.GetOptionString(this, CyPropertyPagesEnums.CodeGen).ToArray();
        }

        /// <summary>
        /// Loads the device's extra toolchain flags from a file named relative to the install
        /// location. Returns null when the device names no file or the file fails to load, so
        /// callers must handle a missing result.
        /// </summary>
        private NorleNo.Common.Db.DeviceDb.Catalog.CyAdditionalToolChainFlags GetAdditionalToolFlags()
        {
            string flagsFile = string.Empty;
            if (SelectedDevice.DeviceParams.AdditionalToolchainFlagsFile != null)
            {
                flagsFile = Path.Combine(CyApp.Current.InstallLocation, SelectedDevice.DeviceParams.AdditionalToolchainFlagsFile);
            }
            if (!string.IsNullOrEmpty(flagsFile))
            {
                CyRsltOrErr<CyAdditionalToolChainFlags> flags = CyAdditionalToolChainFlags.Load(flagsFile);
                if (flags.IsOk)
                {
                    return flags.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects the files the user sees in the project: files at the top level, plus every file
        /// under each top-level folder except the generated-files folder.
        /// </summary>
        private System.Collections.Generic.List<NorleNo.Common.ProjMgmt.Model.CyPrjMgmtFile> GetUserspaceFiles()
        {
            List<CyPrjMgmtFile> files = new List<CyPrjMgmtFile>();
            files.AddRange(this.AllItems<CyPrjMgmtFile>(SearchOption.TopDirectoryOnly, false));
            foreach (CyPrjMgmtFolder folder in this.AllItems<CyPrjMgmtFolder>(SearchOption.TopDirectoryOnly, true))
            {
                if (folder.DisplayName != CyPrjMgmtResource.GeneratedFilesDirName)
                {
                    files.AddRange(folder.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, false));
                }
            }
            return files;
        }

        /// <summary>
        /// Keeps only userspace files that code generation added, and drops hidden ones unless
        /// includeHiddenFiles is true.
        /// </summary>
        internal System.Collections.Generic.List<NorleNo.Common.ProjMgmt.Model.CyPrjMgmtFile> GetUserspaceFilesAddedByCodeGen(bool includeHiddenFiles)
        {
            List<CyPrjMgmtFile> files = GetUserspaceFiles();
            return files.FindAll(f => f.AddedByCodeGen && (includeHiddenFiles || !f.Hidden));
        }

        /// <summary>
        /// Splits the userspace files into those added by code generation and those added by the
        /// user. Every file lands in exactly one of the two lists.
        /// </summary>
        private void GetUserspaceFiles(out System.Collections.Generic.List<NorleNo.Common.ProjMgmt.Model.CyPrjMgmtFile> addedByCodeGen, out System.Collections.Generic.List<NorleNo.Common.ProjMgmt.Model.CyPrjMgmtFile> addedByUser)
        {
            List<CyPrjMgmtFile> files = GetUserspaceFiles();
            addedByCodeGen = new List<CyPrjMgmtFile>();
            addedByUser = new List<CyPrjMgmtFile>();
            foreach (CyPrjMgmtFile file in files)
            {
                if (file.AddedByCodeGen)
                {
                    addedByCodeGen.Add(file);
                }
                else
                {
                    addedByUser.Add(file);
                }
            }
        }

        /// <summary>
        /// Finds the generated-files folder anywhere in the tree, then the subfolder inside it
        /// named after the device family's legacy name. Returns null if either folder is missing.
        /// </summary>
        private NorleNo.Common.ProjMgmt.Model.CyPrjMgmtFolder GetFamilyFolder()
        {
            CyPrjMgmtFolder familyFolder = null;
            CyPrjMgmtFolder generatedFolder = this.FindItemByDisplayName<CyPrjMgmtFolderGenerated>(CyPrjMgmtResource.GeneratedFilesDirName, SearchOption.AllDirectories, true);
            if (generatedFolder != null)
            {
                string familyName = SelectedDevice.MarketingSeries.MarketingFamily.LegacyName;
                familyFolder = generatedFolder.FindItemByDisplayName<CyPrjMgmtFolderGenerated>(familyName, SearchOption.AllDirectories, true);
            }
            return familyFolder;
        }

        /// <summary>
        /// Lists generated files for the device family that don't sit in the PDL folder. These are
        /// files directly in the family folder and every file under its other subfolders. The list
        /// is empty when there is no family folder.
        /// </summary>
        public System.Collections.Generic.IEnumerable<NorleNo.Common.ProjMgmt.Model.CyPrjMgmtFile> GetGeneratedNonPdlFiles()
        {
            List<CyPrjMgmtFile> files = new List<CyPrjMgmtFile>();
            CyPrjMgmtFolder familyFolder = GetFamilyFolder();
            if (familyFolder != null)
            {
                foreach (CyPrjMgmtFile file in familyFolder.AllItems<CyPrjMgmtFile>(SearchOption.TopDirectoryOnly, false))
                {
                    files.Add(file);
                }
                foreach (CyPrjMgmtFolder folder in familyFolder.AllItems<CyPrjMgmtFolder>(SearchOption.TopDirectoryOnly, false))
                {
                    if (folder.DisplayName != PdlFolderName)
                    {
                        foreach (CyPrjMgmtFile file in folder.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, false))
                        {
                            files.Add(file);
                        }
                    }
                }
            }
            return files;
        }

        /// <summary>
        /// Gathers files of any of the given types for a build context. Top-level containers
        /// delegate to their own lookup, except generated folders. Files from GetGeneratedFiles and
        /// top-level files are then checked directly. Hidden files and build types not valid for
        /// the context are skipped, and a type given twice adds a matching file twice.
        /// </summary>
        public override System.Collections.Generic.List<NorleNo.Common.ProjMgmt.Model.CyPrjMgmtFile> GetFilesByAction(NorleNo.Common.ProjMgmt.Model.CyBuildContext context, params NorleNo.Common.Base.CyFileType[] types)
        {
            List<CyPrjMgmtFile> files = new List<CyPrjMgmtFile>();
            foreach (CyPrjMgmtBaseContainer container in this.AllItems<CyPrjMgmtBaseContainer>(SearchOption.TopDirectoryOnly, true))
            {
                if (!(container is CyPrjMgmtFolderGenerated))
                {
                    files.AddRange(container.GetFilesByAction(context, types));
                }
            }
            foreach (CyPrjMgmtFile file in GetGeneratedFiles())
            {
                for (int i = 0; i < types.Length; i++)
                {
                    if (file.BuildType.FileType == types[i] && !file.Hidden && file.BuildType.IsValidFor(context))
                    {
                        files.Add(file);
                    }
                }
            }
            foreach (CyPrjMgmtFile file in this.AllItems<CyPrjMgmtFile>(SearchOption.TopDirectoryOnly, false))
            {
                for (int i = 0; i < types.Length; i++)
                {
                    if (file.BuildType.FileType == types[i] && !file.Hidden && file.BuildType.IsValidFor(context))
                    {
                        files.Add(file);
                    }
                }
            }
            return files;
        }

        /// <summary>
        /// Makes sure the generated architecture directory exists on disk and the generated-files
        /// folder exists in the project tree. When the directory has to be created, any folder item
        /// already recorded for it is removed from its parent. The project folder is added only if
        /// the directory step succeeded and no such folder was found.
        /// </summary>
        private NorleNo.Common.Base.CyErr MakeGeneratedFileDir()
        {
            string genFilesDir = GenFilesDir.ToString();
            // Both folders are looked up before anything is created, so the checks below act on
            // the tree as it was when the method started.
            CyPrjMgmtFolderGenerated genFilesFolder = this.FindItemByCanonicalName<CyPrjMgmtFolderGenerated>(GenFilesDir, true);
            CyPrjMgmtFolderGenerated architectureFolder = this.FindItemByCanonicalName<CyPrjMgmtFolderGenerated>(GenArchitectureDir, true);
            CyErr err = CyErr.Ok;
            if (!GenArchitectureDir.DirectoryExists)
            {
                err = GenArchitectureDir.CreateDirectory(CyCreateFlags.CreateParents);
                if (err.IsOk && architectureFolder != null)
                {
                    architectureFolder.Parent.RemoveItem(architectureFolder);
                }
            }
            if (err.IsOk && genFilesFolder == null)
            {
                CyAbsPath genFilesPath = CyAbsPath.Convert(genFilesDir).Value;
                genFilesFolder = new CyPrjMgmtFolderGenerated(genFilesPath);
                AddItem(genFilesFolder, false, false);
            }
            return err;
        }

        /// <summary>
        /// Brings the project in line with a new set of generated and referenced files. All steps
        /// run between StartingLargeUpdate and EndingLargeUpdate, and the end call is made on every
        /// path that returns normally.
        /// </summary>
        private NorleNo.Common.Base.CyErr UpdateFiles(NorleNo.Common.Base.CyPathDictionary<NorleNo.Common.ProjMgmt.Model.CyBuildItem> generatedFiles, NorleNo.Common.ProjMgmt.Model.CyReferencePathDict referencedFiles)
        {
            string pdlPath = null;
            string packRelVersion = null;
            // The PDL path and pack release version are captured only for devices using
            // driver-style APIs; for other devices both stay null.
            if (CyDcUtils.UsesDriverStyleApis(m_selectedDevice))
            {
                pdlPath = PdlPath;
                CyRsltOrErr<string> version = CyPdlMgr.GetPackReleaseVersion(pdlPath);
                packRelVersion = version.IsOk ? version.Value : string.Empty;
            }
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            prjMgr.StartingLargeUpdate();
            List<CyPrjMgmtFile> oldProjectFiles = new List<CyPrjMgmtFile>(GetGeneratedFiles());
            List<CyPrjMgmtFile> readOnlyFiles = FindReadOnlyProjectFiles();
            // Generated file infos are built before the userspace codegen files are appended, so
            // they are matched against GetGeneratedFiles alone.
            CyRsltOrErr<List<CyCodeGenFileInfo>> genFileInfos = GetAllGenFileInfos(generatedFiles, oldProjectFiles);
            List<CyPrjMgmtFile> oldGeneratedFiles = new List<CyPrjMgmtFile>(oldProjectFiles);
            List<CyPrjMgmtFile> addedByCodeGen, addedByUser;
            GetUserspaceFiles(out addedByCodeGen, out addedByUser);
            // Files that code generation added to userspace join the old list. Referenced files
            // can then be matched against them, and these files are among those passed to
            // RemoveUnusedFilesFromProject below.
            oldProjectFiles.AddRange(addedByCodeGen);
            CyRsltOrErr<List<CyCodeGenFileInfo>> refFileInfos = GetAllRefFileInfos(referencedFiles, oldProjectFiles, addedByUser);
            CyErr err = CyErr.Ok;
            // An error from either info list stops the update before any project file is removed
            // or written.
            if (genFileInfos.IsNotOk)
            {
                err = genFileInfos.Error;
            }
            else if (refFileInfos.IsNotOk)
            {
                err = refFileInfos.Error;
            }
            else
            {
                string familyName = SelectedDevice.MarketingSeries.MarketingFamily.LegacyName;
                List<Tuple<string, CyBuildType>> includePaths = new List<Tuple<string, CyBuildType>>();
                foreach (Tuple<string, CyBuildType> includeDir in referencedFiles.GetIncludeDirs())
                {
                    // Each PDL include directory is placed under the generated-files folder, so
                    // directory X becomes GenFilesDirName/family/PdlFolderName/X and keeps its
                    // build type.
                    string includePath = Path.Combine(GenFilesDirName, familyName, PdlFolderName, includeDir.Item1);
                    includePaths.Add(Tuple.Create(includePath, includeDir.Item2));
                }
                PdlIncludePaths = includePaths;
                PdlDefines = referencedFiles.GetDefines();

                List<CyCodeGenFileInfo> genFilesToUpdate = GetUpdatedFileInfos(genFileInfos.Value);
                List<CyCodeGenFileInfo> refFilesToUpdate = GetUpdatedFileInfos(refFileInfos.Value);
                RemoveUnusedFilesFromProject(oldProjectFiles);
                if (CyDcUtils.UsesDriverStyleApis(m_selectedDevice))
                {
                    // Runs before write permissions are requested, so any config file the user
                    // chose to replace is already marked to overwrite.
                    ConsiderExistingConfigFiles(refFilesToUpdate, pdlPath, packRelVersion);
                }
                err = GetWritablePermission(readOnlyFiles, genFilesToUpdate, refFilesToUpdate);
                if (err.IsOk)
                {
                    err = UpdateGenFilesHelper(genFilesToUpdate);
                }
                if (err.IsOk)
                {
                    err = UpdateRefFilesHelper(refFilesToUpdate);
                }
                // Folders that held old generated files may now be empty, so their containers are
                // hidden when nothing in them is visible.
                foreach (CyPrjMgmtFile file in oldGeneratedFiles)
                {
                    HideContainersIfNothingVisible(file.Parent);
                }
                CleanFamFolder();
            }
            prjMgr.EndingLargeUpdate();
            // The PDL path and version are recorded after each update, even one that ended in an
            // error. ConsiderExistingConfigFiles compares against these values next time.
            if (CyDcUtils.UsesDriverStyleApis(m_selectedDevice))
            {
                PdlPathForLastCodeGen = pdlPath;
                PdlRelVersionForLastCodeGen = packRelVersion;
            }
            return err;
        }

        /// <summary>
        /// Drops files from the previous generation. Files added by code generation are removed
        /// from their parent folder, while user files are only hidden. Every file's open document
        /// is closed. Visible removed files are reported in one message that lists their canonical
        /// names, one per line.
        /// </summary>
        private void RemoveUnusedFilesFromProject(System.Collections.Generic.List<NorleNo.Common.ProjMgmt.Model.CyPrjMgmtFile> oldProjectFiles)
        {
            List<CyPrjMgmtFile> removedFiles = new List<CyPrjMgmtFile>();
            foreach (CyPrjMgmtFile file in oldProjectFiles)
            {
                if (file.AddedByCodeGen)
                {
                    if (!file.Hidden)
                    {
                        removedFiles.Add(file);
                    }
                    file.Parent.RemoveFile(file);
                }
                else
                {
                    file.SetHidden = true;
                }
                CyPrjMgr.CloseDoc(file.VirtualName);
            }

            List<string> removedPaths = new List<string>();
            foreach (CyPrjMgmtFile file in removedFiles)
            {
                removedPaths.Add(file.CanonicalName.ToString());
            }
            if (removedPaths.Count > 0)
            {
                StringBuilder message = new StringBuilder(Environment.NewLine);
                foreach (string path in removedPaths)
                {
                    message.AppendLine(path);
                }
                prj.ConfigFilesAreNotReferencedAnymore(CyApp.GetCurrentApp().MessageManager, message.ToString());
            }
        }

        /// <summary>
        /// Offers to replace config files that differ from the PDL copies, but only when the PDL
        /// changed since the last code generation. The PDL counts as changed when there is no
        /// previous path or the normalized paths differ. When a release version is known, it also
        /// counts as changed if there was no previous version or the version differs, ignoring
        /// case.
        /// </summary>
        private void ConsiderExistingConfigFiles(System.Collections.Generic.List<NorleNo.Common.ProjMgmt.Model.CyPrjMgmtProjectPrivoNoExe.CyCodeGenFileInfo> referencedFilesToUpdate, string pdlPath, string packRelVersion)
        {
            if (referencedFilesToUpdate.Count == 0)
            {
                return;
            }
            bool pdlChanged = false;
            pdlChanged = pdlChanged || PdlPathForLastCodeGen == null;
            pdlChanged = pdlChanged || CyPathUtil.GetNormalizedPath(PdlPathForLastCodeGen) != CyPathUtil.GetNormalizedPath(pdlPath);
            if (packRelVersion != string.Empty)
            {
                pdlChanged = pdlChanged || PdlRelVersionForLastCodeGen == null;
                pdlChanged = pdlChanged || string.Compare(PdlRelVersionForLastCodeGen, packRelVersion, StringComparison.OrdinalIgnoreCase) != 0;
            }
            if (!pdlChanged)
            {
                return;
            }

            Dictionary<string, CyCodeGenFileInfo> changedConfigFiles = new Dictionary<string, CyCodeGenFileInfo>();
            foreach (CyCodeGenFileInfo info in referencedFilesToUpdate)
            {
                // Only config files already on disk whose project copy differs from the PDL source
                // are offered. When several infos share a target path, the first one is kept.
                if (info.IsConfig && info.TargetPath.FileExists && info.PrjFileDifferentFromSourceFile)
                {
                    string targetPath = info.TargetPath.ToString();
                    if (!changedConfigFiles.ContainsKey(targetPath))
                    {
                        changedConfigFiles.Add(targetPath, info);
                    }
                }
            }
            if (changedConfigFiles.Count > 0)
            {
                using (CyFileListDialog dialog = new CyFileListDialog())
                {
                    dialog.ShowNoButton = false;
                    dialog.Text = "Updated Configuration Files";
                    dialog.YesButtonText = "Replace";
                    dialog.Message = string.Format("These configuration files are different from files in PDL and might not work with other PDL files. If you click \"{0}\", selected files will be renamed to filename.old and replaced with PDL files.", dialog.YesButtonText);
                    dialog.FilePaths = changedConfigFiles.Keys;
                    // All files start unchecked, so OverwriteExisting is set only for files the
                    // user checks and confirms with Replace.
                    dialog.UnCheckAll();
                    CyStsMsgDisp.CyDialogResult result = prj.OptionallyRenameFiles(CyApp.CurrentMsgMgr, dialog);
                    if (result == CyStsMsgDisp.CyDialogResult.YES)
                    {
                        foreach (string path in dialog.CheckedFilePaths)
                        {
                            CyCodeGenFileInfo info = changedConfigFiles[path];
                            if (info != null)
                            {
                                info.OverwriteExisting = true;
                            }
                        }
                    }
                }
            }
        }

    }


}
