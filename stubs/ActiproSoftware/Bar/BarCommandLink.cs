// A stand-in for the Actipro library's UIStudio.Bar command links (BarCommandLink and its kinds, the
// link collection, click event args), written from this program's callers. A link places a command
// on a menu or tool bar; here it makes the ToolStrip items that show it and keeps them in step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.ComponentModel;

namespace ActiproSoftware.UIStudio.Bar
{
    public enum BarMergeAction { Append, InsertBefore, InsertAfter, Before, After, Replace, Remove, MergeCommandLinks, MergeBefore, CombineWithChildren, Child }

    public enum BarCommandLinkDisplayStyle { Default, Text, Image, ImageAndText, ImageOnly, TextOnlyInMenus, CheckBoxTextOnly }

    public class BarCommandLink : IDisposable
    {
        private string m_text;
        private Image m_image;
        private int m_imageIndex = -1;
        private bool m_visible = true;
        private bool m_beginAGroup;
        private string m_toolTipText;
        private BarCommandLinkDisplayStyle m_displayStyle;
        private List<ToolStripItem> m_items = new List<ToolStripItem>();

        public BarCommandLink(BarCommand command)
        {
            CommandCore = command;
            MergeAction = BarMergeAction.Append;
            command?.Links.Add(this);
        }

        public BarCommand CommandCore { get; private set; }
        public string MergeKey { get; set; }
        public BarMergeAction MergeAction { get; set; }
        public object Tag { get; set; }
        public Image DefaultImage { get; set; }
        /// <summary>The manager the link's clicks go to (its command's, else the bar's).</summary>
        public BarManager BarManager { get { return CommandCore?.BarManager ?? OwnerManager; } }
        internal BarManager OwnerManager { get; set; }
        public bool IsDisposed { get; private set; }
        /// <summary>The link this one was cloned from (merges find their links by it).</summary>
        internal BarCommandLink Origin { get; private set; }
        /// <summary>The link a merge replaced with this one.</summary>
        internal BarCommandLink Replaced { get; set; }

        /// <summary>The link's own text; null shows the command's text.</summary>
        public string Text { get { return m_text ?? CommandCore?.Text; } set { m_text = value; UpdateItems(); } }
        public Image Image { get { return m_image; } set { m_image = value; UpdateItems(); } }
        public int ImageIndex { get { return m_imageIndex; } set { m_imageIndex = value; UpdateItems(); } }
        public bool BeginAGroup { get { return m_beginAGroup; } set { m_beginAGroup = value; } }
        public bool Visible { get { return m_visible && (CommandCore == null || CommandCore.Visible); } set { m_visible = value; UpdateItems(); } }
        /// <summary>The link's own enabled state; Default follows the command.</summary>
        public DefaultableBoolean Enabled { get { return m_enabled; } set { m_enabled = value; UpdateItems(); } }
        private DefaultableBoolean m_enabled;
        internal bool IsEnabled { get { return m_enabled == DefaultableBoolean.Default ? CommandCore == null || CommandCore.Enabled : m_enabled == DefaultableBoolean.True; } }

        /// <summary>Mouse events of the link's item (sender is the link).</summary>
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler DoubleClick;

        /// <summary>Bounds of the link's item on its bar.</summary>
        public Rectangle Bounds { get { foreach (var i in m_items) if (i.Owner != null) return i.Bounds; return Rectangle.Empty; } }
        public bool Checked { get { return CommandCore != null && CommandCore.Checked; } set { if (CommandCore != null) CommandCore.Checked = value; } }
        public string ToolTipText { get { return m_toolTipText; } set { m_toolTipText = value; UpdateItems(); } }
        public BarCommandLinkDisplayStyle DisplayStyle { get { return m_displayStyle; } set { m_displayStyle = value; UpdateItems(); } }

        public virtual string GetText() { return Text; }

        public virtual Image GetImage()
        {
            if (m_image != null) return m_image;
            var list = BarManager?.ImageList;
            if (m_imageIndex >= 0 && list != null && m_imageIndex < list.Images.Count) return list.Images[m_imageIndex];
            return CommandCore?.GetImage();
        }

