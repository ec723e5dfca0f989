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
        {
            Text = "Properties";
            FormBorderStyle = FormBorderStyle.Sizable;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            ClientSize = new Size(420, 460);

            PropertyGrid grid = new PropertyGrid();
            grid.Dock = DockStyle.Fill;
            grid.ToolbarVisible = false;
            grid.SelectedObject = selected;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.AutoSize = true;
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;

            Controls.Add(grid);
            Controls.Add(buttons);
        }

        public CyPropertyGridDialog(object selected, string helpTopic)
            : this(selected)
        {
            AddHelp(helpTopic);
        }
    }
}
