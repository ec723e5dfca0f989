using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;
using NorleNo.JalneMex;
using NorleNo.Common.Debugger;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Common.Debugger.Forms;
using NorleNo.Framework;

//FXCOP: CA1001: Types that own disposable fields should be disposable
//FXCOP: CA1303: Do not pass literals as localized parameters
//FXCOP: CA2001: Avoid calling problematic methods (see FXCop rule for detailed explanation)
namespace NorleNo.Common.Debugger
{
    public class CyRegistersView : CyUserControl
    {
        // Table that holds registers
        private readonly CyTableView<CyTableViewMultiCellSelector> m_table;

        /// <summary>
        /// A pair of this class is used to hold the info for a register.
        /// The first value is the register struct that describes the
        /// physical register in the architecture.
        /// The second value is the value of the register. It is a uint because
        /// we cannot consistently get 64 bit registers using the Backend.
        /// Thus, it is possible for one value to differe by more than 4 bytes
        /// from the real value.
        /// </summary>
        private readonly Dictionary<int, CyTableViewTextCell> m_mappingRegIndexToValueCell;
        private CyBackendWrapper m_backendWrapper;
        private ICyRegisterProvider m_registerProvider;
        private CyPair<CyRegister, uint>[] m_registers;
        private CyStsMsgMgr m_msgMgr;

        private ToolStripMenuItem m_copy;
        private ToolStripMenuItem m_selectAll;
        private ToolStripMenuItem m_details;
        private CyRadixMenu m_radixMenu;

        private int m_numCallbacksRemaining;
        #region CyOldData
        /// This is the value of the old cell.
        private class CyOldData
        {
            public readonly object OldValue;
            public readonly CyCellStyle OldCellStyle;

            public CyOldData(object oldValue, CyCellStyle oldStyle)
            {
                OldValue = oldValue;
                OldCellStyle = oldStyle;
            }
        }
        #endregion CyOldData

        #region CyTag
        private class CyTag
        {
            public readonly int RegIndex;
            public readonly CyCellStyle CellStyle;

            public CyTag(int regIndex, CyCellStyle cellStyle)
            {
                RegIndex = regIndex;
                CellStyle = cellStyle;
            }
        }
        #endregion CyTag

        #region CyCellStyle
        private enum CyCellStyle
        {
            DEFAULT,
            CHANGING,
            CHANGED,
        }
        #endregion CyCellStyle

        #region Constructors
        internal CyRegistersView(CyBackendWrapper backendWrapper,
            ICyRegisterProvider registerProvider, CyStsMsgMgr msgMgr)
        {
            //FXCOP: CA2214: Do not call virtual methods from within a constructor
            InitializeComponent();
            // CreateControl forces the handle to exist before the table and the event handlers are
            // wired up.
            CreateControl();
            m_msgMgr = msgMgr;
            m_backendWrapper = backendWrapper;
            m_registerProvider = registerProvider;
            m_backendWrapper.OnDebugStateChanged += HandleDebugStateChanged;
            m_backendWrapper.OnMemoryChanged += HandleMemoryChanged;
            AddHelp("Debugger/Registers_Window.htm");

            // Create list
            m_table = CreateTable();
            Controls.Add(m_table);

            m_mappingRegIndexToValueCell = new Dictionary<int, CyTableViewTextCell>();

            //Registers the events for colors and fonts
            RegisterWindowSettings.SettingsSaving += RegisterWindowSettings_SettingsSaving;
            RegisterWindowSettings.PropertyChanged += RegisterWindowSettings_PropertyChanged;
            // The view starts in the ENDED state, which disables it until the backend reports a
            // stop.
            HandleDebugStateChanged(null, new ZalroVioStateEventArgs(ZalroVioState.ENDED));
        }
        #endregion Constructors

        #region Initialization

