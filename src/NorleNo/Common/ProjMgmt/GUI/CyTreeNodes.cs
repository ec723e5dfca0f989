using System;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// A folder of the explorer: an item's folder, or a grouping node that only has a text.
    /// Double-clicking opens or closes it.
    /// </summary>
    public class CyTreeFolderNode : CyPrjMgmtTreeNode
    {
        public CyTreeFolderNode(CyPrjMgmtItem item)
            : base(item)
        {
        }

        public CyTreeFolderNode(string text)
            : base(text)
        {
        }

        public override string CollapsedImageKey
        {
            get { return "folderClosed"; }
        }

        public override string ExpandedImageKey
        {
            get { return "folderOpen"; }
        }

        internal override void HandleDoubleClick(WellaTo framework)
        {
            if (IsExpanded)
                Collapse();
            else
                Expand();
        }
    }

    /// <summary>
    /// A folder of build results (processor, toolchain, configuration) in the Results view. Its tag
    /// is a virtual folder named by the text, so the view reconciles and recreates it like any item.
    /// </summary>
    public class CyTreeNodeOutputFolder : CyTreeFolderNode
    {
        public string Path { get; private set; }

        public CyTreeNodeOutputFolder(string text, string path)
            : base(new CyPrjMgmtFolder(text))
        {
            Path = path;
        }
    }

    /// <summary>
    /// A file the build made. Its tag is a generated-file item for the path, so the view creates,
    /// compares and closes it like the project's own files.
    /// </summary>
    public class CyTreeNodeOutputFile : CyTreeFileNode
    {
        public string Path { get; private set; }

        public CyTreeNodeOutputFile(string text, string path)
            : base(new CyPrjMgmtFileGenerated(CyAbsPath.Convert(path).Value, Model.CyBuildType.NONE))
        {
            Path = path;
        }
    }

    /// <summary>
    /// The schematic of a design project's top component, shown first under the project;
    /// double-clicking opens it.
    /// </summary>
    public class CyTreeTopDesignNode : CyPrjMgmtTreeNode
    {
        private readonly CyPrjMgmtComponent m_component;

        public CyTreeTopDesignNode(CyPrjMgmtComponent topComponent, string displayName)
            : base(displayName)
        {
            m_component = topComponent;
            Name = CyPrjMgmtResource.TopSchematic;
        }

        public override string CollapsedImageKey
        {
            get { return "Schematic File"; }
        }

        public override string ExpandedImageKey
        {
            get { return CollapsedImageKey; }
        }

        internal override void HandleDoubleClick(WellaTo framework)
        {
            var project = m_component != null ? m_component.Project as CyPrjMgmtProjectPrivoNoExe : null;
            string file = project != null ? project.GetBestFitFileForTopComponent(CyComponentRepTypeEnums.SCHEMATIC) : null;
            if (string.IsNullOrEmpty(file))
                return;
            CyErr err;
            framework.DocumentManager.OpenFile(file, out err);
            if (err.IsNotOk)
                NorleNo.Framework.fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, file, err.Message);
        }
    }

    /// <summary>
    /// The workspace at the root of the views: its name and how many projects it holds.
    /// </summary>
    public class CyTreeWorkSpaceNode : CyPrjMgmtTreeNode
    {
        public CyTreeWorkSpaceNode(CyPrjMgmtItem item)
            : base(item)
        {
            // Save leaves the tree as it is, and a change of the workspace's own (its Code
            // dependencies) leaves it too, so the node redraws its '*' here, as a project's does.
            ((CyPrjMgmtWrkspc)item).Modified += wrkspc_Changed;
            ((CyPrjMgmtWrkspc)item).EventSaved += wrkspc_Changed;
        }

        private void wrkspc_Changed(object sender, EventArgs e)
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
                app.BeginInvoke(new Action(UpdateName));
            else
                UpdateName();
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                ((CyPrjMgmtWrkspc)Tag).Modified -= wrkspc_Changed;
                ((CyPrjMgmtWrkspc)Tag).EventSaved -= wrkspc_Changed;
            }
            base.Dispose(isDisposing);
        }

        public override string CollapsedImageKey
        {
            get { return "workspace"; }
        }

        public override string ExpandedImageKey
        {
            get { return CollapsedImageKey; }
        }

        internal override string DisplayName
        {
            get
            {
                var wrkspc = (CyPrjMgmtWrkspc)Tag;
                string text = string.Format("{0} '{1}' ({2} {3})", CyPrjMgmtResource.WorkspaceName, wrkspc.DisplayName,
                    wrkspc.ProjectCount, wrkspc.ProjectCount == 1 ? CyPrjMgmtResource.Project : CyPrjMgmtResource.Projects);
                return wrkspc.IsModified ? "*" + text : text;
            }
        }

        internal override void HandleDoubleClick(WellaTo framework)
        {
        }
    }

    /// <summary>
    /// A project of the workspace that is not loaded; it is loaded again from its menu.
    /// </summary>
    public class CyTreeUnloadedProjectNode : CyPrjMgmtTreeNode
    {
        public CyTreeUnloadedProjectNode(CyPrjMgmtItem item)
            : base(item)
        {
            ForeColor = System.Drawing.SystemColors.GrayText;
        }

        public override string CollapsedImageKey
        {
            get { return "genProject"; }
        }

        public override string ExpandedImageKey
        {
            get { return CollapsedImageKey; }
        }

        internal override string DisplayName
        {
            get { return string.Format("{0} '{1}' (unloaded)", CyPrjMgmtResource.Project, ((CyPrjMgmtItem)Tag).DisplayName); }
        }

        internal override void HandleDoubleClick(WellaTo framework)
        {
        }
    }
}
