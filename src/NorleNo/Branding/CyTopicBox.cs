/*
 * A WinForms user control that paints a gradient title strip above a docked CyTopicTree and keeps
 * its own height fitted to the tree nodes currently shown. Adding or clearing nodes, and each
 * expand or collapse, calls UpdateSize. UpdateSize unions the bounds of the visible nodes and adds
 * the Padding that OnPaint sets from the title height, then applies the result to MinimumSize and
 * Size. BeginNodeUpdate and EndNodeUpdate bracket bulk changes: while suspended, UpdateSize only
 * records that a resize is owed, and EndNodeUpdate carries it out. SaveState and RestoreState hold
 * a single saved tree state, which a restore consumes.
 */
namespace NorleNo.Branding
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;


    /// <summary>
    ///  Create a Tree where the topic tree control's tree grows
    ///  dynamically and automatically as new node(s) added to the tree.
    /// </summary>
    public class CyTopicBox : UserControl
    {
        #region Private Members

        /// <summary>
        /// Gap in pixels between the title text and the tree; OnPaint adds it to the top padding
        /// and fills it with BackColor.
        /// </summary>
        private const int m_titleToTreePadding = 5;
        private IContainer components;
        private CyTopicTree m_treeView;
        /// <summary>
        /// Set when UpdateSize runs while suspended, so EndNodeUpdate knows a resize was skipped.
        /// </summary>
        private bool m_autoSizeUpdateNeeded;
        /// <summary>
        /// Set by SaveState; null until a save and again after RestoreState applies it.
        /// </summary>
        private NorleNo.Common.Base.CyTreeState m_treeState;
        /// <summary>
        /// True between BeginNodeUpdate and EndNodeUpdate; a plain bool, so the first EndNodeUpdate
        /// ends nested Begin calls too.
        /// </summary>
        private bool m_suspended = false;

        #endregion

        #region Init Code

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The tree is docked to Fill, so the top Padding set in OnPaint is what places it below
        /// the title strip.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_treeView = new CyTopicTree();
            this.SuspendLayout();
            // 
            // m_treeView
            // 
            this.m_treeView.BackColor = System.Drawing.SystemColors.Window;
            this.m_treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_treeView.Location = new System.Drawing.Point(0, 0);
            this.m_treeView.Name = "m_treeView";
            this.m_treeView.Size = new System.Drawing.Size(150, 150);
            this.m_treeView.TabIndex = 0;
            // 
            // CyTopicBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_treeView);
            this.Name = "CyTopicBox";
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

        #region Constructors

        public CyTopicBox()
        {
            InitializeComponent();
            this.TabStop = false;
            // Double buffering with full user painting lets OnPaint draw the title without
            // flicker, and ResizeRedraw repaints the whole control when UpdateSize changes its
            // height.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.Font = new System.Drawing.Font(this.Font.FontFamily, 9, System.Drawing.FontStyle.Bold);
            this.ForeColor = System.Drawing.Color.FromArgb(1, 50, 90);

            // Default title, drawn until TitleText or Text is set.
            this.Text = "Your title here";

            // Expanding or collapsing changes which nodes are shown, so each one triggers a
            // resize.
            m_treeView.AfterCollapse += new TreeViewEventHandler(m_treeView_AfterCollapse);
            m_treeView.AfterExpand += new TreeViewEventHandler(m_treeView_AfterExpand);
        }

        void m_treeView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            UpdateSize();
        }

        void m_treeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            UpdateSize();
        }

        #endregion

        #region Initial event : OnLoad

        /// <summary>
        /// Sizes once on load so the first height matches the nodes added before display.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            UpdateSize();
            base.OnLoad(e);
        }

        #endregion

        #region Private Utility methods for Update tree bounds

        private void UpdateSize()
        {
            if (!m_suspended)
            {
                // The parent's scroll offset is captured before the resize and put back
                // afterwards, so it is unchanged by the resize.
                Point offset = this.Parent != null ? this.Parent.AutoScrollOffset : Point.Empty;
                Rectangle bounds = GetBoundsNodesDisplayed(m_treeView);
                // With no visible nodes the union has no height; one item height is used so the
                // control keeps room for a row.
                if (bounds.Height == 0)
                {
                    bounds.Height = m_treeView.ItemHeight;
                }
                // For example, 48 from the nodes, a top padding of 20 and a bottom padding of 0
                // give 68.
                int height = bounds.Height + this.Padding.Bottom + this.Padding.Top;
                // MinimumSize gets the same height so layout cannot shrink the control below its
                // content; width 0 leaves width unconstrained.
                this.MinimumSize = new System.Drawing.Size(0, height);

                // Only the height changes; the current width is kept.
                this.Size = new System.Drawing.Size(this.Size.Width, height);

                m_autoSizeUpdateNeeded = false;
                if (this.Parent != null)
                {
                    this.Parent.AutoScrollOffset = offset;
                }
            }
			else
            {
                m_autoSizeUpdateNeeded = true;
            }
        }

        /// <summary>
        /// Because Rectangle.Union does not skip an empty rectangle, the Empty start value pulls
        /// the result to the origin. Height therefore becomes the bottom edge of the lowest visible
        /// node: two rows 16 high at y 0 and y 16 give 32. With no nodes the result stays Empty.
        /// </summary>
        private Rectangle GetBoundsNodesDisplayed(TreeView tree)
        {
            Rectangle bounds2 = Rectangle.Empty;
            foreach (TreeNode node in tree.Nodes)
            {
                bounds2 = Rectangle.Union(_getBoundsNodesDisplayed(node), bounds2);
            }
            return bounds2;
        }

        /// <summary>
        /// A node counts only if it is a root or its parent is expanded, and its children are
        /// visited only when it is expanded itself. A collapsed branch therefore adds nothing below
        /// its own row.
        /// </summary>
        private Rectangle _getBoundsNodesDisplayed(TreeNode node)
        {
            Rectangle bounds2 = Rectangle.Empty;
            if ((node.Parent == null) || node.Parent.IsExpanded)
            {
                bounds2 = node.Bounds;

                if (node.IsExpanded)
                {
                    foreach (TreeNode child in node.Nodes)
                    {
                        bounds2 = Rectangle.Union(_getBoundsNodesDisplayed(child), bounds2);
                    }
                }
            }

            return bounds2;
        }
        /// <summary>
        /// Prepare for a major update to the nodes such as construction
        /// or reconstruction of the tree.
        /// </summary>
        public void BeginNodeUpdate()
        {
            // Must be paired with EndNodeUpdate; until then every resize request is deferred.
            m_treeView.Suspend();
            m_suspended = true;
        }

        /// <summary>
        /// Clean up from a major update on the nodes.
        /// </summary>
        public void EndNodeUpdate()
        {
            // The tree is resumed first, then a resize owed from the update is done once.
            m_treeView.Resume();
            m_suspended = false;
            if (m_autoSizeUpdateNeeded)
            {
                UpdateSize();
            }
        }
        #endregion

        #region Public Utility methods for Create nodes/subnodes

        public void SaveState()
        {
            // Captures the tree with CyTreeState's two id makers and replaces any earlier saved
            // state.
            m_treeState = NorleNo.Common.Base.CyTreeState.Save(m_treeView, NorleNo.Common.Base.CyTreeState.pvt_FullPathIdMaker,
                                                                               NorleNo.Common.Base.CyTreeState.pvt_FullPathIdMakerWithParentId);
        }

        public void RestoreState()
        {
            // One-shot: the state is dropped after restoring, so a second RestoreState without a
            // new SaveState does nothing.
            if (m_treeState != null)
            {
                NorleNo.Common.Base.CyTreeState.Restore(m_treeView, m_treeState);
                m_treeState = null;
            }
        }

        /// <summary> Add a node to the tree</summary>
        public TreeNode AddNode(string text, object data, CyNodeClickedDelegate clickedHandler)
        {
            // Defaults passed on: empty tooltip, no image, not in error state, no control to
            // focus.
            return AddNode(text, data, clickedHandler, string.Empty, null, false, null);
        }

        /// <summary> Add a node to the tree and set its focus when it is selected</summary>
        public TreeNode AddNode(string text, object data, CyNodeClickedDelegate clickedHandler, Control controlToFocus)
        {
            return AddNode(text, data, clickedHandler, string.Empty, null, false, controlToFocus);
        }

        ///<summary>
        /// Add a node to the tree with error indication if configured to do so.
        ///</summary>
        public TreeNode AddNode(string text, string tooltip, bool inErrorState)
        {
            // A node with no data and no click handler, only text, tooltip and error flag.
            return AddNode(text, null, null, tooltip, null, inErrorState, null);
        }

        ///<summary>
        /// Add a node to the tree with the given data.
        ///</summary>
        public TreeNode AddNode(string text, object data, CyNodeClickedDelegate clickedHandler, string tooltip,
                                Image image)
        {
            return AddNode(text, data, clickedHandler, tooltip, image, false, null);
        }

        private TreeNode AddNode(string text, object data, CyNodeClickedDelegate clickedHandler, string tooltip,
                                 Image image, bool inErrorState, Control controlToFocus)
        {
            // Every public AddNode overload ends here, so each add resizes, or marks a resize as
            // owed while suspended.
            TreeNode retVal = m_treeView.AddNode(text, data, clickedHandler, tooltip, image, inErrorState, controlToFocus);

            UpdateSize();
            return retVal;
        }

        /// <summary>
        /// Add a subnode to the tree.
        /// </summary>
        public TreeNode AddSubNode(TreeNode parentNode, string text, object data, CyNodeClickedDelegate clickedHandler)
        {
            // Defaults passed on: empty tooltip, no image, not in error state, no right-click
            // handler.
            return AddSubNode(parentNode, text, data, clickedHandler, string.Empty, null, false, null);
        }

        public TreeNode AddSubNode(TreeNode parentNode, string text, string toolTip, bool inErrorState)
        {
            return AddSubNode(parentNode, text, null, null, toolTip, null, inErrorState, null);
        }

        /// <summary>
        /// Add a subnode to a tree that has an image.
        /// </summary>
        public TreeNode AddSubNode(TreeNode parentNode, string text, object data, CyNodeClickedDelegate clickedHandler,
                                   string toolTip, Image image)
        {
            return AddSubNode(parentNode, text, data, clickedHandler, toolTip, image, false, null);
        }

        public TreeNode AddSubNode(TreeNode parentNode, string text, object data, CyNodeClickedDelegate clickedHandler,
                                   string toolTip, Image image, CyNodeClickedDelegate nodeRightClicked)
        {
            // The right-click handler is the last delegate passed to the private overload.
            return AddSubNode(parentNode, text, data, clickedHandler, toolTip, image, false, nodeRightClicked);
        }

        private TreeNode AddSubNode(TreeNode parentNode, string text, object data, CyNodeClickedDelegate clickedHandler,
                                   string toolTip, Image image, bool inErrorState, CyNodeClickedDelegate nodeRightClicked)
        {
            // All AddSubNode overloads end here; the final argument to the tree is always null.
            TreeNode retVal = m_treeView.AddSubNode(parentNode, text, data, clickedHandler, toolTip, image, inErrorState, nodeRightClicked, null);

            UpdateSize();
            return retVal;
        }

        public void AddButton( TreeNode node, Image buttonImage, System.Windows.Forms.MethodInvoker buttonClickedHandler)
        {
            // Passed straight to the tree; the height is not recomputed here.
            m_treeView.AddButton(node, buttonImage, buttonClickedHandler);
        }

        public void HideButton(TreeNode node)
        {
            m_treeView.HideButton(node);
        }

        public void ShowButton(TreeNode node)
        {
            m_treeView.ShowButton(node);
        }
        public void ClearNodes()
        {
            // After clearing, UpdateSize falls back to one item height.
            m_treeView.ClearNodes();
            UpdateSize();
        }

        public void ClearSubNodes(TreeNode node)
        {
            m_treeView.ClearSubNodes(node);
            UpdateSize();
        }

        internal bool ContainsNodeWithData(string data)
        {
            return m_treeView.ContainsNodeWithData(data);
        }

        internal void HighlightNodeWithData(string data)
        {
            m_treeView.HighlightNodeWithData(data);
        }
        #endregion

        #region OnPaint members

        /// <summary>
        /// This class manages Paint event by itself. It would be better to
        /// avoid framework's selves paint event(disable the framework's painting resource)
        /// </summary>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
        }

        /// <summary>
        /// Alias for Text, which OnPaint draws as the title.
        /// </summary>
        public String TitleText
        {
            set
            {
                this.Text = value;
            }

            get
            {
                return this.Text;
            }
        }



        /// <summary>
        /// Custom Paint code
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // Title height comes from measuring the text in the current Font, which the
            // constructor sets to bold 9.
            Size titleDesiredSize = System.Windows.Forms.TextRenderer.MeasureText(this.Text, this.Font);

            // The top padding is recomputed on every paint as title height plus 5; for example,
            // text 15 high gives 20. UpdateSize uses the value from the latest paint, so before
            // the first paint it uses whatever Padding held.
            Rectangle titleRect = new Rectangle(0, 0, this.ClientRectangle.Width, titleDesiredSize.Height);

            //set padding
            this.Padding = new System.Windows.Forms.Padding(0, titleDesiredSize.Height + m_titleToTreePadding, 0, 0);

            using (System.Drawing.SolidBrush backColorBrush = new SolidBrush(this.BackColor))
            {
                //create rect to paint in the padding
                Rectangle paddingRect = new Rectangle(0, titleDesiredSize.Height, this.ClientRectangle.Width, m_titleToTreePadding);
                //intersect with the required rect to paint
                paddingRect = Rectangle.Intersect(paddingRect, e.ClipRectangle);
                // Filled only where it meets the clip rectangle, so only the invalidated part of
                // the gap is painted.
                e.Graphics.FillRectangle(backColorBrush, paddingRect);
            }

            //title
            using (System.Drawing.Drawing2D.LinearGradientBrush gradientBrush =
                    new System.Drawing.Drawing2D.LinearGradientBrush(titleRect, Color.LightSteelBlue, SystemColors.Window, 45.0f))
            {
                // Light steel blue blends into the window colour at 45 degrees across the title
                // strip, clipped to the invalidated area.
                e.Graphics.FillRectangle(gradientBrush, Rectangle.Intersect(titleRect, e.ClipRectangle));
            }

            // The text starts 6 pixels in and is cut to the client area; EndEllipsis shortens a
            // title that no longer fits.
            Rectangle drawRect = new Rectangle(6, 0, titleDesiredSize.Width, titleDesiredSize.Height);
            drawRect = Rectangle.Intersect(drawRect, this.ClientRectangle);
            System.Windows.Forms.TextRenderer.DrawText(e.Graphics, this.Text, this.Font, drawRect, this.ForeColor, Color.Transparent, System.Windows.Forms.TextFormatFlags.EndEllipsis);


            // The base call runs after the title is drawn, so Paint handlers draw on top of it.
            base.OnPaint(e);
        }
        #endregion

    }
}
