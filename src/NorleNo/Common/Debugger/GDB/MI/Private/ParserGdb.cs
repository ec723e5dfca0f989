using System;
using System.Collections.Generic;
using System.Text;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    /// <summary>
    /// Corresponds roughly to a dictionary in which the keys are strings and the values either
    /// strings or CyGdbResult instances
    /// </summary>
    public class CyGdbResult
    {
        public CyGdbResult()
        {
            m_members = new Dictionary<string, CyGdbValue>();
        }

        public int Count
        {
            get { return m_members.Count; }
        }

        /// <summary>
        /// Convert to a string suitable for display
        /// </summary>
        public override string ToString()
        {
            string str = "{";
            foreach (string s in m_members.Keys)
            {
                if (str.Length > 1)
                    str += ", ";
                str += s;
                str += "=";
                str += m_members[s].ToString();
            }
            str += "}";
            return str;
        }

        /// <summary>
        /// Parses str into this object, where the string is of the form follow:
        /// members[,Result]
        /// 
        /// Members are of the form:
        /// name "=" value
        /// </summary>
        /// <param name="str">string to parse</param>
        public CyErr Parse(string str)
        {
            int n = 0;

            // A reply carrying the "invalid while running" marker anywhere is reported as that
            // error before any parsing is attempted.
            if (str.Contains(resource.MiInvalidWhileRunning))
                return new CyErr(resource.MiInvalidWhileRunning);

            return Parse(str, ref n);
        }


        /// <summary>
        /// Parses str into this object, where the string is of the form follow:
        /// members[,Result]
        /// 
        /// Members are of the form:
        /// name "=" value
        /// </summary>
        /// <param name="str">string to be parsed</param>
        /// <param name="n">current point in str to start parsing into members</param>
        public CyErr Parse(string str, ref int n)
        {
            // Reparsing replaces all earlier members rather than merging with them.
            m_members.Clear();
            if (n < str.Length && str[n] == '}')
            {
                ++n;
                return CyErr.OK;
            }

            while (n < str.Length)
            {
                CyErr err = ParseOneResult(str, ref n);
                if (err.IsNotOK)
                    return err;

                // A member followed by a comma continues the record; anything else ends it. A
                // closing brace is consumed here so that a nested record returns with n just past
                // its own "}" and the caller resumes after it.
                if (n != str.Length && str[n] == ',')
                    ++n;
                else
                {
                    if (n < str.Length && str[n] == '}')
                        ++n;
                    // Stopping on any other character is not an error, so trailing text after the
                    // last member is silently left unparsed and n points at it.
                    break;
                }
            }

            return CyErr.OK;
        }


        /// <summary>
        /// Returns whether this result has a member with name name
        /// </summary>
        public bool Contains(string name)
        {
            return m_members.ContainsKey(name);
        }

        /// <summary>
        /// Returns whether member with name name is a string
        /// </summary>
        public bool IsString(string name)
        {
            if (!m_members.ContainsKey(name))
                return false;

            return m_members[name].IsString;
        }

        /// <summary>
        /// Returns whether member with name name is an integer
        /// </summary>
        public bool IsInteger(string name)
        {
            if (!m_members.ContainsKey(name))
                return false;

            return m_members[name].IsInteger;
        }

        /// <summary>
        /// Returns whether member with name name is a hexidecimal unsigned long
        /// </summary>
        public bool IsHexUlong(string name)
        {
            if (!m_members.ContainsKey(name))
                return false;

            return m_members[name].IsHexUlong;
        }

        /// <summary>
        /// Returns whether member with name name is another result
        /// </summary>
        public bool IsResult(string name)
        {
            if (!m_members.ContainsKey(name))
                return false;

            return m_members[name].IsResult;
        }

        /// <summary>
        /// Returns whether member with name name is a list of values
        /// </summary>
        public bool IsValueList(string name)
        {
            if (!m_members.ContainsKey(name))
                return false;

            return m_members[name].IsValueList;
        }

        /// <summary>
        /// Returns whether member with name name is a list of results
        /// </summary>
        public bool IsResultList(string name)
        {
            if (!m_members.ContainsKey(name))
                return false;

            return m_members[name].IsResultList;
        }

        /// <summary>
        /// Returns the member with name name
        /// </summary>
        public CyGdbValue this[string name]
        {
            get { return m_members[name]; }
        }

        /// <summary>
        /// Extracts one result from str starting at str[n] and placing the position of the next character after
        /// the result into n
        /// </summary>
        private CyErr ParseOneResult(string str, ref int n)
        {
            SkipSpaces(str, ref n);

            //
            // Get the name
            CyErr err;
            string name;
            err = ExtractName(str, ref n, out name);
            if (err.IsNotOK)
                return err;

            SkipSpaces(str, ref n);

            //
            // Need the "=" sign
            if (n == str.Length || str[n] != '=')
                return new CyErr(resource.MiResponseNoEqual);
            ++n;

            //
            // Get the value
            CyGdbValue value;
            err = ParseValue(str, ref n, out value);
            if (err.IsNotOK)
                return err;

            // Save it in our dictionary
            m_members[name] = value;

            SkipSpaces(str, ref n);

            return CyErr.OK;
        }

        /// <summary>
        /// Skips spaces starting at str[n], incrementing n until there are no more spaces
        /// </summary>
        private void SkipSpaces(string str, ref int n)
        {
            while (n < str.Length && Char.IsWhiteSpace(str[n]))
                ++n;
        }

        /// <summary>
        /// Returns whether the character ch is valid as the first character of a name
        /// </summary>
        private bool IsValidInitialNameChar(char ch)
        {
            return Char.IsLetter(ch) || ch == '_';
        }

        /// <summary>
        /// Returns whether the character ch is valid as the second or subsequent characters of a name
        /// </summary>
        private bool IsValidNameChar(char ch)
        {
            return Char.IsLetterOrDigit(ch) || ch == '_' || ch == '-';
        }

        /// <summary>
        /// extracts the name from str starting at str[n] and placing the results in returned string name.
        /// Positions n to just after name
        /// </summary>
        private CyErr ExtractName(string str, ref int n, out string name)
        {
            CyErr err = CyErr.OK;
            name = string.Empty;

            // Also fails when n is already at the end, which happens when a record or list ends
            // straight after a comma.
            if (n >= str.Length || !IsValidInitialNameChar(str[n]))
                return ERR_InvalidName;

            // A name must start with a letter or underscore; later characters may also be digits
            // or hyphens, so "thread-id" and "bkpt_1" are single names.
            name += str[n++];
            while (n < str.Length && IsValidNameChar(str[n]))
                name += str[n++];

            return err;
        }


        /// <summary>
        /// Skips the quoted string starting at str[cur], placing the position of its closing quote (") 
        /// into cur
        /// </summary>
        private CyErr SkipString(string str, ref int cur)
        {
            // cur must already be inside the string; only the opening quote is checked, not the
            // bounds.
            if (str[cur] != '"')
                return new CyErr(resource.MiResponseCatchAll);

            ++cur;
            while (cur < str.Length)
            {
                // A backslash always consumes the next character, so an escaped quote does not end
                // the string.
                if (str[cur] == '\\')
                {
                    ++cur;
                    if (cur == str.Length)
                        return new CyErr(resource.MiResponseTrailingBackslashInString);
                    else
                        ++cur;
                }
                else if (str[cur] == '"')
                    return CyErr.Ok;
                else
                    ++cur;
            }

            return new CyErr(resource.MiResponseUnterminatedValue);
        }

        /// <summary>
        /// Finds the closing bracket of the list that starts a str[cur]. Placing the position
        /// in variable finish. Assumes str[cur] is an opening bracket of a list
        /// </summary>
        private CyErr FindPairedBracket(string str, int cur, out int finish)
        {
            CyErr err = CyErr.OK;
            finish = cur;

            // Brackets inside quoted strings are skipped, so "[a]" inside a string value does not
            // change the depth count.
            int numOpen = 0;
            while (cur < str.Length)
            {
                if (str[cur] == '[')
                {
                    ++numOpen;
                    cur++;
                }
                else if (str[cur] == ']')
                {
                    ++cur;
                    --numOpen;
                    if (numOpen == 0)
                    {
                        // finish is one past the matching "]". For "[x]" starting at 0, finish is
                        // 3.
                        finish = cur;
                        return err;
                    }
                }
                else if (str[cur] == '"')
                {
                    err = SkipString(str, ref cur);
                    if (err.IsNotOK)
                        return err;
                    cur++;
                }
                else
                    ++cur;
            }

            // Reached when the input ends before the depth returns to zero.
            return new CyErr(resource.MiResponseMissingClosingBracker);
        }

        /// <summary>
        /// Extracts a value starting at str[n] and moving n so that it is one past the last character of the string
        /// after value
        /// </summary>
        private CyErr ParseValue(string str, ref int n, out CyGdbValue value)
        {
            CyErr err = CyErr.OK;
            value = null;

            // Indexes str[n] without a bounds check, so callers must guarantee n is inside the
            // string, for example not directly after a trailing "=".
            if (str[n] == '{')
            {
                ++n; //skip bracket
                CyGdbResult result = new CyGdbResult();
                // The nested Parse stops after the matching "}" and reuses this same n, so the
                // caller continues from there.
                err = result.Parse(str, ref n);
                if (err.IsOk)
                    value = new CyGdbValue(result);
            }
            else if (str[n] == '"')
            {
                StringBuilder sb = new StringBuilder();

                ++n; //skip quote
                while (n < str.Length && str[n] != '"')
                {
                    if (str[n] == '\\')
                    {
                        ++n;
                        if (n == str.Length)
                        {
                            err = new CyErr(resource.MiResponseTrailingBackslashInString);
                            break;
                        }
                        switch (str[n])
                        {
                            case '"':
                                sb.Append('"');
                                break;
                            case '\\':
                                sb.Append('\\');
                                break;
                            case 't':
                                sb.Append('\t');
                                break;
                            case 'n':
                                sb.Append('\n');
                                break;
                            default:
                                // Unknown escapes keep just the escaped character, so "\r" becomes
                                // "r".
                                sb.Append(str[n]);
                                break;
                        }
                        ++n;
                    }
                    else if (str[n] == '"')
                    {
                        // This branch is never taken because the loop condition already stops on a
                        // closing quote; the value is built after the loop instead.
                        value = new CyGdbValue(sb.ToString());
                        break;
                    }
                    else
                        sb.Append(str[n++]);
                }

                // Running off the end without a closing quote is an error, but the collected text
                // is still stored in value below.
                if (n == str.Length)
                    err = new CyErr(resource.MiResponseUnterminatedValue);

                ++n; // skip closing quote

                value = new CyGdbValue(sb.ToString());
            }
            else if (str[n] == '[')
            {
                int finish;

                err = FindPairedBracket(str, n, out finish);
                if (err.IsNotOK)
                    return err;

                // finish is one past "]", so the content between the brackets runs from n + 1 for
                // finish - n - 2 characters. For "[a,b]" at n = 0, finish = 5 and the content is
                // "a,b", 3 characters.
                int count = finish - n - 1;
                string subStr = str.Substring(n + 1, count - 1);
                // Moves n past the closing bracket, so list contents are parsed from the substring
                // and never advance n again.
                n = finish;

                // A list is tried first as name=value results; if any element fails, the whole
                // content is reparsed from scratch as bare values. An empty list "[]" gives an
                // empty result list.
                value = new CyGdbValue(CyGdbValue.ListType.ResultList);
                err = ParseResultList(subStr, ref value);
                if (err.IsNotOK)
                {
                    value = new CyGdbValue(CyGdbValue.ListType.ValueList);
                    err = ParseValueList(subStr, ref value);
                }
            }
            else
            {
                err = new CyErr(resource.MiResponseBadValue);
            }

            return err;
        }

        /// <summary>
        /// Extracts result list from str
        /// </summary>
        private CyErr ParseResultList(string str, ref CyGdbValue value)
        {
            CyErr err = CyErr.OK;

            int n = 0;
            while (n < str.Length)
            {
                CyGdbResult subresult = new CyGdbResult();
                err = subresult.ParseOneResult(str, ref n);
                if (err.IsNotOK)
                    break;

                value.AddResult(subresult);

                SkipSpaces(str, ref n);

                // Commas are optional between elements here, and a separator is skipped only once;
                // unlike the record parser, a non-comma does not end the list.
                if (n < str.Length && str[n] == ',')
                    ++n;
            }

            return err;
        }

        /// <summary>
        /// Extracts value list from str
        /// </summary>
        private CyErr ParseValueList(string str, ref CyGdbValue value)
        {
            CyErr err = CyErr.OK;

            int n = 0;
            while (n < str.Length)
            {
                CyGdbValue subvalue;
                err = ParseValue(str, ref n, out subvalue);
                if (err.IsNotOK)
                    break;

                value.AddValue(subvalue);

                SkipSpaces(str, ref n);

                if (n < str.Length && str[n] == ',')
                    ++n;
            }

            return err;
        }

        /// <summary>
        /// Shared by every instance; it is returned directly rather than created per error.
        /// </summary>
        static private CyErr ERR_InvalidName = new CyErr(resource.MiResponseInvalidName);

        /// <summary>
        /// the members this result
        /// </summary>
        private IDictionary<string, CyGdbValue> m_members = null;
    }


    /// <summary>
    /// Corresponds to a value, where values can be strings, results or lists
    /// </summary>
    public class CyGdbValue
    {
        /// <summary>
        /// Constructs an empty list
        /// </summary>
        public CyGdbValue(ListType ltype)
        {
            // Backed by a list of values or of results; the Is* properties tell them apart by the
            // stored runtime type.
            if (ltype == ListType.ValueList)
                m_value = new List<CyGdbValue>();
            else if (ltype == ListType.ResultList)
                m_value = new List<CyGdbResult>();
        }

        /// <summary>
        /// Constructs a string-valued CyGdbValue
        /// </summary>
        public CyGdbValue(string str)
        {
            m_value = str;
        }

        /// <summary>
        /// Constructs a result-valued CyGdbValue
        /// </summary>
        public CyGdbValue(CyGdbResult result)
        {
            m_value = result;
        }

        /// <summary>
        /// Returns whether is string
        /// </summary>
        public bool IsString
        {
            get { return m_value is string; }
        }

        /// <summary>
        /// Returns whether is an integer (actually assumes decimal integers only)
        /// </summary>
        public bool IsInteger
        {
            get
            {
                if (!IsString)
                    return false;

                int i;
                // Parses with the current culture; hex strings such as "0x1f" are not integers
                // here.
                return Int32.TryParse(String, out i);
            }
        }

        /// <summary>
        /// Is hex unsigned long, of the form 0x[0-9A-Fa-f]*
        /// </summary>
        public bool IsHexUlong
        {
            get
            {
                if (!IsString)
                    return false;

                ulong value;
                return ParseHexULong(String, out value);
            }
        }

        /// <summary>
        /// Is hex byte, of the form 0x[0-9A-Fa-f]*
        /// </summary>
        public bool IsHexByte
        {
            get
            {
                if (!IsString)
                    return false;

                Byte b;
                return ParseHexByte(String, out b);
            }
        }


        /// <summary>
        /// Is result
        /// </summary>
        public bool IsResult
        {
            get { return m_value is CyGdbResult; }
        }

        /// <summary>
        /// Is value list
        /// </summary>
        public bool IsValueList
        {
            get { return m_value is List<CyGdbValue>; }
        }

        /// <summary>
        /// Is result list
        /// </summary>
        public bool IsResultList
        {
            get { return m_value is List<CyGdbResult>; }
        }

        /// <summary>
        /// Returns the string, assumes is string
        /// </summary>
        public string String
        {
            get { return (string)m_value; }
        }

        /// <summary>
        /// Returns the integer, assumes is an integer
        /// </summary>
        public int Integer
        {
            get { return Int32.Parse(String); }
        }

        /// <summary>
        /// Returns the unsigned long, assumes is a hex unsigned long
        /// </summary>
        public ulong HexUlong
        {
            // An unparsable string yields UInt64.MaxValue instead of throwing, because
            // ParseHexULong sets that value before failing.
            get { ulong value; ParseHexULong(String, out value); return value; }
        }

        /// <summary>
        /// Returns the byte, assumes is a hex byte
        /// </summary>
        public Byte HexByte
        {
            // An unparsable string yields 0 instead of throwing.
            get { Byte b; ParseHexByte(String, out b); return b; }
        }

        /// <summary>
        /// Returns the result, assumes is a result
        /// </summary>
        public CyGdbResult Result
        {
            get { return (CyGdbResult)m_value; }
        }
        /// <summary>
        /// Returns list, assumes is value list
        /// </summary>
        public IList<CyGdbValue> ValueList
        {
            get { return (IList<CyGdbValue>)m_value; }
        }

        /// <summary>
        /// Returns list, assumes is result list
        /// </summary>
        public IList<CyGdbResult> ResultList
        {
            get { return (IList<CyGdbResult>)m_value; }
        }

        /// <summary>
        /// Returns character representation of this value
        /// </summary>
        public override string ToString()
        {
            string str = string.Empty;
            if (IsString)
                str = String;
            else if (IsResult)
                str = Result.ToString();
            else if (IsResultList)
            {
                str = "[";
                foreach (CyGdbResult r in ResultList)
                {
                    if (str.Length > 1)
                        str += ", ";
                    str += r.ToString();
                }
                str += "]";
            }
            else if (IsValueList)
            {
                str = "[";
                foreach (CyGdbValue v in ValueList)
                {
                    if (str.Length > 1)
                        str += ", ";
                    str += v.ToString();
                }
                str += "]";
            }

            return str;
        }

        /// <summary>
        /// Adds result to the list, assumes is result
        /// </summary>
        public void AddResult(CyGdbResult r)
        {
            ResultList.Add(r);
        }

        /// <summary>
        /// Adds value to the list, assumes is value
        /// </summary>
        public void AddValue(CyGdbValue v)
        {
            ValueList.Add(v);
        }

        /// <summary>
        /// Parses the string into a hex unsigned long
        /// </summary>
        protected static bool ParseHexULong(string str, out ulong value)
        {
            value = UInt64.MaxValue;
            // Strings shorter than three characters are rejected, so "0x" alone and one- or
            // two-digit hex without a prefix such as "ff" both fail.
            if (str.Length < 3)
                return false;

            //
            // strip a leading 0x or 0X
            if (str.StartsWith("0x") || str.StartsWith("0X"))
                str = str.Substring(2);

            System.Globalization.NumberStyles styles = System.Globalization.NumberStyles.HexNumber;
            if (!UInt64.TryParse(str, styles, null, out value))
                return false;

            return true;
        }

        /// <summary>
        /// Parses the string into a byte
        /// </summary>
        protected bool ParseHexByte(string str, out byte b)
        {
            b = 0;
            if (str.Length < 3)
                return false;

            //
            // make sure string starts with either 0x or 0X
            if (str[0] != '0' || (str[1] != 'x' && str[1] != 'X'))
                return false;

            str = str.Substring(2);

            System.Globalization.NumberStyles styles = System.Globalization.NumberStyles.HexNumber;
            // Only values up to 0xFF fit; "0x100" fails.
            if (!Byte.TryParse(str, styles, null, out b))
                return false;

            return true;
        }

        public enum ListType
        {
            ValueList, 
            ResultList
        };


        private object m_value;
    }
}
