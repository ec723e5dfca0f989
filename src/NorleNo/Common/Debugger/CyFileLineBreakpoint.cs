/*
 * Breakpoint on a line of a source file, kept as a file path plus a line number. Setting
 * CanonicalAnchor rewrites the stored path through the application's path utility against that
 * anchor. It also records a persistent form of the name that is used when saving. WriteXml prefers
 * the persistent name over the raw path and chooses format version 2 only when a breakpoint filter
 * is attached. ReadXml dispatches on the stored version and restores the saved name into the raw
 * path, so the persistent name stays unset until an anchor is set again.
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
    /// Describes a breakpoint on a source-code linue number.
    /// </summary>
    [Guid("76464711-0AE1-4583-B869-F07A0403FC6E")]
    [CyTypeMapper]
    public class CyFileLineBreakpoint : CyBreakpoint
    {
        private const string FilenameTag = "filename";
        private const string LineNumberTag = "linenumber";

        public CyFileLineBreakpoint()
            : this(string.Empty, 0, false, 0, string.Empty)
        { }

        public CyFileLineBreakpoint(string file, int line, bool temp, uint hitCount, string condition)
            : base(condition, hitCount, temp)
        {
            m_file = file;
            m_line = line;
        }

        /// <summary>
        /// Constructs a Cy Breakpoint out of Cy Automation data.
        /// </summary>
        /// <param name="info">Information about the breakpoint.</param>
        /// <remarks>Needed for interoperability.</remarks>
        public CyFileLineBreakpoint(CyAutoDbgFileBrkPtInfo info)
            : this(info.FileName, (int)info.LineNumber, info.Temporary, info.HitCountCondition, info.BreakCondition)
        {
            // Applied after the chained constructors because the base constructor always starts a
            // breakpoint as enabled.
            Enabled = info.Enabled;
        }

        /// <summary>
        /// The full-path filename the source resides in.
        /// </summary>
        public string Filename
        {
            get { return m_file; }
            set { m_file = value; }
        }

        /// <summary>
        /// The line number the breakpoint is at.
        /// </summary>
        public int Line
        {
            get { return m_line; }
            set { m_line = value; }
        }

        protected override string GetLocation()
        {
            return m_file + ":" + m_line;
        }

        public override string CanonicalAnchor
        {
            // Reading always yields an empty string; only the setter has any effect.
            get { return String.Empty; }
            set
            {
                CyErr err;
                CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
                // Rebuilds m_file from its current value and the anchor in value; the persistent
                // name on the next line is derived from this rebuilt path, so the two steps must
                // stay in this order.
                m_file = pathUtil.CreateCanonical(m_file, value, out err);
                m_persistentFileName = pathUtil.CreatePersistent(m_file, value);
            }
        }

        public override void ReadXml(XmlReader reader)
        {
            int version;
            string elementName;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyFileLineBreakpoint), out elementName,
                out version))
            {
                // Version 1 and version 2 share the attribute layout; only version 2 goes on to
                // read filter child elements.
                switch (version)
                {
                    case 1:
                        DeserializeVersion1(reader);
                        break;
                    case 2:
                        DeserializeVersion2(reader);
                        break;
                    default:
                        // Unknown versions are rejected with the element depth so the failing
                        // position can be located.
                        throw new CyXmlIllFormedVersionException(GetType().ToString(), version.ToString(),
                                                                 reader.Depth);
                }
                CyXmlSerializableTools.CheckEndElement(reader, elementName);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            // Version 2 is written only when a filter is attached, so breakpoints without one keep
            // the version-1 layout.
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
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyFileLineBreakpoint), 1);
            WriteXmlCommon(writer);
            writer.WriteEndElement(); //end breakpoint tag
        }

        private void WriteXmlVersion2(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyFileLineBreakpoint), 2);
            WriteXmlCommon(writer);
            // Filters are written as child elements, so they must follow every attribute written
            // by WriteXmlCommon.
            WriteBaseElements_v2(writer);
            writer.WriteEndElement(); //end breakpoint tag
        }

        private void WriteXmlCommon(XmlWriter writer)
        {
            WriteBaseAttributes(writer);

            // With neither a persistent nor a raw file name there is nothing to save, so
            // serialization stops with an exception.
            if (String.IsNullOrEmpty(m_persistentFileName) && String.IsNullOrEmpty(m_file))
            {
                throw new System.Exception("No persistent file name available for serialization.");
            }

            // A persistent name wins whenever CanonicalAnchor has set one; otherwise the raw path
            // is written.
            if (String.IsNullOrEmpty(m_persistentFileName))
            {
                writer.WriteAttributeString(FilenameTag, m_file);
            }
            else
            {
                writer.WriteAttributeString(FilenameTag, m_persistentFileName);
            }

            // The line is written as a decimal integer, and int.Parse reads it back on load.
            writer.WriteAttributeString(LineNumberTag, m_line.ToString());
        }

        private void DeserializeVersion1(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            // Whichever name was saved, persistent or raw, is loaded into m_file;
            // m_persistentFileName is left as it was.
            m_file = reader[FilenameTag];
            // Throws if the line attribute is missing or is not an integer.
            m_line = int.Parse(reader[LineNumberTag]);
        }

        private void DeserializeVersion2(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_file = reader[FilenameTag];
            m_line = int.Parse(reader[LineNumberTag]);

            // Read after the attributes because it moves the reader into the element's child
            // content.
            ReadBaseElements_v2(reader);
        }

        public override object Clone()
        {
            // Copies file, line, temporary flag, hit count, condition and enabled state, but not
            // the persistent name, the filters or the backend data.
            CyBreakpoint bp =
                new CyFileLineBreakpoint(m_file, m_line, Temporary, HitCount,
                                         Condition);
            bp.Enabled = Enabled;
            return bp;
        }

        #region Member Variables

        /// <summary>
        /// Set only by the CanonicalAnchor setter and null until then, so WriteXmlCommon falls back
        /// to m_file before an anchor is applied.
        /// </summary>
        private string m_persistentFileName;

        #endregion

        private string m_file;
        private int m_line;
    }
}
