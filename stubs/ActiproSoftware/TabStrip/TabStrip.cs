// A stand-in for the Actipro library's UIStudio.TabStrip namespace (TabStrip, TabStripPage, their
// events and the tab renderers), written from this program's callers. The tab strip is a TabControl
// whose pages are TabStripPages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.Drawing;

namespace ActiproSoftware.UIStudio.TabStrip
{
    public enum TabStripTabAlignment { Top, Bottom, Left, Right }

    public enum TabStripTabOverflowStyle { Menu, MenuWithImage, AutoPagePicker, Scroll }

    public class TabStripPage : TabPage
    {
        private Image m_image;

        public TabStripPage() { }

        public TabStripPage(string key, string text, int imageIndex)
        {
            Key = key;
            Text = text;
            ImageIndex = imageIndex;
        }

        public string Key { get; set; }
        public string TabText { get { return Text; } set { Text = value; } }
        /// <summary>Whether the page is the selected one; setting it selects the page.</summary>
        public bool Active
        {
            get { return Parent is TabStrip ts && ts.SelectedPage == this; }
            set { if (value && Parent is TabStrip ts) ts.SelectedPage = this; }
        }
        public TabStrip TabStrip { get { return Parent as TabStrip; } }
        public Color TabUnselectedForeColor { get; set; }
        public BackgroundFill TabUnselectedBackgroundFill { get; set; }
        public BackgroundFill TabSelectedBackgroundFill { get; set; }

        /// <summary>An image for the tab (kept in the strip's image list).</summary>
        public Image Image
        {
            get { return m_image; }
            set { m_image = value; (Parent as TabStrip)?.UpdateImage(this); }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            (Parent as TabStrip)?.UpdateImage(this);
        }
    }

    public class TabStripPageEventArgs : EventArgs
    {
        public TabStripPageEventArgs(TabStripPage page) { TabStripPage = page; }
        public TabStripPage TabStripPage { get; }
    }

    public class TabStripPageContextMenuEventArgs : TabStripPageEventArgs
    {
        public TabStripPageContextMenuEventArgs(TabStripPage page, Point location, Rectangle bounds) : base(page) { Location = location; Bounds = bounds; }
        public Point Location { get; }
        /// <summary>Bounds of the page's tab (screen coordinates).</summary>
        public Rectangle Bounds { get; }
        public bool Cancel { get; set; }
    }

    public delegate void TabStripPageEventHandler(object sender, TabStripPageEventArgs e);
    public delegate void TabStripPageContextMenuEventHandler(object sender, TabStripPageContextMenuEventArgs e);

    public class TabStripPageCollection : IEnumerable
    {
        private readonly TabStrip m_owner;
        internal TabStripPageCollection(TabStrip owner) { m_owner = owner; }
        public int Count { get { return m_owner.TabPages.Count; } }
        public TabStripPage this[int index] { get { return (TabStripPage)m_owner.TabPages[index]; } }
        public TabStripPage this[string key] { get { foreach (TabStripPage p in this) if (p.Key == key) return p; return null; } }
        public int Add(TabStripPage page) { m_owner.KeepingFocus(() => m_owner.TabPages.Add(page)); return Count - 1; }
        public void AddRange(TabStripPage[] pages) { foreach (var p in pages) Add(p); }
        /// <summary>
        /// Inserts the page; the selected page stays selected (Mono's tab control kept the selected
        /// index, so a page inserted before the selected one counted as selected without being shown).
        /// </summary>
        public void Insert(int index, TabStripPage page)
        {
            TabPage selected = m_owner.SelectedTab;
            m_owner.KeepingFocus(() => { m_owner.TabPages.Insert(index, page); if (selected != null) m_owner.SelectedTab = selected; });
        }
        /// <summary>
        /// Removes the page; the selected one hands the selection to its neighbour first (Mono's tab
        /// control, taking away the selected last page that holds the focus, looked its selected tab
        /// up by the old index and was left broken).
        /// </summary>
        public void Remove(TabStripPage page)
        {
            int index = IndexOf(page);
            if (index >= 0 && m_owner.SelectedTab == page && Count > 1) m_owner.SelectedPage = this[index == Count - 1 ? index - 1 : index + 1];
            m_owner.KeepingFocus(() => m_owner.TabPages.Remove(page));
        }
        public void RemoveAt(int index) { m_owner.KeepingFocus(() => m_owner.TabPages.RemoveAt(index)); }
        public void Clear() { m_owner.KeepingFocus(() => m_owner.TabPages.Clear()); }
        public bool Contains(TabStripPage page) { return m_owner.TabPages.Contains(page); }
        public bool Contains(string key) { return this[key] != null; }
        public int IndexOf(TabStripPage page) { return m_owner.TabPages.IndexOf(page); }
        /// <summary>Moves the page to the given place among the pages, keeping it selected if it was.</summary>
        public void MoveTo(TabStripPage page, int index)
        {
            bool selected = m_owner.SelectedTab == page;
            m_owner.TabPages.Remove(page);
            m_owner.TabPages.Insert(index, page);
            if (selected) m_owner.SelectedTab = page;
        }
        public IEnumerator GetEnumerator()
        {
            var list = new List<TabStripPage>();
            foreach (TabPage p in m_owner.TabPages) if (p is TabStripPage t) list.Add(t);
            return list.GetEnumerator();
        }
    }

