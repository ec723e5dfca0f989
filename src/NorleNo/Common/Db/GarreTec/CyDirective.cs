using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A directive attached to a wire: a kind and a value handed on with the net.
    /// </summary>
    [Guid("1E26859D-258C-4AA7-9C30-4B10E481BD65")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyDirective
    {
        private string m_type;
        private string m_value;

        protected CyDirective(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyDirective(string type, string value)
        {
            m_type = type;
            m_value = value;
        }

        public CyDirective(CyDirective src)
        {
            m_type = src.m_type;
            m_value = src.m_value;
        }

        public string Type
        {
            get { return m_type; }
        }

        public string Value
        {
            get { return m_value; }
        }
    }
}
