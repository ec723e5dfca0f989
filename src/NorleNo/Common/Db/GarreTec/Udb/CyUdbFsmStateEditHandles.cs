/*
 * Shows four small handles at the side midpoints of a state machine state and lets the user drag
 * from one of them to draw a new transition to another state. The constructor builds the handles,
 * scales them for the current zoom and places them. A mouse down records which handle the drag
 * starts from. DragStarted puts a temporary transition shape on the canvas, Dragging snaps its end
 * to the side of any state under the cursor and bends its midpoint, and DragCompleted either turns
 * it into a model transition or drops it. These calls share m_lastShapeClicked and m_transShape,
 * so a mouse down must precede DragStarted, which must precede Dragging, DragCompleted or
 * DragCancel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// Grouped shape that acts as the edit handle of one state and owns that state's four direction
    /// handles.
    /// </summary>
    public sealed class CyUdbFsmStateEditHandles : CyGroupedShape, ICyEditHandle
    {
        /// <summary>
        /// m_model gets editor.Model only when it is a CyUdbModel and is null otherwise.
        /// UpdateSizes runs before Add, so the handles are already sized and placed when they join
        /// the group.
        /// </summary>
        public CyUdbFsmStateEditHandles(CyUdbFsmStateShape state, IDrateZaupporter editor)
        {
            m_state = state;
            m_model = editor.Model as CyUdbModel;
            m_editor = editor;

            m_north = new CyUdbStartTransEditHandleShape(CyUdbStartTransDirection.North);
            m_east = new CyUdbStartTransEditHandleShape(CyUdbStartTransDirection.East);
            m_south = new CyUdbStartTransEditHandleShape(CyUdbStartTransDirection.South);
            m_west = new CyUdbStartTransEditHandleShape(CyUdbStartTransDirection.West);
            UpdateSizes();

            Add(new CyShape[] { m_north, m_east, m_south, m_west});
        }

        public CyUdbFsmStateShape StateShape { get { return m_state; } }

        /// <summary>
        /// Divides the fixed 12x12 handle size by the canvas zoom so the handles keep the same
        /// on-screen size, e.g. zoom 2 gives 6x6 world units. When the state has no canvas, the
        /// scale falls back to 1.
        /// </summary>
        SizeF GetAdjustedEditHandleSize()
        {
            CyCanvas canvas = m_state.GetAncestralCanvas();

            float zoomScale = canvas != null ? canvas.ZoomScale : 1.0f;

            return new SizeF(m_localEditHandleSize.Width / zoomScale,
                             m_localEditHandleSize.Height / zoomScale);
        }

        /// <summary>
        /// Handle Location is the center of its bounds, so each handle is centered on a side
        /// midpoint, e.g. bounds left 10, top 20, width 40, height 30 put north at (30,20), east at
        /// (50,35), south at (30,50) and west at (10,35).
        /// </summary>
        void MoveEditHandles()
        {
            RectangleF editBounds = m_state.EditBounds;

            float cx = editBounds.Left + editBounds.Width / 2;
            float cy = editBounds.Top + editBounds.Height / 2;

            m_north.MoveTo(new PointF(cx, editBounds.Top));
            m_east.MoveTo(new PointF(editBounds.Right, cy));
            m_south.MoveTo(new PointF(cx, editBounds.Bottom));
            m_west.MoveTo(new PointF(editBounds.Left, cy));
        }

        /// <summary>
        /// The status bar message is released only on the explicit dispose path, then the base
        /// class disposes the rest.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                if (m_statusBarMsg != null)
                {
                    m_statusBarMsg.Dispose();
                    m_statusBarMsg = null;
                }
            }

            base.Dispose(wasUser);
        }

        public override void pvt_OnMouseEnter(EventArgs e)
        {
            // Create status bar message when mouse is over the edit handles (a.k.a. when the edit handles can be shown).
            if (m_statusBarMsg == null)
                m_statusBarMsg = new CyStatusBarMessageSection(WellaTo.MainFramework, 
                    "Click and drag to create a new transition to another state machine state.");

            base.pvt_OnMouseEnter(e);
        }

        public override void pvt_OnMouseLeave(EventArgs e)
        {
            // Remove status bar message
            if (m_statusBarMsg != null)
            {
                m_statusBarMsg.Dispose();
                m_statusBarMsg = null;
            }

            base.pvt_OnMouseLeave(e);
        }

        /// <summary>
        /// After base handling, the handle under the cursor becomes the drag source. If no handle
        /// was hit, the handle whose center is nearest the click in world coordinates is chosen.
        /// Only a strictly smaller distance replaces the current pick, so ties go to the earlier
        /// handle in the order north, east, south, west.
        /// </summary>
        public override void pvt_OnMouseDown(MouseEventArgs e)
        {
            base.pvt_OnMouseDown(e);

            m_lastShapeClicked = (CyUdbStartTransEditHandleShape)LastShapeHit;

            if (m_lastShapeClicked == null)
            {
                CyCanvas canvas = GetAncestralCanvas();

                PointF worldPos = canvas.ClientToWorld(e.Location);

                double closest = CyMath.Distance(worldPos, m_north.Location);
                m_lastShapeClicked = m_north;

                double temp = CyMath.Distance(worldPos, m_east.Location);

                if (temp < closest)
                {
                    closest = temp;
                    m_lastShapeClicked = m_east;
                }

                temp = CyMath.Distance(worldPos, m_south.Location);

                if (temp < closest)
                {
                    closest = temp;
                    m_lastShapeClicked = m_south;
                }

                temp = CyMath.Distance(worldPos, m_west.Location);

                if (temp < closest)
                {
                    m_lastShapeClicked = m_west;
                }
            }
        }

        /// <summary>
        /// All three points of the temporary transition start at the source handle's center, so the
        /// shape stays degenerate until the first Dragging call. It goes on the foreground layer,
        /// and setting BeingDragged keeps the handle from resetting the cursor while the drag
        /// lasts.
        /// </summary>
        public void DragStarted(MouseEventArgs e)
        {
            m_lastShapeClicked.BeingDragged = true;

            m_transShape = new CyUdbFsmTransitionShape(m_lastShapeClicked.Location,
                                                   m_lastShapeClicked.Location,
                                                   m_lastShapeClicked.Location);

            CyCanvas canvas = m_state.GetAncestralCanvas();
            canvas.Add(canvas.ForegroundLayer, m_transShape);
        }

        /// <summary>
        /// The end point is the mouse position in world coordinates, snapped to a state side. The
        /// midpoint starts halfway between start and end, e.g. start (30,20) and end (30,80) give
        /// (30,50), and AdjustMid then bends it according to the source handle.
        /// </summary>
        public void Dragging(MouseEventArgs e)
        {
            CyCanvas canvas = m_state.GetAncestralCanvas();

            PointF endPt = canvas.ClientToWorld(e.Location);
            
            endPt = AdjustWorldPt(canvas, endPt);

            m_transShape.EndPoint = endPt;
            
            float midPtX = m_transShape.StartPoint.X + (endPt.X - m_transShape.StartPoint.X) / 2;
            float midPtY = m_transShape.StartPoint.Y + (endPt.Y - m_transShape.StartPoint.Y) / 2;

            AdjustMid(ref midPtY, ref midPtX);

            PointF mid = new PointF(midPtX, midPtY);

            m_transShape.UpdateExprLocation(mid);
            m_transShape.MiddlePoint = mid;
            m_transShape.ReleaseExprDelta();
        }

        /// <summary>
        /// Takes the first state the canvas reports at the point and moves the point onto the
        /// nearest side of that state's edit bounds, keeping the coordinate along that side. A
        /// point over no state comes back unchanged. Ties go to the lower index: top, bottom, left,
        /// right. For bounds (0,0)-(100,50) and point (90,10), top and right are both 10 away, so
        /// top wins and the result is (90,0).
        /// </summary>
        public static PointF AdjustWorldPt(CyCanvas canvas, PointF worldPt)
        {
            CyUdbFsmStateShape state = null;
            foreach (CyShape obj in canvas.GetItemsAtWorld(worldPt))
            {
                state = obj as CyUdbFsmStateShape;
                if (state != null)
                    break;
            }

            if (state != null)
            {
                float[] distToSide = new float[4];

                distToSide[0] = DistanceFromLineToPoint(state.EditBounds.Left, state.EditBounds.Top,
                    state.EditBounds.Right, state.EditBounds.Top, worldPt);

                distToSide[1] = DistanceFromLineToPoint(state.EditBounds.Left, state.EditBounds.Bottom,
                    state.EditBounds.Right, state.EditBounds.Bottom, worldPt);

                distToSide[2] = DistanceFromLineToPoint(state.EditBounds.Left, state.EditBounds.Top,
                    state.EditBounds.Left, state.EditBounds.Bottom, worldPt);

                distToSide[3] = DistanceFromLineToPoint(state.EditBounds.Right, state.EditBounds.Top,
                    state.EditBounds.Right, state.EditBounds.Bottom, worldPt);

                int closestIndex = 0;
                for (int i = 1; i < distToSide.Length; i++)
                {
                    if (distToSide[i] < distToSide[closestIndex])
                        closestIndex = i;
                }

                switch (closestIndex)
                {
                    case 0: // top
                        worldPt = new PointF(worldPt.X, state.EditBounds.Top);
                        break;
                    case 1: // bottom
                        worldPt = new PointF(worldPt.X, state.EditBounds.Bottom);
                        break;
                    case 2: // left
                        worldPt = new PointF(state.EditBounds.Left, worldPt.Y);
                        break;
                    case 3: // right
                        worldPt = new PointF(state.EditBounds.Right, worldPt.Y);
                        break;
                }
            }

            return worldPt;
        }

        //------------------------
        // For DistanceFromLineToPoint
        //------------------------
        static float DistanceToSquared(PointF self, PointF p)
        {
            float dX = p.X - self.X;
            float dY = p.Y - self.Y;

            return dX * dX + dY * dY;
        }

        static float DistanceTo(PointF self, PointF p)
        {
            return (float)System.Math.Sqrt(DistanceToSquared(self, p));
        }

        static float DotProduct(PointF self, PointF p)
        {
            return self.X * p.X + self.Y * p.Y;
        }

        static PointF Sub(PointF self, PointF v)
        {
            return new PointF(self.X - v.X, self.Y - v.Y);
        }

        static PointF Add(PointF self, PointF v)
        {
            return new PointF(self.X + v.X, self.Y + v.Y);
        }

        static PointF Mul(PointF self, float f)
        {
            return new PointF(self.X * f, self.Y * f);
        }

        /// <summary>
        /// Projects p onto the line through v and w, then clamps to the segment ends. For the
        /// segment (0,0)-(100,0) and p at (150,10), t is 1.5, so the result is the distance to w,
        /// about 51. For p at (40,10), t is 0.4, the projection is (40,0) and the distance is 10.
        /// </summary>
        static float DistanceFromLineToPoint(float vX, float vY, float wX, float wY, PointF p)
        {
            PointF v = new PointF(vX, vY);
            PointF w = new PointF(wX, wY);

            // Return minimum distance between line segment vw and point p
            float l2 = DistanceToSquared(v, w);  // i.e. |w-v|^2 -  avoid a sqrt
            // A zero-length segment would divide by zero when t is computed, so it falls back to
            // plain point distance.
            if (l2.FloatEquals(0))
                return DistanceTo(v, p);   // v == w case
            // Consider the line extending the segment, parameterized as v + t (w - v).
            // We find projection of point p onto the line. 
            // It falls where t = [(p-v) . (w-v)] / |w-v|^2
            float t = DotProduct(Sub(p, v), Sub(w, v)) / l2;
            if (t < 0)
                return DistanceTo(v, p); // Beyond the 'v' end of the segment
            else if (t > 1)
                return DistanceTo(w, p); // Beyond the 'w' end of the segment
            PointF projection = Add(v, Mul(Sub(w, v), t));  // Projection falls on the segment
            return DistanceTo(p, projection);
        }
        //-------------------

        void AdjustMid(ref float y, ref float x)
        {
            // The source handle is found by testing which handle's bounds contain the transition's
            // start point. If the end lies outward from that handle's side, the midpoint moves a
            // further quarter of the offset along that axis. Otherwise it jumps to a corner 6
            // units outside the handle positions so the curve bends away from the state. For
            // example, a north start at (30,20) with end (30,0) gives mid y 10, then 10 + (-20)/4
            // = 5.
            RectangleF northBounds = m_north.EditBounds;

            if (northBounds.Contains(m_transShape.StartPoint))
            {
                if (m_transShape.EndPoint.Y < m_transShape.StartPoint.Y)
                {
                    y += (m_transShape.EndPoint.Y - m_transShape.StartPoint.Y) / 4;
                }
                else
                {
                    if (m_transShape.EndPoint.X < m_transShape.StartPoint.X)
                    {
                        y = m_north.Location.Y - 6;
                        x = m_west.Location.X - 6;
                    }
                    else
                    {
                        y = m_north.Location.Y - 6;
                        x = m_east.Location.X + 6;
                    }
                }
                return;
            }

            RectangleF eastBounds = m_east.EditBounds;

            if (eastBounds.Contains(m_transShape.StartPoint))
            {
                if (m_transShape.EndPoint.X > m_transShape.StartPoint.X)
                {
                    x += (m_transShape.EndPoint.X - m_transShape.StartPoint.X) / 4;
                }
                else
                {
                    if (m_transShape.EndPoint.Y < m_transShape.StartPoint.Y)
                    {
                        y = m_north.Location.Y - 6;
                        x = m_east.Location.X + 6;
                    }
                    else
                    {
                        y = m_south.Location.Y + 6;
                        x = m_east.Location.X + 6;
                    }
                }
                return;
            }

            RectangleF southBounds = m_south.EditBounds;

            if (southBounds.Contains(m_transShape.StartPoint))
            {
                if (m_transShape.EndPoint.Y > m_transShape.StartPoint.Y)
                {
                    y += (m_transShape.EndPoint.Y - m_transShape.StartPoint.Y) / 4;
                }
                else
                {
                    if (m_transShape.EndPoint.X < m_transShape.StartPoint.X)
                    {
                        y = m_south.Location.Y + 6;
                        x = m_west.Location.X - 6;
                    }
                    else
                    {
                        y = m_south.Location.Y + 6;
                        x = m_east.Location.X + 6;
                    }
                }

                return;
            }

            // A start point in none of the north, east or south bounds is treated as the west
            // handle.
            if (m_transShape.EndPoint.X < m_transShape.StartPoint.X)
            {
                x += (m_transShape.EndPoint.X - m_transShape.StartPoint.X) / 4;
            }
            else
            {
                if (m_transShape.EndPoint.Y < m_transShape.StartPoint.Y)
                {
                    y = m_north.Location.Y - 6;
                    x = m_west.Location.X - 6;
                }
                else
                {
                    y = m_south.Location.Y + 6;
                    x = m_west.Location.X - 6;
                }
            }
        }

        /// <summary>
        /// Clearing BeingDragged lets the handle restore the cursor if the mouse has already left
        /// it. The temporary shape is removed only if one was created.
        /// </summary>
        public void DragCancel()
        {
            m_lastShapeClicked.BeingDragged = false;

            if (m_transShape != null)
            {
                CyCanvas canvas = m_state.GetAncestralCanvas();

                canvas.Remove(m_transShape);
                m_transShape = null;
            }
        }

        /// <summary>
        /// The temporary shape always leaves the canvas. It becomes a real transition only when the
        /// raw release point, not the snapped one, lies over a state, and only the first such state
        /// is used. A release anywhere else discards the drawn transition.
        /// </summary>
        public void DragCompleted(MouseEventArgs e)
        {
            m_lastShapeClicked.BeingDragged = false;

            CyCanvas canvas = m_state.GetAncestralCanvas();

            PointF worldPos = canvas.ClientToWorld(e.Location);

            canvas.Remove(m_transShape);

            foreach (CyShape obj in canvas.GetItemsAtWorld(worldPos))
            {
                CyUdbFsmStateShape state = obj as CyUdbFsmStateShape;

                if (state != null)
                {
                    // clear zorder so the debugger species color will show properly
                    m_transShape.ClearZorder();

                    // The drawn shape is reused as the new transition's shape, with the initial
                    // expression string "1'b1", and the field is cleared so later calls do not
                    // touch it.
                    CyUdbFsmTransition trans = new CyUdbFsmTransition("1'b1", m_transShape, m_model);
                    m_transShape = null;

                    // The insert push, the model addition and the opening of the transition editor
                    // share one undo session scope. PushConfig runs after that scope closes.
                    using (m_editor.CreateUndoSessionScope())
                    {
                        m_editor.PushInsert(trans);

                        // now add the transition to the model
                        m_model.AddFsmTransition(trans);
                        ((ICyUdbShapeEditor)m_editor).EditFsmTransition(trans);
                    }

                    trans.PushConfig(trans.Shape);
                    break;
                }
            }

            m_transShape = null;
        }

        /// <summary>
        /// A zoom change resizes the handles so their on-screen size stays fixed.
        /// </summary>
        public void ZoomScaleChanged(EventArgs e)
        {
            UpdateSizes();
        }

        /// <summary>
        /// The scale factor is the target size divided by the north handle's current bounds, and
        /// the same factors are applied to all four handles around their own centers. For example,
        /// a 6-wide handle at zoom 1 gets sx 2, which brings it to 12. A zero width or height sets
        /// that factor to 1 so a division by zero is not applied. The handles are then re-centered
        /// on the sides.
        /// </summary>
        void UpdateSizes()
        {
            SizeF size = GetAdjustedEditHandleSize();

            float sx = size.Width / m_north.EditBounds.Width;
            float sy = size.Height / m_north.EditBounds.Height;

            RectangleF northBounds = m_north.EditBounds;

            if (northBounds.Width.FloatEquals(0))
                sx = 1;
            if (m_north.EditBounds.Height.FloatEquals(0))
                sy = 1;

            m_north.pvt_SingleScaleAt(sx, sy, m_north.Location);
            m_east.pvt_SingleScaleAt(sx, sy, m_east.Location);
            m_south.pvt_SingleScaleAt(sx, sy, m_south.Location);
            m_west.pvt_SingleScaleAt(sx, sy, m_west.Location);

            MoveEditHandles();
        }

        /// <summary>
        /// The group itself serves as the handle shape.
        /// </summary>
        public CyShape GetHandleShape()
        {
            return this;
        }

        /// <summary>
        /// A change in the state's bounds only repositions the handles; their size depends on zoom
        /// alone.
        /// </summary>
        public void HandleBoundsChanged()
        {
            MoveEditHandles();
        }

        //------------
        // Members
        //------------
        private CyUdbStartTransEditHandleShape m_lastShapeClicked;

        private readonly CyUdbFsmStateShape m_state; //the state that we're editing
        /// <summary>
        /// Fixed handle shapes, one per side, created once in the constructor and used for the
        /// whole life of this object.
        /// </summary>
        private readonly CyUdbStartTransEditHandleShape m_north;
        private readonly CyUdbStartTransEditHandleShape m_east;
        private readonly CyUdbStartTransEditHandleShape m_south;
        private readonly CyUdbStartTransEditHandleShape m_west;
        private CyUdbFsmTransitionShape m_transShape;   // temporary shape for showing a transition being made by the edit handles.

        /// <summary>
        /// Null when the editor's model is not a CyUdbModel.
        /// </summary>
        private readonly CyUdbModel m_model;
        private readonly IDrateZaupporter m_editor;

        /// <summary>
        /// Exists only while the mouse is over the group, and is created on enter and disposed on
        /// leave or dispose.
        /// </summary>
        private NorleNo.Framework.CyStatusBarMessageSection m_statusBarMsg;
        /// <summary>
        /// Handle size in screen units, shared by every instance and divided by the zoom scale to
        /// get world units.
        /// </summary>
        static SizeF m_localEditHandleSize = new SizeF(12f, 12f);
        //-------------
    }
}
