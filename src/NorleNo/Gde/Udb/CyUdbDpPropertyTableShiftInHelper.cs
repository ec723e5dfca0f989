/*
 * Feeds one shift configuration's shift-in selection to a combo box. The current value and each
 * option are wrapped with the display name of their enum value.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec.Udb;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// The shift-in source of one shift configuration of a datapath, as a list property.
    /// </summary>
    public class CyUdbDpPropertyTableShiftInHelper : ICyComboBoxSource
    {
        private readonly CyUdbDatapath m_datapath;
        private readonly CyUdbShiftCfg m_config;

        public CyUdbDpPropertyTableShiftInHelper(CyUdbDatapath datapath, CyUdbShiftCfg config)
        {
            m_datapath = datapath;
            m_config = config;
        }

        private static CyComboItem<CyUdbShiftInSel> Item(CyUdbShiftInSel sel)
        {
            return new CyComboItem<CyUdbShiftInSel>(sel, CyBasic.GetEnumDisplayName(sel));
        }

        public object GetValueForProperty()
        {
            return Item(m_config.SISel);
        }

        public List<object> GetOptionsForProperty()
        {
            // Only DEFSI and ROUTE are offered, whatever value the configuration currently holds.
            return new List<object> { Item(CyUdbShiftInSel.DEFSI), Item(CyUdbShiftInSel.ROUTE) };
        }
    }
}
