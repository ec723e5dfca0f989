namespace NorleNo.Common.Base.Controls {
    using System;
    using System.Linq;
    using System.Drawing;
    using System.Windows.Forms;


    /// <summary>
    /// Represents a cell in a CyTableView.  This is an abstract class, so you should derive a class from it
    /// to create a new type of cell.
    /// </summary>
    public abstract class CyTableViewCell : CyTableViewElement {
        /// <summary>
        /// Every error icon is laid out at this one size, so custom CyErrType images of another
        /// size are clipped or padded by ErrorBounds rather than resized.
        /// </summary>
        public static readonly Size ErrorImageSize = MiroVikResources.SmallErrorImage.Size;
        
        int m_columnIndex;
        CyTableViewRow m_owningRow;
        bool m_spanAllColumns;
        object m_value;
        string m_errText;
        string m_toolTipText = string.Empty;
        Size m_prefferedSize = Size.Empty;
        CyErrType m_errType = CyErrType.Error;
        Rectangle m_errBounds;
        Rectangle m_contentBounds;
        ContentAlignment m_errorIconAlignment = ContentAlignment.MiddleRight;

        CyTableViewStyle m_inheritedStyleCache;
        
        protected CyTableViewCell(bool spanAllColumns) {
            m_columnIndex = -1;
            m_owningRow = null;
            m_spanAllColumns = spanAllColumns;
            m_value = null;
            m_errText = string.Empty;
            IsInEditMode = false;
        }

        /// <summary>
        /// Returns true if the rectangle containing the cell's content contains the passed in point
        /// </summary>
        /// <param name="pt">point to test, in the cell's OwningRow's CoordinateSystem</param>
        public virtual bool IsHittingContents(Point pt) {
            return ContentBounds.Contains(pt);
        }

        /// <see cref="CyTableViewElement.ToolTipText">
        /// The text that should be shown when tool tips for this cell are enabled
        /// </see>
        public virtual string ToolTipText {
            get {
                return m_toolTipText;
            }

            set {
                if (m_toolTipText != value) {
                    m_toolTipText = value;
                    if (OwningTable != null)
                        OwningTable.RaiseCellToolTipTextChanged(new CyTableViewCellEventArgs(this));
                }
            }
        }

        /// <summary>
        /// Returns the client location to place cell tool tips at
        /// </summary>
        internal virtual Point ToolTipLocation {
            get {
                Rectangle toolTipRect = ContentBounds;
                return new Point(toolTipRect.X, ContentBounds.Bottom);
            }
        }

        /// <summary>
        /// The size that will just fit the content of the tabelview cell.  We cache the result of
        /// GetPrefferedContentSize in this variable when Table.AutoSizeCells is true.  We get this value
        /// and use it to calculate size, rather than GetPrefferedContentSize, when AutoSizeCells is true
        /// and CautHeights is false.
        /// </summary>
        internal Size PrefferedSize {
            get {
                return m_prefferedSize;
            }

            set {
                m_prefferedSize = value;
            }
        }

        /// <summary>
        /// Text to show in a tool tip to explain any error on a column
        /// </summary>
        public string ErrorText {
            get {
                return m_errText;
            }
            
            set {
                m_errText = value;
                if (OwningTable != null) { 
                    OwningTable.RaiseCellErrorTextChanged(new CyTableViewCellEventArgs(this));
                }
            }
        }

        /// <summary>
        /// Controls the image that gets displayed in a cell to indicate an error
        /// </summary>
        public CyErrType ErrorType {
            get {
                return m_errType;
            }

            set {
                m_errType = value;
                if (OwningTable != null)
                    OwningTable.Invalidate(this);
            }
        }

        /// <summary>
        /// The client bounds to display the error icon
        /// </summary>
        public Rectangle ErrorBounds {
            get {
                return m_errBounds;
            }
        }

        internal void SetErrorBounds(int x, int y, int width, int height) {
            m_errBounds.X = x;
            m_errBounds.Y = y;
            m_errBounds.Width = width;
            m_errBounds.Height = height;
        }

        /// <summary>
        /// Index of the column that we live in.  Is -1 if our OwningRow is null, or if we span all columns
        /// </summary>
        public int ColumnIndex {
            get {
                return m_columnIndex;
            }

            internal set {
                m_columnIndex = value;
            }
        }

        /// <summary>
        /// Row that we live in, or null if we aren't in a row
        /// </summary>
        public CyTableViewRow OwningRow {
            get {
                return m_owningRow;
            }
            
            internal set {
                m_owningRow = value;
            }
        }

        /// <summary>
        /// True if we span all columns, false othwerwise
        /// </summary>
        public bool SpansAllColumns {
            get {
                return m_spanAllColumns;
            }
        }

        /// <summary>
        /// Gets or sets the value associated with the cell.  This will be displayed
        /// in the cell, although exactly how depends on the type of cell being
        /// used.  Setting this value the cell to be dirty, and it will be repainted at 
        /// the next update.
        /// </summary>
        public virtual object Value {
            get {
                return m_value;
            }

            set {
                // Reference comparison, so a boxed value equal to the current one but a different
                // object still counts as a change and raises the value change event.
                if (value != m_value) {
                    m_value = value;
                    // Keeps an open editor showing the new value when Value is set from code while
                    // the cell is being edited.
                    if (IsInEditMode && this is ICyTableViewEditingCell) {
                        ICyTableViewEditingCell editingCell = (ICyTableViewEditingCell)this;
                        editingCell.CellEditValue = value;
                    }
                    if (OwningTable != null) {
                        OwningTable.RaiseCellValueChange(new CyTableViewCellEventArgs(this));
                        // Checked again because a handler of the value change event may remove
                        // this cell's row from the table, leaving OwningTable null.
                        if (OwningTable != null)
                            OwningTable.Invalidate(this);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the bounds that an edit control will fill.  By default, this is the same as the
        /// cell's content rect, but with the width increased to the right edge of the bounds.
        /// </summary>
        protected virtual Rectangle EditBounds {
            get {
                // Width runs from the content's left edge to the cell's right edge, so the editor
                // also covers the error icon area when it sits to the right of the content.
                return new Rectangle(ContentBounds.X, ContentBounds.Y, Bounds.Right - ContentBounds.Left, ContentBounds.Height);
            }
        }

        /// <summary>
        /// Returns the bounds of the content rect inside the cell
        /// </summary>
        public Rectangle ContentBounds {
            get {
                return m_contentBounds;
            }
        }

        /// <summary>
        /// Used internally to set the bounds of the content area
        /// </summary>
        internal protected virtual void SetContentBounds(int x, int y, int width, int height) {
            m_contentBounds.X = x;
            m_contentBounds.Y = y;
            m_contentBounds.Width = width;
            m_contentBounds.Height = height;
        }

        /// <summary>
        /// The style of this cell.
        /// </summary>
        public CyTableViewStyle CellStyle {
            get {
                return Style;
            }

            set {
                // Unhook from the old style first, or the old style would keep raising
                // StyleChanged on this cell after it is replaced.
                if (Style != null)
                    Style.StyleChanged -= StyleChanged;
                Style = value;
                if (Style != null)
                    Style.StyleChanged += StyleChanged;
                // Always reported with All, even when the same style is set again, so the table
                // recalculates everything that depends on the style.
                StyleChanged(this, new CyTableViewStyleChangedEventArgs(null, CyTableViewStyle.CyProperties.All));
            }
        }

        /// <summary>
        /// Returns my style, inherited from the table and row I live in
        /// </summary>
        public override CyTableViewStyle InheritedStyle {
            get {
                // The cache is rebuilt only while InheritedStyleDirty is set, so whatever changes
                // the cell, row, column or table style must mark it dirty or stale values are
                // drawn.
                if (InheritedStyleDirty) {
                    CyTableViewStyle inheritedCellStyle = CellStyle;
                    if (OwningRow != null) {
                        // The order sets priority: the cell's own style, then the row's default
                        // cell style, then the column's default cell style, then the row's
                        // inherited style, so the nearer settings are applied first.
                        inheritedCellStyle = CyTableViewElement.CombineStyles(inheritedCellStyle, OwningRow.DefaultCellStyle);
                    }
                    if (OwningTable != null) {
                        // Cells that span all columns have ColumnIndex -1 and take no column
                        // style.
                        if (ColumnIndex >= 0)
                            inheritedCellStyle = CyTableViewElement.CombineStyles(inheritedCellStyle, OwningTable.Columns[ColumnIndex].DefaultCellStyle);
                        // This reads OwningRow without a null check, so a cell with a table but no
                        // row throws here.
                        inheritedCellStyle = CyTableViewElement.CombineStyles(inheritedCellStyle, OwningRow.InheritedStyle);
                    }

                    m_inheritedStyleCache = inheritedCellStyle;
                    InheritedStyleDirty = false;
                }
                return m_inheritedStyleCache;
            }
        }

        /// <summary>
        /// Returns true if at least one ancestor row is collapsed, false if no parents are collapsed
        /// </summary>
        public bool AncestorCollapsed {
            get {
                return OwningRow != null && OwningRow.AncestorCollapsed;
            }
        }

        /// <summary>
        /// Returns true if we occupy a placeholder row, false othewise
        /// </summary>
        public bool IsPlaceholder {
            get {
                return OwningRow != null && OwningRow.IsPlaceholder;
            }
        }

        /// <summary>
        /// <para>True if this cell should be visible when looking at a Table.
        /// When exporting to CSV, a Table.ExportAsCsvMode of Include uses this property to decide whether cells
        /// should be included or omitted.</para>
        /// <para>Note that if the owning row is not Displayed, then the cell is not displayed.</para>
        /// <see cref="Visible", "AncestorCollapsed", "CyTableViewRow.Displayed">
        /// other properties controlling whether cells display.
        /// </see>
        /// </summary>
        public override bool Displayed {
            get {
                // All three must hold, so a cell is hidden whenever its row or column is hidden,
                // any ancestor row is collapsed, or the base element is not displayed.
                return Visible && !AncestorCollapsed && base.Displayed;
            }
        }

        /// <summary>
        /// Used internally
        /// </summary>
        internal override bool IsFrozen {
            get {
                return Frozen;
            }
        }

        /// <summary>
        /// See <see cref="CyTableViewElement.Frozen">
        /// True if the cell is frozen.  CyTableViewRow.Frozen and CyTableViewCell.Frozen are
        /// always kept in sync
        /// </see>
        /// </summary>
        public virtual bool Frozen {
            get {
                //our frozen value is ignored, our frozeness is controlled by our owning row and column
                if (OwningRow != null && OwningRow.Frozen)
                    return true;

                // A cell that spans all columns has ColumnIndex -1 and takes no column frozeness.
                return OwningTable != null && ColumnIndex >= 0 && OwningTable.Columns[ColumnIndex].Frozen;
            }
        }

        /// <summary>
        /// See <see cref="CyTableViewElement.Readonly">
        /// True if the element is read only, false otherwise.  Above a cell's ownning row and column's
        /// readonly setting, the cell's readonly are overridden only if it is explicitly set to
        /// readonly.  Setting readonly to false has no affect.
        /// </see>
        /// </summary>
        public override bool Readonly {
            get {
                // Priority order: an explicit setting on the cell wins, then an explicit row
                // setting, then an explicit column setting, then the default.
                if (ReadonlySet)
                    return base.Readonly;
                if (OwningRow != null && OwningRow.ReadonlySet)
                    return OwningRow.Readonly;
                // Like Frozen, a spanning cell with ColumnIndex -1 skips the column setting.
                if (OwningTable != null && ColumnIndex >= 0 && OwningTable.Columns[ColumnIndex].ReadonlySet)
                    return OwningTable.Columns[ColumnIndex].Readonly;
                return base.Readonly;
            }
            set {
                // Storing through the base also marks ReadonlySet, which is what gives the cell's
                // own value priority in the getter above.
                base.Readonly = value;
            }
        }

        /// <summary>
        /// See <see cref="CyTableViewElement.Reorderable">
        /// Returns whether our owning row or column are reorderable.  Returns true if either our owning row
        /// or column are reorderable.
        /// </see>
        /// </summary>
        public bool Reorderable {
            get {
                if (OwningRow != null && OwningRow.Reorderable)
                    return true;
                // Indexes Columns with ColumnIndex directly, so it needs a valid index unless the
                // row is already reorderable.
                if (OwningTable != null && OwningTable.Columns[ColumnIndex].Reorderable)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// See <see cref="CyTableViewElement.Resizable">
        /// Returns whether our owning row or column are resizable.  Returns true if either our owning row
        /// or column are resizable.
        /// </see>
        /// </summary>
        public bool Resizable {
            get {
                if (OwningRow != null && OwningRow.Resizable)
                    return true;
                // Indexes Columns with ColumnIndex directly, so it needs a valid index unless the
                // row is already resizable.
                if (OwningTable != null && OwningTable.Columns[ColumnIndex].Resizable)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// See <see cref="CyTableViewElement.Visible">
        /// Returns whether our owning row is visible and if we are spanning all cells, returns
        /// whether or not any columns are not collapsed, otherwise returns whether or not our
        /// owning column is not collapsed
        /// </see>
        /// </summary>
        public bool Visible {
            get {
                bool rowVisible = OwningRow != null && OwningRow.Visible;
                bool colVisible = false;
                if (OwningTable != null) {
                    // A cell that spans all columns counts as visible when at least one column is
                    // visible; with no columns it stays hidden.
                    if (SpansAllColumns) {
                        for (int i = 0; i < OwningTable.Columns.Count; i++) {
                            if (OwningTable.Columns[i].Visible) {
                                colVisible = true;
                                break;
                            }
                        }
                    }
                    else {
                        colVisible = OwningTable.Columns[ColumnIndex].Visible;
                    }
                }

                // Worked out after the column check, so with a table present the column lookup
                // still runs even when the row is hidden.
                if (!rowVisible)
                    return false;
                return colVisible;
            }
        }

        public override bool IsMatch(CyTableViewStates state) {
            // Each requested flag narrows the result in turn, so the cell matches only if it has
            // every state set in the mask; flags not listed here are left to the base.
            bool ret = base.IsMatch(state);

            if (ret && (state & CyTableViewStates.AncestorCollapsed) != 0)
                ret = AncestorCollapsed;
            
            if (ret && (state & CyTableViewStates.Frozen) != 0)
                ret = Frozen;
            if (ret && (state & CyTableViewStates.Readonly) != 0)
                ret = Readonly;
            if (ret && (state & CyTableViewStates.Reorderable) != 0)
                ret = Reorderable;
            if (ret && (state & CyTableViewStates.Resizable) != 0)
                ret = Resizable;
            if (ret && (state & CyTableViewStates.Selectable) != 0)
                ret = Selectable;
            if (ret && (state & CyTableViewStates.Selected) != 0)
                ret = Selected;
            if (ret && (state & CyTableViewStates.Visible) != 0)
                ret = Visible;
            if (ret && (state & CyTableViewStates.IsPlaceholder) != 0)
                ret = IsPlaceholder;

            return ret;
        }

        /// <summary>
        /// Overrides selectable, so that our selectedness reflects our owning row and owning column selected property.
        /// If we don't have an owing row and column, just uses our base selected value.
        /// </summary>
        public override bool Selected {
            get {
                // Whatever row or column selection applies, a cell that is not selectable never
                // reports itself as selected.
                if (!Selectable)
                    return false;
                bool selected = base.Selected;
                if (selected)
                    return true;
                if (OwningRow != null && OwningRow.Selected)
                    return true;
                // Guards ColumnIndex so spanning cells, with index -1, inherit selection only from
                // their row.
                if (OwningTable != null && ColumnIndex >= 0 && OwningTable.Columns[ColumnIndex].Selected)
                    return true;
                return false;
            }

            internal set {
                base.Selected = value;
            }
        }

        /// <summary>
        /// Returns the context menu strip that should be shown for the cell by finding the first
        /// non null one in the cell, row, column, or table
        /// </summary>
        /// <returns></returns>
        public virtual ContextMenuStrip GetInheritedContextMenuStrip() {
            if (ContextMenuStrip != null)
                return ContextMenuStrip;
            if (OwningRow != null && OwningRow.ContextMenuStrip != null)
                return OwningRow.ContextMenuStrip;
            // The full range check lets a spanning cell, or one whose index is stale, skip the
            // column and fall back to the table menu.
            if (OwningTable != null && 0 <= ColumnIndex && ColumnIndex < OwningTable.Columns.Count && OwningTable.Columns[ColumnIndex].ContextMenuStrip != null)
                return OwningTable.Columns[ColumnIndex].ContextMenuStrip;
            if (OwningTable != null)
                return OwningTable.ContextMenuStrip;
            return null;
        }

        public ContentAlignment ErrorIconAlignment {
            get {
                return m_errorIconAlignment;
            }
            set {
                m_errorIconAlignment = value;
                // The error icon's alignment changes the layout, so the table recomputes every
                // bounds instead of only repainting.
                if (OwningTable != null)
                    OwningTable.UpdateAllBounds();
            }
        }

        protected internal virtual bool ShowErrors {
            get {
                return OwningTable != null && OwningTable.ShowCellErrors;
            }
        }

        /// <summary>
        /// Draws the cell in the provided graphics object.  clipBounds are the bounds, in the owning row's
        /// coordinate system, of the cell that needs to be drawn.  This cell should only draw itself
        /// if it overlaps these bounds.
        /// </summary>
        public virtual void Paint(System.Drawing.Graphics g, Rectangle clipBounds) {
            CyTableViewStyle inheritedStyle = InheritedStyle;
            // Painting order matters: background first, then content, error icon and border on
            // top, and last the focus box so nothing covers it.
            DrawBackground(g, clipBounds, inheritedStyle);

            // A collapsed content area is skipped, so DrawContents implementations never receive
            // an empty rectangle.
            if (ContentBounds.Width > 0 && ContentBounds.Height > 0) {
                DrawContents(g, clipBounds, ContentBounds, inheritedStyle);
            }
            if (ShowErrors)
                DrawErrorIcon(g, clipBounds, inheritedStyle);
            DrawBorder(g, clipBounds, inheritedStyle);

            // Reads OwningTable without a null check, so Paint is only valid for a cell placed in
            // a table.
            if (OwningTable.CurrentCell == this && OwningTable.ContainsFocus) {
                Rectangle focusRectBounds = new Rectangle(ContentBounds.X, ContentBounds.Y,
                    ContentBounds.Width - SystemInformation.BorderSize.Width,
                    ContentBounds.Height - SystemInformation.BorderSize.Height);
                DrawFocusRectangle(g, clipBounds, inheritedStyle, focusRectBounds);
            }
        }

        protected abstract void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style);

        protected virtual void DrawBackground(System.Drawing.Graphics g, Rectangle clipBounds, CyTableViewStyle style) {
            // In this mode only the content area shows the selection colour; the rest of the cell
            // keeps its normal background.
            if (OwningTable.OnlyShowContentAsSelected) {
                //first draw bounds in plain background color, then content bounds in selection background
                Color bkColorIgnoringSelection = GetBackColorIgnoringSelection(style);
                using (SolidBrush brush = new System.Drawing.SolidBrush(bkColorIgnoringSelection)) {
                    g.FillRectangle(brush, Bounds);
                }

                Color backColor = GetBackColor(style);
                using (SolidBrush brush = new SolidBrush(backColor)) {
                    g.FillRectangle(brush, ContentBounds);
                }
            }
            else {
                Color backColor = GetBackColor(style);
                using (SolidBrush brush = new System.Drawing.SolidBrush(backColor)) {
                    g.FillRectangle(brush, Bounds);
                }
            }
        }

        protected virtual void DrawErrorIcon(System.Drawing.Graphics g, Rectangle clipBounds, CyTableViewStyle style) {
            // The icon is drawn only when there is error text, so an ErrorType without text shows
            // nothing.
            if (!string.IsNullOrEmpty(ErrorText)) {
                g.DrawImageUnscaledAndClipped(ErrorType.Image, ErrorBounds);
            }
        }

        /// <summary>
        /// If style.CustomRightBorder is not null, returns style.CustomRightBorder.BorderColor, otherwise returns style.BorderColor
        /// </summary>
        /// <returns></returns>
        public Color GetRightBorderColor(CyTableViewStyle style) {
            if (style.CustomRightBorder == null)
                return style.BorderColor;
            return style.CustomRightBorder.BorderColor;
        }

        /// <summary>
        /// If style.CustomBottomBorder is not null, returns style.CustomBottomBorder.BorderColor, otherwise returns style.BorderColor
        /// </summary>
        /// <returns></returns>
        public Color GetBottomBorderColor(CyTableViewStyle style) {
            if (style.CustomBottomBorder == null)
                return style.BorderColor;
            return style.CustomBottomBorder.BorderColor;
        }

        /// <summary>
        /// If the right border has style ButtonBorderStyle.None, returns 0.  Otherwise, if style.CustomRightBorder is not null,
        /// returns style.CustomRightBorder.Width, otherwise returns 1
        /// </summary>
        public int GetRightBorderWidth(CyTableViewStyle style) {
            // A side whose style is None reports width 0, even when a custom border gives a width,
            // so layout never reserves space for a border that is not drawn.
            if (GetRightBorderStyle(style) == ButtonBorderStyle.None)
                return 0;
            if (style.CustomRightBorder == null)
                return 1;
            return style.CustomRightBorder.Width;
        }

        public int GetBottomBorderWidth(CyTableViewStyle style) {
            if (GetBottomBorderStyle(style) == ButtonBorderStyle.None)
                return 0;
            if (style.CustomBottomBorder == null)
                return 1;
            return style.CustomBottomBorder.Width;
        }

        public ButtonBorderStyle GetRightBorderStyle(CyTableViewStyle style) {
            ButtonBorderStyle ret;
            if (style.CustomRightBorder != null) {
                ret = style.CustomRightBorder.Style;
            }
            else {
                // Without a custom border, the right edge uses the shared BorderStyle only when
                // BorderSides includes Right.
                ret = (style.BorderSides & CyTableViewBorderSides.Right) == CyTableViewBorderSides.Right
                    ? style.BorderStyle : ButtonBorderStyle.None;
            }
            return ret;
        }

        public ButtonBorderStyle GetBottomBorderStyle(CyTableViewStyle style) {
            ButtonBorderStyle ret;
            if (style.CustomBottomBorder != null) {
                ret = style.CustomBottomBorder.Style;
            }
            else {
                // Without a custom border, the bottom edge uses the shared BorderStyle only when
                // BorderSides includes Bottom.
                ret = (style.BorderSides & CyTableViewBorderSides.Bottom) == CyTableViewBorderSides.Bottom
                    ? style.BorderStyle : ButtonBorderStyle.None;
            }
            return ret;
        }

        protected virtual void DrawBorder(System.Drawing.Graphics g, Rectangle clipBounds, CyTableViewStyle style) {
            // Only the right and bottom edges are drawn, so neighbouring cells share a single line
            // between them and the grid does not get double lines.
            ControlPaint.DrawBorder(g, Bounds,
                style.BorderColor, 0, ButtonBorderStyle.None, //left
                style.BorderColor, 0, ButtonBorderStyle.None, //top

                GetRightBorderColor(style), GetRightBorderWidth(style), GetRightBorderStyle(style), //right
                GetBottomBorderColor(style), GetBottomBorderWidth(style), GetBottomBorderStyle(style));//bottom
        }

        protected virtual void DrawFocusRectangle(System.Drawing.Graphics g, Rectangle clipBounds, CyTableViewStyle style, Rectangle focusBounds) {
            //draw focus rect
            if (OwningTable == null || OwningTable.DrawFocusRect) {
                Color foreColor = GetForeColor(style);
                Color backColor = GetBackColor(style);
                ControlPaint.DrawFocusRectangle(g, focusBounds, foreColor, backColor);
            }
        }

        protected Point PointFromClient(Point clientPt) {
            if (OwningTable != null)
                return OwningTable.PointFromClient(clientPt, CoordinateSystem);
            return clientPt;
        }

        public Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction) {
            return GetPrefferedContentSize(g, widthRestriction, heightRestriction, InheritedStyle);
        }

        public abstract Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style);
        
        protected Size GetPrefferedContentSizeForText(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style, string text) {
            //just the text
            //we need to create a new content rect with width/heigth restriction if they are not -1
            int restrictedWidth = widthRestriction == -1 ? int.MaxValue : widthRestriction;
            int restrictedHeight = heightRestriction == -1 ? int.MaxValue : heightRestriction;
            Size restrictedSize = new Size(restrictedWidth, restrictedHeight);
            // Only the location of the content bounds is kept; the size comes from the limits, so
            // text measured here is not held to the cell's current size.
            Rectangle restrictedBounds = new Rectangle(ContentBounds.Location, restrictedSize);
            Size textSize = CyTableViewTextCell.CyTextInfo.CalculatePreferredSize(g, text, style, restrictedBounds);

            return textSize;
        }

        /// <summary>
        /// The coordinate system that contains our owning row and column, and which the content bounds are relative to
        /// </summary>
        internal override CyTableViewBase.CyCoordinateSystem CoordinateSystem {
            get {
                // Frozen row and frozen column gives Client; frozen row only gives VFrozen; frozen
                // column only gives HFrozen; otherwise World. Content bounds are read in that
                // system.
                if (OwningRow != null && OwningRow.Frozen) {
                    if (OwningTable != null && ColumnIndex >= 0 && OwningTable.Columns[ColumnIndex].Frozen)
                        return CyTableViewBase.CyCoordinateSystem.Client;
                    return CyTableViewBase.CyCoordinateSystem.VFrozen;
                }
                // As with Frozen, a spanning cell with ColumnIndex -1 takes no column frozeness.
                if (OwningTable != null && ColumnIndex >= 0 && OwningTable.Columns[ColumnIndex].Frozen) 
                    return CyTableViewBase.CyCoordinateSystem.HFrozen;
                return CyTableViewBase.CyCoordinateSystem.World;
            }
        }

        public bool IsInEditMode {
            get;
            internal set;
        }

        protected internal virtual bool ProcessEnterKey(Keys keyData) {
            return false;
        }

        protected internal virtual bool ProcessSpaceKey(Keys keyData) {
            return false;
        }

        protected virtual void StyleChanged(object sender, CyTableViewStyleChangedEventArgs e) {
            if (OwningTable != null)
                OwningTable.OnElementStyleChanged(new CyTableViewStyleChangedEventArgs(this, e.Property));
        }

        public bool EnsureCellVisible(CyScrollPosition position) {
            if (OwningRow == null || OwningTable == null)
                return false;

            //expand any collapsed parent rows
            for (CyTableViewRow row = OwningRow.ParentRow; row != null; row = row.ParentRow) {
                row.Expanded = true;
            }
            OwningTable.EnsureCellVisible(this, position);
            // True only means the request was passed to the table; false means the cell is not in
            // a row or a table.
            return true;
        }

        protected void VerticalAlignEditControl() {
            Rectangle editRectPadded = OwningTable.EditingPanel.ClientRectangle;
            // The editor is placed inside the editing panel after removing the style's padding on
            // all four sides.
            editRectPadded = new Rectangle(editRectPadded.Left + InheritedStyle.Padding.Left, editRectPadded.Top + InheritedStyle.Padding.Top,
                editRectPadded.Width - InheritedStyle.Padding.Left - InheritedStyle.Padding.Right,
                editRectPadded.Height - InheritedStyle.Padding.Top - InheritedStyle.Padding.Bottom);

            ContentAlignment alignment = ContentAlignment.MiddleCenter;
            // Only the vertical line alignment matters here; horizontal position and width are
            // overwritten below so the editor fills the padded width.
            switch (InheritedStyle.LineAlignment) {
            case StringAlignment.Near:
                alignment = ContentAlignment.TopCenter;
                break;
            case StringAlignment.Center:
                alignment = ContentAlignment.MiddleCenter;
                break;
            case StringAlignment.Far:
                alignment = ContentAlignment.BottomCenter;
                break;
            }

            Control editor = OwningTable.EditingControl.EditingControl;
            // The editor keeps its own height and is placed vertically in the padded area by
            // alignment; for example, Far puts it at the bottom.
            editor.Bounds = CyBasic.AlignRectOnRect(new Rectangle(0, 0, editRectPadded.Width, editor.Height), editRectPadded, alignment);
            editor.Location = new Point(editRectPadded.Left, editor.Location.Y);
            editor.Width = editRectPadded.Width;
        }

        /// <summary>
        /// Describes the tool tip title and image used to show an error in a cell
        /// </summary>
        public class CyErrType {
            /// <summary>
            /// Shared instances, so a cell's ErrorType can be compared against Error, Warning or
            /// Info by reference.
            /// </summary>
            public static readonly CyErrType Error = new CyErrType(MiroVikResources.ErrorToolTipTitle, MiroVikResources.SmallErrorImage);
            public static readonly CyErrType Warning = new CyErrType(MiroVikResources.WarningToolTipTitle, MiroVikResources.SmallWarningImage);
            public static readonly CyErrType Info = new CyErrType(MiroVikResources.InfoToolTipTitle, MiroVikResources.SmallInfoImage);

            /// <summary>
            /// The title of the tool tip to show for cells with this error type
            /// </summary>
            public string ToolTipTitle {
                get;
                private set;
            }

            /// <summary>
            /// The image to show in a cell with this error type
            /// </summary>
            public Image Image {
                get;
                private set;
            }

            public CyErrType(string toolTipTitle, Image image) {
                ToolTipTitle = toolTipTitle;
                Image = image;
            }
        }
    }
}
