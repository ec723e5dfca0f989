using System.IO;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a new Assembly file has to be added into a component.
    /// </summary>
    public class CyAutoPmNewGnuArmAsmInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// The default item name is derived by swapping the component name's extension for this
        /// one; a component named "UART" yields "UART.s", and "UART.v1" yields "UART.s", not
        /// "UART.v1.s".
        /// </summary>
        private const string EXT = ".s";

        /// <summary>
        /// Only this overload derives the item name; every other overload passes the caller's
        /// itemName through unchanged, with no extension added.
        /// </summary>
        public CyAutoPmNewGnuArmAsmInfo(string componentName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.GnuArmAssembly)
        {

        }

        public CyAutoPmNewGnuArmAsmInfo(string componentName, string itemName) :
            base(componentName, itemName, null, null, null, null, CyAutoPmTplType.GnuArmAssembly)
        {

        }

        /// <summary>
        /// A null arch, family or partNumber is passed down as is; the shorter overloads always
        /// pass all three as null.
        /// </summary>
        public CyAutoPmNewGnuArmAsmInfo(string componentName, string itemName, string arch, string family, string partNumber) :
            base(componentName, itemName, arch, family, partNumber, null, CyAutoPmTplType.GnuArmAssembly)
        {

        }

        /// <summary>
        /// srcCanonicalName is the only optional value set here; arch, family and partNumber are
        /// left null.
        /// </summary>
        public CyAutoPmNewGnuArmAsmInfo(string componentName, string itemName, string srcCanonicalName) :
            base(componentName, itemName, null, null, null, srcCanonicalName, CyAutoPmTplType.GnuArmAssembly)
        {

        }

        public CyAutoPmNewGnuArmAsmInfo(string componentName, string itemName, string arch, string family, string partNumber, string srcCanonicalName) :
            base(componentName, itemName, arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.GnuArmAssembly)
        {

        }

    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a new Assembly file has to be added into a component.
    /// </summary>
    public class CyAutoPmNewRvArmAsmInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// Same derivation as the GNU variant: Path.ChangeExtension replaces everything after the
        /// last dot of the component name with ".s".
        /// </summary>
        private const string EXT = ".s";

        /// <summary>
        /// Differs from the GNU assembly class only in the template type passed to the base, so
        /// both produce the same default file name for the same component.
        /// </summary>
        public CyAutoPmNewRvArmAsmInfo(string componentName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.RealViewArmAssembly)
        {

        }

        public CyAutoPmNewRvArmAsmInfo(string componentName, string itemName) :
            base(componentName, itemName, null, null, null, null, CyAutoPmTplType.RealViewArmAssembly)
        {

        }

        public CyAutoPmNewRvArmAsmInfo(string componentName, string itemName, string arch, string family, string partNumber) :
            base(componentName, itemName, arch, family, partNumber, null, CyAutoPmTplType.RealViewArmAssembly)
        {

        }

        public CyAutoPmNewRvArmAsmInfo(string componentName, string itemName, string srcCanonicalName) :
            base(componentName, itemName, null, null, null, srcCanonicalName, CyAutoPmTplType.RealViewArmAssembly)
        {

        }

        public CyAutoPmNewRvArmAsmInfo(string componentName, string itemName, string arch, string family, string partNumber, string srcCanonicalName) :
            base(componentName, itemName, arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.RealViewArmAssembly)
        {

        }

    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a new API C file has to be added into a component.
    /// </summary>
    public class CyAutoPmNewApiCInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// Path.ChangeExtension turns "ADC" into "ADC.c"; a null componentName yields a null item
        /// name rather than an exception.
        /// </summary>
        private const string EXT = ".c";

        /// <summary>
        /// Only this overload derives the name from the component; the others take itemName
        /// verbatim.
        /// </summary>
        public CyAutoPmNewApiCInfo(string componentName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.ApiC)
        {

        }

        public CyAutoPmNewApiCInfo(string componentName, string itemName) :
            base(componentName, itemName, null, null, null, null, CyAutoPmTplType.ApiC)
        {

        }

        public CyAutoPmNewApiCInfo(string componentName, string itemName, string arch, string family, string partNumber) :
            base(componentName, itemName, arch, family, partNumber, null, CyAutoPmTplType.ApiC)
        {

        }


        public CyAutoPmNewApiCInfo(string componentName, string itemName, string srcCanonicalName) :
            base(componentName, itemName, null, null, null, srcCanonicalName, CyAutoPmTplType.ApiC)
        {

        }

        public CyAutoPmNewApiCInfo(string componentName, string itemName, string arch, string family, string partNumber, string srcCanonicalName) :
            base(componentName, itemName, arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.ApiC)
        {

        }

    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a new API header has to be added into a component.
    /// </summary>
    public class CyAutoPmNewApiHInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// Path.ChangeExtension turns "ADC" into "ADC.h", so the default header and default C file
        /// of one component share a base name.
        /// </summary>
        private const string EXT = ".h";

        /// <summary>
        /// Derives the item name from the component; all other overloads use the caller's itemName.
        /// </summary>
        public CyAutoPmNewApiHInfo(string componentName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.ApiHeader)
        {

        }

        public CyAutoPmNewApiHInfo(string componentName, string itemName) :
            base(componentName, itemName, null, null, null, null, CyAutoPmTplType.ApiHeader)
        {
        }

        public CyAutoPmNewApiHInfo(string componentName, string itemName, string arch, string family, string partNumber) :
            base(componentName, itemName, arch, family, partNumber, null, CyAutoPmTplType.ApiHeader)
        {

        }

        public CyAutoPmNewApiHInfo(string componentName, string itemName, string srcCanonicalName) :
            base(componentName, itemName, null, null, null, srcCanonicalName, CyAutoPmTplType.ApiHeader)
        {

        }

        public CyAutoPmNewApiHInfo(string componentName, string itemName, string arch, string family, string partNumber, string srcCanonicalName) :
            base(componentName, itemName, arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.ApiHeader)
        {

        }

    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a new CS file has to be added into a component.
    /// </summary>
    public class CyAutoPmNewCSharpInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// Path.ChangeExtension turns "ADC" into "ADC.cs".
        /// </summary>
        private const string EXT = ".cs";

        /// <summary>
        /// Only this overload derives the item name; the others pass itemName through unchanged.
        /// </summary>
        public CyAutoPmNewCSharpInfo(string componentName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.CSharp)
        {

        }

        public CyAutoPmNewCSharpInfo(string componentName, string itemName) :
            base(componentName, itemName, null, null, null, null, CyAutoPmTplType.CSharp)
        {

        }

        public CyAutoPmNewCSharpInfo(string componentName, string itemName, string arch, string family, string partNumber) :
            base(componentName, itemName, arch, family, partNumber, null, CyAutoPmTplType.CSharp)
        {

        }

        public CyAutoPmNewCSharpInfo(string componentName, string itemName, string srcCanonicalName) :
            base(componentName, itemName, null, null, null, srcCanonicalName, CyAutoPmTplType.CSharp)
        {

        }

        public CyAutoPmNewCSharpInfo(string componentName, string itemName, string arch, string family, string partNumber, string srcCanonicalName) :
            base(componentName, itemName, arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.CSharp)
        {

        }
    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a new control file has to be added into a component.
    /// </summary>
    public class CyAutoPmNewControlInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// There is no itemName parameter: the name is always derived from the component name,
        /// which matches HasFixedName returning true.
        /// </summary>
        private const string EXT = ".ctl";

        /// <summary>
        /// Chains to the five-argument overload so the name derivation lives in one place.
        /// </summary>
        public CyAutoPmNewControlInfo(string componentName) :
            this(componentName, null, null, null, null)
        {
        }

        public CyAutoPmNewControlInfo(string componentName, string srcCanonicalName) :
            this(componentName, null, null, null, srcCanonicalName)
        {

        }

        /// <summary>
        /// All overloads end here, so the item name is always componentName with its extension
        /// replaced by ".ctl".
        /// </summary>
        public CyAutoPmNewControlInfo(string componentName, string arch, string family, string partNumber, string srcCanonicalName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.Control)
        {
        }

        /// <summary>
        /// Always true because no constructor accepts a caller-chosen item name.
        /// </summary>
        public override bool HasFixedName
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a new debug xml file has to be added into a component.
    /// </summary>
    public class CyAutoPmNewDbgXmlInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// Every overload derives the name, so a component "ADC" always gets "ADC.cycdx".
        /// </summary>
        private const string EXT = ".cycdx";

        public CyAutoPmNewDbgXmlInfo(string componentName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.DebugXml)
        {

        }

        public CyAutoPmNewDbgXmlInfo(string componentName, string arch, string family, string partNumber) :
            base(componentName, Path.ChangeExtension(componentName, EXT), arch, family, partNumber, null, CyAutoPmTplType.DebugXml)
        {

        }

        public CyAutoPmNewDbgXmlInfo(string componentName, string srcCanonicalName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, srcCanonicalName, CyAutoPmTplType.DebugXml)
        {

        }

        public CyAutoPmNewDbgXmlInfo(string componentName, string arch, string family, string partNumber, string srcCanonicalName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.DebugXml)
        {
        }

        /// <summary>
        /// Always true; no constructor takes an itemName.
        /// </summary>
        public override bool HasFixedName
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a new DMA capability file has to be added into a component.
    /// </summary>
    public class CyAutoPmNewDmaCapInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// Every overload derives the name, so a component "ADC" always gets "ADC.cydmacap".
        /// </summary>
        private const string EXT = ".cydmacap";

        public CyAutoPmNewDmaCapInfo(string componentName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.DmaCapability)
        {

        }

        public CyAutoPmNewDmaCapInfo(string componentName, string arch, string family, string partNumber) :
            base(componentName, Path.ChangeExtension(componentName, EXT), arch, family, partNumber, null, CyAutoPmTplType.DmaCapability)
        {

        }

        public CyAutoPmNewDmaCapInfo(string componentName, string srcCanonicalName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, srcCanonicalName, CyAutoPmTplType.DmaCapability)
        {

        }

        public CyAutoPmNewDmaCapInfo(string componentName, string arch, string family, string partNumber, string srcCanonicalName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.DmaCapability)
        {
        }

        /// <summary>
        /// Always true; no constructor takes an itemName.
        /// </summary>
        public override bool HasFixedName
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a new doc file has to be added into a component.
    /// </summary>
    public class CyAutoPmNewDocInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// Only the one-argument overload derives "&lt;component&gt;.chm"; the others use itemName
        /// as given, and no overload takes arch, family or partNumber.
        /// </summary>
        private const string EXT = ".chm";

        /// <summary>
        /// Path.ChangeExtension turns "ADC" into "ADC.chm".
        /// </summary>
        public CyAutoPmNewDocInfo(string componentName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.Documentation)
        {

        }

        public CyAutoPmNewDocInfo(string componentName, string itemName) :
            base(componentName, itemName, null, null, null, null, CyAutoPmTplType.Documentation)
        {

        }

        public CyAutoPmNewDocInfo(string componentName, string itemName, string srcCanonicalName) :
            base(componentName, itemName, null, null, null, srcCanonicalName, CyAutoPmTplType.Documentation)
        {

        }
    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a new exclude file has to be added into a component.
    /// </summary>
    public class CyAutoPmNewExcludeInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// This is the whole item name, not an extension; it does not depend on the component name.
        /// </summary>
        private const string NAME = ".exclude";

        /// <summary>
        /// Unlike most item classes, arch, family and partNumber are required here;
        /// srcCanonicalName defaults to null.
        /// </summary>
        public CyAutoPmNewExcludeInfo(string componentName, string arch, string family, string partNumber) :
            this(componentName, arch, family, partNumber, null)
        {

        }

        public CyAutoPmNewExcludeInfo(string componentName, string arch, string family, string partNumber, string srcCanonicalName) :
            base(componentName, NAME, arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.Exclude)
        {
        }

        /// <summary>
        /// Always true because every instance carries the same constant name.
        /// </summary>
        public override bool HasFixedName
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a new text file has to be added into a component.
    /// </summary>
    public class CyAutoPmNewMiscInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// Path.ChangeExtension turns "ADC" into "ADC.txt" for the one-argument overload only.
        /// </summary>
        private const string EXT = ".txt";

        /// <summary>
        /// Only this overload derives the name; the others pass itemName through unchanged.
        /// </summary>
        public CyAutoPmNewMiscInfo(string componentName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.Misc)
        {

        }

        public CyAutoPmNewMiscInfo(string componentName, string itemName) :
            base(componentName, itemName, null, null, null, null, CyAutoPmTplType.Misc)
        {

        }

        public CyAutoPmNewMiscInfo(string componentName, string itemName, string arch, string family, string partNumber) :
            base(componentName, itemName, arch, family, partNumber, null, CyAutoPmTplType.Misc)
        {

        }

        public CyAutoPmNewMiscInfo(string componentName, string itemName, string srcCanonicalName) :
            base(componentName, itemName, null, null, null, srcCanonicalName, CyAutoPmTplType.Misc)
        {

        }

        public CyAutoPmNewMiscInfo(string componentName, string itemName, string arch, string family, string partNumber, string srcCanonicalName) :
            base(componentName, itemName, arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.Misc)
        {

        }
    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a new Resx file has to be added into a component.
    /// </summary>
    public class CyAutoPmNewResxInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// Path.ChangeExtension turns "ADC" into "ADC.resx" for the one-argument overload only.
        /// </summary>
        private const string EXT = ".resx";

        /// <summary>
        /// Only this overload derives the name; the others pass itemName through unchanged.
        /// </summary>
        public CyAutoPmNewResxInfo(string componentName) :
            base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.Resx)
        {

        }

        public CyAutoPmNewResxInfo(string componentName, string itemName) :
            base(componentName, itemName, null, null, null, null, CyAutoPmTplType.Resx)
        {

        }

        public CyAutoPmNewResxInfo(string componentName, string itemName, string arch, string family, string partNumber) :
            base(componentName, itemName, arch, family, partNumber, null, CyAutoPmTplType.Resx)
        {

        }


        public CyAutoPmNewResxInfo(string componentName, string itemName, string srcCanonicalName) :
            base(componentName, itemName, null, null, null, srcCanonicalName, CyAutoPmTplType.Resx)
        {

        }

        public CyAutoPmNewResxInfo(string componentName, string itemName, string arch, string family, string partNumber, string srcCanonicalName) :
            base(componentName, itemName, arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.Resx)
        {

        }
    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a new tuner.dll file has to be added into a component.
    /// </summary>
    public class CyAutoPmNewTunerDllInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// The full item name, identical for every component and not derived from componentName.
        /// </summary>
        private const string NAME = "tuner.dll";

        public CyAutoPmNewTunerDllInfo(string componentName) :
            base(componentName, NAME, null, null, null, null, CyAutoPmTplType.TunerDll)
        {

        }

        public CyAutoPmNewTunerDllInfo(string componentName, string arch, string family, string partNumber) :
            base(componentName, NAME, arch, family, partNumber, null, CyAutoPmTplType.TunerDll)
        {

        }

        public CyAutoPmNewTunerDllInfo(string componentName, string srcCanonicalName) :
            base(componentName, NAME, null, null, null, srcCanonicalName, CyAutoPmTplType.TunerDll)
        {

        }

        public CyAutoPmNewTunerDllInfo(string componentName, string arch, string family, string partNumber, string srcCanonicalName) :
            base(componentName, NAME, arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.TunerDll)
        {
        }

        /// <summary>
        /// Always true since every overload passes the constant NAME.
        /// </summary>
        public override bool HasFixedName
        {
            get
            {
                return true;
            }
        }

    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a new library file has to be added into a component.
    /// </summary>
    public class CyAutoPmNewCompLibInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// GetTemplate runs before the base constructor, so the toolchain must be resolved from the
        /// argument alone; it cannot read instance state.
        /// </summary>
        public CyAutoPmNewCompLibInfo(string componentName, string itemName, string arch, string family, string partNumber, string srcCanonicalName, CyAutoPmLibTplToolchain toolchain, CyAutoPmLibTplConfig config) :
            base(componentName, itemName, arch, family, partNumber, srcCanonicalName, GetTemplate(toolchain), config)
        {

        }

        /// <summary>
        /// Maps each toolchain to its library template. A toolchain value not listed falls to the
        /// default and silently becomes KeilLibrary instead of throwing.
        /// </summary>
        static CyAutoPmTplType GetTemplate(CyAutoPmLibTplToolchain toolchain)
        {
            // Each core family (CM0, CM0P, CM3, CM4, CM7) has one case per toolchain; a new
            // toolchain value needs its own case or it resolves to KeilLibrary.
            switch (toolchain)
            {
                case CyAutoPmLibTplToolchain.Keil:
                    return CyAutoPmTplType.KeilLibrary;

                case CyAutoPmLibTplToolchain.GCCCM0:
                    return CyAutoPmTplType.GCCCM0Library;
                case CyAutoPmLibTplToolchain.MDKCM0:
                    return CyAutoPmTplType.MDKCM0Library;
                case CyAutoPmLibTplToolchain.IARCM0:
                    return CyAutoPmTplType.IARCM0Library;

                case CyAutoPmLibTplToolchain.GCCCM0P:
                    return CyAutoPmTplType.GCCCM0PLibrary;
                case CyAutoPmLibTplToolchain.MDKCM0P:
                    return CyAutoPmTplType.MDKCM0PLibrary;
                case CyAutoPmLibTplToolchain.IARCM0P:
                    return CyAutoPmTplType.IARCM0PLibrary;

                case CyAutoPmLibTplToolchain.GCCCM3:
                    return CyAutoPmTplType.GCCCM3Library;
                case CyAutoPmLibTplToolchain.MDKCM3:
                    return CyAutoPmTplType.MDKCM3Library;
                case CyAutoPmLibTplToolchain.IARCM3:
                    return CyAutoPmTplType.IARCM3Library;

                case CyAutoPmLibTplToolchain.GCCCM4:
                    return CyAutoPmTplType.GCCCM4Library;
                case CyAutoPmLibTplToolchain.MDKCM4:
                    return CyAutoPmTplType.MDKCM4Library;
                case CyAutoPmLibTplToolchain.IARCM4:
                    return CyAutoPmTplType.IARCM4Library;
                case CyAutoPmLibTplToolchain.GCCCM7:
                    return CyAutoPmTplType.GCCCM7Library;
                case CyAutoPmLibTplToolchain.MDKCM7:
                    return CyAutoPmTplType.MDKCM7Library;
                case CyAutoPmLibTplToolchain.IARCM7:
                    return CyAutoPmTplType.IARCM7Library;
                // Any unmatched value, including a value cast from an out-of-range integer, yields
                // the Keil library template.
                default:
                    return CyAutoPmTplType.KeilLibrary;
            }

        }
    }
}
