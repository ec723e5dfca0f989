using NorleNo.Common.Base.Controls;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// A UDB dialog with a table whose cells are validated too (their errors are in the cells).
    /// </summary>
    public interface ICyUdbTableDialog
    {
        CyTableView<CyTableViewCellSelector> Table { get; }
        CyButton ButtonRowAdd { get; }
        CyButton ButtonRowDel { get; }
        CyButton ButtonRowUp { get; }
        CyButton ButtonRowDown { get; }
    }
}
