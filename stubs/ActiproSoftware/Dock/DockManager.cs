// A stand-in for the Actipro library's UIStudio.Dock.DockManager, written from this program's
// callers. It fills its host with a document area (groups of document tabs, split in a row or a
// column) and four sides where tool windows dock as tabs, plus floating forms and auto-hide
// buttons; it tracks focus and the selected document and saves/restores the layout as XML.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ActiproSoftware.UIStudio.TabStrip;

namespace ActiproSoftware.UIStudio.Dock
{
    /// <summary>
    /// Each placing routine first takes the window out of wherever it sits (a group, a floating
    /// form or an auto-hide strip) through RemoveFromLayout, and disposes a group that is left
    /// empty. It then puts the window into a side group, a document group, a new FloatForm or an
    /// auto-hide button. Place and ActivateWindow choose among these by the window's PlacedState.
    /// Side panels are shown at once, but empty ones are hidden only in a posted call, while a
    /// LayoutCurtain covers the form until the posted work is done. The focused window and the
    /// selected document are kept in fields, and WindowFocused and SelectedDocumentChanged are
    /// raised from OnWindowEntered and CheckSelectedDocument, the second only when the selection
    /// changes. When preservation is enabled, layout entries whose key matches no registered window
    /// are kept and applied once a window with that key registers.
    /// </summary>
    public class DockManager : Component, IDockObject
    {
        private Control m_host;
        private readonly Panel m_root = new Panel { Dock = DockStyle.Fill };
        private readonly GroupPanel m_documentArea = new GroupPanel { Dock = DockStyle.Fill };
        private readonly Dictionary<DockStyle, GroupPanel> m_sides = new Dictionary<DockStyle, GroupPanel>();
        private readonly Dictionary<DockStyle, Splitter> m_splitters = new Dictionary<DockStyle, Splitter>();
        private readonly Dictionary<DockStyle, ToolStrip> m_autoHideStrips = new Dictionary<DockStyle, ToolStrip>();
        private readonly Panel m_flyout = new Panel { Visible = false, BorderStyle = BorderStyle.FixedSingle };
        private TabbedMdiWindow m_flyoutWindow;
        private TabGroup m_currentDocumentGroup;
        private TabbedMdiWindow m_lastSelectedDocument;
        private TabbedMdiWindow m_focusedWindow;
        private ImageList m_imageList;
        private readonly Dictionary<string, XmlElement> m_unknownStates = new Dictionary<string, XmlElement>();
        private static readonly DockStyle[] Sides = { DockStyle.Left, DockStyle.Right, DockStyle.Top, DockStyle.Bottom };

        public DockManager()
        {
            ToolWindows = new ToolWindowCollection();
            DocumentWindows = new TabbedMdiWindowCollection();
            m_root.Controls.Add(m_documentArea);
            foreach (var side in Sides)
            {
                var split = new Splitter { Dock = side, Visible = false, Width = 4, Height = 4 };
                var panel = new GroupPanel
                {
                    Dock = side, Visible = false,
                    Orientation = side == DockStyle.Left || side == DockStyle.Right ? Orientation.Vertical : Orientation.Horizontal,
                };
                var strip = new ToolStrip
                {
                    Dock = side, Visible = false, GripStyle = ToolStripGripStyle.Hidden,
                    LayoutStyle = side == DockStyle.Left || side == DockStyle.Right ? ToolStripLayoutStyle.VerticalStackWithOverflow : ToolStripLayoutStyle.HorizontalStackWithOverflow,
                };
                split.SplitterMoved += (s, e) => OnSideResized(side);
                m_splitters[side] = split;
                m_sides[side] = panel;
                m_autoHideStrips[side] = strip;
                m_root.Controls.Add(split);
                m_root.Controls.Add(panel);
                m_root.Controls.Add(strip);
            }
            m_root.Controls.Add(m_flyout);
            DocumentMdiStyle = DocumentMdiStyle.TabbedDocuments;
            TabbedMdiRightClickSelectsTab = true;
        }

        DockManager IDockObject.DockManager { get { return this; } }
        public DockObjectType DockObjectType { get { return DockObjectType.DockManager; } }

        public ToolWindowCollection ToolWindows { get; }
        /// <summary>The document windows that are registered and not closed.</summary>
        public TabbedMdiWindowCollection DocumentWindows { get; }

        public DockRenderer DockRenderer { get; set; }
        public TabStripRenderer TabbedMdiContainerTabStripRenderer { get; set; }
        public TabStripRenderer ToolWindowContainerTabStripRenderer { get; set; }
        public TabbedMdiContainerButtonStyle TabbedMdiContainerButtonStyle { get; set; }
        public DocumentMdiStyle DocumentMdiStyle { get; set; }
        public bool TabbedMdiRightClickSelectsTab { get; set; }
        public bool AutoCreateToolWindowsForLayoutLoad { get; set; }
        public bool UnknownToolWindowStatePreservationEnabled { get; set; }

        public event TabbedMdiWindowEventHandler WindowFocused;
        public event TabbedMdiWindowEventHandler SelectedDocumentChanged;
        public event TabbedMdiWindowContextMenuEventHandler WindowContextMenu;

        public ImageList ImageList
        {
            get { return m_imageList; }
            set
            {
                m_imageList = value;
                foreach (var g in AllGroups()) g.ImageList = value;
            }
        }

