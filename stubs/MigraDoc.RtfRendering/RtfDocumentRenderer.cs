// Stands in for MigraDoc.RtfRendering.RtfDocumentRenderer (MigraDoc's RTF renderer, which
// MigraDocCore lacks): writes a MigraDocCore document as an RTF file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Fields;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;

namespace MigraDoc.RtfRendering
{
    /// <summary>
    /// Renders a document to RTF: each section with its headers and footers, paragraphs with the
    /// font and spacing of their style and own format, formatted text, special characters, page
    /// and page reference fields, bookmarks and hyperlinks, tables (column widths, merged cells)
    /// and pictures (embedded as JPEG).
    /// </summary>
    public class RtfDocumentRenderer
    {
        private const int TWIPS_PER_POINT = 20;
        private const string DEFAULT_FONT = "Arial";
        private const double DEFAULT_FONT_SIZE = 10;

        private readonly List<string> m_fonts = new List<string>();
        private Document m_document;

        /// <summary>
        /// Writes the document to file in workingDirectory (or to file alone when no directory is
        /// given).
        /// </summary>
        public void Render(Document document, string file, string workingDirectory)
        {
            string path = string.IsNullOrEmpty(workingDirectory) ? file : Path.Combine(workingDirectory, file);
            File.WriteAllText(path, RenderToString(document), Encoding.ASCII);
        }

        public string RenderToString(Document document)
        {
            m_document = document;
            m_fonts.Clear();
            m_fonts.Add(FontName(document.Styles.Normal != null ? document.Styles.Normal.Font : null));

            StringBuilder body = new StringBuilder();
            bool facing = false;
            // Each section gets only its break, the first-page flag and its headers and footers.
            // MigraDoc's renderer also writes each section's page size, margins and orientation
            // from PageSetup; this stub leaves them out.
            for (int i = 0; i < document.Sections.Count; i++)
            {
                Section section = document.Sections[i];
                if (i > 0)
                    body.Append(@"\sect").AppendLine();
                body.Append(@"\sectd");
                if (section.PageSetup.DifferentFirstPageHeaderFooter)
                    body.Append(@"\titlepg");
                body.AppendLine();
                facing |= section.PageSetup.OddAndEvenPagesHeaderFooter;
                WriteHeaderFooters(body, section.Headers, section.PageSetup.OddAndEvenPagesHeaderFooter, "header");
                WriteHeaderFooters(body, section.Footers, section.PageSetup.OddAndEvenPagesHeaderFooter, "footer");
                WriteElements(body, section.Elements, false);
            }

            StringBuilder rtf = new StringBuilder();
            rtf.Append(@"{\rtf1\ansi\ansicpg1252\deff0");
            if (facing)
                rtf.Append(@"\facingp");
            rtf.AppendLine();
            // Only a font table is written, not the color table and stylesheet MigraDoc's renderer
            // writes. So font colors are dropped, and styles appear only as the direct formatting
            // that WriteParagraph copies from them.
            rtf.Append(@"{\fonttbl");
            for (int i = 0; i < m_fonts.Count; i++)
                rtf.AppendFormat(@"{{\f{0}\fnil {1};}}", i, Escape(m_fonts[i]));
            rtf.AppendLine("}");
            rtf.Append(body);
            rtf.AppendLine("}");
            return rtf.ToString();
        }

        #region Sections
        private void WriteHeaderFooters(StringBuilder sb, HeadersFooters hfs, bool oddAndEven, string kind)
        {
            WriteHeaderFooter(sb, hfs.Primary, oddAndEven ? kind + "r" : kind);
            if (oddAndEven)
                WriteHeaderFooter(sb, hfs.EvenPage, kind + "l");
            WriteHeaderFooter(sb, hfs.FirstPage, kind + "f");
        }

        private void WriteHeaderFooter(StringBuilder sb, HeaderFooter hf, string destination)
        {
            if (hf == null || hf.Elements.Count == 0)
                return;
            sb.Append("{\\").Append(destination).Append(' ');
            WriteElements(sb, hf.Elements, false);
            sb.AppendLine("}");
        }

