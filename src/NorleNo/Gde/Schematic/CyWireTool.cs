using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Gde.Common;
using NorleNo.Gde.Common.Properties;
using NorleNo.Framework;
using NorleNo.Gde.SchMacros;

namespace NorleNo.Gde.Schematic
{
    /// <summary>
    /// Drives the wire-drawing state machine: Initial -&gt; Started on the first click, Started
    /// -&gt; Completed when the wire ends on a connectable or by double click, and Forced -&gt;
    /// Completed for a default wire placed by AddDefaultWire.
    /// </summary>
    public class CyWireTool
    {
        /// <summary>
        /// Offset in world units for the hidden second point that keeps a one-point polyline from
        /// having zero size; ProcessWireEnd rounds bounds, so a wire spanning only this offset is
        /// treated as a single point.
        /// </summary>
        private const float m_defaultCreationSize = 0.01f;

        // The editor on which this tool works
        private CyCanvas m_canvas;
        private CySchematic m_model;
        private CyUndoStack<ValleRixUndoHelper> m_undoStack;
        private ValleRixUndoHelper m_undoHelper;
        private ICyWireRouter m_wireRouter;

        // Tool state
        private CyWireToolState m_state;

        // Wire being created
        private ValleRixWirePreviewShape m_previewShape;
        /// <summary>
        /// Only set in the Forced state; CommitForcedShape sets it back to null after it has been
        /// put into the model.
        /// </summary>
        private CyWireShape m_forcedShape;

        // Source and Destination objects
        private ICyUndoObj m_source;
        private ICyUndoObj m_destination;

        private Cursor m_overCursor;

        /// <summary>
        /// Callers check this to know when the tool has finished and can be replaced.
        /// </summary>
        public bool WireDrawingCompleted { get { return (m_state == CyWireToolState.Completed); } }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="model"></param>
        /// <param name="undoStack"></param>
        /// <param name="undoHelper"></param>
        public CyWireTool(CyCanvas canvas, CySchematic model, Cursor overCursor, CyUndoStack<ValleRixUndoHelper> undoStack, ValleRixUndoHelper undoHelper, ICyWireRouter wireRouter)
        {
            m_state = CyWireToolState.Initial;

            m_canvas = canvas;
            m_canvas.Cursor = Cursors.Cross;
            m_undoStack = undoStack;
            m_undoHelper = undoHelper;
            m_wireRouter = wireRouter;

            m_model = model;

            m_previewShape = null;
            m_forcedShape = null;
            m_source = m_destination = null;

            m_overCursor = overCursor;
        }

        /// <summary>
        /// MouseDown event
        /// </summary>
        /// <param name="e"></param>
        internal void MouseDown(MouseEventArgs e)
        {
            // Get the location
            PointF ptWorld = m_canvas.ClientToWorld(e.Location);
            // Every handler snaps the raw world point to the grid before hit testing, so hits and
            // route points line up with grid positions.
            PointF ptGridWorld = ValleRixSheetEditor.ForceAdjustForGrid(ptWorld);

            PointF gridLoc;
            // gridLoc may be moved to the contact point of a terminal or sheet connector, so
            // routes end exactly on the pin and not just where the user clicked.
            ICyUndoObj connectable = GetConnectableAtPoint(ptGridWorld, out gridLoc);

            if (e.Button == MouseButtons.Left)
            {
                if (m_state == CyWireToolState.Started)
                {
                    if (connectable != null)
                    {
                        m_destination = connectable;

                        // A click on a connectable that fails the bus width or type check does
                        // nothing, and the wire stays in progress; m_destination still keeps that
                        // object.
                        if (IsWireConnectable(m_source, m_destination))
                        {
                            // present connectable object
                            ProcessWireEnd(connectable, gridLoc);
                        }
                    }
                    else
                    {
                        // A click on empty space fixes a bend point and drawing goes on from
                        // there.
                        ProcessWireUpdate(gridLoc);
                    }
                }
                else if (m_state == CyWireToolState.Initial)
                {
                    // Save the starting object for preview connximity checking
                    m_source = connectable;
                    // m_source may be null when the wire starts in empty space; IsWide and the
                    // type setup treat null as a plain scalar wire.
                    this.ProcessWireStart(gridLoc);
                }
                else if (m_state == CyWireToolState.Forced)
                {
                    m_destination = connectable;
                    CommitForcedShape();
                    // The forced path commits on any left click; connectivity is not checked here,
                    // unlike the Started path.
                    m_state = CyWireToolState.Completed;
                }
                else if (m_state == CyWireToolState.Completed)
                {
                }
            }
        }

