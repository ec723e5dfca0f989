/*
 * Static helpers that turn direction, polarity, signal-type and enable-type enum values into text
 * and that test or flip polarity. InvertPolarity and GetPolarityAsBool both rest on IsPositivePol,
 * so POSITIVE is the only value they treat as positive.
 */
#region Using directives

using System;
using System.Diagnostics;

#endregion

namespace NorleNo.Common.Db.DeviceDb.Arch {
    /// <summary>
    /// Class used to provide consistent representation of various Arch Enums in Device Editor
    /// </summary>
    public static class CyArchBasic
    {
        public static bool IsPositivePol(CyPolarity pol) { return (pol == CyPolarity.POSITIVE); }
        public static bool IsNegativePol(CyPolarity pol) { return (pol == CyPolarity.NEGATIVE); }
        /// <summary>
        /// Anything that is not POSITIVE yields POSITIVE, so a value outside the two named members
        /// also comes back as POSITIVE.
        /// </summary>
        public static CyPolarity InvertPolarity(CyPolarity pol) { return (IsPositivePol(pol) ? CyPolarity.NEGATIVE : CyPolarity.POSITIVE); }

        /// <summary>
        /// True only for POSITIVE; NEGATIVE and any other value give false.
        /// </summary>
        public static bool GetPolarityAsBool(CyPolarity pol) {
            if (IsPositivePol(pol)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each character is tested with Char.IsUpper, so digits and punctuation never make the
        /// result false and an empty string gives true; a null string throws when Length is read.
        /// </summary>
        public static bool IsLower(string s) { for (int i = 0; i < s.Length; ++i) if (Char.IsUpper(s, i)) return false; return true; }

        /// <summary>
        /// Values outside the four named members return "INVALID" instead of failing.
        /// </summary>
        public static string ToString(CyDirection dir) {
            CyDirection from = dir;


            switch (from) {
                case CyDirection.IN:
                    return "IN";
                case CyDirection.OUT:
                    return "OUT";
                case CyDirection.INOUT:
                    return "INOUT";
                case CyDirection.BUFFER:
                    return "BUFFER";
                default:
                    return "INVALID";
            }
        }

        /// <summary>
        /// NEGATIVE renders as "!" and POSITIVE as empty text; any other value raises a Trace.Fail
        /// assertion and then also yields empty text.
        /// </summary>
        public static string ToString(CyPolarity pol) {
            CyPolarity from = pol;

            switch (from) {
                case CyPolarity.NEGATIVE:
                    return "!";
                case CyPolarity.POSITIVE:
                    return "";
                default:
                    Trace.Fail("Invalid polarity");
                    return "";
            }
        }

        /// <summary>
        /// As with directions, unnamed values come back as "INVALID".
        /// </summary>
        public static string ToString(CySignalType dir) {
            CySignalType from = dir;

            switch (from) {
                case CySignalType.UNDEFINED:
                    return "UNDEFINED";
                case CySignalType.DIGITAL:
                    return "DIGITAL";
                case CySignalType.ANALOG:
                    return "ANALOG";
                case CySignalType.EITHER:
                    return "EITHER";
                default:
                    return "INVALID";
            }
        }

        public static string ToString(CyEnableType en) {
            CyEnableType from = en;

            switch (from) {
                case CyEnableType.UNDEFINED:
                    return "UNDEFINED";
                case CyEnableType.LEVEL:
                    return "LEVEL";
                case CyEnableType.RISING_EDGE:
                    return "RISING_EDGE";
                default:
                    return "INVALID";
            }
        }

    }
}
