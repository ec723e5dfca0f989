/*
 * Wire editing and clipboard support for the graphics editor. CyWireProperties fills a CyPropBag
 * with a wire shape's computed name, user name, endpoints and type. CyWireEditHandles places two
 * small handles on a wire's endpoints. While one is dragged, it snaps the pointer to the canvas
 * grid, moves only the coordinate along the wire's axis, and drives the wire through EditStart,
 * EditPoint1/EditPoint2, then EditCommit inside an undo session or EditCancel.
 * GarreTecEditorSupport.CreateClipboardStream writes copied shapes' reference points and pastable
 * data into a memory stream and picks a clipboard format name from the formats the shapes require.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyWireProperties
    {
        readonly CyWire m_wire;
        readonly CyPropBag m_bag;

        public CyPropBag PropertyBag
        {
            get {return m_bag;}
        }

        public CyWireProperties(CyWireShape ws)
        {
            m_wire = ws.Wire;
            m_bag = new CyPropBag();
            // The effective name is shown but marked read-only, since it is computed rather than
            // entered.
            CyPropDescriptor propDesc = 
                new CyPropDescriptor(typeof (string), "Effective Name", 
                                     m_wire.WireShape.EffectiveName, "Computed name",
                                     "Wire", "Wire");
            propDesc.SetReadOnly(true);
            m_bag.AddProp(propDesc);
            string wsname = string.Empty;
            // The user name falls back to an empty string when the shape has no user name or no
            // canonical name, so the bag never receives null here.
            if (ws.UserName != null && ws.UserName.CanonicalName != null)
            {
                wsname = ws.UserName.CanonicalName;
            }
            m_bag.AddProp(new CyPropDescriptor("User Name", wsname, "Name assigned by the user", 
                                              "Wire", "User Name", true));
            m_bag.AddProp(new CyPropDescriptor("Wire Start", ws.Point1, "First point on the wire", 
                                               "Wire", "Wire Start", true));
            m_bag.AddProp(new CyPropDescriptor("Wire EndPoint", ws.Point2, "Second point on the wire", "Wire",
                "Wire EndPoint", true));
            m_bag.AddProp(new CyPropDescriptor("Wire Type", ws.Type, "The type of the wire",
                "Wire", "Wire Type", true));
        }
    }

    public class CyWireEditHandles : CyCompositeShape, ICyEditHandle
    {
        /// <summary>
        /// Shared by every handle instance; in GDI+ a pen of width 0 always draws one device pixel
        /// wide, whatever the zoom.
        /// </summary>
        static Pen m_pen = new Pen(Color.Black, 0.0f);
        /// <summary>
        /// Base handle size in screen terms; AdjustedEditHandleSize divides it by the zoom.
        /// </summary>
        static SizeF m_editHandleSize = new SizeF(4, 4); // 4 x 4 editHandle

        CyWireShape m_wireShape;

        CyEditHandleDragShape m_end1, m_end2; // ep1 and ep2
        /// <summary>
        /// Set in pvt_OnMouseDown; DragCancel and DragCompleted call pvt_OnMouseLeave on it, so a
        /// drag is expected to begin with a mouse-down on these handles.
        /// </summary>
        CyShape m_lastShapeClicked; // this is intended to make sure that when you mouse up on the last shape you were over, your mouse cursor is still
            // over that shape compared to a new shape
        PointF m_point1 = PointF.Empty, 
               m_point2 = PointF.Empty;

        // temporary edits
        bool m_draggingPt1 = false,
             m_draggingPt2 = false;
        /// <summary>
        /// True while the left button is held; it stops enter and leave events from being forwarded
        /// to a child handle in the middle of a drag.
        /// </summary>
        bool m_mouseDown = false;

        public CyWireEditHandles(CyWireShape ws)
        {
            m_wireShape = ws;
            SizeF size = AdjustedEditHandleSize;
            m_point1 = ws.Point1;
            m_point2 = ws.Point2;
            // Each handle is centred on its endpoint. The cursor is SizeWE for horizontal wires
            // and SizeNS otherwise, matching the single axis that a drag changes.
            m_end1 = new CyEditHandleDragShape(new RectangleF(CenterToCorner(m_point1), size),
                                               m_pen, CyGlobalEditHandles.CornerHandleFillColor, ws.IsHorizontal ? Cursors.SizeWE : Cursors.SizeNS, CyDirection.NoneDir, false);
            
            m_end2 = new CyEditHandleDragShape(new RectangleF(CenterToCorner(m_point2), size),
                                               m_pen, CyGlobalEditHandles.CornerHandleFillColor, ws.IsHorizontal ? Cursors.SizeWE : Cursors.SizeNS, CyDirection.NoneDir, false);
            Add(m_end1, m_end2);
        }

        private SizeF AdjustedEditHandleSize
        {
            get
            {
                // Dividing by the zoom keeps handles the same size on screen: at zoom 2 the 4x4
                // size becomes 2x2 world units. A wire not on a canvas uses zoom 1.
                float zoom = m_wireShape.IsOnCanvas ? m_wireShape.Canvas.ZoomScale : 1;
                return new SizeF(m_editHandleSize.Width / zoom,
                                 m_editHandleSize.Height / zoom);
            }
        }

        private PointF CenterToCorner(PointF center)
        {
            SizeF size = AdjustedEditHandleSize;
            PointF corner = new PointF();
            // Shifts by half the handle size, so at zoom 1 a centre of (10,20) gives the corner
            // (8,18).
            corner.X = center.X - size.Width / 2.0f;
            corner.Y = center.Y - size.Height / 2.0f;
            return corner;
        }

        private void MoveEditHandles()
        {
            m_end1.SetLocation(CenterToCorner(m_point1));
            m_end2.SetLocation(CenterToCorner(m_point2));
        }

        public override void pvt_OnMouseEnter(EventArgs e)
        {
            base.pvt_OnMouseEnter(e);
            if(!m_mouseDown && LastShapeHit != null)
                LastShapeHit.pvt_OnMouseEnter(e);
        }

        public override void pvt_OnMouseLeave(EventArgs e)
        {
            base.pvt_OnMouseLeave(e);
            // Leaving with the left button held counts as still pressed, so dragging off a handle
            // keeps its hover state. Otherwise the leave is passed on to the child handle.
            if((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left)
                m_mouseDown = true;
            else
                m_mouseDown = false;
            if(!m_mouseDown && LastShapeHit != null)
                LastShapeHit.pvt_OnMouseLeave(e);
        }

        public override void pvt_OnMouseDown(MouseEventArgs e)
        {
            base.pvt_OnMouseDown(e);
            m_mouseDown = true;
            m_lastShapeClicked = LastShapeHit;
        }

        public override RectangleF pvt_CalcEditBounds()
        {
            // Outside an edit, the bounds come from the wire itself. During an edit they span the
            // two pending points, normalised to a positive size and grown by 2 on every side, so a
            // 10-wide, 0-high span becomes 14 by 4.
            if(!m_wireShape.Editing)
                return m_wireShape.pvt_CalcEditBounds();
            RectangleF ret = new RectangleF();
            ret.Location = m_point1;
            ret.Width = m_point2.X - m_point1.X;
            ret.Height = m_point2.Y - m_point1.Y;
            ret = CyGfxMethods.MakeWidthHeightPositive(ret);
            ret.Inflate(new SizeF(2, 2));
            return ret;
        }

        #region ICyEditHandle Members

        public void DragStarted(MouseEventArgs e)
        {
            // The pointer is converted to world coordinates and snapped to the nearest grid point.
            // Only X changes for a horizontal wire and only Y otherwise, which keeps the wire
            // straight. If neither handle was last hit, no point moves, but the edit still starts.
            PointF newPt = CyGfxMethods.GetNearestGridPoint(m_wireShape.Canvas.GridUnit, m_wireShape.Canvas.ClientToWorld(e.Location));
            if (LastShapeHit == m_end1)
            {
                m_draggingPt1 = true;
                if (m_wireShape.IsHorizontal)
                    m_point1.X = newPt.X;
                else
                    m_point1.Y = newPt.Y;
            }
            else if (LastShapeHit == m_end2)
            {
                m_draggingPt2 = true;
                if (m_wireShape.IsHorizontal)
                    m_point2.X = newPt.X;
                else
                    m_point2.Y = newPt.Y;
            }
            MoveEditHandles();
            // Both points are pushed after EditStart, so the wire's pending edit matches the
            // handles, including the end that is not being dragged.
            m_wireShape.EditStart(true);
            m_wireShape.EditPoint1(m_point1);
            m_wireShape.EditPoint2(m_point2);
        }

        public void Dragging(MouseEventArgs e)
        {
            PointF newPt = CyGfxMethods.GetNearestGridPoint(m_wireShape.Canvas.GridUnit, m_wireShape.Canvas.ClientToWorld(e.Location));
            // Only the end flagged in DragStarted moves; if neither flag is set, only the handles
            // are re-placed.
            if(m_draggingPt1)
            {
                if(m_wireShape.IsHorizontal)
                    m_point1.X = newPt.X;
                else
                    m_point1.Y = newPt.Y;
                m_wireShape.EditPoint1(m_point1);
            }
            else if(m_draggingPt2)
            {
                if(m_wireShape.IsHorizontal)
                    m_point2.X = newPt.X;
                else
                    m_point2.Y = newPt.Y;
                m_wireShape.EditPoint2(m_point2);
            }
            MoveEditHandles();
        }

        public void DragCancel()
        {
            m_draggingPt1 = false;
            m_draggingPt2 = false;
            m_mouseDown = false;
            m_lastShapeClicked.pvt_OnMouseLeave(new EventArgs());
            // The wire's pending edit is discarded, and the handle points are reset from the
            // wire's stored Point1 and Point2.
            m_wireShape.EditCancel();
            m_point1 = m_wireShape.Point1;
            m_point2 = m_wireShape.Point2;
            MoveEditHandles();
            // force refreshes, canvas will not refresh
            // if the other shape still intersects
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        public void DragCompleted(MouseEventArgs e)
        {
            // Taken before the commit, so the release point can be tested against the handles once
            // the drag is finished.
            PointF worldLoc = m_wireShape.Canvas.ClientToWorld(e.Location);
            m_wireShape.Visible = true;
            // StartingUndoableModify and FinishedUndoableModify bracket EditCommit inside one undo
            // session scope, so the endpoint move is recorded as a single undoable change.
            using (m_wireShape.EditorSupporter.CreateUndoSessionScope())
            {
                m_wireShape.EditorSupporter.StartingUndoableModify(m_wireShape);
                m_wireShape.EditCommit();
                m_wireShape.EditorSupporter.FinishedUndoableModify();
            }
            m_draggingPt1 = false;
            m_draggingPt2 = false;
            m_mouseDown = false;
            // force refreshes, canvas will not refresh
            // if the other shape still intersects
            m_wireShape.pvt_SetBoundsAndRefresh();
            m_wireShape.pvt_OnShapeChanged();
            // Leave events were held back while the button was down, so one is sent now if the
            // release point misses these handles or lands on a handle other than the one pressed.
            if (!IsHitting(worldLoc) || LastShapeHit != m_lastShapeClicked)
                // you're over a different shape now
                m_lastShapeClicked.pvt_OnMouseLeave(e);
        }

        public void ZoomScaleChanged(EventArgs e)
        {
            // Bounds are updated first, then the handles are resized for the new zoom and
            // re-centred on the unchanged points.
            pvt_UpdateEditBounds();
            // adjust sizes of edit handles
            m_end1.Size = AdjustedEditHandleSize;
            m_end2.Size = AdjustedEditHandleSize;
            MoveEditHandles();
        }

        public CyShape GetHandleShape()
        {
            return this;
        }

        public void HandleBoundsChanged()
        {
        }

        #endregion
    }

    public static class GarreTecEditorSupport
    {
        // Application specific Data format string that we put in and out of GDE cut-and-paste
        public const string GdeClipboardFormat = "NorleNo GDE Graphics";
        public const string SymbolClipboardFormat = "NorleNo Symbol Graphics";
        public const string SchematicClipboardFormat = "NorleNo Schematic Graphics";

        /// <summary>
        /// cartons is enumerated twice, so it must yield the same items both times. The stream
        /// holds, in order: the smallest shape X and Y, the location of the union of edit bounds,
        /// the pastable count, then each pastable's own data. Readers must follow the same order.
        /// </summary>
        public static System.IO.MemoryStream CreateClipboardStream(IEnumerable<CyCarton> cartons, out string format)
        {
            GarreTecClipboardFormats formats = GarreTecClipboardFormats.NONE;
            System.IO.MemoryStream result = new System.IO.MemoryStream();
            CyArchiver toWriteOut = new CyArchiver(result);
            toWriteOut.BeginSession();
            List<CyShape> shapes = new List<CyShape>();

            // determine the min-x-min-y
            float topShapeY = float.NaN;
            float leftShapeX = float.NaN;
            foreach (CyCarton carton in cartons)
            {
                // Required formats from all cartons are combined with OR; the choice at the end
                // depends only on which flags are set.
                formats |= carton.GdeShape.RequiredFormat;
                CyShape theShape = carton.GdeShape.Shape;
                shapes.Add(theShape);
                // NaN stands for "no value yet", so the first carton always sets both values.
                // Locations (5,8) and (3,12) give (3,8), which need not be any single shape's
                // location.
                if (float.IsNaN(leftShapeX) || leftShapeX > theShape.Location.X)
                    leftShapeX = theShape.Location.X;
                if (float.IsNaN(topShapeY) || topShapeY > theShape.Location.Y)
                    topShapeY = theShape.Location.Y;
            }

            // write the left-most shape's x and y position
            CyPointF firstShapeLoc = new CyPointF(leftShapeX, topShapeY);
            toWriteOut.Serialize(firstShapeLoc);

            // serialize the min-x-min-y of all the shapes
            CyPointF pastePoint = new CyPointF(CyShape.UnionEditBounds(shapes).Location);
            toWriteOut.Serialize(pastePoint);
            System.Collections.Generic.List<ICyPastable> pastables = new System.Collections.Generic.List<ICyPastable>();

            foreach (CyCarton carton in cartons)
            {
                // Cartons without a pastable are left out of the stream, but their shapes still
                // count toward both reference points.
                ICyPastable pastable = carton.Pastable;
                if (pastable != null)
                    pastables.Add(pastable);
            }

            // serialize the number of pastable items
            toWriteOut.Serialize(pastables.Count);

            // serialize all the pastables
            foreach (ICyPastable pastable in pastables)
                pastable.SerializeForPaste(toWriteOut);

            toWriteOut.EndSession();

            // Schematic is chosen only when SCHEMATIC is set without SYMBOL, and symbol only when
            // SYMBOL is set without SCHEMATIC. Otherwise GDE is used if its flag is set:
            // SCHEMATIC|SYMBOL|GDE gives the GDE format.
            if ((formats & GarreTecClipboardFormats.SCHEMATIC) == GarreTecClipboardFormats.SCHEMATIC
                && (formats & GarreTecClipboardFormats.SYMBOL) != GarreTecClipboardFormats.SYMBOL)
                format = GarreTecEditorSupport.SchematicClipboardFormat;
            else if ((formats & GarreTecClipboardFormats.SYMBOL) == GarreTecClipboardFormats.SYMBOL
                && (formats & GarreTecClipboardFormats.SCHEMATIC) != GarreTecClipboardFormats.SCHEMATIC)
                format = GarreTecEditorSupport.SymbolClipboardFormat;
            else if ((formats & GarreTecClipboardFormats.GDE) == GarreTecClipboardFormats.GDE)
                format = GarreTecEditorSupport.GdeClipboardFormat;
            else
            {
                // With no usable format, the stream is disposed and null is returned together with
                // an empty format string, so callers must check for null.
                format = string.Empty;
                result.Dispose();
                result = null;
            }
            return result;
        }
    }
}
