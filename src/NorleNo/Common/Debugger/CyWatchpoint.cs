/*
 * Watchpoint on a named variable or expression with an access type, stored as a string and an enum
 * value. The location text joins the variable with the lower-cased access name. XML persistence
 * writes both values as attributes next to the shared base attributes. WriteXml uses format
 * version 2 only when a breakpoint filter is attached. ReadXml dispatches on the stored version
 * and restores the access type by its enum name.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Describes a point that reacts when the device accesses a variable/symbol/expression.
    /// </summary>
    /// <remarks>Used as an expression breakpoint where the variable can be &amp; followed by
    /// any valid PrivoNo 3/5 variable.</remarks>
    [Guid("DA1648EB-F713-4789-813B-89E33E3769C0")]
    [CyTypeMapper]
    public class CyWatchpoint : CyBreakpoint
    {
        private const string VariableTag = "variable";
        private const string AccessTag = "access";

        /// <summary>
        /// Starts with an empty variable, write access, not temporary, hit count 0 and an empty
        /// condition; ReadXml replaces these values when loading.
        /// </summary>
        public CyWatchpoint()
            : this(string.Empty, CyAutoDbgWatchType.Write, false, 0, string.Empty)
        { }

        public CyWatchpoint(string variable, CyAutoDbgWatchType access, bool temp, uint hitCount, string condition)
            : base(condition, hitCount, temp)
        {
            m_variable = variable;
            m_access = access;
        }

        /// <summary>
        /// Construct a Cy Watchpoint out of Cy Automation data.
        /// </summary>
        /// <param name="info">Information about the breakpoint.</param>
        /// <remarks>Needed for interoperability.</remarks>
        public CyWatchpoint(CyAutoDbgWatchPtInfo info)
            : this(info.VariableName, info.WatchType, info.Temporary, info.HitCountCondition, info.BreakCondition)
        {
            // Applied after the chained constructors because the base constructor always starts a
            // breakpoint as enabled.
            Enabled = info.Enabled;
        }

        /// <summary>
        /// The variable that the watchpoint is triggered on.
        /// </summary>
        public string Variable
        {
            get { return m_variable; }
            set { m_variable = value; }
        }

        /// <summary>
        /// The access type of the variable - read, write, or read-write.
        /// </summary>
        public CyAutoDbgWatchType AccessType
        {
            get { return m_access; }
            set { m_access = value; }
        }

        protected override string GetLocation()
        {
            // The G format gives the member name, which is then lower-cased: variable count with
            // Write access shows as count:write.
            return m_variable + ":" + m_access.ToString("G").ToLower();
        }

        public override string CanonicalAnchor
        {
            // Watchpoints carry no file anchor, so the getter is always empty and the setter
            // ignores its value.
            get { return String.Empty; }
            set
            {
                // No Op.
            }
        }

        public override void ReadXml(XmlReader reader)
        {
            int version;
            string elementName;
            // The body is parsed only when the start element is accepted, and its version chooses
            // the deserializer.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyWatchpoint), out elementName,
                out version))
            {
                switch (version)
                {
                    case 1:
                        DeserializeVersion1(reader);
                        break;
                    case 2:
                        DeserializeVersion2(reader);
                        break;
                    default:
                        // Versions other than 1 and 2 are rejected instead of being read with a
                        // guessed layout.
                        throw new CyXmlIllFormedVersionException(GetType().ToString(), version.ToString(), reader.Depth);
                }
                CyXmlSerializableTools.CheckEndElement(reader, elementName);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            // A filter forces version 2 because version 1 has no place for filter elements.
            if (BreakpointFilter != null)
            {
                WriteXmlVersion2(writer);
            }
            else
            {
                WriteXmlVersion1(writer);
            }
        }

        private void WriteXmlVersion1(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyWatchpoint), 1);
            WriteXmlCommon(writer);
            writer.WriteEndElement();
        }

        private void WriteXmlVersion2(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyWatchpoint), 2);
            WriteXmlCommon(writer);
            // Filter elements are child content, so they follow every attribute written by
            // WriteXmlCommon.
            WriteBaseElements_v2(writer);
            writer.WriteEndElement();
        }

        private void WriteXmlCommon(XmlWriter writer)
        {
            WriteBaseAttributes(writer);
            writer.WriteAttributeString(VariableTag, m_variable);
            // The access type is saved as its member name, which is the form Enum.Parse expects on
            // load.
            writer.WriteAttributeString(AccessTag, m_access.ToString());
        }

        private void DeserializeVersion1(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            // A missing attribute leaves the variable null, since the XmlReader indexer returns
            // null for absent attributes.
            m_variable = reader[VariableTag];
            // Enum.Parse matches case-sensitively here and throws on a missing or unknown name.
            m_access = (CyAutoDbgWatchType)Enum.Parse(typeof(CyAutoDbgWatchType), reader[AccessTag]);
        }

        private void DeserializeVersion2(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_variable = reader[VariableTag];
            m_access = (CyAutoDbgWatchType)Enum.Parse(typeof(CyAutoDbgWatchType), reader[AccessTag]);

            // Read after the attributes because it advances the reader into the element's child
            // content.
            ReadBaseElements_v2(reader);
        }

        public override object Clone()
        {
            // Copies variable, access, temporary flag, hit count, condition and enabled state, but
            // not the filter list or backend data.
            CyBreakpoint bp = new CyWatchpoint(m_variable, m_access, Temporary, HitCount, Condition);
            bp.Enabled = Enabled;
            return bp;
        }

        #region Private Variables

        private string m_variable;
        private CyAutoDbgWatchType m_access;

        #endregion
    }
}
