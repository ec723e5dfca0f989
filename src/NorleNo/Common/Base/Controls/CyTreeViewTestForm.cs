/*
 * Builds a window holding a CyTreeView filled with random-numbered nodes, plus buttons that add
 * another batch, save the tree's state and restore it. The tree is configured once in the
 * constructor; each batch is added between BeginUpdate and EndUpdate, and label editing is
 * switched on afterwards. SaveState output is kept in m_state and handed back to RestoreState on
 * demand.
 */
using System;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyTreeViewTestForm : Form
    {
        public CyTreeViewTestForm()
        {
            m_tree = new CyTreeView();
            m_tree.ShowHorizontalScrollBar = true;

            m_tree.ShowNodeToolTips = true;

            m_tree.CheckBoxes = CyTreeView.CheckBoxDisplay.SHOW_ALL;

            m_tree.HideSelection = false;

            m_tree.Dock = DockStyle.Fill;

            m_tree.Sorted = true;

            m_tree.ImageList.AddImage("error", CyCmBaseResources.ErrorImage);

            // Uses the shared m_rnd, so later clicks continue the same number sequence rather than
            // repeating it.
            AddNodes(m_tree, m_rnd);

            Controls.Add(m_tree);

            Button addButton = new Button();
            addButton.Text = "Add 550 nodes";
            addButton.Click += new EventHandler(b_Click);
            addButton.Dock = DockStyle.Right;

            Controls.Add(addButton);

            Button saveButton = new Button();
            saveButton.Text = "Save State";
            saveButton.Click += new EventHandler(saveButton_Click);
            saveButton.Dock = DockStyle.Bottom;

            Controls.Add(saveButton);

            Button restoreButton = new Button();
            restoreButton.Text = "Restore State";
            restoreButton.Click += new EventHandler(restoreButton_Click);
            restoreButton.Dock = DockStyle.Bottom;

            Controls.Add(restoreButton);
        }

        /// <summary>
        /// Does nothing until Save State has been clicked once, since m_state starts null.
        /// </summary>
        private void restoreButton_Click(object sender, EventArgs e)
        {
            if (m_state != null)
            {
                m_tree.RestoreState(m_state);
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            m_state = m_tree.SaveState();
        }

        private void b_Click(object sender, EventArgs e)
        {
            AddNodes(m_tree, m_rnd);
        }

        /// <summary>
        /// Each pass builds 50 top-level nodes, each with a fixed 11-node shape: the node, one
        /// child, two grandchildren under that child, three under the first grandchild and four
        /// under the first of those (1+1+2+3+4). 50 × 11 gives the 550 in the button text. Labels
        /// are random 0 to 999, so duplicates are likely.
        /// </summary>
        private void AddNodes(CyTreeView tree, Random rnd)
        {
            tree.BeginUpdate();

            for (int i = 0; i < 50; i++)
            {
                CyTreeNode node;

                int rint = rnd.Next(1000);

                node = new CyTreeNode(rint.ToString());
                node.Nodes.Add(new CyTreeNode(rnd.Next(1000).ToString()));
                node.Nodes[0].Nodes.Add(new CyTreeNode(rnd.Next(1000).ToString()));
                node.Nodes[0].Nodes.Add(new CyTreeNode(rnd.Next(1000).ToString()));
                node.Nodes[0].Nodes[0].Nodes.Add(new CyTreeNode(rnd.Next(1000).ToString()));
                node.Nodes[0].Nodes[0].Nodes.Add(new CyTreeNode(rnd.Next(1000).ToString()));
                node.Nodes[0].Nodes[0].Nodes.Add(new CyTreeNode(rnd.Next(1000).ToString()));
                node.Nodes[0].Nodes[0].Nodes[0].Nodes.Add(new CyTreeNode(rnd.Next(1000).ToString()));
                node.Nodes[0].Nodes[0].Nodes[0].Nodes.Add(new CyTreeNode(rnd.Next(1000).ToString()));
                node.Nodes[0].Nodes[0].Nodes[0].Nodes.Add(new CyTreeNode(rnd.Next(1000).ToString()));
                node.Nodes[0].Nodes[0].Nodes[0].Nodes.Add(new CyTreeNode(rnd.Next(1000).ToString()));

                tree.Nodes.Add(node);
            }

            tree.SetNodesLabelEdit(true);

            tree.EndUpdate();
        }

        private CyTreeView m_tree;

        private CyTreeViewState m_state;

        /// <summary>
        /// Fixed seed, so the same node labels appear on each run of the program under the same
        /// runtime.
        /// </summary>
        private Random m_rnd = new Random(83178);
    }
}
