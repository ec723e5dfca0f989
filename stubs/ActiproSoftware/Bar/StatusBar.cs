// A stand-in for the Actipro library's UIStudio.Bar status bar (StatusBar, its panels and
// renderers), written from this program's callers. The bar is a control docked at the bottom; its
// panels are child controls laid out from left to right.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.Drawing;

namespace ActiproSoftware.UIStudio.Bar
{
    /// <summary>
    /// Lays out the bar's visible panels and hands their painting to the bar's renderer. The layout
    /// keeps 16 pixels for the gripper when it is shown. Each non-Spring panel takes its preferred
    /// width: the larger of MinimumWidth and Width, or, for Contents, its text measured in the
    /// renderer's font plus padding and any image. Spring panels share what is left equally, each
    /// at least its MinimumWidth. For example, at a width of 300 with fixed panels of 100 and 60
    /// and two Spring panels, each Spring panel gets (284 − 160) / 2 = 62. Adding, removing or
    /// clearing panels re-adds all of them as child controls and lays the bar out again. A progress
    /// panel paints through the bar's virtual method, and its Value is clamped to Minimum..Maximum.
    /// </summary>
    public enum StatusBarProgressBarPanelStyle { Continuous, Marquee }

    public enum StatusBarPanelImageLayoutStyle { Left, Right }

    public class StatusBar : Control
    {
        private StatusBarRenderer m_renderer;
        private bool m_gripperVisible = true;

        public StatusBar()
        {
            Panels = new StatusBarPanelCollection(this);
            m_renderer = new VisualStudio2005StatusBarRenderer();
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            Dock = DockStyle.Bottom;
            Height = 22;
        }

        public StatusBarPanelCollection Panels { get; }

        public StatusBarRenderer Renderer
        {
            get { return m_renderer; }
            set { m_renderer = value ?? new VisualStudio2005StatusBarRenderer(); Invalidate(true); }
        }

        public bool GripperVisible { get { return m_gripperVisible; } set { m_gripperVisible = value; PerformLayout(); Invalidate(); } }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (Panels == null) return;
            int grip = m_gripperVisible ? 16 : 0;
            int avail = ClientSize.Width - grip;
            int fixedWidth = 0, springs = 0;
            foreach (StatusBarPanel p in Panels)
            {
                if (!p.Visible) continue;
                if (p.AutoSize == StatusBarPanelAutoSize.Spring) springs++;
                else fixedWidth += p.GetPreferredWidth();
            }
            int springWidth = springs > 0 ? Math.Max(0, (avail - fixedWidth) / springs) : 0;
            int x = 0;
            foreach (StatusBarPanel p in Panels)
            {
                if (!p.Visible) continue;
                int w = p.AutoSize == StatusBarPanelAutoSize.Spring ? Math.Max(p.MinimumWidth, springWidth) : p.GetPreferredWidth();
                p.SetBounds(x, 2, w, Math.Max(0, ClientSize.Height - 3));
                x += w + 2;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            m_renderer.DrawStatusBarBackground(e, ClientRectangle);
            if (m_gripperVisible && ClientSize.Width > 16)
                ControlPaint.DrawSizeGrip(e.Graphics, BackColor, ClientSize.Width - 16, ClientSize.Height - 16, 16, 16);
        }

        internal void OnPanelsChanged()
        {
            Controls.Clear();
            foreach (StatusBarPanel p in Panels) Controls.Add(p);
            PerformLayout();
            Invalidate(true);
        }

        public virtual void DrawStatusBarProgressBarPanel(PaintEventArgs e, Rectangle bounds, StatusBarProgressBarPanel panel)
        {
            m_renderer.DrawStatusBarProgressBarPanel(e, bounds, panel);
        }
    }

    public class StatusBarPanelCollection : CollectionBase
    {
        private readonly StatusBar m_owner;
        internal StatusBarPanelCollection(StatusBar owner) { m_owner = owner; }
        public StatusBarPanel this[int index] { get { return (StatusBarPanel)List[index]; } }
        public int Add(StatusBarPanel panel) { return List.Add(panel); }
        public void AddRange(StatusBarPanel[] panels) { foreach (var p in panels) List.Add(p); }
        public void Insert(int index, StatusBarPanel panel) { List.Insert(index, panel); }
        public void Remove(StatusBarPanel panel) { if (List.Contains(panel)) List.Remove(panel); }
        public bool Contains(StatusBarPanel panel) { return List.Contains(panel); }
        public int IndexOf(StatusBarPanel panel) { return List.IndexOf(panel); }
        protected override void OnClearComplete() { m_owner.OnPanelsChanged(); }
        protected override void OnInsertComplete(int index, object value) { m_owner.OnPanelsChanged(); }
        protected override void OnRemoveComplete(int index, object value) { m_owner.OnPanelsChanged(); }
    }

    /// <summary>One area of a status bar.</summary>
    public abstract class StatusBarPanel : Control
    {
        private StatusBarPanelAutoSize m_autoSize = StatusBarPanelAutoSize.None;
        private int m_minimumWidth;

