#region Using statements

using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

#endregion // Using Statements

namespace NorleNo.Common.Base.Controls {
	#region CyHeader

	/// <summary>
	/// Custom header control, attempts to emulate the spreadsheet
	/// like behavoir expected of the headers at the
	/// top of each widget pallete.
	/// 
	/// In particular we want to fire off an event when integrity
	/// needs to be restored (ie when a column is selected to be
	/// widened during resizing the selection header can we sure
	/// it will not be too wide and we can maintain integrity
	/// that things fill up the entire 'client area'.
	/// </summary>
	public class CyHeader : UserControl {
		#region Fields
		/// <summary>
		/// Give our header a nice, tall thickness.
		/// </summary>
		public const int LeftRightPadding = 3;
		public const int TopBottomPadding = 4;

		#region Constants
		#region Border
		private const int BORDER_X = -1;
		private const int BORDER_Y = 0;
		private const int TEXT_BORDER_X = -3;
		private const int TEXT_BORDER_Y = -4;
		private const int RESIZE_HALO = 4;
		private const int RESIZE_BAR_WIDTH = 3;
		private const int INVALID_COL = -1;
		#endregion // Border
		private const int GRADIENT_ANGLE = -90;
		private const int MIN_WIDTH = 3;
		private const float MIN_PROPORTION = 0.01f;
		#endregion // Constants

		#region Background
		private Color m_headerColor;
		private Color m_highlightColor;
		private int m_highlightColumn;
		private int m_resizingColumn;
		private int m_resizeX;
		private CyHeaderColumn[] m_columns;
		private bool m_resizable;
		private bool m_maintainProportions;
		private bool m_fillArea;
		private bool m_useResizingGuide;
		private double[] m_proportions;
		#endregion // Background
		private object m_lock = new object();
		#endregion // Fields
		#region Constructors

		#region Default Ctor
		/// <summary>
		/// Simple default ctor, creates color saves.  No columns to start.
		/// </summary>
		public CyHeader() : base() {
			// Starts with no columns, so Count is 0 and the hit tests, painting and proportion
			// loops all do nothing until Columns is set.
			m_columns = new CyHeaderColumn[0];
			m_headerColor = Color.LightGray;
			m_highlightColor = Color.LightBlue;
			m_useResizingGuide = true;
			m_maintainProportions = false;
			m_fillArea = false;
			m_resizable = true;
			// Width may shrink to MIN_WIDTH but height is unconstrained.
			this.MinimumSize = new Size(MIN_WIDTH, 0);
			// INVALID_COL (-1) matches the value HitTest returns past the last column, so a miss
			// clears the highlight.
			m_highlightColumn = INVALID_COL;
			m_resizingColumn = INVALID_COL;
			m_proportions = new double[0];
			InitializeComponent();
			this.SizeChanged += new EventHandler(CyHeader_SizeChanged);
		}
		#endregion // Default Ctor

		#endregion // Constructors
		#region Properties

		#region Indexer
		/// <summary>
		/// Retrieves the column at the given index.
		/// </summary>
		public CyHeaderColumn this[int index] { 
			get {
				return m_columns[index];
			}
		}
		#endregion // Indexer

		#region Count
		/// <summary>
		/// Retrieves the total number of columns this header
		/// contains.
		/// </summary>
		public int Count { 
			get {
				return m_columns.Length;
			}
		}
		#endregion // Count
		#region UseResizingGuide

		/// <summary>
		/// Determines whether or not the control will use the 
		/// resizing guide for highlighting the columns that are
		/// about to be resized.
		/// </summary>
		public bool UseResizingGuide {
			get {
				return m_useResizingGuide;
			}

			set {
				m_useResizingGuide = value;
			}
		}
		#endregion // UseResizingGuide

		#region Resizeable
		/// <summary>
		/// Determines whether or not the control can 
		/// be resized.  Allows you to turn off resizing
		/// even for an api that supports it.
		/// </summary>
		public bool Resizeable {
			get {
				return m_resizable;
			}
			set {
				m_resizable = value;
			}
		}
		#endregion // Resizeable

