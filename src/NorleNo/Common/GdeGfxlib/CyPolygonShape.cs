/*
 * Turns a polyline into a closed shape. After every points change, after construction and after
 * loading, the path's current figure is closed and the bounds are recomputed. The shape can also
 * be built by merging other shapes' outlines. It offers no edit handles.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    [CySerializable(Version = 1), CyTypeMapper]
    [Guid("D4B00DC0-0B9B-49a3-B523-A6003AD696CC")]
    public class CyPolygonShape : CyPolylineShape
    {
        #region Properties
        public override PointF[] Points
        {
            set
            {
                // The figure is closed after the base assignment so that closing applies to the
                // new points. Bounds are refreshed last.
                base.Points = value;
                m_gpath.CloseFigure();
                pvt_SetBoundsAndRefresh();
            }
        }
        #endregion

        #region Factory members

        protected CyPolygonShape(CyArchiver ar)
            : base(ar)
        {
        }

        CyPolygonShape()
            : base(new PointF[0])
        {
        }

        public CyPolygonShape(IEnumerable<CyShape> shapes)
            : base(new PointF[0])
        {
            // AddPath with connect set to true joins the first figure of each added path to the
            // last figure already present, so the shapes merge into one outline. An empty sequence
            // leaves an empty path.
            foreach (CyShape shape in shapes)
            {
                m_gpath.AddPath(shape.GPath, true);
            }

            m_gpath.CloseFigure();
            pvt_SetBoundsAndRefresh();
        }

        public CyPolygonShape(params PointF[] points) : base(points)
        {
            m_gpath.CloseFigure();
            pvt_SetBoundsAndRefresh();
        }
        /// <summary>
        /// Copy constructor used for cloning. It passes the source and helper to the base classes.
        /// </summary>
        protected CyPolygonShape(CyPolygonShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
        }

        /// <summary>
        /// Builds the copy through the protected copy constructor.
        /// </summary>
        [CyClonerV2, System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        CyPolygonShape Cloner(ICyCloneHelper helper)
        {
            CyPolygonShape cl = new CyPolygonShape(this, helper);
            return cl;
        }

        #endregion

        #region ICyShape members
        public override IEnumerable<ICyEditHandle> GetEditHandles()
        {
            // An empty array: this shape offers no edit handles.
            return new ICyEditHandle[] { };
        }

        public override string UserFriendlyIdentification
        {
            get
            {
                return String.Format("Polygon [{0}]", CyBasic.ToString(EditBounds));
            }
        }
        #endregion
        #region Serialization
        //Fix problems with old Common canvas lib
        [CyOnDeserializationFixup, System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixupV2]
        void FixUp(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            ZalroVio.SuppressUnused(cd);
            // After loading, the figure is closed and the bounds recomputed, just as the
            // constructors do.
            m_gpath.CloseFigure();
            pvt_SetBoundsAndRefresh();
        }
        #endregion
    }
}