        internal void MouseMove(MouseEventArgs e)
        {
            // Get the location
            PointF ptWorld = m_canvas.ClientToWorld(e.Location);
            PointF ptGridWorld = ValleRixSheetEditor.ForceAdjustForGrid(ptWorld);

            PointF gridLoc;
            ICyUndoObj connectable = GetConnectableAtPoint(ptGridWorld, out gridLoc);

            Cursor c = Cursors.Cross;
            if (connectable != null)
            {
                c = m_overCursor;
            }
            m_canvas.Cursor = c;

            if (m_state == CyWireToolState.Started)
            {
                // UpdateRoute appends the routed points to the preview; they are then removed
                // again, so moving the mouse never fixes points and only clicks do.
                List<PointF> updatedRoute = UpdateRoute(gridLoc);

                // Remove extra points from end
                m_previewShape.RemoveFromTail(updatedRoute.Count);

            }
            else if (m_state == CyWireToolState.Forced)
            {
                // The forced shape follows the grid-snapped point, not a terminal contact point.
                m_forcedShape.EditMoveTo(ptGridWorld.X, ptGridWorld.Y);
            }
            else if (m_state == CyWireToolState.Initial)
            {
            }
            else if (m_state == CyWireToolState.Completed)
            {
                // Should never get called
            }
        }

        internal void MouseDoubleClick(MouseEventArgs e)
        {
            // Get the location
            PointF ptWorld = m_canvas.ClientToWorld(e.Location);
            PointF ptGridWorld = ValleRixSheetEditor.ForceAdjustForGrid(ptWorld);

            PointF gridLoc;
            ICyUndoObj connectable = GetConnectableAtPoint(ptGridWorld, out gridLoc);

            if (m_state == CyWireToolState.Initial)
            {
                // Save the starting object for preview connximity checking
                m_source = connectable;
                this.ProcessWireStart(gridLoc);
            }
            else if (m_state == CyWireToolState.Started)
            {
                // A double click can end on empty space or on any object; no IsWireConnectable
                // check is made on this path.
                ProcessWireEnd(connectable, gridLoc);
            }
            else if (m_state == CyWireToolState.Forced)
            {
                // Should never get called
            }
            else if (m_state == CyWireToolState.Completed)
            {
                // DoubleClick was reached
            }
        }

        internal void CancelCurrentOpertion()
        {
            // Only removes shapes from the canvas; the tool state and the fields are left as they
            // are.
            if (m_previewShape != null && m_previewShape.IsOnCanvas)
                m_canvas.Remove(new CyShape[] { m_previewShape });

            if ((m_forcedShape != null) && (m_forcedShape.IsOnCanvas))
            {
                m_canvas.Remove(new CyShape[] { m_forcedShape });
                m_canvas.Invalidate();
            }
        }

