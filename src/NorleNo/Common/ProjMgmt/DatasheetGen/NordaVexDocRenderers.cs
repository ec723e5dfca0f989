/*
 * Writes a MigraDoc Document to a file through a shared IDocRenderer call order: SetDocument, then
 * RenderDocument with an optional BackgroundWorker for progress and cancellation, then SaveFile,
 * then Close. The factory maps render types to file extensions and back, and creates the matching
 * renderer. The PDF renderer lays out pages during RenderDocument and writes them in SaveFile,
 * while the RTF renderer does all of its writing in SaveFile. Both return false from SaveFile when
 * the worker has a pending cancellation.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using MigraDoc.RtfRendering;
using PdfSharpCore.Pdf;
using System.IO;
using System;
using System.ComponentModel;

namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
    public static class NordaVexDocRendererFactory 
    {
        private const string FILE_EXT_PDF = ".pdf";
        private const string FILE_EXT_TXT = ".txt";
        private const string FILE_EXT_RTF = ".rtf";

        public enum RenderType
        {
            PDF,
            TXT,
            RTF,
            UNKNOWN
        }

        public static string RenderTypeToFileExtension(RenderType type)
        {
            if (type == RenderType.PDF)
                return FILE_EXT_PDF;
            else if (type == RenderType.TXT)
                return FILE_EXT_TXT;
            else if (type == RenderType.RTF)
                return FILE_EXT_RTF;
            // Returns an empty string for UNKNOWN or any other value, so callers get no extension
            // rather than an exception.
            return string.Empty;
        }

        public static RenderType FileExtensionToRenderType(string ext)
        {
            // ext must not be null. Case and a missing leading dot are ignored, so "PDF" becomes
            // ".pdf" and maps to PDF, while "doc" becomes ".doc" and falls through to UNKNOWN.
            var lowerExt = ext.ToLower();
            if (!lowerExt.StartsWith("."))
            {
                lowerExt = "." + lowerExt;
            }
            if (lowerExt.Equals(FILE_EXT_PDF))
                return RenderType.PDF;
            else if (lowerExt.Equals(FILE_EXT_TXT))
                return RenderType.TXT;
            else if (lowerExt.Equals(FILE_EXT_RTF))
                return RenderType.RTF;

            return RenderType.UNKNOWN;
        }

        public static IDocRenderer GetRenderer(RenderType type)
        {
            if (type == RenderType.PDF)
                return new NordaVexDocPdfRenderer();
            else if (type == RenderType.TXT)
                return new NordaVexDocTxtRenderer();
            else if (type == RenderType.RTF)
                return new NordaVexDocRtfRenderer();

            // UNKNOWN yields null, so callers must check the result before use.
            return null;
        }
    }

    public class NordaVexDocPdfRenderer : IDocRenderer
    {
        private readonly PdfDocumentRenderer m_renderer;
        /// <summary>
        /// m_documentSet gates RenderDocument and m_documentRendered gates SaveFile. Setting a new
        /// document clears m_documentRendered, so it must be rendered again before anything is
        /// saved.
        /// </summary>
        private bool m_documentSet;
        private bool m_documentRendered;
        /// <summary>
        /// Kept from RenderDocument so SaveFile can see a cancellation requested after rendering.
        /// </summary>
        private BackgroundWorker m_worker;

        public NordaVexDocPdfRenderer()
        {
            m_renderer = new PdfDocumentRenderer(unicode:true);
            m_documentSet = false;
            m_documentRendered = false;
        }

        public void SetDocument(Document doc)
        {
            m_renderer.Document = doc;
            m_documentSet = true;
            m_documentRendered = false;
        }

        public bool RenderDocument(BackgroundWorker worker, int renderPercentStart, int renderPercentFinish)
        {
            m_worker = worker;
            if (m_documentSet)
            {
                // Lays out all pages first so that PageCount is known, then renders them one at a
                // time so progress and cancellation can be handled between pages.
                m_renderer.PrepareRenderPages();

                int pageCount = m_renderer.PageCount;
                int percent = renderPercentFinish - renderPercentStart;

                for (int pageIndex = 1; pageIndex <= pageCount; ++pageIndex)
                {
                    m_renderer.RenderPages(pageIndex, pageIndex);

                    // Scales progress into the caller's range with integer division: with start
                    // 10, finish 50 and 5 pages, page 2 gives 2*40/5 = 16 and reports 26. When
                    // PageCount is 0 the loop body never runs, so there is no division by zero.
                    int percentComplete = (pageIndex * percent) / pageCount;

                    if (worker != null)
                    {
                        // Progress is reported only on even pages, so with 5 pages the last report
                        // here is for page 4.
                        if ((pageIndex % 2) == 0)
                        {
                            worker.ReportProgress(percentComplete + renderPercentStart);
                        }
                        if (worker.CancellationPending)
                        {
                            return false;
                        }
                    }
                }
                m_documentRendered = true;
            }

            return true;
        }

        public bool SaveFile(string filePath)
        {
            if (m_worker != null && m_worker.CancellationPending)
            {
                return false;
            }

            // Without a completed render, SaveFile still returns true but writes no file.
            if (m_documentRendered)
            {
                m_renderer.PdfDocument.Save(filePath);
            }

            return true;
        }

        public void Close()
        {
            if (m_renderer.PdfDocument != null)
            {
                m_renderer.PdfDocument.Close();
                m_renderer.PdfDocument.Dispose();
            }
        }

        public string GetFileExtension()
        {
            return NordaVexDocRendererFactory.RenderTypeToFileExtension(NordaVexDocRendererFactory.RenderType.PDF);
        }
    }

    public class NordaVexDocRtfRenderer : IDocRenderer
    {
        private readonly RtfDocumentRenderer m_renderer;
        private Document m_document;
        private string m_filePath;
        private BackgroundWorker m_worker;
        private int m_renderPercentFinish;

        public NordaVexDocRtfRenderer()
        {
            m_renderer = new RtfDocumentRenderer();
        }

        public void SetDocument(Document doc)
        {
            m_document = doc;
        }

        public bool RenderDocument(BackgroundWorker worker, int renderPercentStart, int renderPercentFinish)
        {
            // Does no rendering here. It only stores the worker and the progress target for
            // SaveFile and reports a cancellation that is already pending.
            m_worker = worker;
            m_renderPercentFinish = renderPercentFinish;
            if (m_worker!=null && m_worker.CancellationPending)
            {
                return false;
            }
            return true;
        }

        public bool SaveFile(string filePath)
        {
            if (m_worker != null && m_worker.CancellationPending)
            {
                return false;
            }

            m_filePath = filePath;
            var dir = Path.GetDirectoryName(m_filePath);
            var file = Path.GetFileName(m_filePath);
            // RtfDocumentRenderer takes the file name and the directory separately, so the path is
            // split, and the document from SetDocument is rendered here.
            m_renderer.Render(m_document, file, dir);

            if (m_worker != null)
            {
                // Progress jumps straight to the finish value because RTF output has no per-page
                // steps.
                m_worker.ReportProgress(m_renderPercentFinish);
            }

            return true;
        }

        public void Close()
        {
        }

        public string GetFileExtension()
        {
            return NordaVexDocRendererFactory.RenderTypeToFileExtension(NordaVexDocRendererFactory.RenderType.RTF);
        }
    }
}
