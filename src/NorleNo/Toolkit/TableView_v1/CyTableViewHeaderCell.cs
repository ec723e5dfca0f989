/*
 * Gives header cells their shared behaviour: never selectable and always read-only, with any write
 * to Readonly ignored. Mouse enter and leave set a private Active flag that repaints the cell.
 * While active, and unless AlwaysDisplayInactive is set, colours come from the style's selection
 * colours, focused or unfocused depending on whether the table has focus. It also adds hit tests
 * for the cell and for bands along its right and bottom edges.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using NorleNo.Common.Base;

namespace NorleNo.Toolkit.TableView_v1
{
	public abstract class CyTableViewHeaderCell : CyTableViewTextCell
	{
		bool m_active = false;
		bool m_alwaysDisplayInactive = false;

		protected CyTableViewHeaderCell()
			: base( false )
		{
			Selectable = false;
		}

		private bool Active
		{
			get
			{
				return m_active;
			}
			set
			{
				m_active = value;
				if ( OwningTable != null )
					OwningTable.Invalidate( this );
			}
		}

		public bool AlwaysDisplayInactive
		{
			get
			{
				return m_alwaysDisplayInactive;
			}
			set
			{
				m_alwaysDisplayInactive = value;
			}
		}
		public virtual Rectangle RefreshBounds
		{
			get
			{
				return Bounds;
			}
		}
		public virtual bool IsHitting( Point pt )
		{
			return Bounds.Contains( pt );
		}
		/// <summary>
		/// Tests a band 2*halo wide and one cell high built around the midpoint of the right edge,
		/// rounded to whole pixels. A halo of 3 gives a band 6 pixels wide.
		/// </summary>
		public virtual bool IsHittingRightBorder( int halo, Point pt )
		{
			CyRectangleF boundsTight = new CyRectangleF( new PointF( Right, Top + BoundsHeight / 2f ), 2 * halo, BoundsHeight );
			return Rectangle.Round( boundsTight.RectangleF ).Contains( pt );
		}
		public virtual bool IsHittingBottomBorder( int halo, Point pt )
		{
			CyRectangleF boundsTight = new CyRectangleF( new PointF( Left + BoundsWidth / 2f, Bottom ), BoundsWidth, 2 * halo );
			return Rectangle.Round( boundsTight.RectangleF ).Contains( pt );
		}
		public virtual bool IntersectsWith( Rectangle rect )
		{
			return Bounds.IntersectsWith( rect );
		}

		public override bool Readonly
		{
			get
			{
				return true;
			}
			set
			{ }
		}

		protected override void OnMouseEnter()
		{
			Active = true;
			base.OnMouseEnter();
		}
		protected override void OnMouseLeave()
		{
			Active = false;
			base.OnMouseLeave();
		}

		protected override System.Drawing.Color GetBackColor( CyTableViewStyle style )
		{
			// AlwaysDisplayInactive suppresses the hover colours but not the Active flag or its
			// repaint.
			if ( !AlwaysDisplayInactive && Active )
			{
				if ( OwningTable.ContainsFocus )
					return style.SelectionBackColor;
				else
					return style.UnfocusedSelectionBackColor;
			}
			return base.GetBackColor( style );
		}
		protected override System.Drawing.Color GetForeColor( CyTableViewStyle style )
		{
			if ( !AlwaysDisplayInactive && Active )
			{
				if ( OwningTable.ContainsFocus )
					return style.SelectionForeColor;
				else
					return style.UnfocusedSelectionForeColor;
			}
			return base.GetForeColor( style );
		}
		public override ContextMenuStrip GetInheritedContextMenuStrip()
		{
			if ( OwningTable != null )
				return OwningTable.ContextMenuStrip;
			else
				return null;
		}
		/// <summary>
		/// Here any point inside the cell's client bounds counts; subclasses can narrow the area.
		/// </summary>
		protected internal virtual bool ClickHereCausesSort( Point clientPt )
		{
			return ClientBounds().Contains( clientPt );
		}
	}
}
