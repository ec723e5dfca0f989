/*
 * Represents one named operating condition for a set of timing parameters. It is built either from
 * a name alone or from a Condition element, whose attributes and child elements supply the display
 * name, voltages, temperature, speed grade and liberty file. Matching and ordering look only at
 * the name and ignore case. A name-only instance can therefore find and select the full Condition
 * element.
 */
using System;
using System.Globalization;
using System.Xml;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// An operating condition (voltages, temperature, speed grade) for which a set of
    /// timing parameters applies.
    /// </summary>
    public class CyStaCondition : IComparable<CyStaCondition>
    {
        public string Name {
            get; private set;
        }

        public string DisplayName {
            get; private set;
        }

        public double? CoreVoltage {
            get; set;
        }

        public double? InputVoltage {
            get; set;
        }

        public double? Temperature {
            get; set;
        }

        public string DisplayTemperature {
            get; set;
        }

        public int? SpeedGrade {
            get; set;
        }

        public bool EnableByDefault {
            get; private set;
        }

        public string StaticLibFile {
            get; private set;
        }

        /// <summary>
        /// Shared by both public constructors: a condition is enabled unless the enableByDefault
        /// attribute says otherwise. DisplayTemperature starts empty so that a Temperature element
        /// can fill it in later.
        /// </summary>
        private CyStaCondition()
        {
            EnableByDefault = true;
            DisplayTemperature = string.Empty;
        }

        public CyStaCondition(string name) : this()
        {
            Name = name;
        }

        /// <summary>
        /// Initialize a CyStaCondition from a &lt;Condition&gt; element of a timing parameters file.
        /// </summary>
        public CyStaCondition(XmlElement condElem) : this()
        {
            // GetAttribute returns an empty string for a missing attribute, so Name becomes empty
            // rather than null when the attribute is absent.
            Name = condElem.GetAttribute("name");
            DisplayName = condElem.GetAttribute("displayname");
            // A missing or empty displayname falls back to the condition's name.
            if (string.IsNullOrEmpty(DisplayName)) {
                DisplayName = Name;
            }
            StaticLibFile = condElem.GetAttribute("liberty");
            string enableStr = condElem.GetAttribute("enableByDefault");
            // The flag is parsed only when the attribute is present; bool.Parse accepts "true" or
            // "false" in any case and throws on other text.
            if (!string.IsNullOrEmpty(enableStr)) {
                EnableByDefault = bool.Parse(enableStr);
            }

            // Children are read in document order, and only element nodes are used. Unknown
            // element names are ignored, and a repeated element overwrites the earlier value.
            foreach (XmlNode child in condElem.ChildNodes) {
                string text = child.InnerText.Trim();
                if (child.NodeType != XmlNodeType.Element) {
                    continue;
                }
                switch (child.Name) {
                    case "Voltage":
                        // The invariant culture makes "1.8" parse as 1.8 on every machine locale;
                        // unparsable text throws out of the constructor.
                        CoreVoltage = double.Parse(text, CultureInfo.InvariantCulture);
                        break;
                    case "InputVoltage":
                        InputVoltage = double.Parse(text, CultureInfo.InvariantCulture);
                        break;
                    case "Temperature":
                        Temperature = double.Parse(text, CultureInfo.InvariantCulture);
                        // Temperature text becomes the display text only if no DisplayTemperature
                        // came first. A DisplayTemperature element placed later still overrides
                        // it; for example, <Temperature>85</Temperature> alone gives
                        // DisplayTemperature "85".
                        if (string.IsNullOrEmpty(DisplayTemperature)) {
                            DisplayTemperature = text;
                        }
                        break;
                    case "DisplayTemperature":
                        DisplayTemperature = text;
                        break;
                    case "SpeedGrade":
                        SpeedGrade = int.Parse(text, CultureInfo.InvariantCulture);
                        break;
                }
            }
        }

        public bool IsMatch(string name)
        {
            // Ordinal comparison ignoring case, so "Typ" matches "TYP"; two null names also match.
            return string.Equals(Name, name, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsMatch(CyStaCondition cond)
        {
            return IsMatch(cond.Name);
        }

        /// <summary>
        /// Lets callers locate a Condition element by its name attribute without building a full
        /// condition from it.
        /// </summary>
        internal bool IsMatch(XmlElement condElem)
        {
            return IsMatch(condElem.GetAttribute("name"));
        }

        public override string ToString()
        {
            return Name;
        }

        public int CompareTo(CyStaCondition other)
        {
            // A null condition sorts before every non-null one.
            if (other == null) {
                return 1;
            }
            // The case-insensitive name comparison here uses the current culture's rules.
            return string.Compare(Name, other.Name, true);
        }
    }
}
