/*
 * Models a curve drawn through three points: a start, a point the curve passes through at its
 * parametric midpoint, and an end. These are stored untransformed, and the public properties map
 * them through a transform matrix. Every change flows into RecreateCurve, which solves the
 * quadratic control point, raises it to a cubic GraphicsPath and refreshes bounds; the change may
 * come from a point setter, the commit path or a live drag. Editing runs in order: EditStart, then
 * repeated EditCurve calls that touch only the m_editing* copies, then EditCommit or EditCancel.
 * The nested handle composite turns mouse drags into EditCurve calls and repositions its handles
 * afterward.
 */
using System;
using NorleNo.Common.Base;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Collections.Generic;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Summary description for CyBezierCurveShape.
    /// </summary>
    [Guid("0CDD0E75-5058-4cff-A60E-2A255CCA87B3")]
    [CyTypeMapper]
    [CySerializable]
    public class CyBezierCurveShape : CyShape
    {
        #region Events
        /// <summary>
        /// Backing delegate is kept out of serialization so subscribers are not archived with the
        /// shape; the public event below only forwards add and remove.
        /// </summary>
        [CyNonSerializable]
        private event EventHandler m_curveEdited;
        /// <summary>
        /// gets fired when the shape is edited
        /// </summary>
        public event EventHandler CurveEdited
        {
            add { m_curveEdited += value; }
            remove { m_curveEdited -= value; }
        }

        /// <summary>
        /// Raised before stored points change; handlers get a CyBezierCurveArg whose Start, Middle
        /// and End are read back afterward, so they can alter the points, and EditCommit also
        /// honors its Cancel flag.
        /// </summary>
        [CyNonSerializable]
        private event EventHandler<CyBezierCurveArg> m_curveEditing;
        /// <summary>
        /// gets fired when the shape is about to be edited
        /// </summary>
        public event EventHandler<CyBezierCurveArg> CurveEditing
        {
            add { m_curveEditing += value; }
            remove { m_curveEditing -= value; }
        }

        /// <summary>
        /// Raised on each drag step from EditCurve, with the points already mapped back out of the
        /// transform; handlers can adjust them or set Cancel.
        /// </summary>
        [CyNonSerializable]
        private event EventHandler<CyBezierCurveArg> m_curveLiveEditing;
        /// <summary>
        /// gets fired while the shape is being edited
        /// </summary>
        public event EventHandler<CyBezierCurveArg> CurveLiveEditing
        {
            add { m_curveLiveEditing += value; }
            remove { m_curveLiveEditing -= value; }
        }

        /// <summary>
        /// Raised at the start of every EditCancel call, before the path is restored.
        /// </summary>
        [CyNonSerializable]
        private event EventHandler<EventArgs> m_curveEditingCanceled;
        /// <summary>
        /// gets fired when editing of the shape is canceled
        /// </summary>
        public event EventHandler<EventArgs> CurveEditingCanceled
        {
            add { m_curveEditingCanceled += value; }
            remove { m_curveEditingCanceled -= value; }
        }

        /// <summary>
        /// event firing for CurveEdited
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCurveEdited(EventArgs e)
        {
            CyBasic.RaiseEvent(m_curveEdited, this, e);
        }

        /// <summary>
        /// event firing for CurveEditing
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCurveEditing(CyBezierCurveArg e)
        {
            CyBasic.RaiseEvent(m_curveEditing, this, e);
        }

        /// <summary>
        /// event firing for CurveLiveEditing
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCurveLiveEditing(CyBezierCurveArg e)
        {
            CyBasic.RaiseEvent(m_curveLiveEditing, this, e);
        }

        /// <summary>
        /// event firing for CurveEditingCanceled
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCurveEditingCanceled(EventArgs e)
        {
            CyBasic.RaiseEvent(m_curveEditingCanceled, this, e);
        }
        #endregion // Events

        /// <summary>
        /// When false, the edit handle composite adds only the middle handle, so the curve can be
        /// reshaped but its ends cannot be dragged.
        /// </summary>
        public bool CanEditEndPts { 
            get { return m_canEditEndPts; }
            set { m_canEditEndPts = value; }
        }
        private bool m_canEditEndPts = true;

        /// <summary>
        /// Builds a zero-size rectangle at the start point, maps it through Transform and takes its
        /// center, so the location is the mapped start point.
        /// </summary>
        public override PointF Location
        {
            get
            {
                RectangleF rect = new RectangleF(StartPoint, Size.Empty);
                return new CyRectangleF(CyGfxMethods.ApplyTransform(Transform, rect)).Center;
            }
        }

        /// <summary>
        /// query the bounds of the shape that are used for editing
        /// </summary>
        /// <returns></returns>
        public override RectangleF pvt_CalcEditBounds()
        {
            // While an edit is in progress the live editing points are measured instead of the
            // stored ones, so the bounds follow the drag.
            PointF start = CyGfxMethods.ApplyTransform(Transform, Editing ? EditingStart : StartPoint);
            PointF ctrl = CyGfxMethods.ApplyTransform(Transform, m_quadControlPt);
            PointF end = CyGfxMethods.ApplyTransform(Transform, Editing ? EditingEnd : EndPoint);

            // Starts from the box spanned by the two ends; a quadratic can bulge past it only
            // where one coordinate's derivative is zero, which is checked next for each axis.
            float leftBoundValue = Math.Min(start.X, end.X);
            float rightBoundValue = Math.Max(start.X, end.X);
            float topBoundValue = Math.Min(start.Y, end.Y);
            float botBoundValue = Math.Max(start.Y, end.Y);

            //////////////x equations////////////
            float denominatorx = start.X - 2 * ctrl.X + end.X;
            // Solves dB/dt = 0 for x: t = (start - ctrl) / (start - 2ctrl + end). For start (0,0),
            // ctrl (5,10), end (10,0) the x denominator is 0, so t is infinite (NaN for 0/0) and
            // the range test rejects it.
            float tx = (start.X - ctrl.X) / denominatorx;
            float resultx, resulty;

            // Only an extremum strictly inside the curve counts; t at 0 or 1 is an endpoint, and
            // the endpoints are already in the box.
            if(tx > 0.0f && tx < 1.0f)//extreme edge cases are handled by using the entire end pt line set for each bounds value
            {
                // Evaluates the quadratic at t by interpolating twice, which equals (1-t)^2 start
                // + 2t(1-t) ctrl + t^2 end.
                resultx = (1 - tx) * ((1 - tx) * start.X + tx * ctrl.X) + tx * ((1 - tx) * ctrl.X + tx * end.X);
                resulty = (1 - tx) * ((1 - tx) * start.Y + tx * ctrl.Y) + tx * ((1 - tx) * ctrl.Y + tx * end.Y);

                //update bounds to include this vertex
                leftBoundValue = Math.Min(leftBoundValue, resultx);
                rightBoundValue = Math.Max(rightBoundValue, resultx);
                topBoundValue = Math.Min(topBoundValue, resulty);
                botBoundValue = Math.Max(botBoundValue, resulty);
            }

            //////////////y equations////////////
            float denominatory = start.Y - 2 * ctrl.Y + end.Y;
            // Same extremum for y; with the example points the denominator is 0 - 20 + 0 = -20 and
            // t = (0 - 10) / -20 = 0.5, giving y = 5, so the bounds become (0, 0, 10, 5).
            float ty = (start.Y - ctrl.Y) / denominatory;

            if(ty > 0.0f && ty < 1.0f)//extreme edge cases are handled by using the entire end pt line set for each bounds value
            {
                resultx = (1 - ty) * ((1 - ty) * start.X + ty * ctrl.X) + ty * ((1 - ty) * ctrl.X + ty * end.X);
                resulty = (1 - ty) * ((1 - ty) * start.Y + ty * ctrl.Y) + ty * ((1 - ty) * ctrl.Y + ty * end.Y);

                //update bounds to include this vertex
                leftBoundValue = Math.Min(leftBoundValue, resultx);
                rightBoundValue = Math.Max(rightBoundValue, resultx);
                topBoundValue = Math.Min(topBoundValue, resulty);
                botBoundValue = Math.Max(botBoundValue, resulty);
            }

            return new RectangleF(leftBoundValue, topBoundValue, 
                rightBoundValue - leftBoundValue, botBoundValue - topBoundValue);
        }

        /// <summary>
        /// query the bounds of the shape that are used for displaying (despite visible or not)
        /// </summary>
        /// <returns></returns>
        public override RectangleF pvt_CalcDisplayBounds(CyStyle style)
        {
            RectangleF bounds = pvt_CalcEditBounds();

            // Grows the edit bounds by the full outline width on every side, so a 2-wide pen turns
            // a 10 by 5 box into 14 by 9.
            if (style.Outline != null)
            {
                // inflates to width of outline on all sides
                bounds.Inflate(style.Outline.Width, style.Outline.Width);
            }

            return bounds;
        }

        private Matrix Transform
        {
            get
            {
                return m_transform.Matrix;
            }
        }

        public PointF StartPoint
        {
            get
            {
                // Stored points are untransformed; the getter returns them mapped through the
                // current matrix.
                return CyGfxMethods.ApplyTransform(m_transform.Matrix, m_startPt.PointF);
            }
            set
            {
                // Maps the incoming point back into stored space and lets CurveEditing handlers
                // replace it through the arg's Start. The Cancel flag is not checked here, so the
                // setter always stores e.Start, rebuilds and raises CurveEdited.
                value = CyGfxMethods.UndoTransform(m_transform.Matrix, value);
                CyBezierCurveArg e = new CyBezierCurveArg(value, MiddlePoint, EndPoint);
                OnCurveEditing(e);
                m_startPt = new CyPointF(e.Start);

                RecreateCurve(StartPoint, MiddlePoint, EndPoint);
                OnCurveEdited(EventArgs.Empty);
            }
        }

        public PointF MiddlePoint
        {
            get { 
                
                return CyGfxMethods.ApplyTransform(m_transform.Matrix, m_point1.PointF); 
            }
            set
            {
                // Same flow as StartPoint, with handlers able to replace the point through the
                // arg's Middle.
                value = CyGfxMethods.UndoTransform(m_transform.Matrix, value);
                CyBezierCurveArg e = new CyBezierCurveArg(StartPoint, value, EndPoint);
                OnCurveEditing(e);
                m_point1 = new CyPointF(e.Middle);

                RecreateCurve(StartPoint, MiddlePoint, EndPoint);
                OnCurveEdited(EventArgs.Empty);
            }
        }

        public PointF EndPoint
        {
            get 
            {
                return CyGfxMethods.ApplyTransform(m_transform.Matrix, m_endPt.PointF); 
            }
            set
            {
                // Same flow as StartPoint, with handlers able to replace the point through the
                // arg's End.
                value = CyGfxMethods.UndoTransform(m_transform.Matrix, value);
                CyBezierCurveArg e = new CyBezierCurveArg(StartPoint, MiddlePoint, value);
                OnCurveEditing(e);
                m_endPt = new CyPointF(e.End);

                RecreateCurve(StartPoint, MiddlePoint, EndPoint);
                OnCurveEdited(EventArgs.Empty);
            }
        }

        public override void EditStart(bool drawOriginalAndEdited)
        {
            // Snapshots the current points so EditCurve and the bounds calculation have a full set
            // of live points before the first drag step.
            m_editingStart = StartPoint;
            m_editingMiddle = MiddlePoint;
            m_editingEnd = EndPoint;

            base.EditStart(drawOriginalAndEdited);
        }

        public override void EditCommit()
        {
            // Custom mode is set only by EditCurve; any other edit mode goes straight to the base
            // commit.
            if (m_editMode == EditMode.Custom)
            {
                CyBezierCurveArg e = new CyBezierCurveArg(m_editingStart, m_editingMiddle, m_editingEnd);
                OnCurveEditing(e);
                // A vetoed commit cancels instead and returns without calling base.EditCommit.
                if (e.Cancel)
                {
                    EditCancel();
                    return;
                }
                // The handlers' final points become the stored points, then the path is rebuilt
                // from them through the getters.
                m_startPt = new CyPointF(e.Start);
                m_point1 = new CyPointF(e.Middle);
                m_endPt = new CyPointF(e.End);

                RecreateCurve(StartPoint, MiddlePoint, EndPoint);
                OnCurveEdited(EventArgs.Empty);

                base.EditCommit();
            }
            else
            {
                base.EditCommit();
            }
        }

        public override void EditCancel()
        {
            // The cancel notification goes out first; the path is then rebuilt from the untouched
            // stored points, replacing the path EditCurve built from the editing points.
            OnCurveEditingCanceled(EventArgs.Empty);
            if (m_editMode == EditMode.Custom)
            {
                RecreateCurve(StartPoint, MiddlePoint, EndPoint);
            }
            
            base.EditCancel();
        }

        internal void EditCurve(PointF editStart, PointF editMiddle, PointF editEnd)
        {
            // Marks the edit as Custom so EditCommit and EditCancel take their curve-specific
            // branches.
            m_editMode = EditMode.Custom;

            // Drag positions arrive through Transform and are mapped back before handlers see
            // them.
            editStart = CyGfxMethods.UndoTransform(Transform, editStart);
            editMiddle = CyGfxMethods.UndoTransform(Transform, editMiddle);
            editEnd = CyGfxMethods.UndoTransform(Transform, editEnd);

            CyBezierCurveArg e = new CyBezierCurveArg(editStart, editMiddle, editEnd);
            OnCurveLiveEditing(e);
            m_editingStart = e.Start;
            m_editingMiddle = e.Middle;
            m_editingEnd = e.End;
            
            // Only the path changes; stored points stay as they were until EditCommit, so a cancel
            // can restore them. When a handler sets Cancel, the path is built here first and then
            // rebuilt by EditCancel from the stored points.
            RecreateCurve(m_editingStart, m_editingMiddle, m_editingEnd);
            if (e.Cancel)
            {
                EditCancel();
            }
        }

        /// <summary>
        /// Live points of the current or most recent edit; they are not serialized and keep their
        /// last values after a commit or cancel.
        /// </summary>
        public PointF EditingStart
        {
            get
            {
                return m_editingStart;
            }
        }

        public PointF EditingMiddle
        {
            get
            {
                return m_editingMiddle;
            }
        }

        public PointF EditingEnd
        {
            get
            {
                return m_editingEnd;
            }
        }

        public void RecreateCurve()
        {
            RecreateCurve(StartPoint, MiddlePoint, EndPoint);
        }

        /// <summary>
        /// Each call disposes the previous GraphicsPath before replacing it. Interpolate also
        /// refreshes m_quadControlPt, which pvt_CalcEditBounds reads, before bounds are
        /// recalculated and change listeners are told.
        /// </summary>
        private void RecreateCurve(PointF start, PointF mid, PointF end)
        {
            if (m_gpath != null)
            {
                m_gpath.Dispose();
            }
            m_gpath = new GraphicsPath();
            PointF ctrl1, ctrl2;
            Interpolate(start, mid, end, out ctrl1, out ctrl2, out m_quadControlPt);
            m_gpath.AddBezier(start, ctrl1, ctrl2, end);

            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        /// <summary>
        /// Take in the three points for the curve and find the quad ctrl pt. Is only valid for 
        /// Bezier curves that are a uniform parametric. Takes the average of the end and start
        /// points for the parameteric t.
        /// </summary>
        /// <param name="startPt">Start pt.</param>
        /// <param name="midPt">Middle pt.</param>
        /// <param name="endPt">End pt.</param>
        /// <param name="ctrl1">Cubic ctrl pt 1.</param>
        /// <param name="ctrl2">Cubic ctrl pt 2.</param>
        /// <param name="quadCtrl">Quad control pt.</param>
        private static void Interpolate(PointF startPt, PointF midPt, PointF endPt,
            out PointF ctrl1, out PointF ctrl2, out PointF quadCtrl)
        {
            // Fixes the middle point at t = 0.5, so den = 2 * 0.5 * 0.5 = 0.5 and quadCtrl = 2 *
            // mid - (start + end) / 2. Example: start (0,0), mid (5,5), end (10,0) gives quadCtrl
            // (5,10).
            float ta = 0.5f;
            float den = 2 * (1 - ta) * ta;
            float x = (midPt.X - (1 - ta) * (1 - ta) * startPt.X - ta * ta * endPt.X) / den;
            float y = (midPt.Y - (1 - ta) * (1 - ta) * startPt.Y - ta * ta * endPt.Y) / den;
            quadCtrl = new PointF(x, y);

            // Degree elevation: a quadratic equals a cubic whose inner control points lie two
            // thirds of the way from each end toward the quadratic control point; with the
            // example, ctrl1 = (3.33, 6.67) and ctrl2 = (6.67, 6.67).
            float convertedX = startPt.X + 2F / 3 * (quadCtrl.X - startPt.X);//3 is a magic (cubic) 
            float convertedY = startPt.Y + 2F / 3 * (quadCtrl.Y - startPt.Y);
            ctrl1 = new PointF(convertedX, convertedY);
            convertedX = endPt.X + 2F / 3 * (quadCtrl.X - endPt.X);
            convertedY = endPt.Y + 2F / 3 * (quadCtrl.Y - endPt.Y);
            ctrl2 = new PointF(convertedX, convertedY);
        }

        /// <summary>
        /// size of the edit handles
        /// </summary>
        public const float EDIT_HANDLE_SIZE = 6.0f;

        /// <summary>
        /// Fixed at construction; when true, handle drags snap to the canvas grid unless Shift is
        /// held.
        /// </summary>
        readonly bool m_gridded;

        //
        // end points of the curve
        private CyPointF m_startPt;
        private CyPointF m_point1;
        private CyPointF m_endPt;

        /// <summary>
        /// Derived by Interpolate on every rebuild, so it is not archived; DeserializationFixup
        /// regenerates it after loading.
        /// </summary>
        [CyNonSerializable]
        private PointF m_quadControlPt;

        /// <summary>
        /// Maps between stored point space and the space the public point properties use.
        /// </summary>
        readonly CyMatrix m_transform;

        /// <summary>
        /// Live drag points, meaningful only between EditStart and the end of the edit, so they are
        /// not archived.
        /// </summary>
        [CyNonSerializable]
        private PointF m_editingStart;
        [CyNonSerializable]
        private PointF m_editingMiddle;
        [CyNonSerializable]
        private PointF m_editingEnd;

        /// <summary>
        /// Standard constructor
        /// </summary>
        protected CyBezierCurveShape(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="start"></param>
        /// <param name="middle"></param>
        /// <param name="end"></param>
        /// <param name="gridded"></param>
        public CyBezierCurveShape(PointF start, PointF middle, PointF end, bool gridded)
        {
            m_startPt = new CyPointF(start);
            m_point1 = new CyPointF(middle);
            m_endPt = new CyPointF(end);
            m_transform = new CyMatrix();
            m_gridded = gridded;

            // Builds the initial path and quadratic control point from the constructor's points.
            RecreateCurve(StartPoint, MiddlePoint, EndPoint);
        }

        /// <summary>
        /// constructor with cloning helper
        /// </summary>
        /// <param name="src"></param>
        /// <param name="helper"></param>
        protected CyBezierCurveShape(CyBezierCurveShape src, ICyCloneHelper helper) : base(src, helper) 
        {
            m_startPt = src.m_startPt;
            m_point1 = src.m_point1;
            m_endPt = src.m_endPt;
            m_gridded = src.m_gridded;
            m_transform = new CyMatrix(src.m_transform);
        }

        /// <summary>
        /// clone-helper constructor
        /// </summary>
        /// <param name="helper"></param>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyClonerV2]
        CyBezierCurveShape Cloner(ICyCloneHelper helper)
        {
            CyBezierCurveShape clone = new CyBezierCurveShape(this, helper);
            return clone;
        }

        /// <summary>
        /// query as to whether this instance is gridded or not
        /// </summary>
        public bool IsGridded
        {
            get
            {
                return m_gridded;
            }
        }

        /// <summary>
        /// get the identification string used when the user needs to visually locate an instance
        /// </summary>
        public override string UserFriendlyIdentification
        {
            get { return "Beziers Curve [" + CyBasic.ToString(EditBounds, 1) + "]"; }
        }

        //
        // hit testing information

        public override float HitTestError
        {
            // Hit tolerance; it is also the minimum pen width used by the hit-test style.
            get { return 4; }
        }

        [CyNonSerializable]
        private CyStyle m_hitTestStyle;
        protected override CyStyle GetHitTestStyle()
        {
            // Built lazily and cached: the normal outline widened to at least HitTestError (a
            // 1-wide outline becomes 4) and centered on the path, paired with the active fill.
            if (m_hitTestStyle == null)
            {
                float width = Math.Max(StyleNormal.Outline.Width, HitTestError);
                Pen pen = new Pen(Color.Black, width);
                pen.Alignment = PenAlignment.Center;
                m_hitTestStyle = new CyStyle(pen, StyleActive.Fill);
            }
            return m_hitTestStyle;
        }

        /// <summary>
        /// use this method to chnage the drawn style of the object
        /// </summary>
        /// <param name="type"></param>
        /// <param name="style"></param>
        public override void SetStyle(CyStyleType type, CyStyle style)
        {
            m_hitTestStyle = null; // Force recalculation of hit test style
            base.SetStyle(type, style);
        }

        [CyOnDeserializationFixup]
        [CyOnDeserializationFixupV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);

            // The archiver constructor builds no path, and m_quadControlPt and the editing points
            // are not archived, so the geometry is rebuilt from the restored stored points.
            RecreateCurve(StartPoint, MiddlePoint, EndPoint);
        }

        #region Local Editing

        public override bool CanEditLocally
        {
            get { return true; }
        }

        public override IEnumerable<ICyEditHandle> GetEditHandles()
        {
            // Returns a fresh handle composite on each request; it reads the curve's points when
            // built.
            return new[] { new CyCurveEditHandles(this) };
        }
        
        /// <summary>
        /// internal type that represents all the editing handles for a curve
        /// </summary>
        public class CyCurveEditHandles : CyCompositeShape, ICyEditHandle
        {
            /// <summary>
            /// A 0-width GDI+ pen draws one pixel wide at any zoom.
            /// </summary>
            private static readonly Pen Pen = new Pen(Color.Black, 0f);
            private static readonly SizeF LocalEditHandleSize = new SizeF(EDIT_HANDLE_SIZE, EDIT_HANDLE_SIZE);

            /// <summary>
            /// Handle size in world units, computed once at construction; ZoomScaleChanged resizes
            /// the handles directly.
            /// </summary>
            private readonly SizeF m_adjustedEditHandleSize;
            private readonly CyBezierCurveShape m_curveShape;
            private readonly CyEditHandleDragShape m_startHandle;
            private readonly CyEditHandleDragShape m_middleHandle;
            private readonly CyEditHandleDragShape m_endHandle;
            /// <summary>
            /// Sub-shape under the cursor at mouse down; Dragging compares it by reference with
            /// each handle to decide which point follows the mouse.
            /// </summary>
            private CyShape m_lastShapeClicked;
            /// <summary>
            /// Tracks a held left button so that enter and leave are not forwarded to the hit
            /// handle mid-drag.
            /// </summary>
            private bool m_mouseDown;

            /// <summary>
            /// Native icon handle behind m_cursor; Dispose releases it with DestroyIcon.
            /// </summary>
            private readonly IntPtr m_cursorPtr;

            private readonly Cursor m_cursor;

            public CyCurveEditHandles(CyBezierCurveShape curveShape)
            {
                m_curveShape = curveShape;
                m_adjustedEditHandleSize = GetAdjustedEditHandleSize();

                Bitmap ico = gfx.ArcLocalHandleCursor;
                m_cursorPtr = ico.GetHicon();
                m_cursor = new Cursor(m_cursorPtr);

                // Each handle rectangle takes its corner from the curve point mapped through
                // Transform and shifted back by half the handle size.
                PointF startCenter = CyGfxMethods.ApplyTransform(m_curveShape.Transform, m_curveShape.StartPoint);
                m_startHandle = new CyEditHandleDragShape(new RectangleF(CenterToCorner(startCenter), m_adjustedEditHandleSize),
                                                          Pen, CyGlobalEditHandles.CornerHandleFillColor, m_cursor, CyDirection.NONE, true);

                PointF middleCenter = CyGfxMethods.ApplyTransform(m_curveShape.Transform, m_curveShape.MiddlePoint);
                m_middleHandle = new CyEditHandleDragShape(new RectangleF(CenterToCorner(middleCenter), m_adjustedEditHandleSize),
                                                           Pen, CyGlobalEditHandles.CornerHandleFillColor, m_cursor, CyDirection.NONE, true);

                PointF endCenter = CyGfxMethods.ApplyTransform(m_curveShape.Transform, m_curveShape.EndPoint);
                m_endHandle = new CyEditHandleDragShape(new RectangleF(CenterToCorner(endCenter), m_adjustedEditHandleSize),
                                                        Pen, CyGlobalEditHandles.CornerHandleFillColor, m_cursor, CyDirection.NONE, true);

                // All three handles are created either way so MoveEditHandles can position them,
                // but only the ones added here join the composite.
                if (m_curveShape.CanEditEndPts)
                {
                    Add(m_startHandle, m_middleHandle, m_endHandle);
                }
                else
                {
                    Add(m_middleHandle);
                }
            }

            private SizeF GetAdjustedEditHandleSize()
            {
                CyCanvas canvas = m_curveShape.GetAncestralCanvas();
                float zoomScale = canvas != null ? canvas.ZoomScale : 1.0f;
                var localSize = LocalEditHandleSize;
                // Divides the fixed 6-unit size by the zoom so handles keep their on-screen size:
                // at zoom 2 each handle is 3 by 3 world units. A shape without a canvas uses zoom
                // 1.
                return new SizeF(localSize.Width / zoomScale, LocalEditHandleSize.Height / zoomScale);
            }

            private PointF CenterToCorner(PointF center)
            {
                SizeF size = GetAdjustedEditHandleSize();
                // Moves from a handle's center to its top-left corner by half the current size;
                // center (10,10) at zoom 2 gives (8.5, 8.5).
                return new PointF { X = center.X - size.Width / 2f, Y = center.Y - size.Height / 2f };
            }

            private void MoveEditHandles()
            {
                // During an edit the handles follow the live points, otherwise the stored ones.
                if (m_curveShape.Editing)
                {
                    m_startHandle.SetLocation(CenterToCorner(m_curveShape.EditingStart));
                    m_middleHandle.SetLocation(CenterToCorner(m_curveShape.EditingMiddle));
                    m_endHandle.SetLocation(CenterToCorner(m_curveShape.EditingEnd));
                }
                else
                {
                    m_startHandle.SetLocation(CenterToCorner(m_curveShape.StartPoint));
                    m_middleHandle.SetLocation(CenterToCorner(m_curveShape.MiddlePoint));
                    m_endHandle.SetLocation(CenterToCorner(m_curveShape.EndPoint));
                }
            }

            // pass it along to ensure appropriate colors not lost
            public override void pvt_OnMouseEnter(EventArgs e)
            {
                base.pvt_OnMouseEnter(e);

                // Forwarding is skipped while the button is held, so the dragged handle keeps its
                // state.
                if (!m_mouseDown
                    && LastShapeHit != null)
                {
                    LastShapeHit.pvt_OnMouseEnter(e);
                }
            }

            // pass it along to ensure appropriate colors not lost
            public override void pvt_OnMouseLeave(EventArgs e)
            {
                base.pvt_OnMouseLeave(e);

                // Mouse could be down if portion of gesture hiding handles
                // Remember mouse down
                m_mouseDown = (Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left;

                if (!m_mouseDown
                    && LastShapeHit != null)
                {
                    LastShapeHit.pvt_OnMouseLeave(e);
                }
            }

            public override void pvt_OnMouseDown(MouseEventArgs e)
            {
                base.pvt_OnMouseDown(e);
                m_mouseDown = true;

                // Remembered for Dragging and for the leave sent when the drag completes or is
                // canceled.
                m_lastShapeClicked = GetSubShapeAtClientPt(e.Location);
            }

            protected override void Dispose(bool wasUser)
            {
                // The icon handle is destroyed on every disposal; the managed Cursor is disposed
                // only when disposal was explicit.
                NativeMethods.DestroyIcon(m_cursorPtr);

                if (wasUser)
                {
                    m_cursor.Dispose();
                }

                base.Dispose(wasUser);
            }

            public void DragStarted(MouseEventArgs e)
            {
                // Passes true for drawOriginalAndEdited; EditStart also snapshots the points each
                // drag step builds on.
                m_curveShape.EditStart(true);
            }

            public void Dragging(MouseEventArgs e)
            {
                CyCanvas canvas = m_curveShape.GetAncestralCanvas();
                // Mouse position in world coordinates, snapped to the nearest grid point for
                // gridded curves unless Shift is held.
                PointF point = canvas.ClientToWorld(e.Location);

                if (m_curveShape.IsGridded
                    && (Control.ModifierKeys & Keys.Shift) == 0)
                {
                    point = CyGfxMethods.GetNearestGridPoint(canvas.GridUnit, point);
                }

                // Only the point whose handle was pressed takes the mouse position and the others
                // keep their editing values, so a press that hit no handle resubmits the curve
                // unchanged.
                var editStart = ReferenceEquals(m_lastShapeClicked, m_startHandle) ? point : m_curveShape.EditingStart;
                var editMiddle = ReferenceEquals(m_lastShapeClicked, m_middleHandle) ? point : m_curveShape.EditingMiddle;
                var editEnd = ReferenceEquals(m_lastShapeClicked, m_endHandle) ? point : m_curveShape.EditingEnd;

                m_curveShape.EditCurve(editStart, editMiddle, editEnd);

                MoveEditHandles();
            }

            public void DragCancel()
            {
                // Clears the press state and sends a leave to the pressed handle so its highlight
                // resets before the curve returns to its stored points.
                m_mouseDown = false;

                if (m_lastShapeClicked != null)
                {
                    m_lastShapeClicked.pvt_OnMouseLeave(new EventArgs());
                }

                m_curveShape.EditCancel();
                MoveEditHandles();
                pvt_SetBoundsAndRefresh();
                pvt_OnShapeChanged();
            }

            public void DragCompleted(MouseEventArgs e)
            {
                m_mouseDown = false;
                
                // Commits first so the handles then move to the committed points before bounds
                // refresh.
                m_curveShape.EditCommit();
                MoveEditHandles();
                pvt_SetBoundsAndRefresh();
                pvt_OnShapeChanged();

                CyCanvas canvas = m_curveShape.GetAncestralCanvas();
                PointF point = canvas.ClientToWorld(e.Location);

                // If the button is released off the composite, or over another sub-shape than the
                // one pressed, the pressed handle gets a leave so it does not stay highlighted.
                if (!IsHitting(point)
                    || !ReferenceEquals(LastShapeHit, m_lastShapeClicked))
                {
                    if (m_lastShapeClicked != null)
                    {
                        m_lastShapeClicked.pvt_OnMouseLeave(e);
                    }
                }
            }

            public void ZoomScaleChanged(EventArgs e)
            {
                // Recomputes the handle size for the new zoom and applies it to all three handles.
                pvt_UpdateEditBounds();
                m_startHandle.Size = GetAdjustedEditHandleSize();
                m_middleHandle.Size = GetAdjustedEditHandleSize();
                m_endHandle.Size = GetAdjustedEditHandleSize();
            }

            public CyShape GetHandleShape()
            {
                // The composite itself serves as the handle shape.
                return this;
            }

            public void HandleBoundsChanged()
            {
                // Called when the curve's bounds change, so the handles track its current or live
                // points.
                MoveEditHandles();
            }
        }

        #endregion
    }
}