        /// <summary>The control (usually the main form) that the layout fills.</summary>
        public Control HostContainerControl
        {
            get { return m_host; }
            set
            {
                m_host?.Controls.Remove(m_root);
                if (m_host != null) m_host.VisibleChanged -= Host_VisibleChanged;
                if (m_host is Form old) old.Activated -= Form_Activated;
                m_host = value;
                if (m_host != null)
                {
                    m_host.Controls.Add(m_root);
                    m_root.BringToFront();
                    m_host.VisibleChanged += Host_VisibleChanged;
                }
                if (m_host is Form form) form.Activated += Form_Activated;
            }
        }

        /// <summary>
        /// A window floated while the host was hidden (a layout loaded at the start) shows with it, once the
        /// host is mapped (Mono raises VisibleChanged before): a window manager then keeps it above its owner.
        /// </summary>
        private void Host_VisibleChanged(object sender, EventArgs e)
        {
            if (m_host.Visible) m_host.BeginInvoke(new MethodInvoker(() => { foreach (ToolWindow w in ToolWindows) if (w.FloatForm != null && !w.FloatForm.Visible && m_host.Visible) w.FloatForm.Show(); }));
        }

        /// <summary>
        /// The focus that comes back into a form (the host or a floating window's) finds the form's active
        /// control unchanged and raises no Enter: the window it comes into is reported focused here.
        /// </summary>
        private void Form_Activated(object sender, EventArgs e)
        {
            var w = FocusedTabbedMdiWindow;
            if (w != null && w != m_focusedWindow) OnWindowEntered(w);
        }

        // ---- queries ----

        internal int DocumentGroupCount { get { return m_documentArea.Controls.OfType<TabGroup>().Count(); } }
        internal Orientation DocumentOrientation { get { return m_documentArea.Orientation; } }

        private IEnumerable<TabGroup> DocumentGroups { get { return m_documentArea.Controls.OfType<TabGroup>(); } }

        private IEnumerable<TabGroup> AllGroups()
        {
            foreach (var g in DocumentGroups) yield return g;
            foreach (var s in m_sides.Values) foreach (var g in s.Controls.OfType<TabGroup>()) yield return g;
        }

        private TabGroup CurrentDocumentGroup
        {
            get
            {
                if (m_currentDocumentGroup != null && m_currentDocumentGroup.Parent == m_documentArea) return m_currentDocumentGroup;
                return m_currentDocumentGroup = DocumentGroups.FirstOrDefault();
            }
        }

        /// <summary>The windows shown in the document area, group by group.</summary>
        public TabbedMdiWindowCollection ActiveDocuments
        {
            get
            {
                var c = new TabbedMdiWindowCollection();
                foreach (var g in DocumentGroups) foreach (var w in g.Windows) c.Add(w);
                return c;
            }
        }

        /// <summary>The selected tab of the current document group.</summary>
        public TabbedMdiWindow SelectedDocument
        {
            get { return CurrentDocumentGroup?.SelectedWindow; }
            set { value?.Activate(true); }
        }

        /// <summary>The tool window that holds the keyboard focus, if any.</summary>
        public ToolWindow FocusedToolWindow
        {
            get { foreach (ToolWindow w in ToolWindows) if (w.Active && w.ContainsFocus) return w; return null; }
        }

        /// <summary>The window (tool or document) that holds the keyboard focus, if any.</summary>
        public TabbedMdiWindow FocusedTabbedMdiWindow
        {
            get
            {
                var tw = FocusedToolWindow;
                if (tw != null) return tw;
                foreach (TabbedMdiWindow w in DocumentWindows) if (w.Active && w.ContainsFocus) return w;
                return null;
            }
        }

        // ---- registration ----

        internal void Register(TabbedMdiWindow w)
        {
            if (w is ToolWindow tw)
            {
                ToolWindows.Add(tw);
                if (m_unknownStates.TryGetValue(tw.Key, out var state))
                {
                    m_unknownStates.Remove(tw.Key);
                    // Register runs in the window's base constructor: the saved state (floating shows
                    // and focuses the window) waits until the constructors are done, for the window's
                    // first activation or the end of the current message.
                    tw.PendingLayout = state;
                    if (m_host != null && m_host.IsHandleCreated) m_host.BeginInvoke(new MethodInvoker(() => ApplyPendingLayout(tw)));
                }
            }
            else DocumentWindows.Add(w);
        }

        internal void Unregister(TabbedMdiWindow w)
        {
            RemoveFromLayout(w);
            if (w is ToolWindow tw) ToolWindows.Remove(tw);
            else DocumentWindows.Remove(w);
            CheckSelectedDocument();
        }

        public bool UnknownToolWindowStatePreservationInfoExistsFor(string key) { return m_unknownStates.ContainsKey(key); }

        // ---- placing windows ----

        private GroupPanel SidePanel(DockStyle side) { return m_sides[side]; }

        private TabGroup NewGroup(bool document, DockStyle side)
        {
            var g = new TabGroup(this, document, side) { ImageList = m_imageList };
            return g;
        }

