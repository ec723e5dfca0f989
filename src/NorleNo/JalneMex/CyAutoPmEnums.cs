/*
 * Enumerations for archiving projects, configuring library templates and their toolchains,
 * creating new projects, typing resource values and sorting template files into kinds. Most enums
 * also have alias members that reuse an existing value, so an alias and its target are the same
 * integer and compare equal. Because of that, a switch cannot have case labels for both an alias
 * and its target, and turning a shared value back into text may give any of the names that carry
 * it. Values are implicit unless marked, so inserting a member shifts every implicit member after
 * it.
 */
using System;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Sets how much of a project goes into an archive.
    /// </summary>
    public enum CyAutoPmArchiveLevel
    {
        /// <summary>
        /// Typical below is an alias of Minimal, so both are 0 and only Complete, at 1, is a
        /// separate level.
        /// </summary>
        Minimal,
        Complete,
        // Names other parts use for the same values.
        Typical = Minimal
    }

    public enum CyAutoPmLibTplConfig
    {
        /// <summary>
        /// Both means Debug and Release together.
        /// </summary>
        Debug,
        Release,
        Both,
        Disabled,
        // Names other parts use for the same values.
        CY_AUTO_PM_LIB_TPL_CONFIG_CONFIG_DEBUG = Debug,
        CY_AUTO_PM_LIB_TPL_CONFIG_CONFIG_RELEASE = Release,
        CY_AUTO_PM_LIB_TPL_CONFIG_CONFIG_BOTH = Both,
        /// <summary>
        /// Values run Debug 0, Release 1, Both 2 and Disabled 3, and Invalid shares 3, so a stored
        /// 3 cannot tell a disabled configuration from an invalid one.
        /// </summary>
        Invalid = Disabled
    }

    public enum CyAutoPmLibTplToolchain
    {
        /// <summary>
        /// Every name except Keil is a tool prefix followed by a core name, for example GCCCM4.
        /// </summary>
        Keil,
        /// <summary>
        /// Implicit values run from Keil 0 to IARCM7 15, with the tools ordered GCC, MDK, IAR for
        /// each core.
        /// </summary>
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
        /// <summary>
        /// IARCM7 is 15 and TunerV3 below is set to 16, so any member inserted above this line
        /// pushes IARCM7 to 16, the same value as TunerV3.
        /// </summary>
        IARCM7,
        // Configuration files of component libraries, named by the tool that reads them.
        TunerV3 = 16,
        GaldeniaPrivoNoIspXml = 17,
        GaldeniaPrivoNoIsp = 18,
        TinyProg = 19,
        Alias = 20,
        TunerV2 = 21,
        TunerAbiDesign = 22,
        Stimulus = 23,
        KitProg2MiscXML = 24,
        TunerSerial = 25,
        TunerSerialEx = 26,
        TunerSystemEeprom = 27,
        LibraryVendor = 28,
        DrcCustomRules = 29,
        VCD2 = 30,
        Tuner = 31
    }

    public enum CyAutoPmNewPrjProjectTemplate
    {
        PRE_POPULATED,
        MY_TEMPLATES,
        EMPTY,
        // Names other parts use for the same values.
        Prepopulated = PRE_POPULATED,
        /// <summary>
        /// Prepopulated, DefaultSchematic and Default all share 0 with PRE_POPULATED, while
        /// Scratch, EmptySchematic and Empty share 2 with EMPTY.
        /// </summary>
        DefaultSchematic = PRE_POPULATED,
        Default = PRE_POPULATED,
        MyTemplate = MY_TEMPLATES,
        Scratch = EMPTY,
        EmptySchematic = EMPTY,
        Empty = EMPTY
    }

    public enum CyAutoPmNewPrjTemplateVariety
    {
        DESIGN,
        LIBRARY,
        WORKSPACE,
        STARTER_DESIGN,
        // Names other parts use for the same values.
        Default = DESIGN,
        /// <summary>
        /// Default and PRIVONO_APPLICATION both equal DESIGN, which is 0; WORKSPACE, at 2, is the
        /// only member with no alias.
        /// </summary>
        PRIVONO_APPLICATION = DESIGN,
        Library = LIBRARY,
        StarterTemplate = STARTER_DESIGN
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
        String,
        // Names other parts use for the same values.
        CYRV_BOOLEAN = Bool,
        CYRV_INT = Int,
        CYRV_UINT = UInt,
        CYRV_DOUBLE = Double,
        CYRV_STRING = String
    }

    /// <summary>
    /// Each library entry matches a toolchain in CyAutoPmLibTplToolchain with Library added, for
    /// example GCCCM4Library.
    /// </summary>
    public enum CyAutoPmTplType
    {
        /// <summary>
        /// Implicit values run from Text 0 to Unknown 41; for example ApiC is 5, TunerDll 16 and
        /// KeilLibrary 25.
        /// </summary>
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
        /// <summary>
        /// Library types go MDK, GCC, IAR for each core, unlike the GCC, MDK, IAR order in
        /// CyAutoPmLibTplToolchain, so the two enums cannot be matched by number: GCCCM0 is 1 while
        /// GCCCM0Library is 27.
        /// </summary>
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
        Unknown,
        // Template kinds of their own, then names other parts use for the kinds above.
        IAR8051C = 42,
        VerilogTestbench = 43,
        ExDevCtrlFile = 44,
        DmaCaptureDLLProj = 45,
        /// <summary>
        /// TunerDLLProj reuses TunerDll, which is 16, instead of taking 46, so no member carries 46
        /// and the explicit numbers jump from 45 to 47.
        /// </summary>
        TunerDLLProj = TunerDll,
        TunerXGen5V3Config = 47,
        GaldeniaPrivoNoIspXmlConfig = 48,
        GaldeniaPrivoNoIspConfig = 49,
        ProgrammerXMLFile = 50,
        AliasConfigurationFile = 51,
        TunerXGen5V2Config = 52,
        TunerXGenAbidesignConfig = 53,
        StimSequenceConfig = 54,
        Kitprog2MiscXML = 55,
        TunerXGenOspreyConfig = 56,
        TunerXGenOspreyConfigEx = 57,
        TunerXGen5V3SysCfg = 58,
        DrcCapturesVendor = 59,
        DrcCustomRulesVendor = 60,
        VirtualHardware = 61,
        TunerXGenConfig = 62,
        PROJECT = 63,
        /// <summary>
        /// PMTPL_COUNT is 64, one above PROJECT, so a kind added after PROJECT that takes 64 would
        /// share its value with PMTPL_COUNT.
        /// </summary>
        PMTPL_COUNT = 64,
        /// <summary>
        /// Every member from here on is an alias; for example TextFile is Misc, which is 22, and
        /// XmlFile is Text, which is 0.
        /// </summary>
        TextFile = Misc,
        Xml_File = Text,
        XmlFile = Text,
        ReFile = Reentrancy,
        HtmlFile = Html,
        Html_File = Html,
        DocFile = Documentation,
        DOC_CHM = Documentation,
        Userdoc = Documentation,
        C_File = ApiC,
        CSourceFile = ApiC,
        CY_AUTO_PM_TPL_TYPE_SOURCE_C = ApiC,
        APIC = ApiC,
        API_C = ApiC,
        CHeaderFile = ApiHeader,
        Header_File = ApiHeader,
        CY_AUTO_PM_TPL_TYPE_HEADER = ApiHeader,
        APIH = ApiHeader,
        API_H = ApiHeader,
        Keil_8051_File = Keil8051Assembly,
        Keil8051Asm = Keil8051Assembly,
        KEIL_ASM = Keil8051Assembly,
        AsmSourceFile8051 = Keil8051Assembly,
        CY_AUTO_PM_TPL_TYPE_ASM_8051_PK51 = Keil8051Assembly,
        GNU_ARM_Assembler_File = GnuArmAssembly,
        GNUArmAsm = GnuArmAssembly,
        GNU_ARM_AS = GnuArmAssembly,
        AsmSourceFileArmGnuc = GnuArmAssembly,
        CY_AUTO_PM_TPL_TYPE_ASM_ARM_GCC = GnuArmAssembly,
        RV_ARM_Assembler_File = RealViewArmAssembly,
        RVArmAsm = RealViewArmAssembly,
        RVCT_ARM_AS = RealViewArmAssembly,
        AsmSourceFileArmMdk = RealViewArmAssembly,
        CY_AUTO_PM_TPL_TYPE_ASM_ARM_MDK = RealViewArmAssembly,
        CY_AUTO_PM_TPL_TYPE_ASM_ARM_IAR = IarArmAssembly,
        /// <summary>
        /// IAR8051Asm equals IarArmAssembly, which is 4, not Keil8051Assembly, which is 1.
        /// </summary>
        IAR8051Asm = IarArmAssembly,
        CSharpFile = CSharp,
        CS_DESIGNER = CSharp,
        Customizer_File = CSharp,
        RESXFile = Resx,
        Resx_File = Resx,
        CS_RESX_DESIGNER = Resx,
        CustomizerResxFile = Resx,
        VERILOG = Verilog,
        VerilogSource = Verilog,
        VerilogComponentFile = Verilog,
        LogicSupplementalFile = Verilog,
        ControlFile = Control,
        Control_File = Control,
        FRMWR_CTRL = Control,
        ExcludeFile = Exclude,
        FRMWR_EXCL = Exclude,
        DMA_CAP = DmaCapability,
        DmaCapabilityFile = DmaCapability,
        DMA_Capability_File = DmaCapability,
        TUNER_DLL = TunerDll,
        DwrFile = DesignWideResource,
        SYMBOL = Symbol,
        EmptySymbol = Symbol,
        DISPLAYWIZARD = SymbolWizard,
        SYMBOL_MACRO = SymbolWizard,
        SCHEMATIC = Schematic,
        SCH_MODE = Schematic,
        /// <summary>
        /// Here Empty means Schematic, which is 20, unlike Empty in CyAutoPmNewPrjProjectTemplate,
        /// which is EMPTY at 2.
        /// </summary>
        Empty = Schematic,
        UdbDocument = UDB,
        MISC = Misc,
        Advanced_File = Misc,
        SCHEMATIC_MACRO = SchematicMacro,
        DebugXML = DebugXml,
        LAYOUT = DebugXml,
        CY_AUTO_PM_TPL_TYPE_LIB_8051_PK51_MLIB = KeilLibrary,
        LibFile8051 = KeilLibrary,
        /// <summary>
        /// Both INVALID names share 41 with Unknown.
        /// </summary>
        INVALID = Unknown,
        CY_AUTO_PM_TPL_TYPE_INVALID = Unknown,
        LibFileArmGnucM0 = GCCCM0Library,
        LibFileArmIarM0 = IARCM0Library,
        LibFileArmMdkM0 = MDKCM0Library,
        LibFileArmGnucM0P = GCCCM0PLibrary,
        LibFileArmIarM0P = IARCM0PLibrary,
        LibFileArmMdkM0P = MDKCM0PLibrary,
        LibFileArmGnucM3 = GCCCM3Library,
        LibFileArmIarM3 = IARCM3Library,
        LibFileArmMdkM3 = MDKCM3Library,
        LibFileArmGnucM4 = GCCCM4Library,
        LibFileArmIarM4 = IARCM4Library,
        LibFileArmMdkM4 = MDKCM4Library,
        LibFileArmGnucM7 = GCCCM7Library,
        LibFileArmIarM7 = IARCM7Library,
        LibFileArmMdkM7 = MDKCM7Library,
        /// <summary>
        /// These names map to fixed cores: the ARM forms go to CM3, ARM with _MD to CM0, ARM with
        /// _MDP to CM0P, the PRS forms to CM4 and PRS with _MD to CM7.
        /// </summary>
        CY_AUTO_PM_TPL_TYPE_LIB_ARM_MDK = MDKCM3Library,
        CY_AUTO_PM_TPL_TYPE_LIB_ARM_GCC = GCCCM3Library,
        CY_AUTO_PM_TPL_TYPE_LIB_ARM_IAR = IARCM3Library,
        CY_AUTO_PM_TPL_TYPE_LIB_ARM_MDK_MD = MDKCM0Library,
        CY_AUTO_PM_TPL_TYPE_LIB_ARM_GCC_MD = GCCCM0Library,
        CY_AUTO_PM_TPL_TYPE_LIB_ARM_IAR_MD = IARCM0Library,
        CY_AUTO_PM_TPL_TYPE_LIB_ARM_MDK_MDP = MDKCM0PLibrary,
        CY_AUTO_PM_TPL_TYPE_LIB_ARM_GCC_MDP = GCCCM0PLibrary,
        CY_AUTO_PM_TPL_TYPE_LIB_ARM_IAR_MDP = IARCM0PLibrary,
        CY_AUTO_PM_TPL_TYPE_LIB_PRS_MDK = MDKCM4Library,
        CY_AUTO_PM_TPL_TYPE_LIB_PRS_GCC = GCCCM4Library,
        CY_AUTO_PM_TPL_TYPE_LIB_PRS_IAR = IARCM4Library,
        CY_AUTO_PM_TPL_TYPE_LIB_PRS_MDK_MD = MDKCM7Library,
        CY_AUTO_PM_TPL_TYPE_LIB_PRS_GCC_MD = GCCCM7Library,
        CY_AUTO_PM_TPL_TYPE_LIB_PRS_IAR_MD = IARCM7Library
    }
}