        internal void UndoLastPreviewSegment(CyCanvas canvas)
        {
            if (m_previewShape == null)
                return;

            // Clean-up any hidden temporary point
            RemoveGfxLibTempPoint();

            // Default to undo last line on current position...
            PointF undoEndPt = Cursor.Position;

            // Check the point count...
            int count = m_previewShape.WirePoints.Count;
            // With one point there is nothing to remove, so the cursor goes back to the anchor.
            if (count == 1)
            {
                // We only have one point, the creation point.

                // ...so set the undo end-point to the original anchor point.
                undoEndPt = m_previewShape.WirePoints[0];
            }
            else if (count >= 2)
            {
                // Set the undo end-point to the previous route point.
                undoEndPt = m_previewShape.WirePoints[count - 2];

                // ...and remove that point from the preview.
                m_previewShape.RemoveFromTail(1);
            }

			// Move the mouse to the preview end-point, if needed.
			if ( undoEndPt != Cursor.Position )
			{
				// World to client to screen conversion is needed because Cursor.Position is in
				// screen coordinates.
				PointF undoEndWorldPt = canvas.WorldToClient(undoEndPt);

				// Convert anchor position to screen coords...
				Point undoEndPosition = canvas.PointToScreen(Point.Round(undoEndWorldPt));

				// ...and position the mouse

				Cursor.Position = undoEndPosition;
			}
        }

        public void AddDefaultWire()
        {
            m_canvas.SuspendRendering();
            m_state = CyWireToolState.Forced;

            // Clear current selection
            m_canvas.ClearSelectedItems();

            // Create the forced wire shape
            Point start = new Point(0, 0);
            // Fixed default length in world units along the X axis from the origin; the user then
            // drags the end with EditMoveTo.
            Point end = new Point(72, 0);

            // default to scalar wire
            m_forcedShape = CreateWireShape(start, end, string.Empty, CyTermType.Scalar);

            m_forcedShape.Enabled = true;
            m_forcedShape.Editable = true;
            m_forcedShape.EditStart(true);

            m_canvas.Add(m_canvas.ForegroundLayer, new CyShape[] { m_forcedShape });

            m_canvas.ResumeRendering();
        }

        #region Control Points Processing

        private void ProcessWireUpdate(PointF gridLoc)
        {
            if (this.m_state == CyWireToolState.Started)
            {
                // Remove the gfxlib temporale point
                RemoveGfxLibTempPoint();

                // Update the route
                UpdateRoute(gridLoc);
            }
            else
            {
                m_canvas.ClearSelectedItems();
            }
        }

        private void ProcessWireStart(PointF gridLoc)
        {
            // Update the tool state
            m_state = CyWireToolState.Started;

            // clear the selection
            m_canvas.ClearSelectedItems();

            this.m_previewShape = new ValleRixWirePreviewShape();

            // Set the anchor point
            m_previewShape.AddPoint(gridLoc);

            // Add the temporary point
            AddGfxLibTempPoint();

            // Set shape State
            m_previewShape.Enabled = false;
            // Width comes from the source at start time; while the state is still Initial a wire
            // source counts as not wide, because IsWide only accepts wires once drawing has
            // started.
            m_previewShape.IsWide = IsWide(m_source);
            m_previewShape.IsEndPt1Wire = (m_source is CyWire);

            if (m_source is CyTerminal)
            {
                this.m_previewShape.Type = ((CyTerminal)m_source).TermType;
            }
            else if (m_source is CyWire)
            {
                this.m_previewShape.Type = ((CyWire)m_source).WireShape.Type;
            }

            m_canvas.Add(m_canvas.ForegroundLayer, new CyShape[] { m_previewShape });
        }

        private void ProcessWireEnd(object uObj, PointF gridLoc)
        {
            RectangleF rect = this.m_previewShape.MaxDisplayBounds;
            // Zero bounds mean the double click landed on the last point, so ending here would
            // commit an empty wire.
            if (CyBasic.FloatEquals(rect.Height, 0) && CyBasic.FloatEquals(rect.Width, 0))
            {
                // Polyline is empty. This means this is a double click event
                // at the same position of the last point.
                // Do nothing and return
                return;
            }

            // Remove the gfxlib temporal point
            RemoveGfxLibTempPoint();

            // Update the route
            UpdateRoute(gridLoc);

            // clear current source
            this.m_source = this.m_destination = null;

            if (uObj is CyWire)
            {
                this.m_previewShape.IsEndPt2Wire = true;
            }

            // Bounds are rounded, so a wire that only spans the sub-unit temporary offset still
            // counts as a single point.
            if (CyBasic.FloatEquals((float)Math.Round(this.m_previewShape.MaxDisplayBounds.Height), 0) && CyBasic.FloatEquals((float)Math.Round(this.m_previewShape.MaxDisplayBounds.Width), 0))
            {
                // If this is a single point
                // add another point in default distance
                this.m_previewShape.AddPoint(new PointF(this.m_previewShape.Points[0].X, this.m_previewShape.Points[0].Y + m_defaultCreationSize));

                // The preview is taken off the canvas but the state stays Started; later moves
                // still update the detached preview.
                if (this.m_previewShape.IsOnCanvas)
                    m_canvas.Remove(new CyShape[] { this.m_previewShape });
            }
            else
            {
                // Convert Preview to CyWire
                ConvertPreviewToWire();

                this.m_state = CyWireToolState.Completed;
                m_canvas.Cursor = Cursors.Arrow;
            }
        }

