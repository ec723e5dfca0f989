/*
 * Converts among hex text, raw bytes, bit arrays and unsigned integers, turns C string literals
 * into text and back, and gathers family IDs from the device catalog. The hex parsers test each
 * character with IsHexDigit before FromHex turns it into a nibble, because FromHex maps any
 * non-hex input to 0. UnescapeCString hands numeric escapes to UnescapeHex and UnescapeOctal,
 * which return the index just past the digits they read so the caller's scan resumes there.
 * MakeCString writes literals in the escape forms UnescapeCString understands. Integers split into
 * bytes least significant first unless BigEndian is asked for, and bit arrays put bit 0 at index
 * 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

using NorleNo.Common.Debugger;

namespace NorleNo.Common.Debugger
{
    public static class ZalroVioUtil
    {
        public const int BITS_PER_BYTE = 8;

        // Hex conversions

        public static bool IsHexDigit(byte val)
        {
            if (0x30 <= val && val < 0x3a)
            {
                return true;  // 0-9
            }
            if (0x41 <= val && val < 0x47)
            {
                return true;  // A-F
            }
            return (0x61 <= val && val < 0x67);  // a-f
        }

        public static bool IsHexDigit(char val)
        {
            if ('0' <= val && val <= '9')
            {
                return true;
            }
            if ('a' <= val && val <= 'f')
            {
                return true;
            }
            return 'A' <= val && val <= 'F';
        }

        /// <summary>
        /// Gives the nibble value of one ASCII hex digit of either case; any other byte yields 0,
        /// the same as '0', so it cannot signal bad input.
        /// </summary>
        public static byte FromHex(byte value)
        {
            if (0x30 <= value && value < 0x3a)
            {
                return (byte)(value - 0x30);
            }
            if (0x41 <= value && value < 0x47)
            {
                return (byte)(10 + value - 0x41);
            }
            if (0x61 <= value && value < 0x67)
            {
                return (byte)(10 + value - 0x61);
            }
            return 0;
        }

        /// <summary>
        /// Same mapping as the byte overload, for chars; anything else, including non-ASCII, yields
        /// 0.
        /// </summary>
        public static byte FromHex(char value)
        {
            if ('0' <= value && value <= '9')
            {
                return (byte)(value - '0');
            }
            if ('a' <= value && value <= 'f')
            {
                return (byte)(10 + value - 'a');
            }
            if ('A' <= value && value <= 'F')
            {
                return (byte)(10 + value - 'A');
            }
            return 0;
        }

        /// <summary>
        /// Packs hex digits into bytes, pairing them from the end so an odd count gets an implicit
        /// leading zero nibble: for "abc" the array has 2 bytes, index 2 sets data[1] to 0x0c,
        /// index 1 ORs in 0xb0 giving 0xbc, and index 0 sets data[0] to 0x0a.
        /// </summary>
        public static void FromHex(byte[] text, out byte[] data)
        {
            data = new byte[(text.Length + 1) / 2];
            for (int index = text.Length - 1; index >= 0; index--)
            {
                // Counting from the end, the 1st, 3rd, ... digits are low nibbles; each low nibble
                // is stored with = before its high partner is ORed in, which is why the loop runs
                // backwards.
                if (((text.Length - index) & 1) == 1)
                {
                    // lower nibble, coded at base address
                    data[index / 2] = FromHex(text[index]);
                }
                else
                {
                    // upper nibble, use existing base address
                    data[(index + 1) / 2] |= (byte)(FromHex(text[index]) << 4);
                }
            }
        }

        /// <summary>
        /// Gives the lowercase ASCII digit for 0-15; larger values come out as '0'.
        /// </summary>
        public static byte ToHex(byte value)
        {
            if (0 <= value && value < 10)
            {
                return (byte)(value + 0x30);
            }
            if (0x0a <= value && value < 16)
            {
                return (byte)(value - 10 + 0x61);
            }
            return 0x30;
        }

        /// <summary>
        /// Writes two lowercase digits per byte, high nibble first, so {0x3F, 0x00} becomes "3f00";
        /// FromHex(byte[]) reverses it.
        /// </summary>
        public static void ToHex(byte[] data, out byte[] text)
        {
            text = new byte[2 * data.Length];
            int index = 0;
            for (int i = 0; i < data.Length; i++)
            {
                byte datum = data[i];
                text[index++] = ToHex((byte)((datum >> 4) & 0xf));
                text[index++] = ToHex((byte)(datum & 0xf));
            }
        }

        /// <summary>
        /// Reads consecutive hex digits from index, most significant first, leaving index on the
        /// first non-hex byte or at the end. With no digit it returns false, value 0 and index
        /// unchanged. Each digit shifts the earlier ones up four bits, so of more than eight digits
        /// only the last eight survive.
        /// </summary>
        public static bool ParseHexNum(List<byte> buf, ref int index, ref uint value)
        {
            bool foundValue = false;
            int packetLength = buf.Count;
            value = 0;

            while (index < packetLength)
            {
                if (!IsHexDigit(buf[index]))
                {
                    break;
                }

                foundValue = true;
                value <<= 4;
                value += FromHex(buf[index]);
                ++index;
            }

            return foundValue;
        }

        /// <summary>
        /// Reads hex digits as byte pairs, first pair least significant, so "3412" gives 0x1234:
        /// "34" fills bits 0-7 and "12" bits 8-15.
        /// </summary>
        public static bool ParseHexNumLittleEndian(List<byte> buf, ref int index, ref uint value)
        {
            bool foundValue = false;
            int packetLength = buf.Count;
            value = 0;
            int sft = 0;

            while (index < packetLength)
            {
                if (!IsHexDigit(buf[index]))
                {
                    break;
                }

                foundValue = true;
                // The first digit of a pair is the high nibble of the current byte, hence the
                // extra shift of 4.
                value += ((uint)FromHex(buf[index]) << (sft + 4));
                ++index;

                // A pair cut short by the end or by a non-hex byte returns false, but index and
                // value keep what was already read.
                if (index >= packetLength)
                {
                    foundValue = false;
                    break;
                }

                if (!IsHexDigit(buf[index]))
                {
                    foundValue = false;
                    break;
                }
                value += ((uint)FromHex(buf[index]) << sft);
                ++index;
                sft += 8;
            }

            return foundValue;
        }

        /// <summary>
        /// Decodes as ASCII and splits on every ':'; empty fields are kept, so "a::b" gives three
        /// parts and an empty buffer gives one empty string.
        /// </summary>
        public static string[] ParseColonDelimitedField(byte[] buf)
        {
            string str = System.Text.Encoding.ASCII.GetString(buf);

            return str.Split(':');
        }

        /// <summary>
        /// HexNumber parsing takes no "0x" prefix but allows surrounding whitespace, and eight
        /// digits fill all 32 bits, so "FFFFFFFF" yields -1; on failure num is 0.
        /// </summary>
        public static bool ParseHexString(string str, out int num)
        {
            return int.TryParse(str, System.Globalization.NumberStyles.HexNumber, null, out num);
        }

        /// <summary>
        /// Builds a little-endian number from at most the first four bytes, so {0x78, 0x56} gives
        /// 0x5678 and any extra bytes are ignored; GetBytes(uint) is its inverse.
        /// </summary>
        public static uint CreateNumber(this byte[] data)
        {
            uint sum = 0;

            for (int i = 0; i < Math.Min(data.Length, 4); ++i)
            {
                sum |= (((uint)data[i]) << (BITS_PER_BYTE * i));
            }

            return sum;
        }
        /// <summary>
        /// Sets bit i when data[i] is true, for at most 32 entries; ConvertToBits(uint, size)
        /// reverses it.
        /// </summary>
        public static uint CreateNumber(bool[] data)
        {
            uint sum = 0;

            for (int i = 0; i < Math.Min(data.Length, 32); ++i)
            {
                sum |= (((uint)(data[i] ? 1 : 0)) << i);
            }

            return sum;
        }

        /// <summary>
        /// Packs eight flags per byte, first flag into bit 0; only whole bytes are made, so 10
        /// flags give one byte and the last two are dropped.
        /// </summary>
        public static byte[] GetBytes(bool[] data)
        {
            int size = data.Length / BITS_PER_BYTE;
            byte[] bytes = new byte[size];
            int bIndex = 0;
            for (int index = 0; index < bytes.Length; index++)
            {
                bytes[index] = (byte)((data[bIndex++]) ? 0x01 : 0x00);
                bytes[index] |= (byte)((data[bIndex++]) ? 0x02 : 0x00);
                bytes[index] |= (byte)((data[bIndex++]) ? 0x04 : 0x00);
                bytes[index] |= (byte)((data[bIndex++]) ? 0x08 : 0x00);
                bytes[index] |= (byte)((data[bIndex++]) ? 0x10 : 0x00);
                bytes[index] |= (byte)((data[bIndex++]) ? 0x20 : 0x00);
                bytes[index] |= (byte)((data[bIndex++]) ? 0x40 : 0x00);
                bytes[index] |= (byte)((data[bIndex++]) ? 0x80 : 0x00);
            }
            return bytes;
        }
        /// <summary>
        /// Least significant byte first: 0x12345678 gives {0x78, 0x56, 0x34, 0x12}.
        /// </summary>
        public static byte[] GetBytes(this uint data)
        {
            return new byte[] { 
                (byte)(data & 0xFF),
                (byte)((data >> BITS_PER_BYTE) & 0xFF),
                (byte)((data >> 2 * BITS_PER_BYTE) & 0xFF),
                (byte)(data >> 3 * BITS_PER_BYTE) };
        }
        /// <summary>
        /// Four bytes in the given byte order: LittleEndian puts the least significant first.
        /// </summary>
        public static byte[] GetBytes(this uint data, NorleNo.Common.Transport.CyDataEncoding encoding)
        {
            byte[] bytes = GetBytes(data);
            // Only BigEndian reverses the array; every other encoding value keeps the
            // little-endian order.
            if (encoding == NorleNo.Common.Transport.CyDataEncoding.BigEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }
        /// <summary>
        /// The cast keeps the bit pattern, so -1 becomes four 0xFF bytes in either order.
        /// </summary>
        public static byte[] GetBytes(this int data, NorleNo.Common.Transport.CyDataEncoding encoding)
        {
            return GetBytes((uint)data, encoding);
        }
        public static byte[] GetBytes(ulong data)
        {
            return new byte[] { 
                (byte)(data & 0x0000FF),
                (byte)((data >> BITS_PER_BYTE*1) & 0xFF),
                (byte)((data >> BITS_PER_BYTE*2) & 0xFF),
                (byte)((data >> BITS_PER_BYTE*3) & 0xFF),
                (byte)((data >> BITS_PER_BYTE*4) & 0xFF),
                (byte)((data >> BITS_PER_BYTE*5) & 0xFF),
                (byte)((data >> BITS_PER_BYTE*6) & 0xFF),
                (byte)((data >> BITS_PER_BYTE*7) & 0xFF),
            };
        }

        /// <summary>
        /// Returns the low size bits of val, bit 0 first; 5 with size 4 gives {true, false, true,
        /// false}.
        /// </summary>
        public static bool[] ConvertToBits(uint val, int size)
        {
            bool[] bits = new bool[size];
            for (int i = 0; i < size; ++i)
            {
                bits[i] = ((val >> i) & 1) > 0;
            }

            return bits;
        }

        /// <summary>
        /// Expands each byte into eight flags, bit 0 first, giving data.Length * 8 entries;
        /// GetBytes(bool[]) packs them back.
        /// </summary>
        public static bool[] ConvertToBits(byte[] data)
        {
            bool[] bits = new bool[data.Length * BITS_PER_BYTE];
            for (int index = 0; index < data.Length; index++)
            {
                for (int bIndex = 0; bIndex < BITS_PER_BYTE; bIndex++)
                {
                    bits[index * BITS_PER_BYTE + bIndex] = (((data[index] >> bIndex) & 0x01) > 0) ? true : false;
                }
            }

            return bits;
        }

        /// <summary>
        /// When searching for memory it is returned as C escaped string.  Unescape it
        /// Returns quotes on outside of string.  For memory it returns \n's inside for embedded '\0'.  So
        /// remove this with regex.
        /// </summary>
        public static string UnescapeCString(string line)
        {
            // Only a line wrapped in double quotes, optionally followed by CR/LF, is unescaped;
            // anything else is returned as given. The greedy group keeps inner quotes, and since
            // '.' does not match '\n', a raw newline inside stops the match.
            Match mat = System.Text.RegularExpressions.Regex.Match(line, @"^""(.*)""[\r\n]*$");
            if (mat.Success)
            {
                line = mat.Groups[1].Value;
                StringBuilder builder = new StringBuilder(line.Length * 2);

                int i = 0;
                while (i < line.Length)
                {
                    char cur = line[i++];
                    // A backslash that ends the text has no escape letter and falls to the else
                    // branch, where it becomes '?'.
                    if ((cur == '\\') && (i < line.Length))
                    {
                        char second = line[i++];
                        switch (second)
                        {
                            case '\\':
                            case '\'':
                            case '"':
                            case '?':
                                builder.Append(second);
                                break;

                            case 'a':  // 0x07 - bell
                                builder.Append('\x07');
                                break;

                            case 'b':  // 0x08 - backspace
                                builder.Append('\x08');
                                break;

                            case 'f':  // 0x0C - form feed
                                builder.Append('\x0C');
                                break;

                            case 'n':  // 0x0A - newline or line feed
                                builder.Append('\x0A');
                                break;

                            case 'r':  // 0x0D - carriage return
                                builder.Append('\x0D');
                                break;

                            case 't':  // 0x09 - horizontal tab
                                builder.Append('\x09');
                                break;

                            case 'v':  // 0x0B - vertical tab
                                builder.Append('\x0B');
                                break;
                            case 'u':   // unicode
                            case 'U':   // unicode
                                i = UnescapeHex(line, i, (second == 'u') ? 4 : 8, builder);
                                break;
                            // \x reads every following hex digit with no limit, so "\x41g" gives
                            // 'A' then 'g'.
                            case 'x':   // hex
                                i = UnescapeHex(line, i, int.MaxValue, builder);
                                break;

                            // Passing i - 1 hands the first digit back to UnescapeOctal, which
                            // reads up to three, so "\101" gives 'A' and "\1234" gives 'S' then
                            // '4'.
                            case '0':  // 0xNN - other control characters; based on being nul-terminated, we allow up to 3 octal digits
                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                                i = UnescapeOctal(line, i - 1, builder);
                                break;

                            // An unknown escape such as "\q" drops both characters.
                            default:
                                break;
                        }
                    }
                    else
                    {
                        builder.Append((cur == '\\') ? '?' : cur);
                    }
                }

                line = builder.ToString(); ;
            }

            return line;
        }

        /// <summary>
        /// Accumulates up to expectedDigits hex digits from i and returns the index after the last
        /// one read; int.MaxValue means no limit.
        /// </summary>
        private static int UnescapeHex(string line, int i, int expectedDigits, StringBuilder sb)
        {
            int value = 0;
            int count = 0;
            while ((i < line.Length) && (count < expectedDigits) && (IsHexDigit(line[i])))
            {
                ++count;
                value <<= 4;
                value |= FromHex(line[i++]);
            }

            try
            {
                // A code point above the Unicode range or in the surrogate range makes
                // ConvertFromUtf32 throw, which is caught and written as '?'.
                sb.Append(((count > 0) && ((count == expectedDigits) || ((expectedDigits == int.MaxValue)))) ? char.ConvertFromUtf32(value) : "?");
            }
            catch (ArgumentOutOfRangeException)
            {
                sb.Append('?');
            }

            return i;
        }

        /// <summary>
        /// idx points at the first octal digit itself; at most three are read, so the value stays
        /// at or below 0777.
        /// </summary>
        private static int UnescapeOctal(string line, int idx, StringBuilder sb)
        {
            int value = 0;
            int count = 0;
            while ((idx < line.Length) && (count < 3) && ((line[idx] >= '0') && (line[idx] <= '7')))
            {
                ++count;
                value <<= 3;
                value |= line[idx++] - '0';
            }

            try
            {
                sb.Append((count > 0) ? char.ConvertFromUtf32(value) : "?");
            }
            catch (ArgumentOutOfRangeException)
            {
                sb.Append('?');
            }

            return idx;
        }

        /// <summary>
        /// Wraps str in quotes; quotes, backslashes and the named control characters get letter
        /// escapes, and other printable ASCII is kept.
        /// </summary>
        public static string MakeCString(string str)
        {
            StringBuilder sb = new StringBuilder(str.Length * 2);
            sb.Append('"');

            for (int i = 0; i < str.Length; ++i)
            {
                char c = str[i];
                switch (c)
                {
                    case '"':
                        sb.Append("\\\"");
                        break;

                    case '\\':
                        sb.Append("\\\\");
                        break;

                    case '\x07':  // 0x07 - bell
                        sb.Append("\\a");
                        break;

                    case '\x08':  // 0x08 - backspace
                        sb.Append("\\b");
                        break;

                    case '\x0C':  // 0x0C - form feed
                        sb.Append("\\f");
                        break;

                    case '\x0A':  // 0x0A - newline or line feed
                        sb.Append("\\n");
                        break;

                    case '\x0D':  // 0x0D - carriage return
                        sb.Append("\\r");
                        break;

                    case '\x09':  // 0x09 - horizontal tab
                        sb.Append("\\t");
                        break;

                    case '\x0B':  // 0x0B - vertical tab
                        sb.Append("\\v");
                        break;

                    default:
                        if ((c >= ' ') && (c <= '~'))
                        {
                            sb.Append(c);
                        }
                        else if (c <= 0xff)
                        {
                            // Other chars up to 0xFF become three padded octal digits, so '\0'
                            // gives "\000"; the fixed width keeps a following digit out of the
                            // escape, since the reader stops after three.
                            sb.Append('\\').Append(Convert.ToString(c, 8).PadLeft(3, '0'));
                        }
                        else
                        {
                            sb.AppendFormat(@"\u{0:X4}", (int)c);
                        }
                        break;
                }
            }

            sb.Append('"');

            return sb.ToString();
        }

        /// <summary>
        /// Looks up each named architecture in the application's device catalog, skipping unknown
        /// names, and collects the low byte of the silicon ID of every device on every die; the set
        /// drops duplicates, and no names give an empty set.
        /// </summary>
        public static ISet<ushort> FindFamilyIdsForArch(params string[] archNames)
        {
            var retVal = new HashSet<ushort>();
            var catalog = NorleNo.Common.Db.DeviceDb.Catalog.CyDcPlugin.GetAppPlugin().DeviceCatalog;

            foreach (var archName in archNames)
            {
                var arch = catalog.GetHardwareArchitecture(archName);
                if (arch != null)
                {
                    foreach (var die in arch.HardwareDies)
                    {
                        foreach (var device in die.GetDevices())
                        {
                            retVal.Add((ushort)(device.GetSiliconID() & 0xff));
                        }
                    }
                }
            }

            return retVal;
        }
    }
}
