/*
 * Models one catalog part as a view over its hardware die, its marketing series and the resource
 * table it inherits from CyDcElement. Most properties forward to the die or the series.
 * Revision-dependent lookups first turn a DEFAULT revision into the die's default. The pin package
 * and device parameters are built on first use under one shared lock, IP block info is built
 * through a Lazy, and the whitelist is built on its first query. IsEquivilant and
 * CheckResourceCompatability rank another part against this one as an exact, compatible or no
 * match, using silicon IDs, revisions and resource values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Represents a single named device in the device catalog.
    /// </summary>
    internal class CyDcDevice : CyDcElement, ICyDcDevice
    {
        #region Constructors
        /// <summary>
        /// Creates a class that represents a named device.
        /// </summary>
        /// <param name="name">The name to be assigned to this device.</param>
        /// <param name="status">The status of the device (preliminary, etc).</param>
        internal CyDcDevice(string name, CyDcDeviceStatus status, IList<CyDcProcessor> usableCores,
                            IDictionary<CyDevCatRsc, CyDcResource> resources, CyDcHardwareDie die,
                            CyDcMarketingSeries series)
            : base(name, die, resources)
        {
            // The die goes both to the base class and to m_die, and the usableCores list is kept
            // by reference rather than copied. The constructor registers this device as a child of
            // its series, so a null series throws here, after the earlier fields are set.
            Status = status;
            UsableProcessors = usableCores;
            m_die = die;
            m_series = series;
            series.AddChild(this);
            // The Lazy uses the default thread-safe mode, so GetIpBlockInfo runs at most once, on
            // the first read of IpBlocks. An exception it throws is cached and rethrown on later
            // reads.
            m_ipBlocks = new Lazy<ICyDcIPBlockInfo>(GetIpBlockInfo);
        }
        #endregion

        #region ICyDcDevice Members
        /// <summary>
        /// The part number is the element name given to the constructor.
        /// </summary>
        public string PartNumber
        {
            get { return Name; }
        }
        public ICyDcHardwareDie HardwareDie
        {
            get { return m_die; }
        }
        public ICyDcHardwareArchitecture HardwareArchitecture
        {
            get { return HardwareDie.HardwareArchitecture; }
        }

        public ICyDcContainer PrimaryContainer
        {
            get { return CyDcUtils.GetPrimaryContainer(this); }
        }

        public ICyDcMarketingSeries MarketingSeries
        {
            get { return m_series; }
        }

        public string DeviceFamily
        {
            get { return m_series.MarketingFamily.Name; }
        }

        /// <summary>
        /// The same die object serves as the marketing architecture, so this property and
        /// HardwareDie return one instance.
        /// </summary>
        public ICyDcMarketingArchitecture MarketingArchitecture
        {
            get { return m_die; }
        }

        /// <summary>
        /// Each container must be non-null and must return this exact instance for the part number;
        /// that is a reference comparison, not an equal-looking copy. An empty sequence yields
        /// true, because All is vacuously satisfied.
        /// </summary>
        public bool InHierarchy(IEnumerable<ICyDcContainer> hierarchy)
        {
            return hierarchy.All(container => container != null && container.GetDevice(PartNumber) == this);
        }

        public CyDcSiliconRev Revision
        {
            get
            {
                // A missing resource gives a null string and Enum.Parse throws, as it does for
                // unknown text; both cases end in UNASSIGNED. Parsing ignores case and runs again
                // on every read.
                string revStr = GetResource(CyDevCatRsc.SILICON_REVISION)?.StringValue;
                try
                {
                    return (CyDcSiliconRev)Enum.Parse(typeof(CyDcSiliconRev), revStr, true);
                }
                catch (Exception)
                {
                    return CyDcSiliconRev.UNASSIGNED;
                }
            }
        }
        public IList<CyDcProcessor> UsableProcessors { get; private set; }
        public CyDcDeviceStatus Status { get; private set; }

        public CyBlockRegMap RegisterMap
        {
            get { return GetRegisterMap(); }
        }

        public CyDcDeviceParams DeviceParams
        {
            get { return GetDeviceParams(); }
        }

        public CyPinPackage PinPackage
        {
            get { return GetPinPackage(); }
        }

        public ICyDcIPBlockInfo IpBlocks
        {
            get { return m_ipBlocks.Value; }
        }
        #endregion

        #region Methods
        public bool IsLegalComponentForPart(CyCompName comp, bool isAnnotation)
        {
            // Annotations and the global feature switch bypass the whitelist entirely.
            if (isAnnotation || CyApp.Current.IsFeatureCfgSet(CyAppFeatureCfg.DISABLE_WHITE_LIST_CHECK)) {
                return true;
            }

            // Series without whitelist support accept every component. Otherwise the map is built
            // once for this device and cached, outside m_lock, and is queried by the component's
            // base name only.
            if (MarketingSeries.SupportsComponentWhitelist) {
                if (m_whitelist == null) {
                    m_whitelist = new CyPlmComponentMap(this);
                }
                return m_whitelist.IsLegalComponentForPart(comp.BaseName);
            }
            return true;
        }
        
        /// <summary>
        /// When this part has a JTAGID resource, the IDs must match exactly and the passed revision
        /// is checked through IsRevisionEquivilant. Without one, the passed revision is not used:
        /// the other revision is read from bits 8–15 of siliconID. It must be equivalent to this
        /// part's Revision and must not be older.
        /// </summary>
        public bool IsEquivilant(uint siliconID, CyDcSiliconRev rev)
        {
            if (rev == CyDcSiliconRev.DEFAULT) {
                rev = DefaultSiliconRevision;
            }

            if (HasResource(CyDevCatRsc.JTAGID)) {
                return (GetSiliconID() == siliconID && IsRevisionEquivilant(rev));
            }

            bool isSiliconIDEquivalent;
            // MX parts can have ID bits that vary from the part yet still be the same part
            if (CyDcUtils.IsMxS40(this) || CyDcUtils.IsM0S8(this)) {
                // The mask clears bits 8–15. For example, 0x12345678 and 0x12340078 both become
                // 0x12340078 and are treated as the same ID.
                isSiliconIDEquivalent = ((siliconID & 0xFFFF00FFul) == (GetSiliconID() & 0xFFFF00FFul));
            } else {
                // Other families need a full 32-bit match, so their revision byte must match as
                // well.
                isSiliconIDEquivalent = (siliconID == GetSiliconID());
            }            
            if (isSiliconIDEquivalent) {
                // Bits 8–15 hold the revision code. For 0x00001A00, masking leaves 0x1A00 and the
                // shift gives 26, which the die maps back to a revision value.
                CyDcSiliconRev otherRev = HardwareDie.GetReverseSiliconRevMapping((int)(siliconID & 0xFF00) >> 8);
                CyDcSiRevRelatives relatives = m_die.CompareRevisions(Revision, otherRev);
                // Both flags are tested: EQUIVALENT must be set and OLDER must be clear, so an
                // equivalent but older revision is rejected.
                return (relatives & CyDcSiRevRelatives.EQUIVALENT) == CyDcSiRevRelatives.EQUIVALENT
                       && (relatives & CyDcSiRevRelatives.OLDER) == 0;
            }
            return false;
        }

        public bool IsRevisionEquivilant(CyDcSiliconRev rev)
        {
            // DEFAULT is resolved on both sides, so DEFAULT and the die's explicit default
            // revision reach the die as the same value.
            CyDcSiliconRev myRev = Revision;

            if (myRev == CyDcSiliconRev.DEFAULT) {
                myRev = DefaultSiliconRevision;
            }

            if (rev == CyDcSiliconRev.DEFAULT) {
                rev = DefaultSiliconRevision;
            }
            
            return m_die.AreRevisionsEquivilant(myRev, rev);
        }

        /// <summary>
        /// Ranks targetDevice against this part: null gives NoMatch, ID and revision equivalence
        /// gives ExactMatch, and a different die object gives NoMatch. Next, every target core must
        /// be usable here. Then each of the target's resources must be at least as capable as this
        /// part's. The first failing test returns NoMatch.
        /// </summary>
        public CyIdMatchType CheckResourceCompatability(ICyDcDevice targetDevice)
        {
            // Null devices are not compatible
            if (targetDevice == null) {
                return CyIdMatchType.NoMatch;
            }
            // Exactly equivalent parts are compatible
            else if (IsEquivilant(targetDevice.GetSiliconID(), targetDevice.Revision)) {
                return CyIdMatchType.ExactMatch;
            }
            // A different died part can't be equivalent
            else if (!ReferenceEquals(HardwareDie, targetDevice.HardwareDie)) {
                return CyIdMatchType.NoMatch;
            }
            //Ensure CPU type is supported
            foreach (CyDcProcessor core in targetDevice.UsableProcessors)
            {
                // Each target core must appear in this part's UsableProcessors; a target with no
                // cores passes this step.
                if (!UsableProcessors.Contains(core))
                    return CyIdMatchType.NoMatch;
            }

            // Check each resource defined in target device and ensure improved part can handle it
            foreach (CyDevCatRsc rscType in targetDevice.GetResources()) {
                var targetResource = targetDevice.GetResource(rscType);
                var thisResource = GetResource(rscType);
                switch (rscType) {
                    // Revision strings must be equal under a case-insensitive invariant-culture
                    // compare.
                    case CyDevCatRsc.SILICON_REVISION:
                        // Silicon Revision is the latter, string
                        if (string.Compare(targetResource.StringValue, thisResource.StringValue,
                                      StringComparison.InvariantCultureIgnoreCase) != 0) {
                            return CyIdMatchType.NoMatch;
                        }
                        break;

                    case CyDevCatRsc.ADCCHANNEL_COUNT:
                    case CyDevCatRsc.ANALOGBLOCKS_COUNT:
                    case CyDevCatRsc.BLUETOOTH:
                    case CyDevCatRsc.BT_COUNT:
                    case CyDevCatRsc.CAN20B_COUNT:
                    case CyDevCatRsc.COMP_COUNT:
                    case CyDevCatRsc.DAC8_COUNT:
                    case CyDevCatRsc.DAC12_COUNT:
                    case CyDevCatRsc.SAMPLEHOLD_COUNT:
                    case CyDevCatRsc.DFB_COUNT:
                    case CyDevCatRsc.DMACHANNELS_COUNT:
                    case CyDevCatRsc.DSTCCHANNELS_COUNT:
                    case CyDevCatRsc.DSM20_COUNT:
                    case CyDevCatRsc.EEPROM_KB:
                    case CyDevCatRsc.FLASH_KB:
                    case CyDevCatRsc.INDSENSE_SENSORS:
                    case CyDevCatRsc.IO_COUNT:
                    case CyDevCatRsc.I2C_COUNT:
                    case CyDevCatRsc.IRQCHANNEL_COUNT:
                    case CyDevCatRsc.LPCOMP_COUNT:
                    case CyDevCatRsc.MFT_COUNT:
                    case CyDevCatRsc.MFS_COUNT:
                    case CyDevCatRsc.OPAMP_COUNT:
                    case CyDevCatRsc.PLL_COUNT:
                    case CyDevCatRsc.SAR12_COUNT:
                    case CyDevCatRsc.SAR12SAMPLE_KSPS:
                    case CyDevCatRsc.SCB_COUNT:
                    case CyDevCatRsc.SPEED_MHZ:
                    case CyDevCatRsc.SRAM_KB:
                    case CyDevCatRsc.TIMERCOUNTERPWM_COUNT:
                    case CyDevCatRsc.TRACEBUFF_KB:
                    case CyDevCatRsc.UAB_COUNT:
                    case CyDevCatRsc.UDB_COUNT:
                    case CyDevCatRsc.VDDAMAX_VOLTS:
                    case CyDevCatRsc.VDDDMAX_VOLTS:
                    case CyDevCatRsc.VDDMAX_VOLTS:
                    case CyDevCatRsc.PDM_COUNT:
                    case CyDevCatRsc.I2S_COUNT:
                        // All these are just a numeric, the compareTo is the numeric value
                        if (targetResource.DoubleValue < thisResource.DoubleValue) {
                            return CyIdMatchType.NoMatch;
                        }
                        break;

                    case CyDevCatRsc.BOOSTCONVERTER_VOLTS:
                    case CyDevCatRsc.TEMPMIN_CELSIUS:
                    case CyDevCatRsc.VDDAMIN_VOLTS:
                    case CyDevCatRsc.VDDDMIN_VOLTS:
                    case CyDevCatRsc.VDDMIN_VOLTS:
                        // These resources are lower limits, so the target's value must not exceed
                        // this part's. For example, with this VDDMIN at 1.71, a target needing 1.8
                        // fails.
                        if (targetResource.DoubleValue > thisResource.DoubleValue) {
                            return CyIdMatchType.NoMatch;
                        }
                        break;

                    case CyDevCatRsc.CAPSENSE:
                    case CyDevCatRsc.CAPSENSEADC:
                    case CyDevCatRsc.CRYPTO:
                    case CyDevCatRsc.DIRDRIVELCD:
                    case CyDevCatRsc.ETM:
                    case CyDevCatRsc.INDSENSE:
                    case CyDevCatRsc.I2S:
                    case CyDevCatRsc.SMIF:
                    case CyDevCatRsc.USBPD:
                    case CyDevCatRsc.TMG:
                        // These are always boolean values, so target has to have at least as much resource
                        if (targetResource.BoolValue == false && thisResource.BoolValue == true) {
                            return CyIdMatchType.NoMatch;
                        }
                        break;

                    case CyDevCatRsc.ANALOGBLOCKS_REMOVED:
                    case CyDevCatRsc.CAN20B_REMOVED:
                    case CyDevCatRsc.COMP_REMOVED:
                    case CyDevCatRsc.DAC8_REMOVED:
                    case CyDevCatRsc.DAC12_REMOVED:
                    case CyDevCatRsc.SAMPLEHOLD_REMOVED:
                    case CyDevCatRsc.LPCOMP_REMOVED:
                    case CyDevCatRsc.OPAMP_REMOVED:
                    case CyDevCatRsc.SAR12_REMOVED:
                    case CyDevCatRsc.SCB_REMOVED:
                    case CyDevCatRsc.TIMERCOUNTERPWM_REMOVED:
                    case CyDevCatRsc.PDM_REMOVED:
                    case CyDevCatRsc.I2S_REMOVED:
                    {
                        // The target passes only if every ID it lists is also listed here, because
                        // the intersection keeps its size only for a subset. For example, target
                        // {1,3} with this {1,2} shrinks from 2 to 1, so it fails. Duplicate IDs
                        // collapse in the sets first.
                        var targetCIds = new HashSet<int>(targetResource.RemovedListValue);
                        var thisCIds = new HashSet<int>(thisResource.RemovedListValue);
                        int numB4 = targetCIds.Count;
                        targetCIds.IntersectWith(thisCIds);
                        int numAfter = targetCIds.Count;
                        if (numB4 != numAfter) {
                            return CyIdMatchType.NoMatch;
                        }
                    }
                        break;

                    case CyDevCatRsc.POWER_MODES:
                        // target device only has to have at least as much as this
                        CyDcPowerMode tgtPwrMode = targetResource.EnumValue<CyDcPowerMode>();
                        CyDcPowerMode thisPwrMode = thisResource.EnumValue<CyDcPowerMode>();

                        // If this device has a power mode that tgtDevice doesn't have -- this is not a
                        // compatible device.
                        if (thisPwrMode != tgtPwrMode && thisPwrMode != CyDcPowerMode.ANY) {
                            return CyIdMatchType.NoMatch;
                        }
                        break;

                    case CyDevCatRsc.USB_TYPE:
                        CyUsbSpeed targetUsbSpeed = targetResource.EnumValue<CyUsbSpeed>();
                        CyUsbSpeed thisUsbSpeed = thisResource.EnumValue<CyUsbSpeed>();
                        // target has to have at least as much speed as this
                        if (targetUsbSpeed < thisUsbSpeed) {
                            return CyIdMatchType.NoMatch;
                        }
                        break;
                    case CyDevCatRsc.DSM12_COUNT:
                        // DSM20s are DSM12s with more capability. For purposes of compatibility
                        // DSM20s can be DSM12s and extra DSM20s can make up the difference
                        var dsm20Rsc = GetResource(CyDevCatRsc.DSM20_COUNT);
                        var targetDsm20Rsc = targetDevice.GetResource(CyDevCatRsc.DSM20_COUNT);
                        // Sums the DSM12 and DSM20 counts on each side. For example, this part
                        // with 2+1=3 and a target with 1+2=3 passes. The DSM20 count is still
                        // checked on its own in the numeric group.
                        if (targetResource.DoubleValue + targetDsm20Rsc.DoubleValue < thisResource.DoubleValue + dsm20Rsc.DoubleValue) {
                            return CyIdMatchType.NoMatch;
                        }
                        // If the target device doesn't have enough DSM20s below, one of the
                        // blocks above will detect it.
                        break;

                    case CyDevCatRsc.PVT_COMPLEX_ADC:
                    case CyDevCatRsc.PARTNUMBER:
                    case CyDevCatRsc.PARTAVAILABILITY:
                    case CyDevCatRsc.DEVICESERIES:
                    case CyDevCatRsc.DEVICEDIE:
                    case CyDevCatRsc.CORES_REMOVED:
                    case CyDevCatRsc.AUTOMOTIVE_QUALIFIED:
                    case CyDevCatRsc.JTAGID:
                    case CyDevCatRsc.MODULE:
                    case CyDevCatRsc.PACKAGE:
                    case CyDevCatRsc.PDL_ID:
                    case CyDevCatRsc.PRECONFIGURED_BLOCKS:
                    case CyDevCatRsc.SILICONID:
                    case CyDevCatRsc.STATUS:
                    case CyDevCatRsc.TEMPMAX_CELSIUS:
                    case CyDevCatRsc.USBIO_ENABLED:
                    case CyDevCatRsc.REQUIRED_KITS:
                    case CyDevCatRsc.PVT_ANALOG_IN_VOLT_RANGE:
                    case CyDevCatRsc.PVT_DIGITAL_IN_VOLT_RANGE:
                    case CyDevCatRsc.NEXT_BEST_ALT_PART:
                    case CyDevCatRsc.DATASHEET:
                    case CyDevCatRsc.EDITING_SUPPORT:
                    case CyDevCatRsc.PROJECT_TEMPLATE:
                    case CyDevCatRsc.CPU:
                    case CyDevCatRsc.ZZZ_INVALID:
                        // These resources do not affect compatibility
                        break;

                    default: // All other resources match ONLY if the resource strings are equal.
                        // This test is ordinal and case-sensitive, unlike the SILICON_REVISION
                        // check above.
                        if (thisResource.StringValue != targetResource.StringValue) {
                            return CyIdMatchType.NoMatch;
                        }
                        break;
                }
            }

            // Reached only when every target resource passed its test without being an exact ID
            // and revision match.
            return CyIdMatchType.CompatibleMatch;
        }

        public int GetSiliconRevMapping()
        {
            return GetSiliconRevMapping(Revision);
        }

        public uint GetSiliconID()
        {
            // A JTAGID resource takes precedence, and SILICONID is used only when it is absent.
            var siliconIDResource = GetResource(CyDevCatRsc.JTAGID) ?? GetResource(CyDevCatRsc.SILICONID);
            return siliconIDResource.UintValue;
        }
        #endregion

        #region CyDcDevice Members

        private CyPinPackage GetPinPackage()
        {
            // m_lock ensures concurrent first calls build only one package.
            lock (m_lock) {
                if (m_package == null) {
                    CyDcResource modPkgResource = GetResource(CyDevCatRsc.MODULE);
                    // A MODULE resource set to true selects a module package; a missing or false
                    // one selects a basic package.
                    if (modPkgResource != null && modPkgResource.BoolValue) {
                        CyRsltOrErr<CyModulePackage> module = CyModulePackage.CreatePinPackage(this);
                        // On failure m_package stays null, so the method returns null and tries
                        // again on the next call.
                        if (module.IsOk) {
                            m_package = module.Value;
                        }
                    }
                    else {
                        CyRsltOrErr<CyBasicPinPackage> basic = CyBasicPinPackage.CreatePinPackage(this);
                        if (basic.IsOk) {
                            m_package = basic.Value;
                        }
                    }
                }
                return m_package;
            }
        }
        #endregion

        #region Helper Methods

        private CyDcDeviceParams GetDeviceParams()
        {
            // Shares m_lock with the pin package, so the two lazy builds never run at the same
            // time.
            lock (m_lock) {
                if (m_deviceParams == null) {
                    m_deviceParams = new CyDcDeviceParams();
                    // The object is kept even when Initialize fails. The failure is reported only
                    // on the first call, since later calls find the field already set.
                    bool success = m_deviceParams.Initialize(this);
                    if (!success)
                    {
                        var appMgr = CyApp.GetCurrentApp().MessageManager;
                        ddb.DataFileParseError(appMgr, "File does not exist or is corrupt.");
                    }
                }
                return m_deviceParams;
            }
        }
        #endregion

        #region Methods moved up from browser

        public CyDcSiliconRev DefaultSiliconRevision
        {
            get { return HardwareDie.DefaultSiliconRevision; }
        }

        public CyDcMiscArch MiscArchData
        {
            get { return m_die.MiscArch; }
        }

        /// <summary>
        /// A DEFAULT revision is mapped as the die's default revision.
        /// </summary>
        public int GetSiliconRevMapping(CyDcSiliconRev rev)
        {
            if (rev == CyDcSiliconRev.DEFAULT) {
                rev = DefaultSiliconRevision;
            }
            return HardwareDie.GetSiliconRevMapping(rev);
        }

        public CyDcSiliconRev GetReverseSiliconRevMapping(int revision)
        {
            return m_die.GetReverseSiliconRevMapping(revision);
        }

        private CyDcIpBlockInfo GetIpBlockInfo()
        {
            // A DEFAULT revision is resolved first, so the die is asked about a concrete revision.
            CyDcSiliconRev rev = Revision;
            if (rev == CyDcSiliconRev.DEFAULT) {
                rev = DefaultSiliconRevision;
            }

            // Get the data specified for this die, if it does not exist
            // fall back to the data from the family resources file.
            CyDcIpBlockInfoDie ipBlockInfo = m_die.GetIpBlockInfo(rev);
            if (ipBlockInfo == null)
            {
                // Reading DeviceParams here may trigger its first build, so the fallback also
                // depends on the device parameter data loading.
                var fmFamilyFile = DeviceParams.FmData.ResourcesFile;
                if (!string.IsNullOrEmpty(fmFamilyFile))
                {
                    ipBlockInfo = CyDcIpBlockInfoDie.CreateFromResources(DeviceParams.FmData.ResourceCounts,
                        DeviceParams.FmData.GetCurrentMcuCore(this));
                }
            }
            // With neither die data nor a family resources file, EMPTY is used. The result is
            // always copied for this device rather than shared with the die.
            return (ipBlockInfo ?? CyDcIpBlockInfoDie.EMPTY).CopyForDevice(this);
        }

        private CyBlockRegMap GetRegisterMap()
        {
            // Not cached here: each read of RegisterMap asks the die again, using the resolved
            // revision.
            CyDcSiliconRev rev = Revision;
            if (rev == CyDcSiliconRev.DEFAULT) {
                rev = DefaultSiliconRevision;
            }
            return m_die.RegisterMap(rev);
        }

        public int CompareRevision(CyDcSiliconRev rev)
        {
            // Revision is passed unresolved, unlike most lookups in this class.
            CyDcSiRevRelatives relatives = m_die.CompareRevisions(Revision, rev);
            int val = 0;
            // NEWER is tested first, so it wins if both flags are set. With neither flag set, the
            // result stays 0.
            if ((relatives & CyDcSiRevRelatives.NEWER) == CyDcSiRevRelatives.NEWER) {
                val = 1;
            }
            else if ((relatives & CyDcSiRevRelatives.OLDER) == CyDcSiRevRelatives.OLDER) {
                val = -1;
            }
            return val;
        }

        public CyPdlType PdlType
        {
            get
            {
                // Parts using driver-style APIs get PDL_2 when IsFM holds and PDL_3 otherwise; all
                // other parts get NONE.
                return CyDcUtils.UsesDriverStyleApis(this) 
                    ? (CyDcUtils.IsFM(this) ? CyPdlType.PDL_2 : CyPdlType.PDL_3)
                    : CyPdlType.NONE;
            }
        }
        #endregion

        /// <summary>
        /// m_package and m_deviceParams are written only inside m_lock. m_whitelist is set on first
        /// use without the lock.
        /// </summary>
        private CyPinPackage m_package;
        private CyDcDeviceParams m_deviceParams;
        private CyDcMarketingSeries m_series;
        private CyDcHardwareDie m_die;
        private CyPlmComponentMap m_whitelist;
        private Lazy<ICyDcIPBlockInfo> m_ipBlocks;
        private readonly object m_lock = new object();
    }
}
