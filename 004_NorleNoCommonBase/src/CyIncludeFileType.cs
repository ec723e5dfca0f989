namespace NorleNo.Common.Base
{
    public enum CyIncludeFileType
    {
        C,
        ASMKEIL,
        ASMGNU,
        ASMRV,
        ASMIAR
    };
}
