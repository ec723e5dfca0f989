/*
 * Shows the project tree in source mode, with components pruned from it. An executable's generated
 * architecture folder is refreshed with its children collapsed. After the base refresh, a
 * top-design node for the best-fit schematic file is added, renamed or removed under the
 * executable project's node. Drops onto that top-design node are refused before the base validity
 * check runs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace NorleNo.Common.ProjMgmt.GUI
{
    [Guid("E5D57EDC-07EC-4c98-81A1-65EAFFC55DF1")]
    public class CyTreeViewSource : CyPrjMgmtTreeView
    {
        public CyTreeViewSource(WellaTo framework, CyExplorerWindow parent) :
            base(framework, parent)
        {
            m_mode = CyWrkspcViewMode.Source;
        }

        protected override void CheckDropValidity(DragEventArgs e)
        {
            // The drag event gives screen coordinates, so they are converted to client space to
            // find the node under the cursor.
            CyTreeNode node = GetNodeAt(PointToClient(new System.Drawing.Point(e.X, e.Y)));
            if (node is CyTreeTopDesignNode)
            {
                e.Effect = DragDropEffects.None;
                // Returning right after setting None keeps the base check from overriding the
                // refusal.
                return;
            }

            base.CheckDropValidity(e);
        }

        protected override bool IrrelevantNodeForMode(CyPrjMgmtItem item)
        {
            return item is CyPrjMgmtComponent || base.IrrelevantNodeForMode(item);
        }

        protected override void UpdateTreeView(CyPrjMgmtItem currentItem, CyTreeNode currentItemsNode,
            bool collapseChildren = false)
        {
            // This applies only when the caller didn't already ask for collapse. A physical folder
            // whose display name equals the file name of the executable's generated architecture
            // directory gets its children collapsed.
            if (!collapseChildren && currentItem is CyPrjMgmtPhyFolder)
            {
                CyPrjMgmtProject proj = currentItem.Project;
                CyPrjMgmtProjectPrivoNoExe exe = proj as CyPrjMgmtProjectPrivoNoExe;
                if (exe != null)
                {
                    CyAbsPath architectureDir = exe.GenArchitectureDir;
                    if (architectureDir.FileName.ToString() == currentItem.DisplayName)
                    {
                        collapseChildren = true;
                    }
                }
            }
            base.UpdateTreeView(currentItem, currentItemsNode, collapseChildren);
            if (currentItem is CyPrjMgmtProjectPrivoNoExe)
            {
                CyPrjMgmtProjectPrivoNoExe exe = (CyPrjMgmtProjectPrivoNoExe) currentItem;
                string topDesignFile = exe.GetBestFitFileForTopComponent(CyComponentRepTypeEnums.SCHEMATIC);
                if (!String.IsNullOrEmpty(topDesignFile))
                {
                    string displayName = Path.GetFileName(topDesignFile);
                    CyTreeTopDesignNode candidate = new CyTreeTopDesignNode(exe.TopComponent, displayName);
                    // A node already stored under the same Name is reused and only its Text is
                    // updated, so repeated refreshes don't add a second top-design entry.
                    if (!currentItemsNode.Nodes.ContainsKey(candidate.Name))
                    {
                        currentItemsNode.Nodes.Add(candidate);
                        candidate.Refresh(this);
                    }
                    else
                    {
                        CyTreeNode node = currentItemsNode.Nodes[candidate.Name];
                        node.Text = displayName;
                    }
                }
                else
                {
                    // With no best-fit schematic file, any node stored under the TopSchematic
                    // resource key is removed.
                    if (currentItemsNode.Nodes.ContainsKey(CyPrjMgmtResource.TopSchematic))
                    {
                        currentItemsNode.Nodes.RemoveByKey(CyPrjMgmtResource.TopSchematic);
                    }
                }
            }
        }
    }
}
