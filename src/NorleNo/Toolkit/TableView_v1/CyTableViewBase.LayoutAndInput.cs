/*
 * Draws and drives a grid whose rows can nest as a tree in the first column, with column headers,
 * row headers, frozen rows and two scroll bars. UpdateAllBounds is the layout pass: the resizer
 * sizes rows and columns, then every column, header, displayed row and cell gets bounds, and the
 * scroll bars follow. Each element keeps bounds in its own coordinate system, and Offset maps that
 * system to client pixels for painting, hit testing and invalidation. Mouse input goes through
 * HitTest to element and table events; keys go to the navigator and the editor. A nesting counter
 * holds layout back, and m_boundsDirty remembers to lay out once it is released.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NorleNo.Common.Base;
using CyScrollPosition = NorleNo.Common.Base.Controls.CyScrollPosition;
using CyTableViewEditingControlShowingEventArgs = NorleNo.Common.Base.Controls.CyTableViewEditingControlShowingEventArgs;

namespace NorleNo.Toolkit.TableView_v1
{
    /// <summary>
    /// A grid of rows and columns drawn by the table itself. Rows may hold child rows (shown as a
    /// tree in the first column), cells edit through controls placed on the EditingPanel, and the
    /// current cell, selection, layout, editing, sorting, row deletion and context menus are each
    /// handled by a part of the table's controller.
    /// Coordinates: World is the scrolled data area (0,0 is the first data row and column),
    /// VFrozen scrolls only sideways (column headers, frozen rows), HFrozen only up and down (row
    /// headers) and Client is the control's own client area.
    /// This piece holds the table's state, layout, painting, mouse and keys; the other two pieces
    /// hold the public events and their raising.
    /// </summary>
    public abstract partial class CyTableViewBase : Control
    {
        #region Nested types

        /// <summary>
        /// Offset turns each system into client pixels: World adds the data area's left and top
        /// minus the scroll position, VFrozen adds only the horizontal part, HFrozen only the
        /// vertical part, and Client adds nothing.
        /// </summary>
        public enum CyCoordinateSystem
        {
            Client,
            World,
            VFrozen,
            HFrozen,
        }

        /// <summary>What started a hit test or a change of the current cell.</summary>
        public enum CyHitTestSource
        {
            Other,
            Mouse,
            Keyboard,
            CHILD,
        }

        /// <summary>The origins of a hit test that came from an input device.</summary>
        public enum CyHitTestType
        {
            /// <summary>
            /// HitTest returns None for a point over no element, such as header space right of the
            /// last column or row space right of the last cell. It never returns
            /// ColumnHeaderBottomBorder, RowHeaderRightBorder, RowHeaderBottomBorder, Header,
            /// LessThanRowHeaders or RowLegend.
            /// </summary>
            None,
            Cell,
            CellContents,
            CellErrorIcon,
            ColumnHeader,
            ColumnHeaderRightBorder,
            ColumnHeaderBottomBorder,
            RowHeader,
            RowHeaderRightBorder,
            RowHeaderBottomBorder,
            TopLeftHeader,
            PlusMinusSign,
            RowCheckBox,
            RowImage,
            Header,
            LessThanRowHeaders,
            RowLegend,
        }

        /// <summary>Makes the blank row the user adds a row through.</summary>
        public delegate CyTableViewRow CyPlaceholderRowCreatorDelegate();

        /// <summary>What the tab key moves to.</summary>
        public enum TabCellContr
        {
            NONE,
            COLUMN_SELECT,
            ROW_SELECT,
        }

        /// <summary>The images rows show next to their first cell, by row ImageIndex.</summary>
        public class CyImageList
        {
            /// <summary>
            /// m_images and m_keys grow together in AddImage, so a key's index in m_keys is also
            /// its image's index in m_images. Images added without a key store a null key.
            /// </summary>
            private readonly List<Image> m_images = new List<Image>();
            private readonly List<string> m_keys = new List<string>();

            public CyImageList()
            {
                // Layout uses ImageSize for every row image, whatever the image's own size:
                // LayoutTreeParts places the image at this size and adds its width plus 3 pixels.
                ImageSize = new Size(16, 16);
            }

            public Size ImageSize { get; set; }

            public int Count
            {
                get { return m_images.Count; }
            }

            public Image this[int index]
            {
                get { return m_images[index]; }
            }

            /// <summary>Adds the image and returns its index.</summary>
            public int AddImage(Image image)
            {
                return AddImage(null, image);
            }

            /// <summary>Adds the image under key and returns its index.</summary>
            public int AddImage(string key, Image image)
            {
                m_images.Add(image);
                m_keys.Add(key);
                // The new image takes the last index. Images only leave all together through
                // Clear, so an index stays valid until then.
                return m_images.Count - 1;
            }

            public bool ContainsKey(string key)
            {
                return IndexOfKey(key) >= 0;
            }

            public int IndexOfKey(string key)
            {
                // A null key returns -1 before the search, so images stored under a null key can't
                // be found by key.
                return key == null ? -1 : m_keys.IndexOf(key);
            }

            public bool ContainsIndex(int index)
            {
                return index >= 0 && index < m_images.Count;
            }

            public void Clear()
            {
                m_images.Clear();
                m_keys.Clear();
            }
        }

        /// <summary>The element found at a point of the table.</summary>
        public class CyHitTestInfo
        {
            public CyHitTestInfo(CyHitTestType type, CyHitTestSource source, CyTableViewColumn column, CyTableViewRow row, CyTableViewCell cell)
            {
                Type = type;
                Source = source;
                Column = column;
                Row = row;
                Cell = cell;
            }

            public CyHitTestType Type { get; private set; }
            public CyHitTestSource Source { get; private set; }
            public CyTableViewColumn Column { get; private set; }
            public CyTableViewRow Row { get; private set; }
            public CyTableViewCell Cell { get; private set; }

            public int ColumnIndex
            {
                // -1 when the hit has no column, as for row headers, plus/minus signs, row check
                // boxes and empty space.
                get { return Column != null ? Column.Index : -1; }
            }

            public int RowIndex
            {
                // -1 when the hit has no row, as for column headers and the top-left header.
                get { return Row != null ? Row.Index : -1; }
            }

            public override string ToString()
            {
                return string.Format("{0} row {1} column {2}", Type, RowIndex, ColumnIndex);
            }
        }

        #endregion

        #region Fields

        /// <summary>Guards adding and removing handlers of the public events.</summary>
        private readonly object m_lock = new object();

        private event EventHandler<CyTableViewColumnEventArgs> m_columnWidthChanged;
        private event EventHandler<CyTableViewMouseEventArgs> m_mouseDoubleClickedTable;
        private event EventHandler<CyTableViewMouseEventArgs> m_mouseClickedTable;
        private event EventHandler<CyTableViewCancelableRowEventArgs> m_rowExpandedChanging;
        private event EventHandler<CyTableViewRowEventArgs> m_rowExpandedChanged;
        private event EventHandler m_allExpandingCollapsing;
        private event EventHandler m_allExpandedCollapsed;

        /// <summary>
        /// Side of the square plus/minus sign. It is centred in an Indent-wide slot: with Indent 19
        /// it starts (19 - 9) / 2 = 5 pixels into the slot.
        /// </summary>
        const int PLUS_MINUS_SIZE = 9;
        /// <summary>
        /// A shown row check box takes this size plus a 3-pixel gap, 16 pixels in all, in both
        /// GetReservedWidth and LayoutTreeParts.
        /// </summary>
        const int CHECK_BOX_SIZE = 13;
        /// <summary>
        /// Pixels either side of a column header's right border that count as the border, so a
        /// resize can start without a pixel-exact aim.
        /// </summary>
        const int RESIZE_HALO = 3;

        private readonly CyTableViewColumnCollection m_columns;
        private readonly CyTableViewRowCollection m_rows;
        /// <summary>
        /// Both scroll bars start hidden; UpdateScrollBars shows, places and ranges them after each
        /// layout.
        /// </summary>
        private readonly HScrollBar m_hScroll = new HScrollBar();
        private readonly VScrollBar m_vScroll = new VScrollBar();
        private readonly Panel m_editingPanel = new Panel();
        private readonly ToolTip m_toolTip = new ToolTip();
        /// <summary>
        /// The corner cell above the row headers. UpdateAllBounds gives it the row header width (0
        /// when row headers are hidden) and the column header height.
        /// </summary>
        private readonly CyTableViewColumnHeaderCell m_topLeftHeaderCell = new CyTableViewColumnHeaderCell();

        private CyTableViewNavigator m_navigator;
        /// <summary>
        /// Stays null when the constructor gets no selector, as with both shorter constructors.
        /// Every use in this code checks for null first.
        /// </summary>
        private CyTableViewSelector m_selector;
        private CyTableViewResizer m_resizer;
        private CyTableViewEditor m_editor;
        private CyTableViewColumnSorter m_sorter;
        private CyTableViewUserRowDeleter m_rowDeleter;
        /// <summary>
        /// May be null. The setter links it only when it is non-null, and OnMouseUp checks before
        /// it displays a menu.
        /// </summary>
        private CyTableViewContextMenuDisplayer m_contextMenuDisplayer;

        private CyTableViewStyle m_defaultCellStyle;
        private CyTableViewStyle m_defaultColumnHeadersStyle;
        private CyTableViewStyle m_defaultRowHeadersStyle;
        private CyTableViewStyle m_alternatingRowStyle;
        private CyImageList m_images;

        /// <summary>
        /// Nesting depth of SuspendBoundsUpdates calls. Layout runs only at 0.
        /// </summary>
        private int m_suspendBoundsCount;
        /// <summary>
        /// Set when a layout was asked for while suspended, disposed or before the resizer existed.
        /// ResumeBoundsUpdates and EnsureCellVisible run that layout later.
        /// </summary>
        private bool m_boundsDirty;
        /// <summary>
        /// Width is the sum of visible column widths. Height is the sum of the heights of displayed
        /// non-frozen rows, since frozen rows don't scroll.
        /// </summary>
        private Size m_worldSize;
        /// <summary>
        /// Pixels the World area is scrolled by. SetScrollPosition keeps each axis between 0 and
        /// the world size minus the data area size, and at 0 while that axis has no scroll bar.
        /// </summary>
        private Point m_scroll;
        private int m_frozenRowsHeight;
        /// <summary>
        /// 0 while column headers are hidden, so the frozen rows and data area start at the top of
        /// the control.
        /// </summary>
        private int m_columnHeadersHeight;

        private bool m_rowHeadersVisible = true;
        private int m_rowHeadersWidth = 41;
        private bool m_columnHeadersVisible = true;
        private bool m_showScrollbars = true;
        private int m_indent = 19;
        private bool m_showLines = true;
        private bool m_showPlusMinus = true;
        private bool m_showRootLine = true;
        private bool m_showRootPlusMinus = true;
        private bool m_locked;

        /// <summary>
        /// The element the mouse is over, kept for enter and leave events. It is cleared on
        /// MouseLeave and when its row, or the row of its cell, is removed.
        /// </summary>
        private CyTableViewElement m_mouseElement;
        private CyTableViewHeaderCell m_resizeHeader;
        private bool m_resizingColumn;
        /// <summary>
        /// Mouse X at the press on a header border, and the column's width then. The drag sets
        /// width from these, not from the last move.
        /// </summary>
        private int m_resizeStart;
        private int m_resizeStartSize;
        private Point m_mouseDownPt;
        /// <summary>
        /// Hit info of the last press. OnMouseMove uses it to start an item drag when the press was
        /// on a row.
        /// </summary>
        private CyHitTestInfo m_mouseDownInfo;
        private CyHitTestInfo m_hoverInfo;
        /// <summary>
        /// Set once a drag starts during a press. It suppresses the click that ends that press.
        /// </summary>
        private bool m_dragStarted;
        /// <summary>
        /// Set only by Sort: null once the direction is None. OnMouseClick compares it to choose
        /// the next direction.
        /// </summary>
        private CyTableViewColumn m_sortedColumn;
        private CyTableViewSortDirection m_sortOrder;

        #endregion

        #region Construction

        /// <summary>
        /// Builds default controller parts but no selector, so m_selector stays null.
        /// </summary>
        protected CyTableViewBase()
            : this(new CyTableViewNavigator(), null, new CyTableViewResizer(), new CyTableViewEditor(), new CyTableViewColumnSorter(),
                   new CyTableViewUserRowDeleter(), new CyTableViewContextMenuDisplayer())
        {
        }

        protected CyTableViewBase(CyTableViewContextMenuDisplayer contextMenuDisplayer)
            : this(new CyTableViewNavigator(), null, new CyTableViewResizer(), new CyTableViewEditor(), new CyTableViewColumnSorter(),
                   new CyTableViewUserRowDeleter(), contextMenuDisplayer)
        {
        }

        /// <summary>
        /// The controller parts are assigned last. By then the collections, styles and child
        /// controls their TableView link may use already exist.
        /// </summary>
        protected CyTableViewBase(CyTableViewNavigator navigator, CyTableViewSelector selector, CyTableViewResizer resizer,
            CyTableViewEditor editor, CyTableViewColumnSorter sorter, CyTableViewUserRowDeleter rowDeleter,
            CyTableViewContextMenuDisplayer contextMenuDisplayer)
        {
            // The table paints itself, double-buffered, and repaints fully on resize. Selectable
            // lets a click or Tab give it focus.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint |
                     ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            TabStop = true;
            BackColor = SystemColors.Window;

            m_columns = new CyTableViewColumnCollection(this);
            // The top-level rows have no parent row, hence null.
            m_rows = new CyTableViewRowCollection(this, null);

            // Font here is the control font at construction. OnFontChanged updates only this
            // style's Font later, not the header styles'.
            m_defaultCellStyle = new CyTableViewStyle
            {
                BackColor = SystemColors.Window,
                ForeColor = SystemColors.WindowText,
                SelectionBackColor = SystemColors.Highlight,
                SelectionForeColor = SystemColors.HighlightText,
                UnfocusedSelectionBackColor = SystemColors.Control,
                UnfocusedSelectionForeColor = SystemColors.ControlText,
                DisabledBackColor = SystemColors.Control,
                DisabledForeColor = SystemColors.GrayText,
                Font = Font,
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Padding = new Padding(2, 1, 2, 1),
                NullValue = string.Empty,
                LineWrap = false,
                BorderStyle = ButtonBorderStyle.Solid,
                BorderColor = SystemColors.ControlLight,
            };
            m_defaultColumnHeadersStyle = new CyTableViewStyle
            {
                BackColor = SystemColors.Control,
                ForeColor = SystemColors.ControlText,
                SelectionBackColor = SystemColors.ControlDark,
                SelectionForeColor = SystemColors.ControlText,
                BorderColor = SystemColors.ControlDark,
                Font = Font,
            };
            // The row header style starts from the column header style rather than from the system
            // colours.
            m_defaultRowHeadersStyle = new CyTableViewStyle(m_defaultColumnHeadersStyle);
            // A change to any of the three default styles marks every inherited style dirty and
            // lays the table out again, through DefaultStyleChanged.
            m_defaultCellStyle.StyleChanged += DefaultStyleChanged;
            m_defaultColumnHeadersStyle.StyleChanged += DefaultStyleChanged;
            m_defaultRowHeadersStyle.StyleChanged += DefaultStyleChanged;

            m_topLeftHeaderCell.OwningTable = this;

            m_hScroll.Visible = false;
            m_vScroll.Visible = false;
            // Each bar's Scroll event moves only its own axis and keeps the other coordinate from
            // m_scroll. SetScrollPosition then clamps the value.
            m_hScroll.Scroll += delegate { SetScrollPosition(new Point(m_hScroll.Value, m_scroll.Y)); };
            m_vScroll.Scroll += delegate { SetScrollPosition(new Point(m_scroll.X, m_vScroll.Value)); };
            m_editingPanel.Visible = false;
            // Adding child controls can lay the table out before Resizer is set at the end of this
            // constructor. UpdateAllBounds then only sets m_boundsDirty.
            Controls.Add(m_hScroll);
            Controls.Add(m_vScroll);
            Controls.Add(m_editingPanel);

            // All four edit triggers start enabled: entering a cell, F2, double click and typing a
            // character.
            CellEditMode = CyTableViewEditModes.OnEnter | CyTableViewEditModes.OnF2 | CyTableViewEditModes.OnDoubleClick | CyTableViewEditModes.OnKeyStroke;
            RowSizeMode = CyTableViewSizeMode.Fixed;
            HideSelection = false;
            DrawFocusRect = true;
            ShowCellErrors = true;
            ShowRowErrors = true;
            ShowCellToolTips = true;
            CurrentCellRequired = true;
            ChangeSelectionOnRightClick = true;
            TabCellControl = TabCellContr.COLUMN_SELECT;
            LineColor = SystemColors.GrayText;
            LineStyle = DashStyle.Dot;
            DefaultComparer = AlphaNumericComparer;

            // Each part's setter points the part back at this table. Navigator, Resizer, Editor,
            // Sorter and RowDeleter dereference their value, so these arguments must not be null.
            Navigator = navigator;
            Resizer = resizer;
            Editor = editor;
            Sorter = sorter;
            RowDeleter = rowDeleter;
            ContextMenuDisplayer = contextMenuDisplayer;
            if (selector != null)
            {
                Selector = selector;
            }
        }

        private void DefaultStyleChanged(object sender, CyTableViewStyleChangedEventArgs e)
        {
            // Inherited styles are marked dirty before the layout, so the layout reads fonts and
            // paddings that include the change.
            MarkAllInheritedStylesDirty();
            UpdateAllBounds();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The ToolTip is a component, not a child control, so it is disposed here. The
                // scroll bars and editing panel in Controls are disposed with the control.
                m_toolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Controller parts

        internal CyTableViewNavigator Navigator
        {
            get { return m_navigator; }
            // The setter dereferences value, so a null navigator throws. The same holds for the
            // other part setters below except ContextMenuDisplayer.
            set { m_navigator = value; m_navigator.TableView = this; }
        }

        /// <summary>Keeps track of the selected rows or cells.</summary>
        internal CyTableViewSelector Selector
        {
            get { return m_selector; }
            set { m_selector = value; m_selector.TableView = this; }
        }

        internal CyTableViewResizer Resizer
        {
            get { return m_resizer; }
            set { m_resizer = value; m_resizer.TableView = this; }
        }

        internal CyTableViewEditor Editor
        {
            get { return m_editor; }
            set { m_editor = value; m_editor.TableView = this; }
        }

        internal CyTableViewColumnSorter Sorter
        {
            get { return m_sorter; }
            set { m_sorter = value; m_sorter.TableView = this; }
        }

        internal CyTableViewUserRowDeleter RowDeleter
        {
            get { return m_rowDeleter; }
            set { m_rowDeleter = value; m_rowDeleter.TableView = this; }
        }

        internal CyTableViewContextMenuDisplayer ContextMenuDisplayer
        {
            get { return m_contextMenuDisplayer; }
            // Unlike the other parts, a null displayer is accepted and simply shows no menu.
            set { m_contextMenuDisplayer = value; if (value != null) value.TableView = this; }
        }

        #endregion

        #region Contents and settings

        public CyTableViewColumnCollection Columns
        {
            get { return m_columns; }
        }

        public CyTableViewRowCollection Rows
        {
            get { return m_rows; }
        }

        public CyTableViewStyle DefaultCellStyle
        {
            get { return m_defaultCellStyle; }
        }

        public CyTableViewStyle DefaultColumnHeadersStyle
        {
            get { return m_defaultColumnHeadersStyle; }
        }

        public CyTableViewStyle DefaultRowHeadersStyle
        {
            get { return m_defaultRowHeadersStyle; }
        }

        /// <summary>When set, every other displayed row is drawn in this style.</summary>
        public CyTableViewStyle AlternatingRowStyle
        {
            get { return m_alternatingRowStyle; }
            set
            {
                // Marks styles dirty and repaints without a new layout, since alternating styles
                // don't move any bounds.
                m_alternatingRowStyle = value;
                MarkAllInheritedStylesDirty();
                Invalidate();
            }
        }

        public CyImageList Images
        {
            // Created on first read, so the getter never returns null. m_images itself can stay
            // null, and layout checks the field directly, so an unread list reserves no image
            // room.
            get { return m_images ?? (m_images = new CyImageList()); }
            // A null list is allowed; layout then gives rows no image bounds.
            set { m_images = value; UpdateAllBounds(); }
        }

        public bool RowHeadersVisible
        {
            get { return m_rowHeadersVisible; }
            set { m_rowHeadersVisible = value; UpdateAllBounds(); }
        }

        public int RowHeadersWidth
        {
            get { return m_rowHeadersWidth; }
            set { m_rowHeadersWidth = value; UpdateAllBounds(); }
        }

        public bool ColumnHeadersVisible
        {
            get { return m_columnHeadersVisible; }
            set { m_columnHeadersVisible = value; UpdateAllBounds(); }
        }

        public bool ShowScrollbars
        {
            get { return m_showScrollbars; }
            set { m_showScrollbars = value; UpdateAllBounds(); }
        }

        /// <summary>How far each tree level is indented in the first column.</summary>
        public int Indent
        {
            get { return m_indent; }
            set { m_indent = value; UpdateAllBounds(); }
        }

        public bool ShowLines
        {
            get { return m_showLines; }
            // Tree lines only affect painting, so a repaint is enough; the other tree settings
            // change reserved widths and need a layout.
            set { m_showLines = value; Invalidate(); }
        }

        public bool ShowPlusMinus
        {
            get { return m_showPlusMinus; }
            set { m_showPlusMinus = value; UpdateAllBounds(); }
        }

        public bool ShowRootLine
        {
            get { return m_showRootLine; }
            set { m_showRootLine = value; UpdateAllBounds(); }
        }

        public bool ShowRootPlusMinus
        {
            get { return m_showRootPlusMinus; }
            set { m_showRootPlusMinus = value; UpdateAllBounds(); }
        }

        public Color LineColor { get; set; }
        public DashStyle LineStyle { get; set; }
        public CyTableViewSizeMode RowSizeMode { get; set; }
        public CyTableViewEditModes CellEditMode { get; set; }
        public bool HideSelection { get; set; }
        public bool DrawFocusRect { get; set; }
        public bool OnlyShowContentAsSelected { get; set; }
        public bool ShowCellErrors { get; set; }
        public bool ShowRowErrors { get; set; }
        public bool ShowCellToolTips { get; set; }
        public bool CurrentCellRequired { get; set; }
        public bool ChangeSelectionOnRightClick { get; set; }
        public TabCellContr TabCellControl { get; set; }
        public bool AllowUserToDeleteRows { get; set; }

        /// <summary>Cells can't be edited and rows can't be added or deleted while locked.</summary>
        public bool Locked
        {
            get { return m_locked; }
            // Locking cancels any running edit, discarding its value. Unlocking only repaints.
            set { m_locked = value; if (value) CancelEdit(); Invalidate(); }
        }

        /// <summary>Compares cells of columns that have no Comparer of their own.</summary>
        public Comparison<CyTableViewCell> DefaultComparer { get; set; }

        /// <summary>Makes the blank row at the end that the user types a new row into; null for none.</summary>
        public CyPlaceholderRowCreatorDelegate UserAddRowPlaceHolderCreator
        {
            get { return m_rowDeleter.PlaceholderCreator; }
            // After a new creator is set, the row deleter is asked at once to make sure a
            // placeholder row is present.
            set { m_rowDeleter.PlaceholderCreator = value; m_rowDeleter.EnsurePlaceholder(); }
        }

        public bool CanUserDeleteSelectedRows
        {
            get { return m_rowDeleter.CanDeleteSelectedRows; }
        }

        /// <summary>Deletes the selected rows, asking UserDeletingRows first when fireEvents is set.</summary>
        public bool DeleteSelectedRows(bool fireEvents)
        {
            return m_rowDeleter.DeleteSelectedRows(fireEvents);
        }

        public CyTableViewColumn SortedColumn
        {
            get { return m_sortedColumn; }
        }

        public CyTableViewSortDirection SortOrder
        {
            get { return m_sortOrder; }
        }

        /// <summary>Sorts the rows at every level by the cells of column.</summary>
        public void Sort(CyTableViewColumn column, CyTableViewSortDirection direction)
        {
            // With direction None, SortedColumn becomes null, but the column is still handed to
            // the sorter.
            m_sortedColumn = direction == CyTableViewSortDirection.None ? null : column;
            m_sortOrder = direction;
            m_sorter.Sort(column, direction);
            OnSorted();
        }

        protected virtual void OnSorted()
        {
            // Row order changed, so inherited styles (alternating rows depend on position) are
            // marked dirty and rows are laid out in their new order.
            MarkAllInheritedStylesDirty();
            UpdateAllBounds();
        }

        /// <summary>
        /// Compares cell texts so that digit runs compare as numbers: "a2" sorts before "a10".
        /// </summary>
        public static int AlphaNumericComparer(CyTableViewCell cell1, CyTableViewCell cell2)
        {
            return CyBasic.CompareAlphaNumericStrings(CellText(cell1), CellText(cell2));
        }

        private static string CellText(CyTableViewCell cell)
        {
            // A null cell or null value compares as an empty string, so such cells sort together
            // with empty texts.
            if (cell == null || cell.Value == null) return string.Empty;
            CyTableViewTextCell text = cell as CyTableViewTextCell;
            // Text cells compare by their Text, other cells by Value.ToString(). A null result
            // again becomes "".
            return (text != null ? text.Text : cell.Value.ToString()) ?? string.Empty;
        }

        #endregion

        #region Current cell, selection

        public CyTableViewCell CurrentCell
        {
            get { return m_navigator.CurrentCell; }
            // Cells set through this property report CyHitTestSource.Other to the navigator,
            // unlike mouse or keyboard moves.
            set { m_navigator.SetCurrentCell(value, CyHitTestSource.Other); }
        }

        internal void RaiseCurrentCellChangingEvent(CyTableViewCancelableEventArgs e)
        {
            OnCurrentCellChanging(e);
        }

        internal void RaiseCurrentCellChangedEvent(CyHitTestInfo info)
        {
            // The edit, if any, is of the cell that was current before.
            EndEdit();
            if (m_selector != null)
            {
                m_selector.OnCurrentCellChanged(info);
            }
            // Repaints the whole row header strip, full client height, so both the old and the new
            // current row's headers are redrawn.
            Invalidate(RowHeaderArea());
            OnCurrentCellChanged(new CyTableViewCellEventArgs(info.Cell));
            // OnEnter: the cell the user enters begins its edit, so one click toggles a check box
            // or drops a combo box down.
            if ((CellEditMode & CyTableViewEditModes.OnEnter) != 0 && CurrentCell != null && ContainsFocus)
            {
                BeginEdit(true);
            }
        }

        public void EnsureCurrentCellVisible(CyScrollPosition position)
        {
            if (CurrentCell != null)
            {
                // Does nothing while there is no current cell.
                EnsureCellVisible(CurrentCell, position);
            }
        }

        #endregion

        #region Enumerating rows and cells

        public IEnumerable<CyTableViewRow> GetAllRows()
        {
            return CyTableViewRowCollection.RowTravseral(m_rows);
        }

        /// <summary>The rows, parents first, that are in every state of include and in none of exclude.</summary>
        public IEnumerable<CyTableViewRow> GetAllRows(CyTableViewStates include, CyTableViewStates exclude)
        {
            foreach (CyTableViewRow row in GetAllRows())
            {
                if (Matches(row, include, exclude)) yield return row;
            }
        }

        /// <summary>The matching rows from start on (start included).</summary>
        public IEnumerable<CyTableViewRow> GetAllRows(CyTableViewRow start, CyTableViewStates include, CyTableViewStates exclude)
        {
            // Walks forward through GetNextItem from start, so it only sees start and the rows
            // after it in traversal order.
            for (CyTableViewRow row = start; row != null; row = (CyTableViewRow)row.GetNextItem())
            {
                if (Matches(row, include, exclude)) yield return row;
            }
        }

        public IEnumerable<CyTableViewRow> GetAllRowsInReverse(CyTableViewStates include, CyTableViewStates exclude)
        {
            // Runs the full forward traversal into a list and reverses it, so every row is visited
            // before the first one is returned.
            List<CyTableViewRow> rows = new List<CyTableViewRow>(GetAllRows(include, exclude));
            rows.Reverse();
            return rows;
        }

        /// <summary>The matching rows from start back to the first row (start included).</summary>
        public IEnumerable<CyTableViewRow> GetAllRowsInReverse(CyTableViewRow start, CyTableViewStates include, CyTableViewStates exclude)
        {
            // The mirror of the forward overload above, stepping back with GetPrevItem.
            for (CyTableViewRow row = start; row != null; row = (CyTableViewRow)row.GetPrevItem())
            {
                if (Matches(row, include, exclude)) yield return row;
            }
        }

        public IEnumerable<CyTableViewCell> GetAllCells()
        {
            // With None for both masks, Matches accepts every cell.
            return GetAllCells(CyTableViewStates.None, CyTableViewStates.None);
        }

        public IEnumerable<CyTableViewCell> GetAllCells(CyTableViewStates include, CyTableViewStates exclude)
        {
            foreach (CyTableViewRow row in GetAllRows())
            {
                foreach (CyTableViewCell cell in row.Cells)
                {
                    if (Matches(cell, include, exclude)) yield return cell;
                }
            }
        }

        private static bool Matches(CyTableViewElement element, CyTableViewStates include, CyTableViewStates exclude)
        {
            // include must match as a whole, but exclude is tested one flag at a time. With
            // exclude = Visible | Selected, a row that is only selected is dropped too.
            if (include != CyTableViewStates.None && false == element.IsMatch(include)) return false;
            foreach (CyTableViewStates flag in Enum.GetValues(typeof(CyTableViewStates)))
            {
                if (flag != CyTableViewStates.None && (exclude & flag) != 0 && element.IsMatch(flag)) return false;
            }
            return true;
        }

        /// <summary>The row's place among the displayed rows, or -1.</summary>
        public int GetDisplayedRowIndex(CyTableViewRow row)
        {
            // Counts only displayed rows (visible, no collapsed ancestor) before the searched row.
            // For rows A visible, B hidden, C, C gets index 1.
            int index = 0;
            foreach (CyTableViewRow r in GetAllRows())
            {
                // The row is found even when it is not displayed itself; it then gets the index a
                // displayed row would have there.
                if (r == row) return index;
                if (r.Visible && false == r.AncestorCollapsed) index++;
            }
            return -1;
        }

        public void ExpandAll()
        {
            SetAllExpanded(true);
        }

        public void CollapseAll()
        {
            SetAllExpanded(false);
        }

        private void SetAllExpanded(bool expanded)
        {
            OnAllExpandingCollapsing(EventArgs.Empty);
            // Suspending layout lets each Expanded change skip its own layout; the single layout
            // runs when ResumeBoundsUpdates brings the count back to 0.
            SuspendBoundsUpdates();
            try
            {
                foreach (CyTableViewRow row in GetAllRows())
                {
                    // Leaves and rows already in the wanted state are left alone, so no change
                    // events are raised for them.
                    if (false == row.IsLeaf && row.Expanded != expanded) row.Expanded = expanded;
                }
            }
            finally
            {
                // In finally, so a throwing handler can't leave layout suspended for good.
                ResumeBoundsUpdates();
            }
            OnAllExpandedCollapsed(EventArgs.Empty);
        }

        internal void MarkAllInheritedStylesDirty()
        {
            // Columns, their headers, the top-left header, every row in the tree, its header and
            // all its cells are marked, so the next style read rebuilds each inherited style.
            foreach (CyTableViewColumn column in m_columns)
            {
                column.InheritedStyleDirty = true;
                if (column.HeaderCell != null) column.HeaderCell.InheritedStyleDirty = true;
            }
            m_topLeftHeaderCell.InheritedStyleDirty = true;
            foreach (CyTableViewRow row in GetAllRows())
            {
                row.InheritedStyleDirty = true;
                if (row.HeaderCell != null) row.HeaderCell.InheritedStyleDirty = true;
                foreach (CyTableViewCell cell in row.Cells) cell.InheritedStyleDirty = true;
            }
        }

        internal void OnElementStyleChanged(CyTableViewStyleChangedEventArgs e)
        {
            MarkAllInheritedStylesDirty();
            UpdateAllBounds();
        }

        #endregion

        #region Coordinates

        /// <summary>The client area rows and cells are drawn in (without headers and scroll bars).</summary>
        public Rectangle ScrollControlClientRectangle
        {
            get
            {
                // Data area = client size minus row headers on the left, column headers and frozen
                // rows on top, and any visible scroll bar. With client 300x200, row headers 41,
                // headers 20, no frozen rows and a 17-wide vertical bar, it is (41, 20, 242, 180).
                int left = RowHeadersVisible ? RowHeadersWidth : 0;
                int top = m_columnHeadersHeight + m_frozenRowsHeight;
                int width = ClientSize.Width - left - (m_vScroll.Visible ? m_vScroll.Width : 0);
                int height = ClientSize.Height - top - (m_hScroll.Visible ? m_hScroll.Height : 0);
                // Width and height are clamped at 0 for a client area smaller than the headers and
                // bars.
                return new Rectangle(left, top, Math.Max(0, width), Math.Max(0, height));
            }
        }

        public Size ScrollControlClientSize
        {
            get { return ScrollControlClientRectangle.Size; }
        }

        /// <summary>The height of the column headers and the frozen rows.</summary>
        public int GetFrozenHeight()
        {
            return m_columnHeadersHeight + m_frozenRowsHeight;
        }

        private Point Offset(CyCoordinateSystem cs)
        {
            Rectangle data = ScrollControlClientRectangle;
            switch (cs)
            {
                // With data area at (41, 20) and scroll (30, 50), World maps by (11, -30): a row
                // at world y 60 is drawn at client y 30.
                case CyCoordinateSystem.World: return new Point(data.Left - m_scroll.X, data.Top - m_scroll.Y);
                // VFrozen elements (column headers) follow only horizontal scrolling and keep
                // their client y.
                case CyCoordinateSystem.VFrozen: return new Point(data.Left - m_scroll.X, 0);
                // HFrozen elements (row headers) follow only vertical scrolling and keep their
                // client x.
                case CyCoordinateSystem.HFrozen: return new Point(0, data.Top - m_scroll.Y);
                default: return Point.Empty;
            }
        }

        public Rectangle RectangleToScreen(Rectangle rect, CyCoordinateSystem cs)
        {
            // Goes through client coordinates first, then Control.RectangleToScreen.
            return RectangleToScreen(RectangleToClient(rect, cs));
        }

        public Rectangle RectangleToClient(Rectangle rect, CyCoordinateSystem cs)
        {
            Point o = Offset(cs);
            // Rectangle is a struct, so the caller's rectangle is not changed.
            rect.Offset(o);
            return rect;
        }

        public Point PointFromClient(Point clientPt, CyCoordinateSystem cs)
        {
            Point o = Offset(cs);
            // The inverse of RectangleToClient: subtracts the same offset.
            return new Point(clientPt.X - o.X, clientPt.Y - o.Y);
        }

        /// <summary>True when some of the element lies in the part of the table it is drawn in.</summary>
        public bool BoundsIntersectDisplayedArea(CyTableViewElement element)
        {
            Rectangle bounds = element.ClientBounds();
            // Empty bounds, such as hidden columns or parts a row doesn't show, count as not
            // displayed.
            if (bounds.Width <= 0 || bounds.Height <= 0) return false;
            Rectangle area;
            switch (element.CoordinateSystem)
            {
                case CyCoordinateSystem.World: area = ScrollControlClientRectangle; break;
                case CyCoordinateSystem.VFrozen:
                    Rectangle data = ScrollControlClientRectangle;
                    // VFrozen elements are shown in the strip above the data area and right of the
                    // row headers: the column headers plus the frozen rows.
                    area = new Rectangle(data.Left, 0, data.Width, data.Top);
                    break;
                case CyCoordinateSystem.HFrozen:
                    Rectangle d = ScrollControlClientRectangle;
                    // HFrozen elements are shown left of the data area and level with it: the row
                    // headers of scrolled rows.
                    area = new Rectangle(0, d.Top, d.Left, d.Height);
                    break;
                default: area = ClientRectangle; break;
            }
            return bounds.IntersectsWith(area);
        }

        #endregion

        #region Layout

        public bool BoundsUpdatesSuspended
        {
            get { return m_suspendBoundsCount > 0; }
        }

        /// <summary>Stops layout until the matching ResumeBoundsUpdates; calls nest.</summary>
        public void SuspendBoundsUpdates()
        {
            // The state events fire only when the count goes 0 to 1 here, and 1 to 0 in
            // ResumeBoundsUpdates, so nested calls raise nothing.
            if (m_suspendBoundsCount == 0) OnSuspendBoundsUpdatesStateChanging(EventArgs.Empty);
            m_suspendBoundsCount++;
            if (m_suspendBoundsCount == 1) OnSuspendBoundsUpdatesStateChanged(EventArgs.Empty);
        }

        public void ResumeBoundsUpdates()
        {
            // An unmatched resume is ignored rather than driving the count negative.
            if (m_suspendBoundsCount == 0) return;
            if (m_suspendBoundsCount == 1) OnSuspendBoundsUpdatesStateChanging(EventArgs.Empty);
            m_suspendBoundsCount--;
            if (m_suspendBoundsCount == 0)
            {
                OnSuspendBoundsUpdatesStateChanged(EventArgs.Empty);
                // The deferred layout runs only if something asked for one during the suspension.
                if (m_boundsDirty) UpdateAllBounds();
            }
        }

        /// <summary>The room the first column keeps left of a cell's contents for the tree.</summary>
        public int GetReservedWidth(CyTableViewCell cell)
        {
            // Only first-column cells, or cells spanning all columns, keep tree room; other cells
            // return 0.
            if (cell.OwningRow == null || (cell.ColumnIndex != 0 && false == cell.SpansAllColumns)) return 0;
            CyTableViewRow row = cell.OwningRow;
            int width = TreeLevelWidth(row);
            // The same terms as LayoutTreeParts, so a change there must be matched here. Example:
            // level 2, Indent 19, plus/minus shown and a check box gives 38 + 19 + 16 = 73.
            if (ShowPlusMinus && (row.ParentRow != null || ShowRootPlusMinus) && HasTree()) width += Indent;
            if (row.ShowCheckBox) width += CHECK_BOX_SIZE + 3;
            if (m_images != null && row.ImageIndex >= 0 && row.ImageIndex < m_images.Count) width += m_images.ImageSize.Width + 3;
            return width;
        }

        private int TreeLevelWidth(CyTableViewRow row)
        {
            // Top-level rows are level 0 and get no indent from this part.
            return row.Level * Indent;
        }

        private bool HasTree()
        {
            // True as soon as a row enumerated by Rows has children. Plus/minus room is then kept
            // for every row, leaves included.
            foreach (CyTableViewRow row in m_rows)
            {
                if (false == row.IsLeaf) return true;
            }
            return false;
        }

        /// <summary>Lays out every displayed row, column, header and cell, then the scroll bars.</summary>
        public void UpdateAllBounds()
        {
            // Mono lays the control out while the constructor adds the scroll bars, before the
            // resizer is set: the first layout waits for it.
            if (BoundsUpdatesSuspended || IsDisposed || m_resizer == null)
            {
                m_boundsDirty = true;
                return;
            }
            // Cleared before the work, so a layout asked for during this pass is not lost.
            m_boundsDirty = false;

            using (Graphics g = CreateGraphics())
            {
                // Row heights and column widths come first, because everything below reads
                // row.Height and column.BoundsWidth.
                m_resizer.UpdateRowHeightsAndColumnWidthsInternal(g);
            }

            // columns and their headers
            m_columnHeadersHeight = 0;
            if (ColumnHeadersVisible)
            {
                // The header row is at least DefaultHeight high and grows to the tallest header:
                // preferred content height + vertical padding + 2. A header 15 high with padding
                // 1+1 needs 19.
                m_columnHeadersHeight = CyTableViewRow.DefaultHeight;
                using (Graphics g = CreateGraphics())
                {
                    foreach (CyTableViewColumn column in m_columns)
                    {
                        if (column.Visible && column.HeaderCell != null)
                        {
                            CyTableViewStyle s = column.HeaderCell.InheritedStyle;
                            Size pref = column.HeaderCell.GetPrefferedContentSize(g, column.BoundsWidth, -1, s);
                            m_columnHeadersHeight = Math.Max(m_columnHeadersHeight, pref.Height + s.Padding.Vertical + 2);
                        }
                    }
                }
            }
            int x = 0;
            foreach (CyTableViewColumn column in m_columns)
            {
                // Hidden columns get zero width at the current x, so they keep a position but take
                // no room.
                int w = column.Visible ? column.BoundsWidth : 0;
                column.SetBounds(x, 0, w, m_columnHeadersHeight);
                if (column.HeaderCell != null)
                {
                    // Keeps the header's column index in step with its column after columns move.
                    column.HeaderCell.ColumnIndex = column.Index;
                    column.HeaderCell.SetBounds(x, 0, w, m_columnHeadersHeight);
                    LayoutContents(column.HeaderCell, new Rectangle(x, 0, w, m_columnHeadersHeight), 0);
                }
                x += w;
            }
            int worldWidth = x;
            // The corner cell is 0 wide when row headers are hidden, so HitTest and painting skip
            // it.
            m_topLeftHeaderCell.SetBounds(0, 0, RowHeadersVisible ? RowHeadersWidth : 0, m_columnHeadersHeight);
            LayoutContents(m_topLeftHeaderCell, m_topLeftHeaderCell.Bounds, 0);

            // rows: frozen rows below the headers, the others in the scrolled area
            int frozenY = m_columnHeadersHeight;
            int y = 0;
            foreach (CyTableViewRow row in GetAllRows())
            {
                // Hidden rows and rows under a collapsed parent get no new bounds and take no
                // height.
                if (false == row.Visible || row.AncestorCollapsed) continue;
                int h = row.Height;
                int top = row.Frozen ? frozenY : y;
                row.SetBounds(0, top, worldWidth, h);
                LayoutRow(row, top, h, worldWidth);
                if (row.Frozen) frozenY += h;
                else y += h;
            }
            // Both sizes are set before UpdateScrollBars, which reads them.
            m_frozenRowsHeight = frozenY - m_columnHeadersHeight;
            m_worldSize = new Size(worldWidth, y);

            // Scroll bars come after the sizes are known. Then the editing control is moved to the
            // current cell's new place before the repaint.
            UpdateScrollBars();
            if (IsCurrentCellInEditMode && CurrentCell is ICyTableViewEditingCell)
            {
                ((ICyTableViewEditingCell)CurrentCell).PositionEditingControl();
            }
            Invalidate();
        }

        private void LayoutRow(CyTableViewRow row, int top, int height, int worldWidth)
        {
            if (row.HeaderCell != null)
            {
                row.HeaderCell.SetBounds(0, top, RowHeadersVisible ? RowHeadersWidth : 0, height);
                LayoutContents(row.HeaderCell, row.HeaderCell.Bounds, 0);
            }
            foreach (CyTableViewCell cell in row.Cells)
            {
                // Cells whose column index is outside Columns get no bounds.
                if (cell.ColumnIndex < 0 || cell.ColumnIndex >= m_columns.Count) continue;
                CyTableViewColumn column = m_columns[cell.ColumnIndex];
                // A spanning cell reaches from its column's left edge to the right end of the
                // world, and the row's later cells are skipped.
                int width = cell.SpansAllColumns ? worldWidth - column.Left : column.BoundsWidth;
                UpdateCellBounds(cell, row.Level, column.Left, top, width, height);
                if (cell.SpansAllColumns) break;
            }
        }

        /// <summary>
        /// Places a cell and its contents; in the first column (or spanning all) the row's tree
        /// parts for its level come first.
        /// </summary>
        private void UpdateCellBounds(CyTableViewCell cell, int level, int x, int y, int width, int height)
        {
            Rectangle bounds = new Rectangle(x, y, width, height);
            cell.SetBounds(x, y, width, height);
            int reserved = 0;
            if (cell.OwningRow != null && (cell.ColumnIndex == 0 || cell.SpansAllColumns))
            {
                // The tree parts take the left part of the cell, and LayoutContents starts the
                // content after their width.
                reserved = LayoutTreeParts(cell.OwningRow, level, bounds);
            }
            LayoutContents(cell, bounds, reserved);
        }

        /// <summary>Places the plus/minus sign, check box and image of a row; returns the width they take.</summary>
        private int LayoutTreeParts(CyTableViewRow row, int level, Rectangle bounds)
        {
            // Example: cell left 0, level 1, Indent 19 gives x = 19. The sign starts at 24, 9
            // wide, and x moves to 38; the check box starts at 39, x moves to 54; a 16-wide image
            // starts at 55, x moves to 74; the method returns 74.
            int x = bounds.Left + level * Indent;
            int midY = bounds.Top + bounds.Height / 2;
            if (ShowPlusMinus && (row.ParentRow != null || ShowRootPlusMinus) && HasTree())
            {
                // Leaves get a zero-size sign but x still moves by Indent, so leaf content lines
                // up with the content of rows that have children.
                row.SetPlusMinusBounds(x + (Indent - PLUS_MINUS_SIZE) / 2, midY - PLUS_MINUS_SIZE / 2, row.IsLeaf ? 0 : PLUS_MINUS_SIZE, row.IsLeaf ? 0 : PLUS_MINUS_SIZE);
                x += Indent;
            }
            else
            {
                // Parts not shown get zero-size bounds, so Contains tests in HitTest fail on them
                // and painting skips them.
                row.SetPlusMinusBounds(x, midY, 0, 0);
            }
            if (row.ShowCheckBox)
            {
                row.SetCheckBoxBounds(x + 1, midY - CHECK_BOX_SIZE / 2, CHECK_BOX_SIZE, CHECK_BOX_SIZE);
                x += CHECK_BOX_SIZE + 3;
            }
            else
            {
                row.SetCheckBoxBounds(x, midY, 0, 0);
            }
            if (m_images != null && row.ImageIndex >= 0 && row.ImageIndex < m_images.Count)
            {
                Size size = m_images.ImageSize;
                row.SetImageBounds(x + 1, midY - size.Height / 2, size.Width, size.Height);
                x += size.Width + 3;
            }
            else
            {
                row.SetImageBounds(x, midY, 0, 0);
            }
            return x - bounds.Left;
        }

        private void LayoutContents(CyTableViewCell cell, Rectangle bounds, int reserved)
        {
            CyTableViewStyle style = cell.InheritedStyle;
            Padding pad = style != null ? style.Padding : Padding.Empty;
            // Content = bounds minus reserved tree room and padding, clamped at zero size. Bounds
            // (0,0,100,20), reserved 38 and padding (2,1,2,1) give (40,1,60,18).
            Rectangle content = new Rectangle(bounds.Left + reserved + pad.Left, bounds.Top + pad.Top,
                Math.Max(0, bounds.Width - reserved - pad.Horizontal), Math.Max(0, bounds.Height - pad.Vertical));
            if (cell.ShowErrors && false == string.IsNullOrEmpty(cell.ErrorText))
            {
                Size icon = CyTableViewCell.ErrorImageSize;
                Rectangle err = CyBasic.AlignRectOnRect(new Rectangle(Point.Empty, icon), content,
                    cell.ErrorIconAlignment == CyErrorIconAlignment.Left ? ContentAlignment.MiddleLeft : ContentAlignment.MiddleRight);
                cell.SetErrorBounds(err.X, err.Y, err.Width, err.Height);
                // The icon is aligned inside the content area, which then loses the icon width
                // plus 2 pixels.
                content.Width = Math.Max(0, content.Width - icon.Width - 2);
                // A left-aligned icon sits at the content's left edge, so the content also moves
                // right past it. A right-aligned icon leaves the x alone.
                if (err.X <= content.X + 1)
                {
                    content.X += icon.Width + 2;
                }
            }
            else
            {
                // Without an error, the error bounds are empty at the content's right edge and
                // never hit.
                cell.SetErrorBounds(content.Right, content.Top, 0, 0);
            }
            cell.SetContentBounds(content.X, content.Y, content.Width, content.Height);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Every layout event of the control runs the full table layout.
            UpdateAllBounds();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Only the default cell style follows the control font. Its StyleChanged handler then
            // lays the table out through DefaultStyleChanged.
            m_defaultCellStyle.Font = Font;
        }


        /// <summary>The size a cell wants for the given width and height limits (-1 for none).</summary>
        public Size GetPrefferedSize(CyTableViewCell cell, Graphics g, int widthRestriction, int heightRestriction)
        {
            CyTableViewStyle style = cell.InheritedStyle;
            int reserved = GetReservedWidth(cell);
            // Limits shrink by tree room and padding but stay at least 1; -1 means no limit. A
            // width limit of 100 with 38 reserved and padding 4 leaves 58 for content.
            Size content = cell.GetPrefferedContentSize(g, widthRestriction < 0 ? -1 : Math.Max(1, widthRestriction - reserved - style.Padding.Horizontal),
                heightRestriction < 0 ? -1 : Math.Max(1, heightRestriction - style.Padding.Vertical), style);
            // Room for the error icon depends on the table's ShowCellErrors and the cell's error
            // text.
            int error = ShowCellErrors && false == string.IsNullOrEmpty(cell.ErrorText) ? CyTableViewCell.ErrorImageSize.Width + 2 : 0;
            // The result adds back tree room, padding and error icon, plus 1 pixel on each axis.
            return new Size(content.Width + reserved + style.Padding.Horizontal + error + 1, content.Height + style.Padding.Vertical + 1);
        }

        #endregion

        #region Scrolling

        /// <summary>Raised when the scrolled area moves.</summary>
        private void UpdateScrollBars()
        {
            Size client = ClientSize;
            int left = RowHeadersVisible ? RowHeadersWidth : 0;
            int top = m_columnHeadersHeight + m_frozenRowsHeight;
            bool v = false, h = false;
            if (ShowScrollbars)
            {
                // Two passes, because one bar can steal the room that makes the other necessary.
                // Rows that fit exactly, with too-wide columns, show the horizontal bar in pass
                // one; pass two then finds the rows no longer fit and shows the vertical bar.
                for (int i = 0; i < 2; i++)
                {
                    v = m_worldSize.Height > client.Height - top - (h ? m_hScroll.Height : 0);
                    h = m_worldSize.Width > client.Width - left - (v ? m_vScroll.Width : 0);
                }
            }
            m_vScroll.Visible = v;
            m_hScroll.Visible = h;
            Rectangle data = ScrollControlClientRectangle;
            if (v)
            {
                // Each bar keeps clear of the corner the other bar takes.
                m_vScroll.SetBounds(client.Width - m_vScroll.Width, 0, m_vScroll.Width, client.Height - (h ? m_hScroll.Height : 0));
                // Maximum is the world size - 1 and LargeChange is the visible size, so the user
                // can reach at most world - data. With 500 high rows and a data area of 180 that
                // is 499 - 180 + 1 = 320.
                m_vScroll.Maximum = Math.Max(0, m_worldSize.Height - 1);
                m_vScroll.LargeChange = Math.Max(1, data.Height);
                m_vScroll.SmallChange = Math.Max(1, CyTableViewRow.DefaultHeight);
            }
            if (h)
            {
                m_hScroll.SetBounds(0, client.Height - m_hScroll.Height, client.Width - (v ? m_vScroll.Width : 0), m_hScroll.Height);
                m_hScroll.Maximum = Math.Max(0, m_worldSize.Width - 1);
                m_hScroll.LargeChange = Math.Max(1, data.Width);
                m_hScroll.SmallChange = 20;
            }
            // Clamps the old scroll position to the new sizes, so a shrunken table doesn't stay
            // scrolled past its end.
            SetScrollPosition(m_scroll);
        }

        private void SetScrollPosition(Point pt)
        {
            Rectangle data = ScrollControlClientRectangle;
            int maxX = Math.Max(0, m_worldSize.Width - data.Width);
            int maxY = Math.Max(0, m_worldSize.Height - data.Height);
            // Example: world 500 high, data 180: y is kept within 0..320, so asking for 400
            // scrolls to 320.
            Point p = new Point(Math.Max(0, Math.Min(pt.X, maxX)), Math.Max(0, Math.Min(pt.Y, maxY)));
            if (false == m_vScroll.Visible) p.Y = 0;
            if (false == m_hScroll.Visible) p.X = 0;
            // The bar's value is also capped at its Maximum.
            if (m_vScroll.Visible && m_vScroll.Value != p.Y) m_vScroll.Value = Math.Min(p.Y, m_vScroll.Maximum);
            if (m_hScroll.Visible && m_hScroll.Value != p.X) m_hScroll.Value = Math.Min(p.X, m_hScroll.Maximum);
            // Only a real move repositions the editor and repaints.
            if (p != m_scroll)
            {
                m_scroll = p;
                if (IsCurrentCellInEditMode && CurrentCell is ICyTableViewEditingCell)
                {
                    ((ICyTableViewEditingCell)CurrentCell).PositionEditingControl();
                }
                Invalidate();
            }
        }

        /// <summary>Scrolls so that the cell is shown, placed as position asks.</summary>
        public void EnsureCellVisible(CyTableViewCell cell, CyScrollPosition position)
        {
            // Lays out at once, even inside a suspension, because the cell's bounds must be
            // current to scroll to them.
            if (BoundsUpdatesSuspended || m_boundsDirty)
            {
                UpdateAllBoundsNow();
            }
            // Client cells never move with scrolling, so there is nothing to do.
            if (cell.CoordinateSystem == CyCoordinateSystem.Client) return;
            Rectangle data = ScrollControlClientRectangle;
            Rectangle b = cell.Bounds;
            Point p = m_scroll;
            bool vertical = cell.CoordinateSystem == CyCoordinateSystem.World || cell.CoordinateSystem == CyCoordinateSystem.HFrozen;
            bool horizontal = cell.CoordinateSystem == CyCoordinateSystem.World || cell.CoordinateSystem == CyCoordinateSystem.VFrozen;
            if (vertical)
            {
                // Top and Bottom positions always align the cell to that edge. Other positions
                // scroll the least needed: up when the cell starts above the view, down when it
                // ends below it.
                if (position == CyScrollPosition.Top || position == CyScrollPosition.TopLeft || position == CyScrollPosition.TopRight) p.Y = b.Top;
                else if (position == CyScrollPosition.Bottom || position == CyScrollPosition.BottomLeft || position == CyScrollPosition.BottomRight) p.Y = b.Bottom - data.Height;
                else if (b.Top < p.Y) p.Y = b.Top;
                else if (b.Bottom > p.Y + data.Height) p.Y = b.Bottom - data.Height;
            }
            if (horizontal)
            {
                if (position == CyScrollPosition.Left || position == CyScrollPosition.TopLeft || position == CyScrollPosition.BottomLeft) p.X = b.Left;
                else if (position == CyScrollPosition.Right || position == CyScrollPosition.TopRight || position == CyScrollPosition.BottomRight) p.X = b.Right - data.Width;
                else if (b.Left < p.X) p.X = b.Left;
                else if (b.Right > p.X + data.Width) p.X = Math.Min(b.Left, b.Right - data.Width);
            }
            SetScrollPosition(p);
        }

        private void UpdateAllBoundsNow()
        {
            int suspended = m_suspendBoundsCount;
            // The count is cleared only for this call, and the suspend state events are not
            // raised.
            m_suspendBoundsCount = 0;
            UpdateAllBounds();
            m_suspendBoundsCount = suspended;
            // While still suspended the layout stays marked dirty, so ResumeBoundsUpdates lays out
            // again at its end.
            m_boundsDirty = suspended > 0;
        }

        public void ScrollToBottom(CyTableViewCell cell)
        {
            EnsureCellVisible(cell, CyScrollPosition.Bottom);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (m_vScroll.Visible)
            {
                // Each 120 of wheel delta scrolls 3 rows of DefaultHeight, up for positive delta.
                // Integer division makes a delta under 120, such as 60, scroll nothing.
                SetScrollPosition(new Point(m_scroll.X, m_scroll.Y - e.Delta / 120 * 3 * CyTableViewRow.DefaultHeight));
            }
        }

        #endregion

        #region Painting

        /// <summary>Redraws the part of the table the element covers.</summary>
        public void Invalidate(CyTableViewElement element)
        {
            if (element == null) return;
            Rectangle r = element.ClientBounds();
            // Grown by a pixel each way so borders drawn on the edge are repainted too.
            r.Inflate(1, 1);
            if (element is CyTableViewCell && ((CyTableViewCell)element).OwningRow != null)
            {
                // For a cell in a row, the whole width of its row band is also repainted.
                r = Rectangle.Union(r, RectangleToClient(new Rectangle(0, element.Top, m_worldSize.Width, element.Bounds.Height), element.CoordinateSystem));
            }
            Invalidate(r);
        }

        public void Invalidate(IEnumerable<CyTableViewElement> elements)
        {
            foreach (CyTableViewElement element in elements)
            {
                Invalidate(element);
            }
        }

        private Rectangle RowHeaderArea()
        {
            return new Rectangle(0, 0, RowHeadersVisible ? RowHeadersWidth : 0, ClientSize.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle data = ScrollControlClientRectangle;
            int headerLeft = RowHeadersVisible ? RowHeadersWidth : 0;

            // scrolled rows
            PaintRows(g, data, false);
            // frozen rows
            PaintRows(g, new Rectangle(data.Left, m_columnHeadersHeight, data.Width, m_frozenRowsHeight), true);

            // column headers
            if (ColumnHeadersVisible)
            {
                Rectangle clip = new Rectangle(headerLeft, 0, data.Width, m_columnHeadersHeight);
                // The header clip starts right of the row headers and is as wide as the data area,
                // so scrolled headers don't draw over the corner or the vertical bar.
                g.SetClip(clip);
                foreach (CyTableViewColumn column in m_columns)
                {
                    if (column.Visible && column.HeaderCell != null) PaintCell(g, column.HeaderCell, clip);
                }
                g.ResetClip();
            }
            // row headers
            if (RowHeadersVisible)
            {
                Rectangle clip = new Rectangle(0, data.Top, headerLeft, data.Height);
                g.SetClip(clip);
                foreach (CyTableViewRow row in GetAllRows(CyTableViewStates.Visible, CyTableViewStates.AncestorCollapsed))
                {
                    // Frozen rows' headers are skipped here; this clip starts at data.Top, below
                    // them.
                    if (false == row.Frozen && row.HeaderCell != null) PaintCell(g, row.HeaderCell, clip);
                }
                g.ResetClip();
                // The corner cell is drawn last and only when both header bands show.
                if (ColumnHeadersVisible) PaintCell(g, m_topLeftHeaderCell, new Rectangle(0, 0, headerLeft, m_columnHeadersHeight));
            }
        }

        private void PaintRows(Graphics g, Rectangle clip, bool frozen)
        {
            if (clip.Width <= 0 || clip.Height <= 0) return;
            g.SetClip(clip);
            foreach (CyTableViewRow row in GetAllRows(CyTableViewStates.Visible, CyTableViewStates.AncestorCollapsed))
            {
                // Rows are visited in display order, so within one band their client tops grow.
                // After the first row below the clip, no later row can show, hence the break.
                if (row.Frozen != frozen) continue;
                Rectangle rowClient = row.ClientBounds();
                if (rowClient.Bottom < clip.Top) continue;
                if (rowClient.Top > clip.Bottom) break;
                foreach (CyTableViewCell cell in row.Cells)
                {
                    if (cell.ColumnIndex < 0 || cell.ColumnIndex >= m_columns.Count || false == m_columns[cell.ColumnIndex].Visible) continue;
                    PaintCell(g, cell, clip);
                    // A spanning cell covers the rest of the row, so the row's later cells are not
                    // painted.
                    if (cell.SpansAllColumns) break;
                }
                // Tree parts are drawn after the cells, so they lie on top of the first cell's
                // background.
                PaintTreeParts(g, row);
            }
            g.ResetClip();
        }

        /// <summary>Draws the cell with its own coordinates mapped onto the client area.</summary>
        private void PaintCell(Graphics g, CyTableViewCell cell, Rectangle clip)
        {
            Rectangle client = cell.ClientBounds();
            if (false == client.IntersectsWith(clip) || client.Width <= 0 || client.Height <= 0) return;
            GraphicsState state = g.Save();
            Point o = Offset(cell.CoordinateSystem);
            // The cell paints in its own coordinate system: the transform maps it to client
            // pixels, and the clip is shifted the other way to match.
            g.TranslateTransform(o.X, o.Y);
            Rectangle cellClip = clip;
            cellClip.Offset(-o.X, -o.Y);
            cell.Paint(g, cellClip);
            g.Restore(state);
        }

        /// <summary>Tree lines, plus/minus sign, check box and image of a row.</summary>
        private void PaintTreeParts(Graphics g, CyTableViewRow row)
        {
            if (m_columns.Count == 0 || false == m_columns[0].Visible) return;
            GraphicsState state = g.Save();
            Point o = Offset(row.CoordinateSystem);
            g.TranslateTransform(o.X, o.Y);
            // Everything is clipped to the first column of this row, so lines and signs never
            // spill into other columns.
            Rectangle clip = new Rectangle(m_columns[0].Left, row.Top, m_columns[0].BoundsWidth, row.Bounds.Height);
            g.IntersectClip(clip);

            bool tree = HasTree() && Indent > 0;
            int midY = row.Top + row.Bounds.Height / 2;
            if (ShowLines && tree && (row.ParentRow != null || ShowRootLine))
            {
                using (Pen pen = new Pen(LineColor) { DashStyle = LineStyle })
                {
                    // The line sits at the middle of the row's own level slot and runs half an
                    // Indent right, towards the sign or content.
                    int x = m_columns[0].Left + TreeLevelWidth(row) + Indent / 2;
                    g.DrawLine(pen, x, midY, x + Indent / 2, midY);
                    CyTableViewRowCollection siblings = row.OwningCollection;
                    bool last = siblings == null || siblings.GetNextItem(row) == null;
                    bool first = row.ParentRow == null && siblings != null && siblings.IndexOf(row) == 0;
                    // The vertical line starts at mid-row for the first top-level row and ends at
                    // mid-row for a last sibling; otherwise it runs the full row height to join
                    // its neighbours.
                    g.DrawLine(pen, x, first ? midY : row.Top, x, last ? midY : row.Bottom);
                    // Each ancestor that has a later sibling gets a full-height line at its own
                    // level, so the branch to that sibling passes through this row.
                    for (CyTableViewRow p = row.ParentRow; p != null; p = p.ParentRow)
                    {
                        CyTableViewRowCollection ps = p.OwningCollection;
                        if (ps != null && ps.GetNextItem(p) != null)
                        {
                            int px = m_columns[0].Left + TreeLevelWidth(p) + Indent / 2;
                            g.DrawLine(pen, px, row.Top, px, row.Bottom);
                        }
                    }
                }
            }
            Rectangle pm = row.PlusMinusSignBounds;
            if (pm.Width > 0)
            {
                g.FillRectangle(SystemBrushes.Window, pm);
                g.DrawRectangle(SystemPens.ControlDark, pm);
                int cy = pm.Top + pm.Height / 2, cx = pm.Left + pm.Width / 2;
                g.DrawLine(SystemPens.ControlText, pm.Left + 2, cy, pm.Right - 2, cy);
                // The horizontal bar is always drawn; a collapsed row also gets the vertical bar,
                // turning minus into plus.
                if (false == row.Expanded) g.DrawLine(SystemPens.ControlText, cx, pm.Top + 2, cx, pm.Bottom - 2);
            }
            if (row.CheckBoxBounds.Width > 0) row.DrawCheckBox(g, clip);
            if (row.ImageBounds.Width > 0) row.DrawImage(g, clip);
            g.Restore(state);
        }

        #endregion

        #region Hit testing and the mouse

        /// <summary>The element under a client point.</summary>
        public CyHitTestInfo HitTest(Point clientPt, CyHitTestSource source)
        {
            Rectangle data = ScrollControlClientRectangle;
            int headerLeft = RowHeadersVisible ? RowHeadersWidth : 0;
            // The header band is tested first. Its points never reach rows, even when a row lies
            // under it.
            if (ColumnHeadersVisible && clientPt.Y < m_columnHeadersHeight)
            {
                if (clientPt.X < headerLeft) return new CyHitTestInfo(CyHitTestType.TopLeftHeader, source, null, null, m_topLeftHeaderCell);
                foreach (CyTableViewColumn column in m_columns)
                {
                    CyTableViewColumnHeaderCell header = column.HeaderCell;
                    if (header == null || false == column.Visible) continue;
                    Point pt = PointFromClient(clientPt, header.CoordinateSystem);
                    // The border halo is tested before the header body, so a point near a border
                    // of a resizable column counts as the border.
                    if (header.IsHittingRightBorder(RESIZE_HALO, pt) && column.Resizable)
                        return new CyHitTestInfo(CyHitTestType.ColumnHeaderRightBorder, source, column, null, header);
                    if (header.Bounds.Contains(pt))
                        return new CyHitTestInfo(CyHitTestType.ColumnHeader, source, column, null, header);
                }
                return new CyHitTestInfo(CyHitTestType.None, source, null, null, null);
            }

            foreach (CyTableViewRow row in GetAllRows(CyTableViewStates.Visible, CyTableViewStates.AncestorCollapsed))
            {
                Rectangle rowClient = row.ClientBounds();
                if (clientPt.Y < rowClient.Top || clientPt.Y >= rowClient.Bottom) continue;
                // Scrolled rows count only inside the data area, so a row scrolled under the
                // headers or frozen rows can't catch the point.
                if (false == row.Frozen && (clientPt.Y < data.Top || clientPt.Y >= data.Bottom)) continue;
                if (clientPt.X < headerLeft)
                {
                    return new CyHitTestInfo(CyHitTestType.RowHeader, source, null, row, row.HeaderCell);
                }
                Point pt = PointFromClient(clientPt, row.CoordinateSystem);
                // Sign and check box are tested before the cells they overlap, so those clicks
                // toggle instead of selecting the cell.
                if (row.PlusMinusSignBounds.Contains(pt)) return new CyHitTestInfo(CyHitTestType.PlusMinusSign, source, null, row, null);
                if (row.CheckBoxBounds.Contains(pt)) return new CyHitTestInfo(CyHitTestType.RowCheckBox, source, null, row, null);
                foreach (CyTableViewCell cell in row.Cells)
                {
                    if (cell.ColumnIndex < 0 || cell.ColumnIndex >= m_columns.Count) continue;
                    Point cpt = PointFromClient(clientPt, cell.CoordinateSystem);
                    if (false == cell.Visible || false == cell.Bounds.Contains(cpt)) continue;
                    CyTableViewColumn column = m_columns[cell.ColumnIndex];
                    // Inside a cell the order is image, error icon, contents, then the rest of the
                    // cell, so smaller parts win over the parts holding them.
                    if (row.ImageBounds.Contains(cpt)) return new CyHitTestInfo(CyHitTestType.RowImage, source, column, row, cell);
                    if (cell.ShowErrors && cell.ErrorBounds.Contains(cpt)) return new CyHitTestInfo(CyHitTestType.CellErrorIcon, source, column, row, cell);
                    if (cell.ContentBounds.Contains(cpt)) return new CyHitTestInfo(CyHitTestType.CellContents, source, column, row, cell);
                    return new CyHitTestInfo(CyHitTestType.Cell, source, column, row, cell);
                }
                // The point is in the row's band but over no cell: None, still with the row.
                return new CyHitTestInfo(CyHitTestType.None, source, null, row, null);
            }
            return new CyHitTestInfo(CyHitTestType.None, source, null, null, null);
        }

        private CyTableViewElement ElementOf(CyHitTestInfo info)
        {
            // Cell hits go to the cell; hits without a cell, such as sign or check box, go to the
            // row.
            if (info.Cell != null) return info.Cell;
            return info.Row;
        }

        private CyTableViewMouseEventArgs MakeArgs(MouseEventArgs e, CyHitTestInfo info)
        {
            return new CyTableViewMouseEventArgs(info, e.Button, e.Clicks, e.X, e.Y, e.Delta);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes focus on a press unless focus is already inside, as in an editing control.
            if (false == Focused && false == ContainsFocus) Focus();
            CyHitTestInfo info = HitTest(e.Location, CyHitTestSource.Mouse);
            m_mouseDownPt = e.Location;
            m_mouseDownInfo = info;
            m_dragStarted = false;
            CyTableViewMouseEventArgs args = MakeArgs(e, info);
            if (info.Type == CyHitTestType.ColumnHeaderRightBorder && e.Button == MouseButtons.Left)
            {
                m_resizingColumn = true;
                m_resizeHeader = (CyTableViewHeaderCell)info.Cell;
                m_resizeStart = e.X;
                m_resizeStartSize = info.Column.BoundsWidth;
                // Capture keeps mouse moves coming while the drag leaves the control, until
                // OnMouseUp releases it.
                Capture = true;
                // A resize press raises no element or table MouseDown.
                return;
            }
            if (IsCurrentCellInEditMode && info.Cell != CurrentCell)
            {
                // When the edit's value is refused, the press is swallowed, so the edited cell
                // keeps both focus and edit.
                if (false == EndEdit()) return;
            }
            CyTableViewElement element = ElementOf(info);
            if (element != null) element.RaiseEvent(CyTableViewElement.CyElementMouseEvent.MouseDown, args);
            OnMouseDownTable(args);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_resizingColumn)
            {
                CyTableViewColumn column = m_columns[m_resizeHeader.ColumnIndex];
                // New width = start width + drag distance, at least MinWidth. Start 100, press at
                // x 200, move to 170 gives 70.
                column.Width = Math.Max(column.MinWidth, m_resizeStartSize + e.X - m_resizeStart);
                return;
            }
            CyHitTestInfo info = HitTest(e.Location, CyHitTestSource.Mouse);
            Cursor = info.Type == CyHitTestType.ColumnHeaderRightBorder ? Cursors.VSplit : Cursors.Default;
            CyTableViewElement element = ElementOf(info);
            // Leave is raised on the old element before Enter on the new one. Cell-level events
            // follow only for cells.
            if (element != m_mouseElement)
            {
                if (m_mouseElement != null)
                {
                    m_mouseElement.RaiseEvent(CyTableViewElement.CyElementEvent.MouseLeave);
                    CyTableViewCell left = m_mouseElement as CyTableViewCell;
                    if (left != null) OnCellMouseLeave(new CyTableViewCellEventArgs(left));
                }
                m_mouseElement = element;
                m_hoverInfo = info;
                if (element != null)
                {
                    element.RaiseEvent(CyTableViewElement.CyElementEvent.MouseEnter);
                    CyTableViewCell entered = element as CyTableViewCell;
                    if (entered != null)
                    {
                        OnCellMouseEnter(new CyTableViewCellEventArgs(entered));
                    }
                }
            }
            m_hoverInfo = info;
            CyTableViewMouseEventArgs args = MakeArgs(e, info);
            if (element != null) element.RaiseEvent(CyTableViewElement.CyElementMouseEvent.MouseMove, args);
            if (info.Cell != null) OnCellMouseMove(new CyTableViewCellEventArgs(info.Cell));

            // A drag starts once a left press that hit a row moves past half the system drag size
            // on either axis, and only once per press.
            if (e.Button == MouseButtons.Left && m_mouseDownInfo != null && false == m_dragStarted && m_mouseDownInfo.Row != null &&
                (Math.Abs(e.X - m_mouseDownPt.X) > SystemInformation.DragSize.Width / 2 || Math.Abs(e.Y - m_mouseDownPt.Y) > SystemInformation.DragSize.Height / 2))
            {
                m_dragStarted = true;
                OnItemDrag(new CyTableViewItemDragEventArgs(e.Button, m_mouseDownInfo));
            }
        }

        /// <summary>Shows the tool tip of the cell the mouse entered.</summary>
        private void StartHoverInfo()
        {
            UpdateHoverInfo();
        }

        /// <summary>
        /// Shows the error text over a cell's error icon, else the cell's tool tip; the tip is only
        /// set again when its text changes, so it does not flicker while the mouse moves.
        /// </summary>
        private void UpdateHoverInfo()
        {
            // Over an error icon the error text is shown, elsewhere the cell's tool tip if
            // ShowCellToolTips is set.
            CyTableViewCell cell = m_hoverInfo != null ? m_hoverInfo.Cell : null;
            string text = null;
            if (cell != null)
            {
                if (m_hoverInfo.Type == CyHitTestType.CellErrorIcon && false == string.IsNullOrEmpty(cell.ErrorText)) text = cell.ErrorText;
                else if (ShowCellToolTips) text = cell.ToolTipText;
            }
            // An empty text clears the tip by passing null.
            if ((text ?? string.Empty) != m_toolTip.GetToolTip(this)) m_toolTip.SetToolTip(this, string.IsNullOrEmpty(text) ? null : text);
        }

        private void ResetHoverInfo()
        {
            m_hoverInfo = null;
            // Drops the hover hit and any shown tip at once.
            m_toolTip.SetToolTip(this, null);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (m_mouseElement != null)
            {
                m_mouseElement.RaiseEvent(CyTableViewElement.CyElementEvent.MouseLeave);
                CyTableViewCell left = m_mouseElement as CyTableViewCell;
                if (left != null) OnCellMouseLeave(new CyTableViewCellEventArgs(left));
                m_mouseElement = null;
            }
            // Resets the cursor, which may still be the split cursor from a header border.
            Cursor = Cursors.Default;
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            if (m_mouseElement != null) m_mouseElement.RaiseEvent(CyTableViewElement.CyElementEvent.MouseHover);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (m_resizingColumn)
            {
                // Ends the column resize. The release raises no element or table MouseUp.
                m_resizingColumn = false;
                Capture = false;
                return;
            }
            CyHitTestInfo info = HitTest(e.Location, CyHitTestSource.Mouse);
            CyTableViewMouseEventArgs args = MakeArgs(e, info);
            CyTableViewElement element = ElementOf(info);
            if (element != null) element.RaiseEvent(CyTableViewElement.CyElementMouseEvent.MouseUp, args);
            OnMouseUpTable(args);
            if (e.Button == MouseButtons.Right)
            {
                // The right-button release raises the request first, then hands the same args to
                // the displayer.
                OnContextMenuRequested(args);
                if (m_contextMenuDisplayer != null) m_contextMenuDisplayer.Display(args);
            }
        }

        /// <summary>
        /// The control's MouseClick is held back here and raised by OnMouseClickedTable, only when
        /// the mouse went up on what it went down on.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // A press that became a drag ends without a click.
            if (m_dragStarted) return;
            CyHitTestInfo info = HitTest(e.Location, CyHitTestSource.Mouse);
            CyTableViewMouseEventArgs args = MakeArgs(e, info);
            if (e.Button == MouseButtons.Left)
            {
                // Left clicks are checked in order: plus/minus, row check box, sortable header.
                // The first that applies ends the check.
                if (TogglePlusMinus(args))
                {
                    return;
                }
                if (info.Type == CyHitTestType.RowCheckBox && info.Row != null && false == Locked)
                {
                    info.Row.Checked = !info.Row.Checked;
                    return;
                }
                if (info.Type == CyHitTestType.ColumnHeader && info.Column != null && info.Column.SortAutomatically &&
                    ((CyTableViewHeaderCell)info.Cell).ClickHereCausesSort(e.Location))
                {
                    // Clicking the sorted column while Ascending sorts Descending; any other
                    // state, or another column, sorts Ascending.
                    Sort(info.Column, m_sortedColumn == info.Column && m_sortOrder == CyTableViewSortDirection.Ascending
                        ? CyTableViewSortDirection.Descending : CyTableViewSortDirection.Ascending);
                }
            }
            OnMouseClickedTable(args);
        }

        /// <summary>Raises the control's MouseClick and moves the current cell and selection to the click.</summary>
        protected virtual void OnMouseClick(CyTableViewMouseEventArgs e, Keys modifiers)
        {
            base.OnMouseClick(e);
            // The navigator moves the current cell first, so the OnEnter check below sees the cell
            // as it is after the click.
            m_navigator.OnMouseClick(e, modifiers);
            // OnEnter: a click on the current cell begins its edit too (entering another cell
            // already has).
            if (e.Button == MouseButtons.Left && e.Info.Cell != null && e.Info.Cell == CurrentCell && false == IsCurrentCellInEditMode &&
                (CellEditMode & CyTableViewEditModes.OnEnter) != 0)
            {
                BeginEdit(true);
            }
            // The selector updates after the navigator and any edit start.
            if (m_selector != null) m_selector.OnMouseClick(e, modifiers);
        }

        /// <summary>Expands or collapses the row when the click hit its plus/minus sign.</summary>
        private bool TogglePlusMinus(CyTableViewMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || e.Info.Type != CyHitTestType.PlusMinusSign || e.Info.Row == null)
            {
                return false;
            }
            // Toggling Expanded raises the row expand events through the row.
            e.Info.Row.Expanded = !e.Info.Row.Expanded;
            return true;
        }

        /// <summary>True when both hit tests found the same row, column and cell.</summary>
        private static bool Equivalent(CyHitTestInfo a, CyHitTestInfo b)
        {
            return a != null && b != null && a.Row == b.Row && a.Column == b.Column && a.Cell == b.Cell;
        }

        protected virtual void OnMouseUpTable(CyTableViewMouseEventArgs e)
        {
            CyBasic.RaiseEvent(m_mouseUpTable, this, e);
        }

        protected virtual void OnMouseDownTable(CyTableViewMouseEventArgs e)
        {
            CyBasic.RaiseEvent(m_mouseDownTable, this, e);
        }

        internal void RaiseRowExpandedChanging(CyTableViewCancelableRowEventArgs e) { OnRowExpandedChanging(e); }
        internal void RaiseRowCheckedChanging(CyTableViewCancelableRowEventArgs e) { OnRowCheckedChanging(e); }

        internal void RaiseRowExpandedChanged(CyTableViewRowEventArgs e)
        {
            // Alternating styles go by displayed position, so expanding or collapsing shifts the
            // rows below and their styles are marked dirty.
            if (AlternatingRowStyle != null) MarkAllInheritedStylesDirty();
            OnRowExpandedChanged(e);
        }

        internal void RaiseRowCheckedChanged(CyTableViewRowEventArgs e)
        {
            // Repaints the row's own band for its new check mark.
            Invalidate(e.Row);
            OnRowCheckedChanged(e);
        }

        internal void RaiseRowAdded(CyTableViewRowCollectionEventArgs e)
        {
            if (AlternatingRowStyle != null) MarkAllInheritedStylesDirty();
            OnRowAdded(e);
        }

        /// <summary>
        /// A row is about to leave the table: an edit in it ends, and the navigator picks the
        /// cell that becomes current once the row is gone.
        /// </summary>
        internal void RaiseRowPreRemoved(CyTableViewRowCollectionEventArgs e)
        {
            // Cancels rather than ends the edit when the current cell sits in the removed row or
            // under it, so no value is committed to a row that is leaving.
            if (IsCurrentCellInEditMode && (CurrentCell.OwningRow == e.Row || e.Row.IsAncestorOf(CurrentCell.OwningRow)))
            {
                CancelEdit();
            }
            // The navigator sees the row before it leaves, so it can still walk from it to a new
            // current cell.
            m_navigator.OnRowPreRemoved(e);
            OnRowPreRemoved(e);
        }

        internal void RaiseRowRemoved(CyTableViewRowCollectionEventArgs e)
        {
            // The stored element is forgotten when it is the removed row or one of its own cells,
            // so no MouseLeave is raised on it later.
            if (m_mouseElement != null && (m_mouseElement == e.Row || (m_mouseElement is CyTableViewCell && ((CyTableViewCell)m_mouseElement).OwningRow == e.Row)))
            {
                m_mouseElement = null;
            }
            m_navigator.OnRowRemoved(e);
            if (AlternatingRowStyle != null) MarkAllInheritedStylesDirty();
            OnRowRemoved(e);
        }

        /// <summary>The current cell of the placeholder row got a value: the row becomes a real one.</summary>
        private void CellValueChangedUserAddRowHandler()
        {
            if (CurrentCell != null) m_rowDeleter.OnCellValueChanged(CurrentCell);
        }

        /// <summary>The user began typing in the placeholder row: it becomes a real row at once.</summary>
        private void CurrentCellDirtyStateChangedUserAddRowHandler()
        {
            if (CurrentCell != null && IsCurrentCellDirty) m_rowDeleter.OnCellValueChanged(CurrentCell);
        }
        internal void RaiseUserAddedRow(CyTableViewRowEventArgs e) { OnUserAddedRow(e); }
        internal void RaiseEditingControlShowing(CyTableViewEditingControlShowingEventArgs e) { OnEditingControlShowing(e); }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            CyHitTestInfo info = HitTest(e.Location, CyHitTestSource.Mouse);
            CyTableViewMouseEventArgs args = MakeArgs(e, info);
            // A left double click on the current cell begins an edit when OnDoubleClick is
            // enabled.
            if (e.Button == MouseButtons.Left && info.Cell != null && info.Cell == CurrentCell &&
                (CellEditMode & CyTableViewEditModes.OnDoubleClick) != 0)
            {
                BeginEdit(true);
            }
            else if (e.Button == MouseButtons.Left && info.Type == CyHitTestType.ColumnHeaderRightBorder && info.Column != null)
            {
                using (Graphics g = CreateGraphics())
                {
                    // On a header border, a double click fits the column: the widest of the
                    // header's content and the preferred size of this column's cell in every
                    // displayed row, plus 4.
                    int width = info.Column.HeaderCell.GetPrefferedContentSize(g, -1, -1).Width;
                    foreach (CyTableViewRow row in GetAllRows(CyTableViewStates.Visible, CyTableViewStates.AncestorCollapsed))
                    {
                        if (info.Column.Index < row.Cells.Count) width = Math.Max(width, GetPrefferedSize(row.Cells[info.Column.Index], g, -1, -1).Width);
                    }
                    info.Column.Width = width + 4;
                }
            }
            OnMouseDoubleClickedTable(args);
        }

        #endregion

        #region Focus and keys

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // The navigator gets Enter before the selector, so the selector sees the current cell
            // the navigator settled on.
            m_navigator.OnEnter(e);
            if (m_selector != null) m_selector.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            if (m_selector != null) m_selector.OnLeave(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (m_selector != null) m_selector.OnGotFocus(e);
            // Repaints on focus gain and loss, since the cell style has separate colours for
            // unfocused selection.
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (m_selector != null) m_selector.OnLostFocus(e);
            Invalidate();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // These keys reach OnKeyDown instead of being used for dialog navigation. Tab is not
            // among them, so it comes through ProcessDialogKey.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.Home:
                case Keys.End:
                case Keys.Enter:
                case Keys.Escape:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            Keys modifiers = keyData & Keys.Modifiers;
            if (IsCurrentCellInEditMode)
            {
                switch (key)
                {
                    // While editing, Escape cancels, Enter ends the edit and returns focus to the
                    // table, and Tab ends it and moves on.
                    case Keys.Escape:
                        CancelEdit();
                        return true;
                    case Keys.Enter:
                        if (EndEdit()) Focus();
                        return true;
                    case Keys.Tab:
                        if (EndEdit())
                        {
                            Focus();
                            return modifiers == Keys.Shift ? m_navigator.ProcessShiftTabKey(keyData) : m_navigator.ProcessTabKey(keyData);
                        }
                        // When EndEdit refuses the value, the key is still consumed, so focus
                        // stays in the editor.
                        return true;
                }
                return base.ProcessDialogKey(keyData);
            }
            // Only plain Tab and Shift+Tab move between cells. With Ctrl or Alt, or when the
            // navigator declines, Tab goes on to base handling.
            if (key == Keys.Tab && (modifiers == Keys.None || modifiers == Keys.Shift))
            {
                bool handled = modifiers == Keys.Shift ? m_navigator.ProcessShiftTabKey(keyData) : m_navigator.ProcessTabKey(keyData);
                if (handled) return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // A cell that edits itself (no editing control) still gets its keys from the table.
            if (e.Handled || (IsCurrentCellInEditMode && EditingControl != null)) return;
            bool handled = false;
            switch (e.KeyCode)
            {
                case Keys.Up: handled = m_navigator.ProcessUpKey(e.KeyData); break;
                case Keys.Down: handled = m_navigator.ProcessDownKey(e.KeyData); break;
                case Keys.Left: handled = e.Control ? m_navigator.ProcessControlLeftKey(e.KeyData) : m_navigator.ProcessLeftKey(e.KeyData); break;
                case Keys.Right: handled = e.Control ? m_navigator.ProcessControlRightKey(e.KeyData) : m_navigator.ProcessRightKey(e.KeyData); break;
                case Keys.PageUp: handled = m_navigator.ProcessPageUpKey(e.KeyData); break;
                case Keys.PageDown: handled = m_navigator.ProcessPageDownKey(e.KeyData); break;
                case Keys.Home: handled = m_navigator.ProcessHomeKey(e.KeyData); break;
                case Keys.End: handled = m_navigator.ProcessEndKey(e.KeyData); break;
                case Keys.F2:
                    if ((CellEditMode & CyTableViewEditModes.OnF2) != 0) handled = BeginEdit(true);
                    break;
                case Keys.Enter:
                    // The current cell gets Enter first. Only when it doesn't take the key does
                    // Enter begin an edit.
                    if (CurrentCell != null && CurrentCell.ProcessEnterKey(e.KeyData)) handled = true;
                    else if ((CellEditMode & CyTableViewEditModes.OnEnter) != 0) handled = BeginEdit(true);
                    break;
                case Keys.Delete:
                    // Delete removes the selected rows, with events, when user deletion is allowed
                    // and the row deleter agrees.
                    if (AllowUserToDeleteRows && CanUserDeleteSelectedRows) handled = DeleteSelectedRows(true);
                    break;
            }
            // A typed character without Ctrl or Alt, that no other branch handled, begins an edit
            // when the cell agrees. selectAll is false here, so the typed character is not lost to
            // a selection.
            if (false == handled && false == e.Control && false == e.Alt && (CellEditMode & CyTableViewEditModes.OnKeyStroke) != 0)
            {
                ICyTableViewEditingCell editing = CurrentCell as ICyTableViewEditingCell;
                if (editing != null && IsCharacterKey(e.KeyCode) && editing.KeyEntersEditMode(e))
                {
                    handled = BeginEdit(false);
                    if (handled && EditingControl != null)
                    {
                        // The key is remembered so the KeyPress that follows can put its character
                        // into the editing control.
                        m_pendingKey = e.KeyCode;
                    }
                }
            }
            if (handled)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Set by OnKeyDown when a keystroke opened an editing control. OnKeyPress reads it and
        /// clears it on every call.
        /// </summary>
        private Keys m_pendingKey;

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // The pending character goes into a text box editing control at its selection. Control
            // characters such as Backspace are not inserted.
            if (m_pendingKey != Keys.None && IsCurrentCellInEditMode && EditingControl != null && false == char.IsControl(e.KeyChar))
            {
                TextBoxBase box = EditingControl.EditingControl as TextBoxBase;
                if (box != null)
                {
                    box.SelectedText = e.KeyChar.ToString();
                }
                // The press is handled even when the editing control is not a text box, so the
                // table doesn't process the character too.
                e.Handled = true;
            }
            m_pendingKey = Keys.None;
        }

        private static bool IsCharacterKey(Keys key)
        {
            // Letters, top-row and numpad digits, numpad operators, OEM punctuation keys and Space
            // count. Function and navigation keys don't.
            return (key >= Keys.A && key <= Keys.Z) || (key >= Keys.D0 && key <= Keys.D9) || (key >= Keys.NumPad0 && key <= Keys.Divide) ||
                   (key >= Keys.OemSemicolon && key <= Keys.OemBackslash) || key == Keys.Space;
        }

        #endregion

        #region Editing

        /// <summary>The control the current cell is edited with, or null when not editing.</summary>
        public ICyTabelViewEditingControl EditingControl
        {
            // Comes from the editor part; it is null when no edit is running.
            get { return m_editor.EditingControl; }
        }

        /// <summary>The panel over the current cell that holds the editing control.</summary>
        public Panel EditingPanel
        {
            get { return m_editingPanel; }
        }

        public bool IsCurrentCellInEditMode
        {
            // False while there is no current cell.
            get { return CurrentCell != null && CurrentCell.IsInEditMode; }
        }

        public bool IsCurrentCellDirty
        {
            get { return m_editor.IsDirty; }
        }

        public bool BeginEdit(bool selectAll)
        {
            return m_editor.BeginEdit(selectAll);
        }

        /// <summary>Commits and validates the edit and closes the editor; false when validation refused the value.</summary>
        public bool EndEdit()
        {
            return m_editor.EndEdit();
        }

        /// <summary>Puts the edited value into the cell without closing the editor.</summary>
        public bool CommitEdit()
        {
            return m_editor.CommitEdit();
        }

        public void CancelEdit()
        {
            m_editor.CancelEdit();
        }

        public void NotifyCurrentCellDirty(bool dirty)
        {
            // The editor's dirty flag is set before CurrentCellDirtyStateChanged is raised, so
            // handlers read IsCurrentCellDirty with its new value.
            m_editor.IsDirty = dirty;
            OnCurrentCellDirtyStateChanged(EventArgs.Empty);
        }

        #endregion
    }
}
