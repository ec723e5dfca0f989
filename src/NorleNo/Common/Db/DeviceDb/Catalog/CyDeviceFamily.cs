using System;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    #region CyDeviceCategoryResource enums

    /// <summary>
    /// Values are implicit and follow declaration order; PVT_COMPLEX_ADC is 0.
    /// </summary>
    public enum CyDevCatRsc
    {
        /// <summary>
        /// The entries marked EditorBrowsable Never are hidden from IntelliSense but remain
        /// ordinary public values.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        PVT_COMPLEX_ADC,
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        PARTNUMBER,
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        PARTAVAILABILITY,
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        DEVICESERIES,
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        DEVICEDIE,
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        CORES_REMOVED,
        /// <summary>
        /// The value of each entry depends on its position, so inserting or reordering entries
        /// shifts every later value.
        /// </summary>
        POWER_MODES,
        ADCCHANNEL_COUNT,
        ANALOGBLOCKS_COUNT,
        ANALOGBLOCKS_REMOVED,
        AUTOMOTIVE_QUALIFIED,
        BLUETOOTH,
        BOOSTCONVERTER_VOLTS,
        BT_COUNT,
        CAN20B_COUNT,
        CAN20B_REMOVED,
        CAPSENSE,
        CAPSENSEADC,
        COMP_COUNT,
        COMP_REMOVED,
        CRYPTO,
        DAC8_COUNT,
        DAC8_REMOVED,
        DAC12_COUNT,
        DAC12_REMOVED,
        SAMPLEHOLD_COUNT,
        SAMPLEHOLD_REMOVED,
        DFB_COUNT,
        DIRDRIVELCD,
        DMACHANNELS_COUNT,
        DSTCCHANNELS_COUNT,
        DSM12_COUNT,
        DSM20_COUNT,
        EEPROM_KB,
        ETM,
        FLASH_KB,
        INDSENSE,
        INDSENSE_SENSORS,
        IO_COUNT,
        I2C_COUNT,
        I2S,
        IRQCHANNEL_COUNT,
        JTAGID,
        LPCOMP_COUNT,
        LPCOMP_REMOVED,
        MFT_COUNT,
        MFS_COUNT,
        MODULE,
        OPAMP_COUNT,
        OPAMP_REMOVED,
        PACKAGE,
        PDL_ID,
        PLL_COUNT,
        PRECONFIGURED_BLOCKS,
        SAR12_COUNT,
        SAR12_REMOVED,
        SAR12SAMPLE_KSPS,
        SCB_COUNT,
        SCB_REMOVED,
        SILICON_REVISION,
        SMIF,
        SILICONID,
        SPEED_MHZ,
        SRAM_KB,
        STATUS,
        TEMPMIN_CELSIUS,
        TEMPMAX_CELSIUS,
        TIMERCOUNTERPWM_COUNT,
        TIMERCOUNTERPWM_REMOVED,
        TRACEBUFF_KB,
        UAB_COUNT,
        UDB_COUNT,
        USB_TYPE,
        USBIO_ENABLED,
        USBPD,
        VDDAMIN_VOLTS,
        VDDAMAX_VOLTS,
        VDDDMIN_VOLTS,
        VDDDMAX_VOLTS,
        VDDMIN_VOLTS,
        VDDMAX_VOLTS,
        REQUIRED_KITS,
        PVT_ANALOG_IN_VOLT_RANGE,
        PVT_DIGITAL_IN_VOLT_RANGE,
        NEXT_BEST_ALT_PART,
        DATASHEET,
        EDITING_SUPPORT,
        TMG,
        PROJECT_TEMPLATE,
        CPU,
        PDM_REMOVED,
        PDM_COUNT,
        I2S_REMOVED,
        /// <summary>
        /// New resources go above ZZZ_INVALID so it stays last and its value equals the number of
        /// real resources.
        /// </summary>
        I2S_COUNT,
        // Features the device selector, the datasheet and the memory map ask about.
        GESTURE,
        LIN,
        EMIF,
        ETHERNET,
        WATCHDOG,
        XRES,
        IMO,
        DECIMATORS,
        LPF,
        IVREF,
        FLEXIBLEIO,
        SMARTIO,
        SFLASH_KB,
        VIRTUAL_MEMORY_SIZE,
        CACHE_RESOURCE,
        FLASH_BOOTLOADER,

        //NOTE: if you add a resource here, you must also update the XML that defines it
        ZZZ_INVALID
    };


    /// <summary>
    /// Declaration order fixes the values, with BOOLEAN = 0.
    /// </summary>
    public enum CyDevCatRscValueType
    {
        BOOLEAN,
        UINT,
        INTEGER,
        DOUBLE,
        STRING
    };

    /// <summary>
    /// SIMPLE is 0 and ADC is 1.
    /// </summary>
    public enum CyDevCatRscType
    {
        SIMPLE,
        ADC
    }

    /// <summary>
    /// Declaration order fixes the values, with PLAIN = 0.
    /// </summary>
    public enum CyDcRscDisplayUnit
    {
        PLAIN,
        BYTES,
        CELSIUS,
        KB,
        MHZ,
        VOLTS,
    }

    #endregion // CyDeviceCatalogResource


    #region DeviceCatalog enums

    #region CyFlashProtectionLevel

    /// <summary>
    /// Flash protection enum
    /// </summary>
    public enum CyFlashProtectionLevel
    {
        /// <summary>
        /// The enum values 0..3 do not equal the two-bit patterns in the trailing comments; for
        /// example ReadProtected is 1 but its pattern is 2'b11. Any conversion to the bit field
        /// needs an explicit mapping, not a cast.
        /// </summary>
        Unprotected = 0,               // 2'b00
        ReadProtected = 1,             // 2'b11
        DisableExternalWrite = 2,      // 2'b01
        DisableInternalWrite = 3       // 2'b10
    };

    #endregion // CyFlashProtectionLevel


    #region CyDcDeviceStatus

    /// <summary>
    /// ACTIVE is 0, so a default-initialised value means active.
    /// </summary>
    public enum CyDcDeviceStatus
    {
        ACTIVE,
        OBSOLETE,
        DELETED,
    };

    #endregion // CyDcDeviceStatus


    #region CyDcPowerMode

    /// <summary>
    /// ANY is 0 and is the default.
    /// </summary>
    public enum CyDcPowerMode
    {
        ANY,
        LP, // Low Power
        ULP // Ultra Low Power
    };

    #endregion // CyDcPowerMode

    #region CyDcDataSheetRscs

    /// <summary>
    /// Internal, so it is visible only inside this assembly.
    /// </summary>
    internal enum CyDcDataSheetRscs
    {
        URL_TRM,
        URL_TRM_REGISTERS,
        GENERAL_INFO
    };

    #endregion // CyDcDataSheetRscs

    /// <summary>
    /// Globally declared signals
    /// </summary>
    [FlagsAttribute]
    public enum CyGlobalSignals : int //uint
    {
        /// <summary>
        /// NONE is zero; a test like (value &amp; NONE) != 0 is never true, so test for none with
        /// == NONE.
        /// </summary>
        NONE = 0x00000000,
        SPCIF = 0x00000001,
        PWR = 0x00000002,
        WDT = 0x00000004,
        LPCOMP = 0x00000008,
        CTB = 0x00000010,
        CTBm = 0x00000020,
        GANGED_PICU = 0x00000040,
        DMA = 0x00000080,
        UAB = 0x00000100,
        WCO_WDT = 0x00000200,
        RTC = 0x00000400,
        IO_VDD = 0x00000800,
        CTI = 0x00001000,
        BACKUP = 0x00002000,
        INDIVIDUAL_PICU = 0x00004000,
        CTDAC = 0x00008000,
        FAULT = 0x00010000,
        EXCO = 0x00020000,
        // implicit dependency of CTBm (css-677)
        CTBm_PASS1 = 0x00040000,
    };

    /// <summary>
    /// NoTarget is 0 and is the default.
    /// </summary>
    public enum CyDcProcessorType
    {
        NoTarget,
        DP8051,
        CortexM0,
        CortexM0p,
        CortexM3,
        CortexM4,
        CortexM7,
        // Other processor kinds: the 8-bit M8C core, any ARM core (generic), the ARM7 core, a
        // DSP, and a hardware accelerator that runs no code of its own.
        M8C,
        Arm,
        Arm7,
        Dsp,
        HardwareAccelerator,
    };

    #endregion // DeviceCatalog enums

    #region Silicon Revisions
    /// <summary>
    /// OLDER, EQUIVALENT and NEWER are separate bits, so a query can ask for more than one relation
    /// at once, such as OLDER | EQUIVALENT.
    /// </summary>
    [Flags]
    public enum CyDcSiRevRelatives
    {
        NONE = 0x00,
        OLDER = 0x01,
        EQUIVALENT = 0x02,
        NEWER = 0x04,
    }

    [CyTypeMapper]
    [Guid("173382E2-38C3-45f3-90D4-E46D9CEB4A48")]
    /// <summary>
    /// Name of silicon revision
    /// 
    /// Note: since the value of these GUID-typed enums is never used (see CyInternalTypeMapper.GetGuid) the following
    /// must be able to be handled either as int or uint. But since Parser does not consistently carry the int/uint sign bit
    /// through parsing, happens to be that it does on 255 (DEFAULT), I happen to store DEFAULT as 255.
    /// </summary>
    public enum CyDcSiliconRev
    {
        /// <summary>
        /// UNASSIGNED is 0 and is the default.
        /// </summary>
        UNASSIGNED = 0x0,
        ES = 0x01,
        ES0 = 0x02,
        ES1 = 0x03,
        ES2 = 0x04,
        ES3 = 0x05,
        PRODUCTION = 0x06,
        PRODUCTION_256K = 0x07,
        PRODUCTION_256DMA = 0x08,
        NO_UDB = 0x09,
        CCG2_NO_USBPD = 0x0A,
        // The revisions the debugger tells apart: the virtual silicon, the first revision and the
        // three prototypes.
        VirtualA = 0x0B,
        RevA = 0x0C,
        Prototype1 = 0x0D,
        Prototype2 = 0x0E,
        Prototype3 = 0x0F,

        /// <summary>
        /// DEFAULT is 255, which stays the same whether the value is read as int or uint, as the
        /// summary above requires.
        /// </summary>
        DEFAULT = 255
    }


    #endregion Silicon Revisions

    #region CyPackgeType, CyPinLocation
    /// <summary>
    /// Describes the different package types in Galdenia devices
    /// </summary>
    public enum CyPackageType
    {
        /// <summary>
        /// Values are explicit, with Grid = 4.
        /// </summary>
        Perimeter4SideOuter = 0x00,
        Perimeter4SideInner = 0x01,
        Perimeter2SideOuter = 0x02,
        Perimeter2SideInner = 0x03,
        Grid = 0x04,
        // Packages the pin editor draws in their own way.
        SOIC = 0x05,
        FLIP_CHIP = 0x06,
        GENERIC_GROUP = 0x07,
        P_86FBGA = 0x08,
        P_469FBGA = 0x09
    }

    /// <summary>
    /// Describes respective placement of pins from center component on all the sides based on side placement.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
    public enum CyPinLocation
    {
        /// <summary>
        /// Each side holds a single bit even though the enum is not marked Flags, so combined sides
        /// can still be built with bitwise OR.
        /// </summary>
        NONE = 0x00,
        NORTH = 0x01,
        EAST = 0x02,
        SOUTH = 0x04,
        WEST = 0x08
    };

    #region CyPadType

    /// <summary>
    /// Pad Type enum
    /// </summary>
    public enum CyPadType
    {
        /// <summary>
        /// Values run without gaps from 0 to 0x0d.
        /// </summary>
        PWR = 0x00,
        GND = 0x01,
        GPIO = 0x02,
        GPIO_HV = 0x03,
        GPIO_V1P2 = 0x04,
        GPIO_V1P2_I2C = 0x05,
        HSIO = 0x06,
        OVTIO = 0x07,
        SIO = 0x08,
        USBIO = 0x09,
        SENSEIO = 0x0a,
        DEDICATED = 0x0b,
        GPIO_5V = 0x0c,
        GPIO_5V_SMC = 0x0d,
        AnalogIO = 0x0e
    };

    #endregion // CyPadType

    #endregion

    #region CyWcdCatalogPlacementType

    /// <summary>
    /// Lowercase member names are used as they stand, so converting to or from a string with
    /// Enum.Parse or ToString gives those exact strings.
    /// </summary>
    public enum CyWcdCatalogPlacementType
    {
        symbol,
        macro
    }

    #endregion CyWcdCatalogPlacementType

    #region CyWcdDocument type

    /// <summary>
    /// Lowercase member names are used as they stand, which matters for string conversion.
    /// </summary>
    public enum CyWcdDocumentationType
    {
        datasheet,
        api,
        main,
        image
    }

    #endregion CyWcdDocument type

    /// <summary>
    /// NA is 0; the other speeds follow in ascending order, so numeric comparison orders them.
    /// </summary>
    public enum CyUsbSpeed
    {
        NA = 0x00,
        LS = 0x01,
        FS = 0x02,
        HS = 0x03,
        SS = 0x04
    };

    #region AutoDeviceSelector enums

    /// <summary>
    /// The fit of a design on a device. NONE: no result yet (shows nothing). The Design Fits column
    /// sorts by value, from no result and the worst fit up to Compatible; CAN_RUN (what the
    /// automation keeps) is the same value as Compatible.
    /// </summary>
    public enum CyAutoDevSelectorResult
    {
        NONE,
        Incompatible,
        Error,
        Meh,
        Compatible,
        CAN_RUN = Compatible
    }

    /// <summary>
    /// A factory delegate that returns a new ICyAutoDevSelector.
    /// </summary>
    public delegate ICyAutoDevSelector CyAutoDeviceSelectorCreator();

    /// <summary>
    /// QUICK is 0 and is the default.
    /// </summary>
    public enum CyAutoSelectMode
    {
        QUICK,
        FULL
    };

    #endregion

    #region Part number matching enums

    /// <summary>
    /// NoMatch is 0, so a default-initialised value means no match.
    /// </summary>
    public enum CyIdMatchType
    {
        NoMatch,       ///< The part id's aren't compatible.
        ExactMatch,    ///< This part is an exact match with the id.
        CompatibleMatch,///< This part is compatible with id, but not an exact match.
    }

    #endregion

    #region hardware ip block type constants
    /// <summary>
    /// The strings identify block types; note that the M0S8 and MX names do not follow one naming
    /// scheme, so compare against these exact values.
    /// </summary>
    public static class CyHardwareIPBlockType
    {
        public const string P3_ANAIF = "P3_ANAIF";
        public const string P3_CAPSENSE = "P3_CAPSENSE";
        public const string P3_CAN = "P3_CAN";
        public const string P3_COMP = "P3_COMP";
        public const string P3_DECIMATOR = "P3_DECIMATOR";
        public const string P3_DFB = "P3_DFB";
        public const string P3_DMA = "P3_DMA";
        public const string P3_EMIF = "P3_EMIF";
        public const string P3_DSM = "P3_DSM";
        public const string P3_I2C = "P3_I2C";
        public const string P3_LCD = "P3_LCD";
        public const string P3_LPF = "P3_LPF";
        public const string P3_OPAMP = "P3_OPAMP";
        public const string P3_PM = "P3_PM";
        public const string P3_SCCT = "P3_SCCT";
        public const string P3_TIMER = "P3_TIMER";
        public const string P3_USB = "P3_USB";
        public const string P3_VIDAC = "P3_VIDAC";
        public const string P3_VREF = "P3_VREF";

        /// <summary>
        /// These identifiers are lowercase and some, such as "s8srsslt", lack the m0 prefix, so
        /// match the strings exactly and do not build them from the constant names.
        /// </summary>
        public const string M0S8_BLE = "m0s8bless";
        public const string M0S8_CAN = "m0s8can";
        public const string M0S8_CLOCK_PERI = "m0s8peri";
        public const string M0S8_CPUSS = "m0s8cpuss";
        public const string M0S8_CPUSSV2 = "m0s8cpussv2";
        public const string M0S8_CPUSSV3 = "m0s8cpussv3";
        public const string M0S8_CSD = "m0s8csd";
        public const string M0S8_CSDv2 = "m0s8csdv2";
        public const string M0S8_IOSS = "m0s8ioss";
        public const string M0S8_IOSSV2 = "m0s8iossv2";
        public const string M0S8_LCD = "m0s8lcd";
        public const string M0S8_LPCOMP = "m0s8lpcomp";
        public const string M0S8_SCB = "m0s8scb";
        public const string M0S8_SRSS = "m0s8srss";
        public const string M0S8_SRSSV2 = "m0s8srssv2";
        public const string M0S8_SRSS_LITE = "s8srsslt";
        public const string M0S8_SRSS_ULITE = "m0s8srssult";
        public const string M0S8_SRSSLTA = "s8srsslta";
        public const string M0S8_TCPWM = "m0s8tcpwm";
        public const string M0S8_PASS4AL = "s8pass4al";
        public const string M0S8_PASS4A = "m0s8pass4a";
        public const string M0S8_PASS4B = "m0s8pass4b";
        public const string M0S8_SAR = "m0s8sar";
        public const string M0S8_SMIF = "m0s8smif";
        public const string M0S8_SSC = "m0s8ssc";
        public const string M0S8_TSS = "m0s8tss";
        public const string M0S8_UDBIF = "m0s8udbif";
        public const string M0S8_UDB = "m0s8udb";
        public const string M0S8_USB = "m0s8usbdss";
        public const string M0S8_USBPD = "m0s8usbpd";
        public const string M0S8_WCO = "m0s8wco";
        public const string M0S8_EXCO = "m0s8exco";
        public const string M0S8_CRYPTO = "m0s8crypto";

        public const string MX_AUDIOSS = "mxaudioss";
        public const string MX_BLESS = "mxbless";
        public const string MX_CSDv2 = "mxcsdv2";
        public const string MX_EFUSE = "mxefuse";
        public const string MX_IOSS = "mxs40ioss";
        public const string MX_LPCOMP = "mxlpcomp";
        public const string MX_M4CPUSS = "m4cpuss";
        public const string MX_PASS = "mxs40pass";
        public const string MX_PERI = "mxperi";
        public const string MX_PROFILE = "mxprofile";
        public const string MX_SMIF = "mxsmif";
        public const string MX_SRSS = "mxs40srss";
        public const string MX_TCPWM = "mxtcpwm";
        public const string MX_UDB = "mxudb";
        public const string MX_USBPD = "mxusbpd";
        public const string MX_USB = "mxusbfs";
        public const string MX_LCD = "mxlcd";
        public const string MX_SCB = "mxscb";
    #endregion

    #region hardware ip block parameter constants
        /// <summary>
        /// Parameter names can be dotted, as in "SAR.SAR_CHANNELS"; the value is the full string,
        /// with its prefix.
        /// </summary>
        public const string M0S8_PASS4_PARAM_SAR_CHANNELS = "SAR.SAR_CHANNELS";
        public const string M0S8_PASS4_PARAM_UAB_COUNT = "NR_UABS";
        public const string M0S8_PASS4_PARAM_CTB_COUNT = "NR_CTBS";

        public const string M0S8_TCPWM_PARAM_COUNT = "CNT_NR";

        public const string M0S8_UDB_PARAM_COUNT = "NUMUDB";
        public const string M0S8_UDB_PARAM_PAIR_COUNT = "NUMUDBPAIR";

        /// <summary>
        /// The MX UDB names repeat the M0S8 UDB strings, so the same key serves both families.
        /// </summary>
        public const string MX_UDB_PARAM_COUNT = "NUMUDB";
        public const string MX_UDB_PARAM_PAIR_COUNT = "NUMUDBPAIR";
        public const string MX_UDB_PARAM_DSI_COUNT = "NUMDSI";
        public const string MX_UDB_PARAM_COL_COUNT = "NUMCOL";
        public const string MX_UDB_PARAM_ROW_COUNT = "NUMROW";
        public const string MX_UDB_PARAM_INT_COUNT = "NUMINT";
        public const string MX_UDB_PARAM_TR_COUNT = "NUMTR";
        public const string MX_UDB_PARAM_QCLK_COUNT = "NUMQCLK";


        public const string M0S8_IOSS_PARAM_PRGIO_CNT = "PRGIO.PRGIO_NR";

        public const string M0S8_CPUSS_PARAM_SRAM_SIZE = "SRAM_SIZE";
        public const string M0S8_CPUSS_PARAM_FLASH_SIZE = "FLASH_SIZE";
        /// <summary>
        /// Flash size has two spellings, a plain one and one with the "SPCIF." prefix.
        /// </summary>
        public const string M0S8_CPUSS_PARAM_FLASH_SIZE2 = "SPCIF.FLASH_SIZE";
        public const string M0S8_CPUSS_PARAM_DMA_COUNT = "DMAC.CH_NR";
        public const string M0S8_CPUSS_PARAM_DMAC_PRESENT = "CPUSS.DMAC_PRESENT";
        public const string M0S8_CPUSSMEM_PARAM_DMAC_PRESENT = "CPUMEMSS.DMAC_PRESENT";

        public const string M0S8_CLOCK_PERI_PARAM_CLK_DIV_24_5 = "PCLK_DIV_24_5_NR";
        public const string M0S8_CLOCK_PERI_PARAM_CLK_DIV_16_5 = "PCLK_DIV_16_5_NR";
        public const string M0S8_CLOCK_PERI_PARAM_CLK_DIV_16 = "PCLK_DIV_16_NR";
        public const string M0S8_CLOCK_PERI_PARAM_CLK_DIV_8 = "PCLK_DIV_8_NR";

        public const string MX_CPUSS_PARAM_SRAM0_SIZE = "SRAM0_SIZE";
        public const string MX_CPUSS_PARAM_FLASH_SIZE = "FLASH_SIZE";
        public const string MX_CPUSS_PARAM_DW_COUNT = "DW.NR";
        public const string MX_CPUSS_PARAM_DW_CHAN_COUNT = "DW.CH_NR";
        public const string MX_CPUSS_PARAM_CRYPTO = "CRYPTO_PRESENT";
        public const string MX_CPUSS_PARAM_CM4_FPU_PRESENT = "CM4_FPU_PRESENT";

        public const string MX_PERI_PARAM_CLK_DIV_24_5 = "DIV_24_5_NR";
        public const string MX_PERI_PARAM_CLK_DIV_16_5 = "DIV_16_5_NR";
        public const string MX_PERI_PARAM_CLK_DIV_16 = "DIV_16_NR";
        public const string MX_PERI_PARAM_CLK_DIV_8 = "DIV_8_NR";

        public const string MXS40_SRSS_PARAM_ALTHF_PRESENT = "ALTHF_PRESENT";
        public const string MXS40_SRSS_PARAM_ALTLF_PRESENT = "ALTLF_PRESENT";
        public const string MXS40_SRSS_PARAM_ECO_PRESENT = "ECO_PRESENT";
        public const string MXS40_SRSS_PARAM_PILO_PRESENT = "PILO_PRESENT";
        public const string MXS40_SRSS_PARAM_WCOCSV_PRESENT = "WCOCSV_PRESENT";
        public const string MXS40_SRSS_PARAM_NUM_DSI = "NUM_DSI";
        public const string MXS40_SRSS_PARAM_NUM_PLL = "NUM_PLL";
        public const string MXS40_SRSS_PARAM_NUM_CLKPATH = "NUM_CLKPATH";
        public const string MXS40_SRSS_PARAM_NUM_HFROOT = "NUM_HFROOT";
        public const string MXS40_SRSS_PARAM_MASK_HFCSV = "MASK_HFCSV";
        public const string MXS40_SRSS_PARAM_BACKUP_PRESENT = "BACKUP_PRESENT";

        public const string MX_IOSS_PARAM_SMARTIO_MASK = "SMARTIO.SMARTIO_MASK";
        /// <summary>
        /// "CNT_NR" also appears as M0S8_TCPWM_PARAM_COUNT.
        /// </summary>
        public const string MX_TCPWM_PARAM_TCPWM_CNT = "CNT_NR";
        public const string MX_TCPWM_PARAM_TCPWM_CNT_WIDTH = "CNT.CNT_WIDTH";
    }
    #endregion

    #region DeviceCatalog enums

    #region CyIOCapabilitys

    /// <summary>
    /// The enum is backed by ulong because the bits reach past 32; for example EXTSYNC is bit 32,
    /// 0x100000000.
    /// </summary>
    [Flags]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum CyIOCapabilitys : ulong
    {
        /// <summary>
        /// The bits are not contiguous: 0x08, 0x80000 and 0x80000000 have no entries.
        /// </summary>
        NONE = 0x0000000000000000,
        DIGITAL = 0x0000000000000001,
        ANALOG = 0x0000000000000002,
        ROUTABLE = 0x0000000000000004,
        GPIO = 0x0000000000000010,
        SIO = 0x0000000000000020,
        OVTIO = 0x0000000000000040,
        TRUETOUCH = 0x0000000000000080,
        DAC_HI_OUT = 0x0000000000000100,
        ABUF_POS = 0x0000000000000200,
        ABUF_OUT = 0x0000000000000400,
        ABUF_NEG = 0x0000000000000800,
        SWD = 0x0000000000001000,
        SWO = 0x0000000000002000,
        JTAG = 0x0000000000004000,
        JTAG_NTRST = 0x0000000000008000,
        XRES = 0x0000000000010000,
        TRACE = 0x0000000000020000,
        WAKEUP = 0x0000000000040000,
        I2CWKUP_SDA = 0x0000000000100000,
        I2CWKUP_SCL = 0x0000000000200000,
        USB_D_PLUS = 0x0000000000400000,
        USB_D_MINUS = 0x0000000000800000,
        ECO_MHZ_XO = 0x0000000001000000,
        ECO_MHZ_XI = 0x0000000002000000,
        ECO_32KHZ_XO = 0x0000000004000000,
        ECO_32KHZ_XI = 0x0000000008000000,
        DSM_EXT_PIN_ONE = 0x0000000010000000,
        DSM_EXT_PIN_TWO = 0x0000000020000000,
        SAR_EXT_PIN = 0x0000000040000000,
        EXTSYNC = 0x0000000100000000,
        EXTREJECT = 0x0000000200000000,
        EXTCLK = 0x0000000400000000,
        EXT_VREF = 0x0000000800000000,
        PORT_INTERRUPT = 0x0000001000000000,
        HOTSWAP = 0x0000002000000000,
        LCD_COM = 0x0000004000000000,
        LCD_SEG = 0x0000008000000000,
        CSD_SHIELD_TANK = 0x0000010000000000,
        CSD_CMOD = 0x0000020000000000,
    }

    #endregion CyIOCapabilitys

    #region CyOptionalEntries

    /// <summary>
    /// Each entry holds its own bit, so several entries can be combined.
    /// </summary>
    [Flags]
    public enum CyOptionalEntries
    {
        NONE = 0x00,
        READ_ACCELERATOR = 0x01,
        OPERATING_TEMPERATURE = 0x02,
        VARIABLE_VDDA = 0x04,
        UNUSED_BONDED_IO = 0x08,
        TRACE = 0x10,
    };

    #endregion // CyOptionalEntries



    #region CyPdlType
    /// <summary>
    /// NONE is 0 and is the default.
    /// </summary>
    public enum CyPdlType
    {
        NONE,
        PDL_2,
        PDL_3
    }
    #endregion // CyPdlType

    #region CyOptionalClocks
    /// <summary>
    /// PLL1 has the lower bit, 0x04, and PLL0 the higher one, 0x08.
    /// </summary>
    [Flags]
    public enum CyOptionalClocks
    {
        NONE = 0x00,
        ECO = 0x01,
        WCO = 0x02,
        PLL1 = 0x04,
        PLL0 = 0x08,
        DPLL = 0x10,
        EXTCLK = 0x20,

    }
    #endregion // CyOptionalClocks


    /// <summary>
    /// Replace is 0, Resource is 1 and Undo is 2.
    /// </summary>
    [CyTypeMapper]
    [Guid("2C4ED31C-7BB9-436f-95DF-F3CFACAA1749")]
    public enum CyDWRChangeType
    {
        Replace, // replaces the current the expression fully with the contents
        Resource, // replaces the tokens within the bracket delimiters.  
        Undo,
        // The names the manager and the models give the same changes.
        TYPE_MODIFICATION = Replace,
        DeviceUpdated = Replace,
        COMPONENT = Resource,
        SETTING_CHANGED = Resource,
        TYPE_UNDO = Undo,
    };



    /// <summary>
    /// Key list for DWR interchange data, meaning if we have a resource type Clock and we have a list of
    /// resources for each interchange type (e.g. port #, pin name, triggerType, etc.) we assign a tag or 
    /// string identifier to each interchange datum, and that is what becomes the key.  Whereas resource type
    /// could have given the name of the resource to look for in the dwr class, key distinguishes the data being
    /// maintained.
    /// </summary>
    public enum CyResourceDWRKey
    {
        /// <summary>
        /// Values are implicit, so the order matters; the entries ending in 2 or 3 are separate
        /// keys, not aliases.
        /// </summary>
        Interrupt,
        Clock,
        Clock2,
        DMA,
        Pin,
        Pin2,
        Device,
        System,
        System2,
        System3,
        PlaceDir,
        VRef,   // Used for declaring who is owning what positive ref and what negative ref
        GlobalSignalRef,
        FlashSecurity,
        EEPROM,
        DWRInstGuidMapping, // this is the mapping of instance names to guids, written as a resource
        M0S8Clock, // Used for Peripheral clock divider deallocation and restoration
        Analog,
        Analog2,
        Component,
        MFTs
    }

    /// <summary>
    /// Defines the values a resource type can have.  Each resource type is a unique identification for
    /// the data being saved and what is being modified.
    /// </summary>
    [CyTypeMapper]
    [Guid("5EC974B3-90AC-436f-8620-B9A3915A0761")]
    public enum CyResourceType
    {
        /// <summary>
        /// Values come from position and this type is stored; per the note below, new entries may
        /// only be appended.
        /// </summary>
        Interrupt,  // Resource information for interrupts
        Clock,      // Resource information for clocks
        DMA,        // Resource information for DMA
        DRC,        // Top design
        Pin,        // Resource information for Pins
        DeviceAndPin, // When the device must choose a package to make the location valid.  Choose the package
        Device,     // Top design
        System,     // Clocks and other resources that come on a per Top Design
        PlaceDir,   // PlaceDirectives
        VRef,       // VRef placement constraints
        GlobalSignalRef,    // Global Signal Placement, instance -> global signal name
        FlashSecurity,      // Flash Protection given as a bit mapped value for all components
        EEPROM,     // EEPROM needed value rounded up to the 1024 boundry
        GlobalAnalogLoc,   // Global Analog Placement Constraints
        AnalogDevice,   // Analog Device
        Chip,       // Connections to resources in DesignWideResources, but the data does not pertain to any specific netlist
        Component,  // Component Instances
        MFT,        // Used for Peripheral Clock MFT deallocation and restoration
        //NOTE:  NEVER INSERT ANYTHING HERE.  YOU CAN ONLY APPEND TO RESOURCE TYPE ENUM ORDER
    };
    #endregion

    #region packaging and build system enums
    /// <summary>
    /// Wcd tool name
    /// </summary>
    public enum CyWcdToolName
    {
        /// <summary>
        /// None is 0 and is the default.
        /// </summary>
        None,
        PrivoNoCreator
    }

    #endregion packaging and build system enums
}
