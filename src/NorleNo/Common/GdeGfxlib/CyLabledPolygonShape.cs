/*
 * Draws a polygon with a text label on it. A separate matrix collects every move, scale, rotation
 * and flip applied to the shape, so the text can be laid out in the rectangle captured at
 * construction and then carried to wherever the polygon now is. Each geometric override appends
 * its matrix to that text transform, then lets the base class change the points. pvt_Draw paints
 * the polygon, then draws the label under the text transform combined with the current Graphics
 * transform. Font family, format and style are rebuilt after loading by one of two serialization
 * schemes; a font that cannot be created falls back to a generic sans serif family.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;

using System.Drawing;

namespace NorleNo.Common.GdeGfxlib
{
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    [Guid("3FD576BB-DC99-4af1-8569-1ACD174BFEF9")]
    public class CyLabledPolygonShape : CyPolygonShape
    {
        //The string to display
        private string m_labelText;
        //Text size in EmSize
        private float m_emSize;
        //Transform Matrix for the text
        private CyMatrix m_textTransform;
        //Original Creation bounds
        private CyRectangleF m_creationBounds;

        /// <summary>
        /// The attribute marks this field as not saved. A shape loaded through the archiver
        /// constructor therefore shows the initializer's black, not the color set before saving.
        /// </summary>
        [CyNonSerializable]
        //Label color
        private Color m_labelColor = Color.Black;
        //The design font family
        [CyNonSerializable]
        private FontFamily m_family;
        //The design format
        [CyNonSerializable]
        private StringFormat m_format;
        //The design style
        [CyNonSerializable]
        private FontStyle m_style;
        //The Font used for the drawing the text, using the above members
        [CyNonSerializable]
        private Font m_font;

        // aka SerData
        private CyTextShapeSerHelper m_serData;

        /// <summary>
        /// Loading path: CommonInit does not run here. The saved fields are filled by the archiver,
        /// and the font members are rebuilt by the fixup methods below.
        /// </summary>
        protected CyLabledPolygonShape(CyArchiver ar)
            : base(ar)
        { }


        //A LabledPoluygonShape would contain polygon points, text to display, geometry details for the 
        //text(emsize,format,style);The family inturn would be one of C# fonxt families 
        public CyLabledPolygonShape(PointF[] points, string text, float emSize, FontFamily family, StringFormat format, FontStyle style)
            : base(points)
        {
            CommonInit(text, emSize, family, format, style);
        }

        /// <summary>
        /// Runs after the base constructor has handled the points. The label's layout rectangle is
        /// therefore the EditBounds as the base set it up, and the text transform starts as a fresh
        /// CyMatrix, so no edits are recorded yet.
        /// </summary>
        private void CommonInit(string text, float emSize, FontFamily family, StringFormat format, FontStyle style)
        {
            m_labelText = text;
            m_emSize = emSize;
            m_family = family;
            m_format = format;
            m_style = style;
            m_font = new Font(m_family, m_emSize, m_style);

            m_textTransform = new CyMatrix();
            // No override in this class reassigns this rectangle. The label is always laid out in
            // it and reaches its current place only through the text transform.
            m_creationBounds = new CyRectangleF(EditBounds);
        }

        public Color LabelColor
        {
            set
            {
                m_labelColor = value;
                // The identity matrix stands for no transform, so this call does not move the
                // shape.
                pvt_Refresh(CyGfxMethods.IdentityMatrix);
            }
            get
            {
                return m_labelColor;
            }
        }

        public Font LabelFont
        {
            get
            {
                return m_font;
            }
        }

        /// <summary>
        /// Shortcut to the matrix returned by m_textTransform. The overrides below accumulate into
        /// it, and pvt_Draw uses it to place the label.
        /// </summary>
        Matrix Transform
        {
            get { return this.m_textTransform.Matrix; }
        }

        public override void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            Matrix flipHorizontalMatrix = CyShape.GetMatrixFlipHorizontalAt(pt);
            // Append applies the flip after every transform already collected, so the text matrix
            // replays the edits in the order they happened; the base call then flips the polygon's
            // own points.
            Transform.Multiply(flipHorizontalMatrix, MatrixOrder.Append);
            base.pvt_SingleFlipHorizontalAt(pt);
        }

        public override void pvt_SingleFlipVerticalAt(PointF pt)
        {
            Matrix flipVerticalMatrix = CyShape.GetMatrixFlipVerticalAt(pt);
            Transform.Multiply(flipVerticalMatrix, MatrixOrder.Append);
            base.pvt_SingleFlipVerticalAt(pt);
        }

        public override void pvt_SingleRotateAt(float degrees, PointF fixedPt)
        {
            Matrix rotateMatrix = CyShape.GetMatrixRotateAt(degrees, fixedPt);
            // Example: a move by (5, 0) followed by a 90 degree rotation maps a label point first
            // through the move, then through the rotation, as the polygon's points were.
            Transform.Multiply(rotateMatrix, MatrixOrder.Append);
            base.pvt_SingleRotateAt(degrees, fixedPt);

        }
        public override void pvt_SingleMoveBy(float deltaX, float deltaY)
        {
            Matrix moveMatrix = CyShape.GetMatrixMoveBy(deltaX, deltaY);
            // Example: after a move by (10, 5), a label point laid out at (0, 0) is drawn at (10,
            // 5), the same offset the base applies to the points.
            Transform.Multiply(moveMatrix, MatrixOrder.Append);
            base.pvt_SingleMoveBy(deltaX, deltaY);
        }
        public override void pvt_SingleScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
            Matrix scaleMatrix = CyShape.GetMatrixScaleAt(scaleX, scaleY, fixedPt);
            Transform.Multiply(scaleMatrix, MatrixOrder.Append);
            base.pvt_SingleScaleAt(scaleX, scaleY, fixedPt);
        }

        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            // The polygon is painted first, so the label appears on top of it.
            base.pvt_Draw(e, style);
            if (Visible)
            {
                // Restore at the end undoes the transform change below, so later drawing on the
                // same Graphics is unaffected.
                GraphicsState state = e.Graphics.Save();
                // Graphics.Transform hands back a copy, which is disposed here; assigning the
                // property copies the combined matrix into the Graphics.
                using (Matrix transform = e.Graphics.Transform)
                {
                    // Prepend makes the text transform act first, turning creation-time
                    // coordinates into current shape coordinates, before any transform the
                    // Graphics already had.
                    transform.Multiply(Transform, MatrixOrder.Prepend);
                    e.Graphics.Transform = transform;
                }

                using (SolidBrush brush = new SolidBrush(LabelColor))
                {
                    // Wrapping and alignment follow the saved format within the creation
                    // rectangle; rotation, scaling and flips come only from the transform set
                    // above.
                    e.Graphics.DrawString(m_labelText, m_font, brush, m_creationBounds.RectangleF, m_format);
                }
                e.Graphics.Restore(state);
            }
        }

        /// <summary>
        /// No code here calls these hooks; the archiver reaches them through their attributes.
        /// Family name, style and format are packed into m_serData, which is not marked
        /// CyNonSerializable, so it is written in their place.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnBeforeSerializationV2]
        void BeforeSerializeV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_serData = new CyTextShapeSerHelper(m_family.Name, m_style, m_format);
        }

        [CyOnAfterSerializationV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void AfterSerializeV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            // Cleared once writing ends, so the helper only exists during a save.
            m_serData = null;
        }

        /// <summary>
        /// Rebuilds the unsaved members from m_serData. m_emSize must already be loaded, because it
        /// sizes the new Font.
        /// </summary>
        [CyOnDeserializationFixupV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void DeserializeFixupV2(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            ZalroVio.SuppressUnused(cd);
            // Goes through the fallback helper, so a font not installed on this machine does not
            // stop the load.
            TryCreateFotFamily(m_serData.m_familyName);
            m_style = m_serData.m_style;
            m_format = m_serData.m_format.GetFormat();
            m_font = new Font(m_family, m_emSize, m_style);
            m_serData = null;
        }

        /// <summary>
        /// Older scheme: the family name is saved as a char array, and each StringFormat setting
        /// and the style are saved as enum names. For example, FontStyle.Bold | FontStyle.Italic is
        /// written as "Bold, Italic".
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnBeforeSerialization]
        void BeforeSerialize(CyInstanceDesc id, CyClassDesc cd)
        {
            id.SetCustomField(cd, "family_data", m_family.Name.ToCharArray());
            id.SetCustomField(cd, "format_data_alignment", m_format.Alignment.ToString());
            id.SetCustomField(cd, "format_data_flags", m_format.FormatFlags.ToString());
            id.SetCustomField(cd, "format_data_hotkey", m_format.HotkeyPrefix.ToString());
            id.SetCustomField(cd, "format_data_lineAlign", m_format.LineAlignment.ToString());
            id.SetCustomField(cd, "format_data_trimming", m_format.Trimming.ToString());
            id.SetCustomField(cd, "font_style", m_style.ToString());
        }

        [CyOnDeserializationFixup]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void DeserializeFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            // The field names read here must match those written in BeforeSerialize.
            string familyName = new string((char[])id.GetCustomField(cd, "family_data"));
            TryCreateFotFamily(familyName);
            // A fresh StringFormat starts from defaults, and each saved property is parsed back
            // onto it.
            m_format = new StringFormat();
            string formatDataIn = (string)id.GetCustomField(cd, "format_data_alignment");
            m_format.Alignment = (StringAlignment)StringAlignment.Parse(typeof(StringAlignment), formatDataIn);
            formatDataIn = (string)id.GetCustomField(cd, "format_data_flags");
            // Enum.Parse accepts the comma-separated names that ToString wrote for flag values,
            // and also a plain number, such as "0" for StringFormatFlags with no flag set.
            m_format.FormatFlags = (StringFormatFlags)StringFormatFlags.Parse(typeof(StringFormatFlags), formatDataIn);
            formatDataIn = (string)id.GetCustomField(cd, "format_data_hotkey");
            m_format.HotkeyPrefix = (System.Drawing.Text.HotkeyPrefix)System.Drawing.Text.HotkeyPrefix.Parse(typeof(System.Drawing.Text.HotkeyPrefix), formatDataIn);
            formatDataIn = (string)id.GetCustomField(cd, "format_data_lineAlign");
            m_format.LineAlignment = (StringAlignment)StringAlignment.Parse(typeof(StringAlignment), formatDataIn);
            formatDataIn = (string)id.GetCustomField(cd, "format_data_trimming");
            m_format.Trimming = (StringTrimming)StringTrimming.Parse(typeof(StringTrimming), formatDataIn);
            formatDataIn = (string)id.GetCustomField(cd, "font_style");
            m_style = (FontStyle)FontStyle.Parse(typeof(FontStyle), formatDataIn);
            // Created last, once both family and style are known.
            m_font = new Font(m_family, m_emSize, m_style);
        }

        /// <summary>
        /// Creating a FontFamily for a name that is not installed throws. Any exception here
        /// switches to the generic sans serif family, storing the requested name in
        /// SubstitutedFonts and the substitute's name in ReplaceFont.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void TryCreateFotFamily(string requiredFontFamily)
        {
            try
            {
                m_family = new FontFamily(requiredFontFamily);
            }
            catch
            {
                SubstitutedFonts = requiredFontFamily;
                m_family = new FontFamily(FontFamily.GenericSansSerif.Name);
                ReplaceFont = m_family.Name;
            }
        }
    }
}
