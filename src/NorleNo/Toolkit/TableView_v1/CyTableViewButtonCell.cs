/*
 * Draws a table cell as a push button whose caption is the cell value's string form, with an
 * optional aligned image, and turns clicks or Enter presses into calls to a handler. Mouse enter
 * and leave set a hover flag, and every mouse event repaints the cell, so DrawContents can pick
 * the Disabled, Pressed, Hot or Normal look from that flag, the read-only state and the live mouse
 * buttons. Image and alignment changes are reported to the owning table as value changes.
 * Preferred size is measured by one shared off-screen Button that is reconfigured on each call.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Diagnostics;
using NorleNo.Common.Base;

namespace NorleNo.Toolkit.TableView_v1
{
    [DebuggerDisplay(@"Text={Text}")]
	public class CyTableViewButtonCell : CyTableViewCell
	{
		public CyTableViewButtonCell(bool spansAllColumns)
			: base(spansAllColumns)
		{

		}

		public CyTableViewButtonClickedDelegate ClickedHandler
		{
			get
			{
				return m_clickedHandler;
			}
			set
			{
				m_clickedHandler = value;
			}
		}

		/// <summary>
		/// Returns null for a null Value, so Text and drawing get null instead of an exception.
		/// </summary>
		protected virtual string ValueAsString
		{
			get
			{
				if (Value != null)
				{
					return Value.ToString();
				}
				else
				{
					return null;
				}
			}
		}

		public string Text
		{
			get
			{
				return ValueAsString;
			}
			set
			{
				Value = value;
			}
		}

		/// <summary>
		/// Setting the image reports a value change to the owning table, if there is one, the same
		/// way a text change would be seen.
		/// </summary>
		public Image Image
		{
			get
			{
				return m_image;
			}
			set
			{
				m_image = value;
				if (OwningTable != null)
                {
                    OwningTable.OnCellValueChange(new CyTableViewCellEventArgs(this));
				}
			}
		}

		public System.Drawing.ContentAlignment ImageAlignment
		{
			get
			{
				return m_imageAlignment;
			}
			set
			{
				m_imageAlignment = value;
				if (OwningTable != null)
				{
					OwningTable.OnCellValueChange(new CyTableViewCellEventArgs(this));
				}
			}
		}

		/// <summary>
		/// Fixed to Overlay, so text and image share one area; the measuring button uses it in
		/// GetPrefferedContentSize.
		/// </summary>
		public TextImageRelation TextImageRelation
		{
			get 
			{
				return TextImageRelation.Overlay;
			}
		}

		#region Events

		/// <summary>
		/// The hover flag drives the Hot and Pressed looks, and the repaint shows the change at
		/// once. Requires the cell to have an owning table.
		/// </summary>
		protected override void OnMouseEnter()
		{
			m_hot = true;
			OwningTable.Invalidate(this);
			base.OnMouseEnter();
		}

		protected override void OnMouseLeave()
		{
			m_hot = false;
			OwningTable.Invalidate(this);
			base.OnMouseLeave();
		}

		/// <summary>
		/// Mouse down and up only repaint; DrawContents reads Control.MouseButtons at paint time to
		/// choose Pressed or Hot.
		/// </summary>
		protected override void OnMouseDown(CyTableViewMouseEventArgs e)
		{
			OwningTable.Invalidate(this);
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(CyTableViewMouseEventArgs e)
		{
			OwningTable.Invalidate(this);
			base.OnMouseUp(e);
		}

		protected override void OnMouseClick(CyTableViewMouseEventArgs e)
		{
			OnClicked();
			base.OnMouseClick(e);
		}

		/// <summary>
		/// Enter acts as a click on an editable cell and is reported as handled; on a read-only
		/// cell the key goes to base handling.
		/// </summary>
		protected internal override bool ProcessEnterKey(Keys keyData)
		{
			if (!Readonly)
			{
				OnClicked();
				return true;
			}
			return base.ProcessEnterKey(keyData);
		}

		#endregion

		#region Drawing Contents

		/// <summary>
		/// The handler runs only when one is set and the cell is editable, so read-only cells
		/// ignore both mouse clicks and Enter.
		/// </summary>
		protected virtual void OnClicked()
		{
			if (ClickedHandler != null && Readonly == false)
			{
				ClickedHandler(this);
			}
		}

		/// <summary>
		/// Places an image-sized rectangle inside the content area according to ImageAlignment; it
		/// is only called when Image is set.
		/// </summary>
		private Rectangle GetImageBounds(Rectangle contentBounds)
		{
			Rectangle imageBounds = CyBasic.AlignRectOnRect(new Rectangle(Point.Empty, Image.Size), contentBounds, ImageAlignment);
			return imageBounds;
		}

		protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
		{
			string fText = ValueAsString;
            PushButtonState buttonState;
            // A read-only cell shows Disabled only if the style asks for it; otherwise it falls to
            // Normal, because the hot branch needs an editable cell.
            if (style.ShowDisabledOnReadonly && Readonly)
            {
                buttonState = PushButtonState.Disabled;
            }
            else if (Readonly == false && m_hot)
            {
                if (Control.MouseButtons == MouseButtons.Left)
                {
                    buttonState = PushButtonState.Pressed;
                }
                else
                {
                    buttonState = PushButtonState.Hot;
                }
            }
            else
            {
                buttonState = PushButtonState.Normal;
            }
			// The text info supplies the format flags, so the caption wraps and aligns like a text
			// cell.
			CyTableViewTextCell.CyTextInfo ti = new CyTableViewTextCell.CyTextInfo(g, fText, style, contentBounds);
			if (Image == null)
			{
                ButtonRenderer.DrawButton(g, contentBounds, fText, style.Font, ti.FormatFlags, false, buttonState);
			}
			else
			{
                ButtonRenderer.DrawButton(g, contentBounds, fText, style.Font, ti.FormatFlags, Image, GetImageBounds(contentBounds), false, buttonState);
			}
		}

		/// <summary>
		/// Ignores the passed bounds and insets the cell bounds by the shared button's margins; for
		/// example, margins of 3 on each side turn a 100x24 cell into a 94x18 focus frame.
		/// </summary>
		protected override void DrawFocusRectangle(Graphics g, Rectangle clipBounds, CyTableViewStyle style, Rectangle focusBounds)
		{
			Rectangle fCell = Bounds;
			fCell.X += m_button.Margin.Left;
			fCell.Y += m_button.Margin.Top;
			fCell.Width -= (m_button.Margin.Left + m_button.Margin.Right);
			fCell.Height -= (m_button.Margin.Top + m_button.Margin.Bottom);
			base.DrawFocusRectangle(g, clipBounds, style, fCell);
		}
		#endregion

		/// <summary>
		/// A restriction of -1 means no limit and becomes int.MaxValue. The static button is reset
		/// to an empty size, loaded with this cell's font, formatted text, image and alignment, and
		/// then asked for its preferred size, so the result follows a real button's layout of the
		/// same content.
		/// </summary>
		public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
		{
            int cWidth = widthRestriction == -1 ? int.MaxValue : widthRestriction;
            int cHeight = heightRestriction == -1 ? int.MaxValue : heightRestriction;
            Size availSize = new Size(cWidth, cHeight);
            Rectangle bounds = new Rectangle(ContentBounds.Location, availSize);
            string tStr = ValueAsString;
            CyTableViewTextCell.CyTextInfo ti = new CyTableViewTextCell.CyTextInfo(g, tStr, style, bounds);
            m_button.Size = Size.Empty;
            m_button.Font = style.Font;
            m_button.Text = ti.FormattedText;
            m_button.Image = Image;
            m_button.ImageAlign = ImageAlignment;
		    m_button.TextImageRelation = TextImageRelation;
            Size prefSize = m_button.GetPreferredSize(availSize);    
		    return prefSize;
		}

		/// <summary>
		/// One button shared by all instances and used only for measuring; each measurement
		/// overwrites its properties.
		/// </summary>
		private static Button m_button = new Button();
		private bool m_hot;
		private Image m_image;
		private System.Drawing.ContentAlignment m_imageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
		private CyTableViewButtonClickedDelegate m_clickedHandler;
	}
}
