using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using CyRubberBandRouter = NorleNo.Common.Base.RubberBandRouter.CyRubberBandRouter;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// A shape the router must route around (an instance, a sheet connector or a top-level
    /// terminal), at the place the move preview shows it.
    /// </summary>
    public class CyInstObstacle
    {
        public CyInstObstacle(CyShape shape)
        {
            Shape = shape;
            UniqueId = CyWireObstacle.NextUniqueId();
        }

        public CyShape Shape { get; private set; }

        /// <summary>The id of this obstacle in the editor's tables (never 0, which means no obstacle).</summary>
        public uint UniqueId { get; private set; }

        public CyRectangularObstacle Obstacle
        {
            get
            {
                // The corners lie on the router's grid (it refuses any other obstacle), the
                // nearest grid lines, so pin ends on the edges stay there.
                RectangleF r = Shape.EditPreviewEditBounds();
                const int g = CyRubberBandRouter.GRID_UNIT;
                int left = (int)Math.Round(r.Left / g) * g, top = (int)Math.Round(r.Top / g) * g;
                int right = (int)Math.Round(r.Right / g) * g, bottom = (int)Math.Round(r.Bottom / g) * g;
                return new CyRectangularObstacle(true, new CyVertex(left, top), new CyVertex(left, bottom),
                    new CyVertex(right, bottom), new CyVertex(right, top));
            }
        }
    }
}
