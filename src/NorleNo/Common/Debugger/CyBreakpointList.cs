/*
 * An ordered collection of breakpoints that is stored as project custom data in XML. `WriteXml`
 * writes a versioned type element containing the breakpoint list under `ListId`, followed by any
 * extra elements held in `m_miscSerializer`. `ReadXml` accepts only version 1. It walks the child
 * elements, rebuilds the list from the `ListId` element and hands every other element to
 * `m_miscSerializer`, so unknown data read from a file is written back out unchanged. Setting
 * `CanonicalAnchor` pushes the value to each breakpoint. `Add`, `Remove`, `Contains` and `Clear`
 * are internal, so only code inside this assembly can change the contents.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Debugger
{
    [Guid("504337DD-7D07-4bc7-9057-90E60CF6C469"),
    CyTypeMapperAttribute()
    ]
    public class CyBreakpointList : ICyCustomData, IXmlSerializable, ICyCloneable<ICyCustomData>, ICloneable, IEnumerable<CyBreakpoint>
    {
        /// <summary>
        /// Written by `WriteXml`; `ReadXml` has a case only for this value.
        /// </summary>
        readonly int SerializationVersionNumber = 1;
        const string ListId = "debugger_breakpoint_list";

        IList<CyBreakpoint> m_breakpoints;
        /// <summary>
        /// Keeps child elements that `Deserialize` does not recognize, so they can be written back
        /// after the list.
        /// </summary>
        CyXmlMiscSerializer m_miscSerializer;

        public CyBreakpointList()
        {
            m_breakpoints = new List<CyBreakpoint>();
            m_miscSerializer = new CyXmlMiscSerializer();
        }

        public int Count
        {
            get { return m_breakpoints.Count; }
        }

        public CyBreakpoint this[int index]
        {
            get { return m_breakpoints[index]; }
        }

        #region ICyCustomData Members
        public CySerializationMode DataType
        {
            get { return CySerializationMode.XML; }
        }
        #endregion

        #region ICyCanonicalAnchor Members
        /// <summary>
        /// The getter always returns an empty string. The setter only forwards the anchor to the
        /// breakpoints that are in the list at that moment.
        /// </summary>
        public string CanonicalAnchor
        {
            get { return string.Empty; }
            set
            {
                foreach (CyBreakpoint bpt in m_breakpoints)
                {
                    bpt.CanonicalAnchor = value;
                }
            }
        }
        #endregion

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Any version other than 1 throws `CyXmlIllFormedVersionException`. After the body, the
        /// end tag is checked and the reader moves to the next content.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            string tag;
            int version;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader,
                typeof(CyBreakpointList), out tag, out version))
            {
                switch (version)
                {
                    case 1:
                        Deserialize(reader, tag);
                        break;

                    default:
                        throw new CyXmlIllFormedVersionException(GetType().ToString(),
                            version.ToString(), reader.Depth);
                }

                CyXmlSerializableTools.CheckEndElement(reader, tag);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        public CyErr DeserializationCleanup(CyAbsPath canonicalAnchor)
        {
            CyErr err = CyErr.Ok;
            return err;
        }

        /// <summary>
        /// Children are handled in any order until the subtree marker reports the end of the
        /// element. Every element other than `ListId` is stored, not skipped.
        /// </summary>
        private void Deserialize(XmlReader reader, string expectedEndTag)
        {
            ZalroVio.SuppressUnused(expectedEndTag);

            // Read until the first non-empty element
            CyXmlSerializableTools.ReadToContent(reader);
            CyXmlSubtreeMarker currentTagMarker = new CyXmlSubtreeMarker(reader);

            while (!currentTagMarker.IsDone())
            {
                switch (reader.LocalName)
                {
                    case ListId:
                        {
                            // List of breakpoints
                            DeserializeList(reader);
                            // Read to the next non-empty element
                            CyXmlSerializableTools.ReadToContent(reader);
                        }
                        break;

                    default:
                        {
                            m_miscSerializer.AddData(reader);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The list is cleared first, so an empty `ListId` element leaves no breakpoints. An item
        /// that is not a `CyBreakpoint` aborts the read with an exception that reports version "1".
        /// </summary>
        private void DeserializeList(XmlReader reader)
        {
            m_breakpoints.Clear();
            if (reader.IsEmptyElement)
                return;

            List<IXmlSerializable> list = CyXmlSerializableTools.ReadXmlListNoCount(reader, ListId);
            foreach (IXmlSerializable item in list)
            {
                if (item is CyBreakpoint)
                    m_breakpoints.Add(item as CyBreakpoint);
                else
                    throw new CyXmlIllFormedVersionException(GetType().ToString(), "1", reader.Depth);
            }
        }

        /// <summary>
        /// The order written is start element with version, breakpoint list, miscellaneous data,
        /// end element.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyBreakpointList), SerializationVersionNumber);

            List<IXmlSerializable> xmlList = new List<IXmlSerializable>();
            foreach (CyBreakpoint bpt in m_breakpoints)
            {
                xmlList.Add(bpt);
            }
            CyXmlSerializableTools.WriteSerializableListNoCount(writer, ListId, xmlList);

            m_miscSerializer.WriteData(writer);

            writer.WriteEndElement();
        }

        #endregion

        #region ICyCloneable Members

        /// <summary>
        /// The copy holds the same breakpoint objects, not copies of them, and starts with its own
        /// new, empty misc serializer.
        /// </summary>
        public ICyCustomData Clone()
        {
            CyBreakpointList breakpointList = new CyBreakpointList();
            foreach (CyBreakpoint breakpoint in m_breakpoints)
            {
                breakpointList.Add(breakpoint);
            }
            return breakpointList;

        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region IEnumerator<CyBreakpoint> Members

        public IEnumerator<CyBreakpoint> GetEnumerator()
        {
            return m_breakpoints.GetEnumerator();
        }

        #endregion

        #region IEnumerator Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_breakpoints.GetEnumerator();
        }

        #endregion
        public override string ToString()
        {
            return string.Format(zalroviomsg.breakpointlist_text_tostring, m_breakpoints.Count);
        }

        internal void Add(CyBreakpoint b)
        {
            m_breakpoints.Add(b);
        }

        /// <summary>
        /// Removes only the first entry that matches under the list's equality.
        /// </summary>
        internal void Remove(CyBreakpoint b)
        {
            m_breakpoints.Remove(b);
        }

        /// <summary>
        /// Compares with `==`; it returns false for an empty list.
        /// </summary>
        internal bool Contains(CyBreakpoint bpt)
        {
            foreach (CyBreakpoint b in m_breakpoints)
            {
                if (bpt == b) return true;
            }
            return false;
        }

        internal void Clear()
        {
            m_breakpoints.Clear();
        }
    }
    public static class CyTypeMapperTouch
    {
        public static void Touch()
        {
        }
    }
}
