using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Base.Dialogs
{
    /// <summary>
    /// Edits the properties of an object (a property bag, or a bag of several bags whose common
    /// properties are edited together) in a property grid, with OK and Cancel.
    /// </summary>
    public class CyPropertyGridDialog : CyDialog
    {
        public CyPropertyGridDialog(object selected)
            : this(new PropertyGrid { ToolbarVisible = false, SelectedObject = selected })
        {
            Text = "Properties";
            ClientSize = new Size(420, 460);
        }

        public CyPropertyGridDialog(object selected, string helpTopic)
            : this(selected)
        {
            AddHelp(helpTopic);
        }

        /// <summary>A sizable dialog that shows content above OK and Cancel.</summary>
        protected CyPropertyGridDialog(Control content)
        {
            FormBorderStyle = FormBorderStyle.Sizable;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            content.Dock = DockStyle.Fill;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.AutoSize = true;
            Button cancel = new CyCancelButton();
            Button ok = new CyOkButton();
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;

            Controls.Add(content);
            Controls.Add(buttons);
        }
    }
}