        private void RemoveFromLayout(TabbedMdiWindow w)
        {
            if (w.Group != null || w.IsAutoHidden) LayoutCurtain.Raise(m_host);
            if (w.Group != null)
            {
                var g = w.Group;
                w.LastGroup = g;
                if (!g.IsDocumentGroup) w.LastSide = g.Side;
                g.RemoveWindow(w);
                if (g.WindowCount == 0) RemoveGroup(g);
            }
            if (w.FloatForm != null)
            {
                var f = w.FloatForm;
                w.FloatForm = null;
                f.Controls.Remove(w);
                f.Hide();
                f.Dispose();
            }
            if (w.IsAutoHidden)
            {
                w.IsAutoHidden = false;
                foreach (var strip in m_autoHideStrips.Values)
                    foreach (ToolStripItem it in strip.Items.Cast<ToolStripItem>().ToArray())
                        if (it.Tag == w) { strip.Items.Remove(it); it.Dispose(); }
                if (m_flyoutWindow == w) HideFlyout();
                UpdateSides();
            }
        }

        private void RemoveGroup(TabGroup g)
        {
            var parent = g.Parent;
            parent?.Controls.Remove(g);
            g.Dispose();
            if (g == m_currentDocumentGroup) m_currentDocumentGroup = null;
            UpdateSides();
        }

        /// <summary>Shows the sides (and auto-hide strips) that hold windows at once, as a window placed there
        /// may take the focus, and hides the empty ones once the message being handled is done: each change lays
        /// the form out (and measures every open file again), so a reset's closes and docks do that once, not once each.</summary>
        private void UpdateSides()
        {
            if (m_host == null || !m_host.IsHandleCreated)
            {
                SetSidesVisible(true);
                return;
            }
            SetSidesVisible(false);
            if (!m_hidePosted)
            {
                m_hidePosted = true;
                m_host.BeginInvoke(new MethodInvoker(() => { m_hidePosted = false; SetSidesVisible(true); }));
            }
        }

        private bool m_hidePosted;

        private void SetSidesVisible(bool hideEmpty)
        {
            foreach (var side in Sides)
            {
                bool any = SidePanel(side).Controls.Count > 0, items = m_autoHideStrips[side].Items.Count > 0;
                if (any || hideEmpty) SidePanel(side).Visible = m_splitters[side].Visible = any;
                if (items || hideEmpty) m_autoHideStrips[side].Visible = items;
            }
        }

        private void SizeSide(DockStyle side, ToolWindow w)
        {
            var p = SidePanel(side);
            if (side == DockStyle.Left || side == DockStyle.Right) p.Width = Math.Max(50, w.DockedSize.Width);
            else p.Height = Math.Max(50, w.DockedSize.Height);
        }

        private void OnSideResized(DockStyle side)
        {
            var p = SidePanel(side);
            foreach (var g in p.Controls.OfType<TabGroup>())
                foreach (var w in g.Windows.OfType<ToolWindow>())
                    w.DockedSize = side == DockStyle.Left || side == DockStyle.Right ? new Size(p.Width, w.DockedSize.Height) : new Size(w.DockedSize.Width, p.Height);
        }

        /// <summary>Shows a tool window in a side: in the given group, or a new group placed next to another.</summary>
        private void DockInSide(ToolWindow w, DockStyle side, TabGroup joinGroup, TabGroup nextTo, bool before)
        {
            LayoutCurtain.Raise(m_host);
            RemoveFromLayout(w);
            var panel = SidePanel(side);
            bool wasEmpty = panel.Controls.Count == 0;
            var g = joinGroup;
            if (g == null || g.Parent != panel)
            {
                g = NewGroup(false, side);
                panel.Controls.Add(g);
                if (nextTo != null && nextTo.Parent == panel)
                {
                    int i = panel.Controls.GetChildIndex(nextTo);
                    panel.Controls.SetChildIndex(g, before ? i : i + 1);
                }
            }
            if (wasEmpty) SizeSide(side, w);
            g.AddWindow(w, -1);
            w.LastSide = side;
            w.SetStateQuiet(ToolWindowState.Tabbed);
            UpdateSides();
            g.SelectWindow(w);
            panel.PerformLayout();
        }

        private void ShowFloating(ToolWindow w)
        {
            RemoveFromLayout(w);
            var form = new FloatForm(this, w)
            {
                FormBorderStyle = FormBorderStyle.SizableToolWindow,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.Manual,
                Text = w.TabText,
                Size = w.FloatingSize,
            };
            var host = m_host?.FindForm();
            form.Location = w.FloatingLocation != Point.Empty ? w.FloatingLocation
                : host != null ? new Point(host.Left + 100, host.Top + 100) : new Point(100, 100);
            if (host != null) form.Owner = host;
            form.Activated += Form_Activated;
            form.Controls.Add(w);
            w.Dock = DockStyle.Fill;
            w.FloatForm = form;
            w.SetStateQuiet(ToolWindowState.Floating);
            form.Move += (s, e) => { if (w.FloatForm == form) w.FloatingLocation = form.Location; };
            form.Resize += (s, e) => { if (w.FloatForm == form) w.FloatingSize = form.Size; };
            form.FormClosing += (s, e) =>
            {
                if (w.FloatForm == form && e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    // After the close click Mono's title bar still uses the form: it is disposed later.
                    form.BeginInvoke(new MethodInvoker(() => w.Close(TabbedMdiWindowCloseReason.User)));
                }
            };
            if (m_host == null || m_host.Visible) form.Show();
        }

