/*
 * Reads bootloader settings from a hex file, decodes and encodes the customer NVL bytes, and
 * describes build steps and phases for a monitor that logs phase names. The public
 * CyBootloaderData constructor stores the anchor directory and file paths, then calls UpdateData.
 * UpdateData resolves the hex path, reads the hex file, requires 12 bytes of metadata, looks the
 * device up in the catalog and extracts the bootloader metadata. It records the outcome in m_err
 * rather than throwing. Size is computed lazily from the elf file through GetFlashUsage and cached
 * in m_size. CyLogBuildMonitor needs Start before StartingPhase, because Start supplies the stage
 * array that StartingPhase searches.
 */
using System;
using NorleNo.Common.Base;
using System.IO;
using System.Diagnostics;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyBootloaderData
    {
        /// <summary>
        /// A dummy instance that represents an invalid data set
        /// </summary>
        public static readonly CyBootloaderData INVALID = new CyBootloaderData(string.Empty, string.Empty, string.Empty, new CyErr("INVALID"));

        /// <summary>
        /// The directory that relative HexFile and ElfFile paths are resolved against by
        /// CreateCanonical, both in UpdateData and in Size.
        /// </summary>
        public readonly string AnchorDir;
        /// <summary>
        /// absolute path to the bootloader hex
        /// </summary>
        public readonly string HexFile;
        /// <summary>
        /// absolute path to the bootloader elf
        /// </summary>
        public readonly string ElfFile;
        /// <summary>
        /// Holds the result of the last UpdateData, the error copied by UpdatePaths, or the
        /// "INVALID" error of INVALID. IsValid and InvalidMsg read it, and UpdateData sets it on
        /// every path it takes.
        /// </summary>
        private CyErr m_err;

        public bool IsValid
        {
            // Becomes true only when UpdateData reaches a device known to the catalog, because
            // that is the only branch that assigns CyErr.Ok.
            get { return m_err.IsOk; }
        }

        public string InvalidMsg
        {
            get { return m_err.Message; }
        }

        // The checksum type (byte 12 of the A.0.cyacd)
        public byte ChecksumType
        { get; private set; }

        // Whether the checksum uses ECC
        public bool ChecksumEcc
        { get; private set; }

        // The version byte (byte 13 and 14 of the A.0.cyacd)
        public UInt16 Version
        { get; private set; }

        // The number of applications (byte 28 of the A.0.cyacd)
        public int ApplicationImages
        { get; private set; }

        // Whether the bootloader has EEPROM programming capabilities
        public bool HasEeprom
        { get; private set; }

        /// <summary>
        /// Cached flash size, where zero means not yet computed. A failed computation also leaves
        /// zero, so each read of Size after a failure tries again.
        /// </summary>
        private uint m_size;
        /// <summary>
        /// The size (in bytes) of the elf file
        /// </summary>
        public uint Size
        {
            get
            {
                // Computes only for valid data. The elf path is resolved against AnchorDir and
                // measured for the catalog device that matches SelectedDeviceID.
                if (m_size == 0 && IsValid)
                {
                    ICyDcDevice device = CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(SelectedDeviceID);
                    CyErr err;
                    string elfFile = CyApp.GetCurrentApp().PathUtil.CreateCanonical(ElfFile, AnchorDir, out err);
                    err = CyBootloaderData.GetFlashUsage(device, elfFile, out m_size);
                    // GetFlashUsage leaves uint.MaxValue in m_size when it fails, so the cache is
                    // put back to zero here to allow a retry.
                    if (err.IsNotOk)
                    {
                        m_size = 0;
                    }
                }
                return m_size;
            }
        }

        /// <summary>
        /// The device ID selected by the A.0.cyacd for PrivoNo 3/4
        /// </summary>
        public uint SelectedDeviceID
        { get; private set; }

        /// <summary>
        /// The device revision selected by the A.0.cyacd
        /// </summary>
        public byte SelectedDeviceRev
        { get; private set; }

        /// <summary>
        /// The customer NVL settings read from the hex file
        /// </summary>
        public CyP3CustNvl CustomerNvlSettings
        { get; private set; }

        /// <summary>
        /// The protection modes enforced by the A.0.cyacd
        /// </summary>
        public byte ChipProtection
        { get; private set; }

        /// <summary>
        /// Taken from the bootloader metadata. When it is true, UpdateData forces ApplicationImages
        /// to 1.
        /// </summary>
        public bool CopierEnabled
        { get; private set; }

        public bool LauncherEnabled
        { get; private set; }

        /// <summary>
        /// Reads the bootloader data from the hex file.
        /// </summary>
        /// <param name="anchorDir"></param>
        /// <param name="hexFilePath"></param>
        /// <param name="elfFilePath"></param>
        public CyBootloaderData(string anchorDir, string hexFilePath, string elfFilePath)
        {
            // Errors do not throw but are recorded in m_err, so callers should check IsValid after
            // construction.
            AnchorDir = anchorDir;
            HexFile = hexFilePath;
            ElfFile = elfFilePath;
            UpdateData();
        }

        /// <summary>
        /// Skips reading the hex file entirely. INVALID and UpdatePaths use it to set an error or
        /// to copy values that were already parsed.
        /// </summary>
        private CyBootloaderData(string anchorDir, string hexFilePath, string elfFilePath, CyErr err)
        {
            AnchorDir = anchorDir;
            HexFile = hexFilePath;
            ElfFile = elfFilePath;
            m_err = err;
        }

        /// <summary>
        /// Copy an instance (updating the hex and file paths).
        /// </summary>
        /// <param name="anchorDir"></param>
        /// <param name="hexFilePath"></param>
        /// <param name="elfFilePath"></param>
        /// <param name="btldrData"></param>
        /// <returns></returns>
        internal static CyBootloaderData UpdatePaths(string anchorDir, string hexFilePath, string elfFilePath, CyBootloaderData btldrData)
        {
            // The new paths are stored but not reread, so the copy keeps the source's validity and
            // cached size. The object initializer runs after the constructor and can reach the
            // private setters because it is inside the class.
            return new CyBootloaderData(anchorDir, hexFilePath, elfFilePath, btldrData.m_err)
            {
                ApplicationImages = btldrData.ApplicationImages,
                ChecksumEcc = btldrData.ChecksumEcc,
                ChecksumType = btldrData.ChecksumType,
                ChipProtection = btldrData.ChipProtection,
                CustomerNvlSettings = btldrData.CustomerNvlSettings,
                SelectedDeviceID = btldrData.SelectedDeviceID,
                SelectedDeviceRev = btldrData.SelectedDeviceRev,
                m_size = btldrData.m_size,     // copies cached value from btldrData
                Version = btldrData.Version,
                HasEeprom = btldrData.HasEeprom,
                CopierEnabled = btldrData.CopierEnabled,
                LauncherEnabled = btldrData.LauncherEnabled,
            };
        }

        /// <summary>
        /// Measures the elf file with a parser chosen by device family. flashUsage stays
        /// uint.MaxValue unless both the device check and UpdateSize succeed.
        /// </summary>
        internal static CyErr GetFlashUsage(ICyDcDevice device, string elfFile, out uint flashUsage)
        {
            CyErr err = CyErr.Ok;
            CySizeParser sizeParser = null;
            // PrivoNo 3 images are measured with a PrivoNo 3 size parser; M0S8 and PrivoNo 5 use the elf
            // tool parser; any other device is an error.
            if (CyDcUtils.IsPrivoNo3(device))
            {
                sizeParser = new CySizePrivoNo3Parser(DralaLixProjectVariation.Bootloader);
            }
            else if (CyDcUtils.IsM0S8(device) || CyDcUtils.IsPrivoNo5(device))
            {
                sizeParser = new CyElfToolSizeParser(DralaLixProjectVariation.Bootloader);
            }
            else
            {
                err = new CyErr("Unexpected device selected.");
            }
            // Assigned before any test so that the out parameter has a value on every path.
            flashUsage = uint.MaxValue;
            if (err.IsOk)
            {
                err = sizeParser.UpdateSize(elfFile);
                if (err.IsOk)
                {
                    flashUsage = sizeParser.FlashSize;
                }
            }
            return err;
        }

        public void UpdateData()
        {
            CyErr err;
            TelteTiaHexFile hexFile = null;
            // A relative HexFile is made canonical against AnchorDir. A failure here stops the
            // update with the path error wrapped in the message.
            string canonHexFile = CyApp.GetCurrentApp().PathUtil.CreateCanonical(HexFile, AnchorDir, out err);
            if (err.IsNotOk)
            {
                err = new CyErr("Invalid bootloader hex file. {0}", err.Message);
                m_err = err;
                return;
            }
            err = TelteTiaHexFile.Read(canonHexFile, out hexFile);
            // The metadata must be exactly 12 bytes, because the silicon ID and revision are read
            // from it next. The IsOk test comes first so that hexFile is not touched when Read
            // failed.
            if (err.IsOk && hexFile.MetaData.Length != 12)
            {
                err = new CyErr("Could not find metadata section");
            }
            if (err.IsNotOk)
            {
                err = new CyErr("Invalid bootloader hex file. {0}", err.Message);
                m_err = err;
                return;
            }

            TelteTiaHexFile.TelteTiaHexMetaData siliconInfo = new TelteTiaHexFile.TelteTiaHexMetaData(hexFile.MetaData);
            this.SelectedDeviceID = siliconInfo.SiliconID;
            this.SelectedDeviceRev = siliconInfo.SiliconRev;

            // True whenever the hex file holds any EEPROM bytes, whatever the device turns out to
            // be.
            this.HasEeprom = hexFile.EepromData.Length > 0;

            ICyDcCatalog deviceCatalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            ICyDcDevice device = deviceCatalog.GetDevice(this.SelectedDeviceID);
            // Device ID, revision and HasEeprom stay set even when the device is unknown. The
            // message uses the catalog's display name when there is one, and otherwise something
            // like "ID: 305419896".
            if (device == null)
            {
                string name = deviceCatalog.LookupDeviceDisplayName(this.SelectedDeviceID, true);
                if (string.IsNullOrEmpty(name))
                {
                    name = "ID: " + this.SelectedDeviceID;
                }
                err = new CyErr(CyPrjMgmtResource.InvalidBootloaderDeviceFmtString, name, CyApp.GetCurrentApp().AppProductName);
            }
            else
            {
                // Only P35 devices get CustomerNvlSettings and only M0S8 devices get
                // ChipProtection. For other devices these keep their defaults of null and 0.
                if (CyDcUtils.IsP35(device))
                {
                    CustomerNvlSettings = new CyP3CustNvl(hexFile.CustNvlData);
                    byte[] driveMode = hexFile.WoNvlData;
                }
                else if (CyDcUtils.IsM0S8(device))
                {
                    byte[] cp = hexFile.ChipProtectData;
                    ChipProtection = cp[0];
                }
                byte[] fp = hexFile.FlashProtectData;

                // The second argument is true for every device except PrivoNo 3, which selects how
                // the bootloader metadata is read.
                TelteTiaHexFile.BootloaderMetaData.ExtractBtldrData(
                    hexFile, !CyDcUtils.IsPrivoNo3(device),
                    out UInt16 ver, out byte by, out byte sum, out bool ecc, out bool copy, out bool launch);

                Version = ver;
                // With copy true and by equal to 3, ApplicationImages becomes 1; with copy false
                // it becomes 3.
                ApplicationImages = copy ? 1 : by;
                ChecksumType = sum;
                ChecksumEcc = ecc;
                CopierEnabled = copy;
                LauncherEnabled = launch;
                
                // Clearing the cache makes the next read of Size measure the elf file again for
                // the new data.
                m_size = 0;         // reset so re-calculated

                err = CyErr.Ok;
            }
            m_err = err;
        }
    }

    /// <summary>
    /// Converts between four packed customer NVL bytes and named fields, in both directions.
    /// </summary>
    public class CyP3CustNvl
    {
        public enum DriveMode
        {
            HighZ_BufferOff = 0,
            HighZ_BufferOn = 1,
            PullUp = 2,
            PullDown = 3
        }

        public enum DigitalPhaseDelay
        {
            Disabled_0,
            NS_2_5,
            NS_3_5,
            NS_4_5,
            NS_5_5,
            NS_6_5,
            NS_7_5,
            NS_8_5,
            NS_9_5,
            NS_10_5,
            NS_11_5,
            NS_12_5,
            Disabled_12,
            Disabled_13,
            Disabled_14,
            Disabled_15
        }

        public enum DebugPortSelect
        {
            JTAG_5 = 0,
            JTAG_4 = 1,
            SWD = 2,
            DISABLED = 3,
            SWD_SWV = 6
        }

        /// <summary>
        /// The byte constructor keeps a reference to the caller's array, while the field
        /// constructor builds a new 4-byte array.
        /// </summary>
        public readonly byte[] Data;
        public readonly DriveMode[] PortDriveMode;
        public readonly bool OptionalXres;
        public readonly bool EccEnabled;
        public readonly bool FastIMO;
        public readonly bool ProtectionEnabled;
        public readonly DebugPortSelect DPS;
        public readonly DigitalPhaseDelay PhaseDelay;

        public CyP3CustNvl(byte[] data)
        {
            Data = data;
            PortDriveMode = new DriveMode[9];
            // The array must hold at least 4 bytes. Bytes 0 and 1 each pack four 2-bit drive modes
            // with the lowest port in the lowest bits. For example, Data[0] = 0xE4 (11100100)
            // gives port 0 HighZ_BufferOff, port 1 HighZ_BufferOn, port 2 PullUp and port 3
            // PullDown.
            PortDriveMode[0] = (DriveMode)(Data[0] & 3);
            PortDriveMode[1] = (DriveMode)((Data[0] >> 2) & 3);
            PortDriveMode[2] = (DriveMode)((Data[0] >> 4) & 3);
            PortDriveMode[3] = (DriveMode)((Data[0] >> 6) & 3);
            PortDriveMode[4] = (DriveMode)(Data[1] & 3);
            PortDriveMode[5] = (DriveMode)((Data[1] >> 2) & 3);
            PortDriveMode[6] = (DriveMode)((Data[1] >> 4) & 3);
            PortDriveMode[7] = (DriveMode)((Data[1] >> 6) & 3);
            PortDriveMode[8] = (DriveMode)(Data[2] & 3);
            // In byte 2, bits 0 and 1 hold port 8, bit 7 holds optional XRES and bit 6 holds
            // protection.
            OptionalXres = (Data[2] & 128) > 0;
            ProtectionEnabled = (Data[2] & 64) > 0;
            // The upper nibble of byte 3 ranges from 0 to 15, so every value maps to one of the
            // sixteen DigitalPhaseDelay members.
            PhaseDelay = (DigitalPhaseDelay)(Data[3] >> 4);
            EccEnabled = (Data[3] & 8) > 0;
            FastIMO = (Data[3] & 1) > 0;
            // Bits 1 and 2 give values 0 to 3, so decoding never produces SWD_SWV (6). Bit 3 is
            // ECC and bit 0 is FastIMO.
            DPS = (DebugPortSelect)((Data[3] >> 1) & 3);
        }

        /// <summary>
        /// dm must have at least 9 entries and uses the same bit layout as the byte constructor,
        /// with bits 2 to 5 of byte 2 left at zero. DPS = SWD_SWV (6) is stored as 6 &amp; 3 = 2,
        /// so decoding Data again gives SWD.
        /// </summary>
        public CyP3CustNvl(DriveMode[] dm, bool optionalXres, bool protectionEnabled, bool eccEnabled, bool fastIMO, DebugPortSelect dps, DigitalPhaseDelay phaseDelay)
        {
            PortDriveMode = dm;
            OptionalXres = optionalXres;
            ProtectionEnabled = protectionEnabled;
            EccEnabled = eccEnabled;
            FastIMO = fastIMO;
            DPS = dps;
            PhaseDelay = phaseDelay;
            Data = new byte[4];
            Data[0] = (byte)(((byte)dm[3] << 6) | ((byte)dm[2] << 4) | ((byte)dm[1] << 2) | (byte)dm[0]);
            Data[1] = (byte)(((byte)dm[7] << 6) | ((byte)dm[6] << 4) | ((byte)dm[5] << 2) | (byte)dm[4]);
            Data[2] = (byte)(((OptionalXres ? 128 : 0) | (ProtectionEnabled ? 64 : 0) | (byte)dm[8]));
            // Only the low two bits of the debug port value are stored in bits 1-2.
            Data[3] = (byte)(((byte)phaseDelay << 4) | (EccEnabled ? 8 : 0) | (((byte)DPS & 3) << 1) | (FastIMO ? 1 : 0));
        }
    }

    /// <summary>
    /// Pairs a display name with the delegate that performs the step. ToString returns the name, so
    /// lists of steps display it.
    /// </summary>
    public class CyBuildStep
    {
        public readonly string Name;
        public readonly CyBuildStepDelegate Function;

        public CyBuildStep(string name, CyBuildStepDelegate function)
        {
            Name = name;
            Function = function;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Named build phases, each with a Phase group and an EstimatedTime weight. StartingPhase
    /// matches phases by reference, so callers should pass these shared static instances.
    /// </summary>
    [DebuggerDisplay("Phase={Phase} {Name}")]
    public class CyBuildPhaseData
    {
        public const string ANALOG_PHASE = "Analog";
        public const string DIGITAL_PHASE = "Digital";
        public const string SOFTWARE_PHASE = "Software";
        public const string NO_PHASE = "";

        public static readonly CyBuildPhaseData CLEAN = new CyBuildPhaseData("Cleaning...", SOFTWARE_PHASE, 200);
        public static readonly CyBuildPhaseData COMPILE = new CyBuildPhaseData("Compiling...", SOFTWARE_PHASE, 7000);
        public static readonly CyBuildPhaseData LINK = new CyBuildPhaseData("Linking...", SOFTWARE_PHASE, 2000);
        public static readonly CyBuildPhaseData LIBRARY_GENERATION = new CyBuildPhaseData("Library Generation...", SOFTWARE_PHASE, 2000);
        public static readonly CyBuildPhaseData IDE_LIBRARY_CREATION = new CyBuildPhaseData("IDE Library Creation...", SOFTWARE_PHASE, 100);
        public static readonly CyBuildPhaseData PREBUILDSTEPS = new CyBuildPhaseData("Pre-build Steps...", SOFTWARE_PHASE, 200);
        public static readonly CyBuildPhaseData POSTBUILDSTEPS = new CyBuildPhaseData("Post-build Steps...", SOFTWARE_PHASE, 200);
        public static readonly CyBuildPhaseData UPDATEUV5 = new CyBuildPhaseData("Update UV5 project...", SOFTWARE_PHASE, 200);
        public static readonly CyBuildPhaseData UPDATEMAKEGENSOURCE = new CyBuildPhaseData("Update gen_source file ...", SOFTWARE_PHASE, 200);
        public static readonly CyBuildPhaseData THIRDPARTYINTEGRATION = new CyBuildPhaseData("Integration with third party IDEs...", SOFTWARE_PHASE, 200);
        public static readonly CyBuildPhaseData HEXFILEGENERATION = new CyBuildPhaseData("Hex File Generation...", SOFTWARE_PHASE, 100);

        public readonly string Name;
        public readonly int EstimatedTime;
        public readonly string Phase;

        public CyBuildPhaseData(string name, string phase, int estimatedTime)
        {
            Name = name;
            Phase = phase;
            EstimatedTime = estimatedTime;
        }
    }

    /// <summary>
    /// Writes one status line to the message manager each time a phase starts.
    /// </summary>
    public class CyLogBuildMonitor : ICyBuildProgressMonitor
    {
        private readonly CyStsMsgMgr m_msgMgr;
        private string m_messageTag;
        private CyBuildPhaseData[] m_stages;

        public CyLogBuildMonitor(CyStsMsgMgr msgMgr)
        {
            m_msgMgr = msgMgr;
        }

        /// <summary>
        /// An index at or past the end of the stages yields an empty name. With tag "Build" that
        /// produces "Build " with a trailing space, and with no tag it produces an empty line.
        /// </summary>
        private string GetStatusMessage(int stage)
        {
            string msg = string.Empty;
            if (stage < m_stages.Length)
            {
                msg = m_stages[stage].Name;
            }

            if (!string.IsNullOrEmpty(m_messageTag))
            {
                return m_messageTag + " " + msg;
            }
            else
            {
                return msg;
            }
        }

        /// <summary>
        /// Must run before StartingPhase; until it does, m_stages is null and StartingPhase would
        /// throw NullReferenceException.
        /// </summary>
        public void Start(CyBuildPhaseData[] stages, string tag)
        {
            m_messageTag = tag;
            m_stages = stages;
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Finds the phase by reference equality. When the phase is absent, i ends at
        /// m_stages.Length and only the tag is written.
        /// </summary>
        public void StartingPhase(CyBuildPhaseData phase)
        {
            int i = 0;
            for (; i < m_stages.Length; i++)
            {
                if (m_stages[i] == phase)
                {
                    break;
                }
            }
            m_msgMgr.WriteLine(GetStatusMessage(i));
        }
    }
}
