/*
 * Declares enumerations for project-management options: base toolchains, component item groups,
 * target IDEs and host operating systems. None has explicit values, so each follows declaration
 * order from zero.
 */
namespace NorleNo.Common.ProjMgmt
{
    internal enum CyBaseToolchain
    {
        C51,
        MDK,
        GCC,
        IAR
    }

    public enum CyComponentItemGroup
    {
        Symbol,
        Api,
        Implementation,
        Library,
        Misc,
        None,
        Customizer,
        LibFile
    }

    public enum CyIDE
    {
        uVision,
        uVisionSoftwarePack,
        Eclipse,
        EWA,
        Makefile,
        CmsisPack
    }

    public enum CyOS
    {
        Windows,
        Linux,
        MacOS
    }
}
