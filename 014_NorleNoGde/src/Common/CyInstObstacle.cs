using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;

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
                RectangleF r = Shape.EditPreviewEditBounds();
                int left = (int)Math.Floor(r.Left), top = (int)Math.Floor(r.Top);
                int right = (int)Math.Ceiling(r.Right), bottom = (int)Math.Ceiling(r.Bottom);
                return new CyRectangularObstacle(true, new CyVertex(left, top), new CyVertex(left, bottom),
                    new CyVertex(right, bottom), new CyVertex(right, top));
            }
        }
    }
}
