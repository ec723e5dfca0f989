/*
 * Holds a device's system-level settings as named data entries, loads them from and saves them to
 * the DWR manager's stored data, and derives supply-voltage settings from the device's bonded
 * power pads. InitializeDeviceInfo registers every entry (config, then debug, then voltage) and
 * calls ReloadDWRInfo, which sets each entry from its stored text or its default. Entries that had
 * no stored text are remembered, and ReloadDesignInfo later writes them back through
 * SetSystemData. SetSystemData updates one entry, lets the subclass adjust the stored set, saves
 * it as one group and publishes errors. Two voltage maps, pin name to entry key and pad or
 * IO-supply name to pin name, feed header defines, range checks and supply-voltage lookups.
 */
namespace NorleNo.Device.FitLib.DesignWideResources.Systems
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;

    using NorleNo.Common.Base;
    using NorleNo.Common.Db.GarreTec;
    using NorleNo.Common.Db.DeviceDb.Catalog;
    using NorleNo.Common.ProjMgmt.Model;
    using NorleNo.JalneMex;
    using NorleNo.Framework;
    using NorleNo.Extensions.Gde;

    public abstract class CySystemModel : CyResourceModel, ICySystemModel
    {
        #region Constants

        /// <summary>
        /// Serves as the key of the unused-bonded-IO entry and as the prefix of the defines emitted
        /// for each CyUnusedBondedIOsOption member in GetHeaders.
        /// </summary>
        public const string UnusedBondedIOInfo = "CYDEV_CONFIG_UNUSED_IO";
        public const string DebugDPSInfo        = "CYDEV_DEBUGGING_DPS";
        #endregion

        #region Members

        /// <summary>
        /// Official names mapped to default values for entries that had no stored text at the last
        /// ReloadDWRInfo. ReloadDesignInfo flushes these through SetSystemData, and
        /// SaveAllDataInDWRMgr clears them because every value has just been written.
        /// </summary>
        private Dictionary<String, String> m_newSettingsAdded = new Dictionary<string, string>();
        /// <summary>
        /// Every registered setting, keyed by official name. Voltage entries use the key "CYDEV_"
        /// plus the pin name, which GetPinVoltage relies on.
        /// </summary>
        private CyDictionary<String, CySystemDataInfo> m_dataInfos;

        /// <summary>
        /// May be null; the constructor then falls back to the default project variation.
        /// </summary>
        protected readonly CyPrjMgmtProjectPrivoNoExe m_project;
        /// <summary>
        /// Starts as the project's build variation and is replaced by the design's elaborated
        /// variation in ReloadDesignInfo. GetValueAsUlong reads a value only when its variation
        /// argument matches this field.
        /// </summary>
        protected DralaLixProjectVariation m_projectVariation;
        /// <summary>
        /// Pin name (the text before any '/') mapped to its voltage entry key, e.g. "VDDA" -&gt;
        /// "CYDEV_VDDA". Filled only when AddVoltageInfos creates that entry.
        /// </summary>
        protected CyDictionary<string, string> m_voltageOptions = new CyDictionary<string, string>();
        /// <summary>
        /// Power-pad name or pad IO-supply name mapped to the supply pin name whose voltage entry
        /// applies to it.
        /// </summary>
        protected CyDictionary<string, string> m_voltagePadToSupplyMap = new CyDictionary<string, string>();
        #endregion

        protected delegate void BootloaderErrorDelegate(CyStsMsgNoticeSet noticeSet);

        #region Constructors

        protected CySystemModel(ICyResourceModelMgr dwrMgr, WellaTo framework)
            : base(dwrMgr, framework)
        {
            // Starts empty; entries are added only when InitializeDeviceInfo runs AddAllSettings.
            m_dataInfos = new CyDictionary<string,CySystemDataInfo>();

            m_project = dwrMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            // m_project is null-checked so the model can still be built when no owning project of
            // this type is found.
            m_projectVariation = m_project == null ? default(DralaLixProjectVariation) : m_project.BuildVariation;
        }

        #endregion

        #region IDispose

        /// <summary>
        /// Called upon disposal of object.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The four limits remain zero until AddVoltageInfos reads them from the device.
        /// UpdateErrors and the default-voltage clamp depend on them.
        /// </summary>
        protected double m_minAnalogVolt;
        protected double m_minDigitalVolt;
        protected double m_maxAnalogVolt;
        protected double m_maxDigitalVolt;

        /// <summary>
        /// Indexes the dictionary directly, with no TryGet. SetSystemData uses it, so its
        /// officialName must already be registered.
        /// </summary>
        protected CySystemDataInfo this[String officialName] { get { return m_dataInfos[officialName]; } }

        #endregion

        #region Data Management

        // The following methods handle storing data and communicating it with the DWR manager for saving between sessions.

        #region Stored information management

        protected bool ContainsInfo(String officialName) { return m_dataInfos.ContainsKey(officialName); }

        protected bool TryGetDataInfo(String officialName, out CySystemDataInfo info)
        {
            return m_dataInfos.TryGetValue(officialName, out info);
        }

        protected void AddDataInfo(String officialName, CySystemDataInfo info)
        {
            // Plain Add, so callers must not register a key twice. AddVoltageInfos checks
            // ContainsKey first, and AddDebugInfos uses AddOrReplaceDataInfo instead.
            m_dataInfos.Add(officialName, info);
        }

        protected void AddOrReplaceDataInfo(String officialName, CySystemDataInfo info)
        {
            m_dataInfos[officialName] = info;
        }

        #endregion

        #region Defines

        /// <summary>
        /// Gets the defines associated with the current model.
        /// </summary>
        public override IList<KeyValuePair<string, string>> GetHeaders()
        {
            // Builds one define per CyUnusedBondedIOsOption member as
            // "<UnusedBondedIOInfo>_<member name>" with the member's decimal integer value, then
            // appends one millivolt define per voltage entry.
            List<KeyValuePair<string, string>> defines = new List<KeyValuePair<string, string>>();

            foreach (CyUnusedBondedIOsOption option in Enum.GetValues(typeof(CyUnusedBondedIOsOption)))
            {
                defines.Add(new KeyValuePair<string, string>(String.Concat(UnusedBondedIOInfo, "_", option.ToString()), ((Int32)option).ToString("D")));
            }

            foreach (KeyValuePair<String, String> header in GetIOVoltageHeaders())
            {
                defines.Add(header);
            }

            return defines;
        }

        /// <summary>
        /// For each voltage entry, yields "&lt;entry key&gt;_MV" with the voltage in whole
        /// millivolts; e.g. "CYDEV_VDDA" at 3.3 gives ("CYDEV_VDDA_MV", "3300").
        /// </summary>
        private IEnumerable<KeyValuePair<String, String>> GetIOVoltageHeaders()
        {
            foreach (KeyValuePair<string, string> voltageOpt in m_voltageOptions)
            {
                string pinName = voltageOpt.Key;
                string defineName = voltageOpt.Value;

                string milliVoltVal = GetMilliVoltValue(pinName);

                yield return new KeyValuePair<string, string>(defineName + "_MV", milliVoltVal);
            }
        }

        #endregion

        #region Loading and saving

        /// <summary>
        /// Exposes the live dictionary, so enumeration order matches the order in which entries
        /// were added.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CySystemDataInfo>> DataPairs { get { return m_dataInfos; } }

        public IEnumerable<CySystemDataInfo> Data { get { return m_dataInfos.Values; } }

        /// <summary>
        /// Subclass hook called after the changed entry is written into the stored set and before
        /// it is saved, so related entries can be adjusted in the same save.
        /// </summary>
        protected abstract void OnSettingSystemData(string officialName, CyDictionary<string, CyResourceEntry> data3);

        /// <summary>
        /// The entry holds the display value, while the stored text for enum entries is the option
        /// key, converted by GetValueToSave. The other stored entries are fetched first so that
        /// only this one is replaced.
        /// </summary>
        public void SetSystemData(string officialName, string value)
        {
            CyDictionary<string, CyResourceEntry> data3 = GetStoredData(CyResourceDWRKey.System);

            CySystemDataInfo info = this[officialName];
            info.pvt_SetValue(value);

            // Example: an enum entry whose displayed value belongs to the option keyed "SWD" is
            // stored as "SWD".
            string storedValue = GetValueToSave(info, value);
            data3.AddOrReplace(officialName, new CyResourceEntry(storedValue));

            OnSettingSystemData(officialName, data3);

            SetDataInDWRMgr(data3);

            // Publishes errors only after the save, so notices reflect the value just persisted.
            PublishErrors();
        }

        /// <summary>
        /// Brackets the write in a begin/end grouping pair so it forms one grouped data set, then
        /// re-runs UpdateOptionsValidity because values may have changed.
        /// </summary>
        protected void SetDataInDWRMgr(CyDictionary<string, CyResourceEntry> data3)
        {
            DWRMgr.BeginGroupingDataSets();

            SetDataInDWRMgr(CyResourceDWRKey.System, data3, new Dictionary<string, string>());
            
            DWRMgr.EndGroupingDataSets();

            UpdateOptionsValidity();
        }

        public override void SaveAllDataInDWRMgr()
        {
            // Built from registered entries only, with enum display values converted back to keys.
            CyDictionary<string, CyResourceEntry> data3 = new CyDictionary<string, CyResourceEntry>();

            foreach (var pair in DataPairs)
            {
                string valueToSave = GetValueToSave(pair.Value, pair.Value.Value);
                CyResourceEntry entry = new CyResourceEntry(valueToSave);
                data3.Add(pair.Key, entry);
            }

            SetDataInDWRMgr(data3);

            m_newSettingsAdded.Clear();
        }

        /// <summary>
        /// Returns null when the name is not registered; callers such as GetValueAsUshort and
        /// GetEnumData check for that.
        /// </summary>
        public virtual CySystemDataInfo GetSystemData(String officialName)
        {
            CySystemDataInfo info;
            TryGetDataInfo(officialName, out info);
            return info;
        }

        /// <summary>
        /// Resets every in-memory value to its default, then saves an empty entry set, so no
        /// per-setting stored text is written in this save.
        /// </summary>
        public void RestoreSystemData()
        {
            foreach (CySystemDataInfo mapping in Data)
            {
                mapping.pvt_SetValue(mapping.DefaultValue);
            }

            SetDataInDWRMgr(new CyDictionary<string, CyResourceEntry>());
        }
        #endregion

        #endregion

        #region Pin voltages

        /// <summary>
        /// Virtual, so a subclass can rename the supply pins; all voltage lookups build the entry
        /// key "CYDEV_" plus this name.
        /// </summary>
        public virtual string VddaPinName { get { return "VDDA"; } }
        public virtual string VddioPinName { get { return "VDDIO"; } }
        public virtual string VdddPinName { get { return "VDDD"; } }
        public IEnumerable<string> VoltagePins { get { return m_voltageOptions.Keys; } }

        /// <summary>
        /// Retrieves the voltage value for the vdda configuration (name specific for region).
        /// </summary>
        public double GetVoltageConfigurationVdda()
        {
            // Returns NaN when no VDDA voltage entry exists or its text is empty.
            return GetPinVoltValue(VddaPinName);
        }
        
        /// <summary>
        /// Retrieves the voltage value for the vddio configuration (name specific for region).
        /// </summary>
        public double GetVoltageConfigurationVddio(Int32 whichVDDIO)
        {
            // Appends the index to the base name, e.g. 2 -> "VDDIO2", which reads the entry
            // "CYDEV_VDDIO2".
            return GetPinVoltValue(VddioPinName + whichVDDIO);
        }

        public virtual double GetVoltageConfigurationSystemReference()
        {
            // The base model has no system reference voltage, so it reports NaN; subclasses may
            // override.
            return double.NaN;
        }

        public virtual CyArefCurrent_v1 GetVoltageConfigurationReferenceCurrent()
        {
            return CyArefCurrent_v1.NA;
        }


        /// <summary>
        /// Some systems reserve pin A[1] and/or A[0] for Analog Reference use.
        /// Return true if this pad is reserved for the current system's analog ref use.
        /// </summary>
        public abstract bool IsReservedForSystem(CyPad pad, out string sysUse);

        /// <summary>
        /// Some systems reserve pin A[1] and/or A[0] for Analog Reference use.
        /// Return true if this pad is reserved for the current system's analog ref use.
        /// </summary>
        public virtual bool IsReservedForAref(CyPad pad)
        {
            return false;
        }

        /// <summary>
        /// Returns the user displayable value of the voltage supplied to this pin.
        /// Returns <code>String.Empty</code> if the pin does not serve a supply pin.
        /// </summary>
        public string PinDisplayVoltage(CyPin pin)
        {
            // Appends a "v" suffix only to a non-empty value, e.g. "3.3" -> "3.3v"; a pin without
            // a voltage entry yields an empty string.
            string voltage = GetPinVoltage(pin.Name);
            if (!String.IsNullOrEmpty(voltage))
            {
                voltage += "v";
            }
            return voltage;
        }

        #endregion


        public string PinSupplyVoltage(CyPad pin)
        {
            string supplyPinName;
            // Maps the pad's IO-supply name to a supply pin, then reads that pin's voltage text.
            // The result is empty when either step finds nothing.
            if (m_voltagePadToSupplyMap.TryGetValue(pin.IOSupply, out supplyPinName))
            {
                return GetPinVoltage(supplyPinName);
            }
            return string.Empty;
        }

        public T GetSelectedEnumValue<T>(String systemDebugInfoId, out String displayName) where T : struct
        {
            // Expects the setting to exist as an enum entry. displayName is the last DisplayInfo
            // element, and the current value is used only if valid, otherwise DefaultKey.
            CySystemDataInfoEnum info = GetSystemData(systemDebugInfoId) as CySystemDataInfoEnum;
            displayName = info.DisplayInfo[info.DisplayInfo.Length - 1];
            string key = info.IsValidValue(info.Value) ? info.pvt_GetKeyFromValue(info.Value) : info.DefaultKey;

            T result;
            // The TryParse result is ignored, so an unparsable key yields default(T), which is
            // JTAG_5 for ZalroVioDPS.
            Enum.TryParse(key, out result);
            return result;
        }

        protected ZalroVioDPS GetDebugSelectValue(out String debugSelectName)
        {
            return GetSelectedEnumValue<ZalroVioDPS>(DebugDPSInfo, out debugSelectName);
        }

        public CyRsltOrErr<double> GetParsedPinSupplyVoltageFor(CyPad pin)
        {
            // Turns a missing supply voltage into an error result rather than an exception; a
            // non-empty text is parsed with the invariant culture.
            string pinVoltageStr = PinSupplyVoltage(pin);
            if (string.IsNullOrEmpty(pinVoltageStr))
            {
                return new CyRsltOrErr<double>(new CyErr("Cannot determine supply voltage"));
            }
            double pinVoltage = Double.Parse(pinVoltageStr, CultureInfo.InvariantCulture);
            return new CyRsltOrErr<double>(pinVoltage);
        }

        public IDictionary<string, double> RetrievePinSupplyVoltages()
        {
            // Keyed by pad or IO-supply name, valued by the parsed voltage of the mapped supply
            // pin.
            Dictionary<string, double> pvtVoltages = new Dictionary<string, double>();
            foreach (var p2s in m_voltagePadToSupplyMap)
            {
                string pvVoltageStr = GetPinVoltage(p2s.Value);
                double pvVoltage = Double.Parse(pvVoltageStr, CultureInfo.InvariantCulture);
                pvtVoltages.Add(p2s.Key, pvVoltage);
            }
            return pvtVoltages;
        }

        public IDictionary<string, CyPair<string, decimal>> GetPinSupplyVoltages()
        {
            // Keyed by voltage entry key (e.g. "CYDEV_VDDA"), valued by the pin name and the
            // entry's decimal voltage. Pins whose entry is missing are skipped.
            IDictionary<string, CyPair<string, decimal>> pvtVoltages = new Dictionary<string, CyPair<string, decimal>>();
            foreach (var p2i in m_voltageOptions)
            {
                var key = p2i.Key;
                var value = p2i.Value;

                CySystemDataInfo pviDataInfo;

                if (TryGetDataInfo(value, out pviDataInfo))
                {
                    decimal pvVoltage = Decimal.Parse(pviDataInfo.Value, CultureInfo.InvariantCulture);
                    var pair = new CyPair<string, decimal>(key, pvVoltage);
                    pvtVoltages.Add(new KeyValuePair<string,CyPair<string,decimal>>(value, pair));
                }
            }

            return pvtVoltages;
        }

        #region Locations

        protected IEnumerable<CyDocLoc> CreateDocLocs(String officalName)
        {
            String shortName;

            return CreateDocLocs(officalName, out shortName);
        }

        protected IEnumerable<CyDocLoc> CreateDocLocs(String officalName, out String shortName)
        {
            // The short name is the last element of the entry's DisplayInfo, and the location is
            // tagged with this resource's localized name.
            CyDocLoc docLoc = CreateDocLoc(officalName, out shortName);

            // Yields an empty sequence rather than a null element when no location could be
            // created.
            return (docLoc == null) ? new CyDocLoc[0] : new CyDocLoc[] { docLoc };
        }

        public CyDocLoc CreateDocLoc(String officalName)
        {
            String shortName;

            return CreateDocLoc(officalName, out shortName);
        }

        protected CyDocLoc CreateDocLoc(String officalName, out String shortName)
        {
            CySystemDataInfo info = GetSystemData(officalName);

            shortName = info.DisplayInfo[info.DisplayInfo.Length - 1];

            CyDocLoc docLoc = DWRMgr.CreateDocLoc(ResourceLocalizedName, officalName, shortName);

            return docLoc;
        }

        /// <summary>
        /// Hides the base member of the same name with an abstract overload that takes an issue
        /// reason.
        /// </summary>
        new public abstract CyDocLoc CreateDocLoc(CySystemModelDocLocIssue reason);

        #endregion

        #region Errors/validation

        protected override void UpdateErrors()
        {
            // Purges all existing notices first, so each run reports only the current range
            // violations.
            NoticeSet.Purge(null, null);

            double vdda = GetVoltageConfigurationVdda();

            // VDDA is checked against the analog limits. Every other supply is checked against the
            // digital minimum and the lower of VDDA and the digital maximum, with VDDA named as
            // the reason. Example: VDDA 3.3 and digital max 5.5 give a cap of 3.3, so a supply at
            // 5.0 is reported with max "VDDA (3.3)". A missing value is NaN, which fails both
            // comparisons in CheckVoltage, so it raises no notice.
            foreach (KeyValuePair<string, string> voltageOpt in m_voltageOptions)
            {
                string pin = voltageOpt.Key;
                if (voltageOpt.Key == VddaPinName)
                {
                    CheckVoltage(pin, m_minAnalogVolt, m_maxAnalogVolt, "");
                }
                else
                {
                    CheckVoltage(pin, m_minDigitalVolt, Math.Min(vdda, m_maxDigitalVolt), VddaPinName);
                }
            }
        }

        protected void AddComponentTooOldForSettingError(String officialName, String bootCompName, CyVersion reqVersion)
        {
            String shortName;
            IEnumerable<CyDocLoc> locs = CreateDocLocs(officialName, out shortName);
            
            // The required version is shown as "Major.Minor", e.g. major 2 and minor 5 give "2.5".
            // Locations and the short name come from the entry named by officialName.
            fit.ComponentTooOldForSetting(NoticeSet,
                GetProjectId(DWRMgr),
                this,
                locs,
                bootCompName,
                shortName,
                string.Format("{0}.{1}", reqVersion.Major, reqVersion.Minor));
        }

        public CyUnusedBondedIOsOption GetUnusedBondedIosOptions()
        {
            var unused = CyUnusedBondedIOsOption.AllowButWarn;
            // Falls back to AllowButWarn when the entry is missing or its key does not parse as
            // the enum.
            var err = GetEnumData(UnusedBondedIOInfo, out unused);
            if (err.IsNotOk)
            {
                unused = CyUnusedBondedIOsOption.AllowButWarn;
            }
            return unused;
        }

        #region Validate specialized

        /// <summary>
        /// The validators share the (entry, text) signature so they can be passed as an entry's
        /// validation callback, as ValidateFloatVal and ValidateEnumVal are in this file. Float
        /// parsing uses the invariant culture, so "3.3" and "1e-1" pass but "3,3" fails.
        /// </summary>
        static protected CyErr ValidateFloatVal(CySystemDataInfo data, String value)
        {
            double floatVal;

            if (!Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out floatVal))
                return new CyErr("Incorrect float number {0}", value);

            return CyErr.Ok;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "data")]
        static protected CyErr ValidateUint8Val(CySystemDataInfo data, String value)
        {
            byte intVal;
            // A case-insensitive "0x" prefix is stripped and the rest is parsed as hex, because
            // NumberStyles.HexNumber does not accept the prefix; other text is parsed as decimal.
            // "0xFF" and "255" pass, while "0x100" and "256" fail.
            bool valid = value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ?
                Byte.TryParse(value.Substring(2), NumberStyles.HexNumber, null, out intVal) : Byte.TryParse(value, out intVal);
            if (!valid)
                return new CyErr("Incorrect byte number {0}", value);

            return CyErr.Ok;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "data")]
        static protected CyErr ValidateUint16Val(CySystemDataInfo data, String value)
        {
            UInt16 intVal;
            // Same prefix rule with the UInt16 range, so "0xFFFF" passes and "65536" fails.
            bool valid = value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? 
                UInt16.TryParse(value.Substring(2), NumberStyles.HexNumber, null, out intVal) : UInt16.TryParse(value, out intVal);
            if (!valid)
                return new CyErr("Incorrect unsigned short number {0}", value);

            return CyErr.Ok;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "data")]
        static protected CyErr ValidateUint32Val(CySystemDataInfo data, String value)
        {
            uint intVal;
            // Same prefix rule with the UInt32 range.
            bool valid = value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ?
                UInt32.TryParse(value.Substring(2), NumberStyles.HexNumber, null, out intVal) : UInt32.TryParse(value, out intVal);
            if (!valid)
                return new CyErr("Incorrect unsigned integer number {0}", value);

            return CyErr.Ok;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "data")]
        static protected CyErr ValidateUint64Val(CySystemDataInfo data, String value)
        {
            ulong intVal;
            // Same prefix rule with the UInt64 range.
            bool valid = value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ?
                UInt64.TryParse(value.Substring(2), NumberStyles.HexNumber, null, out intVal) : UInt64.TryParse(value, out intVal);
            if (!valid)
                return new CyErr("Incorrect unsigned long number {0}", value);

            return CyErr.Ok;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "data")]
        static protected CyErr ValidateBoolVal(CySystemDataInfo data, String value)
        {
            bool boolVal;

            // Boolean.TryParse accepts only "true" or "false" in any case, so "1" and "yes" are
            // rejected.
            if (!Boolean.TryParse(value, out boolVal))
                return new CyErr("Incorrect bool format {0}", value);

            return CyErr.Ok;
        }

        static protected CyErr ValidateEnumVal(CySystemDataInfo data, String value)
        {
            // Enum validity is decided by the entry's own option set, which is the only reason
            // this validator needs the data argument.
            if (!data.IsValidValue(value))
                return new CyErr("Incorrect enum value '{0}'", value);

            return CyErr.Ok;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "data")]
        static protected CyErr ValidateRelativePathVal(CySystemDataInfo data, String path)
        {
            // An empty or null path counts as valid. Any other path is judged by
            // CyDirectory.IsValidPartialPath, whose result is returned as is.
            if (String.IsNullOrEmpty(path))
                return CyErr.Ok;

            return CyDirectory.IsValidPartialPath(path);
        }

        #endregion

		// ReSharper disable once VirtualMemberNeverOverridden
        public virtual void UpdateOptionsValidity()
        {
        }

        #endregion

        public string GetPinVoltage(string pinName)
        {
            CySystemDataInfo spi;
            // Voltage entries are keyed "CYDEV_" plus the pin name. An unknown pin returns an
            // empty string rather than failing.
            if (!TryGetDataInfo("CYDEV_" + pinName, out spi))
            {
                return string.Empty;
            }

            return spi.Value;
        }

        public double GetPinVoltValue(string pinName)
        {
            string value = GetPinVoltage(pinName);

            // Empty text becomes NaN; non-empty text is parsed with the invariant culture to match
            // how defaults are written.
            return String.IsNullOrEmpty(value) ? double.NaN : Double.Parse(value, CultureInfo.InvariantCulture);
        }

        protected string GetMilliVoltValue(string pinName)
        {
            double voltage = GetPinVoltValue(pinName);

            // Rounds before casting, e.g. 3.3 -> "3300". This keeps a product that lands just
            // below a whole number from being truncated down by the Int32 cast.
            return ((Int32)Math.Round(voltage * 1000)).ToString(CultureInfo.InvariantCulture);
        }

        protected abstract void AddConfigInfos(ICyDcDevice device);

        protected abstract string GetDefaultValue(string infoOfficialName, ICyDcDevice device);

        /// <summary>
        /// Reads the voltage limits, clamps the default, then creates one voltage entry per
        /// distinct supply pin name and fills both pad-to-supply maps. It runs last in
        /// AddAllSettings, after config and debug entries exist.
        /// </summary>
        protected virtual void AddVoltageInfos(ICyDcDevice device)
        {
            CyPinPackage pinPackage = device.PinPackage;

            // The default comes from the subclass under the voltage config name and must parse as
            // an invariant-culture decimal.
            decimal defaultVoltage = Decimal.Parse(GetDefaultValue(GetVoltageConfigName(), device), CultureInfo.InvariantCulture);

            // When the device has both VDDA limits, the analog and digital limits are all taken
            // from them. Otherwise they are read separately.
            if (device.HasResource(CyDevCatRsc.VDDAMIN_VOLTS)
                && device.HasResource(CyDevCatRsc.VDDAMAX_VOLTS))
            {
                m_minAnalogVolt = m_minDigitalVolt = device.GetResource(CyDevCatRsc.VDDAMIN_VOLTS).DoubleValue;
                m_maxAnalogVolt = m_maxDigitalVolt = device.GetResource(CyDevCatRsc.VDDAMAX_VOLTS).DoubleValue;
            }
            else
            {
                m_minAnalogVolt = device.GetResource(CyDevCatRsc.VDDAMIN_VOLTS).DoubleValue;
                m_minDigitalVolt = device.GetResource(CyDevCatRsc.VDDDMIN_VOLTS).DoubleValue;
                m_maxAnalogVolt = device.GetResource(CyDevCatRsc.VDDAMAX_VOLTS).DoubleValue;
                m_maxDigitalVolt = device.GetResource(CyDevCatRsc.VDDDMAX_VOLTS).DoubleValue;
            }

            // Clamps the default into every limit, applying minimums last so a minimum wins if it
            // exceeds a maximum. Example: default 5.0, analog max 5.5, digital max 3.6 and mins
            // 1.71 give 3.6.
            defaultVoltage = Math.Min(defaultVoltage, (decimal)m_maxAnalogVolt);
            defaultVoltage = Math.Min(defaultVoltage, (decimal)m_maxDigitalVolt);
            defaultVoltage = Math.Max(defaultVoltage, (decimal)m_minAnalogVolt);
            defaultVoltage = Math.Max(defaultVoltage, (decimal)m_minDigitalVolt);

            // A set, so a pin reached through several supply pads is handled once.
            HashSet<CyPin> supplyPins = new HashSet<CyPin>();

            foreach (var iopad in pinPackage.BondedPads)
            {
                if (!iopad.IsPowerPad || !IsSupplyPad(iopad))
                {
                    continue;
                }

                supplyPins.UnionWith(pinPackage.GetPins(iopad));
            }

            // Sorting by name adds entries and map items in a stable order regardless of set
            // iteration order.
            foreach (var pin in supplyPins.OrderBy(pin => pin.Name))
            {
                // Keeps only the text before the first '/', e.g. "A/B" -> "A", so alternate names
                // share one voltage entry.
                string pinName = Regex.Replace(pin.Name, ("^([^/]*)(?:/.*)?$"), "$1");
                string pinId = "CYDEV_" + pinName;
                // Only the first pin reducing to a given name creates the entry and the
                // m_voltageOptions item. An entry already registered under that key is left
                // unchanged and is not added to m_voltageOptions.
                if (!m_dataInfos.ContainsKey(pinId))
                {
                    var officialName = string.Format(ralrilor.VoltageConfigName, pinName);
                    CySystemDataInfo spi = new CySystemDataInfo(officialName,
                                               CyExprKind.INT,
                                               defaultVoltage.ToString(CultureInfo.InvariantCulture),
                                               false,
                                               String.Format(ralrilor.VoltageConfigDesc, pinName),
                                               ValidateFloatVal);
                    AddDataInfo(pinId, spi);
                    m_voltageOptions.Add(pinName, pinId);
                }

                // Maps each PWR pad of the pin to its supply pin name, and the first mapping for a
                // pad name wins.
                foreach (var pad in pin.Pads)
                {
                    if (pad.Function != CyPadType.PWR ||
                        m_voltagePadToSupplyMap.ContainsKey(pad.Name))
                    {
                        continue;
                    }

                    m_voltagePadToSupplyMap.Add(pad.Name, pinName);
                }
            }

            // Second pass maps each pad's IO-supply name to the supply pin. It skips empty or
            // non-identifier names and any already present, so pad names from the first pass take
            // priority.
            foreach (var supplyPin in supplyPins)
            {
                foreach (var supplyPad in supplyPin.Pads)
                {
                    if (String.IsNullOrEmpty(supplyPad.IOSupply) ||
                        !CyBasic.IsValidIdentifierSyntax(supplyPad.IOSupply) ||
                        m_voltagePadToSupplyMap.ContainsKey(supplyPad.IOSupply))
                    {
                        continue;
                    }

                    string pinName = Regex.Replace(supplyPin.Name, ("^([^/]*)(?:/.*)?$"), "$1");

                    m_voltagePadToSupplyMap.Add(supplyPad.IOSupply, pinName);
                }
            }
        }

        protected virtual bool IsSupplyPad(CyPad pad)
        {
            // Drops the first "CYDEV_".Length characters of the voltage config name and accepts
            // pads whose name starts with the remainder.
            return pad.Name.StartsWith(GetVoltageConfigName().Remove(0, "CYDEV_".Length));
        }


        protected CySystemDataInfo CreateUnusedBondedIOInfo(ICyDcDevice device)
        {
            // The default comes from the subclass, and the three options are keyed by enum member
            // name with resource display texts. This lets GetUnusedBondedIosOptions parse the
            // stored key back into the enum.
            string defaultValue = GetDefaultValue(UnusedBondedIOInfo, device);

            Dictionary<string, string> dict = new Dictionary<string, string>()
            {
                { CyUnusedBondedIOsOption.AllowButWarn.ToString(), ralrilor.AllowButWarnValue },
                { CyUnusedBondedIOsOption.AllowWithInfo.ToString(), ralrilor.AllowWithInfoValue },
                { CyUnusedBondedIOsOption.Disallowed.ToString(), ralrilor.DisallowedValue }
            };

            CySystemDataInfo mapping = new CySystemDataInfoEnum(ralrilor.UnusedBondedIOName,
                defaultValue, false, ralrilor.UnusedBondedIODesc, ValidateEnumVal, dict);

            return mapping;
        }

        #region Private methods

        /// <summary>
        /// Returns 0 when the entry is missing or its text does not parse, since TryParse leaves 0
        /// on failure. A "0x" prefix selects hex parsing.
        /// </summary>
        protected UInt16 GetValueAsUshort(String name)
        {
            UInt16 retVal = 0;

            CySystemDataInfo val = GetSystemData(name);
            if (val != null)
            {
                if (val.Value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                    UInt16.TryParse(val.Value.Substring(2), NumberStyles.HexNumber, null, out retVal);
                else
                    UInt16.TryParse(val.Value, out retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Returns 0 unless the requested variation equals the current project variation; otherwise
        /// it parses like GetValueAsUshort with the UInt64 range.
        /// </summary>
        protected UInt64 GetValueAsUlong(String name, DralaLixProjectVariation variation)
        {
            UInt64 retVal = 0;
            if (m_projectVariation == variation)
            {
                CySystemDataInfo val = GetSystemData(name);
                if (val != null)
                {
                    if (val.Value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                        UInt64.TryParse(val.Value.Substring(2), NumberStyles.HexNumber, null, out retVal);
                    else
                        UInt64.TryParse(val.Value, out retVal);
                }
            }

            return retVal;
        }

        #endregion
        #region Internal support

        /// <summary>
        /// pinName must be a key of m_voltageOptions, because its entry key is used to build the
        /// notice locations. A non-empty reasonForMax is shown with the numeric cap, e.g. "VDDA
        /// (3.3)".
        /// </summary>
        protected virtual void CheckVoltage(string pinName, double minVal, double maxVal, string reasonForMax)
        {
            double pinValue = GetPinVoltValue(pinName);
            
            if (pinValue < minVal || maxVal < pinValue)
            {
                string maxValStr = maxVal.ToString(CultureInfo.InvariantCulture);
                
                if (reasonForMax != "")
                {
                    maxValStr = String.Concat(reasonForMax, " (", maxVal.ToString(CultureInfo.InvariantCulture), ")");
                }
                
                IEnumerable<CyDocLoc> locs = CreateDocLocs(m_voltageOptions[pinName]);

                fit.VoltOutOfRange(NoticeSet, GetProjectId(DWRMgr), this, locs, pinName,
                    minVal.ToString(CultureInfo.InvariantCulture), maxValStr, pinValue.ToString(CultureInfo.InvariantCulture));
            }
        }

        private static String GetValueToSave(CySystemDataInfo info, String selectedValue)
        {
            // Enum entries persist their option key and other entries persist the text unchanged;
            // ReloadDWRInfo reverses this on load.
            return info.Type == CyExprKind.ENUM ? ((CySystemDataInfoEnum)info).pvt_GetKeyFromValue(selectedValue) : selectedValue;
        }

        protected CyErr GetEnumData<T>(String name, out T value) where T : struct
        {
            // value is default(T) on every failure path. The error says whether the entry was
            // missing or its key did not parse as T.
            CyErr err = CyErr.Ok;

            value = default(T);

            // Option data can be of enum type only.
            CySystemDataInfoEnum info1 = GetSystemData(name) as CySystemDataInfoEnum;
            if (info1 != null)
            {
                string key = info1.pvt_GetKeyFromValue(info1.Value);
                // Enum.TryParse matches member names and also accepts numeric text, so a key of
                // "2" would parse.
                if (!Enum.TryParse<T>(key, out value))
                {
                    err = new CyErr("{0} is not a valid value for {1}", info1.Value, name);
                }
            }
            else
            {
                err = new CyErr("Unable to find entry for " + name);
            }

            return err;
        }

        protected virtual void AddDebugInfos(ICyDcDevice device)
        {
            // Registers through AddOrReplaceDataInfo, so it overwrites any debug entry that
            // AddConfigInfos registered earlier under the same key.
            string defaultValue = GetDefaultValue(DebugDPSInfo, device);

            var displayInfo = GetDebugDPSOptions(device);

            var desc = GetDebugDPSDesc(device);

            CySystemDataInfo mapping = new CySystemDataInfoEnum(ralrilor.DebugDPSName,
                defaultValue, false, desc, ValidateEnumVal, displayInfo);

            AddOrReplaceDataInfo(DebugDPSInfo, mapping);
        }

        protected virtual IDictionary<string, string> GetDebugDPSOptions(ICyDcDevice device)
        {
            // Keys are ZalroVioDPS member names, matching how GetSelectedEnumValue parses the
            // selection back into the enum.
            Dictionary<string, string> retVal = new Dictionary<string, string>()
            {
                { ZalroVioDPS.JTAG_5.ToString(), ralrilor.DPSFiveWireJTAGValue },
                { ZalroVioDPS.JTAG_4.ToString(), ralrilor.DPSFourWireJTAGValue },
                { ZalroVioDPS.SWD.ToString(), ralrilor.DPSSWDValue },
                { ZalroVioDPS.SWD_SWV.ToString(), ralrilor.DPSSWDSWVValue },
                { ZalroVioDPS.Disable.ToString(), ralrilor.DPSDisableValue }
            };

            return retVal;
        }

        protected virtual string GetDebugDPSDesc(ICyDcDevice device)
        {
            return ralrilor.DebugDPSDesc;
        }
        #endregion

        #region ICyPart Members

        public override CyResourceType ResourceType { get { return CyResourceType.System; } }

        public override String ResourceLocalizedName { get { return ralrilor.System; } }

        #endregion

        protected override void InitializeDeviceInfo(ICyDcDevice device)
        {
            // Entries must be registered before ReloadDWRInfo runs, because it only assigns values
            // to entries that already exist.
            AddAllSettings(device);
            ReloadDWRInfo(CyDWRChangeType.SETTING_CHANGED);
        }

        protected virtual void AddAllSettings(ICyDcDevice device)
        {
            // The order is significant: debug entries may replace config entries, and voltage
            // entries skip keys that already exist.
            AddConfigInfos(device);
            AddDebugInfos(device);
            AddVoltageInfos(device);
        }

        protected override void ReloadDesignInfo(CyFullDesign design)
        {
            if (design != null)
            {
                // A null design keeps the previous variation.
                m_projectVariation = design.ElabVariation;
            }

            // Writes back defaults only in a graphical session and only when the manager is in its
            // owning project, opening the document first. Each setting goes through SetSystemData,
            // so each one is saved and publishes errors on its own.
            if (m_newSettingsAdded.Count > 0 && CyApp.Current.IsGraphical && DWRMgr.InOwningProject)
            {
                CyErr err;
                Framework.DocumentManager.OpenFile(DWRMgr.CanonicalName, out err);

                foreach (KeyValuePair<string, string> newSetting in m_newSettingsAdded)
                {
                    SetSystemData(newSetting.Key, newSetting.Value);
                }

                fit.SystemModelChanged(CyApp.CurrentMsgMgr);

                m_newSettingsAdded.Clear();
            }

            UpdateOptionsValidity();
        }

        protected override bool DoRequireReload(List<CyResourceType> resources)
        {
            return false;
        }

        protected virtual void DeviceChangedDataFixup(CyDictionary<string, CyResourceEntry> data)
        { }

        protected virtual void PerformEnumConfigFixup(CyDictionary<string, CyResourceEntry> data3)
        {
        }

        protected override void ReloadDWRInfo(CyDWRChangeType changeType)
        {
            // Get stored data
            CyDictionary<string, CyResourceEntry> data3 = GetStoredData(CyResourceDWRKey.System);

            // Subclass hook that may adjust the stored set before values are applied to entries.
            DeviceChangedDataFixup(data3);
            
            // Replaced rather than cleared, so only entries lacking stored text on this load are
            // recorded.
            m_newSettingsAdded = new Dictionary<string, string>();

            foreach (var pair in m_dataInfos)
            {
                var officialName = pair.Key;
                var info = pair.Value;

                String value;
                if (data3.ContainsKey(officialName))
                {
                    // Get the CySystemDataInfo's (current) value using the loaded data3 value 
                    value = data3[officialName].GetValueAs<string>();


                    // If the info is an enum, convert values
                    if (info.Type == CyExprKind.ENUM)
                    {
                        // Stored text is treated as an option key and converted to the entry's
                        // value. If the lookup returns empty, the stored text is kept as is.
                        string realKey = ((CySystemDataInfoEnum)info).GetValueFromKey(value);
                        if (!String.IsNullOrEmpty(realKey))
                        {
                            // Convert the existing value (key) to what it should be for the current part
                            value = realKey;
                        }
                    }
                }
                else
                {
                    // No stored text means this entry is new to the project: it takes its default
                    // and is queued for ReloadDesignInfo to save.
                    value = info.DefaultValue;
                    m_newSettingsAdded.Add(officialName, value);
                }

                // Uses pvt_SetValue directly, so loading does not save or publish errors.
                info.pvt_SetValue(value);
            }

            UpdateOptionsValidity();
        }

        public override Boolean UpdateInstGuidKey(String oldInstGuidPath, String newInstGuidPath)
        {
            return false;
        }

        public override string GetErrorMsg(string id)
        {
            return string.Empty;
        }

        public Boolean IsDebugEnabled()
        {
            Boolean enabled;
            String debugSelectName;
            CyErr err = GetDebugEnabled(out enabled, out debugSelectName);

            // Any error from GetDebugEnabled is treated as debug disabled.
            return err.IsOk ? enabled : false;
        }

        public abstract CyErr GetDebugEnabled(out Boolean enabled, out String settingName);

        /// <summary>
        /// The base model reports trace, SWV and design lock as off without error; subclasses may
        /// override.
        /// </summary>
        public virtual CyErr GetTraceEnabled(out Boolean enabled)
        {
            enabled = false;
            return CyErr.Ok;
        }

        public virtual CyErr GetSWVEnabled(out Boolean enabled)
        {
            enabled = false;
            return CyErr.Ok;
        }

        public virtual CyErr GetIsDesignLocked(out Boolean locked)
        {
            locked = false;
            return CyErr.Ok;
        }

        protected override ICyAutoDwrCategory CreateAutoModel()
        {
            return new CyAutoDwrCategorySystem(Framework, this);
        }

        public abstract String GetVoltageConfigName();

        /// <summary>
        /// Members are matched by name in stored settings and display options. Their numeric values
        /// are 0 to 3 and then 6, so they are not contiguous.
        /// </summary>
        public enum ZalroVioDPS
        {
            JTAG_5 = 0,
            JTAG_4 = 1,
            SWD = 2,
            Disable = 3,
            SWD_SWV = 6
        }
    }
}
