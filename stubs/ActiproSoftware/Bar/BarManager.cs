// A stand-in for the Actipro library's UIStudio.Bar.BarManager (and its renderers and layout
// serializer), written from this program's callers. It docks its bars in ToolStripPanels at the
// sides of the host form, raises CommandClick/CommandPopup for the links' items, runs keyboard
// shortcuts (with chord keys), merges menu bars, and saves the bar layout as XML.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace ActiproSoftware.UIStudio.Bar
{
    public enum BarCustomizeMode { None, CustomizeDialog }

    public class BarManager : Component, IMessageFilter
    {
        private Control m_host;
        private ImageList m_imageList;
        private BarRenderer m_renderer;
        private BarCustomizeMode m_customizeMode;
        private Keys m_pendingChord = Keys.None;
        private readonly Dictionary<DockableToolBarPosition, ToolStripPanel> m_panels = new Dictionary<DockableToolBarPosition, ToolStripPanel>();
        private Dictionary<string, BarState> m_baseline = new Dictionary<string, BarState>();
        private bool m_inLayout, m_layoutPosted, m_barsChanged;

        public BarManager()
        {
            Commands = new BarCommandCollection(this);
            DockableToolBars = new BarManagerDockableToolBarCollection(this);
            PopupMenus = new PopupMenuCollection(this);
            Modes = new BarModeCollection();
            ProtectedKeys = new List<Keys>();
        }

        public BarCommandCollection Commands { get; }
        public BarManagerDockableToolBarCollection DockableToolBars { get; }
        public PopupMenuCollection PopupMenus { get; }
        public BarModeCollection Modes { get; }
        /// <summary>The mode whose keyboard shortcuts apply (null: only shortcuts without a mode).</summary>
        public string SelectedMode { get; set; }
        /// <summary>Keys that the manager never takes as shortcuts.</summary>
        public List<Keys> ProtectedKeys { get; }
        /// <summary>When set, checking a command of a check group unchecks the others of the group.</summary>
        public bool AutoUpdateCheckGroups { get; set; }

        public MenuBar MenuBar
        {
            get { foreach (DockableToolBar t in DockableToolBars) if (t is MenuBar m) return m; return null; }
        }

        public ImageList ImageList
        {
            get { return m_imageList; }
            set
            {
                m_imageList = value;
                foreach (DockableToolBar t in DockableToolBars) t.Strip.ImageList = value;
                foreach (BarCommand c in Commands) c.OnChanged();
            }
        }

        public BarRenderer Renderer
        {
            get { return m_renderer; }
            set { m_renderer = value; foreach (DockableToolBar t in DockableToolBars) ApplyRenderer(t.Strip); }
        }

        public BarCustomizeMode CustomizeMode
        {
            get { return m_customizeMode; }
            set { if (m_customizeMode != value) { m_customizeMode = value; CustomizeModeChanged?.Invoke(this, EventArgs.Empty); } }
        }

        public event EventHandler CustomizeModeChanged;
        public event BarCommandLinkEventHandler CommandClick;
        public event BarCommandLinkEventHandler CommandPopup;

        /// <summary>The form (or control) whose sides hold the bars and whose keys are watched.</summary>
        public Control HostContainerControl
        {
            get { return m_host; }
            set
            {
                if (m_host != null)
                {
                    m_host.KeyDown -= Host_KeyDown;
                    Application.RemoveMessageFilter(this);
                    foreach (var p in m_panels.Values) m_host.Controls.Remove(p);
                }
                m_host = value;
                if (m_host == null) return;
                if (m_host is Form f) f.KeyPreview = true;
                m_host.KeyDown += Host_KeyDown;
                Application.AddMessageFilter(this);
                m_host.VisibleChanged += (s, e) => LayoutBars();
                foreach (var pos in new[] { DockableToolBarPosition.Left, DockableToolBarPosition.Right, DockableToolBarPosition.Bottom, DockableToolBarPosition.Top })
                {
                    if (!m_panels.ContainsKey(pos))
                    {
                        var panel = new ToolStripPanel { AutoSize = false };
                        panel.Dock = pos == DockableToolBarPosition.Left ? DockStyle.Left : pos == DockableToolBarPosition.Right ? DockStyle.Right
                            : pos == DockableToolBarPosition.Bottom ? DockStyle.Bottom : DockStyle.Top;
                        if (pos == DockableToolBarPosition.Left || pos == DockableToolBarPosition.Right) panel.Orientation = Orientation.Vertical;
                        m_panels[pos] = panel;
                    }
                    m_host.Controls.Add(m_panels[pos]);
                }
                LayoutBars();
            }
        }

        // ---- bars ----

        internal void OnToolBarAdded(DockableToolBar bar)
        {
            bar.BarManager = this;
            bar.Strip.ImageList = m_imageList;
            ApplyRenderer(bar.Strip);
            foreach (BarCommandLink l in bar.CommandLinks) l.OwnerManager = this;
            bar.RebuildItems();
            bar.Strip.SizeChanged += (s, e) => LayoutLater(false);
            bar.Strip.LocationChanged += (s, e) => LayoutLater(false);
            if (bar is MenuBar && m_host is Form f) f.MainMenuStrip = (MenuStrip)bar.Strip;
            LayoutBars();
        }

        internal void OnToolBarRemoved(DockableToolBar bar)
        {
            bar.Strip.Parent?.Controls.Remove(bar.Strip);
            bar.HideFloating();
            bar.BarManager = null;
        }

        private void ApplyRenderer(ToolStrip strip)
        {
            strip.RenderMode = ToolStripRenderMode.Professional;
        }

        /// <summary>Places every active bar in the panel of its side, ordered by row and column.</summary>
        internal void LayoutBars()
        {
            if (m_host == null) return;
            var bars = DockableToolBars.Cast<DockableToolBar>().ToList();
            m_inLayout = true;
            m_barsChanged = false;
            foreach (var p in m_panels.Values) p.SuspendLayout();
            try
            {
                foreach (var bar in bars)
                    if (bar.Strip.Parent is ToolStripPanel) bar.Strip.Parent.Controls.Remove(bar.Strip);
                foreach (var bar in bars.Where(b => !b.Active || b.Position != DockableToolBarPosition.Float)) bar.HideFloating();
                foreach (var bar in bars.Where(b => b.Active).OrderBy(b => b is MenuBar ? -1 : b.DockedRow).ThenBy(b => b.DockedColumn))
                {
                    if (bar.Position == DockableToolBarPosition.Float) { bar.ShowFloating(m_host); continue; }
                    var panel = m_panels[bar.Position];
                    int row = bar is MenuBar ? 0 : Math.Max(0, bar.DockedRow);
                    bar.Strip.Dock = DockStyle.None;
                    panel.Join(bar.Strip, Math.Min(row, panel.Rows.Length));
                }
            }
            finally
            {
                foreach (var p in m_panels.Values) p.ResumeLayout(true);
                SizePanels();
            }
        }

        /// <summary>Places the bars again (bars false: only sizes the panels) once the message being
        /// handled is done, so that the many changes of a reset lay the form out once, not once each.</summary>
        internal void LayoutLater(bool bars)
        {
            if (m_inLayout || m_host == null) return;
            m_barsChanged |= bars;
            if (!m_host.IsHandleCreated) { LayoutNow(); return; }
            if (m_layoutPosted) return;
            m_layoutPosted = true;
            m_host.BeginInvoke(new MethodInvoker(() => { m_layoutPosted = false; LayoutNow(); }));
        }

        private void LayoutNow() { if (m_barsChanged) LayoutBars(); else SizePanels(); }

        /// <summary>Sizes each side panel to the strips it holds (the panels do not always grow by themselves).</summary>
        private void SizePanels()
        {
            m_inLayout = true;
            foreach (var p in m_panels.Values)
            {
                // An X window is at least a pixel wide: Mono gives that size back to an empty panel set
                // to 0, which laid the form out again each time.
                int extent = 1;
                foreach (Control c in p.Controls)
                    extent = Math.Max(extent, p.Orientation == Orientation.Horizontal ? c.Bottom : c.Right);
                if (p.Orientation == Orientation.Horizontal) p.Height = extent; else p.Width = extent;
            }
            m_inLayout = false;
        }

        // ---- commands ----

        internal void ClickLink(BarCommandLink link)
        {
            var cmd = link.CommandCore;
            UpdateCheckState(cmd);
            OnCommandClick(new BarCommandLinkEventArgs(link, cmd));
        }

        internal void PopupLink(BarCommandLink link)
        {
            OnCommandPopup(new BarCommandLinkEventArgs(link, link.CommandCore));
        }

        private void UpdateCheckState(BarCommand cmd)
        {
            if (cmd == null || !cmd.Checkable || !AutoUpdateCheckGroups) return;
            if (string.IsNullOrEmpty(cmd.CheckGroupName)) { cmd.Checked = !cmd.Checked; return; }
            foreach (BarCommand other in Commands)
                if (other != cmd && other.CheckGroupName == cmd.CheckGroupName) other.Checked = false;
            cmd.Checked = true;
        }

        /// <summary>Raises the command as if it was clicked (nothing happens for a disabled command).</summary>
        public void RaiseCommand(BarCommand command)
        {
            if (command == null || !command.Enabled) return;
            UpdateCheckState(command);
            OnCommandClick(new BarCommandLinkEventArgs(null, command));
        }

        protected virtual void OnCommandClick(BarCommandLinkEventArgs e) { CommandClick?.Invoke(this, e); }
        protected virtual void OnCommandPopup(BarCommandLinkEventArgs e) { CommandPopup?.Invoke(this, e); }

        private void Host_KeyDown(object sender, KeyEventArgs e)
        {
            if (ProcessShortcut(e.KeyData)) { e.Handled = true; e.SuppressKeyPress = true; }
        }

        /// <summary>While a chord waits, takes the next key before the control with the focus, which
        /// may take it itself (the editor's Ctrl+X) so that the host never raises its KeyDown. A key
        /// for a floating tool window (a form of its own, owned by the host's) makes that form watch
        /// its keys as the host does, so that shortcuts work there too.</summary>
        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            const int WM_KEYDOWN = 0x100, WM_SYSKEYDOWN = 0x104;
            if (m.Msg != WM_KEYDOWN && m.Msg != WM_SYSKEYDOWN) return false;
            Form form = Control.FromChildHandle(m.HWnd)?.FindForm();
            if (form != null && form.Owner == m_host?.FindForm() && !form.Modal && form.Controls.OfType<Dock.ToolWindow>().Any())
            {
                form.KeyPreview = true;
                form.KeyDown -= Host_KeyDown;
                form.KeyDown += Host_KeyDown;
            }
            return m_pendingChord != Keys.None && ProcessShortcut((Keys)(int)m.WParam | Control.ModifierKeys);
        }

        private bool ModeMatches(BarKeyboardShortcut sc) { return sc.Mode == null || sc.Mode == SelectedMode; }

        /// <summary>Runs the command whose shortcut is this key (a chord key waits for the next key).</summary>
        private bool ProcessShortcut(Keys key)
        {
            if ((key & Keys.KeyCode) == Keys.ControlKey || (key & Keys.KeyCode) == Keys.ShiftKey || (key & Keys.KeyCode) == Keys.Menu) return false;
            if (ProtectedKeys.Contains(key)) return false;
            var shortcuts = Commands.Cast<BarCommand>().SelectMany(c => c.KeyboardShortcuts.Cast<BarKeyboardShortcut>()).Where(ModeMatches).ToList();
            if (m_pendingChord != Keys.None)
            {
                var chord = m_pendingChord;
                m_pendingChord = Keys.None;
                var hit = shortcuts.FirstOrDefault(s => s.ChordKey == chord && s.Key == key && s.Enabled && s.Command.Enabled);
                if (hit != null) { RaiseCommand(hit.Command); return true; }
                return shortcuts.Any(s => s.ChordKey == chord);
            }
            var direct = shortcuts.FirstOrDefault(s => s.ChordKey == Keys.None && s.Key == key && s.Enabled && s.Command.Enabled);
            if (direct != null) { RaiseCommand(direct.Command); return true; }
            if (shortcuts.Any(s => s.ChordKey == key && s.Enabled)) { m_pendingChord = key; return true; }
            return false;
        }

        // ---- merging ----

        /// <summary>Merges the links of a bar into another (popups of the same command are merged
        /// item by item; MergeKey and MergeAction place the others).</summary>
        public static void Merge(DockableToolBar source, DockableToolBar target, bool createClones)
        {
            MergeLinks(source.CommandLinks, target.CommandLinks);
            target.RebuildItems();
        }

        private static void MergeLinks(BarCommandLinkCollection source, BarCommandLinkCollection target)
        {
            // A link placed against another link of the same source waits until that one is in.
            var pending = source.Cast<BarCommandLink>().ToList();
            while (pending.Count > 0)
            {
                var ready = pending.Where(l => FindKey(target, l.MergeKey) >= 0
                    || !pending.Any(o => o != l && o.CommandCore?.FullName == l.MergeKey)).ToList();
                if (ready.Count == 0) ready = pending.ToList();
                foreach (var l in ready) pending.Remove(l);
                MergeReady(ready, target);
            }
        }

        private static void MergeReady(IEnumerable<BarCommandLink> source, BarCommandLinkCollection target)
        {
            foreach (BarCommandLink src in source)
            {
                var same = target.Cast<BarCommandLink>().FirstOrDefault(t => t.CommandCore != null && t.CommandCore == src.CommandCore);
                if (src is BarPopupButtonLink sp && same is BarPopupButtonLink tp
                    && src.MergeAction != BarMergeAction.Replace && src.MergeAction != BarMergeAction.Remove)
                {
                    MergeLinks(sp.CommandLinks, tp.CommandLinks);
                    continue;
                }
                int at = FindKey(target, src.MergeKey);
                var copy = src.Clone();
                switch (src.MergeAction)
                {
                    case BarMergeAction.Before:
                    case BarMergeAction.InsertBefore:
                    case BarMergeAction.MergeBefore:
                    case BarMergeAction.CombineWithChildren:
                        if (at >= 0) target.Insert(at, copy); else target.Add(copy);
                        break;
                    case BarMergeAction.After:
                    case BarMergeAction.InsertAfter:
                        if (at >= 0) target.Insert(at + 1, copy); else target.Add(copy);
                        break;
                    case BarMergeAction.Replace:
                        if (at >= 0) { copy.Replaced = target[at]; target.RemoveAt(at); target.Insert(at, copy); }
                        else target.Add(copy);
                        break;
                    case BarMergeAction.Remove:
                        if (at >= 0) target.RemoveAt(at);
                        break;
                    default:
                        target.Add(copy);
                        break;
                }
            }
        }

        private static int FindKey(BarCommandLinkCollection links, string key)
        {
            if (string.IsNullOrEmpty(key)) return -1;
            // The link the key names comes before a link merged in against the same key.
            for (int i = 0; i < links.Count; i++)
                if (links[i].CommandCore?.FullName == key) return i;
            for (int i = 0; i < links.Count; i++)
                if (links[i].MergeKey == key) return i;
            return -1;
        }

        /// <summary>Takes out of the target every link that a Merge of this source put there.</summary>
        public static void RevertMerge(DockableToolBar source, DockableToolBar target)
        {
            var origins = new HashSet<BarCommandLink>();
            CollectOrigins(source.CommandLinks, origins);
            RevertLinks(target.CommandLinks, origins);
            target.RebuildItems();
        }

        private static void CollectOrigins(BarCommandLinkCollection links, HashSet<BarCommandLink> set)
        {
            foreach (BarCommandLink l in links)
            {
                set.Add(l.Origin ?? l);
                if (l is BarPopupButtonLink p) CollectOrigins(p.CommandLinks, set);
            }
        }

        private static void RevertLinks(BarCommandLinkCollection links, HashSet<BarCommandLink> origins)
        {
            for (int i = links.Count - 1; i >= 0; i--)
            {
                var l = links[i];
                if (l.Origin != null && origins.Contains(l.Origin))
                {
                    links.RemoveAt(i);
                    if (l.Replaced != null) links.Insert(i, l.Replaced);
                }
                else if (l is BarPopupButtonLink p) RevertLinks(p.CommandLinks, origins);
            }
        }

        // ---- layout data ----

        private sealed class BarState
        {
            public bool Active; public DockableToolBarPosition Position; public int Row, Column;
            public bool Same(BarState o) { return o != null && Active == o.Active && Position == o.Position && Row == o.Row && Column == o.Column; }
        }

        private static BarState StateOf(DockableToolBar t)
        {
            return new BarState { Active = t.Active, Position = t.Position, Row = t.DockedRow, Column = t.DockedColumn };
        }

        /// <summary>Takes the current bar layout as the one DifferentialBarLayoutData compares with.</summary>
        public void SetAsBaselineLayout()
        {
            m_baseline = new Dictionary<string, BarState>();
            foreach (DockableToolBar t in DockableToolBars) m_baseline[t.Key] = StateOf(t);
        }

        /// <summary>The bars that differ from the baseline layout, as XML; setting it applies them.</summary>
        public XmlDocument DifferentialBarLayoutData
        {
            get
            {
                var doc = new XmlDocument();
                var root = doc.AppendChild(doc.CreateElement("BarLayout"));
                foreach (DockableToolBar t in DockableToolBars)
                {
                    var s = StateOf(t);
                    m_baseline.TryGetValue(t.Key, out var b);
                    if (s.Same(b)) continue;
                    var e = doc.CreateElement("ToolBar");
                    e.SetAttribute("Key", t.Key);
                    e.SetAttribute("Active", s.Active ? "true" : "false");
                    e.SetAttribute("Position", s.Position.ToString());
                    e.SetAttribute("Row", s.Row.ToString());
                    e.SetAttribute("Column", s.Column.ToString());
                    root.AppendChild(e);
                }
                return doc;
            }
            set
            {
                if (value?.DocumentElement == null) return;
                var serializer = new BarLayoutXmlSerializer(value);
                foreach (XmlElement e in value.DocumentElement.GetElementsByTagName("ToolBar"))
                {
                    var t = DockableToolBars[e.GetAttribute("Key")];
                    if (t == null) continue;
                    t.DockTo((DockableToolBarPosition)Enum.Parse(typeof(DockableToolBarPosition), e.GetAttribute("Position")),
                        int.Parse(e.GetAttribute("Row")), int.Parse(e.GetAttribute("Column")), t.RequiresFullRow);
                    t.Active = e.GetAttribute("Active") == "true";
                    serializer.Element = e;
                    foreach (BarCommandLink l in t.CommandLinks) l.ReadAttributes(serializer);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_host != null) { m_host.KeyDown -= Host_KeyDown; Application.RemoveMessageFilter(this); }
                foreach (DockableToolBar t in DockableToolBars) t.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>Reads a saved bar layout (the element of the bar being read).</summary>
    public class BarLayoutXmlSerializer
    {
        internal BarLayoutXmlSerializer(XmlDocument document) { Document = document; }
        public XmlDocument Document { get; }
        public XmlElement Element { get; internal set; }
    }

    /// <summary>Paints bars; here the bars use the professional ToolStrip look.</summary>
    public class BarRenderer : IDisposable
    {
        public ActiproSoftware.Drawing.WindowsColorSchemeType BaseColorSchemeType { get; set; }
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    public class Office2003BarRenderer : BarRenderer { }

    public class VisualStudio2005BarRenderer : BarRenderer { }
}
