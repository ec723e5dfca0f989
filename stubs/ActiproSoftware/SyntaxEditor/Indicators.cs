// A stand-in for the Actipro library's SyntaxEditor indicators (SpanIndicator, LineIndicator,
// indicator layers, highlighting style resolver), written from this program's callers. A span
// indicator marks a range (its colours are applied to the text); a line indicator marks a line;
// both may draw a glyph in the indicator margin. Ranges follow the text as it changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>Collects the colours an indicator gives its text.</summary>
    public class HighlightingStyleResolver
    {
        public Color ForeColor { get; private set; } = Color.Empty;
        public Color BackColor { get; private set; } = Color.Empty;
        public bool Bold { get; private set; }
        public void SetForeColor(Color color) { ForeColor = color; }
        public void SetBackColor(Color color) { BackColor = color; }
        public void SetBold(bool bold) { Bold = bold; }
    }

    public class SpanIndicator
    {
        private TextRange m_range;

        public SpanIndicator() : this(null) { }
        public SpanIndicator(string name) { Name = name; }

        public string Name { get; set; }
        public object Tag { get; set; }
        public SpanIndicatorLayer Layer { get; internal set; }
        public TextRange TextRange { get { return m_range; } internal set { m_range = value; } }
        public virtual bool HasGlyph { get { return false; } }
        public virtual int DisplayPriority { get { return 0; } }
        public virtual bool HasFontChange { get { return false; } }
        protected virtual bool AllowZeroLength { get { return false; } }
        internal bool ZeroLengthAllowed { get { return AllowZeroLength; } }

        public virtual void DrawGlyph(PaintEventArgs e, Rectangle bounds) { }

        /// <summary>Gives the colours of the marked text.</summary>
        protected virtual void ApplyHighlightingStyleColors(HighlightingStyleResolver resolver) { }

        internal HighlightingStyleResolver Resolve()
        {
            var r = new HighlightingStyleResolver();
            ApplyHighlightingStyleColors(r);
            return r;
        }

        /// <summary>Moves the range with a change of the text.</summary>
        internal void Shift(DocumentModification mod)
        {
            bool empty = m_range.Length == 0;
            int start = ShiftOffset(m_range.FirstOffset, mod, true);
            int end = ShiftOffset(m_range.LastOffset, mod, empty);
            m_range = new TextRange(start, Math.Max(start, end));
        }

        /// <summary>Where an offset goes with a change; text inserted right at it pushes it only when moveWhenAt.</summary>
        internal static int ShiftOffset(int offset, DocumentModification mod, bool moveWhenAt)
        {
            if (offset < mod.Offset) return offset;
            if (offset == mod.Offset && mod.DeletedLength == 0) return moveWhenAt ? offset + mod.InsertedLength : offset;
            if (offset <= mod.DeletionEndOffset) return offset == mod.DeletionEndOffset ? mod.InsertionEndOffset : mod.Offset;
            return offset - mod.DeletedLength + mod.InsertedLength;
        }
    }

    /// <summary>Marks a compiler error (a red wave under the text).</summary>
    public class CompilerErrorSpanIndicator : SpanIndicator
    {
        public CompilerErrorSpanIndicator() : base("CompilerError") { }
        public CompilerErrorSpanIndicator(string name, Color color) : base(name) { Color = color; }
        public Color Color { get; set; } = Color.Red;
        /// <summary>
        /// This stub only colours the marked text with Color, unlike the library's compiler-error
        /// indicator, which leaves the text colour alone and draws a wavy underline in that colour.
        /// </summary>
        protected override void ApplyHighlightingStyleColors(HighlightingStyleResolver resolver) { resolver.SetForeColor(Color); }
    }

    public class LineIndicator : SpanIndicator
    {
        private readonly int m_priority;
        public LineIndicator() : this(null, 0) { }
        public LineIndicator(string name, int displayPriority) : base(name) { m_priority = displayPriority; }
        public override int DisplayPriority { get { return m_priority; } }
        protected override bool AllowZeroLength { get { return true; } }
        public Document Document { get; internal set; }
        /// <summary>The index of the marked line.</summary>
        public int LineIndex { get { return Document == null ? -1 : Document.Lines.IndexOf(TextRange.FirstOffset); } }
        public int DocumentLineIndex { get { return LineIndex; } }
    }

    /// <summary>A named group of span indicators shown with one priority.</summary>
    public class SpanIndicatorLayer : IEnumerable
    {
        private readonly List<SpanIndicator> m_list = new List<SpanIndicator>();

        public SpanIndicatorLayer(string key, int displayPriority) { Key = key; DisplayPriority = displayPriority; Visible = true; }

        public string Key { get; }
        public string LayerKey { get { return Key; } }
        public int DisplayPriority { get; }
        public bool Visible { get; set; }
        public Document Document { get; internal set; }
        public int Count { get { return m_list.Count; } }
        public SpanIndicator this[int index] { get { return m_list[index]; } }

        public void Add(SpanIndicator indicator, TextRange range) { Add(indicator, range, false); }

        /// <summary>Adds an indicator over a range (ranges of zero length are dropped unless the indicator allows them).</summary>
        public bool Add(SpanIndicator indicator, TextRange range, bool ignoreOverlap)
        {
            if (range.Length == 0 && !indicator.ZeroLengthAllowed) return false;
            indicator.TextRange = range.Normalized;
            indicator.Layer = this;
            m_list.Add(indicator);
            Document?.OnIndicatorsChanged(indicator.TextRange);
            return true;
        }

        public void Remove(SpanIndicator indicator)
        {
            if (indicator != null && m_list.Remove(indicator)) { indicator.Layer = null; Document?.OnIndicatorsChanged(indicator.TextRange); }
        }

        public void Clear()
        {
            foreach (var i in m_list) { i.Layer = null; Document?.OnIndicatorsChanged(i.TextRange); }
            m_list.Clear();
        }

        public bool Contains(SpanIndicator indicator) { return m_list.Contains(indicator); }

        /// <summary>The indicators whose range overlaps the given one.</summary>
        internal SpanIndicator[] GetIndicatorsForTextRange(TextRange range)
        {
            return m_list.FindAll(i => i.TextRange.OverlapsWith(range) || (i.TextRange.Length == 0 && range.Contains(i.TextRange.FirstOffset))).ToArray();
        }

        internal void OnModified(DocumentModification mod)
        {
            foreach (var i in m_list) i.Shift(mod);
        }

        public IEnumerator GetEnumerator() { return m_list.ToArray().GetEnumerator(); }
    }

    public class SpanIndicatorLayerCollection : IEnumerable
    {
        private readonly Document m_doc;
        private readonly List<SpanIndicatorLayer> m_list = new List<SpanIndicatorLayer>();
        internal SpanIndicatorLayerCollection(Document doc) { m_doc = doc; }

        public int Count { get { return m_list.Count; } }
        public SpanIndicatorLayer this[int index] { get { return m_list[index]; } }
        public SpanIndicatorLayer this[string key] { get { return m_list.Find(l => l.Key == key); } }

        public void Add(SpanIndicatorLayer layer)
        {
            if (m_list.Contains(layer)) return;
            layer.Document = m_doc;
            m_list.Add(layer);
            m_list.Sort((a, b) => a.DisplayPriority.CompareTo(b.DisplayPriority));
        }

        public void Remove(SpanIndicatorLayer layer) { m_list.Remove(layer); m_doc.OnIndicatorsChanged(new TextRange(0, m_doc.Length)); }
        public bool Contains(string key) { return this[key] != null; }
        public bool Contains(SpanIndicatorLayer layer) { return m_list.Contains(layer); }
        internal void OnModified(DocumentModification mod) { foreach (var l in m_list) l.OnModified(mod); }
        public IEnumerator GetEnumerator() { return m_list.ToArray().GetEnumerator(); }
    }

    /// <summary>The line indicators of a document.</summary>
    public class LineIndicatorCollection : IEnumerable
    {
        private readonly Document m_doc;
        private readonly List<LineIndicator> m_list = new List<LineIndicator>();
        internal LineIndicatorCollection(Document doc) { m_doc = doc; }

        public int Count { get { return m_list.Count; } }
        public LineIndicator this[int index] { get { return m_list[index]; } }

        /// <summary>Marks a line (index from 0).</summary>
        public void Add(LineIndicator indicator, int lineIndex)
        {
            lineIndex = Math.Max(0, Math.Min(lineIndex, m_doc.Lines.Count - 1));
            var line = m_doc.Lines[lineIndex];
            indicator.TextRange = new TextRange(line.StartOffset, line.EndOffset);
            indicator.Document = m_doc;
            m_list.Add(indicator);
            m_doc.OnIndicatorsChanged(indicator.TextRange);
        }

        public void Remove(LineIndicator indicator)
        {
            if (m_list.Remove(indicator)) m_doc.OnIndicatorsChanged(indicator.TextRange);
        }

        public void Clear() { foreach (var i in m_list) m_doc.OnIndicatorsChanged(i.TextRange); m_list.Clear(); }
        public bool Contains(LineIndicator indicator) { return m_list.Contains(indicator); }

        public LineIndicator[] GetIndicatorsForDocumentLine(int lineIndex)
        {
            return m_list.FindAll(i => i.LineIndex == lineIndex).ToArray();
        }

        internal void OnModified(DocumentModification mod) { foreach (var i in m_list) i.Shift(mod); }
        public IEnumerator GetEnumerator() { return m_list.ToArray().GetEnumerator(); }
    }
}
