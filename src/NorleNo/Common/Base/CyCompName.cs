using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The name of a component: a base name and, written after it as "_v&lt;major&gt;_&lt;minor&gt;",
    /// its version ("cy_boot_v3_0"). Names compare without regard to case.
    /// </summary>
    public class CyCompName : IComparable<CyCompName>, IEquatable<CyCompName>
    {
        private static readonly Regex s_versioned = new Regex(@"^(.+?)(_v\d+(?:_\d+)?)$", RegexOptions.Compiled);

        public CyCompName(string componentName)
        {
            string baseName;
            CyVersion version;
            ParseCompName(componentName, out baseName, out version);
            BaseName = baseName;
            Version = new CyCompVersion(version);
        }

        public CyCompName(string baseName, int major, int minor)
        {
            BaseName = baseName;
            Version = new CyCompVersion(new CyVersion(major, minor));
        }

        public string BaseName { get; private set; }

        /// <summary>
        /// The version; for a name without one, the empty version (which equals null).
        /// </summary>
        public CyCompVersion Version { get; private set; }

        /// <summary>
        /// The full name: base name and version.
        /// </summary>
        public string ComponentName
        {
            get { return BaseName + Version.AsComponentVersion; }
        }

        public string DottedVersion { get { return Version.AsDottedString; } }
        public string BracketedVersion { get { return Version.AsBracketedString.Trim(); } }
        public string VersionString { get { return Version.AsNumber; } }

        /// <summary>
        /// The named destination of the component's section in a PDF datasheet.
        /// </summary>
        public string GetPdfNamedDest()
        {
            return ComponentName;
        }

        /// <summary>
        /// The names the component may be looked up by: full name and base name.
        /// </summary>
        public CySet<string> NameVariationsList
        {
            get
            {
                CySet<string> names = new CySet<string>();
                names.Add(ComponentName);
                if (Version != null)
                {
                    names.Add(BaseName);
                }
                return names;
            }
        }

        /// <summary>
        /// Words to search the component by: base name, full name and the parts of the base name.
        /// </summary>
        public IEnumerable<string> CreateKeywordList()
        {
            List<string> words = new List<string> { BaseName, ComponentName };
            foreach (string part in BaseName.Split('_'))
            {
                if (part.Length > 0 && !words.Contains(part))
                {
                    words.Add(part);
                }
            }
            return words;
        }

        /// <summary>
        /// Splits a component name into base name and version (null when it has none).
        /// </summary>
        public static void ParseCompName(string componentName, out string baseName, out CyVersion version)
        {
            Match m = s_versioned.Match(componentName ?? string.Empty);
            if (m.Success)
            {
                baseName = m.Groups[1].Value;
                version = CyVersion.Create(m.Groups[2].Value);
            }
            else
            {
                baseName = componentName;
                version = null;
            }
        }

        /// <summary>
        /// A name with a version whose base name is an identifier.
        /// </summary>
        public static bool IsValidName(string componentName)
        {
            string baseName;
            CyVersion version;
            ParseCompName(componentName, out baseName, out version);
            return CyBasic.IsValidIdentifierSyntax(baseName);
        }

        public int CompareTo(CyCompName other)
        {
            if (other == null)
            {
                return 1;
            }
            int c = string.Compare(BaseName, other.BaseName, StringComparison.OrdinalIgnoreCase);
            if (c != 0)
            {
                return c;
            }
            return Version.CompareTo(other.Version);
        }

        public bool Equals(CyCompName other)
        {
            return other != null && string.Equals(ComponentName, other.ComponentName, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CyCompName);
        }

        /// <summary>The program compares names with == and != (same full name, any case).</summary>
        public static bool operator ==(CyCompName a, CyCompName b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
        }

        public static bool operator !=(CyCompName a, CyCompName b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(ComponentName);
        }

        public override string ToString()
        {
            return ComponentName;
        }

        /// <summary>The full component name ("cy_boot_v3_0"); null for null.</summary>
        public static implicit operator string(CyCompName name)
        {
            return name == null ? null : name.ComponentName;
        }
    }

    /// <summary>
    /// The version of a component name. A name without one (a project's own component, "SumComp")
    /// has the empty version: it equals null, shows as "", reads as 0.0 (as a missing version
    /// does to CySimpleEnumSet.AddItem and GetMajorVersion()) and sorts below every version.
    /// </summary>
    public sealed class CyCompVersion : IComparable<CyCompVersion>
    {
        private readonly CyVersion m_version;

        internal CyCompVersion(CyVersion version)
        {
            m_version = version;
        }

        private CyVersion Value { get { return m_version ?? new CyVersion(); } }

        public int Major { get { return Value.Major; } }
        public int Minor { get { return Value.Minor; } }
        public string MajorString { get { return Value.MajorString; } }
        public string MinorString { get { return Value.MinorString; } }
        public string AsNumber { get { return m_version == null ? string.Empty : m_version.AsNumber; } }
        public string AsDottedString { get { return m_version == null ? string.Empty : m_version.AsDottedString; } }
        public string AsBracketedString { get { return m_version == null ? string.Empty : m_version.AsBracketedString; } }
        public string AsComponentVersion { get { return m_version == null ? string.Empty : m_version.AsComponentVersion; } }

        public int CompareTo(CyCompVersion other)
        {
            if (m_version == null || other == null)
            {
                return (m_version == null ? 0 : 1) - (other == null ? 0 : 1);
            }
            return m_version.CompareTo(other.m_version);
        }

        public override bool Equals(object obj)
        {
            return obj is CyCompVersion && this == (CyCompVersion)obj;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>Both empty (or null), or the same version.</summary>
        public static bool operator ==(CyCompVersion a, CyCompVersion b)
        {
            bool aEmpty = ReferenceEquals(a, null) || a.m_version == null;
            bool bEmpty = ReferenceEquals(b, null) || b.m_version == null;
            return aEmpty || bEmpty ? aEmpty == bEmpty : a.m_version == b.m_version;
        }

        public static bool operator !=(CyCompVersion a, CyCompVersion b)
        {
            return !(a == b);
        }

        /// <summary>The version as the first commit's CyVersion; 0.0 for the empty version.</summary>
        public static implicit operator CyVersion(CyCompVersion version)
        {
            return ReferenceEquals(version, null) ? null : version.Value;
        }
    }
}
