/*
 * Draws eight resize handles, four corners and four side midpoints, around the union of the edit
 * bounds of a set of shapes, and scales those shapes when one handle is dragged. Through
 * ICyEditHandle the owning edit-handle shape calls DragStarted, then Dragging on each mouse move,
 * then DragCompleted or DragCancel; ZoomScaleChanged and HandleBoundsChanged only resize or
 * reposition the handles. m_rect holds the bounds being edited: it is recomputed from the shapes
 * when idle, but while the first shape reports Editing it is carried forward by scaling alone.
 * Handle size, inset and minimum size are divided by the first shape's canvas zoom, so they keep a
 * constant size on screen.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Diagnostics;
using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Serves as both the handle set and its own hit target, since its children are the eight drag
    /// handles and GetHandleShape returns this instance.
    /// </summary>
    public class CyGlobalEditHandles : CyCompositeShape, ICyEditHandle
    {
        /// <summary>
        /// Minimum width and height in screen units, shared by every instance; AdjustedMinSize
        /// converts it to world units for the current zoom.
        /// </summary>
        private static SizeF m_minSize = new SizeF(6, 6);
        /// <summary>
        /// Corner and side fill colours are read only when the handles are built in
        /// SetupGlobalEditHandles, so handles created earlier keep the colour they were given.
        /// </summary>
        private static Color m_cornerFillColor = Color.IndianRed;
        private static Color m_sideFillColor = Color.Ivory;
        
        // The shapes we are editing
        private CyShape[] m_selectedShapes;

        // The handles we draw around the selection
        private CyEditHandleDragShape[] m_globalHandleRects;
        
        // The shape that was just clicked
        private CyShape m_lastShapeClicked;

        private SizeF m_originalSize;
        private PointF m_prevMouseLoc;

        private RectangleF m_adjustedEditBounds;
        /// <summary>
        /// World-space bounds the handles surround; GetFixedPtOnRect and Dragging read it, and
        /// pvt_SingleScaleAt advances it during a drag.
        /// </summary>
        private RectangleF m_rect;

        /// <summary>
        /// While true, hover enter and leave notifications are not forwarded to the handle under
        /// the pointer, so a held handle keeps its highlight.
        /// </summary>
        private bool m_mouseDown;

        /// <summary>
        /// Called with the coordinate to snap in X of a point, and the snapped value is read back
        /// from X, for vertical and horizontal coordinates alike.
        /// </summary>
        private CyEditHandleShape.GridAdjuster m_gridAdjuster;

        public static SizeF MinShapeSize
        {
            get { return m_minSize; }
            set { m_minSize = value; }
        }

        public static Color CornerHandleFillColor
        {
            get { return m_cornerFillColor; }
            set { m_cornerFillColor = value; }
        }

        public static Color SideHandleFillColor
        {
            get { return m_sideFillColor; }
            set { m_sideFillColor = value; }
        }

        /// <summary>
        /// Order matters here: m_rect must be set before pvt_UpdateEditBounds and
        /// SetupGlobalEditHandles, since the handles are placed from EditBounds; selectedShapes
        /// must also hold at least one shape, because the zoom lookups read element 0.
        /// </summary>
        public CyGlobalEditHandles(
            CyShape[] selectedShapes,
            CyEditHandleShape.GridAdjuster gridAdjuster)
        {
            m_selectedShapes = selectedShapes;
            m_globalHandleRects = new CyEditHandleDragShape[8];
            m_gridAdjuster = gridAdjuster;
            
            m_rect = CyShape.UnionEditBounds(selectedShapes);

            pvt_UpdateEditBounds();
            SetupGlobalEditHandles();
        }

        /// <summary>
        /// Inflates the edit bounds on every side by the handle size divided by zoom, then makes
        /// width and height positive; for example a size of 4 at zoom 2 adds 2 world units per
        /// side.
        /// </summary>
        private RectangleF AdjustedEditBounds
        {
            get
            {
                Single zoomScale = m_selectedShapes[0].IsOnCanvas ? m_selectedShapes[0].Canvas.ZoomScale : 1;
                m_adjustedEditBounds = this.EditBounds;
                m_adjustedEditBounds.Inflate(CyShape.m_editHandleSize.Width / zoomScale, CyShape.m_editHandleSize.Height / zoomScale);
                m_adjustedEditBounds = CyGfxMethods.MakeWidthHeightPositive(m_adjustedEditBounds);
                return m_adjustedEditBounds;
            }
        }

        /// <summary>
        /// Handle size in world units, e.g. 4 by 4 at zoom 0.5 gives 8 by 8, so the handle still
        /// covers 4 pixels on screen.
        /// </summary>
        private SizeF AdjustedEditHandleSize
        {
            get
            {
                Single zoomScale = m_selectedShapes[0].IsOnCanvas ? m_selectedShapes[0].Canvas.ZoomScale : 1;
                SizeF editHandleSize = CyEditHandleShape.EditHandleSize;
                return new SizeF(editHandleSize.Width / zoomScale, CyEditHandleShape.EditHandleSize.Height / zoomScale);
            }
        }

        /// <summary>
        /// With the default 6 by 6 minimum, zoom 2 yields 3 by 3 world units and zoom 0.5 yields 12
        /// by 12.
        /// </summary>
        private SizeF AdjustedMinSize
        {
            get
            {
                Single zoomScale = m_selectedShapes[0].IsOnCanvas ? m_selectedShapes[0].Canvas.ZoomScale : 1;
                return new SizeF(CyGlobalEditHandles.m_minSize.Width / zoomScale, CyGlobalEditHandles.m_minSize.Height / zoomScale);
            }
        }

        // FlipHorizontalAt(), SingleFlipHorizontalAt(), and FlipVerticalAt(), 
        // SingleFlipVerticalAt() dont' need to be implemented. Since they are 
        // run only for selection handles, which are non-recursive shapes, the 
        // overrides in the CyShape class are sufficient.
        public override void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            Debug.Assert(ShapeCount == 0);

            Matrix transformMatrix = CyShape.GetMatrixFlipHorizontalAt(pt);
            m_rect = CyGfxMethods.ApplyTransform(transformMatrix, m_rect);

            // Set the location of the indicator shape and refresh
            base.pvt_SingleFlipHorizontalAt(pt);
        }

        public override void pvt_SingleFlipVerticalAt(PointF pt)
        {
            Debug.Assert(ShapeCount == 0);

            Matrix transformMatrix = CyShape.GetMatrixFlipVerticalAt(pt);
            m_rect = CyGfxMethods.ApplyTransform(transformMatrix, m_rect);

            // Set the location of the indicator shape and refresh
            base.pvt_SingleFlipVerticalAt(pt);
        }

        public override void pvt_SingleMoveBy(float deltaX, float deltaY)
        {
            Debug.Assert(ShapeCount == 0);

            Matrix transformMatrix = CyShape.GetMatrixMoveBy(deltaX, deltaY);

            m_rect = CyGfxMethods.ApplyTransform(transformMatrix, m_rect);

            // Set the location of the indicator shape and refresh
            base.pvt_SingleMoveBy(deltaX, deltaY);    
        }

        public override void pvt_SingleRotateAt(float degrees, PointF fixedPt)
        {
            Debug.Assert(ShapeCount == 0);

            // Set up the rotation matrix for the given amount in degrees
            Matrix transformMatrix = CyShape.GetMatrixRotateAt(degrees, fixedPt);
            m_rect = CyGfxMethods.ApplyTransform(transformMatrix, m_rect);

            // Set the location of the indicator shape and refresh
            base.pvt_SingleRotateAt(degrees, fixedPt);
        }

        /// <summary>
        /// Only m_rect is transformed here; Dragging relies on this to carry the new bounds into
        /// the next mouse move, since pvt_CalcEditBounds returns m_rect while the shapes are being
        /// edited.
        /// </summary>
        public override void pvt_SingleScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
            Debug.Assert(ShapeCount == 0);

            Matrix transformMatrix = CyShape.GetMatrixScaleAt(scaleX, scaleY, fixedPt);
            m_rect = CyGfxMethods.ApplyTransform(transformMatrix, m_rect);
        }

        public override void pvt_OnMouseEnter(EventArgs e)
        {
            base.pvt_OnMouseEnter(e);
            if (!m_mouseDown && LastShapeHit != null)
                LastShapeHit.pvt_OnMouseEnter(e);
        }

        public override void pvt_OnMouseLeave(EventArgs e)
        {
            base.pvt_OnMouseLeave(e);
            // Control.MouseButtons gives the live button state, so leaving the handles with the
            // left button still down counts as a drag in progress and the leave is not passed on
            // to the handle.
            if (MouseButtons.Left == (Control.MouseButtons & MouseButtons.Left))
                m_mouseDown = true;
            else
                m_mouseDown = false;
            if (!m_mouseDown && LastShapeHit != null)
                LastShapeHit.pvt_OnMouseLeave(e);
        }

        public override void pvt_OnMouseDown(MouseEventArgs e)
        {
            base.pvt_OnMouseDown(e);
            // The start point and size are recorded here, while the handle that is dragged is
            // taken from LastShapeHit later in DragStarted.
            m_prevMouseLoc = e.Location;
            m_originalSize = EditBounds.Size;
            m_mouseDown = true;
        }

        /// <summary>
        /// Only the first selected shape's Editing flag decides the branch; when it is set, the
        /// incrementally scaled rectangle is returned instead of a fresh union, so rounding in the
        /// shapes cannot move the handles mid-drag.
        /// </summary>
        public override RectangleF pvt_CalcEditBounds()
        {
            if (m_selectedShapes[0].Editing)
                return m_rect;
            else
            {
                m_rect = CyShape.UnionEditBounds(m_selectedShapes);
                return m_rect;
            }
        }

        /// <summary>
        /// Gets the point on the rectangle that stays fixed when resizing
        /// in the given direction.
        /// </summary>
        private PointF GetFixedPtOnRect(RectangleF rect, CyDirection dir)
        {
            // Returns the corner or edge midpoint opposite the dragged handle; for rect (10, 20,
            // 40, 30) and W this is (50, 35), the middle of the right edge.
            switch (dir)
            {
                case CyDirection.W:
                    return new PointF(rect.Right, rect.Y + rect.Height / 2);
                case CyDirection.S:
                    return new PointF(rect.X + rect.Width / 2, rect.Y);
                case CyDirection.SW:
                    return new PointF(rect.Right, rect.Y);
                case CyDirection.SE:
                    return new PointF(rect.X, rect.Y);
                case CyDirection.N:
                    return new PointF(rect.X + rect.Width / 2, rect.Bottom);
                case CyDirection.NW:
                    return new PointF(rect.Right, rect.Bottom);
                case CyDirection.NE:
                    return new PointF(rect.X, rect.Bottom);
                case CyDirection.E:
                    return new PointF(rect.X, rect.Y + rect.Height / 2);
                default:
                    // Any direction other than the eight handled ones throws instead of picking a
                    // default fixed point.
                    throw new Exception("unknown direction");
            }
        }

        /// <summary>
        /// Each handle is centred on its corner or edge midpoint by subtracting half the handle
        /// size; for bounds X 10, width 40 and handle width 2, the N handle's X is 10 + 20 - 1 =
        /// 29.
        /// </summary>
        private void MoveHandles()
        {
            // Get the bounds adjusted to take on the current zoom level
            pvt_UpdateEditBounds();
            
            // These bounds are already inflated, so the handles sit outside the shapes' real edit
            // bounds by one handle size and do not cover the shapes.
            RectangleF bounds = this.AdjustedEditBounds;
            SizeF handleSize = this.AdjustedEditHandleSize;

            // Set each of the handles to the new location
            foreach (CyEditHandleDragShape editHandle in m_globalHandleRects)
            {
                // The border shape is working on actual EditBounds (not zoomed in/out)
                switch (editHandle.Direction)
                {
                    case CyDirection.NE:
                        editHandle.SetLocation(bounds.Right - handleSize.Width / 2, bounds.Y - handleSize.Height / 2);
                        break;
                    case CyDirection.NW:
                        editHandle.SetLocation(bounds.X - handleSize.Width / 2, bounds.Y - handleSize.Height / 2);
                        break;
                    case CyDirection.SE:
                        editHandle.SetLocation(bounds.Right - handleSize.Width / 2, bounds.Bottom - handleSize.Height / 2);
                        break;
                    case CyDirection.SW:
                        editHandle.SetLocation(bounds.X - handleSize.Width / 2, bounds.Bottom - handleSize.Height / 2);
                        break;
                    case CyDirection.N:
                        editHandle.SetLocation(bounds.X + bounds.Width / 2 - handleSize.Width / 2, bounds.Y - handleSize.Height / 2);
                        break;
                    case CyDirection.S:
                        editHandle.SetLocation(bounds.X + bounds.Width / 2 - handleSize.Width / 2, bounds.Bottom - handleSize.Height / 2);
                        break;
                    case CyDirection.E:
                        editHandle.SetLocation(bounds.Right - handleSize.Width / 2, bounds.Y + bounds.Height / 2 - handleSize.Height / 2);
                        break;
                    case CyDirection.W:
                        editHandle.SetLocation(bounds.X - handleSize.Width / 2, bounds.Y + bounds.Height / 2 - handleSize.Height / 2);
                        break;
                }
            }
        }

        /// <summary>
        /// Indexes 0 to 3 hold the corners NE, NW, SE, SW and 4 to 7 hold N, S, E, W; MoveHandles
        /// places handles by Direction, not index, and UpdateEditHandleSize tests only index 0.
        /// </summary>
        private void SetupGlobalEditHandles()
        {
            // Get the bounds adjusted to take on the current zoom level
            RectangleF bounds = this.AdjustedEditBounds;
            SizeF handleSize = this.AdjustedEditHandleSize;

            // Set corner handles
            m_globalHandleRects[0] =
                new CyEditHandleDragShape(new RectangleF(bounds.Right - handleSize.Width / 2, bounds.Y - handleSize.Height / 2, handleSize.Width, handleSize.Height),
                    CyEditHandleShape.OutlinePen, m_cornerFillColor, System.Windows.Forms.Cursors.SizeNESW, CyDirection.NE, false);
            m_globalHandleRects[1] =
                new CyEditHandleDragShape(new RectangleF(bounds.X - handleSize.Width / 2, bounds.Y - handleSize.Height / 2, handleSize.Width, handleSize.Height),
                    CyEditHandleShape.OutlinePen, m_cornerFillColor, System.Windows.Forms.Cursors.SizeNWSE, CyDirection.NW, false);
            m_globalHandleRects[2] =
                new CyEditHandleDragShape(new RectangleF(bounds.Right - handleSize.Width / 2, bounds.Bottom - handleSize.Height / 2, handleSize.Width, handleSize.Height),
                    CyEditHandleShape.OutlinePen, m_cornerFillColor, System.Windows.Forms.Cursors.SizeNWSE, CyDirection.SE, false);
            m_globalHandleRects[3] =
                new CyEditHandleDragShape(new RectangleF(bounds.X - handleSize.Width / 2, bounds.Bottom - handleSize.Height / 2, handleSize.Width, handleSize.Height),
                    CyEditHandleShape.OutlinePen, m_cornerFillColor, System.Windows.Forms.Cursors.SizeNESW, CyDirection.SW, false);

            // Set the side Handles
            m_globalHandleRects[4] =
                new CyEditHandleDragShape(new RectangleF(bounds.X + bounds.Width / 2 - handleSize.Width / 2, bounds.Y - handleSize.Height / 2, handleSize.Width, handleSize.Height),
                CyEditHandleShape.OutlinePen, m_sideFillColor, System.Windows.Forms.Cursors.SizeNS, CyDirection.N, false);
            m_globalHandleRects[5] =
                new CyEditHandleDragShape(new RectangleF(bounds.X + bounds.Width / 2 - handleSize.Width / 2, bounds.Bottom - handleSize.Height / 2, handleSize.Width, handleSize.Height),
                CyEditHandleShape.OutlinePen, m_sideFillColor, System.Windows.Forms.Cursors.SizeNS, CyDirection.S, false);
            m_globalHandleRects[6] =
                new CyEditHandleDragShape(new RectangleF(bounds.Right - handleSize.Width / 2, bounds.Y + bounds.Height / 2 - handleSize.Height / 2, handleSize.Width, handleSize.Height),
                CyEditHandleShape.OutlinePen, m_sideFillColor, System.Windows.Forms.Cursors.SizeWE, CyDirection.E, false);
            m_globalHandleRects[7] =
                new CyEditHandleDragShape(new RectangleF(bounds.X - handleSize.Width / 2, bounds.Y + bounds.Height / 2 - handleSize.Height / 2, handleSize.Width, handleSize.Height),
                CyEditHandleShape.OutlinePen, m_sideFillColor, System.Windows.Forms.Cursors.SizeWE, CyDirection.W, false);

            // Adding them as children lets hit testing find each handle, which is how LastShapeHit
            // comes to refer to a drag handle.
            Add(m_globalHandleRects);
        }

        private void UpdateEditHandleSize()
        {
            // Index 0 is null until SetupGlobalEditHandles has run, so a zoom change before
            // construction completes does nothing here.
            if (m_globalHandleRects[0] != null)
            {
                foreach (CyEditHandleDragShape editHandles in m_globalHandleRects)
                {
                    editHandles.Size = this.AdjustedEditHandleSize;
                }
            }
        }

        public void DragStarted(MouseEventArgs e)
        {
            // The handle under the pointer is fixed for the whole drag; Dragging reads its
            // Direction on every move.
            m_lastShapeClicked = this.LastShapeHit;

            // Notify the shapes of the drag start
            foreach (CyShape shape in m_selectedShapes)
                shape.EditStart(false);
        }

        public void Dragging(MouseEventArgs e)
        {
            // The cast holds because the only children of this shape are the eight
            // CyEditHandleDragShape handles.
            CyDirection direction = ((CyEditHandleDragShape)this.m_lastShapeClicked).Direction;

            RectangleF newRect = this.m_rect;
            // Mouse positions arrive in client pixels, while m_rect and the grid are in world
            // coordinates.
            PointF newPt = GetAncestralCanvas().ClientToWorld(e.Location);

            float deltaX, deltaY, mod, tmpX, tmpY, minWidth, minHeight, scaleX, scaleY;
            SizeF minSize = this.AdjustedMinSize;

            // Don't entertain moves smaller than the min shape size in each dimension. 
            // For shapes are exceedingly small, we don't want the minimum to be too large
            minHeight = minSize.Height;
            minWidth = minSize.Width;
            // The same offset, the minimum height, is used on both axes: added to the pointer for
            // top and left edges and subtracted for bottom and right edges before snapping.
            mod = minHeight;

            // Check if sides are involved in the drag
            if (direction == CyDirection.N || direction == CyDirection.NE || direction == CyDirection.NW)
            {
                // Example: pointer Y 15 with mod 6 gives 21, snapped to the grid, say 20; with top
                // 10 and height 30, deltaY is 10 and 30 - 10 >= 6, so the top moves to 20 and the
                // height becomes 20.
                deltaY = newPt.Y + mod;
                tmpY = m_gridAdjuster(new PointF(deltaY, 0)).X;
                deltaY = tmpY - this.m_rect.Top;

                // If we are making the move bigger than the min-shape size, go ahead and 
                // make the move
                if (this.m_rect.Height - deltaY >= minHeight)
                {
                    newRect.Y = tmpY;
                    newRect.Height -= deltaY;
                }
                // Otherwise, we use the max difference to make the edit handle move to the limit 
                // and make the shape min-shape size
                else
                {
                    newRect.Y = this.m_rect.Bottom + minHeight;
                    newRect.Height = minHeight;
                }
            }

            // Check if sides are involved in the drag
            if (direction == CyDirection.W || direction == CyDirection.NW || direction == CyDirection.SW)
            {
                deltaX = newPt.X + mod;
                tmpX = m_gridAdjuster(new PointF(deltaX, 0)).X;
                deltaX = tmpX - this.m_rect.Left;

                if (this.m_rect.Width - deltaX >= minWidth)
                {
                    newRect.X = tmpX;
                    newRect.Width -= deltaX;
                }
                else
                {
                    newRect.X = this.m_rect.Right + minWidth;
                    newRect.Width = minWidth;
                }
            }

            // The blocks are independent ifs, so a corner such as SE runs both the S and E blocks,
            // and NE runs N and E.
            if (direction == CyDirection.S || direction == CyDirection.SE || direction == CyDirection.SW)
            {
                // For the bottom edge only the height changes, since Y stays put; e.g. bottom 40,
                // pointer 56 minus 6 snapped to 50 gives deltaY 10 and height 30 + 10.
                tmpY = m_gridAdjuster(new PointF(newPt.Y - mod, 0)).X;
                deltaY = tmpY - this.m_rect.Bottom;

                if (this.m_rect.Height + deltaY >= minHeight)
                {
                    newRect.Height += deltaY;
                }
                else
                {
                    newRect.Height = minHeight;
                }
            }

            if (direction == CyDirection.E || direction == CyDirection.NE || direction == CyDirection.SE)
            {
                tmpX = m_gridAdjuster(new PointF(newPt.X - mod, 0)).X;
                deltaX = tmpX - this.m_rect.Right;

                if (this.m_rect.Width + deltaX >= minWidth)
                {
                    newRect.Width += deltaX;
                }
                else
                {
                    newRect.Width = minWidth;
                }
            }

            // Calculate the new x and y scale for the edit bounds
            scaleX = (this.m_rect.Width == 0) ? 1 : newRect.Width / this.m_rect.Width;
            // A zero width or height leaves that scale at 1 to avoid dividing by zero; otherwise
            // width 40 growing to 50 gives scaleX 1.25.
            scaleY = (this.m_rect.Height == 0) ? 1 : newRect.Height / this.m_rect.Height;

            // Each shape is scaled about the fixed point of the old m_rect, so this must run
            // before m_rect itself is scaled below.
            foreach (CyShape shape in this.m_selectedShapes)
            {
                shape.EditScaleAt(scaleX, scaleY, GetFixedPtOnRect(this.m_rect, direction));
            }

            // Scaling m_rect by the same factors about the same point keeps it in step with the
            // shapes; the next move then measures its scale from these updated bounds, so
            // successive moves compose.
            pvt_SingleScaleAt(scaleX, scaleY, GetFixedPtOnRect(this.m_rect, direction));
            // Handles are moved only after m_rect changes, because MoveHandles reads the updated
            // edit bounds.
            MoveHandles();

            // Set the new location of the global indicator edit-handle shape to the new location
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        /// <summary>
        /// EditCancel is sent first so the shapes are restored before m_rect is rebuilt from their
        /// union; the reverse order would leave the handles around the scaled bounds.
        /// </summary>
        public void DragCancel()
        {
            // Notify each of the shapes that they will return to their original state
            foreach (CyShape shape in m_selectedShapes)
                shape.EditCancel();

            // Unhighlight each of the handles
            foreach (CyEditHandleDragShape dragShape in m_globalHandleRects)
                dragShape.MouseEntered = false;

            // Move all the handles back to the correct location
            m_rect = CyShape.UnionEditBounds(m_selectedShapes);

            this.MoveHandles();

            // Clearing the flag lets later hover events reach the handles again.
            m_mouseDown = false;

            // Propogate a mouse leave notification to whatever shape
            // we were just hovering over
            if (m_lastShapeClicked != null)
            {
                // A plain EventArgs is sent because the cancel has no mouse position.
                m_lastShapeClicked.pvt_OnMouseLeave(new EventArgs());
            }

            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        /// <summary>
        /// Unlike DragCancel, nothing here is sent to the selected shapes or to m_rect; only the
        /// pressed state and the hover state of the dragged handle are settled.
        /// </summary>
        public void DragCompleted(MouseEventArgs e)
        {
            m_mouseDown = false;

            // We may not get a call to OnMouseLeave if the user mouses 
            // up over a shape that doesn't belong to the edit handle shape and 
            // if the edit handle shape is hovered over
            PointF worldPoint = GetAncestralCanvas().ClientToWorld(e.Location);
            // The pointer is tested in world coordinates; if it is off this shape or over a
            // different handle, the dragged handle is told the pointer has left.
            if (!IsHitting(worldPoint) || LastShapeHit != m_lastShapeClicked)
            {
                if (m_lastShapeClicked != null)
                {
                    m_lastShapeClicked.pvt_OnMouseLeave(e);
                }
            }
        }

        /// <summary>
        /// Handles are resized before they are moved, so MoveHandles positions them using the new
        /// zoom.
        /// </summary>
        public void ZoomScaleChanged(EventArgs e)
        {
            UpdateEditHandleSize();
            MoveHandles();
        }

        /// <summary>
        /// Returning this makes the owner use this instance as the dictionary key and child shape
        /// for all eight handles.
        /// </summary>
        public CyShape GetHandleShape()
        {
            return this;
        }

        /// <summary>
        /// Bounds changed elsewhere are picked up because MoveHandles refreshes the edit bounds
        /// before placing the handles.
        /// </summary>
        public void HandleBoundsChanged()
        {
            MoveHandles();
        }
    }
}
