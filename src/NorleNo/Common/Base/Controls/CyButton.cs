using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Defines the CyButton Control
    /// </summary>
    [ToolboxBitmap(typeof(Button))]
    [ToolboxItem(true)]
    public class CyButton : Button
    {
        /// <summary>
        /// Button size
        /// </summary>
        public static readonly Size ButtonSize = new Size(100, 28);

        /// <summary>
        /// Initializes a new CyButton.
        /// </summary>
        public CyButton()
        {
            // ButtonSize is the starting size only; with AutoSize on, the button can grow to fit
            // longer text but never shrinks below this.
            Size = ButtonSize;
            FlatStyle = FlatStyle.System;
            AutoSize = true;
        }
    }
}
