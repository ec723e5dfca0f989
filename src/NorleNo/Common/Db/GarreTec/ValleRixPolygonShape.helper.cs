/*
 * Builds one closed polygon out of separate line-like shapes by chaining them end to end.
 * CreatePolygonFrom clones the inputs into m_shapes, and CreatePolygon orders them in two passes:
 * ConnectFirstPoint grows the chain backwards from the first shape's start, and after a list
 * reversal ConnectLastPoint grows it forwards from that shape's end, reversing pieces so all paths
 * run the same way. Each flip, move, rotate or scale override appends a matching matrix to
 * m_transform before calling the base, so DeserializationFixup can rebuild the path from m_shapes
 * and replay the edits. AllConnected runs the same chaining on clones only to test connectivity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Xml;
using System.Drawing;

using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Alongside the base polygon's path, keeps the pieces it was built from and the accumulated
    /// transform of every later edit.
    /// </summary>
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    [Guid("25D27775-0B42-4df6-A963-FB13FC466DDD")]
    public class ValleRixPolygonShape : CyPolygonShape, IValleRixFormatShape
    {
        #region Protected Members

        /// <summary>
        /// The transform overrides below call Multiply on the Matrix this returns, before they call
        /// the base.
        /// </summary>
        protected Matrix Transform
        {
            get { return m_transform.Matrix; }
            set
            {
                m_transform.Matrix = value;
            }
        }

        #endregion

        #region Public Methods

        public override void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            Matrix mx = GetMatrixFlipHorizontalAt(pt);
            // Append applies the new operation after all earlier ones, so the matrix replays edits
            // in the order they happened: a move by (10,0) followed by a 90 degree rotation about
            // the origin sends (0,0) to (10,0), then to (0,10).
            Transform.Multiply(mx, MatrixOrder.Append);

            // The base call changes the live path; the matrix only records the step for
            // DeserializationFixup.
            base.pvt_SingleFlipHorizontalAt(pt);
        }

        public override void pvt_SingleFlipVerticalAt(PointF pt)
        {
            Matrix mx = GetMatrixFlipVerticalAt(pt);
            Transform.Multiply(mx, MatrixOrder.Append);

            base.pvt_SingleFlipVerticalAt(pt);
        }

        public override void pvt_SingleMoveBy(float deltaX, float deltaY)
        {
            Matrix mx = GetMatrixMoveBy(deltaX, deltaY);
            Transform.Multiply(mx, MatrixOrder.Append);

            base.pvt_SingleMoveBy(deltaX, deltaY);
        }

        public override void pvt_SingleRotateAt(float degrees, PointF fixedPt)
        {
            Matrix mx = GetMatrixRotateAt(degrees, fixedPt);
            Transform.Multiply(mx, MatrixOrder.Append);

            base.pvt_SingleRotateAt(degrees, fixedPt);
        }

        public override void pvt_SingleScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
            Matrix mx = GetMatrixScaleAt(scaleX, scaleY, fixedPt);
            Transform.Multiply(mx, MatrixOrder.Append);

            base.pvt_SingleScaleAt(scaleX, scaleY, fixedPt);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Sets neither m_shapes nor m_transform here; DeserializationFixup later rebuilds m_gpath
        /// from them.
        /// </summary>
        protected ValleRixPolygonShape(CyArchiver ar) : base(ar)
        {
        }

        public ValleRixPolygonShape(params PointF[] points) : base(points)
        {
            m_shapes = new CyVector<CyShape>();
            m_transform = new CyMatrix();
        }

        /// <summary>
        /// Starts with no points and an empty piece list; the outline comes later from
        /// CreatePolygonFrom.
        /// </summary>
        public ValleRixPolygonShape() : this(new PointF[0])
        {
        }

        /// <summary>
        /// Each piece goes through helper.GetClonedItem instead of a plain Clone, so the helper
        /// decides which instance the copy refers to; the transform gets its own CyMatrix.
        /// </summary>
        protected ValleRixPolygonShape(ValleRixPolygonShape src, ICyCloneHelper helper) : base(src, helper)
        {
            m_shapes = new CyVector<CyShape>(src.m_shapes.Count);
            foreach (CyShape shape in src.m_shapes)
            {
                m_shapes.Add((CyShape)helper.GetClonedItem(shape));
            }
            m_transform = new CyMatrix(src.m_transform);
        }

        /// <summary>
        /// Reached only through the CyClonerV2 attribute, which is why the unused-private-code
        /// warning is suppressed.
        /// </summary>
        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private ValleRixPolygonShape Cloner(ICyCloneHelper helper)
        {
            ValleRixPolygonShape newPolygonShape = new ValleRixPolygonShape(this, helper);
            return newPolygonShape;
        }

        #endregion

        #region Disposer

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        #endregion

        #region XML Description Functions

        /// <summary>
        /// Writes a "ClosedShape" element whose delegate adds one "Point" child per vertex in
        /// Points, in path order.
        /// </summary>
        public void WriteDescription(XmlWriter writer)
        {
            CyDescriptionFileWriter.WriteDescription(writer, this, "ClosedShape", delegate
            {
                foreach (PointF pt in Points)
                {
                    CyDescriptionFileWriter.WritePointElement(writer, "Point", pt, false);
                }
            });
        }

        #endregion

        #region Polygon Creation

        /// <summary>
        /// Clears earlier pieces and resets the transform, since the new path is built in current
        /// coordinates; the inputs are cloned so the Reverse calls during chaining never alter the
        /// caller's shapes.
        /// </summary>
        public void CreatePolygonFrom(IEnumerable<CyShape> shapes)
        {
            m_shapes.Clear();
            m_transform = new CyMatrix();
            foreach (CyShape shape in shapes)
            {
                CyShape clonedShape = (CyShape)shape.Clone();
                m_shapes.Add(clonedShape);
            }

            CreatePolygon();
        }

        private void CreatePolygon()
        {
            // A working copy; shapes are removed from it as they join the chain, and whatever is
            // left is unconnected.
            CyVector<CyShape> unconnectedShapes = new CyVector<CyShape>(m_shapes);
            if (unconnectedShapes.Count == 0)
            {
                return;
            }

            // Reset happens only after the empty check, so calling with no pieces leaves the old
            // outline in place.
            m_gpath.Reset();

            CyVector<CyShape> orderedShapes = new CyVector<CyShape>();
            orderedShapes.Add(m_shapes[0]);
            unconnectedShapes.Remove(m_shapes[0]);

            // With pieces A (0,0)->(10,0), B (0,10)->(0,0), C (10,0)->(10,10), D (10,10)->(0,10),
            // this yields A,B,D,C; reversal gives C,D,B,A, and ConnectLastPoint from A's end
            // (10,0) finds nothing, so the outline runs C, D, B, A.
            ConnectFirstPoint(orderedShapes[0], unconnectedShapes, ref orderedShapes);

            // Reverse orderedShapes so the last listed shape is first in the list
            // Then loop through the list again to connect from the other end
            orderedShapes.Reverse();

            ConnectLastPoint(orderedShapes[orderedShapes.Count - 1], unconnectedShapes, ref orderedShapes);

            // Leftover pieces are reported but still left out; the outline is built from the
            // connected ones.
            if (unconnectedShapes.Count > 0)
            {
                // Not all shapes are connected to form a closed shape
                sdb.NotAllShapesAddedToClosedShape(CyApp.CurrentMsgMgr);
            }

            foreach (CyShape shape in orderedShapes)
            {
                // Passing true joins each piece to the end of the previous one, so all pieces form
                // a single figure.
                m_gpath.AddPath(shape.GPath, true);
            }

            // Adds the closing segment from the last point back to the first.
            m_gpath.CloseFigure();
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        /// <summary>
        /// Finds the first unconnected shape whose start or end matches this shape's start,
        /// attaches it, and recurses from that shape's start; recursion depth equals the number of
        /// pieces added. Points are compared after both go through GetNearestGridPoint with 6f, so
        /// ends that map to the same result count as joined even when not exactly equal.
        /// </summary>
        private static void ConnectFirstPoint(CyShape shape, ICollection<CyShape> unconnectedShapes, ref CyVector<CyShape> orderedShapes)
        {
            PointF point = shape.GPath.PathPoints[0];
            foreach (CyShape connectingShape in unconnectedShapes)
            {
                // The shape passed in has normally been removed from the collection already; this
                // guard skips it if not.
                if (shape == connectingShape)
                {
                    continue;
                }

                if (CyGfxMethods.GetNearestGridPoint(6f, point) == CyGfxMethods.GetNearestGridPoint(6f, (connectingShape.GPath.PathData.Points[0])))
                {
                    // End of this shape connects to start of connecting shape, so reverse the connecting shape
                    // so the lines point in the same direction as this one and can be added to the path
                    // If we didn't reverse it, it would add the end point to the end point and make a cusp in this shape
                    unconnectedShapes.Remove(connectingShape);
                    connectingShape.GPath.Reverse();
                    orderedShapes.Add(connectingShape);
                    ConnectFirstPoint(connectingShape, unconnectedShapes, ref orderedShapes);
                    break;
                }
                else
                {
                    // The connecting shape's end already meets this start, so it keeps its
                    // direction.
                    if (CyGfxMethods.GetNearestGridPoint(6f, point) == CyGfxMethods.GetNearestGridPoint(6f, connectingShape.GPath.GetLastPoint()))
                    {
                        // The lines are pointed in the same direction, add them to this shape
                        unconnectedShapes.Remove(connectingShape);
                        orderedShapes.Add(connectingShape);
                        ConnectFirstPoint(connectingShape, unconnectedShapes, ref orderedShapes);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors ConnectFirstPoint forwards: each added shape must start where this one ends, so
        /// a shape matched at its end is reversed before it is added.
        /// </summary>
        private static void ConnectLastPoint(CyShape shape, ICollection<CyShape> unconnectedShapes, ref CyVector<CyShape> orderedShapes)
        {
            PointF point = shape.GPath.GetLastPoint();
            foreach (CyShape connectingShape in unconnectedShapes)
            {
                if (shape == connectingShape)
                {
                    continue;
                }

                if (CyGfxMethods.GetNearestGridPoint(6f, point) == CyGfxMethods.GetNearestGridPoint(6f, connectingShape.GPath.PathData.Points[0]))
                {
                    // The end of this shape connects to the start of the connecting shape, add them to this shape
                    unconnectedShapes.Remove(connectingShape);
                    orderedShapes.Add(connectingShape);
                    ConnectLastPoint(connectingShape, unconnectedShapes, ref orderedShapes);
                    break;
                }
                else
                {
                    if (CyGfxMethods.GetNearestGridPoint(6f, point) == CyGfxMethods.GetNearestGridPoint(6f, connectingShape.GPath.GetLastPoint()))
                    {
                        // Lines are in the same direction, need to reverse connecting shape to make lines point in same direction so the add correctly
                        unconnectedShapes.Remove(connectingShape);
                        connectingShape.GPath.Reverse();
                        orderedShapes.Add(connectingShape);
                        ConnectLastPoint(connectingShape, unconnectedShapes, ref orderedShapes);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same two-pass chaining on clones and reports whether every shape joined one
        /// chain; it needs at least one shape, posts no message, and does not check that the
        /// chain's two ends meet.
        /// </summary>
        public static bool AllConnected(IEnumerable<CyShape> shapes)
        {
            CyVector<CyShape> unconnectedShapes = new CyVector<CyShape>();
            foreach (CyShape shape in shapes)
            {
                unconnectedShapes.Add((CyShape)shape.Clone());
            }

            CyVector<CyShape> orderedShapes = new CyVector<CyShape>();
            orderedShapes.Add(unconnectedShapes[0]);
            unconnectedShapes.RemoveAt(0);
            ConnectFirstPoint(orderedShapes[0], unconnectedShapes, ref orderedShapes);

            orderedShapes.Reverse();
            ConnectLastPoint(orderedShapes[orderedShapes.Count - 1], unconnectedShapes, ref orderedShapes);

            return unconnectedShapes.Count == 0;
        }

        #endregion

        #region IValleRixShape Members

        public IDrateZaupporter EditorSupporter
        {
            get { return m_editorSuporter; }
            set
            {
                m_editorSuporter = value;
            }
        }

        /// <summary>
        /// Returns an empty bag; this shape has no settings of its own to export.
        /// </summary>
        public CyPropBag Export()
        {
            CyPropBag cyPropBag = new CyPropBag();
            return cyPropBag;
        }

        /// <summary>
        /// Ignores the bag, matching the empty Export.
        /// </summary>
        public void Import(CyPropBag propBag)
        {
            return;
        }

        /// <summary>
        /// Null means this shape offers no toolbar command links.
        /// </summary>
        public BarCommandLink[] CommandLinks
        {
            get { return null; }
        }

        /// <summary>
        /// Not serialized, so it must be set again after loading.
        /// </summary>
        [CyNonSerializable]
        WellaTo m_framework;
        public WellaTo Framework
        {
            get { return m_framework; }
            set { m_framework = value; }
        }

        public void Evaluate(CySsModel model)
        {
        }
        [CyNonSerializable]
        IDrateZaupporter m_editorSuporter;

        #endregion

        #region IValleRixFormatShape Members

        /// <summary>
        /// The shape acts as its own CyShape.
        /// </summary>
        public CyShape Shape
        {
            get { return this; }
        }

        public bool IsBasicShape
        {
            get { return true; }
        }

        public bool EditorControlsFillStyle
        {
            get { return true; }
        }

        public bool EditorControlsLineStyle
        {
            get { return true; }
        }

        public GarreTecClipboardFormats RequiredFormat
        {
            get { return GarreTecClipboardFormats.GDE; }
        }

        IEnumerable<CyPropDescriptor> IValleRixFormatShape.FormatDescriptors
        {
            get { return ValleRixFormatShapeHelper.FormatDescriptors(this, true, true); }
        }

        bool IValleRixFormatShape.FormatDescriptorsChanged(PropertyDescriptorCollection descriptors)
        {
            return ValleRixFormatShapeHelper.FormatDescriptorsChanged(descriptors);
        }

        void IValleRixFormatShape.ApplyFormatDescriptorsChanges(PropertyDescriptorCollection descriptors)
        {
            ValleRixFormatShapeHelper.ApplyFormatDescriptorsChanges(this, descriptors);
        }

        /// <summary>
        /// Rebuilds the outline after loading: CreatePolygon chains the stored pieces in their
        /// creation-time coordinates, then the stored transform moves the path to where it was
        /// edited. The transform must come after CreatePolygon, which resets m_gpath.
        /// </summary>
        [CyOnDeserializationFixup]
        public void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);
            m_gpath = new GraphicsPath();
            CreatePolygon();
            m_gpath.Transform(Transform);
            pvt_SetBoundsAndRefresh();
        }

        IEnumerable<string> IValleRixShape.GetSearchableText(bool includeHiddenText)
        {
            // Polygons contribute no searchable text, so an empty array is returned whatever
            // includeHiddenText is.
            return new string[0];
        }

        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            // A shape named "Poly1" is reported as "Shape:Poly1".
            return "Shape:" + shapeName;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Pieces as they were at creation; m_transform holds every edit since, and together they
        /// can rebuild the path.
        /// </summary>
        CyVector<CyShape> m_shapes;
        CyMatrix m_transform;

        #endregion
    }
}
