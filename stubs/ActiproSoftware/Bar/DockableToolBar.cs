// A stand-in for the Actipro library's UIStudio.Bar bars (DockableToolBar, MenuBar, ToolBar,
// PopupMenu and their collections), written from this program's callers. A dockable tool bar is
// a ToolStrip (the menu bar a MenuStrip) placed by its BarManager at a side of the host form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ActiproSoftware.UIStudio.Bar
{
    public enum DockableToolBarPosition { Top, Bottom, Left, Right, Float }

    /// <summary>Whether a bar is made by a bar layout (a bar the user made; dropped when a layout
    /// without it loads) or by the program's code (kept; the layout only holds its state).</summary>
    public enum DockableToolBarCreationStyle { StoreInBarLayout, DoNotStoreInBarLayout }

    /// <summary>Names of the manager modes (a string list).</summary>
    public class BarModeCollection : List<string> { }

    public class DockableToolBar : IDisposable
    {
        private bool m_active = true;
        private int m_dockedRow, m_dockedColumn;
        private DockableToolBarPosition m_position = DockableToolBarPosition.Top;
        private string m_text;
        private Form m_floatForm;

        public DockableToolBar(string key)
        {
            Key = key;
            CommandLinks = new BarCommandLinkCollection();
            DefaultCommandLinks = new BarCommandLinkCollection();
            CommandLinks.Changed += (s, e) => { RebuildItems(); Relayout(); };
            Modes = new BarModeCollection();
            CreationStyle = DockableToolBarCreationStyle.DoNotStoreInBarLayout;
            Strip = CreateStrip();
            Strip.Tag = this;
        }

        public string Key { get; }
        public string Text { get { return m_text; } set { m_text = value; Strip.Text = value; if (m_floatForm != null) m_floatForm.Text = value; } }
        public BarManager BarManager { get; internal set; }
        public BarCommandLinkCollection CommandLinks { get; }
        /// <summary>The links that Reset puts back.</summary>
        public BarCommandLinkCollection DefaultCommandLinks { get; }
        public BarModeCollection Modes { get; }
        public bool AutoShowForMode { get; set; }
        public bool RequiresFullRow { get; set; }
        public DockableToolBarCreationStyle CreationStyle { get; set; }
        /// <summary>The strip that shows the links.</summary>
        public ToolStrip Strip { get; }

        /// <summary>Whether the bar is shown.</summary>
        public bool Active { get { return m_active; } set { if (m_active != value) { m_active = value; Relayout(); } } }
        public bool Visible { get { return Active; } set { Active = value; } }
        public int DockedRow { get { return m_dockedRow; } set { m_dockedRow = value; Relayout(); } }
        public int DockedColumn { get { return m_dockedColumn; } set { m_dockedColumn = value; Relayout(); } }
        public DockableToolBarPosition Position { get { return m_position; } set { m_position = value; Relayout(); } }

        protected virtual ToolStrip CreateStrip() { return new BarStrip { GripStyle = ToolStripGripStyle.Visible }; }

        /// <summary>Opens an item by its letter only with Alt, as a Windows tool bar does (Mono's
        /// ToolStrip takes a plain letter typed in any control of the form).</summary>
        private sealed class BarStrip : ToolStrip
        {
            protected override bool ProcessMnemonic(char charCode) { return ModifierKeys == Keys.Alt && base.ProcessMnemonic(charCode); }
        }

        /// <summary>Puts the default links back.</summary>
        public virtual void Reset()
        {
            CommandLinks.Clear();
            CommandLinks.AddRange(DefaultCommandLinks.CloneToArray());
        }

        public virtual void ResetPosition() { Position = DockableToolBarPosition.Top; }
        public virtual void ResetDockedColumn() { DockedColumn = 0; }
        public virtual void ResetDockedRow() { DockedRow = 0; }

        public void DockTo(DockableToolBarPosition position, int row, int column, bool requiresFullRow)
        {
            m_position = position;
            m_dockedRow = row;
            m_dockedColumn = column;
            RequiresFullRow = requiresFullRow;
            Relayout();
        }

        /// <summary>Floats the bar in a small tool window of its own.</summary>
        public void Undock() { Position = DockableToolBarPosition.Float; }

        internal void RebuildItems()
        {
            BarCommandLink.Fill(Strip.Items, CommandLinks, Strip is MenuStrip, BarManager);
        }

        internal void Relayout() { BarManager?.LayoutLater(true); }

        /// <summary>Shows the strip floating (called by the manager for Position Float).</summary>
        internal void ShowFloating(Control host)
        {
            if (m_floatForm == null || m_floatForm.IsDisposed)
            {
                m_floatForm = new Form
                {
                    FormBorderStyle = FormBorderStyle.SizableToolWindow,
                    ShowInTaskbar = false,
                    Text = Text,
                    StartPosition = FormStartPosition.Manual,
                    ClientSize = new Size(Math.Max(100, Strip.PreferredSize.Width), Strip.PreferredSize.Height),
                };
                m_floatForm.FormClosing += (s, e) => { if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; Active = false; } };
                var form = host?.FindForm();
                if (form != null) { m_floatForm.Owner = form; m_floatForm.Location = form.PointToScreen(new Point(50, 80)); }
            }
            Strip.Dock = DockStyle.Fill;
            if (Strip.Parent != m_floatForm) m_floatForm.Controls.Add(Strip);
            if (!m_floatForm.Visible && host != null && host.Visible) m_floatForm.Show();
        }

        internal void HideFloating()
        {
            if (m_floatForm != null && m_floatForm.Visible) m_floatForm.Hide();
        }

        public void Dispose()
        {
            m_floatForm?.Dispose();
            Strip.Dispose();
        }

        public override string ToString() { return Key; }
    }

    /// <summary>The main menu of the form.</summary>
    public class MenuBar : DockableToolBar
    {
        public MenuBar(string key) : base(key) { RequiresFullRow = true; }
        protected override ToolStrip CreateStrip() { return new MenuBarStrip(); }

        /// <summary>Opens a menu by its letter only with Alt or while the bar is active with an item
        /// selected, as a Windows menu bar does (Mono's MenuStrip takes a plain letter typed in any
        /// control of the form, and stays active, with no item selected, after a menu opened by a
        /// click is closed by a click elsewhere).</summary>
        private sealed class MenuBarStrip : MenuStrip
        {
            private bool m_active;
            protected override void OnMenuActivate(EventArgs e) { m_active = true; base.OnMenuActivate(e); }
            protected override void OnMenuDeactivate(EventArgs e) { m_active = false; base.OnMenuDeactivate(e); }
            protected override bool ProcessMnemonic(char charCode)
            {
                // Left so active, Mono's strip still counts its menus as dropped down and would open the
                // letter's menu twice, the second time giving the menu the focus, which it keeps when
                // closed (an Alt+letter sent to it then kills the program): the item is selected first.
                if (ModifierKeys == Keys.Alt && m_active && !Items.Cast<ToolStripItem>().Any(i => i.Selected))
                    Items.Cast<ToolStripItem>().FirstOrDefault(i => i.Enabled && i.Visible && IsMnemonic(charCode, i.Text))?.Select();
                return (ModifierKeys == Keys.Alt || m_active && Items.Cast<ToolStripItem>().Any(i => i.Selected)) && base.ProcessMnemonic(charCode);
            }
        }
    }

    /// <summary>A tool bar control placed by the caller (not docked by the manager).</summary>
    public class ToolBar : ToolStrip
    {
        private BarManager m_barManager;

        public ToolBar()
        {
            GripStyle = ToolStripGripStyle.Hidden;
            CommandLinks = new BarCommandLinkCollection();
            CommandLinks.Changed += (s, e) => BarCommandLink.Fill(Items, CommandLinks, false, m_barManager);
        }

        public BarManager BarManager
        {
            get { return m_barManager; }
            set
            {
                m_barManager = value;
                foreach (BarCommandLink l in CommandLinks) l.OwnerManager = value;
                if (value?.ImageList != null) ImageList = value.ImageList;
            }
        }

        public BarCommandLinkCollection CommandLinks { get; }

        /// <summary>Opens an item by its letter only with Alt, as a Windows tool bar does.</summary>
        protected override bool ProcessMnemonic(char charCode) { return ModifierKeys == Keys.Alt && base.ProcessMnemonic(charCode); }

        /// <summary>Whether the buttons run across or down the bar.</summary>
        public new Orientation Orientation
        {
            get { return base.Orientation; }
            set { LayoutStyle = value == Orientation.Vertical ? ToolStripLayoutStyle.VerticalStackWithOverflow : ToolStripLayoutStyle.HorizontalStackWithOverflow; }
        }
    }

    /// <summary>A context menu made of links.</summary>
    public class PopupMenu : IDisposable
    {
        private ContextMenuStrip m_strip;

        public PopupMenu() : this(null) { }

        public PopupMenu(string key)
        {
            Key = key;
            CommandLinks = new BarCommandLinkCollection();
        }

        public string Key { get; }
        public BarManager BarManager { get; internal set; }
        public BarCommandLinkCollection CommandLinks { get; }
        public bool IsDisposed { get; private set; }
        public bool IsOpen { get { return m_strip != null && m_strip.Visible; } }

        public event EventHandler Opened;
        public event EventHandler Closed;

        private ContextMenuStrip Build()
        {
            if (m_strip == null)
            {
                m_strip = new ContextMenuStrip();
                m_strip.Opened += (s, e) => OnOpened(EventArgs.Empty);
                m_strip.Closed += (s, e) => OnClosed(EventArgs.Empty);
            }
            foreach (BarCommandLink l in CommandLinks) if (l.OwnerManager == null) l.OwnerManager = BarManager;
            BarCommandLink.Fill(m_strip.Items, CommandLinks, true, BarManager);
            return m_strip;
        }

        /// <summary>Shows the menu at a screen point.</summary>
        public void Show(Point screenPoint) { Build().Show(screenPoint); }

        /// <summary>Shows the menu at a point of a control (client coordinates).</summary>
        public void Show(Control ownerControl, Point point) { Show(ownerControl, point, true); }

        public void Show(Control ownerControl, Point point, bool isClientLocation)
        {
            var strip = Build();
            if (ownerControl == null) { strip.Show(point); return; }
            if (isClientLocation) strip.Show(ownerControl, point);
            else strip.Show(ownerControl, ownerControl.PointToClient(point));
        }

        public void Close() { m_strip?.Close(); }

        protected virtual void OnOpened(EventArgs e) { Opened?.Invoke(this, e); }
        protected virtual void OnClosed(EventArgs e) { Closed?.Invoke(this, e); }

        public void Dispose()
        {
            if (IsDisposed) return;
            Dispose(true);
            IsDisposed = true;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            m_strip?.Dispose();
            BarManager?.PopupMenus.Remove(this);
        }
    }

    public class BarManagerDockableToolBarCollection : CollectionBase
    {
        private readonly BarManager m_owner;
        internal BarManagerDockableToolBarCollection(BarManager owner) { m_owner = owner; }

        public DockableToolBar this[int index] { get { return (DockableToolBar)List[index]; } }
        public DockableToolBar this[string key] { get { foreach (DockableToolBar t in List) if (t.Key == key) return t; return null; } }
        public int Add(DockableToolBar toolBar) { return List.Add(toolBar); }
        public void Remove(DockableToolBar toolBar) { List.Remove(toolBar); }
        public bool Contains(DockableToolBar toolBar) { return List.Contains(toolBar); }
        public bool Contains(string key) { return this[key] != null; }
        public int IndexOf(DockableToolBar toolBar) { return List.IndexOf(toolBar); }

        protected override void OnInsertComplete(int index, object value) { m_owner.OnToolBarAdded((DockableToolBar)value); }
        protected override void OnRemoveComplete(int index, object value) { m_owner.OnToolBarRemoved((DockableToolBar)value); }
        protected override void OnClear()
        {
            foreach (DockableToolBar t in List) m_owner.OnToolBarRemoved(t);
        }
    }

    public class PopupMenuCollection : CollectionBase
    {
        private readonly BarManager m_owner;
        internal PopupMenuCollection(BarManager owner) { m_owner = owner; }
        public PopupMenu this[int index] { get { return (PopupMenu)List[index]; } }
        public PopupMenu this[string key] { get { foreach (PopupMenu p in List) if (p.Key == key) return p; return null; } }
        public int Add(PopupMenu menu) { menu.BarManager = m_owner; return List.Add(menu); }
        public void Remove(PopupMenu menu) { if (List.Contains(menu)) List.Remove(menu); }
        public bool Contains(PopupMenu menu) { return List.Contains(menu); }
    }
}
