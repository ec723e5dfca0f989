/*
 * Shows a "value of max" label centred over a bar filled in proportion to CurrentValue / Max.
 * Changing Max or CurrentValue rewrites the label; changing the colour or padding repaints the
 * cell. DrawContents fills the bar first and then lets the base text cell draw the label on top.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Toolkit.TableView_v1;

namespace NorleNo.Toolkit.TableView_v1
{
	public class CyTableViewProgressCell : CyTableViewTextCell
	{
		int m_max;
		int m_value;
		Color m_progressColor = Color.DarkSeaGreen;
		Padding m_progressPadding;

		public CyTableViewProgressCell( bool spansAllColumns, int max, int value )
			: base( spansAllColumns )
		{
			m_max = max;
			m_value = value;
			m_progressPadding = new Padding( 0 );

			// Replaces any cell style with a new one that centres the label.
			CellStyle = new CyTableViewStyle();
			CellStyle.Alignment = StringAlignment.Center;

			UpdateText();
		}

		private void UpdateText()
		{
			Text = m_value + " of " + m_max;
		}
		public Color ProgressBarColor
		{
			get
			{
				return m_progressColor;
			}
			set
			{
				m_progressColor = value;
				if ( OwningTable != null )
					OwningTable.Invalidate( this );
			}
		}
		public int Max
		{
			get
			{
				return m_max;
			}
			set
			{
				m_max = value;
				UpdateText();
			}
		}
		public int CurrentValue
		{
			get
			{
				return m_value;
			}
			set
			{
				m_value = value;
				UpdateText();
			}
		}
		public Padding ProgressBarPadding
		{
			get
			{
				return m_progressPadding;
			}
			set
			{
				m_progressPadding = value;
				if ( OwningTable != null )
					OwningTable.Invalidate( this );
			}
		}
		protected override void DrawContents( Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style )
		{
			// textBounds is the content minus the style padding. The bar is inset further by
			// ProgressBarPadding, while the label gets the content minus ProgressBarPadding alone.
			Rectangle textBounds = new Rectangle( contentBounds.X + style.Padding.Left, contentBounds.Y + style.Padding.Top, contentBounds.Width - ( style.Padding.Left + style.Padding.Right ), contentBounds.Height - ( style.Padding.Top + style.Padding.Bottom ) );

			Rectangle backBounds = new Rectangle( contentBounds.X + ProgressBarPadding.Left, contentBounds.Y + ProgressBarPadding.Top, contentBounds.Width - ( ProgressBarPadding.Left + ProgressBarPadding.Right ), contentBounds.Height - ( ProgressBarPadding.Top + ProgressBarPadding.Bottom ) );
			Rectangle paddedRect = new Rectangle( textBounds.X + ProgressBarPadding.Left, textBounds.Y + ProgressBarPadding.Top, textBounds.Width - ( ProgressBarPadding.Left + ProgressBarPadding.Right ), textBounds.Height - ( ProgressBarPadding.Top + ProgressBarPadding.Bottom ) );

			// Pixels per unit, for example 100 pixels / 40 = 2.5, so a value of 10 fills Round(25)
			// = 25 pixels.
			double widthMultiple = paddedRect.Width / (double)Max;

			// A zero Max fills the whole bar, and values above Max are capped at the bar width.
			Rectangle progressBounds = new Rectangle( paddedRect.X, paddedRect.Y, Max == 0 ? paddedRect.Width : Math.Min( ( int )Math.Round( widthMultiple * CurrentValue ), paddedRect.Width ), paddedRect.Height );

			using ( SolidBrush b = new SolidBrush( ProgressBarColor ) )
				g.FillRectangle( b, progressBounds );

			base.DrawContents( g, clipBounds, backBounds, style );
		}
	}
}
