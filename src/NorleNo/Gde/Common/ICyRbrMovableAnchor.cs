using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// An anchor on a shape of the canvas (a terminal or a wire end), visited by the traversals of
    /// CyRbrSchematicParser.
    /// </summary>
    public interface ICyRbrMovableAnchor : ICyRbrAnchor
    {
        CyShape Shape { get; }
        bool Visited { get; set; }
        bool Selected { get; }
        bool NeedsSelection { get; }
        CyVertex StartingLocation { get; }
    }
}
