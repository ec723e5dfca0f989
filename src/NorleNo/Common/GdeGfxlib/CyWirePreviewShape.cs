/*
 * Previews a wire as a polyline whose points are kept twice: in an editable List<PointF> and in
 * the base class's Points array. AddPoint and AppendPoints extend the list, rebuild the array from
 * it, recompute bounds and raise the shape-changed notification. When the matching flag is set,
 * drawing puts a filled solder dot at the first or last point, then draws the line over it. Only
 * the array is restored on load, so the fixup copies it into the list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;

using NorleNo.Common.Base;


namespace NorleNo.Common.GdeGfxlib
{
    [CyTypeMapper]
    [Guid("85D45CF0-852E-4011-A230-3662E60A3D56")]
    [CySerializable(Version = 1)]
    public class CyWirePreviewShape : CyPolylineShape
    {
        /// <summary>
        /// Not saved with the design; after loading through the archiver constructor this list is
        /// filled from the loaded points in the fixup.
        /// </summary>
        [CyNonSerializable]
        private List<PointF> m_wirePoints;
        /// <summary>
        /// Saved with the design. This flag puts a solder dot on the first point, and the next one
        /// on the last point.
        /// </summary>
        private bool m_isEndPt1Wire;
        private bool m_isEndPt2Wire;
        /// <summary>
        /// Not saved, so a loaded shape draws its dots at the initializer's diameter of 3.
        /// </summary>
        [CyNonSerializable]
        private float m_solderDotDiameter = 3;

        protected CyWirePreviewShape(CyArchiver ar)
            : base(ar)
        {
            m_wirePoints = new List<PointF>();
        }

        [CyOnDeserializationFixupV2, System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void FixUpV2(CyInstanceDesc id, CyClassDesc cd)
        {
            // Runs after the base fixup has restored m_points.
            ZalroVio.SuppressUnused(id);
            ZalroVio.SuppressUnused(cd);
            // The list starts empty in the archiver constructor, so afterwards it holds exactly
            // the loaded points.
            m_wirePoints.AddRange(m_points);
        }

        public CyWirePreviewShape(List<PointF> points)
            : base(points.ToArray())
        {
            // The caller's list itself is kept, not a copy, so changes the caller later makes to
            // it show up in WirePoints. m_points gets its own array.
            m_wirePoints = points;
            m_points = m_wirePoints.ToArray();
	        m_isEndPt1Wire = m_isEndPt2Wire = false;
        }

        public CyWirePreviewShape(PointF[] points)
            : base(points)
        {
            // Here the list is a fresh copy, while m_points keeps the caller's array.
            m_wirePoints = new List<PointF>(points);
            m_points = points;
	        m_isEndPt1Wire = m_isEndPt2Wire = false;
        }

        public CyWirePreviewShape()
            : base(new PointF[]{})
        {
            m_wirePoints = new List<PointF>();
            m_isEndPt1Wire = m_isEndPt2Wire = false;
        }

        public void AppendPoints(IEnumerable<PointF> points)
        {
            m_wirePoints.AddRange(points);
            this.Points = m_wirePoints.ToArray();
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        public void RemoveFromTail(int count)
        {
            // Only the list shrinks. Points still holds the removed points until AddPoint or
            // AppendPoints rebuilds it. If count exceeds the list's length, RemoveAt throws
            // ArgumentOutOfRangeException once the list is empty; a count of zero or less removes
            // nothing.
            for (int i = 0; i < count; i++)
            {
                m_wirePoints.RemoveAt(m_wirePoints.Count - 1);
            }
        }

        public void AddPoint(PointF point)
        {
            m_wirePoints.Add(point);
            this.Points = m_wirePoints.ToArray();
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        public List<PointF> WirePoints
        {
            get
            {
                return m_wirePoints;
            }
            set
            {
                // Replaces the list without rebuilding Points, bounds or notifying.
                m_wirePoints = value;
            }
        }

	    public bool IsEndPt1Wire
	    {
		    set { m_isEndPt1Wire = value; }
		    get { return m_isEndPt1Wire; }
	    }

	    public bool IsEndPt2Wire
	    {
		    set { m_isEndPt2Wire = value; }
		    get { return m_isEndPt2Wire; }
	    }

        public float SolderDotDiameter
        {
            set { m_solderDotDiameter = value; }
            get { return m_solderDotDiameter; }
        }

        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
	        if (Visible)
	        {
                SizeF size = new SizeF(m_solderDotDiameter, m_solderDotDiameter);
                float halfSize = m_solderDotDiameter / 2;

                // Needs at least one point; with a single point, both dots land on it.
                PointF firstPt = Points[0];
                PointF lastPt = Points[Points.Length - 1];

                if (m_isEndPt1Wire)
		        {
                    // Half the diameter is subtracted to centre the dot. For example, diameter 3
                    // at (10, 20) gives a 3 by 3 box starting at (8.5, 18.5).
                    PointF loc = new PointF(firstPt.X - halfSize, firstPt.Y - halfSize);
                    RectangleF bnds = new RectangleF(loc, size);
                    e.Graphics.FillEllipse(style.Outline.Brush, bnds);

		        }
                if (m_isEndPt2Wire)
                {
                    PointF loc = new PointF(lastPt.X - halfSize, lastPt.Y - halfSize);
                    RectangleF bnds = new RectangleF(loc, size);
                    e.Graphics.FillEllipse(style.Outline.Brush, bnds);
                }

                // Drawn after the dots, so the line lies on top of them.
                base.pvt_Draw(e, style);
	        }
        }
    }
}
