/*
 * Defines the cells and column headers of the device selector table. CyCellData holds one value
 * with its display form, tooltip and filter string; its equality uses the filter string, while its
 * ordering uses a comparison delegate. The multi-line text cell and the image cell each take a
 * CySortedCellDataCollection as Value, and on every set they rebuild a tooltip and a cached text
 * or image. Their Text and Image getters return that cache rather than the base value. The
 * vertical header rotates its text and swaps its preferred size, and the part image header paints
 * itself through an off-screen PictureBox.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.GdeGfxlib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NorleNo.Common.ProjMgmt.DeviceSelector
{
    /// <summary>
    /// Equality and ordering come from different sources, so two items that are Equal can still
    /// compare as non-zero if the delegate orders them by something else.
    /// </summary>
    class CyCellData : IComparable
    {
        private object m_value;
        private object m_displayValue;        
        private string m_tooltip;
        private string m_filterDisplayString;
        private CyDevCatRscValueType m_dataType;
        /// <summary>
        /// Supplied by the creator of each instance, so each column can sort its cells in its own
        /// way.
        /// </summary>
        private Comparison<CyCellData> m_compare;

        public object Value
        {
            get
            {
                return m_value;
            }
        }

        public object DisplayValue
        {
            get
            {
                return m_displayValue;
            }
        }

        public String ToolTip
        {
            get
            {
                return m_tooltip;
            }
        }

        public string FilterDisplayString
        {
            get
            {
                return m_filterDisplayString;
            }
        }

        public CyDevCatRscValueType DataType
        {
            get
            {
                return m_dataType;
            }
        }

        public CyCellData(object value, object displayValue, string tooltip, string filterDisplayString, CyDevCatRscValueType dataType, Comparison<CyCellData> compare)
        {
            m_value = value;
            m_displayValue = displayValue;
            m_tooltip = tooltip;
            m_filterDisplayString = filterDisplayString;
            m_dataType = dataType;
            m_compare = compare;
        }

        #region IComparable Members

        public int CompareTo(Object obj)
        {
            // An argument that is not a CyCellData becomes null through 'as' and is still handed
            // to m_compare, so the delegate decides how null orders.
            CyCellData cellData = obj as CyCellData;
            return m_compare(this, cellData);

        }

        public override bool Equals(Object obj)
        {
            CyCellData cellData = obj as CyCellData;
            if (cellData == null)
            {

                return false;
            }
            else
            {
                // Only the filter string counts: two cells with different Value but filter string
                // "X" are equal, and String.Equals treats two null strings as equal.
                return String.Equals(FilterDisplayString, cellData.FilterDisplayString);
            }
        }

        public override int GetHashCode()
        {
            // Hashes the same string that Equals compares and maps null to empty, so null filter
            // strings hash without throwing and stay consistent with Equals.
            return (FilterDisplayString ?? String.Empty).GetHashCode();
        }

        #endregion
    }

    class CyTVMultiLineTextCell : CyTableViewTextCell
    {
        private string m_formattedValue;

        public CyTVMultiLineTextCell()
            : base(false)
        {

        }

        public override object Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // The tooltip and formatted text are built before base.Value is stored, so Text
                // already matches the new value. Any value that is not a collection gets an empty
                // tooltip and the style's null text.
                CySortedCellDataCollection col = value as CySortedCellDataCollection;
                ToolTipText = col != null ? MakeToolTip(col) : string.Empty;
                m_formattedValue = MakeFormattedObj(col);
                base.Value = value;
            }
        }

        private string MakeToolTip(CySortedCellDataCollection collection)
        {
            string tooltip = string.Empty;
            foreach (CyCellData data in collection.Items)
            {
                if (!string.IsNullOrEmpty(data.ToolTip))
                {
                    // Items with a null or empty tooltip are skipped, so tooltips "a", "" and "b"
                    // give "a, b" with no empty gap.
                    tooltip = tooltip + data.ToolTip + ", ";
                }
            }

            // remove last comma and blank
            if (tooltip != string.Empty)
            {
                tooltip = tooltip.Remove(tooltip.Length - 2, 2);
            }

            return tooltip;
        }

        private string MakeFormattedObj(CySortedCellDataCollection collection)
        {
            if (collection == null)
            {
                // A missing collection is shown with the style's NullValue, not an empty string.
                return Style.NullValue.ToString();
            }

            System.Text.StringBuilder formattedString = new System.Text.StringBuilder();
            foreach (CyCellData data in collection.Items)
            {
                // Each item goes on its own line, and TrimEnd drops the final line break, so items
                // "A" and "B" become "A", a newline, then "B".
                formattedString.AppendLine(data.DisplayValue.ToString());
            }
            return formattedString.ToString().TrimEnd();
        }

        /// <summary>
        /// The getter returns the text cached by the Value setter. Setting Text only reaches
        /// base.Text and does not change what the getter returns until Value is set again.
        /// </summary>
        public override string Text
        {
            get
            {
                return m_formattedValue;
            }
            set
            {
                base.Text = value;
            }
        }
    }

    class CyTVImageCell : CyTableViewImageCell
    {
        private Image m_formattedValue;

        public CyTVImageCell()
            : base(false)
        {
            DrawMode = CyTableViewImageCell.CyDrawMode.EnlargeToFitPadded;
        }

        public override object Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                CySortedCellDataCollection col = value as CySortedCellDataCollection;
                ToolTipText = col != null ? MakeToolTip(col) : string.Empty;
                m_formattedValue = MakeFormattedImage(col);
                base.Value = value;
            }
        }

        private string MakeToolTip(CySortedCellDataCollection collection)
        {
            string tooltip = string.Empty;
            foreach (CyCellData data in collection.Items)
            {
                // Every item adds a separator here, empty tooltips included, so "a", "" and "b"
                // give "a, , b".
                tooltip = tooltip + data.ToolTip + ", ";                
            }

            // remove last comma and blank
            if (tooltip != string.Empty)
            {
                tooltip = tooltip.Remove(tooltip.Length - 2, 2);
            }

            return tooltip;
        }

        private Image MakeFormattedImage(CySortedCellDataCollection collection)
        {
            if (collection == null)
            {
                // A missing collection shows the shared hyphen image.
                return CyPrjMgmtResource.HyphenImage;
            }

            List<Image> images = new List<Image>();

            Size imageSize = new Size(0,0);            
            foreach (CyCellData data in collection.Items)
            {
                Image image = data.DisplayValue as Image;
                if (image != null)
                {
                    images.Add(image);
                    // Both dimensions are summed: images of 16x16 and 20x10 give a 36x26 bitmap,
                    // drawn at y=0 and y=16 along the left edge.
                    imageSize.Width += image.Width;
                    imageSize.Height += image.Height;
                }
            }

            // No item holds an image (the cleared fit result): shown as a missing collection is.
            if (images.Count == 0)
            {
                return CyPrjMgmtResource.HyphenImage;
            }
            // A new bitmap is created on each Value set and kept as the cell's cached image.
            Bitmap bitmap = new Bitmap(imageSize.Width, imageSize.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                int y = 0;
                foreach (Image image in images)
                {
                    g.DrawImageUnscaled(image, 0, y);
                    // Moving y down by each image's height stacks the images with no overlap.
                    y += image.Height;
                }
            }
            return bitmap;
        }

        /// <summary>
        /// The getter returns the composite built from Value. The setter only reaches the base
        /// image, the same as Text in the text cell.
        /// </summary>
        public override Image Image
        {
            get
            {
                return m_formattedValue;
            }
            set
            {
                base.Image = value;
            }
        }
    }

    /// <summary>
    /// Header cell whose text reads from bottom to top, with the sort glyph at the bottom.
    /// </summary>
    public class CyTVVerticalHeaderCell : CyTableViewColumnHeaderCell
    {
        private StringFormat m_fmt;

        public CyTVVerticalHeaderCell()
            : base()
        {
            m_fmt = new StringFormat();
            m_fmt = new StringFormat();
            m_fmt.Alignment = StringAlignment.Near;
            m_fmt.LineAlignment = StringAlignment.Center;
        }

        public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
        {
            // Let the base type take care of it first
            Size size = base.GetPrefferedContentSize(g, widthRestriction, heightRestriction, style);

            // Then just swap the size for rotation
            return new Size(size.Height, size.Width);
        }

        #region Implementation routines for elements with contents

        protected override Rectangle _setContentBounds(int x, int y, int width, int height)
        {

            // SortGlyphBounds is set here, before DrawContents reads it. The content height is cut
            // by the glyph's height so the text stays clear of it.
            Image glyph = GetSortGlyph(SortGlyphDirection);
            if (glyph != null)
            {
                SortGlyphBounds = CalcSortGlyphBounds(glyph.Size);

                return new Rectangle(x, y, width, height - glyph.Height);
            }
            else
            {
                SortGlyphBounds = CalcSortGlyphBounds(Size.Empty);

                return new Rectangle(x, y, width, height);
            }
        }

        protected override void DrawBackground(Graphics g, Rectangle clipBounds, CyTableViewStyle style)
        {
            Color backColor = GetBackColor(style);
            // Zero or negative bounds are not filled.
            if (Bounds.Width > 0 && Bounds.Height > 0)
            {
                using (Brush brush = new SolidBrush(backColor))
                {
                    g.FillRectangle(brush, Bounds);
                }
            }

        }

        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
            String drawString = Text;

            Font drawFont = InheritedStyle.Font;

            // Let's treat this as a rendering context
            GraphicsState originalState = g.Save();

            // The anchor is the horizontal centre at the bottom, inside the padding. With Near
            // alignment the text starts there after rotation and runs upward, and Center line
            // alignment centres it across the column width.
            Point p = new Point(contentBounds.Left + contentBounds.Width / 2, contentBounds.Bottom - style.Padding.Bottom);



            Matrix rotate = CyShape.GetMatrixRotateAt(-90f, p);
            Matrix x = g.Transform;
            // The rotation is combined with the current transform rather than replacing it, which
            // keeps any offset already applied.
            x.Multiply(rotate);
            g.Transform = x;

            using (Brush drawBrush = new SolidBrush(style.ForeColor))
            {
                g.DrawString(drawString, drawFont, drawBrush, p, m_fmt);

            }
            g.Restore(originalState);

            Image glyph = GetSortGlyph(SortGlyphDirection);
            if (glyph != null)
            {
                DrawSortGlyph(g, clipBounds, SortGlyphBounds, glyph);
            }
        }

        protected override Rectangle CalcSortGlyphBounds(Size sortGlyphSize)
        {

            Rectangle r = new Rectangle(0, 0, sortGlyphSize.Width, sortGlyphSize.Height);
            r = CyBasic.CenterRectOnRect(r, Bounds);
            // The glyph is first centred on the bounds, then moved to rest on the bottom padding:
            // bottom 100, padding 4 and height 8 give Y=88.
            r.Y = Bounds.Bottom - InheritedStyle.Padding.Bottom - sortGlyphSize.Height;
            return r;
        }

        #endregion
    }

    /// <summary>
    /// Header cell that shows a device picture, drawn by a PictureBox used only as a renderer.
    /// </summary>
    public class CyTVPartImageHeaderCell : CyTableViewColumnHeaderCell
    {
        private PictureBox m_devicePic;

        public CyTVPartImageHeaderCell()
            : base()
        {
            m_devicePic = new PictureBox();
            m_devicePic.BorderStyle = BorderStyle.FixedSingle;
            m_devicePic.BackColor = System.Drawing.SystemColors.AppWorkspace;            
            // Zoom scales the picture to fit the cell while keeping its aspect ratio.
            m_devicePic.SizeMode = PictureBoxSizeMode.Zoom;
        }

        public string ImageLocation
        {
            get
            {
                return m_devicePic.ImageLocation;
            }
            set
            {
                m_devicePic.ImageLocation = value;

                // Invalidating makes the owning table repaint the cell with the new picture; a
                // cell with no table yet has nothing to repaint.
                if (OwningTable != null)
                    OwningTable.Invalidate(this);
            }
        }

        public Image Image
        {
            get
            {
                return m_devicePic.Image;
            }
            set
            {
                m_devicePic.Image = value;

                if (OwningTable != null)
                    OwningTable.Invalidate(this);
            }
        }

        protected override void DrawBackground(Graphics g, Rectangle clipBounds, CyTableViewStyle style)
        {
            // The PictureBox is sized to the cell, drawn into a temporary bitmap of the same size,
            // and copied onto the header. The bitmap is disposed after each paint.
            using (Bitmap b = new Bitmap(Bounds.Width, Bounds.Height))
            {
                m_devicePic.Bounds = Bounds;
                m_devicePic.DrawToBitmap(b, new Rectangle(0, 0, Bounds.Width, Bounds.Height));
                g.DrawImageUnscaled(b, Bounds);
            }
        }

        /// <summary>
        /// Left empty because the picture painted by DrawBackground is the whole header, so no text
        /// is drawn over it.
        /// </summary>
        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {

        }
    }
}
