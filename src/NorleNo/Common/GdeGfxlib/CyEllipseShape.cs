/*
 * Represents an ellipse as an axis-aligned box whose corner sits at the origin, plus an
 * accumulated affine matrix that places, rotates, flips and scales it. The drawable outline in the
 * inherited m_gpath is rebuilt from these two values: the ellipse is added in box space and then
 * pushed through the matrix, and both bounds overrides measure that path. Each geometric operation
 * appends its matrix to the transform and then calls the base implementation. Deserialization
 * converts the older radius-and-rotation layout into box plus matrix before the path is rebuilt.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Runtime = System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    [Runtime.Guid("13849307-FA16-4a0d-B47A-44DD870E3B42")]
    [CySerializable(Version = 2)]
    [CyTypeMapper]
    public class CyEllipseShape : CyShape
    {
        /// <summary>
        /// The bounding box/base path of this ellipse.
        /// </summary>
        private CyRectangleF m_box;

        /// <summary>
        /// Transform applies to EditBounds of this shape.
        /// </summary>
        private CyMatrix m_transform;

        protected CyEllipseShape(CyArchiver ar)
            : base(ar)
        {
            // An archive-created shape starts with an empty path; FixUp fills it once the saved
            // fields are available.
            InitNonSerializableMembers();
        }


        private void InitNonSerializableMembers()
        {
            m_gpath = new GraphicsPath();
        }

        public CyEllipseShape(RectangleF rect)
            : this(rect.Left, rect.Top, rect.Width, rect.Height)
        {
        }


        public CyEllipseShape(PointF center, float width, float height)
            : this(center.X - width / 2.0f, center.Y - height / 2.0f, width, height)
        {
        }


        private CyEllipseShape(float left, float top, float width, float height)
        {
            m_gpath = new GraphicsPath();
            // The position lives only in the matrix and the box stays at (0,0). For example,
            // center (10,20) with width 4 and height 6 gives left 8 and top 17, so the transform
            // translates by (8,17) and Box is (0,0,4,6).
            m_transform = new CyMatrix(GetMatrixMoveBy(left, top));
            Box = new RectangleF(0.0f, 0.0f, width, height);
            BuildEllipsePath();
            // The path is built first because the edit and display bounds overrides below read
            // m_gpath.
            pvt_SetBoundsAndRefresh();
        }


        protected CyEllipseShape(CyEllipseShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
            InitNonSerializableMembers();
            m_box = src.m_box;
            // The clone gets its own CyMatrix built from the source's matrix, so transforms later
            // appended to the clone go through a separate CyMatrix instance.
            m_transform = new CyMatrix(src.m_transform);
            BuildEllipsePath();
            pvt_SetBoundsAndRefresh();
        }


        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyEllipseShape Cloner(ICyCloneHelper helper)
        {
            CyEllipseShape shape = new CyEllipseShape(this, helper);
            return shape;
        }


        public override RectangleF pvt_CalcEditBounds()
        {
            return CalcEditBoundsFromGPath(m_gpath);
        }


        public override RectangleF pvt_CalcDisplayBounds(CyStyle style)
        {
            return CalcMaxDisplayBoundsFromGPath(m_gpath, style);
        }


        /// <summary>
        /// This is the image of the box's (0,0) corner under the transform, not the center or the
        /// bounds corner. After a rotation it can lie outside the axis-aligned edit bounds.
        /// </summary>
        public override PointF Location { get { return new PointF(Transform.OffsetX, Transform.OffsetY); } }


        public override string UserFriendlyIdentification
        {
            get
            {
                string str = string.Format("Ellipse [{0}]", CyBasic.ToString(EditBounds, 1));
                return str;
            }
        }


        protected RectangleF Box { get { return m_box.RectangleF; } set { m_box.RectangleF = value; } }


        protected Matrix Transform { get { return m_transform.Matrix; } set { m_transform.Matrix = value; } }


        /// <summary>
        /// Reset drops the previous outline. Because the whole matrix is applied to the path
        /// points, a rotated or skewed transform yields a rotated or skewed ellipse rather than an
        /// axis-aligned one.
        /// </summary>
        private void BuildEllipsePath()
        {
            m_gpath.Reset();
            m_gpath.AddEllipse(Box);
            m_gpath.Transform(Transform);
        }


        public override void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            using (Matrix flipHorizontalMatrix = GetMatrixFlipHorizontalAt(pt))
            {
                // Append applies the flip after everything already in the transform, so it acts in
                // world coordinates about pt.
                Transform.Multiply(flipHorizontalMatrix, MatrixOrder.Append);
            }
            base.pvt_SingleFlipHorizontalAt(pt);
        }


        public override void pvt_SingleFlipVerticalAt(PointF pt)
        {
            using (Matrix flipVerticalMatrix = GetMatrixFlipVerticalAt(pt))
            {
                Transform.Multiply(flipVerticalMatrix, MatrixOrder.Append);
            }
            base.pvt_SingleFlipVerticalAt(pt);
        }

        public override void pvt_SingleMoveBy(float deltaX, float deltaY)
        {
            using (Matrix moveByMatrix = GetMatrixMoveBy(deltaX, deltaY))
            {
                // The translation is appended, so it moves the shape in world coordinates whatever
                // rotation or flip is already in the matrix.
                Transform.Multiply(moveByMatrix, MatrixOrder.Append);
            }
            base.pvt_SingleMoveBy(deltaX, deltaY);
        }


        public override void pvt_SingleRotateAt(float degrees, PointF fixedPt)
        {
            using (Matrix rotateAt = GetMatrixRotateAt(degrees, fixedPt))
            {
                Transform.Multiply(rotateAt, MatrixOrder.Append);
            }
            base.pvt_SingleRotateAt(degrees, fixedPt);
        }


        public override void pvt_SingleScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
            using (Matrix scaleAt = GetMatrixScaleAt(scaleX, scaleY, fixedPt))
            {
                Transform.Multiply(scaleAt, MatrixOrder.Append);
            }
            base.pvt_SingleScaleAt(scaleX, scaleY, fixedPt);
        }


        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixup]
        [CyOnDeserializationFixupV2]
        private void FixUp(CyInstanceDesc id, CyClassDesc cd)
        {
            switch (cd.Version)
            {
                case 1:
                    {
                        // Version 1 stored the box's top-left corner, the two radii and a rotation
                        // in degrees.
                        float x = (float)id.GetFieldValue("m_x", cd);
                        float y = (float)id.GetFieldValue("m_y", cd);
                        float rotation = (float)id.GetFieldValue("m_rotation", cd);
                        float xRadius = (float)id.GetFieldValue("m_xRadius", cd);
                        float yRadius = (float)id.GetFieldValue("m_yRadius", cd);
                        // Example: x=10, y=20, xRadius=5, yRadius=3 and rotation 30 give Box
                        // (0,0,10,6), a translation of (10,20) and a 30-degree rotation about the
                        // center (15,23).
                        Box = new RectangleF(0.0f, 0.0f, 2.0f * xRadius, 2.0f * yRadius);
                        Transform = GetMatrixMoveBy(x, y);
                        Matrix rotate = GetMatrixRotateAt(rotation, new PointF(x + xRadius, y + yRadius));
                        Transform.Multiply(rotate, MatrixOrder.Append);
                        // Once the version 1 fields have been converted to box and matrix, the
                        // shape needs the same path rebuild and bounds update as version 2.
                        goto case 2;
                    }
                case 2:
                    {
                        BuildEllipsePath();
                        pvt_SetBoundsAndRefresh();
                        break;
                    }
                default:
                    {
                        // Any version other than 1 or 2 stops loading with an exception.
                        throw new Exception("Unsupported version encountered.");
                    }
            }
        }

    }
}