        protected StatusBarPanel()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            Padding = new Padding(2, 0, 2, 0);
            Width = 100;
        }

        public new StatusBarPanelAutoSize AutoSize { get { return m_autoSize; } set { m_autoSize = value; Parent?.PerformLayout(); } }
        public int MinimumWidth { get { return m_minimumWidth; } set { m_minimumWidth = value; Parent?.PerformLayout(); } }
        public Border Border { get; set; }
        public string ToolTipText { get; set; }
        public Image Image { get; set; }
        public StatusBarPanelImageLayoutStyle ImageLayoutStyle { get; set; }
        public string Key { get; set; }
        /// <summary>A click on the panel (with the mouse button and position).</summary>
        public new event MouseEventHandler Click;
        protected override void OnMouseClick(MouseEventArgs e) { base.OnMouseClick(e); Click?.Invoke(this, e); }
        protected StatusBar StatusBar { get { return Parent as StatusBar; } }
        protected StatusBarRenderer Renderer { get { return StatusBar?.Renderer ?? StatusBarRenderer.Default; } }

        internal int GetPreferredWidth()
        {
            if (m_autoSize != StatusBarPanelAutoSize.Contents) return Math.Max(m_minimumWidth, Width);
            int w = TextRenderer.MeasureText(Text ?? string.Empty, Renderer.StatusBarPanelDefaultFont).Width + Padding.Horizontal;
            if (Image != null) w += Image.Width + 2;
            return Math.Max(m_minimumWidth, w);
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Parent?.PerformLayout(); Invalidate(); }
        protected override void OnVisibleChanged(EventArgs e) { base.OnVisibleChanged(e); Parent?.PerformLayout(); }
    }

    public class StatusBarLabelPanel : StatusBarPanel
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            Renderer.DrawStatusBarLabelPanel(e, ClientRectangle, this);
        }
    }

    public class StatusBarProgressBarPanel : StatusBarPanel
    {
        private int m_value, m_minimum, m_maximum = 100, m_step = 10;
        private StatusBarProgressBarPanelStyle m_style;

        public int Minimum { get { return m_minimum; } set { m_minimum = value; Invalidate(); } }
        public int Maximum { get { return m_maximum; } set { m_maximum = value; Invalidate(); } }
        public int Step { get { return m_step; } set { m_step = value; } }
        public int Value { get { return m_value; } set { m_value = Math.Max(m_minimum, Math.Min(m_maximum, value)); Invalidate(); } }
        public StatusBarProgressBarPanelStyle Style { get { return m_style; } set { m_style = value; Invalidate(); } }
        public void Increment(int value) { Value = m_value + value; }
        public void PerformStep() { Value = m_value + m_step; }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (StatusBar != null) StatusBar.DrawStatusBarProgressBarPanel(e, ClientRectangle, this);
            else Renderer.DrawStatusBarProgressBarPanel(e, ClientRectangle, this);
        }
    }

    /// <summary>Paints a status bar and its panels.</summary>
    public class StatusBarRenderer : IDisposable
    {
        internal static readonly StatusBarRenderer Default = new VisualStudio2005StatusBarRenderer();

        public StatusBarRenderer() { StatusBarPanelDefaultFont = SystemFonts.StatusFont ?? Control.DefaultFont; }

        public Font StatusBarPanelDefaultFont { get; set; }

        public virtual void DrawStatusBarBackground(PaintEventArgs e, Rectangle bounds)
        {
            e.Graphics.FillRectangle(SystemBrushes.Control, bounds);
        }

        public virtual void DrawStatusBarLabelPanel(PaintEventArgs e, Rectangle bounds, StatusBarLabelPanel panel)
        {
            e.Graphics.FillRectangle(SystemBrushes.Control, bounds);
            panel.Border?.Draw(e.Graphics, bounds);
            var text = bounds;
            if (panel.Image != null)
            {
                e.Graphics.DrawImage(panel.Image, bounds.X + 2, bounds.Y + (bounds.Height - panel.Image.Height) / 2);
                text.X += panel.Image.Width + 4;
                text.Width -= panel.Image.Width + 4;
            }
            TextRenderer.DrawText(e.Graphics, panel.Text, StatusBarPanelDefaultFont, text, panel.ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }

        public virtual void DrawStatusBarProgressBarPanel(PaintEventArgs e, Rectangle bounds, StatusBarProgressBarPanel panel)
        {
            e.Graphics.FillRectangle(SystemBrushes.Control, bounds);
            panel.Border?.Draw(e.Graphics, bounds);
            var r = bounds;
            r.Inflate(-2, -2);
            int range = panel.Maximum - panel.Minimum;
            if (range > 0) r.Width = r.Width * (panel.Value - panel.Minimum) / range;
            e.Graphics.FillRectangle(SystemBrushes.Highlight, r);
            if (!string.IsNullOrEmpty(panel.Text))
                TextRenderer.DrawText(e.Graphics, panel.Text, StatusBarPanelDefaultFont, bounds, SystemColors.ControlText,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
        }

        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    public class VisualStudio2005StatusBarRenderer : StatusBarRenderer { }
}
