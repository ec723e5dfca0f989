using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Gde.Common
{
    // this is used for preview (drag and drop), so we don't need snapping points or
    // control points.  Thats why it derives from ValleRixWirePreviewShape instead of ValleRixWireShape
    public class CyRbrWirePreviewShape : ValleRixWirePreviewShape
    {
        public CyRbrWirePreviewShape(PointF[] points, Color previewColor)
            : base(points)
        {
            PreviewColor = previewColor;
        }

        // The points could have been from Dx, Dy, which are list<PointF>, so I need
        // both constructors for whatever the user has handy.
        public CyRbrWirePreviewShape(List<PointF> points, Color previewColor)
            : base(points)
        {
            PreviewColor = previewColor;
        }

        private Color PreviewColor { get; set; }

        /// <summary>
        /// Pen and brush are made on every draw and use the same colour, so the outline and fill
        /// match.
        /// </summary>
        private CyStyle GetPreviewStyle()
        {
            var pen = new CyPen(PreviewColor);
            var brush = new CySolidBrush(PreviewColor);

            return new CyStyle(pen, brush);
        }

        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            // The style passed in is ignored, so the preview is always drawn in PreviewColor.
            CyStyle previewStyle = GetPreviewStyle();
            base.pvt_Draw(e, previewStyle);
        }
    }
}
