/*
 * Wraps an ICySpanIndicator so the SyntaxEditor can draw it as a span indicator. Glyph presence,
 * display priority, the glyph image and the back and fore colors all come from the wrapped object.
 * The indicator never changes fonts and allows zero-length spans.
 */
using System.Drawing;

namespace NorleNo.Framework.DocumentManager
{
  public class CySpanIndicator : ActiproSoftware.SyntaxEditor.SpanIndicator
  {
    private ICySpanIndicator m_indicator;

    /// <summary>
    /// The base name is the wrapped indicator's Type as a string, so spanIndicator must not be null
    /// here.
    /// </summary>
    public CySpanIndicator(ICySpanIndicator spanIndicator)
      : base(spanIndicator.Type.ToString())
    {
      this.m_indicator = spanIndicator;
    }

    public ICySpanIndicator SpanIndicator
    {
      get { return this.m_indicator; }
    }

    public override bool HasGlyph
    {
      get { return m_indicator.HasGlyph; }
    }

    public override int DisplayPriority
    {
      get { return m_indicator.Precedence; }
    }

    public override bool HasFontChange
    {
      get { return false; }
    }

    public override void DrawGlyph(System.Windows.Forms.PaintEventArgs e, Rectangle bounds)
    {
      if (m_indicator != null)
      {
        e.Graphics.DrawImage(m_indicator.GetDisplayImage(), bounds);
      }
    }

    protected override void ApplyHighlightingStyleColors(ActiproSoftware.SyntaxEditor.HighlightingStyleResolver resolver)
    {
      resolver.SetBackColor(m_indicator.BackGround);
      resolver.SetForeColor(m_indicator.ForeGround);
      base.ApplyHighlightingStyleColors(resolver);
    }

    protected override bool AllowZeroLength
    {
      get
      {
        return true;
      }
    }
  }
}
