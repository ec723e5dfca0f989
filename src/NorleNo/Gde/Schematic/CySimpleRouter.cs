/*
 * Routes a wire between two points, either as one straight segment or as an L of two orthogonal
 * segments whose corner is chosen by the bias set through SetInitialBias; the constraint methods
 * accept their input but change nothing.
 */
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Schematic
{
    public class CySimpleRouter : ICyWireRouter
    {
        /// <summary>
        /// The default BIASY puts the corner at (source.X, destination.Y), so the wire runs
        /// vertically first.
        /// </summary>
        private CyBias m_bias = CyBias.BIASY;

        public CyErr SetConstraint(CySchematic schematic)
        {
            return CyErr.Ok;
        }

        public List<PointF> GetRoute(PointF source, PointF destination)
        {
            List<PointF> points = new List<PointF>();

            // Points that share an X or a Y need no corner.
            if (source.X == destination.X || source.Y == destination.Y)
            {
                points.Add(source);
                points.Add(destination);
            }
            else
            {
                PointF midPoint;
                if (m_bias == CyBias.BIASX)
                {
                    // For example, (0,0) to (10,5) turns at (10,0) and runs horizontally first.
                    midPoint = new PointF(destination.X, source.Y);
                }
                else
                {
                    midPoint = new PointF(source.X, destination.Y);
                }
                points.Add(source);
                points.Add(midPoint);
                points.Add(destination);
            }
            // The source is dropped so the result holds only the new points; UpdateRoute appends
            // them after the last fixed point, which is the source.
            points.RemoveAt(0);
            return points;
        }

        public CyErr AddConstraint(CyShape shape)
        {
            return CyErr.Ok;
        }

        public CyErr RemoveConstraint(CyShape shape)
        {
            return CyErr.Ok;
        }

        public CyErr SetInitialBias(CyBias initialBias)
        {
            m_bias = initialBias;
            return CyErr.Ok;
        }
    }
}
