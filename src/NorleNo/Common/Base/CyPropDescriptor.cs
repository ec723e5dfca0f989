using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// One property of a CyPropBag as the property grid sees it. The descriptor holds the value
    /// itself (the component passed to GetValue/SetValue plays no part), knows its default,
    /// editor, converter, allowed values and validator, and reports changes through ValueChanged.
    /// Properties are keyed by their culture-independent InsensitiveName; Name is what is shown.
    /// </summary>
    [CyTypeMapper]
    [Guid("045C44E0-605F-43F7-96A9-3850E9EFF726")]
    public class CyPropDescriptor : PropertyDescriptor, ICyPropDescriptorValidate, ICloneable
    {
        private const int XML_VERSION = 1;
        private const string XML_NAME = "name";

        protected object m_value;
        protected CyProxyTypeConverter m_converter;

        private Type m_propType;
        private string m_name;
        private string m_insensitiveName;
        private object m_defaultValue;
        private string m_description;
        private string m_category;
        private object m_editor;
        private CyPropValidator m_validator;
        private bool m_isExclusive;
        private ICollection m_valueSet;
        private CySerializationMode m_serialMode;
        private bool m_readOnly;
        private bool m_designTimeOnly;
        private bool m_valueChanged;

        public event EventHandler<CyPropChangedEventArgs> ValueChanged;

        #region construction
        /// <summary>
        /// For descriptors read back from XML: the value is a string until ReadXml says otherwise.
        /// </summary>
        public CyPropDescriptor()
            : this(typeof(string), string.Empty, null, string.Empty, string.Empty)
        {
        }

        public CyPropDescriptor(CyPropDescriptor orig)
            : base(orig.Name, null)
        {
            m_propType = orig.m_propType;
            m_name = orig.m_name;
            m_insensitiveName = orig.m_insensitiveName;
            m_defaultValue = orig.m_defaultValue;
            m_description = orig.m_description;
            m_category = orig.m_category;
            m_editor = orig.m_editor;
            m_validator = orig.m_validator;
            m_isExclusive = orig.m_isExclusive;
            m_valueSet = orig.m_valueSet;
            m_serialMode = orig.m_serialMode;
            m_readOnly = orig.m_readOnly;
            m_designTimeOnly = orig.m_designTimeOnly;
            m_converter = orig.m_converter;
            m_value = orig.m_value;
            EqualityComparer = orig.EqualityComparer;
        }

        public CyPropDescriptor(string name, object defaultValue, string description, string category, string SETTING_ID)
            : this(TypeOf(defaultValue), name, defaultValue, description, category, SETTING_ID: SETTING_ID)
        {
        }

        public CyPropDescriptor(string name, object defaultValue, string description, string category, string insensitiveName, bool readOnly)
            : this(TypeOf(defaultValue), name, defaultValue, description, category, SETTING_ID: insensitiveName, readOnly: readOnly)
        {
        }

        /// <summary>
        /// A property whose value is picked from values (only from them when isExclusive).
        /// </summary>
        public CyPropDescriptor(string name, object defaultValue, string description, string category, bool isExclusive,
            ICollection values, string insensitiveName)
            : this(TypeOf(defaultValue), name, defaultValue, description, category, isExclusive: isExclusive, values: values,
                   SETTING_ID: insensitiveName)
        {
        }

        public CyPropDescriptor(string name, object defaultValue, string description, string category, CyPropValidator validator,
            bool isExclusive, ICollection values, string SETTING_ID)
            : this(TypeOf(defaultValue), name, defaultValue, description, category, Validator: validator, isExclusive: isExclusive,
                   values: values, SETTING_ID: SETTING_ID)
        {
        }

        public CyPropDescriptor(Type propType, string name, object defaultValue, string description, string category,
            object editor, TypeConverter converter, string insensitiveName)
            : this(propType, name, defaultValue, description, category, editor, converter, null, false, null,
                   CySerializationMode.STANDARD, insensitiveName)
        {
        }

        /// <param name="propType">the type of the value</param>
        /// <param name="name">the name shown</param>
        /// <param name="defaultValue">the starting and reset value</param>
        /// <param name="description">the help text shown</param>
        /// <param name="category">the group shown under</param>
        /// <param name="Editor">the UITypeEditor for the value (null: the type's own)</param>
        /// <param name="Converter">the converter for the value (null: the type's own)</param>
        /// <param name="Validator">checks new values (null: any value)</param>
        /// <param name="isExclusive">only values from values can be chosen</param>
        /// <param name="values">the values offered (null: the converter's)</param>
        /// <param name="mode">which saves of the bag write this property</param>
        /// <param name="SETTING_ID">the key of the property (null: the name)</param>
        /// <param name="readOnly">the value cannot be edited</param>
        /// <param name="AtDesignTime">the property is only shown at design time</param>
        public CyPropDescriptor(Type propType, string name, object defaultValue, string description, string category,
            object Editor = null, TypeConverter Converter = null, CyPropValidator Validator = null, bool isExclusive = false,
            ICollection values = null, CySerializationMode mode = CySerializationMode.STANDARD, string SETTING_ID = null,
            bool readOnly = false, bool AtDesignTime = false)
            : base(name ?? string.Empty, null)
        {
            m_propType = propType ?? typeof(object);
            m_name = name ?? string.Empty;
            m_insensitiveName = SETTING_ID;
            m_defaultValue = defaultValue;
            m_description = description ?? string.Empty;
            m_category = category ?? string.Empty;
            m_editor = Editor;
            m_validator = Validator;
            m_isExclusive = isExclusive;
            m_valueSet = values;
            m_serialMode = mode;
            m_readOnly = readOnly;
            m_designTimeOnly = AtDesignTime;
            m_converter = new CyProxyTypeConverter(Converter ?? TypeDescriptor.GetConverter(m_propType), isExclusive, values);
            m_value = defaultValue;
        }

        private static Type TypeOf(object value)
        {
            return value == null ? typeof(string) : value.GetType();
        }

        public virtual CyPropDescriptor Clone()
        {
            CyPropDescriptor copy = (CyPropDescriptor)MemberwiseClone();
            copy.ValueChanged = null;
            return copy;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        #region what the grid shows
        public override string Name { get { return m_name; } }
        public override string DisplayName { get { return m_name; } }
        public override string Description { get { return m_description; } }
        public override string Category { get { return m_category; } }

        /// <summary>
        /// The key of the property, the same in every language.
        /// </summary>
        public virtual string InsensitiveName { get { return m_insensitiveName ?? m_name; } }

        public override Type PropertyType { get { return m_propType; } }
        public override Type ComponentType { get { return typeof(CyPropBag); } }
        public override bool IsReadOnly { get { return m_readOnly; } }
        public override bool DesignTimeOnly { get { return m_designTimeOnly; } }
        public override TypeConverter Converter { get { return m_converter; } }

        public void SetReadOnly(bool readOnly)
        {
            m_readOnly = readOnly;
        }

        public override object GetEditor(Type editorBaseType)
        {
            if (m_editor != null && editorBaseType.IsInstanceOfType(m_editor))
            {
                return m_editor;
            }
            return base.GetEditor(editorBaseType);
        }

        public object DefaultValue
        {
            get { return m_defaultValue; }
            set { m_defaultValue = value; }
        }
        public CySerializationMode SerialMode { get { return m_serialMode; } }
        public bool IsExclusive { get { return m_isExclusive; } }

        /// <summary>
        /// The values offered for the property, or null.
        /// </summary>
        public virtual ICollection ValueSet
        {
            get { return m_valueSet; }
            protected set { m_valueSet = value; }
        }
        #endregion

        #region value
        public override object GetValue(object component)
        {
            return m_value;
        }

        /// <summary>
        /// Stores the value and raises ValueChanged when it differs from the one held.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            object old = m_value;
            m_value = value;
            if (!IsEquivalent(old, value))
            {
                m_valueChanged = true;
                OnValueChanged(component, EventArgs.Empty);
                CyBasic.RaiseEvent(ValueChanged, this, new CyPropChangedEventArgs(this, value, old));
            }
        }

        public override bool CanResetValue(object component)
        {
            return !IsReadOnly;
        }

        public override void ResetValue(object component)
        {
            SetValue(component, m_defaultValue);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return !IsEquivalent(GetValue(component), m_defaultValue);
        }

        /// <summary>
        /// Whether the value was changed since the descriptor was made.
        /// </summary>
        public bool IsValueChanged()
        {
            return m_valueChanged;
        }

        /// <summary>Compares the values in IsEquivalent when set (for values such as lists).</summary>
        public IEqualityComparer EqualityComparer { get; set; }

        /// <summary>
        /// Whether two values of this property count as the same.
        /// </summary>
        public virtual bool IsEquivalent(object a, object b)
        {
            return EqualityComparer != null ? EqualityComparer.Equals(a, b) : Equals(a, b);
        }

        /// <summary>
        /// Whether other stands for the same property (key and type).
        /// </summary>
        public bool Matches(CyPropDescriptor other)
        {
            return other != null && string.Equals(InsensitiveName, other.InsensitiveName, StringComparison.Ordinal)
                && PropertyType == other.PropertyType;
        }

        public virtual bool ValidateValue(PropertyDescriptor pd, object value, out string msg)
        {
            msg = string.Empty;
            return m_validator == null || m_validator(pd, value, out msg);
        }

        public CyErr SetValueFromString(string text)
        {
            return SetValueFromString(text, false);
        }

        /// <summary>
        /// Sets the value from its text (invariant culture). Loaded data (deserializedData) is
        /// taken as it is: not validated and not counted as a change.
        /// </summary>
        public CyErr SetValueFromString(string text, bool deserializedData)
        {
            object value;
            try
            {
                value = m_propType == typeof(string) ? text : m_converter.DeferredConverter.ConvertFromInvariantString(text);
            }
            catch (Exception e)
            {
                return new CyErr(e, "\"{0}\" is not a valid value for {1}.", text, Name);
            }
            if (deserializedData)
            {
                m_value = value;
                return CyErr.Ok;
            }
            string msg;
            if (!ValidateValue(this, value, out msg))
            {
                return new CyErr(msg);
            }
            SetValue(this, value);
            return CyErr.Ok;
        }

        public bool GetValueAsString(out string text)
        {
            try
            {
                object value = GetValue(this);
                text = value as string ?? m_converter.DeferredConverter.ConvertToInvariantString(value);
                return text != null;
            }
            catch (Exception)
            {
                text = null;
                return false;
            }
        }
        #endregion

        #region XML
        /// <summary>
        /// Writes the key and the value text (the bag writes one element per descriptor).
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, GetType(), XML_VERSION);
            writer.WriteAttributeString(XML_NAME, InsensitiveName);
            string text;
            if (GetValueAsString(out text))
            {
                writer.WriteString(text);
            }
            writer.WriteEndElement();
        }

        public virtual void ReadXml(XmlReader reader)
        {
            string tag;
            int version;
            reader.MoveToContent();
            CyXmlSerializableTools.ReadTypeStartElement(reader, GetType(), out tag, out version);
            string key = reader[XML_NAME];
            if (key != null)
            {
                m_insensitiveName = key;
                if (string.IsNullOrEmpty(m_name))
                {
                    m_name = key;
                }
            }
            string text = reader.IsEmptyElement ? string.Empty : reader.ReadElementContentAsString();
            SetValueFromString(text, true);
        }
        #endregion

        public override string ToString()
        {
            return InsensitiveName;
        }
    }
}
