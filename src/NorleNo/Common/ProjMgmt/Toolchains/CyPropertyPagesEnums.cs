using System;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// This enum represents the different settings pages in a project
    /// which can have more than one setting page.
    /// </summary>
    [Flags]
    public enum CyPropertyPagesEnums
    {
        /// <summary>
        /// None is 0x01, not zero, so it is a set bit; test it like any other flag.
        /// </summary>
        None = 0x01,
        Customizer = 0x02,
        CodeGen = 0x04,
        Asm = 0x08,
        Compile = 0x10,
        LibGen = 0x20,
        Link = 0x40,
        Debug = 0x80,
        UserCommands = 0x100,
        PDL = 0x200,
        /// <summary>
        /// TargetIdes, 0x400, is the highest page bit.
        /// </summary>
        TargetIdes = 0x400
    }
}