        private void PerformDispose()
        {
            m_backendWrapper.OnDebugStateChanged -= HandleDebugStateChanged;
            m_backendWrapper.OnMemoryChanged -= HandleMemoryChanged;
            //event unhook
            RegisterWindowSettings.SettingsSaving -= RegisterWindowSettings_SettingsSaving;
            RegisterWindowSettings.PropertyChanged -= RegisterWindowSettings_PropertyChanged;
            // The handlers are unhooked and the menu items are disposed before the references are
            // cleared, so that no settings or backend event can reach a disposed view.
            m_table.ContextMenuStrip.Opening -= ContextMenuStrip_Opening;
            m_table.CellValidating -= table_CellValidating;
            m_table.MouseDoubleClickedTable -= m_table_MouseDoubleClickedTable;
            #region Remove ContextMenu
            m_table.ContextMenuStrip.Items.Remove(m_copy);
            m_copy.Click -= Copy_Checked;
            m_copy.Dispose();
            m_copy = null;
            m_table.ContextMenuStrip.Items.Remove(m_selectAll);
            m_selectAll.Click -= SelectAll_Checked;
            m_selectAll.Dispose();
            m_selectAll = null;
            m_table.ContextMenuStrip.Items.Remove(m_details);
            m_details.Click -= Details_Checked;
            m_details.Dispose();
            m_details = null;
            m_table.ContextMenuStrip.Items.Remove(m_radixMenu);
            m_radixMenu.Dispose();
            m_radixMenu = null;
            #endregion Remove Context Menu
            m_backendWrapper = null;
            m_registerProvider = null;
            m_registers = null;
            m_msgMgr = null;
        }

        #region Table methods
        private CyTableView<CyTableViewMultiCellSelector> CreateTable()
        {
            var table = new CyTableView<CyTableViewMultiCellSelector>
            {
                Dock = DockStyle.Fill,
                AllowUserToDeleteRows = false,
                RowSizeMode = CyTableViewSizeMode.Fixed,
                DefaultCellStyle = { BorderStyle = ButtonBorderStyle.None },
                ColumnHeadersVisible = false,
                RowHeadersVisible = false,
                HideSelection = true,
                ChangeSelectionOnRightClick = false,
                ContextMenuStrip = CreateMenuStrip(),
                CancelEditOnFailedValidation = true,
            };
            ResetDefaultStyle(table);
            table.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
            table.CellValidating += table_CellValidating;
            table.MouseDoubleClickedTable += m_table_MouseDoubleClickedTable;
            return table;
        }

        /// <summary>
        /// Add all the columns need to display a name and value for each register.
        /// </summary>
        /// <param name="table">Table to modify.</param>
        private static void AddColumnSet(
            CyTableView<CyTableViewMultiCellSelector> table,
            int nameColWidth,
            int valueColWidth)
        {
            // The name column should not be editable or resizable.
            // Remember that the name should not be translated because it must correspond
            // with the name used by the backend.
            CyTableViewColumn nameColumn = new CyTableViewColumn
            {
                SizeMode = CyTableViewSizeMode.Fixed,
                Width = nameColWidth,
                Readonly = true,
                Resizable = false
            };
            table.Columns.Add(nameColumn);

            // The value column should be editable but it should not be resizable.
            CyTableViewColumn valueColumn = new CyTableViewColumn
            {
                SizeMode = CyTableViewSizeMode.Fixed,
                Width = valueColWidth,
                Readonly = false,
                Resizable = false
            };
            table.Columns.Add(valueColumn);
        }
        /// <summary>
        /// Repopulates the table without highlighting any changes in value.
        /// </summary>
        private void RepopulateTable()
        {
            RepopulateTable(new List<int>());
        }

        private void RepopulateTable(int regIndexValueChanged)
        {
            RepopulateTable(new List<int>
            {
                regIndexValueChanged
            });
        }

