/*
 * Kinds of include file: C or one of several assembler dialects, some with second names.
 */
namespace NorleNo.Common.Base
{
    public enum CyIncludeFileType
    {
        C,
        ASMKEIL,
        ASMGNU,
        ASMRV,
        ASMIAR,
        // Other names in use.
        C_SOURCE = C, ASM_PRIVONO3 = ASMKEIL, ASM_PRIVONO4_GAS = ASMGNU, ASM_PRIVONO4_RVCT = ASMRV,
        ASM_M8C = 5,
    };
}
