/*
 * Breakpoint tied to one program-counter address, held as a 64-bit value. The location text shows
 * the address in hexadecimal, but XML persistence writes it as a decimal attribute next to the
 * shared base attributes. WriteXml picks format version 2 only when a breakpoint filter is
 * attached. ReadXml dispatches on the stored version, so both layouts load back through the same
 * base readers.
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
    /// Defines a breakpoint based on the Program Counter address.
    /// </summary>
    [Guid("29654B42-C94B-4600-8A0C-B0C3A1F19746")]
    [CyTypeMapper]
    public class CyAddressBreakpoint : CyBreakpoint
    {
        private const string AddressTag = "address";

        /// <summary>
        /// Starts at address 0, not temporary, hit count 0 and an empty condition; ReadXml
        /// overwrites these values when loading.
        /// </summary>
        public CyAddressBreakpoint()
            : this(0, false, 0, string.Empty)
        { }

        public CyAddressBreakpoint(ulong address, bool temp, uint hitCount, string condition)
            : base(condition, hitCount, temp)
        {
            m_address = address;
        }

        public CyAddressBreakpoint(CyAutoDbgAddrBrkPtInfo info)
            : this(info.Address, info.Temporary, info.HitCountCondition, info.BreakCondition)
        {
            // Set after the chained constructors because the base constructor always starts a
            // breakpoint as enabled.
            Enabled = info.Enabled;
        }

        /// <summary>
        /// The address in program memory for the breakpoint.
        /// </summary>
        public ulong Address
        {
            get { return m_address; }
            set { m_address = value; }
        }

        protected override string GetLocation()
        {
            // Uppercase hex with no padding: address 7936 shows as 0x1F00.
            return "0x" + m_address.ToString("X");
        }

        public override string CanonicalAnchor
        {
            // Address breakpoints have no file anchor, so the getter is always empty and the
            // setter ignores its value.
            get { return String.Empty; }
            set
            {
                // No Op
            }
        }

        public override void ReadXml(XmlReader reader)
        {
            int version;
            string elementName;
            // The body is parsed only when the start element is accepted, and its version selects
            // the deserializer.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyAddressBreakpoint), out elementName,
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
                        // Any version other than 1 or 2 is rejected instead of being read with a
                        // guessed layout.
                        throw new CyXmlIllFormedVersionException(GetType().ToString(), version.ToString(), reader.Depth);
                }
                CyXmlSerializableTools.CheckEndElement(reader, elementName);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            // Breakpoints without a filter keep the version-1 layout; version 2 is written only
            // when a filter exists.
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
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyAddressBreakpoint), 1);
            WriteXmlCommon(writer);
            writer.WriteEndElement();
        }

        private void WriteXmlVersion2(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyAddressBreakpoint), 2);
            WriteXmlCommon(writer);
            // Filters are child elements, so they must come after WriteXmlCommon has written every
            // attribute on the open element.
            WriteBaseElements_v2(writer);
            writer.WriteEndElement();
        }

        private void WriteXmlCommon(XmlWriter writer)
        {
            WriteBaseAttributes(writer);
            // Written in the default decimal format, which matches ulong.Parse on load: 0x1F00 is
            // stored as 7936.
            writer.WriteAttributeString(AddressTag, m_address.ToString());
        }

        private void DeserializeVersion1(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            // Throws if the address attribute is missing or is not a decimal number.
            m_address = ulong.Parse(reader[AddressTag]);
        }

        private void DeserializeVersion2(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_address = ulong.Parse(reader[AddressTag]);

            // Runs after the attributes are read because it advances the reader into the element's
            // child content.
            ReadBaseElements_v2(reader);
        }

        public override object Clone()
        {
            // The copy keeps address, temporary flag, hit count, condition and enabled state, but
            // the filter list and backend data are not passed to it.
            CyBreakpoint bp = new CyAddressBreakpoint(m_address, Temporary, HitCount, Condition);
            bp.Enabled = Enabled;
            return bp;
        }

        #region Member Variables

        private ulong m_address;

        #endregion
    }
}
