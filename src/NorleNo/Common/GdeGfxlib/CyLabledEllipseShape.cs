/*
 * Extends the ellipse with a text label that is transformed in step with the outline. The label is
 * laid out in a fixed rectangle, m_creationBounds, through its own matrix, m_textTransform, which
 * starts as identity. Every flip, rotate, move or scale appends the same matrix to both the text
 * matrix and the ellipse matrix. Drawing prepends the text matrix to the current graphics
 * transform. Font family, style and format are not stored directly. They are saved either through
 * a temporary helper object (V2 hooks) or as string custom fields (older hooks), and the font is
 * rebuilt from them on load.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics.CodeAnalysis;
using Runtime = System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    [Runtime.Guid("84663C19-51C9-4f96-B7F2-77A916331C1A")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    public class CyLabledEllipseShape : CyEllipseShape
    {
        private string                      m_labelText;

        private float                       m_emSize;
        [CyNonSerializable]
        private Color                       m_labelColor = Color.Black;

        private CyMatrix                    m_textTransform;
        /// <summary>
        /// The rectangle the label text is laid out in, in coordinates from before any later
        /// transforms. Those transforms reach the text only through m_textTransform.
        /// </summary>
        private CyRectangleF                m_creationBounds;

        [CyNonSerializable]
        private FontFamily                  m_family;
        [CyNonSerializable]
        private StringFormat                m_format;
        [CyNonSerializable]
        private FontStyle                   m_style;
        [CyNonSerializable]
        private Font                        m_font;

        /// <summary>
        /// Holds family, style and format only between BeforeSerializeV2 and AfterSerializeV2, or
        /// until DeserializeFixupV2 consumes it; it is null otherwise.
        /// </summary>
        private CyTextShapeSerHelper        m_serData;


        protected CyLabledEllipseShape(CyArchiver ar)
            : base(ar)
            {
            }


        public CyLabledEllipseShape(RectangleF rect, string text, float emSize,
            FontFamily family, StringFormat format, FontStyle style)
            : base(rect)
        {
            CommonInit(text, emSize, family, format, style);
        }


        public CyLabledEllipseShape(PointF location, SizeF size, string text,
            float emSize, FontFamily family, StringFormat format, FontStyle style)
            : base(new RectangleF(location, size))
        {
            CommonInit(text, emSize, family, format, style);
        }


        public CyLabledEllipseShape(PointF center, float width, float height,
            string text, float emSize, FontFamily family, StringFormat format, FontStyle style)
            : base(center, width, height)
        {
            CommonInit(text, emSize, family, format, style);
        }


        public CyLabledEllipseShape(float x, float y, float width, float height,
            string text, float emSize, FontFamily family, StringFormat format, FontStyle style)
            : base(new RectangleF(x, y, width, height))
        {
            CommonInit(text, emSize, family, format, style);
        }


        public CyLabledEllipseShape(RectangleF rect, string text, float emSize,
            FontFamily family, StringFormat format, FontStyle style, RectangleF textBounds)
            : base(rect)
        {
            CommonInit(text, emSize, family, format, style);
            // Replaces the default layout rectangle (the ellipse's edit bounds) that CommonInit
            // just set with the caller's textBounds.
            m_creationBounds.RectangleF = textBounds;
        }


        private void CommonInit(string text, float emSize,
            FontFamily family, StringFormat format, FontStyle style)
        {
            m_labelText   = text;
            m_emSize      = emSize;
            m_family      = family;
            m_format      = format;
            m_style       = style;
            // The Font is built once from family, size and style; it is rebuilt only in the
            // deserialization fixups.
            m_font        = new Font(m_family, m_emSize, m_style);
            // Identity, because m_creationBounds is already in the shape's current coordinates;
            // later operations accumulate here.
            m_textTransform  = new CyMatrix();
            // By default the label fills the ellipse's edit bounds as they are at construction.
            m_creationBounds = new CyRectangleF(EditBounds);
        }


        public Color LabelColor
        {
            get { return m_labelColor; }
            set
            {
                m_labelColor = value;
                // Only appearance changes, so the refresh is requested with the identity matrix.
                pvt_Refresh(CyGfxMethods.IdentityMatrix);
            }
        }


        public Font LabelFont { get { return m_font; } }


        private Matrix TextTransform { get { return m_textTransform.Matrix; } }


        public override void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            Matrix flipHorizontalMatrix = GetMatrixFlipHorizontalAt(pt);
            // Appending the same flip as the base ellipse keeps the label aligned with the
            // outline.
            TextTransform.Multiply(flipHorizontalMatrix, MatrixOrder.Append);
            base.pvt_SingleFlipHorizontalAt(pt);
        }


        public override void pvt_SingleFlipVerticalAt(PointF pt)
        {
            Matrix flipVerticalMatrix = GetMatrixFlipVerticalAt(pt);
            TextTransform.Multiply(flipVerticalMatrix, MatrixOrder.Append);
            base.pvt_SingleFlipVerticalAt(pt);
        }


        public override void pvt_SingleRotateAt(float degrees, PointF fixedPt)
        {
            Matrix rotateAt = GetMatrixRotateAt(degrees, fixedPt);
            TextTransform.Multiply(rotateAt, MatrixOrder.Append);
            base.pvt_SingleRotateAt(degrees, fixedPt);
        }


        public override void pvt_SingleMoveBy(float deltaX, float deltaY)
        {
            Matrix moveByMatrix = GetMatrixMoveBy(deltaX, deltaY);
            TextTransform.Multiply(moveByMatrix, MatrixOrder.Append);
            base.pvt_SingleMoveBy(deltaX, deltaY);
        }


        public override void pvt_SingleScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
            Matrix scaleAt = GetMatrixScaleAt(scaleX, scaleY, fixedPt);
            TextTransform.Multiply(scaleAt, MatrixOrder.Append);
            base.pvt_SingleScaleAt(scaleX, scaleY, fixedPt);
        }


        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            // The ellipse is drawn by the base first. The visibility check follows it, so a hidden
            // shape draws no label here.
            base.pvt_Draw(e, style);
            if (Visible == false)
                return;
            Graphics graphics = e.Graphics;
            // Saving the state lets Restore undo the transform change, so later drawing on this
            // Graphics is not affected.
            GraphicsState state = graphics.Save();
            // Graphics.Transform returns a copy, so the product must be assigned back; the copy is
            // disposed after assignment.
            Matrix transform = graphics.Transform;
            // Prepend means label coordinates pass through the text transform first and then
            // through the existing view transform.
            transform.Multiply(TextTransform, MatrixOrder.Prepend);
            graphics.Transform = transform;
            transform.Dispose();
            using (SolidBrush brush = new SolidBrush(LabelColor))
            {
                // Text is laid out and clipped using m_format inside the creation rectangle, which
                // the text transform then maps onto the ellipse's current pose.
                graphics.DrawString(m_labelText, m_font, brush, m_creationBounds.RectangleF, m_format);
            }
            graphics.Restore(state);
        }
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnBeforeSerializationV2]
        private void BeforeSerializeV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            // FontFamily and StringFormat are non-serializable, so the family name, style and
            // format are packed into the helper that gets written in their place.
            m_serData = new CyTextShapeSerHelper(m_family.Name, m_style, m_format);
        }


        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnAfterSerializationV2]
        private void AfterSerializeV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_serData = null;
        }


        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixupV2]
        private void DeserializeFixupV2(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            ZalroVio.SuppressUnused(cd);

            // The family is restored by name; a family that cannot be created falls back to sans
            // serif inside TryCreateFotFamily.
            TryCreateFotFamily(m_serData.m_familyName);
            m_style = m_serData.m_style;
            m_format = m_serData.m_format.GetFormat();
            // m_emSize is a serialized field, so it is already restored when the font is rebuilt
            // here.
            m_font = new Font(m_family, m_emSize, m_style);

            m_serData = null;
        }


        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnBeforeSerialization]
        private void BeforeSerialize(CyInstanceDesc id, CyClassDesc cd)
        {
            // The older format stores the family name as a char array and every enum as its
            // ToString text.
            id.SetCustomField(cd, "family_data",   m_family.Name.ToCharArray());
            id.SetCustomField(cd, "format_data_alignment",  m_format.Alignment.ToString());
            id.SetCustomField(cd, "format_data_flags",      m_format.FormatFlags.ToString());
            id.SetCustomField(cd, "format_data_hotkey",     m_format.HotkeyPrefix.ToString());
            id.SetCustomField(cd, "format_data_lineAlign",  m_format.LineAlignment.ToString());
            id.SetCustomField(cd, "format_data_trimming",   m_format.Trimming.ToString());
            // Combined flags round-trip as text. For example, Bold|Italic is written as "Bold,
            // Italic", and Enum.Parse below reads it back.
            id.SetCustomField(cd, "font_style", m_style.ToString());
        }


        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixup]
        private void DeserializeFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            string fontFamily = new string((char[])id.GetCustomField(cd, "family_data"));
            TryCreateFotFamily(fontFamily);
            m_format = new StringFormat();

            string str = (string)id.GetCustomField(cd, "format_data_alignment");
            // Enum.Parse throws if a stored string names no member of the enum, which aborts the
            // fixup.
            m_format.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), str);

            str = (string)id.GetCustomField(cd, "format_data_flags");
            m_format.FormatFlags = (StringFormatFlags)Enum.Parse(typeof(StringFormatFlags), str);

            str = (string)id.GetCustomField(cd, "format_data_hotkey");
            m_format.HotkeyPrefix = (System.Drawing.Text.HotkeyPrefix)Enum.Parse(typeof(System.Drawing.Text.HotkeyPrefix), str);

            str = (string)id.GetCustomField(cd, "format_data_lineAlign");
            m_format.LineAlignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), str);

            str = (string)id.GetCustomField(cd, "format_data_trimming");
            m_format.Trimming = (StringTrimming)Enum.Parse(typeof(StringTrimming), str);

            str = (string)id.GetCustomField(cd, "font_style");
            m_style = (FontStyle)Enum.Parse(typeof(FontStyle), str);
            // The font can only be built after family and style have both been restored above.
            m_font = new Font(m_family, m_emSize, m_style);
        }


        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void TryCreateFotFamily(string requiredFontFamily)
        {
            try
            {
                // The FontFamily constructor throws when the named family is not available on this
                // machine.
                m_family = new FontFamily(requiredFontFamily);
            }
            catch
            {
                // The requested name and the substitute's name are recorded in the inherited
                // SubstitutedFonts and ReplaceFont members, and the generic sans-serif family is
                // used in place of the requested one.
                SubstitutedFonts = requiredFontFamily;
                m_family = new FontFamily(FontFamily.GenericSansSerif.Name);
                ReplaceFont = m_family.Name;
            }
        }
    }
}
