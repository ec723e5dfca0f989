/*
 * A dialog button preset to the localized No text that, through DialogResult.No, gives its form
 * that result when clicked.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace NorleNo.Common.Base.Controls
{
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(Button))]
    public class CyNoButton : CyButton
    {
        /// <summary>
        /// Overridden only to hide Text from the property grid.
        /// </summary>
        [Browsable(false)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        public CyNoButton()
        {
            Text = NorleNo.Common.Base.MiroVikResources.NoButtonText;
            DialogResult = DialogResult.No;
        }
    }
}
