/*
 * Draws a group box whose frame colour, width and style come from properties, with the caption
 * painted over the top line of the frame. Each setter stores its field and calls Refresh, so a
 * change shows at once, and OnPaint reads the fields again on every repaint.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace NorleNo.Common.Base.Controls {
	[ToolboxItem(true), ToolboxBitmap(typeof(GroupBox))]
	public class CyCustomBorderGroupBox : GroupBox {
		#region properties

		[DefaultValue(1)]
		public int BorderWidth {
			get {return this.m_borderWidth;}
			set {
				this.m_borderWidth = value;
				Refresh();
			}
		}

		[DefaultValue(typeof(Color), "Black")]
		public Color BorderColor {
			get {return this.m_borderColor;}
			set {
				this.m_borderColor = value;
				Refresh();
			}
		}

		[DefaultValue(typeof(ButtonBorderStyle), "Solid")]
		public ButtonBorderStyle BorderStyle {
			get {return this.m_borderStyle;}
			set {
				this.m_borderStyle = value;
				Refresh();
			}
		}
		#endregion

		#region members
		private Color m_borderColor = Color.Black;
		private ButtonBorderStyle m_borderStyle = ButtonBorderStyle.Solid;
		private int m_borderWidth = 1;
		#endregion

		/// <summary>
		/// The frame starts half a caption height down, so its top line runs through the middle of
		/// the caption. For example, a 16-pixel-high caption on a 200 by 100 client area gives the
		/// rectangle (0, 8, 200, 92).
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			//Measure font height and set Rectangle to draw the line on
			Size tSize = TextRenderer.MeasureText(Text, Font);
            int h = tSize.Height / 2;
			Rectangle borderRectangle = new Rectangle(0, h, this.ClientRectangle.Width, this.ClientRectangle.Height - h);

			//Draw the border of a groupbox to default specifications.
			ControlPaint.DrawBorder (e.Graphics, borderRectangle,
				BorderColor, m_borderWidth, m_borderStyle,	//Left
				BorderColor, m_borderWidth, m_borderStyle,	//Top
				BorderColor, m_borderWidth, m_borderStyle,	//Right
				BorderColor, m_borderWidth, m_borderStyle);	//Bottom

			//Draw the Groupbox text
			Rectangle textRectangle = new Rectangle(6, 0, tSize.Width, tSize.Height);
			// The caption is drawn after the frame, 6 pixels in from the left, with BackColor
			// behind it, so it covers the part of the frame line it sits on.
			TextRenderer.DrawText (e.Graphics, Text, Font, textRectangle, ForeColor, BackColor, TextFormatFlags.EndEllipsis);
		}
	}
}
