using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using System.Runtime.InteropServices;
using NorleNo.Framework;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.ProjMgmt.GUI
{
    [Guid("4D7645B0-6E0B-4888-A662-2AAA4AA91184")]
    public class CyTreeViewOutput : CyPrjMgmtTreeView, ICyRfrReceivingClient
    {
        public CyTreeViewOutput(WellaTo framework, CyExplorerWindow parent) : base(framework, parent)
        {
            m_mode = CyWrkspcViewMode.Output;

            // register for notification of output file changes
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.OutputFileChange, this);
            // Node order follows the order the model produces, so automatic sorting is turned off.
            Sorted = false;
        }

        #region Properties

        internal override bool SupportDelete { get { return false; } }

        /// <inheritdoc/>
        public override bool CanCopy { get { return false; } }
        /// <inheritdoc/>
        public override bool CanCut { get { return false; } }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the ideal subtree for a project in a throwaway node, then merges it into the live
        /// node so existing nodes and their expansion survive.
        /// </summary>
        private void UpdateProjSubTree(CyPrjMgmtItem currentItem, CyTreeNode currentItemsNode)
        {
            CyPrjMgmtProject proj = (CyPrjMgmtProject)currentItem;

            // create a node corresponding to proj
            CyPrjMgmtTreeNode tempProjNode = CreateNode(proj);
            currentItemsNode.Text = tempProjNode.DisplayName;//support localization for "<no files>"
            if (Workspace.CurrentProject == currentItem)
            {
                currentItemsNode.NodeFont = m_boldFont;
            }
            else
            {
                currentItemsNode.NodeFont = m_normalFont;
            }

            // pre-build subtree describing ideal state based upon the model
            PopulateTempNode(proj, tempProjNode);

            // iterate over the new tree and reconcile outputFile by properly
            // adding new nodes and removing obsolete ones.
            ReconcileOutputFiles(currentItemsNode, tempProjNode);

            // The temporary tree was only a template and is disposed once its content has been
            // merged.
            tempProjNode.Dispose();
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void ReconcileOutputFiles(CyTreeNode currentItemsNode, CyPrjMgmtTreeNode tempProjNode)
        {
            int i = 0;
            // the proj node itself is never removed and always at the top
            // so don't include it in the loop

            // iterate over the nodes of the model's current state
            foreach (CyTreeNode child in tempProjNode.Nodes)
            {
                CyPrjMgmtItem child_output = (CyPrjMgmtItem)child.Tag;
                bool bNodeJustAdded = false;

                // determine whether currentItemsNode's child has changed
                if (i < currentItemsNode.Nodes.Count)
                {
                    CyPrjMgmtItem curNode = (CyPrjMgmtItem) currentItemsNode.Nodes[i].Tag;
                    // A mismatch at index i is either stale live nodes ahead of a matching one, or
                    // a new item that must be inserted.
                    if (curNode.CompareTo(child_output) != 0)
                    {
                        if (Contains(currentItemsNode.Nodes, child_output))
                        {
                            // iterate over nodes in order to effectively manage
                            // sorting on shifted content
                            while (!child_output.DisplayName.StringEqual(curNode.DisplayName))
                            {
                                CyPrjMgmtTreeNode removalNode = (CyPrjMgmtTreeNode) currentItemsNode.Nodes[i];
                                currentItemsNode.Nodes.Remove(removalNode);
                                CleanUpSubTree(removalNode);
                                curNode =
                                    (CyPrjMgmtItem) currentItemsNode.Nodes[i].Tag;
                            }
                        }
                        else
                        {
                            // the content has simply changed in place, so create a new
                            // node for it and insert it
                            CyPrjMgmtTreeNode newTreeNode = CreateNode(child_output);
                            // Missing files are greyed in the ideal tree, so the colour is copied
                            // across.
                            newTreeNode.ForeColor = child.ForeColor;

                            currentItemsNode.Nodes.Insert(i, newTreeNode);
                            bNodeJustAdded = true;
                        }
                    }
                }
                else
                {
                    // there are fewer nodes in the tree than in the current
                    // project state, so create a new node and append it

                    CyPrjMgmtTreeNode newTreeNode = CreateNode(child_output);
                    newTreeNode.ForeColor = child.ForeColor;

                    currentItemsNode.Nodes.Insert(i, newTreeNode);
                    bNodeJustAdded = true;
                }

                // each item is concerned with and controls its own children
                ReconcileOutputFiles(currentItemsNode.Nodes[i], (CyPrjMgmtTreeNode) tempProjNode.Nodes[i]);

                // the model may have just added or replaced a node, so check
                // expansion status
                if (bNodeJustAdded)
                {
                    CyPrjMgmtTreeNode newCurNode = (CyPrjMgmtTreeNode)currentItemsNode;
                    // A newly added node makes its parent chain expand so the addition is visible.
                    newCurNode.ExpandUp();
                }
                i++;
            }

            // iterate over the remaining nodes of the tree, checking to see if
            // each remaining node still exists in the workspace model
            List<CyPrjMgmtTreeNode> nodesToRemove = new List<CyPrjMgmtTreeNode>();
            foreach (CyTreeNode n in currentItemsNode.Nodes)
            {
                // nodes aren't going anywhere after this if statement, so refresh
                ((CyPrjMgmtTreeNode) n).Refresh(this);

                CyPrjMgmtTreeNode m = (CyPrjMgmtTreeNode) n;

                bool itemFound = false;
                foreach (CyTreeNode n2 in tempProjNode.Nodes)
                {
                    CyPrjMgmtItem newTreeItem = (CyPrjMgmtItem) n2.Tag;
                    CyPrjMgmtItem currentCanvasItem = (CyPrjMgmtItem)n.Tag;

                    // Surviving nodes also take the ideal node's colour, so a file that appears or
                    // disappears on disk is greyed or restored.
                    if (newTreeItem.CompareTo(currentCanvasItem) == 0)
                    {
                        itemFound = true;
                        n.ForeColor = n2.ForeColor;
                        break;
                    }
                }

                if (!itemFound && !m.AlwaysShown)
                {
                    nodesToRemove.Add(m);
                }
            }

            // Removal is deferred because the node collection cannot change while it is being
            // enumerated.
            foreach (CyPrjMgmtTreeNode n in nodesToRemove)
            {
                currentItemsNode.Nodes.Remove(n);
                CleanUpSubTree(n);
            }
        }

        /// <summary>
        /// Adds configuration-independent generated files first, then one folder per selected
        /// processor that ends up with any content.
        /// </summary>
        private void PopulateTempNode(CyPrjMgmtProject proj, CyPrjMgmtTreeNode tempProjNode)
        {
            // add in generated files
            foreach (string genFile in CyToolchainBase.GetBuildOutputConfigIndependentFiles(proj))
            {
                // Files ending in .cycdx or .svd are never listed in this pane.
                if (!genFile.EndsWith(".cycdx") && !genFile.EndsWith(".svd"))
                {
                    CyTreeNodeOutputFile outputFile = new CyTreeNodeOutputFile(Path.GetFileName(genFile), genFile);
                    if (!File.Exists(genFile))
                    {
                        outputFile.ForeColor = Color.LightGray;
                    }

                    tempProjNode.Nodes.Add(outputFile);
                }
            }

            // one output folder per processor supported by the project
            foreach (CyDcProcessor proc in proj.SelectedProcessors)
            {
                string name = proc.ToString();
                CyTreeNodeOutputFolder processorNode = new CyTreeNodeOutputFolder(name, name);

                PopulateTempProcNode(proj, processorNode, proc);

                // Empty processor folders are left out so only processors with output appear.
                if (processorNode.Nodes.Count > 0)
                {
                    tempProjNode.Nodes.Add(processorNode);
                }
            }
        }

        private void PopulateTempProcNode(CyPrjMgmtProject proj, CyTreeNodeOutputFolder procNode,
            CyDcProcessor processor)
        {
            // one output folder per compiler supported by the processor
            IEnumerable<ICyToolChain> toolchains =
                CyToolchainMgr.GetAppPlugin().GetSupportedToolchains(processor.Type);

            foreach (ICyToolChain toolchain in toolchains)
            {
                string toolchain_name = toolchain.OutputFolderName;
                CyTreeNodeOutputFolder toolNode = new CyTreeNodeOutputFolder(toolchain_name, toolchain_name);

                PopulateTempToolNode(proj, toolNode, toolchain, processor);

                // Toolchains yielding no configuration folders are left out, for the same reason.
                if (0 < toolNode.Nodes.Count)
                {
                    procNode.Nodes.Add(toolNode);
                }
            }
        }

        private void PopulateTempToolNode(CyPrjMgmtProject proj, CyTreeNodeOutputFolder toolNode,
            ICyToolChain toolchain, CyDcProcessor processor)
        {
            // A configuration appears only when its expanded output directory exists on disk.
            foreach (string configuration in CyPrjMgmtWrkspc.DefaultWorkspaceConfigurations)
            {
                // create a context
                CyBuildContext context = new CyBuildContext(toolchain.Guid, processor, configuration);

                // make sure the directory exists
                string dir = toolchain.GetExpandedOutputDir(proj, context, "");
                // Slashes are made uniform before the existence check and before the path is
                // stored on the node.
                dir = CyPathUtil.MakeSlashesUniform(dir);
                if (Directory.Exists(dir))
                {
                    CyTreeNodeOutputFolder configNode = new CyTreeNodeOutputFolder(context.Configuration, dir);

                    PopulateTempConfigNode(proj, configNode, toolchain, context);

                    toolNode.Nodes.Add(configNode);
                }
            }
        }

        /// <summary>Populates the generated files within a single configuration folder.</summary>
        /// <param name="proj">The project.</param>
        /// <param name="configNode">The configuration node/directory.</param>
        /// <param name="toolchain">Toolchain</param>
        /// <param name="context">Build context with toolchain, processor and configuration information.</param>
        private void PopulateTempConfigNode(CyPrjMgmtProject proj, CyTreeNodeOutputFolder configNode,
            ICyToolChain toolchain, CyBuildContext context)
        {
            // Only C and assembly sources can have listing files, so only those are looked up.
            List<CyPrjMgmtFile> protoFiles = proj.GetFilesByAction(context,
                new CyFileType[] { CyFileType.SOURCE_C, CyFileType.SOURCE_ASM });

            // add "built" files (text files, objects, hex filters so forth)
            foreach (string builtPath in toolchain.GetBuildOutputConfigBasedFiles(proj, context) ??
                new string[] { })
            {
                CyTreeNodeOutputFile output = new CyTreeNodeOutputFile(Path.GetFileName(builtPath), builtPath);
                if (!File.Exists(builtPath))
                {
                    output.ForeColor = Color.LightGray;
                }
                configNode.Nodes.Add(output);
            }

            #region Add Listing Files
            DirectoryInfo configDir = new DirectoryInfo(configNode.Path);
            if (configDir.Exists)
            {
                //Get all the files produced by assemblers in this configuration folder
                const string filter = "*.lst";
                FileInfo[] assemblerOutputs = configDir.GetFiles(filter, SearchOption.TopDirectoryOnly);

                // The listing folder is created only when there are both .lst files and candidate
                // sources, although it can still end up empty.
                if ((assemblerOutputs.Length > 0) && (protoFiles.Count > 0))
                {
                    var dict = new CyDictionary<string, FileInfo>(assemblerOutputs.Length);

                    //load the List File outputs of assemblers into the dictionary
                    foreach (FileInfo inputInfo in assemblerOutputs)
                    {
                        // Listings are matched to sources by file name without extension, for
                        // example main.c to main.lst; two .lst names with the same stem would
                        // collide here.
                        dict.Add(Path.GetFileNameWithoutExtension(inputInfo.Name), inputInfo);
                    }

                    FileInfo fileInfo = null;
                    CyTreeNodeOutputFolder listingFileFolderNode =
                            new CyTreeNodeOutputFolder(CyPrjMgmtResource.ListingCategory, CyPrjMgmtResource.ListingCategory);
                    configNode.Nodes.Add(listingFileFolderNode);

                    //iterate thru the source files in the project
                    foreach (CyPrjMgmtFile file in protoFiles)
                    {
                        //find if we have a corresponding list file for a source piece of code
                        if (dict.TryGetValue(Path.GetFileNameWithoutExtension(file.DisplayName), out fileInfo))
                        {

                            //Check if the Listing file is enabled in the toolchain settings
                            JalvaLorettings settings = file.GetToolchainSetting(context);
                            if (settings != null)
                            {
                                ICyListingFileGenerator lfsettings = settings as ICyListingFileGenerator;
                                // A listing is shown only when the file's settings belong to its
                                // own property page and that toolchain has listing generation
                                // turned on.
                                if (settings.ID == file.PropertyPage && (lfsettings != null) &&
                                        lfsettings.IsListFileGenerationEnabled)
                                {
                                    listingFileFolderNode.Nodes.Add(new CyTreeNodeOutputFile(fileInfo.Name, fileInfo.FullName));
                                }
                            }
                        }
                    }
                }
            }
            #endregion

        }

        /// <summary>
        /// Matches by display name rather than identity, and a node with no tag ends the search as
        /// not found.
        /// </summary>
        protected override bool Contains(System.Collections.IEnumerable nodes, CyPrjMgmtItem item)
        {
            foreach (CyTreeNode n in nodes)
            {
                if (n.Tag == null)
                {
                    return false;
                }
                CyPrjMgmtItem i = (CyPrjMgmtItem)n.Tag;
                if (i.DisplayName.StringEqual(item.DisplayName))
                {
                    return true;
                }
            }

            return base.Contains(nodes, item);
        }

        /// <summary>
        /// Without a workspace node, every project is a root in its own right instead of being
        /// nested under workspace folders.
        /// </summary>
        protected override ICollection<CyPrjMgmtItem> GetRoots()
        {
            // this is similar to the base implementation except that
            // folders, namely, Logic and Simulation folders, are not roots
            // but should be shown if they contain one or more projects with output files

            if (ShowWrkspc)
            {
                return base.GetRoots();
            }

            if (Workspace == null)
            {
                return new List<CyPrjMgmtItem>();
            }

            ICollection<CyPrjMgmtItem> roots = new LinkedList<CyPrjMgmtItem>();

            foreach (CyPrjMgmtProject proj in Workspace.AllProjects)
            {
                roots.Add(proj);
            }

            return roots;
        }

        protected override bool IrrelevantNodeForMode(CyPrjMgmtItem item)
        {
            // return true if you want to remove this item from this mode's tree view
            // note: eliminating an existing tree node this way doesn't delete the
            //       underlying project item so "back" in other window has it still
            return (item is CyPrjMgmtProject || item is CyPrjMgmtWrkspc) ? base.IrrelevantNodeForMode(item) : (!(item is CyPrjMgmtWrkspcFolder) || IsIrrelevantFolder(item as CyPrjMgmtWrkspcFolder));
        }

        private bool IsIrrelevantFolder(CyPrjMgmtWrkspcFolder folder)
        {
            // see if any of folder has a project with output files
            bool irrelevant = true;
            foreach(CyPrjMgmtItem projOrFolder in folder)
            {
                if (projOrFolder is CyPrjMgmtProjectExe)
                {
                    // projects with generated files
                    irrelevant = false;
                    break;
                }
                else
                {
                    CyPrjMgmtWrkspcFolder workspaceFolderOfFolder =
                        projOrFolder as CyPrjMgmtWrkspcFolder;
                    if (workspaceFolderOfFolder != null)
                    {
                        // Any nested folder with an executable project makes the parent folder
                        // relevant too.
                        irrelevant &= IsIrrelevantFolder(workspaceFolderOfFolder);
                    }
                }

            }

            return irrelevant;
        }

        /// <inheritdoc/>
        protected override void UpdateTreeView(CyPrjMgmtItem currentItem, CyTreeNode currentItemsNode,
            bool collapseChildren = false)
        {
            // ensure that overridden attributes of parent are set in this tree view,
            // namely, font and icon
            ((CyPrjMgmtTreeNode) currentItemsNode).Refresh(this);

            if (currentItem is CyPrjMgmtProject)
            {
                UpdateProjSubTree(currentItem, currentItemsNode);
            }
            else
            {
                base.UpdateTreeView(currentItem, currentItemsNode, false);
            }
        }

        #region Drag and Drop
        /// <summary>
        /// Output nodes cannot be dragged and nothing can be dropped onto this pane.
        /// </summary>
        protected override void OnItemDrag(CyTreeViewItemDragEventArgs e)
        {}

        protected override void OnDragDrop(DragEventArgs drgevent)
        { drgevent.Effect = DragDropEffects.None; }

        /// <inheritdoc/>
        protected override void OnDragEnter(DragEventArgs drgevent)
        { drgevent.Effect = DragDropEffects.None; }

        /// <inheritdoc/>
        protected override void OnDragOver(DragEventArgs drgevent)
        { drgevent.Effect = DragDropEffects.None; }
        #endregion

        /// <inheritdoc/>
        internal override void PreCloseWorkspace()
        {
            // close docs that may be open
            base.PreCloseWorkspace();

            // Open output documents are closed when the workspace closes, after the base view
            // closes its own.
            foreach (CyPrjMgmtTreeNode curNode in this)
            {
                CyTreeFileNode file_node = curNode as CyTreeFileNode;
                if (file_node != null)
                {
                    CyPrjMgmtItem curItem = curNode.Tag as CyPrjMgmtItem;
                    ICyDocument doc = m_framework.DocumentManager.FindOpenDocumentByCanonicalName(curItem.VirtualName);
                    if (doc != null)
                    {
                        m_framework.DocumentManager.Close(doc);
                    }
                }
            }
        }

        #endregion

        #region Members and properties of class

        private CyRfrMgr RfrMgr
        {
            get { return CyApp.GetCurrentApp().RfrMgr; }
        }
        #endregion

        #region ICyRfrReceivingClient Members

        /// <see cref="ICyRfrReceivingClient.ProcessTkt"/>
        public void ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            // Notifications that arrive while the pane is closing are ignored so the tree is not
            // rebuilt mid-teardown.
            if (CloseInProgress)
            {
                return;
            }
            UpdateTreeView();
        }
        #endregion
    }
}
