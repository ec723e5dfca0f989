using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// CyPropBag is an implementation of ICustomTypeDescriptor so that individual properties can be
    /// displayed in an IDE's PropertyGrid.  This allows properties to be dynamically displayed w/out
    /// the need for the properties to be a static member of some dedicated object.
    /// 
    /// An IDE will use CyPropBag like so:
    /// CyPropBag pag = ...; // get a CyPropBag, typically via some other object
    /// pag.AddProp(new CyPropDescriptor(...)); // Add as many properties as you would like to see in the grid
    /// pag.ActiveGrid = somePropGrid; // tell CyPropBag which PropertyGrid to refresh when properties change
    /// somePropGrid.SelectedObject = pag; // set the object to be bound to the grid
    /// 
    /// </summary>
    /// 
    [DebuggerDisplay("*NumProps={m_props.Count}")]
    [CyTypeMapper] // Causes this class to be put in PersistentRegistry.TypeMapper
    [CySerializable(Version = 1)]
    [System.Runtime.InteropServices.Guid("A11956D6-54FB-46df-AFEE-B361447630A6")]
    public class CyPropBag : ICustomTypeDescriptor, ICyCloneable<CyPropBag>, System.ICloneable, System.Collections.Generic.ICollection<CyPropDescriptor>, IXmlSerializable
    {
        private static int Version = 1;
        private CyDictionary<string, CyPropDescriptor> m_props;
        private PropertyGrid m_grid;
        private bool m_isReadOnly;
        private string m_name;
        private string m_helpTopic;
        protected CySerializationMode m_serialMode;
        private string m_insensitiveName;

        #region Error Strings
        internal static string NoSuchProperty = "No such property found: {0}";
        #endregion

        #region Properties and Construction
        //-------------------------------------------------------------------------
        virtual public string LocalizedName { get { return m_name; }
                                      set { m_name = value; } }
        public string InsensitiveName {  get { return m_insensitiveName; } } 
        public string HelpTopic { get { return m_helpTopic; } 
            set { m_helpTopic = value; } }
        #endregion Properties and Construction

        #region Properties and Construction
        //-------------------------------------------------------------------------
        public CyPropBag(PropertyGrid propGrid)
        {
            m_props = new CyDictionary<string, CyPropDescriptor>();
            m_grid = propGrid;
            m_isReadOnly = false;
        }

        // This constructor also passed in help text as parameter
        public CyPropBag(PropertyGrid propGrid, string help)
        {
            m_props = new CyDictionary<string, CyPropDescriptor>();
            m_grid = propGrid;
            m_isReadOnly = false;
            HelpTopic = help;
        }

        /// <summary>
        /// Deep-copies each descriptor, so edits in the copy do not reach the original. The copy is
        /// unlocked and has no grid, whatever the source had. The assert catches descriptors
        /// dropped as duplicate keys.
        /// </summary>
        public CyPropBag(CyPropBag orig) : this()
        {
            foreach (CyPropDescriptor pd in orig)
            {
                AddProp((CyPropDescriptor)CyBasic.CloneObject(pd));
            }

            m_name = orig.m_name;
            m_insensitiveName = orig.m_insensitiveName;
            m_helpTopic = orig.HelpTopic;
            Trace.Assert(this.Count == orig.Count);
        }
        #endregion Properties and Construction

        public CyPropBag() : this((PropertyGrid)null) { }

        //-------------------------------------------------------------------------
        // This constructor also passed in bag name as parameter
        public CyPropBag(string bagName, PropertyGrid propGrid)
        {
            m_props = new CyDictionary<string, CyPropDescriptor>();
            m_grid = propGrid;
            m_isReadOnly = false;
            m_name = bagName;
        }

        public CyPropBag(string bagName, PropertyGrid propGrid, string help)
        {
            m_props = new CyDictionary<string, CyPropDescriptor>();
            m_grid = propGrid;
            m_isReadOnly = false;
            m_name = bagName;
            HelpTopic = help;
        }

        public CyPropBag(string bagName) : this((PropertyGrid)null) 
        { 
            m_name = bagName;
        }

        public CyPropBag(string bagName, string insensitiveName) : this((PropertyGrid)null)
        {
            m_insensitiveName = insensitiveName;
            m_name = bagName;
        }

        public CyPropBag(string bagName, string insensitiveName, string help) : this((PropertyGrid)null)
        {
            m_insensitiveName = insensitiveName;
            m_name = bagName;
            HelpTopic = help;
        }

        #region Properties and Construction
        //-------------------------------------------------------------------------
        public PropertyGrid ActiveGrid { get { return m_grid; } set { m_grid = value; } }
        #endregion Properties and Construction



        /// <summary>
        /// Returns false, instead of throwing, when the bag is locked or the key is already taken.
        /// The first descriptor with a given InsensitiveName wins, and later ones are silently
        /// dropped. The explicit ICollection.Add turns the duplicate case into an exception.
        /// </summary>
        public bool AddProp(CyPropDescriptor prop)
        {
            if (m_isReadOnly)
                return false;
            // Keys are the descriptors' InsensitiveName, so lookups through the indexer and the
            // Set/Get methods use that name, not Name.
            if (m_props.ContainsKey(prop.InsensitiveName))
                return false;
            m_props.Add(prop.InsensitiveName, prop);
            RefreshGrid();
            return true;
        }

        //-------------------------------------------------------------------------
        // Do not allow changes from now on; ie. use PropertiesValid before exiting
        // a window to guarentee any changes are valid.
        public void Lock()
        {
            m_isReadOnly = true;
        }

        //-------------------------------------------------------------------------
        public CyPropDescriptor GetMatching(CyPropDescriptor item)
        {
            // Linear search using the descriptor's own Matches rule, not the key. This lets
            // CyMetaPropBag pair properties by whatever Matches compares.
            foreach (KeyValuePair<string, CyPropDescriptor> kvp in m_props)
                if (kvp.Value.Matches(item))
                    return kvp.Value;
            return null;
        }

        //-------------------------------------------------------------------------
        private void RefreshGrid()
        {
            // Only refreshes a grid that is still showing this bag. A grid that has since moved to
            // another object is left alone.
            if(m_grid != null && m_grid.SelectedObject == this)
                m_grid.Refresh();
        }

        //-------------------------------------------------------------------------
        public CyPropDescriptor this[string insensitiveName]
        {
            get { return m_props[insensitiveName]; }
        }

        //-------------------------------------------------------------------------
        public ICollection<CyPropDescriptor> Properties
        {
            get { return m_props.Values; }
        }
        //-------------------------------------------------------------------------
        public ICollection<string> PropertyNames
        {
            get { return m_props.Keys; }
        }

        //-------------------------------------------------------------------------
        public CyErr SetPropertyValueFromString(string propertyName, string value)
        {
            return SetPropertyValueFromString(propertyName, value, false);
        
        }

        //-------------------------------------------------------------------------
        public CyErr SetPropertyValueFromString(string insensitiveName, string value, bool deserializedData)
        {
            CyPropDescriptor pd;
            if (!m_props.TryGetValue(insensitiveName, out pd))
                return new CyErr(NoSuchProperty, new object[] { insensitiveName } );
            
            CyErr errRtn = pd.SetValueFromString(value, deserializedData);
            RefreshGrid();
            return errRtn;

        }

        //-------------------------------------------------------------------------
        public CyErr SetPropertyValue(string insensitiveName, object value)
        {
            CyPropDescriptor pd;
            if (!m_props.TryGetValue(insensitiveName, out pd))
                return new CyErr(NoSuchProperty, new object[] { insensitiveName });

            // The descriptor is passed as the component argument. No error from the descriptor is
            // reported; Ok is always returned once the name is found.
            pd.SetValue(pd, value);

            RefreshGrid();

            return CyErr.Ok;


        }

        //-------------------------------------------------------------------------
        public bool GetPropertyAsString(string insensitiveName, out string value)
        {
            CyPropDescriptor pd;
            if (!m_props.TryGetValue(insensitiveName, out pd))
            {
                value = String.Empty;
                return false;
            }
            if (!pd.GetValueAsString(out value))
            {
                value = String.Empty;
                return false;
            }
            return true;
        }

        //-------------------------------------------------------------------------
        public bool GetPropertyObject<T>(string insensitiveName, out T value)
        {
            CyPropDescriptor pd;
            try
            {
                if (m_props.TryGetValue(insensitiveName, out pd))
                {
                    // A stored null, a missing name and a wrong type all return false with
                    // default(T). A caller cannot tell a real null from an absent property.
                    object obj = pd.GetValue(null);
                    if (obj != null && null != (value = (T)obj))
                        return true;
                }
                value = default(T);
                return false;
            }
            catch (System.InvalidCastException)
            {
                value = default(T);
                return false;
            }
        }

        //-------------------------------------------------------------------------
        public bool HaveAnyValuesChanged()
        {
            foreach (KeyValuePair<string, CyPropDescriptor> kvp in m_props)
                if(kvp.Value.IsValueChanged())
                    return true;
            return false;
        }

        //-------------------------------------------------------------------------
        public bool PropertiesValid(out string msg)
        {
            msg = String.Empty;
            foreach (KeyValuePair<string, CyPropDescriptor> kvp in m_props)
            {
                CyPropDescriptor pd = kvp.Value;
                // Stops at the first invalid property, so msg describes only that one. With no
                // properties, msg stays empty and the result is true.
                if (!pd.ValidateValue(pd, pd.GetValue(pd), out msg))
                    return false;
            }
            return true;
        }

        //-------------------------------------------------------------------------
        public void SetSerialMode(CySerializationMode mode)
        {
            m_serialMode = mode;
        }

        //-------------------------------------------------------------------------
        public void LoadUserProperties(CyPropBag usrBag)
        {
            // Only properties this bag already has are updated, and only from source descriptors
            // marked USER. Properties that exist only in usrBag are ignored. This bypasses the
            // lock, since it writes through the descriptors directly.
            foreach (KeyValuePair<string, CyPropDescriptor> kvp in m_props)
            {
                CyPropDescriptor pd = null;
                usrBag.m_props.TryGetValue(kvp.Key, out pd);
                if (pd != null && pd.SerialMode == CySerializationMode.USER)
                    kvp.Value.SetValue(null, pd.GetValue(null));
            }
        }
        #region ICustomTypeDescriptor Members

        //-------------------------------------------------------------------------
        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        //-------------------------------------------------------------------------
        string ICustomTypeDescriptor.GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        //-------------------------------------------------------------------------
        string ICustomTypeDescriptor.GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        //-------------------------------------------------------------------------
        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        //-------------------------------------------------------------------------
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        //-------------------------------------------------------------------------
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        //-------------------------------------------------------------------------
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        //-------------------------------------------------------------------------
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        //-------------------------------------------------------------------------
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// Return all the properties with the given attributes
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            // props is sized for every property. A property matching any attribute is added once,
            // and the array is trimmed to the matches.
            int cnt = 0;
            CyPropDescriptor[] props = new CyPropDescriptor[m_props.Count];
            foreach (Attribute attr in attributes)
            {
                foreach(KeyValuePair<string, CyPropDescriptor> kvp in m_props)
                {
                    if (kvp.Value.Attributes.Contains(attr) && Array.IndexOf(props, kvp.Value, 0, cnt) < 0)
                        props[cnt++] = kvp.Value;
                }
            }
            Array.Resize(ref props, cnt);
            return new PropertyDescriptorCollection(props, true);
        }

        /// <summary>
        /// Return every property in the container
        /// </summary>
        /// <returns></returns>
        public PropertyDescriptorCollection GetProperties()
        {
            CyPropDescriptor[] props = new CyPropDescriptor[m_props.Count];
            m_props.Values.CopyTo(props, 0);
            return new PropertyDescriptorCollection(props, true);
        }

        //-------------------------------------------------------------------------
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Returns the stored descriptor for that name, not a component object. A descriptor
            // whose name is absent makes the indexer throw.
            if (pd != null && pd is CyPropDescriptor )
            {
                CyPropDescriptor cypd = (CyPropDescriptor)pd;
                return m_props[cypd.InsensitiveName];
            }
            return null;
        }
        #endregion

        #region Serialization
        protected CyPropBag(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);

        }
        #endregion Serialization
        #region ICloneable Members

        //-------------------------------------------------------------------------
        virtual public CyPropBag Clone()
        {
            // Same copy as the copy constructor. Lock state, grid and serial mode are not carried
            // over.
            CyPropBag newPag = new CyPropBag();

            foreach (CyPropDescriptor pd in this)
            {
                newPag.AddProp((CyPropDescriptor)CyBasic.CloneObject(pd));
            }

            newPag.m_name = m_name;
            newPag.m_insensitiveName = m_insensitiveName;
            newPag.m_helpTopic = this.HelpTopic;
            Trace.Assert(newPag.Count == this.Count);
            return newPag;
        }

        //-------------------------------------------------------------------------
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        #region ICollection<CyPropDescriptor> Members

        public IEnumerator<CyPropDescriptor> GetEnumerator()
        {
            return m_props.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.Generic.IEnumerable<CyPropDescriptor>)this).GetEnumerator();
        }

        void ICollection<CyPropDescriptor>.Add(CyPropDescriptor prop)
        {
            if(!AddProp(prop))
                throw new System.ArgumentException("A property with the same name already exists");
        }

        /// <summary>
        /// Clears even when locked, unlike AddProp and Remove.
        /// </summary>
        public void Clear()
        {
            m_props.Clear();
            RefreshGrid();
        }

        public bool Contains(CyPropDescriptor item)
        {
            return m_props.ContainsKey(item.InsensitiveName);
        }


        public bool Contains(string insensitiveName)
        {
            return m_props.ContainsKey(insensitiveName);
        }

        /// <summary>
        /// No bounds check. The array must have Count free slots from arrayIndex, otherwise the
        /// index fails partway through the copy.
        /// </summary>
        public void CopyTo(CyPropDescriptor[] array, int arrayIndex)
        {
            int idx = arrayIndex;
            foreach (KeyValuePair<string,CyPropDescriptor> kvp in m_props)
                array[idx++] = kvp.Value;
        }

        public int Count
        {
            get { return m_props.Count; }
        }

        public bool IsReadOnly
        {
            get { return m_isReadOnly; }
        }

        /// <summary>
        /// Removes by InsensitiveName, so any descriptor with that name goes, not only this
        /// instance. The grid is not refreshed here.
        /// </summary>
        public bool Remove(CyPropDescriptor item)
        {
            if (m_isReadOnly)
                return false;
            return m_props.Remove(item.InsensitiveName);
        }
        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Each list item names its concrete descriptor type. The instance is created from that
        /// type's assembly by full name, so the type needs a public parameterless constructor. The
        /// subtree reader keeps the descriptor from reading past its own element.
        /// </summary>
        private void DeserializePropertiesDelegate(XmlReader reader)
        {
            Type t = CyXmlSerializableTools.ReadType(reader);
            CyPropDescriptor pd = (CyPropDescriptor)t.Assembly.CreateInstance(t.ToString());
            XmlReader subReader = reader.ReadSubtree(); //  subservient reader for just this object
            pd.ReadXml(subReader);
            subReader.Close();
            // A loaded descriptor whose key already exists, or one loaded into a locked bag, is
            // dropped without notice.
            this.AddProp(pd);
        }


        private void DeserializeVersion1(XmlReader reader)
        {
           
            // The "name" attribute restores only the insensitive name; the localized name is not
            // persisted.
            m_insensitiveName = reader["name"];
            
            CyXmlSerializableTools.ReadToContent(reader);

			int cnt = CyXmlSerializableTools.ReadXmlList(reader,"properties",
				null, DeserializePropertiesDelegate);
	
			// The end-element check runs only when items were read. An empty list leaves the
			// reader wherever ReadXmlList left it.
			if (0 < cnt)
			{
                if (XmlNodeType.EndElement != reader.NodeType)
                    throw new CyXmlUnexpectedNodeType(reader.NodeType.ToString(), XmlNodeType.EndElement.ToString(), reader.Depth);

				if (reader.LocalName != "properties")
                    throw new CyXmlUnexpectedElement(reader.LocalName, "properties", reader.Depth);
			}
		}

        public XmlSchema GetSchema()
        {
            Exception myEx = new Exception("The method or operation is not implemented.");
            throw myEx;
        }

        public void ReadXml(XmlReader reader)
        {
            int version;
			string localName;
			// Only version 1 is understood; any other version number throws instead of being read
			// loosely.
			if (CyXmlSerializableTools.ReadTypeStartElement(reader, GetType(), out localName, out version))
            {
				switch (version)
				{
				case 1:
					DeserializeVersion1(reader);
					break;
                default:
					throw new CyXmlUnknownVersion(GetType().ToString(), version, reader.Depth);
				}
			}

			// Runs even when no start element was recognized, so a mismatch is reported by
			// CheckEndElement.
			CyXmlSerializableTools.ReadToContent(reader);
            CyXmlSerializableTools.CheckEndElement(reader, localName);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        public void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, GetType(), Version);
 
            // Written as "name" to match what DeserializeVersion1 reads back.
            writer.WriteAttributeString("name", InsensitiveName);	// Insensitive name property written out as "name"
            
            writer.WriteStartElement("properties");
            // Two passes over m_props: the first only counts, so item_count appears before the
            // items are written. Both passes must use the same SerialMode filter, or the count
            // will not match the written items.
            int count = 0;
            foreach (KeyValuePair<string, CyPropDescriptor> kvp in m_props)
            {
                // Only properties whose mode equals the bag's current serial mode are saved. Call
                // SetSerialMode first; the default is the enum's zero value.
                if (m_serialMode == kvp.Value.SerialMode)
                    ++count;
            }
            writer.WriteAttributeString("item_count", count.ToString());
            foreach (KeyValuePair<string, CyPropDescriptor> kvp in m_props)
            {
                if(m_serialMode == kvp.Value.SerialMode)
                    kvp.Value.WriteXml(writer);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        #endregion
    }

    #region TypeDescriptorContext
    /// <summary>
    /// Minimal context that exposes only the descriptor. Container and Instance are always null,
    /// and change notifications are ignored.
    /// </summary>
    internal class CyTypeDescriptorContext : ITypeDescriptorContext
    {
        private CyPropDescriptor m_descriptor;
        public CyTypeDescriptorContext(CyPropDescriptor descr)
        {
            m_descriptor = descr;
        }
        #region ITypeDescriptorContext Members

        public IContainer Container
        {
            get
            {
                return null;
            }
        }

        public object Instance
        {
            get
            {
                return null;
            }
        }

        public void OnComponentChanged()
        {
        }

        public bool OnComponentChanging()
        {
            return true;
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get
            {
                return m_descriptor;
            }
        }

        #endregion

        #region IServiceProvider Members

        public object GetService(Type serviceType)
        {
            System.Exception myEx = new Exception("The method or operation is not implemented.");
            throw myEx;
        }

        #endregion
    }
    #endregion TypeDescriptorContext

    /// <summary>
    /// CyPropChangedEventArgs contains information regarding a change made
    /// to a property in a PropertyGrid
    /// </summary>
    public class CyPropChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Which property was changed
        /// </summary>
        public readonly CyPropDescriptor Pd;
        /// <summary>
        /// The new value
        /// </summary>
        public readonly System.Object NewValue;
        /// <summary>
        /// The old value
        /// </summary>
        public readonly System.Object OldValue;
        /// <summary>
        /// Construct the event arguments
        /// </summary>
        /// <param name="pd"></param>
        /// <param name="newValue"></param>
        /// <param name="oldValue"></param>
        public CyPropChangedEventArgs(CyPropDescriptor pd, object newValue, object oldValue)
        {
            Pd = pd;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    #region CyMultiCategoryPropDescriptor
    [DebuggerDisplay("Name={Name} *NumRealProps={m_realProps.Count} *Value={GetValue(null)}")]
    public class CyMetaPropDescriptor : PropertyDescriptor, ICyMetaPropDescriptorFriend, ICyPropDescriptorValidate
    {
        private List<CyPropDescriptor> m_realProps;
        private bool m_valuesMatch;
        #region Implement PropertyDescriptor
        public CyMetaPropDescriptor(CyPropDescriptor prop, string multipleCatetgoriesText)
            : base(prop.Name, null)
        {
            m_realProps = new List<CyPropDescriptor>();
            m_realProps.Add(prop);
            m_valuesMatch = true;
            this.MultipleCatetgoriesText = multipleCatetgoriesText;
        }
        #endregion Implement PropertyDescriptor

        public void SetReadonlyForAllPropDescriptors(bool isReadonly)
        {
            foreach (var realProp in m_realProps)
            {
                realProp.SetReadOnly(isReadonly);
            }
        }

        /// <summary>
        /// The match flag only ever goes from true to false here. Every value is compared against
        /// the first descriptor, so one differing bag is enough to blank the shown value. SetValue
        /// and ResetValue are the only places that restore it.
        /// </summary>
        public void Add(CyPropDescriptor prop)
        {
            m_realProps.Add(prop);
            if (m_valuesMatch && 
                !m_realProps[0].IsEquivalent(m_realProps[0].GetValue(null), prop.GetValue(null)))
                m_valuesMatch = false;
        }

        #region Required methods
        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            get { return typeof(CyMetaPropBag); }
        }

        public override object GetValue(object component)
        {
            // A null value signals disagreement to the grid, which shows an empty cell for mixed
            // selections. A real value of null on all bags is indistinguishable from this.
            return m_valuesMatch ? m_realProps[0].GetValue(null) : null;
        }

        public override bool IsReadOnly
        {
            // Read-only if any one underlying property is read-only, so a mixed selection cannot
            // be edited partly.
            get
            {
                foreach (PropertyDescriptor pd in m_realProps)
                    if (pd.IsReadOnly)
                        return true;
                return false;
            }
        }

        public override Type PropertyType
        {
            get { return m_realProps[0].PropertyType; } 
        }

        public override void ResetValue(object component)
        {
            foreach (var pd in m_realProps)
            {
                pd.ResetValue(null);
            }
            m_valuesMatch = true;
        }

        /// <summary>
        /// The flag is set before writing, since every bag receives the same value. If a descriptor
        /// rejects or alters the value, the flag can claim agreement that is not there.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            m_valuesMatch = true;
            foreach (var pd in m_realProps)
            {
                pd.SetValue(null, value);
            }
        }

        /// <summary>
        /// Does nothing while the values differ, so no bag gets another bag's value as its default.
        /// </summary>
        public void UseCurrentValueAsDefault()
        {
            if (m_valuesMatch)
            {
                var val = GetValue(null);
                foreach (var pd in m_realProps)
                {
                    pd.DefaultValue = val;
                }
            }
        }

        public override bool ShouldSerializeValue(object component)
        {
            if (IsReadOnly)
                return false;
            foreach (PropertyDescriptor pd in m_realProps)
                if (pd.ShouldSerializeValue(pd))
                    return true;
            return false;
        }
        #endregion

        #region Overrides
        public override object GetEditor(Type editorBaseType)
        {
            return m_realProps[0].GetEditor(editorBaseType);
        }

        public override TypeConverter Converter
        {
            get
            {
                return m_realProps[0].Converter;
            }
        }

        public string MultipleCatetgoriesText { get; set; }

        /// <summary>
        /// Properties whose categories differ across bags are grouped under MultipleCatetgoriesText
        /// instead of any single bag's category. For example, "Layout" and "Size" give "Misc" by
        /// default.
        /// </summary>
        public override string Category
        {
            get
            {
                HashSet<string> categories = new HashSet<string>();
                foreach (var item in m_realProps)
                {
                    categories.Add(item.Category);
                }

                string result = (categories.Count > 1) ? MultipleCatetgoriesText : m_realProps[0].Category;
                return result;
            }
        }

        public override string Description
        {
            get
            {
                return m_realProps[0].Description;
            }
        }

        public override string DisplayName
        {
            get
            {
                return m_realProps[0].DisplayName;
            }
        }

        public override AttributeCollection Attributes
        {
            get
            {
                return m_realProps[0].Attributes;
            }
        }

        public override bool IsBrowsable
        {
            get
            {
                return m_realProps[0].IsBrowsable;
            }
        }

        public override bool IsLocalizable
        {
            get
            {
                return m_realProps[0].IsLocalizable;
            }
        }

        public override bool SupportsChangeEvents
        {
            get
            {
                return false;
            }
        }
        #endregion Overrides

        CyPropDescriptor ICyMetaPropDescriptorFriend.GetRepresentitive()
        {
            return m_realProps[0];
        }

        /// <summary>
        /// Uses the first real property descriptor to validate the value.
        /// </summary>
        /// <param name="pd"></param>
        /// <param name="value"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool ValidateValue(PropertyDescriptor pd, object value, out string msg)
        {
            return m_realProps[0].ValidateValue(pd, value, out msg);
        }
    }

    /// <summary>
    /// Gives us a list of PropertyDescriptors that match based on
    /// InsensitiveName.  IsSameType means all the PropertyDescriptors
    /// are the same type.  IsValueConsistent means they all have the
    /// same "Value".
    /// 
    /// Adding a new bag to the pool does the following
    /// - If it's the first bag asked for then all it's properties will
    ///     be added as the consistent values.
    ///  else
    /// - For each current property displayed (flag as no match until found)
    /// -  See if the bag contains the matching name and type.
    /// -  If it does mark as match == true, else match == false.
    /// -For all matches then modify the bipropertydescriptor to not be
    /// consistent.
    /// 
    /// As far as uiformhost is concerned, it's a ICustomTypeDescriptor
    /// with two functions that return lists of PropertyDescriptor and
    /// another property.
    /// 
    /// </summary>
    [DebuggerDisplay("*NumBags={m_bags.Count} *NumMetaAttrs={m_props.Count}")]
    public class CyMetaPropBag : ICustomTypeDescriptor, System.Collections.Generic.ICollection<CyPropBag>
    {
        #region Data
        /// <summary>
        /// As bags are added this expands.
        /// </summary>
        private List<CyPropBag> m_bags;
        /// <summary>
        /// Made up of only matching info from the bags.
        /// </summary>
        private CyDictionary<string, CyMetaPropDescriptor> m_props;
        #endregion Data

        #region Construction
        /// <summary>
        /// Construct a metabag to build and hold individual objects in a propertygrid.
        /// 
        /// CyMetaPropBag myBag = new CyMetaPropBag();
        /// myBag.Add(somePropBag);
        /// myBag.Add(someOtherPropBag);
        /// </summary>
        public CyMetaPropBag() : this((System.Collections.Generic.IEnumerable<CyPropBag>)null)
        {
        }

        /// <summary>
        /// Construct a metabag to build and hold individual objects in a propertygrid.
        /// 
        /// CyMetaPropBag myBag = new CyMetaPropBag(list of CyPropBag);
        /// </summary>
        public CyMetaPropBag(params CyPropBag[] bags) : this((System.Collections.Generic.IEnumerable<CyPropBag>)bags)
        {
        }

        /// <summary>
        /// Construct a metabag to build and hold individual objects in a propertygrid.
        /// 
        /// CyMetaPropBag myBag = new CyMetaPropBag(IEnumerable something of CyPropBag);
        /// </summary>
        public CyMetaPropBag(System.Collections.Generic.IEnumerable<CyPropBag> bags)
        {
            m_bags = new List<CyPropBag>();
            m_props = new CyDictionary<string, CyMetaPropDescriptor>();

            // Default group label for properties whose categories differ. It must be set before
            // bags are added, since each meta descriptor copies it when created.
            this.MultipleCatetgoriesText = "Misc";
        
            if (bags != null)
            {
                foreach (var b in bags)
                {
                    Add(b);
                }
            }
        }
        #endregion Construction

        #region Misc
        public System.Collections.Generic.IEnumerable<CyMetaPropDescriptor> MetaProps
        {
            get { return m_props.Values; }
        }
        #endregion Misc

        #region ICustomTypeDescriptor Members
        /// <summary>
        /// Required by ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>
        /// Required by ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        /// <summary>
        /// Required by ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <summary>
        /// Required by ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <summary>
        /// Required by ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>
        /// Required by ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        /// <summary>
        /// Required by ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public Object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        /// <summary>
        /// Required by ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        /// <summary>
        /// Required by ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Required by ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Same per-attribute filling as CyPropBag.GetProperties. The array is sized for all
            // meta properties, and trimmed to the matches.
            int cnt = 0;
            CyMetaPropDescriptor[] props = new CyMetaPropDescriptor[m_props.Count];
            foreach (Attribute attr in attributes)
            {
                foreach (KeyValuePair<string, CyMetaPropDescriptor> kvp in m_props)
                {
                    if (kvp.Value.Attributes.Contains(attr) && Array.IndexOf(props, kvp.Value, 0, cnt) < 0)
                        props[cnt++] = kvp.Value;
                }
            }
            Array.Resize(ref props, cnt);
            return new PropertyDescriptorCollection(props, true);
        }

        /// <summary>
        /// Required by ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public PropertyDescriptorCollection GetProperties()
        {
            CyMetaPropDescriptor[] props = new CyMetaPropDescriptor[m_props.Count];
            m_props.Values.CopyTo(props, 0);
            return new PropertyDescriptorCollection(props, true);
        }

        /// <summary>
        /// Required by ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public Object GetPropertyOwner(PropertyDescriptor pd)
        {
            return (pd != null) ? this : null;
        }
        #endregion

        /// <summary>
        /// http://blogs.msdn.com/laurion/archive/2005/07/27/how-to-make-propertygrid-refresh-properties.aspx
        /// </summary>
        public void RefreshGrids()
        {
            foreach (var bag in m_bags)
            {
                if(bag.ActiveGrid != null)
                    bag.ActiveGrid.Refresh();
            }
        }

        /// <summary>
        /// If a multi-select situation the categories will be different often.
        /// This will be the category that all selections have in common.  If there
        /// are multiple categories thene this is the value.
        /// </summary>
        public string MultipleCatetgoriesText { get; set; }

        #region Add/Clear/Remove
        /// <summary>
        /// Merges a bag into the selection. The first bag seeds one meta descriptor per property,
        /// keyed by Name. Each later bag keeps only the keys for which it has a match to the first
        /// bag's descriptor, so the set can only shrink. For example, bags with {A,B,C}, {A,C} and
        /// {C,D} leave only C.
        /// </summary>
        public void Add(CyPropBag item)
        {
            // The bag is locked before merging, so later AddProp calls on it return false and the
            // merged key set cannot drift from its contents. The lock is never lifted here, even
            // by Clear or Remove.
            item.Lock();
            m_bags.Add(item);

            if (m_bags.Count == 1)
            {
                // Add all properties as potential list
                foreach (CyPropDescriptor pd in item)
                {
                    // Keys here are pd.Name, while CyPropBag keys by InsensitiveName.
                    // GetMetaDesciptor looks up by Name to match this. Two
                    // properties in the first bag with the same Name would make Add throw.
                    m_props.Add(pd.Name, new CyMetaPropDescriptor(pd, this.MultipleCatetgoriesText));
                }
            }
            else
            {
                // Keys are collected first and removed after the loop, because removing entries
                // while enumerating m_props would invalidate the enumerator.
                List<string> failed = new List<string>();

                foreach (KeyValuePair<string, CyMetaPropDescriptor> kvp in m_props)
                {
                    // If there is no corresponding match in newly added
                    // item, then remove the entry.
                    ICyMetaPropDescriptorFriend realPdContainer = 
                        kvp.Value;
                    CyPropDescriptor matchPd = 
                        item.GetMatching(realPdContainer.GetRepresentitive());
                    if (matchPd != null)
                    {
                        // Updating a value through its key while enumerating is allowed here only
                        // because the dictionary entry itself is not replaced. The meta descriptor
                        // mutates in place.
                        m_props[kvp.Key].Add(matchPd);
                    }
                    else
                        failed.Add(kvp.Key);
                }

                foreach (string name in failed)
                {
                    m_props.Remove(name);
                }
            }
        }

        public void Clear()
        {
            m_bags.Clear();
            m_props.Clear();
        }

        public bool Contains(CyPropBag item)
        {
            return m_bags.Contains(item);
        }

        public void CopyTo(CyPropBag[] array, int arrayIndex)
        {
            m_bags.CopyTo(array, arrayIndex);
        }

        public System.Collections.Generic.IEnumerable<string> BagInsensitiveNames
        {
            get
            {
                foreach (var bag in m_bags)
                {
                    yield return bag.InsensitiveName;
                }
            }
        }

        public int Count
        {
            get { return m_bags.Count; }
        }

        bool System.Collections.Generic.ICollection<CyPropBag>.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Rebuilds the merged view from scratch because a meta descriptor cannot drop one bag's
        /// property once added. The surviving bags are re-added in their original order, so the
        /// first bag stays the representative. Every re-added bag is locked again, and matching
        /// restarts from the first remaining bag, so properties dropped earlier can come back. Only
        /// the identical instance is removed; an equal but distinct bag stays.
        /// </summary>
        bool System.Collections.Generic.ICollection<CyPropBag>.Remove(CyPropBag item)
        {
            bool removed = false;
            CyPropBag[] bags = new CyPropBag[m_bags.Count];
            m_bags.CopyTo(bags);
            this.Clear();
            foreach (var b in bags)
            {
                if (!object.ReferenceEquals(b, item))
                    this.Add(b);
                else
                    removed = true;
            }
            return removed;
        }

        public System.Collections.Generic.IEnumerator<CyPropBag> GetEnumerator()
        {
            return m_bags.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    #endregion
        public int MetaPropCount { get { return m_props.Count;  } }
        /// <summary>
        /// This is the only method that cares about it
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public CyMetaPropDescriptor GetMetaDesciptor(string name)
        {
            return m_props[name];
        }

        public bool TryGetMetaDesciptor(string name, out CyMetaPropDescriptor value)
        {
            return m_props.TryGetValue(name, out value);
        }
    }
    #endregion CyMultiCategoryPropDescriptor

    #region ProxyTypeConverter
    /// <summary>
    /// This type converter is used when a CyPropBag property is put into a CyPropBag.  A CyPropBag
    /// is responsible for shunting requests for GetProperties to it's internal properties (which is 
    /// how PropertyGrids can display the subproperties of an object).  The CyProxyTypeConverter works
    /// on top of the original converter required for a property, sub dispatching <b>GetProperties</b>
    /// to a new CyPropBag, effectively doing the same thing.
    /// </summary>
    public class CyProxyTypeConverter : TypeConverter
    {
        private TypeConverter m_defer;
        private bool m_isExclusive;
        private System.Collections.ICollection m_values;
        /// <summary>
        /// Construct a PropertyDescriptor for use in a CyPropBag, but dispatch the rest of the serivces as
        /// the original TypeConverter.  For instance, if a CyPropBag has a property of type RectangleF, when
        /// that property is displayed in a PropertyGrid you want to display and edit the 4 fields of the
        /// RectangleF.
        /// </summary>
        /// <param name="defer"></param>
        public CyProxyTypeConverter(TypeConverter defer) : this(defer, false, null)
        {
        }

        public CyProxyTypeConverter(TypeConverter defer, bool isExclusive, System.Collections.ICollection values)
        {
            m_defer = defer;
            m_isExclusive = isExclusive;
            m_values = values;
        }

        public TypeConverter DeferredConverter {get { return m_defer;}}

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return m_defer.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return m_defer.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts with the wrapped converter first, then validates the converted value. A
        /// rejected value becomes a NotSupportedException carrying the validation message. The grid
        /// shows that message to the user.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (context == null)
                throw new NotSupportedException("Unable to convert value");

            // The context's descriptor must implement ICyPropDescriptorValidate, otherwise this
            // cast throws.
            ICyPropDescriptorValidate pd = (ICyPropDescriptorValidate)context.PropertyDescriptor;

            value = m_defer.ConvertFrom(context, culture, value);

            string msg;
            if (!pd.ValidateValue(context.PropertyDescriptor, value, out msg))
                throw new NotSupportedException(msg);

            return value;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return m_defer.ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            return m_defer.CreateInstance(context, propertyValues);
        }

        /// <summary>
        /// Equality and hash code come from the wrapped converter, so a proxy compares equal to the
        /// converter it wraps.
        /// </summary>
        public override bool Equals(object obj)
        {
            return m_defer.Equals(obj);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return m_defer.GetCreateInstanceSupported(context);
        }

        public override int GetHashCode()
        {
            return m_defer.GetHashCode();
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            return m_defer.GetProperties(context, value, attributes);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return m_defer.GetPropertiesSupported(context);
        }

        /// <summary>
        /// A supplied value list overrides the wrapped converter's dropdown. m_isExclusive only
        /// matters when such a list exists.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if(m_values != null)
                return new StandardValuesCollection(m_values);

            return m_defer.GetStandardValues(context);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            if(m_values != null)
                return m_isExclusive;
            return m_defer.GetStandardValuesExclusive(context);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            if(m_values != null)
                return true;
            return m_defer.GetStandardValuesSupported(context);
        }

        /// <summary>
        /// Validate the property is valid to display.
        /// For example in CyPACoordsPropConverter some values might not be
        /// allowed at the moment, so it is not safe to display them in the
        /// property grid.  Do not confuse this with IsValid for the propdescriptor.
        /// This is much, much earlier, the property explorer shouldn't treat
        /// the global properties when it gets a property bag -- but those properties
        /// are (may?) be used behind the scenes.  The setting of these values will
        /// go through a different path.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool IsValid(ITypeDescriptorContext context, object value)
        {
            // Any context descriptor implementing ICyPropDescriptorValidate is used. Without one,
            // the wrapped converter decides.
            ICyPropDescriptorValidate prop = (context != null) ? context.PropertyDescriptor as ICyPropDescriptorValidate : null;
            if (prop == null)
                return m_defer.IsValid(context, value);
            string msg;
            if (!prop.ValidateValue(context.PropertyDescriptor, value, out msg))
            {
                return false;
            }
            return true;
        }
        public override string ToString()
        {
            return m_defer.ToString();
        }
    }
    #endregion ProxyTypeConverter
}
