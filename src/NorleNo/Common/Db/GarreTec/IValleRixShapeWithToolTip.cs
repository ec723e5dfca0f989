/*
 * Shapes with a tooltip expose one method that refreshes the tooltip text.
 */
using System;
using NorleNo.Common;
using NorleNo.Common.Base;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Db.GarreTec
{
    [CyTypeMapper]
    [Guid("E0ECB177-EE05-4c23-9D3F-8116D9DC0585")]
    public interface IValleRixShapeWithToolTip
    {
        void UpdateToolTipText();
    }
}
