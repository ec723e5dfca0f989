// A stand-in for the Actipro library's UIStudio.Dock windows (TabbedMdiWindow, ToolWindow,
// DocumentWindow and their collections), written from this program's callers. A window is a
// container control that its DockManager places as a tab in a side group, the document area, a
// floating form or an auto-hide flyout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.ComponentModel;
using ActiproSoftware.Drawing;

namespace ActiproSoftware.UIStudio.Dock
{
    public abstract class TabbedMdiWindow : ContainerControl, IDockObject
    {
        private string m_tabText, m_tabToolTipText;
        private int m_imageIndex = -1;
        private Image m_contextImage;
        internal TabGroup Group;
        internal Form FloatForm;
        internal bool IsAutoHidden;
        internal DockStyle LastSide = DockStyle.Right;
        internal TabGroup LastGroup;

        protected TabbedMdiWindow() { Dock = DockStyle.Fill; }

        protected TabbedMdiWindow(DockManager dockManager, string key, string text, int imageIndex, Control childControl)
        {
            Dock = DockStyle.Fill;
            Key = key;
            base.Text = text;
            m_imageIndex = imageIndex;
            if (childControl != null)
            {
                childControl.Dock = DockStyle.Fill;
                Controls.Add(childControl);
            }
            DockManager = dockManager;
            dockManager?.Register(this);
        }

        public DockManager DockManager { get; internal set; }
        public abstract DockObjectType DockObjectType { get; }
        public string Key { get; set; }
        /// <summary>The file the window shows (for documents).</summary>
        public string FileName { get; set; }
        public string ToolTipText { get { return TabToolTipText; } set { TabToolTipText = value; } }

        public override string Text { get { return base.Text; } set { base.Text = value; UpdateTab(); } }
        /// <summary>Text of the tab (defaults to Text).</summary>
        public string TabText { get { return m_tabText ?? Text; } set { m_tabText = value; UpdateTab(); } }
        public string TabToolTipText { get { return m_tabToolTipText; } set { m_tabToolTipText = value; UpdateTab(); } }
        public int ImageIndex { get { return m_imageIndex; } set { m_imageIndex = value; UpdateTab(); } }
        /// <summary>An image for the tab (used instead of ImageIndex when set).</summary>
        public Image Image { get { return m_image; } set { m_image = value; UpdateTab(); } }
        private Image m_image;
        /// <summary>The caption of the window's title bar (defaults to Text).</summary>
        public string TitleBarText { get { return m_titleBarText ?? Text; } set { m_titleBarText = value; UpdateTab(); } }
        private string m_titleBarText;
        /// <summary>An extra image shown on the tab (a warning, for instance).</summary>
        public Image ContextImage { get { return m_contextImage; } set { m_contextImage = value; UpdateTab(); } }

        /// <summary>Whether the window is open somewhere in the layout.</summary>
        public bool Active { get { return Group != null || FloatForm != null || IsAutoHidden; } }
        /// <summary>Whether the window's tab is the selected one of its group.</summary>
        public bool IsSelected { get { return Group != null && Group.SelectedWindow == this; } }
        /// <summary>Whether the window is shown in the document area.</summary>
        public bool IsInDocumentArea { get { return Group != null && Group.IsDocumentGroup; } }

        public virtual void Activate() { Activate(true); }

        public virtual void Activate(bool focus)
        {
            DockManager?.ActivateWindow(this, focus);
        }

        public void Close() { Close(TabbedMdiWindowCloseReason.ApplicationAction); }

        public bool Close(TabbedMdiWindowCloseReason reason)
        {
            return DockManager == null || DockManager.CloseWindow(this, reason);
        }

        public event TabbedMdiWindowEventHandler Activating;
        public event TabbedMdiWindowEventHandler Activated;
        public event TabbedMdiWindowClosingEventHandler Closing;
        public event TabbedMdiWindowEventHandler Closed;

        protected virtual void OnActivating(TabbedMdiWindowEventArgs e) { Activating?.Invoke(this, e); }
        protected virtual void OnActivated(TabbedMdiWindowEventArgs e) { Activated?.Invoke(this, e); }
        protected virtual void OnClosing(TabbedMdiWindowClosingEventArgs e) { Closing?.Invoke(this, e); }
        protected virtual void OnClosed(TabbedMdiWindowEventArgs e) { Closed?.Invoke(this, e); }