        private void WriteElements(StringBuilder sb, DocumentElements elements, bool inTable)
        {
            for (int i = 0; i < elements.Count; i++)
            {
                DocumentObject obj = elements[i];
                bool last = i == elements.Count - 1;
                // Only paragraphs, tables, images and page breaks are written. Other elements,
                // such as text frames and charts, are skipped here, while MigraDoc renders them.
                if (obj is Paragraph)
                    WriteParagraph(sb, (Paragraph)obj, inTable, inTable && last);
                else if (obj is Table)
                    WriteTable(sb, (Table)obj);
                else if (obj is Image)
                {
                    sb.Append(@"\pard");
                    if (inTable)
                        sb.Append(@"\intbl");
                    sb.Append(' ');
                    WriteImage(sb, (Image)obj);
                    sb.AppendLine(inTable && last ? @"\cell" : @"\par");
                }
                else if (obj is PageBreak)
                    sb.AppendLine(@"\page");
            }
        }
        #endregion

        #region Paragraphs
        private void WriteParagraph(StringBuilder sb, Paragraph para, bool inTable, bool endsCell)
        {
            Style style = GetStyle(para.Style);
            ParagraphFormat styleFormat = style != null ? style.ParagraphFormat : null;
            ParagraphFormat format = para.Format;

            sb.Append(@"\pard\plain");
            if (inTable)
                sb.Append(@"\intbl");
            switch (format.Alignment != ParagraphAlignment.Left || styleFormat == null ? format.Alignment : styleFormat.Alignment)
            {
                case ParagraphAlignment.Center: sb.Append(@"\qc"); break;
                case ParagraphAlignment.Right: sb.Append(@"\qr"); break;
                case ParagraphAlignment.Justify: sb.Append(@"\qj"); break;
                default: sb.Append(@"\ql"); break;
            }
            // The only paragraph format settings written are alignment, space before and after,
            // and left indent. MigraDoc also writes right and first-line indents, line spacing and
            // the other format settings; this stub ignores them.
            AppendUnit(sb, @"\sb", Pick(format.SpaceBefore, styleFormat != null ? styleFormat.SpaceBefore : Unit.Empty));
            AppendUnit(sb, @"\sa", Pick(format.SpaceAfter, styleFormat != null ? styleFormat.SpaceAfter : Unit.Empty));
            AppendUnit(sb, @"\li", Pick(format.LeftIndent, styleFormat != null ? styleFormat.LeftIndent : Unit.Empty));

            Font styleFont = style != null ? style.Font : null;
            Font font = format.Font;
            sb.Append(@"\f").Append(FontIndex(!string.IsNullOrEmpty(font.Name) ? font.Name : FontName(styleFont)));
            Unit size = Pick(font.Size, styleFont != null ? styleFont.Size : Unit.Empty);
            sb.Append(@"\fs").Append(HalfPoints(size.IsEmpty ? DEFAULT_FONT_SIZE : size.Point));
            if (font.Bold || (styleFont != null && styleFont.Bold))
                sb.Append(@"\b");
            if (font.Italic || (styleFont != null && styleFont.Italic))
                sb.Append(@"\i");
            sb.Append(' ');

            WriteParagraphElements(sb, para.Elements);
            sb.AppendLine(endsCell ? @"\cell" : @"\par");
        }

        private void WriteParagraphElements(StringBuilder sb, ParagraphElements elements)
        {
            for (int i = 0; i < elements.Count; i++)
            {
                WriteParagraphElement(sb, elements[i]);
            }
        }

