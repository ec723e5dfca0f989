using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Represents a version number with optional patch, build and suffix parts.
    /// </summary>
    [Guid("716EB76F-F4F3-4b20-83EC-528E39D4F25B")]
    [CySerializable(Version = 2)]
    [CyTypeMapper]
    public class CyVersion : IComparable<CyVersion>
    {
        /// <summary>
        /// This form yields only major and optional minor. For example "_v1_26" gives 1.26, and
        /// "_v1" gives 1.0.
        /// </summary>
        static readonly Regex REGEX_COMPONENT = new Regex(@"^_v(\d+)(?:_(\d+))?",
            RegexOptions.Compiled);

        static readonly Regex REGEX_DOTTED = new Regex(@"^v ?(\d+)\.(\d+)(\.(\d+))?(\.(\d+)|[a-zA-Z])?",
            RegexOptions.Compiled);

        /// <summary>
        /// Digits must follow the bracket directly, as in "[1.0.26]". A 'v' inside the bracket does
        /// not match.
        /// </summary>
        static readonly Regex REGEX_BRACKETED = new Regex(
            @"^\[(\d+)\.(\d+)(\.(\d+))?(\.(\d+)|[a-zA-Z])?\]", RegexOptions.Compiled);

        static readonly Regex REGEX_NUMERIC = new Regex(@"^(\d+)\.(\d+)(\.(\d+))?(\.(\d+)|[a-zA-Z])?",
            RegexOptions.Compiled);

        private const char DEFAULT_SUFFIX = '\0';
        /// <summary>
        /// Int32.MinValue marks patch or build as absent. A caller passing Int32.MinValue
        /// explicitly gets the same result as leaving the part out.
        /// </summary>
        private const Int32 DEFAULT_BUILD = Int32.MinValue;
        private const Int32 DEFAULT_PATCH = Int32.MinValue;

        readonly Int32 m_major;
        readonly Int32 m_minor;
        readonly Int32 m_patch;
        readonly Int32 m_build;
        readonly char m_suffix;

        #region accessors

        /// <summary>
        /// Gets the major number.
        /// </summary>
        public Int32 Major { get { return m_major; } }

        /// <summary>
        /// Gets the minor number.
        /// </summary>
        public Int32 Minor { get { return m_minor; } }

        /// <summary>
        /// Gets the patch number.
        /// </summary>
        public Int32 Patch { get { return m_patch; } }

        /// <summary>
        /// Gets the build number.
        /// </summary>
        public Int32 Build { get { return m_build; } }

        /// <summary>
        /// Gets the suffix.
        /// </summary>
        public char Suffix { get { return m_suffix; } }

        /// <summary>
        /// Gets the major number as a string.
        /// </summary>
        public string MajorString { get { return m_major.ToString(CultureInfo.InvariantCulture); } }

        /// <summary>
        /// Gets the minor number as a string.
        /// </summary>
        public string MinorString
        {
            get
            {
                string label = m_minor.ToString(CultureInfo.InvariantCulture);
                // The suffix is added to the minor only when there is no patch and no build. For example 1.0
                // with 'a' gives "0a".
                if (Suffix != CyVersion.DEFAULT_SUFFIX && Build == CyVersion.DEFAULT_BUILD && Patch == CyVersion.DEFAULT_PATCH)
                    label += Suffix;
                return label;
            }
        }

        /// <summary>
        /// Gets the patch number as a string.
        /// </summary>
        public string PatchString
        {
            get
            {
                // An absent patch yields an empty string. The formatters also check Patch
                // themselves, so they never emit a stray '.'.
                if (m_patch == CyVersion.DEFAULT_PATCH)
                    return String.Empty;

                string label = m_patch.ToString(CultureInfo.InvariantCulture);
                if (Suffix != CyVersion.DEFAULT_SUFFIX && Build == CyVersion.DEFAULT_BUILD)
                    label += Suffix;
                return label;
            }
        }

        /// <summary>
        /// Gets the build number as a string.
        /// </summary>
        public string BuildString
        {
            get
            {
                // An absent build yields an empty string, and its suffix is then carried by
                // MinorString and PatchString instead.
                if (m_build == CyVersion.DEFAULT_BUILD)
                    return String.Empty;

                string label = m_build.ToString(CultureInfo.InvariantCulture);
                // When a build is present the suffix is written only after the build, because
                // MinorString and PatchString leave it off in that case.
                if (Suffix != CyVersion.DEFAULT_SUFFIX)
                    label += Suffix;
                return label;
            }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Creates the initial 0.0 version.
        /// </summary>
        public CyVersion() : this(0, 0, DEFAULT_PATCH, DEFAULT_BUILD, CyVersion.DEFAULT_SUFFIX) { }

        /// <summary>
        /// Creates a new CyVersion object.
        /// </summary>
        /// <param name="major">the major version</param>
        public CyVersion(int major) : this(major, 0, DEFAULT_PATCH, DEFAULT_BUILD, CyVersion.DEFAULT_SUFFIX) { }

        /// <summary>
        /// Creates a new CyVersion object.
        /// </summary>
        /// <param name="major">the major version</param>
        /// <param name="minor">the minor version</param>
        public CyVersion(int major, int minor) : this(major, minor, DEFAULT_PATCH, DEFAULT_BUILD, CyVersion.DEFAULT_SUFFIX) { }

        /// <summary>
        /// Creates a new CyVersion object.
        /// </summary>
        /// <param name="major">the major version</param>
        /// <param name="minor">the minor version</param>
        /// <param name="suffix">an optional alphabetical suffix</param>
        public CyVersion(int major, int minor, char suffix) : this(major, minor, DEFAULT_PATCH, DEFAULT_BUILD, suffix) { }
        /// <summary>
        /// Creates a new CyVersion object with the specified major, minor, patch and build numbers.
        /// </summary>
        /// <param name="major">The major version part.</param>
        /// <param name="minor">The minor version part.</param>
        /// <param name="patch">The patch version part.</param>
        /// <param name="build">The build version part.</param>
        public CyVersion(int major, int minor, int patch, int build) : this(major, minor, patch, build, CyVersion.DEFAULT_SUFFIX) { }

        /// <summary>
        /// Creates a new CyVersion object with the specified major, minor and patch numbers and no build number.
        /// </summary>
        /// <param name="major">The major version part.</param>
        /// <param name="minor">The minor version part.</param>
        /// <param name="patch">The patch version part.</param>
        /// <param name="suffix">An optional alphabetical suffix.</param>
        public CyVersion(int major, int minor, int patch, char suffix) : this(major, minor, patch, DEFAULT_BUILD, suffix) { }

        /// <summary>
        /// Creates a new CyVersion with the specified major, minor and build but no patch number.
        /// </summary>
        /// <param name="major">The major version part.</param>
        /// <param name="minor">The minor version part.</param>
        /// <param name="build">The build version part.</param>
        public CyVersion(int major, int minor, int build) : this(major, minor, DEFAULT_PATCH, build, CyVersion.DEFAULT_SUFFIX) { }

        /// <summary>
        /// Creates a new CyVersion with the same value as an existing System.Version.
        /// </summary>
        /// <param name="version">An existing System.Version object to model this object after.</param>
        public CyVersion(System.Version version) : this(version.Major, version.Minor, version.Revision < 0 ? DEFAULT_PATCH : version.Build, version.Revision < 0 ? (version.Build < 0 ? DEFAULT_BUILD : version.Build) : version.Revision, CyVersion.DEFAULT_SUFFIX) { }

        private CyVersion(int major, int minor, int patch, int build, char suffix)
        {
            m_major = major;
            m_minor = minor;
            m_patch = patch;
            m_build = build;
            // The suffix is lowercased, so 'A' and 'a' are stored, formatted and compared alike.
            m_suffix = Char.ToLowerInvariant(suffix);
        }

        #endregion

        #region parsing

        /// <summary>
        /// Creates a CyVersion object by parsing the string.
        /// </summary>
        /// <param name="versionString">The string to process into a CyVersion object.</param>
        /// <returns>The newly generated CyVersion object if the string was valid, otherwise null.</returns>
        public static CyVersion Create(string versionString)
        {
            CyVersion result = null;
            if (versionString != null)
            {
                // Trimming first lets leading or trailing whitespace through. An empty or
                // all-whitespace string returns null.
                versionString = versionString.Trim();
                if (versionString != String.Empty)
                {
                    Regex selectedRegex = null;
                    // The first character picks the pattern. An uppercase 'V', a letter or any
                    // other character matches no case, and Create returns null.
                    switch (versionString[0])
                    {
                        case 'v':
                            selectedRegex = CyVersion.REGEX_DOTTED;
                            break;
                        case '_':
                            selectedRegex = CyVersion.REGEX_COMPONENT;
                            break;
                        case '[':
                            selectedRegex = CyVersion.REGEX_BRACKETED;
                            break;
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':
                            selectedRegex = CyVersion.REGEX_NUMERIC;
                            break;
                    }

                    if (selectedRegex != null)
                    {
                        // Every pattern is anchored only at the start, so trailing text is
                        // ignored. For example "1.0.26 beta" parses as 1.0.26.
                        Match match = selectedRegex.Match(versionString);
                        if (match.Success)
                        {
                            // Major and minor use Int32.Parse, so a digit run beyond the Int32
                            // range throws OverflowException. Patch and build use TryParse
                            // instead.
                            int major = Int32.Parse(match.Groups[1].ToString());
                            int minor = 0;
                            // Group 2 fails only when the component form has no "_minor", and
                            // minor then stays 0.
                            if (match.Groups.Count > 2)
                            {
                                if (match.Groups[2].Success)
                                {
                                    minor = Int32.Parse(match.Groups[2].ToString());
                                }
                            }
                            int patch = CyVersion.DEFAULT_PATCH;
                            int build = CyVersion.DEFAULT_BUILD;
                            char suffix = CyVersion.DEFAULT_SUFFIX;
                            // Two shapes lead here. One is group 3 (".patch"). The other is group
                            // 5, which holds either ".build" or a single letter. The Count checks
                            // skip this block for the component pattern, which has only groups 1
                            // and 2.
                            if ((match.Groups.Count > 3 && match.Groups[3].Success && match.Groups[3].Length > 0) ||
                              (match.Groups.Count > 5 && match.Groups[5].Success && match.Groups[5].Length > 0))
                            {
                                //there is more data to process
                                int groupIndex = 3;         // assume .12 or a format
                                string patchOrBuild = match.Groups[groupIndex].ToString();
                                if (match.Groups.Count > 5 && match.Groups[5] != null &&
                                    !string.IsNullOrEmpty(match.Groups[5].ToString()))
                                {
                                    groupIndex = 5;         // assume .12.12 or a format
                                    if (!string.IsNullOrEmpty(patchOrBuild))
                                    {
                                        int iPatch;
                                        // Drops the leading '.' captured in group 3. If TryParse
                                        // fails, patch stays absent instead of throwing.
                                        if (int.TryParse(patchOrBuild.Remove(0, 1), out iPatch))
                                        {
                                            patch = iPatch;
                                        }
                                    }
                                }
                                // A letter in group 5 is the suffix. Otherwise the group begins
                                // with '.', which is removed before parsing the build. For example
                                // "1.0a" gives suffix 'a' and no patch or build.
                                string str = match.Groups[groupIndex].ToString();
                                //1.0a or 1.0.0a
                                if (str.Length >= 1 && Char.IsLetter(str[0]))
                                {
                                    suffix = str[0];
                                }
                                else
                                {
                                    //1.0.0 or 1.0.0.0
                                    str = str.Remove(0, 1);
                                    // A build too large for Int32 falls back to absent rather than
                                    // throwing.
                                    if (!Int32.TryParse(str, out build))
                                    {
                                        build = CyVersion.DEFAULT_BUILD;
                                    }
                                }
                            }
                            result = new CyVersion(major, minor, patch, build, suffix);
                        }
                    }
                }
            }
            return result;
        }

        #endregion

        #region serialization

        /// <summary>
        /// Serialization constructor
        /// </summary>
        protected CyVersion(CyArchiver ar)
        {
            // Only the suffix is set here. The numeric fields keep their default 0, so patch and
            // build read as present zeros rather than the absent markers.
            ZalroVio.SuppressUnused(ar);
            m_suffix = CyVersion.DEFAULT_SUFFIX;
        }

        #endregion

        #region formatting helpers

        /// <summary>
        /// Gets the formatted bracketed string for this version.
        /// </summary>
        /// <example>= [v1.0.26]</example>
        public string AsBracketedString
        {
            get
            {
                // The output starts with a space before the bracket. For example 1.0 with build 26
                // gives " [v1.0.26]".
                StringBuilder sb = new StringBuilder(" [v");
                sb.Append(MajorString);
                sb.Append(".").Append(MinorString);
                if (Patch != CyVersion.DEFAULT_PATCH)
                    sb.Append(".").Append(PatchString);
                if (Build != CyVersion.DEFAULT_BUILD)
                    sb.Append(".").Append(BuildString);
                sb.Append("]");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets the formatted dotted string for this version.
        /// </summary>
        /// <example>v 1.0.26</example>
        public string AsDottedString
        {
            get
            {
                // The "v " prefix matches the optional space in the dotted pattern, so this form,
                // and therefore ToString, starts with a character Create accepts.
                StringBuilder sb = new StringBuilder("v ");
                sb.Append(MajorString);
                sb.Append(".").Append(MinorString);
                if (Patch != CyVersion.DEFAULT_PATCH)
                    sb.Append(".").Append(PatchString);
                if (Build != CyVersion.DEFAULT_BUILD)
                    sb.Append(".").Append(BuildString);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets the formatted component string for this version.
        /// </summary>
        /// <example>_v1_26</example>
        public string AsComponentVersion
        {
            get
            {
                StringBuilder sb = new StringBuilder("_v");
                sb.Append(MajorString);
                sb.Append("_").Append(MinorString);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets the formatted number string for this version.
        /// </summary>
        /// <example>= 1.0.26</example>
        public string AsNumber
        {
            get
            {
                StringBuilder sb = new StringBuilder(MajorString);
                sb.Append(".").Append(MinorString);
                if (Patch != CyVersion.DEFAULT_PATCH)
                    sb.Append(".").Append(PatchString);
                if (Build != CyVersion.DEFAULT_BUILD)
                    sb.Append(".").Append(BuildString);
                return sb.ToString();
            }
        } 

        #endregion

        #region comparing / equality

        /// <summary>
        /// Compares this version to another version.
        /// </summary>
        /// <param name="other">The version to compare this object to.</param>
        /// <returns>Less than zero, zero or greater than zero.</returns>
        public int CompareTo(CyVersion other)
        {
            // Fields are compared in the order major, minor, patch, build, suffix. The first
            // nonzero difference decides. A null other gives -1.
            int result = other != null ? Major - other.Major : -1;
            if (result == 0)
            {
                result = Minor - other.Minor;
                int patch = Patch == CyVersion.DEFAULT_PATCH ? 0 : Patch;
                int otherPatch = other.Patch == CyVersion.DEFAULT_PATCH ? 0 : other.Patch;
                if (result == 0)
                    result = patch - otherPatch;
                int build = Build == CyVersion.DEFAULT_BUILD ? 0 : Build;
                int otherBuild = other.Build == CyVersion.DEFAULT_BUILD ? 0 : other.Build;
                if (result == 0)
                    result = build - otherBuild;
                // The absent suffix is '\0', which is below any letter. So 1.0 sorts before 1.0a,
                // and 1.0a before 1.0b.
                if (result == 0)
                    result = Suffix - other.Suffix;
            }
            return result;
        }

        /// <summary>
        /// Gets the hash code for this object.
        /// </summary>
        /// <returns>An integer representing the hash code of this object.</returns>
        public override int GetHashCode()
        {
            int majorVersion = Major;
            return majorVersion.GetHashCode() ^ Minor.GetHashCode() ^ (Patch == CyVersion.DEFAULT_PATCH ? 0 : Patch).GetHashCode() ^ (Build == CyVersion.DEFAULT_BUILD ? 0 : Build).GetHashCode() ^ Suffix.GetHashCode();
        }

        /// <summary>
        /// Compares this object to another object.
        /// </summary>
        /// <param name="obj">The object to compare this object to.</param>
        /// <returns>true if the objects are equal</returns>
        public override bool Equals(object obj)
        {
            // A null or non-CyVersion obj gives false before CompareTo is reached.
            bool result = obj is CyVersion;
            if (result)
                result = (this as IComparable<CyVersion>).CompareTo(obj as CyVersion) == 0;
            return result;
        }

        /// <summary>
        /// The equality operator.
        /// </summary>
        /// <param name="a">the first version to compare</param>
        /// <param name="b">the second version to compare</param>
        /// <returns>true if the versions are equal</returns>
        /// <remarks>Be sure to use the dereferenced values in the comparison to avoid a stack overflow.</remarks>
        public static bool operator ==(CyVersion a, CyVersion b)
        {
            // ReferenceEquals is used because writing a == null here would call this operator
            // again and recurse. This also makes two nulls equal.
            if (Object.ReferenceEquals(a, b))
                return true;
            if (Object.ReferenceEquals(a, null) || Object.ReferenceEquals(b, null))
                return false;
            return (a as IComparable<CyVersion>).CompareTo(b) == 0;
        }

        /// <summary>
        /// The inequality operator.
        /// </summary>
        /// <param name="a">the first version for comparison</param>
        /// <param name="b">the second version for comparison</param>
        /// <returns>true if not equal</returns>
        public static bool operator !=(CyVersion a, CyVersion b)
        {
            return !(a == b);
        }

        #endregion

        #region ToString / compare operators

        /// <summary>
        /// Returns a string version of this object (v 1.0).
        /// </summary>
        /// <returns>the string</returns>
        public override string ToString()
        {
            return this.AsDottedString;
        }

        /// <summary>
        /// Less than operator.
        /// </summary>
        /// <param name="a">the left reference</param>
        /// <param name="b">the right reference</param>
        /// <returns>true if a is less than b</returns>
        /// <remarks>Be sure to use the dereferenced values in the comparison to avoid a stack overflow.</remarks>
        public static bool operator <(CyVersion a, CyVersion b)
        {
            if (Object.ReferenceEquals(a, b))
                return false;
            // These ordering operators treat null as below every version. So null < v is true and
            // v < null is false.
            if (Object.ReferenceEquals(a, null))
                return true;
            if (Object.ReferenceEquals(b, null))
                return false;
            return (a as IComparable<CyVersion>).CompareTo(b) < 0;
        }

        /// <summary>
        /// Greater than operator.
        /// </summary>
        /// <param name="a">the left reference</param>
        /// <param name="b">the right reference</param>
        /// <returns>true if a is greater than b</returns>
        /// <remarks>Be sure to use the dereferenced values in the comparison to avoid a stack overflow.</remarks>
        public static bool operator >(CyVersion a, CyVersion b)
        {
            if (Object.ReferenceEquals(a, b))
                return false;
            // Null is never greater than anything, and any non-null version is greater than null.
            if (Object.ReferenceEquals(a, null))
                return false;
            if (Object.ReferenceEquals(b, null))
                return true;
            return (a as IComparable<CyVersion>).CompareTo(b) > 0;
        }

        /// <summary>
        /// Less than or equal operator.
        /// </summary>
        /// <param name="a">the left reference</param>
        /// <param name="b">the right reference</param>
        /// <returns>true if a is less than b or if they are equal</returns>
        /// <remarks>Be sure to use the dereferenced values in the comparison to avoid a stack overflow.</remarks>
        public static bool operator <=(CyVersion a, CyVersion b)
        {
            if (Object.ReferenceEquals(a, b))
                return true;
            // Null is less than or equal to anything, including another null, which the
            // ReferenceEquals check above already covers.
            if (Object.ReferenceEquals(a, null))
                return true;
            if (Object.ReferenceEquals(b, null))
                return false;
            return (a as IComparable<CyVersion>).CompareTo(b) <= 0;
        }

        /// <summary>
        /// Greater than or equal operator.
        /// </summary>
        /// <param name="a">the left reference</param>
        /// <param name="b">the right reference</param>
        /// <returns>true if a is greater than b or if they are equal</returns>
        /// <remarks>Be sure to use the dereferenced values in the comparison to avoid a stack overflow.</remarks>
        public static bool operator >=(CyVersion a, CyVersion b)
        {
            if (Object.ReferenceEquals(a, b))
                return true;
            if (Object.ReferenceEquals(a, null))
                return false;
            if (Object.ReferenceEquals(b, null))
                return true;
            return (a as IComparable<CyVersion>).CompareTo(b) >= 0;
        }
        #endregion
    }
}
