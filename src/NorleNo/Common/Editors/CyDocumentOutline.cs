using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Editors
{
    /// <summary>
    /// The outline of a source file (includes, macros, types, variables, functions), as the Code
    /// Explorer shows it.
    /// </summary>
    public class CyDocumentOutline
    {
        public enum SortMode
        {
            POSITION,
            ALPHA,
        }

        public enum NodeType
        {
            GROUP,
            INCLUDE,
            MACRO,
            TYPE_DEF,
            STRUCT,
            UNION,
            ENUM,
            FIELD,
            CONSTANT,
            VARIABLE,
            FUNCTION_DECL,
            FUNCTION_DEF,
            PARAMETER,
        }

        /// <summary>A node of the outline; group nodes have no location.</summary>
        public class MyTreeNode
        {
            public readonly NodeType NodeType;
            public readonly string NodeData;
            public readonly string NodeDataType;
            public readonly CyFileLocation1 Location;
            public readonly IList<MyTreeNode> Children = new List<MyTreeNode>();

            public MyTreeNode(NodeType nodeType, string nodeData, string nodeDataType, CyFileLocation1 location)
            {
                NodeType = nodeType;
                NodeData = nodeData;
                NodeDataType = nodeDataType;
                Location = location;
            }
        }

        private readonly List<MyTreeNode> m_nodes = new List<MyTreeNode>();

        /// <summary>The top-level elements of the file, in the order of the file.</summary>
        public IList<MyTreeNode> Nodes
        {
            get { return m_nodes; }
        }

        /// <summary>
        /// A fresh tree of the outline: its root holds the elements, sorted as asked, under one
        /// group node per kind of element when showInGroups is set.
        /// </summary>
        public MyTreeNode GenerateOutline(SortMode sortMode, bool showInGroups)
        {
            MyTreeNode root = new MyTreeNode(NodeType.GROUP, string.Empty, null, null);
            if (!showInGroups)
            {
                AddSorted(root, m_nodes, sortMode);
                return root;
            }
            foreach (KeyValuePair<string, NodeType[]> group in GROUPS)
            {
                List<MyTreeNode> members = m_nodes.FindAll(n => Array.IndexOf(group.Value, n.NodeType) >= 0);
                if (members.Count > 0)
                {
                    MyTreeNode groupNode = new MyTreeNode(NodeType.GROUP, group.Key, null, null);
                    AddSorted(groupNode, members, sortMode);
                    root.Children.Add(groupNode);
                }
            }
            return root;
        }

        private static readonly KeyValuePair<string, NodeType[]>[] GROUPS =
        {
            new KeyValuePair<string, NodeType[]>("Includes", new[] { NodeType.INCLUDE }),
            new KeyValuePair<string, NodeType[]>("Macros", new[] { NodeType.MACRO }),
            new KeyValuePair<string, NodeType[]>("Types", new[] { NodeType.TYPE_DEF, NodeType.STRUCT, NodeType.UNION, NodeType.ENUM }),
            new KeyValuePair<string, NodeType[]>("Variables", new[] { NodeType.VARIABLE, NodeType.CONSTANT }),
            new KeyValuePair<string, NodeType[]>("Functions", new[] { NodeType.FUNCTION_DECL, NodeType.FUNCTION_DEF }),
        };

        private static void AddSorted(MyTreeNode parent, IList<MyTreeNode> nodes, SortMode sortMode)
        {
            List<MyTreeNode> sorted = new List<MyTreeNode>(nodes);
            if (sortMode == SortMode.ALPHA)
            {
                // A stable sort, so equal names keep the order of the file.
                sorted = new List<MyTreeNode>(System.Linq.Enumerable.OrderBy(sorted, n => n.NodeData, StringComparer.OrdinalIgnoreCase));
            }
            foreach (MyTreeNode node in sorted)
            {
                MyTreeNode copy = new MyTreeNode(node.NodeType, node.NodeData, node.NodeDataType, node.Location);
                AddSorted(copy, node.Children, sortMode);
                parent.Children.Add(copy);
            }
        }
    }
}
