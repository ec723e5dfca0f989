/*
 * Classifies system component names into the Set enum and finds the newest library version of a
 * component by its classification. PVT_COMPONENT_MAP is the one table behind both directions.
 * Name-to-Set lookups first pass the name through CyCompName.ParseCompName and then look up the
 * base part it yields. Set-to-name lookups scan the table for the first entry with that value. The
 * version methods turn a Set into a base name, then ask compMgr.Library for the latest component
 * by that name. All members are static, and no state changes after the type is initialized.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Library
{
    public static class CySystemComponents
    {
        /// <summary>
        /// Bare component names kept in this order; cy_dma and DMA_Channel_P4 are also keys in
        /// PVT_COMPONENT_MAP.
        /// </summary>
        public static readonly string[] NPS_PREFERED_COMPS = new string[] 
        { 
            // Analog Capsense component preferred, if available.
            "CapSense_CSD", // For PrivoNo 3 and 5LP
            "CapSense_CSD_P4", // For PrivoNo 4A
            "CapSense_P4", // For PrivoNo 4B and Privono4C
            // DMA component preferred, if available.
            "cy_dma", // For PrivoNo 3, PrivoNo 4A, 5, and 5LP
            "DMA_Channel_P4", // For PrivoNo4B and PrivoNo4C
            "BLE", // For PrivoNo 4A-BLE.
            // LCD Component : These two STBs have Analog Datawire connection with lcd
            "SegLCD",
            "SegLCD_P4",
        };

        public enum CompName
        {
            fm_mft,
            fm_gpio
        }

        /// <summary>
        /// The library lookup uses the enum member's text, so fm_mft and fm_gpio must be spelled
        /// exactly as the library names them; renaming a member changes the name searched.
        /// </summary>
        public static CyCompName GetLatest(CompName comp, ICyComponentManager compMgr)
        {
            return compMgr.Library.GetLastestComponent(comp.ToString());
        }

        /// <summary>
        /// Classifications used as the values of PVT_COMPONENT_MAP; several names can share one
        /// value, such as the seven logic gates under LOGIC_GATE.
        /// </summary>
        public enum Set
        {
            ANALOG_MUX,
            BOOT,
            ANALOG_VIRTUAL_MUX,
            BUFOE,
            CLOCK,
            CONTROL_REGISTER,
            CONSTANT_TERMINAL,
            COUNT7,
            DMA,
            GLOBAL_SIG_REF,
            ISR,
            LOGIC_GATE,
            MARS_CONSTRAINT,
            MARS_RESERVE,
            MARS_OTHER,
            PIN,
            PORT_ANALOG,
            PORT_CAPSENSE,
            PORT_DIGITAL,
            PORT_EMIF,
            PORT_LCD,
            PORT_SIO,
            STATUS_REGISTER,
            VIRTUAL_MUX,
            VREF,
            ABUF_P3,
            CAN_P3,
            CSABUF_P3,
            CTCOMP_P3,
            DECIMATOR_P3,
            DFB_P3,
            DS_MOD_P3,
            EMIF_P3,
            I2C_P3,
            LCD_P3,
            SAR_P5,
            SCBLOCK_P3,
            TIMER_P3,
            USB_P3,
            VIDAC8_P3,
            BLE_M0S8,
            DMA_CHANNEL_M0S8,
            IMO_FSS_M0S8,
            CAPSENSE_M0S8,
            USB_M0S8,
            PIN_FM,
            DMA_CHANNEL_PDL,
            USB_MXS40,
            PIN_PDL,
            ISR_PDL,
            CLOCK_PDL,
            LFCLK
        }
        /// <summary>
        /// Shared by callers and by the map entry for Set.BOOT, so both refer to the same name.
        /// </summary>
        public const string CY_BOOT_COMP_NAME = "cy_boot";

        /// <summary>
        /// Keys are compared with the default case-sensitive string comparer. The collection
        /// initializer calls Add, so a duplicate key throws while the type is initialized. The
        /// fm_gpio key comes from CompName.ToString(), so it follows that enum member's spelling.
        /// </summary>
        internal static readonly Dictionary<string, Set> PVT_COMPONENT_MAP = new Dictionary<string, Set>() 
		{ 
			{"AMux", Set.ANALOG_MUX},
			{"AMuxSeq", Set.ANALOG_MUX},
			{CY_BOOT_COMP_NAME, Set.BOOT},
			{"cy_analog_virtualmux", Set.ANALOG_VIRTUAL_MUX},
			{"cy_bufoe", Set.BUFOE},
			{"cy_clock", Set.CLOCK},
			{"cy_constant", Set.CONSTANT_TERMINAL},
			{"CyControlReg", Set.CONTROL_REGISTER},
			{"Count7", Set.COUNT7},
			{"OneTerminal", Set.CONSTANT_TERMINAL},
			{"ZeroTerminal", Set.CONSTANT_TERMINAL},
			{"cy_gsref", Set.GLOBAL_SIG_REF},
			{"cy_isr", Set.ISR},
			{"and", Set.LOGIC_GATE},
			{"nand", Set.LOGIC_GATE},
			{"nor", Set.LOGIC_GATE},
			{"not", Set.LOGIC_GATE},
			{"or", Set.LOGIC_GATE},
			{"xnor", Set.LOGIC_GATE},
			{"xor", Set.LOGIC_GATE},
			{"cy_analog_constraint", Set.MARS_CONSTRAINT},
			{"cy_mux_constraint", Set.MARS_CONSTRAINT},
			{"cy_net_constraint", Set.MARS_CONSTRAINT},
			{"cy_analog_reserve", Set.MARS_RESERVE},
			{"cy_net_join", Set.MARS_OTHER},
			{"cy_net_tie", Set.MARS_OTHER},
			{"cy_stay_awake", Set.MARS_OTHER},
			{"cy_terminal_reserve", Set.MARS_OTHER},
			{"cy_pins", Set.PIN},
			{"cy_analog_port", Set.PORT_ANALOG},
			{"cy_capsense_port", Set.PORT_CAPSENSE},
			{"cy_digital_port", Set.PORT_DIGITAL},
			{"cy_emif_port", Set.PORT_EMIF},
			{"cy_lcd_port", Set.PORT_LCD},
			{"cy_sio_port", Set.PORT_SIO},
			{"CyStatusReg", Set.STATUS_REGISTER},
			{"cy_virtualmux", Set.VIRTUAL_MUX},
			{"cy_vref", Set.VREF},
			{"cy_privono3_abuf", Set.ABUF_P3},
			{"cy_privono3_can", Set.CAN_P3},
			{"cy_privono3_csabuf", Set.CSABUF_P3},
			{"cy_privono3_ctcomp", Set.CTCOMP_P3},
			{"cy_privono3_decimator", Set.DECIMATOR_P3},
			{"cy_privono3_dfb", Set.DFB_P3},
			{"cy_privono3_ds_mod", Set.DS_MOD_P3},
			{"cy_privono3_emif", Set.EMIF_P3},
			{"cy_privono3_i2c", Set.I2C_P3},
			{"cy_privono3_lcd", Set.LCD_P3},
			{"cy_privono3_sar", Set.SAR_P5},
			{"cy_privono3_scblock", Set.SCBLOCK_P3},
			{"cy_privono3_timer", Set.TIMER_P3},
			{"cy_privono3_usb", Set.USB_P3},
			{"cy_privono3_vidac8", Set.VIDAC8_P3},
			{"cy_dma", Set.DMA},
			{"cy_privono5_sar", Set.SAR_P5},
			// PrivoNo4 components
			{"cy_privono4_imo_fss", Set.IMO_FSS_M0S8},  
			{"cy_m0s8_ble", Set.BLE_M0S8},  
			{"cy_m0s8_usb", Set.USB_M0S8}, 
			{"cy_privono4_csd", Set.CAPSENSE_M0S8},
			{"cy_privono4_csd2", Set.CAPSENSE_M0S8},
			{"cy_privono4u_usb", Set.USB_M0S8},
			{"DMA_Channel_P4", Set.DMA_CHANNEL_M0S8},	
            {"cy_lfclk", Set.LFCLK},
			// PDL components
			{CySystemComponents.CompName.fm_gpio.ToString(), Set.PIN_FM},	
			{"GPIO_PDL", Set.PIN_PDL},	
			{"SysInt_PDL", Set.ISR_PDL},
			{"SysClk_PDL", Set.CLOCK_PDL},
			{"DMA_PDL", Set.DMA_CHANNEL_PDL},
			// PRIVONO6 components
			{"cy_mxs40_usb", Set.USB_MXS40}
        };

        /// <summary>
        /// Gives the component name of the latest version, or an empty string when the library
        /// returns null for the base name.
        /// </summary>
        public static string GetMaxComponentVersion(Set classification, ICyComponentManager compMgr)
        {
            string compName = CySystemComponents.GetComponentBaseName(classification);
            CyCompName maxCompVer = compMgr.Library.GetLastestComponent(compName);
            if (maxCompVer != null)
            {
                return maxCompVer.ComponentName;
            }
            return string.Empty;
        }

        public static string GetComponentSymbolPathOfMaxVersion(Set classification, ICyComponentManager compMgr)
        {
            string compName = CySystemComponents.GetComponentBaseName(classification);
            CyCompName maxCompVersion = compMgr.Library.GetLastestComponent(compName);
            string path = null;

            if (maxCompVersion != null)
            {
                // Use GENERIC filter because the device has not been selected at the time this is referenced onto the schematic
                CyComponentMaster defaultCompInfo = compMgr.Library.GetComponentMaster(maxCompVersion, DralaZaelector.GENERIC_SELECTOR);
                path = defaultCompInfo.GetFileName(CyComponentRepTypeEnums.SYMBOL);
            }

            // Covers both a missing component and a master with no symbol file, so callers never
            // receive null.
            return path ?? string.Empty;
        }

        /// <summary>
        /// Gets the base name of the component.
        ///
        /// For example, {Set.ANALOG_MUX} -> "AMux"
        /// </summary>
        /// <param name="classification">The classification.</param>
        public static string GetComponentBaseName(Set classification)
        {
            // Linear reverse scan that returns the first key enumeration yields for the value.
            // Where several keys share a Set, for example AMux and AMuxSeq, or cy_privono3_sar and
            // cy_privono5_sar under SAR_P5, only that first key is ever returned. A Set with no
            // key falls through to the empty string.
            foreach (KeyValuePair<string, Set> kvp in PVT_COMPONENT_MAP)
            {
                string name = kvp.Key;
                Set set = kvp.Value;

                if (classification == set)
                {
                    return name;
                }                
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the system component type.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="classification">The classification.</param>
        public static bool TryGetSystemComponentType(string componentName, out Set classification)
        {
            string fullComponentName;
            CyVersion version;
            // The name is parsed first, so only the base part it yields is matched against the
            // map, and the version is discarded.
            CyCompName.ParseCompName(componentName, out fullComponentName, out version);
            return PVT_COMPONENT_MAP.TryGetValue(fullComponentName, out classification);
        }

        /// <summary>
        /// True only when the parsed name is in the map and its Set is among those passed. For
        /// example, a name parsing to cy_isr gives true with Set.ISR and Set.CLOCK, but false with
        /// Set.CLOCK alone. Calling with no classifications always gives false, because IndexOf on
        /// an empty array returns -1.
        /// </summary>
        public static bool IsValidSystemComponent(string componentName, params Set[] classification)
        {
            Set set;
            string fullComponentName;
            CyVersion version;
            CyCompName.ParseCompName(componentName, out fullComponentName, out version);
            if (!PVT_COMPONENT_MAP.TryGetValue(fullComponentName, out set))
            {
                return false;
            }

            return Array.IndexOf(classification, set) >= 0;
        }
    }
}