        public virtual string GetToolTipText()
        {
            string tip = m_toolTipText ?? CommandCore?.ToolTipText ?? StripMnemonic(GetText());
            var sc = FirstShortcut();
            return sc != null ? tip + " (" + sc + ")" : tip;
        }

        /// <summary>A copy of this link (same command and settings, its own items).</summary>
        public virtual BarCommandLink Clone()
        {
            var copy = (BarCommandLink)MemberwiseClone();
            copy.m_items = new List<ToolStripItem>();
            copy.OwnerManager = null;
            copy.Origin = Origin ?? this;
            CommandCore?.Links.Add(copy);
            copy.OnCloned(this);
            return copy;
        }

        internal virtual void OnCloned(BarCommandLink source) { }

        /// <summary>Redraws the items of this link.</summary>
        public void Invalidate() { UpdateItems(); }

        /// <summary>Hook for links that keep their own state in a saved bar layout.</summary>
        protected virtual void ReadAttributesFromXml(BarLayoutXmlSerializer serializer) { }

        internal void ReadAttributes(BarLayoutXmlSerializer serializer) { ReadAttributesFromXml(serializer); }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                IsDisposed = true;
                CommandCore?.Links.Remove(this);
                foreach (var item in m_items.ToArray()) item.Dispose();
                m_items.Clear();
            }
        }

        internal BarKeyboardShortcut FirstShortcut()
        {
            if (CommandCore == null) return null;
            foreach (BarKeyboardShortcut sc in CommandCore.KeyboardShortcuts)
                if (sc.Mode == null || BarManager == null || sc.Mode == BarManager.SelectedMode) return sc;
            return null;
        }

        internal static string StripMnemonic(string s)
        {
            return s == null ? null : s.Replace("&&", "\u0001").Replace("&", "").Replace("\u0001", "&");
        }

        // ---- the ToolStrip items that show this link ----

        internal ToolStripItem CreateItem(bool inMenu)
        {
            ToolStripItem item = CreateItemCore(inMenu);
            item.Tag = this;
            m_items.Add(item);
            item.MouseDown += (s, e) => MouseDown?.Invoke(this, e);
            item.MouseUp += (s, e) => MouseUp?.Invoke(this, e);
            item.MouseMove += (s, e) => MouseMove?.Invoke(this, e);
            item.DoubleClickEnabled = DoubleClick != null;
            item.DoubleClick += (s, e) => DoubleClick?.Invoke(this, e as MouseEventArgs ?? new MouseEventArgs(Control.MouseButtons, 2, 0, 0, 0));
            item.Disposed += (s, e) => m_items.Remove((ToolStripItem)s);
            UpdateItem(item);
            return item;
        }

        internal IEnumerable<ToolStripItem> Items { get { return m_items; } }

        protected internal virtual ToolStripItem CreateItemCore(bool inMenu)
        {
            ToolStripItem item = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
            item.Click += (s, e) => OnClick();
            return item;
        }

        internal void OnClick()
        {
            var cmd = CommandCore;
            if (cmd == null || !IsEnabled) return;
            var mgr = BarManager;
            if (mgr != null) mgr.ClickLink(this);
        }

        internal void UpdateItems()
        {
            foreach (var item in m_items.ToArray()) UpdateItem(item);
        }

        [ThreadStatic] internal static int s_opening;
        [ThreadStatic] internal static int s_closedFill;

        internal virtual void UpdateItem(ToolStripItem item)
        {
            bool inMenu = item.Owner is ToolStripDropDown || item.OwnerItem != null || item.Owner is MenuStrip;
            // A link's text is asked for when it shows: a closed drop-down keeps the command's own text.
            bool closed = s_closedFill > 0 || (item.Owner is ToolStripDropDown owner && !owner.Visible);
            string text = (closed ? Text : GetText()) ?? string.Empty;
            item.Text = inMenu || !(item is ToolStripButton) ? text : StripMnemonic(text);
            Image image = DisplayStyle == BarCommandLinkDisplayStyle.Text || DisplayStyle == BarCommandLinkDisplayStyle.CheckBoxTextOnly ? null : GetImage();
            item.Image = image;
            item.Enabled = IsEnabled;
            item.Available = Visible;
            if (!closed) item.ToolTipText = GetToolTipText();
            if (item is ToolStripMenuItem mi)
            {
                mi.Checked = CommandCore != null && CommandCore.Checkable && CommandCore.Checked;
                var sc = FirstShortcut();
                mi.ShortcutKeyDisplayString = sc?.ToString();
            }
            else if (item is ToolStripButton b)
            {
                b.Checked = CommandCore != null && CommandCore.Checkable && CommandCore.Checked;
                b.DisplayStyle = DisplayStyle == BarCommandLinkDisplayStyle.ImageAndText || DisplayStyle == BarCommandLinkDisplayStyle.Text
                    || image == null ? (image == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.ImageAndText)
                    : ToolStripItemDisplayStyle.Image;
            }
            else if (item is ToolStripDropDownItem dd && !(item is ToolStripMenuItem))
            {
                dd.DisplayStyle = image == null || DisplayStyle == BarCommandLinkDisplayStyle.ImageAndText ? (image == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.ImageAndText) : ToolStripItemDisplayStyle.Image;
            }
        }

        /// <summary>Puts the items of the links into a strip: separators before groups, one item per link.</summary>
        internal static void Fill(ToolStripItemCollection items, BarCommandLinkCollection links, bool inMenu, BarManager owner)
        {
            var old = new List<ToolStripItem>();
            foreach (ToolStripItem it in items) old.Add(it);
            items.Clear();
            foreach (var it in old) it.Dispose();
            foreach (BarCommandLink link in links)
            {
                if (link.OwnerManager == null) link.OwnerManager = owner;
                if (link.CommandCore is BarExpanderButtonCommand expander)
                {
                    // the expander's own links stand in its place
                    bool first = true;
                    foreach (BarCommandLink sub in expander.CommandLinks)
                    {
                        if (sub.OwnerManager == null) sub.OwnerManager = owner;
                        if ((sub.BeginAGroup || (first && link.BeginAGroup)) && items.Count > 0) items.Add(new ToolStripSeparator());
                        items.Add(sub.CreateItem(inMenu));
                        first = false;
                    }
                    continue;
                }
                if (link.BeginAGroup && items.Count > 0) items.Add(new ToolStripSeparator());
                items.Add(link.CreateItem(inMenu));
            }
        }
    }

    /// <summary>A link whose command opens a menu of links.</summary>
    public interface IBarPopupCommandLink
    {
        BarCommandLinkCollection CommandLinks { get; }
    }

    public class BarButtonLink : BarCommandLink
    {
        public BarButtonLink(BarCommand command) : base(command) { }
    }

    public class BarPopupButtonLink : BarCommandLink, IBarPopupCommandLink
    {
        /// <summary>A popup link with a command of its own (category, name, text, image index, enabled, begins a group).</summary>
        public BarPopupButtonLink(string category, string name, string text, int imageIndex, bool enabled, bool beginAGroup)
            : this(new BarPopupButtonCommand(category, name, text, imageIndex, enabled))
        {
            BeginAGroup = beginAGroup;
        }

        public BarPopupButtonLink(BarPopupButtonCommand command) : base(command)
        {
            CommandLinks = new BarCommandLinkCollection();
            CommandLinks.Changed += OnLinksChanged;
        }

        public BarCommandLinkCollection CommandLinks { get; private set; }

        internal override void OnCloned(BarCommandLink source)
        {
            CommandLinks = new BarCommandLinkCollection();
            CommandLinks.Changed += OnLinksChanged;
            CommandLinks.AddRange(((BarPopupButtonLink)source).CommandLinks.CloneToArray());
        }

        /// <summary>Rebuilds the menu items of the link's drop-down.</summary>
        public void UpdateLayout() { OnLinksChanged(this, EventArgs.Empty); }

        private void OnLinksChanged(object sender, EventArgs e)
        {
            foreach (var item in Items)
                if (item is ToolStripDropDownItem dd) FillDropDown(dd);
        }

        protected internal override ToolStripItem CreateItemCore(bool inMenu)
        {
            ToolStripDropDownItem item = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
            FillDropDown(item);
            item.DropDownOpening += (s, e) => Opening(item);
            return item;
        }

        /// <summary>Lets the manager's CommandPopup update the commands, then rebuilds the drop-down.</summary>
        internal void Opening(ToolStripDropDownItem item)
        {
            BarManager?.PopupLink(this);
            // An expander in the drop-down pops up with it, so its links can be made then.
            foreach (BarCommandLink l in CommandLinks)
                if (l.CommandCore is BarExpanderButtonCommand) BarManager?.PopupLink(l);
            s_opening++;
            try { FillDropDown(item); }
            finally { s_opening--; }
        }


        /// <summary>Fills a drop-down (an empty one gets a disabled placeholder so that it still opens).</summary>
        internal void FillDropDown(ToolStripDropDownItem item)
        {
            bool closed = s_opening == 0;
            if (closed) s_closedFill++;
            try { Fill(item.DropDownItems, CommandLinks, true, BarManager); }
            finally { if (closed) s_closedFill--; }
            if (item.DropDownItems.Count == 0) item.DropDownItems.Add(new ToolStripMenuItem("(Empty)") { Enabled = false });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) foreach (BarCommandLink l in CommandLinks) l.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A button that raises its command and has a drop-down of links beside it.</summary>
    public class BarSplitButtonLink : BarPopupButtonLink
    {
        public BarSplitButtonLink(BarSplitButtonCommand command) : base(command) { }

        protected internal override ToolStripItem CreateItemCore(bool inMenu)
        {
            if (inMenu) return base.CreateItemCore(true);
            var item = new ToolStripSplitButton();
            FillDropDown(item);
            item.ButtonClick += (s, e) => OnClick();
            item.DropDownOpening += (s, e) => Opening(item);
            return item;
        }
    }

    public class BarComboBoxLink : BarCommandLink
    {
        public BarComboBoxLink(BarComboBoxCommand command) : base(command) { }

        private BarComboBoxCommand Combo { get { return (BarComboBoxCommand)CommandCore; } }

        protected internal override ToolStripItem CreateItemCore(bool inMenu)
        {
            var box = new ToolStripComboBox();
            // Mono's host disposes its control from the finalizer thread too, which touches X there.
            GC.SuppressFinalize(box);
            box.AutoSize = false;
            box.Width = Combo.Width;
            box.SelectedIndexChanged += (s, e) =>
            {
                if (m_updating) return;
                Combo.SelectedIndex = box.SelectedIndex;
                OnClick();
            };
            box.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter) { Combo.ControlValue = box.Text; OnClick(); e.Handled = true; }
            };
            box.TextUpdate += (s, e) => { if (!m_updating) Combo.ControlValue = box.Text; };
            return box;
        }

        private bool m_updating;

        internal override void UpdateItem(ToolStripItem item)
        {
            var box = (ToolStripComboBox)item;
            m_updating = true;
            try
            {
                box.DropDownStyle = Combo.Style == BarComboBoxCommandStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
                box.Items.Clear();
                foreach (var o in Combo.Items) box.Items.Add(o);
                if (Combo.SelectedIndex >= 0 && Combo.SelectedIndex < box.Items.Count) box.SelectedIndex = Combo.SelectedIndex;
                else if (box.DropDownStyle != ComboBoxStyle.DropDownList) box.Text = Combo.ControlValue;
                box.Enabled = IsEnabled;
                box.Available = Visible;
                box.ToolTipText = GetToolTipText();
            }
            finally { m_updating = false; }
        }
    }

    public class BarTextBoxLink : BarCommandLink
    {
        public BarTextBoxLink(BarTextBoxCommand command) : base(command) { }

        private BarTextBoxCommand TextCommand { get { return (BarTextBoxCommand)CommandCore; } }

        /// <summary>Handles a key typed in the text box; True stops it, Enter raises the command.</summary>
        protected virtual DefaultableBoolean ProcessKeyDown(Keys key)
        {
            if (key == Keys.Enter)
            {
                OnClick();
                return DefaultableBoolean.True;
            }
            return DefaultableBoolean.Default;
        }

        private bool m_updating;

        protected internal override ToolStripItem CreateItemCore(bool inMenu)
        {
            var box = new ToolStripTextBox();
            // Mono's host disposes its control from the finalizer thread too, which touches X there.
            GC.SuppressFinalize(box);
            box.AutoSize = false;
            box.Width = TextCommand.Width;
            box.TextChanged += (s, e) => { if (!m_updating) TextCommand.ControlValue = box.Text; };
            box.KeyDown += (s, e) =>
            {
                TextCommand.ControlValue = box.Text;
                if (ProcessKeyDown(e.KeyData) == DefaultableBoolean.True) { e.Handled = true; e.SuppressKeyPress = true; }
            };
            return box;
        }

        internal override void UpdateItem(ToolStripItem item)
        {
            m_updating = true;
            try
            {
                if (item.Text != TextCommand.ControlValue) item.Text = TextCommand.ControlValue;
                item.Enabled = IsEnabled;
                item.Available = Visible;
                item.ToolTipText = GetToolTipText();
            }
            finally { m_updating = false; }
        }
    }

    public class BarLabelLink : BarCommandLink
    {
        public BarLabelLink(BarLabelCommand command) : base(command) { }
        /// <summary>A label with its own command (category, name, text, image index, enabled).</summary>
        public BarLabelLink(string category, string name, string text, int imageIndex, bool enabled)
            : base(new BarLabelCommand(category, name, text, imageIndex) { Enabled = enabled }) { }

        protected internal override ToolStripItem CreateItemCore(bool inMenu) { return new ToolStripLabel(); }
    }

    /// <summary>An ordered list of links; owners rebuild their items when it changes.</summary>
    public class BarCommandLinkCollection : CollectionBase
    {
        public event EventHandler Changed;

        public BarCommandLink this[int index] { get { return (BarCommandLink)List[index]; } }
        /// <summary>The link whose command has this FullName.</summary>
        public BarCommandLink this[string fullName] { get { foreach (BarCommandLink l in List) if (l.CommandCore?.FullName == fullName) return l; return null; } }
        public bool Contains(string fullName) { return this[fullName] != null; }

        /// <summary>The index of the link whose command has this FullName (-1 if none).</summary>
        public int IndexOf(string fullName, bool ignoreCase)
        {
            for (int i = 0; i < Count; i++)
                if (string.Equals(this[i].CommandCore?.FullName, fullName, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)) return i;
            return -1;
        }
        public int Add(BarCommandLink link) { return List.Add(link); }
        public void AddRange(BarCommandLink[] links)
        {
            m_suspend++;
            try { foreach (var l in links) List.Add(l); }
            finally { m_suspend--; }
            OnChanged();
        }
        public void Insert(int index, BarCommandLink link) { List.Insert(index, link); }
        public void Remove(BarCommandLink link) { List.Remove(link); }
        public bool Contains(BarCommandLink link) { return List.Contains(link); }
        public int IndexOf(BarCommandLink link) { return List.IndexOf(link); }
        public BarCommandLink[] ToArray()
        {
            var a = new BarCommandLink[Count];
            List.CopyTo(a, 0);
            return a;
        }
        /// <summary>Copies of every link, for a second bar that shows the same commands.</summary>
        public BarCommandLink[] CloneToArray()
        {
            var a = new BarCommandLink[Count];
            for (int i = 0; i < Count; i++) a[i] = this[i].Clone();
            return a;
        }

        private int m_suspend;
        private void OnChanged() { if (m_suspend == 0) Changed?.Invoke(this, EventArgs.Empty); }
        protected override void OnClearComplete() { OnChanged(); }
        protected override void OnInsertComplete(int index, object value) { OnChanged(); }
        protected override void OnRemoveComplete(int index, object value) { OnChanged(); }
        protected override void OnSetComplete(int index, object oldValue, object newValue) { OnChanged(); }
    }

    public class BarCommandLinkEventArgs : EventArgs
    {
        public BarCommandLinkEventArgs(BarCommandLink link) : this(link, link?.CommandCore) { }
        public BarCommandLinkEventArgs(BarCommandLink link, BarCommand command)
        {
            CommandLink = link;
            Command = command;
        }
        public BarCommandLink CommandLink { get; }
        public BarCommand Command { get; }
        public bool Handled { get; set; }
    }

    public delegate void BarCommandLinkEventHandler(object sender, BarCommandLinkEventArgs e);
}
