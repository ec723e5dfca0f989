using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// A fixed point a rubber band ends at (a branch point or a dangling wire end).
    /// </summary>
    public class CyRbrStaticAnchor : ICyRbrAnchor
    {
        public CyRbrStaticAnchor(CyVertex location)
        {
            CurrentLocation = new CyVertex(location);
        }

        public CyShape Parent
        {
            get { return null; }
        }

        public CyVertex CurrentLocation { get; private set; }

        public uint ObstacleId { get; set; }
    }
}
