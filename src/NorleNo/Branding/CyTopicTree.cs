/*
 * Shows link-like entries in a borderless, non-scrolling tree view that paints each node's text
 * itself and cancels every native selection. Each node carries a CyNodeData in its Tag, holding
 * the caller's data, click and right-click callbacks, an error flag, an optional trailing button
 * and a control to focus. The mouse handlers track which node's label was pressed and which is
 * hovered. The painting code reads that state to underline, colour or grey the text, places the
 * button after the measured text, and fills in a tooltip when the text is cut off. A left click
 * runs the node's callback only when it lands on the node recorded as pressed, and node images
 * live in one ImageList under a fresh GUID key each.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

using NorleNo.Common.Base;

namespace NorleNo.Branding
{
    internal class CyTopicTree : TreeView
    {

        /// <summary>
        /// Per-node state kept in TreeNode.Tag. Every node added by AddNode or AddSubNode gets one,
        /// and most of the code casts Tag to this type without a null check, so the tree expects
        /// every node to carry one.
        /// </summary>
        private class CyNodeData
        {
            public object Data
            {
                get
                {
                    return m_data;
                }
                set
                {
                    m_data = value;
                }
            }
            /// <summary>
            /// Fixed at construction. A node in error state is drawn grey, is not underlined by
            /// hover or press, and never gets the hand cursor on its label.
            /// </summary>
            public bool InErrorState
            {
                get
                {
                    return m_inErrorState;
                }
            }
            public Image ButtonImage
            {
                get
                {
                    return m_buttonImage;
                }
                set
                {
                    m_buttonImage = value;
                }
            }
            public MethodInvoker ButtonClickedHandler
            {
                get
                {
                    return m_buttonClickedHandler;
                }
                set
                {
                    m_buttonClickedHandler = value;
                }
            }

            /// <summary>
            /// Written by OnDrawNode on each paint in client coordinates and read by HittingButton.
            /// It stays an empty rectangle until the node has been painted with a button.
            /// </summary>
            public Rectangle ButtonBounds
            {
                get
                {
                    return m_buttonBounds;
                }
                set
                {
                    m_buttonBounds = value;
                }
            }
            public bool ShowButton
            {
                get
                {
                    return m_showButton;
                }
                set
                {
                    m_showButton = value;
                }
            }
            /// <summary>
            /// Starts true and is recomputed on every paint. A button clipped by the client area is
            /// neither drawn nor clickable.
            /// </summary>
            public bool ButtonFullyVisible
            {
                get
                {
                    return m_buttonFullyVisible;
                }
                set
                {
                    m_buttonFullyVisible = value;
                }
            }
            public Control ControlToFocus
            {
                get
                {
                    return m_controlToFocus;
                }
            }
            /// <summary>
            /// The right-click handler may be null, and AddNode always passes null for it.
            /// </summary>
            public CyNodeData(object data, CyNodeClickedDelegate clickedHandler, bool inErrorState, CyNodeClickedDelegate nodeRightClickedHandler, Control controlToFocus)
            {
                m_data = data;
                m_clickedHandler = clickedHandler;
                m_inErrorState = inErrorState;
                m_nodeRightClickedHandler = nodeRightClickedHandler;
                m_controlToFocus = controlToFocus;
            }

            /// <summary>
            /// Passes the stored data to the click callback. When the callback is null, nothing
            /// happens.
            /// </summary>
            public void RunHandler()
            {
                if (m_clickedHandler != null)
                {
                    m_clickedHandler(m_data);
                }
            }
            public void RunNodeRightClickedHandler()
            {
                if (m_nodeRightClickedHandler != null)
                {
                    m_nodeRightClickedHandler(m_data);
                }
            }
            private object m_data;
            private CyNodeClickedDelegate m_clickedHandler;
            private bool m_inErrorState;
            private Image m_buttonImage;
            private MethodInvoker m_buttonClickedHandler;
            private Rectangle m_buttonBounds;
            private bool m_showButton;
            private bool m_buttonFullyVisible = true;
            private CyNodeClickedDelegate m_nodeRightClickedHandler;
            private Control m_controlToFocus;
        }
        private System.ComponentModel.IContainer components;
        private Control m_controlToFocus;
        /// <summary>
        /// Node whose label received the last left press. It is cleared on mouse up or when the
        /// pointer leaves the control, and it is drawn red while set.
        /// </summary>
        private TreeNode m_nodeMouseDownOn;
        /// <summary>
        /// Node whose label the pointer is over, used for the hover underline and the tooltip.
        /// </summary>
        private TreeNode m_nodeMouseOn;
        /// <summary>
        /// True while the hovered node is the pressed node, which decides whether the pressed node
        /// is underlined.
        /// </summary>
        private bool m_mouseOnNodeMouseDownOn;
        /// <summary>
        /// Node underlined regardless of the mouse, set through HighlightedNode.
        /// </summary>
        private TreeNode m_nodeToUnderline;
        /// <summary>
        /// While true, OnDrawNode skips all custom painting.
        /// </summary>
        private bool m_suspended;
        private ToolTip m_tooltip;
        private ImageList m_images;
        /// <summary>
        /// The parent whose LocationChanged event this control is subscribed to.
        /// </summary>
        private Control m_parent;

        /// <summary>
        /// Cleanup, including unhooking the parent event and disposing the tooltip and image list,
        /// runs only when disposing is true.
        /// </summary>
        protected override void  Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }
                

            if( disposing && components != null )
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        public CyTopicTree()
        {
            InitializeComponent();
            this.ShowLines = false;
            this.HideSelection = true;
            // Scrolling is off and only the text part is owner-drawn. OnDrawNode paints the image,
            // text and button itself.
            this.Scrollable = false;
            this.BorderStyle = BorderStyle.None;
            this.DrawMode = TreeViewDrawMode.OwnerDrawText;
            this.Font = new Font(this.Font.FontFamily, 7.8F);

            m_tooltip = new ToolTip();
            // ResetToolTip applies these same settings to every replacement tooltip.
            m_tooltip.AutomaticDelay = 0;
            m_tooltip.UseAnimation = false;
            m_tooltip.UseFading = false;

            m_images = new ImageList();
            // Magenta pixels of node images become transparent.
            m_images.TransparentColor = Color.Magenta;
        }

        private void PerformDispose()
        {
            if (this.Parent != null)
            {
                this.Parent.LocationChanged -= ParentLocationChanged;
            }
            m_tooltip.Dispose();
            m_images.Dispose();
        }
        /// <summary>
        /// Suspend and Resume must be paired. Between them, the native control stops redrawing and
        /// OnDrawNode does no custom painting.
        /// </summary>
        public void Suspend()
        {
            this.BeginUpdate();
            m_suspended = true; ;
        }
        public void Resume()
        {
            this.EndUpdate();
            m_suspended = false;
        }

        private TreeNode HighlightedNode
        {
            get
            {
                return m_nodeToUnderline;
            }
            // Setting the property repaints the whole control, so the old and the new highlighted
            // node both update.
            set
            {
                m_nodeToUnderline = value;
                this.Refresh();
            }
        }

        public void HighlightNodeWithData(object data)
        {
            // The highlight is cleared first, so nothing stays underlined when no node carries
            // equal data. The first match in GetAllNodesInTree's order wins.
            this.HighlightedNode = null;
            foreach (TreeNode node in NorleNo.Common.Base.CyBasic.GetAllNodesInTree(this))
            {
                CyNodeData nodeData = node.Tag as CyNodeData;
                if (object.Equals(data, nodeData.Data))
                {
                    this.HighlightedNode = node;
                    break;
                }
            }
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Only a hit on the label, which AlteredHitTest extends over the node's image,
                // counts as a press on the node.
                TreeViewHitTestInfo hitInfo = AlteredHitTest(e.Location);
                if (hitInfo.Location == TreeViewHitTestLocations.Label)
                {
                    m_nodeMouseDownOn = hitInfo.Node;
                }
                else
                {
                    // A press outside any label clears the pressed node. A press on a visible
                    // button runs its handler right here, on mouse down rather than on click.
                    m_nodeMouseDownOn = null;
                    //Hit test for button
                    if (HittingButton(e.Location))
                    {
                        // HittingButton has already found a node at this point, so hitInfo.Node is
                        // not null here.
                        CyNodeData nodeData = (CyNodeData)hitInfo.Node.Tag;
                        if (nodeData.ButtonClickedHandler != null)
                        {
                            nodeData.ButtonClickedHandler();
                        }
                    }

                }
                // Brings the hover state in line with the new press so the pressed node repaints
                // at once.
                SetMouseOnNodeMouseDownOn(m_nodeMouseDownOn);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (m_nodeMouseDownOn != null)
            {
                TreeNode nodeMouseDownOn = m_nodeMouseDownOn;
                // The pressed node is cleared before the invalidate, so its repaint drops the red
                // colour and the press underline.
                m_nodeMouseDownOn = null;
                InvalidateNode(nodeMouseDownOn);
            }
            
            base.OnMouseUp(e);
        }
        protected override void OnMouseLeave(System.EventArgs e)
        {
            if (m_nodeMouseDownOn != null)
            {
                TreeNode nodeMouseDownOn = m_nodeMouseDownOn;
                m_nodeMouseDownOn = null;
                InvalidateNode(nodeMouseDownOn);
                
            }
            // Leaving the control also drops the hover and hides any tooltip.
            if (m_nodeMouseOn != null)
            {
                TreeNode nodeMouseOn = m_nodeMouseOn;
                m_nodeMouseOn = null;
                InvalidateNode(nodeMouseOn);
                ResetToolTip();
            }
            base.OnMouseLeave(e);
        }
        protected override void OnParentChanged(System.EventArgs e)   
        {
            if (m_parent != null)
            {
                // The previous parent is tracked in m_parent because by now Parent already names
                // the new one.
                m_parent.LocationChanged -= ParentLocationChanged;
            }
            m_parent = this.Parent;
            if (this.Parent != null)
            {
                //In case parent moves, hot tracked node might become different since tooltip will now be in different location.
                this.Parent.LocationChanged += ParentLocationChanged;
            }
            base.OnParentChanged(e);
        }
        private void ParentLocationChanged(object sender, System.EventArgs e)
        {
            // Control.MousePosition is in screen coordinates, so it is converted to the client
            // coordinates that AlteredHitTest expects.
            UpdateMouseRelevantData(PointToClient(MousePosition));
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            UpdateMouseRelevantData(e.Location);
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Recomputes hover state and cursor for a client point. A visible button wins over the
        /// label and gets a hand cursor. On a label, the cursor becomes a hand when either no press
        /// is in progress and no mouse button is down, or the pointer is back on the pressed node,
        /// unless the node is in error. Elsewhere the hover is cleared and the default cursor used.
        /// </summary>
        private void UpdateMouseRelevantData(Point mouseLoc)
        {
            Cursor newCursor = System.Windows.Forms.Cursors.Default;
            TreeViewHitTestInfo ht = AlteredHitTest(mouseLoc);
            if (HittingButton(mouseLoc))
            {
                SetMouseOnNodeMouseDownOn(null);
                newCursor = Cursors.Hand;
            }
            else if (ht.Location == TreeViewHitTestLocations.Label)
            {
                SetMouseOnNodeMouseDownOn(ht.Node);

                if (m_mouseOnNodeMouseDownOn || (m_nodeMouseDownOn == null && MouseButtons == 0))
                {
                    CyNodeData nodeData = (CyNodeData)ht.Node.Tag;
                    if (!nodeData.InErrorState)
                    {
                        newCursor = Cursors.Hand;
                    }
                }
            }
            else
            {
                SetMouseOnNodeMouseDownOn(null);
            }
            Cursor = newCursor;
        }

        /// <summary>
        /// Moves the hover to hitNode and keeps m_mouseOnNodeMouseDownOn in step, repainting only
        /// the nodes whose look changes.
        /// </summary>
        private void SetMouseOnNodeMouseDownOn(TreeNode hitNode)
        {
            // Under Mono a tree hidden by the click that opened a workspace still gets the
            // pointer's moves. Hidden, it hovers no node, so no tooltip stays over the documents.
            if (!this.Visible)
            {
                hitNode = null;
            }
            TreeNode oldMouseOnNode;
            if (m_nodeMouseOn != hitNode)
            {
                oldMouseOnNode = m_nodeMouseOn;
                m_nodeMouseOn = hitNode;
                InvalidateNode(oldMouseOnNode);
                InvalidateNode(m_nodeMouseOn);

                // The old ToolTip is disposed and a new one is created, which hides any tooltip
                // still showing before the next one appears. It shows under the node, not under
                // the pointer, where it would take the pointer off the node and be shown again.
                ResetToolTip();
                if (m_nodeMouseOn != null && !string.IsNullOrEmpty(m_nodeMouseOn.ToolTipText))
                {
                    m_tooltip.Show(m_nodeMouseOn.ToolTipText, this, m_nodeMouseOn.Bounds.Left, m_nodeMouseOn.Bounds.Bottom);
                }
            }
            // GetTextStyle reads this flag for the pressed node, so that node is repainted only
            // when the flag flips.
            bool orgMouseOnNodeMouseDownOn = m_mouseOnNodeMouseDownOn;
            if (hitNode == null)
            {
                m_mouseOnNodeMouseDownOn = false;
            }
            else
            {
                m_mouseOnNodeMouseDownOn = hitNode == m_nodeMouseDownOn;
            }
            if (m_mouseOnNodeMouseDownOn != orgMouseOnNodeMouseDownOn && m_nodeMouseDownOn != null)
            {
                InvalidateNode(m_nodeMouseDownOn);
            }
        }
        private void ResetToolTip()
        {
            m_tooltip.Dispose();
            // The replacement starts with no text shown.
            m_tooltip = new ToolTip();
            m_tooltip.AutomaticDelay = 0;
            m_tooltip.UseAnimation = false;
            m_tooltip.UseFading = false;
        }
        private void InvalidateNode(TreeNode node)
        {

            if (node != null)
            {
                // The strip starts at the node's bounds and runs to the control's right edge,
                // covering text drawn up to the full width and the button after it.
                Rectangle rect = new Rectangle(node.Bounds.Location, new Size(this.Width, node.Bounds.Height));
                this.Invalidate(rect);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Text rectangles, ellipsis and button visibility depend on the control's width, so
            // every node is repainted on resize.
            this.Refresh();
            base.OnResize(e);
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            if (!m_suspended)
            {
                e.DrawDefault = false;
                Rectangle bounds = e.Bounds;
                // The image is drawn at the node's bounds and the text is shifted right by the
                // image width. AlteredHitTest undoes that shift for hit tests.
                if (!string.IsNullOrEmpty(e.Node.ImageKey))
                {
                    e.Graphics.DrawImageUnscaled(m_images.Images[e.Node.ImageKey], e.Bounds.Location);
                    bounds.X += m_images.ImageSize.Width;
                }

                using (SolidBrush brush = new SolidBrush(this.BackColor))
                {
                    // The background under the text is cleared first, one pixel wider than the
                    // bounds.
                    e.Graphics.FillRectangle(brush, bounds.X, bounds.Y, bounds.Width + 1, bounds.Height);
                }

                Rectangle textRect = new Rectangle(bounds.X, bounds.Y, this.Width - bounds.X, bounds.Height);
                System.Drawing.Color textColor = (m_nodeMouseDownOn == e.Node) ? Color.Red : this.ForeColor;

                CyNodeData nodeData = (CyNodeData)e.Node.Tag;
                System.Drawing.FontStyle textStyle = GetTextStyle(e.Node);
                // Error state overrides both the red press colour and any press or hover
                // underline, but HighlightedNode still adds an underline below.
                if (nodeData.InErrorState)
                {
                    textColor = SystemColors.GrayText;
                    textStyle = FontStyle.Regular;
                }
                if (e.Node == this.HighlightedNode)
                {
                    textStyle |= FontStyle.Underline;
                }

                // This Font is created on every paint and disposed once the text is drawn and measured.
                Size textSize;
                using (Font textFont = new Font(this.Font, textStyle))
                {

                // The text is clipped to the rest of the control's width with an ellipsis.
                // MeasureText then gives the full, unclipped width used for the button and the
                // tooltip.
                TextRenderer.DrawText(e.Graphics, e.Node.Text, textFont, textRect, textColor, this.BackColor, TextFormatFlags.EndEllipsis);


                textSize = TextRenderer.MeasureText(e.Node.Text, textFont);
                }
                
                               
                if (nodeData.ButtonImage != null && nodeData.ShowButton)
                {
                    // The button starts right after the full text width, so with clipped text it
                    // lands past the right edge and stays hidden. Example: text at X 20 measuring
                    // 90 wide with a 16 by 16 image gives bounds X 110, width 16, height 16.
                    nodeData.ButtonBounds = new Rectangle(textRect.Left + textSize.Width, textRect.Top, nodeData.ButtonImage.Size.Width, nodeData.ButtonImage.Size.Height);
                    nodeData.ButtonFullyVisible = this.ClientRectangle.Contains(nodeData.ButtonBounds);
                    if (nodeData.ButtonFullyVisible)
                    {
                        e.Graphics.DrawImage(nodeData.ButtonImage, nodeData.ButtonBounds.X, nodeData.ButtonBounds.Y, nodeData.ButtonBounds.Width, nodeData.ButtonBounds.Height);
                    }
                }
                
                // Only an empty tooltip or one equal to the text is managed here, so a
                // caller-supplied tooltip is kept. Example: text measuring 150 in a rectangle 120
                // wide gets its full text as tooltip, and once it fits again the tooltip is
                // cleared.
                if (string.IsNullOrEmpty(e.Node.ToolTipText) || e.Node.ToolTipText == e.Node.Text)
                {
                    if (textSize.Width > textRect.Width)
                    {
                        e.Node.ToolTipText = e.Node.Text;
                    }
                    else
                    {
                        e.Node.ToolTipText = string.Empty;
                    }
                }
            }
            base.OnDrawNode(e);
        }
        /// <summary>
        /// The pressed node is underlined only while the pointer is still on it. The hovered node
        /// is underlined only when no mouse button is down. Any other node is regular.
        /// </summary>
        private System.Drawing.FontStyle GetTextStyle(TreeNode treeNode)
        {
            if (m_nodeMouseDownOn == treeNode)
            {
                if (m_mouseOnNodeMouseDownOn)
                {
                    return System.Drawing.FontStyle.Underline;
                }
                else
                {
                    return System.Drawing.FontStyle.Regular;
                }
            }
            else if (m_nodeMouseOn == treeNode && MouseButtons == 0)
            {
                return System.Drawing.FontStyle.Underline;
            }
            else
            {
                return System.Drawing.FontStyle.Regular;
            }
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Reset first, so a click that runs no handler leaves no control to focus.
            m_controlToFocus = null;
            base.OnMouseClick(e);
            TreeViewHitTestInfo hitInfo = AlteredHitTest(e.Location);
            if (hitInfo.Location == TreeViewHitTestLocations.Label)
            {
                CyNodeData nodeData = hitInfo.Node.Tag as CyNodeData;
                if (nodeData != null)
                {
                    // A right click on a label runs only the right-click callback, whatever node
                    // was pressed.
                    if (e.Button == MouseButtons.Right)
                    {
                        nodeData.RunNodeRightClickedHandler();
                        return;
                    }
                    // The click callback runs only for a left click on the node recorded by
                    // OnMouseDown. Its control to focus is then stored for OnBeforeSelect.
                    if (m_nodeMouseDownOn == hitInfo.Node && e.Button == MouseButtons.Left)
                    {
                        nodeData.RunHandler();
                        m_controlToFocus = nodeData.ControlToFocus;
                    }

                }

            }
        }
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // We never want a selection to actually occur in the tree, so prevent it.
            e.Cancel = true;
            base.OnBeforeSelect(e);
            // Focus moves to the control stored by the last left click that ran a handler.
            if (m_controlToFocus != null)
            {
                m_controlToFocus.Select();
            }
        }

        /// <summary>
        /// True only when the point lies inside a shown, fully visible button that has an image,
        /// using the bounds from the last paint.
        /// </summary>
        private bool HittingButton(Point pt)
        {
            TreeViewHitTestInfo hitInfo = AlteredHitTest(pt);
            if (hitInfo.Node != null)
            {
                CyNodeData nodeData = (CyNodeData)hitInfo.Node.Tag;
                if (nodeData.ShowButton)
                {
                    if (nodeData.ButtonFullyVisible && nodeData.ButtonImage != null)
                    {
                        if (nodeData.ButtonBounds.Contains(pt))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;

        }
        /// <summary>
        /// Native hit testing knows nothing of the image drawn before the text, so a point not on a
        /// label is tried again, shifted left by the image width. Example: image width 16, native
        /// label from X 0 to 60, drawn text from 16 to 76; a point at 70 is tested as 54 and hits
        /// the label. Points over the image itself are inside the native label area and also count
        /// as label hits.
        /// </summary>
        private TreeViewHitTestInfo AlteredHitTest(Point pt)
        {
            TreeViewHitTestInfo hitInfo = HitTest(pt);
            if (hitInfo.Node != null && !string.IsNullOrEmpty(hitInfo.Node.ImageKey) && hitInfo.Location != TreeViewHitTestLocations.Label)
            {
                hitInfo = HitTest(new Point(pt.X - m_images.ImageSize.Width, pt.Y));
            }
            return hitInfo;
        }
        public TreeNode AddNode(string text, object data, CyNodeClickedDelegate clickedHandler, string tooltip, Image image, bool inErrorState, Control controlTofocus)
        {
            TreeNode node = new TreeNode(text);
            node.Tag = new CyNodeData(data, clickedHandler, inErrorState, null, controlTofocus);
            node.ToolTipText = tooltip;
            if (image != null)
            {
                // A new GUID per image gives each node its own key, so ClearSubNodes can remove
                // that node's image by key.
                string key = System.Guid.NewGuid().ToString();
                m_images.Images.Add(key, image);
                node.ImageKey = key;
            }
            this.Nodes.Add(node);
            return node;
        }
        /// <summary>
        /// Unlike AddNode, this also takes a right-click callback and adds the node under
        /// parentNode.
        /// </summary>
        public TreeNode AddSubNode(TreeNode parentNode, string text, object data, CyNodeClickedDelegate clickedHandler, string toolTip, Image image, bool inErrorState, CyNodeClickedDelegate nodeRightClicked, Control controlToFocus)
        {
            TreeNode node = new TreeNode(text);
            node.Tag = new CyNodeData(data, clickedHandler, inErrorState, nodeRightClicked, controlToFocus);
            node.ToolTipText = toolTip;
            if (image != null)
            {
                string key = System.Guid.NewGuid().ToString();

               m_images.Images.Add(key, image);


                node.ImageKey = key;
            }
            parentNode.Nodes.Add(node);
            return node;
        }

        /// <summary>
        /// The button is marked shown at once, but its bounds, and so its clickability, are only
        /// set by the next paint.
        /// </summary>
        public void AddButton(TreeNode node, Image buttonImage, MethodInvoker buttonClickedHandler)
        {
            CyNodeData nodeData = (CyNodeData)node.Tag;
            nodeData.ButtonImage = buttonImage;
            nodeData.ButtonClickedHandler = buttonClickedHandler;
            nodeData.ShowButton = true;
        }

        /// <summary>
        /// A hidden button is neither drawn nor hit-tested. Its image and handler stay in place for
        /// ShowButton.
        /// </summary>
        public void HideButton(TreeNode node)
        {
            CyNodeData nodeData = (CyNodeData)node.Tag;
            nodeData.ShowButton = false;
        }
        public void ShowButton(TreeNode node)
        {
            CyNodeData nodeData = (CyNodeData)node.Tag;
            nodeData.ShowButton = true;
        }
        
        public void ClearNodes()
        {
            // All images are removed together with all nodes.
            m_images.Images.Clear();
            this.Nodes.Clear();
        }
        public void ClearSubNodes(TreeNode node)
        {
            // The images of all descendants are removed, deeper ones first.
            foreach (TreeNode subNode in node.Nodes)
            {
                ClearSubNodes(subNode);
                m_images.Images.RemoveByKey(subNode.ImageKey);
            }
            // The node itself and its own image stay in the tree.
            node.Nodes.Clear();
        }
        /// <summary>
        /// Compares with object.Equals, so a node matches only when its data equals the given
        /// string.
        /// </summary>
        internal bool ContainsNodeWithData(string data)
        {
            foreach (TreeNode node in NorleNo.Common.Base.CyBasic.GetAllNodesInTree(this))
            {
                CyNodeData nodeData = node.Tag as CyNodeData;
                if (object.Equals(data, nodeData.Data))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
