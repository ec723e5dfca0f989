/*
 * Draws a column header cell with a gradient background, a partial border, the base text and, when
 * the table is sorted on this column, a sort glyph at the right. SetContentBounds takes the glyph
 * width from the text area and records SortGlyphBounds. DrawContents and GetPrefferedContentSize
 * compute the glyph from the table's sorted column and sort order the same way. The cell always
 * reports itself as frozen. Its inherited style is cached until marked dirty and combines the
 * cell's own style with the table's default column-header style.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using NorleNo.Common.Base;

namespace NorleNo.Toolkit.TableView_v1
{
	public class CyTableViewColumnHeaderCell : CyTableViewHeaderCell
	{
		private const float GRADIENT_ANGLE = -90f;

		public CyTableViewColumnHeaderCell()
			: this( string.Empty )
		{ }

		public CyTableViewColumnHeaderCell( string text )
		{
			Text = text;
		}

		public Rectangle SortGlyphBounds
		{
			get;
			set;
		}

		public override bool Frozen
		{
			get
			{
				return true;
			}
		}

		public override bool Displayed
		{
			get
			{
				// A header is hidden whenever the table turns column headers off, whatever the
				// base visibility says.
				return base.Displayed && OwningTable.ColumnHeadersVisible;
			}
		}

		protected virtual void DrawSortGlyph( Graphics g, Rectangle clipBounds, Rectangle glyphBounds, Image glyphImage )
		{
			g.DrawImageUnscaledAndClipped( glyphImage, glyphBounds );
		}

		protected override void DrawBackground( Graphics g, Rectangle clipBounds, CyTableViewStyle style )
		{
			Color backColor = GetBackColor( style );
			// LinearGradientBrush rejects an empty rectangle, so a zero-width or zero-height
			// header gets no fill.
			if ( BoundsWidth > 0 && BoundsHeight > 0 )
			{
				using ( Brush brush = new LinearGradientBrush( this.Bounds, backColor, Color.White, GRADIENT_ANGLE ) )
					g.FillRectangle( brush, Bounds );
			}
		}

		protected override void DrawBorder( Graphics g, System.Drawing.Rectangle clipBounds, CyTableViewStyle style )
		{
			// No left edge, and 1-pixel top, right and bottom edges; only the right edge uses the
			// style's border style, so neighbouring headers share one divider.
			ControlPaint.DrawBorder( g, this.Bounds, style.BorderColor, 0, ButtonBorderStyle.None, style.BorderColor, 1, ButtonBorderStyle.Solid, style.BorderColor, 1, style.BorderStyle, style.BorderColor, 1, ButtonBorderStyle.Solid );
		}

		protected internal override void SetContentBounds( int x, int y, int width, int height )
		{
			Rectangle remainder = _setContentBounds( x, y, width, height );
			base.SetContentBounds( remainder.X, remainder.Y, remainder.Width, remainder.Height );
		}
		/// <summary>
		/// Also sets SortGlyphBounds, which GetPrefferedContentSize later reads. An empty glyph
		/// size gives an empty glyph area and leaves the full width for text.
		/// </summary>
		protected virtual Rectangle _setContentBounds( int x, int y, int width, int height )
		{
			Image glyph = GetSortGlyph( SortGlyphDirection );
			if ( glyph != null )
			{
				SortGlyphBounds = CalcSortGlyphBounds( glyph.Size );
				return new Rectangle( x, y, width - glyph.Width, height );
			}
			else
			{
				SortGlyphBounds = CalcSortGlyphBounds( Size.Empty );
				return new Rectangle( x, y, width, height );
			}

		}

		protected override void DrawContents( Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style )
		{
			base.DrawContents( g, clipBounds, contentBounds, style );

			Image glyph = GetSortGlyph( SortGlyphDirection );
			if ( glyph != null )
			{
				Rectangle glyphBounds = CalcSortGlyphBounds( glyph.Size );
				DrawSortGlyph( g, clipBounds, glyphBounds, glyph );
			}
		}

		/// <summary>
		/// The result depends on whether this cell's column is frozen: Client for a frozen column,
		/// VFrozen otherwise.
		/// </summary>
		internal override CyTableViewBase.CyCoordinateSystem CoordinateSystem
		{
			get
			{
				if ( OwningTable.Columns[ColumnIndex].Frozen )
					return CyTableViewBase.CyCoordinateSystem.Client;
				else
					return CyTableViewBase.CyCoordinateSystem.VFrozen;
			}
		}

		CyTableViewStyle m_inheritedStyleCache;
		public override CyTableViewStyle InheritedStyle
		{
			get
			{
				// Rebuilds the cache only after InheritedStyleDirty is set. Without an owning
				// table the cell's own Style is cached as it is.
				if ( InheritedStyleDirty )
				{
					CyTableViewStyle style = Style;

					if ( OwningTable != null )
						style = CombineStyles( style, OwningTable.DefaultColumnHeadersStyle );

					m_inheritedStyleCache = style;
					InheritedStyleDirty = false;
				}

				return m_inheritedStyleCache;
			}
		}

		private static readonly Image m_ascendingImage = Resource1.AscendingImage;
		public CyTableViewSortDirection SortGlyphDirection
		{
			// Non-None only for the column the owning table currently sorts on; then it returns
			// the table's sort order.
			get
			{
				if ( OwningTable != null &&
					OwningTable.SortedColumn != null &&
					OwningTable.SortedColumn.Index == ColumnIndex )
				{
					return OwningTable.SortOrder;
				}
				return CyTableViewSortDirection.None;
			}
		}
		private static readonly Image m_descendingImage = Resource1.DescendingImage;
		protected virtual Image GetSortGlyph( CyTableViewSortDirection direction )
		{
			switch ( direction )
			{
				case CyTableViewSortDirection.None:
					return null;
				case CyTableViewSortDirection.Ascending:
					return m_ascendingImage;
				case CyTableViewSortDirection.Descending:
					return m_descendingImage;
				default:
					return null;
			}
		}

		public override Size GetPrefferedContentSize( System.Drawing.Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style )
		{
			// -1 means no limit and becomes int.MaxValue, so the text is measured from
			// ContentBounds' location in a box as large as allowed.
			int maxWidth = widthRestriction == -1 ? int.MaxValue : widthRestriction;
			int maxHeight = heightRestriction == -1 ? int.MaxValue : heightRestriction;

			Size restriction = new Size( maxWidth, maxHeight );

			Rectangle drawWithin = ContentBounds;

			Rectangle bounds = new Rectangle( drawWithin.Location, restriction );

			CyTextInfo txtInfo = new CyTextInfo( g, Text, style, bounds );

			Size text = txtInfo.PrefferedSize;

			Image sortGlyph = GetSortGlyph( SortGlyphDirection );
			if ( sortGlyph != null )
				text.Width += sortGlyph.Width;

			// Uses the SortGlyphBounds stored by the last SetContentBounds, not the glyph found
			// just above.
			text.Height = Math.Max( text.Height, SortGlyphBounds.Height );

			return text;
		}

		/// <summary>
		/// Right-aligns a glyph-sized box at the cell's right edge, then places it with
		/// CyBasic.CenterRectOnRect within a strip of the same x and width that spans the full cell
		/// height.
		/// </summary>
		protected virtual Rectangle CalcSortGlyphBounds( Size sortGlyphSize )
		{
			Rectangle sortGlyphbounds;
			Rectangle TheBounds = Bounds;
			sortGlyphbounds = new Rectangle( TheBounds.Right - sortGlyphSize.Width, Bounds.Top, sortGlyphSize.Width, sortGlyphSize.Height );
			sortGlyphbounds = CyBasic.CenterRectOnRect( sortGlyphbounds, new Rectangle( sortGlyphbounds.X, sortGlyphbounds.Y, sortGlyphbounds.Width, Bounds.Height ) );
			return sortGlyphbounds;
		}
	}
}
