/*
 * Turns a MigraDocCore Document into marked-up plain text. Each section becomes a "CHAPTER " line
 * followed by its paragraphs' text, each image becomes "IMAGE " plus its tag, and each table
 * becomes semicolon-separated rows closed by "END TABLE". Calls must come in order: SetDocument,
 * then RenderDocument writes everything into an in-memory buffer, then SaveFile copies that buffer
 * to disk, then Close releases the streams. The BackgroundWorker given to RenderDocument is kept
 * and its CancellationPending is checked after each section, after rendering and before saving.
 */
using System;
using System.IO;
using System.ComponentModel;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;


namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
    public class NordaVexDocTxtRenderer : IDocRenderer
    {
        #region Constants

        /// <summary>
        /// Written between the texts of a table row; cell text is written unchanged, with no
        /// escaping.
        /// </summary>
        public const Char TABLE_ENTRY_SEPARATOR = ';';
        public const String TABLE_END_TOKEN = "END TABLE";
        public const String CHAPTER_START_TOKEN = "CHAPTER ";
        public const String IMAGE_START_TOKEN = "IMAGE ";

        #endregion

        #region Fields

        /// <summary>
        /// Stays null until SetDocument is called; while null, RenderDocument and SaveFile write
        /// nothing.
        /// </summary>
        private Document m_document;
        /// <summary>
        /// m_sw writes into m_ms, and RenderDocument creates both anew on each call; m_ms holds the
        /// rendered text until SaveFile copies it.
        /// </summary>
        private StreamWriter m_sw;
        private MemoryStream m_ms;
        private String m_filePath;
        /// <summary>
        /// Kept from RenderDocument so that WalkDocument and SaveFile can check for cancellation.
        /// </summary>
        private BackgroundWorker m_worker;

        #endregion

        #region Constructor

        public NordaVexDocTxtRenderer()
        {
            m_document = null;
        }

        #endregion

        #region Public methods

        public void SetDocument(Document doc)
        {
            m_document = doc;
        }

        /// <summary>
        /// Tolerates being called before RenderDocument, when both streams are still null.
        /// </summary>
        private void CleanUp()
        {
            if (m_ms != null)
            {
                m_ms.Close();
            }

            if (m_sw != null)
            {
                m_sw.Close();
            }
        }

        /// <summary>
        /// Returns false if cancellation was seen during the walk or after the progress report; in
        /// both cases the streams are closed before returning.
        /// </summary>
        public bool RenderDocument(BackgroundWorker worker, int renderPercentStart,
                                   int renderPercentFinish)
        {
            bool status = true;

            m_worker = worker;
            m_ms = new MemoryStream();
            m_sw = new StreamWriter(m_ms);

            if (m_document != null)
            {
                status = WalkDocument(m_document);
                // The writer flush is what moves buffered text into m_ms; without it SaveFile
                // would read a short or empty buffer.
                m_ms.Flush();
                m_sw.Flush();
            }

            // status is false only when WalkDocument saw cancellation, because WalkSection always
            // returns true.
            if (!status)
            {
                CleanUp();
            }
            else if (worker != null)
            {
                // maybe updating the progress if any:
                worker.ReportProgress(renderPercentFinish);
                if (worker.CancellationPending)
                {
                    CleanUp();
                    return false;
                }
            }

            return status;
        }

        /// <summary>
        /// Needs RenderDocument to have run first, because m_ms is created there; FileMode.Create
        /// replaces any existing file.
        /// </summary>
        public bool SaveFile(String filePath)
        {
            if (m_worker != null && m_worker.CancellationPending)
            {
                return false;
            }

            m_filePath = filePath;

            if (m_document != null)
            {
                // The writer leaves the position at the end of the buffer, so it is rewound before
                // reading.
                m_ms.Position = 0;

                FileStream fs = new FileStream(filePath, FileMode.Create, 
                                                         FileAccess.Write);
            
                // The whole rendered text is copied through one byte array the size of the buffer.
                byte[] bytes = new byte[m_ms.Length];
                m_ms.Read(bytes, 0, (int)m_ms.Length);
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
            }

            return true;
        }

        /// <summary>
        /// After Close, the buffer can no longer be read by SaveFile.
        /// </summary>
        public void Close()
        {
            CleanUp();
        }

        public String GetFileExtension()
        {
            return NordaVexDocRendererFactory.RenderTypeToFileExtension(
                         NordaVexDocRendererFactory.RenderType.TXT);
        }


        #endregion

        #region Private methods

        /// <summary>
        /// Writes a CHAPTER line holding the section's Comment, then its contents; the &amp;= keeps
        /// any false result. On cancellation it returns at once and later sections are not written.
        /// </summary>
        private bool WalkDocument(Document doc)
        {
            bool retVal = true;

            foreach (Section section in doc.Sections)
            {
                m_sw.WriteLine(CHAPTER_START_TOKEN + section.Comment);
                retVal &= WalkSection(section);

                // check Cancel
                if (m_worker != null && m_worker.CancellationPending)
                {
                    return false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Each element is tested against Paragraph, Image and Table independently; any other
        /// element kind produces no output.
        /// </summary>
        private bool WalkSection(Section sect)
        {
            bool retVal = true;

            foreach (DocumentObject docObj in sect.Elements)
            {
                Paragraph para = docObj as Paragraph;

                if (para != null)
                {
                    String tag = para.Tag as String;
                    // Paragraphs whose Tag is a string get a gap first, because WriteLine of
                    // Environment.NewLine writes two line breaks.
                    if (tag != null)
                    {
                        m_sw.WriteLine(Environment.NewLine);
                    }

                    // Only Text runs are written directly. FormattedText contributes its direct
                    // Text children only, one level deep. Hyperlink contributes its Text,
                    // FormattedText text, PageRefField names and Character values; other inline
                    // elements are dropped.
                    foreach (DocumentObject paraObj in para.Elements)
                    {
                        Text paraText = paraObj as Text;
                        if (paraText != null)
                        {
                            m_sw.Write(paraText.Content.ToString());
                        }

                        FormattedText paraFormatted = paraObj as FormattedText;
                        if (paraFormatted != null)
                        {
                            foreach (DocumentObject fmtObj in paraFormatted.Elements)
                            {
                                Text fmtText = fmtObj as Text;
                                if (fmtText != null)
                                {
                                    m_sw.Write(fmtText.Content.ToString());
                                }
                            }
                        }

                        Hyperlink hyperLink = paraObj as Hyperlink;
                        if (hyperLink != null)
                        {
                            ParagraphElements paraEl = hyperLink.Elements;
                            for (int i = 0; i < paraEl.Count; i++)
                            {
                                DocumentObject curObj = paraEl[i];
                                Text curText = curObj as Text;
                                if (curText != null)
                                {
                                    m_sw.Write(curText.Content.ToString());
                                }

                                MigraDocCore.DocumentObjectModel.FormattedText formattedText = curObj as MigraDocCore.DocumentObjectModel.FormattedText;
                                if (formattedText != null)
                                {
                                    foreach (DocumentObject docObj2 in formattedText.Elements)
                                    {
                                        Text curText2 = docObj2 as Text;
                                        if (curText2 != null)
                                        {
                                            m_sw.Write(curText2.Content.ToString());
                                        }
                                    }
                                }

                                MigraDocCore.DocumentObjectModel.Fields.PageRefField pageRefField = curObj as MigraDocCore.DocumentObjectModel.Fields.PageRefField;
                                if (pageRefField != null)
                                {
                                    // Writes the field's Name in place of a page number.
                                    m_sw.Write(pageRefField.Name);
                                }

                                Character character = curObj as Character;
                                if (character != null)
                                {
                                    m_sw.Write(character.Char);
                                }
                            }
                        }
                    }

                    // Ends the paragraph with two line breaks.
                    m_sw.WriteLine(Environment.NewLine);
                }

                Image image = docObj as Image;
                if (image != null)
                {
                    // Uses Write, not WriteLine, so the next output continues on the same line.
                    m_sw.Write(IMAGE_START_TOKEN + (String)image.Tag);
                }

                Table table = docObj as Table;
                if (table != null)
                {
                    // Each row becomes one line, with its entries joined by TABLE_ENTRY_SEPARATOR.
                    Rows rows = table.Rows;
                    foreach (Row row in rows)
                    {
                        // Despite its name, this flag is per row. It is true until the first entry
                        // of the row, so separators go between entries and not before the first
                        // one.
                        bool firstInCol = true;
                        Cells cells = row.Cells;
                        foreach (Cell col in cells)
                        {
                            DocumentElements elems = col.Elements;
                            foreach (DocumentObject docObj2 in elems)
                            {
                                Paragraph para2 = docObj2 as Paragraph;
                                if (para2 != null)
                                {
                                    ParagraphElements paraEl = para2.Elements;
                                    // An empty cell paragraph adds an empty entry. For cells "a",
                                    // "", "b", the output is "a" then ";" then ";b", giving
                                    // "a;;b". For cells "", "a", the first empty cell only clears
                                    // the flag, so the output is ";a".
                                    if (paraEl.Count == 0)
                                    {
                                        // empty column, simply put a separator
                                        if (!firstInCol)
                                        {
                                            m_sw.Write(TABLE_ENTRY_SEPARATOR);
                                        }
                                        else
                                        {
                                            firstInCol = false;
                                        }
                                    }

                                    // Every Text run counts as its own entry, so a cell paragraph
                                    // with runs "x" and "y" writes "x;y" as two entries;
                                    // FormattedText in cells is dropped.
                                    foreach (DocumentObject ob2 in paraEl)
                                    {
                                        Text paraText = ob2 as Text;
                                        if (paraText != null)
                                        {
                                            String txtToWrite;
                                            if (firstInCol)
                                            {
                                                firstInCol = false;
                                                txtToWrite = paraText.Content.ToString();
                                            }
                                            else
                                            {
                                                txtToWrite = TABLE_ENTRY_SEPARATOR + paraText.Content.ToString();
                                            }

                                            m_sw.Write(txtToWrite);
                                        }
                                    }
                                }
                            }
                        } // foreach col

                        m_sw.Write(Environment.NewLine);
                    } // foreach row

                    // Closes the table block so that a reader can tell where the rows stop.
                    m_sw.Write(TABLE_END_TOKEN + Environment.NewLine);
                }
            } // foreach docObj


            // Always true: WalkSection itself has no failure path.
            return retVal;
        }

        #endregion
    }
} // namespace NorleNo.Common.ProjMgmt.DatasheetGen
