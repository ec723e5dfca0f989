/*
 * A row in a tree-shaped table view. It holds its cells, a collection of sub-rows and a link to
 * its parent row. Level, visibility, collapse state, index and navigation order are all worked out
 * by walking those parent links and sibling collections. Setters for the image, the check box,
 * expansion and height tell the owning table when it exists: they ask it to recalculate bounds or
 * repaint, and for Checked and Expanded they raise changing and changed events, where the changing
 * event can cancel the change. When the owning table changes, the new table is passed on to the
 * cells, the sub-rows and the header cell. The inherited style is cached until it is marked dirty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;

namespace NorleNo.Common.Base.Controls
{
	[DebuggerDisplay("{ToString()}")]
	public class CyTableViewRow : CyTableViewBand
	{
		#region Constructors

		/// <summary>
		/// Uses the shared DefaultHeight, which is measured on first use.
		/// </summary>
		public CyTableViewRow() : this(DefaultHeight)
		{
		}

		public CyTableViewRow(params CyTableViewCell[] cells) : this((IEnumerable<CyTableViewCell>)cells)
		{
		}
		public CyTableViewRow(IEnumerable<CyTableViewCell> cells) : this(cells, DefaultHeight)
		{
		}

		/// <summary>
		/// The cells are added only after the chained height constructor has created the cell
		/// collection.
		/// </summary>
		public CyTableViewRow(IEnumerable<CyTableViewCell> cells, int height) : this(height)
		{
			foreach (var cell in cells)
				Cells.Add(cell);
		}

		/// <summary>
		/// Every constructor chain ends here. m_errText is set before HeaderCell is assigned,
		/// because the HeaderCell setter copies ErrorText into the new header cell and must copy an
		/// empty string rather than null. BoundsHeight is clamped to MinHeight, which starts at 10.
		/// </summary>
		public CyTableViewRow(int height)
		{
			m_resizeable = false;
			m_cells = new CyTableViewCellCollection(OwningTable, this);
			m_subRows = new CyTableViewRowCollection(OwningTable, this);
			m_parentRow = null;
			m_imageIndex = -1;
			m_expanded = true;
			BoundsHeight = height;
			m_errText = string.Empty;
			ShowCheckBox = false;
			HeaderCell = new CyTableViewRowGlyphHeaderCell();
			IsPlaceholder = false;
		}

		#endregion

		private CyTableViewCellCollection m_cells;
		private CyTableViewRowCollection m_subRows;
		private CyTableViewRow m_parentRow;
		private int m_imageIndex;
		private bool m_expanded;
		private bool m_checked;

		#region Row Relations

		public CyTableViewRow ParentRow
		{
			get { return m_parentRow; }
			internal set { m_parentRow = value; }
		}

		public CyTableViewRowCollection Rows
		{
			get { return m_subRows; }
		}

		/// <summary>
		/// Walks up from this row's parent and returns true when the given row appears on that
		/// chain, meaning the argument is an ancestor of this row. It returns false for the row
		/// itself, for a top-level row and for null.
		/// </summary>
		public bool IsAncestorOf(CyTableViewRow row)
		{
			CyTableViewRow parent = ParentRow;
			while (parent != null && parent != row)
				parent = parent.ParentRow;
			return (parent != null);
		}

		#endregion Row Relations

		#region Cells

		public CyTableViewCellCollection Cells
		{
			get { return m_cells; }
		}

		/// <summary>
		/// Keeps the cells, sub-rows and header cell pointing at the same table before the base
		/// notification runs.
		/// </summary>
		protected override void OnOwningTableChanged()
		{
			Cells.OwningTable = OwningTable;
			Rows.OwningTable = OwningTable;
			if (HeaderCell != null)
			{
				HeaderCell.OwningTable = OwningTable;
			}
			base.OnOwningTableChanged();
		}

		/// <summary>
		/// A nested row reports visible only if it and every one of its ancestors are visible,
		/// because each parent applies the same rule in turn.
		/// </summary>
		public override bool Visible
		{
			get
			{
				bool s = base.Visible;
				if (ParentRow != null)
				{
					s &= ParentRow.Visible;
				}
				return s;
			}
			set
			{
				base.Visible = value;
			}
		}

		/// <summary>
		/// Top-level rows belong to the table's Rows and nested rows to their parent's Rows. A
		/// detached top-level row has no collection and gets null.
		/// </summary>
		public CyTableViewRowCollection OwningCollection
		{
			get
			{
				if (ParentRow == null)
				{
					if (OwningTable != null)
						return OwningTable.Rows;
					return null;
				}
				return ParentRow.Rows;
			}
		}

		/// <summary>
		/// Measured once as the preferred height of a combo box using the message box font, then
		/// cached in a static field. A cached value of 0 means it has not been measured yet.
		/// </summary>
		public static int DefaultHeight
		{
			get
			{
				if (CyTableViewRow.m_defaultHeight == 0)
				{
					using (ComboBox cbx = new ComboBox() { Font = SystemFonts.MessageBoxFont })
						CyTableViewRow.m_defaultHeight = cbx.PreferredHeight;
				}
				return CyTableViewRow.m_defaultHeight;
			}
		}

		public int MinHeight
		{
			get { return m_minHeight; }
			set { m_minHeight = value; }
		}

		#region Level

		/// <summary>
		/// Counts the ancestors: a top-level row is level 0 and a child of a top-level row is level
		/// 1.
		/// </summary>
		public int Level
		{
			get
			{
				int level = 0;
				for (CyTableViewRow parent = ParentRow; parent != null; parent = parent.ParentRow)
					level++;
				return level;
			}
		}

		int m_minHeight = 10;
		static int m_defaultHeight = 0;

		#endregion Level

		#endregion Cells

		#region Image

		/// <summary>
		/// The image area takes part in layout, so a real change asks the table to recalculate all
		/// bounds. The value -1 set in the constructor yields no image unless Images contains that
		/// index.
		/// </summary>
		public int ImageIndex
		{
			get { return m_imageIndex; }
			set
			{
				if (m_imageIndex != value)
				{
					m_imageIndex = value;
					if (OwningTable != null)
						OwningTable.UpdateAllBounds();
				}
			}
		}

		#endregion Image

		#region Lockable

		public bool IsLeaf
		{
			get { return Rows.Count == 0; }
		}

		#region Expanded

		/// <summary>
		/// Collapsing a row that is an ancestor of the row being edited first ends the edit, and if
		/// EndEdit fails nothing changes. The changing event is raised even when the value is the
		/// same, and it can veto the change. Without a table the value is stored and no events are
		/// raised.
		/// </summary>
		public virtual bool Expanded
		{
			get { return m_expanded; }
			set
			{
				if (OwningTable != null)
				{
					bool endEdit = !value && OwningTable.IsCurrentCellInEditMode &&
						OwningTable.CurrentCell.OwningRow != null &&
						OwningTable.CurrentCell.OwningRow.IsAncestorOf(this);
					if (endEdit && !OwningTable.EndEdit())
						return;

					CyTableViewCancelableRowEventArgs e = new CyTableViewCancelableRowEventArgs(this);
					OwningTable.RaiseRowExpandedChanging(e);
					if (e.Cancel)
						return;
				}

				m_expanded = value;

				if (OwningTable != null)
				{
					OwningTable.UpdateAllBounds();
					CyTableViewRowEventArgs e2 = new CyTableViewRowEventArgs(this);
					OwningTable.RaiseRowExpandedChanged(e2);
				}
			}
		}

		/// <summary>
		/// Only ancestors are checked, so a collapsed row does not count as collapsed for itself.
		/// </summary>
		public bool AncestorCollapsed
		{
			get
			{
				bool collapsed = false;
				for (CyTableViewRow parent = ParentRow; parent != null; parent = parent.ParentRow)
				{
					if (!parent.Expanded)
					{
						collapsed = true;
						break;
					}
				}
				return collapsed;
			}
		}

		#endregion Expanded

		public bool IsPlaceholder { get; internal set;}

		#endregion Lockable

		#region Display

		#region Displayed

		/// <summary>
		/// Rows under a collapsed ancestor are not displayed, even if they are otherwise visible.
		/// </summary>
		public override bool Displayed
		{
			get
			{
				return (!AncestorCollapsed && base.Displayed);
			}
		}

		/// <summary>
		/// Each extra state flag narrows the base match, so every requested flag must hold.
		/// </summary>
		public override bool IsMatch(CyTableViewStates state)
		{
			bool s = base.IsMatch(state);
			if (s && (state & CyTableViewStates.AncestorCollapsed) != 0)
				s = AncestorCollapsed;
			if (s && (state & CyTableViewStates.IsPlaceholder) != 0)
				s = IsPlaceholder;
			return s;
		}

		#endregion

		public int Height
		{
			get { return BoundsHeight; }
			set { BoundsHeight = value; }
		}

		/// <summary>
		/// Clamps the value to MinHeight, so with MinHeight 10 a value of 4 becomes 10. It writes
		/// only when the clamped height differs. Raising MinHeight later does not re-clamp the
		/// current height.
		/// </summary>
		internal override int BoundsHeight
		{
			get
			{
				return base.BoundsHeight;
			}
			set
			{
				int height = Math.Max(MinHeight, value);
				if (BoundsHeight != height)
					base.BoundsHeight = height;
			}
		}

		internal Rectangle PlusMinusSignBounds
		{
			get { return m_plusMinusSignBounds; }
		}
		/// <summary>
		/// Changes the stored rectangle field in place, so later reads of PlusMinusSignBounds see
		/// the new values.
		/// </summary>
		internal void SetPlusMinusBounds(int x, int y, int width, int height)
		{
			m_plusMinusSignBounds.X = x;
			m_plusMinusSignBounds.Y = y;
			m_plusMinusSignBounds.Width = width;
			m_plusMinusSignBounds.Height = height;
		}
		Rectangle m_plusMinusSignBounds;

		internal Rectangle ImageBounds
		{
			get { return m_imageBounds; }
		}
		internal void SetImageBounds(int x, int y, int width, int height)
		{
			m_imageBounds.X = x;
			m_imageBounds.Y = y;
			m_imageBounds.Width = width;
			m_imageBounds.Height = height;
		}
		Rectangle m_imageBounds;

		/// <summary>
		/// Recomputed only when dirty. When the table has an alternating style, rows at even
		/// displayed indexes combine the row style with the table's default style, and odd ones,
		/// for example index 3, combine it with the alternating style. Without a table the row's
		/// own style is used alone.
		/// </summary>
		public override CyTableViewStyle InheritedStyle
		{
			get
			{
				if (InheritedStyleDirty)
				{
					if (OwningTable != null)
					{
						if (OwningTable.AlternatingRowStyle != null)
						{
							int index = OwningTable.GetDisplayedRowIndex(this);
							if (index % 2 == 0)
								m_inheritedStyleCache = CombineStyles(DefaultCellStyle, OwningTable.DefaultCellStyle);
							else
								m_inheritedStyleCache = CombineStyles(DefaultCellStyle, OwningTable.AlternatingRowStyle);
						}
						else
							m_inheritedStyleCache = CombineStyles(DefaultCellStyle, OwningTable.DefaultCellStyle);
					}
					else
						m_inheritedStyleCache = DefaultCellStyle;
					InheritedStyleDirty = false;
				}
				return m_inheritedStyleCache;
			}
		}
		CyTableViewStyle m_inheritedStyleCache;

        /// <summary>
        /// Mirrored into the header cell so the header can show the error.
        /// </summary>
        public string ErrorText
        {
            get
            {
                return m_errText;
            }
            set
            {
                m_errText = value;
                if (HeaderCell != null)
                    HeaderCell.ErrorText = m_errText;
            }
        }

        public CyTableViewCell.CyErrType ErrorType
        {
            get { return m_errorType; }
            set
            {
                m_errorType = value;
                if (HeaderCell != null)
                    HeaderCell.ErrorType = m_errorType;
            }
        }

		#region Checked, Checkable

		/// <summary>
		/// Turning indeterminate on sets m_checked directly, without raising the Checked events.
		/// Turning it off leaves m_checked as it was.
		/// </summary>
		public bool CheckStateIndeterminate
		{
			get { return m_checkStateIndeterminate; }
			set
			{
				if (m_checkStateIndeterminate != value)
				{
					m_checkStateIndeterminate = value;
					if (m_checkStateIndeterminate)
						m_checked = true;
					if (OwningTable != null)
						OwningTable.Invalidate(this);
				}
			}
		}

		public bool ShowCheckBox
		{
			get { return m_showCheckBox; }
			set
			{
				m_showCheckBox = value;
				if (OwningTable != null)
					OwningTable.UpdateAllBounds();
			}
		}

		/// <summary>
		/// The indeterminate flag is cleared first, even when the value is unchanged or the change
		/// is then cancelled. For example, setting Checked to true on an indeterminate row only
		/// clears the flag, because m_checked is already true.
		/// </summary>
		public bool Checked
		{
			get { return m_checked; }
			set
			{
				CheckStateIndeterminate = false;

				if (m_checked != value)
				{
					CyTableViewCancelableRowEventArgs e1 = new CyTableViewCancelableRowEventArgs(this);
					if (OwningTable != null)
						OwningTable.RaiseRowCheckedChanging(e1);
					if (!e1.Cancel)
					{
						m_checked = value;
						if (OwningTable != null)
						{
							OwningTable.Invalidate(this);
							OwningTable.RaiseRowCheckedChanged(new CyTableViewRowEventArgs(this));
						}
					}
				}
			}
		}
		private bool m_checkStateIndeterminate;
		private bool m_showCheckBox;

		private bool CheckBoxHot {get; set;}

		internal Rectangle CheckBoxBounds
		{
			get { return m_checkBoxBounds; }
		}
		internal void SetCheckBoxBounds(int x, int y, int width, int height)
		{
			m_checkBoxBounds.X = x;
			m_checkBoxBounds.Y = y;
			m_checkBoxBounds.Width = width;
			m_checkBoxBounds.Height = height;
		}

		/// <summary>
		/// Hit-tests in the row's own coordinate system and repaints only when the hot state
		/// actually flips.
		/// </summary>
		protected override void OnMouseMove(CyTableViewMouseEventArgs e)
		{
			Point point = OwningTable.PointFromClient(e.Location, CoordinateSystem);
			bool inCheckBox = this.CheckBoxBounds.Contains(point);
			if (inCheckBox != CheckBoxHot)
			{
				CheckBoxHot = inCheckBox;
				OwningTable.Invalidate(this);
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseLeave()
		{
			bool saveHot = CheckBoxHot;
			CheckBoxHot = false;
			if (saveHot && OwningTable != null)
				OwningTable.Invalidate(this);
			base.OnMouseLeave();
		}

		/// <summary>
		/// Picks one of nine renderer states: mixed, checked or unchecked, each in a normal, hot or
		/// pressed form. Pressed needs the box to be hot and the left button to be the only button
		/// held down.
		/// </summary>
		private CheckBoxState GetState()
		{
			CheckBoxState state;
			if (this.CheckStateIndeterminate)
			{
				if (this.CheckBoxHot)
				{
					if (Control.MouseButtons == MouseButtons.Left)
						state = CheckBoxState.MixedPressed;
					else
						state = CheckBoxState.MixedHot;
				}
				else
					state = CheckBoxState.MixedNormal;
			}
			else if (Checked)
			{
				if (CheckBoxHot)
				{
					if (Control.MouseButtons == MouseButtons.Left)
						state = CheckBoxState.CheckedPressed;
					else
						state = CheckBoxState.CheckedHot;
				}
				else
					state = CheckBoxState.CheckedNormal;
			}
			else if (CheckBoxHot)
			{
				if (Control.MouseButtons == MouseButtons.Left)
					state = CheckBoxState.UncheckedPressed;
				else
					state = CheckBoxState.UncheckedHot;
			}
			else
				state = CheckBoxState.UncheckedNormal;
			return state;
		}
		private Rectangle m_checkBoxBounds;

		#endregion Checked, Checkable

		#region Drawing

		protected virtual Image GetImage()
		{
			if (OwningTable.Images.ContainsIndex(ImageIndex))
				return OwningTable.Images[ImageIndex];
			return null;
		}

		/// <summary>
		/// A read-only row whose style asks for it is drawn greyed at the origin of ImageBounds.
		/// Otherwise the image is drawn unscaled and clipped to ImageBounds.
		/// </summary>
		public void DrawImage(Graphics g, Rectangle clipBounds)
		{
			ZalroVio.SuppressUnused(clipBounds);
			Image image = GetImage();
			if (image != null)
			{
				CyTableViewStyle inheritedStyle = InheritedStyle;
				if (Readonly && inheritedStyle.ShowDisabledOnReadonly)
				{
					ControlPaint.DrawImageDisabled(g, image, ImageBounds.X, ImageBounds.Y, inheritedStyle.DisabledBackColor);
				}
				else
				{
                    g.DrawImageUnscaledAndClipped(image, ImageBounds);
				}
			}
		}

		/// <summary>
		/// A zero width means no check box was laid out, so nothing is drawn.
		/// </summary>
		internal void DrawCheckBox(Graphics g, Rectangle clipRect)
		{
			ZalroVio.SuppressUnused(clipRect);
			Rectangle checkBoxBounds = CheckBoxBounds;
			if (checkBoxBounds.Width > 0)
			{
				CheckBoxRenderer.DrawCheckBox(g, CheckBoxBounds.Location, Rectangle.Empty, string.Empty, null, Selected, GetState());
			}
		}
		private string m_errText;
		private CyTableViewCell.CyErrType m_errorType = CyTableViewCell.CyErrType.Error;

		#endregion Drawing
		#endregion Display

		#region Members

		/// <summary>
		/// This is the position among the row's siblings, not in the whole table.
		/// </summary>
		public override int Index
		{
			get
			{
				if (OwningTable == null)
					return -1;
				else
					return OwningCollection.IndexOf(this);
			}
		}

		#region Resizable

		/// <summary>
		/// Auto-size and fill row modes always override the stored flag and report the row as not
		/// resizable.
		/// </summary>
		public override bool Resizable
		{
			get
			{
				if (OwningTable != null)
				{
					switch (OwningTable.RowSizeMode)
					{
						case CyTableViewSizeMode.AutoSizeAllCells:
						case CyTableViewSizeMode.AutoSizeAllCellsExceptHeader:
						case CyTableViewSizeMode.Fill:
						case CyTableViewSizeMode.AutoSizeAllCellsOrFill:
						case CyTableViewSizeMode.AutoSizeAllCellsExceptHeaderOrFill:
						case CyTableViewSizeMode.AutoSizeBasedOnHeaders:
							return false;
					}
				}
				return m_resizeable;
			}
			set 
			{ 
				m_resizeable = value; 
			}
		}
		bool m_resizeable;

		#endregion

		#endregion

		private CyTableViewRowHeaderCell m_headerCell;
#pragma warning disable 109 // do not remove - declared as shadow for system visibility in DataGridView
		new public CyTableViewRowHeaderCell HeaderCell
#pragma warning restore 109
		{
			get { return m_headerCell; }
			set 
			{ 
				m_headerCell = value;
				m_headerCell.OwningRow = this;
				m_headerCell.ErrorText = ErrorText;
				m_headerCell.ErrorType = ErrorType;
			}
		}

		internal override CyTableViewHeaderCell GetHeaderCell()
		{
			return HeaderCell;
		}

		/// <summary>
		/// Frozen rows use the frozen coordinate system and all others use world coordinates.
		/// OnMouseMove relies on this for its hit test.
		/// </summary>
		internal override CyTableViewBase.CyCoordinateSystem CoordinateSystem
		{
			get
			{
				if (this.Frozen)
					return CyTableViewBase.CyCoordinateSystem.VFrozen;
				else
					return CyTableViewBase.CyCoordinateSystem.World;
			}
		}

		#region Navigation

		/// <summary>
		/// Steps backward in pre-order. It moves to the previous sibling's deepest last descendant,
		/// or to the parent when this is the first child. With parent P, children A and B, and A1
		/// under A: before B comes A1, and before A comes P.
		/// </summary>
		public override CyTableViewBand GetPrevItem()
		{
			if (OwningTable != null)
			{
				CyTableViewRowCollection siblings = (ParentRow != null ? ParentRow.Rows : OwningTable.Rows);
				CyTableViewRow prevRow = siblings.GetPreviousItem(this);
				if (prevRow != null)
				{
					prevRow = GetRightMostRow(prevRow);
				}
				else
				{
					prevRow = ParentRow;
				}
				return prevRow;
			}
			return null;
		}

		/// <summary>
		/// Follows last children recursively until it reaches a leaf.
		/// </summary>
		private CyTableViewRow GetRightMostRow(CyTableViewRow row)
		{
			if (row.IsLeaf)
				return row;
			CyTableViewRow r = row.Rows[row.Rows.Count - 1];
			return GetRightMostRow(r);
		}

		/// <summary>
		/// Steps forward in pre-order: to the first child if there is one, otherwise to the next
		/// sibling of the nearest row on the parent chain that has one. Top-level rows fall through
		/// to the table's Rows. Expanded is not checked, so collapsed children are still visited.
		/// After A1 in the example above comes B.
		/// </summary>
		public override CyTableViewBand GetNextItem()
		{
			if (OwningTable != null)
			{
				if (!this.IsLeaf)
				{
					return Rows[0];
				}
				CyTableViewRow parent = ParentRow;
				CyTableViewRow record = this;
				while (parent != null)
				{
					CyTableViewRowCollection siblings = parent.Rows;
					CyTableViewRow nextRow = siblings.GetNextItem(record);
					if (nextRow != null)
					{
						return nextRow;
					}
					record = parent;
					parent = parent.ParentRow;
				}

				return OwningTable.Rows.GetNextItem(record);
			}
			return null;
		}
		#endregion Searches

		#region String Representation

		/// <summary>
		/// Prepends one level at a time. For child 1 of top-level row 2 it builds "Rows[1]." and
		/// then "Rows[2].Rows[1].", and the trailing dot is removed at the end. A detached row
		/// gives an empty string.
		/// </summary>
		private string CreateIndexPath()
		{
			if (OwningCollection == null)
				return string.Empty;
			string indexPath = string.Empty;
			CyTableViewRow row = this;
			while (row != null)
			{
				string rowStr = string.Format("Rows[{0}]", row.OwningCollection.IndexOf(row));
				indexPath = string.Format("{0}.{1}", rowStr, indexPath);
				row = row.ParentRow;
			}
			if (indexPath.EndsWith("."))
				indexPath = indexPath.Remove(indexPath.Length - 1, 1);
			return indexPath;
		}

		/// <summary>
		/// Values 5 and null, where the second cell has an error, give "{5, NULL(!)}". A row with
		/// no cells gives "{}".
		/// </summary>
		private string StringifyCells()
		{
			string cellStr = "{";
			foreach (CyTableViewCell cell in Cells)
			{
				cellStr += (cell.Value != null ? cell.Value.ToString() : "NULL");
				if (!string.IsNullOrEmpty(cell.ErrorText))
					cellStr += "(!)";
				cellStr += ", ";
			}
			if (cellStr.EndsWith(", "))
				cellStr = cellStr.Remove(cellStr.Length - 2, 2);
			cellStr += "}";
			return cellStr;
		}

		public override string ToString()
		{
			// Produces, for example, "Rows[0] {5, NULL}" for a row without an error, or
			// "Rows[0](!) {5, NULL}" when ErrorText is set.
			return string.Format("{0}{1}{2}", CreateIndexPath(), string.IsNullOrEmpty(ErrorText) ? " " : "(!) ", StringifyCells());
		}

		#endregion

        #region Utility

	    /// <summary>
	    /// Assigns values to cells in order and stops at whichever list runs out first. Extra
	    /// values are ignored and extra cells keep their values. With no cells nothing is assigned.
	    /// </summary>
	    public void SetValues(params object[] values)
	    {
	        IEnumerator<CyTableViewCell> enumerator = Cells.GetEnumerator();
            if (enumerator.MoveNext())
            {
                foreach (object value in values)
                {
                    enumerator.Current.Value = value;
                    if (!enumerator.MoveNext())
                        return;
                }
            }
	    }

        #endregion
    }
}
