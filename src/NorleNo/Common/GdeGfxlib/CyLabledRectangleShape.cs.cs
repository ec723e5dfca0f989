/*
 * Draws a rectangle with a text label that follows every move, scale, rotation and flip of the
 * shape. Each of these overrides appends its matrix to a private text transform before the base
 * class changes the rectangle. At draw time the label is laid out in a rectangle fixed at
 * construction and mapped through that transform. The label's font family, format and style are
 * not saved directly. They are written either through a helper object or as named custom fields,
 * and the matching fixup rebuilds them and the Font, substituting a sans serif family when the
 * saved one cannot be created.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing;

using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;


namespace NorleNo.Common.GdeGfxlib
{
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    [Guid("092DEB9F-A754-417d-9C1A-F2370D068EA4")]
    public class CyLabledRectangleShape : CyRectangleShape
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
        /// Not saved, so a loaded shape draws its label in the initializer's black whatever color
        /// it had when saved.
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
        // serialization helper
        private CyTextShapeSerHelper m_serData;

        /// <summary>
        /// Used when loading. The archiver and the fixup methods fill the members, and CommonInit
        /// is skipped.
        /// </summary>
        protected CyLabledRectangleShape(CyArchiver ar)
            : base(ar)
        { }

        //A Labled Ractangle Object would contain a <System.Drawing>Rectangle parent object,
        //which draws a rectange of any size.Behavioral detail would be test string to display, and geometry 
        //details for the 
        //text(emsize,format,style);The family inturn would be one of C# fonxt families 
        public CyLabledRectangleShape(RectangleF rect, string text, float emSize, FontFamily family, StringFormat format, FontStyle style)
            : base(rect)
        {
            // Each of these constructors lets the base build the rectangle first, so CommonInit
            // sees the resulting EditBounds.
            CommonInit(text, emSize, family, format, style);
        }

        public CyLabledRectangleShape(PointF location, SizeF size, string text, float emSize, FontFamily family, StringFormat format, FontStyle style)
            : base(location, size)
        {
            CommonInit(text, emSize, family, format, style);
        }

        public CyLabledRectangleShape(PointF location, float width, float height, string text, float emSize, FontFamily family, StringFormat format, FontStyle style)
            : base(location, width, height)
        {
            CommonInit(text, emSize, family, format, style);
        }

        public CyLabledRectangleShape(float x, float y, float width, float height, string text, float emSize, FontFamily family, StringFormat format, FontStyle style)
            : base(x, y, width, height)
        {
            CommonInit(text, emSize, family, format, style);
        }

        /// <summary>
        /// Same as the first constructor, except the label gets its own layout rectangle. For
        /// example, the text can sit in a box smaller than the shape instead of filling EditBounds.
        /// </summary>
        public CyLabledRectangleShape(RectangleF rect, string text, float emSize, FontFamily family, StringFormat format, FontStyle style, RectangleF textBounds)
            : base(rect)
        {
            CommonInit(text, emSize, family, format, style);
            // Overwrites the EditBounds copy that CommonInit just stored, so this order must be
            // kept.
            m_creationBounds.RectangleF = textBounds;
        }

        /// <summary>
        /// Builds the Font from family, size and style, starts an empty text transform and records
        /// the layout rectangle. Every public constructor funnels through here.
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

            // No later edit in this class reassigns this rectangle; it stays in creation
            // coordinates, and the transform does the moving.
            m_creationBounds = new CyRectangleF(EditBounds);
        }

        public Color LabelColor
        {
            set
            {
                m_labelColor = value;
                // Triggers pvt_Refresh with the identity matrix, which applies no transform to the
                // shape.
                pvt_Refresh(CyGfxMethods.IdentityMatrix);
            }
            get
            {
                return m_labelColor;
            }
        }

        /// <summary>
        /// Only stores the text. The new value shows at the next pvt_Draw, and unlike LabelColor no
        /// refresh is requested here.
        /// </summary>
        public string LabelText
        {
            set
            {
                m_labelText = value;
            }
            get
            {
                return m_labelText;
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
        /// Matrix returned by m_textTransform. The overrides accumulate into it, and pvt_Draw
        /// places the label with it.
        /// </summary>
        Matrix Transform
        {
            get { return this.m_textTransform.Matrix; }
        }

        public override void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            Matrix flipHorizontalMatrix = CyShape.GetMatrixFlipHorizontalAt(pt);
            // Append puts this flip after the transforms collected so far, matching the order in
            // which the shape was edited.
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
            // Example: rotating 90 degrees about the rectangle's centre after an earlier move
            // turns the label about that same centre, after the move has been applied.
            Transform.Multiply(rotateMatrix, MatrixOrder.Append);
            base.pvt_SingleRotateAt(degrees, fixedPt);

        }
        public override void pvt_SingleMoveBy(float deltaX, float deltaY)
        {
            Matrix moveMatrix = CyShape.GetMatrixMoveBy(deltaX, deltaY);
            // Example: a move by (10, 5) shifts the label's creation-time origin (0, 0) to (10,
            // 5), matching the rectangle's shift.
            Transform.Multiply(moveMatrix, MatrixOrder.Append);
            base.pvt_SingleMoveBy(deltaX, deltaY);
        }
        public override void pvt_SingleScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
            Matrix scaleMatrix = CyShape.GetMatrixScaleAt(scaleX, scaleY, fixedPt);
            // A scale of (2, 1) about the fixed point stretches the label horizontally as much as
            // the rectangle, so the glyphs widen with it.
            Transform.Multiply(scaleMatrix, MatrixOrder.Append);
            base.pvt_SingleScaleAt(scaleX, scaleY, fixedPt);
        }

        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            // The rectangle is drawn first, so the label lies on top of it.
            base.pvt_Draw(e, style);
            if (Visible)
            {
                // The saved state is restored after drawing, so the transform changed below does
                // not leak into later shapes.
                GraphicsState state = e.Graphics.Save();
                // The Transform getter returns a copy, which the using block disposes after it has
                // been assigned back.
                using (Matrix transform = e.Graphics.Transform)
                {
                    // Prepend applies the text transform before the Graphics' existing transform,
                    // taking label coordinates from creation space to current shape space first.
                    transform.Multiply(Transform, MatrixOrder.Prepend);
                    e.Graphics.Transform = transform;
                }

                using (SolidBrush brush = new SolidBrush(LabelColor))
                {
                    // Text flows inside the creation rectangle according to the saved format, then
                    // the whole result is carried by the transform.
                    e.Graphics.DrawString(m_labelText, m_font, brush, m_creationBounds.RectangleF, m_format);
                }
                e.Graphics.Restore(state);
            }
        }

        /// <summary>
        /// Disposes the font only on an explicit Dispose call, not from a finalizer, then hands on
        /// to the base. m_font is nulled, so it must not be used afterwards.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                m_font.Dispose();
                m_font = null;
            }
            base.Dispose(wasUser);
        }

        /// <summary>
        /// The archiver calls these hooks through their attributes; no code here does. The family
        /// name, style and format are packed into m_serData, which is saved in place of the three
        /// non-saved members.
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
            // Dropped after writing, so the helper only lives for the duration of a save.
            m_serData = null;
        }

        /// <summary>
        /// Rebuilds family, style, format and Font from the helper. It relies on m_emSize already
        /// having been loaded, because the Font is sized with it.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixupV2]
        void DeserializeFixupV2(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            ZalroVio.SuppressUnused(cd);
            // A family that cannot be created falls back rather than failing the load.
            TryCreateFotFamily(m_serData.m_familyName);
            m_style = m_serData.m_style;
            m_format = m_serData.m_format.GetFormat();
            m_font = new Font(m_family, m_emSize, m_style);
            // Released once everything has been rebuilt from it.
            m_serData = null;
        }

        /// <summary>
        /// Older scheme: the family name is written as a char array, and each format setting and
        /// the style are written as enum names. For example, a centred Alignment is stored as
        /// "Center".
        /// </summary>
        [CyOnBeforeSerialization]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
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
            // Field names must match those written in BeforeSerialize.
            string familyName = new string((char[])id.GetCustomField(cd, "family_data"));
            TryCreateFotFamily(familyName);
            // Starts from a default StringFormat; each saved property below is applied on top.
            m_format = new StringFormat();

            string formatDataIn = (string)id.GetCustomField(cd, "format_data_alignment");
            m_format.Alignment = (StringAlignment)StringAlignment.Parse(typeof(StringAlignment), formatDataIn);
            formatDataIn = (string)id.GetCustomField(cd, "format_data_flags");
            // Flag values come back from ToString as comma-separated names, or as "0" when no flag
            // is set; Enum.Parse accepts both forms.
            m_format.FormatFlags = (StringFormatFlags)StringFormatFlags.Parse(typeof(StringFormatFlags), formatDataIn);
            formatDataIn = (string)id.GetCustomField(cd, "format_data_hotkey");
            m_format.HotkeyPrefix = (System.Drawing.Text.HotkeyPrefix)System.Drawing.Text.HotkeyPrefix.Parse(typeof(System.Drawing.Text.HotkeyPrefix), formatDataIn);
            formatDataIn = (string)id.GetCustomField(cd, "format_data_lineAlign");
            m_format.LineAlignment = (StringAlignment)StringAlignment.Parse(typeof(StringAlignment), formatDataIn);

            formatDataIn = (string)id.GetCustomField(cd, "format_data_trimming");
            m_format.Trimming = (StringTrimming)StringTrimming.Parse(typeof(StringTrimming), formatDataIn);
            formatDataIn = (string)id.GetCustomField(cd, "font_style");
            m_style = (FontStyle)FontStyle.Parse(typeof(FontStyle), formatDataIn);
            // The Font can only be built after both family and style have been restored.
            m_font = new Font(m_family, m_emSize, m_style);
        }

        /// <summary>
        /// FontFamily throws for a name that is not installed. Any exception here switches to the
        /// generic sans serif family, storing the requested name in SubstitutedFonts and the
        /// substitute's name in ReplaceFont.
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
