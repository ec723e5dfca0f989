// A stand-in for the Actipro library's UIStudio.Bar commands (BarCommand and its kinds, the command
// collection, keyboard shortcuts), written from this program's callers. A command holds the state
// (text, image, enabled, checked); its links show it as menu and tool strip items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.UIStudio.Bar
{
    public abstract class BarCommand : Component
    {
        private string m_text;
        private int m_imageIndex;
        private Image m_image;
        private bool m_enabled = true, m_checkable, m_checked, m_visible = true;
        private string m_toolTipText;
        internal readonly List<BarCommandLink> Links = new List<BarCommandLink>();

        protected BarCommand(string category, string name, string text, int imageIndex)
            : this(category, name, text, imageIndex, true, false, false) { }

        protected BarCommand(string category, string name, string text, int imageIndex, bool enabled)
            : this(category, name, text, imageIndex, enabled, false, false) { }

        protected BarCommand(string category, string name, string text, int imageIndex, bool enabled, bool checkable, bool isChecked)
        {
            Category = category;
            Name = name;
            m_text = text;
            m_imageIndex = imageIndex;
            m_enabled = enabled;
            m_checkable = checkable;
            m_checked = isChecked;
            KeyboardShortcuts = new BarKeyboardShortcutCollection(this);
            CanCustomizeCreate = true;
            CanCustomizeKeyboardShortcuts = true;
        }

        public string Category { get; }
        public string Name { get; }
        /// <summary>"Category.Name", the key of the command in the manager's collection.</summary>
        public string FullName { get { return Category + "." + Name; } }
        public BarManager BarManager { get; internal set; }
        public object Tag { get; set; }
        public bool CanCustomizeCreate { get; set; }
        public bool CanCustomizeKeyboardShortcuts { get; set; }
        public string CheckGroupName { get; set; }
        public BarKeyboardShortcutCollection KeyboardShortcuts { get; }

        public string Text { get { return m_text; } set { if (m_text != value) { m_text = value; OnChanged(); } } }
        public int ImageIndex { get { return m_imageIndex; } set { if (m_imageIndex != value) { m_imageIndex = value; OnChanged(); } } }
        public Image Image { get { return m_image; } set { m_image = value; OnChanged(); } }
        public bool Enabled { get { return m_enabled; } set { if (m_enabled != value) { m_enabled = value; OnChanged(); } } }
        public bool Checkable { get { return m_checkable; } set { if (m_checkable != value) { m_checkable = value; OnChanged(); } } }
        public bool Checked { get { return m_checked; } set { if (m_checked != value) { m_checked = value; OnChanged(); } } }
        public bool Visible { get { return m_visible; } set { if (m_visible != value) { m_visible = value; OnChanged(); } } }
        public string ToolTipText { get { return m_toolTipText; } set { m_toolTipText = value; OnChanged(); } }

        /// <summary>The image of this command from its own image or the manager's image list.</summary>
        public Image GetImage()
        {
            if (m_image != null) return m_image;
            var list = BarManager?.ImageList;
            if (list != null && m_imageIndex >= 0 && m_imageIndex < list.Images.Count) return list.Images[m_imageIndex];
            return null;
        }

        /// <summary>A new link that shows this command.</summary>
        public virtual BarCommandLink CreateCommandLink()
        {
            return new BarButtonLink(this);
        }

        /// <summary>Pushes the state to every item that shows this command.</summary>
        protected internal virtual void OnChanged()
        {
            foreach (var link in Links.ToArray()) link.UpdateItems();
        }

        public override string ToString() { return FullName; }
    }

    public class BarButtonCommand : BarCommand
    {
        public BarButtonCommand(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex) { }
        public BarButtonCommand(string category, string name, string text, int imageIndex, bool enabled) : base(category, name, text, imageIndex, enabled) { }
        public BarButtonCommand(string category, string name, string text, int imageIndex, bool enabled, bool checkable, bool isChecked)
            : base(category, name, text, imageIndex, enabled, checkable, isChecked) { }
    }

    /// <summary>A command that opens a menu of links (DefaultCommandLinks are what its links start with).</summary>
    public class BarPopupButtonCommand : BarCommand
    {
        public BarPopupButtonCommand(string category, string name, string text, int imageIndex) : this(category, name, text, imageIndex, true) { }
        public BarPopupButtonCommand(string category, string name, string text, int imageIndex, bool enabled)
            : base(category, name, text, imageIndex, enabled)
        {
            DefaultCommandLinks = new BarCommandLinkCollection();
        }
        public BarCommandLinkCollection DefaultCommandLinks { get; }
        public override BarCommandLink CreateCommandLink()
        {
            var link = new BarPopupButtonLink(this);
            link.CommandLinks.AddRange(DefaultCommandLinks.CloneToArray());
            return link;
        }
    }

    /// <summary>A button with a drop-down menu beside it.</summary>
    public class BarSplitButtonCommand : BarPopupButtonCommand
    {
        public BarSplitButtonCommand(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex) { }
        public BarSplitButtonCommand(string category, string name, string text, int imageIndex, bool enabled, bool checkable, bool isChecked)
            : base(category, name, text, imageIndex, enabled)
        {
            Checkable = checkable;
            Checked = isChecked;
        }
        public override BarCommandLink CreateCommandLink() { return new BarSplitButtonLink(this); }
    }

    /// <summary>A command whose links are shown in its place in a menu (a list that grows, like recent files).</summary>
    public class BarExpanderButtonCommand : BarCommand
    {
        public BarExpanderButtonCommand(string category, string name, string text, int imageIndex) : this(category, name, text, imageIndex, true) { }
        public BarExpanderButtonCommand(string category, string name, string text, int imageIndex, bool enabled)
            : base(category, name, text, imageIndex, enabled)
        {
            CommandLinks = new BarCommandLinkCollection();
        }
        public BarCommandLinkCollection CommandLinks { get; }
    }

    public enum BarComboBoxCommandStyle { ComboBox, DropDownList }

    /// <summary>A combo box on a bar; its items and text are shared by every link.</summary>
    public class BarComboBoxCommand : BarCommand
    {
        private string m_controlValue = string.Empty;
        private int m_selectedIndex = -1;

        public BarComboBoxCommand(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
        {
            Items = new ItemCollection(this);
            Style = BarComboBoxCommandStyle.ComboBox;
            Width = 120;
        }
        public ItemCollection Items { get; }
        public BarComboBoxCommandStyle Style { get; set; }
        public int Width { get; set; }
        public string ControlValue
        {
            get { return m_controlValue; }
            set { if (m_controlValue != value) { m_controlValue = value ?? string.Empty; OnChanged(); OnControlValueChanged(EventArgs.Empty); } }
        }
        public int SelectedIndex
        {
            get { return m_selectedIndex; }
            set
            {
                if (m_selectedIndex == value) return;
                m_selectedIndex = value;
                if (value >= 0 && value < Items.Count) m_controlValue = Convert.ToString(Items[value]);
                OnChanged();
                OnSelectedIndexChanged(EventArgs.Empty);
            }
        }
        public object SelectedItem { get { return m_selectedIndex >= 0 && m_selectedIndex < Items.Count ? Items[m_selectedIndex] : null; } }
        public event EventHandler SelectedIndexChanged;
        public event EventHandler ControlValueChanged;
        protected virtual void OnSelectedIndexChanged(EventArgs e) { SelectedIndexChanged?.Invoke(this, e); }
        protected virtual void OnControlValueChanged(EventArgs e) { ControlValueChanged?.Invoke(this, e); }
        public override BarCommandLink CreateCommandLink() { return new BarComboBoxLink(this); }

        /// <summary>The items of the combo box.</summary>
        public sealed class ItemCollection : CollectionBase
        {
            private readonly BarCommand m_owner;
            internal ItemCollection(BarCommand owner) { m_owner = owner; }
            public void AddRange(object[] items) { foreach (var o in items) List.Add(o); }
            public void Insert(int index, object item) { List.Insert(index, item); }
            public void Remove(object item) { List.Remove(item); }
            public bool Contains(object item) { return List.Contains(item); }
            public int IndexOf(object item) { return List.IndexOf(item); }
            protected override void OnClearComplete() { m_owner.OnChanged(); }
            protected override void OnInsertComplete(int index, object value) { m_owner.OnChanged(); }
            protected override void OnRemoveComplete(int index, object value) { m_owner.OnChanged(); }
            protected override void OnSetComplete(int index, object oldValue, object newValue) { m_owner.OnChanged(); }
            public object this[int index] { get { return List[index]; } set { List[index] = value; } }
            public int Add(object o) { return List.Add(o); }
        }
    }

    /// <summary>A text box on a bar; its text is shared by every link.</summary>
    public class BarTextBoxCommand : BarCommand
    {
        private string m_controlValue = string.Empty;
        public BarTextBoxCommand(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex) { Width = 120; }
        public int Width { get; set; }
        public string ControlValue
        {
            get { return m_controlValue; }
            set { if (m_controlValue != value) { m_controlValue = value ?? string.Empty; OnChanged(); OnControlValueChanged(EventArgs.Empty); } }
        }
        public event EventHandler ControlValueChanged;
        protected virtual void OnControlValueChanged(EventArgs e) { ControlValueChanged?.Invoke(this, e); }
        public override BarCommandLink CreateCommandLink() { return new BarTextBoxLink(this); }
    }

    /// <summary>A piece of text on a bar.</summary>
    public class BarLabelCommand : BarCommand
    {
        public BarLabelCommand(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex) { }
        public override BarCommandLink CreateCommandLink() { return new BarLabelLink(this); }
    }

    /// <summary>The commands of a manager, looked up by FullName.</summary>
    public class BarCommandCollection : CollectionBase
    {
        private readonly BarManager m_owner;
        internal BarCommandCollection(BarManager owner) { m_owner = owner; }

        public BarCommand this[int index] { get { return (BarCommand)List[index]; } }
        public BarCommand this[string fullName] { get { int i = IndexOf(fullName); return i < 0 ? null : this[i]; } }
        public int Add(BarCommand command) { return List.Add(command); }
        public void AddRange(BarCommand[] commands) { foreach (var c in commands) Add(c); }
        public void Remove(BarCommand command) { List.Remove(command); }
        public bool Contains(BarCommand command) { return List.Contains(command); }
        public bool Contains(string fullName) { return IndexOf(fullName) >= 0; }
        public int IndexOf(BarCommand command) { return List.IndexOf(command); }
        public int IndexOf(string fullName)
        {
            for (int i = 0; i < Count; i++) if (this[i].FullName == fullName) return i;
            return -1;
        }
        public void CopyTo(BarCommand[] array, int index) { List.CopyTo(array, index); }
        protected override void OnInsertComplete(int index, object value) { ((BarCommand)value).BarManager = m_owner; }
        protected override void OnRemoveComplete(int index, object value) { ((BarCommand)value).BarManager = null; }
    }

    /// <summary>A key (optionally after a chord key) that raises a command; Mode limits it to one manager mode.</summary>
    public class BarKeyboardShortcut
    {
        public BarKeyboardShortcut(string mode, Keys chordKey, Keys key)
        {
            Mode = mode;
            ChordKey = chordKey;
            Key = key;
            Enabled = true;
        }
        public string Mode { get; }
        public Keys ChordKey { get; }
        public Keys Key { get; }
        public bool Enabled { get; set; }
        public BarCommand Command { get; internal set; }

        /// <summary>Text of a key with its modifiers, as "Ctrl+Shift+S".</summary>
        public static string GetKeyString(Keys key)
        {
            string s = string.Empty;
            if ((key & Keys.Control) == Keys.Control) s += "Ctrl+";
            if ((key & Keys.Shift) == Keys.Shift) s += "Shift+";
            if ((key & Keys.Alt) == Keys.Alt) s += "Alt+";
            Keys code = key & Keys.KeyCode;
            switch (code)
            {
                case Keys.None: return s.TrimEnd('+');
                case Keys.Oemplus: return s + "+";
                case Keys.OemMinus: return s + "-";
                case Keys.Delete: return s + "Del";
                default:
                    if (code >= Keys.D0 && code <= Keys.D9) return s + (char)('0' + (code - Keys.D0));
                    return s + code.ToString();
            }
        }

        public override string ToString()
        {
            return ChordKey != Keys.None ? GetKeyString(ChordKey) + ", " + GetKeyString(Key) : GetKeyString(Key);
        }
    }

    public class BarKeyboardShortcutCollection : CollectionBase
    {
        private readonly BarCommand m_owner;
        internal BarKeyboardShortcutCollection(BarCommand owner) { m_owner = owner; }
        public BarKeyboardShortcut this[int index] { get { return (BarKeyboardShortcut)List[index]; } }
        public int Add(BarKeyboardShortcut shortcut) { return List.Add(shortcut); }
        public void Remove(BarKeyboardShortcut shortcut) { List.Remove(shortcut); }
        public bool Contains(BarKeyboardShortcut shortcut) { return List.Contains(shortcut); }
        protected override void OnInsertComplete(int index, object value) { ((BarKeyboardShortcut)value).Command = m_owner; m_owner.OnChanged(); }
        protected override void OnRemoveComplete(int index, object value) { m_owner.OnChanged(); }
        protected override void OnClearComplete() { m_owner.OnChanged(); }
    }
}
