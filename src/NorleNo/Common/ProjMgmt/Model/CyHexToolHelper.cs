/*
 * Builds the ordered list of external tool invocations that turn a compiled Intel hex (.ihx) image
 * into the device hex file and, for loadable projects, into .cyacd bootload files plus one
 * combined hex. Each command is a tuple of a tool name and its argument list.
 * GetHexToolBuildCommands picks a path from the project's build variation and its number of output
 * suffixes, then has an instance bound to one project, toolchain and build context append commands
 * through the Add* methods. Address-finder commands that write symbol addresses into text files
 * are always queued before the hex-tool command that reads those files. Argument values come from
 * device parameters, the System DWR models and generated files, and failures travel back as CyErr.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;
using TelteTiaHexFile = NorleNo.Common.Base.TelteTiaHexFile;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Each instance is tied to one project, toolchain and build context, which every instance
    /// method reads to resolve output paths and device data.
    /// </summary>
    public class CyHexToolHelper
    {
        /// <summary>
        /// Tool names used as the first element of each command tuple; the hex tool takes the -o/-f
        /// style arguments built below, and the address finder takes those from
        /// AddAddressFindCommand.
        /// </summary>
        public const string HEX_TOOL_NAME = "CyHexTool";
        public const string CYSYMBOL_ADDRESS_FINDER = "cysymboladdressfinder.exe";

        private readonly CyBuildContext m_buildContext;
        private readonly CyPrjMgmtProjectPrivoNoExe m_project;
        private readonly ICyToolChain m_toolchain;

        /// <summary>
        /// Returns the build commands followed by an ECHO marker. On error the original failed
        /// result is returned unchanged, without the marker.
        /// </summary>
        internal static CyRsltOrErr<IEnumerable<Tuple<string, IEnumerable<string>>>> GetHexToolCommands(CyPrjMgmtProjectPrivoNoExe proj, CyBuildContext context)
        {
            var hexCmdsResult = GetHexToolBuildCommands(proj, context);
            if (hexCmdsResult.IsOk)
            {
                var hexCmds = new List<Tuple<string, IEnumerable<string>>>(hexCmdsResult.Value);
                // spaces ensure this command doesn't really occur in the middle of the hextool commands
                hexCmds.Add(new Tuple<string,IEnumerable<string>>("ECHO", new string[] { "MEMORY USAGE HERE" }));
                return new CyRsltOrErr<IEnumerable<Tuple<string, IEnumerable<string>>>>(hexCmds);
            }
            return hexCmdsResult;
        }

        /// <summary>
        /// With one output suffix the project's variation decides the commands. With several
        /// suffixes each application gets its own address-find and .cyacd commands, and then a
        /// single combined hex-tool command covers them all.
        /// </summary>
        internal static CyRsltOrErr<IEnumerable<Tuple<string, IEnumerable<string>>>> GetHexToolBuildCommands(CyPrjMgmtProjectPrivoNoExe proj, CyBuildContext context)
        {
            var err = CyErr.Ok;
            var commands = new List<Tuple<string, IEnumerable<string>>>();
            var toolchain = CyToolchainMgr.GetAppPlugin().GetToolchain(context.ToolchainID);
            var hexTool = new CyHexToolHelper(proj, toolchain, context);
            var suffixes = CyToolchainBase.GetOutFileSuffixes(proj);

            if (suffixes.Count == 1) // _Default/App-1-only/no-multi-app
            {
                uint flashStart, flashEnd;
                // The flash bounds are read here but only the Loadable case uses them.
                proj.GetFlashStartEndBytes(out flashStart, out flashEnd);

                // Any variation not listed here adds no commands and leaves err Ok, so the result
                // is an empty command list.
                switch (proj.BuildVariation)
                {
                    case DralaLixProjectVariation.Standard:
                        err = hexTool.AddStandardExePrjHexCmds(commands);
                        break;
                    case DralaLixProjectVariation.Bootloader:
                    case DralaLixProjectVariation.MultiAppBootloader:
                    case DralaLixProjectVariation.Launcher:
                        err = hexTool.AddBootloaderExePrjHexCmds(commands);
                        break;
                    case DralaLixProjectVariation.Loadable:
                        CyBootloadableBuildData bootloadableData;
                        // A failure from GetBootloadableData ends this case before any command is
                        // built.
                        err = proj.GetBootloadableData(out bootloadableData);
                        if (!err.IsOk) break;
                        string entryFile;
                        // A single application uses meta row 0 and an empty suffix, so its files
                        // are named after the project alone.
                        err = hexTool.AddLoadableExePrjHexCmds(bootloadableData, commands, 0, string.Empty, flashStart, out entryFile);
                        if (!err.IsOk) break;

                        // The length here is the plain difference, e.g. flashStart 0x1000 and
                        // flashEnd 0x8000 give 0x7000.
                        var arguments = hexTool.GetLoadableArgs(string.Empty, entryFile, flashStart, flashEnd - flashStart);
                        err = hexTool.AddComboFileCommands(bootloadableData, commands, arguments);
                        break;
                }
            }
            else // 2 - many apps
            {
                CyBootloadableBuildData data;
                err = proj.GetBootloadableData(out data);
                if (err.IsOk)
                {
                    uint startAddr;
                    uint lastAddr;
                    
                    var loadableArgs = new List<string>();

                    // The loop index serves both as the flash range index and as the meta row
                    // written into that application's .cyacd.
                    for (int i = 0; i < suffixes.Count; i++)
                    {
                        var suffix = suffixes[i];

                        proj.GetIndexedLoadableApplicationFlashMemoryRange(
                            data,
                            i,
                            out startAddr,
                            out lastAddr);

                        string entryFile;
                        // The first application whose command setup fails stops the loop with
                        // its error.
                        err = hexTool.AddLoadableExePrjHexCmds(data, commands, i, suffix, startAddr, out entryFile);
                        if (!err.IsOk) break;

                        // Arguments accumulate across applications, so the combined command gets
                        // one -ld/-acdStart/-e group per app. The length counts lastAddr
                        // inclusively, e.g. 0x4000..0x7FFF gives 0x4000.
                        loadableArgs.AddRange(hexTool.GetLoadableArgs(suffix, entryFile, startAddr, lastAddr - startAddr + 1));
                    }
                    // The combined file is only queued when every application's commands were set
                    // up.
                    if (err.IsOk)
                    {
                        err = hexTool.AddComboFileCommands(data, commands, loadableArgs);
                    }
                }
            }
            
            if (!err.IsOk)
            {
                return new CyRsltOrErr<IEnumerable<Tuple<string, IEnumerable<string>>>>(err);
            }

            return new CyRsltOrErr<IEnumerable<Tuple<string, IEnumerable<string>>>>(commands);
        }

        /// <summary>
        /// Returns true only when, for every suffix, the base hex and the suffixed .ihx exist and
        /// the .ihx is not newer than the hex. For loadable variants the suffixed .cyacd must also
        /// exist and be at least as new. With no suffixes the result is true.
        /// </summary>
        internal bool CheckHexUpToDate()
        {
            CyErr err1;
            CyErr err2;
            CyErr err3;
            bool success = true;
            DateTime outTime;
            DateTime sourceTime;
            DateTime acdTime;
            var outFile = m_toolchain.GetHexTargetFile(m_project, m_buildContext); // get the base .hex name
            var suffixes = CyToolchainBase.GetOutFileSuffixes(m_project);
            foreach (var suffix in suffixes)
            {
                // E.g. target "out/Proj.hex" with suffix "_App1" gives "out/Proj_App1.ihx" and
                // "out/Proj_App1.cyacd". Every suffix is compared against the same base hex file.
                var sourceFile = Path.Combine(Path.GetDirectoryName(outFile), Path.GetFileNameWithoutExtension(outFile) + suffix + ".ihx");
                var hexFile = Path.ChangeExtension(sourceFile, ".cyacd"); // 'eval' hex file
                
                var checkACD = m_project.BuildVariation == DralaLixProjectVariation.Loadable || m_project.BuildVariation == DralaLixProjectVariation.LoadableAndBootloader;

                if (File.Exists(outFile) && File.Exists(sourceFile))
                {
                    if (!checkACD || File.Exists(hexFile))
                    {
                        err1 = CyFile.GetLastWriteTimeUtc(outFile, out outTime);
                        err2 = CyFile.GetLastWriteTimeUtc(sourceFile, out sourceTime);
                        if (checkACD)
                        {
                            err3 = CyFile.GetLastWriteTimeUtc(hexFile, out acdTime);
                        }
                        else
                        {
                            // Using the current time makes the .cyacd comparison pass for any
                            // source timestamp that is not in the future.
                            acdTime = DateTime.UtcNow;
                            err3 = CyErr.Ok;
                        }
                        // CompareTo returning less than 1 means the source time is earlier than or
                        // equal to the other time.
                        if (!err1.IsNotOk && !err2.IsNotOk && !err3.IsNotOk &&
                            sourceTime.CompareTo(acdTime) < 1 && sourceTime.CompareTo(outTime) < 1)
                        {
                            continue;
                        }

                        success = false;
                        break;
                    }
                }
                // Reached when a required file is missing. The loop moves on to the next suffix,
                // but the result stays false.
                success = false;
            }
            return success;
        }

        public CyHexToolHelper(CyPrjMgmtProject proj, ICyToolChain toolchain, CyBuildContext context)
        {
            // m_project is null if proj is not a PrivoNo executable project, and most members would
            // then fail.
            m_project = proj as CyPrjMgmtProjectPrivoNoExe;
            m_toolchain = toolchain;
            m_buildContext = context;
        }

        internal CyErr AddStandardExePrjHexCmds(List<Tuple<string, IEnumerable<string>>> commands)
        {
            return AddCyHexFileCommands(commands);
        }

        /// <summary>
        /// The two address-finder commands write the checksum and size address files that
        /// AddCyHexFileCommands then passes to the hex tool through -blcks and -blsize. If the
        /// bootloader data can't be read, no command is added.
        /// </summary>
        internal CyErr AddBootloaderExePrjHexCmds(List<Tuple<string, IEnumerable<string>>> commands)
        {
            var checksumOutput = GetCksmAddressFilePath();
            var sizeOutput = GetSizeAddressFilePath();

            CyBootloaderBuildData bootloaderData;
            var err = m_project.GetBootloaderData(out bootloaderData);
            if (err.IsOk)
            {
                AddAddressFindCommand(commands, bootloaderData.BootloaderChecksumName, string.Empty, checksumOutput);
                AddAddressFindCommand(commands, bootloaderData.BootloaderSizeName, string.Empty, sizeOutput);

                err = AddCyHexFileCommands(commands);
            }
            return err;
        }

        /// <summary>
        /// The entry address file is suffixed per application so apps don't overwrite each other's
        /// files. It is written by the address finder, read by the .cyacd command via -e, and
        /// handed back so the caller can reuse it for the combined command.
        /// </summary>
        internal CyErr AddLoadableExePrjHexCmds(CyBootloadableBuildData loadable, List<Tuple<string, IEnumerable<string>>> commands, int metaRow, string outNameSuffix, uint startAddr, out string entryFile)
        {
            entryFile = GetEntryAddressFilePath(outNameSuffix);
            AddAddressFindCommand(commands, m_toolchain.EntryVectorName, outNameSuffix, entryFile);
            var err = AddACDFileCommands(loadable, commands, metaRow, entryFile, outNameSuffix, startAddr);
            return err;
        }

        /// <summary>
        /// The combined command writes the base hex target. The argument order is flash row and
        /// array sizes, the bootloader hex (-bl), bootloadable metadata, the common hex-tool
        /// arguments, and finally the per-application arguments collected by the caller.
        /// </summary>
        internal CyErr AddComboFileCommands(CyBootloadableBuildData loadable, List<Tuple<string, IEnumerable<string>>> commands, IEnumerable<string> loadableArgs)
        {
            var err = CyErr.Ok;
            var outFile = m_toolchain.GetHexTargetFile(m_project, m_buildContext);
            var args = new List<string> { "-o", outFile };
            AddFlashLineLenArg(m_project.SelectedDevice, args);
            AddACDFlsArrSizeArg(m_project.SelectedDevice, args);

            CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
            args.Add("-bl");
            // The bootloader hex path is converted to its persistent form relative to the
            // project's virtual directory.
            args.Add(pathUtil.CreatePersistent(loadable.BootloaderHexFilePath, m_project.VirtualDirectoryName));

            if (err.IsOk)
            {
                err = AddCommonBootloadableCmds(loadable, args);
            }
            if (err.IsOk)
            {
                err = AddCommonCyHexToolCmds(args);
            }
            args.AddRange(loadableArgs);

            commands.Add(new Tuple<string, IEnumerable<string>>(CyHexToolHelper.HEX_TOOL_NAME, args));

            return err;
        }

        /// <summary>
        /// E.g. output dir "C:\out", project "Proj", suffix "_App1", start 0x1000, length 0x3000
        /// give "C:\out\Proj_App1.ihx=1000:3000". X4 pads to at least four hex digits, and larger
        /// values print in full. The output dir is resolved with an empty virtual directory name
        /// here.
        /// </summary>
        internal IEnumerable<string> GetLoadableArgs(string nameSuffix, string entry, uint start, uint appLen)
        {
            var loadableArgs = new List<string>
            {
                "-ld", string.Format("{0}{1}{2}{3}{4}={5:X4}:{6:X4}", m_toolchain.GetExpandedOutputDir(m_project, m_buildContext, string.Empty), Path.DirectorySeparatorChar, m_project.DisplayName, nameSuffix, ".ihx", start, appLen),
                "-acdStart", string.Format("{0:X4}", start),
                "-e", entry
            };
            return loadableArgs;
        } 

        /// <summary>
        /// Written by the address finder and later read by the bootloader hex-tool command. Both
        /// sides must resolve the same path.
        /// </summary>
        private string GetSizeAddressFilePath()
        {
            return Path.Combine(m_toolchain.GetExpandedOutputDir(m_project, m_buildContext, m_project.VirtualDirectoryName), "sizeaddress.txt");
        }

        private string GetCksmAddressFilePath()
        {
            return Path.Combine(m_toolchain.GetExpandedOutputDir(m_project, m_buildContext, m_project.VirtualDirectoryName), "cksmaddress.txt");
        }

        private string GetEntryAddressFilePath(string suffix)
        {
            // Suffix "_App2" gives "entryaddress_App2.txt" in the project's output folder.
            return Path.Combine(m_toolchain.GetExpandedOutputDir(m_project, m_buildContext, m_project.VirtualDirectoryName), "entryaddress" + suffix + ".txt");
        }

        private static void AddFlashLineLenArg(ICyDcDevice dev, List<string> args)
        {
            args.Add("-flsLine");
            // The row size in bytes, written in decimal.
            args.Add(dev.DeviceParams.FlashRowSizeBytes.ToString());
        }

        private static void AddACDFlsArrSizeArg(ICyDcDevice dev, List<string> args)
        {
            args.Add("-arraySize");
            args.Add(dev.DeviceParams.FlashArraySizeBytes.ToString());
        }

        /// <summary>
        /// Locates a symbol in the suffixed debug file (DisplayName + suffix + DebugFileExtension)
        /// and writes its address to outputFile. The base flash address is passed as hex without a
        /// prefix, e.g. 0x8000 becomes "8000".
        /// </summary>
        private void AddAddressFindCommand(List<Tuple<string, IEnumerable<string>>> commands,
            string symbolName, string outNameSuffix,
            string outputFile)
        {
            var projectElfFilename = m_project.DisplayName + outNameSuffix + m_toolchain.DebugFileExtension;
            var buildFolder = m_toolchain.GetExpandedOutputDir(m_project, m_buildContext, m_project.VirtualDirectoryName);
            var fullElfPath = Path.Combine(buildFolder, projectElfFilename);

            var args = new[] { "-f", fullElfPath, "-s", symbolName, "-p", outputFile, "-l", m_toolchain.BaseFlashAddress.ToString("X") };
            commands.Add(new Tuple<string, IEnumerable<string>>(CyHexToolHelper.CYSYMBOL_ADDRESS_FINDER, args));
        }

        /// <summary>
        /// Queues the hex-tool command that turns the suffixed .ihx into a .cyacd, e.g.
        /// "out/Proj.hex" with "_App2" gives "out/Proj_App2.ihx" to "out/Proj_App2.cyacd".
        /// ChangeExtension with null strips ".hex" before the suffix is appended. If the ECC
        /// arguments fail, no command is added and that error is returned.
        /// </summary>
        private CyErr AddACDFileCommands(CyBootloadableBuildData loadable, List<Tuple<string, IEnumerable<string>>> commands,
            int metaRow,
            string entryAddressFile,
            string outNameSuffix,
            uint startAddr)
        {
            var outFile = m_toolchain.GetHexTargetFile(m_project, m_buildContext);
            var acdOutFile = Path.ChangeExtension(outFile, null) + outNameSuffix + ".cyacd";
            var sourceFile = Path.ChangeExtension(outFile, null) + outNameSuffix + ".ihx";
            var args = new List<string> { "-o", acdOutFile, "-f", sourceFile };
            AddFlashLineLenArg(m_project.SelectedDevice, args);
            AddACDFlsArrSizeArg(m_project.SelectedDevice, args);
            args.Add("-id");
            // The silicon ID is written as eight zero-padded hex digits, unlike the unpadded -id
            // in AddCommonCyHexToolCmds.
            args.Add(string.Format("{0:X8}", m_project.SelectedDevice.GetSiliconID()));
            args.Add("-rev");
            // The cast keeps only the low byte of the revision mapping, and X prints it unpadded,
            // e.g. 0x0A gives "A".
            byte siliconRev = (byte)m_project.SelectedDevice.GetSiliconRevMapping();
            args.Add(string.Format("{0:X}", siliconRev));

            var err = AddEccArgsIfNecessary(args);
            if (err.IsOk)
            {
                AddEepromArgs(args);
                args.Add("-metaRow");
                args.Add(metaRow.ToString());
                err = AddCommonBootloadableCmds(loadable, args);

                args.Add("-a");
                args.Add(CyHexToolHelper.GetHexFileAddresses(m_project.SelectedDevice));
                args.Add("-acd");
                args.Add("-acdStart");
                args.Add(string.Format("{0:X4}", startAddr));
                args.Add("-e");
                args.Add(entryAddressFile);

                commands.Add(new Tuple<string, IEnumerable<string>>(CyHexToolHelper.HEX_TOOL_NAME, args));                
            }

            return err;
        }

        private void AddEndian(List<string> args)
        {
            args.Add("-endian");
            // "b" selects big-endian output and "l" little-endian.
            args.Add(this.m_toolchain.IsBigEndianOutput ? "b" : "l");
        }

        /// <summary>
        /// Lays out the bootloadable version metadata and passes it as uppercase hex pairs, e.g.
        /// bytes {0x01, 0xAB} give "01AB". It then adds the checksum options and the endianness,
        /// and it always returns Ok.
        /// </summary>
        private CyErr AddCommonBootloadableCmds(CyBootloadableBuildData loadable, List<string> args)
        {
            var blData = loadable.GetBootloaderData(m_project.VirtualDirectoryName);
            byte[] metaData = TelteTiaHexFile.BootloaderMetaData.LayoutBootloadableVersionMetadata(
                !this.m_toolchain.IsBigEndianOutput, // Note:  be be big we need bigEndian to be false.
                blData.Version,
                loadable.ID,
                loadable.Version,
                loadable.CustomID,
                blData.CopierEnabled,
                loadable.ChecksumExcludeSize);

            string metaString = string.Empty;
            foreach (byte b in metaData)
            {
                metaString += b.ToString("X2");
            }

            args.Add("-blver");
            args.Add(metaString);

            if (blData.ChecksumEcc)
            {
                args.Add("-chksumEcc");
            }

            args.Add("-blChkType");
            args.Add(blData.ChecksumType.ToString());

            AddEndian(args);

            return CyErr.Ok;
        }

        /// <summary>
        /// Builds a comma-separated map of NAME=START:SIZE entries, with the start as eight hex
        /// digits and the size unpadded. E.g. 2 KB EEPROM, 64 KB flash, ECC ratio 8 and 256-byte
        /// rows give
        /// "EEPROM=90200000:800,PROGRAM=00000000:10000,CONFIG=80000000:2000,PROTECT=90400000:40".
        /// </summary>
        private static string GetHexFileAddresses(ICyDcDevice dev)
        {
            var addresses = new StringBuilder();
            
            // NOTE: we could ask device what is eeprom address using GetEepromAddresses(), this is just easier and we know it never changes.
            const uint eepromAddress = 0x90200000;

            var bytesResource = dev.GetResource(CyDevCatRsc.EEPROM_KB);
            // A device without an EEPROM resource gets size 0. Fractional KB are truncated, e.g.
            // 0.5 KB gives 512.
            var eepromSize = (bytesResource != null) ? ((int)(bytesResource.DoubleValue * 1024)) : 0;
            addresses.AppendFormat(",{0}={1:X8}:{2:X}", "EEPROM", eepromAddress, eepromSize);

            var flashSize = dev.GetResource(CyDevCatRsc.FLASH_KB).IntValue * 1024;
            var eccRatio = dev.DeviceParams.FlashEccRatio;
            addresses.AppendFormat(",{0}={1:X8}:{2:X}", "PROGRAM", 0x00000000u, flashSize);

            // Note: Config size is return in FlashSize, we need to adjust for ECC
            var configSize = flashSize / eccRatio;
            addresses.AppendFormat(",{0}={1:X8}:{2:X}", "CONFIG", 0x80000000u, configSize);

            // Protection Rows are based on flash size and rows are direct represenation of existing flash rows
            // Protection rows cover just the flash program data (even when ECC is on), so divide by 4.
            var flashRowSize = dev.DeviceParams.FlashRowSizeBytes;
            // E.g. 65536 bytes of flash with 256-byte rows gives 65536 / 1024 = 64.
            var protectionSize = (uint)(flashSize / (flashRowSize * 4));
            addresses.AppendFormat(",{0}={1:X8}:{2:X}", "PROTECT", 0x90400000u, protectionSize);

            // Each entry starts with a comma, so trimming removes the leading one from the first
            // entry.
            return addresses.ToString().Trim(',');
        }

        /// <summary>
        /// A standard project gets -o hex, -f ihx and the common arguments. Bootloader variants
        /// also get -blver metadata, the checksum and size address files, the flash row size and
        /// the endianness. If the bootloader data can't be read, -blver is left out while the other
        /// bootloader arguments are still added. The command is appended in every case, and the
        /// error is reported through the return value.
        /// </summary>
        private CyErr AddCyHexFileCommands(List<Tuple<string, IEnumerable<string>>> commands)
        {
            var outFile = m_toolchain.GetHexTargetFile(m_project, m_buildContext);
            var sourceFile = Path.ChangeExtension(outFile, ".ihx");
            var args = new List<string> { "-o", outFile, "-f", sourceFile };
            var err = AddCommonCyHexToolCmds(args);

            switch (m_project.BuildVariation)
            {
                case DralaLixProjectVariation.Bootloader:
                case DralaLixProjectVariation.Launcher:
                case DralaLixProjectVariation.MultiAppBootloader:
                    if (err.IsOk)
                    {
                        CyBootloaderBuildData bldData;
                        err = m_project.GetBootloaderData(out bldData);
                        if (err.IsOk)
                        {
                            var metaData = CyPrjMgmtProjectPrivoNoExe.GetBootloaderMetaData(m_project, bldData);

                            var metaString = string.Empty;
                            foreach (var b in metaData)
                            {
                                metaString += b.ToString("X2");
                            }

                            args.Add("-blver");
                            args.Add(metaString);
                        }

                        var outputChecksumName = GetCksmAddressFilePath();
                        var outputSizeName = GetSizeAddressFilePath();

                        args.Add("-blcks");
                        args.Add(outputChecksumName);
                        args.Add("-blsize");
                        args.Add(outputSizeName);
                        AddFlashLineLenArg(m_project.SelectedDevice, args);
                        AddEndian(args);
                    }
                    break;
            }
            commands.Add(new Tuple<string, IEnumerable<string>>(CyHexToolHelper.HEX_TOOL_NAME, args));
            return err;
        }

        /// <summary>
        /// The order is protection file (only when protect.hex exists), EEPROM, unpadded silicon
        /// ID, address map, two meta bytes, then customer and write-once NVL values and ECC, which
        /// are added only when the NVL values could be read. The returned error is the one from
        /// GetNVLValue.
        /// </summary>
        private CyErr AddCommonCyHexToolCmds(List<string> args)
        {
            var err = CyErr.Ok;

            var flashProt = GetFlashProtectionFile();
            if (flashProt != null && CyFile.Exists(flashProt.VirtualName, out err))
            {
                args.Add("-prot"); args.Add(flashProt.CalcPersistentNameString());
            }
            AddEepromArgs(args);

            args.Add("-id");
            var dev = m_project.SelectedDevice;
            args.Add(string.Format("{0:X}", dev.GetSiliconID()));
            var hexFileAddrs = GetHexFileAddresses(dev);
            args.Add("-a");
            args.Add(hexFileAddrs);

            byte[] mValue;
            err = GetMetaValue(out mValue);
            args.Add("-meta");
            string mValueStr = string.Empty;
            foreach (var b in mValue)
            {
                mValueStr += b.ToString("X2");
            }

            args.Add(mValueStr);

            byte[] nvl;
            uint writeOnce;
            err = GetNVLValue(out nvl, out writeOnce);
            if (err.IsOk)
            {
                args.Add("-cunv");
                var nvlStr = string.Empty;
                foreach (var b in nvl)
                {
                    nvlStr += b.ToString("X2");
                }
                args.Add(nvlStr);

                args.Add("-wonv");
                var woStr = string.Empty;
                // BitConverter uses the host's byte order, so on a little-endian host 0x12345678
                // gives "78563412".
                var woBytes = BitConverter.GetBytes(writeOnce);
                for (int i = 0; i < woBytes.Length; i++)
                {
                    woStr += woBytes[i].ToString("X2");
                }
                args.Add(woStr);
                AddEccArgsIfNecessary(args);
            }

            return err;
        }

        /// <summary>
        /// Only a System DWR model exposing boot configuration is used. If ECC is supported the
        /// argument after -ecc is "ON" when ECC is enabled, otherwise the generated config.hex path
        /// if it exists, otherwise "OFF". If ECC is unsupported, nothing is added and the result is
        /// Ok.
        /// </summary>
        private CyErr AddEccArgsIfNecessary(List<string> args)
        {
            var err = CyErr.Ok;
            var galdeniaBoot = this.m_project.DWRMgr.GetResourceModel(CyResourceType.System) as ICyBootConfigurationQuery;
            if (galdeniaBoot != null)
            {
                if (galdeniaBoot.EccSupported)
                {
                    args.Add("-ecc");
                    if (galdeniaBoot.EccEnabled)
                    {
                        args.Add("ON");
                    }
                    else
                    {
                        var eccFile = GetEccFile();
                        if (eccFile != null)
                        {
                            args.Add(eccFile.CalcPersistentNameString());
                        }
                        else
                        {
                            args.Add("OFF");
                        }
                    }
                }
            }
            else
            {
                err = new CyErr("Unable to get boot config info from System DWR");
            }
            return err;
        }

        /// <summary>
        /// -ee is added only when eeprom.hex is found in the generated folder, exists on disk, and
        /// the boot configuration says the EEPROM is used. The method always returns Ok.
        /// </summary>
        private CyErr AddEepromArgs(List<string> args)
        {
            CyErr err;
            var galdeniaBoot = this.m_project.DWRMgr.GetResourceModel(CyResourceType.System) as ICyBootConfigurationQuery;

            var eepromFile = GetEepromFile();
            if (eepromFile != null)
            {
                if (CyFile.Exists(eepromFile.VirtualName, out err))
                {
                    if (galdeniaBoot.UseEeprom)
                    {
                        args.Add("-ee"); args.Add(eepromFile.CalcPersistentNameString());
                    }
                }
            }
            return CyErr.Ok;
        }

        private CyErr GetNVLValue(out byte[] custNvl, out uint woNvl)
        {
            var err = CyErr.Ok;

            // Defaults give callers an empty customer NVL and zero write-once value when the model
            // can't be reached.
            custNvl = new byte[0];
            woNvl = 0;

            var device = m_project.SelectedDevice;
            var galdeniaBoot = this.m_project.DWRMgr.GetResourceModel(CyResourceType.System) as ICyP3NVLQuery;
            if (galdeniaBoot != null)
            {
                err = galdeniaBoot.GetWoNvl(out woNvl);
                if (err.IsOk)
                {
                    // The customer NVL is read only after the write-once value was read without
                    // error.
                    err = galdeniaBoot.GetCustNvl(out custNvl);
                }
            }
            else
            {
                err = new CyErr("Unable to obtain NVL information, could not access model");
            }
            return err;
        }

        /// <summary>
        /// Produces two bytes: the low byte of the silicon revision mapping and a debug flag. The
        /// flag defaults to 1 when no debug configuration model is available. E.g. revision 2 with
        /// debugging on gives "0201" once formatted.
        /// </summary>
        private CyErr GetMetaValue(out byte[] meta)
        {
            var err = CyErr.Ok;
            meta = new byte[2];
            byte debugHasBreakpt = 1;
            string activeDebugChip;

            var galdeniaBoot = this.m_project.DWRMgr.GetResourceModel(CyResourceType.System) as IZalroVioConfigurationQuery;
            if (galdeniaBoot != null)
            {
                bool debugEnabled;
                err = galdeniaBoot.GetDebugEnabled(out debugEnabled, out activeDebugChip);
                debugHasBreakpt = (byte)(debugEnabled ? 1 : 0);
            }

            var siliconRev = (byte)this.m_project.SelectedDevice.GetSiliconRevMapping();
            meta = new byte[] { siliconRev, debugHasBreakpt };
            return err;
        }

        private CyPrjMgmtFile GetEccFile()
        {
            return GetGeneratedSourcePath(m_project, "config.hex");
        }

        private CyPrjMgmtFile GetEepromFile()
        {
            return GetGeneratedSourcePath(m_project, "eeprom.hex");
        }

        private CyPrjMgmtFile GetFlashProtectionFile()
        {
            return GetGeneratedSourcePath(m_project, "protect.hex");
        }

        /// <summary>
        /// Searches only the top level of the project's generated-architecture container. Returns
        /// null when either the container or the file is missing, which callers check before using
        /// the file.
        /// </summary>
        private CyPrjMgmtFile GetGeneratedSourcePath(CyPrjMgmtProjectPrivoNoExe proj, string fileName)
        {
            CyPrjMgmtFile protFile = null;
            var genSource = proj.FindItemByCanonicalName<CyPrjMgmtBaseContainer>(proj.GenArchitectureDir, true);
            if (genSource != null)
            {
                protFile = genSource.FindItemByDisplayName<CyPrjMgmtFile>(fileName, SearchOption.TopDirectoryOnly, false);
            }
            return protFile;
        }

    }
}
