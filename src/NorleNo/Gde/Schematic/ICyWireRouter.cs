using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Gde.Schematic
{
    /// <summary>
    /// Finds the path of a wire being drawn between two points, around what constrains it.
    /// </summary>
    public interface ICyWireRouter
    {
        CyErr SetConstraint(CySchematic schematic);
        List<PointF> GetRoute(PointF source, PointF destination);
        CyErr AddConstraint(CyShape shape);
        CyErr RemoveConstraint(CyShape shape);
        CyErr SetInitialBias(CyBias initialBias);
    }
}
