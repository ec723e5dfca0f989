// A stand-in for the Actipro library's SyntaxEditor outlining (OutliningManager, OutliningNode),
// written from this program's callers. In automatic mode the nodes are built from the tokens with
// the language's GetTokenOutliningAction; a node can be expanded or collapsed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>
    /// Keeps outlining as a tree of nodes over offset ranges under a root, and raises the manager's
    /// Changed event on expansion changes and on the manager's own edits. Switching Mode to
    /// Automatic rebuilds the tree from the tokens. For each token the language gives an action and
    /// a key. A start opens a child of the innermost open node. An end closes the innermost open
    /// node with its key and ends any nodes opened inside it at that token's start; an unmatched
    /// end is skipped. Nodes still open run to the document's end. A new node stays collapsed when
    /// a collapsed node had its key and start offset.
    /// </summary>
    public enum OutliningMode { None, Automatic, Manual }

    public enum OutliningNodeAction { None, Start, End, Stop = End }

    public class OutliningNode : IEnumerable
    {
        private readonly List<OutliningNode> m_children = new List<OutliningNode>();
        private bool m_expanded = true;

        public OutliningNode() { }
        public OutliningNode(bool expanded) { m_expanded = expanded; }
        internal OutliningNode(Document doc, string key, int start) { Document = doc; OutliningKey = key; StartOffset = start; EndOffset = start; }

        public Document Document { get; internal set; }
        public OutliningNode ParentNode { get; private set; }
        public string OutliningKey { get; set; }
        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public TextRange TextRange { get { return new TextRange(StartOffset, EndOffset); } }
        public string CollapsedText { get; set; }
        public object Tag { get; set; }
        public int Count { get { return m_children.Count; } }
        public OutliningNode this[int index] { get { return m_children[index]; } }
        public int Level { get { int n = 0; for (var p = ParentNode; p != null; p = p.ParentNode) n++; return n; } }
        internal bool IsRoot { get { return ParentNode == null; } }

        public bool Expanded
        {
            get { return m_expanded; }
            set { if (m_expanded != value) { m_expanded = value; Document?.Outlining.OnChanged(); } }
        }

        public void Add(OutliningNode node)
        {
            node.ParentNode = this;
            node.Document = Document;
            m_children.Add(node);
        }

        public void Remove(OutliningNode node) { if (m_children.Remove(node)) node.ParentNode = null; }
        internal void ClearChildren() { m_children.Clear(); }

        public void ToggleExpansion() { Expanded = !Expanded; }

        public void CollapseDescendants() { foreach (var n in m_children) { n.m_expanded = false; n.CollapseDescendants(); } Document?.Outlining.OnChanged(); }
        public void ExpandDescendants() { foreach (var n in m_children) { n.m_expanded = true; n.ExpandDescendants(); } Document?.Outlining.OnChanged(); }

        /// <summary>The innermost node whose range holds the offset (this node when no child does).</summary>
        public OutliningNode FindNodeRecursive(int offset)
        {
            foreach (var c in m_children)
                if (offset >= c.StartOffset && offset <= c.EndOffset) return c.FindNodeRecursive(offset);
            return this;
        }

        internal IEnumerable<OutliningNode> Descendants()
        {
            foreach (var c in m_children) { yield return c; foreach (var d in c.Descendants()) yield return d; }
        }

        public IEnumerator GetEnumerator() { return m_children.GetEnumerator(); }
        public override string ToString() { return OutliningKey + TextRange; }
    }

    public class OutliningManager
    {
        private readonly Document m_doc;
        private OutliningMode m_mode = OutliningMode.None;

        internal OutliningManager(Document doc)
        {
            m_doc = doc;
            RootNode = new OutliningNode { Document = doc };
        }

        public OutliningNode RootNode { get; private set; }
        public event EventHandler Changed;

        public OutliningMode Mode
        {
            get { return m_mode; }
            set
            {
                if (m_mode == value) return;
                m_mode = value;
                if (value == OutliningMode.Automatic) Rebuild();
                else if (value == OutliningMode.None) Clear();
            }
        }

        public void Clear()
        {
            RootNode = new OutliningNode { Document = m_doc };
            OnChanged();
        }

        /// <summary>Adds a node for a range (manual mode).</summary>
        public OutliningNode Add(OutliningNode parent, string key, TextRange range)
        {
            var node = new OutliningNode(m_doc, key, range.FirstOffset) { EndOffset = range.LastOffset };
            (parent ?? RootNode).Add(node);
            OnChanged();
            return node;
        }

        /// <summary>Expands the nodes that hide part of a range.</summary>
        public void EnsureVisible(TextRange range)
        {
            for (var n = RootNode.FindNodeRecursive(range.FirstOffset); n != null && !n.IsRoot; n = n.ParentNode) n.Expanded = true;
            for (var n = RootNode.FindNodeRecursive(range.LastOffset); n != null && !n.IsRoot; n = n.ParentNode) n.Expanded = true;
        }

        internal void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }

        /// <summary>Rebuilds the nodes from the tokens, keeping the collapsed state of nodes that start at the same place.</summary>
        internal void Rebuild()
        {
            var collapsed = new HashSet<string>();
            foreach (var n in RootNode.Descendants()) if (!n.Expanded) collapsed.Add(n.OutliningKey + "@" + n.StartOffset);
            var root = new OutliningNode { Document = m_doc };
            root.EndOffset = m_doc.Length;
            var open = new List<OutliningNode>();
            var lang = m_doc.Language;
            var tokens = m_doc.Tokens;
            for (int i = 0; i < tokens.Count; i++)
            {
                string key = null;
                var action = OutliningNodeAction.None;
                lang.GetTokenOutliningAction(new TokenStream(m_doc, i), ref key, ref action);
                var t = tokens[i];
                if (action == OutliningNodeAction.Start)
                {
                    var node = new OutliningNode(m_doc, key, t.StartOffset);
                    (open.Count > 0 ? open[open.Count - 1] : root).Add(node);
                    open.Add(node);
                }
                else if (action == OutliningNodeAction.End)
                {
                    int j = open.FindLastIndex(n => n.OutliningKey == key);
                    if (j < 0) continue;
                    open[j].EndOffset = t.EndOffset;
                    for (int k = open.Count - 1; k > j; k--) open[k].EndOffset = t.StartOffset;
                    open.RemoveRange(j, open.Count - j);
                }
            }
            foreach (var n in open) n.EndOffset = m_doc.Length;
            foreach (var n in root.Descendants())
            {
                if (collapsed.Contains(n.OutliningKey + "@" + n.StartOffset)) n.Expanded = false;
                lang.SetOutliningNodeCollapsedText(n);
            }
            RootNode = root;
            lang.OnOutliningComplete(m_doc);
            OnChanged();
        }
    }
}
