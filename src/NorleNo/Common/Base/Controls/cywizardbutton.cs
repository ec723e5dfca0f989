/*
 * A Windows Forms button that sizes itself to fit its text, growing and shrinking with the content
 * but never going below a fixed minimum size.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
    [ToolboxBitmap(typeof(Button)), ToolboxItem(true)]
    public class cywizardbutton : Button
    {
        #region Restricted button Size property

        /// <summary>
        /// This is the smallest size the button can shrink to, 75 by 40 pixels, and every instance
        /// shares it.
        /// </summary>
        static readonly Size ButtonMinSize = new Size(75, 40);

        #endregion

        public cywizardbutton()
            : base()
        {
            MinimumSize = ButtonMinSize;
            // GrowAndShrink refits the button to its text on each layout, so a short caption still
            // leaves the button at 75 by 40.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components are disposed only on an explicit Dispose, not during finalization.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // cywizardbutton
            // 
            this.Text = "cywizardbutton";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
