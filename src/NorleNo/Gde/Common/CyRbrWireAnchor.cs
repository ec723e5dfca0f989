using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Gde.Common
{
    /// <summary>Which end of a wire an anchor stands for.</summary>
    public enum CyPointNumber
    {
        POINT_1,
        POINT_2,
    }

    /// <summary>
    /// One end of a wire. The two ends of a wire point at each other through OtherEnd.
    /// </summary>
    public class CyRbrWireAnchor : ICyRbrMovableAnchor
    {
        /// <summary>Anchor positions handed to the router are snapped to this pitch (as terminals are).</summary>
        private const float GRID_SIZE = 6f;

        private readonly CyWireShape m_wire;
        private readonly CyPointNumber m_point;

        public CyRbrWireAnchor(CyWireShape wire, CyPointNumber point)
        {
            m_wire = wire;
            m_point = point;
            StartingLocation = new CyVertex(Point);
        }

        private PointF Point
        {
            get { return m_point == CyPointNumber.POINT_1 ? m_wire.Point1 : m_wire.Point2; }
        }

        public CyRbrWireAnchor OtherEnd { get; set; }

        /// <summary>Whether the user gave the wire a name (then its net name must be kept).</summary>
        public bool HasName
        {
            get { return m_wire.UserName != null && !m_wire.UserName.IsUnnamed; }
        }

        public CyShape Shape
        {
            get { return m_wire; }
        }

        public CyShape Parent
        {
            get { return m_wire; }
        }

        public bool Visited { get; set; }

        public bool Selected
        {
            get { return m_wire.Selected; }
        }

        public bool NeedsSelection { get; set; }

        public CyVertex StartingLocation { get; private set; }

        /// <summary>
        /// The end where the move preview puts it (a selected wire moves with the selection).
        /// </summary>
        public CyVertex CurrentLocation
        {
            get
            {
                PointF p = Point;
                RectangleF moved = m_wire.PreviewEditRectangle(new RectangleF(p, new SizeF(1f, 1f)));
                var vertex = new CyVertex(CyGfxMethods.GetNearestGridPoint(GRID_SIZE, moved.Location))
                {
                    SignalName = m_wire.EffectiveName,
                };
                return vertex;
            }
        }

        public uint ObstacleId { get; set; }
    }
}
