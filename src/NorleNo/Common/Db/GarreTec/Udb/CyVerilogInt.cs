/*
 * Holds an unsigned integer of up to 32 bits with an explicit width, and converts between it and
 * Verilog-style literals such as 8'b11001010. Parsing runs the text through CyUDBVerilogLexer,
 * accepts one number token, and splits it into width, base and digits. Formatting writes the
 * width, a base marker and digits, zero-padded to the width for hex, octal and binary. The raw
 * value is stored unmasked, and Value applies the width mask on every read, so changing Width
 * changes Value. NormalizeVerilogInt chains parsing and formatting and returns the input unchanged
 * when it does not parse.
 */
namespace NorleNo.Common.Db.GarreTec.Udb {
    using NorleNo.Common.Base;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;

    [Guid("8344d8b5-64ca-40e2-aa64-984b86771be1"), CyTypeMapper, CySerializable]
    public class CyVerilogInt : ICyWidthRestrictedVerilogInt, ICyPropertyDataSource {

        #region Static Members
        [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
        public enum CyFormat : int {
            NONE = 0,
            Hex  = 16,
            Dec  = 10,
            Oct  =  8,
            Bin  =  2
        }
        /// <summary>
        /// This is both the largest width a literal may declare and the point at or above which
        /// Value masks nothing.
        /// </summary>
        private const uint MAX_WIDTH = 32;
        private const uint DEFAULT_WIDTH = 32;
        private const CyFormat DEFAULT_FORMAT = CyFormat.Dec;

        /// <summary>
        /// Accepts a base letter in either case. An unknown letter sets err and still returns Dec,
        /// so callers must check err rather than the returned format.
        /// </summary>
        public static CyFormat GetFormat(char format, out CyErr err) {
            err = CyErr.Ok;
            switch(format) {
            case 'h':
            case 'H':
                return CyFormat.Hex;
            case 'd':
            case 'D':
                return CyFormat.Dec;
            case 'o':
            case 'O':
                return CyFormat.Oct;
            case 'b':
            case 'B':
                return CyFormat.Bin;
            default:
                break;
            }

            err = new CyErr("Invalid base " + format);
            return CyFormat.Dec;
        }

        /// <summary>
        /// Any exception thrown while lexing, indexing or converting is caught and returned as the
        /// error result. A successful result needs exactly one number token followed by EOF.
        /// </summary>
        public static CyRsltOrErr<CyVerilogInt> CreateFromVlogLiteral(string expr) {
            CyVerilogInt result = null;

            try {
                var lexer = new CyUDBVerilogLexer(new StringReader(expr));
                yytokentype token;
                while((token = lexer.get_token()) != yytokentype.EOF) {
                    switch (token) {
                        case yytokentype.VL_INTEGER_NUM:
                        case yytokentype.VL_BIT_STRING: {
                            // A second number token means the text holds more than one literal, so
                            // it is rejected.
                            if(result != null) {
                                return new CyRsltOrErr<CyVerilogInt>(GetError(expr));
                            }

                            int index;
                            string integerString = lexer.yytext();
                            // Underscores are digit separators; for example "16'hFF_FF" becomes
                            // "16'hFFFF".
                            integerString = integerString.Replace("_","");

                            int start;
                            int width;
                            CyFormat format;
                            switch (index = integerString.IndexOf('\'')) {
                                // No apostrophe means a plain decimal of width 32; for example
                                // "42" parses to width 32 with value 42.
                                case -1:
                                    start = 0;
                                    width = (int)DEFAULT_WIDTH;
                                    format = DEFAULT_FORMAT;
                                    break;
                                // A leading apostrophe, as in "'hFF", keeps the default width of
                                // 32. The base letter is the next character, and the digits start
                                // after it.
                                case 0: {
                                    width = (int)DEFAULT_WIDTH;
                                    CyErr err;
                                    format = GetFormat(integerString[index + 1], out err);
                                    if (err.IsNotOk) {
                                        return new CyRsltOrErr<CyVerilogInt>(err);
                                    }
                                    start = index+2;
                                    break;
                                }
                                // For "8'b1010", the width string is "8", the base letter 'b'
                                // gives Bin, and the digits begin at index 3.
                                default: {
                                    var widthString = integerString.Remove(index);
                                    if (
                                        !uint.TryParse(widthString, out var parseWidth)
                                        || parseWidth == 0
                                    ) {
                                        // A width that is not an unsigned number, or is zero, is
                                        // rejected.
                                        return new CyRsltOrErr<CyVerilogInt>(new CyErr(
                                            "Invalid width " + widthString
                                        ));
                                    }

                                    width = (int)parseWidth;
                                    // For example, "33'h1" is rejected here, while "32'h1" is
                                    // accepted.
                                    if (width > MAX_WIDTH) {
                                        return new CyRsltOrErr<CyVerilogInt>(new CyErr(
                                            "Width must be " + MAX_WIDTH + " or fewer bits"
                                        ));
                                    }

                                    CyErr err;
                                    format = GetFormat(integerString[index + 1], out err);
                                    if (err.IsNotOk) {
                                        return new CyRsltOrErr<CyVerilogInt>(err);
                                    }
                                    start = index+2;
                                    break;
                                }
                            }
                            // Whitespace between the base letter and the digits is skipped, as in
                            // "8'h FF". Running past the end throws, and the catch returns that as
                            // an error.
                            while(Char.IsWhiteSpace(integerString[start])) {
                                start++;
                            }

                            var rawValue = integerString.Substring(start);
                            // Digits beyond the width are kept in the raw value. For example,
                            // "4'hFF" stores 255, and Value then reads 15. Decimal text larger
                            // than uint's range throws, and the catch reports it.
                            var value = System.Convert.ToUInt32(rawValue, (int)format);
                            result = new CyVerilogInt((uint)width, value);
                            break;
                        }
                        default:
                            // Any other token fails, and the error message quotes that token's
                            // text.
                            return new CyRsltOrErr<CyVerilogInt>(GetError(lexer.yytext()));
                    }
                }
            } catch(Exception e) {
                return new CyRsltOrErr<CyVerilogInt>(e);
            }

            // Text with no number token at all ends here.
            if(result == null) {
                return new CyRsltOrErr<CyVerilogInt>(new CyErr("No value specified"));
            }

            return new CyRsltOrErr<CyVerilogInt>(result);
        }

        /// <summary>
        /// An error already in expr is passed on unchanged, without parsing.
        /// </summary>
        public static CyRsltOrErr<CyVerilogInt> CreateFromVlogLiteral(CyRsltOrErr<string> expr) {
            if(expr.IsNotOk) {
                return new CyRsltOrErr<CyVerilogInt>(expr.Error);
            }
            return CreateFromVlogLiteral(expr.Value);
        }

        private static CyErr GetError(string val) {
            return new CyErr("Unexpected value: \"" + val + "\". Expected standard decimal or verilog-style integer literal, e.g. 8'b11001010");
        }
        #endregion

        /// <summary>
        /// The archive constructor leaves width and value at zero.
        /// </summary>
        public CyVerilogInt(CyArchiver ar) {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// RawValue is copied rather than the masked Value, so bits above the width survive the
        /// copy.
        /// </summary>
        public CyVerilogInt(ICyWidthRestrictedVerilogInt src) {
            m_width = src.Width;
            m_value = src.RawValue;
        }

        public CyVerilogInt(uint width, uint value) {
            m_width = width;
            m_value = value;
        }
        public uint Width {
            get {
                return m_width;
            }
            set {
                m_width = value;
            }
        }
        /// <summary>
        /// For width 8 the mask is 0xFF; for width 32 every bit passes. The setter stores the value
        /// unmasked.
        /// </summary>
        public uint Value {
            get {
                uint mask = UInt32.MaxValue;
                if(m_width < MAX_WIDTH) {
                    mask = ~(UInt32.MaxValue << (int)m_width);
                }
                return RawValue & mask;
            }
            set {
                m_value = value;
            }
        }
        public uint RawValue {
            get {
                return m_value;
            }
        }

        /// <summary>
        /// Example: width 8 with raw value 0x1AB in Hex gives Value 0xAB and (8+3)/4 = 2 digits, so
        /// the result is "8'hAB". Decimal output is not padded.
        /// </summary>
        public string ToString(CyFormat fmt) {
            string headerKey = "";
            string header = Width.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string value = "";

            switch (fmt) {
                case CyFormat.Dec:
                    headerKey = "'d";
                    value = Value.ToString("D");
                    break;
                case CyFormat.Hex:
                    headerKey = "'h";
                    var largestBit = (Width + 3) / 4;
                    var format = "X" + largestBit;
                    value = Value.ToString(format);
                    break;
                case CyFormat.Oct: {
                    string[] octDigit = {"0","1","2","3","4","5","6","7"};
                    headerKey = "'o";
                    var tmpValue = Value;
                    // Each octal digit covers 3 bits. For width 8 that is 3 digits, so value 5
                    // prints as "8'o005".
                    var digitsCount = (Width + 2) / 3;
                    value = "";
                    for (int i = 0; i < digitsCount; i++) {
                        value = octDigit[tmpValue & 0b111] + value;
                        tmpValue >>= 3;
                    }
                    break;
                }
                case CyFormat.Bin: {
                    string[] bits = {"0","1"};
                    headerKey = "'b";
                    var tmpValue = Value;
                    // One digit is written per bit of width, from the most significant bit down to
                    // the least.
                    var digitsCount = Width;
                    value = "";
                    for (int i = 0; i < digitsCount; i++) {
                        value = bits[tmpValue & 0x1] + value;
                        tmpValue >>= 1;
                    }
                    break;
                }
            }

            return header + headerKey + value;
        }

        public override string ToString() {
            // The default text form is hex, so property displays show values such as "8'hAB".
            return ToString(CyFormat.Hex);
        }

        /// <summary>
        /// Picks byte num counting from the least significant byte of the raw value. For example,
        /// raw 0x12345678 with num 1 gives width 8 and value 0x56.
        /// </summary>
        public ICyWidthRestrictedVerilogInt GetByte(int num) {
            var numBits = 8 * num;
            var tmpVal = m_value >> numBits;
            tmpVal &= 0xFF;
            CyVerilogInt result = new CyVerilogInt(8, tmpVal);
            return result;
        }

        //
        // PropertyTypeEditor data source interface
        //

        object ICyPropertyDataSource.GetValueForProperty() {
            return ToString();
        }

        // If the string can be converted to a valid Verilog integer,
        // returns the equivalent Verilog integer in output format `fmt`.
        // Otherwise, returns expr unmodified.
        public static string NormalizeVerilogInt(string expr, uint width) {
            // This overload always writes hex output with the given width.
            return NormalizeVerilogInt(expr, width, CyFormat.Hex);
        }

        public static string NormalizeVerilogInt(string expr, CyFormat fmt) {
            return NormalizeVerilogInt(expr, null, fmt);
        }

        /// <summary>
        /// A given width replaces the parsed one before formatting. For example, "255" with width 4
        /// parses as 32'd255, becomes width 4, and prints as "4'hF".
        /// </summary>
        public static string NormalizeVerilogInt(string expr, uint? width, CyFormat fmt) {
            var parsed = CreateFromVlogLiteral(expr);
            if (parsed.IsOk) {
                if (width != null) {
                    parsed.Value.Width = (uint)width;
                }
                expr = parsed.Value.ToString(fmt);
            }
            return expr;
        }

        public override bool Equals(object obj) {
            var other = obj as CyVerilogInt;
            // Only the masked Value and the Width are compared, so two 8-bit values whose raw bits
            // differ only above bit 7 are equal. GetHashCode uses the same two parts, which keeps
            // it consistent with this.
            return other != null && Value == other.Value && Width == other.Width;
        }

        public override int GetHashCode() {
            return Value.GetHashCode() ^ Width.GetHashCode();
        }

        uint m_width;
        uint m_value;
    }
}
