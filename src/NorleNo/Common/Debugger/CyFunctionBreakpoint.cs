/*
 * Breakpoint triggered by a function name, held as a plain string with no path or anchor handling.
 * Its location text is the name itself. XML persistence stores the name as an attribute next to
 * the shared base attributes. WriteXml picks format version 2 only when a breakpoint filter is
 * attached. ReadXml dispatches on the stored version, reading the attributes first and, for
 * version 2, the filter child elements after them.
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
    /// Defines a breakpoint that is triggered on a function.
    /// </summary>
    [CyTypeMapper]
    [Guid("76DD8901-7A9E-44d7-843F-53370DADAC03")]
    public class CyFunctionBreakpoint : CyBreakpoint
    {
        private const string FunctionNameTag = "function";

        /// <summary>
        /// Starts with an empty name, not temporary, hit count 0 and an empty condition; ReadXml
        /// replaces these values when loading.
        /// </summary>
        public CyFunctionBreakpoint()
            : this(string.Empty, false, 0, string.Empty)
        { }

        public CyFunctionBreakpoint(string function, bool temp, uint hitCount, string condition)
            : base(condition, hitCount, temp)
        {
            m_function = function;
        }

        /// <summary>
        /// Construct a Cy breakpoint out of automation data.
        /// </summary>
        /// <param name="info">Automation data about the breakpoint.</param>
        /// <remarks>Needed for interoperability.</remarks>
        public CyFunctionBreakpoint(CyAutoDbgFuncBrkPtInfo info)
            : this(info.FunctionName, info.Temporary, info.HitCountCondition, info.BreakCondition)
        {
            // Applied after the chained constructors because the base constructor always starts a
            // breakpoint as enabled.
            Enabled = info.Enabled;
        }

        /// <summary>
        /// The function name that the breakpoint is triggered on.
        /// </summary>
        public string Function
        {
            get { return m_function; }
            set { m_function = value; }
        }

        protected override string GetLocation()
        {
            // A null name adds nothing to Location, because StringBuilder.Append skips null; any
            // filter text is still appended after it.
            return m_function;
        }

        public override string CanonicalAnchor
        {
            // Function breakpoints carry no file anchor, so reading gives an empty string and the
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
            // The body is parsed only when the start element is accepted, and its version chooses
            // the deserializer.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyFunctionBreakpoint), out elementName,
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
                        // Versions other than 1 and 2 raise an error instead of being read with a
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
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyFunctionBreakpoint), 1);
            WriteXmlCommon(writer);
            writer.WriteEndElement();
        }

        private void WriteXmlVersion2(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyFunctionBreakpoint), 2);
            WriteXmlCommon(writer);
            // Filter elements are child content, so they are written only after every attribute is
            // on the element.
            WriteBaseElements_v2(writer);
            writer.WriteEndElement();
        }

        private void WriteXmlCommon(XmlWriter writer)
        {
            WriteBaseAttributes(writer);
            // The name is written verbatim, and XmlWriter escapes any markup characters in it.
            writer.WriteAttributeString(FunctionNameTag, m_function);
        }

        private void DeserializeVersion1(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            // A missing attribute leaves the name null, since the XmlReader indexer returns null
            // for absent attributes.
            m_function = reader[FunctionNameTag];
        }

        private void DeserializeVersion2(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_function = reader[FunctionNameTag];

            // Read after the attributes because it advances the reader into the element's child
            // content.
            ReadBaseElements_v2(reader);
        }

        public override object Clone()
        {
            // Copies name, temporary flag, hit count, condition and enabled state, but the filter
            // list and backend data are not passed on.
            CyBreakpoint bp = new CyFunctionBreakpoint(m_function, Temporary, HitCount, Condition);
            bp.Enabled = Enabled;
            return bp;
        }

        #region Member Variables

        private string m_function;

        #endregion
    }
}
