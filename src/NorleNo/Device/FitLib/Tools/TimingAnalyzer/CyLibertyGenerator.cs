using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// Helper module for dealing with Synopsys Liberty file format (.lib files).
    /// </summary>

    // Sample liberty file:
    /*
	library ("test_lib") {
		include_file("test2_lib.lib")
		cell ("test_cell") {
			pin ("O") {
				direction : output
				timing () {
					timing_type : combinational
					related_pin : "I0, I1"
				}
			}
		}
	}
	*/

    public class CyLibertyGenerator : ICyLibertyGenerator
    {
        // liberty keywords
        public const string CELL = "cell";
        public const string PIN = "pin";
        public const string BUNDLE = "bundle";
        public const string DIRECTION = "direction";
        public const string TIMING_TYPE = "timing_type";
        public const string TIMING_SENSE = "timing_sense";
        public const string RELATED_PIN = "related_pin";
        public const string MEMBERS = "members";
        public const string CLOCK = "clock";
        public const string INPUT = "input";
        public const string INOUT = "inout";
        public const string OUTPUT = "output";
        public const string TIMING = "timing";
        public const string INTRINSIC_RISE = "intrinsic_rise";
        public const string INTRINSIC_FALL = "intrinsic_fall";
        public const string LIBRARY = "library";
        public const string INCLUDE_FILE = "include_file";
        public const string TRUE = "true";
        public const string FALSE = "false";
        public const string COMBINATIONAL = "combinational";
        public const string RISING_EDGE = "rising_edge";
        public const string FALLING_EDGE = "falling_edge";
        public const string SETUP_RISING = "setup_rising";
        public const string SETUP_FALLING = "setup_falling";
        public const string HOLD_RISING = "hold_rising";
        public const string HOLD_FALLING = "hold_falling";
        public const string RECOVERY_RISING = "recovery_rising";
        public const string RECOVERY_FALLING = "recovery_falling";
        public const string REMOVAL_RISING = "removal_rising";
        public const string REMOVAL_FALLING = "removal_falling";
        public const string PRESET = "preset";
        public const string CLEAR = "clear";
        public const string POSITIVE_UNATE = "positive_unate";
        public const string NEGATIVE_UNATE = "negative_unate";
        public const string FUNCTION = "function";
        public const string THREE_STATE_ENABLE = "three_state_enable";
        public const string THREE_STATE_DISABLE = "three_state_disable";
        public const string THREE_STATE_ENABLE_RISE = "three_state_enable_rise";
        public const string THREE_STATE_ENABLE_FALL = "three_state_enable_fall";
        public const string THREE_STATE_DISABLE_RISE = "three_state_disable_rise";
        public const string THREE_STATE_DISABLE_FALL = "three_state_disable_fall";

        // constants
        private const string INDENT_STR = "    ";

        /// <summary>
        /// Create a new Liberty Generator that writes to the given text writer.
        /// </summary>
        /// <param name="writer">the writer to be used</param>
        public static ICyLibertyGenerator Create(TextWriter writer)
        {
            // Returned as the interface so callers see only the generation methods, and the
            // constructor stays private.
            return new CyLibertyGenerator(writer);
        }

        private CyLibertyGenerator(TextWriter writer)
        {
            // The generator does not own the writer; it never flushes or disposes it, so the
            // caller must do so after EndLibrary.
            m_writer = writer;
            m_indentStr = string.Empty;
            m_level = 0;
        }


        private void IncreaseLevel()
        {
            m_level++;
            // The indent string always holds m_level copies of INDENT_STR, e.g. level 2 gives
            // eight spaces; DecreaseLevel trims it by one copy to keep this true.
            m_indentStr += INDENT_STR;
        }

        private void DecreaseLevel()
        {
            // Guarding at zero keeps Substring from being called with a negative length when
            // EndGroup is called more often than BeginGroup.
            if (m_level > 0)
            {
                m_level--;
                m_indentStr = m_indentStr.Substring(0, m_indentStr.Length - INDENT_STR.Length);
            }
        }


        // the TextWriter
        private TextWriter m_writer;

        // indent string - basically indent level many INDENT_STRs
        private string m_indentStr;

        // indent level
        private int m_level;

        #region Liberty Generation Methods

        /// <summary>
        /// The name is written verbatim inside the parentheses, so callers must add quotes
        /// themselves where the Liberty syntax needs a quoted name.
        /// </summary>
        public void BeginGroup(string type, string name)
        {
            m_writer.Write(m_indentStr);
            m_writer.WriteLine("{0} ({1}) {{", type, name);
            // Increasing the level after writing the header means the group's own line stays at
            // the outer indent and its body is indented one step deeper.
            IncreaseLevel();
        }

        public void EndGroup()
        {
            // This test is always true because the level never goes below zero, so an unmatched
            // EndGroup still writes a closing brace at column zero.
            if (m_level >= 0)
            {
                // Decreasing the level before writing the indent puts the closing brace in line
                // with its opening header.
                DecreaseLevel();
                m_writer.Write(m_indentStr);
                m_writer.WriteLine("}");
            }
        }

        /// <summary>
        /// Begins the library group
        /// </summary>
        /// <param name="name">Name of the library</param>
        public void BeginLibrary(string name)
        {
            BeginGroup(LIBRARY, name);
        }

        /// <summary>
        /// Ends the library group
        /// </summary>
        public void EndLibrary()
        {
            // close all opened groups
            for (int i = m_level, j = 0; j < i; j++)
                EndGroup();
        }

        /// <summary>
        /// Unlike the attribute writers, this emits no space or colon, giving e.g.
        /// include_file(x.lib); with the filename written unquoted.
        /// </summary>
        public void IncludeFile(string filename)
        {
            m_writer.Write(m_indentStr);
            m_writer.WriteLine("{0}({1});", INCLUDE_FILE, filename);
        }

        /// <summary>
        /// Writes a complex attribute name value;
        /// </summary>
        /// <param name="name">name of the attribute</param>
        /// <param name="value">value of the attribute</param>
        public void AttrComplex(string name, string value)
        {
            m_writer.Write(m_indentStr);
            m_writer.WriteLine("{0} {1};", name, value);
        }

        /// <summary>
        /// Writes the raw attribute value;
        /// </summary>
        /// <param name="name">name of the attribute</param>
        /// <param name="value">value of the attribute</param>
        public void AttrRaw(string name, string value)
        {
            m_writer.Write(m_indentStr);
            m_writer.WriteLine("{0} : {1};", name, value);
        }

        /// <summary>
        /// Writes the string attribute value, adding quotes around the value
        /// </summary>
        /// <param name="name">name of the attribute</param>
        /// <param name="value">value of the attribute</param>
        public void AttrString(string name, string value)
        {
            // The value is not escaped, so a value containing a double quote yields a malformed
            // string attribute.
            AttrRaw(name, string.Format("\"{0}\"", value));
        }

        /// <summary>
        /// Writes a numeric attribute value
        /// </summary>
        /// <param name="name">name of the attribute</param>
        /// <param name="value">value of the attribute</param>
        public void AttrNum(string name, int value)
        {
            AttrRaw(name, value.ToString());
        }

        /// <summary>
        /// Writes a numeric attribute value
        /// </summary>
        /// <param name="name">name of the attribute</param>
        /// <param name="value">value of the attribute</param>
        public void AttrNum(string name, decimal value)
        {
            AttrRaw(name, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes a numeric attribute value
        /// </summary>
        /// <param name="name">name of the attribute</param>
        /// <param name="value">value of the attribute</param>
        public void AttrNum(string name, double value)
        {
            // The round-trip format keeps every significant digit, so reading the file back gives
            // the same double.
            AttrRaw(name, string.Format(CultureInfo.InvariantCulture, "{0:r}", value));
        }

        /// <summary>
        /// Writes a time attribute value (formatted to 3 decimal places)
        /// </summary>
        /// <param name="name">name of the attribute</param>
        /// <param name="value">value of the attribute</param>
        public void AttrDelay(string name, double value)
        {
            // Delays are rounded to three decimals, e.g. 1.23456 becomes 1.235. The invariant
            // culture is used, so the decimal separator is always a period.
            AttrRaw(name, string.Format(CultureInfo.InvariantCulture, "{0:0.000}", value));
        }

        /// <summary>
        /// Writes a boolean attribute value
        /// </summary>
        /// <param name="name">name of attribute</param>
        /// <param name="value">value of attribute</param>
        public void AttrBool(string name, bool value)
        {
            AttrRaw(name, value ? TRUE : FALSE);
        }

        /// <summary>
        /// Writes a group of members: a complex attribute containing a comma-separated list.
        /// </summary>
        /// <param name="members">collection of member names to be written</param>
        public void WriteMembers(IEnumerable<string> members)
        {
            // write indentation
            m_writer.Write(m_indentStr);

            StringBuilder memberStr = new StringBuilder();
            bool first = true;
            foreach (string member in members)
            {
                // The separator goes before every member except the first, so a list of A, B, C
                // gives "A, B, C" with no trailing comma; an empty list gives "members ();".
                if (first)
                    first = false;
                else
                    memberStr.Append(", ");

                memberStr.Append(member);
            }
            m_writer.WriteLine("{0} ({1});", MEMBERS, memberStr.ToString());
        }

        #endregion

        /// <summary>
        /// Helper method
        /// Make a valid Liberty identifier out of the given string, replacing all invalid characters with underscore '_'. Valid identifier
        /// characters are alphanumeric characters and an underscore.
        /// </summary>
        /// <param name="value">identifier that should be made valid</param>
        /// <returns>the identifier string</returns>
        public static string MakeValidIdentifier(string value)
        {
            StringBuilder identifier = new StringBuilder(value.Length);

            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                // char.IsLetterOrDigit also accepts non-ASCII letters and digits, so those pass
                // through unchanged. Distinct inputs such as "a.b" and "a-b" both map to "a_b", so
                // the results are not guaranteed unique.
                if (char.IsLetterOrDigit(c) || c == '_')
                    identifier.Append(c);
                else
                    identifier.Append('_');    // replace invalid char with underscore
            }
            return identifier.ToString();
        }

        public static void GenTimingArc(ICyLibertyGenerator lib, string type, string relatedPins, double intrinsicRise, double intrinsicFall, string timingSense)
        {
            // The timing group has an empty name and is written as "timing () {".
            lib.BeginGroup(TIMING, string.Empty);
            // A null timing sense leaves the attribute out entirely, so it can be omitted per arc.
            if (timingSense != null)
                lib.AttrRaw(TIMING_SENSE, timingSense);
            lib.AttrRaw(TIMING_TYPE, type);
            lib.AttrString(RELATED_PIN, relatedPins);
            // NaN is used as the "no value" marker, so either intrinsic delay can be left out of
            // the arc.
            if (!double.IsNaN(intrinsicRise))
                lib.AttrDelay(INTRINSIC_RISE, intrinsicRise);
            if (!double.IsNaN(intrinsicFall))
                lib.AttrDelay(INTRINSIC_FALL, intrinsicFall);
            lib.EndGroup();
        }

        /// <summary>
        /// Writes one arc with the early delays and, only when early and late differ, a second
        /// identical arc with the late delays. Equal values give a single arc.
        /// </summary>
        public static void GenTimingArc(ICyLibertyGenerator lib, string type, string relatedPins, CyStaDelay intrinsicRise, CyStaDelay intrinsicFall, string timingSense)
        {
            GenTimingArc(lib, type, relatedPins, intrinsicRise.Early, intrinsicFall.Early, timingSense);
            if (NorleNo.Common.Base.CyBasic.CompareDoubles(intrinsicRise.Early, intrinsicRise.Late) != 0 ||
                NorleNo.Common.Base.CyBasic.CompareDoubles(intrinsicFall.Early, intrinsicFall.Late) != 0)
            {
                GenTimingArc(lib, type, relatedPins, intrinsicRise.Late, intrinsicFall.Late, timingSense);
            }
        }
    }
}
