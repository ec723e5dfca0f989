/*
 * Keeps one protection level per flash row in the design-wide resource store, nested as a rows
 * dictionary, then a row number string, then a level entry holding the device's bit string for
 * that level. Writes map a level to its bit string through the selected device's FlashProtection
 * table, and reads map bit strings back, with any missing or malformed entry read as Unprotected.
 * Error refresh scans row levels to raise a note or warning when the system model reports
 * debugging enabled, then checks the last one or two rows according to the project's build
 * variation. Hex output packs the rows' bit strings into bytes, at most 64 bytes per line.
 */
using System.Collections.Generic;
using System.Text;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.Db;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.GarreTec;
using Convert = System.Convert;

namespace NorleNo.Device.FitLib.DesignWideResources.FlashSecurity
{
    public class CyFlashSecurityModel : CyResourceModel, ICyFlashSecurityModel
    {
        public CyFlashSecurityModel(ICyResourceModelMgr dwrMgr) : base(dwrMgr) { }

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        public override CyResourceType ResourceType
        {
            get { return CyResourceType.FlashSecurity; }
        }

        public override string ResourceLocalizedName
        {
            get { return ralrilor.FlashSecurityName; }
        }

        protected override void InitializeDeviceInfo(ICyDcDevice device)
        {}

        /// <summary>
        /// Any change to the System resource forces a reload, since the errors here depend on the
        /// system model's debug setting.
        /// </summary>
        protected override bool DoRequireReload(List<CyResourceType> resources)
        {
            // No way to break the circular dependency between FlashSecurity Model and System Model, reload the resource
            return resources.Contains(CyResourceType.System);
        }

        protected override void ReloadDWRInfo(CyDWRChangeType changeType)
        {}

        protected override void ReloadDesignInfo(CyFullDesign design)
        { }

        /// <summary>
        /// Writes Unprotected over rows starting at 0 through SetProtectionLevel, which then stores
        /// the whole block.
        /// </summary>
        public override void SaveAllDataInDWRMgr()
        {
            SetProtectionLevel(0, NumRows, NorleNo.Common.Db.DeviceDb.Catalog.CyFlashProtectionLevel.Unprotected);
        }

        /// <summary>
        /// Keys are row numbers as strings, filled by VerifyFlashRowAccess; a row with no error
        /// gives an empty string.
        /// </summary>
        public override string GetErrorMsg(string id)
        {
            if (m_errorMap.ContainsKey(id))
            {
                return m_errorMap[id];
            }
            return string.Empty;
        }

