/*
 * Defines the callback signature for a button cell click, passing the clicked cell.
 */
using System.Windows.Forms;

namespace NorleNo.Toolkit.TableView_v1
{
    public delegate void CyTableViewButtonClickedDelegate(CyTableViewButtonCell cellClicked);
}
