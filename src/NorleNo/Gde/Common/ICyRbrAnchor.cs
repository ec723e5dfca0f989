using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// One end of a rubber-band connection: where it is now (following a move preview), the shape
    /// it belongs to (null for a fixed point) and the router obstacle it sits on.
    /// </summary>
    public interface ICyRbrAnchor
    {
        CyShape Parent { get; }
        CyVertex CurrentLocation { get; }
        uint ObstacleId { get; set; }
    }
}
