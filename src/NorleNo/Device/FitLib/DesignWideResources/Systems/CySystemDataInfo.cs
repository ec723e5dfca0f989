using System.Diagnostics;
using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.DesignWideResources.Systems
{
    #region CySystemDataInfo class
    /// <summary>
    /// Encapsulates the System Info (note that this is not a peer of CyDataInfo)
    /// </summary>
    [DebuggerDisplay("Name={m_displayName} Value={m_curValue}")]
    public class CySystemDataInfo
    {
        #region Members

        /// <summary> Unique data item name </summary>
        readonly string m_displayName;
        /// <summary> C type, e.g. uint8 </summary>
        CyExprKind m_type;
        /// <summary> Miscellaneous information about the type, e.g. min/max values, enum values, default enum values </summary>
        object m_subTypeInfo;
        /// <summary> Value, e.g. 0x1a</summary>
        string m_curValue;
        /// <summary> default value </summary>
        string m_defValue;
        /// <summary>User friendly Description, e.g. "Clock Generation" </summary>
        string m_description;
        /// <summary> Whether to suppress printing if it has default value</summary>
        bool m_suppressOnDef;
        /// <summary> Whether to suppress printing regardless </summary>
        bool m_suppressAlways;
        /// <summary> Validator, if any </summary>
        CySystemDataValidator m_validator;
        /// <summary> True iff the value is valid according to the validator </summary>
        bool m_isValid;
        /// <summary> True iff this is not editable, basically saying something like "Sorry, not available" </summary>
        bool m_readOnly;
        /// <summary> Human-readable string saying why this is readonly </summary>
        string m_readOnlyReason;

        /// <summary> Displayable brute display info (not official terms) to be used for Brute TV display </summary>
        public readonly string[] DisplayInfo;
        
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="displayName">Name</param>
        /// <param name="type">Type</param>
        /// <param name="defValue">Default value</param>
        /// <param name="suppressOnDef">If true, then if it is default value, then ignore</param>
        /// <param name="description">Long description</param>
        /// <param name="validator">Validator</param>
        /// <param name="suppressAlways"> If true, always ignore</param>
        /// <param name="subTypeData">Optional: additional type info</param>
        public CySystemDataInfo(string displayName, CyExprKind type, string defValue, bool suppressOnDef, string description, CySystemDataValidator validator, bool suppressAlways, object subTypeData = null)
        {
            m_displayName = displayName;
            // DisplayInfo holds the display name split on '/', so "Clock/Source" gives { "Clock",
            // "Source" }. displayName must not be null, because Split is called on it here.
            DisplayInfo = m_displayName.Split('/');

            m_type = type;
            // A new item starts with its current value equal to its default, so Suppress is
            // initially true whenever suppressOnDef is set.
            m_curValue = m_defValue = defValue;
            m_description = description;
            m_suppressOnDef = suppressOnDef;
            m_validator = validator;
            // Items start valid and editable. Validity is only changed later through IsValid, and
            // editability through MakeReadonly/MakeEditable.
            m_isValid = true;
            m_readOnly = false;
            m_readOnlyReason = string.Empty;
            m_suppressAlways = suppressAlways;

            m_subTypeInfo = subTypeData;
        }

        /// <summary>
        /// Backwards compatible constructor
        /// </summary>
        /// <param name="displayName">Name</param>
        /// <param name="type">Type</param>
        /// <param name="defValue">Default value</param>
        /// <param name="suppressOnDef">If true, then if it is default value, then ignore</param>
        /// <param name="description">Long description</param>
        /// <param name="validator">Validator</param>
        public CySystemDataInfo(string displayName, CyExprKind type, string defValue, bool suppressOnDef, string description, CySystemDataValidator validator) :
            this(displayName, type, defValue, suppressOnDef, description, validator, false, null)
        { }
        #endregion

        #region Properties
        /// <summary> Type </summary>
        public CyExprKind Type { get { return m_type; } }
        /// <summary> Miscellaneous information about the type, e.g. min/max values, enum values, default enum values </summary>
        public object SubTypeData { get { return m_subTypeInfo; } }
        /// <summary> Current value </summary>
        public virtual string Value
        {
            get
            {
                // An invalid item reports its default rather than the stored value, so printing
                // and Suppress never see a rejected value.
                if (!IsValid)
                    return DefaultValue;
                return m_curValue;
            }
        }

        /// <summary> Getter for m_description </summary>
        public string Description
        {
            get
            {
                // The read-only reason is appended on its own line only while read-only.
                // MakeEditable leaves the old reason stored but hidden.
                return IsReadOnly ? (m_description + System.Environment.NewLine + m_readOnlyReason) : m_description;
            }
        }

        /// <summary> Human-readable reason why this is readonly, empty if editable </summary>
        public string ReadOnlyDescription
        {
            get
            {
                if (!IsReadOnly)
                    return string.Empty;
                return m_readOnlyReason;
            }
        }
        /// <summary> Default value </summary>
        public virtual string DefaultValue { get { return m_defValue; } }
        /// <summary> Validator </summary>
        public CySystemDataValidator Validator { get { return m_validator; } }
        /// <summary> True iff we should IGNORE printing this </summary>
        public bool Suppress
        {
            get
            {
                // This compares Value, not the stored value. An invalid item therefore reads as
                // its default and is suppressed when suppressOnDef is set.
                return m_suppressAlways || (m_suppressOnDef && (Value == DefaultValue));
            }
        }
        /// <summary> True iff the value is valid according to the validator </summary>
        public bool IsValid { get { return m_isValid; } set { m_isValid = value; } }
        /// <summary> True iff this is not editable, basically saying something like "Sorry, not available" </summary>
        public bool IsReadOnly { get { return m_readOnly; } }
        #endregion

        #region Methods
        /// <summary> Doesn't matter what the validator wants to do, we're readonly now </summary>
        /// <param name="reason">Human-readabled string saying why this is readonly</param>
        public void MakeReadonly(string reason)
        {
            m_readOnly = true;
            m_readOnlyReason = reason;
        }

        /// <summary> Doesn't matter what the validator wants to do, we're editable now </summary>
        public void MakeEditable()
        {
            m_readOnly = false;
        }

        /// <summary> Determines if the given value should be allowed </summary>
        /// <param name="value">Value to test </param>
        /// <returns> True iff value should be allowed</returns>
        public virtual bool IsValidValue(string value)
        {
            switch (Type)
            {
                case CyExprKind.BOOL:
                    // The comparison is exact and case-sensitive against bool.ToString(), i.e.
                    // "True" or "False". "true" is rejected.
                    return ((value == true.ToString()) || (value == false.ToString()));
                case CyExprKind.ENUM:
                    // The base class accepts no enum value. CySystemDataInfoEnum overrides this
                    // with its own value list.
                    return false;
                case CyExprKind.FLOAT:
                    return CyBasic.IsParsableFloat(value);
                case CyExprKind.INT8:
                case CyExprKind.INT16:
                case CyExprKind.INT32:
                case CyExprKind.INT64:
                    return CyBasic.IsParsableIntegerX(value);
                case CyExprKind.UINT8:
                case CyExprKind.UINT16:
                case CyExprKind.UINT32:
                    return CyBasic.IsParsableUnsignedIntegerX(value);
                case CyExprKind.STRING:
                    return true;
            }

            // Any kind not listed above, including I128 and U128, is never accepted here.
            return false;
        }

        /// <summary> Gives the official value, this is usually NOT just Value. For example, enum will give you the RHS enum value </summary>
        /// <param name="officialName"> The official KEY without fitter prefix, e.g. "MY_INT" rather than "BLAH_MY_INT" </param>
        /// <returns>Printable official value</returns>
        public virtual string GetDataPrintValue(string officialName)
        {
            string ret = string.Empty;

            switch (Type)
            {
                case CyExprKind.BOOL:
                    // Bools are printed as C literals 1/0 rather than "True"/"False".
                    ret = GetBoolPrintValue(Value);
                    break;
                case CyExprKind.FLOAT:
                case CyExprKind.INT8:
                case CyExprKind.INT16:
                case CyExprKind.INT32:
                case CyExprKind.INT64:
                case CyExprKind.UINT8:
                case CyExprKind.UINT16:
                case CyExprKind.UINT32:
                    ret = Value;
                    break;
                case CyExprKind.INT:
                case CyExprKind.UINT64:
                    // I128/U128 values are parsed as UInt64, so only 64 bits fit. A larger,
                    // negative or non-numeric value makes Parse throw. A "0x" prefix in either
                    // case selects hex.
                    System.UInt64 numuint64 = (Value.StartsWith("0x", System.StringComparison.OrdinalIgnoreCase)) ?
                            System.UInt64.Parse(Value.Substring(2), System.Globalization.NumberStyles.HexNumber) :
                            System.UInt64.Parse(Value);

                    // GetBytes follows the machine byte order. On a little-endian host, the
                    // reversal yields most-significant byte first.
                    byte[] bytearray = System.BitConverter.GetBytes(numuint64);
                    System.Array.Reverse(bytearray);

                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    // Example: "0x1A" prints as "{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x1A,
                    // }". That is always eight bytes, with a trailing ", " before the brace.
                    builder.Append("{ ");
                    foreach (byte b in bytearray)
                    {
                        builder.Append(string.Format("0x{0:X2}, ", b));
                    }

                    builder.Append("}");
                    ret = builder.ToString();
                    break;
                case CyExprKind.STRING:
                    // The value is wrapped in double quotes as is, with no escaping of its
                    // content.
                    ret = string.Format("\"{0}\"", Value);
                    break;
            }

            // Kinds not handled above, such as Enum in the base class, print as an empty string.
            return ret;
        }

        /// <summary> Utility for getting C bool value (as opposed to "true"/"false") </summary>
        /// <param name="value"> "true"/"false" or some other string </param>
        /// <returns> return "1" only for the true string, "0" for all other cases</returns>
        internal static string GetBoolPrintValue(string value)
        {
            // Only the exact string "True" maps to "1". Null, "true" or any other text maps to
            // "0".
            return (value == true.ToString()) ? "1" : "0";
        }

        /// <summary>  Sets the value if we pass the validator (if any)
        /// IMPORTANT: This method should normally only be called by GUI Editors, not the model, unless is it operating on their behalf
        /// </summary>
        /// <param name="value"></param>
        /// <returns>True iff the value change was accepted and changed</returns>
        public bool pvt_SetValue(string value)
        {
            // With no validator, every value is accepted. The validator gets this item and the
            // candidate value, and only its IsOk decides. IsValid and IsReadOnly are not checked
            // here.
            bool success = (Validator == null) || Validator(this, value).IsOk;
            if (success)
                m_curValue = value;
            return success;
        }

        /// <summary>
        /// Special structure to hold sub type information for file datatypes
        /// </summary>
        public class StrSubTypeFile
        {
            /// <summary>
            /// Displayed filter filled with "*.ext"
            /// </summary>
            public string Filter;

            /// <summary>
            /// Place to anchor relative directory
            /// </summary>
            public string AnchorDir;
        }

        /// <summary>
        /// If is type string and subtype is file, then return that subtype data...
        /// </summary>
        /// <returns>StrSubTypeFile</returns>
        public StrSubTypeFile GetFileSubType()
        {
            if (Type == CyExprKind.STRING && (SubTypeData != null))
            {
                // Returns null when SubTypeData is some other type, since "as" does not throw.
                return SubTypeData as StrSubTypeFile;
            }

            return null;
        }

        /// <summary>
        /// Returns the full path
        /// </summary>
        /// <returns>GetFullPath</returns>
        public string GetFullPath()
        {
            // Unlike GetFileSubType, this does not check that Type is String. Only the presence of
            // file sub-type data matters.
            if (SubTypeData != null)
            {
                StrSubTypeFile subtype = SubTypeData as StrSubTypeFile;
                if (subtype != null)
                {
                    // Value, not the stored value, is resolved, so an invalid item resolves its
                    // default path.
                    string pathStub = Value;
                    if (!string.IsNullOrEmpty(pathStub))
                    {
                        CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
                        CyErr err;
                        // The path is made canonical relative to the anchor directory. Any error
                        // gives an empty string rather than a partial path.
                        string fullPath = pathUtil.CreateCanonical(pathStub, subtype.AnchorDir, out err);
                        if (err.IsOk)
                        {
                            return fullPath;
                        }
                    }
                }
            }

            // Empty means no file sub-type, an empty value, or a failed path resolution.
            return string.Empty;
        }
        #endregion
    }
    #endregion

    #region CySystemDataInfoEnum class

    /// <summary>
    /// Encapsulates an enum type for the CySystemDataInfo class
    /// </summary>
    [DebuggerDisplay("Name={OfficialName}")]
    public class CySystemDataInfoEnum : CySystemDataInfo
    {
        #region Members

        /// <summary> Default key </summary>
        string m_defaultKey;
        /// <summary> Legal values (must have default) </summary>
        CyDictionary<string, string> m_validValues;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor to set members
        /// </summary>
        /// <param name="displayName">Name</param>
        /// <param name="defKey">Default key</param>
        /// <param name="suppressOnDef">If true, then if it is default value, then ignore</param>
        /// <param name="description">Long description</param>
        /// <param name="validator">Validator</param>
        /// <param name="validValues">Valid values</param>
        /// <param name="suppressAlways"> If true, always ignore</param>
        public CySystemDataInfoEnum(string displayName, string defKey, bool suppressOnDef, string description, 
            CySystemDataValidator validator, System.Collections.Generic.IDictionary<string, string> validValues, bool suppressAlways) :
            base(displayName, CyExprKind.ENUM, validValues[defKey], suppressOnDef, description, validator, suppressAlways)

        {
            // The base call has already looked up validValues[defKey], so a defKey missing from
            // validValues throws before this point. The default value is the dictionary value, not
            // the key.
            m_defaultKey = defKey;
            // The dictionary is copied, so later changes to the caller's dictionary do not affect
            // this item.
            m_validValues = new CyDictionary<string, string>(validValues);
        }

        /// <summary>
        /// Backwards compatible constructor
        /// </summary>
        /// <param name="displayName">Name</param>
        /// <param name="defKey">Default key</param>
        /// <param name="suppressOnDef">If true, then if it is default value, then ignore</param>
        /// <param name="description">Long description</param>
        /// <param name="validator">Validator</param>
        /// <param name="validValues">Valid values</param>
        public CySystemDataInfoEnum(string displayName, string defKey, bool suppressOnDef, string description,
            CySystemDataValidator validator, System.Collections.Generic.IDictionary<string, string> validValues) :
            this (displayName, defKey, suppressOnDef, description, validator, validValues, false)
        {
        }
        #endregion

        #region Properties
        /// <summary> Legal values </summary>
        public System.Collections.Generic.ICollection<string> ValidValues { get { return m_validValues.Values; } }
        /// <summary> Default key </summary>
        public string DefaultKey { get { return m_defaultKey; } }
        #endregion

        #region Methods
        /// <summary> Only accepts valid values </summary>
        /// <param name="value"> Value</param>
        /// <returns>True iff value should be allowed</returns>
        public override bool IsValidValue(string value)
        {
            // Values, not keys, are what get stored and validated. Null or empty is never
            // accepted.
            return (!string.IsNullOrEmpty(value)) && m_validValues.ContainsValue(value);
        }

        /// <summary> Only accepts valid keys </summary>
        /// <param name="key"> Key</param>
        /// <returns>True iff value should be allowed</returns>
        public bool IsValidKey(string key)
        {
            // Unlike IsValidValue, an empty or null key counts as valid.
            return string.IsNullOrEmpty(key) || m_validValues.ContainsKey(key);
        }

        /// <summary>
        /// Overridden print value for enums (RHS of the keyvalue pair)
        /// </summary>
        /// <param name="officialName">Official enum key</param>
        /// <returns>Printable official value</returns>
        public override string GetDataPrintValue(string officialName)
        {
            string ret = string.Empty;
            // Reverse lookup from the current value to its key. If several keys share the value,
            // the first in enumeration order wins.
            foreach (string key in m_validValues.Keys)
            {
                if (m_validValues[key] == Value)
                {
                    // Example: officialName "clk_src" and key "IMO" give "CLK_SRC_IMO". Only the
                    // official name is upper-cased; the key is used as is.
                    ret = officialName.ToUpper() + "_" + key;
                    break;
                }
            }

            // Empty when Value is not among the valid values, for example after pvt_SetValidValues
            // dropped it.
            return ret;
        }

        /// <summary> Setter for m_validValues but operates on more code-friendly dictionary instead of collection of CySystemDataName </summary>
        /// <param name="value">new valid values</param>
        /// IMPORTANT: This method should normally only be called by GUI Editors, not the model, unless is it operating on their behalf
        public void pvt_SetValidValues(System.Collections.Generic.IDictionary<string, string> value)
        {
            // Replaces the whole set with a copy. Neither the current value nor the default key is
            // re-checked against the new set.
            m_validValues = new CyDictionary<string, string>(value);
        }

        /// <summary> Operates on our dictionary to return the key given the value (reverse lookup) </summary>
        /// <param name="value">value</param>
        /// <returns>generated key</returns>
        /// IMPORTANT: This method should normally only be called by GUI Editors, not the model, unless is it operating on their behalf
        public string pvt_GetKeyFromValue(string value)
        {
            // Mirrors GetDataPrintValue's lookup, but returns the key alone, without the
            // official-name prefix.
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            foreach (string key in m_validValues.Keys)
            {
                if (m_validValues[key] == value)
                {
                    return key;
                }
            }
            return string.Empty;
        }


        /// <summary> Wrapper for the TryGetValue method on the member dictionary </summary>
        /// <param name="key"> Official key</param>
        /// <returns>return supposed value or default value </returns>
        public string GetValueFromKey(string key)
        {
            // An empty key gives an empty string, but an unknown key gives null from TryGetValue,
            // so callers must handle both.
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            string value;
            m_validValues.TryGetValue(key, out value);
            return value;
        }

        #endregion
    }

    #endregion
}
