/*
 * Groups child shapes into one shape that draws, hit-tests, transforms, serializes and routes
 * input as a unit. The child list's order is the stacking order: drawing walks it from first to
 * last, so hit tests walk it from last to first and find the topmost visible child. Geometric
 * changes are pushed to each child, after which the group recomputes its bounds from the union of
 * the children's bounds and raises a shape-changed notification. Mouse handlers track which child
 * is under the cursor as the active subshape, and, when ForwardEvents is set, input events are
 * handed to every child before the group's own base handling. Serialization and cloning move the
 * children through a temporary array that a fixup step turns back into the list and re-parents.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;       // SuppressMessage
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using NorleNo.Common.Base;

#endregion

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Composite Shape
    /// </summary>
    [ Guid( "3EB1C4A5-55AF-4b91-82F9-79B36642F6F7" ),
    CySerializable( Version = 1 ),
    CyTypeMapper ]
    public class CyCompositeShape : CyShape,
        IEnumerator<CyShape>,
        ICyEnumerable<CyShape>
    {
        #region Constants

        #endregion


        #region Variables

        /// <summary>
        /// Locked flag; while it is true, Ungroup leaves the group intact and returns null. The
        /// public constructor starts it at false.
        /// </summary>
        protected bool m_locked;

        /// <summary>
        /// Cursor for the group's own IEnumerator implementation; -1 means before the first child,
        /// so the first MoveNext lands on index 0.
        /// </summary>
        [CyNonSerializable]
        private int m_index;

        /// <summary>
        /// Child shapes in stacking order: index 0 is drawn first and lies at the bottom, and the
        /// last entry is drawn last and is tested first by the hit tests. It is null between the
        /// archiver or clone constructor and the fixup that rebuilds it.
        /// </summary>
        [CyNonSerializable]
        protected List<CyShape> m_shapes;

        /// <summary>
        /// Backing field for ActiveSubshape; it is written through that property's setter so that
        /// the change hook fires.
        /// </summary>
        [CyNonSerializable]
        private CyShape m_pvt_activeSubshape;

        /// <summary>
        /// Last non-null active subshape; unlike the active subshape it is not cleared when the
        /// cursor leaves, so LastShapeHit still reports it afterwards.
        /// </summary>
        [CyNonSerializable]
        private CyShape m_lastHitSubshape;

        /// <summary>
        /// Transfer array that carries the children through serialization, since the list itself is
        /// marked non-serializable. It is filled just before V2 serialization and by cloning, and
        /// it is cleared after serialization or once the V2 fixup has consumed it.
        /// </summary>
        private CyShape[] m_serData;

        #endregion


        #region Fields

        /// <summary>
        /// when it is true, additional events of the composite shape member are forwarded those of itself.
        /// </summary>
        private bool m_forwardEvents;

        #endregion


        #region Properties
        /// <summary>
        /// Get or set whether additional events of the composite shape member are forwarded those of itself. Default is false.
        /// </summary>
        public virtual bool ForwardEvents
        {
            get { return this.m_forwardEvents; }
            set { this.m_forwardEvents = value; }
        }

        /// <summary>
        /// Same value as ShapeCount; both count every child, visible or not.
        /// </summary>
        public int Count
        {
            get
            {
                return this.m_shapes.Count;
            }
        }

        protected override void pvt_InformEditable( bool value )
        {
            foreach ( CyShape shape in this.m_shapes )
            {
                if ( shape.Editable = value )
                {
                    this.Selectable = true;
                }
            }
        }

        /// <summary>
        /// Pushes the group's selectable flag to each child so that the children match the group.
        /// </summary>
        protected override void pvt_InformSelectable( bool value )
        {
            foreach ( CyShape shape in this.m_shapes )
            {
                shape.Selectable = value;
            }
        }

        /// <summary>
        /// Gets the subshape at the world point.
        /// Returns the subshape hit by the specified world point.
        /// </summary>
        /// <param name="worldPt">a location to test</param>
        /// <returns>subshape on worldPt, otherwise null.</returns>
        public CyShape GetSubShapeAt( PointF worldPt )
        {
            // Walks from the end of the list because later children are drawn over earlier ones,
            // so the first visible child whose own hit test passes is the topmost one under the
            // point. Hidden children are skipped even if the point lies inside them.
            for ( int i = this.m_shapes.Count - 1; 0 <= i; i-- )
            {
                if ( this.m_shapes[ i ].Visible && this.m_shapes[ i ].IsHitting( worldPt ) )
                {
                    return this.m_shapes[ i ];
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the subshape at the specified client location
        /// </summary>
        /// <param name="clientPt">client location</param>
        /// <returns>subshape on that client location</returns>
        protected CyShape GetSubShapeAtClientPt( PointF clientPt )
        {
            // Client coordinates need the canvas's world mapping, so with no ancestral canvas
            // there is nothing to convert against and null is returned.
            CyCanvas canvas = this.GetAncestralCanvas();
            if ( null != canvas )
            {
                PointF worldPt = canvas.ClientToWorld( clientPt );
                return this.GetSubShapeAt( worldPt );
            }
            return null;
        }

        /// <summary>
        /// Gets the subshape at the mosue cursor posiion
        /// </summary>
        /// <returns>subshape on the mosue cursor posiion</returns>
        protected CyShape GetSubShapeAtCursor()
        {
            CyCanvas canvas = this.GetAncestralCanvas();
            if ( null != canvas )
            {
                // Control.MousePosition is in screen coordinates; PointToClient makes it
                // canvas-relative before it is converted to world coordinates.
                PointF clientPt = canvas.PointToClient( Control.MousePosition );
                PointF worldPt = canvas.ClientToWorld( clientPt );
                return this.GetSubShapeAt( worldPt );
            }
            return null;
        }

        /// <summary>
        /// Gets the subshape located at the last mosue cursor position.
        /// </summary>
        public CyShape LastShapeHit
        {
            get
            {
                return this.m_lastHitSubshape;
            }
        }

        /// <summary>
        /// Gets the subshape located at the current mosue cursor position.
        /// </summary>
        public CyShape ActiveSubshape
        {
            get { return this.m_pvt_activeSubshape; }
            private set
            {
                // Only a real change raises OnActiveShapeChanged, so repeated mouse moves over the
                // same child call the hook once.
                if ( this.m_pvt_activeSubshape != value )
                {
                    CyShape lastValue = this.m_pvt_activeSubshape;
                    this.m_pvt_activeSubshape = value;
                    this.OnActiveShapeChanged( lastValue, this.m_pvt_activeSubshape );
                }

                // A null value, meaning the cursor is off every child, leaves m_lastHitSubshape at
                // its previous child; LastShapeHit therefore remembers the last child that was
                // under the cursor.
                if ( null != value )
                {
                    this.m_lastHitSubshape = value;
                }
            }
        }
        /// <summary>
        /// Gets the most active shape in this child hierarchy.
        /// If ActiveSubshape is a CyCompositeShape, the method returns its ActiveSubshape.
        /// If ActiveSubshape is a regular CyShape, this is equivalent to the ActiveSubshape property.
        /// </summary>
        /// <returns></returns>
        public CyShape GetSubMostActiveShape()
        {
            // Descends one level only: if the active child is itself a group, that group's active
            // subshape is returned, which may be null when nothing in it is under the cursor.
            // Groups nested deeper are not followed.
            CyCompositeShape compositeShape = this.ActiveSubshape as CyCompositeShape;
            if ( null != compositeShape )
            {
                return compositeShape.ActiveSubshape;
            }
            return this.ActiveSubshape;
        }

        /// <summary>
        /// Gets the most LastShapeHit in this child hierarchy.
        /// If LastShapeHit is a CyCompositeShape, the method returns its LastShapeHit.
        /// If LastShapeHit is a regular CyShape, this is equivalent to the LastShapeHit property.
        /// </summary>
        /// <returns></returns>
        public CyShape GetSubMostLastHitShape()
        {
            // Same one-level descent as GetSubMostActiveShape, but over the remembered
            // LastShapeHit values instead of the current active ones.
            CyCompositeShape compositeShape = this.LastShapeHit as CyCompositeShape;
            if ( null != compositeShape )
            {
                return compositeShape.LastShapeHit;
            }
            return this.LastShapeHit;
        }

        public int ShapeCount
        {
            get
            {
                return this.m_shapes.Count;
            }
        }

        public int VisibleShapeCount
        {
            get
            {
                // Counts only children whose Visible flag is set; with no children the result is
                // 0.
                int i = 0;
                foreach ( CyShape shape in this.m_shapes )
                {
                    if ( shape.Visible )
                    {
                        i++;
                    }
                }
                return i;
            }
        }

        public IEnumerable<CyShape> Shapes
        {
            // Hands out the live list itself as an IEnumerable, so a caller iterating it sees the
            // group's current children.
            get { return this.m_shapes; }
        }
        #endregion


        #region Methods

        /// <summary>
        /// Out-of-range indices, including negative ones, give null instead of throwing; for
        /// example, with 3 children, indexes 0 to 2 return a shape and 3 returns null.
        /// </summary>
        public CyShape GetChildShape( int index )
        {
            // check overflow
            if ( index < 0 || this.Count <= index )
            {
                return null;
            }

            // return child shape
            return this.m_shapes[ index ];
        }

        public int GetChildShapeIndex( CyShape shape )
        {
            // Linear search in stacking order; the position of the first match is returned,
            // counting from 0.
            int i = 0;
            foreach ( CyShape s in this.m_shapes )
            {
                if ( shape == s )
                {
                    return i;
                }
                i++;
            }
            Debug.WriteLine( "There is no such shape in this Canvas." );
            return 0;
        }

        /// <summary>
        /// Returns true when no child is visible, which includes a group that has no children at
        /// all.
        /// </summary>
        public bool IsAllShapeInvisible()
        {
            foreach ( CyShape shape in this.m_shapes )
            {
                if ( shape.Visible )
                {
                    return false;
                }
            }
            return true;
        }
        #endregion


        #region Event Handlers

        #endregion



        #region Properties

        /// <summary>
        /// Gets or sets whether Bounds calculation is suspended.
        /// This property is valid for only CyCompositeShape class.
        /// </summary>
        public bool SuspendBoundsUpdates
        {
            // Reads and writes the base class's SuspendSetBoundsAndRefresh flag under a name
            // specific to groups.
            get
            {
                return SuspendSetBoundsAndRefresh;
            }
            set
            {
                SuspendSetBoundsAndRefresh = value;
            }
        }
        #endregion


        #region Properties

        public override PointF Location
        {
            get
            {
                // With at least one visible child, the location is the top-left corner of the
                // union of the children's edit bounds as computed by UnionEditBounds. With no
                // children the other branch yields Empty, whose corner is (0, 0).
                if ( !this.IsAllShapeInvisible() )
                {
                    return CyShape.UnionEditBounds( this.m_shapes ).Location;
                }
                else
                {
                    // With every child hidden, the union of visible bounds is not usable, so all
                    // children's edit bounds are combined. The top-left of that union is
                    // returned. For example, a union of X=10, Y=20, W=30, H=40
                    // gives (10, 20).
                    RectangleF allInvisibleEditBounds = this.CalAllInvisibleShapesBounds();
                    PointF value = new PointF( allInvisibleEditBounds.X,
                                                allInvisibleEditBounds.Y );
                    return value;
                }
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// The group has no geometry of its own, so its edit bounds are the union of its children's
        /// edit bounds.
        /// </summary>
        public override RectangleF pvt_CalcEditBounds()
        {
            RectangleF result = CyShape.UnionEditBounds( this.m_shapes );
            return result;
        }


        public override RectangleF pvt_CalcDisplayBounds( CyStyle style )
        {
            // Display bounds come from the union of every child's maximum display bounds instead
            // of any geometry of the group.
            RectangleF result = CyShape.UnionMaxDisplayBounds( this.m_shapes );
            return result;
        }

        #endregion


        #region StatusChanged

        #region Methods

        public override void pvt_OnStatusChanged( CyStatusChangedEventArgs e )
        {
            // Only selection and activation are passed down; every other status change goes
            // straight to the base handler. Children are updated before the base call, so they
            // already match when it runs.
            switch ( e.ChangedStatus )
            {
                case CyShape.CyStatus.SELECTED:
                    for ( int i = 0; i < this.m_shapes.Count; i++ )
                    {
                        // Copies the group's Selected value into each child's pvt_Selected so that
                        // the whole group is selected or deselected together.
                        this.m_shapes[ i ].pvt_Selected = Selected;
                    }
                    break;

                case CyShape.CyStatus.ACTIVE:
                    UpdateActiveStateOfSubshapes();
                    break;
            }
            base.pvt_OnStatusChanged( e );
        }

        /// <summary>
        /// make subshape follow composite
        /// </summary>
        protected virtual void UpdateActiveStateOfSubshapes()
        {
            // Overridable, so a derived group can choose which children follow its active state;
            // this default copies Active to every child.
            for ( int i = 0; i < this.m_shapes.Count; i++ )
            {
                this.m_shapes[ i ].pvt_Active = this.Active;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets whether the shape is locked
        /// </summary>
        public bool Locked
        {
            get
            {
                return this.m_locked;
            }
            set
            {
                this.m_locked = value;
            }
        }
        #endregion
        #endregion


        #region Serialization & Clone

        #region Constructor

        #endregion



        #region Construction and finalization

        /// <summary>
        /// The constructor which is for deserialization only
        /// </summary>
        /// <param name="ar"></param>
        protected CyCompositeShape( CyArchiver ar )
            : base( ar )
        {
            // The archiver constructor leaves m_shapes null; the deserialization fixup later
            // creates the list from the stored array.
            this.InitNonSerializableMembers();
        }
        private void InitNonSerializableMembers()
        {
            // Resets the members that are not serialized; -1 puts the enumerator before the first
            // child, and m_shapes is left for a fixup to build.
            this.m_index = -1;
            this.m_shapes = null;
            this.m_pvt_activeSubshape = null;

        }


        /// <summary>
        /// default constructor
        /// </summary>
        public CyCompositeShape()
        {
            // Public construction starts with an empty, unlocked group whose enumerator sits
            // before the first child.
            this.m_index = -1;
            this.m_locked = false;
            this.m_shapes = new List<CyShape>();
        }

        /// <summary>
        /// constructor overload for initialization
        /// </summary>
        /// <param name="shapes">optional - array of child shapes</param>
        public CyCompositeShape( params CyShape[] shapes )
            : this()
        {
            // Add ignores a null array and null entries, so calling this with no shapes gives an
            // empty group.
            this.Add( shapes );
        }

        /// <summary>
        /// Constructor for cloning
        /// </summary>
        /// <param name="src"></param>
        protected CyCompositeShape( CyCompositeShape src, ICyCloneHelper helper )
            : base( src, helper )
        {
            // The copy does not share the source's children: each one is replaced by
            // helper.GetClonedItem, and the results are kept in m_serData while m_shapes stays
            // null. FixUpV2 is the member here that turns m_serData into the list and sets each
            // child's parent.
            this.InitNonSerializableMembers();         

            this.m_locked = src.m_locked;

            this.m_serData = new CyShape[ src.m_shapes.Count ];
            for ( int i = 0 ; i < src.m_shapes.Count ; i++ )
            {
                this.m_serData[ i ] = ( CyShape )helper.GetClonedItem( src.m_shapes[ i ] );
            }
        }

        /// <summary>
        /// Invoked through reflection by the cloning framework, as the CyClonerV2 attribute marks
        /// it, and only forwards to the cloning constructor.
        /// </summary>
        [SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode" )]
        //  SuppressMessage: AvoidUncalledPrivateCode
        //  reason: Cloner() is called by GDE through reflection.
        [CyClonerV2]
        private CyCompositeShape Cloner( ICyCloneHelper helper )
        {
            CyCompositeShape p = new CyCompositeShape( this, helper );
            return p;
        }
        #endregion


        #region Properties

        public override string UserFriendlyIdentification
        {
            get
            {
                // Builds a label of the form "Group [...]" from the group's edit bounds, formatted
                // by CyBasic.ToString.
                return String.Format( "Group [{0}]", CyBasic.ToString( this.EditBounds, 1 ) );
            }
        }
        #endregion


        #region Fields

        #endregion


        #region Methods

        public virtual void Add( params CyShape[] shapes )
        {
            // A null array is a no-op: nothing is recomputed and no change notification is raised.
            if ( null != shapes )
            {
                for ( int i = 0; i < shapes.Length; i++ )
                {
                    // Null entries are skipped and the rest are appended, so each added child
                    // lands at the top of the stacking order. List.Add also accepts a shape that
                    // is already present, giving it a second entry.
                    if ( null != shapes[ i ] )
                    {
                        m_shapes.Add( shapes[ i ] );
                        // The child is re-parented first, then detached from any canvas that holds
                        // it directly, so it ends up held by the group.
                        shapes[ i ].pvt_SetParent( this );

                        // checked whether the shape is added to the GDEView directly or not
                        if ( null != shapes[ i ].Canvas )
                        {
                            // remove the shape from its current canvas
                            shapes[ i ].Canvas.Remove( shapes[ i ] );
                        }
                    }
                }
                // After the loop, the cursor may now be over a new child, so the active subshape
                // is recomputed from the mouse position; bounds are then recalculated and one
                // shape-changed notification covers the whole batch.
                this.UpdateActiveSubShape();
                this.pvt_SetBoundsAndRefresh();
                this.pvt_OnShapeChanged();
            }
        }

        public virtual void Remove( params CyShape[] shapes )
        {
            if ( null != shapes )
            {
                for ( int i = 0; i < shapes.Length; i++ )
                {
                    if ( null != shapes[ i ] )
                    {
                        // List.Remove drops only the first matching entry and does nothing if the
                        // shape is not a child; the shape's parent is cleared either way.
                        m_shapes.Remove( shapes[ i ] );
                        shapes[ i ].pvt_SetParent( null );

                        // checked whether the shape is added to the GDEView directly or not
                        if ( null != shapes[ i ].Canvas )
                        {
                            // remove the shape from its current canvas
                            shapes[ i ].Canvas.Remove( shapes[ i ] );
                        }
                    }
                }
                // Same follow-up as Add: the active subshape is recomputed, the bounds are
                // recalculated and one change notification is raised for the batch.
                this.UpdateActiveSubShape();
                this.pvt_SetBoundsAndRefresh();
                this.pvt_OnShapeChanged();
            }
        }

        public void RemoveAll()
        {
            // ToArray takes a copy, so Remove can change m_shapes while it walks the array without
            // disturbing that walk.
            this.Remove( this.m_shapes.ToArray() );
        }

        /// <summary>
        /// Tests whether the shape is embraced in a specified rectangle or contained in its children.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public override bool ContainedIn( RectangleF rect )
        {
            // Only visible children decide: each must lie inside rect, and the first visible child
            // outside it ends the test with false.
            bool visibleShapeExist = false;
            foreach ( CyShape shape in this.m_shapes )
            {
                if ( shape.Visible )
                {
                    visibleShapeExist = true;
                    if ( !shape.ContainedIn( rect ) )
                    {
                        return false;
                    }
                }
            }
            // With no visible child, including when there are no children, the group falls back to
            // its own MaxHitTestBounds; for example, rect (0,0,100,100) contains hit bounds
            // (10,10,20,20), so the result is true.
            if ( !visibleShapeExist )
            {
                return rect.Contains( this.MaxHitTestBounds );
            }
            return true;
        }

        /// <summary>
        /// Tests whether the shape intersects with a specified rectangle or one of children insersects with the specified rect.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public override bool IntersectsWith( RectangleF rect )
        {
            // The first visible child that intersects rect gives true; hidden children are
            // ignored.
            bool visibleShapeExist = false;
            foreach ( CyShape shape in this.m_shapes )
            {
                if ( shape.Visible )
                {
                    visibleShapeExist = true;
                    if ( shape.IntersectsWith( rect ) )
                    {
                        return true;
                    }
                }
            }
            // Falls back to MaxHitTestBounds only when no child is visible; when there are visible
            // children and all of them miss, the result is false.
            if ( !visibleShapeExist )
            {
                return rect.IntersectsWith( this.MaxHitTestBounds );
            }
            return false;
        }

        /// <summary>
        /// Gets the subshape at the world point.
        /// Returns the subshape hit by the specified world point.
        /// </summary>
        /// <typeparam name="T">subshape class type</typeparam>
        /// <param name="pt_world">a world location to test</param>
        /// <returns>subshape on worldPt, otherwise null.</returns>
        protected T GetSubShapeAt<T>( PointF pt_world ) where T : CyShape
        {
            // Same topmost-first walk as GetSubShapeAt, but a hit child that is not a T is passed
            // over and the search goes on beneath it. For example, if the topmost hit child is a
            // plain shape and a lower hit child is a T, the lower one is returned.
            for ( int i = this.m_shapes.Count - 1; 0 <= i; i-- )
            {
                if ( this.m_shapes[ i ].Visible && this.m_shapes[ i ].IsHitting( pt_world ) )
                {
                    if ( m_shapes[ i ] is T )
                    {
                        return ( T )m_shapes[ i ];
                    }
                }
            }
            return null;
        }

        public override bool IsHitting( PointF pt_world )
        {
            // The group counts as hit only where a visible child is hit, so gaps between children
            // are misses even inside the group's bounds.
            for ( int i = this.m_shapes.Count - 1; 0 <= i; i-- )
            {
                if ( this.m_shapes[ i ].Visible && this.m_shapes[ i ].IsHitting( pt_world ) )
                {
                    return true;
                }
            }
            return false;
        }

        public override void pvt_Draw( PaintEventArgs e, CyStyle style )
        {
            // Children are painted from index 0 upward, so later children cover earlier ones; the
            // reverse hit-test loops rely on this order.
            for ( int i = 0; i < this.m_shapes.Count; i++ )
            {
                if ( this.m_shapes[ i ].Visible )
                {
                    // A child whose maximum display bounds miss the clip rectangle is not painted
                    // at all.
                    RectangleF bounds = this.m_shapes[ i ].MaxDisplayBounds;
                    if ( bounds.IntersectsWith( e.ClipRectangle ) )
                    {
                        this.m_shapes[ i ].OnPaint( e );
                    }
                }
            }
        }

        public override bool pvt_DrawOverlayNeeded
        {
            get
            {
                // True when any child needs an overlay; the loop visits every child instead of
                // stopping at the first one that does.
                bool drawOverlayNeeded = false;
                foreach ( CyShape shape in this.m_shapes )
                {
                    if ( shape.pvt_DrawOverlayNeeded )
                    {
                        drawOverlayNeeded = true;
                    }
                }
                return drawOverlayNeeded;
            }
        }

        public override void pvt_DrawOverlay( bool showShadowSelection, PaintEventArgs e )
        {
            // Only children that report a need for an overlay draw one, in list order.
            foreach ( CyShape shape in this.m_shapes )
            {
                if ( shape.pvt_DrawOverlayNeeded )
                {
                    shape.pvt_DrawOverlay( showShadowSelection, e );
                }
            }
        }

        public override void pvt_DrawWithEditingStyle( PaintEventArgs e )
        {
            // Editing-style drawing skips hidden children and runs in list order, like normal
            // painting.
            for ( int i = 0; i < this.m_shapes.Count; i++ )
            {
                if ( this.m_shapes[ i ].Visible )
                {
                    this.m_shapes[ i ].pvt_DrawWithEditingStyle( e );
                }
            }
        }

        public override CyShape[] Ungroup()
        {
            CyShape[] ungroupedShapes = null;
            // A locked group is left as it is and the method returns null; otherwise the children
            // move to the group's canvas and layer, and the returned array holds them in their
            // former list order.
            if ( !this.m_locked )
            {
                // The z-order, layer and canvas are read before the group leaves the canvas,
                // because they describe the group's place there.
                int index = this.Zorder;
                CyLayer layer = m_layer;
                CyCanvas canvas = this.Canvas;
                canvas.Remove( this );
                // Children are visited from last to first; each one has its parent cleared and is
                // added at the group's former z-order index in the same layer.
                for ( int i = m_shapes.Count - 1; 0 <= i; i-- )
                {
                    m_shapes[ i ].pvt_SetParent( null );
                    canvas.AddAt( m_shapes[ i ], index, layer );
                }

                // The returned array is filled before the list is cleared, so the caller keeps the
                // children while the group ends up empty.
                ungroupedShapes = new CyShape[ m_shapes.Count ];
                m_shapes.CopyTo( ungroupedShapes );
                m_shapes.Clear();
            }
            return ungroupedShapes;
        }

        /// <summary>
        /// Gives one style to every sub-shape.
        /// </summary>
        public void SetSubShapesStyle( CyStyleType type, CyStyle style )
        {
            // Public entry point that applies one style of the given type to each direct child
            // through SetStyle.
            pvt_InformSubShapesStyleSet( type, style );
        }

        protected override void pvt_InformSubShapesStyleSet( CyStyleType type, CyStyle style )
        {
            foreach ( CyShape shape in this.m_shapes )
            {
                shape.SetStyle( type, style );
            }
        }

        /// <summary>
        /// Passes the whole style array to each child through SetAllStyles.
        /// </summary>
        protected override void pvt_InformSubShapesAllStylesSet( CyStyle[] styles )
        {
            foreach ( CyShape shape in this.m_shapes )
            {
                shape.SetAllStyles( styles );
            }
        }

        public override void pvt_StretchRefresh( Matrix transform )
        {
            // A stretch is refreshed on the group with the transform instead of being passed to
            // each child.
            this.pvt_Refresh( transform );
        }

        public override void pvt_SingleFlipHorizontalAt( PointF pt )
        {
            // The flip runs on every child about the same point, so the children keep their places
            // relative to one another; the group's bounds are then recomputed from them and one
            // change notification follows.
            for ( int i = 0; i < this.m_shapes.Count; i++ )
            {
                this.m_shapes[ i ].pvt_SingleFlipHorizontalAt( pt );
            }
            this.pvt_SetBoundsAndRefresh();
            this.pvt_OnShapeChanged();
        }

        public override void pvt_SingleFlipVerticalAt( PointF pt )
        {
            // Vertical counterpart of the horizontal flip: each child flips about the same point,
            // then the bounds are recomputed and one notification is raised.
            for ( int i = 0; i < this.m_shapes.Count; i++ )
            {
                this.m_shapes[ i ].pvt_SingleFlipVerticalAt( pt );
            }
            this.pvt_SetBoundsAndRefresh();
            this.pvt_OnShapeChanged();
        }

        public override void pvt_SingleMoveBy( float deltaX, float deltaY )
        {
            // The move is recorded on the group through TrackTransform before each child moves by
            // the same delta, and the matrix is disposed when the using block ends. For example, a
            // move by (5, -3) takes a child at (10, 10) to (15, 7).
            using ( Matrix m = CyShape.GetMatrixMoveBy( deltaX, deltaY ) )
            {
                this.TrackTransform( m );
                for ( int i = 0; i < this.m_shapes.Count; i++ )
                {
                    this.m_shapes[ i ].pvt_SingleMoveBy( deltaX, deltaY );
                }
            }
            this.pvt_SetBoundsAndRefresh();
            this.pvt_OnShapeChanged();
        }

        public override void pvt_SingleRotateAt( float degrees, PointF fixedPt )
        {
            // Each child rotates by the same angle about the shared fixed point, so the group
            // turns as one piece before its bounds are recomputed.
            for ( int i = 0; i < this.m_shapes.Count; i++ )
            {
                this.m_shapes[ i ].pvt_SingleRotateAt( degrees, fixedPt );
            }
            this.pvt_SetBoundsAndRefresh();
            this.pvt_OnShapeChanged();
        }

        public override void pvt_SingleScaleAt( float scaleX, float scaleY, PointF fixedPt )
        {
            // Each child scales by the same factors about fixedPt, so distances between children
            // scale too; with scaleX 2, a child 10 units right of fixedPt ends 20 units right of
            // it.
            for ( int i = 0; i < this.m_shapes.Count; i++ )
            {
                this.m_shapes[ i ].pvt_SingleScaleAt( scaleX, scaleY, fixedPt );
            }
            this.pvt_SetBoundsAndRefresh();
            this.pvt_OnShapeChanged();
        }

        /// <summary>
        /// Calcuates the entire bounds where all the shape is invisible
        /// </summary>
        private RectangleF CalAllInvisibleShapesBounds()
        {
            // Starts from Empty and unions in each child's edit bounds, visible or not; while the
            // running value equals Empty, the next child's bounds replace it instead of being
            // unioned. For example, (0,0,10,10) and (20,5,10,10) give (0,0,30,15), and with no
            // children the result stays Empty.
            RectangleF bounds = RectangleF.Empty;
            foreach ( CyShape shape in this.m_shapes )
            {
                if ( RectangleF.Empty == bounds )
                {
                    bounds = shape.EditBounds;
                }
                else
                {
                    bounds = RectangleF.Union( bounds, shape.EditBounds );
                }
            }
            return bounds;
        }
        #endregion


        #region Serialization hooking

        // in this function, call before serialization
        // Suppress the member's serialization
        // resotre data to temporary array variable
        // serialize the array variable, arry varaible serialization

        [CyOnBeforeSerializationV2]
        [SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode" )]
        //  SuppressMessage: AvoidUncalledPrivateCode
        //  reason: BeforeSerializeV2() is called by GDE through reflection.
        // using new function for optimize
        private void BeforeSerializeV2( CyArchiver ar )
        {
            // Snapshots the list into m_serData, the member the archiver writes, because the list
            // itself is not serialized.
            ZalroVio.SuppressUnused( ar );
            this.m_serData = this.m_shapes.ToArray();
        }

        [CyOnAfterSerializationV2]  
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        //  SuppressMessage: AvoidUncalledPrivateCode
        //  reason: AfterSerializeV2() is called by GDE through reflection.
        // using new function for optimize
        private void AfterSerializeV2( CyArchiver ar )
        {
            ZalroVio.SuppressUnused( ar );
            // Drops the snapshot once writing has finished, so the group keeps no second array of
            // its children.
            this.m_serData = null;
        }

        [CyOnDeserializationFixupV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        //  SuppressMessage: AvoidUncalledPrivateCode
        //  reason: FixUpV2() is called by GDE through reflection.
        // using new function for optimize
        private void FixUpV2( CyInstanceDesc id, CyClassDesc cd )
        {
            ZalroVio.SuppressUnused( id );
            ZalroVio.SuppressUnused( cd );
            // Rebuilds the children from the array read during V2 deserialization and then clears
            // that array.
            this.FixUp( this.m_serData );
            this.m_serData = null;
        }

        [CyOnBeforeSerialization]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        //  SuppressMessage: AvoidUncalledPrivateCode
        //  reason: BeforeSerialize() is called by GDE through reflection.
        private void BeforeSerialize( CyInstanceDesc id, CyClassDesc cd )
        {
            // Older serialization path: the children are written as a custom field named
            // "shapes_data" instead of through m_serData.
            id.SetCustomField( cd, "shapes_data", this.m_shapes.ToArray() );
        }

        [CyOnDeserializationFixup]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        //  SuppressMessage: AvoidUncalledPrivateCode
        //  reason: FixUp() is called by GDE through reflection.
        private void FixUp( CyInstanceDesc id, CyClassDesc cd )
        {
            // Reads the same "shapes_data" field back for the older format and hands it to the
            // shared fixup.
            CyShape[] shapes = ( CyShape[] )id.GetCustomField( cd, "shapes_data" );
            this.FixUp( shapes );
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        //  SuppressMessage: AvoidUncalledPrivateCode
        //  reason: FixUp() is called by GDE through reflection.
        private void FixUp( CyShape[] shapes )
        {
            // Shared by both formats: builds a fresh list from the array, makes this group the
            // parent of each child and recomputes the bounds, so the children are attached to the
            // group before it is used.
            this.m_shapes = new List<CyShape>();
            this.m_shapes.AddRange( shapes );
            if ( null != this.m_shapes )
            {
                for ( int i = 0; i < this.m_shapes.Count; i++ )
                {
                    this.m_shapes[ i ].pvt_SetParent( this );
                }
            }
            this.pvt_SetBoundsAndRefresh();
        }
        #endregion

        #region IEnumerator<CyShape>

        public CyShape Current
        {
            get
            {
                // Valid only after MoveNext has returned true; at m_index -1 or past the end, the
                // list indexer throws ArgumentOutOfRangeException.
                return this.m_shapes[ this.m_index ];
            }
        }


        public override void pvt_OnMouseEnter( EventArgs e )
        {
            // The active subshape is set from the current cursor position on entry, before the
            // children see the forwarded event.
            this.UpdateActiveSubShape();

            this.ForwardMouseEnter( e );
            base.pvt_OnMouseEnter( e );
        }

        private void UpdateActiveSubShape()
        {
            // Without an ancestral canvas the screen position cannot be mapped to the world, so
            // the active subshape is cleared.
            CyCanvas canvas = this.GetAncestralCanvas();
            if ( null != canvas )
            {
                PointF clientPt = canvas.PointToClient( Control.MousePosition );
                PointF worldPt = canvas.ClientToWorld( clientPt );
                this.UpdateActiveShape( worldPt );
            }
            else
            {
                this.ActiveSubshape = null;
            }
        }

        public override void pvt_OnMouseHover( EventArgs e )
        {
            this.ForwardMouseHover( e );
            base.pvt_OnMouseHover( e );
        }

        public override void pvt_OnMouseLeave( EventArgs e )
        {
            // Leaving the group clears the active subshape, while LastShapeHit keeps the last
            // child that was under the cursor.
            this.ActiveSubshape = null;

            this.ForwardMouseLeave( e );
            base.pvt_OnMouseLeave( e );
        }

        public override void pvt_OnBeforeShowContextmenuStrip( BeforeShowContextMenuStripEventArgs e )
        {
            // This and the handlers below follow one pattern: the event goes to the children
            // first, only when ForwardEvents is true, and then the base handling runs for the
            // group itself.
            this.ForwardBeforeShowContextmenuStrip( e );
            base.pvt_OnBeforeShowContextmenuStrip( e );
        }

        public override void pvt_OnClick( EventArgs e )
        {
            this.ForwardClick( e );
            base.pvt_OnClick( e );
        }

        public override void pvt_OnDoubleClick( EventArgs e )
        {
            this.ForwardDoubleClick( e );
            base.pvt_OnDoubleClick( e );
        }

        public override void pvt_OnKeyDown( KeyEventArgs e )
        {
            this.ForwardKeyDown( e );
            base.pvt_OnKeyDown( e );
        }

        public override void pvt_OnKeyPress( KeyPressEventArgs e )
        {
            this.ForwardKeyPress( e );
            base.pvt_OnKeyPress( e );
        }

        public override void pvt_OnKeyUp( KeyEventArgs e )
        {
            this.ForwardKeyUp( e );
            base.pvt_OnKeyUp( e );
        }

        public override void pvt_OnMouseClick( MouseEventArgs e )
        {
            this.ForwardMouseClick( e );
            base.pvt_OnMouseClick( e );
        }

        public override void pvt_OnMouseDoubleClick( MouseEventArgs e )
        {
            this.ForwardMouseDoubleClick( e );
            base.pvt_OnMouseDoubleClick( e );
        }

        public override void pvt_OnMouseDown( MouseEventArgs e )
        {
            this.ForwardMouseDown( e );
            base.pvt_OnMouseDown( e );
        }

        public override void pvt_OnMouseMove( MouseEventArgs e )
        {
            // The move event already carries a client location, so only the world conversion is
            // needed, unlike the screen-to-client step used on mouse enter.
            CyCanvas canvas = this.GetAncestralCanvas();
            if ( null != canvas )
            {
                PointF worldPt = canvas.ClientToWorld( e.Location );
                this.UpdateActiveShape( worldPt );
            }
            else
            {
                this.ActiveSubshape = null;
            }

            this.ForwardMouseMove( e );
            base.pvt_OnMouseMove( e );
        }

        private void UpdateActiveShape( PointF worldLoc )
        {
            bool bActiveSubshapeSet = false;
            // The topmost visible child under worldLoc becomes active; if none is hit, the active
            // subshape becomes null, which raises OnActiveShapeChanged when a child was active
            // before.
            for ( int i = this.m_shapes.Count - 1; i >= 0; i-- )
            {
                if ( this.m_shapes[ i ].Visible && this.m_shapes[ i ].IsHitting( worldLoc ) )
                {
                    this.ActiveSubshape = this.m_shapes[ i ];
                    bActiveSubshapeSet = true;
                    break;
                }
            }

            if ( !bActiveSubshapeSet )
            {
                this.ActiveSubshape = null;
            }
        }
        public override void pvt_OnMouseUp( MouseEventArgs e )
        {
            this.ForwardMouseUp( e );
            base.pvt_OnMouseUp( e );
        }

        public override void pvt_OnPreviewKeyDown( PreviewKeyDownEventArgs e )
        {
            this.ForwardPreviewKeyDown( e );
            base.pvt_OnPreviewKeyDown( e );
        }

        #region virtual functions to handle events
        /// <summary>
        /// Called by the ActiveSubshape setter after the field has changed, with the previous and
        /// the new value, either of which may be null; this default does nothing.
        /// </summary>
        protected virtual void OnActiveShapeChanged( CyShape oldLastShapeHit, CyShape newLastShapeHit )
        {
        }

        /// <summary>
        /// Gives the event to every child, visible or not, in list order, but only while
        /// ForwardEvents is true; otherwise the children never see it. The other Forward methods
        /// below work the same way.
        /// </summary>
        protected virtual void ForwardMouseEnter( EventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnMouseEnter( e );
                }
            }
        }

        protected virtual void ForwardMouseHover( EventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnMouseHover( e );
                }
            }
        }

        protected virtual void ForwardMouseLeave( EventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnMouseLeave( e );
                }
            }
        }

        protected virtual void ForwardBeforeShowContextmenuStrip( BeforeShowContextMenuStripEventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnBeforeShowContextmenuStrip( e );
                }
            }
        }

        protected virtual void ForwardClick( EventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnClick( e );
                }
            }
        }

        protected virtual void ForwardDoubleClick( EventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnDoubleClick( e );
                }
            }
        }

        protected virtual void ForwardKeyDown( KeyEventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnKeyDown( e );
                }
            }
        }

        protected virtual void ForwardKeyPress( KeyPressEventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnKeyPress( e );
                }
            }
        }

        protected virtual void ForwardKeyUp( KeyEventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnKeyUp( e );
                }
            }
        }

        protected virtual void ForwardMouseClick( MouseEventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnMouseClick( e );
                }
            }
        }

        protected virtual void ForwardMouseDoubleClick( MouseEventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnMouseDoubleClick( e );
                }
            }
        }

        protected virtual void ForwardMouseDown( MouseEventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnMouseDown( e );
                }
            }
        }

        protected virtual void ForwardMouseMove( MouseEventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnMouseMove( e );
                }
            }
        }

        protected virtual void ForwardMouseUp( MouseEventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnMouseUp( e );
                }
            }
        }

        protected virtual void ForwardPreviewKeyDown( PreviewKeyDownEventArgs e )
        {
            if ( this.ForwardEvents )
            {
                foreach ( CyShape shape in this.Shapes )
                {
                    shape.pvt_OnPreviewKeyDown( e );
                }
            }
        }
        #endregion

        #endregion

        protected override void OnEnabledChanged( EventArgs e )
        {
            // Copies the group's Enabled value onto every child before the base handling runs.
            foreach ( CyShape shape in this.Shapes )
            {
                shape.Enabled = this.Enabled;
            }
            base.OnEnabledChanged( e );

        }

        public override void Apply( CyApplyToDelegate del )
        {
            // Applies the delegate to every child first, and a child that is a group recurses into
            // its own children; the group itself comes last.
            foreach ( CyShape shape in this.Shapes )
            {
                shape.Apply( del );
            }
            base.Apply( del );
        }

        protected override void Dispose( bool wasUser )
        {
            // On explicit disposal each child is disposed along with the group; when wasUser is
            // false, the children are left alone.
            if ( wasUser )
            {
                foreach ( CyShape child in this.m_shapes )
                {
                    child.Dispose();
                }
            }

            base.Dispose( wasUser );
        }
        object IEnumerator.Current
        {
            get
            {
                return this.m_shapes[ this.m_index ];
            }
        }

        public bool MoveNext()
        {
            // Advances, then compares: from -1 the first call moves to 0 and returns true if a
            // child exists; with 3 children the fourth call reaches 3 and returns false.
            return ( this.m_index = this.m_index + 1 ) < this.m_shapes.Count;
        }

        public void Reset()
        {
            // Puts the cursor back before the first child.
            this.m_index = -1;
        }

        public IEnumerator<CyShape> GetEnumerator()
        {
            // The group itself is returned as the enumerator, so m_index in this object is the
            // cursor that enumeration uses.
            return this;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this;
        }
        #endregion
    }
}
