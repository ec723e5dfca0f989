using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Base class for tree nodes in the Project Management tree.  Derives from CyTreeNode,
    /// which is the base class for tree nodes in a tree view that remembers hidden nodes.
    /// </summary>
    public abstract class CyPrjMgmtTreeNode : CyTreeNode, ICyTreeNode, IDisposable
    {
        #region Images support

        /// <summary>
        /// The key in the ImageList cache for this node when collapsed.
        /// </summary>
        public abstract string CollapsedImageKey {get;}
        /// <summary>
        /// The key in the ImageList cache for this node when expanded.
        /// </summary>
        public abstract string ExpandedImageKey {get;}

        /// <summary>
        /// The tree view to which this node belongs.  Assumption is that 
        /// the tree view the Project-Management tree view.
        /// </summary>
        protected CyPrjMgmtTreeView ParentTree 
        {
            // Returns null while the node is not attached to a tree, and throws
            // InvalidCastException if it is attached to a tree view of another type.
            get {return (CyPrjMgmtTreeView)TreeView;}
        }

        /// <summary>
        /// Returns the image cached with the file in the res\img directory.
        /// </summary>
        /// <param name="key">Name of the file</param>
        /// <returns>bitmap image</returns>
        protected static Image GetImageFromCache(string key)
        {
            CyPrjMgr theApp = CyPrjMgr.GetAppPlugin();
            return theApp.ExplorerWindow.GetImageFromCache(key);
        }

        /// <summary>
        /// Used to double-check that image is in cache.
        /// </summary>
        /// <param name="key">The key in the dictionary (name of the file).</param>
        /// <returns>Whether the image is in the cache.</returns>
        protected static bool ImageCacheContains(string key)
        {
            CyPrjMgr theApp = CyPrjMgr.GetAppPlugin();
            return theApp.ExplorerWindow.ImageCacheContains(key);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The image when the node is collapsed.
        /// </summary>
        public virtual Image CollapsedImage {get {return GetImageFromCache(CollapsedImageKey);}}

        /// <summary>
        /// The image when the node is expanded.
        /// </summary>
        public virtual Image ExpandedImage {get {return GetImageFromCache(ExpandedImageKey);}}

        /// <summary>
        /// Always show the node even on Solution Wide Analysis.
        /// </summary>
        public virtual bool AlwaysShown {get {return false;}}

        /// <summary>
        /// Read-only properties.
        /// </summary>
        public virtual bool PropertiesReadOnly {get {return false;}}

        /// <summary>
        /// The display name (is different from 'Text' for many nodes).
        /// </summary>
        internal virtual string DisplayName {get {return ((CyPrjMgmtItem)Tag).DisplayName;}}

        /// <summary>
        /// Whether the item can be collapsed on double click.
        /// </summary>
        public virtual bool IsCollapsible {get {return true;} }

        /// <summary>
        /// Whether the item is a container.
        /// </summary>
        public virtual bool ToggleExpandOnDoubleClick {get {return true;}}

        #endregion //Properties

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected CyPrjMgmtTreeNode() : this(string.Empty)
        {
        }

        /// <summary>
        /// Constructor that takes a CyPrjMgmtItem to store in the tag (which is the
        /// underlying project management item being represented).
        /// </summary>
        /// <param name="item"></param>
        protected CyPrjMgmtTreeNode(CyPrjMgmtItem item) : this()
        {
            // Tag must be set before Text, because DisplayName reads the item from Tag; the
            // chained constructor has already set Text to an empty string.
            Tag = item;
            Text = DisplayName;
        }

        /// <summary>
        /// Specifies the text of the node, can be overriden if it does not match
        /// the display name.
        /// </summary>
        /// <param name="text">Text associated with the node.</param>
        protected CyPrjMgmtTreeNode(string text) : base(text)
        {
        }

        #endregion //Constructors

        #region Methods

        /// <summary>
        /// Refreshes the image of the node.
        /// </summary>
        /// <param name="parent">The parent node that containts this node.</param>
        internal virtual void Refresh(CyPrjMgmtTreeView parent)
        {
            if (IsExpanded)
                RefreshImage(parent, ExpandedImageKey, ExpandedImage);
            else
                RefreshImage(parent, CollapsedImageKey, CollapsedImage);
        }

        /// <summary>
        /// Refreshes the image of the node.
        /// </summary>
        protected void RefreshImage(CyPrjMgmtTreeView parent, string key, Image image)
        {
            // Each key is added to the image list only once, so repeated refreshes do not grow the
            // list. The image argument is still fetched from the cache on every call.
            if (!parent.ImageList.ContainsKey(key))
                parent.ImageList.AddImage(key, image);
            // The index is looked up after any add, so it is valid whether or not the key was
            // already present.
            ImageIndex = parent.ImageList.IndexOfKey(key);
        }

        /// <summary>
        /// Expands a node and all of its ancestors, going up the hierarchy.
        /// 
        /// Used when we need to make sure a node is visible.
        /// </summary>
        internal void ExpandUp()
        {
            // Each node expands itself and then its parent, so the whole chain up to the root ends
            // up open. Every ancestor must be a CyPrjMgmtTreeNode, or the cast below throws.
            Expand();
            if (Parent != null)
            {
                CyPrjMgmtTreeNode parentNode = ((CyPrjMgmtTreeNode)Parent);
                parentNode.ExpandUp();
            }
        }

        /// <summary>
        /// Updates a node's display name.
        /// </summary>
        internal void UpdateName()
        {
            // Throws if called after Dispose, because DisplayName reads Tag, which disposal sets
            // to null.
            Text = DisplayName;
        }

        /// <summary>
        /// Gets the root project management item.
        /// </summary>
        /// <returns>The root project management item.</returns>
        internal CyPrjMgmtProject GetRootProject()
        {
            // The walk stops at the first node, starting with this one, whose Tag is a project, so
            // with nested projects the innermost one is returned.
            if (Tag is CyPrjMgmtProject)
            {
                return (CyPrjMgmtProject)(Tag);
            }
            // Returns null on reaching the top of the tree or a parent that is not a
            // project-management node, instead of failing the cast.
            if (Parent == null || !(Parent is CyPrjMgmtTreeNode))
            {
                return null;
            }
            return ((CyPrjMgmtTreeNode)(Parent)).GetRootProject();
        }

        /// <summary>
        /// Method from IDisposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run here, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Makes sure we release tag on disposal.
        /// </summary>
        /// <param name="isDisposing">Whether we are calling from the Dispose method (not finalizer).</param>
        protected virtual void Dispose(bool isDisposing)
        {
            // Tag is cleared only on the explicit Dispose path, so the finalizer never touches
            // other managed objects.
            if (isDisposing)
            {
                Tag = null;
            }
        }  

        /// <summary>
        /// Destructor calls Dispose through finalizer path.
        /// </summary>
        ~CyPrjMgmtTreeNode()
        {
            // Passes false, so only the finalizer-safe part of Dispose(bool) runs.
            Dispose(false);
        }

        /// <summary>
        /// Handles double-click behavior on a node.  Can be expanding/collapsing
        /// a node, as well as starting Schematic-Capture of a component or file.
        /// </summary>
        /// <param name="m_framework">The framework into which we can put
        ///  the action, when double-clicking a node requires an action, like
        /// starting Schematic-Capture on a component.</param>
        internal abstract void HandleDoubleClick(WellaTo m_framework);

        #endregion //Methods
    }
}
