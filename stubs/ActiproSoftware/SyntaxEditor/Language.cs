// A stand-in for the Actipro library's SyntaxEditor language layer (SyntaxLanguage, tokens, token
// streams, highlighting styles, lexical/semantic parse hooks), written from this program's
// callers. A language lexes a document into tokens; each token's highlighting style colours it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using ActiproSoftware.ComponentModel;

namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>A lexer state (for dynamic languages, a state of the definition).</summary>
    public interface ILexicalState
    {
        string Key { get; }
        int ID { get; }
        HighlightingStyle DefaultHighlightingStyle { get; }
    }

    /// <summary>A piece of text the lexer recognised.</summary>
    public interface IToken
    {
        int ID { get; }
        string Key { get; }
        int StartOffset { get; set; }
        int Length { get; set; }
        int EndOffset { get; }
        TextRange TextRange { get; }
        ILexicalState LexicalState { get; }
        IToken ParentToken { get; }
        string AutoCaseCorrectText { get; }
        HighlightingStyle HighlightingStyle { get; }
        IToken Clone(int startOffset, int length);
        bool ParseDataEquals(IToken token);
    }

    /// <summary>Base of tokens that are never merged with their neighbours.</summary>
    public abstract class NonMergableTokenBase : IToken
    {
        protected NonMergableTokenBase(int startOffset, int length) { StartOffset = startOffset; Length = length; }
        public abstract int ID { get; }
        public virtual string Key { get { return ID.ToString(); } }
        public int StartOffset { get; set; }
        public int Length { get; set; }
        public int EndOffset { get { return StartOffset + Length; } }
        public TextRange TextRange { get { return new TextRange(StartOffset, EndOffset); } }
        public virtual ILexicalState LexicalState { get { return null; } }
        public virtual IToken ParentToken { get { return null; } }
        public virtual string AutoCaseCorrectText { get { return null; } }
        public virtual HighlightingStyle HighlightingStyle { get { return null; } }
        public abstract IToken Clone(int startOffset, int length);
        public abstract bool ParseDataEquals(IToken token);
    }

    /// <summary>Receives the tokens of a lexical parse.</summary>
    public interface ILexicalParseTarget
    {
        void OnPreParse(int startOffset);
        void OnTokenParsed(IToken token, int length);
        void OnPostParse();
        /// <summary>Whether the text at the offset, lexed in the state, gives other tokens than before (a lexer may stop where not).</summary>
        bool HasStateChangedAtOffset(int offset, ILexicalState state);
    }

    /// <summary>The document's tokens in offset order.</summary>
    public class TokenCollection : IEnumerable
    {
        private readonly Document m_doc;
        private readonly List<IToken> m_list = new List<IToken>();
        internal TokenCollection(Document doc) { m_doc = doc; }
        public Document Document { get { return m_doc; } }
        public int Count { get { return m_list.Count; } }
        public IToken this[int index] { get { return m_list[index]; } }
        internal void Clear() { m_list.Clear(); }

        /// <summary>Puts the tokens lexed over a range in place of the old ones from its start on; the old
        /// ones from its end on (before a change that moved them by shift) are kept, moved.</summary>
        internal void Replace(TextRange lexed, List<IToken> tokens, int shift)
        {
            tokens.Sort((a, b) => a.StartOffset.CompareTo(b.StartOffset));
            var after = m_list.FindAll(t => t.StartOffset >= lexed.EndOffset - shift).ConvertAll(t => t.Clone(t.StartOffset + shift, t.Length));
            m_list.RemoveAll(t => t.StartOffset >= lexed.StartOffset);
            m_list.AddRange(tokens);
            m_list.AddRange(after);
        }

        /// <summary>The index of the token that holds the offset (the last token before it when none does).</summary>
        public int IndexOf(int offset)
        {
            int lo = 0, hi = m_list.Count - 1, found = m_list.Count > 0 ? 0 : -1;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                if (m_list[mid].StartOffset <= offset) { found = mid; lo = mid + 1; }
                else hi = mid - 1;
            }
            return found;
        }

        public int IndexOf(IToken token) { return m_list.IndexOf(token); }

        public IToken GetTokenAtOffset(int offset)
        {
            int i = IndexOf(offset);
            return i >= 0 ? m_list[i] : null;
        }

        public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }
    }

    /// <summary>Reads tokens forwards and backwards from a position.</summary>
    public class TokenStream
    {
        private readonly Document m_doc;
        private int m_index;

        internal TokenStream(Document doc, int index) { m_doc = doc; m_index = Math.Max(0, index); }

        public Document Document { get { return m_doc; } }
        public int Position { get { return m_index; } set { m_index = value; } }
        public IToken Token { get { return m_index >= 0 && m_index < m_doc.Tokens.Count ? m_doc.Tokens[m_index] : null; } }
        public DocumentLine DocumentLine { get { var t = Token; return m_doc.Lines[m_doc.Lines.IndexOf(t != null ? t.StartOffset : m_doc.Length)]; } }

        /// <summary>The current token, without moving.</summary>
        public IToken Peek() { return Token; }
        public IToken Peek(int count) { int i = m_index + count - 1; return i >= 0 && i < m_doc.Tokens.Count ? m_doc.Tokens[i] : null; }

        /// <summary>The current token; the stream moves past it.</summary>
        public IToken Read() { var t = Token; if (m_index < m_doc.Tokens.Count) m_index++; return t; }

        public bool GoToPreviousToken() { if (m_index <= 0) return false; m_index--; return true; }
    }

    public enum HighlightingStyleLineStyle { Default, None, Solid, Dot, Dash, Wave, Double }

    /// <summary>How a kind of text looks (colours, bold, italic, underline).</summary>
    public class HighlightingStyle
    {
        public HighlightingStyle(string key, string name, Color foreColor, Color backColor)
            : this(key, name, foreColor, backColor, DefaultableBoolean.Default, DefaultableBoolean.Default, HighlightingStyleLineStyle.Default) { }

        public HighlightingStyle(string key, string name, Color foreColor, Color backColor, DefaultableBoolean bold, DefaultableBoolean italic, HighlightingStyleLineStyle underlineStyle)
        {
            Key = key; Name = name; ForeColor = foreColor; BackColor = backColor; Bold = bold; Italic = italic; UnderlineStyle = underlineStyle;
            StrikeOutStyle = HighlightingStyleLineStyle.Default;
        }

        public string Key { get; set; }
        public string Name { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public DefaultableBoolean Bold { get; set; }
        public DefaultableBoolean Italic { get; set; }
        public HighlightingStyleLineStyle UnderlineStyle { get; set; }
        public Color UnderlineColor { get; set; }
        public HighlightingStyleLineStyle StrikeOutStyle { get; set; }
        public Color StrikeOutColor { get; set; }
        public string FontFamilyName { get; set; }
        public float FontSize { get; set; }
        public bool IsDefault { get { return ForeColor.IsEmpty && BackColor.IsEmpty; } }

        /// <summary>A font for this style based on the editor's font.</summary>
        public Font GetFont(Font baseFont)
        {
            var style = FontStyle.Regular;
            if (Bold == DefaultableBoolean.True) style |= FontStyle.Bold;
            if (Italic == DefaultableBoolean.True) style |= FontStyle.Italic;
            if (UnderlineStyle != HighlightingStyleLineStyle.Default && UnderlineStyle != HighlightingStyleLineStyle.None) style |= FontStyle.Underline;
            if (StrikeOutStyle != HighlightingStyleLineStyle.Default && StrikeOutStyle != HighlightingStyleLineStyle.None) style |= FontStyle.Strikeout;
            string family = string.IsNullOrEmpty(FontFamilyName) || FontFamilyName == "Default" ? baseFont.FontFamily.Name : FontFamilyName;
            float size = FontSize > 0 ? FontSize : baseFont.Size;
            return new Font(family, size, style);
        }

        public override string ToString() { return Key; }
    }

    public class HighlightingStyleCollection : IEnumerable
    {
        private readonly List<HighlightingStyle> m_list = new List<HighlightingStyle>();
        public int Count { get { return m_list.Count; } }
        public HighlightingStyle this[int index] { get { return m_list[index]; } }
        public HighlightingStyle this[string key] { get { return m_list.Find(s => s.Key == key); } }
        public void Add(HighlightingStyle style)
        {
            int i = m_list.FindIndex(s => s.Key == style.Key);
            if (i >= 0) m_list[i] = style; else m_list.Add(style);
        }
        public bool Contains(string key) { return this[key] != null; }
        public void Remove(HighlightingStyle style) { m_list.Remove(style); }
        public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }
    }

    /// <summary>Finds word boundaries for double-click and word selection.</summary>
    public interface IWordBreakFinder
    {
        int FindCurrentWordStart(Document document, int offset);
        int FindCurrentWordEnd(Document document, int offset);
    }

    public class DefaultWordBreakFinder : IWordBreakFinder
    {
        protected virtual bool IsWordChar(char c) { return char.IsLetterOrDigit(c) || c == '_'; }

        public virtual int FindCurrentWordStart(Document document, int offset)
        {
            while (offset > 0 && IsWordChar(document[offset - 1])) offset--;
            return offset;
        }

        public virtual int FindCurrentWordEnd(Document document, int offset)
        {
            while (offset < document.Length && IsWordChar(document[offset])) offset++;
            return offset;
        }
    }

    /// <summary>Reads a document from an offset: the character and token there, moving by token.</summary>
    public class TextStream : IDisposable
    {
        private readonly Document m_doc;
        internal TextStream(Document doc, int offset) { m_doc = doc; Offset = Math.Max(0, Math.Min(offset, doc.Length)); }

        public Document Document { get { return m_doc; } }
        public int Offset { get; set; }
        /// <summary>At the end of the text: the language's document end token, after the last token.</summary>
        public int TokenIndex { get { return Offset == m_doc.Length ? m_doc.Tokens.Count : m_doc.Tokens.IndexOf(Offset); } }
        public IToken Token { get { int i = TokenIndex; return i == m_doc.Tokens.Count ? m_doc.Language.CreateDocumentEndToken(m_doc.Length, null) : i >= 0 ? m_doc.Tokens[i] : null; } }
        public bool IsAtTokenStart { get { var t = Token; return t != null && t.StartOffset == Offset; } }
        public int DocumentLineIndex { get { return m_doc.Lines.IndexOf(Offset); } }
        public DocumentLine DocumentLine { get { return m_doc.Lines[DocumentLineIndex]; } }
        public void GoToCurrentTokenStart() { var t = Token; if (t != null) Offset = t.StartOffset; }

        public bool GoToPreviousToken()
        {
            int i = TokenIndex;
            if (i <= 0) return false;
            Offset = m_doc.Tokens[i - 1].StartOffset;
            return true;
        }

        public void Dispose() { }
    }

    [Flags]
    public enum SemanticParseFlags { None = 0, CompilationUnitUpdate = 1 }

    /// <summary>A language: lexes documents and answers the editor's language questions.</summary>
    public abstract class SyntaxLanguage : IDisposable
    {
        protected SyntaxLanguage(string key) : this(key, false) { }

        protected SyntaxLanguage(string key, bool secure)
        {
            Key = key;
            HighlightingStyles = new HighlightingStyleCollection();
            DefaultHighlightingStyle = new HighlightingStyle("DefaultStyle", "Default", Color.Empty, Color.Empty);
        }

        public string Key { get; set; }
        public HighlightingStyleCollection HighlightingStyles { get; }
        public HighlightingStyle DefaultHighlightingStyle { get; set; }
        public string LineCommentDelimiter { get; set; }
        public virtual IWordBreakFinder WordBreakFinder { get { return new DefaultWordBreakFinder(); } }
        public bool IsDisposed { get; private set; }

        public virtual bool IntelliPromptCodeSnippetsSupported { get { return false; } }
        public virtual bool IntelliPromptMemberListSupported { get { return false; } }
        public virtual bool IntelliPromptParameterInfoSupported { get { return false; } }
        public virtual bool IntelliPromptQuickInfoSupported { get { return false; } }

        /// <summary>Lexes a range of the document into tokens for the parse target.</summary>
        public abstract TextRange PerformLexicalParse(Document document, TextRange parseTextRange, ILexicalParseTarget parseTarget);

        public virtual void PerformSemanticParse(Document document, TextRange parseTextRange, SemanticParseFlags flags) { }

        public abstract IToken CreateDocumentEndToken(int startOffset, ILexicalState lexicalState);
        public abstract IToken CreateInvalidToken(int startOffset, int length, ILexicalState lexicalState);

        /// <summary>The style that colours a token.</summary>
        public virtual HighlightingStyle GetHighlightingStyle(IToken token)
        {
            return token?.HighlightingStyle ?? token?.LexicalState?.DefaultHighlightingStyle ?? DefaultHighlightingStyle;
        }

        /// <summary>Whether the token at the stream starts or ends an outlining node (and its key).</summary>
        public virtual void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction) { }

        internal virtual void OnOutliningComplete(Document document) { }

        /// <summary>Called after the text of a document that uses this language changed.</summary>
        protected virtual void OnDocumentTextChanged(Document document, DocumentModificationEventArgs e) { }
        internal void RaiseDocumentTextChanged(Document document, DocumentModificationEventArgs e) { OnDocumentTextChanged(document, e); }

        public virtual void SetOutliningNodeCollapsedText(OutliningNode node)
        {
            if (node.CollapsedText == null) node.CollapsedText = "...";
        }

        public virtual bool ShowIntelliPromptInsertSnippetPopup(SyntaxEditor syntaxEditor, string labelText, CodeSnippetTypes type) { return false; }
        public virtual bool ShowIntelliPromptMemberList(SyntaxEditor syntaxEditor) { return false; }
        public virtual void ShowIntelliPromptQuickInfo(SyntaxEditor syntaxEditor, int offset) { }

        internal void RaiseKeyTyping(SyntaxEditor editor, KeyTypingEventArgs e) { OnSyntaxEditorKeyTyping(editor, e); }
        internal void RaiseKeyTyped(SyntaxEditor editor, KeyTypedEventArgs e) { OnSyntaxEditorKeyTyped(editor, e); }
        internal void RaiseSmartIndent(SyntaxEditor editor, SmartIndentEventArgs e) { OnSyntaxEditorSmartIndent(editor, e); }

        protected virtual void OnSyntaxEditorKeyTyping(SyntaxEditor editor, KeyTypingEventArgs e) { }
        protected virtual void OnSyntaxEditorKeyTyped(SyntaxEditor editor, KeyTypedEventArgs e) { }

        /// <summary>Indents a new line like the line above it.</summary>
        protected virtual void OnSyntaxEditorSmartIndent(SyntaxEditor editor, SmartIndentEventArgs e) { }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { IsDisposed = true; }

        public override string ToString() { return Key; }
    }

    /// <summary>The language of plain text: one token per line.</summary>
    internal sealed class PlainTextSyntaxLanguage : SyntaxLanguage
    {
        public static readonly PlainTextSyntaxLanguage Instance = new PlainTextSyntaxLanguage();
        private PlainTextSyntaxLanguage() : base("PlainText") { }

        public override TextRange PerformLexicalParse(Document document, TextRange parseTextRange, ILexicalParseTarget parseTarget)
        {
            parseTarget.OnPreParse(0);
            foreach (DocumentLine line in document.Lines)
                if (line.Length > 0) parseTarget.OnTokenParsed(new SimpleToken("DefaultToken", line.StartOffset, line.Length), line.Length);
            parseTarget.OnPostParse();
            return new TextRange(0, document.Length);
        }

        public override IToken CreateDocumentEndToken(int startOffset, ILexicalState lexicalState) { return new SimpleToken("DocumentEndToken", startOffset, 0); }
        public override IToken CreateInvalidToken(int startOffset, int length, ILexicalState lexicalState) { return new SimpleToken("InvalidToken", startOffset, length); }
    }

    internal sealed class SimpleToken : NonMergableTokenBase
    {
        private readonly string m_key;
        public SimpleToken(string key, int start, int length) : base(start, length) { m_key = key; }
        public override int ID { get { return 0; } }
        public override string Key { get { return m_key; } }
        public override IToken Clone(int startOffset, int length) { return new SimpleToken(m_key, startOffset, length); }
        public override bool ParseDataEquals(IToken token) { return token is SimpleToken s && s.m_key == m_key; }
    }

    // ---- semantic parsing in the background ----

    /// <summary>Does the work of a semantic parse request.</summary>
    public interface ISemanticParserServiceProcessor
    {
        void Process(SemanticParserServiceRequest request);
    }

    /// <summary>A request to parse a document's text in the background.</summary>
    public class SemanticParserServiceRequest
    {
        public SemanticParserServiceRequest(int priority, Document document, TextRange textRange, SemanticParseFlags flags,
            ISemanticParserServiceProcessor processor, ISemanticParseDataTarget target)
        {
            Priority = priority; Document = document; TextRange = textRange; Flags = flags;
            SemanticParserServiceProcessor = processor; SemanticParseDataTarget = target;
            Text = document.Text;
        }
        public const int MediumPriority = 1;
        public int Priority { get; }
        public Document Document { get; }
        public TextRange TextRange { get; }
        public SemanticParseFlags Flags { get; }
        public ISemanticParserServiceProcessor SemanticParserServiceProcessor { get; }
        public ISemanticParseDataTarget SemanticParseDataTarget { get; }
        /// <summary>The text as it was when the request was made.</summary>
        public string Text { get; }
        public string ParseHashKey { get; set; }
        public object SemanticParseData { get; set; }
    }

    public interface ISemanticParseDataTarget
    {
        string Guid { get; }
        void NotifySemanticParseComplete(SemanticParserServiceRequest request);
    }

    /// <summary>Runs semantic parse requests on a worker thread, one at a time.</summary>
    public static class SemanticParserService
    {
        private static readonly Queue<SemanticParserServiceRequest> s_queue = new Queue<SemanticParserServiceRequest>();
        private static Thread s_thread;
        private static volatile bool s_running;

        public static bool IsRunning { get { return s_running; } }

        public static void Start()
        {
            lock (s_queue)
            {
                if (s_running) return;
                s_running = true;
                s_thread = new Thread(Run) { IsBackground = true, Name = "SemanticParserService" };
                s_thread.Start();
            }
        }

        public static void Stop()
        {
            lock (s_queue) { s_running = false; s_queue.Clear(); Monitor.PulseAll(s_queue); }
        }

        /// <summary>Queues a request (a queued request for the same document is replaced).</summary>
        public static void Parse(SemanticParserServiceRequest request)
        {
            if (request == null) return;
            if (!s_running) { Process(request); return; }
            lock (s_queue)
            {
                var keep = new List<SemanticParserServiceRequest>();
                foreach (var r in s_queue) if (r.Document != request.Document) keep.Add(r);
                s_queue.Clear();
                foreach (var r in keep) s_queue.Enqueue(r);
                s_queue.Enqueue(request);
                Monitor.PulseAll(s_queue);
            }
        }

        private static void Run()
        {
            while (true)
            {
                SemanticParserServiceRequest r;
                lock (s_queue)
                {
                    while (s_running && s_queue.Count == 0) Monitor.Wait(s_queue);
                    if (!s_running) return;
                    r = s_queue.Dequeue();
                }
                Process(r);
            }
        }

        private static void Process(SemanticParserServiceRequest r)
        {
            try
            {
                r.SemanticParserServiceProcessor?.Process(r);
                r.SemanticParseDataTarget?.NotifySemanticParseComplete(r);
            }
            catch (Exception) { }
        }
    }
}
