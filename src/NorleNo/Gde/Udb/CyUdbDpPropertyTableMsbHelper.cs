using System.Collections.Generic;
using NorleNo.Common.Db.GarreTec.Udb;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// The MSB selection of a datapath, whose choices follow its width.
    /// </summary>
    public class CyUdbDpPropertyTableMsbHelper : ICyComboBoxSource
    {
        private readonly CyUdbDatapath m_datapath;

        public CyUdbDpPropertyTableMsbHelper(CyUdbDatapath datapath)
        {
            m_datapath = datapath;
        }

        public object GetValueForProperty()
        {
            return m_datapath.MsbSel;
        }

        public List<object> GetOptionsForProperty()
        {
            return m_datapath.GetMsbList();
        }
    }
}
