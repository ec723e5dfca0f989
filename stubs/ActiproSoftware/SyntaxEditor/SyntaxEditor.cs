// A stand-in for the Actipro library's SyntaxEditor control, written from this program's callers.
// It shows its Document in a RichTextBox with an indicator margin (line numbers, indicator glyphs,
// changed-line marks) on the left. Typing goes into the Document (with undo), changes of the
// Document go back to the text box, and the language's tokens and the span indicators colour it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public enum ScrollBarType { None, Horizontal, Vertical, Both }

    public class SyntaxEditor : Control
    {
        private static ImageList s_reflectionImages;
        private readonly EditorTextBox m_box;
        private readonly MarginControl m_margin;
        private Document m_document;
        private int m_anchor, m_caret;
        private bool m_syncing, m_fromBox;
        private readonly List<TextRange> m_dirty = new List<TextRange>();
        /// <summary>The marks coloured in the text box: their ranges and colours.</summary>
        private readonly List<(TextRange Range, Color Fore, Color Back)> m_marked = new List<(TextRange Range, Color Fore, Color Back)>();
        private List<IToken> m_tokensBefore = new List<IToken>();
        private bool m_recolorQueued, m_coloring;
        private int m_suspendPainting;
        private char m_typedChar;
        private Keys m_keyData;
        private bool m_indicatorMarginVisible = true, m_lineNumberMarginVisible;
        private WordWrapType m_wordWrap;
        private ScrollBarType m_scrollBarType = ScrollBarType.Both;
        private readonly Dictionary<FontStyle, Font> m_fonts = new Dictionary<FontStyle, Font>();
        private readonly Dictionary<float, Font> m_tabFonts = new Dictionary<float, Font>();

        /// <summary>Mono's text box's document, its way to set where the selection starts without scrolling to
        /// it, and to put off measuring formatted lines until the formatting is done.</summary>
        private const System.Reflection.BindingFlags MonoInternal = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        private static readonly System.Reflection.FieldInfo s_boxDocument = typeof(TextBoxBase).GetField("document", MonoInternal);
        private static readonly System.Reflection.MethodInfo s_setSelectionStart = s_boxDocument?.FieldType.GetMethod("SetSelectionStart", MonoInternal, null, new[] { typeof(int), typeof(bool) }, null);
        private static readonly System.Reflection.MethodInfo s_suspendRecalc = s_boxDocument?.FieldType.GetMethod("SuspendRecalc", MonoInternal);
        private static readonly System.Reflection.MethodInfo s_resumeRecalc = s_boxDocument?.FieldType.GetMethod("ResumeRecalc", MonoInternal);
        private static readonly System.Reflection.MethodInfo s_recalculate = s_boxDocument?.FieldType.GetMethod("RecalculateDocument", MonoInternal, null, new[] { typeof(Graphics), typeof(int), typeof(int), typeof(bool) }, null);
        private static readonly System.Reflection.MethodInfo s_getLine = s_boxDocument?.FieldType.GetMethod("GetLine", MonoInternal);
        private static readonly System.Reflection.PropertyInfo s_lineCount = s_boxDocument?.FieldType.GetProperty("Lines", MonoInternal);
        private static readonly System.Reflection.MethodInfo s_calculateScrollBars = typeof(TextBoxBase).GetMethod("CalculateScrollBars", MonoInternal);
        private static readonly System.Reflection.MethodInfo s_streamline = s_getLine?.ReturnType.GetMethod("Streamline", MonoInternal);
        /// <summary>Its caret's line and place there, a line's length before its break and its number, and its way to put the caret on a line
        /// and the selection to it.</summary>
        private static readonly System.Reflection.PropertyInfo s_caretLine = s_boxDocument?.FieldType.GetProperty("CaretLine", MonoInternal);
        private static readonly System.Reflection.PropertyInfo s_caretPosition = s_boxDocument?.FieldType.GetProperty("CaretPosition", MonoInternal);
        private static readonly System.Reflection.MethodInfo s_lineLength = s_getLine?.ReturnType.GetMethod("TextLengthWithoutEnding", MonoInternal);
        private static readonly System.Reflection.FieldInfo s_lineNo = s_getLine?.ReturnType.GetField("line_no", MonoInternal);
        private static readonly System.Reflection.MethodInfo s_positionCaret = s_getLine == null ? null : s_boxDocument.FieldType.GetMethod("PositionCaret", MonoInternal, null, new[] { s_getLine.ReturnType, typeof(int) }, null);
        private static readonly System.Reflection.MethodInfo s_selectionToCaret = s_boxDocument?.FieldType.GetMethod("SetSelectionToCaret", MonoInternal);

        /// <summary>
        /// Mono's text box, once a line in its font measured otherwise than its characters one by
        /// one (a tab after text does), places each character by measuring the line up to it and
        /// then adds every tab's width again: text after a tab and a change of colour stood a tab
        /// too far. With its measuring tab stops 1 pixel apart, a tab is counted (nearly) once.
        /// </summary>
        static SyntaxEditor()
        {
            var renderer = typeof(Control).Assembly.GetType("System.Windows.Forms.TextBoxTextRenderer");
            var format = renderer?.GetField("sf_nonprinting", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.GetValue(null) as StringFormat;
            format?.SetTabStops(0, new float[] { 1 });
        }

        public SyntaxEditor()
        {
            m_box = new EditorTextBox(this) { Dock = DockStyle.Fill };
            m_margin = new MarginControl(this) { Dock = DockStyle.Left };
            Controls.Add(m_box);
            Controls.Add(m_margin);
            SelectedView = new EditorView(this);
            Caret = new Caret(this);
            IntelliPrompt = new IntelliPrompt(this);
            PrintSettings = new PrintSettings(this);
            ColumnGuides = new ColumnGuideCollection();
            Renderer = new VisualStudio2005SyntaxEditorRenderer();
            base.Font = new Font(FontFamily.GenericMonospace, 10f);
            m_box.Font = base.Font;
            DefaultContextMenuEnabled = true;
            CutCopyBlankLineWhenNoSelection = true;
            Document = new Document();
            UpdateMarginWidth();
        }

        /// <summary>Images of code elements (classes, methods, fields ...) for member lists.</summary>
        public static ImageList ReflectionImageList
        {
            get
            {
                if (s_reflectionImages == null)
                {
                    s_reflectionImages = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
                    var colors = new[] { Color.Goldenrod, Color.MediumPurple, Color.SteelBlue, Color.SeaGreen, Color.IndianRed, Color.DarkCyan, Color.Gray, Color.Olive };
                    for (int i = 0; i < 60; i++)
                    {
                        var bmp = new Bitmap(16, 16);
                        using (var g = Graphics.FromImage(bmp))
                        using (var b = new SolidBrush(colors[i % colors.Length]))
                            g.FillRectangle(b, 3 + i / 8 % 3, 4, 9, 8);
                        s_reflectionImages.Images.Add(bmp);
                    }
                }
                return s_reflectionImages;
            }
        }

        public EditorView SelectedView { get; }
        public Caret Caret { get; }
        public IntelliPrompt IntelliPrompt { get; }
        public PrintSettings PrintSettings { get; }
        public ColumnGuideCollection ColumnGuides { get; }
        public SyntaxEditorRenderer Renderer { get; set; }
        public SyntaxEditorRenderer RendererResolved { get { return Renderer ?? (Renderer = new VisualStudio2005SyntaxEditorRenderer()); } }
        public bool CurrentLineHighlightingVisible { get; set; }
        public bool BracketHighlightingVisible { get; set; }
        public bool WhitespaceSpacesVisible { get; set; }
        public bool WhitespaceTabsVisible { get; set; }
        public bool WhitespaceLineEndsVisible { get; set; }
        public bool CutCopyBlankLineWhenNoSelection { get; set; }
        public bool AllowDrag { get; set; }
        public bool OverwriteMode { get; set; }
        public bool UnicodeEnabled { get; set; } = true;
        public bool UseDisabledRenderingForReadOnlyMode { get; set; }
        public bool ContentDividersVisible { get; set; }
        public bool UserMarginVisible { get; set; }
        public int UserMarginWidth { get; set; }
        public SyntaxEditorSplitType SplitType { get; set; }
        public bool HideSelection { get { return m_box.HideSelection; } set { m_box.HideSelection = value; } }
        /// <summary>The frame drawn around the editor; the text itself shows without one.</summary>
        public BorderStyle BorderStyle { get; set; }
        /// <summary>Whether Tab is typed into the text (else it moves the focus).</summary>
        public bool AcceptsTab { get { return m_box.AcceptsTab; } set { m_box.AcceptsTab = value; } }
        /// <summary>Width of the blank margin before the text where a click selects lines.</summary>
        public int SelectionMarginWidth { get { return m_selectionMarginWidth; } set { m_selectionMarginWidth = value; UpdateMarginWidth(); } }
        private int m_selectionMarginWidth;
        public Font LineNumberMarginFont { get { return m_lineNumberFont ?? Font; } set { m_lineNumberFont = value; UpdateMarginWidth(); } }
        private Font m_lineNumberFont;

        /// <summary>Rebuilds the outlining nodes of the document from its tokens.</summary>
        public void RefreshOutlining()
        {
            if (m_document.Outlining.Mode == OutliningMode.Automatic) m_document.Outlining.Rebuild();
        }

        public bool DefaultContextMenuEnabled
        {
            get { return m_box.ContextMenuStrip != null && m_box.ContextMenuStrip == m_defaultMenu; }
            set { m_box.ContextMenuStrip = value ? (m_defaultMenu ?? (m_defaultMenu = CreateDefaultMenu())) : null; }
        }
        private ContextMenuStrip m_defaultMenu;

        public bool IndicatorMarginVisible { get { return m_indicatorMarginVisible; } set { m_indicatorMarginVisible = value; UpdateMarginWidth(); } }
        public bool LineNumberMarginVisible { get { return m_lineNumberMarginVisible; } set { m_lineNumberMarginVisible = value; UpdateMarginWidth(); } }

        public WordWrapType WordWrap
        {
            get { return m_wordWrap; }
            set { m_wordWrap = value; m_box.WordWrap = value != WordWrapType.None; }
        }

        public ScrollBarType ScrollBarType
        {
            get { return m_scrollBarType; }
            set
            {
                m_scrollBarType = value;
                m_box.ScrollBars = value == ScrollBarType.None ? RichTextBoxScrollBars.None : value == ScrollBarType.Horizontal ? RichTextBoxScrollBars.ForcedHorizontal
                    : value == ScrollBarType.Vertical ? RichTextBoxScrollBars.ForcedVertical : RichTextBoxScrollBars.Both;
            }
        }

        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                if (m_box == null) return;
                m_box.Font = value;
                m_fonts.Clear();
                m_tabFonts.Clear();
                UpdateMarginWidth();
                Recolor(true);
            }
        }

        public override Color BackColor { get { return m_box?.BackColor ?? base.BackColor; } set { if (m_box != null) m_box.BackColor = value; else base.BackColor = value; } }

        /// <summary>The document's text.</summary>
        public override string Text { get { return m_document?.Text ?? string.Empty; } set { if (m_document != null) m_document.Text = value ?? string.Empty; } }

        public event DocumentModificationEventHandler DocumentTextChanged;
        public event SelectionEventHandler SelectionChanged;
        public event EditorViewMouseEventHandler ViewMouseDown;
        public event EditorViewMouseEventHandler ViewMouseUp;
        public event EditorViewMouseEventHandler ViewMouseHover;
        public event EditorViewMouseEventHandler ViewMouseMove;
        public event EditorViewEventHandler ViewVerticalScroll;
        public event KeyTypingEventHandler KeyTyping;
        public event KeyTypedEventHandler KeyTyped;
        public event CancelEventHandler IntelliPromptMemberListClosed;
        public event IncrementalSearchEventHandler IncrementalSearch;
        public event EventHandler DocumentChanged;

        // ---- the document ----

        public Document Document
        {
            get { return m_document; }
            set
            {
                if (value == null || value == m_document) return;
                if (m_document != null)
                {
                    m_document.TextChanging -= Document_TextChanging;
                    m_document.TextChanged -= Document_TextChanged;
                    m_document.IndicatorsChanged -= Document_IndicatorsChanged;
                    m_document.ReadOnlyChanged -= Document_ReadOnlyChanged;
                    m_document.ModifiedChanged -= Outlining_Changed;
                    m_document.Outlining.Changed -= Outlining_Changed;
                }
                m_document = value;
                m_document.TextChanging += Document_TextChanging;
                m_document.TextChanged += Document_TextChanged;
                m_document.IndicatorsChanged += Document_IndicatorsChanged;
                m_document.ReadOnlyChanged += Document_ReadOnlyChanged;
                // A change of the modified state shows only in the margin's line marks.
                m_document.ModifiedChanged += Outlining_Changed;
                m_document.Outlining.Changed += Outlining_Changed;
                m_syncing = true;
                try { m_box.Text = m_document.Text; m_box.ReadOnly = m_document.ReadOnly; }
                finally { m_syncing = false; }
                m_anchor = m_caret = 0;
                m_marked.Clear();
                MarkDirty(0, m_document.Length);
                DocumentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Document_ReadOnlyChanged(object sender, EventArgs e) { m_box.ReadOnly = m_document.ReadOnly; }
        private void Document_IndicatorsChanged(object sender, TextRangeEventArgs e) { MarkDirty(e.TextRange.FirstOffset, e.TextRange.LastOffset); m_margin.Invalidate(); }
        private void Outlining_Changed(object sender, EventArgs e) { m_margin.Invalidate(); }

        private void Document_TextChanging(object sender, DocumentModificationEventArgs e) { m_tokensBefore = m_document.Tokens.Cast<IToken>().ToList(); }

        private void Document_TextChanged(object sender, DocumentModificationEventArgs e)
        {
            var mod = e.Modification;
            if (!m_fromBox) PushToBox(mod);
            // Text still to colour and the marks coloured move with the change; the changed text is coloured from the token
            // before it (the tokens before that are as before) up to where the tokens are as before.
            for (int i = 0; i < m_dirty.Count; i++)
                m_dirty[i] = new TextRange(SpanIndicator.ShiftOffset(m_dirty[i].FirstOffset, mod, true), SpanIndicator.ShiftOffset(m_dirty[i].LastOffset, mod, true));
            m_marked.RemoveAll(m => m.Range.LastOffset > mod.Offset && m.Range.FirstOffset < mod.DeletionEndOffset);
            for (int i = 0; i < m_marked.Count; i++)
                m_marked[i] = (new TextRange(SpanIndicator.ShiftOffset(m_marked[i].Range.FirstOffset, mod, true), SpanIndicator.ShiftOffset(m_marked[i].Range.LastOffset, mod, false)), m_marked[i].Fore, m_marked[i].Back);
            int before = m_document.Tokens.IndexOf(Math.Max(0, mod.Offset - 1));
            MarkDirty(before >= 0 ? Math.Min(m_document.Tokens[before].StartOffset, mod.Offset) : m_document.Lines[m_document.Lines.IndexOf(mod.Offset)].StartOffset, ChangedTokensEnd(mod));
            UpdateMarginWidth();
            m_margin.Invalidate();
            OnDocumentTextChanged(e);
            // Text is the document's text: a change to it is a change of Text.
            OnTextChanged(EventArgs.Empty);
        }

        protected virtual void OnDocumentTextChanged(DocumentModificationEventArgs e) { DocumentTextChanged?.Invoke(this, e); }

        /// <summary>Applies a change made to the document (not by typing) to the text box.</summary>
        private void PushToBox(DocumentModification mod)
        {
            m_syncing = true;
            bool ro = m_box.ReadOnly;
            try
            {
                m_box.ReadOnly = false;
                bool whole = mod.Offset == 0 && mod.DeletedLength == m_box.TextLength;
                // Mono's box, its text set anew while scrolled sideways, scrolls back and draws before it moves its selection
                // to the new text: a selection (a table's expression typed over) was drawn from the old line's places on the
                // new line, past its end (IndexOutOfRangeException in Document.Draw). The selection is emptied first.
                if (whole)
                {
                    m_box.Select(0, 0);
                    m_box.Text = mod.InsertedText;
                }
                else
                {
                    m_box.Select(mod.Offset, mod.DeletedLength);
                    // Mono's box fails replacing a selection with several lines: remove, then insert.
                    if (mod.DeletedLength > 0) { m_box.SelectedText = string.Empty; m_box.Select(mod.Offset, 0); }
                    m_box.SelectedText = mod.InsertedText;
                    // Mono's box, inserting line breaks, leaves the lines after them drawn where they were.
                    if (mod.InsertedText.IndexOf('\n') >= 0) m_box.Invalidate();
                }
                if (m_box.TextLength != m_document.Length || m_box.Text != m_document.Text) m_box.Text = m_document.Text;
                int a = SpanIndicator.ShiftOffset(m_anchor, mod, true);
                int c = SpanIndicator.ShiftOffset(m_caret, mod, true);
                if (mod.Type == DocumentModificationType.Undo || mod.Type == DocumentModificationType.Redo) a = c = mod.InsertionEndOffset;
                // New text set as a whole (a file loaded) starts with the caret at its top, as a new document does.
                if (whole && mod.Type == DocumentModificationType.Programmatic) a = c = 0;
                SelectBox(a, c);
            }
            finally
            {
                m_box.ReadOnly = ro;
                m_syncing = false;
            }
        }

        /// <summary>Takes a change typed in the text box into the document.</summary>
        private void PullFromBox()
        {
            string now = m_box.Text.Replace("\r\n", "\n");
            string old = m_document.Text;
            if (now == old) return;
            int prefix = 0, max = Math.Min(now.Length, old.Length);
            while (prefix < max && now[prefix] == old[prefix]) prefix++;
            int suffix = 0;
            while (suffix < max - prefix && now[now.Length - 1 - suffix] == old[old.Length - 1 - suffix]) suffix++;
            string inserted = now.Substring(prefix, now.Length - prefix - suffix);
            var type = inserted.Length == 0 ? DocumentModificationType.Delete : inserted.Length == 1 ? DocumentModificationType.Typing : DocumentModificationType.Paste;
            m_fromBox = true;
            try
            {
                if (!m_document.ReplaceText(type, new TextRange(prefix, old.Length - suffix), inserted))
                {
                    m_syncing = true;
                    try { m_box.Text = m_document.Text; } finally { m_syncing = false; }
                }
            }
            finally { m_fromBox = false; }
            ReadSelectionFromBox();
        }

        // ---- selection ----

        internal int CaretOffset { get { return Math.Min(m_caret, m_document.Length); } }
        internal int SelectionAnchor { get { return Math.Min(m_anchor, m_document.Length); } }

        /// <summary>Selects from anchor to caret (either order).</summary>
        internal void SetSelection(int anchor, int caret)
        {
            int len = m_document.Length;
            anchor = Math.Max(0, Math.Min(anchor, len));
            caret = Math.Max(0, Math.Min(caret, len));
            SelectedView.Selection.RaiseChanging();
            bool syncing = m_syncing;
            m_syncing = true;
            try { SelectBox(anchor, caret); } finally { m_syncing = syncing; }
            OnSelectionChanged();
        }

        private void SelectBox(int anchor, int caret)
        {
            m_anchor = anchor;
            m_caret = caret;
            m_box.Select(Math.Min(anchor, caret), Math.Abs(caret - anchor));
        }

        private void ReadSelectionFromBox()
        {
            // Mono's SelectionLength counts each line break twice: the selected text is as long as the document's.
            int s = m_box.SelectionStart, l = m_box.SelectedText.Length;
            if (Math.Min(m_anchor, m_caret) == s && Math.Abs(m_caret - m_anchor) == l) return;
            if (l == 0) m_anchor = m_caret = s;
            else if (m_anchor == s) m_caret = s + l;
            else if (m_anchor == s + l) m_caret = s;
            else { m_anchor = s; m_caret = s + l; }
        }

        private void OnSelectionChanged()
        {
            if (IntelliPrompt.MemberList.Visible) IntelliPrompt.MemberList.UpdateSelection();
            m_margin.Invalidate();
            SelectionChanged?.Invoke(this, new SelectionEventArgs(SelectedView.Selection, Caret.DocumentPosition));
        }

        // ---- geometry ----

        /// <summary>Bounds of the character at an offset in this control's client coordinates.</summary>
        internal Rectangle GetCharacterBounds(int offset)
        {
            offset = Math.Max(0, Math.Min(offset, m_document.Length));
            Point p;
            if (offset < m_box.TextLength) p = m_box.GetPositionFromCharIndex(offset);
            else if (offset > 0)
            {
                p = m_box.GetPositionFromCharIndex(offset - 1);
                if (m_document[offset - 1] == '\n') p = new Point(0, p.Y + LineHeight);
                else p.X += TextRenderer.MeasureText(m_document.GetSubstring(offset - 1, 1), m_box.Font).Width / 2;
            }
            else p = Point.Empty;
            int w = TextRenderer.MeasureText("M", m_box.Font, Size.Empty, TextFormatFlags.NoPadding).Width;
            return new Rectangle(p.X + m_box.Left, p.Y + m_box.Top, Math.Max(1, w), LineHeight);
        }

        internal int LineHeight { get { return m_box.Font.Height; } }

        /// <summary>The room of the indicator margin (its glyphs), none while it is hidden.</summary>
        private int IndicatorMarginWidth { get { return m_indicatorMarginVisible ? 20 : 0; } }

        internal int OffsetAt(Point clientPoint)
        {
            return Math.Min(m_document.Length, m_box.GetCharIndexFromPosition(new Point(clientPoint.X - m_box.Left, clientPoint.Y - m_box.Top)));
        }

        internal int FirstVisibleOffset { get { return m_box.GetCharIndexFromPosition(new Point(1, 1)); } }

        internal int LastVisibleOffset
        {
            get { return Math.Min(m_document.Length, m_box.GetCharIndexFromPosition(new Point(m_box.ClientSize.Width - 1, m_box.ClientSize.Height - 1)) + 1); }
        }

        internal int VisibleLineCount { get { return Math.Max(1, m_box.ClientSize.Height / Math.Max(1, LineHeight)); } }

        internal void ScrollTo(int offset, bool center)
        {
            bool syncing = m_syncing;
            m_syncing = true;
            try
            {
                int line = m_document.Lines.IndexOf(offset);
                if (center) ScrollLineToTop(Math.Max(0, line - VisibleLineCount / 2));
                m_box.Select(offset, 0);
                m_box.ScrollToCaret();
                SelectBox(m_anchor, m_caret);
            }
            finally { m_syncing = syncing; }
        }

        internal void ScrollLineToTop(int line)
        {
            bool syncing = m_syncing;
            m_syncing = true;
            try
            {
                var doc = m_document;
                line = Math.Max(0, Math.Min(line, doc.Lines.Count - 1));
                int target = Math.Min(doc.Lines.Count - 1, line + VisibleLineCount - 1);
                m_box.Select(doc.Lines[doc.Lines.Count - 1].StartOffset, 0);
                m_box.ScrollToCaret();
                m_box.Select(doc.Lines[line].StartOffset, 0);
                m_box.ScrollToCaret();
                SelectBox(m_anchor, m_caret);
            }
            finally { m_syncing = syncing; }
            m_margin.Invalidate();
        }

        /// <summary>What is under a point (client coordinates).</summary>
        public SyntaxEditorHitTestResult HitTest(Point location)
        {
            bool inMargin = location.X < m_margin.Width && m_margin.Visible, onFold = false;
            int offset = OffsetAt(new Point(Math.Max(location.X, m_box.Left), location.Y));
            var pos = m_document.OffsetToPosition(offset);
            if (inMargin)
            {
                int line = LineAtY(location.Y);
                if (line >= 0) { offset = m_document.Lines[line].StartOffset; pos = new DocumentPosition(line, 0); }
                // The fold box of the line's first outlining node, at the margin's right edge (as drawn).
                onFold = line >= 0 && m_indicatorMarginVisible && location.X >= m_margin.Width - 13 && FoldAt(line) != null;
            }
            var docLine = m_document.Lines[pos.Line];
            int ti = m_document.Tokens.IndexOf(offset);
            // Past the end of a line or below the text no token is hit.
            if (ti >= 0 && (offset >= m_document.Tokens[ti].EndOffset || m_document[offset] == '\n')) ti = -1;
            return new SyntaxEditorHitTestResult(onFold ? SyntaxEditorHitTestTarget.OutliningMarginArea : inMargin ? SyntaxEditorHitTestTarget.IndicatorMarginArea : SyntaxEditorHitTestTarget.Text,
                offset, docLine, ti, ti >= 0 ? m_document.Tokens[ti] : null, pos);
        }

        /// <summary>The first outlining node that starts on the line (null: none), whose box the margin shows.</summary>
        private OutliningNode FoldAt(int line)
        {
            return m_document.Outlining.RootNode.Descendants().FirstOrDefault(n => m_document.Lines.IndexOf(n.StartOffset) == line);
        }

        internal int LineAtY(int y)
        {
            int first = m_document.Lines.IndexOf(FirstVisibleOffset);
            for (int i = first; i < m_document.Lines.Count; i++)
            {
                int top = m_box.GetPositionFromCharIndex(m_document.Lines[i].StartOffset).Y + m_box.Top;
                if (y >= top && y < top + LineHeight) return i;
                if (top > y) break;
            }
            return -1;
        }

        private void UpdateMarginWidth()
        {
            if (m_margin == null) return;
            int w = IndicatorMarginWidth + (UserMarginVisible ? UserMarginWidth : 0) + m_selectionMarginWidth;
            if (m_lineNumberMarginVisible && m_document != null)
                w += TextRenderer.MeasureText(m_document.Lines.Count.ToString() + "0", LineNumberMarginFont).Width;
            m_margin.Width = w;
            m_margin.Visible = w > 0;
        }

        // ---- colouring ----

        private void MarkDirty(int from, int to)
        {
            if (to > from && !m_dirty.Exists(r => r.Contains(new TextRange(from, to)))) m_dirty.Add(new TextRange(from, to));
            if (m_recolorQueued || !m_box.IsHandleCreated) return;
            m_recolorQueued = true;
            m_box.BeginInvoke(new MethodInvoker(() => { m_recolorQueued = false; Recolor(false); }));
        }

        /// <summary>The end of what a change altered of the tokens: the tokens after it that are as before
        /// (moved by the change) keep their colours.</summary>
        private int ChangedTokensEnd(DocumentModification mod)
        {
            var now = m_document.Tokens;
            int shift = mod.InsertedLength - mod.DeletedLength, i = m_tokensBefore.Count - 1, j = now.Count - 1;
            for (; i >= 0 && j >= 0; i--, j--)
            {
                IToken was = m_tokensBefore[i], t = now[j];
                if (was.EndOffset + shift != t.EndOffset || was.Key != t.Key || was.LexicalState != t.LexicalState) break;
                // The token that holds the change is as before after it.
                if (was.StartOffset < mod.DeletionEndOffset) return mod.InsertionEndOffset;
                if (was.StartOffset + shift != t.StartOffset) break;
            }
            return Math.Max(mod.InsertionEndOffset, j >= 0 ? now[j].EndOffset : 0);
        }

        /// <summary>Colours the dirty text that is visible (all: the whole visible text). Text out of sight is
        /// coloured once it shows.</summary>
        internal void Recolor(bool all)
        {
            if (all) m_dirty.Add(new TextRange(0, m_document.Length));
            // While the box's text or selection is set (which scrolls it), the colouring waits its turn.
            if (m_syncing) { MarkDirty(0, 0); return; }
            if (m_dirty.Count == 0 || m_suspendPainting > 0 || m_coloring || !m_box.IsHandleCreated) return;
            int first = m_document.Lines[m_document.Lines.IndexOf(FirstVisibleOffset)].StartOffset;
            int last = m_document.Lines[m_document.Lines.IndexOf(LastVisibleOffset)].EndOffset;
            var dirty = m_dirty.ToArray();
            m_dirty.Clear();
            m_coloring = true;
            m_box.Built = m_box.Text;
            // The lines are measured once for all the ranges coloured: each range measured its line again, which took
            // the most time on a long line whose many marks are all set again after each key.
            var boxDocument = s_boxDocument?.GetValue(m_box);
            s_suspendRecalc?.Invoke(boxDocument, null);
            try
            {
                foreach (var r in dirty)
                {
                    // A mark set again as it was (the parse sets them all again after each key) is coloured already.
                    if (IsColoured(r)) continue;
                    if (r.FirstOffset < first) m_dirty.Add(new TextRange(r.FirstOffset, Math.Min(r.LastOffset, first)));
                    if (r.LastOffset > last) m_dirty.Add(new TextRange(Math.Max(r.FirstOffset, last), r.LastOffset));
                    ColorRange(Math.Max(r.FirstOffset, first), Math.Min(r.LastOffset, last));
                }
            }
            finally { s_resumeRecalc?.Invoke(boxDocument, new object[] { true }); m_coloring = false; m_box.Built = null; }
        }

        /// <summary>Whether the range is that of one mark alone, coloured in the box as it is now.</summary>
        private bool IsColoured(TextRange range)
        {
            var on = IndicatorsIn(range).ToList();
            if (on.Count != 1 || on[0].TextRange.Normalized != range) return false;
            var r = on[0].Resolve();
            return m_marked.Contains((range, r.ForeColor, r.BackColor));
        }

        /// <summary>The marks shown over the range: those of the visible layers, then the line marks.</summary>
        private IEnumerable<SpanIndicator> IndicatorsIn(TextRange range)
        {
            return m_document.SpanIndicatorLayers.Cast<SpanIndicatorLayer>().Where(l => l.Visible).SelectMany(l => l.GetIndicatorsForTextRange(range))
                .Concat(m_document.LineIndicators.Cast<LineIndicator>().Where(i => i.TextRange.OverlapsWith(range)));
        }

        private Font FontFor(FontStyle style)
        {
            if (!m_fonts.TryGetValue(style, out var f)) m_fonts[style] = f = new Font(m_box.Font, style);
            return f;
        }

        private void ColorRange(int start, int end)
        {
            if (end <= start) return;
            bool syncing = m_syncing;
            m_syncing = true;
            SetRedraw(false);
            // Mono's box measures a line anew at each format and takes the widest of the lines it just measured
            // for its width: a shorter line formatted last narrowed it, which scrolled the view sideways. The
            // lines are measured once, at the end, and the width taken from all lines.
            var boxDocument = s_boxDocument?.GetValue(m_box);
            s_suspendRecalc?.Invoke(boxDocument, null);
            s_recalculate?.Invoke(boxDocument, new object[] { null, 0, int.MaxValue, true });
            try
            {
                var lang = m_document.Language;
                FormatRange(start, end, () =>
                {
                    m_box.SelectionColor = m_box.ForeColor;
                    m_box.SelectionBackColor = m_box.BackColor;
                    m_box.SelectionFont = m_box.Font;
                });
                var tokens = m_document.Tokens;
                for (int i = Math.Max(0, tokens.IndexOf(start)); i < tokens.Count; i++)
                {
                    var t = tokens[i];
                    if (t.StartOffset >= end) break;
                    if (t.EndOffset <= start || t.Length == 0) continue;
                    // A bare line break has nothing to colour (and Mono's box fails on an empty line's one).
                    if (m_document.GetSubstring(t.StartOffset, t.Length).Trim('\r', '\n').Length == 0) continue;
                    var style = lang.GetHighlightingStyle(t);
                    if (style == null || (style.ForeColor.IsEmpty && style.BackColor.IsEmpty && style.Bold != ComponentModel.DefaultableBoolean.True && style.Italic != ComponentModel.DefaultableBoolean.True)) continue;
                    var fs = (style.Bold == ComponentModel.DefaultableBoolean.True ? FontStyle.Bold : 0) | (style.Italic == ComponentModel.DefaultableBoolean.True ? FontStyle.Italic : 0);
                    FormatRange(t.StartOffset, t.EndOffset, () =>
                    {
                        if (!style.ForeColor.IsEmpty) m_box.SelectionColor = style.ForeColor;
                        if (!style.BackColor.IsEmpty) m_box.SelectionBackColor = style.BackColor;
                        if (fs != FontStyle.Regular) m_box.SelectionFont = FontFor(fs);
                    });
                }
                // Mono's box draws a tab 8 spaces of its font wide: a tab's font has a space n/8 as wide,
                // n the columns to the next tab stop (every TabSize columns). A change before a tab alters n:
                // the tabs up to the end of the last line are set too.
                string text = m_document.GetSubstring(start, m_document.Lines[m_document.Lines.IndexOf(end)].EndOffset - start);
                for (int i = text.IndexOf('\t'); i >= 0; i = text.IndexOf('\t', i + 1))
                {
                    int from = m_document.Lines[m_document.Lines.IndexOf(start + i)].StartOffset, col = 0;
                    foreach (char c in m_document.GetSubstring(from, start + i - from)) col += c == '\t' ? m_document.TabSize - col % m_document.TabSize : 1;
                    float em = m_box.Font.Size * (m_document.TabSize - col % m_document.TabSize) / 8f;
                    if (!m_tabFonts.TryGetValue(em, out var f)) m_tabFonts[em] = f = new Font(m_box.Font.FontFamily, em, m_box.Font.Unit);
                    SelectQuietly(start + i, 1);
                    m_box.SelectionFont = f;
                }
                var range = new TextRange(start, end);
                // The marks under the text formatted above are coloured again below (if still there).
                int lo = tokens.Count > 0 ? Math.Min(start, tokens[Math.Max(0, tokens.IndexOf(start))].StartOffset) : start, hi = tokens.Count > 0 ? Math.Max(end, tokens[tokens.IndexOf(end - 1)].EndOffset) : end;
                m_marked.RemoveAll(m => m.Range.FirstOffset < hi && m.Range.LastOffset >= lo);
                foreach (SpanIndicator ind in IndicatorsIn(range)) ApplyIndicator(ind);
                // Mono's box, formatting text from where a piece of its format starts, leaves an empty piece there: a
                // line's pieces piled up with each colouring (hundreds a key on a long line), and each format walks them all.
                for (int l = m_box.GetLineFromCharIndex(start), lastLine = m_box.GetLineFromCharIndex(end); s_streamline != null && l <= lastLine; l++)
                    s_streamline.Invoke(s_getLine.Invoke(boxDocument, new object[] { l + 1 }), new object[] { s_lineCount.GetValue(boxDocument) });
            }
            finally
            {
                s_resumeRecalc?.Invoke(boxDocument, new object[] { true });
                // The caret is selected again, where the view is (the caret may be out of sight).
                SelectQuietly(Math.Min(m_anchor, m_caret), Math.Abs(m_caret - m_anchor));
                SetRedraw(true);
                m_syncing = syncing;
            }
        }

        /// <summary>Selects the text from..to line by line, leaving out the line breaks, and formats each
        /// piece: Mono's box, formatting over a line break again, leaves a mark past that line's end, and
        /// a click past the line's end then lands on the next line.</summary>
        private void FormatRange(int from, int to, Action format)
        {
            to = Math.Min(to, m_document.Length);
            while (from < to)
            {
                int end = from;
                while (end < to && m_document[end] != '\n') end++;
                if (end > from) { SelectQuietly(from, end - from); format(); }
                from = end + 1;
            }
        }

        /// <summary>Selects text to colour. Mono's Select scrolls the box to it (moving the drawn text, then back,
        /// for each token of a line scrolled sideways); its document's selection start and SelectionLength do not.</summary>
        private void SelectQuietly(int start, int length)
        {
            if (s_setSelectionStart == null) { m_box.Select(start, length); return; }
            s_setSelectionStart.Invoke(s_boxDocument.GetValue(m_box), new object[] { start, false });
            m_box.SelectionLength = length;
        }

        private void ApplyIndicator(SpanIndicator ind)
        {
            var r = ind.Resolve();
            if (r.ForeColor.IsEmpty && r.BackColor.IsEmpty) return;
            m_marked.Add((ind.TextRange.Normalized, r.ForeColor, r.BackColor));
            FormatRange(ind.TextRange.FirstOffset, ind.TextRange.LastOffset, () =>
            {
                // A fore colour chosen to stand on a back colour is left out where the box draws
                // none (Mono), or the text would vanish (white on white).
                if (!r.ForeColor.IsEmpty && (r.BackColor.IsEmpty || Environment.OSVersion.Platform == PlatformID.Win32NT)) m_box.SelectionColor = r.ForeColor;
                if (!r.BackColor.IsEmpty) m_box.SelectionBackColor = r.BackColor;
            });
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        private void SetRedraw(bool on)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || !m_box.IsHandleCreated) return;
            SendMessage(m_box.Handle, 0x000B, on ? (IntPtr)1 : IntPtr.Zero, IntPtr.Zero);
            if (on) m_box.Invalidate();
        }

        /// <summary>Measures all lines of the text box. Mono's box, changing text, takes the widest of the lines it
        /// just measured for its width: a change to a narrower line took the horizontal scroll bar away until the text
        /// was coloured, and the caret's line was scrolled to as if the bar were not there (hidden under it).
        /// Mono's box sets its vertical bar's page (LargeChange) to the view's height as it was before it shows or hides
        /// the horizontal bar: with the bar shown again the page was the height without it, and the vertical bar, resized
        /// as the window system answered or its arrow clicked, cut its value to that page and scrolled the last line under
        /// the bar. The bars are set once more, with the bar there.</summary>
        private void MeasureLines()
        {
            var boxDocument = s_boxDocument?.GetValue(m_box);
            s_suspendRecalc?.Invoke(boxDocument, null);
            s_recalculate?.Invoke(boxDocument, new object[] { null, 0, int.MaxValue, true });
            s_resumeRecalc?.Invoke(boxDocument, new object[] { true });
            s_calculateScrollBars?.Invoke(m_box, null);
        }

        public void SuspendPainting() { m_suspendPainting++; }

        public void ResumePainting()
        {
            if (m_suspendPainting > 0 && --m_suspendPainting == 0) Recolor(false);
        }

        // ---- printing ----

        public void Print(bool showDialog) { Print(showDialog, true); }

        public void Print(bool showDialog, bool useExtendedDialog)
        {
            var doc = PrintSettings.PrintDocument;
            // Mono's print preview leaves its controller on the document, which then neither prints
            // nor previews again: each use sets its own.
            doc.PrintController = new StandardPrintController();
            if (showDialog)
            {
                using (var d = new PrintDialog { Document = doc, UseEXDialog = useExtendedDialog })
                    if (d.ShowDialog(FindForm()) != DialogResult.OK) return;
            }
            doc.Print();
        }

        public void PrintPreview()
        {
            PrintSettings.PrintDocument.PrintController = null;
            using (var d = new PrintPreviewDialog { Document = PrintSettings.PrintDocument }) d.ShowDialog(FindForm());
        }

        // ---- events from the parts ----

        internal void OnIntelliPromptMemberListClosed(CancelEventArgs e) { IntelliPromptMemberListClosed?.Invoke(this, e); }
        internal void OnIncrementalSearch(IncrementalSearchEventArgs e) { IncrementalSearch?.Invoke(this, e); }

        protected virtual void OnKeyTyping(KeyTypingEventArgs e)
        {
            m_document.Language.RaiseKeyTyping(this, e);
            KeyTyping?.Invoke(this, e);
        }

        protected virtual void OnKeyTyped(KeyTypedEventArgs e)
        {
            m_document.Language.RaiseKeyTyped(this, e);
            KeyTyped?.Invoke(this, e);
        }

        protected virtual void OnViewMouseDown(EditorViewMouseEventArgs e) { ViewMouseDown?.Invoke(this, e); }
        protected virtual void OnViewMouseUp(EditorViewMouseEventArgs e) { ViewMouseUp?.Invoke(this, e); }
        protected virtual void OnViewMouseHover(EditorViewMouseEventArgs e) { ViewMouseHover?.Invoke(this, e); }
        protected virtual void OnViewMouseMove(EditorViewMouseEventArgs e) { ViewMouseMove?.Invoke(this, e); }

        private EditorViewMouseEventArgs ViewArgs(Control source, MouseEventArgs e)
        {
            var p = new Point(e.X + source.Left, e.Y + source.Top);
            return new EditorViewMouseEventArgs(SelectedView, new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta), HitTest(p));
        }

        /// <summary>Tab is the text's while AcceptsTab; a subclass may refuse it (asked by the text box, as Windows Forms asks).</summary>
        protected override bool IsInputKey(Keys keyData) { return (keyData & Keys.KeyCode) == Keys.Tab ? AcceptsTab : base.IsInputKey(keyData); }

        private bool HandleKey(Keys keyData)
        {
            if (IntelliPrompt.MemberList.ProcessKey(keyData)) return true;
            if (keyData == Keys.Escape && IntelliPrompt.ParameterInfo.Visible) { IntelliPrompt.ParameterInfo.Hide(); return true; }
            if (keyData == Keys.Escape && SelectedView.FindReplace.IncrementalSearch.IsActive) { SelectedView.FindReplace.IncrementalSearch.Stop(); return true; }
            var view = SelectedView;
            switch (keyData)
            {
                case Keys.Control | Keys.Z: m_document.UndoRedo.Undo(); return true;
                case Keys.Control | Keys.Y:
                case Keys.Control | Keys.Shift | Keys.Z: m_document.UndoRedo.Redo(); return true;
                case Keys.Control | Keys.C:
                case Keys.Control | Keys.Insert: view.CopyToClipboard(); return true;
                case Keys.Control | Keys.X:
                case Keys.Shift | Keys.Delete: view.CutToClipboard(); return true;
                case Keys.Control | Keys.V:
                case Keys.Shift | Keys.Insert: view.PasteFromClipboard(); return true;
                case Keys.Control | Keys.A: view.Selection.SelectAll(); return true;
                case Keys.Insert: OverwriteMode = !OverwriteMode; return true;
                case Keys.Control | Keys.Space:
                    // Types no text; the language hears the key typed (Ctrl+Space asks for completion).
                    var space = new KeyTypingEventArgs('\0', keyData);
                    OnKeyTyping(space);
                    if (!space.Cancel) OnKeyTyped(new KeyTypedEventArgs('\0', keyData));
                    return true;
                case Keys.Tab:
                case Keys.Shift | Keys.Tab:
                    if (!IsInputKey(keyData)) return false;
                    if (m_document.ReadOnly) return true;
                    if (keyData == (Keys.Shift | Keys.Tab)) { view.Outdent(); return true; }
                    if (view.Selection.Length > 0 && m_document.Lines.IndexOf(view.Selection.FirstOffset) != m_document.Lines.IndexOf(view.Selection.LastOffset)) { view.Indent(); return true; }
                    return TypeText('\t', keyData, m_document.AutoConvertTabsToSpaces ? new string(' ', m_document.TabSize - Caret.DocumentPosition.Character % m_document.TabSize) : "\t");
                case Keys.Enter:
                case Keys.Shift | Keys.Enter:
                    if (!m_document.Multiline) return false;
                    if (m_document.ReadOnly) return true;
                    var line = m_document.Lines[m_document.Lines.IndexOf(view.Selection.FirstOffset)];
                    var args = new SmartIndentEventArgs(line.IndentAmount);
                    m_document.Language.RaiseSmartIndent(this, args);
                    string indent = m_document.AutoConvertTabsToSpaces ? new string(' ', args.IndentAmount)
                        : new string('\t', args.IndentAmount / m_document.TabSize) + new string(' ', args.IndentAmount % m_document.TabSize);
                    // Within a line's leading white space the text after the caret keeps its own: the new line takes what stood before the caret.
                    int column = view.Selection.FirstOffset - line.StartOffset;
                    if (column < line.Text.Length - line.Text.TrimStart().Length) indent = line.Text.Substring(0, column);
                    return TypeText('\n', keyData, "\n" + indent);
            }
            return false;
        }

        /// <summary>Types text at the selection, raising KeyTyping (which may cancel) and KeyTyped.</summary>
        private bool TypeText(char c, Keys keyData, string text)
        {
            var typing = new KeyTypingEventArgs(c, keyData);
            OnKeyTyping(typing);
            if (typing.Cancel) return true;
            // Overwriting, a printable character takes the place of the one after the caret, not of a line break.
            if (OverwriteMode && c >= ' ' && SelectedView.Selection.Length == 0 && CaretOffset < m_document.Length && m_document[CaretOffset] != '\n') SetSelection(CaretOffset, CaretOffset + 1);
            SelectedView.ReplaceSelectedText(DocumentModificationType.Typing, text);
            OnKeyTyped(new KeyTypedEventArgs(c, keyData));
            return true;
        }

        private ContextMenuStrip CreateDefaultMenu()
        {
            var menu = new ContextMenuStrip();
            menu.Items.Add("Undo", null, (s, e) => m_document.UndoRedo.Undo());
            menu.Items.Add("Redo", null, (s, e) => m_document.UndoRedo.Redo());
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Cut", null, (s, e) => SelectedView.CutToClipboard());
            menu.Items.Add("Copy", null, (s, e) => SelectedView.CopyToClipboard());
            menu.Items.Add("Paste", null, (s, e) => SelectedView.PasteFromClipboard());
            menu.Items.Add("Delete", null, (s, e) => SelectedView.Delete());
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Select All", null, (s, e) => SelectedView.Selection.SelectAll());
            menu.Opening += (s, e) =>
            {
                menu.Items[0].Enabled = m_document.UndoRedo.CanUndo;
                menu.Items[1].Enabled = m_document.UndoRedo.CanRedo;
                menu.Items[3].Enabled = menu.Items[6].Enabled = !m_document.ReadOnly && SelectedView.Selection.Length > 0;
                menu.Items[5].Enabled = SelectedView.CanPaste;
            };
            return menu;
        }

        internal void FocusText() { m_box.Focus(); }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            m_box.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IntelliPrompt.MemberList.Abort();
                foreach (var f in m_fonts.Values) f.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>The text box that shows and edits the text.</summary>
        private sealed class EditorTextBox : RichTextBox
        {
            private readonly SyntaxEditor m_owner;

            public EditorTextBox(SyntaxEditor owner)
            {
                m_owner = owner;
                m_hover.Tick += (sender, e) => { m_hover.Stop(); if (IsHandleCreated) OnMouseHover(EventArgs.Empty); };
                AcceptsTab = true;
                WordWrap = false;
                DetectUrls = false;
                HideSelection = false;
                BorderStyle = BorderStyle.None;
                ScrollBars = RichTextBoxScrollBars.Both;
            }

            /// <summary>The box's text while it is coloured (which changes no text): Mono's box builds its
            /// whole text anew on each selection, for each token coloured.</summary>
            internal string Built;
            public override string Text { get { return Built ?? base.Text; } set { base.Text = value; } }

            protected override bool IsInputKey(Keys keyData)
            {
                if ((keyData & Keys.KeyCode) == Keys.Tab) return m_owner.IsInputKey(keyData);
                if ((keyData & Keys.KeyCode) == Keys.Enter) return m_owner.m_document.Multiline;
                return base.IsInputKey(keyData);
            }

            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                // Return types its line as its character comes (OnKeyPress), behind the characters typed before
                // it: Mono posts a key's character behind the key events it has read (as while it asks the clipboard).
                if ((keyData & ~Keys.Shift) == Keys.Enter && m_owner.m_document.Multiline && !m_owner.IntelliPrompt.MemberList.Visible) return false;
                // Tab types its tab behind them too, posted as Mono posts a character (Mono gives Tab no '\t' without an input method).
                if (keyData == Keys.Tab && m_owner.IsInputKey(keyData) && !m_owner.IntelliPrompt.MemberList.Visible) { BeginInvoke(new Action(() => m_owner.HandleKey(keyData))); return true; }
                if (m_owner.HandleKey(keyData)) return true;
                return base.ProcessCmdKey(ref msg, keyData);
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                m_owner.m_keyData = e.KeyData;
                m_owner.OnKeyDown(e);
                if (e.KeyData == Keys.Tab) e.Handled = true; // not typed by Mono's box here
                base.OnKeyDown(e);
            }

            protected override void OnKeyUp(KeyEventArgs e) { m_owner.OnKeyUp(e); base.OnKeyUp(e); }

            protected override void OnKeyPress(KeyPressEventArgs e)
            {
                m_owner.OnKeyPress(e);
                if (e.Handled) return;
                if (m_owner.SelectedView.FindReplace.IncrementalSearch.ProcessChar(e.KeyChar)) { e.Handled = true; return; }
                if (e.KeyChar == '\r' && m_owner.HandleKey(m_owner.m_keyData & Keys.Shift | Keys.Enter)) { e.Handled = true; return; }
                if (e.KeyChar < ' ' || m_owner.m_document.ReadOnly) { base.OnKeyPress(e); return; }
                if (m_owner.OverwriteMode) { e.Handled = m_owner.TypeText(e.KeyChar, m_owner.m_keyData, e.KeyChar.ToString()); return; }
                var typing = new KeyTypingEventArgs(e.KeyChar, m_owner.m_keyData);
                m_owner.OnKeyTyping(typing);
                if (typing.Cancel) { e.Handled = true; return; }
                m_owner.m_typedChar = e.KeyChar;
                base.OnKeyPress(e);
            }

            protected override void OnTextChanged(EventArgs e)
            {
                base.OnTextChanged(e);
                m_owner.MeasureLines();
                if (m_owner.m_syncing) return;
                m_owner.PullFromBox();
                char c = m_owner.m_typedChar;
                m_owner.m_typedChar = '\0';
                if (c != '\0') m_owner.OnKeyTyped(new KeyTypedEventArgs(c, m_owner.m_keyData));
                // Scrolled to with the bar there: the typed line shows above it.
                ScrollToCaret();
            }

            protected override void OnSelectionChanged(EventArgs e)
            {
                base.OnSelectionChanged(e);
                if (m_owner.m_syncing) return;
                OnItsLine();
                m_owner.ReadSelectionFromBox();
                m_owner.OnSelectionChanged();
            }

            /// <summary>Mono's box moves its caret by words (Ctrl+Left / Ctrl+Right, with Shift too) to the place past a line's
            /// break: drawn at the end of that line, it stood at the next line's start, where the text typed, deleted or cut
            /// went, and Undo then threw. That caret goes to the end of its line, or, moved over the break from there, to the
            /// next line's start; a selection keeps its anchor.</summary>
            private void OnItsLine()
            {
                object doc = s_boxDocument?.GetValue(this), line = s_caretLine?.GetValue(doc);
                if (line == null || s_selectionToCaret == null || s_lineNo == null) return;
                int end = (int)s_lineLength.Invoke(line, null), no = (int)s_lineNo.GetValue(line);
                if ((int)s_caretPosition.GetValue(doc) <= end) return;
                bool over = m_owner.m_caret == GetFirstCharIndexFromLine(no - 1) + end, empty = SelectionLength == 0;
                m_owner.m_syncing = true; // the caret put raises SelectionChanged again
                try
                {
                    s_positionCaret.Invoke(doc, over ? new[] { s_getLine.Invoke(doc, new object[] { no + 1 }), 0 } : new[] { line, end });
                    s_selectionToCaret.Invoke(doc, new object[] { empty });
                }
                finally { m_owner.m_syncing = false; }
            }

            protected override void OnVScroll(EventArgs e)
            {
                base.OnVScroll(e);
                m_owner.m_margin.Invalidate();
                m_owner.Recolor(false);
                m_owner.ViewVerticalScroll?.Invoke(m_owner, new EditorViewEventArgs(m_owner.SelectedView));
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                var args = m_owner.ViewArgs(this, e);
                m_owner.OnViewMouseDown(args);
                if (!args.Cancel) base.OnMouseDown(InText(e));
                // Mono raises no SelectionChanged for the selection a press sets, nor for the word or line a double or triple click
                // selects: the press's selection is taken here, and so a drag's anchor is where it started.
                OnSelectionChanged(EventArgs.Empty);
                m_owner.OnMouseDown(e);
            }

            /// <summary>Mono's box takes a point exactly at the right edge of a line's last character for the place past it (it
            /// weighs the point against the width after the line, never measured), and, when that character is a colour run of
            /// its own, a point on its right half for the place before it: the caret stood past the end of the text or on the
            /// next line, and Backspace joined the lines or, with the selected text and the selection's drawing, read past the
            /// line and threw. A point from the middle of that character to its right edge is taken a pixel past the line's
            /// end: the caret goes to the end of the line.</summary>
            private MouseEventArgs InText(MouseEventArgs e)
            {
                if (e.Button == MouseButtons.None) return e;
                int line = GetLineFromCharIndex(GetCharIndexFromPosition(new Point(0, e.Y))), next = GetFirstCharIndexFromLine(line + 1);
                int last = next < 0 ? TextLength : next - 1;
                if (last <= GetFirstCharIndexFromLine(line)) return e;
                int from = GetPositionFromCharIndex(last - 1).X, end = GetPositionFromCharIndex(last).X;
                return 2 * e.X >= from + end && e.X <= end ? new MouseEventArgs(e.Button, e.Clicks, end + 1, e.Y, e.Delta) : e;
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                m_owner.OnViewMouseUp(m_owner.ViewArgs(this, e));
                m_owner.OnMouseUp(e);
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(InText(e));
                m_owner.OnViewMouseMove(m_owner.ViewArgs(this, e));
                m_owner.OnMouseMove(e);
                ResetMouseEventArgs();
                // Mono raises MouseHover once per entry (ResetMouseEventArgs does not re-arm it):
                // each rest of the mouse is a hover.
                m_hover.Stop();
                m_hover.Start();
            }

            private readonly Timer m_hover = new Timer { Interval = SystemInformation.MouseHoverTime };

            protected override void OnMouseLeave(EventArgs e)
            {
                base.OnMouseLeave(e);
                m_hover.Stop();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing) m_hover.Dispose();
                base.Dispose(disposing);
            }

            protected override void OnMouseHover(EventArgs e)
            {
                base.OnMouseHover(e);
                var p = PointToClient(Control.MousePosition);
                m_owner.OnViewMouseHover(m_owner.ViewArgs(this, new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0)));
            }

            protected override void OnDoubleClick(EventArgs e) { base.OnDoubleClick(e); m_owner.OnDoubleClick(e); }
            protected override void OnEnter(EventArgs e) { base.OnEnter(e); }

            protected override void OnHandleCreated(EventArgs e)
            {
                base.OnHandleCreated(e);
                m_owner.MarkDirty(0, m_owner.m_document.Length);
            }

            protected override void OnResize(EventArgs e)
            {
                base.OnResize(e);
                m_owner.m_margin.Invalidate();
                if (IsHandleCreated) m_owner.Recolor(false);
            }
        }

        /// <summary>The margin left of the text: line numbers, indicator glyphs, changed-line marks.</summary>
        private sealed class MarginControl : Control
        {
            private readonly SyntaxEditor m_owner;

            public MarginControl(SyntaxEditor owner)
            {
                m_owner = owner;
                SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                var r = m_owner.RendererResolved;
                var doc = m_owner.m_document;
                var box = m_owner.m_box;
                using (var back = new SolidBrush(r.IndicatorMarginBackColor)) e.Graphics.FillRectangle(back, ClientRectangle);
                if (!box.IsHandleCreated) return;
                int lh = m_owner.LineHeight;
                int first = doc.Lines.IndexOf(m_owner.FirstVisibleOffset);
                int glyphX = m_owner.m_lineNumberMarginVisible ? Width - m_owner.IndicatorMarginWidth - m_owner.m_selectionMarginWidth : 0;
                var glyphs = new List<SpanIndicator>();
                foreach (SpanIndicatorLayer layer in doc.SpanIndicatorLayers) foreach (SpanIndicator i in layer) if (i.HasGlyph) glyphs.Add(i);
                foreach (LineIndicator i in doc.LineIndicators) if (i.HasGlyph) glyphs.Add(i);
                glyphs.Sort((a, b) => a.DisplayPriority.CompareTo(b.DisplayPriority));
                // The first outlining node of a line gets a box at the margin's edge: minus while expanded, plus collapsed.
                var folds = new Dictionary<int, OutliningNode>();
                foreach (var n in doc.Outlining.RootNode.Descendants())
                    if (!folds.ContainsKey(doc.Lines.IndexOf(n.StartOffset))) folds[doc.Lines.IndexOf(n.StartOffset)] = n;
                for (int line = first; line < doc.Lines.Count; line++)
                {
                    var dl = doc.Lines[line];
                    int y = box.GetPositionFromCharIndex(dl.StartOffset).Y + box.Top;
                    if (y > Height) break;
                    if (m_owner.m_lineNumberMarginVisible)
                        TextRenderer.DrawText(e.Graphics, (line + doc.AutoLineNumberingBase).ToString(), m_owner.LineNumberMarginFont, new Rectangle(0, y, glyphX - 2, lh), r.LineNumberMarginForeColor, TextFormatFlags.Right);
                    if (m_owner.m_indicatorMarginVisible)
                    {
                        var bounds = new Rectangle(glyphX + 2, y + Math.Max(0, (lh - 14) / 2), 14, Math.Min(14, lh));
                        foreach (var g in glyphs)
                            if (doc.Lines.IndexOf(g.TextRange.FirstOffset) == line)
                            {
                                // Mono's box draws no back colour: the marked line's colour shows here.
                                Color mark = g.Resolve().BackColor;
                                if (!mark.IsEmpty) using (var b = new SolidBrush(mark)) e.Graphics.FillRectangle(b, bounds);
                                g.DrawGlyph(e, bounds);
                            }
                        if (folds.TryGetValue(line, out var fold))
                        {
                            var mark = new Rectangle(Width - 13, y + Math.Max(0, (lh - 8) / 2), 8, 8);
                            e.Graphics.DrawRectangle(Pens.Gray, mark);
                            e.Graphics.DrawLine(Pens.Black, mark.Left + 2, mark.Top + 4, mark.Right - 2, mark.Top + 4);
                            if (!fold.Expanded) e.Graphics.DrawLine(Pens.Black, mark.Left + 4, mark.Top + 2, mark.Left + 4, mark.Bottom - 2);
                        }
                        if (doc.LineModificationMarkingEnabled && line < doc.LineMarks.Count && doc.LineMarks[line] != 0)
                            using (var b = new SolidBrush(doc.LineMarks[line] == 1 ? r.LineModificationMarkingUnsavedColor : r.LineModificationMarkingSavedColor))
                                e.Graphics.FillRectangle(b, Width - 3, y, 3, lh);
                    }
                }
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                // The margin is the editor's: a click on it leaves the keyboard in the text.
                m_owner.FocusText();
                var args = m_owner.ViewArgs(this, e);
                m_owner.OnViewMouseDown(args);
                // A click on a fold box expands or collapses the fold.
                if (!args.Cancel && args.HitTestResult.Target == SyntaxEditorHitTestTarget.OutliningMarginArea)
                    m_owner.FoldAt(args.HitTestResult.DocumentLine.Index).ToggleExpansion();
            }
        }
    }
}
