/*
 * Keeps an open polyline both as a GraphicsPath and as a point array, and carries it through
 * cloning and two serialization schemes. Init builds the path from m_points when there are any,
 * and subscribes to ShapeChanged so that later edits copy the path points back into m_points. The
 * Points setter replaces the path as a whole, and RoundPoints goes through it. For saving,
 * coordinates are rounded into separate x and y float arrays, either held in fields across a V2
 * save or written as named custom fields. On load, Fixup rebuilds m_points from those arrays and
 * adds them to the path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Text;

using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Open polyline kept as a GraphicsPath. m_points mirrors the path for serialization and
    /// cloning.
    /// </summary>
    [CySerializable(Version = 2), CyTypeMapper]
    [Guid("185E4A70-4C46-4c8a-ADB0-47F9C8DB1112")]
    public class CyPolylineShape
        : CyShape
    {
        /// <summary>
        /// Parallel x and y arrays are filled only around a V2 save or by the cloning constructor.
        /// They are set back to null after a save or a fixup.
        /// </summary>
        private float[] m_serDataXs;
        private float[] m_serDataYs;
        #region Properties
        [CyNonSerializable]
        protected PointF[] m_points;
        
        /// <summary>
        /// Setting replaces the whole path, then recomputes bounds and raises the shape-changed
        /// notice.
        /// </summary>
        public virtual PointF[] Points
        {
            get { return m_gpath.PathPoints; }
            set
            {
                // The old path is disposed before it is replaced. Bounds are recomputed before the
                // change notice, so the handler attached in Init copies points from the new path.
                m_gpath.Dispose();
                m_gpath = new GraphicsPath();
                m_gpath.AddLines(value);
                pvt_SetBoundsAndRefresh();
                pvt_OnShapeChanged();
            }
        }
        #endregion

        #region Factory members
        protected CyPolylineShape(CyArchiver ar) : base(ar)
        {
            Init();
        }

        CyPolylineShape()
        {
            Init();
        }

        public CyPolylineShape(params PointF[] pts)
        {
            m_points = pts;
            Init();
        }

        /// <summary>
        /// m_points is turned into a path only when it is non-empty. The ShapeChanged handler keeps
        /// m_points equal to the path points after later edits.
        /// </summary>
        void Init()
        {
            m_gpath = new GraphicsPath();
            // Null or empty m_points, as with the archiver and parameterless constructors, leaves
            // the path empty and does not set bounds here.
            if( m_points != null && m_points.Length > 0)
            {
                m_gpath.AddLines(m_points);
                pvt_SetBoundsAndRefresh();
            }
            // Each constructor calls Init once, so the handler is attached once per instance.
            ShapeChanged += new EventHandler(UpdateMemberVariablePoints);
        }

        void UpdateMemberVariablePoints(object sender, EventArgs e)
        {
            m_points = m_gpath.PathPoints;
        }

        protected CyPolylineShape(CyPolylineShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
            Init();
            // Init runs first and builds the path from whatever m_points holds at that moment. The
            // source's points are then rounded into the V2 serialization arrays.
            ConvertToPoints(src.m_points, out m_serDataXs, out m_serDataYs);
        }

        [CyClonerV2, System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        CyPolylineShape Cloner(ICyCloneHelper helper)
        {
            CyPolylineShape cl = new CyPolylineShape(this, helper);
            return cl;
        }
        #endregion

        #region Properties
        public override PointF Location 
        {
            get { return CyShape.CalcEditBoundsFromGPath(m_gpath).Location; }
        }
        #endregion

        #region ICyShape members
        public override RectangleF pvt_CalcEditBounds()
        {
            return CyShape.CalcEditBoundsFromGPath(m_gpath);
        }

        public override RectangleF pvt_CalcDisplayBounds(CyStyle style)
        {
            return CyShape.CalcMaxDisplayBoundsFromGPath(m_gpath, style);
        }

        public override IEnumerable<ICyEditHandle> GetEditHandles()
        {
            // An empty handle list means the polyline offers no handles for reshaping.
            return new ICyEditHandle[] { };
        }
        #endregion

        /// <summary>
        /// Rebuilds the path from rounded copies of the current points, which recomputes bounds and raises
        /// a change.
        /// </summary>
        public void RoundPoints()
        {
            PointF[] pts = this.Points;

            PointF[] newPoints = new PointF[pts.Length];
            for (int i = 0; i < pts.Length; i++)
            {
                // For example, (10.5, 3.4) becomes (10, 3), because Math.Round rounds halves to
                // even by default.
                newPoints[i] = new PointF((int)Math.Round((double)pts[i].X),
                                          (int)Math.Round((double)pts[i].Y));
            }
            // Assigning through the setter rebuilds the path and bounds and raises the change, so
            // m_points follows.
            Points = newPoints;
        }

        public override string UserFriendlyIdentification
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Line [");
                // Produces text such as "Line [{X=0, Y=0}, {X=5, Y=5}]", with no separator after
                // the last point.
                for( int i = 0; i < Points.Length; ++i)
                {
                    sb.Append(Points[i].ToString());
                    if (i != Points.Length - 1)
                        sb.Append(", ");
                }
                sb.Append("]");
                return sb.ToString();
            }
        }
        
        #region Serialization
        //Fix problems with old Common canvas lib
        [CyOnBeforeSerializationV2, System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void BeforeSerializeV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            // Fills the arrays from m_points just before a V2 save. AfterSerializeV2 clears them
            // again.
            ConvertToPoints(m_points, out m_serDataXs, out m_serDataYs);
        }

        //Fix problems with old Common canvas lib
        [CyOnAfterSerializationV2, System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void AfterSerializeV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_serDataXs = m_serDataYs = null;
        }

        [CyOnDeserializationFixupV2, System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void FixUpV2(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            // On a V2 load the arrays hold the deserialized fields. They are cleared once the
            // points are rebuilt.
            Fixup(cd, m_serDataXs, m_serDataYs);

            m_serDataXs = m_serDataYs = null;
        }

        //Fix problems with old Common canvas lib
        [CyOnBeforeSerialization, System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void BeforeSerialize(CyInstanceDesc id, CyClassDesc cd)
        {
            float[] xs, ys;
            ConvertToPoints(m_points, out xs, out ys);

            // The older scheme stores the arrays as named custom fields, and FixUp reads them back
            // under the same names.
            id.SetCustomField(cd, "points_data_xs", xs);
            id.SetCustomField(cd, "points_data_ys", ys);
        }

        /// <summary>
        /// Each coordinate is rounded to a whole number before storing, e.g. 2.6 becomes 3 and -1.5
        /// becomes -2.
        /// </summary>
        void ConvertToPoints(PointF[] src, out float[] xs, out float[] ys)
        {
            xs = new float[src.Length];
            ys = new float[src.Length];

            for (int i = 0; i < xs.Length; i++)
            {
                xs[i] = (int)Math.Round((double)src[i].X);
                ys[i] = (int)Math.Round((double)src[i].Y);
            }
        }

        //Fix problems with old Common canvas lib
        [CyOnDeserializationFixup, System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void FixUp(CyInstanceDesc id, CyClassDesc cd)
        {
            float[] xs = (float[])id.GetCustomField(cd, "points_data_xs");
            float[] ys = (float[])id.GetCustomField(cd, "points_data_ys");

            Fixup(cd, xs, ys);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void Fixup(CyClassDesc cd, float[] xs, float[] ys)
        {
            // Version 1 data has each value rounded, for example 3.5 to 4 and 2.5 to 2. Version 2
            // and later keep the stored values unchanged.
            if (cd.Version < 2)
            {
                // convert from float to int and rebuild
                m_points = new PointF[xs.Length];
                for (int i = 0; i < xs.Length; i++)
                {
                    m_points[i] = new PointF((int)Math.Round(xs[i]),
                                        (int)Math.Round(ys[i]));
                }
            }
            else
            {
                // rebuild from float
                m_points = new PointF[xs.Length];
                for (int i = 0; i < xs.Length; i++)
                {
                    m_points[i] = new PointF(xs[i], ys[i]);
                }
            }

            // Appends to the path built in Init, then refreshes bounds from the restored points.
            m_gpath.AddLines(m_points);
            pvt_SetBoundsAndRefresh();
        }
        #endregion
    }
}
