/*
 * A special tab's position: None, or at the Beginning or the End.
 */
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
    public enum CySpecialTabLocation
    {
        None,
        Beginning,
        End,
    }
}
