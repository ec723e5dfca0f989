/*
 * Models an elliptical arc as an untransformed creation rectangle, start and sweep angles in
 * degrees, and a transform matrix, and keeps a GraphicsPath built from them for bounds and
 * drawing. RecreateArc rebuilds that path when the angles change: it adds the arc in creation
 * space and then applies the transform. Interactive edits run in Custom mode. EditArc fills a
 * separate preview path, EditDraw shows it beside the committed arc, and EditCommit or
 * CommitEditArc make the change permanent, while EditCancel repaints the old ellipse area.
 * TrackTransform accumulates moves in the matrix and leaves the creation rectangle unchanged.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    // ----------------------------------------------------
    //                  C y A r c S h a p e
    // ----------------------------------------------------
    [CyTypeMapper, CySerializable]
    [Guid("21EB65C2-DFA2-4c78-9C3D-506C596B965D")]
    public class CyArcShape : CyShape
    {
        /// <summary>
        /// Degrees, measured clockwise from the x axis as GraphicsPath.AddArc expects, so start 0
        /// with sweep 90 runs from the rightmost point of the ellipse to its bottom point.
        /// </summary>
        private float m_startAngle;
        private float m_sweepAngle;
        /// <summary>
        /// Maps creation-space coordinates to the shape's current position; it starts as identity
        /// and grows through TrackTransform.
        /// </summary>
        private CyMatrix m_transform;

        /// <summary>
        /// Untransformed bounding rectangle of the full ellipse the arc is cut from, and the input
        /// to every AddArc call.
        /// </summary>
        private CyRectangleF m_creationRect;

        /// <summary>
        /// Preview path, rebuilt by each EditArc call and read in Custom edit mode.
        /// </summary>
        [CyNonSerializable]
        private GraphicsPath m_editGpath;

        /// <summary>
        /// Ellipse bounds in drawing space, moved by TrackTransform with the same matrix as the arc
        /// and used as the repaint area when a Custom edit is cancelled.
        /// </summary>
        [CyNonSerializable]
        private RectangleF m_ellipseBound;

        public override PointF Location 
        {
            get
            {
                // This is the centre of the whole transformed ellipse, not the midpoint of the arc
                // itself.
                CyRectangleF r = new CyRectangleF(
                    CyGfxMethods.ApplyTransform(Transform, CreationRect));
                return r.Center;
            }
        }
        public override RectangleF pvt_CalcEditBounds()
        {
            return m_gpath.GetBounds();
        }

        public override RectangleF pvt_CalcDisplayBounds(CyStyle style)
        {
            ZalroVio.Assert(style != null);

            // The display bounds include the pen width, so a thick outline widens them; a style
            // without an outline falls back to the default style's pen.
            if (style.Outline != null)
                return m_gpath.GetBounds(CyGfxMethods.IdentityMatrix, style.Outline);
            return m_gpath.GetBounds(CyGfxMethods.IdentityMatrix, CyGfxMethods.DefaultStyle.Outline);
        }

        public Matrix Transform
        {
            get
            {
                return m_transform.Matrix;
            }
        }

        public RectangleF CreationRect
        {
            get
            {
                return m_creationRect.RectangleF;
            }

            set
            {
                m_creationRect.RectangleF = value;
            }
        }

        public float StartAngle
        {
            get
            {
                return m_startAngle;
            }

            set
            {
                // Each setter rebuilds the path at once, so setting start and sweep separately
                // rebuilds twice, while CommitEditArc sets both and rebuilds once.
                m_startAngle = value;
                RecreateArc();
            }
        }

        private void RecreateArc()
        {
            // The arc is added in creation space, then moved by Transform, and only then are
            // bounds and change notifications computed from the finished path.
            m_gpath = new GraphicsPath();
            m_gpath.AddArc(CreationRect, StartAngle, SweepAngle);
            m_gpath.Transform(Transform);
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        public float SweepAngle
        {
            get
            {
                return m_sweepAngle;
            }

            set
            {
                m_sweepAngle = value;
                RecreateArc();
            }
        }

        public RectangleF EllipseBound
        {
            get
            {
                return m_ellipseBound;
            }
        }

        public GraphicsPath EditGraphicPath
        {
            get
            {
                return m_editGpath;
            }
        }

        protected CyArcShape(CyArchiver ar)
            :
            base(ar)
        {
        }

        /// <summary>
        /// Width and height are doubled, so they act as half-axes: width 10 and height 4 around a
        /// centre give a 20 by 8 ellipse rectangle.
        /// </summary>
        public CyArcShape(PointF center, float width, float height, 
            float startAngle, float sweepAngle)
            :
            this(new CyRectangleF(center, 2 * width, 2 * height).RectangleF, 
            startAngle, sweepAngle)
        {
        }

        public CyArcShape(RectangleF ellipseBounds, float startAngle, float sweepAngle)
        {
            this.m_startAngle = startAngle;
            this.m_sweepAngle = sweepAngle;

            m_transform = new CyMatrix();//identity matrix

            m_creationRect = new CyRectangleF(ellipseBounds);
            m_ellipseBound = ellipseBounds;
            
            // The path is left untransformed, which matches the identity transform set above.
            m_gpath = new GraphicsPath();
            m_gpath.AddArc(CreationRect, m_startAngle, m_sweepAngle);

            pvt_SetBoundsAndRefresh();
        }

        protected CyArcShape(CyArcShape src, ICyCloneHelper helper)
            :
            base(src, helper)
        {
            ZalroVio.Assert(src != null);
            ZalroVio.Assert(helper != null);

            m_startAngle = src.m_startAngle;
            m_sweepAngle = src.m_sweepAngle;

            // A new CyMatrix is built from the source's, so each shape holds its own transform
            // object.
            m_transform = new CyMatrix(src.m_transform);

            m_creationRect = src.m_creationRect;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyClonerV2]
        private CyArcShape Cloner(ICyCloneHelper helper)
        {
            CyArcShape rv = new CyArcShape(this, helper);

            return rv;
        }

        public override String UserFriendlyIdentification
        {
            get
            {
                return String.Format(
                    "Arc [{0}]", CyBasic.ToString(EditBounds, 1));
            }
        }

        protected override void TrackTransform(Matrix m)
        {
            ZalroVio.Assert(m != null);
            // MatrixOrder.Append applies m after the existing transform, so a move followed by a
            // rotation rotates the already moved arc.
            Transform.Multiply(m, MatrixOrder.Append);
            m_ellipseBound = CyGfxMethods.ApplyTransform(m, m_ellipseBound);
        }

        public override void EditCommit()
        {
            ZalroVio.Assert(m_editMode != EditMode.None);

            // Only a Custom edit has a preview path to keep, and a clone is stored so the
            // committed path is a separate object from the preview.
            if (m_editMode == EditMode.Custom)
            {
                m_gpath = (GraphicsPath)m_editGpath.Clone();
            }

            base.EditCommit();
        }

        public override void EditCancel()
        {
            if (m_editMode == EditMode.Custom)
            {
                // The coordinates are truncated to integers: a bound at (1.7, 2.2) sized 10.9 by
                // 5.5 refreshes (1, 2) sized 10 by 5.
                Rectangle r = new Rectangle(
                    (int)EllipseBound.X, (int)EllipseBound.Y,
                    (int)EllipseBound.Width,
                    (int)EllipseBound.Height);
                pvt_Refresh(r);
            }
            
            base.EditCancel();
        }

        public override void EditDraw(PaintEventArgs e)
        {
            ZalroVio.Assert(e != null);

            if (m_editMode == EditMode.Custom)
            {

                // A zero-width pen draws the preview one pixel wide regardless of the graphics
                // transform.
                using (Pen p = new Pen(Color.Black, 0))
                {
                    // In Custom mode nothing is drawn when the editing style has no outline.
                    if (StyleEditing != null && StyleEditing.Outline != null)
                    {
                        e.Graphics.DrawPath(p, m_editGpath);
                        //original arc outline
                        e.Graphics.DrawPath(StyleEditing.Outline, m_gpath);
                        CyBasic.MakeHighQualityForDrawing(e.Graphics);
                    }
                }
            }
            else
                base.EditDraw(e);
        }

        public void EditArc(float startAngle, float sweepAngle)
        {
            m_editGpath = new GraphicsPath();
            // Switching to Custom mode is what sends EditDraw, EditCommit and EditCancel into
            // their arc-specific branches.
            m_editMode = EditMode.Custom;

            m_editGpath.AddArc(CreationRect, startAngle, sweepAngle);
            m_editGpath.Transform(Transform);
        }

        /// <summary>
        /// The fields are written directly rather than through the properties, so the path is
        /// rebuilt and change notifications are raised once.
        /// </summary>
        protected internal virtual void CommitEditArc(float startAngle, float sweepAngle)
        {
            m_sweepAngle = sweepAngle;
            m_startAngle = startAngle;

            RecreateArc();
        }

        public override IEnumerable<ICyEditHandle> GetEditHandles()
        {
            // A single handle object covers the whole arc.
            return new ICyEditHandle[] { new CyArcShapeEditHandles(this)};
            
        }

        public override bool CanEditLocally
        {
            get
            {
                return true;
            }
        }

        [CyOnDeserializationFixup]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixupV2]
        private void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);
            // The ellipse bound is not serialized, so it resets to an empty rectangle, and the
            // path is rebuilt from the restored angles, creation rectangle and transform.
            m_ellipseBound = new RectangleF();
            RecreateArc();
        }
    }
}
