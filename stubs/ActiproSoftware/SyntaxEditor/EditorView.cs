// A stand-in for the Actipro library's SyntaxEditor view objects (EditorView, Selection, Caret,
// find/replace and incremental search), written from this program's callers. They work on the
// editor's text box and its Document.
using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class Selection
    {
        private readonly SyntaxEditor m_editor;
        internal Selection(SyntaxEditor editor) { m_editor = editor; }

        private Document Doc { get { return m_editor.Document; } }

        /// <summary>
        /// The mode is only stored in this stub: every selection is a continuous stream from anchor
        /// to caret, so Block gives no column selection, unlike the library, which supports block
        /// selection.
        /// </summary>
        public SelectionModes Mode { get; set; } = SelectionModes.ContinuousStream;

        /// <summary>Where the selection was started (anchor).</summary>
        public int StartOffset { get { return m_editor.SelectionAnchor; } }
        /// <summary>Where the caret is.</summary>
        public int EndOffset { get { return m_editor.CaretOffset; } }
        public int FirstOffset { get { return Math.Min(StartOffset, EndOffset); } }
        public int LastOffset { get { return Math.Max(StartOffset, EndOffset); } }
        public int Length { get { return LastOffset - FirstOffset; } }
        public TextRange TextRange { get { return new TextRange(StartOffset, EndOffset); } set { SelectRange(value); } }
        public string Text { get { return Doc.GetSubstring(FirstOffset, Length); } }
        public DocumentPosition StartDocumentPosition { get { return Doc.OffsetToPosition(StartOffset); } }
        public DocumentPosition EndDocumentPosition { get { return Doc.OffsetToPosition(EndOffset); } }
        public DocumentPositionRange DocumentPositionRange { get { return new DocumentPositionRange(StartDocumentPosition, EndDocumentPosition); } }
        public EditPosition StartEditPosition { get { return StartDocumentPosition; } }
        public EditPosition EndEditPosition { get { return EndDocumentPosition; } }
        public bool IsZeroLength { get { return StartOffset == EndOffset; } }
        public EditPosition FirstEditPosition { get { var p = Doc.OffsetToPosition(FirstOffset); return new EditPosition(p.Line, p.Character); } }
        public EditPosition LastEditPosition { get { var p = Doc.OffsetToPosition(LastOffset); return new EditPosition(p.Line, p.Character); } }

        public EditPositionRange EditPositionRange
        {
            get
            {
                var s = StartDocumentPosition; var e = EndDocumentPosition;
                return new EditPositionRange(s.Line, s.Character, e.Line, e.Character);
            }
            set { SelectRange(value); }
        }

        public event EventHandler SelectionChanging;
        internal void RaiseChanging() { SelectionChanging?.Invoke(this, EventArgs.Empty); }

        public void SelectRange(int offset, int length) { m_editor.SetSelection(offset, offset + length); }
        public void SelectRange(TextRange range) { m_editor.SetSelection(range.StartOffset, range.EndOffset); }

        public void SelectRange(EditPositionRange range)
        {
            m_editor.SetSelection(Doc.PositionToOffset(new DocumentPosition(range.StartPosition.Line, range.StartPosition.Character)),
                Doc.PositionToOffset(new DocumentPosition(range.EndPosition.Line, range.EndPosition.Character)));
        }

        public void SelectRange(EditPosition start, EditPosition end) { SelectRange(new EditPositionRange(start, end)); }

        public void SelectRange(EditPositionRange range, SelectionModes mode) { Mode = mode; SelectRange(range); }

        public void SelectRange(DocumentPosition start, DocumentPosition end)
        {
            m_editor.SetSelection(Doc.PositionToOffset(start), Doc.PositionToOffset(end));
        }

        public void SelectAll() { m_editor.SetSelection(0, Doc.Length); }
        public void UnselectAll() { m_editor.SetSelection(EndOffset, EndOffset); }

        /// <summary>Selects the word at the caret.</summary>
        public void SelectWord()
        {
            var finder = Doc.Language.WordBreakFinder;
            int start = finder.FindCurrentWordStart(Doc, EndOffset);
            int end = finder.FindCurrentWordEnd(Doc, EndOffset);
            m_editor.SetSelection(start, end);
        }
    }

    public class Caret
    {
        private readonly SyntaxEditor m_editor;
        internal Caret(SyntaxEditor editor) { m_editor = editor; }

        public int Offset { get { return m_editor.CaretOffset; } set { m_editor.SetSelection(value, value); } }

        public DocumentPosition DocumentPosition
        {
            get { return m_editor.Document.OffsetToPosition(Offset); }
            set { Offset = m_editor.Document.PositionToOffset(value); }
        }

        public EditPosition EditPosition
        {
            get { var p = DocumentPosition; return new EditPosition(p.Line, p.Character); }
            set { DocumentPosition = new DocumentPosition(value.Line, value.Character); }
        }

    }

    public class EditorView
    {
        private readonly SyntaxEditor m_editor;

        internal EditorView(SyntaxEditor editor)
        {
            m_editor = editor;
            Selection = new Selection(editor);
            FindReplace = new FindReplace(editor);
        }

        public SyntaxEditor SyntaxEditor { get { return m_editor; } }
        public Selection Selection { get; }
        public FindReplace FindReplace { get; }
        private Document Doc { get { return m_editor.Document; } }

        /// <summary>The selected text; setting it replaces the selection.</summary>
        public string SelectedText
        {
            get { return Selection.Text; }
            set { ReplaceSelectedText(DocumentModificationType.Programmatic, value); }
        }

        public void ReplaceSelectedText(DocumentModificationType type, string text)
        {
            int first = Selection.FirstOffset;
            Doc.ReplaceText(type, new TextRange(first, Selection.LastOffset), text);
            int end = first + Document.Normalize(text ?? string.Empty).Length;
            m_editor.SetSelection(end, end);
        }

        public bool InsertText(string text) { ReplaceSelectedText(DocumentModificationType.Typing, text); return true; }

        public void Invalidate() { m_editor.Recolor(true); }

        public SyntaxLanguage GetCurrentLanguageForContext() { return Doc.Language; }

        public int VisibleDisplayLineCount { get { return m_editor.VisibleLineCount; } }
        public int CurrentDisplayLine { get { return Doc.Lines.IndexOf(m_editor.CaretOffset); } }
        public bool CanPaste
        {
            get
            {
                if (Doc.ReadOnly) return false;
                // Mono, waiting for the clipboard's answer, reads the key events queued and marks the keys they
                // let go as up before it hands them on: Shift let go soon after End (the idle pass asking here
                // between the two) had End handled without Shift, only moving the caret. The keys' state is put
                // back, for each key to set as it is handed on.
                var down = s_keysDown?.GetValue(s_keyboard.GetValue(null)) as byte[];
                var was = (byte[])down?.Clone();
                bool text = Clipboard.ContainsText();
                if (was != null) Array.Copy(was, down, was.Length);
                return text;
            }
        }

        /// <summary>Mono's keyboard and its state of each key (down or up), set as it reads the key's events.</summary>
        private static readonly System.Reflection.FieldInfo s_keyboard = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11")?.GetField("Keyboard", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        private static readonly System.Reflection.FieldInfo s_keysDown = s_keyboard?.FieldType.GetField("key_state_table", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        public bool CanDelete { get { return !Doc.ReadOnly; } }

        /// <summary>Bounds of the character at a position, in editor client coordinates.</summary>
        public Rectangle GetCharacterBounds(DocumentPosition position)
        {
            return m_editor.GetCharacterBounds(Doc.PositionToOffset(position));
        }

        /// <summary>The view position (line, column) of an offset.</summary>
        public EditPosition OffsetToPosition(int offset) { return Doc.OffsetToPosition(offset); }

        public DocumentPosition LocationToPosition(Point location, LocationToPositionAlgorithm algorithm)
        {
            return Doc.OffsetToPosition(LocationToOffset(location, algorithm));
        }

        /// <summary>
        /// The algorithm argument is ignored in this stub: every point goes through the editor's
        /// OffsetAt, whereas the library chooses the offset for a point according to the algorithm
        /// given.
        /// </summary>
        public int LocationToOffset(Point location, LocationToPositionAlgorithm algorithm) { return m_editor.OffsetAt(location); }

        public void EnsureVisible(int offset, bool center) { m_editor.ScrollTo(offset, center); }
        public void EnsureVisible(DocumentPosition position) { m_editor.ScrollTo(Doc.PositionToOffset(position), false); }

        public void ScrollLineToVisibleTop() { m_editor.ScrollLineToTop(CurrentDisplayLine); }

        /// <summary>Puts the caret on a line, with some lines shown above it.</summary>
        public void GoToLine(int line, int linesAbove)
        {
            line = Math.Max(0, Math.Min(line, Doc.Lines.Count - 1));
            m_editor.ScrollLineToTop(Math.Max(0, line - linesAbove));
            m_editor.SetSelection(Doc.Lines[line].StartOffset, Doc.Lines[line].StartOffset);
        }

        public void GoToLine(int line) { GoToLine(line, 0); }

        /// <summary>The token before the one at the caret: with the caret just after a word, that word.</summary>
        public IToken GetPreviousToken()
        {
            int o = m_editor.CaretOffset, i = Doc.Tokens.IndexOf(o);
            if (i >= 0 && Doc.Tokens[i].EndOffset <= o) i++;
            return i > 0 ? Doc.Tokens[i - 1] : null;
        }

        public TextRange GetCurrentWordTextRange()
        {
            var finder = Doc.Language.WordBreakFinder;
            int o = m_editor.CaretOffset;
            return new TextRange(finder.FindCurrentWordStart(Doc, o), finder.FindCurrentWordEnd(Doc, o));
        }

        public string GetCurrentWordText() { return Doc.GetSubstring(GetCurrentWordTextRange()); }

        public void CopyToClipboard()
        {
            string text = Selection.Length > 0 ? Selection.Text : (m_editor.CutCopyBlankLineWhenNoSelection ? CurrentLineText() : null);
            if (!string.IsNullOrEmpty(text)) Clipboard.SetText(Document.Terminate(text, LineTerminator.CarriageReturnNewline));
        }

        private string CurrentLineText() { var l = Doc.Lines[CurrentDisplayLine]; return l.Text + "\n"; }

        public void CutToClipboard()
        {
            if (Doc.ReadOnly || Selection.Length == 0) return;
            CopyToClipboard();
            ReplaceSelectedText(DocumentModificationType.Cut, string.Empty);
        }

        public void PasteFromClipboard()
        {
            if (Doc.ReadOnly || !Clipboard.ContainsText()) return;
            ReplaceSelectedText(DocumentModificationType.Paste, Clipboard.GetText());
        }

        /// <summary>Deletes the selection, or the character after the caret.</summary>
        public void Delete()
        {
            if (Doc.ReadOnly) return;
            if (Selection.Length > 0) ReplaceSelectedText(DocumentModificationType.Delete, string.Empty);
            else if (m_editor.CaretOffset < Doc.Length) Doc.DeleteText(DocumentModificationType.Delete, m_editor.CaretOffset, 1);
        }

        public void ChangeCharacterCasing(CharacterCasing casing)
        {
            if (Selection.Length == 0 || casing == CharacterCasing.Normal) return;
            int s = Selection.StartOffset, e = Selection.EndOffset;
            string t = Selection.Text;
            Doc.ReplaceText(DocumentModificationType.ChangeCase, new TextRange(Selection.FirstOffset, Selection.LastOffset), casing == CharacterCasing.Upper ? t.ToUpper() : t.ToLower());
            m_editor.SetSelection(s, e);
        }

        private void ForSelectedLines(DocumentModificationType type, Func<string, string> change)
        {
            int firstLine = Doc.Lines.IndexOf(Selection.FirstOffset);
            int lastOffset = Selection.LastOffset;
            int lastLine = Doc.Lines.IndexOf(lastOffset);
            if (lastLine > firstLine && Doc.Lines[lastLine].StartOffset == lastOffset) lastLine--;
            Doc.UndoRedo.StartGroup(type);
            try
            {
                for (int i = firstLine; i <= lastLine; i++)
                {
                    var line = Doc.Lines[i];
                    string t = line.Text, n = change(t);
                    if (n != t) Doc.ReplaceText(type, line.TextRange, n);
                }
            }
            finally { Doc.UndoRedo.EndGroup(); }
            m_editor.SetSelection(Doc.Lines[firstLine].StartOffset, Doc.Lines[lastLine].EndOffset);
        }

        private string IndentText { get { return Doc.AutoConvertTabsToSpaces ? new string(' ', Doc.TabSize) : "\t"; } }

        public void Indent() { ForSelectedLines(DocumentModificationType.Indent, t => t.Length == 0 ? t : IndentText + t); }

        public void Outdent()
        {
            ForSelectedLines(DocumentModificationType.Outdent, t =>
            {
                if (t.StartsWith("\t")) return t.Substring(1);
                int n = 0;
                while (n < t.Length && n < Doc.TabSize && t[n] == ' ') n++;
                return t.Substring(n);
            });
        }

        public void CommentLines(string delimiter) { ForSelectedLines(DocumentModificationType.Comment, t => t.Length == 0 ? t : delimiter + t); }

        public void UncommentLines(string delimiter)
        {
            ForSelectedLines(DocumentModificationType.Uncomment, t =>
            {
                int i = 0;
                while (i < t.Length && char.IsWhiteSpace(t[i])) i++;
                return string.CompareOrdinal(t, i, delimiter, 0, delimiter.Length) == 0 ? t.Remove(i, delimiter.Length) : t;
            });
        }

        public void TabifySelectedLines()
        {
            string spaces = new string(' ', Doc.TabSize);
            ForSelectedLines(DocumentModificationType.Custom, t =>
            {
                int i = 0;
                var sb = new StringBuilder();
                while (t.Length - i >= spaces.Length && string.CompareOrdinal(t, i, spaces, 0, spaces.Length) == 0) { sb.Append('\t'); i += spaces.Length; }
                return sb + t.Substring(i);
            });
        }

        public void UntabifySelectedLines()
        {
            ForSelectedLines(DocumentModificationType.Custom, t =>
            {
                var sb = new StringBuilder();
                foreach (char c in t) { if (c == '\t') sb.Append(' ', Doc.TabSize - sb.Length % Doc.TabSize); else sb.Append(c); }
                return sb.ToString();
            });
        }
    }

    /// <summary>Finding and replacing in the editor's document.</summary>
    public class FindReplace
    {
        private readonly SyntaxEditor m_editor;
        internal FindReplace(SyntaxEditor editor) { m_editor = editor; IncrementalSearch = new IncrementalSearch(editor); }

        public IncrementalSearch IncrementalSearch { get; }

        internal static Regex BuildRegex(FindReplaceOptions o)
        {
            string pattern;
            switch (o.SearchType)
            {
                case FindReplaceSearchType.RegularExpression: pattern = o.FindText; break;
                case FindReplaceSearchType.Wildcard: pattern = Regex.Escape(o.FindText).Replace(@"\*", ".*").Replace(@"\?", "."); break;
                default: pattern = Regex.Escape(o.FindText); break;
            }
            if (o.MatchWholeWord) pattern = @"\b" + pattern + @"\b";
            return new Regex(pattern, (o.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase) | RegexOptions.Multiline | (o.SearchUp ? RegexOptions.RightToLeft : RegexOptions.None));
        }

        /// <summary>Selects the next match after (or before, searching up) the selection; wraps at the end.</summary>
        public FindReplaceResultSet Find(FindReplaceOptions options)
        {
            var set = new FindReplaceResultSet();
            if (string.IsNullOrEmpty(options.FindText)) return set;
            string text = m_editor.Document.Text;
            var re = BuildRegex(options);
            var sel = m_editor.SelectedView.Selection;
            Match m = options.SearchUp ? re.Match(text, 0, sel.FirstOffset) : re.Match(text, sel.LastOffset);
            if (!m.Success)
            {
                m = options.SearchUp ? re.Match(text) : re.Match(text, 0);
                set.PastDocumentEnd = m.Success;
            }
            if (m.Success)
            {
                var r = new TextRange(m.Index, m.Index + m.Length);
                set.Add(new FindReplaceResult(r));
                m_editor.SetSelection(r.StartOffset, r.EndOffset);
                m_editor.SelectedView.EnsureVisible(r.StartOffset, false);
            }
            return set;
        }

        /// <summary>Replaces the selection if it is a match, then finds the next one.</summary>
        public FindReplaceResultSet Replace(FindReplaceOptions options)
        {
            var sel = m_editor.SelectedView.Selection;
            var re = BuildRegex(options);
            var m = re.Match(sel.Text);
            var set = new FindReplaceResultSet();
            if (sel.Length > 0 && m.Success && m.Index == 0 && m.Length == sel.Length)
            {
                string repl = options.SearchType == FindReplaceSearchType.RegularExpression ? m.Result(options.ReplaceText) : options.ReplaceText;
                m_editor.SelectedView.ReplaceSelectedText(DocumentModificationType.Replace, repl);
                set.ReplaceCount = 1;
            }
            var next = Find(options);
            next.ReplaceCount = set.ReplaceCount;
            return next;
        }

        public FindReplaceResultSet ReplaceAll(FindReplaceOptions options)
        {
            var doc = m_editor.Document;
            var set = new FindReplaceResultSet();
            // Only the find text, case, whole word and search type are copied into the options
            // built here, so SearchInSelection has no effect and the whole text is replaced,
            // unlike the library, which limits the search to the selection when that flag is set.
            var re = BuildRegex(new FindReplaceOptions { FindText = options.FindText, MatchCase = options.MatchCase, MatchWholeWord = options.MatchWholeWord, SearchType = options.SearchType });
            var matches = re.Matches(doc.Text);
            doc.UndoRedo.StartGroup(DocumentModificationType.ReplaceAll);
            try
            {
                for (int i = matches.Count - 1; i >= 0; i--)
                {
                    var m = matches[i];
                    string repl = options.SearchType == FindReplaceSearchType.RegularExpression ? m.Result(options.ReplaceText) : options.ReplaceText;
                    doc.ReplaceText(DocumentModificationType.ReplaceAll, new TextRange(m.Index, m.Index + m.Length), repl);
                    set.Insert(0, new FindReplaceResult(new TextRange(m.Index, m.Index + repl.Length)));
                }
            }
            finally { doc.UndoRedo.EndGroup(); }
            set.ReplaceCount = matches.Count;
            return set;
        }
    }

    /// <summary>Search as you type: keys typed while active extend the text searched for.</summary>
    public class IncrementalSearch
    {
        private readonly SyntaxEditor m_editor;
        private int m_start;
        internal IncrementalSearch(SyntaxEditor editor) { m_editor = editor; }

        public bool IsActive { get; private set; }
        public string FindText { get; private set; } = string.Empty;
        public bool SearchUp { get; set; }

        public void Start(bool searchUp)
        {
            IsActive = true;
            SearchUp = searchUp;
            FindText = string.Empty;
            m_start = m_editor.SelectedView.Selection.FirstOffset;
            m_editor.OnIncrementalSearch(new IncrementalSearchEventArgs(IncrementalSearchEventType.Start, new FindReplaceResultSet()));
        }

        public void Stop()
        {
            if (!IsActive) return;
            IsActive = false;
            m_editor.OnIncrementalSearch(new IncrementalSearchEventArgs(IncrementalSearchEventType.Stop, new FindReplaceResultSet()));
        }

        /// <summary>Starts (or, when active, goes to the next match).</summary>
        public void PerformSearch(bool searchUp)
        {
            if (!IsActive) { Start(searchUp); return; }
            SearchUp = searchUp;
            m_start = m_editor.SelectedView.Selection.FirstOffset + (searchUp ? 0 : 1);
            Search();
        }

        internal bool ProcessChar(char c)
        {
            if (!IsActive) return false;
            if (c == '\b') { if (FindText.Length > 0) FindText = FindText.Substring(0, FindText.Length - 1); }
            else if (c == 27 || c == '\r') { Stop(); return true; }
            else FindText += c;
            Search();
            return true;
        }

        private void Search()
        {
            var set = new FindReplaceResultSet();
            if (FindText.Length > 0)
            {
                string text = m_editor.Document.Text;
                int from = Math.Max(0, Math.Min(m_start, text.Length));
                int i = SearchUp ? text.LastIndexOf(FindText, Math.Max(0, from - 1), StringComparison.OrdinalIgnoreCase)
                    : text.IndexOf(FindText, from, StringComparison.OrdinalIgnoreCase);
                if (i < 0) i = SearchUp ? text.LastIndexOf(FindText, StringComparison.OrdinalIgnoreCase) : text.IndexOf(FindText, StringComparison.OrdinalIgnoreCase);
                if (i >= 0)
                {
                    set.Add(new FindReplaceResult(new TextRange(i, i + FindText.Length)));
                    m_editor.SetSelection(i, i + FindText.Length);
                    m_editor.SelectedView.EnsureVisible(i, false);
                }
            }
            m_editor.OnIncrementalSearch(new IncrementalSearchEventArgs(IncrementalSearchEventType.Update, set));
        }
    }
}
