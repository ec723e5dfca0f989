/*
 * Declares the contract between an editable table view cell and the editing control it creates.
 */
using System.Windows.Forms;

namespace NorleNo.Toolkit.TableView_v1
{
    public interface ICyTableViewEditingCell
    {
        /// <summary>
        /// The returned wrapper exposes the actual Windows Forms control through its EditingControl
        /// property.
        /// </summary>
        ICyTabelViewEditingControl CreateEditingControl();
        bool KeyEntersEditMode(KeyEventArgs e);
        void PositionEditingControl();

        object CellEditValue { get; set; }
        bool EditingControlWantsKey(Keys keyData);
        void EditingControlShowing();
    }

    public interface ICyTabelViewEditingControl
    {
        System.Windows.Forms.Control EditingControl { get; }
        void ApplyCellStyleToEditingControl(CyTableViewStyle style);
        void PrepareEditingControlForEdit(bool selectAll);
        object EditingControlFormattedValue { get; set; }
        void SelectAll();
    }
}
