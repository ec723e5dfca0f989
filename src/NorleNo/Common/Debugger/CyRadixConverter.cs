/*
 * Parses number strings and formats integer and floating values in binary, octal, decimal or hex
 * for display. Binary input with a "0b" prefix is parsed here; other forms go to a shared strict
 * parser. The string SetRadix parses its input by base type and dispatches to the numeric
 * overloads. Signed and floating values end up in the ulong overload, which masks the value to the
 * given bit width, produces the digits, pads them to that width and adds the radix prefix. The
 * narrower parsing overloads reject values that do not fit 32 bits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    public static class CyRadixConverter
    {
        private const string HEX_IDENTIFIER = "0x";
        private const string BINARY_IDENTIFIER = "0b";
        private const string OCTAL_IDENTIFIER = "0";

        /// <summary>
        /// Parses through the long overload and fails if the value does not fit an int, for example
        /// "3000000000".
        /// </summary>
        public static bool TryParseInt(string numberString, out int value)
        {
            value = 0;
            long value2;
            if (!TryParseInt(numberString, out value2))
            {
                return false;
            }
            else if (value2 < Int32.MinValue || value2 > Int32.MaxValue)
            {
                return false;
            }
            else
            {
                value = (int)value2;
                return true;
            }
        }

        public static bool TryParseUnsignedInt(string numberString, out uint value)
        {
            value = 0;
            ulong value2;
            if (!TryParseUnsignedInt(numberString, out value2))
            {
                return false;
            }
            else if (value2 > UInt32.MaxValue)
            {
                return false;
            }
            else
            {
                value = (uint)value2;
                return true;
            }
        }

        public static bool TryParseInt(string numberString, out long value)
        {
            value = 0;
            numberString = numberString.Trim();
            ulong unsignedValue;
            // Only one leading minus is stripped, and what remains must start with an ASCII digit,
            // so "+5" and "--5" fail here.
            bool isNegative = numberString.Length > 0 && numberString[0] == '-';
            if (isNegative)
            {
                numberString = numberString.Substring(1);
            }
            if (numberString.Length == 0 || !CyBasic.IsASCIIDigit(numberString[0]))
            {
                return false;
            }
            if (!TryParseUnsignedInt(numberString, out unsignedValue))
            {
                return false;
            }
            if (isNegative)
            {
                // A negative magnitude may reach 2^63, which becomes Int64.MinValue through the
                // cast and negation in an unchecked context; positive values stop at
                // Int64.MaxValue.
                if (unsignedValue > 0x8000000000000000ul)
                {
                    return false;
                }
                value = -((long)unsignedValue);
                return true;
            }
            else
            {
                if (unsignedValue > 0x7FFFFFFFFFFFFFFFL)
                {
                    return false;
                }
                value = (long)unsignedValue;
                return true;
            }
        }

        public static bool TryParseUnsignedInt(string numberString, out ulong value)
        {
            numberString = numberString.Trim();
            
            // The "0b" form is tried first; anything it rejects, including "0b" alone, falls
            // through to the strict parser.
            if (TryParseBinary(numberString, out value))
            {
                return true;
            }
            else
            {
                return CyBasic.ParseUnsignedLongStrict(numberString, out value);
            }
        }

        private static bool TryParseBinary(string numberString, out ulong value)
        {
            value = 0;
            if (numberString.StartsWith(BINARY_IDENTIFIER, StringComparison.Ordinal) && numberString.Length > BINARY_IDENTIFIER.Length)
            {
                // Digits are read most significant first: "0b101" builds 1, then 2, then 5.
                for (int i = BINARY_IDENTIFIER.Length; i < numberString.Length; ++i)
                {
                    // Overflow is checked before each shift, so parsing fails only when a set bit
                    // is about to leave bit 63; leading zeros are unlimited.
                    if ((value & (1ul << 63)) != 0)
                    {
                        return false;
                    } // else

                    value <<= 1;

                    if (numberString[i] == '1')
                    {
                        value |= 1;
                    }
                    else if (numberString[i] != '0')
                    {
                        return false;
                    }
                } // for
                return true;
            } // else

            return false;
        }

        public static string SetRadix(string num, CyAutoDbgRadix radix, int bits, CyVariableType.BaseType type)
        {
            if (radix == CyAutoDbgRadix.NONE)
            {
                throw new ArgumentException("NONE is not a valid radix", "radix");
            }

            // If the text does not parse for its base type, it is returned unchanged.
            string val = num;
            if (type == CyVariableType.BaseType.FLOAT)
            {
                double doubleVal;
                NumberFormatInfo enUSCulture = NumberFormatInfo.InvariantInfo;
                // The invariant culture is used with thousands separators allowed, so "1,234.5"
                // parses as 1234.5.
                if (Double.TryParse(num, NumberStyles.Float | NumberStyles.AllowThousands , enUSCulture, out doubleVal))
                {
                    // A 64-bit double shows its own bit pattern; a float goes through the
                    // single-precision overload below.
                    val = (bits == 64 && radix != CyAutoDbgRadix.DECIMAL) ? SetRadix(BitConverter.DoubleToInt64Bits(doubleVal), radix, bits, type) : SetRadix(doubleVal, radix, type);
                }
            }
            else if (type == CyVariableType.BaseType.INT)
            {
                long intVal;
                if (TryParseInt(num, out intVal))
                {
                    val = SetRadix(intVal, radix, bits, type);
                }
            }
            else
            {
                ulong uintVal;
                if (TryParseUnsignedInt(num, out uintVal))
                {
                    val = SetRadix(uintVal, radix, bits);
                }
            }

            return val;
        }

        public static string SetRadix(string num, CyAutoDbgRadix radix, CyIntegerSize bits, CyVariableType.BaseType type)
        {
            // The numeric value of the size enum is used as the bit count.
            return SetRadix(num, radix, (int)bits, type);
        }

        // NOTE: Assumes two's complement notation in the long value
        public static string SetRadix(long num, CyAutoDbgRadix radix, int bits, CyVariableType.BaseType type)
        {
            return SetRadix(num, radix, (uint)bits, type);
        }

        public static string SetRadix(ulong num, CyAutoDbgRadix radix, int bits)
        {
            return SetRadix(num, radix, (uint)bits);
        }

        // NOTE: Assumes two's complement notation in the long value
        public static string SetRadix(long num, CyAutoDbgRadix radix, uint bits, CyVariableType.BaseType type)
        {
            if (radix == CyAutoDbgRadix.NONE)
            {
                throw new ArgumentException("NONE is not a valid radix", "radix");
            }

            ulong val;
            bool negate = false;
            // Only a negative INT in decimal is shown with a minus sign. Other negative values are
            // shown by their two's complement bits masked to the width, so -1 at 8 bits gives
            // "0xFF" in hex, and "255" in decimal for a non-INT type.
            if (type == CyVariableType.BaseType.INT
                && num < 0 && radix == CyAutoDbgRadix.DECIMAL)
            {
                negate = true;
                val = (ulong)(-num);
            }
            else
            {
                val = (ulong)num;
            }
            string result = SetRadix(val, radix, bits);

            if (radix == CyAutoDbgRadix.DECIMAL)
            {
                if (negate)
                {
                    result = '-' + result;
                }
            }

            return result;
        }

        public static string SetRadix(ulong num, CyAutoDbgRadix radix, uint bits)
        {
            if (radix == CyAutoDbgRadix.NONE)
            {
                throw new ArgumentException("NONE is not a valid radix", "radix");
            }

            List<char> result = new List<char>();

            ulong val = num;

            if (bits > 0 && bits < 64)
            {
                // Bits above the width are cleared, so 0x1FF at 8 bits becomes 0xFF; a width of 0,
                // or of 64 and above, leaves the value whole.
                val &= (((ulong)1 << ((int)bits)) - 1);
            }

            if (val == 0)
            {
                result.Add('0');
            }
            else
            {
                // The enum's numeric value serves as the base, so each radix value must equal its
                // base. Digits come out least significant first.
                ulong intRadix = (ulong)radix;
                while (val > 0)
                {
                    int rem = (int)(val % intRadix);
                    val /= intRadix;
                    result.Add("0123456789ABCDEF"[rem]);
                } // while
            }

            // Pad out characters to reach number of bits
            int paddedBits;
            // Padding is counted in digits: all bits in binary, ceil(bits/3) in octal,
            // ceil(bits/4) in hex, and just one digit in decimal. For 10 in hex at 16 bits, "A" is
            // padded to "000A" and returned as "0x000A".
            switch (radix)
            {
                case CyAutoDbgRadix.BINARY:
                    paddedBits = (int)bits;
                    break;
                case CyAutoDbgRadix.OCTAL:
                    paddedBits = (int)((bits + 2) / 3);
                    break;
                case CyAutoDbgRadix.HEXADECIMAL:
                    paddedBits = (int)((bits + 3)/ 4);
                    break;
                default:
                    paddedBits = 1;
                    break;
            }

            if (result.Count < paddedBits)
            {
                // The zeros are appended before the reverse, so they end up as leading zeros.
                result.AddRange(new string('0', paddedBits - result.Count));
            }

            result.Reverse();

            string resultStr = new string(result.ToArray());
            switch (radix)
            {
                case CyAutoDbgRadix.BINARY:
                    resultStr = BINARY_IDENTIFIER + resultStr;
                    break;
                case CyAutoDbgRadix.OCTAL:
                    // Octal is marked by a single leading 0 in front of the padded digits, so 8 at
                    // 8 bits gives "0010".
                    resultStr = OCTAL_IDENTIFIER + resultStr;
                    break;
                case CyAutoDbgRadix.HEXADECIMAL:
                    resultStr = HEX_IDENTIFIER + resultStr;
                    break;
                default:
                    break;
            }

            return resultStr;
        }

        public static string SetRadix(long num, CyAutoDbgRadix radix, CyIntegerSize bits, CyVariableType.BaseType type)
        {
            return SetRadix(num, radix, (uint)bits, type);
        }

        public static string SetRadix(double num, CyAutoDbgRadix radix, CyVariableType.BaseType type)
        {
            if (radix == CyAutoDbgRadix.NONE)
            {
                throw new ArgumentException("NONE is not a valid radix", "radix");
            }

            string retVal;
            if (CyAutoDbgRadix.DECIMAL == radix)
            {
                // Decimal prints the double's own value with the general format and the invariant
                // culture, so the width is not used.
                retVal = num.ToString("g", CultureInfo.InvariantCulture);
            }
            else
            {
                // Packing double into long
                byte[] arr = BitConverter.GetBytes((float)num);
                
                // The value is taken as a single-precision float, and its four bytes are formatted
                // as a 32-bit integer.
                var longVal = BitConverter.ToInt32(arr, 0); 
                
                retVal = SetRadix(longVal, radix, CyIntegerSize.INT, type);
            }

            return retVal;
        }
    }
}
