/*
 * Carries archiver options: the archive format (BINARY_V2 unless another is given), a debug writer
 * and level, and opaque client data. Clone makes a shallow copy, so the writer and client data
 * objects are shared with the original.
 */
using System.IO;

namespace NorleNo.Common.Base
{
    public class CyArchiverSettings
    {
        public CyArchiverSettings()
            : this(CyArchiveType.BINARY_V2)
        {
        }

        public CyArchiverSettings(CyArchiveType type)
        {
            m_archiveType = type;
        }

        public CyArchiverSettings Clone()
        {
            return (CyArchiverSettings)this.MemberwiseClone();
        }

        public CyArchiveType ArchiveType
        {
            get { return m_archiveType; }
            set { m_archiveType = value; }
        }

        public TextWriter DbgStream
        {
            get { return m_dbgStream; }
            set { m_dbgStream = value; }
        }

        public CyArchiveDbgLevel DbgLevel
        {
            get { return m_dbgLevel; }
            set { m_dbgLevel = value; }
        }

        public object ClientData
        {
            get { return m_clientData; }
            set { m_clientData = value; }
        }

        public bool CollectObjectStats
        {
            // True only for debug levels at or above COLLECT_OBJECT_STATS in the enum's ordering;
            // there is no setter, so raise DbgLevel to turn it on.
            get { return m_dbgLevel >= CyArchiveDbgLevel.COLLECT_OBJECT_STATS; }
        }

        private TextWriter m_dbgStream;
        private CyArchiveDbgLevel m_dbgLevel;
        private CyArchiveType m_archiveType;
        private object m_clientData;
    }
}
