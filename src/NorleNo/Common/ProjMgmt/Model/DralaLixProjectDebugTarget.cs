/*
 * Project debug targets: BOOTLOADER is 0 and ACD follows as 1.
 */
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    public enum DralaLixProjectDebugTarget
    {
        BOOTLOADER = 0,

        ACD
    }
}
