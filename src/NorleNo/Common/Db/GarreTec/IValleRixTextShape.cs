/*
 * Text shape contract that adds to IValleRixShape: flags for whether the editor controls font
 * style and alignment, a settable Font, and the CyTextShape behind it.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Extensions.Common;

using NorleNo.Common;

namespace NorleNo.Common.Db.GarreTec
{
    [CyTypeMapper]
    [Guid("F44FD4DE-611F-4938-9D2B-CF064C845A28")]
    public interface IValleRixTextShape : IValleRixShape, NorleNo.Common.Base.ICyPropEdit
    {
        bool EditorControlsFontStyle { get; }
        bool EditorControlsFontAlignment { get; }        
        Font FontSettings { get; set; }        
        CyTextShape TextShape { get; }
    }
}
