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
    public enum CyAddElementsMode
    {
        /// <summary>The tool adds one element and goes back to selection.</summary>
        Normal,
        /// <summary>The tool stays on after adding, to add more of the same (chosen by double click).</summary>
        Sticky,
    }
}
