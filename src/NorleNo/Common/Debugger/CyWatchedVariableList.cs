/*
 * Keeps debugger watch lists keyed by an integer window id, each entry a pair of name and radix
 * strings, and stores them as XML. WriteXml flattens every pair into a CyWatchedItem element
 * inside the list element, then writes the elements held by m_miscSerializer. ReadXml reverses
 * this: it regroups the items by window id in the order they were read, and hands any element it
 * does not recognise to m_miscSerializer, which WriteXml later writes back out. Clone gives each
 * window its own new list but shares the misc serializer. Code in the same assembly changes
 * windows through Add, Remove and Clear.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    [Guid("BF610382-39C6-441f-80B8-B04622EA7845"), CyTypeMapper()]
	public class CyWatchedVariableList : ICyCustomData, IXmlSerializable, ICyCloneable<ICyCustomData>, ICloneable
    {
        /// <summary>
        /// Used both for the list and for its nested items; on reading, any other version throws
        /// CyXmlIllFormedVersionException.
        /// </summary>
        const int SERIALIZATION_VERSION = 1;
        /// <summary>
        /// Name of the element that holds the items; Deserialize uses it to tell the list apart
        /// from other elements.
        /// </summary>
        const string LIST_ID = "debugger_watch_list";

        public CyWatchedVariableList()
        {
            m_watched = new CyDictionary<int, IEnumerable<CyPair<string, string>>>();
            m_miscSerializer = new CyXmlMiscSerializer();
        }

        #region ICyCustomData Members

        public CySerializationMode DataType
        {
            get { return CySerializationMode.Global; }
        }

        public string CanonicalAnchor
        {
            get { return string.Empty; }
            set { }
        }

		#endregion

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void ReadXml(XmlReader reader)
        {
            int version;
            string endTag;
            // If ReadTypeStartElement returns false, the body is skipped and the current watches
            // are left as they are.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyWatchedVariableList), out endTag, out version))
            {
                switch (version)
                {
                    case SERIALIZATION_VERSION:
                        Deserialize(reader, endTag);
                        break;
                    default:
                        throw new CyXmlIllFormedVersionException(GetType().ToString(), version.ToString(), reader.Depth);
                }

                // The end tag is checked only after the body has been read, and then the reader
                // moves on to the next content so the caller starts at the following sibling.
                CyXmlSerializableTools.CheckEndElement(reader, endTag);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        public CyErr DeserializationCleanup(CyAbsPath canonicalAnchor)
        {            
            CyErr err = CyErr.Ok;            
            return err;
        }

        void Deserialize(XmlReader reader, string expectedEndTag )
        {
            // The expected end tag is not used here; the subtree marker decides where the body
            // ends.
            ZalroVio.SuppressUnused(expectedEndTag);
			
            CyXmlSerializableTools.ReadToContent(reader);
            CyXmlSubtreeMarker subTree = new CyXmlSubtreeMarker(reader);

            // Each branch has to move the reader forward, because the loop ends only when the
            // marker finds the subtree finished.
            while (!subTree.IsDone())
            {
                switch (reader.LocalName)
                {
                    case LIST_ID:
                        DeserializeList(reader);
                        CyXmlSerializableTools.ReadToContent(reader);
                        break;
                    default:
                        m_miscSerializer.AddData(reader);
                        break;
                }
            }
        }

        private void DeserializeList(XmlReader reader)
        {
            // Clearing first means a list element replaces the current watches instead of merging
            // with them; an empty element leaves no watches.
            m_watched.Clear();
            if (reader.IsEmptyElement) return;

			var data = CyXmlSerializableTools.ReadXmlListNoCount(reader, LIST_ID);
			foreach (IXmlSerializable item in data)
			{
				// Items are grouped by WindowID and appended in document order, and duplicates are
				// kept. For example, items (1,"a","hex"), (2,"b","dec") and (1,"c","dec") give
				// window 1 the list [a, c] and window 2 the list [b].
				if (item is CyWatchedItem)
				{
                    CyWatchedItem watched = (CyWatchedItem)item;
                    if (!m_watched.ContainsKey(watched.WindowID))
                        m_watched.Add(watched.WindowID, new CyLinkedList<CyPair<string, string>>());

                    // The cast holds because every entry here was created just above as a
                    // CyLinkedList after the Clear.
                    var list = (CyLinkedList<CyPair<string, string>>)m_watched[watched.WindowID];
                    list.AddLast(new CyPair<string, string>(watched.WatchName, watched.Radix));
                }
				else throw new CyXmlIllFormedVersionException(GetType().ToString(), SERIALIZATION_VERSION.ToString(), reader.Depth);
			}            
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyWatchedVariableList), SERIALIZATION_VERSION);
            List<IXmlSerializable> list = new List<IXmlSerializable>();
            // A window whose sequence is empty produces no items, so it does not come back as a
            // key when the XML is read again.
            foreach (var kvp in m_watched)
                foreach(var pair in kvp.Value)
                    list.Add(new CyWatchedItem(kvp.Key, pair.First, pair.Second));

            CyXmlSerializableTools.WriteSerializableListNoCount<IXmlSerializable>(writer, LIST_ID, list);
            // The extra elements are written after the list and inside the type element, before it
            // is closed.
            m_miscSerializer.WriteData(writer);
            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// Attribute names used for each item's window id, watch name and radix.
        /// </summary>
        const string TAG_WINDOW_ID = "window";
        const string TAG_WATCH_NAME = "name";
        const string TAG_WATCH_RADIX = "radix";

        [Guid("CCF7A56E-C00D-460c-82DD-56C8F54FEB7F"), CyTypeMapper()]
        class CyWatchedItem : IXmlSerializable
		{
			/// <summary>
			/// The setters are private, so after the parameterless constructor only ReadXml fills
			/// these in.
			/// </summary>
			public int    WindowID  { get; private set; }
			public string WatchName { get; private set; }
			public string Radix     { get; private set; }

            public CyWatchedItem(int windowID, string watchName, string radix)
			{
				WindowID  = windowID;
				WatchName = watchName;
				Radix     = radix;
			}

            public CyWatchedItem() { }

            #region IXmlSerializable
            public System.Xml.Schema.XmlSchema GetSchema()
            {
                return null;
            }

            public void ReadXml(System.Xml.XmlReader reader)
            {
                int version;
                string endTag;
                if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyWatchedItem), out endTag, out version))
                {
                    switch (version)
                    {
                        case SERIALIZATION_VERSION:
                            // int.Parse throws if the window attribute is missing or not a number,
                            // while a missing name or radix just becomes null.
                            WindowID = int.Parse(reader[TAG_WINDOW_ID]);
                            WatchName = reader[TAG_WATCH_NAME];
                            Radix = reader[TAG_WATCH_RADIX];
                            break;
                        default:
                            throw new CyXmlIllFormedVersionException(GetType().ToString(), version.ToString(), reader.Depth);
                    }

                    CyXmlSerializableTools.CheckEndElement(reader, endTag);
                    CyXmlSerializableTools.ReadToContent(reader);
                }
            }

            public void WriteXml(System.Xml.XmlWriter writer)
            {
                CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyWatchedItem), SERIALIZATION_VERSION);
                writer.WriteAttributeString(TAG_WINDOW_ID, WindowID.ToString());
                writer.WriteAttributeString(TAG_WATCH_NAME, WatchName);
                writer.WriteAttributeString(TAG_WATCH_RADIX, Radix);
                writer.WriteEndElement();
            }
            #endregion
        }

        #region ICloneable

        public ICyCustomData Clone()
        {
            var clone = new CyWatchedVariableList();
            // The misc serializer is shared rather than copied, so both lists write the same extra
            // elements.
            clone.m_miscSerializer = m_miscSerializer;

            foreach (var kvp in m_watched)
            {
                // Each window gets a new list, so adding or removing pairs on the clone's lists
                // leaves the original's lists unchanged.
                var itemClone = new CyLinkedList<CyPair<string, string>>();
                foreach (var item in kvp.Value)
                    itemClone.AddLast(item);

                clone.Add(kvp.Key, itemClone);
            }

            return clone;
        }

        Object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        public override string ToString()
        {
            return m_watched.ToString();
        }

        public IEnumerable<CyPair<string, string>> this[int index]
        {
            get {
                // A window id that is not present returns an empty sequence instead of throwing.
                return (m_watched.ContainsKey(index)) ? m_watched[index] : new CyPair<string, string>[] { };            
            }
        }

        internal void Add(int windowID, IEnumerable<CyPair<string, string>> items)
        {            
            // Replaces any existing entry for this window. The sequence is stored as given, and
            // WriteXml enumerates it only when it writes.
            m_watched[windowID] = items;
        }

        internal void Remove(int windowId)
        {
            // Removing a window id that is not present does nothing.
            if (m_watched.ContainsKey(windowId))
                m_watched.Remove(windowId);
        }

        internal void Clear()
        {
            m_watched.Clear();
        }

        CyDictionary<int, IEnumerable<CyPair<string, string>>> m_watched;
        CyXmlMiscSerializer m_miscSerializer;
    }
}
