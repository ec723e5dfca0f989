/*==============================================================================
* File name: CyExprTypeMgr.cs
* 
* Description:
* This file defines the ExpressionEditor type manager, which holds all the
* expression types and is used to perform expression type conversions.
================================================================================*/

#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

#endregion

namespace NorleNo.Common.Base
{
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    [Guid("B0D670AD-D48F-47cb-9D0B-B1642BAB195C")]
    public class CyExprTypeMgr : IXmlSerializable, ICyCloneable<CyExprTypeMgr>, ICloneable
    {
        private const int Version = 1;
        /// <summary>
        /// Holds every type under its Name, case-insensitively (OrdinalIgnoreCase), so "Bool" finds
        /// the bool type and names that differ only in case collide.
        /// </summary>
        private CySortedDictionary<string, CyExprType> m_types;
        private string m_tag;
        /// <summary>
        /// Keeps XML children that ReadXml does not recognise, for WriteXml to emit again.
        /// </summary>
        private CyXmlMiscSerializer m_miscSerializer;

        /// <summary>
        /// Called by each constructor; it only sets up m_miscSerializer, and m_types is filled or
        /// copied separately.
        /// </summary>
        private void InitExprTypeMgr()
        {
            m_miscSerializer = new CyXmlMiscSerializer();
        }

        /// <summary>
        /// Initialize the expression type manager. The type manager doesn't
        /// know about project-defined enum types at this point. These types
        /// must be added later via the CreateEnumType() method.
        /// </summary>
        public CyExprTypeMgr(string tag)
        {
            // Each built-in type is stored under the name it reports. The shortcut properties
            // below index by fixed names such as "bool", "int" and "string", so those must match
            // what each type reports.
            m_tag = tag;
            m_types = new CySortedDictionary<string,CyExprType>(CyStringComparer.OrdinalIgnoreCase);

            // Bool

            CyExprTypeBool eb = new CyExprTypeBool(this);
            AddExprType(eb);

            // Error

            CyExprTypeError ee = new CyExprTypeError(this);
            AddExprType(ee);

            // Float

            CyExprTypeFloat ef = new CyExprTypeFloat(this);
            AddExprType(ef);

            // String

            CyExprTypeString es = new CyExprTypeString(this);
            AddExprType(es);

            // Int8

            CyExprTypeInt8 e8 = new CyExprTypeInt8(this);
            AddExprType(e8);

            // UInt8

            CyExprTypeUInt8 eu8 = new CyExprTypeUInt8(this);
            AddExprType(eu8);

            // Int16
            CyExprTypeInt16 e16 = new CyExprTypeInt16(this);
            AddExprType(e16);

            // UInt16

            CyExprTypeUInt16 eu16 = new CyExprTypeUInt16(this);
            AddExprType(eu16);

            // Int

            CyExprTypeInt e = new CyExprTypeInt(this);
            AddExprType(e);

            // Int32

            CyExprTypeInt32 e32 = new CyExprTypeInt32(this);
            AddExprType(e32);

            // UInt

            CyExprTypeUInt32 eu32 = new CyExprTypeUInt32(this);
            AddExprType(eu32);

            InitExprTypeMgr();
        }

        /// <summary>
        /// Copies the table, but the type objects themselves, enums included, come from copy's
        /// table. GetTempCopy builds fresh enum objects on top of this when the copy must not share
        /// them.
        /// </summary>
        public CyExprTypeMgr(CyExprTypeMgr copy)
        {
            m_tag = copy.m_tag;

            // Create shallow clone as the CyExprType instances should be unique/constant

            m_types = copy.m_types.ShallowClone();
            InitExprTypeMgr();
        }

        protected CyExprTypeMgr(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            InitExprTypeMgr();
        }

        public int TypeCount
        {
            get { return m_types.Count; }
        }

        public IEnumerable<string> TypeNames
        {
            get { return m_types.Keys; }
        }

