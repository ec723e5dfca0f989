// A stand-in for the Actipro library's UIStudio.Dock tab containers, written from this program's
// callers: a tab group is a TabControl whose pages each hold one window; a group panel lays out
// groups side by side or one above the other.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.UIStudio.Dock
{
    internal sealed class TabGroup : TabControl
    {
        private readonly DockManager m_manager;

        public TabGroup(DockManager manager, bool isDocumentGroup, DockStyle side)
        {
            m_manager = manager;
            IsDocumentGroup = isDocumentGroup;
            Side = side;
            ShowToolTips = true;
            if (!isDocumentGroup) Alignment = TabAlignment.Bottom;
            ImageList = manager.ImageList;
        }

        public bool IsDocumentGroup { get; }
        public DockStyle Side { get; }
        public int WindowCount { get { return TabPages.Count; } }

        public IEnumerable<TabbedMdiWindow> Windows
        {
            get { foreach (TabPage p in TabPages) if (p.Controls.Count > 0 && p.Controls[0] is TabbedMdiWindow w) yield return w; }
        }

        public TabbedMdiWindow SelectedWindow
        {
            get { var p = SelectedTab; return p != null && p.Controls.Count > 0 ? p.Controls[0] as TabbedMdiWindow : null; }
        }

        public void AddWindow(TabbedMdiWindow w, int index)
        {
            var page = new TabPage();
            page.Controls.Add(w);
            w.Dock = DockStyle.Fill;
            if (index < 0 || index > TabPages.Count) TabPages.Add(page);
            else TabPages.Insert(index, page);
            w.Group = this;
            UpdatePage(w);
        }

        public void RemoveWindow(TabbedMdiWindow w)
        {
            var page = PageOf(w);
            if (page == null) return;
            page.Controls.Remove(w);
            TabPages.Remove(page);
            page.Dispose();
            // Mono keeps the selected index when the removed page was not the last one, and
            // leaves the page that now holds that index hidden.
            if (SelectedTab != null && !SelectedTab.Visible)
            {
                int selected = SelectedIndex;
                SelectedIndex = -1;
                SelectedIndex = selected;
            }
            if (w.Group == this) w.Group = null;
        }

        public TabPage PageOf(TabbedMdiWindow w)
        {
            foreach (TabPage p in TabPages) if (p.Controls.Contains(w)) return p;
            return null;
        }

        public void SelectWindow(TabbedMdiWindow w)
        {
            var p = PageOf(w);
            if (p != null && SelectedTab != p) SelectedTab = p;
        }

        public void UpdatePage(TabbedMdiWindow w)
        {
            var p = PageOf(w);
            if (p == null) return;
            p.Text = w.TabText;
            p.ToolTipText = w.TabToolTipText ?? w.TabText;
            if (w.Image != null)
            {
                if (ImageList == null) ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
                string key = "w" + w.GetHashCode();
                if (!ImageList.Images.ContainsKey(key)) ImageList.Images.Add(key, w.Image);
                p.ImageKey = key;
            }
            else p.ImageIndex = w.ImageIndex;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            m_manager.OnGroupSelectionChanged(this);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Mono's mouse down scrolls the strip on a click on its scroll arrows, which lie over the last tabs shown.
            Func<string, object> hidden = name => typeof(TabControl).GetProperty(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(this);
            if (hidden("ShowSlider") as bool? == true && ((hidden("LeftScrollButtonArea") as Rectangle?)?.Contains(e.Location) == true || (hidden("RightScrollButtonArea") as Rectangle?)?.Contains(e.Location) == true)) return;
            // Mono leaves the tabs scrolled out at the left (before SliderPos) under the ones it shows, the
            // selected one at the left edge; its own mouse down looks from SliderPos on.
            var first = hidden("SliderPos") as int?;
            for (int i = first ?? 0; i < TabPages.Count; i++)
            {
                if (!GetTabRect(i).Contains(e.Location)) continue;
                var w = TabPages[i].Controls.Count > 0 ? TabPages[i].Controls[0] as TabbedMdiWindow : null;
                if (w == null) return;
                if (e.Button == MouseButtons.Right)
                {
                    if (m_manager.TabbedMdiRightClickSelectsTab) SelectedIndex = i;
                    m_manager.OnTabContextMenu(w, PointToScreen(e.Location));
                }
                else if (e.Button == MouseButtons.Middle)
                    w.Close(TabbedMdiWindowCloseReason.User);
                else if (e.Button == MouseButtons.Left)
                    w.Activate(true);
                return;
            }
        }
    }

    /// <summary>Lays out its child controls in equal parts, in a row or a column.</summary>
    internal sealed class GroupPanel : Panel
    {
        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        protected override void OnLayout(LayoutEventArgs levent)
        {
            var kids = new List<Control>();
            foreach (Control c in Controls) if (c.Visible) kids.Add(c);
            if (kids.Count == 0) return;
            var r = DisplayRectangle;
            const int gap = 4;
            if (Orientation == Orientation.Horizontal)
            {
                int w = (r.Width - gap * (kids.Count - 1)) / kids.Count;
                for (int i = 0; i < kids.Count; i++) kids[i].SetBounds(r.X + i * (w + gap), r.Y, w, r.Height);
            }
            else
            {
                int h = (r.Height - gap * (kids.Count - 1)) / kids.Count;
                for (int i = 0; i < kids.Count; i++) kids[i].SetBounds(r.X, r.Y + i * (h + gap), r.Width, h);
            }
        }
    }
}
