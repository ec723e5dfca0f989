using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Device.FitLib.DesignWideResources.FlashSecurity
{
    // This class adds an implementation of a table-cell with a combo-box of protection levels
    internal class CyFlashSecurityComboBoxCell : CyTableViewComboBoxCell<CyProtectionLevelComboItem>
    {
        /// <summary>
        /// The base cell is built with false for its single option.
        /// </summary>
        public CyFlashSecurityComboBoxCell()
            : base(false)
        { }

        // Provide our own rendering of the combo-box that is shown when the cell switches to editing mode
        public override ICyTabelViewEditingControl CreateEditingControl()
        {
            ICyTabelViewEditingControl control = base.CreateEditingControl();

            var combo = control as CyTableViewComboBoxCell<CyProtectionLevelComboItem>.CyEditingComboBox;
            // An empty DisplayMember makes the list fall back to ToString, so each entry shows the
            // display name from CyProtectionLevelComboItem.
            combo.DisplayMember = string.Empty;

            return combo;            
        }
    }   //end class CyFlashSecurityComboBoxCell
}   //end namespace NorleNo.Device.FitLib.DesignWideResources.FlashSecurity
