using System;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Sets how much of a project goes into an archive.
    /// </summary>
    public enum CyAutoPmArchiveLevel
    {
        Minimal,
        Complete
    }

    public enum CyAutoPmLibTplConfig
    {
        /// <summary>
        /// Both means Debug and Release together.
        /// </summary>
        Debug,
        Release,
        Both,
        Disabled
    }

    public enum CyAutoPmLibTplToolchain
    {
        /// <summary>
        /// Every name except Keil is a tool prefix followed by a core name, for example GCCCM4.
        /// </summary>
        Keil,
        GCCCM0,
        MDKCM0,
        IARCM0,
        GCCCM0P,
        MDKCM0P,
        IARCM0P,
        GCCCM3,
        MDKCM3,
        IARCM3,
        GCCCM4,
        MDKCM4,
        IARCM4,
        GCCCM7,
        MDKCM7,
        IARCM7
    }

    public enum CyAutoPmNewPrjProjectTemplate
    {
        PRE_POPULATED,
        MY_TEMPLATES,
        EMPTY
    }

    public enum CyAutoPmNewPrjTemplateVariety
    {
        DESIGN,
        LIBRARY,
        WORKSPACE,
        STARTER_DESIGN
    }

    /// <summary>
    /// The value types a resource setting can hold.
    /// </summary>
    public enum CyAutoPmRscValueType
    {
        Bool,
        Int,
        UInt,
        Double,
        String
    }

    /// <summary>
    /// Each library entry matches a toolchain in CyAutoPmLibTplToolchain with Library added, for
    /// example GCCCM4Library.
    /// </summary>
    public enum CyAutoPmTplType
    {
        Text,
        Keil8051Assembly,
        GnuArmAssembly,
        RealViewArmAssembly,
        IarArmAssembly,
        ApiC,
        ApiHeader,
        Html,
        CSharp,
        Resx,
        Verilog,
        Reentrancy,
        Documentation,
        Control,
        Exclude,
        DmaCapability,
        TunerDll,
        DesignWideResource,
        Symbol,
        SymbolWizard,
        Schematic,
        UDB,
        Misc,
        SchematicMacro,
        DebugXml,
        KeilLibrary,
        MDKCM0Library,
        GCCCM0Library,
        IARCM0Library,
        MDKCM0PLibrary,
        GCCCM0PLibrary,
        IARCM0PLibrary,
        MDKCM3Library,
        GCCCM3Library,
        IARCM3Library,
        MDKCM4Library,
        GCCCM4Library,
        IARCM4Library,
        MDKCM7Library,
        GCCCM7Library,
        IARCM7Library,
        /// <summary>
        /// Unknown is the fallback type and comes last.
        /// </summary>
        Unknown
    }
}
