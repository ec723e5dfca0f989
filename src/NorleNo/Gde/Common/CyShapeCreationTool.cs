using System;
using System.Drawing;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Draws a shape while the user drags it out on the canvas (rectangle, ellipse, line, arc).
    /// The shape sits on the canvas foreground layer until the drag ends or is cancelled; one
    /// corner stays at the start point and the opposite corner follows the drag.
    /// </summary>
    public class CyShapeCreationTool
    {
        /// <summary>Smallest extent, in world units, a shape being drawn may have on either axis.</summary>
        protected const float MinExtent = 0.01f;

        static readonly CyShapeCreationTool s_instance = new CyShapeCreationTool();

        /// <summary>Gets the one tool that all editors share.</summary>
        public static CyShapeCreationTool Instance { get { return s_instance; } }

        CyShape m_shape;
        PointF m_start;
        // Signed extent the shape has now, measured from the start point.
        float m_extentX;
        float m_extentY;
        PointF m_overallScale;

        protected CyShapeCreationTool()
        {
        }

        /// <summary>Gets the shape being drawn, or null when no drawing is under way.</summary>
        public CyShape Shape { get { return m_shape; } }

        /// <summary>Gets whether a shape is being drawn.</summary>
        public bool IsCreating { get { return m_shape != null; } }

        /// <summary>Gets the point where the drawing started, in world coordinates.</summary>
        public PointF StartLocation { get { return m_start; } }

        /// <summary>
        /// Gets the total distance dragged so far, before grid adjustment. Editors add the next
        /// move to it and give the sum back through <see cref="Update"/>.
        /// </summary>
        public PointF OverallScale { get { return m_overallScale; } }

        /// <summary>
        /// Starts drawing <paramref name="shape"/> from <paramref name="start"/>: the shape is
        /// moved there and shown on the foreground layer of <paramref name="canvas"/>.
        /// </summary>
        public virtual void StartCreation(CyCanvas canvas, PointF start, CyShape shape)
        {
            if (canvas == null) throw new ArgumentNullException("canvas");
            if (shape == null) throw new ArgumentNullException("shape");
            if (m_shape != null) CancelCreation(canvas);

            m_shape = shape;
            m_start = start;
            m_overallScale = PointF.Empty;

            RectangleF bounds = shape.EditBounds;
            shape.MoveTo(start.X + (shape.Location.X - bounds.X), start.Y + (shape.Location.Y - bounds.Y));
            m_extentX = Math.Max(bounds.Width, MinExtent);
            m_extentY = Math.Max(bounds.Height, MinExtent);

            canvas.Add(canvas.ForegroundLayer, shape);
            canvas.Invalidate();
        }

        /// <summary>
        /// Updates the drawing after a drag. <paramref name="totalScale"/> is the whole distance
        /// dragged (kept as <see cref="OverallScale"/>); <paramref name="adjustedScale"/> is that
        /// distance snapped to the grid, and the far corner of the shape is put at
        /// start + <paramref name="adjustedScale"/>.
        /// </summary>
        public virtual void Update(PointF totalScale, PointF adjustedScale)
        {
            m_overallScale = totalScale;
            ResizeTo(adjustedScale.X, adjustedScale.Y);
        }

        /// <summary>
        /// Puts the far corner of the shape at <paramref name="worldLocation"/>, used when the
        /// view scrolls under a still mouse.
        /// </summary>
        public virtual void UpdateLocation(PointF worldLocation)
        {
            m_overallScale = new PointF(worldLocation.X - m_start.X, worldLocation.Y - m_start.Y);
            ResizeTo(m_overallScale.X, m_overallScale.Y);
        }

        /// <summary>
        /// Ends the drawing: the shape is taken off the foreground layer and handed back, for the
        /// editor to add it to the sheet. Returns null when no drawing was under way.
        /// </summary>
        public virtual IValleRixShape EndCreation(CyCanvas canvas)
        {
            CyShape shape = TakeShape(canvas);
            return shape as IValleRixShape;
        }

        /// <summary>Ends the drawing and throws the shape away.</summary>
        public virtual void CancelCreation(CyCanvas canvas)
        {
            CyShape shape = TakeShape(canvas);
            IDisposable disposable = shape;
            if (disposable != null) disposable.Dispose();
        }

        /// <summary>Takes the shape off the canvas and clears the tool.</summary>
        protected CyShape TakeShape(CyCanvas canvas)
        {
            CyShape shape = m_shape;
            m_shape = null;
            m_overallScale = PointF.Empty;
            if (shape != null && canvas != null)
            {
                canvas.Remove(shape);
                canvas.Invalidate();
            }
            return shape;
        }

        /// <summary>Gets the extent the shape has now, signed, from the start point.</summary>
        protected SizeF Extent { get { return new SizeF(m_extentX, m_extentY); } }

        void ResizeTo(float dx, float dy)
        {
            if (m_shape == null) return;
            // An extent of zero cannot be scaled back from, so it is kept at a small size with the
            // sign of the drag.
            if (Math.Abs(dx) < MinExtent) dx = (dx < 0) ? -MinExtent : MinExtent;
            if (Math.Abs(dy) < MinExtent) dy = (dy < 0) ? -MinExtent : MinExtent;
            if (dx == m_extentX && dy == m_extentY) return;

            m_shape.ScaleAt(dx / m_extentX, dy / m_extentY, m_start);
            m_extentX = dx;
            m_extentY = dy;
        }
    }

    /// <summary>
    /// Draws the box of a new annotation. A drag gives a box-based text with the dragged bounds;
    /// a click (no real drag) gives point-based text at the start point.
    /// </summary>
    public class CyAnnotationTool : CyShapeCreationTool
    {
        /// <summary>A drag shorter than this, in world units on both axes, counts as a click.</summary>
        const float ClickExtent = 2f;

        static readonly CyAnnotationTool s_instance = new CyAnnotationTool();

        /// <summary>Gets the one tool that all editors share.</summary>
        public static new CyAnnotationTool Instance { get { return s_instance; } }

        protected CyAnnotationTool()
        {
        }

        /// <summary>
        /// Ends the drawing. The rubber-band shape is thrown away and the annotation is made by
        /// <paramref name="createBoxText"/> (dragged bounds) or <paramref name="createPointText"/>
        /// (start point). Returns null when no drawing was under way.
        /// </summary>
        public IValleRixShape EndCreation(
            Func<CyInteractionMode, RectangleF, IValleRixShape> createBoxText,
            Func<CyInteractionMode, PointF, IValleRixShape> createPointText,
            CyCanvas canvas)
        {
            if (!IsCreating) return null;
            PointF start = StartLocation;
            SizeF extent = Extent;
            CancelCreation(canvas);

            if (Math.Abs(extent.Width) < ClickExtent && Math.Abs(extent.Height) < ClickExtent)
            {
                return createPointText(CyInteractionMode.CreatingAnnotation, start);
            }
            RectangleF bounds = RectangleF.FromLTRB(
                Math.Min(start.X, start.X + extent.Width), Math.Min(start.Y, start.Y + extent.Height),
                Math.Max(start.X, start.X + extent.Width), Math.Max(start.Y, start.Y + extent.Height));
            return createBoxText(CyInteractionMode.CreatingAnnotation, bounds);
        }
    }
}
