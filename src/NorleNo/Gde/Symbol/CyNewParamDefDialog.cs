/*
 * A modal form that lays out labelled rows for name, type, kind, tab and category in a two-column
 * table, with OK and Cancel on the row after the last field. The table and the form grow to fit
 * their contents. Before showing the form, the caller fills the type choices through ExprTypes and
 * the tab choices through SetTabNameOptions. After ShowDialog, it reads the values back through
 * the properties; name, tab and category come back trimmed.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Gde.Symbol
{
    /// <summary>
    /// Asks for a new parameter definition of a symbol: its name, type, whether it is a formal
    /// (set per instance) or a local, and the tab and category it is shown under. The caller
    /// checks the values when the dialog closes with OK.
    /// </summary>
    public class CyNewParamDefDialog : Form
    {
        private readonly TextBox m_name = new TextBox { Width = 200 };
        /// <summary>
        /// DropDownList allows only values from ExprTypes, so ExprType reads null until an item is
        /// selected.
        /// </summary>
        private readonly ComboBox m_type = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly RadioButton m_formal = new RadioButton { Text = "Formal", AutoSize = true, Checked = true };
        private readonly RadioButton m_local = new RadioButton { Text = "Local", AutoSize = true };
        /// <summary>
        /// This box is editable, unlike the type box, so TabName may be a name that is not among
        /// the offered options.
        /// </summary>
        private readonly ComboBox m_tab = new ComboBox { Width = 200 };
        private readonly TextBox m_category = new TextBox { Width = 200 };

        public CyNewParamDefDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // Both radio buttons sit in this one panel, so they form one group and checking one
            // clears the other.
            FlowLayoutPanel kind = new FlowLayoutPanel { AutoSize = true };
            kind.Controls.Add(m_formal);
            kind.Controls.Add(m_local);

            TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
            AddRow(table, "Name:", m_name);
            AddRow(table, "Type:", m_type);
            AddRow(table, "Kind:", kind);
            AddRow(table, "Tab:", m_tab);
            AddRow(table, "Category:", m_category);

            FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            // RowCount++ picks the next free row, which is row 5 after the five field rows 0 to 4.
            // The buttons land in the second column under the fields.
            table.Controls.Add(buttons, 1, table.RowCount++);
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private static void AddRow(TableLayoutPanel table, string label, Control control)
        {
            // The current row count becomes the new row's index and the table grows by one, so
            // rows follow call order starting at 0.
            int row = table.RowCount++;
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            table.Controls.Add(control, 1, row);
        }

        public string ParamName
        {
            get { return m_name.Text.Trim(); }
            set { m_name.Text = value; }
        }

        /// <summary>
        /// The types offered.
        /// </summary>
        public IEnumerable<string> ExprTypes
        {
            set
            {
                // Replacing the items drops any earlier selection; a null value leaves the type
                // list empty.
                m_type.Items.Clear();
                if (value != null)
                {
                    foreach (string type in value) m_type.Items.Add(type);
                }
            }
        }

        public string ExprType
        {
            get { return m_type.SelectedItem as string; }
            // ExprTypes has to be set first, so that the value is among the items and can be
            // selected.
            set { m_type.SelectedItem = value; }
        }

        public bool IsFormal
        {
            get { return m_formal.Checked; }
            // Unchecking Formal alone would leave neither button checked, so Local is set to the
            // opposite explicitly.
            set { m_formal.Checked = value; m_local.Checked = !value; }
        }

        public void SetTabNameOptions(string[] tabNames)
        {
            m_tab.Items.Clear();
            // The array must not be null, since AddRange throws on null.
            m_tab.Items.AddRange(tabNames);
        }

        public string TabName
        {
            get { return m_tab.Text.Trim(); }
            set { m_tab.Text = value; }
        }

        public string Category
        {
            get { return m_category.Text.Trim(); }
            set { m_category.Text = value; }
        }
    }
}
