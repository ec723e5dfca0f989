using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// A wire that stays where it is while others are routed; routes of other nets may cross it
    /// (a soft obstacle carrying the wire's net name).
    /// </summary>
    public class CyWireObstacle
    {
        private static int s_nextId;

        public CyWireObstacle(CyWireShape wire)
        {
            Parent = wire;
            UniqueId = NextUniqueId();
        }

        internal static uint NextUniqueId()
        {
            return (uint)System.Threading.Interlocked.Increment(ref s_nextId);
        }

        public CyWireShape Parent { get; private set; }

        public uint UniqueId { get; private set; }

        public CyLineObstacle Obstacle
        {
            get
            {
                var obstacle = new CyLineObstacle(false, new CyVertex(Parent.Point1), new CyVertex(Parent.Point2));
                obstacle.SignalName = Parent.EffectiveName;
                return obstacle;
            }
        }
    }
}
