/*
 * Controller for project files whose names may not change. It refuses renames with a message and
 * strips rename, copy, cut, build settings and compile from the base context menu. For an item
 * whose display name ends in ".cydwr" it creates a CyDwrTreeNode instead of the base node. That
 * node fills its children with one CyDwrTabTreeNode per editor the project's DWR manager reports.
 * It rebuilds them when the refresh manager delivers a DWR_Generate_Completed ticket for its own
 * project, and it unregisters when disposed. Double-clicking a tab sends the DWR manager to a
 * document location named by the tab.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.DWR;


namespace NorleNo.Common.ProjMgmt.GUI
{
    class CyCtrlrNameRestrictedFile : CyCtrlrFileBaseClass
    {
        public static CyCtrlrNameRestrictedFile Instance
        {
            get
            {
                // Returns the app-wide instance stored in the data repository under CONTROLLER,
                // supplying a lambda that builds one.
                return CyApp.GetCurrentApp().GetFromDataRepository<CyCtrlrNameRestrictedFile>(CONTROLLER,
                    () => new CyCtrlrNameRestrictedFile());
            }
        }
        /// <summary>
        /// Repository key for this controller type, distinct from the key used by the
        /// generated-file controller.
        /// </summary>
        private const String CONTROLLER = "DF1E99D0-9550-4bad-96F3-EFB5B494EDB5";
        public class CyDwrTreeNode : CyTreeFileNode, ICyRfrReceivingClient
        {
            /// <summary>
            /// Project captured at construction; ProcessTkt compares incoming tickets against it by
            /// reference.
            /// </summary>
            private readonly CyPrjMgmtProjectPrivoNoExe m_proj;
            public CyDwrTreeNode(CyPrjMgmtItem item)
                :base(item)
            {
                // The cast throws if the item's project is not a CyPrjMgmtProjectPrivoNoExe, so this
                // node is only valid for such projects.
                m_proj = (CyPrjMgmtProjectPrivoNoExe)item.Project;
                // Tabs are built before registration, so the node has children even if no
                // generation ticket ever arrives.
                SetupTabNodes();
                // Subscribes this node to DWR_Generate_Completed so that ProcessTkt can rebuild
                // the tabs after generation; Dispose removes the subscription.
                CyApp.Current.RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.DWR_Generate_Completed, this, false);
            }

            public override bool ToggleExpandOnDoubleClick
            {
                get { return false; }
            }

            internal override string DisplayName
            {
                get{
                    // Tag holds the item this node was built from; an item shown as
                    // "Design01.cydwr" gives the text "Design Wide Resources (Design01.cydwr)".
                    CyPrjMgmtItem item = (CyPrjMgmtItem)Tag;
                    return string.Format("Design Wide Resources ({0})",item.DisplayName);
                }
            }

            private void SetupTabNodes()
            {
                // Clearing first makes repeated calls from ProcessTkt replace the tabs instead of
                // appending duplicates.
                Nodes.Clear();
                CyDWRMgr mgr = m_proj.DWRMgr;
                IList<Tuple<String, Image>> eds = mgr.GetAvailableEditors();
                foreach(Tuple<String,Image> tup in eds)
                {
                    // Item1 is the editor name, used as the tab text and image key suffix, and
                    // Item2 is its image; every tab shares the same DWR manager.
                    Nodes.Add(new CyDwrTabTreeNode(tup.Item1,tup.Item2,mgr));
                }
            }

            internal override void Refresh(CyPrjMgmtTreeView parent)
            {
                // Refreshes this node through the base first, then each tab; the loop casts every
                // child to CyDwrTabTreeNode, which is the only type SetupTabNodes adds.
                base.Refresh(parent);
                foreach (CyDwrTabTreeNode node in Nodes)
                {
                    node.Refresh(parent);
                }
            }

            protected override void Dispose(bool isDisposing)
            {
                if (isDisposing)
                {
                    // Unregistering happens only on explicit disposal and drops every action this
                    // node registered with the refresh manager.
                    CyApp.Current.RfrMgr.UnRegisterAllActions(this);
                }
                base.Dispose(isDisposing);
            }

            #region ICyRfrReceivingClient Members

            public void ProcessTkt(List<ICyRfrTkt> rfrInfos)
            {
                // A batch may hold tickets for several projects; the tabs are rebuilt at most once
                // per batch, and only if some ticket names this node's project.
                bool SetupNodes = false;
                foreach(ICyRfrTkt tkt in rfrInfos)
                {
                    if (tkt.Project == m_proj)
                    {
                        SetupNodes = true;
                    }
                }
                if(SetupNodes)
                {
                    SetupTabNodes();
                }
            }

            #endregion
        }

        public class CyDwrTabTreeNode : CyPrjMgmtTreeNode
        {
            /// <summary>
            /// Manager shared with the parent node and its sibling tabs; it resolves where a
            /// double-click navigates.
            /// </summary>
            private readonly CyDWRMgr m_dwrMgr;
            private readonly Image m_img;
            public CyDwrTabTreeNode(String name, Image img,CyDWRMgr dwrMgr)
                : base(name)
            {
                m_dwrMgr = dwrMgr;
                m_img = img;
            }

            public override Image CollapsedImage
            {
                get { return m_img; }
            }

            public override Image ExpandedImage
            {
                get { return m_img; }
            }

            public override string CollapsedImageKey
            {
                // The key is "DWR" plus the tab text, so a tab named "Pins" uses "DWRPins" for
                // both collapsed and expanded states.
                get { return "DWR" + Text; }
            }

            public override string ExpandedImageKey
            {
                get { return "DWR" + Text; }
            }

            internal override void HandleDoubleClick(NorleNo.Framework.WellaTo m_framework)
            {
                // Builds a document location from the tab name with two empty strings and asks the
                // manager to go to it.
                m_dwrMgr.GoToDocLoc(m_dwrMgr.CreateDocLoc(Text, "", ""));
            }
        }

        public override bool CanBeRenamedTo(CyPrjMgmtItem item, string newName, out string msg)
        {
            // Unlike the generated-file controller, this one refuses the rename with a message the
            // caller can show.
            msg = "Restricted name file. Cannot be renamed";
            return false;
        }

        public override NorleNo.Framework.CyPopupMenu GetCtrlContextMenu(NorleNo.Framework.WellaTo framework, CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            NorleNo.Framework.CyButtonCommand rename = framework.GetCommand(CyPrjMgr.RenameId) as NorleNo.Framework.CyButtonCommand;
            NorleNo.Framework.CyButtonCommand buildSettings = framework.GetCommand(CyPrjMgr.BuildSettingsContextMenuId) as NorleNo.Framework.CyButtonCommand;
            NorleNo.Framework.CyButtonCommand compileFile = framework.GetCommand(CyPrjMgr.CompileFileCmdId) as NorleNo.Framework.CyButtonCommand;
            NorleNo.Framework.CyButtonCommand copy = framework.GetCommand(NorleNo.Framework.CyCommandIDs.EditCopy) as NorleNo.Framework.CyButtonCommand;
            NorleNo.Framework.CyButtonCommand cut = framework.GetCommand(NorleNo.Framework.CyCommandIDs.EditCut) as NorleNo.Framework.CyButtonCommand;

            // Starts from the base menu and removes links; IndexOf returns a negative index for a
            // command the menu lacks, and that command is then skipped.
            NorleNo.Framework.CyPopupMenu CtrlPopupMenuCommands = base.GetCtrlContextMenu(framework, item, mode);

            int indx = CtrlPopupMenuCommands.CommandLinks.IndexOf(rename.FullName, false);
            if (indx >= 0)
            {
                CtrlPopupMenuCommands.CommandLinks.RemoveAt(indx);
            }

            indx = CtrlPopupMenuCommands.CommandLinks.IndexOf(copy.FullName, false);
            if (indx >= 0)
            {
                CtrlPopupMenuCommands.CommandLinks.RemoveAt(indx);
            }

            indx = CtrlPopupMenuCommands.CommandLinks.IndexOf(cut.FullName, false);
            if (indx >= 0)
            {
                CtrlPopupMenuCommands.CommandLinks.RemoveAt(indx);
            }


            indx = CtrlPopupMenuCommands.CommandLinks.IndexOf(buildSettings.FullName, false);
            if (indx >= 0)
            {
                CtrlPopupMenuCommands.CommandLinks.RemoveAt(indx);
            }

            indx = CtrlPopupMenuCommands.CommandLinks.IndexOf(compileFile.FullName, false);
            if (indx >= 0)
            {
                CtrlPopupMenuCommands.CommandLinks.RemoveAt(indx);
            }

            return CtrlPopupMenuCommands;
        }

        public override CyPrjMgmtTreeNode CreateNode(CyPrjMgmtItem item, CyWrkspcViewMode mode, System.Drawing.Font baseFont)
        {
            // EndsWith here is case-sensitive, so "Design.CYDWR" gets the base node and not the
            // resource tree.
            if (!item.DisplayName.EndsWith(".cydwr"))
            {
                return base.CreateNode(item, mode, baseFont);
            }
            return new CyDwrTreeNode(item);
        }
    }
}