        internal void RaiseActivating() { OnActivating(new TabbedMdiWindowEventArgs(this)); }
        internal void RaiseActivated() { OnActivated(new TabbedMdiWindowEventArgs(this)); }
        internal void RaiseClosing(TabbedMdiWindowClosingEventArgs e) { OnClosing(e); }
        internal void RaiseClosed() { OnClosed(new TabbedMdiWindowEventArgs(this)); }

        /// <summary>Whether an entry of the window's context menu applies now.</summary>
        public bool IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType item)
        {
            var m = DockManager;
            bool isTool = this is ToolWindow;
            var tw = this as ToolWindow;
            switch (item)
            {
                case TabbedMdiWindowContextMenuItemType.Floating: return isTool && tw.CanFloat != DefaultableBoolean.False;
                case TabbedMdiWindowContextMenuItemType.Dockable: return isTool;
                case TabbedMdiWindowContextMenuItemType.TabbedDocument: return isTool && tw.CanBecomeDocument != DefaultableBoolean.False;
                case TabbedMdiWindowContextMenuItemType.AutoHide: return isTool && Active && FloatForm == null && !IsInDocumentArea;
                case TabbedMdiWindowContextMenuItemType.Hide:
                case TabbedMdiWindowContextMenuItemType.Close: return Active;
                case TabbedMdiWindowContextMenuItemType.NewHorizontalTabGroup:
                case TabbedMdiWindowContextMenuItemType.NewVerticalTabGroup:
                    return m != null && IsInDocumentArea && Group.WindowCount > 1
                        && (m.DocumentGroupCount == 1 || m.DocumentOrientation == (item == TabbedMdiWindowContextMenuItemType.NewVerticalTabGroup ? Orientation.Horizontal : Orientation.Vertical));
                case TabbedMdiWindowContextMenuItemType.MoveToNextTabGroup: return m != null && IsInDocumentArea && m.NeighbourGroup(Group, 1) != null;
                case TabbedMdiWindowContextMenuItemType.MoveToPrevTabGroup: return m != null && IsInDocumentArea && m.NeighbourGroup(Group, -1) != null;
            }
            return false;
        }

        public void MoveToNextTabbedMdiContainer() { DockManager?.MoveToNeighbourGroup(this, 1); }
        public void MoveToPreviousTabbedMdiContainer() { DockManager?.MoveToNeighbourGroup(this, -1); }
        /// <summary>Moves the window into a new document group below the others.</summary>
        public void MoveToNewHorizontalTabbedMdiContainer() { DockManager?.MoveToNewGroup(this, Orientation.Vertical); }
        /// <summary>Moves the window into a new document group to the right of the others.</summary>
        public void MoveToNewVerticalTabbedMdiContainer() { DockManager?.MoveToNewGroup(this, Orientation.Horizontal); }

        internal void UpdateTab()
        {
            Group?.UpdatePage(this);
            if (FloatForm != null) FloatForm.Text = TitleBarText;
            DockManager?.UpdateAutoHideButton(this);
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            DockManager?.OnWindowEntered(this);
        }

