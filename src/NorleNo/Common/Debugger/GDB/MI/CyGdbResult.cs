using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// class CyGdbResult represents one result to a command.
    /// GDB's response to a MI command is typically a ^result record, although the response may be ^error, or various other status lines: 
    /// * <span class="str">"&lt;done&gt;"</span> 
    /// 
    /// CyGdbResult record is just a container in which we store a list of CyGdbValue objects.
    /// </summary>
    internal class CyGdbResult
    {
        /// <summary>
        /// Keys are result names; a repeated name in one record overwrites the earlier value, so
        /// only the last one is kept.
        /// </summary>
        private IDictionary<string, CyGdbValue> m_members;

        /// <summary>
        /// Copied into every nested result by CreateSubResult, so the setting applies at every
        /// depth of one parse.
        /// </summary>
        public bool UseBreakpointResultWorkaround { get; set; }

        /// <summary>
        /// class CyGdbResult represents one result to a command.
        /// </summary>
        public CyGdbResult()
        {
            m_members = new Dictionary<string, CyGdbValue>();
        }

        /// <summary>
        /// Property Count returns counts of CyGdbValue objects stored in the CyGdbResult record.
        /// </summary>
        public int Count
        {
            get
            {
                return m_members.Count;
            }
        }

        /// <summary>
        /// A ToString override for a CyGdbResult object.
        /// </summary>
        /// <returns>A string that represents a CyGdbResult object.</returns>
        public override string ToString()
        {
            string str = "{";
            foreach (string key in m_members.Keys)
            {
                if (str.Length > 1)
                    str += ", ";
                str += key;
                str += "=";
                str += m_members[key].ToString();
            }
            str += "}";

            return str;
        }

        /// <summary>
        /// Parses the the gdb command to a CyGdbResult record.
        /// </summary>
        /// <param name="str">A string of the command.</param>
        /// <returns>A CyErr object that identifies if the parsing fails or not.</returns>
        public CyErr Parse(string str)
        {
            int n = 0;
            // A reply holding the running-state message is returned as that error without being
            // parsed at all.
            if (str.Contains(resource.MiInvalidWhileRunning))
                return new CyErr(resource.MiInvalidWhileRunning);
            // Parsing starts at position 0, so the string must begin directly with a name; a
            // leading result-class token would fail as an invalid name.
            return Parse(str, ref n);
        }

        /// <summary>
        /// Parses the the gdb command to a CyGdbResult record.
        /// </summary>
        /// <param name="str">A string of the command.</param>
        /// <param name="n">An integer which is the position in the string that the parser is currently reading.</param>
        /// <returns>A CyErr object that identifies if the parsing fails or not.</returns>
        public CyErr Parse(string str, ref int n)
        {
            // Members from any earlier parse are discarded, so an instance can be reused but never
            // merges two replies.
            m_members.Clear();
            if (n < str.Length && str[n] == '}')
            {
                n++;
                return CyErr.Ok;
            }
            while (n < str.Length)
            {
                CyErr err = ParseOneResult(str, ref n);
                if (err.IsNotOk)
                {
                    return err;
                }
                // A comma means another result follows; a closing brace ends a nested record
                // opened by ParseValue and is consumed here so the caller resumes after it.
                if (n != str.Length && str[n] == ',')
                    n++;
                else if (n < str.Length && str[n] == '}')
                {
                    n++;
                    break;
                }
                else
                    break;
            }
            // Reached with Ok also when the string is empty, leaving Count at 0.
            return CyErr.Ok;
        }

        /// <summary>
        /// Gets if the the CyGdbValue object exist.
        /// </summary>
        /// <param name="name">The name of the CyGdbValue object.</param>
        /// <returns>A bool value representing whether the CyGdbValue exit in the current object.
        /// Return true if the CyGdbValue object exist.
        /// Otherwize, return false.</returns>
        public bool Contains(string name)
        {
            return m_members.ContainsKey(name);
        }

        /// <summary>
        /// Gets if the corresponding part of the command is a string.
        /// </summary>
        /// <param name="name">The name of the CyGdbValue object.</param>
        /// <returns>A bool value representing whether the corresponding part of the command is a string.
        /// Return true if the it's a string. Otherwise, return false.</returns>
        public bool IsString(string name)
        {
            if (!m_members.ContainsKey(name))
                return false;
            return m_members[name].IsString;
        }

        /// <summary>
        /// Gets if the corresponding part of the command is an integer.
        /// </summary>
        /// <param name="name">The name of the CyGdbValue object.</param>
        /// <returns>A bool value representing whether the corresponding part of the command is an integer.
        /// Return true if the it's an integer. Otherwise, return false.</returns>
        public bool IsInteger(string name)
        {
            if (!m_members.ContainsKey(name))
                return false;
            return m_members[name].IsInteger;
        }

        /// <summary>
        /// Gets if the corresponding part of the command is an hex.
        /// </summary>
        /// <param name="name">The name of the CyGdbValue object.</param>
        /// <returns>A bool value representing whether the corresponding part of the command is an hex.
        /// Return true if the it's an hex. Otherwise, return false.</returns>
        public bool IsHexUlong(string name)
        {
            if (!m_members.ContainsKey(name))
                return false;
            return m_members[name].IsHexUlong;
        }

        /// <summary>
        /// Gets if the corresponding part of the command is a result.
        /// </summary>
        /// <param name="name">The name of the CyGdbValue object.</param>
        /// <returns>A bool value representing whether the corresponding part of the command is a result.
        /// Return true if the it's a result. Otherwise, return false.</returns>
        public bool IsResult(string name)
        {
            if (!m_members.ContainsKey(name))
                return false;
            return m_members[name].IsResult;
        }

        /// <summary>
        /// Gets if the corresponding part of the command is a value list.
        /// </summary>
        /// <param name="name">The name of the CyGdbValue object.</param>
        /// <returns>A bool value representing whether the corresponding part of the command is a value list.
        /// Return true if the it's a value list. Otherwise, return false.</returns>
        public bool IsValueList(string name)
        {
            if (!m_members.ContainsKey(name))
                return false;
            return m_members[name].IsValueList;
        }

        /// <summary>
        /// Gets if the corresponding part of the command is a result list.
        /// </summary>
        /// <param name="name">The name of the CyGdbValue object.</param>
        /// <returns>A bool value representing whether the corresponding part of the command is a result list.
        /// Return true if the it's a result list. Otherwise, return false.</returns>
        public bool IsResultList(string name)
        {
            if (!m_members.ContainsKey(name))
                return false;
            return m_members[name].IsResultList;
        }

        /// <summary>
        /// Property this gets the corresponding CyGdbValue object from a given index.
        /// </summary>
        /// <param name="name"> A string of the name of the CyGdbValue object.</param>
        /// <returns>A CyGdbValue object.</returns>
        public CyGdbValue this[string name]
        {
            get
            {
                return m_members[name];
            }
        }

        /// <summary>
        /// Nested records inherit the workaround flag so junk values inside tuples and lists are
        /// skipped the same way.
        /// </summary>
        private CyGdbResult CreateSubResult()
        {
            return new CyGdbResult() { UseBreakpointResultWorkaround = UseBreakpointResultWorkaround };
        }

        private CyErr ParseOneResult(string str, ref int n)
        {
            SkipSpaces(str, ref n);

            CyErr err;
            string var;
            err = ExtractName(str, ref n, out var);

            if (err.IsNotOk)
                return err;

            SkipSpaces(str, ref n);

            // Every result must be name=value; a bare name or end of input is reported as a
            // missing equals sign.
            if (n == str.Length || str[n] != '=')
                return new CyErr(resource.MiResponseNoEqual);
            n++;

            CyGdbValue val;
            err = ParseValue(str, ref n, out val);
            if (err.IsNotOk)
                return err;

            // Stored before the junk-value skip below, so a failure while skipping still leaves
            // this member recorded.
            m_members[var] = val;

            SkipSpaces(str, ref n);

            // GDB, sometimes returns a break point result with a junk value appended
            // to the result
            if (UseBreakpointResultWorkaround)
            {
                // Only a comma directly followed by an opening brace counts as a junk value; a
                // comma before a name is left for the caller as a normal separator. For
                // ",{a=1},{b=2}" both tuples are parsed and dropped.
                while (n < str.Length - 1 && (str[n] == ',' && str[n + 1] == '{'))
                {
                    // Steps past the comma only; ParseValue consumes the brace itself.
                    n++;

                    CyGdbValue val1;
                    err = ParseValue(str, ref n, out val1);
                    if (err.IsNotOk)
                        return err;

                    // We actually don't record this value
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Spaces are skipped before a name, around the equals sign and after each value, but not
        /// between the equals sign and the value.
        /// </summary>
        private void SkipSpaces(string str, ref int n)
        {
            while (n < str.Length && Char.IsWhiteSpace(str[n]))
                n++;
        }
        private bool IsValidInitialNameChar(char ch)
        {
            return Char.IsLetter(ch) || ch == '_';
        }
        private bool IsValidNameChar(char ch)
        {
            // Hyphens are allowed after the first character, which admits names such as "hw-rwpt".
            return Char.IsLetterOrDigit(ch) || ch == '_' || ch == '-';
        }

        /// <summary>
        /// Shared static instance, so every invalid-name failure returns the same error object.
        /// </summary>
        private static CyErr ERR_InvalidName = new CyErr(resource.MiResponseInvalidName);
        private CyErr ExtractName(string str, ref int n, out string name)
        {
            CyErr ret = CyErr.Ok;
            name = string.Empty;
            // An empty string, or one starting with a digit, hyphen or quote, fails here with
            // nothing consumed.
            if (n >= str.Length || !IsValidInitialNameChar(str[n]))
                return ERR_InvalidName;

            name += str[n++];
            while (n < str.Length && IsValidNameChar(str[n]))
                name += str[n++];

            return ret;
        }

        /// <summary>
        /// Leaves cur on the closing quote, not past it; callers must advance one more position.
        /// </summary>
        private CyErr SkipString(string str, ref int cur)
        {
            // Caller must ensure cur is in range; it is indexed without a bounds check.
            if (str[cur] != '"')
                return new CyErr(resource.MiResponseCatchAll);

            cur++; // skip '"'

            while (cur < str.Length)
            {
                // A backslash skips the next character unread, so an escaped quote never ends the
                // string.
                if (str[cur] == '\\')
                {
                    cur++;
                    if (cur == str.Length)
                        return new CyErr(resource.MiResponseTrailingBackslashInString);
                    cur++;
                }
                else if (str[cur] == '"')
                {
                    return CyErr.Ok;
                }
                else
                    cur++;
            }
            return new CyErr(resource.MiResponseUnterminatedValue);
        }
        /// <summary>
        /// Quoted text is skipped so that brackets inside string values do not change the nesting
        /// depth.
        /// </summary>
        private CyErr FindPairedBracket(string str, int cur, out int finish)
        {
            CyErr ret = CyErr.Ok;

            // finish stays at the start position on every failure path.
            finish = cur;
            int lvl = 0;
            while (cur < str.Length)
            {
                if (str[cur] == '[')
                {
                    lvl++;
                    cur++;
                }
                else if (str[cur] == ']')
                {
                    cur++;
                    lvl--;
                    if (lvl == 0)
                    {
                        // finish is one past the matching closing bracket. For "[a]" starting at
                        // 0, finish is 3.
                        finish = cur;
                        return ret;
                    }
                }
                else if (str[cur] == '"')
                {
                    ret = SkipString(str, ref cur);
                    if (ret.IsNotOk)
                        return ret;

                    cur++; // skip '"'
                }
                else
                    cur++;
            }
            return new CyErr(resource.MiResponseMissingClosingBracker);
        }
        /// <summary>
        /// The character at n is read without a bounds check, so n must be below str.Length on
        /// entry.
        /// </summary>
        private CyErr ParseValue(string str, ref int n, out CyGdbValue value)
        {
            CyErr ret = CyErr.Ok;
            value = null;

            // Created for every value, though it is only used for the brace case.
            CyGdbResult subResult = CreateSubResult();
            if (str[n] == '{')
            {
                n++;
                // The nested Parse consumes up to and including the matching closing brace.
                ret = subResult.Parse(str, ref n);
                if (ret.IsOk)
                    value = new CyGdbValue(subResult);
            }
            else if (str[n] == '"')
            {
                StringBuilder sb = new StringBuilder();
                n++; // skip '"'

                while (n < str.Length && str[n] != '"')
                {
                    if (str[n] == '\\')
                    {
                        n++;
                        if (n == str.Length)
                        {
                            ret = new CyErr(resource.MiResponseTrailingBackslashInString);
                            break;
                        }
                        // Only quote, backslash, t and n are translated; any other escaped
                        // character is kept without its backslash, so "\r" yields "r".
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
                                sb.Append(str[n]);
                                break;
                        }
                        n++;
                    }
                    else if (str[n] == '"')
                    {
                        value = new CyGdbValue(sb.ToString());
                        break;
                    }
                    else
                        sb.Append(str[n++]);
                }
                // Reaching the end without a closing quote is an error, but value is still set
                // below and n moves one past the end of the string.
                if (n == str.Length)
                {
                    ret = new CyErr(resource.MiResponseUnterminatedValue);
                }
                // Skips the closing quote.
                n++;

                // Overwrites the value set inside the loop with the same text, so the string is
                // always returned even when an error is reported.
                value = new CyGdbValue(sb.ToString());
            }
            else if (str[n] == '[')
            {
                // Could be valuelist or resultlist.
                int nFinish;
                ret = FindPairedBracket(str, n, out nFinish);
                if (ret.IsNotOk) return ret;

                // Length of the bracketed text including both brackets. For "[1,2]" at 0: nFinish
                // is 5 and n2 is 4.
                int n2 = nFinish - n - 1;
                // Takes only the text between the brackets; with n2 = 4 this is 3 characters,
                // "1,2". An empty "[]" gives an empty string and an empty list.
                string inner = str.Substring(n + 1, n2 - 1);
                // Moves past the closing bracket before the inner text is parsed, so a parse
                // failure inside still leaves n after the list.
                n = nFinish;

                // First assume that it's a resultlist, then if that doesn't work, go with valuelist

                value = new CyGdbValue(CyGdbValue.ListType.ResultList);
                // A value list such as ["a","b"] fails here because a quote is not a valid name
                // start, which triggers the fallback.
                ret = ParseResultList(inner, ref value);
                if (ret.IsNotOk)
                {
                    // A fresh list is created so that results added before the failure are not
                    // kept.
                    value = new CyGdbValue(CyGdbValue.ListType.ValueList);
                    ret = ParseValueList(inner, ref value);
                }
            }
            else
            {
                ret = new CyErr(resource.MiResponseBadValue);
            }

            return ret;
        }

        /// <summary>
        /// Parses the inner list text from position 0 with its own index, so positions are relative
        /// to the bracketed text.
        /// </summary>
        private CyErr ParseResultList(string str, ref CyGdbValue value)
        {
            CyErr ret = CyErr.Ok;
            int n = 0;

            while (n < str.Length)
            {
                CyGdbResult result = CreateSubResult();
                // Parses a single name=value pair per element, so each list entry becomes its own
                // one-member result.
                ret = result.ParseOneResult(str, ref n);
                if (ret.IsNotOk)
                    break;
                value.AddResult(result);
                SkipSpaces(str, ref n);
                // Separators are optional; anything other than a comma is left for the next
                // element, which then fails as an invalid name.
                if (n < str.Length && str[n] == ',')
                    n++;
            }
            return ret;
        }

        /// <summary>
        /// Each element must begin with a brace, quote or bracket; an unquoted word fails as a bad
        /// value.
        /// </summary>
        private CyErr ParseValueList(string str, ref CyGdbValue value)
        {
            CyErr ret = CyErr.Ok;
            int n = 0;

            while (n < str.Length)
            {
                CyGdbValue val;
                ret = ParseValue(str, ref n, out val);
                if (ret.IsNotOk)
                    break;
                value.AddValue(val);
                SkipSpaces(str, ref n);
                if (n < str.Length && str[n] == ',')
                    n++;
            }

            return ret;
        }
    }
}
