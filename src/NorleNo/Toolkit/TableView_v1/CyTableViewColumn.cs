/*
 * Describes a table column and the two header cell types that go with rows. A column stores a
 * requested width, clamps it to MinWidth and copies it into BoundsWidth. When its width or header
 * cell changes, it asks its owning table to redo the layout. Its index and its neighbouring
 * columns are looked up in the table's Columns list on every call. The row header cell combines
 * its own style with the table's row-header default and rebuilds that result only when the style
 * is marked dirty. The glyph subclass draws a small triangle on the row that holds the current
 * cell.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NorleNo.Toolkit.TableView_v1
{
    /// <summary>
    /// A column of a table: its header cell, how it is sized and how its cells sort.
    /// </summary>
    public class CyTableViewColumn : CyTableViewBand
    {
        /// <summary>
        /// Kept pointing at the owning table by both the HeaderCell setter and
        /// OnOwningTableChanged.
        /// </summary>
        private CyTableViewColumnHeaderCell m_headerCell;
        /// <summary>
        /// Requested width; the laid-out width is BoundsWidth, which the resizer may set to
        /// something else under auto-size or fill modes.
        /// </summary>
        private int m_width;
        private int m_minWidth = 5;
        private bool m_resizable = true;

        /// <summary>
        /// Default width is 100 pixels.
        /// </summary>
        public CyTableViewColumn()
            : this(100)
        {
        }

        /// <summary>
        /// Writes m_width directly, so a width below MinWidth is kept as given here; HeaderCell is
        /// set while there is no owning table, so no layout is triggered.
        /// </summary>
        public CyTableViewColumn(int width)
        {
            m_width = width;
            BoundsWidth = width;
            SizeMode = CyTableViewSizeMode.Fixed;
            SortAutomatically = true;
            HeaderCell = new CyTableViewColumnHeaderCell();
        }

        public string Name { get; set; }

        /// <summary>How the width is chosen; see UpdateAllBounds.</summary>
        public CyTableViewSizeMode SizeMode { get; set; }

        /// <summary>True when clicking the header sorts the rows by this column.</summary>
        public bool SortAutomatically { get; set; }

        /// <summary>Compares two cells of this column when sorting; the table's DefaultComparer when null.</summary>
        public Comparison<CyTableViewCell> Comparer { get; set; }

        public CyTableViewColumnHeaderCell HeaderCell
        {
            get { return m_headerCell; }
            set
            {
                m_headerCell = value;
                // A null header cell is accepted; the table is still asked to redo its layout.
                if (value != null)
                {
                    value.OwningTable = OwningTable;
                    // Index is -1 while the column has no owning table.
                    value.ColumnIndex = Index;
                }
                if (OwningTable != null)
                {
                    OwningTable.UpdateAllBounds();
                }
            }
        }

        /// <summary>The width asked for; the width shown is Bounds.Width.</summary>
        public int Width
        {
            get { return m_width; }
            set
            {
                // With MinWidth 5, setting 2 stores 5.
                m_width = Math.Max(value, MinWidth);
                BoundsWidth = m_width;
                if (OwningTable != null)
                {
                    // Layout is redone before the event, so handlers run after the table has
                    // recomputed bounds.
                    OwningTable.UpdateAllBounds();
                    OwningTable.OnColumnWidthChanged(new CyTableViewColumnEventArgs(this));
                }
            }
        }

        public int MinWidth
        {
            get { return m_minWidth; }
            // Changing the minimum does not re-clamp the current width; it takes effect on the
            // next Width set or layout pass.
            set { m_minWidth = value; }
        }

        public override bool Resizable
        {
            // Only fixed-size columns report resizable; any auto-size or fill mode gives false
            // whatever was set.
            get { return m_resizable && SizeMode == CyTableViewSizeMode.Fixed; }
            set { m_resizable = value; }
        }

        public override int Index
        {
            // Searched in the table's list on each call, so it follows column moves.
            get { return OwningTable == null ? -1 : OwningTable.Columns.IndexOf(this); }
        }

        internal override CyTableViewHeaderCell GetHeaderCell()
        {
            return HeaderCell;
        }

        public override CyTableViewBand GetPrevItem()
        {
            int index = Index;
            // A positive index implies an owning table, so a detached column never dereferences a
            // null table.
            return index > 0 ? OwningTable.Columns[index - 1] : null;
        }

        public override CyTableViewBand GetNextItem()
        {
            int index = Index;
            // The index >= 0 test covers a detached column, whose index is -1, before OwningTable
            // is used.
            return (index >= 0 && index + 1 < OwningTable.Columns.Count) ? OwningTable.Columns[index + 1] : null;
        }

        public override CyTableViewStyle InheritedStyle
        {
            // The column's own style comes first, then the table's default cell style.
            get { return OwningTable == null ? DefaultCellStyle : CombineStyles(DefaultCellStyle, OwningTable.DefaultCellStyle); }
        }

        internal override CyTableViewBase.CyCoordinateSystem CoordinateSystem
        {
            get { return Frozen ? CyTableViewBase.CyCoordinateSystem.Client : CyTableViewBase.CyCoordinateSystem.VFrozen; }
        }

        protected override void OnOwningTableChanged()
        {
            // Done before the base handling, so the header cell refers to the new table, or null,
            // by the time it runs.
            if (m_headerCell != null)
            {
                m_headerCell.OwningTable = OwningTable;
            }
            base.OnOwningTableChanged();
        }

        public override string ToString()
        {
            // Uses Name, else the header text, else an empty name, which still leaves "Column "
            // with its trailing space.
            return "Column " + (Name ?? (m_headerCell != null ? m_headerCell.Text : string.Empty));
        }
    }

    /// <summary>The header cell at the left of a row; it shows the row's error icon.</summary>
    public class CyTableViewRowHeaderCell : CyTableViewHeaderCell
    {
        private CyTableViewStyle m_inheritedStyleCache;

        public CyTableViewRowHeaderCell()
        {
        }

        public override bool Frozen
        {
            // Reported frozen for every row, whatever the row's own setting.
            get { return true; }
        }

        public override bool Displayed
        {
            get
            {
                // Every condition must hold; the last compares the cell's bounds with the area
                // being shown.
                return OwningTable != null && OwningTable.RowHeadersVisible && OwningRow != null && OwningRow.Displayed &&
                    OwningTable.BoundsIntersectDisplayedArea(this);
            }
        }

        internal override CyTableViewBase.CyCoordinateSystem CoordinateSystem
        {
            get { return OwningRow != null && OwningRow.Frozen ? CyTableViewBase.CyCoordinateSystem.Client : CyTableViewBase.CyCoordinateSystem.HFrozen; }
        }

        public override CyTableViewStyle InheritedStyle
        {
            get
            {
                // The combined style is rebuilt only while the dirty flag is set, then reused
                // until something sets it again.
                if (InheritedStyleDirty)
                {
                    m_inheritedStyleCache = OwningTable != null ? CombineStyles(Style, OwningTable.DefaultRowHeadersStyle) : CombineStyles(Style, null);
                    InheritedStyleDirty = false;
                }
                return m_inheritedStyleCache;
            }
        }

        protected internal override bool ShowErrors
        {
            // Needs both the table switch and a non-empty ErrorText.
            get { return OwningTable != null && OwningTable.ShowRowErrors && false == string.IsNullOrEmpty(ErrorText); }
        }
    }

    /// <summary>
    /// A row header cell that marks the current row with a triangle glyph.
    /// </summary>
    public class CyTableViewRowGlyphHeaderCell : CyTableViewRowHeaderCell
    {
        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
            base.DrawContents(g, clipBounds, contentBounds, style);
            if (OwningTable != null && OwningRow != null && OwningTable.CurrentCell != null && OwningTable.CurrentCell.OwningRow == OwningRow)
            {
                // For content 20 high at top 10 and left 0: size 8, x 2, y 16, giving points
                // (2,16), (2,24) and (6,20), a triangle pointing right.
                int size = Math.Min(8, contentBounds.Height);
                int x = contentBounds.Left + 2;
                int y = contentBounds.Top + (contentBounds.Height - size) / 2;
                using (Brush brush = new SolidBrush(GetForeColor(style)))
                    g.FillPolygon(brush, new[] { new Point(x, y), new Point(x, y + size), new Point(x + size / 2, y + size / 2) });
            }
        }
    }
}
