/*
 * Checks keystrokes and parses text for a numeric address field that accepts decimal, octal with a
 * leading 0, and hex with a 0x prefix. ValidateKey returns an empty string to accept a key, or a
 * message saying why the key is refused. Pastes are filtered by running each pasted character
 * through the same check. ParseNumericString picks the radix from the same prefix rules and hands
 * off to ParseHex, ParseOctal or UInt64.TryParse.
 */
using System;
using System.Globalization;

namespace NorleNo.Common.Debugger
{
    internal static class CyNumericTextValidation
    {
        /// <summary>
        /// The rules look only at the first two characters of existingText, not at the caret,
        /// except for a paste, which is checked against the text before selectionStart. Examples:
        /// empty text accepts only a digit; after "0" a key must be 0 to 7, x or X; after "0x" only
        /// hex digits pass; after "12" only digits pass.
        /// </summary>
        public static string ValidateKey(char key, string existingText, int selectionStart)
        {
            string error = String.Empty;
            switch (key)
            {
                // every character in this list is an allowable keyboard edit control on Win32
                case (char)8/*BackSpace*/:
                case (char)127/*Delete*/:
                case (char)24/*Cut*/:
                case (char)3/*Copy*/:
                case (char)26/*Undo*/:
                break;
                default:
                // Key 22 is the paste control code. Each clipboard character is checked as if
                // typed after the text before the caret plus the characters already accepted. The
                // clipboard is then overwritten with only the accepted characters, and an empty
                // error is returned so the paste itself goes ahead. For example, with an empty
                // field and clipboard "0xZ1", the clipboard becomes "0x1".
                if (key == 22)
                {
                    // special handling to filter pasted text
                    string workingText = existingText.Substring(0, selectionStart);
                    string passingChars = string.Empty;
                    char workingChar;

                    string text = CyInterfaceMgr.ClipboardGetText();

                    for (int i = 0; i < text.Length; ++i)
                    {
                        workingChar = text[i];
                        string validateResult = ValidateKey(workingChar, workingText, workingText.Length);
                        if (string.Empty == validateResult)
                        {
                            workingText += workingChar;
                            passingChars += workingChar;
                        }
                    }

                    CyInterfaceMgr.ClipboardSetText(passingChars);

                    break;
                }

                if (existingText.Length == 0)
                {
                    if (!Char.IsDigit(key))
                    {
                        error = zalroviomsg.breakpoint_address_invalid_start;
                    }
                    // else
                    // ok
                }
                else if (existingText.Length == 1)
                {
                    if (existingText[0] == '0')
                    {
                        if (!((key >= '0' && key <= '7') // octal
                            || key == 'x' || key == 'X'))  // hex
                        {
                            error = zalroviomsg.breakpoint_address_invalid_leading0;
                        }
                        // else
                        // ok
                    }
                    else
                    {
                        if (!Char.IsDigit(key))
                        {
                            error = zalroviomsg.breakpoint_address_invalid_decimal;
                        }
                        // else
                        // ok
                    }
                }
                else // existingText.Length > 1
                {
                    if (existingText[0] == '0' && (existingText[1] == 'x' || existingText[1] == 'X'))
                    {
                        // restricted to hex
                        if (!ZalroVioUtil.IsHexDigit(key))
                        {
                            error = zalroviomsg.breakpoint_address_invalid_hex;
                        }
                        // else
                        // ok
                    }
                    else if (existingText[0] == '0')
                    {
                        // Octal only
                        if (!(key >= '0' && key <= '7'))
                        {
                            error = zalroviomsg.breakpoint_address_invalid_octal;
                        }
                        // else
                        // ok
                    }
                    else
                    {
                        if (!Char.IsDigit(key))
                        {
                            error = zalroviomsg.breakpoint_address_invalid_decimal;
                        }
                        // else
                        // ok
                    }
                }
                break;
            }

            return error;
        }

        /// <summary>
        /// A leading 0 followed by x or X means hex, and a leading 0 with more characters means
        /// octal. Anything else, including a lone "0", goes to decimal parsing. For example, "0x1F"
        /// gives 31, "017" gives 15, and "0x" is sent to ParseOctal and fails on the x.
        /// </summary>
        public static bool ParseNumericString(string input, out ulong number)
        {
            bool succeded;

            if (input.Length > 2 && input[0] == '0')
            {
                if (input[1] == 'x' || input[1] == 'X') // hex
                {
                    succeded = ParseHex(input, out number);
                }
                else
                {
                    succeded = ParseOctal(input, out number);
                }
            }
            else
            {
                if (input.Length > 1 && input[0] == '0') // octal
                {
                    succeded = ParseOctal(input, out number);
                }
                else
                {
                    succeded = UInt64.TryParse(input, out number);
                }
            }

            return succeded;
        }

        public static bool ParseHex(string str, out ulong value)
        {
            // value stays at UInt64.MaxValue when the string is too short; a failed TryParse sets
            // it to zero.
            value = UInt64.MaxValue;

            if (str.Length < 3) return false;
            if (str.StartsWith("0x") || str.StartsWith("0X"))
                str = str.Substring(2);
            if (!UInt64.TryParse(str, NumberStyles.HexNumber, null, out value))
                return false;
            return true;
        }

        // format 0nnn (valid chars are 0, 1, ..., 7)
        public static bool ParseOctal(string str, out ulong value)
        {
            bool succeeded = true;
            value = 0;
            UInt64 result = 0;
            int i = 0;
            while (i < str.Length)
            {
                byte b;
                // The byte cast wraps characters below '0' to large values, so the b < 0 test can
                // never be true and b > 7 rejects them. A value that would need more than 64
                // bits is rejected.
                b = (byte)((byte)str[i++] - 48); // ascii to numeric... lets not use char.tostring, parse, etc unecessarily
                if (b < 0 || b > 7 || (result >> 61) != 0)
                {
                    succeeded = false;
                    break;
                }
                // Each digit shifts the result left three bits; for "017" the result goes 0, then
                // 1, then 1*8+7 = 15.
                result = (result << 3) | b;
            }

            // When a character is rejected, value still receives the digits read before it, and
            // false is returned.
            value = result;
            return succeeded;
        }
    }
}