        /// <summary>
        /// Mono's form, activated by a click into a box of this window, selects the window again: that
        /// empties the active control of the user control inside, which then selects its first box. The
        /// focus goes back to the box that had it (the clicked one).
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_SETFOCUS = 0x0007;
            var lost = m.Msg == WM_SETFOCUS ? FromHandle(m.WParam) : null;
            if (lost != null && lost != this && Contains(lost) && lost.Focus()) return;
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) DockManager?.Unregister(this);
            base.Dispose(disposing);
        }

        public override string ToString() { return Key; }
    }

    public class ToolWindow : TabbedMdiWindow
    {
        private ToolWindowState m_state = ToolWindowState.Tabbed;
        private static readonly Size DefaultDockedSize = new Size(250, 200);
        private static readonly Size DefaultFloatingSize = new Size(300, 250);

        protected ToolWindow() { Init(); }

        public ToolWindow(DockManager dockManager, string key, string text, int imageIndex, Control childControl)
            : base(dockManager, key, text, imageIndex, childControl)
        {
            Init();
        }

        private void Init()
        {
            DockedSize = DefaultDockedSize;
            FloatingSize = DefaultFloatingSize;
            AutoHideSize = DefaultDockedSize;
        }

        public override DockObjectType DockObjectType { get { return DockObjectType.ToolWindow; } }

        public Size DockedSize { get; set; }
        public Size FloatingSize { get; set; }
        public Point FloatingLocation { get; set; }
        public Size AutoHideSize { get; set; }
        /// <summary>Whether the window may float, close, be dragged, become a document (Default: yes).</summary>
        public DefaultableBoolean CanFloat { get; set; }
        public DefaultableBoolean CanClose { get; set; }
        public DefaultableBoolean CanDrag { get; set; }
        public DefaultableBoolean CanBecomeDocument { get; set; }
        /// <summary>A border drawn inside the window's edge.</summary>
        public SimpleBorder Border { get { return m_border; } set { m_border = value; Padding = new Padding(value?.GetBorderWidth() ?? 0); Invalidate(); } }
        private SimpleBorder m_border;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            m_border?.Draw(e.Graphics, ClientRectangle);
        }

        public void ResetDockedSize() { DockedSize = DefaultDockedSize; }
        public void ResetFloatingSize() { FloatingSize = DefaultFloatingSize; }
        public void ResetFloatingLocation() { FloatingLocation = Point.Empty; }
        public void ResetAutoHideSize() { AutoHideSize = DefaultDockedSize; }

        /// <summary>How the window is shown; setting it moves an open window (Hide closes it, Default docks it).</summary>
        public ToolWindowState State
        {
            // A closed window is not in the layout: it reports Hide, and keeps where it reopens.
            get { return Active ? m_state : ToolWindowState.Hide; }
            set
            {
                switch (value)
                {
                    // the default state is docked: a reset brings an auto-hidden window back
                    case ToolWindowState.Default: m_state = ToolWindowState.Tabbed; break;
                    case ToolWindowState.Hide: Close(TabbedMdiWindowCloseReason.ApplicationAction); return;
                    case ToolWindowState.Float: m_state = ToolWindowState.Floating; break;
                    default: m_state = value; break;
                }
                if (Active) DockManager?.Place(this, false);
                OnStateChanged(new TabbedMdiWindowEventArgs(this));
            }
        }

        internal ToolWindowState PlacedState { get { return m_state; } }
        /// <summary>The saved layout element that the window is shown as once it is built.</summary>
        internal System.Xml.XmlElement PendingLayout;

        internal void SetStateQuiet(ToolWindowState state)
        {
            if (m_state == state) return;
            m_state = state;
            OnStateChanged(new TabbedMdiWindowEventArgs(this));
        }

        public event TabbedMdiWindowEventHandler StateChanged;
        protected virtual void OnStateChanged(TabbedMdiWindowEventArgs e) { StateChanged?.Invoke(this, e); }

        /// <summary>Docks the window against a target (the manager, or a tool window) and opens it.</summary>
        public void DockTo(IDockObject target, DockOperationType operation)
        {
            DockManager?.DockTo(this, target, operation);
        }
    }

    public class DocumentWindow : TabbedMdiWindow
    {
        protected DocumentWindow() { }

        public DocumentWindow(DockManager dockManager, string key, string text, int imageIndex, Control childControl)
            : base(dockManager, key, text, imageIndex, childControl) { }

        public override DockObjectType DockObjectType { get { return DockObjectType.Document; } }
    }

    public class ToolWindowCollection : IEnumerable
    {
        private readonly List<ToolWindow> m_list = new List<ToolWindow>();
        public int Count { get { return m_list.Count; } }
        public ToolWindow this[int index] { get { return m_list[index]; } }
        public ToolWindow this[string key] { get { return m_list.Find(w => w.Key == key); } }
        public bool Contains(string key) { return this[key] != null; }
        public bool Contains(ToolWindow window) { return m_list.Contains(window); }
        public IEnumerator GetEnumerator() { return m_list.ToArray().GetEnumerator(); }
        internal void Add(ToolWindow w) { m_list.Add(w); }
        internal void Remove(ToolWindow w) { m_list.Remove(w); }
    }

    public class TabbedMdiWindowCollection : IEnumerable
    {
        private readonly List<TabbedMdiWindow> m_list = new List<TabbedMdiWindow>();
        public int Count { get { return m_list.Count; } }
        public TabbedMdiWindow this[int index] { get { return m_list[index]; } }
        public TabbedMdiWindow this[string key] { get { return m_list.Find(w => w.Key == key); } }
        public bool Contains(string key) { return this[key] != null; }
        public bool Contains(TabbedMdiWindow window) { return m_list.Contains(window); }
        public IEnumerator GetEnumerator() { return m_list.ToArray().GetEnumerator(); }
        internal void Add(TabbedMdiWindow w) { if (!m_list.Contains(w)) m_list.Add(w); }
        internal void Remove(TabbedMdiWindow w) { m_list.Remove(w); }
    }
}
