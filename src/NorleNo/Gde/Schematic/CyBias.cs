/*
 * Names which axis a route is laid along first, X or Y. The enum declares just these two choices
 * and no other members.
 */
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
    public enum CyBias
    {
        /// <summary>Route along X first.</summary>
        BIASX,
        /// <summary>Route along Y first.</summary>
        BIASY,
    }
}
