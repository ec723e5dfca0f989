/*
 * Draws a margin glyph for a diagnostic span, picking one of three images by severity. A static
 * constructor builds the image list once for all instances; each instance keeps the message as its
 * Tag and the chosen image, which DrawGlyph paints into the bounds it is given.
 */
#define CODE_ANALYSIS

using System;
using System.Drawing;
using System.Diagnostics;
using ActiproSoftware.SyntaxEditor;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Editors
{
    /// <summary>
    /// Represents error caret indicator.
    /// </summary>
    [DebuggerDisplay("{Tag}")]
    internal class CyDocumentErrorIndicator : CompilerErrorSpanIndicator
    {
        /// <summary>
        /// Indexes into the strip loaded below, so their order must match the strip's image order.
        /// </summary>
        private const int IMAGE_IDX_ERROR = 0;
        private const int IMAGE_IDX_WARNING = 1;
        private const int IMAGE_IDX_NOTE = 2;

        private static readonly ImageList s_images;

        private readonly Image m_image;
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static CyDocumentErrorIndicator()
        {
            s_images = new ImageList();
            // AddStrip cuts the strip into 16-pixel-wide images, so the strip's width decides how
            // many indexes exist.
            s_images.ImageSize = new Size(16, 16);
            s_images.ColorDepth = ColorDepth.Depth32Bit;
            s_images.Images.AddStrip(NorleNo.Framework.NoticeWindow.resources.ErrWindowImages);
        }

        public CyDocumentErrorIndicator(CyDiagnostic.Severity severity, String msg)
        {
            Tag = msg;
            // Ignored and any unlisted severity keep this note image.
            int index = IMAGE_IDX_NOTE;
            switch (severity)
            {
                case CyDiagnostic.Severity.Note:
                    index = IMAGE_IDX_NOTE;
                    break;
                case CyDiagnostic.Severity.Warning:
                    index = IMAGE_IDX_WARNING;
                    break;
                case CyDiagnostic.Severity.Error:
                // Fatal shares the error image.
                case CyDiagnostic.Severity.Fatal:
                    index = IMAGE_IDX_ERROR;
                    break;
                case CyDiagnostic.Severity.Ignored:
                    break;
            }
            m_image = s_images.Images[index];
        }

        public override bool HasGlyph { get { return true; } }

        public override void DrawGlyph(PaintEventArgs e, Rectangle bounds)
        {
            // DrawImage scales the image to fill the bounds.
            e.Graphics.DrawImage(m_image, bounds);
        }
    }
}
