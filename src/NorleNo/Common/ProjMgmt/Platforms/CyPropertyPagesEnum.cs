/*
 * Property page flags, one bit each from CodeGen (1) to Debug (128). None is its own bit, 32, not
 * zero.
 */
using System;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    [Flags]
    public enum CyPropertyPagesEnum
    {
        CodeGen = 1,
        Compile = 2,
        Link = 4,
        LibGen = 8,
        Asm = 16,
        None = 32,
        Customizer = 64,
		Debug = 128
    }
}
