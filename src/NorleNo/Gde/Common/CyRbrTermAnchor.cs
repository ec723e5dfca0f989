/*
 * Tracks where a term shape sits while its parent shape is being edited, for the movable-anchor
 * interface. The constructor records the shape's location as the fixed start point and keeps the
 * connectable signal name. CurrentLocation then recomputes the position on each read: it measures
 * the parent's pending preview offset, adds it to the shape's location and snaps the result to the
 * grid. Clear-direction flags set by callers are copied onto each returned vertex.
 */
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// This class represents the anchor for a term shape (or one of its derived types)
    /// </summary>
    public class CyRbrTermAnchor : ICyRbrMovableAnchor
    {
        private const float GRID_SIZE = 6f;

        /// <summary>
        /// Read once in the constructor and stays null when the shape is not ICyConnectable.
        /// </summary>
        private readonly string m_signalName;

        #region Construction

        public CyRbrTermAnchor(CyShape shape, CyShape parent)
        {
            StartingLocation = new CyVertex(shape.Location);
            Shape = shape;
            Visited = false;
            Parent = parent;
            // All four flags start null, so vertices carry null until a caller sets them.
            ClearLeft = ClearRight = ClearUp = ClearDown = null;

            // Keep the signal name in here in case it gets deleted later 
            // because we may need it later on to address the counterpart shape.
            var connectable = Shape as ICyConnectable;
            if (connectable != null)
            {
                m_signalName = connectable.EffectiveName;
            }
        }

        #endregion

        #region ICyRbrMovableAnchor Members

        public bool? ClearLeft { get; set; }
        public bool? ClearRight { get; set; }
        public bool? ClearUp { get; set; }
        public bool? ClearDown { get; set; }

        public CyShape Parent { get; private set; }

        public CyShape Shape { get; private set; }

        public bool Visited { get; set; }

        public bool Selected
        {
            get { return Shape.Selected; }
        }
        public bool NeedsSelection
        {
            get { return false; }
        }

        public CyVertex CurrentLocation
        {
            get
            {
                SizeF size = new SizeF(1f, 1f); //just a 1x1 rectangle

                PointF parentLocation = Parent.Location;

                // A 1x1 rectangle at the parent's location is passed through PreviewEditRectangle,
                // and the shift of its top-left is the parent's preview offset. For example,
                // parent (10,20) previewed to (16,20) gives delta (6,0).
                RectangleF origRect = new RectangleF(parentLocation, size);
                RectangleF translatedRect = Parent.PreviewEditRectangle(origRect);
                PointF topLeft = new PointF(translatedRect.X, translatedRect.Y);
                SizeF delta = new SizeF(topLeft.X - parentLocation.X, topLeft.Y - parentLocation.Y);

                PointF offset = Shape.Location;

                // Adding that delta moves the anchor with the parent's pending edit.
                offset += delta;

                // Snapped with GRID_SIZE, so the result lands on the 6-unit grid.
                var vertex = new CyVertex(CyGfxMethods.GetNearestGridPoint(GRID_SIZE, offset))
                             {
                                    ClearLeft = ClearLeft,
                                    ClearRight = ClearRight,
                                    ClearUp = ClearUp,
                                    ClearDown = ClearDown,
                                    SignalName = m_signalName,
                             };
                return vertex;
            }
        }

        /// <summary>
        /// Assigned only in the constructor, so it keeps the shape location from creation time.
        /// </summary>
        public CyVertex StartingLocation { get; private set; }
        public uint ObstacleId { get; set; }
        #endregion
    }
}