        private void WriteParagraphElement(StringBuilder sb, DocumentObject obj)
        {
            // Footnotes and date, info and section fields fall through every branch and are
            // dropped, while MigraDoc renders them.
            if (obj is Text)
            {
                sb.Append(Escape(((Text)obj).Content));
            }
            else if (obj is FormattedText)
            {
                FormattedText ft = (FormattedText)obj;
                sb.Append('{');
                Font font = ft.Font;
                if (!string.IsNullOrEmpty(font.Name))
                    sb.Append(@"\f").Append(FontIndex(font.Name));
                if (!font.Size.IsEmpty)
                    sb.Append(@"\fs").Append(HalfPoints(font.Size.Point));
                if (font.Bold)
                    sb.Append(@"\b");
                if (font.Italic)
                    sb.Append(@"\i");
                if (font.Underline != Underline.None)
                    sb.Append(@"\ul");
                if (font.Superscript)
                    sb.Append(@"\super");
                if (font.Subscript)
                    sb.Append(@"\sub");
                sb.Append(' ');
                WriteParagraphElements(sb, ft.Elements);
                sb.Append('}');
            }
            else if (obj is Character)
            {
                WriteCharacter(sb, (Character)obj);
            }
            else if (obj is Hyperlink)
            {
                Hyperlink link = (Hyperlink)obj;
                bool local = link.Type == HyperlinkType.Local || link.Type == HyperlinkType.Bookmark;
                sb.Append(@"{\field{\*\fldinst HYPERLINK ").Append(local ? @"\\l " : string.Empty)
                  .Append('"').Append(Escape(link.Name)).Append('"').Append(@"}{\fldrslt ");
                WriteParagraphElements(sb, link.Elements);
                sb.Append("}}");
            }
            else if (obj is BookmarkField)
            {
                string name = Escape(((BookmarkField)obj).Name);
                sb.Append(@"{\*\bkmkstart ").Append(name).Append(@"}{\*\bkmkend ").Append(name).Append('}');
            }
            else if (obj is PageRefField)
            {
                sb.Append(@"{\field{\*\fldinst PAGEREF ").Append(Escape(((PageRefField)obj).Name)).Append(@"}{\fldrslt 1}}");
            }
            else if (obj is PageField)
            {
                sb.Append(@"{\field{\*\fldinst PAGE}{\fldrslt 1}}");
            }
            else if (obj is NumPagesField)
            {
                sb.Append(@"{\field{\*\fldinst NUMPAGES}{\fldrslt 1}}");
            }
            else if (obj is Image)
            {
                WriteImage(sb, (Image)obj);
            }
        }

        private static void WriteCharacter(StringBuilder sb, Character c)
        {
            string text;
            switch (c.SymbolName)
            {
                case SymbolName.Tab: text = @"\tab "; break;
                case SymbolName.LineBreak: text = @"\line "; break;
                case SymbolName.Blank: text = " "; break;
                case SymbolName.En: text = @"\enspace "; break;
                case SymbolName.Em: text = @"\emspace "; break;
                case SymbolName.Bullet: text = @"\bullet "; break;
                case SymbolName.EmDash: text = @"\emdash "; break;
                case SymbolName.EnDash: text = @"\endash "; break;
                case SymbolName.NonBreakableBlank: text = @"\~"; break;
                case SymbolName.Euro: text = @"\u8364?"; break;
                case SymbolName.Copyright: text = @"\u169?"; break;
                case SymbolName.Trademark: text = @"\u8482?"; break;
                case SymbolName.RegisteredTrademark: text = @"\u174?"; break;
                default: text = Escape(c.Char.ToString()); break;
            }
            for (int i = 0; i < Math.Max(1, c.Count); i++)
                sb.Append(text);
        }
        #endregion