        public IEnumerable<CyExprType> Types
        {
            get { return m_types.Values; }
        }

        /// <summary>
        /// Shortcut to get to the built-in bool type.
        /// </summary>
        public CyExprType BoolType
        {
            // Unlike GetExprType, these shortcuts read the table through its indexer rather than
            // TryGetValue.
            get { return m_types["bool"]; }
        }

        /// <summary>
        /// Shortcut to get to the built-in error type.
        /// </summary>
        public CyExprType ErrorType
        {
            get { return m_types["error"]; }
        }

        /// <summary>
        /// Shortcut to get to the built-in float type.
        /// </summary>
        public CyExprType FloatType
        {
            get { return m_types["float"]; }
        }

        /// <summary>
        /// Shortcut to get to the built-in int type.
        /// </summary>
        public CyExprType IntType
        {
            get { return m_types["int"]; }
        }

        /// <summary>
        /// Shortcut to get to the built-in Int32 type.
        /// </summary>
        public CyExprType Int32Type
        {
            get { return m_types["int32"]; }
        }

        /// <summary>
        /// Shortcut to get to the built-in UInt32 type.
        /// </summary>
        public CyExprType UInt32Type
        {
            get { return m_types["uint32"]; }
        }

        /// <summary>
        /// Shortcut to get to the built-in Int8 type.
        /// </summary>
        public CyExprType Int8Type
        {
            get { return m_types["int8"]; }
        }

        /// <summary>
        /// Shortcut to get to the built-in UInt8 type.
        /// </summary>
        public CyExprType UInt8Type
        {
            get { return m_types["uint8"]; }
        }

        /// <summary>
        /// Shortcut to get to the built-in Int16 type.
        /// </summary>
        public CyExprType Int16Type
        {
            get { return m_types["int16"]; }
        }

        /// <summary>
        /// Shortcut to get to the built-in UInt16 type.
        /// </summary>
        public CyExprType UInt16Type
        {
            get { return m_types["uint16"]; }
        }

        /// <summary>
        /// Shortcut to get to the built-in string type.
        /// </summary>
        public CyExprType StringType
        {
            get { return m_types["string"]; }
        }

        /// <summary>
        /// Get the pseudo-value that corresponds to the bool type when it
        /// has a FALSE value.
        /// </summary>
        public string BoolValFalse
        {
            get{return CyExprTypeBool.FALSE;}
        }

        /// <summary>
        /// Get the pseudo-value that corresponds to the bool type when it
        /// has a TRUE value.
        /// </summary>
        public string BoolValTrue
        {
            get{return CyExprTypeBool.TRUE;}
        }

        /// <summary>
        /// Names are collected first and removed in a second loop, so m_types is not changed while
        /// its Values are being enumerated.
        /// </summary>
        public void ClearNonBuiltinTypes()
        {
            List<string> removeList = new List<string>();

            foreach (CyExprType type in m_types.Values)
            {
                if (!type.IsBuiltInType)
                {
                    removeList.Add(type.Name);
                }
            }

            foreach (string name in removeList)
            {
                m_types.Remove(name);
            }
        }

        /// <summary>
        /// Returns null for an unknown name instead of throwing; the lookup ignores case.
        /// </summary>
        public CyExprType GetExprType(string name)
        {
            CyExprType type;

            if (!m_types.TryGetValue(name, out type))
            {
                type = null;
            }

            return type;
        }