        private void ConvertPreviewToWire()
        {
            if (m_previewShape.IsOnCanvas)
                m_canvas.Remove(new CyShape[] { m_previewShape });

            // All segments are pushed inside one session scope, so a multi-segment wire is undone
            // in one step.
            using (ValleRixSessionScope sessionScope = ValleRixSessionScope.Create(m_undoStack, m_undoHelper))
            {   // This way, we group the wire sements into a single undo operation.

                // Each adjacent pair of points becomes its own wire segment; with N points this
                // gives N-1 wires.
                for (int i = 0; i < m_previewShape.WirePoints.Count - 1; ++i)
                {
                    // DeFuzz removes floating-point noise so that segment ends meet exactly and
                    // connect in the model.
                    PointF pt0 = CyGfxMethods.DeFuzzPoint(m_previewShape.WirePoints[i])
                        , pt1 = CyGfxMethods.DeFuzzPoint(m_previewShape.WirePoints[i + 1]);

                    AddWireToModel(pt0, pt1, string.Empty, m_previewShape.Type);
                }
            }
        }


        #endregion

        #region Helpers

        private ValleRixSettings GdeSettings
        {
            get { return CyApp.AquireSettings<ValleRixSettings>(); }
        }


        /// <summary>
        /// Creates new Wire with the specified attributes
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="wireName"></param>
        /// <returns></returns>
        private CyWireShape CreateWireShape(PointF start, PointF end, string wireName, CyTermType type)
        {
            // Add annotation
            CyAttachedAnnotation ann = new CyAttachedAnnotation(wireName, start, 1, FontFamily.GenericSansSerif, FontStyle.Regular, new StringFormat());
            // Preferences are applied before FashionConsultant is set and again after, so the
            // annotation also picks up the styling of the wire shape.
            ann.UpdateFromPreferences();
            ann.StringFormat.Alignment = StringAlignment.Near;
            ann.JamEditText(wireName);
            m_model.Evaluate(ann);
            ann.Editable = true;
            // The net name annotation is created hidden, with the wire name (empty for new wires).
            ann.Visible = false;

            CyWireShape wireShape = new CyWireShape(start, end, ann);
            wireShape.Type = type;

            Pen pen = GdeSettings.CreateLinePen();
            Brush brush = GdeSettings.CreateFillBrush();
            ValleRixSheetEditor.SetupShape(wireShape, pen, brush, true, m_canvas.ArtSupplies);

            ann.FashionConsultant = wireShape;
            ann.UpdateFromPreferences();

            return wireShape;
        }

        /// <summary>
        /// Adds wire to the schematic
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="wireName"></param>
        private void AddWireToModel(PointF start, PointF end, string wireName, CyTermType type)
        {
            CyWireShape wireShape = CreateWireShape(start, end, wireName, type);
            CyWire w = new CyWire(wireShape, null);
            // The undo action is pushed before the insert, so the modified flag captured is the
            // state from before the change; CommitForcedShape does the two in the same order.
            m_undoStack.Push(CyUndoAction.Do, w, m_model.IsModified, m_undoHelper);
            m_model.InsertWire(w);
        }

