using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// One instance (or top-level terminal) of the elaborated design in the elaboration info
    /// tree: its name, component and GUID path, and the instances under it by name.
    /// </summary>
    [CySerializable]
    [Guid("A5A8C716-0A11-4EEC-AF9A-3CB31FF76E9B")]
    [CyTypeMapper]
    public class CyElabInfoNode
    {
        private string m_instName;
        private string m_blockName;
        private string m_guidPath;
        private CyDictionary<string, CyElabInfoNode> m_subInstances = new CyDictionary<string, CyElabInfoNode>();

        protected CyElabInfoNode(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyElabInfoNode(string instName, string blockName, string guidPath)
        {
            m_instName = instName;
            m_blockName = blockName;
            m_guidPath = guidPath;
        }

        public string InstName
        {
            get { return m_instName; }
        }

        public string BlockName
        {
            get { return m_blockName; }
        }

        public string GuidPath
        {
            get { return m_guidPath; }
        }

        public CyDictionary<string, CyElabInfoNode> SubInstances
        {
            get { return m_subInstances; }
        }

        public void Clear()
        {
            m_subInstances.Clear();
        }
    }
}
