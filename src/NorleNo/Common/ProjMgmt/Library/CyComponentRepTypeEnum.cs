/*
 * Flag set for component representation types. NONE is zero, and each of the other 25 members is a
 * distinct bit from 1 << 0 to 1 << 24. Values can therefore be combined with | and tested with &.
 */
using System;

namespace NorleNo.Common.ProjMgmt.Library
{
    [Flags]
    public enum CyComponentRepTypeEnum
    {
        NONE = 0,
        SYMBOL = 1 << 0,
        SCHEMATIC = 1 << 1,
        API = 1 << 2,
        VERILOG = 1 << 3,
        VHDL = 1 << 4,
        DOCUMENTATION = 1 << 5,
        UDB = 1 << 6,
        RESOURCE_COST = 1 << 7,
        PRIMITIVE = 1 << 8,
        DRIVER = 1 << 9,
        CONTROL_FILE = 1 << 10,
        OTHER = 1 << 11,
        XML_MANIFEST = 1 << 12,
        SCHEMATIC_MACRO = 1 << 13,
        CUSTOMIZER_DLL = 1 << 14,
        CUSTOMIZER_SRC = 1 << 15,
        CUSTOMIZER_RESX = 1 << 16,
        COMPONENT_DEBUG = 1 << 17,
        CUSTOMIZER_IMPLEMENTATION = 1 << 18,
        DMA_CAPABILITY = 1 << 19,
        TUNER_DLL = 1 << 20,
        COMPONENT_STATE_MAP = 1 << 21,
        EXCLUDE = 1 << 22,
        SDC_FILE = 1 << 23,
        LIBRARY = 1 << 24
    }
}
