// A stand-in for the Actipro library's SyntaxEditor.Document (text, lines, undo/redo, read-only and
// modified state, tokens from the language, outlining, span and line indicators, file load/save),
// written from this program's callers. The text keeps '\n' as its only line terminator.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ActiproSoftware.SyntaxEditor
{
    public class Document : IDisposable, ISemanticParseDataTarget
    {
        private StringBuilder m_text = new StringBuilder();
        private bool m_modified, m_readOnly;
        private SyntaxLanguage m_language;
        internal readonly List<byte> LineMarks = new List<byte>(); // 0 none, 1 changed (unsaved), 2 changed and saved

        public Document()
        {
            Lines = new DocumentLineCollection(this);
            UndoRedo = new UndoRedoManager(this);
            Tokens = new TokenCollection(this);
            Outlining = new OutliningManager(this);
            SpanIndicatorLayers = new SpanIndicatorLayerCollection(this);
            LineIndicators = new LineIndicatorCollection(this);
            TabSize = 4;
            Multiline = true;
            LexicalParsingEnabled = true;
            SemanticParsingEnabled = true;
            m_language = PlainTextSyntaxLanguage.Instance;
            LineMarks.Add(0);
        }

        public DocumentLineCollection Lines { get; }
        public UndoRedoManager UndoRedo { get; }
        public TokenCollection Tokens { get; }
        public OutliningManager Outlining { get; }
        public SpanIndicatorLayerCollection SpanIndicatorLayers { get; }
        public LineIndicatorCollection LineIndicators { get; }
        public object LanguageData { get; set; }
        public string Filename { get; set; }
        private int m_tabSize;
        /// <summary>The columns a tab stands for; the editor shows its tabs that wide again.</summary>
        public int TabSize { get { return m_tabSize; } set { m_tabSize = value; OnIndicatorsChanged(new TextRange(0, Length)); } }
        /// <summary>The number shown for the first line in the line number margin.</summary>
        public int AutoLineNumberingBase { get; set; } = 1;
        public bool AutoConvertTabsToSpaces { get; set; }
        public bool Multiline { get; set; }
        public bool LexicalParsingEnabled { get; set; }
        public bool SemanticParsingEnabled { get; set; }
        public bool LineModificationMarkingEnabled { get; set; }
        public object SemanticParseData { get; set; }
        public bool IsDisposed { get; private set; }

        public event DocumentModificationEventHandler TextChanging;
        public event DocumentModificationEventHandler TextChanged;
        public event EventHandler ModifiedChanged;
        public event EventHandler ReadOnlyChanged;
        /// <summary>Raised when an indicator was added or removed (with the range it marks), or the tab
        /// size changed (with the whole text).</summary>
        public event EventHandler<TextRangeEventArgs> IndicatorsChanged;

        internal void OnIndicatorsChanged(TextRange range) { IndicatorsChanged?.Invoke(this, new TextRangeEventArgs(range)); }

        public int Length { get { return m_text.Length; } }

        public string Text
        {
            get { return m_text.ToString(); }
            set { ReplaceText(DocumentModificationType.Programmatic, new TextRange(0, Length), value ?? string.Empty); }
        }

        public bool Modified
        {
            get { return m_modified; }
            set
            {
                if (m_modified == value) return;
                m_modified = value;
                if (!value) for (int i = 0; i < LineMarks.Count; i++) if (LineMarks[i] == 1) LineMarks[i] = 2;
                ModifiedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool ReadOnly
        {
            get { return m_readOnly; }
            set { if (m_readOnly != value) { m_readOnly = value; ReadOnlyChanged?.Invoke(this, EventArgs.Empty); } }
        }

        public SyntaxLanguage Language
        {
            get { return m_language; }
            set
            {
                m_language = value ?? PlainTextSyntaxLanguage.Instance;
                Reparse();
            }
        }

        // ---- reading ----

        public char this[int offset] { get { return m_text[offset]; } }

        public string GetSubstring(int offset, int length)
        {
            offset = Math.Max(0, Math.Min(offset, Length));
            length = Math.Max(0, Math.Min(length, Length - offset));
            return m_text.ToString(offset, length);
        }

        public string GetSubstring(TextRange range) { return GetSubstring(range.FirstOffset, range.Length); }

        public string GetTokenText(IToken token) { return token == null ? string.Empty : GetSubstring(token.StartOffset, token.Length); }

        /// <summary>The text with the given line terminator.</summary>
        internal string GetText(LineTerminator terminator) { return Terminate(Text, terminator); }

        internal static string Terminate(string text, LineTerminator terminator)
        {
            switch (terminator)
            {
                case LineTerminator.CarriageReturnNewline: return text.Replace("\n", "\r\n");
                case LineTerminator.CarriageReturn: return text.Replace('\n', '\r');
                default: return text;
            }
        }

        internal static string Normalize(string text)
        {
            return text.IndexOf('\r') < 0 ? text : text.Replace("\r\n", "\n").Replace('\r', '\n');
        }

        public int PositionToOffset(DocumentPosition position)
        {
            if (Lines.Count == 0) return 0;
            int line = Math.Max(0, Math.Min(position.Line, Lines.Count - 1));
            var l = Lines[line];
            return l.StartOffset + Math.Max(0, Math.Min(position.Character, l.Length));
        }

        public DocumentPosition OffsetToPosition(int offset)
        {
            offset = Math.Max(0, Math.Min(offset, Length));
            int line = Lines.IndexOf(offset);
            return new DocumentPosition(line, offset - Lines[line].StartOffset);
        }

        /// <summary>A token reader positioned at the token that holds the offset.</summary>
        public TokenStream GetTokenStream(int offset) { return new TokenStream(this, Tokens.IndexOf(offset)); }

        // ---- changing ----

        public bool InsertText(DocumentModificationType type, int offset, string text)
        {
            return ReplaceText(type, new TextRange(offset, offset), text);
        }

        /// <summary>
        /// The options argument is ignored in this stub and the text is inserted as by the overload
        /// without options; in the library the options passed change how the modification is made.
        /// </summary>
        public bool InsertText(DocumentModificationType type, int offset, string text, DocumentModificationOptions options)
        {
            return InsertText(type, offset, text);
        }

        public bool DeleteText(DocumentModificationType type, int offset, int length)
        {
            return ReplaceText(type, new TextRange(offset, offset + length), string.Empty);
        }

        public bool AppendText(DocumentModificationType type, string text) { return InsertText(type, Length, text); }

        public bool AppendText(string text) { return AppendText(DocumentModificationType.Programmatic, text); }

        /// <summary>
        /// The options argument is ignored here as well, and the text is appended as a programmatic
        /// change.
        /// </summary>
        public bool AppendText(string text, DocumentModificationOptions options) { return AppendText(DocumentModificationType.Programmatic, text); }

        public bool ReplaceText(DocumentModificationType type, int offset, int length, string text)
        {
            return ReplaceText(type, new TextRange(offset, offset + length), text);
        }

        /// <summary>Whether a range may not be changed by the user.</summary>
        public bool IsTextRangeReadOnly(TextRange range) { return m_readOnly; }

        /// <summary>A reader of the text and its tokens, starting at an offset.</summary>
        public TextStream GetTextStream(int offset) { return new TextStream(this, offset); }

        string ISemanticParseDataTarget.Guid { get { return m_guid; } }
        private readonly string m_guid = System.Guid.NewGuid().ToString();

        /// <summary>Stores the result of a background parse of this document.</summary>
        void ISemanticParseDataTarget.NotifySemanticParseComplete(SemanticParserServiceRequest request)
        {
            SemanticParseData = request.SemanticParseData;
        }

        /// <summary>
        /// The options argument is ignored in this stub, so the replacement is the same as the
        /// overload without options.
        /// </summary>
        public bool ReplaceText(DocumentModificationType type, TextRange range, string text, DocumentModificationOptions options)
        {
            return ReplaceText(type, range, text);
        }

        /// <summary>Replaces a range; the change goes on the undo stack. A read-only document changes
        /// only through programmatic changes.</summary>
        public bool ReplaceText(DocumentModificationType type, TextRange range, string text)
        {
            if (m_readOnly && type != DocumentModificationType.Programmatic && type != DocumentModificationType.ProgrammaticViewSide) return false;
            int first = Math.Max(0, Math.Min(range.FirstOffset, Length));
            int last = Math.Max(first, Math.Min(range.LastOffset, Length));
            string inserted = Normalize(text ?? string.Empty);
            if (!Multiline) inserted = inserted.Replace("\n", " ");
            string deleted = m_text.ToString(first, last - first);
            if (deleted.Length == 0 && inserted.Length == 0) return false;
            var mod = new DocumentModification(type, first, deleted, inserted);
            Apply(mod, true);
            return true;
        }

        internal void Apply(DocumentModification mod, bool recordUndo)
        {
            var args = new DocumentModificationEventArgs(this, mod);
            TextChanging?.Invoke(this, args);
            int firstLine = Lines.IndexOf(mod.Offset);
            m_text.Remove(mod.Offset, mod.DeletedLength);
            m_text.Insert(mod.Offset, mod.InsertedText);
            Lines.Invalidate();
            UpdateLineMarks(firstLine, mod);
            SpanIndicatorLayers.OnModified(mod);
            LineIndicators.OnModified(mod);
            if (recordUndo) UndoRedo.Record(mod);
            Modified = true;
            Reparse(mod);
            m_language.RaiseDocumentTextChanged(this, args);
            TextChanged?.Invoke(this, args);
        }

        private void UpdateLineMarks(int firstLine, DocumentModification mod)
        {
            int removed = mod.LinesDeletedCount, added = mod.LinesInsertedCount;
            if (firstLine + removed < LineMarks.Count) LineMarks.RemoveRange(firstLine + 1, Math.Min(removed, LineMarks.Count - firstLine - 1));
            for (int i = 0; i < added; i++) LineMarks.Insert(Math.Min(firstLine + 1, LineMarks.Count), 1);
            while (LineMarks.Count < Lines.Count) LineMarks.Add(0);
            while (LineMarks.Count > Lines.Count) LineMarks.RemoveAt(LineMarks.Count - 1);
            if (firstLine < LineMarks.Count) LineMarks[firstLine] = 1;
        }

        /// <summary>Replaces the whole text without undo, as a fresh document (not modified).</summary>
        internal void SetTextFresh(string text)
        {
            var mod = new DocumentModification(DocumentModificationType.Programmatic, 0, Text, Normalize(text));
            Apply(mod, false);
            UndoRedo.ClearAll();
            LineMarks.Clear();
            for (int i = 0; i < Lines.Count; i++) LineMarks.Add(0);
            Modified = false;
        }

        // ---- files ----

        public LineTerminator LoadFile(string path) { return LoadFile(path, null); }

        /// <summary>Reads a file; returns the line terminator the file uses (so a save can write it back).</summary>
        public LineTerminator LoadFile(string path, Encoding encoding)
        {
            string text = encoding == null ? File.ReadAllText(path) : File.ReadAllText(path, encoding);
            Filename = path;
            SetTextFresh(text);
            int nl = text.IndexOf('\n'), cr = text.IndexOf('\r');
            if (cr >= 0 && (nl < 0 || cr < nl)) return cr + 1 < text.Length && text[cr + 1] == '\n' ? LineTerminator.CarriageReturnNewline : LineTerminator.CarriageReturn;
            return nl >= 0 ? LineTerminator.Newline : LineTerminator.CarriageReturnNewline;
        }

        public void LoadFile(Stream stream, Encoding encoding)
        {
            using (var r = new StreamReader(stream, encoding ?? Encoding.UTF8)) SetTextFresh(r.ReadToEnd());
        }

        public void SaveFile(string path) { SaveFile(path, LineTerminator.CarriageReturnNewline); }

        public void SaveFile(string path, LineTerminator terminator) { SaveFile(path, new UTF8Encoding(false), terminator); }

        public void SaveFile(string path, Encoding encoding, LineTerminator terminator)
        {
            File.WriteAllText(path, GetText(terminator), encoding ?? new UTF8Encoding(false));
            Filename = path;
            Modified = false;
        }

        public void SaveFile(Stream stream, Encoding encoding, LineTerminator terminator)
        {
            byte[] bytes = (encoding ?? new UTF8Encoding(false)).GetBytes(GetText(terminator));
            stream.Write(bytes, 0, bytes.Length);
        }

        // ---- parsing ----

        /// <summary>Lexes the text with the language, then rebuilds outlining and runs the semantic parse.</summary>
        public void Reparse() { Reparse(null); }

        /// <summary>After a change the language lexes from the changed line on, as far as it answers: its
        /// tokens replace the old ones there, and the old ones after move with the change.</summary>
        private void Reparse(DocumentModification mod)
        {
            if (LexicalParsingEnabled && m_language != null)
            {
                int shift = mod == null ? 0 : mod.InsertedLength - mod.DeletedLength;
                var target = new TokenCollector(Tokens, shift);
                var range = mod == null ? new TextRange(0, Length) : new TextRange(Lines[Lines.IndexOf(mod.Offset)].StartOffset, mod.InsertionEndOffset);
                Tokens.Replace(m_language.PerformLexicalParse(this, range, target), target.Parsed, shift);
            }
            else Tokens.Clear();
            if (Outlining.Mode == OutliningMode.Automatic) Outlining.Rebuild();
            if (SemanticParsingEnabled && m_language != null)
                m_language.PerformSemanticParse(this, new TextRange(0, Length), SemanticParseFlags.None);
        }

        private sealed class TokenCollector : ILexicalParseTarget
        {
            private readonly TokenCollection m_tokens;
            private readonly int m_shift;
            internal readonly List<IToken> Parsed = new List<IToken>();
            public TokenCollector(TokenCollection tokens, int shift) { m_tokens = tokens; m_shift = shift; }
            public void OnPreParse(int startOffset) { }
            public void OnTokenParsed(IToken token, int length) { if (token != null) Parsed.Add(token); }
            public void OnPostParse() { }
            /// <summary>Whether no token (of the text before the change) started at the offset in that state.</summary>
            public bool HasStateChangedAtOffset(int offset, ILexicalState state)
            {
                var old = m_tokens.GetTokenAtOffset(offset - m_shift);
                return old == null || old.StartOffset != offset - m_shift || old.LexicalState != state;
            }
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    public class DocumentLine
    {
        internal DocumentLine(Document document, int index, int start, int end)
        {
            Document = document; Index = index; StartOffset = start; EndOffset = end;
        }
        public Document Document { get; }
        public int Index { get; }
        public int StartOffset { get; }
        /// <summary>The offset of the line terminator (the end of the line's text).</summary>
        public int EndOffset { get; }
        public int EndOffsetIncludingLineTerminator { get { return Math.Min(EndOffset + 1, Document.Length); } }
        public int Length { get { return EndOffset - StartOffset; } }
        public TextRange TextRange { get { return new TextRange(StartOffset, EndOffset); } }
        /// <summary>The line's text; setting it replaces the line (not its terminator).</summary>
        public string Text
        {
            get { return Document.GetSubstring(StartOffset, Length); }
            set { Document.ReplaceText(DocumentModificationType.Replace, TextRange, value); }
        }
        public bool Contains(int offset) { return offset >= StartOffset && offset <= EndOffset; }
        /// <summary>Whether the line changed since load (Modified) or changed and was saved.</summary>
        public bool IsModified { get { return Index < Document.LineMarks.Count && Document.LineMarks[Index] != 0; } }
        public bool IsModifiedAndSaved { get { return Index < Document.LineMarks.Count && Document.LineMarks[Index] == 2; } }
        /// <summary>The indent of the line in tab stops; setting it re-indents the line.</summary>
        public int TabStopLevel
        {
            get { return IndentAmount / Math.Max(1, Document.TabSize); }
            set
            {
                string text = Text;
                int ws = 0;
                while (ws < text.Length && (text[ws] == ' ' || text[ws] == '\t')) ws++;
                string indent = Document.AutoConvertTabsToSpaces ? new string(' ', value * Document.TabSize) : new string('\t', value);
                Document.ReplaceText(DocumentModificationType.Indent, new TextRange(StartOffset, StartOffset + ws), indent);
            }
        }

        public int IndentAmount
        {
            get
            {
                int n = 0;
                foreach (char c in Text) { if (c == ' ') n++; else if (c == '\t') n += Document.TabSize - n % Document.TabSize; else break; }
                return n;
            }
        }
        public override string ToString() { return Text; }
    }

    public class DocumentLineCollection : IEnumerable
    {
        private readonly Document m_doc;
        private List<int> m_starts;
        internal DocumentLineCollection(Document doc) { m_doc = doc; }

        internal void Invalidate() { m_starts = null; }

        private List<int> Starts
        {
            get
            {
                if (m_starts != null) return m_starts;
                var starts = new List<int> { 0 };
                string t = m_doc.Text;
                for (int i = 0; i < t.Length; i++) if (t[i] == '\n') starts.Add(i + 1);
                return m_starts = starts;
            }
        }

        public int Count { get { return Starts.Count; } }

        public DocumentLine this[int index]
        {
            get
            {
                var s = Starts;
                int start = s[index];
                int end = index + 1 < s.Count ? s[index + 1] - 1 : m_doc.Length;
                return new DocumentLine(m_doc, index, start, end);
            }
        }

        /// <summary>The index of the line that holds an offset.</summary>
        public int IndexOf(int offset)
        {
            var s = Starts;
            int i = s.BinarySearch(offset);
            if (i < 0) i = ~i - 1;
            return Math.Max(0, Math.Min(i, s.Count - 1));
        }

        public IEnumerator GetEnumerator() { for (int i = 0; i < Count; i++) yield return this[i]; }
    }

    /// <summary>Undo and redo of the document's changes; a group undoes as one step.</summary>
    public class UndoRedoManager
    {
        private readonly Document m_doc;
        private readonly List<List<DocumentModification>> m_undo = new List<List<DocumentModification>>();
        private readonly List<List<DocumentModification>> m_redo = new List<List<DocumentModification>>();
        private List<DocumentModification> m_group;
        private int m_groupDepth;
        private bool m_replaying;

        internal UndoRedoManager(Document doc) { m_doc = doc; }

        public bool CanUndo { get { return m_undo.Count > 0; } }
        public bool CanRedo { get { return m_redo.Count > 0; } }
        public int UndoCount { get { return m_undo.Count; } }
        public bool Enabled { get; set; } = true;

        /// <summary>Starts a group of changes that undo as one step.</summary>
        public void StartGroup(DocumentModificationType type)
        {
            if (m_groupDepth++ == 0) m_group = new List<DocumentModification>();
        }

        public void EndGroup()
        {
            if (m_groupDepth == 0 || --m_groupDepth > 0) return;
            if (m_group.Count > 0) m_undo.Add(m_group);
            m_group = null;
        }

        internal void Record(DocumentModification mod)
        {
            if (m_replaying || !Enabled) return;
            m_redo.Clear();
            if (m_group != null) { m_group.Add(mod); return; }
            // consecutive typing merges into one step
            if (mod.Type == DocumentModificationType.Typing && m_undo.Count > 0)
            {
                var last = m_undo[m_undo.Count - 1];
                var prev = last[last.Count - 1];
                if (last.Count == 1 && prev.Type == DocumentModificationType.Typing && prev.DeletedLength == 0 && mod.DeletedLength == 0
                    && prev.InsertionEndOffset == mod.Offset && !mod.InsertedText.Contains("\n") && !prev.InsertedText.Contains("\n"))
                {
                    last[0] = new DocumentModification(DocumentModificationType.Typing, prev.Offset, string.Empty, prev.InsertedText + mod.InsertedText);
                    return;
                }
            }
            m_undo.Add(new List<DocumentModification> { mod });
        }

        public bool Undo()
        {
            if (!CanUndo) return false;
            var step = m_undo[m_undo.Count - 1];
            m_undo.RemoveAt(m_undo.Count - 1);
            m_replaying = true;
            try
            {
                for (int i = step.Count - 1; i >= 0; i--)
                {
                    var m = step[i];
                    m_doc.Apply(new DocumentModification(DocumentModificationType.Undo, m.Offset, m.InsertedText, m.DeletedText), false);
                }
            }
            finally { m_replaying = false; }
            m_redo.Add(step);
            return true;
        }

        public bool Redo()
        {
            if (!CanRedo) return false;
            var step = m_redo[m_redo.Count - 1];
            m_redo.RemoveAt(m_redo.Count - 1);
            m_replaying = true;
            try
            {
                foreach (var m in step)
                    m_doc.Apply(new DocumentModification(DocumentModificationType.Redo, m.Offset, m.DeletedText, m.InsertedText), false);
            }
            finally { m_replaying = false; }
            m_undo.Add(step);
            return true;
        }

        public void ClearAll()
        {
            m_undo.Clear();
            m_redo.Clear();
        }
    }
}