        /// <summary>
        /// Repopulate the table.
        /// </summary>
        /// <param name="regIndexValuesChanged">Registers with changed values.</param>
        private void RepopulateTable(List<int> regIndexValuesChanged)
        {
            if (m_table != null)
            {
                m_table.SuspendBoundsUpdates();

                // Store old data
                var oldData = new CyDictionary<int, CyOldData>();
                foreach (KeyValuePair<int, CyTableViewTextCell> pair in m_mappingRegIndexToValueCell)
                {
                    int regIndex = pair.Key;
                    CyTableViewTextCell oldCell = pair.Value;
                    CyTag myTag = (CyTag)oldCell.Tag;
                    oldData[regIndex] = new CyOldData(oldCell.Value, myTag.CellStyle);
                }

                // Clearing also empties the index-to-cell map, which the loop below refills.
                ClearTable();
                ResetDefaultStyle(m_table);

                if (m_registers != null)
                {
                    using (Graphics graphics = m_table.CreateGraphics())
                    {
                        #region Calculate column widths
                        // Both widths start at 1 rather than 0, so the division into sets below
                        // never divides by zero, even when there are no registers.
                        int nameColWidth = 1;
                        int valueColWidth = 1;
                        var cells = new List<CyTableViewCell>(m_registers.Length);
                        for (int i = 0; i < m_registers.Length; ++i)
                        {
                            // The trailing "=" is part of the measured text, so the name column
                            // width includes it.
                            var registerNameCell = new CyRegisterNameCell(m_registers[i].First.Name + "=")
                            {
                                ToolTipText = m_registers[i].First.Desc,
                                Tag = new CyTag(i, CyCellStyle.DEFAULT)
                            };
                            cells.Add(registerNameCell);
                            // Impl note: Using -1 to avoid wraping which is not supported at this time for these cells
                            Size size = m_table.GetPrefferedSize(registerNameCell, graphics, -1,
                                                                 CyTableViewRow.DefaultHeight, m_table.DefaultCellStyle);
                            nameColWidth = Math.Max(nameColWidth, size.Width);

                            // Get the value.
                            var valueCell = new CyTableViewTextCell(false) { Tag = new CyTag(i, CyCellStyle.DEFAULT) };
                            m_mappingRegIndexToValueCell[i] = valueCell;

                            CyOldData oldDataPair;
                            if (!oldData.TryGetValue(i, out oldDataPair))
                            {
                                oldDataPair = new CyOldData(null, CyCellStyle.DEFAULT);
                            }
                            UpdateValue(valueCell, i, oldDataPair, regIndexValuesChanged.Contains(i));

                            cells.Add(valueCell);
                            CyTableViewStyle temp = valueCell.CellStyle != null
                                                        ? CyTableViewElement.CombineStyles(valueCell.CellStyle,
                                                                                           m_table.DefaultCellStyle)
                                                        : m_table.DefaultCellStyle;
                            Size valueSize = m_table.GetPrefferedSize(valueCell, graphics, -1,
                                                                      CyTableViewRow.DefaultHeight, temp);
                            valueColWidth = Math.Max(valueColWidth, valueSize.Width);
                        }
                        #endregion Calculate column widths

                        // Fill up the allocated width evenly
                        int totalWidth = nameColWidth + valueColWidth;
                        int avialableWidth = m_table.Width - SystemInformation.VerticalScrollBarWidth;
                        // The number of name/value column pairs is the number that fit side by
                        // side. For example, 400 px available with 60+90 px sets gives 2 sets and
                        // 100 px left over. That remainder is then spread into the value columns,
                        // 50 px each.
                        int numSets = avialableWidth / totalWidth;
                        if (numSets <= 0)
                        {
                            numSets = 1;
                        }
                        int extraWidth = avialableWidth - totalWidth*numSets;
                        if (extraWidth > 0)
                        {
                            valueColWidth += extraWidth/numSets;
                        }

                        // Create as many sets of columns as we need
                        for (int i = 0; i < numSets; ++i)
                        {
                            AddColumnSet(m_table, nameColWidth, valueColWidth);
                        }

                        #region Create rows of cells
                        // Cells are laid out row by row in register order, as name and value
                        // pairs. The last row is padded with empty read-only cells.
                        while (cells.Count > 0)
                        {
                        	CyTableViewCell[] rowCells = new CyTableViewCell[m_table.Columns.Count];
                            for (int i = 0; i < rowCells.Length; ++i)
                            {
                                if (cells.Count == 0)
                                {
                                    var emptyCell = new CyTableViewTextCell(false) { Readonly = true };
                                    rowCells[i] = emptyCell;
                                }
                                else
                                {
                                    rowCells[i] = cells[0];
                                    cells.RemoveAt(0);
                                }
                                
                            }
                            m_table.Rows.Add(new CyTableViewRow(rowCells));
                        }
                        #endregion Create rows of cells
                    }
                }
                m_table.ResumeBoundsUpdates();
            }
        }

