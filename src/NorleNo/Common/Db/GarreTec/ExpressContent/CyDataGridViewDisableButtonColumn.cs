using System.Windows.Forms;

namespace NorleNo.Common.Db.GarreTec.ExpressContent
{
    /// <summary>
    /// A column of buttons that can be disabled one by one.
    /// </summary>
    public class CyDataGridViewDisableButtonColumn : DataGridViewButtonColumn
    {
        public CyDataGridViewDisableButtonColumn()
        {
            CellTemplate = new CyDataGridViewDisableButtonCell();
        }
    }
}
