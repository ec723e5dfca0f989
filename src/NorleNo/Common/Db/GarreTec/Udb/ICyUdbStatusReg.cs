using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// What is pushed into and pulled out of a status register (the register, its shape, its dialog).
    /// </summary>
    public interface ICyUdbStatusReg : ICyUdbCtrlStatReg<CyUdbStatusBit>
    {
    }
}
