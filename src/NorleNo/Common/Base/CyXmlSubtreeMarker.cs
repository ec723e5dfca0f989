/*
 * Marks a subtree's end. The saved depth is one less than the reader's depth at construction, and
 * IsDone turns true once the reader returns to that depth or reaches end of file.
 */
#region

using System.Xml;

#endregion

namespace NorleNo.Common.Base
{
    public class CyXmlSubtreeMarker
    {
        private XmlReader m_reader;
        private int m_initialDepth;

        public CyXmlSubtreeMarker(XmlReader reader)
        {
            m_reader = reader;
            m_initialDepth = reader.Depth - 1;
        }

        public bool IsDone()
        {
            return m_reader.EOF || m_reader.Depth == m_initialDepth;
        }
    }
}
