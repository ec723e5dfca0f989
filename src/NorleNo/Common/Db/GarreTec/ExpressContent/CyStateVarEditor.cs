/*
 * Modal dialog for one state variable. SetStateVariable builds m_var from the given variable, or a
 * new empty one for null, and loads it into the controls. On OK, OkClick checks the name and, for
 * the continuous style, the range, then writes every control back into m_var and closes.
 * GetStateVariable returns m_var. SetStateVariable must run before OK is pressed, because OkClick
 * writes into m_var. Two handlers enable the count only for arrays and Min/Max only for the
 * continuous style.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Db.GarreTec.ExpressContent
{
    /// <summary>
    /// Edits one state variable of a component: name, size, sign, element or array (with its
    /// count), scope, and for a continuous variable its range.
    /// </summary>
    public class CyStateVarEditor : Form
    {
        private readonly TextBox m_name = new TextBox { Width = 180 };
        private readonly ComboBox m_size = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 80 };
        private readonly CheckBox m_signed = new CheckBox { Text = GarreTecResource.SignedText, AutoSize = true };
        private readonly CheckBox m_array = new CheckBox { Text = GarreTecResource.ArrayText, AutoSize = true };
        /// <summary>
        /// The count runs from 1 to 65535, and SetStateVariable raises stored values below 1 up to
        /// 1.
        /// </summary>
        private readonly NumericUpDown m_count = new NumericUpDown { Minimum = 1, Maximum = 65535, Width = 80 };
        private readonly ComboBox m_scope = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 100 };
        private readonly ComboBox m_style = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 100 };
        private readonly NumericUpDown m_min = new NumericUpDown { DecimalPlaces = 3, Minimum = decimal.MinValue, Maximum = decimal.MaxValue, Width = 100 };
        private readonly NumericUpDown m_max = new NumericUpDown { DecimalPlaces = 3, Minimum = decimal.MinValue, Maximum = decimal.MaxValue, Width = 100 };
        /// <summary>
        /// Null until SetStateVariable runs. OkClick writes the edits into it.
        /// </summary>
        private CyStateVariable m_var;

        public CyStateVarEditor()
        {
            Text = "State Variable";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // The sizes are boxed ints, so OkClick can unbox SelectedItem straight to int.
            m_size.Items.AddRange(new object[] { 8, 16, 32 });
            // Both combos are bound to enum values, so SelectedItem holds the enum value itself,
            // which the casts in OkClick rely on.
            m_scope.DataSource = Enum.GetValues(typeof(CyStateVarVisibility));
            m_style.DataSource = Enum.GetValues(typeof(DataType));
            // These handlers fire only on a change. That is why SetStateVariable also sets the
            // enabled states directly.
            m_array.CheckedChanged += delegate { m_count.Enabled = m_array.Checked; };
            m_style.SelectedIndexChanged += delegate { m_min.Enabled = m_max.Enabled = IsContinuous; };

            TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8), Dock = DockStyle.Fill };
            AddRow(table, "Name:", m_name);
            AddRow(table, "Size (bits):", m_size);
            AddRow(table, string.Empty, m_signed);
            AddRow(table, string.Empty, m_array);
            AddRow(table, "Count:", m_count);
            AddRow(table, "Scope:", m_scope);
            AddRow(table, "Style:", m_style);
            AddRow(table, "Min:", m_min);
            AddRow(table, "Max:", m_max);

            // OK has no DialogResult of its own. The dialog therefore stays open when OkClick
            // rejects the input, and closes only when OkClick sets DialogResult.
            Button ok = new Button { Text = "OK" };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += OkClick;
            FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            // RowCount is already one past the last AddRow row, so the buttons go in a new row
            // under Max, in the control column.
            table.Controls.Add(buttons, 1, table.RowCount);
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private static void AddRow(TableLayoutPanel table, string label, Control control)
        {
            // The post-increment gives the old count, which is the new row's index, and grows
            // RowCount by one.
            int row = table.RowCount++;
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            table.Controls.Add(control, 1, row);
        }

        private bool IsContinuous
        {
            // The type test comes first. While nothing is selected, SelectedItem is null, and the
            // property yields false instead of failing on the unbox.
            get { return m_style.SelectedItem is DataType && (DataType)m_style.SelectedItem == DataType.CONTINUOUS; }
        }

        /// <summary>
        /// Shows a variable of the component (a new one when var is null).
        /// </summary>
        public void SetStateVariable(CyStateVariable var, string componentName)
        {
            Text = string.IsNullOrEmpty(componentName) ? "State Variable" : "State Variable - " + componentName;
            m_var = var == null ? new CyStateVariable(string.Empty) : new CyStateVariable(var);
            m_name.Text = m_var.Name;
            // A stored size other than 8, 16 or 32 leaves nothing selected. The next line then
            // falls back to the first item, 8.
            m_size.SelectedItem = m_var.StorageSize;
            if (m_size.SelectedIndex < 0) m_size.SelectedIndex = 0;
            m_signed.Checked = m_var.IsSigned;
            m_array.Checked = m_var.IsArray;
            // Math.Max keeps the value at or above the control's minimum, so a stored 0 shows as
            // 1.
            m_count.Value = Math.Max(1, m_var.NumElements);
            m_count.Enabled = m_var.IsArray;
            m_scope.SelectedItem = m_var.Visibility;
            m_style.SelectedItem = m_var.DataType;
            m_min.Value = (decimal)m_var.ContinuousMin;
            m_max.Value = (decimal)m_var.ContinuousMax;
            // Set directly because assigning the same style as before raises no
            // SelectedIndexChanged.
            m_min.Enabled = m_max.Enabled = IsContinuous;
        }

        /// <summary>
        /// The variable as edited.
        /// </summary>
        public CyStateVariable GetStateVariable()
        {
            return m_var;
        }

        private void OkClick(object sender, EventArgs e)
        {
            string name = m_name.Text.Trim();
            string checkedName;
            // The trimmed text is validated, and the name stored later is the checkedName the
            // validator returns, not the typed text.
            NorleNo.Common.Base.CyErr err = CyInst.IsValidUserName(name, out checkedName);
            if (err.IsNotOk)
            {
                MessageBox.Show(this, err.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The range is checked only for the continuous style. For other styles, the disabled
            // Min/Max values are still written back.
            if (IsContinuous && m_min.Value > m_max.Value)
            {
                MessageBox.Show(this, "Min must not be greater than Max.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            m_var.Name = checkedName;
            m_var.StorageSize = (int)m_size.SelectedItem;
            m_var.IsSigned = m_signed.Checked;
            m_var.IsArray = m_array.Checked;
            // A non-array always gets a count of 1, whatever the spinner shows.
            m_var.NumElements = m_array.Checked ? (int)m_count.Value : 1;
            m_var.Visibility = (CyStateVarVisibility)m_scope.SelectedItem;
            m_var.DataType = (DataType)m_style.SelectedItem;
            m_var.ContinuousMin = (double)m_min.Value;
            m_var.ContinuousMax = (double)m_max.Value;
            // Setting DialogResult is what closes the modal dialog with OK.
            DialogResult = DialogResult.OK;
        }
    }
}
