// A stand-in for the Actipro library's SyntaxEditor IntelliPrompt (member list, parameter info,
// quick info, code snippets), written from this program's callers. The popups are small top-level
// windows shown at the caret; keys typed in the editor steer the member list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class IntelliPromptMemberListItem
    {
        public IntelliPromptMemberListItem(string text, int imageIndex) : this(text, imageIndex, null) { }
        public IntelliPromptMemberListItem(string text, int imageIndex, string description) { Text = text; ImageIndex = imageIndex; Description = description; }
        public IntelliPromptMemberListItem(string text, int imageIndex, string description, string autoCompletePreText, string autoCompletePostText)
            : this(text, imageIndex, description) { AutoCompletePreText = autoCompletePreText; AutoCompletePostText = autoCompletePostText; }

        public string Text { get; set; }
        public int ImageIndex { get; set; }
        public string Description { get; set; }
        /// <summary>Text inserted before the caret on completion (defaults to Text).</summary>
        public string AutoCompletePreText { get; set; }
        public string AutoCompletePostText { get; set; }
        public object Tag { get; set; }
        public override string ToString() { return Text; }
    }

    /// <summary>A borderless window shown under the caret without taking the focus.</summary>
    internal class PopupWindow : Form
    {
        public PopupWindow()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
        }
        protected override bool ShowWithoutActivation { get { return true; } }

        /// <summary>A caption-less popup: a window manager leaves it alone (under Mono it is not
        /// managed), so it never takes the keyboard focus from the editor.</summary>
        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                cp.Style = (cp.Style | unchecked((int)0x80000000)) & ~0x00C00000;
                cp.ExStyle |= 0x08000080;
                return cp;
            }
        }

        /// <summary>Shows the window over the editor's form. Mono activates a shown window all the same,
        /// so the focus goes back to the editor's text and the window is raised over the form again.</summary>
        public void ShowFor(SyntaxEditor editor)
        {
            if (!Visible) Show(editor.FindForm());
            editor.FocusText();
            BringToFront();
        }
    }

    /// <summary>The member list's list: it never takes the focus, which stays in the editor.</summary>
    internal class PopupListBox : ListBox
    {
        public PopupListBox() { SetStyle(ControlStyles.Selectable, false); }
    }

    public class IntelliPromptMemberList : IEnumerable
    {
        private readonly SyntaxEditor m_editor;
        private readonly List<IntelliPromptMemberListItem> m_items = new List<IntelliPromptMemberListItem>();
        private PopupWindow m_window;
        private ListBox m_list;
        private Label m_label;
        private int m_offset, m_length;

        /// <summary>The list closes when the keyboard leaves its editor (a click on another tab or
        /// control); a click in the list, in its own window, leaves the editor's form as it was.</summary>
        internal IntelliPromptMemberList(SyntaxEditor editor) { m_editor = editor; AllowedCharacters = CharClass.AlphaNumeric; editor.Leave += (s, e) => Abort(); }

        public ImageList ImageList { get; set; }
        public CharClass AllowedCharacters { get; set; }
        public bool Sorted { get; set; }
        public bool CaseSensitiveMatch { get; set; }
        public bool HideOnParentFormDeactivate { get; set; }
        public bool CompleteOnSingleClickEnabled { get; set; }
        public int Count { get { return m_items.Count; } }
        public IntelliPromptMemberListItem this[int index] { get { return m_items[index]; } }
        public bool Visible { get { return m_window != null && m_window.Visible; } }
        /// <summary>True while no item matches the typed text (the highlight is only a suggestion).</summary>
        public bool IsSelectionVirtual { get; private set; }
        public IntelliPromptMemberListItem SelectedItem
        {
            get { return m_list != null && m_list.SelectedIndex >= 0 ? (IntelliPromptMemberListItem)m_list.SelectedItem : null; }
        }

        public void Add(IntelliPromptMemberListItem item) { m_items.Add(item); }
        public void AddRange(IntelliPromptMemberListItem[] items) { m_items.AddRange(items); }
        public void AddRange(IEnumerable<IntelliPromptMemberListItem> items) { m_items.AddRange(items); }
        public void Clear() { m_items.Clear(); }
        public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }

        /// <summary>Shows the list for the word at the caret.</summary>
        public void Show()
        {
            var r = m_editor.SelectedView.GetCurrentWordTextRange();
            Show(r.FirstOffset, r.Length);
        }

        /// <summary>Shows the list; completing replaces the text from offset to the caret.</summary>
        public void Show(int offset, int length) { CyShow(offset, length, (string)null, true); }

        /// <summary>Shows the list with a label control under it; changed refills the list.</summary>
        public void CyShow(int offset, int length, Label label, bool changed)
        {
            EnsureWindow();
            if (m_extraLabel != label)
            {
                if (m_extraLabel != null) m_window.Controls.Remove(m_extraLabel);
                m_extraLabel = label;
                if (label != null) { label.Dock = DockStyle.Bottom; m_window.Controls.Add(label); }
            }
            CyShow(offset, length, (string)null, changed);
        }

        private Label m_extraLabel;

        /// <summary>Shows the list with a text under it; changed refills the list.</summary>
        public void CyShow(int offset, int length, string label, bool changed)
        {
            m_offset = offset;
            m_length = length;
            EnsureWindow();
            if (changed || m_list.Items.Count != m_items.Count)
            {
                m_list.BeginUpdate();
                m_list.Items.Clear();
                foreach (var i in Sorted ? m_items.OrderBy(i => i.Text, StringComparer.OrdinalIgnoreCase) : (IEnumerable<IntelliPromptMemberListItem>)m_items) m_list.Items.Add(i);
                m_list.EndUpdate();
            }
            m_label.Text = label ?? string.Empty;
            m_label.Visible = !string.IsNullOrEmpty(label);
            // (Visible reads false while the window is hidden, so the labels are counted as shown.)
            int height = Math.Min(10, Math.Max(1, m_list.Items.Count)) * m_list.ItemHeight + 4 + (string.IsNullOrEmpty(label) ? 0 : m_label.Height)
                + (m_extraLabel != null ? m_extraLabel.Height : 0);
            m_window.Size = new Size(260, height);
            var bounds = m_editor.GetCharacterBounds(offset);
            m_window.Location = m_editor.PointToScreen(new Point(bounds.Left, bounds.Bottom + 2));
            UpdateSelection();
            m_window.ShowFor(m_editor);
        }

        private void EnsureWindow()
        {
            if (m_window != null && !m_window.IsDisposed) return;
            m_window = new PopupWindow();
            m_list = new PopupListBox { Dock = DockStyle.Fill, DrawMode = DrawMode.OwnerDrawFixed, IntegralHeight = false, BorderStyle = BorderStyle.FixedSingle };
            m_list.ItemHeight = Math.Max(18, m_editor.Font.Height + 2);
            m_list.DrawItem += DrawItem;
            m_list.DoubleClick += (s, e) => Complete();
            m_list.Click += (s, e) => { if (CompleteOnSingleClickEnabled) Complete(); };
            m_label = new Label { Dock = DockStyle.Bottom, Height = 18, BackColor = SystemColors.Info, Visible = false };
            m_window.Controls.Add(m_list);
            m_window.Controls.Add(m_label);
        }

        private void DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0) return;
            var item = (IntelliPromptMemberListItem)m_list.Items[e.Index];
            int x = e.Bounds.X + 2;
            if (ImageList != null && item.ImageIndex >= 0 && item.ImageIndex < ImageList.Images.Count)
            {
                ImageList.Draw(e.Graphics, x, e.Bounds.Y + (e.Bounds.Height - ImageList.ImageSize.Height) / 2, item.ImageIndex);
                x += ImageList.ImageSize.Width + 2;
            }
            TextRenderer.DrawText(e.Graphics, item.Text, e.Font, new Point(x, e.Bounds.Y + 1), (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : SystemColors.WindowText);
        }

        /// <summary>Highlights the first item that starts with the typed text.</summary>
        internal void UpdateSelection()
        {
            if (m_list == null) return;
            int caret = m_editor.CaretOffset;
            if (caret < m_offset) { Abort(); return; }
            string typed = m_editor.Document.GetSubstring(m_offset, caret - m_offset);
            var cmp = CaseSensitiveMatch ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            int found = -1;
            for (int i = 0; i < m_list.Items.Count; i++)
                if (((IntelliPromptMemberListItem)m_list.Items[i]).Text.StartsWith(typed, cmp)) { found = i; break; }
            IsSelectionVirtual = found < 0;
            if (found >= 0) m_list.SelectedIndex = found;
            else if (m_list.Items.Count > 0 && m_list.SelectedIndex < 0) m_list.SelectedIndex = 0;
        }

        internal bool ProcessKey(Keys key)
        {
            if (!Visible) return false;
            switch (key)
            {
                case Keys.Up: Move(-1); return true;
                case Keys.Down: Move(1); return true;
                case Keys.PageUp: Move(-8); return true;
                case Keys.PageDown: Move(8); return true;
                case Keys.Enter:
                case Keys.Tab: Complete(); return true;
                case Keys.Escape: Abort(); return true;
            }
            return false;
        }

        private void Move(int step)
        {
            if (m_list.Items.Count == 0) return;
            m_list.SelectedIndex = Math.Max(0, Math.Min(m_list.Items.Count - 1, Math.Max(0, m_list.SelectedIndex) + step));
            IsSelectionVirtual = false;
        }

        /// <summary>Puts the selected item's text in place of the typed word and closes the list.</summary>
        public void Complete()
        {
            var item = SelectedItem;
            if (item != null)
            {
                int end = Math.Max(m_editor.CaretOffset, m_offset + m_length);
                string pre = item.AutoCompletePreText ?? item.Text, post = item.AutoCompletePostText ?? string.Empty;
                m_editor.Document.ReplaceText(DocumentModificationType.AutoComplete, new TextRange(m_offset, Math.Min(end, m_editor.Document.Length)), pre + post);
                int caret = m_offset + pre.Length;
                m_editor.SetSelection(caret, caret);
            }
            Close(false);
        }

        /// <summary>Completes when exactly one item matches the word, else shows the list.</summary>
        public void CompleteWord()
        {
            var r = m_editor.SelectedView.GetCurrentWordTextRange();
            string word = m_editor.Document.GetSubstring(r);
            var matches = m_items.Where(i => i.Text.StartsWith(word, StringComparison.OrdinalIgnoreCase)).ToList();
            if (matches.Count == 1)
            {
                m_editor.Document.ReplaceText(DocumentModificationType.AutoComplete, r, matches[0].AutoCompletePreText ?? matches[0].Text);
                int caret = r.FirstOffset + (matches[0].AutoCompletePreText ?? matches[0].Text).Length;
                m_editor.SetSelection(caret, caret);
            }
            else Show(r.FirstOffset, r.Length);
        }

        /// <summary>Completes the word in the given range, as <see cref="CompleteWord()"/>.</summary>
        public void CompleteWord(int offset, int length)
        {
            m_editor.SetSelection(offset + length, offset + length);
            CompleteWord();
        }

        public void Abort() { Close(true); }

        private void Close(bool cancelled)
        {
            if (!Visible) return;
            m_window.Hide();
            m_editor.OnIntelliPromptMemberListClosed(new CancelEventArgs(cancelled));
        }
    }

    /// <summary>A tip with the parameters of the call being typed.</summary>
    public class IntelliPromptParameterInfo
    {
        private readonly SyntaxEditor m_editor;
        private PopupWindow m_window;
        private Label m_label;
        internal IntelliPromptParameterInfo(SyntaxEditor editor) { m_editor = editor; Info = new List<string>(); }

        public List<string> Info { get; }
        public int SelectedIndex { get; set; }
        public int Count { get { return Info.Count; } }
        public bool Visible { get { return m_window != null && m_window.Visible; } }

        public void Show(int offset)
        {
            if (Info.Count == 0) { Hide(); return; }
            if (m_window == null || m_window.IsDisposed)
            {
                m_window = new PopupWindow();
                m_label = new Label { Dock = DockStyle.Fill, BackColor = SystemColors.Info, BorderStyle = BorderStyle.FixedSingle, Padding = new Padding(2) };
                m_window.Controls.Add(m_label);
            }
            int i = Math.Max(0, Math.Min(SelectedIndex, Info.Count - 1));
            m_label.Text = (Info.Count > 1 ? (i + 1) + " of " + Info.Count + "  " : string.Empty) + StripTags(Info[i]);
            var size = TextRenderer.MeasureText(m_label.Text, m_label.Font);
            m_window.Size = new Size(size.Width + 12, size.Height + 8);
            var b = m_editor.GetCharacterBounds(offset);
            m_window.Location = m_editor.PointToScreen(new Point(b.Left, b.Top - m_window.Height - 2));
            m_window.ShowFor(m_editor);
        }

        internal static string StripTags(string s) { return System.Text.RegularExpressions.Regex.Replace(s ?? string.Empty, "<[^>]*>", string.Empty); }

        public void Hide() { if (Visible) m_window.Hide(); }
    }

    /// <summary>A tip with information about the text under the mouse.</summary>
    public class IntelliPromptQuickInfo
    {
        private readonly SyntaxEditor m_editor;
        private readonly ToolTip m_tip = new ToolTip();
        internal IntelliPromptQuickInfo(SyntaxEditor editor) { m_editor = editor; }

        public bool Visible { get; private set; }

        public void Show(int offset, string text)
        {
            var b = m_editor.GetCharacterBounds(offset);
            m_tip.Show(IntelliPromptParameterInfo.StripTags(text), m_editor, b.Left, b.Bottom + 2);
            Visible = true;
        }

        public void Hide() { m_tip.Hide(m_editor); Visible = false; }
    }

    /// <summary>Code snippets: a list of snippets to insert, and expansion of a snippet's shortcut.</summary>
    public class IntelliPromptCodeSnippets
    {
        private readonly SyntaxEditor m_editor;
        internal IntelliPromptCodeSnippets(SyntaxEditor editor) { m_editor = editor; }

        public bool ShowInsertSnippetPopup(int offset, string labelText, CodeSnippetFolder folder, CodeSnippetTypes type)
        {
            return ShowInsertSnippetPopup(offset, labelText, new CodeSnippetFolderCollection { folder }, type);
        }

        /// <summary>Shows the snippets of the folders in the member list; completing inserts the snippet
        /// (one that surrounds puts the selected text at its $selected$, in place of the selection).</summary>
        public bool ShowInsertSnippetPopup(int offset, string labelText, CodeSnippetFolderCollection folders, CodeSnippetTypes type)
        {
            var snippets = All(folders).ToList();
            if (snippets.Count == 0) return false;
            var selection = m_editor.SelectedView.Selection;
            bool surround = (type & CodeSnippetTypes.SurroundsWith) != 0 && selection.Length > 0;
            var list = m_editor.IntelliPrompt.MemberList;
            list.Clear();
            foreach (var s in snippets)
            {
                var code = Expand(s.CodeText, surround ? selection.Text : string.Empty, surround ? selection.FirstOffset : offset);
                list.Add(new IntelliPromptMemberListItem(s.Title, -1, s.Description, code[0], code[1]));
            }
            list.CyShow(surround ? selection.FirstOffset : offset, surround ? selection.Length : 0, labelText, true);
            return true;
        }

        /// <summary>Replaces a snippet shortcut before the caret with the snippet; true if one was found.</summary>
        public bool CheckForCodeSnippetShortcut(CodeSnippetFolderCollection folders)
        {
            var r = m_editor.SelectedView.GetCurrentWordTextRange();
            string word = m_editor.Document.GetSubstring(new TextRange(r.FirstOffset, m_editor.CaretOffset));
            if (word.Length == 0) return false;
            var s = All(folders).FirstOrDefault(x => x.Shortcut == word);
            if (s == null) return false;
            var code = Expand(s.CodeText, string.Empty, r.FirstOffset);
            m_editor.Document.ReplaceText(DocumentModificationType.AutoReplace, new TextRange(r.FirstOffset, m_editor.CaretOffset), code[0] + code[1]);
            m_editor.SetSelection(r.FirstOffset + code[0].Length, r.FirstOffset + code[0].Length);
            return true;
        }

        /// <summary>The snippet for the place offset: its later lines take the indent of the line there,
        /// and it is split at $end$ into the text before the caret and the text after it.</summary>
        private string[] Expand(string code, string selected, int offset)
        {
            var line = m_editor.Document.Lines[m_editor.Document.Lines.IndexOf(offset)];
            string before = m_editor.Document.GetSubstring(line.StartOffset, offset - line.StartOffset);
            code = Document.Normalize(code ?? string.Empty).Replace("\n", "\n" + before.Substring(0, before.Length - before.TrimStart(' ', '\t').Length));
            int end = code.IndexOf("$end$");
            if (end < 0) end = code.Length; else code = code.Remove(end, "$end$".Length);
            return new[] { code.Substring(0, end).Replace("$selected$", selected), code.Substring(end).Replace("$selected$", selected) };
        }

        private static IEnumerable<CodeSnippet> All(IEnumerable<CodeSnippetFolder> folders)
        {
            foreach (var f in folders ?? Enumerable.Empty<CodeSnippetFolder>())
            {
                foreach (var s in f.CodeSnippets) yield return s;
                foreach (var s in All(f.ChildFolders)) yield return s;
            }
        }
    }

    public class IntelliPrompt
    {
        internal IntelliPrompt(SyntaxEditor editor)
        {
            MemberList = new IntelliPromptMemberList(editor);
            ParameterInfo = new IntelliPromptParameterInfo(editor);
            QuickInfo = new IntelliPromptQuickInfo(editor);
            CodeSnippets = new IntelliPromptCodeSnippets(editor);
        }
        public IntelliPromptMemberList MemberList { get; }
        public IntelliPromptParameterInfo ParameterInfo { get; }
        public IntelliPromptQuickInfo QuickInfo { get; }
        public IntelliPromptCodeSnippets CodeSnippets { get; }
    }
}
