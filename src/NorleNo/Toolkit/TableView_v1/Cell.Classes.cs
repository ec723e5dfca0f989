/*
 * Models one table cell whose appearance and behaviour are resolved through its owning row, its
 * column and the table. Frozen, read-only, selected, visible, context menu and style each fall
 * back along that chain when the cell sets nothing itself. Paint draws the background, contents,
 * error icon, border and focus rectangle in that order, all with the cached InheritedStyle, while
 * subclasses supply DrawContents and content measurement. The table assigns ColumnIndex,
 * OwningRow, content bounds and error bounds. The setters for Value, ErrorText, ErrorType,
 * ErrorIconAlignment and CellStyle report back to the table so it can redraw, relayout or raise
 * events.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using CyScrollPosition = NorleNo.Common.Base.Controls.CyScrollPosition;

namespace NorleNo.Toolkit.TableView_v1
{
	public abstract class CyTableViewCell : CyTableViewElement
	{
		#region Fields

		/// <summary>
		/// Size recorded by the table through PrefferedSize; this class only stores it and never
		/// computes it.
		/// </summary>
		private Size m_prefferedSize = Size.Empty;
		private int m_columnIndex;
		private CyTableViewRow m_owningRow;
		private bool m_spanAllColumns;
		private object m_value;
		/// <summary>
		/// Error is the default severity; the severity only changes the icon and tooltip title,
		/// which matter once ErrorText is non-empty.
		/// </summary>
		private CyErrType m_errType = CyErrType.Error;
		private string m_errText;
		private Rectangle m_errBounds;
		private Rectangle m_contentBounds;
		/// <summary>
		/// Holds the combined style built by InheritedStyle; it is rebuilt only while
		/// InheritedStyleDirty is set.
		/// </summary>
		private CyTableViewStyle m_inheritedStyleCache;
		private CyErrorIconAlignment m_errorIconAlignment = CyErrorIconAlignment.Right;
		private string m_toolTipText = string.Empty;

		#endregion

		#region Constructors

		protected CyTableViewCell(bool spanAllColumns)
		{
			// -1 means the cell is not yet placed in a column; the inherited lookups below skip
			// the column whenever the index is negative.
			m_columnIndex = -1;
			m_owningRow = null;
			m_spanAllColumns = spanAllColumns;
			m_value = null;
			m_errText = string.Empty;
			this.IsInEditMode = false;
		}

		#endregion

		#region Internal Methods

		internal Size PrefferedSize
		{
			get { return m_prefferedSize; }
			set { m_prefferedSize = value; }
		}

		#endregion

		#region Public Properties

		public virtual string ToolTipText
		{
			get { return m_toolTipText; }
			set { m_toolTipText = value; }
		}

		internal virtual Point ToolTipLocation
		{
			// Anchors the tooltip at the lower-left corner of the content area, just under the
			// drawn contents.
			get { return new Point(this.ContentBounds.X, this.ContentBounds.Bottom); }
		}

		public string ErrorText
		{
			get { return m_errText; }
			set
			{
				// Only raises the table's error-text event; unlike ErrorType, this setter does not
				// invalidate the cell itself.
				m_errText = value;
				if (this.OwningTable != null)
				{
					OwningTable.RaiseCellErrorTextChanged(new CyTableViewCellEventArgs(this));
				}
			}
		}

		public CyErrType ErrorType
		{
			get { return m_errType; }
			set
			{
				m_errType = value;
				if (this.OwningTable != null)
				{
					this.OwningTable.Invalidate(this);
				}
			}
		}

		public Rectangle ErrorBounds
		{
			get { return m_errBounds; }
		}

		/// <summary>
		/// Mutates the stored rectangle in place; the table sets it during layout and DrawErrorIcon
		/// paints the icon into it.
		/// </summary>
		internal void SetErrorBounds(int x, int y, int width, int height)
		{
			m_errBounds.X = x;
			m_errBounds.Y = y;
			m_errBounds.Width = width;
			m_errBounds.Height = height;
		}

		public int ColumnIndex
		{
			get { return m_columnIndex; }
			internal set { m_columnIndex = value; }
		}

		/// <summary>
		/// -1 when the cell is detached from a row, otherwise the row's own index.
		/// </summary>
		private int RowIndex
		{
			get
			{
				if (m_owningRow == null)
					return -1;

				return m_owningRow.Index;
			}
		}

		public CyTableViewRow OwningRow
		{
			get { return m_owningRow; }
			internal set { m_owningRow = value; }
		}

		public bool SpansAllColumns
		{
			get { return m_spanAllColumns; }
		}

		public virtual object Value
		{
			get { return m_value; }
			set
			{
				// The field is stored first so table handlers raised below already read the new
				// value.
				m_value = value;
				
				// While editing, the new value is also pushed into the editing control so the
				// visible editor and the stored value agree.
				if (this.IsInEditMode && (this is ICyTableViewEditingCell))
				{
					ICyTableViewEditingCell editingCell = this as ICyTableViewEditingCell;
					editingCell.CellEditValue = value;
				}

				if (OwningTable != null)
				{
					OwningTable.OnCellValueChange(new CyTableViewCellEventArgs(this));
					// OwningTable is read again because the change handler runs table code that
					// may leave the cell without a table; the invalidate is then skipped.
					if (OwningTable != null)
						OwningTable.Invalidate(this);
				}
			}
		}

		protected virtual Rectangle EditBounds
		{
			get
			{
				// Spans from the content's left edge to the cell's right edge, so the editor also
				// covers anything laid out right of the content; e.g. content starting at x=50 in
				// a cell ending at x=200 gives width 150.
				return new Rectangle(this.ContentBounds.X, this.ContentBounds.Y, this.Bounds.Right - this.ContentBounds.Left, this.ContentBounds.Height);
			}
		}

		//This can be different depending on what % of the row the cell is on (in frozen rows) etc.
		public Rectangle ContentBounds
		{
			get { return m_contentBounds; }
		}

		protected internal virtual void SetContentBounds(int x, int y, int width, int height)
		{
			m_contentBounds.X = x;
			m_contentBounds.Y = y;
			m_contentBounds.Width = width;
			m_contentBounds.Height = height;
		}

		/// <summary>
		/// Gets or sets the Style that you want to apply to this cell.
		/// <seealso cref="CyTableViewCell.InheritedStyle"/>
		/// </summary>
		public CyTableViewStyle CellStyle
		{
			get { return this.Style; }
			set
			{
				// The handler moves from the old style object to the new one, so later changes to
				// a replaced style no longer reach this cell.
				if (this.Style != null)
				{
					this.Style.StyleChanged -= StyleChanged;
				}
				this.Style = value;
				if (this.Style != null)
				{
					this.Style.StyleChanged += StyleChanged;
				}

				// Swapping the style object is reported as a change of all properties, and
				// StyleChanged re-raises it with this cell as the source.
				this.StyleChanged(this, new CyTableViewStyleChangedEventArgs(null, CyTableViewStyle.CyProperties.All));
			}
		}

		/// <summary>
		/// The style used for rendering the cell. This is a composite style derived from 
		/// all of the cell styles in the current hierarchy of cell, row, column and parent rows.
		/// If multiple styles define the same style element, then the value of the style element
		/// closest to this cell in the hierarchy will be used.
		/// </summary>
		public override CyTableViewStyle InheritedStyle
		{
			get
			{
				// Each CombineStyles call passes the nearer style first, so the order is cell, row
				// default, column default, then row inherited; e.g. a font set on the cell wins
				// over one set on its column.
				if (this.InheritedStyleDirty)
				{
					// Start with the 'personally' specified 
					CyTableViewStyle inheritedStyle = this.CellStyle;

					// Next add on the row style
					if ((this.OwningRow != null))
					{
						inheritedStyle = CombineStyles(inheritedStyle, this.OwningRow.DefaultCellStyle);
					}

					// Then add on the table elements (which will include the row's inherited values)
					if ((this.OwningTable != null))
					{
						// if we're not spanning all columns then use the owning column's default style
						// as well. If it is spanning all columns then this style is meaningless
						if (this.ColumnIndex >= 0)
						{
							inheritedStyle = CombineStyles(inheritedStyle, this.OwningTable.Columns[this.ColumnIndex].DefaultCellStyle);
						}

						// Added last, so values the row inherits from above only fill what the
						// cell, row default and column default left unset.
						inheritedStyle = CombineStyles(inheritedStyle, this.OwningRow.InheritedStyle);
					}

					m_inheritedStyleCache = inheritedStyle;
					// Cleared only here; the cache is reused on every read until the flag is set
					// again elsewhere.
					this.InheritedStyleDirty = false;
				}

				return m_inheritedStyleCache;
			}
		}

		public bool AncestorCollapsed
		{
			get
			{
				return ((this.OwningRow != null) && this.OwningRow.AncestorCollapsed);
			}
		}

		public bool IsPlaceholder
		{
			get
			{
				return ((this.OwningRow != null) && this.OwningRow.IsPlaceholder);
			}
		}

		public override bool Displayed
		{
			get
			{
				// Requires the row and column visibility rules, no collapsed ancestor row, and the
				// base element's own displayed state.
				return (this.Visible && !this.AncestorCollapsed && base.Displayed);
			}
		}

		internal override bool IsFrozen
		{
			get { return this.Frozen; }
		}

		public virtual bool Frozen
		{
			get
			{
				if ((this.OwningRow != null) && this.OwningRow.Frozen)
				{
					return true;
				}

				// As in Selected, the column is only consulted when ColumnIndex is not negative, so
				// a spanning cell with index -1 takes its frozen state from the row.
				if ((OwningTable != null) && (this.ColumnIndex >= 0) && OwningTable.Columns[this.ColumnIndex].Frozen)
				{
					return true;
				}

				return false;
			}
		}

		public override bool Readonly
		{
			get
			{
				if (!ReadonlySet)
				{
					// An explicit setting on the cell wins; otherwise the first explicit setting
					// on the row and then the column is used, and base.Readonly is the default
					// when none is set.
					if ((OwningRow != null) && OwningRow.ReadonlySet)
					{
						return OwningRow.Readonly;
					}
					else if ((OwningTable != null) && (this.ColumnIndex >= 0) && OwningTable.Columns[this.ColumnIndex].ReadonlySet)
					{
						return OwningTable.Columns[this.ColumnIndex].Readonly;
					}
					else
					{
						return base.Readonly;
					}
				}
				else
				{
					return base.Readonly;
				}
			}
			set
			{
				base.Readonly = value;
			}
		}

		public bool Reorderable
		{
			get
			{
				// Either the row or the column allowing reordering is enough; the cell has no
				// setting of its own.
				if ((this.OwningRow != null) && this.OwningRow.Reorderable)
				{
					return true;
				}

				if ((OwningTable != null) && (this.ColumnIndex >= 0) && OwningTable.Columns[this.ColumnIndex].Reorderable)
				{
					return true;
				}

				return false;
			}
		}

		public bool Resizable
		{
			get
			{
				// Same rule as Reorderable: the row or the column alone makes the cell resizable.
				if ((this.OwningRow != null) && this.OwningRow.Resizable)
				{
					return true;
				}

				if ((OwningTable != null) && (this.ColumnIndex >= 0) && OwningTable.Columns[this.ColumnIndex].Resizable)
				{
					return true;
				}

				return false;
			}
		}

		public bool Visible
		{
			get
			{
				// A cell without a row is never visible, whatever its columns say.
				bool rowVisible = ((this.OwningRow != null) && this.OwningRow.Visible);

				bool isVisible = false;
				if ((OwningTable != null))
				{
					// A cell spanning all columns is visible while at least one column is; e.g.
					// with three columns where only the last is visible, the loop stops at index
					// 2.
					if (this.SpansAllColumns)
					{
						// If spanning all columns, we're visible if 
						// any column is
						for (int i = 0; i < OwningTable.Columns.Count; i++)
						{
							if (OwningTable.Columns[i].Visible)
							{
								isVisible = true;
								break;
							}
						}
					}
					else
					{
						isVisible = OwningTable.Columns[this.ColumnIndex].Visible;
					}
				}

				if (rowVisible)
					return isVisible;

				return false;
			}
		}

		public override CyTableViewStates State
		{
			get
			{
				// Each flag below recomputes its property through the row and column chain, so
				// every read of State repeats those lookups.
				CyTableViewStates state = base.State;
				if (this.AncestorCollapsed)
				{
					state |= CyTableViewStates.AncestorCollapsed;
				}
				if (this.Frozen)
				{
					state |= CyTableViewStates.Frozen;
				}
				if (this.Readonly)
				{
					state |= CyTableViewStates.Readonly;
				}
				if (this.Reorderable)
				{
					state |= CyTableViewStates.Reorderable;
				}
				if (this.Resizable)
				{
					state |= CyTableViewStates.Resizable;
				}
				if (this.Selectable)
				{
					state |= CyTableViewStates.Selectable;
				}
				if (this.Selected)
				{
					state |= CyTableViewStates.Selected;
				}
				if (this.Visible)
				{
					state |= CyTableViewStates.Visible;
				}
				if (this.IsPlaceholder)
				{
					state |= CyTableViewStates.IsPlaceholder;
				}

				return state;
			}
		}

		public override bool Selected
		{
      get
      {
        // A non-selectable cell reports false even when its row or column is selected.
        if (!Selectable)
          return false;

        if (base.Selected)
          return true;

        if ((OwningRow != null) && OwningRow.Selected)
          return true;

        if ((OwningTable != null) && (ColumnIndex >= 0) && OwningTable.Columns[ColumnIndex].Selected)
          return true;

        return false;
      }
			// Only the cell's own flag is written; row and column selection stay separate and are
			// combined in the getter.
			internal set { base.Selected = value; }
		}

		public virtual ContextMenuStrip GetInheritedContextMenuStrip()
		{
			// Lookup order is cell, row, column, then table; the column is used only when
			// ColumnIndex is within the column list, so a negative index skips it.
			if (this.ContextMenuStrip != null)
				return this.ContextMenuStrip;

			if ((OwningRow != null) && (OwningRow.ContextMenuStrip != null))
				return OwningRow.ContextMenuStrip;

			if ((OwningTable != null) && (0 <= ColumnIndex && ColumnIndex < OwningTable.Columns.Count) &&
			    (OwningTable.Columns[ColumnIndex].ContextMenuStrip != null))
				return OwningTable.Columns[ColumnIndex].ContextMenuStrip;

			if (OwningTable != null)
				return OwningTable.ContextMenuStrip;

			return null;
		}

		public CyErrorIconAlignment ErrorIconAlignment
		{
			get { return m_errorIconAlignment; }
			set
			{
				m_errorIconAlignment = value;
				// The table recomputes all bounds, since the icon's side is part of the cell
				// layout rather than just its painting.
				if (OwningTable != null)
					OwningTable.UpdateAllBounds();
			}
		}

		internal protected virtual bool ShowErrors
		{
			get { return this.OwningTable != null && this.OwningTable.ShowCellErrors; }
		}

		#endregion

		#region Public Methods

		public virtual void Paint(Graphics g, Rectangle clipBounds)
		{
			CyTableViewStyle style = this.InheritedStyle;

			// Background comes first so contents, icon, border and focus rectangle are drawn on
			// top of it.
			DrawBackground(g, clipBounds, style);

			// An empty content area skips the subclass drawing entirely, while background, icon
			// and border are still painted.
			if (this.ContentBounds.Width > 0 && this.ContentBounds.Height > 0)
			{
				DrawContents(g, clipBounds, this.ContentBounds, style);
			}

			if (ShowErrors)
			{
				DrawErrorIcon(g, clipBounds, style);
			}

			// The border is drawn after the contents so the contents cannot paint over the border
			// lines.
			DrawBorder(g, clipBounds, style);

			if (OwningTable.CurrentCell == this && OwningTable.ContainsFocus)
			{
				// Shrinks the content rectangle by the system border size; with a 1x1 border a
				// 100x20 content area gives a 99x19 focus rectangle at the same origin.
				Rectangle focusBounds = new Rectangle(this.ContentBounds.X, this.ContentBounds.Y, this.ContentBounds.Width - SystemInformation.BorderSize.Width, this.ContentBounds.Height - SystemInformation.BorderSize.Height);
				DrawFocusRectangle(g, clipBounds, style, focusBounds);
			}
		}

		protected abstract void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style);

		protected virtual void DrawBackground(Graphics g, Rectangle clipBounds, CyTableViewStyle style)
		{
			if (OwningTable.OnlyShowContentAsSelected)
			{
				// The whole cell is filled with the back colour that ignores selection, then only
				// the content rectangle is refilled with the selection-aware colour, so selection
				// shows just behind the content.
				var color = GetBackColorIgnoringSelection(style);
				using (var backgroundBrush = new SolidBrush(color))
				{
					g.FillRectangle(backgroundBrush, this.Bounds);
				}

				color = GetBackColor(style);
				using (var backgroundBrush = new SolidBrush(color))
				{
					g.FillRectangle(backgroundBrush, ContentBounds);
				}
			}
			else
			{
				var color = GetBackColor(style);
				using (var backgroundBrush = new SolidBrush(color))
				{
					g.FillRectangle(backgroundBrush, this.Bounds);
				}
			}
		}

		protected virtual void DrawErrorIcon(Graphics g, Rectangle clipBounds, CyTableViewStyle style)
		{
			if (!string.IsNullOrEmpty(ErrorText))
				g.DrawImageUnscaledAndClipped(ErrorType.Image, ErrorBounds);
		}

		protected virtual void DrawBorder(Graphics g, Rectangle clipBounds, CyTableViewStyle style)
		{
			// Only the right and bottom edges can be drawn, each one pixel wide and only when
			// BorderSides includes that side; left and top are passed with width 0 and style None.
			ButtonBorderStyle rightStyle = (style.BorderSides & CyTableViewBorderSides.Right) == CyTableViewBorderSides.Right ?
			style.BorderStyle : ButtonBorderStyle.None;
			ButtonBorderStyle bottomStyle = (style.BorderSides & CyTableViewBorderSides.Bottom) == CyTableViewBorderSides.Bottom ?
			style.BorderStyle : ButtonBorderStyle.None;

			ControlPaint.DrawBorder(g, this.Bounds, style.BorderColor, 0, ButtonBorderStyle.None,
			                        style.BorderColor, 0, ButtonBorderStyle.None, 
															style.BorderColor, 1, rightStyle, 
			                        style.BorderColor, 1, bottomStyle);
		}

		protected virtual void DrawFocusRectangle(Graphics g, Rectangle clipBounds, 
			CyTableViewStyle style, Rectangle focusBounds)
		{
			// Without a table the rectangle is always drawn; with one, the table's DrawFocusRect
			// setting decides.
			if (OwningTable == null || OwningTable.DrawFocusRect)
			{
				var fore = GetForeColor(style);
				var back = GetBackColor(style);
				ControlPaint.DrawFocusRectangle(g, focusBounds, fore, back);
			}
		}

		protected Point PointFromClient(Point clientPt)
		{
			// Converts through the cell's coordinate system, so frozen cells map differently from
			// scrolled ones; without a table the point is returned unchanged.
			if (this.OwningTable != null)
			{
				return OwningTable.PointFromClient(clientPt, this.CoordinateSystem);
			}

			return clientPt;
		}

		public Size GetPrefferedContentSize(Graphics g, int widthRestrction, int heightRestriction)
		{
			// Passes the cached inherited style, so subclasses only implement the overload that
			// takes an explicit style.
			return GetPrefferedContentSize(g, widthRestrction, heightRestriction, InheritedStyle);
		}

		public abstract Size GetPrefferedContentSize(Graphics g, int widthRestriction,
												int heightRestriction, CyTableViewStyle style);

		#endregion

		#region Internal Properties

		internal override CyTableViewBase.CyCoordinateSystem CoordinateSystem
		{
			get
			{
				// Frozen row and frozen column give Client, a frozen row alone gives VFrozen, a
				// frozen column alone gives HFrozen, and neither gives World.
				if ((this.OwningRow != null) && this.OwningRow.Frozen)
				{
					if ((OwningTable != null) && (this.ColumnIndex >= 0) && OwningTable.Columns[this.ColumnIndex].Frozen)
					{
						return CyTableViewBase.CyCoordinateSystem.Client;
					}
					else
					{
						return CyTableViewBase.CyCoordinateSystem.VFrozen;
					}
				}
				else if ((OwningTable != null) && (this.ColumnIndex >= 0) && OwningTable.Columns[this.ColumnIndex].Frozen)
				{
					return CyTableViewBase.CyCoordinateSystem.HFrozen;
				}
				else
				{
					return CyTableViewBase.CyCoordinateSystem.World;
				}
			}
		}

		#endregion

		#region Events Handling

		protected internal virtual bool ProcessEnterKey(Keys keyData)
		{
			// The base cell never consumes Enter; subclasses may override to do so.
			return false;
		}

		protected virtual void StyleChanged(object sender, CyTableViewStyleChangedEventArgs e)
		{
			if (OwningTable != null)
			{
				// Re-raised with this cell as the source so the table learns which element's style
				// changed.
				this.OwningTable.OnElementStyleChanged(new CyTableViewStyleChangedEventArgs(this, e.Property));
			}
		}

		#endregion

		public class CyErrType
		{
			/// <summary>
			/// Three shared instances, each pairing a tooltip title with the small icon that
			/// DrawErrorIcon paints.
			/// </summary>
			public static readonly CyErrType Error = new CyErrType(Resource1.ErrorToolTipTitle, Resource1.SmallErrorImage);
			public static readonly CyErrType Warning = new CyErrType(Resource1.WarningToolTipTitle, Resource1.SmallWarningImage);
			public static readonly CyErrType Info = new CyErrType(Resource1.InfoToolTipTitle, Resource1.SmallInfoImage);
			
			public string ToolTipTitle { get; private set; }
			public Image Image { get; private set; }

			public CyErrType(string toolTipTitle, Image image)
			{
				this.ToolTipTitle = toolTipTitle;
				this.Image = image;
			}
		}

		public bool EnsureCellVisible(CyScrollPosition position)
		{
			// Returns false and does nothing when the cell lacks either a row or a table.
			if (
					OwningRow == null ||
					OwningTable == null
			   )
				return false;

			// Every ancestor row is expanded first, since a collapsed ancestor makes the cell
			// report AncestorCollapsed and so not be displayed.
			for (var row = OwningRow.ParentRow; row != null; row = row.ParentRow)
			{
				row.Expanded = true;
			}

			OwningTable.EnsureCellVisible(this, position);
			return true;
		}

		public bool IsInEditMode { get; internal set; }
		/// <summary>
		/// Read from the error image resource once, when the class is first used.
		/// </summary>
		public static readonly Size ErrorImageSize = Resource1.SmallErrorImage.Size;
	}
}
