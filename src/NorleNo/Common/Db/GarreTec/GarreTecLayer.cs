using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Layer of a sheet a shape is drawn on: the background (sheet template, frame) or the
    /// default layer of the design items. The value is the canvas layer key.
    /// </summary>
    [Guid("4C9E1A68-2B5D-4F73-9E08-A7C9E1B3D562")]
    [CyTypeMapper]
    public enum GarreTecLayer
    {
        Background = 0,
        Default = 1,
    }
}
