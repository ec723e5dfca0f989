/*
 * Holds a foreground color, background color and font, and converts them to and from a five-line
 * text form. CyFontColorTypeConverter defines that form, and both the type converter attribute and
 * XML serialization use it. CyColorSerializer handles the two color lines.
 */
using System;
using System.Text;
using System.Drawing;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.ComponentModel;


namespace NorleNo.Framework.FontColor
{
    [TypeConverter(typeof(CyFontColorTypeConverter))]
    public class CyFontColor : IXmlSerializable
    {
        Color m_fore;
        public Color Foreground
        {
            get { return m_fore; }
            set { m_fore = value; }
        }


        Color m_back;
        public Color Background
        {
            get { return m_back; }
            set { m_back = value; }
        }

        Font m_font;
        public Font FontType
        {
            get { return m_font; }
            set { m_font = value; }
        }

        /// <summary>
        /// Leaves all three values unset until ReadXml fills them.
        /// </summary>
        private CyFontColor()
        {
        }

        public CyFontColor(Color fore, Color back, Font font)
        {
            this.m_fore = fore;
            this.m_back = back;
            this.m_font = font;
        }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the element's text in the converter's five-line form and consumes the end tag, so
        /// the reader sits after this element. The parsed values are then copied into this
        /// instance.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            var fontColor = CyFontColorTypeConverter.ConvertFrom(reader.ReadString());
            reader.ReadEndElement();

            Foreground = fontColor.Foreground;
            Background = fontColor.Background;
            FontType = fontColor.FontType;
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteString(CyFontColorTypeConverter.ConvertTo(this));
        }

        #endregion
    }

    public class CyFontColorTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType.Equals(typeof(string));
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType.Equals(typeof(string));
        }

        public override object ConvertFrom(ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture, Object value)
        {
            return CyFontColorTypeConverter.ConvertFrom((string)value);
        }

        public override object ConvertTo(ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture, Object value, Type destinationType)
        {
            return CyFontColorTypeConverter.ConvertTo((CyFontColor)value);
        }

        /// <summary>
        /// The fields are font family, size, style, foreground and background. The style line may
        /// be True or False, read as bold or regular, or a FontStyle name as ConvertTo writes it,
        /// such as "Bold, Italic". Size is parsed with the current culture, matching how ConvertTo
        /// formats it. Fewer than five lines throws.
        /// </summary>
        public static CyFontColor ConvertFrom(string value)
        {
            String[] vals = value.Replace("\r", "").Split('\n');
            var fontFamily = new FontFamily(vals[0]);
            var size = float.Parse(vals[1]);

            bool isBold;
            FontStyle style;
            if (bool.TryParse(vals[2], out isBold))
            {
                style = isBold ? FontStyle.Bold : FontStyle.Regular;
            }
            else
            {
                style = (FontStyle)Enum.Parse(typeof(FontStyle), vals[2]);
            }

            var foreground = CyColorSerializer.Deserialize(vals[3]);
            var background = CyColorSerializer.Deserialize(vals[4]);

            var fontType = new Font(fontFamily, size, style);

            return new CyFontColor(foreground, background, fontType);
        }

        /// <summary>
        /// AppendLine ends each line with Environment.NewLine. On Windows this adds a '\r' to every
        /// line, which ConvertFrom removes before splitting.
        /// </summary>
        public static string ConvertTo(CyFontColor value)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(value.FontType.FontFamily.Name);
            builder.AppendLine(value.FontType.Size.ToString());
            builder.AppendLine(value.FontType.Style.ToString());
            builder.AppendLine(CyColorSerializer.Serialize(value.Foreground));
            builder.AppendLine(CyColorSerializer.Serialize(value.Background));
            // The trailing line break leaves an empty sixth entry after splitting, which
            // ConvertFrom ignores.
            return builder.ToString();
        }
    }

    public static class CyColorSerializer
    {
        /// <summary>
        /// Text that parses as a hexadecimal int is taken as ARGB bits, so "ff102030" gives alpha
        /// ff, red 10, green 20 and blue 30. Anything else is looked up as a color name.
        /// </summary>
        public static Color Deserialize(string text)
        {
            int colorId;
            if (!int.TryParse(text, System.Globalization.NumberStyles.AllowHexSpecifier, null, out colorId))
            {
                return Color.FromName(text);
            }
            else
            {
                return Color.FromArgb(colorId);
            }
        }

        /// <summary>
        /// Color.Name gives a named color's name or an unnamed color's hexadecimal ARGB value, the
        /// two forms Deserialize accepts.
        /// </summary>
        public static string Serialize(Color c)
        {
            return c.Name;
        }
    }
}