        #region Tables and pictures
        private void WriteTable(StringBuilder sb, Table table)
        {
            for (int r = 0; r < table.Rows.Count; r++)
            {
                Row row = table.Rows[r];
                sb.Append(@"\trowd\trgaph108");
                double right = 0;
                List<Cell> cells = new List<Cell>();
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    Cell cell = row.Cells[c];
                    // Only MergeRight is used to widen a cell. MergeDown is ignored, though
                    // MigraDoc writes vertical merges for it.
                    int span = Math.Max(0, cell.MergeRight);
                    for (int k = c; k <= c + span && k < table.Columns.Count; k++)
                    {
                        Unit width = table.Columns[k].Width;
                        right += width.IsEmpty ? 72 : width.Point;
                    }
                    // Every cell gets single borders on all four sides, whatever borders and
                    // shading the table and its cells set. MigraDoc writes the borders and shading
                    // the document gives.
                    sb.Append(@"\clbrdrt\brdrs\clbrdrl\brdrs\clbrdrb\brdrs\clbrdrr\brdrs\cellx").Append(Twips(right));
                    cells.Add(cell);
                    c += span;
                }
                sb.AppendLine();
                foreach (Cell cell in cells)
                {
                    if (cell.Elements.Count == 0)
                        sb.AppendLine(@"\pard\intbl\cell");
                    else
                        WriteElements(sb, cell.Elements, true);
                }
                sb.AppendLine(@"\row");
            }
            sb.AppendLine(@"\pard");
        }

        private static void WriteImage(StringBuilder sb, Image image)
        {
            if (image.Source == null)
                return;
            byte[] jpeg;
            int pixelWidth;
            int pixelHeight;
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    image.Source.SaveAsJpeg(ms);
                    jpeg = ms.ToArray();
                }
                pixelWidth = image.Source.Width;
                pixelHeight = image.Source.Height;
            }
            catch (Exception)
            {
                // a picture that cannot be read is left out
                return;
            }
            // 96 pixels an inch when the document gives no size
            double width = image.Width.IsEmpty ? pixelWidth * 0.75 : image.Width.Point;
            double height = image.Height.IsEmpty ? pixelHeight * 0.75 : image.Height.Point;
            if (image.LockAspectRatio && pixelWidth > 0 && pixelHeight > 0)
            {
                if (image.Width.IsEmpty && !image.Height.IsEmpty)
                    width = height * pixelWidth / pixelHeight;
                else if (image.Height.IsEmpty && !image.Width.IsEmpty)
                    height = width * pixelHeight / pixelWidth;
            }
            sb.Append(@"{\pict\jpegblip\picw").Append(pixelWidth).Append(@"\pich").Append(pixelHeight)
              .Append(@"\picwgoal").Append(Twips(width)).Append(@"\pichgoal").Append(Twips(height)).AppendLine();
            for (int i = 0; i < jpeg.Length; i++)
            {
                sb.Append(jpeg[i].ToString("x2"));
                if (i % 64 == 63)
                    sb.AppendLine();
            }
            sb.Append('}');
        }
        #endregion

        #region Helpers
        private Style GetStyle(string name)
        {
            if (m_document == null || string.IsNullOrEmpty(name))
                return m_document != null ? m_document.Styles.Normal : null;
            return m_document.Styles[name] ?? m_document.Styles.Normal;
        }

        private static string FontName(Font font)
        {
            return font != null && !string.IsNullOrEmpty(font.Name) ? font.Name : DEFAULT_FONT;
        }

        private int FontIndex(string name)
        {
            int index = m_fonts.IndexOf(name);
            if (index < 0)
            {
                m_fonts.Add(name);
                index = m_fonts.Count - 1;
            }
            return index;
        }

        private static Unit Pick(Unit own, Unit inherited)
        {
            return own.IsEmpty ? inherited : own;
        }

        private static void AppendUnit(StringBuilder sb, string control, Unit value)
        {
            if (!value.IsEmpty)
                sb.Append(control).Append(Twips(value.Point));
        }

        private static int Twips(double points)
        {
            return (int)Math.Round(points * TWIPS_PER_POINT);
        }

        private static int HalfPoints(double points)
        {
            return (int)Math.Round(points * 2);
        }

        /// <summary>
        /// Escapes the RTF control characters and writes characters beyond ASCII as \uN?.
        /// </summary>
        private static string Escape(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                    sb.Append('\\').Append(c);
                else if (c == '\n')
                    sb.Append(@"\line ");
                else if (c == '\t')
                    sb.Append(@"\tab ");
                else if (c == '\r')
                    continue;
                else if (c > 127)
                    sb.Append(@"\u").Append(((int)(short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
        #endregion
    }
}
