using System;
using System.Drawing;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Represents a node in a quad tree.
    /// </summary>
    [CySerializable( Version = 1 )]
    [CyTypeMapper]
    [Guid("435733D0-3BC1-4480-BB6B-A38B8556C61D")]
    public class CyQuadNode<T> where T : class, ICyBoundable
    {
        /// <summary>
        /// Gets or sets whether the quad tree will attempt to split the node.  If this is true, the quad tree will ignore
        /// the split heuristic idea and will force the split.
        /// </summary>
        public bool AttemptSplit
        {
            get
            {
                return m_attempt_split;
            }
            set
            {
                m_attempt_split = value;
            }
        }

        /// <summary>
        /// Gets the bounding rectangle of this node.  This node combined with the depth of the node, determines the node's
        /// bounding rectangle.
        /// </summary>
        public RectangleF Bounds
        {
            get
            {
                return m_bounds;
            }
        }
        /// <summary>
        /// Gets the minimum bounding rectangle for this node.  Nodes are not split above this rectangle size.
        /// </summary>
        public RectangleF MinBounds
        {
            get
            {
                return m_minBounds;
            }
        }

        /// <summary>
        /// Gets or sets an array of the children of this node.
        /// </summary>
        public CyQuadNode<T>[] Children
        {
            get
            {
                return m_children;
            }
            set
            {
                m_children = value;
            }
        }

        /// <summary>
        /// Gets or sets the quadrant in which this node lives.
        /// </summary>
        public CyQuadrant Quadrant
        {
            get
            {
                return m_quadrant;
            }
            internal set
            {
                m_quadrant = value;
            }
        }

        /// <summary>
        /// Gets if the node is a leaf, which really just means one if the nodes of this node is null:  the m_children
        /// member is in fact an array of four CyQuadNode's, all at equal depth.  Any child that is initialized to null
        /// is a leaf node (ie., no subnodes to this node).
        /// </summary>
        public bool IsLeaf
        {
            get
            {
                // Only slot 0 is checked, so all four children must be set together or left null
                // together.
                return (m_children[0] == null);
            }
        }

        /// <summary>
        /// The vector that contains all items that are contained in this node.
        /// </summary>
        public CyVector<T> Items
        {
            get
            {
                return m_items;
            }
            set
            {
                m_items = value;
            }
        }

        /// <summary>
        /// Gets or sets the total number of items in this node, including subnode instances.
        /// </summary>
        public int ItemCount
        {
            get
            {
                // Holds the item count including subnodes, despite the field name. It is kept up
                // to date only through this setter.
                return m_nodeCount;
            }
            set
            {
                m_nodeCount = value;
            }
        }

        /// <summary>
        /// Create a quad node with a special archiver object.
        /// </summary>
        /// <param name="ar">The special archiver to use to create this node.</param>
        protected CyQuadNode(CyArchiver ar)
        {
            // Assigns nothing, so every field keeps its default until the serializer restores it.
            ZalroVio.SuppressUnused(ar);
        }
        /// <summary>
        /// Create a default quad node.
        /// </summary>
        public CyQuadNode()
            : this(null, CyQuadrant.ROOT, 0)
        {
        }
        /// <summary>
        /// Create a quad node with a minimum bounding rectangle.
        /// </summary>
        /// <param name="bounds">The minimum bounding rectangle for this quad node.</param>
        public CyQuadNode(RectangleF bounds) 
            : this()
        {
            // Assigned after the chained constructor, which resets m_minBounds to empty.
            // RoundRectSides widens it outward to whole units.
            m_minBounds = CyGfxMethods.RoundRectSides(bounds);
        }
        /// <summary>
        /// Creates a quad node with the given parent node, quadrant, and depth.  This calculates the child's bounds for you,
        /// so you don't have to.
        /// </summary>
        /// <param name="parent">The parent node.  This is used to calculate the bounds of the current quad node.</param>
        /// <param name="quadrant">The quadrant in which this node lives.</param>
        /// <param name="depth">The depth level of this node.</param>
        public CyQuadNode(CyQuadNode<T> parent, CyQuadrant quadrant, int depth)
        {
            // A new node starts with splitting forced on.
            m_attempt_split = true;
            m_bounds = new RectangleF();
            m_minBounds = new RectangleF();
            // All four slots start null, so a new node is a leaf.
            m_children = new CyQuadNode<T>[/*NUM_QUADRANTS*/ 4];
            m_items = new CyVector<T>();

            m_quadrant = quadrant;
            m_nodeCount = 0;
            m_depth = depth;
            // A root has no parent and keeps empty bounds until they are assigned separately.
            if (parent != null)
            {
                // m_quadrant must be set before this call, because the child bounds depend on it.
                m_bounds = this.pvt_CalculateBoundsFromParent(parent.Bounds);
            }
        }

        /// <summary>
        /// Get the depth of this node.
        /// </summary>
        internal int Depth
        {
            get
            {
                return m_depth;
            }
        }

        /// <summary>
        /// Updates the m_bounds of this node for children nodes based on the given parent node's bounds.  This assumes
        /// that a quad tree is being made of simply platonic rectilinear object, where aperture of 90 degrees drives
        /// the subspace of the parent.
        /// </summary>
        /// <returns></returns>
        internal RectangleF pvt_CalculateBoundsFromParent(RectangleF parent_bounds)
        {
            RectangleF new_bounds;
            new_bounds = new RectangleF();

            // Y grows downward, so north is the top half. Parent (0,0,100,60) gives NE
            // (50,0,50,30) and SW (0,30,50,30). Any other quadrant keeps location (0,0) but is
            // still halved.
            switch (m_quadrant)
            {
                case CyQuadrant.NE:
                    new_bounds.Location = new PointF(parent_bounds.X + parent_bounds.Width / 2.0F, parent_bounds.Y); 
                    break;
                case CyQuadrant.NW:
                    new_bounds.Location = new PointF(parent_bounds.X, parent_bounds.Y); 
                    break;
                case CyQuadrant.SW:
                    new_bounds.Location = new PointF(parent_bounds.X, parent_bounds.Y + parent_bounds.Height / 2.0F); 
                    break;
                case CyQuadrant.SE:
                    new_bounds.Location = new PointF(parent_bounds.X + parent_bounds.Width / 2.0F, parent_bounds.Y + parent_bounds.Height / 2.0F); 
                    break;
                default:
                    // ERROR
                    break;
            }
            new_bounds.Size = new SizeF(parent_bounds.Width / 2.0F, parent_bounds.Height / 2.0F);

            return new_bounds;
        }

        /// <summary>
        /// Sets the bounds of this node.
        /// </summary>
        internal void pvt_SetBounds(RectangleF bounds)
        {
            m_bounds = bounds;
        }

        #region CyV2 serialization support...
        [CyOnBeforeSerializationV2]
        private void BeforeSerializeV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            // m_bounds is marked non-serializable, so it travels as a CyRectangleF in m_serData.
            // The copy is dropped once writing ends.
            m_serData = new CyRectangleF(m_bounds);
        }
        [CyOnAfterSerializationV2]
        private void AfterSerializeV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_serData = null;
        }
        [CyOnDeserializationFixupV2]
        private void FixUpV2(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            ZalroVio.SuppressUnused(cd);
            // Expects m_serData to hold the CyRectangleF written by BeforeSerializeV2.
            m_bounds = ((CyRectangleF)m_serData).RectangleF;
            m_serData = null;
        }
        #endregion

        #region Deprecated serialization support...
        [CyOnBeforeSerialization]
        private void BeforeSerialize(CyInstanceDesc id, CyClassDesc cd)
        {
            // These field names must match those read back in FixUp.
            id.SetCustomField(cd, "rectangle_data_x", m_bounds.X);
            id.SetCustomField(cd, "rectangle_data_y", m_bounds.Y);
            id.SetCustomField(cd, "rectangle_data_width", m_bounds.Width);
            id.SetCustomField(cd, "rectangle_data_height", m_bounds.Height);
        }
        [CyOnDeserializationFixup]
        private void FixUp(CyInstanceDesc id, CyClassDesc cd)
        {
            float x = (float)id.GetCustomField(cd, "rectangle_data_x");
            float y = (float)id.GetCustomField(cd, "rectangle_data_y");
            float width = (float)id.GetCustomField(cd, "rectangle_data_width");
            float height = (float)id.GetCustomField(cd, "rectangle_data_height");
            m_bounds = new RectangleF(x, y, width, height);
        }
        #endregion

        internal void IncrementDepths()
        {
            m_depth++;
            // Moves the whole subtree down one level, keeping each child exactly one deeper than
            // its parent.
            if (!this.IsLeaf)
            {
                foreach (CyQuadNode<T> child in this.Children)
                {
                    child.IncrementDepths();
                }
            }
        }

        object m_serData;
        /// <summary>
        /// This member describes this node's bounding rectangle.
        /// </summary>
        [CyNonSerializable]
        protected RectangleF m_bounds;
        /// <summary>
        /// This member gets the minimum bounding rectangle for this node.  Nodes are not split above this rectangle size.
        /// </summary>
        [CyNonSerializable]
        protected RectangleF m_minBounds;
        /// <summary>
        /// Gets or sets whether the quad tree will attempt to split the node.  If this is true, the quad tree will ignore;
        /// the split heuristic idea and will force the split.
        /// </summary>
        protected bool m_attempt_split;
        /// <summary>
        /// This member describes an array of child nodes.  These are the nodes that are referred to as NE, NW, SW, SE in the
        /// perspective of a compass.
        /// </summary>
        protected CyQuadNode<T>[] m_children;
        /// <summary>
        /// This member describes an vector that contains all items that are contained in this node.
        /// </summary>
        protected CyVector<T> m_items;
        /// <summary>
        /// This member specifies the quadrant within which this node dwells.
        /// </summary>
        protected CyQuadrant m_quadrant;
        /// <summary>
        /// This member specifies the total number of items in this node, including subnode instances.
        /// </summary>
        protected int m_nodeCount;
        /// <summary>
        /// Specifies a depth signature that allows us to determine the depth of this node.
        /// </summary>
        private int m_depth;

    }
}
