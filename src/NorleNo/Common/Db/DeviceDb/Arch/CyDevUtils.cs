using System;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    public enum CyDevSections
    {
        HSIOM = 0,
        IO = 1,
        PRTDSI = 2,
        UWRK = 3,

        /// <summary>
        /// UCFG and UDBDSI share value 4, so converting 4 back to a name or switching on both will
        /// not distinguish them.
        /// </summary>
        UCFG = 4,
        UDBDSI = 4,

        ANAIF = 5,
        FASTCLK = 6,
        SLOWCLK = 7,
        CLKDIST = 8,
        BOOST = 9,
        PWRSYS = 10,
        PM = 11,
        INTC = 12,
        PICU = 13,
        MFGCFG = 14,
        RESET = 15,
        SPC = 16,
        CACHE = 17,
        I2C = 18,
        DEC = 19,
        TMR = 20,
        EMIF = 21,
        USB = 22,
        PHUB = 23,
        EE = 24,
        CAN = 25,
        DFB = 26,
        SWV = 27,
        IDMUX = 28,
        CRAM = 29,
        IRAM = 30,
        SFR = 31,
        TC = 32,
        DOC = 33,
        P3BA = 34,
        ECC = 35,
        FLSHID = 36,
        FLS = 37,
        EXTMEM = 38,
        SRAM = 39
    }

    /// <summary>
    /// The fixed Guid identifies this enum type; changing it or renumbering members alters what the
    /// mapped values mean.
    /// </summary>
    [Guid("3B3D2F30-DFEB-4155-8D2E-E56AFD71652D")]
    [CyTypeMapper]
    public enum CyOwnedType
    {
        UNKNOWN = 0,  // unknown ownership type
        CELL = 1,  // the primitive/built-in cells (what used to be called the INTERNAL tab from schematics)
        BLOCK = 2,  // custom block instances that are opened and edited in their own editors (analog and digital)
    }


    /// <summary>
    /// Values are kept as stored numbers; renumbering would change the meaning of existing data.
    /// </summary>
    [Guid("B81F9633-7697-4b2e-81D5-79E2536B3388")]
    [CyTypeMapper]
    public enum CySuiteDomain__OBSOLETE
    {
        NONE = 0,
        OPAMP = 1,
        SC_CT = 2,
        COMP = 3,
        LPF = 4,
        VIDAC = 5,
        DSM = 6,
        SAR = 7
    }
}
