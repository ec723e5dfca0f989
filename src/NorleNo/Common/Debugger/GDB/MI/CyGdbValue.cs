using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Classs CyGdbValue represents one value from a command.
    /// CyGdbValue object is just a container in which we store a certain value;
    /// the value can be a string, or a list of CyGdbResult objects, 
    /// or a list of CyGdbValue objects, or a CyGdbResult.
    /// </summary>
    internal class CyGdbValue
    {
        /// <summary>
        /// Selects which element type the list constructor allocates.
        /// </summary>
        public enum ListType { ValueList, ResultList }
        private Object m_value;

        /// <summary>
        /// Other values of the enum leave m_value null, so every Is- property then returns false.
        /// </summary>
        public CyGdbValue(ListType ltype)
        {
            if (ltype == ListType.ValueList)
                m_value = new List<CyGdbValue>();
            else if (ltype == ListType.ResultList)
                m_value = new List<CyGdbResult>();
        }
        public CyGdbValue(string str)
        {
            m_value = str;
        }
        public CyGdbValue(CyGdbResult result)
        {
            m_value = result;
        }

        /// <summary>
        /// Propery IsString returns a bool value representing whether the CyGdbValue object is a string.
        /// </summary>
        public bool IsString { get { return m_value is String; } }

        /// <summary>
        /// Propery IsInteger returns a bool value representing whether the CyGdbValue object is a integer.
        /// </summary>
        public bool IsInteger
        {
            get
            {
                if (!IsString)
                    return false;
                int n;
                // Accepts signed values such as "-1"; the standard integer parse of the current
                // culture is used.
                return Int32.TryParse(String, out n);
            }
        }

        /// <summary>
        /// Propery IsHexUlong returns a bool value representing whether the CyGdbValue object is unsigned
        /// long in a hexadecimal representation.
        /// </summary>
        public bool IsHexUlong
        {
            get
            {
                if (!IsString)
                    return false;
                ulong n;
                // Accepts text both with and without a leading "0x".
                return ParseHexULong(String, out n);
            }
        }

        /// <summary>
        /// Propery IsHexByte returns a bool value representing whether the CyGdbValue object is unsigned
        /// byte in a hexadecimal representation.
        /// </summary>
        public bool IsHexByte
        {
            get
            {
                if (!IsString)
                    return false;
                byte n;
                // Requires a "0x" prefix, unlike IsHexUlong.
                return ParseHexByte(String, out n);
            }
        }

        /// <summary>
        /// Propery IsResult returns a bool value representing whether the CyGdbValue object is CyGdbResult.
        /// </summary>
        public bool IsResult
        {
            get { return m_value is CyGdbResult; }
        }

        /// <summary>
        /// Propery IsValueList returns a bool value representing whether the CyGdbValue object is ValueList.
        /// </summary>
        public bool IsValueList
        { get { return m_value is List<CyGdbValue>; } }

        /// <summary>
        /// Propery IsResultList returns a bool value representing whether the CyGdbValue object is ResultList.
        /// </summary>
        public bool IsResultList
        { get { return m_value is List<CyGdbResult>; } }

        /// <summary>
        /// Propery String returns string of the the pointer CyGdbValue object is pointing at.
        /// </summary>
        public string String { get { return (string)m_value; } }

        /// <summary>
        /// Propery Integer returns integer of the the pointer CyGdbValue object is pointing at.
        /// </summary>
        public int Integer { get { return Int32.Parse(String); } }

        /// <summary>
        /// Propery HexUlong returns unsigned long of the the pointer CyGdbValue object 
        /// is pointing at in a hexadecimal representation.
        /// </summary>
        public ulong HexUlong
        {
            get
            {
                ulong n;
                // Parse failure is ignored, so an unparsable string yields ulong.MaxValue, the
                // value set before the attempt.
                ParseHexULong(String, out n);
                return n;
            }
        }

        /// <summary>
        /// Propery HexByte returns an unsigned byte of the the pointer CyGdbValue object 
        /// is pointing at in a hexadecimal representation.
        /// </summary>
        public byte HexByte
        {
            get
            {
                byte b;
                // Parse failure is ignored; an unparsable string yields whatever the parse left in
                // b.
                ParseHexByte(String, out b);
                return b;
            }
        }

        /// <summary>
        /// Propery Result returns CyGdbResult the pointer CyGdbValue object is pointing at.
        /// </summary>
        public CyGdbResult Result { get { return (CyGdbResult)m_value; } }

        /// <summary>
        /// Propery ValueList returns ValueList the pointer CyGdbValue object is pointing at.
        /// </summary>
        public IList<CyGdbValue> ValueList
        { get { return (IList<CyGdbValue>)m_value; } }

        /// <summary>
        /// Propery ResultList returns ResultList the pointer CyGdbValue object is pointing at.
        /// </summary>
        public IList<CyGdbResult> ResultList
        { get { return (IList<CyGdbResult>)m_value; } }

        /// <summary>
        /// A ToString override for a CyGdbValue object.
        /// </summary>
        /// <returns>A string that represents a CyGdbValue object.</returns>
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
        /// Adds a CyGdbResult record to CyGdbResult List object.
        /// </summary>
        /// <param name="r">A CyGdbResult object to be added to the list.</param>
        public void AddResult(CyGdbResult r)
        {
            // Throws an invalid cast exception unless this value was created as a result list.
            ResultList.Add(r);
        }

        /// <summary>
        /// Adds a CyGdbValue record to CyGdbValue List object.
        /// </summary>
        /// <param name="v">A CyGdbValue object to be added to the list.</param>
        public void AddValue(CyGdbValue v)
        {
            ValueList.Add(v);
        }

        protected static bool ParseHexULong(string str, out ulong value)
        {
            value = ulong.MaxValue;
            // Strings shorter than three characters are rejected even without a prefix, so plain
            // "ff" fails while "fff" parses.
            if (str.Length < 3)
                return false;
            // Prefix is optional; "0x1A" and "1A0" both parse.
            if (str.StartsWith("0x") || str.StartsWith("0X"))
                str = str.Substring(2);
            NumberStyles nStyle = NumberStyles.HexNumber;
            if (!ulong.TryParse(str, nStyle, null, out value))
                return false;

            return true;
        }

        protected bool ParseHexByte(string str, out byte b)
        {
            b = 0;
            if (str.Length < 3)
                return false;
            // Prefix is required here. "0xff" gives 255; "0x100" fails because it exceeds a byte.
            if ((str[0] != '0') || (str[1] != 'x' && str[1] != 'X'))
                return false;
            str = str.Substring(2);
            NumberStyles nStyle = NumberStyles.HexNumber;
            if (!byte.TryParse(str, nStyle, null, out b))
                return false;

            return true;
        }
    }
}
