/*
 * Adds an optional drop-down area to a column header. When DropDownEnabled is set and Items is not
 * empty, a SplitWidth strip at the right of the content shows a separator line and a down arrow. A
 * left click while the mouse is over that strip opens the cell's menu below the header. The same
 * strip is removed from the area that sorts the column and is added to the preferred width.
 */
using System;
using System.Linq;
using System.Drawing;

using NorleNo.Common.Base;
using System.Windows.Forms;

namespace NorleNo.Toolkit.TableView_v1
{
	public class CyTableViewSplitColumnHeaderCell : CyTableViewColumnHeaderCell
	{
		const int SplitWidth = 10;
		const int SplitArrowSize = 5;

		ContextMenuStrip m_menuStrip;

		public CyTableViewSplitColumnHeaderCell()
		{
			m_menuStrip = new ContextMenuStrip();
			// The menu is created once and reused for each opening; Items exposes its item
			// collection directly.
			m_menuStrip.Renderer = new ToolStripSystemRenderer();
			DropDownEnabled = true;
		}

		public bool DropDownEnabled
		{
			get;
			set;
		}
		bool m_hot = false;
		public ToolStripItemCollection Items
		{
			get
			{
				return m_menuStrip.Items;
			}
		}
		public void CloseMenu()
		{
			m_menuStrip.Close();
		}
		private Rectangle CalcSplitBounds( Rectangle contentBounds )
		{
			Rectangle splitBounds;
			if ( DropDownEnabled && Items.Count > 0 )
			{
				splitBounds = new Rectangle( contentBounds.Right - SplitWidth, contentBounds.Y, SplitWidth, contentBounds.Height );
			}
			else
				splitBounds = Rectangle.Empty;
			return splitBounds;
		}

		/// <summary>
		/// Unlike CalcSplitBounds, the hit area runs to the cell's outer right edge, so the padding
		/// beyond the content also counts as part of the strip.
		/// </summary>
		private Rectangle CalcSplitHitBounds( Rectangle contentBounds )
		{
			Rectangle splitBounds;
			if ( DropDownEnabled && Items.Count > 0 )
			{
				splitBounds = new Rectangle( contentBounds.Right - SplitWidth, contentBounds.Y, Bounds.Right - ( contentBounds.Right - SplitWidth ), contentBounds.Height );
			}
			else
				splitBounds = Rectangle.Empty;
			return splitBounds;
		}

		protected override void OnMouseMove( CyTableViewMouseEventArgs e )
		{
			Point pt = OwningTable.PointFromClient( e.Location, CoordinateSystem );

			Rectangle splitBounds = CalcSplitHitBounds( ContentBounds );

			bool hot = splitBounds.Contains( pt );

			if ( hot != m_hot )
			{
				m_hot = hot;
				OwningTable.Invalidate( this );
			}

			base.OnMouseMove( e );
		}

		protected override void OnMouseClick( CyTableViewMouseEventArgs e )
		{
			// m_hot comes from the last mouse move, so the click is checked against the strip the
			// mouse was last over, not the click location.
			if ( e.Button == MouseButtons.Left &&
				m_hot &&
				DropDownEnabled &&
				Items.Count > 0 )
			{
				m_menuStrip.Show( OwningTable, new Point( Bounds.Left, Bounds.Bottom ) );
			}
			base.OnMouseClick( e );
		}

		protected override void OnMouseLeave()
		{
			if ( m_hot )
			{
				m_hot = false;
				OwningTable.Invalidate( this );
			}
			base.OnMouseLeave();
		}

		protected override void DrawContents( Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style )
		{
			if ( DropDownEnabled && Items.Count > 0 )
			{
				Rectangle splitBounds = CalcSplitBounds( contentBounds );

				Rectangle arrowBounds = CyBasic.CenterRectOnRect( new Rectangle( 0, 0, SplitArrowSize, SplitArrowSize ), splitBounds );

				Rectangle textBounds = new Rectangle( contentBounds.X, contentBounds.Y, contentBounds.Width - splitBounds.Width, contentBounds.Height );

				// Insets the separator 3 pixels from top and bottom, and draws only its left edge
				// as a vertical line.
				Rectangle borderBounds = new Rectangle( splitBounds.X, splitBounds.Y + 3, splitBounds.Width, splitBounds.Height - 6 );
				ControlPaint.DrawBorder( g, borderBounds, style.BorderColor, 1, ButtonBorderStyle.Solid, style.BorderColor, 0, ButtonBorderStyle.None, style.BorderColor, 0, ButtonBorderStyle.None, style.BorderColor, 0, ButtonBorderStyle.None );
				DrawDownArrow( g, arrowBounds );

				base.DrawContents( g, clipBounds, textBounds, style );
			}
			else
				base.DrawContents( g, clipBounds, contentBounds, style );
		}

		private void DrawDownArrow( Graphics g, Rectangle bounds )
		{
			// A filled triangle: the top edge runs across the bounds and the tip sits at the
			// bottom centre, a 5x5 box for the arrow.
			g.FillPolygon( Brushes.Black, new Point[]{ bounds.Location, new Point( bounds.Right, bounds.Top ), new Point( bounds.Left + bounds.Width / 2, bounds.Bottom ), bounds.Location });
		}

		public override Size GetPrefferedContentSize( System.Drawing.Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style )
		{
			Rectangle splitBounds = CalcSplitBounds( ContentBounds );

			int availableWidth = widthRestriction;
			// -1 means unlimited and is passed through unchanged. The strip width is still added
			// afterwards, and it is zero when the drop-down is off.
			if ( availableWidth != -1 )
				availableWidth -= splitBounds.Width;

			Size textSize = base.GetPrefferedContentSize( g, availableWidth, heightRestriction, style );

			textSize.Width += splitBounds.Width;

			return textSize;
		}

		protected internal override bool ClickHereCausesSort( Point clientPt )
		{
			Rectangle splitBounds = CalcSplitHitBounds( ContentBounds );
			Rectangle clientBounds = ClientBounds();
			// Removes the hit strip's width from the right of the client area, so a click that
			// opens the menu does not also sort.
			clientBounds.Width -= splitBounds.Width;
			return clientBounds.Contains( clientPt );
		}
	}
}