        /// <summary>
        /// A control over the whole host form while a message (and what it posts) moves windows in the layout:
        /// it paints nothing, so the screen keeps what it showed, and the finished layout is drawn once when it
        /// goes. Under Mono each window moved or sized took its pixels along and left them where it was (nothing
        /// clears what an X window uncovers), and tab controls repaint themselves at once (Refresh) at each size,
        /// page and text: a reset showed its half-built layouts, and the Window menu above them.
        /// </summary>
        internal sealed class LayoutCurtain : Control
        {
            private LayoutCurtain()
            {
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque, true);
                SetStyle(ControlStyles.Selectable | ControlStyles.OptimizedDoubleBuffer | ControlStyles.DoubleBuffer, false);
                TabStop = false;
                Visible = false;
            }

            protected override void OnPaintBackground(PaintEventArgs e) { }
            protected override void OnPaint(PaintEventArgs e) { }

            /// <summary>Lays the curtain over the host's form, if shown, until the calls that this message posts
            /// (the empty sides hidden, the bars laid out) are done: it goes in a call posted from a posted call.</summary>
            internal static void Raise(Control host)
            {
                var form = host?.FindForm();
                if (form == null || form.IsDisposed || !form.IsHandleCreated || !form.Visible) return;
                var curtain = form.Controls.OfType<LayoutCurtain>().FirstOrDefault();
                if (curtain == null) form.Controls.Add(curtain = new LayoutCurtain());
                if (curtain.Visible) return;
                curtain.Bounds = form.ClientRectangle;
                curtain.BringToFront();
                curtain.Visible = true;
                form.BeginInvoke(new MethodInvoker(() =>
                {
                    if (!curtain.IsDisposed) form.BeginInvoke(new MethodInvoker(() => { if (!curtain.IsDisposed) curtain.Visible = false; }));
                }));
            }
        }

        /// <summary>
        /// The form of a floating tool window: a double click on its title docks the window back,
        /// a right click there opens the window's context menu.
        /// </summary>
        private sealed class FloatForm : Form
        {
            private const int WM_NCLBUTTONDBLCLK = 0x00A3, WM_NCRBUTTONUP = 0x00A5;
            private readonly DockManager m_manager;
            private readonly ToolWindow m_window;

