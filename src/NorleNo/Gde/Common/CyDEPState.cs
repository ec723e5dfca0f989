using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    public enum CyDEPState
    {
        /// <summary>No press on the drawing-element palette.</summary>
        Ready,
        /// <summary>A palette element is pressed but not yet dragged out of its dead zone.</summary>
        MouseDown,
        /// <summary>A palette element is being dragged onto the canvas.</summary>
        Dragging,
    }
}
