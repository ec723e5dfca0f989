using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// A connection the router must draw while shapes move: from Start to End, as a wire of the
    /// given name.
    /// </summary>
    public class CyRbrAnchorPointPair
    {
        public CyRbrAnchorPointPair(ICyRbrAnchor start, ICyRbrAnchor end, string wireName)
        {
            Start = start;
            End = end;
            WireName = wireName ?? string.Empty;
        }

        public ICyRbrAnchor Start { get; private set; }
        public ICyRbrAnchor End { get; private set; }
        public string WireName { get; private set; }

        /// <summary>
        /// The current locations of both ends, marked as start and end for the router.
        /// </summary>
        public KeyValuePair<CyVertex, CyVertex> StartEnd
        {
            get
            {
                CyVertex start = Start.CurrentLocation;
                CyVertex end = End.CurrentLocation;
                start.IsStart = true;
                end.IsEnd = true;
                return new KeyValuePair<CyVertex, CyVertex>(start, end);
            }
        }
    }
}