        public bool IsKnownTypeName(string enumName)
        {
            if (m_types.ContainsKey(enumName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns whether the given enum name is one that hasn't been
        /// used yet, while also syntax-checking the name.
        /// </summary>
        public bool IsValidName(string enumName, out CyErr err)
        {
            // Checks only type names and identifier syntax, not enum key names; use
            // IsUniqueValidName with globalSpace set to true for that.
            return IsUniqueValidName(enumName, false, out err);
        }

        public bool IsUniqueValidName(string enumName, bool globalSpace, out CyErr err)
        {
            // The checks run in order: an existing type name, identifier syntax, then, only when
            // globalSpace is true, every enum's key names. The first failure sets err and returns
            // false. Example: with an enum holding key Red, IsUniqueValidName("red", true, out
            // err) fails because key lookups ignore case.
            if (m_types.ContainsKey(enumName))
            {
                err = new CyErr("Enumeration type already exists.", enumName);
                return false;
            }

            CyErr syntaxErr = CyBasic.IsValidIdentifierName(enumName);
            if (syntaxErr.IsNotOk)
            {
                err = new CyErr("Invalid identifier name '{0}': {1}", enumName, syntaxErr.Message);
                return false;
            }

            if (globalSpace)
            {
                foreach (CyExprType type in m_types.Values)
                {
                    if (type.IsEnumType)
                    {
                        CyExprTypeEnum enumType = type as CyExprTypeEnum;
                        if (enumType.IsKnownKey(enumName))
                        {
                            err = new CyErr("Enumeration '{0}' already contains value name '{1}'.", enumType.Name, enumName);
                            return false;
                        }
                    }
                }
            }

            err = CyErr.Ok;
            return true;
        }

        public bool IsKnownEnumValue(string enumName)
        {
            CyExprType type;
            return IsKnownEnumValue(enumName, out type);
        }

        /// <summary>
        /// Returns the first enum in table order that has the key; the public overload discards the
        /// type it finds.
        /// </summary>
        private bool IsKnownEnumValue(string enumName, out CyExprType exprType)
        {
            foreach (CyExprType type in m_types.Values)
            {
                if (type.IsEnumType)
                {
                    CyExprTypeEnum enumType = type as CyExprTypeEnum;
                    if (enumType.IsKnownKey(enumName))
                    {
                        exprType = enumType;
                        return true;
                    }
                }
            }

            exprType = null;
            return false;
        }

        /// <summary>
        /// Searches the enums in table order, so if two enums share a key name the first one wins;
        /// returns null when none has the key.
        /// </summary>
        public CyExprEnumValue GetEnumValueByName(string name)
        {
            foreach (CyExprType type in m_types.Values)
            {
                if (type.IsEnumType)
                {
                    CyExprTypeEnum enumType = type as CyExprTypeEnum;
                    if (enumType.IsKnownKey(name))
                    {
                        // The value carries name as the caller passed it, not necessarily the
                        // key's stored spelling.
                        return new CyExprEnumValue(name, enumType, enumType.GetValueForKey(name));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// enumType stays null when the name is rejected, so callers must check the returned error
        /// before using it. Key names of other enums are not checked here.
        /// </summary>
        public CyErr CreateEnumType(string enumName, out CyExprTypeEnum enumType)
        {
            enumType = null;

            CyErr err;
            if (!IsValidName(enumName, out err))
            {
                return err;
            }

            enumType = new CyExprTypeEnum(enumName, this);
            AddExprType(enumType);

            return CyErr.Ok;
        }

        public CyErr RemoveType(CyExprType type)
        {
            // Built-in types are refused. Other types are removed by their Name, and Ok is
            // returned even if that name was not in the table.
            if (type.IsBuiltInType)
            {
                return new CyErr("Unable to remove built-in type '{0}'.", type.Name);
            }

            m_types.Remove(type.Name);
            return CyErr.Ok;
        }

        /// <summary>
        /// The dictionary key and the type's own Name both change to newName. If newName is
        /// already taken by another type, an error is returned and the table is left unchanged.
        /// </summary>
        public CyErr ReplaceTypeName(CyExprType type, string newName)
        {
            // Renaming a type to its own name, or to a case variant of it, passes this check
            // because the lookup finds the same object.
            CyExprType existing = GetExprType(newName);
            if (existing != null && !ReferenceEquals(existing, type))
            {
                return new CyErr("Type '{0}' already exists.", newName);
            }

            // Remove type with old name

            m_types.Remove(type.Name);

            // Add type back with new name

            type.Name = newName;
            // The type is re-keyed under newName after its Name is set, so key and Name stay
            // equal; RemoveType and ClearNonBuiltinTypes remove by Name and rely on that.
            m_types.Add(newName, type);
            return CyErr.Ok;
        }

        private void AddExprType(CyExprType type)
        {
            m_types.Add(type.Name, type);
        }

        public object Convert(object value, CyExprKind newKind)
        {
            // Uses the enum member's ToString() as the type name: CyExprKind.BOOL becomes "BOOL",
            // which still finds "bool" because the lookup ignores case.
            return Convert(value, newKind.ToString());
        }

        public object Convert(object value, string dstTypeName)
        {
            object newValue = null;
            CyExprType type;
            if (m_types.TryGetValue(dstTypeName, out type))
            {
                // Calls ConvertValue with value as an object, leaving the choice of conversion by
                // runtime type to the destination type.
                newValue = type.ConvertValue(value);
            }
            else
            {
                // An unknown name throws ArgumentException here, unlike GetExprType, which returns
                // null.
                throw new ArgumentException(string.Format("Internal error: Unable to find expression type '{0}'.", dstTypeName), dstTypeName);
            }

            return newValue;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public void MergeTypes(CyExprTypeMgr source, out CyErr err)
        {
            bool badMerge = false;

            // Only enum types from source are considered; all other types in source are skipped.
            foreach (string name in source.m_types.Keys)
            {
                if (source.GetExprType(name) as CyExprTypeEnum != null)
                {
                    // A same-named enum must hold identical keys and values (TypesEqual). A
                    // difference only sets badMerge, and the loop continues, so other new enums
                    // are still added.
                    if (m_types.ContainsKey(name))
                    {
                        CyExprTypeEnum newEnum = (CyExprTypeEnum)m_types[name];
                        if (!newEnum.TypesEqual(source.m_types[name]))
                        {
                            badMerge = true;
                        }
                    }
                    else
                    {
                        CyExprTypeEnum enumType;
                        // An enum name missing here is created and filled with source's keys and
                        // values.
                        CreateEnumType(name, out enumType);
                        enumType.CopyKeys((CyExprTypeEnum)source.m_types[name]);
                    }
                }
            }

            // The error only says some enum conflicted; enums added before or after the conflict
            // stay in this manager.
            if (badMerge)
            {
                err = new CyErr("Duplicate type names with different enumeration list.");
                return;
            }

            err = CyErr.Ok;
            return;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public CyExprTypeMgr GetTempCopy()
        {
            // Create the copy of this

            CyExprTypeMgr copy = Clone();

            // Install the new copies of enums in the dictionary

            copy.m_types = new CySortedDictionary<string, CyExprType>(CyStringComparer.OrdinalIgnoreCase);
            // Replaces the table taken from Clone with one in which each enum is a fresh
            // CyExprTypeEnum holding copied keys, while non-enum types are the same objects.
            // Editing an enum in the copy therefore leaves this manager's enums unchanged.
            foreach (KeyValuePair<string, CyExprType> pair in m_types)
            {
                if (pair.Value.IsEnumType)
                {
                    CyExprTypeEnum newEnum = new CyExprTypeEnum(pair.Value.Name, pair.Value.TypeMgr);
                    newEnum.CopyKeys((CyExprTypeEnum)pair.Value);
                    copy.m_types.Add(pair.Key, newEnum);
                }
                else
                {
                    copy.m_types.Add(pair.Key, pair.Value);
                }
            }

            // Done

            return copy;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public CyVector<CyExprTypeEnum> GetEnumList()
        {
            CyVector<CyExprTypeEnum> enums = new CyVector<CyExprTypeEnum>();

            // Returns copies, not the stored enums, so editing them does not change this manager
            // until ReplaceEnums installs them.
            foreach (KeyValuePair<string, CyExprType> pair in m_types)
            {
                if (pair.Value.IsEnumType)
                {
                    CyExprTypeEnum newEnum = new CyExprTypeEnum(pair.Value.Name, pair.Value.TypeMgr);
                    newEnum.CopyKeys((CyExprTypeEnum)pair.Value);
                    enums.Add(newEnum);
                }
            }

            return enums;
        }

        /// <summary>
        /// Pairs with GetEnumList: every non-built-in type is removed, then the given enums are
        /// added as they are, under their own Names.
        /// </summary>
        public void ReplaceEnums(CyVector<CyExprTypeEnum> newTypes)
        {
            // Remove all user type references from the list.
            ClearNonBuiltinTypes();

            // Add back the new types.
            foreach (CyExprTypeEnum type in newTypes)
            {
                AddExprType(type);
            }
        }

        #region ICloneable Members

        public CyExprTypeMgr Clone()
        {
            return new CyExprTypeMgr(this);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region ICYXmlSerializable Members

        private void Deserialize(XmlReader reader, string expectedEndTag)
        {
            ZalroVio.SuppressUnused(expectedEndTag);

            if (reader.IsEmptyElement)
            {
                return;
            }

            CyXmlSubtreeMarker marker = new CyXmlSubtreeMarker(reader);
            while (!marker.IsDone())
            {
                switch (reader.LocalName)
                {
                    // Each enumeration_type child creates an enum from its name attribute and lets
                    // that enum read its own nested element.
                    case "enumeration_type":
                        DeserializeEnum(reader);
                        CyXmlSerializableTools.ReadToContent(reader);
                        break;

                    default:
                        // Other children are kept by m_miscSerializer and written back by
                        // WriteXml.
                        m_miscSerializer.AddData(reader);
                        break;
                }
            }
        }

        private void DeserializeEnum(XmlReader reader)
        {
            // The name attribute is read here, while the reader is still on this element and
            // before enumType.ReadXml moves it on.
            string name = reader["name"];
            CyExprTypeEnum enumType;
            CreateEnumType(name, out enumType);
            enumType.ReadXml(reader);
        }



        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            // Not implemented
            throw new Exception("The method or operation is not implemented.");
        }

        public void ReadXml(XmlReader reader)
        {
            // See if the call is creating an instance

            int version;
            string expectedEndTag;
            // True means a type start element of a supported version was found. On false the
            // reader must sit on an end element, or CyXmlUnexpectedElement is thrown.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof (CyExprTypeMgr), out expectedEndTag, out version))
            {
                switch (version)
                {
                    case Version:
                        Deserialize(reader, expectedEndTag);
                        break;

                    default:
                        throw new CyXmlUnknownVersion(typeof (CyExprTypeMgr).ToString(), version, reader.Depth);
                }
            }
            else if (XmlNodeType.EndElement != reader.NodeType)
            {
                string guidStr = CyXmlSerializableTools.CreateGuidString(typeof (CyExprTypeMgr).GUID);
                throw new CyXmlUnexpectedElement(reader.LocalName, guidStr, reader.Depth);
            }

            CyXmlSerializableTools.ReadToContent(reader);
        }

        public void WriteXml(XmlWriter writer)
        {
            // Write the start tag
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof (CyExprTypeMgr), Version);

            // Write contents.
            foreach (string name in TypeNames)
            {
                // Only enum types are written, each in an enumeration_type element carrying the
                // name attribute that DeserializeEnum reads; non-enum types are not written.
                CyExprTypeEnum exprTypeEnum = GetExprType(name) as CyExprTypeEnum;
                if (exprTypeEnum != null)
                {
                    writer.WriteStartElement("enumeration_type");
                    writer.WriteAttributeString("name", name);
                    exprTypeEnum.WriteXml(writer);
                    writer.WriteEndElement();
                }
            }
            // Misc data follows the enums, matching the children that Deserialize set aside.
            m_miscSerializer.WriteData(writer);

            // Write end tag
            writer.WriteEndElement();
        }

        #endregion

        #endregion
    }
}
