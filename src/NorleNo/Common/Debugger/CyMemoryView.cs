/*
 * Shows a debug target's memory in a virtual-mode grid with an address column, one column per data
 * element and an optional ASCII column, and lets the user edit elements and set watchpoints on
 * them. The grid stores no values: each paint asks CellValueNeeded, which reads the cached memory
 * provider and, when a stopped target's data isn't cached, starts an asynchronous read whose
 * completion invalidates the cells so they are asked for again. The grid has at most MAX_GRID_ROWS
 * rows, so m_addressOffset marks the address of row 0, every address/cell conversion adds it, and
 * the separate scroll bar maps its value onto the whole address space. The nested context menu
 * sends layout changes back through RefreshDisplayData, which rebuilds rows and columns and
 * scrolls back to the same address. Backend, cache and settings callbacks are first moved onto the
 * UI thread through ThreadManager, and only then touch controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using NorleNo.JalneMex;
using NorleNo.Framework.FontColor;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Common.Debugger.Cache;
using NorleNo.Framework;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Debugger
{
    public partial class CyMemoryView : CyUserControl
    {
        /// <summary>Automation wrapper over this memory window.</summary>
        public NorleNo.JalneMex.ICyAutoDbgMemoryMgr CreateAutomationProxy()
        {
            // A new wrapper is built on every call, bound to this control and to the main
            // framework.
            return new CyAutoDbgMemoryMgr(NorleNo.Framework.WellaTo.MainFramework, this);
        }

        /// <summary>
        /// FormatAddress prints DEFAULT_ADDR_BITS / HEX_BITS = 8 hex digits as a minimum width, so
        /// wider addresses still print in full with more digits.
        /// </summary>
        private const int DEFAULT_ADDR_BITS = 32;
        /// <summary>
        /// Text colour of the grid while the target is not stopped; UpdateDisplay sets it and
        /// RefreshChangedCells puts the plain colour back.
        /// </summary>
        private static readonly Color READONLY_COLOR = Color.Gray;
        /// <summary>
        /// Starting data-column count; it is also passed to the context menu so the menu's check
        /// mark matches the grid.
        /// </summary>
        private const int DEFAULT_COLUMN_SIZE = 8;
        private const int HEX_BITS = 4;
        /// <summary>
        /// Column layout: the address is column 0, data columns run from DATA_COLUMN_START to
        /// m_colCount, and the ASCII column, when shown, is the last one.
        /// </summary>
        private const int ADDRESS_COLUMN = 0;
        /// <summary>
        /// Returned by AsciiColumn when the ASCII column is hidden.
        /// </summary>
        private const int INVALID_COLUMN = -1;
        private const int DATA_COLUMN_START = 1;
        /// <summary>
        /// Upper bound on grid rows; larger address spaces are reached by moving m_addressOffset
        /// instead of adding rows.
        /// </summary>
        private const int MAX_GRID_ROWS = 100000;
        /// <summary>
        /// Grid rows per scroll bar step before UpdateScrollBar scales it up for very large spaces.
        /// </summary>
        private const int DEFAULT_SCROLL_AMOUNT = 1;
        /// <summary>
        /// Pixel widths filled in by FindWidestFontChar: the widest printable character and the
        /// widest hex digit, for the plain font and for the address font. SetColumnWidths
        /// multiplies them by character counts.
        /// </summary>
        private float m_normalFontCharWidth;
        private float m_normalFontHexWidth;
        private float m_addressFontCharWidth;
        private float m_addressFontHexWidth;
        /// <summary>
        /// Turns cached bytes into cell text and typed text into bytes, following the current
        /// display type, style and target endianness.
        /// </summary>
        private CyDataFormatter m_formatter;
        private CyBackendWrapper m_backendWrapper;
        /// <summary>
        /// May be the same object as m_backendWrapper when the one-argument constructor is used.
        /// </summary>
        private NorleNo.Common.Debugger.Cache.ICyCachedMemoryProvider m_memoryProvider;
        /// <summary>
        /// Number of data columns, i.e. elements per row.
        /// </summary>
        private int m_colCount;
        private bool m_showAscii;
        private CyAddressSpace m_addrSpace;
        /// <summary>
        /// Target address of grid row 0; SetDesiredAddress recomputes it so the wanted address
        /// falls inside the capped grid.
        /// </summary>
        private ulong m_addressOffset;
        /// <summary>
        /// Rows of the address space per scroll bar unit; UpdateScrollBar raises it so the scroll
        /// bar maximum fits in an int.
        /// </summary>
        private int m_scrollAmount;
        /// <summary>
        /// Text of every visible data cell taken at the last stop, keyed by address space text
        /// followed by the decimal address; CellValueNeeded compares against it to colour values
        /// that have changed.
        /// </summary>
        private CyDictionary<string, string> m_oldDataStore;
        /// <summary>
        /// Both of these are mirrored into m_formatter whenever RefreshDisplayData changes them.
        /// </summary>
        private CyAutoDbgMemoryDataView m_displayType;
        private CyAutoDbgMemoryDataStyle m_displayStyle;
        private ToolStripMenuItem m_bptMenu;
        private ToolStripMenuItem m_bptAccess;
        private ToolStripMenuItem m_bptRead;
        private ToolStripMenuItem m_bptWrite;
        /// <summary>
        /// Enabled only while the grid has selected cells.
        /// </summary>
        private ToolStripMenuItem m_copy_item;

        /// <summary>
        /// Uses the backend wrapper itself as the cached memory provider.
        /// </summary>
        internal CyMemoryView(CyBackendWrapper backendWrapper) : this(backendWrapper, backendWrapper)
        {
        }

        internal CyMemoryView(CyBackendWrapper backendWrapper, ICyCachedMemoryProvider memoryProvider)
        {
            GarneZaPlugin.GetAppPlugin();
            // The formatter starts with the backend's current endianness; HandleDebugStateChanged
            // updates it when the session becomes Prepared.
            m_formatter = new CyDataFormatter(backendWrapper.Endian);
            m_backendWrapper = backendWrapper;
            m_memoryProvider = memoryProvider;
            m_addressOffset = 0;
            m_oldDataStore = new CyDictionary<string, string>();

            // InitializeComponent builds the controls and CreateControl creates their handles
            // before the grid and address-space list are set up below.
            InitializeComponent();
            CreateControl();
            InitializeGrid();
            InitializeSpaces();

            // These defaults match the starting values handed to CyMemoryViewMenu in
            // InitializeGrid, so the view and its menu agree before any menu choice.
            m_scrollAmount = DEFAULT_SCROLL_AMOUNT;
            m_showAscii = true;
            m_colCount = DEFAULT_COLUMN_SIZE;

            // Shows address zero until an address space is chosen.
            m_address.Text = FormatAddress(0);

            // setup help
            AddHelp("Debugger/Memory_Window.htm");

            // seup strings as they would be externalized
            ExternalizeStrings();

            // With no user-visible address space the control keeps no columns and subscribes to no
            // events at all.
            if (m_space.Items.Count > 0)
            {
                // Called directly to measure fonts; the grid has no columns yet, so
                // HandleSettingsSaving skips its RefreshDisplay here.
                HandleSettingsSaving(null, null);

                // NOTE: This must be after InitalizeGrid()
                m_space.SelectedItem = m_addrSpace = m_backendWrapper.DeviceHardware.DefaultAddressSpace;
                // The combo box selection above is made before SelectedIndexChanged is wired, so
                // it does not run AddressSpaceDropDown_SelectedIndexChanged; the view is set up by
                // hand here instead.
                ulong addrInit = m_addrSpace.InitialOffset;
                m_address.Text = FormatAddress(addrInit);

                m_addressOffset = addrInit;
                // RefreshDisplay builds rows and columns and scrolls; UpdateDisplay then enables
                // or greys the control for the current run state.
                RefreshDisplay(addrInit);
                UpdateDisplay();

                MemoryWindowSettings.SettingsSaving += HandleSettingsSaving;

                // Drops are accepted on the whole control; the dropped text goes into the address
                // box and is parsed as if typed.
                AllowDrop = true;
                DragDrop += m_address_DragDrop;
                DragEnter += m_address_DragEnter;
                m_address.KeyPress += Address_KeyPress;

                // Both events may be raised off the UI thread; their handlers marshal themselves
                // before touching controls.
                m_backendWrapper.OnDebugStateChanged += HandleDebugStateChanged;
                m_memoryProvider.OnCacheChanged += HandleCacheChanged;

                // In virtual mode CellValueNeeded supplies every cell's text and CellValuePushed
                // receives committed edits.
                m_grid.CellValueNeeded += MemoryGrid_CellValueNeeded;
                m_grid.CellValuePushed += MemoryGrid_CellValuePushed;
                m_grid.CellBeginEdit += MemoryGrid_CellBeginEdit;
                m_grid.EditingControlShowing += MemoryGrid_EditingControlShowing;
                m_grid.SelectionChanged += MemoryGrid_SelectionChanged;
                m_grid.CellMouseDown += m_grid_CellMouseDown;

                //Setup Event Handlers
                m_space.SelectedIndexChanged += AddressSpaceDropDown_SelectedIndexChanged;
            }
        }

        /// <summary>
        /// The ASCII column, when present, is always the last column.
        /// </summary>
        private int AsciiColumn
        {
            get
            {
                if (!m_showAscii)
                {
                    return INVALID_COLUMN;
                }

                return m_grid.ColumnCount - 1;
            }
        }

        /// <summary>
        /// Widest text one element can need in the current type and style, used for data column
        /// widths and the editor's MaxLength. For example a signed one-byte value can be "-128" (4
        /// characters) and an unsigned four-byte value "4294967295" (10). Float views ignore the
        /// style, and any unmatched combination falls back to 1.
        /// </summary>
        private int CharsPerElement
        {
            get
            {
                switch (m_displayType)
                {
                    case CyAutoDbgMemoryDataView.OneByteInteger:
                        {
                            switch (m_displayStyle)
                            {
                                case CyAutoDbgMemoryDataStyle.Hex: return 2;
                                case CyAutoDbgMemoryDataStyle.Octal: return 3;
                                case CyAutoDbgMemoryDataStyle.SignedDecimal: return 4;
                                case CyAutoDbgMemoryDataStyle.UnsignedDecimal: return 3;
                            }

                            break;
                        }
                    case CyAutoDbgMemoryDataView.TwoByteInteger:
                        {
                            switch (m_displayStyle)
                            {
                                case CyAutoDbgMemoryDataStyle.Hex: return 4;
                                case CyAutoDbgMemoryDataStyle.Octal: return 6;
                                case CyAutoDbgMemoryDataStyle.SignedDecimal: return 6;
                                case CyAutoDbgMemoryDataStyle.UnsignedDecimal: return 5;
                            }

                            break;
                        }
                    case CyAutoDbgMemoryDataView.FourByteInteger:
                        {
                            switch (m_displayStyle)
                            {
                                case CyAutoDbgMemoryDataStyle.Hex: return 8;
                                case CyAutoDbgMemoryDataStyle.Octal: return 11;
                                case CyAutoDbgMemoryDataStyle.SignedDecimal: return 11;
                                case CyAutoDbgMemoryDataStyle.UnsignedDecimal: return 10;
                            }

                            break;
                        }
                    case CyAutoDbgMemoryDataView.EightByteInteger:
                        {
                            switch (m_displayStyle)
                            {
                                case CyAutoDbgMemoryDataStyle.Hex: return 16;
                                case CyAutoDbgMemoryDataStyle.Octal: return 22;
                                case CyAutoDbgMemoryDataStyle.SignedDecimal: return 20;
                                case CyAutoDbgMemoryDataStyle.UnsignedDecimal: return 20;
                            }

                            break;
                        }
                    case CyAutoDbgMemoryDataView.Float32:
                        {
                            return 14;
                        }
                    case CyAutoDbgMemoryDataView.Float64:
                        {
                            return 24;
                        }
                }

                return 1;
            }
        }

        /// <summary>
        /// For example four-byte integers in 8 columns give 32 bytes per row.
        /// </summary>
        private int BytesPerRow
        {
            get
            {
                return BytesPerElement * m_colCount;
            }
        }

        /// <summary>
        /// Size of one data cell in bytes; any display type not listed gives 0.
        /// </summary>
        internal int BytesPerElement
        {
            get
            {
                switch(m_displayType)
                {
                    case CyAutoDbgMemoryDataView.OneByteInteger:
                        {
                            return 1;
                        }
                    case CyAutoDbgMemoryDataView.TwoByteInteger:
                        {
                            return 2;
                        }
                    case CyAutoDbgMemoryDataView.FourByteInteger:
                    case CyAutoDbgMemoryDataView.Float32:
                        {
                            return 4;
                        }
                    case CyAutoDbgMemoryDataView.EightByteInteger:
                    case CyAutoDbgMemoryDataView.Float64:
                        {
                            return 8;
                        }
                    default:
                        {
                            return 0;
                        }
                }
            }
        }

        internal CyDataFormatter DataFormatter
        {
            get
            {
                return m_formatter;
            }
        }

        /// <summary>
        /// All spaces of the provider, including those InitializeSpaces hides because they are not
        /// user-visible.
        /// </summary>
        internal IEnumerable<CyAddressSpace> AddressSpaces
        {
            get
            {
                return m_memoryProvider.AddressSpaces;
            }
        }

        /// <summary>
        /// Fetched from the application on every access rather than held in a field.
        /// </summary>
        private CyMemoryWindowSettings MemoryWindowSettings
        {
            get
            {
                return CyApp.AquireSettings<CyMemoryWindowSettings>();
            }
        }

        /// <summary>
        /// Does nothing when no help provider has been set up.
        /// </summary>
        internal void ChangeHelp(string topic)
        {
            if (HelpProvider != null)
            {
                HelpProvider.ChangeHelpTopic(topic);
            }
        }

        /// <summary>
        /// Replaces the label texts applied from the designer resources with those from the message
        /// table.
        /// </summary>
        private void ExternalizeStrings()
        {
            this.label1.Text = zalrovioviewmsg.memory_address;
            this.m_space_label.Text = zalrovioviewmsg.memory_address_space;
        }

        private void UpdateCellStyle(DataGridViewCellStyle style, CyFontColor fc)
        {
            style.ForeColor = fc.Foreground;
            style.BackColor = fc.Background;
            style.Font = fc.FontType;
        }

        /// <summary>
        /// Maps a target address to a grid cell relative to m_addressOffset. Example: offset
        /// 0x1000, 32 bytes per row, 4-byte elements, address 0x1024: 0x24 = 36 gives row 1, 4
        /// bytes left give column 1 + 1 = 2. An address below the offset wraps in the unsigned
        /// subtraction and the int cast can yield any row, so callers compare the result with the
        /// grid's row and column counts.
        /// </summary>
        private void AddressToCell(ulong taddr, out int col, out int row)
        {
            taddr -= m_addressOffset;
            row = (int)(taddr / ((ulong)BytesPerRow));
            taddr = taddr - (ulong)(row * BytesPerRow);
            col = ((int)(taddr / ((ulong)BytesPerElement))) + 1; // add 1 because of the address field..
        }

        /// <summary>
        /// Inverse of AddressToCell: column 2, row 1 with the values above gives 32 + 4 + 0x1000 =
        /// 0x1024.
        /// </summary>
        private ulong CellToAddress(int col, int row)
        {
            return (ulong)((BytesPerRow * row) + (BytesPerElement * (col - 1))) + m_addressOffset;
        }

        /// <summary>
        /// Puts the grid-wide colours and font back to the plain text settings, undoing
        /// READONLY_COLOR; per-cell styles set in CellValueNeeded still take precedence.
        /// </summary>
        private void RefreshChangedCells()
        {
            CyFontColor defaultFc = MemoryWindowSettings.PlainText;

            m_grid.ForeColor = defaultFc.Foreground;
            m_grid.BackColor = defaultFc.Background;
            m_grid.Font = defaultFc.FontType;
        }

        /// <summary>
        /// Runs after InitializeGrid, so the plain-text background set here replaces the white
        /// background set there.
        /// </summary>
        private void InitializeFonts()
        {
            CyFontColor defaultFc = MemoryWindowSettings.PlainText;
            CyFontColor addrFc = MemoryWindowSettings.AddressText;

            // setup the backcolor on the control, because the designer doesn't quite do
            // it right (it's readonly anyway)
            m_grid.ForeColor = defaultFc.Foreground;
            m_grid.BackgroundColor = defaultFc.Background;
            m_grid.Font = defaultFc.FontType;

            // we assume that the default cell style for this grid
            // (non-exist columns) is what we want to base the other fonts
            // on when we create columns for this control
            m_grid.DefaultCellStyle.ForeColor = defaultFc.Foreground;
            m_grid.DefaultCellStyle.BackColor = defaultFc.Background;
            m_grid.DefaultCellStyle.Font = defaultFc.FontType;

            // These widths must be measured before CreateColumns runs, since SetColumnWidths reads
            // them; HandleSettingsSaving keeps that order.
            FindWidestFontChar(defaultFc.FontType, out m_normalFontCharWidth, out m_normalFontHexWidth);
            FindWidestFontChar(addrFc.FontType, out m_addressFontCharWidth, out m_addressFontHexWidth);
        }

        /// <summary>
        /// Measures each character from space up to '}' both doubled and single; the difference is
        /// the width one more character adds, without the fixed padding included in every
        /// measurement. If "ww" measures 20 and "w" 12, w adds 8. Only digits and lowercase a to f
        /// count toward the hex width.
        /// </summary>
        private void FindWidestFontChar(Font f, out float allwidth, out float hexwidth)
        {
            float width;

            allwidth = 0;
            hexwidth = 0;

            using (Graphics g = m_grid.CreateGraphics())
            {
                for (char c = ' '; c < '~'; c++)
                {
                    string twochar = new string(c, 2);
                    string onechar = new string(c, 1);

                    float measure2 = DataGridViewCell.MeasureTextWidth(g, twochar, f, int.MaxValue,
                        TextFormatFlags.Default);
                    float measure1 = DataGridViewCell.MeasureTextWidth(g, onechar, f, int.MaxValue,
                        TextFormatFlags.Default);

                    width = measure2 - measure1;

                    if (width > allwidth)
                        allwidth = width;

                    // each char is space+cc ie ' '+'w', where w is a digit, so measure the absolute
                    // difference between the two to get the widest hex char
                    if (Char.IsDigit(c) || (c >= 'a' && c <= 'f'))
                    {
                        if (width > hexwidth)
                            hexwidth = width;
                    }
                }
            }
        }

        /// <summary>
        /// Address column: 32 / 4 = 8 digits plus 2 for "0x" is 10, plus 2 more for margin, so 12
        /// hex-digit widths. Data columns get CharsPerElement + 2 hex widths, e.g. 4 for one-byte
        /// hex. The ASCII column gets one widest character per byte of the row plus 2.
        /// </summary>
        private void SetColumnWidths()
        {
            // the real port width for the processor using this control
            const int ADDR_BITS = 32;
            int addrChars = (ADDR_BITS / HEX_BITS) + 2;

            m_grid.Columns[ADDRESS_COLUMN].Width = (int)(m_addressFontHexWidth * (addrChars + 2));

            // Columns 1 to m_colCount must already exist, which is why CreateColumns calls this
            // last.
            for (int i = DATA_COLUMN_START; i <= m_colCount; i++)
            {
                m_grid.Columns[i].Width = (int)(m_normalFontHexWidth * (CharsPerElement + 2));
            }

            if (m_showAscii)
            {
                m_grid.Columns[AsciiColumn].Width = (int)((BytesPerRow + 2) * m_normalFontCharWidth);
            }
        }

        /// <summary>
        /// Tries the text as a numeric address first; if that parse fails, it is treated as an
        /// expression and resolved asynchronously, with the original text as the tag so
        /// VarAddressReply can restore and report it.
        /// </summary>
        private void UserTypedAddress()
        {
            ulong addr;

            string key = m_address.Text;

            // don't bother with the wrapper is the syntax is correct
            bool get = m_backendWrapper.ParseMemoryAddress(key, out addr);

            if (get)
            {
                // Only addresses inside the current space are shown; others put the address box
                // back and report the input.
                if (addr >= 0 && addr < m_addrSpace.Size)
                {
                    SetDesiredAddress(addr, true);
                }
                else
                {
                    // invalid address
                    // reset it.
                    RestoreAddressField(key);
                }
            }
            else
            {
                // attempt to get the address that way

                CyErr err = m_backendWrapper.GetVariableData(key, VarAddressReply, key);

                // Only a failure to start the query is handled here; a query that fails later is
                // handled in VarAddressReply.
                if (err.IsNotOk)
                {
                    RestoreAddressField(key);
                }
            }
        }

        /// <summary>
        /// Shows the address of the top visible row, or the space's initial offset when that lies
        /// outside the space, then reports the rejected input.
        /// </summary>
        private void RestoreAddressField(string input)
        {
            ulong addr = CellToAddress(DATA_COLUMN_START, m_grid.FirstDisplayedScrollingRowIndex);
            m_address.Text = (addr >= 0 && addr < m_addrSpace.Size) ? FormatAddress(addr) : FormatAddress(m_addrSpace.InitialOffset);

            CyStsMsgMgr msgMgr = CyApp.GetCurrentApp().MessageManager;
            dbg.InvalidAddressSyntax(msgMgr, input);

        }

        /// <summary>
        /// Moves the row window so addr falls inside the capped grid, then scrolls to it. When addr
        /// is beyond 50000 rows, the offset is addr minus 50000 rows, limited so the window's last
        /// row does not pass the end of the space. Example: 8 bytes per row and addr 0x100000
        /// (1048576) in a 16 MiB space give offset 1048576 - 400000 = 648576 and row 50000.
        /// </summary>
        private void SetDesiredAddress(ulong addr, bool updateAddrText)
        {

            int row;
            int col;
            ulong expectedRows = 50000;

            // When the first branch is taken without the limit, the offset is addr minus whole
            // rows, so rows start at addresses with the same remainder modulo BytesPerRow as addr.
            m_addressOffset = (addr > (expectedRows * (ulong)BytesPerRow) ) ? System.Math.Min(addr - (expectedRows * (ulong)BytesPerRow), m_addrSpace.Size - (MAX_GRID_ROWS * (ulong)BytesPerRow)) : 0;

            ulong remainder = addr;

            // Aligns the particular address with the size of the BytesPerElement.
            if (remainder % (ulong)BytesPerElement != 0)
            {
                remainder = (remainder / (ulong)BytesPerElement) * (ulong)BytesPerElement;
            }
            addr = remainder;

            AddressToCell(addr, out col, out row);
            // A cell outside the grid leaves the view where it was.
            if (row < m_grid.Rows.Count && col < m_grid.Columns.Count)
            {

                m_grid.FirstDisplayedScrollingRowIndex = row;

                // Force the scroll bar to be in sync with the displayed rows.
                UpdateScrollPosition();

                // Setting CurrentCell raises SelectionChanged, whose handler writes the address
                // box and refreshes the scroll bar; the address text is then set again to the
                // aligned address. The scroll bar passes false, so scrolling moves neither the
                // current cell nor the text.
                if (updateAddrText)
                {
                    m_grid.CurrentCell = m_grid.Rows[row].Cells[col];
                    m_address.Text = FormatAddress(addr);
                }

                m_grid.Invalidate();
            }
        }

        private void InitializeGrid()
        {
            m_grid.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            m_grid.CellBorderStyle = DataGridViewCellBorderStyle.None;
            m_grid.DefaultCellStyle.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, (float)8.0);
            m_grid.DefaultCellStyle.Padding = new Padding(0);
            m_grid.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            m_grid.VirtualMode = true;
            // The grid as a whole is made editable; the address and ASCII columns are read-only
            // per column and MemoryGrid_CellBeginEdit cancels the remaining unwanted edits.
            m_grid.ReadOnly = false;
            m_grid.RowHeadersVisible = false;
            m_grid.ColumnHeadersVisible = false;
            // The menu calls RefreshDisplayData on every layout choice; its starting values match
            // the constructor's defaults.
            m_grid.ContextMenuStrip = new CyMemoryViewMenu(RefreshDisplayData, DEFAULT_COLUMN_SIZE, true, CyAutoDbgMemoryDataView.OneByteInteger, CyAutoDbgMemoryDataStyle.Hex);
            m_copy_item = new ToolStripMenuItem(zalrovioviewmsg.generic_menu_copy, null, new EventHandler(Copy));
            m_copy_item.Enabled = false;
            m_grid.ContextMenuStrip.Items.Add(m_copy_item);
            m_grid.ContextMenuStrip.Items.Add("-");
            // The watchpoint submenu is enabled or disabled on each opening according to the
            // current selection.
            m_grid.ContextMenuStrip.Opening += ContextMenuStrip_Opening;

            // Setup breakpoint menus
            ImageList il = new ImageList();
            // add an image
            il.Images.AddStrip((Image)(GarneZaImage.BreakpointWatch.ImageList));
            Image img = il.Images[GarneZaImage.BreakpointWatchMem.Index];

            // Add watches
            m_bptMenu = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_wpt_add, img);
            // Create menu items

            img = il.Images[GarneZaImage.BreakpointWatchMemRead.Index];
            m_bptRead = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_wpt_read, img, new EventHandler(AddWptRead));

            img = il.Images[GarneZaImage.BreakpointWatchMemWrite.Index];
            m_bptWrite = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_wpt_write, img, new EventHandler(AddWptWrite));

            img = il.Images[GarneZaImage.BreakpointWatchMemAccess.Index];
            m_bptAccess = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_wpt_access, img, new EventHandler(AddWptAccess));

            // Add the sub-menus
            m_bptMenu.DropDownItems.Add(m_bptRead);
            m_bptMenu.DropDownItems.Add(m_bptWrite);
            m_bptMenu.DropDownItems.Add(m_bptAccess);

            m_grid.ContextMenuStrip.Items.Add(m_bptMenu);

            // Leaves the grid with no columns, so HandleSettingsSaving's column check skips the
            // rebuild until RefreshDisplay has run.
            m_grid.Columns.Clear();
            m_grid.BackgroundColor = Color.White;
            m_grid.AllowUserToAddRows = false;
            m_grid.AllowUserToDeleteRows = false;
            m_grid.AllowUserToOrderColumns = false;
            m_grid.AllowUserToResizeColumns = false;
            m_grid.AllowUserToResizeRows = false;

            
        }

        /// <summary>
        /// A right click on an unselected cell makes it current so the context menu acts on it; a
        /// right click inside an existing selection keeps that selection for copying or
        /// watchpoints.
        /// </summary>
        private void m_grid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
                {
                    if (!m_grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected)
                    {
                        m_grid.CurrentCell = m_grid[e.ColumnIndex, e.RowIndex];
                    }
                }
            }
        }

        /// <summary>
        /// Compares the user-visible spaces with the combo box items in order, and rebuilds the
        /// list only when a visible space differs from the item at its position or has no item
        /// there.
        /// </summary>
        private void InitializeSpaces()
        {
            bool update = false;
            int spaceIndex = 0;

            foreach (CyAddressSpace space in m_memoryProvider.AddressSpaces)
            {
                if (!space.UserVisible)
                {
                    continue;
                }

                if (m_space.Items.Count > spaceIndex)
                {
                    // If the items are different update
                    if (space == m_space.Items[spaceIndex++])
                    {
                        continue;
                    }
                }

                update = true;
            }

            // Clearing the items also clears the selection, so the backend's default space is
            // selected again; once the constructor has wired SelectedIndexChanged, that selection
            // resets the view to the space's initial offset.
            if (update)
            {
                // clear the Addresses
                m_space.Items.Clear();

                foreach (CyAddressSpace space in m_memoryProvider.AddressSpaces)
                {
                    if (!space.UserVisible)
                    {
                        continue;
                    }

                    m_space.Items.Add(space);
                }

                // select the first one
                if (m_space.SelectedItem == null && m_space.Items.Count > 0)
                {
                    m_space.SelectedItem = m_backendWrapper.DeviceHardware.DefaultAddressSpace;
                }
            }

            // The selector and its label are hidden when no space is visible.
            m_space.Visible = m_space.Items.Count > 0;
            m_space_label.Visible = m_space.Visible;
        }

        /// <summary>
        /// Called by the context menu with its full state, and compares each value with the view's
        /// own. A change of type, column count or style rebuilds the grid and scrolls back to the
        /// address of the top displayed row, parsed back from its address cell; with no displayed
        /// cell the address stays 0.
        /// </summary>
        private void RefreshDisplayData(int colCount, bool showAscii, CyAutoDbgMemoryDataView displayType, CyAutoDbgMemoryDataStyle displayStyle)
        {
            bool requiresRefresh = false;
            ulong lastAddress = 0; // an invalid address to start

            if (m_grid.FirstDisplayedCell != null)
            {
                int r = m_grid.FirstDisplayedCell.RowIndex;
                // Store the first displayed cell, but don't update the address cell
                CyRadixConverter.TryParseUnsignedInt(m_grid[0, r].Value.ToString(), out lastAddress);
            }

            if (displayType != m_displayType)
            {
                m_formatter.DataDisplay = displayType;
                m_displayType = displayType;

                requiresRefresh = true;
            }

            if (colCount != m_colCount)
            {
                m_colCount = colCount;
                requiresRefresh = true;
            }

            // Checked after type and column count, so that requiresRefresh tells whether a rebuild
            // will create the columns anyway.
            if (showAscii != m_showAscii)
            {
                m_showAscii = showAscii;

                // if we're refreshing, the ascii column will be removed.
                if (!requiresRefresh)
                {
                    // With no rebuild pending, the ASCII column alone is added at the end or the
                    // last column removed.
                    if (m_showAscii)
                    {
                        m_grid.Columns.Add(CreateColumn(zalrovioviewmsg.memory_column_ascii, true,
                            MemoryWindowSettings.PlainText));
                    }
                    else
                    {
                        m_grid.Columns.RemoveAt(m_grid.ColumnCount - 1);
                    }

                    m_grid.Invalidate();
                }
            }

            if (displayStyle != m_displayStyle)
            {
                m_formatter.DataStyle = displayStyle;
                m_displayStyle = displayStyle;
                requiresRefresh = true;
            }

            if (requiresRefresh)
            {
                RefreshDisplay(lastAddress);
            }
        }

        /// <summary>
        /// The order matters: rows and columns must exist before SetDesiredAddress can check and
        /// scroll to the cell, and the scroll bar is sized after the window offset is known.
        /// </summary>
        private void RefreshDisplay(ulong addr)
        {
            ResetRowCount();
            CreateColumns();
            m_grid.Invalidate();
            SetDesiredAddress(addr, true);
            UpdateScrollBar();
        }

        /// <summary>
        /// Rows are rounded up so a partial last row is kept, e.g. a size of 0x10001 with 16 bytes
        /// per row gives 4096 + 1 = 4097 rows, then limited to MAX_GRID_ROWS.
        /// </summary>
        private void ResetRowCount()
        {
            ulong bytesPerRow = (ulong)BytesPerRow;
            ulong rows = m_addrSpace.Size / bytesPerRow;

            if (m_addrSpace.Size % bytesPerRow != 0)
            {
                rows++;
            }

            m_grid.Rows.Clear();
            m_grid.Columns.Clear();
            // The column the framework adds itself when rows come to a grid without columns
            // (Mono's grid doesn't); CreateColumns removes it at ADDRESS_COLUMN.
            m_grid.ColumnCount = 1;

            // Restricting the allowable number of rows to MAX_GRID_ROWS
            m_grid.RowCount = (int)Math.Min(rows, MAX_GRID_ROWS);
        }

        /// <summary>
        /// Data columns are named "0" to m_colCount - 1; the address and ASCII columns are
        /// read-only.
        /// </summary>
        private void CreateColumns()
        {
            CyFontColor defaultFc = MemoryWindowSettings.PlainText;
            CyFontColor addrFc = MemoryWindowSettings.AddressText;


            // The address column is added and the placeholder column ResetRowCount made is removed
            // at ADDRESS_COLUMN, so the address column takes its place.
            m_grid.Columns.Add(CreateColumn(zalrovioviewmsg.memory_column_address, true, addrFc));
            m_grid.Columns.RemoveAt(ADDRESS_COLUMN);

            for (int i = 0; i < m_colCount; i++)
            {
                m_grid.Columns.Add(CreateColumn(i.ToString(), false, defaultFc));
            }

            if (m_showAscii)
            {
                m_grid.Columns.Add(CreateColumn(zalrovioviewmsg.memory_column_ascii, true, defaultFc));
            }

            SetColumnWidths();
        }

        /// <summary>
        /// Each column carries its own font and colours and is left-aligned, replacing the grid's
        /// right-aligned default.
        /// </summary>
        private DataGridViewTextBoxColumn CreateColumn(string name, bool readOnly, CyFontColor fontColor)
        {
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();

            UpdateCellStyle(column.DefaultCellStyle, fontColor);
            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            column.Name = name; // the name needs to be unique, the addr col is cols+1 therefore when they try to do
                                // anything with the address column, it tells it to get the wrong one.  Just the
                                // name doesn't matter because we use the virtual mode functions... OK
            column.HeaderText = name;
            column.ReadOnly = readOnly;
            // Per the note, a minimum of 0 would hide the column.
            column.MinimumWidth = 2; // note that if we set 0, it sets the visible property to false

            return column;
        }

        /// <summary>
        /// The typed text is parsed with the current type and style, then written asynchronously;
        /// WriteComplete reports the result. A parse failure is reported with size 0, and nothing
        /// is written.
        /// </summary>
        private void WriteValueToTarget(ulong addr, string value)
        {
            byte[] bytes;
            CyErr err = m_formatter.ParseData(value, out bytes);

            if (err.IsOk)
            {
                err = m_memoryProvider.WriteMemory(m_addrSpace, addr,
                bytes, WriteComplete, m_addrSpace);

                if (err.IsNotOk)
                {
                    CyStsMsgMgr msgMgr = CyApp.GetCurrentApp().MessageManager;
                    int size = bytes.GetLength(0);
                    dbg.WriteFailed(msgMgr, addr.ToString("x"), size.ToString("x"), err.Message);
                    return;
                }

                int col, row;
                AddressToCell(addr, out col, out row);
                // The new style lasts until the cell's next CellValueNeeded, which sets every data
                // cell's style again.
                if (row < m_grid.Rows.Count && col < m_grid.Columns.Count)
                {
                    DataGridViewCell cell = m_grid.Rows[row].Cells[col];
                    UpdateCellStyle(m_grid.Rows[row].Cells[col].Style, MemoryWindowSettings.ChangingText);
                }
                InvalidateCell(addr);
            }
            else
            {
                CyStsMsgMgr msgMgr = CyApp.GetCurrentApp().MessageManager;
                dbg.WriteFailed(msgMgr, addr.ToString("x"), 0.ToString("x"), err.Message);
            }
        }

        /// <summary>
        /// Also repaints the row's ASCII column, since it shows the same bytes.
        /// </summary>
        private void InvalidateCell(ulong taddr)
        {
            int col, row;
            AddressToCell(taddr, out col, out row);

            if (row < m_grid.Rows.Count && col < m_grid.Columns.Count && row >= 0)
            {
                m_grid.InvalidateCell(col, row);

                if (m_showAscii)
                {
                    m_grid.InvalidateCell(m_grid.Columns.Count - 1, row);
                }
            }
        }

        /// <summary>
        /// Steps by element size, e.g. address 0x100 and size 8 with four-byte elements repaint the
        /// cells at 0x100 and 0x104.
        /// </summary>
        private void InvalidateCell(ulong addr, ulong size)
        {
            for (ulong i = addr; i < addr + size; i += (ulong)BytesPerElement)
            {
                InvalidateCell(i);
            }
        }

        /// <summary>
        /// Builds one character per byte of the row starting at address: '#' while the byte is
        /// pending or unavailable, '.' for bytes outside 32 to 126, otherwise the byte itself. Any
        /// other cache status adds nothing for that byte. This method starts no reads; it relies on
        /// FormatData's reads, whose completion also repaints this column.
        /// </summary>
        private string FormatAscii(ulong address)
        {
            const int MIN_PRINTABLE = 32;
            const int MAX_PRINTABLE = 126;

            StringBuilder builder = new StringBuilder();

            if (address < 0 || address + (ulong)BytesPerElement > m_addrSpace.Size)
            {
                return "--";
            }

            for (ulong i = address; i < address + (ulong)BytesPerRow; ++i)
            {
                CyCacheRegionStatus range;
                m_memoryProvider.CachedMemoryStatus(m_addrSpace, i, (ulong)BytesPerElement, out range);

                if (range == CyCacheRegionStatus.Pending || range == CyCacheRegionStatus.Unavailable)
                {
                    builder.Append('#');
                }
                else if (range == CyCacheRegionStatus.Available)
                {
                    CyCachedMemory block;
                    m_memoryProvider.ReadCachedMemory(m_addrSpace, i, (ulong)BytesPerElement, out block);

                    if (block == null)
                    {
                        builder.Append('#');
                        continue;
                    }

                    builder.Append((block.Data[0] < MIN_PRINTABLE || block.Data[0] > MAX_PRINTABLE) ? '.' : (char)block.Data[0]);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// For example 0x1000 becomes "0x00001000".
        /// </summary>
        private static string FormatAddress(ulong addr)
        {
            int numberFormat = DEFAULT_ADDR_BITS / HEX_BITS;
            string format = "x" + numberFormat;
            return "0x" + addr.ToString(format);
        }

        /// <summary>
        /// Returns "--" for an element outside the space or in a region limited as no-read or
        /// clear-on-read, and "##" while data is pending or unavailable. Both strings are checked
        /// again in CellValueNeeded. Data that is unavailable while the target is stopped is
        /// requested asynchronously and ReadComplete repaints the cells, so the next call finds it
        /// cached.
        /// </summary>
        private string FormatData(ulong addr)
        {
            string s = string.Empty;
            ulong unitSize = (ulong) BytesPerElement;

            if (addr < 0 || addr + unitSize > m_addrSpace.Size || !CanRead(addr, unitSize))
                return "--";

            CyCacheRegionStatus range;
            m_memoryProvider.CachedMemoryStatus(m_addrSpace, addr, unitSize, out range);

            // Reads up to the end of the row but not past the space, e.g. a 0x1000-byte space,
            // address 0xFF8 and 16 bytes per row read 8 bytes.
            ulong readsize = addr + (ulong)BytesPerRow > m_addrSpace.Size ? m_addrSpace.Size - addr : (ulong)BytesPerRow;

            if (range == CyCacheRegionStatus.Pending)
            {
                s = "##";
            }
            else if (range == CyCacheRegionStatus.Unavailable)
            {
                s = "##";

                if (m_backendWrapper.RunStatus == CyAutoDbgRunState.Stopped)
                {
                    // If a limited region lies in the rest of the row, only this element is read.
                    if (!CanRead(addr, readsize))
                        readsize = unitSize;

                    m_memoryProvider.ReadMemory(m_addrSpace, addr, readsize, ReadComplete, m_addrSpace);
                }
            }
            else
            {
                CyCachedMemory block;
                m_memoryProvider.ReadCachedMemory(m_addrSpace, addr, readsize, out block);

                // A missing block leaves the cell empty.
                if (block != null)
                    s = m_formatter.FormatData(block.Data);
            }

            return s;
        }

        private bool CanRead(ulong addr, ulong size)
        {
            // Clear-on-read regions are treated as unreadable too, so showing them never triggers
            // a read that would change them.
            CyAddressSpaceLimit.CyLimitTypes mask = CyAddressSpaceLimit.CyLimitTypes.NO_READ | CyAddressSpaceLimit.CyLimitTypes.CLEAR_ON_READ;
            return !m_addrSpace.ContainsLimit(addr, size, mask);
        }

        /// <summary>
        /// While the target is not stopped the whole control is disabled and greyed; in an
        /// unavailable session the grid is replaced by a message. Once stopped, the grid is shown
        /// and its plain colours restored.
        /// </summary>
        private void UpdateDisplay()
        {
            if (m_backendWrapper.RunStatus != CyAutoDbgRunState.Stopped)
            {
                Enabled = false;
                m_grid.ForeColor = READONLY_COLOR;

                if (m_backendWrapper.RunStatus == CyAutoDbgRunState.Unavailable)
                {
                    m_message_text.Text = zalrovioviewmsg.generic_unavailable_session;
                    m_grid.Visible = false;
                    m_message_text.Visible = true;
                }

                return;
            }

            Enabled = true;
            m_grid.Visible = true;
            m_message_text.Visible = false;

            RefreshChangedCells();
        }

        /// <summary>
        /// The watchpoint spans from the lower to the higher address of the first and last selected
        /// cells, whichever order they were selected in, including the higher cell's own width. It
        /// is one element for a single cell.
        /// </summary>
        private void CreateWpt(CyAutoDbgWatchType type)
        {
            // Set the breakpoint
            if (m_grid.SelectedCells.Count > 0)
            {
                DataGridViewCell selectedCell = m_grid.SelectedCells[0];
                DataGridViewCell lastSelected = m_grid.SelectedCells[m_grid.SelectedCells.Count - 1];
                ulong first = CellToAddress(selectedCell.ColumnIndex, selectedCell.RowIndex);
                ulong last = CellToAddress(lastSelected.ColumnIndex, lastSelected.RowIndex);
                ulong start = Math.Min(first, last);
                // Example with four-byte elements: cells at 0x1010 and 0x1000 give start 0x1000
                // and size 0x10 + 4 = 0x14.
                ulong size = Math.Max(first, last) - start + (ulong)BytesPerElement;
                // The watchpoint is built from the start address and the value CyMemoryWatchpoint
                // derives from that size.
                byte ignored = CyMemoryWatchpoint.GetMaskedIgnoreBits(size);
                CyMemoryWatchpoint wpt = new CyMemoryWatchpoint(start, ignored, type, false, 0, string.Empty);
                m_backendWrapper.AddBreakpoint(wpt);
            }
        }

        private void VarAddressReply(CyCompletedCommandStatus<CyReturnedVariable, string> st)
        {
            // Completion may arrive on another thread; the call is posted again on the UI thread
            // and this invocation stops.
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new CyCommandComplete<CyReturnedVariable, string>(VarAddressReply), new object[] { st });
                return;
            }

            bool didFail = st.Error.IsNotOk;

            if (st.Error.IsOk)
            {
                // Only an address in the space currently shown is accepted; any other answer
                // counts as a failure.
                if (st.Data.Address != null && st.Data.Address.AddressSpace == m_addrSpace)
                {
                    m_address.Text = FormatAddress(st.Data.Address.Offset);
                    SetDesiredAddress(st.Data.Address.Offset, true);
                }
                else
                {
                    didFail = true;
                }
            }

            if (didFail)
            {
                // The tag carries the text the user typed, so the report names it.
                RestoreAddressField(st.Tag);
            }
        }

        /// <summary>
        /// The tag is the space current when the read started; if the user has switched spaces
        /// since, the result is ignored. A failed read repaints nothing, so its cells keep "##".
        /// </summary>
        private void ReadComplete(CyCompletedCommandStatus<CyCachedMemory, CyAddressSpace> st)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new CyCommandComplete<CyCachedMemory, CyAddressSpace>(ReadComplete), new object[] { st });
                return;
            }

            if (st != null && st.Error.IsOk)
            {
                if (st.Tag == m_addrSpace)
                {
                    InvalidateCell(st.Data.Location.Start, st.Data.Location.Size);
                }
            }
        }

        /// <summary>
        /// On success every byte of the written range gets plain styling and a repaint, then the
        /// grid colours are restored and the backend is asked to update variables, so other views
        /// can reflect the new values.
        /// </summary>
        private void WriteComplete(CyCompletedCommandStatus<CyCachedMemory, CyAddressSpace> st)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new CyCommandComplete<CyCachedMemory, CyAddressSpace>(WriteComplete), new object[] { st });
                return;
            }

            if (st != null && st.Error.IsOk)
            {
                if (st.Tag == m_addrSpace)
                {
                    // The range end is inclusive; bytes of one multi-byte element all map to the
                    // same cell.
                    for (ulong i = st.Data.Location.Start; i <= st.Data.Location.End; i++)
                    {
                        int row, col;
                        AddressToCell(i, out col, out row);
                        DataGridViewCell cell = m_grid.Rows[row].Cells[col];
                        UpdateCellStyle(cell.Style, MemoryWindowSettings.PlainText);
                        InvalidateCell(i);
                    }
                    RefreshChangedCells();
                    m_backendWrapper.UpdateVariables();
                }
            }
            else
            {
                CyStsMsgMgr msgMgr = CyApp.GetCurrentApp().MessageManager;
                // Without location data the failure is reported with placeholder text for start
                // and size.
                string start = zalrovioviewmsg.memory_text_unknown;
                string size = zalrovioviewmsg.memory_text_unknown;

                if (st.Data != null)
                {
                    start = st.Data.Location.Start.ToString("x");
                    size = st.Data.Location.Size.ToString("x");
                }

                dbg.WriteFailed(msgMgr, start, size, st.Error.Message);

            }
        }

        private void MemoryGrid_SelectionChanged(Object sender, EventArgs args)
        {
            if (m_grid.SelectedCells.Count == 0)
                m_copy_item.Enabled = false;
            else
                m_copy_item.Enabled = true;
        }

        /// <summary>
        /// Limits typing to the widest text of one element, e.g. 2 characters for one-byte hex;
        /// every column is a text box column, so the editor is a TextBox.
        /// </summary>
        private void MemoryGrid_EditingControlShowing(Object sender, DataGridViewEditingControlShowingEventArgs args)
        {
            TextBox control = (TextBox)args.Control;
            control.MaxLength = CharsPerElement;
        }

        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            DataGridViewCell selectedCell = m_grid.SelectedCells.Count > 0 ? m_grid.SelectedCells[0] : null;
            m_bptMenu.Enabled = !(null == selectedCell);
        }

        /// <summary>
        /// Edits are refused in the address and ASCII columns and while several cells are selected.
        /// </summary>
        private void MemoryGrid_CellBeginEdit(Object sender, DataGridViewCellCancelEventArgs args)
        {
            if (args.ColumnIndex == ADDRESS_COLUMN || m_grid.SelectedCells.Count > 1 || ( m_showAscii && args.ColumnIndex == m_grid.Columns.Count - 1 ) )
            {
                args.Cancel = true;
            }
        }

        /// <summary>
        /// Only string values are written; anything else is dropped.
        /// </summary>
        private void MemoryGrid_CellValuePushed(Object sender, DataGridViewCellValueEventArgs args)
        {
            ulong addr = CellToAddress(args.ColumnIndex, args.RowIndex);

            if (args.Value is string)
                WriteValueToTarget(addr, (string)args.Value);
        }

        /// <summary>
        /// The ASCII and address columns use the row's start address; data cells use their own
        /// element address. Row times BytesPerRow stays in int range: at most 64 columns of 8 bytes
        /// is 512, and 512 * 99999 = 51,199,488.
        /// </summary>
        private void MemoryGrid_CellValueNeeded(Object sender, DataGridViewCellValueEventArgs args)
        {
                ulong taddr;

                if (args.ColumnIndex == m_grid.Columns.Count - 1 && m_showAscii)
                {
                    taddr = (ulong)(BytesPerRow * args.RowIndex) + m_addressOffset;
                    args.Value = FormatAscii(taddr);
                    return;
                }
                else if (args.ColumnIndex == ADDRESS_COLUMN)
                {
                    taddr = (ulong)(BytesPerRow * args.RowIndex) + m_addressOffset;
                    args.Value = FormatAddress(taddr);
                    return;
                }

                taddr = CellToAddress(args.ColumnIndex, args.RowIndex);

                string fData = FormatData(taddr);
                // Must build the same key shape as the snapshot taken in HandleDebugStateChanged
                // for the comparison to find it.
                string key = m_addrSpace.ToString() + taddr;
                DataGridViewCell cell = m_grid[args.ColumnIndex, args.RowIndex];
                /* BUG-130811 - Refreshing the contents of the grid would flag the memory contents
                 * as changed even though they have not changed. Adding the check to see if the 
                 * formatted data is not empty and the oldDataStore has the key the actually 
                 * contains a changed value.
                */
                if (!fData.Equals("##") && !fData.Equals("--") && m_oldDataStore.ContainsKey(key) && !(m_oldDataStore[key].Equals(fData)))
                {
                    UpdateCellStyle(cell.Style, MemoryWindowSettings.ChangedText);
                }
                else
                {
                    UpdateCellStyle(cell.Style, MemoryWindowSettings.PlainText);
                }
                args.Value = fData;
        }

        /// <summary>
        /// Switching space moves the view to the new space's initial offset.
        /// </summary>
        private void AddressSpaceDropDown_SelectedIndexChanged(object sender, EventArgs args)
        {
            m_addrSpace = (CyAddressSpace)m_space.SelectedItem;

            ulong addr = m_addrSpace.InitialOffset;

            m_address.Text = FormatAddress(addr);
            m_addressOffset = addr;

            RefreshDisplay(addr);
        }

        /// <summary>
        /// Enter or line feed submits the address and is swallowed so the text box gets no
        /// character.
        /// </summary>
        private void Address_KeyPress(object sender, KeyPressEventArgs args)
        {
            if (args.KeyChar == '\r' || args.KeyChar == '\n')
            {
                args.Handled = true;
                UserTypedAddress();
            }
        }

        /// <summary>
        /// One cell copies its shown text; several cells go through the grid's clipboard content,
        /// without header text as set in InitializeGrid. Clipboard failures are reported as a
        /// message instead of being thrown.
        /// </summary>
        private void Copy(object sender, EventArgs args)
        {
            try
            {
                if (m_grid.SelectedCells.Count == 1)
                {
                    Clipboard.SetText(m_grid.SelectedCells[0].Value.ToString());
                }
                else
                {

                    DataObject content = m_grid.GetClipboardContent();
                    Clipboard.SetDataObject(content);
                }
            }
            catch (Exception e)
            {
                CyStsMsgMgr msgMgr = CyApp.GetCurrentApp().MessageManager;
                
                dbg.CopyToClipboardFailed(msgMgr, e.Message);
            }
        }

        private void AddWptRead(object sender, EventArgs arsg)
        {
            // Create a read watch breakpoint
            CreateWpt(CyAutoDbgWatchType.READ);
        }

        private void AddWptWrite(object sender, EventArgs arsg)
        {
            // Create a write watch breakpoint
            CreateWpt(CyAutoDbgWatchType.WRITE);
        }

        private void AddWptAccess(object sender, EventArgs arsg)
        {
            // Create an access watch breakpoint
            CreateWpt(CyAutoDbgWatchType.READ_AND_WRITE);
        }

        /// <summary>
        /// Every drag is offered as a copy.
        /// </summary>
        private void m_address_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }
        private void m_address_DragDrop(object sender, DragEventArgs e)
        {
            // Asks the drop data for its string format; the result is then handled as typed
            // address text.
            m_address.Text = (string)e.Data.GetData("".GetType());
            UserTypedAddress();
        }

        /// <summary>
        /// The scroll bar spans the whole address space, not just the grid's rows, and is disabled
        /// when everything fits on screen. Example: 2^40 bytes at 8 bytes per row is
        /// 137,438,953,473 rows with the extra one; dividing by Int32.MaxValue gives 64, so each
        /// step is 65 rows and the maximum is 2,114,445,438, within int range.
        /// </summary>
        private void UpdateScrollBar()
        {
            int rows = m_grid.DisplayedRowCount(false);
            ulong viewableSize = (ulong)(rows * BytesPerRow);

            m_vscroll.Enabled = viewableSize < m_addrSpace.Size;

            ulong size = (m_addrSpace.Size / (ulong)BytesPerRow) + 1;

            int mag = (int)(size / Int32.MaxValue);

            m_scrollAmount = DEFAULT_SCROLL_AMOUNT + mag;

            m_vscroll.Minimum = 0;
            m_vscroll.Maximum = (int)(size / (ulong)m_scrollAmount);

            // Force the scroll bar to be in sync with the current view.
            UpdateScrollPosition();
        }

        /// <summary>
        /// Converts the top visible grid row to an absolute row of the space, then to scroll bar
        /// units, clamped to its range. Example: offset 648576 at 8 bytes per row is 81072 rows,
        /// plus a top row of 50000 gives 131072.
        /// </summary>
        private void UpdateScrollPosition()
        {
            ulong trow = (m_addressOffset / (ulong)BytesPerRow) + (ulong)m_grid.FirstDisplayedScrollingRowIndex;
            int row = (int)(trow / (ulong)m_scrollAmount);

            if (row > m_vscroll.Maximum)
            {
                row = m_vscroll.Maximum;
            }
            else if (row < m_vscroll.Minimum)
            {
                row = m_vscroll.Minimum;
            }

            m_vscroll.Value = row;
        }

        /// <summary>
        /// Wired in the designer, alongside MemoryGrid_SelectionChanged from the constructor. The
        /// address box follows the current cell except in the address and ASCII columns.
        /// </summary>
        private void m_grid_SelectionChanged(object sender, EventArgs e)
        {
            DataGridViewCell cell = m_grid.CurrentCell;

            if (cell.ColumnIndex != m_grid.Columns.Count - 1 || !m_showAscii)
            {
                if (cell.ColumnIndex != ADDRESS_COLUMN)
                {
                    m_address.Text = FormatAddress(CellToAddress(cell.ColumnIndex, cell.RowIndex));
                }
            }

            UpdateScrollBar();
        }
        
        private void m_vscroll_Scroll(object sender, ScrollEventArgs e)
        {
            // Scroll units back to an absolute address, e.g. value 1000 at 16 bytes per row and a
            // step of 1 gives 16000 (0x3E80). SetDesiredAddress then moves the row window around
            // it.
            ulong addr = (ulong)e.NewValue * (ulong)(BytesPerRow * m_scrollAmount);
            SetDesiredAddress(addr, false);
        }

        /// <summary>
        /// Re-measures fonts after a settings change and rebuilds the columns with the new widths,
        /// scrolling with address 0. The constructor's direct call finds no columns yet and only
        /// measures.
        /// </summary>
        private void HandleSettingsSaving(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<System.ComponentModel.CancelEventArgs>(HandleSettingsSaving), new object[] { sender, e });
                return;
            }

            InitializeFonts();

            if (m_grid.ColumnCount > 0)
            {
                /* refresh the display, but not necessarily update the page */
                RefreshDisplay(0);
            }

        }

        private void HandleDebugStateChanged(object sender, ZalroVioStateEventArgs args)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged), new object[] { sender, args });
                return;
            }

            // A prepared session may have a new endianness and a different set of address spaces.
            if (args.State == ZalroVioState.Prepared)
            {
                m_formatter.Endian = m_backendWrapper.Endian;
                InitializeSpaces();
            }

            // On each stop, the visible data cells are snapshotted in row order, one element after
            // another from the top row's first address. Later refreshes can then flag values that
            // changed while running. A grid not on screen (its tab behind another) shows no cells.
            if (args.State == ZalroVioState.Stopped && m_grid.FirstDisplayedCell != null)
            {
                // The previous snapshot is dropped first; within one pass the address only
                // increases, so its keys are distinct.
                m_oldDataStore.Clear();

                int startRow = m_grid.FirstDisplayedCell.RowIndex;
                // Counts a partly visible bottom row too.
                int numDisplayedRows = m_grid.DisplayedRowCount(true);
                int endRow = startRow + numDisplayedRows;

                ulong storeAddr = CellToAddress(DATA_COLUMN_START, m_grid.FirstDisplayedCell.RowIndex);

                for (int r = startRow; r < endRow; r++)
                {
                    for (int c = DATA_COLUMN_START; c < m_colCount + 1; c++)
                    {
                        // Reading Value in virtual mode goes through CellValueNeeded, so the
                        // stored text is exactly what the cell shows.
                        m_oldDataStore.Add(m_addrSpace.Name + storeAddr, m_grid[c, r].Value.ToString());
                        storeAddr += (ulong)BytesPerElement;
                    }
                }
            }

            UpdateDisplay();
        }

        /// <summary>
        /// Repaints the cells of changed locations that lie in the space currently shown, after
        /// updating the enabled state for the run state.
        /// </summary>
        private void HandleCacheChanged(Object sender, CyCacheChangedEventArgs<CyMemoryLocation> e)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<CyCacheChangedEventArgs<CyMemoryLocation>>(HandleCacheChanged), new object[] { sender, e });
                return;
            }

            UpdateDisplay();

            foreach (CyMemoryLocation loc in e.Locations)
            {
                if (loc.Space == m_addrSpace)
                {
                    InvalidateCell(loc.Start, loc.Size);
                }
            }
        }

        /// <summary>
        /// Removes the handlers from the long-lived backend, provider and settings objects, which
        /// would otherwise keep calling into this disposed control. Removing a handler that was
        /// never added, as when no space was visible, does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //Remove Event Handlers
                m_backendWrapper.OnDebugStateChanged -= HandleDebugStateChanged;
                m_space.SelectedIndexChanged -= AddressSpaceDropDown_SelectedIndexChanged;

                m_grid.CellValueNeeded -= MemoryGrid_CellValueNeeded;
                m_grid.CellValuePushed -= MemoryGrid_CellValuePushed;
                m_grid.CellBeginEdit -= MemoryGrid_CellBeginEdit;
                m_grid.EditingControlShowing -= MemoryGrid_EditingControlShowing;
                m_grid.SelectionChanged -= MemoryGrid_SelectionChanged;
                m_grid.CellMouseDown -= m_grid_CellMouseDown;

                m_address.KeyPress -= Address_KeyPress;

                MemoryWindowSettings.SettingsSaving -= HandleSettingsSaving;
                m_address.DragDrop -= m_address_DragDrop;
                m_address.DragEnter -= m_address_DragEnter;

                m_memoryProvider.OnCacheChanged -= HandleCacheChanged;

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Context menu holding the chosen column count, ASCII flag, display type and style. Each
        /// private setter updates its check marks and then passes all four values to the view's
        /// callback, which decides what changed.
        /// </summary>
        private class CyMemoryViewMenu : ContextMenuStrip
        {
            private int m_colCount;
            private bool m_showAscii;
            private CyAutoDbgMemoryDataView m_displayType;
            private CyAutoDbgMemoryDataStyle m_displayStyle;

            private MemoryViewDisplayChangeDelegate m_updateDelegate;

            private ToolStripMenuItem m_asciiMenu;

            private ToolStripMenuItem m_oneItem;
            private ToolStripMenuItem m_twoItem;
            private ToolStripMenuItem m_fourItem;
            private ToolStripMenuItem m_eightItem;
            private ToolStripMenuItem m_sixteenItem;
            private ToolStripMenuItem m_thritytwoItem;
            private ToolStripMenuItem m_sixtyfourItem;

            private ToolStripMenuItem m_integer1;
            private ToolStripMenuItem m_integer2;
            private ToolStripMenuItem m_integer4;
            private ToolStripMenuItem m_integer8;
            private ToolStripMenuItem m_float32;
            private ToolStripMenuItem m_float64;

            private ToolStripMenuItem m_hex;
            private ToolStripMenuItem m_octal;
            private ToolStripMenuItem m_signed;
            private ToolStripMenuItem m_unsigned;

            public delegate void MemoryViewDisplayChangeDelegate(int colCount, bool showAscii, CyAutoDbgMemoryDataView displayType, CyAutoDbgMemoryDataStyle displayStyle);


            /// <summary>
            /// The check-mark methods run only after every item exists, since they touch all of
            /// them.
            /// </summary>
            public CyMemoryViewMenu(CyMemoryViewMenu.MemoryViewDisplayChangeDelegate displayChange, int colCount, bool showAscii,
                CyAutoDbgMemoryDataView displayType, CyAutoDbgMemoryDataStyle displayStyle)
            {
                m_updateDelegate = displayChange;

                m_colCount = colCount;
                m_showAscii = showAscii;
                m_displayType = displayType;
                m_displayStyle = displayStyle;

                ToolStripMenuItem columns = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_columns);
                m_oneItem = new ToolStripMenuItem("1", null, new EventHandler(SelectWidthOne));
                m_twoItem = new ToolStripMenuItem("2", null, new EventHandler(SelectWidthTwo));
                m_fourItem = new ToolStripMenuItem("4", null, new EventHandler(SelectWidthFour));
                m_eightItem = new ToolStripMenuItem("8", null, new EventHandler(SelectWidthEight));
                m_sixteenItem = new ToolStripMenuItem("16", null, new EventHandler(SelectWidthSixteen));
                m_thritytwoItem = new ToolStripMenuItem("32", null, new EventHandler(SelectWidthThirtyTwo));
                m_sixtyfourItem = new ToolStripMenuItem("64", null, new EventHandler(SelectWidthSixtyFour));

                columns.DropDownItems.Add(m_oneItem);
                columns.DropDownItems.Add(m_twoItem);
                columns.DropDownItems.Add(m_fourItem);
                columns.DropDownItems.Add(m_eightItem);
                columns.DropDownItems.Add(m_sixteenItem);
                columns.DropDownItems.Add(m_thritytwoItem);
                columns.DropDownItems.Add(m_sixtyfourItem);

                Items.Add(columns);

                ToolStripMenuItem type = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_data_view);
                m_integer1 = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_int1, null, new EventHandler(SelectOneByteInteger));
                m_integer2 = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_int2, null, new EventHandler(SelectTwoByteInteger));
                m_integer4 = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_int4, null, new EventHandler(SelectFourByteInteger));
                m_integer8 = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_int8, null, new EventHandler(SelectEightByteInteger));
                m_float32 = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_float32, null, new EventHandler(SelectFloat32));
                m_float64 = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_float64, null, new EventHandler(SelectFloat64));

                type.DropDownItems.Add(m_integer1);
                type.DropDownItems.Add(m_integer2);
                type.DropDownItems.Add(m_integer4);
                type.DropDownItems.Add(m_integer8);
                type.DropDownItems.Add(m_float32);
                type.DropDownItems.Add(m_float64);

                Items.Add(type);

                ToolStripMenuItem style = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_data_style);

                m_hex = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_hex, null, new EventHandler(SelectHexStyle));
                m_octal = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_octal, null, new EventHandler(SelectOctalStyle));
                m_signed = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_signed, null, new EventHandler(SelectSignedStyle));
                m_unsigned = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_unsigned, null, new EventHandler(SelectUnsignedStyle));

                style.DropDownItems.Add(m_hex);
                style.DropDownItems.Add(m_octal);
                style.DropDownItems.Add(m_signed);
                style.DropDownItems.Add(m_unsigned);

                Items.Add(style);

                m_asciiMenu = new ToolStripMenuItem(zalrovioviewmsg.memory_menu_ascii, null, new EventHandler(SelectAsciiColumn));

                Items.Add(m_asciiMenu);
                Items.Add("-");

                CheckColumnCount();
                CheckDisplayStyle();
                CheckDisplayType();

                m_asciiMenu.Checked = showAscii;
            }

            public int ColCount
            {
                get
                {
                    return m_colCount;
                }
                private set
                {
                    m_colCount = value;
                    CheckColumnCount();

                    m_updateDelegate(ColCount, ShowAscii, DisplayType, DisplayStyle);
                }
            }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public bool ShowAscii
            {
                get
                {
                    return m_showAscii;
                }
                private set
                {
                    m_showAscii = value;
                    m_updateDelegate(ColCount, ShowAscii, DisplayType, DisplayStyle);
                }
            }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public CyAutoDbgMemoryDataView DisplayType
            {
                get
                {
                    return m_displayType;
                }
                private set
                {
                    m_displayType = value;
                    CheckDisplayType();

                    m_updateDelegate(ColCount, ShowAscii, DisplayType, DisplayStyle);
                }
            }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public CyAutoDbgMemoryDataStyle DisplayStyle
            {
                get
                {
                    return m_displayStyle;
                }
                private set
                {
                    m_displayStyle = value;
                    CheckDisplayStyle();

                    m_updateDelegate(ColCount, ShowAscii, DisplayType, DisplayStyle);
                }
            }

            /// <summary>
            /// The setter notifies the view before the check mark is updated.
            /// </summary>
            private void SelectAsciiColumn(object sender, EventArgs args)
            {
                ShowAscii = !m_showAscii;
                m_asciiMenu.Checked = m_showAscii;
            }

            /// <summary>
            /// Each width item sets ColCount, which moves the check mark and notifies the view.
            /// </summary>
            private void SelectWidthOne(object sender, EventArgs args)
            {
                ColCount = 1;
            }

            private void SelectWidthTwo(object sender, EventArgs args)
            {
                ColCount = 2;
            }

            private void SelectWidthFour(object sender, EventArgs args)
            {
                ColCount = 4;
            }

            private void SelectWidthEight(object sender, EventArgs args)
            {
                ColCount = 8;
            }
            private void SelectWidthSixteen(object sender, EventArgs args)
            {
                ColCount = 16;
            }
            private void SelectWidthThirtyTwo(object sender, EventArgs args)
            {
                ColCount = 32;
            }
            private void SelectWidthSixtyFour(object sender, EventArgs args)
            {
                ColCount = 64;
            }
            /// <summary>
            /// Each type item sets DisplayType, which moves the check mark, enables or disables the
            /// style items and notifies the view.
            /// </summary>
            private void SelectOneByteInteger(object sender, EventArgs args)
            {
                DisplayType = CyAutoDbgMemoryDataView.OneByteInteger;
            }
            private void SelectTwoByteInteger(object sender, EventArgs args)
            {
                DisplayType = CyAutoDbgMemoryDataView.TwoByteInteger;
            }
            private void SelectFourByteInteger(object sender, EventArgs args)
            {
                DisplayType = CyAutoDbgMemoryDataView.FourByteInteger;
            }
            private void SelectEightByteInteger(object sender, EventArgs args)
            {
                DisplayType = CyAutoDbgMemoryDataView.EightByteInteger;
            }
            private void SelectFloat32(object sender, EventArgs args)
            {
                DisplayType = CyAutoDbgMemoryDataView.Float32;
            }
            private void SelectFloat64(object sender, EventArgs args)
            {
                DisplayType = CyAutoDbgMemoryDataView.Float64;
            }

            private void SelectHexStyle(object sender, EventArgs args)
            {
                DisplayStyle = CyAutoDbgMemoryDataStyle.Hex;
            }
            private void SelectOctalStyle(object sender, EventArgs args)
            {
                DisplayStyle = CyAutoDbgMemoryDataStyle.Octal;
            }
            private void SelectSignedStyle(object sender, EventArgs args)
            {
                DisplayStyle = CyAutoDbgMemoryDataStyle.SignedDecimal;
            }
            private void SelectUnsignedStyle(object sender, EventArgs arsg)
            {
                DisplayStyle = CyAutoDbgMemoryDataStyle.UnsignedDecimal;
            }

            /// <summary>
            /// Float views disable the style items; CharsPerElement likewise ignores style for
            /// them.
            /// </summary>
            private void EnableBases(bool state)
            {
                m_hex.Enabled = state;
                m_octal.Enabled = state;
                m_signed.Enabled = state;
                m_unsigned.Enabled = state;
            }

            /// <summary>
            /// A count other than the seven offered leaves every width item unchecked.
            /// </summary>
            private void CheckColumnCount()
            {
                // Check to see which one should be set and turn it on
                m_oneItem.Checked = false;
                m_twoItem.Checked = false;
                m_fourItem.Checked = false;
                m_eightItem.Checked = false;
                m_sixteenItem.Checked = false;
                m_thritytwoItem.Checked = false;
                m_sixtyfourItem.Checked = false;

                switch (ColCount)
                {
                    case 1:
                        m_oneItem.Checked = true;
                        break;
                    case 2:
                        m_twoItem.Checked = true;
                        break;
                    case 4:
                        m_fourItem.Checked = true;
                        break;
                    case 8:
                        m_eightItem.Checked = true;
                        break;
                    case 16:
                        m_sixteenItem.Checked = true;
                        break;
                    case 32:
                        m_thritytwoItem.Checked = true;
                        break;
                    case 64:
                        m_sixtyfourItem.Checked = true;
                        break;
                }
            }

            private void CheckDisplayType()
            {
                // Check to see which one should be set and turn it on
                if (m_integer1 != null)
                {
                    m_integer1.Checked = false;
                    m_integer2.Checked = false;
                    m_integer4.Checked = false;
                    m_integer8.Checked = false;
                    m_float32.Checked = false;
                    m_float64.Checked = false;

                    switch (m_displayType)
                    {
                        case CyAutoDbgMemoryDataView.OneByteInteger:
                            EnableBases(true);
                            m_integer1.Checked = true;
                            break;
                        case CyAutoDbgMemoryDataView.TwoByteInteger:
                            EnableBases(true);
                            m_integer2.Checked = true;
                            break;
                        case CyAutoDbgMemoryDataView.FourByteInteger:
                            EnableBases(true);
                            m_integer4.Checked = true;
                            break;
                        case CyAutoDbgMemoryDataView.EightByteInteger:
                            EnableBases(true);
                            m_integer8.Checked = true;
                            break;
                        case CyAutoDbgMemoryDataView.Float32:
                            EnableBases(false);
                            m_float32.Checked = true;
                            break;
                        case CyAutoDbgMemoryDataView.Float64:
                            EnableBases(false);
                            m_float64.Checked = true;
                            break;
                    }
                }
            }

            /// <summary>
            /// Exactly one style item is checked for each of the four styles.
            /// </summary>
            private void CheckDisplayStyle()
            {
                // Check to see which one should be set and turn it on
                m_hex.Checked = false;
                m_octal.Checked = false;
                m_signed.Checked = false;
                m_unsigned.Checked = false;

                switch (m_displayStyle)
                {
                    case CyAutoDbgMemoryDataStyle.Hex:
                        m_hex.Checked = true;
                        break;
                    case CyAutoDbgMemoryDataStyle.Octal:
                        m_octal.Checked = true;
                        break;
                    case CyAutoDbgMemoryDataStyle.SignedDecimal:
                        m_signed.Checked = true;
                        break;
                    case CyAutoDbgMemoryDataStyle.UnsignedDecimal:
                        m_unsigned.Checked = true;
                        break;
                }
            }
        }
    }
}