		#region MaintainColumnProportions
		/// <summary>
		/// Used to signal the maintenance of column proportions;
		/// that is all columns preserving their size percentage
		/// to the width of the control.  This will resize the
		/// columns when the control gets resized.
		/// </summary>
		public bool MaintainColumnProportions {
			get {
				return m_maintainProportions;
			}
			set {
				m_maintainProportions = value;
				if (m_maintainProportions) {
					// Turning the flag on snapshots the current widths; later SizeChanged events
					// scale from this snapshot, not from the widths at that moment.
					GatherProportions();
				}
			}
		}
		#endregion // MaintainColumnProportions

		#region FillArea
		/// <summary>
		/// Generally used in conjunction with the MaintainColumnProportions
		/// property.  It will ensure the entire width of the control is filled.
		/// </summary>
		public bool FillArea {
			get {
				return m_fillArea;
			}
			set {
				m_fillArea = value;
				if (m_fillArea) {
					// With fill on, this also rewrites the column widths so they sum to the
					// control width, not only the proportions.
					GatherProportions();
				}
			}
		}
		#endregion // FillArea
		#region HighlightColor
		/// <summary>
		/// The color to be drawn on current selected column.
		/// </summary>
		public Color HighlightColor {
			get {
				return m_highlightColor;
			}
			set {
				m_highlightColor = value;
			}
		}
		#endregion // HighlightColor
		#region HeaderColor
		/// <summary>
		/// The background color for the control.
		/// </summary>
		public Color HeaderColor {
			get {
				return m_headerColor;
			}
			set {
				m_headerColor = value;
			}
		}
		#endregion // HeaderColor
		#endregion // Properties
		#region Events
		#region ColumnSizeChanging
		private event EventHandler<CyColumnChangedArgs> m_columnSizeChanging;
		public event EventHandler<CyColumnChangedArgs> ColumnSizeChanging {
			add {
				// Subscription uses the same lock object that is passed to CyBasic.RaiseEvent when
				// the events are raised.
				lock(m_lock) {
					m_columnSizeChanging += value;
				}
			}
			remove {
				lock(m_lock) {
					m_columnSizeChanging -= value;
				}
			}
		}
		#endregion // ColumnSizeChanging
		#region ColumnSizeChanged
		private event EventHandler<CyColumnChangedArgs> m_columnSizeChanged;
		public event EventHandler<CyColumnChangedArgs> ColumnSizeChanged {
			add {
				lock(m_lock) {
					m_columnSizeChanged += value;
				}
			}
			remove {
				lock(m_lock) {
					m_columnSizeChanged -= value;
				}
			}
		}
		#endregion // ColumnSizeChanged
		#endregion // Events
		#region Public Methods

		#region Columns
		/// <summary>
		/// Gets or sets the actual columns value.
		/// </summary>
		public CyHeaderColumn[] Columns {
			get {
				return m_columns;
			}
			set {
				// The array is kept by reference, so editing its columns afterwards changes what
				// is drawn without recalculating the proportions.
				m_columns = value;
				if (m_maintainProportions || m_fillArea) {
					GatherProportions();
				}
			}
		}
		#endregion // Columns

		#region GetBounds
		/// <summary>
		/// Gets the boundingbox for a given column.
		/// </summary>
		/// <param name="col">Index of column to potentially change.</param>
		/// <returns>From top to bottom, left to right.</returns>
		public Rectangle GetBounds(int col) {
			// The start includes Padding.Left, while HitTest counts from 0, so the two agree only
			// when the left padding is 0.
			return new Rectangle(ColumnStart(col), Top, m_columns[col].Width, Height);
		}
		#endregion // GetBounds
		#region HitTest
		/// <summary>
		/// Determines which column header you're on based of
		/// a given mouse X value.
		/// </summary>
		/// <param name="x">Mouse x position</param>
		/// <returns>Coordinate of 0 to N (length-1) or -1 if out of bounds</returns>
		public int HitTest(int x) {
			// Right edges accumulate from 0; for widths 50 and 30, x = 49 gives 0, x = 50 gives 1,
			// and x = 80 or more gives -1.
			int acc = 0;
			if (x < 0) {
				return -1;
			}
			for (int i=0;i<m_columns.Length;++i) {
				acc += m_columns[i].Width;
				if (x < acc) {
					return i;
				}
			}
			return -1;
		}
		#endregion // HitTest
		#endregion // Public Methods
		#region Overridden Methods