            public FloatForm(DockManager manager, ToolWindow window) { m_manager = manager; m_window = window; }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_NCLBUTTONDBLCLK) { BeginInvoke(new MethodInvoker(() => m_window.State = ToolWindowState.Tabbed)); return; }
                if (m.Msg == WM_NCRBUTTONUP) { Point at = Cursor.Position; BeginInvoke(new MethodInvoker(() => m_manager.OnTabContextMenu(m_window, at))); return; }
                base.WndProc(ref m);
            }
        }

        private void ShowAutoHidden(ToolWindow w, DockStyle side)
        {
            // Mono leaves the focus in a window taken out of the form, where no click in the form takes it back: the
            // document in front takes it first. So with the focus on its tab strip (Mono's TabControl focuses itself as it
            // selects another tab: Auto Hide All took it there from the window hidden before).
            if (w.ContainsFocus || w.Group != null && w.Group.Focused) SelectedDocument?.Activate(true);
            RemoveFromLayout(w);
            w.IsAutoHidden = true;
            w.LastSide = side;
            w.SetStateQuiet(ToolWindowState.AutoHide);
            var button = new ToolStripButton(w.TabText) { Tag = w };
            button.Click += (s, e) => { if (m_flyoutWindow == w) HideFlyout(); else ActivateWindow(w, true); };
            button.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right) OnTabContextMenu(w, Cursor.Position); };
            m_autoHideStrips[side].Items.Add(button);
            UpdateSides();
        }

        internal void UpdateAutoHideButton(TabbedMdiWindow w)
        {
            if (!w.IsAutoHidden) return;
            foreach (var strip in m_autoHideStrips.Values)
                foreach (ToolStripItem it in strip.Items) if (it.Tag == w) it.Text = w.TabText;
        }

        private void ShowFlyout(ToolWindow w)
        {
            HideFlyout();
            var area = m_documentArea.Bounds;
            bool vertical = w.LastSide == DockStyle.Left || w.LastSide == DockStyle.Right;
            int size = vertical ? Math.Min(w.AutoHideSize.Width, area.Width) : Math.Min(w.AutoHideSize.Height, area.Height);
            switch (w.LastSide)
            {
                case DockStyle.Left: m_flyout.Bounds = new Rectangle(area.Left, area.Top, size, area.Height); break;
                case DockStyle.Right: m_flyout.Bounds = new Rectangle(area.Right - size, area.Top, size, area.Height); break;
                case DockStyle.Top: m_flyout.Bounds = new Rectangle(area.Left, area.Top, area.Width, size); break;
                default: m_flyout.Bounds = new Rectangle(area.Left, area.Bottom - size, area.Width, size); break;
            }
            m_flyout.Controls.Add(w);
            w.Dock = DockStyle.Fill;
            m_flyoutWindow = w;
            m_flyout.Visible = true;
            m_flyout.BringToFront();
            w.Leave += Flyout_Leave;
        }

        // The window leaves the flyout once the focus has moved: taken out of the form during Leave, it
        // took the focus out with it, Mono gave none to the clicked document, and typed keys were lost.
        private void Flyout_Leave(object sender, EventArgs e) { m_flyout.BeginInvoke(new MethodInvoker(() => { if (m_flyoutWindow == sender) HideFlyout(); })); }

        private void HideFlyout()
        {
            var w = m_flyoutWindow;
            if (w == null) return;
            w.Leave -= Flyout_Leave;
            m_flyoutWindow = null;
            m_flyout.Controls.Remove(w);
            m_flyout.Visible = false;
        }

        private void ShowAsDocument(TabbedMdiWindow w, TabGroup group, int index)
        {
            if (w.Group == group && group != null) return;
            RemoveFromLayout(w);
            if (group == null || group.Parent != m_documentArea)
            {
                group = CurrentDocumentGroup;
                if (group == null)
                {
                    group = NewGroup(true, DockStyle.Fill);
                    m_documentArea.Controls.Add(group);
                }
            }
            group.AddWindow(w, index);
            if (w is ToolWindow tw) tw.SetStateQuiet(ToolWindowState.TabbedDocument);
            m_currentDocumentGroup = group;
        }

        /// <summary>Puts an open (or reopening) window where its state says.</summary>
        internal void Place(TabbedMdiWindow w, bool reopen)
        {
            if (!(w is ToolWindow tw)) { if (!w.Active) ShowAsDocument(w, w.LastGroup, -1); return; }
            switch (tw.PlacedState)
            {
                case ToolWindowState.Floating:
                    if (tw.FloatForm == null) ShowFloating(tw);
                    break;
                case ToolWindowState.AutoHide:
                    if (!tw.IsAutoHidden) ShowAutoHidden(tw, tw.Group != null && !tw.Group.IsDocumentGroup ? tw.Group.Side : tw.LastSide);
                    break;
                case ToolWindowState.TabbedDocument:
                    if (!tw.IsInDocumentArea) ShowAsDocument(tw, null, -1);
                    break;
                default:
                    if (tw.Group == null || tw.Group.IsDocumentGroup)
                    {
                        var last = tw.LastGroup;
                        if (last != null && !last.IsDocumentGroup && last.Parent == SidePanel(last.Side)) DockInSide(tw, last.Side, last, null, false);
                        else DockInSide(tw, tw.LastSide, SidePanel(tw.LastSide).Controls.OfType<TabGroup>().FirstOrDefault(), null, false);
                    }
                    break;
            }
        }

        internal void ActivateWindow(TabbedMdiWindow w, bool focus)
        {
            w.RaiseActivating();
            if (w is ToolWindow tw) ApplyPendingLayout(tw);
            if (!w.Active) Place(w, true);
            if (w.Group != null)
            {
                w.Group.SelectWindow(w);
                if (w.Group.IsDocumentGroup) m_currentDocumentGroup = w.Group;
            }
            if (w.FloatForm != null && !w.FloatForm.Visible && (m_host == null || m_host.Visible)) w.FloatForm.Show();
            if (w.IsAutoHidden && focus) ShowFlyout((ToolWindow)w);
            if (focus)
            {
                if (!w.SelectNextControl(null, true, true, true, true)) w.Focus();
                // Focus given from another form raises no Enter, nor (under Mono) the form's activation.
                if (w != m_focusedWindow && w.ContainsFocus) OnWindowEntered(w);
            }
            w.RaiseActivated();
            CheckSelectedDocument();
        }

        internal bool CloseWindow(TabbedMdiWindow w, TabbedMdiWindowCloseReason reason)
        {
            if (!w.Active && !(w is DocumentWindow && DocumentWindows.Contains(w))) return true;
            var args = new TabbedMdiWindowClosingEventArgs(w, reason);
            w.RaiseClosing(args);
            if (args.Cancel) return false;
            bool focused = w == m_focusedWindow;
            RemoveFromLayout(w);
            w.RaiseClosed();
            if (w is DocumentWindow)
            {
                DocumentWindows.Remove(w);
                CheckSelectedDocument();
                // The document then in front takes the keyboard from the focused one closed (Mono left it on the tab strip),
                // once the closing is done (activated, a document of Close All being closed was known to the program again).
                if (focused) m_host?.BeginInvoke(new MethodInvoker(() => SelectedDocument?.Activate(true)));
                if (!w.IsDisposed)
                {
                    if (m_host != null && m_host.IsHandleCreated) m_host.BeginInvoke(new MethodInvoker(w.Dispose));
                    else w.Dispose();
                }
            }
            else
            {
                CheckSelectedDocument();
                // Mono leaves the keyboard in a tool window taken out with it, where no key reaches the program: the host
                // takes it back, as its activation after a floating window's X button does (Escape activates no form), and
                // the document in front takes it from the host's tab strip.
                if (w.ContainsFocus)
                {
                    m_host?.Focus();
                    if (FocusedTabbedMdiWindow == null) SelectedDocument?.Activate(true);
                    Form_Activated(m_host, EventArgs.Empty);
                }
            }
            return true;
        }

        /// <summary>Docks a tool window against the host or another window and opens it.</summary>
        internal void DockTo(ToolWindow w, IDockObject target, DockOperationType op)
        {
            if (op == DockOperationType.None) return;
            var targetWindow = target as TabbedMdiWindow;
            if (targetWindow == w) targetWindow = null;
            // against an open window the floating kinds join its tab group; against the host,
            // FloatLeft docks at the left and the others float
            bool floatOp = op == DockOperationType.Floating || op == DockOperationType.FloatLeft || op == DockOperationType.FloatInLayout;
            if (floatOp && !(targetWindow != null && targetWindow.Active) && op != DockOperationType.FloatLeft)
            {
                ShowFloating(w);
                return;
            }
            bool tab = floatOp && op != DockOperationType.FloatLeft || op == DockOperationType.Tabbed || op == DockOperationType.DockAsTab || op == DockOperationType.Around
                || op == DockOperationType.Dock || op == DockOperationType.InitialDockReference;
            if (op == DockOperationType.FloatLeft) tab = targetWindow != null && targetWindow.Active;
            DockStyle side;
            bool before;
            switch (op)
            {
                case DockOperationType.LeftOuter: case DockOperationType.LeftInner: case DockOperationType.Left:
                case DockOperationType.SplitLeft: case DockOperationType.DockedFillLeft: case DockOperationType.FloatLeft:
                    side = DockStyle.Left; before = true; break;
                case DockOperationType.TopOuter: case DockOperationType.TopInner: case DockOperationType.Top:
                    side = DockStyle.Top; before = true; break;
                case DockOperationType.BottomOuter: case DockOperationType.BottomInner: case DockOperationType.Bottom: case DockOperationType.DockToBottom:
                    side = DockStyle.Bottom; before = false; break;
                default:
                    side = DockStyle.Right; before = false; break;
            }
            if (targetWindow != null && targetWindow.Active)
            {
                if (targetWindow.IsInDocumentArea)
                {
                    ShowAsDocument(w, targetWindow.Group, -1);
                    return;
                }
                var tg = targetWindow.Group;
                if (tg == null) { DockInSide(w, targetWindow.LastSide, null, null, false); return; }
                if (tab) DockInSide(w, tg.Side, tg, null, false);
                else DockInSide(w, tg.Side, null, tg, before);
                return;
            }
            if (targetWindow != null) side = targetWindow.LastSide;
            if (tab)
            {
                DockInSide(w, side, SidePanel(side).Controls.OfType<TabGroup>().FirstOrDefault(), null, false);
                return;
            }
            DockInSide(w, side, null, SidePanel(side).Controls.OfType<TabGroup>().FirstOrDefault(), before);
        }

        public void CloseAllActiveToolWindows(bool includeDocuments) { CloseAllActiveToolWindows(includeDocuments, TabbedMdiWindowCloseReason.ApplicationAction); }

        public void CloseAllActiveToolWindows(bool includeDocuments, TabbedMdiWindowCloseReason reason)
        {
            foreach (ToolWindow w in ToolWindows)
                if (w.Active && (includeDocuments || !w.IsInDocumentArea)) w.Close(reason);
        }

        /// <summary>Auto-hides every tool window docked at a side.</summary>
        public void AutoHideAllToolWindowsDockedInHost()
        {
            foreach (ToolWindow w in ToolWindows)
                if (w.Group != null && !w.Group.IsDocumentGroup) w.State = ToolWindowState.AutoHide;
        }

        // ---- document groups ----

        internal TabGroup NeighbourGroup(TabGroup g, int step)
        {
            var list = DocumentGroups.ToList();
            int i = list.IndexOf(g) + step;
            return i >= 0 && i < list.Count ? list[i] : null;
        }

        internal void MoveToNeighbourGroup(TabbedMdiWindow w, int step)
        {
            var target = w.Group != null && w.Group.IsDocumentGroup ? NeighbourGroup(w.Group, step) : null;
            if (target == null) return;
            ShowAsDocument(w, target, -1);
            ActivateWindow(w, true);
        }

        internal void MoveToNewGroup(TabbedMdiWindow w, Orientation orientation)
        {
            if (w.Group == null || !w.Group.IsDocumentGroup) return;
            var from = w.Group;
            m_documentArea.Orientation = orientation;
            var g = NewGroup(true, DockStyle.Fill);
            m_documentArea.Controls.Add(g);
            m_documentArea.Controls.SetChildIndex(g, m_documentArea.Controls.GetChildIndex(from) + 1);
            from.RemoveWindow(w);
            if (from.WindowCount == 0) RemoveGroup(from);
            g.AddWindow(w, -1);
            m_currentDocumentGroup = g;
            m_documentArea.PerformLayout();
            ActivateWindow(w, true);
        }

        // ---- events from the groups and windows ----

        internal void OnGroupSelectionChanged(TabGroup g)
        {
            if (g.IsDocumentGroup) m_currentDocumentGroup = g;
            CheckSelectedDocument();
        }

        internal void OnWindowEntered(TabbedMdiWindow w)
        {
            m_focusedWindow = w;
            if (w.Group != null && w.Group.IsDocumentGroup) m_currentDocumentGroup = w.Group;
            WindowFocused?.Invoke(this, new TabbedMdiWindowEventArgs(w));
            CheckSelectedDocument();
        }

        internal void OnTabContextMenu(TabbedMdiWindow w, Point screen)
        {
            var args = new TabbedMdiWindowContextMenuEventArgs(w, screen);
            WindowContextMenu?.Invoke(this, args);
        }

        private void CheckSelectedDocument()
        {
            var sel = SelectedDocument;
            if (sel == m_lastSelectedDocument) return;
            m_lastSelectedDocument = sel;
            SelectedDocumentChanged?.Invoke(this, new TabbedMdiWindowEventArgs(sel));
        }

        // ---- layout data ----

        /// <summary>The tool window layout as XML (GetToolWindowLayoutData(false) gives the same).</summary>
        public XmlDocument ToolWindowLayoutData
        {
            get { return GetToolWindowLayoutData(false); }
            set { SetToolWindowLayoutData(value); }
        }

        public XmlDocument GetToolWindowLayoutData(bool includeUnknown)
        {
            var doc = new XmlDocument();
            var root = (XmlElement)doc.AppendChild(doc.CreateElement("ToolWindowLayout"));
            foreach (var side in Sides)
            {
                var panel = SidePanel(side);
                if (panel.Controls.Count == 0) continue;
                var se = Append(root, "Side");
                se.SetAttribute("Dock", side.ToString());
                se.SetAttribute("Size", (side == DockStyle.Left || side == DockStyle.Right ? panel.Width : panel.Height).ToString());
                foreach (var g in panel.Controls.OfType<TabGroup>())
                {
                    var ge = Append(se, "Group");
                    foreach (var w in g.Windows.OfType<ToolWindow>())
                    {
                        var we = WindowElement(ge, w);
                        if (g.SelectedWindow == w) we.SetAttribute("Selected", "true");
                    }
                }
            }
            var floating = Append(root, "Floating");
            var autoHide = Append(root, "AutoHide");
            var documents = Append(root, "Documents");
            var hidden = Append(root, "Hidden");
            foreach (ToolWindow w in ToolWindows)
            {
                if (w.FloatForm != null)
                {
                    var we = WindowElement(floating, w);
                    we.SetAttribute("Side", w.LastSide.ToString());
                    we.SetAttribute("X", w.FloatingLocation.X.ToString());
                    we.SetAttribute("Y", w.FloatingLocation.Y.ToString());
                }
                else if (w.IsAutoHidden) WindowElement(autoHide, w).SetAttribute("Side", w.LastSide.ToString());
                else if (w.IsInDocumentArea) WindowElement(documents, w);
                else if (!w.Active) WindowElement(hidden, w).SetAttribute("Side", w.LastSide.ToString());
            }
            if (includeUnknown)
                foreach (var e in m_unknownStates.Values) root.AppendChild(doc.ImportNode(e, true));
            return doc;
        }

        private static XmlElement Append(XmlElement parent, string name)
        {
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
        }

        private static XmlElement WindowElement(XmlElement parent, ToolWindow w)
        {
            var e = Append(parent, "ToolWindow");
            e.SetAttribute("Key", w.Key);
            e.SetAttribute("Width", w.DockedSize.Width.ToString());
            e.SetAttribute("Height", w.DockedSize.Height.ToString());
            e.SetAttribute("FloatWidth", w.FloatingSize.Width.ToString());
            e.SetAttribute("FloatHeight", w.FloatingSize.Height.ToString());
            return e;
        }

        private static int IntAttr(XmlElement e, string name, int fallback)
        {
            return int.TryParse(e.GetAttribute(name), out var v) ? v : fallback;
        }

        private void ReadSizes(ToolWindow w, XmlElement e)
        {
            w.DockedSize = new Size(IntAttr(e, "Width", w.DockedSize.Width), IntAttr(e, "Height", w.DockedSize.Height));
            w.FloatingSize = new Size(IntAttr(e, "FloatWidth", w.FloatingSize.Width), IntAttr(e, "FloatHeight", w.FloatingSize.Height));
        }

        private static DockStyle SideAttr(XmlElement e, string name)
        {
            return Enum.TryParse(e.GetAttribute(name), out DockStyle s) && s != DockStyle.None && s != DockStyle.Fill ? s : DockStyle.Right;
        }

        private void SetToolWindowLayoutData(XmlDocument doc)
        {
            var root = doc?.DocumentElement;
            if (root == null) return;
            foreach (XmlElement se in root.ChildNodes.OfType<XmlElement>().Where(x => x.Name == "Side"))
            {
                var side = SideAttr(se, "Dock");
                TabGroup previous = null;
                foreach (XmlElement ge in se.ChildNodes.OfType<XmlElement>())
                {
                    TabGroup group = null;
                    ToolWindow selected = null;
                    foreach (XmlElement we in ge.ChildNodes.OfType<XmlElement>())
                    {
                        var w = ToolWindows[we.GetAttribute("Key")];
                        if (w == null) { Preserve(we, side); continue; }
                        ReadSizes(w, we);
                        if (group == null)
                        {
                            DockInSide(w, side, null, previous, false);
                            group = w.Group;
                        }
                        else DockInSide(w, side, group, null, false);
                        if (we.GetAttribute("Selected") == "true") selected = w;
                    }
                    if (selected != null) group.SelectWindow(selected);
                    if (group != null) previous = group;
                }
                int size = IntAttr(se, "Size", 0);
                if (size > 0)
                {
                    if (side == DockStyle.Left || side == DockStyle.Right) SidePanel(side).Width = size;
                    else SidePanel(side).Height = size;
                }
            }
            foreach (XmlElement list in root.ChildNodes.OfType<XmlElement>().Where(x => x.Name != "Side"))
                foreach (XmlElement we in list.ChildNodes.OfType<XmlElement>())
                {
                    var w = ToolWindows[we.GetAttribute("Key")];
                    if (w == null) { Preserve(we, SideAttr(we, "Side")); continue; }
                    ApplyToolWindowElement(w, we);
                }
        }

        private void Preserve(XmlElement e, DockStyle side)
        {
            if (!UnknownToolWindowStatePreservationEnabled) return;
            var copy = (XmlElement)e.CloneNode(true);
            if (!copy.HasAttribute("Side")) copy.SetAttribute("Side", side.ToString());
            copy.SetAttribute("List", ((XmlElement)e.ParentNode).Name == "Group" ? "Side" : ((XmlElement)e.ParentNode).Name);
            m_unknownStates[e.GetAttribute("Key")] = copy;
        }

        private void ApplyPendingLayout(ToolWindow w)
        {
            var e = w.PendingLayout;
            w.PendingLayout = null;
            if (e != null && !w.IsDisposed) ApplyToolWindowElement(w, e);
        }

        /// <summary>Shows a tool window as a saved layout element says.</summary>
        private void ApplyToolWindowElement(ToolWindow w, XmlElement we)
        {
            ReadSizes(w, we);
            var list = we.HasAttribute("List") ? we.GetAttribute("List") : ((XmlElement)we.ParentNode).Name;
            var side = SideAttr(we, "Side");
            switch (list)
            {
                case "Floating":
                    w.FloatingLocation = new Point(IntAttr(we, "X", 100), IntAttr(we, "Y", 100));
                    ShowFloating(w);
                    w.LastSide = side;
                    break;
                case "AutoHide": ShowAutoHidden(w, side); break;
                case "Documents": ShowAsDocument(w, null, -1); break;
                case "Hidden":
                    w.LastSide = side;
                    if (w.Active) CloseWindow(w, TabbedMdiWindowCloseReason.ApplicationAction);
                    break;
                default:
                    DockInSide(w, side, SidePanel(side).Controls.OfType<TabGroup>().FirstOrDefault(), null, false);
                    break;
            }
        }

        /// <summary>The document groups and which windows they hold, as XML; setting it regroups the open windows.</summary>
        public XmlDocument CyDocumentLayoutData
        {
            get
            {
                var doc = new XmlDocument();
                var root = (XmlElement)doc.AppendChild(doc.CreateElement("DocumentLayout"));
                root.SetAttribute("Orientation", m_documentArea.Orientation.ToString());
                foreach (var g in DocumentGroups)
                {
                    var ge = Append(root, "Group");
                    if (g == CurrentDocumentGroup) ge.SetAttribute("Current", "true");
                    foreach (var w in g.Windows)
                    {
                        var we = Append(ge, "Window");
                        we.SetAttribute("Key", w.Key);
                        if (g.SelectedWindow == w) we.SetAttribute("Selected", "true");
                    }
                }
                return doc;
            }
            set
            {
                var root = value?.DocumentElement;
                if (root == null) return;
                if (Enum.TryParse(root.GetAttribute("Orientation"), out Orientation o)) m_documentArea.Orientation = o;
                var open = ActiveDocuments.Cast<TabbedMdiWindow>().ToDictionary(w => w.Key);
                // Open windows the layout does not name (a workspace moved: its documents' keys are their old paths) join its first group.
                var named = new HashSet<string>(root.GetElementsByTagName("Window").Cast<XmlElement>().Select(e => e.GetAttribute("Key")));
                var was = SelectedDocument;
                TabGroup current = null;
                var groups = new List<TabGroup>();
                foreach (XmlElement ge in root.ChildNodes.OfType<XmlElement>())
                {
                    TabGroup g = null;
                    TabbedMdiWindow selected = null;
                    foreach (XmlElement we in ge.ChildNodes.OfType<XmlElement>())
                    {
                        if (!open.TryGetValue(we.GetAttribute("Key"), out var w)) continue;
                        if (g == null) { g = NewGroup(true, DockStyle.Fill); m_documentArea.Controls.Add(g); groups.Add(g); }
                        RemoveFromLayout(w);
                        g.AddWindow(w, -1);
                        if (we.GetAttribute("Selected") == "true") selected = w;
                    }
                    if (g == null) continue;
                    if (groups.Count == 1)
                        foreach (var w in open.Values.Where(x => !named.Contains(x.Key))) { RemoveFromLayout(w); g.AddWindow(w, -1); if (selected == null && w == was) selected = w; }
                    if (selected != null) g.SelectWindow(selected);
                    if (ge.GetAttribute("Current") == "true") current = g;
                }
                if (current != null) m_currentDocumentGroup = current;
                m_documentArea.PerformLayout();
                CheckSelectedDocument();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                HostContainerControl = null;
                m_root.Dispose();
                // Windows not placed in the layout (auto hidden, closed) go with the manager too.
                foreach (ToolWindow w in ToolWindows) if (!w.IsDisposed) w.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
