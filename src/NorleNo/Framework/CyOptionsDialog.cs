/*
 * Tools > Options dialog: a tree of option pages on the left and the selected page on the right.
 * Each page control is added to the panel the first time its node is selected and is kept there
 * afterwards. The dialog tracks which pages raised Dirty or were reset. OK saves exactly those
 * pages; closing any other way makes the dirty live pages take their changes back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Framework
{
    /// <summary>
    /// Tools > Options: the pages of every plugin (CyOptionsTreeNode) in a tree on the left, the
    /// selected page on the right. OK saves the pages that were changed; Reset puts the defaults
    /// back on the shown page.
    /// </summary>
    public class CyOptionsDialog : Form
    {
        private readonly TreeView m_tree;
        private readonly Panel m_pagePanel;
        private readonly Button m_okButton;
        private readonly Button m_cancelButton;
        private readonly Button m_resetButton;
        /// <summary>
        /// Pages changed since the dialog opened, in the order of their first change and with no
        /// duplicates; both OK and cancel work only on these.
        /// </summary>
        private readonly List<CyOptionsTreeNode> m_dirtyNodes = new List<CyOptionsTreeNode>();

        public CyOptionsDialog()
        {
            Text = "Options";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            Size = new Size(760, 520);

            m_tree = new TreeView();
            m_tree.Dock = DockStyle.Left;
            m_tree.Width = 200;
            m_tree.HideSelection = false;
            m_tree.AfterSelect += TreeAfterSelect;

            m_pagePanel = new Panel();
            m_pagePanel.Dock = DockStyle.Fill;
            m_pagePanel.Padding = new Padding(8);

            m_okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Width = 80 };
            m_cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 80 };
            // Reset stays disabled until a node that has an options page is selected.
            m_resetButton = new Button { Text = "Reset", Width = 80, Enabled = false };
            m_okButton.Click += OkClicked;
            m_resetButton.Click += ResetClicked;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 36;
            // With RightToLeft flow, the first control added sits at the right edge, so the order
            // from the right is Cancel, OK, Reset.
            buttons.Controls.AddRange(new Control[] { m_cancelButton, m_okButton, m_resetButton });

            // Docking is laid out from the last added control back. The buttons take the
            // full-width bottom strip, the tree takes the left side above it, and the page panel
            // fills what is left.
            Controls.Add(m_pagePanel);
            Controls.Add(m_tree);
            Controls.Add(buttons);
            AcceptButton = m_okButton;
            CancelButton = m_cancelButton;
        }

        /// <summary>Adds a page (with its sub pages) to the tree.</summary>
        public void AddNode(CyOptionsTreeNode node)
        {
            m_tree.Nodes.Add(node);
            // Subscribes to Dirty on the node and, recursively, on every sub node, so a change on
            // a nested page is tracked too.
            Watch(node);
            if (m_tree.SelectedNode == null)
            {
                // Only the first node added is selected. Selecting it raises AfterSelect, which
                // shows its page.
                m_tree.SelectedNode = node;
            }
        }

        private void Watch(TreeNode node)
        {
            CyOptionsTreeNode optionsNode = node as CyOptionsTreeNode;
            if (optionsNode != null)
            {
                optionsNode.Dirty += NodeDirty;
            }
            foreach (TreeNode child in node.Nodes)
            {
                Watch(child);
            }
        }

        private void NodeDirty(object sender, EventArgs e)
        {
            CyOptionsTreeNode node = (CyOptionsTreeNode)sender;
            if (!m_dirtyNodes.Contains(node))
            {
                m_dirtyNodes.Add(node);
            }
        }

        private void TreeAfterSelect(object sender, TreeViewEventArgs e)
        {
            foreach (Control page in m_pagePanel.Controls)
            {
                page.Visible = false;
            }
            CyOptionsTreeNode node = e.Node as CyOptionsTreeNode;
            // Nodes that are not options nodes, or that have no page, leave the panel empty and
            // Reset disabled.
            ICyOptionsControl options = node == null ? null : node.OptionsControl;
            if (options != null)
            {
                ShowPage(options.Control);
            }
            m_resetButton.Enabled = options != null;
        }

        private void ShowPage(Control page)
        {
            if (!m_pagePanel.Controls.Contains(page))
            {
                page.Dock = DockStyle.Fill;
                m_pagePanel.Controls.Add(page);
            }
            page.Visible = true;
            page.BringToFront();
        }

        private void OkClicked(object sender, EventArgs e)
        {
            foreach (CyOptionsTreeNode node in m_dirtyNodes)
            {
                // Puts the page into the panel and shows it before it saves. After the loop, the
                // last saved page is the one on screen.
                ShowPage(node.OptionsControl.Control);
                node.OptionsControl.OnApplyOk();
            }
        }

        /// <summary>
        /// Closed without OK: the pages that took effect at once take their changes back.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Cancel, Escape and the title-bar close all leave the result other than OK. Dirty
            // pages that are not live simply lose their unsaved values.
            if (DialogResult != DialogResult.OK)
            {
                foreach (CyOptionsTreeNode node in m_dirtyNodes)
                {
                    ICyLiveOptionsControl live = node.OptionsControl as ICyLiveOptionsControl;
                    if (live != null)
                    {
                        live.OnApplyCancel();
                    }
                }
            }
            base.OnFormClosed(e);
        }

        private void ResetClicked(object sender, EventArgs e)
        {
            CyOptionsTreeNode node = m_tree.SelectedNode as CyOptionsTreeNode;
            if (node != null && node.OptionsControl != null)
            {
                node.OptionsControl.ResetToDefaults();
                // Marks the page dirty so that OK saves the defaults, and so that a cancel makes a
                // live page restore its earlier values.
                NodeDirty(node, EventArgs.Empty);
            }
        }
    }
}