        /// <summary>
        /// Commits the forcedShape to the model
        /// </summary>
        private void CommitForcedShape()
        {
            // The edit is committed first so the shape keeps its final geometry before it is taken
            // off the canvas and given to the model.
            m_forcedShape.EditCommit();
            m_canvas.Remove(new CyShape[] { m_forcedShape });
            m_canvas.ClearSelectedItems();
                        
            //Clear Z-order for forcedShape
            m_forcedShape.ClearZorder();

            using (ValleRixSessionScope sessionScope = ValleRixSessionScope.Create(m_undoStack, m_undoHelper))
            {   // This way, we group the wire sements into a single undo operation.

                // Add the wire to the model
                CyWire w = new CyWire(m_forcedShape, null);
                m_undoStack.Push(CyUndoAction.Do, w, m_model.IsModified, m_undoHelper);
                m_model.InsertWire(w);
            }
            
            m_forcedShape = null;
        }

        /// <summary>
        /// Updates the preview wire route using the curren tlocation
        /// </summary>
        /// <param name="currentLocation"></param>
        /// <returns></returns>
        private List<PointF> UpdateRoute(PointF currentLocation)
        {
            // Source will be location of the last control position that is fixed
            PointF source = this.m_previewShape.WirePoints[this.m_previewShape.WirePoints.Count - 1];

            List<PointF> nonSourcePoints;
            // Equal points give no new points; routing a zero-length segment would add a duplicate
            // point.
            if (source != currentLocation)
            {
                // Compute Initial Bias to minimize jumps on route
                SetRouteBias(source, currentLocation);

                // Compute the route
                nonSourcePoints = m_wireRouter.GetRoute(source, currentLocation);
            }
            else
            {
                nonSourcePoints = new List<PointF>();
            }

            // Update the route
            this.m_previewShape.AppendPoints(nonSourcePoints);

            return nonSourcePoints;
        }

        private void SetRouteBias(PointF source, PointF currentLocation)
        {
            // Compute delta x and y
            float deltaX = Math.Abs(source.X - currentLocation.X);
            float deltaY = Math.Abs(source.Y - currentLocation.Y);

            // Bias is only set when the cursor is within 12 units on both axes, so the bend
            // direction is fixed early and does not flip while the user moves farther away.
            if (deltaX <= 12 && deltaY <= 12)
            {
                // Set Bias
                CyBias bias = (deltaX > deltaY) ? CyBias.BIASX : CyBias.BIASY;
                m_wireRouter.SetInitialBias(bias);
            }

        }

        /// <summary>
        /// Returns a list of connectable objects
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        private List<ICyUndoObj> GetConnectablesAtWorld(PointF pt_world)
        {
            List<ICyUndoObj> connectables = new List<ICyUndoObj>();

            List<CyShape> items = m_canvas.GetItemsAtWorld(pt_world);
            foreach (CyShape shape in items)
            {
                // Instance shapes count as well; the instance is turned into a specific terminal
                // later in GetConnectableAtPoint.
                if (shape is ICyConnectable || shape is CyInstShape)
                {
                    // Every such shape must carry a CyCarton in Tag, or this cast throws.
                    CyCarton carton = (CyCarton)shape.Tag;
                    connectables.Add(carton.UndoObj);
                }
            }

            return connectables;
        }

        /// <summary>
        /// Checks wire bundle sizone and name for matching.
        /// </summary>
        /// <returns></returns>
        private bool IsWireConnectable(ICyUndoObj a, ICyUndoObj b)
        {
            bool wireConnectable;
            if (a is CyTerminal && b is CyTerminal)
            {
                CyTerminal t0 = a as CyTerminal
                    , t1 = b as CyTerminal;
                wireConnectable = m_model.IsValidConnect(t0, t1);
            }
            else if (a is CyTerminal && b is CyWire)
            {
                CyTerminal t0 = a as CyTerminal;
                CyWire w0 = b as CyWire;
                wireConnectable = m_model.IsValidConnect(t0, w0);
            }
            else if (a is CyWire && b is CyTerminal)
            {
                CyWire w1 = a as CyWire;
                CyTerminal t0 = b as CyTerminal;
                wireConnectable = m_model.IsValidConnect(w1, t0);
            }
            else // (a is CyWire && b is CyWire)
            {
                // Any pair that is not a terminal/wire combination, including a null source from
                // starting in empty space, ends up here.
                CyWire w0 = a as CyWire
                    , w1 = b as CyWire;
                wireConnectable = m_model.IsValidConnect(w0, w1);
            }
            return wireConnectable;
        }