		#region OnPaint
		/// <summary>
		/// In this method we draw out more or less what is looks like.
		/// </summary>
		/// <param name="e">The graphics surface we're ultimately going to write.</param>
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			// Create background
			Rectangle rect = new Rectangle(0, 0, Width, Height);
			// An angle of -90 runs the gradient vertically between the header color and white.
			using(Brush brush = new LinearGradientBrush(rect, m_headerColor, Color.White, GRADIENT_ANGLE)) {
				e.Graphics.FillRectangle(brush, rect);
			}
			// Draw columns
			int x = Padding.Left;
			using(Pen pen = new Pen(Color.LightGray)) {
				for (int i = 0; i < m_columns.GetLength(0); ++i) {
					rect = new Rectangle(x, 0, m_columns[i].Width, Height);
					// Negative inflation shrinks the text box by 3 px on each side and 4 px top
					// and bottom, so text stays off the separator lines.
					rect.Inflate(TEXT_BORDER_X, TEXT_BORDER_Y);
					TextRenderer.DrawText(e.Graphics, m_columns[i].Text, Font, rect, Color.Black, TextFormatFlags.EndEllipsis);
					x += m_columns[i].Width;
					e.Graphics.DrawLine(pen, x, BORDER_Y, x, Height);
				}
				e.Graphics.DrawLine(pen, 0, Height - LeftRightPadding, Width, Height - LeftRightPadding);
				// Draw guide, if there is a current column
				if (m_highlightColumn != INVALID_COL) {
					// The highlight is painted after all the text, over the plain column.
					DrawColumn(e.Graphics, m_highlightColumn, m_highlightColor);
				}
			}
		}
		#endregion // OnPaint

