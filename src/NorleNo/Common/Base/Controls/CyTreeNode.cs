/*
 * Presents table rows as tree nodes. Each CyTreeNode owns one CyTableViewRow holding a single text
 * cell, and its child nodes are that row's child rows, so expansion, check state, image and
 * position are stored in the row and the node's properties forward to it. CyTreeNodeCollection
 * wraps a row collection and turns rows back into nodes through CyTreeView.GetNodeFrom; when nodes
 * are inserted it also refreshes whether their check boxes show. CyTreeViewState records which
 * nodes with children are collapsed, by ids from CyTreeView.MakeId, reads and writes them as XML,
 * and reapplies them to a rebuilt tree; Restore ends an update the caller must already have begun.
 * The remaining types are event argument and hit-test holders that carry a node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A node of a CyTreeView. Each node is a row of the tree's table whose first cell shows the
    /// node's text; child nodes are the row's child rows.
    /// </summary>
    public class CyTreeNode
    {
        private readonly CyTableViewRow m_row;
        private readonly CyTreeNodeCell m_cell;
        private bool m_labelEdit;

        public CyTreeNode()
            : this(string.Empty)
        {
        }

        public CyTreeNode(string text)
        {
            // The cell is built first because the row constructor takes its cells, and the cell
            // keeps a reference back to this node through its Node property.
            m_cell = new CyTreeNodeCell(this, text);
            m_row = new CyTableViewRow(new CyTableViewCell[] { m_cell });
            // New nodes start collapsed. The row has no owning table yet, so the Expanded setter
            // stores the flag without raising events or updating layout.
            m_row.Expanded = false;
            // Read-only by default to match m_labelEdit being false; LabelEdit keeps the two in
            // step afterwards.
            m_cell.Readonly = true;
            // The collection wraps this row's own child-row collection, so adding a node here adds
            // a child row under m_row.
            Nodes = new CyTreeNodeCollection(this, m_row.Rows);
        }

        public CyTableViewRow Row
        {
            get { return m_row; }
        }

        public CyTreeNodeCollection Nodes { get; private set; }

        public string Text
        {
            get { return m_cell.Text; }
            set { m_cell.Text = value; }
        }

        /// <summary>The key the node is found by in its collection; the text when not set.</summary>
        public string Name { get; set; }

        public object Tag { get; set; }

        public string ToolTipText
        {
            get { return m_cell.ToolTipText; }
            set { m_cell.ToolTipText = value; }
        }

        public int ImageIndex
        {
            get { return m_row.ImageIndex; }
            set { m_row.ImageIndex = value; }
        }

        public bool Checked
        {
            get { return m_row.Checked; }
            set { m_row.Checked = value; }
        }

        public Color ForeColor
        {
            // Returns Color.Empty unless the colour was set on this cell's own style, so colours
            // inherited from the table are not reported as the node's colour.
            get { return m_cell.CellStyle != null && m_cell.CellStyle.StylePropSet(CyTableViewStyle.CyProperties.ForeColor) ? m_cell.CellStyle.ForeColor : Color.Empty; }
            set { CellStyle().ForeColor = value; }
        }

        public Color BackColor
        {
            get { return m_cell.CellStyle != null && m_cell.CellStyle.StylePropSet(CyTableViewStyle.CyProperties.BackColor) ? m_cell.CellStyle.BackColor : Color.Empty; }
            set { CellStyle().BackColor = value; }
        }

        public Font NodeFont
        {
            get { return m_cell.CellStyle != null && m_cell.CellStyle.StylePropSet(CyTableViewStyle.CyProperties.Font) ? m_cell.CellStyle.Font : null; }
            set { CellStyle().Font = value; }
        }

        /// <summary>
        /// Creates the cell style on the first write only, so reading ForeColor, BackColor or
        /// NodeFont never allocates a style.
        /// </summary>
        private CyTableViewStyle CellStyle()
        {
            if (m_cell.CellStyle == null)
            {
                m_cell.CellStyle = new CyTableViewStyle();
            }
            return m_cell.CellStyle;
        }

        public CyTreeNode Parent
        {
            // Top-level nodes have no parent row and report null.
            get { return m_row.ParentRow == null ? null : CyTreeView.GetNodeFrom(m_row.ParentRow); }
        }

        /// <summary>The tree the node is in, or null.</summary>
        public CyTreeView TreeView
        {
            // The tree is the control that contains the row's owning table. The result is null
            // when the row is in no table or the table's parent is not a CyTreeView.
            get { return m_row.OwningTable == null ? null : m_row.OwningTable.Parent as CyTreeView; }
        }

        public int Index
        {
            // Uses OwningCollection rather than the row's Index, so a node under a parent that is
            // not yet in a tree still reports its position; -1 only when it sits in no collection
            // at all.
            get { return m_row.OwningCollection == null ? -1 : m_row.OwningCollection.IndexOf(m_row); }
        }

        public int Level
        {
            get { return m_row.Level; }
        }

        public bool IsLeaf
        {
            get { return m_row.IsLeaf; }
        }

        public bool IsExpanded
        {
            get { return m_row.Expanded; }
        }

        public CyTreeNode NextNode
        {
            // Siblings are found by position in the same collection, not in display order.
            get { return NodeAt(Index + 1); }
        }

        public CyTreeNode PrevNode
        {
            get { return NodeAt(Index - 1); }
        }

        private CyTreeNode NodeAt(int index)
        {
            CyTableViewRowCollection rows = m_row.OwningCollection;
            // For example, the last of three siblings has Index 2, so NextNode asks for index 3,
            // which fails the Count check and gives null. A detached node has no collection and
            // gets null before the index is used.
            return rows != null && index >= 0 && index < rows.Count ? CyTreeView.GetNodeFrom(rows[index]) : null;
        }

        public CyTreeNode FirstNode
        {
            get { return Nodes.Count > 0 ? Nodes[0] : null; }
        }

        public CyTreeNode LastNode
        {
            get { return Nodes.Count > 0 ? Nodes[Nodes.Count - 1] : null; }
        }

        /// <summary>The texts of the node and its parents, joined by the tree's path separator.</summary>
        public string FullPath
        {
            get
            {
                CyTreeView tree = TreeView;
                // Falls back to a backslash when the node is in no tree or the tree has no
                // separator set.
                string separator = tree != null && tree.PathSeperator != null ? tree.PathSeperator : @"\";
                // Built recursively from the root down; a node "B" under a top-level node "A"
                // gives "A\B" with the default separator.
                return Parent == null ? Text : Parent.FullPath + separator + Text;
            }
        }

        public Rectangle Bounds
        {
            // Converts the cell's content bounds from the cell's coordinate system into client
            // coordinates; a node outside any table has an empty rectangle.
            get { return m_cell.OwningTable == null ? Rectangle.Empty : m_cell.OwningTable.RectangleToClient(m_cell.ContentBounds, m_cell.CoordinateSystem); }
        }

        public bool IsVisible
        {
            get { return m_cell.Displayed; }
        }

        public void Expand()
        {
            m_row.Expanded = true;
        }

        public void ExpandAll()
        {
            // The node is expanded before its children. Each step goes through the row's Expanded
            // setter, so inside a table each one raises the expanding events and relayouts, and if
            // a handler cancels one node, its children are still expanded.
            m_row.Expanded = true;
            foreach (CyTreeNode node in Nodes)
            {
                node.ExpandAll();
            }
        }

        public void Collapse()
        {
            m_row.Expanded = false;
        }

        public void Toggle()
        {
            // Goes through the same cancelable setter as Expand and Collapse, so a handler can
            // leave the state unchanged.
            m_row.Expanded = !m_row.Expanded;
        }

        public void Remove()
        {
            // Does nothing when the node is in no collection.
            CyTableViewRowCollection rows = m_row.OwningCollection;
            if (rows != null)
            {
                rows.Remove(m_row);
            }
        }

        /// <summary>Expands the parents and scrolls the tree so the node shows.</summary>
        public void EnsureVisible()
        {
            // Expands ancestors from the nearest one upward. A handler can cancel any of these,
            // and the tree is still asked to scroll to the cell afterwards.
            for (CyTreeNode parent = Parent; parent != null; parent = parent.Parent)
            {
                parent.Expand();
            }
            CyTreeView tree = TreeView;
            if (tree != null)
            {
                tree.EnsureVisible(m_cell);
            }
        }

        public int GetNodeCount(bool includeSubTrees)
        {
            // For example, a node with two children, one of which has three children, gives 2 when
            // includeSubTrees is false and 2 + 3 = 5 when it is true.
            int count = Nodes.Count;
            if (includeSubTrees)
            {
                foreach (CyTreeNode node in Nodes)
                {
                    count += node.GetNodeCount(true);
                }
            }
            return count;
        }

        /// <summary>True when the user may edit the node's text.</summary>
        public bool LabelEdit
        {
            get { return m_labelEdit; }
            set
            {
                m_labelEdit = value;
                // The cell's Readonly flag is what actually blocks editing, so it is kept as the
                // inverse of LabelEdit.
                m_cell.Readonly = !value;
            }
        }

        public bool IsEditing
        {
            get { return m_cell.IsInEditMode; }
        }

        public void BeginEdit()
        {
            CyTreeView tree = TreeView;
            // Ignored when the node is not in a tree or label editing is off.
            if (tree != null && LabelEdit)
            {
                tree.EditCell(m_cell);
            }
        }

        /// <summary>Ends the edit of the text; Cancel drops what was typed.</summary>
        public void EndEdit(CyNodeLabelEditResult result)
        {
            CyTreeView tree = TreeView;
            // Ignored when the node is not in a tree or is not being edited.
            if (tree == null || false == IsEditing)
            {
                return;
            }
            if (result == CyNodeLabelEditResult.Cancel)
            {
                tree.CancelCellEdit(m_cell);
            }
            else
            {
                tree.EndCellEdit(m_cell);
            }
        }

        /// <summary>The text typed so far while editing.</summary>
        internal string _getEditedValue()
        {
            // Reads the pending value from the cell's editing interface; null when there is none.
            object value = ((ICyTableViewEditingCell)m_cell).CellEditValue;
            return value == null ? null : value.ToString();
        }

        /// <summary>When the tree lets each node choose, shows a check box for this node.</summary>
        public bool CheckBoxDisplayRequested { get; set; }

        public void UpdateCheckBoxDisplay()
        {
            CyTreeView tree = TreeView;
            if (tree == null)
            {
                return;
            }
            // SHOW_ALL shows a box on every node, NODE_SETTABLE follows CheckBoxDisplayRequested,
            // and any other value hides it. Setting CheckBoxDisplayRequested does not refresh the
            // row; this method applies it.
            switch (tree.CheckBoxes)
            {
                case CyTreeView.CheckBoxDisplay.SHOW_ALL:
                    m_row.ShowCheckBox = true;
                    break;
                case CyTreeView.CheckBoxDisplay.NODE_SETTABLE:
                    m_row.ShowCheckBox = CheckBoxDisplayRequested;
                    break;
                default:
                    m_row.ShowCheckBox = false;
                    break;
            }
        }

        public override string ToString()
        {
            return "CyTreeNode: " + Text;
        }
    }

    /// <summary>The text cell a tree node is shown in.</summary>
    public class CyTreeNodeCell : CyTableViewTextCell
    {
        public CyTreeNodeCell(CyTreeNode node, string text)
            : base(false, text)
        {
            Node = node;
        }

        public CyTreeNode Node { get; private set; }
    }

    /// <summary>The nodes at the top of a tree, or the child nodes of one node.</summary>
    public class CyTreeNodeCollection : IEnumerable<CyTreeNode>
    {
        private readonly CyTableViewRowCollection m_rows;
        private readonly CyTreeView m_tree;
        private readonly CyTreeNode m_owner;

        /// <summary>
        /// Used for a tree's top-level nodes. Both constructors only wrap the given rows, so
        /// counting, indexing and changes act directly on that row collection.
        /// </summary>
        public CyTreeNodeCollection(CyTreeView tree, CyTableViewRowCollection rows)
        {
            m_tree = tree;
            m_rows = rows;
        }

        /// <summary>
        /// Used for a node's child nodes.
        /// </summary>
        public CyTreeNodeCollection(CyTreeNode owner, CyTableViewRowCollection rows)
        {
            m_owner = owner;
            m_rows = rows;
        }

        public int Count
        {
            get { return m_rows.Count; }
        }

        public CyTreeNode this[int index]
        {
            // Indexing is passed to the row collection, so an index out of range behaves as that
            // collection's indexer does.
            get { return CyTreeView.GetNodeFrom(m_rows[index]); }
        }

        /// <summary>The first node whose Name (or text, when it has no name) is key.</summary>
        public CyTreeNode this[string key]
        {
            get
            {
                foreach (CyTreeNode node in this)
                {
                    // A linear search that returns the first match, so when keys are duplicated
                    // later nodes cannot be reached by key. Only a null Name falls back to the
                    // text; an empty Name counts as set.
                    if ((node.Name ?? node.Text) == key) return node;
                }
                return null;
            }
        }

        public bool ContainsKey(string key)
        {
            return this[key] != null;
        }

        public bool Contains(CyTreeNode node)
        {
            // Nodes are matched by their row, so Contains and IndexOf depend on the row
            // collection's own lookup.
            return m_rows.Contains(node.Row);
        }

        public int IndexOf(CyTreeNode node)
        {
            return m_rows.IndexOf(node.Row);
        }

        public CyTreeNode Add(string text)
        {
            CyTreeNode node = new CyTreeNode(text);
            Add(node);
            return node;
        }

        public int Add(CyTreeNode node)
        {
            // Returns Count - 1 after the insert, so with two existing nodes the new node's index
            // is 2.
            Insert(m_rows.Count, node);
            return m_rows.Count - 1;
        }

        public void AddRange(IEnumerable<CyTreeNode> nodes)
        {
            foreach (CyTreeNode node in nodes)
            {
                Add(node);
            }
        }

        public void Insert(int index, CyTreeNode node)
        {
            // The row is inserted first because UpdateCheckBoxDisplay finds the tree through the
            // row's owning table and returns early without one. Only the node and its direct
            // children are refreshed, not deeper descendants.
            m_rows.Insert(index, node.Row);
            node.UpdateCheckBoxDisplay();
            foreach (CyTreeNode child in node.Nodes)
            {
                child.UpdateCheckBoxDisplay();
            }
        }

        public void Remove(CyTreeNode node)
        {
            m_rows.Remove(node.Row);
        }

        public void RemoveAt(int index)
        {
            m_rows.RemoveAt(index);
        }

        /// <summary>Removes the node found by key (see the string indexer).</summary>
        public void RemoveByKey(string key)
        {
            // Removes only the first node that matches the key.
            CyTreeNode node = this[key];
            if (node != null)
            {
                Remove(node);
            }
        }

        public void Clear()
        {
            m_rows.Clear();
        }

        public IEnumerator<CyTreeNode> GetEnumerator()
        {
            foreach (CyTableViewRow row in m_rows.GetItems())
            {
                // Each row is turned back into its node as it is reached.
                yield return CyTreeView.GetNodeFrom(row);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Which nodes of a tree were collapsed, by id (see CyTreeView.MakeId), so a rebuilt tree can
    /// be shown the same way.
    /// </summary>
    [System.Runtime.InteropServices.Guid("8ede37d7-6f4f-43e6-b37f-092286d2cd4d")]
    [CyTypeMapper]
    public class CyTreeViewState : System.Xml.Serialization.IXmlSerializable
    {
        /// <summary>
        /// ReadXml rejects any saved state whose version differs from this value.
        /// </summary>
        private const int Version = 1;
        private const string CollapsedTag = "collapsed";
        /// <summary>
        /// A set, so the same id saved twice is kept only once.
        /// </summary>
        private HashSet<string> m_collapsed;

        /// <summary>For reading a saved state (ReadXml fills it).</summary>
        private CyTreeViewState()
            : this(new string[0])
        {
        }

        private CyTreeViewState(IEnumerable<string> collapsedIds)
        {
            m_collapsed = new HashSet<string>(collapsedIds);
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>Reads the element WriteXml wrote and moves past it.</summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            string tag;
            int version;
            CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyTreeViewState), out tag, out version);
            if (version != Version)
            {
                // The exception carries the type name, the version found and the reader's depth.
                throw new CyXmlUnknownVersion(typeof(CyTreeViewState).ToString(), version, reader.Depth);
            }
            CyXmlSerializableTools.ReadToContent(reader);
            // Replaces any ids held before with the ones read.
            m_collapsed = new HashSet<string>(CyXmlSerializableTools.ReadStringListNoCount(reader, CollapsedTag));
            CyXmlSerializableTools.ReadToContent(reader);
            CyXmlSerializableTools.CheckEndElement(reader, tag);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyTreeViewState), Version);
            // The ids are written in the set's enumeration order, not in tree order.
            CyXmlSerializableTools.WriteStringListNoCount(writer, CollapsedTag, m_collapsed);
            writer.WriteEndElement();
        }

        public static CyTreeViewState Create(IEnumerable<string> collapsedIds)
        {
            return new CyTreeViewState(collapsedIds);
        }

        public static CyTreeViewState Save(CyTreeView tree)
        {
            List<string> collapsed = new List<string>();
            foreach (CyTreeNode node in tree.GetAllNodesInTree())
            {
                // Leaves are skipped because new nodes start collapsed, which would otherwise
                // record every leaf as collapsed.
                if (false == node.IsLeaf && false == node.IsExpanded)
                {
                    collapsed.Add(tree.MakeId(node));
                }
            }
            return new CyTreeViewState(collapsed);
        }

        public IEnumerable<string> CollapsedIds
        {
            get { return m_collapsed; }
        }

        /// <summary>
        /// Collapses the nodes saved as collapsed and expands every other node with children, then
        /// ends the update the caller began (BeginUpdate) before rebuilding the tree.
        /// </summary>
        public void Restore(CyTreeView tree)
        {
            foreach (CyTreeNode node in tree.GetAllNodesInTree())
            {
                if (false == node.IsLeaf)
                {
                    // A node whose id was not saved is expanded, so nodes that are new in the
                    // rebuilt tree show expanded.
                    bool expanded = false == m_collapsed.Contains(tree.MakeId(node));
                    // The state is changed only when it differs, so nodes already in the right
                    // state raise no expand or collapse events.
                    if (node.IsExpanded != expanded)
                    {
                        if (expanded) node.Expand();
                        else node.Collapse();
                    }
                }
            }
            // Called after the loop whether or not any node changed.
            tree.EndUpdate();
        }
    }

    public class CyTreeViewEventArgs : EventArgs
    {
        public CyTreeViewEventArgs(CyTreeNode node, CyTreeViewAction action)
        {
            Node = node;
            Action = action;
        }

        public CyTreeNode Node { get; private set; }
        public CyTreeViewAction Action { get; private set; }
    }

    public class CyTreeViewCancelEventArgs : CancelEventArgs
    {
        public CyTreeViewCancelEventArgs(CyTreeNode node, bool cancel, CyTreeViewAction action)
            : base(cancel)
        {
            Node = node;
            Action = action;
        }

        public CyTreeNode Node { get; private set; }
        public CyTreeViewAction Action { get; private set; }
    }

    public class CyTreeNodeMouseClickEventArgs : MouseEventArgs
    {
        public CyTreeNodeMouseClickEventArgs(CyTreeNode node, MouseButtons button, int clicks, int x, int y, int delta)
            : base(button, clicks, x, y, delta)
        {
            Node = node;
        }

        public CyTreeNode Node { get; private set; }
    }

    public class CyTreeNodeMouseHoverEventArgs : EventArgs
    {
        public CyTreeNodeMouseHoverEventArgs(CyTreeNode node)
        {
            Node = node;
        }

        public CyTreeNode Node { get; private set; }
    }

    public class CyTreeViewItemDragEventArgs : EventArgs
    {
        public CyTreeViewItemDragEventArgs(MouseButtons button, CyTreeNode node)
        {
            Button = button;
            Node = node;
        }

        public MouseButtons Button { get; private set; }
        public CyTreeNode Node { get; private set; }
    }

    /// <summary>The text a node's edit ended with; handlers choose what happens to it.</summary>
    public class CyNodeLabelEditEventArgs : EventArgs
    {
        public CyNodeLabelEditEventArgs(CyTreeNode node, string label)
        {
            Node = node;
            Label = label;
            // Commit is the default; a handler sets LabelEditResult to choose another outcome.
            LabelEditResult = CyNodeLabelEditResult.Commit;
        }

        public CyTreeNode Node { get; private set; }

        /// <summary>The new text, or null when the edit was dropped.</summary>
        public string Label { get; private set; }

        public CyNodeLabelEditResult LabelEditResult { get; set; }
    }

    public class CyTreeViewHitTestInfo
    {
        public CyTreeViewHitTestInfo(CyTreeNode node, CyTreeViewHitTestLocations location)
        {
            Node = node;
            Location = location;
        }

        public CyTreeNode Node { get; private set; }
        public CyTreeViewHitTestLocations Location { get; private set; }
    }
}
