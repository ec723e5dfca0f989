/*
 * Draws a bookmark's margin image, and saves or restores the bookmark as one XML element holding
 * its file name and line number. The image is drawn once and shared by every bookmark. Reading
 * accepts only the version number that writing stamps on the element.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;

using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// A bookmark on a line of a text document (Edit > Toggle Bookmark, find/replace Bookmark All).
    /// Bookmarks are saved with the project (CyBookmarkData) relative to its folder.
    /// </summary>
    [Guid("5B0F6C3E-2D0A-4C21-9E47-7C1D2B8A4F60")]
    [CyTypeMapper]
    public class CyBookmark : CyMarginIndicator, ICySerializableMarginIndicator
    {
        /// <summary>
        /// Attribute names shared by ReadXml and WriteXml, so a change here keeps both sides
        /// matched.
        /// </summary>
        private const string FilenameTag = "filename";
        private const string LineNumberTag = "linenumber";
        /// <summary>
        /// Created by the first GetDisplayImage call and returned on every later call, for any
        /// bookmark.
        /// </summary>
        private static Bitmap s_image;

        /// <summary>Used when a bookmark is read back from XML.</summary>
        public CyBookmark()
            : base(0)
        {
        }

        public CyBookmark(int lineNumber)
            : base(lineNumber)
        {
        }

        public override Image GetDisplayImage()
        {
            if (s_image == null)
            {
                Bitmap image = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(image))
                using (GraphicsPath path = new GraphicsPath())
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    // A 10 by 12 box at (3,2) ends at (13,14), which leaves a margin inside the 16
                    // by 16 image. It is filled first and then outlined.
                    path.AddRectangle(new Rectangle(3, 2, 10, 12));
                    g.FillPath(Brushes.SteelBlue, path);
                    g.DrawPath(Pens.MidnightBlue, path);
                }
                s_image = image;
            }
            return s_image;
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            int version;
            string elementName;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyBookmark), out elementName, out version))
            {
                // Only version 1, the version WriteXml stamps, is read. Any other version throws.
                if (version != 1)
                {
                    throw new CyXmlIllFormedVersionException(GetType().ToString(), version.ToString(), reader.Depth);
                }
                PersistentName = reader[FilenameTag];
                // If the line-number attribute is missing or not a number, int.Parse throws.
                LineNumber = int.Parse(reader[LineNumberTag]);
                CyXmlSerializableTools.CheckEndElement(reader, elementName);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyBookmark), 1);
            // A null name is written as an empty attribute, so the attribute is always present for
            // ReadXml.
            writer.WriteAttributeString(FilenameTag, PersistentName ?? string.Empty);
            writer.WriteAttributeString(LineNumberTag, LineNumber.ToString());
            writer.WriteEndElement();
        }

        #endregion
    }
}
