/*
 * Holds one named value together with the type it was created with, and uses that type to decide
 * which later values SetValue accepts and how IsType and GetAs treat the value. The type field is
 * excluded from automatic serialization, so two pairs of archiver hooks carry it as its
 * assembly-qualified name instead. The V2 hooks pass it through m_serData, and the other hooks
 * pass it through a custom "origType" field. Comparison uses only the name, which lets a CyPropSet
 * tree find a property by its name string.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /* Property */
    [Guid("D2C8FAE0-6388-482a-903F-6DFAA0F2D079")]
    [CySerializable(Version=1)]
    [CyTypeMapper]
    [DebuggerDisplay("Name={Name} *Value={m_value} *ValueType={m_origType}")]
    public class CyProp : IComparable<CyProp>, IComparable<string>
    {
        #region Constants
        /* Definitions: */
        public const char PROPSETHEAD = '{'; /* For printing. */
        public const char PROPSETTAIL = '}';
        #endregion

        #region Custom Serialize UAB Methods
        /// <summary>
        /// m_serData is an ordinary field, so whatever it holds is written by the V2 archiver,
        /// while m_origType itself is not.
        /// </summary>
        [CyOnBeforeSerializationV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void OnBeforeSerializationV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_serData = m_origType.AssemblyQualifiedName;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnAfterSerializationV2]
        private void OnAfterSerializationV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            // need to cleanup serData so it isn't written out
            m_serData = null;
        }

        /// <summary>
        /// After a V2 load, the Type is rebuilt from the stored name, and the temporary string is
        /// dropped so m_serData is null again outside the hooks.
        /// </summary>
        [CyOnDeserializationFixupV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void OnDeserializationFixupV2(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            ZalroVio.SuppressUnused(cd);
            m_origType =  CyClassDesc.NameOrGuidToType(m_serData, false);
            m_serData = null;
        }

        /// <summary>
        /// The older scheme attaches the type name to the instance descriptor as a custom field,
        /// instead of using m_serData.
        /// </summary>
        [CyOnBeforeSerialization]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void OnBeforeSerialization(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            ZalroVio.SuppressUnused(cd);
            id.SetCustomField(cd, "origType", m_origType.AssemblyQualifiedName);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixup]
        private void OnDeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            // Type.GetType returns null when the name cannot be resolved, leaving m_origType null.
            string typeName = (string)id.GetCustomField(cd, "origType");
            m_origType = Type.GetType(typeName);
        }
        #endregion

        #region Constructor
        /// <summary>
        /// All fields stay at their defaults here, and m_origType only gets a value from one of the
        /// fixup hooks.
        /// </summary>
        protected CyProp(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// Declaring the type as object lets SetValue later accept any non-null value.
        /// </summary>
        public CyProp()
            : this(null, null, typeof(object))
        {
        }

        public CyProp(object value)
            : this(null, value)
        {
        }

        /// <summary>
        /// The runtime type of value becomes the fixed type, so value must not be null. For
        /// example, a string value makes later SetValue calls with an int have no effect.
        /// </summary>
        public CyProp(CyName name, object value)
            : this(name, value, value.GetType())
        {
        }

        public CyProp(CyName name, object value, Type propValueType)
        {
            m_name = name;
            m_value = value;
            m_origType = propValueType;
        }

        /// <summary>
        /// The name is copied through the CyName copy constructor and the value through
        /// CyBasic.CloneObject, while the Type reference is shared.
        /// </summary>
        public CyProp(CyProp other)
        {
            m_name = new CyName(other.m_name);
            m_value = CyBasic.CloneObject(other.m_value);
            m_origType = other.m_origType;
        }
        #endregion

        #region Properties
        public CyName Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        #endregion

        #region Members
        /// <summary>
        /// A stored CyName counts as a string because GetAs&lt;string&gt; converts it. So for a
        /// CyName value, IsType&lt;string&gt; and IsType&lt;object&gt; are both true.
        /// </summary>
        public bool IsType<T>()
        {
            Type origType = m_origType;
            if (typeof(T) == typeof(string) && 
                m_origType == typeof(CyName))
            {
                string val = (string)(CyName)m_value;
                origType = typeof(string);
            }

            return typeof(T).IsAssignableFrom(origType);
        }

        /// <summary>
        /// Apart from the CyName-to-string conversion, this is a plain cast, so a boxed int read as
        /// GetAs&lt;long&gt; throws InvalidCastException.
        /// </summary>
        public T GetAs<T>()
        {
            object val = m_value;

            if (typeof(T) == typeof(string) && 
                m_origType == typeof(CyName))
            {
                val = (string)(CyName)m_value;
            }

            return (T)val;
        }

        /// <summary>
        /// No CyName conversion happens here, so the stored object must itself be a string.
        /// </summary>
        public string GetAsString()
        {
            return (string)m_value;
        }

        public void SetValue(object value)
        {
            // Assignability is checked against the creation type, not the current value's type,
            // and a null value throws at GetType.
            if (m_origType.IsAssignableFrom(value.GetType()))
            {
                m_value = value;
            }
            // else: don't set, or we'll throw an exception on the next GetAs
        }
        #endregion

        #region IComparable<CyProp> Members
        /// <summary>
        /// Two properties with the same name compare as 0 whatever their values.
        /// </summary>
        public int CompareTo(CyProp other)
        {
            return m_name.CompareTo(other.Name);
        }

        public int CompareTo(string other)
        {
            return m_name.CompareTo(other);
        }
        #endregion

        #region Utility Functions
        public void Print(TextWriter dst, CyPrintStyle style)
        {
            string quote = "";

            style.PrintIndent(dst);

            if (m_value is CyName ||
                m_value is string ||
                m_value is CyNameNode)
            {
                quote = "\"";
            }

            // For example, a string value "fast" under the name speed prints `speed = "fast"`,
            // while the int 3 prints `speed = 3`.
            dst.WriteLine("{0} = {1}{2}{1}", Name.Value, quote, m_value);
        }
        #endregion

        #region Data Members
        /// <summary>
        /// Holds the type name only between the serialization hooks.
        /// </summary>
        private String m_serData;

        private CyName m_name;
        private object m_value;

        [CyNonSerializable]
        private Type m_origType;
        #endregion
    }
}