        protected override void UpdateErrors()
        {
            // Notices and the error map are rebuilt from scratch on each call, so stale row errors
            // disappear once the row is changed.
            NoticeSet.Purge();
            m_errorMap.Clear();

            bool warningFound = false;
            bool notesFound = false;
            var protectionLevels = GetProtectionLevels();
            // Any non-Unprotected row sets notesFound; the first DisableExternalWrite row also
            // sets warningFound and ends the scan, since both flags are then final.
            foreach (CyFlashProtectionLevel level in protectionLevels.Values)
            {
                if (level != CyFlashProtectionLevel.Unprotected)
                    notesFound = true;
                if (level == CyFlashProtectionLevel.DisableExternalWrite)
                {
                    warningFound = true;
                    break;
                }
            }

            // Check if SystemModel is reporting a debugging enabled warning - this would supersede
            // the Flash Security notes
            if (notesFound)
            {
                ICySystemModel systemModel = DWRMgr.GetResourceModel<ICySystemModel>(CyResourceType.System);
                // A missing system model counts as debugging disabled, so no note or warning is
                // raised.
                bool isDebugEnabled = (systemModel != null) ? systemModel.IsDebugEnabled() : false;
                if (isDebugEnabled)
                {
                    // Report the issue in the global speedview and also on the SystemModel since
                    // flash security needs to present the issue if system model ever changes to
                    // remove the warning report
                    var docLocs = new List<CyDocLoc>();
                    docLocs.Add(systemModel.CreateDocLoc(Systems.CySystemModelDocLocIssue.DEBUG_ENABLED));

                    // Example: with debugging enabled, rows holding only ReadProtected give a
                    // note, while one DisableExternalWrite row turns it into a warning; both point
                    // at the system model's debug issue.
                    if (!warningFound)
                    {
                        fit.FlashSecurityNote(NoticeSet, GetProjectId(DWRMgr), this, docLocs);
                    }
                    else
                    {
                        fit.FlashSecurityWarning(NoticeSet, GetProjectId(DWRMgr), this, docLocs);
                    }
                }
            }

            // Last row is used for Container Store which requires the last two rows are writable
            CyPrjMgmtProjectPrivoNoExe project = DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            if (project != null)
            {
                // With NumRows 0, NumRows - 1 wraps to uint.MaxValue, which the empty level map
                // lacks, so the check passes as Unprotected and raises nothing.
                switch (project.BuildVariation)
                {
                    case DralaLixProjectVariation.Bootloader:
                        // There might not be row + 1, but there's no way to know. Verify last row only
                        VerifyFlashRowAccess(NumRows - 1);
                        break;
                    case DralaLixProjectVariation.Loadable:
                    case DralaLixProjectVariation.LoadableAndBootloader:
                    case DralaLixProjectVariation.Launcher:
                        {
                            // Verify 2nd row only if last is OK
                            bool ok = VerifyFlashRowAccess(NumRows - 1);
                            // The second-to-last row is checked only when the last passes, so this
                            // branch reports at most one row error per refresh.
                            if (ok)
                                VerifyFlashRowAccess(NumRows - 2);
                            break;
                        }
                    case DralaLixProjectVariation.MultiAppBootloader:
                        {
                            // Last is verified by default
                            bool ok = VerifyFlashRowAccess(NumRows - 1);
                            if (ok)
                            {
                                CyBootloadableBuildData data;
                                CyErr err = project.GetBootloadableData(out data);
                                // The second-to-last row is checked only if the bootloadable data
                                // reads without error, the bootloader data is valid and it
                                // declares more than one application image.
                                if (err.IsOk)
                                {
                                    CyBootloaderData blData = data.GetBootloaderData(project.VirtualDirectoryName);
                                    if (blData.IsValid && blData.ApplicationImages > 1)
                                    {
                                        // Verify 2nd row only if last is OK & the app is intended to be a dual-image BL app
                                        VerifyFlashRowAccess(NumRows - 2);
                                    }
                                }
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Only ReadProtected fails: it adds an error notice pointing at the row and records its
        /// summary in the error map under the row number string. The map is cleared before each
        /// refresh and the rows checked in one refresh differ, so Add never meets a duplicate key
        /// there. Returns false only on that failure.
        /// </summary>
        private bool VerifyFlashRowAccess(uint rowNum)
        {
            bool result = true;

            Dictionary<uint, CyFlashProtectionLevel> levels = GetProtectionLevels();
            // A row absent from the map, such as an index beyond NumRows, reads as Unprotected.
            CyFlashProtectionLevel level = levels.ContainsKey(rowNum) ?
                levels[rowNum] : CyFlashProtectionLevel.Unprotected;

            switch (level)
            {
                case CyFlashProtectionLevel.ReadProtected:
                    var docLocs = new List<CyDocLoc>();
                    docLocs.Add(DWRMgr.CreateDocLoc(ResourceLocalizedName, rowNum.ToString(), string.Format("{0} {1}", ralrilor.FS_FlashRow, rowNum)));
                    var stsMsg = fit.FlashSecurityError(NoticeSet, GetProjectId(DWRMgr), this, docLocs, ralrilor.FS_InvalidLastRowLevel);
                    m_errorMap.Add(rowNum.ToString(), stsMsg.MsgSummary);
                    result = false;
                    break;

                case CyFlashProtectionLevel.Unprotected:
                    // This is OK as it allows all access to this row
                    break;
                case CyFlashProtectionLevel.DisableExternalWrite:
                    // This is OK as it allows write access to this row
                    break;
                case CyFlashProtectionLevel.DisableInternalWrite:
                    // This is OK as it allows full write access to this row and read protections are set to factory upgrade
                    break;
            }
            return result;
        }

        /// <summary>
        /// Gives a one-letter code per level for the grid's combo items; any other value gives an
        /// empty string.
        /// </summary>
        public static string GetShortName(CyFlashProtectionLevel level)
        {
            switch (level)
            {
                case CyFlashProtectionLevel.Unprotected:
                    return "U";
                case CyFlashProtectionLevel.DisableExternalWrite:
                    return "F";
                case CyFlashProtectionLevel.DisableInternalWrite:
                    return "R";
                case CyFlashProtectionLevel.ReadProtected:
                    return "W";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Explicit interface member that forwards to the static method, so callers holding the
        /// interface and static callers get the same names.
        /// </summary>
        string ICyFlashSecurityModel.GetDisplayName(CyFlashProtectionLevel level)
        {
            return GetDisplayName(level);
        }

        public static string GetDisplayName(CyFlashProtectionLevel level)
        {
            switch (level)
            {
                case CyFlashProtectionLevel.Unprotected:
                    return ralrilor.FS_UnprotectedName;
                case CyFlashProtectionLevel.DisableExternalWrite:
                    return ralrilor.FS_FactoryUpgradeName;
                case CyFlashProtectionLevel.DisableInternalWrite:
                    return ralrilor.FS_FieldUpgradeName;
                case CyFlashProtectionLevel.ReadProtected:
                    return ralrilor.FS_FullProtectionName;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Both level members come from the selected device's FlashProtection table, so the set of
        /// offered levels varies per device.
        /// </summary>
        public int NumProtectionLevels
        {
            get
            {
                return DWRMgr.SelectedDevice.DeviceParams.FlashProtection.Keys.Count;
            }
        }

        public IEnumerable<CyFlashProtectionLevel> ProtectionLevels
        {
            get
            {
                return DWRMgr.SelectedDevice.DeviceParams.FlashProtection.Keys;
            }
        }

        /// <summary>
        /// Each row's bit string is inserted at the front of the builder, so earlier rows sit at
        /// the low-order end. Once eight or more characters build up, the rightmost eight are
        /// parsed as binary into one byte and removed. Example with two-bit strings: rows 0 to 3
        /// holding 01, 00, 10 and 11 give 11100001, byte 0xE1, with row 0 in bits 0 and 1. Every 64
        /// bytes close one line.
        /// </summary>
        public IEnumerable<byte[]> GetHexLinesData()
        {
            // Get each row's protection and construct these bytes
            // The lowest order bit of each byte is the protection level of the first row in the group of four that is that byte
            List<byte> byteData = new List<byte>();
            List<byte[]> rowsData = new List<byte[]>();
            Dictionary<uint, CyFlashProtectionLevel> protectionLevels = GetProtectionLevels();
            uint numRows = NumRows;
            StringBuilder builder = new StringBuilder();
            for (uint rowNum = 0; rowNum < numRows; ++rowNum)
            {
                builder.Insert(0, _getProtectionString(protectionLevels, rowNum));
                if (builder.Length >= 8)
                {
                    byteData.Add(Convert.ToByte(builder.ToString(builder.Length - 8, 8), 2));
                    builder.Remove(builder.Length - 8, 8);
                }

                // We only have 64 bytes of data per row
                if (byteData.Count == 64)
                {
                    rowsData.Add(byteData.ToArray());
                    byteData.Clear();
                }
            }

            // Fewer than eight leftover bits still make a byte; Convert.ToByte treats the short
            // string as the low bits, so the high bits are zero.
            if (builder.Length > 0)
            {
                // Is this a valid case that we have half a byte of data?  I insert on empty bytes, just in case
                byteData.Add(Convert.ToByte(builder.ToString(), 2));
            }

            // A final line shorter than 64 bytes is kept; with zero rows the result is empty.
            if (byteData.Count > 0)
                rowsData.Add(byteData.ToArray());

            return rowsData;
        }

        #region Protection Level Manipulation

        private string _getProtectionString(Dictionary<uint, CyFlashProtectionLevel> levels, uint row)
        {
            string protectionBits;
            // Rows missing from the map fall back to the device's Unprotected bit string.
            if (levels.ContainsKey(row))
            {
                CyFlashProtectionLevel protectionLevel = levels[row];
                protectionBits = GetProtectionLevelBits(protectionLevel);
            }
            else
            {
                DWRMgr.SelectedDevice.DeviceParams.FlashProtection.TryGetValue(CyFlashProtectionLevel.Unprotected, out protectionBits);
            }
            
            return protectionBits;
        }

        #endregion

        public uint NumRows
        {
            get
            {
                // No selected device gives 0 rows. Integer division drops any partial row; for
                // example, 32768 flash bytes with 128-byte rows give 256 rows.
                ICyDcDevice device = DWRMgr.SelectedDevice;
                if (device == null) { return 0; }
                uint flashSizeBytes = device.GetMemSizeInBytes(CyDevCatRsc.FLASH_KB);                
                return flashSizeBytes / device.DeviceParams.FlashRowSizeBytes;
            }
        }

        private string GetProtectionLevelBits(CyFlashProtectionLevel level)
        {
            // Requires the level to appear in the selected device's table.
            return DWRMgr.SelectedDevice.DeviceParams.FlashProtection[level];
        }

        private CyFlashProtectionLevel GetProtectionLevel(string protectionBits)
        {
            // Reverse lookup: the first level whose bit string equals the stored one wins, and a
            // string matching no level reads as Unprotected.
            var protectionLevels = DWRMgr.SelectedDevice.DeviceParams.FlashProtection;
            foreach (var kvp in protectionLevels)
            {
                if (kvp.Value == protectionBits)
                {
                    return kvp.Key;
                }
            }
            return CyFlashProtectionLevel.Unprotected;
        }

        public void SetProtectionLevel(uint rowNumber, CyFlashProtectionLevel protection)
        {
            SetProtectionLevel(rowNumber, rowNumber, protection);
        }

        /// <summary>
        /// Creates the rows container and each row's dictionary on first use, then sets the level
        /// bit string for every row from start to end inclusive; a start above end writes no rows.
        /// The whole FlashSecurity block is then stored back in one call.
        /// </summary>
        public void SetProtectionLevel(uint startRowNum, uint endRowNum, CyFlashProtectionLevel protection)
        {
            CyDictionary<string, CyResourceEntry> data = GetStoredData(CyResourceDWRKey.FlashSecurity);
            CyDictionary<string, CyResourceEntry> rows;
            if (!data.ContainsKey(RowsKey))
            {
                rows = new CyDictionary<string, CyResourceEntry>();
                data[RowsKey] = new CyResourceEntry(rows);
            }
            else
            {
                rows = data[RowsKey].GetValueAs<CyDictionary<string, CyResourceEntry>>();
            }
            
            for (uint i = startRowNum; i <= endRowNum; ++i)
            {
                string rowString = i.ToString();
                CyDictionary<string, CyResourceEntry> rowInfo;
                if (!rows.ContainsKey(rowString))
                {
                    rowInfo = new CyDictionary<string, CyResourceEntry>();
                    rows[rowString] = new CyResourceEntry(rowInfo);
                }
                else
                {
                    rowInfo = rows[rowString].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                }
                string protectionBits = GetProtectionLevelBits(protection);
                rowInfo[LevelKey] = new CyResourceEntry(protectionBits);
            }
            SetDataInDWRMgr(CyResourceDWRKey.FlashSecurity, data, new Dictionary<string, string>());
        }

        public Dictionary<uint, CyFlashProtectionLevel> GetProtectionLevels()
        {
            uint numRows = NumRows;
            // Zero rows returns an empty map instead of calling the range overload, where numRows
            // - 1 would wrap to uint.MaxValue.
            if (numRows == 0)
                return new Dictionary<uint, CyFlashProtectionLevel>();
            return GetProtectionLevels(0, numRows - 1);
        }

        /// <summary>
        /// Every index from start to end inclusive gets an entry: a missing or wrong-typed rows
        /// container, row or level entry reads as Unprotected, otherwise the stored bits are mapped
        /// back to a level.
        /// </summary>
        protected virtual Dictionary<uint, CyFlashProtectionLevel> GetProtectionLevels(uint startIndex, uint endIndex)
        {
            CyDictionary<string, CyResourceEntry> data = GetStoredData(CyResourceDWRKey.FlashSecurity);
            Dictionary<uint, CyFlashProtectionLevel> retval = new Dictionary<uint,CyFlashProtectionLevel>();
            for (uint i = startIndex; i <= endIndex; ++i)
            {
                if (!data.ContainsKey(RowsKey) || !data[RowsKey].IsType<CyDictionary<string, CyResourceEntry>>())
                {
                    retval[i] = CyFlashProtectionLevel.Unprotected;
                    continue;
                }
                CyDictionary<string, CyResourceEntry> rows = data[RowsKey].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                string rowString = i.ToString();
                if (!rows.ContainsKey(rowString) || !rows[rowString].IsType<CyDictionary<string, CyResourceEntry>>())
                {
                    retval[i] = CyFlashProtectionLevel.Unprotected;
                    continue;
                }

                CyDictionary<string, CyResourceEntry> row = rows[rowString].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                if (!row.ContainsKey(LevelKey) || !row[LevelKey].IsType<string>())
                {
                    retval[i] = CyFlashProtectionLevel.Unprotected;
                    continue;
                }

                string protectionBits = row[LevelKey].GetValueAs<string>();
                retval[i] = GetProtectionLevel(protectionBits);
            }
            return retval;
        }
        
        public override bool UpdateInstGuidKey(string oldInstGuidPath, string newInstGuidPath)
        {
            return false;
        }

        #region Automation

        protected override ICyAutoDwrCategory CreateAutoModel()
        {
            return new CyAutoDwrCategoryFlashSecurity(NorleNo.Framework.WellaTo.MainFramework, this);
        }

        #endregion

        public const CyFlashProtectionLevel DefaultProtectionLevel = CyFlashProtectionLevel.Unprotected;
        private const string RowsKey = "RowsKey";
        private const string LevelKey = "LevelKey";

        /// <summary>
        /// Maps row number strings to error summaries from the latest error refresh; read by
        /// GetErrorMsg.
        /// </summary>
        private CyDictionary<string, string> m_errorMap = new CyDictionary<string, string>();
    }   // class CyFlashSecurityModel
}   // namespace NorleNo.Device.FitLib.DesignWideResources.FlashSecurity
