/*
 * Shows one register as an editable grid of its fields and writes it back when any field changes.
 * The constructor packs the register bytes into one integer and decodes each field from it into a
 * row tagged with that field. Ok_Click parses every row's value cell, merges each into a copy of
 * the integer under the field mask, and calls the write delegate only if the result differs,
 * sending bytes of the original length.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Forms
{
    /// <summary>
    /// Shows the fields of one register with their values (hex) and writes the register back when
    /// a value is edited and OK is pressed.
    /// </summary>
    public class CyRegisterDialog : Form
    {
        /// <summary>Writes a register: register, new bytes (least significant first), completion, tag.</summary>
        public delegate void CySetRegister(CyRegister reg, byte[] data, CyCommandComplete<byte[]> cb, byte[] tag);

        private readonly CyRegister m_register;
        private readonly CySetRegister m_setRegister;
        private readonly int m_size;
        private readonly DataGridView m_grid = new DataGridView();
        private ulong m_value;

        public CyRegisterDialog(CyRegister reg, byte[] value, CySetRegister setRegister)
        {
            m_register = reg;
            m_setRegister = setRegister;
            m_size = value.Length;
            // Bytes are least significant first, so {0x34, 0x12} gives 0x1234; bytes past the
            // eighth are not included in the value.
            for (int i = 0; i < value.Length && i < 8; i++)
            {
                m_value |= (ulong)value[i] << (8 * i);
            }

            Text = reg.Name;
            Size = new Size(520, 360);
            StartPosition = FormStartPosition.CenterParent;

            m_grid.Dock = DockStyle.Fill;
            m_grid.AllowUserToAddRows = false;
            m_grid.AllowUserToDeleteRows = false;
            m_grid.RowHeadersVisible = false;
            m_grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_grid.Columns.Add("field", "Field");
            m_grid.Columns.Add("bits", "Bits");
            m_grid.Columns.Add("value", "Value");
            m_grid.Columns.Add("desc", "Description");
            m_grid.Columns[0].ReadOnly = true;
            m_grid.Columns[1].ReadOnly = true;
            m_grid.Columns[3].ReadOnly = true;
            foreach (CyRegField field in reg.Fields)
            {
                // The mask picks out the field's bits and the offset shifts them down, so value
                // 0x1234 with mask 0xF0 and offset 4 shows 0x3.
                ulong fieldValue = (m_value & field.Mask) >> (int)field.Offset;
                int row = m_grid.Rows.Add(field.Name, string.Format("{0}:{1}", field.From, field.To),
                    "0x" + fieldValue.ToString("X"), field.Desc);
                // Ok_Click reads this tag to find each row's mask and offset.
                m_grid.Rows[row].Tag = field;
            }

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            ok.Click += Ok_Click;
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(m_grid);
            Controls.Add(buttons);
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            ulong value = m_value;
            foreach (DataGridViewRow row in m_grid.Rows)
            {
                CyRegField field = (CyRegField)row.Tag;
                string text = Convert.ToString(row.Cells[2].Value, CultureInfo.InvariantCulture);
                ulong fieldValue;
                if (!CyRadixConverter.TryParseUnsignedInt(text, out fieldValue))
                {
                    MessageBox.Show(this, string.Format("'{0}' is not a number.", text), Text);
                    // None keeps the dialog open so the value can be corrected; no write is made
                    // for any field.
                    DialogResult = DialogResult.None;
                    return;
                }
                // Masking after the shift drops bits wider than the field: 0x1F at offset 4 under
                // mask 0xF0 gives 0x1F0 & 0xF0 = 0xF0.
                value = (value & ~(ulong)field.Mask) | ((fieldValue << (int)field.Offset) & field.Mask);
            }
            if (value != m_value)
            {
                // The write uses the same byte count as the value passed in; any bytes past the
                // eighth are left zero.
                byte[] data = new byte[m_size];
                for (int i = 0; i < data.Length && i < 8; i++)
                {
                    data[i] = (byte)(value >> (8 * i));
                }
                // No completion callback is given, and the data array is also passed as the tag.
                m_setRegister(m_register, data, null, data);
            }
        }
    }
}
