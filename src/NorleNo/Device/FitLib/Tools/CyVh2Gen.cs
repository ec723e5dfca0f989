using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Device.FitLib.Tools
{
    /**
     * <summary>
     * The object oriented portal to writing VHDL code
     * </summary>
     * 
     * <remarks>
     * <para>
     * Writing hard-coded VHDL is tedious and tough to keep coherent. But if you had an
     * object that managed all the text, or provided entities that were specific to
     * VHDL then you would spend less time worrying about the formalities and more time
     * doing what matters. This class is that object.
     * </para>
     * 
     * <para>
     * This writer implements the same anti-raw-string philosopy as the System.CodeDom
     * namespace. However, CodeDom is made for systems that will construct arbitrary code,
     * and is therefore immensely complex to properly implement. VH2 satisfies the 80/20 rule
     * in a simple but straightforward way.
     * </para>
     * 
     * <para>
     * The design is to divide the task of writing VHDL files into phases:
     * <list type="number">
     * <item>
     * Header
     * <description>
     * Things at the top of the file including USE statements, Library imports, 
     * Comments about the generated file, etc.
     * </description>
     * </item>
     * <item>
     * Entity Declaration
     * <description>
     * This block is where you define the inputs and outputs for your VHDL code, and where you 
     * declare VHDL properties for those things.
     * </description>
     * </item>
     * <item>
     * Signals
     * <description>
     * Before you can describe structural or behavioral VHDL you must declare an architecture which
     * will contain all the signals used for communication.
     * </description>
     * </item>
     * <item>
     * Structural VHDL
     * <description>
     * Structural VHDL is where you declare components and compose them by their inputs and outputs
     * directly into statements.
     * </description>
     * </item>
     * </list>
     * </para>
     * 
     * <para>
     * Although users can call these methods in any order, the conventional order is the same as the
     * order I listed them. If you would like to test an implementation, simply call all the methods
     * in sequence.
     * </para>
     * </remarks>
     */
    public class CyVh2Gen : ICyVh2Gen
    {
        // The way this thing indents
        private const string INDENT_AMOUNT = "    ";

        // Indentation Level;
        private int m_indent;

        // The privte writer object
        private TextWriter m_writer;

        public CyVh2Gen(TextWriter writer)
        {
            m_indent = 0;
            m_writer = writer;
        }

        /** Increase the indent level */
        private void IncreaseIndent()
        {
            m_indent++;
        }

        /** Decrease the indent level */
        private void DecreaseIndent()
        {
            if (m_indent > 0)
            {
                m_indent--;
            }
        }

        /** Write the indent string to the output buffer. */
        private void WriteIndent()
        {
            for (int i = 0; i < m_indent; i++)
            {
                m_writer.Write(INDENT_AMOUNT);
            }
        }

        /** Generat the indent string */
        private string Indent()
        {
            // This gives the same text as WriteIndent but as a string, so it can be put inside
            // other strings, such as continued comment lines.
            char[] buff = new char[m_indent * INDENT_AMOUNT.Length];
            for (int i = 0; i < buff.Length; i++)
            {
                buff[i] = ' ';
            }
            return new string(buff);
        }

        /*
         =============================================================================================================
             PUBLIC
         =============================================================================================================
        */

        #region Public Methods

        /**
         * <summary>
         * Generates a VHDL Comment
         * </summary>
         */
        public void WriteComment(string comment, params object[] args)
        {
            // Format runs only when arguments are given, so a comment without arguments can hold
            // literal braces.
            if (args.Length != 0)
            {
                comment = string.Format(comment, args);
            }
            // The first line is indented here too. Each embedded newline is rewritten so that every
            // continued line is indented again and prefixed with "-- ".
            WriteIndent();
            m_writer.WriteLine("-- " + comment.Replace("\n", m_writer.NewLine + Indent() + "-- "));
        }

        /**
         * <summary>
         * Writes a USE statement for importing sub libraries
         * </summary>
         */
        public void WriteUse(string package)
        {
            WriteIndent();
            m_writer.WriteLine("USE {0};", package);
        }

        /**
         * <summary>
         * Writes a VHDL attribute
         * </summary>
         */
        public void WriteAttribute(string target, string type, string name, string value)
        {
            WriteIndent();
            m_writer.WriteLine("ATTRIBUTE {0} OF {1} : {2} IS {3};", name, target, type, value);
        }


        /**
         * <summary>
         * Writes the beginning of an entity declaration
         * </summary>
         * <remarks>
         * After you write all your ports, then call EndEntity
         * </remarks>
         */
        public void BeginEntity(string name, IEnumerable<CyVh2Port> ports)
        {
            WriteIndent();
            m_writer.WriteLine("ENTITY {0} IS", name);
            IncreaseIndent();

            // Start a new port block
            if (ports.GetEnumerator().MoveNext())
            {
                WriteIndent();
            }
            // The tail holds its own newline because WriteList ends without one.
            WriteList("PORT(", ");" + m_writer.NewLine, ";", ConvertAll(ports, p => p.ToString()));

        }

        /**
         * <summary>
         * Write the ending of an entity declaration
         * </summary>
         */
        public void EndEntity(string name)
        {
            DecreaseIndent();
            WriteIndent();
            m_writer.WriteLine("END {0};", name);
        }

        /**
         * <summary>
         * Declares the beginning of a VHDL Architecture
         * </summary>
         * <param name="name">The name of the architecture</param>
         */
        public void BeginArchitecture(string name, string entity)
        {
            WriteIndent();
            m_writer.WriteLine("ARCHITECTURE {0} OF {1} IS", name, entity);
            IncreaseIndent();
        }

        /**
         * <summary>
         * Ends an architecture declaration
         * </summary>
         */
        public void EndArchitecture(string name)
        {
            DecreaseIndent();
            WriteIndent();
            m_writer.WriteLine("END {0};", name);
        }

        /**
         * <summary>
         * Declares a VHDL Signal
         * </summary>
         * <remarks>
         * This call can only be made between BeginArchitecture and EndArchitecture calls
         * </remarks>
         */
        public void WriteSignal(string name, string type)
        {
            WriteIndent();
            m_writer.WriteLine("SIGNAL {0} : {1};", name, type);
        }

        /**
         * <summary>
         * Declares the begin block of a VHDL archetecture
         * </summary>
         * <remarks>
         * This call can only be made between BeginArchitecture and EndArchitecture calls
         * Once this call is made, you can only write device instances
         * </remarks>
         */
        public void Begin()
        {
            // BEGIN is written one level out from the declarations and the statements go back in,
            // which keeps the architecture's overall depth the same.
            DecreaseIndent();
            WriteIndent();
            m_writer.WriteLine("BEGIN");
            IncreaseIndent();
        }
       
        /**
         * <summary>
         * Writes a VHDL Component Instantiation
         * </summary>
         * <remarks>
         * This call can only be made between Begin and EndArchitecture calls
         * </remarks>
         */
        public void WriteInstance(string label, string component, IEnumerable<KeyValuePair<string, string>> generics, IEnumerable<KeyValuePair<string,string>> ports)
        {
            WriteIndent();
            // No newline here, so an instance with no generics and no ports comes out as
            // "label:component;" on one line.
            m_writer.Write("{0}:{1}", label, component);

            IncreaseIndent();

            // A new line is started only when there are generics, and a fresh enumerator is used
            // for each check.
            if (generics.GetEnumerator().MoveNext()) 
            {
                m_writer.WriteLine();
                WriteIndent();
            }
            WriteList("GENERIC MAP(", ")", ",", ConvertAll(generics, g => g.Key + " => " + g.Value));

            if (ports.GetEnumerator().MoveNext())
            {
                m_writer.WriteLine();
                WriteIndent();
            }
            WriteList("PORT MAP(", ")", ",", ConvertAll(ports, p => p.Key + " => " + p.Value));

            DecreaseIndent();

            m_writer.WriteLine(";");
        }

        /**
         * <summary>
         * Writes the beginning of a VHDL Component delcaration
         * </summary>
         * <remarks>
         * This cal can only be made between BeginArchitecture and End Architecture calls
         * Call EndArchitecture to close this code block.
         * </remarks>
         */
        public void BeginComponent(string name, IEnumerable<CyVh2Port> ports)
        {
            WriteIndent();
            m_writer.WriteLine("COMPONENT {0}", name);
            IncreaseIndent();

            if (ports.GetEnumerator().MoveNext())
            {
                // Unlike BeginEntity, this passes the indent inside the head string and skips the
                // whole PORT clause when there are no ports.
                WriteList(Indent() + "PORT (", ");" + m_writer.NewLine, ";", ConvertAll(ports, p => p.ToString()));
            }
        }

        /** Ends a component declaration */
        public void EndComponent()
        {
            DecreaseIndent();
            WriteIndent();
            m_writer.WriteLine("END COMPONENT;");
        }
        #endregion


        /*
         =============================================================================================================
             PRIVATE
         =============================================================================================================
        */

        #region Private Methods

        /** Converts 'array' using 'converter' lazily... I think */
        private static IEnumerable<TOutput> ConvertAll<TInput, TOutput>(IEnumerable<TInput> array, Converter<TInput, TOutput> converter)
        {
            // The conversion is lazy because it uses yield, so each item is converted while
            // WriteList walks it.
            foreach (TInput elem in array) {
                yield return converter(elem);
            }
        }

        /** Private helper for writing VHDL lists */
        private void WriteList(String head, String tail, String separator, IEnumerable<String> items)
        {
            // Separators go between items only, with none after the last, which fits VHDL port and
            // map lists. An empty list writes nothing at all, not even the head or tail.
            IEnumerator<string> enumItems = items.GetEnumerator();
            // Is this structure really clear..., I'd write this differently if python had one for-loop system.
            if (enumItems.MoveNext())
            {
                m_writer.WriteLine(head);
                IncreaseIndent();
                bool finished = false;
                while (!finished)
                {
                    WriteIndent();
                    m_writer.Write(enumItems.Current);
                   
                    if (enumItems.MoveNext())
                    {
                        m_writer.WriteLine(separator);
                    }
                    else
                    {
                        finished = true;
                    }
                }
                m_writer.Write(tail);
                // The indent is reduced after the tail is written, and the tail itself does not
                // call WriteIndent.
                DecreaseIndent();
            }
        }
        #endregion

        // VHDL Formatter methods

        #region Formatting Methods
        /**
         * <summary>
         * Converts a boolean into a VHDL Bit
         * </summary>
         */
        static public string FormatBit(Boolean value)
        {
            return value ? "'1'" : "'0'";
        }

        /**
         * <summary>
         * Converts an integer into it's string
         * </summary>
         */
        static public string FormatInt(Int32 value)
        {
            return value.ToString();
        }

        /** Hex Digits */
        private static char[] HEXDIGITS = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /**
         * <summary>
         * Converts bytes into VHDL Bit Strings
         * </summary>
         */
        static public string FormatBitString(UInt64 value, Int32 count)
        {
            // A negative width gives the one-bit string "0". A width of 0 gives the empty string
            // literal.
            if (count < 0)
            {
                return "\"0\"";
            }

            // Widths are capped at 64, because only that many bits exist.
            count = Math.Min(count, 64); // don't allow weird widths...
            StringBuilder result = new StringBuilder(count + 2);

            // shift the LSB above the MSB, because shifting right is easier.
            value <<= 64 - count;

            result.Append('"');
            for (int i = 0; i < count; i++)
            {
                result.Append((value & (1ul << 63)) != 0 ? '1' : '0');
                value <<= 1;
            }
            result.Append('"');
            return result.ToString();
        }

        /**
         * <summary>
         * Formats a number as a VHDL based literal
         * </summary>
         * <remarks>
         * <para>
         * .NET has no methods to convert integers to a string of a different base. This method does that much
         * like Convert.Convert does.
         * </para>
         * </remarks>
         */
        static public string FormatBasedNumber(Int32 value, Int32 baseValue)
        {
            // The base must be 2 to 16 because the digit table has only sixteen entries.
            System.Diagnostics.Trace.Assert(2 <= baseValue && baseValue <= 16);

            StringBuilder backing = new StringBuilder();

            // Handle Sign
            if (value < 0)
            {
                // Negating int.MinValue overflows back to itself. The loop below would then get
                // negative remainders.
                value = -value;
                backing.Append('-');
            }

            // Prepend the base. The final result looks like "#base#value"
            backing.Append(baseValue).Append('#');

            // convert the value into ascii characters corresponding the value in the new base.
            {
                List<char> buff = new List<char>();
                if (value == 0)
                {
                    buff.Add(HEXDIGITS[0]);
                }
                else
                {
                    // Digits come out least significant first and are reversed afterwards. For
                    // example, 10 in base 2 gives "-" absent, "2#1010#".
                    while (value != 0)
                    {
                        int remain;
                        value = Math.DivRem(value, baseValue, out remain);
                        buff.Add(HEXDIGITS[Math.Abs(remain)]);
                    }
                }
                buff.Reverse();
                backing.Append(buff.ToArray());
            }

            // postpend another base delimiter because that's how VHDL formats this.
            backing.Append('#');

            return backing.ToString();
        }

        /** 
         * <summary>
         * Outputs a real value like 1e-3
         * </summary>
         */
        public static string FormatReal(Double value)
        {
            // The "r" format round-trips the value, and the invariant culture keeps the '.'
            // decimal point. The exponent is added because a VHDL real literal needs one here, so
            // 1.5 gives "1.5e0" and 1E-05 is left as it is.
            String stringify = value.ToString("r", System.Globalization.CultureInfo.InvariantCulture);
            if (-1 == stringify.IndexOfAny(new char[] { 'e', 'E' }))
            {
                stringify += "e0";
            }
            return stringify;
        }

        /**
         * <summary>
         * Makes a text string out of a it's equivalent in VHDL.
         * </summary>
         */ 
        public static String FormatString(String value)
        {
            // VHDL escapes a quote inside a string by doubling it.
            return '"' + value.Replace("\"", "\"\"") + '"';
        }

        public static String FormatLit(Object value)
        {
            Type type = value.GetType();

            // Booleans are handled before the IsPrimitive check because they are primitive too and
            // would otherwise print "True". Other primitives are converted with the invariant
            // culture. Null throws.
            if (type == typeof(Boolean))
            {
                return FormatBit((Boolean)value);
            }
            else if (type.IsPrimitive)
            {
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                return FormatString(value.ToString());
            }
        }

        #endregion

        #region Identifier Quoting
        
        /// <summary>
        /// This matches a basic identifier or an already backslash-quoted one, with an optional
        /// "(n)" index and an optional identifier suffix after it.
        /// </summary>
        static readonly Regex ValidIdentifierPattern = new Regex(@"^(?:[A-Za-z_][A-Za-z0-9_]*|\\(?:[^\\]|\\\\)+\\)(?:\(-?[0-9]+\)(?:[A-Za-z_][A-Za-z0-9_]*)?)?$", RegexOptions.Compiled | RegexOptions.Singleline); 
        static readonly Regex IndexPattern = new Regex(@"^(.+?)(\(-?[0-9]+\)([A-Za-z_][A-Za-z0-9_]*)?)?$", RegexOptions.Compiled | RegexOptions.Singleline);

        /**
         * <summary>
         * Escapes a VHDL identifier
         * </summary>
         * <param name="identifier">The identifier to quote.</param>
         * <returns>The quoted identifier</returns>
         * <remarks>
         * <para>
         * Quotes VHDL-93 identifiers if they are unquoted and are not valid VHDL-87 Basic identifiers
         * using backslash quoting.  This method does nothing to quotef VHDL-93 extended
         * identifiers or any identifier that is already surrounded by two backslashes.
         * </para>
         * </remarks>
         */
       public static string EscapeIdentifier(string identifier)
        {
            if (!ValidIdentifierPattern.IsMatch(identifier))
            {
                // The index and the text after it stay outside the quotes, so "a-b(3)x" becomes
                // "\a-b\(3)x". Backslashes inside are doubled.
                Match match = IndexPattern.Match(identifier);
                string ident = match.Groups[1].Value;
                string en = match.Groups.Count > 2 ? match.Groups[2].Value : string.Empty;
                string tail = match.Groups.Count > 3 ? match.Groups[3].Value : string.Empty;

                return '\\' + ident.Replace(@"\", @"\\") + '\\' + en;
            }
            return identifier;
        }

        /**
         * <summary>
         * Removes quotes from an identifier that is surrounded by quotes
         * </summary>
         * <param name="identifier">The identifier</param>
         * <remarks>
         * <para>
         * Removes quotes from a VHDL identifier, if that identifier is surrounded
         * quotes. If the identifier isn't surrounded by quotes it isn't changed.
         * </para>
         * 
         * <para>
         * This method will attempt to remove quotes from a quoted identifier if that
         * identifier is surrounded by two quotes and does not have any quotes within.
         * If the identifier is not surrounded by quotes this method does nothing.
         * </para>
         * 
         * <para>
         * This method is useful for processing user selected identifiers after reading them in
         * from the environment and possibly before they are passed to an ICyInstEdit object.
         * This method should <b>not</b> be used for all identifiers in EDA, because you will
         * have to infer from the value of isLibrary when to convert the identifier and may not
         * realize that the identifier is not a library element until after you have converted
         * it.
         * </para>
         * </remarks>
         */
        public static string TryUnescape(string identifier)
        {
            int length = identifier.Length;
            // An empty string throws here. An identifier that holds an escaped backslash inside is
            // left quoted.
            if (identifier[0] == '\\' && identifier[length - 1] == '\\')
            {
                string middle = identifier.Substring(1, length - 2);
                if (-1 == middle.IndexOf('\\'))
                {
                    identifier = middle;
                }
            }
            return identifier;
        }

        public static String AppendIdentifier(String identifier, String suffix)
        {
            // '\' characters in the suffix must be escaped.
            suffix = suffix.Replace(@"\", @"\\");

            // We must not escape the identifier if it already identifier uses basic identifier escaping
            // because that identifier will also be escaped!
            if (identifier[0] == '\\' && identifier[identifier.Length - 1] == '\\')
            {
                // A suffix added to an already quoted identifier goes inside the closing
                // backslash, so the name is not quoted twice.
                return '\\' + identifier.Substring(1, identifier.Length - 2) + suffix + '\\';
            }
            else
            {
                return EscapeIdentifier(identifier + suffix);
            }
        }

        #endregion

    }

    public class CyVh2Port
    {
        public String Name { get; set; }
        public CyDirection Direction { get; set; }
        public String Type { get; set; }

        public CyVh2Port(String name, CyDirection direction, String type)
        {
            Name = name;
            Direction = direction;
            Type = type;
        }

        private static String FormatDirection(CyDirection dir)
        {
            switch (dir)
            {
                case CyDirection.IN: return "IN";
                case CyDirection.OUT: return "OUT";
                case CyDirection.INOUT: return "INOUT";
                case CyDirection.BUFFER: return "BUFFER";
                default: return dir.ToString();
            }
        }

        public override string ToString()
        {
            return string.Format("{0} : {1} {2}", Name, FormatDirection(Direction), Type);
        }
    }
}