        private void ClearTable()
        {
            m_table.Selection.UnselectAll();
            m_table.CurrentCell = null;
            m_table.Rows.Clear();
            m_mappingRegIndexToValueCell.Clear();
            while (m_table.Columns.Count > 0)
            {
                m_table.Columns.RemoveAt(0);
            }
        }

        private void m_table_MouseDoubleClickedTable(object sender, CyTableViewMouseEventArgs e)
        {
            if (e.Info.Cell != null && e.Info.Column != null && e.Info.Row != null)
            {
                HandleCellDoubleClick(e);
            }
        }

        private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_table.CurrentCell == null)
            {
                return;
            }
            int regIndex = GetRegisterIndex(m_table.CurrentCell);

            // Details is enabled only for a register cell whose register has fields. Name cells
            // carry the same index, so they qualify too.
            if (0 <= regIndex && regIndex < m_registers.Length)
            {
                CyRegister reg = m_registers[regIndex].First;
                //enable the detail menu option if the register has details
                m_details.Enabled = (reg.Fields != null && reg.FieldCount > 0);
            }
            else
            {
                m_details.Enabled = false;
            }
        }

        private int GetRegisterIndex(CyTableViewCell cell)
        {
            if (cell == null)
            {
                return -1;
            }
            CyTag tag = cell.Tag as CyTag;
            if (tag == null)
            {
                return -1;
            }
            return tag.RegIndex;
        }
        #endregion Table methods

        #endregion Initialization

        #region Properties

        private CyRegistersWindowSettings RegisterWindowSettings
        {
            get { return CyApp.AquireSettings<CyRegistersWindowSettings>(); }
        }

        #endregion Properties

        #region Utility methods

        //This function changes help to point to a different file
        internal void ChangeHelp(string topic)
        {
            if (HelpProvider != null)
            {
                HelpProvider.ChangeHelpTopic(topic);
            }
        }

        /// <summary>
        /// Creates the context menu which contain options for each register.
        /// </summary>
        /// <returns>ContextMenuStrip</returns>
        private ContextMenuStrip CreateMenuStrip()
        {
            // Context menu
            var contextMenu = new ContextMenuStrip();
            // The image list is disposed after the items are built, so each item keeps its own
            // image taken from the list.
            using (var contextMenuImageList = new ImageList())
            {
                contextMenuImageList.Images.AddStrip(GarneZaImage.Copy.ImageList);
                contextMenu.Opening += MenuOpening;
                m_copy = new ToolStripMenuItem(zalrovioviewmsg.generic_menu_copy,    contextMenuImageList.Images[GarneZaImage.Copy.Index], Copy_Checked);
                m_selectAll = new ToolStripMenuItem(zalrovioviewmsg.generic_menu_select_all, null, SelectAll_Checked);
                m_details = new ToolStripMenuItem(zalrovioviewmsg.generic_menu_details, null, Details_Checked);
            }
            m_radixMenu = new CyRadixMenu(RegisterWindowSettings);
            contextMenu.Items.Add(m_copy);
            contextMenu.Items.Add(m_selectAll);
            contextMenu.Items.Add("-");
            contextMenu.Items.Add(m_details);
            contextMenu.Items.Add("-");
            contextMenu.Items.Add(m_radixMenu);
            return contextMenu;
        }

        private void ResetDefaultStyle(CyTableView<CyTableViewMultiCellSelector> table)
        {
            table.ForeColor = RegisterWindowSettings.PlainText.Foreground;
            table.BackColor = RegisterWindowSettings.PlainText.Background;
            table.Font = RegisterWindowSettings.PlainText.FontType;
            table.DefaultCellStyle.ForeColor = RegisterWindowSettings.PlainText.Foreground;
            table.DefaultCellStyle.BackColor = RegisterWindowSettings.PlainText.Background;
            table.DefaultCellStyle.Font = RegisterWindowSettings.PlainText.FontType;
        }

        private void SetCellStyle(CyTableViewCell cell, CyCellStyle style)
        {
            // Tags are immutable, so a new tag is made to record the style. RepopulateTable reads
            // this tag to carry the style over.
            CyTag tag = (CyTag)cell.Tag;
            cell.Tag = new CyTag(tag.RegIndex, style);
            switch (style)
            {
                case CyCellStyle.DEFAULT:
                    cell.CellStyle = null;
                    break;
                case CyCellStyle.CHANGING:
                    cell.CellStyle = new CyTableViewStyle
                    {
                        ForeColor = RegisterWindowSettings.ChangingText.Foreground,
                        BackColor = RegisterWindowSettings.ChangingText.Background,
                        Font = RegisterWindowSettings.ChangingText.FontType
                    };
                    break;
                case CyCellStyle.CHANGED:
                    cell.CellStyle = new CyTableViewStyle
                    {
                        ForeColor = RegisterWindowSettings.ChangedText.Foreground,
                        BackColor = RegisterWindowSettings.ChangedText.Background,
                        Font = RegisterWindowSettings.ChangedText.FontType
                    };
                    break;
                default:
                    cell.CellStyle = null;
                    break;
            }
        }

        private void UpdateValue(CyTableViewCell valueCell, int regIndex, CyOldData oldData, bool updateStyle)
        {
            // The value.
            string regValue = GetRegisterValue(regIndex);
            valueCell.Value = regValue;

            //Need to change style
            if(updateStyle)
            {
                // A register with no earlier value, such as after the first population, is never
                // marked CHANGED.
                if (oldData.OldValue == null || oldData.OldValue.ToString() == regValue)
                {
                    SetCellStyle(valueCell, CyCellStyle.DEFAULT);
                }
                else
                {
                    SetCellStyle(valueCell, CyCellStyle.CHANGED);
                }
            }
            else
            {
                // When no change is being reported, the cell keeps whatever style it had before
                // the rebuild, including CHANGING during a pending write.
                SetCellStyle(valueCell, oldData.OldCellStyle);
            }
        }

        /// <summary>
        /// Gets the register value in the default format and does all the
        /// formatting. The caller just has to unformat the value so that
        /// the backend can process it.
        /// </summary>
        /// <param name="regIndex"></param>
        /// <returns></returns>
        private string GetRegisterValue(int regIndex)
        {
            // The value
            string regValue = CyRadixConverter.SetRadix(m_registers[regIndex].Second, RegisterWindowSettings.DefaultRadix,
                m_registers[regIndex].First.BitWidth, CyVariableType.BaseType.UNSIGNED_INTEGER);
            return regValue;
        }

        #endregion Utility methods

        #region Eventhandlers

        /// <summary>
        /// This callback is invoked with the status of setting a register. If it is not OK,
        /// it must be because the register is readonly. since we cannot detect this
        /// error on the client, report to the user as necessary.
        /// Since setting a register also changes a local variable which we don't see,
        /// RepopulateTable.
        /// </summary>
        /// <param name="st"></param>
        private void SetRegisterCallback(CyCompletedCommandStatus<int> st)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new CyCommandComplete<int>(SetRegisterCallback),
                    new object[] { st });
            }
            else 
            {
                // The table is rebuilt before the error is reported, so a failed write still
                // clears the CHANGING highlight and shows the backend's value again.
                int regIndex = st.Tag;
                RepopulateTable(regIndex);
                if (st.IsNotOK)
                {
                    CyRegister reg = m_registers[regIndex].First;
                    dbg.WriteFailed(CyApp.CurrentMsgMgr, "0x" + reg.Address.ToString("x"), reg.Size.ToString(), st.Error.Message);
                }
            }
        }

        /// <summary>
        /// Tries to set a register. The register view cell is updated after the change is made
        /// by the SetRegisterCallback function.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void table_CellValidating(object sender, CyTableViewCellValidatingEventArgs e)
        {
            // Need to set this to true; it'll be changed to false by the 
            // callback for a successful set.
            e.Cancel = true;
            CyTableViewCell valCell = e.Info.Cell;
            int regIndex = GetRegisterIndex(valCell);
            if (regIndex < 0)
            {
                // Not a register value cell.
                return;
            }
            if (e.FormattedValue == null || m_registers == null)
            {
                return;
            }

            CyRegister reg = m_registers[regIndex].First;

            // First convert the value back to a number instead of a string
            string formattedValue = e.FormattedValue.ToString();
            ulong cellValue;
            if (!CyRadixConverter.TryParseUnsignedInt(formattedValue, out cellValue))
            {
                // Parse failed for some reason.  
                // It will be the responsibility of the backend to do a proper conversion.
                dbg.WriteFailed(CyApp.CurrentMsgMgr, "0x" + reg.Address.ToString("x"), reg.Size.ToString(),
                    String.Format("{0} is not valid", formattedValue));
                return;
            }

            // Check the fields to ensure that we are not trying to change a read-only field.
            if (reg.Fields != null && reg.Fields.GetEnumerator().MoveNext())
            {
                uint readOnlyFieldMask = 0;
                foreach (CyRegField field in reg.Fields)
                {
                    switch (field.Access)
                    {
                        case CyRegisterAccess.rw:
                        case CyRegisterAccess.w:
                            break;

                        default:
                            readOnlyFieldMask |= field.Mask;
                            break;
                    }
                }
                // Read-only registers won't have any fields set.
                uint modifiableFieldMask = ~readOnlyFieldMask;
                // Fields are special.  Here, the backend doesn't check read/write status -- so do it here.
                if (((uint)cellValue & readOnlyFieldMask) != (m_registers[regIndex].Second & readOnlyFieldMask))
                {
                    CyStsMsgMgr mgr = CyApp.GetCurrentApp().MessageManager;
                    dbg.WriteFailed(mgr, "0x" + reg.Address.ToString("x"), reg.Size.ToString(), "Cannot modify read-only field");
                    // Fields are special.  Here, the backend doesn't check read/write status -- so do it here.
                    e.Cancel = true;
                    return;
                }
            }

            // Now check for overflow problems.  Let the backend do all other checking.
            if (reg.BitWidth < 64 && cellValue >= (ulong)(1L << (int)reg.BitWidth))
            {
                dbg.OverFlowDetected(m_msgMgr, formattedValue);
                e.Cancel = true;
            }
            else
            {
                // OK, we know that we're making a change.  So start with the calculations.
                if (valCell.Value.ToString() != formattedValue)
                {
                    // Modifying, so set the style now.
                    SetCellStyle(valCell, CyCellStyle.CHANGING);
                    var registerValue = ZalroVioUtil.GetBytes(cellValue);
                    // GetBytes yields the 64-bit value as bytes, and the array is cut or padded to
                    // the register's byte size before writing. For example, Size 2 keeps only the
                    // first two bytes.
                    Array.Resize(ref registerValue, (int)reg.Size);
                    // regIndex travels as the command tag, because the callback has no other way
                    // to know which register it belongs to.
                    m_registerProvider.SetRegister(reg, registerValue, SetRegisterCallback, regIndex); // The cell is updated in the callback
                }
            }
        }

        private void HandleCellDoubleClick(CyTableViewMouseEventArgs e)
        {
            // Since we are double-clicking, need to get the correct register.
            // All we have is the cell, so acces that instead of the current cell.
            int regIndex = GetRegisterIndex(e.Info.Cell);
            if (regIndex >= 0)
            {
                ViewDetails(regIndex);
                m_table.CancelEdit();
            }
        }
        #endregion Eventhandlers

        #region Callbacks
        /// <summary>
        /// Enables the view only while the device is stopped and will not run.
        /// When enabled, loads the registers if needed and clears the highlighting
        /// of the value cells. When the debug session ends, the registers are dropped.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args">The new debug state.</param>
        private void HandleDebugStateChanged(object sender, ZalroVioStateEventArgs args)
        {
            if (m_backendWrapper != null)
            {
                if (m_backendWrapper.ThreadManager.InvokeRequired)
                {
                    m_backendWrapper.ThreadManager.AsyncInvoke(
                        new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged),
                        new object[] { sender, args });
                }
                else
                {
                    // The view is usable only while the target is stopped and not about to run.
                    // Disabling it also blocks edits while register values may be stale.
                    Enabled = (m_backendWrapper.RunStatus == CyAutoDbgRunState.STOPPED) && !m_backendWrapper.WillRun;
                    if (Enabled)
                    {
                        // Registers are fetched from the provider only on the first stop after a
                        // session starts. Their values start at 0 until a memory-changed round
                        // fills them in.
                        if (m_registers == null)
                        {
                            CyRegister[] registers = m_registerProvider.Registers;

                            // Convert to a pair of registers and values
                            m_registers = new CyPair<CyRegister, uint>[registers.Length];
                            for (int i = 0; i < m_registers.Length; ++i)
                            {
                                m_registers[i] = new CyPair<CyRegister, uint>(registers[i], 0);
                            }
                            // Repopulate table
                            RepopulateTable();
                        }
                        //Delete the highlighting on existing cells
                        foreach (CyTableViewCell cell in m_mappingRegIndexToValueCell.Values)
                        {
                            SetCellStyle(cell, CyCellStyle.DEFAULT);
                        }
                    }
                    else if (args.State == ZalroVioState.ENDED)
                    {
                        // The registers are dropped only when the session ends. A plain run keeps
                        // them, so the next stop reuses the same list.
                        m_registers = null;
                    }
                }
            }
        }

        /// <summary>
        /// This eventhandler handles the callback when the memory has changed
        /// due to stepping or stopping.
        /// </summary>
        private void HandleMemoryChanged(object sender, CyChangedMemoryEventArgs e)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new EventHandler<CyChangedMemoryEventArgs>(HandleMemoryChanged),
                    new object[] { sender, e });
            }
            else 
            {
                // The counter is reset to the number of requests about to be issued. Each reply
                // decrements it, and the table is rebuilt once, after the last one.
                m_numCallbacksRemaining = m_registers.Length;
                for (int i = 0; i < m_registers.Length; ++i)
                {
                    // Careful, this overload is crucial since knowledge of which
                    // register corresponds to the data is lost in the async process.
                    m_registerProvider.GetRegisterData(m_registers[i].First, HandleGetRegisterData, i);
                }
            }
        }

        private void HandleGetRegisterData(CyCompletedCommandStatus<byte[], int> st)
        {
            // not in the correct thread
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new CyCommandComplete<byte[], int>(HandleGetRegisterData),
                    new object[] { st });
            }
            else
            {
                //Various cases which may arise whereby it is not necessary to execute
                //the rest of the logic
                if (m_backendWrapper.RunStatus != CyAutoDbgRunState.STOPPED || m_backendWrapper.WillRun)
                {
                    return;
                }

                // Find out which entry in the table needs to be modified based on the tag in the callback.
                // It is indeed the register index, now stored in the tag property.
                int regIndex = st.Tag;
                // Convert the value to an unsigned integer.
                if (st.Data != null)
                {
                    m_registers[regIndex].Second = ZalroVioUtil.CreateNumber(st.Data);
                }

                // Check for the number of outstanding asynchronous calls completed.
                // This flag must be managed carefully -- it will be decremented by
                // all asynchronous calls, but only incremented by those that have
                // actually been initialized.
                m_numCallbacksRemaining--;
                if (m_numCallbacksRemaining <= 0)
                {
                    var regIndicesChanged = new List<int>();
                    for (int i = 0; i < m_registers.Length; ++i)
                    {
                        regIndicesChanged.Add(i);
                    }
                    // Repopulate table
                    RepopulateTable(regIndicesChanged);
                }
            }
        }

        private void RegisterWindowSettings_SettingsSaving(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<System.ComponentModel.CancelEventArgs>(RegisterWindowSettings_SettingsSaving),
                   new object[] { sender, e });
            }
            else
            {
                RepopulateTable();
            }
        }

        private void RegisterWindowSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<System.ComponentModel.PropertyChangedEventArgs>(RegisterWindowSettings_PropertyChanged),
                   new object[] { sender, e });
            }
            else
            {
                RepopulateTable();
            }
        }

        /// <summary>
        /// Copies a the current selected cells in the table into the clip board.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Copy_Checked(object sender, System.EventArgs args)
        {
            StringBuilder accum = new StringBuilder();
            
            foreach (CyTableViewRow row in m_table.GetAllRows())
            {
                bool hasAdded = false;
                foreach (CyTableViewCell cell in row.Cells)
                {
                    if (cell.Selected && cell.Value != null)
                    {
                        accum.Append(cell.Value.ToString()).Append(",");
                        hasAdded = true;
                    }
                }
                if (hasAdded)
                {
                    accum.Append(System.Environment.NewLine);
                }
            }
            // An empty selection copies a single space, so the clipboard text is never empty.
            if (accum.ToString() == string.Empty)
            {
                accum.Append(" ");
            }
            CyInterfaceMgr.ClipboardSetText(accum.ToString());
        }

        /// <summary>
        /// Select all the cells in the table (simulated multi-pin selector).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void SelectAll_Checked(object sender, System.EventArgs args)
        {
            // Any open edit is ended first, so that its editor does not hold the selection.
            m_table.EndEdit();
            m_table.Selection.SelectAll();
        }

        /// <summary>
        /// Brings up the dialog which displays the individual fields which compose
        /// the specified register.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Details_Checked(object sender, System.EventArgs args)
        {
            if (m_table.CurrentCell == null)
            {
                return;
            }

            int regIndex = GetRegisterIndex(m_table.CurrentCell);
            if (regIndex >= 0)
            {
                ViewDetails(regIndex);
            }
        }

        private void ViewDetails(int register)
        {
            string registerValue = GetRegisterValue(register);

            CyRegister reg = m_registers[register].First;
            // Deal with the case where this does not have details available.
            if (reg.Fields != null && reg.FieldCount > 0)
            {
                // It's formatted as a string, so convert
                ulong colValue;
                // The displayed text is parsed back to get the raw value in the current radix. The
                // result is then sized to the register's byte width for the dialog.
                CyRadixConverter.TryParseUnsignedInt(registerValue, out colValue);
                var registerValues = ZalroVioUtil.GetBytes(colValue);
                Array.Resize(ref registerValues, (int)reg.Size);

                // The dialog writes through the provider directly, so this view only refreshes on
                // a later memory-changed or state event.
                using (var form = new CyRegisterDialog(reg, registerValues, m_registerProvider.SetRegister<byte[]>))
                {
                    form.ShowDialog();
                }
            }
            else
            {
                m_msgMgr.WriteLine(String.Format(zalrovioviewmsg.register_nodetails,reg.Name));
            }
        }

        private void MenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_table.CurrentCell == null)
            {
                return;
            }
            int regIndex = GetRegisterIndex(m_table.CurrentCell);
            // This handler also sets Details. Its result is overwritten by
            // ContextMenuStrip_Opening, which applies the stricter has-fields test.
            m_details.Enabled = (regIndex >= 0 && regIndex < m_registers.Length);
        }

        /// <summary>
        /// On a resize, recreates the table with the proper number of rows
        /// and columns.
        /// </summary>
        /// <param name="eventArgs"></param>
        protected override void OnResize(System.EventArgs eventArgs)
        {
            base.OnResize(eventArgs);

            // Every resize rebuilds the table, because the number of column sets depends on the
            // width.
            RepopulateTable();
        }

        #endregion Callbacks
        
        #region Disposable Members
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        private System.ComponentModel.IContainer components;
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // CyRegistersView
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoScroll = true;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            Name = "CyRegistersView";
            Size = new System.Drawing.Size(300, 150);
            ResumeLayout(false);
        }
    }
}
