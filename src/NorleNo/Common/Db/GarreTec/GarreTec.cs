using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    [CySerializable(Version=1)]
    [CyTypeMapper]
    [Guid("90D7D3F4-AC61-4242-9EA5-5DF35441676F")]
    public class CyInstProxyShape_OBSOLETE : CyCompositeShape
    {
        protected CyInstProxyShape_OBSOLETE(CyArchiver ar) : base(ar) { }
    }

    //
    // A name that can be either a base name or an indexed name.
    // This mapped within the db as a String
    //

    /// <summary>
    /// A name and, optionally, its bit index range.
    /// This class can represent arrayed names, but not expressions.
    /// This class is not a shape.  It is purely a database object.
    /// Instances of this class are treated as if they were immutable.
    /// </summary>
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [Guid("F0FDDBED-A9E0-4045-96D8-3A5D2BAEF314")]
    [DebuggerDisplay("CanonicalName={CanonicalName} UserGivenName={UserGivenName} Error={Error.Message}")]
    public class GarreTecName
        : ICyCloneable<GarreTecName>,
            ICloneable
    {
        [CyNonSerializable]
        static readonly CyErr m_errNameIsMissing = new CyErr(9, "name is empty");

        //
        // Mutable name data
        //
        string m_userGivenName;

        //
        // Immutable name data
        //
        bool m_isBaseOnly;
        [CyNonSerializable]
        string m_lowerCasedName;
        [CyNonSerializable]
        string m_userGivenBaseName;

        [CyNonSerializable]
        GarreTecNameIndexType m_indexType;
        [CyNonSerializable]
        int m_leftIndex;
        [CyNonSerializable]
        int m_rightIndex;
        [CyNonSerializable]
        CyErr m_pvt_err;


        public GarreTecName(string name, GarreTecNameType type) {
            m_isBaseOnly = type == GarreTecNameType.BASENAME;
            UserGivenName = name;
        }
        public GarreTecName(string name) : this(name, GarreTecNameType.BASENAME) { }
        public GarreTecName() : this(null, GarreTecNameType.BASENAME) { }
        public GarreTecName(GarreTecNameType type) : this(null, type) { }
        /// <summary>
        /// A field-by-field copy that includes the cached lower-cased name and the error. The copy
        /// is not parsed again, and the error reference is shared, so IsNameMissing holds on the
        /// copy too.
        /// </summary>
        public GarreTecName(GarreTecName copy)
        {
            this.m_userGivenName = copy.m_userGivenName;

            this.m_isBaseOnly = copy.m_isBaseOnly;
            this.m_lowerCasedName = copy.m_lowerCasedName;
            this.m_userGivenBaseName = copy.m_userGivenBaseName;
            this.m_indexType = copy.m_indexType;
            this.m_leftIndex = copy.m_leftIndex;
            this.m_rightIndex = copy.m_rightIndex;
            this.m_pvt_err = copy.m_pvt_err;
        }

        public static GarreTecName CreateWithNewBaseName(GarreTecName oldName, string newBaseName)
        {
            // The new name is parsed again with the same name type as the old name, so a kept
            // suffix stays valid.
            return new GarreTecName(newBaseName + oldName.Suffix,
                oldName.IsBaseOnly ? GarreTecNameType.BASENAME : GarreTecNameType.NETNAME);
        }
        // Custom deserialization constructor
        protected GarreTecName(CyArchiver ar) {
            ZalroVio.SuppressUnused(ar);
        }

        public bool IsBaseOnly {
            get { return m_isBaseOnly; }
        }


        /**
         * User-specified name.  User can set
         */
        public string UserGivenName {
            get { return m_userGivenName; }
            set {
                m_userGivenName = value;
                MyInitialize();
            }
        }

        public string LowerCasedName {
            get {
                // Computed lazily and cached. It stays null for a name that has an error or is
                // missing, so callers must handle null.
                if (m_lowerCasedName == null && Error.IsOk && !String.IsNullOrEmpty(m_userGivenName)) {
                    m_lowerCasedName = m_userGivenName.ToLower();
                }
                return m_lowerCasedName;
            }
        }

        public string UserGivenBaseName {
            get { return m_userGivenBaseName; }
        }
        public string CanonicalName {
            get { return m_userGivenName; }
        }

        /**
         * Base name not including indices, or null for bare indices
         */
        public string BaseName {
            get { return m_userGivenBaseName; }
        }

        /**
         * Suffix in the form "[" + leftIndex + (":" + rightIndex)? + "]"
         * or empty string if scalar.
         */
        public string Suffix {
            get {
                switch (IndexType) {
                    case GarreTecNameIndexType.SCALAR: 
                        return string.Empty;
                    case GarreTecNameIndexType.INDEX:
                        return String.Format("[{0}]", m_leftIndex);
                    case GarreTecNameIndexType.RANGE:
                        return String.Format("[{0}:{1}]", m_leftIndex, m_rightIndex);
                    default:
                        return string.Empty;
                }
            }
        }

        /**
         * Left index for arrayed names, zero otherwise.
         */
        public int LeftIndex {
            get { return m_leftIndex; }
        }

        /**
         * Right index for arrayed names, zero otherwise.
         */
        public int RightIndex {
            get { return m_rightIndex; }
        }


        /// <summary>
        /// Equal indices count as down-to, so a single index "[4]" or a scalar reports true.
        /// </summary>
        public bool IsDownTo {
            get { return m_leftIndex >= m_rightIndex; }
        }

        public GarreTecNameIndexType IndexType {
            get { return m_indexType; }
        }
        /**
         * Is there a problem with the name/suffix or has the
         * GarreTecName never been initialized?
         */
        public CyErr Error {
            get { return m_pvt_err; }
        }

        /**
         * Minimum index
         */
        public int MinIndex {
            // MinIndex and MaxIndex do not depend on the index direction. For "[7:3]" and for
            // "[3:7]" they are 3 and 7, and Width is 5.
            get { if (m_leftIndex > m_rightIndex) return m_rightIndex; else return m_leftIndex; }
        }

        /**
         * Maximum index
         */
        public int MaxIndex {
            get { if (m_leftIndex > m_rightIndex) return m_leftIndex; else return m_rightIndex; }
        }

        /**
         * Substitution width in number of bits
         */
        public int Width {
            // For a scalar name both indices are 0, so Width is 1. For "[7:0]" Width is 7 - 0 + 1
            // = 8.
            get { return MaxIndex - MinIndex + 1; }
        }

        /**
         * Is this a name without an index suffix?
         */
        public bool IsScalar {
            get { return IndexType == GarreTecNameIndexType.SCALAR; }
        }

        public bool IsNotScalar {
            get { return IndexType != GarreTecNameIndexType.SCALAR; }
        }

        /**
         * Has this name never been given a value by the user?
         */ 
        public bool IsNameMissing {
            // This is reference equality with the shared missing-name error. Other errors with the
            // same id or message do not match.
            get { return this.m_pvt_err == m_errNameIsMissing; }
        }

        public bool IsValidOrMissing {
            get { return Error.IsOk || IsNameMissing; }
        }

        public bool IsUnnamed
        {
            // True both for a name never set and for one set to an empty string, which
            // MyInitialize turns into null.
            get { return (null == this.UserGivenName); }
        }
        //
        // Validate an index
        //
        public bool IsValidIndex(int sigIx) {
            return MinIndex <= sigIx && sigIx <= MaxIndex;
        }

        //
        // Set the parser error mark.
        //
        void MySetErr(CyErrorId id, string msg)
        {
            m_pvt_err = new CyErr((int)id, "{0}", msg);
        }
 
        //
        // skip over any whitespace
        int MySkipWhiteSpace(int here)
        {
            while (here < UserGivenName.Length && char.IsWhiteSpace(UserGivenName[here])) {
                here++;
            }
            return here;
        }
        
        /**
         * Read in a base name and update localName index.
         * Sets error code if invalid or missing name.
         */
        int MyGetBaseName(int here)
        {
            // No base name if we're at the end or it's definitely not a valid char.
            if ((here == UserGivenName.Length || UserGivenName[here] == '[') && !IsBaseOnly) {
                m_userGivenBaseName = null;
                return here;
            }

            int startBaseName = here;

            // Error if valid character is missing.
            if (!char.IsLetter(UserGivenName[here]) && UserGivenName[here] != '_')
            {
                MySetErr(CyErrorId.INVALID_NAME, string.Format("'{0}' does not start with a letter.", UserGivenName));
                return here;
            }

            // At this point we definitely have a valid base name.
            here++;
            while (here < UserGivenName.Length && (char.IsLetterOrDigit(UserGivenName[here]) || UserGivenName[here] == '_')) { 
                here++;
            }
            m_userGivenBaseName = UserGivenName.Substring(startBaseName, here - startBaseName);
            // The scan above only decides how far the base name reaches. The identifier rules in
            // CyBasic still apply and may reject the name on their own.
            CyErr err = CyBasic.IsValidIdentifierName(m_userGivenBaseName);
            if (err.IsNotOk)
            {
                MySetErr(CyErrorId.INVALID_NAME, err.Message);
            }
            return here;
        }

        /**
         * Read a positive integer bit index and update index.
         */
        int MyGetInteger(int here, out int result)
        {
            here = MySkipWhiteSpace(here);
            if (here >= UserGivenName.Length)
            {
                MySetErr(CyErrorId.INVALID_NETNAME_SUFFIX,
                            string.Format("'{0}' is missing an index.", UserGivenName));
                // -1 marks a failed read. The caller stops on the error, so the value is never
                // used as an index.
                result = -1;
                return here;
            }
            int intStart = here;

            if (!char.IsDigit(UserGivenName[here])) {
                MySetErr(CyErrorId.INVALID_INTEGER_INDEX, 
                            string.Format("'{0}' contains a malformed index. It does not start with a digit.", UserGivenName));
                result = -1;
                return here;
            }

            here++;
            while (here < UserGivenName.Length && char.IsDigit(UserGivenName[here])) {
                here++;
            }
            // Only digit characters reach this point, so the parse never sees a sign. A run of
            // digits too long for an int is recorded as an error, and there is no upper bound here,
            // such as MaxBusSize.
            if (!int.TryParse(UserGivenName.Substring(intStart, here - intStart), out result)) {
                MySetErr(CyErrorId.INVALID_INTEGER_INDEX,
                            string.Format("'{0}' contains an index that is too large.", UserGivenName));
                result = -1;
            }
        
            return here;
        }

        /**
         * Look for expected character, and skip over it if so.
         * Modifies index if (possibly leading) character matched.
         * returns boolean whether expected char was found.
         */
        bool MyMatchChar(ref int here, char ch, bool skipLeadingWhitespace)
        {
            bool matched = false;
            if (skipLeadingWhitespace) {
                here = MySkipWhiteSpace(here);
            }
            if (here < UserGivenName.Length && UserGivenName[here] == ch) {
                matched = true;
                here++;
            }
            return matched;
        }


        /**
         * Parse suffix of form [A] or [A:B] where A and B are any integers.
         * Record whether it is an index or a range.
         * If it was an index, set right index same as left index.
         * Note that whitespace is allowed inside the brackets and after
         * the ']', but not before the '['.
         * If the name properly matches the form, initialize the index fields,
         * or else set the error status variable.
         */
        private void MyInitialize() {

            // Every derived field is reset before parsing, so a name assigned again through
            // UserGivenName never keeps indices, an error or a cached lower-cased form from the
            // earlier value.
            m_userGivenBaseName = null;
            m_lowerCasedName = null;
            m_indexType = GarreTecNameIndexType.SCALAR;
            m_leftIndex = 0;
            m_rightIndex = 0;
            m_pvt_err = CyErr.Ok;

            int here = 0;

            // Deal with a possibly empty string up-front.
            if (m_userGivenName == null || m_userGivenName.Length == 0 || m_userGivenName.Length == here) {
                // Store null rather than an empty string, so IsUnnamed and the null checks in
                // LowerCasedName and CompareSpecificity treat "" the same as a missing name.
                m_userGivenName = null;
                // IsNameMissing compares by reference against this shared instance, so this exact
                // object must be assigned here and nowhere else may build an equal error.
                m_pvt_err = m_errNameIsMissing;
                return;
            }

            here = MyGetBaseName(here);
            if (Error.IsNotOk) { 
                return; 
            }

            // No whitespace is skipped before '[', so "a [3]" fails with a trailing-characters
            // error rather than being read as indexed.
            if (MyMatchChar(ref here, '[', false)) {

                here = MyGetInteger(here, out m_leftIndex);
                if (Error.IsNotOk) {
                    return;
                }

                if (MyMatchChar(ref here, ']', true)) {
                    // Scalar with [N].  
                    m_rightIndex = m_leftIndex;
                    m_indexType = GarreTecNameIndexType.INDEX;

                } else if (MyMatchChar(ref here, ':', true)) {
                    // [N:M] range form
                    here = MyGetInteger(here, out m_rightIndex);
                    if (Error.IsNotOk) { 
                        return; 
                    }

                    if (MyMatchChar(ref here, ']', true)) {
                        m_indexType = GarreTecNameIndexType.RANGE;

                    } else {
                        MySetErr(CyErrorId.INVALID_RIGHT_INDEX, 
                             string.Format("'{0}' contains unrecognized characters in the right index or is missing a right bracket.", UserGivenName));
                        return;
                    }
                } else {
                    MySetErr(CyErrorId.INVALID_LEFT_INDEX, 
                        string.Format("'{0}' either contains unrecognized characters in the left index, is missing colon, or is missing a right bracket", UserGivenName));
                    return;
                }

            }

            // Trailing whitespace is allowed after an indexed name.
            if (!IsScalar) {
                here = MySkipWhiteSpace(here);
            }

            // Must be at end or there was an error.
            if (here != UserGivenName.Length) {
                MySetErr(CyErrorId.INVALID_NETNAME_SUFFIX, 
                    string.Format("'{0}' contains the unexpected trailing characters '{1}'.", UserGivenName, UserGivenName.Substring(here)));
                return;
            }

            // The scalar versus non-scalar must match the way it was specified in the constructor.
            if (Error.IsOk && IsBaseOnly && IndexType != GarreTecNameIndexType.SCALAR) {
                MySetErr(CyErrorId.NAME_NOT_SCALAR, "Only a scalar (non-indexed) name is allowed.");
                return;

            }

            if (Error.IsOk)
            {
                if (m_userGivenBaseName != null)
                {
                    // On success the stored name is rewritten to its normal form: whitespace
                    // inside and after the brackets is dropped, and "a[ 07 : 3 ] " becomes
                    // "a[7:3]". CanonicalName and GetNormalName rely on this.
                    m_userGivenName = m_userGivenBaseName + Suffix;
                }
                else
                {
                    // A bare suffix such as "[3]" gives a name with no base part, which BaseName
                    // reports as null.
                    m_userGivenName = Suffix;
                }
            }
        }

        [CyOnDeserializationFixup]
        protected void Fixup(CyInstanceDesc oldID, CyClassDesc oldCD) {
            ZalroVio.SuppressUnused(oldID);
            ZalroVio.SuppressUnused(oldCD);
            this.MyInitialize();
        }

        //
        // Validate arbitrary C identifier/name, including indexed (arrayed) name.
        //
        static bool IsValidName(string name, bool isBaseName, out CyErr err)
        {
            GetNormalName(name, isBaseName, out err);
            return err.IsOk;
        }

        //
        // Validate base verilog identifier with no index (arrayed) suffixes.
        //
        public static bool IsValidBaseName(string name) {
            CyErr err;
            return IsValidBaseName(name, out err);
        }

        public static bool IsValidBaseName(string name, out CyErr err)
        {
            return (IsValidName(name, true, out err)); 
        }

        //
        // Validate net verilog identifier, which can include index (arrayed) suffixes.
        //
        public static bool IsValidNetName(string name) {
            CyErr err;
            return IsValidNetName(name, out err);
        }

        public static bool IsValidNetName(string name, out CyErr err)
        {
            return IsValidName(name, false, out err);
        }

        public static int MaxBusSize
        {
            get { return 1023; }
        }

        //
        // Check normalized name out of parser
        //
        static bool IsNormalName(string name, bool isBaseName, out CyErr err)
        {
            string normalName = GetNormalName(name, isBaseName, out err);
            // Leading or trailing whitespace around an otherwise normal name still counts as
            // normal. Any whitespace inside the brackets does not.
            return err.IsOk && (normalName == name || normalName == name.Trim());
        }

        //
        // Check normalized base name
        //
        public static bool IsNormalBaseName(string name) {
            CyErr err;
            return IsNormalBaseName(name, out err);
        }
        public static bool IsNormalBaseName(string name, out CyErr err)
        {
            return IsNormalName(name, true, out err);
        }


        //
        // Check normalized NET name
        //
        public static bool IsNormalNetName(string name) {
            CyErr err;
            return IsNormalNetName(name, out err);
        }
        public static bool IsNormalNetName(string name, out CyErr err)
        {
            return IsNormalName(name, false, out err);
        }


        static string GetNormalName(string name, bool isBaseName, out CyErr err)
        {
            // The candidate is always parsed as a net name, so a suffix is accepted first and then
            // rejected here for base names with their own message.
            GarreTecName candidateName = new GarreTecName(name, GarreTecNameType.NETNAME);
            
            if (candidateName.Error.IsNotOk)
            {
                err = candidateName.Error;
                // On any error, null is returned, and err carries the reason.
                return null;
            }
            else if (isBaseName && candidateName.IsNotScalar)
            {
                err = new CyErr("'{0}' is an indexed name, not a simple name.", name);
                return null;
            }
            else
            {
                err = CyErr.Ok;
                return candidateName.CanonicalName;
            }
        }

        public static string GetNormalBaseName(string name)
        {
            CyErr discard;
            return GetNormalBaseName(name, out discard);
        }
        public static string GetNormalBaseName(string name, out CyErr err)
        {
            return GetNormalName(name, true, out err);
        }

        public static string GetNormalNetName(string name)
        {
            CyErr discard;
            return GetNormalNetName(name, out discard);
        }
        public static string GetNormalNetName(string name, out CyErr err)
        {
            return GetNormalName(name, false, out err);
        }

        //
        // Compare how *generic* the name is.  Basically, what is the likelihood of it matching other more *specific* rules.
        // A name with a base name is more specific than one without.
        //
        public int CompareSpecificity(GarreTecName otherName)
        {
            int result = 0;
            // A name with a base part ranks before a bare suffix and gets -1. Two names that both
            // have a base part, or both lack one, compare equal.
            if (UserGivenBaseName != null && otherName.UserGivenBaseName == null)
            {
                result = -1;
            }
            if (UserGivenBaseName == null && otherName.UserGivenBaseName != null)
            {
                result = 1;
            }
            return result;
        }


        #region ICyCloneable<GarreTecName> Members

        public GarreTecName Clone()
        {
           return new GarreTecName(this);
        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        public override string ToString()
        {
            return this.CanonicalName;
        }

    }
}
