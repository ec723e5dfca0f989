/*
 * Static helpers that write the XML of a description file. WriteDescription opens an element named
 * by kind, adds the shape name and tags when the shape's Tag is a CyCarton, runs the writeContents
 * callback, and then closes the element. The point, size and value helpers are meant to be called
 * inside that callback, so their elements nest within the shape's element. Numbers and colours are
 * written with the invariant culture, so the output does not change with the user's locale.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Writes the elements of the semantic description file of a document (one XML element per
    /// shape, with its name, location and contents).
    /// </summary>
    public static class CyDescriptionFileWriter
    {
        public static string ConvertBool(bool value)
        {
            return value ? "true" : "false";
        }

        public static string ConvertColor(Color color)
        {
            // The alpha byte comes first, then red, green and blue; for example, opaque red gives
            // "#FFFF0000".
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }

        private static string ConvertFloat(float value)
        {
            // The "R" round-trip format lets the text parse back to the same float, and the
            // invariant culture keeps "." as the decimal separator; for example, 0.1f becomes
            // "0.1".
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the element of a shape: its kind, its shape name and tags as attributes, then
        /// what writeContents writes.
        /// </summary>
        public static void WriteDescription(XmlWriter writer, CyShape shape, string kind, Action writeContents)
        {
            writer.WriteStartElement(kind);
            // With a null shape, or a Tag that is not a carton, the element is still written, but
            // without attributes.
            CyCarton carton = shape == null ? null : shape.Tag as CyCarton;
            if (carton != null)
            {
                // A null shape name is written as an empty attribute rather than left out.
                writer.WriteAttributeString("shapeName", carton.ShapeName ?? string.Empty);
                string tags = carton.ShapeTagsAsString;
                if (!string.IsNullOrEmpty(tags)) writer.WriteAttributeString("tags", tags);
            }
            // Whatever the callback writes lands inside the open element; a null callback leaves
            // the element empty.
            if (writeContents != null) writeContents();
            writer.WriteEndElement();
        }

        /// <summary>
        /// An element with the text as content, in a CDATA section when it holds markup
        /// characters. Nothing is written for null text.
        /// </summary>
        public static void WriteElementStringOrCData(XmlWriter writer, string name, string text)
        {
            if (text == null) return;
            // CDATA is used only when the text has no "]]>", which would end the section early;
            // for example, "a<b" goes into CDATA, while "a]]><" is written escaped by
            // WriteElementString.
            if (text.IndexOfAny(new[] { '<', '>', '&' }) >= 0 && !text.Contains("]]>"))
            {
                writer.WriteStartElement(name);
                writer.WriteCData(text);
                writer.WriteEndElement();
            }
            else
            {
                writer.WriteElementString(name, text);
            }
        }

        public static void WriteElementWithValueAttribute(XmlWriter writer, string name, string value)
        {
            writer.WriteStartElement(name);
            // A null value is written as an empty attribute, so the attribute is always present.
            writer.WriteAttributeString("value", value ?? string.Empty);
            writer.WriteEndElement();
        }

        public static void WriteElementWithValueAttribute(XmlWriter writer, string name, string key, string value)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("name", key ?? string.Empty);
            writer.WriteAttributeString("value", value ?? string.Empty);
            writer.WriteEndElement();
        }

        public static void WriteLocationElement(XmlWriter writer, PointF location)
        {
            WritePointElement(writer, "Location", location, false);
        }

        public static void WritePointElement(XmlWriter writer, string name, PointF point, bool hasDot)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("x", ConvertFloat(point.X));
            writer.WriteAttributeString("y", ConvertFloat(point.Y));
            // The dot attribute is written only when hasDot is true; readers treat its absence as
            // no dot.
            if (hasDot) writer.WriteAttributeString("dot", ConvertBool(true));
            writer.WriteEndElement();
        }

        public static void WriteSizeElement(XmlWriter writer, SizeF size)
        {
            writer.WriteStartElement("Size");
            writer.WriteAttributeString("width", ConvertFloat(size.Width));
            writer.WriteAttributeString("height", ConvertFloat(size.Height));
            writer.WriteEndElement();
        }
    }
}
