/*
 * A Windows Forms control that shows the EEPROM image held by a CyEepromModel as a grid of
 * editable numeric cells, with a read-only ASCII column at the end of each row. The View and
 * Format combo boxes choose 8, 16 or 32-bit elements shown as hex, signed or unsigned.
 * UpdateDisplaySettings turns those choices into the column count, bytes per element and value
 * limits, and UpdateTable rebuilds the whole grid from them. Cell edits and the Set button both
 * turn into little-endian byte arrays raised through EepromValueChanged. The control then re-reads
 * the model to refresh the ASCII text, and Update refreshes it when the model changes elsewhere.
 * Event handlers are unhooked while the grid is rebuilt, so that programmatic changes are not
 * taken for user input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Device.FitLib.DesignWideResources.EEPROM
{
    /// <summary>
    /// Holds the model, the per-user display settings and the table view. Most layout state lives
    /// in the fields at the end of the class and is rederived whenever the view or format changes.
    /// </summary>
    internal class CyEepromControl : UserControl
    {
        /// <summary>
        /// Builds the combo lists, creates the table and fills it from the model. The model must
        /// already hold data, because UpdateTable reads its length right away.
        /// </summary>
        public CyEepromControl(CyEepromModel model)
        {
            InitializeComponent();

            m_model = model;
            // The settings object carries the last chosen format and element size, and UpdateTable
            // restores both from it.
            m_userSettings = CyApp.AquireSettings<CyDWRSettings>();

            List<object> formatSource = new List<object>()
            {
                new CyReadOnlyPair<CyAutomation.CyAutoDbgMemoryDataStyle, string>(CyAutomation.CyAutoDbgMemoryDataStyle.Hex, "Hex"),
                new CyReadOnlyPair<CyAutomation.CyAutoDbgMemoryDataStyle, string>(CyAutomation.CyAutoDbgMemoryDataStyle.Int, "Signed Int"),
                new CyReadOnlyPair<CyAutomation.CyAutoDbgMemoryDataStyle, string>(CyAutomation.CyAutoDbgMemoryDataStyle.UInt, "Unsigned Int")
            };

            m_cboFormat.DataSource = formatSource;
            // With ValueMember set to "First", SelectedValue returns the enum value of the pair,
            // while the combo shows the "Second" text.
            m_cboFormat.ValueMember = "First";
            m_cboFormat.DisplayMember = "Second";

            List<object> viewSource = new List<object>()
            {
                new CyReadOnlyPair<CyAutomation.CyAutoDbgMemoryDataView, string>(CyAutomation.CyAutoDbgMemoryDataView.Eight, "8-bit"),
                new CyReadOnlyPair<CyAutomation.CyAutoDbgMemoryDataView, string>(CyAutomation.CyAutoDbgMemoryDataView.Sixteen, "16-bit"),
                new CyReadOnlyPair<CyAutomation.CyAutoDbgMemoryDataView, string>(CyAutomation.CyAutoDbgMemoryDataView.ThirtyTwo, "32-bit")
            };

            m_cboView.DataSource = viewSource;
            m_cboView.ValueMember = "First";
            m_cboView.DisplayMember = "Second";

            // These indexes are set before any handler is hooked, so they don't trigger a rebuild
            // or a settings write.
            m_cboFormat.SelectedIndex = 0;
            m_cboView.SelectedIndex = 0;

            // Addresses are absolute (base address plus offset) and are edited in hex.
            m_numAddressFrom.Hexadecimal = true;
            m_numAddressTo.Hexadecimal = true;

            m_numValue.SetValue(255);
            m_numValue.UserMinimum = 0;

            // The table is created in code rather than by the designer and is docked into the
            // display panel.
            m_tv = new CyTableView<CyTableViewCellSelector>();
            m_tv.Dock = DockStyle.Fill;
            m_tv.RowHeadersVisible = true;
            m_tv.RowHeadersWidth = 110;
            m_tv.DefaultRowHeadersStyle.Alignment = StringAlignment.Far;
            m_tv.DefaultRowHeadersStyle.Padding = new Padding(0, 0, 5, 0);
            m_tv.AllowUserToDeleteRows = false;
            m_tv.CurrentCellRequired = false;
            m_tv.DefaultCellStyle.Alignment = StringAlignment.Center;
            m_tv.DefaultCellStyle.ShowDisabledOnReadonly = true;
            m_tv.HideSelection = true;
            m_tv.ShowCellErrors = true;
            m_tv.ShowRowErrors = false;
            m_tv.TopLeftHeaderCell.Text = "Offset:";
            m_tv.TopLeftHeaderCell.CellStyle.Alignment = StringAlignment.Far;

            m_pnlDisplay.Controls.Add(m_tv);

            // UpdateTable unhooks these handlers at its start and hooks them again at its end, so
            // they are attached once the constructor returns.
            HookupEventHandlers();
            UpdateTable();
            UpdateEnabled();
        }

        /// <summary>
        /// Called only from Dispose(true), so the control stops listening to its child controls and
        /// table.
        /// </summary>
        private void PerformDispose()
        {
            UnhookEventHandlers();
        }

        /// <summary>
        /// Each handler here has a matching removal in UnhookEventHandlers, and the two methods
        /// must stay in step. A handler added twice would run twice per event.
        /// </summary>
        private void HookupEventHandlers()
        {
            m_tv.CellValueChanged += m_tv_CellValueChanged;
            m_tv.Selection.SelectionChanged += Selection_SelectionChanged;
            m_setButton.Click += m_setButton_Click;
            m_btnImport.Click += m_btnImport_Click;
            m_btnExport.Click += m_btnExport_Click;
            m_cboFormat.SelectedIndexChanged += m_cboFormat_SelectedIndexChanged;
            m_cboView.SelectedIndexChanged += m_cboView_SelectedIndexChanged;
            m_chkIncludeInHexFile.CheckedChanged += m_chkIncludeInHexFile_CheckedChanged;

            m_numAddressFrom.Validating += m_numAddress_Validating;
            m_numAddressTo.Validating += m_numAddress_Validating;

            m_numAddressFrom.TextChanged += m_numAddress_TextChanged;
            m_numAddressTo.TextChanged += m_numAddress_TextChanged;
        }

        private void UnhookEventHandlers()
        {
            m_tv.CellValueChanged -= m_tv_CellValueChanged;
            m_tv.Selection.SelectionChanged -= Selection_SelectionChanged;
            m_setButton.Click -= m_setButton_Click;
            m_btnImport.Click -= m_btnImport_Click;
            m_btnExport.Click -= m_btnExport_Click;
            m_cboFormat.SelectedIndexChanged -= m_cboFormat_SelectedIndexChanged;
            m_cboView.SelectedIndexChanged -= m_cboView_SelectedIndexChanged;
            m_chkIncludeInHexFile.CheckedChanged -= m_chkIncludeInHexFile_CheckedChanged;

            m_numAddressFrom.Validating -= m_numAddress_Validating;
            m_numAddressTo.Validating -= m_numAddress_Validating;

            m_numAddressFrom.TextChanged -= m_numAddress_TextChanged;
            m_numAddressTo.TextChanged -= m_numAddress_TextChanged;
        }

        /// <summary>
        /// Checks that an address box holds a multiple of the element size. For example, in the
        /// 16-bit view the address 0x13 gives 19 % 2 = 1, so the box shows the boundary error and
        /// Set is disabled. When the address is aligned, Set is enabled only if the image is
        /// included in the hex file and neither address box still has an error.
        /// </summary>
        private void Validate(CyNumericUpDown upDown)
        {
            // Alignment is tested on the absolute address, not on the offset from the EEPROM base.
            if (Decimal.ToInt64(upDown.GetRoundedValue()) % m_bytesPerElement != 0)
            {
                string err = String.Format(ralrilor.EepromAddressBoundary, m_bytesPerElement);
                m_errProvider.SetError(upDown, err);
                m_setButton.Enabled = false;
            }
            else
            {
                // Clearing the error text is what lets the checks on the next line see this box as
                // valid.
                m_errProvider.SetError(upDown, String.Empty);
                m_setButton.Enabled = m_chkIncludeInHexFile.Checked &&
                                      String.IsNullOrEmpty(m_errProvider.GetError(m_numAddressFrom)) &&
                                      String.IsNullOrEmpty(m_errProvider.GetError(m_numAddressTo));
            }
        }

        /// <summary>
        /// Runs on every keystroke. It takes the child at index 1 of the up-down control as its
        /// text box, and it keeps the caret and selection where they were around the validation.
        /// </summary>
        private void m_numAddress_TextChanged(object sender, EventArgs e)
        {
            var upDown = (CyNumericUpDown)sender;
            var txtControl = upDown.Controls[1] as TextBoxBase;
            int start = txtControl.SelectionStart;
            int length = txtControl.SelectionLength;

            bool valid = true;
            try
            {
                // Convert.ToInt32 with base 16 throws on empty text, non-hex text or values beyond
                // Int32. In those cases validation is skipped and the box keeps its previous error
                // state.
                Convert.ToDecimal(Convert.ToInt32(upDown.Text, 16));
            }
            catch
            {
                valid = false;
            }

            if (valid)
            {
                Validate(upDown);
            }

            txtControl.Select(start, length);
        }

        /// <summary>
        /// Repeats the alignment check when focus leaves an address box. The event is never
        /// cancelled, so focus can still move on with an error showing.
        /// </summary>
        private void m_numAddress_Validating(object sender, CancelEventArgs e)
        {
            var upDown = (CyNumericUpDown)sender;
            Validate(upDown);
        }

        /// <summary>
        /// Turns an edited cell into the bytes it stands for, least significant first. For example,
        /// -2 in the 16-bit signed view becomes {0xFE, 0xFF} at address A, with end address A + 1.
        /// </summary>
        private void m_tv_CellValueChanged(object sender, CyTableViewCellEventArgs e)
        {
            var cell = e.Cell as CyEepromCell;
            if (cell != null)
            {
                uint address = GetAddress(cell);
                byte[] data = new byte[m_bytesPerElement];
                long value = Decimal.ToInt64(cell.ValueAsDecimal);
                for (int i = 0; i < data.Length; i++)
                {
                    // Shifting the long and truncating to a byte gives two's-complement bytes for
                    // negative values.
                    data[i] = (byte)(value >> (8 * i));
                }

                OnEepromValueChanged(new CyEepromEventArgs(data, address, address + m_bytesPerElement - 1));
            }
        }

        /// <summary>
        /// Fills every element from the start address through the end address with the value in
        /// m_numValue, and raises a single change event for the whole range.
        /// </summary>
        private void m_setButton_Click(object sender, EventArgs e)
        {
            // validate address pair
            uint addrFrom = (uint)m_numAddressFrom.GetRoundedValue();
            uint addrTo = (uint)m_numAddressTo.GetRoundedValue();

            // A reversed range is accepted. The larger value becomes the end, and the smaller one
            // is read again from the end box because addrTo was just overwritten.
            if (addrFrom > addrTo)
            {
                addrTo = addrFrom;
                addrFrom = (uint)m_numAddressTo.GetRoundedValue();
            }

            // The array covers the last element in full. For example, from 0x10 to 0x1E in the
            // 16-bit view gives 0x0E + 2 = 16 bytes, which is 8 elements.
            byte[] data = new byte[addrTo - addrFrom + m_bytesPerElement];
            for (uint i = 0; i < data.Length; i += m_bytesPerElement)
            {
                // Each element is written little-endian. Only the bytes that fit the element width
                // are stored, so a signed -1 becomes 0xFF, 0xFFFF or 0xFFFFFFFF.
                data[i] = (byte)Decimal.ToInt64(m_numValue.GetRoundedValue());
                if (m_bytesPerElement > 1)
                {
                    data[i + 1] = (byte)(Decimal.ToInt64(m_numValue.GetRoundedValue()) >> 8);
                    if (m_bytesPerElement > 2)
                    {
                        data[i + 2] = (byte)(Decimal.ToInt64(m_numValue.GetRoundedValue()) >> 16);
                        data[i + 3] = (byte)(Decimal.ToInt64(m_numValue.GetRoundedValue()) >> 24);
                    }
                }
            }

            // The end address is the last byte of the last element, here 0x1E + 2 - 1 = 0x1F.
            OnEepromValueChanged(new CyEepromEventArgs(data, addrFrom, addrTo + m_bytesPerElement - 1));
        }

        /// <summary>
        /// Subscribing and unsubscribing are serialized on m_lock, as they are for
        /// SelectedRowChanged.
        /// </summary>
        public event EventHandler<CyEepromEventArgs> EepromValueChanged
        {
            add { lock (m_lock) { m_eepromValueChanged += value; } }
            remove { lock (m_lock) { m_eepromValueChanged -= value; } }
        }

        /// <summary>
        /// Raises the event first and then reads the model back to rewrite the ASCII text of every
        /// row the range touches. The ASCII column therefore shows whatever the handlers left in
        /// the model.
        /// </summary>
        protected virtual void OnEepromValueChanged(CyEepromEventArgs e)
        {
            CyBasic.RaiseEvent(m_eepromValueChanged, this, e);

            CyEepromModel.SavedEepromData data = m_model.GetStoredData();
            uint baseAddress = m_model.EepromBaseAddress;
            // Rows come from the offset divided by the bytes per row. For example, in the 8-bit
            // view (16 bytes per row), the addresses base+0x0E to base+0x11 give rows 0 to 1.
            uint firstRow = (e.StartAddress - baseAddress) / m_bytesPerRow;
            uint lastRow = (e.EndAddress - baseAddress) / m_bytesPerRow;
            m_tv.SuspendBoundsUpdates();
            for (uint i = firstRow; i <= lastRow; ++i)
            {
                string ascii = GetAsciiText(data.Data, i * m_bytesPerRow, m_bytesPerRow);
                // Cell index m_columns is the ASCII column, which comes after the m_columns
                // numeric columns.
                m_tv.Rows[(int)i].Cells[(int)m_columns].Value = ascii;
            }

            m_tv.ResumeBoundsUpdates();
        }

        public event EventHandler SelectedRowChanged
        {
            add { lock (m_lock) { m_selectedRowChanged += value; } }
            remove { lock (m_lock) { m_selectedRowChanged -= value; } }
        }

        protected virtual void OnSelectedRowChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_selectedRowChanged, this, e);
        }

        /// <summary>
        /// Raised on every selection change of the table, not only when the row changes.
        /// </summary>
        private void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewCell> e)
        {
            OnSelectedRowChanged(EventArgs.Empty);
        }

        /// <summary>
        /// The absolute address of the selected cell, found through GetAddress, or -1 when nothing
        /// is selected. A long is used so that -1 can sit beside every uint address.
        /// </summary>
        public long SelectedAddress
        {
            get
            {
                var cell = m_tv.Selection.SelectedItem;
                return cell != null ? GetAddress(cell) : -1;
            }
        }

        /// <summary>
        /// Derives the layout from the two combos. 8-bit gives 16 columns × 1 byte, 16-bit gives 16
        /// × 2, and 32-bit gives 8 × 4, so a row holds 16, 32 or 32 bytes. An unknown view sets
        /// everything to zero.
        /// </summary>
        private void UpdateDisplaySettings()
        {
            var displayAs = (CyAutomation.CyAutoDbgMemoryDataStyle)m_cboFormat.SelectedValue;
            switch ((CyAutomation.CyAutoDbgMemoryDataView)m_cboView.SelectedValue)
            {
                case CyAutomation.CyAutoDbgMemoryDataView.Eight:
                    m_columns = 16;
                    m_bytesPerElement = 1;
                    if (displayAs == CyAutomation.CyAutoDbgMemoryDataStyle.Int)
                    {
                        m_minCellValue = -128;
                        m_maxCellValue = 127;
                    }
                    else
                    {
                        m_minCellValue = 0;
                        m_maxCellValue = 255;
                    }

                    break;
                case CyAutomation.CyAutoDbgMemoryDataView.Sixteen:
                    m_columns = 16;
                    m_bytesPerElement = 2;
                    if (displayAs == CyAutomation.CyAutoDbgMemoryDataStyle.Int)
                    {
                        m_minCellValue = -32768;
                        m_maxCellValue = 32767;
                    }
                    else
                    {
                        m_minCellValue = 0;
                        m_maxCellValue = 65535;
                    }

                    break;
                case CyAutomation.CyAutoDbgMemoryDataView.ThirtyTwo:
                    m_columns = 8;
                    m_bytesPerElement = 4;
                    if (displayAs == CyAutomation.CyAutoDbgMemoryDataStyle.Int)
                    {
                        m_minCellValue = Int32.MinValue;
                        m_maxCellValue = Int32.MaxValue;
                    }
                    else
                    {
                        m_minCellValue = 0;
                        m_maxCellValue = UInt32.MaxValue;
                    }

                    break;
                default:
                    m_columns = 0u;
                    m_bytesPerElement = 0u;
                    m_minCellValue = 0;
                    m_maxCellValue = 0;
                    break;
            }

            // The address spinners then step one element at a time.
            m_numAddressFrom.Increment = m_bytesPerElement;
            m_numAddressTo.Increment = m_bytesPerElement;

            // Negating the uint yields a long mask that rounds down to the element size. For
            // example, 0x13 & -2 = 0x12 and 0x13 & -4 = 0x10. This works because the size is 1, 2
            // or 4, and a size of 0 gives 0.
            m_numAddressFrom.Value = (long)m_numAddressFrom.GetRoundedValue() & -m_bytesPerElement;
            m_numAddressTo.Value = (long)m_numAddressTo.GetRoundedValue() & -m_bytesPerElement;

            // The last valid byte address. Its rounded-down value becomes the highest element
            // start, e.g. 0x7FF & -4 = 0x7FC for a 2048-byte image at base 0 in the 32-bit view.
            uint end = m_model.EepromBaseAddress + (m_numBytes - 1);

            m_numAddressFrom.UserMaximum = (end) & -m_bytesPerElement;
            m_numAddressTo.UserMaximum = (end) & -m_bytesPerElement;

            m_numValue.UserMinimum = m_minCellValue;
            m_numValue.UserMaximum = m_maxCellValue;
            // Pulls the current value into the new range. For example, 65535 becomes 255 when
            // switching from 16-bit unsigned to 8-bit unsigned, and 127 when switching to 8-bit
            // signed.
            if (m_numValue.Value > m_maxCellValue)
            {
                m_numValue.Value = m_maxCellValue;
            }
            else if (m_numValue.Value < m_minCellValue)
            {
                m_numValue.Value = m_minCellValue;
            }

            // Only the Hex format shows the value box in hex. UpdateTable copies this flag to
            // every cell.
            m_numValue.Hexadecimal = displayAs == CyAutomation.CyAutoDbgMemoryDataStyle.Hex;

            m_bytesPerRow = m_bytesPerElement * m_columns;
        }

        /// <summary>
        /// Rebuilds the grid from scratch. Handlers are unhooked first, because setting the
        /// checkbox and the combos here would otherwise write to the model, or call this method
        /// again through the combo handlers.
        /// </summary>
        private void UpdateTable()
        {
            UnhookEventHandlers();
            m_tv.SuspendBoundsUpdates();

            m_tv.CurrentCell = null;
            m_tv.Rows.Clear();
            while (m_tv.Columns.Count > 0)
            {
                m_tv.Columns.RemoveAt(0);
            }

            CyEepromModel.SavedEepromData data = m_model.GetStoredData();
            m_chkIncludeInHexFile.Checked = data.InHexFile;
            byte[] eepromData = data.Data;
            // The image length fixes the address range. Update later compares against it to decide
            // whether a full rebuild is needed.
            m_numBytes = (uint)eepromData.Length;

            uint minAddress = m_model.EepromBaseAddress;
            uint maxAddress = minAddress + (m_numBytes - 1);
            m_numAddressFrom.UserMinimum = minAddress;
            m_numAddressFrom.UserMaximum = maxAddress;
            // The earlier values are kept where possible but clamped into the new range, because
            // the base address or the length may have changed.
            m_numAddressFrom.SetValue(CyMath.Clamp(m_numAddressFrom.Value, minAddress, maxAddress));
            m_numAddressTo.UserMinimum = minAddress;
            m_numAddressTo.UserMaximum = maxAddress;
            m_numAddressTo.SetValue(CyMath.Clamp(m_numAddressTo.Value, minAddress, maxAddress));

            // The settings value may not be in the list. SelectedValue is then null, and the first
            // entry is used.
            m_cboFormat.SelectedValue = m_userSettings.EEPROMDataEntryFormat;
            if (m_cboFormat.SelectedValue == null)
            {
                m_cboFormat.SelectedIndex = 0;
            }

            m_cboView.SelectedValue = m_userSettings.EEPROMDataEntrySize;
            if (m_cboView.SelectedValue == null)
            {
                m_cboView.SelectedIndex = 0;
            }

            // Must run after the combos are restored and before the columns are built, because it
            // sets m_columns, m_bytesPerElement and the cell limits used below.
            UpdateDisplaySettings();

            Validate(m_numAddressFrom);

            for (uint i = 0; i < m_columns; i++)
            {
                // Numeric column headers are two-digit hex column indexes, "00" to "0F" or "00" to
                // "07".
                _createColumn(i.ToString("X2"), false);
            }

            _createColumn(ralrilor.Eeprom_ascii, true);

            m_tv.ResumeBoundsUpdates();
            m_tv.SuspendBoundsUpdates();

            // Use a fixed-width font for the ASCII column so that its text lines up
            m_tv.Columns[(int)m_columns].DefaultCellStyle = new CyTableViewStyle() { Font = new Font("Courier New", m_tv.DefaultCellStyle.Font.Size + 1) };

            int count = 0;

            // The row count rounds up. For example, 2048 bytes at 32 bytes per row gives 64 rows,
            // and 100 bytes at 16 per row gives 7.
            int rows = (int)Math.Ceiling((double)m_numBytes / m_bytesPerRow);
            for (uint i = 0; i < rows; ++i)
            {
                var row = new CyTableViewRow();

                uint idxBase = i * m_bytesPerRow;

                // Addresses use four hex digits when the highest address fits in 16 bits and eight
                // digits otherwise. Only the first row is prefixed with "Base Addr: ".
                string addr = maxAddress <= 0xffff ? "0x" + (minAddress + idxBase).ToString("X4") : "0x" + (minAddress + idxBase).ToString("X8");
                row.HeaderCell.Text = idxBase == 0 ? "Base Addr: " + addr : addr;

                for (int j = 0; j < m_columns; ++j)
                {
                    // The byte offset of the element, which is the same offset GetAddress later
                    // computes from the cell's position.
                    uint cellIdxBase = (uint)(i * m_bytesPerRow + j * m_bytesPerElement);
                    long value = GetValueForCell(eepromData, cellIdxBase, m_userSettings.EEPROMDataEntryFormat);

                    var cell = new CyEepromCell(false, value, m_userSettings.EEPROMDataEntryFormat, m_userSettings.EEPROMDataEntrySize);
                    // The cell's radix and limits come from UpdateDisplaySettings, so cell editing
                    // follows the same rules as the value box.
                    cell.Hexadecimal = m_numValue.Hexadecimal;
                    cell.MinValue = m_minCellValue;
                    cell.MaxValue = m_maxCellValue;

                    row.Cells.Add(cell);
                    count++;
                }

                string ascii = GetAsciiText(eepromData, i * m_bytesPerRow, m_bytesPerRow);
                var asciiCell = new CyTableViewTextCell(false, ascii);
                row.Cells.Add(asciiCell);
                m_tv.Rows.Add(row);

                if (count >= m_numBytes)
                {
                    break;
                }
            }

            // Runs while handlers are still unhooked, after the checkbox has been set from the
            // model.
            UpdateEnabled();
            m_tv.ResumeBoundsUpdates();
            HookupEventHandlers();
        }

        /// <summary>
        /// Shows printable ASCII bytes (0x20 to 0x7E) as characters and all other bytes as '.'. For
        /// example, 0x41 0x00 0x7F gives "A..". The range first..first+count-1 must lie inside
        /// data, or the array access throws.
        /// </summary>
        private static string GetAsciiText(byte[] data, uint first, uint count)
        {
            var sb = new System.Text.StringBuilder();
            for (uint i = 0; i < count; ++i)
            {
                uint idx = first + i;

                sb.Append(data[idx] < 0x20 || data[idx] > 0x7E ? '.' : (char)data[idx]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Assembles one element little-endian from the element's byte offset. For the signed
        /// format, the cast to sbyte, short or int sign-extends the value. For example, FE FF in
        /// the 16-bit view is 0xFFFE, which becomes 65534 unsigned or -2 signed.
        /// </summary>
        private long GetValueForCell(byte[] eepromData, uint idxBase, CyAutomation.CyAutoDbgMemoryDataStyle format)
        {
            uint tempValue = eepromData[idxBase];
            if (m_bytesPerElement > 1)
            {
                tempValue |= ((uint)eepromData[idxBase + 1u] << 8);
                if (m_bytesPerElement > 2)
                {
                    tempValue |= ((uint)eepromData[idxBase + 2u] << 16);
                    tempValue |= ((uint)eepromData[idxBase + 3u] << 24);
                }
            }

            long value = tempValue;
            if (format == CyAutomation.CyAutoDbgMemoryDataStyle.Int)
            {
                if (m_bytesPerElement == 1)
                {
                    value = (sbyte)tempValue;
                }
                else if (m_bytesPerElement == 2)
                {
                    value = (short)tempValue;
                }
                else
                {
                    value = (int)tempValue;
                }
            }

            return value;
        }

        /// <summary>
        /// Every column has equal fill weight, so the columns share the width evenly. Sorting is
        /// off because row order is address order.
        /// </summary>
        private void _createColumn(string text, bool readOnly)
        {
            var column = new CyTableViewColumn();
            column.HeaderCell.Text = text;
            column.FillWeight = 1;
            column.SizeMode = CyTableViewSizeMode.Fill;
            column.Readonly = readOnly;
            column.SortAutomatically = false;

            m_tv.Columns.Add(column);
        }

        /// <summary>
        /// The inverse of the layout used when building the table: base + row × bytesPerRow +
        /// column × bytesPerElement. For example, row 2, column 3 in the 16-bit view gives base +
        /// 64 + 6.
        /// </summary>
        private uint GetAddress(CyTableViewCell cell)
        {
            return (uint)(m_model.EepromBaseAddress + cell.OwningRow.Index * m_bytesPerRow +
                cell.OwningRow.Cells.IndexOf(cell) * m_bytesPerElement);
        }

        /// <summary>
        /// Maps an address to the cell of the element containing it, so an unaligned address lands
        /// on that element. Returns null when the row or column is not in the table.
        /// </summary>
        private CyTableViewCell GetAssociatedCell(uint address)
        {
            uint baseAddress = m_model.EepromBaseAddress;
            int rowNum = (int)((address - baseAddress) / m_bytesPerRow);
            int colNum = (int)(((address - baseAddress) % m_bytesPerRow) / m_bytesPerElement);

            if (m_tv.Rows.Count > rowNum && m_tv.Rows[rowNum].Cells.Count > colNum)
            {
                return m_tv.Rows[rowNum].Cells[colNum];
            }

            return null;
        }

        /// <summary>
        /// Ends any edit in progress on the table.
        /// </summary>
        public void CommitChanges()
        {
            m_tv.EndEdit();
        }

        /// <summary>
        /// True when the current cell has an edit that has not yet been committed.
        /// </summary>
        public bool ContainsUncommitedChanges
        {
            get { return m_tv.IsCurrentCellDirty; }
        }

        /// <summary>True while the open cell holds typed text not yet applied.</summary>
        public bool IsCurrentCellBeingChanged
        {
            get { return m_tv.IsCurrentCellDirty && m_tv.IsCurrentCellInEditMode; }
        }

        /// <summary>
        /// Brings the grid in line with the model's data. A change in byte count needs a full
        /// rebuild. Otherwise values are written into the existing cells.
        /// </summary>
        public void Update(CyEepromModel model)
        {
            CyEepromModel.SavedEepromData data = model.GetStoredData();
            byte[] eepromData = data.Data;
            if (eepromData.Length != m_numBytes)
            {
                UpdateTable();
            }
            else
            {
                m_chkIncludeInHexFile.Checked = data.InHexFile;

                // Cell changes raise no EepromValueChanged here, so refreshed values are not sent
                // back as user edits. The handler is attached again below.
                m_tv.CellValueChanged -= m_tv_CellValueChanged;

                m_tv.SuspendBoundsUpdates();
                foreach (CyTableViewCell cell in m_tv.GetAllCells())
                {
                    var eepromCell = cell as CyEepromCell;
                    if (eepromCell != null)
                    {
                        uint address = GetAddress(cell);
                        var offset = address - m_model.EepromBaseAddress;
                        // Reads the format from the combo, which must still match the format the
                        // cells were built with.
                        long value = GetValueForCell(eepromData, offset, (CyAutomation.CyAutoDbgMemoryDataStyle)m_cboFormat.SelectedValue);
                        eepromCell.ValueAsDecimal = value;
                    }
                }

                for (uint i = 0; i < m_tv.Rows.Count; ++i)
                {
                    string ascii = GetAsciiText(eepromData, i * m_bytesPerRow, m_bytesPerRow);
                    m_tv.Rows[(int)i].Cells[(int)m_columns].Value = ascii;
                }

                m_tv.ResumeBoundsUpdates();
                m_tv.CellValueChanged += m_tv_CellValueChanged;

                UpdateEnabled();
            }
        }

        /// <summary>
        /// Enables or disables the editing controls from the model's InHexFile flag. The checkbox
        /// and the display panel stay enabled, and the table is locked instead, so the user can
        /// always turn inclusion back on.
        /// </summary>
        private void UpdateEnabled()
        {
            bool inFile = m_model.GetStoredData().InHexFile;

            foreach (Control control in Controls)
            {
                if (control != m_chkIncludeInHexFile && control != m_pnlDisplay && control != m_tv)
                {
                    control.Enabled = inFile;
                }
            }

            m_tv.Locked = !inFile;
        }

        /// <summary>
        /// Moves the current cell to the element holding the given address, and scrolls it into
        /// view if it isn't shown. Addresses outside the table leave the selection unchanged.
        /// </summary>
        internal void GoTo(uint address)
        {
            // body of method initializes cell selection based upon target address passed
            m_tv.Focus();

            CyTableViewCell cell = GetAssociatedCell(address);
            if (cell != null)
            {
                m_tv.CurrentCell = cell;
                if (!m_tv.CurrentCell.Displayed)
                {
                    // Exceptions from scrolling are swallowed, so a failed scroll still leaves the
                    // cell current.
                    try
                    {
                        m_tv.EnsureCurrentCellVisible(CyScrollPosition.None);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Asks for a CSV file and imports it into the model. The dialog starts in the last used
        /// directory, or in the project's virtual directory if none has been used.
        /// </summary>
        private void m_btnImport_Click(object sender, EventArgs e)
        {
            using (var openFileDialog = new OpenFileDialog())
            {
                CyPrjMgmtProject project = m_model.DWRMgr.GetOwningProject<CyPrjMgmtProject>();

                openFileDialog.Filter = "Comma Separated (*.csv)|*.csv|All files (*.*)|*.*";
                openFileDialog.CheckFileExists = true;
                openFileDialog.InitialDirectory = String.IsNullOrEmpty(m_lastUsedDirectory) ? project.VirtualDirectoryName : m_lastUsedDirectory;
                openFileDialog.RestoreDirectory = true;

                // The suggested name is the last used file, then "<project>.csv", and each is used
                // only if it exists in the starting directory. Otherwise the name is left blank.
                string suggestedName = m_lastFileName;
                if (String.IsNullOrEmpty(suggestedName) || !File.Exists(Path.Combine(openFileDialog.InitialDirectory, suggestedName)))
                {
                    suggestedName = project.DisplayName + ".csv";
                    if (!File.Exists(Path.Combine(openFileDialog.InitialDirectory, suggestedName)))
                    {
                        suggestedName = "";
                    }
                }
                openFileDialog.FileName = suggestedName;

                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    var file = new FileInfo(openFileDialog.FileName);
                    m_lastUsedDirectory = file.DirectoryName;
                    m_lastFileName = file.Name;

                    CyEepromModel.SavedEepromData existing = m_model.GetStoredData();
                    // The current stored data is written back to the model before the import is
                    // called.
                    m_model.SetEepromData(existing);

                    CyErr err = m_model.ImportFromFile(openFileDialog.FileName);
                    if (err.IsNotOk)
                    {
                        // A failed import passes the model's message manager, the error text and
                        // the chosen path to fit.UnableToImportEepromData.
                        fit.UnableToImportEepromData(m_model.DWRMgr.MsgMgr, err.Message, openFileDialog.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// Exports the model's data to a CSV file. It shares the remembered directory and file name
        /// with import, so both dialogs open at the same place.
        /// </summary>
        private void m_btnExport_Click(object sender, EventArgs e)
        {
            using (var saveFileDialog = new SaveFileDialog())
            {
                CyPrjMgmtProject project = m_model.DWRMgr.GetOwningProject<CyPrjMgmtProject>();

                saveFileDialog.Filter = "Comma Separated (*.csv)|*.csv|All files (*.*)|*.*";
                saveFileDialog.InitialDirectory = String.IsNullOrEmpty(m_lastUsedDirectory) ? project.VirtualDirectoryName : m_lastUsedDirectory;
                // Unlike import, the suggested file name need not already exist.
                saveFileDialog.FileName = String.IsNullOrEmpty(m_lastFileName) ? project.DisplayName + ".csv" : m_lastFileName;
                saveFileDialog.RestoreDirectory = true;

                if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    var file = new FileInfo(saveFileDialog.FileName);
                    m_lastUsedDirectory = file.DirectoryName;
                    m_lastFileName = file.Name;

                    CyEepromModel.SavedEepromData existing = m_model.GetStoredData();
                    m_model.SetEepromData(existing);

                    CyErr err = m_model.ExportToFile(saveFileDialog.FileName);
                    if (err.IsNotOk)
                    {
                        fit.UnableToExportEepromData(m_model.DWRMgr.MsgMgr, err.Message, saveFileDialog.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// The choice is saved to the user settings before the rebuild, because UpdateTable reads
        /// the element size back from those settings.
        /// </summary>
        private void m_cboView_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_userSettings.EEPROMDataEntrySize = (CyAutomation.CyAutoDbgMemoryDataView)m_cboView.SelectedValue;
            UpdateTable();
        }

        /// <summary>
        /// Same ordering as the view combo: the format is saved first, then the table is rebuilt
        /// from it.
        /// </summary>
        private void m_cboFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_userSettings.EEPROMDataEntryFormat = (CyAutomation.CyAutoDbgMemoryDataStyle)m_cboFormat.SelectedValue;
            UpdateTable();
        }

        /// <summary>
        /// The model is updated first, because UpdateEnabled reads the flag from the model, not
        /// from the checkbox.
        /// </summary>
        private void m_chkIncludeInHexFile_CheckedChanged(object sender, EventArgs e)
        {
            m_model.SetEepromData(m_chkIncludeInHexFile.Checked);

            UpdateEnabled();
        }

        /// <summary>
        /// Handlers are unhooked before the designer components, which own the error provider, are
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The address and value limits set here are only starting values, because
        /// UpdateTable and UpdateDisplaySettings replace them at runtime.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            m_lblAddressFrom = new Label();
            m_lblAddressTo = new Label();
            m_setButton = new CyButton();
            m_numAddressFrom = new CyNumericUpDown();
            m_numAddressTo = new CyNumericUpDown();
            m_numValue = new CyNumericUpDown();
            m_lblValue = new Label();
            m_btnImport = new CyButton();
            m_btnExport = new CyButton();
            m_pnlDisplay = new System.Windows.Forms.Panel();
            m_chkIncludeInHexFile = new CheckBox();
            m_cboFormat = new ComboBox();
            m_lblFormat = new Label();
            m_lblView = new Label();
            m_cboView = new ComboBox();
            m_errProvider = new ErrorProvider(components);
            ((ISupportInitialize)m_numAddressFrom).BeginInit();
            ((ISupportInitialize)m_numAddressTo).BeginInit();
            ((ISupportInitialize)m_numValue).BeginInit();
            ((ISupportInitialize)m_errProvider).BeginInit();
            SuspendLayout();
            //
            // m_lblAddressFrom
            //
            m_lblAddressFrom.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_lblAddressFrom.AutoSize = true;
            m_lblAddressFrom.Location = new Point(7, 320);
            m_lblAddressFrom.Name = "m_lblAddressFrom";
            m_lblAddressFrom.Size = new Size(97, 17);
            m_lblAddressFrom.TabIndex = 0;
            m_lblAddressFrom.Text = "Start address:";
            //
            // m_lblAddressTo
            //
            m_lblAddressTo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_lblAddressTo.AutoSize = true;
            m_lblAddressTo.Location = new Point(236, 320);
            m_lblAddressTo.Name = "m_lblAddressTo";
            m_lblAddressTo.Size = new Size(92, 17);
            m_lblAddressTo.TabIndex = 1;
            m_lblAddressTo.Text = "End address:";
            //
            // m_setButton
            //
            m_setButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_setButton.AutoSize = true;
            m_setButton.FlatStyle = FlatStyle.System;
            m_setButton.Location = new Point(598, 315);
            m_setButton.Margin = new Padding(3, 2, 3, 2);
            m_setButton.Name = "m_setButton";
            m_setButton.Size = new Size(100, 28);
            m_setButton.TabIndex = 9;
            m_setButton.Text = "Set";
            m_setButton.UseVisualStyleBackColor = true;
            //
            // m_numAddressFrom
            //
            m_numAddressFrom.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_numAddressFrom.Location = new Point(109, 318);
            m_numAddressFrom.Margin = new Padding(3, 2, 3, 2);
            m_numAddressFrom.Maximum = new decimal(new int[] { 2048, 0, 0, 0 });
            m_numAddressFrom.Name = "m_numAddressFrom";
            m_numAddressFrom.Size = new Size(100, 22);
            m_numAddressFrom.TabIndex = 6;
            m_numAddressFrom.UserMaximum = new decimal(new int[] { 100, 0, 0, 0 });
            m_numAddressFrom.UserMinimum = new decimal(new int[] { 0, 0, 0, 0 });
            //
            // m_numAddressTo
            //
            m_numAddressTo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_numAddressTo.Location = new Point(334, 318);
            m_numAddressTo.Margin = new Padding(3, 2, 3, 2);
            m_numAddressTo.Name = "m_numAddressTo";
            m_numAddressTo.Size = new Size(100, 22);
            m_numAddressTo.TabIndex = 7;
            m_numAddressTo.UserMaximum = new decimal(new int[] { 100, 0, 0, 0 });
            m_numAddressTo.UserMinimum = new decimal(new int[] { 0, 0, 0, 0 });
            m_numAddressTo.Value = new decimal(new int[] { 100, 0, 0, 0 });
            //
            // m_numValue
            //
            m_numValue.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_numValue.Location = new Point(520, 318);
            m_numValue.Margin = new Padding(4);
            m_numValue.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            m_numValue.Name = "m_numValue";
            m_numValue.Size = new Size(71, 22);
            m_numValue.TabIndex = 8;
            m_numValue.UserMaximum = new decimal(new int[] { 255, 0, 0, 0 });
            m_numValue.UserMinimum = new decimal(new int[] { 0, 0, 0, 0 });
            //
            // m_lblValue
            //
            m_lblValue.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_lblValue.AutoSize = true;
            m_lblValue.Location = new Point(464, 320);
            m_lblValue.Name = "m_lblValue";
            m_lblValue.Size = new Size(48, 17);
            m_lblValue.TabIndex = 9;
            m_lblValue.Text = "Value:";
            //
            // m_btnImport
            //
            m_btnImport.AutoSize = true;
            m_btnImport.FlatStyle = FlatStyle.System;
            m_btnImport.Location = new Point(4, 5);
            m_btnImport.Margin = new Padding(3, 2, 3, 2);
            m_btnImport.Name = "m_btnImport";
            m_btnImport.Size = new Size(100, 28);
            m_btnImport.TabIndex = 0;
            m_btnImport.Text = "Import...";
            m_btnImport.UseVisualStyleBackColor = true;
            //
            // m_btnExport
            //
            m_btnExport.AutoSize = true;
            m_btnExport.FlatStyle = FlatStyle.System;
            m_btnExport.Location = new Point(109, 5);
            m_btnExport.Margin = new Padding(3, 2, 3, 2);
            m_btnExport.Name = "m_btnExport";
            m_btnExport.Size = new Size(100, 28);
            m_btnExport.TabIndex = 1;
            m_btnExport.Text = "Export...";
            m_btnExport.UseVisualStyleBackColor = true;
            //
            // m_pnlDisplay
            //
            m_pnlDisplay.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_pnlDisplay.BorderStyle = BorderStyle.FixedSingle;
            m_pnlDisplay.Location = new Point(4, 37);
            m_pnlDisplay.Margin = new Padding(4);
            m_pnlDisplay.Name = "m_pnlDisplay";
            m_pnlDisplay.Size = new Size(823, 273);
            m_pnlDisplay.TabIndex = 5;
            //
            // m_chkIncludeInHexFile
            //
            m_chkIncludeInHexFile.AutoSize = true;
            m_chkIncludeInHexFile.Location = new Point(216, 9);
            m_chkIncludeInHexFile.Margin = new Padding(4);
            m_chkIncludeInHexFile.Name = "m_chkIncludeInHexFile";
            m_chkIncludeInHexFile.Size = new Size(245, 21);
            m_chkIncludeInHexFile.TabIndex = 2;
            m_chkIncludeInHexFile.Text = "Include EEPROM image in Hex file";
            m_chkIncludeInHexFile.UseVisualStyleBackColor = true;
            //
            // m_cboFormat
            //
            m_cboFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cboFormat.FormattingEnabled = true;
            m_cboFormat.Location = new Point(708, 6);
            m_cboFormat.Margin = new Padding(4);
            m_cboFormat.Name = "m_cboFormat";
            m_cboFormat.Size = new Size(119, 24);
            m_cboFormat.TabIndex = 4;
            //
            // m_lblFormat
            //
            m_lblFormat.AutoSize = true;
            m_lblFormat.Location = new Point(645, 11);
            m_lblFormat.Name = "m_lblFormat";
            m_lblFormat.Size = new Size(56, 17);
            m_lblFormat.TabIndex = 15;
            m_lblFormat.Text = "Format:";
            //
            // m_lblView
            //
            m_lblView.AutoSize = true;
            m_lblView.Location = new Point(468, 10);
            m_lblView.Name = "m_lblView";
            m_lblView.Size = new Size(41, 17);
            m_lblView.TabIndex = 17;
            m_lblView.Text = "View:";
            //
            // m_cboView
            //
            m_cboView.DisplayMember = "Second";
            m_cboView.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cboView.FormattingEnabled = true;
            m_cboView.Location = new Point(518, 6);
            m_cboView.Margin = new Padding(4);
            m_cboView.Name = "m_cboView";
            m_cboView.Size = new Size(119, 24);
            m_cboView.TabIndex = 3;
            m_cboView.ValueMember = "First";
            //
            // m_errProvider
            //
            m_errProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            m_errProvider.ContainerControl = this;
            //
            // CyEepromControl
            //
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(m_lblView);
            Controls.Add(m_lblFormat);
            Controls.Add(m_cboView);
            Controls.Add(m_cboFormat);
            Controls.Add(m_chkIncludeInHexFile);
            Controls.Add(m_pnlDisplay);
            Controls.Add(m_btnExport);
            Controls.Add(m_btnImport);
            Controls.Add(m_lblValue);
            Controls.Add(m_numValue);
            Controls.Add(m_numAddressTo);
            Controls.Add(m_numAddressFrom);
            Controls.Add(m_setButton);
            Controls.Add(m_lblAddressTo);
            Controls.Add(m_lblAddressFrom);
            Margin = new Padding(3, 2, 3, 2);
            MinimumSize = new Size(407, 113);
            Name = "CyEepromControl";
            Size = new Size(833, 345);
            ((ISupportInitialize)m_numAddressFrom).EndInit();
            ((ISupportInitialize)m_numAddressTo).EndInit();
            ((ISupportInitialize)m_numValue).EndInit();
            ((ISupportInitialize)m_errProvider).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #region Private

        /// <summary>
        /// A numeric cell that formats its own text from the format and view it was created with.
        /// </summary>
        private class CyEepromCell : CyTableViewNumericUpDownCell
        {
            public CyEepromCell(bool spansAllColumns, decimal value, CyAutomation.CyAutoDbgMemoryDataStyle format,
                CyAutomation.CyAutoDbgMemoryDataView view)
                : base(spansAllColumns, value)
            {
                Format = format;
                View = view;
            }

            private readonly CyAutomation.CyAutoDbgMemoryDataStyle Format;
            private readonly CyAutomation.CyAutoDbgMemoryDataView View;

            /// <summary>
            /// In Hex, the value is cut to the element width as two's complement and zero-padded.
            /// For example, -2 in the 16-bit view shows as "FFFE". Int and UInt show decimal text.
            /// A format outside these three falls back to the base text.
            /// </summary>
            public override string ValueAsString
            {
                get
                {
                    switch (Format)
                    {
                        case CyAutomation.CyAutoDbgMemoryDataStyle.Hex:
                            long data = Decimal.ToInt64(ValueAsDecimal);
                            switch (View)
                            {
                                case CyAutomation.CyAutoDbgMemoryDataView.Eight:
                                    return ((byte)data).ToString("X2");
                                case CyAutomation.CyAutoDbgMemoryDataView.Sixteen:
                                    return ((ushort)data).ToString("X4");
                                case CyAutomation.CyAutoDbgMemoryDataView.ThirtyTwo:
                                    return ((uint)data).ToString("X8");
                                default:
                                    return data.ToString("X");
                            }
                        case CyAutomation.CyAutoDbgMemoryDataStyle.Int:
                            return Decimal.ToInt32(ValueAsDecimal).ToString();
                        case CyAutomation.CyAutoDbgMemoryDataStyle.UInt:
                            return Decimal.ToUInt32(ValueAsDecimal).ToString();
                    }

                    return base.ValueAsString;
                }
            }
        }

        #endregion Private

        #region Data

        /// <summary>
        /// Shared by import and export. An empty value means the project's virtual directory is
        /// used.
        /// </summary>
        private string m_lastUsedDirectory = "";
        private string m_lastFileName = "";
        /// <summary>
        /// Guards subscribing to and unsubscribing from both public events.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Equals m_bytesPerElement × m_columns, and is set at the end of UpdateDisplaySettings.
        /// </summary>
        private uint m_bytesPerRow;
        /// <summary>
        /// Set to 1, 2 or 4 by the view, or 0 for an unknown view. It drives the alignment checks
        /// and address math.
        /// </summary>
        private uint m_bytesPerElement;
        /// <summary>
        /// The number of numeric columns. The ASCII column sits at this index.
        /// </summary>
        private uint m_columns;
        /// <summary>
        /// The cell and value-box limits for the current view and format, e.g. -128 to 127 for
        /// signed 8-bit.
        /// </summary>
        private decimal m_maxCellValue;
        private decimal m_minCellValue;
        private readonly CyDWRSettings m_userSettings;

        private readonly CyEepromModel m_model;
        private readonly CyTableView<CyTableViewCellSelector> m_tv;

        /// <summary>
        /// The image length seen at the last rebuild.
        /// </summary>
        private uint m_numBytes;
        #endregion Data

        #region Events

        /// <summary>
        /// Backing delegate for EepromValueChanged, changed only under m_lock.
        /// </summary>
        private EventHandler<CyEepromEventArgs> m_eepromValueChanged;
        private EventHandler m_selectedRowChanged;

        #endregion Events

        #region Designer

        private IContainer components;
        private Label m_lblAddressFrom;
        private Label m_lblAddressTo;
        private CyButton m_setButton;
        private CyNumericUpDown m_numAddressFrom;
        private CyNumericUpDown m_numAddressTo;
        private CyNumericUpDown m_numValue;
        private Label m_lblValue;
        private CyButton m_btnImport;
        private CyButton m_btnExport;
        private System.Windows.Forms.Panel m_pnlDisplay;        
        private CheckBox m_chkIncludeInHexFile;
        private ComboBox m_cboFormat;
        private Label m_lblFormat;
        private Label m_lblView;
        private ComboBox m_cboView;
        /// <summary>
        /// Holds the alignment error text of each address box, and Validate reads it back to decide
        /// whether Set is enabled.
        /// </summary>
        private ErrorProvider m_errProvider;
        
        #endregion Designer
    }
}
