using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using NorleNo.Gde.Common;

namespace NorleNo.Gde.Schematic
{
    public enum CyWireToolState
    {
        /// <summary>No wire started.</summary>
        Initial,
        /// <summary>A wire is being drawn.</summary>
        Started,
        /// <summary>The wire ended on a connection point.</summary>
        Completed,
        /// <summary>The wire was ended by the user away from a connection point.</summary>
        Forced,
    }
}
