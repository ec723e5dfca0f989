/*
 * Wraps one catalog resource as a display name and a raw text value, and reads that text on demand
 * as an int, uint, double, yes/no flag, semicolon-separated integer list or enum member. Each IsX
 * property tests whether the text fits a type and caches the answer in a three-state flag. The
 * matching XValue property parses the text again on every read, so callers check IsX first and
 * then read XValue. The value is assigned only in the constructor, so the cached flags never go
 * stale. A static class of resource display names follows; some are compile-time constants and the
 * rest are strings read from Resource1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class CyDcResource
    {
        /// <summary>
        /// Three-state cache flag. UNKNOWN is the zero value, so the fields start there and mean
        /// the test has not run yet; YES and NO hold its outcome.
        /// </summary>
        private enum CyIsKind { UNKNOWN, YES, NO};
        private CyIsKind m_isBool = 0;     // unknown
        private CyIsKind m_isInt = 0;      // unknown
        private CyIsKind m_isDouble = 0;   // unknown
        private CyIsKind m_isRemovedList = 0;   // unknown
        private CyIsKind m_isUint = 0; // unknown
        
        public CyDcResource(string name, string value)
        {
            DisplayName = name;
            Value = value;
        }

        public string DisplayName { get; private set; }

        /// <summary>
        /// The raw text is reachable from outside only through StringValue and ToString. It is
        /// written once, in the constructor, and that keeps the cached IsX flags valid.
        /// </summary>
        private string Value { get; set; }


        public bool IsInt
        {
            get
            {
                // Parses once with int.TryParse (current culture, default integer style) and
                // remembers the outcome; later reads return the cached flag.
                if (m_isInt == CyIsKind.UNKNOWN)
                {
                    int intValue;
                    m_isInt = int.TryParse(Value, out intValue) ? CyIsKind.YES : CyIsKind.NO;
                }
                return m_isInt == CyIsKind.YES;
            }
        }

        public int IntValue
        {
            get
            {
                int value;
                // The success flag from CyBasic.ParseIntegerStrict is ignored, so callers pair
                // this with IsInt, as IsSupportedResource in the component map does.
                CyBasic.ParseIntegerStrict(Value, out value);

                return value;
            }
        }

        public bool IsUint
        {
            get
            {
                if(m_isUint == CyIsKind.UNKNOWN)
                {
                    uint uintValue;
                    // Uses the same caching pattern as IsInt. A negative number such as "-5" fails
                    // uint parsing, so it is NO here while IsInt is YES.
                    m_isUint = uint.TryParse(Value, out uintValue) ? CyIsKind.YES : CyIsKind.NO;
                }
                return m_isUint == CyIsKind.YES;
            }
        }

        public uint UintValue
        {
            get
            {
                uint value;
                // The result flag is ignored as in IntValue; GetMemSizeInBytes reads this only
                // after IsUint returns true.
                CyBasic.ParseUnsignedIntegerStrict(Value, out value);

                return value;
            }
        }

        public bool IsDouble
        {
            get
            {
                if (m_isDouble == CyIsKind.UNKNOWN)
                {
                    double doubleValue;
                    // Parses with the invariant culture and the Float style, so "1.5" counts as a
                    // double on any locale. "1,000" does not count, because Float excludes
                    // thousands separators. Whole numbers such as "256" count as doubles too.
                    m_isDouble = double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue) ? CyIsKind.YES : CyIsKind.NO;
                }
                return m_isDouble == CyIsKind.YES;
            }
        }

        public double DoubleValue
        {
            get
            {
                double value;
                // Parses with CyBasic.TryParseResonableDouble rather than double.TryParse and
                // ignores its result flag. GetMemSizeInBytes reaches this only after IsUint fails
                // and IsDouble succeeds.
                CyBasic.TryParseResonableDouble(Value, CultureInfo.InvariantCulture, out value);

                return value;
            }
        }

        public bool IsBool
        {
            get
            {
                if (m_isBool == CyIsKind.UNKNOWN)
                {
                    // Matching uses the upper-cased text and tests prefixes, so "yes", "No",
                    // "NONE" and "Nothing" all count as yes/no values. So do the exact letters "Y"
                    // and "N" and anything bool.TryParse accepts, such as "true". "NA" does not
                    // match, because it neither equals "N" nor starts with "NO".
                    var upper = Value.ToUpperInvariant();
                    bool boolValue;
                    bool isBoolResource = upper.StartsWith("YES", StringComparison.Ordinal) ||
                                          upper.StartsWith("NO", StringComparison.Ordinal) ||
                                          upper == "Y" ||
                                          upper == "N" ||
                                          bool.TryParse(Value, out boolValue);

                    m_isBool = isBoolResource ? CyIsKind.YES : CyIsKind.NO;
                }
                return m_isBool == CyIsKind.YES;
            }
        }

        public bool BoolValue
        {
            get
            {
                bool value;
                var upper = Value.ToUpperInvariant();
                // These branches mirror the tests in IsBool. A YES prefix or "Y" gives true, a NO
                // prefix or "N" gives false, and only other text is handed to bool.TryParse.
                if (upper.StartsWith("YES", StringComparison.Ordinal) 
                    || upper == "Y")
                {
                    // FB36493 this has to be hack because of broken resource in catalog (SROMSIZE_EREMOVED is Yes/No type instead of int)
                    value = true;
                }
                else if (upper.StartsWith("NO", StringComparison.Ordinal)
                    || upper == "N")
                {
                    // FB36493 this has to be hack because of broken resource in catalog (SROMSIZE_EREMOVED is Yes/No type instead of int)
                    value = false;
                }
                else
                {
                    // bool.TryParse sets value to false when it fails, so text that is not boolean
                    // at all, such as "42", reads as false.
                    bool.TryParse(Value, out value);
                }

                return value;
            }
        }

        public bool IsRemovedList
        {
            get
            {
                if (m_isRemovedList == CyIsKind.UNKNOWN)
                {
                    // The test is on the display name, not the value: any name ending in
                    // "REMOVED", in any letter case, marks the value as a list.
                    m_isRemovedList = DisplayName.EndsWith("REMOVED", true, CultureInfo.InvariantCulture) ? CyIsKind.YES : CyIsKind.NO;                    
                }
                return m_isRemovedList == CyIsKind.YES;
            }
        }

        public IList<int> RemovedListValue
        {
            get 
            {
                // Empty text and "NA" in any case both give an empty list. Other text is split on
                // ';' and each piece is parsed, so "3;5;7" gives [3, 5, 7]. int.Parse throws
                // FormatException on a piece that is not an integer, including the empty piece in
                // "3;;7".
                if (!string.IsNullOrEmpty(Value) && !IsNA)
                {                    
                    // Returns the array itself, so the list is fixed-size, and Add or Remove on it
                    // throws NotSupportedException.
                    return Array.ConvertAll(Value.Split(';'), int.Parse);
                }
                else
                {
                    return new List<int>();
                }
            }
        }

        public bool IsNA
        {
            // The match is exact but ignores case, so "na" counts while " NA" with a leading space
            // does not.
            get { return Value.Equals("NA", StringComparison.InvariantCultureIgnoreCase); }
        }

        public bool IsString
        {
            // Every value can be read as its raw text, so this is constant.
            get { return true; }
        }

        public string StringValue
        {
            get
            {
                return Value;
            }
        }

        public override String ToString()
        {
            // Yes/no-style values are normalized: "yes" and "Y" both print as "True", and "no"
            // prints as "False". All other values print unchanged.
            if (IsBool)
            {
                return BoolValue.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                return StringValue;
            }
        }

        public T EnumValue<T>()
        {
            // IsEnum runs first so that Enum.Parse only sees text naming a member. Otherwise the
            // result is default(T), which is the zero value when T is an enum.
            return IsEnum<T>() ? (T)Enum.Parse(typeof(T), Value, true) : default(T);
        }
        
        public bool IsEnum<T>()
        {
            if (!typeof(T).IsEnum)
            {
                return false;
            }

            // Compares lower-cased member names with the lower-cased value, so for a member named
            // Medium the text "MEDIUM" matches. Numeric text such as "2" and comma-joined flag
            // names never match here, even though Enum.Parse would accept them.
            foreach(T enumValue in Enum.GetValues(typeof(T)))
            {
                if (enumValue.ToString().ToLower() == Value.ToString(CultureInfo.InvariantCulture).ToLower())
                {
                    return true;
                }
            }

            return false;
        }

    }

    // NOTE: Only add fields and display names as needed
    //    -"public const string" fields should only be used if the resource name is not shown in the GUI.
    //    -"public static readonly string" should be used if the respource name is displayed in the GUI.
    //    -Any fields added to this file must be used somewhere else in the project (for example,
    //     we do not want to have fields that refer to old resources or resources that do not yet exist)

    public static class CyDcResourceDisplayNames
    {
        public const string NAME_FLASH = "Flash";
        public const string NAME_EEPROM = "EEPROM";
        public const string NAME_SRAM = "SRAM";
        public const string NAME_TOTAL_P_TERM = "Total P-terms";
        public const string NAME_DIGITAL_CLOCKS = "Digital Clocks";
        public const string NAME_ANALOG_CLOCKS = "Analog Clocks";
        public const string NAME_INTERRUPTS = "Interrupts";
        public const string NAME_DELTA_SIGMA_ADC = "Delta-Sigma ADC";
        public const string NAME_VIDAC = "VIDAC";
        public const string NAME_8_BIT_IDAC = "8-bit IDAC";
        public const string NAME_7_BIT_IDAC = "7-bit IDAC";
        public const string NAME_DECIMATOR = "Decimator";
        public const string NAME_TIMER = "Timer";
        public const string NAME_SAR_ADC = "SAR ADC";
        public const string NAME_CAPSENSE_BUFFER = "CapSense Buffers";
        public const string NAME_HALF_UAB = "UAB Channels";
        public const string NAME_CRYPTO = "Crypto";
        public const string NAME_VREF = "Voltage References";
        public const string NAME_DIE_TEMP = "Die Temp";
        public const string NAME_SCB = "Serial Communication (SCB)";
        public const string NAME_SEGMENT_LCD = "Segment LCD";
        
        public const string NAME_BLE = "BLE";
        public const string NAME_USB_POWER_DELIVERY = "USB Power Delivery";
        public const string NAME_AMUX = "Analog Muxes";
        public const string NAME_SAR_MUX = "SAR Muxes";
        public const string NAME_SMARTIO = "Smart IO Ports";

        public const string NAME_CONTROL_CELLS = "Control Cells";
        public const string NAME_DATAPATH_PARALLEL_OUT = "Datapath Parallel Out";
        public const string NAME_COUNT_7 = "Count7 Cells";
        public const string NAME_CONTROL_REGS = "Control Registers";
        public const string NAME_STATUS = "Status Cells";
        public const string NAME_DATAPATH_PARALLEL_IN = "Datapath Parallel In";
        public const string NAME_ROUTED_COUNT_7 = "Routed Count7 Load/Enable";
        public const string NAME_SYNC_CELLS = "Sync Cells";
        public const string NAME_STATUSI_REGS = "StatusI Registers";
        public const string NAME_STATUS_REGS = "Status Registers";
        public const string NAME_DATAPATH = "Datapath Cells";

        public const string NAME_UNIQUE_P_TERMS = "Unique P-terms";
        public const string NAME_MACROCELLS = "Macrocells";
        public const string NAME_UDB = "UDB";

        public const string NAME_PRECONFIG_BLOCKS = "Pre-configured Blocks";

        /// <summary>
        /// The const fields above are copied into calling code at compile time. These fields are
        /// read from Resource1 when the class is first initialized, so they take whatever Resource1
        /// returns at run time.
        /// </summary>
        public static readonly string NAME_DMA_CHANNELS = Resource1.DMACHANNELS_COUNT;

        public static readonly string NAME_SC_CT_BLOCK = Resource1.ANALOGBLOCKS_COUNT;

        public static readonly string NAME_COMPARATOR = Resource1.COMP_COUNT;

        public static readonly string NAME_OPAMP = Resource1.OPAMP_COUNT;

        public static readonly string NAME_CAN = Resource1.CAN20B_COUNT;

        /// <summary>
        /// Joins the comparator and opamp names with a slash into one combined label.
        /// </summary>
        public static readonly string NAME_OPAMP_COMPARATOR = Resource1.COMP_COUNT + "/" + Resource1.OPAMP_COUNT;

        public static readonly string NAME_I2C = Resource1.I2C_COUNT;

        public static readonly string NAME_TCPWM = Resource1.TIMERCOUNTERPWM_COUNT;

        public static readonly string NAME_DFB = Resource1.DFB_COUNT;

        public static readonly string NAME_USB = Resource1.USB_TYPE;

        public static readonly string NAME_EMIF = Resource1.EMIF_COUNT;

        public static readonly string NAME_LPF = Resource1.LPF_COUNT;

        public static readonly string NAME_CAPSENSE = Resource1.CAPSENSE;        

        public static readonly string NAME_INDSENSE = Resource1.INDSENSE;     

        public const string NAME_SMIF = "Serial Memory Interface";

        public static readonly string NAME_LPCOMP = Resource1.LPCOMP_COUNT;

        public static readonly string NAME_IO = Resource1.IO_COUNT;

        public static readonly string NAME_DAC = Resource1.DAC8_COUNT;
    }
}
