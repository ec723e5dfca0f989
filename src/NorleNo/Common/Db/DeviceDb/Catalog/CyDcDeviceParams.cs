/*
 * Builds a device's architecture parameters and connectivity tables by reading XML data files,
 * then serves lookups over them. Initialize picks a UDB parameter file by the device's UDB count
 * and adds its name/value pairs to the store. InitializeParameters then copies parameter values
 * and data-file paths into properties, branching on device family. The connectivity loaders run in
 * a fixed order: the DSI layout fills m_dsiLocations, which the IRQ, DMA and termin loaders query
 * through LocationOnDSI, and the same DSI loader shifts the carry chains that ParseUDBCarryChains
 * built just before it. Delimited parameter strings are parsed after the files, and the DMA
 * channel count is worked out last from IP block parameters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
using System.Collections.ObjectModel;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Parameter values come from the inherited GetParameter and HasParameter, file paths from
    /// GetDataFile, and AddParameters extends the same store with the UDB layout values. Almost
    /// every property has a private setter and is filled during Initialize, so before it runs they
    /// hold type defaults. Several are set only for some device families, so null or zero after
    /// Initialize can mean the family does not use that value.
    /// </summary>
    public class CyDcDeviceParams : CyParameterStore
    {
        /// <summary>
        /// Data-file keys resolved with GetDataFile in InitializeParameters; the datasheet path is
        /// later handed to CyDcDataSheetInfo.Parse by LoadDataSheetInfo.
        /// </summary>
        private const string FILE_DATASHEET = "datasheetInfo";
        // the file is relative the Data\MiscellaneousDataFiles\<device> folder
        internal string DataSheetInfoFile { get; private set; }
        /// <summary>
        /// Null until LoadDataSheetInfo runs as one of the connectivity steps in Initialize.
        /// </summary>
        public CyDcDataSheetInfo DatasheetInfo { get { return m_datasheetContents; } }

        private const string FILE_PRIMITIVES = "primitives";
        // the file is relative the Data\MiscellaneousDataFiles\<device> folder
        internal string PrimitivesFile { get; private set; }

        private const string FILE_ADDITIONAL_TOOLCHAIN_FLAGS = "additionalToolchainFlagsFile";
        // automatically generated per device part number
        public string AdditionalToolchainFlagsFile { get; private set; }

        /// <summary>
        /// Not read during Initialize: m_pdscDefaults loads this path on the first GetPdscDefaults
        /// call.
        /// </summary>
        private const string FILE_PDSC_DEFAULTS = "pdscDefaults";
        // the file is relative the Data\MiscellaneousDataFiles\<device> folder
        private string PdscDefaultsFile { get; set; }

        /// <summary>
        /// Parameter names passed to GetParameter in InitializeParameters. The parses there have no
        /// fallback, so a non-numeric value makes int.Parse, uint.Parse or byte.Parse throw; only
        /// flashReservedBytes is guarded with HasParameter.
        /// </summary>
        private const string PARAM_IO_BOXES_PER_PORT = "ioBoxesPerPort";
        private const string PARAM_FLASH_PROTECTION_LEVELS = "flashProtectionLevels";
        private const string PARAM_FLASH_LOADER = "flashLoader";
        private const string PARAM_INTERRUPT_PRIORITY = "interruptPriority";
        private const string PARAM_FREQUENCY = "frequency";
        private const string PARAM_DMA_PRIORITY = "dmaPriority";
        private const string PARAM_FLASH_ROW_BYTES = "flashRowBytes";
        private const string PARAM_FLASH_ARRAY_BYTES = "flashArrayBytes";
        private const string PARAM_FLASH_RESERVED_BYTES = "flashReservedBytes";
        private const string PARAM_FLASH_ECC_RATIO = "flashEccRatio";
        private const string PARAM_FPU = "fpu";
        private const string PARAM_MPU = "mpu";
        private const string PARAM_PROC_VERSION = "procVersion";
        /// <summary>
        /// Created in InitializeParameters. Its factory reads PdscDefaultsFile only when Value is
        /// first requested, and Lazy keeps whatever that first load returned, including an error
        /// result, for every later call.
        /// </summary>
        private System.Lazy<CyRsltOrErr<CyPdscDefaults>> m_pdscDefaults;
        /// <summary>
        /// Keyed by processor and built by GetParameterProcessorType from the interruptPriority
        /// parameter.
        /// </summary>
        public Dictionary<CyDcProcessor, string> InterruptPriorities { get; private set; }
        /// <summary>
        /// Only assigned for MxS40 devices; it stays null on other families.
        /// </summary>
        public Dictionary<CyDcProcessor, string> Frequencies { get; private set; }
        public string DmaPriorities { get; private set; }
        /// <summary>
        /// Flash geometry parsed with uint.Parse; FlashReservedBytes is 0 when the
        /// flashReservedBytes parameter is not defined.
        /// </summary>
        public uint FlashRowSizeBytes { get; private set; }
        public uint FlashArraySizeBytes { get; private set; }
        public uint FlashReservedBytes { get; private set; }
        /// <summary>
        /// Parsed with byte.Parse, so the parameter must lie in 0 to 255.
        /// </summary>
        public byte FlashEccRatio { get; private set; }
        /// <summary>
        /// Looked up by silicon revision in MiscArchData.IpBlocks; null when the revision has no
        /// entry, because TryGetValue leaves its out value at default.
        /// </summary>
        public string IpBlocksFile { get; private set; }
        public int NumIoBoxesPerPort { get; private set; }
        /// <summary>
        /// Filled by ParseFlashSecurity from m_flashProtectionLevels, with one entry for each level
        /// name that parses as a CyFlashProtectionLevel.
        /// </summary>
        public Dictionary<CyFlashProtectionLevel, string> FlashProtection { get { return m_flashProtection; } }
        private string m_flashProtectionLevels;
        /// <summary>
        /// FloatingPoint, MemoryProtection and ProcessorVersion are read only when the usable
        /// processors do not include the generic DP8051 processor; otherwise they stay null, false
        /// and null.
        /// </summary>
        public string FloatingPoint { get; private set; }
        public bool MemoryProtection { get; private set; }
        public string ProcessorVersion { get; private set; }
        /// <summary>
        /// PrimitiveNames lists one key per Version element of every primitive, BlockNames one key
        /// per block base name holding its newest version; see the static LoadPrimitives.
        /// </summary>
        public IEnumerable<string> PrimitiveNames { get { return m_primitives.Keys; } }
        public IEnumerable<string> BlockNames { get { return m_blockDefinitions.Keys; } }
        /// <summary>
        /// Created only for FM devices, which also skip carry chain parsing; null for the others.
        /// </summary>
        public CyFmDeviceParams FmData { get; private set; }
        private Dictionary<CyFlashProtectionLevel, string> m_flashProtection = new Dictionary<CyFlashProtectionLevel, string>();
        /// <summary>
        /// Start empty so GetPrimitive and GetBlock return null rather than throw when no
        /// primitives file exists; LoadPrimitives replaces both dictionaries when a file is read.
        /// </summary>
        private Dictionary<string, CyPrimitiveBlockDef> m_primitives = new Dictionary<string, CyPrimitiveBlockDef>();
        private Dictionary<string, CyPrimitiveBlockDef> m_blockDefinitions = new Dictionary<string, CyPrimitiveBlockDef>();
        /// <summary>
        /// Replaced by LoadMpnDefaults with the settings for this part number.
        /// </summary>
        private Dictionary<string, string> m_mpnDefaults = new Dictionary<string, string>();
        private const string FILE_DSI_CONN = "dsiConnectionDef";
        private const string FILE_IRQ_CONN = "irqConnectionDef";
        private const string FILE_DIGITAL_ROUTE = "digitalRouteArch";
        private const string FILE_STA = "staDataFile";
        private const string FILE_ANALOG_PARASITICS = "analogParasitics";
        private const string FILE_ADE = "adeFile";
        private const string PARAM_SJ_PLACER_ARCH = "sjPlacerArchName";
        private const string PARAM_ADE_SWITCHES = "adeSwitches";
        private const string PARAM_CUTOFF_AHB_PIPELINE = "ahbPipelineCutoff";
        private const string PARAM_CUTOFF_UDB_WRITE_CFG_WAIT = "udbWriteCfgWaitCutoff";
        private const string PARAM_VOLTAGE_DISABLE_ANALOG_PUMP = "disableAnalogGlobalPumpVoltage";
        private const string PARAM_VOLTAGE_DISABLE_EXT_REGULATOR = "disableExternalRegulatorVoltage";
        private const string PARAM_FLASH_CYCLES = "flashCycles";
        private const string PARAM_IMO_FREQ_VALUES = "imoFreqValues";
        private const string PARAM_IMO_DEFAULT = "defaultImoFreq";
        private const string PARAM_INTERRUPT_MUX_INPUTS = "interruptMuxInputs";
        private const string PARAM_UDB_ROW_START = "udbRowStart";
        private const string PARAM_UDB_COL_START = "udbColStart";
        private const string PARAM_UDB_ROWS = "udbRows";
        private const string PARAM_UDB_COLS = "udbCols";
        private const string PARAM_UDB_ROW_START_WOUND = "udbRowStartWound";
        private const string PARAM_UDB_COL_START_WOUND = "udbColStartWound";
        private const string PARAM_UDB_ROWS_WOUND = "udbRowsWound";
        private const string PARAM_UDB_COLS_WOUND = "udbColsWound";
        private const string PARAM_UDB_CARRY_CHAIN = "udbCarryChain";
        /// <summary>
        /// Assigned only for non-FM devices. An empty or null IRQ or DSI path makes its loader
        /// build empty tables and report success.
        /// </summary>
        public string IRQConnectionDefFile { get; private set; }
        public string DSIConnectionDefFile { get; private set; }
        public string DigitalRouteArchFile { get; private set; }
        public string AnalogParasitics { get; private set; }
        public string AnalogDeviceEditorFile { get; private set; }
        public string StaDataFile { get; private set; }
        public string SJPlacerArchName { get; private set; }
        /// <summary>
        /// The UDB option file for the largest UDB count, or option 0 on NO_UDB revisions; see
        /// InitializeParameters.
        /// </summary>
        public string SJPlacerArchFile { get; private set; }
        public string FlashLoader { get; private set; }
        /// <summary>
        /// Read only for M0S8 devices; 0 elsewhere.
        /// </summary>
        public uint DefaultImoFreq { get; private set; }
        public string AnalogDeviceEditorSwitches { get; private set; }
        /// <summary>
        /// Null when imoFreqValues was empty or never read (FM devices), because ParseImoFreqValues
        /// returns before creating the dictionary.
        /// </summary>
        public Dictionary<uint, uint> ImoFreqencies { get { return m_imoFreqDict; } }
        /// <summary>
        /// Parsed with double.Parse in the non-FM branch; 0 for FM devices.
        /// </summary>
        public double DisableAnalogGlobalPumpVoltage { get; private set; }
        public double DisableExternalRegulatorVoltage { get; private set; }
        /// <summary>
        /// Computed at the end of Initialize from IP block parameters.
        /// </summary>
        public int NumDmaChannels { get; private set; }
        public int NumInterruptMuxInputs { get; private set; }

        // Future enhancements may add support for multiple interrupt controllers.
        public int NumInterruptControllers { get { return 1; } }

        /// <summary>
        /// Set from the Count attribute of the IRQ layout; stays 0 when no IRQ file is defined.
        /// </summary>
        public int NumInterruptsPerController { get; private set; }
        /// <summary>
        /// With a single controller this equals NumInterruptsPerController, e.g. Count 32 gives 32
        /// vectors.
        /// </summary>
        public int NumInterruptVectors { get { return NumInterruptControllers * NumInterruptsPerController; } }
        /// <summary>
        /// Initialize sets 8 and 4 first, and LoadClockConnectivity replaces them with the clock
        /// distribution's UDB and UAB clock counts when a clock file exists.
        /// </summary>
        public int NumDigitalClocks { get; private set; }
        public int NumAnalogClocks { get; private set; }
        /// <summary>
        /// Indexed by IRQ number; each non-null pair holds the DMA-side location in First and the
        /// FFB-side location in Second. It is emptied when the UDB array is hidden.
        /// </summary>
        protected IList<CyPair<CyDSILocation, CyDSILocation>> IrqDSIMap
        {
            get { return m_irqDSIMap; }
        }
        /// <summary>
        /// Indexed by IRQ number with block and pin names; unlike IrqDSIMap it is kept when the UDB
        /// array is hidden.
        /// </summary>
        public IList<CyIrqConnectionInfo> IrqLocations
        {
            get { return m_irqLocations; }
        }
        /// <summary>
        /// UDB chop and wound rectangles from the UDB parameters, set only for non-FM devices or by
        /// test_SetupUDBSize.
        /// </summary>
        public int UDBChopStartRow { get; private set; }
        public int UDBChopStartColumn { get; private set; }
        public int UDBRowsInChop { get; private set; }
        public int UDBColumnsInChop { get; private set; }
        public int UDBRowsInWound { get; private set; }
        public int UDBColumnsInWound { get; private set; }
        public int UDBWoundStartRow { get; private set; }
        public int UDBWoundStartColumn { get; private set; }
        /// <summary>
        /// Column offset of the UDB chop inside the DSI grid. LoadDSIConnectivity sets it when the
        /// grid has more columns than the chop; otherwise it is 0. ValidUDBCoordinate adds it to
        /// the wound column range.
        /// </summary>
        public int UdbDsiGridUdbChopStartColumn { get; private set; }
        /// <summary>
        /// 0 when no DSI connectivity file is defined.
        /// </summary>
        public int NumDSIColumns { get; private set; }
        /// <summary>
        /// Derived from m_dsiRowsUsed. Without a DSI file that field keeps its TOP default, so this
        /// reports 1, not 0.
        /// </summary>
        public int NumDSIRows
        {
            get
            {
                switch (m_dsiRowsUsed)
                {
                    case RowsUsed.BOTH: return 2;
                    case RowsUsed.TOP:
                    case RowsUsed.BOTTOM:
                        return 1;
                    case RowsUsed.NONE: return 0;
                    default: return 0;
                }
            }
        }
        /// <summary>
        /// BOTH counts as using the top row and the bottom row.
        /// </summary>
        public bool UsesTopDSIRow { get { return (m_dsiRowsUsed == RowsUsed.BOTH || m_dsiRowsUsed == RowsUsed.TOP); } }
        public bool UsesBottomDSIRow { get { return (m_dsiRowsUsed == RowsUsed.BOTH || m_dsiRowsUsed == RowsUsed.BOTTOM); } }
        /// <summary>
        /// Accepts a row in [UDBWoundStartRow, UDBWoundStartRow + UDBRowsInWound - 1] and a column
        /// in the same wound range shifted by UdbDsiGridUdbChopStartColumn. Example: wound start
        /// (0,0), 2 rows, 4 columns and offset 2 accept rows 0–1 and columns 2–5, so (1,5) passes
        /// and (1,1) fails. With zero wound rows the row range is empty, so only the hidden-use
        /// (0,0) case can pass.
        /// </summary>
        public bool ValidUDBCoordinate(int row, int col)
        {
            // a software-wounded UDB can be used for FFB at (0,0/ (chip.Udbs[0] in the API).
            if (IsSoftwareWoundedUdbAllowedForHiddenUse(row, col))
            {
                return true;
            }
           
            // check if row is within wound chop
            if (row < UDBWoundStartRow || row > UDBWoundStartRow + UDBRowsInWound - 1) { return false; }

            // check if column is within wound chop
            if ((col < UDBWoundStartColumn + UdbDsiGridUdbChopStartColumn) ||
                (col > (UDBWoundStartColumn + UdbDsiGridUdbChopStartColumn + UDBColumnsInWound - 1)))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reverse of m_dsiLocations, filled by LoadDSIConnectivity: each location maps to the
        /// (block key, pin key) pairs that point to it.
        /// </summary>
        public Dictionary<CyDSILocation, List<KeyValuePair<string, string>>> DsiLocationMap { get { return m_dsiLocationMap; } }
        /// <summary>
        /// Each chain is a list of (row, column) pairs in the order given. After
        /// LoadDSIConnectivity the columns are in DSI grid coordinates.
        /// </summary>
        public List<List<CyPair<int, int>>> UdbCarryChains { get { return m_udbCarryChains; } }

        // map specifying frequency content of various device buses to cycle50 codes for setting flash wait values on initial start (program clock flash protocol 4)
        public Dictionary<CyFrequency, Byte> FlashCycles { get { return m_flashCyclesDict; } }
        /// <summary>
        /// Builds a new CyFrequency on every read from the parsed cutoff and FREQUENCY_UNITS; FM
        /// devices never read the cutoff parameters, so the value is 0 there.
        /// </summary>
        public CyFrequency AHBPipelineCutoff { get { return new CyFrequency(m_ahbPipelineCutoff, FREQUENCY_UNITS); } }
        public CyFrequency UDBWriteCfgWaitCutoff { get { return new CyFrequency(m_udbWriteCfgWaitCutoff, FREQUENCY_UNITS); } }

        /// <summary>
        /// Unit argument shared by every CyFrequency built in this class, so flash cycle keys and
        /// both cutoffs use one unit.
        /// </summary>
        private const byte FREQUENCY_UNITS = 6;

        /// <summary>
        /// Raw delimited strings kept by InitializeParameters and turned into dictionaries and
        /// lists after the connectivity loaders run.
        /// </summary>
        private string m_flashCycles;
        private string m_imoFreqValues;
        private string m_udbCarryChainDesc;
        private double m_ahbPipelineCutoff;
        private double m_udbWriteCfgWaitCutoff;
        /// <summary>
        /// Null until ParseFlashCycles finds a non-empty flashCycles string.
        /// </summary>
        private Dictionary<CyFrequency, byte> m_flashCyclesDict;
        private Dictionary<uint, uint> m_imoFreqDict;
        /// <summary>
        /// LoadDSIConnectivity swaps in a new list of shifted chains instead of editing this one.
        /// </summary>
        private List<List<CyPair<int, int>>> m_udbCarryChains = new List<List<CyPair<int, int>>>();
        private Dictionary<CyDSILocation, List<KeyValuePair<string, string>>> m_dsiLocationMap = new Dictionary<CyDSILocation, List<KeyValuePair<string, string>>>();

        /// <summary>
        /// Values act as bit flags: TOP (1) | BOTTOM (2) gives BOTH (3). _LocationOnDSI and
        /// LocationOnDSI merge sides this way.
        /// </summary>
        public enum RowsUsed { TOP = 1, BOTTOM = 2, BOTH = 3, NONE = 0 };
        CyDcDataSheetInfo m_datasheetContents;

        /// <summary>
        /// Stays TOP when no DSI file is loaded; with a file and no RowsUsed attribute it becomes
        /// BOTH.
        /// </summary>
        private RowsUsed m_dsiRowsUsed = RowsUsed.TOP;
        /// <summary>
        /// Outer key is a block instance written as element name plus &lt;Index&gt;; inner key is a
        /// pin name with an optional &lt;Index&gt;. Null until LoadDSIConnectivity runs, so every
        /// LocationOnDSI overload depends on that loader.
        /// </summary>
        private Dictionary<string, Dictionary<string, CyDSILocation>> m_dsiLocations;
        /// <summary>
        /// Maps each top-level DSI layout element name to its Count attribute.
        /// </summary>
        private Dictionary<string, int> m_dsiBlockCount;

        /// <summary>
        /// Looks up by the versioned component name stored by LoadPrimitives; null when absent.
        /// </summary>
        public CyPrimitiveBlockDef GetPrimitive(string name)
        {
            CyPrimitiveBlockDef primitive;
            m_primitives.TryGetValue(name, out primitive);
            return primitive;
        }

        /// <summary>
        /// Looks up by base name, which holds only the highest version read for that block; null
        /// when absent.
        /// </summary>
        public CyPrimitiveBlockDef GetBlock(string name)
        {
            CyPrimitiveBlockDef block;
            m_blockDefinitions.TryGetValue(name, out block);
            return block;
        }

        /// <summary>
        /// Returns the value from this part number's mpn_defaults settings, or null when the
        /// parameter has no entry.
        /// </summary>
        public string GetMpnParameterDefault(string parameter)
        {
            string value;
            return m_mpnDefaults.TryGetValue(parameter, out value) ? value : null;
        }

        /// <summary>
        /// Returns false at the first failing step, and later steps do not run, so a false result
        /// can leave properties partly filled. Order matters: the UDB parameters are added before
        /// InitializeParameters reads parameters, carry chains are parsed before the DSI loader
        /// shifts them, and the connectivity loaders run left to right through the short-circuit
        /// chain.
        /// </summary>
        protected internal override bool Initialize(ICyDcDevice device)
        {
            CyDcMiscArch miscArch = ((CyDcDevice)device).MiscArchData;
            // For a hidden UDB array, entry 0 of the device's shared MiscArchData.UdbOptions is
            // overwritten in place with the no-UDB layout file before anything reads it. Entry 0
            // is the one chosen below when UDB_COUNT is missing or zero, and InitializeParameters
            // uses it for SJPlacerArchFile on NO_UDB revisions.
            if (CyDcUtils.IsUdbArrayHidden(device))
            {
                miscArch.UdbOptions[0] = miscArch.DataFiles[CyDcSiliconRev.NO_UDB][FILE_NO_UDB_LAYOUT];
            }

            if (!base.Initialize(device))
            {
                return false;
            }

            CyApp app = CyApp.GetCurrentApp();
            // Fallback clock counts used when no clock connectivity file exists.
            NumDigitalClocks = 8;
            NumAnalogClocks = 4;

            // A missing UDB_COUNT resource counts as 0. The count must be a key of UdbOptions; for
            // example a count of 24 reads UdbOptions[24], and an absent key throws from the
            // dictionary indexer.
            CyDcResource udbCountResource = device.GetResource(CyDevCatRsc.UDB_COUNT);
            uint udbCount = (udbCountResource == null) ? 0 : udbCountResource.UintValue;
            string udbParamsFile = CyPathUtil.MakeSlashesUniform(miscArch.UdbOptions[udbCount]);
            // A missing file returns false with no message here. A read or parse failure is
            // reported inside LoadUdbParams.
            if (!File.Exists(udbParamsFile) || !LoadUdbParams(udbParamsFile))
            {
                return false;
            }

            // Runs after LoadUdbParams has added its name/value pairs, and sets the file paths
            // that the loaders below test for emptiness.
            InitializeParameters(device);
            if (CyDcUtils.IsFM(device))
            {
                FmData = new CyFmDeviceParams(this);
            }
            else
            {
                // FM devices skip this, so m_udbCarryChainDesc, which only the non-FM branch of
                // InitializeParameters sets, is read only here.
                ParseUDBCarryChains();
            }

            // Any exception from the loaders, such as malformed XML or a missing attribute, is
            // reported and turned into false. LoadDSIConnectivity comes first because the IRQ, DMA
            // and termin loaders resolve their pins through the m_dsiLocations it builds.
            try
            {
                if (!LoadDSIConnectivity() || !LoadClockConnectivity() || !LoadIRQConnectivity(device) ||
                    !LoadDMAConnectivity() || !LoadTriggerConnectivity() || !LoadTerminConnectivity() ||
                    !LoadHsiomConnectivity() || !LoadDataSheetInfo(device) || !LoadPrimitives() ||
                    !LoadSignalNameMap() || !LoadMpnDefaults(device))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                ddb.DataFileParseError(app.MessageManager, e.Message);
                return false;
            }

            // These parse the raw strings kept by InitializeParameters. The IMO and flash-cycle
            // dictionaries stay null when their strings are empty.
            ParseImoFreqValues();
            ParseFlashCycles();
            ParseFlashSecurity();

            NumberFormatInfo invariant = NumberFormatInfo.InvariantInfo;
            ICyHardwareIPBlock ipBlock;
            // The assignment inside each condition leaves the last queried block in ipBlock. When
            // m0s8cpussv2 has no instances, the first branch therefore reads from m0s8cpussv3.
            // Only die 0's parameter value is read.
            if ((ipBlock = device.IpBlocks.GetIPBlockInfo("m0s8cpussv2")).DeviceCount != 0 ||
                (ipBlock = device.IpBlocks.GetIPBlockInfo("m0s8cpussv3")).DeviceCount != 0)
            {
                NumDmaChannels = int.Parse(ipBlock.GetParameterValueDie(0, DMAC_CHANNEL_COUNT_PARAM), invariant);
            }
            else if ((ipBlock = device.IpBlocks.GetIPBlockInfo("m4cpuss")).DeviceCount != 0)
            {
                // m4cpuss multiplies controllers by channels per controller, e.g. DW.NR 2 and
                // DW.CH_NR 16 give 32 channels.
                int numControllers = int.Parse(ipBlock.GetParameterValueDie(0, "DW.NR"), invariant);
                int channelsPerController = int.Parse(ipBlock.GetParameterValueDie(0, MXS40_DMAC_CHANNEL_COUNT_PARAM), invariant);
                NumDmaChannels = numControllers * channelsPerController;
            }
            else if ((ipBlock = device.IpBlocks.GetIPBlockInfo("P3_DMA")).DeviceCount != 0)
            {
                // P3_DMA multiplies instances by NumDrqsPerController, the DMA layout Count set by
                // LoadDMAConnectivity; e.g. 1 instance and Count 24 give 24. Without a DMA file
                // the Count stays 0 and so does the result.
                NumDmaChannels = ipBlock.DeviceCount * NumDrqsPerController;
            }
            else
            {
                NumDmaChannels = 0;
            }
            return true;
        }

        /// <summary>
        /// Copies store values into properties and chooses what to read by device family.
        /// Properties outside the branches taken keep their defaults, so their file paths stay null
        /// and the loaders treat those files as absent. The P35 branch returns early, so the
        /// M0S8/MxS40 branch never runs for a P35 device.
        /// </summary>
        private void InitializeParameters(ICyDcDevice iDevice)
        {
            CyDcDevice device = (CyDcDevice)iDevice;
            PrimitivesFile = GetDataFile(FILE_PRIMITIVES);
            DataSheetInfoFile = GetDataFile(FILE_DATASHEET);
            AdditionalToolchainFlagsFile = GetDataFile(FILE_ADDITIONAL_TOOLCHAIN_FLAGS);
            PdscDefaultsFile = GetDataFile(FILE_PDSC_DEFAULTS);
            // The lambda reads PdscDefaultsFile when Value is first requested, after this method
            // has set it.
            m_pdscDefaults = new System.Lazy<CyRsltOrErr<CyPdscDefaults>>(() => CyPdscDefaults.Load(PdscDefaultsFile, true));
            NumIoBoxesPerPort = int.Parse(GetParameter(PARAM_IO_BOXES_PER_PORT));
            InterruptPriorities = GetParameterProcessorType(device, PARAM_INTERRUPT_PRIORITY);
            DmaPriorities = GetParameter(PARAM_DMA_PRIORITY);
            FlashLoader = GetParameter(PARAM_FLASH_LOADER);
            m_flashProtectionLevels = GetParameter(PARAM_FLASH_PROTECTION_LEVELS);
            string ipBlocksFile;
            // TryGetValue leaves ipBlocksFile null when the revision has no entry.
            device.MiscArchData.IpBlocks.TryGetValue(device.Revision, out ipBlocksFile);
            IpBlocksFile = ipBlocksFile;
            FlashRowSizeBytes = uint.Parse(GetParameter(PARAM_FLASH_ROW_BYTES));
            FlashArraySizeBytes = uint.Parse(GetParameter(PARAM_FLASH_ARRAY_BYTES));
            FlashEccRatio = byte.Parse(GetParameter(PARAM_FLASH_ECC_RATIO));
            // The only parameter here with a fallback: 0 when flashReservedBytes is not defined.
            FlashReservedBytes = HasParameter(PARAM_FLASH_RESERVED_BYTES) ? uint.Parse(GetParameter(PARAM_FLASH_RESERVED_BYTES)) : 0;

            if (CyDcUtils.IsMxS40(device))
            {
                Frequencies = GetParameterProcessorType(device, PARAM_FREQUENCY);
            }

            // Devices whose usable processors include the generic DP8051 processor skip the FPU,
            // MPU and processor-version parameters.
            if (!device.UsableProcessors.Contains(CyDcProcessor.GetGenericProcessorForType(CyDcProcessorType.DP8051)))
            {
                FloatingPoint = GetParameter(PARAM_FPU);
                MemoryProtection = bool.Parse(GetParameter(PARAM_MPU));
                ProcessorVersion = GetParameter(PARAM_PROC_VERSION);
            }

            // Data-file paths and UDB geometry that FM devices never read; their carry chains, DSI
            // and IRQ tables stay empty.
            if (!CyDcUtils.IsFM(device))
            {
                DigitalRouteArchFile = GetDataFile(FILE_DIGITAL_ROUTE);
                DSIConnectionDefFile = GetDataFile(FILE_DSI_CONN);
                IRQConnectionDefFile = GetDataFile(FILE_IRQ_CONN);
                StaDataFile = GetDataFile(FILE_STA);
                AnalogParasitics = GetDataFile(FILE_ANALOG_PARASITICS);
                AnalogDeviceEditorFile = GetDataFile(FILE_ADE);
                SJPlacerArchName = GetParameter(PARAM_SJ_PLACER_ARCH);
                IDictionary<uint, string> udbOptions = device.MiscArchData.UdbOptions;
                // Non-NO_UDB revisions take the option with the largest UDB count, e.g. keys 0, 12
                // and 24 pick the entry for 24; NO_UDB revisions take entry 0.
                SJPlacerArchFile = (device.Revision != CyDcSiliconRev.NO_UDB) ? udbOptions[udbOptions.Keys.Max()] : udbOptions[0];
                UDBChopStartRow = int.Parse(GetParameter(PARAM_UDB_ROW_START));
                UDBChopStartColumn = int.Parse(GetParameter(PARAM_UDB_COL_START));
                UDBRowsInChop = int.Parse(GetParameter(PARAM_UDB_ROWS));
                UDBColumnsInChop = int.Parse(GetParameter(PARAM_UDB_COLS));
                UDBWoundStartRow = int.Parse(GetParameter(PARAM_UDB_ROW_START_WOUND));
                UDBWoundStartColumn = int.Parse(GetParameter(PARAM_UDB_COL_START_WOUND));
                UDBRowsInWound = int.Parse(GetParameter(PARAM_UDB_ROWS_WOUND));
                UDBColumnsInWound = int.Parse(GetParameter(PARAM_UDB_COLS_WOUND));
                m_udbCarryChainDesc = GetParameter(PARAM_UDB_CARRY_CHAIN);
                NumInterruptMuxInputs = int.Parse(GetParameter(PARAM_INTERRUPT_MUX_INPUTS));
                AnalogDeviceEditorSwitches = GetParameter(PARAM_ADE_SWITCHES);
                m_imoFreqValues = GetParameter(PARAM_IMO_FREQ_VALUES);
                m_flashCycles = GetParameter(PARAM_FLASH_CYCLES);
                m_ahbPipelineCutoff = double.Parse(GetParameter(PARAM_CUTOFF_AHB_PIPELINE));
                m_udbWriteCfgWaitCutoff = double.Parse(GetParameter(PARAM_CUTOFF_UDB_WRITE_CFG_WAIT));
                DisableAnalogGlobalPumpVoltage = double.Parse(GetParameter(PARAM_VOLTAGE_DISABLE_ANALOG_PUMP));
                DisableExternalRegulatorVoltage = double.Parse(GetParameter(PARAM_VOLTAGE_DISABLE_EXT_REGULATOR));
                // Enum.Parse throws when the value is not a CyOptionalEntries name.
                OptionalSystemEntries = (CyOptionalEntries)Enum.Parse(typeof(CyOptionalEntries), GetParameter(PARAM_EXTRA_SYSTEM_ENTRIES));
            }

            // Only P35 reads the DMA and termin files and EEPROM values; the other families leave
            // those paths null, so their DMA and termin tables load empty.
            if (CyDcUtils.IsP35(device))
            {
                AnalogPlaceRouteFile = GetDataFile(FILE_ANALOG_PLACE_ROUTE);
                DMAConnectionDefFile = GetDataFile(FILE_DMA_CONN);
                TerminConnectionDefFile = GetDataFile(FILE_TERMIN_CONN);
                EepromArrayId = byte.Parse(GetParameter(PARAM_EEPROM_ARRAY_ID));
                EepromRowSizeBytes = byte.Parse(GetParameter(PARAM_EEPROM_ROW_BYTES));
                EepromSectorSize = uint.Parse(GetParameter(PARAM_EEPROM_ARRAY_SIZE));
                return;
            }

            if (CyDcUtils.IsM0S8(device) || CyDcUtils.IsMxS40(device))
            {
                if (CyDcUtils.IsM0S8(device))
                {
                    // The default IMO frequency is read for M0S8 only, while the alternate clock
                    // info file is read for MxS40 only.
                    DefaultImoFreq = uint.Parse(GetParameter(PARAM_IMO_DEFAULT));
                }
                else
                {
                    AltClockInfoDefFile = GetDataFile(FILE_ALT_CLOCK_INFO);
                }
                TriggerConnectionDefFile = GetDataFile(FILE_TRIGGER_CONN);
                ClkConnectionDefFile = GetDataFile(FILE_CLOCK_CONN);
                HsiomConnectionDefFile = GetDataFile(FILE_HSIOM_CONN);
                AnalogPlacementFile = GetDataFile(FILE_ANALOG_PLACEMENT);
                AnalogRRGFile = GetDataFile(FILE_ANALOG_RRG);
                RegisterAliasFile = GetDataFile(FILE_REGISTER_ALIAS);
                SignalMapNameFile = GetDataFile(FILE_SIGNAL_NAME_MAP);
                CmsisDebugDescription = GetDataFile(FILE_CMSIS_DEBUG_DESCRIPTION);
                OptionalClocks = (CyOptionalClocks)Enum.Parse(typeof(CyOptionalClocks), GetParameter(PARAM_OPTIONAL_CLOCKS));
                GlobalSignals = (CyGlobalSignals)Enum.Parse(typeof(CyGlobalSignals), GetParameter(PARAM_GLOBAL_SIGNALS));
                BandgapVoltage = double.Parse(GetParameter(PARAM_BANDBAP_VOLTAGE));
                string dsabCurrentSel = GetParameter(PARAM_DSAB_CURRENT_SEL);
                // An empty or null dsabCurrentSel gives 0 instead of a parse error.
                DsabCurrentSelValue = !string.IsNullOrEmpty(dsabCurrentSel) ? uint.Parse(dsabCurrentSel) : 0;
            }
        }

        /// <summary>
        /// Reports which DSI rows a block uses and how many pins it has there. An exact key is used
        /// directly; otherwise indexed instances are merged. Example: m0s8Port&lt;0&gt; with 3 top
        /// pins and m0s8Port&lt;1&gt; with 2 bottom pins give LocationOnDSI("m0s8Port") = BOTH and
        /// count 5.
        /// </summary>
        public RowsUsed LocationOnDSI(string block, out int count)
        {
            RowsUsed retVal = RowsUsed.NONE;
            if (m_dsiLocations.ContainsKey(block))
            {
                retVal = _LocationOnDSI(block, out count);
            }
            else
            {
                // Block name wasn't found. Is it one with multiple instances?

                // Ex: DSIConnectivityFile.xml has the following lines...
                // * <m0s8GPIOv2 Count="174">
                // *    <m0s8Port Count="42" Index="0">
                // * 
                // * All the ports are combined in the m_dsiLocations since the
                // * parser doesn't know about the multiple ports and overwrites
                // * the previous port's pin names.
                // *  m_dsiLocations[0]["Pin<0>"]  -- from first GPIO block
                // *  m_dsiLocations[1]["Pin<0>"]  -- from second GPIO block
                // 
                // Overwriting the previous port's data causes data that is needed
                // to be lost. To get around this issue, the data is merged together
                // in the m_dsiLocations.

                int localCount;
                // count starts at 0, so a block with no matching instances returns NONE and 0.
                int i = count = 0;
                string key;
                // The post-increment makes the first probe block<0>. The loop stops at the first
                // missing index, so instances after a gap are not counted.
                while (m_dsiLocations.ContainsKey(key = block + "<" + (i++) + ">"))
                {
                    retVal |= _LocationOnDSI(key, out localCount);
                    count += localCount;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Counts every pin of one block instance and ORs in the side of each. The dictionary
        /// indexer throws for an unknown block, so both callers check the key first.
        /// </summary>
        private RowsUsed _LocationOnDSI(string block, out int count)
        {
            count = 0;
            RowsUsed retVal = RowsUsed.NONE;
            foreach (CyDSILocation loc in m_dsiLocations[block].Values)
            {
                count++;
                if (loc.Side == CyDSILocation.DSISide.TOP)
                {
                    retVal |= RowsUsed.TOP;
                }
                else if (loc.Side == CyDSILocation.DSISide.BOTTOM)
                {
                    retVal |= RowsUsed.BOTTOM;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Returns null when either the block or the pin is unknown, instead of throwing.
        /// </summary>
        public CyDSILocation LocationOnDSI(string block, string name)
        {
            if (!m_dsiLocations.ContainsKey(block) || !m_dsiLocations[block].ContainsKey(name)) { return null; }
            return m_dsiLocations[block][name];
        }
        /// <summary>
        /// Tries the plain block name first and adds &lt;idx&gt; only when it is not a key, e.g.
        /// ("DMAC", 2, "tr") tries "DMAC" then "DMAC&lt;2&gt;".
        /// </summary>
        public CyDSILocation LocationOnDSI(string block, int idx, string name)
        {
            if (!m_dsiLocations.ContainsKey(block))
            {
                block += "<" + idx + ">";
            }

            return LocationOnDSI(block, name);
        }
        /// <summary>
        /// Same block rule as the overload above, but the pin name always gets the port suffix,
        /// e.g. "pin" with portIdx 3 becomes "pin&lt;3&gt;".
        /// </summary>
        public CyDSILocation LocationOnDSI(string block, int idx, string name, int portIdx)
        {
            if (!m_dsiLocations.ContainsKey(block))
            {
                block += "<" + idx + ">";
            }
            name += "<" + portIdx + ">";
            return LocationOnDSI(block, name);
        }
        /// <summary>
        /// Returns the Count attribute of a top-level DSI layout element, or 0 when the name is
        /// unknown.
        /// </summary>
        public int DSIBlockCount(string block)
        {
            if (!m_dsiBlockCount.ContainsKey(block)) { return 0; }
            return m_dsiBlockCount[block];
        }

        /// <summary>
        /// Sets the chop and wound rectangles directly without loading files.
        /// UdbDsiGridUdbChopStartColumn is left unchanged, so ValidUDBCoordinate still uses
        /// whatever offset is already set.
        /// </summary>
        internal void test_SetupUDBSize(int chopRowStart, int chopColStart, int chopRows, int chopCols, int woundRowStart, int woundColStart, int woundRows, int woundCols)
        {
            UDBChopStartRow = chopRowStart;
            UDBChopStartColumn = chopColStart;
            UDBRowsInChop = chopRows;
            UDBColumnsInChop = chopCols;
            UDBWoundStartRow = woundRowStart;
            UDBWoundStartColumn = woundColStart;
            UDBRowsInWound = woundRows;
            UDBColumnsInWound = woundCols;
        }

        /// <summary>
        /// Reads name/value attributes from the children of the cypkudbparams root and adds them to
        /// the store in one AddParameters call. Read errors and exceptions are reported and return
        /// false. In that case nothing is added, because the pairs are collected before the call.
        /// </summary>
        private bool LoadUdbParams(string fullPath)
        {
            CyApp app = CyApp.GetCurrentApp();
            try
            {
                CyErr error;
                using (Stream stream = CyDataFile.ReadFile(fullPath, out error))
                {
                    if (error.IsNotOk)
                    {
                        ddb.DataFileParseError(app.MessageManager, error.Message);
                        return false;
                    }
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    XmlDocument doc = new XmlDocument();
                    doc.Load(stream);
                    // A missing root makes node null, and the loop throws NullReferenceException,
                    // which the catch below reports.
                    XmlNode node = doc.SelectSingleNode("/cypkudbparams");
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        string name = child.Attributes["name"].Value;
                        string value = child.Attributes["value"].Value;
                        // Dictionary.Add throws on a repeated name, which turns the whole file
                        // into a failure.
                        parameters.Add(name, value);
                    }
                    AddParameters(parameters);
                }
            }
            catch (Exception e)
            {
                ddb.DataFileParseError(app.MessageManager, e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each line of the description is one chain of row,col pairs joined by '|'. Example:
        /// "0,0|1,0\n0,1|1,1" gives chains [(0,0),(1,0)] and [(0,1),(1,1)]. Convert.ToInt32 throws
        /// on a non-numeric coordinate.
        /// </summary>
        private void ParseUDBCarryChains()
        {
            string[] chains = m_udbCarryChainDesc.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            // An empty description on a device with a single hidden-use UDB still yields one chain
            // holding (0,0).
            if (chains.Length == 0 && IsSoftwareWoundedUdbAllowedForHiddenUse(0, 0))
            {
                chains = new[] { "0,0" };
            }

            foreach (string chain in chains)
            {
                List<CyPair<int, int>> locations = new List<CyPair<int, int>>();
                string[] udbs = chain.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                // The list is added before it is filled, so a line with no valid pairs still adds
                // an empty chain.
                m_udbCarryChains.Add(locations);
                foreach (string udb in udbs)
                {
                    string[] coordinates = udb.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // Pieces that do not split into exactly two parts, such as "3" or "1,2,3", are
                    // skipped.
                    if (coordinates.Length == 2)
                    {
                        int row = Convert.ToInt32(coordinates[0]);
                        int col = Convert.ToInt32(coordinates[1]);
                        locations.Add(new CyPair<int, int>(row, col));
                    }
                }
            }
        }

        /// <summary>
        /// Parses "frequency:cycles" entries separated by ';', e.g. "24:1;48:2" gives 24→1 and
        /// 48→2, with each frequency wrapped in a CyFrequency using FREQUENCY_UNITS.
        /// </summary>
        private void ParseFlashCycles()
        {
            if (string.IsNullOrEmpty(m_flashCycles)) { return; }

            string[] entries = m_flashCycles.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            m_flashCyclesDict = new Dictionary<CyFrequency, byte>();
            foreach (string entry in entries)
            {
                string[] values = entry.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                float freq;
                // Entries whose frequency part is rejected by CyBasic.TryParseResonableFloat are
                // skipped. The cycles part is converted with Convert.ToByte, which throws on a
                // non-numeric value or one above 255, and an entry with no ':' part throws on
                // values[1].
                if (CyBasic.TryParseResonableFloat(values[0], out freq))
                {
                    CyFrequency frequency = new CyFrequency(freq, FREQUENCY_UNITS);
                    byte cycles = Convert.ToByte(values[1]);
                    m_flashCyclesDict.Add(frequency, cycles);
                }
            }
        }

        /// <summary>
        /// Parses "key:value" pairs of unsigned integers separated by ';', e.g. "24:0;48:1" gives
        /// 24→0 and 48→1. A pair is skipped when either half fails uint.TryParse.
        /// </summary>
        private void ParseImoFreqValues()
        {
            if (string.IsNullOrEmpty(m_imoFreqValues)) { return; }

            string[] entries = m_imoFreqValues.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            m_imoFreqDict = new Dictionary<uint, uint>();
            foreach (string entry in entries)
            {
                string[] values = entry.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                uint key;
                uint value;
                // When the first half parses but the entry has no ':' part, reading values[1]
                // throws IndexOutOfRangeException.
                if (uint.TryParse(values[0], out key) && uint.TryParse(values[1], out value))
                {
                    m_imoFreqDict.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Returns the DSI attribute of that IRQ, or its own index when the attribute is absent;
        /// e.g. IRQ Index 3 with DSI 7 gives 7. The number must be below the IRQ layout's Count.
        /// </summary>
        public int GetUdbIrqIndex(int irqNum) { return m_irqDsiIndexMap[irqNum]; }

        // --------------------------------------------
        // DSI Connectivity
        // ------------------------------
        private bool LoadDSIConnectivity()
        {
            // Both tables are recreated on every call, so with no DSI file they are empty.
            // LocationOnDSI then returns null, and the IRQ, DMA and termin loaders store null
            // locations.
            m_dsiBlockCount = new Dictionary<string, int>();
            m_dsiLocations = new Dictionary<string, Dictionary<string, CyDSILocation>>();
            if (string.IsNullOrEmpty(DSIConnectionDefFile))
            {
                // Don't forget this is used for the DmaConnectivity loading as well!
                return true;
            }

            using (Stream stream = OpenCyDataFileStream(DSIConnectionDefFile))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                XmlNode node = doc.SelectSingleNode("/DSILayout");

                // The Columns attribute is required; a missing one throws and Initialize reports
                // it.
                NumDSIColumns = Convert.ToInt32(node.Attributes["Columns"].Value);

                // When the DSI grid is wider than the UDB chop, the chop sits at its right end.
                // Example: 6 DSI columns and 4 chop columns give an offset of 2, so chain pair
                // (0,1) becomes (0,3).
                if (NumDSIColumns > UDBColumnsInChop)
                {
                    UdbDsiGridUdbChopStartColumn = NumDSIColumns - UDBColumnsInChop;

                    // update the carry chains columns
                    List<List<CyPair<int, int>>> udbCarryChains = new List<List<CyPair<int, int>>>();
                    foreach (List<CyPair<int, int>> udbCarryChain in m_udbCarryChains)
                    {
                        List<CyPair<int, int>> locations = new List<CyPair<int, int>>();
                        udbCarryChains.Add(locations);
                        foreach (CyPair<int, int> pair in udbCarryChain)
                        {
                            locations.Add(new CyPair<int, int>(pair.First, pair.Second + UdbDsiGridUdbChopStartColumn));
                        }
                    }

                    m_udbCarryChains = udbCarryChains;
                }

                // A missing RowsUsed means BOTH. The values both, top and none are matched
                // ignoring case, and any other value is treated as BOTTOM.
                XmlAttribute attr = node.Attributes["RowsUsed"];
                if (attr == null) { m_dsiRowsUsed = RowsUsed.BOTH; }
                else if (attr.Value.Equals("both", StringComparison.OrdinalIgnoreCase)) { m_dsiRowsUsed = RowsUsed.BOTH; }
                else if (attr.Value.Equals("top", StringComparison.OrdinalIgnoreCase)) { m_dsiRowsUsed = RowsUsed.TOP; }
                else if (attr.Value.Equals("none", StringComparison.OrdinalIgnoreCase)) { m_dsiRowsUsed = RowsUsed.NONE; }
                else { m_dsiRowsUsed = RowsUsed.BOTTOM; }

                // Expected nesting: top-level element with Count, then instance elements with
                // Index, then pin elements with an optional Index, each holding a DSILocation
                // element with Column, Side and Pin.
                foreach (XmlNode parent in node.ChildNodes)
                {
                    int count = Convert.ToInt32(parent.Attributes["Count"].Value);
                    // The indexer overwrites, so a later top-level element with the same name
                    // replaces the earlier count.
                    m_dsiBlockCount[parent.Name] = count;
                    foreach (XmlNode child in parent.ChildNodes)
                    {
                        // Instances with the same element name and Index share one key. The later
                        // one replaces the earlier pin table, which is the overwrite the merging
                        // in LocationOnDSI deals with.
                        string key = child.Name + "<" + child.Attributes["Index"].Value + ">";
                        m_dsiLocations[key] = new Dictionary<string, CyDSILocation>();
                        foreach (XmlNode grandChild in child.ChildNodes)
                        {
                            attr = grandChild.Attributes["Index"];
                            // Pins with an Index attribute are keyed name<Index>, e.g. Pin with
                            // Index 0 becomes "Pin<0>"; the others use the bare element name.
                            string grandChildKey = (attr != null) ? grandChild.Name + "<" + attr.Value + ">" : grandChild.Name;
                            XmlNode graandx2ChildNode = grandChild.SelectSingleNode("DSILocation");
                            // Side is compared case-sensitively: exactly "top" gives TOP and
                            // anything else BOTTOM. Column and Pin go through Convert.ToByte, so
                            // they must lie in 0 to 255.
                            CyDSILocation loc = new CyDSILocation(
                                Convert.ToByte(graandx2ChildNode.Attributes["Column"].Value),
                                (graandx2ChildNode.Attributes["Side"].Value == "top") ? CyDSILocation.DSISide.TOP : CyDSILocation.DSISide.BOTTOM,
                                Convert.ToByte(graandx2ChildNode.Attributes["Pin"].Value));
                            m_dsiLocations[key][grandChildKey] = loc;
                            List<KeyValuePair<string, string>> list;
                            // Builds the reverse map: every (block key, pin key) that resolves to
                            // this location is appended to its list.
                            if (!m_dsiLocationMap.TryGetValue(loc, out list))
                            {
                                m_dsiLocationMap[loc] = list = new List<KeyValuePair<string, string>>();
                            }
                            list.Add(new KeyValuePair<string, string>(key, grandChildKey));
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Protected views of the termin and DMA tables, indexed the same way as
        /// TerminToDsiLocation and DmaToDsiLocation.
        /// </summary>
        protected IList<CyDSILocation> TerminDSIMap
        {
            get { return m_terminDSIMap; }
        }

        protected IList<CyPair<string, string>> TerminLocations
        {
            get { return m_terminLocations; }
        }

        protected IList<CyDSILocation> DmaDSIMap
        {
            get
            {
                return m_dmaDSIMap;
            }
        }

        protected IList<CyPair<string, string>> DmaLocations
        {
            get
            {
                return m_dmaLocations;
            }
        }
        #region Analog Resources
        /// <summary>
        /// Set only for P35 devices in InitializeParameters; null for the others.
        /// </summary>
        public string DMAConnectionDefFile { get; private set; }
        public string TerminConnectionDefFile { get; private set; }
        #endregion Analog Resources

        // --------------------------------------------------
        // Connectivity (potentially move to CyDcRoutingInfo)
        // --------------------------------------------------
        private const string FILE_ANALOG_PLACE_ROUTE = "analogPlaceRoute";
        public string AnalogPlaceRouteFile { get; private set; }

        #region DMA Connection File

        private const string FILE_TERMIN_CONN = "terminConnectionDef";
        private const string FILE_DMA_CONN = "dmaConnectionDef";
        private IList<CyDSILocation> m_terminDSIMap;
        private IList<CyPair<string, string>> m_terminLocations;
        private IList<CyDSILocation> m_dmaDSIMap;
        private IList<CyPair<string, string>> m_dmaLocations;
        #endregion DMA Connection File

        #region EEPROM Parameters

        private const string PARAM_EEPROM_ARRAY_ID = "eepromArrayId";
        private const string PARAM_EEPROM_ROW_BYTES = "eepromRowBytes";
        private const string PARAM_EEPROM_ARRAY_SIZE = "eepromSectorSize";
        public byte EepromArrayId { get; private set; }
        public byte EepromRowSizeBytes { get; private set; }
        public uint EepromSectorSize { get; private set; }
        #endregion EEPROM Parameters

        #region DRQ Parameters
        /// <summary>
        /// NumDrqsPerController is the DMA layout Count, and NumDrqRoutedTermin the number of
        /// termin entries that resolved to a DSI location; both stay 0 without their files.
        /// </summary>
        public int NumDrqsPerController { get; private set; }
        public int NumDrqRoutedTermin { get; private set; }
        #endregion DRQ Parameters

        // --------------------------------------------------
        // IRQ
        // --------------------------------------------------
        private IList<CyPair<CyDSILocation, CyDSILocation>> m_irqDSIMap;
        /// <summary>
        /// Sized to the IRQ layout Count and allocated only when an IRQ file is read; maps each IRQ
        /// to its UDB/DSI index.
        /// </summary>
        private int[] m_irqDsiIndexMap;
        private IList<CyIrqConnectionInfo> m_irqLocations;

        /// <summary>
        /// Builds IRQ-indexed tables of block/pin names and DSI location pairs. Without a file both
        /// become empty read-only lists and NumInterruptsPerController stays 0.
        /// </summary>
        private bool LoadIRQConnectivity(ICyDcDevice device)
        {
            if (string.IsNullOrEmpty(IRQConnectionDefFile))
            {
                m_irqDSIMap = new ReadOnlyCollection<CyPair<CyDSILocation, CyDSILocation>>(new CyPair<CyDSILocation, CyDSILocation>[0]);
                m_irqLocations = new ReadOnlyCollection<CyIrqConnectionInfo>(new CyIrqConnectionInfo[0]);
                return true;
            }

            using (Stream stream = OpenCyDataFileStream(IRQConnectionDefFile))
            {
                CyVector<CyIrqConnectionInfo> irqLocations = new CyVector<CyIrqConnectionInfo>();
                CyVector<CyPair<CyDSILocation, CyDSILocation>> irqDSIMap = new CyVector<CyPair<CyDSILocation, CyDSILocation>>();
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                XmlNode parent = doc.SelectSingleNode("/InterruptLayout");
                // Count sizes m_irqDsiIndexMap, so each IRQ Index must be below it.
                NumInterruptsPerController = Convert.ToInt32(parent.Attributes["Count"].Value);
                m_irqDsiIndexMap = new int[NumInterruptsPerController];
                foreach (XmlNode node in parent.SelectNodes("IRQ"))
                {
                    // Convert.ToByte limits the Index to 0 to 255 before it is used as an int.
                    int index = Convert.ToByte(node.Attributes["Index"].Value);
                    XmlAttribute dsiAttr = node.Attributes["DSI"];
                    m_irqDsiIndexMap[index] = (dsiAttr != null) ? int.Parse(dsiAttr.Value) : index;

                    CyDSILocation ffbLocation = null;
                    CyDSILocation dmaLocation = null;
                    CyPair<CyDSILocation, CyDSILocation> locationPair = null;
                    CyIrqConnectionInfo connectionInfo = null;
                    string ffbBlock = null;
                    string ffbPin = null;
                    string dmaBlock = null;
                    string dmaPin = null;

                    // Every element child is a block connection. A later child of the same kind,
                    // DMA or FFB, replaces an earlier one, so each IRQ keeps at most one of each.
                    foreach (XmlNode subNode in node.ChildNodes)
                    {
                        if (subNode.NodeType == XmlNodeType.Element)
                        {
                            CyPair<string, string> blockPair = ParseDMAIRQBlockConn(subNode);
                            CyDSILocation location = LocationOnDSI(blockPair.First, blockPair.Second);
                            // The block key decides the side: keys starting with "DMAC" are the
                            // DMA controller, and anything else is treated as the FFB source.
                            if (blockPair.First.StartsWith("DMAC"))
                            {
                                dmaBlock = blockPair.First;
                                dmaPin = blockPair.Second;
                                dmaLocation = location;
                            }
                            else
                            {
                                ffbBlock = blockPair.First;
                                ffbPin = blockPair.Second;
                                ffbLocation = location;
                            }
                        }
                    }

                    // An IRQ with no connections keeps its slot with null entries, so list
                    // positions still match IRQ numbers.
                    if (ffbBlock != null || dmaBlock != null)
                    {
                        connectionInfo = new CyIrqConnectionInfo(ffbBlock, ffbPin, dmaBlock, dmaPin);
                        locationPair = new CyPair<CyDSILocation, CyDSILocation>(dmaLocation, ffbLocation);
                    }

                    // When the Index is past the current Count, SetSize(index) runs first so
                    // Insert can place the entry at that position.
                    if (irqDSIMap.Count < index)
                    {
                        irqDSIMap.SetSize(index);
                    }
                    irqDSIMap.Insert(index, locationPair);
                    if (irqLocations.Count < index)
                    {
                        irqLocations.SetSize(index);
                    }
                    irqLocations.Insert(index, connectionInfo);
                }

                // With the UDB array hidden, only the location pairs are dropped.
                // IrqToFFBDsiLocation and IrqToDmaDsiLocation then return null and the Locate
                // methods return -1, while IrqLocations keeps the names.
                if (CyDcUtils.IsUdbArrayHidden(device))
                {
                    irqDSIMap.Clear();
                }

                m_irqDSIMap = new ReadOnlyCollection<CyPair<CyDSILocation, CyDSILocation>>(irqDSIMap);
                m_irqLocations = new ReadOnlyCollection<CyIrqConnectionInfo>(irqLocations);
            }
            return true;
        }

        /// <summary>
        /// Joins block, optional block index, '_', signal and optional wire number, then
        /// upper-cases the result; -1 leaves out the number. Example: ("tcpwm", 0, "tr_overflow",
        /// 3) gives "TCPWM0_TR_OVERFLOW3", and ("scb", -1, "clock", -1) gives "SCB_CLOCK".
        /// </summary>
        public static string FlattenSasSignalName(Tuple<string, int, string, int> sasSignal)
        {
            string ending1 = (sasSignal.Item2 != -1) ? sasSignal.Item2.ToString() : string.Empty;
            string ending2 = (sasSignal.Item4 != -1) ? sasSignal.Item4.ToString() : string.Empty;
            return (sasSignal.Item1 + ending1 + "_" + sasSignal.Item3 + ending2).ToUpper();
        }

        /// <summary>
        /// Returns the FFB-side location (Second) of the IRQ, or null for an out-of-range index or
        /// an IRQ with no connections.
        /// </summary>
        public CyDSILocation IrqToFFBDsiLocation(int idx)
        {
            if (idx < 0 || idx >= m_irqDSIMap.Count || m_irqDSIMap[idx] == null) { return null; }
            return m_irqDSIMap[idx].Second;
        }

        /// <summary>
        /// Returns the DMA-side location (First) of the IRQ, with the same null cases as
        /// IrqToFFBDsiLocation.
        /// </summary>
        public CyDSILocation IrqToDmaDsiLocation(int idx)
        {
            if (idx < 0 || idx >= m_irqDSIMap.Count || m_irqDSIMap[idx] == null) { return null; }
            return m_irqDSIMap[idx].First;
        }

        /// <summary>
        /// Linear search for the first IRQ whose FFB-side location equals driverLoc using ==;
        /// returns -1 for a null argument or when nothing matches.
        /// </summary>
        public int LocateFFBinIRQ(CyDSILocation driverLoc)
        {
            if (driverLoc != null)
            {
                for (int i = 0; i < m_irqDSIMap.Count; ++i)
                {
                    if (m_irqDSIMap[i] != null && m_irqDSIMap[i].Second == driverLoc)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
        #region DmaConnectionDef

        /// <summary>
        /// Linear search of the DMA table for the first entry equal to driverLoc; -1 for null or no
        /// match.
        /// </summary>
        public int LocateFFBinDMA(CyDSILocation driverLoc)
        {
            if (driverLoc != null)
            {
                for (int i = 0; i < m_dmaDSIMap.Count; ++i)
                {
                    if (m_dmaDSIMap[i] == driverLoc)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Same search over the termin table; -1 for null or no match.
        /// </summary>
        public int LocateFFBinTermin(CyDSILocation driverLoc)
        {
            if (driverLoc != null)
            {
                for (int i = 0; i < m_terminDSIMap.Count; ++i)
                {
                    if (m_terminDSIMap[i] == driverLoc)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Like LocateFFBinIRQ but matches the DMA-side location (First) of each IRQ pair.
        /// </summary>
        public int LocateDMACinIRQ(CyDSILocation driverLoc)
        {
            if (driverLoc != null)
            {
                for (int i = 0; i < m_irqDSIMap.Count; ++i)
                {
                    if (m_irqDSIMap[i] != null && m_irqDSIMap[i].First == driverLoc)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Finds the termin entry whose stored pair is ("DMAC&lt;idx&gt;", pin) or, when pinIndex
        /// is 0 or more, ("DMAC&lt;idx&gt;", "pin&lt;pinIndex&gt;"). E.g. idx 1, "tr_in", 2 matches
        /// ("DMAC&lt;1&gt;", "tr_in&lt;2&gt;"). Returns -1 for a null pin or no match.
        /// </summary>
        public int LocateDSIinTermin(int idx, string pin, int pinIndex)
        {
            if (pin != null)
            {
                string identifier = "DMAC<" + idx.ToString() + ">";
                string pinName = pin;
                if (pinIndex > -1)
                {
                    pinName += "<" + pinIndex + ">";
                }

                // find pin which uses index
                for (int i = 0; i < m_terminLocations.Count; ++i)
                {
                    if (m_terminLocations[i] != null && m_terminLocations[i].First == identifier && m_terminLocations[i].Second == pinName)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Bounds-checked; entries can still be null when a DMA line resolved no DSI location.
        /// </summary>
        public CyDSILocation DmaToDsiLocation(int idx)
        {
            if (idx < 0 || idx >= m_dmaDSIMap.Count) { return null; }
            return m_dmaDSIMap[idx];
        }

        /// <summary>
        /// Bounds-checked like DmaToDsiLocation; null entries are the termins that
        /// NumDrqRoutedTermin leaves out.
        /// </summary>
        public CyDSILocation TerminToDsiLocation(int idx)
        {
            if (idx < 0 || idx >= m_terminDSIMap.Count) { return null; }
            return m_terminDSIMap[idx];
        }
        /// <summary>
        /// Builds a (block key, pin key) pair in the same form as m_dsiLocations keys, so it can be
        /// passed straight to LocationOnDSI. Example: &lt;DMAC Index="0"&gt;&lt;X Name="tr_in"
        /// Index="3"/&gt;&lt;/DMAC&gt; gives ("DMAC&lt;0&gt;", "tr_in&lt;3&gt;"). Only the first
        /// child node is read.
        /// </summary>
        private static CyPair<string, string> ParseDMAIRQBlockConn(XmlNode node)
        {
            string key = node.Name + "<" + node.Attributes["Index"].Value + ">";
            XmlNode child = node.FirstChild;
            string value = child.Attributes["Name"].Value;
            var attr = child.Attributes["Index"];
            if (attr != null)
            {
                value += "<" + attr.Value + ">";
            }
            
            
            return new CyPair<string, string>(key, value);
        }

        ///////////////////////////////////////////////

        private bool LoadDMAConnectivity()
        {
            
            // Without a DMA file both tables become empty read-only lists, and
            // NumDrqsPerController stays 0, which zeroes the P3_DMA channel count in Initialize.
            if (string.IsNullOrEmpty(DMAConnectionDefFile))
            {
                m_dmaDSIMap = new ReadOnlyCollection<CyDSILocation>(new CyDSILocation[0]);
                m_dmaLocations = new ReadOnlyCollection<CyPair<string, string>>(new CyPair<string, string>[0]);
                return true;
            }

            using (Stream stream = OpenCyDataFileStream(DMAConnectionDefFile))
            {
                m_dmaLocations = new List<CyPair<string, string>>();
                m_dmaDSIMap = new List<CyDSILocation>();
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                XmlNode parent = doc.SelectSingleNode("/DMALayout");
                // This Count is the per-controller DRQ count that Initialize multiplies by the
                // P3_DMA instance count.
                NumDrqsPerController = Convert.ToInt32(parent.Attributes["Count"].Value);
                foreach (XmlNode node in parent.SelectNodes("DMA"))
                {
                    int index = Convert.ToByte(node.Attributes["Index"].Value);

                    CyPair<string, string> blockPair = null;
                    CyDSILocation location = null;

                    // each DSI/IDX pair needs (Name, Identifier) pair added for document reference
                    foreach(XmlNode subNode in node.ChildNodes)
                    {
                        // When a DMA entry has several element children, the last one is the
                        // connection kept.
                        if (subNode.NodeType == XmlNodeType.Element)
                        {
                            blockPair = ParseDMAIRQBlockConn(subNode);
                            if(null != blockPair)
                            {
                                location = LocationOnDSI(blockPair.First, blockPair.Second);
                            }
                        }
                    }

                    // List.Insert needs Index to be at most the number of entries already read, so
                    // entries are expected in ascending Index order without gaps; an earlier Index
                    // shifts later entries up.
                    m_dmaDSIMap.Insert(index, location);
                    m_dmaLocations.Insert(index, blockPair);
                }

                // Wrapped read-only after loading, so the protected DmaDSIMap and DmaLocations
                // views cannot be changed by callers.
                m_dmaDSIMap = new ReadOnlyCollection<CyDSILocation>(m_dmaDSIMap);
                m_dmaLocations = new ReadOnlyCollection<CyPair<string, string>>(m_dmaLocations);
            }
            return true;
        }

        ////////////////////////////////////////////////

        private bool LoadTerminConnectivity()
        {
            
            // Mirrors LoadDMAConnectivity for TERMIN entries, with the same ascending-Index rule
            // for Insert, and also counts how many termins are routed.
            if (string.IsNullOrEmpty(TerminConnectionDefFile))
            {
                m_terminDSIMap = new ReadOnlyCollection<CyDSILocation>(new CyDSILocation[0]);
                m_terminLocations = new ReadOnlyCollection<CyPair<string, string>>(new CyPair<string, string>[0]);
                return true;
            }

            using (Stream stream = OpenCyDataFileStream(TerminConnectionDefFile))
            {
                m_terminLocations = new List<CyPair<string, string>>();
                m_terminDSIMap = new List<CyDSILocation>();
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                foreach (XmlNode node in doc.SelectNodes("/TERMINLayout/TERMIN"))
                {
                    int index = Convert.ToByte(node.Attributes["Index"].Value);

                    CyPair<string, string> blockPair = null;
                    CyDSILocation location = null;

                    // each DSI/IDX pair needs (Name, Identifier) pair added for document reference
                    foreach (XmlNode subNode in node.ChildNodes)
                    {
                        if (subNode.NodeType == XmlNodeType.Element)
                        {
                            blockPair = ParseDMAIRQBlockConn(subNode);
                            if (null != blockPair)
                            {
                                location = LocationOnDSI(blockPair.First, blockPair.Second);
                            }
                        }
                    }

                    m_terminDSIMap.Insert(index, location);
                    m_terminLocations.Insert(index, blockPair);
                }

                m_terminDSIMap = new ReadOnlyCollection<CyDSILocation>(m_terminDSIMap);
                m_terminLocations = new ReadOnlyCollection<CyPair<string, string>>(m_terminLocations);
                // Counts entries that resolved to a DSI location, e.g. 4 TERMIN entries of which 3
                // resolved give NumDrqRoutedTermin 3.
                int numMapUsed = 0;
                for (int i = 0; i < m_terminDSIMap.Count; ++i)
                {
                    if (m_terminDSIMap[i] != null)
                    {
                        numMapUsed++;
                    }
                }

                NumDrqRoutedTermin = numMapUsed;
            }
            return true;
        }
        #endregion DmaConnectionDef

        #region M0S8 Parameters & Files
        #region Files
        /// <summary>
        /// Data-file keys read only in the M0S8/MxS40 branch of InitializeParameters.
        /// </summary>
        private const string FILE_TRIGGER_CONN = "triggerConnectionDef";
        private const string FILE_CLOCK_CONN = "clkConnectionDef";
        private const string FILE_HSIOM_CONN = "hsiomConnectionDef";
        private const string FILE_ANALOG_PLACEMENT = "analogPlacement";
        private const string FILE_ANALOG_RRG = "analogRrg";
        private const string FILE_REGISTER_ALIAS = "regAliasFile";
        private const string FILE_SIGNAL_NAME_MAP = "signalMap";
        private const string FILE_CMSIS_DEBUG_DESCRIPTION = "cmsisDebugDescription";
        
        public string TriggerConnectionDefFile { get; private set; }
        public string ClkConnectionDefFile { get; private set; }
        public string HsiomConnectionDefFile { get; private set; }
        public string AnalogPlacementFile { get; private set; }
        public string AnalogRRGFile { get; private set; }
        public string RegisterAliasFile { get; private set; }
        public string SignalMapNameFile { get; private set; }
        public string CmsisDebugDescription { get; private set; }
        #endregion Files

        #region Parameters
        /// <summary>
        /// Parameter keys also read only in that branch, except extraSystemEntries, which the
        /// non-FM branch reads.
        /// </summary>
        private const string PARAM_BANDBAP_VOLTAGE = "bandgapVoltage";
        private const string PARAM_OPTIONAL_CLOCKS = "optionalClocks";
        private const string PARAM_GLOBAL_SIGNALS = "globalSignals";
        private const string PARAM_EXTRA_SYSTEM_ENTRIES = "extraSystemEntries";
        private const string PARAM_DSAB_CURRENT_SEL = "dsabCurrentSel";
        public CyOptionalClocks OptionalClocks { get; private set; }
        public CyGlobalSignals GlobalSignals { get; private set; }
        public CyOptionalEntries OptionalSystemEntries { get; private set; }
        public double BandgapVoltage { get; private set; }
        public uint DsabCurrentSelValue { get; private set; }
        #endregion Parameters

        #region DRQ Parameters
        /// <summary>
        /// IP block parameter names used by Initialize to read DMA channel counts from die 0.
        /// </summary>
        public const string DMAC_CHANNEL_COUNT_PARAM = "DMAC.CH_NR";
        public const string MXS40_DMAC_CHANNEL_COUNT_PARAM = "DW.CH_NR";
        #endregion DRQ Parameters

        /// <summary>
        /// Null unless LoadClockConnectivity read a clock file.
        /// </summary>
        public CyPClkDistribution ClockDistribution { get { return m_pclkDistribution; } }

        private const string FILE_ALT_CLOCK_INFO = "altClockInfo";
        public string AltClockInfoDefFile { get; private set; }
        /// <summary>
        /// Groups in file order; an empty read-only list when no trigger file is defined.
        /// </summary>
        public IList<CyTriggerGroup> TriggerMap { get { return m_triggerMap; } }
        private IList<CyTriggerGroup> m_triggerMap;
        /// <summary>
        /// Maps a pad number to (name, signal) pairs. The field initializer keeps lookups working
        /// when no HSIOM file is loaded.
        /// </summary>
        private Dictionary<int, List<Tuple<string, string>>> m_hsiom = new Dictionary<int, List<Tuple<string, string>>>();
        /// <summary>
        /// Returns the name of the first entry on the pad whose signal text equals
        /// signal.ToString(). A single-wire signal also matches any entry whose signal starts with
        /// the signal text plus '['. An unknown pad or signal gives an error result naming the
        /// signal.
        /// </summary>
        public CyRsltOrErr<string> TryGetFfbHsiomInfo(CyPad pad, CyFixedFunction signal)
        {
            string sSignal = signal.ToString();
            List<Tuple<string, string>> signalList;
            if (m_hsiom.TryGetValue(pad.Number, out signalList))
            {
                foreach(var tuple in signalList)
                {
                    if (tuple.Item2 == sSignal)
                    {
                        return new CyRsltOrErr<string>(tuple.Item1);
                    }
                    else if(signal.IsSingleWire && tuple.Item2.StartsWith(signal + "[")) // for SingleWire case
                    {
                        return new CyRsltOrErr<string>(tuple.Item1);
                    }
                }
            }
            return new CyRsltOrErr<string>(new CyErr("Unable to find signal: " + sSignal));
        }

        /// <summary>
        /// Never returns null: an unknown pad gives a new empty list.
        /// </summary>
        public IEnumerable<Tuple<string, string>> GetHsiomForPad(int pad)
        {
            List<Tuple<string, string>> signalList;
            m_hsiom.TryGetValue(pad, out signalList);
            return signalList ?? new List<Tuple<string, string>>();
        }
        private CyPClkDistribution m_pclkDistribution;
        /// <summary>
        /// Without a clock file this returns true, leaving ClockDistribution null and the 8/4 clock
        /// defaults in place.
        /// </summary>
        private bool LoadClockConnectivity()
        {
            if (string.IsNullOrEmpty(ClkConnectionDefFile)) { return true; }

            using (Stream stream = OpenCyDataFileStream(ClkConnectionDefFile))
            {
                m_pclkDistribution = new CyPClkDistribution();
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                XmlNode node = doc.SelectSingleNode("/ClockLayout");

                // DDFT values are added only when both ddft1 and ddft2 are present and non-empty.
                XmlAttribute attribute = node.Attributes["ddft1"];
                XmlAttribute attributeDdft2 = node.Attributes["ddft2"];
                if (attribute != null && attributeDdft2 != null)
                {
                    if (!string.IsNullOrEmpty(attribute.Value) && !string.IsNullOrEmpty(attributeDdft2.Value))
                    {
                        m_pclkDistribution.AddDdft(new int[] { Convert.ToInt32(attribute.Value), Convert.ToInt32(attributeDdft2.Value) });
                    }
                }

                // Each Clock's mux value is its position among the Clock elements, so the first is
                // 0 and the third 2.
                int muxValue = 0;

                foreach (XmlNode clock in node.SelectNodes("Clock"))
                {
                    CyPClkDistribution.ClockType clockType;
                    // A Type that does not parse leaves clockType at the enum's default value, so
                    // the clock is still added.
                    Enum.TryParse(clock.Attributes["Type"].Value, out clockType);

                    string regName = clock.Attributes["Register"].Value;
                    string block = clock.Attributes["Block"].Value;
                    byte index = Convert.ToByte(clock.Attributes["Index"].Value);
                    string signal = clock.Attributes["Signal"].Value;

                    m_pclkDistribution.AddClock(clockType, new CyPClkLocation(regName, block, index, signal), muxValue);
                    ++muxValue;
                }

                foreach (XmlNode divider in node.SelectNodes("Divider"))
                {
                    CyPClkDistribution.DividerIPType dividerType;
                    // Same rule for dividers: an unparsed Type falls back to the enum default
                    // rather than failing.
                    Enum.TryParse(divider.Attributes["Type"].Value, out dividerType);

                    string regName = divider.Attributes["Register"].Value;
                    uint index = Convert.ToUInt32(divider.Attributes["Index"].Value);
                    byte intSize = Convert.ToByte(divider.Attributes["IntSize"].Value);
                    byte fracSize = Convert.ToByte(divider.Attributes["FractSize"].Value);

                    m_pclkDistribution.AddDivider(dividerType, index, regName, intSize, fracSize);
                }

                // Each Root's Connection texts are parsed into fixed functions and added as one
                // clock root.
                foreach (XmlNode clockSrcRoot in node.SelectNodes("Root"))
                {
                    List<CyFixedFunction> driverSources = new List<CyFixedFunction>();
                    foreach (XmlNode driverSrc in clockSrcRoot.SelectNodes("Connection"))
                    {
                        CyFixedFunction src = CyFixedFunction.Parse(driverSrc.InnerText);
                        driverSources.Add(src);
                    }

                    m_pclkDistribution.AddClockRoot(driverSources);
                }

                // Replaces the 8/4 defaults from Initialize with the counts the distribution holds
                // after all clocks are added.
                NumDigitalClocks = m_pclkDistribution.UDBClockCount;
                NumAnalogClocks = m_pclkDistribution.UABClockCount;
            }

            return true;
        }
        private const string PARAM_CLOCK_RANGE = "clockRange";
        private const string PARAM_MAIN_PLL_INOUT_RANGE = "mainPllInOutRange";

        /// <summary>
        /// Return the raw parameter strings; nothing here parses them.
        /// </summary>
        internal string GetDataClockRange()
        {
            return GetParameter(PARAM_CLOCK_RANGE);
        }

        internal string GetDataPllInOutRange()
        {
            return GetParameter(PARAM_MAIN_PLL_INOUT_RANGE);
        }

        /// <summary>
        /// Builds one CyTriggerGroup for each TriggerGroup element, sized from its Inputs and
        /// Outputs attributes.
        /// </summary>
        private bool LoadTriggerConnectivity()
        {
            if (string.IsNullOrEmpty(TriggerConnectionDefFile))
            {
                m_triggerMap = new ReadOnlyCollection<CyTriggerGroup>(new CyTriggerGroup[0]);
                return true;
            }

            using (Stream stream = OpenCyDataFileStream(TriggerConnectionDefFile))
            {
                m_triggerMap = new List<CyTriggerGroup>();
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                XmlNode triggerNode = doc.SelectSingleNode("/TriggerLayout");
                foreach (XmlNode groupNode in triggerNode.SelectNodes("TriggerGroup"))
                {
                    int numIn = int.Parse(groupNode.Attributes["Inputs"].Value);
                    int numOut = int.Parse(groupNode.Attributes["Outputs"].Value);
                    CyTriggerGroup group = new CyTriggerGroup(numIn, numOut);
                    int idx = 0;
                    // Input elements fill group.Inputs in document order, each with its fixed
                    // function and trigger type.
                    foreach (XmlNode inputs in groupNode.SelectNodes("Inputs/Input"))
                    {
                        CyFixedFunction ff = ParseFixedFunction(inputs);
                        CyTriggerGroup.TriggerType tType = GetTriggerType(inputs);
                        group.Inputs[idx++] = Tuple.Create(ff, tType);
                    }

                    idx = 0;
                    // idx moves on once per Output element, so an Output with no Target elements
                    // still takes its slot. Every Target under it is added to that output's list.
                    foreach (XmlNode output in groupNode.SelectNodes("Outputs/Output"))
                    {
                        foreach (XmlNode possTarget in output.SelectNodes("Target"))
                        {
                            CyFixedFunction ff = ParseFixedFunction(possTarget);
                            CyTriggerGroup.TriggerType tType = GetTriggerType(possTarget);
                            group.Outputs[idx].Add(Tuple.Create(ff, tType));
                        }
                        idx++;
                    }

                    m_triggerMap.Add(group);
                }
                m_triggerMap = new ReadOnlyCollection<CyTriggerGroup>(m_triggerMap);
            }
            return true;
        }

        /// <summary>
        /// A missing TriggerType means BOTH. Names match ignoring case, and an unknown name makes
        /// Enum.Parse throw.
        /// </summary>
        private static CyTriggerGroup.TriggerType GetTriggerType(XmlNode node)
        {
            XmlAttribute attr = node.Attributes["TriggerType"];
            if (attr == null) { return CyTriggerGroup.TriggerType.BOTH; }
            return (CyTriggerGroup.TriggerType)Enum.Parse(typeof(CyTriggerGroup.TriggerType), attr.Value, true);
        }

        /// <summary>
        /// Replaces m_hsiom with the pads from the file. Without a file the existing empty
        /// dictionary is kept.
        /// </summary>
        private bool LoadHsiomConnectivity()
        {
            if (string.IsNullOrEmpty(HsiomConnectionDefFile)) { return true; }

            using (Stream stream = OpenCyDataFileStream(HsiomConnectionDefFile))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                m_hsiom = new Dictionary<int, List<Tuple<string, string>>>();
                foreach(XmlNode padNode in doc.SelectNodes("/HSIOM/PinPad"))
                {
                    // Pad numbers go through Convert.ToByte, so they must lie in 0 to 255, and a
                    // repeated pad number throws on Add.
                    int padNum = Convert.ToByte(padNode.Attributes["number"].Value);
                    m_hsiom.Add(padNum, new List<Tuple<string, string>>());
                    foreach(XmlNode node in padNode.ChildNodes)
                    {
                        // Stored as (name, signal), which is why TryGetFfbHsiomInfo matches on
                        // Item2 and returns Item1.
                        string blah = node.Attributes["name"].Value;
                        string blah2 = node.Attributes["signal"].Value;
                        m_hsiom[padNum].Add(Tuple.Create(blah, blah2));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Maps a creator name to (SasBlock, SasBlockIndex, SasSignal, SasWire), the tuple form
        /// FlattenSasSignalName accepts.
        /// </summary>
        public Dictionary<string, Tuple<string, int, string, int>> SignalNameMap { get; private set; }
        
        /// <summary>
        /// Always leaves SignalNameMap non-null: empty when no file is defined.
        /// </summary>
        private bool LoadSignalNameMap()
        {
            if (string.IsNullOrEmpty(SignalMapNameFile))
            {
                SignalNameMap = new Dictionary<string, Tuple<string, int, string, int>>();
                return true;
            }

            using (Stream stream = OpenCyDataFileStream(SignalMapNameFile))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                SignalNameMap = new Dictionary<string, Tuple<string, int, string, int>>();

                foreach (var elem in doc.SelectNodes("/SignalMap/Name").OfType<XmlElement>())
                {
                    string creator = elem.GetAttribute("creatorName");
                    string blockName = elem.SelectSingleNode("SasBlock").InnerText;
                    int blockIndex = int.Parse(elem.SelectSingleNode("SasBlockIndex").InnerText);
                    string signal = elem.SelectSingleNode("SasSignal").InnerText;
                    int wireNum = int.Parse(elem.SelectSingleNode("SasWire").InnerText);
                    // The indexer overwrites, so when two entries share a creator name the later
                    // one wins.
                    SignalNameMap[creator] = new Tuple<string, int, string, int>(blockName, blockIndex, signal, wireNum);
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the mpn_defaults.cydata file from the plugin's device data folder, not a
        /// per-device path. It keeps only the settings of device elements whose name equals the
        /// part number exactly.
        /// </summary>
        private bool LoadMpnDefaults(ICyDcDevice device)
        {
            string filename = Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(), "mpn_defaults.cydata");
            m_mpnDefaults = new Dictionary<string, string>();

            using (Stream stream = OpenCyDataFileStream(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);

                foreach (XmlElement deviceNode in doc.SelectNodes("/mpn_defaults/device").OfType<XmlElement>())
                {
                    if (device.PartNumber == deviceNode.Attributes["name"].Value)
                    {
                        foreach (XmlElement setting in deviceNode.SelectNodes("setting").OfType<XmlElement>())
                        {
                            string param = setting.Attributes["param"].Value;
                            string value = setting.Attributes["value"].Value;
                            // Add throws on a repeated param within the matching device entries.
                            m_mpnDefaults.Add(param, value);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Block, Inst, Signal and Wire are required; a missing attribute or non-integer Inst or
        /// Wire throws.
        /// </summary>
        private static CyFixedFunction ParseFixedFunction(XmlNode node)
        {
            string blockName = node.Attributes["Block"].Value;
            int instNum = int.Parse(node.Attributes["Inst"].Value);
            string sig = node.Attributes["Signal"].Value;
            int wire = int.Parse(node.Attributes["Wire"].Value);
            return new CyFixedFunction(blockName, instNum, sig, wire);
        }

        #endregion M0S8 Parameters & Files

        // --------------------------------------------------
        // Datasheet & Primitive Info
        // ------------------------------
        private bool LoadDataSheetInfo(ICyDcDevice device)
        {
            // Parsing is left entirely to CyDcDataSheetInfo.Parse; this step itself always reports
            // success.
            m_datasheetContents = CyDcDataSheetInfo.Parse(DataSheetInfoFile, device);

            return true;
        }

		// --------------------------------------------------
		// Primitives
		// ------------------------------
		private bool LoadPrimitives()
		{
			// Without a primitives file the empty dictionaries from the field initializers stay in
			// place and the result is true.
			bool result = true;
			if (!string.IsNullOrEmpty(PrimitivesFile))
			{
				using (Stream stream = OpenCyDataFileStream(PrimitivesFile))
				{
				    // Replaces m_primitives and m_blockDefinitions with the dictionaries built
				    // from the stream.
				    result = LoadPrimitives(stream, out m_primitives, out m_blockDefinitions);
				}
			}
			return result;
		}

        /// <summary>
        /// Builds one definition for each Version of each Primitive. primitives is keyed by
        /// component name, and blockDefs keeps only the highest version per base name. Each
        /// Primitive needs at least one Version element, since its newest definition is
        /// dereferenced after the loop.
        /// </summary>
        public static bool LoadPrimitives(Stream stream, out Dictionary<string, CyPrimitiveBlockDef> primitives,
                                          out Dictionary<string, CyPrimitiveBlockDef> blockDefs)
        {
            primitives = new Dictionary<string, CyPrimitiveBlockDef>();
            blockDefs = new Dictionary<string, CyPrimitiveBlockDef>();
            var doc = new XmlDocument();
            doc.Load(stream);
            foreach (XmlNode primitiveNode in doc.SelectNodes("/Primitives/Primitive"))
            {
                string blockName = primitiveNode.Attributes["blockName"].Value;
                string category = primitiveNode.Attributes["category"].Value;
                // Optional attributes: pdscGroup, apiPrefix and pdlEnable default to an empty
                // string and ffbType to null.
                XmlAttribute categoryVarAttr = primitiveNode.Attributes["pdscGroup"];
                string pdscGroup = categoryVarAttr != null ? categoryVarAttr.Value : string.Empty;
                string displayName = primitiveNode.Attributes["displayName"].Value;
                XmlAttribute blockPrefixAttr = primitiveNode.Attributes["apiPrefix"];
                string prefix = blockPrefixAttr != null ? blockPrefixAttr.Value : string.Empty;
                XmlAttribute ffbType = primitiveNode.Attributes["ffbType"];
                string ffbBlockName = ffbType != null ? ffbType.Value : null;
                XmlAttribute pdlEnable = primitiveNode.Attributes["pdlEnable"];
                string pdlEnableName = pdlEnable != null ? pdlEnable.Value : string.Empty;
                XmlAttribute hasReq = primitiveNode.Attributes["hasRequiredTerminal"];
                // hasRequiredTerminal, generateMapper and generateCompDef default to true when
                // absent, unlike the terminal flags below.
                bool hasRequiredTerminal = hasReq != null ? bool.Parse(hasReq.Value) : true;
                XmlAttribute mapper = primitiveNode.Attributes["generateMapper"];
                bool generateMapper = mapper != null ? bool.Parse(mapper.Value) : true;
                XmlAttribute compDef = primitiveNode.Attributes["generateCompDef"];
                bool generateCompDef = compDef != null ? bool.Parse(compDef.Value) : true;

                var pdlAddressNames = new List<Tuple<string, string>>();
                // PDL address names are shared by every version of the primitive.
                foreach (XmlNode pdlAddressNameNode in primitiveNode.SelectNodes("PdlAddressName"))
                {
                    var pdlAddressName = new Tuple<string, string>(pdlAddressNameNode.Attributes["name"].Value,
                                                                   pdlAddressNameNode.Attributes["address"].Value);
                    pdlAddressNames.Add(pdlAddressName);
                }

                CyPrimitiveBlockDef latestDef = null;
                foreach (XmlNode versionNode in primitiveNode.SelectNodes("Version"))
                {
                    int major = int.Parse(versionNode.Attributes["major"].Value);
                    int minor = int.Parse(versionNode.Attributes["minor"].Value);
                    var ports = new List<CyPrimitiveTerminalDef>();
                    var parameters = new List<Tuple<string, string, string>>();
                    var widths = new Dictionary<string, string>();
                    foreach (XmlNode childNode in versionNode.ChildNodes)
                    {
                        // Child elements other than Terminal and Param are ignored.
                        if (string.Equals(childNode.Name, "Terminal"))
                        {
                            string terminalName = childNode.Attributes["name"].Value;
                            // GetAttribute returns an empty string rather than null when pdlName
                            // is missing; clockFlags is read the same way.
                            string pdlName = ((XmlElement)childNode).GetAttribute("pdlName");
                            string portType = childNode.Attributes["type"].Value;
                            // The type "Annotation" maps to EITHER. Other types and directions are
                            // parsed as enum names ignoring case, and an unknown name throws.
                            CySignalType type = (portType == "Annotation") ? CySignalType.EITHER : (CySignalType)Enum.Parse(typeof(CySignalType), portType, true);
                            CyDirection direction =
                                (CyDirection)Enum.Parse(typeof(CyDirection), childNode.Attributes["direction"].Value, true);
                            uint width = uint.Parse(childNode.Attributes["width"].Value);
                            bool isPermutable = false;
                            var permutableAttr = childNode.Attributes["permutable"];
                            // permutable, performAltIdMatch, mustConnect, alwaysGenerateInst and
                            // neverPad default to false when absent.
                            if (permutableAttr != null)
                            {
                                isPermutable = Boolean.Parse(permutableAttr.Value);
                            }
                            bool shouldPerformAltMatch = false;
                            var performAltIdMatch = childNode.Attributes["performAltIdMatch"];
                            if (performAltIdMatch != null)
                            {
                                shouldPerformAltMatch = bool.Parse(performAltIdMatch.Value);
                            }

                            var mustConnect = childNode.Attributes["mustConnect"];
                            bool isRequired = mustConnect != null ? bool.Parse(mustConnect.Value) : false;

                            var widthName = childNode.Attributes["widthName"];
                            // Only terminals with a widthName are recorded, keyed by terminal
                            // name, so a repeated terminal name with widthName throws.
                            if (null != widthName) { widths.Add(terminalName, widthName.Value); }

                            var padding = childNode.Attributes["minPaddingWidth"];
                            // -1 marks a terminal with no minimum padding width.
                            int minPaddingWidth = (padding != null) ? int.Parse(padding.Value) : -1;

                            var genInst = childNode.Attributes["alwaysGenerateInst"];
                            bool alwaysGenerateInst = (genInst != null) ? Boolean.Parse(genInst.Value) : false;

                            var neverPadNode = childNode.Attributes["neverPad"];
                            bool neverPad = (neverPadNode != null) ? bool.Parse(neverPadNode.Value) : false;

                            string isClockString = ((XmlElement)childNode).GetAttribute("clockFlags");

                            ports.Add(new CyPrimitiveTerminalDef(terminalName, pdlName, direction, type, width, minPaddingWidth, isPermutable, shouldPerformAltMatch, alwaysGenerateInst, neverPad, isRequired, isClockString));
                        }

                        if (string.Equals(childNode.Name, "Param"))
                        {
                            string paramName = childNode.Attributes["name"].Value;
                            string paramType = childNode.Attributes["type"].Value;
                            // name, type and default are all required on a Param.
                            string defaultParamValue = childNode.Attributes["default"].Value;
                            parameters.Add(Tuple.Create(paramName, paramType, defaultParamValue));
                        }
                    }
                    var name = new CyCompName(blockName, major, minor);
                    var blockDef = new CyPrimitiveBlockDef(name, category, pdscGroup, displayName, pdlAddressNames,
                                                       pdlEnableName, prefix, ports, ffbBlockName, parameters, widths,
                                                       generateMapper, generateCompDef, hasRequiredTerminal);
                    // Add throws when two definitions share a component name.
                    primitives.Add(blockDef.Name.ComponentName, blockDef);
                    // Keeps the definition whose Version compares greatest; on a tie the earlier
                    // one stays.
                    if (latestDef == null || blockDef.Name.Version.CompareTo(latestDef.Name.Version) > 0)
                    {
                        latestDef = blockDef;
                    }
                }
                // Each block base name appears once, so a repeated blockName across Primitive
                // elements throws here.
                blockDefs.Add(latestDef.Name.BaseName, latestDef);
            }
            return true;
        }

        // --------------------------------------------------
        // Flash Security
        // ------------------------------
        private void ParseFlashSecurity()
        {
            // Parses "level:value" pairs separated by ';' into m_flashProtection. Enum.TryParse
            // also accepts numeric text, and a name that does not parse is skipped. Each entry
            // needs a value after ':', since protSettings[1] is read for every parsed level.
            string[] flatStrings = m_flashProtectionLevels.Split(new[]{';'}, StringSplitOptions.RemoveEmptyEntries);

            foreach (string flatString in flatStrings)
            {
                string[] protSettings = flatString.Split(new[]{':'}, StringSplitOptions.RemoveEmptyEntries);

                CyFlashProtectionLevel protMode;
                if (Enum.TryParse(protSettings[0], out protMode))
                {
                    // Add throws when the same level appears twice, and again if this method runs
                    // a second time on the same object.
                    m_flashProtection.Add(protMode, protSettings[1]);
                }
            }
        }

        /// <summary>
        /// Hidden from editor completion; returns the path GetPdscDefaults loads, for test use.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Test_GetPdscDefaultsFile()
        {
            return PdscDefaultsFile;
        }

        /// <summary>
        /// These helpers resolve their data-file keys with GetDataFile on each call; the results
        /// are not cached in properties.
        /// </summary>
        internal string GetFilePrimitives()
        {
            return GetDataFile(FILE_PRIMITIVES);
        }

        private const string FILE_DEVICE_DEFINES = "deviceDefines";

        internal string GetFileDeviceDefines()
        {
            return GetDataFile(FILE_DEVICE_DEFINES);
        }
        /// <summary>
        /// Key of the file in DataFiles[NO_UDB] that Initialize puts into UdbOptions[0] for devices
        /// with a hidden UDB array.
        /// </summary>
        private const string FILE_NO_UDB_LAYOUT = "noUdblayout";
        
        private const string FILE_RESOURCES = "resources";

        internal string GetFileResources()
        {
            return GetDataFile(FILE_RESOURCES);
        }
        internal string GetFileDrqIrqTriggers()
        {
            return GetDataFile(FILE_DRQ_IRQ_TRIGGERS);
        }
        private const string FILE_DRQ_IRQ_TRIGGERS = "drqIrqTrigger";

        #region External Files

	    internal string GetFileMFT()
        {
            return GetDataFile(FILE_MFT);
        }
        private const string FILE_MFT = "mft";

        internal string GetFileDefaultPdlUser()
        {
            return GetDataFile(FILE_DEFAULT_PDL_USER);
        }

        private const string FILE_DEFAULT_PDL_USER = "defaultPdlUser";
        #endregion External Files

        #region Methods

        // --------------------------------------------------
        // External Files
        // ------------------------------
        public static Stream OpenCyDataFileStream(string canonicalFile)
        {
            // Returns null for an empty name, a missing file, a read error or an exception. Read
            // errors and exceptions are first reported with ddb.DataFileParseError, but an empty
            // name or missing file is not reported.
            if (canonicalFile.Length == 0 || !File.Exists(canonicalFile)) { return null; }

            try
            {
                CyErr err;
                Stream stream = CyDataFile.ReadFile(canonicalFile, out err);
                if (err.IsNotOk)
                {
                    ddb.DataFileParseError(CyApp.Current.MessageManager, err.Message);
                    return null;
                }

                return stream;
            }
            catch (Exception e)
            {
                ddb.DataFileParseError(CyApp.Current.MessageManager, e.Message);
                return null;
            }
        }

        /**
         * @brief Get the pdsc defaults from the device part pack located at the given path
         * 
         * @param[in] pdlManifestPath The absolute path to the pdl manifest file that we are reading
         */
        public CyRsltOrErr<CyPdscDefaults> GetPdscDefaults(string pdlManifestPath)
        {
            // The device's own defaults are loaded once and cached. A failure there is returned at
            // once, even when a manifest path is given.
            var pdscDefaults = m_pdscDefaults.Value;
            if (pdscDefaults.IsNotOk)
            {
                return pdscDefaults;
            }
            var retVal = pdscDefaults;
            // A manifest path is loaded again on every call. Its defaults are merged with the
            // device defaults through Merge, and any load error is returned in place of the device
            // defaults.
            if (!string.IsNullOrEmpty(pdlManifestPath))
            {
                var loaded = CyPdscDefaults.Load(pdlManifestPath, false);
                if (loaded.IsNotOk)
                {
                    return loaded;
                }
                retVal = loaded.Value.Merge(pdscDefaults.Value);
            }
            return retVal;
        }

        /**
         * @brief Returns true if [row, col] is the single UDB instance for udbArrayInfo != hidden && udbRows == 0 udbCols == 0 && hidden_use != none
         */
        public bool IsSoftwareWoundedUdbAllowedForHiddenUse(int row, int col)
        {
            // True only for (0,0) on a device whose chop has rows and columns but whose wound
            // rectangle has zero rows and zero columns. For example, chop 1×1 with wound 0×0
            // accepts (0,0) and rejects (0,1).
            return row == 0 && col == 0
                && UDBRowsInChop > 0 && UDBColumnsInChop > 0
                && UDBRowsInWound == 0 && UDBColumnsInWound == 0;
        }
        
        #endregion Methods
    }
}
