/*
 * Dialog for choosing which component instances get debug windows. Each time it is shown, it
 * rebuilds a tree from the manager's top-level instances and their children. Each node is tagged
 * with its instance and starts checked if the manager reports that instance's window as active. OK
 * walks every node and passes the instance and checked pairs to the manager's
 * SetupComponentWindows. The toolbar only changes expansion or check state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger.Extensions.Components;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger 
{

    public partial class CyComponentDebugSelector : CyDialog
    {
        public CyComponentDebugSelector(CyComponentDebugMgr compMgr)
        {
            InitializeComponent();

            AddHelp("Debugger/Component_Window_Selector.htm");

            // Set after InitializeComponent, so the designed size becomes the smallest size the
            // user can resize to.
            MinimumSize = Size;
            AcceptButton = m_btnOk;
            CancelButton = m_btnCancel;

            // switch accept and cancel buttons
            System.Drawing.Point temp = m_btnOk.Location;
            m_btnOk.Location = m_btnCancel.Location;
            m_btnCancel.Location = temp;

            CreateControl();
            SetupButtons();

            // Nothing earlier in the constructor reads the manager, but RefreshNodes and the OK
            // handler depend on it.
            m_compMgr = compMgr;
        }

        /// <summary>
        /// Shows the dialog with the specified component highlighted
        /// </summary>
        public DialogResult ShowDialog(CyComponentInst inst)
        {
            // Rebuilding on every show makes the check states match the manager's current windows,
            // and drops checks left over from a cancelled earlier show.
            RefreshNodes();

            if (inst != null)
            {
                // Matching is by reference and stops at the first hit. If the instance is not in
                // the tree, nothing gets selected.
                foreach (CyTreeNode node in m_treeComponents.GetAllNodesInTree())
                {
                    if (ReferenceEquals(node.Tag, inst))
                    {
                        node.Expand();
                        // need to do this so that the tree view gets updated and scrolled
                        m_treeComponents.SelectedNode = node;
                        break;
                    }
                }
            }
            return base.ShowDialog();
        }

        /// <summary>
        /// Shows the dialog without highlighting a component
        /// </summary>
        public new DialogResult ShowDialog()
        {
            // This method hides Form.ShowDialog rather than overriding it, so a call made through
            // a Form reference skips RefreshNodes.
            return ShowDialog(null);
        }

        private void SetupButtons()
        {
            ImageList list = new ImageList();
            list.ColorDepth = ColorDepth.Depth32Bit;
            // All four button images are taken by index from this one strip, loaded through
            // ExpandAll's ImageList.
            list.Images.AddStrip(GarneZaImage.ExpandAll.ImageList);
            m_toolStrip.ImageList = list;

            m_btnExpandAll.Image = list.Images[GarneZaImage.ExpandAll.Index];
            m_btnCollapseAll.Image = list.Images[GarneZaImage.CollapseAll.Index];
            m_btnCheckAll.Image = list.Images[GarneZaImage.CheckAll.Index];
            m_btnUncheckAll.Image = list.Images[GarneZaImage.UncheckAll.Index];
        }

        private void RefreshNodes()
        {
            m_treeComponents.Nodes.Clear();
            foreach (CyComponentInst inst in m_compMgr.TopLevelComponentInstances)
            {
                m_treeComponents.Nodes.Add(CreateNode(inst));
            }
        }

        private CyTreeNode CreateNode(CyComponentInst inst)
        {
            CyTreeNode node = new CyTreeNode(inst.Name);
            // A checkbox appears only for instances with memories or registers. For example, 0
            // memories and 2 registers still shows one.
            node.CheckBoxDisplayRequested = inst.Memories.Length > 0 || inst.Registers.Length > 0;
            node.Checked = m_compMgr.IsWindowActive(inst);
            node.Tag = inst;
            
            foreach (CyComponentInst child in inst.Children)
            {
                node.Nodes.Add(CreateNode(child));
            }
            return node;
        }

        private void m_btnOk_Click(object sender, EventArgs e)
        {
            List<CyPair<CyComponentInst, bool>> SetupList = new List<CyPair<CyComponentInst, bool>>();
            foreach (CyTreeNode node in m_treeComponents.GetAllNodesInTree())
            {
                // Every node is sent, checked or not, so the manager receives the full desired
                // state. The cast holds because CreateNode sets every Tag.
                SetupList.Add(new CyPair<CyComponentInst, bool>((CyComponentInst)node.Tag, node.Checked));
            }
            m_compMgr.SetupComponentWindows(SetupList);
        }

        private void m_btnExpandAll_Click(object sender, EventArgs e)
        {
            m_treeComponents.ExpandAll();
        }

        private void m_btnCollapseAll_Click(object sender, EventArgs e)
        {
            m_treeComponents.CollapseAll();
        }

        private void m_btnCheckAll_Click(object sender, EventArgs e)
        {
            // This also checks nodes whose checkbox is hidden, and OK still sends those values.
            foreach (CyTreeNode node in m_treeComponents.GetAllNodesInTree())
            {
                node.Checked = true;
            }
        }

        private void m_btnUncheckAll_Click(object sender, EventArgs e)
        {
            foreach (CyTreeNode node in m_treeComponents.GetAllNodesInTree())
            {
                node.Checked = false;
            }
        }
    }
}
