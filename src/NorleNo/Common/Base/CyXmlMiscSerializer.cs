#region

using System.Collections.Generic;
using System.Xml;

#endregion

namespace NorleNo.Common.Base
{
    public class CyXmlMiscSerializer
    {
        private List<string> m_miscData;

        public CyXmlMiscSerializer()
        {
            m_miscData = new List<string>();
        }

        public void AddData(XmlReader reader)
        {
            reader.MoveToContent(); // add the unprocessed elements

            // this function reads and advances the reader
            string outer = reader.ReadOuterXml();
            m_miscData.Add(outer);
        }

        // function to write misc elements to the xml
        public void WriteData(XmlWriter writer)
        {
            foreach (var entry in m_miscData)
            {
                writer.WriteRaw(entry);
            }
        }
    }
}
