// A stand-in for the Actipro library's ActiproSoftware.Drawing namespace (gradients, borders, colour
// schemes used by the renderers), written from this program's callers.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ActiproSoftware.Drawing
{
    public enum WindowsColorSchemeType { Default, Blue, OliveGreen, Silver }

    [Flags]
    public enum Sides { None = 0, Left = 1, Top = 2, Right = 4, Bottom = 8, All = 15 }

    public enum SimpleBorderStyle { None, Solid, Etched, Sunken, Raised }

    public enum TwoColorLinearGradientStyle { Normal, Reflected }

    public enum BackgroundFillRotationType { None, Horizontal, Vertical }

    /// <summary>Something that paints the background of a rectangle.</summary>
    public abstract class BackgroundFill
    {
        public abstract void Draw(Graphics g, Rectangle bounds);
    }

    public class SolidColorBackgroundFill : BackgroundFill
    {
        public SolidColorBackgroundFill(Color color) { Color = color; }
        public Color Color { get; set; }
        public override void Draw(Graphics g, Rectangle bounds)
        {
            using (var b = new SolidBrush(Color)) g.FillRectangle(b, bounds);
        }
    }

    /// <summary>A colour at a relative position (0..1) of a gradient.</summary>
    public class LinearGradientColorPosition
    {
        public LinearGradientColorPosition(Color color, float position) { Color = color; Position = position; }
        public Color Color { get; set; }
        public float Position { get; set; }
    }

    public class TwoColorLinearGradient : BackgroundFill
    {
        public TwoColorLinearGradient() { }
        public TwoColorLinearGradient(Color startColor, Color endColor, float angle, TwoColorLinearGradientStyle style)
        {
            StartColor = startColor; EndColor = endColor; Angle = angle; Style = style;
        }
        public TwoColorLinearGradient(Color startColor, Color endColor, float angle, TwoColorLinearGradientStyle style, BackgroundFillRotationType rotation)
            : this(startColor, endColor, angle, style) { RotationType = rotation; }
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
        public float Angle { get; set; }
        public TwoColorLinearGradientStyle Style { get; set; }
        public BackgroundFillRotationType RotationType { get; set; }
        public override void Draw(Graphics g, Rectangle bounds)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0) return;
            using (var b = new LinearGradientBrush(bounds, StartColor, EndColor, Angle))
            {
                if (Style == TwoColorLinearGradientStyle.Reflected) b.SetBlendTriangularShape(0.5f);
                g.FillRectangle(b, bounds);
            }
        }
    }

    public class MultiColorLinearGradient : BackgroundFill
    {
        public MultiColorLinearGradient() { IntermediateColors = new LinearGradientColorPosition[0]; }
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
        public float Angle { get; set; }
        public LinearGradientColorPosition[] IntermediateColors { get; set; }
        public override void Draw(Graphics g, Rectangle bounds)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0) return;
            using (var b = new LinearGradientBrush(bounds, StartColor, EndColor, Angle))
            {
                var mids = IntermediateColors ?? new LinearGradientColorPosition[0];
                var blend = new ColorBlend(mids.Length + 2);
                blend.Colors[0] = StartColor; blend.Positions[0] = 0f;
                for (int i = 0; i < mids.Length; i++) { blend.Colors[i + 1] = mids[i].Color; blend.Positions[i + 1] = mids[i].Position; }
                blend.Colors[mids.Length + 1] = EndColor; blend.Positions[mids.Length + 1] = 1f;
                b.InterpolationColors = blend;
                g.FillRectangle(b, bounds);
            }
        }
    }

    /// <summary>Draws the border of a control.</summary>
    public abstract class Border
    {
        public abstract Border Clone();
        public abstract void Draw(Graphics g, Rectangle bounds, Sides sides);
        public void Draw(Graphics g, Rectangle bounds) { Draw(g, bounds, Sides.All); }
        public abstract int GetBorderWidth();
        public abstract Color GetPrimaryColor();
    }

    public class SimpleBorder : Border
    {
        public SimpleBorder() : this(SimpleBorderStyle.Solid, SystemColors.ControlDark) { }
        public SimpleBorder(SimpleBorderStyle style, Color color) { Style = style; Color = color; }
        public SimpleBorderStyle Style { get; set; }
        public Color Color { get; set; }
        public override Border Clone() { return new SimpleBorder(Style, Color); }
        public override int GetBorderWidth() { return Style == SimpleBorderStyle.None ? 0 : (Style == SimpleBorderStyle.Solid ? 1 : 2); }
        public override Color GetPrimaryColor() { return Color; }
        public override void Draw(Graphics g, Rectangle bounds, Sides sides)
        {
            if (Style == SimpleBorderStyle.None) return;
            var r = new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            using (var p = new Pen(Color))
            {
                if ((sides & Sides.Left) != 0) g.DrawLine(p, r.Left, r.Top, r.Left, r.Bottom);
                if ((sides & Sides.Top) != 0) g.DrawLine(p, r.Left, r.Top, r.Right, r.Top);
                if ((sides & Sides.Right) != 0) g.DrawLine(p, r.Right, r.Top, r.Right, r.Bottom);
                if ((sides & Sides.Bottom) != 0) g.DrawLine(p, r.Left, r.Bottom, r.Right, r.Bottom);
            }
        }
    }
}
