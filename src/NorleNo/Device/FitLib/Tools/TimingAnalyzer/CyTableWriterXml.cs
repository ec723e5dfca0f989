/*
 * Writes the table as XML. BeginTable opens a table element with optional id and type attributes
 * plus a columns element listing each column's name and display name; each WriteRowData call adds
 * one row of td elements, and EndTable closes the table and flushes. A nested table gets its own
 * XmlWriter from CreateSubTable on a caller-supplied TextWriter. InsertSubTable then copies that
 * text into this writer unescaped and disposes the nested writer.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    public class CyTableWriterXml : CyTableWriter
    {
        private const string ELEM_TABLE = "table";
        private const string ELEM_TR = "row";
        private const string ELEM_TD = "td";
        private const string ELEM_COLUMNS = "columns";
        private const string ELEM_COL = "col";

        private const string ATTR_ID = "id";
        private const string ATTR_TYPE = "type";
        private const string ATTR_NAME = "name";
        private const string ATTR_DISPLAYNAME = "displayName";

        /// <summary>
        /// Set by the constructor, and set to null once this writer has been inserted into another
        /// as a nested table.
        /// </summary>
        private XmlWriter m_xmlWriter;
        public string Id { get; set; }

        public CyTableWriterXml(XmlWriter writer)
        {
            m_xmlWriter = writer;
        }

        public override void WriteRowData(IList<string> data, bool isHeader)
        {
            // In header mode data is never read, which is why BeginTable can pass null.
            if (isHeader)
            {
                m_xmlWriter.WriteStartElement(ELEM_COLUMNS);

                for (int i=0; i<Columns.Count; i++)
                {
                    m_xmlWriter.WriteStartElement(ELEM_COL);
                    m_xmlWriter.WriteAttributeString(ATTR_NAME, Columns[i].Name);
                    m_xmlWriter.WriteAttributeString(ATTR_DISPLAYNAME, Columns[i].Header);
                    m_xmlWriter.WriteEndElement();
                }
                
                m_xmlWriter.WriteEndElement();
            }
            else
            {
                m_xmlWriter.WriteStartElement(ELEM_TR);
                for (int i=0; i<Columns.Count; i++)
                {
                    // data needs an entry for every column; extra entries are ignored.
                    m_xmlWriter.WriteElementString(ELEM_TD, data[i]);
                }
                m_xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// XML rows need no separator, so nothing is written.
        /// </summary>
        public override void WriteRowSeparator()
        {
        }


        public override void BeginTable()
        {
            m_xmlWriter.WriteStartElement(ELEM_TABLE);
            if (Id != null)
            {
                m_xmlWriter.WriteAttributeString(ATTR_ID, Id);
            }
            if (TableType != null)
            {
                m_xmlWriter.WriteAttributeString(ATTR_TYPE, TableType);
            }
            WriteRowData (null, true);
        }

        public override void EndTable()
        {
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.Flush();
        }

        public override void InsertSubTable(CyTableWriter subTable, TextReader stream, int startCol, int endCol)
        {
            char[] block = new char[4096];
            int index = 0;
            // ReadBlock returns 0 only at the end of the stream. WriteRaw copies the characters
            // without escaping, so the stream must already hold well-formed XML.
            while ((index = stream.ReadBlock(block, 0, block.Length)) != 0)
            {
                m_xmlWriter.WriteRaw(block, 0, index);
            }
            CyTableWriterXml subXml = subTable as CyTableWriterXml;
            if (subXml != null)
            {
                // CreateSubTable set CloseOutput to false, so disposing the nested writer leaves
                // its TextWriter open.
                subXml.m_xmlWriter.Dispose();
                subXml.m_xmlWriter = null;
            }
        }

        public override CyTableWriter CreateSubTable(TextWriter writer, string type)
        {
            // Flushing first pushes this writer's buffered XML out before a second writer starts
            // producing text.
            m_xmlWriter.Flush();
            // Fragment conformance with no declaration lets the nested writer emit a bare table
            // element fit for raw insertion. Encoding, indentation and newline handling follow
            // this writer.
            XmlWriterSettings settings = new XmlWriterSettings
            {
                CloseOutput = false,
                ConformanceLevel = ConformanceLevel.Fragment,
                Encoding = this.m_xmlWriter.Settings.Encoding,
                Indent = this.m_xmlWriter.Settings.Indent,
                NewLineHandling = this.m_xmlWriter.Settings.NewLineHandling,
                OmitXmlDeclaration = true
            };
            CyTableWriterXml sub = new CyTableWriterXml(XmlWriter.Create(writer, settings))
            {
                 Output = writer,
                 TableType = type,
            };
            return sub;
        }
    }
}
