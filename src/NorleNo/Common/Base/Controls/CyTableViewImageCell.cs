using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Cell that shows an image
    /// </summary>
    public class CyTableViewImageCell : CyTableViewCell
    {
        #region Image
        /// <summary>
        /// Gets or sets the image of this cell
        /// </summary>
		public virtual Image Image
		{
			get
			{
				// Any non-Image value gives null, which shows the style's NullValue image.
				return Value as Image;
			}
			set
			{
				Value = value;
				if (OwningTable != null)
					OwningTable.Invalidate(this);
			}
		}

        /// <summary>
        /// Determines how the image will be drawn
        /// </summary>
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
                    OwningTable.Invalidate(this);
            }
        }

        /// <summary>
        /// Determines the draw mode of the <see cref="CyTableViewImageCell"/>
        /// </summary>
        public enum CyDrawMode 
		{ 
			/// <summary>Image is stretched or shrunk so the entire image fits while preserving the aspect ratio.</summary>
			Zoom, 
			/// <summary>The image is stretched or shrunk to fit the client area</summary>
			StretchImage,
			/// <summary>The image is placed in the upper-left corner of the CyTableViewImageCell</summary>
			Normal, 
			/// <summary>The image is displayed in the middle of the client area</summary>
			CenterImage,
			/// <summary>Image is enlarged or shrunk to fill the padded content area while preserving the aspect ratio.</summary>
			EnlargeToFitPadded
		}
        #endregion

        private CyDrawMode m_drawMode = CyDrawMode.Normal;

        /// <summary>
        /// Creates the cell
        /// </summary>
        /// <param name="spanAllColumns">Determines if this cell will be spans all columns</param>
        public CyTableViewImageCell(bool spanAllColumns) : base(spanAllColumns)
        {
        }

        #region Overrides of CyTableViewCell
        /// <summary>
        /// Draws the cell content within the given bounds and using the given style 
        /// if the cell should be painted.
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="clipBounds">Clipping bounds</param>
        /// <param name="contentBounds">Content bounds</param>
        /// <param name="style">Style</param>
        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
            // Falls back to the style's NullValue when it is an Image; otherwise nothing is drawn
            // into the picture box.
            Image image = (Image == null) ? style.NullValue as Image : Image;
            Color backColor = GetBackColor(style);

			// One static PictureBox does the layout for every image cell, so it is fully
			// reconfigured before each draw.
			m_picBox.Size = contentBounds.Size;
			m_picBox.Image = image;
			m_picBox.SizeMode = GetSizeMode();
            m_picBox.BackColor = backColor;
			// Contents with zero width or height make Bitmap throw ArgumentException.
			using (Bitmap bitmap = new Bitmap(contentBounds.Width, contentBounds.Height))
			{
				m_picBox.DrawToBitmap(bitmap, new Rectangle(Point.Empty, contentBounds.Size));
                // The back colour is made transparent, so image pixels that have that exact colour
                // become see-through too.
                bitmap.MakeTransparent(m_picBox.BackColor);   
				if (style.ShowDisabledOnReadonly && Readonly)
				{
					// Read-only cells are drawn greyed only when the style asks for it.
					ControlPaint.DrawImageDisabled(g, bitmap, contentBounds.X, contentBounds.Y, backColor);
				}
				else
				{
					g.DrawImageUnscaledAndClipped(bitmap, contentBounds);
				}
			}
        }

		private PictureBoxSizeMode GetSizeMode()
		{
			switch (DrawMode)
			{
				case CyDrawMode.Zoom:
				case CyDrawMode.EnlargeToFitPadded:
					return PictureBoxSizeMode.Zoom;
				case CyDrawMode.StretchImage:
					return PictureBoxSizeMode.StretchImage;
				case CyDrawMode.Normal:
					return PictureBoxSizeMode.Normal;
				case CyDrawMode.CenterImage:
					return PictureBoxSizeMode.CenterImage;
				default:
					// Unknown modes draw like Normal, meaning unscaled at the top-left.
					return PictureBoxSizeMode.Normal;
			}
		}

        /// <summary>
        /// Gets the preffered content size of this cell
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="widthRestriction">width restriction</param>
        /// <param name="heightRestriction">Height restriction</param>
        /// <param name="style">Current style</param>
        /// <returns>Current size of the cell</returns>
        /// <remarks>You can overwrite this method to change the size of the <see cref="CyTableViewCell"/></remarks>
        public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
        {
            // Preferred size is the natural image size whatever the draw mode or restrictions;
            // with no image it is empty.
            var imageSize = Image != null ? Image.Size : Size.Empty;
            return imageSize;
        }
        #endregion

        private static PictureBox m_picBox = new PictureBox();
    }
}
