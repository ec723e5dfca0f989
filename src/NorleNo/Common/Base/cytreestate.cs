/*
 * Records and restores the view state of a WinForms TreeView: the selected node, the set of
 * expanded nodes and the nodes shown in the viewport, each stored as a string id made by
 * caller-supplied delegates. Save walks the tree to fill the three fields, and Restore walks a
 * possibly rebuilt tree, matching ids to select, expand or collapse, and scroll. During expansion,
 * top-level nodes use the single-argument delegate and their descendants use the two-argument one,
 * fed their parent's id; selection and visibility use the single-argument delegate at every depth.
 * The state can be written to and read from XML, but the delegates are not serialized, so
 * DeserializeFixup must supply them before Restore is used.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Summary description for CyTreeState.
    /// </summary>
    [Guid("3D96125F-AFDF-4b7c-AF21-DB2CC52C1BE5")]
    [CyTypeMapper]
    public class CyTreeState : IXmlSerializable
    {

        /// <summary>
        /// Used by the Save and Restore methods to get the unique id for a node.  Used to construct
        /// the m_expandedNodes lists.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public delegate string MakeUniqueIdDelegate(TreeNode node);
        /// <summary>
        /// Builds a child's id from the node and the id already computed for its parent, so ids can
        /// chain down the tree during the expansion passes.
        /// </summary>
        public delegate string MakeUniqueIdwithParentIdDelegate(TreeNode node, string parentNodeId);

        #region Serialization Members
        //This class is seralized via a custom serialization which calls the public 
        //WriteXml and ReadXml methods.  These methods reference these constants.
        private const string m_selectedPathName = "SelectedPath";
        /// <summary>
        /// These names, with SelectedPath above, are shared by WriteXml and DeserializeVersion1;
        /// renaming one breaks reading data written under the other name.
        /// </summary>
        private const string m_expandedNodesName = "ExpandedNodes";
        private const string m_visibleNodesName = "VisibleNodes";

        /// <summary>
        /// Written into the type start element; ReadXml dispatches on it and throws for any value
        /// other than 1, so a format change needs a new number and a matching Deserialize method.
        /// </summary>
        private static int m_version = 1;
        // Update this when you change the serialized format
        #endregion

        private void DeserializeVersion1(XmlReader reader)
        {
            // The selected path is an attribute of the start element, so it must be read before
            // ReadToContent moves past that element; a missing attribute yields null, which
            // Restore treats as no selection.
            m_selectedPath = reader[m_selectedPathName];
            CyXmlSerializableTools.ReadToContent(reader);//done reading the start element
            // Lists are read in the same order WriteXml writes them, expanded first and visible
            // second; copying into a HashSet drops duplicate ids.
            m_expandedNodes = new HashSet<string>(CyXmlSerializableTools.ReadStringListNoCount(reader, m_expandedNodesName));
            CyXmlSerializableTools.ReadToContent(reader);
            m_visibleNodes = new HashSet<string>(CyXmlSerializableTools.ReadStringListNoCount(reader, m_visibleNodesName));
            CyXmlSerializableTools.ReadToContent(reader);
        }

        #region Member Variables
        /// <summary>
        /// Empty when nothing was selected at save time, null after the parameterless constructor.
        /// </summary>
        private string m_selectedPath;
        private HashSet<string> m_expandedNodes;
        private HashSet<string> m_visibleNodes;

        /// <summary>
        /// Not serialized; null after the parameterless constructor or ReadXml until
        /// DeserializeFixup sets it.
        /// </summary>
        private MakeUniqueIdDelegate m_idMaker;
        private MakeUniqueIdwithParentIdDelegate m_idMakerWithParentId;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates an empty tree state.
        /// </summary>
        public CyTreeState() : this(null, null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="idMaker"></param>
        /// <param name="idMakerWithParentId"></param>
        public CyTreeState(MakeUniqueIdDelegate idMaker, MakeUniqueIdwithParentIdDelegate idMakerWithParentId)
        {
            m_selectedPath = null;
            m_expandedNodes = new HashSet<string>();
            m_visibleNodes = new HashSet<string>();

            m_idMaker = idMaker;
            m_idMakerWithParentId = idMakerWithParentId;
        }

        /// <summary>
        /// The tree must not be null, and idMaker must be non-null whenever the tree has a selected
        /// node or any nodes at all, since all three captures call it.
        /// </summary>
        private CyTreeState(TreeView tree, MakeUniqueIdDelegate idMaker, MakeUniqueIdwithParentIdDelegate idMakerWithParentId)
        {
			m_idMaker = idMaker;
			m_idMakerWithParentId = idMakerWithParentId;
			m_selectedPath = (null != tree.SelectedNode) ? m_idMaker(tree.SelectedNode) : string.Empty;
            m_expandedNodes = new HashSet<string>();
            GetExpanedNodes(tree, m_expandedNodes);
            m_visibleNodes = new HashSet<string>();
            GetVisibleNodes(tree, m_visibleNodes);

        }
        #endregion

        #region Internal/Friend Properties
        /// <summary>
        /// These properties hand out the live sets, not copies.
        /// </summary>
        internal string SelectedNodeId
        {
            get { return m_selectedPath;}
        }

        internal IEnumerable<string> ExpandedNodes
        {
            get { return m_expandedNodes; }
        }

        internal IEnumerable<string> VisibleNodes
        {
            get { return m_visibleNodes; }
        }
        #endregion

        /// <summary>
        /// Saves the currently selected node and the list of expanded nodes.
        /// </summary>
        /// <returns></returns>
        public static CyTreeState Save(TreeView tree, MakeUniqueIdDelegate idMaker, MakeUniqueIdwithParentIdDelegate idMakerWithParentNodeId)
        {
            return new CyTreeState(tree, idMaker, idMakerWithParentNodeId);
        }

        /// <summary>
        /// Restores the the previously selected node and the list of expanded nodes in the tree.
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="state"></param>
        public static void Restore(TreeView tree, CyTreeState state)
        {
            // Selection and expansion both finish before scrolling, since which nodes
            // EnsureVisible can reach depends on the expanded state.
            SetSelectedNode(tree, state);
            SetExpanedNodes(tree, state);

            // EndUpdate resumes painting before the scroll pass so EnsureVisible acts on a layout
            // that reflects the new expansion.
            tree.EndUpdate();
            SetVisibleNodes(tree, state); //have to do this last
        }

        /// <summary>
        /// Use this method after deserializaiton to restore id making business.
        /// </summary>
        /// <param name="idMaker"></param>
        public void DeserializeFixup(MakeUniqueIdDelegate idMaker)
        {
            // Sets only the single-argument delegate; the overload below sets the child-id
            // delegate, and Restore needs both when the tree has child nodes.
            m_idMaker = idMaker;
        }

        /// <summary>
        /// Use this method after deserializaiton to restore id making business.
        /// </summary>
        /// <param name="idMakerWithParentNodeId"></param>
        public void DeserializeFixup(MakeUniqueIdwithParentIdDelegate idMakerWithParentNodeId)
        {
            m_idMakerWithParentId = idMakerWithParentNodeId;
        }

        /// <summary>
        /// Clears first so the set holds only ids from this walk; roots go through the
        /// single-argument overload, which switches to the parent-id overload for all descendants.
        /// </summary>
        private void GetExpanedNodes(TreeView tree, HashSet<string> expandedNodes)
        {
            expandedNodes.Clear();
            foreach (TreeNode node in tree.Nodes)
            {
                _getExpandedNodes(node, expandedNodes);
            }
        }

        private void _getExpandedNodes(TreeNode node, HashSet<string> expandedNodes)
        {
            // The id is computed even for collapsed nodes because their children need it as their
            // parent id.
            var uniqueId = m_idMaker(node);

            if (node.IsExpanded)
            {
                expandedNodes.Add(uniqueId);
            }

            foreach (TreeNode subNode in node.Nodes)
            {
                _getExpandedNodes(subNode, uniqueId, expandedNodes);
            }
        }

        private void _getExpandedNodes(TreeNode node, string parentNodeId, HashSet<string> expandedNodes)
        {
            var uniqueId = m_idMakerWithParentId(node, parentNodeId);

            if (node.IsExpanded)
            {
                expandedNodes.Add(uniqueId);
            }

            foreach (TreeNode subNode in node.Nodes)
            {
                _getExpandedNodes(subNode, uniqueId, expandedNodes);
            }
        }

        /// <summary>
        /// Mirrors GetExpanedNodes; ids must be computed the same way as at save time, or nothing
        /// matches and every node is collapsed.
        /// </summary>
        private static void SetExpanedNodes(TreeView tree, CyTreeState state)
        {
            foreach (TreeNode subNode in tree.Nodes)
            {
                _setExpandedNodes(subNode, state);
            }
            
        }

        /// <summary>
        /// Uses the single-argument delegate at every depth, unlike _setExpandedNodes, and only
        /// ever collapses nodes, never expands them.
        /// </summary>
        private static void CheckTreesExpandedNodes(TreeNode node, CyTreeState state)
        {
            if (!state.m_expandedNodes.Contains(state.m_idMaker(node)))
            {
                CollapseNode(node);
            }

            foreach (TreeNode subNode in node.Nodes)
            {
                CheckTreesExpandedNodes(subNode, state);
            }
        }

        /// <summary>
        /// Nodes implementing ICyTreeNode that report IsCollapsible false stay open; Collapse(true)
        /// leaves descendants' expansion as is, since the recursive passes handle each child
        /// themselves.
        /// </summary>
        private static void CollapseNode(TreeNode node)
        {
            if (!(node is ICyTreeNode) || ((ICyTreeNode)node).IsCollapsible)
                node.Collapse(true);
        }

        private static void _setExpandedNodes(TreeNode node, CyTreeState state)
        {
            var uniqueId = state.m_idMaker(node);

            // Any node whose id is absent from the saved set is collapsed, including nodes added
            // to the tree since the save.
            if (state.m_expandedNodes.Contains(uniqueId))
            {
                node.Expand();
            }
            else
            {
                CollapseNode(node);
            }

            foreach (TreeNode subNode in node.Nodes)
            {
                _setExpandedNodes(subNode, uniqueId, state);
            }            
        }

        private static void _setExpandedNodes(TreeNode node, string parentNodeId, CyTreeState state)
        {
            var uniqueId = state.m_idMakerWithParentId(node, parentNodeId);

            if (state.m_expandedNodes.Contains(uniqueId))
            {
                node.Expand();
            }
            else
            {
                CollapseNode(node);
            }

            foreach (TreeNode subNode in node.Nodes)
            {
                _setExpandedNodes(subNode, uniqueId, state);
            }
        }

        private static void SetSelectedNode(TreeView tree, CyTreeState state)
        {
            // A null or empty id means no selection was saved, and the tree's current selection is
            // left unchanged.
            if (!string.IsNullOrEmpty(state.m_selectedPath))
            {
                foreach (TreeNode node in tree.Nodes)
                {
                    if (_setSelectedNode(node, state))
                    {
                        break;
                    }
                } 
            }
        }

        /// <summary>
        /// Depth-first pre-order search; the first matching node wins, so with duplicate ids the
        /// earliest in tree order is selected, and returning true stops the search at every level.
        /// </summary>
        private static bool _setSelectedNode(TreeNode node, CyTreeState state)
        {
            if (state.m_idMaker(node) == state.m_selectedPath)
            {
                node.TreeView.SelectedNode = node;
                return true;
            }
            
            foreach (TreeNode subNode in node.Nodes)
            {
                if (_setSelectedNode(subNode, state))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Starts at the topmost displayed node and follows NextVisibleNode while IsVisible holds,
        /// so only nodes actually in the viewport at save time are recorded.
        /// </summary>
        private void GetVisibleNodes(TreeView tree, HashSet<string> visibleNodes)
        {
            visibleNodes.Clear();
            for (TreeNode node = tree.TopNode; node != null && node.IsVisible; node = node.NextVisibleNode) {
                visibleNodes.Add(m_idMaker(node));
            }
        }

        /// <summary>
        /// Matches are collected in pre-order, then the view scrolls to the last and then the
        /// first, ending with the start of the saved range in view; if the whole range fits, both
        /// ends show. With no match nothing scrolls.
        /// </summary>
        private static void SetVisibleNodes(TreeView tree, CyTreeState state)
        {
            List<TreeNode> shouldBeVisible = new List<TreeNode>();
            foreach (TreeNode node in tree.Nodes)
            {
                GetNodesInTreeToMakeVisible(node, state, shouldBeVisible);
            }
            if (shouldBeVisible.Count > 0)
            {
                var last = shouldBeVisible[shouldBeVisible.Count - 1];
                last.EnsureVisible();
                var first = shouldBeVisible[0];
                first.EnsureVisible();
            }
        }

        private static void GetNodesInTreeToMakeVisible(TreeNode node, CyTreeState state, List<TreeNode> shouldBeVisible)
        {
            if (state.m_visibleNodes.Contains(state.m_idMaker(node))) {
                shouldBeVisible.Add(node);
            }
            foreach (TreeNode subNode in node.Nodes)
            {
                GetNodesInTreeToMakeVisible(subNode, state, shouldBeVisible);
            }
        }

        /// <summary>
        /// FullPath joins the node texts with the tree's PathSeparator, so siblings with the same
        /// text get the same id.
        /// </summary>
        public static string pvt_FullPathIdMaker(TreeNode node)
        {
            return node.FullPath;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "unknown",
            Justification = "Does not match delegate signature.")]
        public static string pvt_FullPathIdMakerWithParentId(TreeNode node, string dummyParentNodeId)
        {
          // Ignores the parent id and returns FullPath, so child ids equal those of the
          // single-argument version and expansion ids agree with selection and visibility ids.
          ZalroVio.SuppressUnused(dummyParentNodeId);
            dummyParentNodeId = string.Empty; 
            return node.FullPath;
        }

        /// <summary>
        /// Used by unit tests to test serialization.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public bool pvt_UnitTestEquivalencyCheck(CyTreeState state)
        {
            //check selected path
            if (m_selectedPath != state.m_selectedPath)
            {
                return false;
            }

            //check expanded nodes
            if (m_expandedNodes.Count != state.m_expandedNodes.Count)
            {
                return false;
            }
            // Equal counts plus every element of this set being in the other means the sets are
            // equal; the visible-node check below works the same way.
            foreach (string node in m_expandedNodes)
            {
                if (!state.m_expandedNodes.Contains(node))
                {
                    return false;
                }
            }

            //check visible nodes
            if (m_visibleNodes.Count != state.m_visibleNodes.Count)
            {
                return false;
            }
            foreach (string node in m_visibleNodes)
            {
                if (!state.m_visibleNodes.Contains(node))
                {
                    return false;
                }
            }

            //delegates can only be compared for equality
            if (m_idMaker != state.m_idMaker)
            {
                return false;
            }

            // The child-id delegate is not compared, so states differing only in that delegate
            // count as equivalent; delegate equality means same method and target.
            return true;
        }

        /// <summary>
        /// Used by the unit test code to get nodes that should be visible after a restore.
        /// </summary>
        public HashSet<string> pvt_VisibleNodesForUnitTesting
        {
            get { return m_visibleNodes; }
            // The setter copies the given collection, so later changes to it do not affect this
            // state; a null value throws from the HashSet constructor.
            set { m_visibleNodes = new HashSet<string>(value); }
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            // Schema lookup is not supported and throws on every call.
            throw new Exception("The method or operation is not implemented.");
        }

        public void ReadXml(XmlReader reader)
        {
            string topStartElementName;
            int version;
            //Only reads the versions that are presently serialized.  Unknown versions throw an 
            //exception - see case: else condition on switch(version)
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyTreeState), out topStartElementName, out version))
            {
                switch (version)
                {
                    case 1:
                        DeserializeVersion1(reader);
                        break;

                    default:
                        // Any version other than 1 throws, reporting the reader's depth.
                        throw new CyXmlUnknownVersion(typeof(CyTreeState).ToString(), version, reader.Depth);
                } 
            }

            // Runs whether or not a type start element was read; when none was, the fields keep
            // the values they already had.
            CyXmlSerializableTools.CheckEndElement(reader, topStartElementName);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        public void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyTreeState), m_version);

            // The attribute goes right after the start element and before the lists, since
            // XmlWriter only accepts attributes before element content.
            writer.WriteAttributeString(m_selectedPathName, m_selectedPath);

            CyXmlSerializableTools.WriteStringListNoCount(writer, m_expandedNodesName, m_expandedNodes);

            CyXmlSerializableTools.WriteStringListNoCount(writer, m_visibleNodesName, m_visibleNodes);

            // Closes the element opened by WriteTypeStartElement.
            writer.WriteEndElement();
        }

        #endregion

	}
}