    public class TabStrip : TabControl, System.ComponentModel.ISupportInitialize
    {
        // The designer code brackets its settings with these; nothing waits for them here.
        void System.ComponentModel.ISupportInitialize.BeginInit() { }
        void System.ComponentModel.ISupportInitialize.EndInit() { }

        private readonly ImageList m_ownImages = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
        private TabStripPage m_dragPage;

        public TabStrip()
        {
            Pages = new TabStripPageCollection(this);
            TabOverflowStyle = TabStripTabOverflowStyle.Menu;
            SingleTabVisible = true;
        }

        public TabStripPageCollection Pages { get; }
        public TabStripRenderer Renderer { get; set; }
        public TabStripTabOverflowStyle TabOverflowStyle { get; set; }
        public bool AutoSetFocusOnClick { get; set; }
        public bool SingleTabVisible { get; set; }
        public bool PageValidationEnabled { get; set; }

        public TabStripTabAlignment TabAlignment
        {
            get { return (TabStripTabAlignment)(int)Alignment; }
            set { Alignment = (TabAlignment)(int)value; }
        }

        public TabStripPage SelectedPage
        {
            get { return SelectedTab as TabStripPage; }
            set { KeepingFocus(() => SelectedTab = value); }
        }

        /// <summary>
        /// Mono's tab control takes the keyboard focus whenever its selected tab changes. A page that
        /// the program adds, removes or selects leaves the focus where it was.
        /// </summary>
        internal void KeepingFocus(Action change)
        {
            Control had = ContainsFocus ? null : FocusedIn(Form.ActiveForm ?? FindForm());
            change();
            if (had != null && !had.IsDisposed && ContainsFocus) had.Focus();
        }

        private static Control FocusedIn(Control c)
        {
            if (c == null || c.Focused) return c;
            foreach (Control k in c.Controls) if (k.ContainsFocus) return FocusedIn(k);
            return null;
        }

        public event TabStripPageEventHandler SelectionChanged;
        public event TabStripPageEventHandler TabStripPageTabMoved;
        public event TabStripPageContextMenuEventHandler TabStripPageTabContextMenu;

        internal void UpdateImage(TabStripPage page)
        {
            if (page.Image == null) return;
            if (ImageList == null) ImageList = m_ownImages;
            if (ImageList != m_ownImages) return;
            string key = "page" + page.GetHashCode();
            if (m_ownImages.Images.ContainsKey(key)) m_ownImages.Images.RemoveByKey(key);
            m_ownImages.Images.Add(key, page.Image);
            page.ImageKey = key;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            OnSelectionChanged(new TabStripPageEventArgs(SelectedPage));
        }

        protected virtual void OnSelectionChanged(TabStripPageEventArgs e) { SelectionChanged?.Invoke(this, e); }
        protected virtual void OnTabStripPageTabMoved(TabStripPageEventArgs e) { TabStripPageTabMoved?.Invoke(this, e); }
        protected virtual void OnTabStripPageTabContextMenu(TabStripPageContextMenuEventArgs e) { TabStripPageTabContextMenu?.Invoke(this, e); }

        private TabStripPage PageAt(Point p)
        {
            for (int i = 0; i < TabPages.Count; i++) if (GetTabRect(i).Contains(p)) return TabPages[i] as TabStripPage;
            return null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            TabStripPage pressed = PageAt(e.Location);
            m_dragPage = e.Button == MouseButtons.Left ? pressed : null;
            // A right press selects the tab too (its menu's commands act on the page in front).
            if (e.Button == MouseButtons.Right && pressed != null) SelectedTab = pressed;
            if (AutoSetFocusOnClick && SelectedPage != null) SelectedPage.SelectNextControl(null, true, true, true, true);
        }

        /// <summary>Dragging a tab over another moves it there.</summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_dragPage == null || e.Button != MouseButtons.Left) return;
            var over = PageAt(e.Location);
            if (over == null || over == m_dragPage) return;
            int to = TabPages.IndexOf(over);
            TabPages.Remove(m_dragPage);
            TabPages.Insert(to, m_dragPage);
            SelectedTab = m_dragPage;
            OnTabStripPageTabMoved(new TabStripPageEventArgs(m_dragPage));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            m_dragPage = null;
            if (e.Button != MouseButtons.Right) return;
            var page = PageAt(e.Location);
            if (page != null) OnTabStripPageTabContextMenu(new TabStripPageContextMenuEventArgs(page, PointToScreen(e.Location), RectangleToScreen(GetTabRect(TabPages.IndexOf(page)))));
        }
    }

    /// <summary>Paints tabs; here the plain TabControl look is kept and these settings are stored.</summary>
    public class TabStripRenderer : IDisposable
    {
        public BackgroundFill TabStripButtonHotBackgroundFill { get; set; }
        public BackgroundFill TabStripButtonHotPressedBackgroundFill { get; set; }
        public Color TabUnselectedForeColor { get; set; }
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    public class VisualStudio2005DocumentWindowTabStripRenderer : TabStripRenderer { }

    public class VisualStudio2005ToolWindowTabStripRenderer : TabStripRenderer { }
}
