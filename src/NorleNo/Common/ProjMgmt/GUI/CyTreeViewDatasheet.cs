using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    [Guid("DB166A4C-8E8A-4057-A268-9C7456F1A217")]
    public class CyTreeViewDatasheet : CyPrjMgmtTreeView, ICyRfrReceivingClient
    {
        public CyTreeViewDatasheet(WellaTo framework, CyExplorerWindow parent) :
            base(framework, parent)
        {
            m_mode = CyWrkspcViewMode.Datasheet;

            // register for notification of device datasheet changes
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.DeviceDatasheetsAddRemove, this);
        }

        protected override void Dispose(bool disposing)
        {
            // unregister from all notifications
            if (disposing)
            {
                // The pane registers with the refresh manager on construction, so it unregisters
                // here to stop further notifications.
                RfrMgr.UnRegisterAllActions(this);
            }
            base.Dispose(disposing);
        }

        protected override bool IrrelevantNodeForMode(CyPrjMgmtItem item)
        {
            return !(item is CyPrjMgmtProjectPrivoNoExe || item is CyPrjMgmtWrkspc || item is CyPrjMgmtWrkspcFolder) || base.IrrelevantNodeForMode(item);
        }

        protected override void UpdateTreeView(CyPrjMgmtItem currentItem, CyTreeNode currentItemsNode,
            bool collapseChildren = false)
        {
            base.UpdateTreeView(currentItem, currentItemsNode, false);
            // Device datasheets go directly under the project, dated ones under a guides folder,
            // then the project datasheet, then component datasheets.
            if (currentItem is CyPrjMgmtProjectPrivoNoExe)
            {
                CyPrjMgmtProjectPrivoNoExe proj = currentItem as CyPrjMgmtProjectPrivoNoExe;
                CyDeviceDocSet docSet = m_parent.GetDeviceDatasheets(proj);

                // First add on The generic datasheets for the device and package. (Non Date.Stamp)
                List<CyDatasheetDoc> nondwDocs = new List<CyDatasheetDoc>(docSet.GetNonDwCompDatasheets());
                foreach (CyDatasheetDoc doc in nondwDocs)
                {
                    AddDataSheet(doc, currentItemsNode, false);
                }

                // Create a System Ref Guides folder to hold all other (Date.Stamp) datasheets.
                CyTreeFolderNode sysRefGuideNode = new CyTreeFolderNode(CyPrjMgmtResource.SysRefGuidesTreeNodeText);
                currentItemsNode.Nodes.Add(sysRefGuideNode);
                sysRefGuideNode.Refresh(this);

                // Add on the device datasheet and pinout datasheet.
                List<CyCompDoc> docs = new List<CyCompDoc>(System.Linq.Enumerable.OfType<CyCompDoc>(docSet.GetDwCompDatasheets()));
                foreach (CyCompDoc doc in docs)
                {
                    AddDataSheet(doc, sysRefGuideNode, false);
                }

                // Add the per project datasheet to the current item
                CyProjectDatasheetDoc projDoc = m_parent.GetProjectDatasheet(proj);
                if (projDoc != null)
                {
                    AddDataSheet(projDoc, currentItemsNode, false);
                }

                // All Components used in the schematics.
                List<CyCompDoc> dataSheetList;
                // Component datasheets that share a name are grouped in one folder and sorted by
                // path; a datasheet with a unique name is added straight under the project.
                if (m_parent.GetComponentDatasheets(proj.VirtualName, out dataSheetList))
                {
                    Dictionary<string, List<CyCompDoc>> buckets = CreateDocDictionary(dataSheetList);

                    CyTreeFolderNode nameGroupingNode = null;
                    foreach (KeyValuePair<string, List<CyCompDoc>> pair in buckets)
                    {
                        // If there are multiple versions of a datasheet, create a group for them.
                        if (pair.Value.Count > 1)
                        {
                            nameGroupingNode = new CyTreeFolderNode(pair.Key);
                            currentItemsNode.Nodes.Add(nameGroupingNode);
                            nameGroupingNode.Refresh(this);

                            // Sort the Datasheet list by path.
                            pair.Value.Sort(delegate(CyCompDoc one, CyCompDoc two)
                                {
                                    return one.Path.CompareTo(two.Path);
                                }
                            );

                            // Add all multiple datasheets to the tree.
                            foreach (CyCompDoc doc in pair.Value)
                            {
                                AddDataSheet(doc, nameGroupingNode, true);
                            }
                        }
                        else
                        {
                            // There is only one of the datasheets, don't create a group.
                            AddDataSheet(pair.Value[0], currentItemsNode, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Groups documents by name, keeping each group in input order; an empty list gives an
        /// empty dictionary.
        /// </summary>
        private static Dictionary<string, List<CyCompDoc>> CreateDocDictionary(List<CyCompDoc> docList)
        {
            Dictionary<string, List<CyCompDoc>> buckets = new Dictionary<string, List<CyCompDoc>>();

            for (int i = 0; i <= docList.Count - 1; i++)
            {
                var key = docList[i].Name;
                // Check to see if there's a bucket that the current list can go in.
                if (!buckets.ContainsKey(key))
                {
                    // No bucket was found, create a new bucket.
                    List<CyCompDoc> tempList = new List<CyCompDoc>();
                    tempList.Add(docList[i]);
                    buckets.Add(key, tempList);
                }
                else
                {
                    // A bucket already existed, just add the element.
                    buckets[key].Add(docList[i]);
                }
            }

            return buckets;
        }

        protected override void OnNodeMouseClick(CyTreeNodeMouseClickEventArgs e)
        {
            CyTreeNode node = e.Node;
            if (node != null)
            {
                // Any click selects the node first, so the context menu acts on the item that was
                // right-clicked.
                SelectedNode = node;
                if (e.Button == System.Windows.Forms.MouseButtons.Right && node is CyTreeDataSheetNode)
                {
                    CyCtrlrDatasheet instance = CyCtrlrDatasheet.Instance;
                    CyPopupMenu contextMenu = instance.GetCtrlContextMenu(m_framework);
                    contextMenu.UpdateLinksAndShow(this, e.Location);
                }
            }
            base.OnNodeMouseClick(e);
        }

        private void AddDataSheet(CyDatasheetDoc doc, CyTreeNode currentItemsNode, bool isComponent)
        {
            CyTreeDataSheetNode candidate = new CyTreeDataSheetNode(doc, isComponent);
            string displayName = Path.GetFileName(doc.Path);
            // Nodes are skipped when a child already carries this file name as its key, which
            // avoids duplicates on repeated refreshes.
            if (!currentItemsNode.Nodes.ContainsKey(displayName))
            {
                currentItemsNode.Nodes.Add(candidate);
                candidate.Refresh(this);
            }
        }

        private CyRfrMgr RfrMgr
        {
            get { return CyApp.GetCurrentApp().RfrMgr; }
        }

        /// <inheritdoc/>
        public void ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            if (CloseInProgress)
            {
                return;
            }

            UpdateTreeView();
        }
    }

    /// <summary>
    /// Keeps track of component and its corresponding project when a user tries to drag and drop a component.
    /// </summary>
    public class CyDragDropComponentImport
    {
        public readonly string ComponentName;
        public readonly string ProjectPath;

        /// <summary>
        /// Creates a drag and drop object from the specified component name and project path.
        /// </summary>
        /// <param name="componentName">The name of the component.</param>
        /// <param name="projectPath">The path to the project.</param>
        public CyDragDropComponentImport(string componentName, string projectPath)
        {
            ComponentName = componentName;
            ProjectPath = projectPath;
        }
    }
}
