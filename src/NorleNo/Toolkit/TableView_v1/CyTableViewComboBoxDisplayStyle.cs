/*
 * Lists the three ways a table view combo box cell can be displayed.
 */
using System.Windows.Forms;

namespace NorleNo.Toolkit.TableView_v1
{
    public enum CyTableViewComboBoxDisplayStyle
    {
        Nothing, ComboBox, DropDown
    }
}
