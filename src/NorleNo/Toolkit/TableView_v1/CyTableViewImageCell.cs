/*
 * Draws a cell whose value is an image, falling back to the style's null value when the cell has
 * none. One shared off-screen PictureBox lays out the image in the chosen draw mode. The result is
 * copied to a bitmap whose background color is made transparent, then drawn into the cell either
 * normally or greyed out for read-only cells when the style asks for it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Toolkit.TableView_v1
{
    public class CyTableViewImageCell : CyTableViewCell
    {
        public enum CyDrawMode
        {
            Zoom,
            StretchImage,
            Normal,
            CenterImage
        }

		public CyTableViewImageCell(bool spanAllColumns)
			: base(spanAllColumns)
		{

		}

        /// <summary>
        /// Null when Value is not an Image. Setting it repaints the cell if the cell belongs to a
        /// table.
        /// </summary>
        public virtual Image Image
		{
			get
			{
				return Value as Image;
			}
			set
			{
				Value = value;
                if (OwningTable != null)
				{
					OwningTable.Invalidate(this);
				}
			}
		}

        public CyDrawMode DrawMode
        {
            get
            {
                return m_drawMode;
            }
            set
            {
                m_drawMode = value;
                if (OwningTable != null)
                {
                    OwningTable.Invalidate(this);
                }
            }
        }

        private CyDrawMode m_drawMode = CyDrawMode.Normal;

		protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
		{
			// The style's NullValue is used only when it is itself an Image; otherwise fImg stays
			// null and only the picture box background is rendered, which is then made
			// transparent.
			Image fImg = Image == null ? style.NullValue as Image : Image;

            Color backColor = GetBackColor(style);
            m_picBox.Size = contentBounds.Size;
            m_picBox.Image = fImg;
            m_picBox.SizeMode = GetSizeMode();
            m_picBox.BackColor = backColor;

            // The picture box applies the size mode at the content size. Making its back color
            // transparent lets the table's own background show where the box painted empty space.
            using (Bitmap drawFrame = new Bitmap(contentBounds.Width, contentBounds.Height))
            {
                m_picBox.DrawToBitmap(drawFrame, new Rectangle(Point.Empty, contentBounds.Size));
                drawFrame.MakeTransparent(m_picBox.BackColor);
                if (style.ShowDisabledOnReadonly && Readonly)
                {
                    ControlPaint.DrawImageDisabled(g, drawFrame, contentBounds.X, contentBounds.Y, backColor);
                }
                else
                {
                    g.DrawImageUnscaledAndClipped(drawFrame, contentBounds);
                }
            }
		}

        /// <summary>
        /// Shared by every image cell; DrawContents reconfigures it on each call.
        /// </summary>
        private static PictureBox m_picBox = new PictureBox();

        /// <summary>
        /// Maps one-to-one onto PictureBoxSizeMode; unknown values fall back to Normal.
        /// </summary>
        private PictureBoxSizeMode GetSizeMode()
        {
            switch (DrawMode)
            {
                case CyDrawMode.Zoom:
                    return PictureBoxSizeMode.Zoom;
                case CyDrawMode.StretchImage:
                    return PictureBoxSizeMode.StretchImage;
                case CyDrawMode.Normal:
                    return PictureBoxSizeMode.Normal;
                case CyDrawMode.CenterImage:
                    return PictureBoxSizeMode.CenterImage;
                default:
                    return PictureBoxSizeMode.Normal;
            }
        }

		/// <summary>
		/// Returns the image's natural size and ignores the restrictions; the size is empty when
		/// there is no image.
		/// </summary>
		public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
		{
            Size pSize = Image != null ? Image.Size : Size.Empty;
            return pSize;
		}
	}
}
