/*
 * Adapts an ICyMarginIndicator to the editor's LineIndicator, taking its precedence once at
 * construction and forwarding glyph presence and drawing to it.
 */
using System.Windows.Forms;
using System.Drawing;

using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Framework
{
    public class CyLineIndicator : LineIndicator
    {
        private ICyMarginIndicator m_indicator;

        public override bool HasGlyph
        {
            get { return m_indicator.HasGlyph; }
        }

        public ICyMarginIndicator MarginIndicator
        {
            get { return m_indicator; }
        }

        public CyLineIndicator(ICyMarginIndicator indicator)
            : base(string.Empty, indicator.Precedence)
        {
            m_indicator = indicator;
        }

        /// <summary>
        /// The display image is fetched again on every paint and scaled to fill the given bounds.
        /// </summary>
        public override void DrawGlyph(PaintEventArgs e, Rectangle bounds)
        {
            if(m_indicator != null)
                e.Graphics.DrawImage(m_indicator.GetDisplayImage(), bounds);
        }
    }
}
