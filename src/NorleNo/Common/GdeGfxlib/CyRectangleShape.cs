/*
 * Builds a polygon from a rectangle. The path gets the rectangle's four corners as one closed
 * figure, those corners become the point list, and the bounds are computed. Every public overload
 * reduces to the (x, y, width, height) constructor. The shape offers no edit handles.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    [CySerializable(Version=1), CyTypeMapper]
    [Guid("E37D7FA4-9FF5-4636-B8E8-D59E08087B72")]
    public class CyRectangleShape : CyPolygonShape
    {
        #region Factory members

        protected CyRectangleShape(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// Starts from an empty point list, so the corners come only from AddRectangle.
        /// </summary>
        CyRectangleShape()
            : base(new PointF[0])
        {
        }

        public CyRectangleShape(float x, float y, float width, float height) : this()
        {
            // AddRectangle adds the corners in the order top-left, top-right, bottom-right,
            // bottom-left, so points 0 and 2 are opposite corners.
            m_gpath.AddRectangle(new RectangleF(x, y, width, height));
            // The point list is copied from the path so that it matches the drawn outline.
            m_points = m_gpath.PathPoints;
            pvt_SetBoundsAndRefresh();
        }

        public CyRectangleShape(PointF location, float width, float height) : this(location.X, location.Y, width, height)
        {
        }

        public CyRectangleShape(PointF location, SizeF size) : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public CyRectangleShape(RectangleF rect) : this(rect.X, rect.Y, rect.Width, rect.Height)
        {
        }

        protected CyRectangleShape(CyRectangleShape src, ICyCloneHelper helper) : base(src, helper)
        {
        }

        /// <summary>
        /// Builds the copy through the protected copy constructor, which passes the helper down to
        /// the polygon and polyline bases.
        /// </summary>
        [CyClonerV2, System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        CyRectangleShape Cloner(ICyCloneHelper helper)
        {
            CyRectangleShape cl = new CyRectangleShape(this, helper);
            return cl;
        }
        #endregion

        #region ICyShape members
        public override IEnumerable<ICyEditHandle> GetEditHandles()
        {
            return new ICyEditHandle[] { };
        }

        public override string UserFriendlyIdentification
        {
            get 
            { 
                return String.Format ("Rectangle [{0}]", CyBasic.ToString( EditBounds));
            }
        }
        #endregion
    }
}
