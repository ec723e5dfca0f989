using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Diagnostics;
using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Represents the highlight of a given shape or group of shapes
    /// on a canvas.
    /// </summary>
    // An edit handle shape is the shape that is drawn for a given
    // shape when the shape is being hovered over.
    public class CyEditHandleShape : CyCompositeShape
    {
        /// <summary>
        /// Shared by every edit handle shape. Width 0 gives a one-pixel line at any zoom, so the
        /// frame does not thicken as the canvas zooms in.
        /// </summary>
        private static Pen m_pen = new Pen(Color.Black, 0);
        /// <summary>
        /// Dash length in screen pixels. AdjustedOffset divides it by the zoom scale so dashes look
        /// the same length at every zoom.
        /// </summary>
        private static float m_dashOffset = 3; 
        private static Pen m_backgroundPen = new Pen(Color.White, 0);
        /// <summary>
        /// Grip size in screen pixels. It is divided by the zoom scale before use, so at 200% a 4x4
        /// grip takes 2x2 world units.
        /// </summary>
        private static SizeF m_editHandleSize = new SizeF(4, 4);

        private RectangleF m_rect;
        private RectangleF m_adjustedEditBounds;
        private CyRectangleF m_dragRect;
        private float m_adjustedOffset;
        private bool m_showSelectionBounds;
        private SizeAdjuster m_gridSizeAdjuster;
        private GridAdjuster m_gridAdjuster;
        private MethodInvoker m_changeCommitter;
        private bool m_dragStarted;
        private bool m_mouseDown;
        private CyShape[] m_shapesThatNeedEditHandles;
        private CyShape m_lastShapeClicked;
        private CyDictionary<CyShape, ICyEditHandle> m_editHandles;

        /// <summary>
        /// Delegate that specifies that converts a size into a size
        /// that is aligned with the grid.
        /// </summary>
        public delegate SizeF SizeAdjuster(SizeF size);
        /// <summary>
        /// Delegate that snaps a given point to the grid.
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public delegate PointF GridAdjuster(PointF pt);

        /// <summary>
        /// Gets or sets the pen that is used to draw the outline for the 
        /// edit handles and the edit handles themselves.
        /// </summary>
        public static Pen OutlinePen
        {
            get { return m_pen; }
            set { m_pen = value; }
        }

        /// <summary>
        /// Gets or sets the offset for the dashes that make up the 
        /// outline of the edit handle shape.
        /// </summary>
        public static float DashOffset
        {
            get { return m_dashOffset; }
            set { m_dashOffset = value; }
        }

        /// <summary>
        /// Gets or sets the size to use for the the edit
        /// handles that are drawn around an edit handle shape.
        /// </summary>
        public static SizeF EditHandleSize
        {
            get { return m_editHandleSize; }
            set { m_editHandleSize = value; }
        }

        /// <summary>
        /// Gets or sets the background color that is used to paint the edit
        /// shape when it is drawn.
        /// </summary>
        public static Color BackgroundColor
        {
            get { return m_backgroundPen.Color; }
            set { m_backgroundPen.Color = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the edit handle is currently
        /// being edited.
        /// </summary>
        public bool IsEditing
        {
            get { return m_mouseDown || m_dragStarted; }
        }

        /// <summary>
        /// Gets or sets the delegate that is run when the edit handle 
        /// shape returns back to its corresponding shapes. This delegate
        /// is usually used for committing the associate of these shapes.
        /// </summary>
        public MethodInvoker ChangeCommitter
        {
            get { return m_changeCommitter; }
            set { m_changeCommitter = value; }
        }

        /// <summary>
        /// Edit bounds grown by one grip size on each side in world units. At zoom 2 with 4x4
        /// grips, a 10x10 rect becomes 14x14. Negative widths and heights from flips are then made
        /// positive.
        /// </summary>
        private RectangleF AdjustedEditBounds
        {
            get
            {
                Single zoomScale = IsOnCanvas ? Canvas.ZoomScale : 1;
                m_adjustedEditBounds = this.EditBounds;
                m_adjustedEditBounds.Inflate(m_editHandleSize.Width / zoomScale, m_editHandleSize.Height / zoomScale);
                m_adjustedEditBounds = CyGfxMethods.MakeWidthHeightPositive(m_adjustedEditBounds);
                return m_adjustedEditBounds;
            }
        }

        private float AdjustedOffset
        {
            get
            {
                // Three when at 100%
                Single zoomScale = IsOnCanvas ? Canvas.ZoomScale : 1;
                // Example: a DashOffset of 3 at zoom 1.5 gives 2 world units, which still covers 3
                // screen pixels.
                m_adjustedOffset = DashOffset / zoomScale;
                return m_adjustedOffset;
            }
        }

        private SizeF AdjustedEditHandleSize
        {
            get
            {
                Single zoomScale = IsOnCanvas ? Canvas.ZoomScale : 1;
                return new SizeF(EditHandleSize.Width / zoomScale, EditHandleSize.Height / zoomScale);
            }
        }

        /// <summary>
        /// An empty sequence returns true, so global handles are added when no shapes are passed.
        /// </summary>
        private static bool AllCanBeGloballyEdited(IEnumerable<CyShape> shapes)
        {
            foreach (CyShape shape in shapes)
            {
                // If any of the shapes can't be edited globally, then then they 
                // all won't be edited together
                if (!shape.CanEditGlobally || !shape.Editable)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Constructs instance of a class used for the edit handle shape that 
        /// corresponds to the specified shapes.
        /// </summary>
        /// <param name="shapesThatNeedEditHandles">Specifies the shapes
        /// the edit handle shape should cover and handle operations
        /// to.</param>
        /// <param name="adjustToBeGridded">Function that takes a size 
        /// and returns the closest size that is gridded. A gridded size
        /// is one that when it is placed on a canvas, it aligns with the 
        /// gridlines.</param>
        /// <param name="adjustForGrid">Function that takes a point on the
        /// X/Y axis and returns the closest value on the numbered axes that is
        /// on its grid.</param>
        public CyEditHandleShape(
            CyShape[] shapesThatNeedEditHandles, 
            Color backgroundColor,
            SizeAdjuster adjustToBeGridded, 
            GridAdjuster adjustForGrid)
        {
            // The handles stand for the shapes they surround: a press on them is a press on a
            // selected shape, which starts the editor's move and leaves the drag to the handles.
            pvt_Selected = true;
            m_showSelectionBounds = false;
            m_gridSizeAdjuster = adjustToBeGridded;
            m_gridAdjuster = adjustForGrid;

            m_rect = CyShape.UnionEditBounds(shapesThatNeedEditHandles);

            // The background pen is static, so this changes the frame background for every edit
            // handle shape, not just this one.
            m_backgroundPen.Color = backgroundColor;
            m_shapesThatNeedEditHandles = shapesThatNeedEditHandles;
            m_editHandles = new CyDictionary<CyShape, ICyEditHandle>();
            // Tag holds the location at construction. m_rect is already set by this point, so
            // Location reads a valid value.
            Tag = Location;

            // Create the edit handles
            List<CyShape> selectedShapes = new List<CyShape>();
            List<CyShape> unselectedCanEditOnHoverShapes = new List<CyShape>();
            
            // New algorithm here - separate out the selected shapes from the shapes hovered over
            foreach(CyShape shape in shapesThatNeedEditHandles)
            {
                // Selected shapes are only counted here. Their handles come from the global and
                // single-shape steps below, not from the hover step.
                if(shape.Selected)
                    selectedShapes.Add(shape);
                else if(shape.CanEditOnHover)
                    unselectedCanEditOnHoverShapes.Add(shape);
            }
            
            // Now add edit handles for the unselected, but hovered over shapes (notably the endpoint shapes)
            foreach(CyShape unselectedCanEditOnHoverShape in unselectedCanEditOnHoverShapes)
            {
                List<ICyEditHandle> editHandleShapeCandidates = new List<ICyEditHandle>(unselectedCanEditOnHoverShape.GetEditHandles());
                foreach(ICyEditHandle editHandleShapeCandidate in editHandleShapeCandidates)
                {
                    // Each handle shape is the key used to route drag events to its handle. Adding
                    // the same handle shape twice makes the dictionary add fail.
                    m_editHandles.Add(editHandleShapeCandidate.GetHandleShape(), editHandleShapeCandidate);
                    this.Add(editHandleShapeCandidate.GetHandleShape());
                }
            }

            // Add global edit handles if it can be global edit handles
            ICyEditHandle globalEditHandles; 
            // Global grips are added only when every shape is both globally editable and editable.
            // One shape failing either check drops them for the whole group.
            if (AllCanBeGloballyEdited(shapesThatNeedEditHandles))
            {
                globalEditHandles = new CyGlobalEditHandles(shapesThatNeedEditHandles, m_gridAdjuster);
                m_editHandles.Add(globalEditHandles.GetHandleShape(), globalEditHandles);
                this.Add(globalEditHandles.GetHandleShape());
            }

            // Add custom edit-handles if there is a single selected shape
            if (selectedShapes.Count == 1 && selectedShapes[0].CanEditLocally && selectedShapes[0].Editable)
            {
                // This reads the single selected shape, wherever it sits in the input.
                foreach (ICyEditHandle editHandleShape in selectedShapes[0].GetEditHandles())
                {
                    m_editHandles.Add(editHandleShape.GetHandleShape(), editHandleShape);
                    this.Add(editHandleShape.GetHandleShape());
                }
            }

            // Runs after every child handle has been added, so the initial bounds include the
            // handles.
            pvt_SetBoundsAndRefresh();
        }

        public override void pvt_SetLayer(CyLayer layer, bool propogateToPeon)
        {
            if (Canvas != null)
            {
                // The old canvas handlers are removed before the layer changes, so moving between
                // layers never leaves two subscriptions.
                Canvas.ZoomScaleChanged -= CyEditHandleShape_ZoomScaleChanged;
                Canvas.MouseMove -= Canvas_MouseMove;
                Canvas.MouseUp -= Canvas_MouseUp;
            }

            base.pvt_SetLayer(layer, propogateToPeon);
            if (layer != null)
            {
                // Only the zoom handler is attached here. The move and up handlers are attached
                // for the length of a press in pvt_OnMouseDown.
                GetAncestralCanvas().ZoomScaleChanged += CyEditHandleShape_ZoomScaleChanged;
                pvt_SetBoundsAndRefresh();
            }
        }

        // FlipHorizontalAt(), SingleFlipHorizontalAt(), and FlipVerticalAt(), 
        // SingleFlipVerticalAt() dont' need to be implemented. Since they are 
        // run only for selection handles, which are non-recursive shapes, the 
        // overrides in the CyShape class are sufficient.
        public override void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            // These single-shape transforms assume no children. They only move m_rect before the
            // base call updates the location.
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

            // Set the location of the indicator shape and resfresh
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

        public override void pvt_SingleScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
            Debug.Assert(ShapeCount == 0);

            Matrix transformMatrix = CyShape.GetMatrixScaleAt(scaleX, scaleY, fixedPt);
            m_rect = CyGfxMethods.ApplyTransform(transformMatrix, m_rect);

            // Set the location and the size of the indicator shape and refresh
            base.pvt_SingleScaleAt(scaleX, scaleY, fixedPt);
        }

        public override bool ContainedIn(RectangleF rect)
        {
            return rect.Contains(m_rect);
        }

        public override RectangleF pvt_CalcEditBounds()
        {
            return m_rect;
        }

        public override RectangleF pvt_CalcDisplayBounds(CyStyle style)
        {
            // Takes the union with the child display bounds so grips that stick out past the frame
            // are repainted too.
            RectangleF rectExpanded = CyGfxMethods.MakeWidthHeightPositive(this.AdjustedEditBounds);
            if (ShapeCount > 0)
                rectExpanded = RectangleF.Union(rectExpanded, base.pvt_CalcDisplayBounds(style));

            // Inflate the visuals we have added
            rectExpanded.Inflate(AdjustedEditHandleSize);

            // Inflated a second time, so the margin is two grip sizes wide on each side in total.
            rectExpanded.Inflate(AdjustedEditHandleSize);

            return rectExpanded;
        }

        public override PointF Location
        {
            get
            {
                return m_rect.Location;
            }
        }

        ///<summary>
        /// Draws the shape in reference (ie, not at zerp-zero LOCATION) at LOCATION
        /// with STYLING style. Placing of the location is done by TransfromGraphics.
        ///</summary>
        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            if (Visible)
            {
                // The bounds takes on zoom effects as well as resolves negative widths and heights
                RectangleF bounds = this.AdjustedEditBounds;
                // The offset is divided by the zoom scale. A zoom scale of zero would make it
                // infinite, and the loops below would run once.
                float offset = this.AdjustedOffset;
                if (m_showSelectionBounds)
                {
                    // Drawing the rectangle
                    e.Graphics.DrawRectangle(m_backgroundPen, bounds.X, bounds.Y, bounds.Width, bounds.Height);

                    // Imitating the dashes
                    for (float i = bounds.X; i < bounds.Right; i += offset * 2)
                    {
                        float offsetX = i + offset;
                        e.Graphics.DrawLine(m_pen, i, bounds.Y, ((offsetX > bounds.Right) ? bounds.Right : offsetX), bounds.Y);
                        e.Graphics.DrawLine(m_pen, i, bounds.Bottom, ((offsetX > bounds.Right) ? bounds.Right : offsetX), bounds.Bottom);
                    }
                    for (float i = bounds.Y; i < bounds.Bottom; i += offset * 2)
                    {
                        float offsetY = i + offset;
                        e.Graphics.DrawLine(m_pen, bounds.X, i, bounds.X, ((offsetY > bounds.Bottom) ? bounds.Bottom : offsetY));
                        e.Graphics.DrawLine(m_pen, bounds.Right, i, bounds.Right, ((offsetY > bounds.Bottom) ? bounds.Bottom : offsetY));
                    }
                }

                // Include all the shape behaviours - drawing and hit
                base.pvt_Draw(e, style);
            }
        }

        // Methods to propogate mouse over and out events between shapes

        public override void pvt_OnMouseEnter(EventArgs e)
        {
            base.pvt_OnMouseEnter(e);
            // Passes enter and leave on to the child grip last hit, so the grip under the cursor
            // can change its highlight.
            if (LastShapeHit != null)
                LastShapeHit.pvt_OnMouseEnter(e);
        }

        public override void pvt_OnMouseLeave(EventArgs e)
        {
            base.pvt_OnMouseLeave(e);
            if (LastShapeHit != null)
                LastShapeHit.pvt_OnMouseLeave(e);
        }

        public override void pvt_OnMouseDown(MouseEventArgs e)
        {
            base.pvt_OnMouseDown(e);
            // Only the left button starts an edit. The canvas-wide move and up handlers track the
            // drag even after the cursor leaves this shape.
            if (e.Button == MouseButtons.Left)
            {
                // Check if we have picked a shape
                m_lastShapeClicked = GetSubShapeAtClientPt(e.Location);
                m_mouseDown = true;

                if (m_lastShapeClicked != null)
                {
                    m_lastShapeClicked.pvt_OnMouseDown(e);
                }

                // The rect starts at the press point with the system drag size. A drag begins only
                // once the mouse leaves it, so small jitters stay clicks.
                m_dragRect = new CyRectangleF(e.Location, SystemInformation.DragSize.Width, SystemInformation.DragSize.Height);
                Canvas.MouseMove += Canvas_MouseMove;
                Canvas.MouseUp += Canvas_MouseUp;
            }
        }

        private void CyEditHandleShape_ZoomScaleChanged(object sender, EventArgs e)
        {
            // Update the edit handles
            foreach (CyShape shape in m_shapes)
            {
                // Every child must be a key in m_editHandles. A child added without an entry makes
                // this lookup throw.
                m_editHandles[shape].ZoomScaleChanged(e);
            }

            // The frame is rebuilt from the target shapes because the grip margin depends on the
            // zoom.
            m_rect = CyShape.UnionEditBounds(m_shapesThatNeedEditHandles);

            // Move the handles and the edit-handle shape
            pvt_SetBoundsAndRefresh();
        }

        /// <summary>
        /// Takes the bounds from the children. Handles are told to reposition only when the rect
        /// actually changed, which avoids repeated layout on every mouse move.
        /// </summary>
        private void RecalcBounds()
        {
            RectangleF originalBounds = m_rect;
            m_rect = base.pvt_CalcEditBounds();
            if (m_rect != originalBounds)
            {
                foreach (CyShape shape in m_shapes)
                {
                    m_editHandles[shape].HandleBoundsChanged();
                }
            }
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Checks if drag has been started
            if (m_dragStarted)
            {
                // m_lastShapeClicked must be a handle shape here, so the lookup needs a press that
                // landed on a grip.
                m_editHandles[m_lastShapeClicked].Dragging(e);
                
                RecalcBounds();
                pvt_SetBoundsAndRefresh();
                pvt_OnShapeChanged();
            }
            else
            {
                // Happens if we have passed the threshold where dragging is to be accepted 
                if (m_lastShapeClicked != null && !m_dragRect.RectangleF.Contains(e.Location))
                {
                    m_dragStarted = true;
                    m_editHandles[m_lastShapeClicked].DragStarted(e);
                }
            }
        }

        /// <summary>
        /// Cancels an active drag so the shapes return to their pre-edit state, then detaches the
        /// handlers as if the mouse had been released.
        /// </summary>
        public void EndEdit()
        {
            if (m_dragStarted)
                m_editHandles[m_lastShapeClicked].DragCancel();
            Canvas.MouseMove -= Canvas_MouseMove;
            Canvas.MouseUp -= Canvas_MouseUp;

            m_mouseDown = false;
            m_dragStarted = false;

            RecalcBounds();
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        private void Canvas_MouseUp(object sender, MouseEventArgs e)
        {
            CyCanvas canvas = Canvas;
            // We may not get a call to OnMouseLeave if the user mouses 
            // up over a shape that doesn't belong to the edit handle shape and 
            // if the edit handle shape is hovered over
            if (canvas.GetItemAt(e.Location) != this || LastShapeHit != m_lastShapeClicked)
            {
                if (m_lastShapeClicked != null)
                {
                    m_lastShapeClicked.pvt_OnMouseLeave(e);
                }
            }
            // Both handlers are detached before committing, so a committer that repaints or
            // changes selection gets no more drag events.
            canvas.MouseMove -= Canvas_MouseMove;
            canvas.MouseUp -= Canvas_MouseUp;

            if (m_dragStarted)
            {
                // Forced change committer happens for vector shapes
                if (m_changeCommitter != null && m_lastShapeClicked is CyGlobalEditHandles)
                    m_changeCommitter();

                m_editHandles[m_lastShapeClicked].DragCompleted(e);
            }

            // No drag was started
            m_mouseDown = false;
            m_dragStarted = false;

            // Set the new location of the indicator shape
            RecalcBounds();
            pvt_SetBoundsAndRefresh();
        }
    }
}
