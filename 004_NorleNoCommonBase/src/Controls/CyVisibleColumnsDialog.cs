using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Lets the user choose which columns of a table are shown: one check box per column,
    /// applied on OK.
    /// </summary>
    public class CyVisibleColumnsDialog : Form
    {
        private readonly CyTableViewBase m_table;
        private readonly CheckedListBox m_columns;

        public CyVisibleColumnsDialog(CyTableViewBase table)
        {
            m_table = table;
            Text = "Visible Columns";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(260, 320);

            m_columns = new CheckedListBox();
            m_columns.Dock = DockStyle.Fill;
            m_columns.CheckOnClick = true;
            foreach (CyTableViewColumn column in table.Columns)
            {
                string text = column.HeaderCell != null && column.HeaderCell.Value != null
                    ? column.HeaderCell.Value.ToString() : column.Name;
                m_columns.Items.Add(text ?? string.Empty, column.Visible);
            }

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
            ok.Click += delegate { Apply(); };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;

            Controls.Add(m_columns);
            Controls.Add(buttons);
        }

        private void Apply()
        {
            int i = 0;
            foreach (CyTableViewColumn column in m_table.Columns)
            {
                column.Visible = m_columns.GetItemChecked(i++);
            }
        }
    }
}
