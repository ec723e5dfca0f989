/*
 * A Windows Forms button that cannot receive focus, so focus stays elsewhere.
 */
using System.Windows.Forms;

namespace NorleNo.Framework.FindReplace
{
    internal class CyNonSelectableButton: Button
    {
        public CyNonSelectableButton() {
            SetStyle(ControlStyles.Selectable, false);
        }
    }
}
