/*
 * Declares CyElabSchematicTerm, an empty public class with no fields, state or behavior.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyElabSchematicTerm
    {
    }
}
