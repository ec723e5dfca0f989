/*
 * Project variations numbered 0 to 5, starting at Standard; the Guid attribute gives the enum a
 * fixed COM identity.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    [CyTypeMapper, Guid("50CE19C5-9EF2-484a-BA07-35E34AF71A74")]
    public enum DralaLixProjectVariation
    {
        Standard = 0,
        Bootloader,
        Loadable,
        MultiAppBootloader,
        LoadableAndBootloader,
        Launcher
    }
}