		#region OnMouseMove
		/// <summary>
		/// This method is responsible for two main things:  highlighting
		/// the current column a mouse is passing over and providing
		/// the appropriate ui for resizing the columns.
		/// </summary>
		/// <param name="e">Mouse arguments related to a mouse position change event.</param>
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			HighlightColumn(e.X);
			// Resizing the columns
			if (m_resizingColumn == INVALID_COL) {
				if (m_resizable) {
					int x = 0;
					// With FillArea on, the last column's right edge is pinned to the control
					// width, so its boundary is never offered as a grab point.
					int cycles = (m_fillArea) ? (m_columns.Length-1) : m_columns.Length;
					for (int i=0;i<cycles;++i) {
						x += m_columns[i].Width;
						// The halo is exclusive: a boundary at 50 reacts for x from 47 to 53.
						if (e.X > (x - RESIZE_HALO) && e.X < (x + RESIZE_HALO)) {
							Cursor = Cursors.SizeWE;
							return;
						}
					}
				}
				Cursor = Cursors.Default;
			} else {
				// Without the guide, PerformResize advances m_resizeX, so each move's delta is the
				// step since the last move; with the guide, m_resizeX stays at the press point and
				// delta is the total drag so far.
				int delta = e.X - m_resizeX;
				// Perform resize only if the resizing guide is not being used
				if (!m_useResizingGuide) {
					PerformResize(m_resizingColumn, delta);
				}
				// Raise Delta Change events
				CyColumnChangedArgs args = new CyColumnChangedArgs(m_resizingColumn, Width, delta, e.X, m_useResizingGuide);
				// Raised on every move while dragging, before the repaint.
				CyBasic.RaiseEvent<CyColumnChangedArgs>(m_columnSizeChanging, this, args, m_lock);
				Refresh();
			}
		}
		#endregion // OnMouseMove

		#region OnMouseLeave
		/// <summary>
		/// Clear highlights if user has left area.
		/// </summary>
		/// <param name="e">Empty argument, no useful information.</param>
		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);
			// Clear the highlight
			if (m_highlightColumn != INVALID_COL) {
				// The order is harmless: Invalidate only queues a paint, which reads the cleared
				// index.
				this.Invalidate();
				m_highlightColumn = INVALID_COL;
			}
		}
		#endregion // OnMouseLeave

		#region OnMouseDown
		/// <summary>
		/// Checks to see if user is clicking on a resize bar.
		/// </summary>
		/// <param name="e">The mouse event arguments.</param>
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			
			// Try to start a resizing operation
			if (m_resizable) {
				int x = 0;
				int cycles = (m_fillArea) ? (m_columns.Length - 1) : m_columns.Length;
				// The loop does not stop at the first match, so when halos of narrow columns
				// overlap the rightmost matching boundary wins.
				for (int i=0;i<cycles;++i) {
					x += m_columns[i].Width;
					if (e.X > (x - RESIZE_HALO) && e.X < (x + RESIZE_HALO)) {
						m_resizingColumn = i;
						m_resizeX = e.X;
					}
				}
			}
		}
		#endregion // OnMouseDown
		#region OnMouseUp
		/// <summary>
		/// Removes the resizing guide and restores the column orders.
		/// </summary>
		/// <param name="e">The mouse event arguments.</param>
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			// Proceed with resizing a column
			if (m_resizingColumn != INVALID_COL) {
				int delta = e.X - m_resizeX;
				// Perform resize is we're using the resizing guide
				if (m_useResizingGuide) {
					// With the guide, the whole drag is applied once, here, on release.
					PerformResize(m_resizingColumn, delta);
				}
				if (m_maintainProportions) {
					// Proportions are re-read after the drag so later control resizes keep the new
					// layout.
					GatherProportions();
				}
				// NewWidth carries the control width, not the column width.
				CyColumnChangedArgs args = new CyColumnChangedArgs(m_resizingColumn, Width, delta, e.X, m_useResizingGuide);
				CyBasic.RaiseEvent<CyColumnChangedArgs>(m_columnSizeChanged, this, args, m_lock);
				Invalidate();
				// Cleared last because the resize, the proportions and the event above all use
				// this index.
				m_resizingColumn = INVALID_COL;
			}
		}
		#endregion // OnMouseUp
		#region Refresh
		/// <summary>
		/// Modifies the refresh event so that only the parent is refreshed if
		/// the resizing guide is not used.  Otherwise the same refresh event occurs.
		/// </summary>
		public override void Refresh() {
			// Without the guide, columns change live, so the parent is repainted, letting anything
			// laid out against these columns follow along.
			if (Parent != null && !UseResizingGuide) {
				Parent.Refresh();
			} else {
				base.Refresh();
			}
		}
		#endregion // Refresh
		#endregion // Overridden Methods
		#region Private Methods
		#region ColumnStart
		/// <summary>
		/// A helper that calculates where a column
		/// starts.
		/// </summary>
		private int ColumnStart(int col) {
			int loc = Padding.Left;
			for (int i=0;i<col;++i) {
				loc += m_columns[i].Width;
			}
			return loc;
		}
		#endregion // ColumnStart
		#region DrawColumn
		/// <summary>
		/// Creates the guide for highlighting a column.
		/// </summary>
		/// <param name="g">The graphics surface to write to.</param>
		/// <param name="col">The column to highlight.</param>
		/// <param name="color">The color represeting the color to highlight with.</param>
		private void DrawColumn(Graphics g, int col, Color color) {
			Rectangle rect = new Rectangle(ColumnStart(col), 0, m_columns[col].Width, Height);
			// Inflating by -1 in x keeps the highlight inside the separator lines on both sides.
			rect.Inflate(BORDER_X, BORDER_Y);
			// Draws the guide.
			using(Brush brush = new LinearGradientBrush(rect, color, Color.White, GRADIENT_ANGLE)) {
				g.FillRectangle(brush, rect);
				// The difference leaves the text box with the same net insets as in OnPaint.
				rect.Inflate(TEXT_BORDER_X - BORDER_X, TEXT_BORDER_Y - BORDER_Y);
				TextRenderer.DrawText(g, m_columns[col].Text, Font, rect, Color.Black, TextFormatFlags.EndEllipsis);
			}
		}
		#endregion // DrawColumn
		#region GatherProportions
		/// <summary>
		/// Calculates all the proportions for each column in the
		/// header control.  Cannot be less than a 1% width.
		/// </summary>
		private void GatherProportions() {
			// The array is always reallocated to the current column count, so it never goes stale
			// in length.
			m_proportions = new double[m_columns.Length];
			if (m_fillArea) {
				// Store widths as percents
				int width = 0;
				for (int i=0;i<m_columns.Length;++i) {
					width += m_columns[i].Width;
				}
				if (m_maintainProportions) {
					for (int i=0;i<m_columns.Length;++i) {
						// Widths are scaled so their sum matches the control: widths 40 and 60
						// (sum 100) in a 150 px control become 60 and 90; truncation loss goes to
						// the last column in FillClientArea.
						m_columns[i].Width = (int)((double)m_columns[i].Width * Width / width);
						m_proportions[i] = (double)m_columns[i].Width / Width;
					}
				} else {
					if (m_columns.Length >= 1) {
						// Without proportions, the first column absorbs the whole difference
						// between the control width and the column sum.
						m_columns[0].Width = m_columns[0].Width + (Width - width);
					}
				}
				FillClientArea();
			}
			// Resulting proportions are from 0 - 1
			for (int i=0;i<m_columns.Length;++i) {
				// Each proportion is the column's share of the control width, floored at 0.01 so
				// no column scales to nothing.
				m_proportions[i] = (double)m_columns[i].Width / this.Width;
				if (m_proportions[i] < MIN_PROPORTION) {
					m_proportions[i] = MIN_PROPORTION;
				}
			}
		}
		#endregion // GatherProportions
		#region CyHeader_SizeChanged
		/// <summary>
		/// Called by the SizeChanged event handler.  This will
		/// compute the new widths for all columns if we're
		/// maintaining proportions.
		/// </summary>
		/// <param name="sender">This object, base Form or other control.</param>
		/// <param name="e">Empty UI event arguments.</param>
		protected void CyHeader_SizeChanged(object sender, EventArgs e) {
			// Resize columns if wants to or already has proper proportions
			if (m_maintainProportions) {
				// Resize columns
				for (int i=0;i<m_columns.Length;++i) {
					// Truncation: at Width 200 a 0.3 share gives 60, and 0.333 gives 66, so the
					// sum can fall short until FillClientArea tops up the last column.
					m_columns[i].Width = (int)(Width * m_proportions[i]);
					if (m_columns[i].Width < m_columns[i].MinimumWidth) {
						// The Width setter already clamps to MinimumWidth, so this check only
						// repeats that rule.
						m_columns[i].Width = m_columns[i].MinimumWidth;
					}
				}
				Refresh();
			}
			// Fill the client area if that's all you want
			if (m_fillArea) {
				// Runs after the proportional pass so that any rounding gap goes to the last
				// column.
				FillClientArea();
			}
		}
		#endregion // CyHeader_SizeChanged
		#region PerformResize
		/// <summary>
		/// Handles the modification of the two columns you're resizing.
		/// </summary>
		/// <param name="col">The column duh.</param>
		/// <param name="delta">The excess/deficit in which the columns need modified by.</param>
		private void PerformResize(int col, int delta) {
			m_columns[m_resizingColumn].Width += delta;
			// If you're maintaining proportions you'll resize two columns instead of one
			if (m_maintainProportions && m_resizingColumn + 1 < m_columns.Length) {
				// The neighbour shrinks by the same amount, keeping the total width unless its
				// minimum width clamps it.
				m_columns[m_resizingColumn + 1].Width -= delta;
			}
			// Moving the anchor makes the next delta relative to this step, so a live drag is not
			// applied twice.
			m_resizeX += delta;
		}
		#endregion // PerformResize
		#region HighlightColumn
		/// <summary>
		/// Redraws the highlighting guide as to keep it on the column
		/// the mouse is highlighting as well.
		/// </summary>
		/// <param name="x">The mouse position, let us determine the current header/column.</param>
		private void HighlightColumn(int x) {
			int col = HitTest(x);
			// Invalidates only when the hovered column changes, not on every mouse move.
			if (col != m_highlightColumn) {
				m_highlightColumn = col;
				this.Invalidate();
			}
		}
		#endregion // HighlightColumn
		#region FillClientArea
		/// <summary>
		/// Adjusts the column widths to fill the client area.
		/// </summary>
		private void FillClientArea() {
			int width = 0;
			// Check that we're really filled...
			if (Parent != null && Parent.Width < Width) {
				// Setting Width raises SizeChanged, whose handler calls back into this method
				// before the rest of this pass runs.
				Width = Parent.Width;
			}
			// Calculate the new area width
			for (int i=0;i<m_columns.Length;++i) {
				width += m_columns[i].Width;
			}
			// Apply lost width to last column
			if (m_columns.Length > 0) {
				// The last column takes the gap or the excess; if the excess exceeds its width
				// above the minimum, the clamp leaves the total wider than the control.
				m_columns[m_columns.Length-1].Width += (Width-width);
			}
		}
		#endregion // FillClientArea
		/// <summary>
		/// Disposes when user wants to.
		/// </summary>
		/// <param name="wasUser">True if user invoked, false otherwise.</param>
		protected override void Dispose(bool wasUser) {
			if (wasUser) {
				// Removing the handler here matches the subscription made in the constructor.
				components.Dispose();
				// Remove our event handler for managed disposal
				SizeChanged -= new EventHandler(CyHeader_SizeChanged);
			}
			base.Dispose(wasUser);
		}

		#region Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			//
			// Flags for custom event handling
			//
			SetStyle(ControlStyles.UserPaint
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.DoubleBuffer, true);
		}
		#endregion
		#endregion // Private Methods
	}
	#endregion // CyHeader

	#region CyColumnChangedArgs

	/// <summary>
	/// This class represents the column data in which custom CyHeaders
	/// sends when clicking on, resizing, and other column events.
	/// </summary>
	public class CyColumnChangedArgs : EventArgs {
		/// <summary>
		/// These fields are readonly, so a handler cannot change what later handlers see.
		/// </summary>
		public readonly int Column;
		public readonly int NewWidth;
		public readonly int DeltaWidth;
		public readonly int LocationX;
		public readonly bool UseResizingGuide;
		
		/// <summary>
		/// Initializes a new instance
		/// </summary>
		/// <param name="col">The column changing size</param>
		/// <param name="newWidth">The new starting width of the columns</param>
		/// <param name="delta">The difference/change in width us from the old value</param>
		/// <param name="locX">The mouse x position of where the mouse event occured.</param>
		/// <param name="useResizingGuide">True if the colo i resizing guide, false otherwise.</param>
		public CyColumnChangedArgs(int col, int newWidth, int delta, int locX, bool useResizingGuide) {
			Column = col;
			NewWidth = newWidth;
			DeltaWidth = delta;
			LocationX = locX;
			UseResizingGuide = useResizingGuide;
		}
	}

	#endregion // CyColumnChangedArgs

	#region CyHeaderColumn
	/// <summary>
	/// Class reporesenting a column header on the HeaderControl.
	/// </summary>
	public class CyHeaderColumn {
		private int m_width;
		private string m_text;
		private int m_minWidth;
		/// <summary>
		/// Represents the header text and size to display.
		/// It should be noted that the supplied text is only displayed
		/// within the boundries of the width.
		/// </summary>
		/// <param name="text">Text to display in the header.</param>
		/// <param name="width">Width of the column in pixels starting from zero.</param>
		public CyHeaderColumn(string text, int width) {
			m_width = width;
			m_text = text;
			// Every column starts with a 7 px minimum, so the Width setter never stores less than
			// 7 unless MinimumWidth is lowered.
			m_minWidth = 7;
		}
		/// <summary>
		/// The text to display on the column header.
		/// </summary>
		public string Text { 
			get {
				return m_text;
			}
		}
		/// <summary>
		/// The width of the column starting from zero.
		/// </summary>
		public int Width { 
			get {
				return m_width;
			}
			set {
				// Smaller values are clamped rather than rejected, so a width set below the
				// minimum is silently raised.
				m_width = (value >= m_minWidth) ? (value) : (m_minWidth);
			}
		}
		/// <summary>
		/// The minimum the width can shrink to when resizing
		/// occurs.  The minimum allows those respecting this
		/// value the ability to ensure the column doesn't look busted.
		/// Otherwise if no minimum is provided all columns are squishable.
		/// </summary>
		public int MinimumWidth { 
			get {
				return m_minWidth;
			}
			set {
				m_minWidth = value;
				// Raising the minimum also widens the column at once, to keep Width at or above
				// MinimumWidth.
				if (m_width < m_minWidth) {
					m_width = m_minWidth;
				}
			}
		}
	}
	#endregion // CyHeaderColumn
}
