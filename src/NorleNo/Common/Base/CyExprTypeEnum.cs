/*
 * Defines a user-declared enumeration expression type: a case-insensitive map from key names to
 * int values, created by CyExprTypeMgr.CreateEnumType. Every numeric and bool conversion goes
 * through the manager's IntType and ends in ConvertValue(int), which wraps the number in a
 * CyExprEnumValue bound to this type whether or not a key has that value. AddKey validates each
 * name and records its value in m_lastValue, so later unnumbered keys continue from it. ReadXml
 * and WriteXml persist the keys as an "enumerator_list" of name/value pairs, and unrecognised
 * child elements are carried through m_miscSerializer.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

#endregion

namespace NorleNo.Common.Base
{
    [Guid("9C9BB66F-BD3D-4bc5-A4D5-F228E6310248")]
    [CyTypeMapper]
    [CySerializable(Version = Version)]
    [DebuggerDisplay("Name={Name} *NumValues={m_values.Count}")]
    public class CyExprTypeEnum : CyExprType
    {
        private const int Version = 1;
        /// <summary>
        /// Holds XML children that Deserialize does not recognise, so WriteXml can emit them again.
        /// </summary>
        private CyXmlMiscSerializer m_miscSerializer;
        /// <summary>
        /// Key lookups ignore case (OrdinalIgnoreCase), so "Red" and "RED" are one key; several
        /// keys may still share the same value.
        /// </summary>
        private CySortedDictionary<string,int> m_values;
        /// <summary>
        /// Value given to the most recently added key; it starts at -1 in the public constructor so
        /// the first AddKey(name) gets 0.
        /// </summary>
        private int m_lastValue;

        #region Instance Members

        #region Constructors

        public CyExprTypeEnum(string name, CyExprTypeMgr typeMgr) : base(CyExprKind.ENUM, name, typeMgr)
        {
            m_values = new CySortedDictionary<string,int>(CyStringComparer.OrdinalIgnoreCase);
            m_lastValue = -1;
            m_miscSerializer= new CyXmlMiscSerializer();
        }

        protected CyExprTypeEnum(CyArchiver ar) : base(ar)
        {
            m_miscSerializer = new CyXmlMiscSerializer();
        }

        #endregion

        #region Specific Members

        public IEnumerable<string> Keys
        {
            get { return m_values.Keys; }
        }

        public int Count
        {
            get { return m_values.Count; }
        }

        /// <summary>
        /// Settable, so callers can move the point from which the next auto-numbered AddKey(name)
        /// continues.
        /// </summary>
        public int LastValue
        {
            get { return m_lastValue; }
            set { m_lastValue = value; }
        }

        #endregion

        #region Overridden properties

        public override bool IsBuiltInType
        {
            get { return false; }
        }

        #endregion

        #region CyExprType Members

        public override object ConvertValue(bool src)
        {
            object tmp = TypeMgr.IntType.ConvertValue(src);
            // The unboxing cast requires IntType.ConvertValue to return a boxed int; that number
            // then becomes an enum value of this type.
            return ConvertValue((int)tmp);
        }

        public override object ConvertValue(CyExprEnumValue src)
        {
            // This is a reference comparison: a value already of this type is returned as is,
            // while one from another enum is rebuilt from its number only.
            if (src.Type == this)
            {
                return src;
            }
            else
            {
                return new CyExprEnumValue(this, src.Value);
            }
        }

        public override object ConvertValue(CyErr src)
        {
            ConversionError(src);
            return null;
        }

        public override object ConvertValue(double src)
        {
            object tmp = TypeMgr.IntType.ConvertValue(src);
            return ConvertValue((int)tmp);
        }

        public override object ConvertValue(int src)
        {
            // There is no range check, so 42 in an enum whose keys hold 0..2 still yields an enum
            // value; IsKnownValue tells whether any key has it.
            return new CyExprEnumValue(this, src);
        }

        public override object ConvertValue(uint src)
        {
            object tmp = TypeMgr.IntType.ConvertValue(src);
            return ConvertValue((int)tmp);
        }

        public override object ConvertValue(short src)
        {
            object tmp = TypeMgr.IntType.ConvertValue(src);
            return ConvertValue((int)tmp);
        }

        public override object ConvertValue(ushort src)
        {
            object tmp = TypeMgr.IntType.ConvertValue(src);
            return ConvertValue((int)tmp);
        }

        public override object ConvertValue(byte src)
        {
            object tmp = TypeMgr.IntType.ConvertValue(src);
            return ConvertValue((int)tmp);
        }

        public override object ConvertValue(sbyte src)
        {
            object tmp = TypeMgr.IntType.ConvertValue(src);
            return ConvertValue((int)tmp);
        }

        public override object ConvertValue(string src)
        {
            // Figure out if the string is already an enum key
            int val;
            // A key match wins over any prefix parsing; the lookup ignores case, but the resulting
            // value records src as the caller spelled it.
            if (m_values.TryGetValue(src, out val))
            {
                // Build an enum value with the key the user used.
                return new CyExprEnumValue(src, this, val);
            }

            // The string may contain a pseudo-type prefix, e.g. "hex:"
            CyExprType srcType = GetExprTypeFromStringValue(src);
            // With no recognisable type, the value becomes int.MinValue, which
            // base.ConvertValue(object) then converts.
            object convertedVal = (null != srcType) ? srcType.ConvertValue(src) : int.MinValue;

            return base.ConvertValue(convertedVal);
        }

        #endregion

        #region Instance members

        public CyErr AddKey(string name)
        {
            // Auto-numbering: after A is added with 5, AddKey("B") gives B the value 6, because
            // m_lastValue was set to 5.
            return AddKey(name, m_lastValue + 1);
        }

        public CyErr AddKey(string name, int value)
        {
            // The duplicate check runs before the syntax check, so a taken name reports the
            // duplicate error. Either failure leaves m_values and m_lastValue unchanged.
            if (m_values.ContainsKey(name))
            {
                return new CyErr("Enumeration '{0}' already contains value name '{1}'.", Name, name);
            }

            CyErr syntaxErr = CyBasic.IsValidIdentifierName(name);
            if (syntaxErr.IsNotOk)
            {
                return new CyErr("Invalid identifier name '{0}': {1}", name, syntaxErr.Message);
            }

            // m_lastValue follows the explicit value even when it is lower than earlier ones:
            // after C=10 and then D=2, the next auto key gets 3.
            m_lastValue = value;
            m_values.Add(name, value);
            return CyErr.Ok;
        }

        public CyErr RemoveKey(string name)
        {
            // Removing a key leaves m_lastValue as it is, so numbering continues past removed
            // keys.
            if (m_values.Remove(name))
            {
                return CyErr.Ok;
            }

            return KeyDoesNotExist(name);
        }

        public CyErr SetValue(string name, int value)
        {
            if (m_values.ContainsKey(name))
            {
                // Only an existing key's value changes here; m_lastValue is not updated.
                m_values[name] = value;
                return CyErr.Ok;
            }
            return KeyDoesNotExist(name);
        }

        public string GetKeyForValue(int value)
        {
            // Linear scan in the dictionary's key order, so when several keys share a value the
            // first one met is returned; with no match the decimal text, e.g. "7", is returned.
            foreach (string name in m_values.Keys)
            {
                if (m_values[name] == value)
                {
                    return name;
                }
            }

            return value.ToString();
        }

        public bool IsKnownValue(int value)
        {
            return m_values.ContainsValue(value);
        }

        #endregion

        #region Overridden instance members

        public override bool IsOfType(object obj)
        {
            return obj is CyExprEnumValue;
        }

        #endregion

        #region Specific instance members

        public int GetValueForKey(string name)
        {
            int val;
            if (m_values.TryGetValue(name, out val))
            {
                return val;
            }

            // -1 can also be a real key value, so use the out overload to tell a missing key apart
            // from a key whose value is -1.
            return -1;
        }

        public bool GetValueForKey(string name, out int val)
        {
            if (m_values.TryGetValue(name, out val))
            {
                return true;
            }
            return false;
        }

        public bool IsKnownKey(string name)
        {
            return m_values.ContainsKey(name);
        }

        /// <summary>
        /// Runs the same checks as AddKey without adding anything, so a name can be validated in
        /// advance.
        /// </summary>
        public CyErr IsValidKey(string name)
        {
            if (m_values.ContainsKey(name))
            {
                return new CyErr("Enumeration '{0}' already contains value name '{1}'.", Name, name);
            }

            CyErr syntaxErr = CyBasic.IsValidIdentifierName(name);
            if (syntaxErr.IsNotOk)
            {
                return new CyErr("Invalid identifier name '{0}': {1}", name, syntaxErr.Message);
            }

            return CyErr.Ok;
        }

        private CyErr KeyDoesNotExist(string name)
        {
            return new CyErr("Enum type '{0}' does not contain key '{1}'.", Name, name);
        }

        #endregion

        #endregion

        #region Specific Members

        public void CopyKeys(CyExprTypeEnum src)
        {
            // Each pair goes through AddKey, so names this enum already has keep their current
            // value, and m_lastValue ends at the last copied value.
            foreach (string name in src.m_values.Keys)
            {
                AddKey(name, src.m_values[name]);
            }
        }

        public bool TypesEqual(object obj)
        {
            // obj must be a CyExprTypeEnum or the cast throws. Only keys and values are compared,
            // not type names: the counts must match, then each key of this enum must exist in obj
            // with the same value.
            CyExprTypeEnum enumObj = (CyExprTypeEnum)obj;

            if (m_values.Count != enumObj.m_values.Count)
            {
                return false;
            }

            foreach (string str in m_values.Keys)
            {
                if (!enumObj.m_values.ContainsKey(str))
                {
                    return false;
                }

                if (enumObj.m_values[str] != this.m_values[str])
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region CyExprType implementation

        private void Deserialize(XmlReader reader, string expectedEndTag)
        {
            ZalroVio.SuppressUnused(expectedEndTag);

            if (reader.IsEmptyElement)
            {
                return;
            }

            CyXmlSerializableTools.ReadToContent(reader);

            CyXmlSubtreeMarker marker = new CyXmlSubtreeMarker(reader);
            while (!marker.IsDone())
            {
                switch (reader.LocalName)
                {
                    case "enumerator_list":
                        DeserializeEnumList(reader);
                        CyXmlSerializableTools.ReadToContent(reader);
                        break;

                    default:
                        // Any other child goes to m_miscSerializer and is written back later by
                        // WriteXml through WriteData.
                        m_miscSerializer.AddData(reader);
                        break;
                }
            }
        }

        private void DeserializeEnumList(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            Dictionary<string, string> keyValList = CyXmlSerializableTools.ReadNameValList(reader);
            foreach (KeyValuePair<string, string> keyVal in keyValList)
            {
                // int.Parse throws on a non-numeric value. Each pair goes through AddKey, so a
                // duplicate or invalid name is not added.
                int val = int.Parse(keyVal.Value);
                AddKey(keyVal.Key, val);
            }
        }

        #endregion

        public void ReadXml(XmlReader reader)
        {
            int version;
            string expectedEndTag;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyExprTypeEnum), out expectedEndTag, out version))
            {
                switch (version)
                {
                    // Only version 1 is read; any other version throws CyXmlUnknownVersion.
                    case Version:
                        Deserialize(reader, expectedEndTag);
                        break;

                    default:
                        throw new CyXmlUnknownVersion(typeof(CyExprTypeEnum).ToString(), version, reader.Depth);
                }
            }

            // Runs even when ReadTypeStartElement returned false, checking against the end tag it
            // reported.
            CyXmlSerializableTools.CheckEndElement(reader, expectedEndTag);

            CyXmlSerializableTools.ReadToContent(reader);
        }

        public void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyExprTypeEnum), Version);

            writer.WriteStartElement("enumerator_list");
            Dictionary<string, string> nvc = new Dictionary<string, string>();
            // Pairs are written in Keys order, each value formatted with int.ToString() so
            // DeserializeEnumList can parse it back.
            foreach (string key in this.Keys)
            {
                int val = GetValueForKey(key);
                nvc.Add(key, val.ToString());
            }
            CyXmlSerializableTools.WriteNameValPairList(writer, nvc);
            writer.WriteEndElement();

            // Misc data goes after enumerator_list, so a read/write cycle keeps unrecognised
            // children in the output.
            m_miscSerializer.WriteData(writer);

            writer.WriteEndElement();
        }

        public override string GetDefaultValue()
        {
            // The default is the text "0", meaning enum value 0 whether or not a key maps to it.
            return "0";
        }
    }
}
