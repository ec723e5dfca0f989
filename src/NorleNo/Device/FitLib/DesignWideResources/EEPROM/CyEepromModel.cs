/*
 * Keeps the EEPROM image for the selected device in the resource manager's storage, as one hex
 * string plus an in-hex-file flag, and rebuilds the image on each read. The memory size comes from
 * the device's EEPROM kilobyte resource and is halved when the owning project is a loadable build
 * with more than one application image. The base address comes from the register map block named
 * EE. Each partial change is a read-modify-write: GetStoredData decodes and sizes the image, the
 * caller patches it, and SetEepromData(SavedEepromData) encodes and stores it whole. CSV import
 * and export and the 64-byte blocks for hex output all work on that same image.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using NorleNo.Common.Db.GarreTec;

using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Base;
using System.Collections;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.EEPROM
{
    /// <summary>
    /// Stores all the information for the Eeprom.
    /// </summary>
    public class CyEepromModel : CyResourceModel, ICyEepromModel
    {
        #region Stored Data Entries
        /// <summary>
        /// Keys of the two entries stored under the EEPROM resource key.
        /// </summary>
        private const String DataKey = "DataKey";
        private const String InHexFileKey = "InHexFileKey";
        #endregion

        #region Defaults
        /// <summary>
        /// Fill value for every address when no image has been stored yet.
        /// </summary>
        public const Byte DEFAULT_VALUE = 0xFF;
        private const Boolean DEFAULT_IN_HEX_FILE = false;
        #endregion

        #region CSV
        private const Char CSV_SEPARATOR = ',';

        private const String CSV_VERSION_KEY = "Version";
        private const Byte CSV_VERSION = 1;
        #endregion

        /// <summary>
        /// Set only by UpdateEnablement; when true, NumAddresses is halved.
        /// </summary>
        private Boolean m_isMultiApp = false;

        public CyEepromModel(ICyResourceModelMgr dwrMgr)
            : base(dwrMgr)
        {
            // Works out IsMultiApp before any size is read, then raises a model change.
            UpdateEnablement();
        }

        protected override void Dispose(Boolean wasUser)
        {
            base.Dispose(wasUser);
        }

        public override CyResourceType ResourceType
        {
            get { return CyResourceType.EEPROM; }
        }

        public override string ResourceLocalizedName
        {
            get
            {
                return ralrilor.EepromName;
            }
        }

        protected override void InitializeDeviceInfo(ICyDcDevice device)
        {
            // no-op
        }

        protected override Boolean DoRequireReload(List<CyResourceType> resources)
        {
            return false;
        }

        protected override void ReloadDWRInfo(CyDWRChangeType changeType)
        {
            // no-op
        }

        protected override void ReloadDesignInfo(CyFullDesign design)
        {
            // no-op
        }

        public override void FitterDataChanged(String fitterDBPath)
        {
            // The size depends on IsMultiApp, so IsMultiApp is recomputed before the base class
            // handles the change.
            UpdateEnablement();
            base.FitterDataChanged(fitterDBPath);
        }

        public override void SaveAllDataInDWRMgr()
        {
            // Replaces storage with a default image: DEFAULT_VALUE in every byte, sized by the
            // current NumAddresses, and the flag off.
            SavedEepromData allData = CreateDefaultData();
            SetEepromData(allData);
        }

        public override String GetErrorMsg(String id)
        {
            return String.Empty;
        }

        protected override void UpdateErrors()
        {
        }

        protected override CyAutomation.ICyAutoDwrCategory CreateAutoModel()
        {
            return new CyAutoDwrCategoryEEPROM(WellaTo.MainFramework, this);
        }

        private bool IsMultiApp
        {
            get { return m_isMultiApp; }
            set { m_isMultiApp = value; }
        }

        public UInt32 EepromBaseAddress
        {
            get
            {
                CyBlockRegMap regMap = DWRMgr.SelectedDevice.RegisterMap;
                CyBlockInst eepromBlock = regMap.GetBlockByName("EE");
                // Without an EE block the base address is 0.
                return eepromBlock == null ? 0 : eepromBlock.Address;
            }
        }

        public UInt32 NumAddresses
        {
            get
            {
                ICyDcDevice device = DWRMgr.SelectedDevice;
                if (device == null)
                {
                    return 0;
                }

                CyDcResource resource = device.GetResource(CyDevCatRsc.EEPROM_KB);
                if (resource == null)
                {
                    return 0;
                }

                // The resource is given in kilobytes: 2 KB gives 2048 addresses, or 1024 when
                // IsMultiApp is true.
                UInt32 numAddr = (UInt32) (((Double) resource.DoubleValue)*1024);

                if (IsMultiApp)
                {
                    numAddr = numAddr/2;
                }

                return numAddr;
            }
        }

        #region CSV
        internal CyErr ImportFromFile(String fileName)
        {
            CyErr err;
            // Each element of the returned array is treated as one line.
            String[] data = CyFile.ReadAllText(fileName, out err);
            if (!err.IsOk)
            {
                return err;
            }

            if (data.Length < 2)
            {
                return new CyErr("No data found.");
            }

            Byte version;
            String[] firstLineData = data[0].Split(CSV_SEPARATOR);
            // The first line must be Version, a comma and a byte; export writes "Version, 1",
            // which parses because the default integer style allows surrounding white space.
            if (firstLineData.Length < 2 || firstLineData[0] != CSV_VERSION_KEY || !Byte.TryParse(firstLineData[1], out version))
            {
                return new CyErr("Unable to read version info.");
            }

            CyVector<Byte> myData = new CyVector<byte>();

            // Every comma-separated entry on the lines that follow is one byte, in address order;
            // line breaks carry no meaning, and an empty entry, such as one left by a trailing
            // comma, fails the parse.
            for (Int32 lineIdx = 1; lineIdx < data.Length; lineIdx++)
            {
                String[] lineData = data[lineIdx].Split(CSV_SEPARATOR);
                foreach (String addrValue in lineData)
                {
                    String addr = addrValue.Trim();
                    NumberStyles style;
                    // if value starts with 0x then it will be hex
                    if (addr.ToLower().StartsWith(@"0x"))
                    {
                        addr = addr.Substring(2);
                        // With 0x stripped the digits are read as hex, so 0x1F gives 31; other
                        // entries are decimal with an optional sign, so -1 or 300 fail as out of
                        // range.
                        style = NumberStyles.AllowHexSpecifier;
                    }
                    else
                    {
                        style = NumberStyles.AllowLeadingSign;
                    }

                    Byte value;
                    if (!Byte.TryParse(addr, style, null, out value))
                    {
                        return new CyErr("Unable to parse line \"{0}\", \"{1}\" is in invalid entry", data[lineIdx], addrValue);
                    }

                    myData.Add(value);
                }
            }


            SavedEepromData savedData = GetStoredData();
            // Values are copied from offset 0; values beyond the memory size are dropped, and
            // addresses past the last value keep their stored bytes.
            for (Int32 dataIdx = 0; dataIdx < myData.Count && dataIdx < savedData.Data.Length; dataIdx++)
            {
                savedData.Data[dataIdx] = myData[dataIdx];
            }

            // The image is stored only once the whole file has parsed, so a parse error leaves
            // storage unchanged.
            SetEepromData(savedData);

            return CyErr.Ok;
        }

        internal CyErr ExportToFile(String fileName)
        {
            SavedEepromData savedData = GetStoredData();

            StringBuilder str = new StringBuilder();
            // The header line reads "Version, 1".
            str.Append(CSV_VERSION_KEY).Append(CSV_SEPARATOR).Append(" ").Append(CSV_VERSION).AppendLine();
            for (Int32 idx = 0; idx < savedData.Data.Length; idx++)
            {
                str.Append(@"0x" + savedData.Data[idx].ToString(@"X2"));

                // Sixteen values per line: a line break follows every sixteenth value and a comma
                // and space follow the others, so 32 bytes give two lines of 16.
                if (idx%16 == 15)
                {
                    str.AppendLine();
                }
                else
                {
                    str.Append(CSV_SEPARATOR).Append(" ");
                }
            }

            return CyFile.WriteAllText(fileName, str.ToString());
        }
        #endregion

        #region Enablement

        private void UpdateEnablement()
        {
            // Reset first, so a project that is not a loadable build, or whose bootloadable data
            // fails to load, counts as single-application.
            IsMultiApp = false;

            CyPrjMgmtProjectPrivoNoExe owningProject = DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            if (owningProject != null && owningProject.BuildVariation == DralaLixProjectVariation.Loadable)
            {
                // Get the bootloadable data for this project.
                CyBootloadableBuildData bootloadable;
                CyErr retVal = owningProject.GetBootloadableData(out bootloadable);
                if (retVal.IsOk)
                {
                    // Grab the base bootloader application data.
                    CyBootloaderData appInfo = bootloadable.GetBootloaderData(owningProject.VirtualDirectoryName);

                    // More than one application image halves NumAddresses.
                    IsMultiApp = (appInfo.ApplicationImages > 1);
                }
            }

            // Listeners are notified because NumAddresses may have changed.
            OnModelChanged(EventArgs.Empty);
        }
        #endregion

        #region Stored Data
        public class SavedEepromData
        {
            public Byte[] Data { get; set; }

            public Boolean InHexFile { get; set; }

            public SavedEepromData()
            {}

            public SavedEepromData(Byte[] data, Boolean inHexFile)
                : this()
            {
                Data = data;
                InHexFile = inHexFile;
            }
        }

        public SavedEepromData GetStoredData()
        {
            SavedEepromData savedEeprom = new SavedEepromData();

            CyDictionary<String, CyResourceEntry> allData = GetStoredData(CyResourceDWRKey.EEPROM);

            if (!allData.ContainsKey(DataKey))
            {
                // With no stored image yet, a default image is returned.
                savedEeprom = CreateDefaultData();
            }
            else
            {
                String str = allData[DataKey].GetValueAs<String>();
                Byte[] data = StringToByteArray(str);

                Int32 numAddr = (Int32)NumAddresses;

                if (data.Length != numAddr)
                {
                    // A stored image of another size is cut or padded to NumAddresses; a 2048-byte
                    // image with NumAddresses 1024 keeps its first 1024 bytes, and padding bytes
                    // are 0, not DEFAULT_VALUE.
                    Array.Resize(ref data, numAddr);
                }
                savedEeprom.Data = data;

                Boolean inHexFile;
                // A value that does not parse leaves the flag false.
                Boolean.TryParse(allData[InHexFileKey].GetValueAs<String>(), out inHexFile);
                savedEeprom.InHexFile = inHexFile;
            }

            return savedEeprom;
        }

        public void SetEepromData(UInt32 startAddress, UInt32 endAddress, Byte[] values)
        {
            SavedEepromData allData = GetStoredData();
            Byte[] myData = allData.Data;

            // Addresses are absolute and endAddress is inclusive: base 0x1000, start 0x1004 and
            // end 0x1007 write values[0..3] to offsets 4..7.
            for (UInt32 addr = startAddress; addr <= endAddress; addr++)
            {
                myData[addr - EepromBaseAddress] = values[addr - startAddress];
            }

            SetEepromData(allData);
        }

        public void SetEepromData(Boolean inHexFile)
        {
            SavedEepromData allData = GetStoredData();
            // Only the flag changes; the bytes are written back as they were read.
            allData.InHexFile = inHexFile;

            SetEepromData(allData);
        }

        public void SetEepromData(SavedEepromData allData)
        {
            // The whole image becomes one hex string, and the flag is written with the invariant
            // culture as True or False.
            CyDictionary<String, CyResourceEntry> newData = new CyDictionary<string, CyResourceEntry>
                                                                {
                                                                    {DataKey, new CyResourceEntry(ByteArrayToString(allData.Data))},
                                                                    {
                                                                        InHexFileKey,
                                                                        new CyResourceEntry(allData.InHexFile.ToString(CultureInfo.InvariantCulture))
                                                                    }
                                                                };

            // commit Changes the Db and then sets the Data in the DWR Mgr.

            SetDataInDWRMgr(CyResourceDWRKey.EEPROM, newData, new Dictionary<String, String>());
        }

        public override Boolean UpdateInstGuidKey(String oldInstGuidPath, String newInstGuidPath)
        {
            return false;
        }
        #endregion

        #region Utility methods
        private SavedEepromData CreateDefaultData()
        {
            // create default storedData
            Byte[] data = new Byte[NumAddresses];
            for (Int32 idx = 0; idx < data.Length; idx++)
            {
                data[idx] = DEFAULT_VALUE;
            }

            SavedEepromData savedEeprom = new SavedEepromData
                                              {
                                                  Data = data,
                                                  InHexFile = DEFAULT_IN_HEX_FILE,
                                              };

            return savedEeprom;
        }

        private static String ByteArrayToString(IEnumerable<Byte> data)
        {
            StringBuilder str = new StringBuilder();
            foreach (Byte b in data)
            {
                // Two uppercase hex digits per byte, so {0x0A, 0xFF} becomes "0AFF".
                str.Append(b.ToString(@"X2"));
            }

            return str.ToString();
        }

        private static Byte[] StringToByteArray(String str)
        {
            // Reverses ByteArrayToString, reading two hex digits per byte; an odd trailing
            // character is ignored.
            Byte[] result = new Byte[str.Length/2];
            for (Int32 idx = 0; idx < result.Length; idx++)
            {
                result[idx] = Convert.ToByte(str.Substring(idx*2, 2), 16);
            }

            return result;
        }
        #endregion

        #region ICyEepromModel Members
        Boolean ICyEepromModel.StoreInHexFile
        {
            get
            {
                SavedEepromData storedData = GetStoredData();
                return storedData.InHexFile;
            }
        }

        Byte[] ICyEepromModel.GetStoredData()
        {
            SavedEepromData storedData = GetStoredData();
            return storedData.Data;
        }

        IEnumerable<Byte[]> ICyEepromModel.GetHexLinesData()
        {
            // Splits the image into 64-byte blocks, so 2048 bytes give 32 blocks; a block is added
            // to the list only once its 64th byte is set.
            Byte[] blockData = new Byte[64];
            List<Byte[]> blocks = new List<Byte[]>();

            SavedEepromData storedData = GetStoredData();
            for (UInt32 idx = 0; idx < storedData.Data.Length; idx++)
            {
                blockData[idx%64] = storedData.Data[idx];

                if ((idx%64) == 63)
                {
                    blocks.Add(blockData);
                    // A fresh array is needed for each block because the list keeps a reference to
                    // the previous one.
                    blockData = new Byte[64];
                }
            }

            return blocks;
        }
        #endregion
    }
}
