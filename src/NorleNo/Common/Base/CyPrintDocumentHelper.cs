using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Prints a document of several pages: the print, print preview and page setup dialogs over
    /// one PrintDocument, and the page loop, which asks a CyPrintPage for each page (numbered from
    /// 0) until it answers that there are no more. Also the scaling of a page's content to the
    /// printable area.
    /// </summary>
    public class CyPrintDocumentHelper : IDisposable
    {
        /// <summary>Prints page pageIndex (from 0); true when a next page follows.</summary>
        public delegate bool CyPrintPage(int pageIndex, PrintPageEventArgs e);

        private readonly CyPrintPage m_printPage;
        private readonly PrintDocument m_document;
        private int m_pageCount;
        private int m_currentPage;
        private int m_nextPage;
        private int m_lastPage;
        private bool m_previewing;

        public CyPrintDocumentHelper(CyPrintPage printPage)
            : this(printPage, null, 0, 1)
        {
        }

        /// <param name="document">The document to print with; null for a new one.</param>
        /// <param name="pageCount">The number of pages (0 when not known).</param>
        /// <param name="currentPage">The page shown now, from 1.</param>
        public CyPrintDocumentHelper(CyPrintPage printPage, PrintDocument document, int pageCount, int currentPage)
        {
            m_printPage = printPage;
            m_document = document ?? new PrintDocument();
            m_pageCount = pageCount;
            m_currentPage = currentPage;
            m_document.BeginPrint += Document_BeginPrint;
            m_document.PrintPage += Document_PrintPage;
            m_document.QueryPageSettings += Document_QueryPageSettings;
        }

        public bool Landscape
        {
            get { return m_document.DefaultPageSettings.Landscape; }
            set { m_document.DefaultPageSettings.Landscape = value; }
        }

        public Margins Margin
        {
            get { return m_document.DefaultPageSettings.Margins; }
            set { m_document.DefaultPageSettings.Margins = value; }
        }

        public PaperSize PaperSize
        {
            get { return m_document.DefaultPageSettings.PaperSize; }
            set { m_document.DefaultPageSettings.PaperSize = value; }
        }

        /// <summary>Whether a printer is installed, so printing can be offered.</summary>
        public static bool CanPerformPrinterAction(PrintDocument document)
        {
            try
            {
                return PrinterSettings.InstalledPrinters.Count > 0
                    && (document == null || document.PrinterSettings.IsValid);
            }
            catch (Exception e) when (e is InvalidPrinterException || e is System.ComponentModel.Win32Exception)
            {
                return false;
            }
        }

        /// <summary>The area of the page that can be printed on, inside the margins.</summary>
        public RectangleF GetPrintableArea(PrintPageEventArgs e)
        {
            return e.MarginBounds;
        }

        /// <summary>The scale that fits content into area keeping its proportions.</summary>
        public float GetScaleFactor(SizeF content, SizeF area)
        {
            if (content.Width <= 0 || content.Height <= 0)
            {
                return 1f;
            }
            return Math.Min(area.Width / content.Width, area.Height / content.Height);
        }

        /// <summary>
        /// The translation, in scaled units, that moves origin (the top left of the content) to
        /// (x, y) of the page.
        /// </summary>
        public static PointF GetTranslation(PointF origin, float x, float y, float scale)
        {
            return new PointF(x / scale - origin.X, y / scale - origin.Y);
        }

        public void Print(string documentName)
        {
            Print(documentName, m_pageCount, m_currentPage);
        }

        /// <summary>Shows the print dialog for the pages 1 to pageCount, and prints.</summary>
        public void Print(string documentName, int pageCount, int currentPage)
        {
            if (!CanPerformPrinterAction(m_document))
            {
                return;
            }
            m_pageCount = pageCount;
            m_currentPage = currentPage;
            m_document.DocumentName = documentName;
            using (PrintDialog dialog = new PrintDialog())
            {
                dialog.Document = m_document;
                dialog.UseEXDialog = true;
                dialog.AllowSomePages = pageCount > 1;
                dialog.AllowCurrentPage = pageCount > 1;
                m_document.PrinterSettings.MinimumPage = 1;
                m_document.PrinterSettings.MaximumPage = Math.Max(1, pageCount);
                m_document.PrinterSettings.FromPage = 1;
                m_document.PrinterSettings.ToPage = Math.Max(1, pageCount);
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    m_document.Print();
                }
            }
        }

        public void PrintPreview(string documentName, string helpTopic)
        {
            PrintPreview(documentName, helpTopic, null, m_pageCount);
        }

        public void PrintPreview(string documentName, string helpTopic, IWin32Window owner, int pageCount)
        {
            if (!CanPerformPrinterAction(m_document))
            {
                return;
            }
            m_pageCount = pageCount;
            m_document.DocumentName = documentName;
            m_document.PrinterSettings.PrintRange = PrintRange.AllPages;
            using (PrintPreviewDialog dialog = new PrintPreviewDialog())
            using (CyApp.CyHelpProvider help = string.IsNullOrEmpty(helpTopic) ? null : CyApp.CreateHelpProvider(dialog, helpTopic))
            {
                // The preview leaves its own print controller on the document: put the one it
                // had back, or a later preview shows nothing and a print goes to no printer.
                PrintController controller = m_document.PrintController;
                dialog.Document = m_document;
                dialog.Text = documentName;
                m_previewing = true;
                dialog.ShowDialog(owner);
                m_previewing = false;
                m_document.PrintController = controller;
            }
        }

        public void PageSetup(string documentName)
        {
            m_document.DocumentName = documentName;
            using (PageSetupDialog dialog = new PageSetupDialog())
            {
                dialog.Document = m_document;
                dialog.ShowDialog();
            }
        }

        private void Document_BeginPrint(object sender, PrintEventArgs e)
        {
            PrinterSettings settings = m_document.PrinterSettings;
            int last = m_pageCount > 0 ? m_pageCount - 1 : int.MaxValue;
            switch (settings.PrintRange)
            {
                case PrintRange.SomePages:
                    m_nextPage = Math.Max(0, settings.FromPage - 1);
                    m_lastPage = Math.Min(last, settings.ToPage - 1);
                    break;
                case PrintRange.CurrentPage:
                    m_nextPage = m_lastPage = Math.Max(0, m_currentPage - 1);
                    break;
                default:
                    m_nextPage = 0;
                    m_lastPage = last;
                    break;
            }
        }

        /// <summary>
        /// Mono's preview draws a page on an image of the paper's sides as they are, not turned
        /// for landscape: a previewed page is a portrait one of the sides it is shown with (a
        /// sheet template's paper holds its sides already turned).
        /// </summary>
        private void Document_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            if (!m_previewing) return;
            PaperSize paper = e.PageSettings.PaperSize;
            if (e.PageSettings.Landscape == paper.Width < paper.Height)
                e.PageSettings.PaperSize = new PaperSize(paper.PaperName, paper.Height, paper.Width);
            e.PageSettings.Landscape = false;
        }

        private void Document_PrintPage(object sender, PrintPageEventArgs e)
        {
            bool more = m_printPage(m_nextPage, e);
            e.HasMorePages = more && m_nextPage < m_lastPage;
            m_nextPage++;
        }

        public void Dispose()
        {
            m_document.BeginPrint -= Document_BeginPrint;
            m_document.PrintPage -= Document_PrintPage;
            m_document.QueryPageSettings -= Document_QueryPageSettings;
            m_document.Dispose();
        }
    }
}
