/*
 * Declares enumerations only, with no behaviour. Most members take implicit sequential values
 * starting at 0, so their order fixes their numeric values and reordering changes any stored or
 * cast number. The I/O capability enum instead gives each member its own bit, so the members can
 * be combined into one 64-bit mask.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
using System.Windows.Forms;
using System.ComponentModel;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Implicit values run from PLAIN = 0 to VOLTS = 5.
    /// </summary>
    public enum CyDcRscDisplayUnits
    {
        PLAIN,
        BYTES,
        CELSIUS,
        KB,
        MHZ,
        VOLTS
    }

    /// <summary>
    /// Members are numbered from 0 in declaration order, so inserting a member anywhere but just
    /// before ZZZ_INVALID shifts the value of every later member.
    /// </summary>
    public enum CyDevCatRscs
    {
        /// <summary>
        /// EditorBrowsable(Never) hides the member from IntelliSense in referencing projects but
        /// still allows it to be used and compiled.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        PVT_COMPLEX_ADC,
        [EditorBrowsable(EditorBrowsableState.Never)]
        PARTNUMBER,
        [EditorBrowsable(EditorBrowsableState.Never)]
        PARTAVAILABILITY,
        [EditorBrowsable(EditorBrowsableState.Never)]
        DEVICEFAMILY,
        ANALOGBLOCKS_COUNT,
        ANALOGBLOCKS_REMOVED,
        AUTOMOTIVE_QUALIFIED,
        BLUETOOTH,
        BOOSTCONVERTER_VOLTS,
        CAN20B_COUNT,
        CAPSENSE,
        COMP_COUNT,
        COMP_REMOVED,
        DESIGN_FLOW,
        DAC8_COUNT,
        DAC8_REMOVED,
        DFB_COUNT,
        DIRDRIVELCD,
        DMACHANNELS_COUNT,
        DSM12_COUNT,
        DSM20_COUNT,
        EEPROM_KB,
        ETM,
        FLASH_KB,
        IO_COUNT,
        I2C_COUNT,
        JTAGID,
        LPCOMP_COUNT,
        LPCOMP_REMOVED,
        OPAMP_COUNT,
        OPAMP_REMOVED,
        PACKAGE,
        PLL_COUNT,
        PRECONFIGURED_BLOCKS,
        SAR12_COUNT,
        SAR12_REMOVED,
        SAR12SAMPLE_KSPS,
        SCB_COUNT,
        SILICON_REVISION,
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
        VDDAMIN_VOLTS,
        VDDAMAX_VOLTS,
        VDDDMIN_VOLTS,
        VDDDMAX_VOLTS,
        VDDMIN_VOLTS,
        VDDMAX_VOLTS,
        COMM_INTERFACE_MIN_VOLTS,
        COMMUNICATION_INTERFACE,
        BUILT_IN_GESTURE_DECODING,
        GHOST_FREE_TRACKING,
        HAPTICS,
        HOVER,
        INTERSECTIONS_MAX_COUNT,
        SCREEN_SIZE_MAX_INCHES,
        PROXIMITY_GESTURES,
        CAPSENSE_BUTTONS,
        PROX_SENSING_IR_REP,
        REGISTER_CONFIG,
        REPORTED_FINGER_TOUCH_MAX_COUNT,
        RESISTIVE_STYLUS_REP,
        WATER_REJECTION,
        WET_FINGER_TRACKING,
        CHARGER_ARMOR,
        FORCE_SENSING,
        IMO_SPREADER,
        TSS_GENERATION,
        REQUIRED_KITS,
        PVT_ANALOG_IN_VOLT_RANGE,
        PVT_DIGITAL_IN_VOLT_RANGE,
        NEXT_BEST_ALT_PART,
        DATASHEET,
        EDITING_SUPPORT,
        TMG,
        PROJECT_TEMPLATE,
        /// <summary>
        /// ZZZ_INVALID is the last member, so its integer value equals the number of members
        /// declared before it.
        /// </summary>
        ZZZ_INVALID
    }

    /// <summary>
    /// The byte base holds the sixteen implicit values 0 through 15, from GPIO to DPSLP_3.
    /// </summary>
    public enum CyHsiomPortSelectValues : byte
    {
        GPIO,
        GPIO_DSI,
        DSI_DSI,
        DSI_GPIO,
        CSD_SENSE,
        CSD_SHIELD,
        AMUXA,
        AMUXB,
        ACT_0,
        ACT_1,
        ACT_2,
        ACT_3,
        DPSLP_0,
        DPSLP_1,
        DPSLP_2,
        DPSLP_3,
    }

    /// <summary>
    /// Each member is a single bit, so a pin's capabilities combine with |, for example DIGITAL |
    /// GPIO gives 0x11. NONE (0) means no capability bit is set.
    /// </summary>
    [Flags]
    public enum CyIOCapability : ulong
    {
        NONE = 0,
        DIGITAL = 0x0001,
        ANALOG = 0x0002,
        ROUTABLE = 0x0004,
        GPIO = 0x0010,
        SIO = 0x0020,
        OVTIO = 0x0040,
        TRUETOUCH = 0x0080,
        DAC_HI_OUT = 0x0100,
        ABUF_POS = 0x0200,
        ABUF_OUT = 0x0400,
        ABUF_NEG = 0x0800,
        SWD = 0x1000,
        SWO = 0x2000,
        JTAG = 0x4000,
        JTAG_NTRST = 0x8000,
        XRES = 0x10000,
        TRACE = 0x20000,
        WAKEUP = 0x40000,
        I2CWKUP_SDA = 0x100000,
        I2CWKUP_SCL = 0x200000,
        USB_D_PLUS = 0x400000,
        USB_D_MINUS = 0x800000,
        ECO_MHZ_XO = 0x1000000,
        ECO_MHZ_XI = 0x2000000,
        ECO_32KHZ_XO = 0x4000000,
        ECO_32KHZ_XI = 0x8000000,
        DSM_EXT_PIN_ONE = 0x10000000,
        DSM_EXT_PIN_TWO = 0x20000000,
        SAR_EXT_PIN = 0x40000000,

        /// <summary>
        /// This and the later members lie above bit 31, which is why the enum is based on ulong;
        /// casting a mask to int or uint drops them.
        /// </summary>
        EXTSYNC = 0x100000000,
        EXTREJECT = 0x200000000,
        EXTCLK = 0x400000000,
        EXT_VREF = 0x800000000,
        PORT_INTERRUPT = 0x1000000000,
        HOTSWAP = 0x2000000000,
        LCD_COM = 0x4000000000,
        LCD_SEG = 0x8000000000,
        CSD_SHIELD_TANK = 0x10000000000,
        CSD_CMOD = 0x20000000000

    }
}
