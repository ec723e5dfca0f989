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
    /// <summary>
    /// What the undo helpers need of a document: make a sheet active with a selection, and read
    /// the selection of a sheet.
    /// </summary>
    public interface IValleRixDocument
    {
        void SetActive(CySheet sheet, List<string> shapeNamesToSelect);
        List<string> GetSelectedShapeIds(CySheet sheet);
    }
}