        private CyInstTerminal GetInstanceTerminal(CyInst instance, PointF locWC)
        {
            CyInstTerminal dstInstTerm = instance.LocateTerminal(ValleRixSheetEditor.ForceAdjustForGrid(locWC));

            return dstInstTerm;
        }

        private ICyUndoObj GetConnectableAtPoint(PointF point, out PointF gridLoc)
        {
            gridLoc = point;
            ICyUndoObj connectable = null;

            // Check if point is within a connectable object
            List<ICyUndoObj> connectables = GetConnectablesAtWorld(point);
            if (connectables.Count > 0)
            {
                // Only the first hit is used; when shapes overlap, the canvas hit order decides
                // which one wins.
                connectable = connectables[0];
            }

            if (connectable != null)
            {
                if (connectable is CySchematicTerminal)
                {
                    CySchematicTerminal rootTerm = (CySchematicTerminal)connectable;
                    gridLoc = rootTerm.TermShape.ContactPoint;
                }
                else if (connectable is CySheetConn)
                {
                    CySheetConn sheetConn = (CySheetConn)connectable;
                    gridLoc = sheetConn.SheetConnShape.ContactPoint;
                }
                else if (connectable is CyInst)
                {
                    CyInstTerminal instTerm = GetInstanceTerminal((CyInst)connectable, gridLoc);
                    if (instTerm != null)
                    {
                        gridLoc = CyGfxMethods.DeFuzzPoint(instTerm.TermShape.ContactPoint);
                        connectable = instTerm;
                    }
                    else
                    {
                        // A click on an instance body away from any of its terminals counts as no
                        // connectable.
                        connectable = null;
                    }
                }
                else
                {
                    // _Must_ be a CyWire
                }
            }

            return connectable;
        }

        private bool IsWide(ICyUndoObj connectable)
        {
            bool bWide = false;

            if (connectable != null)
            {
                if (connectable is CyTerminal)
                {
                    CyTerminal term = (CyTerminal)connectable;
                    if (term.FullName.Width > 1)
                    {
                        bWide = true;
                    }
                }
                else if (connectable is CyWire)
                {
                    // A wire source only counts as wide once drawing has started.
                    if (m_state != CyWireToolState.Started)
                    {
                        return false;
                    }

                    CyWire wire = (CyWire)connectable;
                    if (wire.WireShape.IsBus)
                    {
                        bWide = true;
                    }
                }

                else if (connectable is CySheetConn)
                {
                    bWide = ((CySheetConn)connectable).IsWide;
                }
            }
            return bWide;
        }

        private void AddGfxLibTempPoint()
        {
            // Only adds the point when the preview holds just the anchor, so repeated calls do
            // nothing.
            if (m_previewShape.WirePoints.Count != 1)
                return;

            // Add the temporary point
            // Create the end point
            Point roundPt = Point.Round(m_previewShape.WirePoints[0]);

            m_previewShape.AddPoint(new PointF(roundPt.X + m_defaultCreationSize, roundPt.Y));
        }

        private void RemoveGfxLibTempPoint()
        {
            if (m_previewShape.WirePoints.Count < 2)
                return;

            Point anchorPt = Point.Round(m_previewShape.WirePoints[0]);
            Point nextPt = Point.Round(m_previewShape.WirePoints[1]);

            // Compares rounded points, so only the sub-unit temporary point is removed and never a
            // real route point.
            if (anchorPt == nextPt)
            {
                m_previewShape.WirePoints.RemoveAt(1);
            }
        }


        #endregion
    }
}
