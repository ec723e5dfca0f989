/*
 * Holds shared constants and enums for timing analysis: name suffixes, XML names, node kinds,
 * violation kinds and table text layout options. Nothing here runs code; it only fixes these names
 * and numeric values in one place.
 */
#region LIBRARY REFERENCES
using System.Runtime.InteropServices;

using NorleNo.Common.Base;
#endregion

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// All values but SOURCE and SINK begin with a dot. TURNON and TURNOFF both start with the text
    /// of OR, so a prefix test against ".oe" also matches ".oe_turnon" and ".oe_turnoff".
    /// </summary>
    public static class CyStaExt
    {
        public const string OR = ".oe";
        public const string TURNON = ".oe_turnon";
        public const string TURNOFF = ".oe_turnoff";
        public const string D = ".d";
        public const string Q = ".q";
        public const string CLOCK = ".clock";
        public const string SOURCE = "SOURCE";
        public const string SINK = "SINK";
    }

    /// <summary>
    /// SCALE_ELEM and SCALE_ATTR differ only in letter case, so they stay distinct under ordinal
    /// comparison but collide under a case-insensitive one.
    /// </summary>
    public static class CyStaXmlNames
    {
        public const string TIMING_PARAMS = "Timing_Parameters";
        public const string DEVICE = "device";
        public const string DEFAULT = "default";
        public const string CONDITION = "Condition";
        public const string NAME = "name";
        public const string DISPLAYNAME = "displayname";
        public const string DISPLAYTEMP = "DisplayTemperature";
        public const string LIBERTY = "liberty";
        public const string TEMP = "Temperature";
        public const string VOLT = "Voltage";
        public const string INPUTVOLTAGE = "InputVoltage";
        public const string SPEEDGRADE = "SpeedGrade";
        public const string BLOCK = "Block";
        public const string DELAY = "Delay";
        public const string ENABLEBYDEFAULT = "enableByDefault";
        public const string SCALE_ELEM = "Scale";
        public const string SCALEFACTOR = "scalefactor";
        public const string BASE = "base";
        public const string SCALE_ATTR = "scale";
    }
    /// <summary>
    /// Every member has an explicit value, 0 to 14 with no gaps, so its number does not depend on
    /// declaration order; default(CyStaNodeKind) is MISC.
    /// </summary>
    [CyTypeMapper]
    [GuidAttribute("CCEFE659-C3D3-44ff-BD69-BFE05B83BDBC")]
    public enum CyStaNodeKind
    {
        MISC = 0,
        PI = 1,
        PO = 2,
        REGD = 3,
        REGQ = 4,
        CLK = 5,
        CTL = 6,
        OE_TURNON = 7,
        OE_TURNOFF = 8,
        VIRTUAL = 9,
        GCLK = 10,
        SYNC = 11,
        SEPARATOR = 12,
        CHAIN_IN = 13,
        CHAIN_OUT = 14
    }

    /// <summary>
    /// NONE is 0, so an unset field or default(CyStaViolationType) reads as NONE.
    /// </summary>
    public enum CyStaViolationType
    {
        NONE = 0,
        SETUP = 1,
        HOLD = 2,
        SKEW = 3,
        ASYNC = 4
    }

    /// <summary>
    /// NONE is again the zero value, so an unset alignment reads as NONE.
    /// </summary>
    public enum CyTableTextAlignType
    {
        NONE = 0,
        LEFT = 1,
        CENTER = 2,
        RIGHT = 3
    }

    /// <summary>
    /// CHARACTER is 0, so an unset wrap type reads as CHARACTER rather than WORD.
    /// </summary>
    public enum CyTableTextWrapType
    {
        CHARACTER = 0,
        WORD = 1,
        TRUNCATE = 2
    }
}
